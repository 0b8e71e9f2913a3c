/// <summary>
/// Four floats in fixed order X, Y, Z, W with 4-byte packing; the constructor maps red, green, blue
/// and alpha onto them.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4)]
internal struct Vector4
{
	public float X;

	public float Y;

	public float Z;

	public float W;

	public Vector4(float red, float green, float blue, float alpha)
	{
		X = red;
		Y = green;
		Z = blue;
		W = alpha;
	}
}
