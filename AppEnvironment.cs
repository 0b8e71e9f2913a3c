using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Security;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using System.Windows.Forms;

/// <summary>
/// Static, so every field below is process-wide state shared by all callers; apart from the
/// listener swap and LoadUpdateManifest's lock on the caller's DataSet, nothing here synchronizes,
/// so concurrent update calls can interleave their writes to payload, archiveBytes and Status.
/// </summary>
internal static class AppEnvironment
{
	/// <summary>
	/// Combined delegate of all log listeners; it is null while none is subscribed, and that null
	/// is what makes RaiseLog buffer instead of deliver.
	/// </summary>
	private static EventHandler logHandler;

	/// <summary>
	/// RtlGetVersion fills the struct passed by reference and returns 0 on success; the caller must
	/// set StructSize before the call.
	/// </summary>
	[DllImport("ntdll.dll", EntryPoint = "RtlGetVersion")]
	private static extern int RtlGetVersion(ref AppEnvironment.OsVersionInfo versionInfo);

	/// <summary>
	/// GetGeoInfo writes the requested geo property into the buffer and returns the character count
	/// including the terminating null, or 0 on failure.
	/// </summary>
	[DllImport("kernel32.dll", EntryPoint = "GetGeoInfo", CharSet = CharSet.Auto, SetLastError = true)]
	private static extern int GetGeoInfo(int geoId, AppEnvironment.GeoInfoType geoType, string data, int dataLength, int languageId);

	public static byte[] DataKeyA = new byte[16];

	public static byte[] DataKeyB = new byte[16];

	/// <summary>
	/// Resolved once when the class is first touched, as with every static initializer here.
	/// </summary>
	public static string BuildId = BuildIdProvider.GetBuildId();

	/// <summary>
	/// Evaluated once at type initialization; CanRun only returns this cached answer, so a later
	/// change in the environment is not seen.
	/// </summary>
	private static bool canRun = EnvironmentChecker.kva();

	private static bool suppressed = false;

	/// <summary>
	/// Grows across calls to LoadMacAddresses and is never cleared; it is kept sorted so index 0 is
	/// the primary address.
	/// </summary>
	private static List<string> macAddresses = new List<string>();

	/// <summary>
	/// Holds log events raised before the first listener exists; RaiseLog keeps one slot free, so
	/// at most 99 are stored, and the array is dropped after its first flush.
	/// </summary>
	private static TextEventArgs[] pendingLogs = new TextEventArgs[100];

	/// <summary>
	/// Number of buffered entries in pendingLogs, which is also the next free slot.
	/// </summary>
	private static int pendingLogCount = 0;

	/// <summary>
	/// A public field rather than a property, so expressions such as Status.Log += text update the
	/// stored struct in place; copying it into a local gives a separate snapshot.
	/// </summary>
	public static AppEnvironment.UpdateState Status = default(AppEnvironment.UpdateState);

	/// <summary>
	/// True when the last payload load failed; TryLoadLocalPayload runs only while it is set and
	/// clears it.
	/// </summary>
	private static bool recheckNeeded = false;

	private static bool noAppFirmware = false;

	private static bool updateSyncRunning = false;

	/// <summary>
	/// Outcome of the last TryCheckDownload probe; LoadUpdateManifest and TryLoadRemotePayload read
	/// it right after probing to choose which address to fetch.
	/// </summary>
	private static bool downloadSucceeded = false;

	/// <summary>
	/// Set by LoadArchiveManifest when it reaches the image step, whether or not an image was
	/// decoded.
	/// </summary>
	private static bool bitmapLoaded = false;

	/// <summary>
	/// Raw packed bytes from the last download or local read, still carrying header, signature and
	/// checksum.
	/// </summary>
	private static byte[] payload = null;

	/// <summary>
	/// Unpacked zip archive bytes, read by TryGetArchiveEntry, LoadArchiveManifest and
	/// TryReadArchiveManifest.
	/// </summary>
	private static byte[] archiveBytes = null;

	/// <summary>
	/// Result of the major.minor comparison made in LoadArchiveManifest.
	/// </summary>
	private static bool versionAtLeast = false;

	/// <summary>
	/// Only ever assigned true in this class, so once any load step fails it stays true for the
	/// rest of the process.
	/// </summary>
	private static bool inError = false;

	/// <summary>
	/// Set by TryReadArchiveManifest when the running assembly version is lower than the manifest
	/// minimum.
	/// </summary>
	private static bool belowMinimum = false;

	/// <summary>
	/// Set by TryReadArchiveManifest when the running assembly version is lower than the manifest
	/// maximum.
	/// </summary>
	private static bool belowMaximum = false;

	public static string ConfigUrl = StringDecoder.iaa(-1818510252);

	public static string UpdateUrl = StringDecoder.iaa(-1818512439);

	// The "UpdateServer" setting: the base address that DownloadBytes reads relative addresses
	// against, such as the stand-in update server on this machine.
	public static string UpdateServer = System.Configuration.ConfigurationManager.AppSettings["UpdateServer"] ?? string.Empty;

	/// <summary>
	/// Compared by TryUnpackPayload with the ASCII text of the signature bytes that follow the
	/// header and salt.
	/// </summary>
	private static string payloadSignature = StringDecoder.iaa(-1818512515);

	/// <summary>
	/// The packed layout is header (128 bytes, skipped), salt (16, skipped), signature (7),
	/// checksum (2), then the body.
	/// </summary>
	private static int headerLength = 128;

	private static int saltLength = 16;

	private static int signatureLength = 7;

	private static int checksumLength = 2;

	/// <summary>
	/// 153 bytes with the values above; it must stay after the four lengths because static
	/// initializers run in text order and an earlier position would add zeros.
	/// </summary>
	private static int headerTotalLength = AppEnvironment.headerLength + AppEnvironment.saltLength + AppEnvironment.signatureLength + AppEnvironment.checksumLength;

	/// <summary>
	/// Key bytes the hex encoder XORs against, with keyStreamOffset as the shared running position
	/// into them.
	/// </summary>
	private static byte[] keyStream = new byte[0];

	/// <summary>
	/// Advanced by one per byte by both encoder and decoder, so text decodes correctly only when
	/// the decoder starts from the offset the encoder started from; ResetKeyStreamOffset sets it
	/// back to 0.
	/// </summary>
	private static int keyStreamOffset = 0;

	/// <summary>
	/// Reverses by UTF-16 code unit, so a surrogate pair comes out with its halves swapped; a null
	/// text throws.
	/// </summary>
	internal static string ReverseString(string text)
	{
		char[] array = text.ToCharArray();
		Array.Reverse(array);
		return new string(array);
	}

