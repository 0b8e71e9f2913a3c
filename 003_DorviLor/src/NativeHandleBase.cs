/*
 * Holds a raw native handle and an optional tag, and gives derived wrappers hooks that run around
 * handle changes. SetHandle is the only path that replaces the handle, so both the constructor and
 * TransferFrom fire OnHandleChanging before the swap and OnHandleReleased after it. The static
 * factories return null for zero pointers and otherwise build wrappers by reflection.
 * GetCallbackPointer turns a managed callback into a native pointer.
 */
using System;

internal class NativeHandleBase : ComArrayBase, IComSink, IDisposable
{
	protected internal unsafe void* handle;

	private object tag;

	public NativeHandleBase(IntPtr rIntPtr)
	{
		this.SetHandle(rIntPtr);
	}

	protected NativeHandleBase()
	{
	}

	public object GetTag()
	{
		return this.tag;
	}

	public void SetTag(object value)
	{
		this.tag = value;
	}

	public unsafe IntPtr GetHandle()
	{
		return (IntPtr)this.handle;
	}

	/// <summary>
	/// Setting the same pointer again does nothing, so the hooks run only on a real change.
	/// OnHandleReleased receives the old pointer after the field already holds the new one.
	/// </summary>
	public unsafe void SetHandle(IntPtr value)
	{
		void* ptr = (void*)value;
		bool flag = (IntPtr)this.handle != (IntPtr)ptr;
		if (flag)
		{
			this.OnHandleChanging();
			void* ptr2 = this.handle;
			this.handle = ptr;
			this.OnHandleReleased((IntPtr)ptr2);
		}
	}

	public static explicit operator IntPtr(NativeHandleBase rcObject)
	{
		NativeHandleBase nativeHandle = rcObject;
		if (nativeHandle != null)
		{
			return nativeHandle.GetHandle();
		}
		return IntPtr.Zero;
	}

	/// <summary>
	/// Moves ownership: the source is reset to zero, so only this object keeps the pointer.
	/// </summary>
	protected void TransferFrom(NativeHandleBase rcObject)
	{
		this.SetHandle(rcObject.GetHandle());
		rcObject.SetHandle(IntPtr.Zero);
	}

	protected void TransferFrom(IntPtr rIntPtr)
	{
		this.SetHandle(rIntPtr);
	}

	protected virtual void OnHandleChanging()
	{
	}

	protected virtual void OnHandleReleased(IntPtr previousHandle)
	{
	}

	protected override void Dispose(bool disposing)
	{
	}

	/// <summary>
	/// T needs a public constructor that takes one IntPtr; if it has none, Activator throws.
	/// </summary>
	public static T CreateWrapper<T>(IntPtr nativePointer) where T : NativeHandleBase
	{
		if (!(nativePointer == IntPtr.Zero))
		{
			return (T)((object)Activator.CreateInstance(typeof(T), new object[]
			{
				nativePointer
			}));
		}
		return default(T);
	}

	internal static T CreateFromHandle<T>(IntPtr nativePointer)
	{
		bool flag = nativePointer != IntPtr.Zero;
		T result;
		if (flag)
		{
			result = (T)((object)Activator.CreateInstance(typeof(T), new object[]
			{
				nativePointer
			}));
		}
		else
		{
			result = (T)((object)null);
		}
		return result;
	}

	public static IntPtr GetCallbackPointer<TCallback>(IComSink callback) where TCallback : IComSink
	{
		bool flag = callback == null;
		IntPtr result;
		if (flag)
		{
			result = IntPtr.Zero;
		}
		else
		{
			bool flag2 = callback is NativeHandleBase;
			if (flag2)
			{
				result = ((NativeHandleBase)callback).GetHandle();
			}
			else
			{
				ServiceContainer container = callback.GetShadow() as ServiceContainer;
				bool flag3 = container == null;
				if (flag3)
				{
					container = new ServiceContainer();
					container.Initialize(callback);
				}
				result = container.GetServicePointer(typeof(TCallback));
			}
		}
		return result;
	}

	IDisposable IComSink.GetShadow()
	{
		throw new InvalidOperationException(ObfuscatedStringCache.GetString(667316941));
	}

	void IComSink.SetShadow(IDisposable shadow)
	{
		throw new InvalidOperationException(ObfuscatedStringCache.GetString(667316941));
	}
}
