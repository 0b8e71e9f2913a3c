/*
 * Decides AppEnvironment.CanRun once at start: the program may run unless a process with one of
 * the names that AppEnvironment.IsSuspiciousName knows is running beside it.
 */
using System.Diagnostics;

internal static class EnvironmentChecker
{
	public static bool kva()
	{
		foreach (Process process in Process.GetProcesses())
		{
			using (process)
			{
				try
				{
					if (AppEnvironment.IsSuspiciousName(process.ProcessName))
					{
						return false;
					}
				}
				catch (System.InvalidOperationException)
				{
					// The process ended while the list was read.
				}
			}
		}
		return true;
	}
}
