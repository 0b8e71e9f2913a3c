/*
 * Holds the state of a connected analyzer and its optional expansion module: model types, serial
 * text, input attenuation, link mode, calibration flags and many sweep settings. The constructor
 * wires debug hooks and builds the shared model-label table. It then creates the queues that the
 * TraceProcessor worker shares with this instance and starts a background reader thread before it
 * tries to create the serial port. Most members read or test these fields; the setters for
 * attenuation and control code send a text command through SendCommand instead of assigning the
 * field. The model helpers turn LicenseManager.ModelType values into display text through the
 * static labelTable and a chain of string lookups.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO.Compression;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using Microsoft.Win32.SafeHandles;


internal sealed partial class MountController : IDisposable
{
				/// <summary>
				/// Construction order matters. commandQueue, eventLog and resultQueue must exist
				/// before the TraceProcessor is built from them, and isRunning must be true before
				/// the reader thread starts. The serial port is created last, so RunReaderLoop is
				/// already running while serialPort is still null, and it stays null if creation
				/// throws.
				/// </summary>
				public MountController(bool debug, bool logging, bool processing)
				{
					isDebug = debug;
					allowLogging = logging;
					// labelTable is static, so every new controller rebuilds the shared table;
					// GetModelName and ParseModel can only be used after at least one instance has
					// run this.
					InitializeModelNames();
					// Only in debug mode are the LicenseManager logger, threshold and validate
					// hooks pointed at this instance's methods; otherwise nothing is registered
					// here.
					if (debug)
					{
						LicenseManager.SetInfoLogger(SendRaw);
						LicenseManager.SetWarningLogger(SendCommand);
						LicenseManager.SetErrorLogger(message =>
						{
							Log(message, true);
						});
						LicenseManager.SetDebugLogger(LogNothing);
						LicenseManager.SetThresholdCheck(IsFirmwareAtLeast);
						LicenseManager.SetValidateHandler(ProcessQueuedResponses);
					}
					SetSuspended(true);
					SetInputPath(TraceData.AmplitudeUnit.CHANGE_NONE);
					baseTime = new DateTime(2000, 1, 1);
					primaryTrace = new TraceSet(1024);
					// activeModel is assigned directly before SetMainModel runs, so anything
					// SetMainModel reads already sees the tab model as the active one.
					activeModel = LicenseManager.ModelType.MODEL_RFETABPRO;
					SetMainModel(LicenseManager.ModelType.MODEL_RFETABPRO);
					leftChannel = new SignalRecording(0);
					rightChannel = new SignalRecording(0);
					resultQueue = new TraceSet(0);
					eventLog = new EventLog();
					channelIndex = 0;
					commandQueue = new ConcurrentQueue<object>();
					// The worker is handed the same commandQueue, eventLog and resultQueue objects
					// this instance keeps, so items queued or logged here are seen by the worker
					// and the reverse.
					commandPort = new TraceProcessor(commandQueue, eventLog, resultQueue);
					// Set before Start so the reader loop sees a running flag on its first pass;
					// the thread is marked background, so it does not keep the process alive when
					// the UI exits.
					isRunning = true;
					ThreadStart connectionThreadMethod = RunReaderLoop;
					readerThread = new Thread(connectionThreadMethod);
					readerThread.IsBackground = true;
					readerThread.Start();
					// The enabled state is applied before StartWorker, so the worker begins in the
					// mode chosen by the processing argument.
					commandPort.SetEnabled(processing);
					commandPort.StartWorker();
					Log(ObfuscatedStringCache.GetString(667341043), false);
					// A disabled worker gets a second log entry with the flag argument set to
					// true, after the start message that is logged with false.
					if (!processing)
					{
						Log(ObfuscatedStringCache.GetString(667341082), true);
					}
					AllocateBlocks(true);
					// A failure here is caught and logged together with the exception text, and
					// the constructor still returns normally.
					try
					{
						serialPort = new System.IO.Ports.SerialPort();
					}
					catch (Exception ex)
					{
						Log(ObfuscatedStringCache.GetString(667341132) + ex.ToString(), true);
					}
				}

    /// <summary>
    /// Created by the field initializer, which runs before the constructor body; readonly, so the
    /// reference never changes afterwards.
    /// </summary>
    private readonly SignalBuffer probe = new SignalBuffer();

				private bool isBusy;

				private string pendingMessage;

				private string deviceSerial;

				private bool hasModel;

				private bool hasSession;

				private bool isOpen;

				private bool isStarted;

				private byte[] frameBytes;

				private AmplitudeCorrection amplitudeCorrection = new AmplitudeCorrection();

				private double[] readings;

				/// <summary>
				/// Starts at 111; IsHarmonic28 and IsHarmonic13 test deviceAddress + 1, so they
				/// match stored values 27 and 12.
				/// </summary>
				private ushort deviceAddress = 111;

				/// <summary>
				/// Volatile fields like this one are shared across threads; volatile makes each
				/// write visible without a lock but does not make a read followed by a write
				/// atomic.
				/// </summary>
				private volatile bool continuousSweep;

				private volatile bool pollActive;

				private TraceData.AmplitudeUnit inputPath;

				private bool allowLogging;

				private ControlCode controlCode;

				private uint errorCount;

				/// <summary>
				/// Two rows of four offsets. The row is picked by rangeIndex (below 2 gives row 0)
				/// and the column by the byte value of an InputAttenuation, as read in
				/// GetInputOffset.
				/// </summary>
				private float[, ] levelTable = new float[,] { { 0, 30, -19, 60 }, { 0, 24, -19, 60 } };

				private TraceData.InputAttenuation connectionMode;

				private double lowerBound = 25;

				private double upperBound = 25;

				private double noiseLevel = -120;

				/// <summary>
				/// Both indexes start at -1 until something assigns them; SetEndIndex stores any
				/// int without a range check.
				/// </summary>
				private int startIndex = -1;

				private int endIndex = -1;

				/// <summary>
				/// Default of 16384; SetSampleLimit accepts any int, including zero or negative
				/// values.
				/// </summary>
				private int sampleLimit = 16384;

				private TraceData.TraceType holdMode;

				/// <summary>
				/// Null until the first constructor runs InitializeModelNames; after that it always
				/// holds 256 entries.
				/// </summary>
				private static string[] labelTable = null;

				private static CachedFlag defaultRangeA = CachedFlag.NA_MAX;

				private static CachedFlag defaultRangeB = CachedFlag.NA_MAX;

				/// <summary>
				/// A static initializer, so it captures the id of whichever thread first triggers
				/// type initialization, not of each instance's creator.
				/// </summary>
				private static int ownerThreadId = Thread.CurrentThread.ManagedThreadId;

				/// <summary>
				/// Holds the main serial text that GetFormattedMainSerial and GetSerialSuffix read;
				/// GetFormattedMainSerial clears it when the device is not connected.
				/// </summary>
				private string modelName = string.Empty;

				/// <summary>
				/// Alternate serial text, set through SetAltSerial and cleared by
				/// GetFormattedAltSerial when not connected.
				/// </summary>
				private string altSerialCache = string.Empty;

				private volatile TraceData.AnalyzerMode operatingMode;

				private bool hasCalibration;

				private bool hasCalibrationAlt;

				/// <summary>
				/// Starts true; IsCalibrationValid needs both this and hasCalibration.
				/// </summary>
				private bool isValidSerial = true;

				private ushort[] codeBuffer = new ushort[4];

				private bool hasSweepSupport = true;

				/// <summary>
				/// deviceModel and deviceSubModel drive the main and expansion text and the W5G and
				/// WSUB3G tests, while activeModel drives most feature checks; the two can differ.
				/// </summary>
				private LicenseManager.ModelType deviceModel = LicenseManager.ModelType.MODEL_NONE;

				private LicenseManager.ModelType deviceSubModel = LicenseManager.ModelType.MODEL_NONE;

				private volatile LicenseManager.ModelType activeModel = LicenseManager.ModelType.MODEL_NONE;

				private float[] calibrationTable;

				private float[] calibrationTableAlt;

				private bool calibrationLoaded;

				private MountController parentDevice;

				private bool isPaired;

				private bool hasFrame;

				private ushort frameCounter;

				private ushort frameIndex;

				private bool flagA;

				private bool flagB;

				/// <summary>
				/// Chooses the levelTable row: values 0 and 1 use row 0, anything from 2 upward
				/// uses row 1.
				/// </summary>
				private byte rangeIndex;

				private bool isEnabled;

				private uint counter;

				private string firmwareVersion;

				private DateTime baseTime;

				private string deviceName;

				private string serialNumberText;

				private string altSerialNumber;

				private double gainFactor = 0.112;

				private double frequencyOffset = 100;

				private double centerFrequency = 15;

				private double adjustedFrequency = 15;

				private double thresholdHigh = 3300;

				private double lastReading;

				private double floorDbm = -120;

				private double ceilingDbm = 35;

				private double baseDbm = -120;


				private bool isAutoRange;

				private bool isSweeping;

				private bool isCalibrated;

				private bool isEnabledFlag = true;

				private double referenceLevel;

				private readonly double[] frequencyTable = new double[] { 3000, 5000, 10000, 30000, 50000, 100000, 300000, 500000, 1000000, 2500000 };

				private ushort pointCount;

				private float floorLevel;

				private float attenuation;

				private double noiseOffset;

				private bool isFixedSpan = true;

				private string modelLabel;

				private TraceSet primaryTrace;

				private TraceSet resultQueue;

				private PageStore limits;

				private SignalRecording leftChannel;

				private SignalRecording rightChannel;

				private ushort channelIndex;

				private bool isCalibrated2;

				private double startFrequency;

				private double amplitudeOffset;

				private double maxThreshold;

				private double lowLimit;

				private double highLimit;

				private double offsetLevel;

				private CalibrationStore calibrationData = new CalibrationStore();

				private ushort pointCount2 = 1;

				private ushort dataLength;

				private bool hasExtendedData;

				private byte deviceType;

				private bool hasFrame2;

				private bool hasMarker;

				private byte errorCode;

				private bool isLinked;

				private byte linkByte;

				private double lowDbm = -100;

				private double ratio = 0.25;

				private double highDbm = -100;

				private double spanDbm = 15;

				private int retryCount;

				private TimeSpan warmupTime = TimeSpan.Zero;

				private double batteryLevel;

				private bool isCaptureActive = true;

				private int averageCount = 10;

				private TraceProcessor commandPort;

				private volatile bool autoStopFired;

				private bool hasPendingFrame;

				private bool isDebug = true;

				public MemoryImage[] measurementBlocksA;

				public MemoryImage[] leftBlocks;

				public MemoryImage[] measurementBlocksC;

				private CalibrationTable calibration = new CalibrationTable();

				private bool isBlocksReady;

				private bool isSmoothing;

				private bool isInverted;

				private DeviceState state;

				private bool isDisposed;

				private bool isProbeAttached;

				private bool isCalibrating;

				private volatile ushort activeChannel;

				private EventLog eventLog;

				private double[][] channelTable;

				private ushort lowCode, highCode;


				private volatile bool configChanged, isDisconnecting, isRefreshing, isResetting;

				private volatile ushort deviceCode;


				private ushort deviceCodeAlt;

				private bool autoConnect;

				private string[] allowedDevices = null, availablePorts = null;

				private bool diagnosticsEnabled = true;

				/// <summary>
				/// 0x64 gives 100 slots, all null until assigned.
				/// </summary>
				private TextEventArgs[] markerEntries = new TextEventArgs[0x64];

				private EventHandler ConnectedHandler, DisconnectedHandler;

				private int bufferedPacketCount;

				private EventHandler DataReceivedHandler, ErrorHandler, StatusChangedHandler, ModeChangedHandler, LevelChangedHandler, SweepStartedHandler, SweepCompletedHandler, ThresholdChangedHandler, CalibrationHandler, ResetHandler;

				private TraceSet currentQueue;

				private SignalProfile activeDevice;

				private EventHandler ProbeAttachedHandler, ProbeDetachedHandler, ScanStartedHandler, ScanStoppedHandler, MarkerHandler, TriggerHandler, SampleHandler, FrameHandler, PairingHandler, LinkHandler, PowerHandler, ErrorRaisedHandler, WarningHandler;

				private bool isSuspended = true;

				private bool isLogging;

				private string logLabel;

				private string labelText = string.Empty;

				private volatile bool extendedPayload;

				private ushort shortLimit = 100;

				private ushort longLimit = 1000;

				private ushort shortTimeout = 100;

				private ushort longTimeout = 1000;

				private volatile bool isOpened;

				private double referenceDbm = 25;

				private uint timestampA;

				private uint timestampB;

				private uint timestampC;

				private uint timestampD;

				private TraceData.MotionMode sensorInfo;


				private double powerReading;

				private TraceData.DirectionMode sweepConfig;

				private double startFrequency2;

				private double stopFrequency;

				/// <summary>
				/// Rows of three ints, ordered by ascending first column from the first row to the
				/// last.
				/// </summary>
				private readonly int[, ] levelCalibrationTable = new int[,] { { 11000, 5, -32 }, { 12000, 5, -34 }, { 13000, 5, -37 }, { 14000, 10, -38 }, { 15000, 10, -41 }, { 16000, 10, -42 }, { 17000, 10, -43 }, { 19000, 10, -44 }, { 21000, 10, -47 }, { 23000, 10, -48 }, { 29500, 5, -53 }, { 42500, 5, -55 }, { 69500, 5, -58 }, { 102000, 10, -59 }, { 125000, 10, -59 }, { 197000, 10, -59 }, { 308000, 10, -59 }, { 385500, 10, -59 }, { 805000, 10, -59 }, { 846000, 10, -59 }, { 995000, 10, -59 }, { 1200000, 10, -59 }, { 1208000, 10, -59 }, { 1517500, 10, -59 }, { 1693500, 10, -59 }, { 1875000, 10, -59 }, { 2007000, 8, -59 }, { 2119700, 7, -59 }, { 2306500, 6, -59 }, { 2400000, 4, -59 }, { 2419000, 4, -59 }, { 2443000, 6, -59 }, { 2455000, 8, -59 }, { 2473000, 10, -59 }, { 2483500, 8, -59 }, { 2484600, 9, -59 }, { 2487000, 10, -59 }, { 2500000, 9, -59 }, { 2535000, 10, -59 }, { 2550000, 10, -59 }, { 2585000, 7, -59 }, { 2679000, 8, -59 }, { 2718000, 9, -59 }, { 2720000, 9, -59 }, { 2780000, 9, -59 }, { 2782000, 7, -59 }, { 2880000, 8, -59 }, { 2890500, 9, -59 }, { 2942000, 9, -59 }, { 3050000, 10, -59 }, { 3108000, 9, -59 }, { 3211000, 9, -59 }, { 3223000, 10, -58 }, { 3279000, 10, -57 }, { 3375000, 10, -58 }, { 3496500, 10, -56 }, { 3595700, 10, -58 }, { 3609000, 10, -57 }, { 3676000, 10, -56 }, { 3930200, 10, -57 }, { 4013000, 10, -58 }, { 4019000, 10, -58 }, { 4066500, 10, -57 }, { 4081000, 10, -57 }, { 4085000, 10, -57 }, { 4134000, 10, -57 }, { 4285000, 10, -57 }, { 4410000, 10, -56 }, { 4455000, 10, -56 }, { 4800000, 10, -54 }, { 4880000, 10, -52 }, { 4961200, 10, -52 }, { 5285000, 10, -50 }, { 5401200, 10, -49 }, { 5506200, 10, -48 }, { 5700000, 10, -46 }, { 5850000, 10, -44 }, { 5925000, 10, -43 }, { 5985000, 10, -42 }, { 6021000, 10, -42 }, { 8000001, 10, -42 } };

				private readonly int[, ] levelCalibrationAlt = new int[,] { { 11000, 10, -32 }, { 12000, 10, -34 } };


				private bool isAdjusted = true;

				private short offsetDb = -30;

				private double floorDb = -60;

				private volatile int attenuation2 = -60;

				private int decimation = 10;


				private CalibrationMode powerLevel = CalibrationMode.MapStageFinetune;

				private short shortOffset = -30;

				private double limitDbm = -140;

				private ushort maxCode = 50000;

				private bool isDetected = true;

				private string gpsTime = string.Empty;

				private string gpsLongitude = string.Empty;

				private string gpsLatitude = string.Empty;

				private volatile string gpsSatellites = string.Empty;

				private ushort pollInterval = 5;

				/// <summary>
				/// These three strings start with the same looked-up text that
				/// GetInputAttenuationText returns for an unlisted input.
				/// </summary>
				private volatile string gpsPosition = ObfuscatedStringCache.GetString(667391009);

				private volatile string gpsFlags = ObfuscatedStringCache.GetString(667391009);

				private volatile string gpsConditionAlert = ObfuscatedStringCache.GetString(667391009);

				private volatile float measuredSpeed = -1;

				private volatile ScanState scanState;

				private volatile float calculatedSpeed;

				private bool isEnabled2;

				private System.Collections.Generic.List<ushort> allowedCodes = new System.Collections.Generic.List<ushort>();

				private ushort frameCount;

				private bool isDirty;

				private byte errorByte;

				private byte controlFlags;

				private bool isArmed;

				private volatile bool isQueued;

				/// <summary>
				/// The same queue instance is passed to the TraceProcessor in the constructor, so
				/// it is shared between this class and that worker; ConcurrentQueue allows that
				/// without locks.
				/// </summary>
				private ConcurrentQueue<object> commandQueue;

				private volatile bool isListening;

				private volatile bool isStreaming;

				private readonly ushort[] lookupCodes = new ushort[] { 5134, 2946, 1542, 1012, 513, 432, 50000, 339, 365, 309 };

				private volatile bool isDeviceReady;

				private volatile bool isConnected;

				private LinkStatus currentMode = LinkStatus.ConnectionMode_RF;

				/// <summary>
				/// Started once in the constructor as a background thread running RunReaderLoop.
				/// </summary>
				private Thread readerThread;

				/// <summary>
				/// Set true just before readerThread starts; volatile so a change made on another
				/// thread is visible to the loop.
				/// </summary>
				private volatile bool isRunning;

				private static volatile bool instanceCount;

				private System.IO.Ports.SerialPort serialPort;

				private volatile bool isPortOpen, isPortClosed;

				/// <summary>
				/// An unnamed Mutex created without initial ownership, so it only coordinates
				/// threads inside this process.
				/// </summary>
				private Mutex deviceMutex = new Mutex();

				private string lastFileName = string.Empty;

				/// <summary>
				/// SetLastError is on, so after a failed call Marshal.GetLastWin32Error reports the
				/// Win32 error; the SafeFileHandle closes the native handle when disposed.
				/// </summary>
				[DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
				private static extern SafeFileHandle CreateFile(string p0, uint p1, uint p2, IntPtr p3, uint p4, uint p5, IntPtr p6);

				/// <summary>
				/// Both latch calls take the same SafeFileHandle type that CreateFile returns and
				/// report an int status from the native runtime DLL.
				/// </summary>
				[DllImport("CP210xRuntime.dll", EntryPoint = "CP210xRT_WriteLatch")]
				private static extern int WriteLatch(SafeFileHandle p0, ushort p1, ushort p2);

				[DllImport("CP210xRuntime.dll", EntryPoint = "CP210xRT_ReadLatch")]
				private static extern int ReadLatch(SafeFileHandle p0, ushort[] p1);

				public string GetAboutText()
				{
								return ObfuscatedStringCache.GetString(667341169);
				}




				/// <summary>
				/// Returns the same looked-up text as GetAboutText.
				/// </summary>
				public string GetAboutTextAlt()
				{
								return ObfuscatedStringCache.GetString(667341169);
				}




				public bool IsBusy()
				{
								return isBusy;
				}




				public void SetBusy(bool busy)
				{
								isBusy = busy;
				}




				/// <summary>
				/// Read-and-clear: the first call returns the stored message and every later call
				/// returns an empty string until the field is assigned again. There is no lock, so
				/// two threads calling at once can both get the same message.
				/// </summary>
				public string TakePendingMessage()
				{
								var message = pendingMessage;
								pendingMessage = string.Empty;
								return message;
				}




				public string GetDeviceSerial()
				{
								return deviceSerial;
				}




				/// <summary>
				/// True only when both the model and the session flags are set.
				/// </summary>
				public bool IsModelReady()
				{
								return hasModel && hasSession;
				}




				public bool IsOpenAndStarted()
				{
								return isOpen && isStarted;
				}




				public bool IsOpen()
				{
								return isOpen;
				}




				public byte[] GetFrameBytes()
				{
								return frameBytes;
				}


				public ushort GetDeviceAddress()
				{
								return deviceAddress;
				}




				public void SetDeviceAddress(ushort address)
				{
								deviceAddress = address;
				}


				public TraceData.AmplitudeUnit GetInputPath()
				{
								return inputPath;
				}




				public void SetInputPath(TraceData.AmplitudeUnit path)
				{
								inputPath = path;
				}




				/// <summary>
				/// True for a WSUB1G_PLUS main model, an attached probe, any W5G main model, or a
				/// 6G_PLUS expansion with no main model.
				/// </summary>
				public bool IsExtendedModel()
				{
								return deviceModel == LicenseManager.ModelType.MODEL_WSUB1G_PLUS || IsProbeAttached() || IsW5GModel() || IsSubModelOnly6GPlus();
				}




				public bool IsW5GModel()
				{
								return deviceModel == LicenseManager.ModelType.MODEL_W5G3G || deviceModel == LicenseManager.ModelType.MODEL_W5G4G || deviceModel == LicenseManager.ModelType.MODEL_W5G5G;
				}




				/// <summary>
				/// A plain WSUB3G only: false as soon as an expansion model is reported or a probe
				/// is attached.
				/// </summary>
				public bool IsWSub3GOnly()
				{
								return deviceModel == LicenseManager.ModelType.MODEL_WSUB3G && deviceSubModel == LicenseManager.ModelType.MODEL_NONE && !isProbeAttached;
				}




				public bool IsSubModelOnly6GPlus()
				{
								return deviceModel == LicenseManager.ModelType.MODEL_NONE && deviceSubModel == LicenseManager.ModelType.MODEL_6G_PLUS;
				}




				public bool IsWSub3GOrW5G()
				{
								return IsWSub3GOnly() || IsW5GModel();
				}

				/// <summary>
				/// Adds the harmonic-range test to a stored deviceAddress of 27.
				/// </summary>
				public bool IsHarmonic28()
				{
								return IsHarmonicRange() && deviceAddress + 1 == 28;
				}

				/// <summary>
				/// Same check as IsHarmonic28, for a stored deviceAddress of 12.
				/// </summary>
				public bool IsHarmonic13()
				{
								return IsHarmonicRange() && deviceAddress + 1 == 13;
				}




				/// <summary>
				/// Excludes the high tab band first. For the tab model this leaves startFrequency
				/// from 5160 up to but not including 5955: 5500 gives true, while 6000 gives false
				/// because IsHighBandTab takes over.
				/// </summary>
				public bool IsHarmonicRange()
				{
								return !IsHighBandTab() && (activeModel == LicenseManager.ModelType.MODEL_6G || activeModel == LicenseManager.ModelType.MODEL_6G_PLUS || activeModel == LicenseManager.ModelType.MODEL_RFETABPRO) && startFrequency >= 5160;
				}




				/// <summary>
				/// Only the tab model has this band, starting at a startFrequency of 5955.
				/// </summary>
				public bool IsHighBandTab()
				{
								return activeModel == LicenseManager.ModelType.MODEL_RFETABPRO && startFrequency >= 5955;
				}




				public bool IsProbeAttached()
				{
								return isProbeAttached;
				}




				public bool IsSubModelPlusHigh()
				{
								return deviceSubModel == LicenseManager.ModelType.MODEL_4G_PLUS || deviceSubModel == LicenseManager.ModelType.MODEL_6G_PLUS;
				}




				public bool IsSubModelPlus()
				{
								return deviceSubModel == LicenseManager.ModelType.MODEL_2400_PLUS || IsSubModelPlusHigh();
				}




				public bool IsActivePlusHigh()
				{
								return activeModel == LicenseManager.ModelType.MODEL_4G_PLUS || activeModel == LicenseManager.ModelType.MODEL_6G_PLUS;
				}




				public bool IsTabPro()
				{
								return activeModel == LicenseManager.ModelType.MODEL_RFETABPRO;
				}




				/// <summary>
				/// Needs IsConnectedCheck(false), a reported expansion model and isEnabled all at
				/// once.
				/// </summary>
				public bool IsSubModelEnabled()
				{
								return IsConnectedCheck(false) && deviceSubModel != LicenseManager.ModelType.MODEL_NONE && isEnabled;
				}




				public bool IsAudio49KhzMode()
				{
								return GetMode() == LinkStatus.ConnectionMode_Audio_49Khz;
				}




				public bool IsAudio6MhzMode()
				{
								return GetMode() == LinkStatus.ConnectionMode_Audio_6Mhz;
				}




				public bool IsNotRfMode()
				{
								return GetMode() != LinkStatus.ConnectionMode_RF;
				}




				/// <summary>
				/// Unlike SupportsAttenuation, this leaves out 2400_PLUS and returns false in Wi-Fi
				/// analyzer mode whatever the model is.
				/// </summary>
				public bool SupportsInputStage()
				{
								return (activeModel == LicenseManager.ModelType.MODEL_WSUB1G_PLUS || IsActivePlusHigh() || IsProbeAttached() || IsWSub3GOnly() || IsW5GModel() || IsTabPro()) && operatingMode != TraceData.AnalyzerMode.MODE_WIFI_ANALYZER;
				}




				/// <summary>
				/// Accepts 2400_PLUS, which SupportsInputStage does not, and has no operating-mode
				/// condition.
				/// </summary>
				public bool SupportsAttenuation()
				{
								return activeModel == LicenseManager.ModelType.MODEL_WSUB1G_PLUS || activeModel == LicenseManager.ModelType.MODEL_2400_PLUS || IsProbeAttached() || IsWSub3GOnly() || IsActivePlusHigh() || IsTabPro();
				}




				/// <summary>
				/// Performs exactly the same test as IsActivePlusHigh.
				/// </summary>
				public bool IsActivePlusHighAlt()
				{
								return activeModel == LicenseManager.ModelType.MODEL_4G_PLUS || activeModel == LicenseManager.ModelType.MODEL_6G_PLUS;
				}




				public bool SupportsFirmwareFeature()
				{
								// Only the 2400_PLUS model qualifies, and only when
								// IsFirmwareAtLeast reports 3.15 or later.
								return activeModel == LicenseManager.ModelType.MODEL_2400_PLUS && IsFirmwareAtLeast(3.15);
				}




				/// <summary>
				/// The WSUB3G case reads deviceModel through IsWSub3GOnly. With activeModel and
				/// deviceModel both WSUB3G, no expansion and no probe, IsWSub3GOnly is true and
				/// IsW5GModel is false, so the result is false; reporting an expansion makes it
				/// true.
				/// </summary>
				public bool SupportsSweepFeature()
				{
								return activeModel switch {
												LicenseManager.ModelType.Model2400 => true,
												LicenseManager.ModelType.MODEL_2400_PLUS => true,
												LicenseManager.ModelType.MODEL_WSUB3G => !IsWSub3GOnly() || IsW5GModel(),
												LicenseManager.ModelType.MODEL_4G_PLUS => true,
												LicenseManager.ModelType.MODEL_6G => true,
												LicenseManager.ModelType.MODEL_6G_PLUS => true,
												LicenseManager.ModelType.MODEL_RFETABPRO => true,
												_ => IsW5GModel(),
								};
				}




				public bool IsSub1GConnected()
				{
								// The switch expression binds tighter than &&, so the model test
								// only applies once isConnected is true.
								return isConnected && activeModel switch {
												LicenseManager.ModelType.MODEL_WSUB1G_PLUS => true,
												LicenseManager.ModelType.MODEL_WSUB3G => true,
												LicenseManager.ModelType.MODEL_WSUB1G => true,
												_ => false,
								};
				}




				public ControlCode GetControlCode()
				{
								return controlCode;
				}




				/// <summary>
				/// Sends the code's byte value appended to a command prefix; the controlCode field
				/// is not assigned here, so GetControlCode keeps returning whatever was stored
				/// before.
				/// </summary>
				public void SetControlCode(ControlCode code)
				{
								SendCommand(ObfuscatedStringCache.GetString(667341189) + Convert.ToByte(code));
				}




				public uint GetErrorCount()
				{
								return errorCount;
				}




				public void ResetErrorCount()
				{
								errorCount = 0u;
				}




				/// <summary>
				/// Uses the current connectionMode, so the offset follows the last stored
				/// attenuation setting.
				/// </summary>
				public float GetInputOffset()
				{
								return GetInputOffset(connectionMode);
				}

				private float GetInputOffset(TraceData.InputAttenuation input)
				{
								// levelTable.Length is 8 (2 × 4), so dividing by 2 gives the
								// column count of 4; inputs with a byte value of 4 or more get an
								// offset of 0 instead of an index error.
								if (Convert.ToByte(input) >= levelTable.Length / 2)
								{
												return 0;
								}

								// Example: an input with byte value 1 returns 30 while rangeIndex
								// is 0 or 1, and 24 once rangeIndex is 2 or more.
								if (rangeIndex < 2)
								{
												return levelTable[0, Convert.ToByte(input)];
								}

								return levelTable[1, Convert.ToByte(input)];
				}




				public TraceData.InputAttenuation GetInputAttenuation()
				{
								return connectionMode;
				}




				/// <summary>
				/// Models without attenuation support get no command. connectionMode is not
				/// assigned here, only the command is sent.
				/// </summary>
				public void SetInputAttenuation(TraceData.InputAttenuation input)
				{
								if (SupportsAttenuation())
								{
												var value = Convert.ToByte(input);
												SendCommand(ObfuscatedStringCache.GetString(667341198) + value);
								}
				}

				public double GetLowerBound()
				{
								return lowerBound;
				}




				public double GetUpperBound()
				{
								return upperBound;
				}




				public double GetNoiseLevel()
				{
								return noiseLevel;
				}




				public int GetStartIndex()
				{
								return startIndex;
				}




				public int GetEndIndex()
				{
								return endIndex;
				}




				public void SetEndIndex(int index)
				{
								endIndex = index;
				}




				public int GetSampleLimit()
				{
								return sampleLimit;
				}




				public void SetSampleLimit(int limit)
				{
								sampleLimit = limit;
				}




				/// <summary>
				/// Shifts the fixed -120 floor by the input offset: an offset of 30 gives -90, and
				/// an unsupported input (offset 0) leaves -120.
				/// </summary>
				public float GetMinAmplitude()
				{
								return (float)(-120 + GetInputOffset());
				}




				/// <summary>
				/// Same shift applied to the fixed 35 ceiling: an offset of 24 gives 59.
				/// </summary>
				public float GetMaxAmplitude()
				{
								return (float)(35 + GetInputOffset());
				}




				public TraceData.TraceType GetHoldMode()
				{
								return holdMode;
				}

				/// <summary>
				/// Every slot is filled with the default text first, so looking up an index that is
				/// not listed below returns that text rather than null. Slot 255 uses the same key
				/// as the default in GetModelText.
				/// </summary>
				private void InitializeModelNames()
				{
								labelTable = new string[256];
								for (int i = 0; i < labelTable.Length; i++)
								{
												labelTable[i] = ObfuscatedStringCache.GetString(667341206);
								}

								labelTable[0] = ObfuscatedStringCache.GetString(667341210);
								labelTable[1] = ObfuscatedStringCache.GetString(667341229);
								labelTable[2] = ObfuscatedStringCache.GetString(667341232);
								labelTable[3] = ObfuscatedStringCache.GetString(667341243);
								labelTable[4] = ObfuscatedStringCache.GetString(667341256);
								labelTable[5] = ObfuscatedStringCache.GetString(667341267);
								labelTable[16] = ObfuscatedStringCache.GetString(667341280);
								labelTable[17] = ObfuscatedStringCache.GetString(667341296);
								labelTable[18] = ObfuscatedStringCache.GetString(667341312);
								labelTable[6] = ObfuscatedStringCache.GetString(667341328);
								labelTable[10] = ObfuscatedStringCache.GetString(667341337);
								labelTable[11] = ObfuscatedStringCache.GetString(667341355);
								labelTable[12] = ObfuscatedStringCache.GetString(667341370);
								labelTable[13] = ObfuscatedStringCache.GetString(667341386);
								labelTable[14] = ObfuscatedStringCache.GetString(667341400);
								labelTable[60] = ObfuscatedStringCache.GetString(667341422);
								labelTable[61] = ObfuscatedStringCache.GetString(667341436);
								labelTable[20] = ObfuscatedStringCache.GetString(667341455);
								labelTable[255] = ObfuscatedStringCache.GetString(667340934);
				}


				/// <summary>
				/// The enum value is used directly as an array index, so a value above 255, or a
				/// call made before any constructor has filled the table, throws.
				/// </summary>
				public static string GetModelName(LicenseManager.ModelType model)
				{
								return labelTable[(int)model];
				}




				/// <summary>
				/// Passes the combined WSUB3G-or-W5G test as GetModelText's wsub3gOnly argument.
				/// </summary>
				public string GetMainModelText()
				{
								return GetModelText(deviceModel, IsProbeAttached(), IsWSub3GOrW5G(), isConnected);
				}




				public string GetExpansionModelText()
				{
								return GetModelText(deviceSubModel, IsProbeAttached(), IsWSub3GOrW5G(), isConnected);
				}




				/// <summary>
				/// Returns the default text unless connected. MODEL_NONE and any model without a
				/// case below also keep the default text.
				/// </summary>
				public static string GetModelText(LicenseManager.ModelType model, bool probeAttached, bool wsub3gOnly, bool connected)
				{
								var text = ObfuscatedStringCache.GetString(667340934);
								if (connected)
								{
												switch (model)
												{
																case LicenseManager.ModelType.MODEL_NONE:
																				{
																								break;
																				}

																case LicenseManager.ModelType.Model433:
																				{
																								text = ObfuscatedStringCache.GetString(667341464);
																								break;
																				}

																case LicenseManager.ModelType.Model868:
																				{
																								text = ObfuscatedStringCache.GetString(667341474);
																								break;
																				}

																case LicenseManager.ModelType.Model915:
																				{
																								text = ObfuscatedStringCache.GetString(667341492);
																								break;
																				}

																case LicenseManager.ModelType.MODEL_WSUB1G:
																				{
																								text = ObfuscatedStringCache.GetString(667341502);
																								break;
																				}

																case LicenseManager.ModelType.Model2400:
																				{
																								text = ObfuscatedStringCache.GetString(667341511);
																								break;
																				}

																case LicenseManager.ModelType.MODEL_WSUB3G:
																				{
																								text = ObfuscatedStringCache.GetString(667341513);
																								// An attached probe takes precedence over the
																								// wsub3gOnly flag when both are true.
																								if (probeAttached)
																								{
																												text = ObfuscatedStringCache.GetString(667341522);
																								}
																								else if (wsub3gOnly)
																								{
																												text = ObfuscatedStringCache.GetString(667341537);
																								}

																								break;
																				}

																case LicenseManager.ModelType.MODEL_6G:
																				{
																								text = ObfuscatedStringCache.GetString(667341328);
																								break;
																				}

																case LicenseManager.ModelType.MODEL_WSUB1G_PLUS:
																				{
																								text = ObfuscatedStringCache.GetString(667341559);
																								break;
																				}

																case LicenseManager.ModelType.MODEL_AUDIOPRO:
																				{
																								text = ObfuscatedStringCache.GetString(667341355);
																								break;
																				}

																case LicenseManager.ModelType.MODEL_2400_PLUS:
																				{
																								text = ObfuscatedStringCache.GetString(667341561);
																								break;
																				}

																case LicenseManager.ModelType.MODEL_4G_PLUS:
																				{
																								text = ObfuscatedStringCache.GetString(667341580);
																								break;
																				}

																case LicenseManager.ModelType.MODEL_6G_PLUS:
																				{
																								text = ObfuscatedStringCache.GetString(667341590);
																								break;
																				}

																case LicenseManager.ModelType.MODEL_RFGEN:
																				{
																								text = ObfuscatedStringCache.GetString(667341592);
																								break;
																				}

																case LicenseManager.ModelType.MODEL_RFGEN_EXPANSION:
																				{
																								text = ObfuscatedStringCache.GetString(667341612);
																								break;
																				}

																case LicenseManager.ModelType.MODEL_W5G3G:
																				{
																								text = ObfuscatedStringCache.GetString(667341629);
																								break;
																				}

																case LicenseManager.ModelType.MODEL_W5G4G:
																				{
																								text = ObfuscatedStringCache.GetString(667341635);
																								break;
																				}

																case LicenseManager.ModelType.MODEL_W5G5G:
																				{
																								text = ObfuscatedStringCache.GetString(667341649);
																								break;
																				}

																case LicenseManager.ModelType.MODEL_RFETABPRO:
																				{
																								text = ObfuscatedStringCache.GetString(667408188);
																								break;
																				}
												}
								}

								return text;
				}




				/// <summary>
				/// The uppercased name is compared exactly with each table entry, and the lowest
				/// matching index wins. The index is cast back to ModelType even if no enum member
				/// has that value. A null name throws from ToUpper, and no match gives MODEL_NONE.
				/// </summary>
				public LicenseManager.ModelType ParseModel(string name)
				{
								var model = LicenseManager.ModelType.MODEL_NONE;
								for (var index = 0; index < labelTable.Length; index++)
								{
												if (name.ToUpper() == labelTable[index])
												{
																model = (LicenseManager.ModelType)index;
																break;
												}
								}

								return model;
				}




				public string GetModelDisplayName()
				{
								return GetModelDisplayName(deviceModel, deviceSubModel, IsProbeAttached());
				}




				/// <summary>
				/// Builds a key from the enum member names, so renaming a ModelType member changes
				/// which branch matches.
				/// </summary>
				public static string GetModelDisplayName(LicenseManager.ModelType mainModel, LicenseManager.ModelType expansionModel, bool probeAttached)
				{
								var result = string.Empty;
								var name = mainModel.ToString();
								// Without an expansion model the key is only the main model's
								// name; with one, a separator and the expansion's name are
								// appended.
								if (expansionModel != LicenseManager.ModelType.MODEL_NONE)
								{
												name += ObfuscatedStringCache.GetString(667408865) + expansionModel.ToString();
								}

								// A fixed substring is removed and underscores become spaces
								// before any comparison, so MODEL_6G_PLUS contributes its parts
								// separated by spaces. The comparisons that follow are ordinal and
								// case-sensitive.
								name = name.Replace(ObfuscatedStringCache.GetString(667341671), string.Empty);
								name = name.Replace('_', ' ');
								if (name == ObfuscatedStringCache.GetString(667341684))
								{
												result = ObfuscatedStringCache.GetString(667342003);
								}
								else if (name == ObfuscatedStringCache.GetString(667341730))
								{
												result = ObfuscatedStringCache.GetString(667342019);
								}
								else if (name == ObfuscatedStringCache.GetString(667341758))
								{
												result = ObfuscatedStringCache.GetString(667342034);
								}
								else if (name == ObfuscatedStringCache.GetString(667341774))
								{
												result = ObfuscatedStringCache.GetString(667342049);
								}
								else if (name == ObfuscatedStringCache.GetString(667341592))
								{
												result = ObfuscatedStringCache.GetString(667342136);
								}
								else if (name == ObfuscatedStringCache.GetString(667341855) || name == ObfuscatedStringCache.GetString(667341799))
								{
												result = ObfuscatedStringCache.GetString(667342159);
								}
								else if (name == ObfuscatedStringCache.GetString(667341877))
								{
												result = ObfuscatedStringCache.GetString(667341522);
								}
								else if (name == ObfuscatedStringCache.GetString(667341267))
								{
												// For this key only, the result depends on whether a
												// probe is attached.
												result = probeAttached ? ObfuscatedStringCache.GetString(667341522) : ObfuscatedStringCache.GetString(667341537);
								}
								else if (name == ObfuscatedStringCache.GetString(667341892))
								{
												result = ObfuscatedStringCache.GetString(667342171);
								}
								else if (name == ObfuscatedStringCache.GetString(667341907))
								{
												result = ObfuscatedStringCache.GetString(667342200);
								}
								else if (name == ObfuscatedStringCache.GetString(667341328))
								{
												result = ObfuscatedStringCache.GetString(667341328);
								}
								else if (name == ObfuscatedStringCache.GetString(667341702))
								{
												result = ObfuscatedStringCache.GetString(667342066);
								}
								else if (name == ObfuscatedStringCache.GetString(667341243))
								{
												result = ObfuscatedStringCache.GetString(667341243);
								}
								else if (name == ObfuscatedStringCache.GetString(667341712))
								{
												result = ObfuscatedStringCache.GetString(667341712);
								}
								else if (name == ObfuscatedStringCache.GetString(667341464))
								{
												result = ObfuscatedStringCache.GetString(667342094);
								}
								else if (name == ObfuscatedStringCache.GetString(667341474))
								{
												result = ObfuscatedStringCache.GetString(667342099);
								}
								else if (name == ObfuscatedStringCache.GetString(667341492))
								{
												result = ObfuscatedStringCache.GetString(667342119);
								}
								else if (name == ObfuscatedStringCache.GetString(667341788))
								{
												result = ObfuscatedStringCache.GetString(667342132);
								}
								else if (name == ObfuscatedStringCache.GetString(667341819))
								{
												result = ObfuscatedStringCache.GetString(667342236);
								}
								else if (name == ObfuscatedStringCache.GetString(667341940))
								{
												result = ObfuscatedStringCache.GetString(667342249);
								}
								else if (name == ObfuscatedStringCache.GetString(667341966))
								{
												result = ObfuscatedStringCache.GetString(667342277);
								}
								else if (name == ObfuscatedStringCache.GetString(667341984))
								{
												result = ObfuscatedStringCache.GetString(667342289);
								}
								else if (name == ObfuscatedStringCache.GetString(667408188))
								{
												result = ObfuscatedStringCache.GetString(667408188);
								}
								else
								{
												// Any key that none of the branches above match gets
												// this fallback text.
												result = ObfuscatedStringCache.GetString(667342306);
								}

								return result;
				}




				public string GetInputAttenuationText()
				{
								return GetInputAttenuationText(connectionMode);
				}




				/// <summary>
				/// Only five attenuation values have text; any other value falls to the default
				/// lookup.
				/// </summary>
				public static string GetInputAttenuationText(TraceData.InputAttenuation input)
				{
								var text = string.Empty;
								switch (input)
								{
												case TraceData.InputAttenuation.Attenuator_30dB:
																{
																				text = ObfuscatedStringCache.GetString(667342333);
																				break;
																}

												case TraceData.InputAttenuation.Attenuator_60dB:
																{
																				text = ObfuscatedStringCache.GetString(667342348);
																				break;
																}

												case TraceData.InputAttenuation.Direct:
																{
																				text = ObfuscatedStringCache.GetString(667342355);
																				break;
																}

												case TraceData.InputAttenuation.LNA_12dB:
																{
																				text = ObfuscatedStringCache.GetString(667342368);
																				break;
																}

												case TraceData.InputAttenuation.LNA_25dB:
																{
																				text = ObfuscatedStringCache.GetString(667342391);
																				break;
																}

												default:
																{
																				text = ObfuscatedStringCache.GetString(667391009);
																				break;
																}
								}

								return text;
				}




				public bool IsCalibrationLoaded()
				{
								return calibrationLoaded;
				}




				/// <summary>
				/// Returns 0 while no table is loaded; an index outside a loaded table throws.
				/// </summary>
				public float GetCalibrationValue(int index)
				{
								if (calibrationTable != null)
								{
												return calibrationTable[index];
								}

								return 0;
				}




				/// <summary>
				/// isEnabled switches which calibration flag is reported: the alternate one when
				/// enabled, the main one otherwise.
				/// </summary>
				public bool HasCalibrationData()
				{
								if (isEnabled)
								{
												return hasCalibrationAlt;
								}

								return hasCalibration;
				}




				/// <summary>
				/// Splits the first 16 characters into four groups of four joined by a separator,
				/// so "ABCD1234EFGH5678" becomes ABCD, 1234, EFGH and 5678 with separators between
				/// them. Characters after the sixteenth are dropped, and null or shorter input
				/// gives an empty string.
				/// </summary>
				public static string FormatSerial(string serial)
				{
								if (!string.IsNullOrEmpty(serial) && serial.Length >= 16)
								{
												return serial.Substring(0, 4) + ObfuscatedStringCache.GetString(667413025) + serial.Substring(4, 4) + ObfuscatedStringCache.GetString(667413025) + serial.Substring(8, 4) + ObfuscatedStringCache.GetString(667413025) + serial.Substring(12, 4);
								}

								return string.Empty;
				}




				/// <summary>
				/// Clears the stored main serial as a side effect when not connected, so the text
				/// has to be set again after reconnecting.
				/// </summary>
				public string GetFormattedMainSerial()
				{
								if (!isConnected)
								{
												modelName = string.Empty;
								}

								return FormatSerial(modelName);
				}

				/// <summary>
				/// Returns the last five characters of a serial of at least 16 characters: for a
				/// 16-character serial that is Substring(11), positions 11 to 15. It returns empty
				/// when not connected, and unlike the formatted getters it leaves the cached values
				/// untouched.
				/// </summary>
				public string GetSerialSuffix(bool main)
				{
								var suffix = string.Empty;
								if (isConnected)
								{
												if (main)
												{
																if (!string.IsNullOrEmpty(modelName) && modelName.Length >= 16)
																{
																				suffix = modelName.Substring(modelName.Length - 5);
																}
												}
												else if (!string.IsNullOrEmpty(altSerialCache) && altSerialCache.Length >= 16)
												{
																suffix = altSerialCache.Substring(altSerialCache.Length - 5);
												}
								}

								return suffix;
				}

				private ushort ComputeSerialChecksum(string serial)
				{
								// Code page 28591 is ISO-8859-1, which maps each character to
								// exactly one byte; characters outside that range go through the
								// encoding's replacement fallback.
								var bytes = System.Text.Encoding.GetEncoding(28591).GetBytes(serial);
								var crc = new Crc16Calculator(HashSeed.Custom);
								var checksum = crc.Compute(bytes);
								// The checksum is logged in a looked-up number format together
								// with the serial it came from, with the flag argument set to
								// true.
								Log(ObfuscatedStringCache.GetString(667342406) + checksum.ToString(ObfuscatedStringCache.GetString(667412945)) + ObfuscatedStringCache.GetString(667342420) + serial + ObfuscatedStringCache.GetString(667412218), true);
								return checksum;
				}




				public string GetFormattedAltSerial()
				{
								if (!isConnected)
								{
												altSerialCache = string.Empty;
								}

								return FormatSerial(altSerialCache);
				}




				public void SetAltSerial(string serial)
				{
								altSerialCache = serial;
				}




				public MountController GetParentDevice()
				{
								return parentDevice;
				}




				public void SetParentDevice(MountController device)
				{
								parentDevice = device;
				}




				public bool IsPairedWithFrame()
				{
								return isPaired && hasFrame;
				}




				public bool IsPaired()
				{
								return isPaired;
				}




				public bool HasFrame()
				{
								return hasFrame;
				}




				/// <summary>
				/// useIndex selects which stored value the comparison uses: frameIndex when true,
				/// frameCounter when false.
				/// </summary>
				public bool MatchesFrame(bool useIndex, ushort value)
				{
								if (useIndex)
								{
												return value == frameIndex;
								}

								return value == frameCounter;
				}




				public bool AreFlagsSet()
				{
								return flagA && flagB;
				}

				public bool IsCalibrationValid()
				{
								return hasCalibration && isValidSerial;
				}




				public int GetRangeIndex()
				{
								return rangeIndex;
				}




				public bool HasSweepSupport()
				{
								return hasSweepSupport;
				}




				/// <summary>
				/// Acts only when the value actually changes. Enabling calls Unpark, and disabling
				/// calls Start only when holdMode is non-zero. Both calls run before the field is
				/// updated, so they still see the old hasSweepSupport value.
				/// </summary>
				public void SetSweepSupport(bool enabled)
				{
								if (enabled != hasSweepSupport)
								{
												if (enabled)
												{
																Unpark();
												}
												else if (holdMode != 0)
												{
																Start();
												}
								}

								hasSweepSupport = enabled;
				}
}
