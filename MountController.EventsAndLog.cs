/*
 * Drives a serial-attached instrument: it opens and resets the port, sends single-letter-prefixed
 * commands built from stored sweep, mode and power settings, and polls the device's replies until
 * it reports ready or a calibration finishes. Most setters only store values, and the later
 * ConfigureSweep, ConfigureTimedSweep or Send* calls read those fields to build the outgoing
 * command, so settings must be made before the apply call. Status, mode, tracking, slew, guide,
 * log and progress events are kept in delegate fields updated without locks. A text step log and a
 * timing estimate feed the interface's labels and remaining-time display. Serial access is
 * serialised by locking serialPort, and acquisition buffers by locking resultQueue and eventLog.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.Globalization;
using System.Threading;

internal sealed partial class MountController : IDisposable
{
	// Events
    public void AddStatusChanged(EventHandler handler)
    {
        // Lock-free subscribe: read the current list, build a combined one, and publish it only if
        // no other thread changed the field meanwhile. If CompareExchange returns a different
        // list, retry from that one so no concurrent subscription is lost.
        EventHandler current = SampleHandler;
        EventHandler previous;
        do
        {
            previous = current;
            EventHandler value = (EventHandler)Delegate.Combine(previous, handler);
            current = Interlocked.CompareExchange<EventHandler>(ref SampleHandler, value, previous);
        }
        while ((current != previous));
    }

	/// <summary>
	/// Mirror of the subscribe loop, using Delegate.Remove. Removing a handler that was never added
	/// leaves the list unchanged, so the loop ends after one pass.
	/// </summary>
	public void RemoveStatusChanged(EventHandler handler)
    {
        EventHandler current = SampleHandler;
        EventHandler previous;
        do
        {
            previous = current;
            EventHandler value = (EventHandler)Delegate.Remove(previous, handler);
            current = Interlocked.CompareExchange<EventHandler>(ref SampleHandler, value, previous);
        }
        while ((current != previous));
    }

    /// <summary>
    /// Invokes the status subscribers synchronously on the caller's thread. Nothing is raised when
    /// the list is empty.
    /// </summary>
    protected void OnStatusChanged(EventArgs e)
    {
        EventHandler handler = SampleHandler;
        if (handler != null)
        {
            handler(this, e);
        }
    }

    /// <summary>
    /// Same compare-and-swap retry loop as the status event, here on FrameHandler.
    /// </summary>
    public void AddModeChanged(EventHandler handler)
    {
        EventHandler current = FrameHandler;
        EventHandler previous;
        do
        {
            previous = current;
            EventHandler value = (EventHandler)Delegate.Combine(previous, handler);
            current = Interlocked.CompareExchange<EventHandler>(ref FrameHandler, value, previous);
        }
        while ((current != previous));
    }

	/// <summary>
	/// Retries until the removal is published without a concurrent change slipping in.
	/// </summary>
	public void RemoveModeChanged(EventHandler handler)
    {
        EventHandler current = FrameHandler;
        EventHandler previous;
        do
        {
            previous = current;
            EventHandler value = (EventHandler)Delegate.Remove(previous, handler);
            current = Interlocked.CompareExchange<EventHandler>(ref FrameHandler, value, previous);
        }
        while ((current != previous));
    }

    /// <summary>
    /// Raised synchronously. A handler that throws passes the exception to the caller of this
    /// method.
    /// </summary>
    protected void OnModeChanged(EventArgs e)
    {
        EventHandler handler = FrameHandler;
        if (handler != null)
        {
            handler(this, e);
        }
    }

    /// <summary>
    /// Compare-and-swap subscribe on PairingHandler, retried while other threads race on the field.
    /// </summary>
    public void AddTrackingChanged(EventHandler handler)
    {
        EventHandler current = PairingHandler;
        EventHandler previous;
        do
        {
            previous = current;
            EventHandler value = (EventHandler)Delegate.Combine(previous, handler);
            current = Interlocked.CompareExchange<EventHandler>(ref PairingHandler, value, previous);
        }
        while ((current != previous));
    }

	/// <summary>
	/// Compare-and-swap unsubscribe on PairingHandler.
	/// </summary>
	public void RemoveTrackingChanged(EventHandler handler)
    {
        EventHandler current = PairingHandler;
        EventHandler previous;
        do
        {
            previous = current;
            EventHandler value = (EventHandler)Delegate.Remove(previous, handler);
            current = Interlocked.CompareExchange<EventHandler>(ref PairingHandler, value, previous);
        }
        while ((current != previous));
    }

    /// <summary>
    /// Calls the tracking subscribers only when at least one is registered.
    /// </summary>
    protected void OnTrackingChanged(EventArgs e)
    {
        EventHandler handler = PairingHandler;
        if (handler != null)
        {
            handler(this, e);
        }
    }

    /// <summary>
    /// Compare-and-swap subscribe on LinkHandler.
    /// </summary>
    public void AddSlewCompleted(EventHandler handler)
    {
        EventHandler current = LinkHandler;
        EventHandler previous;
        do
        {
            previous = current;
            EventHandler value = (EventHandler)Delegate.Combine(previous, handler);
            current = Interlocked.CompareExchange<EventHandler>(ref LinkHandler, value, previous);
        }
        while ((current != previous));
    }

	/// <summary>
	/// Compare-and-swap unsubscribe on LinkHandler.
	/// </summary>
	public void RemoveSlewCompleted(EventHandler handler)
    {
        EventHandler current = LinkHandler;
        EventHandler previous;
        do
        {
            previous = current;
            EventHandler value = (EventHandler)Delegate.Remove(previous, handler);
            current = Interlocked.CompareExchange<EventHandler>(ref LinkHandler, value, previous);
        }
        while ((current != previous));
    }

	/// <summary>
	/// Private, so only this class raises the slew event.
	/// </summary>
	private void OnSlewCompleted(EventArgs e)
    {
        EventHandler handler = LinkHandler;
        if (handler != null)
        {
            handler(this, e);
        }
    }

    /// <summary>
    /// Compare-and-swap subscribe on PowerHandler.
    /// </summary>
    public void AddGuideStarted(EventHandler handler)
    {
        EventHandler current = PowerHandler;
        EventHandler previous;
        do
        {
            previous = current;
            EventHandler value = (EventHandler)Delegate.Combine(previous, handler);
            current = Interlocked.CompareExchange<EventHandler>(ref PowerHandler, value, previous);
        }
        while ((current != previous));
    }

	/// <summary>
	/// Compare-and-swap unsubscribe on PowerHandler.
	/// </summary>
	public void RemoveGuideStarted(EventHandler handler)
    {
        EventHandler current = PowerHandler;
        EventHandler previous;
        do
        {
            previous = current;
            EventHandler value = (EventHandler)Delegate.Remove(previous, handler);
            current = Interlocked.CompareExchange<EventHandler>(ref PowerHandler, value, previous);
        }
        while ((current != previous));
    }

	/// <summary>
	/// Private raiser for PowerHandler subscribers.
	/// </summary>
	private void OnGuideStarted(EventArgs e)
    {
        EventHandler handler = PowerHandler;
        if (handler != null)
        {
            handler(this, e);
        }
    }

    /// <summary>
    /// Compare-and-swap subscribe on ErrorRaisedHandler, the event that carries log text.
    /// </summary>
    public void AddMessageLogged(EventHandler handler)
    {
        EventHandler current = ErrorRaisedHandler;
        EventHandler previous;
        do
        {
            previous = current;
            EventHandler value = (EventHandler)Delegate.Combine(previous, handler);
            current = Interlocked.CompareExchange<EventHandler>(ref ErrorRaisedHandler, value, previous);
        }
        while ((current != previous));
    }

	/// <summary>
	/// Compare-and-swap unsubscribe on ErrorRaisedHandler.
	/// </summary>
	public void RemoveMessageLogged(EventHandler handler)
    {
        EventHandler current = ErrorRaisedHandler;
        EventHandler previous;
        do
        {
            previous = current;
            EventHandler value = (EventHandler)Delegate.Remove(previous, handler);
            current = Interlocked.CompareExchange<EventHandler>(ref ErrorRaisedHandler, value, previous);
        }
        while ((current != previous));
    }

	/// <summary>
	/// Subscribers receive a TextEventArgs, so handlers can cast the EventArgs to read the message.
	/// </summary>
	private void RaiseMessageLogged(TextEventArgs e)
    {
        EventHandler handler = ErrorRaisedHandler;
        if (handler != null)
        {
            handler(this, e);
        }
    }

	/// <summary>
	/// Single-argument form: wraps the message and raises the log event. Elsewhere a two-argument
	/// Log overload is also called.
	/// </summary>
	private void Log(string message)
    {
        this.RaiseMessageLogged(new TextEventArgs(message));
    }

    /// <summary>
    /// Compare-and-swap subscribe on WarningHandler, the progress event.
    /// </summary>
    public void AddProgressChanged(EventHandler handler)
    {
        EventHandler current = WarningHandler;
        EventHandler previous;
        do
        {
            previous = current;
            EventHandler value = (EventHandler)Delegate.Combine(previous, handler);
            current = Interlocked.CompareExchange<EventHandler>(ref WarningHandler, value, previous);
        }
        while ((current != previous));
    }

	/// <summary>
	/// Compare-and-swap unsubscribe on WarningHandler.
	/// </summary>
	public void RemoveProgressChanged(EventHandler handler)
    {
        EventHandler current = WarningHandler;
        EventHandler previous;
        do
        {
            previous = current;
            EventHandler value = (EventHandler)Delegate.Remove(previous, handler);
            current = Interlocked.CompareExchange<EventHandler>(ref WarningHandler, value, previous);
        }
        while ((current != previous));
    }

    /// <summary>
    /// Raised synchronously with whatever EventArgs the caller passes.
    /// </summary>
    private void OnProgressChanged(EventArgs e)
    {
        EventHandler handler = WarningHandler;
        if (handler != null)
        {
            handler(this, e);
        }
    }

	// Methods
	public string TakeLogText()
    {
        // Hands the accumulated step log to the caller and empties it, so each entry is returned
        // only once.
        string text = this.labelText;
        this.labelText = string.Empty;
        return text;
    }

	public void SetLoggingEnabled(bool enabled)
    {
        // Gates AppendLog and LogFullSweeps. LogCurrentState ignores this flag.
        this.isLogging = enabled;
    }

	public void AppendLog(Command command, string detail)
    {
        // Each entry is one line: a fixed marker, the command name, a separator, then the detail
        // text. Nothing is recorded while logging is off.
        if (this.isLogging)
        {
            this.labelText = string.Concat(new string[]
            {
                this.labelText,
                ObfuscatedStringCache.GetString(667400073),
                command.ToString(),
                ObfuscatedStringCache.GetString(667408865),
                detail,
                Environment.NewLine
            });
        }
    }

	private void LogCurrentState()
    {
        // Appends a state line from GetModelDisplayName() and the firmware version, whether or not logging is
        // enabled.
        this.labelText = string.Concat(new string[]
        {
            this.labelText,
            ObfuscatedStringCache.GetString(667346918),
            this.GetModelDisplayName(),
            ObfuscatedStringCache.GetString(667408865),
            this.firmwareVersion,
            Environment.NewLine
        });
    }

	private void LogFullSweeps()
    {
        if (this.isLogging)
        {
            // The nhs(false) call on the result queue happens only when logging is on, together
            // with the SWEEPS_FULL entry.
            this.resultQueue.SetEnabled(false);
            this.labelText = this.labelText + ObfuscatedStringCache.GetString(667400073) + Command.SWEEPS_FULL.ToString() + Environment.NewLine;
        }
    }

	public bool IsLocked()
    {
        // Lock state lives in commandPort. This class keeps no copy of it.
        return this.commandPort.GetFrozen();
    }

	public void SetLocked(bool locked)
    {
        this.commandPort.SetFrozen(locked);
    }

	public void BeginAcquisition(bool queue)
    {
        try
        {
            // The result queue is locked first and the event log second, inside it. Any other code
            // that takes both locks must use the same order, or the two threads can deadlock.
            Monitor.Enter(this.resultQueue);
            // Both buffers are reset for the address one above deviceAddress. The addition is cast
            // back to ushort, so an address of 65535 wraps to 0.
            this.resultQueue.ConfigureCapacity((ushort)(this.deviceAddress + 1));
            this.resultQueue.ResetStore();
            try
            {
                Monitor.Enter(this.eventLog);
                this.eventLog.SetCount(0);
                this.eventLog.ClearSamples((ushort)(this.deviceAddress + 1));
                // isQueued is only ever set here, never cleared. Passing false leaves any earlier
                // queued state in place.
                if (queue)
                {
                    this.isQueued = true;
                }
            }
            finally
            {
                Monitor.Exit(this.eventLog);
            }
        }
        catch (Exception ex)
        {
            // Any failure while resetting the buffers is logged and not rethrown. The finally
            // block still releases the queue lock.
            this.Log(ObfuscatedStringCache.GetString(667407858) + ex.ToString(), true);
        }
        finally
        {
            Monitor.Exit(this.resultQueue);
        }
    }

	public void FlushPendingWrites()
    {
        // Each trace gets njd() only when it exists and ogy() reports a positive count. Null or
        // empty traces are skipped.
        if (this.primaryTrace != null && this.primaryTrace.GetCount() > 0)
        {
            this.primaryTrace.ResetStore();
        }
        if (this.currentQueue != null && this.currentQueue.GetCount() > 0)
        {
            this.currentQueue.ResetStore();
        }
    }

	private void UpdateRateEstimate(uint rate, DateTime time)
    {
        // Builds the display texts first: a formatted timestamp, the rate with a unit suffix, and
        // their combination in deviceName.
        this.serialNumberText = time.ToString(ObfuscatedStringCache.GetString(667386661));
        this.altSerialNumber = rate.ToString() + ObfuscatedStringCache.GetString(667343958);
        this.deviceName = this.serialNumberText + ObfuscatedStringCache.GetString(667409047) + this.altSerialNumber;
        // The gap since the previous call is the measured time for one interval. baseTime is
        // updated at the end, so each call measures from the one before it.
        TimeSpan elapsed = time - this.baseTime;
        if (elapsed.TotalSeconds < 600.0)
        {
            this.retryCount++;
            this.warmupTime += elapsed;
            // The average is refreshed after 10 short intervals, or after the first one when no
            // estimate exists yet. Example: ten intervals summing to 25 s give 2.5 s per interval.
            if (this.retryCount >= 10 || (this.retryCount >= 1 && this.batteryLevel <= 0.0))
            {
                this.batteryLevel = this.warmupTime.TotalSeconds / this.retryCount;
                this.retryCount = 0;
                this.warmupTime = TimeSpan.Zero;
            }
            if (this.batteryLevel > 0.0)
            {
                this.deviceName = this.deviceName + ObfuscatedStringCache.GetString(667346922) + this.batteryLevel.ToString(ObfuscatedStringCache.GetString(667386186)) + ObfuscatedStringCache.GetString(667346948);
                // For intervals under one second, the text also shows milliseconds and a
                // per-second rate. Example: 0.25 s shows 250 and 1 / 0.25 = 4.
                if (this.batteryLevel < 1.0)
                {
                    this.altSerialNumber = ObfuscatedStringCache.GetString(667343960) + (this.batteryLevel * 1000.0).ToString(ObfuscatedStringCache.GetString(667398272)) + ObfuscatedStringCache.GetString(667343971) + this.altSerialNumber;
                    this.deviceName = this.deviceName + ObfuscatedStringCache.GetString(667346959) + (1.0 / this.batteryLevel).ToString(ObfuscatedStringCache.GetString(667386186));
                }
                else
                {
                    this.altSerialNumber = ObfuscatedStringCache.GetString(667343960) + this.batteryLevel.ToString(ObfuscatedStringCache.GetString(667386186)) + ObfuscatedStringCache.GetString(667343990) + this.altSerialNumber;
                }
            }
        }
        else
        {
            // A gap of 600 s or more is treated as a break in the run: the averaging restarts and
            // the estimate is cleared.
            this.retryCount = 0;
            this.warmupTime = TimeSpan.Zero;
            this.batteryLevel = 0.0;
        }
        this.baseTime = time;
    }

	public string GetTimeRemaining()
    {
        string result = string.Empty;
        // While a capture is active no estimate is shown, and the empty string is returned.
        if (this.isCaptureActive)
        {
            result = string.Empty;
        }
        else
        {
            int total = 0;
            int remaining = 0;
            try
            {
                // Both counts are read under the queue lock, so total and remaining come from the
                // same moment.
                Monitor.Enter(this.resultQueue);
                if (this.resultQueue.GetCount() > 0 && this.batteryLevel > 0.0)
                {
                    total = this.resultQueue.GetCapacity();
                    remaining = this.resultQueue.GetCount();
                }
            }
            finally
            {
                Monitor.Exit(this.resultQueue);
            }
            if (remaining > 0 && this.batteryLevel > 0.0)
            {
                // Times are per-interval seconds multiplied by counts, rounded up to whole
                // minutes. Example: 2.5 s each, total 100, remaining 40 gives ceil(100 / 60) = 2
                // and ceil(250 / 60) = 5. The remaining time is capped at the full time.
                double fullSeconds = Math.Ceiling(this.batteryLevel * total);
                result = Math.Ceiling(Math.Min(Math.Ceiling(this.batteryLevel * remaining), fullSeconds) / 60.0).ToString() + ObfuscatedStringCache.GetString(667409820) + Math.Ceiling(fullSeconds / 60.0).ToString() + ObfuscatedStringCache.GetString(667346988);
            }
        }
        return result;
    }

	public string GetDescription()
    {
        // Without a firmware version, or while disconnected, a fixed placeholder text is returned
        // instead of the stored label.
        if (string.IsNullOrEmpty(this.firmwareVersion) || !this.isConnected)
        {
            return ObfuscatedStringCache.GetString(667391009);
        }
        return this.logLabel;
    }

	public void SetDescription(string description)
    {
        this.logLabel = description;
    }

	public bool IsValidSerial()
    {
        // Requires exactly 16 characters beginning with a fixed prefix. No other characters are
        // checked.
        return this.altSerialCache.Length == 16 && this.altSerialCache.StartsWith(ObfuscatedStringCache.GetString(667346999));
    }

	public void WriteBytes(byte[] data, ushort count)
    {
        // Writes the first count bytes of data. count must not exceed data.Length, or
        // SerialPort.Write throws.
        this.serialPort.Write(data, 0, (int)count);
    }

	public void DiscardInput()
    {
        // Drops whatever is already buffered. Bytes that arrive afterwards are kept.
        if (this.serialPort.BytesToRead > 0)
        {
            this.serialPort.ReadExisting();
        }
    }

	public bool IsPortOpen()
    {
        return this.serialPort.IsOpen;
    }

	public int ReadResponse(int timeout)
    {
        // Status 2 is returned only when an exception ends the first pass. Otherwise each pass
        // sets 0 for a reply starting with the expected prefix, or 1 for anything else.
        int status = 2;
        string text = string.Empty;
        try
        {
            Monitor.Enter(this.serialPort);
            // The timeout in ms is spent in 100 ms sleeps. Example: 1000 gives 10 polls, and
            // anything under 100 gives no waiting at all.
            int remaining = timeout / 100;
            do
            {
                // Waits until more than 4 bytes are buffered or the budget runs out. The budget
                // shrinks only here, so a steady stream of non-matching lines keeps the outer loop
                // reading.
                while (this.serialPort.BytesToRead <= 4 && remaining > 0)
                {
                    Thread.Sleep(100);
                    remaining--;
                }
                if (this.serialPort.BytesToRead > 0)
                {
                    // ReadLine blocks until a newline or the port's read timeout. text keeps its
                    // previous value when nothing is buffered, so that line is checked again on
                    // the next pass.
                    text = this.serialPort.ReadLine();
                }
                if (text.StartsWith(ObfuscatedStringCache.GetString(667347000)))
                {
                    this.Log(ObfuscatedStringCache.GetString(667347011), false);
                    status = 0;
                }
                else
                {
                    this.Log(Environment.NewLine + ObfuscatedStringCache.GetString(667347031) + text, true);
                    status = 1;
                }
            }
            while (status != 0 && remaining > 0);
        }
        catch (Exception ex)
        {
            this.Log(ObfuscatedStringCache.GetString(667347047) + ex.ToString(), true);
            // Any read failure marks the link as disconnected, so later sends return early.
            this.isConnected = false;
        }
        finally
        {
            Monitor.Exit(this.serialPort);
        }
        return status;
    }

	public bool IsParked()
    {
        return this.extendedPayload;
    }

	public ushort GetStepSize2()
    {
        return this.shortLimit;
    }

	public void SetStepSize(ushort value)
    {
        this.shortLimit = value;
    }

	public uint GetMaxPosition()
    {
        // Last reachable position: (count - 1) * step. Example: 101 steps of 10 give 1000. A count
        // of 0 wraps around in uint arithmetic.
        return (this.longLimit - 1u) * this.shortLimit;
    }

	public ushort GetAxisSteps()
    {
        return this.longLimit;
    }

	public void SetAxisSteps(ushort value)
    {
        this.longLimit = value;
    }

	public ushort GetBaseSteps()
    {
        return this.shortTimeout;
    }

	public void SetBaseSteps(ushort value)
    {
        this.shortTimeout = value;
    }

	public uint GetBaseMaxPosition()
    {
        // Same formula on the base pair: (longTimeout - 1) * shortTimeout.
        return (this.longTimeout - 1u) * this.shortTimeout;
    }

	public ushort GetBaseCount()
    {
        return this.longTimeout;
    }

	public void SetBaseCount(ushort value)
    {
        this.longTimeout = value;
    }

	public bool IsTracking()
    {
        return this.isOpened;
    }

	public void SetTracking(bool value)
    {
        this.isOpened = value;
    }

	public TraceData.MotionMode GetMotionMode()
    {
        return this.sensorInfo;
    }

	public void SetMotionMode(TraceData.MotionMode mode)
    {
        this.sensorInfo = mode;
    }

	public double GetPrimaryAngle()
    {
        return this.referenceDbm;
    }

	public double GetTargetAngle()
    {
        return this.powerReading;
    }

	public void SetTargetAngle(double value)
    {
        this.powerReading = value;
    }

	public bool IsReversed()
    {
        return this.isAdjusted;
    }

	public void SetReversed(bool value)
    {
        this.isAdjusted = value;
    }

	public short GetSpeedIndex()
    {
        return this.offsetDb;
    }

	public void SetSpeedIndex(short value)
    {
        this.offsetDb = value;
    }

	public uint GetZeroOffset()
    {
        // Always 0.
        return 0U;
    }

	public double GetMinAngle()
    {
        return this.floorDb;
    }

	public double GetAltitudeCutoff()
    {
        return this.attenuation2;
    }

	public double GetAzimuthOffset()
    {
        return this.decimation;
    }

	public double GetAzimuthWithOffset()
    {
        // Adds the GetInputOffset() correction to the value that ApplyTableRow chose from the table.
        return this.decimation + this.GetInputOffset();
    }

	public double GetAltitudeWithOffset()
    {
        // Altitude counterpart, also corrected by GetInputOffset().
        return this.attenuation2 + this.GetInputOffset();
    }

	public void ApplyTableRow()
    {
        // The target is scaled by 1000 to match column 0 of the table. Example: 2.5 becomes 2500,
        // which selects the first row whose key is above 2500.
        double limit = this.powerReading * 1000.0;
        // A missing or empty table, or a target at or above every key, leaves both stored values
        // unchanged.
        if (this.levelCalibrationTable != null && this.levelCalibrationTable.Length > 0)
        {
            for (int i = 0; i < this.levelCalibrationTable.GetLength(0); i++)
            {
                if (limit < this.levelCalibrationTable[i, 0])
                {
                    this.decimation = this.levelCalibrationTable[i, 1];
                    this.attenuation2 = this.levelCalibrationTable[i, 2];
                    return;
                }
            }
        }
    }

	public int LookupMappedValue(double value)
    {
        // The default of -60 is returned when the value lies outside the key column's range.
        int result = -60;
        int rows = this.levelCalibrationTable.GetLength(0);
        // Row 0 and the last row bound the range, so the table must have at least one row and be
        // sorted ascending by column 0.
        if (value >= this.levelCalibrationTable[0, 0] && value <= this.levelCalibrationTable[rows - 1, 0])
        {
            for (int i = 0; i < rows; i++)
            {
                // Takes column 2 of the first row whose key is strictly greater than the value. A
                // value equal to the last key finds no such row and keeps -60.
                if (value < this.levelCalibrationTable[i, 0])
                {
                    result = this.levelCalibrationTable[i, 2];
                    break;
                }
            }
        }
        return result;
    }

	public void ResetCommandBuffer()
    {
        this.leftChannel.ResetState();
    }

	public void MoveToPosition(TraceData.MotionMode mode, double angle, ushort steps, short speed, ushort stepSize, bool reversed)
    {
        // Sends the sweep with the given values, then pauses 100 ms before returning to the
        // caller.
        this.ConfigureSweep(mode, angle, steps, speed, stepSize, reversed);
        Thread.Sleep(100);
    }

	public void MoveAxis(TraceData.MotionMode mode, ushort channel, bool setChannel)
    {
        // The mode is stored before the sweep is sent. All other sweep parameters come from the
        // stored fields, so set them beforehand.
        this.sensorInfo = mode;
        if (setChannel)
        {
            // The channel is changed only when setChannel is true. Otherwise the device keeps its
            // current channel.
            this.SetChannel(channel);
        }
        this.ConfigureSweep(mode, this.powerReading, this.longLimit, this.offsetDb, this.shortLimit, this.isAdjusted);
        Thread.Sleep(100);
    }

	public void SlewToAngle(double angle)
    {
        // Only the angle differs from the stored settings, and the stored target angle itself is
        // not updated. Waits 500 ms afterwards.
        this.ConfigureSweep(this.sensorInfo, angle, this.longLimit, this.offsetDb, this.shortLimit, this.isAdjusted);
        Thread.Sleep(500);
    }

	public TraceData.DirectionMode GetDirectionMode()
    {
        return this.sweepConfig;
    }

	public void SetDirectionMode(TraceData.DirectionMode mode)
    {
        this.sweepConfig = mode;
    }

	public double GetStepRate()
    {
        return this.startFrequency2;
    }

	public void SetStepRate(double value)
    {
        this.startFrequency2 = value;
    }

	public double GetFrequency()
    {
        return this.stopFrequency;
    }

	public void SetFrequency(double value)
    {
        this.stopFrequency = value;
    }

	public CalibrationMode GetCalibrationMode()
    {
        return this.powerLevel;
    }

	public void SetCalibrationMode(CalibrationMode mode)
    {
        // The mode is used as an index into frequencyTable and lookupCodes, so its numeric value
        // must be within both arrays. The frequency entry is divided by 1000.
        this.powerLevel = mode;
        this.stopFrequency = this.frequencyTable[(int)this.powerLevel] / 1000.0;
        this.maxCode = this.lookupCodes[(int)this.powerLevel];
    }

	public short GetTrackingOffset()
    {
        return this.shortOffset;
    }

	public void SetTrackingOffset(short value)
    {
        this.shortOffset = value;
    }

	public double GetOffsetDegrees()
    {
        return this.limitDbm;
    }

	public double GetMinimumAltitude()
    {
        // Fixed 35 plus the GetInputOffset() correction.
        return 35.0 + this.GetInputOffset();
    }

	public double GetMaximumAltitude()
    {
        // Fixed -120 plus the GetInputOffset() correction.
        return -120.0 + this.GetInputOffset();
    }

	public ushort GetCalibrationRate()
    {
        return this.maxCode;
    }

	public bool IsHomeSet()
    {
        return this.isDetected;
    }

	public void SetHomeSet(bool value)
    {
        this.isDetected = value;
    }

	public uint GetReservedCount()
    {
        // Always 0.
        return 0U;
    }

	public bool TryClampBaseSteps()
    {
        bool result = true;
        // Raises the base steps to at least maxCode. Returns false when a change was made and true
        // when the value was already large enough.
        if (this.shortTimeout < this.maxCode)
        {
            this.shortTimeout = this.maxCode;
            result = false;
        }
        return result;
    }

	public void ResetPendingCommands()
    {
        this.rightChannel.ResetState();
    }

	public void ApplyTrackingState()
    {
        // Sends every stored timed-sweep setting as it is now, then waits 500 ms.
        this.ConfigureTimedSweep(this.sweepConfig, this.startFrequency2, this.longTimeout, this.shortOffset, this.shortTimeout, this.isDetected, this.stopFrequency);
        Thread.Sleep(500);
    }

	public void ApplyDirectionMove(TraceData.DirectionMode mode, ushort dwell, bool setDwell)
    {
        // Stores the direction mode, optionally sets the dwell, then sends the timed sweep with
        // the other stored fields.
        this.sweepConfig = mode;
        if (setDwell)
        {
            this.SetDwell(dwell);
        }
        this.ConfigureTimedSweep(mode, this.startFrequency2, this.longTimeout, this.shortOffset, this.shortTimeout, this.isDetected, this.stopFrequency);
        Thread.Sleep(500);
    }

	public void ApplyTargetAngle(double angle)
    {
        // Overrides only the start value for this one send. startFrequency2 itself keeps its
        // stored value.
        this.ConfigureTimedSweep(this.sweepConfig, angle, this.longTimeout, this.shortOffset, this.shortTimeout, this.isDetected, this.stopFrequency);
        Thread.Sleep(500);
    }

	public ScanState GetStatusCode()
    {
        return this.scanState;
    }

	public string GetGpsTime()
    {
        return this.gpsTime;
    }

	public string GetGpsLongitude()
    {
        return this.gpsLongitude;
    }

	public string GetGpsLatitude()
    {
        return this.gpsLatitude;
    }

	public ushort GetGpsSatellites()
    {
        // An empty value gives 0. Text that is not a number in the 0 to 65535 range makes
        // Convert.ToUInt16 throw.
        if (string.IsNullOrEmpty(this.gpsSatellites))
        {
            return 0;
        }
        return Convert.ToUInt16(this.gpsSatellites);
    }

	public ushort GetAxisCount()
    {
        return this.pollInterval;
    }

	public void SetAxisCount(ushort value)
    {
        this.pollInterval = value;
    }

	public string GetGpsPosition()
    {
        return this.gpsPosition;
    }

	public string GetGpsFlags()
    {
        return this.gpsFlags;
    }

	public string GetGpsConditionAlert()
    {
        return this.gpsConditionAlert;
    }

	public float GetMeasuredSpeed()
    {
        return this.measuredSpeed;
    }

	public float GetCalculatedSpeed()
    {
        return this.calculatedSpeed;
    }

	private string ParseCoordinates(string latitude, string longitude)
    {
        // Starts from a fixed fallback text, which is returned when either input is invalid or
        // parsing throws.
        string result = ObfuscatedStringCache.GetString(667413025);
        bool valid = true;
        double lat = 0.0;
        double lon = 0.0;
        try
        {
            if (string.IsNullOrWhiteSpace(latitude) || string.IsNullOrWhiteSpace(longitude))
            {
                valid = false;
                this.Log(ObfuscatedStringCache.GetString(667347066), true);
            }
            if (valid)
            {
                // Each input ends in a hemisphere letter, which is cut off here. Only S and W
                // negate the result, and any other letter counts as positive.
                char latHemisphere = char.ToUpper(latitude[latitude.Length - 1]);
                char lonHemisphere = char.ToUpper(longitude[longitude.Length - 1]);
                string latText = latitude.Substring(0, latitude.Length - 1);
                string lonText = longitude.Substring(0, longitude.Length - 1);
                // In ddmm.mmmm form the degrees are every digit before the last two in front of
                // the dot. Example: "4807.038" has the dot at index 4, giving 2 degree digits.
                int latDegreeDigits = latText.IndexOf('.') - 2;
                int lonDegreeDigits = lonText.IndexOf('.') - 2;
                if (latDegreeDigits < 1 || lonDegreeDigits < 1)
                {
                    valid = false;
                    this.Log(ObfuscatedStringCache.GetString(667347116) + latitude + ObfuscatedStringCache.GetString(667408865) + longitude, true);
                }
                if (valid)
                {
                    // Example: "4807.038N" gives 48 + 07.038 / 60 = 48.1173. The invariant culture
                    // keeps "." as the decimal point on any system locale.
                    double latDegrees = Convert.ToDouble(latText.Substring(0, latDegreeDigits), CultureInfo.InvariantCulture);
                    double latMinutes = Convert.ToDouble(latText.Substring(latDegreeDigits), CultureInfo.InvariantCulture);
                    lat = latDegrees + latMinutes / 60.0;
                    if (latHemisphere == 'S')
                    {
                        lat *= -1.0;
                    }
                    if (lat < -90.0 || lat > 90.0)
                    {
                        valid = false;
                        this.Log(ObfuscatedStringCache.GetString(667347150) + lat.ToString(), true);
                    }
                }
                if (valid)
                {
                    // Example: "01131.000E" has the dot at index 5, so 3 degree digits: 11 + 31 /
                    // 60 = 11.516667.
                    double lonDegrees = Convert.ToDouble(lonText.Substring(0, lonDegreeDigits), CultureInfo.InvariantCulture);
                    double lonMinutes = Convert.ToDouble(lonText.Substring(lonDegreeDigits), CultureInfo.InvariantCulture);
                    lon = lonDegrees + lonMinutes / 60.0;
                    if (lonHemisphere == 'W')
                    {
                        lon *= -1.0;
                    }
                    if (lon < -180.0 || lon > 180.0)
                    {
                        valid = false;
                        this.Log(ObfuscatedStringCache.GetString(667347178) + lon.ToString(), true);
                    }
                }
            }
            if (valid)
            {
                // Both coordinates are rounded to 6 decimals and joined with a fixed separator.
                result = Math.Round(lat, 6).ToString(ObfuscatedStringCache.GetString(667347223), CultureInfo.InvariantCulture) + ObfuscatedStringCache.GetString(667403149) + Math.Round(lon, 6).ToString(ObfuscatedStringCache.GetString(667347223), CultureInfo.InvariantCulture);
            }
        }
        catch (Exception ex)
        {
            // Any parse error, such as non-numeric digits, is logged and the fallback text is
            // returned.
            this.Log(ObfuscatedStringCache.GetString(667347224) + ex.ToString(), true);
        }
        return result;
    }

	public bool IsConnected()
    {
        return this.isEnabled2;
    }

	public void ClearSiteInfo()
    {
        this.gpsSatellites = string.Empty;
        this.gpsLatitude = string.Empty;
        this.gpsLongitude = string.Empty;
        this.gpsTime = string.Empty;
        // Latitude is reset to the same fallback text that ParseCoordinates returns on failure,
        // not to an empty string.
        this.gpsPosition = ObfuscatedStringCache.GetString(667413025);
        this.gpsConditionAlert = string.Empty;
        this.gpsFlags = string.Empty;
        // Pressure is reset to -1 and temperature to 0.
        this.measuredSpeed = -1f;
        this.calculatedSpeed = 0f;
    }

	private static int WriteIoControl(SafeFileHandle handle, ushort code, ushort value)
    {
        return MountController.WriteLatch(handle, code, value);
    }

	private static int WriteIoControlBuffer(SafeFileHandle handle, ushort[] values)
    {
        return MountController.ReadLatch(handle, values);
    }

	public bool Connect(string portName)
    {
        bool flag = true;
        // Logs the port and the isEnabledFlag setting before any attempt to open the port.
        this.Log(ObfuscatedStringCache.GetString(667346340) + portName + ObfuscatedStringCache.GetString(667408873) + this.isEnabledFlag.ToString() + ObfuscatedStringCache.GetString(667346362), true);
        if (this.isEnabledFlag)
        {
            // With isEnabledFlag set, the control lines are first set through PulseLine. If that
            // fails to open the port, the connection is not attempted.
            flag = MountController.PulseLine(false, portName);
            this.Log(ObfuscatedStringCache.GetString(667346381), true);
        }
        if (flag)
        {
            // The port opens at 1,250,000 baud. isConnected reports whether the open succeeded.
            this.OpenPort(portName, Convert.ToInt32(1250000), false, false);
            if (this.isConnected && this.isEnabledFlag)
            {
                this.WaitForReady(15);
                // If the device is not ready after 15 s, or its firmware version reads as the
                // unknown placeholder, it is reset once and given another 15 s.
                if (!this.IsModelReady() || this.GetFirmwareVersion() == ObfuscatedStringCache.GetString(667391009))
                {
                    this.Log(ObfuscatedStringCache.GetString(667346488), true);
                    this.Reset();
                    this.WaitForReady(15);
                }
                if (this.IsModelReady())
                {
                    this.Log(ObfuscatedStringCache.GetString(667346618), true);
                    // Once ready, motor power is switched off and streaming is marked stopped, so
                    // the session starts idle.
                    this.SetMotorPower(false);
                    this.isStreaming = false;
                }
                else
                {
                    this.Log(ObfuscatedStringCache.GetString(667346566), true);
                }
            }
            if (!this.isConnected)
            {
                this.Log(ObfuscatedStringCache.GetString(667346449), true);
            }
        }
        else
        {
            this.Log(ObfuscatedStringCache.GetString(667346408), true);
        }
        this.Log(string.Concat(new string[]
        {
            ObfuscatedStringCache.GetString(667346653),
            this.IsModelReady().ToString(),
            ObfuscatedStringCache.GetString(667346671),
            this.GetFirmwareVersion()
        }), true);
        // Success needs both IsModelReady() and a known firmware version. Without isEnabledFlag no wait is
        // done, so the result depends on the state left by OpenPort.
        return this.IsModelReady() && this.GetFirmwareVersion() != ObfuscatedStringCache.GetString(667391009);
    }

	public static bool PulseLine(bool pulse, string portName)
    {
        bool result = false;
        if (!string.IsNullOrEmpty(portName))
        {
            // Opens the port by name through CreateFile. The using block closes the handle before the
            // method returns, including on failure.
            using (SafeFileHandle commPortHandle = MountController.CreateFile(ObfuscatedStringCache.GetString(667355013) + portName, 3221225472U, 0U, IntPtr.Zero, 3U, 1073741952U, IntPtr.Zero))
            {
                if (!commPortHandle.IsInvalid)
                {
                    // Sequence: code 16 is sent with 0, then code 32 with 255 or 0, then code 16
                    // with 255.
                    MountController.WriteIoControl(commPortHandle, 16, 0);
                    if (pulse)
                    {
                        MountController.WriteIoControl(commPortHandle, 32, 255);
                    }
                    else
                    {
                        MountController.WriteIoControl(commPortHandle, 32, 0);
                    }
                    MountController.WriteIoControl(commPortHandle, 16, 255);
                    // In pulse mode, code 32 is held at 255 for 100 ms and then returned to 0.
                    if (pulse)
                    {
                        Thread.Sleep(100);
                        MountController.WriteIoControl(commPortHandle, 32, 0);
                    }
                    // true only means the handle opened. The results of the WriteIoControl calls
                    // are not checked.
                    result = true;
                }
            }
        }
        return result;
    }

	public void ResetLink()
    {
        // Turns off, sends the flush command, then pauses 100 ms before the caller continues.
        this.TurnOff(true);
        this.Flush();
        Thread.Sleep(100);
    }

	private void ClearState()
    {
        // The flags are reset, codeBuffer is zeroed in place, and the range index returns to 0.
        // isValidSerial is set back to true.
        this.hasCalibration = false;
        this.isValidSerial = true;
        Array.Clear(this.codeBuffer, 0, this.codeBuffer.Length);
        this.rangeIndex = 0;
        this.flagA = false;
        this.flagB = false;
    }

	public bool WaitForReady(int seconds)
    {
        string text = string.Empty;
        int count = 0;
        // Polls every 100 ms for up to seconds × 10 rounds, draining queued replies each round
        // until IsModelReady() reports ready.
        while (!this.IsModelReady() && count < seconds * 10)
        {
            Thread.Sleep(100);
            this.ProcessQueuedResponses(true, out text);
            count++;
        }
        // Elapsed time is logged in whole seconds by integer division. Example: 37 polls log 3.
        this.Log(ObfuscatedStringCache.GetString(667347277) + (count / 10).ToString() + ObfuscatedStringCache.GetString(667347296) + seconds.ToString() + ObfuscatedStringCache.GetString(667347333), true);
        return this.IsModelReady();
    }

	public void NotifyHostOpened()
    {
        object[] args = new object[1];
        args[0] = this;
        // Passes this controller to the code-virtualisation engine, using a fixed key string.
        RemoteInvoker.gkf().bye(RemoteInvoker.gkd(), "!\"KGH$OR3I", args);
    }

	public void StartMotion()
    {
        this.SendCommand(ObfuscatedStringCache.GetString(667347351));
    }

	public void StopMotion()
    {
        this.SendCommand(ObfuscatedStringCache.GetString(667347352));
    }

	public void NotifyHostClosed()
    {
        object[] args = new object[1];
        args[0] = this;
        RemoteInvoker.gkf().bye(RemoteInvoker.gkd(), "9+DC>$OR3J", args);
    }

	public void Placeholder()
    {
    }

	public void ToggleHemisphere()
    {
        string command = string.Empty;
        // Sends one of two commands chosen by IsOpenAndStarted(). ToggleDirection makes the opposite choice for
        // the same IsOpenAndStarted() value.
        if (this.IsOpenAndStarted())
        {
            command = ObfuscatedStringCache.GetString(667347371);
        }
        else
        {
            command = ObfuscatedStringCache.GetString(667347389);
        }
        this.Log(ObfuscatedStringCache.GetString(667347399) + (this.IsOpenAndStarted() ? ObfuscatedStringCache.GetString(667347419) : ObfuscatedStringCache.GetString(667347415)), true);
        this.SendCommand(command);
    }

	public void ToggleDirection()
    {
        string command = string.Empty;
        // Mirror image of ToggleHemisphere: for the same wfe() state, the other command is sent.
        if (this.IsOpenAndStarted())
        {
            command = ObfuscatedStringCache.GetString(667347389);
        }
        else
        {
            command = ObfuscatedStringCache.GetString(667347371);
        }
        this.Log(ObfuscatedStringCache.GetString(667347439) + (this.IsOpenAndStarted() ? ObfuscatedStringCache.GetString(667347419) : ObfuscatedStringCache.GetString(667347415)), true);
        this.SendCommand(command);
    }

	private void StopSlew()
    {
        this.SendCommand(ObfuscatedStringCache.GetString(667347448));
    }

	public bool RunCalibration(bool high)
    {
        string text = string.Empty;
        bool result = false;
        if (high)
        {
            // high selects which of two commands starts the run. Both then wait for the same
            // completion replies.
            this.SendCommand(ObfuscatedStringCache.GetString(667347457));
        }
        else
        {
            this.SendCommand(ObfuscatedStringCache.GetString(667347467));
        }
        this.Log(ObfuscatedStringCache.GetString(667347485) + high.ToString(), false);
        this.Log(ObfuscatedStringCache.GetString(667347549), true);
        int attempts;
        // By operator precedence this reads (!high && wey()) || wep(). That case allows 100 polls
        // of 50 ms (5 s); any other allows 150 polls (7.5 s).
        if (!high && this.IsSubModelPlusHigh() || this.IsW5GModel())
        {
            attempts = 100;
        }
        else
        {
            attempts = 150;
        }
        for (int i = 0; i < attempts; i++)
        {
            Thread.Sleep(50);
            this.ProcessQueuedResponses(false, out text);
            // Either of two reply texts counts as completion. Other replies are ignored and
            // polling goes on.
            if (text == ObfuscatedStringCache.GetString(667347581) || text == ObfuscatedStringCache.GetString(667347584))
            {
                this.Log(ObfuscatedStringCache.GetString(667347595) + text, false);
                if (high)
                {
                    // After a high run, slewing is stopped and replies are drained five times at
                    // 100 ms intervals, so stale output does not reach the next command.
                    this.StopSlew();
                    string discarded = string.Empty;
                    for (int j = 0; j < 5; j++)
                    {
                        Thread.Sleep(100);
                        this.ProcessQueuedResponses(true, out discarded);
                    }
                }
                this.Log(ObfuscatedStringCache.GetString(667347629), false);
                result = true;
                if (high)
                {
                    // A high run clears the calibration state. A low run only clears
                    // hasCalibrationAlt.
                    this.ClearState();
                    break;
                }
                this.hasCalibrationAlt = false;
                break;
            }
        }
        // false means no completion reply arrived within the poll budget.
        return result;
    }

	public void SetMotorPower(bool on)
    {
        // The command carries one of two fixed suffixes, chosen by on.
        this.SendCommand(ObfuscatedStringCache.GetString(667347668) + (on ? ObfuscatedStringCache.GetString(667413014) : ObfuscatedStringCache.GetString(667408865)));
    }

	public void StartMainModule()
    {
        this.SendCommand(ObfuscatedStringCache.GetString(667347677));
        this.AppendLog(Command.MODULE_MAIN, string.Empty);
    }

	public void Flush()
    {
        this.SendCommand(ObfuscatedStringCache.GetString(667347687));
    }

	public void StartExpModule()
    {
        this.SendCommand(ObfuscatedStringCache.GetString(667347688));
        this.AppendLog(Command.MODULE_EXP, string.Empty);
    }

	public void ReservedHookA()
    {
    }

	public void ReservedHookB()
    {
    }

	public void Halt()
    {
        this.SendCommand(ObfuscatedStringCache.GetString(667347698));
    }

	public void Park()
    {
        this.SendCommand(ObfuscatedStringCache.GetString(667347707));
    }

	public void SetSpeed(ushort speed)
    {
        // When wfb() is true, speeds below 101 are raised to 101.
        if (this.IsTabPro() && speed < 101)
        {
            speed = 101;
        }
        // The speed is sent as two characters, high byte first. Example: 300 (0x012C) is sent as
        // 0x01 then 0x2C.
        this.SendCommand(ObfuscatedStringCache.GetString(667347724) + Convert.ToChar((speed & 65280) >> 8).ToString() + Convert.ToChar(speed & 255).ToString());
    }

	public void SetResolution(int resolution)
    {
        // Encodes (resolution - 16) / 16 as one character. Example: 48 gives 2. Integer division
        // truncates toward zero, so 1 to 31 give 0, and 0 or below gives a negative value that
        // Convert.ToChar rejects with an exception.
        this.SendCommand(ObfuscatedStringCache.GetString(667347733) + Convert.ToChar((resolution - 16) / 16).ToString());
        this.AppendLog(Command.NEW_RES, resolution.ToString());
    }

	public void Unpark()
    {
        this.SendCommand(ObfuscatedStringCache.GetString(667347742));
    }

	public void Start()
    {
        this.SendCommand(ObfuscatedStringCache.GetString(667347744));
    }

	public void SendTrackingRequest()
    {
        // Nothing is sent while the connection check fails.
        if (!this.IsConnectedCheck(false))
        {
            return;
        }
        if (this.isEnabled)
        {
            // In this mode the request carries the scaled power and the battery value. hasFrame2
            // is left as it was.
            this.SendCommand(ObfuscatedStringCache.GetString(667347754) + ((uint)(this.GetPowerHighWithOffset2() * 1000.0)).ToString(ObfuscatedStringCache.GetString(667343033)) + ObfuscatedStringCache.GetString(667406277) + this.GetBatteryValue().ToString(ObfuscatedStringCache.GetString(667344871)));
            return;
        }
        // In the other mode, the power is scaled by 1000 and truncated to uint, the tracking
        // suffix is added, and hasFrame2 is set.
        this.SendCommand(ObfuscatedStringCache.GetString(667347774) + ((uint)(this.GetPowerHighWithOffset2() * 1000.0)).ToString(ObfuscatedStringCache.GetString(667343033)) + this.BuildTrackingSuffix());
        this.hasFrame2 = true;
    }

	public void SendRateCommand(bool start)
    {
        if (this.IsConnectedCheck(false))
        {
            string separator = ObfuscatedStringCache.GetString(667406277);
            ushort sampleCount = this.GetSampleCount();
            string pointsText = separator + sampleCount.ToString(ObfuscatedStringCache.GetString(667342932)) + ObfuscatedStringCache.GetString(667406277);
            double stepSize = this.GetStepSize();
            // A negative step size stops the method without sending anything.
            if (stepSize < 0.0)
            {
                return;
            }
            string text = ObfuscatedStringCache.GetString(667347778);
            if (this.isEnabled)
            {
                text = ObfuscatedStringCache.GetString(667347796);
            }
            if (start)
            {
                text += ObfuscatedStringCache.GetString(667347806);
                // Starting resets operatingMode to MODE_NONE. Stopping leaves it unchanged.
                this.operatingMode = TraceData.AnalyzerMode.MODE_NONE;
            }
            else
            {
                text += ObfuscatedStringCache.GetString(667339491);
            }
            ushort dataLength = this.GetDataLength();
            // Field order: prefix, scaled mid power, tracking suffix, point count, step size ×
            // 1000, data length.
            text = string.Concat(new string[]
            {
                text,
                ObfuscatedStringCache.GetString(667406116),
                ((uint)(this.GetPowerMidWithOffset() * 1000.0)).ToString(ObfuscatedStringCache.GetString(667343033)),
                this.BuildTrackingSuffix(),
                pointsText,
                ((uint)(stepSize * 1000.0)).ToString(ObfuscatedStringCache.GetString(667343033)),
                ObfuscatedStringCache.GetString(667406277),
                dataLength.ToString(ObfuscatedStringCache.GetString(667396838))
            });
            this.SendCommand(text);
        }
    }

	public void SendPositionCommand()
    {
        if (this.IsConnectedCheck(false))
        {
            string text = ObfuscatedStringCache.GetString(667347814);
            ushort sampleCount = this.GetSampleCount();
            string countText = sampleCount.ToString(ObfuscatedStringCache.GetString(667342932));
            // This mode sends power, battery percent, level and reserve, and data length, without
            // the sample count.
            if (this.isEnabled)
            {
                string powerText = ((uint)(this.GetPowerHighWithOffset2() * 1000.0)).ToString(ObfuscatedStringCache.GetString(667343033));
                double percent = this.GetBatteryPercent();
                double level = this.GetBatteryLevel();
                double reserve = this.GetBatteryReserve();
                ushort dataLength = this.GetDataLength();
                text = string.Concat(new string[]
                {
                    ObfuscatedStringCache.GetString(667347818),
                    powerText,
                    ObfuscatedStringCache.GetString(667406277),
                    percent.ToString(ObfuscatedStringCache.GetString(667344871)),
                    ObfuscatedStringCache.GetString(667406277),
                    level.ToString(ObfuscatedStringCache.GetString(667344871)),
                    ObfuscatedStringCache.GetString(667406277),
                    reserve.ToString(ObfuscatedStringCache.GetString(667344871)),
                    ObfuscatedStringCache.GetString(667406277),
                    dataLength.ToString(ObfuscatedStringCache.GetString(667396838))
                });
            }
            else
            {
                string warmupText = ObfuscatedStringCache.GetString(667406277);
                // Each flag becomes one of two fixed markers, followed by its code: the revision
                // code after the warm-up flag, the error code after the overload flag.
                if (this.GetIsWarmingUp())
                {
                    warmupText += ObfuscatedStringCache.GetString(667344881);
                }
                else
                {
                    warmupText += ObfuscatedStringCache.GetString(667344890);
                }
                warmupText = warmupText + this.GetRevisionCode().ToString() + ObfuscatedStringCache.GetString(667406277);
                string overloadText = ObfuscatedStringCache.GetString(667406277);
                if (this.GetIsOverload())
                {
                    overloadText += ObfuscatedStringCache.GetString(667344881);
                }
                else
                {
                    overloadText += ObfuscatedStringCache.GetString(667344890);
                }
                overloadText = overloadText + this.GetErrorCode().ToString() + ObfuscatedStringCache.GetString(667406277);
                string powerText = ((uint)(this.GetPowerHighWithOffset2() * 1000.0)).ToString(ObfuscatedStringCache.GetString(667343033));
                ushort dataLength = this.GetDataLength();
                text = string.Concat(new string[]
                {
                    text,
                    powerText,
                    warmupText,
                    countText,
                    overloadText,
                    dataLength.ToString(ObfuscatedStringCache.GetString(667396838))
                });
            }
            this.SendCommand(text);
        }
    }

	public void DisableTracking()
    {
        if (this.IsConnectedCheck(false))
        {
            // The flag is cleared before sending, and only when the connection check passes.
            this.hasFrame2 = false;
            this.SendCommand(ObfuscatedStringCache.GetString(667347838));
        }
    }

	public void EnableTracking()
    {
        if (this.IsConnectedCheck(false))
        {
            // The flag is set before sending, and only when the connection check passes.
            this.hasFrame2 = true;
            this.SendCommand(ObfuscatedStringCache.GetString(667347840));
        }
    }

	public void SendOffset(double offset)
    {
        byte value;
        if (offset < 0.0)
        {
            // Negative offsets are wrapped to one byte. Example: -3 becomes 253. Fractions are
            // truncated, so 2.7 sends 2.
            value = (byte)(256.0 + offset);
        }
        else
        {
            value = (byte)offset;
        }
        char c = Convert.ToChar(value);
        string text = ObfuscatedStringCache.GetString(667347850) + c.ToString();
        this.SendCommand(text);
        // On firmware older than 1.17, motor power is switched off 100 ms after the offset is
        // sent.
        if (!this.IsFirmwareAtLeast(1.17))
        {
            Thread.Sleep(100);
            this.SetMotorPower(false);
        }
    }

	public void SendRaw(string text)
    {
        if (this.isPortOpen)
        {
            // The first character is read here, so an empty text throws before any check while
            // isPortOpen is set.
            this.Log(ObfuscatedStringCache.GetString(667347859) + text[0].ToString(), true);
        }
        if (!this.isConnected)
        {
            return;
        }
        if (this.isPortOpen)
        {
            this.Log(ObfuscatedStringCache.GetString(667347892), true);
        }
        try
        {
            Monitor.Enter(this.serialPort);
            // The first character is written directly under the port lock. The rest goes through
            // SendCommand afterwards.
            if (this.serialPort != null && this.serialPort.IsOpen)
            {
                this.serialPort.Write(text[0].ToString());
                text = text.Substring(1);
            }
        }
        catch (Exception ex)
        {
            // If the write fails, text is not shortened, so SendCommand then receives the whole
            // string including its first character.
            this.Log(ObfuscatedStringCache.GetString(667347933) + ex.Message, true);
        }
        finally
        {
            Monitor.Exit(this.serialPort);
        }
        if (this.isPortClosed || this.isPortOpen)
        {
            this.Log(ObfuscatedStringCache.GetString(667347964), true);
        }
        this.SendCommand(text);
    }

	public void SetEnabled(bool enabled)
    {
        // The flag is stored before sending, and IsParked reports it whether or not the send
        // succeeds.
        this.extendedPayload = enabled;
        this.SendCommand(ObfuscatedStringCache.GetString(667347991) + (enabled ? ObfuscatedStringCache.GetString(667394178) : ObfuscatedStringCache.GetString(667404299)));
    }
}
