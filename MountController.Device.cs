/*
 * The members of the instrument controller that its other rendering (DeviceController) holds and
 * this one calls: the framed command send, the hex dump, the power-meter and zero-span
 * configuration senders, stop and disconnect, the port list, the link mode, and the event
 * raisers. They keep DeviceController's bodies, under the names and fields MountController uses;
 * its strings go through MountController's decoder where the two renderings' ids are known to pair.
 */
using System;
using System.Threading;
using Microsoft.Win32;

internal sealed partial class MountController
{
	/// <summary>
	/// Sends a command framed as the frame prefix, one character holding the frame length (the
	/// command's length plus 2) and the command, under the serialPort lock. Commands are dropped
	/// while the port is not connected.
	/// </summary>
	public void SendCommand(string command)
	{
		if (this.isPortOpen)
		{
			this.Log(ObfuscatedStringCache.GetString(667347859) + command[0].ToString(), true);
		}
		if (!this.isConnected)
		{
			return;
		}
		if (this.isPortClosed && this.averageCount == 0)
		{
			this.Log(ObfuscatedStringCache.GetString(667347892), true);
		}
		try
		{
			string frame = StringTable.Get(429681548) + Convert.ToChar(command.Length + 2).ToString() + command;
			Monitor.Enter(this.serialPort);
			this.serialPort.Write(frame);
			if (this.isDirty)
			{
				this.frameCount = this.ComputeSerialChecksum(frame);
			}
		}
		catch (Exception ex)
		{
			this.Log(StringTable.Get(429681540) + command + StringTable.Get(429769520) + ex.ToString(), false);
		}
		finally
		{
			Monitor.Exit(this.serialPort);
			if (this.isPortClosed && this.averageCount == 0)
			{
				this.Log(StringTable.Get(429681570), true);
			}
		}
		if (this.isPortClosed || this.isPortOpen)
		{
			string printable = string.Empty;
			foreach (char character in command)
			{
				byte value = Convert.ToByte(character);
				if (value < 32 || character > '}')
				{
					printable = printable + StringTable.Get(429681607) + value.ToString(StringTable.Get(429728803)) + StringTable.Get(429728856);
				}
				else
				{
					printable += character.ToString();
				}
			}
			int length = command.Length + 2;
			this.Log(StringTable.Get(429681661) + length.ToString(StringTable.Get(429728803)) + StringTable.Get(429728856) + printable, false);
		}
	}

