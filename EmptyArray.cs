/// <summary>
/// Gives each element type one shared zero-length array, which avoids repeated allocations.
/// </summary>
internal static class EmptyArray<T0>
{
	public static readonly T0[] Empty = new T0[0];
}
