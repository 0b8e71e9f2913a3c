/*
 * The settings type that CryptoStreamWriter's constructor takes. Its members are not in the sources
 * and nothing reads it: CryptoStreamWriter ignores it.
 */
internal sealed class CipherSettings
{
}
