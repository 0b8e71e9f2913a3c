/*
 * Runs cipher block chaining one block per call. Each call checks bounds and then combines the
 * block with the feedback buffer, which holds the previous ciphertext block and carries state from
 * one call to the next. Blocks must therefore be encrypted or decrypted strictly in order, and a
 * block that is skipped or repeated corrupts every block after it.
 */
using System;
using System.Globalization;

internal sealed class CbcBlockTransformer : BlockTransform
{
  public CbcBlockTransformer(byte[] key)
    : base(key)
  {
  }

  /// <summary>
  /// The plaintext is XORed into feedback, that result is encrypted into output, and the ciphertext
  /// then becomes the feedback for the next block.
  /// </summary>
  public override int EncryptBlock(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset)
  {
    // Both remaining-length checks and the exact-count check must pass. For example, with 16-byte
    // blocks, a 20-byte input at offset 8 leaves 12 bytes and throws.
    if (input.Length - inputOffset < this.blockSize)
      throw new ArgumentException(ObfuscatedStringCache.GetString(667304701));
    if (output.Length - outputOffset < this.blockSize)
      throw new ArgumentException(ObfuscatedStringCache.GetString(667304720));
    if (inputCount != this.blockSize)
      throw new ArgumentException(string.Format((IFormatProvider) CultureInfo.CurrentCulture, ObfuscatedStringCache.GetString(667304756), (object) this.blockSize));
    for (int index = 0; index < this.blockSize; ++index)
      this.feedback[index] ^= input[inputOffset + index];
    this.cipher.EncryptBlock(this.feedback, 0, inputCount, output, outputOffset);
    // Copying the ciphertext back into feedback is what links this block to the next one. Without
    // it, each block would be encrypted on its own.
    Buffer.BlockCopy((Array) output, outputOffset, (Array) this.feedback, 0, this.feedback.Length);
    return this.blockSize;
  }

  public override int DecryptBlock(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset)
  {
    if (input.Length - inputOffset < this.blockSize)
      throw new ArgumentException(ObfuscatedStringCache.GetString(667304701));
    if (output.Length - outputOffset < this.blockSize)
      throw new ArgumentException(ObfuscatedStringCache.GetString(667304720));
    if (inputCount != this.blockSize)
      throw new ArgumentException(string.Format((IFormatProvider) CultureInfo.CurrentCulture, ObfuscatedStringCache.GetString(667304756), (object) this.blockSize));
    // Decryption runs the steps in reverse: decrypt first, then XOR with the previous ciphertext
    // held in feedback.
    this.cipher.DecryptBlock(input, inputOffset, inputCount, output, outputOffset);
    for (int index = 0; index < this.blockSize; ++index)
      output[outputOffset + index] ^= this.feedback[index];
    // Feedback takes this call's input ciphertext only after the XOR, because the XOR still needs
    // the previous block.
    Buffer.BlockCopy((Array) input, inputOffset, (Array) this.feedback, 0, this.feedback.Length);
    return this.blockSize;
  }
}
