using System;
using System.Data;
using System.IO;
using System.Xml;

public sealed class FirmwareUpdateForm : System.Windows.Forms.Form
{

	//---------------------------------------
	//------------ PRIVATE FIELDS -----------
	//---------------------------------------

	/// <summary>
	/// Device controller used for the connection and the upload.
	/// </summary>
	/// <remarks></remarks>

	private MountController _EFM;

	private MountController.FirmwareKind _cpuTypeSelected = MountController.FirmwareKind.UNKNOWN;

	string _messageEnduranceMode = string.Empty;
	string _messageSgen = string.Empty;
	string _startCharger = string.Empty;
	string _finishCharger = string.Empty;

	///<summary>
	///Path of the application data file
	///</summary>
	string _sgenDir = string.Empty;

	int _iImagebufferSize = 512;

	private string _logFilePath = string.Empty;
	uint _uiAllocatedMemStart;
	uint _uiAllocatedMemEnd;
	byte[] ChargerBuffer;
	bool[] _bChargerBufferWritten;
	byte _version;
	string _GstrSysSphVersion;
	int _ProgramMemBlockSize;
	bool _isEnduranceMode;
	uint _UiChecksum;
	byte _UibyteCounter;

	private System.ComponentModel.IContainer components;
	private System.Windows.Forms.TextBox TextBox1;
	private System.Windows.Forms.Timer Timer1;

	public FirmwareUpdateForm()
	{
		InitializeComponent();
	}

	/// <summary>
	/// Appends a message to the log file
	/// </summary>
	/// <param name="pmessage"></param>
	private void LogTransformSimple(string pmessage)
	{

		System.IO.StreamWriter _LogFilePath;

		string Log;
		bool _constructing = false;
		if (string.IsNullOrEmpty(_logFilePath))
		{
			_constructing = true;
			_logFilePath = System.IO.Path.Combine(AppEnvironment.GetTempFolder(), "FormMain_" + MachineIdentity.GetMachineId() + "_" + System.DateTime.Now.ToString("yyyyMMdd_HH_mm_ss") + ".log");
		}

		Log = Environment.NewLine + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " - " + pmessage;

		// take care of control characters, append hex code <0x00><0x02> etc
		// skip important control characters
		string outstring;

		outstring = Log.Replace("\x000a", string.Empty);

		if (outstring.Length > 0)
		{
			if (outstring[0] < ' ' || outstring[0] > ((char)127))
			{
				if (outstring[0] != '\x000d' && outstring[0] != '\x0009')
				{
					string tempstr;
					int hexPerLineCounter;
					string ascPerLineCounter;
					tempstr = Log;
					Log = Environment.NewLine + "Control characters detected:" + Environment.NewLine;
					hexPerLineCounter = 0;
					ascPerLineCounter = string.Empty;
					foreach (char c in tempstr)
					{
						Log += " <0x" + System.Convert.ToByte(c).ToString("X2") + ">";
						if ((c >= 0x20) && (c < 0x7f))
							ascPerLineCounter += c.ToString();
						else
							ascPerLineCounter += ".";
						hexPerLineCounter += 1;
						if (hexPerLineCounter >= 16)
						{
							hexPerLineCounter = 0;
							Log += "\t" + ascPerLineCounter + Environment.NewLine;
							ascPerLineCounter = string.Empty;
						}
					}
					Log += Environment.NewLine;
				}
			}
		}


		// Retry while the log file is in use.
		bool _done = false;
		while (!_done)
		{
			try
			{
				using (_LogFilePath = new System.IO.StreamWriter(_logFilePath, true))
				{
					if (_constructing == true)
					{
						_constructing = false;

						// HEADER
						_LogFilePath.WriteLine(Environment.NewLine + "**********************************************");
						_LogFilePath.WriteLine("Firmware Uploader " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString());
						_LogFilePath.WriteLine(" MachineName: " + Environment.MachineName);
						_LogFilePath.WriteLine(" UserName: " + Environment.UserName);
						_LogFilePath.WriteLine(" OSVersion: " + Environment.OSVersion.ToString());
						_LogFilePath.WriteLine(" Framework Version: " + Environment.Version.ToString());
						_LogFilePath.WriteLine(" Executable: " + System.Reflection.Assembly.GetExecutingAssembly().ToString());
						_LogFilePath.WriteLine(" Executable Path: " + System.Reflection.Assembly.GetExecutingAssembly().Location);
						_LogFilePath.WriteLine("**********************************************");
					}

					_LogFilePath.Write(Log.Replace("\r\n", "\n"));

					_done = true;
				}
			}
			catch (System.IO.IOException)
			{
				System.Threading.Thread.Sleep(10);
			}
		}
	}

