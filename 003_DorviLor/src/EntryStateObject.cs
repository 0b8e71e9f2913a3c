/*
 * Managed wrapper over a native object that holds two entries, a flags value and a NativeState.
 * Each getter and setter forwards to one native accessor.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;

#nullable enable

#pragma warning disable CS0108

#pragma warning disable 1591

[Guid("2cd906aa-12e2-11dc-9fed-001143a055f9")]
internal partial class EntryStateObject : NativeStatus
{
    /// <summary>
    /// The three shorter constructors fill in null for whichever of arq or clm is left out. They
    /// all reach the four-argument form.
    /// </summary>
    public EntryStateObject(ContextFactory factory, NativeState state) : this(factory, state, default(arq?), default(clm?)) { }
    public EntryStateObject(ContextFactory factory, NativeState state, arq first) : this(factory, state, first, default(clm?)) { }
    public EntryStateObject(ContextFactory factory, NativeState state, clm second) : this(factory, state, default(arq?), second) { }
    /// <summary>
    /// The base starts with a zero handle. factory.qwl then receives this together with state and
    /// the optional parts, and it is left to attach the native object.
    /// </summary>
    public EntryStateObject(ContextFactory factory, NativeState state, arq? first, clm? second) : base(IntPtr.Zero)
    {
        factory.qwl(state, first, second, this);
    }

    public EntryStateObject(nint handle) : base(handle) { }

    /// <summary>
    /// A zero handle gives null instead of a wrapper.
    /// </summary>
    public static explicit operator EntryStateObject(nint handle)
        => (handle == (nint)0) ? null : new EntryStateObject(handle);

    public EntryItem GetFirstEntry()
        => nli();

    public void SetFirstEntry(EntryItem entry)
        => nle(entry);

    public EntryItem GetSecondEntry()
        => nlj();

    public void SetSecondEntry(EntryItem entry)
        => nlf(entry);

    public cjf GetFlags()
        => nlk();

    public void SetFlags(cjf flags)
        => nlg(flags);

    /// <summary>
    /// The native accessor returns the state through an out parameter.
    /// </summary>
    public NativeState GetState()
    {
        nll(out NativeState state);
        return state;
    }

    public void SetState(NativeState state)
        => nlh(state);
}
