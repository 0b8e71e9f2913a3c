/*
 * The chart's colours as Direct2D colours: FromTheme for the named theme colours, FromColor for any
 * GDI+ colour, each channel scaled from 0..255 to 0..1.
 */
using System.Drawing;
using SharpDX.Mathematics.Interop;

internal static class ThemeColors
{
    public enum ThemeColor
    {
        LIGHT_GRAY,
        GREEN
    }

    public static RawColor4 FromTheme(ThemeColors.ThemeColor color)
    {
        return FromColor(color == ThemeColor.GREEN ? Color.Green : Color.LightGray);
    }

    public static RawColor4 FromColor(Color color)
    {
        return new RawColor4(color.R / 255f, color.G / 255f, color.B / 255f, color.A / 255f);
    }
}
