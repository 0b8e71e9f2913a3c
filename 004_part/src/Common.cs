/*
 * Holds two unrelated helpers. The first is a table-driven 16-bit CRC that uses the reflected
 * polynomial 0xA001, starts from zero and applies no final XOR; its table is filled once per
 * instance in the constructor and then read by every checksum call. The second maps a name to one
 * of three fixed parameter sets. GetGroup compares the name against two strings per set and asks
 * the matching singleton provider for its result through ful. Each provider's CreateParameters
 * parses hex strings into big integers and combines them into sz, vj and lp objects.
 */
using Renci.SshNet.Security.Org.BouncyCastle.Math;
using System;

/// <summary>
/// Utilities CRC16.
/// </summary>
internal sealed class Crc16Calculator
{
    /// <summary>
    /// Entry i holds the CRC of the single byte i, so the checksum loop does one lookup per byte
    /// instead of eight bit steps.
    /// </summary>
    private readonly ushort[] lookupTable = new ushort[256];

    /// <summary>
    /// Initializes a new instance of the <see cref="Crc16Calculator"/> class.
    /// </summary>
    public Crc16Calculator()
    {
        ushort j;
        ushort cc;
        for (ushort i = 0; i < lookupTable.Length; i++)
        {
            j = 0;
            cc = i;
            // Eight shift steps per byte, least significant bit first, because the polynomial is
            // in reflected form. Worked for i = 1: j goes 0xA001, 0xF001, 0xD801, 0xCC01, 0xC601,
            // 0xC301, 0xC181, 0xC0C1, so lookupTable[1] is 0xC0C1.
            for (byte k = 0; k < 8; k++)
            {
                // If the low bit of the remainder differs from the low bit of the input, the
                // polynomial is folded in after the shift.
                if (((j ^ cc) & 1) != 0)
                    j = (ushort)((j >> 1) ^ 0xa001);
                else
                    j >>= 1;
                cc >>= 1;
            }
            lookupTable[i] = j;
        }
    }

    /// <summary>Calculate the CRC16 of an array of byte, starting at the given offset.</summary>
    /// <param name="p_buffer">Buffer of byte on which to calculate the CRC16</param>
    /// <param name="p_offset">Index of the first byte to include</param>
    /// <returns>The CRC16 value.</returns>
    public ushort ComputeChecksum(byte[] p_buffer, int p_offset)
    {
        // Because the CRC starts at zero, an offset at or past the end returns 0. A negative
        // offset throws an index exception, and a null buffer throws a null reference exception.
        ushort hwCrc = 0;
        for (int i = p_offset; i < p_buffer.Length; i++)
        {
            byte abyte = p_buffer[i];
            // The next data byte is mixed with the low byte of the running CRC to pick the table
            // entry, and the high byte shifts down into place. For the buffer {0x01} at offset 0,
            // this gives lookupTable[0 ^ 1] ^ 0 = 0xC0C1, which ComputeChecksumBytes returns as
            // {0xC1, 0xC0} on a little-endian machine.
            hwCrc = (ushort)(lookupTable[(byte)(hwCrc ^ abyte)] ^ (ushort)(hwCrc >> 8));
        }
        return hwCrc;
    }

    /// <summary>Calculate the CRC16 of an array of byte, starting at the given offset.</summary>
    /// <param name="p_buffer">Buffer of byte on which to calculate the CRC16</param>
    /// <param name="p_offset">Index of the first byte to include</param>
    /// <returns>The CRC16 value as bytes in machine byte order.</returns>
    public byte[] ComputeChecksumBytes(byte[] p_buffer, int p_offset) => BitConverter.GetBytes(ComputeChecksum(p_buffer, p_offset));
}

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
