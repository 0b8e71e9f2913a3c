/// <summary>
/// Frames each packet with a 4-byte length prefix and a one-byte message type. WriteTo reserves
/// room for the prefix, and the base WriteTo runs OnSerialize, which writes the type byte before
/// any subclass body. The real body length is then written back into the reserved bytes.
/// </summary>
internal abstract class TypedPacket : PacketBase
{
	public abstract AttributeKind MessageType();

	protected TypedPacket()
	{
	}

	[System.Runtime.CompilerServices.SpecialName]
	protected override int ComputeSize()
	{
		// Four bytes for the length prefix plus one for the type byte.
		return 5;
	}

	protected override void OnDeserialize()
	{
	}

	protected override void OnSerialize()
	{
		Write((byte)MessageType());
	}

	protected override void WriteTo(ByteStream target)
	{
		long position = target.Position;
		target.Seek(4L, System.IO.SeekOrigin.Current);
		base.WriteTo(target);
		long position2 = target.Position;
		// The prefix does not count itself: a type byte plus 8 body bytes gives 9.
		long num = position2 - position - 4;
		target.Position = position;
		target.WriteUInt32((uint)num);
		// Moves back to the end so anything written afterwards follows the packet instead of
		// overwriting it.
		target.Position = position2;
	}

	protected LayoutNode GetPacketReader()
	{
		return LayoutNode.FromStream(GetStream());
	}

	public override string ToString()
	{
		return string.Format((System.IFormatProvider)System.Globalization.CultureInfo.CurrentCulture, ObfuscatedStringCache.GetString(667313978), MessageType());
	}
}
