/*
 * Supplies one shared callback table of four native stdcall entries to the registry base class. It
 * also turns a ComSource into its callback pointer through NativeHandleBase.
 */
using System;
using System.Runtime.InteropServices;

internal sealed partial class ComVtableProvider : CallbackRegistryBase
{
    private sealed partial class ComVtable : CallbackRegistryBase.ComVtableBase
    {
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal unsafe delegate int NativeCallbackWithPointer(nint instance, NativeHeader* header);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal unsafe delegate int NativeCallbackWithRecord(nint instance, NativeRecord* record);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int NativeCallbackWithResults(nint instance, out NativeResult first, out NativeResult second);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int NativeCallbackWithFloats(nint instance, nint first, nint second, float x, float y, int width, int height, nint context);

        public unsafe ComVtable()
            : base(4)
        {
            // The base is sized for four entries, and iww receives the delegates in this fixed
            // order: the float-and-size callback, then the record callback, the header-pointer
            // callback and the two-result callback.
            iww(new NativeCallbackWithFloats(ylm));
            iww(new NativeCallbackWithRecord(yln));
            iww(new NativeCallbackWithPointer(ylo));
            iww(new NativeCallbackWithResults(ylp));
        }
    }

    /// <summary>
    /// Built once per process, and every CreateVtable call returns this same instance.
    /// </summary>
    private static readonly ComVtable Vtable = new ComVtable();

    public ComVtableProvider()
    {
    }

    public static IntPtr GetComPointer(ComSource source)
    {
        return NativeHandleBase.GetCallbackPointer(source);
    }

    protected override VtableDescriptor CreateVtable()
    {
        return Vtable;
    }
}
