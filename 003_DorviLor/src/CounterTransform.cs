/*
 * Runs a block cipher in counter mode. Each call transforms the counter uyz through uyy into
 * keyStream, XORs one block of input with it, then advances the counter. Encryption and decryption
 * are therefore the same operation, and the counter state carries over between calls.
 */
using System;
using System.Globalization;

internal sealed class CounterTransform : BlockTransform
{
    private readonly byte[] keyStream;

    public CounterTransform(byte[] counter) : base(counter)
    {
        keyStream = new byte[counter.Length];
    }

    public override int EncryptBlock(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset)
    {
        return Transform(input, inputOffset, inputCount, output, outputOffset);
    }

    public override int DecryptBlock(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset)
    {
        return Transform(input, inputOffset, inputCount, output, outputOffset);
    }

    private int Transform(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset)
    {
        if (input.Length - inputOffset < uza)
        {
            throw new ArgumentException(ObfuscatedStringCache.GetString(667304701));
        }
        if (output.Length - outputOffset < uza)
        {
            throw new ArgumentException(ObfuscatedStringCache.GetString(667304720));
        }
        // Each call handles exactly uza bytes, and any other count throws, including a short final
        // block.
        if (inputCount != uza)
        {
            throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, ObfuscatedStringCache.GetString(667304756), uza));
        }

        uyy.__n4641391c1b43d3449f6202c7(uyz, 0, uyz.Length, keyStream, 0);
        for (int i = 0; i < uza; i++)
        {
            output[outputOffset + i] = (byte)(keyStream[i] ^ input[inputOffset + i]);
        }

        // Increments the counter as a big-endian number. The last byte is raised, and the loop
        // moves left only while a byte wraps to 0, so …00 FF becomes …01 00 and an all-FF counter
        // wraps to all zeros.
        int position = uyz.Length;
        while (--position >= 0 && ++uyz[position] == 0)
        {
        }
        return uza;
    }
}
