/// <summary>
/// Runs a request/reply session over the channel. Each Send* method resets _eventNotify, passes a
/// RequestEnvelope to smz, hands the event to sna and returns _Successful. OnConnected sets that
/// flag to true and OnDisconnected sets it to false, each just before signalling the event. Post*
/// methods pass an envelope to smz and return true without touching either. WaitForCompletion
/// repeats StartPacking and sna on _eventDataAvailable, which the progress and message callbacks
/// signal. The Send* methods share one event and one flag, so only one may be outstanding at a
/// time.
/// </summary>
internal sealed class SessionWorker : ProtocolClientBase, IConnectable, ISessionLifetime, System.IDisposable
{
    /// <summary>
    /// Count of messages received, compared against smu().__n125b98a57daf72948b7f9713() in
    /// WaitForCompletion. Only OnMessageReceived changes it, always by adding one.
    /// </summary>
    private int _FileCounter;

    /// <summary>
    /// Holds 0 when idle and 1 while an open is outstanding. It is changed only by CompareExchange,
    /// so the start and stop steps each run once per cycle.
    /// </summary>
    private int _PackingStatus;

    private bool _Successful;

    /// <summary>
    /// Auto-reset: each Set is consumed by one wait and then clears itself.
    /// </summary>
    private System.Threading.EventWaitHandle _eventDataAvailable = new System.Threading.AutoResetEvent(initialState: false);

    /// <summary>
    /// Manual-reset: once set, it stays signalled until the next Send* call resets it.
    /// </summary>
    private System.Threading.EventWaitHandle _eventNotify = new System.Threading.ManualResetEvent(initialState: false);

