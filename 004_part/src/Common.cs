/*
 * Maps a name to one of three fixed parameter sets (the 16-bit CRC that stood here too is in
 * ChecksumCalculator.cs). GetGroup compares the name against two strings per set and asks
 * the matching singleton provider for its result through ful. Each provider's CreateParameters
 * parses hex strings into big integers and combines them into sz, vj and lp objects.
 */
using Renci.SshNet.Security.Org.BouncyCastle.Math;
using System;

/// <summary>
/// Provides predefined group parameters by name.
/// </summary>
internal sealed class DiffieHellmanGroupFactory
{
    public DiffieHellmanGroupFactory()
    {
    }

    /// <summary>
    /// Each set is reachable under two names. An unrecognised or null name returns null rather than
    /// throwing, so callers must check the result.
    /// </summary>
    public static lp GetGroup(string name)
    {
        if (name == StringTable.gso(-188919397) || name == StringTable.gso(-188917068))
            return PrimeGroupProviderThree.Instance.ful();
        if (name == StringTable.gso(-188919417) || name == StringTable.gso(-188917084))
            return PrimeGroupProviderTwo.Instance.ful();
        if (name == StringTable.gso(-188919309) || name == StringTable.gso(-188917100))
            return PrimeGroupProviderOne.Instance.ful();
        return null;
    }

    /// <summary>
    /// The sign argument 1 reads the bytes as a non-negative magnitude, so a leading byte with its
    /// high bit set does not give a negative number.
    /// </summary>
    private static BigInteger FromHex(string hex)
    {
        return new BigInteger(1, rz.gav(hex));
    }

    /// <summary>
    /// The private constructor and the static Instance keep exactly one provider per set; GetGroup
    /// reaches it through the base qq's ful.
    /// </summary>
    internal sealed class PrimeGroupProviderOne : qq
    {
        private PrimeGroupProviderOne()
        {
        }

        internal static readonly qq Instance = new PrimeGroupProviderOne();

        protected override lp CreateParameters()
        {
            BigInteger modulus = FromHex(StringTable.gso(-188916321));
            BigInteger order, cofactor;
            BigInteger coefficientA = FromHex(StringTable.gso(-188916425));
            BigInteger coefficientB = FromHex(StringTable.gso(-188916369));
            byte[] seed = rz.gav(StringTable.gso(-188916518));
            // order must exist before sz is built, because sz takes it together with the modulus,
            // both coefficients and the cofactor. The seed bytes pass unchanged into lp.
            order = FromHex(StringTable.gso(-188916695));
            cofactor = BigInteger.pcy;
            sz curve = new sz(modulus, coefficientA, coefficientB, order, cofactor);
            // The generator is built from its own byte string against the sz just created, so it
            // has to come after it.
            vj generator = new vj(curve, rz.gav(StringTable.gso(-188916669)));
            return new lp(curve, generator, order, cofactor, seed);
        }
    }

    /// <summary>
    /// Built in the same way as PrimeGroupProviderOne; only the strings its values come from
    /// differ.
    /// </summary>
    internal sealed class PrimeGroupProviderTwo : qq
    {
        private PrimeGroupProviderTwo()
        {
        }

        internal static readonly qq Instance = new PrimeGroupProviderTwo();

        protected override lp CreateParameters()
        {
            BigInteger modulus = FromHex(StringTable.gso(-188915821));
            BigInteger order, cofactor;
            BigInteger coefficientA = FromHex(StringTable.gso(-188915737));
            BigInteger coefficientB = FromHex(StringTable.gso(-188915909));
            byte[] seed = rz.gav(StringTable.gso(-188915902));
            order = FromHex(StringTable.gso(-188916079));
            cofactor = BigInteger.pcy;
            sz curve = new sz(modulus, coefficientA, coefficientB, order, cofactor);
            vj generator = new vj(curve, rz.gav(StringTable.gso(-188916010)));
            return new lp(curve, generator, order, cofactor, seed);
        }
    }

    /// <summary>
    /// Built in the same way as PrimeGroupProviderOne; only the strings its values come from
    /// differ.
    /// </summary>
    internal sealed class PrimeGroupProviderThree : qq
    {
        private PrimeGroupProviderThree()
        {
        }

        internal static readonly qq Instance = new PrimeGroupProviderThree();

        protected override lp CreateParameters()
        {
            BigInteger modulus = FromHex(StringTable.gso(-188919297));
            BigInteger order, cofactor;
            BigInteger coefficientA = FromHex(StringTable.gso(-188919514));
            BigInteger coefficientB = FromHex(StringTable.gso(-188919443));
            byte[] seed = rz.gav(StringTable.gso(-188919660));
            order = FromHex(StringTable.gso(-188919581));
            cofactor = BigInteger.pcy;
            sz curve = new sz(modulus, coefficientA, coefficientB, order, cofactor);
            vj generator = new vj(curve, rz.gav(StringTable.gso(-188919766)));
            return new lp(curve, generator, order, cofactor, seed);
        }
    }
}
