/*
 * Turns a list of laid-out blocks into pixels and keeps the window, scrollbar and hover hints in
 * step with them. UpdateLayout sizes the client area and the canvas and then calls RenderCanvas,
 * UpdateScrollBar and BuildTooltips in that order, because each step reads what the previous one
 * produced: canvas size, then back-buffer height, then final block bounds. LayoutRows centres
 * grouped items horizontally and records the right and bottom extent of all blocks. The wheel,
 * drag and scrollbar paths all go through SetScrollOffset, which clamps to the back-buffer height.
 * The remaining static helpers turn script tokens into integers, colours, paddings, sizes, column
 * weights, images and alignments, and open http, https or mailto links.
 */
using System.Linq;

internal sealed partial class LayoutForm : System.Windows.Forms.Form
{
    private void RenderItems()
    {
        // Sizes are floored at 1 because a Bitmap cannot be created with a zero or negative
        // dimension, which a collapsed canvas would otherwise produce.
        var pixelWidth = System.Math.Max(1, canvas.Width);
        var pixelHeight = System.Math.Max(1, canvas.Height);
        // The bitmap is tagged with the screen's DPI so that drawing in points matches the screen
        // scale of the window hosting it.
        var targetDpi = (float)ScreenDpi;

        var pixelBitmap = new System.Drawing.Bitmap(pixelWidth, pixelHeight);
        pixelBitmap.SetResolution(targetDpi, targetDpi);
        using (var graphics = System.Drawing.Graphics.FromImage(pixelBitmap))
        using (var cursorPen = new System.Drawing.Pen(System.Drawing.Color.FromArgb(220, 200, 20)))
        using (var hoverPen = new System.Drawing.Pen(System.Drawing.Color.FromArgb(80, 160, 220)))
        {
            // Smoothing and interpolation are off so blocks are drawn with hard pixel edges and
            // images scale by nearest neighbour.
            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
            graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
            graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.Default;
            graphics.Clear(backgroundColor);

            foreach (var element in blocks)
            {
                var row = element as ActiveLink;
                if (row != null)
                {
                    // Only ActiveLink rows react to the pointer; the highlight is recomputed from
                    // the last mouse position on every render, so a stale highlight never survives
                    // a redraw.
                    row.SetHighlighted(row.Bounds.Contains(lastMouseLocation));
                }
                element.Draw(graphics, columnWidth);
            }
        }
        // The new bitmap is not disposed here; it is handed to the canvas along with ownership of
        // it.
        canvas.SetBitmap(pixelBitmap);
    }

    private void BuildTooltips()
    {
        // Regions are rebuilt from scratch on every call, so this must run after bounds are final
        // or hints will point at old positions.
        hitRegions.Clear();

        foreach (var element in blocks)
        {
            // A block gets a region only if it has a key, a URL or a target, and non-empty bounds.
            if (System.String.IsNullOrEmpty(element.Key)) continue;
            if (System.String.IsNullOrEmpty(element.Url) && System.String.IsNullOrEmpty(element.Target)) continue;
            var bounds = element.Bounds;
            if (bounds.Width <= 0 || bounds.Height <= 0) continue;

            // Check badges never carry a link even when a URL is set, and are marked IsHot, so a
            // click on them is told apart from a link click.
            var isBadge = element is CheckElement;
            if (!isBadge && System.String.IsNullOrEmpty(element.Url) && System.String.IsNullOrEmpty(element.Target) && !element.IsEnabled)
                continue;

            hitRegions.Add(new HitRegion
            {
                Bounds = bounds,
                Text = element.Key,
                Link = isBadge ? null : element.Url,
                Tooltip = element.Target,
                IsSelected = element.IsEnabled,
                IsHot = isBadge
            });
        }

        // Grid cells with a note get their own regions keyed as owner, then the two parts of the
        // cell key; for example owner "grid1" and cell key (2,3) give "grid1.2.3". Grids without a
        // key fall back to "image_text" as the owner.
        foreach (var fused in blocks.OfType<GridElement>())
        {
            if (fused.CellLayouts == null || fused.CellLayouts.Count == 0) continue;
            foreach (var kvp in fused.CellLayouts)
            {
                var cell = kvp.Value;
                if (cell.Bounds.Width <= 0 || cell.Bounds.Height <= 0) continue;
                if (System.String.IsNullOrEmpty(cell.Note)) continue;

                var owner = System.String.IsNullOrEmpty(fused.Key) ? ("image_text") : fused.Key;
                var key = System.String.Format("{0}.{1}.{2}", owner, kvp.Key.Item1, kvp.Key.Item2);
                hitRegions.Add(new HitRegion
                {
                    Bounds = cell.Bounds,
                    Text = key,
                    Link = null,
                    Tooltip = cell.Note,
                    IsSelected = cell.IsSpanned
                });
            }
        }

        Block header;
        // The page header gets a region with no link or tooltip, always marked selected, unless
        // hints are hidden.
        if (!hideHint && blocksByName.TryGetValue("page_header", out header) && header.HasBounds())
        {
            hitRegions.Add(new HitRegion
            {
                Bounds = header.Bounds,
                Text = "page_header",
                Link = null,
                Tooltip = null,
                IsSelected = true
            });
        }
    }

