/*
 * Encodes bytes with a key for AppEnvironment.SaveEncodedId. Its body was virtualised by the
 * obfuscator, so it runs through the RemoteInvoker engine stand-in.
 */
internal static class KeyedEncoder
{
	public static byte[] ifk(byte[] data, string key)
	{
		return (byte[])RemoteInvoker.gkf().cal(RemoteInvoker.gkd(), string.Empty, new object[] { data, key });
	}
}
