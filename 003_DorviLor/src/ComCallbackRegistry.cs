/*
 * Lets native code call a managed IEventCallback through a vtable with one entry. A single static
 * CallbackTable is shared by every registry instance, and ToNativePointer turns a callback into
 * the pointer that native code calls through.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

internal sealed partial class ComCallbackRegistry : CallbackRegistryBase
{
  public ComCallbackRegistry()
  {
  }

  private static readonly ComCallbackRegistry.CallbackTable callbackTable = new ComCallbackRegistry.CallbackTable();

  public static nint ToNativePointer(IEventCallback callback) => NativeHandleBase.GetCallbackPointer<IEventCallback>(callback);

  [SpecialName]
  protected override VtableDescriptor CreateVtable() => (VtableDescriptor) ComCallbackRegistry.callbackTable;

  public sealed partial class CallbackTable : CallbackRegistryBase.ComVtableBase
  {
    public CallbackTable()
      : base(1)
    {
      // base(1) sizes the table for one method, and this line adds it. The delegate receives the
      // native this pointer and returns an int status under stdcall.
      this.AddMethod(new ComCallbackRegistry.CallbackTable.CallbackDelegate(OnInvoke));
    }

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate int CallbackDelegate(nint thisPointer);
  }
}
