#pragma warning disable CS1591
#pragma warning disable IDE0060

using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

internal sealed partial class VTableProvider : CallbackRegistryBase
{
	public partial class VTable : CallbackRegistryBase.ComVtableBase
	{
			/// <summary>
			/// Each delegate is marked StdCall, so a function pointer made from it follows the
			/// stdcall convention. Each one returns an int status and takes the native object
			/// pointer first.
			/// </summary>
			[UnmanagedFunctionPointer(CallingConvention.StdCall)]
			internal delegate int ReadCallback(nint thisPtr, NativeArgument argument);

			[UnmanagedFunctionPointer(CallingConvention.StdCall)]
			internal delegate int WriteCallback(nint thisPtr, nint target, NativeBuffer2 buffer);

			/// <summary>
			/// Struct parameters such as PackedPoint and EffectSettings are passed by value, so
			/// their managed layout has to match what the native caller pushes.
			/// </summary>
			[UnmanagedFunctionPointer(CallingConvention.StdCall)]
			internal delegate int CreateCallback(nint thisPtr, PackedPoint point, nint first, nint second, nint third, EffectSettings settings);

			[UnmanagedFunctionPointer(CallingConvention.StdCall)]
			internal delegate int CloseCallback(nint thisPtr, nint first, nint second);

			[UnmanagedFunctionPointer(CallingConvention.StdCall)]
			internal delegate int QueryCallback(nint thisPtr, nint first, nint second, nint third, BrushInfo brush, NativeOutput output);

			[UnmanagedFunctionPointer(CallingConvention.StdCall)]
			internal delegate int ScaleCallback(nint thisPtr, nint first, nint second, float factor, nint result);

			[UnmanagedFunctionPointer(CallingConvention.StdCall)]
			internal delegate int ResetCallback(nint thisPtr, nint first, nint second);

			[UnmanagedFunctionPointer(CallingConvention.StdCall)]
			internal delegate int SetStateCallback(nint thisPtr, nint state);

			[UnmanagedFunctionPointer(CallingConvention.StdCall)]
			internal delegate int SetCallback(nint thisPtr, NativeDescriptor descriptor);

			[UnmanagedFunctionPointer(CallingConvention.StdCall)]
			internal delegate int DrawCallback(nint thisPtr, nint first, nint second, float width, BrushInfo brush, nint third, nint fourth);

			[UnmanagedFunctionPointer(CallingConvention.StdCall)]
			internal delegate int FlushCallback(nint thisPtr, nint target);

			[UnmanagedFunctionPointer(CallingConvention.StdCall)]
			internal delegate int ConfigureCallback(nint thisPtr, NativeData data);

			[UnmanagedFunctionPointer(CallingConvention.StdCall)]
			internal delegate int OpenCallback(nint thisPtr, NativeBuffer2 buffer);

			[UnmanagedFunctionPointer(CallingConvention.StdCall)]
			internal delegate int InitCallback(nint thisPtr, nint first, nint second, nint third);

			[UnmanagedFunctionPointer(CallingConvention.StdCall)]
			internal delegate int StartCallback(nint thisPtr, nint first, nint second);

			[UnmanagedFunctionPointer(CallingConvention.StdCall)]
			internal delegate int StopCallback(nint thisPtr, nint first, nint second);

			[UnmanagedFunctionPointer(CallingConvention.StdCall)]
			internal delegate int NotifyCallback(nint thisPtr, nint target);

			[UnmanagedFunctionPointer(CallingConvention.StdCall)]
			internal delegate int LayoutCallback(nint thisPtr, PackedPoint start, PackedPoint end, nint first, float width, nint second);

			[UnmanagedFunctionPointer(CallingConvention.StdCall)]
			internal delegate int BindCallback(nint thisPtr, nint first, nint second, nint third, nint fourth);

			/// <summary>
			/// This callback takes two 64-bit values, so unlike the nint parameters of its
			/// siblings, its argument sizes do not change with process bitness.
			/// </summary>
			[UnmanagedFunctionPointer(CallingConvention.StdCall)]
			internal delegate int SeekCallback(nint thisPtr, long first, long second);

			[UnmanagedFunctionPointer(CallingConvention.StdCall)]
			internal delegate int ResizeCallback(nint thisPtr, nint first, nint second, float value, nint result);

			/// <summary>
			/// Only the object pointer is passed. This one delegate type serves four different
			/// handlers in the constructor.
			/// </summary>
			[UnmanagedFunctionPointer(CallingConvention.StdCall)]
			internal delegate int ReleaseCallback(nint thisPtr);

		public VTable()
			: this(0)
		{
		}

		/// <summary>
		/// The base receives additionalSlots + 28, so a subclass asking for 2 extra slots gets a
		/// base sized for 30.
		/// </summary>
		public VTable(int additionalSlots)
			: base(additionalSlots + 28)
		{
			// Delegates reach iww in a fixed sequence, and reordering these calls changes which
			// handler iww receives at each step.
			iww(new ReleaseCallback(pnk));
			iww(new ReleaseCallback(pnl));
			iww(new OpenCallback(pnm));
			iww(new SeekCallback(pnn));
			iww(new ConfigureCallback(pno));
			iww(new NotifyCallback(pnp));
			iww(new SetStateCallback(pnq));
			iww(new ReadCallback(pnr));
			iww(new SetCallback(pns));
			iww(new FlushCallback(pnt));
			iww(new CreateCallback(pnu));
			iww(new LayoutCallback(pnv));
			iww(new ScaleCallback(pnw));
			iww(new ResizeCallback(pnx));
			iww(new DrawCallback(pny));
			iww(new QueryCallback(pnz));
			iww(new StopCallback(poa));
			iww(new StartCallback(pob));
			iww(new BindCallback(poc));
			iww(new InitCallback(pod));
			iww(new ResetCallback(poe));
			iww(new WriteCallback(pof));
			iww(new CloseCallback(pog));
			iww(new ReleaseCallback(poh));
			iww(new ReleaseCallback(poi));
		}
	}

	private static readonly VTable table = new VTable();

	public static nint GetFunctionPointer(ComObject comObject)
	{
		return NativeHandleBase.GetCallbackPointer(comObject);
	}

	protected override VtableDescriptor GetTable()
	{
		return table;
	}
}
