internal sealed class Quintuple<T0, T1, T2, T3, T4> {
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T0 first;
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T1 second;
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T2 third;
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T3 fourth;
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T4 fifth;

    [System.Diagnostics.DebuggerHiddenAttribute]
    public Quintuple(T0 first, T1 second, T2 third, T3 fourth, T4 fifth) {
        this.first = first;
        this.second = second;
        this.third = third;
        this.fourth = fourth;
        this.fifth = fifth;
    }

    public T0 GetFirst() {
        return first;
    }

    public T1 GetSecond() {
        return second;
    }

    public T2 GetThird() {
        return third;
    }

    public T3 GetFourth() {
        return fourth;
    }

    public T4 GetFifth() {
        return fifth;
    }

    [System.Diagnostics.DebuggerHiddenAttribute]
    public override bool Equals(object obj) {
        Quintuple<T0, T1, T2, T3, T4> other = obj as Quintuple<T0, T1, T2, T3, T4>;
        return (object)this == (object)other || other != null && System.Collections.Generic.EqualityComparer<T0>.Default.Equals(first, other.first) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(second, other.second) && System.Collections.Generic.EqualityComparer<T2>.Default.Equals(third, other.third) && System.Collections.Generic.EqualityComparer<T3>.Default.Equals(fourth, other.fourth) && System.Collections.Generic.EqualityComparer<T4>.Default.Equals(fifth, other.fifth);
    }

    [System.Diagnostics.DebuggerHiddenAttribute]
    public override int GetHashCode() {
        return ((((-1203553039 + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(first)) * -1521134295 + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(second)) * -1521134295 + System.Collections.Generic.EqualityComparer<T2>.Default.GetHashCode(third)) * -1521134295 + System.Collections.Generic.EqualityComparer<T3>.Default.GetHashCode(fourth)) * -1521134295 + System.Collections.Generic.EqualityComparer<T4>.Default.GetHashCode(fifth);
    }

    [System.Diagnostics.DebuggerHiddenAttribute]
    public override string ToString() {
        string format = StringTable.Get(-188962860);
        object[] values = new object[5];
        object[] slots0 = values;
        int index0 = 0;
        T0 value0 = first;
        slots0[index0] = (object)value0 != null ? value0.ToString() : null;
        object[] slots1 = values;
        int index1 = 1;
        T1 value1 = second;
        slots1[index1] = (object)value1 != null ? value1.ToString() : null;
        object[] slots2 = values;
        int index2 = 2;
        T2 value2 = third;
        slots2[index2] = (object)value2 != null ? value2.ToString() : null;
        object[] slots3 = values;
        int index3 = 3;
        T3 value3 = fourth;
        slots3[index3] = (object)value3 != null ? value3.ToString() : null;
        object[] slots4 = values;
        int index4 = 4;
        T4 value4 = fifth;
        slots4[index4] = (object)value4 != null ? value4.ToString() : null;
        return string.Format((System.IFormatProvider)null, format, values);
    }
}

internal sealed class HostKeyEventArgs : System.EventArgs {
    private bool enabled;
    private byte[] keyData;
    private string algorithmName;
    private byte[] fingerprint;
    private int keySize;

    public HostKeyEventArgs(HostKeyData hostKey) {
        SetEnabled(true);
        SetKeyData(hostKey.GetKeyData());
        SetAlgorithmName(hostKey.GetName());
        SetKeySize(hostKey.GetKey().GetLength());
        using (System.Security.Cryptography.MD5 md5 = CryptoProvider.CreateMD5()) {
            SetFingerprint(md5.ComputeHash(hostKey.GetKeyData()));
        }
    }

    public bool IsEnabled() {
        return enabled;
    }

    public void SetEnabled(bool value) {
        enabled = value;
    }

    public byte[] GetKeyData() {
        return keyData;
    }

    private void SetKeyData(byte[] value) {
        keyData = value;
    }

    public string GetAlgorithmName() {
        return algorithmName;
    }

    private void SetAlgorithmName(string value) {
        algorithmName = value;
    }

