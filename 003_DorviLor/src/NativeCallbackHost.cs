/*
 * Exposes managed methods to native code as a table of stdcall callbacks. One static
 * CallbackTable, shared by every NativeCallbackHost, is what Factory returns. ToFunctionPointer
 * turns a btg delegate into a native function pointer through NativeHandleBase.
 */
using System;
using System.Runtime.InteropServices;

internal partial class NativeCallbackHost : CallbackRegistryBase
{
    /// <summary>
    /// Built once for the type with no extra slots, and every instance hands out this same table.
    /// </summary>
    private static readonly CallbackTable callbacks = new CallbackTable(0);

    public NativeCallbackHost()
    {
    }

    public static IntPtr ToFunctionPointer(btg callback)
    {
        return NativeHandleBase.GetCallbackPointer<btg>(callback);
    }

    protected override VtableDescriptor Factory
    {
        get { return callbacks; }
    }

    protected partial class CallbackTable : CallbackRegistryBase.ComVtableBase
    {
        /// <summary>
        /// The base reserves 4 + extraSlots entries, and iww registers the four handlers in the
        /// order zgt, zgu, zgv, zgw. Each delegate type is marked StdCall so native callers can
        /// invoke it directly.
        /// </summary>
        public unsafe CallbackTable(int extraSlots = 0) : base(4 + extraSlots)
        {
            iww(new PointerCallback(zgt));
            iww(new SeekCallback(zgu));
            iww(new WriteCallback(zgv));
            iww(new ReadCallback(zgw));
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int ReadCallback(IntPtr thisPointer, int first, int second, IntPtr target);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int WriteCallback(IntPtr thisPointer, int first, int second, byte low, byte high);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int SeekCallback(IntPtr thisPointer, int first, int second, IntPtr target);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal unsafe delegate int PointerCallback(IntPtr thisPointer, int first, int second, awq* target);
    }
}
