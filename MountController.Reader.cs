/*
 * Runs a background reader that moves serial-port bytes into a circular buffer and splits them by
 * their leading bytes. Lines with the settings prefix go to ProcessSweepCommands. Binary frames
 * with the other prefix go first to ProcessMeasurementCommands and, when it does not claim them,
 * to ProcessSpectrumCommands. Anything else is read as a plain text line. The reader loop owns the
 * current AnalyzerSettings, input stage and last profile as locals and passes them by reference,
 * so a settings line changes how every later frame is sized and offset. Every parsed object and
 * diagnostic string ends up on commandQueue, and lastFileName is read and cleared only under
 * deviceMutex.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Text;
using System.Threading;

internal sealed partial class MountController : IDisposable
{
    /// <summary>
    /// Writes isListening, which makes RunReaderLoop raise a one-time stop request after 5000 ms
    /// without received bytes.
    /// </summary>
    public void SetStopRequested(bool value)
    {
		this.isListening = value;
    }

    /// <summary>
    /// Read-and-clear, so each stop request the reader loop sets is reported to only one caller,
    /// and later calls return false.
    /// </summary>
    public bool ConsumeStopPending()
    {
		bool flag = this.isStreaming;
		if (flag)
		{
			this.isStreaming = false;
		}
		return flag;
	}

    /// <summary>
    /// Returns isDeviceReady; while it is true the reader loop clears its buffer and queues a
    /// notice whenever it finds the port closed.
    /// </summary>
    public bool IsRawMode()
    {
		return this.isDeviceReady;
	}

    public void SetRawMode(bool value)
    {
		this.isDeviceReady = value;
    }

    public bool IsConnected2()
    {
		return this.isConnected;
	}

    /// <summary>
    /// The read here and the reset in ClearLastFileName take turns on deviceMutex, so they never
    /// overlap.
    /// </summary>
    public string GetLastFileName()
    {
		this.deviceMutex.WaitOne();
		string str = this.lastFileName;
		this.deviceMutex.ReleaseMutex();
		return str;
	}

    public void ClearLastFileName()
    {
		this.deviceMutex.WaitOne();
		this.lastFileName = string.Empty;
		this.deviceMutex.ReleaseMutex();
    }

    /// <summary>
    /// Static, so the flag pauses the reader loop of every instance; while it is true RunReaderLoop
    /// sleeps in 100 ms steps before touching the port.
    /// </summary>
    public static void SetPaused(bool value)
    {
		MountController.instanceCount = value;
    }

    public SerialPort GetSerialPort()
    {
		return this.serialPort;
	}

    public bool IsLoggingEnabled()
    {
		return this.isPortOpen;
	}

    public void SetLoggingEnabled2(bool value)
    {
		this.isPortOpen = value;
    }

    /// <summary>
    /// Returns isPortClosed, which the parsing methods use as their verbose switch: when true they
    /// queue extra diagnostics such as frame lengths and hex dumps.
    /// </summary>
    public bool IsVerbose()
    {
		return this.isPortClosed;
	}

    public void SetVerbose(bool value)
    {
		this.isPortClosed = value;
    }

    /// <summary>
    /// Encodes the prefix with code page 28591 (ISO-8859-1, one byte per character) and compares it
    /// byte by byte with the start of the span. A span shorter than the prefix returns false, and
    /// an empty prefix returns true. Example: a three-character prefix checked against a two-byte
    /// span fails at the length check.
    /// </summary>
    internal bool StartsWithAscii(ReadOnlySpan<byte> span, string prefix)
    {
		byte[] bytes = Encoding.GetEncoding(28591).GetBytes(prefix);
		if (span.Length < bytes.Length)
		{
			return false;
		}
		int num = 0;
		while (num < bytes.Length)
		{
			if (span[num] == bytes[num])
			{
				num++;
			}
			else
			{
				return false;
			}
		}
		return true;
    }

    /// <summary>
    /// Consumes complete lines while the buffer begins with the settings prefix, and returns true
    /// if it took at least one. Depending on the line's own prefix, it parses a full settings
    /// frame, applies a one-digit input-stage change, or queues the line as text. Parsing a
    /// settings frame replaces settings and may reconfigure eventLog. The loop stops when no
    /// complete line is buffered or the next line is empty, leaving that data for a later pass.
    /// </summary>
    private bool ProcessSweepCommands(CircularBuffer buffer, ref AnalyzerSettings settings, ref TraceData.InputAttenuation input)
    {
		ReadOnlySpan<byte> line;
		int length;
		AnalyzerSettings trackingSettings;
		AnalyzerSettings currentSettings;
		AnalyzerSettings otherSettings;
		bool flag = false;
		bool isTracking;
		byte code;
		TraceData.InputAttenuation previous;
		double offset = this.noiseOffset;
		// IndexOfNewline gives the line length up to its terminator; a negative result means the
		// line is incomplete, and zero also ends the loop without consuming anything.
		for (length = buffer.IndexOfNewline(-1); length > 0 && buffer.StartsWith(ObfuscatedStringCache.GetString(667366424)); length = buffer.IndexOfNewline(-1))
		{
			// ReadBytes with false removes the line from the buffer; Skip(2) then drops the
			// two-byte terminator that the length excludes.
			line = buffer.ReadBytes(length, false).Span;
			buffer.Skip(2);
			flag = true;
			isTracking = this.StartsWithAscii(line, ObfuscatedStringCache.GetString(667386451));
			// These five prefixes (the fourth only when byte 4 is not 77) and the tracking prefix
			// all carry a full settings frame. Only a tracking line can set isResetting, and only
			// when configChanged is false; every other settings line clears it. isResetting later
			// decides how ProcessSpectrumCommands sizes and routes profiles.
			if (this.StartsWithAscii(line, ObfuscatedStringCache.GetString(667386425))
				|| this.StartsWithAscii(line, ObfuscatedStringCache.GetString(667386446))
				|| this.StartsWithAscii(line, ObfuscatedStringCache.GetString(667386494))
				|| this.StartsWithAscii(line, ObfuscatedStringCache.GetString(667386464)) && line[4] != 77
				|| this.StartsWithAscii(line, ObfuscatedStringCache.GetString(667386475))
				|| isTracking)
			{
				if (isTracking)
				{
					this.isResetting = !this.configChanged;
				}
				else
				{
					this.isResetting = false;
				}
				if (this.isPortClosed)
				{
					this.commandQueue.Enqueue(ObfuscatedStringCache.GetString(667320777) + length.ToString(ObfuscatedStringCache.GetString(667396838)));
				}
				trackingSettings = new AnalyzerSettings();
				if (trackingSettings.TryParseFrame(line))
				{
					settings = new AnalyzerSettings(trackingSettings);
					this.commandQueue.Enqueue(trackingSettings);
					// When commandPort is enabled, eventLog is set up for the new sweep with
					// FreqSpectrumSteps + 1 points (e.g. 111 steps give 112) and the noise offset
					// captured at method entry.
					if (this.commandPort.GetEnabled())
					{
						try
						{
							// eventLog is also locked around AppendTrace in
							// ProcessSpectrumCommands, so a reconfiguration cannot interleave with
							// a partial trace update.
							Monitor.Enter(this.eventLog);
							this.eventLog.ConfigureSweep(settings.StartFrequencyMHz, settings.StepFrequencyMHz, (ushort)(settings.FreqSpectrumSteps + 1), offset);
						}
						finally
						{
							Monitor.Exit(this.eventLog);
						}
					}
				}
			}
			else if (this.StartsWithAscii(line, ObfuscatedStringCache.GetString(667386512)))
			{
				this.isResetting = false;
				if (this.isPortClosed)
				{
					this.commandQueue.Enqueue(ObfuscatedStringCache.GetString(667320800) + length.ToString(ObfuscatedStringCache.GetString(667396838)));
				}
				currentSettings = new AnalyzerSettings();
				if (currentSettings.TryParseFrame(line))
				{
					settings = new AnalyzerSettings(currentSettings);
					this.commandQueue.Enqueue(currentSettings);
				}
			}
			else if (this.StartsWithAscii(line, ObfuscatedStringCache.GetString(667386499)))
			{
				this.isResetting = false;
				if (this.isPortClosed)
				{
					this.commandQueue.Enqueue(ObfuscatedStringCache.GetString(667320826) + length.ToString(ObfuscatedStringCache.GetString(667396838)));
				}
				otherSettings = new AnalyzerSettings();
				if (otherSettings.TryParseFrame(line))
				{
					settings = new AnalyzerSettings(otherSettings);
					this.commandQueue.Enqueue(otherSettings);
				}
			}
			else if (this.StartsWithAscii(line, ObfuscatedStringCache.GetString(667351135)))
			{
				previous = input;
				code = unchecked((byte)(line[2] - 48));
				if (code < Convert.ToByte(TraceData.InputAttenuation.Total_Inputs))
				{
					input = (TraceData.InputAttenuation)code;
					if (input != previous)
					{
						this.commandQueue.Enqueue(Encoding.GetEncoding(28591).GetString(line.ToArray()));
					}
				}
				else
				{
					this.commandQueue.Enqueue(ObfuscatedStringCache.GetString(667351174) + code.ToString());
				}
			}
			else
			{
				// Lines with the settings prefix but no known sub-prefix are passed on unparsed as
				// ISO-8859-1 text.
				this.commandQueue.Enqueue(Encoding.GetEncoding(28591).GetString(line.ToArray()));
			}
		}
		return flag;
    }

    /// <summary>
    /// Handles the fixed and length-prefixed frames that share the binary prefix, and returns false
    /// when that prefix is absent. Otherwise it returns handled, which becomes true once a frame
    /// kind is recognised, even if its bytes have not all arrived. In that case the caller skips
    /// spectrum parsing, and the same header is examined again on the next pass. Header bytes are
    /// peeked with ReadBytes(..., true).
    /// </summary>
    private bool ProcessMeasurementCommands(CircularBuffer buffer, AnalyzerSettings settings, TraceData.InputAttenuation input)
    {
		bool handled = false;
		if (buffer.StartsWith(ObfuscatedStringCache.GetString(667320850)))
		{
			if (buffer.GetCount() > 2)
			{
				// At least three bytes are needed before byte 1, which selects the frame kind, can
				// be examined.
				ReadOnlySpan<byte> header = buffer.ReadBytes(3, true).Span;
				// Byte 2 sets the total length. Kind 98 takes 2 + (byte 4 + 1) × 16 + 10, e.g.
				// byte 4 = 6 gives 124. Kinds 99 and 100 take 2 + byte 3 + 4, e.g. byte 3 = 20
				// gives 26. Any other kind leaves the length at 2, and nothing is read.
				if (buffer.GetCount() > 4 && header[1] == 67)
				{
					handled = true;
					ushort num = 2;
					header = buffer.ReadBytes(5, true).Span;
					byte kind = header[2];
					if (kind == 98)
					{
						num = (ushort)(num + (ushort)((Convert.ToByte(header[4]) + 1) * 16 + 10));
					}
					else if (kind == 99 || kind == 100)
					{
						num = (ushort)(num + (ushort)(Convert.ToByte(header[3]) + 4));
					}
					if (num > 2 && buffer.GetCount() >= num)
					{
						this.commandQueue.Enqueue(buffer.ReadString(num, false));
						return handled;
					}
				}
				else if (this.TryReadFrame(buffer, header, 16, '2', 16))
				{
					handled = true;
				}
				else if (this.TryReadFrame(buffer, header, 16, '3', 16))
				{
					handled = true;
				}
				else if (this.TryReadFrame(buffer, header, 16, '^', 16))
				{
					handled = true;
				}
				else if (this.TryReadFrame(buffer, header, 6, 'ñ', 4))
				{
					handled = true;
				}
				else if (this.TryReadFrame(buffer, header, 33, 'P', 33))
				{
					handled = true;
				}
				else
				{
					// Kind 113 has a one-byte length after a three-byte header; kind 81 adds byte
					// 3 × 256 and uses a four-byte header. The total includes a two-byte
					// terminator, e.g. kind 81 with bytes 16 and 1 gives 4 + 272 + 2 = 278 bytes.
					if (buffer.GetCount() > 3 && (header[1] == 113 || header[1] == 81))
					{
						header = buffer.ReadBytes(4, true).Span;
						ushort num2 = header[2];
						int num3 = 3;
						if (header[1] == 81)
						{
							num2 = (ushort)(num2 + (ushort)(256 * header[3]));
							num3 = 4;
						}
						ushort num4 = (ushort)(num3 + num2 + 2);
						if (buffer.GetCount() < num4)
						{
							return handled;
						}
						handled = true;
						this.commandQueue.Enqueue(buffer.ReadString(num4, false));
						return handled;
					}
					// A kind-68 frame is always 1028 bytes. The 1024 bytes after its two-byte
					// header get a cached prefix and are offered to AcknowledgeMessage; if parsing
					// fails, the text itself is queued.
					if (buffer.GetCount() > 1 && header[1] == 68)
					{
						handled = true;
						if (buffer.GetCount() >= 1028)
						{
							string str = ObfuscatedStringCache.GetString(667320858) + buffer.ReadString(1028, false).Substring(2, 1024);
							AcknowledgeMessage acknowledge = new AcknowledgeMessage();
							if (acknowledge.TryParse(str))
							{
								this.commandQueue.Enqueue(acknowledge);
								return handled;
							}
							this.commandQueue.Enqueue(str);
							return handled;
						}
					}
					else if (buffer.GetCount() > 100 && header[1] == 90)
					{
						handled = true;
						if (buffer.GetCount() >= 105)
						{
							this.commandQueue.Enqueue(buffer.ReadString(105, false));
							return handled;
						}
					}
					else if (buffer.GetCount() > 10 && header[1] == 82)
					{
						handled = true;
						header = buffer.ReadBytes(4, true).Span;
						int num5 = header[2] + header[3] * 256;
						if (buffer.GetCount() >= num5 + 6)
						{
							buffer.Skip(4);
							this.commandQueue.Enqueue(ObfuscatedStringCache.GetString(667320867) + num5.ToString());
							this.commandQueue.Enqueue(ObfuscatedStringCache.GetString(667352022) + buffer.ReadString(num5, false));
							return handled;
						}
					}
					else if (buffer.GetCount() > 3 && header[1] == 109)
					{
						header = buffer.ReadBytes(4, true).Span;
						handled = true;
						ushort num6 = (ushort)(header[2] * 256 + header[3]);
						int num7 = 3 + 1;
						if (this.isPortClosed)
						{
							this.commandQueue.Enqueue(ObfuscatedStringCache.GetString(667320900) + num6.ToString(ObfuscatedStringCache.GetString(667342932)) + ObfuscatedStringCache.GetString(667408865) + buffer.GetCount().ToString(ObfuscatedStringCache.GetString(667342932)));
						}
						int num8 = num7 + num6;
						bool flag = buffer.GetCount() >= num8 + 2;
						bool flag1 = (!flag ? false : buffer.StartsWithNewline(num8));
						if (this.isPortClosed)
						{
							this.commandQueue.Enqueue(ObfuscatedStringCache.GetString(667320919) + flag1.ToString() + ObfuscatedStringCache.GetString(667320940) + flag.ToString());
						}
						if (flag1)
						{
							// Payloads above 1024 bytes are only reported.
							if (num6 <= 1024)
							{
								// Without settings from an earlier settings line, there are no
								// sample counts or frequencies to parse against.
								if (settings != null)
								{
									buffer.Skip(num7);
									string str1 = ObfuscatedStringCache.GetString(667386986) + buffer.ReadString(num6, false);
									int num9 = 0;
									// The input-stage offset is applied only for a stage other
									// than Direct and only when offsets are enabled.
									if (input != TraceData.InputAttenuation.Direct && this.SupportsAttenuation())
									{
										num9 = Convert.ToInt32(this.GetInputOffset(input));
									}
									bool flag2 = false;
									// operatingMode picks the parser: power-meter mode uses the
									// power-meter sample count, time and frequency, and every
									// other mode uses the zero-span ones. Payloads that neither
									// parser accepts are queued as raw text.
									if (this.operatingMode == TraceData.AnalyzerMode.MODE_POWER_METER)
									{
										FieldPointMessage fieldPoint = new FieldPointMessage(settings.nPowerMeterSamples, settings.nPowerMeterSampleTimeUS, settings.fPowerMeterFreqMHZ);
										if (fieldPoint.TryParse(str1, num9, this.attenuation2))
										{
											flag2 = true;
											if (this.isPortClosed)
											{
												this.commandQueue.Enqueue(fieldPoint.Describe(ObfuscatedStringCache.GetString(667320958)));
											}
											this.commandQueue.Enqueue(fieldPoint);
										}
									}
									else
									{
										ValueStringParser parser = new ValueStringParser(settings.nZeroSpanSamples, settings.nZeroSpanSampleTimeUS, settings.fZeroSpanFreqMHZ);
										if (parser.TryParse(str1, num9, input, settings.fZeroSpanFreqMHZ))
										{
											flag2 = true;
											if (this.isPortClosed)
											{
												this.commandQueue.Enqueue(parser.Describe(ObfuscatedStringCache.GetString(667320968)));
											}
											this.commandQueue.Enqueue(parser);
										}
									}
									if (!flag2)
									{
										this.commandQueue.Enqueue(str1);
										return handled;
									}
								}
								else
								{
									if (!this.isPortClosed)
									{
										return handled;
									}
									this.commandQueue.Enqueue(ObfuscatedStringCache.GetString(667320984));
									return handled;
								}
							}
							else
							{
								this.commandQueue.Enqueue(ObfuscatedStringCache.GetString(667321042) + num6.ToString() + ObfuscatedStringCache.GetString(667321076) + "1024".ToString());
								return handled;
							}
						}
					}
				}
			}
			return handled;
		}
		else
		{
			return false;
		}
    }

    /// <summary>
    /// Parses a sweep frame whose header byte 1 is 83, 115 or 122, and returns true for these kinds
    /// whether or not the frame was complete. A complete frame ending in its terminator becomes a
    /// SignalProfile, and a frame whose terminator is elsewhere is reported. A frame still arriving
    /// may feed a partial trace into eventLog. refreshTimer and resyncTimer belong to the reader
    /// loop and pace these actions across calls.
    /// </summary>
    private bool ProcessSpectrumCommands(CircularBuffer buffer, AnalyzerSettings settings, ref TraceData.InputAttenuation input, ref SignalProfile profile, Stopwatch refreshTimer, Stopwatch resyncTimer)
    {
		if (buffer.GetCount() <= 3)
		{
			return false;
		}
		bool flag = false;
		ReadOnlySpan<byte> header = buffer.ReadBytes(4, true).Span;
		if (header != (ReadOnlySpan<byte>)(byte[])null && header[1] == 83 || header[1] == 115 || header[1] == 122)
		{
			flag = true;
			// Point count by kind: 83 uses byte 2 with a three-byte header. 115 uses byte 2 × 16,
			// with 0 standing for 256, so 7 gives 112 and 0 gives 4096. 122 reads bytes 2 and 3
			// big-endian, and its header grows to four bytes.
			ushort num = header[2];
			int num1 = 3;
			if (header[1] == 115)
			{
				if (num == 0)
				{
					num = 256;
				}
				num = (ushort)(num * 16);
			}
			else if (header[1] == 122)
			{
				num = (ushort)(num * 256);
				num = (ushort)(num + header[3]);
				num1++;
			}
			if (this.isPortClosed && this.averageCount == 0)
			{
				this.commandQueue.Enqueue(ObfuscatedStringCache.GetString(667321109) + num.ToString(ObfuscatedStringCache.GetString(667342932)) + ObfuscatedStringCache.GetString(667408865) + buffer.GetCount().ToString(ObfuscatedStringCache.GetString(667342932)));
			}
			// num2 is the offset just past the payload. The frame is complete when two more bytes
			// are buffered, and well-formed only when those two bytes are a line terminator.
			// extendedPayload additionally requires 12 bytes after the terminator.
			int num2 = num1 + num;
			bool flag1 = buffer.GetCount() >= num2 + 2;
			bool flag2 = (!flag1 ? false : buffer.StartsWithNewline(num2));
			bool flag3 = false;
			if (flag2 && this.extendedPayload)
			{
				flag3 = buffer.GetCount() >= num2 + 2 + 12;
			}
			else if (flag2)
			{
				flag3 = true;
			}
			bool flag4 = false;
			// When the frame is short or its terminator is missing, TryStripByteOrderMark is tried
			// at most once every 100 ms. When it succeeds, flag4 stops the mismatch report and the
			// partial trace below from running on the same pass.
			if (!flag1 || flag1 && !flag2)
			{
				if (resyncTimer.ElapsedMilliseconds > 100L)
				{
					resyncTimer.Restart();
					if (buffer.TryStripByteOrderMark(num, true, num1))
					{
						flag4 = true;
						if (this.isPortClosed)
						{
							this.commandQueue.Enqueue(ObfuscatedStringCache.GetString(667321120));
						}
					}
				}
			}
			if (this.isPortClosed && this.averageCount == 0)
			{
				this.commandQueue.Enqueue(ObfuscatedStringCache.GetString(667320919) + flag2.ToString() + ObfuscatedStringCache.GetString(667320940) + flag1.ToString());
			}
			if (flag2)
			{
				if (flag3)
				{
					bool flag5 = false;
					if (num <= 65535)
					{
						int num5 = num1 + num;
						if (flag5)
						{
							num5 = num5 + 12;
						}
						ByteSpanPair spans;
						// The payload comes back as a pair of spans that TryReadFrame takes
						// together; Skip(2) then removes the terminator.
						if (settings != null && buffer.TryReadSpans(out spans, num5, num1, false))
						{
							buffer.Skip(2);
							// Normally the profile has FreqSpectrumSteps + 1 points, e.g. 111
							// steps give 112, but while isResetting it takes the count from the
							// frame header. A count of 26 is always turned into 13.
							ushort num6 = (ushort)(settings.FreqSpectrumSteps + 1);
							if (this.isResetting)
							{
								num6 = num;
							}
							// The start frequency is shifted by noiseOffset and clamped at zero,
							// e.g. a start of 1.0 with an offset of -2.5 yields 0.
							double num7 = settings.StartFrequencyMHz + this.noiseOffset;
							if (num7 < 0)
							{
								num7 = 0;
							}
							if (num6 == 26)
							{
								num6 = 13;
							}
							SignalProfile current = new SignalProfile(num7, settings.StepFrequencyMHz, num6);
							current.ParseCoordinates(this.gpsPosition);
							current.ParseQuality(this.gpsSatellites);
							int num8 = 0;
							// Besides the conditions used for measurement frames, the input offset
							// here also requires calibration not to be bypassed and a model other
							// than MODEL_2400_PLUS.
							if (input != TraceData.InputAttenuation.Direct && this.SupportsAttenuation() && (!this.IsCalibrationBypassed() && this.activeModel != LicenseManager.ModelType.MODEL_2400_PLUS))
							{
								num8 = Convert.ToInt32(this.GetInputOffset(input));
							}
							string empty1 = string.Empty;
							if (this.extendedPayload)
							{
								current.SetComplete(!flag5);
							}
							// Any message TryReadFrame returns through its out string is queued
							// below, whether or not the frame parsed.
							if (current.TryReadFrame(spans.GetFirstSpan(), spans.GetSecondSpan(), settings.OffsetDb + num8, out empty1, this.continuousSweep, this.pollActive, input))
							{
								// A profile that is both incomplete and fails its CRC check only
								// gets a warning; it is still used.
								if (!current.GetComplete() && !current.GetCrcValid())
								{
									this.commandQueue.Enqueue(ObfuscatedStringCache.GetString(667321148));
								}
								// Restarting refreshTimer on every good frame holds off
								// partial-trace updates for the next 80 ms.
								this.ResetMeasurementQueue();
								refreshTimer.Restart();
								if (!this.isResetting)
								{
									if (this.isPortClosed)
									{
										this.commandQueue.Enqueue(current.ToText());
									}
									// Outside reset mode, a profile is queued only when it has
									// more than five points.
									if (num6 > 5)
									{
										this.commandQueue.Enqueue(current);
									}
								}
								else
								{
									// In reset mode the profile is also handed back through the
									// ref parameter, counted in deviceCode and always queued.
									// Reset mode ends in three cases: when disconnecting with
									// deviceCode at or past activeChannel, when isRefreshing is
									// false, or when not disconnecting and deviceCode has reached
									// a non-zero activeChannel.
									profile = current;
									if (this.isResetting)
									{
										this.deviceCode++;
										this.commandQueue.Enqueue(profile);
										if (this.isDisconnecting && this.deviceCode >= this.activeChannel || (!this.isRefreshing || !this.isDisconnecting && this.activeChannel != 0 && this.deviceCode >= this.activeChannel))
										{
											this.isResetting = false;
										}
									}
								}
							}
							else
							{
								this.commandQueue.Enqueue(ObfuscatedStringCache.GetString(667321191));
							}
							if (!string.IsNullOrEmpty(empty1))
							{
								this.commandQueue.Enqueue(empty1);
							}
						}
						else if (this.isPortClosed)
						{
							this.commandQueue.Enqueue(ObfuscatedStringCache.GetString(667321212));
						}
					}
					else
					{
						this.commandQueue.Enqueue(ObfuscatedStringCache.GetString(667321270) + num.ToString() + ObfuscatedStringCache.GetString(667321288) + (this.GetDeviceAddress() + 1).ToString());
					}
				}
			}
			else if (flag1 && !flag4)
			{
				try
				{
					int num9 = buffer.IndexOfNewline(num2);
					if (num9 >= 0)
					{
						string[] strArrays = new string[5];
						strArrays[0] = ObfuscatedStringCache.GetString(667321305);
						strArrays[1] = (num9 + 2).ToString();
						strArrays[2] = ObfuscatedStringCache.GetString(667321351);
						strArrays[3] = (num2 + 2).ToString();
						strArrays[4] = ObfuscatedStringCache.GetString(667403166);
						string str = string.Concat(strArrays);
						if (this.isPortClosed)
						{
							string str1 = buffer.ReadString(num9, true);
							str = string.Concat(str, this.FormatHexDump(str1));
						}
						this.commandQueue.Enqueue(str);
						buffer.Skip(num9 + 2);
					}
				}
				catch (Exception exception)
				{
					this.commandQueue.Enqueue(ObfuscatedStringCache.GetString(667321390) + Environment.NewLine + exception.ToString());
				}
			}
			else if (!flag4)
			{
				int num3 = buffer.GetCount() - num1;
				if (num <= 65535 && num3 > 50 && refreshTimer.ElapsedMilliseconds > 80L && settings != null)
				{
					refreshTimer.Restart();
					if (this.commandPort.GetEnabled())
					{
						int num4 = 0;
						// The LNA stage is normalised per model: MODEL_2400_PLUS gets LNA_12dB in
						// place of LNA_25dB, and other models get the reverse. Because input is a
						// ref parameter, the change persists in the reader loop.
						if (this.activeModel == LicenseManager.ModelType.MODEL_2400_PLUS)
						{
							if (input == TraceData.InputAttenuation.LNA_25dB)
							{
								input = TraceData.InputAttenuation.LNA_12dB;
							}
						}
						else
						{
							if (input == TraceData.InputAttenuation.LNA_12dB)
							{
								input = TraceData.InputAttenuation.LNA_25dB;
							}
							if (input != TraceData.InputAttenuation.Direct && this.SupportsAttenuation() && !this.IsCalibrationBypassed())
							{
								num4 = Convert.ToInt32(this.GetInputOffset(input));
							}
						}
						ByteSpanPair partialSpans;
						if (settings != null && buffer.GetCount() > 50 && buffer.TryReadSpans(out partialSpans, num3, num1, true))
						{
							try
							{
								Monitor.Enter(this.eventLog);
								string empty = string.Empty;
								this.eventLog.AppendTrace(partialSpans.GetFirstSpan(), partialSpans.GetSecondSpan(), settings.OffsetDb + num4, out empty, input);
							}
							finally
							{
								Monitor.Exit(this.eventLog);
							}
						}
					}
				}
			}
		}
		return flag;
	}

    /// <summary>
    /// Runs on the reader thread until isRunning is cleared. While connected and opened, each pass
    /// moves up to 1024 bytes from the port into a 153600-byte circular buffer and then makes one
    /// dispatch call based on the buffer's leading bytes. Each parser consumes only what it can, so
    /// leftover bytes wait for later passes. settings, input and profile live here and are updated
    /// by reference from the parsers.
    /// </summary>
    private void RunReaderLoop()
    {
		CircularBuffer buffer;
		Stopwatch stopwatch;
		byte[] numArray;
		int num;
		bool flag;
		int num1;
		int num2;
		AnalyzerSettings settings = null;
		bool flag1;
		int num3;
		string str;
		TraceData.InputAttenuation input = TraceData.InputAttenuation.Direct;
		Stopwatch stopwatch1;
		Stopwatch stopwatch2;
		string message;
		SignalProfile profile = null;
		this.isResetting = false;
		// stopwatch measures the time since bytes last arrived, which drives read pacing and the
		// 5000 ms stop request. stopwatch1 and stopwatch2 are the refresh and resync timers passed
		// to ProcessSpectrumCommands.
		buffer = new CircularBuffer(153600);
		numArray = new byte[1024];
		stopwatch = Stopwatch.StartNew();
		stopwatch1 = Stopwatch.StartNew();
		stopwatch2 = Stopwatch.StartNew();
		while (this.isRunning)
		{
			while (MountController.instanceCount)
			{
				Thread.Sleep(100);
			}
			while (this.isConnected && this.isRunning)
			{
				if (!this.isOpened)
				{
					continue;
				}
				else
				{
					flag1 = false;
					while (MountController.instanceCount)
					{
						Thread.Sleep(100);
					}
					// Within 5 ms of the last received bytes, the loop sleeps 2 ms instead of
					// reading, so data can accumulate into larger reads.
					if (stopwatch.ElapsedMilliseconds > (long)5)
					{
						try
						{
							// The serialPort object itself is the lock held for the availability
							// check and the read.
							Monitor.Enter(this.serialPort);
							if (this.serialPort.IsOpen)
							{
								num1 = this.serialPort.BytesToRead;
								if (num1 > 0)
								{
									stopwatch.Restart();
									// The read is capped by free buffer space and by the 1024-byte
									// scratch array, e.g. 3000 bytes waiting with 500 free reads
									// 500.
									num = Math.Min(num1, buffer.GetFreeSpace());
									if (num > numArray.Length)
									{
										num = numArray.Length;
									}
									num2 = this.serialPort.Read(numArray, 0, num);
									if (num2 > 0)
									{
										flag1 = true;
										buffer.TryWrite(numArray, num2);
									}
								}
								// autoStopFired makes the request fire only once, and nothing in
								// this loop resets it.
								if (this.isListening)
								{
									if (!this.autoStopFired && !this.isStreaming && stopwatch.ElapsedMilliseconds > (long)5000)
									{
										this.isStreaming = true;
										this.autoStopFired = true;
									}
								}
							}
							else if (this.isConnected && this.isDeviceReady)
							{
								buffer.Clear();
								this.commandQueue.Enqueue(ObfuscatedStringCache.GetString(667349382));
								stopwatch.Restart();
							}
						}
						catch (IOException)
						{
						}
						catch (TimeoutException)
						{
						}
						catch (Exception exception)
						{
							flag = false;
							flag = this.serialPort.IsOpen;
							message = (flag ? exception.ToString() : ObfuscatedStringCache.GetString(667321419) + exception.Message);
							this.commandQueue.Enqueue(message);
							if (this.isDeviceReady && !flag)
							{
								buffer.Clear();
								this.commandQueue.Enqueue(ObfuscatedStringCache.GetString(667349382));
								stopwatch.Restart();
							}
						}
						finally
						{
							Monitor.Exit(this.serialPort);
						}
					}
					else
					{
						Thread.Sleep(2);
						continue;
					}
				}
				// The first pass that receives bytes after isQueued is set clears the buffer, new
				// bytes included, and resets the flag.
				if (flag1 && this.isQueued)
				{
					this.isQueued = false;
					buffer.Clear();
				}
				// Past 102400 bytes, everything buffered is discarded at once rather than parsed,
				// keeping well inside the 153600-byte capacity.
				if (buffer.GetCount() > 102400)
				{
					if (this.isPortClosed)
					{
						message = ObfuscatedStringCache.GetString(667321468) + buffer.GetCount().ToString() + ObfuscatedStringCache.GetString(667403166);
						this.commandQueue.Enqueue(message);
					}
					buffer.Clear();
				}
				if (buffer.GetCount() <= 0)
				{
					continue;
				}
				if (buffer.StartsWith(ObfuscatedStringCache.GetString(667366424)))
				{
					this.ProcessSweepCommands(buffer, ref settings, ref input);
				}
				else if (buffer.StartsWith(ObfuscatedStringCache.GetString(667320850)))
				{
					if (!this.ProcessMeasurementCommands(buffer, settings, input))
					{
						this.ProcessSpectrumCommands(buffer, settings, ref input, ref profile, stopwatch1, stopwatch2);
					}
				}
				else
				{
					// Other data is handled as text lines, and a negative index waits for more
					// data. ReadString leaves the terminator in place, so the next pass finds a
					// newline at index 0 and skips its two bytes.
					num3 = buffer.IndexOfNewline(-1);
					if (num3 < 0)
					{
						if (this.isPortClosed)
						{
							message = ObfuscatedStringCache.GetString(667321491) + num3.ToString();
							this.commandQueue.Enqueue(message);
						}
					}
					else if (num3 == 0)
					{
						buffer.Skip(2);
					}
					else
					{
						str = buffer.ReadString(num3, false);
						if (!string.IsNullOrEmpty(str))
						{
							this.commandQueue.Enqueue(str);
						}
					}
				}
			}
			// After disconnection, the outer loop rechecks every 500 ms.
			Thread.Sleep(500);
		}
	}

    /// <summary>
    /// A new instance starts unflagged and inactive, with an empty label, a default ProbeStep mode
    /// and a DateTime.MinValue timestamp.
    /// </summary>
    private sealed class SignalBuffer
    {
		public bool isFlagged;

		public string label;

		public MountController.ProbeStep mode;

		public DateTime timestamp;

		public bool active;

		public SignalBuffer()
		{
			this.isFlagged = false;
			this.label = string.Empty;
			this.mode = default(MountController.ProbeStep);
			this.timestamp = DateTime.MinValue;
			this.active = false;
        }
    }

    /// <summary>
    /// Start, stop and step values plus an enabled flag, set through plain setters without any
    /// checks; a default instance is all zeros and disabled.
    /// </summary>
    public struct DeviceState
	{
		private double start;

		private double stop;

		private double step;

		private bool enabled;

		public double GetStart()
		{
			return this.start;
        }

		public void SetStart(double value)
		{
			this.start = value;
        }

		public double GetStop()
		{
			return this.stop;
        }

		public void SetStop(double value)
		{
			this.stop = value;
        }

		public double GetStep()
		{
			return this.step;
        }

		public void SetStep(double value)
		{
			this.step = value;
        }

		public bool IsEnabled()
		{
			return this.enabled;
        }

		public void SetEnabled(bool value)
		{
			this.enabled = value;
        }
    }

    public enum Command
	{
		NEW_RES,
		MODULE_MAIN,
		MODULE_EXP,
		INPUT_STAGE,
		CONNECT,
		DISCONNECT,
		NEW_FREQ_SA,
		NEW_FREQ_ZS,
		NEW_FREQ_PM,
		NEW_FREQ_GEN,
		NEW_AMP,
		NEW_PW,
		SET_TRACKING_MODE,
		START_TRACKING,
		STOP_TRACKING,
		SWEEPS_FULL
	}

	/// <summary>
	/// A mutable struct of public fields, so every assignment copies all of the settings.
	/// </summary>
	public struct ScanSettings
	{
		public double frequency;

		public double bandwidth;

		public double amplitude;

		public double offset;

		public ushort sampleCount;

		public MountController.ControlCode dspMode;

		public TraceData.TraceType window;

		public TraceData.InputAttenuation lnaPath;

		public float gain;

		public double sampleTime;
	}

	public enum Band
	{
		UNKNOWN,
		Band2Point4Ghz,
		Band5Ghz,
		Band6Ghz,
		NONE
	}

	public enum CalibrationField
	{
		EXPANSION_TEMPERATURE,
		DATE,
		MAIN_SN,
		EXPANSION_FW_CAL,
		GENERATOR_EXPANSION_SN
	}

	public enum FirmwareKind
	{
		BOOT_EFR32,
		APP_EFR32,
		APP_DSPIC,
		SA_STANDARD,
		SA_PLUS,
		GEN,
		Iot,
		AUDIO_PRO,
		/// <summary>
		/// The named kinds run from 0 to 7, and UNKNOWN is pinned at 255, outside that range.
		/// </summary>
		UNKNOWN = 255
	}

	public enum ControlCode
	{
		DSP_AUTO,
		DSP_FILTER,
		DSP_FAST,
		DSP_NO_IMG
	}
}
