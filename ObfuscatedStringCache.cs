/*
 * The string decoder that the hidden strings of this folder are read through. The original
 * decoder is not part of the program's sources; this one decodes nothing: each id stands for
 * itself as its own decimal text, so equal ids give equal strings and none is empty.
 */
using System.Globalization;

internal static class ObfuscatedStringCache
{
    public static string GetString(int id)
    {
        return id.ToString(CultureInfo.InvariantCulture);
    }
}