	/// <summary>
	/// True when another process shares this one's process name; the count includes the current
	/// process, hence more than one. Any failure while enumerating processes yields false.
	/// </summary>
	public static bool IsDuplicateProcessRunning()
	{
		bool flag;
		try
		{
			flag = Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName).Length > 1;
		}
		catch (Exception)
		{
			flag = false;
		}
		return flag;
	}

	public static bool CanRun()
	{
		return AppEnvironment.canRun;
	}

	/// <summary>
	/// Lowercases the name and applies five fixed checks, four substring matches and one prefix
	/// match; any single hit returns true.
	/// </summary>
	internal static bool IsSuspiciousName(string name)
	{
		return name.ToLower().Contains(StringDecoder.iaa(-1818512541)) || name.ToLower().Contains(StringDecoder.iaa(-1818512621)) || name.ToLower().StartsWith(StringDecoder.iaa(-1818512627)) || name.ToLower().Contains(StringDecoder.iaa(-1818512590)) || name.ToLower().Contains(StringDecoder.iaa(-1818512596));
	}

	public static bool IsSuppressed()
	{
		return AppEnvironment.suppressed;
	}

	public static void SetSuppressed(bool value)
	{
		AppEnvironment.suppressed = value;
	}

	/// <summary>
	/// Stores the new flag first, then returns true only when it is off; when it is on, message
	/// gets a fixed text and the result is false.
	/// </summary>
	public static bool TrySuppress(out string message, bool suppress)
	{
		AppEnvironment.suppressed = suppress;
		message = string.Empty;
		bool result;
		if (AppEnvironment.suppressed)
		{
			message = StringDecoder.iaa(-1818512676);
			result = false;
		}
		else
		{
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Collects adapter addresses from Ethernet, Wi-Fi and gigabit Ethernet interfaces, skipping
	/// empty addresses, one fixed value, addresses containing another fixed text, and adapters
	/// whose uppercased description contains any of three fixed words. Returns true when the list,
	/// including entries from earlier calls, is non-empty.
	/// </summary>
	public static bool LoadMacAddresses()
	{
		string str = string.Empty;
		foreach (NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces())
		{
			// PhysicalAddress.ToString gives the hex digits with no separators.
			str = networkInterface.GetPhysicalAddress().ToString();
			if (!string.IsNullOrEmpty(str) && !string.IsNullOrEmpty(str) && str != StringDecoder.iaa(-1818512702) && !str.Contains(StringDecoder.iaa(-1818512643)) && !networkInterface.Description.ToUpper().Contains(StringDecoder.iaa(-1818512670)) && !networkInterface.Description.ToUpper().Contains(StringDecoder.iaa(-1818512748)) && !networkInterface.Description.ToUpper().Contains(StringDecoder.iaa(-1818512742)) && (networkInterface.NetworkInterfaceType == NetworkInterfaceType.Ethernet || networkInterface.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 || networkInterface.NetworkInterfaceType == NetworkInterfaceType.GigabitEthernet))
			{
				// Skips a value already collected by this or an earlier call.
				if (!AppEnvironment.macAddresses.Contains(str))
				{
					AppEnvironment.macAddresses.Add(str);
				}
			}
		}
		// Sorting makes the choice of primary address independent of the order in which interfaces
		// are enumerated.
		AppEnvironment.macAddresses.Sort();
		return AppEnvironment.macAddresses.Count > 0;
	}

	/// <summary>
	/// Returns the lowest sorted address, or an empty string before LoadMacAddresses has found any.
	/// </summary>
	public static string GetPrimaryMacAddress()
	{
		string result;
		if (AppEnvironment.macAddresses.Count > 0)
		{
			result = AppEnvironment.macAddresses[0];
		}
		else
		{
			result = string.Empty;
		}
		return result;
	}

	/// <summary>
	/// Per-user roaming application data folder plus a fixed subfolder name; the folder is not
	/// created here.
	/// </summary>
	public static string GetAppDataFolder()
	{
		string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
		return Path.Combine(folderPath, StringDecoder.iaa(-1818512758));
	}

	/// <summary>
	/// The config, flag, lock and log paths below all sit inside the same folder from
	/// GetAppDataFolder.
	/// </summary>
	public static string GetConfigFilePath()
	{
		string path = AppEnvironment.GetAppDataFolder();
		return Path.Combine(path, StringDecoder.iaa(-1818512709));
	}

	/// <summary>
	/// Same fixed subfolder name as GetAppDataFolder, but under the user's documents folder.
	/// </summary>
	public static string GetDocumentsFolder()
	{
		string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
		return Path.Combine(folderPath, StringDecoder.iaa(-1818512758));
	}

	public static string GetFlagFilePath()
	{
		string path = AppEnvironment.GetAppDataFolder();
		return Path.Combine(path, StringDecoder.iaa(-1818512811));
	}

	public static string GetLockFilePath()
	{
		string path = AppEnvironment.GetAppDataFolder();
		return Path.Combine(path, StringDecoder.iaa(-1818512830));
	}

	public static string GetLogFilePath()
	{
		string path = AppEnvironment.GetAppDataFolder();
		return Path.Combine(path, StringDecoder.iaa(-1818512785));
	}

	/// <summary>
	/// Adds a listener without a lock: it combines against a snapshot and swaps only if logHandler
	/// still equals that snapshot, retrying when another thread changed it in between.
	/// </summary>
	internal static void AddLogListener(EventHandler handler)
	{
		EventHandler eventHandler = AppEnvironment.logHandler;
		for (;;)
		{
			EventHandler eventHandler2 = eventHandler;
			EventHandler right = (EventHandler)Delegate.Combine(eventHandler2, handler);
			eventHandler = Interlocked.CompareExchange<EventHandler>(ref AppEnvironment.logHandler, right, eventHandler2);
			if (eventHandler == eventHandler2)
			{
				break;
			}
		}
	}

	/// <summary>
	/// Same compare-and-swap loop as AddLogListener; removing a handler that is not subscribed
	/// leaves the delegate unchanged.
	/// </summary>
	internal static void RemoveLogListener(EventHandler handler)
	{
		EventHandler eventHandler = AppEnvironment.logHandler;
		for (;;)
		{
			EventHandler eventHandler2 = eventHandler;
			EventHandler value = (EventHandler)Delegate.Remove(eventHandler2, handler);
			eventHandler = Interlocked.CompareExchange<EventHandler>(ref AppEnvironment.logHandler, value, eventHandler2);
			if (eventHandler == eventHandler2)
			{
				break;
			}
		}
	}

	/// <summary>
	/// Delivers to listeners when any exist, first replaying buffered events in their original
	/// order; with no listener it buffers while space remains and drops the event once the buffer
	/// is full or gone.
	/// </summary>
	private static void RaiseLog(TextEventArgs args)
	{
		if (AppEnvironment.logHandler != null)
		{
			if (AppEnvironment.pendingLogs != null)
			{
				// Runs one slot past the count; that slot was never written, so it is null and
				// skipped.
				for (int i = 0; i <= AppEnvironment.pendingLogCount; i++)
				{
					TextEventArgs pending = AppEnvironment.pendingLogs[i];
					if (pending != null)
					{
						AppEnvironment.logHandler(null, pending);
					}
					AppEnvironment.pendingLogs[i] = null;
				}
				// With the array gone, later events raised while no listener is subscribed are
				// lost instead of buffered again.
				AppEnvironment.pendingLogs = null;
				AppEnvironment.pendingLogCount = 0;
			}
			AppEnvironment.logHandler(null, args);
		}
		else if (AppEnvironment.pendingLogs != null && AppEnvironment.pendingLogCount < AppEnvironment.pendingLogs.Length - 1)
		{
			AppEnvironment.pendingLogs[AppEnvironment.pendingLogCount] = args;
			AppEnvironment.pendingLogCount++;
		}
	}

	private static void WriteLog(string text)
	{
		AppEnvironment.RaiseLog(new TextEventArgs(text));
	}

	/// <summary>
	/// Creates or truncates the empty flag file and closes the handle at once; failures only reach
	/// the log.
	/// </summary>
	internal static void CreateFlagFile()
	{
		try
		{
			File.Create(AppEnvironment.GetFlagFilePath()).Dispose();
		}
		catch (Exception arg)
		{
			AppEnvironment.WriteLog(StringDecoder.iaa(-1818512896) + arg.ToString());
		}
	}

	/// <summary>
	/// A missing file is skipped; errors such as the file being in use are logged, not thrown.
	/// </summary>
	public static void DeleteFlagFile()
	{
		try
		{
			if (File.Exists(AppEnvironment.GetFlagFilePath()))
			{
				File.Delete(AppEnvironment.GetFlagFilePath());
			}
		}
		catch (Exception arg)
		{
			AppEnvironment.WriteLog(StringDecoder.iaa(-1818512896) + arg.ToString());
		}
	}

	public static string GetUtcTimestamp()
	{
		return DateTime.UtcNow.ToString(StringDecoder.iaa(-1818528996));
	}

	/// <summary>
	/// Forwards status and flag as a two-item argument array through RemoteInvoker.
	/// </summary>
	public static void SendStatus(string status, bool flag)
	{
		object[] array = new object[2];
		array[0] = status;
		array[1] = flag;
		RemoteInvoker.gkf().bye(RemoteInvoker.gkd(), "", array);
	}

	/// <summary>
	/// The returned object is unboxed to bool, so a null result throws NullReferenceException and a
	/// non-bool result throws InvalidCastException to the caller.
	/// </summary>
	internal static bool QueryRemoteFlag(string key)
	{
		object[] array = new object[1];
		array[0] = key;
		return (bool)RemoteInvoker.gkf().cal(RemoteInvoker.gkd(), "p(%T@$OR1]", array);
	}

	/// <summary>
	/// Version of the entry assembly, which can differ from the assembly holding this class.
	/// </summary>
	public static string GetAssemblyVersion()
	{
		return Assembly.GetEntryAssembly().GetName().Version.ToString();
	}

	/// <summary>
	/// Folder of the assembly containing this class, not necessarily of the entry executable.
	/// </summary>
	internal static string GetExecutableDirectory()
	{
		return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
	}

	public static string GetTempFolder()
	{
		return Path.GetTempPath();
	}

	/// <summary>
	/// Three lines built from SystemInformation.PowerStatus: charge state, percentage and
	/// power-line state. BatteryLifePercent is a 0-to-1 fraction, so 0.85 is shown as 85.
	/// </summary>
	public static string GetPowerReport()
	{
		string text = StringDecoder.iaa(-1818513059) + Environment.NewLine;
		text = text + StringDecoder.iaa(-1818513079) + SystemInformation.PowerStatus.BatteryChargeStatus.ToString() + Environment.NewLine;
		text = text + StringDecoder.iaa(-1818513055) + (100f * SystemInformation.PowerStatus.BatteryLifePercent).ToString(StringDecoder.iaa(-1818513125)) + StringDecoder.iaa(-1818508735) + Environment.NewLine;
		return text + StringDecoder.iaa(-1818513140) + SystemInformation.PowerStatus.PowerLineStatus.ToString() + Environment.NewLine;
	}

	public static float GetBatteryPercent()
	{
		return 100f * SystemInformation.PowerStatus.BatteryLifePercent;
	}

	internal static BatteryChargeStatus GetBatteryChargeStatus()
	{
		return SystemInformation.PowerStatus.BatteryChargeStatus;
	}

	/// <summary>
	/// BatteryChargeStatus is a flags enum: a value of 0 has no named member and gets a fixed text,
	/// while combined flags print as a comma list, for example High, Charging.
	/// </summary>
	public static string GetBatteryChargeText()
	{
		BatteryChargeStatus batteryChargeStatus = AppEnvironment.GetBatteryChargeStatus();
		string result;
		if (batteryChargeStatus != 0)
		{
			result = batteryChargeStatus.ToString();
		}
		else
		{
			result = StringDecoder.iaa(-1818513113);
		}
		return result;
	}

	/// <summary>
	/// Only an Offline power line counts as running on battery; Unknown is treated as not on
	/// battery.
	/// </summary>
	public static bool IsOnBattery()
	{
		return SystemInformation.PowerStatus.PowerLineStatus == PowerLineStatus.Offline;
	}

	/// <summary>
	/// Tests the Charging bit alone, so it is true even when combined with High or Low.
	/// </summary>
	internal static bool IsBatteryCharging()
	{
		return (AppEnvironment.GetBatteryChargeStatus() & BatteryChargeStatus.Charging) != 0;
	}

	/// <summary>
	/// Example: on battery with a 0.08 fraction gives 8, below 10, so true; while plugged in it is
	/// never critical.
	/// </summary>
	internal static bool IsBatteryCritical()
	{
		return AppEnvironment.IsOnBattery() && AppEnvironment.GetBatteryPercent() < 10f;
	}

	/// <summary>
	/// Exact, case-sensitive comparison of the machine name with a fixed value.
	/// </summary>
	public static bool IsNamedMachine()
	{
		return Environment.MachineName == StringDecoder.iaa(-1818513198);
	}

	/// <summary>
	/// Stops every process with a fixed name in two rounds, a window close request, then Kill for
	/// any still listed right after. The flag file exists while this runs. Returns true when, after
	/// a 2-second wait, none remain.
	/// </summary>
	public static bool KillBlockedProcesses()
	{
		bool result;
		try
		{
			Cursor.Current = Cursors.WaitCursor;
			AppEnvironment.WriteLog(StringDecoder.iaa(-1818513214));
			Process[] processes = Process.GetProcessesByName(StringDecoder.iaa(-1818513169));
			int count = processes.Length;
			// With no matches nothing is closed, but the finally block still waits and deletes the
			// flag file.
			if (processes.Length != 0)
			{
				AppEnvironment.WriteLog(StringDecoder.iaa(-1818513255) + count.ToString() + StringDecoder.iaa(-1818531783));
				// Created before touching the processes and removed in the finally block, so it
				// marks the whole stop sequence.
				AppEnvironment.CreateFlagFile();
				foreach (Process process in processes)
				{
					try
					{
						// CloseMainWindow only asks; a process with no main window, or one that
						// ignores the request, keeps running and is caught by the next round.
						process.CloseMainWindow();
					}
					catch (Exception arg)
					{
						AppEnvironment.WriteLog(StringDecoder.iaa(-1818513270) + arg.ToString());
					}
					finally
					{
						if (process != null)
						{
							((IDisposable)process).Dispose();
						}
					}
				}
				// Re-queried immediately, with no wait, so a process still shutting down after the
				// close request is killed.
				processes = Process.GetProcessesByName(StringDecoder.iaa(-1818513169));
				if (processes.Length != 0)
				{
					AppEnvironment.WriteLog(StringDecoder.iaa(-1818513238));
					foreach (Process remainingProcess in processes)
					{
						try
						{
							remainingProcess.Kill();
						}
						catch (Exception arg2)
						{
							AppEnvironment.WriteLog(StringDecoder.iaa(-1818513340) + arg2.ToString());
						}
						finally
						{
							if (remainingProcess != null)
							{
								((IDisposable)remainingProcess).Dispose();
							}
						}
					}
				}
			}
			else
			{
				AppEnvironment.WriteLog(StringDecoder.iaa(-1818513295));
			}
		}
		catch (Exception arg3)
		{
			AppEnvironment.WriteLog(StringDecoder.iaa(-1818513300) + arg3.ToString());
		}
		finally
		{
			// The wait runs on every path, including errors, before the final count, giving killed
			// processes time to exit.
			Thread.Sleep(2000);
			AppEnvironment.DeleteFlagFile();
			Cursor.Current = Cursors.Default;
		}
		int length = Process.GetProcessesByName(StringDecoder.iaa(-1818513169)).Length;
		AppEnvironment.WriteLog(StringDecoder.iaa(-1818513356) + length.ToString());
		// True only when no process with that name is left.
		result = (length < 1);
		return result;
	}

	/// <summary>
	/// Reports region name and geo id, culture name, and a label for the decimal separator: two
	/// known separators map to fixed labels and any other is shown as it is.
	/// </summary>
	public static string GetRegionReport()
	{
		string text = string.Concat(new string[]
		{
			StringDecoder.iaa(-1818511401),
			RegionInfo.CurrentRegion.EnglishName,
			StringDecoder.iaa(-1818511418),
			RegionInfo.CurrentRegion.GeoId.ToString(),
			StringDecoder.iaa(-1818531783),
			Environment.NewLine
		});
		CultureInfo currentCulture = CultureInfo.CurrentCulture;
		string report = text + StringDecoder.iaa(-1818511370) + currentCulture.Name + Environment.NewLine;
		string separatorText = StringDecoder.iaa(-1818511389);
		if (CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator.Equals(StringDecoder.iaa(-1818531642)))
		{
			separatorText = StringDecoder.iaa(-1818511471);
		}
		else if (CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator.Equals(StringDecoder.iaa(-1818506248)))
		{
			separatorText = StringDecoder.iaa(-1818511461);
		}
		else
		{
			separatorText = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
		}
		return report + StringDecoder.iaa(-1818511473) + separatorText;
	}

	/// <summary>
	/// Replaces the current and default thread culture with a fixed culture, then overrides its
	/// decimal separator; a culture created with new CultureInfo is writable, which is what allows
	/// that last step.
	/// </summary>
	public static void ApplyCultureOverride()
	{
		CultureInfo.CurrentCulture = new CultureInfo(StringDecoder.iaa(-1818511448));
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator = StringDecoder.iaa(-1818531642);
	}

	public static string GetDotNetVersion()
	{
		return StringDecoder.iaa(-1818511524) + Environment.Version.ToString();
	}

	/// <summary>
	/// Integer division by 1,048,576 gives whole mebibytes rounded down: 17,179,869,184 bytes shows
	/// as 16384.
	/// </summary>
	public static string GetTotalMemory()
	{
		Microsoft.VisualBasic.Devices.Computer computer = new Microsoft.VisualBasic.Devices.Computer();
		return (computer.Info.TotalPhysicalMemory / 1048576UL).ToString() + StringDecoder.iaa(-1818511551);
	}

	public static string GetOsName()
	{
		Microsoft.VisualBasic.Devices.Computer computer = new Microsoft.VisualBasic.Devices.Computer();
		return computer.Info.OSFullName;
	}

	public static string GetOsFamily()
	{
		return StringDecoder.iaa(-1818511542);
	}

	/// <summary>
	/// Chooses between two fixed labels by whether the operating system, not the process, is
	/// 64-bit.
	/// </summary>
	public static string GetBitness()
	{
		string result;
		if (!Environment.Is64BitOperatingSystem)
		{
			result = StringDecoder.iaa(-1818511512);
		}
		else
		{
			result = StringDecoder.iaa(-1818511587);
		}
		return result;
	}

	/// <summary>
	/// Builds a label, display version and build text from RtlGetVersion, with registry values as
	/// backup. Every failure is swallowed, leaving major and build at 0 and revision at -1, which
	/// yields the default label.
	/// </summary>
	public static string GetWindowsVersionReport()
	{
		int major = 0;
		int build = 0;
		string displayVersion = string.Empty;
		// -1 marks an unknown revision and keeps it out of the output.
		int revision = -1;
		try
		{
			AppEnvironment.OsVersionInfo versionInfo = default(AppEnvironment.OsVersionInfo);
			versionInfo.StructSize = Marshal.SizeOf(typeof(AppEnvironment.OsVersionInfo));
			if (AppEnvironment.RtlGetVersion(ref versionInfo) == 0)
			{
				major = versionInfo.MajorVersion;
				build = versionInfo.BuildNumber;
			}
		}
		catch
		{
		}
		try
		{
			// The 64-bit view avoids registry redirection when this runs as a 32-bit process on
			// 64-bit Windows.
			RegistryView view = RegistryView.Registry64;
			using (RegistryKey registryKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view).OpenSubKey(StringDecoder.iaa(-1818511614)))
			{
				if (registryKey != null)
				{
					object revisionValue = registryKey.GetValue(StringDecoder.iaa(-1818511651));
					if (revisionValue != null)
					{
						try
						{
							revision = Convert.ToInt32(revisionValue);
						}
						catch
						{
							revision = -1;
						}
					}
					object displayValue = registryKey.GetValue(StringDecoder.iaa(-1818511673));
					if (displayValue != null)
					{
						displayVersion = displayValue.ToString();
					}
					// The second value is read only when the first display version is missing or
					// blank.
					if (string.IsNullOrWhiteSpace(displayVersion))
					{
						object releaseValue = registryKey.GetValue(StringDecoder.iaa(-1818511620));
						if (releaseValue != null)
						{
							displayVersion = releaseValue.ToString();
						}
					}
					// Build, major and minor are read from the registry only when RtlGetVersion
					// gave no build; the parsed minor does not reach the report.
					if (build <= 0)
					{
						object buildValue = registryKey.GetValue(StringDecoder.iaa(-1818511636));
						if (buildValue != null)
						{
							int parsedBuild = 0;
							if (int.TryParse(buildValue.ToString(), out parsedBuild))
							{
								build = parsedBuild;
							}
						}
						object majorValue = registryKey.GetValue(StringDecoder.iaa(-1818511739));
						object minorValue = registryKey.GetValue(StringDecoder.iaa(-1818511707));
						if (majorValue != null && minorValue != null)
						{
							int parsedMajor = 0;
							int parsedMinor = 0;
							if (int.TryParse(majorValue.ToString(), out parsedMajor))
							{
								major = parsedMajor;
							}
							int.TryParse(minorValue.ToString(), out parsedMinor);
						}
					}
				}
			}
		}
		catch
		{
		}
		string result = StringDecoder.iaa(-1818512676);
		// Major 10 with build 22000 or above picks the first label, any other major 10 the second,
		// anything else keeps the default.
		if (major == 10 && build >= 22000)
		{
			result = StringDecoder.iaa(-1818511803);
		}
		else if (major == 10)
		{
			result = StringDecoder.iaa(-1818511754);
		}
		// Example: build 19045 with revision 3803 gives the build joined to the revision by a
		// fixed separator; with no known revision only the build number is shown.
		string buildText = (revision >= 0 && build > 0) ? (build.ToString() + StringDecoder.iaa(-1818531642) + revision.ToString()) : build.ToString();
		string displayText = string.IsNullOrWhiteSpace(displayVersion) ? string.Empty : (StringDecoder.iaa(-1818538311) + displayVersion);
		// With a known revision, the revision is appended once more after the build text.
		if (revision >= 0)
		{
			return result + displayText + StringDecoder.iaa(-1818511769) + buildText + StringDecoder.iaa(-1818511768) + revision.ToString();
		}
		return result + displayText + StringDecoder.iaa(-1818511769) + buildText + StringDecoder.iaa(-1818531783);
	}

	/// <summary>
	/// Returns (major, minor, build, revision): the first three come only from RtlGetVersion and
	/// are zero when it fails; revision comes from the registry and is -1 when missing or
	/// unreadable.
	/// </summary>
	internal static Tuple<int, int, int, int> GetWindowsVersionParts()
	{
		int revision = -1;
		int major = 0;
		int minor = 0;
		int build = 0;
		try
		{
			AppEnvironment.OsVersionInfo versionInfo = default(AppEnvironment.OsVersionInfo);
			versionInfo.StructSize = Marshal.SizeOf(typeof(AppEnvironment.OsVersionInfo));
			if (AppEnvironment.RtlGetVersion(ref versionInfo) == 0)
			{
				major = versionInfo.MajorVersion;
				minor = versionInfo.MinorVersion;
				build = versionInfo.BuildNumber;
			}
		}
		catch
		{
		}
		try
		{
			RegistryView view = RegistryView.Registry64;
			using (RegistryKey registryKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view).OpenSubKey(StringDecoder.iaa(-1818511614)))
			{
				if (registryKey != null)
				{
					object value = registryKey.GetValue(StringDecoder.iaa(-1818511651));
					if (value != null)
					{
						int parsedRevision = -1;
						// Tries text parsing first, then Convert.ToInt32 for a value whose text
						// form does not parse.
						if (int.TryParse(value.ToString(), out parsedRevision))
						{
							revision = parsedRevision;
						}
						else
						{
							try
							{
								revision = Convert.ToInt32(value);
							}
							catch
							{
								revision = -1;
							}
						}
					}
				}
			}
		}
		catch
		{
		}
		return Tuple.Create<int, int, int, int>(major, minor, build, revision);
	}

	public static bool IsRecheckNeeded()
	{
		return AppEnvironment.recheckNeeded;
	}

	public static void SetRecheckNeeded(bool value)
	{
		AppEnvironment.recheckNeeded = value;
	}

	public static bool IsDownloadSucceeded()
	{
		return AppEnvironment.downloadSucceeded;
	}

	public static bool IsBitmapLoaded()
	{
		return AppEnvironment.bitmapLoaded;
	}

	public static bool HasPayload()
	{
		return AppEnvironment.payload != null && AppEnvironment.payload.Length != 0;
	}

	public static bool IsVersionAtLeast()
	{
		return AppEnvironment.versionAtLeast;
	}

	public static bool IsInError()
	{
		return AppEnvironment.inError;
	}

	public static bool IsBelowMinimum()
	{
		return AppEnvironment.belowMinimum;
	}

	public static bool IsBelowMaximum()
	{
		return AppEnvironment.belowMaximum;
	}

	/// <summary>Whether there is no application firmware to upload (end mode); nothing in the sources sets it.</summary>
	public static bool IsNoAppFirmware()
	{
		return AppEnvironment.noAppFirmware;
	}

	/// <summary>True while a mandatory software update is still running; nothing in the sources sets it.</summary>
	public static bool IsUpdateSyncRunning()
	{
		return AppEnvironment.updateSyncRunning;
	}

	/// <summary>Appends a run's outcome, with its time, to the named file in the temp folder.</summary>
	public static void AddResultLine(string fileName, bool result)
	{
		// Local time in a fixed format, then True or False; the file is created if missing and
		// otherwise appended to.
		File.AppendAllText(Path.Combine(AppEnvironment.GetTempFolder(), fileName), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + result.ToString() + Environment.NewLine);
	}

	/// <summary>
	/// Returns the accumulated log and empties it, so each call sees only text added since the
	/// previous one.
	/// </summary>
	public static string ReadAndClearMessage()
	{
		string log = AppEnvironment.Status.Log;
		AppEnvironment.Status.Log = string.Empty;
		return log;
	}

	internal static bool IsVersionNewerThan(Version current, string candidate)
	{
		bool result = false;
		try
		{
			string[] parts = candidate.Split(new char[]
			{
				'.'
			});
			Version candidateVersion = new Version(int.Parse(parts[0]), int.Parse(parts[1]), int.Parse(parts[2]), int.Parse(parts[3]));
			result = (candidateVersion.CompareTo(current) > 0);
		}
		catch
		{
		}
		return result;
	}

	/// <summary>
	/// Compares only the first two parts, each weighted as major*100 + minor. Example: base 3.5 is
	/// 305 and other 3.12 is 312, so other is newer. orEqual also accepts equal values; parse
	/// errors return false.
	/// </summary>
	private static bool IsMajorMinorNewer(string baseVersion, string otherVersion, bool orEqual)
	{
		bool result = false;
		try
		{
			string[] baseParts = baseVersion.Split(new char[]
			{
				'.'
			});
			ushort baseMajor = Convert.ToUInt16(baseParts[0]);
			ushort baseMinor = Convert.ToUInt16(baseParts[1]);
			uint baseValue = (uint)(baseMajor * 100 + baseMinor);
			string[] otherParts = otherVersion.Split(new char[]
			{
				'.'
			});
			ushort otherMajor = Convert.ToUInt16(otherParts[0]);
			ushort otherMinor = Convert.ToUInt16(otherParts[1]);
			uint otherValue = (uint)(otherMajor * 100 + otherMinor);
			if (!orEqual)
			{
				result = (otherValue > baseValue);
			}
			else
			{
				result = (otherValue >= baseValue);
			}
		}
		catch
		{
		}
		return result;
	}

	/// <summary>
	/// Strict less-than using System.Version; unparsable text is logged to Status.Log and returns
	/// false, which callers read as not lower.
	/// </summary>
	private static bool IsVersionLower(string version, string limit)
	{
		bool result = false;
		try
		{
			Version versionValue = new Version(version);
			Version limitValue = new Version(limit);
			result = (versionValue.CompareTo(limitValue) < 0);
		}
		catch (Exception ex)
		{
			AppEnvironment.Status.Log += StringDecoder.iaa(-1818511841) + version + StringDecoder.iaa(-1818511818) + limit + Environment.NewLine;
			AppEnvironment.Status.Log += StringDecoder.iaa(-1818512896) + ex.ToString() + Environment.NewLine;
		}
		return result;
	}

	/// <summary>
	/// Probes a download only when CanRun is true and records success in downloadSucceeded, which
	/// is also returned; when CanRun is false the previous value is returned unchanged.
	/// </summary>
	internal static bool TryCheckDownload(string url, out string message)
	{
		message = string.Empty;
		try
		{
			if (AppEnvironment.CanRun())
			{
				string downloadMessage;
				AppEnvironment.downloadSucceeded = (AppEnvironment.DownloadBytes(url, out downloadMessage, string.Empty, false) != null);
				if (!string.IsNullOrEmpty(downloadMessage))
				{
					message = StringDecoder.iaa(-1818511837) + AppEnvironment.downloadSucceeded.ToString() + StringDecoder.iaa(-1818511935) + downloadMessage;
				}
			}
		}
		catch (Exception ex)
		{
			message = message + StringDecoder.iaa(-1818511925) + url + StringDecoder.iaa(-1818511987) + ex.ToString();
		}
		return AppEnvironment.downloadSucceeded;
	}

	/// <summary>
	/// Returns the downloaded bytes or null; an empty url returns null with no message. Relative
	/// urls resolve against UpdateServer, and detailed chooses whether a web error is reported in
	/// full or by its message only.
	/// </summary>
	public static byte[] DownloadBytes(string url, out string message, string reserved, bool detailed)
	{
		byte[] result = null;
		message = string.Empty;
		try
		{
			if (!string.IsNullOrEmpty(url))
			{
				// Attaches ValidateServerCertificate to the process-wide callback, so it applies
				// to every HTTPS request in the process, not only this one.
				ServicePointManager.ServerCertificateValidationCallback = (RemoteCertificateValidationCallback)Delegate.Combine(ServicePointManager.ServerCertificateValidationCallback, new RemoteCertificateValidationCallback(AppEnvironment.ValidateServerCertificate));
				ServicePointManager.Expect100Continue = true;
				using (WebClient webClient = new WebClient())
				{
					webClient.BaseAddress = AppEnvironment.UpdateServer;
					// DownloadData blocks until the whole response is read.
					result = webClient.DownloadData(url);
				}
			}
		}
		catch (WebException arg)
		{
			if (detailed)
			{
				message = message + StringDecoder.iaa(-1818511945) + url + Environment.NewLine + arg.ToString();
			}
			else
			{
				message = message + StringDecoder.iaa(-1818512044) + url + StringDecoder.iaa(-1818538311) + arg.Message;
			}
		}
		catch (Exception arg2)
		{
			message = message + StringDecoder.iaa(-1818511945) + url + Environment.NewLine + arg2.ToString();
		}
		return result;
	}

	/// <summary>
	/// Downloads an XML manifest into the caller's DataSet and returns true only when its version
	/// column is newer than currentVersion. A probe on a rewritten address decides which address
	/// the manifest is fetched from. An optional image goes into Status.Image, and its failure does
	/// not change the result. Any unexpected error sets recheckNeeded and clears the image.
	/// </summary>
	public static bool LoadUpdateManifest(DataSet dataSet, string url, Version currentVersion)
	{
		bool result = false;
		try
		{
			AppEnvironment.Status.Log = AppEnvironment.Status.Log + StringDecoder.iaa(-1818512056) + Environment.NewLine;
			if (dataSet == null)
			{
				return false;
			}
			string message = string.Empty;
			// The probe's address is url with a fixed part replaced.
			AppEnvironment.TryCheckDownload(url.Replace(StringDecoder.iaa(-1818512105), StringDecoder.iaa(-1818512127)), out message);
			if (!string.IsNullOrEmpty(message))
			{
				AppEnvironment.Status.Log += message + Environment.NewLine;
			}
			if (AppEnvironment.downloadSucceeded)
			{
				AppEnvironment.Status.Log += StringDecoder.iaa(-1818512068) + Environment.NewLine;
				// After a successful probe, the manifest address itself is rewritten before
				// download.
				url = url.Replace(StringDecoder.iaa(-1818512187), StringDecoder.iaa(-1818512184));
			}
			byte[] manifestBytes = AppEnvironment.DownloadBytes(url, out message, string.Empty, false);
			if (!string.IsNullOrEmpty(message))
			{
				AppEnvironment.Status.Log += message + Environment.NewLine;
			}
			if (manifestBytes != null && manifestBytes.Length != 0)
			{
				string manifestText = Encoding.ASCII.GetString(manifestBytes);
				if (!string.IsNullOrEmpty(manifestText))
				{
					AppEnvironment.Status.Log = AppEnvironment.Status.Log + StringDecoder.iaa(-1818512133) + Environment.NewLine;
					DataRow dataRow = null;
					try
					{
						// Locks the DataSet so other code that locks it does not see it
						// half-filled while it is cleared and reloaded; the lock is released in
						// finally even when parsing fails.
						Monitor.Enter(dataSet);
						dataSet.Clear();
						using (StringReader stringReader = new StringReader(manifestText))
						{
							dataSet.ReadXml(stringReader);
						}
						// Only the first row of the fixed table is used; a missing or empty table
						// throws and is logged, leaving dataRow null.
						dataRow = dataSet.Tables[StringDecoder.iaa(-1818512201)].Rows[0];
					}
					catch (Exception ex)
					{
						AppEnvironment.Status.Log = AppEnvironment.Status.Log + StringDecoder.iaa(-1818512218) + ex.ToString() + Environment.NewLine;
					}
					finally
					{
						Monitor.Exit(dataSet);
					}
					if (dataRow != null)
					{
						// A DBNull version cell fails this cast and lands in the outer catch,
						// which sets recheckNeeded.
						string versionText = (string)dataRow[StringDecoder.iaa(-1818512263)];
						if (!string.IsNullOrEmpty(versionText) && AppEnvironment.IsVersionNewerThan(currentVersion, versionText))
						{
							string imageUrl = string.Empty;
							try
							{
								// The image column is optional: DBNull or empty text only logs and
								// continues.
								if (dataRow[StringDecoder.iaa(-1818512277)] != DBNull.Value && !string.IsNullOrEmpty((string)dataRow[StringDecoder.iaa(-1818512277)]))
								{
									imageUrl = (string)dataRow[StringDecoder.iaa(-1818512277)];
									string imageMessage = string.Empty;
									byte[] imageBytes = AppEnvironment.DownloadBytes(imageUrl, out imageMessage, string.Empty, false);
									if (!string.IsNullOrEmpty(imageMessage))
									{
										AppEnvironment.Status.Log += imageMessage + Environment.NewLine;
									}
									if (imageBytes != null)
									{
										MemoryStream memoryStream = new MemoryStream(imageBytes);
										try
										{
											// A copy, because a bitmap read from a stream needs that stream for as long as it lives.
											using (Bitmap decoded = new Bitmap(memoryStream))
											{
												AppEnvironment.Status.Image = new Bitmap(decoded);
											}
											AppEnvironment.Status.Log = AppEnvironment.Status.Log + StringDecoder.iaa(-1818512380) + Environment.NewLine;
										}
										finally
										{
											((IDisposable)memoryStream).Dispose();
										}
									}
								}
								else
								{
									AppEnvironment.Status.Log = AppEnvironment.Status.Log + StringDecoder.iaa(-1818522667) + Environment.NewLine;
								}
							}
							catch (Exception ex2)
							{
								AppEnvironment.Status.Log = string.Concat(new string[]
								{
									AppEnvironment.Status.Log,
									StringDecoder.iaa(-1818522655),
									imageUrl,
									StringDecoder.iaa(-1818511987),
									ex2.ToString(),
									Environment.NewLine
								});
							}
							// Reached even when the image failed, since the newer version alone
							// decides the result.
							result = true;
							AppEnvironment.Status.Log = AppEnvironment.Status.Log + StringDecoder.iaa(-1818522705) + Environment.NewLine;
						}
						else
						{
							AppEnvironment.Status.Log = AppEnvironment.Status.Log + StringDecoder.iaa(-1818522758) + Environment.NewLine;
						}
					}
				}
			}
			else
			{
				AppEnvironment.Status.Log = AppEnvironment.Status.Log + StringDecoder.iaa(-1818522817) + Environment.NewLine;
			}
		}
		catch (Exception ex3)
		{
			result = false;
			AppEnvironment.recheckNeeded = true;
			AppEnvironment.Status.Image = null;
			AppEnvironment.Status.Log = string.Concat(new string[]
			{
				AppEnvironment.Status.Log,
				StringDecoder.iaa(-1818522908),
				url,
				StringDecoder.iaa(-1818511987),
				ex3.ToString(),
				Environment.NewLine
			});
		}
		return result;
	}

	/// <summary>
	/// The expected name is folder, a fixed separator and fileName, uppercased, or fileName alone
	/// when folder is empty. The first entry matching it case-insensitively is copied to data; an
	/// empty archive, no match or a read error gives false.
	/// </summary>
	public static bool TryGetArchiveEntry(string folder, string fileName, out byte[] data)
	{
		bool result = false;
		data = null;
		string entryName = (folder + StringDecoder.iaa(-1818526728) + fileName).ToUpper();
		if (string.IsNullOrEmpty(folder))
		{
			entryName = fileName.ToUpper();
		}
		try
		{
			if (AppEnvironment.archiveBytes != null && AppEnvironment.archiveBytes.Length != 0)
			{
				using (MemoryStream memoryStream = new MemoryStream(AppEnvironment.archiveBytes))
				{
					using (ZipArchive zipArchive = new ZipArchive(memoryStream, ZipArchiveMode.Read))
					{
						foreach (ZipArchiveEntry zipArchiveEntry in zipArchive.Entries)
						{
							// The case-sensitive Contains check must pass as well; with an empty
							// folder it always does.
							if (zipArchiveEntry.FullName.Contains(folder) && zipArchiveEntry.FullName.ToUpper() == entryName)
							{
								using (MemoryStream entryStream = new MemoryStream())
								{
									using (Stream stream = zipArchiveEntry.Open())
									{
										stream.CopyTo(entryStream);
										data = entryStream.ToArray();
										result = true;
									}
								}
								break;
							}
						}
					}
				}
			}
		}
		catch (Exception ex)
		{
			AppEnvironment.Status.Log = AppEnvironment.Status.Log + StringDecoder.iaa(-1818522998) + ex.ToString() + Environment.NewLine;
			result = false;
		}
		return result;
	}

	/// <summary>
	/// Reads the entries under prefix from archiveBytes: manifest, image, config and license
	/// entries are recognized by fixed names after the prefix, and config and license bytes go
	/// straight into Status. The manifest's first row sets versionAtLeast and decides whether the
	/// image is decoded into Status.Image. Returns true whenever that row was read, even when no
	/// update applies; each failure logs and sets inError, and an unexpected error also clears
	/// Status, payload and the image.
	/// </summary>
	public static bool LoadArchiveManifest(DataSet dataSet, string prefix, string version)
	{
		// Reset first, so an early return never leaves the flag from a previous call.
		AppEnvironment.bitmapLoaded = false;
		bool result = false;
		try
		{
			AppEnvironment.Status.Log = AppEnvironment.Status.Log + StringDecoder.iaa(-1818523041) + Environment.NewLine;
			if (dataSet == null || string.IsNullOrEmpty(prefix) || string.IsNullOrEmpty(version))
			{
				AppEnvironment.Status.Log = AppEnvironment.Status.Log + StringDecoder.iaa(-1818523033) + ((dataSet != null) ? dataSet.ToString() : null) + ((dataSet == null) ? StringDecoder.iaa(-1818523075) : (StringDecoder.iaa(-1818523123) + prefix + StringDecoder.iaa(-1818526728) + version + StringDecoder.iaa(-1818531783) + Environment.NewLine));
				AppEnvironment.inError = true;
			}
			else
			{
				if (AppEnvironment.archiveBytes != null)
				{
					if (AppEnvironment.archiveBytes.Length != 0)
					{
						string manifestText = string.Empty;
						byte[] imageBytes = null;
						using (MemoryStream memoryStream = new MemoryStream(AppEnvironment.archiveBytes))
						{
							using (ZipArchive zipArchive = new ZipArchive(memoryStream, ZipArchiveMode.Read))
							{
								foreach (ZipArchiveEntry zipArchiveEntry in zipArchive.Entries)
								{
									// Contains is a coarse filter; each candidate is then matched
									// exactly against prefix plus one of four fixed names.
									if (zipArchiveEntry.FullName.Contains(prefix))
									{
										using (MemoryStream entryStream = new MemoryStream())
										{
											using (Stream stream = zipArchiveEntry.Open())
											{
												stream.CopyTo(entryStream);
												string fullName = zipArchiveEntry.FullName;
												if (fullName == prefix + StringDecoder.iaa(-1818512105))
												{
													manifestText = Encoding.ASCII.GetString(entryStream.ToArray());
												}
												else if (fullName == prefix + StringDecoder.iaa(-1818523104))
												{
													imageBytes = entryStream.ToArray();
												}
												else if (fullName == prefix + StringDecoder.iaa(-1818523182))
												{
													AppEnvironment.Status.ConfigBytes = entryStream.ToArray();
												}
												else if (fullName == prefix + StringDecoder.iaa(-1818523146))
												{
													AppEnvironment.Status.LicenseBytes = entryStream.ToArray();
												}
											}
										}
									}
								}
							}
						}
						if (!string.IsNullOrEmpty(manifestText))
						{
							AppEnvironment.Status.Log = AppEnvironment.Status.Log + StringDecoder.iaa(-1818523155) + Environment.NewLine;
							DataRow dataRow = null;
							try
							{
								// Reset, unlike Clear, also drops tables and schema left from a
								// previous manifest, so ReadXml builds them afresh.
								dataSet.Reset();
								using (StringReader stringReader = new StringReader(manifestText))
								{
									dataSet.ReadXml(stringReader);
								}
								manifestText = null;
								dataRow = dataSet.Tables[StringDecoder.iaa(-1818512201)].Rows[0];
							}
							catch (Exception ex)
							{
								AppEnvironment.Status.Log = AppEnvironment.Status.Log + StringDecoder.iaa(-1818523206) + ex.ToString() + Environment.NewLine;
								AppEnvironment.inError = true;
							}
							if (dataRow != null)
							{
								string versionText = (string)dataRow[StringDecoder.iaa(-1818512263)];
								try
								{
									// True when version is at least the manifest's value in the
									// fixed column, compared by major.minor.
									AppEnvironment.versionAtLeast = AppEnvironment.IsMajorMinorNewer((string)dataRow[StringDecoder.iaa(-1818523271)], version, true);
									AppEnvironment.Status.Log = AppEnvironment.Status.Log + StringDecoder.iaa(-1818523369) + AppEnvironment.versionAtLeast.ToString() + Environment.NewLine;
								}
								catch
								{
									AppEnvironment.WriteLog(StringDecoder.iaa(-1818523336));
								}
								// Unless version equals a fixed value, an empty or not-newer
								// manifest version means no update: that only logs and the image
								// is skipped. Example: version 2.3 against manifest 2.3 is not
								// newer and stops here.
								if (!version.Equals(StringDecoder.iaa(-1818523497)) && (string.IsNullOrEmpty(versionText) || !AppEnvironment.IsMajorMinorNewer(version, versionText, false)))
								{
									AppEnvironment.Status.Log = string.Concat(new string[]
									{
										AppEnvironment.Status.Log,
										StringDecoder.iaa(-1818521630),
										version,
										StringDecoder.iaa(-1818521685),
										versionText,
										StringDecoder.iaa(-1818531783),
										Environment.NewLine
									});
								}
								else
								{
									try
									{
										if (imageBytes != null)
										{
											MemoryStream imageStream = new MemoryStream(imageBytes);
											try
											{
												using (Bitmap decoded = new Bitmap(imageStream))
												{
													AppEnvironment.Status.Image = new Bitmap(decoded);
												}
												AppEnvironment.Status.Log = AppEnvironment.Status.Log + StringDecoder.iaa(-1818523510) + Environment.NewLine;
											}
											finally
											{
												((IDisposable)imageStream).Dispose();
											}
											imageBytes = null;
										}
										else
										{
											AppEnvironment.Status.Log = AppEnvironment.Status.Log + StringDecoder.iaa(-1818523580) + Environment.NewLine;
										}
									}
									catch (Exception ex2)
									{
										AppEnvironment.Status.Log = AppEnvironment.Status.Log + StringDecoder.iaa(-1818523631) + ex2.ToString() + Environment.NewLine;
									}
									// Set even when no image existed or decoding failed, marking
									// that the update branch was taken.
									AppEnvironment.bitmapLoaded = true;
									AppEnvironment.Status.Log = AppEnvironment.Status.Log + StringDecoder.iaa(-1818521642) + Environment.NewLine;
								}
								// True once the row was read, whichever branch ran.
								result = true;
							}
							else
							{
								AppEnvironment.Status.Log = AppEnvironment.Status.Log + StringDecoder.iaa(-1818521787) + Environment.NewLine;
								AppEnvironment.inError = true;
								AppEnvironment.Status.ConfigBytes = null;
							}
						}
						else
						{
							AppEnvironment.Status.Log = AppEnvironment.Status.Log + StringDecoder.iaa(-1818521850) + Environment.NewLine;
							AppEnvironment.inError = true;
							AppEnvironment.Status.ConfigBytes = null;
						}
					}
					else
					{
						AppEnvironment.Status.Log = AppEnvironment.Status.Log + StringDecoder.iaa(-1818521893) + Environment.NewLine;
						AppEnvironment.inError = true;
					}
				}
				else
				{
					AppEnvironment.Status.Log = AppEnvironment.Status.Log + StringDecoder.iaa(-1818521971) + Environment.NewLine;
					AppEnvironment.inError = true;
				}
			}
		}
		catch (Exception ex3)
		{
			AppEnvironment.bitmapLoaded = false;
			AppEnvironment.Status.Log = AppEnvironment.Status.Log + StringDecoder.iaa(-1818522998) + ex3.ToString() + Environment.NewLine;
			AppEnvironment.inError = true;
			AppEnvironment.Status.Image = null;
			AppEnvironment.Status.ConfigBytes = null;
			AppEnvironment.Status.LicenseBytes = null;
			AppEnvironment.payload = null;
		}
		return result;
	}

	/// <summary>
	/// Probes a rewritten fixed address, then downloads from the fixed address, itself rewritten if
	/// the probe worked, into payload and unpacks it into archiveBytes. recheckNeeded ends up set
	/// whenever the result is false. message collects each step's text for the caller instead of
	/// Status.Log.
	/// </summary>
	public static bool TryLoadRemotePayload(out string message)
	{
		string text = string.Empty;
		message = string.Empty;
		bool flag = false;
		try
		{
			message = message + StringDecoder.iaa(-1818522037) + Environment.NewLine;
			string url = StringDecoder.iaa(-1818522088);
			AppEnvironment.TryCheckDownload(url.Replace(StringDecoder.iaa(-1818522169), StringDecoder.iaa(-1818512127)), out text);
			if (!string.IsNullOrEmpty(text))
			{
				message = message + text + Environment.NewLine;
			}
			if (AppEnvironment.downloadSucceeded)
			{
				message = message + StringDecoder.iaa(-1818522137) + Environment.NewLine;
				url = url.Replace(StringDecoder.iaa(-1818522189), StringDecoder.iaa(-1818522202));
			}
			AppEnvironment.payload = AppEnvironment.DownloadBytes(url, out text, string.Empty, false);
			if (!string.IsNullOrEmpty(text))
			{
				message = message + text + Environment.NewLine;
			}
			flag = AppEnvironment.HasPayload();
			// When the unpack runs and fails, archiveBytes is cleared too, because
			// TryUnpackPayload nulls its out argument first; with no payload the call is skipped
			// and the previous archive stays.
			flag = (flag && AppEnvironment.TryUnpackPayload(StringDecoder.iaa(-1818522169), AppEnvironment.payload, out AppEnvironment.archiveBytes, out text));
			if (!string.IsNullOrEmpty(text))
			{
				message = message + text + Environment.NewLine;
			}
			AppEnvironment.recheckNeeded = !flag;
		}
		catch (Exception ex)
		{
			AppEnvironment.recheckNeeded = true;
			message = message + StringDecoder.iaa(-1818522287) + ex.ToString() + Environment.NewLine;
			AppEnvironment.payload = null;
			AppEnvironment.archiveBytes = null;
		}
		return flag;
	}

	/// <summary>
	/// Same flow as TryLoadRemotePayload without the probe: one fixed address, and a different
	/// fixed name passed to the unpacker for its messages.
	/// </summary>
	public static bool TryLoadDefaultPayload(out string message)
	{
		string text = string.Empty;
		message = string.Empty;
		bool flag = false;
		try
		{
			message = message + StringDecoder.iaa(-1818522269) + Environment.NewLine;
			AppEnvironment.payload = AppEnvironment.DownloadBytes(StringDecoder.iaa(-1818522318), out text, string.Empty, false);
			if (!string.IsNullOrEmpty(text))
			{
				message = message + text + Environment.NewLine;
			}
			flag = AppEnvironment.HasPayload();
			flag = (flag && AppEnvironment.TryUnpackPayload(StringDecoder.iaa(-1818522374), AppEnvironment.payload, out AppEnvironment.archiveBytes, out text));
			if (!string.IsNullOrEmpty(text))
			{
				message = message + text + Environment.NewLine;
			}
			AppEnvironment.recheckNeeded = !flag;
		}
		catch (Exception ex)
		{
			AppEnvironment.recheckNeeded = true;
			message = message + StringDecoder.iaa(-1818522287) + ex.ToString() + Environment.NewLine;
			AppEnvironment.payload = null;
			AppEnvironment.archiveBytes = null;
		}
		return flag;
	}

	/// <summary>
	/// Fallback from a local file, run only while recheckNeeded is set, so it does nothing after a
	/// successful remote load; it unpacks the file and then reads the archive manifest. File read
	/// errors are not caught here and reach the caller.
	/// </summary>
	public static bool TryLoadLocalPayload(string path)
	{
		bool result = false;
		string text = string.Empty;
		if (AppEnvironment.recheckNeeded && !string.IsNullOrEmpty(path) && File.Exists(path))
		{
			AppEnvironment.payload = File.ReadAllBytes(path);
			AppEnvironment.Status.Log = AppEnvironment.Status.Log + StringDecoder.iaa(-1818522471) + Environment.NewLine;
			AppEnvironment.Status.Log = string.Concat(new string[]
			{
				AppEnvironment.Status.Log,
				StringDecoder.iaa(-1818522452),
				path,
				StringDecoder.iaa(-1818511769),
				AppEnvironment.payload.Length.ToString(),
				StringDecoder.iaa(-1818522535),
				Environment.NewLine
			});
			// Cleared as soon as the file is read, so a second call does nothing even when
			// unpacking then fails.
			AppEnvironment.recheckNeeded = false;
			if (AppEnvironment.HasPayload())
			{
				result = AppEnvironment.TryUnpackPayload(StringDecoder.iaa(-1818522169), AppEnvironment.payload, out AppEnvironment.archiveBytes, out text);
				if (!string.IsNullOrEmpty(text))
				{
					AppEnvironment.Status.Log = AppEnvironment.Status.Log + text + Environment.NewLine;
				}
				if (result)
				{
					result = AppEnvironment.TryReadArchiveManifest(out text);
					if (!string.IsNullOrEmpty(text))
					{
						AppEnvironment.Status.Log = AppEnvironment.Status.Log + text + Environment.NewLine;
					}
				}
			}
			else
			{
				AppEnvironment.Status.Log = AppEnvironment.Status.Log + StringDecoder.iaa(-1818522545) + path + Environment.NewLine;
				AppEnvironment.inError = true;
			}
		}
		return result;
	}

	public static bool TryReadArchiveManifest(out string message)
	{
		bool result = false;
		message = string.Empty;
		string manifestText = string.Empty;
		try
		{
			if (AppEnvironment.archiveBytes != null && AppEnvironment.archiveBytes.Length != 0)
			{
				using (MemoryStream memoryStream = new MemoryStream(AppEnvironment.archiveBytes))
				{
					using (ZipArchive zipArchive = new ZipArchive(memoryStream, ZipArchiveMode.Read))
					{
						foreach (ZipArchiveEntry zipArchiveEntry in zipArchive.Entries)
						{
							if (zipArchiveEntry.FullName.Contains(StringDecoder.iaa(-1818522599)))
							{
								using (MemoryStream entryStream = new MemoryStream())
								{
									using (Stream stream = zipArchiveEntry.Open())
									{
										stream.CopyTo(entryStream);
										manifestText = Encoding.ASCII.GetString(entryStream.ToArray());
									}
								}
								// Only the first matching entry is read.
								break;
							}
						}
					}
				}
			}
			else
			{
				message = message + StringDecoder.iaa(-1818522616) + Environment.NewLine;
				AppEnvironment.inError = true;
			}
			if (!string.IsNullOrEmpty(manifestText))
			{
				DataRow dataRow = null;
				try
				{
					DataSet dataSet = new DataSet(StringDecoder.iaa(-1818524684));
					dataSet.Clear();
					using (StringReader stringReader = new StringReader(manifestText))
					{
						dataSet.ReadXml(stringReader);
					}
					manifestText = null;
					dataRow = dataSet.Tables[StringDecoder.iaa(-1818512201)].Rows[0];
				}
				catch (Exception ex)
				{
					message = message + StringDecoder.iaa(-1818524703) + ex.ToString() + Environment.NewLine;
					AppEnvironment.inError = true;
				}
				if (dataRow != null)
				{
					try
					{
						string minimumVersion = (string)dataRow[StringDecoder.iaa(-1818524760)];
						string maximumVersion = (string)dataRow[StringDecoder.iaa(-1818524838)];
						// An empty value and a DBNull cell, which fails the cast and reaches the
						// catch, both count as errors.
						if (string.IsNullOrEmpty(minimumVersion) || string.IsNullOrEmpty(maximumVersion))
						{
							message += StringDecoder.iaa(-1818524804);
							AppEnvironment.inError = true;
						}
						else if (AppEnvironment.IsVersionLower(maximumVersion, minimumVersion))
						{
							message = message + StringDecoder.iaa(-1818524924) + maximumVersion + StringDecoder.iaa(-1818543108) + minimumVersion + StringDecoder.iaa(-1818531783);
							AppEnvironment.inError = true;
						}
						else
						{
							string assemblyVersion = AppEnvironment.GetAssemblyVersion();
							AppEnvironment.belowMinimum = AppEnvironment.IsVersionLower(assemblyVersion, minimumVersion);
							AppEnvironment.belowMaximum = AppEnvironment.IsVersionLower(assemblyVersion, maximumVersion);
							// Copies any text IsVersionLower logged to Status.Log into message;
							// Status.Log itself is left as it is.
							if (!string.IsNullOrEmpty(AppEnvironment.Status.Log))
							{
								message += AppEnvironment.Status.Log;
							}
							result = true;
						}
					}
					catch
					{
						message += StringDecoder.iaa(-1818524956);
						AppEnvironment.inError = true;
					}
				}
				else
				{
					message += StringDecoder.iaa(-1818525092);
					AppEnvironment.inError = true;
				}
			}
			else
			{
				message = message + StringDecoder.iaa(-1818525154) + Environment.NewLine;
				AppEnvironment.inError = true;
			}
		}
		catch (Exception ex2)
		{
			// Both flags are cleared so callers do not act on half-updated values after a failure.
			AppEnvironment.belowMaximum = false;
			AppEnvironment.belowMinimum = false;
			AppEnvironment.inError = true;
			message = message + StringDecoder.iaa(-1818525223) + ex2.ToString() + Environment.NewLine;
		}
		return result;
	}

	/// <summary>
	/// Removes two fixed markers and puts a line break before each occurrence of a third; a null
	/// text throws.
	/// </summary>
	public static string StripMarkers(string text)
	{
		text = text.Replace(StringDecoder.iaa(-1818495974), string.Empty);
		text = text.Replace(StringDecoder.iaa(-1818535833), string.Empty);
		text = text.Replace(StringDecoder.iaa(-1818533263), Environment.NewLine + StringDecoder.iaa(-1818533263));
		return text;
	}

	/// <summary>
	/// Checks and unwraps a packed buffer: it skips the header and salt, compares the signature,
	/// reads the checksum and then the rest as body, verifies the checksum over the body, XORs the
	/// body with a fixed key string, then decompresses it with GZip. The first failed step returns
	/// false with a message, and unpacked stays null unless every step succeeds. name only labels
	/// messages; a null data throws, as these reads are outside any try.
	/// </summary>
	internal static bool TryUnpackPayload(string name, byte[] data, out byte[] unpacked, out string message)
	{
		unpacked = null;
		message = string.Empty;
		byte[] signature = null;
		byte[] checksum = null;
		byte[] body = null;
		using (MemoryStream memoryStream = new MemoryStream(data))
		{
			using (BinaryReader binaryReader = new BinaryReader(memoryStream))
			{
				// ReadBytes returns fewer bytes at the end of the stream instead of throwing, so a
				// short buffer reaches the signature comparison with a shorter signature.
				binaryReader.ReadBytes(AppEnvironment.headerLength);
				binaryReader.ReadBytes(AppEnvironment.saltLength);
				signature = binaryReader.ReadBytes(AppEnvironment.signatureLength);
				string signatureText = Encoding.ASCII.GetString(signature);
				if (signatureText != AppEnvironment.payloadSignature)
				{
					message = string.Concat(new string[]
					{
						StringDecoder.iaa(-1818525292),
						name,
						Environment.NewLine,
						StringDecoder.iaa(-1818525260),
						AppEnvironment.payloadSignature,
						StringDecoder.iaa(-1818531783),
						Environment.NewLine,
						StringDecoder.iaa(-1818525355)
					});
					// Lists each received signature byte in the message so a mismatch can be
					// inspected.
					char[] signatureChars = signatureText.ToCharArray();
					for (int i = 0; i < signatureChars.Length; i++)
					{
						char c = signatureChars[i];
						message = string.Concat(new string[]
						{
							message,
							StringDecoder.iaa(-1818543544),
							Convert.ToByte(c).ToString(StringDecoder.iaa(-1818509757)),
							StringDecoder.iaa(-1818543504)
						});
					}
					return false;
				}
				checksum = binaryReader.ReadBytes(AppEnvironment.checksumLength);
				// Reads at most 112,640,000 bytes; anything beyond is ignored, and a buffer that
				// ends after the checksum gives an empty body.
				body = binaryReader.ReadBytes(112640000);
			}
		}
		// The checksum covers the still-encoded body, so it is checked before the XOR step.
		if (!ConstantTime.ConstantTimeEquals(new ChecksumCalculator().ComputeChecksumBytes(body, 0), checksum))
		{
			message = message + StringDecoder.iaa(-1818525361) + name + Environment.NewLine;
			return false;
		}
		int keyIndex = 0;
		byte[] decoded = new byte[body.Length];
		for (int j = 0; j < body.Length; j++)
		{
			// The key index wraps after 65 positions, so the key string must have at least 65
			// characters.
			decoded[j] = (byte)(body[j] ^ Convert.ToByte(StringDecoder.iaa(-1818512912)[keyIndex]));
			keyIndex++;
			if (keyIndex >= 65)
			{
				keyIndex = 0;
			}
		}
		try
		{
			using (MemoryStream decodedStream = new MemoryStream(decoded))
			{
				using (GZipStream gzipStream = new GZipStream(decodedStream, CompressionMode.Decompress))
				{
					byte[] buffer = new byte[112640000];
					int count = 0;
					int read;
					// Fills the fixed buffer until the stream is drained or the buffer is full,
					// then copies only the bytes read.
					while ((read = gzipStream.Read(buffer, count, buffer.Length - count)) > 0)
					{
						count += read;
					}
					// An empty decompression result counts as a failure.
					if (count > 0)
					{
						unpacked = new byte[count];
						Array.Copy(buffer, unpacked, count);
					}
					else
					{
						message = message + StringDecoder.iaa(-1818525421) + Environment.NewLine;
						return false;
					}
				}
			}
		}
		catch (Exception ex)
		{
			message = string.Concat(new string[]
			{
				message,
				StringDecoder.iaa(-1818525404),
				ex.ToString(),
				Environment.NewLine
			});
			return false;
		}
		return true;
	}

	/// <summary>
	/// Rejects input whose body would be 112,640,000 bytes or more, unpacks the rest, then either
	/// writes the bytes to destination as one file or, with isArchive, makes sure destination
	/// exists and extracts the zip. Example: a 112,640,153-byte input has a 112,640,000-byte body
	/// after the 153 header bytes and is refused. Exceptions are caught and reported in message.
	/// </summary>
	public static bool TrySavePayload(string name, byte[] data, string destination, out string message, bool isArchive)
	{
		bool result = true;
		message = string.Empty;
		try
		{
			// The 153 header bytes come off the total before the limit check.
			int bodyLength = data.Length - AppEnvironment.headerTotalLength;
			if (bodyLength >= 112640000)
			{
				result = false;
				message = string.Concat(new string[]
				{
					message,
					StringDecoder.iaa(-1818525496),
					name,
					StringDecoder.iaa(-1818525445),
					data.Length.ToString(),
					StringDecoder.iaa(-1818525545),
					112640000.ToString(),
					StringDecoder.iaa(-1818522535),
					Environment.NewLine
				});
			}
			else
			{
				message = message + StringDecoder.iaa(-1818525561) + name + Environment.NewLine;
				byte[] unpacked = null;
				string unpackMessage = string.Empty;
				bool flag = AppEnvironment.TryUnpackPayload(name, data, out unpacked, out unpackMessage);
				message += unpackMessage;
				if (flag && unpacked != null)
				{
					if (!isArchive)
					{
						message = string.Concat(new string[]
						{
							message,
							StringDecoder.iaa(-1818525527),
							unpacked.Length.ToString(),
							StringDecoder.iaa(-1818525608),
							destination,
							Environment.NewLine
						});
						File.WriteAllBytes(destination, unpacked);
					}
					else
					{
						if (!Directory.Exists(destination))
						{
							Directory.CreateDirectory(destination);
						}
						message = message + StringDecoder.iaa(-1818525622) + destination + Environment.NewLine;
						using (MemoryStream memoryStream = new MemoryStream(unpacked))
						{
							string extractLog;
							// Extraction goes to a fixed folder, overwriting existing files and
							// keeping entry paths, and its outcome becomes the result.
							result = AppEnvironment.TryExtractArchive(memoryStream, StringDecoder.iaa(-1818525679), true, false, out extractLog);
							message += extractLog;
						}
						message = string.Concat(new string[]
						{
							message,
							StringDecoder.iaa(-1818525682),
							destination,
							StringDecoder.iaa(-1818531791),
							unpacked.Length.ToString(),
							StringDecoder.iaa(-1818522535),
							Environment.NewLine
						});
					}
				}
				else
				{
					message = message + StringDecoder.iaa(-1818523700) + Environment.NewLine;
					result = false;
				}
			}
		}
		catch (Exception ex)
		{
			message = string.Concat(new string[]
			{
				message,
				StringDecoder.iaa(-1818523752),
				name,
				StringDecoder.iaa(-1818523815),
				destination,
				StringDecoder.iaa(-1818511987),
				ex.ToString(),
				Environment.NewLine
			});
			result = false;
		}
		return result;
	}

	/// <summary>
	/// Extracts each file entry into destinationFolder, using the bare file name when flatten is
	/// set and the full entry path otherwise. Directory entries, entries resolving outside the
	/// folder, and existing files when overwrite is off are logged and skipped. The archive takes
	/// ownership of stream and disposes it. Returns false only when an exception stops the
	/// extraction.
	/// </summary>
	public static bool TryExtractArchive(Stream stream, string destinationFolder, bool overwrite, bool flatten, out string log)
	{
		StringBuilder stringBuilder = new StringBuilder();
		try
		{
			using (ZipArchive zipArchive = new ZipArchive(stream, ZipArchiveMode.Read, false))
			{
				foreach (ZipArchiveEntry zipArchiveEntry in zipArchive.Entries)
				{
					// An empty Name marks a directory entry, which needs no file.
					if (string.IsNullOrEmpty(zipArchiveEntry.Name))
					{
						stringBuilder.AppendLine(StringDecoder.iaa(-1818523831) + zipArchiveEntry.FullName);
					}
					else
					{
						string fileName = flatten ? zipArchiveEntry.Name : zipArchiveEntry.FullName;
						string targetPath = Path.Combine(destinationFolder, fileName);
						// Rejects entry paths such as ../x, or absolute names, that resolve
						// outside the destination folder.
						if (!AppEnvironment.IsInsideFolder(destinationFolder, targetPath))
						{
							stringBuilder.AppendLine("Entry outside destination folder: " + zipArchiveEntry.FullName);
							continue;
						}
						string directoryName = Path.GetDirectoryName(targetPath);
						if (!string.IsNullOrEmpty(directoryName))
						{
							Directory.CreateDirectory(directoryName);
						}
						// Without overwrite an existing file is left untouched; with it,
						// ExtractToFile replaces the file.
						if (File.Exists(targetPath) && !overwrite)
						{
							stringBuilder.AppendLine(StringDecoder.iaa(-1818523887) + targetPath);
						}
						else
						{
							stringBuilder.AppendLine(StringDecoder.iaa(-1818523842) + zipArchiveEntry.FullName + StringDecoder.iaa(-1818523950) + targetPath);
							zipArchiveEntry.ExtractToFile(targetPath, overwrite);
						}
					}
				}
			}
			log = stringBuilder.ToString();
			return true;
		}
		catch (Exception ex)
		{
			stringBuilder.AppendLine(StringDecoder.iaa(-1818523961) + ex.Message);
			log = stringBuilder.ToString();
		}
		return false;
	}

	private static bool IsInsideFolder(string baseFolder, string path)
	{
		// Normalizes the base to a full path ending in a separator, so C:\data does not count as
		// containing C:\database\x; the comparison ignores case.
		string basePath = Path.GetFullPath(Path.Combine(baseFolder, "."));
		if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
		{
			basePath += Path.DirectorySeparatorChar;
		}
		return Path.GetFullPath(path).StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
	}

	/// <summary>
	/// XORs each byte with the key's characters in turn, wrapping at the key's end; applying it
	/// twice with the same key restores the input. A key character above 255 makes Convert.ToByte
	/// throw.
	/// </summary>
	public static void XorWithKey(byte[] data, string key, out byte[] result)
	{
		int keyIndex = 0;
		int dataIndex = 0;
		result = new byte[data.Length];
		for (int i = 0; i < data.Length; i++)
		{
			result[dataIndex] = (byte)(data[dataIndex] ^ Convert.ToByte(key[keyIndex]));
			dataIndex++;
			keyIndex++;
			if (keyIndex >= key.Length)
			{
				keyIndex = 0;
			}
		}
	}

	/// <summary>
	/// Eight characters, each picked independently from a fixed character set by one shared Random
	/// instance.
	/// </summary>
	private static string CreateRandomSuffix()
	{
		AppEnvironment.RandomCharSource source = new AppEnvironment.RandomCharSource();
		source.Rng = new Random();
		string chars = StringDecoder.iaa(-1818523925);
		return new string(Enumerable.Repeat<string>(chars, 8).Select(new Func<string, char>(source.PickRandomChar)).ToArray<char>());
	}

	/// <summary>
	/// Writes, in place of the text, its hash plus a random eight-character suffix, passed through
	/// KeyedEncoder with a fixed key and Base64-encoded; the file is overwritten. Empty or null
	/// text writes nothing.
	/// </summary>
	public static void SaveEncodedId(string text, string path)
	{
		if (!string.IsNullOrEmpty(text))
		{
			string hash = AppEnvironment.HashText(text);
			string suffix = AppEnvironment.CreateRandomSuffix();
			string str = hash + suffix;
			string contents = Convert.ToBase64String(KeyedEncoder.ifk(Encoding.ASCII.GetBytes(str), StringDecoder.iaa(-1818512912)));
			File.WriteAllText(path, contents);
		}
	}

	/// <summary>
	/// Random.Next excludes the upper bound, so the value is 0 to 65534, formatted with a fixed
	/// format.
	/// </summary>
	internal static string CreateRandomNumber()
	{
		return new Random().Next(0, 65535).ToString(StringDecoder.iaa(-1818523970));
	}

	/// <summary>
	/// Tag, UTC timestamp and machine id, joined by the same fixed separator.
	/// </summary>
	public static string BuildTaggedId(string tag)
	{
		return tag + StringDecoder.iaa(-1818538311) + AppEnvironment.GetUtcTimestamp() + StringDecoder.iaa(-1818538311) + AppEnvironment.BuildMachineId();
	}

	/// <summary>
	/// Machine id, then the registry prefix, then a random number, so two calls normally differ in
	/// their last part.
	/// </summary>
	internal static string BuildMachineId()
	{
		return MachineIdentity.GetMachineId() + AppEnvironment.ReadRegistryPrefix() + AppEnvironment.CreateRandomNumber();
	}

	/// <summary>
	/// Reads a stored value from a per-user registry key whose name is built from the encoded hash
	/// of the machine id and returns its first four characters; a missing key or value, or a
	/// non-string value, keeps the fixed default. A stored value shorter than four characters makes
	/// Substring throw after text already holds it, so the whole value is returned.
	/// </summary>
	internal static string ReadRegistryPrefix()
	{
		string text = StringDecoder.iaa(-1818523993);
		try
		{
			string value = MachineIdentity.EncodeAlphabet(AppEnvironment.HashText(MachineIdentity.GetMachineId()));
			RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(StringDecoder.iaa(-1818523990), false);
			RegistryKey subKey = registryKey.OpenSubKey(StringDecoder.iaa(-1818508135) + value, false);
			object storedValue = subKey.GetValue(StringDecoder.iaa(-1818524085));
			if (storedValue != null)
			{
				text = (string)storedValue;
				text = text.Substring(0, 4);
			}
		}
		catch
		{
		}
		return text;
	}

	public static void ResetKeyStreamOffset()
	{
		AppEnvironment.keyStreamOffset = 0;
	}

	/// <summary>
	/// Each call advances the shared keyStreamOffset, so the output depends on earlier calls.
	/// </summary>
	public static string EncodeText(string text)
	{
		return AppEnvironment.EncodeWithKeyStream(text);
	}

	/// <summary>
	/// Output is two fixed prefixes, the random offset XORed with 85 in the same format as each
	/// byte, then one formatted value per input byte: the byte XORed with keyStream at
	/// keyStreamOffset plus the offset, wrapped once. Code page 28591 (Latin-1) maps each character
	/// to one byte, and characters above 255 become '?'.
	/// </summary>
	private static string EncodeWithKeyStream(string text)
	{
		string result = string.Empty;
		byte[] bytes = Encoding.GetEncoding(28591).GetBytes(text);
		result = StringDecoder.iaa(-1818524045);
		Random random = new Random();
		// Range for the random offset; when keyStreamOffset is already near the end, a quarter of
		// the key stream length is used instead.
		int maxOffset = AppEnvironment.keyStream.Length - AppEnvironment.keyStreamOffset - 5;
		if (maxOffset < 0)
		{
			maxOffset = AppEnvironment.keyStream.Length / 4;
		}
		// The byte cast keeps only the low eight bits of the random value. Example: offset 0x2A is
		// written as 0x2A ^ 0x55 = 0x7F.
		byte offset = (byte)random.Next(0, maxOffset);
		int maskedOffset = (int)(offset ^ 85);
		result = result + maskedOffset.ToString(StringDecoder.iaa(-1818509757));
		foreach (byte value in bytes)
		{
			// Example: with a 100-byte key stream, offset 30 and keyStreamOffset 80, index 110
			// wraps to 10.
			int index = AppEnvironment.keyStreamOffset + (int)offset;
			if (index >= AppEnvironment.keyStream.Length)
			{
				index -= AppEnvironment.keyStream.Length;
			}
			result += Convert.ToByte(value ^ AppEnvironment.keyStream[index]).ToString(StringDecoder.iaa(-1818509757));
			AppEnvironment.keyStreamOffset++;
			if (AppEnvironment.keyStreamOffset >= AppEnvironment.keyStream.Length)
			{
				AppEnvironment.keyStreamOffset = 0;
			}
		}
		return StringDecoder.iaa(-1818535833) + result;
	}

	/// <summary>
	/// Reverses EncodeWithKeyStream: skips four leading characters, reads two hex digits and
	/// unmasks them with 85 to get the offset, then XORs each following hex pair with keyStream at
	/// the shared position. The result matches only when keyStreamOffset is where it was before the
	/// encode.
	/// </summary>
	private static string DecodeWithKeyStream(string text)
	{
		string hex = text.Substring(4);
		byte offset = Convert.ToByte(hex.Substring(0, 2), 16);
		offset = Convert.ToByte((int)(offset ^ 85));
		hex = hex.Substring(2);
		byte[] array = new byte[hex.Length / 2];
		for (int i = 0; i < hex.Length; i += 2)
		{
			byte value = Convert.ToByte(hex.Substring(i, 2), 16);
			int index = AppEnvironment.keyStreamOffset + (int)offset;
			if (index >= AppEnvironment.keyStream.Length)
			{
				index -= AppEnvironment.keyStream.Length;
			}
			if (AppEnvironment.keyStreamOffset >= AppEnvironment.keyStream.Length)
			{
				AppEnvironment.keyStreamOffset = 0;
			}
			array[i / 2] = Convert.ToByte(value ^ AppEnvironment.keyStream[index]);
			AppEnvironment.keyStreamOffset++;
		}
		return Encoding.GetEncoding(28591).GetString(array);
	}

	/// <summary>
	/// Asks GetGeoInfo for one property of a geo id in a 256-character buffer; the returned length
	/// counts the terminating null, so one is subtracted, and a return of 0 gives null.
	/// </summary>
	private static string GetGeoInfoText(int geoId, AppEnvironment.GeoInfoType geoType)
	{
		string text = new string('\0', 256);
		int length = AppEnvironment.GetGeoInfo(geoId, geoType, text, 256, 0);
		string result;
		if (length <= 0)
		{
			result = null;
		}
		else
		{
			result = text.Substring(0, length - 1);
		}
		return result;
	}

	/// <summary>
	/// Valid when the code parses to eight bytes and byte 7 equals the byte-wrapped sum of bytes 1
	/// to 6, each inverted; byte 0 is not checked. Example: bytes 1 to 6 all 0x00 invert to 0xFF
	/// each, summing to 1530, which wraps to 0xFA.
	/// </summary>
	private static bool IsValidCode(string code)
	{
		byte[] array = AppEnvironment.ParseHexBytes(code);
		if (array.Length == 8)
		{
			byte sum = 0;
			for (int i = 1; i < array.Length - 1; i++)
			{
				sum += (byte)(array[i] ^ byte.MaxValue);
			}
			return array[7] == sum;
		}
		return false;
	}

	/// <summary>
	/// Removes a fixed text, then reads eight two-character pairs; a code shorter than 16
	/// characters after that makes Substring throw.
	/// </summary>
	internal static byte[] ParseHexBytes(string code)
	{
		byte[] array = new byte[8];
		code = code.Replace(StringDecoder.iaa(-1818542662), string.Empty);
		for (int i = 0; i < 8; i++)
		{
			array[i] = AppEnvironment.DecodeHexPair(code.Substring(i * 2, 2));
		}
		return array;
	}

	/// <summary>
	/// Maps each character to a nibble: J to M give 0 to 3, A to E give 4 to 8, anything else 9
	/// plus its distance from '3', so '3' to '9' give 9 to 15. Example: M9 gives 3 and 15, so 0x3F.
	/// A pair not two characters long gives 0.
	/// </summary>
	private static byte DecodeHexPair(string pair)
	{
		byte result;
		if (pair.Length != 2)
		{
			result = 0;
		}
		else
		{
			byte[] array = new byte[2];
			int position = 0;
			byte firstLetter = Convert.ToByte('J');
			byte secondLetter = Convert.ToByte('A');
			byte firstDigit = Convert.ToByte('3');
			for (int i = 0; i < pair.Length; i++)
			{
				byte value = Convert.ToByte(pair[i]);
				if (value >= firstLetter && value <= firstLetter + 3)
				{
					array[position] = (byte)((int)value - (int)firstLetter);
				}
				else if (value >= secondLetter && value <= secondLetter + 4)
				{
					array[position] = (byte)(4 + (int)value - (int)secondLetter);
				}
				else
				{
					array[position] = (byte)(9 + (int)value - (int)firstDigit);
				}
				position++;
			}
			result = (byte)(((int)array[0] << 4) + array[1]);
		}
		return result;
	}

	/// <summary>
	/// Builds a text from a byte array: a geo name from byte 3, a date and hour from bytes 1 and 2,
	/// then every byte formatted. Byte 1 gives years past a fixed base year by value/12 and the
	/// month by value%12, with 0 bumped to 1; byte 2 gives the day from its upper five bits, 0
	/// bumped to 1, and the hour as its low three bits times 3. Example: byte 1 = 30 gives base
	/// plus 2 years and month 6; byte 2 = 82 gives day 10 and hour 6. Errors such as an invalid day
	/// append their message instead.
	/// </summary>
	internal static string FormatTimestampBytes(byte[] data)
	{
		string text = string.Empty;
		try
		{
			int year = 2010 + (int)(data[1] / 12);
			int month = (int)(data[1] % 12);
			if (month == 0)
			{
				month++;
			}
			int day = (int)(data[2] >> 3);
			if (day == 0)
			{
				day++;
			}
			text = AppEnvironment.GetGeoInfoText((int)data[3], AppEnvironment.GeoInfoType.FriendlyName) + StringDecoder.iaa(-1818508149);
			DateTime dateTime = new DateTime(year, month, day, ((int)data[2] & 7) * 3, 0, 0);
			text = text + dateTime.ToString(StringDecoder.iaa(-1818524058)) + StringDecoder.iaa(-1818524141);
			bool first = true;
			for (int i = 0; i < data.Length; i++)
			{
				byte value = data[i];
				if (!first)
				{
					text += StringDecoder.iaa(-1818538311);
				}
				text += value.ToString(StringDecoder.iaa(-1818509757));
				first = false;
			}
			text += StringDecoder.iaa(-1818543504);
		}
		catch (Exception ex)
		{
			text += ex.Message;
		}
		// A fixed text is removed from the whole result at the end.
		return text.Replace(StringDecoder.iaa(-1818524156), string.Empty);
	}

	/// <summary>
	/// Accepts a server certificate only when there are no policy errors at all; anything else
	/// writes the subject and errors to the console and fails the request.
	/// </summary>
	private static bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
	{
		bool result;
		if (sslPolicyErrors == SslPolicyErrors.None)
		{
			result = true;
		}
		else
		{
			Console.WriteLine(StringDecoder.iaa(-1818524145), certificate.Subject, sslPolicyErrors.ToString());
			result = false;
		}
		return result;
	}

	/// <summary>
	/// Hash of the ASCII bytes from Crc32Calculator, formatted with a fixed format string;
	/// non-ASCII characters become '?' before hashing.
	/// </summary>
	public static string HashText(string text)
	{
		Crc32Calculator hashComputer = new Crc32Calculator();
		return hashComputer.ComputeHash(Encoding.ASCII.GetBytes(text)).ToString(StringDecoder.iaa(-1818511047));
	}

	/// <summary>
	/// Keeps the first two characters and XORs each remaining ASCII byte with their character codes
	/// summed and wrapped to a byte, then passes the whole result through
	/// MachineIdentity.EncodeAlphabet. Example: a text starting AB uses key 65 + 66 = 131. Fewer
	/// than two characters throws.
	/// </summary>
	public static string XorEncodeText(string text)
	{
		byte[] bytes = Encoding.ASCII.GetBytes(text.Substring(2));
		string result = text.Substring(0, 2);
		byte key = (byte)(Convert.ToByte(text[0]) + Convert.ToByte(text[1]));
		for (int i = 0; i < bytes.Length; i++)
		{
			byte value = bytes[i];
			result += (value ^ key).ToString(StringDecoder.iaa(-1818509757));
		}
		return MachineIdentity.EncodeAlphabet(result);
	}

	/// <summary>
	/// Field order and sizes must match the native RTL_OSVERSIONINFOEXW layout, since RtlGetVersion
	/// writes into it directly.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	private struct OsVersionInfo
	{
		/// <summary>
		/// Must hold the marshalled size of the struct before the call.
		/// </summary>
		public int StructSize;

		public int MajorVersion;

		public int MinorVersion;

		public int BuildNumber;

		public int PlatformId;

		/// <summary>
		/// Fixed 128-character inline buffer for the service pack text.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
		public string CsdVersion;

		public ushort ServicePackMajor;

		public ushort ServicePackMinor;

		public ushort SuiteMask;

		public byte ProductType;

		public byte Reserved;
	}

	/// <summary>
	/// Values are passed straight to GetGeoInfo as the native GEOTYPE numbers.
	/// </summary>
	internal enum GeoInfoType
	{
		Nation = 1,
		Latitude = 2,
		Longitude = 3,
		Iso2 = 4,
		Iso3 = 5,
		Rfc1766 = 6,
		Lcid = 7,
		FriendlyName = 8,
		OfficialName = 9,
		TimeZones = 10,
		OfficialLanguages = 11
	}

	/// <summary>
	/// Holds the Random for the Select callback in CreateRandomSuffix, so all eight picks share one
	/// generator.
	/// </summary>
	private sealed class RandomCharSource
	{
		internal char PickRandomChar(string chars)
		{
			return chars[this.Rng.Next(chars.Length)];
		}

		public Random Rng;
	}

	/// <summary>
	/// Results of the manifest and archive loaders, kept in the static Status field.
	/// </summary>
	public struct UpdateState
	{
		public Bitmap Image;

		public byte[] ConfigBytes;

		public byte[] LicenseBytes;

		/// <summary>
		/// Running log; loaders append to it and ReadAndClearMessage empties it.
		/// </summary>
		public string Log;
	}

	public enum SoftwareKind
	{
		NONE,
		RFETOUCH_SOFTWARE,
		RFEWIN_SOFTWARE,
		FIRMWARE
	}

	/// <summary>
	/// Password-based string encryption. The output is Base64 of a 32-byte salt, a 32-byte IV and
	/// the ciphertext; the key is 32 bytes from PBKDF2 over the password and salt with 1000
	/// iterations. Rijndael runs with a 256-bit block, which is why the IV is 32 bytes.
	/// </summary>
	internal static class AesCrypto
	{
		public static string EncryptString(string plainText, string password)
		{
			byte[] salt = AppEnvironment.AesCrypto.CreateRandomBytes();
			byte[] iv = AppEnvironment.AesCrypto.CreateRandomBytes();
			byte[] bytes = Encoding.UTF8.GetBytes(plainText);
			string result;
			using (Rfc2898DeriveBytes rfc2898DeriveBytes = new Rfc2898DeriveBytes(password, salt, 1000))
			{
				byte[] key = rfc2898DeriveBytes.GetBytes(32);
				using (RijndaelManaged rijndaelManaged = new RijndaelManaged())
				{
					rijndaelManaged.BlockSize = 256;
					rijndaelManaged.Mode = CipherMode.CBC;
					rijndaelManaged.Padding = PaddingMode.PKCS7;
					using (ICryptoTransform cryptoTransform = rijndaelManaged.CreateEncryptor(key, iv))
					{
						using (MemoryStream memoryStream = new MemoryStream())
						{
							using (CryptoStream cryptoStream = new CryptoStream(memoryStream, cryptoTransform, CryptoStreamMode.Write))
							{
								cryptoStream.Write(bytes, 0, bytes.Length);
								cryptoStream.FlushFinalBlock();
								// Salt and IV go in front of the ciphertext so DecryptString can
								// rebuild the key and IV from the text alone.
								byte[] inArray = Enumerable.ToArray<byte>(Enumerable.Concat<byte>(Enumerable.ToArray<byte>(Enumerable.Concat<byte>(salt, iv)), memoryStream.ToArray()));
								memoryStream.Close();
								cryptoStream.Close();
								result = Convert.ToBase64String(inArray);
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Splits the decoded bytes at 32 and 64 to get salt, IV and ciphertext, derives the key
		/// the same way, and decrypts. A wrong password or damaged text usually fails on padding
		/// and throws CryptographicException.
		/// </summary>
		public static string DecryptString(string cipherText, string password)
		{
			byte[] array = Convert.FromBase64String(cipherText);
			byte[] salt = Enumerable.ToArray<byte>(Enumerable.Take<byte>(array, 32));
			byte[] iv = Enumerable.ToArray<byte>(Enumerable.Take<byte>(Enumerable.Skip<byte>(array, 32), 32));
			byte[] cipherBytes = Enumerable.ToArray<byte>(Enumerable.Take<byte>(Enumerable.Skip<byte>(array, 64), array.Length - 64));
			string result;
			using (Rfc2898DeriveBytes rfc2898DeriveBytes = new Rfc2898DeriveBytes(password, salt, 1000))
			{
				byte[] key = rfc2898DeriveBytes.GetBytes(32);
				using (RijndaelManaged rijndaelManaged = new RijndaelManaged())
				{
					rijndaelManaged.BlockSize = 256;
					rijndaelManaged.Mode = CipherMode.CBC;
					rijndaelManaged.Padding = PaddingMode.PKCS7;
					using (ICryptoTransform cryptoTransform = rijndaelManaged.CreateDecryptor(key, iv))
					{
						using (MemoryStream memoryStream = new MemoryStream(cipherBytes))
						{
							using (CryptoStream cryptoStream = new CryptoStream(memoryStream, cryptoTransform, CryptoStreamMode.Read))
							{
								// Plain text is never longer than the padded ciphertext, so a
								// buffer of the ciphertext's length fits it.
								byte[] plainBytes = new byte[cipherBytes.Length];
								int count = cryptoStream.Read(plainBytes, 0, plainBytes.Length);
								memoryStream.Close();
								cryptoStream.Close();
								result = Encoding.UTF8.GetString(plainBytes, 0, count);
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// 32 bytes from the cryptographic random generator, used for both salt and IV.
		/// </summary>
		private static byte[] CreateRandomBytes()
		{
			byte[] array = new byte[32];
			using (RNGCryptoServiceProvider rngCryptoServiceProvider = new RNGCryptoServiceProvider())
			{
				rngCryptoServiceProvider.GetBytes(array);
			}
			return array;
		}
	}
}
