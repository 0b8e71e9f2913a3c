/// <summary>
/// A Trace that can fill its points from a string. After a prefix check, each character from index
/// 2 onward becomes a level that Units.het converts, plus hem(). A missing prefix or any exception
/// makes the method return false.
/// </summary>
internal sealed class Waveform : Trace
{
	public Waveform(float offset, double scale)
		: base(offset, scale)
	{
	}

	public Waveform(ushort pointCount, ushort setting, double scale)
		: base(pointCount, setting, scale)
	{
	}

	public bool TryApplyPattern(string data, float offset, Units.AttenuationSetting attenuation, double reference)
	{
		bool result = true;
		hen(offset);
		try
		{
			if (data.Length > 2 && data.StartsWith(StringTable.nlv(429731229)))
			{
				for (ushort point = 0; point < hep(); point += 1)
				{
					// A character code of 40 gives 40 / -2 + 10 = -10 before conversion. Codes
					// above 255 make Convert.ToByte throw, and data shorter than hep() + 2 makes
					// the indexing throw; both are caught and reported as false.
					float value = System.Convert.ToByte(data[2 + (int)point]) / -2f;
					value += 10f;
					value = Units.het(reference, value, attenuation);
					hex(point, value + hem());
				}
			}
			else
			{
				result = false;
			}
		}
		catch (System.Exception)
		{
			result = false;
		}
		return result;
	}
}
