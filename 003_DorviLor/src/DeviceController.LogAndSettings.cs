/*
 * Drives a serial-attached device: it builds framed text commands, writes them under a lock on the
 * serial port, polls for replies and acknowledgements, and keeps the channel, sweep and
 * calibration settings those commands carry. Nearly every command goes through WriteCommand, which
 * adds a prefix and a length character and drops the command while isConnected is false, so
 * Connect must succeed first. Connect may toggle latch bits on the port's device handle, opens the
 * port, waits for readiness and leaves output disabled. ReadResponse, WaitForReady and
 * WaitForAcknowledge poll that same port, sleeping between tries. Setters only change fields, and
 * the Select* and Send* methods resend the stored values, so setters must come before them.
 */
using Units;
using System;
using System.Globalization;
using System.IO.Ports;
using System.Management;
using System.Text;
using System.Threading;
using System.Windows.Forms;

internal sealed partial class DeviceController : IDisposable
{
	public void AppendLog(LogModule module, string text)
	{
		// Log lines are kept only while isSilent is set. They pile up in lastCommand, one line per
		// call, with the module name and text joined by a table separator.
		if (isSilent)
		{
			lastCommand = lastCommand + StringTable.Get(429724962) + module.ToString() + StringTable.Get(429746501) + text + Environment.NewLine;
		}
	}

	private void AppendStatusLine()
	{
		// Appends the model key and firmware version to the same lastCommand text that AppendLog
		// builds.
		lastCommand = lastCommand + StringTable.Get(429682057) + GetModelKey() + StringTable.Get(429746501) + firmwareVersion + Environment.NewLine;
	}

	public void SetPendingFlag(bool cancel)
	{
		// The store and the clock are both sized to deviceAddress + 1. The ushort cast means an
		// address of 65535 wraps to a size of 0.
		spectrumStore.SetCapacity((ushort)(deviceAddress + 1));
		spectrumStore.Clear();
		try
		{
			// The clock is reset under its own lock so that no other holder of that lock sees a
			// new position with an old size. The cancel flag is only ever set here, never cleared.
			Monitor.Enter(clock);
			clock.SetPosition(0);
			clock.SetSize((ushort)(deviceAddress + 1));
			if (cancel)
			{
				isCancelled = true;
			}
		}
		finally
		{
			Monitor.Exit(clock);
		}
	}

	public void FlushPending()
	{
		if (sweepBufferA != null && sweepBufferA.GetCount() > 0)
		{
			sweepBufferA.Clear();
		}
		if (outputBuffer != null && outputBuffer.GetCount() > 0)
		{
			outputBuffer.Clear();
		}
	}

	/// <summary>
	/// Builds the status texts and keeps a rolling average of the time between sweeps. Gaps under
	/// 600 s are added to a running total, and the average is recomputed every 10 gaps, or after
	/// the first gap when no average exists yet. Example: a first gap of 2 s gives an average of 2.
	/// If the next ten gaps then sum to 15 s, the average becomes 1.5.
	/// </summary>
	private void UpdateRateEstimate(uint sweepCount, DateTime timestamp)
	{
		hardwareId = timestamp.ToString(StringTable.Get(429732383));
		displayText = sweepCount.ToString() + StringTable.Get(429685538);
		deviceName2 = hardwareId + StringTable.Get(429729569) + displayText;
		TimeSpan elapsed = timestamp - lastUpdateTime;
		if (elapsed.TotalSeconds < 600.0)
		{
			retryCount++;
			keepAlive += elapsed;
			// The second test lets the very first gap set an average at once, so the display does
			// not wait for ten sweeps.
			if (retryCount >= 10 || (retryCount >= 1 && averageInterval <= 0.0))
			{
				averageInterval = keepAlive.TotalSeconds / (double)retryCount;
				retryCount = 0;
				keepAlive = TimeSpan.Zero;
			}
			if (averageInterval > 0.0)
			{
				deviceName2 = deviceName2 + StringTable.Get(429682053) + averageInterval.ToString(StringTable.Get(429731496)) + StringTable.Get(429682091);
				// Under one second the average is shown in milliseconds, and the sweep rate per
				// second is added. Example: 0.25 s shows 250 and a rate of 4.
				if (averageInterval < 1.0)
				{
					displayText = StringTable.Get(429685592) + (averageInterval * 1000.0).ToString(StringTable.Get(429726824)) + StringTable.Get(429685591) + displayText;
					deviceName2 = deviceName2 + StringTable.Get(429682086) + (1.0 / averageInterval).ToString(StringTable.Get(429731496));
				}
				else
				{
					displayText = StringTable.Get(429685592) + averageInterval.ToString(StringTable.Get(429731496)) + StringTable.Get(429685570) + displayText;
				}
			}
		}
		else
		{
			// A gap of 600 s or more is treated as a break in the run and discards the average, so
			// a pause does not distort the estimate.
			retryCount = 0;
			keepAlive = TimeSpan.Zero;
			averageInterval = 0.0;
		}
		lastUpdateTime = timestamp;
	}

	public string EstimateTimeRemaining()
	{
		string result = string.Empty;
		// Gives an empty string until at least one spectrum is stored and an average interval
		// exists.
		if (spectrumStore.GetCount() > 0 && averageInterval > 0.0)
		{
			// The count times the average is capped at the capacity times the average, and both
			// are rounded up to whole minutes. Example: an average of 2 s, a count of 45 and a
			// capacity of 100 give 90 s and 200 s, shown as 2 and 4.
			double totalSeconds = Math.Ceiling(averageInterval * (double)spectrumStore.GetCapacity());
			result = Math.Ceiling(Math.Min(Math.Ceiling(averageInterval * (double)spectrumStore.GetCount()), totalSeconds) / 60.0).ToString() + StringTable.Get(429746517) + Math.Ceiling(totalSeconds / 60.0).ToString() + StringTable.Get(429682115);
		}
		return result;
	}

	public string GetDisplayMessage()
	{
		// When no firmware version is known, or the port is not connected, a fixed table string is
		// returned in place of the stored message.
		if (string.IsNullOrEmpty(firmwareVersion) || !isConnected)
		{
			return StringTable.Get(429770362);
		}
		return lastMessage;
	}

