/*
 * Exception type for cache errors, with the standard constructors, including the protected one
 * that serialization needs.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
internal class CacheException : Exception
{
	public CacheException()
	{
	}

	public CacheException(string message) : base(message)
	{
	}

	public CacheException(string message, Exception innerException) : base(message, innerException)
	{
	}

	protected CacheException(SerializationInfo info, StreamingContext context) : base(info, context)
	{
	}
}
