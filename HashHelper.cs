/// <summary>
/// Supplies a random seed per process and mixes two ints.
/// </summary>
internal static class HashHelper
{
	public static readonly int instanceHash = System.Guid.NewGuid().GetHashCode();

	public static int MixHash(int first, int second)
	{
		// Rotate left by 5, then add: + binds tighter than ^, so the result is (rotl(first, 5) +
		// first) ^ second.
		uint rotated = (uint)(first << 5 | (int)((uint)first >> 27));
		return (int)rotated + first ^ second;
	}
}
