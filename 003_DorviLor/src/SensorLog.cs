/// <summary>
/// Holds a series of Trace entries in the base array klv, stores them in a binary file with a
/// gzip-compressed body and loads them back, and computes value ranges and a smoothed average. Save
/// writes a header and the compressed trace block, then seeks back to rewrite the header with the
/// number of traces actually written. Load parses every trace into a temporary list and replaces
/// the stored series only after all of them have parsed, so an early false return leaves the
/// current series as it was. recentValues holds up to five recent averages for ComputeAverage, and
/// Reset clears it.
/// </summary>
internal sealed class SensorLog : SeriesBase
{
	private System.Collections.Generic.List<float> recentValues = new System.Collections.Generic.List<float>();

	public SensorLog(ushort capacity)
		: base(capacity)
	{
		// Reset runs at construction, so klv is allocated before any other member reads it.
		Reset();
	}

	/// <summary>
	/// Calls the base kme, gives klv a fresh array of klx entries and empties the average history.
	/// </summary>
	public void Reset()
	{
		kme();
		klv = new Trace[(int)klx];
		recentValues.Clear();
	}

	public bool Save(SeriesBase.FileFormat format, string fileName, string name, string info, FrameAssembler assembler, string comment1, string comment2)
	{
		bool result;
		// A negative kma() counts as an empty series, so nothing is written and false is returned.
		if (kma() < 0)
		{
			result = false;
		}
		else
		{
			// The first trace supplies the header fields and the point count used for every
			// record; scanning stops at the first trace for which dwp against it is false.
			Trace first = (Trace)klv[0];
			int count = 0;
			System.IO.FileStream fileStream = null;
			try
			{
				fileStream = new System.IO.FileStream(fileName, System.IO.FileMode.Create);
				System.IO.BinaryWriter binaryWriter = new System.IO.BinaryWriter(fileStream);
				try
				{
					// This is the first header pass. The count slot holds kmb() for now and is
					// overwritten below with the number of traces actually written.
					binaryWriter.Write(SeriesBase.kmj());
					binaryWriter.Write((ushort)format);
					binaryWriter.Write((double)first.dwf());
					binaryWriter.Write(first.dwk());
					binaryWriter.Write(first.dwh());
					binaryWriter.Write((uint)kmb());
					binaryWriter.Write(first.hep());
					binaryWriter.Write(info);
					binaryWriter.Write(name);
					binaryWriter.Write(comment1);
					binaryWriter.Write(comment2);
					System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
					// leaveOpen is true so memoryStream stays readable after dataWriter's disposal
					// closes the gzip stream and flushes the last compressed bytes into it.
					System.IO.Compression.GZipStream gzipStream = new System.IO.Compression.GZipStream(memoryStream, System.IO.Compression.CompressionMode.Compress, true);
					try
					{
						int dataLength = 0;
						System.IO.BinaryWriter dataWriter = new System.IO.BinaryWriter(gzipStream);
						try
						{
							for (int i = 0; i <= kma(); i++)
							{
								Trace trace = (Trace)klv[i];
								// Stopping here drops this trace and all later ones, so count and
								// dataLength cover only the records already written.
								if (!trace.dwp(first))
								{
									break;
								}
								// Each record holds an int length, the ASCII timestamp text and
								// hep() doubles. For example, a 19-character stamp with 100 points
								// adds 19 + 4 + 800 = 823 bytes to dataLength.
								string s = klv[i].heq().ToString(StringTable.nlv(429730257));
								dataWriter.Write(s.Length);
								byte[] bytes = System.Text.Encoding.ASCII.GetBytes(s);
								dataWriter.Write(bytes, 0, bytes.Length);
								dataLength += bytes.Length + 4;
								count++;
								for (ushort point = 0; point < first.hep(); point++)
								{
									dataWriter.Write((double)trace.dwm(point));
								}
								dataLength += 8 * first.hep();
							}
						}
						finally
						{
							((System.IDisposable)dataWriter).Dispose();
						}
						// This read runs after the dataWriter finally block has closed the gzip
						// stream, so memoryStream holds the complete compressed output.
						memoryStream.Position = 0L;
						byte[] compressed = new byte[memoryStream.Length];
						memoryStream.Read(compressed, 0, compressed.Length);
						// The uncompressed and compressed lengths come before the payload, and
						// Load uses both to bound its reads.
						binaryWriter.Write(dataLength);
						binaryWriter.Write(compressed.Length);
						binaryWriter.Write(compressed, 0, compressed.Length);
					}
					finally
					{
						((System.IDisposable)gzipStream).Dispose();
					}
					// The second pass writes over the same bytes only because every field before
					// the count encodes to the same size as in the first pass; count then takes
					// the 4-byte slot that held kmb().
					fileStream.Seek(0L, System.IO.SeekOrigin.Begin);
					binaryWriter.Write(SeriesBase.kmj());
					binaryWriter.Write((ushort)format);
					binaryWriter.Write((double)first.dwf());
					binaryWriter.Write(first.dwk());
					binaryWriter.Write(first.dwh());
					binaryWriter.Write(count);
					result = true;
					// Returning inside the try still runs both finally blocks, so the writer and
					// the file are disposed.
					return result;
				}
				finally
				{
					((System.IDisposable)binaryWriter).Dispose();
				}
			}
			finally
			{
				if (fileStream != null)
				{
					fileStream.Dispose();
				}
			}
		}
		return result;
	}