    public byte[] GetFingerprint() {
        return fingerprint;
    }

    private void SetFingerprint(byte[] value) {
        fingerprint = value;
    }

    public int GetKeySize() {
        return keySize;
    }

    private void SetKeySize(int value) {
        keySize = value;
    }
}

internal sealed class StreamRelay : System.IDisposable {
    private readonly ISshSession session;
    private SessionChannel channel;
    private System.Threading.EventWaitHandle readCancelEvent;
    private System.IO.Stream input;
    private readonly string terminalName;
    private readonly uint columns;
    private readonly uint rows;
    private readonly uint width;
    private readonly uint height;
    private readonly System.Collections.Generic.IDictionary<HeaderKey, uint> terminalModes;
    private System.Threading.EventWaitHandle readFinishedEvent;
    private readonly System.IO.Stream output;
    private readonly System.IO.Stream extendedOutput;
    private readonly int bufferSize;
    private bool isOpen;
    private System.EventHandler<System.EventArgs> starting;
    private System.EventHandler<System.EventArgs> started;
    private System.EventHandler<System.EventArgs> closing;
    private System.EventHandler<System.EventArgs> closed;
    private System.EventHandler<ExceptionEventArgs> errorOccurred;
    private bool isDisposed;

    internal StreamRelay(ISshSession session, System.IO.Stream input, System.IO.Stream output, System.IO.Stream extendedOutput, string terminalName, uint columns, uint rows, uint width, uint height, System.Collections.Generic.IDictionary<HeaderKey, uint> terminalModes, int bufferSize) {
        this.session = session;
        this.input = input;
        this.output = output;
        this.extendedOutput = extendedOutput;
        this.terminalName = terminalName;
        this.columns = columns;
        this.rows = rows;
        this.width = width;
        this.height = height;
        this.terminalModes = terminalModes;
        this.bufferSize = bufferSize;
    }

    public bool IsOpen() {
        return isOpen;
    }

    private void SetIsOpen(bool value) {
        isOpen = value;
    }

    public void AddStarting(System.EventHandler<System.EventArgs> handler) {
        System.EventHandler<System.EventArgs> current = starting;
        System.EventHandler<System.EventArgs> previous;
        do {
            previous = current;
            System.EventHandler<System.EventArgs> combined = (System.EventHandler<System.EventArgs>)(object)System.Delegate.Combine((System.Delegate)previous, (System.Delegate)handler);
            current = System.Threading.Interlocked.CompareExchange<System.EventHandler<System.EventArgs>>(ref starting, combined, previous);
        } while ((object)current != (object)previous);
    }

    public void RemoveStarting(System.EventHandler<System.EventArgs> handler) {
        System.EventHandler<System.EventArgs> current = starting;
        System.EventHandler<System.EventArgs> previous;
        do {
            previous = current;
            System.EventHandler<System.EventArgs> combined = (System.EventHandler<System.EventArgs>)(object)System.Delegate.Remove((System.Delegate)previous, (System.Delegate)handler);
            current = System.Threading.Interlocked.CompareExchange<System.EventHandler<System.EventArgs>>(ref starting, combined, previous);
        } while ((object)current != (object)previous);
    }

    public void AddStarted(System.EventHandler<System.EventArgs> handler) {
        System.EventHandler<System.EventArgs> current = started;
        System.EventHandler<System.EventArgs> previous;
        do {
            previous = current;
            System.EventHandler<System.EventArgs> combined = (System.EventHandler<System.EventArgs>)(object)System.Delegate.Combine((System.Delegate)previous, (System.Delegate)handler);
            current = System.Threading.Interlocked.CompareExchange<System.EventHandler<System.EventArgs>>(ref started, combined, previous);
        } while ((object)current != (object)previous);
    }

    public void RemoveStarted(System.EventHandler<System.EventArgs> handler) {
        System.EventHandler<System.EventArgs> current = started;
        System.EventHandler<System.EventArgs> previous;
        do {
            previous = current;
            System.EventHandler<System.EventArgs> combined = (System.EventHandler<System.EventArgs>)(object)System.Delegate.Remove((System.Delegate)previous, (System.Delegate)handler);
            current = System.Threading.Interlocked.CompareExchange<System.EventHandler<System.EventArgs>>(ref started, combined, previous);
        } while ((object)current != (object)previous);
    }

