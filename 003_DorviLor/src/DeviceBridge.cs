/*
 * A channel over a NativeDrawingContext that forwards each NativeOutput to base method slot 0.
 */
using System.Windows.Forms;

internal sealed class DeviceBridge : ChannelBase2
{
	public DeviceBridge(NativeDrawingContext context) : base(context, ChannelBase2.DefaultChannelKind)
	{
	}

	public void Submit(NativeOutput output)
	{
		this.CallMethod<NativeOutput>(0, output);
	}
}
