/*
 * Pairs two ints with value equality, so Equals, == and != all compare both fields.
 */
using System;

internal struct IntPair : IEquatable<IntPair>
{
	/// <summary>
	/// Empty and Default are the same (0, 0) value.
	/// </summary>
	public static readonly IntPair Empty = new IntPair(0, 0);

	public static readonly IntPair Default = Empty;

	public int First;

	public int Second;

	public IntPair(int a, int second)
	{
		First = a;
		Second = second;
	}

	public bool Equals(IntPair a)
	{
		if (a.First == First)
		{
			return a.Second == Second;
		}
		return false;
	}

	public override bool Equals(object a)
	{
		if (!(a is IntPair))
		{
			return false;
		}
		return Equals((IntPair)a);
	}

	public override int GetHashCode()
	{
		// For example, (2, 5) gives 2*397 = 794, and 794 XOR 5 = 799, while (5, 2) gives 1985 XOR
		// 2 = 1987. The multiply keeps swapped pairs from hashing alike.
		return First * 397 ^ Second;
	}

	public static bool operator ==(IntPair a, IntPair other)
	{
		return a.Equals(other);
	}

	public static bool operator !=(IntPair a, IntPair other)
	{
		return !a.Equals(other);
	}

	public override string ToString()
	{
		return string.Format(ObfuscatedStringCache.GetString(667296682), First, Second);
	}
}
