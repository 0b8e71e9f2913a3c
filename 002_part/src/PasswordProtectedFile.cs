/*
 * Holds the key material for one password-protected stream: a fresh random salt from Create, or a
 * salt and a two-byte verifier read by Open. The key, the IV and a two-byte check value are
 * consecutive outputs of PBKDF2 (Rfc2898DeriveBytes, 1000 iterations) over the password and salt.
 * They are derived lazily on first use and again after SetPassword. Open and SetPassword compare
 * the check value with the stored verifier and throw WrongPasswordException on a mismatch.
 * VerifyHeader compares ten further bytes with expectedHeader, which must be set before it is
 * called.
 */
using System.IO;
using System.Security.Cryptography;

internal sealed class PasswordProtectedFile
{
	internal byte[] Salt;

	internal byte[] verifier;

	internal byte[] checksum;

	internal int keySize;

	private byte[] iv;

	private byte[] header;

	private byte[] key;

	private short storedVerifier;

	private short computedVerifier;

	private int iterations = 1000;

	private string password;

	private bool keysDerived;

	public byte[] expectedHeader;

	private PasswordProtectedFile(string password, int keySize)
	{
		this.password = password;
		this.keySize = keySize;
	}

	public static PasswordProtectedFile Create(string password, int keySize)
	{
		var file = new PasswordProtectedFile(password, keySize);
		// keySize is in bits: 256 gives a 32-byte key and a 16-byte salt.
		int saltLength = file.GetKeyLength() / 2;
		file.Salt = new byte[saltLength];
		using (var random = RandomNumberGenerator.Create())
		{
			random.GetBytes(file.Salt);
		}

		return file;
	}

	public static PasswordProtectedFile Open(string password, int keySize, Stream input)
	{
		var file = new PasswordProtectedFile(password, keySize);
		int saltLength = file.GetKeyLength() / 2;
		file.Salt = new byte[saltLength];
		file.verifier = new byte[2];
		ReadFully(input, file.Salt);
		ReadFully(input, file.verifier);
		// Little-endian: stored bytes 0x34, 0x12 give 0x1234.
		file.storedVerifier = (short)(file.verifier[0] + (file.verifier[1] * 256));
		// With a null password the check is skipped; SetPassword can supply the password and run
		// the check later.
		if (password != null)
		{
			// GetVerifier is called twice, but keysDerived makes only the first call derive.
			file.computedVerifier = (short)(file.GetVerifier()[0] + (file.GetVerifier()[1] * 256));
			if (file.computedVerifier != file.storedVerifier)
			{
				throw new WrongPasswordException(ResourceStrings.Resolve(211463798));
			}
		}

		return file;
	}

	public byte[] GetVerifier()
	{
		if (!keysDerived)
		{
			DeriveKeys();
		}

		return checksum;
	}

	public byte[] GetSalt()
	{
		return Salt;
	}

	/// <summary>
	/// Stops quietly at end of stream, so a short input leaves the tail of buffer as zeros.
	/// </summary>
	private static void ReadFully(Stream input, byte[] buffer)
	{
		int offset = 0;
		while (offset < buffer.Length)
		{
			int read = input.Read(buffer, offset, buffer.Length - offset);
			if (read <= 0)
			{
				break;
			}

			offset += read;
		}
	}

	private int GetKeyLength()
	{
		return keySize / 8;
	}

	public int GetHeaderLength()
	{
		// Salt length plus 12: a 256-bit key gives 16 + 10 + 2 = 28.
		return GetKeyLength() / 2 + 10 + 2;
	}

	public void SetPassword(string value)
	{
		password = value;
		// Clearing keysDerived makes the next GetKey, GetIv or GetVerifier derive again from the
		// new password.
		keysDerived = false;
		if (password != null)
		{
			computedVerifier = (short)(GetVerifier()[0] + (GetVerifier()[1] * 256));
			if (computedVerifier != storedVerifier)
			{
				throw new WrongPasswordException();
			}
		}
	}

	private void DeriveKeys()
	{
		// Key, IV and check bytes are successive slices of one derived output, so changing the
		// order of these GetBytes calls changes all three.
		var derive = new Rfc2898DeriveBytes(password, GetSalt(), iterations);
		key = derive.GetBytes(GetKeyLength());
		iv = derive.GetBytes(GetKeyLength());
		checksum = derive.GetBytes(2);
		keysDerived = true;
	}

	public byte[] GetKey()
	{
		if (!keysDerived)
		{
			DeriveKeys();
		}

		return key;
	}

	public byte[] GetIv()
	{
		if (!keysDerived)
		{
			DeriveKeys();
		}

		return iv;
	}

	public void VerifyHeader(Stream input)
	{
		bool mismatch = false;
		header = new byte[10];
		ReadFully(input, header);
		if (header.Length != expectedHeader.Length)
		{
			mismatch = true;
		}

		if (!mismatch)
		{
			// Every byte is compared with no early exit. expectedHeader must hold 10 bytes to
			// match.
			for (int i = 0; i < header.Length; i++)
			{
				if (header[i] != expectedHeader[i])
				{
					mismatch = true;
				}
			}
		}

		if (mismatch)
		{
			throw new InvalidHeaderException(ResourceStrings.Resolve(211463707));
		}
	}
}
