/*
 * Stand-in for the obfuscator's code-virtualisation engine that ran the bodies of
 * AppEnvironment.SendStatus, QueryRemoteFlag, KeyedEncoder.ifk, MountController.NotifyHostOpened
 * and NotifyHostClosed, and ResourceCipher's Protect, Unprotect and GetResourceData. Those bodies
 * are not in the sources, so each call into the engine fails with NotSupportedException.
 */
using System;
using System.IO;

internal sealed class RemoteInvoker
{
	private static readonly RemoteInvoker engine = new RemoteInvoker();

	public static RemoteInvoker gkf()
	{
		return engine;
	}

	public static Stream gkd()
	{
		return Stream.Null;
	}

	public void bye(Stream code, string key, object[] args)
	{
		cal(code, key, args);
	}

	public object cal(Stream code, string key, object[] args)
	{
		throw new NotSupportedException("The virtualised body " + key + " is not in the program's sources.");
	}
}
