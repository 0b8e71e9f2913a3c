/*
 * Exception type derived from CacheException, offering the usual message, inner-exception and
 * serialization constructors, all of which pass straight to the base.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
internal sealed class AppException : CacheException
{
    public AppException()
    {
    }

    public AppException(string message)
        : base(message)
    {
    }

    public AppException(string message, Exception innerException)
        : base(message, innerException)
    {
    }

    protected AppException(System.Runtime.Serialization.SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
    }
}
