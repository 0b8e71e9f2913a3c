/*
 * Pads a byte range toward a multiple of a block size, writing the pad count into every added
 * byte, as PKCS#7 padding does.
 */
using System;

#nullable disable
internal sealed class BlockPadding : acj
{
  public BlockPadding()
  {
  }

  public override byte[] __naea2663cc6c3da24410173af(int blockSize, byte[] data, int length, int dataLength)
  {
    // With blockSize 8 and dataLength 13 this gives 8 - 5 = 3; an exact multiple gives a whole
    // extra block of 8, never 0.
    int padLength = blockSize - dataLength % blockSize;
    return this.kru(data, length, dataLength, padLength);
  }

  public override byte[] __naea2663cc6c3da24410173af(byte[] data, int offset, int length, int padLength)
  {
    byte[] numArray = new byte[length + padLength];
    Buffer.BlockCopy((Array) data, offset, (Array) numArray, 0, length);
    for (int index = 0; index < padLength; ++index)
      numArray[length + index] = (byte) padLength;
    return numArray;
  }
}