    public SessionWorker(ChannelSettings settings, uint protocol, uint protocolByteOrder, uint protocolOptions)
        : base(settings, protocol, protocolByteOrder, protocolOptions)
    {
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override ConnectionPhase GetConnectionPhase()
    {
        return ConnectionPhase.None;
    }

    public void WaitForCompletion()
    {
        // Each pass calls StartPacking, which does nothing while an open is outstanding, and then
        // hands _eventDataAvailable to sna. Example with a limit of 3: three OnMessageReceived
        // calls take the counter from 0 to 1, 2 and 3. Each call stops packing, so the next pass
        // queues a new ChannelOpenMessage. Progress signals only repeat the pass.
        while (!__n02fa30412a54901431b13121() && _FileCounter < base.smu().__n125b98a57daf72948b7f9713())
        {
            StartPacking();
            try
            {
                base.sna(_eventDataAvailable);
            }
            catch (System.Exception)
            {
                // Packing is stopped before the rethrow so _PackingStatus returns to 0 and a later
                // call can start again.
                StopPacking();
                throw;
            }
        }
        // If the count limit is reached while __n02fa30412a54901431b13121() is still false, the
        // method throws a CacheException carrying the count.
        if (!__n02fa30412a54901431b13121())
        {
            throw new CacheException(string.Format(System.Globalization.CultureInfo.CurrentCulture, ObfuscatedStringCache.GetString(667324739), new object[1] { _FileCounter }));
        }
    }

    protected override void OnStateChanged(uint position, uint length, uint percent)
    {
        base.OnStateChanged(position, length, percent);
        _eventDataAvailable.Set();
    }

    protected override void OnMessageReceived(uint code, string localDateTime, string sender)
    {
        // This override does not call the base, so handlers added with AddMessageReceived are not
        // invoked by this class.
        _FileCounter++;
        StopPacking();
        _eventDataAvailable.Set();
    }

    protected override void OnReset()
    {
        base.OnReset();
        StopPacking();
    }

    public bool SendOpenRequest(string name, uint type, uint field, uint length, uint value, System.Collections.Generic.IDictionary<FieldKey, uint> valueTable)
    {
        // The reset comes before the request is handed on, so it cannot clear a Set caused by this
        // request's own reply.
        _eventNotify.Reset();
        base.smz(new RequestEnvelope(base.smh(), new PayloadMessage(name, type, field, length, value, valueTable)));
        base.sna(_eventNotify);
        return _Successful;
    }

    public bool SendWriteRequest(bool fileSave, string filePath, byte[] target, uint dwTimeout)
    {
        _eventNotify.Reset();
        base.smz(new RequestEnvelope(base.smh(), new WriteRequest(fileSave, filePath, target, dwTimeout)));
        base.sna(_eventNotify);
        return _Successful;
    }

    public bool SendRenameRequest(string name, string softwarePackageVersion)
    {
        _eventNotify.Reset();
        base.smz(new RequestEnvelope(base.smh(), new EncodedTextPair(name, softwarePackageVersion)));
        base.sna(_eventNotify);
        return _Successful;
    }

    public bool SendListRequest()
    {
        _eventNotify.Reset();
        base.smz(new RequestEnvelope(base.smh(), new ListRequest()));
        base.sna(_eventNotify);
        return _Successful;
    }

    public bool SendDeleteRequest(string name)
    {
        _eventNotify.Reset();
        base.smz(new RequestEnvelope(base.smh(), new DeleteRequest(name, base.smu().__nafa202be45f28cfcc3d51716())));
        base.sna(_eventNotify);
        return _Successful;
    }

    public bool SendSeekRequest(uint offset)
    {
        _eventNotify.Reset();
        base.smz(new RequestEnvelope(base.smh(), new SeekRequest(offset)));
        base.sna(_eventNotify);
        return _Successful;
    }

    public bool SendPathRequest(string timeStamp)
    {
        _eventNotify.Reset();
        base.smz(new RequestEnvelope(base.smh(), new PathRequest(timeStamp)));
        base.sna(_eventNotify);
        return _Successful;
    }

    public bool PostWriteRequest(uint initiatorByteOrder, uint initiatorOptions, uint recipientByteOrder, uint recipientOptions)
    {
        base.smz(new RequestEnvelope(base.smh(), new WriteChunkRequest(initiatorByteOrder, initiatorOptions, recipientByteOrder, recipientOptions)));
        return true;
    }

    public bool PostFlagRequest(bool enable)
    {
        base.smz(new RequestEnvelope(base.smh(), new FlagRequest(enable)));
        return true;
    }

    public bool PostNameRequest(string path)
    {
        base.smz(new RequestEnvelope(base.smh(), new StringMessage(path)));
        return true;
    }

    public bool PostSizeRequest(uint size)
    {
        base.smz(new RequestEnvelope(base.smh(), new SizeRequest(size)));
        return true;
    }

    public bool PostCreateRequest(string xmlReport, bool append, string expectedValue, string actualValue)
    {
        base.smz(new RequestEnvelope(base.smh(), new CreateRequest(xmlReport, append, expectedValue, actualValue)));
        return true;
    }

    public bool SendSyncRequest()
    {
        _eventNotify.Reset();
        base.smz(new RequestEnvelope(base.smh(), new SyncRequest()));
        base.sna(_eventNotify);
        return _Successful;
    }

    public bool SendCloseRequest()
    {
        _eventNotify.Reset();
        base.smz(new RequestEnvelope(base.smh(), new CloseRequest()));
        base.sna(_eventNotify);
        return _Successful;
    }

    protected override void OnConnected()
    {
        base.OnConnected();
        _Successful = true;
        System.Threading.EventWaitHandle eventWaitHandle = _eventNotify;
        if (eventWaitHandle != null)
        {
            eventWaitHandle.Set();
        }
    }

    protected override void OnDisconnected()
    {
        base.OnDisconnected();
        _Successful = false;
        System.Threading.EventWaitHandle eventWaitHandle = _eventNotify;
        if (eventWaitHandle != null)
        {
            eventWaitHandle.Set();
        }
    }

    private void StartPacking()
    {
        // Only the 0 to 1 transition proceeds, so repeated calls while packing do nothing. sbo
        // runs before the ChannelOpenMessage is queued.
        if (System.Threading.Interlocked.CompareExchange(ref _PackingStatus, 1, 0) == 0)
        {
            base.smv().sbo();
            base.EnqueueRequest(new ChannelOpenMessage(__n9af919e467e1e8e8a6ba6c8a(), base.smf(), __n6a2e7d58bf0f6ab0dc673e6e(), new DisplayNameResource()));
        }
    }

    protected override void __n5af86dabf7e77d02b3c1198f(bool disposing)
    {
        // The handles are disposed only on explicit disposal, after the base. Each field is
        // cleared before Dispose, so the callbacks that copy the field and check it for null skip
        // it.
        base.__n5af86dabf7e77d02b3c1198f(disposing);
        if (!disposing)
        {
            return;
        }
        System.Threading.EventWaitHandle eventWaitHandle = _eventDataAvailable;
        if (eventWaitHandle != null)
        {
            _eventDataAvailable = null;
            eventWaitHandle.Dispose();
        }
        System.Threading.EventWaitHandle eventWaitHandle2 = _eventNotify;
        if (eventWaitHandle2 != null)
        {
            _eventNotify = null;
            eventWaitHandle2.Dispose();
        }
    }

    private void StopPacking()
    {
        if (System.Threading.Interlocked.CompareExchange(ref _PackingStatus, 0, 1) == 1)
        {
            base.smv().sbn();
        }
    }
}
