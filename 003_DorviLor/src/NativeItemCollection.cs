/*
 * A thin wrapper over a native COM object that holds QuadInt items. Each method takes the element
 * count from the array it is given and forwards the call to a native method.
 */
using System;
using System.Runtime.InteropServices;

[Guid("ef1a287d-342a-4f76-8fdb-da0d6ea9f92b")]
internal partial class NativeItemCollection : NativeHandleWrapper, INativeItemCollection, INativeObject, ComponentRef, IComSink, IDisposable
{
  public NativeItemCollection(IntPtr handle)
    : base(handle)
  {
  }

  /// <summary>
  /// The count is taken from items.Length, so a null array throws before any native call is made.
  /// </summary>
  public void SetItems(QuadInt origin, QuadInt[] items) => this.SetItemsNative(origin, items, items.Length);

  public QuadInt TransformItems(QuadInt[] source, QuadInt[] target, out QuadInt result)
  {
    return this.TransformItemsNative(source, target, source.Length, out result);
  }

  public QuadInt SetItemAt(int index, QuadInt item) => this.SetItemAtNative(index, item);

  /// <summary>
  /// A zero handle becomes null rather than a wrapper around nothing, and every wrapper in this
  /// code follows the same rule.
  /// </summary>
  public static explicit operator NativeItemCollection(IntPtr handle) => handle == IntPtr.Zero ? (NativeItemCollection) null : new NativeItemCollection(handle);
}
