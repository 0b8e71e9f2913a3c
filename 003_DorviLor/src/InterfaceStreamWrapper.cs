/*
 * Stream wrapper that always reports InterfaceIdRegistry.InterfaceIdFifth to its base. The
 * exception is the raw-handle constructor, which passes only the handle. The other overloads
 * differ only in whether they also pass an id and a Stream or a DocumentWrapper.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;

#nullable enable

#pragma warning disable CS0108

#pragma warning disable 1591

internal sealed class InterfaceStreamWrapper : ComStreamWrapper
{
    public InterfaceStreamWrapper(nint handle) : base(handle) { }

    /// <summary>
    /// A call with only a handle binds here and not to the overloads with optional parameters,
    /// because C# prefers a candidate that needs no defaulted arguments.
    /// </summary>
    public InterfaceStreamWrapper(ComObjectHandle2 handle) : base(handle, InterfaceIdRegistry.InterfaceIdFifth) { }
    public InterfaceStreamWrapper(ComObjectHandle2 handle, System.IO.Stream stream = null) : base(handle, InterfaceIdRegistry.InterfaceIdFifth, stream) { }
    public InterfaceStreamWrapper(ComObjectHandle2 handle, System.Guid id, System.IO.Stream stream = null) : base(handle, InterfaceIdRegistry.InterfaceIdFifth, id, stream) { }
    public InterfaceStreamWrapper(ComObjectHandle2 handle, DocumentWrapper document = null) : base(handle, InterfaceIdRegistry.InterfaceIdFifth, document) { }
    public InterfaceStreamWrapper(ComObjectHandle2 handle, System.Guid id, DocumentWrapper document = null) : base(handle, InterfaceIdRegistry.InterfaceIdFifth, id, document) { }
}