	public bool Load(string fileName, out string name, out string info, out string comment1, out string comment2)
	{
		// The outputs get table-string defaults first, so the caller receives values even on a
		// false return.
		info = StringTable.nlv(429730249);
		name = StringTable.nlv(429730076);
		comment1 = StringTable.nlv(429730102);
		comment2 = StringTable.nlv(429730102);
		System.IO.FileStream fileStream = null;
		bool result;
		try
		{
			fileStream = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
			System.IO.BinaryReader binaryReader = new System.IO.BinaryReader(fileStream);
			try
			{
				// Nulling fileStream gives ownership of the file to binaryReader, whose disposal
				// closes it, so the outer finally does not dispose the file a second time.
				fileStream = null;
				string header = binaryReader.ReadString();
				if (!kmi(header))
				{
					result = false;
					return result;
				}
				// The header string gives the format version. Below 6 there is no format field and
				// format 1 is assumed. A scale double is read only above version 8, otherwise
				// 1000.0 is used. Below 7 there are no comment strings.
				ushort version = SeriesBase.kmk(header);
				if (version < 6)
				{
					klz((SeriesBase.FileFormat)1);
				}
				else
				{
					klz((SeriesBase.FileFormat)binaryReader.ReadUInt16());
				}
				double scale = 1000.0;
				if (version > 8)
				{
					scale = binaryReader.ReadDouble();
				}
				// The field after the scale is read and discarded.
				binaryReader.ReadUInt32();
				ushort setting = binaryReader.ReadUInt16();
				uint traceCount = 0u;
				traceCount = binaryReader.ReadUInt32();
				ushort pointCount = binaryReader.ReadUInt16();
				info = StringTable.nlv(429730094) + binaryReader.ReadString();
				name = StringTable.nlv(429730094) + binaryReader.ReadString();
				if (version < 7)
				{
					comment1 = StringTable.nlv(429730102);
					comment2 = StringTable.nlv(429730102);
				}
				else
				{
					comment1 = binaryReader.ReadString();
					comment2 = binaryReader.ReadString();
				}
				System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
				try
				{
					System.IO.BinaryReader dataReader = binaryReader;
					byte[] data = null;
					int dataLength = 0;
					dataLength = binaryReader.ReadInt32();
					int compressedLength = 0;
					compressedLength = binaryReader.ReadInt32();
					System.IO.Stream baseStream = binaryReader.BaseStream;
					// Negative lengths, and a compressed length larger than the bytes left in the
					// file, are rejected before any buffer is allocated.
					if (dataLength < 0 || compressedLength < 0 || compressedLength > baseStream.Length - baseStream.Position)
					{
						result = false;
						return result;
					}
					// The copy buffer is capped at 4096 bytes: a dataLength of 823 gives an
					// 823-byte buffer, and 100000 gives 4096.
					data = new byte[System.Math.Min(dataLength, 4096)];
					System.IO.MemoryStream compressedStream = new System.IO.MemoryStream();
					try
					{
						byte[] value = binaryReader.ReadBytes(compressedLength);
						compressedStream.Write(value, 0, value.Length);
						compressedStream.Position = 0L;
						System.IO.Compression.GZipStream gzipStream = new System.IO.Compression.GZipStream(compressedStream, System.IO.Compression.CompressionMode.Decompress);
						try
						{
							int total = 0;
							while (total < dataLength)
							{
								// At most dataLength bytes are decompressed; a stream that ends
								// early stops the loop with fewer bytes than announced.
								int read = gzipStream.Read(data, 0, System.Math.Min(data.Length, dataLength - total));
								if (read <= 0)
								{
									break;
								}
								memoryStream.Write(data, 0, read);
								total += read;
							}
						}
						finally
						{
							((System.IDisposable)gzipStream).Dispose();
						}
						memoryStream.Position = 0L;
						// From here dataReader reads the decompressed bytes rather than the file;
						// the comparison further down disposes only this inner reader.
						dataReader = new System.IO.BinaryReader(memoryStream);
					}
					finally
					{
						((System.IDisposable)compressedStream).Dispose();
					}
					// Each trace needs at least a 4-byte length and 8 bytes per point, so the
					// count must fit even with empty timestamps. For example, 10 traces of 100
					// points need 8040 bytes. The ulong product avoids int overflow.
					if ((ulong)traceCount * (ulong)(4 + 8 * pointCount) > (ulong)memoryStream.Length)
					{
						result = false;
						return result;
					}
					System.Collections.Generic.List<Trace> loaded = new System.Collections.Generic.List<Trace>();
					for (uint index = 0u; index < traceCount; index += 1u)
					{
						ushort points = pointCount;
						Trace trace = new Trace(pointCount, setting, scale);
						int textLength = dataReader.ReadInt32();
						// The text length must fit in the decompressed bytes that remain.
						if (textLength < 0 || textLength > memoryStream.Length - memoryStream.Position)
						{
							result = false;
							return result;
						}
						string timeText = string.Empty;
						byte[] bytes = dataReader.ReadBytes(textLength);
						timeText = System.Text.Encoding.ASCII.GetString(bytes);
						// A timestamp is applied only when it is non-empty and decodes to exactly
						// textLength characters. It is parsed with the table format first;
						// DateTime.Parse is the fallback and throws on text it cannot parse.
						if (timeText.Length == textLength && textLength > 0)
						{
							System.DateTime stamp;
							if (!System.DateTime.TryParseExact(timeText, StringTable.nlv(429730257), System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.None, out stamp))
							{
								stamp = System.DateTime.Parse(timeText);
							}
							trace.her(stamp);
						}
						float value = 0f;
						for (ushort point = 0; point < points; point += 1)
						{
							// Stored doubles are narrowed to float when loaded.
							value = (float)dataReader.ReadDouble();
							trace.hex(point, value);
						}
						loaded.Add(trace);
					}
					// The existing series is cleared only here, after every trace has parsed; the
					// array is then sized to traceCount and each trace is added through kmf.
					Reset();
					klv = new Trace[(int)traceCount];
					foreach (Trace loadedTrace in loaded)
					{
						kmf(loadedTrace);
					}
					if (dataReader != binaryReader)
					{
						dataReader.Dispose();
					}
				}
				finally
				{
					((System.IDisposable)memoryStream).Dispose();
				}
				result = true;
				return result;
			}
			finally
			{
				((System.IDisposable)binaryReader).Dispose();
			}
		}
		finally
		{
			if (fileStream != null)
			{
				fileStream.Dispose();
			}
		}
		return result;
	}

