/*
 * Renders two kinds of layout block for the form: a grid that draws its own borders, an optional
 * bold caption, bold column headers and rows, and a text box that word-wraps its text. The grid's
 * Draw works in two passes per band: it first measures every column to find a shared height, then
 * draws each cell vertically centred in that height, so all cells of a header or row line up.
 * Cells listed in CellLayouts are drawn as rounded pills instead of plain text, and their
 * on-screen rectangles are written back into those entries. ResetLayout clears those rectangles
 * before each draw, and LayoutCells can compute them without drawing. Column fonts and alignment
 * come from ColumnStyles, falling back to the block's Style and DefaultAlignment, while the box
 * caches its wrapped text so Layout and Draw share one wrap when width, text and UI culture match.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

internal sealed partial class LayoutForm : Form
{
    /// <summary>
    /// Horizontal placement for grid columns and box text. Left adds no TextFormatFlags because
    /// left is the TextRenderer default, Center maps to HorizontalCenter and Right maps to Right.
    /// </summary>
    private enum TextAlignment
    {
        Left,
        Center,
        Right
    }

    private sealed partial class GridElement : Block
    {
        /// <summary>
        /// Per-cell entry in CellLayouts, keyed by (row, column). A cell that has an entry is drawn
        /// as a pill showing Text instead of the row's own string, and gets its drawn rectangle
        /// stored back here.
        /// </summary>
        public sealed class CellOverride
        {
            /// <summary>
            /// Pill label, measured on a single line without wrapping; null is treated as an empty
            /// string.
            /// </summary>
            public string Text;

            public string Note;

            public bool IsSpanned;

            /// <summary>
            /// Lower bound on the pill width, although the cap to the cell area in Draw and
            /// LayoutCells can still make the pill narrower.
            /// </summary>
            public int MinWidth;

            /// <summary>
            /// Also raises the row height, because the row-measuring pass applies it before the 24
            /// pixel floor.
            /// </summary>
            public int MinHeight;

            /// <summary>
            /// Screen rectangle of the pill from the latest Draw or LayoutCells; ResetLayout sets
            /// it to Rectangle.Empty before each draw.
            /// </summary>
            public Rectangle Bounds;

            /// <summary>
            /// When not empty, Draw uses this as the pill's text colour, replacing the block-level
            /// or default text colour.
            /// </summary>
            public Color BackColorOverride;

            /// <summary>
            /// When not empty, Draw uses this as the pill's border colour.
            /// </summary>
            public Color ForeColorOverride;
        }

        /// <summary>
        /// Optional per-column settings held in ColumnStyles. Each setting applies only when its
        /// Has flag is set; otherwise the block's Style or DefaultAlignment is used.
        /// </summary>
        public sealed class ColumnStyle
        {
            /// <summary>
            /// Must be true for Alignment to be read, so the default enum value Left is never
            /// applied by accident.
            /// </summary>
            public bool HasAlignment;

            public TextAlignment Alignment;

            /// <summary>
            /// HasFont must be true and Font must be non-null for the column's TextStyle to replace
            /// the block Style in headers and cells.
            /// </summary>
            public bool HasFont;

            public TextStyle Font;
        }

        /// <summary>
        /// Draws the full table inside Bounds from top to bottom: outer border, caption, header
        /// band, rows, and finally the vertical column separators so they cross every band.
        /// currentTop advances past each band, and each band ends with a horizontal separator at
        /// its bottom edge.
        /// </summary>
        public override void Draw(Graphics graphics, int width)
        {
            // Clears every stored pill rectangle first, so after drawing only the pills drawn in
            // this pass carry bounds.
            ResetLayout();
            using (Pen gridPen = new Pen(SystemColors.ControlDark))
            {
                int outerLeft = Bounds.Left;
                int outerTop = Bounds.Top;
                int innerLeft = outerLeft + 1;
                int currentTop = outerTop + 1;
                // Columns are separated by 1 pixel lines, with one more at each outer edge; for
                // example, widths 100 and 80 give 180 + 3 = 183.
                int tableWidth = ColumnWidths.Sum() + (ColumnCount + 1);
                int innerHeight = Bounds.Height - 2;
                // The border starts at the top-left of Bounds with width tableWidth + 1 and height
                // innerHeight + 1, so its height follows Bounds while its width follows the
                // columns rather than Bounds.Width.
                graphics.DrawRectangle(gridPen, outerLeft, outerTop, tableWidth + 1, innerHeight + 1);
                // Vertical separators start here. The value moves below the caption when one is
                // drawn, so the lines never cross the caption text.
                int columnLinesTop = outerTop;

                if (!string.IsNullOrEmpty(Caption))
                {
                    TextFormatFlags captionFlags = TextFormatFlags.NoPrefix | TextFormatFlags.TextBoxControl | TextFormatFlags.WordBreak | TextFormatFlags.HorizontalCenter;
                    // A bold copy is made only when the style's font isn't already bold. The
                    // finally block disposes it only when it is that copy, never the shared style
                    // font.
                    Font baseFont = Style.Font;
                    Font captionFont = baseFont;
                    if ((baseFont.Style & FontStyle.Bold) == 0)
                    {
                        captionFont = new Font(baseFont, baseFont.Style | FontStyle.Bold);
                    }

                    try
                    {
                        Size textSize = TextRenderer.MeasureText(graphics, Caption, captionFont, new Size(tableWidth - 8, int.MaxValue), captionFlags);
                        // Band height is the text height plus 6 pixels, with a floor of 18. Slack
                        // then centres the text between 2 pixel top and bottom margins; for
                        // example, text 15 high gives a height of 21, slack 2 and a text top of
                        // currentTop + 3.
                        int captionHeight = Math.Max(18, textSize.Height + 6);
                        int slack = captionHeight - 4 - textSize.Height;
                        if (slack < 0)
                        {
                            slack = 0;
                        }

                        // Caption text is inset 4 pixels on each side, matching the width
                        // tableWidth - 8 it was measured at.
                        Rectangle textBounds = new Rectangle(innerLeft + 4, currentTop + 2 + slack / 2, tableWidth - 8, textSize.Height);
                        Color captionColor = (HeaderBackColor.IsEmpty ? Style.Color : HeaderBackColor);
                        // The fore colour is HeaderBackColor, or Style.Color when that is empty,
                        // and HeaderTextColor is passed as the background colour.
                        TextRenderer.DrawText(graphics, Caption, captionFont, textBounds, captionColor, HeaderTextColor, captionFlags);
                        graphics.DrawLine(gridPen, innerLeft - 1, currentTop + captionHeight, innerLeft + tableWidth - 1, currentTop + captionHeight);
                        // Column lines now start at the caption's bottom separator.
                        columnLinesTop = outerTop + captionHeight;
                        currentTop += captionHeight;
                    }
                    finally
                    {
                        if (!object.ReferenceEquals(captionFont, baseFont))
                        {
                            captionFont.Dispose();
                        }
                    }
                }

                // The header band is drawn only when there is exactly one header per column;
                // otherwise rows follow straight after the caption.
                if (Headers != null && Headers.Length == ColumnCount)
                {
                    // First pass: measure every header in its bold font at the column width less 8
                    // and keep the tallest height, with a floor of 18, so all headers share one
                    // band.
                    int headerHeight = 0;
                    for (int column = 0; column < ColumnCount; column++)
                    {
                        int columnWidth = ColumnWidths[column];
                        string headerText = Headers[column] ?? string.Empty;
                        TextStyle headerStyle = GetColumnFontOrDefault(column);
                        TextAlignment alignment = GetColumnAlignment(column);
                        TextFormatFlags flags = TextFormatFlags.NoPrefix | TextFormatFlags.TextBoxControl | TextFormatFlags.WordBreak;
                        if (alignment == TextAlignment.Center)
                        {
                            flags |= TextFormatFlags.HorizontalCenter;
                        }
                        else if (alignment == TextAlignment.Right)
                        {
                            flags |= TextFormatFlags.Right;
                        }

                        Font baseFont = headerStyle.Font;
                        Font headerFont = baseFont;
                        if ((baseFont.Style & FontStyle.Bold) == 0)
                        {
                            // Headers are always bold. A bold copy is created and disposed per
                            // column in both the measuring and the drawing pass, so both passes
                            // use the same metrics.
                            headerFont = new Font(baseFont, baseFont.Style | FontStyle.Bold);
                        }

                        try
                        {
                            Size textSize = TextRenderer.MeasureText(graphics, headerText, headerFont, new Size(columnWidth - 8, int.MaxValue), flags);
                            int height = Math.Max(18, textSize.Height + 6);
                            if (headerHeight < height)
                            {
                                headerHeight = height;
                            }
                        }
                        finally
                        {
                            if (!object.ReferenceEquals(headerFont, baseFont))
                            {
                                headerFont.Dispose();
                            }
                        }
                    }

                    // Second pass: draw each header with the same flags and font it was measured
                    // with, vertically centred in the shared band height.
                    int headerLeft = innerLeft;
                    for (int column = 0; column < ColumnCount; column++)
                    {
                        int columnWidth = ColumnWidths[column];
                        string headerText = Headers[column] ?? string.Empty;
                        TextStyle headerStyle = GetColumnFontOrDefault(column);
                        TextAlignment alignment = GetColumnAlignment(column);
                        TextFormatFlags flags = TextFormatFlags.NoPrefix | TextFormatFlags.TextBoxControl | TextFormatFlags.WordBreak;
                        if (alignment == TextAlignment.Center)
                        {
                            flags |= TextFormatFlags.HorizontalCenter;
                        }
                        else if (alignment == TextAlignment.Right)
                        {
                            flags |= TextFormatFlags.Right;
                        }

                        Font baseFont = headerStyle.Font;
                        Font headerFont = baseFont;
                        if ((baseFont.Style & FontStyle.Bold) == 0)
                        {
                            headerFont = new Font(baseFont, baseFont.Style | FontStyle.Bold);
                        }

                        try
                        {
                            Size textSize = TextRenderer.MeasureText(graphics, headerText, headerFont, new Size(columnWidth - 8, int.MaxValue), flags);
                            // Slack centres shorter headers in the band; for example, a band of 34
                            // and text 15 high give slack 15 and a text top of currentTop + 2 + 7.
                            int slack = headerHeight - 4 - textSize.Height;
                            if (slack < 0)
                            {
                                slack = 0;
                            }

                            int textTop = currentTop + 2 + slack / 2;
                            Rectangle textBounds = new Rectangle(headerLeft + 4, textTop, columnWidth - 8, textSize.Height);
                            TextRenderer.DrawText(graphics, headerText, headerFont, textBounds, headerStyle.Color, HeaderTextColor, flags);
                        }
                        finally
                        {
                            if (!object.ReferenceEquals(headerFont, baseFont))
                            {
                                headerFont.Dispose();
                            }
                        }

                        // Each column advances by its width plus the 1 pixel separator.
                        headerLeft += columnWidth + 1;
                    }

                    graphics.DrawLine(gridPen, innerLeft - 1, currentTop + headerHeight, innerLeft + tableWidth - 1, currentTop + headerHeight);
                    currentTop += headerHeight;
                }

                int rowTop = currentTop;
                // When Rows is null no rows are drawn; only the border, caption and header remain.
                int rowCount = (Rows != null) ? Rows.Count : 0;
                for (int row = 0; row < rowCount; row++)
                {
                    string[] cells = Rows[row];
                    // A row's height is the tallest of its cells. It is measured before drawing so
                    // every cell in the row can be centred in the same band.
                    int rowHeight = 0;
                    for (int column = 0; column < ColumnCount; column++)
                    {
                        int columnWidth = ColumnWidths[column];
                        TextStyle cellStyle = GetColumnFontOrDefault(column);
                        CellOverride cell = null;
                        // Pill cells are measured unwrapped on one line, since a pill shows its
                        // text centred on a single line.
                        if (CellLayouts != null && CellLayouts.TryGetValue(new ValueTuple<int, int>(row, column), out cell))
                        {
                            TextFormatFlags flags = TextFormatFlags.NoPrefix | TextFormatFlags.TextBoxControl;
                            Size textSize = TextRenderer.MeasureText(graphics, cell.Text ?? string.Empty, cellStyle.Font, new Size(int.MaxValue, int.MaxValue), flags);
                            // Pill rows get at least 24 + 6 = 30 pixels; for example, text 15 high
                            // with MinHeight below 24 gives a cell of 24 and a row of 30.
                            int cellHeight = Math.Max(cell.MinHeight, Math.Max(24, textSize.Height + 8));
                            int height = Math.Max(18, cellHeight + 6);
                            if (rowHeight < height)
                            {
                                rowHeight = height;
                            }
                        }
                        else
                        {
                            // Rows shorter than ColumnCount leave the missing cells blank, and
                            // null entries count as empty.
                            string text = (column >= cells.Length) ? string.Empty : (cells[column] ?? string.Empty);
                            TextFormatFlags flags = TextFormatFlags.NoPrefix | TextFormatFlags.TextBoxControl | TextFormatFlags.WordBreak;
                            Size textSize = TextRenderer.MeasureText(graphics, text, cellStyle.Font, new Size(columnWidth - 8, int.MaxValue), flags);
                            int height = Math.Max(18, textSize.Height + 6);
                            if (rowHeight < height)
                            {
                                rowHeight = height;
                            }
                        }
                    }

                    int columnLeft = innerLeft;
                    for (int column = 0; column < ColumnCount; column++)
                    {
                        int columnWidth = ColumnWidths[column];
                        TextStyle cellStyle = GetColumnFontOrDefault(column);
                        TextAlignment alignment = GetColumnAlignment(column);
                        ValueTuple<int, int> key = new ValueTuple<int, int>(row, column);
                        CellOverride cell = null;
                        if (CellLayouts != null && CellLayouts.TryGetValue(key, out cell))
                        {
                            Rectangle cellArea = new Rectangle(columnLeft, rowTop, columnWidth, rowHeight);
                            TextFormatFlags flags = TextFormatFlags.NoPrefix | TextFormatFlags.TextBoxControl;
                            Size textSize = TextRenderer.MeasureText(graphics, cell.Text ?? string.Empty, cellStyle.Font, new Size(int.MaxValue, int.MaxValue), flags);
                            // Pill width is the text width plus 24 pixels, at least 64 and at
                            // least MinWidth. Pill height is the text height plus 10, at least 28
                            // and at least MinHeight.
                            int buttonWidth = Math.Max(cell.MinWidth, Math.Max(64, textSize.Width + 24));
                            int buttonHeight = Math.Max(cell.MinHeight, Math.Max(28, textSize.Height + 10));
                            // Both are then capped to fit the cell with 4 pixel side margins and 3
                            // pixel top and bottom margins, but never below 48 by 22. In a column
                            // narrower than 56 pixels the pill is therefore wider than the column.
                            buttonWidth = Math.Min(buttonWidth, Math.Max(48, cellArea.Width - 8));
                            buttonHeight = Math.Min(buttonHeight, Math.Max(22, cellArea.Height - 6));
                            // Centres the pill in the cell; for example, a 100 pixel column and a
                            // 74 pixel pill put it 13 pixels in from columnLeft.
                            int buttonLeft = cellArea.Left + (cellArea.Width - buttonWidth) / 2;
                            int buttonTop = cellArea.Top + (cellArea.Height - buttonHeight) / 2;
                            Rectangle buttonBounds = new Rectangle(buttonLeft, buttonTop, buttonWidth, buttonHeight);
                            bool fill = FillBackground;
                            // A CornerRadius of -1 means half the pill height, which gives fully
                            // rounded ends.
                            int radius = (CornerRadius == -1) ? buttonBounds.Height / 2 : CornerRadius;
                            int penWidth = Math.Max(1, BorderWidth);
                            Color fillColor = BackgroundColor;
                            Color borderColor = BorderColor;
                            Color textColor = ForeColor;
                            // Any empty block-level colour is filled from Block.GetColors for
                            // CellShape and the fill setting. GetColors is called only when at
                            // least one colour is empty.
                            if (fillColor.IsEmpty || borderColor.IsEmpty || textColor.IsEmpty)
                            {
                                Block.GetColors(CellShape, fill, out Color defaultFill, out Color defaultBorder, out Color defaultText);
                                if (fillColor.IsEmpty)
                                {
                                    fillColor = defaultFill;
                                }

                                if (borderColor.IsEmpty)
                                {
                                    borderColor = defaultBorder;
                                }

                                if (textColor.IsEmpty)
                                {
                                    textColor = defaultText;
                                }
                            }

                            // Per-cell overrides win over both block colours and defaults:
                            // BackColorOverride sets the text colour and ForeColorOverride sets
                            // the border colour.
                            if (!cell.BackColorOverride.IsEmpty)
                            {
                                textColor = cell.BackColorOverride;
                            }

                            if (!cell.ForeColorOverride.IsEmpty)
                            {
                                borderColor = cell.ForeColorOverride;
                            }

                            // Anti-aliasing is switched on only for the pill shape. The previous
                            // Graphics settings are saved and restored afterwards, so the rest of
                            // the table keeps its 1 pixel grid lines unsmoothed.
                            SmoothingMode smoothingMode = graphics.SmoothingMode;
                            PixelOffsetMode pixelOffsetMode = graphics.PixelOffsetMode;
                            CompositingQuality compositingQuality = graphics.CompositingQuality;
                            graphics.SmoothingMode = SmoothingMode.AntiAlias;
                            graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
                            graphics.CompositingQuality = CompositingQuality.HighQuality;
                            using (GraphicsPath path = Block.CreateRoundedPath(buttonBounds, radius))
                            {
                                // Fill is skipped when FillBackground is off or the fill colour is
                                // fully transparent, which leaves an outlined pill.
                                if (fill && fillColor.A > 0)
                                {
                                    using (SolidBrush fillBrush = new SolidBrush(fillColor))
                                    {
                                        graphics.FillPath(fillBrush, path);
                                    }
                                }

                                using (Pen borderPen = new Pen(borderColor, penWidth))
                                {
                                    borderPen.LineJoin = LineJoin.Round;
                                    // Inset alignment asks GDI+ to draw the border inside the
                                    // path, so a wide border stays within buttonBounds.
                                    borderPen.Alignment = PenAlignment.Inset;
                                    graphics.DrawPath(borderPen, path);
                                }
                            }

                            graphics.SmoothingMode = smoothingMode;
                            graphics.PixelOffsetMode = pixelOffsetMode;
                            graphics.CompositingQuality = compositingQuality;
                            // Pill text uses GDI+ DrawString with anti-aliased grid-fit rendering,
                            // centred both ways in buttonBounds. NoClip lets text longer than the
                            // pill draw past its edges instead of being cut off, and the previous
                            // hint is restored afterwards.
                            TextRenderingHint textRenderingHint = graphics.TextRenderingHint;
                            graphics.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
                            using (StringFormat format = new StringFormat(StringFormatFlags.NoClip))
                            {
                                format.Alignment = StringAlignment.Center;
                                format.LineAlignment = StringAlignment.Center;
                                using (SolidBrush textBrush = new SolidBrush(textColor))
                                {
                                    graphics.DrawString(cell.Text ?? string.Empty, cellStyle.Font, textBrush, buttonBounds, format);
                                }
                            }

                            graphics.TextRenderingHint = textRenderingHint;
                            // Records where the pill was drawn; the CellLayouts entry keeps this
                            // rectangle until the next ResetLayout.
                            cell.Bounds = buttonBounds;
                            CellLayouts[key] = cell;
                        }
                        else
                        {
                            string text = (column >= cells.Length) ? string.Empty : (cells[column] ?? string.Empty);
                            TextFormatFlags flags = TextFormatFlags.NoPrefix | TextFormatFlags.TextBoxControl | TextFormatFlags.WordBreak;
                            if (alignment == TextAlignment.Center)
                            {
                                flags |= TextFormatFlags.HorizontalCenter;
                            }
                            else if (alignment == TextAlignment.Right)
                            {
                                flags |= TextFormatFlags.Right;
                            }

                            Size textSize = TextRenderer.MeasureText(graphics, text, cellStyle.Font, new Size(columnWidth - 8, int.MaxValue), flags);
                            // Plain cells reuse the header centring, with 2 pixel margins and half
                            // the slack on top. The fore colour comes from the column style and
                            // HeaderTextColor is passed as the background.
                            int slack = rowHeight - 4 - textSize.Height;
                            if (slack < 0)
                            {
                                slack = 0;
                            }

                            int textTop = rowTop + 2 + slack / 2;
                            Rectangle textBounds = new Rectangle(columnLeft + 4, textTop, columnWidth - 8, textSize.Height);
                            TextRenderer.DrawText(graphics, text, cellStyle.Font, textBounds, cellStyle.Color, HeaderTextColor, flags);
                        }

                        columnLeft += columnWidth + 1;
                    }

                    // Each row closes with a horizontal separator at its bottom edge before rowTop
                    // moves down.
                    graphics.DrawLine(gridPen, innerLeft - 1, rowTop + rowHeight, innerLeft + tableWidth - 1, rowTop + rowHeight);
                    rowTop += rowHeight;
                }

                // Vertical separators are drawn after everything else, one between each pair of
                // columns. lineX lands in the 1 pixel gap after each column; for example, widths
                // 100 and 80 put the single line at innerLeft + 100.
                int lineX = innerLeft - 1;
                for (int column = 0; column < ColumnCount - 1; column++)
                {
                    lineX += ColumnWidths[column] + 1;
                    // Each line runs from columnLinesTop to the bottom edge of the outer border,
                    // across the header and every row.
                    graphics.DrawLine(gridPen, lineX, columnLinesTop, lineX, outerTop + innerHeight + 1);
                }
            }
        }

        /// <summary>
        /// Sets every stored pill rectangle to Rectangle.Empty while keeping the entries
        /// themselves.
        /// </summary>
        public void ResetLayout()
        {
            // The keys are copied to a list first, because assigning through the indexer while
            // enumerating the dictionary's Keys would invalidate the enumerator.
            if (CellLayouts == null)
            {
                return;
            }

            foreach (ValueTuple<int, int> key in CellLayouts.Keys.ToList())
            {
                CellOverride cell = CellLayouts[key];
                cell.Bounds = Rectangle.Empty;
                CellLayouts[key] = cell;
            }
        }

        /// <summary>
        /// Computes pill rectangles without drawing by repeating the header and row height
        /// measurements, and returns at once when there are no pill cells. Rows start at the inner
        /// top plus the caption and header heights, and the pills use the same sizing constants
        /// as Draw.
        /// </summary>
        public void LayoutCells(Graphics graphics)
        {
            if (CellLayouts == null || CellLayouts.Count == 0)
            {
                return;
            }

            int innerLeft = Bounds.Left + 1;
            int innerTop = Bounds.Top + 1;
            int headerHeight = 0;
            // Header height here is the tallest bold header plus 6 pixels, with the same 18 pixel
            // floor that Draw applies.
            if (Headers != null && Headers.Length == ColumnCount)
            {
                for (int column = 0; column < ColumnCount; column++)
                {
                    int columnWidth = ColumnWidths[column];
                    TextStyle headerStyle = GetCellFont(column);
                    TextFormatFlags flags = TextFormatFlags.NoPrefix | TextFormatFlags.TextBoxControl | TextFormatFlags.WordBreak;
                    Size proposedSize = new Size(columnWidth - 8, int.MaxValue);
                    Font baseFont = headerStyle.Font;
                    Font headerFont = baseFont;
                    if ((baseFont.Style & FontStyle.Bold) == 0)
                    {
                        headerFont = new Font(baseFont, baseFont.Style | FontStyle.Bold);
                    }

                    try
                    {
                        Size textSize = TextRenderer.MeasureText(graphics, Headers[column] ?? string.Empty, headerFont, proposedSize, flags);
                        headerHeight = Math.Max(headerHeight, Math.Max(18, textSize.Height + 6));
                    }
                    finally
                    {
                        if (!object.ReferenceEquals(headerFont, baseFont))
                        {
                            headerFont.Dispose();
                        }
                    }
                }
            }

            int captionHeight = 0;
            if (!string.IsNullOrEmpty(Caption))
            {
                TextFormatFlags captionFlags = TextFormatFlags.NoPrefix | TextFormatFlags.TextBoxControl | TextFormatFlags.WordBreak | TextFormatFlags.HorizontalCenter;
                Font baseFont = Style.Font;
                Font captionFont = baseFont;
                if ((baseFont.Style & FontStyle.Bold) == 0)
                {
                    captionFont = new Font(baseFont, baseFont.Style | FontStyle.Bold);
                }

                try
                {
                    int tableWidth = ColumnWidths.Sum() + (ColumnCount + 1);
                    Size captionSize = TextRenderer.MeasureText(graphics, Caption, captionFont, new Size(tableWidth - 8, int.MaxValue), captionFlags);
                    captionHeight = Math.Max(18, captionSize.Height + 6);
                }
                finally
                {
                    if (!object.ReferenceEquals(captionFont, baseFont))
                    {
                        captionFont.Dispose();
                    }
                }
            }

            int rowsTop = innerTop + captionHeight + headerHeight;
            int[] rowHeights = new int[(Rows != null) ? Rows.Count : 0];
            // The first pass gathers each row's height using the same rules as Draw: pill rows are
            // at least 30 pixels, and plain cells take their wrapped text height plus 6, with a
            // floor of 18.
            for (int row = 0; row < rowHeights.Length; row++)
            {
                string[] cells = Rows[row];
                int rowHeight = 0;
                for (int column = 0; column < ColumnCount; column++)
                {
                    int columnWidth = ColumnWidths[column];
                    TextStyle cellStyle = GetCellFont(column);
                    if (CellLayouts.TryGetValue(new ValueTuple<int, int>(row, column), out var cell))
                    {
                        TextFormatFlags flags = TextFormatFlags.NoPrefix | TextFormatFlags.TextBoxControl;
                        Size textSize = TextRenderer.MeasureText(graphics, cell.Text ?? string.Empty, cellStyle.Font, new Size(int.MaxValue, int.MaxValue), flags);
                        int cellHeight = Math.Max(cell.MinHeight, Math.Max(24, textSize.Height + 8));
                        rowHeight = Math.Max(rowHeight, Math.Max(18, cellHeight + 6));
                    }
                    else
                    {
                        string text = (column >= cells.Length) ? string.Empty : (cells[column] ?? string.Empty);
                        TextFormatFlags flags = TextFormatFlags.NoPrefix | TextFormatFlags.TextBoxControl | TextFormatFlags.WordBreak;
                        Size textSize = TextRenderer.MeasureText(graphics, text, cellStyle.Font, new Size(columnWidth - 8, int.MaxValue), flags);
                        rowHeight = Math.Max(rowHeight, Math.Max(18, textSize.Height + 6));
                    }
                }

                rowHeights[row] = rowHeight;
            }

            int rowTop = rowsTop;
            for (int row = 0; row < rowHeights.Length; row++)
            {
                int columnLeft = innerLeft;
                int rowHeight = rowHeights[row];
                for (int column = 0; column < ColumnCount; column++)
                {
                    int columnWidth = ColumnWidths[column];
                    TextStyle cellStyle = GetCellFont(column);
                    ValueTuple<int, int> key = new ValueTuple<int, int>(row, column);
                    if (CellLayouts.TryGetValue(key, out var cell))
                    {
                        Rectangle cellArea = new Rectangle(columnLeft, rowTop, columnWidth, rowHeight);
                        TextFormatFlags flags = TextFormatFlags.NoPrefix | TextFormatFlags.TextBoxControl;
                        Size textSize = TextRenderer.MeasureText(graphics, cell.Text ?? string.Empty, cellStyle.Font, new Size(int.MaxValue, int.MaxValue), flags);
                        // Pill width is the text width plus 24, at least 64, and pill height is
                        // the text height plus 10, at least 28. They are capped at max(48, cell
                        // width - 8) by max(22, cell height - 6) and then centred in the cell.
                        int buttonWidth = Math.Max(cell.MinWidth, Math.Max(64, textSize.Width + 24));
                        int buttonHeight = Math.Max(cell.MinHeight, Math.Max(28, textSize.Height + 10));
                        buttonWidth = Math.Min(buttonWidth, Math.Max(48, cellArea.Width - 8));
                        buttonHeight = Math.Min(buttonHeight, Math.Max(22, cellArea.Height - 6));
                        int buttonLeft = cellArea.Left + (cellArea.Width - buttonWidth) / 2;
                        int buttonTop = cellArea.Top + (cellArea.Height - buttonHeight) / 2;
                        // Only pill cells get a rectangle; plain cells just advance columnLeft by
                        // their width plus the separator.
                        cell.Bounds = new Rectangle(buttonLeft, buttonTop, buttonWidth, buttonHeight);
                        CellLayouts[key] = cell;
                    }

                    columnLeft += columnWidth + 1;
                }

                rowTop += rowHeight;
            }
        }

        /// <summary>
        /// Returns the column's TextStyle when ColumnStyles has an entry for the column with
        /// HasFont set and a non-null Font; otherwise returns the block Style.
        /// </summary>
        private TextStyle GetColumnFont(int column)
        {
            Dictionary<int, ColumnStyle> dictionary = ColumnStyles;
            if (dictionary != null && dictionary.TryGetValue(column, out var columnStyle) && columnStyle != null && columnStyle.HasFont && columnStyle.Font != null)
            {
                return columnStyle.Font;
            }

            return Style;
        }

        /// <summary>
        /// Same lookup as GetColumnFont; Draw uses it for header and cell fonts.
        /// </summary>
        private TextStyle GetColumnFontOrDefault(int column)
        {
            Dictionary<int, ColumnStyle> dictionary = ColumnStyles;
            if (dictionary != null && dictionary.TryGetValue(column, out var columnStyle) && columnStyle != null && columnStyle.HasFont && columnStyle.Font != null)
            {
                return columnStyle.Font;
            }

            return Style;
        }

        /// <summary>
        /// Returns the column's alignment when its ColumnStyle sets HasAlignment. A null
        /// ColumnStyles dictionary, a missing entry or a null entry all fall back to
        /// DefaultAlignment.
        /// </summary>
        private TextAlignment GetColumnAlignment(int column)
        {
            Dictionary<int, ColumnStyle> dictionary = ColumnStyles;
            if (dictionary != null && dictionary.TryGetValue(column, out var columnStyle) && columnStyle != null && columnStyle.HasAlignment)
            {
                return columnStyle.Alignment;
            }

            return DefaultAlignment;
        }

        /// <summary>
        /// Same lookup as GetColumnFont; LayoutCells uses it so its measurements use the same fonts
        /// as Draw.
        /// </summary>
        private TextStyle GetCellFont(int column)
        {
            Dictionary<int, ColumnStyle> dictionary = ColumnStyles;
            if (dictionary != null && dictionary.TryGetValue(column, out var columnStyle) && columnStyle != null && columnStyle.HasFont && columnStyle.Font != null)
            {
                return columnStyle.Font;
            }

            return Style;
        }
    }

    /// <summary>
    /// Text block sized to its wrapped text. The wrapped string is cached and rebuilt only when the
    /// text, the width or the UI culture changes.
    /// </summary>
    private sealed class BoxElement : Block
    {
        /// <summary>
        /// Last wrapped result; null means nothing has been wrapped yet, which forces a wrap.
        /// </summary>
        private string wrappedTextCache;

        private string cachedSourceText;

        private string cachedCultureName;

        /// <summary>
        /// Width the cache was built for. It starts at -1 so it matches no width before the first
        /// wrap.
        /// </summary>
        private int cachedWidth = -1;

        public string Text;

        /// <summary>
        /// Upper width limit; zero or a negative value means the box uses the whole available
        /// width.
        /// </summary>
        public int MaxWidth;

        public Color TextForeColor;

        /// <summary>
        /// Lays out at the capped width, wraps the text and measures the result with WordBreak, so
        /// the PreferredSize height covers all wrapped lines.
        /// </summary>
        public override void Layout(Graphics graphics, int availableWidth, Dictionary<string, double> variables, Dictionary<string, TextStyle> styles)
        {
            base.Layout(graphics, availableWidth, variables, styles);
            // For example, MaxWidth 300 with 200 available gives 200, and MaxWidth 0 also gives
            // 200.
            int width = Math.Min((MaxWidth > 0) ? MaxWidth : availableWidth, availableWidth);
            TextFormatFlags flags = TextFormatFlags.NoPrefix | TextFormatFlags.TextBoxControl | TextFormatFlags.WordBreak;
            string text = WrapText(graphics, width);
            Size size = TextRenderer.MeasureText(graphics, text, Style.Font, new Size(width, int.MaxValue), flags);
            PreferredSize = new Size(width, size.Height);
        }

        /// <summary>
        /// Draws the wrapped text into Bounds, mapping Anchor to the horizontal alignment flags.
        /// </summary>
        public override void Draw(Graphics graphics, int width)
        {
            Rectangle bounds = Bounds;
            TextFormatFlags flags = TextFormatFlags.NoPrefix | TextFormatFlags.TextBoxControl | TextFormatFlags.WordBreak;
            if (Anchor == TextAlignment.Center)
            {
                flags |= TextFormatFlags.HorizontalCenter;
            }
            else if (Anchor == TextAlignment.Right)
            {
                flags |= TextFormatFlags.Right;
            }

            // Wrapping to the width of Bounds reuses the cache when layout gave the box the same
            // width it measured with; the width is never below 1.
            string text = WrapText(graphics, Math.Max(1, bounds.Width));
            // Style.Color is the fore colour and TextForeColor is passed as the background colour.
            TextRenderer.DrawText(graphics, text, Style.Font, bounds, Style.Color, TextForeColor, flags);
        }

        /// <summary>
        /// Returns the cached wrap when width, source text and culture name all match by ordinal
        /// comparison. Otherwise it wraps again and updates all four cache fields together.
        /// </summary>
        private string WrapText(Graphics graphics, int width)
        {
            string text = Text ?? string.Empty;
            string cultureName = ((CultureInfo.CurrentUICulture != null) ? CultureInfo.CurrentUICulture.Name : string.Empty);
            if (wrappedTextCache != null && cachedWidth == width && string.Equals(cachedSourceText, text, StringComparison.Ordinal) && string.Equals(cachedCultureName, cultureName, StringComparison.Ordinal))
            {
                return wrappedTextCache;
            }

            // Lines are measured single-line with NoPadding and unbounded size, so the result is
            // the line's natural width without TextRenderer's default side padding.
            Func<string, int> measureWidth = (string line) => TextRenderer.MeasureText(graphics, line ?? string.Empty, Style.Font, new Size(int.MaxValue, int.MaxValue), TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.NoPadding).Width;
            // The cache stores the raw width argument, while the wrapper receives that width
            // clamped to at least 1.
            wrappedTextCache = TextWrapper.WrapText(text, Math.Max(1, width), measureWidth, CultureInfo.CurrentUICulture);
            cachedSourceText = text;
            cachedCultureName = cultureName;
            cachedWidth = width;
            return wrappedTextCache;
        }
    }
}
