/// <summary>
/// Copies the given slice of data into a new array and appends padLength bytes, each holding that
/// count, so the last byte shows how much to strip.
/// </summary>
internal sealed class Pkcs7Padding : BlockPadding
{
    public Pkcs7Padding()
    {
    }

    public override byte[] Pad(int blockSize, byte[] data, int offset, int length)
    {
        // With blockSize 16 and length 20, this gives 12; an exact multiple such as 32 gives a
        // full extra block of 16, never zero.
        int padLength = blockSize - length % blockSize;
        return ijw(data, offset, length, padLength);
    }

    public override byte[] Pad(byte[] data, int offset, int length, int padLength)
    {
        byte[] result = new byte[length + padLength];
        System.Buffer.BlockCopy(data, offset, result, 0, length);
        for (int i = 0; i < padLength; i++)
        {
            result[length + i] = (byte)padLength;
        }
        return result;
    }
}
