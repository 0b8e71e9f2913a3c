/*
 * Supplies a shared two-entry callback table for ComObject3 instances. The nested ComVtable
 * registers stdcall Process and Release delegates, GetDescriptor hands out the single static
 * table, and GetPointer returns the native callback pointer for a given object.
 */
using System;
using System.Runtime.InteropServices;

internal sealed partial class VtableProvider2 : CallbackRegistryBase
{
  public VtableProvider2()
  { }

  /// <summary>
  /// Built once and shared by every provider instance.
  /// </summary>
  private static readonly ComVtable UnsafeNativeMethods = new ComVtable();

  public static IntPtr GetPointer(ComObject3 value)
  {
    return NativeHandleBase.GetCallbackPointer<ComObject3>(value);
  }

  protected override VtableDescriptor GetDescriptor()
  {
    return UnsafeNativeMethods;
  }

  public sealed partial class ComVtable : CallbackRegistryBase.ComVtableBase
  {
    /// <summary>
    /// The base argument 2 equals the number of AddMethod calls below; entries are added in the
    /// order Process, then Release.
    /// </summary>
    public ComVtable()
      : base(2)
    {
      AddMethod(new ProcessDelegate(Process));
      AddMethod(new ReleaseDelegate(Release));
    }

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate Int32 ReleaseDelegate(IntPtr obj);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void ProcessDelegate(IntPtr obj, IntPtr args, Int32 count);
  }
}
