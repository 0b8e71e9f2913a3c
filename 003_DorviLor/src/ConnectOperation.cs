/*
 * Runs the first login step without credentials. Execute sends a request that carries only the
 * username, then blocks until the session raises a success or failure event. The handlers record
 * the outcome and signal the auto-reset event that Execute waits on, and on failure they also
 * store the methods the server allows next.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;

internal sealed class ConnectOperation : ChildItem, IDisposable
{
	private bool disposed;

	/// <summary>
	/// Stays Failure until one of the handlers overwrites it.
	/// </summary>
	private ExecutionStatus status = ExecutionStatus.Failure;

	private EventWaitHandle completed = new AutoResetEvent(false);

	public ConnectOperation(string username) : base(username)
	{
	}

	[SpecialName]
	public override string get_Title()
	{
		return ObfuscatedStringCache.GetString(667331092);
	}

	public override ExecutionStatus Execute(MessageVisitor session)
	{
		bool flag = session == null;
		if (flag)
		{
			throw new ArgumentNullException(ObfuscatedStringCache.GetString(667333167));
		}
		session.AddSuccessHandler(new EventHandler<EventData2<UserAuthSuccessMessage>>(this.OnSuccess));
		session.AddFailureHandler(new EventHandler<EventData2<RunResult>>(this.OnFailure));
		try
		{
			session.SendMessage(new NoneRequestMessage(ByteBuffer.Connection, this.GetUsername()));
			// The handlers are removed in finally, so this object gets no further events once
			// Execute returns or throws.
			session.WaitOnHandle(this.completed);
		}
		finally
		{
			session.RemoveSuccessHandler(new EventHandler<EventData2<UserAuthSuccessMessage>>(this.OnSuccess));
			session.RemoveFailureHandler(new EventHandler<EventData2<RunResult>>(this.OnFailure));
		}
		return this.status;
	}

	private void OnSuccess(object sender, EventData2<UserAuthSuccessMessage> e)
	{
		this.status = ExecutionStatus.Success;
		this.completed.Set();
	}

	private void OnFailure(object sender, EventData2<RunResult> e)
	{
		// Reports PartialSuccess when the failure message flags partial success, and Failure
		// otherwise.
		bool flag = e.GetMessage().IsPartialSuccess();
		if (flag)
		{
			this.status = ExecutionStatus.PartialSuccess;
		}
		else
		{
			this.status = ExecutionStatus.Failure;
		}
		this.SetAllowedMethods(e.GetMessage().GetAllowedMethods());
		this.completed.Set();
	}

	public void Dispose()
	{
		this.Dispose(true);
		GC.SuppressFinalize(this);
	}

	protected void Dispose(bool disposing)
	{
		bool flag = this.disposed;
		if (!flag)
		{
			bool flag2 = disposing;
			if (flag2)
			{
				EventWaitHandle eventWaitHandle = this.completed;
				if (eventWaitHandle != null)
				{
					eventWaitHandle.Dispose();
					this.completed = null;
				}
				this.disposed = true;
			}
		}
	}

	~ConnectOperation()
	{
		this.Dispose(false);
	}
}
