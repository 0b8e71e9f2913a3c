/*
 * The alignments a chart text is placed with relative to its anchor point. The chart code names
 * the same values in two ways (Center and CENTER, Center and MIDDLE, ...).
 */
internal static class StartupMarker
{
    public enum HorizontalAlign
    {
        Center,
        Left,
        Right,
        CENTER = Center,
        LEFT = Left
    }

    public enum VerticalAlign
    {
        Center,
        Top,
        Bottom,
        MIDDLE = Center,
        TOP = Top
    }
}
