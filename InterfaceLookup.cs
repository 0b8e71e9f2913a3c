/*
 * Attribute for interfaces that names a type to use for them. It can be read back through a static
 * lookup.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;

#nullable enable

#pragma warning disable CS0108

#pragma warning disable 1591

[AttributeUsage(AttributeTargets.Interface)]
internal sealed class InterfaceLookup : System.Attribute
{
    private Type implementationType;

    public InterfaceLookup(Type type)
    {
        implementationType = type;
    }

    public Type GetImplementationType() => implementationType;

    /// <summary>
    /// Returns null when the type carries no InterfaceLookup attribute.
    /// </summary>
    public static InterfaceLookup FindFor(Type type) => type.GetTypeInfo().GetCustomAttribute<InterfaceLookup>();
}
