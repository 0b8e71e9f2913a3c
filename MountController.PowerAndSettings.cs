/*
 * Drives a handheld spectrum analyzer over a serial link and keeps its sweep, level and
 * calibration settings. Band power is summed from measured trace points as linear watts over a
 * half-open frequency band, with the noise floor as the fallback when nothing falls in the band.
 * Many settings have an offset-aware view: the getter adds noiseOffset (or attenuation plus input
 * offset) and the matching setter subtracts it, so values round-trip. Commands are built as text
 * frames and passed to SendCommand, and replies are pulled one at a time through
 * ProcessQueuedResponses. Methods that read traces lock resultQueue before eventLog, and Dispose
 * stops the reader before it closes the port.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Threading;

internal sealed partial class MountController : IDisposable
{
	/// <summary>
	/// Chooses the summing method by unit. PEAK_POWER delegates to the bool overload with live data
	/// on and returns dBm. AVERAGE_POWER converts the watt sum to dBuV. RMS_POWER returns the
	/// linear sum itself. Any other unit returns 0.0. Outside REALTIME mode no points are summed,
	/// so the average and RMS branches fall back to the noise floor.
	/// </summary>
	public double ComputeBandPower(ushort traceIndex, double startMhz, double stopMhz, TraceData.Mode mode, TraceData.AmplitudeUnit unit)
	{
		double result = 0.0;
		double sum = 0.0;
		if (unit == TraceData.AmplitudeUnit.PEAK_POWER)
		{
			result = this.ComputeBandPower(traceIndex, startMhz, stopMhz, mode, true);
		}
		else if (unit == TraceData.AmplitudeUnit.AVERAGE_POWER)
		{
			try
			{
				// Locks resultQueue before eventLog, the same order the bool overload uses, so the
				// two paths cannot each hold one lock while waiting for the other.
				Monitor.Enter(this.resultQueue);
				if (mode == TraceData.Mode.REALTIME)
				{
					SignalProfile profile = this.resultQueue.GetTrace(traceIndex);
					try
					{
						Monitor.Enter(this.eventLog);
						// Indices below eventLog's valid count read from eventLog, and later
						// indices read the stored profile at the same index. For example, length
						// 112 with 50 valid points takes 0–49 live and 50–111 from the profile. A
						// point counts when startMhz <= position < stopMhz.
						for (ushort i = 0; i < this.eventLog.GetLength(); i++)
						{
							if (i < this.eventLog.GetValidPointCount())
							{
								if (this.eventLog.GetPosition(i) >= startMhz && this.eventLog.GetPosition(i) < stopMhz)
								{
									sum += TraceData.DbmToWatts(this.eventLog.GetValueAt(i));
								}
							}
							else if (profile != null && profile.GetPosition(i) >= startMhz && profile.GetPosition(i) < stopMhz)
							{
								sum += TraceData.DbmToWatts(profile.GetValueAt(i));
							}
						}
					}
					finally
					{
						Monitor.Exit(this.eventLog);
					}
				}
			}
			finally
			{
				Monitor.Exit(this.resultQueue);
			}
			// When no point fell in the band, the sum stays 0, and the noise floor in dBm is
			// converted to dBuV so the result keeps the same unit.
			if (sum > 0.0)
			{
				result = TraceData.DbmToDbuV(TraceData.WattsToDbm(sum));
			}
			else
			{
				result = TraceData.DbmToDbuV(this.GetNoiseFloor());
			}
		}
		else if (unit == TraceData.AmplitudeUnit.RMS_POWER)
		{
			// Uses the same mixed live/stored walk as the average branch, but returns the watt sum
			// without converting it to a log unit.
			try
			{
			Monitor.Enter(this.resultQueue);
			if (mode == TraceData.Mode.REALTIME)
			{
				SignalProfile profile = this.resultQueue.GetTrace(traceIndex);
				try
				{
					Monitor.Enter(this.eventLog);
					for (ushort i = 0; i < this.eventLog.GetLength(); i++)
					{
						if (i < this.eventLog.GetValidPointCount())
						{
							if (this.eventLog.GetPosition(i) >= startMhz && this.eventLog.GetPosition(i) < stopMhz)
							{
								sum += TraceData.DbmToWatts(this.eventLog.GetValueAt(i));
							}
						}
						else if (profile != null && profile.GetPosition(i) >= startMhz && profile.GetPosition(i) < stopMhz)
						{
							sum += TraceData.DbmToWatts(profile.GetValueAt(i));
						}
					}
				}
				finally
				{
					Monitor.Exit(this.eventLog);
				}
			}
			}
			finally
			{
				Monitor.Exit(this.resultQueue);
			}
			if (sum > 0.0)
			{
				result = sum;
			}
			else
			{
				// The fallback converts the noise floor to linear so it matches the unit of a
				// non-zero sum.
				result = TraceData.DbmToWatts(this.GetNoiseFloor());
			}
		}
		return result;
	}

	/// <summary>
	/// Returns integrated power in dBm. While isCaptureActive is false, points come from eventLog
	/// (when useLiveData is set) and otherwise from the stored profile. While it is true, only the
	/// profile is walked, over the profile's own length.
	/// </summary>
	public double ComputeBandPower(ushort traceIndex, double startMhz, double stopMhz, TraceData.Mode mode, bool useLiveData)
	{
		double result = 0.0;
		double sum = 0.0;
		try
		{
			Monitor.Enter(this.resultQueue);
			if (mode == TraceData.Mode.REALTIME)
			{
				SignalProfile profile = this.resultQueue.GetTrace(traceIndex);
				if (!this.isCaptureActive)
				{
					try
					{
						Monitor.Enter(this.eventLog);
						for (ushort i = 0; i < this.eventLog.GetLength(); i++)
						{
							double position = 0.0;
							// With useLiveData false, every index comes from the profile, but the
							// loop bound is still eventLog's length.
							if (useLiveData && this.eventLog != null && i < this.eventLog.GetValidPointCount())
							{
								position = this.eventLog.GetPosition(i);
								if (position >= startMhz && position < stopMhz)
								{
									sum += TraceData.DbmToWatts(this.eventLog.GetValueAt(i));
								}
							}
							else if (profile != null)
							{
								position = profile.GetPosition(i);
								if (position >= startMhz && position < stopMhz)
								{
									sum += TraceData.DbmToWatts(profile.GetValueAt(i));
								}
							}
						}
					}
					finally
					{
						Monitor.Exit(this.eventLog);
					}
				}
				else if (profile != null)
				{
					for (ushort j = 0; j < profile.GetLength(); j++)
					{
						double position = profile.GetPosition(j);
						if (position >= startMhz && position < stopMhz)
						{
							sum += TraceData.DbmToWatts(profile.GetValueAt(j));
						}
					}
				}
			}
		}
		finally
		{
			Monitor.Exit(this.resultQueue);
		}
		// A zero sum means no point fell in the band or the mode was not REALTIME, so the noise
		// floor in dBm is returned.
		if (sum > 0.0)
		{
			result = TraceData.WattsToDbm(sum);
		}
		else
		{
			result = this.GetNoiseFloor();
		}
		return result;
	}

	/// <summary>
	/// Sums values[firstIndex] up to but not including values[lastIndex]. Each value is first
	/// converted from the current amplitude unit to RMS_POWER so the terms add linearly. If
	/// firstIndex &gt;= lastIndex, nothing is summed and the noise floor is returned.
	/// </summary>
	public double ComputeBandPower(float[] values, ushort firstIndex, ushort lastIndex)
	{
		double result = 0.0;
		double sum = 0.0;
		for (ushort i = firstIndex; i < lastIndex; i++)
		{
			sum += TraceData.ConvertUnit(this.GetAmplitudeUnit(), values[(int)i], TraceData.AmplitudeUnit.RMS_POWER);
		}
		if (sum > 0.0)
		{
			result = TraceData.WattsToDbm(sum);
		}
		else
		{
			result = this.GetNoiseFloor();
		}
		return result;
	}

	/// <summary>
	/// Rescales value in place to the prefix whose range holds it and returns that prefix's unit
	/// text. Each threshold is half of the next larger unit. For example, 2E-8 is below 5E-07, so
	/// it becomes 20 with "nA". Values of 0.5 or more are left unchanged and get an empty string.
	/// Zero and negative values fall into the first branch.
	/// </summary>
	public static string ScaleUnit(ref double value)
	{
		string result = "";
		if (value < 5E-22)
		{
			value = value * 1E+24;
			result = "yA";
		}
		else if (value < 5E-19)
		{
			value = value * 1E+21;
			result = "zA";
		}
		else if (value < 5E-16)
		{
			value = value * 1E+18;
			result = "aA";
		}
		else if (value < 5E-13)
		{
			value = value * 1E+15;
			result = "fA";
		}
		else if (value < 5E-10)
		{
			value = value * 1E+12;
			result = "pA";
		}
		else if (value < 5E-07)
		{
			value = value * 1E+09;
			result = "nA";
		}
		else if (value < 0.0005)
		{
			value = value * 1000000.0;
			result = "uA";
		}
		else if (value < 0.5)
		{
			value = value * 1000.0;
			result = "mA";
		}
		return result;
	}

	public LicenseManager.ModelType GetMainModel()
	{
		return this.deviceModel;
	}

	/// <summary>
	/// Always records the model, and pushes it to LicenseManager only when IsConnectedCheck(false)
	/// returns false.
	/// </summary>
	private void SetMainModel(LicenseManager.ModelType model)
	{
		this.deviceModel = model;
		if (!this.IsConnectedCheck(false))
		{
			LicenseManager.SetActiveModel(model);
		}
	}

	public LicenseManager.ModelType GetSubModel()
	{
		return this.deviceSubModel;
	}

	private void SetSubModel(LicenseManager.ModelType model)
	{
		this.deviceSubModel = model;
		if (!this.IsConnectedCheck(false))
		{
			LicenseManager.SetSecondaryModel(model);
		}
	}

	public LicenseManager.ModelType GetDetectedModel()
	{
		return this.activeModel;
	}

	public bool GetIsSecondaryMode()
	{
		return this.isEnabled;
	}

	public uint GetStatusFlags()
	{
		return this.counter;
	}

	public void SetStatusFlags(uint value)
	{
		this.counter = value;
	}

	/// <summary>
	/// Returns 0 when no port object exists, for example after Dispose has set serialPort to null.
	/// </summary>
	public int GetBaudRate()
	{
		int result;
		if (this.serialPort != null)
		{
			result = this.serialPort.BaudRate;
		}
		else
		{
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Returns "0.0" when no version was read or the link is down, so callers always get a
	/// parseable string.
	/// </summary>
	public string GetFirmwareVersion()
	{
		string result;
		if (!string.IsNullOrEmpty(this.firmwareVersion) && this.isConnected)
		{
			result = this.firmwareVersion;
		}
		else
		{
			result = "0.0";
		}
		return result;
	}

	/// <summary>
	/// Strips leading '0' characters, takes the first four characters and parses them with the
	/// invariant culture. For example, "01.30" becomes "1.30", which is 1.30, and 1.30 &gt;= 1.28
	/// is true. A string shorter than four characters after trimming, or text that cannot be
	/// parsed, throws inside the try; the exception is logged and the method returns false.
	/// </summary>
	public bool IsFirmwareAtLeast(double version)
	{
		bool result = false;
		try
		{
			if (!string.IsNullOrEmpty(this.firmwareVersion) && this.firmwareVersion != "0.0" && double.Parse(this.firmwareVersion.TrimStart(new char[]
			{
				'0'
			}).Substring(0, 4), CultureInfo.InvariantCulture) >= version)
			{
				result = true;
			}
		}
		catch (Exception ex)
		{
			this.Log(string.Concat(new string[]
			{
				ex.ToString(),
				" Can't compare FW version = ",
				version.ToString(),
				" FW = ",
				this.firmwareVersion
			}), true);
		}
		return result;
	}

	/// <summary>
	/// With the expansion active, legacy mode applies to firmware from 3.1 up to but not including
	/// 3.19; for example, 3.15 gives true. Otherwise it applies to any firmware below 1.28,
	/// including an unreadable version, because IsFirmwareAtLeast then returns false.
	/// </summary>
	public bool NeedsLegacyMode()
	{
		bool result = false;
		if (this.IsSubModelEnabled())
		{
			result = (this.IsFirmwareAtLeast(3.1) && !this.IsFirmwareAtLeast(3.19));
		}
		else
		{
			result = !this.IsFirmwareAtLeast(1.28);
		}
		return result;
	}

	/// <summary>
	/// Joins the assembly version, the raw firmwareVersion field (not the "0.0" fallback of
	/// GetFirmwareVersion), a label table entry, centerFrequency and the tertiary rate into one
	/// CRLF-separated text.
	/// </summary>
	public string BuildReport()
	{
		string modelText = MountController.labelTable[20];
		modelText += "Model: ";
		string str = "Quataza_SpecAn";
		return string.Concat(new string[]
		{
			"QuatazaDLL version: ",
			Assembly.GetExecutingAssembly().GetName().Version.ToString(),
			"\r\nMBB FW: ",
			this.firmwareVersion,
			"\r\nTabPro FW:",
			modelText,
			str,
			"IS CONNECTED: ",
			this.centerFrequency.ToString(),
			ObfuscatedStringCache.GetString(667413025),
			LicenseManager.GetTertiaryRate().ToString(),
			"\r\n"
		});
	}

	/// <summary>
	/// Formats every number with the invariant culture, so the decimal separator does not depend on
	/// the machine locale. The first branch returns an empty string unless the link is up or
	/// resultQueue already holds traces.
	/// </summary>
	private string BuildStatusText()
	{
		string result = "";
		CultureInfo invariantCulture = CultureInfo.InvariantCulture;
		string numberFormat = ObfuscatedStringCache.GetString(667386177);
		if (this.IsReadyCheck(false))
		{
			if (this.isConnected || this.resultQueue.GetCount() > 0)
			{
				result = string.Concat(new string[]
				{
					"\r\n\r\nStart Frequency: ",
					this.GetStartOffsetWithCorrection().ToString(numberFormat, invariantCulture),
					ObfuscatedStringCache.GetString(667342612),
					this.GetSpanFromStepsWithOffset().ToString(numberFormat, invariantCulture),
					"\r\nCenter Frequency: ",
					this.GetCenterWithOffset().ToString(numberFormat, invariantCulture),
					"\r\nSpan: ",
					this.GetSpanMhz().ToString(numberFormat, invariantCulture),
					"\r\nResolution Bandwidth: ",
					(this.amplitudeOffset * 1000.0).ToString("", invariantCulture),
					"\r\n"
				});
				// The video bandwidth line is written only when referenceLevel is positive.
				if (this.referenceLevel > 0.0)
				{
					result = result + "Video Bandwidth: " + this.referenceLevel.ToString("", invariantCulture) + "\r\n";
				}
				result = result + "Reference Level: " + this.attenuation.ToString("", invariantCulture) + ObfuscatedStringCache.GetString(667386907);
				result = result + "Amplitude Correction: " + this.noiseOffset.ToString(numberFormat, invariantCulture) + "\r\n";
				// Both branches finish with one of two cached texts, chosen by isFixedSpan, the
				// flag set by SetOffsetApplied and ParseDeviceRecord.
				if (this.isFixedSpan)
				{
					result += ObfuscatedStringCache.GetString(667342759);
				}
				else
				{
					result += ObfuscatedStringCache.GetString(667342778);
				}
			}
		}
		else if (this.IsConnected2())
		{
			// Builds the report from the limit fields and the averaging, LNA and attenuation
			// settings rather than from the sweep geometry.
			result = string.Concat(new string[]
			{
				ObfuscatedStringCache.GetString(667342813),
				this.highLimit.ToString(numberFormat, invariantCulture),
				ObfuscatedStringCache.GetString(667342816),
				this.lowLimit.ToString(numberFormat, invariantCulture),
				ObfuscatedStringCache.GetString(667342612),
				this.offsetLevel.ToString(numberFormat, invariantCulture),
				"\r\nVideo Bandwidth: ",
				this.GetStepSize().ToString(numberFormat, invariantCulture),
				"\r\nRefresh Rate: ",
				this.deviceType.ToString(ObfuscatedStringCache.GetString(667386977)),
				"\r\nLNA State: ",
				this.hasExtendedData.ToString(),
				"\r\nAverage: ",
				this.pointCount2.ToString(ObfuscatedStringCache.GetString(667342932)),
				"\r\nAttenuation: ",
				this.dataLength.ToString(ObfuscatedStringCache.GetString(667396838)),
				ObfuscatedStringCache.GetString(667382676)
			});
			result = result + "Amplitude Correction: " + this.noiseOffset.ToString(numberFormat, invariantCulture) + "\r\n";
			if (this.isFixedSpan)
			{
				result += ObfuscatedStringCache.GetString(667342759);
			}
			else
			{
				result += ObfuscatedStringCache.GetString(667342778);
			}
		}
		return result;
	}

	public string GetDeviceName()
	{
		return this.deviceName;
	}

	public string GetSerialNumberText()
	{
		return this.serialNumberText;
	}

	public string GetHardwareRevision()
	{
		return this.altSerialNumber;
	}

	public TraceData.AnalyzerMode GetOperatingMode()
	{
		return this.operatingMode;
	}

	public double GetSweepStartMhz()
	{
		return this.gainFactor;
	}

	public void SetSweepStartMhz(double value)
	{
		this.gainFactor = value;
	}

	public double GetSweepStopMhz()
	{
		return this.frequencyOffset;
	}

	public void SetSweepStopMhz(double value)
	{
		this.frequencyOffset = value;
	}

	public double GetCenterFrequency()
	{
		return this.centerFrequency;
	}

	public void SetCenterFrequency(double value)
	{
		this.centerFrequency = value;
	}

	/// <summary>
	/// Adds noiseOffset to centerFrequency, clamps negative results to 0 and caches the result. For
	/// example, center 10 with offset -15 gives 0.
	/// </summary>
	public double GetAdjustedFrequency()
	{
		this.adjustedFrequency = this.centerFrequency + this.noiseOffset;
		if (this.adjustedFrequency < 0.0)
		{
			this.adjustedFrequency = 0.0;
		}
		return this.adjustedFrequency;
	}

	public void SetAdjustedFrequency(double value)
	{
		this.adjustedFrequency = value;
	}

	/// <summary>
	/// Recomputes the value from LicenseManager's tertiary rate plus noiseOffset on every call, so
	/// a value stored by SetTimeOffset is replaced at the next read.
	/// </summary>
	public double GetTimeOffset()
	{
		this.thresholdHigh = (double)LicenseManager.GetTertiaryRate() + this.noiseOffset;
		return this.thresholdHigh;
	}

	public void SetTimeOffset(double value)
	{
		this.thresholdHigh = value;
	}

	public double GetMarkerLevel()
	{
		return this.lastReading;
	}

	public void SetMarkerLevel(double value)
	{
		this.lastReading = value;
	}

	public double GetPowerSpan()
	{
		return this.floorDbm;
	}

	public void SetPowerSpan(double value)
	{
		this.floorDbm = value;
	}

	public double GetPowerLow()
	{
		return this.ceilingDbm;
	}

	public void SetPowerLow(double value)
	{
		this.ceilingDbm = value;
	}

	/// <summary>
	/// Adds attenuation and the input offset to the stored level, and the setter subtracts both, so
	/// the two round-trip. For example, ceilingDbm -80 with attenuation 10 and input offset 0 reads
	/// -70, and writing -70 stores -80.
	/// </summary>
	public double GetPowerLowWithOffset()
	{
		return this.ceilingDbm + (double)this.attenuation + this.GetInputOffset();
	}

	public void SetPowerLowWithOffset(double value)
	{
		this.ceilingDbm = value - (double)this.attenuation - this.GetInputOffset();
	}

	public double GetPowerHigh()
	{
		return this.baseDbm;
	}

	public void SetPowerHigh(double value)
	{
		this.baseDbm = value;
	}

	public double GetPowerHighWithOffset()
	{
		return this.baseDbm + (double)this.attenuation + this.GetInputOffset();
	}

	public void SetPowerHighWithOffset(double value)
	{
		this.baseDbm = value - (double)this.attenuation - this.GetInputOffset();
	}

	/// <summary>
	/// The Take methods read and clear their flag, so each raised flag is reported to only one
	/// caller.
	/// </summary>
	public bool TakeSweepPending()
	{
		bool flag = this.isAutoRange;
		this.isAutoRange = false;
		return flag;
	}

	public bool TakeTraceReady()
	{
		bool flag = this.isSweeping;
		this.isSweeping = false;
		return flag;
	}

	public bool TakeCalibrated()
	{
		bool flag = this.isCalibrated;
		this.isCalibrated = false;
		return flag;
	}

	public bool GetIsVerbose()
	{
		return this.isEnabledFlag;
	}

	public void SetIsVerbose(bool value)
	{
		this.isEnabledFlag = value;
	}

	public double GetReferenceLevel()
	{
		return this.referenceLevel;
	}

	public void SetReferenceLevel(double value)
	{
		this.referenceLevel = value;
	}

	public double[] GetTraceBuffer()
	{
		return this.frequencyTable;
	}

	public ushort GetPointCount()
	{
		return this.pointCount;
	}

	public float GetSweepTime()
	{
		return this.floorLevel;
	}

	public void SetSweepTime(float value)
	{
		this.floorLevel = value;
	}

	public float GetAttenuation()
	{
		return this.attenuation;
	}

	public void SetAttenuation(float value)
	{
		this.attenuation = value;
	}

	public double GetOffsetCorrection()
	{
		return this.noiseOffset;
	}

	public void SetOffsetCorrection(double value)
	{
		this.noiseOffset = value;
	}

	public void SetOffsetApplied(bool value)
	{
		this.isFixedSpan = value;
	}

	public string GetPortName()
	{
		return this.serialPort.PortName;
	}

	public string GetPortLabel()
	{
		return this.modelLabel;
	}

	public void SetPortLabel(string value)
	{
		this.modelLabel = value;
	}

	public TraceSet GetPrimaryTrace()
	{
		return this.primaryTrace;
	}

	public CalibrationStore GetConfigStore()
	{
		return this.calibrationData;
	}

	public TraceSet GetTraceStore()
	{
		return this.resultQueue;
	}

	public PageStore GetLimits()
	{
		return this.limits;
	}

	public SignalRecording GetLeftChannel()
	{
		return this.leftChannel;
	}

	public SignalRecording GetRightChannel()
	{
		return this.rightChannel;
	}

	public ushort GetSelectedIndex()
	{
		return this.channelIndex;
	}

	/// <summary>
	/// Clamps the index to limits.NextId(). For example, with NextId 5, index 9 stores 5 and index
	/// 3 stores 3.
	/// </summary>
	public void SetSelectedIndex(ushort index)
	{
		if ((int)index > (int)this.limits.NextId())
		{
			this.channelIndex = this.limits.NextId();
		}
		else
		{
			this.channelIndex = index;
		}
	}

	/// <summary>
	/// True only when the isCalibrated2 flag is set and autoStopFired is clear.
	/// </summary>
	public bool IsEnabledAndIdle()
	{
		return this.isCalibrated2 && !this.autoStopFired;
	}

	public void SetIsEnabled(bool value)
	{
		this.isCalibrated2 = value;
	}

	public double GetStartOffset()
	{
		return this.startFrequency;
	}

	public void SetStartOffset(double value)
	{
		this.startFrequency = value;
	}

	/// <summary>
	/// Clamps start plus noiseOffset at 0. The setter subtracts the offset without clamping, so a
	/// start below the offset reads back as 0. For example, start 1 with offset -3 reads 0.
	/// </summary>
	public double GetStartOffsetWithCorrection()
	{
		double result;
		if (this.startFrequency + this.noiseOffset < 0.0)
		{
			result = 0.0;
		}
		else
		{
			result = this.startFrequency + this.noiseOffset;
		}
		return result;
	}

	public void SetStartOffsetWithCorrection(double value)
	{
		this.startFrequency = value - this.noiseOffset;
	}

	public double GetStepSizeMhz()
	{
		return this.amplitudeOffset;
	}

	public void SetStepSizeMhz(double value)
	{
		this.amplitudeOffset = value;
	}

	/// <summary>
	/// Multiplies amplitudeOffset by 1,000,000 and rounds to a whole number. For example, 0.0125
	/// gives 12500.
	/// </summary>
	public double GetStepSizeKhz()
	{
		return Math.Round(this.amplitudeOffset * 1000.0 * 1000.0);
	}

	/// <summary>
	/// The end of the sweep is start plus step times deviceAddress. For example, start 100, step
	/// 0.5 and deviceAddress 112 give 156.
	/// </summary>
	public double GetSpanFromSteps()
	{
		return this.startFrequency + this.amplitudeOffset * (double)this.deviceAddress;
	}

	public double GetSpanFromStepsWithOffset()
	{
		return this.GetSpanFromSteps() + this.noiseOffset;
	}

	/// <summary>
	/// The WiFi analyzer mode on the 6G models reports a fixed 645.0. Every other case uses step
	/// times deviceAddress.
	/// </summary>
	public double GetSpanMhz()
	{
		double result;
		if (this.operatingMode == TraceData.AnalyzerMode.MODE_WIFI_ANALYZER && (this.activeModel == LicenseManager.ModelType.MODEL_6G || this.activeModel == LicenseManager.ModelType.MODEL_6G_PLUS))
		{
			result = 645.0;
		}
		else
		{
			result = this.amplitudeOffset * (double)this.deviceAddress;
		}
		return result;
	}

	public double GetHalfSpanCenter()
	{
		return this.startFrequency + this.GetSpanMhz() / 2.0;
	}

	/// <summary>
	/// When the corrected start clamps to 0, the center is measured from 0 as half the span.
	/// Otherwise the raw half-span center has noiseOffset added. For example, start 2 with offset
	/// -5 clamps to 0, so the center is span / 2.
	/// </summary>
	public double GetCenterWithOffset()
	{
		double result;
		if (this.GetStartOffsetWithCorrection() == 0.0)
		{
			result = this.GetStartOffsetWithCorrection() + this.GetSpanMhz() / 2.0;
		}
		else
		{
			result = this.GetHalfSpanCenter() + this.noiseOffset;
		}
		return result;
	}

	public double GetPowerLowLevel()
	{
		return this.maxThreshold;
	}

	public void SetPowerLowLevel(double value)
	{
		this.maxThreshold = value;
	}

	public double GetPowerMidLevel()
	{
		return this.lowLimit;
	}

	public void SetPowerMidLevel(double value)
	{
		this.lowLimit = value;
	}

	public double GetPowerHighLevel()
	{
		return this.highLimit;
	}

	/// <summary>
	/// Rounds to three decimals before storing. For example, 23.43849 becomes 23.438.
	/// </summary>
	public void SetPowerHighLevel(double value)
	{
		this.highLimit = Math.Round(1000.0 * value) / 1000.0;
	}

	public double GetPowerPeakLevel()
	{
		return this.offsetLevel;
	}

	public void SetPowerPeakLevel(double value)
	{
		this.offsetLevel = value;
	}

	public double GetPowerMidWithOffset()
	{
		double result;
		if (this.lowLimit + this.noiseOffset < 0.0)
		{
			result = 0.0;
		}
		else
		{
			result = this.lowLimit + this.noiseOffset;
		}
		return result;
	}

	public void SetPowerMidWithOffset(double value)
	{
		this.lowLimit = value - this.noiseOffset;
	}

	/// <summary>
	/// When highLimit plus the offset is negative, ResetFrequencyRange runs and the constant 23.438
	/// is returned rather than a value read back from the fields.
	/// </summary>
	public double GetPowerHighWithOffset2()
	{
		double result;
		if (this.highLimit + this.noiseOffset < 0.0)
		{
			this.ResetFrequencyRange();
			result = 23.438;
		}
		else
		{
			result = this.highLimit + this.noiseOffset;
		}
		return result;
	}

	public void SetPowerHighWithOffsetValue(double value)
	{
		this.highLimit = value - this.noiseOffset;
	}

	public double GetPowerPeakWithOffset()
	{
		return this.offsetLevel + this.noiseOffset;
	}

	public void SetPowerPeakWithOffset(double value)
	{
		this.offsetLevel = value - this.noiseOffset;
	}

	public ushort GetSampleCount()
	{
		return this.pointCount2;
	}

	public void SetSampleCount(ushort value)
	{
		this.pointCount2 = value;
	}

	public ushort GetDataLength()
	{
		return this.dataLength;
	}

	public void SetDataLength(ushort value)
	{
		this.dataLength = value;
	}

	public bool GetHasExtendedData()
	{
		return this.hasExtendedData;
	}

	public void SetHasExtendedData(bool value)
	{
		this.hasExtendedData = value;
	}

	public byte GetDeviceType()
	{
		return this.deviceType;
	}

	public void SetDeviceType(byte value)
	{
		this.deviceType = value;
	}

	public bool GetIsLocked()
	{
		return this.hasFrame2;
	}

	public bool GetIsOverload()
	{
		return this.hasMarker;
	}

	public void SetIsOverload(bool value)
	{
		this.hasMarker = value;
	}

	public byte GetErrorCode()
	{
		return this.errorCode;
	}

	public void SetErrorCode(byte value)
	{
		this.errorCode = value;
	}

	public bool GetIsWarmingUp()
	{
		return this.isLinked;
	}

	public void SetIsWarmingUp(bool value)
	{
		this.isLinked = value;
	}

	public byte GetRevisionCode()
	{
		return this.linkByte;
	}

	public void SetRevisionCode(byte value)
	{
		this.linkByte = value;
	}

	public double GetBatteryValue()
	{
		return this.lowDbm;
	}

	public void SetBatteryValue(double value)
	{
		this.lowDbm = value;
	}

	public double GetBatteryLevel()
	{
		return this.ratio;
	}

	public void SetBatteryLevel(double value)
	{
		this.ratio = value;
	}

	public double GetBatteryPercent()
	{
		return this.highDbm;
	}

	public void SetBatteryPercent(double value)
	{
		this.highDbm = value;
	}

	public double GetBatteryReserve()
	{
		return this.spanDbm;
	}

	public void SetBatteryReserve(double value)
	{
		this.spanDbm = value;
	}

	public double GetBatteryMax()
	{
		return this.batteryLevel;
	}

	public TraceProcessor GetCommandPort()
	{
		return this.commandPort;
	}

	public bool GetIsStreaming()
	{
		return this.autoStopFired;
	}

	public void SetIsStreaming(bool value)
	{
		this.autoStopFired = value;
	}

	public bool GetIsCalibrating()
	{
		return this.isCaptureActive;
	}

	public bool GetIsAutoScan()
	{
		return this.hasPendingFrame;
	}

	public void SetIsAutoScan(bool value)
	{
		this.hasPendingFrame = value;
	}

	public int GetRetryCount()
	{
		return this.averageCount;
	}

	public bool GetIsBlocksReady()
	{
		return this.isBlocksReady;
	}

	public void SetIsBlocksReady(bool value)
	{
		this.isBlocksReady = value;
	}

	public bool TakeResetRequested()
	{
		bool flag = this.isInverted;
		this.isInverted = false;
		return flag;
	}

	public void SetResetRequested(bool value)
	{
		this.isInverted = value;
	}

	public MountController.DeviceState GetState()
	{
		return this.state;
	}

	public void SetState(MountController.DeviceState value)
	{
		this.state = value;
	}

	/// <summary>
	/// Runs the managed cleanup path, then stops the finalizer so the cleanup does not run a second
	/// time.
	/// </summary>
	public void Dispose()
	{
		this.Dispose(true);
		GC.SuppressFinalize(this);
	}

	/// <summary>
	/// StopReader runs on every call, from the finalizer too and before the isDisposed guard. The
	/// port is closed before it is disposed and then set to null, and the port and deviceMutex are
	/// released only when disposing is true.
	/// </summary>
	protected void Dispose(bool disposing)
	{
		this.StopReader();
		if (!this.isDisposed)
		{
			if (disposing)
			{
				if (this.serialPort != null)
				{
					if (this.serialPort.IsOpen)
					{
						this.serialPort.Close();
					}
					this.serialPort.Dispose();
					this.serialPort = null;
				}
				if (this.deviceMutex != null)
				{
					this.deviceMutex.Dispose();
					this.deviceMutex = null;
				}
			}
			this.isDisposed = true;
		}
	}

	/// <summary>
	/// Clears isRunning, stops the command port worker and waits up to 2000 ms for the reader
	/// thread. If the thread is still running after that, it is logged and aborted. Exceptions are
	/// swallowed so that CloseConnection always runs afterwards.
	/// </summary>
	public void StopReader()
	{
		try
		{
			if (this.isRunning)
			{
				this.isRunning = false;
				this.commandPort.StopWorker();
				if (this.readerThread != null && this.readerThread.IsAlive)
				{
					if (!this.readerThread.Join(2000))
					{
						this.Log(ObfuscatedStringCache.GetString(667342952), true);
						this.readerThread.Abort();
					}
				}
			}
		}
		catch (Exception)
		{
		}
		this.CloseConnection(this.isEnabledFlag);
	}

	~MountController()
	{
		this.Dispose(false);
	}

	/// <summary>
	/// Compares with the current culture, ignoring case. A null text throws NullReferenceException.
	/// </summary>
	public static bool EndsWithIgnoreCase(string text, string suffix)
	{
		return text.EndsWith(suffix, StringComparison.CurrentCultureIgnoreCase);
	}

	/// <summary>
	/// Uses the same formula as GetSpanFromSteps: start plus step times deviceAddress.
	/// </summary>
	public double GetSpanFromStepsRaw()
	{
		return this.startFrequency + this.amplitudeOffset * (double)this.deviceAddress;
	}

	/// <summary>
	/// Because of the Conditional attribute, calls are compiled only where the NOT_RFETABPRO symbol
	/// is defined; everywhere else the call is dropped.
	/// </summary>
	[Conditional("NOT_RFETABPRO")]
	public void SendSweepCommand(double startMhz, double stopMhz, double topDbm, double bottomDbm, double sweepTimeUs, int delayMs, ushort steps)
	{
		// In the checked block, a double-to-uint or double-to-short cast that is out of range
		// throws OverflowException instead of wrapping.
		checked
		{
			if (this.isConnected)
			{
				// Clamps the band to the span the device accepts, starting no lower than
				// GetCenterFrequency and stopping no higher than the tertiary rate, and clamps the
				// levels to at most 35 and at least -120.
				if (startMhz < this.GetCenterFrequency())
				{
					startMhz = this.GetCenterFrequency();
				}
				if (stopMhz > (double)LicenseManager.GetTertiaryRate())
				{
					stopMhz = (double)LicenseManager.GetTertiaryRate();
				}
				if (topDbm > 35.0)
				{
					topDbm = 35.0;
				}
				if (bottomDbm < -120.0)
				{
					bottomDbm = -120.0;
				}
				// Frequencies are truncated to whole kHz and sent as eight hex digits. For
				// example, 2400.5 MHz becomes 2400500 kHz, written "0024A0F4".
				uint startKhz = (uint)(startMhz * 1000.0);
				uint stopKhz = (uint)(stopMhz * 1000.0);
				short top = (short)topDbm;
				short bottom = (short)bottomDbm;
				string topText = string.Empty;
				if (top >= 0)
				{
					topText = top.ToString(ObfuscatedStringCache.GetString(667342932));
				}
				else
				{
					topText = top.ToString(ObfuscatedStringCache.GetString(667386977));
				}
				string bottomText = string.Empty;
				if (bottom >= 0)
				{
					bottomText = bottom.ToString(ObfuscatedStringCache.GetString(667342932));
				}
				else
				{
					bottomText = bottom.ToString(ObfuscatedStringCache.GetString(667386977));
				}
				// A level text shorter than four characters gets a leading plus sign, so each
				// level field has a fixed width in the frame.
				if (topText.Length < 4)
				{
					topText = "+" + topText;
				}
				if (bottomText.Length < 4)
				{
					bottomText = "+" + bottomText;
				}
				string text = string.Concat(new string[]
				{
					"M",
					startKhz.ToString("X8"),
					" ",
					stopKhz.ToString("X8"),
					" ",
					topText,
					" ",
					bottomText
				});
				// A sweep time from 3 to 620 µs sets the point count to the span in kHz divided by
				// the time, clamped to 111–65535, and the time is then recomputed from the clamped
				// count. For example, a 10 MHz span at 620 µs gives 16 points, clamped to 111,
				// which gives 90.09 µs; that is in range, so 111 is appended. If the recomputed
				// time is out of range, it is logged and no count is sent.
				if (sweepTimeUs >= 3.0 && sweepTimeUs <= 620.0)
				{
					uint points = Convert.ToUInt32(Math.Round((stopMhz - startMhz) * 1000.0 / sweepTimeUs));
					if (points < 111u)
					{
						points = 111u;
					}
					if (points > 65535u)
					{
						points = 65535u;
					}
					sweepTimeUs = Math.Round((stopMhz - startMhz) * 1000.0) / (double)points;
					if (sweepTimeUs >= 3.0 && sweepTimeUs <= 620.0)
					{
						text = text + " " + points.ToString(ObfuscatedStringCache.GetString(667396838));
					}
					else
					{
						this.Log("sweep time is out of range: " + sweepTimeUs.ToString() + " us", true);
					}
				}
				else if ((int)steps > 0 && (int)steps <= 65535 && (int)steps >= 111)
				{
					text = text + " " + steps.ToString(ObfuscatedStringCache.GetString(667396838));
				}
				this.SendCommand(text);
				// Blocks the calling thread for delayMs after sending.
				Thread.Sleep(delayMs);
			}
		}
	}

	/// <summary>
	/// Sends a 'k' frame whose point count is based on 25 kHz spacing.
	/// </summary>
	public void SendSweepCommandSimple(double startMhz, double stopMhz, int delayMs)
	{
		checked
		{
			if (this.isConnected)
			{
				if (startMhz < this.GetCenterFrequency())
				{
					startMhz = this.GetCenterFrequency();
				}
				if (stopMhz > (double)LicenseManager.GetTertiaryRate())
				{
					stopMhz = (double)LicenseManager.GetTertiaryRate();
				}
				uint steps;
				uint startKhz = (uint)(startMhz * 1000.0);
				uint stopKhz = (uint)(stopMhz * 1000.0);
				// Under checked arithmetic, the uint subtraction throws OverflowException if the
				// clamped stop falls below the clamped start. For example, 2400000 to 2500000 kHz
				// gives 100000 / 25 = 4000 steps.
				steps = Convert.ToUInt32(Math.Ceiling((stopKhz - startKhz) / 25.0));
				if (steps > 65534u)
				{
					steps = 65534u;
					this.Log("SweepTime exceeding 65534: " + steps.ToString(), true);
				}
				else if (steps < 100u)
				{
					steps = 100u;
					this.Log("SweepTime below 100: " + steps.ToString(), true);
				}
				// Makes the count even, and steps + 1 is sent, so the transmitted count is always
				// odd. For example, a 2525 kHz span gives 101 steps, which becomes 102, so 103 is
				// sent.
				if ((steps & 1u) != 0u)
				{
					steps += 1u;
				}
				string text = string.Concat(new string[]
				{
					"k",
					startKhz.ToString("X8"),
					" ",
					stopKhz.ToString("X8"),
					" ",
					(steps + 1u).ToString(ObfuscatedStringCache.GetString(667396838))
				});
				this.SendCommand(text);
				Thread.Sleep(delayMs);
			}
		}
	}

	/// <summary>
	/// The buffer needs more than minLength bytes and header[1] must equal frameType. A frameLength
	/// of 0 takes the length from header[2]. The frame is taken only once frameLength + 4 bytes are
	/// buffered; then frameLength + 2 are read into commandQueue, and a following line break is
	/// skipped. For example, header[2] = 10 needs 14 bytes and reads 12.
	/// </summary>
	private bool TryReadFrame(CircularBuffer buffer, ReadOnlySpan<byte> header, int minLength, char frameType, ushort frameLength)
	{
		bool result = false;
		if (buffer.GetCount() > minLength && header[1] == (byte)frameType)
		{
			if (frameLength == 0)
			{
				frameLength = header[2];
			}
			if (buffer.GetCount() >= frameLength + 4)
			{
				result = true;
				this.commandQueue.Enqueue(buffer.ReadString(frameLength + 2, false));
				if (buffer.StartsWithNewline(0))
				{
					buffer.Skip(2);
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Writes the bytes from LicenseManager.GenerateKeyBytes straight to the port with WriteRaw
	/// rather than through SendCommand.
	/// </summary>
	public void SendModeCommand(bool enable)
	{
		byte[] keyBytes;
		LicenseManager.GenerateKeyBytes(enable, out keyBytes);
		this.WriteRaw(keyBytes, keyBytes.Length);
	}

	private void NotifyLabel(string label)
	{
		this.parentDevice.RaiseLabelNotification(label);
	}

	/// <summary>
	/// Acts only when isBlocksReady is set. The arrays are created once, but every call replaces
	/// all of their elements with new images. Block i starts at i * 4096, so the 512 main blocks
	/// start from 0 to 2093056. The eight left and C blocks share addresses 0 to 28672 and are
	/// rebuilt only when includeChannels is true.
	/// </summary>
	public void AllocateBlocks(bool includeChannels)
	{
		checked
		{
			if (this.isBlocksReady)
			{
				if (this.measurementBlocksA == null)
				{
					this.measurementBlocksA = new MemoryImage[512];
				}
				if (this.leftBlocks == null)
				{
					this.leftBlocks = new MemoryImage[8];
				}
				if (this.measurementBlocksC == null)
				{
					this.measurementBlocksC = new MemoryImage[8];
				}
				int lastBlock = this.measurementBlocksA.Length - 1;
				for (int i = 0; i <= lastBlock; i++)
				{
					this.measurementBlocksA[i] = new MemoryImage();
					this.measurementBlocksA[i].SetAddress((uint)(i * 4096));
				}
				int lastChannelBlock = this.leftBlocks.Length - 1;
				for (int j = 0; j <= lastChannelBlock && includeChannels; j++)
				{
					this.leftBlocks[j] = new MemoryImage();
					this.leftBlocks[j].SetAddress((uint)(j * 4096));
					this.measurementBlocksC[j] = new MemoryImage();
					this.measurementBlocksC[j].SetAddress((uint)(j * 4096));
				}
			}
		}
	}

	/// <summary>
	/// A deviceAddress above 111 is reset through SetResolution(112).
	/// </summary>
	private void ClampStepSize()
	{
		if (this.deviceAddress > 111)
		{
			this.SetResolution(112);
		}
	}

	/// <summary>
	/// Picks the mode byte from isEnabled and the expansion flag, and sends nothing when no case
	/// matches. With isEnabled set, the main path sends 0 when the main unit is active or
	/// connected, and 1 for the three listed sub-models. The expansion path sends 64 from firmware
	/// 3.15 on. With isEnabled clear, the expansion path sends 0 when the expansion is active, and
	/// the main path sends 128 from firmware 3.15 on.
	/// </summary>
	public void SendRegisterCommand(uint address, byte register, bool expansion)
	{
		bool send = false;
		byte value = 1;
		if (this.isEnabled)
		{
			if (!expansion)
			{
				if (this.IsMainActive() || this.IsConnectedCheck(false))
				{
					value = 0;
					send = true;
				}
				else if (this.deviceSubModel == LicenseManager.ModelType.MODEL_WSUB3G || this.deviceSubModel == LicenseManager.ModelType.Model2400 || this.deviceSubModel == LicenseManager.ModelType.MODEL_WSUB1G)
				{
					send = true;
				}
			}
			else if (this.IsSubModelEnabled() && this.IsFirmwareAtLeast(3.15))
			{
				value = 64;
				send = true;
			}
		}
		else if (expansion)
		{
			if (this.IsSubModelEnabled())
			{
				value = 0;
				send = true;
			}
		}
		else if (this.IsMainActive() && this.IsFirmwareAtLeast(3.15))
		{
			value = 128;
			send = true;
		}
		if (send)
		{
			// Clears the reset-requested flag read by TakeResetRequested before the write goes
			// out.
			this.isInverted = false;
			// The frame is 'W', the mode byte, the register, then the address in four bytes, low
			// byte first. For example, address 1024 gives 0x00, 0x04, 0x00, 0x00.
			this.SendCommand(string.Concat(new string[]
			{
				"W",
				Convert.ToChar(value).ToString(),
				Convert.ToChar(register).ToString(),
				Convert.ToChar(address & 255u).ToString(),
				Convert.ToChar(address >> 8 & 255u).ToString(),
				Convert.ToChar(address >> 16 & 255u).ToString(),
				Convert.ToChar(address >> 24 & 255u).ToString()
			}));
		}
	}

	/// <summary>
	/// Values below 255 are sent as value - 1, and 255 is sent unchanged. For example, 10 sends
	/// char 9. A value of 0 gives -1, which makes Convert.ToChar throw OverflowException.
	/// </summary>
	public void SendByteCommand(byte value)
	{
		if ((int)value < 255)
		{
			this.SendCommand("x" + Convert.ToChar(value - 1).ToString());
		}
		else
		{
			this.SendCommand("x" + Convert.ToChar(value).ToString());
		}
	}

	public bool GetIsVerboseFlag()
	{
		return this.isCalibrating;
	}

	public void SetIsVerboseFlag(bool value)
	{
		this.isCalibrating = value;
	}

	/// <summary>
	/// Resets the main unit with register 63 at address 1024, or the expansion with register 31 at
	/// address 0, through the same permission rules as SendRegisterCommand.
	/// </summary>
	public void SendResetCommand(bool expansion)
	{
		ushort address = 1024;
		byte register = 63;
		if (expansion)
		{
			address = 0;
			register = 31;
		}
		this.SendRegisterCommand((uint)address, register, expansion);
	}

	/// <summary>
	/// Maps each supported field to a fixed address and register. Any other field is logged and
	/// nothing is sent.
	/// </summary>
	public void SendCalibrationCommand(MountController.CalibrationField field)
	{
		switch (field)
		{
		case MountController.CalibrationField.DATE:
			this.SendRegisterCommand(50u, 3, false);
			break;
		case MountController.CalibrationField.MAIN_SN:
			this.SendRegisterCommand(200u, 3, false);
			break;
		case MountController.CalibrationField.EXPANSION_FW_CAL:
			this.SendRegisterCommand(220u, 1, false);
			break;
		case MountController.CalibrationField.GENERATOR_EXPANSION_SN:
			this.SendRegisterCommand(240u, 3, false);
			break;
		default:
			this.Log("eReadProductionInfo_t not supported for Radio checksum calculation: " + field.ToString(), false);
			break;
		}
	}

	public void NotifyCommandSent(ushort command, string text)
	{
		this.parentDevice.RaiseCommandSent(command, false, false, ref text);
	}

	/// <summary>
	/// Pulls one queued reply per pass. A reply containing errorMarker fails the wait, even when it
	/// would also match. An exact match with expected, or one containing any non-empty alternative,
	/// succeeds. The method sleeps 100 ms only when no reply was waiting. ProcessQueuedResponses is
	/// called once more with true on every exit.
	/// </summary>
	public bool WaitForResponse(string expected, int attempts, string[] alternatives, string errorMarker)
	{
		bool result = false;
		bool failed = false;
		string response = string.Empty;
		bool hasAlternatives = alternatives != null && alternatives.Length > 0;
		bool hasErrorMarker = !string.IsNullOrEmpty(errorMarker);
		int attempt = 0;
		while (attempt < attempts && !result && !failed)
		{
			this.ProcessQueuedResponses(false, out response);
			bool hasResponse = !string.IsNullOrEmpty(response);
			if (hasResponse)
			{
				if (hasErrorMarker && response.Contains(errorMarker))
				{
					failed = true;
				}
				else if (response == expected)
				{
					result = true;
				}
				else
				{
					if (hasAlternatives)
					{
						foreach (string alternative in alternatives)
						{
							if (!string.IsNullOrEmpty(alternative) && response.Contains(alternative))
							{
								result = true;
								break;
							}
						}
					}
					if (hasResponse && !result)
					{
						// The continue skips both the sleep and attempt++, so non-matching replies
						// are read one after another without using up attempts.
						continue;
					}
				}
			}
			if (!result && !failed)
			{
				Thread.Sleep(100);
			}
			attempt++;
		}
		string remaining = string.Empty;
		this.ProcessQueuedResponses(true, out remaining);
		return result && !failed;
	}

	/// <summary>
	/// The inner loop reads queued replies until the queue is empty or one equals expected, so
	/// unmatched replies use no attempt. Each empty attempt sleeps 100 ms, so 10 attempts wait
	/// about one second in total.
	/// </summary>
	public bool WaitForExactResponse(string expected, int attempts)
	{
		bool result = false;
		string response = string.Empty;
		for (int attempt = 0; attempt < attempts && !result; attempt++)
		{
			bool hasResponse;
			do
			{
				this.ProcessQueuedResponses(false, out response);
				hasResponse = !string.IsNullOrEmpty(response);
				result = (hasResponse && response == expected);
			}
			while (hasResponse && !result);
			if (!result)
			{
				Thread.Sleep(100);
			}
		}
		string remaining = string.Empty;
		this.ProcessQueuedResponses(true, out remaining);
		return result;
	}

	/// <summary>
	/// The frame is '?', the high byte of the command, the low byte, then the text. For example,
	/// command 0x0102 sends chars 1 and 2.
	/// </summary>
	public void SendStringCommand(ushort command, string text)
	{
		this.SendCommand("?" + Convert.ToChar(command >> 8 & 255).ToString() + Convert.ToChar(command & 255).ToString() + text);
	}

	/// <summary>
	/// Uses the same '?' header as SendStringCommand, followed by a single byte value.
	/// </summary>
	public void SendByteValueCommand(ushort command, byte value)
	{
		this.SendCommand("?" + Convert.ToChar(command >> 8 & 255).ToString() + Convert.ToChar(command & 255).ToString() + Convert.ToChar(value).ToString());
	}

	public bool IsConnectedCheck(bool value)
	{
		return true;
	}

	public bool IsReadyCheck(bool value)
	{
		return true;
	}

	public ushort GetFileVersion()
	{
		return this.activeChannel;
	}

	public void SetFileVersion(ushort value)
	{
		this.activeChannel = value;
	}

	/// <summary>
	/// Returns false for an empty record or source. Otherwise the record is normalised by replacing
	/// and stripping cached substrings, lower-cased and split on '@'. With fewer than eight fields,
	/// or a field that cannot be parsed, an exception propagates to the caller.
	/// </summary>
	private bool ParseDeviceRecord(string record, string source)
	{
		bool result;
		if (string.IsNullOrEmpty(record))
		{
			result = false;
		}
		else if (string.IsNullOrEmpty(source))
		{
			result = false;
		}
		else
		{
			string[] fields = record.Replace(ObfuscatedStringCache.GetString(667409047), ObfuscatedStringCache.GetString(667376178)).ToLower()
				.Replace(ObfuscatedStringCache.GetString(667343227), string.Empty)
				.Replace(ObfuscatedStringCache.GetString(667343252), string.Empty)
				.Replace(ObfuscatedStringCache.GetString(667343262), string.Empty)
				.Replace(ObfuscatedStringCache.GetString(667343267), string.Empty)
				.Replace(ObfuscatedStringCache.GetString(667343287), string.Empty)
				.Replace(ObfuscatedStringCache.GetString(667343303), string.Empty)
				.Replace(ObfuscatedStringCache.GetString(667343313), string.Empty)
				.Replace(ObfuscatedStringCache.GetString(667343333), string.Empty)
				.Replace(ObfuscatedStringCache.GetString(667343356), string.Empty)
				.Replace(ObfuscatedStringCache.GetString(667343374), string.Empty)
				.Replace(ObfuscatedStringCache.GetString(667382676), string.Empty)
				.Replace(ObfuscatedStringCache.GetString(667343376), string.Empty)
				.Replace(ObfuscatedStringCache.GetString(667343395), string.Empty)
				.Split(new char[]
				{
					'@'
				});
			// Fields 0 to 2 are parsed with the invariant culture and go to parentDevice's
			// offset-aware setters for high, mid and peak.
			this.parentDevice.SetPowerHighWithOffsetValue(double.Parse(fields[0], CultureInfo.InvariantCulture));
			this.parentDevice.SetPowerMidWithOffset(double.Parse(fields[1], CultureInfo.InvariantCulture));
			this.parentDevice.SetPowerPeakWithOffset(double.Parse(fields[2], CultureInfo.InvariantCulture));
			// Field 3 is parsed only so that bad text throws; its value is not stored.
			double.Parse(fields[3], CultureInfo.InvariantCulture);
			this.parentDevice.SetDeviceType(Convert.ToByte(fields[4]));
			this.parentDevice.SetHasExtendedData(fields[5] == "manual");
			this.parentDevice.SetSampleCount(Convert.ToUInt16(fields[6]));
			this.parentDevice.SetDataLength(Convert.ToUInt16(fields[7]));
			// Clears both offsets and sets isFixedSpan before the optional fields, so a record
			// with only eight fields leaves no offset in place.
			this.parentDevice.SetOffsetCorrection(0.0);
			this.noiseOffset = 0.0;
			this.isFixedSpan = true;
			// Field 8 holds an offset. Field 9, when present, sets isFixedSpan, which decides
			// whether the offset goes to this object's noiseOffset or to
			// parentDevice.SetOffsetCorrection.
			if (fields.Length >= 9)
			{
				double offset = 0.0;
				if (fields.Length >= 9)
				{
					offset = double.Parse(fields[8], CultureInfo.InvariantCulture);
				}
				if (fields.Length >= 10)
				{
					this.isFixedSpan = fields[9].Equals("true");
				}
				if (this.isFixedSpan)
				{
					this.noiseOffset = offset;
				}
				else
				{
					this.parentDevice.SetOffsetCorrection(offset);
				}
			}
			result = true;
		}
		return result;
	}
}
