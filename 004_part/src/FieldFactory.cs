/*
 * Builds field objects and checks their parameters. Binary fields come from an int vector that
 * must start at 0 and strictly increase, paired with the shared FieldOfOrderTwo instance. Other
 * fields come from a positive BigInteger q; when bitLength is below 3 and q.pej() gives 2 or 3,
 * the shared static instance is returned instead of a new ajo.
 */
using System;
using Renci.SshNet.Security.Org.BouncyCastle.Math;

internal abstract class FieldFactory
{
	protected FieldFactory()
	{
	}

	internal static readonly atk FieldOfOrderTwo = new ajo(BigInteger.pgh(2L));

	internal static readonly atk FieldOfOrderThree = new ajo(BigInteger.pgh(3L));

	public static vl CreateBinaryField(int[] lookupVector)
	{
		if (lookupVector[0] != 0)
		{
			throw new ArgumentException("Must be > 0", "lookupVector");
		}
		// Each entry must exceed the one before it, so {0, 1, 4} passes while {0, 3, 3} throws at
		// index 2.
		for (int i = 1; i < lookupVector.Length; i++)
		{
			if (lookupVector[i] <= lookupVector[i - 1])
			{
				throw new ArgumentException("Must be in strict increasing order", "lookupVector");
			}
		}
		return new aii(FieldOfOrderTwo, new atj(lookupVector));
	}

	public static atk CreateField(BigInteger q)
	{
		int bitLength = q.pdz();
		if (q.pfy() <= 0 || bitLength < 2)
		{
			throw new ArgumentException("Must be >= 2", "q");
		}
		if (bitLength < 3)
		{
			switch (q.pej())
			{
			case 2:
				return FieldOfOrderTwo;
			case 3:
				return FieldOfOrderThree;
			}
		}
		return new ajo(q);
	}
}
