/*
 * Mutable upload settings defaulting to enabled, DeltaSplitDeflate, a 524288-byte (512 KiB) buffer
 * and a fresh header, with Destination null.
 */
using System.Runtime.CompilerServices;

internal sealed class CompressionOptions
{
	public DataSink Destination;

	public FileHeader History = new FileHeader();

	public int BufferSize = 524288;

	public SampleFormat SweepMode = SampleFormat.SBM0_DEF_SWEEP;

	public bool Enabled = true;

	public CompressionMode2 Strategy = CompressionMode2.DeltaSplitDeflate;
}