	public void SetDisplayMessage(string message)
	{
		lastMessage = message;
	}

	public bool HasValidSerialNumber()
	{
		// Valid only when exactly 16 characters long and starting with a fixed table prefix.
		return alternateSerial.Length == 16 && alternateSerial.StartsWith(StringTable.Get(429682174));
	}

	public void WriteBytes(byte[] data, ushort length)
	{
		serialPort.Write(data, 0, (int)length);
	}

	public void DiscardInput()
	{
		if (serialPort.BytesToRead > 0)
		{
			serialPort.ReadExisting();
		}
	}

	public bool IsPortOpen()
	{
		return serialPort.IsOpen;
	}

	/// <summary>
	/// Returns 0 when a line starting with the expected prefix arrives, 1 when lines came but none
	/// matched before the time ran out, and 2 only if an exception is thrown before any line is
	/// checked. Waiting is done in 100 ms steps, so a timeout below 100 ms still makes one pass
	/// without sleeping.
	/// </summary>
	public int ReadResponse(int timeoutMs)
	{
		int result = 2;
		string line = string.Empty;
		try
		{
			// This takes the same serialPort lock as WriteCommand and SendTextChars, so a reply
			// cannot be read while a command is halfway through being written.
			Monitor.Enter(serialPort);
			int remaining = timeoutMs / 100;
			do
			{
				// Keeps sleeping while four or fewer bytes are buffered, so short fragments are
				// not read as a line too early.
				while (serialPort.BytesToRead <= 4 && remaining > 0)
				{
					Thread.Sleep(100);
					remaining--;
				}
				if (serialPort.BytesToRead > 0)
				{
					line = serialPort.ReadLine();
				}
				if (line.StartsWith(StringTable.Get(429682167)))
				{
					LogMessage(StringTable.Get(429682146), false);
					result = 0;
				}
				else
				{
					LogMessage(Environment.NewLine + StringTable.Get(429681950) + line, true);
					result = 1;
				}
			}
			while (result != 0 && remaining > 0);
		}
		catch (Exception ex)
		{
			LogMessage(StringTable.Get(429681934) + ex.ToString(), true);
			// Any read failure, such as a ReadLine timeout or a closed port, marks the device as
			// disconnected. WriteCommand then drops all later commands.
			isConnected = false;
		}
		finally
		{
			Monitor.Exit(serialPort);
		}
		return result;
	}

	public bool IsEnabled2()
	{
		return isRecording;
	}

	public ushort GetStepSize3()
	{
		return minGain;
	}

	public void SetStepSize(ushort value)
	{
		minGain = value;
	}

	public uint ComputeSweepRange()
	{
		// The span is the number of gaps between points times the step. Example: 11 points at step
		// 5 span 50.
		return ((uint)this.maxGain - 1u) * (uint)minGain;
	}

	public ushort GetPointCount()
	{
		return maxGain;
	}

	public void SetPointCount(ushort value)
	{
		maxGain = value;
	}

	public ushort GetDwellTime()
	{
		return minPulse;
	}

	public void SetDwellTime(ushort value)
	{
		minPulse = value;
	}

	public uint ComputeDwellRange()
	{
		// The same rule as ComputeSweepRange, applied to the repeat count and the dwell time.
		return ((uint)this.maxPulse - 1u) * (uint)minPulse;
	}

	public ushort GetRepeatCount()
	{
		return maxPulse;
	}

	public void SetRepeatCount(ushort value)
	{
		maxPulse = value;
	}

	public bool IsScanning2()
	{
		return isAcquiring;
	}

	public void SetScanning(bool value)
	{
		isAcquiring = value;
	}

	public double GetBaseLevel2()
	{
		return refLevelB;
	}

	public void NotifyHostUpdated()
	{
		// Each Host and Notify method hands the call to the shared CommandInvoker, passing this
		// instance first. The Query variants unbox the result, so a null or wrongly typed return
		// throws.
		CommandInvoker.GetInstance().Invoke(CommandInvoker.GetMethodToken(), "", new object[]{ this });
	}

	public void NotifyHostRefreshed()
	{
		CommandInvoker.GetInstance().Invoke(CommandInvoker.GetMethodToken(), "", new object[]{ this });
	}

	public void SendCommandPayload(CommandType commandType, byte[] payload)
	{
		CommandInvoker.GetInstance().Invoke(CommandInvoker.GetMethodToken(), "", new object[]{ this, commandType, payload });
	}

	public bool HostQueryReady()
	{
		return (bool)CommandInvoker.GetInstance().InvokeFunction(CommandInvoker.GetMethodToken(), "", new object[]{ this });
	}

	public bool HostQueryBusy()
	{
		return (bool)CommandInvoker.GetInstance().InvokeFunction(CommandInvoker.GetMethodToken(), "", new object[]{ this });
	}

	public bool HostQueryConnected()
	{
		return (bool)CommandInvoker.GetInstance().InvokeFunction(CommandInvoker.GetMethodToken(), "", new object[]{ this });
	}

	public bool HostQueryEnabled()
	{
		return (bool)CommandInvoker.GetInstance().InvokeFunction(CommandInvoker.GetMethodToken(), "", new object[]{ this });
	}

	public string HostQueryLabel()
	{
		return (string)CommandInvoker.GetInstance().InvokeFunction(CommandInvoker.GetMethodToken(), "", new object[]{ this });
	}

	public DetectorMode2 GetPrimaryChannel()
	{
		return detectorMode;
	}

	public void SetPrimaryChannel(DetectorMode2 mode)
	{
		detectorMode = mode;
	}

	public double GetPeakLevel2()
	{
		return (double)offsetDb;
	}

	public double GetTargetLevel()
	{
		return noiseFloor;
	}

	public void SetTargetLevel(double value)
	{
		noiseFloor = value;
	}

	public bool IsCalibrated()
	{
		return isTableLoaded;
	}

	public void SetCalibrated(bool value)
	{
		isTableLoaded = value;
	}

	public short GetOffsetCode()
	{
		return minDbm;
	}

