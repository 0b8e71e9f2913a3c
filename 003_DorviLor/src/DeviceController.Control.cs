/*
 * Sends control commands to the device through WriteCommand and keeps several local settings in
 * fields. SetScanRange checks every limit, logging each failure, and writes its command only if
 * all checks pass. SetChannelConfig clamps the dwellSeconds field before building its command.
 * Stop, Resume and SetChannelConfig sleep after writing, so the calling thread is blocked.
 */
using System;
using System.Threading;

internal sealed partial class DeviceController : IDisposable
{
	public void SetScanRange(double startKhz, double stopKhz, double stepHz, double maxSpanMhz, double minSpanMhz, bool includePeaks)
	{
		bool isValid = true;
		if (startKhz >= stopKhz)
		{
			isValid = false;
			LogMessage(StringTable.nlv(429683787) + startKhz.ToString() + StringTable.nlv(429746517) + stopKhz.ToString(), false);
		}
		// Frequency limits are lowResistor and lowGainDb multiplied by 1000; each check runs even
		// after an earlier failure, so every problem is logged.
		if (startKhz > lowResistor * 1000.0 || startKhz < lowGainDb * 1000.0)
		{
			isValid = false;
			LogMessage(StringTable.nlv(429684651) + startKhz.ToString(), false);
		}
		if (stopKhz > lowResistor * 1000.0 || stopKhz < lowGainDb * 1000.0)
		{
			isValid = false;
			LogMessage(StringTable.nlv(429684722) + stopKhz.ToString(), false);
		}
		// Example: start 2400000 kHz and stop 2500000 kHz give a span of 100 MHz.
		double spanMhz = (stopKhz - startKhz) / 1000.0;
		if (spanMhz > maxSpanMhz || spanMhz < minSpanMhz)
		{
			isValid = false;
			LogMessage(StringTable.nlv(429681318) + spanMhz.ToString(), false);
		}
		double[] limits = GetSampleBuffer();
		// The first and last entries of GetSampleBuffer serve as the lower and upper step limits.
		if (stepHz > limits[limits.Length - 1] || stepHz < limits[0])
		{
			isValid = false;
			LogMessage(StringTable.nlv(429681384) + stepHz.ToString(), false);
		}
		// Values are cast to int before formatting, so fractional kHz or Hz are dropped.
		string command = StringTable.nlv(429681322) + ((int)startKhz).ToString(StringTable.nlv(429686494)) + StringTable.nlv(429732689) + ((int)stopKhz).ToString(StringTable.nlv(429686494)) + StringTable.nlv(429732689) + ((int)stepHz).ToString(StringTable.nlv(429686494));
		if (includePeaks && isValid && HasAnyPeak())
		{
			// Peaks are added only for a valid range; the arguments are converted to MHz.
			string peaks = BuildPeakReport(startKhz / 1000.0, stopKhz / 1000.0, stepHz / 1000000.0);
			if (!string.IsNullOrEmpty(peaks))
			{
				command += peaks;
			}
		}
		if (isValid)
		{
			WriteCommand(command);
			return;
		}
		// Invalid input is never sent; the built command is logged instead.
		LogMessage(StringTable.nlv(429684518) + command + StringTable.nlv(429684550), false);
	}

	public void SetChannelConfig(ushort value, bool running, int channelNumber, bool extendedDwell)
	{
		uint code = (uint)value;
		uint reserved = 0U;
		// dwellSeconds is clamped in place, so the corrected value carries over to later calls;
		// the 2500 s ceiling applies only without extended dwell.
		if (dwellSeconds < 1.0)
		{
			LogMessage(StringTable.nlv(429681212) + 1.ToString() + StringTable.nlv(429681217) + dwellSeconds.ToString() + StringTable.nlv(429681277), false);
			dwellSeconds = 1.0;
		}
		else if (!extendedDwell && dwellSeconds > 2500.0)
		{
			LogMessage(StringTable.nlv(429680028) + 2500.ToString() + StringTable.nlv(429681217) + dwellSeconds.ToString() + StringTable.nlv(429680033), false);
			dwellSeconds = 2500.0;
		}
		// Example: 2.5 s becomes 2500 ms.
		uint dwellMs = Convert.ToUInt32(dwellSeconds * 1000.0);
		if (extendedDwell && dwellMs >= 10000000U)
		{
			// Extended dwell is capped below ten million ms, and dwellSeconds is updated to match,
			// here 9999.999 s.
			dwellMs = 9999999U;
			dwellSeconds = dwellMs / 1000.0;
		}
		LogMessage(StringTable.nlv(429680064) + (extendedDwell ? StringTable.nlv(429680097) : StringTable.nlv(429680104)) + StringTable.nlv(429679902) + code.ToString() + StringTable.nlv(429679884) + dwellMs.ToString(StringTable.nlv(429686494)) + StringTable.nlv(429679921) + (running ? StringTable.nlv(429776133) : StringTable.nlv(429751753)) + StringTable.nlv(429732689) + channelNumber.ToString(), false);
		// These fields are updated before the command is written.
		isHoldEnabled = true;
		channel = (byte)channelNumber;
		isRunning = running;
		WriteCommand(StringTable.nlv(429684484) + code.ToString(StringTable.nlv(429686494)) + StringTable.nlv(429732689) + reserved.ToString(StringTable.nlv(429686494)) + StringTable.nlv(429732689) + dwellMs.ToString(StringTable.nlv(429684528)) + StringTable.nlv(429732689) + (running ? StringTable.nlv(429776133) : StringTable.nlv(429751753)) + StringTable.nlv(429732689) + channelNumber.ToString() + StringTable.nlv(429732689) + (extendedDwell ? StringTable.nlv(429776133) : StringTable.nlv(429751753)));
		Thread.Sleep(100);
	}

	public void Stop()
	{
		WriteCommand(StringTable.nlv(429679909));
		// Stop also clears the serial number and firmware flags and resets other state.
		ResetSampleState(false);
		hasSerialNumber = false;
		hasFirmware = false;
		ResetState();
		Thread.Sleep(1000);
	}

	public void Initialize()
	{
		WriteCommand(StringTable.nlv(429748996));
	}

	public void Resume()
	{
		WriteCommand(StringTable.nlv(429749020));
		Thread.Sleep(1000);
	}

	public void SetBand(Band band, ushort value)
	{
		WriteCommand(StringTable.nlv(429679954) + Convert.ToUInt16(band).ToString() + StringTable.nlv(429732689) + value.ToString());
	}

	public void UseTwoPointFourGhz()
	{
		SetBand(Band._2_4GHZ, 0);
	}

	public void UseFiveGhz()
	{
		SetBand(Band._5GHZ, 0);
	}

	public void UseSixGhz()
	{
		SetBand(Band._6GHZ, 0);
	}

	public byte GetTxPower()
	{
		return modeCode;
	}

	/// <summary>
	/// Only stores the value in modeCode; no command is sent.
	/// </summary>
	public void SetTxPower(byte value)
	{
		modeCode = value;
	}

	public byte GetRxGain()
	{
		return rxGain;
	}

	public void SetRxGain(byte value)
	{
		rxGain = value;
	}

	public bool IsAutoMode()
	{
		return isAutoMode;
	}

	public void SetAutoMode(bool value)
	{
		isAutoMode = value;
	}

	public ConnectionState GetMode()
	{
		// Firmware older than 3.31 always reports Connected, whatever connectionState holds.
		if (IsVersionSupported())
		{
			return connectionState;
		}
		return ConnectionState.Connected;
	}

	private bool IsVersionSupported()
	{
		return IsFirmwareAtLeast(3.31);
	}
}
