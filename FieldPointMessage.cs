/*
 * One power-meter capture: the sibling of ValueStringParser for the power-meter mode. The frame
 * text carries the same two-character prefix and then one character per sample; each character
 * is a reading from 0 to 255 whose quarter plus the attenuation gives the level in dB, as the
 * controller reads single power readings, and the stored offset is added to every sample.
 */
using System;

internal sealed class FieldPointMessage : ChannelData
{
    public FieldPointMessage(ushort sampleCount, ushort sampleTimeUs, double frequencyMhz) : base(sampleCount, sampleTimeUs, frequencyMhz)
    {
    }

    public FieldPointMessage(float level, double frequencyMhz) : base(level, frequencyMhz)
    {
    }

    public bool TryParse(string text, int offset, int attenuation)
    {
        bool result = true;
        this.SetOffset(offset);
        try
        {
            if (text.Length > 2 && text.StartsWith(ObfuscatedStringCache.GetString(667386986)))
            {
                for (ushort index = 0; index < this.GetLength(); index += 1)
                {
                    float level = Convert.ToByte(text[2 + index]) / 4f + attenuation;
                    this.SetSample(index, level + this.GetOffset());
                }
            }
            else
            {
                result = false;
            }
        }
        catch (Exception)
        {
            result = false;
        }
        return result;
    }
}