	private void Log(string Message, bool bDisplay)
	{
		try
		{
			if (bDisplay == true)
			{
				TextBox1.AppendText(Message + Environment.NewLine);
			}
			LogTransformSimple(Message + Environment.NewLine);
		}
		catch { }
	}
	private bool _f_enLoadSPHFile(ref byte[] SPHFile, int pbyteCounter)
	{
		int SelectionSPH;
		string convertedString;
		var successFlag = true;


		try
		{

			byte FEcounter = 0;

			int PromptByteNumber;
			PromptByteNumber = SPHFile.Length;

			var lenght = pbyteCounter + 9;
			var SPHLogInfo = "----> SPH File Parameters";

			for (int index = 0, loopTo = lenght - 1 - 9; index <= loopTo; index++)
			{
				if (SPHFile[index] == 0x3B)
				{
					SPHLogInfo += "\r\n";
				}
				else if (SPHFile[index] == 0x23)
				{
				}
				else
				{
					SPHLogInfo += System.Text.Encoding.ASCII.GetString(SPHFile, index, 1);
				}
			}
			Log(SPHLogInfo, false);

			convertedString = System.Text.Encoding.ASCII.GetString(SPHFile, 0, lenght - 1);

			SelectionSPH = convertedString.IndexOf("<Version>");
			_GstrSysSphVersion = convertedString.Substring(SelectionSPH + 9, convertedString.IndexOf(';', SelectionSPH + 9) - (SelectionSPH + 9));
			// After knowing the version, get the start and memory allocation and other APP parameters
			_uiAllocatedMemStart = (uint)(SPHFile[lenght]) * 0x1000000U + (uint)(SPHFile[lenght + 1]) * 0x10000U + (uint)(SPHFile[lenght + 2]) * 0x100U + (uint)(SPHFile[lenght + 3]);
			_uiAllocatedMemEnd = (uint)(SPHFile[lenght + 4]) * 0x1000000U + (uint)(SPHFile[lenght + 5]) * 0x10000U + (uint)(SPHFile[lenght + 6]) * 0x100U + (uint)(SPHFile[lenght + 7]);
			_version = SPHFile[lenght + 8];
			uint uiChecksum = (uint)(SPHFile[lenght + 9]) * 0x1000000U + (uint)(SPHFile[lenght + 10]) * 0x10000U + (uint)(SPHFile[lenght + 11]) * 0x100U + (uint)(SPHFile[lenght + 12]);

			Log(" Memory start : " + _uiAllocatedMemStart.ToString("X8") + " End: " + _uiAllocatedMemEnd.ToString("X8") + " Version: " + uiChecksum.ToString("X"), false);

			// READ			
			var bType = SPHFile[lenght + 14 - 1];
			successFlag = bType == 1 || bType == 2 || bType == 3 || bType == 4;
			if (successFlag)
			{
				if (bType == 0x4)
				{
					SelectionSPH = convertedString.IndexOf("EFR32FG");
					char CpuVersion = convertedString.Substring(SelectionSPH + 8, 1)[0];
					SelectionSPH = convertedString.IndexOf("<PID");
					string PID = convertedString.Substring(SelectionSPH + 9, 10);
					SelectionSPH = PID.IndexOf(" ");
					PID = PID.Substring(0, SelectionSPH);
					Log("CPU Version: " + CpuVersion, false);
					Log("PID: " + PID, false);
				}
				// CheckSum
				_UiChecksum = 0;
				_UibyteCounter = 0;
				FEcounter = 14;
				int FileIndex = lenght + FEcounter;
				int SPHIndex = (int)_uiAllocatedMemStart;
				while (FileIndex < PromptByteNumber)
				{
					ChargerBuffer[SPHIndex] = SPHFile[FileIndex];
					_UiChecksum += System.Convert.ToUInt32(_UibyteCounter ^ SPHFile[FileIndex]);
					_UibyteCounter += 1;
					FileIndex += 1;
					SPHIndex += 1;
				}
				// Control point: we want to know the file to be valid and from an authorized source.

				successFlag = _UiChecksum == uiChecksum;
				if (successFlag)
				{
					Log("Valid!! " + _UiChecksum.ToString(), false);
				}
				else
				{
					_UiChecksum = 0;
					_UibyteCounter = 0;

					Log("Invalid Content File: " + _UiChecksum.ToString("X") + "!=" + uiChecksum.ToString("X"), true);
				}
			}
			else
			{
				Log("Invalid Target SPH File", true);
			}
		}
		catch (Exception ex)
		{
			successFlag = false;
			Log(" Load SPH File Error: " + ex.ToString(), false);
		}
		SPHFile = null;

		return successFlag;
	}

