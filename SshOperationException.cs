/*
 * Defines a serializable exception derived from CacheException, with the usual four
 * constructors forwarding to the base, including the one that deserialization needs.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
internal sealed class SshOperationException : CacheException
{
    public SshOperationException()
    {

    }

    public SshOperationException(string message)
        : base(message)
    {

    }

    public SshOperationException(string message, Exception innerException)
        : base(message, innerException)
    {

    }

    protected SshOperationException(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {

    }
}
