/*
 * Adds no behaviour of its own. Each constructor forwards to CreatedObjectHandle with either a raw
 * handle, or an owner plus InterfaceIdRegistry.InterfaceIdSecond and optionally an id.
 */
using System;
using System.Runtime.CompilerServices;

internal sealed class HandleWrapper : CreatedObjectHandle
{
	public HandleWrapper(nint handle)
		: base(handle)
	{
	}

	public HandleWrapper(ComObjectHandle2 owner)
		: base(owner, InterfaceIdRegistry.InterfaceIdSecond)
	{
	}

	public HandleWrapper(ComObjectHandle2 owner, Guid id)
		: base(owner, InterfaceIdRegistry.InterfaceIdSecond, id)
	{
	}
}
