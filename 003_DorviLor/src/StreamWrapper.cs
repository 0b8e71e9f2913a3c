/*
 * Exposes a .NET Stream through a COM-style stream interface, moving bytes between unmanaged
 * memory and the stream through one 4096-byte staging buffer per instance. Reads and writes are
 * split into chunks of at most that size, while Seek and Flush pass straight through to the
 * stream. The caller owns the wrapped stream: Clone shares it, including its position, and Dispose
 * only drops the reference.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

[Guid("0000000c-0000-0000-C000-000000000046")]
internal sealed partial class StreamWrapper : ReferenceCountedBase, IStreamClone, IDataSource, ComponentRef, IComSink, IDisposable
{
	private Stream stream;

	private byte[] buffer = new byte[4096];

	public StreamWrapper(Stream stream)
	{
		this.stream = stream;
	}

	public unsafe int ReadUnmanaged(IntPtr destination, int count)
	{
		int total = 0;
		// A count of 10000 runs as chunks of 4096, 4096 and 1808; a zero-byte read ends the loop
		// early and returns the bytes copied so far.
		while (count > 0)
		{
			int chunk = Math.Min(count, this.buffer.Length);
			int read = this.stream.Read(this.buffer, 0, chunk);
			if (read == 0)
			{
				return total;
			}
			GuidHelper.WriteToPointer<byte>((IntPtr)((void*)((long)destination + (long)total)), this.buffer, 0, read);
			count -= read;
			total += read;
		}
		return total;
	}

	public unsafe int WriteUnmanaged(IntPtr source, int count)
	{
		int total = 0;
		while (count > 0)
		{
			int chunk = Math.Min(count, this.buffer.Length);
			GuidHelper.ReadFromPointer<byte>((IntPtr)((void*)((long)source + (long)total)), this.buffer, 0, chunk);
			this.stream.Write(this.buffer, 0, chunk);
			count -= chunk;
			total += chunk;
		}
		return total;
	}

	public long Seek(long offset, SeekOrigin origin)
	{
		return this.stream.Seek(offset, origin);
	}

	public void SetSize(long newSize)
	{
	}

	public void Flush(CommitFlags flags)
	{
		this.stream.Flush();
	}

	public NativeRecord2 Stat(StatFlags flags)
	{
		long length = this.stream.Length;
		// A zero length is reported as 2147483647.
		if (length == 0L)
		{
			length = 2147483647L;
		}
		NativeRecord2 result = default(NativeRecord2);
		result.Attributes = 2;
		result.CreationTime = length;
		result.Reserved = 2;
		result.Kind = 2;
		return result;
	}

	public IStreamClone Clone()
	{
		return new StreamWrapper(this.stream);
	}

	protected override void Dispose(bool disposing)
	{
		this.stream = null;
		base.Dispose(disposing);
	}
}
