/*
 * An AsyncResult whose completion value is a byte array. It only forwards the callback and state
 * to the base class.
 */
using System;

internal sealed class ByteArrayAsyncResult : AsyncResult<byte[]>
{
  public ByteArrayAsyncResult(AsyncCallback callback, object state)
    : base(callback, state)
  {
  }
}
