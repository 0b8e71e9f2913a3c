/*
 * Lays out and paints a grid for a form: an optional bold caption, an optional bold header row,
 * and data rows whose cells are either wrapped text or rounded buttons. Paint first clears every
 * button cell's stored bounds, then measures and draws each row, recording where each button was
 * drawn; LayoutCells computes the same button bounds without drawing. Per-column style and
 * alignment come from CellStyles, falling back to the element's own defaults. The form also holds
 * an overlay control that paints nothing, a label element, and a small arithmetic evaluator that
 * tokenizes, converts to postfix and evaluates against a variable table.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

internal sealed partial class CellGridForm : Form
{
    private sealed partial class GridRenderer : Element
    {
        /// <summary>
        /// Draws from the top down, moving y past each band: frame, caption, header row, then data
        /// rows. Vertical separators are drawn last so they can run from below the caption to the
        /// bottom. Row heights are measured again from the current fonts on every call.
        /// </summary>
        public override void Paint(Graphics g, int scale)
        {
            // Bounds start empty on each paint, so afterwards only the button cells drawn in this
            // pass carry a rectangle.
            ResetCellBounds();
            using (Pen linePen = new Pen(SystemColors.ControlDark))
            {
                int left = Bounds.Left;
                int top = Bounds.Top;
                // Content begins one pixel in from the outer frame on both axes.
                int contentLeft = left + 1;
                int y = top + 1;
                // Each column adds its width plus one pixel for the line on its left, and one more
                // line closes the right edge; widths 100 and 80 give 180 + 3 = 183.
                int tableWidth = ColumnWidths.Sum() + (ColumnCount + 1);
                // innerHeight leaves out the top and bottom border pixels; separators end at top +
                // innerHeight + 1, which is the bottom border row.
                int innerHeight = Bounds.Height - 2;
                // GDI+ rectangles cover width + 1 pixels, so the frame spans the content plus both
                // one-pixel edges.
                g.DrawRectangle(linePen, left, top, tableWidth + 1, innerHeight + 1);
                // Vertical separators start here, and move down below the caption when one is
                // drawn so they do not cut through it.
                int columnLinesTop = top;

                // Caption line above the header row
                if (!string.IsNullOrEmpty(Footer))
                {
                    // The caption wraps and is centered horizontally across the whole table.
                    TextFormatFlags flags = TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix | TextFormatFlags.TextBoxControl | TextFormatFlags.HorizontalCenter;
                    Font baseFont = Style.Font;
                    // A bold copy is made only when the base font is not already bold; the finally
                    // block disposes only that copy, never the style's own font.
                    Font boldFont = baseFont.Bold ? baseFont : new Font(baseFont, baseFont.Style | FontStyle.Bold);
                    try
                    {
                        // Text wraps within the table width minus 4 pixels of padding on each
                        // side, with unbounded height.
                        Size textSize = TextRenderer.MeasureText(g, Footer, boldFont, new Size(tableWidth - 8, int.MaxValue), flags);
                        // The band is at least 18 pixels, otherwise text height plus 6; text 20
                        // high gives a band of 26.
                        int captionHeight = Math.Max(18, textSize.Height + 6);
                        // The offset centers the text in the band less 4 pixels of padding: text
                        // 13 high in an 18 band gives offset 1, and 1 / 2 = 0, so the text starts
                        // at y + 2.
                        int offset = Math.Max(0, captionHeight - 4 - textSize.Height);
                        Rectangle textRect = new Rectangle(contentLeft + 4, y + 2 + offset / 2, tableWidth - 8, textSize.Height);
                        // When BorderColor is empty, the caption text uses the style color.
                        Color textColor = BorderColor.IsEmpty ? Style.Color : BorderColor;
                        TextRenderer.DrawText(g, Footer, boldFont, textRect, textColor, GridColor, flags);
                        // The divider runs from the left border pixel to the right border pixel.
                        g.DrawLine(linePen, contentLeft - 1, y + captionHeight, contentLeft + tableWidth - 1, y + captionHeight);
                        columnLinesTop = top + captionHeight;
                        y += captionHeight;
                    }
                    finally
                    {
                        if (boldFont != baseFont)
                        {
                            boldFont.Dispose();
                        }
                    }
                }

                // Header row
                if (ColumnHeaders != null && ColumnHeaders.Length == ColumnCount)
                {
                    // Header layout takes two passes. The first finds the tallest header so every
                    // header cell shares one row height, and the second draws each header centered
                    // vertically in that height.
                    int headerHeight = 0;
                    for (int column = 0; column < ColumnCount; column++)
                    {
                        string header = ColumnHeaders[column] ?? string.Empty;
                        TextStyle style = GetColumnStyle(column);
                        TextFormatFlags flags = AlignFlags(GetColumnAlignment(column));
                        Font baseFont = style.Font;
                        Font boldFont = baseFont.Bold ? baseFont : new Font(baseFont, baseFont.Style | FontStyle.Bold);
                        try
                        {
                            Size textSize = TextRenderer.MeasureText(g, header, boldFont, new Size(ColumnWidths[column] - 8, int.MaxValue), flags);
                            // Each header needs at least 18 pixels, otherwise its wrapped text
                            // height plus 6.
                            headerHeight = Math.Max(headerHeight, Math.Max(18, textSize.Height + 6));
                        }
                        finally
                        {
                            if (boldFont != baseFont)
                            {
                                boldFont.Dispose();
                            }
                        }
                    }

                    int x = contentLeft;
                    for (int column = 0; column < ColumnCount; column++)
                    {
                        int width = ColumnWidths[column];
                        string header = ColumnHeaders[column] ?? string.Empty;
                        TextStyle style = GetColumnStyle(column);
                        TextFormatFlags flags = AlignFlags(GetColumnAlignment(column));
                        Font baseFont = style.Font;
                        Font boldFont = baseFont.Bold ? baseFont : new Font(baseFont, baseFont.Style | FontStyle.Bold);
                        try
                        {
                            Size textSize = TextRenderer.MeasureText(g, header, boldFont, new Size(width - 8, int.MaxValue), flags);
                            // Vertical centering uses the shared header height, so shorter headers
                            // sit lower than the tallest one.
                            int offset = Math.Max(0, headerHeight - 4 - textSize.Height);
                            Rectangle textRect = new Rectangle(x + 4, y + 2 + offset / 2, width - 8, textSize.Height);
                            TextRenderer.DrawText(g, header, boldFont, textRect, style.Color, GridColor, flags);
                        }
                        finally
                        {
                            if (boldFont != baseFont)
                            {
                                boldFont.Dispose();
                            }
                        }
                        // Step past the column and its one-pixel separator.
                        x += width + 1;
                    }
                    g.DrawLine(linePen, contentLeft - 1, y + headerHeight, contentLeft + tableWidth - 1, y + headerHeight);
                    y += headerHeight;
                }

                // Data rows
                int rowTop = y;
                // When Rows is null, no data rows are drawn; the caption, headers and frame still
                // appear.
                int rowCount = Rows != null ? Rows.Count : 0;
                for (int row = 0; row < rowCount; row++)
                {
                    string[] values = Rows[row];
                    int rowHeight = 0;
                    // Height pass: a row is as tall as its tallest cell. Button cells are measured
                    // without wrapping, and plain cells are wrapped to the column width minus 8.
                    for (int column = 0; column < ColumnCount; column++)
                    {
                        TextStyle style = GetColumnStyle(column);
                        if (CellLayouts != null && CellLayouts.TryGetValue((row, column), out CellInfo cell))
                        {
                            Size textSize = TextRenderer.MeasureText(g, cell.Text ?? string.Empty, style.Font, new Size(int.MaxValue, int.MaxValue), TextFormatFlags.NoPrefix | TextFormatFlags.TextBoxControl);
                            // A button cell needs max(MinHeight, 24, text + 8) plus a 6-pixel
                            // margin; text 15 high gives max(24, 23) = 24, so the row is 30.
                            int buttonHeight = Math.Max(cell.MinHeight, Math.Max(24, textSize.Height + 8));
                            rowHeight = Math.Max(rowHeight, Math.Max(18, buttonHeight + 6));
                        }
                        else
                        {
                            // Missing or null values in a short row show as empty text.
                            string text = column < values.Length ? values[column] ?? string.Empty : string.Empty;
                            Size textSize = TextRenderer.MeasureText(g, text, style.Font, new Size(ColumnWidths[column] - 8, int.MaxValue), TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix | TextFormatFlags.TextBoxControl);
                            rowHeight = Math.Max(rowHeight, Math.Max(18, textSize.Height + 6));
                        }
                    }

                    int x = contentLeft;
                    for (int column = 0; column < ColumnCount; column++)
                    {
                        int width = ColumnWidths[column];
                        TextStyle style = GetColumnStyle(column);
                        HorizontalAlign alignment = GetColumnAlignment(column);
                        if (CellLayouts != null && CellLayouts.TryGetValue((row, column), out CellInfo cell))
                        {
                            // The cell box spans the column width and the full row height.
                            Rectangle cellRect = new Rectangle(x, rowTop, width, rowHeight);
                            Size textSize = TextRenderer.MeasureText(g, cell.Text ?? string.Empty, style.Font, new Size(int.MaxValue, int.MaxValue), TextFormatFlags.NoPrefix | TextFormatFlags.TextBoxControl);
                            // The drawn button is sized larger than the row-height estimate: text
                            // + 24 with a 64 minimum across, and text + 10 with a 28 minimum down.
                            int buttonWidth = Math.Max(cell.MinWidth, Math.Max(64, textSize.Width + 24));
                            int buttonHeight = Math.Max(cell.MinHeight, Math.Max(28, textSize.Height + 10));
                            // The size is then clamped to the cell minus its margins, but never
                            // below 48 by 22. In the 30-pixel row above, the height becomes
                            // min(28, max(22, 24)) = 24, and a cell narrower than 56 still gets a
                            // 48-pixel button.
                            buttonWidth = Math.Min(buttonWidth, Math.Max(48, cellRect.Width - 8));
                            buttonHeight = Math.Min(buttonHeight, Math.Max(22, cellRect.Height - 6));
                            // The button is centered in the cell; integer division leaves any odd
                            // pixel on the right or bottom side.
                            Rectangle buttonRect = new Rectangle(
                                cellRect.Left + (cellRect.Width - buttonWidth) / 2,
                                cellRect.Top + (cellRect.Height - buttonHeight) / 2,
                                buttonWidth,
                                buttonHeight);

                            bool fill = FillEnabled;
                            // A CornerRadius of -1 gives fully rounded ends, with the radius set
                            // to half the button height.
                            int radius = CornerRadius == -1 ? buttonRect.Height / 2 : CornerRadius;
                            // The border is always at least one pixel wide.
                            int penWidth = Math.Max(1, BorderWidth);
                            Color fillColor = FillColor;
                            Color borderColor = BorderColor2;
                            Color textColor = HeaderColor;
                            // The color scheme supplies only the colors left empty on the element,
                            // so colors set explicitly win.
                            if (fillColor.IsEmpty || borderColor.IsEmpty || textColor.IsEmpty)
                            {
                                GetColors(ColorScheme, fill, out Color schemeFill, out Color schemeBorder, out Color schemeText);
                                if (fillColor.IsEmpty)
                                {
                                    fillColor = schemeFill;
                                }
                                if (borderColor.IsEmpty)
                                {
                                    borderColor = schemeBorder;
                                }
                                if (textColor.IsEmpty)
                                {
                                    textColor = schemeText;
                                }
                            }
                            // Per-cell overrides are applied last and beat both sources:
                            // FillColorOverride replaces the text color, and BorderColorOverride
                            // replaces the border.
                            if (!cell.FillColorOverride.IsEmpty)
                            {
                                textColor = cell.FillColorOverride;
                            }
                            if (!cell.BorderColorOverride.IsEmpty)
                            {
                                borderColor = cell.BorderColorOverride;
                            }

                            // Smoothing settings are saved and restored around the button, so the
                            // grid lines and TextRenderer text drawn afterward keep the caller's
                            // settings.
                            SmoothingMode oldSmoothing = g.SmoothingMode;
                            PixelOffsetMode oldPixelOffset = g.PixelOffsetMode;
                            CompositingQuality oldCompositing = g.CompositingQuality;
                            g.SmoothingMode = SmoothingMode.AntiAlias;
                            g.PixelOffsetMode = PixelOffsetMode.HighQuality;
                            g.CompositingQuality = CompositingQuality.HighQuality;
                            using (GraphicsPath path = CreateRoundedPath(buttonRect, radius))
                            {
                                // The fill is skipped when filling is off or the color is fully
                                // transparent; the border is always drawn.
                                if (fill && fillColor.A > 0)
                                {
                                    using (SolidBrush fillBrush = new SolidBrush(fillColor))
                                    {
                                        g.FillPath(fillBrush, path);
                                    }
                                }
                                using (Pen borderPen = new Pen(borderColor, penWidth))
                                {
                                    borderPen.LineJoin = LineJoin.Round;
                                    // Inset alignment keeps a wide border inside the path instead
                                    // of straddling it.
                                    borderPen.Alignment = PenAlignment.Inset;
                                    g.DrawPath(borderPen, path);
                                }
                            }
                            g.SmoothingMode = oldSmoothing;
                            g.PixelOffsetMode = oldPixelOffset;
                            g.CompositingQuality = oldCompositing;

                            TextRenderingHint oldHint = g.TextRenderingHint;
                            g.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
                            // Button text uses GDI+ DrawString, centered both ways in the button
                            // rectangle. NoClip lets the text overflow the button instead of being
                            // cut off.
                            using (StringFormat format = new StringFormat(StringFormatFlags.NoClip))
                            {
                                format.Alignment = StringAlignment.Center;
                                format.LineAlignment = StringAlignment.Center;
                                using (SolidBrush textBrush = new SolidBrush(textColor))
                                {
                                    g.DrawString(cell.Text ?? string.Empty, style.Font, textBrush, buttonRect, format);
                                }
                            }
                            g.TextRenderingHint = oldHint;

                            // The drawn rectangle is written back into CellLayouts, replacing the
                            // empty value set by ResetCellBounds.
                            cell.Bounds = buttonRect;
                            CellLayouts[(row, column)] = cell;
                        }
                        else
                        {
                            // Plain cells use the same fallback: an absent or null value prints as
                            // empty.
                            string text = column < values.Length ? values[column] ?? string.Empty : string.Empty;
                            TextFormatFlags flags = AlignFlags(alignment);
                            Size textSize = TextRenderer.MeasureText(g, text, style.Font, new Size(width - 8, int.MaxValue), flags);
                            // Uses the same vertical centering as the headers, within the full row
                            // height.
                            int offset = Math.Max(0, rowHeight - 4 - textSize.Height);
                            Rectangle textRect = new Rectangle(x + 4, rowTop + 2 + offset / 2, width - 8, textSize.Height);
                            TextRenderer.DrawText(g, text, style.Font, textRect, style.Color, GridColor, flags);
                        }
                        x += width + 1;
                    }
                    // Each row line is drawn at the row's bottom edge, and the next row starts on
                    // that line.
                    g.DrawLine(linePen, contentLeft - 1, rowTop + rowHeight, contentLeft + tableWidth - 1, rowTop + rowHeight);
                    rowTop += rowHeight;
                }

                // Column separators
                int lineX = contentLeft - 1;
                // Only the lines between columns are drawn here; the outer frame already covers
                // both ends.
                for (int column = 0; column < ColumnCount - 1; column++)
                {
                    // Moving right by width + 1 lands on each column's right separator; with
                    // widths 100 and 80 and a left edge of 0, the single line is at x = 101.
                    lineX += ColumnWidths[column] + 1;
                    g.DrawLine(linePen, lineX, columnLinesTop, lineX, top + innerHeight + 1);
                }
            }
        }

        /// <summary>
        /// Base flags: WordBreak, NoPrefix so &amp; is shown literally, and TextBoxControl layout.
        /// Left alignment adds no flag because left is the TextRenderer default.
        /// </summary>
        private static TextFormatFlags AlignFlags(HorizontalAlign alignment)
        {
            TextFormatFlags flags = TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix | TextFormatFlags.TextBoxControl;
            if (alignment == HorizontalAlign.Center)
            {
                flags |= TextFormatFlags.HorizontalCenter;
            }
            else if (alignment == HorizontalAlign.Right)
            {
                flags |= TextFormatFlags.Right;
            }
            return flags;
        }

        public void ResetCellBounds()
        {
            // The keys are copied to a list first, because writing to the dictionary while
            // enumerating its live key collection would throw.
            if (CellLayouts == null)
            {
                return;
            }
            foreach ((int, int) key in CellLayouts.Keys.ToList())
            {
                CellInfo cell = CellLayouts[key];
                cell.Bounds = Rectangle.Empty;
                CellLayouts[key] = cell;
            }
        }

        /// <summary>
        /// Fills each button cell's Bounds from row measurements like those in Paint, without
        /// drawing anything. It returns at once when there are no button cells.
        /// </summary>
        public void LayoutCells(Graphics g)
        {
            if (CellLayouts == null || CellLayouts.Count == 0)
            {
                return;
            }

            int contentLeft = Bounds.Left + 1;
            int contentTop = Bounds.Top + 1;
            int captionHeight = 0;
            if (!string.IsNullOrEmpty(Footer))
            {
                TextFormatFlags flags = TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix | TextFormatFlags.TextBoxControl | TextFormatFlags.HorizontalCenter;
                int tableWidth = ColumnWidths.Sum() + (ColumnCount + 1);
                Font baseFont = Style.Font;
                Font boldFont = baseFont.Bold ? baseFont : new Font(baseFont, baseFont.Style | FontStyle.Bold);
                try
                {
                    Size textSize = TextRenderer.MeasureText(g, Footer, boldFont, new Size(tableWidth - 8, int.MaxValue), flags);
                    captionHeight = Math.Max(18, textSize.Height + 6);
                }
                finally
                {
                    if (boldFont != baseFont)
                    {
                        boldFont.Dispose();
                    }
                }
            }
            int headerHeight = 0;
            if (ColumnHeaders != null && ColumnHeaders.Length == ColumnCount)
            {
                for (int column = 0; column < ColumnCount; column++)
                {
                    TextStyle style = GetCellStyle(column);
                    TextFormatFlags flags = TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix | TextFormatFlags.TextBoxControl;
                    Font baseFont = style.Font;
                    Font boldFont = baseFont.Bold ? baseFont : new Font(baseFont, baseFont.Style | FontStyle.Bold);
                    try
                    {
                        Size textSize = TextRenderer.MeasureText(g, ColumnHeaders[column] ?? string.Empty, boldFont, new Size(ColumnWidths[column] - 8, int.MaxValue), flags);
                        headerHeight = Math.Max(headerHeight, Math.Max(18, textSize.Height + 6));
                    }
                    finally
                    {
                        if (boldFont != baseFont)
                        {
                            boldFont.Dispose();
                        }
                    }
                }
            }

            // Data rows begin directly below the caption and header heights measured above.
            int rowsTop = contentTop + captionHeight + headerHeight;
            // All row heights are stored first, so the second loop can walk y downward row by row.
            int[] rowHeights = new int[Rows != null ? Rows.Count : 0];
            for (int row = 0; row < rowHeights.Length; row++)
            {
                string[] values = Rows[row];
                int rowHeight = 0;
                for (int column = 0; column < ColumnCount; column++)
                {
                    TextStyle style = GetCellStyle(column);
                    if (CellLayouts.TryGetValue((row, column), out CellInfo cell))
                    {
                        Size textSize = TextRenderer.MeasureText(g, cell.Text ?? string.Empty, style.Font, new Size(int.MaxValue, int.MaxValue), TextFormatFlags.NoPrefix | TextFormatFlags.TextBoxControl);
                        int buttonHeight = Math.Max(cell.MinHeight, Math.Max(24, textSize.Height + 8));
                        rowHeight = Math.Max(rowHeight, Math.Max(18, buttonHeight + 6));
                    }
                    else
                    {
                        string text = column < values.Length ? values[column] ?? string.Empty : string.Empty;
                        Size textSize = TextRenderer.MeasureText(g, text, style.Font, new Size(ColumnWidths[column] - 8, int.MaxValue), TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix | TextFormatFlags.TextBoxControl);
                        rowHeight = Math.Max(rowHeight, Math.Max(18, textSize.Height + 6));
                    }
                }
                rowHeights[row] = rowHeight;
            }

            int y = rowsTop;
            for (int row = 0; row < rowHeights.Length; row++)
            {
                int x = contentLeft;
                int rowHeight = rowHeights[row];
                for (int column = 0; column < ColumnCount; column++)
                {
                    int width = ColumnWidths[column];
                    TextStyle style = GetCellStyle(column);
                    if (CellLayouts.TryGetValue((row, column), out CellInfo cell))
                    {
                        Rectangle cellRect = new Rectangle(x, y, width, rowHeight);
                        Size textSize = TextRenderer.MeasureText(g, cell.Text ?? string.Empty, style.Font, new Size(int.MaxValue, int.MaxValue), TextFormatFlags.NoPrefix | TextFormatFlags.TextBoxControl);
                        // Sizing matches Paint: text + 24 across and text + 10 down with a 28
                        // minimum, and a 22-pixel floor after clamping.
                        int buttonWidth = Math.Max(cell.MinWidth, Math.Max(64, textSize.Width + 24));
                        int buttonHeight = Math.Max(cell.MinHeight, Math.Max(28, textSize.Height + 10));
                        buttonWidth = Math.Min(buttonWidth, Math.Max(48, cellRect.Width - 8));
                        buttonHeight = Math.Min(buttonHeight, Math.Max(22, cellRect.Height - 6));
                        cell.Bounds = new Rectangle(
                            cellRect.Left + (cellRect.Width - buttonWidth) / 2,
                            cellRect.Top + (cellRect.Height - buttonHeight) / 2,
                            buttonWidth,
                            buttonHeight);
                        CellLayouts[(row, column)] = cell;
                    }
                    // Columns without a button cell still advance x by their width plus the
                    // separator.
                    x += width + 1;
                }
                y += rowHeight;
            }
        }

        /// <summary>
        /// Returns the column's override style only when an entry exists, is non-null, has HasStyle
        /// set and has a non-null Style; otherwise it returns the element's Style.
        /// </summary>
        private TextStyle GetHeaderStyle(int column)
        {
            if (CellStyles != null && CellStyles.TryGetValue(column, out CellOverride cellOverride) && cellOverride != null && cellOverride.HasStyle && cellOverride.Style != null)
            {
                return cellOverride.Style;
            }
            return Style;
        }

        /// <summary>
        /// Same lookup; Paint uses it for header and data text.
        /// </summary>
        private TextStyle GetColumnStyle(int column)
        {
            if (CellStyles != null && CellStyles.TryGetValue(column, out CellOverride cellOverride) && cellOverride != null && cellOverride.HasStyle && cellOverride.Style != null)
            {
                return cellOverride.Style;
            }
            return Style;
        }

        /// <summary>
        /// HasAlignment is needed because Left is the enum's zero default, so an unset Alignment
        /// cannot be told apart from an explicit Left.
        /// </summary>
        private HorizontalAlign GetColumnAlignment(int column)
        {
            if (CellStyles != null && CellStyles.TryGetValue(column, out CellOverride cellOverride) && cellOverride != null && cellOverride.HasAlignment)
            {
                return cellOverride.Alignment;
            }
            return DefaultAlignment;
        }

        /// <summary>
        /// Same lookup; LayoutCells uses it.
        /// </summary>
        private TextStyle GetCellStyle(int column)
        {
            if (CellStyles != null && CellStyles.TryGetValue(column, out CellOverride cellOverride) && cellOverride != null && cellOverride.HasStyle && cellOverride.Style != null)
            {
                return cellOverride.Style;
            }
            return Style;
        }

        /// <summary>
        /// Per-column settings, keyed by column index in CellStyles; each Has flag says whether the
        /// matching value applies.
        /// </summary>
        public sealed class CellOverride
        {
            public bool HasAlignment;
            public HorizontalAlign Alignment;
            public bool HasStyle;
            public TextStyle Style;
        }

        /// <summary>
        /// Button data for one cell, keyed by (row, column) in CellLayouts; a cell listed there is
        /// drawn as a button instead of its text from Rows.
        /// </summary>
        public sealed class CellInfo
        {
            public string Text;
            public string ToolTip;
            public bool IsLocked;
            /// <summary>
            /// MinWidth and MinHeight are floors applied before the clamp to the cell, so the clamp
            /// can still shrink the button below them.
            /// </summary>
            public int MinWidth;
            public int MinHeight;
            /// <summary>
            /// Set to Rectangle.Empty at the start of each paint, and to the drawn rectangle for
            /// each button painted.
            /// </summary>
            public Rectangle Bounds;
            public Color FillColorOverride;
            public Color BorderColorOverride;
        }
    }

    /// <summary>
    /// Holds a source string for case-insensitive pattern tests.
    /// </summary>
    private sealed class LineContext
    {
        public string Source;

        internal bool Matches(string text)
        {
            // The pattern is the caller's text placed between two strings from StringTable.gso.
            return Regex.IsMatch(Source, StringTable.gso(-188939409) + text + StringTable.gso(-188939430), RegexOptions.IgnoreCase);
        }
    }

    /// <summary>
    /// A control that never paints, so whatever lies beneath it shows through, while it still
    /// receives mouse input and shows a hand cursor.
    /// </summary>
    private sealed class TransparentControl : Control
    {
        public TransparentControl()
        {
            // SupportsTransparentBackColor must be set before BackColor becomes Transparent,
            // because WinForms rejects a transparent back color without it.
            SetStyle(ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = Color.Transparent;
            // Kept out of the tab order, so keyboard focus skips it.
            TabStop = false;
            Cursor = Cursors.Hand;
        }

        /// <summary>
        /// Both paint overrides are empty, so no background or foreground is ever drawn.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
        }
    }

    private static class ExpressionEvaluator
    {
        /// <summary>
        /// Runs tokenize, postfix conversion and evaluation in turn. Any exception, such as popping
        /// an empty stack for '3 +' or a leading '-3', returns false with a result of 0.
        /// </summary>
        public static bool TryEvaluate(string expression, Dictionary<string, double> variables, out double result)
        {
            try
            {
                List<Token> postfix = ToPostfix(Tokenize(expression));
                result = EvaluatePostfix(postfix, variables);
                return true;
            }
            catch
            {
                result = 0d;
                return false;
            }
        }

        /// <summary>
        /// Characters other than digits, letters, underscore, whitespace and the six operator and
        /// parenthesis symbols are skipped silently.
        /// </summary>
        private static List<Token> Tokenize(string expression)
        {
            List<Token> tokens = new List<Token>();
            int index = 0;
            while (index < expression.Length)
            {
                char current = expression[index];
                if (char.IsWhiteSpace(current))
                {
                    index++;
                }
                else if (char.IsDigit(current) || current == '.')
                {
                    // A number runs over digits, dots and exponent letters; a sign continues it
                    // only right after e or E, so '1e-3+2' splits into 1e-3, +, 2.
                    int end = index + 1;
                    while (end < expression.Length)
                    {
                        char next = expression[end];
                        if (!(char.IsDigit(next) || next == '.' || next == 'e' || next == 'E' || next == '+' || next == '-'))
                        {
                            break;
                        }
                        if ((next == '+' || next == '-') && expression[end - 1] != 'e' && expression[end - 1] != 'E')
                        {
                            break;
                        }
                        end++;
                    }
                    // A run that does not parse, such as '1.2.3', becomes 0 because TryParse
                    // leaves its out value at 0; invariant culture keeps '.' as the decimal point.
                    double.TryParse(expression.Substring(index, end - index), NumberStyles.Float, CultureInfo.InvariantCulture, out double number);
                    tokens.Add(new Token { Kind = TokenKind.Number, Number = number });
                    index = end;
                }
                else if (char.IsLetter(current) || current == '_')
                {
                    int end = index + 1;
                    // An identifier starts with a letter or underscore and continues over letters,
                    // digits and underscores.
                    while (end < expression.Length && (char.IsLetterOrDigit(expression[end]) || expression[end] == '_'))
                    {
                        end++;
                    }
                    tokens.Add(new Token { Kind = TokenKind.Identifier, Name = expression.Substring(index, end - index) });
                    index = end;
                }
                else
                {
                    switch (current)
                    {
                        case '+':
                            tokens.Add(new Token { Kind = TokenKind.Plus });
                            break;
                        case '-':
                            tokens.Add(new Token { Kind = TokenKind.Minus });
                            break;
                        case '*':
                            tokens.Add(new Token { Kind = TokenKind.Multiply });
                            break;
                        case '/':
                            tokens.Add(new Token { Kind = TokenKind.Divide });
                            break;
                        case '(':
                            tokens.Add(new Token { Kind = TokenKind.LeftParen });
                            break;
                        case ')':
                            tokens.Add(new Token { Kind = TokenKind.RightParen });
                            break;
                    }
                    index++;
                }
            }
            return tokens;
        }

        private static bool IsOperator(TokenKind kind)
        {
            return kind == TokenKind.Plus || kind == TokenKind.Minus || kind == TokenKind.Multiply || kind == TokenKind.Divide;
        }

        /// <summary>
        /// Shunting-yard conversion. Multiply and divide bind tighter than plus and minus, and an
        /// operator of equal precedence is popped first, which makes operators left-associative:
        /// '8-3-2' becomes 8 3 - 2 -, which evaluates to 3.
        /// </summary>
        private static List<Token> ToPostfix(List<Token> tokens)
        {
            List<Token> output = new List<Token>();
            Stack<Token> operators = new Stack<Token>();
            Func<TokenKind, int> precedence = kind =>
            {
                if (kind == TokenKind.Multiply || kind == TokenKind.Divide)
                {
                    return 2;
                }
                if (kind == TokenKind.Plus || kind == TokenKind.Minus)
                {
                    return 1;
                }
                return 0;
            };

            foreach (Token token in tokens)
            {
                if (token.Kind == TokenKind.Number || token.Kind == TokenKind.Identifier)
                {
                    output.Add(token);
                }
                else if (IsOperator(token.Kind))
                {
                    // The IsOperator check stops popping at a left parenthesis, whose precedence
                    // would otherwise compare as 0.
                    while (operators.Count > 0 && IsOperator(operators.Peek().Kind) && precedence(operators.Peek().Kind) >= precedence(token.Kind))
                    {
                        output.Add(operators.Pop());
                    }
                    operators.Push(token);
                }
                else if (token.Kind == TokenKind.LeftParen)
                {
                    operators.Push(token);
                }
                else if (token.Kind == TokenKind.RightParen)
                {
                    while (operators.Count > 0 && operators.Peek().Kind != TokenKind.LeftParen)
                    {
                        output.Add(operators.Pop());
                    }
                    // An unmatched ')' finds no '(' and is dropped.
                    if (operators.Count > 0 && operators.Peek().Kind == TokenKind.LeftParen)
                    {
                        operators.Pop();
                    }
                }
            }

            // Any '(' left unmatched is appended as well; the switch in EvaluatePostfix ignores
            // it.
            while (operators.Count > 0)
            {
                output.Add(operators.Pop());
            }
            return output;
        }

        private static double EvaluatePostfix(List<Token> postfix, Dictionary<string, double> variables)
        {
            Stack<double> values = new Stack<double>();
            foreach (Token token in postfix)
            {
                switch (token.Kind)
                {
                    case TokenKind.Number:
                        values.Push(token.Number);
                        break;
                    case TokenKind.Identifier:
                        // An unknown name, or a null variable table, reads as 0.
                        values.Push(variables != null && variables.TryGetValue(token.Name, out double value) ? value : 0d);
                        break;
                    case TokenKind.Plus:
                    {
                        // The right operand is popped first because it was pushed last.
                        double right = values.Pop();
                        double left = values.Pop();
                        values.Push(left + right);
                        break;
                    }
                    case TokenKind.Minus:
                    {
                        double right = values.Pop();
                        double left = values.Pop();
                        values.Push(left - right);
                        break;
                    }
                    case TokenKind.Multiply:
                    {
                        double right = values.Pop();
                        double left = values.Pop();
                        values.Push(left * right);
                        break;
                    }
                    case TokenKind.Divide:
                    {
                        double right = values.Pop();
                        double left = values.Pop();
                        // Division by zero yields 0 instead of infinity or NaN.
                        values.Push(right == 0d ? 0d : left / right);
                        break;
                    }
                }
            }
            // An empty expression returns 0. Extra leftover values, as in '2 3', leave the last
            // one pushed as the result.
            if (values.Count <= 0)
            {
                return 0d;
            }
            return values.Pop();
        }

        /// <summary>
        /// Name is filled only for identifiers and Number only for numbers; operator tokens carry
        /// just Kind.
        /// </summary>
        internal struct Token
        {
            public TokenKind Kind;
            public string Name;
            public double Number;
        }

        internal enum TokenKind
        {
            Number,
            Identifier,
            Plus,
            Minus,
            Multiply,
            Divide,
            LeftParen,
            RightParen
        }
    }

    /// <summary>
    /// A single unwrapped line of text, drawn from the element's top-left corner.
    /// </summary>
    private sealed class LabelElement : Element
    {
        public string Text;
        public Color TextColor;

        public override void Measure(Graphics g, int scale, Dictionary<string, double> variables, Dictionary<string, TextStyle> styles)
        {
            base.Measure(g, scale, variables, styles);
            TextFormatFlags flags = TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding;
            // NoPadding makes the preferred size the bare text extent, without TextRenderer's side
            // padding.
            Size textSize = TextRenderer.MeasureText(g, Text ?? string.Empty, Style.Font, new Size(int.MaxValue, int.MaxValue), flags);
            PreferredSize = new Size(textSize.Width, textSize.Height);
        }

        public override void Paint(Graphics g, int scale)
        {
            TextFormatFlags flags = TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding;
            // Style.Color is the text color, and TextColor is passed as the background color.
            TextRenderer.DrawText(g, Text ?? string.Empty, Style.Font, Bounds.Location, Style.Color, TextColor, flags);
        }
    }

    /// <summary>
    /// Left is 0, so it is the value of an unset field.
    /// </summary>
    private enum HorizontalAlign
    {
        Left = 0,
        Center = 1,
        Right = 2
    }
}
