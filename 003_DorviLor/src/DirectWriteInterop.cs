/*
 * Calls DWriteCreateFactory in dwrite.dll with the requested type and interface GUID, then hands
 * the returned pointer to a managed wrapper.
 */
using System;
using System.Runtime.InteropServices;

internal static class DirectWriteInterop
{
  [DllImport("dwrite.dll", EntryPoint = "DWriteCreateFactory", CallingConvention = CallingConvention.StdCall)]
  private static extern unsafe int CreateFactoryNative(int factoryType, void* iid, void* factory);

  public static unsafe void CreateFactory(FactoryType factoryType, Guid iid, NativeObjectBase2 factory)
  {
    IntPtr zero = IntPtr.Zero;
    ResultCode result = (ResultCode) DirectWriteInterop.CreateFactoryNative((int) factoryType, (void*) &iid, (void*) &zero);
    // The handle is set before the error check, so the wrapper holds whatever pointer came back,
    // still zero if nothing was written, even when CheckError then throws.
    factory.SetHandle(zero);
    result.CheckError();
  }
}
