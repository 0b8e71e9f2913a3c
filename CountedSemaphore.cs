/*
 * Counting semaphore whose count is guarded by a private lock, with waiters parked on Monitor.Wait
 * and woken by PulseAll. An optional ManualResetEvent, created only when GetWaitHandle is first
 * called, mirrors whether the count is above zero: Release sets it when the count leaves zero and
 * each successful wait resets it when the count returns to zero. Dispose frees that event.
 */
using System;
using System.Threading;

internal sealed class CountedSemaphore : IDisposable
{
	private readonly object syncRoot = new object();

	private System.Threading.ManualResetEvent waitEvent;

	/// <summary>
	/// Changed only inside lock(syncRoot). GetCount reads it without the lock, so its value can be
	/// stale by the time the caller uses it.
	/// </summary>
	private int count;

	public CountedSemaphore(int initialCount)
	{
		if (initialCount < 0)
		{
			throw new System.ArgumentOutOfRangeException(ObfuscatedStringCache.GetString(667326961), ObfuscatedStringCache.GetString(667326980));
		}
		count = initialCount;
	}

	public int GetCount()
	{
		return count;
	}

	/// <summary>
	/// Double-checked creation: the second null test under the lock stops two threads from each
	/// creating an event. The event starts in the state matching the current count, so with a count
	/// of 3 it is created already signaled.
	/// </summary>
	public System.Threading.WaitHandle GetWaitHandle()
	{
		if (waitEvent == null)
		{
			lock (syncRoot)
			{
				if (waitEvent == null)
				{
					waitEvent = new System.Threading.ManualResetEvent(count > 0);
				}
			}
		}
		return waitEvent;
	}

	public int Release()
	{
		return Release(1);
	}

	public int Release(int releaseCount)
	{
		lock (syncRoot)
		{
			int previousCount = count;
			count += releaseCount;
			// Only the move from zero to non-zero needs to signal the event. Going from 2 to 3,
			// for example, leaves an already-set event alone.
			if (waitEvent != null && previousCount == 0)
			{
				waitEvent.Set();
			}
			Monitor.PulseAll(syncRoot);
			return previousCount;
		}
	}

	public void Wait()
	{
		lock (syncRoot)
		{
			// The test is in a loop because PulseAll wakes every waiter, and another waiter may
			// take the count before this one runs again.
			while (count < 1)
			{
				Monitor.Wait(syncRoot);
			}
			count--;
			if (waitEvent != null && count == 0)
			{
				waitEvent.Reset();
			}
			Monitor.PulseAll(syncRoot);
		}
	}

	public bool Wait(int millisecondsTimeout)
	{
		if (millisecondsTimeout < -1)
		{
			throw new System.ArgumentOutOfRangeException(ObfuscatedStringCache.GetString(667327008), ObfuscatedStringCache.GetString(667327019));
		}
		return WaitCore(millisecondsTimeout);
	}

	public bool Wait(System.TimeSpan timeout)
	{
		double milliseconds = timeout.TotalMilliseconds;
		// The TimeSpan must fit an int of milliseconds, with -1 allowed. The cast then truncates,
		// so 1.9 ms becomes a 1 ms wait.
		if (milliseconds < -1.0 || milliseconds > 2147483647.0)
		{
			throw new System.ArgumentOutOfRangeException(ObfuscatedStringCache.GetString(667327110), ObfuscatedStringCache.GetString(667327019));
		}
		return WaitCore((int)milliseconds);
	}

	private bool WaitCore(int millisecondsTimeout)
	{
		bool result;
		lock (syncRoot)
		{
			// A timeout equal to Timeout.Infinite waits with no limit. Any other value is
			// treated as a bounded wait.
			if (millisecondsTimeout == Timeout.Infinite)
			{
				while (count < 1)
				{
					Monitor.Wait(syncRoot);
				}
			}
			else if (count < 1)
			{
				if (millisecondsTimeout == 0)
				{
					// A zero timeout polls: it fails at once when no count is available.
					return false;
				}
				int remaining = millisecondsTimeout;
				int start = Environment.TickCount;
				while (count < 1)
				{
					if (!Monitor.Wait(syncRoot, remaining))
					{
						return false;
					}
					// Time is measured with Environment.TickCount from the start of the wait. The
					// remaining time is worked out from the full timeout after each wake, and the
					// wait gives up once remaining drops below zero.
					int elapsed = Environment.TickCount - start;
					remaining = millisecondsTimeout - elapsed;
					if (remaining < 0)
					{
						return false;
					}
				}
			}
			count--;
			if (waitEvent != null && count == 0)
			{
				waitEvent.Reset();
			}
			Monitor.PulseAll(syncRoot);
			result = true;
		}
		return result;
	}

	~CountedSemaphore()
	{
		DisposeCore(false);
	}

	public void Dispose()
	{
		DisposeCore(true);
		System.GC.SuppressFinalize(this);
	}

	/// <summary>
	/// Only the explicit Dispose path frees the event. The finalizer passes false and touches
	/// nothing.
	/// </summary>
	protected void DisposeCore(bool disposing)
	{
		if (disposing)
		{
			System.Threading.ManualResetEvent handle = waitEvent;
			if (handle != null)
			{
				handle.Dispose();
				waitEvent = null;
			}
		}
	}
}
