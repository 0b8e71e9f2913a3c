/*
 * A marker attribute that carries no data, allowed once per class, struct, constructor or method,
 * and not inherited.
 */
using System;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Constructor | AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
internal sealed class TypeMarkerAttribute : Attribute
{
    public TypeMarkerAttribute()
    {
    }
}
