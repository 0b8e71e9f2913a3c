/*
 * The constructor and Write take a stream, CipherSettings and a buffer range but do nothing.
 */
using System;using System.IO;internal sealed class CryptoStreamWriter
{
	public CryptoStreamWriter(Stream stream, CipherSettings settings)
	{
	}

	public void Write(byte[] buffer, int offset, int count)
	{
	}
}