	public void SetOffsetCode(short value)
	{
		minDbm = value;
	}

	public uint GetZeroValue()
	{
		return 0u;
	}

	public double GetLowerBound()
	{
		return floorDbm;
	}

	public double GetUpperBound()
	{
		return floorCode;
	}

	public double GetMidpoint()
	{
		return rssiThreshold;
	}

	public double GetCompensatedMidpoint()
	{
		return rssiThreshold + (double)GetAttenuationOffset();
	}

	public double GetCompensatedUpperBound()
	{
		return floorCode + (double)GetAttenuationOffset();
	}

	public void ApplyCalibrationTable()
	{
		// noiseFloor is scaled by 1000 to match the units of the table's first column. The first
		// row whose first column is greater than that value supplies rssiThreshold and floorCode.
		// If no row qualifies, both fields keep their old values.
		double frequency = noiseFloor * 1000.0;
		if (powerTable != null && powerTable.Length > 0)
		{
			for (int row = 0; row < powerTable.GetLength(0); row++)
			{
				if (frequency < (double)powerTable[row, 0])
				{
					frequency = (double)powerTable[row, 0];
					rssiThreshold = (double)powerTable[row, 1];
					floorCode = (double)powerTable[row, 2];
					break;
				}
			}
		}
	}

	public int LookupCalibrationValue(double frequency)
	{
		// Returns -60 when the frequency is outside the first and last row keys, or when no row
		// key is strictly greater than it. A frequency equal to the last key therefore also gives
		// -60. Otherwise it returns the third column of the first greater row.
		int result = -60;
		int rowCount = powerTable.GetLength(0);
		if (frequency >= (double)powerTable[0, 0] && frequency <= (double)powerTable[rowCount - 1, 0])
		{
			int row;
			for (row = 0; row < rowCount; row++)
			{
				if (frequency < (double)powerTable[row, 0])
				{
					result = powerTable[row, 2];
					break;
				}
			}
		}
		return result;
	}

	public void ClearPrimaryBuffer()
	{
		channelA.Reset();
	}

	public void SendChannelSettingsDelayed(DetectorMode2 mode, double level, ushort points, short offset, ushort step, bool enabled)
	{
		// The pause after the send gives the device time to take a setting before the next command
		// arrives.
		SendChannelCommand(mode, level, points, offset, step, enabled);
		Thread.Sleep(100);
	}

	public void SelectChannel(DetectorMode2 mode, ushort selection, bool sendSelect)
	{
		detectorMode = mode;
		if (sendSelect)
		{
			SendSelectCommand(selection);
		}
		// Resends every stored primary setting with the new mode, so the set of values the device
		// holds stays complete.
		SendChannelCommand(mode, noiseFloor, maxGain, minDbm, minGain, isTableLoaded);
		Thread.Sleep(100);
	}

	public void SendLevelWithDelay(double level)
	{
		SendChannelCommand(detectorMode, level, maxGain, minDbm, minGain, isTableLoaded);
		Thread.Sleep(500);
	}

	public SecondaryChannel GetSecondaryChannel()
	{
		return triggerMode;
	}

	public void SetSecondaryChannel(SecondaryChannel channel)
	{
		triggerMode = channel;
	}

	public double GetSecondaryLevel()
	{
		return peakLevel;
	}

	public void SetSecondaryLevel(double value)
	{
		peakLevel = value;
	}

	public double GetSecondaryOffset()
	{
		return averageLevel;
	}

	public void SetSecondaryOffset(double value)
	{
		averageLevel = value;
	}

	public ProtocolKind GetRangeIndex()
	{
		return protocolKind;
	}

	public void SetRangeIndex(ProtocolKind kind)
	{
		protocolKind = kind;
		// The kind is used as an index into both tables, so it must lie within their bounds.
		// Thresholds are stored in thousandths. Example: 2500 becomes 2.5.
		averageLevel = (double)bandThresholds[(int)protocolKind] / 1000.0;
		maxCount = divisors[(int)protocolKind];
	}

	public short GetSecondaryCode()
	{
		return thresholdDbm;
	}

	public void SetSecondaryCode(short value)
	{
		thresholdDbm = value;
	}

	public double GetSecondaryPeak()
	{
		return noiseDbm;
	}

	public double GetHighReference()
	{
		// The fixed references of 35 and -120 are shifted by the same attenuation offset that the
		// compensated bounds use.
		return (double)(35f + GetAttenuationOffset());
	}

	public double GetLowReference()
	{
		return (double)(-120f + GetAttenuationOffset());
	}

	public ushort GetSecondaryThreshold()
	{
		return maxCount;
	}

	public bool IsSecondaryEnabled()
	{
		return isPolarityInverted;
	}

	public void SetSecondaryEnabled(bool value)
	{
		isPolarityInverted = value;
	}

	public uint GetSecondaryZero()
	{
		return 0u;
	}

	public bool ClampDwellToThreshold()
	{
		bool unchanged = true;
		// Raises the dwell time to at least maxCount. It returns false when it had to change the
		// value and true when the value was already high enough.
		if (minPulse < maxCount)
		{
			minPulse = maxCount;
			unchanged = false;
		}
		return unchanged;
	}

	public void ClearSecondaryBuffer()
	{
		channelB.Reset();
	}

	public void SendSecondaryFull()
	{
		SendSecondaryCommand(triggerMode, peakLevel, maxPulse, thresholdDbm, minPulse, isPolarityInverted, averageLevel);
		Thread.Sleep(500);
	}

	public void SelectSecondaryChannel(SecondaryChannel channel, ushort selection, bool sendSelect)
	{
		triggerMode = channel;
		if (sendSelect)
		{
			SendSecondarySelect(selection);
		}
		SendSecondaryCommand(channel, peakLevel, maxPulse, thresholdDbm, minPulse, isPolarityInverted, averageLevel);
		Thread.Sleep(500);
	}

	public void SendSecondaryLevel(double level)
	{
		SendSecondaryCommand(triggerMode, level, maxPulse, thresholdDbm, minPulse, isPolarityInverted, averageLevel);
		Thread.Sleep(500);
	}

