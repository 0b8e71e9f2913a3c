/*
 * A plain sealed exception with a fixed COM GUID, created with or without a message.
 */
using System;
using System.Runtime.InteropServices;

[Guid("ebc25cf6-9120-4283-b972-0e5520d0000E")]
internal sealed class SecureStoreException : Exception
{
	public SecureStoreException()
	{
	}

	public SecureStoreException(string message) : base(message)
	{
	}
}