    public void AddClosing(System.EventHandler<System.EventArgs> handler) {
        System.EventHandler<System.EventArgs> current = closing;
        System.EventHandler<System.EventArgs> previous;
        do {
            previous = current;
            System.EventHandler<System.EventArgs> combined = (System.EventHandler<System.EventArgs>)(object)System.Delegate.Combine((System.Delegate)previous, (System.Delegate)handler);
            current = System.Threading.Interlocked.CompareExchange<System.EventHandler<System.EventArgs>>(ref closing, combined, previous);
        } while ((object)current != (object)previous);
    }

    public void RemoveClosing(System.EventHandler<System.EventArgs> handler) {
        System.EventHandler<System.EventArgs> current = closing;
        System.EventHandler<System.EventArgs> previous;
        do {
            previous = current;
            System.EventHandler<System.EventArgs> combined = (System.EventHandler<System.EventArgs>)(object)System.Delegate.Remove((System.Delegate)previous, (System.Delegate)handler);
            current = System.Threading.Interlocked.CompareExchange<System.EventHandler<System.EventArgs>>(ref closing, combined, previous);
        } while ((object)current != (object)previous);
    }

    public void AddClosed(System.EventHandler<System.EventArgs> handler) {
        System.EventHandler<System.EventArgs> current = closed;
        System.EventHandler<System.EventArgs> previous;
        do {
            previous = current;
            System.EventHandler<System.EventArgs> combined = (System.EventHandler<System.EventArgs>)(object)System.Delegate.Combine((System.Delegate)previous, (System.Delegate)handler);
            current = System.Threading.Interlocked.CompareExchange<System.EventHandler<System.EventArgs>>(ref closed, combined, previous);
        } while ((object)current != (object)previous);
    }

    public void RemoveClosed(System.EventHandler<System.EventArgs> handler) {
        System.EventHandler<System.EventArgs> current = closed;
        System.EventHandler<System.EventArgs> previous;
        do {
            previous = current;
            System.EventHandler<System.EventArgs> combined = (System.EventHandler<System.EventArgs>)(object)System.Delegate.Remove((System.Delegate)previous, (System.Delegate)handler);
            current = System.Threading.Interlocked.CompareExchange<System.EventHandler<System.EventArgs>>(ref closed, combined, previous);
        } while ((object)current != (object)previous);
    }

    public void AddErrorOccurred(System.EventHandler<ExceptionEventArgs> handler) {
        System.EventHandler<ExceptionEventArgs> current = errorOccurred;
        System.EventHandler<ExceptionEventArgs> previous;
        do {
            previous = current;
            System.EventHandler<ExceptionEventArgs> combined = (System.EventHandler<ExceptionEventArgs>)(object)System.Delegate.Combine((System.Delegate)previous, (System.Delegate)handler);
            current = System.Threading.Interlocked.CompareExchange<System.EventHandler<ExceptionEventArgs>>(ref errorOccurred, combined, previous);
        } while ((object)current != (object)previous);
    }

    public void RemoveErrorOccurred(System.EventHandler<ExceptionEventArgs> handler) {
        System.EventHandler<ExceptionEventArgs> current = errorOccurred;
        System.EventHandler<ExceptionEventArgs> previous;
        do {
            previous = current;
            System.EventHandler<ExceptionEventArgs> combined = (System.EventHandler<ExceptionEventArgs>)(object)System.Delegate.Remove((System.Delegate)previous, (System.Delegate)handler);
            current = System.Threading.Interlocked.CompareExchange<System.EventHandler<ExceptionEventArgs>>(ref errorOccurred, combined, previous);
        } while ((object)current != (object)previous);
    }

