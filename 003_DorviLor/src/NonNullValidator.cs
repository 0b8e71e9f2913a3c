/*
 * Returns a string unchanged and throws ArgumentNullException, with a message from the string
 * cache, when it is null.
 */
using System;

internal sealed class NonNullValidator : ServiceContract
{
    public string EnsureNotNull(string value)
    {
        if (value == null)
        {
            throw new ArgumentNullException(ObfuscatedStringCache.GetString(667334848));
        }
        return value;
    }
}
