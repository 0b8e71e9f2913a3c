/*
 * Wraps a COM object that is either created fresh in process or attached to an existing pointer; a
 * zero pointer casts to null.
 */
using System;
using System.Runtime.InteropServices;

[Guid("ec5ec8a9-c395-4314-9c77-54d7a935ff70")]
internal class ComObjectHandle2 : NativeObjectBase2
{
    public ComObjectHandle2()
    {
        // Creates ClassId in process and requests the interface id tied to this type.
        GuidHelper.CreateComInstance(ClassId, GuidHelper.ClassContext.InProcessServer, GuidHelper.GetGuid(typeof(ComObjectHandle2)), this);
    }

    public ComObjectHandle2(IntPtr handle) : base(handle)
    {
    }

    public static readonly Guid ClassId = new Guid(ObfuscatedStringCache.GetString(667298344));

    public static explicit operator ComObjectHandle2(IntPtr handle)
    {
        if (handle != IntPtr.Zero)
        {
            return new ComObjectHandle2(handle);
        }
        return null;
    }
}
