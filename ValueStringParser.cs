/*
 * ValueStringParser turns an encoded text into float samples of a ChannelData trace. After a
 * two-character prefix, each character becomes one sample: it is scaled, corrected for factor and
 * attenuation through TraceData.ApplyCorrection, and shifted by the stored offset.
 */
using System;
using System.Diagnostics.Contracts;
using System.Security;
using System.Security.Permissions;
using System.Runtime.CompilerServices;
using System.Windows.Forms;


internal sealed class ValueStringParser : ChannelData
{
    public ValueStringParser( float start, double step ) : base ( start, step )
    { }


	public ValueStringParser( ushort first, ushort second, double step ) : base( first, second, step)
	{ }


    public bool TryParse(string text, float offset, TraceData.InputAttenuation attenuation, double factor )
    {
        bool result = true;
        // The offset is stored before parsing, and every sample adds it.
        this.SetOffset( offset );

        try
        {
            // Samples are read starting at index 2, just after the prefix. One character is needed
            // per sample up to GetLength.
            if (text.Length > 2 && text.StartsWith(ObfuscatedStringCache.GetString(667386986)))
            {
                ushort index = 0;
                while ((int)index < (int)this.GetLength())
                {
                    char ch = text[2 + (int)index];
                    // Convert.ToByte throws for characters above 255. A text that is too short
                    // throws on the index. Both land in the catch and give false, and samples
                    // already written stay set.
                    float value = (float)Convert.ToByte(ch);
                    // Character code 40 gives 40 / -2 + 10 = -10. That is passed as -1000
                    // hundredths to ApplyCorrection, and the result is divided by 100 again.
                    value = value / -2f;
                    value += 10f;
                    value = TraceData.ApplyCorrection( factor, (short)(value * 100f), attenuation ) / 100f;
                    this.SetSample(index, value + this.GetOffset());
                    index += 1;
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