	/// <summary>
	/// Each character as a hex byte, sixteen to a line followed by their printable text, with the
	/// offset of the next line before it.
	/// </summary>
	public string FormatHexDump(string data)
	{
		string ascii = string.Empty;
		string dump = string.Empty;
		if (data.Length > 16)
		{
			dump = Environment.NewLine + StringTable.Get(429681439);
		}
		int column = 0;
		int offset = 0;
		foreach (char character in data)
		{
			dump = dump + Convert.ToByte(character).ToString(StringTable.Get(429728803)) + ObfuscatedStringCache.GetString(667408865);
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

	/// <summary>Stops the instrument's streaming when it is on, or always when forced.</summary>
	public void TurnOff(bool force)
	{
		if (this.isEnabled2 | force)
		{
			this.isEnabled2 = false;
			this.SendCommand(StringTable.Get(429681463));
			Thread.Sleep(100);
			this.Log(StringTable.Get(429681452), false);
		}
	}

	/// <summary>Selects the power-meter channel, then gives the instrument 100 ms.</summary>
	public void SetChannel(ushort selection)
	{
		this.SendCommand(StringTable.Get(429681472) + selection.ToString(StringTable.Get(429681529)));
		Thread.Sleep(100);
	}

	/// <summary>Selects the zero-span channel, then gives the instrument 100 ms.</summary>
	public void SetDwell(ushort selection)
	{
		this.SendCommand(StringTable.Get(429681341) + selection.ToString(StringTable.Get(429681529)));
		Thread.Sleep(100);
	}

	/// <summary>The power-meter configuration: mode, step, frequency in kHz, flag, points and offset.</summary>
	public void ConfigureSweep(TraceData.MotionMode mode, double level, ushort points, short offset, ushort step, bool enabled)
	{
		this.SendCommand(StringTable.Get(429681509) + ((ushort)mode).ToString() + ObfuscatedStringCache.GetString(667406277) + step.ToString(ObfuscatedStringCache.GetString(667396838)) + ObfuscatedStringCache.GetString(667406277) + ((uint)(level * 1000.0)).ToString(ObfuscatedStringCache.GetString(667343033)) + ObfuscatedStringCache.GetString(667406277) + Convert.ToByte(enabled).ToString() + ObfuscatedStringCache.GetString(667406277) + points.ToString(ObfuscatedStringCache.GetString(667396838)) + ObfuscatedStringCache.GetString(667406277) + offset.ToString(StringTable.Get(429681297)));
	}

	/// <summary>The zero-span configuration: as ConfigureSweep's, followed by the average level.</summary>
	public void ConfigureTimedSweep(TraceData.DirectionMode mode, double level, ushort points, short offset, ushort step, bool inverted, double average)
	{
		this.SendCommand(StringTable.Get(429681281) + ((ushort)mode).ToString() + ObfuscatedStringCache.GetString(667406277) + step.ToString(ObfuscatedStringCache.GetString(667396838)) + ObfuscatedStringCache.GetString(667406277) + ((uint)(level * 1000.0)).ToString(ObfuscatedStringCache.GetString(667343033)) + ObfuscatedStringCache.GetString(667406277) + Convert.ToByte(inverted).ToString() + ObfuscatedStringCache.GetString(667406277) + points.ToString(ObfuscatedStringCache.GetString(667396838)) + ObfuscatedStringCache.GetString(667406277) + offset.ToString(StringTable.Get(429681297)) + ObfuscatedStringCache.GetString(667406277) + ((uint)(average * 1000.0)).ToString(ObfuscatedStringCache.GetString(667343033)));
	}

	/// <summary>
	/// Stops the instrument and forgets its model and session, so they are read again; then waits
	/// a second.
	/// </summary>
	public void Reset()
	{
		this.SendCommand(StringTable.Get(429679909));
		this.ResetFrameState(false);
		this.hasModel = false;
		this.hasSession = false;
		this.ClearState();
		Thread.Sleep(1000);
	}

	/// <summary>keepPending keeps a pending frame and its index across the reset.</summary>
	public void ResetFrameState(bool keepPending)
	{
		if (!keepPending)
		{
			this.isPaired = false;
			this.frameIndex = 0;
		}
		this.hasFrame = false;
		this.frameCounter = 0;
	}

	/// <summary>
	/// Closes the port, drops the queued replies and resets everything known about the
	/// instrument, even when closing failed; then, on the owner thread, rescans the ports.
	/// </summary>
	public void CloseConnection(bool quiet)
	{
		bool wasConnected = true;
		try
		{
			Monitor.Enter(this.serialPort);
			if (this.serialPort.IsOpen)
			{
				try
				{
					this.AppendLog(Command.DISCONNECT, string.Empty);
				}
				catch (Exception ex)
				{
					this.Log(ex.ToString(), true);
				}
				this.Log(StringTable.Get(429682972), false);
				this.serialPort.Close();
				while (this.commandQueue.TryDequeue(out object _))
				{
				}
			}
			wasConnected = this.isConnected;
			this.isConnected = false;
			if (Thread.VolatileRead(ref MountController.ownerThreadId) == Thread.CurrentThread.ManagedThreadId)
			{
				this.RaiseConnectionClosed(new EventArgs());
			}
		}
		catch (Exception ex2)
		{
			this.Log(StringTable.Get(429683187) + ex2, false);
		}
		finally
		{
			Monitor.Exit(this.serialPort);
		}
		this.isConnected = false;
		LicenseManager.SetVerified(false);
		this.SetMainModel(LicenseManager.ModelType.MODEL_NONE);
		this.SetSubModel(LicenseManager.ModelType.MODEL_NONE);
		this.hasCalibration = false;
		this.hasCalibrationAlt = false;
		this.isEnabled = false;
		this.activeModel = LicenseManager.ModelType.MODEL_NONE;
		this.deviceSerial = string.Empty;
		this.deviceName = string.Empty;
		this.connectionMode = TraceData.InputAttenuation.Direct;
		this.baseTime = new DateTime(2000, 1, 1);
		this.ResetFrameState(false);
		this.hasModel = false;
		this.hasSession = false;
		this.ClearState();
		this.altSerialCache = string.Empty;
		this.modelName = string.Empty;
		this.firmwareVersion = ObfuscatedStringCache.GetString(667391009);
		this.calibrationTable = null;
		this.calibrationTableAlt = null;
		this.readings = null;
		this.ClearDevice();
		this.amplitudeCorrection = new AmplitudeCorrection();
		this.isQueued = true;
		if (MountController.ownerThreadId == Thread.CurrentThread.ManagedThreadId && wasConnected)
		{
			this.RefreshPorts(true);
		}
	}

	/// <summary>
	/// Fills availablePorts: with autoConnect, every port the system lists; otherwise the ports
	/// that the system's serial-device registry also names.
	/// </summary>
	private void LoadDeviceList(bool verbose)
	{
		this.LoadPortNames();
		if (this.autoConnect)
		{
			this.availablePorts = this.allowedDevices;
		}
		else
		{
			this.ScanRegistryPorts(verbose);
		}
	}

	private void ScanRegistryPorts(bool verbose)
	{
		this.availablePorts = null;
		RegistryKey ports = Registry.LocalMachine.OpenSubKey(StringTable.nlv(429683585), RegistryKeyPermissionCheck.ReadSubTree, System.Security.AccessControl.RegistryRights.QueryValues | System.Security.AccessControl.RegistryRights.EnumerateSubKeys);
		if (ports == null)
		{
			if (verbose)
			{
				this.Log(StringTable.nlv(429683663), false);
			}
			return;
		}
		string[] subKeyNames = ports.GetSubKeyNames();
		if (this.diagnosticsEnabled && verbose)
		{
			this.Log(StringTable.nlv(429683686) + subKeyNames.Length, false);
		}
		using (ports)
		foreach (string subKeyName in subKeyNames)
		{
			RegistryKey port = null;
			RegistryKey portSettings = null;
			try
			{
				port = ports.OpenSubKey(subKeyName, RegistryKeyPermissionCheck.ReadSubTree, System.Security.AccessControl.RegistryRights.QueryValues | System.Security.AccessControl.RegistryRights.EnumerateSubKeys);
				object keyName = port?.GetValue(StringTable.nlv(429683461));
				if (keyName == null)
				{
					continue;
				}
				if (this.diagnosticsEnabled && verbose)
				{
					this.Log(StringTable.nlv(429683496) + keyName, false);
				}
				portSettings = port.OpenSubKey(StringTable.nlv(429683536), RegistryKeyPermissionCheck.ReadSubTree, System.Security.AccessControl.RegistryRights.QueryValues);
				if (portSettings != null)
				{
					string portName = portSettings.GetValue(StringTable.nlv(429683576)).ToString();
					if (this.diagnosticsEnabled && verbose)
					{
						this.Log(StringTable.nlv(429683563) + portName, false);
					}
					if (Array.IndexOf(this.allowedDevices, portName) >= 0 && (this.availablePorts == null || Array.IndexOf(this.availablePorts, portName) < 0))
					{
						if (this.diagnosticsEnabled && verbose)
						{
							this.Log(portName + StringTable.nlv(429683359), false);
						}
						if (this.availablePorts == null)
						{
							this.availablePorts = new[] { portName };
						}
						else
						{
							Array.Resize(ref this.availablePorts, this.availablePorts.Length + 1);
							this.availablePorts[this.availablePorts.Length - 1] = portName;
						}
					}
				}
			}
			catch (System.Security.SecurityException)
			{
			}
			catch (Exception ex)
			{
				this.Log(ex.ToString(), false);
			}
			finally
			{
				portSettings?.Close();
				port?.Close();
			}
		}
		if (verbose)
		{
			this.Log(StringTable.nlv(429683389) + (this.availablePorts != null ? this.availablePorts.Length : 0), false);
		}
	}

	/// <summary>Firmware older than 3.31 always reports the radio link.</summary>
	public LinkStatus GetMode()
	{
		if (this.IsFirmwareAtLeast(3.31))
		{
			return this.currentMode;
		}
		return LinkStatus.ConnectionMode_RF;
	}

	/// <summary>
	/// Whether the instrument's last sweep peaks above -80 dBm, raised by the attenuation and the
	/// input offset.
	/// </summary>
	public bool HasStrongSignal()
	{
		bool strong = false;
		if (this.activeDevice != null)
		{
			strong = this.activeDevice.GetLength() > 0 && this.activeDevice.GetValueAt(this.activeDevice.FindPeakIndex(this.activeDevice.GetStart(), this.activeDevice.GetEnd())) > -80.0 + this.attenuation + Convert.ToInt32(this.GetInputOffset());
		}
		return strong;
	}

	public void ClearDevice()
	{
		this.activeDevice = null;
		this.currentQueue = null;
	}

	/// <summary>
	/// Hands a log line to the listeners; until the first listener is attached, up to 99 lines
	/// wait in markerEntries and reach it first.
	/// </summary>
	private void RaisePacketDelivered(TextEventArgs e)
	{
		EventHandler handler = this.DisconnectedHandler;
		if (handler != null)
		{
			if (this.markerEntries != null)
			{
				for (int i = 0; i <= this.bufferedPacketCount; i++)
				{
					TextEventArgs entry = this.markerEntries[i];
					if (entry != null)
					{
						handler(this, entry);
					}
					this.markerEntries[i] = null;
				}
				this.markerEntries = null;
				this.bufferedPacketCount = 0;
			}
			handler(this, e);
		}
		else if (this.markerEntries != null && this.bufferedPacketCount < this.markerEntries.Length - 1)
		{
			this.markerEntries[this.bufferedPacketCount] = e;
			this.bufferedPacketCount++;
		}
	}

	private void RaiseStatusChanged(EventArgs e)
	{
		this.StatusChangedHandler?.Invoke(this, e);
	}

	private void RaiseConnectionOpened(EventArgs e)
	{
		this.ConnectedHandler?.Invoke(this, e);
	}

	private void RaiseConnectionClosed(EventArgs e)
	{
		this.ScanStoppedHandler?.Invoke(this, e);
	}

	private void RaiseConnectionLost(EventArgs e)
	{
		this.ProbeDetachedHandler?.Invoke(this, e);
	}

	private void RaiseErrorRaised(EventArgs e)
	{
		this.ErrorHandler?.Invoke(this, e);
	}

	private void RaisePacketReceived(EventArgs e)
	{
		this.DataReceivedHandler?.Invoke(this, e);
	}

	private void RaiseModelChanged(EventArgs e)
	{
		this.ModeChangedHandler?.Invoke(this, e);
	}

	private void RaiseModelDetected(EventArgs e)
	{
		this.ProbeAttachedHandler?.Invoke(this, e);
	}

	private void RaiseSignalUpdated(EventArgs e)
	{
		this.LevelChangedHandler?.Invoke(this, e);
	}

	private void RaiseNoiseUpdated(EventArgs e)
	{
		this.ThresholdChangedHandler?.Invoke(this, e);
	}

	private void RaiseProbeStarted(EventArgs e)
	{
		this.SweepStartedHandler?.Invoke(this, e);
	}

	private void RaiseProbeCompleted(EventArgs e)
	{
		this.SweepCompletedHandler?.Invoke(this, e);
	}

	private void RaiseScanCompleted(EventArgs e)
	{
		this.ScanStartedHandler?.Invoke(this, e);
	}

	private void RaiseCalibrationChanged(EventArgs e)
	{
		this.CalibrationHandler?.Invoke(this, e);
	}

	private void RaiseReconnectRequested(EventArgs e)
	{
		this.ResetHandler?.Invoke(this, e);
	}

	/// <summary>A label the controller reports to its parent, passed on as a log line.</summary>
	public void RaiseLabelNotification(string label)
	{
		this.MarkerHandler?.Invoke(this, new TextEventArgs(label));
	}

	/// <summary>A command a child controller sent, reported to the listeners with its text.</summary>
	public void RaiseCommandSent(ushort command, bool isError, bool isWarning, ref string text)
	{
		this.TriggerHandler?.Invoke(this, new TextEventArgs(command.ToString() + " " + text));
	}

	/// <summary>Adds a listener for the controller's log lines (the lines buffered so far reach it first).</summary>
	public void AddNotifyHandler(EventHandler handler)
	{
		this.DisconnectedHandler += handler;
	}

	/// <summary>Read-and-clear: whether the instrument's "ODP" header arrived since the last call.</summary>
	public bool ConsumeFlagA()
	{
		bool value = this.flagA;
		this.flagA = false;
		return value;
	}

	/// <summary>Read-and-clear: whether the instrument's "!OP" header arrived since the last call.</summary>
	public bool ConsumeFlagB()
	{
		bool value = this.flagB;
		this.flagB = false;
		return value;
	}

	/// <summary>Whether the instrument's key exchange is verified (cleared on every connect).</summary>
	public bool IsLockedState()
	{
		return LicenseManager.IsVerified();
	}

	/// <summary>The instrument's identity bytes; nothing in the sources fills them.</summary>
	public byte[] GetPrimaryBuffer()
	{
		return this.bufferByteA.ToArray();
	}

	public byte[] GetSecondaryBuffer()
	{
		return this.bufferByteB.ToArray();
	}

	private readonly System.Collections.Generic.List<byte> bufferByteA = new System.Collections.Generic.List<byte>(), bufferByteB = new System.Collections.Generic.List<byte>();
}
