/*
 * Four-byte boolean for interop that stores 1 or 0 when built from bool. Conversion to bool treats
 * any non-zero value as true, while equality compares the raw ints, so values 1 and 2 read from
 * native memory both convert to true yet are unequal.
 */
using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct NativeBool : IEquatable<NativeBool>
{
	private readonly int value;

	public NativeBool(bool value)
	{
		this.value = (value ? 1 : 0);
	}

	public bool Equals(NativeBool other)
	{
		return value == other.value;
	}

	public override bool Equals(object obj)
	{
		if (obj == null)
		{
			return false;
		}
		return obj is NativeBool && Equals((NativeBool)obj);
	}

	public override int GetHashCode()
	{
		return value;
	}

	public static bool operator ==(NativeBool left, NativeBool right)
	{
		return left.Equals(right);
	}

	public static bool operator !=(NativeBool left, NativeBool right)
	{
		return !left.Equals(right);
	}

	public static implicit operator bool(NativeBool nativeValue)
	{
		return nativeValue.value != 0;
	}

	public static implicit operator NativeBool(bool boolValue)
	{
		return new NativeBool(boolValue);
	}

	public override string ToString()
	{
		return string.Format(ObfuscatedStringCache.GetString(667321997), value != 0);
	}
}
