/*
 * Sequential Unicode-layout struct carrying size, anchor, style, alignment and mode for interop.
 * Both constructors leave alignment and mode at their default values.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal struct ProcessingEntry
{
    public int Width;
    public int Height;
    public AnchorValue Anchor;
    public ItemReference Style;
    public AlignmentValue Alignment;
    public ModeValue Mode;

    public ProcessingEntry(int width, int height, AnchorValue anchor, ItemReference style)
    {
        Width = width;
        Height = height;
        Anchor = anchor;
        Style = style;
        Alignment = default(AlignmentValue);
        Mode = default(ModeValue);
    }

    public ProcessingEntry(ItemReference style)
    {
        // Assigning default first sets every field, as a struct constructor must before returning,
        // so only Style needs setting here.
        this = default(ProcessingEntry);
        Style = style;
    }
}
