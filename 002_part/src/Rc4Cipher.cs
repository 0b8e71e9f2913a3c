/*
 * RC4 stream cipher: SetKey runs the key schedule over a 256-byte state, and ProcessBytes XORs
 * each input byte with the next keystream byte. Encryption and decryption are the same operation.
 * The state and both indices persist between calls, so each call continues the keystream where the
 * last one ended, and both sides must process bytes in the same order. When discardInitialBytes is
 * set, the constructor hands a fresh 1536-byte buffer to gax right after keying.
 */
using System;
using System.Runtime.CompilerServices;

internal sealed class Rc4Cipher : StreamCipherBase
{
    private static int StateLength;

    private byte[] state;

    private int indexI;

    private int indexJ;

    private byte[] key;

    static Rc4Cipher()
    {
        Rc4Cipher.StateLength = 256;
    }

    public Rc4Cipher(byte[] key, bool discardInitialBytes)
        : base(key)
    {
        this.key = key;
        this.SetKey(this.key);
        if (discardInitialBytes)
        {
            this.gax(new byte[1536]);
        }
    }

    [SpecialName]
    public override byte BlockSize()
    {
        // Zero because the cipher works byte by byte and has no block size.
        return 0;
    }

    public override int EncryptBlock(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
    {
        return this.ProcessBytes(input, inputOffset, count, output, outputOffset);
    }

    public override int DecryptBlock(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
    {
        return this.ProcessBytes(input, inputOffset, count, output, outputOffset);
    }

    public override byte[] EncryptBytes(byte[] input, int offset, int count)
    {
        byte[] array = new byte[count];
        this.ProcessBytes(input, offset, count, array, 0);
        return array;
    }

    public override byte[] DecryptBytes(byte[] input)
    {
        return this.DecryptBytes(input, 0, input.Length);
    }

    public override byte[] DecryptBytes(byte[] input, int offset, int count)
    {
        byte[] array = new byte[count];
        this.ProcessBytes(input, offset, count, array, 0);
        return array;
    }

    private int ProcessBytes(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
    {
        // Both ranges are checked before any byte is processed, so a call that throws leaves the
        // keystream position unchanged.
        if (inputOffset + count > input.Length)
        {
            throw new IndexOutOfRangeException(ResourceStrings.jdc(211466448));
        }
        if (outputOffset + count > output.Length)
        {
            throw new IndexOutOfRangeException(ResourceStrings.jdc(211467801));
        }
        for (int i = 0; i < count; i++)
        {
            this.indexI = this.indexI + 1 & 255;
            this.indexJ = this.state[this.indexI] + this.indexJ & 255;
            byte b = this.state[this.indexI];
            this.state[this.indexI] = this.state[this.indexJ];
            this.state[this.indexJ] = b;
            // Each output byte is the input byte XOR state[(state[i] + state[j]) mod 256], read
            // after the swap.
            output[i + outputOffset] = (byte)((int)input[i + inputOffset] ^ (int)this.state[this.state[this.indexI] + this.state[this.indexJ] & 255]);
        }
        return count;
    }

    private void SetKey(byte[] key)
    {
        this.key = key;
        this.indexI = 0;
        this.indexJ = 0;
        if (this.state == null)
        {
            this.state = new byte[Rc4Cipher.StateLength];
        }
        for (int i = 0; i < Rc4Cipher.StateLength; i++)
        {
            this.state[i] = (byte)i;
        }
        int num = 0;
        int num2 = 0;
        for (int j = 0; j < Rc4Cipher.StateLength; j++)
        {
            // An empty key fails here with IndexOutOfRangeException at key[0]; a shorter key
            // cycles, so over the 256 steps each byte of a 5-byte key is used 51 or 52 times.
            num2 = ((int)key[num] & 255) + this.state[j] + num2 & 255;
            byte b = this.state[j];
            this.state[j] = this.state[num2];
            this.state[num2] = b;
            num = (num + 1) % key.Length;
        }
    }
}
