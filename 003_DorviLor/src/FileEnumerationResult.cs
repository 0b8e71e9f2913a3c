/*
 * Async result for a file enumeration that also carries a scanned count. UpdateScannedCount
 * overwrites the count, and GetScannedCount reads the latest value.
 */
using System;
using System.Collections.Generic;
using System.IO;

internal sealed class FileEnumerationResult : AsyncResult<IEnumerable<FileInfo>>
{
  private Int32 counter;

  public FileEnumerationResult(AsyncCallback callback, Object state)
    : base(callback, state)
  { }

  public Int32 GetScannedCount()
  {
    return this.counter;
  }

  private void SetCounter(Int32 value)
  {
    this.counter = value;
  }

  internal void UpdateScannedCount(Int32 value)
  {
    SetCounter(value);
  }
}
