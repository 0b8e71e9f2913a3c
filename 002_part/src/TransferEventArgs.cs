/*
 * Mutable event data for a single transfer: name, owner, entry, start and end offsets, a retry
 * count, and a cancel flag that handlers can raise.
 */
using System;

internal class TransferEventArgs : EventArgs
{
	private int retryCount;

	private bool cancelled;

	private Entry entry;

	private Owner owner;

	private string name;

	private long startOffset;

	private long endOffset;

	/// <summary>
	/// Leaves every field at its default, with zero offsets and retries and not cancelled.
	/// </summary>
	internal TransferEventArgs()
	{
	}

	internal TransferEventArgs(string name, Owner owner)
	{
		this.name = name;
		this.owner = owner;
	}

	public int GetRetryCount()
	{
		return retryCount;
	}

	public void SetRetryCount(int value)
	{
		retryCount = value;
	}

	public Entry GetEntry()
	{
		return entry;
	}

	public void SetEntry(Entry value)
	{
		entry = value;
	}

	public bool IsCancelled()
	{
		return cancelled;
	}

	/// <summary>
	/// ORs the value in, so once a handler passes true, a later false cannot clear it.
	/// </summary>
	public void MarkCancelled(bool value)
	{
		cancelled |= value;
	}

	public Owner GetOwner()
	{
		return owner;
	}

	public void SetOwner(Owner value)
	{
		owner = value;
	}

	public string GetName()
	{
		return name;
	}

	public void SetName(string value)
	{
		name = value;
	}

	public long GetStartOffset()
	{
		return startOffset;
	}

	public void SetStartOffset(long value)
	{
		startOffset = value;
	}

	public long GetEndOffset()
	{
		return endOffset;
	}

	public void SetEndOffset(long value)
	{
		endOffset = value;
	}
}
