/*
 * Drives a serial-connected analyzer and keeps the state its display reads. Loading a recording
 * fills resultQueue, leftChannel or rightChannel, and then one shared sequence runs: it sets the
 * display range from the value range (min−5, max+15), the start offset, the amplitude step, the
 * last sample index and the mode, and builds a label from the average time between traces.
 * ApplyTraceLabels turns header text into settings and is skipped while connected. RecordPeak
 * fills a 16-slot range table, which BuildPeakString encodes into a character string of sample
 * indices, and StartTracking turns the stored limits into a range-checked command. The serialPort
 * object is the lock for opening, closing, reopening and raw writes, and eventLog is the lock for
 * measurement snapshots.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

internal sealed partial class MountController : IDisposable
{
    /// <summary>
    /// Turns the header text of a loaded file into settings, and does nothing while a device is
    /// connected. Both texts are normalized first: one substring is swapped, the text is
    /// lowercased, a set of substrings is removed, and the result is split on '@'. Every setting is
    /// reset to its default before parsing. A short text therefore leaves defaults rather than
    /// values from an earlier file. No exception is caught here, so a non-numeric field makes
    /// double.Parse throw to the caller.
    /// </summary>
    private void ApplyTraceLabels(string configText, string modelText)
    {
        if (isConnected)
            return;

        if (!string.IsNullOrEmpty(configText))
        {
            string[] fields = configText.Replace(ObfuscatedStringCache.GetString(667409047), ObfuscatedStringCache.GetString(667376178)).ToLower()
                .Replace(ObfuscatedStringCache.GetString(667343227), string.Empty)
                .Replace(ObfuscatedStringCache.GetString(667343252), string.Empty)
                .Replace(ObfuscatedStringCache.GetString(667343418), string.Empty)
                .Replace(ObfuscatedStringCache.GetString(667343436), string.Empty)
                .Replace(ObfuscatedStringCache.GetString(667343262), string.Empty)
                .Replace(ObfuscatedStringCache.GetString(667343267), string.Empty)
                .Replace(ObfuscatedStringCache.GetString(667343446), string.Empty)
                .Replace(ObfuscatedStringCache.GetString(667343460), string.Empty)
                .Replace(ObfuscatedStringCache.GetString(667343464), string.Empty)
                .Replace(ObfuscatedStringCache.GetString(667343482), string.Empty)
                .Replace(ObfuscatedStringCache.GetString(667343501), string.Empty)
                .Replace(ObfuscatedStringCache.GetString(667343376), string.Empty)
                .Replace(ObfuscatedStringCache.GetString(667343395), string.Empty)
                .Replace(ObfuscatedStringCache.GetString(667408865), string.Empty)
                .Split(new char[] { '@' });
            // Defaults for when the config has fewer than six fields: zero levels and fixed span.
            this.referenceLevel = 0.0D;
            this.attenuation = 0.0F;
            this.noiseOffset = 0.0D;
            this.isFixedSpan = true;

            // Fields 5 to 8 hold the reference level, the attenuation, the noise offset and the
            // span flag, each read only if the text is that long. For example, eight fields ending
            // "…@-30@10@0" give a reference level of -30, an attenuation of 10 and a noise offset
            // of 0, and the span flag stays true.
            if (fields.Length >= 6)
            {
                if (fields.Length >= 6)
                    this.referenceLevel = double.Parse(fields[5], CultureInfo.InvariantCulture);
                if (fields.Length >= 7)
                    this.attenuation = (float)double.Parse(fields[6], CultureInfo.InvariantCulture);
                if (fields.Length >= 8)
                    this.noiseOffset = double.Parse(fields[7], CultureInfo.InvariantCulture);
                if (fields.Length >= 9)
                    this.isFixedSpan = fields[8].Equals(ObfuscatedStringCache.GetString(667341198));
            }
        }

        if (!string.IsNullOrEmpty(modelText))
        {
            // Same normalization as the config text, with one difference: every '-' also becomes
            // '@', so hyphenated parts split into separate fields. One substring is replaced by
            // the lowercase MODEL_NONE name, which ParseModelType can then read.
            string[] modelFields = modelText.Replace(ObfuscatedStringCache.GetString(667409047), ObfuscatedStringCache.GetString(667376178)).ToLower()
                .Replace('-', '@')
                .Replace(ObfuscatedStringCache.GetString(667343227), string.Empty)
                .Replace(ObfuscatedStringCache.GetString(667343519), string.Empty)
                .Replace(ObfuscatedStringCache.GetString(667343543), string.Empty)
                .Replace(ObfuscatedStringCache.GetString(667343558), string.Empty)
                .Replace(ObfuscatedStringCache.GetString(667343575), string.Empty)
                .Replace(ObfuscatedStringCache.GetString(667343588), string.Empty)
                .Replace(ObfuscatedStringCache.GetString(667343252), string.Empty)
                .Replace(ObfuscatedStringCache.GetString(667343600), LicenseManager.ModelType.MODEL_NONE.ToString().ToLower())
                .Replace(ObfuscatedStringCache.GetString(667408865), string.Empty)
                .Split(new char[] { '@' });

            // Model state is reset before parsing, so text with too few fields leaves no model
            // selected and isEnabled false.
            this.firmwareVersion = string.Empty;
            SetMainModel(LicenseManager.ModelType.MODEL_NONE);
            SetSubModel(LicenseManager.ModelType.MODEL_NONE);
            this.activeModel = LicenseManager.ModelType.MODEL_NONE;
            this.isEnabled = false;

            // Needs at least six fields. Field 1 is the firmware version, 2 the main model, 3 the
            // sub-model, 4 the center frequency and 5 the tertiary rate.
            if (modelFields.Length > 5)
            {
                string radio1, radio2;

                radio1 = modelFields[2];
                radio2 = modelFields[3];
                this.isEnabled = false;

                // A marker substring in the sub-model field sets isEnabled. The marker is then
                // stripped from both model fields so that ParseModelType sees bare model names.
                if (radio2.Contains(ObfuscatedStringCache.GetString(667342445).ToLower()))
                    this.isEnabled = true;
                radio1 = radio1.Replace(ObfuscatedStringCache.GetString(667342445).ToLower(), string.Empty);
                radio2 = radio2.Replace(ObfuscatedStringCache.GetString(667342445).ToLower(), string.Empty);

                // One specific main-model string is remapped to another before it is parsed.
                if (radio1.Equals(ObfuscatedStringCache.GetString(667343632)))
                {
                    radio1 = ObfuscatedStringCache.GetString(667343648);
                }

                SetMainModel(ParseModel(radio1));
                SetSubModel(ParseModel(radio2));
                // When the marker was present the sub-model becomes the active model; otherwise
                // the main model does.
                if (this.isEnabled)
                    this.activeModel = this.deviceSubModel;
                else
                    this.activeModel = this.deviceModel;
                this.firmwareVersion = modelFields[1];
                this.centerFrequency = double.Parse(modelFields[4], CultureInfo.InvariantCulture);
                LicenseManager.SetTertiaryRate(double.Parse(modelFields[5], CultureInfo.InvariantCulture));
                // The frequency offset is cleared on every successful model parse.
                this.frequencyOffset = 0.0D;
            }
        }
    }

    /// <summary>
    /// Always records the hold mode. With applyToDevice set, it goes on only for the MODEL_WSUB3G
    /// model or a wide-band model. If the device has sweep support and is not armed, any mode other
    /// than MAX_HOLD triggers a log, a 500 ms wait and Unpark. In every other case, switching to
    /// MAX_HOLD triggers a log, a 500 ms wait and Start. Each 500 ms wait blocks the calling
    /// thread.
    /// </summary>
    private void UpdateHoldMode(TraceData.TraceType traceType, bool applyToDevice)
    {
        this.holdMode = traceType;

        if (applyToDevice)
        {
            // The method continues only when the active model is MODEL_WSUB3G or IsWideBandModel
            // returns true.
            if (this.activeModel != LicenseManager.ModelType.MODEL_WSUB3G)
            {
                if (!IsSubModelPlusHigh())
                    return;
            }

            if (this.hasSweepSupport && !this.isArmed)
            {
                if (this.holdMode != TraceData.TraceType.MAX_HOLD)
                {
                    Log(ObfuscatedStringCache.GetString(667343665), false);
                    Thread.Sleep(500);
                    Unpark();
                }
            }
            else if (this.holdMode == TraceData.TraceType.MAX_HOLD)
            {
                Log(ObfuscatedStringCache.GetString(667343759), false);
                Thread.Sleep(500);
                Start();
            }
        }
    }

    /// <summary>
    /// Writes the first count bytes of buffer, and is a no-op when disconnected. It locks the same
    /// serialPort object that OpenPort, ClosePort and ReopenPort lock, so a write never overlaps an
    /// open or close. Write errors are only logged as debug text, and the caller gets no signal of
    /// failure.
    /// </summary>
    public void WriteRaw(byte[] buffer, int count)
    {
        if (!this.isConnected)
            return;
        try
        {
            Monitor.Enter(this.serialPort);
            this.serialPort.Write(buffer, 0, count);
        }
        catch (Exception ex)
        {
            Log(ObfuscatedStringCache.GetString(667343824) + ex.ToString(), true);
        }
        finally
        {
            Monitor.Exit(this.serialPort);
        }
    }

    /// <summary>
    /// Because of the Conditional attribute, calls to this method and the building of their
    /// arguments are dropped from builds without the DEBUG symbol.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG")]
    private void LogDebug(string message)
    {
        RaisePacketDelivered(new TextEventArgs(ObfuscatedStringCache.GetString(667343855) + message));
    }

    private void LogNothing(string message)
    {
    }

    /// <summary>
    /// Every log line leaves through RaisePacketDelivered. The isDebug flag only adds a fixed
    /// prefix, so listeners receive debug and normal text on the same event.
    /// </summary>
    private void Log(string message, bool isDebug)
    {
        if (isDebug)
        {
            RaisePacketDelivered(new TextEventArgs(ObfuscatedStringCache.GetString(667343855) + message));
        }
        else
        {
            RaisePacketDelivered(new TextEventArgs(message));
        }
    }

    /// <summary>
    /// Saves resultQueue with the current report and status text. The calibration table is passed
    /// only when includeCalibration is set, and null otherwise. The firmware and model strings
    /// passed here are the ones loaded files restore, so reloading a saved file keeps them.
    /// </summary>
    public bool SaveTrace(string path, bool includeCalibration)
    {
        CalibrationTable calibrationTable = null;
        if (includeCalibration)
            calibrationTable = this.calibration;
        return this.resultQueue.SaveToFile(path, this.BuildReport(), this.BuildStatusText(), calibrationTable, this.gpsPosition, this.gpsSatellites, this.altSerialCache, this.firmwareVersion);
    }

    /// <summary>
    /// Writes the left channel in the PowerMeter file version, the same channel and file version
    /// that LoadPowerMeterFile reads back.
    /// </summary>
    public bool ExportWifiScan(string path, bool includeCalibration)
    {
        if (includeCalibration)
            return this.GetLeftChannel().SaveRecording(BoundedRecordList.FileVersion.PowerMeter, path, this.BuildReport(), this.BuildStatusText(), this.calibration, this.gpsPosition, this.gpsSatellites);
        else
            return this.GetLeftChannel().SaveRecording(BoundedRecordList.FileVersion.PowerMeter, path, this.BuildReport(), this.BuildStatusText(), null, this.gpsPosition, this.gpsSatellites);
    }

    /// <summary>
    /// Writes the right channel in the ZeroSpan file version, the same channel and file version
    /// that LoadZeroSpanFile reads back.
    /// </summary>
    public bool ExportPowerScan(string path, bool includeCalibration)
    {
        if (includeCalibration)
            return this.GetRightChannel().SaveRecording(BoundedRecordList.FileVersion.ZeroSpan, path, this.BuildReport(), this.BuildStatusText(), this.calibration, this.gpsPosition, this.gpsSatellites);
        else
            return this.GetRightChannel().SaveRecording(BoundedRecordList.FileVersion.ZeroSpan, path, this.BuildReport(), this.BuildStatusText(), null, this.gpsPosition, this.gpsSatellites);
    }

    /// <summary>
    /// Refuses with false unless HasStrongSignal passes. Otherwise it wraps activeDevice in a
    /// one-trace set and writes it without calibration, and returns whether the write succeeded.
    /// </summary>
    public bool SaveRecord(string path)
    {
        if (!this.HasStrongSignal())
            return false;
        TraceSet traceSet = new TraceSet((ushort)1);
        traceSet.Add(this.activeDevice);
        return traceSet.SaveBinary(path, this.BuildReport(), this.BuildStatusText(), null, this.gpsPosition, this.gpsSatellites);
    }

    /// <summary>
    /// Reads a legacy binary file. The header, model, firmware, serial and error outputs are read
    /// but unused. On success the first trace becomes activeDevice; on failure activeDevice is left
    /// unchanged.
    /// </summary>
    private bool LoadBinaryTrace(string path)
    {
        bool loaded = false;
        TraceSet traceSet = new TraceSet((ushort)1);
        traceSet.SetMode(BoundedRecordList.FileVersion.Legacy);
        string headerText;
        string modelText;
        string firmwareText;
        string serialText;
        ushort errorCount;
        if (traceSet.ReadBinaryFile(path, out headerText, out modelText, out firmwareText, out serialText, out errorCount))
        {
            // The step is taken from the current view, GetStepSize, rather than from the file.
            traceSet.GetTrace(0).SetStep(GetStepSize());
            loaded = true;
            this.activeDevice = traceSet.GetTrace(0);
        }
        return loaded;
    }

    /// <summary>
    /// Reads a CSV file into a single profile. Blank lines and lines starting with a fixed prefix
    /// are skipped. Each remaining line is split by a regular expression, and only rows with at
    /// least two columns are kept. Column 0 is the frequency and column 1 the level. Any failure,
    /// such as fewer than two kept rows or an unparsable number, returns false and leaves
    /// activeDevice unchanged.
    /// </summary>
    public bool LoadCsvTrace(string path)
    {
        List<string[]> rows;
        ushort index;
        bool loaded = true;

        try
        {
            rows = new List<string[]>();
            foreach (string line in File.ReadAllLines(path))
            {
                if (!string.IsNullOrWhiteSpace(line) && !line.Trim().StartsWith(ObfuscatedStringCache.GetString(667386057)))
                {
                    string[] parts = Regex.Split(line, ObfuscatedStringCache.GetString(667343868));
                    if (parts.Length >= 2)
                        rows.Add(parts);
                }
            }

            if (rows.Count < 2)
                return false;

            double startFrequencyMhz = Convert.ToDouble(rows[0][0], CultureInfo.InvariantCulture);
            // Only the first and last frequencies are used, so rows are assumed to be evenly
            // spaced. For example, rows at 100, 100.5 and 101 give a start of 100 and a step of
            // (101−100)/2 = 0.5, with 3 samples.
            double stepMhz = (Convert.ToDouble(rows[rows.Count - 1][0], CultureInfo.InvariantCulture) - startFrequencyMhz) / (rows.Count - 1);
            SignalProfile profile = new SignalProfile(startFrequencyMhz, stepMhz, (ushort)rows.Count);

            index = 0;
            foreach (string[] row in rows)
            {
                string level = row[1];
                profile.SetSample(index, (float)Convert.ToDouble(level, CultureInfo.InvariantCulture));
                index++;
            }
            this.activeDevice = profile;
        }
        catch
        {
            loaded = false;
        }

        return loaded;
    }

    public CalibrationTable GetCalibration()
    {
        return this.calibration;
    }

    public bool HasCalibrationEntry(string key)
    {
        return this.calibration.Contains(key);
    }

    public float GetLimitValue(int index)
    {
        return this.calibration.GetValue(index);
    }

    /// <summary>
    /// Chooses the loader by extension. One extension loads into resultQueue in the Current format,
    /// another goes to LoadBinaryTrace, and any other path returns false. The first extension is
    /// the same one the power-meter and zero-span loaders require. Noise offset and attenuation are
    /// zeroed before the load, and ApplyTraceLabels may set them again from the header.
    /// </summary>
    public bool LoadTraceFile(string path)
    {
        SignalProfile profile;
        string configText = string.Empty;
        string modelText = string.Empty;

        if (EndsWithIgnoreCase(path, ObfuscatedStringCache.GetString(667395270)))
        {
            this.resultQueue.SetMode(BoundedRecordList.FileVersion.Current);
            this.noiseOffset = 0.0D;
            this.attenuation = 0.0F;
            string text;
            ushort code;
            if (this.resultQueue.LoadFile(path, out text, out code))
            {
                FileHeader header = this.resultQueue.GetHeader() ?? new FileHeader();
                // A nonzero code from the loader is logged together with the number of traces
                // read. The load still counts as a success.
                if (code > 0)
                    Log(string.Format(ObfuscatedStringCache.GetString(667343885), (object)code, (object)this.resultQueue.GetCount()), false);
                this.autoStopFired = true;
                this.isCaptureActive = true;
                configText = header.ConfigText ?? string.Empty;
                modelText = header.ModelText ?? string.Empty;

                // When the config text matches the pattern, its first capture group is parsed as
                // an invariant-culture number and becomes the queue's time base.
                var optRegex = new Regex(ObfuscatedStringCache.GetString(667343927), RegexOptions.IgnoreCase);
                var optMatch = optRegex.Match(configText);
                if (optMatch.Success)
                {
                    this.resultQueue.SetTimeBase(double.Parse(optMatch.Groups[1].Value, CultureInfo.InvariantCulture));
                }

                double minValue;
                double maxValue;
                // The display range is derived from the data range: the high setting (the floor)
                // is the minimum minus 5 and the low setting (the ceiling) is the maximum plus 15.
                // For example, data from -110 to -20 gives -115 and -5. ApplyTraceLabels runs after
                // the range is taken.
                this.resultQueue.GetValueRange(out maxValue, out minValue, this.calibration);
                this.ApplyTraceLabels(configText, modelText);
                this.SetPowerHighWithOffset(minValue - 5.0D);
                this.SetPowerLowWithOffset(maxValue + 15.0D);
                profile = this.resultQueue.GetTrace(0);
                this.SetStartOffsetWithCorrection(profile.GetStart());
                this.amplitudeOffset = profile.GetStep();
                // The trace index is set to the last sample of the first trace, its length minus
                // 1.
                this.SetDeviceAddress((ushort)(profile.GetLength() - 1));
                // A trace of standard length is shown in the Wi-Fi analyzer mode; any other length
                // in the spectrum analyzer mode.
                if (profile.IsStandardLength())
                    this.operatingMode = TraceData.AnalyzerMode.MODE_WIFI_ANALYZER;
                else
                    this.operatingMode = TraceData.AnalyzerMode.MODE_SPECTRUM_ANALYZER;
                this.altSerialNumber = profile.GetLength().ToString() + ObfuscatedStringCache.GetString(667343958);
                // With several traces, batteryLevel receives the average time between traces in
                // seconds: the span from the first to the last timestamp divided by count−1, where
                // TotalHours×3600 equals TotalSeconds. For example, 11 traces spanning 5 s give
                // 0.5. That is below 1, so the label shows 500 with one suffix. A span of 20 s
                // gives 2.0, shown as is with the other suffix. The label then ends with the
                // sample count.
                if (this.resultQueue.GetCount() > 1)
                {
                    this.batteryLevel = 0.0D;
                    TimeSpan timeSpan = this.resultQueue.GetTrace((ushort)(this.resultQueue.GetCount() - 1)).GetTimestamp() - profile.GetTimestamp();
                    this.batteryLevel = timeSpan.TotalHours * 3600.0D / (this.resultQueue.GetCount() - 1);
                    if (this.batteryLevel < 1.0D)
                        this.altSerialNumber = ObfuscatedStringCache.GetString(667343960) + (this.batteryLevel * 1000.0D).ToString(ObfuscatedStringCache.GetString(667398272)) + ObfuscatedStringCache.GetString(667343971) + this.altSerialNumber;
                    else
                        this.altSerialNumber = ObfuscatedStringCache.GetString(667343960) + this.batteryLevel.ToString(ObfuscatedStringCache.GetString(667386186)) + ObfuscatedStringCache.GetString(667343990) + this.altSerialNumber;
                }
            }
            else
            {
                Log(ObfuscatedStringCache.GetString(667343992) + text, false);
                return false;
            }
        }
        else
            return EndsWithIgnoreCase(path, ObfuscatedStringCache.GetString(667395715)) && this.LoadBinaryTrace(path);
        return true;
    }

    /// <summary>
    /// Follows the same display setup as a loaded file, but for an in-memory profile. The queue is
    /// replaced with this single trace, no header text is parsed, and noise offset and attenuation
    /// keep their values. A null source changes nothing.
    /// </summary>
    public void ApplyTrace(SignalProfile source)
    {
        if (source == null)
            return;
        this.resultQueue.SetSingleTrace(source);
        this.isCaptureActive = true;
        double minValue;
        double maxValue;
        this.resultQueue.GetValueRange(out maxValue, out minValue, this.calibration);
        this.SetPowerHighWithOffset(minValue - 5.0D);
        this.SetPowerLowWithOffset(maxValue + 15.0D);
        SignalProfile profile = this.resultQueue.GetTrace(0);
        this.SetStartOffsetWithCorrection(profile.GetStart());
        this.amplitudeOffset = profile.GetStep();
        this.SetDeviceAddress((ushort)(profile.GetLength() - 1));
        if (profile.IsStandardLength())
            this.operatingMode = TraceData.AnalyzerMode.MODE_WIFI_ANALYZER;
        else
            this.operatingMode = TraceData.AnalyzerMode.MODE_SPECTRUM_ANALYZER;
        this.altSerialNumber = profile.GetLength().ToString() + ObfuscatedStringCache.GetString(667343958);
        // The interval label is added only when the queue holds more than one trace, using the
        // same seconds-per-trace rule as LoadTraceFile.
        if (this.resultQueue.GetCount() <= 1)
            return;
        this.batteryLevel = 0.0D;
        TimeSpan timeSpan = this.resultQueue.GetTrace((ushort)(this.resultQueue.GetCount() - 1)).GetTimestamp() - profile.GetTimestamp();
        this.batteryLevel = timeSpan.TotalHours * 3600.0D / (this.resultQueue.GetCount() - 1);
        if (this.batteryLevel < 1.0D)
        {
            this.altSerialNumber = ObfuscatedStringCache.GetString(667343960) + (this.batteryLevel * 1000.0D).ToString(ObfuscatedStringCache.GetString(667398272)) + ObfuscatedStringCache.GetString(667343971) + this.altSerialNumber;
            return;
        }
        this.altSerialNumber = ObfuscatedStringCache.GetString(667343960) + this.batteryLevel.ToString(ObfuscatedStringCache.GetString(667386186)) + ObfuscatedStringCache.GetString(667343990) + this.altSerialNumber;
    }

    /// <summary>
    /// Accepts only the shared recording extension and loads it into leftChannel. Report and status
    /// text are read but unused, while the file's position and satellite strings replace gpsPosition
    /// and gpsSatellites so that a later export writes them back. The first record is cast to
    /// FieldPointMessage, and a record of another type throws out of this method. It sets
    /// powerReading, the power-meter mode and the same interval label as the trace loader.
    /// </summary>
    public bool LoadPowerMeterFile(string path)
    {
        FieldPointMessage point;
        string positionText;
        string satellitesText;
        string statusText = string.Empty;
        string reportText = string.Empty;
        positionText = string.Empty;
        satellitesText = string.Empty;
        if (EndsWithIgnoreCase(path, ObfuscatedStringCache.GetString(667395270)))
        {
            this.noiseOffset = 0.0D;
            this.attenuation = 0.0F;
            if (this.leftChannel.LoadRecording(path, out reportText, out statusText, out positionText, out satellitesText))
            {
                this.gpsPosition = positionText;
                this.gpsSatellites = satellitesText;
                this.autoStopFired = true;
                this.isCaptureActive = true;
                double minValue;
                double maxValue;
                // The false flag passed to GetValueRange differs from the resultQueue call;
                // otherwise the display range follows the same min−5 and max+15 rule.
                this.leftChannel.GetValueRange(out maxValue, out minValue, this.calibration, false);
                this.SetPowerHighWithOffset(minValue - 5.0D);
                this.SetPowerLowWithOffset(maxValue + 15.0D);
                point = (FieldPointMessage)this.leftChannel.GetAt(0);
                this.powerReading = point.Gain();
                this.SetStartOffsetWithCorrection(point.BaseOffset());
                this.amplitudeOffset = point.StepSize();
                // For recordings, the last sample index goes to deviceAddress rather than through
                // SetTraceIndex.
                this.deviceAddress = (ushort)(point.GetLength() - 1);
                this.operatingMode = TraceData.AnalyzerMode.MODE_POWER_METER;
                this.altSerialNumber = point.GetLength().ToString() + ObfuscatedStringCache.GetString(667343958);
                if (this.leftChannel.GetCount() > 1)
                {
                    this.batteryLevel = 0.0D;
                    TimeSpan timeSpan = this.leftChannel.GetAt((ushort)(this.leftChannel.GetCount() - 1)).GetTimestamp() - point.GetTimestamp();
                    this.batteryLevel = timeSpan.TotalHours * 3600.0D / (this.leftChannel.GetCount() - 1);
                    if (this.batteryLevel < 1.0D)
                        this.altSerialNumber = ObfuscatedStringCache.GetString(667343960) + (this.batteryLevel * 1000.0D).ToString(ObfuscatedStringCache.GetString(667398272)) + ObfuscatedStringCache.GetString(667343971) + this.altSerialNumber;
                    else
                        this.altSerialNumber = ObfuscatedStringCache.GetString(667343960) + this.batteryLevel.ToString(ObfuscatedStringCache.GetString(667386186)) + ObfuscatedStringCache.GetString(667343990) + this.altSerialNumber;
                }
            }
            else
                return false;
        }
        else
            return false;
        return true;
    }

    /// <summary>
    /// Mirrors LoadPowerMeterFile for rightChannel. The first record must be a ValueStringParser,
    /// its Gain goes to startFrequency2, and the mode becomes zero span.
    /// </summary>
    public bool LoadZeroSpanFile(string path)
    {
        ValueStringParser point;
        string positionText;
        string satellitesText;
        string statusText = string.Empty;
        string reportText = string.Empty;
        positionText = string.Empty;
        satellitesText = string.Empty;
        if (EndsWithIgnoreCase(path, ObfuscatedStringCache.GetString(667395270)))
        {
            this.noiseOffset = 0.0D;
            this.attenuation = 0.0F;
            if (this.rightChannel.LoadRecording(path, out reportText, out statusText, out positionText, out satellitesText))
            {
                this.gpsPosition = positionText;
                this.gpsSatellites = satellitesText;
                this.autoStopFired = true;
                this.isCaptureActive = true;
                double minValue;
                double maxValue;
                this.rightChannel.GetValueRange(out maxValue, out minValue, this.calibration, false);
                this.SetPowerHighWithOffset(minValue - 5.0D);
                this.SetPowerLowWithOffset(maxValue + 15.0D);
                point = (ValueStringParser)this.rightChannel.GetAt(0);
                this.startFrequency2 = point.Gain();
                this.SetStartOffsetWithCorrection(point.BaseOffset());
                this.amplitudeOffset = point.StepSize();
                this.deviceAddress = (ushort)(point.GetLength() - 1);
                this.operatingMode = TraceData.AnalyzerMode.MODE_ZERO_SPAN;
                this.altSerialNumber = point.GetLength().ToString() + ObfuscatedStringCache.GetString(667343958);
                if (this.rightChannel.GetCount() > 1)
                {
                    this.batteryLevel = 0.0D;
                    TimeSpan timeSpan = this.rightChannel.GetAt((ushort)(this.rightChannel.GetCount() - 1)).GetTimestamp() - point.GetTimestamp();
                    this.batteryLevel = timeSpan.TotalHours * 3600.0D / (this.rightChannel.GetCount() - 1);
                    if (this.batteryLevel < 1.0D)
                        this.altSerialNumber = ObfuscatedStringCache.GetString(667343960) + (this.batteryLevel * 1000.0D).ToString(ObfuscatedStringCache.GetString(667398272)) + ObfuscatedStringCache.GetString(667343971) + this.altSerialNumber;
                    else
                        this.altSerialNumber = ObfuscatedStringCache.GetString(667343960) + this.batteryLevel.ToString(ObfuscatedStringCache.GetString(667386186)) + ObfuscatedStringCache.GetString(667343990) + this.altSerialNumber;
                }
            }
            else
                return false;
        }
        else
            return false;
        return true;
    }

    /// <summary>
    /// Empties the limit list and moves the selection back to index 0.
    /// </summary>
    public void ResetSweep()
    {
        this.GetLimits().Clear();
        this.SetSelectedIndex(0);
    }

    /// <summary>
    /// Repacks the stored flags into the device layout. Stored bit 0 becomes bit 1, and stored bits
    /// 1 to 4 (mask 30) move up three places to bits 4 to 7. For example, 0x0B gives 2 | (0x0A
    /// &lt;&lt; 3) = 0x52. Stored bits 5 to 7 are dropped.
    /// </summary>
    public byte GetControlFlags()
    {
        byte flags = 0;
        if ((this.controlFlags & 1) == 1)
            flags = 2;
        flags |= (byte)((this.controlFlags & 30) << 3);
        return flags;
    }

    /// <summary>
    /// The inverse of GetControlFlags. Bits 4 to 7 move down to bits 1 to 4, and bit 1 becomes bit
    /// 0. For example, 0x52 gives 0x0A | 1 = 0x0B, and input bits 0, 2 and 3 are ignored.
    /// </summary>
    private void SetControlFlags(byte flags)
    {
        this.controlFlags = (byte)((flags & 240) >> 3);
        if ((flags & 2) != 2)
            return;
        this.controlFlags |= 1;
    }

    /// <summary>
    /// Advances a CRC-16 with polynomial 0x1021 by one byte, most significant bit first. The caller
    /// supplies the starting value and chains the result into the next call. For example, byte 0x80
    /// with crc 0 yields 0x9188.
    /// </summary>
    public static ushort ComputeCrc16(byte data, ushort crc)
    {
        for (ushort bit = 0; bit < 8; ++bit)
        {
            // Because of operator precedence, this reads (data >> (7 − bit)) & 1, so the data bits
            // are taken from the top bit down.
            ushort dataBit = Convert.ToUInt16((data >> 7 - bit & 1) == 1);
            ushort crcBit = Convert.ToUInt16((crc >> 15 & 1) == 1);
            // The shift on the ushort drops the old top bit. The polynomial is XORed in when that
            // dropped bit differs from the current data bit.
            crc <<= 1;
            if ((crcBit ^ dataBit) == 1)
                crc ^= 4129;
        }
        return crc;
    }

    /// <summary>
    /// Copies the start frequency, the span computed from the steps, and referenceLevel into the
    /// three slots of state, in that order.
    /// </summary>
    public void StoreSweepSettings()
    {
        this.state.SetStart(this.startFrequency);
        this.state.SetStop(this.GetSpanFromSteps());
        this.state.SetStep(this.referenceLevel);
    }

    /// <summary>
    /// Maps the operating mode to its display name. Modes not listed fall back to the same default
    /// text that text starts with.
    /// </summary>
    public string GetModeName()
    {
        string text = ObfuscatedStringCache.GetString(667344019);
        switch (this.operatingMode)
        {
            case TraceData.AnalyzerMode.MODE_SPECTRUM_ANALYZER:
                text = ObfuscatedStringCache.GetString(667344037);
                break;

            case TraceData.AnalyzerMode.MODE_WIFI_ANALYZER:
                text = ObfuscatedStringCache.GetString(667344046);
                break;

            case TraceData.AnalyzerMode.MODE_POWER_METER:
                text = ObfuscatedStringCache.GetString(667344049);
                break;

            case TraceData.AnalyzerMode.MODE_ZERO_SPAN:
                text = ObfuscatedStringCache.GetString(667344058);
                break;

            case TraceData.AnalyzerMode.MODE_GEN_CW:
                text = ObfuscatedStringCache.GetString(667344067);
                break;

            case TraceData.AnalyzerMode.MODE_GEN_SWEEP_AMP:
                text = ObfuscatedStringCache.GetString(667344080);
                break;

            case TraceData.AnalyzerMode.MODE_GEN_SWEEP_FREQ:
                text = ObfuscatedStringCache.GetString(667344100);
                break;

            case TraceData.AnalyzerMode.MODE_TRACKING:
                text = ObfuscatedStringCache.GetString(667344104);
                break;

            case TraceData.AnalyzerMode.MODE_SNIFFER:
                text = ObfuscatedStringCache.GetString(667344113);
                break;

            case TraceData.AnalyzerMode.MODE_TRANSMITTER:
                text = ObfuscatedStringCache.GetString(667344122);
                break;

            case TraceData.AnalyzerMode.MODE_FIELD_METER:
                text = ObfuscatedStringCache.GetString(667344131);
                break;

            default:
                text = ObfuscatedStringCache.GetString(667344019);
                break;
        }
        return text;
    }

    /// <summary>
    /// Clears the capture flag and empties resultQueue when it exists. OpenPort calls this so that
    /// data loaded from a file is dropped on connect.
    /// </summary>
    private void EndCapture()
    {
        this.isCaptureActive = false;
        this.resultQueue?.Reset();
    }

    /// <summary>
    /// Returns a clone taken under the eventLog lock. Callers can then read it while other code
    /// keeps changing the live log.
    /// </summary>
    public EventLog GetMeasurementSnapshot()
    {
        EventLog result = null;
        try
        {
            Monitor.Enter(this.eventLog);
            result = this.eventLog.Snapshot();
        }
        finally
        {
            Monitor.Exit(this.eventLog);
        }
        return result;
    }

    public bool HasMeasurements()
    {
        bool flag = false;
        try
        {
            Monitor.Enter(this.eventLog);
            flag = this.eventLog != null && this.eventLog.GetValidPointCount() > 0;
        }
        finally
        {
            Monitor.Exit(this.eventLog);
        }
        return flag;
    }

    /// <summary>
    /// Sets the count to zero under the same lock and keeps the log object itself.
    /// </summary>
    private void ResetMeasurementQueue()
    {
        try
        {
            Monitor.Enter(this.eventLog);
            this.eventLog.SetCount(0);
        }
        finally
        {
            Monitor.Exit(this.eventLog);
        }
    }

    /// <summary>
    /// Appends a frequency range to a table of 16 slots, which is allocated on first use; lowCode
    /// counts the filled slots. A new range is compared only with the last stored one, so ranges
    /// must arrive in ascending order. If it starts at or before the last stop, it either extends
    /// that stop or is dropped as contained. With a last range of [100,200], adding [150,250]
    /// widens it to [100,250], adding [120,180] is ignored, and adding [300,400] takes a new slot.
    /// Once all 16 slots are full, further ranges are only logged.
    /// </summary>
    public void RecordPeak(double startValue, double stopValue)
    {
        if (this.channelTable == null)
        {
            this.channelTable = new double[16][];
            for (int i = 0; i < 16; i++)
                this.channelTable[i] = new double[2];
        }

        if (this.lowCode < 16)
        {
            bool isNewPoint = true;
            bool hasAdjusted = false;
            if (this.lowCode > 0)
            {
                double previousStop = this.channelTable[this.lowCode - 1][1];
                if (startValue <= previousStop)
                {
                    if (stopValue > previousStop)
                    {
                        this.channelTable[this.lowCode - 1][1] = stopValue;
                        hasAdjusted = true;
                        Log(ObfuscatedStringCache.GetString(667344148) + this.lowCode.ToString() + ObfuscatedStringCache.GetString(667344170) + previousStop.ToString() + ObfuscatedStringCache.GetString(667344192) + stopValue.ToString(), true);
                    }
                    else
                    {
                        Log(ObfuscatedStringCache.GetString(667344203) + startValue.ToString() + ObfuscatedStringCache.GetString(667409047) + stopValue.ToString() + ObfuscatedStringCache.GetString(667344240) + (this.lowCode - 1).ToString(), true);
                        isNewPoint = false;
                    }
                }
            }
            if (isNewPoint && !hasAdjusted)
            {
                this.channelTable[this.lowCode][0] = startValue;
                this.channelTable[this.lowCode][1] = stopValue;
                Log(ObfuscatedStringCache.GetString(667344273) + this.lowCode.ToString() + ObfuscatedStringCache.GetString(667344317) + startValue.ToString() + ObfuscatedStringCache.GetString(667344192) + stopValue.ToString() + ObfuscatedStringCache.GetString(667344322), true);
                this.lowCode += 1;
            }
        }
        else
        {
            string text = ObfuscatedStringCache.GetString(667344341);
            ushort maxPoints = 16;
            Log(text + maxPoints.ToString(), true);
        }
    }

    /// <summary>
    /// Resets both counters and zeroes every slot. A table already allocated stays allocated.
    /// </summary>
    public void ClearPeaks()
    {
        this.lowCode = (ushort)0;
        this.highCode = (ushort)0;
        if (this.channelTable != null)
        {
            for (int j = 0; j < 16; j++)
            {
                this.channelTable[j] = new double[2];
                Array.Clear(this.channelTable[j], 0, 2);
            }
        }
    }

    /// <summary>
    /// A slot counts as used when either end is nonzero, so a range of exactly [0,0] cannot be told
    /// apart from an empty slot.
    /// </summary>
    private bool HasPeaks()
    {
        if (this.channelTable != null)
            return this.channelTable.Any(d => d[0] > 0.0 || d[1] > 0.0);
        return false;
    }

    /// <summary>
    /// Encodes the stored ranges that overlap the view as sample indices. A range is skipped when
    /// either end is zero, when its start is not below its stop, or when it lies outside the view.
    /// A kept range is clipped to the view, and its indices are first =
    /// ceil((start−viewStart)/step) and last = floor((stop−viewStart)/step). For example, with a
    /// view from 2400 to 2500, a step of 0.5 and a range of 2450–2460, this gives 100 and 120. Any
    /// exception, including a table that RecordPeak never allocated, yields an empty string.
    /// </summary>
    private string BuildPeakString(double viewStart, double viewStop, double step)
    {
        string text = string.Empty;
        try
        {
            bool found = false;
            // highCode is recounted here as the number of ranges emitted, and CheckPeakCount later
            // compares it with pointCount.
            this.highCode = (ushort)0;
            Log(ObfuscatedStringCache.GetString(667344401), true);
            for (int index = 0; index < 16; ++index)
            {
                double pointStart = this.channelTable[index][0];
                double pointStop = this.channelTable[index][1];
                Log(ObfuscatedStringCache.GetString(667344452) + (index + 1).ToString() + ObfuscatedStringCache.GetString(667418583) + pointStart.ToString() + ObfuscatedStringCache.GetString(667344192) + pointStop.ToString() + ObfuscatedStringCache.GetString(667344322), true);
                if (pointStart != 0.0 && pointStop != 0.0)
                {
                    if (pointStart < pointStop)
                    {
                        if (pointStop > viewStart && pointStart < viewStop)
                        {
                            double visibleStart = Math.Max(viewStart, pointStart);
                            double visibleStop = Math.Min(viewStop, pointStop);
                            ushort firstIndex = (ushort)Math.Ceiling((visibleStart - viewStart) / step);
                            ushort lastIndex = (ushort)Math.Floor((visibleStop - viewStart) / step);
                            byte firstHigh = (byte)(firstIndex >> 8);
                            byte firstLow = (byte)firstIndex;
                            byte lastHigh = (byte)(lastIndex >> 8);
                            byte lastLow = (byte)lastIndex;
                            found = true;
                            // Each index is written as two characters, high byte then low byte;
                            // 100 and 120 become characters 0, 100, 0, 120. Under the Latin-1
                            // encoding OpenPort sets, each character from 0 to 255 is written as
                            // one byte of the same value.
                            text = text + Convert.ToChar(firstHigh).ToString() + Convert.ToChar(firstLow).ToString() + Convert.ToChar(lastHigh).ToString() + Convert.ToChar(lastLow).ToString();
                            Log(ObfuscatedStringCache.GetString(667344464) + visibleStart.ToString() + ObfuscatedStringCache.GetString(667413025) + visibleStop.ToString() + ObfuscatedStringCache.GetString(667344499) + firstIndex.ToString() + ObfuscatedStringCache.GetString(667406277) + lastIndex.ToString() + ObfuscatedStringCache.GetString(667403166), true);
                            if (visibleStart <= viewStart && visibleStop >= viewStop)
                                Log(ObfuscatedStringCache.GetString(667344512) + viewStart.ToString() + ObfuscatedStringCache.GetString(667344192) + viewStop.ToString(), true);
                            ++this.highCode;
                        }
                        else
                            Log(ObfuscatedStringCache.GetString(667344560) + viewStart.ToString() + ObfuscatedStringCache.GetString(667344192) + viewStop.ToString() + ObfuscatedStringCache.GetString(667344322), true);
                    }
                    else
                        Log(ObfuscatedStringCache.GetString(667344647) + pointStart.ToString() + ObfuscatedStringCache.GetString(667413025) + pointStop.ToString() + ObfuscatedStringCache.GetString(667344672), true);
                }
            }
            // The prefix carries the number of emitted ranges minus one, so a single range is sent
            // as 0. An empty result means no range overlapped the view.
            if (found)
                text = ObfuscatedStringCache.GetString(667344730) + (this.highCode - 1).ToString(ObfuscatedStringCache.GetString(667344738)) + text;
        }
        catch (Exception ex)
        {
            Log(ObfuscatedStringCache.GetString(667344747) + ex.ToString(), true);
            text = string.Empty;
        }
        return text;
    }

    public void CheckPeakCount()
    {
        if (this.highCode != this.pointCount)
            Log(ObfuscatedStringCache.GetString(667344798) + this.pointCount.ToString() + ObfuscatedStringCache.GetString(667344853) + this.highCode.ToString(), true);
    }

    public bool IsSweepRunning()
    {
        return this.configChanged;
    }

    public void SetSweepRunning(bool running)
    {
        this.configChanged = running;
    }

    /// <summary>
    /// True while a reset is pending or while tracking is refreshing. StartTracking sets
    /// isRefreshing and StopTracking clears it.
    /// </summary>
    public bool IsRefreshing()
    {
        if (!this.isResetting)
            return this.isRefreshing;
        else
            return true;
    }

    public ushort GetSampleCount2()
    {
        return this.deviceCode;
    }

    /// <summary>
    /// Reports isDisconnecting, which StartTracking sets to its scanning argument and StopTracking
    /// clears.
    /// </summary>
    public bool IsScanning()
    {
        return this.isDisconnecting;
    }

    public ushort GetSecondaryCount()
    {
        return this.deviceCodeAlt;
    }

    public double ConvertToDbm(double value)
    {
        return this.amplitudeCorrection.GetLimit(value, this.hasExtendedData, this.deviceType);
    }

    /// <summary>
    /// Limits a requested level. A floor of -60 always applies, silently. Below -40 the level is
    /// raised to -40 when clamp is set and flagged otherwise. The upper limit depends on
    /// GetPowerHighLevel: up to 1 gives 0, up to 10 gives 5, up to 3200 gives 15 silently, up to
    /// 3650 gives 10, up to 5200 gives 15 silently, and anything higher gives 0. A final cap of 10
    /// then applies to every band. For example, with a high level of 3000, a request of 20 and
    /// clamp false, the level drops silently to 15, is then flagged by the final check, and 15 is
    /// returned.
    /// </summary>
    public double ClampAmplitude(double level, bool clamp, out bool outOfRange)
    {
        outOfRange = false;
        if (level < -60.0D)
            level = -60.0D;
        if (level < -40.0D)
        {
            if (clamp)
                level = -40.0D;
            else
                outOfRange = true;
        }
        if (this.GetPowerHighLevel() <= 1.0D)
        {
            if (level > 0.0D)
            {
                if (clamp)
                    level = 0.0D;
                else
                    outOfRange = true;
            }
        }
        else if (this.GetPowerHighLevel() <= 10.0D)
        {
            if (level > 5.0D)
            {
                if (clamp)
                    level = 5.0D;
                else
                    outOfRange = true;
            }
        }
        else if (this.GetPowerHighLevel() <= 3200.0D)
        {
            if (level > 15.0D)
                level = 15.0D;
        }
        else if (this.GetPowerHighLevel() <= 3650.0D)
        {
            if (level > 10.0D)
            {
                if (clamp)
                    level = 10.0D;
                else
                    outOfRange = true;
            }
        }
        else if (this.GetPowerHighLevel() <= 5200.0D)
        {
            if (level > 15.0D)
                level = 15.0D;
        }
        else if (level > 0.0D)
        {
            if (clamp)
                level = 0.0D;
            else
                outOfRange = true;
        }
        if (level > 10.0D)
        {
            if (clamp)
                level = 10.0D;
            else
                outOfRange = true;
        }
        return level;
    }

    public bool HasSamples()
    {
        if (this.readings != null)
            return this.readings.Length != 0;
        else
            return false;
    }

    public AmplitudeCorrection GetAmplitudeTable()
    {
        return this.amplitudeCorrection;
    }

    /// <summary>
    /// Starts with a separator. When isEnabled is set it appends the battery value in a fixed
    /// format; otherwise it appends one of two markers, chosen by the extended-data flag, followed
    /// by the device type.
    /// </summary>
    private string BuildTrackingSuffix()
    {
        string suffix = ObfuscatedStringCache.GetString(667406277);
        if (this.isEnabled)
        {
            suffix += this.GetBatteryValue().ToString(ObfuscatedStringCache.GetString(667344871));
        }
        else
        {
            suffix = suffix + (this.GetHasExtendedData() ? ObfuscatedStringCache.GetString(667344881) : ObfuscatedStringCache.GetString(667344890)) + this.GetDeviceType().ToString();
        }
        return suffix;
    }

    /// <summary>
    /// Builds and sends a tracking command. Start and stop are in kHz and include noiseOffset, and
    /// the step is in Hz. For example, limits of 2400 and 2500 with 100 points give 2400000,
    /// 2500000 and a step of 1000000. The command is sent only when start is below stop and both
    /// lie from 23438 to 6000000 kHz; otherwise it is logged. The return value is true on every
    /// path.
    /// </summary>
    public bool StartTracking(bool scanning)
    {
        AppendLog(Command.START_TRACKING, string.Empty);
        bool isValid;
        uint startKhz;
        uint stopKhz;
        string command;
        bool result = true;
        // The counters and flags are set before validation, so a rejected command still leaves
        // isRefreshing true and, when scanning, the device cleared.
        this.deviceCode = (ushort)0;
        this.isDisconnecting = scanning;
        if (scanning)
            this.ClearDevice();
        this.isRefreshing = true;
        startKhz = (uint)((this.lowLimit + this.noiseOffset) * 1000.0);
        stopKhz = (uint)((this.offsetLevel + this.noiseOffset) * 1000.0);
        uint stepHz = (uint)(this.GetStepSize() * 1000000.0);
        isValid = true;
        if (startKhz >= stopKhz)
        {
            isValid = false;
            Log(ObfuscatedStringCache.GetString(667344899) + startKhz.ToString() + ObfuscatedStringCache.GetString(667409820) + stopKhz.ToString(), true);
        }
        if (startKhz > 6000000.0 || startKhz < 23438.0)
        {
            isValid = false;
            Log(ObfuscatedStringCache.GetString(667345012) + startKhz.ToString(), true);
        }
        if (stopKhz > 6000000.0 || stopKhz < 23438.0)
        {
            isValid = false;
            Log(ObfuscatedStringCache.GetString(667345076) + stopKhz.ToString(), true);
        }
        command = ObfuscatedStringCache.GetString(667345131) + startKhz.ToString(ObfuscatedStringCache.GetString(667343033)) + ObfuscatedStringCache.GetString(667406277) + stopKhz.ToString(ObfuscatedStringCache.GetString(667343033)) + ObfuscatedStringCache.GetString(667406277) + stepHz.ToString(ObfuscatedStringCache.GetString(667345151)) + this.BuildTrackingSuffix() + ObfuscatedStringCache.GetString(667345152);
        if (isValid)
        {
            this.SendCommand(command);
            this.hasFrame2 = true;
        }
        else
            Log(ObfuscatedStringCache.GetString(667345161) + command + ObfuscatedStringCache.GetString(667345202), true);
        return result;
    }

    /// <summary>
    /// Divides the span between lowLimit and offsetLevel by pointCount2. For example,
    /// (2500−2400)/100 gives 1.
    /// </summary>
    public double GetStepSize()
    {
        return (this.offsetLevel - this.lowLimit) / this.pointCount2;
    }

    /// <summary>
    /// Clears the tracking flags, flushes, marks auto-stop, waits 500 ms, and returns to the
    /// spectrum analyzer mode. The closing loop runs only if another thread sets isResetting again
    /// after it was cleared here. It then waits in 100 ms steps and, after 101 checks (about 10 s),
    /// clears the flag itself.
    /// </summary>
    public void StopTracking()
    {
        this.AppendLog(Command.STOP_TRACKING, string.Empty);
        this.isRefreshing = false;
        this.isDisconnecting = false;
        this.hasFrame2 = false;
        this.Flush();
        this.autoStopFired = true;
        Thread.Sleep(500);
        this.isResetting = false;
        this.operatingMode = TraceData.AnalyzerMode.MODE_SPECTRUM_ANALYZER;
        this.Log(ObfuscatedStringCache.GetString(667345228), false);
        int attempts = 0;
        while (this.isResetting)
        {
            Thread.Sleep(100);
            ++attempts;
            if (attempts > 100)
            {
                this.isResetting = false;
                break;
            }
        }
    }

    /// <summary>
    /// Asks the amplitude table for the upper limit at the current high level when connected, and
    /// returns 3 when offline. GetMinLevel likewise returns -40 offline, which matches the lower
    /// clamp in ClampAmplitude.
    /// </summary>
    public double GetMaxLevel()
    {
        if (this.isConnected)
            return this.GetAmplitudeTable().GetLimit(this.GetPowerHighLevel(), true, 3);
        else
            return 3.0D;
    }

    public double GetMinLevel()
    {
        if (this.isConnected)
            return this.GetAmplitudeTable().GetLimit(this.GetPowerHighLevel(), false, (byte)0);
        else
            return -40.0D;
    }

    public bool IsAutoConnect()
    {
        return this.autoConnect;
    }

    public void SetAutoConnect(bool enabled)
    {
        this.autoConnect = enabled;
    }

    /// <summary>
    /// Returns availablePorts as it was last filled; RefreshPorts updates it through
    /// LoadDeviceList. This call does no new scan.
    /// </summary>
    public string[] GetAvailablePorts()
    {
        return this.availablePorts;
    }

    /// <summary>
    /// Fills allowedDevices, not availablePorts. Splitting on new char[1] splits on the NUL
    /// character, so each name keeps only the text before its first NUL: "COM3\0x" becomes "COM3".
    /// </summary>
    private void LoadPortNames()
    {
        this.allowedDevices = System.IO.Ports.SerialPort.GetPortNames();
        for (int index = 0; index < this.allowedDevices.Length; ++index)
        {
            string[] parts = this.allowedDevices[index].Split(new char[1]);
            this.allowedDevices[index] = parts[0];
        }
    }

    /// <summary>
    /// Returns true when at least one port is listed. In verbose mode the names are logged joined
    /// by a separator, with the trailing one trimmed. Exceptions are logged and give false.
    /// </summary>
    public bool RefreshPorts(bool verbose)
    {
        try
        {
            this.LoadDeviceList(verbose);
            if (this.availablePorts != null && this.availablePorts.Length != 0)
            {
                if (verbose)
                {
                    string portList = string.Empty;
                    foreach (string port in this.availablePorts)
                        portList = portList + port + ObfuscatedStringCache.GetString(667408865);
                    Log(ObfuscatedStringCache.GetString(667345271) + portList.Trim(), true);
                }
                return true;
            }
            if (verbose)
                Log(ObfuscatedStringCache.GetString(667345309), true);
        }
        catch (Exception ex)
        {
            Log(ObfuscatedStringCache.GetString(667345395) + ex.Message, true);
        }
        return false;
    }

    /// <summary>
    /// Compiled into calls only when the UNIX_LIKE symbol is defined. The port name must consist
    /// solely of letters, digits, '_', '.', '/' and '-', or the method returns without running
    /// anything. It then runs a fixed program with the port name and baud rate as arguments and
    /// blocks until that program exits.
    /// </summary>
    [System.Diagnostics.Conditional("UNIX_LIKE")]
    private void RunProcess(string portName, int baudRate)
    {
        try
        {
            if (!Regex.IsMatch(portName ?? string.Empty, @"^[A-Za-z0-9_./\-]+$"))
                return;
            string arguments = string.Format(ObfuscatedStringCache.GetString(667345436), (object)portName, (object)baudRate);
            Log(ObfuscatedStringCache.GetString(667345451) + arguments, true);
            using (System.Diagnostics.Process process = new System.Diagnostics.Process())
            {
                process.EnableRaisingEvents = false;
                process.StartInfo.FileName = ObfuscatedStringCache.GetString(667345472);
                process.StartInfo.Arguments = arguments;
                process.Start();
                process.WaitForExit();
            }
        }
        catch (Exception ex)
        {
            Log(ex.Message, false);
            Log(ex.ToString(), true);
        }
    }

    /// <summary>
    /// An empty name returns at once and raises no events. isConnected and the license verification
    /// are cleared before the attempt, so a failed open leaves the controller disconnected. The
    /// port is set up under the serialPort lock. The baud rate changes only when it is not -1 and
    /// keepBaudRate is false. The settings are 8 data bits, no parity and one stop bit, with a 100
    /// ms read timeout.
    /// </summary>
    public void OpenPort(string portName, int baudRate, bool quiet, bool keepBaudRate)
    {
        if (string.IsNullOrEmpty(portName))
            return;
        this.isConnected = false;
        LicenseManager.SetVerified(false);
        try
        {
            Monitor.Enter(this.serialPort);
            if (baudRate != -1 && !keepBaudRate)
                this.serialPort.BaudRate = baudRate;
            this.serialPort.DataBits = 8;
            this.serialPort.StopBits = System.IO.Ports.StopBits.One;
            this.serialPort.Parity = System.IO.Ports.Parity.None;
            this.serialPort.PortName = portName;
            this.serialPort.ReadTimeout = 100;
            this.serialPort.WriteBufferSize = 1024;
            this.serialPort.ReadBufferSize = 8192;
            this.serialPort.Open();
            this.serialPort.Handshake = System.IO.Ports.Handshake.None;
            // Code page 28591 is Latin-1, which maps characters 0 to 255 one-to-one onto bytes, as
            // the index strings from BuildPeakString require.
            this.serialPort.Encoding = Encoding.GetEncoding(28591);
            this.isConnected = true;
            this.isOpened = true;
            this.AppendLog(Command.CONNECT, string.Empty);
            this.autoStopFired = false;
            // Connecting discards any recording loaded into resultQueue.
            this.EndCapture();
            this.connectionMode = TraceData.InputAttenuation.Direct;
            Log(ObfuscatedStringCache.GetString(667345483) + this.serialPort.PortName.ToString() + ObfuscatedStringCache.GetString(667403149) + this.serialPort.BaudRate.ToString() + ObfuscatedStringCache.GetString(667345509), false);
        }
        catch (Exception ex)
        {
            Log(ObfuscatedStringCache.GetString(667345514) + portName + ObfuscatedStringCache.GetString(667409820) + baudRate.ToString() + ObfuscatedStringCache.GetString(667356307) + ex.ToString(), true);
        }
        finally
        {
            Monitor.Exit(this.serialPort);
        }
        // The status event fires only when the baud rate was not being kept and the port is open.
        // SlewCompleted fires in every case after the 500 ms pause, even when the open failed.
        if (!keepBaudRate && this.serialPort.IsOpen)
            this.OnStatusChanged(new EventArgs());
        Thread.Sleep(500);
        if (this.isConnected)
            this.activeModel = LicenseManager.ModelType.MODEL_RFETABPRO;

        this.OnSlewCompleted(new EventArgs());
    }

    /// <summary>
    /// Sets the static instanceCount to true before taking the lock, then closes the port.
    /// isConnected is not changed here, and errors are only logged.
    /// </summary>
    public void ClosePort()
    {
        try
        {
            MountController.instanceCount = true;
            Monitor.Enter(this.serialPort);
            this.serialPort.Close();
        }
        catch (Exception ex)
        {
            Log(ObfuscatedStringCache.GetString(667345545) + ex.ToString(), true);
        }
        finally
        {
            Monitor.Exit(this.serialPort);
        }
    }

    /// <summary>
    /// Sets instanceCount back to false and reopens the same SerialPort object, which keeps the
    /// name and settings it had before it was closed.
    /// </summary>
    public void ReopenPort()
    {
        try
        {
            MountController.instanceCount = false;
            Monitor.Enter(this.serialPort);
            this.serialPort.Open();
        }
        catch (Exception ex)
        {
            Log(ObfuscatedStringCache.GetString(667345545) + ex.ToString(), true);
        }
        finally
        {
            Monitor.Exit(this.serialPort);
        }
    }
}
