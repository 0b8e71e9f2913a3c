/*
 * The string decoder that the hidden strings of this folder are read through. The original
 * decoder is not part of the program's sources; this one decodes nothing: each id stands for
 * itself as its own decimal text.
 */
using System.Globalization;

internal static class StringDecoder
{
    public static string iaa(int id)
    {
        return id.ToString(CultureInfo.InvariantCulture);
    }
}
