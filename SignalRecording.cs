/*
 * Holds a bounded list of sweep frames and moves them to and from a file. The file has a header
 * (version tag, mode, gain, offset, step size, frame count, frame length, four text fields), then
 * the uncompressed and compressed sizes, then a GZip block of frames, each an ASCII timestamp with
 * a length prefix followed by one double per sample. ResetState clears both the frames and the
 * five-value window that ComputeSmoothedValue uses.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

internal sealed class SignalRecording : BoundedRecordList
{
	private List<float> recentValues = new List<float>();
	public SignalRecording (ushort channelCount) : base(channelCount)
	{
		ResetState ();
	}
	/// <summary>
	/// Both the constructor and LoadRecording call this; Items is replaced with a fresh array of
	/// MaxCount entries.
	/// </summary>
	public void ResetState ()
	{
		Clear ();
		Items = new ChannelData[MaxCount];
		recentValues.Clear ();
	}
	/// <summary>
	/// Writes nothing and returns false when the list is empty. The first frame's gain, step size
	/// and length go into the header, and writing stops at the first later frame whose layout
	/// differs. BinaryWriter.Write(string) throws on any null text argument.
	/// </summary>
	public bool SaveRecording (BoundedRecordList.FileVersion format, string fileName, string patientLastName, string patientFirstName, CalibrationTable instrument, string comment, string patientID)
	{
		bool result = false;
		if (GetLastIndex () >= 0)
		{
			ChannelData firstFrame = (ChannelData)Items[0];
			int num = 0;
			FileStream fileStream = null;
			try
			{
				fileStream = new FileStream (fileName, FileMode.Create);
				BinaryWriter binaryWriter = new BinaryWriter (fileStream);
				try
				{
					// The count written here is the list size; it is overwritten later by the
					// number of frames actually written.
					binaryWriter.Write (BoundedRecordList.GetDefaultVersionTag ());
					binaryWriter.Write ((ushort)format);
					binaryWriter.Write (firstFrame.Gain ());
					binaryWriter.Write (firstFrame.BaseOffset ());
					binaryWriter.Write (firstFrame.StepSize ());
					binaryWriter.Write ((uint)GetCount ());
					binaryWriter.Write (firstFrame.GetLength ());
					binaryWriter.Write (patientFirstName);
					binaryWriter.Write (patientLastName);
					binaryWriter.Write (comment);
					binaryWriter.Write (patientID);
					MemoryStream memoryStream = new MemoryStream ();
					byte[] array;
					// leaveOpen is true, so memoryStream stays readable after the GZip stream is
					// disposed.
					using (GZipStream gzipStream = new GZipStream (memoryStream, CompressionMode.Compress, true))
					{
						int num2 = 0;
						BinaryWriter binaryWriter2 = new BinaryWriter (gzipStream);
						try
						{
							for (int i = 0; i <= GetLastIndex (); i++)
							{
								ChannelData frame = (ChannelData)Items[i];
								if (frame.HasSameLayout (firstFrame))
								{
									string @string = Items[i].GetTimestamp ().ToString (ObfuscatedStringCache.GetString (667413252));
									binaryWriter2.Write (@string.Length);
									array = System.Text.Encoding.ASCII.GetBytes (@string);
									binaryWriter2.Write (array, 0, array.Length);
									// num2 counts uncompressed bytes: 4 for the length prefix,
									// plus the timestamp, plus 8 per sample; a 19-character
									// timestamp with 100 samples adds 823.
									num2 += array.Length + 4;
									num++;
									for (ushort num3 = 0; num3 < firstFrame.GetLength(); num3 += 1)
									{
										binaryWriter2.Write ((double)frame.GetSampleValue (num3));
									}
									num2 += 8 * (int)firstFrame.GetLength ();
								}
								else
								{
									break;
								}
							}
						}
						finally
						{
							// Disposing this writer also disposes the GZip stream, which flushes
							// the last compressed bytes into memoryStream before it is read back.
							if (binaryWriter2 != null)
							{
								((IDisposable)binaryWriter2).Dispose ();
							}
						}
						memoryStream.Position = 0L;
						array = new byte[memoryStream.Length];
						memoryStream.Read (array, 0, array.Length);
						binaryWriter.Write (num2);
						binaryWriter.Write (array.Length);
						binaryWriter.Write (array, 0, array.Length);
					}
					// Rewrites the fixed-width header fields at their same widths, so only the
					// frame count changes and the strings that follow stay in place.
					fileStream.Seek (0L, System.IO.SeekOrigin.Begin);
					binaryWriter.Write (BoundedRecordList.GetDefaultVersionTag ());
					binaryWriter.Write ((ushort)format);
					binaryWriter.Write (firstFrame.Gain ());
					binaryWriter.Write (firstFrame.BaseOffset ());
					binaryWriter.Write (firstFrame.StepSize ());
					binaryWriter.Write (num);
					result = true;
				}
				finally
				{
					if (binaryWriter != null)
					{
						((IDisposable)binaryWriter).Dispose ();
					}
				}
			}
			finally
			{
				if (fileStream != null)
				{
					((IDisposable)fileStream).Dispose ();
				}
			}
		}
		return result;
	}
	/// <summary>
	/// Returns false for an unknown tag or for sizes that do not fit the data. The mode is read
	/// from version 6 on, the gain from version 9 on (1000 before that), and the comment and ID
	/// from version 7 on. The out strings get defaults first, so they hold values even when false
	/// is returned.
	/// </summary>
	public bool LoadRecording (string fileName, out string patientLastName, out string patientFirstName, out string comment, out string patientID)
	{
		patientFirstName = ObfuscatedStringCache.GetString (667395031);
		patientLastName = ObfuscatedStringCache.GetString (667395074);
		comment = ObfuscatedStringCache.GetString (667413025);
		patientID = ObfuscatedStringCache.GetString (667413025);
		FileStream fileStream = null;
		try
		{
			fileStream = new FileStream (fileName, FileMode.Open, FileAccess.Read);
			BinaryReader binaryReader = new BinaryReader (fileStream);
			try
			{
				// The reader now owns the file stream; clearing the variable keeps the outer
				// finally from disposing it a second time.
				fileStream = null;
				string a = binaryReader.ReadString ();
				if (!IsValidVersionTag (a))
				{
					return false;
				}
				ushort num = BoundedRecordList.ParseVersion (a);
				if (num < 6)
				{
					SetMode ((BoundedRecordList.FileVersion)1);
				}
				else
				{
					SetMode ((BoundedRecordList.FileVersion)binaryReader.ReadUInt16 ());
				}
				double gain = 1000.0;
				if (num > 8)
				{
					gain = binaryReader.ReadDouble ();
				}
				binaryReader.ReadUInt32 ();
				// This is the step-size field of the saved header; each frame receives it as its
				// second constructor argument, and num3 below is the samples per frame.
				ushort channel_count = binaryReader.ReadUInt16 ();
				uint num2 = 0u;
				num2 = binaryReader.ReadUInt32 ();
				ushort num3 = binaryReader.ReadUInt16 ();
				patientFirstName = ObfuscatedStringCache.GetString (667395112) + binaryReader.ReadString ();
				patientLastName = ObfuscatedStringCache.GetString (667395112) + binaryReader.ReadString ();
				if (num < 7)
				{
					comment = ObfuscatedStringCache.GetString (667413025);
					patientID = ObfuscatedStringCache.GetString (667413025);
				}
				else
				{
					comment = binaryReader.ReadString ();
					patientID = binaryReader.ReadString ();
				}
				MemoryStream memoryStream = new MemoryStream ();
				try
				{
					int num4 = 0;
					BinaryReader binaryReader2 = binaryReader;
					byte[] array = null;
					num4 = binaryReader.ReadInt32 ();
					int count = binaryReader.ReadInt32 ();
					// Rejects negative sizes and any compressed block longer than the bytes left
					// in the file.
					if (num4 < 0 || count < 0 || count > binaryReader.BaseStream.Length - binaryReader.BaseStream.Position)
					{
						return false;
					}
					array = new byte[4096];
					MemoryStream memoryStream2 = new MemoryStream ();
					try
					{
						byte[] buffer = binaryReader.ReadBytes (count);
						memoryStream2.Write (buffer, 0, buffer.Length);
						memoryStream2.Position = 0L;
						GZipStream gzipStream = new GZipStream (memoryStream2, CompressionMode.Decompress);
						try
						{
							int remaining = num4;
							int read;
							// Inflates at most num4 bytes, the stated uncompressed size, in chunks
							// of 4096 bytes, and stops early if the stream ends.
							while (remaining > 0 && (read = gzipStream.Read (array, 0, Math.Min (array.Length, remaining))) > 0)
							{
								memoryStream.Write (array, 0, read);
								remaining -= read;
							}
						}
						finally
						{
							if (gzipStream != null)
							{
								((IDisposable)gzipStream).Dispose ();
							}
						}
						memoryStream.Position = 0L;
						binaryReader2 = new BinaryReader (memoryStream);
					}
					finally
					{
						if (memoryStream2 != null)
						{
							((IDisposable)memoryStream2).Dispose ();
						}
					}
					// Each frame needs at least 4 + 8 × samples bytes, so 10 frames of 3 samples
					// need 280 bytes; the product is computed in ulong.
					if ((ulong)num2 * (4UL + 8UL * (ulong)num3) > (ulong)memoryStream.Length)
					{
						return false;
					}
					System.Collections.Generic.List<ChannelData> loaded = new System.Collections.Generic.List<ChannelData> ();
					ChannelData frame = null;
					for (uint num5 = 0u; num5 < num2; num5 += 1u)
					{
						ushort channel_count2 = num3;
						// Mode 2 builds FieldPointMessage frames and every other mode builds
						// ValueStringParser frames.
						if (GetMode () == (BoundedRecordList.FileVersion)2)
						{
							frame = new FieldPointMessage (num3, channel_count, gain);
						}
						else
						{
							frame = new ValueStringParser (num3, channel_count, gain);
						}
						num4 = binaryReader2.ReadInt32 ();
						if (num4 < 0 || num4 > memoryStream.Length - memoryStream.Position)
						{
							return false;
						}
						string text = string.Empty;
						byte[] bytes = binaryReader2.ReadBytes (num4);
						text = System.Text.Encoding.ASCII.GetString (bytes);
						// The timestamp is set only when it is non-empty and decodes to one
						// character per byte. It is read in the format it was written in, else by
						// DateTime.Parse, which throws on text it cannot read.
						if (text.Length == num4 && num4 > 0)
						{
							frame.SetTimestamp (TraceSet.ParseTimestamp (text));
						}
						float num6 = 0f;
						for (ushort num7 = 0; num7 < channel_count2; num7 += 1)
						{
							num6 = (float)binaryReader2.ReadDouble ();
							frame.SetSample (num7, num6);
						}
						loaded.Add (frame);
					}
					// The recording is replaced only once every frame has been read, so a
					// rejected file leaves it as it was.
					ResetState ();
					Items = new ChannelData[num2];
					foreach (ChannelData loadedFrame in loaded)
					{
						Add (loadedFrame);
					}
					if (binaryReader2 != binaryReader)
					{
						binaryReader2.Dispose ();
					}
				}
				finally
				{
					if (memoryStream != null)
					{
						((IDisposable)memoryStream).Dispose ();
					}
				}
				return true;
			}
			finally
			{
				if (binaryReader != null)
				{
					((IDisposable)binaryReader).Dispose ();
				}
			}
		}
		finally
		{
			if (fileStream != null)
			{
				((IDisposable)fileStream).Dispose ();
			}
		}
	}
	/// <summary>
	/// Keeps the defaults -140 and 50 when the list is empty. With bandSwitched only the last frame
	/// is scanned, otherwise every frame; each frame is walked using the first frame's sample
	/// count, and instrument offsets apply whenever an instrument is given.
	/// </summary>
	public void GetValueRange (out double maximum, out double minimum, CalibrationTable instrument, bool bandSwitched
		)
	{
		maximum = -140.0;
		minimum = 50.0;
		if (GetLastIndex () < 0)
		{
			return;
		}
		bool seen = false;
		for (uint num = System.Convert.ToUInt32 (bandSwitched ? (long)GetLastIndex () : 0L); (long)((ulong)num) <= (long)GetLastIndex (); num += 1u)
		{
			for (ushort num2 = 0; num2 < Items[0].GetLength(); num2 += 1)
			{
				double num3 = ((ChannelData)Items[(int)num]).ReadSample (num2, instrument, instrument != null);
				if (!seen || maximum < num3)
				{
					maximum = num3;
				}
				if (!seen || minimum > num3)
				{
					minimum = num3;
				}
				seen = true;
			}
		}
	}
	/// <summary>
	/// Pushes the newest frame's transition time into a five-value window. When the previous value
	/// is at least 50, it returns the mean from the first entry at or above 50 through the newest;
	/// the window 10, 60, 70 gives (60 + 70) / 2 = 65. Any exception, such as an empty list, yields
	/// 0.
	/// </summary>
	public float ComputeSmoothedValue (bool fromChan0)
	{
		float num = 0f;
		try
		{
			num = ((ChannelData)GetAt ((ushort)(GetCount () - 1))).FindTransitionTime (fromChan0);
			if (recentValues.Count >= 5)
			{
				recentValues.RemoveAt (0);
			}
			recentValues.Add (num);
			int count = recentValues.Count;
			if (count > 1 && this.recentValues.ElementAt (count - 2) >= 50f)
			{
				int num2 = recentValues.FindIndex (delegate(float item)
				{
					return item >= 50f;
				});
				num = 0f;
				for (int i = num2; i < count; i++)
				{
					num += recentValues.ElementAt (i);
				}
				// The divisor is at least 2: the entry at count - 2 qualifies, so the first match
				// lies at or before it.
				num /= (count - num2);
			}
		}
		catch
		{
			num = 0f;
		}
		return num;
	}
}
