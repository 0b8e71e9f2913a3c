/*
 * Supplies the shared callback table through which native code calls a managed IStreamClone as a
 * stream. The nested StreamVtable registers nine stdcall delegates, Table returns the single
 * static instance, and GetPointer returns the native callback pointer for an object. Entries are
 * added in the IStream method order: Seek through Clone. Native callers find these methods by
 * position, so that order must be kept.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

internal sealed partial class StreamVtableProvider : VtableProvider
{
  public StreamVtableProvider()
  { }

  /// <summary>
  /// Built once and shared by every provider instance.
  /// </summary>
  private static readonly StreamVtable UnsafeNativeMethods = new StreamVtable();

  protected override VtableDescriptor Table()
  {
    return UnsafeNativeMethods;
  }

  public static IntPtr GetPointer(IStreamClone value)
  {
    return NativeHandleBase.GetCallbackPointer<IStreamClone>(value);
  }

  private sealed partial class StreamVtable : VtableProvider.VtableData
  {
    /// <summary>
    /// The base argument 9 equals the number of AddMethod calls below.
    /// </summary>
    public StreamVtable()
      : base(9)
    {
      AddMethod(new SeekDelegate(Seek));
      AddMethod(new SetSizeDelegate(SetSize));
      AddMethod(new CopyToDelegate(CopyTo));
      AddMethod(new CommitDelegate(Commit));
      AddMethod(new RevertDelegate(Revert));
      AddMethod(new LockRegionDelegate(LockRegion));
      AddMethod(new UnlockRegionDelegate(UnlockRegion));
      AddMethod(new StatDelegate(Stat));
      AddMethod(new CloneDelegate(Clone));
    }

    /// <summary>
    /// Every delegate takes the native object pointer first. Seek receives the new-position target
    /// as a raw pointer rather than an out parameter, so a caller can pass a null pointer.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate Int32 SeekDelegate(IntPtr obj, Int64 offset, SeekOrigin origin, IntPtr newPosition);

    /// <summary>
    /// The clone's native pointer is returned through the out parameter.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate ResultCode CloneDelegate(IntPtr obj, out IntPtr clone);

    /// <summary>
    /// target is the destination stream's pointer; the bytes read and written come back through the
    /// out values.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate Int32 CopyToDelegate(IntPtr obj, IntPtr target, Int64 count, out Int64 read, out Int64 written);

    /// <summary>
    /// LockRegion and UnlockRegion take the same offset, count and lock-type arguments, so a lock
    /// and its unlock describe the same range.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate ResultCode LockRegionDelegate(IntPtr obj, Int64 offset, Int64 count, LockFlags lockType);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate ResultCode CommitDelegate(IntPtr obj, CommitFlags flags);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate ResultCode SetSizeDelegate(IntPtr obj, Int64 newSize);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate ResultCode UnlockRegionDelegate(IntPtr obj, Int64 offset, Int64 count, LockFlags lockType);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate ResultCode RevertDelegate(IntPtr obj);

    /// <summary>
    /// Stat fills the caller's structure in place through ref, with flags passed alongside.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate ResultCode StatDelegate(IntPtr obj, ref NativeRecord2.NativeRecordLayout stat, StatFlags flags);
  }
}
