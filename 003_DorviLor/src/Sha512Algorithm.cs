/*
 * Supplies SHA-512 to the akn base. HashSize reports 512 bits, and each digest uses a fresh SHA512
 * instance that is disposed after the call.
 */
using System.Security.Cryptography;

internal abstract class Sha512Algorithm : akn
{
    protected override int HashSize
    {
        get { return 512; }
    }

    protected override byte[] ComputeDigest(byte[] input)
    {
        using (SHA512 sha512 = CryptoFactory.CreateSha512())
        {
            return sha512.ComputeHash(input);
        }
    }
}
