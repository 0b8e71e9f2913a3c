/*
 * Provides TimeSpan.MinValue as a shared marker named for an invalid timeout.
 */
using System;

internal static class TimeoutConstants
{
	public static readonly TimeSpan InvalidTimeout = TimeSpan.MinValue;
}
