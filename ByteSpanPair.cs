/*
 * A run of received bytes as it lies in the receive ring: the first piece, and the piece that
 * continues at the ring's start when the run wraps (null when it does not).
 */
using System;

internal struct ByteSpanPair
{
    private readonly ReadOnlyMemory<byte> first;

    private readonly ReadOnlyMemory<byte>? second;

    public ByteSpanPair(ReadOnlyMemory<byte> first, ReadOnlyMemory<byte>? second)
    {
        this.first = first;
        this.second = second;
    }

    public ReadOnlyMemory<byte> GetFirstSpan()
    {
        return first;
    }

    public ReadOnlyMemory<byte>? GetSecondSpan()
    {
        return second;
    }
}
