/*
 * Every instance returns one static callback table from GetTable. ToHandle converts a managed
 * object into a callback pointer through NativeHandleBase.
 */
using System;
using System.Runtime.InteropServices;

internal sealed partial class CallbackProvider : CallbackRegistryBase
{
	private static readonly CallbackTable callbackTable = new CallbackTable ();
	public CallbackProvider ()
	{
	}
	protected override VtableDescriptor GetTable ()
	{
		return callbackTable;
	}
	public static IntPtr ToHandle (ManagedObject managedObject)
	{
		return NativeHandleBase.GetCallbackPointer<ManagedObject> (managedObject);
	}
	public sealed partial class CallbackTable : VTableProvider.VTable
	{
		/// <summary>
		/// The table has a single slot, filled with a delegate that wraps rxn.
		/// </summary>
		public CallbackTable () : base(1)
		{
			this.iww (new NativeCallback (this.rxn));
		}

		[UnmanagedFunctionPointer (CallingConvention.StdCall)]
		internal delegate int NativeCallback (IntPtr instance, NativeArgument argument);
	}
}
