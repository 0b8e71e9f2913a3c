/// <summary>
/// Turns channel payload callbacks into two public notifications, progress and incoming messages.
/// The constructor passes payload handlers to the channel settings. A payload is forwarded only
/// when its rgv() value equals this client's __n9af919e467e1e8e8a6ba6c8a() value, and payloads for
/// any other id are ignored. Progress goes through the overridable OnStateChanged and messages
/// through OnMessageReceived, which derived classes extend or replace. Disposal passes the same
/// handlers to smc() before the base disposal runs.
/// </summary>
internal abstract class ProtocolClientBase : ProtocolBase
{
    /// <summary>
    /// Subscriber list behind AddStateChanged and RemoveStateChanged, always replaced as a whole
    /// delegate.
    /// </summary>
    private System.EventHandler<StateChangedArgs> eventHandlerProgressInfo;

    private System.EventHandler<MessageReceivedArgs> eventHandlerLogMessage;

    protected ProtocolClientBase(ChannelSettings settings, uint protocol, uint protocolByteOrder, uint protocolOptions)
        : base(settings, protocol, protocolByteOrder, protocolOptions)
    {
        settings.__nc376b5c56e73c430fdfaf0ea(new System.EventHandler<EventData2<TransferPayload>>(OnTransferPayload));
        settings.__nf6fa2a0b86b07e89d1f2f03a(new System.EventHandler<EventData2<ResponsePayload>>(OnResponsePayload));
    }

    public void AddStateChanged(System.EventHandler<StateChangedArgs> handler)
    {
        // This is a lock-free update. The new list is published only if the field still holds the
        // snapshot it was built from. If another thread got in first, CompareExchange returns that
        // thread's value and the loop retries from it, so no concurrent add is lost. The
        // message-event methods below use the same loop.
        System.EventHandler<StateChangedArgs> current = eventHandlerProgressInfo;
        System.EventHandler<StateChangedArgs> previous;
        do
        {
            previous = current;
            System.EventHandler<StateChangedArgs> combined = (System.EventHandler<StateChangedArgs>)System.Delegate.Combine(previous, handler);
            current = System.Threading.Interlocked.CompareExchange(ref eventHandlerProgressInfo, combined, previous);
        }
        while (!object.ReferenceEquals(current, previous));
    }

    public void RemoveStateChanged(System.EventHandler<StateChangedArgs> handler)
    {
        System.EventHandler<StateChangedArgs> current = eventHandlerProgressInfo;
        System.EventHandler<StateChangedArgs> previous;
        do
        {
            previous = current;
            // Removing a handler that was never added leaves the list unchanged, and removing the
            // only handler leaves null.
            System.EventHandler<StateChangedArgs> remaining = (System.EventHandler<StateChangedArgs>)System.Delegate.Remove(previous, handler);
            current = System.Threading.Interlocked.CompareExchange(ref eventHandlerProgressInfo, remaining, previous);
        }
        while (!object.ReferenceEquals(current, previous));
    }

    public void AddMessageReceived(System.EventHandler<MessageReceivedArgs> handler)
    {
        System.EventHandler<MessageReceivedArgs> current = eventHandlerLogMessage;
        System.EventHandler<MessageReceivedArgs> previous;
        do
        {
            previous = current;
            System.EventHandler<MessageReceivedArgs> combined = (System.EventHandler<MessageReceivedArgs>)System.Delegate.Combine(previous, handler);
            current = System.Threading.Interlocked.CompareExchange(ref eventHandlerLogMessage, combined, previous);
        }
        while (!object.ReferenceEquals(current, previous));
    }

    public void RemoveMessageReceived(System.EventHandler<MessageReceivedArgs> handler)
    {
        System.EventHandler<MessageReceivedArgs> current = eventHandlerLogMessage;
        System.EventHandler<MessageReceivedArgs> previous;
        do
        {
            previous = current;
            System.EventHandler<MessageReceivedArgs> remaining = (System.EventHandler<MessageReceivedArgs>)System.Delegate.Remove(previous, handler);
            current = System.Threading.Interlocked.CompareExchange(ref eventHandlerLogMessage, remaining, previous);
        }
        while (!object.ReferenceEquals(current, previous));
    }

    protected virtual void OnStateChanged(uint position, uint length, uint percent)
    {
        // This base bookkeeping runs before any subscriber, so it has already happened even when a
        // handler throws.
        base.smw(position, length, percent);
        base.smm(true);
        // The field is copied first, so a concurrent remove between the null check and the call
        // cannot leave a null delegate to invoke.
        System.EventHandler<StateChangedArgs> eventHandler = eventHandlerProgressInfo;
        if (eventHandler != null)
        {
            eventHandler(this, new StateChangedArgs(position, length, percent));
        }
    }

    protected void EnqueueRequest(ChannelOpenMessage message)
    {
        base.smc().__n6fcc8cdf50247a9d68e73a73(message);
    }

    protected virtual void OnMessageReceived(uint code, string localDateTime, string sender)
    {
        System.EventHandler<MessageReceivedArgs> eventHandler = eventHandlerLogMessage;
        if (eventHandler != null)
        {
            // The args carry the same __n9af919e467e1e8e8a6ba6c8a() value that is used to filter
            // payloads, along with the code, time text and sender.
            eventHandler(this, new MessageReceivedArgs(__n9af919e467e1e8e8a6ba6c8a(), code, localDateTime, sender));
        }
    }

    private void OnTransferPayload(object sender, EventData2<TransferPayload> e)
    {
        // Exceptions from the handler chain, including subscriber code, go to snc instead of back
        // to whatever raised the payload.
        if (e.krd().rgv() == __n9af919e467e1e8e8a6ba6c8a())
        {
            try
            {
                OnStateChanged(e.krd().iss(), e.krd().isu(), e.krd().isw());
            }
            catch (System.Exception ex)
            {
                snc(ex);
            }
        }
    }

    private void OnResponsePayload(object sender, EventData2<ResponsePayload> e)
    {
        if (e.krd().rgv() == __n9af919e467e1e8e8a6ba6c8a())
        {
            try
            {
                OnMessageReceived(e.krd().sjn(), e.krd().sjp(), e.krd().sjr());
            }
            catch (System.Exception ex)
            {
                snc(ex);
            }
        }
    }

    protected override void __n5af86dabf7e77d02b3c1198f(bool disposing)
    {
        // Handlers are passed back before the base disposal. DetachHandlers does nothing when
        // smc() returns null.
        DetachHandlers(smc());
        base.__n5af86dabf7e77d02b3c1198f(disposing);
    }

    private void DetachHandlers(ChannelSettings settings)
    {
        if (!(settings == null))
        {
            settings.__nb02f2602019d19215665fe50(new System.EventHandler<EventData2<TransferPayload>>(OnTransferPayload));
            settings.__n4d99760728e22102888758a0(new System.EventHandler<EventData2<ResponsePayload>>(OnResponsePayload));
        }
    }
}
