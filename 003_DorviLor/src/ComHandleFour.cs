/*
 * Typed handle over a native settings object, tagged with a fixed GUID, where a zero IntPtr casts
 * to null. GetValue and SetValue turn the base's out-parameter ReadValue and ref-parameter
 * WriteValue into a plain getter and setter.
 */
using System;
using System.Runtime.InteropServices;

[Guid("F67E0EDD-9E3D-4ECC-8C32-4183253DFE70")]
internal sealed partial class ComHandleFour : ComSettings
{
    public ComHandleFour(IntPtr pointer) : base(pointer)
    {
    }

    public static explicit operator ComHandleFour(IntPtr pointer)
    {
        if (pointer != IntPtr.Zero)
        {
            return new ComHandleFour(pointer);
        }
        return null;
    }

    public SettingsValue GetValue()
    {
        SettingsValue value;
        ReadValue(out value);
        return value;
    }

    public void SetValue(SettingsValue value)
    {
        WriteValue(ref value);
    }
}
