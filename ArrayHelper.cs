/*
 * Int-array helpers that IntArrayKey uses: Copy copies an array (null stays null), ContentEquals
 * compares two arrays by content and ContentHash hashes an array by content, so equal contents give
 * equal hashes.
 */
internal static class ArrayHelper
{
    internal static int[] Copy(int[] values)
    {
        return values == null ? null : (int[])values.Clone();
    }

    internal static bool ContentEquals(int[] first, int[] second)
    {
        if (first == second)
        {
            return true;
        }
        if (first == null || second == null || first.Length != second.Length)
        {
            return false;
        }
        for (int index = 0; index < first.Length; index++)
        {
            if (first[index] != second[index])
            {
                return false;
            }
        }
        return true;
    }

    internal static int ContentHash(int[] values)
    {
        if (values == null)
        {
            return 0;
        }
        int hash = values.Length + 1;
        foreach (int value in values)
        {
            hash = hash * 257 ^ value;
        }
        return hash;
    }
}