    private void LayoutRows()
    {
        // With no groups, the extents are left untouched as well, because the early return skips
        // the extent pass at the end.
        if (groups == null || groups.Count == 0) return;

        var marginLeft = padding.Left;
        var innerWidth = columnWidth;
        if (innerWidth < 0) innerWidth = 0;

        var gapPx = 8;
        double gapRaw;
        // The row gap can be overridden by the clientLayoutRowGapPx metric, rounded to whole
        // pixels; without it the gap is 8.
        if (metrics != null && metrics.TryGetValue("clientLayoutRowGapPx", out gapRaw))
            gapPx = (int)System.Math.Round(gapRaw);

        for (var rowIndex = 0; rowIndex < groups.Count; rowIndex++)
        {
            var row = groups[rowIndex];
            if (row == null || row.Items == null || row.Items.Count == 0) continue;

            var boxes = row.Items;

            // Every ActiveLink in a row is widened to the largest MinWidth among them so a row of
            // buttons shares one width; other block kinds keep their own width.
            var maxCellWidth = 0;
            var anyCell = false;
            for (var i = 0; i < boxes.Count; i++)
            {
                var cell = boxes[i] as ActiveLink;
                if (cell != null)
                {
                    anyCell = true;
                    if (cell.MinWidth > maxCellWidth) maxCellWidth = cell.MinWidth;
                }
            }
            if (anyCell && maxCellWidth > 0)
            {
                for (var i = 0; i < boxes.Count; i++)
                {
                    var cell = boxes[i] as ActiveLink;
                    if (cell != null && cell.MinWidth != maxCellWidth)
                    {
                        cell.MinWidth = maxCellWidth;
                        var b = cell.Bounds;
                        if (b.Width != maxCellWidth) cell.Bounds = new System.Drawing.Rectangle(b.X, b.Y, maxCellWidth, b.Height);
                    }
                }
            }

            // Total row width is the sum of item widths, each at least 1, plus the gap before
            // every item after the first. An item's own Row value, when non-zero, replaces the
            // default gap before it, and negative gaps count as 0.
            var totalWidth = 0;
            for (var i = 0; i < boxes.Count; i++)
            {
                var currentWidth = System.Math.Max(1, boxes[i].Bounds.Width);
                totalWidth += currentWidth;
                if (i > 0)
                {
                    var gapValue = boxes[i].Row != 0 ? boxes[i].Row : gapPx;
                    if (gapValue < 0) gapValue = 0;
                    totalWidth += gapValue;
                }
            }

            // The whole row is placed on the top edge of its first item, or on the top padding if
            // that item has no bounds yet.
            var baseTop = boxes[0].HasBounds()
                ? boxes[0].Bounds.Top
                : padding.Top;
            // The row is centred in the column; for example, a 600 px column holding boxes of 100
            // and 150 with an 8 px gap has a total of 258, so it starts 171 px from the left
            // padding and the second box starts at 279. A row wider than the column starts at the
            // left padding and overflows to the right.
            var cursor = marginLeft + System.Math.Max(0, (innerWidth - totalWidth) / 2);
            for (var i = 0; i < boxes.Count; i++)
            {
                var box = boxes[i];
                var bounds = box.Bounds;
                var currentWidth = System.Math.Max(1, bounds.Width);
                var currentHeight = System.Math.Max(1, bounds.Height);
                box.Bounds = new System.Drawing.Rectangle(cursor, baseTop, currentWidth, currentHeight);

                // The gap after an item is taken from the next item, using the same rule as the
                // width sum, so placement and total width stay consistent.
                var nextGap = 0;
                if (i + 1 < boxes.Count)
                {
                    var gapValue = boxes[i + 1].Row != 0 ? boxes[i + 1].Row : gapPx;
                    if (gapValue < 0) gapValue = 0;
                    nextGap = gapValue;
                }
                cursor += currentWidth + nextGap;
            }
        }

        // Extents start at the top-left padding and grow to the furthest right and bottom edges of
        // every block, not only the items in rows.
        extentRight = padding.Left;
        extentBottom = padding.Top;
        for (var i = 0; i < blocks.Count; i++)
        {
            var rect = blocks[i].Bounds;
            if (rect.Right > extentRight) extentRight = rect.Right;
            if (rect.Bottom > extentBottom) extentBottom = rect.Bottom;
        }
    }

