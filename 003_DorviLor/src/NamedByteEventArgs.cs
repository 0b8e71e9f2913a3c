/*
 * NamedByteEventArgs is immutable event data that pairs a required name with a count, which the
 * constructor checks before storing.
 */
using System;

internal sealed class NamedByteEventArgs : EventArgs
{
	internal NamedByteEventArgs(string name, uint count)
	{
		if (name == null)
		{
			throw new ArgumentNullException(ObfuscatedStringCache.GetString(667326863));
		}
		// The count goes through SegmentedBufferBase.ValidateCount before it is stored. Both
		// values are set only here, so they can't change afterwards.
		SegmentedBufferBase.ValidateCount(count, ObfuscatedStringCache.GetString(667326866));
		this.SetName(name);
		this.SetCount(count);
	}

	public string GetName()
	{
		return this._name;
	}

	private void SetName(string name)
	{
		this._name = name;
	}

	public uint GetCount()
	{
		return this._count;
	}

	private void SetCount(uint count)
	{
		this._count = count;
	}

	private string _name;

	private uint _count;
}