    public void Start() {
        if (IsOpen()) {
            throw new ChannelStateException(StringTable.Get(-188826448));
        }
        if (starting != null) {
            starting.Invoke((object)this, new System.EventArgs());
        }
        channel = session.GetReader();
        channel.AddDataReceivedHandler(new System.EventHandler<ChannelDataEventArgs>(OnChannelDataReceived));
        channel.AddErrorOccurredHandler(new System.EventHandler<ErrorEventArgs>(OnChannelErrorReceived));
        channel.AddHeartbeatHandler(new System.EventHandler<ChannelCloseEventArgs>(OnChannelClosed));
        session.AddDisconnectedHandler(new System.EventHandler<System.EventArgs>(OnSessionDisconnected));
        session.AddHeartbeatHandler(new System.EventHandler<ExceptionEventArgs>(OnSessionErrorOccurred));
        channel.Open();
        channel.SendPseudoTerminalRequest(terminalName, columns, rows, width, height, terminalModes);
        channel.SendShellRequest();
        readCancelEvent = new System.Threading.AutoResetEvent(false);
        readFinishedEvent = new System.Threading.ManualResetEvent(false);
        ThreadPoolRunner.Run(new System.Action(ReadInputLoop));
        SetIsOpen(true);
        if (started != null) {
            started.Invoke((object)this, new System.EventArgs());
        }
    }

    public void Stop() {
        if (!IsOpen()) {
            throw new ChannelStateException(StringTable.Get(-188826456));
        }
        if (channel != null) {
            channel.Dispose();
        }
    }

    private void OnSessionErrorOccurred(object sender, ExceptionEventArgs e) {
        RaiseErrorOccurred(e);
    }

    private void RaiseErrorOccurred(ExceptionEventArgs e) {
        System.EventHandler<ExceptionEventArgs> handler = errorOccurred;
        if (handler != null) {
            handler.Invoke((object)this, e);
        }
    }

    private void OnSessionDisconnected(object sender, System.EventArgs e) {
        Stop();
    }

    private void OnChannelErrorReceived(object sender, ErrorEventArgs e) {
        if (extendedOutput != null) {
            extendedOutput.Write(e.GetData(), 0, e.GetData().Length);
        }
    }

    private void OnChannelDataReceived(object sender, ChannelDataEventArgs e) {
        if (output != null) {
            output.Write(e.GetData(), 0, e.GetData().Length);
        }
    }

    private void OnChannelClosed(object sender, ChannelCloseEventArgs e) {
        if (closing != null) {
            ThreadPoolRunner.Run(new System.Action(RaiseClosing));
        }
        channel.Dispose();
        readCancelEvent.Set();
        input.Dispose();
        input = null;
        readFinishedEvent.WaitOne(session.GetHandle().GetChannelCloseTimeout());
        readFinishedEvent.Dispose();
        readFinishedEvent = null;
        channel.RemoveDataReceivedHandler(new System.EventHandler<ChannelDataEventArgs>(OnChannelDataReceived));
        channel.RemoveErrorOccurredHandler(new System.EventHandler<ErrorEventArgs>(OnChannelErrorReceived));
        channel.RemoveHeartbeatHandler(new System.EventHandler<ChannelCloseEventArgs>(OnChannelClosed));
        UnsubscribeFromSession(session);
        if (closed != null) {
            ThreadPoolRunner.Run(new System.Action(RaiseClosed));
        }
        channel = null;
    }

    private void UnsubscribeFromSession(ISshSession target) {
        if (target == null) {
            return;
        }
        target.RemoveDisconnectedHandler(new System.EventHandler<System.EventArgs>(OnSessionDisconnected));
        target.RemoveHeartbeatHandler(new System.EventHandler<ExceptionEventArgs>(OnSessionErrorOccurred));
    }

    public void Dispose() {
        Dispose2(true);
        System.GC.SuppressFinalize((object)this);
    }

