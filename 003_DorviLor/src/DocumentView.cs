/*
 * Stream wrapper tied to one fixed interface id from InterfaceIdRegistry; each constructor
 * forwards to the matching ComStreamWrapper overload.
 */
using System;
using System.IO;

internal sealed class DocumentView : ComStreamWrapper
{
    public DocumentView(IntPtr handle) : base(handle)
    {
    }

    public DocumentView(ComObjectHandle2 owner) : base(owner, InterfaceIdRegistry.InterfaceIdFourth)
    {
    }

    public DocumentView(ComObjectHandle2 owner, Stream stream = null) : base(owner, InterfaceIdRegistry.InterfaceIdFourth, stream)
    {
    }

    /// <summary>
    /// A call with only owner and format, or with a bare null last argument, matches this overload
    /// and its DocumentWrapper twin and will not compile; pass a typed value or cast the null.
    /// </summary>
    public DocumentView(ComObjectHandle2 owner, Guid format, Stream stream = null) : base(owner, InterfaceIdRegistry.InterfaceIdFourth, format, stream)
    {
    }

    public DocumentView(ComObjectHandle2 owner, DocumentWrapper document = null) : base(owner, InterfaceIdRegistry.InterfaceIdFourth, document)
    {
    }

    public DocumentView(ComObjectHandle2 owner, Guid format, DocumentWrapper document = null) : base(owner, InterfaceIdRegistry.InterfaceIdFourth, format, document)
    {
    }
}
