/*
 * Lists the files in a directory that match a pattern and rejects a null directory; GetFiles
 * searches only the top level and returns the matches as an array.
 */
using System;
using System.Collections.Generic;
using System.IO;

internal sealed class DirectoryScanner
{
	public DirectoryScanner ()
	{
	}
	public static IEnumerable<FileInfo> EnumerateFiles (DirectoryInfo info, string pattern)
	{
		if (info == null)
		{
			throw new ArgumentNullException (ObfuscatedStringCache.GetString (667324247));
		}
		return info.GetFiles (pattern);
	}
}