	private int _GetCustomerCode(int pdelay)
	{
		int value = 2;
		try
		{
			int sliceCounter = pdelay * 10;
			while (sliceCounter > 0)
			{
				if (_EFM.ConsumeFlagA() == true)
				{
					value = 0;
					break;
				}
				sliceCounter -= 1;
				System.Threading.Thread.Sleep(100);
				System.Windows.Forms.Application.DoEvents();
			}
		}
		catch (Exception ex)
		{
			Log(ex.ToString(), false);
		}
		return value;
	}

	private bool _fUploadFirmWareFile()
	{
		byte[] SendBuffer;
		ushort TempWholeByte;
		var _success = _uiAllocatedMemEnd > 0 && _EFM.IsLockedState();
		string _strCpuType = System.Convert.ToByte(_cpuTypeSelected).ToString();



		try
		{
			if (_success)
			{
				Log(" -> Sending data to charger", true);

				bool isEFR32 = _cpuTypeSelected == MountController.FirmwareKind.APP_EFR32 | _cpuTypeSelected == MountController.FirmwareKind.BOOT_EFR32;
				System.Threading.Thread.Sleep(1000);

				System.Windows.Forms.Application.DoEvents();

				uint uiRepeat;
				uiRepeat = _uiAllocatedMemEnd - _uiAllocatedMemStart + 1;

				_UiChecksum = 0;
				_UibyteCounter = 0;

				if (isEFR32)
				{
					_EFM.SendCommand("M" + _strCpuType);
				}

				uint Counter = 0;
				while (Counter < uiRepeat & _success)
				{
					SendBuffer = new byte[_ProgramMemBlockSize];
					SendBuffer.Initialize();

					var InitDex = 10;
					uint FileCounter;
					FileCounter = (uint)(_uiAllocatedMemStart + Counter);
					if (isEFR32 == false)
					{
						FileCounter /= 2;
					}

					for (int nowChar = 10; nowChar < _ProgramMemBlockSize & Counter < uiRepeat; nowChar++)
					{
						InitDex += 1;

						SendBuffer[InitDex - 1] = ChargerBuffer[(int)(_uiAllocatedMemStart + Counter)];

						Counter += 1;
					}


					SendBuffer[0] = (byte)(InitDex / 0x100);
					SendBuffer[1] = (byte)(InitDex & 0xFF);
					SendBuffer[2] = _version;
					// Dont add anything here, add before the FileCounter (below)
					SendBuffer[3] = 1;
					SendBuffer[4] = 0;
					SendBuffer[5] = 0;
					SendBuffer[6] = (byte)(FileCounter / 0x1000000);
					SendBuffer[7] = (byte)(FileCounter / 0x10000 & 0xFF);
					SendBuffer[8] = (byte)(FileCounter / 0x100 & 0xFF);
					SendBuffer[9] = (byte)(FileCounter & 0xFF);

					ushort WholeCounter = 0;
					byte byteCounter = 0;
					for (int BufferCounter = 0, loopTo1 = InitDex; BufferCounter < loopTo1; BufferCounter++)
					{
						_UiChecksum += System.Convert.ToUInt32(_UibyteCounter ^ SendBuffer[BufferCounter]);
						_UibyteCounter += 1;

						WholeCounter += System.Convert.ToUInt16(byteCounter ^ SendBuffer[BufferCounter]);
						byteCounter += 1;
					}
					SendBuffer[4] = (byte)(WholeCounter / 0x100);
					SendBuffer[5] = (byte)(WholeCounter & 0xFF);


					_EFM.ConsumeFlagA();

					Log(" Sending " + FileCounter.ToString("X") + " - " + InitDex.ToString() + " ChkSum: " + WholeCounter.ToString("X4") + ".", false);

					System.Windows.Forms.Application.DoEvents();


					_EFM.WriteRaw(SendBuffer, InitDex);

					if (_GetCustomerCode(25) > 0)
					{
						Log("...", true);
						_success = false;
					}
				}

				// Confirm writing all HEX memory addresses
				if (_success)
				{
					byte[] LastOne = new byte[10];
					LastOne.Initialize();

					var ProgramMemBlockSize = 10;
					LastOne[0] = 0;
					LastOne[1] = 10;
					LastOne[2] = 0;
					LastOne[3] = 2;
					LastOne[4] = 0;
					LastOne[5] = 0;
					LastOne[6] = System.Convert.ToByte(_UiChecksum / 0x1000000U);
					LastOne[7] = System.Convert.ToByte(_UiChecksum / 0x10000U & 0xFF);
					LastOne[8] = System.Convert.ToByte(_UiChecksum / 0x100U & 0xFF);
					LastOne[9] = System.Convert.ToByte(_UiChecksum & 0xFF);

					TempWholeByte = 0;
					for (int BLBufferCounter = 0, loopTo2 = ProgramMemBlockSize - 1; BLBufferCounter <= loopTo2; BLBufferCounter++)
					{
						TempWholeByte += System.Convert.ToUInt16(BLBufferCounter ^ LastOne[BLBufferCounter]);
					}
					LastOne[4] = (byte)(TempWholeByte / 0x100);
					LastOne[5] = (byte)(TempWholeByte & 0xFF);

					Log("Flash Verification: " + ProgramMemBlockSize.ToString() + " CRC: " + _UiChecksum.ToString() + "", false);
					_EFM.WriteRaw(LastOne, ProgramMemBlockSize);

					Log("About to send. Data Length: " + uiRepeat.ToString() + " bytes", false);
					if (isEFR32)
					{
						_EFM.SendCommand("E" + _strCpuType);

					}
				}

			}
		}
		catch (Exception ex)
		{
			Log(" Send Data to Charger Error: " + ex.ToString(), false);
			_success = false;
		}

		return _success;
	}