	public string GetModelName()
	{
		return logPrefix;
	}

	public string GetFirmwareVersion2()
	{
		return logSuffix;
	}

	public string GetSerialNumber2()
	{
		return logMessage;
	}

	public ushort ParseDeviceCode()
	{
		if (string.IsNullOrEmpty(activeFileName))
		{
			return 0;
		}
		// Convert.ToUInt16 throws on text that is not numeric or is above 65535. Only a null or
		// empty name yields 0.
		return Convert.ToUInt16(activeFileName);
	}

	public ushort GetAddress()
	{
		return shiftCount;
	}

	public void SetAddress(ushort value)
	{
		shiftCount = value;
	}

	public string GetStatusText2()
	{
		return activeFilePath;
	}

	/// <summary>
	/// Converts degree-and-minute text, with the hemisphere letter at the end, to signed decimal
	/// degrees rounded to 5 places. Whole degrees are everything before the two digits ahead of the
	/// dot. Example: 4807.038N splits at index 2 into 48 and 07.038, giving 48 + 7.038/60, about
	/// 48.1173.
	/// </summary>
	private string ParseCoordinates(string latitude, string longitude)
	{
		bool isValid;
		double longitudeDegrees;
		double latitudeDegrees;
		int latitudeSplit;
		int longitudeSplit;
		string result = StringTable.Get(429770362);
		try
		{
			isValid = true;
			if (string.IsNullOrEmpty(latitude) || string.IsNullOrEmpty(longitude))
			{
				isValid = false;
			}
			latitudeDegrees = 0.0;
			longitudeDegrees = 0.0;
			if (isValid)
			{
				double maxLatitude = (double)90f;
				latitudeSplit = latitude.IndexOf('.') - 2;
				// A dot fewer than two places from the start makes the split negative, and the
				// input is rejected.
				isValid = latitudeSplit >= 0;
				if (isValid)
				{
					double latitudeWhole = Convert.ToDouble(latitude.Substring(0, latitudeSplit), System.Globalization.CultureInfo.InvariantCulture);
					double latitudeMinutes = Convert.ToDouble(latitude.Substring(latitudeSplit, latitude.Length - latitudeSplit - 1), System.Globalization.CultureInfo.InvariantCulture);
					latitudeDegrees = latitudeWhole + latitudeMinutes / 60.0;
					// The last letter, cut off above, is the hemisphere: S and W are negative.
					if (char.ToUpper(latitude[latitude.Length - 1]) == 'S')
					{
						latitudeDegrees *= -1.0;
					}
					// Latitude is limited to ±90 and longitude to ±180. Anything outside these
					// ranges returns the default text and is logged.
					if (latitudeDegrees > maxLatitude || latitudeDegrees < -1.0 * maxLatitude)
					{
						isValid = false;
					}
				}
			}
			if (isValid)
			{
				double maxLongitude = (double)180f;
				longitudeSplit = longitude.IndexOf('.') - 2;
				isValid = longitudeSplit >= 0;
				if (isValid)
				{
					double longitudeWhole = Convert.ToDouble(longitude.Substring(0, longitudeSplit), System.Globalization.CultureInfo.InvariantCulture);
					double longitudeMinutes = Convert.ToDouble(longitude.Substring(longitudeSplit, longitude.Length - longitudeSplit - 1), System.Globalization.CultureInfo.InvariantCulture);
					longitudeDegrees = longitudeWhole + longitudeMinutes / 60.0;
					if (char.ToUpper(longitude[longitude.Length - 1]) == 'W')
					{
						longitudeDegrees *= -1.0;
					}
					if (longitudeDegrees > maxLongitude || longitudeDegrees < -1.0 * maxLongitude)
					{
						isValid = false;
					}
				}
			}
			if (isValid)
			{
				result = Math.Round(latitudeDegrees, 5).ToString(StringTable.Get(429681901), System.Globalization.CultureInfo.InvariantCulture) + StringTable.Get(429750502) + Math.Round(longitudeDegrees, 5).ToString(StringTable.Get(429681901), System.Globalization.CultureInfo.InvariantCulture);
			}
			else
			{
				result = StringTable.Get(429770362);
				LogMessage(StringTable.Get(429681690) + latitude + StringTable.Get(429746501) + longitude, false);
			}
		}
		catch (Exception ex)
		{
			// A parse exception is logged, and the default text set at the start is returned.
			LogMessage(StringTable.Get(429681724) + ex.ToString(), false);
		}
		return result;
	}

	public bool IsStreaming()
	{
		return isLogEnabled;
	}

	public void ResetDeviceInfo()
	{
		activeFileName = string.Empty;
		logMessage = string.Empty;
		logSuffix = string.Empty;
		logPrefix = string.Empty;
		activeFilePath = StringTable.Get(429770362);
	}

	private static int WriteDeviceRegister(Microsoft.Win32.SafeHandles.SafeFileHandle handle, ushort mask, ushort latch)
	{
		return CP210xRT_WriteLatch(handle, mask, latch);
	}

	private static int WriteDeviceBlock(Microsoft.Win32.SafeHandles.SafeFileHandle handle, ushort[] values)
	{
		return CP210xRT_ReadLatch(handle, values);
	}

