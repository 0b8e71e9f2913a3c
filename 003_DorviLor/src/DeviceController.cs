/*
 * Drives a serial-attached RF measurement device and the data it produces. Connect, ClosePort,
 * OpenPort, Disconnect and WriteRaw all lock on serialPort, and isConnected gates raw writes.
 * Header strings are split into model, firmware and sweep fields, and sweep commands are built
 * from span fields and sent with WriteCommand. Loaded files or traces fill the shared stores, and
 * display levels, mode and an average-interval text come from their first and last records. A
 * table of up to 16 frequency ranges is encoded as point-index bytes, and Disconnect returns
 * nearly all device fields to their defaults.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

internal sealed partial class DeviceController : IDisposable
{
	/// <summary>
	/// Reads two header strings: the sweep header sets dwell, marker and sweep-enable fields, and
	/// the model header sets model, firmware and gain fields. Each is lowercased, has table tokens
	/// replaced or removed, then split on '@'. While connected it returns at once, so live device
	/// fields are not touched.
	/// </summary>
	private void ParseHeaderLine(string sweepHeader, string modelHeader)
	{
		if (isConnected)
		{
			return;
		}
		if (!string.IsNullOrEmpty(sweepHeader))
		{
			// Number fields use the invariant culture, so '.' is the decimal separator. A field
			// that is not a number throws FormatException, and this method does not catch it.
			string[] sweepFields = sweepHeader.Replace(StringTable.Get(429729569), StringTable.Get(429685121)).ToLower().Replace(StringTable.Get(429685177), string.Empty)
				.Replace(StringTable.Get(429685166), string.Empty)
				.Replace(StringTable.Get(429685111), string.Empty)
				.Replace(StringTable.Get(429685101), string.Empty)
				.Replace(StringTable.Get(429685156), string.Empty)
				.Replace(StringTable.Get(429685201), string.Empty)
				.Replace(StringTable.Get(429684891), string.Empty)
				.Replace(StringTable.Get(429684885), string.Empty)
				.Replace(StringTable.Get(429684865), string.Empty)
				.Replace(StringTable.Get(429684919), string.Empty)
				.Replace(StringTable.Get(429684898), string.Empty)
				.Replace(StringTable.Get(429685026), string.Empty)
				.Replace(StringTable.Get(429685073), string.Empty)
				.Replace(StringTable.Get(429746501), string.Empty)
				.Split('@');
			// These defaults are set before the field count is checked. A sweep header with fewer
			// than 6 fields therefore leaves dwell and markers at zero and sweep enabled.
			dwellSeconds = 0.0;
			markerOffset = 0f;
			markerLevel = 0.0;
			isSweepEnabled = true;
			if (sweepFields.Length >= 6)
			{
				if (sweepFields.Length >= 6)
				{
					dwellSeconds = double.Parse(sweepFields[5], CultureInfo.InvariantCulture);
				}
				if (sweepFields.Length >= 7)
				{
					markerOffset = (float)double.Parse(sweepFields[6], CultureInfo.InvariantCulture);
				}
				if (sweepFields.Length >= 8)
				{
					markerLevel = double.Parse(sweepFields[7], CultureInfo.InvariantCulture);
				}
				if (sweepFields.Length >= 9)
				{
					// The flag is true only when field 8 equals the table string exactly. With
					// exactly 8 fields it keeps the true default set above.
					isSweepEnabled = sweepFields[8].Equals(StringTable.Get(429753871));
				}
			}
		}
		if (string.IsNullOrEmpty(modelHeader))
		{
			return;
		}
		// Unlike the sweep header, hyphens here also become '@' and so act as separators. One
		// token is replaced with the lowercased MODEL_NONE name so that ParseModel can map it.
		string[] modelFields = modelHeader.Replace(StringTable.Get(429729569), StringTable.Get(429685121)).ToLower().Replace('-', '@')
			.Replace(StringTable.Get(429685177), string.Empty)
			.Replace(StringTable.Get(429684944), string.Empty)
			.Replace(StringTable.Get(429684984), string.Empty)
			.Replace(StringTable.Get(429684971), string.Empty)
			.Replace(StringTable.Get(429684760), string.Empty)
			.Replace(StringTable.Get(429684757), string.Empty)
			.Replace(StringTable.Get(429685166), string.Empty)
			.Replace(StringTable.Get(429684793), Units.DeviceModel.MODEL_NONE.ToString().ToLower())
			.Replace(StringTable.Get(429746501), string.Empty)
			.Split('@');
		firmwareVersion = string.Empty;
		primaryModel = Units.DeviceModel.MODEL_NONE;
		secondaryModel = Units.DeviceModel.MODEL_NONE;
		activeModel = Units.DeviceModel.MODEL_NONE;
		isAlternateMode = false;
		// With five or fewer fields the model stays MODEL_NONE and the firmware string stays empty,
		// as in MountController.ApplyTraceLabels.
		if (modelFields.Length <= 5)
		{
			return;
		}
		// Field 2 holds the main model and field 3 the expansion model. A marker token in the
		// expansion field turns on alternate mode, and the marker is then removed from both before
		// ParseModel sees them.
		string mainModel = modelFields[2];
		string expansionModel = modelFields[3];
		isAlternateMode = false;
		if (expansionModel.Contains(StringTable.Get(429686112).ToLower()))
		{
			isAlternateMode = true;
		}
		mainModel = mainModel.Replace(StringTable.Get(429686112).ToLower(), string.Empty);
		expansionModel = expansionModel.Replace(StringTable.Get(429686112).ToLower(), string.Empty);
		if (mainModel.Equals(StringTable.Get(429684825)))
		{
			mainModel = StringTable.Get(429684809);
		}
		primaryModel = ParseModel(mainModel);
		secondaryModel = ParseModel(expansionModel);
		// Alternate mode makes the expansion model the active one; otherwise the main model is
		// active.
		if (isAlternateMode)
		{
			activeModel = secondaryModel;
		}
		else
		{
			activeModel = primaryModel;
		}
		// Field 1 is kept as text, while fields 4 and 5 must parse as invariant-culture numbers or
		// the method throws.
		firmwareVersion = modelFields[1];
		lowGainDb = double.Parse(modelFields[4], CultureInfo.InvariantCulture);
		lowResistor = double.Parse(modelFields[5], CultureInfo.InvariantCulture);
		referenceOhms = 0.0;
	}

	/// <summary>
	/// Always stores the new state, but only acts on the device when apply is set and the model is
	/// WSUB3G or HasSubGhzModel() returns true. With calibration loaded and manual mode, leaving
	/// MAX_HOLD sends a calibrate command; otherwise entering MAX_HOLD sends a zero command. A 500
	/// ms pause comes before each send.
	/// </summary>
	private void SetHoldMode(Units.DeviceState state, bool apply)
	{
		deviceState = state;
		if (!apply || (activeModel != Units.DeviceModel.MODEL_WSUB3G && !HasSubGhzModel()))
		{
			return;
		}
		if (isCalibrationLoaded && !isAutoMode)
		{
			if (deviceState != Units.DeviceState.MAX_HOLD)
			{
				LogMessage(StringTable.Get(429684862), false);
				Thread.Sleep(500);
				SendCalibrateCommand();
			}
		}
		else if (deviceState == Units.DeviceState.MAX_HOLD)
		{
			LogMessage(StringTable.Get(429685664), false);
			Thread.Sleep(500);
			SendZeroCommand();
		}
	}

	/// <summary>
	/// Does nothing when not connected. The write holds the serialPort lock, the same lock Connect,
	/// ClosePort, OpenPort and Disconnect take. Failures are logged as debug messages and not
	/// rethrown.
	/// </summary>
	public void WriteRaw(byte[] buffer, int count)
	{
		if (!isConnected)
		{
			return;
		}
		try
		{
			Monitor.Enter(serialPort);
			serialPort.Write(buffer, 0, count);
		}
		catch (Exception ex)
		{
			LogMessage(StringTable.Get(429685529) + ex.ToString(), true);
		}
		finally
		{
			Monitor.Exit(serialPort);
		}
	}

	private void LogMessage(string message, bool isDebug)
	{
		if (isDebug)
		{
			// Debug messages get a prefix; both kinds go through the same EnqueueMessage queue.
			EnqueueMessage(new ChannelSlot(StringTable.Get(429685504) + message));
		}
		else
		{
			EnqueueMessage(new ChannelSlot(message));
		}
	}

	/// <summary>
	/// Writes the spectrum store to fileName together with report and status text. includeLimits
	/// only decides whether frameAssembler is passed or null.
	/// </summary>
	public bool LoadSpectrumFile(string fileName, bool includeLimits)
	{
		if (includeLimits)
		{
			return spectrumStore.SaveBinary(fileName, BuildReportText(), BuildStatusText(), frameAssembler, activeFilePath, activeFileName);
		}
		return spectrumStore.SaveBinary(fileName, BuildReportText(), BuildStatusText(), null, activeFilePath, activeFileName);
	}

	public bool LoadWifiFile(string fileName, bool includeLimits)
	{
		if (includeLimits)
		{
			// Same write pattern for range A, always in format V4.
			return GetRangeA().Save(SeriesBase.FileFormat.V4, fileName, BuildReportText(), BuildStatusText(), frameAssembler, activeFilePath, activeFileName);
		}
		return GetRangeA().Save(SeriesBase.FileFormat.V4, fileName, BuildReportText(), BuildStatusText(), null, activeFilePath, activeFileName);
	}

	public bool LoadZeroSpanFile(string fileName, bool includeLimits)
	{
		if (includeLimits)
		{
			// Same write pattern for range B, always in format V6.
			return GetRangeB().Save(SeriesBase.FileFormat.V6, fileName, BuildReportText(), BuildStatusText(), frameAssembler, activeFilePath, activeFileName);
		}
		return GetRangeB().Save(SeriesBase.FileFormat.V6, fileName, BuildReportText(), BuildStatusText(), null, activeFilePath, activeFileName);
	}

	/// <summary>
	/// Returns false when there is no active trace. Otherwise the trace is wrapped in a one-record
	/// series so it can be written with SaveBinary.
	/// </summary>
	public bool ExportTrace(string fileName)
	{
		if (!HasActiveTrace())
		{
			return false;
		}
		SpectrumSeries series = new SpectrumSeries(1);
		series.AddTrace(activeTrace);
		return series.SaveBinary(fileName, BuildReportText(), BuildStatusText(), null, activeFilePath, activeFileName);
	}

	/// <summary>
	/// Loads a V0 binary file into a fresh series and discards its header outputs. The step size is
	/// then overwritten with the current GetStepSize2() value. activeTrace changes only when the
	/// load succeeds.
	/// </summary>
	private bool ParseTraceFile(string fileName)
	{
		bool result = false;
		SpectrumSeries series = new SpectrumSeries(1);
		series.SetFormat(SeriesBase.FileFormat.V0);
		if (series.LoadBinary(fileName, out var _, out var _, out var _, out var _))
		{
			series.GetRecord(0).SetStepSize(GetStepSize2());
			result = true;
			activeTrace = series.GetRecord(0);
		}
		return result;
	}

	/// <summary>
	/// Skips blank lines and lines starting with a table prefix, splits the rest with a regex, and
	/// keeps rows with at least two fields. Column 0 is frequency and column 1 is the value. Any
	/// parse or I/O exception returns false, and activeTrace is assigned only at the end, so a
	/// failed load leaves it unchanged.
	/// </summary>
	public bool LoadCsvTrace(string fileName)
	{
		bool result = true;
		try
		{
			List<string[]> rows = new List<string[]>();
			string[] lines = File.ReadAllLines(fileName);
			foreach (string line in lines)
			{
				if (!string.IsNullOrWhiteSpace(line) && !line.Trim().StartsWith(StringTable.Get(429742226)))
				{
					string[] fields = Regex.Split(line, StringTable.Get(429685565));
					if (fields.Length >= 2)
					{
						rows.Add(fields);
					}
				}
			}
			// Step size assumes evenly spaced rows: e.g. 101 rows from 100 to 200 give
			// (200-100)/100 = 1.0 per point. Fewer than two rows give no step size, so the load
			// fails.
			if (rows.Count < 2)
			{
				return false;
			}
			// Start comes from the first row and step from the first and last rows, so frequencies
			// in the rows between are not checked.
			double startFrequency = Convert.ToDouble(rows[0][0], CultureInfo.InvariantCulture);
			double stepSize = (Convert.ToDouble(rows[rows.Count - 1][0], CultureInfo.InvariantCulture) - startFrequency) / (double)(rows.Count - 1);
			TraceData trace = new TraceData(startFrequency, stepSize, (ushort)rows.Count);
			ushort index = 0;
			foreach (string[] row in rows)
			{
				string value = row[1];
				trace.SetValue(index, (float)Convert.ToDouble(value, CultureInfo.InvariantCulture));
				index++;
			}
			activeTrace = trace;
		}
		catch
		{
			result = false;
		}
		return result;
	}

	public FrameAssembler GetLimitTable()
	{
		return frameAssembler;
	}

	public bool HasLimitValue(string key)
	{
		return frameAssembler.HasValue(key);
	}

	public float GetLimitValue(int index)
	{
		return frameAssembler.GetValue(index);
	}

	/// <summary>
	/// Chooses a loader by file extension, ignoring case: one extension loads a V1 binary into
	/// spectrumStore, the other goes to ParseTraceFile, and any other returns false. Markers are
	/// zeroed first because ParseHeaderLine leaves them alone when the sweep header is empty or
	/// while connected.
	/// </summary>
	public bool LoadSpectrumLine(string fileName)
	{
		string sweepHeader = string.Empty;
		string modelHeader = string.Empty;
		if (EndsWithIgnoreCase(fileName, StringTable.Get(429772524)))
		{
			spectrumStore.SetFormat(SeriesBase.FileFormat.V1);
			markerLevel = 0.0;
			markerOffset = 0f;
			if (!spectrumStore.LoadBinary(fileName, out modelHeader, out sweepHeader, out var _, out var _))
			{
				return false;
			}
			hasNewData = true;
			isLoggingEnabled = true;
			// Display limits come from the data range. For example, min -90 and max -20 give
			// SetDisplayCorrected(-25) and SetDisplayLevel(-75).
			spectrumStore.GetValueRange(out var minValue, out var maxValue, frameAssembler);
			// Runs after the load because the headers are out-parameters of LoadBinary.
			ParseHeaderLine(sweepHeader, modelHeader);
			SetDisplayCorrected(maxValue - 5.0);
			SetDisplayLevel(minValue + 15.0);
			TraceData firstTrace = spectrumStore.GetRecord(0);
			SetDisplayPower(firstTrace.GetAmplitude());
			centerFrequency = firstTrace.GetCenterFrequency();
			// Receives the last point index: a 112-point trace gives 111.
			SetDeviceAddress((ushort)(firstTrace.GetPointCount() - 1));
			if (firstTrace.IsWifi())
			{
				analyzerMode = Units.OperatingMode.MODE_WIFI_ANALYZER;
			}
			else
			{
				analyzerMode = Units.OperatingMode.MODE_SPECTRUM_ANALYZER;
			}
			displayText = firstTrace.GetPointCount() + StringTable.Get(429685538);
			// Average interval is the seconds between the first and last records divided by the
			// gaps between them (TotalHours*3600 equals TotalSeconds). For example, 11 records
			// over 5 s give 0.5 s, which is below 1, so it is shown as 500 with the millisecond
			// format; 2.5 s would be shown in seconds.
			if (spectrumStore.GetCount() > 1)
			{
				averageInterval = 0.0;
				TimeSpan timeSpan = spectrumStore.GetRecord((ushort)(spectrumStore.GetCount() - 1)).GetTimestamp() - firstTrace.GetTimestamp();
				averageInterval = timeSpan.TotalHours * 3600.0 / (double)(spectrumStore.GetCount() - 1);
				displayText = ((!(averageInterval < 1.0)) ? (StringTable.Get(429685592) + averageInterval.ToString(StringTable.Get(429731496)) + StringTable.Get(429685570) + displayText) : (StringTable.Get(429685592) + (averageInterval * 1000.0).ToString(StringTable.Get(429726824)) + StringTable.Get(429685591) + displayText));
			}
			return true;
		}
		if (EndsWithIgnoreCase(fileName, StringTable.Get(429770970)))
		{
			return ParseTraceFile(fileName);
		}
		return false;
	}

	/// <summary>
	/// Puts a single trace into the store and repeats the display update used by file loading. No
	/// header is parsed and hasNewData is not set. A null trace changes nothing.
	/// </summary>
	public void ApplySpectrum(TraceData trace)
	{
		if (trace != null)
		{
			spectrumStore.ReplaceWith(trace);
			isLoggingEnabled = true;
			spectrumStore.GetValueRange(out var minValue, out var maxValue, frameAssembler);
			SetDisplayCorrected(maxValue - 5.0);
			SetDisplayLevel(minValue + 15.0);
			TraceData firstTrace = spectrumStore.GetRecord(0);
			SetDisplayPower(firstTrace.GetAmplitude());
			centerFrequency = firstTrace.GetCenterFrequency();
			SetDeviceAddress((ushort)(firstTrace.GetPointCount() - 1));
			if (firstTrace.IsWifi())
			{
				analyzerMode = Units.OperatingMode.MODE_WIFI_ANALYZER;
			}
			else
			{
				analyzerMode = Units.OperatingMode.MODE_SPECTRUM_ANALYZER;
			}
			displayText = firstTrace.GetPointCount() + StringTable.Get(429685538);
			if (spectrumStore.GetCount() > 1)
			{
				averageInterval = 0.0;
				TimeSpan timeSpan = spectrumStore.GetRecord((ushort)(spectrumStore.GetCount() - 1)).GetTimestamp() - firstTrace.GetTimestamp();
				averageInterval = timeSpan.TotalHours * 3600.0 / (double)(spectrumStore.GetCount() - 1);
				displayText = ((!(averageInterval < 1.0)) ? (StringTable.Get(429685592) + averageInterval.ToString(StringTable.Get(429731496)) + StringTable.Get(429685570) + displayText) : (StringTable.Get(429685592) + (averageInterval * 1000.0).ToString(StringTable.Get(429726824)) + StringTable.Get(429685591) + displayText));
			}
		}
	}

	/// <summary>
	/// Loads channel A and keeps the file path and title it returns. Item 0 is cast to
	/// PowerMeterSample, so an item of another type throws InvalidCastException, which is not
	/// caught. deviceAddress is set directly here instead of through SetDeviceAddress.
	/// </summary>
	public bool LoadPowerMeterFile(string fileName)
	{
		string sweepHeader = string.Empty;
		string modelHeader = string.Empty;
		string filePath = string.Empty;
		string fileTitle = string.Empty;
		if (EndsWithIgnoreCase(fileName, StringTable.Get(429772524)))
		{
			markerLevel = 0.0;
			markerOffset = 0f;
			if (!channelA.Load(fileName, out modelHeader, out sweepHeader, out filePath, out fileTitle))
			{
				return false;
			}
			activeFilePath = filePath;
			activeFileName = fileTitle;
			hasNewData = true;
			isLoggingEnabled = true;
			channelA.GetRange(out var minValue, out var maxValue, frameAssembler, false);
			SetDisplayCorrected(maxValue - 5.0);
			SetDisplayLevel(minValue + 15.0);
			PowerMeterSample firstSample = (PowerMeterSample)channelA.GetItem(0);
			noiseFloor = firstSample.GetLevel();
			SetDisplayPower(firstSample.GetPower());
			centerFrequency = firstSample.GetFrequency();
			deviceAddress = (ushort)(firstSample.GetPointCount() - 1);
			analyzerMode = Units.OperatingMode.MODE_POWER_METER;
			displayText = firstSample.GetPointCount() + StringTable.Get(429685538);
			if (channelA.GetCount() > 1)
			{
				averageInterval = 0.0;
				TimeSpan timeSpan = channelA.GetItem((ushort)(channelA.GetCount() - 1)).GetTimestamp() - firstSample.GetTimestamp();
				averageInterval = timeSpan.TotalHours * 3600.0 / (double)(channelA.GetCount() - 1);
				displayText = ((!(averageInterval < 1.0)) ? (StringTable.Get(429685592) + averageInterval.ToString(StringTable.Get(429731496)) + StringTable.Get(429685570) + displayText) : (StringTable.Get(429685592) + (averageInterval * 1000.0).ToString(StringTable.Get(429726824)) + StringTable.Get(429685591) + displayText));
			}
		}
		else
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Mirrors LoadPowerMeterFile for channel B: item 0 must be a Waveform, its level goes to
	/// peakLevel, and the mode becomes zero span.
	/// </summary>
	public bool LoadZeroSpanSweep(string fileName)
	{
		string sweepHeader = string.Empty;
		string modelHeader = string.Empty;
		string filePath = string.Empty;
		string fileTitle = string.Empty;
		if (EndsWithIgnoreCase(fileName, StringTable.Get(429772524)))
		{
			markerLevel = 0.0;
			markerOffset = 0f;
			if (!channelB.Load(fileName, out modelHeader, out sweepHeader, out filePath, out fileTitle))
			{
				return false;
			}
			activeFilePath = filePath;
			activeFileName = fileTitle;
			hasNewData = true;
			isLoggingEnabled = true;
			channelB.GetRange(out var minValue, out var maxValue, frameAssembler, false);
			SetDisplayCorrected(maxValue - 5.0);
			SetDisplayLevel(minValue + 15.0);
			Waveform firstWaveform = (Waveform)channelB.GetItem(0);
			peakLevel = firstWaveform.GetLevel();
			SetDisplayPower(firstWaveform.GetPower());
			centerFrequency = firstWaveform.GetFrequency();
			deviceAddress = (ushort)(firstWaveform.GetPointCount() - 1);
			analyzerMode = Units.OperatingMode.MODE_ZERO_SPAN;
			displayText = firstWaveform.GetPointCount() + StringTable.Get(429685538);
			if (channelB.GetCount() > 1)
			{
				averageInterval = 0.0;
				TimeSpan timeSpan = channelB.GetItem((ushort)(channelB.GetCount() - 1)).GetTimestamp() - firstWaveform.GetTimestamp();
				averageInterval = timeSpan.TotalHours * 3600.0 / (double)(channelB.GetCount() - 1);
				displayText = ((!(averageInterval < 1.0)) ? (StringTable.Get(429685592) + averageInterval.ToString(StringTable.Get(429731496)) + StringTable.Get(429685570) + displayText) : (StringTable.Get(429685592) + (averageInterval * 1000.0).ToString(StringTable.Get(429726824)) + StringTable.Get(429685591) + displayText));
			}
		}
		else
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Empties the limits collection and moves the index back to 0.
	/// </summary>
	public void RestartAcquisition()
	{
		GetLimits().Clear();
		SetIndex(0);
	}

	/// <summary>
	/// Packs rxGain into a flags byte: bit 0 becomes bit 1 (value 2), and bits 1–4 (mask 0x1E)
	/// shift left 3 into bits 4–7. For example, rxGain 0x0B gives 0x02 | (0x0A&lt;&lt;3) = 0x52.
	/// </summary>
	public byte GetStatusFlags2()
	{
		byte flags = 0;
		if ((rxGain & 1) == 1)
		{
			flags = 2;
		}
		return (byte)(flags | ((rxGain & 0x1E) << 3));
	}

	/// <summary>
	/// Reverses GetStatusFlags2: 0x52 gives (0x50&gt;&gt;3) = 0x0A, then bit 1 adds 1, giving 0x0B.
	/// Bits 0, 2 and 3 of flags are ignored.
	/// </summary>
	private void SetStatusFlags(byte flags)
	{
		rxGain = (byte)((flags & 0xF0) >> 3);
		if ((flags & 2) == 2)
		{
			rxGain = (byte)(rxGain | 1);
		}
	}

	/// <summary>
	/// Feeds one byte, most significant bit first, into a 16-bit CRC with polynomial 0x1021. For
	/// each bit, the XOR of the data bit and the CRC's top bit decides whether the polynomial is
	/// applied after the shift. Callers chain bytes by passing the returned value back in and
	/// choose their own seed. The ushort compound shift drops bit 16.
	/// </summary>
	public static ushort ComputeCrc16(byte data, ushort crc)
	{
		for (ushort bit = 0; bit < 8; bit++)
		{
			ushort dataBit = Convert.ToUInt16(((data >> (7 - bit)) & 1) == 1);
			ushort crcBit = Convert.ToUInt16(((crc >> 15) & 1) == 1);
			crc <<= 1;
			if ((crcBit ^ dataBit) == 1)
			{
				crc ^= 0x1021;
			}
		}
		return crc;
	}

	/// <summary>
	/// Only copies max frequency, base power and dwell into dataRecorder.
	/// </summary>
	public void SaveSettings()
	{
		dataRecorder.SetMaxFrequency(maxFrequency);
		dataRecorder.SetBasePower(GetBasePower());
		dataRecorder.SetDwellTime(dwellSeconds);
	}

	/// <summary>
	/// Returns what clock.Copy() gives while the clock lock is held, the same lock used by
	/// HasSamples and ClearSamples.
	/// </summary>
	public SampleQueue GetSampleBuffer2()
	{
		SampleQueue result = null;
		try
		{
			Monitor.Enter(clock);
			result = clock.Copy();
		}
		finally
		{
			Monitor.Exit(clock);
		}
		return result;
	}

	/// <summary>
	/// True only when the queue count is above zero, read under the clock lock.
	/// </summary>
	public bool HasSamples()
	{
		bool result = false;
		try
		{
			Monitor.Enter(clock);
			result = clock != null && clock.GetCount() > 0;
		}
		finally
		{
			Monitor.Exit(clock);
		}
		return result;
	}

	private void ClearSamples()
	{
		try
		{
			Monitor.Enter(clock);
			clock.Truncate(0);
		}
		finally
		{
			Monitor.Exit(clock);
		}
	}

	/// <summary>
	/// Rows are created lazily as 16 pairs of {start, end}, and minCode counts the filled rows. A
	/// full table logs and ignores the call. A new range is compared only with the last filled row.
	/// With last row [100,200], adding [150,250] extends it to [100,250], adding [120,180] or
	/// [50,150] is dropped, and adding [300,400] fills a new row.
	/// </summary>
	public void AddPeak(double startFrequency, double endFrequency)
	{
		if (matrix == null)
		{
			matrix = new double[16][];
			for (int i = 0; i < 16; i++)
			{
				matrix[i] = new double[2];
			}
		}
		if (minCode >= 16)
		{
			LogMessage(StringTable.Get(429685305) + 16, false);
			return;
		}
		bool addNew = true;
		bool merged = false;
		if (minCode > 0)
		{
			double previousEnd = matrix[minCode - 1][1];
			if (startFrequency <= previousEnd)
			{
				if (endFrequency > previousEnd)
				{
					matrix[minCode - 1][1] = endFrequency;
					merged = true;
					LogMessage(StringTable.Get(429685624) + minCode + StringTable.Get(429685402) + previousEnd + StringTable.Get(429685388) + endFrequency, false);
				}
				else
				{
					LogMessage(StringTable.Get(429685435) + startFrequency + StringTable.Get(429729569) + endFrequency + StringTable.Get(429685468) + (minCode - 1), false);
					addNew = false;
				}
			}
		}
		if (addNew && !merged)
		{
			matrix[minCode][0] = startFrequency;
			matrix[minCode][1] = endFrequency;
			LogMessage(StringTable.Get(429685501) + minCode + StringTable.Get(429685265) + startFrequency + StringTable.Get(429685388) + endFrequency + StringTable.Get(429685250), false);
			minCode++;
		}
	}

	/// <summary>
	/// Resets both counters and replaces every row with zeros while keeping the matrix allocated.
	/// Rows with a zero start or end are treated as empty by HasAnyPeak and BuildPeakReport.
	/// </summary>
	public void ClearPeaks()
	{
		minCode = 0;
		maxCode = 0;
		if (matrix == null)
		{
			return;
		}
		for (int i = 0; i < 16; i++)
		{
			matrix[i] = new double[2];
			Array.Clear(matrix[i], 0, 2);
		}
	}

	private bool HasAnyPeak()
	{
		if (matrix != null)
		{
			// A row counts only when both its start and end are nonzero.
			return matrix.Any((double[] peak) => peak[0] != 0.0 && peak[1] != 0.0);
		}
		return false;
	}

	/// <summary>
	/// Clips each stored range to [startFrequency, endFrequency] and turns it into point indexes.
	/// Ceiling for the first and floor for the last keep both indexes inside the clipped range.
	/// Each range becomes four chars: the high and low bytes of the first index, then of the last.
	/// For example, sweep 100–200 with step 0.5 and range [150,180] give indexes 100 and 160, so
	/// 0x00,0x64,0x00,0xA0. Any exception, including a null matrix, gives an empty string.
	/// </summary>
	private string BuildPeakReport(double startFrequency, double endFrequency, double stepSize)
	{
		string text = string.Empty;
		try
		{
			bool found = false;
			maxCode = 0;
			LogMessage(StringTable.Get(429685373), false);
			for (int index = 0; index < 16; index++)
			{
				double peakStart = matrix[index][0];
				double peakEnd = matrix[index][1];
				LogMessage(StringTable.Get(429684104) + (index + 1) + StringTable.Get(429732866) + peakStart + StringTable.Get(429685388) + peakEnd + StringTable.Get(429685250), false);
				// Rows are skipped when empty, when start is not below end, or when they lie
				// wholly outside the sweep.
				if (peakStart == 0.0 || peakEnd == 0.0)
				{
					continue;
				}
				if (peakStart >= peakEnd)
				{
					LogMessage(StringTable.Get(429684047) + peakStart + StringTable.Get(429730102) + peakEnd + StringTable.Get(429684076), false);
					continue;
				}
				if (peakEnd <= startFrequency || peakStart >= endFrequency)
				{
					LogMessage(StringTable.Get(429683996) + startFrequency + StringTable.Get(429685388) + endFrequency + StringTable.Get(429685250), false);
					continue;
				}
				double clippedStart = Math.Max(startFrequency, peakStart);
				double clippedEnd = Math.Min(endFrequency, peakEnd);
				ushort firstPoint = (ushort)Math.Ceiling((clippedStart - startFrequency) / stepSize);
				ushort lastPoint = (ushort)Math.Floor((clippedEnd - startFrequency) / stepSize);
				byte firstHigh = (byte)(firstPoint >> 8);
				byte firstLow = (byte)firstPoint;
				byte lastHigh = (byte)(lastPoint >> 8);
				byte lastLow = (byte)lastPoint;
				found = true;
				text = text + Convert.ToChar(firstHigh) + Convert.ToChar(firstLow) + Convert.ToChar(lastHigh) + Convert.ToChar(lastLow);
				LogMessage(StringTable.Get(429684156) + clippedStart + StringTable.Get(429730102) + clippedEnd + StringTable.Get(429684179) + firstPoint + StringTable.Get(429732689) + lastPoint + StringTable.Get(429750295), false);
				if (clippedStart <= startFrequency && clippedEnd >= endFrequency)
				{
					LogMessage(StringTable.Get(429684172) + startFrequency + StringTable.Get(429685388) + endFrequency, false);
				}
				maxCode++;
			}
			if (found)
			{
				// The header is added only when a range was found, and the count is written as
				// maxCode-1: two ranges give 1. With no ranges the result is empty, with no
				// header.
				text = StringTable.Get(429749020) + (maxCode - 1).ToString(StringTable.Get(429683882)) + text;
			}
			return text;
		}
		catch (Exception ex)
		{
			LogMessage(StringTable.Get(429683875) + ex.ToString(), false);
			return string.Empty;
		}
	}

	/// <summary>
	/// Compares the range count from the last BuildPeakReport with expectedPointCount and only logs
	/// a mismatch.
	/// </summary>
	public void CheckPeakCount()
	{
		if (maxCode != expectedPointCount)
		{
			LogMessage(StringTable.Get(429683966) + expectedPointCount + StringTable.Get(429683713) + maxCode, false);
		}
	}

	public bool IsHoldEnabled()
	{
		return isHoldEnabled;
	}

	public void SetHoldEnabled(bool enabled)
	{
		isHoldEnabled = enabled;
	}

	public bool IsScanning()
	{
		// Reports scanning while an abort is pending or while isFlushing2 is set.
		if (!isAborted)
		{
			return isFlushing2;
		}
		return true;
	}

	public ushort GetErrorCount2()
	{
		return errorCount2;
	}

	public bool IsTrackingRequested()
	{
		return isReceiving;
	}

	public ushort GetWarningCount()
	{
		return lastCode;
	}

	public double GetCalibratedLevel(double level)
	{
		return calibrationTable.GetLevel(level, isRunning, channel);
	}

	/// <summary>
	/// Below -60 the level is always raised to -60. Below -40 it is raised to -40 when clamp is
	/// set, or flagged otherwise. The upper limit depends on the GetDetectLevel() band: ≤1 → 0, ≤10
	/// → 5, ≤3200 → 15, ≤3650 → 10, ≤5200 → 15, above → 0. The two 15 bands lower the level without
	/// checking clamp. The final cap of 10 then applies to every band: detect 2000 with level 20
	/// and clamp false returns 15 flagged, and with clamp true returns 10. Level -70 with clamp
	/// false returns -60 flagged.
	/// </summary>
	public double ClampLevel(double level, bool clamp, out bool outOfRange)
	{
		outOfRange = false;
		if (level < -60.0)
		{
			level = -60.0;
		}
		if (level < -40.0)
		{
			if (clamp)
			{
				level = -40.0;
			}
			else
			{
				outOfRange = true;
			}
		}
		if (GetDetectLevel() <= 1.0)
		{
			if (level > 0.0)
			{
				if (clamp)
				{
					level = 0.0;
				}
				else
				{
					outOfRange = true;
				}
			}
		}
		else if (GetDetectLevel() <= 10.0)
		{
			if (level > 5.0)
			{
				if (clamp)
				{
					level = 5.0;
				}
				else
				{
					outOfRange = true;
				}
			}
		}
		else if (GetDetectLevel() <= 3200.0)
		{
			if (level > 15.0)
			{
				level = 15.0;
			}
		}
		else if (GetDetectLevel() <= 3650.0)
		{
			if (level > 10.0)
			{
				if (clamp)
				{
					level = 10.0;
				}
				else
				{
					outOfRange = true;
				}
			}
		}
		else if (GetDetectLevel() <= 5200.0)
		{
			if (level > 15.0)
			{
				level = 15.0;
			}
		}
		else if (level > 0.0)
		{
			if (clamp)
			{
				level = 0.0;
			}
			else
			{
				outOfRange = true;
			}
		}
		if (level > 10.0)
		{
			if (clamp)
			{
				level = 10.0;
			}
			else
			{
				outOfRange = true;
			}
		}
		return level;
	}

	public bool HasTraceData()
	{
		return samples != null && samples.Length != 0;
	}

	public CalibrationTable GetCalibration()
	{
		return calibrationTable;
	}

	/// <summary>
	/// Starts with a separator. Alternate mode appends level D in a fixed format; otherwise one of
	/// two strings chosen by IsFlagF() is followed by byte A.
	/// </summary>
	private string BuildStatusSuffix()
	{
		string suffix = StringTable.Get(429732689);
		if (isAlternateMode)
		{
			suffix += GetLevelD().ToString(StringTable.Get(429683767));
		}
		else
		{
			suffix = ((!IsFlagF()) ? (suffix + StringTable.Get(429683794)) : (suffix + StringTable.Get(429683749)));
			suffix += GetByteA();
		}
		return suffix;
	}

	/// <summary>
	/// Start and end are rangeStart and offsetLevel plus the offset, times 1000. The step is
	/// GetStepSize2() times 1e6. For example, 2400 to 2500 with a divisor of 100 gives 2400000,
	/// 2500000 and 1000000. The start must be below the end and both must lie in 23438..6000000, or
	/// the command is logged but not sent. It returns true either way, and isFlushing2 is set
	/// before validation, so IsScanning reports true even when nothing was sent.
	/// </summary>
	public bool StartSweep(bool track)
	{
		AppendLog(LogModule.START_TRACKING, string.Empty);
		bool result = true;
		errorCount2 = 0;
		isReceiving = track;
		if (track)
		{
			ClearTrackingData();
		}
		isFlushing2 = true;
		uint startKhz = (uint)((rangeStart + GetOffsetValue()) * 1000.0);
		uint endKhz = (uint)((offsetLevel + GetOffsetValue()) * 1000.0);
		uint stepHz = (uint)(GetStepSize2() * 1000000.0);
		bool isValid = true;
		if (startKhz >= endKhz)
		{
			isValid = false;
			LogMessage(StringTable.Get(429683787) + startKhz + StringTable.Get(429746517) + endKhz, false);
		}
		if (startKhz > 6000000 || startKhz < 23438)
		{
			isValid = false;
			LogMessage(StringTable.Get(429684651) + startKhz, false);
		}
		if (endKhz > 6000000 || endKhz < 23438)
		{
			isValid = false;
			LogMessage(StringTable.Get(429684722) + endKhz, false);
		}
		string command = StringTable.Get(429684484) + startKhz.ToString(StringTable.Get(429686494)) + StringTable.Get(429732689) + endKhz.ToString(StringTable.Get(429686494)) + StringTable.Get(429732689) + stepHz.ToString(StringTable.Get(429684528)) + BuildStatusSuffix() + StringTable.Get(429684521);
		if (isValid)
		{
			WriteCommand(command);
			isConnecting = true;
		}
		else
		{
			LogMessage(StringTable.Get(429684518) + command + StringTable.Get(429684550), false);
		}
		return result;
	}

	/// <summary>
	/// Span divided by scaleDivisor, e.g. 100 / 100 = 1.0. The division is done in double, so a
	/// zero divisor gives Infinity or NaN instead of throwing.
	/// </summary>
	public double GetStepSize2()
	{
		return (offsetLevel - rangeStart) / (double)(int)scaleDivisor;
	}

	/// <summary>
	/// Clears the tracking flags, sends the enable command, and waits 500 ms before returning to
	/// spectrum-analyzer mode. It then waits in 100 ms steps while isAborted is true, giving up
	/// after about 10 s by forcing it false.
	/// </summary>
	public void StopTracking()
	{
		AppendLog(LogModule.STOP_TRACKING, string.Empty);
		isFlushing2 = false;
		isReceiving = false;
		isConnecting = false;
		SendEnableCommand();
		hasNewData = true;
		Thread.Sleep(500);
		isAborted = false;
		analyzerMode = Units.OperatingMode.MODE_SPECTRUM_ANALYZER;
		LogMessage(StringTable.Get(429684596), false);
		int retries = 0;
		while (isAborted)
		{
			Thread.Sleep(100);
			retries++;
			if (retries > 100)
			{
				isAborted = false;
				break;
			}
		}
	}

	public double GetMaxLevel2()
	{
		// Gives fixed defaults when disconnected (3.0 here, -40.0 in GetMinLevel2); otherwise the
		// calibration table is looked up at the current detect level.
		if (!isConnected)
		{
			return 3.0;
		}
		return calibrationTable.GetLevel(GetDetectLevel(), true, 3);
	}

	public double GetMinLevel2()
	{
		if (!isConnected)
		{
			return -40.0;
		}
		return calibrationTable.GetLevel(GetDetectLevel(), false, 0);
	}

	public bool IsVerbose()
	{
		return isInitialized2;
	}

	public void SetVerbose(bool verbose)
	{
		isInitialized2 = verbose;
	}

	public string[] GetPortList()
	{
		return availablePorts;
	}

	/// <summary>
	/// Each port name is cut at its first '\0' (new char[1] holds one default char). The results go
	/// to pendingLines, not availablePorts.
	/// </summary>
	private void RefreshPortNames()
	{
		pendingLines = SerialPort.GetPortNames();
		for (int i = 0; i < pendingLines.Length; i++)
		{
			string[] parts = pendingLines[i].Split(new char[1]);
			pendingLines[i] = parts[0];
		}
	}

	/// <summary>
	/// Returns true only when availablePorts is non-empty after DetectPorts runs. Verbose mode logs
	/// the names joined by a table separator, or a not-found message. Exceptions are logged and
	/// give false.
	/// </summary>
	public bool ScanPorts(bool verbose)
	{
		try
		{
			DetectPorts(verbose);
			if (availablePorts != null && availablePorts.Length != 0)
			{
				if (verbose)
				{
					string portList = string.Empty;
					string[] ports = availablePorts;
					foreach (string portName in ports)
					{
						portList = portList + portName + StringTable.Get(429746501);
					}
					LogMessage(StringTable.Get(429684355) + portList.Trim(), false);
				}
				return true;
			}
			if (verbose)
			{
				LogMessage(StringTable.Get(429684389), false);
			}
		}
		catch (Exception ex)
		{
			LogMessage(StringTable.Get(429684231) + ex.Message, false);
		}
		return false;
	}

	/// <summary>
	/// The port name must contain only letters, digits, '_', '.', '/' or '-'; otherwise it is
	/// logged and skipped, so spaces and quotes never reach the formatted arguments. The external
	/// program runs synchronously, and this thread blocks until it exits.
	/// </summary>
	private void LaunchProcess(string portName, int baudRate)
	{
		try
		{
			if (!Regex.IsMatch(portName ?? string.Empty, "^[A-Za-z0-9_./-]+$"))
			{
				LogMessage("Invalid port name: " + portName, false);
				return;
			}
			string arguments = string.Format(StringTable.Get(429684260), portName, baudRate);
			LogMessage(StringTable.Get(429684303) + arguments, true);
			using (Process process = new Process())
			{
				process.EnableRaisingEvents = false;
				process.StartInfo.FileName = StringTable.Get(429684336);
				process.StartInfo.Arguments = arguments;
				process.Start();
				process.WaitForExit();
			}
		}
		catch (Exception ex)
		{
			LogMessage(ex.Message, false);
			LogMessage(ex.ToString(), true);
		}
	}

	/// <summary>
	/// An empty port name is ignored. The baud rate is applied only when it is not -1 and not on
	/// Linux. The port is set to 8 data bits, no parity, one stop bit and a 100 ms read timeout.
	/// Code page 28591 (ISO-8859-1) maps each char 0–255 to one byte of the same value. A failed
	/// open is logged, and isConnected stays false.
	/// </summary>
	public void Connect(string portName, int baudRate, bool configureBaudRate, bool isLinux)
	{
		if (string.IsNullOrEmpty(portName))
		{
			return;
		}
		isConnected = false;
		isLocked = false;
		try
		{
			Monitor.Enter(serialPort);
			if (baudRate != -1 && !isLinux)
			{
				serialPort.BaudRate = baudRate;
			}
			serialPort.DataBits = 8;
			serialPort.StopBits = StopBits.One;
			serialPort.Parity = Parity.None;
			serialPort.PortName = portName;
			serialPort.ReadTimeout = 100;
			serialPort.WriteBufferSize = 1024;
			serialPort.ReadBufferSize = 8192;
			serialPort.Open();
			serialPort.Handshake = Handshake.None;
			serialPort.Encoding = Encoding.GetEncoding(28591);
			isConnected = true;
			isAcquiring = true;
			AppendLog(LogModule.CONNECT, string.Empty);
			hasNewData = false;
			isLoggingEnabled = false;
			attenuation = Units.AttenuationSetting.Direct;
			LogMessage(StringTable.Get(429684335) + serialPort.PortName + StringTable.Get(429750502) + serialPort.BaudRate + StringTable.Get(429683101), false);
		}
		catch (Exception ex)
		{
			LogMessage(StringTable.Get(429683086) + portName + StringTable.Get(429746517) + baudRate + StringTable.Get(429683113) + ex, false);
		}
		finally
		{
			Monitor.Exit(serialPort);
		}
		// On non-Linux systems, an open port raises OnPortOpened here. Baud rates above 115200, or
		// any Linux connect, with configureBaudRate set, run the external configuration program
		// and raise OnPortOpened again, so on Windows it can fire twice.
		if (!isLinux && serialPort.IsOpen)
		{
			OnPortOpened(new EventArgs());
		}
		Thread.Sleep(500);
		if (serialPort.IsOpen && (baudRate > 115200 || isLinux) && configureBaudRate)
		{
			LaunchProcess(portName, baudRate);
			OnPortOpened(new EventArgs());
			Thread.Sleep(500);
			if (isAutoGain)
			{
				SetOutputEnabled(false);
				Thread.Sleep(500);
			}
			if (isDebugLogging)
			{
				LogMessage(StringTable.Get(429683108) + baudRate, false);
			}
		}
		// A successful connect starts with RFETABPRO as the active model. OnStateChanged is raised
		// whether or not the connect succeeded.
		if (isConnected)
		{
			activeModel = Units.DeviceModel.MODEL_RFETABPRO;
		}
		OnStateChanged(new EventArgs());
	}

	/// <summary>
	/// Closes the port under the lock and sets isInstanceActive, without resetting any connection
	/// fields; OpenPort does the reverse. Failures in both are only logged.
	/// </summary>
	public void ClosePort()
	{
		try
		{
			isInstanceActive = true;
			Monitor.Enter(serialPort);
			serialPort.Close();
		}
		catch (Exception ex)
		{
			LogMessage(StringTable.Get(429683187) + ex, false);
		}
		finally
		{
			Monitor.Exit(serialPort);
		}
	}

	public void OpenPort()
	{
		try
		{
			isInstanceActive = false;
			Monitor.Enter(serialPort);
			serialPort.Open();
		}
		catch (Exception ex)
		{
			LogMessage(StringTable.Get(429683187) + ex, false);
		}
		finally
		{
			Monitor.Exit(serialPort);
		}
	}

	/// <summary>
	/// Under the port lock: when the port is open, OnPortClosing is raised only on the main thread,
	/// the port is closed, and queued commands are drained and discarded. wasConnected keeps the
	/// earlier state so the port rescan at the end happens only after a real disconnect. After the
	/// lock, identity, calibration, sample and tracking fields return to defaults.
	/// </summary>
	public void Disconnect(bool quiet)
	{
		bool wasConnected = true;
		try
		{
			Monitor.Enter(serialPort);
			if (serialPort.IsOpen)
			{
				try
				{
					if (mainThreadId == Thread.CurrentThread.ManagedThreadId)
					{
						OnPortClosing(new EventArgs());
					}
					AppendLog(LogModule.DISCONNECT, string.Empty);
				}
				catch (Exception ex)
				{
					LogMessage(ex.ToString(), true);
				}
				LogMessage(StringTable.Get(429682972), false);
				serialPort.Close();
				while (commandQueue.TryDequeue(out object _))
				{
				}
			}
			wasConnected = isConnected;
			isConnected = false;
			if (Thread.VolatileRead(ref mainThreadId) == Thread.CurrentThread.ManagedThreadId)
			{
				OnPortClosed(new EventArgs());
			}
		}
		catch (Exception ex2)
		{
			LogMessage(StringTable.Get(429683187) + ex2, false);
		}
		finally
		{
			Monitor.Exit(serialPort);
		}
		isConnected = false;
		isLocked = false;
		primaryModel = Units.DeviceModel.MODEL_NONE;
		secondaryModel = Units.DeviceModel.MODEL_NONE;
		hasCalibrationSet = false;
		isAlternateMode = false;
		hasAlternateCalibrationSet = false;
		isEnabled = false;
		activeModel = Units.DeviceModel.MODEL_NONE;
		deviceId = string.Empty;
		deviceName = string.Empty;
		attenuation = Units.AttenuationSetting.Direct;
		lastUpdateTime = new DateTime(2000, 1, 1);
		ResetSampleState(false);
		hasSerialNumber = false;
		hasFirmware = false;
		ResetState();
		alternateSerial = string.Empty;
		serialCode = string.Empty;
		isLabelLocked = false;
		// Firmware is set to a table string, not empty.
		firmwareVersion = StringTable.Get(429770362);
		calibrationValues = null;
		correctionValues = null;
		samples = null;
		ClearTrackingData();
		calibrationTable.Reset();
		pendingCommand2 = 0;
		isInitialized = false;
		isResetPending = true;
		if (mainThreadId == Thread.CurrentThread.ManagedThreadId && wasConnected)
		{
			ScanPorts(true);
		}
	}

	/// <summary>
	/// keepPending true keeps hasPendingSweep and rangeHigh; isFlushing and rangeLow are always
	/// cleared.
	/// </summary>
	public void ResetSampleState(bool keepPending)
	{
		if (!keepPending)
		{
			hasPendingSweep = false;
			rangeHigh = 0;
		}
		isFlushing = false;
		rangeLow = 0;
	}
}
