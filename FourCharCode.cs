/*
 * Packs four characters into one 32-bit code with the first character in the lowest byte, so
 * "ABCD" becomes 0x44434241. Converts implicitly to and from uint, int and string, and compares
 * and hashes by the raw code.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;

[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct FourCharCode : IEquatable<FourCharCode>, IFormattable
{
	public static readonly FourCharCode Empty = new FourCharCode(0);

	private uint code;

	/// <summary>
	/// Null text fails on Length, and any other length than four throws ArgumentException. Only
	/// characters up to 255 come back unchanged from ToString, which takes each byte back with a
	/// 0xFF mask.
	/// </summary>
	public FourCharCode(string text)
	{
		if (text.Length != 4)
		{
			throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, ObfuscatedStringCache.GetString(667294923), text), ObfuscatedStringCache.GetString(667294992));
		}
		code = ((uint)text[3] << 24) | ((uint)text[2] << 16) | ((uint)text[1] << 8) | text[0];
	}

	public FourCharCode(char ch1, char ch2, char ch3, char ch4)
	{
		code = ((uint)ch4 << 24) | ((uint)ch3 << 16) | ((uint)ch2 << 8) | ch1;
	}

	public FourCharCode(uint value)
	{
		code = value;
	}

	/// <summary>
	/// The int is reinterpreted bit for bit, so -1 becomes 0xFFFFFFFF, and the int conversion
	/// reverses this.
	/// </summary>
	public FourCharCode(int value)
	{
		code = (uint)value;
	}

	public static implicit operator uint(FourCharCode v)
	{
		return v.code;
	}

	public static implicit operator int(FourCharCode v)
	{
		return (int)v.code;
	}

	public static implicit operator FourCharCode(uint v)
	{
		return new FourCharCode(v);
	}

	public static implicit operator FourCharCode(int v)
	{
		return new FourCharCode(v);
	}

	public static implicit operator string(FourCharCode v)
	{
		return v.ToString();
	}

	/// <summary>
	/// Like the string constructor, this conversion throws for any string that is not four
	/// characters long.
	/// </summary>
	public static implicit operator FourCharCode(string v)
	{
		return new FourCharCode(v);
	}

	public override string ToString()
	{
		return string.Format(ObfuscatedStringCache.GetString(667321997), new string(new char[4]
		{
			(char)(code & 0xFF),
			(char)((code >> 8) & 0xFF),
			(char)((code >> 16) & 0xFF),
			(char)((code >> 24) & 0xFF)
		}));
	}

	public bool Equals(FourCharCode obj)
	{
		return code == obj.code;
	}

	public override bool Equals(object? obj)
	{
		if (obj == null)
		{
			return false;
		}
		if (obj is FourCharCode obj2)
		{
			return Equals(obj2);
		}
		return false;
	}

	public override int GetHashCode()
	{
		return (int)code;
	}

	/// <exception cref="T:System.FormatException">The value of the current instance cannot be formatted as requested by <paramref name="format" />.</exception>
	public string ToString(string? format, IFormatProvider? formatProvider)
	{
		// A null or empty format falls back to the default name, which yields the character text.
		// One other name, matched case-insensitively, formats the code with a fixed numeric
		// format. Anything else goes to uint.ToString unchanged.
		if (string.IsNullOrEmpty(format))
		{
			format = ObfuscatedStringCache.GetString(667386260);
		}
		if (formatProvider == null)
		{
			formatProvider = CultureInfo.CurrentCulture;
		}
		string text = format.ToUpperInvariant();
		if (text == ObfuscatedStringCache.GetString(667386260))
		{
			return ToString();
		}
		if (text == ObfuscatedStringCache.GetString(667295003))
		{
			return code.ToString(ObfuscatedStringCache.GetString(667295011), formatProvider);
		}
		return code.ToString(format, formatProvider);
	}

	public static bool operator ==(FourCharCode left, FourCharCode right)
	{
		return left.Equals(right);
	}

	public static bool operator !=(FourCharCode left, FourCharCode right)
	{
		return !left.Equals(right);
	}
}