    protected void Dispose2(bool disposing) {
        if (isDisposed) {
            return;
        }
        if (disposing) {
            UnsubscribeFromSession(session);
            System.Threading.EventWaitHandle cancelEvent = readCancelEvent;
            if (cancelEvent != null) {
                cancelEvent.Dispose();
                readCancelEvent = null;
            }
            SessionChannel currentChannel = channel;
            if (currentChannel != null) {
                currentChannel.Dispose();
                channel = null;
            }
            System.Threading.EventWaitHandle finishedEvent = readFinishedEvent;
            if (finishedEvent != null) {
                finishedEvent.Dispose();
                readFinishedEvent = null;
            }
            isDisposed = true;
        }
    }

    ~StreamRelay() {
        Dispose2(false);
    }

    private void ReadInputLoop() {
        try {
            byte[] buffer = new byte[bufferSize];
            while (channel.IsOpen()) {
                System.IAsyncResult asyncResult = input.BeginRead(buffer, 0, buffer.Length, new System.AsyncCallback((System.IAsyncResult result) => {
                    if (input == null) {
                        return;
                    }
                    int bytesRead = input.EndRead(result);
                    ((IChannel)channel).Write(buffer, 0, bytesRead);
                    return;
                }), (object)null);
                System.Threading.WaitHandle.WaitAny(new System.Threading.WaitHandle[] {
                    asyncResult.AsyncWaitHandle,
                    readCancelEvent
                });
                if (!asyncResult.IsCompleted) {
                    break;
                }
            }
        }
        catch (System.Exception ex) {
            RaiseErrorOccurred(new ExceptionEventArgs(ex));
        }
        finally {
            readFinishedEvent.Set();
        }
    }

    private void RaiseClosing() {
        closing.Invoke((object)this, new System.EventArgs());
    }

    private void RaiseClosed() {
        closed.Invoke((object)this, new System.EventArgs());
    }
}

internal sealed class Nonuple<T0, T1, T2, T3, T4, T5, T6, T7, T8> {
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T0 first;
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T1 second;
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T2 third;
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T3 fourth;
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T4 fifth;
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T5 sixth;
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T6 seventh;
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T7 eighth;
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T8 ninth;

    [System.Diagnostics.DebuggerHiddenAttribute]
    public Nonuple(T0 first, T1 second, T2 third, T3 fourth, T4 fifth, T5 sixth, T6 seventh, T7 eighth, T8 ninth) {
        this.first = first;
        this.second = second;
        this.third = third;
        this.fourth = fourth;
        this.fifth = fifth;
        this.sixth = sixth;
        this.seventh = seventh;
        this.eighth = eighth;
        this.ninth = ninth;
    }

    public T0 GetFirst() {
        return first;
    }

    public T1 GetSecond() {
        return second;
    }

    public T2 GetThird() {
        return third;
    }

    public T3 GetFourth() {
        return fourth;
    }

    public T4 GetFifth() {
        return fifth;
    }

    public T5 GetSixth() {
        return sixth;
    }

    public T6 GetSeventh() {
        return seventh;
    }

    public T7 GetEighth() {
        return eighth;
    }

    public T8 GetNinth() {
        return ninth;
    }

    [System.Diagnostics.DebuggerHiddenAttribute]
    public override bool Equals(object obj) {
        Nonuple<T0, T1, T2, T3, T4, T5, T6, T7, T8> other = obj as Nonuple<T0, T1, T2, T3, T4, T5, T6, T7, T8>;
        return (object)this == (object)other || other != null && System.Collections.Generic.EqualityComparer<T0>.Default.Equals(first, other.first) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(second, other.second) && System.Collections.Generic.EqualityComparer<T2>.Default.Equals(third, other.third) && System.Collections.Generic.EqualityComparer<T3>.Default.Equals(fourth, other.fourth) && System.Collections.Generic.EqualityComparer<T4>.Default.Equals(fifth, other.fifth) && System.Collections.Generic.EqualityComparer<T5>.Default.Equals(sixth, other.sixth) && System.Collections.Generic.EqualityComparer<T6>.Default.Equals(seventh, other.seventh) && System.Collections.Generic.EqualityComparer<T7>.Default.Equals(eighth, other.eighth) && System.Collections.Generic.EqualityComparer<T8>.Default.Equals(ninth, other.ninth);
    }