	/// <summary>
	/// max starts at -140 and min at 50, and these values are returned unchanged only when the
	/// series is empty. With lastOnly, only the last trace is scanned, otherwise all traces from
	/// index 0 are. Every trace is read with klv[0]'s point count, and the first value seeds both
	/// bounds through seen.
	/// </summary>
	public void GetRange(out double max, out double min, FrameAssembler assembler, bool lastOnly)
	{
		max = -140.0;
		min = 50.0;
		if (kma() < 0)
		{
			return;
		}
		System.UInt32 index = System.Convert.ToUInt32(lastOnly ? ((int)kma()) : 0);
		bool seen = false;
		while ((ulong)index <= (ulong)kma())
		{
			for (ushort point = 0; point < klv[0].hep(); point += 1)
			{
				double value = ((Trace)klv[(int)index]).dwn(point, assembler, assembler != null);
				if (!seen || max < value)
				{
					max = value;
				}
				if (!seen || min > value)
				{
					min = value;
				}
				seen = true;
			}
			index += 1u;
		}
	}

	/// <summary>
	/// Takes dwq of the trace at kmb()-1 and appends it to a history of at most five values. When
	/// the previous entry is at least 50, the result becomes the mean from the first entry of at
	/// least 50 to the end. For example, history [10, 60] plus a new 70 gives start 1 and (60 + 70)
	/// / 2 = 65. Any exception yields 0.
	/// </summary>
	public float ComputeAverage(bool option)
	{
		float result = 0f;
		try
		{
			result = ((Trace)kmg((ushort)(kmb() - 1))).dwq(option);
			if (recentValues.Count >= 5)
			{
				recentValues.RemoveAt(0);
			}
			recentValues.Add(result);
			int count = recentValues.Count;
			if (count > 1 && System.Linq.Enumerable.ElementAt<float>(recentValues, count - 2) >= 50f)
			{
				int start = recentValues.FindIndex(delegate(float value)
				{
					return value >= 50f;
				});
				result = 0f;
				for (int i = start; i < count; i++)
				{
					result += System.Linq.Enumerable.ElementAt<float>(recentValues, i);
				}
				result /= count - start;
			}
		}
		catch
		{
			result = 0f;
		}
		return result;
	}
}
