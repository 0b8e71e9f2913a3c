/*
 * Supplies a fixed name from a numeric string lookup, and can be filled by deserializing a byte
 * array.
 */
using System.Runtime.CompilerServices;

internal sealed class DisplayNameResource : HashAlgorithmBase
{
	public DisplayNameResource()
	{
	}

	public DisplayNameResource(byte[] data)
	{
		this.Deserialize(data);
	}

	[SpecialName]
	public override string GetName()
	{
		return ObfuscatedStringCache.GetString(667332180);
	}
}
