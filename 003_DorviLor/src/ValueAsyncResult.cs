/*
 * Async result that also carries a flag and a 64-bit value alongside the callback and state from
 * the base.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;

#nullable enable

#pragma warning disable CS0108

#pragma warning disable 1591

internal sealed class ValueAsyncResult : AsyncResultBase
{
    private bool flag;
    private ulong value;
    public ValueAsyncResult(AsyncCallback callback, object state) : base(callback, state) { }

    public bool GetFlag() => flag;
    public void SetFlag(bool newFlag) => flag = newFlag;

    public ulong GetValue() => value;
    /// <summary>
    /// The setter stays private. UpdateValue is the only way code outside the class can change the
    /// value.
    /// </summary>
    private void SetValue(ulong newValue) => value = newValue;
    internal void UpdateValue(ulong newValue) => SetValue(newValue);
}