	public bool Connect(string portName)
	{
		bool prepared = true;
		// When isAutoGain is set, the latch lines are reset first, and the port is opened only if
		// the device file could be opened.
		LogMessage(StringTable.Get(429681737) + portName + StringTable.Get(429731613) + isAutoGain.ToString() + StringTable.Get(429681771), false);
		if (isAutoGain)
		{
			prepared = ConfigureDeviceFile(false, portName);
			LogMessage(StringTable.Get(429681766), false);
		}
		if (prepared)
		{
			// Opens at 1250000 baud through the four-argument overload.
			Connect(portName, Convert.ToInt32(1250000), false, false);
			if (isConnected && isAutoGain)
			{
				WaitForReady(15);
				// If the device is not ready in 15 s, or still reports the table's default text as
				// its version, it is stopped and given another 15 s.
				if (!IsConnectedAndReady() || GetFirmwareVersion() == StringTable.Get(429770362))
				{
					LogMessage(StringTable.Get(429682565), false);
					Stop();
					WaitForReady(15);
				}
				if (IsConnectedAndReady())
				{
					LogMessage(StringTable.Get(429682687), false);
					// Once ready, output is switched off and no response is expected, so the
					// session starts idle.
					SetOutputEnabled(false);
					isResponsePending = false;
				}
				else
				{
					LogMessage(StringTable.Get(429682458), false);
				}
			}
			if (!isConnected)
			{
				LogMessage(StringTable.Get(429682470), false);
			}
		}
		else
		{
			LogMessage(StringTable.Get(429682553), false);
		}
		LogMessage(StringTable.Get(429682326) + IsConnectedAndReady().ToString() + StringTable.Get(429682308) + GetFirmwareVersion(), false);
		// Success requires readiness and a firmware version other than the default table string.
		// An open port alone is not enough.
		return IsConnectedAndReady() && GetFirmwareVersion() != StringTable.Get(429770362);
	}

	public static bool ConfigureDeviceFile(bool reset, string portName)
	{
		bool configured = false;
		if (!string.IsNullOrEmpty(portName))
		{
			// The handle is opened on the device path built from a fixed prefix and the port name,
			// and the using block closes it. The result is true whenever the handle is valid. The
			// latch write results are ignored.
			using (Microsoft.Win32.SafeHandles.SafeFileHandle handle = CreateFile(StringTable.Get(429763031) + portName, 3221225472u, 0u, IntPtr.Zero, 3u, 1073741952u, IntPtr.Zero))
			{
				if (!handle.IsInvalid)
				{
					// Bit 16 is cleared while bit 32 is set. With reset, bit 32 is held high for
					// 100 ms and then dropped, giving one pulse. Without reset it simply stays
					// low.
					WriteDeviceRegister(handle, 16, 0);
					if (reset)
					{
						WriteDeviceRegister(handle, 32, 255);
					}
					else
					{
						WriteDeviceRegister(handle, 32, 0);
					}
					WriteDeviceRegister(handle, 16, 255);
					if (reset)
					{
						Thread.Sleep(100);
						WriteDeviceRegister(handle, 32, 0);
					}
					configured = true;
				}
			}
		}
		return configured;
	}

	public void StopSweep()
	{
		StopStreaming(true);
		SendEnableCommand();
		Thread.Sleep(100);
	}

	public byte[] GetPrimaryBuffer()
	{
		return bufferByteA.ToArray();
	}

	public byte[] GetSecondaryBuffer()
	{
		return bufferByteB.ToArray();
	}

	private ushort QueryHostValue(bool flag)
	{
		return (ushort)CommandInvoker.GetInstance().InvokeFunction(CommandInvoker.GetMethodToken(), "", new object[]{ this, flag });
	}

	private void NotifyHostValue(uint value, bool flag)
	{
		CommandInvoker.GetInstance().Invoke(CommandInvoker.GetMethodToken(), "", new object[]{ this, value, flag });
	}

	private void ResetState()
	{
		hasCalibrationSet = false;
		isAlternateValid = true;
		// Clears every reading and ready flag, so state from before the reset is not kept.
		// isAlternateValid is set to true.
		Array.Clear(readings, 0, readings.Length);
		modelRevision = 0;
		isReady = false;
		isStarted = false;
	}

	public bool WaitForReady(int timeoutSeconds)
	{
		string response = string.Empty;
		int attempt = 0;
		// Polls every 100 ms, up to timeoutSeconds × 10 times, and stops early once the device is
		// ready. The log shows the whole seconds waited.
		for (attempt = 0; !IsConnectedAndReady() && attempt < timeoutSeconds * 10; attempt++)
		{
			Thread.Sleep(100);
			ProcessReceivedData(true, out response);
		}
		LogMessage(StringTable.Get(429682355) + (attempt / 10).ToString() + StringTable.Get(429682398) + timeoutSeconds.ToString() + StringTable.Get(429682427), false);
		return IsConnectedAndReady();
	}

	public void NotifyHostStatus()
	{
		CommandInvoker.GetInstance().Invoke(CommandInvoker.GetMethodToken(), "", new object[]{ this });
	}

	public void SendStopCommand()
	{
		WriteCommand(StringTable.Get(429682409));
	}

	public void SendStartCommand()
	{
		WriteCommand(StringTable.Get(429682406));
	}

	public void NotifyHostClosing()
	{
		CommandInvoker.GetInstance().Invoke(CommandInvoker.GetMethodToken(), "", new object[]{ this });
	}

	public void NoOperation()
	{
	}

	public void ToggleModeCommand()
	{
		string command = string.Empty;
		// ToggleModeCommand and ToggleModeReverse choose opposite commands for the same serial
		// mode.
		if (IsSerialModeZero())
		{
			command = StringTable.Get(429682197);
		}
		else
		{
			command = StringTable.Get(429682179);
		}
		LogMessage(StringTable.Get(429682233) + (IsSerialModeZero() ? StringTable.Get(429682213) : StringTable.Get(429682217)), true);
		WriteCommand(command);
	}

	public void ToggleModeReverse()
	{
		string command = string.Empty;
		if (IsSerialModeZero())
		{
			command = StringTable.Get(429682179);
		}
		else
		{
			command = StringTable.Get(429682197);
		}
		LogMessage(StringTable.Get(429682257) + (IsSerialModeZero() ? StringTable.Get(429682213) : StringTable.Get(429682217)), true);
		WriteCommand(command);
	}

	private void SendResetCommand()
	{
		WriteCommand(StringTable.Get(429682246));
	}

