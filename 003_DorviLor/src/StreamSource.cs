/// <summary>
/// Wraps a COM stream through ComStreamWrapper. Every handle-based constructor supplies
/// InterfaceIdRegistry.InterfaceIdSeventh as the interface id and forwards any stream, moniker Guid
/// or DocumentWrapper. The pointer constructor forwards only the pointer.
/// </summary>
internal sealed class StreamSource : ComStreamWrapper
{
	public StreamSource(nint pointer)
		: base(pointer)
	{
	}

	public StreamSource(ComObjectHandle2 handle)
		: base(handle, InterfaceIdRegistry.InterfaceIdSeventh)
	{
	}

	/// <summary>
	/// A call with only a handle binds to the one-argument constructor, because C# prefers a
	/// candidate that omits no optional parameters.
	/// </summary>
	public StreamSource(ComObjectHandle2 handle, System.IO.Stream stream = null)
		: base(handle, InterfaceIdRegistry.InterfaceIdSeventh, stream)
	{
	}

	public StreamSource(ComObjectHandle2 handle, System.Guid monikerGuid, System.IO.Stream stream = null)
		: base(handle, InterfaceIdRegistry.InterfaceIdSeventh, monikerGuid, stream)
	{
	}

	public StreamSource(ComObjectHandle2 handle, DocumentWrapper arbiter = null)
		: base(handle, InterfaceIdRegistry.InterfaceIdSeventh, arbiter)
	{
	}

	public StreamSource(ComObjectHandle2 handle, System.Guid monikerGuid, DocumentWrapper arbiter = null)
		: base(handle, InterfaceIdRegistry.InterfaceIdSeventh, monikerGuid, arbiter)
	{
	}
}
