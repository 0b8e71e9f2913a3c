/*
 * ByteValueAttribute is a marker attribute, applicable once per type, method or delegate and not
 * inherited, that stores a single byte value.
 */
using System;
using System.Diagnostics.Contracts;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Interface | AttributeTargets.Delegate, AllowMultiple = false, Inherited = false)]
[CompilerFlag]
internal sealed class ByteValueAttribute : Attribute
{
	
	public ByteValueAttribute(byte value)
	{
		this.Value=value;
	}

	public readonly byte Value;
}