	public bool WaitForAcknowledge(bool reset)
	{
		string response = string.Empty;
		int attempt;
		int drainIndex;
		bool acknowledged = false;
		if (reset)
		{
			WriteCommand(StringTable.Get(429682303));
		}
		else
		{
			WriteCommand(StringTable.Get(429682293));
		}
		LogMessage(StringTable.Get(429682275) + reset.ToString(), false);
		LogMessage(StringTable.Get(429681059), false);
		int maxAttempts;
		// These models get 100 tries of 50 ms, which is 5 s. All others get 150 tries, which is
		// 7.5 s.
		if ((!reset && IsFourOrSixGPlusSecondary()) || IsW5Model())
		{
			maxAttempts = 100;
		}
		else
		{
			maxAttempts = 150;
		}
		for (attempt = 0; attempt < maxAttempts; attempt++)
		{
			Thread.Sleep(50);
			ProcessReceivedData(false, out response);
			// Either of two reply strings counts as an acknowledgement.
			if (response == StringTable.Get(429681091) || response == StringTable.Get(429681150))
			{
				LogMessage(StringTable.Get(429681141) + response, false);
				if (reset)
				{
					// After a reset command, 500 ms of incoming data is read and thrown away so
					// that stale output is not taken as a reply. ResetState then clears the cached
					// readings.
					SendResetCommand();
					string drained = string.Empty;
					for (drainIndex = 0; drainIndex < 5; drainIndex++)
					{
						Thread.Sleep(100);
						ProcessReceivedData(true, out drained);
					}
				}
				LogMessage(StringTable.Get(429680915), false);
				acknowledged = true;
				if (!reset)
				{
					hasAlternateCalibrationSet = false;
				}
				else
				{
					ResetState();
				}
				break;
			}
		}
		return acknowledged;
	}

	public void SetOutputEnabled(bool enabled)
	{
		WriteCommand(StringTable.Get(429680938) + ((!enabled) ? StringTable.Get(429746501) : StringTable.Get(429776189)));
	}

	public void SelectMainModule()
	{
		WriteCommand(StringTable.Get(429680931));
		AppendLog(LogModule.MODULE_MAIN, string.Empty);
	}

	public void SendEnableCommand()
	{
		WriteCommand(StringTable.Get(429729919));
	}

	public void SelectExperimentModule()
	{
		WriteCommand(StringTable.Get(429680985));
		AppendLog(LogModule.MODULE_EXP, string.Empty);
	}

	public void NoOperationB()
	{
	}

	public void NoOperationC()
	{
	}

	public void SendLockCommand()
	{
		WriteCommand(StringTable.Get(429680983));
	}

	public void SendUnlockCommand()
	{
		WriteCommand(StringTable.Get(429680972));
	}

	public void SendCodeCommand(ushort code)
	{
		// These models accept no code below 101, so smaller codes are raised to 101.
		if (IsRfEtabPro() && code < 101)
		{
			code = 101;
		}
		// The code is sent as two raw characters, high byte first. Example: 300, which is 0x012C,
		// is sent as characters 1 and 44.
		WriteCommand(StringTable.Get(429680965) + Convert.ToChar((((int)code & 65280) >> 8)).ToString() + Convert.ToChar((code & 255)).ToString());
	}

	public void SendResultCommand(int resolution)
	{
		// Integer division maps the resolution to one character. Example: 112 gives (112 − 16) /
		// 16 = 6.
		WriteCommand(StringTable.Get(429681010) + Convert.ToChar((resolution - 16) / 16).ToString());
		AppendLog(LogModule.NEW_RES, resolution.ToString());
	}

	public void SendCalibrateCommand()
	{
		WriteCommand(StringTable.Get(429681003));
	}

	public void SendZeroCommand()
	{
		WriteCommand(StringTable.Get(429680993));
	}

	public void StartTimedRun()
	{
		if (CanUseFeature(false))
		{
			if (isAlternateMode)
			{
				// Levels are sent as whole thousandths, with the fraction cut off. Example: 2.4567
				// is sent as 2456.
				WriteCommand(StringTable.Get(429680799) + ((uint)(GetFloorLevel2() * 1000.0)).ToString(StringTable.Get(429686494)) + StringTable.Get(429732689) + GetLevelD().ToString(StringTable.Get(429683767)));
			}
			else
			{
				WriteCommand(StringTable.Get(429680779) + ((uint)(GetFloorLevel2() * 1000.0)).ToString(StringTable.Get(429686494)) + BuildStatusSuffix());
				// Only the non-alternate command sets isConnecting.
				isConnecting = true;
			}
		}
	}

	public void SendRunSettings(bool resetMode)
	{
		if (CanUseFeature(false))
		{
			string separator = StringTable.Get(429732689);
			ushort code = GetCodeA();
			string codeText = separator + code.ToString(StringTable.Get(429686605)) + StringTable.Get(429732689);
			double step = GetStepSize2();
			// A negative step stops the method before anything is sent, and analyzerMode is left
			// unchanged.
			if (step < 0.0)
			{
				return;
			}
			string command = StringTable.Get(429680775);
			if (isAlternateMode)
			{
				command = StringTable.Get(429680829);
			}
			if (resetMode)
			{
				command += StringTable.Get(429680811);
				// Only the reset form clears analyzerMode.
				analyzerMode = OperatingMode.MODE_NONE;
			}
			else
			{
				command += StringTable.Get(429754748);
			}
			string[] parts = new string[8];
			parts[0] = command;
			parts[1] = StringTable.Get(429730425);
			parts[2] = ((uint)(GetAdjustedC() * 1000.0)).ToString(StringTable.Get(429686494));
			parts[3] = BuildStatusSuffix();
			parts[4] = codeText;
			parts[5] = ((uint)(step * 1000.0)).ToString(StringTable.Get(429686494));
			parts[6] = StringTable.Get(429732689);
			code = GetCodeB();
			parts[7] = code.ToString(StringTable.Get(429728162));
			command = string.Concat(parts);
			WriteCommand(command);
		}
	}