    [System.Diagnostics.DebuggerHiddenAttribute]
    public override int GetHashCode() {
        return ((((((((-232486361 + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(first)) * -1521134295 + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(second)) * -1521134295 + System.Collections.Generic.EqualityComparer<T2>.Default.GetHashCode(third)) * -1521134295 + System.Collections.Generic.EqualityComparer<T3>.Default.GetHashCode(fourth)) * -1521134295 + System.Collections.Generic.EqualityComparer<T4>.Default.GetHashCode(fifth)) * -1521134295 + System.Collections.Generic.EqualityComparer<T5>.Default.GetHashCode(sixth)) * -1521134295 + System.Collections.Generic.EqualityComparer<T6>.Default.GetHashCode(seventh)) * -1521134295 + System.Collections.Generic.EqualityComparer<T7>.Default.GetHashCode(eighth)) * -1521134295 + System.Collections.Generic.EqualityComparer<T8>.Default.GetHashCode(ninth);
    }

    [System.Diagnostics.DebuggerHiddenAttribute]
    public override string ToString() {
        string format = StringTable.Get(-188963028);
        object[] values = new object[9];
        object[] slots0 = values;
        int index0 = 0;
        T0 value0 = first;
        slots0[index0] = (object)value0 != null ? value0.ToString() : null;
        object[] slots1 = values;
        int index1 = 1;
        T1 value1 = second;
        slots1[index1] = (object)value1 != null ? value1.ToString() : null;
        object[] slots2 = values;
        int index2 = 2;
        T2 value2 = third;
        slots2[index2] = (object)value2 != null ? value2.ToString() : null;
        object[] slots3 = values;
        int index3 = 3;
        T3 value3 = fourth;
        slots3[index3] = (object)value3 != null ? value3.ToString() : null;
        object[] slots4 = values;
        int index4 = 4;
        T4 value4 = fifth;
        slots4[index4] = (object)value4 != null ? value4.ToString() : null;
        object[] slots5 = values;
        int index5 = 5;
        T5 value5 = sixth;
        slots5[index5] = (object)value5 != null ? value5.ToString() : null;
        object[] slots6 = values;
        int index6 = 6;
        T6 value6 = seventh;
        slots6[index6] = (object)value6 != null ? value6.ToString() : null;
        object[] slots7 = values;
        int index7 = 7;
        T7 value7 = eighth;
        slots7[index7] = (object)value7 != null ? value7.ToString() : null;
        object[] slots8 = values;
        int index8 = 8;
        T8 value8 = ninth;
        slots8[index8] = (object)value8 != null ? value8.ToString() : null;
        return string.Format((System.IFormatProvider)null, format, values);
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
[System.Diagnostics.DebuggerNonUserCodeAttribute]
internal sealed class ResourceStrings {

    private static System.Resources.ResourceManager resourceManager;

    private static System.Globalization.CultureInfo resourceCulture;

    internal ResourceStrings() {
    }

    internal static System.Resources.ResourceManager GetResourceManager() {
        bool isMissing = resourceManager == null;
        System.Resources.ResourceManager created;
        if (isMissing) {
            created = new System.Resources.ResourceManager(StringTable.Get(-188903828), typeof(ResourceStrings).Assembly);
            resourceManager = created;
        }
        System.Resources.ResourceManager result = resourceManager;
        return result;
    }

    internal static System.Globalization.CultureInfo GetResourceCulture() {
        System.Globalization.CultureInfo culture = resourceCulture;
        return culture;
    }

    internal static void SetResourceCulture(System.Globalization.CultureInfo culture) {
        resourceCulture = culture;
    }

    internal static System.Drawing.Bitmap GetBitmapFirst() {
        object resource = GetResourceManager().GetObject(StringTable.Get(-188903849), resourceCulture);
        System.Drawing.Bitmap bitmap = (System.Drawing.Bitmap)resource;
        return bitmap;
    }

    internal static string GetStringFirst() {
        string text = GetResourceManager().GetString(StringTable.Get(-189004082), resourceCulture);
        return text;
    }

    internal static string GetStringSecond() {
        string text = GetResourceManager().GetString(StringTable.Get(-188903859), resourceCulture);
        return text;
    }

    internal static string GetStringThird() {
        string text = GetResourceManager().GetString(StringTable.Get(-188904006), resourceCulture);
        return text;
    }

    internal static System.Drawing.Bitmap GetBitmapSecond() {
        object resource = GetResourceManager().GetObject(StringTable.Get(-188904026), resourceCulture);
        System.Drawing.Bitmap bitmap = (System.Drawing.Bitmap)resource;
        return bitmap;
    }

    internal static System.Drawing.Bitmap GetBitmapThird() {
        object resource = GetResourceManager().GetObject(StringTable.Get(-188904063), resourceCulture);
        System.Drawing.Bitmap bitmap = (System.Drawing.Bitmap)resource;
        return bitmap;
    }

    internal static System.Drawing.Bitmap GetBitmapFourth() {
        object resource = GetResourceManager().GetObject(StringTable.Get(-188903941), resourceCulture);
        System.Drawing.Bitmap bitmap = (System.Drawing.Bitmap)resource;
        return bitmap;
    }

    internal static System.Drawing.Bitmap GetBitmapFifth() {
        object resource = GetResourceManager().GetObject(StringTable.Get(-188903979), resourceCulture);
        System.Drawing.Bitmap bitmap = (System.Drawing.Bitmap)resource;
        return bitmap;
    }
}

internal static class AclExtensions {

    public static void SortAces(this System.Security.AccessControl.RawAcl acl) {
        AclExtensions.AclRebuilder rebuilder = new AclExtensions.AclRebuilder();
        rebuilder.targetAcl = acl;
        if (rebuilder.targetAcl == null) {
            throw new System.ArgumentNullException(StringTable.Get(-188840122));
        }
        System.Collections.Generic.List<System.Security.AccessControl.GenericAce> aces = new System.Collections.Generic.List<System.Security.AccessControl.GenericAce>(System.Linq.Enumerable.Cast<System.Security.AccessControl.GenericAce>((System.Collections.IEnumerable)rebuilder.targetAcl));
        aces.Sort(AclExtensions.AceTypeComparer.cachedComparison ?? (AclExtensions.AceTypeComparer.cachedComparison = new System.Comparison<System.Security.AccessControl.GenericAce>(AclExtensions.AceTypeComparer.Instance.Compare)));
        while (rebuilder.targetAcl.Count > 0) {
            rebuilder.targetAcl.RemoveAce(0);
        }
        rebuilder.insertIndex = 0;
        aces.ForEach(new System.Action<System.Security.AccessControl.GenericAce>(rebuilder.AppendAce));
    }

    public static void CanonicalizeAccessRules(this System.Security.AccessControl.ObjectSecurity security) {
        if (security == null) {
            throw new System.ArgumentNullException(StringTable.Get(-188840271));
        }
        if (security.AreAccessRulesCanonical) {
            return;
        }
        System.Security.AccessControl.RawSecurityDescriptor descriptor = new System.Security.AccessControl.RawSecurityDescriptor(security.GetSecurityDescriptorBinaryForm(), 0);
        SortAces(descriptor.DiscretionaryAcl);
        security.SetSecurityDescriptorBinaryForm(ToBinaryForm(descriptor));
    }

    public static byte[] ToBinaryForm(this System.Security.AccessControl.GenericSecurityDescriptor descriptor) {
        if (descriptor == null) {
            throw new System.ArgumentNullException(StringTable.Get(-188840260));
        }
        byte[] binaryForm = new byte[descriptor.BinaryLength];
        descriptor.GetBinaryForm(binaryForm, 0);
        return binaryForm;
    }

    private static byte GetAcePriority(System.Security.AccessControl.GenericAce ace) {
        if ((ace.AceFlags & System.Security.AccessControl.AceFlags.Inherited) != 0) {
            return 5;
        }
        switch (ace.AceType) {
        case System.Security.AccessControl.AceType.AccessDenied:
        case System.Security.AccessControl.AceType.SystemAudit:
        case System.Security.AccessControl.AceType.SystemAlarm:
        case System.Security.AccessControl.AceType.AccessDeniedCallback:
        case System.Security.AccessControl.AceType.SystemAuditCallback:
        case System.Security.AccessControl.AceType.SystemAlarmCallback:
            return 0;
        case System.Security.AccessControl.AceType.AccessDeniedObject:
        case System.Security.AccessControl.AceType.SystemAuditObject:
        case System.Security.AccessControl.AceType.SystemAlarmObject:
        case System.Security.AccessControl.AceType.AccessDeniedCallbackObject:
        case System.Security.AccessControl.AceType.SystemAuditCallbackObject:
        case System.Security.AccessControl.AceType.SystemAlarmCallbackObject:
            return 1;
        case System.Security.AccessControl.AceType.AccessAllowed:
        case System.Security.AccessControl.AceType.AccessAllowedCallback:
            return 2;
        case System.Security.AccessControl.AceType.AccessAllowedObject:
        case System.Security.AccessControl.AceType.AccessAllowedCallbackObject:
            return 3;
        default:
            return 4;
        }
    }

    [System.Serializable]
    private sealed class AceTypeComparer {

        public static System.Comparison<System.Security.AccessControl.GenericAce> cachedComparison;

        public static readonly AclExtensions.AceTypeComparer Instance = new AclExtensions.AceTypeComparer();

        public AceTypeComparer() :
            base() {
        }

        internal int Compare(System.Security.AccessControl.GenericAce x, System.Security.AccessControl.GenericAce y) {
            return System.Collections.Generic.Comparer<byte>.Default.Compare(AclExtensions.GetAcePriority(x), AclExtensions.GetAcePriority(y));
        }
    }

    private sealed class AclRebuilder {

        public System.Security.AccessControl.RawAcl targetAcl;

        public int insertIndex;

        public AclRebuilder() :
            base() {
        }

        internal void AppendAce(System.Security.AccessControl.GenericAce ace) {
            System.Security.AccessControl.RawAcl acl = targetAcl;
            int index = insertIndex;
            insertIndex = index + 1;
            acl.InsertAce(index, ace);
        }
    }
}

[MessageName("SSH_MSG_SERVICE_REQUEST", (byte)5)]
internal sealed class ServiceRequestMessage : MessageBase {
    private readonly byte[] serviceName;

    public ServiceRequestMessage(ScriptContext service) {
        serviceName = ArgumentValidator.ToBytes(service);
    }

    public ScriptContext DecodePayload() {
        return ArgumentValidator.FromBytes(serviceName);
    }

    [System.Runtime.CompilerServices.SpecialName]
    protected override int GetBufferLength() {
        return base.GetBufferLength() + 4 + serviceName.Length;
    }

    protected override void ReadFrom() {
        throw new System.InvalidOperationException(StringTable.Get(-188908544));
    }

    protected override void WriteTo() {
        WriteBinaryString(serviceName);
    }

    internal override void Process(ITaskRegistry handler) {
        handler.OnServiceRequest(this);
    }
}

internal sealed class BigIntegerPair {
    public readonly Renci.SshNet.Security.Org.BouncyCastle.Math.BigInteger First;

    public readonly Renci.SshNet.Security.Org.BouncyCastle.Math.BigInteger Second;

    public BigIntegerPair(Renci.SshNet.Security.Org.BouncyCastle.Math.BigInteger first, Renci.SshNet.Security.Org.BouncyCastle.Math.BigInteger second) {
        First = first;
        Second = second;
    }
}

internal abstract class Flagged {
    private readonly bool flag;

    protected Flagged(bool flag) {
        this.flag = flag;
    }

    public bool GetFlag() {
        return flag;
    }

    public override bool Equals(object obj) {
        Flagged other = obj as Flagged;
        if (other == null) {
            return false;
        }
        return FlagEquals(other);
    }

    protected bool FlagEquals(Flagged other) {
        return flag == other.flag;
    }

    public override int GetHashCode() {
        return flag.GetHashCode();
    }
}
