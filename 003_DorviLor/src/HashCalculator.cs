/*
 * Holds a DataSource and a hash algorithm obtained from CryptoFactory.CreateSha1, and releases
 * that algorithm through the standard dispose pattern.
 */
using System;
using System.Security.Cryptography;

internal sealed class HashCalculator : MacAlgorithm2, IDisposable
{
    private System.Security.Cryptography.HashAlgorithm hashAlgorithm;

    private readonly DataSource dataSource;

    private bool disposed;

    public HashCalculator(DataSource source)
    {
        // A null source is rejected before any algorithm is created.
        if (source == null)
        {
            throw new ArgumentNullException(ObfuscatedStringCache.GetString(667304975));
        }
        dataSource = source;
        hashAlgorithm = CryptoFactory.CreateSha1();
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected void Dispose(bool disposing)
    {
        if (!disposed)
        {
            // Only an explicit Dispose releases the algorithm and sets the flag. The finalizer
            // path passes false and changes nothing, so a later Dispose still runs.
            if (disposing)
            {
                System.Security.Cryptography.HashAlgorithm algorithm = this.hashAlgorithm;
                if (algorithm != null)
                {
                    algorithm.Dispose();
                    this.hashAlgorithm = null;
                }
                disposed = true;
            }
        }
    }

    ~HashCalculator()
    {
        Dispose(false);
    }
}