    private void UpdateLayout()
    {
        const int horizontalInset = 0;
        const int verticalInset = 0;
        var innerWidth = System.Math.Max(1, contentWidth2);
        var innerHeight = System.Math.Max(1, contentHeight);
        // Only a borderless window draws its own frame, which defaults to 3 px when borderSetting
        // is negative; a window with a system frame uses 0.
        borderWidth = FormBorderStyle == System.Windows.Forms.FormBorderStyle.None
            ? (borderSetting >= 0 ? borderSetting : 3)
            : 0;
        var footerHeight = padding.Bottom;
        // The client area is at least 320 by 160 and at most 1000 by 550. For example, 800 by 900
        // content with no border and a 16 px footer wants 800 by 916 and gets 800 by 550.
        var desiredClientWidth = System.Math.Max(320, innerWidth + borderWidth * 2);
        var desiredClientHeight = System.Math.Max(160, innerHeight + horizontalInset + verticalInset + footerHeight + borderWidth * 2);

        var screenClientMaxWidth = System.Math.Min(1000, desiredClientWidth);
        var screenClientMaxHeight = System.Math.Min(550, desiredClientHeight);
        ClientSize = new System.Drawing.Size(screenClientMaxWidth, screenClientMaxHeight);

        // The height left for the canvas after the footer and border; with the numbers above it is
        // 534.
        var availableHeight = ClientSize.Height - (horizontalInset + verticalInset + footerHeight + borderWidth * 2);
        if (availableHeight < 1) availableHeight = 1;

        var stageWidth = innerWidth;
        var stageHeight = innerHeight;
        var maxStageWidth = System.Math.Min(stageWidth, ClientSize.Width - borderWidth * 2);
        var maxStageHeight = System.Math.Min(stageHeight, availableHeight);
        // When content is taller than the space left, the canvas gives up the width of a vertical
        // scrollbar, so the scrollbar sits beside the canvas and not over it.
        var needsScroll = stageHeight > availableHeight;
        var scrollWidth = System.Windows.Forms.SystemInformation.VerticalScrollBarWidth;

        if (needsScroll)
        {
            maxStageWidth = System.Math.Max(1, maxStageWidth - scrollWidth);
        }

        canvas.Left = borderWidth;
        canvas.Top = borderWidth;
        canvas.Width = maxStageWidth;
        canvas.Height = maxStageHeight;
        // The canvas size is written back into contentWidth2 and contentHeight, so the next call
        // to this method starts from these reduced values and not from the original content size.
        contentWidth2 = canvas.Width;
        contentHeight = canvas.Height;

        // The back buffer must be redrawn before the scrollbar is updated, because UpdateScrollBar
        // reads the back-buffer height to decide whether to scroll.
        RenderCanvas();
        UpdateScrollBar();

        // The maximum size adds the frame and title size (window size minus client size) to the
        // 1000 by 550 client cap, so the user cannot resize past the content limit.
        MaximumSize = new System.Drawing.Size(
            1000 + (Width - ClientSize.Width),
            550 + (Height - ClientSize.Height));

        // Hint regions are built last because they read block bounds as they stand after layout.
        BuildTooltips();

        if (debugEnabled)
        {
            debugLog.AppendLine();
            debugLog.AppendFormat(ObfuscatedStringCache.GetString(667336859), desiredClientWidth, desiredClientHeight);
            debugLog.AppendFormat("[SIZE] client={0}x{1} max={2}x{3}", ClientSize.Width, ClientSize.Height, 1000, 550);
            debugLog.AppendFormat("[VIEW] viewport={0} clientHeight={1} clientInset={2} clientVInset={3} footer={4}", availableHeight, ClientSize.Height, horizontalInset, verticalInset, footerHeight);
            debugLog.AppendFormat("[ST ST] contentWidth={0} contentHeight={1} stageWidth={2} stageHeight={3}", innerWidth, innerHeight, canvas.Width, canvas.Height);
            debugLog.AppendFormat("[ST ST] bitmap={0}x{1} stage={2}x{3}", backBuffer != null ? backBuffer.Width : 0, backBuffer != null ? backBuffer.Height : 0, canvas.Width, canvas.Height);
        }
    }

