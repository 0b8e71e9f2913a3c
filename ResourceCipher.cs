/*
 * Protect and Unprotect put the data and the password into a two-element argument array. They pass
 * it, with a fixed key string and the resource stream, to the engine from RemoteInvoker, and
 * return the engine's result as a byte array.
 */
using System.Windows.Forms;

namespace DorviLor
{
	internal static class ResourceCipher
	{
		public static byte[] Protect(byte[] data, string password)
		{
			object[] args = new object[2];
			args[0] = data;
			args[1] = password;
			// The cast throws if the engine returns a non-null object that is not a byte array.
			return (byte[])RemoteInvoker.gkf().cal(RemoteInvoker.gkd(), "oF;<=$OR4,", args);
		}
		public static byte[] Unprotect(byte[] data, string password)
		{
			object[] args = new object[2];
			args[0] = data;
			args[1] = password;
			return (byte[])RemoteInvoker.gkf().cal(RemoteInvoker.gkd(), "_[[+a$OR4/", args);
		}
		private static byte[] GetResourceData()
		{
			return (byte[])RemoteInvoker.gkf().cal(RemoteInvoker.gkd(), "mLB[7$OR4#", null);
		}
	}
}
