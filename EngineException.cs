/*
 * An exception derived from CacheException whose four constructors pass straight to the base. One
 * of them is the serialization constructor.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
internal sealed class EngineException : CacheException
{
	public EngineException()
	{
	}

	public EngineException(string a)
		: base(a)
	{
	}

	public EngineException(string a, Exception inner)
		: base(a, inner)
	{
	}

	protected EngineException(SerializationInfo a, StreamingContext context)
		: base(a, context)
	{
	}
}
