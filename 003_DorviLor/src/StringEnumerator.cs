/*
 * Adapts a COM IEnumString, obtained from an IUnknown pointer, into a .NET string enumerator. It
 * fetches one string per MoveNext. The object is both enumerator and enumerable, so every foreach
 * over it shares the same position.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Collections.Generic;
using System.Runtime.InteropServices.ComTypes;

#nullable enable

#pragma warning disable CS0108

#pragma warning disable 1591

internal sealed class StringEnumerator : IEnumerator<string>, IDisposable, System.Collections.IEnumerator, IEnumerable<string>, System.Collections.IEnumerable
{
    private readonly IEnumString enumString;
    private string current;
    public StringEnumerator(nint handle)
    {
        // Marshal.GetObjectForIUnknown gives a runtime-callable wrapper for the pointer.
        enumString = (IEnumString)System.Runtime.InteropServices.Marshal.GetObjectForIUnknown(handle);
    }

    /// <summary>
    /// Nothing is released here, so the COM wrapper's lifetime is left to the runtime.
    /// </summary>
    public void Dispose()
    {
        // Do nothing.
    }

    public bool MoveNext()
    {
        unsafe
        {
            string[] strings = new string[1];
            int fetched = 0;
            // Requests exactly one string. The fetched count is written through the pointer to the
            // local.
            var hr = enumString.Next(1, strings, new IntPtr(&fetched));
            var success = ResultCode.adxn;
            // Only a result equal to the success code counts. Any other result ends the
            // enumeration and clears Current to null.
            var result = hr == success.adyc();
            current = result ? strings[0] : null;
            return result;
        }
    }

    public void Reset()
    {
        enumString.Reset();
    }

    public string Current
    {
        get { return current; }
    }

    object System.Collections.IEnumerator.Current
    {
        get { return Current; }
    }

    /// <summary>
    /// Returns this rather than a new enumerator. A second foreach continues from where the first
    /// stopped unless Reset is called.
    /// </summary>
    public IEnumerator<string> GetEnumerator()
    {
        return this;
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