	/// <summary>
	/// Exits the Memory Programming mode
	/// </summary>
	/// <remarks></remarks>
	private bool _f_isFinishProgramming()
	{
		Log(" -> Exiting Memory Programming", false);
		
		int delay = 300;
		do
		{
			System.Windows.Forms.Application.DoEvents();
			System.Threading.Thread.Sleep(100);
			delay -= 1;
		}
		while (!(_EFM.IsConnected2() || delay <= 0));

		return _EFM.IsConnected2();
	}

	/// <summary>
	/// Waits until the charger is connected and ready
	/// </summary>
	/// <returns></returns>
	private bool _f_isStartProgramming()
	{
		System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

		int delay = 200;
		do
		{
			System.Windows.Forms.Application.DoEvents();
			System.Threading.Thread.Sleep(100);
			delay -= 1;
		}
		while (!(_EFM.IsModelReady() || delay <= 0));
		return delay > 0;
	}

	/// <summary>
	/// Initializes and opens the COM port and checks the connected device
	/// </summary>
	/// <returns></returns>
	private bool _f_isSyncProgMode()
	{
		bool _success = false;
		try
		{
			Log("Connecting to Charger", true);
			Log(" -> <capo." + Environment.MachineName + ">" + MachineIdentity.GetMachineId() + "<user." + Environment.UserName, false);
			_EFM = new MountController(true, false, false);
			_EFM.AddNotifyHandler(new System.EventHandler(_f_evtMessageReceived));
			_EFM.SetIsVerbose(false);
			_EFM.SetLoggingEnabled(false);
			_EFM.SetLoggingEnabled2(false);

			if (_EFM.RefreshPorts(true) == true)
			{
				string COMName = _EFM.GetAvailablePorts()[0];
				Log("Found USB serial port(s). USB serial port:" + COMName + ".", false);
				MountController.PulseLine(false, COMName);
				_EFM.Connect(COMName);
				Timer1.Enabled = true;
				Timer1.Interval = 100;
				Timer1.Tick += new System.EventHandler(_f_evtOnTimerTick);

				bool _isCharger = SystemInfo.f_isMatchCharger();
				Log("Acceptable Device: " + _isCharger.ToString(), false);

				if (_f_isStartProgramming() | _isCharger)
				{
					_success = SystemInfo.f_ssDeviceIsAcceptable(_EFM.GetDeviceName(), _EFM.GetSecondaryBuffer(), _EFM.GetPrimaryBuffer());
					if (_success != true)
					{
						Log("Failed Authentication!", false);
						_success = _isEnduranceMode;
					}
				}
				else
				{
					_success = false;
					Log("COM Port search failed.", false);
				}
				Log("Connected: " + _EFM.IsConnected2().ToString() + " Ready: " + _EFM.IsModelReady().ToString(), false);
			}
			else
			{
				_success = false;
				Log("No USB serial port found.", false);
			}
		}
		catch (Exception ex)
		{
			Log(ex.ToString(), false);
			_success = false;
		}
		finally
		{
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
		}
		return _success;
	}

