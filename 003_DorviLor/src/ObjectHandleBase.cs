/*
 * Wraps a native object that exposes named properties. Names come from a COM string enumerator,
 * and values come from nny with a result code. Values may themselves be ObjectHandleBase
 * instances, so the qualified-name listing and WriteTo recurse into them. GetText uses a
 * size-then-fill call pair on nod.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Collections.Generic;
using System.IO;

#nullable enable

#pragma warning disable CS0108

#pragma warning disable 1591

[Guid("30989668-E1C9-4597-B395-458EEDB808DF")]
internal partial class ObjectHandleBase : NativeObjectBase2
{
    public ObjectHandleBase(nint handle) : base(handle) { }

    /// <summary>
    /// Each call wraps a fresh handle from noe(). StringEnumerator is its own enumerable, so one
    /// result can be iterated only once from the start.
    /// </summary>
    public IEnumerable<string> GetNames()
    {
        return new StringEnumerator(noe());
    }

    /// <summary>
    /// Nested names are appended directly to the parent name with no separator, so "a" holding "b"
    /// yields "ab". When the lookup check fails, or the value is not a nested object, the plain
    /// name is yielded.
    /// </summary>
    public IEnumerable<string> GetQualifiedNames()
    {
        foreach (string name in GetNames())
        {
            object value;
            ResultCode result = nny(name, out value);
            if (result.adyd() && value is ObjectHandleBase nested)
            {
                foreach (string nestedName in nested.GetQualifiedNames())
                    yield return name + nestedName;
            }
            else
            {
                yield return name;
            }
        }
    }

    /// <summary>
    /// The first nod call asks for the needed length with a zero-size buffer. A length of 0 means
    /// there is no text and returns null.
    /// </summary>
    public string GetText()
    {
        int zeroSizeBufferLength;
        nod(0, (nint)0, out zeroSizeBufferLength);
        if (zeroSizeBufferLength == 0)
            return null;

        unsafe
        {
            char* descr = stackalloc char[zeroSizeBufferLength];
            nod(zeroSizeBufferLength, (nint)descr, out zeroSizeBufferLength);
            // The last character is dropped as the terminator, so a reported length of 6 gives 5
            // characters.
            return new string(descr, 0, zeroSizeBufferLength - 1);
        }
    }

    //
    // Summary:
    //     Retrieves a named property of this object.
    public object GetValue(string name)
    {
        object value;
        ResultCode result = nny(name, out value);
        // These two result codes are tolerated and the value from nny is returned as is. Every
        // other code goes through adyf().
        if (result != ErrorDescriptors.ErrorAtMinus2003292352 && result != ErrorDescriptors.ErrorAtMinus2003292351) result.adyf();
        return value;
    }

    /// <summary>
    /// Unlike GetValue, every result code goes through adyf(), with no exceptions.
    /// </summary>
    public object GetRequiredValue(string name)
    {
        object value;
        nny(name, out value).adyf();
        return value;
    }

    //
    // Summary:
    //     Writes contents (name and properties) of this object to a given text stream,
    //     recursively processing embedded objects.
    public void WriteTo(TextWriter writer, int indentLevel)
    {
        foreach (var name in GetNames())
        {
            var value = GetRequiredValue(name);
            int level;
            for (level = 0; level < indentLevel; level++)
                writer.Write(ObfuscatedStringCache.GetString(667396244));

            string text = value is ObjectHandleBase ? ObfuscatedStringCache.GetString(667413414) :
                value is Array ? GuidHelper.fja(ObfuscatedStringCache.GetString(667406277), ((Array)value).GetEnumerator()) :
                value is nint ? string.Format(ObfuscatedStringCache.GetString(667298387), value) : value + "";

            writer.WriteLine(ObfuscatedStringCache.GetString(667298401), name, text);
            // Recursion goes one level deeper for each nested object, so depth follows the object
            // tree.
            if (value is ObjectHandleBase)
                ((ObjectHandleBase)value).WriteTo(writer, indentLevel + 1);
        }
    }

    public static explicit operator ObjectHandleBase(nint handle)
        => (handle == (nint)0) ? null : new ObjectHandleBase(handle);

    /// <summary>
    /// The GUID comes back from noc through an out parameter.
    /// </summary>
    public System.Guid GetGuid()
    {
        System.Guid guid;
        noc(out guid);
        return guid;
    }
}
