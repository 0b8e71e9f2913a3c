/*
 * Wraps a native state block, either around an existing pointer or by asking a ContextFactory to
 * build one. The shorter constructors pass null for the flags, size or value pair they omit, and
 * all lead to the five-argument constructor.
 */
using System;
using System.Runtime.InteropServices;

[Guid("2cd90695-12e2-11dc-9fed-001143a055f9")]
internal sealed partial class NativeStateBlock : ContextFactory
{
	public NativeStateBlock(ContextFactory a, NativeSource source)
		: this(a, source, default(ContextFlags?), default(IntPair?), default(ValuePair?))
	{
	}

	public NativeStateBlock(ContextFactory a, NativeSource source, ContextFlags flags)
		: this(a, source, flags, default(IntPair?), default(ValuePair?))
	{
	}

	public NativeStateBlock(ContextFactory a, NativeSource source, ValuePair? pair)
		: this(a, source, default(ContextFlags?), default(IntPair?), pair)
	{
	}

	public NativeStateBlock(ContextFactory a, NativeSource source, ContextFlags? flags, IntPair? size, ValuePair? pair)
		: base(IntPtr.Zero)
	{
		// The base starts with a zero pointer, and the factory's Initialize gets this instance as
		// its last argument.
		a.Initialize(flags, size, pair, source, this);
	}

	public NativeStateBlock(nint a) : base(a)
	{
	}

	public static explicit operator NativeStateBlock(nint a)
	{
		if (!(a == IntPtr.Zero))
		{
			return new NativeStateBlock(a);
		}
		return null;
	}

	public NativeState GetDescriptor()
	{
		QueryDescriptor(out var state);
		return state;
	}
}
