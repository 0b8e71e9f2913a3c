/*
 * Holds a status code, a flag and 51 inline bytes in one stack-only value, and exposes the bytes
 * as a span or pointer starting at buffer0. IndexOfTerminator and ToString treat the bytes as
 * zero-terminated text.
 */
using System.Diagnostics;
using System.Text;

internal ref struct InlineBuffer
{
	public int Status;

	public bool Flag;

	private byte buffer0;

	private byte buffer1;

	private byte buffer2;

	private byte buffer3;

	private byte buffer4;

	private byte buffer5;

	private byte buffer6;

	private byte buffer7;

	private byte buffer8;

	private byte buffer9;

	private byte buffer10;

	private byte buffer11;

	private byte buffer12;

	private byte buffer13;

	private byte buffer14;

	private byte buffer15;

	private byte buffer16;

	private byte buffer17;

	private byte buffer18;

	private byte buffer19;

	private byte buffer20;

	private byte buffer21;

	private byte buffer22;

	private byte buffer23;

	private byte buffer24;

	private byte buffer25;

	private byte buffer26;

	private byte buffer27;

	private byte buffer28;

	private byte buffer29;

	private byte buffer30;

	private byte buffer31;

	private byte buffer32;

	private byte buffer33;

	private byte buffer34;

	private byte buffer35;

	private byte buffer36;

	private byte buffer37;

	private byte buffer38;

	private byte buffer39;

	private byte buffer40;

	private byte buffer41;

	private byte buffer42;

	private byte buffer43;

	private byte buffer44;

	private byte buffer45;

	private byte buffer46;

	private byte buffer47;

	private byte buffer48;

	private byte buffer49;

	private byte buffer50;

	/// <summary>
	/// The length 51 relies on buffer0 through buffer50 lying back to back. Adding or removing one
	/// of those fields means changing this count and the loop bound in ToString.
	/// </summary>
	public unsafe MemorySpan<byte> GetBufferSpan()
	{
		return new MemorySpan<byte>(ElementComparer.qmb(ref buffer0), 51);
	}

	public unsafe byte* GetBufferPointer()
	{
		fixed (byte* result = &buffer0)
		{
			return result;
		}
	}

	public int IndexOfTerminator()
	{
		return SpanHelper.shp(GetBufferSpan(), (byte)0);
	}

	/// <summary>
	/// Calls to this empty method are removed unless DEBUG is defined.
	/// </summary>
	[Conditional("DEBUG")]
	public void TraceState()
	{
	}

	public override string ToString()
	{
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.Append('[');
		stringBuilder.Append('"');
		MemorySpan<byte> span = GetBufferSpan();
		// The loop stops at the first zero byte or after all 51 bytes. Each byte becomes the char
		// with the same code, so bytes 65, 66, 0 show AB inside the quotes.
		for (int i = 0; i < 51; i++)
		{
			byte b = span[i];
			if (b == 0)
			{
				break;
			}
			stringBuilder.Append((char)b);
		}
		stringBuilder.Append('"');
		stringBuilder.Append(ObfuscatedStringCache.GetString(667272659) + Status);
		stringBuilder.Append(ObfuscatedStringCache.GetString(667272684) + Flag);
		stringBuilder.Append(']');
		return stringBuilder.ToString();
	}
}
