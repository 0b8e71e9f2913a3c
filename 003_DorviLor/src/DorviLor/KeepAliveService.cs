/*
 * Owns one session built from a connection, and while that session is connected it sends an ignore
 * message on a timer. Start creates the session, forwards its failure and disconnect events to
 * this object's subscribers, runs OnStarted and then starts the timer. Stop undoes this in reverse
 * and disposes the session. Setting the interval reschedules a running timer, and the
 * MessageVisitor.sou value switches timing off. Dispose stops the service and disposes the
 * connection only when ownership was handed over.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace DorviLor
{
	internal abstract class KeepAliveService : System.IDisposable
	{
		/// <summary>
		/// When true, Dispose also disposes the connection.
		/// </summary>
		private readonly bool ownsConnection;
		private readonly ISessionFactory sessionFactory;
		/// <summary>
		/// The MessageVisitor.sou value means no keep-alive timer.
		/// </summary>
		private System.TimeSpan keepAliveInterval;
		/// <summary>
		/// Null whenever no timer is running. It is created by Start, or by an interval change
		/// while connected.
		/// </summary>
		private System.Threading.Timer keepAliveTimer;
		private CommandBase connection;
		private ChannelSettings session;
		/// <summary>
		/// Subscriber lists re-raised with this service as sender. The Add and Remove methods
		/// update them without locks.
		/// </summary>
		private System.EventHandler<FailureEventArgs> messageHandlers;
		private System.EventHandler<ResourceInfo> disconnectHandlers;
		private bool isDisposed;
		protected KeepAliveService(CommandBase connection, bool ownsConnection) : this(connection, ownsConnection, (ISessionFactory)new DefaultSessionFactory())
		{
		}
		/// <summary>
		/// Allows one keep-alive send at a time. A tick that finds the lock held is skipped, not
		/// queued.
		/// </summary>
		private readonly object keepAliveLock = new object();
		internal KeepAliveService(CommandBase connection, bool ownsConnection, ISessionFactory sessionFactory)
		{
			if (connection == null)
			{
				throw new System.ArgumentNullException(ObfuscatedStringCache.GetString(667324477));
			}
			if (sessionFactory == null)
			{
				throw new System.ArgumentNullException(ObfuscatedStringCache.GetString(667324480));
			}
			SetConnection(connection);
			this.ownsConnection = ownsConnection;
			this.sessionFactory = sessionFactory;
			// Timing starts switched off until SetKeepAliveInterval is given another value.
			keepAliveInterval = MessageVisitor.sou;
		}
		internal ChannelSettings GetSession()
		{
			return session;
		}
		private void SetSession(ChannelSettings value)
		{
			session = value;
		}
		internal ISessionFactory GetSessionFactory()
		{
			return sessionFactory;
		}
		public CommandBase GetConnection()
		{
			ThrowIfDisposed();
			return connection;
		}
		private void SetConnection(CommandBase value)
		{
			connection = value;
		}
		public bool IsConnected()
		{
			ThrowIfDisposed();
			return IsSessionConnected();
		}
		public System.TimeSpan GetKeepAliveInterval()
		{
			ThrowIfDisposed();
			return keepAliveInterval;
		}
		public void SetKeepAliveInterval(System.TimeSpan value)
		{
			ThrowIfDisposed();
			// Setting the same value does nothing. Otherwise the off value stops the timer, and an
			// existing timer is rescheduled to fire after value and then every value. With no
			// timer, one is created only if the session is connected; otherwise Start creates it
			// later from the stored interval.
			if (value == keepAliveInterval)
			{
				return;
			}
			if (value == MessageVisitor.sou)
			{
				StopTimer();
			}
			else if (keepAliveTimer != null)
			{
				keepAliveTimer.Change(value, value);
			}
			else if (IsSessionConnected())
			{
				keepAliveTimer = CreateTimer(value, value);
			}
			keepAliveInterval = value;
		}
		public void AddMessageHandler(System.EventHandler<FailureEventArgs> handler)
		{
			// Lock-free add: combine with a snapshot and retry if another thread swapped the field
			// in between, so concurrent adds are never lost.
			System.EventHandler<FailureEventArgs> current = messageHandlers;
			System.EventHandler<FailureEventArgs> previous;
			do
			{
				previous = current;
				System.EventHandler<FailureEventArgs> combined = (System.EventHandler<FailureEventArgs>)(object)System.Delegate.Combine((System.Delegate)previous, (System.Delegate)handler);
				current = System.Threading.Interlocked.CompareExchange<System.EventHandler<FailureEventArgs>>(ref messageHandlers, combined, previous);
			} while ((object)current != (object)previous);
		}
		public void RemoveMessageHandler(System.EventHandler<FailureEventArgs> handler)
		{
			// The same compare-and-swap loop. Removing a handler that is not present leaves the
			// list unchanged.
			System.EventHandler<FailureEventArgs> current = messageHandlers;
			System.EventHandler<FailureEventArgs> previous;
			do
			{
				previous = current;
				System.EventHandler<FailureEventArgs> remaining = (System.EventHandler<FailureEventArgs>)(object)System.Delegate.Remove((System.Delegate)previous, (System.Delegate)handler);
				current = System.Threading.Interlocked.CompareExchange<System.EventHandler<FailureEventArgs>>(ref messageHandlers, remaining, previous);
			} while ((object)current != (object)previous);
		}
		public void AddDisconnectHandler(System.EventHandler<ResourceInfo> handler)
		{
			// The same retry loop, applied to the disconnect subscriber list.
			System.EventHandler<ResourceInfo> current = disconnectHandlers;
			System.EventHandler<ResourceInfo> previous;
			do
			{
				previous = current;
				System.EventHandler<ResourceInfo> combined = (System.EventHandler<ResourceInfo>)(object)System.Delegate.Combine((System.Delegate)previous, (System.Delegate)handler);
				current = System.Threading.Interlocked.CompareExchange<System.EventHandler<ResourceInfo>>(ref disconnectHandlers, combined, previous);
			} while ((object)current != (object)previous);
		}
		public void RemoveDisconnectHandler(System.EventHandler<ResourceInfo> handler)
		{
			System.EventHandler<ResourceInfo> current = disconnectHandlers;
			System.EventHandler<ResourceInfo> previous;
			do
			{
				previous = current;
				System.EventHandler<ResourceInfo> remaining = (System.EventHandler<ResourceInfo>)(object)System.Delegate.Remove((System.Delegate)previous, (System.Delegate)handler);
				current = System.Threading.Interlocked.CompareExchange<System.EventHandler<ResourceInfo>>(ref disconnectHandlers, remaining, previous);
			} while ((object)current != (object)previous);
		}
		public void Start()
		{
			ThrowIfDisposed();
			// Throws when a session is already connected.
			if (IsSessionConnected())
			{
				throw new System.InvalidOperationException(ObfuscatedStringCache.GetString(667324491));
			}
			OnStarting();
			// If CreateSession throws, no session is stored and OnStarted does not run.
			SetSession(CreateSession());
			try
			{
				OnStarted();
			}
			catch
			{
				DisposeSession();
				throw;
			}
			StartTimer();
		}
		public void Stop()
		{
			ThrowIfDisposed();
			// OnStopping runs while the session is still set. The timer is disposed before the
			// session so no further ticks are scheduled.
			OnStopping();
			StopTimer();
			DisposeSession();
			OnStopped();
		}
		public void KeepAlive()
		{
			// Sends at once, outside the timer. It does nothing when there is no session.
			ThrowIfDisposed();
			SendKeepAlive();
		}
		protected virtual void OnStarting()
		{
		}
		protected virtual void OnStarted()
		{
		}
		protected virtual void OnStopping()
		{
			// The base version calls a method on the current session; overrides that skip
			// base.OnStopping skip that call.
			ChannelSettings current = GetSession();
			if (current != null)
			{
				current.__n91322eda26f392436316a9d4();
			}
		}
		protected virtual void OnStopped()
		{
		}
		private void ForwardMessage(object sender, FailureEventArgs e)
		{
			// The field is read once so a concurrent remove cannot null it between the check and
			// the call.
			System.EventHandler<FailureEventArgs> handlers = messageHandlers;
			if (handlers != null)
			{
				handlers.Invoke((object)this, e);
			}
		}
		private void ForwardDisconnect(object sender, ResourceInfo e)
		{
			System.EventHandler<ResourceInfo> handlers = disconnectHandlers;
			if (handlers != null)
			{
				handlers.Invoke((object)this, e);
			}
		}
		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize((object)this);
		}
		protected virtual void Dispose(bool disposing)
		{
			// Later calls return at once. Only the disposing path runs Stop and may dispose the
			// connection. The finalizer path does neither and never sets isDisposed.
			if (isDisposed)
			{
				return;
			}
			if (disposing)
			{
				// Stop runs while isDisposed is still false, because its ThrowIfDisposed would
				// otherwise throw.
				Stop();
				if (ownsConnection && connection != null)
				{
					// Disposed only if the connection object implements IDisposable.
					System.IDisposable disposable = (object)connection as System.IDisposable;
					if (disposable != null)
					{
						disposable.Dispose();
					}
					connection = null;
				}
				isDisposed = true;
			}
		}
		protected void ThrowIfDisposed()
		{
			if (isDisposed)
			{
				throw new System.ObjectDisposedException(GetType().FullName);
			}
		}
		~KeepAliveService()
		{
			Dispose(false);
		}
		private void StopTimer()
		{
			if (keepAliveTimer == null)
			{
				return;
			}
			keepAliveTimer.Dispose();
			keepAliveTimer = null;
		}
		private void SendKeepAlive()
		{
			ChannelSettings current = GetSession();
			if (current == null)
			{
				return;
			}
			// TryEnter has no timeout: if another send holds the lock, this call returns without
			// sending.
			if (System.Threading.Monitor.TryEnter(keepAliveLock))
			{
				try
				{
					current.__nc6514e1aa681a33e24c939e8(new SshIgnoreMessage());
				}
				finally
				{
					System.Threading.Monitor.Exit(keepAliveLock);
				}
			}
		}
		private void StartTimer()
		{
			// Creates no timer while timing is off, and no second timer when one already exists.
			if (keepAliveInterval == MessageVisitor.sou)
			{
				return;
			}
			if (keepAliveTimer != null)
			{
				return;
			}
			keepAliveTimer = CreateTimer(keepAliveInterval, keepAliveInterval);
		}
		private System.Threading.Timer CreateTimer(System.TimeSpan dueTime, System.TimeSpan period)
		{
			// The current session is passed as timer state, but OnTimerElapsed ignores it and
			// reads the field each time.
			return new System.Threading.Timer(new System.Threading.TimerCallback(OnTimerElapsed), (object)GetSession(), dueTime, period);
		}
		private ChannelSettings CreateSession()
		{
			// The factory builds the session from the connection and a value the factory itself
			// supplies. Handlers are attached before the final call on the new session, so events
			// raised during that call are forwarded.
			ChannelSettings created = sessionFactory.__n25566a9ed80bff4a82357b9c(GetConnection(), sessionFactory.__ndcc88e5ae3a1b71c41a5e2b7());
			created.__nadb0cf1fce4497858cd263df(new System.EventHandler<ResourceInfo>(ForwardDisconnect));
			created.__nede1e6a0f4d6c3441644546e(new System.EventHandler<FailureEventArgs>(ForwardMessage));
			try
			{
				created.__nb262cb4c3cf4387946fd6933();
				return created;
			}
			catch
			{
				// On failure the handlers are detached and the session is disposed before
				// rethrowing.
				DisposeSession(created);
				throw;
			}
		}
		private void DisposeSession(ChannelSettings target)
		{
			// New delegates to the same methods match the attached ones, because delegate equality
			// compares the target and the method.
			target.__nc0888ab0f8174dbe9d9613e5(new System.EventHandler<FailureEventArgs>(ForwardMessage));
			target.__n569895db45206fbd60f7dd08(new System.EventHandler<ResourceInfo>(ForwardDisconnect));
			target.Dispose();
		}
		private void DisposeSession()
		{
			ChannelSettings current = GetSession();
			if (current != null)
			{
				// The field is cleared before disposing, so IsSessionConnected and SendKeepAlive
				// see no session from this point on.
				SetSession(null);
				DisposeSession(current);
			}
		}
		private bool IsSessionConnected()
		{
			ChannelSettings current = GetSession();
			// False when there is no session.
			return current != null && current.__n40411eb0c57c55fa68f1008d();
		}
		private void OnTimerElapsed(object state)
		{
			// Runs on a thread-pool thread, so it can overlap with KeepAlive calls, which the lock
			// in SendKeepAlive serializes.
			SendKeepAlive();
		}
	}
}
