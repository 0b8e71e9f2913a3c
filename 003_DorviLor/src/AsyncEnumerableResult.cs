/*
 * Async result for a NodeInfo sequence that also carries an int code; only ApplyResultCode sets
 * the code from inside the assembly, and the code reads 0 until it is called.
 */
using System;
using System.Collections.Generic;

internal sealed class AsyncEnumerableResult : AsyncResult<IEnumerable<NodeInfo>>
{
    private int resultCode;

    public AsyncEnumerableResult(AsyncCallback callback, object state) : base(callback, state)
    {
    }

    public int GetResultCode()
    {
        return resultCode;
    }

    private void SetResultCode(int value)
    {
        resultCode = value;
    }

    internal void ApplyResultCode(int value)
    {
        SetResultCode(value);
    }
}
