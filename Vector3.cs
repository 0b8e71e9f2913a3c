/// <summary>
/// Three floats X, Y, Z in fixed order with 4-byte packing, 12 bytes in all.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4)]
internal struct Vector3
{
	public float X;

	public float Y;

	public float Z;

	public Vector3(float x, float y, float z)
	{
		X = x;
		Y = y;
		Z = z;
	}
}