	public void SendRunSettingsAlt()
	{
		if (CanUseFeature(false))
		{
			string flagIText;
			string flagHText;
			string command = StringTable.Get(429680803);
			ushort code = GetCodeA();
			double level;
			string codeText = code.ToString(StringTable.Get(429686605));
			if (isAlternateMode)
			{
				// The alternate form sends the floor level, three levels and code B. The normal
				// form sends two flag blocks around code A, and each block holds a marker chosen
				// by its flag and a byte value.
				string[] parts = new string[10];
				parts[0] = StringTable.Get(429680863);
				parts[1] = ((uint)(GetFloorLevel2() * 1000.0)).ToString(StringTable.Get(429686494));
				parts[2] = StringTable.Get(429732689);
				level = GetLevelF();
				parts[3] = level.ToString(StringTable.Get(429683767));
				parts[4] = StringTable.Get(429732689);
				level = GetLevelE();
				parts[5] = level.ToString(StringTable.Get(429683767));
				parts[6] = StringTable.Get(429732689);
				level = GetLevelG();
				parts[7] = level.ToString(StringTable.Get(429683767));
				parts[8] = StringTable.Get(429732689);
				code = GetCodeB();
				parts[9] = code.ToString(StringTable.Get(429728162));
				command = string.Concat(parts);
			}
			else
			{
				flagIText = StringTable.Get(429732689);
				if (IsFlagI())
				{
					flagIText += StringTable.Get(429683749);
				}
				else
				{
					flagIText += StringTable.Get(429683794);
				}
				flagIText = flagIText + GetByteC().ToString() + StringTable.Get(429732689);
				flagHText = StringTable.Get(429732689);
				if (IsFlagH())
				{
					flagHText += StringTable.Get(429683749);
				}
				else
				{
					flagHText += StringTable.Get(429683794);
				}
				flagHText = flagHText + GetByteB().ToString() + StringTable.Get(429732689);
				string[] parts = new string[6];
				parts[0] = command;
				parts[1] = ((uint)(GetFloorLevel2() * 1000.0)).ToString(StringTable.Get(429686494));
				parts[2] = flagIText;
				parts[3] = codeText;
				parts[4] = flagHText;
				code = GetCodeB();
				parts[5] = code.ToString(StringTable.Get(429728162));
				command = string.Concat(parts);
			}
			WriteCommand(command);
		}
	}

	public void DisableStreaming()
	{
		if (CanUseFeature(false))
		{
			isConnecting = false;
			WriteCommand(StringTable.Get(429680843));
		}
	}

	public void EnableStreaming()
	{
		if (CanUseFeature(false))
		{
			isConnecting = true;
			WriteCommand(StringTable.Get(429680833));
		}
	}

	public void SendAbortCommand()
	{
		WriteCommand(StringTable.Get(429680895));
	}

	public void SendLevelByte(double level)
	{
		byte levelByte = 0;
		if (level < 0.0)
		{
			// Negative levels are stored as two's-complement bytes, and the fraction is cut off.
			// Example: -30 becomes 226, and -30.5 becomes 225.
			levelByte = (byte)(256.0 + level);
		}
		else
		{
			levelByte = (byte)level;
		}
		string prefix = StringTable.Get(429680885);
		char levelChar = Convert.ToChar(levelByte);
		string command = prefix + levelChar.ToString();
		WriteCommand(command);
		// Firmware older than 1.17 also gets output switched off 100 ms after the level is sent.
		if (!IsFirmwareAtLeast(1.17))
		{
			Thread.Sleep(100);
			SetOutputEnabled(false);
		}
	}

	public void SendTextChars(string text)
	{
		if (isClosing)
		{
			LogMessage(StringTable.Get(429680866) + text[0].ToString(), true);
		}
		if (!isConnected)
		{
			return;
		}
		if (isClosing)
		{
			LogMessage(StringTable.Get(429680651), true);
		}
		try
		{
			Monitor.Enter(serialPort);
			// Only the first character is written raw, under the port lock. The rest of the text
			// goes through WriteCommand and gets the usual frame.
			serialPort.Write(text[0].ToString());
			text = text.Substring(1);
		}
		catch (Exception ex)
		{
			LogMessage(StringTable.Get(429680672) + ex.Message, false);
		}
		finally
		{
			Monitor.Exit(serialPort);
		}
		if (isDebugLogging || isClosing)
		{
			LogMessage(StringTable.Get(429680707), false);
		}
		WriteCommand(text);
	}

	public void SetEnabledCommand(bool enabled)
	{
		isRecording = enabled;
		WriteCommand(StringTable.Get(429680750) + ((!enabled) ? StringTable.Get(429751753) : StringTable.Get(429776133)));
	}

	public void ClearPendingCommands()
	{
		codeList.Clear();
	}

	public bool HasPendingCommand(ushort id)
	{
		return codeList.Contains(id);
	}

	public ushort GetLastCommandId()
	{
		return pulseWidth;
	}

	public bool IsAwaitingReply()
	{
		return isMuted;
	}

	public void SetAwaitingReply(bool value)
	{
		isMuted = value;
	}

	private ushort ComputeCrc(string frame)
	{
		// Code page 28591 maps each character below 256 to one byte, so the checksum covers the
		// same bytes that the frame carries.
		byte[] bytes = System.Text.Encoding.GetEncoding(28591).GetBytes(frame);
		ChecksumCalculator calculator = new ChecksumCalculator(ChecksumKey.Default);
		ushort crc = calculator.Compute(bytes);
		LogMessage(StringTable.Get(429680743) + crc.ToString(StringTable.Get(429729651)) + StringTable.Get(429681553) + frame + StringTable.Get(429728856), true);
		return crc;
	}

	public void WriteCommand(string command)
	{
		if (isClosing)
		{
			LogMessage(StringTable.Get(429680866) + command[0].ToString(), true);
		}
		if (!isConnected)
		{
			return;
		}
		if (isDebugLogging && maxRetries == 0)
		{
			LogMessage(StringTable.Get(429680651), true);
		}
		try
		{
			// The length character counts the command plus 2. Example: a 5-character command gets
			// character 7. The frame is built before the lock is taken.
			string frame = StringTable.Get(429681548) + Convert.ToChar(command.Length + 2).ToString() + command;
			Monitor.Enter(serialPort);
			serialPort.Write(frame);
			// When a reply is expected, the checksum of the whole frame is kept in pulseWidth,
			// where GetLastCommandId returns it.
			if (isMuted)
			{
				pulseWidth = ComputeCrc(frame);
			}
		}
		catch (Exception ex)
		{
			LogMessage(StringTable.Get(429681540) + command + StringTable.Get(429769520) + ex.ToString(), false);
		}
		finally
		{
			Monitor.Exit(serialPort);
			if (isDebugLogging && maxRetries == 0)
			{
				LogMessage(StringTable.Get(429681570), true);
			}
		}
		if (isDebugLogging || isClosing)
		{
			string printable = string.Empty;
			string source = command;
			int index = 0;
			while (index < source.Length)
			{
				char character = source[index];
				byte value = Convert.ToByte(character);
				// For the debug log, control bytes and characters above '}' are shown as formatted
				// hex, and the rest are shown as they are.
				if (value < 32 || character > '}')
				{
					printable = printable + StringTable.Get(429681607) + value.ToString(StringTable.Get(429728803)) + StringTable.Get(429728856);
				}
				else
				{
					printable += character.ToString();
				}
				index++;
			}
			string header = StringTable.Get(429681661);
			index = command.Length + 2;
			LogMessage(header + index.ToString(StringTable.Get(429728803)) + StringTable.Get(429728856) + printable, false);
		}
	}

