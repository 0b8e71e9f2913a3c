/*
 * Signs and checks data with keys taken from a KeyMaterial that must not be null, and leaves the
 * cryptographic work to CryptoHelper.
 */
using System;

internal sealed class SignatureVerifier : MacAlgorithm2, IDisposable
{
	private readonly KeyMaterial keyMaterial;

	private bool disposed;

	public SignatureVerifier(KeyMaterial keyMaterial)
	{
		if (keyMaterial == null)
		{
			throw new ArgumentNullException(ObfuscatedStringCache.GetString(667305026));
		}
		this.keyMaterial = keyMaterial;
	}

	public override bool Verify(byte[] data, byte[] signature)
	{
		// CryptoHelper.Verify takes the signature first and the data second, which is the reverse
		// of this method's parameter order.
		return CryptoHelper.Verify(signature, data, this.keyMaterial.GetVerifyKey());
	}

	public override byte[] Sign(byte[] data)
	{
		return CryptoHelper.Sign(data, this.keyMaterial.GetSignKey());
	}

	public void Dispose()
	{
		this.Dispose(true);
		GC.SuppressFinalize(this);
	}

	/// <summary>
	/// Only a call with disposing true sets the flag; the finalizer's call leaves it unchanged.
	/// </summary>
	protected void Dispose(bool disposing)
	{
		if (this.disposed)
		{
			return;
		}
		if (disposing)
		{
			this.disposed = true;
		}
	}

	~SignatureVerifier()
	{
		this.Dispose(false);
	}
}
