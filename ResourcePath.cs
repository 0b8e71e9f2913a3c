/*
 * Splits slash-separated paths at the last '/' into a directory and a file name. Only '/' counts
 * as a separator, so backslashes stay part of the names. Parse and ExtractDirectory use the same
 * cached directory texts for a path with no slash and for a path with a leading slash.
 */
using System;

internal sealed class ResourcePath
{
    private string directory;
    private string fileName;

    public ResourcePath()
    {
    }

    public string GetDirectory()
    {
        return directory;
    }

    private void SetDirectory(string value)
    {
        directory = value;
    }

    public string GetFileName()
    {
        return fileName;
    }

    private void SetFileName(string value)
    {
        fileName = value;
    }

    /// <summary>
    /// Trace: "a/b/c.txt" gives directory "a/b" and file "c.txt"; "a/b/" leaves the file name null;
    /// "c.txt" gets the no-slash directory text; an empty string throws.
    /// </summary>
    public static ResourcePath Parse(string path)
    {
        if (path == null)
        {
            throw new ArgumentNullException(ObfuscatedStringCache.GetString(667326885));
        }
        ResourcePath result = new ResourcePath();
        int separator = path.LastIndexOf('/');
        if (separator == -1)
        {
            if (path.Length == 0)
            {
                throw new ArgumentException(ObfuscatedStringCache.GetString(667326888), ObfuscatedStringCache.GetString(667326928));
            }
            result.SetDirectory(ObfuscatedStringCache.GetString(667402939));
            result.SetFileName(path);
        }
        else if (separator == 0)
        {
            result.SetDirectory(ObfuscatedStringCache.GetString(667409820));
            // A lone "/" has nothing after the slash, so the file name stays null.
            if (path.Length > 1)
            {
                result.SetFileName(path.Substring(separator + 1));
            }
        }
        else
        {
            result.SetDirectory(path.Substring(0, separator));
            if (separator < path.Length - 1)
            {
                result.SetFileName(path.Substring(separator + 1));
            }
        }
        return result;
    }

    /// <summary>
    /// Unlike Parse, a trailing slash yields an empty string rather than null, and an empty path
    /// returns empty instead of throwing.
    /// </summary>
    public static string ExtractFileName(string path)
    {
        if (path == null)
        {
            throw new ArgumentNullException(ObfuscatedStringCache.GetString(667326939));
        }
        int separator = path.LastIndexOf('/');
        if (separator == -1)
        {
            return path;
        }
        if (separator == path.Length - 1)
        {
            return string.Empty;
        }
        return path.Substring(separator + 1);
    }

    /// <summary>
    /// Returns the same directory that Parse would set, without checking for an empty path.
    /// </summary>
    public static string ExtractDirectory(string path)
    {
        if (path == null)
        {
            throw new ArgumentNullException(ObfuscatedStringCache.GetString(667326958));
        }
        int separator = path.LastIndexOf('/');
        if (separator == -1)
        {
            return ObfuscatedStringCache.GetString(667402939);
        }
        if (separator == 0)
        {
            return ObfuscatedStringCache.GetString(667409820);
        }
        return path.Substring(0, separator);
    }
}
