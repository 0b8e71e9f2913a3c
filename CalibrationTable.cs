/*
 * Per-frequency level corrections of the instrument, in dB, keyed by whole megahertz. Sweeps,
 * recordings and their exports add the correction at a point's frequency when a table is given.
 * The program starts with an empty table, so every correction is 0 until entries are added.
 */
using System.Collections.Generic;
using System.Globalization;

internal sealed class CalibrationTable
{
    private readonly Dictionary<int, float> corrections = new Dictionary<int, float>();

    public float GetCorrection(int frequencyMhz)
    {
        float correction;
        return corrections.TryGetValue(frequencyMhz, out correction) ? correction : 0f;
    }

    /// <summary>Whether a correction is held for the frequency written in key, in megahertz.</summary>
    public bool Contains(string key)
    {
        int frequencyMhz;
        return int.TryParse(key, NumberStyles.Integer, CultureInfo.InvariantCulture, out frequencyMhz) && corrections.ContainsKey(frequencyMhz);
    }

    public float GetValue(int frequencyMhz)
    {
        return GetCorrection(frequencyMhz);
    }
}
