/*
 * Takes items that arrive from the connected instrument off a queue and handles each one according
 * to its runtime type. A settings request reconfigures the generator or the analyzer. Sweep and
 * capture objects are stored in trace buffers. Acknowledge messages go into a bounded list, and
 * strings are matched by prefix against a long chain of packet formats. Every branch writes to
 * fields of the partial class and raises events so listeners can refresh. The string chain depends
 * on order because the first matching prefix wins, and a per-item continuity flag set by some
 * string branches is checked once that chain has finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

internal sealed partial class MountController : IDisposable
{
    /// <summary>
    /// Returns true only if at least one sweep, tracking profile, field point, value capture or
    /// displayed-level reading was stored during this call. lastResponse holds the last string item
    /// handled, or stays empty. With processAll false the loop body runs once, so at most one item
    /// is handled. Nothing happens while isConnected is false. An exception thrown inside the loop
    /// is caught by the outer handler, logged with lastResponse, and ends the pass, so any items
    /// still queued wait for the next call.
    /// </summary>
    public bool ProcessQueuedResponses(bool processAll, out string lastResponse)
    {
        string response;
        AnalyzerSettings settings;
        bool hasNewData = false;
        // An out parameter must be assigned on every path. Starting it empty also gives the outer
        // catch a defined value to log when a non-string item fails before any string was seen.
        lastResponse = string.Empty;
        if (isConnected)
        {
            try
            {
                do
                {
                    #region get next packet

                    // Reset for every item. Only the "!OTE", "!DISC", "!COUNT" and "!AI10:"
                    // branches set it, and only the common post-processing at the end of the
                    // string branch reads it.
                    bool hasContinuityError = false;
                    object item = null;

                    try
                    {
                        // An empty queue leaves the do-while at once. The call then does nothing
                        // except raise the progress notification after the loop.
                        if (commandPort.GetOutgoingQueue().Count == 0) {
                            break;
                        }
                        // A failed TryDequeue is retried for ten attempts in total, with a 10 ms
                        // sleep between attempts. In the worst case this sleeps nine times, about
                        // 90 ms, before giving up.
                        int retries = 10;
                        while (!commandPort.GetOutgoingQueue().TryDequeue(out item)) {
                            retries--;
                            if (retries <= 0) { break; }
                            Thread.Sleep(10);
                        }
                        // If item is still null after the retries, nothing was obtained, and the
                        // whole loop stops instead of handling a missing item.
                        if (item == null) { break; }
                    }
                    catch (Exception ex) {
                        // Dequeue exceptions are only logged here and not rethrown.
                        Log("Error dequeuing data: " + ex.ToString(), true);
                    }

                    #endregion

                    #region packet is analysis request
                    // Items are matched by exact type equality, not by "is". Only objects whose
                    // runtime type is exactly one of the listed classes take these branches, and
                    // every other item is cast to string at the end of the chain.
                    if (item.GetType() == typeof(AnalyzerSettings))
                    {
                        settings = (AnalyzerSettings)item;

                        #region determine device and analysis type

                        // EndCapture runs for every settings request before either branch below is
                        // chosen, even when neither device check passes and the request is
                        // otherwise ignored.
                        EndCapture();
                        Log("Analysis request packet of type: " + settings.Mode.ToString(), true);
                        // The generator path needs both a passing connected-check and a
                        // generator-type mode. Otherwise the analyzer path runs only if
                        // IsReadyCheck passes. If neither check passes, only the EndCapture and
                        // the log line above take effect.
                        if (IsConnectedCheck(false) && settings.IsGeneratorMode())
                        {
                            // hasFrame2 simply mirrors the generator's power-on flag from the
                            // request.
                            operatingMode = settings.Mode;
                            hasFrame2 = settings.ZalreniaGenPowerOn;

                            double stepMHz = 0;
                            // The power-change command is appended only outside MODE_NONE, and
                            // only if the stored expansion power differs from the request by at
                            // least 0.01 dBm or the stored level differs from the requested level.
                            // For example, stored 5.00 and requested 5.25 differ by 0.25, so
                            // NEW_PW is logged.
                            if (operatingMode != TraceData.AnalyzerMode.MODE_NONE)
                            {
                                if (Math.Abs(GetBatteryValue() - settings.ZalreniaGenExpansionPowerDbm) >= 0.01 ||
                                    GetDeviceType() != settings.ZalreniaGenPowerLevel) {
                                    AppendLog(Command.NEW_PW, string.Empty);
                                }
                            }

                            switch (operatingMode)
                            {
                                #region generator cw

                                // CW mode appends the frequency command only when the stored and
                                // requested frequencies differ by at least 0.001 MHz. The new
                                // frequency is then stored whether or not it changed.
                                case TraceData.AnalyzerMode.MODE_GEN_CW:

                                    //frequency
                                    if (Math.Abs(GetPowerHighWithOffset2() - settings.ZalreniaGenCwFrequencyMHz) >= 0.001)
                                    {
                                        AppendLog(Command.NEW_FREQ_GEN, string.Empty);
                                    }
                                    SetPowerHighWithOffsetValue(settings.ZalreniaGenCwFrequencyMHz);

                                    //attenuator (scaled to .25 steps)
                                    stepMHz = settings.StepFrequencyMHz;
                                    // isEnabled is set from ExpansionBoardActive in the analyzer
                                    // branch and by the dual config packet. Here it chooses
                                    // between fractional dBm power on the expansion path and a
                                    // discrete power level plus a high-power switch on the
                                    // standard path.
                                    if (isEnabled)
                                    {
                                        // temp is the magnitude of the fractional part. For -3.2,
                                        // the truncation is -3, the difference is -0.2, and the
                                        // absolute value is 0.2. For 4.7 it is 0.7.
                                        double temp = Math.Abs(settings.ZalreniaGenExpansionPowerDbm - Math.Truncate(settings.ZalreniaGenExpansionPowerDbm));

                                        /* In .25Steps mode we need to not send .2, .5, or .7.
                                         * If .2, then send .25, if .5, then don't do anything as long as the condition in 'if (temp > 0.01)' returns false, if .7, send .75*/

                                        if (temp > 0.01)
                                        {
                                            // Traced examples: a fraction of 0.2 makes the first
                                            // test true and becomes 0.25. For 0.5 the first test
                                            // fails, the second is true and temp stays 0.5. For
                                            // 0.7 the first two tests fail and the third makes it
                                            // 0.75. A whole number gives temp near 0 and skips the
                                            // block.
                                            if (temp - 0.2 < 0.01) 
                                            {
                                                temp = 0.25;
                                            }

                                            else if(temp - 0.5 < 0.01)
                                            {
                                            
                                            }

                                            else if (temp - 0.7 < 0.01)
                                            {
                                                temp = 0.75;
                                            }
                                        }

                                        // The sign is restored by subtracting the adjusted
                                        // fraction from a negative whole part and adding it to a
                                        // positive one. So -3.2 becomes -3 - 0.25 = -3.25, and 4.7
                                        // becomes 4 + 0.75 = 4.75.
                                        if (settings.ZalreniaGenExpansionPowerDbm < 0)
                                        {
                                            SetBatteryValue(Math.Truncate(settings.ZalreniaGenExpansionPowerDbm) - temp);
                                        }
                                        else
                                        {
                                            SetBatteryValue(Math.Truncate(settings.ZalreniaGenExpansionPowerDbm) + temp);
                                        }
                                    }

                                    else
                                    {
                                        // On the standard path the requested level and high-power
                                        // switch are stored as they are, with no rounding.
                                        SetDeviceType(settings.ZalreniaGenPowerLevel);
                                        SetHasExtendedData(settings.ZalreniaGenHighPowerSwitch);
                                    }

                                    break;

                                #endregion
                                #region generator sweep frequency

                                // Frequency sweep. The start frequency and the step count are
                                // stored first, and the stop frequency is computed from the stored
                                // getters: start + steps × step. For example, a start of 100 MHz
                                // with 50 steps of 2 MHz gives 200 MHz.
                                case TraceData.AnalyzerMode.MODE_GEN_SWEEP_FREQ:

                                    //span setup
                                    SetPowerMidWithOffset(settings.StartFrequencyMHz);

                                    stepMHz = settings.StepFrequencyMHz;

                                    SetSampleCount(settings.FreqSpectrumSteps);
                                    SetPowerPeakWithOffset(GetPowerMidWithOffset() + GetSampleCount() * stepMHz);

                                    //attenuator
                                    if (isEnabled)
                                    {
                                        // Expansion path: a single absolute power is stored. The
                                        // standard path stores a level and a switch state instead.
                                        SetBatteryValue(settings.ZalreniaGenExpansionPowerDbm);
                                    }
                                    else {
                                        SetDeviceType(settings.ZalreniaGenPowerLevel);
                                        SetHasExtendedData(settings.ZalreniaGenHighPowerSwitch);
                                    }

                                    //sweep mode and condition setup
                                    SetDataLength(settings.ZalreniaGenSweepWaitMs);

                                    break;

                                #endregion
                                #region generator sweep amplitude

                                // Amplitude sweep keeps a fixed CW frequency and dwell time. On
                                // the expansion path it stores the step, start and stop dBm values
                                // through SetBatteryLevel, SetBatteryPercent and SetBatteryReserve
                                // in that order. Otherwise it stores start and stop switch/level
                                // pairs.
                                case TraceData.AnalyzerMode.MODE_GEN_SWEEP_AMP:

                                    SetPowerHighWithOffsetValue(settings.ZalreniaGenCwFrequencyMHz);

                                    SetDataLength(settings.ZalreniaGenSweepWaitMs);

                                    if (isEnabled)
                                    {
                                        // The step goes to SetBatteryLevel, the start to
                                        // SetBatteryPercent and the stop to SetBatteryReserve, so
                                        // any code reading these back must use the same mapping.
                                        SetBatteryLevel(settings.ZalreniaGenExpansionPowerStepDbm);
                                        SetBatteryPercent(settings.ZalreniaGenExpansionPowerStartDbm);
                                        SetBatteryReserve(settings.ZalreniaGenExpansionPowerStopDbm);
                                    }
                                    else {
                                        SetIsWarmingUp(settings.ZalreniaGenStartHighPowerSwitch);
                                        SetRevisionCode(settings.ZalreniaGenStartPowerLevel);
                                        SetIsOverload(settings.ZalreniaGenStopHighPowerSwitch);
                                        SetErrorCode(settings.ZalreniaGenStopPowerLevel);
                                    }

                                    break;

                                #endregion
                                #region combined generator sweep

                                // MODE_NONE acts as a combined sweep that writes both the CW
                                // settings and the frequency-sweep settings. It is accepted only
                                // when StartFrequencyMHz is positive. The NEW_PW comparison above
                                // is skipped for this mode.
                                case TraceData.AnalyzerMode.MODE_NONE:

                                    if (settings.StartFrequencyMHz > 0)
                                    {
                                        SetPowerHighWithOffsetValue(settings.ZalreniaGenCwFrequencyMHz);
                                        SetHasExtendedData(settings.ZalreniaGenHighPowerSwitch);
                                        SetPowerMidWithOffset(settings.StartFrequencyMHz);
                                        stepMHz = settings.StepFrequencyMHz;
                                        SetSampleCount(settings.FreqSpectrumSteps);

                                        // Same stop-frequency formula as the frequency sweep:
                                        // start + steps × step, read back through the getters.
                                        SetPowerPeakWithOffset(GetPowerMidWithOffset() + GetSampleCount() * stepMHz);

                                        if(isEnabled)
                                        {
                                            SetBatteryValue(settings.ZalreniaGenExpansionPowerDbm);
                                            SetBatteryLevel(settings.ZalreniaGenExpansionPowerStepDbm);
                                            SetBatteryPercent(settings.ZalreniaGenExpansionPowerStartDbm);
                                            SetBatteryReserve(settings.ZalreniaGenExpansionPowerStopDbm);
                                        }
                                        else
                                        {
                                            SetDeviceType(settings.ZalreniaGenPowerLevel);
                                            SetIsWarmingUp(settings.ZalreniaGenStartHighPowerSwitch);
                                            SetRevisionCode(settings.ZalreniaGenStartPowerLevel);
                                            SetIsOverload(settings.ZalreniaGenStopHighPowerSwitch);
                                            SetErrorCode(settings.ZalreniaGenStopPowerLevel);   
                                        }

                                        SetDataLength(settings.ZalreniaGenSweepWaitMs);
                                    }
                                    else
                                    {
                                        // A combined request with no positive start frequency
                                        // changes no generator values. The common analyzer setup
                                        // after the switch still runs.
                                        Log("INVALID ANALYSIS MODE", true);
                                    }
                                    break;

                                #endregion
                            }

                            // The step is cleared on the request object itself after use, so any
                            // other holder of this same settings instance sees zero afterwards.
                            settings.StepFrequencyMHz = 0;

                            //analyzer setup
                            SetMainModel(LicenseManager.ModelType.MODEL_RFETABPRO);
                            // activeModel is copied from deviceModel right after the main model is
                            // forced to a fixed model type, so both describe the same device on
                            // the generator path.
                            activeModel = deviceModel;

                            // Sets centerFrequency to 15 and copies the primary rate into the
                            // tertiary rate. The spectrum analyzer branch repeats the same two
                            // steps.
                            centerFrequency = 15;
                            LicenseManager.SetTertiaryRate(LicenseManager.GetPrimaryRate());
                            // Listeners are notified only after every generator field for the
                            // request has been written.
                            RaiseModelChanged(new System.EventArgs());
                        }
                        else if (IsReadyCheck(false))
                        {
                            // Analyzer path: the mode and the expansion flag come from the
                            // request, and activeModel follows the sub-model while the expansion
                            // board is active and the main model otherwise.
                            operatingMode = settings.Mode;
                            isEnabled = settings.ExpansionBoardActive;
                            if (isEnabled) {
                                activeModel = deviceSubModel;
                            }
                            else {
                                activeModel = deviceModel;
                            }

                            #region sniffer

                            if (operatingMode == TraceData.AnalyzerMode.MODE_SNIFFER)
                            {
                                // Sniffer settings go into counter, floorLevel and maxThreshold.
                                // These same fields, together with referenceLevel, are later
                                // passed to the TraceRecord built for each "!OT" response.
                                counter = settings.Baudrate;
                                floorLevel = settings.ThresholdDbm;
                                maxThreshold = settings.StartFrequencyMHz;
                            }

                            #endregion
                            #region field meter

                            else if (operatingMode == TraceData.AnalyzerMode.MODE_FIELD_METER)
                            {
                            }

                            #endregion
                            #region power meter

                            else if (settings.Mode == TraceData.AnalyzerMode.MODE_POWER_METER)
                            {
                                //frequency
                                if (Math.Abs(powerReading - settings.fPowerMeterFreqMHZ) >= 0.001)
                                {
                                    // The power-meter frequency command is appended only when the
                                    // stored frequency differs by at least 0.001 MHz. powerReading
                                    // is updated before ApplyTableRow runs, so the row is applied
                                    // with the new frequency.
                                    AppendLog(Command.NEW_FREQ_PM, string.Empty);
                                    powerReading = settings.fPowerMeterFreqMHZ;

                                    ApplyTableRow();

                                    Log("Requesting power meter setup using frequency of " + powerReading.ToString() + " MHz", true);
                                }

                                // The remaining power-meter settings are copied on every request.
                                // sensorInfo controls where readings come from: MEASURE_NONE
                                // rejects FieldPointMessage items and lets "!DisF" readings
                                // through, and any other value does the reverse.
                                sensorInfo = settings.ePowerMeterMode;
                                shortLimit = settings.nPowerMeterSampleTimeUS;
                                isAdjusted = settings.bPowerMeterTriggerPositive;
                                longLimit = settings.nPowerMeterSamples;
                                offsetDb = settings.nPowerMeterTriggerDBM;
                            }

                            #endregion
                            #region zero span

                            else if (settings.Mode == TraceData.AnalyzerMode.MODE_ZERO_SPAN)
                            {
                                //frequency
                                if (Math.Abs(startFrequency2 - settings.fZeroSpanFreqMHZ) >= 0.001)
                                {
                                    // Zero span follows the same pattern: a command plus storage
                                    // only when the frequency moves by 0.001 MHz or more.
                                    AppendLog(Command.NEW_FREQ_ZS, string.Empty);
                                    startFrequency2 = settings.fZeroSpanFreqMHZ;

                                    Log("Requesting zero span setup using frequency of " + startFrequency2.ToString() + " MHz", true);
                                }

                                // sweepConfig controls zero-span readings the way sensorInfo
                                // controls power-meter readings. MEASURE_NONE accepts "!DisF"
                                // readings and rejects ValueStringParser items.
                                sweepConfig = settings.eZeroSpanMode;
                                stopFrequency = settings.fZeroSpanRBW_KHZ;
                                shortOffset = settings.nZeroSpanThresholdDBM;
                                shortTimeout = settings.nZeroSpanSampleTimeUS;
                                isDetected = settings.bZeroSpanTriggerPositive;
                                longTimeout = settings.nZeroSpanSamples;
                            }
        
                            #endregion
                            #region spectrum analysis

                            else
                            {
                                //config generator
                                if (Math.Abs(startFrequency - settings.StartFrequencyMHz) >= 0.001 ||
                                    Math.Abs(amplitudeOffset - settings.StepFrequencyMHz) >= 0.000001)
                                {
                                    // Spectrum mode appends the frequency command when the start
                                    // frequency moves by at least 0.001 MHz or the step moves by
                                    // at least 0.000001. Both values are stored only inside this
                                    // block, that is, only when one of them changed.
                                    AppendLog(Command.NEW_FREQ_SA, string.Empty);

                                    startFrequency = settings.StartFrequencyMHz;
                                    amplitudeOffset = settings.StepFrequencyMHz;

                                    Log(string.Format("GENERATOR SETUP [FREQ {0} AMP {1}]", startFrequency, amplitudeOffset), true);
                                }

                                // Amplitude limits are handled only for hardware without fixed
                                // amplitude. A command is appended only when the top or bottom
                                // moves by 1 dB or more, so a change from -10 to -10.5 sends
                                // nothing, yet the new limits are stored either way.
                                if (!HasFixedAmplitude())
                                {
                                    if (Math.Abs(ceilingDbm - settings.AmplitudeTopDbm) >= 1.0 ||
                                        Math.Abs(baseDbm - settings.AmplitudeBottomDbm) >= 1.0)
                                    {
                                        // NEW_AMP is appended when the top or bottom limit moves
                                        // by at least 1 dB. The limits are stored unconditionally
                                        // below.
                                        AppendLog(Command.NEW_AMP, string.Empty);
                                    }

                                    ceilingDbm = settings.AmplitudeTopDbm;
                                    baseDbm = settings.AmplitudeBottomDbm;
                                }

                                //config analyzer
                                UpdateHoldMode(settings.Calculator, true);
                                centerFrequency = 15;
                                LicenseManager.SetTertiaryRate(LicenseManager.GetPrimaryRate());
                                // Further spectrum settings go into pointCount, attenuation,
                                // referenceLevel and deviceAddress. attenuation also shifts the
                                // tracking floor test.
                                pointCount = settings.nSweepIgnoreRegions;
                                attenuation = settings.OffsetDb;
                                referenceLevel = settings.RbwKHz;
                                deviceAddress = settings.FreqSpectrumSteps;

                                #region jitter variable reset

                                // Resets the "*Ant" accumulators. Because timestampA restarts at
                                // zero, the first 20 "*Ant" packets after each spectrum request
                                // are discarded again, and the running sums start fresh.
                                gainFactor = 0.112;
                                timestampA = 0;
                                timestampB = 0;
                                timestampC = 0;
                                timestampD = 0;

                                #endregion
                            }

                            #endregion
                            //prepare to take new analysis
                            baseTime = new DateTime(2000, 1, 1);
                            // Every accepted analyzer request clears these counters, the warm-up
                            // time and altSerialNumber before ModelChanged is raised, whichever
                            // mode was chosen.
                            retryCount = 0;
                            warmupTime = TimeSpan.Zero;
                            batteryLevel = 0;
                            altSerialNumber = string.Empty;
                            RaiseModelChanged(new System.EventArgs());
                        }

                        #endregion
                    }
                    #endregion
                    #region packet is sweep data
                    else if (item.GetType() == typeof(SignalProfile))
                    {
                        // Sweep objects go to tracking handling only in tracking mode while
                        // configChanged is false. Every other case, including tracking while
                        // configChanged is set, takes the spectral branch.
                        if (operatingMode == TraceData.AnalyzerMode.MODE_TRACKING && !configChanged)
                        {
                            #region tracking packet analysis
                            SignalProfile profile = (SignalProfile)item;

                            // The rate estimate is updated for every tracking profile, before the
                            // choice between the disconnect collection and normal storage.
                            UpdateRateEstimate(profile.GetLength(), profile.GetTimestamp());

                            if (isDisconnecting)
                            {
                                // currentQueue is created lazily, with capacity 100, when the
                                // first profile arrives during disconnect.
                                if (currentQueue == null)
                                {
                                    currentQueue = new TraceSet(100);
                                }

                                currentQueue.Add(profile);

                                // Floor test: the profile's smallest sample is compared with -80 +
                                // attenuation + input offset, with the input offset rounded to an
                                // integer. For example, with attenuation 10 and offset 0 the
                                // threshold is -70, so a minimum of -72 counts as below the floor.
                                bool isBelowFloor = (profile.GetValueAt(profile.FindMinIndex())) <= (-80) + attenuation + Convert.ToInt32(GetInputOffset());

                                // Collection stops on a below-floor profile, or once the queue
                                // count reaches activeChannel. An activeChannel of 0 means there
                                // is no count limit.
                                if (isBelowFloor || (activeChannel != 0 && currentQueue.GetCount() >= activeChannel))
                                {
                                    StopTracking();

                                    if (isBelowFloor)
                                    {
                                        // When the floor triggered the stop, only the triggering
                                        // profile becomes activeDevice. Otherwise all collected
                                        // profiles are averaged; with 5 collected this is
                                        // AverageTrace(0, 4).
                                        activeDevice = profile;
                                    }
                                    else
                                    {
                                        activeDevice = currentQueue.AverageTrace(0, (ushort)(currentQueue.GetCount() - 1));
                                    }

                                    RaiseCalibrationChanged(new EventArgs());
                                }
                            }
                            else
                            {
                                // Normal tracking appends every profile to primaryTrace, reports
                                // new data, and raises the event.
                                primaryTrace.Add(profile);

                                //log that new data packet is available
                                hasNewData = true;
                                RaiseConnectionLost(new System.EventArgs());

                                // The same activeChannel count limit applies here. Reaching it
                                // stops tracking and raises ModelDetected.
                                if (activeChannel != 0 && primaryTrace.GetCount() >= activeChannel)
                                {
                                    StopTracking();
                                    RaiseModelDetected(new System.EventArgs());
                                }
                            }

                            #endregion
                        }
                        else
                        {
                            #region spectral and sniffer analysis

                            // After autoStopFired is set, for example by a late "!OT" response,
                            // sweeps are no longer stored and only baseTime is stamped. The
                            // field-point and value captures follow the same rule.
                            if (!autoStopFired)
                            {
                                SignalProfile sweep = (SignalProfile)item;

                                if(!isSuspended)
                                {
                                    // While isSuspended is false the store is reset before each
                                    // add, so it holds only the newest sweep. While it is true,
                                    // sweeps accumulate.
                                    resultQueue.ResetStore();    
                                }

                                string addMessage;
                                resultQueue.AddTrace(sweep, true, out addMessage);

                                // LogFullSweeps runs only when the store is enabled and has
                                // reached capacity.
                                if (resultQueue.IsEnabled() && resultQueue.IsFull())
                                {
                                    LogFullSweeps();
                                }

                                //log that new data packet is available
                                hasNewData = true;
                                UpdateRateEstimate(sweep.GetLength(), sweep.GetTimestamp());
                                RaiseStatusChanged(new EventArgs());
                            }
                            else {
                                // A sweep that is dropped still updates baseTime to the current
                                // time.
                                baseTime = DateTime.Now;
                            }

                            #endregion
                        }
                    }
                    #endregion
                    #region packet is acknowledge message
                    else if (item.GetType() == typeof(AcknowledgeMessage))
                    {
                        // An acknowledge message is stored only while the device is enabled and
                        // idle and the list still has room. It is stamped with the detected model
                        // and becomes the selected entry. Otherwise Halt is called and the message
                        // is dropped.
                        if (IsEnabledAndIdle() && !limits.IsFull())
                        {
                            AcknowledgeMessage message = (AcknowledgeMessage)item;
                            message.SetModel(GetDetectedModel());

                            limits.Add(message);

                            // The new entry is selected, being the last index after the add.
                            SetSelectedIndex(limits.GetLastIndex());

                            RaiseReconnectRequested(new EventArgs());
                        }
                        else
                        {
                            // Halt runs whenever an acknowledge message cannot be stored.
                            Halt();
                        }
                    }
                    #endregion
                    #region packet is amplitude capture 
                    else if (item.GetType() == typeof(FieldPointMessage))
                    {
                        // Stored only when no auto-stop has fired and sensorInfo is not
                        // MEASURE_NONE. With MEASURE_NONE, the "!DisF" branch feeds leftChannel
                        // instead, so the two sources never store points under the same setting.
                        if (!autoStopFired && sensorInfo != TraceData.MotionMode.MEASURE_NONE)
                        {
                            FieldPointMessage point = (FieldPointMessage)item;

                            // The same suspension rule as sweeps applies: without suspension
                            // leftChannel keeps only the newest point.
                            if (!isSuspended)
                            {
                                leftChannel.ResetState();
                            }

                            leftChannel.Add(point);

                            //log that new data packet is available
                            hasNewData = true;
                            UpdateRateEstimate(point.GetLength(), point.GetTimestamp());

                            RaiseStatusChanged(new System.EventArgs());
                        }
                        else
                        {
                            baseTime = DateTime.Now;
                        }
                    }
                    #endregion
                    #region packet is frequency capture 
                    else if (item.GetType() == typeof(ValueStringParser))
                    {
                        // Mirrors the field-point branch for rightChannel, controlled by
                        // sweepConfig instead of sensorInfo.
                        if (!autoStopFired &&
                            sweepConfig != TraceData.DirectionMode.MEASURE_NONE)
                        {
                            ValueStringParser value = (ValueStringParser)item;

                            // Without suspension rightChannel keeps only the newest value.
                            if (!isSuspended)
                            {
                                rightChannel.ResetState();
                            }

                            rightChannel.Add(value);

                            //log that new data packet is available
                            hasNewData = true;
                            UpdateRateEstimate(value.GetLength(), value.GetTimestamp());

                            RaiseStatusChanged(new System.EventArgs());
                        }
                        else
                        {
                            baseTime = DateTime.Now;
                        }
                    }
                    #endregion
                    #region packet is string token 
                    else
                    {
                        // Every item that is not one of the four types above is cast to string.
                        // Any other object throws InvalidCastException, which the outer catch logs
                        // before ending the pass.
                        response = (string)item;
                        // Set before parsing, so the outer catch can report which string was being
                        // handled when it failed.
                        lastResponse = response;

                        #region power meter header and data

                        // Length selects the sub-case. Strings longer than 6 characters may be
                        // "!PHM" or "!PHO" headers. Exactly 6 characters form a data header. 4 or
                        // 5 characters mean the oscilloscope is enabled.
                        if (response.Length > 3 && response.StartsWith("!PH"))
                        {
                            if(response.Length > 6) {
                                if(response.StartsWith("!PHM"))
                                {
                                    isPaired = true;
                                    Log("B31 Power Meter Magnitude Header", true);
                                }
                                else if(response.StartsWith("!PHO"))
                                {
                                    hasFrame = true;
                                    Log("B31 Magnitude Offset Header", true);
                                }

                                // Both flags persist across items, so the probe start fires once
                                // both header kinds have arrived, in either order, and again on
                                // every later header while both stay set. The host license check
                                // runs first only when isEnabledFlag is set.
                                if (hasFrame && isPaired)
                                {
                                    if(isEnabledFlag)
                                    {                                    
                                        LicenseManager.HasHostLicense();
                                    }
                                    RaiseProbeStarted(new System.EventArgs());
                                }
                            }
                            else if (response.Length > 5)
                            {
                                // isCalibrated is set by the first 6-character "!PH" header and
                                // stays set.
                                isCalibrated = true;
                                // Code page 28591 is ISO-8859-1, which maps each character 0–255
                                // to one byte, so the two characters after the prefix become two
                                // bytes. They form a big-endian code, for example 0x12, 0x34 →
                                // 0x1234, which is added to allowedCodes.
                                byte[] headerBytes = System.Text.Encoding.GetEncoding(28591).GetBytes(response.Substring(4));
                                ushort code = (ushort)((headerBytes[0] << 8) | headerBytes[1]);
                                allowedCodes.Add(code);
                                Log("B31 Data Header " + code.ToString("X"), true);
                            }
                            else
                            {
                                // A 4- or 5-character "!PH" only sets isAutoRange.
                                Log("B31 Oscilloscope Enabled", true);
                                isAutoRange = true;
                            }
                        }

                        #endregion
                        #region power meter status

                        else if (response.Length > 3 && response.StartsWith("!PS"))
                        {
                            Log("B31 Status Header", true);
                            // Any "!PS" longer than three characters sets isSweeping and logs.
                            isSweeping = true;
                        }

                        #endregion
                        #region power meter data

                        else if (response.Length > 4 && response.StartsWith("!Pd"))
                        {
                            Log("B31 Chunk Header", true);
                            // A "!Pd" longer than four characters calls CloseConnection(false).
                            CloseConnection(false);                       
                        }

                        #endregion
                        #region power meter config set

                        else if (response.Length > 4 && response.StartsWith("!PC"))
                        {
                            // The single character at index 4 is parsed as a decimal number
                            // string, so "3" becomes 3 and is then cast to ControlCode. A
                            // non-digit throws and ends the pass through the outer catch.
                            controlCode = (ControlCode)Convert.ToByte(response.Substring(4, 1));
                            Log("Power meter mode is " + controlCode.ToString(), true);
                        }

                        #endregion
                        #region spectrum offset extended header

                        else if (isBusy && response.Length > 3 && (response.StartsWith("!OE") || response.StartsWith("!OM")))
                        {
                            // Only while isBusy. When not busy, a long "!OE" continues down to the
                            // key-block handler, and "!OM" reaches the fallback log.
                            pendingMessage = response;
                            Log(response, true);
                        }

                        #endregion
                        #region spectrum config extended header

                        else if (isBusy && response.Length > 3 && response.StartsWith("!OF"))
                        {
                            // A busy "!OF" stores the text from index 5 on as the serial. When not
                            // busy, "!OF" reaches the frequency packet branch below.
                            deviceSerial = response.Substring(5);
                            Log(response, true);
                        }

                        #endregion
                        #region zero span config header

                        else if (response.Length > 3 && response.StartsWith("!OZ"))
                        {
                            // The character at index 3 is read as a byte and logged minus 127, so
                            // a code of 130 logs 3. errorCount counts these packets.
                            byte packetValue = Convert.ToByte(response[3]);
                            errorCount++;
                            Log("ZS Packet Received " + (packetValue - 127).ToString(), true);
                        }

                        #endregion
                        #region dump to screen

                        else if (response.Length > 4 && response.StartsWith("!dt"))
                        {
                            // lastResponse is rebuilt from the prefix and the remainder, so it
                            // equals the original response before being logged.
                            string command = response.Substring(3);
                            lastResponse = "!dt" + command;
                            Log("Running command: " + lastResponse, true);
                        }

                        #endregion
                        #region dump to file

                        else if (response.Length > 4 && response.StartsWith("!df"))
                        {
                            // Everything after the first two characters is hex-dumped into the
                            // log.
                            Log("raw log: " + System.Environment.NewLine + FormatHexDump(response.Substring(2)), true);
                        }

                        #endregion
                        #region id of the analyzer

                        else if (response.Length > 16 && response.StartsWith("!ID"))
                        {
                            // The 16 characters after "!ID" are cached, then the capture is ended.
                            altSerialCache = response.Substring(3, 16);
                            EndCapture();
                            Log("ID STRING: " + GetFormattedAltSerial(), true);
                        }

                        #endregion
                        #region error description

                        else if (response.Length > 16 && response.StartsWith("!ER"))
                        {
                            // The 16 characters after "!ER" replace modelName. A boot ID found in
                            // a memory dump also writes this field.
                            modelName = response.Substring(3, 16);
                            Log("Error: " + GetFormattedMainSerial(), true);
                        }

                        #endregion
                        #region switchport descriptor

                        else if (response.Length > 6 && response.StartsWith("!SI"))
                        {
                            // Four hex digits after the prefix, so "00A3" becomes 0xA3.
                            frameCounter = Convert.ToUInt16(response.Substring(3, 4), 16);
                            Log("IN: " + frameCounter.ToString("X"), true);
                        }

                        #endregion
                        #region decryption key

                        else if (response.Length > 16 && response.StartsWith("!PW"))
                        {
                            // The 16 characters after the prefix become 16 bytes through
                            // ISO-8859-1 and are passed to the license manager.
                            LicenseManager.VerifyKeyBytes(System.Text.Encoding.GetEncoding(28591).GetBytes(response.Substring(3, 16)));
                        }

                        #endregion
                        #region generator switchport descriptor

                        else if (response.Length > 6 && response.StartsWith("!SO"))
                        {
                            // Same four-hex-digit parse as "!SI", stored in frameIndex.
                            frameIndex = Convert.ToUInt16(response.Substring(3, 4), 16);
                            Log("OUT: " + frameIndex.ToString("X"), true);
                        }

                        #endregion
                        #region frequency packet

                        else if (response.Length > 2 && (response.StartsWith("!QF") || response.StartsWith("!OF")))
                        {
                            // The character at index 2 gives the low byte of the frame length.
                            // "!QF" also adds the character at index 3 times 256, so codes 0x10
                            // and 0x01 give 16 + 256 = 272. "!OF" uses one byte only.
                            ushort frameLength = Convert.ToUInt16(response[2]);

                            if (response[1] == 'Q') {
                                frameLength += (ushort)((byte)response[3] * 256);
                            }

                            // On a connected device the packet is applied only when nothing has
                            // been applied yet (last index below 0) or the length differs from the
                            // last one. A repeat of the same length is skipped.
                            if (IsConnectedCheck(false))
                            {
                                if (amplitudeCorrection.GetLastIndex() < 0 ||
                                    amplitudeCorrection.GetLastIndex() != frameLength)
                                {
                                    string configured = string.Empty;
                                    amplitudeCorrection.ApplyPacket(frameLength, response, out configured);

                                    RaiseProbeCompleted(new System.EventArgs());

                                    if (isCalibrating)
                                    {
                                        Log("Configured: " + configured, true);
                                    }
                                }
                            }
                            //second receiver stream for an expansion packet
                            else if (isCalibrating &&
                                (activeModel == LicenseManager.ModelType.MODEL_6G || 
                                activeModel == LicenseManager.ModelType.MODEL_WSUB1G ||
                                 deviceModel == LicenseManager.ModelType.MODEL_WSUB1G_PLUS || 
                                 IsExpansionModel()))
                            {
                                // The expansion branch runs only while calibrating on one of the
                                // listed model types. It builds a readable dump and fills
                                // calibrationTable.
                                string dump = "FREQ:";
                                bool allZero = true;

                                ushort first = 0;
                                int index = 0;
                                int column = 0;

                                // Each model fixes the first index, and some also fix the frame
                                // length, overriding the received length. An unknown model is
                                // logged but still parsed, with first = 0 and the received length.
                                switch (activeModel)
                                {
                                    case LicenseManager.ModelType.MODEL_6G:
                                        first = 134;
                                        break;
                                    case LicenseManager.ModelType.MODEL_WSUB1G:
                                        first = 15;
                                        frameLength = 58;
                                        break;
                                    case LicenseManager.ModelType.MODEL_WSUB1G_PLUS:
                                        first = 0;
                                        frameLength = 258;
                                        break;
                                    case LicenseManager.ModelType.MODEL_WSUB3G:
                                        first = 0;
                                        break;
                                    default:
                                        Log("EXPANSION DATA, but analyzer model is unknown", true);
                                        break;
                                }

                                // The table is reallocated only when its size would change, to
                                // frameLength - first entries. For first 15 and length 58 that is
                                // 43 entries.
                                if (calibrationTable == null || calibrationTable.Length != (frameLength - first))
                                {
                                    calibrationTable = new float[frameLength - first];
                                    for (int fillIndex = 0; fillIndex < (frameLength - first); fillIndex++)
                                    {
                                        calibrationTable[fillIndex] = 0f;
                                    }
                                }
    
                                // Payload bytes start after the prefix and the length bytes: index
                                // 3 for "!OF" and index 4 for "!QF", which carries two length
                                // bytes.
                                int dataStart = 3;
                                if (response[1] == 'Q') {
                                    dataStart = 4;
                                }

                                for (index = first; index < frameLength; index++)
                                {
                                    // A line break is inserted every 16 values, and for expansion
                                    // models also at each index that is a multiple of 81. The
                                    // column restarts after either break.
                                    if ((column % 16) == 0 &&
                                        !dump.EndsWith(System.Environment.NewLine))
                                    {
                                        dump += System.Environment.NewLine;
                                        column = 0;
                                    }
                                    else if (IsExpansionModel() &&
                                        (index % 81) == 0 &&
                                        !dump.EndsWith(System.Environment.NewLine))
                                    {
                                        dump += System.Environment.NewLine;
                                        column = 0;
                                    }

                                    // Value bytes are read from index + dataStart, so element
                                    // `first` comes from character first + dataStart of the
                                    // response.
                                    int value = Convert.ToInt32(response[index + dataStart]);

                                    // Each byte is read as two's complement and halved, so 200
                                    // becomes -56 and is stored as -28.0, while 5 becomes 2.5.
                                    if (value > 127)
                                    {
                                        value = -(256 - value);
                                    }

                                    if (value != 0) {
                                        allZero = false;
                                    }

                                    calibrationTable[index - first] = ((float)value / 2);
                                    dump += calibrationTable[index - first].ToString("0.0");

                                    if (index < (frameLength - 1))
                                    {
                                        dump += ", ";
                                    }

                                    column++;
                                }

                                dump += System.Environment.NewLine;

                                RaiseProbeCompleted(new System.EventArgs());

                                Log(dump, true);

                                // A payload of all zeros produces only a warning in the log. The
                                // zero table is still kept and ProbeCompleted has already been
                                // raised.
                                if (allZero)
                                {
                                    Log("EXPANSION DATA: Not sending exp. packets?", true);
                                }
                            }
                        }

                        #endregion
                        #region reset analyzer

                        else if (response.Length > 18 && response.StartsWith("!00000000000000010000"))
                        {
                            // The reset packet clears frame state and shared state, then reports
                            // the connection as closed, in that order.
                            ResetFrameState(false);
                            ClearState();
                            RaiseConnectionClosed(new System.EventArgs());
                        }

                        #endregion
                        #region single analyzer config packet

                        else if (response.Length > 5 && response.StartsWith("!QSA0"))
                        {
                            Log("Received single analyzer config packet " + response, true);
                            // The main model is three decimal characters at index 6, so "004"
                            // becomes 4 before the cast. The firmware text is the five characters
                            // starting at index 14.
                            SetMainModel((LicenseManager.ModelType)Convert.ToUInt16(response.Substring(6, 3)));

                            firmwareVersion = response.Substring(14, 5);
                            EndCapture();

                            LogCurrentState();

                            RaiseSignalUpdated(new System.EventArgs());
                        }

                        #endregion
                        #region dual analyzer config packet

                        else if (response.Length > 5 && response.StartsWith("!QDA0"))
                        {
                            Log("Received dual analyzer config packet " + response, true);
                            SetMainModel((LicenseManager.ModelType)Convert.ToUInt16(response.Substring(6, 3)));
                            SetSubModel((LicenseManager.ModelType)Convert.ToUInt16(response.Substring(10, 3)));

                            // The dual config also reads the sub-model from index 10. isEnabled
                            // becomes true only when that sub-model is the expansion generator
                            // type, which switches the generator branches to the dBm path.
                            isEnabled = deviceSubModel == LicenseManager.ModelType.MODEL_RFGEN_EXPANSION;
                            firmwareVersion = response.Substring(14, 5);
                            EndCapture();

                            LogCurrentState();

                            RaiseSignalUpdated(new System.EventArgs());
                        }

                        #endregion
                        #region spectrum switch state

                        else if (response.Length > 5 && response.StartsWith("!SASS"))
                        {
                            // A '1' at index 5 sets hasModel and a '0' sets isOpen. Any other
                            // character clears both flags.
                            hasModel = (response[5] == '1');
                            isOpen = (response[5] == '0');

                            Log(response, true);
                        }

                        #endregion
                        #region generator switch state
                        else if (response.Length > 3 && response.StartsWith("!SAGS"))
                        {
                            // The same decoding of the character at index 5, applied to hasSession
                            // and isStarted.
                            hasSession = (response[5] == '1');
                            isStarted = (response[5] == '0');
                            Log(response, true);
                        }

                        #endregion
                        #region power meter threshold

                        else if (response.Length > 4 && response.StartsWith("!PT"))
                        {
                            try
                            {                            
                                // Substring(4) skips the prefix and the character at index 3. Each
                                // comma-separated value is divided by 10, so "250" gives 25.0 %.
                                // Values outside 10–50 are logged but kept, and parse errors are
                                // caught here instead of ending the pass.
                                string[] thresholds = response.Substring(4).Split(',');

                                lowerBound = (Convert.ToDouble(thresholds[0], System.Globalization.CultureInfo.InvariantCulture) / 10);
                                upperBound = (Convert.ToDouble(thresholds[1], System.Globalization.CultureInfo.InvariantCulture) / 10);

                                Log("Power meter ch1 threshold: " + lowerBound.ToString("0.0") + "%", true);
                                Log("Power meter ch2 threshold: " + upperBound.ToString("0.0") + "%", true);

                                // The range checks only log; the out-of-range value has already
                                // been stored.
                                if (lowerBound > 50.0 || lowerBound < 10.0)
                                {
                                    Log("PM CH1 threshold is outside of expected range", true);
                                }

                                if (upperBound > 50.0 || upperBound < 10.0)
                                {
                                    Log("PM CH2 threshold is outside of expected range", true);
                                }

                                Log(response, true);
                            }
                            catch (Exception ex)
                            {
                                Log("Parsing !PT threw: " + response + " " + ex.ToString(), true);
                            }
                        }

                        #endregion
                        #region zero span center frequency threshold response

                        else if (response.Length > 9 && response.StartsWith("!ZT"))
                        {
                            try
                            {
                                // Both values are integers. Thresholds outside 300–400 and offsets
                                // outside -100 to 100 are only logged.
                                string[] values = response.Substring(4).Split(',');

                                endIndex = Convert.ToInt32(values[0]);
                                sampleLimit = Convert.ToInt32(values[1]);

                                if (endIndex > 400.0 || endIndex < 300.0)
                                {
                                    Log("ZS CF Threshold outside of expected range", true);
                                }

                                if (sampleLimit > 100.0 || sampleLimit < -100.0)
                                {
                                    Log("ZS CF Offset outside of expected range", true);
                                }

                                Log(response, true);
                            }
                            catch (Exception ex)
                            {
                                Log("Parsing !ZT threw: " + response + " " + ex.ToString(), true);
                            }
                        }

                        #endregion
                        #region zero span threshold response

                        else if (response.Length > 9 && response.StartsWith("!ZA"))
                        {
                            try
                            {
                                string[] values = response.Substring(4).Split(',');

                                startIndex = Convert.ToInt32(values[0]);
                                // The second value is divided by 4, so "-80" gives -20.0. A result
                                // outside -35 to -10 is only logged.
                                noiseLevel = (Convert.ToDouble(values[1], System.Globalization.CultureInfo.InvariantCulture) / 4);

                                Log("ZS Threshold: " + noiseLevel.ToString("0.0") + ", Timeout: " + startIndex.ToString(), true);

                                if (noiseLevel > -10.0 || noiseLevel < -35.0)
                                {
                                    Log("ZS Threshold is outside of expected range", true);
                                }

                                Log(response, true);
                            }
                            catch (Exception ex)
                            {
                                Log("Parsing !ZA threw: " + response + " " + ex.ToString(), true);
                            }
                        }

                        #endregion
                        #region spectrum config packet and cw amplitude capture begin

                        else if (response.Length > 4 && (response.StartsWith("!OP") || response.StartsWith("ODP")))
                        {
                            // "!OP" puts one big-endian code into codeBuffer[3] and sets flagB.
                            // "ODP" puts three codes into codeBuffer[0..2] and reads two more
                            // bytes.
                            if (response.StartsWith("!OP"))
                            {
                                byte[] headerBytes = System.Text.Encoding.GetEncoding(28591).GetBytes(response.Substring(4));
                                codeBuffer[3] = (ushort)((headerBytes[0] << 8) | headerBytes[1]);
                                Log("CW Sensor Calibration Header " + codeBuffer[3].ToString("X"), true);
                                flagB = true;
                            }
                            else
                            {
                                // The eight characters after the prefix become bytes that are
                                // paired big-endian. Bytes 6 and 7 stay single, as the minimum
                                // valid count and the null indicator.
                                byte[] headerBytes = System.Text.Encoding.GetEncoding(28591).GetBytes(response.Substring(4));
                                codeBuffer[0] = (ushort)((headerBytes[0] << 8) | headerBytes[1]);
                                codeBuffer[1] = (ushort)((headerBytes[2] << 8) | headerBytes[3]);
                                codeBuffer[2] = (ushort)((headerBytes[4] << 8) | headerBytes[5]);
                                byte minValid = headerBytes[6];
                                byte nullIndicator = headerBytes[7];

                                Log("Received SA Header - CFStart: " + codeBuffer[0].ToString("X") + " | " + codeBuffer[1].ToString("X") + " | " + codeBuffer[2].ToString("X") + " | " + minValid.ToString("X2") + " | " + nullIndicator.ToString("X2"), true);
                                flagA = true;

                                #region custom configuration analyzer frequency report

                                // When "!OSS" has switched hasCalibration on, a non-zero null
                                // indicator or a minimum below 2 clears isValidSerial. Without it,
                                // rangeIndex is forced to 0.
                                if (hasCalibration)
                                {
                                    if(nullIndicator != 0)
                                    {
                                        isValidSerial = false;
                                        Log("CONFIG ERROR: NULL_INDICATOR is not cleared", true);
                                    }

                                    rangeIndex = minValid;

                                    // Only isValidSerial is cleared here. rangeIndex keeps the
                                    // received value.
                                    if (rangeIndex < 2)
                                    {
                                        Log("WARNING: CONFIG MIN_VALID IS " + rangeIndex.ToString() + " SHOULD BE 2-4! FORCING TO " + 2.ToString() + ".", true);
                                        isValidSerial = false;
                                    }

                                    else
                                    {
                                        Log("MIN_VALID: " + rangeIndex.ToString(), true);
                                    }
                                }
                                else
                                {
                                    rangeIndex = 0;
                                }

                                #endregion
                            }

                            // The calibration checks run after either header kind. A CFSTOP code
                            // (codeBuffer[1]) that differs from the calibration header code
                            // (codeBuffer[3]) clears isValidSerial.
                            if (AreFlagsSet())
                            {
                                if (codeBuffer[1] != codeBuffer[3])
                                {
                                    Log("CONFIG ERROR: CFSTOP supplied does not match CAL header!", true);
                                    isValidSerial = false;
                                }

                                if (hasCalibration)
                                {
                                    // With custom configuration, a zero start code or a zero
                                    // calibration code also clears isValidSerial.
                                    if (codeBuffer[0] == 0 || codeBuffer[3] == 0)
                                    {
                                        Log("CONFIG ERROR: CALIBRATION FREQ RANGE does not match CFSTART supplied!", true);
                                        isValidSerial = false;
                                    }
                                }
                            }
                        }

                        #endregion
                        #region jitter test results

                        else if (response.Length > 6 && response.StartsWith("*Ant"))
                        {
                            try
                            {
                                // timestampA counts every "*Ant" packet since the last spectrum
                                // request. The first 20 are discarded, and it is incremented after
                                // the check even for discarded packets.
                                if (timestampA < 20)
                                {
                                    Log(response + "Throwing away packet to prevent transients...", true);
                                }
                                else
                                {
                                    // Only packets shorter than 20 characters are parsed. The
                                    // comma-separated values start at index 7 and are added to
                                    // three running sums.
                                    if (response.Length < 20)
                                    {
                                        string[] values = response.Substring(7, response.Length - 7).Split(',');
                                        uint txPower = Convert.ToUInt32(values[0]);
                                        uint rssi = Convert.ToUInt32(values[1]);
                                        uint temperature = Convert.ToUInt32(values[2]);

                                        timestampB += txPower;
                                        timestampC += rssi;
                                        timestampD += temperature;

                                        // Each time the counter is a multiple of 100, the three
                                        // sums are logged divided by 100 and then reset. A sum of
                                        // 1500 logs 15.
                                        if ((timestampA % 100) == 0)
                                        {
                                            string summary = "AFD-264 & Charlie: TX Power: " + (timestampB / 100).ToString() + ", " + (timestampC / 100).ToString() + ", " + (timestampD / 100).ToString();

                                            timestampB = 0;
                                            timestampC = 0;
                                            timestampD = 0;

                                            Log(summary + " (Tx Power, RSSI, and Temp are post-mean average)", true);
                                        }
                                    }
                                }
                                timestampA++;
                            }
                            catch (Exception ex)
                            {
                                Log("Parsing *Ant threw: " + response + " " + ex.ToString(), true);
                            }
                        }

                        #endregion
                        #region oscilloscope status

                        else if (response.Length > 6 && response.StartsWith("!OSS"))
                        {
                            // The characters at indexes 5 and 6 each equal '1' or not.
                            // hasCalibration then switches on the checks applied to "ODP" headers.
                            hasCalibration = (response[5] == '1');
                            hasCalibrationAlt = (response[6] == '1');

                            if (hasCalibration)
                            {
                                Log("Custom Hardware Configuration Set", true);
                            }
                        }

                        #endregion
                        #region sa range selection

                        else if (response.Length > 2 && response.StartsWith("!I"))
                        {
                            var previousMode = connectionMode;
                            // The character at index 2 minus 48 turns an ASCII digit into its
                            // value, so '2' becomes 2. A character below '0' makes Convert.ToByte
                            // throw, which ends the pass through the outer catch.
                            byte inputIndex = Convert.ToByte(response[2] - 48);
                            // Only indices below Total_Inputs are accepted. Anything else is
                            // logged and connectionMode stays unchanged.
                            if (inputIndex < Convert.ToByte(TraceData.InputAttenuation.Total_Inputs)) 
                            {
                                connectionMode = (TraceData.InputAttenuation)inputIndex;
                                Log("IN: " + connectionMode.ToString(), true);

                                // The event and the INPUT_STAGE entry fire only on a real change,
                                // not when the device repeats the current stage.
                                if (connectionMode != previousMode)
                                {
                                    RaiseNoiseUpdated(new EventArgs());
                                    AppendLog(Command.INPUT_STAGE, connectionMode.ToString());
                                }
                            }
                            else
                            {
                                Log("INVALID INPUT STAGE: " + inputIndex.ToString(), true);
                            }
                        }

                        #endregion
                        #region sa preamp selection

                        else if (response.Length > 3 && response.StartsWith("!1A"))
                        {
                            // The character code at index 3 is cast to a TraceType. The false
                            // second argument here differs from the true passed when a spectrum
                            // request is applied.
                            UpdateHoldMode((TraceData.TraceType)Convert.ToByte(response[3]), false);
                            Log("Preamp: " + holdMode.ToString(), true);
                        }

                        #endregion
                        #region sniffer packet

                        else if (response.Length > 2 && response.StartsWith("!BT"))
                        {
                            Log(response, true);
                        }

                        #endregion
                        #region sniffer generator configuration packet

                        else if (response.Length > 8 && response.StartsWith("#SNIFFER#"))
                        {
                            // Only these two exact strings select a known state. Any other text
                            // after "#SNIFFER#" sets INV.
                            if(response.Equals("#SNIFFER#NORMAL#"))
                            {
                                scanState = ScanState.NORM;
                            }
                            else if(response.Equals("#SNIFFER#QUICK#"))
                            {
                                scanState = ScanState.QUICK;
                            }
                            else
                            {
                                scanState = ScanState.INV;
                            }

                            Log(response, true);
                        }

                        #endregion
                        #region gps sentence

                        else if (response.Length > 2 && response.StartsWith("#") && !response.StartsWith("#GPS"))
                        {
                            // hasPendingFrame controls all verbose logging in this branch. The
                            // state changes below happen either way.
                            if (hasPendingFrame)
                            {
                                Log(response, true);
                            }

                            // The previous satellite text is kept so ErrorRaised fires only when
                            // this sentence changes it.
                            string previousSatellites = gpsSatellites;

                            // Any sentence starting "#G" other than an RMC sentence, or shorter
                            // than 7 characters, clears the site information.
                            if ((response.StartsWith("#G") && !response.StartsWith("#GNRMC") && !response.StartsWith("#GPRMC")) ||
                                response.Length < 7)
                            {
                                ClearSiteInfo();

                                if (hasPendingFrame)
                                {
                                    Log("GPS: OFF", true);
                                }
                            }
                            else if (response.Contains("*"))
                            {
                                // A sentence containing '*' is logged as a checksum error and
                                // TurnOff(true) is called. Nothing from it is parsed.
                                Log("CHECKSUM ERROR", true);
                                TurnOff(true);
                            }
                            else if (response.StartsWith("#GNRMC") || response.StartsWith("#GPRMC"))
                            {
                                try
                                {
                                    // Fields are split on commas. fields[1] is formatted as
                                    // hh:mm:ss plus the remainder, so "123519.00"
                                    // becomes "12:35:19.00".
                                    string[] fields = response.Split(',');

                                    if (fields.Length > 3)
                                    {
                                        gpsTime = fields[1].Substring(0, 2) + ":" + fields[1].Substring(2, 2) + ":" + fields[1].Substring(4);
                                        string position = fields[2];
                                        // The position field is split on its N or S letter.
                                        // "4807N01131" gives "4807N" and "01131", which
                                        // ParseCoordinates turns into gpsPosition.
                                        if(position.Contains('N') || position.Contains('S'))
                                        {
                                            char hemisphere = position.Contains('N') ? 'N' : 'S';
                                            string[] coordinates = position.Split(hemisphere);
                                            if (coordinates.Length == 2)
                                            {
                                                gpsLatitude = coordinates[0] + hemisphere;
                                                gpsLongitude = coordinates[1];

                                                gpsPosition = ParseCoordinates(gpsLatitude, gpsLongitude);
                                            }
                                            else {
                                                Log("Invalid Lat Measurement", true);
                                            }
                                        }
                                        else
                                        {
                                            Log("Invalid Lat Measurement", true);
                                        }
                                        // A "0" or "M" means zero satellites. Other values lose
                                        // their leading zeros, so "07" becomes "7".
                                        if(fields[3] == "0" || fields[3] == "M")
                                        {
                                            gpsSatellites = "0";
                                        }
                                        else
                                        {
                                            gpsSatellites = fields[3].TrimStart('0');
                                        }
                                        var satellites = Convert.ToUInt16(gpsSatellites);
                                        if (satellites >= 20) 
                                        { 
                                            if(gpsSatellites[1] == 0)
                                            { 
                                                gpsSatellites = gpsSatellites.ToCharArray()[0].ToString();
                                            }
                                            else
                                            {
                                                gpsSatellites = "2+"; 
                                            }
                                        }

                                        // ParseCoordinates signals out-of-range positions with the
                                        // text "BOUND ERROR". The site information is then cleared
                                        // after logging.
                                        if(gpsPosition.Equals("BOUND ERROR"))
                                        {
                                            Log("GPS OUTSIDE BOUNDS GEOFENCED SPECIFIED, " + gpsSatellites + " STATS INVALID, SELF LISTENING DISABLED!", true);
                                            ClearSiteInfo();
                                        }

                                        if (hasPendingFrame)
                                        {
                                            Log("Timestamp: " + gpsTime, true);
                                            Log("Latitude: " + gpsLatitude + " " + gpsLongitude, true);
                                            Log("Distance traveled in meters: " + gpsPosition, true);
                                            Log("Satellites: " + gpsSatellites, true);
                                        }

                                        if (fields.Length > 5)
                                        {
                                            // fields[4] is divided by 1000, so "12000" gives 12.
                                            // fields[5] is used only with more than 3 satellites
                                            // and becomes -1 otherwise.
                                            calculatedSpeed = (float)(Double.Parse(fields[4], System.Globalization.CultureInfo.InvariantCulture) / 1000);
                                            if(satellites > 3)
                                            {
                                                measuredSpeed = (float)Double.Parse(fields[5], System.Globalization.CultureInfo.InvariantCulture);
                                            }
                                            else
                                            {
                                                measuredSpeed = -1;
                                            }

                                            // Each of bits 1, 2, 4 and 8 adds one label. A value
                                            // of 5 sets bits 1 and 4, which gives two labels
                                            // joined by ", ".
                                            int flags = fields.Length > 6 ? Int32.Parse(fields[6]) : 0;

                                            var flagTexts = new List<string>();

                                            if ((flags & 1) != 0) {
                                                flagTexts.Add("Hopset: Usable" + (scanState != ScanState.NORM ? "" : string.Empty));
                                            }

                                            if ((flags & 2) != 0)
                                            {
                                                flagTexts.Add("Dwell Time: Exceeded");
                                            }

                                            if ((flags & 4) != 0)
                                            {
                                                flagTexts.Add("TX/RX Freq: Matching");
                                            }

                                            if((flags & 8) != 0)
                                            {
                                                flagTexts.Add("RSSI: Present");
                                            }

                                            gpsFlags = string.Join(", ", flagTexts);

                                            // Later tests overwrite earlier ones. With
                                            // calculatedSpeed 4 and 10 satellites both conditions
                                            // hold, and the low-satellite alarm wins.
                                            gpsConditionAlert = DetectorTypeCatalog.GetNoAlarm();
                                            if(calculatedSpeed <= 5 && satellites >= 8) 
                                            { 
                                                gpsConditionAlert = DetectorTypeCatalog.GetLowSpeedAlarm();
                                            }

                                            if(calculatedSpeed <= 15 && satellites >= 4)
                                            {
                                                gpsConditionAlert = DetectorTypeCatalog.GetLowSatelliteAlarm();
                                            }

                                            if (hasPendingFrame)
                                            {
                                                Log("Speed Calculated: " + calculatedSpeed.ToString(), true);
                                                Log("Speed Measured: " + measuredSpeed.ToString(), true);
                                                Log("Flags: " + gpsFlags, true);
                                                Log("Condition Alert: " + gpsConditionAlert, true);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        Log("MALFORMED PACKET " + response, true);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Log(ex.ToString() + " " + response, true);
                                }
                            }
                            else
                            {
                                Log("UNKNOWN MSG TYPE " + response, true);
                            }

                            if (!previousSatellites.Equals(gpsSatellites))
                            {
                                RaiseErrorRaised(new EventArgs());
                            }
                        }

                        #endregion
                        #region sa displayed frequency and amplitude

                        else if (response.Length > 2 && response.StartsWith("!DisF"))
                        {
                            // Every occurrence of "!DisF" is removed, and what remains is the
                            // reading text.
                            string payloadValue = response.Replace("!DisF", string.Empty);

                            #region power meter and continuous wave

                            // Power meter and CW readings are accepted only with no auto-stop,
                            // sensorInfo at MEASURE_NONE, and at most three characters containing
                            // no 'w' or '#'. Anything else is silently ignored.
                            if (operatingMode == TraceData.AnalyzerMode.MODE_POWER_METER || operatingMode == TraceData.AnalyzerMode.MODE_GEN_CW)
                            {
                                if (!autoStopFired &&
                                    sensorInfo == TraceData.MotionMode.MEASURE_NONE &&
                                    payloadValue.Length <= 3 &&
                                    !payloadValue.Contains('w') &&
                                    !payloadValue.Contains('#'))
                                {
                                    // The reading is a decimal byte from 0 to 255. Text that is
                                    // not a number throws and ends the pass. Its quarter plus
                                    // attenuation2 gives the level, so "120" with attenuation2 at
                                    // 0 gives 30.0.
                                    double rawLevel = Convert.ToByte(payloadValue);

                                    floorDb = ((rawLevel / 4) + attenuation2);

                                    int inputOffset = 0;
                                    // The input offset is added only when the input stage is not
                                    // the first one and an offset exists.
                                    if (connectionMode != 0 &&
                                        SupportsInputStage())
                                    {
                                        inputOffset = Convert.ToInt32(GetInputOffset());
                                    }

                                    var point = new FieldPointMessage((float)(floorDb + inputOffset), powerReading);
                                    leftChannel.Add(point);

                                    //log that new data packet is available
                                    hasNewData = true;
                                    RaiseStatusChanged(new EventArgs());

                                    UpdateRateEstimate(point.GetLength(), point.GetTimestamp());
                                }
                            }

                            #endregion
                            #region zero span

                            else if (operatingMode == TraceData.AnalyzerMode.MODE_ZERO_SPAN)
                            {
                                if (!autoStopFired &&
                                    sweepConfig == TraceData.DirectionMode.MEASURE_NONE &&
                                    payloadValue.Length <= 3 &&
                                    !payloadValue.Contains('w') &&
                                    !payloadValue.Contains('#'))
                                {
                                    // The byte is halved and negated, then raised by 10: "60"
                                    // gives -30 + 10 = -20. It goes to ApplyCorrection in
                                    // hundredths (-2000) and is divided back by 100.
                                    float level = (Convert.ToByte(payloadValue) / -2f);
                                    level += 10;
                                    level = TraceData.ApplyCorrection(startFrequency2, (short)(level * 100), connectionMode) / 100.0f;

                                    limitDbm = Convert.ToDouble(level, System.Globalization.CultureInfo.InvariantCulture);

                                    int inputOffset = 0;
                                    if (connectionMode != 0 &&
                                        SupportsInputStage())
                                    {
                                        inputOffset = Convert.ToInt32(GetInputOffset());
                                    }

                                    var value = new ValueStringParser((float)(limitDbm + inputOffset), startFrequency2);
                                    rightChannel.Add(value);

                                    //log that new data packet is available
                                    hasNewData = true;
                                    RaiseStatusChanged(new EventArgs());

                                    UpdateRateEstimate(value.GetLength(), value.GetTimestamp());
                                }
                            }

                            #endregion
                            #region other modes

                            else
                            {
                                // Readings in any other mode are only logged.
                                Log("Unexpected ADL444x packet received " + operatingMode.ToString() + " " + response, true);
                            }

                            #endregion
                        }

                        #endregion
                        #region offset table error indicator

                        else if (response.Length > 2 && response.StartsWith("!OTE") && startFrequency > 0.01)
                        {
                            // "!OTE" counts as a continuity error only while startFrequency
                            // exceeds 0.01. Otherwise the else-if chain continues, and the "!OT"
                            // branch below treats it as offset-table data.
                            hasContinuityError = true;
                        }

                        #endregion
                        #region offset table to verify

                        else if (response.Length > 2 && response.StartsWith("!OT"))
                        {
                            if (!autoStopFired)
                            {
                                // Records are added until calibrationData reports complete. The
                                // next "!OT" then sets autoStopFired, which also stops sweep and
                                // capture storage in the other branches.
                                if (!calibrationData.IsComplete())
                                {
                                    // The record's bit count is 8 × (length - 2), so a
                                    // 12-character response gives 80 bits. The rest of the
                                    // constructor arguments come from the sniffer and spectrum
                                    // settings.
                                    TraceRecord record = new TraceRecord(maxThreshold, referenceLevel, (ushort)(8 * (response.Length - 2)), counter, floorLevel);
                                    record.LoadFromString(response.Substring(2));

                                    calibrationData.AddRecord(record);

                                    RaiseScanCompleted(new System.EventArgs());
                                }
                                else
                                {
                                    autoStopFired = true;
                                    Log("Discarding late response from ADL4444 Offset Generator", true);
                                }
                            }
                        }

                        #endregion
                        #region oscilloscope bounds
                        else if (response.Length >= 16 && response.StartsWith("!OC"))
                        {
                            // A fresh 16-byte array replaces the previous key bytes whenever this
                            // packet arrives.
                            LicenseManager.KeyBytes = new byte[16];

                            // Each payload character is XORed with a key that starts at 35 and
                            // grows by 3 per byte, wrapping at 256 because of the byte cast. The
                            // first byte uses 35, the second 38, and so on.
                            byte xorKey = 35;
                            int keyIndex = 0;
                            string payload = response.Substring(2);
                            for (int i = 0; i < payload.Length; i++)
                            {
                                char keyChar = payload[i];
                                LicenseManager.KeyBytes[keyIndex] = Convert.ToByte(Convert.ToByte(keyChar) ^ xorKey);

                                xorKey = (byte)(xorKey + 3);
                                keyIndex++;
                            }
                            Log("Oscilloscope Bounds Received", true);
                        }
                        #endregion 
                        #region variable size packet handling

                        else if (isBusy && response.Length > 4 && response.StartsWith("ODA"))
                        {
                            // "ODA" is passed to NotifyLabel only while busy. When not busy it
                            // reaches the fallback log.
                            NotifyLabel(response);
                        }

                        #endregion
                        #region oscilloscope trigger data

                        else if (response.Length >= 6 && response.StartsWith("!OT"))
                        {
                            string triggerText = "OSC TRIG DATA: 0x";
                            string payload = response.Substring(2);
                            for (int i = 0; i < payload.Length; i++)
                            {
                                char dataChar = payload[i];
                                triggerText += Convert.ToByte(dataChar).ToString("X2") + " ";
                            }

                            Log(triggerText, true);
                        }

                        #endregion
                        #region oscilloscope 3x3 data

                        else if (response.Length >= 16 && response.StartsWith("!OE"))
                        {
                            try
                            {
                                // Key block errors are caught and logged here, so a bad block does
                                // not end the pass.
                                LicenseManager.ProcessKeyBlockA(response);
                            }
                            catch (Exception ex)
                            {
                                Log("!OE PARSING ERROR " + ex.ToString(), true);
                            }
                        }

                        #endregion
                        #region oscilloscope ascii data

                        else if (response.Length >= 16 && response.StartsWith("!OA"))
                        {
                            try
                            {
                                LicenseManager.ProcessKeyBlockB(response);
                            }
                            catch (Exception ex)
                            {
                                Log("!OA PARSING ERROR " + ex.ToString(), true);
                            }
                        }
                        #endregion
                        #region oscilloscope magnitude offsets from nf injection

                        else if (response.StartsWith("!OO"))
                        {
                            // Characters 4–6 are halved and negated as magnitudes. Characters 7–8
                            // are quartered as offsets, with cfBase at 0. A byte of 20 gives -10.0
                            // as a magnitude and 5.0 as an offset. The values are only logged.
                            int cfBase = 0;
                            float magnitude1 = Convert.ToByte(response[4]) / -2f;
                            float magnitude2 = Convert.ToByte(response[5]) / -2f;
                            float magnitude3 = Convert.ToByte(response[6]) / -2f;
                            float cfOffset1 = (Convert.ToByte(response[7]) / 4f) + cfBase;
                            float cfOffset2 = (Convert.ToByte(response[8]) / 4f) + cfBase;

                            Log("OSC MAG OFFSETS: " + magnitude1.ToString() + " " + magnitude2.ToString() + " " + magnitude3.ToString() + " CF OFFSETS: " + cfOffset1.ToString() + " " + cfOffset2.ToString() + " ", true);
                        }

                        #endregion
                        #region pm offset from nf injection

                        else if (response.StartsWith("!PO"))
                        {
                            // The same scaling as "!OO" for one magnitude and one offset, logged
                            // only.
                            float magnitudeOffset = Convert.ToByte(response[4]) / -2f;
                            float cfOffset = (Convert.ToByte(response[5]) / 4f) + 0;

                            Log("Injection Mag and CF Offsets: " + magnitudeOffset.ToString() + " CF OFFSETS: " + cfOffset.ToString() + " ", true);
                        }

                        #endregion
                        #region memory dump data

                        else if (response.Length >= 9 && response.StartsWith("!OD"))
                        {
                            // These are declared outside the try so the catch can log how far
                            // parsing got.
                            ushort blockIndex = 0;
                            ushort offset = 0;
                            ushort pageSize = 0;
                            uint address = 0;

                            try
                            {
                                // The memory type is the character code at index 3.
                                MemoryImage.MemoryType memoryType = (MemoryImage.MemoryType)Convert.ToByte(response[3]);

                                // The page size is (byte + 1) × 16, so 0 gives 16 bytes and 255
                                // gives 4096.
                                pageSize = (ushort)((Convert.ToByte(response[4]) + 1) * 16);
                                // The address is little-endian over characters 5–8. Codes 0x10,
                                // 0x20, 0, 0 give 0x2010 = 8208.
                                address = (UInt32)(Convert.ToByte(response[5]) + Convert.ToByte(response[6]) * 256u + Convert.ToByte(response[7]) * 65536u + Convert.ToByte(response[8]) * 16777216u);

                                // Memory is split into 4096-byte blocks. 8208 falls in block 2, at
                                // offset 0x010 in that block.
                                blockIndex = (ushort)(address / 4096);

                                MemoryImage block = null;
                                // The three flash variants share one block list and are normalized
                                // to MEM_FLASH before use. ElementAtOrDefault returns null past
                                // the end of a list, and an unlisted type leaves block null.
                                switch (memoryType)
                                {
                                    case MemoryImage.MemoryType.MEM_FLASH:
                                    case MemoryImage.MemoryType.MEM_FLASH_MB:
                                    case MemoryImage.MemoryType.MEM_FLASH_EXP:
                                        block = measurementBlocksA.ElementAtOrDefault(blockIndex);
                                        memoryType = MemoryImage.MemoryType.MEM_FLASH;
                                        break;

                                    case MemoryImage.MemoryType.MEM_RAM1:
                                        block = leftBlocks.ElementAtOrDefault(blockIndex);
                                        break;

                                    case MemoryImage.MemoryType.MEM_RAM2:
                                        block = measurementBlocksC.ElementAtOrDefault(blockIndex);
                                        break;
                                }
                                // The offset is the low 12 bits of the address, the position
                                // inside the 4096-byte block.
                                offset = (ushort)(address & 0xFFF);

                                // Rejects a missing block or a missing buffer, a page that would
                                // run past the block end, and a response too short to hold 9 +
                                // pageSize characters. The exception is caught below and logged
                                // with the indices.
                                if (block == null ||
                                    block.GetData() == null ||
                                    offset + pageSize > block.GetData().Length ||
                                    9 + pageSize > response.Length)
                                {
                                    throw new InvalidOperationException("Memory dump packet out of range for type " + memoryType.ToString());
                                }

                                block.SetAddress(address);
                                block.SetMemoryType(memoryType);
                                block.SetCount(pageSize);
                                // Unless the data is plain and the device is connected, each
                                // stored byte is XORed with 85. The response text itself is left
                                // unchanged.
                                byte xorMask = 85;

                                for (int i = 0; i < pageSize; i++)
                                {
                                    block.GetData()[i + offset] = Convert.ToByte(response[9 + i]);
                                    if (!IsPlainData() &&
                                        IsConnectedCheck(false)) {
                                        block.GetData()[i + offset] ^= xorMask;
                                    }
                                }
                                // The event text is "block|type", with the type as its numeric
                                // value, for example "2|" followed by that number.
                                RaisePacketReceived(new TextEventArgs(blockIndex.ToString() + "|" + System.Convert.ToInt32(memoryType).ToString()));

                                #region post processing

                                // The full block is hex-dumped only with debug logging or when
                                // isPortClosed is set.
                                if (AppEnvironment.IsNamedMachine() || isPortClosed)
                                {
                                    Log("BLOCK: " + block.GetAddress().ToString("X4") + " ORIGLEN: " + System.Environment.NewLine, true);
                                    Log(FormatHexDump(System.Text.Encoding.ASCII.GetString(block.GetData())), true);
                                }

                                // Only block 0 of flash or RAM1 carries header fields. In that
                                // block the offset equals the address, so each address below
                                // selects one fixed field.
                                bool isHeaderBlock = (memoryType == MemoryImage.MemoryType.MEM_FLASH || memoryType == MemoryImage.MemoryType.MEM_RAM1) && blockIndex == 0;

                                if (isHeaderBlock &&
                                    address == 10)
                                {
                                    // If the byte at offset 10 is 'B', the 16 bytes from there
                                    // become modelName.
                                    if (block.GetData()[10] == Convert.ToByte('B'))
                                    {
                                        modelName = string.Empty;
                                        for(int charIndex = 0; charIndex < 16; charIndex++)
                                        {
                                            modelName += Convert.ToChar(block.GetData()[10 + charIndex]);
                                        }
                                        Log("Boot ID String: " + GetFormattedMainSerial(), true);
                                    }
                                }
                                else if (isCalibrating &&
                                        isHeaderBlock &&
                                    (address >= 1024 && address <= 2048))
                                {
                                    if (deviceSubModel == LicenseManager.ModelType.MODEL_WSUB3G || IsExtendedModel())
                                    {
                                        // The table only grows. It is reallocated when it is
                                        // missing or smaller than this page, so a shorter later
                                        // page keeps the old tail values.
                                        if (calibrationTableAlt == null || calibrationTableAlt.Length < pageSize)
                                        {
                                            calibrationTableAlt = new float[pageSize];

                                            for (int fillIndex = 0; fillIndex < calibrationTableAlt.Length; fillIndex++)
                                            {
                                                calibrationTableAlt[fillIndex] = 0f;
                                            }
                                        }

                                        string psdText = "PSD:"; var allZero = true;

                                        // A first payload character of 0xff skips parsing
                                        // entirely, leaving allZero true, so the warning below is
                                        // logged.
                                        if (Convert.ToInt32(response[9]) != 0xff)
                                        {
                                            for (int index = 0; index < pageSize; index++)
                                            {
                                                if ((index % 16) == 0 &&
                                                    !psdText.EndsWith(System.Environment.NewLine))
                                                {
                                                    psdText += System.Environment.NewLine;
                                                }

                                                // Values come from the raw response text, not from
                                                // the XOR-processed block. Each one is read as a
                                                // signed byte and halved, as in the frequency
                                                // packet.
                                                int value = Convert.ToInt32(response[index + 9]);

                                                if (value > 127)
                                                {
                                                    value = -(256 - value);
                                                }

                                                if (value != 0)
                                                {
                                                    allZero = false;
                                                }

                                                calibrationTableAlt[index] = (value / 2f);

                                                // Which indices appear in the log depends on the
                                                // sub-model, but every index is stored in the table.
                                                bool isShown = false;
                                                if (deviceSubModel == LicenseManager.ModelType.MODEL_WSUB3G)
                                                {
                                                    isShown = (index < 81) ||
                                                      ((index >= 256) && (index < 337));
                                                }
                                                else if (IsSubModelPlusHigh())
                                                {
                                                    isShown = (index < 915);
                                                }
                                                else if (deviceSubModel == LicenseManager.ModelType.MODEL_2400_PLUS)
                                                {
                                                    isShown = index < 6;
                                                }

                                                if(isShown)
                                                { 
                                                    psdText += calibrationTableAlt[index].ToString("0.0");
                                                    if (index < (pageSize - 1))
                                                    {
                                                        psdText += ", ";
                                                    }
                                                }
                                            }

                                            Log(psdText, true);
                                        }

                                        if (allZero)
                                        {
                                            Log("WARNING: DID NOT SEE EXPECTED PSD DUMP", true);
                                        }

                                        RaiseProbeCompleted(new EventArgs());
                                    }
                                }
                                else if (isHeaderBlock && address == 42)
                                {
                                    // Field reads for addresses 42 through 240 also use the raw
                                    // response characters after index 9, not the block bytes.
                                    byte memoryLength = Convert.ToByte(Convert.ToChar(response.Substring(9, 1)));
                                    Log("!OD at base address mem2 input memory length " + memoryLength.ToString() + " at address 2a", true);
                                }
                                else if (isHeaderBlock && address == 46)
                                {
                                    // Four hex characters are parsed as a signed 16-bit value, so
                                    // "00FF" gives 255.
                                    short hexValue = Int16.Parse(response.Substring(9, 4), System.Globalization.NumberStyles.HexNumber);
                                    Log("!pR4< " + hexValue.ToString(), true);
                                }
                                else if (isHeaderBlock && address == 90)
                                {
                                    byte thresholdOffset = Convert.ToByte(Convert.ToChar(response.Substring(9, 1)));
                                    Log("Threshold offset from miles: " + thresholdOffset.ToString() + "%", true);
                                }
                                else if (isHeaderBlock && address == 50)
                                {
                                    string buildDate = response.Substring(9, 15);
                                    Log("Elf DATE and TIME: " + buildDate, true);
                                }
                                else if (isHeaderBlock && address == 70)
                                {
                                    string manufacturingDate = response.Substring(9, 20);
                                    Log("MANUFACTURING DATE: " + manufacturingDate, true);
                                }
                                else if (isHeaderBlock && address == 200)
                                {
                                    string calibrationDate = response.Substring(9, 16);
                                    Log("LAST CALIBRATION DATE: " + FormatCalibrationDate(calibrationDate), true);
                                }
                                else if (isHeaderBlock && address == 220)
                                {
                                    string calibrationComputer = response.Substring(9, 5);
                                    Log("LAST CALIBRATION COMPUTER: " + calibrationComputer, true);
                                }
                                else if (isHeaderBlock && address == 240)
                                {
                                    string calibrationUser = response.Substring(9, 16);
                                    Log("LAST CALIBRATION USER: " + calibrationUser, true); 
                                }

                                if (isPortClosed)
                                {
                                    Log("!OD at block: " + blockIndex.ToString() + " type: " + block.GetMemoryType().ToString(), true);
                                }

                                // isInverted is set after every dump packet that passed the range
                                // check.
                                isInverted = true;
                                #endregion
                            }
                            catch (Exception ex)
                            {
                                Log(" " + blockIndex.ToString() + " to " + offset.ToString() + " & " + address.ToString() + " = " + pageSize.ToString() + ex.ToString(), true);
                            }
                        }

                        #endregion
                        #region usb baud rate setting acknowledgement

                        else if (response.Length > 5 && response.StartsWith("*UBR"))
                        {
                            // Two hex digits at index 5. 0x07 selects 1,250,000 baud, 0x03 selects
                            // 2,500,000, and any other value falls back to 115,200. The port rate
                            // changes before the event is raised.
                            switch (Convert.ToByte(response.Substring(5, 2), 16))
                            {
                                case 0x07:
                                    serialPort.BaudRate = 1250000;
                                    break;

                                case 0x03:
                                    serialPort.BaudRate = 2500000;
                                    break;

                                default:
                                    serialPort.BaudRate = 115200;
                                    break;
                            }
                            Log("Changing USB Baudrate to: " + serialPort.BaudRate.ToString(), true);
                            OnGuideStarted(new System.EventArgs());
                        }

                        #endregion
                        #region bounded mode error count indicator

                        else if (response.Length > 5 && response.StartsWith("!DISC"))
                        {
                            // "!DISC" shares the continuity handling below.
                            hasContinuityError = true;
                        }

                        #endregion
                        #region consistency error count indicator

                        else if (response.Length > 5 && response.StartsWith("!COUNT"))
                        {
                            hasContinuityError = true;
                        }

                        #endregion
                        #region speed of light indicator

                        else if (response.Length > 5 && response.StartsWith("!AI10:"))
                        {
                            hasContinuityError = true;
                        }

                        #endregion
                        #region link status indicator

                        else if (response.Length > 5 && response.StartsWith("!ANT:"))
                        {
                            // The character at index 5 selects the link state. Any value other
                            // than '2' or '5' maps to LINK_OTHER.
                            if (response[5] == '2')
                            {
                                currentMode = LinkStatus.LINK_2;
                            }
                            else if (response[5] == '5')
                            {
                                currentMode = LinkStatus.LINK_5;
                            }
                            else
                            {
                                currentMode = LinkStatus.LINK_OTHER;
                            }
                            Log("Link status: " + response, true);
                        }

                        #endregion
                        #region fallback

                        else
                        {
                            // Fallback for strings that matched no prefix. An empty string is not
                            // logged here but still reaches the final Log call.
                            if (!string.IsNullOrEmpty(response))
                            {
                                // A response starting with NUL is cut to the text after its last
                                // NUL when that NUL lies beyond index 0, so "\0\0ABC" becomes
                                // "ABC". Otherwise it becomes empty. The trimmed text is what the
                                // final Log call records.
                                if (response[0] == (char)0)
                                {
                                    int lastNull = response.LastIndexOf((char)0);
                                    if (lastNull > 0)
                                    {
                                        response = response.Substring(lastNull + 1);
                                    }
                                    else
                                    {
                                        response = string.Empty;
                                    }
                                }

                                #region usb debugging

                                else if (response.StartsWith("*USB") && !extendedPayload)
                                {
                                    // Only the first "*USB" while extendedPayload is false
                                    // produces this message. Later ones fall to the default log.
                                    extendedPayload = true;
                                    Log("ZALRENIA Field Detection Length USB is currently disabled", true);
                                }

                                #endregion
                                #region default

                                else
                                {
                                    Log(response, true);
                                }

                                #endregion
                            }
                        }

                        #endregion

                        #region post-processing of common variables

                        // This runs after whichever string branch handled the item and acts on the
                        // flag set by the continuity branches.
                        if (hasContinuityError)
                        {
                            if (!isSmoothing)
                            {
                                // isSmoothing latches, so the help text is logged once while it
                                // stays set, whereas ConnectionOpened is raised for every
                                // continuity item.
                                isSmoothing = true;
                                Log("CONTINUITY CHECK ERROR: " + response, true);
                                Log("CONTINUITY IS A CHECK TO VERIFY THE INSTRUMENTS CONFIGURATION AND GENERATOR LINK IS STABLE. TO ENABLE, CONNECT THE RFETAB RF OUT 2 TO RFETAB RF IN 3/4 VIA AN SMA CABLE", true);
                                Log("JITTER IS A TEST TO EXAMINE THE STABILITY OF THE ANALYZERS LOCAL OSCILLOSCOPE, TO ENABLE, ENABLE TBG OFFSET IN QUERY", true);
                                Log("SPEED OF LIGHT IS A TEST USING AN INSTRUMENT OF OPPORTUNITY. TO ENABLE, CONNECT THE REMOTE ANTENNAS*SMA: JACK REVERSE POLARITY1! TO THE ZALRENIA PRO RF OUT PORT5.1", true);
                            }

                            RaiseConnectionOpened(new System.EventArgs());

                        }

                        // The single-argument Log records every string response after handling,
                        // even ones a branch already logged with the flag.
                        Log(response);

                        #endregion
                    }

                    #endregion
                } while (processAll &&
                         commandPort.GetOutgoingQueue().Count > 0);

                // Raised after the loop even when the queue was empty. It is skipped only when an
                // exception escaped the loop.
                OnProgressChanged(new System.EventArgs());
            }
            catch (Exception ex)
            {
                // The failure is logged with the last string handled. Items still queued stay for
                // the next call.
                Log("Analyze process threw: " + lastResponse + System.Environment.NewLine + ex.ToString(), true);
            }
        }
        // The result reflects only items handled in this call.
        return hasNewData;
    }
}
