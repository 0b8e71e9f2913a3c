/*
 * Base for outgoing messages that hold a start and an end offset and pass a RecordContext reply to
 * the callback given at construction. Dispatch hands a RecordContext to that callback and throws
 * InvalidOperationException for any other reply type, and RejectOperation always throws.
 */
using System;

internal abstract class OffsetMessage : Message
{
    private readonly Action<RecordContext> resultCallback;

    private uint endOffset;

    private uint startOffset;

    protected OffsetMessage(uint start, uint end, Action<RecordContext> callback)
    {
        SetEndOffset(end);
        SetStartOffset(start);
        resultCallback = callback;
    }

    public uint GetEndOffset()
    {
        return endOffset;
    }

    private void SetEndOffset(uint value)
    {
        endOffset = value;
    }

    public uint GetStartOffset()
    {
        return startOffset;
    }

    private void SetStartOffset(uint value)
    {
        startOffset = value;
    }

    /// <summary>
    /// The 4 extra bytes cover the one uint end offset that WriteFields appends through kqk, so
    /// change the two together.
    /// </summary>
    protected override int ComputeSize()
    {
        return base.ComputeSize() + 4;
    }

    public virtual void Dispatch(Envelope message)
    {
        if (message is RecordContext context)
        {
            resultCallback(context);
            return;
        }

        throw new InvalidOperationException(
            string.Format("Unhandled message of type {0}", message.GetType().Name));
    }

    protected override void RejectOperation()
    {
        throw new InvalidOperationException("You cannot send this message");
    }

    protected override void WriteFields()
    {
        base.WriteFields();
        kqk(GetEndOffset());
    }
}
