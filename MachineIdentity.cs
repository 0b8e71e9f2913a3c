/*
 * Builds and caches a machine identifier from hardware data. GetMachineId joins three WMI lookups,
 * falling back to the drive size and format and then to a string from the cache. CRC32 hashes of
 * the machine name and of that text form the hashed identity, which is encoded into the machine ID
 * and passed to AppEnvironment.XorEncodeText to build the signed identity, followed by a one-byte checksum.
 * GetSignedIdentity and GetHashedIdentity only return stored values, so GetMachineId must run
 * first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Management;
using System.Text;

internal sealed class MachineIdentity
{
	private static MachineSeed machineId;
	private static MachineSeed hashedIdentity;
	private static MachineSeed signedIdentity;
	public MachineIdentity ()
	{
	}
	/// <summary>
	/// Reads one property of a single management object; any failure, including a missing or null
	/// property, yields an empty string.
	/// </summary>
	private static string ReadManagementObjectValue ()
	{
		try
		{
			ManagementObject managementObject = new ManagementObject (ObfuscatedStringCache.GetString (667414414));
			managementObject.Get ();
			return managementObject[ObfuscatedStringCache.GetString (667414452)].ToString ();
		}
		catch
		{
		}
		return string.Empty;
	}
	/// <summary>
	/// Returns the named property of the first query result only, or an empty string when there are
	/// no results or the query fails.
	/// </summary>
	private static string ReadFirstSearchResult ()
	{
		try
		{
			ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher (ObfuscatedStringCache.GetString (667414477));
			ManagementObjectCollection managementObjectCollection = managementObjectSearcher.Get ();
			string result = string.Empty;
			foreach (ManagementBaseObject managementBaseObject in managementObjectCollection)
			{
				result = ((ManagementObject)managementBaseObject)[ObfuscatedStringCache.GetString (667414515)].ToString ();
				break;
			}
			return result;
		}
		catch
		{
		}
		return string.Empty;
	}
	/// <summary>
	/// Works like ReadFirstSearchResult with a different query and property.
	/// </summary>
	private static string ReadSecondSearchResult ()
	{
		try
		{
			ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher (ObfuscatedStringCache.GetString (667414541));
			ManagementObjectCollection managementObjectCollection = managementObjectSearcher.Get ();
			string result = string.Empty;
			foreach (ManagementBaseObject managementBaseObject in managementObjectCollection)
			{
				result = ((ManagementObject)managementBaseObject)[ObfuscatedStringCache.GetString (667414588)].ToString ();
				break;
			}
			return result;
		}
		catch
		{
		}
		return string.Empty;
	}
	/// <summary>
	/// Yields consecutive pieces of maxTokenLen characters, with a shorter last piece: "abcdefg"
	/// with 3 gives "abc", "def", "g". Because this is an iterator, its argument checks run only
	/// when enumeration starts.
	/// </summary>
	private static IEnumerable<string> SplitIntoChunks (string input, int maxTokenLen)
	{
		if (input == null)
		{
			throw new ArgumentNullException (ObfuscatedStringCache.GetString (667414339));
		}
		if (maxTokenLen <= 0)
		{
			throw new ArgumentException (ObfuscatedStringCache.GetString (667414359), ObfuscatedStringCache.GetString (667414397));
		}
		for (int offset = 0; offset < input.Length; offset += maxTokenLen)
		{
			yield return input.Substring (offset, Math.Min (maxTokenLen, input.Length - offset));
		}
	}
	public static string GetMachineId ()
	{
		try
		{
			// The identity is computed only while the cached machine ID is empty; later calls
			// return the stored value.
			if (string.IsNullOrEmpty (machineId.ewc ()))
			{
				string text = ReadFirstSearchResult () + ReadSecondSearchResult () + ReadManagementObjectValue ();
				if (string.IsNullOrEmpty (text))
				{
					try
					{
						DriveInfo driveInfo = new DriveInfo (ObfuscatedStringCache.GetString (667414607));
						text = driveInfo.TotalSize.ToString () + driveInfo.DriveFormat;
					}
					catch (Exception ex)
					{
						text = ObfuscatedStringCache.GetString (667414609);
					}
				}
				if (!string.IsNullOrEmpty (text))
				{
					Crc32Calculator crc = new Crc32Calculator ();
					uint num = crc.ComputeHash (Encoding.ASCII.GetBytes (Environment.MachineName));
					string str = num.ToString (ObfuscatedStringCache.GetString (667406066));
					num = crc.ComputeHash (Encoding.ASCII.GetBytes (text));
					string arg = str + num.ToString (ObfuscatedStringCache.GetString (667406066));
					hashedIdentity.ewf (arg);
					string text2 = EncodeAlphabet (hashedIdentity.ewc ());
					machineId.ewf (text2);
					string text3 = AppEnvironment.XorEncodeText (hashedIdentity.ewc ());
					signedIdentity.ewf (text3);
					byte b = 0;
					string text4 = signedIdentity.ewc ();
					// Sums the characters into a byte that wraps modulo 256, so "AB" gives 131;
					// Convert.ToByte throws for characters above 255, which ends in the outer
					// catch.
					for (int i = 0; i < text4.Length; i++)
					{
						char c = text4[i];
						b += Convert.ToByte (c);
					}
					string arg2 = signedIdentity.ewc () + b.ToString (ObfuscatedStringCache.GetString (667406781));
					signedIdentity.ewf (arg2);
				}
			}
		}
		catch (Exception ex2)
		{
			// Any exception leaves a fixed literal as the machine ID.
			machineId = new MachineSeed ("a3W)Xcd0q`");
		}
		return machineId.ewc ();
	}
	public static string GetSignedIdentity ()
	{
		return signedIdentity.ewc ();
	}
	public static string GetHashedIdentity ()
	{
		return hashedIdentity.ewc ();
	}
	/// <summary>
	/// Shifts hex characters into other letters: 0–5 become M–R, 6–9 become A–D, A–F become G–L,
	/// and anything else is kept, so "1A9" becomes "NGD".
	/// </summary>
	public static string EncodeAlphabet (string originalToken)
	{
		string text = string.Empty;
		foreach (char c in originalToken)
		{
			if (c >= '0' && c <= '5')
			{
				text += Convert.ToChar (Convert.ToByte (c) - Convert.ToByte ('0') + Convert.ToByte ('M')).ToString ();
			}
			else if (c >= '6' && c <= '9')
			{
				text += Convert.ToChar (Convert.ToByte (c) - Convert.ToByte ('6') + Convert.ToByte ('A')).ToString ();
			}
			else if (c >= 'A' && c <= 'F')
			{
				text += Convert.ToChar (Convert.ToByte (c) - Convert.ToByte ('A') + Convert.ToByte ('G')
					).ToString ();
			}
			else
			{
				text += c.ToString ();
			}
		}
		return text;
	}
	/// <summary>
	/// Reverses EncodeAlphabet for digits and A–F; letters in A–D, G–L or M–R that were never
	/// encoded are still shifted.
	/// </summary>
	public static string DecodeAlphabet (string token)
	{
		string text = string.Empty;
		foreach (char c in token)
		{
			if (c >= 'M' && c <= 'R')
			{
				text += Convert.ToChar (Convert.ToByte (c) - Convert.ToByte ('M') + Convert.ToByte ('0')).ToString ();
			}
			else if (c >= 'A' && c <= 'D')
			{
				text += Convert.ToChar (Convert.ToByte (c) - Convert.ToByte ('A') + Convert.ToByte ('6')).ToString ();
			}
			else if (c >= 'G' && c <= 'L')
			{
				text += Convert.ToChar (Convert.ToByte (c) - Convert.ToByte ('G') + Convert.ToByte ('A'
				)).ToString ();
			}
			else
			{
				text += c.ToString ();
			}
		}
		return text;
	}
	/// <summary>
	/// Parses two hex digits per byte, so "0AFF" gives 0x0A and 0xFF; null or empty input, an odd
	/// length or a non-hex digit returns null.
	/// </summary>
	public static byte[] HexToBytes (string text)
	{
		byte[] result = null;
		try
		{
			if (!string.IsNullOrEmpty (text))
			{
				result = new byte[text.Length / 2];
				for (int i = 0; i < text.Length; i += 2)
				{
					result[i / 2] = Convert.ToByte (text.Substring (i, 2), 16);
				}
			}
		}
		catch
		{
			result = null;
		}
		return result;
	}
}
