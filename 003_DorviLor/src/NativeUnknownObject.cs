/*
 * Wraps a native COM object under the interface GUID on the class and adds no members of its own.
 * The explicit conversion turns a zero handle into null.
 */
using System;
using System.Runtime.InteropServices;

[Guid("0000000c-0000-0000-C000-000000000046")]
internal class NativeUnknownObject : ComWrapper, IStreamClone, IDataSource, ComponentRef, IComSink, IDisposable
{
  public NativeUnknownObject(IntPtr handle)
    : base(handle)
  {
  }

  public static explicit operator NativeUnknownObject(IntPtr handle) => handle == IntPtr.Zero ? (NativeUnknownObject) null : new NativeUnknownObject(handle);
}
