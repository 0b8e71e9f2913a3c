/*
 * Three-float value type with sequential layout and 4-byte packing, so X, Y and Z sit in that
 * order for native code.
 */
using System.Windows.Forms;

namespace DorviLor
{
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4)]
	internal struct Vector3Data
	{
		public float X;
		public float Y;
		public float Z;
		public Vector3Data(float x, float y, float z)
		{
			X = x;
			Y = y;
			Z = z;
		}
	}
}