    private void RenderCanvas()
    {
        // The buffer is sized from hoverIndex and layoutHeight, each floored at 1, not from the
        // canvas size; it can be taller than the canvas, and that extra height is what scrolling
        // moves through.
        var bufferWidth = System.Math.Max(1, hoverIndex);
        var bufferHeight = System.Math.Max(1, layoutHeight);

        // The existing buffer is reused when its size matches, and is disposed before replacement
        // so that only one buffer is held at a time.
        if (backBuffer == null || backBuffer.Width != bufferWidth || backBuffer.Height != bufferHeight)
        {
            if (backBuffer != null)
            {
                backBuffer.Dispose();
                backBuffer = null;
            }
            backBuffer = new System.Drawing.Bitmap(bufferWidth, bufferHeight, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            // The buffer is fixed at 96 DPI, unlike the DPI-tagged bitmap in RenderItems.
            backBuffer.SetResolution(96.0f, 96.0f);
        }

        using (var graphics = System.Drawing.Graphics.FromImage(backBuffer))
        {
            graphics.Clear(backgroundColor);
            graphics.PageUnit = System.Drawing.GraphicsUnit.Pixel;
            graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
            graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.Default;
            graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
            graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
            for (var i = 0; i < blocks.Count; i++)
            {
                var element = blocks[i];
                // Each block draws inside its own try, so one failing block is skipped and the
                // rest still draw; the failure is recorded only when debugging is on.
                try
                {
                    element.Draw(graphics, columnWidth);
                }
                catch (System.Exception ex)
                {
                    if (debugEnabled)
                    {
                        debugLog.AppendFormat("[ST ST RENDER ERROR] index={0} key={1} type={2} message={3}", i, element.Key ?? string.Empty, element.GetType().Name, ex.Message);
                    }
                }
            }
        }

        if (debugEnabled)
        {
            var stageWidth = canvas != null ? canvas.Width : 0;
            var stageHeight = canvas != null ? canvas.Height : 0;
            debugLog.AppendFormat("[RENDER] bitmap={0}x{1} stage={2}x{3} contentWidth={4} contentHeight={5} scrollY={6} lastScrollY={7} resX={8} resY={9}",
                backBuffer.Width, backBuffer.Height, stageWidth, stageHeight, hoverIndex, layoutHeight, contentWidth, scrollOffset,
                backBuffer.HorizontalResolution, backBuffer.VerticalResolution);
        }

        // Hover state is cleared after a redraw because the buffer it referred to has been
        // repainted.
        ClearHover();
        canvas.Invalidate();
    }

    private void OnCanvasMouseWheel(object sender, System.Windows.Forms.MouseEventArgs e)
    {
        // One wheel notch scrolls a sixth of the canvas height, and never less than 16 px; a 534
        // px canvas scrolls 89 px per notch.
        var step = System.Math.Max(16, canvas.Height / 6);
        // A positive Delta (wheel turned away from the user) moves the view up, towards offset 0.
        var delta = e.Delta > 0 ? -step : step;
        SetScrollOffset(scrollOffset + delta, true);
    }

    private void OnCanvasMouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
    {
        if (!dragging) return;

        // dy is measured from the previous move event, not from the press, because dragStartY is
        // moved forward after each step.
        var dy = e.Y - dragStartY;
        if (dy == 0) return;

        // Total pointer travel is summed as absolute values; once it passes 3 px the gesture is
        // marked as moved, even if the pointer came back to its start.
        dragDelta += System.Math.Abs(dy);
        if (dragDelta > 3) dragMoved = true;
        // The offset is reduced by dy so that the content follows the pointer: dragging down
        // reveals content above.
        SetScrollOffset(scrollOffset - dy, true);
        dragStartY = e.Y;
    }

    private void OnCanvasMouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
    {
        if (!dragging) return;

        dragging = false;
        // Mouse capture is released so that the canvas stops receiving moves from outside its
        // bounds after the drag.
        canvas.Capture = false;
    }

    private void SetScrollOffset(int next, bool syncScrollBar)
    {
        var viewport = System.Math.Max(1, canvas.Height);
        var bitmapHeight = backBuffer != null ? backBuffer.Height : viewport;
        // The largest offset is the buffer height minus the viewport height, never below 0; a 1200
        // px buffer in a 400 px viewport gives 800. The value is stored in contentWidth.
        var maxScroll = System.Math.Max(0, bitmapHeight - 1 - viewport + 1);
        if (maxScroll != contentWidth) contentWidth = maxScroll;
        if (next < 0) next = 0;
        if (next > maxScroll) next = maxScroll;
        // Hover is cleared and a repaint requested only when the offset actually changes, so
        // repeated clamping at an end does no work.
        if (next != scrollOffset)
        {
            scrollOffset = next;
            ClearHover();
            canvas.Invalidate();
        }

        if (syncScrollBar && scrollBar.Visible)
        {
            // A WinForms scrollbar can reach at most Maximum - LargeChange + 1, so Maximum is set
            // to the buffer height minus 1 and LargeChange to the viewport. With 1200 and 400 this
            // gives 1199 - 400 + 1 = 800, the same limit as maxScroll.
            if (scrollBar.LargeChange != viewport) scrollBar.LargeChange = viewport;
            var desiredMax = System.Math.Max(0, bitmapHeight - 1);
            if (scrollBar.Maximum != desiredMax) scrollBar.Maximum = desiredMax;
            var desiredMaximum = System.Math.Max(0, scrollBar.Maximum - scrollBar.LargeChange + 1);
            var desiredValue = System.Math.Min(System.Math.Max(0, scrollOffset), desiredMaximum);
            // Setting Value outside Minimum to Maximum throws in WinForms; any exception is
            // ignored, leaving the old value.
            try { if (scrollBar.Value != desiredValue) scrollBar.Value = desiredValue; }
            catch { }
        }

        if (debugEnabled)
        {
            debugLog.AppendFormat("[SCROLL] viewport={0} bitmapH={1} maxScroll={2} newU={3}", viewport, bitmapHeight, maxScroll, next);
        }
    }

    private void UpdateScrollBar()
    {
        var viewport = System.Math.Max(1, canvas.Height);
        var bitmapHeight = backBuffer != null ? backBuffer.Height : viewport;
        // The scrollbar is shown only when the buffer is taller than the canvas; otherwise it is
        // reset to a single position at 0 and the stored maximum offset becomes 0.
        var needsScroll = bitmapHeight > viewport;
        scrollBar.Visible = needsScroll;
        scrollBar.Enabled = needsScroll;

        if (!needsScroll)
        {
            contentWidth = 0;
            scrollBar.Minimum = 0;
            scrollBar.Maximum = 0;
            scrollBar.LargeChange = viewport;
            // A small step is a tenth of the viewport with an 8 px floor; large steps move a full
            // viewport.
            scrollBar.SmallChange = System.Math.Max(8, viewport / 10);
            try { scrollBar.Value = 0; } catch { }
            return;
        }

        scrollBar.Height = canvas.Height;
        scrollBar.Minimum = 0;
        scrollBar.LargeChange = viewport;
        scrollBar.SmallChange = System.Math.Max(8, viewport / 10);
        scrollBar.Maximum = System.Math.Max(0, bitmapHeight - 1);

        // The reachable maximum is computed the same way as in SetScrollOffset, so both paths
        // agree on where scrolling ends.
        var desiredMaximum = System.Math.Max(0, scrollBar.Maximum - scrollBar.LargeChange + 1);
        contentWidth = desiredMaximum;

        // The current offset is kept but clamped, so after a relayout that shrinks the content the
        // view does not point past the end.
        var clampedValue = System.Math.Min(System.Math.Max(0, scrollOffset), desiredMaximum);
        try { scrollBar.Value = clampedValue; } catch { }

        if (debugEnabled)
        {
            debugLog.AppendFormat("[SCROLLBAR] min={0} max={1} large={2} small={3} calcMax={4} visible={5} enabled={6}",
                scrollBar.Minimum, scrollBar.Maximum, scrollBar.LargeChange, scrollBar.SmallChange, desiredMaximum,
                scrollBar.Visible, scrollBar.Enabled);
        }
    }

    public bool IsNamedItemHidden(string key)
    {
        Block element;
        if (blocksByName != null && blocksByName.TryGetValue(key, out element))
        {
            var badge = element as CheckElement;
            // Only check elements count: the answer is their isChecked flag, and any other block
            // kind, or an unknown key, gives false.
            if (badge != null) return badge.isChecked;
        }
        return false;
    }

    private static int ParseIntOrDefault(string value, int fallback)
    {
        int parsed;
        // Integers are parsed with invariant culture, so group separators and culture-specific
        // signs are rejected and the fallback is returned.
        return System.Int32.TryParse(value, System.Globalization.NumberStyles.Integer,
            System.Globalization.CultureInfo.InvariantCulture, out parsed)
            ? parsed
            : fallback;
    }

    private static BlockAlignment ParseLineStyle(string value)
    {
        if (System.String.IsNullOrEmpty(value)) return BlockAlignment.Default;

        // Names are matched after trimming and lowercasing; an empty or unrecognised value gives
        // Default.
        var normalized = value.Trim().ToLowerInvariant();
        if (normalized == "contentbounds") return BlockAlignment.ContentBounds;
        if (normalized == "screen") return BlockAlignment.Screen;
        if (normalized == "pagebody") return BlockAlignment.PageBody;
        if (normalized == "parent") return BlockAlignment.Parent;
        if (normalized == "form") return BlockAlignment.Form;
        if (normalized == "page") return BlockAlignment.Page;
        if (normalized == "layoutbounds") return BlockAlignment.LayoutBounds;
        if (normalized == ObfuscatedStringCache.GetString(667337582)) return BlockAlignment.Viewport;
        return BlockAlignment.Default;
    }

    private static string UnescapeText(string value)
    {
        if (System.String.IsNullOrEmpty(value)) return System.String.Empty;
        // Only the two-character sequence backslash-n is converted to a line break; other escapes
        // stay as written. Null becomes an empty string.
        return value.Replace("\\n", "\n");
    }

    private static System.Drawing.Color GetContrastColor(System.Drawing.Color value)
    {
        // Luma uses the Rec. 709 weights on 0 to 255 channels. Black scores 0 and gets the lighter
        // blue (88,166,255), while white scores 255 and gets the darker (0,102,204), so link
        // colour stays readable on either background.
        var luminance = 0.2126 * value.R + 0.7152 * value.G + 0.0722 * value.B;
        return luminance < 140.0
            ? System.Drawing.Color.FromArgb(88, 166, 255)
            : System.Drawing.Color.FromArgb(0, 102, 204);
    }

    private void AppendControlTree(System.Text.StringBuilder builder, System.Windows.Forms.Control control, int indent)
    {
        if (builder == null || control == null) return;

        // Each nesting level indents by two spaces, and children are written in their Controls
        // order, depth first.
        var prefix = new string(' ', indent * 2);
        builder.AppendFormat("{0}{1} name={2} bounds={3} visible={4} children={5}{6}",
            prefix,
            control.GetType().Name,
            System.String.IsNullOrEmpty(control.Name) ? "(unnamed)" : control.Name,
            control.Bounds,
            control.Visible,
            control.Controls.Count,
            System.Environment.NewLine);
        for (var i = 0; i < control.Controls.Count; i++)
        {
            var child = control.Controls[i];
            AppendControlTree(builder, child, indent + 1);
        }
    }

    private int ParseIntOrVariable(string value, int fallback)
    {
        if (System.String.IsNullOrEmpty(value)) return fallback;

        double resolved;
        // An expression evaluated against metrics is tried first and rounded to the nearest
        // integer; only if that fails is the text read as a plain invariant integer, and then the
        // fallback is used.
        if (ExpressionEvaluator.TryEvaluate(value, metrics, out resolved))
        {
            return (int)System.Math.Round(resolved);
        }

        int direct;
        return System.Int32.TryParse(value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out direct)
            ? direct
            : fallback;
    }

    private static bool ParseBool(string value, bool fallback)
    {
        // The fallback applies only to null or empty input; after trimming and lowercasing, only
        // 1, true, yes and on give true.
        if (System.String.IsNullOrEmpty(value)) return fallback;

        value = value.Trim().ToLowerInvariant();
        return value == "1" || value == "true" || value == "yes" || value == "on";
    }

    private static System.Collections.Generic.List<string> SplitLines(string value)
    {
        // A literal backslash-n and every carriage return both become line feeds before splitting,
        // so Windows line endings give an empty entry between lines: "a\r\nb" yields "a", "", "b".
        return (value ?? System.String.Empty)
            .Replace("\\n", "\n")
            .Replace('\r', '\n')
            .Split(new[] { '\n' })
            .ToList();
    }

    private static bool IsCodeLine(string command)
    {
        if (System.String.IsNullOrWhiteSpace(command)) return false;
        var trimmed = command.Trim();
        // Lines starting with # or // count as code, as does any line whose first word is a known
        // keyword.
        if (trimmed.StartsWith("#") || trimmed.StartsWith("//")) return true;

        var space = trimmed.IndexOfAny(new[] { ' ', '\t' });
        var head = space < 0 ? trimmed : trimmed.Substring(0, space);
        if (keywords.Contains(head)) return true;

        // An all-caps first word of two or more letters also counts as code, but only when the
        // rest of the line contains =, a quote or a colon. For example "SET x=1" is code, while
        // "OK then" is not.
        if (head.Length >= 2 && head.All(ch => ch >= 'A' && ch <= 'Z'))
        {
            var rest = space < 0 ? System.String.Empty : trimmed.Substring(space);
            if (rest.IndexOf('=') >= 0 || rest.IndexOf('"') >= 0 || rest.IndexOf(':') >= 0)
                return true;
        }
        return false;
    }

    private void AddColorMapping(System.Collections.Generic.List<string> tokens, string opcode)
    {
        // tokens[0] is not read here; tokens[1] is the source colour and tokens[2] the
        // replacement, and both must parse or nothing is stored.
        if (tokens == null || tokens.Count < 3)
        {
            if (debugEnabled) debugLog.AppendFormat("[LAYOUT] {0} expects 2 color tokens; ignored", opcode);
            return;
        }

        System.Drawing.Color from;
        System.Drawing.Color to;
        if (!TryParseColor(tokens[1], out from) || !TryParseColor(tokens[2], out to))
        {
            if (debugEnabled) debugLog.AppendFormat("[LAYOUT] {0} unparseable color; ignored", opcode);
            return;
        }

        // Mappings are keyed by the packed ARGB value, so a named colour and its hex form with the
        // same value share one entry, and a later mapping replaces an earlier one.
        colorPalette[from.ToArgb()] = to;
    }

    private System.Drawing.Color GetColor(string token)
    {
        var literal = ParseColorOrBlack(token);
        // Remapping happens only in the InvertedText mode; in every other mode the parsed colour
        // is returned unchanged.
        if (options != DialogOptions.InvertedText) return literal;

        System.Drawing.Color remapped;
        if (colorPalette.TryGetValue(literal.ToArgb(), out remapped)) return remapped;

        // Without a palette entry the RGB channels are inverted and alpha is kept; for example
        // #102030 becomes (239,223,207), and an unparseable token, read as black, becomes white.
        return System.Drawing.Color.FromArgb(literal.A, 255 - literal.R, 255 - literal.G, 255 - literal.B);
    }

    private static System.Drawing.Color ParseColorOrBlack(string value)
    {
        System.Drawing.Color color;
        return TryParseColor(value, out color) ? color : System.Drawing.Color.Black;
    }

    private static bool TryParseColor(string value, out System.Drawing.Color color)
    {
        color = System.Drawing.Color.Black;
        if (System.String.IsNullOrWhiteSpace(value)) return false;
        value = value.Trim().Trim('"');

        // The hex form accepted here is exactly # plus six digits; the single & evaluates all
        // three parses so that r, g and b are each assigned.
        if (value.StartsWith("#") && value.Length == 7)
        {
            int r, g, b;
            var ok = System.Int32.TryParse(value.Substring(1, 2), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out r)
                  & System.Int32.TryParse(value.Substring(3, 2), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out g)
                  & System.Int32.TryParse(value.Substring(5, 2), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out b);
            if (!ok) return false;
            color = System.Drawing.Color.FromArgb(r, g, b);
            return true;
        }

        System.Drawing.KnownColor known;
        // Known colour names are matched case-insensitively through the KnownColor enum before
        // falling back to Color.FromName.
        if (System.Enum.TryParse(value, true, out known))
        {
            color = System.Drawing.Color.FromKnownColor(known);
            return true;
        }

        var parsed = System.Drawing.Color.FromName(value);
        // FromName gives an all-zero colour for names it does not know, so that result is treated
        // as failure unless Transparent was asked for by name.
        if (parsed.A == 0 && parsed.R == 0 && parsed.G == 0 && parsed.B == 0 && !value.Equals("Transparent", System.StringComparison.OrdinalIgnoreCase))
            return false;

        color = parsed;
        return true;
    }

    private static System.Windows.Forms.Padding ParsePadding(string value)
    {
        var parts = (value ?? System.String.Empty).Split(',');
        // Every side defaults to 16, and up to four comma-separated values replace them in order
        // left, top, right, bottom. Negatives become 0 and blanks keep the default, so "4,,8"
        // gives 4,16,8,16.
        var values = new[] { 16, 16, 16, 16 };
        for (var i = 0; i < System.Math.Min(4, parts.Length); i++)
        {
            int parsed;
            if (System.Int32.TryParse(parts[i].Trim(), System.Globalization.NumberStyles.Integer,
                    System.Globalization.CultureInfo.InvariantCulture, out parsed))
                values[i] = System.Math.Max(0, parsed);
        }
        return new System.Windows.Forms.Padding(values[0], values[1], values[2], values[3]);
    }

    private static System.Drawing.Size ParseDimensions(string value)
    {
        if (System.String.IsNullOrEmpty(value)) return System.Drawing.Size.Empty;

        // Width and height are split on x, case-insensitively, so "640X480" gives 640 by 480. A
        // value without x, or a part that does not parse, leaves that side at 0.
        var bits = value.ToLowerInvariant().Split('x');
        var width = 0;
        var height = 0;
        if (bits.Length >= 2)
        {
            System.Int32.TryParse(bits[0], System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out width);
            System.Int32.TryParse(bits[1], System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out height);
        }
        return new System.Drawing.Size(width, height);
    }

    private static int[] ParseColumnWidths(string value, int count)
    {
        // Without a value, every column gets a weight of 100.
        if (System.String.IsNullOrEmpty(value)) return Enumerable.Repeat(100, count).ToArray();

        var parts = value.Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
        var weights = new System.Collections.Generic.List<int>();
        foreach (var part in parts)
        {
            int parsed;
            if (System.Int32.TryParse(part.Trim(), System.Globalization.NumberStyles.Integer,
                    System.Globalization.CultureInfo.InvariantCulture, out parsed))
                weights.Add(System.Math.Max(20, parsed));
        }
        while (weights.Count < count) weights.Add(100);
        return weights.ToArray();
    }

    private static System.Drawing.Image LoadImage(string source)
    {
        if (System.String.IsNullOrWhiteSpace(source)) return null;
        source = source.Trim().Trim('"');

        try
        {
            // sys: names pick one of the built-in resource bitmaps, matched case-insensitively;
            // any other sys: name gives the standard application icon.
            if (source.StartsWith("sys:", System.StringComparison.OrdinalIgnoreCase))
            {
                var key = source.Substring(4);
                return key.Equals("AppIcon", System.StringComparison.OrdinalIgnoreCase)
                    ? LocalizedResources.GetBitmapResource23()
                    : key.Equals("AppIconBasePdt", System.StringComparison.OrdinalIgnoreCase)
                    ? LocalizedResources.GetBitmapResource51()
                    : key.Equals("AppIconCapture", System.StringComparison.OrdinalIgnoreCase)
                    ? LocalizedResources.GetBitmapResource35()
                    : key.Equals("AppIconPortal", System.StringComparison.OrdinalIgnoreCase)
                    ? LocalizedResources.GetBitmapResource32()
                    : System.Drawing.SystemIcons.Application.ToBitmap();
            }

            if (source.StartsWith("code:", System.StringComparison.OrdinalIgnoreCase))
                return FindStaticImage(source.Substring(5).Trim());

            if (source.StartsWith("asm:", System.StringComparison.OrdinalIgnoreCase))
                return FindStaticImage(source.Substring(4));

            // A file: prefix is removed, and a relative path that does not exist as given is tried
            // again beside the application executable.
            var path = source.StartsWith("file:", System.StringComparison.OrdinalIgnoreCase) ? source.Substring(5).Trim('"') : source;
            if (System.IO.File.Exists(path)) return System.Drawing.Image.FromFile(path);
            if (!System.IO.Path.IsPathRooted(path))
            {
                var sibling = System.IO.Path.Combine(System.Windows.Forms.Application.StartupPath, path);
                if (System.IO.File.Exists(sibling)) return System.Drawing.Image.FromFile(sibling);
            }
        }
        catch
        {
        }

        return null;
    }

    private static System.Drawing.Image FindStaticImage(string name)
    {
        try
        {
            foreach (var assembly in System.AppDomain.CurrentDomain.GetAssemblies())
            {
                System.Type[] types;
                // Assemblies whose types cannot be listed are skipped so that one failing assembly
                // does not stop the search.
                try { types = assembly.GetTypes(); }
                catch { continue; }

                foreach (var type in types)
                {
                    if (!type.Name.Equals("LocalizedResources", System.StringComparison.OrdinalIgnoreCase)) continue;
                    // Any type named LocalizedResources, in any loaded assembly and ignoring case,
                    // is searched for a static property of the given name that returns an Image.
                    // The first non-null result wins.
                    var property = type.GetProperty(name, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
                    if (property == null || !typeof(System.Drawing.Image).IsAssignableFrom(property.PropertyType)) continue;
                    var value = property.GetValue(null, null) as System.Drawing.Image;
                    if (value != null) return value;
                }
            }
        }
        catch
        {
        }
        return null;
    }

    private GraphicsScope CreateMeasureContext()
    {
        // A 1 by 1 bitmap at 96 DPI gives a Graphics for text measurement that matches the back
        // buffer's resolution; the returned scope holds both the bitmap and the Graphics.
        var bitmap = new System.Drawing.Bitmap(1, 1);
        bitmap.SetResolution(96.0f, 96.0f);
        var graphics = System.Drawing.Graphics.FromImage(bitmap);
        return new GraphicsScope { Canvas = graphics, Buffer = bitmap };
    }

    private static bool OpenLink(string value)
    {
        if (System.String.IsNullOrWhiteSpace(value)) return false;

        System.Uri uri;
        // Only absolute URIs with the http, https or mailto scheme are opened; anything else, or a
        // failure to start the handler, returns false.
        if (!System.Uri.TryCreate(value, System.UriKind.Absolute, out uri)) return false;

        var scheme = uri.Scheme != null ? uri.Scheme.ToLowerInvariant() : null;
        if (scheme != "https" && scheme != "http" && scheme != "mailto") return false;

        try
        {
            // Shell execution hands the URI to whatever program the system has registered for that
            // scheme.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(uri.AbsoluteUri) { UseShellExecute = true });
            return true;
        }
        catch
        {
            return false;
        }
    }

    private static TextAlignment ParseTextAlign(string value)
    {
        if (System.String.IsNullOrEmpty(value)) return TextAlignment.Left;

        value = value.Trim().ToLowerInvariant();
        if (value == "right") return TextAlignment.Right;
        // Both center and middle mean centred; unknown or empty values fall back to left
        // alignment.
        if (value == "center" || value == "middle") return TextAlignment.Center;
        return TextAlignment.Left;
    }

    private void ScheduleRefresh()
    {
        // The isPainting flag collapses repeated calls into one queued callback until
        // ClearRepaintFlag runs on the UI thread.
        if (isPainting) return;

        isPainting = true;
        BeginInvoke(new System.Action(ClearRepaintFlag));
    }
}
