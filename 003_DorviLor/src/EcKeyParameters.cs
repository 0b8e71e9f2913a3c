/*
 * Holds a private key as eight big-number components kept by position in the inherited entries
 * array: modulus, public exponent, private exponent, two primes, two derived residues and a
 * coefficient. The key is built either from a serialized blob, which the base constructor parses
 * and which must yield exactly eight entries, or from six components, with the two residues
 * computed here. Accessors past index 1 return BigNumber.sfe() when the array is shorter, which
 * happens after SetEntries replaces it with only two entries. The reader handed out by
 * CreateAlgorithm is created on first use, cached and released on Dispose.
 */
using System;
using System.Text;

internal sealed class EcKeyParameters : SignatureScheme, IDisposable
{
    private ComponentReader algorithm;
    private bool disposed;

    public EcKeyParameters()
    {
    }

    public EcKeyParameters(byte[] data)
        : base(data)
    {
        // The base constructor has already filled entries from data; any count other than eight is
        // rejected, so every positional accessor reads a real entry after this constructor.
        if (entries.Length != 8)
        {
            throw new InvalidOperationException(ObfuscatedStringCache.GetString(667305059));
        }
    }

    public EcKeyParameters(BigNumber modulus, BigNumber publicExponent, BigNumber privateExponent, BigNumber primeP, BigNumber primeQ, BigNumber coefficient)
    {
        // Positions 5 and 6 are derived rather than passed in. For example, privateExponent 23 and
        // primeP 11 give 23 mod 10 = 3 at index 5.
        entries = new BigNumber[8]
        {
            modulus,
            publicExponent,
            privateExponent,
            primeP,
            primeQ,
            ComputeResidue(privateExponent, primeP),
            ComputeResidue(privateExponent, primeQ),
            coefficient
        };
    }

    public BigNumber GetPrimary()
    {
        return entries[0];
    }

    public BigNumber GetSecondary()
    {
        return entries[1];
    }

    public BigNumber GetTertiary()
    {
        if (entries.Length > 2)
        {
            return entries[2];
        }

        // The fallback covers arrays shorter than eight entries, such as the two-entry array left
        // by SetEntries.
        return BigNumber.sfe();
    }

    public BigNumber GetQuaternary()
    {
        if (entries.Length > 3)
        {
            return entries[3];
        }

        return BigNumber.sfe();
    }

    public BigNumber GetQuinary()
    {
        if (entries.Length > 4)
        {
            return entries[4];
        }

        return BigNumber.sfe();
    }

    public BigNumber GetRemainder()
    {
        if (entries.Length > 5)
        {
            return entries[5];
        }

        return BigNumber.sfe();
    }

    public BigNumber GetModuloResidue()
    {
        if (entries.Length > 6)
        {
            return entries[6];
        }

        return BigNumber.sfe();
    }

    public BigNumber GetLast()
    {
        if (entries.Length > 7)
        {
            return entries[7];
        }

        return BigNumber.sfe();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override int GetEntryCount()
    {
        return GetPrimary().sem();
    }

    [System.Runtime.CompilerServices.SpecialName]
    protected override MacAlgorithm2 CreateAlgorithm()
    {
        if (algorithm == null)
        {
            algorithm = new ComponentReader(this);
        }

        return algorithm;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override BigNumber[] GetEntries()
    {
        // Order is reversed: entry 1 comes first, then entry 0. SetEntries swaps them back, so
        // passing this result to SetEntries restores the original positions 0 and 1.
        return new BigNumber[2]
        {
            GetSecondary(),
            GetPrimary()
        };
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override void SetEntries(BigNumber[] values)
    {
        if (values.Length != 2)
        {
            throw new InvalidOperationException(ObfuscatedStringCache.GetString(667305059));
        }

        // All eight components are replaced by these two, so GetTertiary through GetLast return
        // sfe() from now on.
        entries = new BigNumber[2]
        {
            values[1],
            values[0]
        };
    }

    private static BigNumber ComputeResidue(BigNumber value, BigNumber prime)
    {
        // Example: prime 13 gives divisor 12, and a value of 29 yields 29 mod 12 = 5.
        BigNumber divisor = prime - new BigNumber(1);
        return value % divisor;
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    protected void Dispose(bool disposing)
    {
        // The disposed flag is set only on the disposing path, so a finalizer run releases nothing
        // and leaves the object still marked live.
        if (!disposed)
        {
            if (disposing)
            {
                ComponentReader current = algorithm;
                if (current != null)
                {
                    current.Dispose();
                    algorithm = null;
                }

                disposed = true;
            }
        }
    }

    ~EcKeyParameters()
    {
        Dispose(disposing: false);
    }
}
