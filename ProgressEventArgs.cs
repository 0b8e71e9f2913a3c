/*
 * An immutable progress report for one file, carrying its name and the processed and total counts.
 * The fields are set only in the constructor through private setters, so handlers can read the
 * values but cannot change them.
 */
using System;

internal sealed class ProgressEventArgs : EventArgs
{
  private string fileName;
  private long processed;
  private long total;

  public ProgressEventArgs(string fileName, long processed, long total)
  {
    this.SetFileName(fileName);
    this.SetProcessed(processed);
    this.SetTotal(total);
  }

  public string GetFileName() => this.fileName;

  private void SetFileName(string value) => this.fileName = value;

  public long GetProcessed() => this.processed;

  private void SetProcessed(long value) => this.processed = value;

  public long GetTotal() => this.total;

  private void SetTotal(long value) => this.total = value;
}
