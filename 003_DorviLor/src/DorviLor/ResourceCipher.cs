/*
 * Protect and Unprotect put the data and the password into a two-element argument array. They pass
 * it, with a fixed key string and the resource stream, to the engine from ResourceLoader, and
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
			return (byte[])ResourceLoader.GetOrCreateEngine().dop(ResourceLoader.GetResourceStream(), "oF;<=$OR4,", args);
		}
		public static byte[] Unprotect(byte[] data, string password)
		{
			object[] args = new object[2];
			args[0] = data;
			args[1] = password;
			return (byte[])ResourceLoader.GetOrCreateEngine().dop(ResourceLoader.GetResourceStream(), "_[[+a$OR4/", args);
		}
		private static byte[] GetResourceData()
		{
			return (byte[])ResourceLoader.GetOrCreateEngine().dop(ResourceLoader.GetResourceStream(), "mLB[7$OR4#", null);
		}
	}
}
