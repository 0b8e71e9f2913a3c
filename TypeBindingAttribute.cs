/*
 * Declares an attribute that may appear several times on one class, each use pairing a name with a
 * Type. Both values are fixed by the constructor and read-only afterwards.
 */
using System;

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
internal sealed class TypeBindingAttribute : Attribute
{
    private string _name;
    private Type _targetType;

    public TypeBindingAttribute([NoteAttribute3] string name, [NoteAttribute3] Type targetType)
    {
        Name = name;
        TargetType = targetType;
    }

    [NoteAttribute3]
    public string Name
    {
        get => _name;
        private set => _name = value;
    }

    [NoteAttribute3]
    public Type TargetType
    {
        get => _targetType;
        private set => _targetType = value;
    }
}
