/*
 * Exception deriving from CacheException with the usual constructor set, including the protected
 * serialization constructor that deserialization calls.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
internal sealed class SessionException : CacheException
{
  public SessionException()
  { }

  public SessionException(string message)
    : base(message)
  { }

  public SessionException(string message, Exception innerException)
    : base(message, innerException)
  { }

  protected SessionException(SerializationInfo info, StreamingContext context)
    : base(info, context)
  { }
}
