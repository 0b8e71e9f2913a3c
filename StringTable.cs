/*
 * The string decoder that the hidden strings are read through under the names Get, nlv and gso
 * (one decoder, rendered under three names). The original decoder is not part of the program's
 * sources; this one decodes nothing: each id stands for itself as its own decimal text.
 */
using System.Globalization;

internal static class StringTable
{
    public static string Get(int id)
    {
        return id.ToString(CultureInfo.InvariantCulture);
    }

    public static string nlv(int id)
    {
        return Get(id);
    }

    public static string gso(int id)
    {
        return Get(id);
    }
}
