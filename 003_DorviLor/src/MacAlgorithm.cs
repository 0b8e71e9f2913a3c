/*
 * Signs and verifies data using the held cipher. Both paths hash the input with the subclass's
 * ComputeDigest and wrap the hash, together with the algorithm OID, in a BER structure. Verify
 * compares that structure with what the cipher recovers from the signature, and signing passes it
 * to the cipher.
 */
using System;

internal abstract class MacAlgorithm : MacAlgorithm2
{
    private readonly sa cipher;
    private readonly ObjectIdentifier oid;

    protected abstract byte[] ComputeDigest(byte[] input);

    protected MacAlgorithm(ObjectIdentifier oid, sa cipher)
    {
        // Only cipher is checked for null; oid is stored as given.
        if (cipher == null)
        {
            throw new ArgumentNullException(ObfuscatedStringCache.GetString(667304568));
        }
        this.cipher = cipher;
        this.oid = oid;
    }

    public override bool Verify(byte[] input, byte[] signature)
    {
        byte[] expected = cipher.__nb5f94db08eb712e42405559e(signature);
        byte[] digest = ComputeDigest(input);
        return BlobConverter.aadn(ComputeHmac(digest), expected);
    }

    public override byte[] ComputeMac(byte[] input)
    {
        byte[] digest = ComputeDigest(input);
        byte[] digestInfo = ComputeHmac(digest);
        return BlobConverter.aado(cipher.fkz(digestInfo));
    }

    protected byte[] ComputeHmac(byte[] hash)
    {
        // The inner sequence holds the OID followed by a null, and the outer sequence holds that
        // inner sequence followed by the hash.
        BerBuffer algorithm = new BerBuffer();
        algorithm.Write(oid);
        algorithm.WriteNull();

        BerBuffer digestInfo = new BerBuffer();
        digestInfo.Write(algorithm);
        digestInfo.Write(hash);
        return digestInfo.GetSequenceBytes();
    }
}
