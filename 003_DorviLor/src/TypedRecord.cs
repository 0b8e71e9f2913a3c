/*
 * Reads and writes index 0 as an int through a uint cast, and sets index 1 from a NativeValue.
 */
using System.Runtime.CompilerServices;

internal sealed class TypedRecord : ChannelBase2
{
	public TypedRecord(NativeDrawingContext context)
		: base(context, ChannelBase2.advk)
	{
	}

	public int GetIntValue()
	{
		return (int)hlr(0);
	}

	public void SetIntValue(int value)
	{
		hmx(0, (uint)value);
	}

	public void SetObjectValue(NativeValue value)
	{
		hmy(1, value);
	}
}
