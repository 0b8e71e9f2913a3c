/*
 * Wraps a native element handle. It gathers sibling chains into arrays, reads a UTF-16 string into
 * a stack buffer, and writes typed property values by passing ofj a pointer to the value, a kind
 * tag and a byte size. Navigation getters return wrappers filled through out parameters, and the
 * explicit conversion maps a zero pointer to null.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

[Guid("ac7b67a6-183e-49c1-a823-0ebe40b0db29")]
internal sealed partial class ElementHandle : NativeSessionHandle
{
    public ElementHandle(IntPtr handle)
      : base(handle)
    {
    }

    public ElementHandle[] GetAllSiblings()
    {
        // When ofy reports false, an empty array is returned without walking anything.
        if (!(bool)ofy())
        {
            return new ElementHandle[0];
        }

        // The chain is walked twice, once to count and once to fill. The count rises before the
        // null test, so a first sibling with no successor counts as 1.
        ElementHandle current = GetFirstSibling();
        int count = 0;
        do
        {
            ogc(current, out var next);
            current = next;
            count++;
        }
        while (current != null);

        ElementHandle[] result = new ElementHandle[count];
        // The second pass restarts from GetFirstSibling and relies on the chain having the same
        // length as in the counting pass.
        current = GetFirstSibling();
        for (int i = 0; i < count; i++)
        {
            result[i] = current;
            ogc(current, out current);
        }

        return result;
    }

    public unsafe string ReadUnicodeString()
    {
        // ofv gives the length in characters; the buffer holds one extra char for a terminator.
        // For length 5, six chars (12 bytes) are allocated, and exactly five are turned into the
        // string.
        int length = ofv();
        char* buffer = stackalloc char[length + 1];
        ofu((IntPtr)buffer, length + 1);
        return Marshal.PtrToStringUni((IntPtr)buffer, length);
    }

    public unsafe void SetProperty(string name, float value)
    {
        // &value points at the parameter's own copy on the stack, valid only during the ofj call;
        // the last argument tells ofj how many bytes to read there.
        ofj(name, PropertyKind.Float, (IntPtr)(&value), 4);
    }

    public unsafe void SetProperty(string name, Quad value)
    {
        // Multi-field values pass sizeof of their struct, while most overloads pass a fixed 4.
        ofj(name, PropertyKind.Quad, (IntPtr)(&value), sizeof(Quad));
    }

    public unsafe void SetProperty(string name, EnumValue value)
    {
        ofj(name, PropertyKind.Enum, (IntPtr)(&value), 4);
    }

    public unsafe void SetProperty(string name, HandleValue value)
    {
        ofj(name, PropertyKind.Handle, (IntPtr)(&value), 4);
    }

    public unsafe void SetProperty(string name, PointerValue value)
    {
        ofj(name, PropertyKind.Pointer, (IntPtr)(&value), 4);
    }

    public unsafe void SetProperty(string name, ByteValue value)
    {
        ofj(name, PropertyKind.Byte, (IntPtr)(&value), 4);
    }

    public unsafe void SetProperty(string name, UnitValue value)
    {
        ofj(name, PropertyKind.Unit, (IntPtr)(&value), 4);
    }

    public unsafe void SetProperty(string name, BoolValue value)
    {
        ofj(name, PropertyKind.Bool, (IntPtr)(&value), 4);
    }

    public unsafe void SetProperty(string name, MatrixValue value)
    {
        ofj(name, PropertyKind.Matrix, (IntPtr)(&value), sizeof(MatrixValue));
    }

    public unsafe void SetProperty(string name, SingleValue value)
    {
        ofj(name, PropertyKind.Single, (IntPtr)(&value), 4);
    }

    public unsafe void SetProperty(string name, EntryItem value)
    {
        ofj(name, PropertyKind.Entry, (IntPtr)(&value), 4);
    }

    public unsafe void SetProperty(string name, ColorValue value)
    {
        ofj(name, PropertyKind.Color, (IntPtr)(&value), sizeof(ColorValue));
    }

    public unsafe void SetProperty(string name, BoundsValue value)
    {
        ofj(name, PropertyKind.Bounds, (IntPtr)(&value), sizeof(BoundsValue));
    }

    public static explicit operator ElementHandle(IntPtr handle)
    {
        if (!(handle == IntPtr.Zero))
        {
            return new ElementHandle(handle);
        }

        return null;
    }

    public Catalog GetDescriptor()
    {
        // The descriptor comes back through an out parameter, and the same pattern is used by the
        // sibling and parent getters below.
        oft(out var descriptor);
        return descriptor;
    }

    public int GetCount()
    {
        return ofv();
    }

    public NativeBool GetBounds()
    {
        return ofw();
    }

    public ElementHandle GetNextSibling()
    {
        ofx(out var element);
        return element;
    }

    public ElementHandle GetFirstSibling()
    {
        ofz(out var child);
        return child;
    }

    public ElementHandle GetParent()
    {
        oga(out var sibling);
        return sibling;
    }

    public int GetRole()
    {
        return ogj();
    }

    public int GetState()
    {
        return ogp();
    }
}
