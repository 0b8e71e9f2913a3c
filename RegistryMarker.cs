/*
 * Records per-port UTC timestamp markers under the current user's registry (moved here from
 * ServicesuUploaderProZalreniaHelpVellaRa.cs, whose other classes stay out of the build).
 */
using System;
using Microsoft.Win32;

internal static class RegistryMarker
{
  /// <summary>
  /// The value name is formatted from the port number; the port counts as marked if either subkey
  /// holds that name in any registry view, and the search stops at the first hit.
  /// </summary>
  internal static bool IsMarked(ushort port)
  {
    string valueName = string.Format(ObfuscatedStringCache.GetString(667413157), port);
    foreach (RegistryView view in RegistryMarker.GetRegistryViews())
    {
      if (RegistryMarker.ValueExists(RegistryHive.CurrentUser, view, ObfuscatedStringCache.GetString(667413173), valueName))
        return true;
      if (RegistryMarker.ValueExists(RegistryHive.CurrentUser, view, ObfuscatedStringCache.GetString(667413192), valueName))
        return true;
    }
    return false;
  }

  /// <summary>
  /// Writes the current UTC time as a formatted string; for each view the second subkey is tried
  /// only when the write to the first fails, and the result is true if any view took the value.
  /// </summary>
  internal static bool TryMark(ushort port)
  {
    bool flag = false;
    try
    {
      string valueName = string.Format(ObfuscatedStringCache.GetString(667413157), port);
      string timestamp = DateTime.UtcNow.ToString(ObfuscatedStringCache.GetString(667413252));
      foreach (RegistryView view in RegistryMarker.GetRegistryViews())
      {
        if (RegistryMarker.WriteValue(RegistryHive.CurrentUser, view, ObfuscatedStringCache.GetString(667413173), valueName, timestamp))
          flag = true;
        else if (RegistryMarker.WriteValue(RegistryHive.CurrentUser, view, ObfuscatedStringCache.GetString(667413192), valueName, timestamp))
          flag = true;
      }
    }
    catch
    {
      // WriteValue catches its own errors, so this catch only sees failures outside it, such as
      // formatting, and then reports false even if an earlier view succeeded.
      flag = false;
    }
    return flag;
  }

  /// <summary>
  /// On a 32-bit OS the single element is default(RegistryView), which is RegistryView.Default; on
  /// a 64-bit OS both the 64-bit and the 32-bit view are visited, in that order.
  /// </summary>
  private static RegistryView[] GetRegistryViews() => !Environment.Is64BitOperatingSystem ? new RegistryView[1] : new RegistryView[2]
  {
    RegistryView.Registry64,
    RegistryView.Registry32
  };

  /// <summary>
  /// Opens the key read-only and compares value names with ordinal, case-sensitive matching; a
  /// missing key or any exception counts as not found.
  /// </summary>
  private static bool ValueExists(
    RegistryHive hive,
    RegistryView view,
    string subKeyPath,
    string valueName)
  {
    try
    {
      using (RegistryKey registryKey1 = RegistryKey.OpenBaseKey(hive, view))
      {
        using (RegistryKey registryKey2 = registryKey1.OpenSubKey(subKeyPath, false))
        {
          if (registryKey2 == null)
            return false;
          foreach (string name in registryKey2.GetValueNames())
          {
            if (string.Equals(name, valueName, StringComparison.Ordinal))
              return true;
          }
        }
      }
    }
    catch
    {
    }
    return false;
  }

  /// <summary>
  /// CreateSubKey opens the path writable and creates any missing part of it; any exception, such
  /// as denied access, returns false instead of propagating.
  /// </summary>
  private static bool WriteValue(
    RegistryHive hive,
    RegistryView view,
    string subKeyPath,
    string valueName,
    string value)
  {
    try
    {
      using (RegistryKey registryKey1 = RegistryKey.OpenBaseKey(hive, view))
      {
        using (RegistryKey registryKey2 = registryKey1.CreateSubKey(subKeyPath, true))
        {
          if (registryKey2 == null)
            return false;
          registryKey2.SetValue(valueName, value, RegistryValueKind.String);
          return true;
        }
      }
    }
    catch
    {
      return false;
    }
  }
}
