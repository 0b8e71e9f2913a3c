/*
 * Lays out, paints and scrolls a canvas of elements, and parses the text values that describe
 * them. LayoutRows places button rows and records the content extent. FitToContent then sizes the
 * window and canvas, RenderBitmap paints every element into an off-screen bitmap, and
 * UpdateScrollBar and SetScrollOffset tie the scroll bar to that bitmap's height.
 * RebuildHitTargets turns element and grid-cell bounds into click regions. The static parsers turn
 * loose text into numbers, colours, sizes, paddings, images and alignments, falling back to
 * defaults instead of throwing. A shared debug log collects layout figures while tracing is on.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

internal sealed partial class CellGridForm : Form
{
    /// <summary>
    /// Rebuilds the click regions from scratch in three passes: captioned elements with a tag or
    /// summary, grid cells that carry a tooltip, and one named anchor element before
    /// initialization.
    /// </summary>
    private void RebuildHitTargets()
    {
        // Cleared first so that calling this again after a layout change never leaves regions with
        // stale bounds.
        clickRegions.Clear();

        foreach (var kv in elements)
        {
            if (string.IsNullOrEmpty(kv.Caption))
                continue;
            if (string.IsNullOrEmpty(kv.Tag) && string.IsNullOrEmpty(kv.Summary))
                continue;

            var rect = kv.Bounds;
            // Zero-width or zero-height bounds could never be hit, so no region is made for them.
            if (rect.Width <= 0 || rect.Height <= 0)
                continue;

            bool isCheck = kv is CheckElement;
            bool hasAction = !string.IsNullOrEmpty(kv.Summary);
            if (!isCheck && string.IsNullOrEmpty(kv.Tag) && !hasAction && !kv.IsSelected)
                continue;

            // Check elements get no subtitle and are the only regions with isEnabled set; every
            // other element leaves isEnabled at its default.
            clickRegions.Add(new ClickRegion
            {
                bounds = rect,
                title = kv.Caption,
                subtitle = isCheck ? null : kv.Tag,
                tag = kv.Summary,
                isSelected = kv.IsSelected,
                isEnabled = isCheck
            });
        }

        // Second pass: each grid with cell layouts adds one region per cell that has a tooltip,
        // keyed by the cell's two-part position.
        foreach (var grid in elements.OfType<GridRenderer>())
        {
            if (grid.CellLayouts == null || grid.CellLayouts.Count == 0)
                continue;

            foreach (var entry in grid.CellLayouts)
            {
                var position = entry.Key;
                var cell = entry.Value;
                if (cell.Bounds.Width <= 0 || cell.Bounds.Height <= 0)
                    continue;
                if (string.IsNullOrEmpty(cell.ToolTip))
                    continue;

                // An uncaptioned grid uses a fixed looked-up name, so the title is still formatted
                // with the cell position as Item1 and Item2.
                string parent = string.IsNullOrEmpty(grid.Caption) ? StringTable.gso(-188935481) : grid.Caption;
                string operation = string.Format(StringTable.gso(-188935629), parent, position.Item1, position.Item2);

                clickRegions.Add(new ClickRegion
                {
                    bounds = cell.Bounds,
                    title = operation,
                    subtitle = null,
                    tag = cell.ToolTip,
                    isSelected = cell.IsLocked
                });
            }
        }

        Element anchor;
        // Before initialization, the element with this id gets an extra region marked selected,
        // but only if it has a positive area.
        if (!isInitialized && elementsById.TryGetValue(StringTable.gso(-188969348), out anchor) && anchor.HasArea())
        {
            clickRegions.Add(new ClickRegion
            {
                bounds = anchor.Bounds,
                title = StringTable.gso(-188969348),
                subtitle = null,
                tag = null,
                isSelected = true
            });
        }
    }

    /// <summary>
    /// Centres each connector row of items across the column width, after first giving all buttons
    /// in a row one shared width. It then records the rightmost and lowest edge of all elements.
    /// </summary>
    private void LayoutRows()
    {
        if (connectors == null || connectors.Count == 0)
            return;

        int left = contentPadding.Left;
        int rowWidth = columnWidth;
        if (rowWidth < 0)
            rowWidth = 0;

        // The default gap is 8 pixels unless the variable table holds a value under this key,
        // which is rounded to an int.
        int defaultGap = 8;
        double gapValue;
        if (lowerEdgesByName != null && lowerEdgesByName.TryGetValue(StringTable.gso(-188939708), out gapValue))
            defaultGap = (int)Math.Round(gapValue);

        for (int r = 0; r < connectors.Count; r++)
        {
            var connector = connectors[r];
            var row = connector != null ? connector.items : null;
            if (row == null || row.Count == 0)
                continue;

            // First find the widest MinWidth among the row's buttons; non-button items take no
            // part in this.
            int buttonWidth = 0;
            bool anyControl = false;
            for (int i = 0; i < row.Count; i++)
            {
                var control = row[i] as ButtonElement;
                if (control == null) continue;
                anyControl = true;
                if (control.MinWidth > buttonWidth)
                    buttonWidth = control.MinWidth;
            }

            // Every button in the row is widened to that width. For example, MinWidths 80 and 100
            // both become 100, and bounds are resized to match.
            if (anyControl && buttonWidth > 0)
            {
                for (int i = 0; i < row.Count; i++)
                {
                    var control = row[i] as ButtonElement;
                    if (control == null || control.MinWidth == buttonWidth)
                        continue;
                    control.MinWidth = buttonWidth;
                    var controlBounds = control.Bounds;
                    if (controlBounds.Width != buttonWidth)
                        control.Bounds = new Rectangle(controlBounds.X, controlBounds.Y, buttonWidth, controlBounds.Height);
                }
            }

            // Total width is the sum of widths, each at least 1, plus the gap before every item
            // after the first. A nonzero Row value on an item is used as that gap, and a negative
            // gap counts as 0.
            int totalWidth = 0;
            for (int i = 0; i < row.Count; i++)
            {
                var item = row[i];
                var bounds = item.Bounds;
                int width = Math.Max(1, bounds.Width);
                totalWidth += width;
                if (i > 0)
                {
                    int gap = row[i].Row != 0 ? row[i].Row : defaultGap;
                    if (gap < 0)
                        gap = 0;
                    totalWidth += gap;
                }
            }

            // The row keeps the top of its first item when that item has area; otherwise it starts
            // at the top padding.
            int y = row[0].HasArea() ? row[0].Bounds.Top : contentPadding.Top;
            // Worked example: left padding 16, rowWidth 400, two 100-wide items with gap 8 give a
            // total of 208, so x = 16 + 96 = 112. When the row is wider than the column, the clamp
            // starts it at the left padding.
            int x = left + Math.Max(0, (rowWidth - totalWidth) / 2);

            for (int i = 0; i < row.Count; i++)
            {
                var item = row[i];
                var bounds = item.Bounds;
                int width = Math.Max(1, bounds.Width);
                int height = Math.Max(1, bounds.Height);
                item.Bounds = new Rectangle(x, y, width, height);
                // The gap after an item is taken from the next item, the same rule as in the width
                // sum, so placement and centring agree.
                int gap = 0;
                if (i + 1 < row.Count)
                {
                    int nextGap = row[i + 1].Row != 0 ? row[i + 1].Row : defaultGap;
                    if (nextGap < 0)
                        nextGap = 0;
                    gap = nextGap;
                }
                x += width + gap;
            }
        }

        // The extent is measured over all elements, not only row items, and never goes below the
        // top-left padding.
        extentRight = contentPadding.Left;
        extentBottom = contentPadding.Top;
        for (int i = 0; i < elements.Count; i++)
        {
            var item = elements[i];
            if (item.Bounds.Right > extentRight) extentRight = item.Bounds.Right;
            if (item.Bounds.Bottom > extentBottom) extentBottom = item.Bounds.Bottom;
        }
    }

    /// <summary>
    /// Sizes the client area to the content within a 320x160 minimum and a 1000x550 maximum. It
    /// fits the canvas inside that area, leaving room for a vertical scroll bar when needed, then
    /// repaints, syncs the scroll bar and rebuilds the click regions.
    /// </summary>
    private void FitToContent()
    {
        // Both designer values stay 0 here, so they add nothing to the height sums below.
        int designerWidth = 0;
        int designerHeight = 0;
        int contentWidth = Math.Max(1, this.contentWidth);
        int contentHeight = Math.Max(1, this.contentHeight);
        // A borderless window gets an inset of activeLinkIndex when that is non-negative,
        // otherwise 3. A bordered window gets 0.
        borderInset = (FormBorderStyle == FormBorderStyle.None) ? ((activeLinkIndex >= 0) ? activeLinkIndex : 3) : 0;

        int windowPadding = borderInset * 2;
        int bottomPadding = contentPadding.Bottom;

        int targetWidth = Math.Max(320, contentWidth + windowPadding);
        int targetHeight = Math.Max(160, contentHeight + designerWidth + designerHeight + bottomPadding + windowPadding);

        // Worked example, bordered, bottom padding 16, content 600x900: the target is 600x916, the
        // client becomes 600x550, and the viewport height is 534.
        int clientWidth = Math.Min(1000, targetWidth);
        int clientHeight = Math.Min(550, targetHeight);
        ClientSize = new Size(clientWidth, clientHeight);
        int viewportHeight = ClientSize.Height - (designerWidth + designerHeight + bottomPadding + windowPadding);
        if (viewportHeight < 1) viewportHeight = 1;

        int viewportWidthTarget = contentWidth;
        int viewportWidth = Math.Min(viewportWidthTarget, ClientSize.Width - windowPadding);
        int viewportHost = Math.Min(contentHeight, viewportHeight);
        // Content taller than the viewport needs a scroll bar, so the canvas gives up the system
        // scroll-bar width. With 900 > 534, the width of 600 shrinks by that amount.
        bool needsVertical = contentHeight > viewportHeight;
        int scrollWidth = SystemInformation.VerticalScrollBarWidth;
        if (needsVertical)
            viewportWidth = Math.Max(1, viewportWidth - scrollWidth);

        canvas.Left = borderInset;
        canvas.Top = borderInset;
        canvas.Width = viewportWidth;
        // Content shorter than the viewport shrinks the canvas to the content height instead of
        // leaving blank space.
        canvas.Height = viewportHost;

        // From here on the content fields hold the canvas size, not the size passed in.
        this.contentWidth = canvas.Width;
        this.contentHeight = canvas.Height;

        // The order matters: UpdateScrollBar reads the back buffer's height, so the bitmap must be
        // rendered first.
        RenderBitmap();
        UpdateScrollBar();
        // The maximum window size is the 1000x550 client limit plus the current non-client frame
        // size.
        MaximumSize = new Size(1000 + (Width - ClientSize.Width), 550 + (Height - ClientSize.Height));
        RebuildHitTargets();

        if (!traceEnabled)
            return;

        debugLog.AppendLine();
        debugLog.AppendFormat(StringTable.gso(-188935636), targetWidth, targetHeight);
        debugLog.AppendFormat(StringTable.gso(-188935567), ClientSize.Width, ClientSize.Height, 1000, 550);
        debugLog.AppendFormat(StringTable.gso(-188935611), viewportHeight, ClientSize.Height, designerWidth, designerHeight, bottomPadding);
        debugLog.AppendFormat(StringTable.gso(-188935687), contentWidth, contentHeight, canvas.Width, canvas.Height);
        debugLog.AppendFormat(
            StringTable.gso(-188935888),
            backBuffer != null ? backBuffer.Width : 0,
            backBuffer != null ? backBuffer.Height : 0,
            canvas.Width,
            canvas.Height);
    }

    /// <summary>
    /// Paints all elements into a 32-bit ARGB back buffer sized from the bitmap fields, at least
    /// 1x1. The canvas then shows it through a repaint request.
    /// </summary>
    private void RenderBitmap()
    {
        int bitmapWidth = Math.Max(1, this.bitmapWidth);
        int bitmapHeight = Math.Max(1, this.bitmapHeight);

        // The buffer is reallocated only when its size changes, and the old one is disposed first.
        if (backBuffer == null || backBuffer.Width != bitmapWidth || backBuffer.Height != bitmapHeight)
        {
            if (backBuffer != null)
            {
                backBuffer.Dispose();
                backBuffer = null;
            }

            backBuffer = new Bitmap(bitmapWidth, bitmapHeight, PixelFormat.Format32bppArgb);
            // Fixing 96 DPI keeps the pixel sizes used in layout the same as the drawn sizes,
            // whatever the screen resolution.
            backBuffer.SetResolution(96f, 96f);
        }

        using (Graphics cache = Graphics.FromImage(backBuffer))
        {
            cache.Clear(backColor);
            cache.PageUnit = GraphicsUnit.Pixel;
            cache.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            cache.SmoothingMode = SmoothingMode.AntiAlias;
            cache.InterpolationMode = InterpolationMode.NearestNeighbor;
            cache.PixelOffsetMode = PixelOffsetMode.Default;
            cache.CompositingMode = CompositingMode.SourceOver;
            cache.CompositingQuality = CompositingQuality.HighQuality;

            for (int i = 0; i < elements.Count; i++)
            {
                Element control = elements[i];
                // A failing element is skipped so the rest still paint. Its failure reaches the
                // log only when tracing is on.
                try
                {
                    control.Paint(cache, columnWidth);
                }
                catch (Exception ex)
                {
                    if (traceEnabled)
                        debugLog.AppendFormat(StringTable.gso(-188935905), i, control.Caption ?? string.Empty, control.GetType().Name, ex.Message);
                }
            }
        }

        if (traceEnabled)
        {
            int viewportWidth = canvas != null ? canvas.Width : 0;
            int viewportHeight = canvas != null ? canvas.Height : 0;
            debugLog.AppendFormat(
                StringTable.gso(-188935850),
                backBuffer.Width,
                backBuffer.Height,
                viewportWidth,
                viewportHeight,
                this.bitmapWidth,
                this.bitmapHeight,
                contentHeight,
                scrollOffset,
                backBuffer.HorizontalResolution,
                backBuffer.VerticalResolution);
        }

        // Hover state is cleared because it refers to the old picture; the canvas then repaints
        // from the new buffer.
        ClearHover();
        canvas.Invalidate();
    }

    /// <summary>
    /// Each wheel notch moves a sixth of the canvas height, at least 16 pixels, whatever the
    /// delta's size. With a height of 534 that is 89 pixels, and a positive delta scrolls up.
    /// </summary>
    private void OnWheelScroll(object sender, MouseEventArgs e)
    {
        int oneScreen = Math.Max(16, canvas.Height / 6);
        int delta = e.Delta > 0 ? scrollOffset - oneScreen : scrollOffset + oneScreen;
        SetScrollOffset(delta, true);
    }

    /// <summary>
    /// Only the left button starts a drag. The state is reset and the mouse captured so that moves
    /// outside the canvas still arrive.
    /// </summary>
    private void OnDragStart(object sender, MouseEventArgs e)
    {
        if (e.Button != MouseButtons.Left)
            return;

        isDragging = true;
        dragMoved = false;
        dragDelta = 0;
        dragStartY = e.Y;
        canvas.Capture = true;
    }

    private void OnDragEnd(object sender, MouseEventArgs e)
    {
        if (!isDragging)
            return;

        isDragging = false;
        canvas.Capture = false;
    }

    /// <summary>
    /// Clamps an offset to the scrollable range, repaints only when the offset changes, and
    /// optionally syncs the visible scroll bar.
    /// </summary>
    private void SetScrollOffset(int targetOffset, bool updateScrollBar)
    {
        int visible = Math.Max(1, canvas.Height);
        // The scrollable height is the back buffer's height, not the content fields. Without a
        // buffer it equals the visible height, so nothing scrolls.
        int contentHeight = backBuffer != null ? backBuffer.Height : visible;

        // This works out to buffer height minus visible height. For example, 900 - 534 gives a
        // maximum offset of 366.
        int max = Math.Max(0, contentHeight - 1 - visible + 1);
        this.contentHeight = max; // Store total maximum scroll for reference

        if (targetOffset < 0)
            targetOffset = 0;
        if (targetOffset > max)
            targetOffset = max;

        if (targetOffset != scrollOffset)
        {
            scrollOffset = targetOffset;
            ClearHover();
            canvas.Invalidate();
        }

        if (updateScrollBar && scrollBar.Visible)
        {
            if (scrollBar.LargeChange != visible)
                scrollBar.LargeChange = visible;

            // Maximum is height minus 1 with LargeChange equal to the visible height, so the
            // highest reachable Value, 899 - 534 + 1 = 366, matches the offset limit.
            int barMaximum = Math.Max(0, contentHeight - 1);
            if (scrollBar.Maximum != barMaximum)
                scrollBar.Maximum = barMaximum;

            int maxScrollValue = Math.Max(0, scrollBar.Maximum - scrollBar.LargeChange + 1);
            int syncedValue = Math.Min(Math.Max(0, scrollOffset), maxScrollValue);
            // An out-of-range Value throws in WinForms; that exception is swallowed so a sync can
            // never break scrolling.
            try
            {
                if (scrollBar.Value != syncedValue)
                    scrollBar.Value = syncedValue;
            }
            catch
            {
            }
        }

        if (traceEnabled)
            debugLog.AppendFormat(StringTable.gso(-188935977), visible, contentHeight, max, targetOffset);
    }

    /// <summary>
    /// Shows the scroll bar only when the back buffer is taller than the canvas and sets its range
    /// from the buffer height. The content-height field is overwritten with the maximum scroll
    /// offset, or 0 when hidden.
    /// </summary>
    private void UpdateScrollBar()
    {
        int visible = Math.Max(1, canvas.Height);
        int contentHeight = backBuffer != null ? backBuffer.Height : visible;
        bool shouldShow = contentHeight > visible;
        scrollBar.Visible = shouldShow;
        scrollBar.Enabled = shouldShow;
        if (!shouldShow)
        {
            this.contentHeight = 0;
            scrollBar.Minimum = 0;
            scrollBar.Maximum = 0;
            scrollBar.LargeChange = visible;
            // The small step is a tenth of the visible height but at least 8. For 534 pixels that
            // is 53.
            scrollBar.SmallChange = Math.Max(8, visible / 10);
            try { scrollBar.Value = 0; } catch { }
            return;
        }

        scrollBar.Height = canvas.Height;
        scrollBar.Minimum = 0;
        scrollBar.LargeChange = visible;
        scrollBar.SmallChange = Math.Max(8, visible / 10);
        scrollBar.Maximum = Math.Max(0, contentHeight - 1);

        int max = Math.Max(0, scrollBar.Maximum - scrollBar.LargeChange + 1);
        this.contentHeight = max;

        // The current offset is clamped into the new range, so a shrinking buffer never leaves the
        // bar past its end.
        int syncValue = Math.Min(Math.Max(0, scrollOffset), max);
        try
        {
            scrollBar.Value = syncValue;
        }
        catch
        {
        }

        if (traceEnabled)
            debugLog.AppendFormat(StringTable.gso(-188936166), scrollBar.Minimum, scrollBar.Maximum, scrollBar.LargeChange, scrollBar.SmallChange, max, scrollBar.Visible, scrollBar.Enabled);
    }

    /// <summary>
    /// Returns false for an unknown name or a non-check element, so callers cannot tell "off" from
    /// "absent".
    /// </summary>
    public bool IsCheckedElement(string name)
    {
        Element element;
        if (elementsById != null && elementsById.TryGetValue(name, out element) && element is CheckElement check)
            return check.isOn;
        return false;
    }

    /// <summary>
    /// The text is parsed with the invariant culture; surrounding whitespace and a leading sign are
    /// accepted. So " -5 " gives -5, while "5.0" returns the fallback.
    /// </summary>
    private static int ParseIntOr(string text, int fallback)
    {
        int value;
        if (!int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            return fallback;
        return value;
    }

    /// <summary>
    /// Input is trimmed and lowercased before being compared with the looked-up names. Empty or
    /// unmatched text gives ColorScheme.Default.
    /// </summary>
    private static ColorScheme ParseDisplayKind(string text)
    {
        if (string.IsNullOrEmpty(text))
            return ColorScheme.Default;

        string value = text.Trim().ToLowerInvariant();
        if (value == StringTable.gso(-188932167))
            return ColorScheme.Info;
        if (value == StringTable.gso(-188932185))
            return ColorScheme.Success;
        if (value == StringTable.gso(-188932201))
            return ColorScheme.Warning;
        if (value == StringTable.gso(-188932219))
            return ColorScheme.Error;
        if (value == StringTable.gso(-188994719))
            return ColorScheme.Question;
        if (value == StringTable.gso(-188932110))
            return ColorScheme.Accent;
        if (value == StringTable.gso(-188932099))
            return ColorScheme.Neutral;
        if (value == StringTable.gso(-188932119))
            return ColorScheme.Dark;

        return ColorScheme.Default;
    }

    /// <summary>
    /// Null or empty gives an empty string rather than null, so callers can chain string calls.
    /// </summary>
    private static string ReplaceBreakTags(string text)
    {
        if (string.IsNullOrEmpty(text))
            return string.Empty;
        return text.Replace(StringTable.gso(-188992373), StringTable.gso(-188947893));
    }

    /// <summary>
    /// Picks a link colour that stands out from the background by its weighted luminance. For
    /// example, (30,30,30) scores 30, below 140, and gets the light blue; white scores 255 and gets
    /// the dark blue.
    /// </summary>
    private static Color ContrastAccent(Color background)
    {
        double luminance = (0.2126 * background.R) + (0.7152 * background.G) + (0.0722 * background.B);
        if (luminance < 140d)
            return Color.FromArgb(88, 166, 255);
        return Color.FromArgb(0, 102, 204);
    }

    /// <summary>
    /// Writes one line per control, indented two spaces per nesting level, and recurses through
    /// children depth-first. Unnamed controls get a fixed placeholder name.
    /// </summary>
    private void DumpControlTree(StringBuilder builder, Control control, int depth)
    {
        if (builder == null || control == null)
            return;

        string text = new string(' ', depth * 2);
        builder.AppendFormat(
            StringTable.gso(-188932140),
            text,
            control.GetType().Name,
            string.IsNullOrEmpty(control.Name) ? StringTable.gso(-188932334) : control.Name,
            control.Bounds,
            control.Visible,
            control.Controls.Count);

        for (int i = 0; i < control.Controls.Count; i++)
        {
            Control child = control.Controls[i];
            DumpControlTree(builder, child, depth + 1);
        }
    }

    /// <summary>
    /// The expression evaluator runs first, using the variable table, and a plain integer parse is
    /// the second try. Results are rounded with Math.Round's default rounding, so 2.5 becomes 2.
    /// </summary>
    private int ParseIntWithVariables(string text, int fallback)
    {
        if (string.IsNullOrEmpty(text))
            return fallback;

        double r;
        if (ExpressionEvaluator.TryEvaluate(text, lowerEdgesByName, out r))
            return (int)Math.Round(r);

        int value;
        if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            return value;

        return fallback;
    }

    /// <summary>
    /// Only empty text returns the fallback. Any other text is true only for the four accepted
    /// words, so unknown text gives false.
    /// </summary>
    private static bool ParseBool(string text, bool fallback)
    {
        if (string.IsNullOrEmpty(text))
            return fallback;

        text = text.Trim().ToLowerInvariant();
        return text == StringTable.gso(-188958683) || text == StringTable.gso(-188970973) || text == StringTable.gso(-188939587) || text == StringTable.gso(-188939609);
    }

    /// <summary>
    /// Null gives a one-item list holding an empty string. Because \r is turned into \n, "a\r\nb"
    /// splits into "a", "" and "b", with an empty line between.
    /// </summary>
    private static List<string> SplitLines(string text)
    {
        return (text ?? string.Empty)
            .Replace(StringTable.gso(-188947893), StringTable.gso(-188953842))
            .Replace('\r', '\n')
            .Split(new[] { '\n' }).ToList();
    }

    /// <summary>
    /// A line counts as markup when it starts with one of two prefixes or its first token is in
    /// ignoredNames. It also counts when that token is at least two uppercase letters and the rest
    /// holds '=', '"' or ':'. So "AB x=1" matches, and a bare "AB" does not unless listed.
    /// </summary>
    private static bool IsHtmlLine(string line)
    {
        if (string.IsNullOrWhiteSpace(line))
            return false;

        string value = line.Trim();
        if (value.StartsWith(StringTable.gso(-188936455)) || value.StartsWith(StringTable.gso(-188932350)))
            return true;

        int space = value.IndexOfAny(new[] { ' ', '\t' });
        string token = space < 0 ? value : value.Substring(0, space);
        if (ignoredNames.Contains(token))
            return true;

        // char.IsUpper is false for digits, so a token such as "A1" never passes this test.
        if (token.Length >= 2 && token.All(char.IsUpper))
        {
            string rest = space < 0 ? string.Empty : value.Substring(space);
            if (rest.IndexOf('=') >= 0 || rest.IndexOf('"') >= 0 || rest.IndexOf(':') >= 0)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Reads a colour pair from parts[1] and parts[2]; parts[0] is not read. Short or unparsable
    /// lines are ignored and logged only while tracing.
    /// </summary>
    private void ParseColorOverride(List<string> parts, string line)
    {
        if (parts == null || parts.Count < 3)
        {
            if (traceEnabled)
                debugLog.AppendFormat(StringTable.gso(-188932341), line);
            return;
        }

        Color key;
        Color value;
        if (!TryParseColor(parts[1], out key) || !TryParseColor(parts[2], out value))
        {
            if (traceEnabled)
                debugLog.AppendFormat(StringTable.gso(-188932425), line);
            return;
        }

        // The map is keyed by the source colour's ARGB value, so a later line for the same colour
        // replaces the earlier one.
        colorOverrides[key.ToArgb()] = value;
    }

    /// <summary>
    /// Outside dark mode the parsed colour is returned unchanged. In dark mode an override wins;
    /// otherwise RGB is inverted and alpha kept, so (51,102,153) becomes (204,153,102).
    /// </summary>
    private Color ResolveColor(string text)
    {
        Color value = ParseColorOrBlack(text);
        if (options != DialogOptions.Dark)
            return value;

        Color mapped;
        if (colorOverrides.TryGetValue(value.ToArgb(), out mapped))
            return mapped;

        return Color.FromArgb(value.A, 255 - value.R, 255 - value.G, 255 - value.B);
    }

    private static Color ParseColorOrBlack(string text)
    {
        Color value;
        if (!TryParseColor(text, out value))
            return Color.Black;
        return value;
    }

    /// <summary>
    /// Tries three forms in order: a looked-up prefix with 7 characters read as three hex pairs at
    /// offsets 1, 3 and 5; a KnownColor name, case-insensitive; and a Color.FromName name. On
    /// failure the output is black.
    /// </summary>
    private static bool TryParseColor(string text, out Color color)
    {
        color = Color.Black;
        if (string.IsNullOrWhiteSpace(text))
            return false;

        text = text.Trim().Trim('"');

        if (text.StartsWith(StringTable.gso(-188936455)) && text.Length == 7)
        {
            int red;
            int green;
            int blue;
            bool redParsed = int.TryParse(text.Substring(1, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out red);
            bool greenParsed = int.TryParse(text.Substring(3, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out green);
            bool blueParsed = int.TryParse(text.Substring(5, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out blue);
            if (!redParsed || !greenParsed || !blueParsed)
                return false;
            color = Color.FromArgb(red, green, blue);
            return true;
        }

        KnownColor known;
        // Enum.TryParse also accepts numeric text, so a plain number that is a KnownColor value
        // parses here too.
        if (Enum.TryParse(text, true, out known))
        {
            color = Color.FromKnownColor(known);
            return true;
        }

        Color parsed = Color.FromName(text);
        // Color.FromName returns all-zero ARGB for unknown names. That result is treated as
        // failure unless the text equals the one looked-up name allowed to be all zero.
        if (parsed.A == 0 && parsed.R == 0 && parsed.G == 0 && parsed.B == 0 && !text.Equals(StringTable.gso(-188932467), StringComparison.OrdinalIgnoreCase))
            return false;
        color = parsed;
        return true;
    }

    /// <summary>
    /// Fills up to four comma-separated values as left, top, right, bottom. A missing or unparsable
    /// value keeps 16 and negatives become 0, so "4,,8" gives 4,16,8,16.
    /// </summary>
    private static Padding ParsePadding(string text)
    {
        string[] values = (text ?? string.Empty).Split(new[] { ',' });
        int left = 16;
        int top = 16;
        int right = 16;
        int bottom = 16;

        for (int i = 0; i < Math.Min(4, values.Length); i++)
        {
            int value;
            if (int.TryParse(values[i].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                if (i == 0) left = Math.Max(0, value);
                else if (i == 1) top = Math.Max(0, value);
                else if (i == 2) right = Math.Max(0, value);
                else bottom = Math.Max(0, value);
            }
        }

        return new Padding(left, top, right, bottom);
    }

    /// <summary>
    /// Lowercasing lets "640X480" work like "640x480". A text without 'x' gives 0x0, and "640xabc"
    /// gives 640x0 because a failed TryParse sets 0.
    /// </summary>
    private static Size ParseSize(string text)
    {
        if (string.IsNullOrEmpty(text))
            return Size.Empty;

        string[] values = text.ToLowerInvariant().Split('x');
        int width = 0;
        int height = 0;
        if (values.Length >= 2)
        {
            int.TryParse(values[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out width);
            int.TryParse(values[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out height);
        }

        return new Size(width, height);
    }

    /// <summary>
    /// Widths below 20 are raised to 20, and unparsable parts are dropped. The list is padded with
    /// 100 up to count but never cut. So "50,10,abc" with count 4 gives 50,20,100,100.
    /// </summary>
    private static int[] ParseWidths(string text, int count)
    {
        if (string.IsNullOrEmpty(text))
            return Enumerable.Repeat(100, count).ToArray();

        string[] parts = text.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        var values = new List<int>();
        foreach (string part in parts)
        {
            int width;
            if (int.TryParse(part.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out width))
                values.Add(Math.Max(20, width));
        }

        while (values.Count < count)
            values.Add(100);

        return values.ToArray();
    }

    /// <summary>
    /// Resolves an image from one of several looked-up prefixes: stock images, static image
    /// properties, or a file path. A relative path is also tried against the startup folder. Any
    /// failure gives null.
    /// </summary>
    private static Image LoadImageSource(string source)
    {
        if (string.IsNullOrWhiteSpace(source))
            return null;

        source = source.Trim().Trim('"');
        try
        {
            if (source.StartsWith(StringTable.gso(-188932359), StringComparison.OrdinalIgnoreCase))
            {
                // The stock name is everything after the first four characters. An unmatched name
                // falls back to the application icon, not null.
                string stock = source.Substring(4);
                if (stock.Equals(StringTable.gso(-188994305), StringComparison.OrdinalIgnoreCase)) return AppResources.lyc();
                if (stock.Equals(StringTable.gso(-188887952), StringComparison.OrdinalIgnoreCase)) return AppResources.mfc();
                if (stock.Equals(StringTable.gso(-188887955), StringComparison.OrdinalIgnoreCase)) return AppResources.lys();
                if (stock.Equals(StringTable.gso(-188887938), StringComparison.OrdinalIgnoreCase)) return AppResources.lyp();
                return SystemIcons.Application.ToBitmap();
            }
            if (source.StartsWith(StringTable.gso(-188932380), StringComparison.OrdinalIgnoreCase))
                return FindStaticImage(source.Substring(5).Trim());
            if (source.StartsWith(StringTable.gso(-188932369), StringComparison.OrdinalIgnoreCase))
                return FindStaticImage(source.Substring(4));

            // Image.FromFile keeps the file open for the image's lifetime, so a loaded file stays
            // locked until the image is disposed.
            string path = source.StartsWith(StringTable.gso(-188932416), StringComparison.OrdinalIgnoreCase) ? source.Substring(5).Trim('"') : source;
            if (File.Exists(path))
                return Image.FromFile(path);
            if (!Path.IsPathRooted(path))
            {
                string relative = Path.Combine(Application.StartupPath, path);
                if (File.Exists(relative))
                    return Image.FromFile(relative);
            }
        }
        catch
        {
        }
        return null;
    }

    /// <summary>
    /// Searches every loaded assembly for a type whose name matches the looked-up name, ignoring
    /// case. It returns the first public or non-public static property of that name that yields an
    /// Image.
    /// </summary>
    private static Image FindStaticImage(string propertyName)
    {
        try
        {
            AppDomain domain = AppDomain.CurrentDomain;
            Assembly[] assemblies = domain.GetAssemblies();
            foreach (Assembly assembly in assemblies)
            {
                Type[] types;
                try
                {
                    // Assemblies whose types cannot be loaded are skipped rather than ending the
                    // search.
                    types = assembly.GetTypes();
                }
                catch
                {
                    continue;
                }

                foreach (Type type in types)
                {
                    if (!type.Name.Equals(StringTable.gso(-188932404), StringComparison.OrdinalIgnoreCase))
                        continue;

                    PropertyInfo property = type.GetProperty(
                        propertyName,
                        BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
                    if (property == null || !typeof(Image).IsAssignableFrom(property.PropertyType))
                        continue;

                    object image = property.GetValue(null, null);
                    if (image is Image)
                        return (Image)image;
                }
            }
        }
        catch
        {
        }

        return null;
    }

    /// <summary>
    /// Returns a 1x1, 96-DPI bitmap with its Graphics for measuring text. Both are handed to the
    /// caller in the context and are not disposed here.
    /// </summary>
    private DrawingContext CreateMeasureContext()
    {
        Bitmap bitmap = new Bitmap(1, 1);
        bitmap.SetResolution(96f, 96f);
        Graphics graphics = Graphics.FromImage(bitmap);
        return new DrawingContext
        {
            graphics = graphics,
            bitmap = bitmap
        };
    }

    /// <summary>
    /// Opens only absolute URIs whose lowercased scheme is one of three looked-up values, through
    /// the shell's default handler. It returns false instead of throwing when validation or the
    /// start fails.
    /// </summary>
    private static bool TryOpenLink(string link)
    {
        if (string.IsNullOrWhiteSpace(link))
            return false;

        Uri uri;
        if (!Uri.TryCreate(link, UriKind.Absolute, out uri))
            return false;

        string scheme = uri.Scheme != null ? uri.Scheme.ToLowerInvariant() : null;
        if (scheme != StringTable.gso(-188904998) && scheme != StringTable.gso(-188905019) && scheme != StringTable.gso(-188905167))
            return false;

        try
        {
            Process.Start(new ProcessStartInfo(uri.AbsoluteUri) { UseShellExecute = true });
            return true;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Two words map to Center and one to Right. Empty or unmatched text gives Left.
    /// </summary>
    private static HorizontalAlign ParseHorizontalAlign(string text)
    {
        if (string.IsNullOrEmpty(text))
            return HorizontalAlign.Left;

        text = text.Trim().ToLowerInvariant();
        if (text == StringTable.gso(-188937387) || text == StringTable.gso(-188932548))
            return HorizontalAlign.Center;
        if (text == StringTable.gso(-188932567))
            return HorizontalAlign.Right;

        return HorizontalAlign.Left;
    }

    /// <summary>
    /// Calls are combined: the first sets isDirty and posts ResetDirty to the message queue, and
    /// later calls return at once until it runs. BeginInvoke needs the form's window handle to
    /// exist.
    /// </summary>
    private void QueueRefresh()
    {
        if (isDirty)
            return;
        isDirty = true;
        BeginInvoke(new Action(ResetDirty));
    }
}
