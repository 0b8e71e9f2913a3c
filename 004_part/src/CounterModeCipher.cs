/*
 * Applies a block transform in counter mode. Each call feeds the iqs buffer through iqr to fill
 * the keystream, XORs exactly iqt input bytes with it, and then increments iqs as a big-endian
 * number. Encryption and decryption are therefore the same operation, and both advance the same
 * counter.
 */
using System;
using System.Globalization;

internal sealed class CounterModeCipher : BlockTransform
{
	private readonly byte[] _keystream;

	public CounterModeCipher(byte[] count) : base(count)
	{
		_keystream = new byte[count.Length];
	}

	public override int EncryptBlock(byte[] input, int inOff, int inLen, byte[] output, int outOff)
	{
		if (input.Length - inOff < iqt)
			throw new ArgumentException("Input buffer too short");

		if (output.Length - outOff < iqt)
			throw new ArgumentException("Output buffer too short");

		if (inLen != iqt)
			throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, StringTable.gso(-188918053), iqt));

		iqr.__n2284654fe5e6e6b0f1a83578(iqs, 0, iqs.Length, _keystream, 0);
		for (int i = 0; i < iqt; ++i)
		{
			output[outOff + i] = (byte)(_keystream[i] ^ input[inOff + i]);
		}

		// Adds one from the last byte backwards and stops at the first byte that does not wrap to
		// zero, so 00 FF becomes 01 00 and an all-FF buffer wraps to all zeros.
		for (int i = iqs.Length; --i >= 0 && ++iqs[i] == 0;) ;

		return iqt;
	}

	public override int DecryptBlock(byte[] input, int inOff, int inLen, byte[] output, int outOff)
	{
		if (input.Length - inOff < iqt)
			throw new ArgumentException("Input buffer too short");

		if (output.Length - outOff < iqt)
			throw new ArgumentException("Output buffer too short");

		if (inLen != iqt)
			throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, StringTable.gso(-188918053), iqt));

		iqr.__n2284654fe5e6e6b0f1a83578(iqs, 0, iqs.Length, _keystream, 0);
		for (int i = 0; i < iqt; ++i)
		{
			output[outOff + i] = (byte)(_keystream[i] ^ input[inOff + i]);
		}

		for (int i = iqs.Length; --i >= 0 && ++iqs[i] == 0;) ;

		return iqt;
	}
}
