/*
 * Wraps the native factory object whose interface GUID is on the class. Create asks
 * NativeComHelper for a pointer and returns null when none is obtained, so it does not throw in
 * that case.
 */
using System;
using System.Runtime.InteropServices;

[Guid("D67441C7-672A-476f-9E82-CD55B44949CE")]
internal sealed class NativeFactoryHandle : NativeObjectBase2
{
  public NativeFactoryHandle(IntPtr handle)
    : base(handle)
  {
  }

  public static NativeFactoryHandle Create()
  {
    IntPtr handle;
    return !NativeComHelper.TryGetComPointer<NativeFactoryHandle>(out handle) ? (NativeFactoryHandle) null : new NativeFactoryHandle(handle);
  }

  public static explicit operator NativeFactoryHandle(IntPtr handle) => handle == IntPtr.Zero ? (NativeFactoryHandle) null : new NativeFactoryHandle(handle);
}
