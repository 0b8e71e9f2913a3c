/*
 * Carries a byte payload and routes replies by type: a PayloadReply goes to the acknowledge
 * callback, and any other reply falls through to the base Dispatch with the result callback.
 * ComputeSize counts 4 bytes plus the payload length for what WriteFields appends through kql, so
 * a null payload throws there.
 */
using System;

internal sealed class PayloadMessage : MessageBase
{
    private readonly Action<PayloadReply> acknowledgeCallback;

    private byte[] payload;

    public PayloadMessage(uint uiSessionId, uint messageId, byte[] data, Action<PayloadReply> cbAck, Action<RecordContext> cbResult)
        : base(uiSessionId, messageId, cbResult, "Result")
    {
        SetPayload(data);
        acknowledgeCallback = cbAck;
    }

    public byte[] GetPayload()
    {
        return payload;
    }

    private void SetPayload(byte[] result)
    {
        payload = result;
    }

    protected override int ComputeSize()
    {
        return base.ComputeSize() + 4 + GetPayload().Length;
    }

    protected override void WriteFields()
    {
        base.WriteFields();
        kql(GetPayload());
    }

    public override void Dispatch(Envelope message)
    {
        if (message is PayloadReply act)
        {
            acknowledgeCallback(act);
            return;
        }

        base.Dispatch(message);
    }
}
