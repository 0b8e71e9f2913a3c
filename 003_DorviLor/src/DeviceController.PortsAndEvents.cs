/*
 * Discovers port names from the local-machine registry and cross-checks them against the port list
 * already held in jdp, collecting matches into jdq. It also maps the running Windows version to a
 * display name, and exposes thread-safe add/remove methods plus raise helpers for many
 * EventHandler fields. UpdatePortList sets the order of work: RefreshPortNames runs first, then
 * jdq is either taken straight from jdp or rebuilt by ScanRegistryPorts, whose
 * IsAvailablePort/IsListedPort checks read both arrays. The flag jdr together with a per-call flag
 * controls how much gets logged. The item-logged event keeps a small buffer so that items raised
 * before any subscriber exists can be replayed later.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Management;

internal sealed partial class DeviceController : IDisposable {

	/// <summary>
	/// Writes a registry subtree to the log and stores nothing. The parent key's subkey count is
	/// logged first. Then, for each subkey, its name and one value are logged. Only subkeys whose
	/// value contains a given substring go on to log four more values.
	/// </summary>
	public void LogInstalledPrograms() {
		RegistryKey rkPorts = Registry.LocalMachine.OpenSubKey(StringTable.nlv(429682944), RegistryKeyPermissionCheck.ReadSubTree, System.Security.AccessControl.RegistryRights.QueryValues | System.Security.AccessControl.RegistryRights.EnumerateSubKeys);
		if (rkPorts == null)
			return;
		String[] subKeyNames = rkPorts.GetSubKeyNames();
		LogMessage(StringTable.nlv(429683060) + subKeyNames.Length, false);
		// The using wrapped around the foreach disposes rkPorts once, after the last subkey is
		// processed. Each subkey has its own try/catch, so one failing subkey does not stop the
		// loop.
		using (rkPorts)
		foreach (String subKeyName in subKeyNames) {
			try {
				// OpenSubKey returns null if the subkey has disappeared since enumeration. A using
				// statement on a null resource simply skips disposal, and the null check below
				// skips the body.
				RegistryKey rkPort = rkPorts.OpenSubKey(subKeyName, RegistryKeyPermissionCheck.ReadSubTree, System.Security.AccessControl.RegistryRights.QueryValues);
				LogMessage(StringTable.nlv(429682834) + subKeyName, false);
				using (rkPort)
				if(rkPort != null) {
					// If this value is missing, GetValue returns null and ToString throws. The
					// generic catch below logs that exception and moves on to the next subkey.
					String portName = rkPort.GetValue(StringTable.nlv(429682821)).ToString();
					LogMessage(StringTable.nlv(429682858) + portName, false);
					// The continue still leaves the using block, so rkPort is disposed before the
					// next subkey is opened.
					if(!portName.Contains(StringTable.nlv(429682908))) continue;
					// This value is optional and is logged only when present. The three values
					// below are read unconditionally, so a missing one ends this subkey through
					// the catch.
					Object valueObject = rkPort.GetValue(StringTable.nlv(429682889));
					if(valueObject != null)
						LogMessage(StringTable.nlv(429682923) + valueObject, false);
					Object valueObject2 = rkPort.GetValue(StringTable.nlv(429682702));
					LogMessage(StringTable.nlv(429682738) + valueObject2.ToString(), false);
					Object valueObject3 = rkPort.GetValue(StringTable.nlv(429682779));
					LogMessage(StringTable.nlv(429682760) + valueObject3.ToString(), false);
					Object valueObject4 = rkPort.GetValue(StringTable.nlv(429682802));
					LogMessage(StringTable.nlv(429682789) + valueObject4.ToString(), false);
				}
			} catch(System.Security.SecurityException) {
			} catch(Exception ex) {
				// A SecurityException on a single subkey is skipped silently. Any other exception
				// is logged in full, including its stack trace, and enumeration continues.
				LogMessage(ex.ToString(), false);
			}
		}
	}
	/// <summary>
	/// Linear search of jdp using string ==, which is ordinal and case-sensitive. For example,
	/// "com3" does not match "COM3".
	/// </summary>
	private bool IsAvailablePort(string portName) {
		foreach (string name in jdp) {
			if (name == portName)
				return true;
		}
		return false;
	}
	/// <summary>
	/// jdq stays null until ScanRegistryPorts adds its first port, so a null list means nothing is
	/// listed yet. This check is what keeps duplicates out of jdq.
	/// </summary>
	private bool IsListedPort(string portName) {
		if (jdq == null)
			return false;
		foreach (string name in jdq) {
			if (name == portName)
				return true;
		}
		return false;
	}

	public bool GetVerboseLogging() {
		return jdr;
	}
	public void SetVerboseLogging(bool value) {
		jdr = value;
	}

	/// <summary>
	/// RefreshPortNames must run first because both branches read jdp. When jdo is set the registry
	/// is not consulted at all; otherwise jdq is rebuilt from the registry, filtered against jdp.
	/// The bb flag is passed through only to control logging.
	/// </summary>
	private void UpdatePortList(bool bb) {
		RefreshPortNames();
		if (jdo) {
			// Both fields now refer to the same array object. A later ScanRegistryPorts resets jdq
			// to null and only ever assigns new arrays to it, so jdp itself is left untouched.
			jdq = jdp;
		}
		else {
			ScanRegistryPorts(bb);
		}
	}
	/// <summary>
	/// Probes the same key that ScanRegistryPorts opens, with the same rights. Any exception is
	/// swallowed. The result is true only when the key actually opened, and the probe handle is
	/// closed immediately.
	/// </summary>
	public static bool CanReadRegistry() {
		RegistryKey rk = null;
		try {
			rk = Registry.LocalMachine.OpenSubKey(StringTable.nlv(429683585), RegistryKeyPermissionCheck.ReadSubTree, System.Security.AccessControl.RegistryRights.QueryValues | System.Security.AccessControl.RegistryRights.EnumerateSubKeys);
		} catch { }
		if (rk == null)
			return false;
		rk.Close();
		return true;
	}
	/// <summary>
	/// Rebuilds jdq from the registry. Each subkey that has a given value is followed into a child
	/// key, which yields a port name. That name is appended only if jdp contains it and jdq does
	/// not yet. bb enables the summary log lines; detailed lines need both bb and jdr.
	/// </summary>
	private void ScanRegistryPorts(bool bb) {
		// Clearing jdq first makes the result reflect only this scan. It also means IsListedPort
		// deduplicates against names added during this call alone.
		jdq = null;
		RegistryKey rkPorts = Registry.LocalMachine.OpenSubKey(StringTable.nlv(429683585), RegistryKeyPermissionCheck.ReadSubTree, System.Security.AccessControl.RegistryRights.QueryValues | System.Security.AccessControl.RegistryRights.EnumerateSubKeys);
		if (rkPorts == null) {
			if (bb)
				LogMessage(StringTable.nlv(429683663), false);
			return;
		}
		String[] subKeyNames = rkPorts.GetSubKeyNames();
		if(jdr && bb)
			LogMessage(StringTable.nlv(429683686) + subKeyNames.Length, false);
		using (rkPorts)
		foreach (String subKeyName in subKeyNames) {
			try {
				RegistryKey rkPort = rkPorts.OpenSubKey(subKeyName, RegistryKeyPermissionCheck.ReadSubTree, System.Security.AccessControl.RegistryRights.QueryValues | System.Security.AccessControl.RegistryRights.EnumerateSubKeys);
				using (rkPort)
				if(rkPort != null) {
					// Subkeys without this value are ignored entirely, and the child key is never
					// opened for them.
					Object keyNameObject = rkPort.GetValue(StringTable.nlv(429683461));
					if(keyNameObject != null) {
						if(jdr && bb)
							LogMessage(StringTable.nlv(429683496) + keyNameObject, false);
						// If the child key is missing, the subkey is skipped. Both nested keys are
						// disposed by their using statements when the iteration leaves them.
						RegistryKey rkPortSettings = rkPort.OpenSubKey(StringTable.nlv(429683536), RegistryKeyPermissionCheck.ReadSubTree, System.Security.AccessControl.RegistryRights.QueryValues);
						using (rkPortSettings)
						if(rkPortSettings != null) {
							// A missing port value makes ToString throw. The exception is logged
							// by the catch below, and only this subkey is lost.
							String portName = rkPortSettings.GetValue(StringTable.nlv(429683576)).ToString();
							if (jdr && bb)
								LogMessage(StringTable.nlv(429683563) + portName, false);
							// Example: jdp = {A, B, C} and the registry yields B, Z, B, A in that
							// order. Z is not in jdp and the second B is already listed, so jdq
							// ends as {B, A}.
							if (IsAvailablePort(portName) && !IsListedPort(portName)) {
								if (jdr && bb)
									LogMessage(portName + StringTable.nlv(429683359), false);
								if (jdq == null)
									jdq = new[] { portName };
								else {
									// The array grows by exactly one element per accepted port,
									// keeping the registry's enumeration order. Array.Resize
									// allocates a new array and assigns it to jdq.
									Array.Resize(ref jdq, jdq.Length + 1);
									jdq[jdq.Length - 1] = portName;
								}
							}
						}
					}
				}
			} catch(System.Security.SecurityException) {
			} catch(Exception ex) {
				LogMessage(ex.ToString(), false);
			}
		}
		// If no port was accepted, jdq is still null and the logged count is 0 rather than an
		// exception.
		long maxSize = 0;
		if (jdq != null)
			maxSize = jdq.Length;
		if (bb)
			LogMessage(StringTable.nlv(429683389) + maxSize, false);
	}

	#region OS Info

	/// <summary>
	/// The display name is a fixed prefix concatenated with whatever GetWindowsVersionName returns,
	/// including its fallback string.
	/// </summary>
	public static String GetOsDisplayName() {
		return StringTable.nlv(429729569) + GetWindowsVersionName();
	}

	/// <summary>
	/// Chooses a name from Environment.OSVersion, first by major version and then, for majors 5 and
	/// 6, by minor version. Any unmatched pair keeps the initial fallback string. Examples: 6.1
	/// hits case 6/1; 6.4, 5.3 and major 11 all return the fallback.
	/// </summary>
	public static String GetWindowsVersionName() {
		// Get OS information
		OperatingSystem osInfo = Environment.OSVersion;
		// Declare a variable to hold the OS name
		String OSName = StringTable.nlv(429683419);

		switch(osInfo.Version.Major) {
			case 3:
				OSName = StringTable.nlv(429683413);
				break;
			case 4:
				OSName = StringTable.nlv(429683455);
				break;
			case 5:
				switch(osInfo.Version.Minor) {
					case 0:
						OSName = StringTable.nlv(429683424);
						break;
					case 1:
						OSName = StringTable.nlv(429683223);
						break;
					case 2:
						OSName = StringTable.nlv(429683204);
						break;
				}
				break;
			case 6:
				switch(osInfo.Version.Minor) {
					case 0:
						OSName = StringTable.nlv(429683243);
						break;
					case 1:
						OSName = StringTable.nlv(429683295);
						break;
					case 2:
						OSName = StringTable.nlv(429683279);
						break;
					case 3:
						OSName = StringTable.nlv(429683327);
						break;
				}
				break;
			case 10:
				OSName = StringTable.nlv(429683309);
				break;
		}
		return OSName;
	}

	#endregion
	/// <summary>
	/// Lock-free subscription. The current delegate is read, a combined delegate is built, and it
	/// is stored only if the field still holds the value that was read. Otherwise CompareExchange
	/// returns the newer value and the loop retries with it.
	/// </summary>
	public void AddStatusChanged(EventHandler handler) {
		EventHandler current;
		EventHandler expected;
		current = this.jds;
		do {
			expected = current;
			EventHandler combined = (EventHandler)Delegate.Combine(expected, handler);
			// Example: this thread reads X, another thread stores X+H2, then this CompareExchange
			// sees X+H2 instead of X and stores nothing. The next pass combines onto X+H2, so
			// neither handler is lost.
			current = System.Threading.Interlocked.CompareExchange(ref this.jds, combined, expected);
		} while(current != expected);
	}
	/// <summary>
	/// Same retry loop for removal. If the handler was never added, Delegate.Remove returns the
	/// delegate unchanged, the swap succeeds, and nothing changes. Removing the last handler stores
	/// null.
	/// </summary>
	public void RemoveStatusChanged(EventHandler handler) {
		EventHandler current = this.jds;
		EventHandler expected;
		do {
			expected = current;
			EventHandler removed = (EventHandler)Delegate.Remove(expected, handler);
			current = System.Threading.Interlocked.CompareExchange(ref this.jds, removed, expected);
		} while (current != expected);
	}
	/// <summary>
	/// The null-conditional operator reads jds once, so a concurrent unsubscribe between the check
	/// and the call cannot cause a null invocation.
	/// </summary>
	private void RaiseStatusChanged(ChannelSlot e) {
		jds?.Invoke(this, e);
	}
	public void AddItemLogged(EventHandler handler) {
		EventHandler current;
		EventHandler expected;
		current = this.jdt;
		do {
			expected = current;
			EventHandler combined = (EventHandler)Delegate.Combine(expected, handler);
			current = System.Threading.Interlocked.CompareExchange(ref this.jdt, combined, expected);
		} while(current != expected);
	}
	public void RemoveItemLogged(EventHandler handler) {
		EventHandler current = this.jdt;
		EventHandler expected;
		do {
			expected = current;
			EventHandler removed = (EventHandler)Delegate.Remove(expected, handler);
			current = System.Threading.Interlocked.CompareExchange(ref this.jdt, removed, expected);
		} while (current != expected);
	}
	/// <summary>
	/// When no subscriber exists, events are stored in jdu at index jdv. The first raise that finds
	/// a subscriber replays the stored events in order, then delivers the current one. The handler
	/// is copied to a local so that it is checked and invoked as the same delegate.
	/// </summary>
	private void RaiseItemLogged(ChannelSlot e) {
		EventHandler handler = jdt;
		if(handler != null) {
			if (jdu != null) {
				// The bound is inclusive because jdv is the next free slot; that slot is normally
				// still null and is skipped by the null check. Buffering keeps jdv at most Length
				// - 1, so jdu[jdv] stays in range.
				for (int i = 0; i <= jdv; i++) {
					ChannelSlot t = jdu[i];
					if (t != null)
						handler(this, t);
					jdu[i] = null;
				}
				// Once flushed, the buffer is discarded. Events raised later while no subscriber
				// exists are dropped, not buffered.
				jdu = null;
				jdv = 0;
			}
			handler(this, e);
		}
		else {
			// The final slot is never filled. Example: with a buffer of length 4, three events
			// land in slots 0–2, jdv becomes 3, and a fourth event fails 3 < 3 and is dropped. If
			// jdu is null, nothing is buffered at all.
			if (jdu != null && jdv < jdu.Length - 1) {
				jdu[jdv] = e;
				jdv++;
			}
		}
	}

	/// <summary>
	/// The same compare-and-swap subscription pattern applies to every event field below. Each pair
	/// of methods touches only its own field.
	/// </summary>
	public void AddKeyFound(EventHandler handler) {
		EventHandler current;
		EventHandler expected;
		current = this.jdw;
		do {
			expected = current;
			EventHandler combined = (EventHandler)Delegate.Combine(expected, handler);
			current = System.Threading.Interlocked.CompareExchange(ref this.jdw, combined, expected);
		} while(current != expected);
	}
	public void RemoveKeyFound(EventHandler handler) {
		EventHandler current = this.jdw;
		EventHandler expected;
		do {
			expected = current;
			EventHandler removed = (EventHandler)Delegate.Remove(expected, handler);
			current = System.Threading.Interlocked.CompareExchange(ref this.jdw, removed, expected);
		} while (current != expected);
	}
	private void RaiseKeyFound(EventArgs e) {
		jdw?.Invoke(this, e);
	}

	public void AddValueFound(EventHandler handler) {
		EventHandler current;
		EventHandler expected;
		current = this.jdx;
		do {
			expected = current;
			EventHandler combined = (EventHandler)Delegate.Combine(expected, handler);
			current = System.Threading.Interlocked.CompareExchange(ref this.jdx, combined, expected);
		} while(current != expected);
	}
	public void RemoveValueFound(EventHandler handler) {
		EventHandler current = this.jdx;
		EventHandler expected;
		do {
			expected = current;
			EventHandler removed = (EventHandler)Delegate.Remove(expected, handler);
			current = System.Threading.Interlocked.CompareExchange(ref this.jdx, removed, expected);
		} while (current != expected);
	}
	private void RaiseValueFound(EventArgs e) {
		jdx?.Invoke(this, e);
	}

	public void AddSubKeyScanned(EventHandler handler) {
		EventHandler current;
		EventHandler expected;
		current = this.jdy;
		do {
			expected = current;
			EventHandler combined = (EventHandler)Delegate.Combine(expected, handler);
			current = System.Threading.Interlocked.CompareExchange(ref this.jdy, combined, expected);
		} while(current != expected);
	}
	public void RemoveSubKeyScanned(EventHandler handler) {
		EventHandler current = this.jdy;
		EventHandler expected;
		do {
			expected = current;
			EventHandler removed = (EventHandler)Delegate.Remove(expected, handler);
			current = System.Threading.Interlocked.CompareExchange(ref this.jdy, removed, expected);
		} while (current != expected);
	}
	private void RaiseSubKeyScanned(EventArgs e) {
		jdy?.Invoke(this, e);
	}

	public void AddScanFinished(EventHandler handler) {
		EventHandler current;
		EventHandler expected;
		current = this.jdz;
		do {
			expected = current;
			EventHandler combined = (EventHandler)Delegate.Combine(expected, handler);
			current = System.Threading.Interlocked.CompareExchange(ref this.jdz, combined, expected);
		} while(current != expected);
	}
	public void RemoveScanFinished(EventHandler handler) {
		EventHandler current = this.jdz;
		EventHandler expected;
		do {
			expected = current;
			EventHandler removed = (EventHandler)Delegate.Remove(expected, handler);
			current = System.Threading.Interlocked.CompareExchange(ref this.jdz, removed, expected);
		} while (current != expected);
	}
	private void RaiseScanFinished(EventArgs e) {
		// Before the scan-finished subscribers run, a command is written once, provided izm is
		// set, izn is clear and HasSubGhzModel holds. Clearing izm stops it being sent again until
		// izm is set once more.
		if(this.izm && !this.izn && HasSubGhzModel()) {
			WriteCommand(StringTable.nlv(429682066));
			this.izm = false;
		}
		jdz?.Invoke(this, e);
	}

	public void AddScanStarted(EventHandler handler) {
		EventHandler current;
		EventHandler expected;
		current = this.jea;
		do {
			expected = current;
			EventHandler combined = (EventHandler)Delegate.Combine(expected, handler);
			current = System.Threading.Interlocked.CompareExchange(ref this.jea, combined, expected);
		} while(current != expected);
	}
	public void RemoveScanStarted(EventHandler handler) {
		EventHandler current = this.jea;
		EventHandler expected;
		do {
			expected = current;
			EventHandler removed = (EventHandler)Delegate.Remove(expected, handler);
			current = System.Threading.Interlocked.CompareExchange(ref this.jea, removed, expected);
		} while (current != expected);
	}
	private void RaiseScanStarted(EventArgs e) {
		jea?.Invoke(this, e);
	}

	public void AddScanProgressed(EventHandler handler) {
		EventHandler current;
		EventHandler expected;
		current = this.jeb;
		do {
			expected = current;
			EventHandler combined = (EventHandler)Delegate.Combine(expected, handler);
			current = System.Threading.Interlocked.CompareExchange(ref this.jeb, combined, expected);
		} while(current != expected);
	}
	public void RemoveScanProgressed(EventHandler handler) {
		EventHandler current = this.jeb;
		EventHandler expected;
		do {
			expected = current;
			EventHandler removed = (EventHandler)Delegate.Remove(expected, handler);
			current = System.Threading.Interlocked.CompareExchange(ref this.jeb, removed, expected);
		} while (current != expected);
	}
	private void RaiseScanProgressed(EventArgs e) {
		jeb?.Invoke(this, e);
	}

	public void AddErrorRaised(EventHandler handler) {
		EventHandler current;
		EventHandler expected;
		current = this.jec;
		do {
			expected = current;
			EventHandler combined = (EventHandler)Delegate.Combine(expected, handler);
			current = System.Threading.Interlocked.CompareExchange(ref this.jec, combined, expected);
		} while(current != expected);
	}
	public void RemoveErrorRaised(EventHandler handler) {
		EventHandler current = this.jec;
		EventHandler expected;
		do {
			expected = current;
			EventHandler removed = (EventHandler)Delegate.Remove(expected, handler);
			current = System.Threading.Interlocked.CompareExchange(ref this.jec, removed, expected);
		} while (current != expected);
	}
	private void RaiseError(EventArgs e) {
		jec?.Invoke(this, e);
	}

	public void AddWarningRaised(EventHandler handler) {
		EventHandler current;
		EventHandler expected;
		current = this.jed;
		do {
			expected = current;
			EventHandler combined = (EventHandler)Delegate.Combine(expected, handler);
			current = System.Threading.Interlocked.CompareExchange(ref this.jed, combined, expected);
		} while(current != expected);
	}
	public void RemoveWarningRaised(EventHandler handler) {
		EventHandler current = this.jed;
		EventHandler expected;
		do {
			expected = current;
			EventHandler removed = (EventHandler)Delegate.Remove(expected, handler);
			current = System.Threading.Interlocked.CompareExchange(ref this.jed, removed, expected);
		} while (current != expected);
	}
	private void RaiseWarning(EventArgs e) {
		jed?.Invoke(this, e);
	}

	public void AddModeChanged(EventHandler handler) {
		EventHandler current;
		EventHandler expected;
		current = this.jee;
		do {
			expected = current;
			EventHandler combined = (EventHandler)Delegate.Combine(expected, handler);
			current = System.Threading.Interlocked.CompareExchange(ref this.jee, combined, expected);
		} while(current != expected);
	}
	public void RemoveModeChanged(EventHandler handler) {
		EventHandler current = this.jee;
		EventHandler expected;
		do {
			expected = current;
			EventHandler removed = (EventHandler)Delegate.Remove(expected, handler);
			current = System.Threading.Interlocked.CompareExchange(ref this.jee, removed, expected);
		} while (current != expected);
	}
	private void RaiseModeChanged(EventArgs e) {
		jee?.Invoke(this, e);
	}

	public void AddDisposing(EventHandler handler) {
		EventHandler current;
		EventHandler expected;
		current = this.jef;
		do {
			expected = current;
			EventHandler combined = (EventHandler)Delegate.Combine(expected, handler);
			current = System.Threading.Interlocked.CompareExchange(ref this.jef, combined, expected);
		} while(current != expected);
	}
	public void RemoveDisposing(EventHandler handler) {
		EventHandler current = this.jef;
		EventHandler expected;
		do {
			expected = current;
			EventHandler removed = (EventHandler)Delegate.Remove(expected, handler);
			current = System.Threading.Interlocked.CompareExchange(ref this.jef, removed, expected);
		} while (current != expected);
	}
	protected void OnDisposing(EventArgs e) {
		// Handlers run synchronously on the calling thread, in the order they were combined. An
		// exception in one handler prevents the later handlers from running.
		jef?.Invoke(this, e);
	}

	public SpectrumSeries GetContext() {
		return jeg;
	}
	public TraceData GetSchedule() {
		return jeh;
	}
	/// <summary>
	/// The value set here is what IsSignalStrong reads, and ClearContext resets it to null.
	/// </summary>
	public void SetSchedule(TraceData value) {
		jeh = value;
	}

	/// <summary>
	/// These accessors read and write plain fields with no locking or Interlocked use, unlike the
	/// event fields.
	/// </summary>
	public bool GetReady() {
		return iyl;
	}
	public void SetReady(bool value) {
		iyl = value;
	}
	public bool GetIsLoaded() {
		return iyk;
	}
	public void SetIsLoaded(bool value) {
		iyk = value;
	}

	public bool GetIsBusy() {
		return jei;
	}
	public void SetIsBusy(bool value) {
		jei = value;
	}

	/// <summary>
	/// Returns false while jeh is null or jeh.hep() is not positive. Otherwise jeh.dtr(jeh.hey())
	/// must exceed -80 + jbd + the attenuation offset converted to int. Example: jbd 0 and offset
	/// 10 give a threshold of -70, so -75 fails and -65 passes. A value equal to the threshold
	/// fails.
	/// </summary>
	public bool IsSignalStrong() {
		bool IsShieldPresent = false;
		if(jeh != null) IsShieldPresent = jeh.hep() > 0 && jeh.dtr(jeh.hey()) > -80.0 + jbd + Convert.ToInt32(GetAttenuationOffset());
		return IsShieldPresent;
	}
	/// <summary>
	/// After this call, GetContext and GetSchedule return null and IsSignalStrong returns false
	/// until SetSchedule is called again.
	/// </summary>
	public void ClearContext() {
		jeh = null;
		jeg = null;
	}
	public void AddOpened(EventHandler handler) {
		EventHandler current;
		EventHandler expected;
		current = this.jej;
		do {
			expected = current;
			EventHandler combined = (EventHandler)Delegate.Combine(expected, handler);
			current = System.Threading.Interlocked.CompareExchange(ref this.jej, combined, expected);
		} while(current != expected);
	}
	public void RemoveOpened(EventHandler handler) {
		EventHandler current = this.jej;
		EventHandler expected;
		do {
			expected = current;
			EventHandler removed = (EventHandler)Delegate.Remove(expected, handler);
			current = System.Threading.Interlocked.CompareExchange(ref this.jej, removed, expected);
		} while (current != expected);
	}
	protected void OnOpened(EventArgs e) {
		jej?.Invoke(this, e);
	}
	public void AddClosed(EventHandler handler) {
		EventHandler current;
		EventHandler expected;
		current = this.jek;
		do {
			expected = current;
			EventHandler combined = (EventHandler)Delegate.Combine(expected, handler);
			current = System.Threading.Interlocked.CompareExchange(ref this.jek, combined, expected);
		} while(current != expected);
	}
	public void RemoveClosed(EventHandler handler) {
		EventHandler current = this.jek;
		EventHandler expected;
		do {
			expected = current;
			EventHandler removed = (EventHandler)Delegate.Remove(expected, handler);
			current = System.Threading.Interlocked.CompareExchange(ref this.jek, removed, expected);
		} while (current != expected);
	}
	protected void OnClosed(EventArgs e) {
		jek?.Invoke(this, e);
	}
	public void AddRenamed(EventHandler handler) {
		EventHandler current;
		EventHandler expected;
		current = this.jel;
		do {
			expected = current;
			EventHandler combined = (EventHandler)Delegate.Combine(expected, handler);
			current = System.Threading.Interlocked.CompareExchange(ref this.jel, combined, expected);
		} while(current != expected);
	}
	public void RemoveRenamed(EventHandler handler) {
		EventHandler current = this.jel;
		EventHandler expected;
		do {
			expected = current;
			EventHandler removed = (EventHandler)Delegate.Remove(expected, handler);
			current = System.Threading.Interlocked.CompareExchange(ref this.jel, removed, expected);
		} while (current != expected);
	}
	protected void OnRenamed(EventArgs e) {
		jel?.Invoke(this, e);
	}
	public void AddLoaded(EventHandler handler) {
		EventHandler current;
		EventHandler expected;
		current = this.jem;
		do {
			expected = current;
			EventHandler combined = (EventHandler)Delegate.Combine(expected, handler);
			current = System.Threading.Interlocked.CompareExchange(ref this.jem, combined, expected);
		} while(current != expected);
	}
	public void RemoveLoaded(EventHandler handler) {
		EventHandler current = this.jem;
		EventHandler expected;
		do {
			expected = current;
			EventHandler removed = (EventHandler)Delegate.Remove(expected, handler);
			current = System.Threading.Interlocked.CompareExchange(ref this.jem, removed, expected);
		} while (current != expected);
	}
	protected void OnLoaded(EventArgs e) {
		jem?.Invoke(this, e);
	}
	public void AddReset(EventHandler handler) {
		EventHandler current;
		EventHandler expected;
		current = this.jen;
		do {
			expected = current;
			EventHandler combined = (EventHandler)Delegate.Combine(expected, handler);
			current = System.Threading.Interlocked.CompareExchange(ref this.jen, combined, expected);
		} while(current != expected);
	}
	public void RemoveReset(EventHandler handler) {
		EventHandler current = this.jen;
		EventHandler expected;
		do {
			expected = current;
			EventHandler removed = (EventHandler)Delegate.Remove(expected, handler);
			current = System.Threading.Interlocked.CompareExchange(ref this.jen, removed, expected);
		} while (current != expected);
	}
	protected void OnReset(EventArgs e) {
		jen?.Invoke(this, e);
	}
	public void AddSaved(EventHandler handler) {
		EventHandler current;
		EventHandler expected;
		current = this.jeo;
		do {
			expected = current;
			EventHandler combined = (EventHandler)Delegate.Combine(expected, handler);
			current = System.Threading.Interlocked.CompareExchange(ref this.jeo, combined, expected);
		} while(current != expected);
	}
	public void RemoveSaved(EventHandler handler) {
		EventHandler current = this.jeo;
		EventHandler expected;
		do {
			expected = current;
			EventHandler removed = (EventHandler)Delegate.Remove(expected, handler);
			current = System.Threading.Interlocked.CompareExchange(ref this.jeo, removed, expected);
		} while (current != expected);
	}
	protected void OnSaved(EventArgs e) {
		jeo?.Invoke(this, e);
	}
	public void AddRefreshed(EventHandler handler) {
		EventHandler current;
		EventHandler expected;
		current = this.jep;
		do {
			expected = current;
			EventHandler combined = (EventHandler)Delegate.Combine(expected, handler);
			current = System.Threading.Interlocked.CompareExchange(ref this.jep, combined, expected);
		} while(current != expected);
	}
	public void RemoveRefreshed(EventHandler handler) {
		EventHandler current = this.jep;
		EventHandler expected;
		do {
			expected = current;
			EventHandler removed = (EventHandler)Delegate.Remove(expected, handler);
			current = System.Threading.Interlocked.CompareExchange(ref this.jep, removed, expected);
		} while (current != expected);
	}
	protected void OnRefreshed(EventArgs e) {
		jep?.Invoke(this, e);
	}
	public void AddValidated(EventHandler handler) {
		EventHandler current;
		EventHandler expected;
		current = this.jeq;
		do {
			expected = current;
			EventHandler combined = (EventHandler)Delegate.Combine(expected, handler);
			current = System.Threading.Interlocked.CompareExchange(ref this.jeq, combined, expected);
		} while(current != expected);
	}
	public void RemoveValidated(EventHandler handler) {
		EventHandler current = this.jeq;
		EventHandler expected;
		do {
			expected = current;
			EventHandler removed = (EventHandler)Delegate.Remove(expected, handler);
			current = System.Threading.Interlocked.CompareExchange(ref this.jeq, removed, expected);
		} while (current != expected);
	}
	protected void OnValidated(EventArgs e) {
		jeq?.Invoke(this, e);
	}
	/// <summary>
	/// The connected-event pair follows the same compare-and-swap scheme. Its raise helper is
	/// protected, whereas the disconnected helper below is private.
	/// </summary>
	public void AddConnected(EventHandler handler) {
		EventHandler current;
		EventHandler expected;
		current = this.jer;
		do {
			expected = current;
			EventHandler combined = (EventHandler)Delegate.Combine(expected, handler);
			current = System.Threading.Interlocked.CompareExchange(ref this.jer, combined, expected);
		} while(current != expected);
	}
	public void RemoveConnected(EventHandler handler) {
		EventHandler current = this.jer;
		EventHandler expected;
		do {
			expected = current;
			EventHandler removed = (EventHandler)Delegate.Remove(expected, handler);
			current = System.Threading.Interlocked.CompareExchange(ref this.jer, removed, expected);
		} while (current != expected);
	}
	protected void OnConnected(EventArgs e) {
		jer?.Invoke(this, e);
	}

	public void AddDisconnected(EventHandler handler) {
		EventHandler current;
		EventHandler expected;
		current = this.jes;
		do {
			expected = current;
			EventHandler combined = (EventHandler)Delegate.Combine(expected, handler);
			current = System.Threading.Interlocked.CompareExchange(ref this.jes, combined, expected);
		} while(current != expected);
	}
	public void RemoveDisconnected(EventHandler handler) {
		EventHandler current = this.jes;
		EventHandler expected;
		do {
			expected = current;
			EventHandler removed = (EventHandler)Delegate.Remove(expected, handler);
			current = System.Threading.Interlocked.CompareExchange(ref this.jes, removed, expected);
		} while (current != expected);
	}
	private void RaiseDisconnected(EventArgs e) {
		jes?.Invoke(this, e);
	}

	public void AddPaused(EventHandler handler) {
		EventHandler current;
		EventHandler expected;
		current = this.jet;
		do {
			expected = current;
			EventHandler combined = (EventHandler)Delegate.Combine(expected, handler);
			current = System.Threading.Interlocked.CompareExchange(ref this.jet, combined, expected);
		} while(current != expected);
	}
	public void RemovePaused(EventHandler handler) {
		EventHandler current = this.jet;
		EventHandler expected;
		do {
			expected = current;
			EventHandler removed = (EventHandler)Delegate.Remove(expected, handler);
			current = System.Threading.Interlocked.CompareExchange(ref this.jet, removed, expected);
		} while (current != expected);
	}
	private void RaisePaused(EventArgs e) {
		jet?.Invoke(this, e);
	}

	public void AddResumed(EventHandler handler) {
		EventHandler current;
		EventHandler expected;
		current = this.jeu;
		do {
			expected = current;
			EventHandler combined = (EventHandler)Delegate.Combine(expected, handler);
			current = System.Threading.Interlocked.CompareExchange(ref this.jeu, combined, expected);
		} while(current != expected);
	}
	public void RemoveResumed(EventHandler handler) {
		EventHandler current = this.jeu;
		EventHandler expected;
		do {
			expected = current;
			EventHandler removed = (EventHandler)Delegate.Remove(expected, handler);
			current = System.Threading.Interlocked.CompareExchange(ref this.jeu, removed, expected);
		} while (current != expected);
	}
	private void RaiseResumed(ChannelSlot e) {
		jeu?.Invoke(this, e);
	}
	/// <summary>
	/// Wraps a plain string in a new ChannelSlot so that resumed subscribers receive it as their
	/// event argument.
	/// </summary>
	private void RaiseResumedMessage(string message) {
		RaiseResumed(new ChannelSlot(message));
	}

	/// <summary>
	/// The add/remove pair for failure events uses the same retry loop as all the others.
	/// </summary>
	public void AddFailed(EventHandler handler) {
		EventHandler current;
		EventHandler expected;
		current = this.jev;
		do {
			expected = current;
			EventHandler combined = (EventHandler)Delegate.Combine(expected, handler);
			current = System.Threading.Interlocked.CompareExchange(ref this.jev, combined, expected);
		} while(current != expected);
	}
	public void RemoveFailed(EventHandler handler) {
		EventHandler current = this.jev;
		EventHandler expected;
		do {
			expected = current;
			EventHandler removed = (EventHandler)Delegate.Remove(expected, handler);
			current = System.Threading.Interlocked.CompareExchange(ref this.jev, removed, expected);
		} while (current != expected);
	}
	private void RaiseFailed(EventArgs e) {
		jev?.Invoke(this, e);
	}

	/// <summary>
	/// Read-and-clear: a second call with no new message in between returns String.Empty. The read
	/// and the reset are two separate field operations, not one atomic step.
	/// </summary>
	public string TakeMessage() {
		String str = jew;
		jew = String.Empty;
		return str;
	}
	/// <summary>
	/// This only stores the flag in jex. Nothing else in this file reads it.
	/// </summary>
	public void SetSilent(bool value) {
		jex = value;
	}
}
