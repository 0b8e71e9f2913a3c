/*
 * Abstract base for block transforms that encrypt or decrypt from an input array to an output
 * array at given offsets. The constructor rejects a null key and stores the given array itself,
 * not a copy.
 */
using System;

internal abstract class ByteTransform : ByteTransformBase
{
	private byte[] buffer;
	public abstract int EncryptBlock (byte[] input, int inputOffset, int count, byte[] output, int outputOffset);
	public abstract int DecryptBlock (byte[] input, int inputOffset, int count, byte[] output, int outputOffset);

	protected ByteTransform (byte[] key)
	{
		if (key == null)
		{
			throw new ArgumentNullException (ObfuscatedStringCache.GetString (667305048));
		}
		this.SetBuffer (key);
	}
	protected byte[] Buffer ()
	{
		return this.buffer;
	}
	private void SetBuffer (byte[] value)
	{
		this.buffer = value;
	}
}
