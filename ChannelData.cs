/*
 * Holds one frame of samples stored as shorts in hundredths, so 12.34 is kept as 1234, together
 * with a gain, a step size and a timestamp. ReadSample converts stored values back to floats and
 * can add an instrument correction, and FindTransitionTime feeds SignalRecording's smoothing.
 */
using System;

internal class ChannelData : TraceData
{
	private double gain;
	private ushort stepSize = 100;
	/// <summary>
	/// Every sample starts as short.MinValue, which reads back as -327.68 until it is set.
	/// </summary>
	public ChannelData (ushort frame_length, ushort sweep_resolution, double sweep_start_frequency
		)
	{
		gain = sweep_start_frequency;
		stepSize = sweep_resolution;
		SetTimestamp (DateTime.Now);
		length = frame_length;
		SetSamples (new short[(int)length]);
		for (int i = 0; i < length; i++)
		{
			GetSamples () [i] = short.MinValue;
		}
	}
	public ChannelData (float single_channel_value, double sweep_start_frequency)
	{
		SetTimestamp (DateTime.Now);
		length = 1;
		gain = sweep_start_frequency;
		SetSamples (new short[1]);
		for (int i = 0; i < length; i++)
		{
			GetSamples () [i] = (short)(single_channel_value * 100f);
		}
	}
	public double Gain ()
	{
		return gain;
	}
	public void SetGain (double value)
	{
		gain = value;
	}
	public ushort StepSize ()
	{
		return stepSize;
	}
	public void SetStepSize (ushort value)
	{
		stepSize = value;
	}
	public uint TotalDuration ()
	{
		// The span from the first sample to the last: 101 samples at step size 100 give 10000.
		return ((uint)length - 1u) * (uint)stepSize;
	}
	public uint BaseOffset ()
	{
		return 0u;
	}
	/// <summary>
	/// Tracks a running maximum and replaces each sample lying more than 3 + match_adj below it
	/// with the reading at FindMinIndex. With match_adj 0, the readings -50, -52, -54 replace only
	/// the third.
	/// </summary>
	public void AdjustFlaggedSamples (bool chan_match, CalibrationTable inst, bool use_inst_offsets, float match_adj
		)
	{
		if (chan_match)
		{
			float num = ReadSample (FindMinIndex (), inst, use_inst_offsets);
			float num2 = -140f;
			float num3 = -140f;
			for (ushort num4 = 0; num4 < GetLength (); num4 += 1)
			{
				num2 = ReadSample (num4, inst, use_inst_offsets);
				if (num2 > num3)
				{
					num3 = num2;
				}
				if (num3 - num2 > 3f + match_adj)
				{
					SetSample (num4, num);
				}
			}
		}
	}
	public float GetSampleValue (ushort index)
	{
		return ReadSample (index, null, false);
	}
	/// <summary>
	/// An index past the end of the frame reads -140 plus GetOffset().
	/// </summary>
	public float ReadSample (ushort index, CalibrationTable inst, bool use_inst_offsets)
	{
		if ((int)index < length)
		{
			if (inst != null && use_inst_offsets)
			{
				return (float)GetSamples () [(int)index] / 100f + inst.GetCorrection ((int)gain);
			}
			return (float)GetSamples () [(int)index] / 100f;
		}
		return -140f + (float)GetOffset ();
	}
	/// <summary>
	/// Exceptions while formatting are swallowed, and the text built so far is returned.
	/// </summary>
	public string Describe (string name)
	{
		string text = name + ObfuscatedStringCache.GetString (667395195) + 
			length.ToString () + ObfuscatedStringCache.GetString (667391386)
;
		try
		{
			for (ushort num = 0; num < GetLength (); num += 1)
			{
				if (num > 0)
				{
					text += ObfuscatedStringCache.GetString (667406277);
				}
				text += GetSampleValue (num).ToString (ObfuscatedStringCache.GetString (667391413));
			}
		}
		catch
		{
		}
		return text;
	}
	public bool HasSameLayout (ChannelData otherFrame)
	{
		return otherFrame.StepSize () == stepSize && (int)otherFrame.GetLength () == length;
	}
	/// <summary>
	/// A forward scan tracks a running peak and stops at the first sample more than 3.25 below it.
	/// A backward scan tracks a running low and stops at the first sample more than 3.25 above it.
	/// The result is stepSize × (index − 1), so a hit at index 5 with step 100 gives 400; no hit,
	/// or an exception, gives 0.
	/// </summary>
	public float FindTransitionTime (bool forward)
	{
		ushort num;
		float num4 = 0f;
		try
		{
			bool flag = false;
			float num3 = -140f;
			float num5 = -140f;
			float num6 = 50f;
			if (!forward)
			{
				num3 = 50f;
			}
			for (num = 0; num < GetLength (); num += 1)
			{
				num3 = GetSampleValue (num);
				if (forward)
				{
					if (num3 > num5)
					{
						num5 = num3;
					}
					flag = (double)(num5 - num3) > 3.25;
				}
				else
				{
					if (num3 < num6)
					{
						num6 = num3;
					}
					flag = (double)(num3 - num6) > 3.25;
				}
				if (flag)
				{
					num4 = (float)stepSize * (float)(num - 1);
					break;
				}
			}
		}
		catch
		{
			num4 = 0f;
		}
		return num4;
	}
}
