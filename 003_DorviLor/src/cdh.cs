/*
 * Wraps native pointers as a callback sink and as a plain component object. The sink's Process
 * methods forward attributes, messages and input to the matching native handlers. ProcessEvent and
 * ProcessInput both call HandleInput, so for the same arguments they act the same.
 */
using System;
using System.Runtime.InteropServices;

[Guid("a248fd3f-3e6c-4e63-9f03-7f68ecc91db9")]
internal sealed partial class NativeCallbackSink : NativeObjectBase2, INativeNotifier, IDisposable, ComponentRef, IComSink
{
	public NativeCallbackSink(nint a) : base(a)
	{
	}

	public void ProcessAttributes(NativeResource a, NativeArguments args)
	{
		HandleAttributes(a, args);
	}

	public void ProcessMessage(NativeMessage a)
	{
		HandleMessage(a);
	}

	public void ProcessInput(NativeArguments a)
	{
		HandleInput(a);
	}

	public static explicit operator NativeCallbackSink(nint a)
	{
		if (!(a == IntPtr.Zero))
		{
			return new NativeCallbackSink(a);
		}
		return null;
	}

	public void ProcessEvent(NativeArguments a)
	{
		HandleInput(a);
	}
}
[Guid("2F0C601F-D2C6-468C-ABFA-49495D983ED1")]
internal sealed class NativeComponent : NativeObjectBase2
{
	public NativeComponent(nint a) : base(a)
	{
	}

	public static explicit operator NativeComponent(nint a)
	{
		if (!(a == IntPtr.Zero))
		{
			return new NativeComponent(a);
		}
		return null;
	}
}
