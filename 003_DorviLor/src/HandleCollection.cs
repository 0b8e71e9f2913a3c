/*
 * Wraps a native collection whose items are fetched by index through ohn. Walking stops at the
 * first index where ohn returns ResultEnum.knh or yields null, so the item count is found by
 * probing. ReadAll keeps the fetched wrappers, while CountItems disposes each one as it counts.
 * Type lookups turn a Type into a Guid with GuidHelper.fim, ask ohr for an offset, and report the
 * result code's adyd().
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

[Guid("2411e7e1-12ac-4ccf-bd14-9798e8534dc0")]
internal partial class HandleCollection : ComObjectWrapper2
{
    public HandleCollection(IntPtr handle)
      : base(handle)
    {
    }

    public ShellHandle[] ReadAll()
    {
        List<ShellHandle> items = new List<ShellHandle>();
        while (true)
        {
            ShellHandle item;
            // Items are read in index order; the first knh code or null item ends the list.
            if (ohn(items.Count, out item) != (ResultCode)ResultEnum.knh && item != null)
            {
                items.Add(item);
            }
            else
            {
                break;
            }
        }
        return items.ToArray();
    }

    public bool HasItemOfType(Type type)
    {
        long offset;
        return TryGetOffsetOfType(type, out offset);
    }

    public bool HasItemOfType<T>() where T : NativeObjectBase2
    {
        long offset;
        return TryGetOffsetOfType(typeof(T), out offset);
    }

    public bool TryGetOffsetOfType<T>(out long offset) where T : NativeObjectBase2
    {
        return TryGetOffsetOfType(typeof(T), out offset);
    }

    public bool TryGetOffsetOfType(Type type, out long offset)
    {
        ResultCode result = ohr(GuidHelper.fim(type), out offset);
        return result.adyd();
    }

    public ShellHandle GetItem(int index)
    {
        ShellHandle item;
        // The result code is passed to adyf before the item is returned, unlike ReadAll, which
        // simply stops on a failure code.
        ohn(index, out item).adyf();
        return item;
    }

    public int CountItems()
    {
        int count = 0;
        while (true)
        {
            ShellHandle item;
            if (ohn(count, out item) != (ResultCode)ResultEnum.knh && item != null)
            {
                // Each probed item is released at once, because only the count is kept.
                item.Dispose();
                count++;
            }
            else
            {
                break;
            }
        }
        return count;
    }

    public static explicit operator HandleCollection(IntPtr handle)
    {
        if (!(handle == IntPtr.Zero))
            return new HandleCollection(handle);
        return null;
    }

    public HeaderInfo GetHeader()
    {
        HeaderInfo header;
        ohq(out header);
        return header;
    }
}
