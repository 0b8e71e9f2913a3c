/*
 * Exposes typed accessors over numbered slots of the inherited channel: slot 0 payload, 1 status,
 * 2 level, 3 enabled flag, 4 timeout and 5 owner, written through hmx or hmy and read through hlv
 * or hlt.
 */
using System.Windows.Forms;

internal sealed class ProfileRecord : ChannelBase2
{
    private HandleBase payload;

    public ProfileRecord(NativeDrawingContext context)
        : base(context, ChannelBase2.adur)
    {
    }

    public void SetPayload(HandleBase value)
    {
        // The payload is kept in a field as well as written to slot 0, so this object also holds a
        // reference to it.
        payload = value;
        hmx(0, payload);
    }

    public PackedPoint GetStatus()
    {
        return hlv(1);
    }

    public void SetStatus(PackedPoint value)
    {
        hmx(1, value);
    }

    public void SetLevel(BrushInfo value)
    {
        hmy(2, value);
    }

    public bool GetEnabled()
    {
        return hlt(3);
    }

    public void SetEnabled(bool value)
    {
        hmx(3, value);
    }

    public void SetTimeout(DataRecord value)
    {
        hmy(4, value);
    }

    public void SetOwner(OwnerRef value)
    {
        hmy(5, value);
    }
}