	private void _f_evtMessageReceived(object sender, System.EventArgs e)
	{
		try
		{
			string Message = string.Empty;
			if (e is TextEventArgs)
			{
				Message = ((TextEventArgs)(object)e).GetText();

			}
			else if ((object)e is TextEventArgs)
			{
				Message = ((TextEventArgs)(object)e).GetText();

			}
			else
			{
				Message = "Unexpected event type";
			}

			var _messageComments = string.Empty;

			var _tempLength = 0;
			if (Message.Length > 16 && Message.StartsWith("--> Sync CHARGERBT;"))
			{
				_messageEnduranceMode = Message.Substring(16);
			}
			else if (Message.Length > 16 && Message.StartsWith("--> Sync CHARGER;"))
			{
				_messageSgen = Message.Substring(16);
			}
			else if (Message.Length > 16 && Message.StartsWith("CHARGER PID: "))
			{
				_finishCharger = Message.Substring(23);
				if (_finishCharger.Length > 4)
				{
					_tempLength = _finishCharger.IndexOf(' ');
					if (_tempLength > 0)
						_finishCharger = _finishCharger.Substring(0, _tempLength);
					else
						_finishCharger = string.Empty;
				}
				else
					_finishCharger = string.Empty;
			}
			else if (Message.Length > 16 && Message.StartsWith("APP_VER:"))
			{
				_startCharger = Message.Substring(23);
				if (_startCharger.Length > 4)
				{
					_tempLength = _startCharger.IndexOf(' ');
					if (_tempLength > 0)
						_startCharger = _startCharger.Substring(0, _tempLength);
					else
						_startCharger = string.Empty;
				}
				else
					_startCharger = string.Empty;
			}

			Log(_messageComments + (_messageComments!=string.Empty? Environment.NewLine : string.Empty) + Message, false);

		}
		catch (Exception ex)
		{
			Log(ex.ToString(), false);
		}
	}

	/// <summary>
	/// Loads both firmware images and uploads them to the charger.
	/// </summary>
	/// <returns></returns>
	private bool _f_isReadChargerIdentification()
	{
		bool _success = true;
		Log("Sending Autodetect Request Sequence", false);
		DateTime ExecutionStartTime = DateTime.Now;


		_messageSgen = string.Empty;
		_messageEnduranceMode = string.Empty;
		try
		{
			Log("(IN): Get Charger ID", false);
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
			_EFM.SetTracking(true);
			_EFM.ClosePort();
			MountController.PulseLine(true, _EFM.GetAvailablePorts()[0]);

			_EFM.ReopenPort();
			System.Threading.Thread.Sleep(3000);
			System.Windows.Forms.Application.DoEvents();

			byte[] _bufferOut = null;
			// -------------- Start Checking availability of the charger
			if (ChargerBuffer == null == true)
			{
				ChargerBuffer = new byte[2097152];
				_bChargerBufferWritten = new bool[2097152];
			}

			Log("SPH - Initializing Firmware Buffer", true);
			ChargerBuffer.Initialize();
			_bChargerBufferWritten.Initialize();

			_uiAllocatedMemStart = 65535;
            _uiAllocatedMemEnd = 0;


            if (_success)
			{
				_success = AppEnvironment.TryGetArchiveEntry("", "*SP2", out _bufferOut);
			}
			else
			{
				Log("\r\n [BL BYPASSED] Productio Bootloader @ 1st Programming ", false);
			}

			System.Windows.Forms.Application.DoEvents();
			int CharIndex = 0;
			if (_success)
			{
				CharIndex = System.Text.Encoding.ASCII.GetString(_bufferOut, 0, 200).IndexOf(">");
				var version = System.Text.Encoding.ASCII.GetString(_bufferOut, 0, CharIndex);
				Log("----> SPH File Parameters" + version, false);
				if (version.Contains("APP_DSPIC") && version.Contains("STARTFIRM"))
					_cpuTypeSelected = MountController.FirmwareKind.APP_DSPIC;
				else
					_success = false;
			}


			if (_success)
			{
				_success = _f_enLoadSPHFile(ref _bufferOut, CharIndex);

			}

			if (_success)
			{
				Log("About to clean dsPIC startup", false);
				_EFM.SendModeCommand(true);

				int _replyWait = 100;
				string _reply;
				do
				{
					System.Windows.Forms.Application.DoEvents();
					System.Threading.Thread.Sleep(100);
					_reply = _EFM.TakePendingMessage();
					_replyWait -= 1;
				}
				while (_replyWait > 0 && string.IsNullOrEmpty(_reply));

				if (_replyWait > 0)
				{
					_iImagebufferSize = 1024;
					_ProgramMemBlockSize = _iImagebufferSize + 10;
					Log("Image buffer size: " + _iImagebufferSize.ToString() + " Block size: " + _ProgramMemBlockSize.ToString() + " bytes", false);
					Log("Device reply: " + _reply.Substring(5), false);
					Log("Device version: " + _EFM.GetFirmwareVersion() + "!=" + _GstrSysSphVersion, false);
				}
				_success = _replyWait > 0 && !string.IsNullOrEmpty(_reply) && _EFM.GetFirmwareVersion() == _GstrSysSphVersion;
			}

			System.Windows.Forms.Application.DoEvents();
			if (_success)
			{
				_success = _fUploadFirmWareFile();

				if (_success)
				{
					_EFM.ResetFrameState(false);
					_success = _f_isFinishProgramming();

					if (_success)
					{
						Log("Finsihed Programming", true);
					}
					else
					{
						Log("Failed finish part 1 - will not enter new programming mode", true);
					}
				}

				if (!_success)
				{
					Log("Failed to upload SPH", true);
				}
			}
			else
			{
				Log("-> Bypassing upload", true);
			}

			System.Windows.Forms.Application.DoEvents();
			if (_success)
			{
				_success = AppEnvironment.TryGetArchiveEntry("", "*SP3", out _bufferOut);

				if (_success)
				{
					CharIndex = System.Text.Encoding.ASCII.GetString(_bufferOut, 0, 200).IndexOf(">");
					var version = System.Text.Encoding.ASCII.GetString(_bufferOut, 0, CharIndex);
					Log("----> SPH File Parameters" + version, false);
					if (version.Contains("APP_DSPIC") && version.Contains("ENDMODFIRM"))
					{
						_cpuTypeSelected = MountController.FirmwareKind.APP_EFR32;
						_success = _f_enLoadSPHFile(ref _bufferOut, CharIndex);
					}
					else
						_success = false;
				}

				if (_success)
				{
					Log("About to send", true);

					_EFM.ConsumeFlagB();
					_success = _fUploadFirmWareFile();

					_EFM.ResetFrameState(true);

					if (_success)
					{
						Log("Preparing", true);

						_success = _fUpload_StartProgramming();
						System.Windows.Forms.Application.DoEvents();
						System.Threading.Thread.Sleep(5000);
						System.Windows.Forms.Application.DoEvents();

						_success = _f_isStartProgramming();

						if (!_success)
						{
							Log(" After Sync Fail", false);
						}
						else
						{
							_f_svdStartProgramming(1);
							_EFM.SendCommand("R");
							_success = _f_isStartProgramming();

							if (!_success)
							{
								Log(" After Restart Sync Fail", false);
							}
						}
					}
				}
				else
				{
					Log("About to CLEAN for FORMENDU - bypassing", true);
				}
			}


		}
		catch (Exception ex)
		{
			Log(ex.ToString(), false);
			Log(" Send Data to Charger Error: " + ex.Message, true);
			_success = false;
		}
		finally
		{
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
			if (_success)
			{
				Log("ACTION TIME: " + (DateTime.Now - ExecutionStartTime).TotalSeconds.ToString("N0") + " seconds", false);
			}
		}

		return _success;

	}

