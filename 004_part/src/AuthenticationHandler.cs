/*
 * Performs keyboard-interactive authentication against a session. CreateFromMessage subscribes two
 * handlers, issues a request built from the connection and GetName(), hands the wait handle to
 * session.fak, and unsubscribes in a finally block before returning the result the handlers
 * recorded. Each handler stores the outcome before setting the AutoResetEvent, so the value is in
 * place by the time the handle is signalled.
 */
using System;
using System.Threading;

internal sealed class AuthenticationHandler : NamedAlgorithm, IDisposable
{
	private bool _isDisposed;
	private TaskState _authenticationResult = TaskState.Failure;
	private EventWaitHandle _authenticationCompleted = new AutoResetEvent(false);

	public AuthenticationHandler(string userAuthenticationName)
        : base(userAuthenticationName)
	{
    }

	private void OnAuthenticationSucceeded(object sender, EventArgsWrapper<aop> e)
	{
		_authenticationResult = TaskState.Success;
		_authenticationCompleted.Set();
	}

	/// <summary>
	/// Partial success depends on npj() of the failure message, and its npf() value replaces the
	/// alternate names in both cases.
	/// </summary>
	private void OnAuthenticationFailed(object sender, EventArgsWrapper<apm> e)
	{
		if (e.nhn().npj())
		{
			_authenticationResult = TaskState.PartialSuccess;
        }
        else
        {
			_authenticationResult = TaskState.Failure;
        }
		SetAlternateNames(e.nhn().npf());
		_authenticationCompleted.Set();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override string AlgorithmName()
	{
		return "keyboard-interactive";
    }

	public override TaskState CreateFromMessage(ITaskRegistry session)
	{
		if (session is null)
			throw new ArgumentNullException(nameof(session));

		session.fag(OnAuthenticationSucceeded);
		session.fae(OnAuthenticationFailed);
		// Unsubscribing in finally keeps the handlers off the session even if the request or fak
		// throws.
		try
		{
			session.fam(new NamedTarget(ScriptContext.Connection, GetName()));
			session.fak(_authenticationCompleted);
		}
		finally
		{
			session.fah(OnAuthenticationSucceeded);
			session.faf(OnAuthenticationFailed);
		}
		return _authenticationResult;
	}

	public void Dispose()
	{
		Dispose3(disposing: true);
        GC.SuppressFinalize(this);
    }

	protected void Dispose3(bool disposing)
	{
		if (_isDisposed)
			return;

		if (disposing)
		{
			EventWaitHandle eventWaitHandle = _authenticationCompleted;
			if (eventWaitHandle != null)
			{
				eventWaitHandle.Dispose();
				_authenticationCompleted = null;
			}
			_isDisposed = true;
		}
	}

	~AuthenticationHandler() => Dispose3(disposing: false);
}
