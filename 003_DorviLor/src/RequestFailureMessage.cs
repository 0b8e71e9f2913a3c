/*
 * Payload-free message type. Both overridden hooks are empty, and visiting dispatches to
 * visitor.sum.
 */
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;

#nullable enable

#pragma warning disable CS0108

#pragma warning disable 1591

// Summary:
//     Represents SSH_MSG_REQUEST_FAILURE message.
[Descriptor("SSH_MSG_REQUEST_FAILURE", 82)]
internal sealed class RequestFailureMessage : MessageBase
{
    public RequestFailureMessage() { }

    protected override void __na4617e15f3d40f6ca614a860() { }
    protected override void __nef83934544b384fcc90046de() { }

    internal override void __nb9e5d05881e9ed83467d38a8(MessageVisitor visitor)
        => visitor.sum(this);
}