	/// <summary>
	/// Check if the application data file exists in the CPFWUploader directory (User Roaming)
	/// </summary>
	/// <returns></returns>
	private bool _f_IsAppDataIsValid()
	{
		_sgenDir = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "CPFWUploader", "appdata.txt");
		return System.IO.File.Exists(_sgenDir);
	}


	/// <summary>
	/// Start Form - Main Method
	/// </summary>
	private void _gevtOnFormShownMain(object sender, System.EventArgs e)
	{
		this.Text = this.Text + " - " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
		Log("Firmware Uploader v2.11.2412", false);
		Log("Starting execution", true);

		AppEnvironment.AddLogListener(new System.EventHandler(_f_evtMessageReceived));
		LogTransformSimple(AppEnvironment.GetWindowsVersionReport());
		LogTransformSimple(AppEnvironment.GetRegionReport());

		bool result;

		bool _bEndMode = AppEnvironment.IsNoAppFirmware();
		_isEnduranceMode = SystemInfo.f_isEnduranceMode();
		LogTransformSimple("Target firware want is Endurance: " + _isEnduranceMode.ToString());
		MessageDialog frmMessageSimple = null;

		bool _wait = false;
		while (!_wait && !_bEndMode )
		{
			_wait = !AppEnvironment.IsUpdateSyncRunning();
			if (frmMessageSimple == null  && !_wait)
			{
				frmMessageSimple = new MessageDialog();
				frmMessageSimple.ControlBox = false;
				frmMessageSimple.Text = "Please Wait";
				frmMessageSimple.SetMessage("Software update required" + Environment.NewLine + "This software update is mandatory, please wait until the uploading process terminates." + Environment.NewLine + "You will be prompted when this update is complete and you are ready to upload firmware again.");
				frmMessageSimple.Show();

			}
			System.Threading.Thread.Sleep(1000);
			System.Windows.Forms.Application.DoEvents();
		}
		if (frmMessageSimple != null)
		{
			frmMessageSimple.Close();
			frmMessageSimple = null;
		}


		if (!_f_IsAppDataIsValid())
		{
			Log("Invalid AppData." + Environment.NewLine + "Please try again." + Environment.NewLine + Environment.NewLine + "For assistance please contact technical support for chargers.", true);
			System.Windows.Forms.MessageBox.Show(this, "Firmware Uploader has failed." + Environment.NewLine + "Please try again." + Environment.NewLine + Environment.NewLine + "For assistance please contact technical support for chargers.", "CHARGER Firmware Uploader");
			Close();
			return;
		}

		if (!_bEndMode && _isEnduranceMode && !_f_IsLocalMachine())
		{
			Log("This program is not executed in the target device." + Environment.NewLine + Environment.NewLine + "Program will close now.", true);
			System.Windows.Forms.MessageBox.Show(this, "This program is not executed in the target device." + Environment.NewLine + Environment.NewLine + "Program will close now.", "CHARGER Firmware Uploader");
			Close();
			return;
		}

		if (System.Diagnostics.Debugger.IsAttached)
		{
			Log("This application is running in Debug mode", false);
		}

		result = _f_isSyncProgMode();
		AppEnvironment.SetRecheckNeeded(true);
		string _messageEnduranceModeFilePath = string.Empty;
		if (result)
		{
			Log("Searching for firmware", false);
			result = AppEnvironment.TryLoadLocalPayload(_sgenDir);
			_messageEnduranceModeFilePath = AppEnvironment.ReadAndClearMessage();
			if (!string.IsNullOrEmpty(_messageEnduranceModeFilePath))
			{
				Log(_messageEnduranceModeFilePath, false);
			}
		}

		// Access for configuration
		byte[] _bufferSPH = null;
		// Read and Check if the incoming file is hex file
		ushort BottomBound = 0xFFFF;
		ushort TopBound = 0xFFFF;

		if (result)
		{
			Log("Loading Firmware File", false);
			result = AppEnvironment.TryGetArchiveEntry(string.Empty, "*SP1", out _bufferSPH);
			_messageEnduranceModeFilePath = AppEnvironment.ReadAndClearMessage();
			if (!string.IsNullOrEmpty(_messageEnduranceModeFilePath))
			{
				Log(AppEnvironment.ReadAndClearMessage(), false);
			}
		}

		if (result)
		{
			var sphToString = System.Text.Encoding.ASCII.GetString(_bufferSPH);
			// Deserialize the  xml ready file
			DataSet myDS = null;
			try
			{
				Log("Processing and deserializing the XML File", false);
				myDS = new DataSet("FILE_PROCESSING");
				myDS.Clear();

				using (StringReader theReader = new StringReader(sphToString))
				using (XmlReader theXmlReader = XmlReader.Create(theReader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
				{
					myDS.ReadXml(theXmlReader);
				}
				sphToString = null;


				DataRow myDataRow = myDS.Tables["FILE_TEXT_TO_UPLOAD"].Rows[0];
				result = myDataRow != null;
				if (result)
				{
					Log("Converting Status and Control", false);
					BottomBound = System.Convert.ToUInt16((string)myDataRow["ADDRESS_BOTTOM_BOUND"], 16);
					TopBound = System.Convert.ToUInt16((string)myDataRow["ADDRESS_TOP_BOUND"], 16);

				}
			}
			catch (Exception ex)
			{
				Log("Error: " + ex.ToString(), false);
				result = false;
			}
			if (!result)
			{
				Log("*** Not a capo validated text format ***", true);
			}
		}

		if (result)
		{
			result = _f_isReadChargerIdentification();
		}


		if (result)
		{
			result = _EFM.MatchesFrame(true, BottomBound) && _EFM.MatchesFrame(false, TopBound);

			if (!result)
			{
				Log("Send Boundaries Failed", true);
			}
		}

		if (result)
		{
			Log("Sending Firmware - Successful!", true);
		}
		else
		{
			Log("Sending Firmware - Failed!", true);
		}

		AppEnvironment.AddResultLine("Default.bl9", result);

		if (_EFM != null)
		{
			_EFM.Dispose();
			_EFM = null;
		}

		System.Threading.Thread.Sleep(1000);
		if (!result)
		{
			string _message = "Firmware Uploader has failed.";
			if (!_isEnduranceMode)
				_message += (Environment.NewLine + "Please try again." + Environment.NewLine + Environment.NewLine + "For assistance please contact technical support for chargers.");
			else
				_message += (Environment.NewLine + "Please attempt a retry until successful, if your device does not reply please try once on each USB port available on this computer." + Environment.NewLine + "If the problem persists please call I.T. department and provide the .log file so is exported and sent to technical support for chargers.");
			System.Windows.Forms.MessageBox.Show(this, _message, "Problem when Uploading");

		}
		else 
		if (_isEnduranceMode)
		{

			string _enduranceLauncherPath = @"C:\Program Files (x86)\Endurance Util\Launch_Endurance_Util.bat";
			try
			{
				if (System.IO.File.Exists(_enduranceLauncherPath))
				{
					System.Diagnostics.Process.Start(_enduranceLauncherPath);
				}
				else
				{
					Log("The path was not found:" + _enduranceLauncherPath, false);
				}
			}
			catch (Exception ex3)
			{
				Log("Error accessing the Endurance path: " + _enduranceLauncherPath + "\r\n" + ex3.ToString(), false);
			}
		}

		if (!_isEnduranceMode && !_bEndMode)
		{
			try
			{
				Log("Opening System Tool Manager", true);
				System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("rundll32.exe", "DirectAccessCfg.dll,DirectAccessCfg")
				{
					CreateNoWindow = true,
					UseShellExecute = false
				});
			}
			catch (Exception ex3)
			{
				Log("Error accessing the ST Manager" + ex3.ToString(), false);
			}
		}

		Close();
	}


	/// <summary>
	/// -- Waits the given number of seconds while processing UI events
	/// </summary>
	private void _f_svdStartProgramming(int _Delay)
	{
		int _SendingTime = _Delay * 10;
		for (int index = 0, loopTo = _SendingTime - 1; index <= loopTo; index++)
		{
			System.Windows.Forms.Application.DoEvents();
			System.Threading.Thread.Sleep(100);
		}
	}
	/// <summary>
	/// -- Function Starting programming mode later used in upload
	/// </summary>
	private bool _fUpload_StartProgramming()
	{
		System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

		int _Delay = 300;
		do
		{
			System.Windows.Forms.Application.DoEvents();
			System.Threading.Thread.Sleep(100);
			_Delay -= 1;
		}
		while (!(_EFM.ConsumeFlagB() || _Delay <= 0));
		return _Delay > 0;
	}

	private void _f_evtOnTimerTick(object sender, System.EventArgs e)
	{
		if (_EFM != null && _EFM.IsPortOpen())
		{
			string ResultInString;
			_EFM.ProcessQueuedResponses(true, out ResultInString);
		}
	}
	/// <summary>
	///  Checks whether this machine is listed as an authorized source
	/// </summary>
	private bool _f_IsLocalMachine()
	{
		bool result = false;

		LogTransformSimple("Checking AuthorizedSource");
		string _fulluploaderDir = System.IO.Path.Combine(AppEnvironment.GetTempFolder(), SystemInfo.f_enAuthorizationFileName());

		if (System.IO.File.Exists(_fulluploaderDir))
		{
			result = (System.IO.File.ReadAllLines(_fulluploaderDir)[2].ToUpper().Contains("AUTHORIZED"));
		}
		else
		{
			LogTransformSimple("Need to stablish Permissions, ERROR:" + _fulluploaderDir);
		}
		LogTransformSimple("Result=" + (result ? "AUTHORIZED" : "UNAUTHORIZED"));
		return result;
	}



	/// <summary>
	/// Ensure log is written before leaving
	/// </summary>
	private void LogTransformSimpleFormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
	{
		Log("Exit on TransformNow " + e.CloseReason.ToString() + " - End of run", true);
		if (_isEnduranceMode && !SystemInfo.f_isBLDebugModFile(_logFilePath, string.Empty))
		{
			Log("Created:" + _logFilePath + " with content to make the device read-only at start", true);
		}
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		this.components = new System.ComponentModel.Container();
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FirmwareUpdateForm));
		this.TextBox1 = new System.Windows.Forms.TextBox();
		this.Timer1 = new System.Windows.Forms.Timer(this.components);
		this.SuspendLayout();
		// 
		// TextBox1
		// 
		this.TextBox1.BackColor = System.Drawing.Color.Ivory;
		this.TextBox1.Location = new System.Drawing.Point(12, 12);
		this.TextBox1.Multiline = true;
		this.TextBox1.Name = "TextBox1";
		this.TextBox1.ReadOnly = true;
		this.TextBox1.Size = new System.Drawing.Size(395, 183);
		this.TextBox1.TabIndex = 0;
		// 
		// Timer1
		// 
		this.Timer1.Tick += new System.EventHandler(this._f_evtOnTimerTick);
		// 
		// FirmwareUpdateForm
		// 
		this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
		this.ClientSize = new System.Drawing.Size(419, 207);
		this.ControlBox = false;
		this.Controls.Add(this.TextBox1);
		this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
		this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
		this.Name = "FormMain";
		this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
		this.Text = "CHARGER Firmware Uploader";
		this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.LogTransformSimpleFormClosing);
		this.Shown += new System.EventHandler(this._gevtOnFormShownMain);
		this.ResumeLayout(false);
		this.PerformLayout();
	}
}
