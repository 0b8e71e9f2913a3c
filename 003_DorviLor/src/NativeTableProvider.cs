/*
 * Provides one shared native function table with two stdcall callbacks, attach and query. It also
 * turns a handle source into the pointer that native code calls through.
 */
using System.Runtime.InteropServices;

internal sealed partial class NativeTableProvider : NativeFunctionBase
{
	public sealed partial class Table : NativeFunctionBase.MethodTable
	{
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate int AttachCallback(nint p0, nint p1);

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate int QueryCallback(nint p0, nint p1, out int p2, out int p3, out int p4);

		/// <summary>
		/// The base is sized for the two callbacks plus the number of extra slots given. The static
		/// table passes zero, so it holds exactly these two.
		/// </summary>
		public Table(int a)
			: base(2 + a)
		{
			AddMethod(new AttachCallback(OnAttach));
			AddMethod(new QueryCallback(OnQuery));
		}
	}

	private static readonly Table table = new Table(0);

	public NativeTableProvider()
	{
	}

	public static nint ToNativePointer(NativeHandleSource a)
	{
		return NativeHandleBase.GetCallbackPointer(a);
	}

	[System.Runtime.CompilerServices.SpecialName]
	protected override VtableDescriptor GetTable()
	{
		return table;
	}
}
