/*
 * Plain value holding a native handle with a count and offset. The one-argument constructor zeroes
 * both numbers.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;

#nullable enable

#pragma warning disable CS0108

#pragma warning disable 1591

internal struct HandleEntry
{
    public nint Handle;
    public int Count;
    public int Offset;

    public HandleEntry(nint handle, int count, int offset)
    {
        Handle = handle;
        Count = count;
        Offset = offset;
    }

    public HandleEntry(nint handle)
    {
        Handle = handle;
        Count = 0;
        Offset = 0;
    }

    /// <summary>
    /// True only when all three fields are zero, which includes default(HandleEntry) and new
    /// HandleEntry(0).
    /// </summary>
    public bool IsEmpty()
        => Handle == (nint)0 && Count == 0 && Offset == 0;
}
