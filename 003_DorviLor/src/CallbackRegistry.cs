/*
 * Provides one shared table of four unmanaged callbacks through which native drawing code reaches
 * an ICustomRenderer. GetPointer turns a renderer into a pointer built on that table, and every
 * instance returns the same static table.
 */
using System;
using System.Runtime.InteropServices;

internal sealed partial class CallbackRegistry : CallbackHost
{
    public CallbackRegistry()
    {
    }

    /// <summary>
    /// Static, so it is built once and shared by all instances.
    /// </summary>
    private static readonly CallbackRegistry.CallbackTable Table = new CallbackRegistry.CallbackTable();

    public static IntPtr GetPointer(ICustomRenderer renderer)
    {
        return NativeHandleBase.GetCallbackPointer<ICustomRenderer>(renderer);
    }

    protected override VtableDescriptor GetTable()
    {
        return Table;
    }

    private sealed partial class CallbackTable : CallbackHost.CallbackTableBase
    {
        /// <summary>
        /// The 4 matches the four AddMethod calls. Slots follow call order (Draw, Palette, Bitmap,
        /// Surface), not the order in which the delegate types are declared, so reordering these
        /// calls changes which native slot reaches which handler.
        /// </summary>
        public unsafe CallbackTable() : base(4)
        {
            AddMethod(new CallbackRegistry.CallbackTable.DrawCallback(OnDraw));
            AddMethod(new CallbackRegistry.CallbackTable.PaletteCallback(OnPalette));
            AddMethod(new CallbackRegistry.CallbackTable.BitmapCallback(OnBitmap));
            AddMethod(new CallbackRegistry.CallbackTable.SurfaceCallback(OnSurface));
        }

        /// <summary>
        /// All four signatures use StdCall, begin with the interface pointer, a client context and
        /// an origin, and end with an effect pointer.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int DrawCallback(IntPtr thisPointer, IntPtr clientContext, float originX, float originY, EffectSettings settings, IntPtr data, IntPtr description, IntPtr effect);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal unsafe delegate int BitmapCallback(IntPtr thisPointer, IntPtr clientContext, float originX, float originY, BitmapProperties.NativeData* data, IntPtr effect);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate int SurfaceCallback(IntPtr thisPointer, IntPtr clientContext, float originX, float originY, IntPtr surface, int isSideways, int isRightToLeft, IntPtr effect);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal unsafe delegate int PaletteCallback(IntPtr thisPointer, IntPtr clientContext, float originX, float originY, PaletteProperties.NativeData* data, IntPtr effect);
    }
}
