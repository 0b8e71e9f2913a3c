/*
 * Defines fixed groups of ints and a native callback table. TenValueSet holds exactly ten ints
 * copied from an array, and ValueSetTriple groups three such sets. NativeProcTableProvider shares
 * one static table holding a single stdcall read callback.
 */
using System.Runtime.InteropServices;

internal struct ValueSetTriple
{
	public TenValueSet First;

	public TenValueSet Second;

	public TenValueSet Third;

	public ValueSetTriple(TenValueSet a, TenValueSet second, TenValueSet third)
	{
		First = a;
		Second = second;
		Third = third;
	}
}
internal struct TenValueSet
{
	internal int Value0;

	internal int Value1;

	internal int Value2;

	internal int Value3;

	internal int Value4;

	internal int Value5;

	internal int Value6;

	internal int Value7;

	internal int Value8;

	internal int Value9;

	/// <summary>
	/// The length is passed to NativeValidator.Check before any element is read. The ten values are
	/// then copied in order.
	/// </summary>
	internal TenValueSet(params int[] a)
	{
		NativeValidator.Check(a.Length == 10, ObfuscatedStringCache.GetString(667336602));
		Value0 = a[0];
		Value1 = a[1];
		Value2 = a[2];
		Value3 = a[3];
		Value4 = a[4];
		Value5 = a[5];
		Value6 = a[6];
		Value7 = a[7];
		Value8 = a[8];
		Value9 = a[9];
	}
}
internal sealed partial class NativeProcTableProvider : NativeProcTableBase
{
	private sealed partial class ProcTable : NativeProcTableBase.MethodTable
	{
		/// <summary>
		/// The out parameters must all be assigned by OnRead before it returns to native code.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate int ReadCallback(nint p0, int p1, out int p2, out NativeOutValue p3, out byte p4);

		/// <summary>
		/// The base is sized for one method, matching the single AddMethod call.
		/// </summary>
		public ProcTable()
			: base(1)
		{
			AddMethod(new ReadCallback(OnRead));
		}
	}

	/// <summary>
	/// The table is static, so every provider instance returns the same table and delegates.
	/// </summary>
	private static readonly ProcTable table = new ProcTable();

	public NativeProcTableProvider()
	{
	}

	public static nint GetFunctionPointer(NativeObjectRef a)
	{
		return NativeHandleBase.GetCallbackPointer(a);
	}

	[System.Runtime.CompilerServices.SpecialName]
	protected override VtableDescriptor GetTable()
	{
		return table;
	}
}
