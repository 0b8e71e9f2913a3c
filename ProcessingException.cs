/*
 * A sealed, serializable CacheException subtype that adds no state; each constructor forwards its
 * message, inner exception or serialization data to the base.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
internal sealed class ProcessingException : CacheException
{
	public ProcessingException()
	{
	}

	public ProcessingException(string message) : base(message)
	{
	}

	public ProcessingException(string message, Exception innerException) : base(message, innerException)
	{
	}

	protected ProcessingException(SerializationInfo info, StreamingContext context) : base(info, context)
	{
	}
}
