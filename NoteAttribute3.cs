/*
 * The argument-less annotation that TypeBindingAttribute puts on its parameters and properties. It
 * carries no data and changes nothing at run time.
 */
using System;

[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Method)]
internal sealed class NoteAttribute3Attribute : Attribute
{
}
