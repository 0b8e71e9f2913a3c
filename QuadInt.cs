/*
 * Four ints laid out in order with 4-byte packing, 16 bytes in all. IsZero is true only when all
 * four are zero.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 4)]
internal struct QuadInt
{
	public int Part1;

	public int Part2;

	public int Part3;

	public int Part4;

	public QuadInt(int part1, int part2, int part3, int part4)
	{
		Part1 = part1;
		Part2 = part2;
		Part3 = part3;
		Part4 = part4;
	}

	public bool IsZero()
	{
		if (Part1 == 0 && Part2 == 0 && Part3 == 0)
		{
			return Part4 == 0;
		}
		return false;
	}
}
