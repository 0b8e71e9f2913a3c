/*
 * Runs a block cipher in cipher feedback style, one segment of eea bytes per call. Each call
 * passes the whole register edz through edy into keystream, XORs the first eea keystream bytes
 * with the input segment, then shifts edz left by eea bytes and appends the ciphertext segment.
 * Calls must come in stream order, because edz carries state from one call to the next.
 */
using System;
using System.Globalization;

internal sealed class CfbModeTransform : lq
{
    /// <summary>
    /// Receives the transformed register each call; it is sized to the IV length so it can hold the
    /// whole result.
    /// </summary>
    private readonly byte[] keystream;
    public CfbModeTransform(byte[] iv) : base(iv)
    {
        this.keystream = new byte[iv.Length];
    }
    public override int __n7101a4cba39460a3ee0a3964(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
    {
        if (input.Length - inputOffset < this.eea)
        {
            throw new ArgumentException(StringTable.nlv(429667306));
        }
        if (output.Length - outputOffset < this.eea)
        {
            throw new ArgumentException(StringTable.nlv(429667089));
        }
        // Each call takes exactly eea bytes; any other count is rejected rather than buffered.
        if (count != this.eea)
        {
            throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, StringTable.nlv(429667133), this.eea));
        }
        base.edy.__n7101a4cba39460a3ee0a3964(edz, 0, edz.Length, this.keystream, 0);
        for (int i = 0; i < this.eea; i++)
        {
            output[outputOffset + i] = (byte)(this.keystream[i] ^ input[inputOffset + i]);
        }
        // For a 16-byte register and eea of 8, bytes 8 to 15 move to 0 to 7, and the new 8 bytes
        // then fill 8 to 15.
        Buffer.BlockCopy(edz, this.eea, edz, 0, edz.Length - this.eea);
        // Feeds back the output just written, so the next keystream depends on this ciphertext.
        Buffer.BlockCopy(output, outputOffset, edz, edz.Length - this.eea, this.eea);
        return this.eea;
    }
    
    public override int __nedfbae7769e4ed7ad8073fea(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
    {
        if (input.Length - inputOffset < this.eea)
        {
            throw new ArgumentException(StringTable.nlv(429667306));
        }
        if (output.Length - outputOffset < this.eea)
        {
            throw new ArgumentException(StringTable.nlv(429667089));
        }
        if (count != this.eea)
        {
            throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, StringTable.nlv(429667133), new object[]
            {
				this.eea
			}));
        }
        this.edy.__n7101a4cba39460a3ee0a3964(this.edz, 0, this.edz.Length, this.keystream, 0);
        Buffer.BlockCopy(this.edz, this.eea, this.edz, 0, this.edz.Length - this.eea);
        // The input, which is the ciphertext here, is copied into the register before the XOR
        // writes output, so it is kept even if output overlaps input.
        Buffer.BlockCopy(input, inputOffset, this.edz, this.edz.Length - this.eea, this.eea);
        for (int i = 0; i < this.eea; i++)
        {
            output[outputOffset + i] = (byte)(this.keystream[i] ^ input[inputOffset + i]);
        }
        return this.eea;
    }
}
