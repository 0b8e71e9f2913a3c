/*
 * Wraps a native brush that a NativeResource creates from stop and offset entries, or adopts an
 * existing handle. The get/set pairs forward stops and offsets to native accessors.
 */
using System;
using System.Runtime.InteropServices;

[Guid("4998735c-3a19-473c-9781-656847e3a347")]
internal sealed partial class NativeBrushResource : MessageSink
{
  public NativeBrushResource(NativeResource resource, EntryItem stops, EntryItem offsets)
    : base(IntPtr.Zero)
  {
    // The handle starts at zero, and the resource builds the native brush into this wrapper.
    resource.CreateBrush(stops, offsets, this);
  }

  public NativeBrushResource(IntPtr handle)
    : base(handle)
  {
  }

  public static explicit operator NativeBrushResource(IntPtr handle) => handle == IntPtr.Zero ? (NativeBrushResource) null : new NativeBrushResource(handle);

  public EntryItem GetStops() => this.GetStopsNative();

  public void SetStops(EntryItem stops) => this.SetStopsNative(stops);

  public EntryItem GetOffsets() => this.GetOffsetsNative();

  public void SetOffsets(EntryItem offsets) => this.SetOffsetsNative(offsets);
}
