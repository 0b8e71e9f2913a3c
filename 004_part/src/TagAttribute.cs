/*
 * Defines an attribute that carries one string tag and may appear several times on an assembly,
 * field or property.
 */
using System;

[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true)]
internal sealed class TagAttribute : Attribute
{
    private string tag;

    public TagAttribute([NoteAttribute3] string authorName)
        : base()
    {
        // The tag is stored through the private setter, so it cannot change after construction.
        this.Tag = authorName;
    }

    [NoteAttribute3]
    public string Tag
    {
        get
        {
            return tag;
        }
        private set
        {
            tag = value;
        }
    }
}
