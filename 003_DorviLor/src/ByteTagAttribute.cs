/*
 * Attaches a byte array to code elements. The single-byte constructor wraps its value in a
 * one-element array, while the array constructor keeps the caller's own array, so later changes to
 * it show through Value.
 */
using System;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.GenericParameter, AllowMultiple = false, Inherited = false)]
[CompilerFlag]
internal sealed class ByteTagAttribute : Attribute
{
    public readonly byte[] Value;

    public ByteTagAttribute(byte value)
    {
        Value = new byte[] { value };
    }

    public ByteTagAttribute(byte[] value)
    {
        Value = value;
    }
}
