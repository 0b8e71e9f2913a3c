/*
 * Builds the hashing, HMAC and random-number objects that the rest of the code uses, so the
 * algorithm choice lives in one place. One RandomNumberGenerator is created when the class is
 * first used, and both GetRandomBytes overloads share it. Every Create method returns a new object
 * that belongs to the caller, who should dispose it.
 */
using System.Security.Cryptography;

internal static class CryptoFactory
{
  /// <summary>
  /// This instance is created once per process and never disposed, and every random byte this class
  /// hands out comes from it.
  /// </summary>
  private static readonly RandomNumberGenerator random = CryptoFactory.CreateRandomGenerator();

  public static byte[] GetRandomBytes(int count)
  {
    // A count of zero gives an empty array, and a negative count throws when the array is
    // allocated, before any random bytes are drawn.
    byte[] numArray = new byte[count];
    CryptoFactory.GetRandomBytes(numArray);
    return numArray;
  }

  public static void GetRandomBytes(byte[] buffer) => CryptoFactory.random.GetBytes(buffer);

  public static RandomNumberGenerator CreateRandomGenerator() => RandomNumberGenerator.Create();

  public static MD5 CreateMd5() => MD5.Create();

  public static SHA1 CreateSha1() => SHA1.Create();

  public static SHA256 CreateSha256() => SHA256.Create();

  public static SHA384 CreateSha384() => SHA384.Create();

  public static SHA512 CreateSha512() => SHA512.Create();

  public static RIPEMD160 CreateRipemd160() => RIPEMD160.Create();

  public static HMACMD5 CreateHmacMd5(byte[] key) => new HMACMD5(key);

  /// <summary>
  /// The two-argument overloads pass hashSize on to the Truncated types. The one-argument overloads
  /// return the framework HMAC classes directly.
  /// </summary>
  public static TruncatedHmacMd5 CreateHmacMd5(byte[] key, int hashSize) => new TruncatedHmacMd5(key, hashSize);

  public static HMACSHA1 CreateHmacSha1(byte[] key) => new HMACSHA1(key);

  public static TruncatedHmacSha1 CreateHmacSha1(byte[] key, int hashSize) => new TruncatedHmacSha1(key, hashSize);

  public static HMACSHA256 CreateHmacSha256(byte[] key) => new HMACSHA256(key);

  public static TruncatedHmacSha256 CreateHmacSha256(byte[] key, int hashSize) => new TruncatedHmacSha256(key, hashSize);

  public static HMACSHA384 CreateHmacSha384(byte[] key) => new HMACSHA384(key);

  public static TruncatedHmacSha384 CreateHmacSha384(byte[] key, int hashSize) => new TruncatedHmacSha384(key, hashSize);

  public static HMACSHA512 CreateHmacSha512(byte[] key) => new HMACSHA512(key);

  public static TruncatedHmacSha512 CreateHmacSha512(byte[] key, int hashSize) => new TruncatedHmacSha512(key, hashSize);

  public static HMACRIPEMD160 CreateHmacRipemd160(byte[] key) => new HMACRIPEMD160(key);
}
