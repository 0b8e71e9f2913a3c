/*
 * Extends data to a whole number of blocks, each added byte holding the number of bytes added.
 */
using System;

internal sealed class Pkcs7Padding : BlockPaddingScheme
{
    public override byte[] PadToBlockSize(int blockSize, byte[] data, int offset, int count)
    {
        // Always adds 1 to blockSize bytes: 13 bytes in 8-byte blocks get 3, and 16 bytes get a
        // full 8.
        int num = blockSize - count % blockSize;
        return this.ppa(data, offset, count, num);
    }

    public override byte[] AppendPadding(byte[] data, int offset, int count, int paddingLength)
    {
        byte[] array = new byte[count + paddingLength];
        Buffer.BlockCopy(data, offset, array, 0, count);
        for (int i = 0; i < paddingLength; i++)
        {
            array[count + i] = (byte)paddingLength;
        }
        return array;
    }
}
