/*
 * Wraps a command item that always owns one ResultWaiter child for its target, and relays that
 * child's completion to its own subscribers. The constructor subscribes to the child's completion;
 * OnChildCompleted then forwards the child's sender and entries to every handler added through
 * AddStatusChanged. Dispose walks the same child list from acth() and disposes each child that
 * implements IDisposable.
 */
using System;
using System.Threading;

internal sealed class EventSource2 : CommandBase, IDisposable
{
	private EventHandler<NamedEntryList> statusChanged;
	private bool disposed;

	/// <summary>
	/// Every shorter overload chains to the eight-argument constructor, filling gaps with
	/// CommandBase.acrq as the id, ItemMode.None, empty strings and zero.
	/// </summary>
	public EventSource2(string name, string target)
		: this(name, CommandBase.acrq, target, ItemMode.None, string.Empty, 0, string.Empty, string.Empty)
	{
	}

	public EventSource2(string name, int id, string target)
		: this(name, id, target, ItemMode.None, string.Empty, 0, string.Empty, string.Empty)
	{
	}

	public EventSource2(string name, int id, string target, ItemMode mode, string detail, int detailCode)
		: this(name, id, target, mode, detail, detailCode, string.Empty, string.Empty)
	{
	}

	public EventSource2(string name, int id, string target, ItemMode mode, string detail, int detailCode, string note)
		: this(name, id, target, mode, detail, detailCode, note, string.Empty)
	{
	}

	public EventSource2(string name, string target, ItemMode mode, string detail, int detailCode)
		: this(name, CommandBase.acrq, target, mode, detail, detailCode, string.Empty, string.Empty)
	{
	}

	public EventSource2(string name, string target, ItemMode mode, string detail, int detailCode, string note)
		: this(name, CommandBase.acrq, target, mode, detail, detailCode, note, string.Empty)
	{
	}

	public EventSource2(string name, string target, ItemMode mode, string detail, int detailCode, string note, string tag)
		: this(name, CommandBase.acrq, target, mode, detail, detailCode, note, tag)
	{
	}

	/// <summary>
	/// The base receives a one-element child array holding a new ResultWaiter for the same target.
	/// The loop then finds that child again through acth() and hooks OnChildCompleted, so its
	/// completions reach statusChanged subscribers.
	/// </summary>
	public EventSource2(string name, int id, string target, ItemMode mode, string detail, int detailCode, string note, string tag)
		: base(name, id, target, mode, detail, detailCode, note, tag, new ChildItem[1] { new ResultWaiter(target) })
	{
		foreach (ChildItem child in acth())
		{
			if (child is ResultWaiter waiter)
			{
				waiter.AddCompletedHandler(OnChildCompleted);
			}
		}
	}

	/// <summary>
	/// Adds without a lock: it combines with the delegate it last read, and CompareExchange
	/// publishes the result only if no other thread replaced the field meanwhile. Otherwise it
	/// retries with the newer value, so concurrent adds are never lost.
	/// </summary>
	public void AddStatusChanged(EventHandler<NamedEntryList> handler)
	{
		EventHandler<NamedEntryList> eventHandler = statusChanged;
		EventHandler<NamedEntryList> eventHandler2;
		do
		{
			eventHandler2 = eventHandler;
			EventHandler<NamedEntryList> value = (EventHandler<NamedEntryList>)Delegate.Combine(eventHandler2, handler);
			eventHandler = Interlocked.CompareExchange(ref statusChanged, value, eventHandler2);
		}
		while (eventHandler != eventHandler2);
	}

	/// <summary>
	/// Mirrors AddStatusChanged using Delegate.Remove. Removing a handler that was never added
	/// leaves the list unchanged.
	/// </summary>
	public void RemoveStatusChanged(EventHandler<NamedEntryList> handler)
	{
		EventHandler<NamedEntryList> eventHandler = statusChanged;
		EventHandler<NamedEntryList> eventHandler2;
		do
		{
			eventHandler2 = eventHandler;
			EventHandler<NamedEntryList> value = (EventHandler<NamedEntryList>)Delegate.Remove(eventHandler2, handler);
			eventHandler = Interlocked.CompareExchange(ref statusChanged, value, eventHandler2);
		}
		while (eventHandler != eventHandler2);
	}

	private void OnChildCompleted(object sender, NamedEntryList entries)
	{
		EventHandler<NamedEntryList> handler = statusChanged;
		if (handler != null)
		{
			handler(sender, entries);
		}
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	/// <summary>
	/// The disposed flag makes repeated calls no-ops. Children are disposed only when disposing is
	/// true; the finalizer passes false and touches nothing.
	/// </summary>
	protected void Dispose(bool disposing)
	{
		if (disposed)
		{
			return;
		}
		if (disposing)
		{
			if (acth() != null)
			{
				foreach (ChildItem child in acth())
				{
					if (child is IDisposable disposable)
					{
						disposable.Dispose();
					}
				}
			}
			disposed = true;
		}
	}

	~EventSource2()
	{
		Dispose(false);
	}
}
