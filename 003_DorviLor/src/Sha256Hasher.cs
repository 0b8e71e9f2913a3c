/*
 * Provides the SHA-256 form of DigestBase: it reports a 256-bit size and computes each digest with
 * a new SHA256 object from CryptoFactory.
 */
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

internal sealed class Sha256Hasher : DigestBase
{
  public Sha256Hasher()
  {
  }

  [SpecialName]
  public override string AlgorithmName() => ObfuscatedStringCache.GetString(667330370);

  [SpecialName]
  protected override int HashSizeBits() => 256;

  protected override byte[] ComputeHashBytes(byte[] data)
  {
    // Each call gets its own instance and disposes it at once, so calls never share hash state.
    using (SHA256 sha256 = CryptoFactory.CreateSha256())
      return sha256.ComputeHash(data);
  }
}
