/*
 * NativeComObject wraps a native COM interface pointer. GetOutput passes a SourceInfo's pointer
 * and length to GetOutputCore and returns the object it produces. The explicit conversion turns a
 * zero pointer into null instead of a wrapper around nothing.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Tracing;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security;
using System.Security.Permissions;
using System.Runtime.Remoting;

[Guid("727cad4e-d6af-4c9e-8a08-d695b11caa49")]
internal partial class NativeComObject : NativeObjectBase2, INativeComponent, ComponentRef, IComSink, IDisposable
{

	public NativeComObject(IntPtr handle) : base(handle)
	{}

	public ComObject2 GetOutput(SourceInfo source)
	{
		ComObject2 output;
		this.GetOutputCore(source.Pointer, source.Length, out output);
		return output;
	}

	public static explicit operator NativeComObject(IntPtr ptr)
	{
		if (!(ptr == IntPtr.Zero))
		{
			return new NativeComObject(ptr);
		}
		return null;
	}

}
