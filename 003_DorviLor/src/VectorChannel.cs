/*
 * Typed accessors over numbered slots of a drawing channel. Slots 0, 1 and 6 hold vectors, 2–5
 * hold floats, 7 holds a packed point and 8 is set only.
 */
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;

#nullable enable

#pragma warning disable CS0108

#pragma warning disable 1591

internal sealed class VectorChannel : ChannelBase2
{
    /// <summary>
    /// advv is passed to the base along with the context.
    /// </summary>
    public VectorChannel(NativeDrawingContext context) : base(context, advv) { }

    public Vector3Data GetVector0()
    {
        return hlw(0);
    }

    public void SetVector0(Vector3Data value)
    {
        hmx(0, value);
    }

    public Vector3Data GetVector1()
    {
        return hlw(1);
    }

    public void SetVector1(Vector3Data value)
    {
        hmx(1, value);
    }

    public float GetFloat2()
    {
        return hls(2);
    }

    public void SetFloat2(float value)
    {
        hmx(2, value);
    }

    public float GetFloat3()
    {
        return hls(3);
    }

    public void SetFloat3(float value)
    {
        hmx(3, value);
    }

    public float GetFloat4()
    {
        return hls(4);
    }

    public void SetFloat4(float value)
    {
        hmx(4, value);
    }

    public float GetFloat5()
    {
        return hls(5);
    }

    public void SetFloat5(float value)
    {
        hmx(5, value);
    }

    public Vector3Data GetVector6()
    {
        return hlw(6);
    }

    public void SetVector6(Vector3Data value)
    {
        hmx(6, value);
    }

    public PackedPoint GetPoint7()
    {
        return hlv(7);
    }

    public void SetPoint7(PackedPoint value)
    {
        hmx(7, value);
    }

    /// <summary>
    /// Slot 8 uses hmy instead of hmx and has no getter in this class.
    /// </summary>
    public void SetValue8(bxu value)
    {
        this.hmy(8, value);
    }
}
