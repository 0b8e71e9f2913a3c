/*
 * Marks a value type that the compiler treats specially (a read-only or a stack-only struct). It
 * carries no data.
 */
using System;

[AttributeUsage(AttributeTargets.Struct, AllowMultiple = false, Inherited = false)]
internal sealed class TagAttribute : Attribute
{
}
