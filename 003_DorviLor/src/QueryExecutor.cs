/*
 * Runs one query command over a QuerySession and reports the outcome as a QueryStatus. Run
 * attaches two event handlers, sends a QueryCommand built from Database.Connection and nyu(), and
 * hands the AutoResetEvent to mzt. A finally block detaches both handlers even if sending throws.
 * The started handler sets Started, and the finished handler sets Succeeded or Failed from the
 * event's result and passes kxx() to nyw; both then set the event. Status starts as Failed, so Run
 * returns Failed if neither handler runs.
 */
using System;
using System.Threading;

internal sealed class QueryExecutor : Operation, IDisposable
{
    private bool disposed;

    private QueryStatus status = QueryStatus.Failed;

    private EventWaitHandle completedSignal = new AutoResetEvent(false);
    public QueryExecutor(string name)
        : base(name)
    {
    }

    public override string Kind()
    {
        return "HandshakeClient";
    }

    public override QueryStatus Run(QuerySession session)
    {
        if (session == null)
        {
            throw new ArgumentNullException("session");
        }

        session.mzp(OnQueryStarted);
        session.mzn(OnQueryFinished);
        try
        {
            session.mzu(new QueryCommand(Database.Connection, nyu()));
            session.mzt(completedSignal);
        }
        finally
        {
            session.mzq(OnQueryStarted);
            session.mzo(OnQueryFinished);
        }

        return status;
    }

    private void OnQueryStarted(object sender, EventPayload<QueryStarted> e)
    {
        status = QueryStatus.Started;
        completedSignal.Set();
    }

    private void OnQueryFinished(object sender, EventPayload<QueryFinished> e)
    {
        if (e.iqb().kyb())
        {
            status = QueryStatus.Succeeded;
        }
        else
        {
            status = QueryStatus.Failed;
        }

        nyw(e.iqb().kxx());
        completedSignal.Set();
    }

    public void Dispose()
    {
        ReleaseResources(true);
        GC.SuppressFinalize(this);
    }

    ~QueryExecutor()
    {
        ReleaseResources(false);
    }

    /// <summary>
    /// Only a disposing call frees the event and marks the object disposed; the finalizer call does
    /// nothing because the event is a managed object.
    /// </summary>
    protected void ReleaseResources(bool disposing)
    {
        if (disposed)
        {
            return;
        }

        if (disposing)
        {
            completedSignal?.Dispose();

            completedSignal = null;

            disposed = true;
        }
    }
}
