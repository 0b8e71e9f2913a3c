/// <summary>
/// A typed view over a ChannelBase2 with the default layout. Slot 0 holds a Vector4 and slot 1
/// holds a bool, and each accessor reads or writes that fixed slot index.
/// </summary>
internal sealed class PropertySet : ChannelBase2
{
  public PropertySet(NativeDrawingContext context)
    : base(context, ChannelBase2.DefaultLayout)
  {
  }

  public Vector4 GetPropertyValue() => this.GetVectorValue(0);

  public void SetPropertyValue(Vector4 value) => this.SetValue(0, (object) value);

  public bool GetFlag() => this.GetBoolValue(1);

  public void SetFlag(bool value) => this.SetValue(1, (object) value);
}