	public static string FormatHexDump(string data)
	{
		string dump;
		string ascii = string.Empty;
		dump = string.Empty;
		// The header is added only for data longer than 16 characters.
		if (data.Length > 16)
		{
			dump = Environment.NewLine + StringTable.Get(429681439);
		}
		int column = 0;
		int index;
		char character;
		int offset = 0;
		string source = data;
		for (index = 0; index < source.Length; index++)
		{
			character = source[index];
			dump = dump + Convert.ToByte(character).ToString(StringTable.Get(429728803)) + StringTable.Get(429746501);
			if (character >= ' ' && character < 127)
			{
				ascii += character.ToString();
			}
			else
			{
				ascii += StringTable.Get(429751896);
			}
			column++;
			offset++;
			// After every 16 bytes, the ASCII column and a newline are added, and the next row
			// starts with the running offset. Input that fills its last row exactly ends with an
			// empty offset line.
			if (column >= 16)
			{
				column = 0;
				dump = dump + StringTable.Get(429728848) + ascii + Environment.NewLine;
				dump = dump + StringTable.Get(429728811) + offset.ToString(StringTable.Get(429681416)) + StringTable.Get(429681409);
				ascii = string.Empty;
			}
		}
		if (!string.IsNullOrEmpty(ascii))
		{
			dump = dump + StringTable.Get(429728848) + ascii + Environment.NewLine;
		}
		return dump;
	}

	public void SendStatusQuery()
	{
		WriteCommand(StringTable.Get(429681470));
	}

	public void StopStreaming(bool force)
	{
		// The non-short-circuit | still tests both values. The flag keeps repeated calls from
		// resending the command unless force is set. StartStreaming mirrors this.
		if (isLogEnabled | force)
		{
			isLogEnabled = false;
			WriteCommand(StringTable.Get(429681463));
			Thread.Sleep(100);
			LogMessage(StringTable.Get(429681452), false);
		}
	}

	public void StartStreaming(bool force)
	{
		if (!isLogEnabled | force)
		{
			isLogEnabled = true;
			// The start command carries the shiftCount address that SetAddress stores.
			WriteCommand(StringTable.Get(429681502) + shiftCount.ToString(StringTable.Get(429686605)));
			Thread.Sleep(100);
			LogMessage(StringTable.Get(429681495), false);
		}
	}

	public void SendSelectCommand(ushort selection)
	{
		WriteCommand(StringTable.Get(429681472) + selection.ToString(StringTable.Get(429681529)));
		Thread.Sleep(100);
	}

	public void SendHoldCommand()
	{
		WriteCommand(StringTable.Get(429681526));
	}

	public void SendReleaseCommand()
	{
		WriteCommand(StringTable.Get(429681516));
	}

	public void SendChannelCommand(DetectorMode2 mode, double level, ushort points, short offset, ushort step, bool enabled)
	{
		// Fields go in this order: mode, step, level in thousandths, enabled as 0 or 1, points,
		// then offset. They are joined by the same separator.
		WriteCommand(StringTable.Get(429681509) + ((ushort)mode).ToString() + StringTable.Get(429732689) + step.ToString(StringTable.Get(429728162)) + StringTable.Get(429732689) + ((uint)(level * 1000.0)).ToString(StringTable.Get(429686494)) + StringTable.Get(429732689) + Convert.ToByte(enabled).ToString() + StringTable.Get(429732689) + points.ToString(StringTable.Get(429728162)) + StringTable.Get(429732689) + offset.ToString(StringTable.Get(429681297)));
	}

	public void SendSecondaryCommand(SecondaryChannel channel, double level, ushort points, short offset, ushort step, bool inverted, double average)
	{
		// Same layout as the primary command, with the average level in thousandths added at the
		// end.
		WriteCommand(StringTable.Get(429681281) + ((ushort)channel).ToString() + StringTable.Get(429732689) + step.ToString(StringTable.Get(429728162)) + StringTable.Get(429732689) + ((uint)(level * 1000.0)).ToString(StringTable.Get(429686494)) + StringTable.Get(429732689) + Convert.ToByte(inverted).ToString() + StringTable.Get(429732689) + points.ToString(StringTable.Get(429728162)) + StringTable.Get(429732689) + offset.ToString(StringTable.Get(429681297)) + StringTable.Get(429732689) + ((uint)(average * 1000.0)).ToString(StringTable.Get(429686494)));
	}

	public void SendSecondarySelect(ushort selection)
	{
		WriteCommand(StringTable.Get(429681341) + selection.ToString(StringTable.Get(429681529)));
		Thread.Sleep(100);
	}

	public void SendSweepParameters()
	{
		// The maximum frequency and the total power are sent as truncated thousandths, and the
		// scaled micro value is sent truncated to a whole number.
		WriteCommand(StringTable.Get(429681322) + ((int)(maxFrequency * 1000.0)).ToString(StringTable.Get(429686494)) + StringTable.Get(429732689) + ((int)(GetTotalPower() * 1000.0)).ToString(StringTable.Get(429686494)) + StringTable.Get(429732689) + ((int)GetScaledMicro()).ToString(StringTable.Get(429686494)));
	}
}
