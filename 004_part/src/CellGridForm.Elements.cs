/*
 * A borderless form paints its content into an off-screen bitmap and shows it through a canvas
 * control that copies a window of that bitmap at the current scroll offset. Each element type
 * follows a two-step contract: Measure sets PreferredSize (and caches sizes that Paint reuses),
 * and then Paint draws into the Bounds it was given, so Measure must run before Paint.
 * ArgumentTable turns a list of tokens into a title, positional values and case-insensitive named
 * values, and ParseFont turns a comma-separated spec into a Font. The form and its CanvasPanel
 * share backBuffer, scrollOffset, bitmapHeight and backColor, and scrolling only changes which
 * slice of backBuffer is copied.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

internal sealed partial class CellGridForm : Form
{
    /// <summary>
    /// Pairs a Graphics with the Bitmap it draws on so one using block releases both; the Graphics
    /// is disposed before the bitmap it targets, and a null field is skipped.
    /// </summary>
    private struct DrawingContext : IDisposable
    {
        public Graphics graphics;
        public Bitmap bitmap;

        public void Dispose()
        {
            if (graphics != null)
            {
                graphics.Dispose();
            }
            if (bitmap != null)
            {
                bitmap.Dispose();
            }
        }
    }

    /// <summary>
    /// Plain data for a clickable rectangle: its bounds, two text lines, a tag string and the
    /// selected and enabled flags.
    /// </summary>
    private sealed class ClickRegion
    {
        public Rectangle bounds;
        public string title;
        public string subtitle;
        public string tag;
        public bool isSelected;
        public bool isEnabled;
    }

    /// <summary>
    /// A checkbox or toggle switch with an optional caption, placed before or after the box by
    /// boxFirst; gap is the spacing in pixels, used only when there is caption text.
    /// </summary>
    private sealed class CheckElement : Element
    {
        public string Caption2;
        public bool isOn;
        public bool isSwitch;
        public Color textColor;
        public bool boxFirst = true;
        public int gap = 8;
        private int boxSize;
        private Size textSize;

        /// <summary>
        /// Runs inside checked arithmetic, so an integer overflow throws instead of wrapping.
        /// </summary>
        public override void Measure(Graphics graphics, int availableWidth, Dictionary<string, double> variables, Dictionary<string, TextStyle> styles)
        {
            checked
            {
                base.Measure(graphics, availableWidth, variables, styles);
                // Scales an 18-pixel box by DPI with a floor of 12: at 96 DPI it is 18, at 144 DPI
                // round(18 × 1.5) = 27. Paint reuses this cached value, so Measure must run first.
                boxSize = global::System.Math.Max(12, (int)global::System.Math.Round(18.0 * ((double)graphics.DpiX / 96.0)));
                if (!string.IsNullOrEmpty(Caption2))
                {
                    SizeF sizeF = graphics.MeasureString(Caption2, Style.Font);
                    textSize = new Size((int)global::System.Math.Ceiling((double)sizeF.Width), (int)global::System.Math.Ceiling((double)sizeF.Height));
                }
                else
                {
                    textSize = Size.Empty;
                }
                int width = textSize.Width;
                // A negative gap is treated as 0, and an empty caption gets no spacing, so a bare
                // box is exactly its own width.
                int spacing = width > 0 ? global::System.Math.Max(0, gap) : 0;
                int boxHeight;
                int boxWidth;
                if (isSwitch)
                {
                    boxHeight = boxSize;
                    // A switch track is twice as wide as it is tall, so an 18-pixel box gives a 36
                    // × 18 track.
                    boxWidth = (int)global::System.Math.Round((double)boxHeight * 2.0);
                }
                else
                {
                    boxHeight = boxSize;
                    boxWidth = boxSize;
                }
                // Example: a 36-pixel switch, gap 8 and a 60-pixel caption give a preferred width
                // of 104; the height is the taller of the box and the text.
                int width2 = boxWidth + spacing + textSize.Width;
                int height = global::System.Math.Max(boxHeight, textSize.Height);
                PreferredSize = new Size(width2, height);
            }
        }

        public override void Paint(Graphics graphics, int availableWidth)
        {
            Rectangle area = Bounds;
            int boxHeight = boxSize;
            // Recomputes the box width from the cached boxSize rather than from Bounds, so the box
            // keeps its measured size even when Bounds is larger.
            int boxWidth = isSwitch ? (int)global::System.Math.Round((double)boxHeight * 2.0) : boxHeight;
            int spacing = textSize.Width > 0 ? global::System.Math.Max(0, gap) : 0;
            int textOffset = (area.Height - textSize.Height) / 2;
            int textTop = area.Top + textOffset;
            // The text rectangle sits one pixel higher, but the final DrawText call only takes
            // textRect's left edge and width and centres vertically within Bounds itself.
            int textNudge = -1;
            Rectangle boxRect;
            Rectangle textRect;
            if (boxFirst)
            {
                boxRect = new Rectangle(area.Left, area.Top + (area.Height - boxHeight) / 2, boxWidth, boxHeight);
                // With the box first, the text gets whatever width is left after the box and the
                // spacing, clamped at 0; a zero width suppresses the caption.
                textRect = new Rectangle(boxRect.Right + spacing, textTop + textNudge, global::System.Math.Max(0, area.Width - boxWidth - spacing), textSize.Height);
            }
            else
            {
                textRect = new Rectangle(area.Left, textTop + textNudge, textSize.Width, textSize.Height);
                boxRect = new Rectangle(textRect.Right + spacing, area.Top + (area.Height - boxHeight) / 2, boxWidth, boxHeight);
            }
            Color onColor = ColorTranslator.FromHtml("#46A758");
            Color offColor = ColorTranslator.FromHtml("#CCCCCC");
            Color borderColor = Color.FromArgb(173, 181, 189);
            Color white = Color.White;
            // The current smoothing mode is saved so that anti-aliasing applies only to the box
            // shapes and is restored before the caption is drawn.
            SmoothingMode smoothingMode = graphics.SmoothingMode;
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            if (isSwitch)
            {
                Rectangle track = boxRect;
                // Shrinking the track by one pixel on each side keeps the 1.4-pixel outline inside
                // the element's bounds. A radius of half the track height makes the ends fully
                // round.
                track.Inflate(-1, -1);
                float radius = track.Height / 2f;
                using (GraphicsPath graphicsPath = new GraphicsPath())
                {
                    AddRoundedRect(graphicsPath, track, radius);
                    using (SolidBrush solidBrush = new SolidBrush(isOn ? onColor : offColor))
                    {
                        graphics.FillPath(solidBrush, graphicsPath);
                    }
                    using (Pen pen = new Pen(borderColor, 1.4f))
                    {
                        graphics.DrawPath(pen, graphicsPath);
                    }
                }
                // The knob inset is 10% of the track height, with a minimum of 2. For an 18 × 36
                // box the track is 16 × 34, so the inset is 2 and the knob is 12 across, sitting
                // against the right end when on and the left end when off.
                int knobInset = global::System.Math.Max(2, (int)global::System.Math.Round((double)track.Height * 0.1));
                int knobSize = track.Height - knobInset * 2;
                int x = isOn ? track.Right - knobInset - knobSize : (track.Left + knobInset);
                int y = track.Top + knobInset;
                Rectangle knob = new Rectangle(x, y, knobSize, knobSize);
                using (SolidBrush knobBrush = new SolidBrush(white))
                {
                    graphics.FillEllipse(knobBrush, knob);
                }
                // A faint translucent black outline keeps the white knob visible against the light
                // off-colour track.
                Pen shadowPen = new Pen(Color.FromArgb(60, 0, 0, 0), 1f);
                try
                {
                    graphics.DrawEllipse(shadowPen, knob);
                }
                finally
                {
                    shadowPen.Dispose();
                }
            }
            else
            {
                int checkSize = boxSize;
                // The check square is centred vertically in boxRect; here both have the same
                // height, so the offset is 0.
                Rectangle checkRect = new Rectangle(boxRect.Left, boxRect.Top + (boxRect.Height - checkSize) / 2, checkSize, checkSize);
                using (SolidBrush fillBrush = new SolidBrush(isOn ? onColor : Color.White))
                {
                    graphics.FillRectangle(fillBrush, checkRect);
                }
                using (Pen framePen = new Pen(Color.FromArgb(102, 102, 102), 1.6f))
                {
                    graphics.DrawRectangle(framePen, checkRect);
                }
                if (isOn)
                {
                    // The tick's three points are fractions of the box size. For an 18-pixel box
                    // they are (4,10), (8,14) and (15,5) from the box corner, and the pen is
                    // max(2, 18 × 0.12) = 2.16 wide.
                    int x1 = checkRect.Left + (int)global::System.Math.Round((double)checkSize * 0.22);
                    int y1 = checkRect.Top + (int)global::System.Math.Round((double)checkSize * 0.55);
                    int x2 = checkRect.Left + (int)global::System.Math.Round((double)checkSize * 0.42);
                    int y2 = checkRect.Top + (int)global::System.Math.Round((double)checkSize * 0.75);
                    int x3 = checkRect.Left + (int)global::System.Math.Round((double)checkSize * 0.82);
                    int y3 = checkRect.Top + (int)global::System.Math.Round((double)checkSize * 0.28);
                    Pen checkPen = new Pen(Color.White, global::System.Math.Max(2f, (float)checkSize * 0.12f));
                    try
                    {
                        // Round caps and round joins on DrawLines soften the tick's ends at small
                        // sizes.
                        checkPen.StartCap = checkPen.EndCap = LineCap.Round;
                        graphics.DrawLines(checkPen, new Point[3]
                        {
                        new Point(x1, y1),
                        new Point(x2, y2),
                        new Point(x3, y3)
                        });
                    }
                    finally
                    {
                        checkPen.Dispose();
                    }
                }
            }
            graphics.SmoothingMode = smoothingMode;
            if (!string.IsNullOrEmpty(Caption2) && textRect.Width > 0)
            {
                // The text is laid out against the full element height with VerticalCenter, so it
                // lines up with the box's centre whatever textRect's own top and height are.
                Rectangle textBounds = new Rectangle(textRect.Left, Bounds.Top, textRect.Width, Bounds.Height);
                // In this overload Style.Color is the foreground and textColor is the background
                // fill. EndEllipsis truncates a caption that is wider than the remaining space.
                TextRenderer.DrawText(graphics, Caption2, Style.Font, textBounds, Style.Color, textColor, TextFormatFlags.NoPadding | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
            }
        }
    }

    /// <summary>
    /// Tokens are sorted into three groups: a fully quoted token becomes the title (the last one
    /// wins), a token without '=' or starting with '=' is positional, and key=value tokens go into
    /// a case-insensitive map where later keys overwrite earlier ones.
    /// </summary>
    private sealed class ArgumentTable
    {
        private readonly List<string> positionalArgs = new List<string>();
        private readonly Dictionary<string, string> namedArgs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private string title;

        public static ArgumentTable Parse(List<string> items)
        {
            ArgumentTable table = new ArgumentTable();
            foreach (string item in items)
            {
                // The length check rejects a lone quote character, which would otherwise match
                // both StartsWith and EndsWith; that token falls through and becomes positional.
                if (item.StartsWith("\"") && item.EndsWith("\"") && item.Length >= 2)
                {
                    table.title = item.Trim().Trim('"');
                    continue;
                }
                int separator = item.IndexOf('=');
                // An index of 0 means an empty key such as "=x", so that token is kept whole as a
                // positional value.
                if (separator <= 0)
                {
                    table.positionalArgs.Add(item);
                    continue;
                }
                string key = item.Substring(0, separator).Trim();
                string value = item.Substring(separator + 1).Trim().Trim('"');
                // For bgimg and image, the value is split on commas. The first part is stored
                // under the key and later k=v parts become named values of their own. For example,
                // "image=a.png, w=40, h=20" stores image=a.png, w=40 and h=20, and parts without
                // '=' are dropped.
                if (key.Equals("bgimg", StringComparison.OrdinalIgnoreCase) || key.Equals("image", StringComparison.OrdinalIgnoreCase))
                {
                    string[] parts = value.Split(new char[1]
                    {
                    ','
                    }, StringSplitOptions.RemoveEmptyEntries);
                    // A value made only of commas yields no parts, so it falls through and is
                    // stored unsplit under the key.
                    if (parts.Length != 0)
                    {
                        table.namedArgs[key] = parts[0].Trim();
                        for (int i = 1; i < parts.Length; i++)
                        {
                            string part = parts[i].Trim();
                            int partSeparator = part.IndexOf('=');
                            if (partSeparator > 0)
                            {
                                string partKey = part.Substring(0, partSeparator).Trim();
                                string partValue = part.Substring(partSeparator + 1).Trim();
                                table.namedArgs[partKey] = partValue;
                            }
                        }
                        continue;
                    }
                }
                table.namedArgs[key] = value;
            }
            return table;
        }

        public string GetValue(string key)
        {
            // Returns null when the key is absent, because TryGetValue leaves the out value at its
            // default.
            namedArgs.TryGetValue(key, out var value);
            return value;
        }

        public int GetInt(string key, int defaultValue)
        {
            // Invariant-culture parsing with NumberStyles.Integer allows surrounding whitespace
            // and a sign. A missing, non-numeric or out-of-range value returns defaultValue.
            if (!int.TryParse(GetValue(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out var result))
            {
                return defaultValue;
            }
            return result;
        }

        public bool GetBool(string key, bool defaultValue)
        {
            string text = GetValue(key);
            if (string.IsNullOrEmpty(text))
            {
                return defaultValue;
            }
            text = text.ToLowerInvariant();
            // "1", "true", "yes" and "on" in any letter case mean true; any other non-empty text
            // means false. Only a missing or empty value gives defaultValue.
            if (!(text == "1") && !(text == "true") && !(text == "yes"))
            {
                return text == "on";
            }
            return true;
        }

        /// <summary>
        /// The quoted title wins. Otherwise all positional tokens are joined with single spaces,
        /// and null is returned when there are neither.
        /// </summary>
        public string GetDisplayName()
        {
            if (!string.IsNullOrEmpty(title))
            {
                return title;
            }
            if (positionalArgs.Count > 0)
            {
                string text = positionalArgs[positionalArgs.Count - 1];
                if (text.StartsWith("\"") && text.EndsWith("\"") && text.Length >= 2)
                {
                    return text.Trim('"');
                }
                return string.Join(" ", positionalArgs.ToArray());
            }
            return null;
        }

        public string GetPrimary()
        {
            if (positionalArgs.Count > 0)
            {
                return positionalArgs[0];
            }
            // With no positional token, the named avatarid value is used, which may be null.
            return GetValue("avatarid");
        }

        public string GetDefault()
        {
            if (positionalArgs.Count > 0)
            {
                return positionalArgs[0];
            }
            if (namedArgs.Count <= 0)
            {
                return null;
            }
            // The fallback is the value of whichever entry the dictionary enumerates first.
            return namedArgs.First().Value;
        }

        public string GetSecondArgument()
        {
            if (positionalArgs.Count > 1)
            {
                return positionalArgs[1];
            }
            return null;
        }

        /// <summary>
        /// A null or empty key is ignored, because a null key would make the dictionary throw.
        /// </summary>
        public void SetValue(string key, string value)
        {
            if (!string.IsNullOrEmpty(key))
            {
                namedArgs[key] = value;
            }
        }

        /// <summary>
        /// Two or more positionals give the first two. A single positional such as "10, 20" is
        /// split at its first comma into "10" and "20", and "a,b,c" gives "a" and "b,c". A leading
        /// comma or no comma gives false, with both outputs null.
        /// </summary>
        public bool TryGetPair(out string first, out string second)
        {
            first = null;
            second = null;
            if (positionalArgs.Count == 0)
            {
                return false;
            }
            if (positionalArgs.Count >= 2)
            {
                first = positionalArgs[0];
                second = positionalArgs[1];
                return true;
            }
            string text = positionalArgs[0];
            int separator = text.IndexOf(',');
            if (separator > 0)
            {
                first = text.Substring(0, separator).Trim();
                second = text.Substring(separator + 1).Trim();
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// A bullet list in which each entry wraps independently within the element width, with 2
    /// pixels between entries.
    /// </summary>
    private sealed class BoxElement : Element
    {
        public string[] lines = new string[0];
        public int maxWidth;
        public Color textColor;

        public override void Measure(Graphics graphics, int availableWidth, Dictionary<string, double> variables, Dictionary<string, TextStyle> styles)
        {
            checked
            {
                base.Measure(graphics, availableWidth, variables, styles);
                // maxWidth caps the width only when it is positive, and the width never exceeds
                // availableWidth.
                int width = global::System.Math.Min((maxWidth > 0) ? maxWidth : availableWidth, availableWidth);
                int totalHeight = 0;
                TextFormatFlags textFormatFlags = TextFormatFlags.TextBoxControl | TextFormatFlags.NoPrefix | TextFormatFlags.WordBreak;
                int index = 0;
                int count = (lines != null) ? lines.Length : 0;
                while (index < count)
                {
                    string text = "• " + lines[index];
                    // Each entry is measured with its bullet prefix, so wrapped lines include the
                    // bullet's width. Example: three entries, each 15 pixels tall, give 3 × (15 +
                    // 2) = 51.
                    Size size = TextRenderer.MeasureText(graphics, text, Style.Font, new Size(width, int.MaxValue), textFormatFlags);
                    totalHeight += size.Height + 2;
                    index++;
                }
                PreferredSize = new Size(width, global::System.Math.Max(0, totalHeight));
            }
        }

        public override void Paint(Graphics graphics, int availableWidth)
        {
            checked
            {
                Rectangle area = Bounds;
                int width = area.Width;
                int top = area.Top;
                TextFormatFlags textFormatFlags = TextFormatFlags.TextBoxControl | TextFormatFlags.NoPrefix | TextFormatFlags.WordBreak;
                int index = 0;
                int count = (lines != null) ? lines.Length : 0;
                while (index < count)
                {
                    string text = "• " + lines[index];
                    // The unbounded height lets an entry use as many wrapped lines as it needs.
                    // Re-measuring with the same flags and width keeps the vertical advance in
                    // step with Measure, as long as Bounds.Width equals the measured width.
                    Rectangle lineBounds = new Rectangle(area.Left, top, width, int.MaxValue);
                    TextRenderer.DrawText(graphics, text, Style.Font, lineBounds, Style.Color, textColor, textFormatFlags);
                    Size size = TextRenderer.MeasureText(graphics, text, Style.Font, new Size(width, int.MaxValue), textFormatFlags);
                    top += size.Height + 2;
                    index++;
                }
            }
        }
    }

    /// <summary>
    /// Reserves vertical space only. A negative height is clamped to 0, and the width of 1 keeps
    /// the element non-empty.
    /// </summary>
    private sealed class SpacerElement : Element
    {
        public int height;

        public override void Measure(Graphics graphics, int availableWidth, Dictionary<string, double> variables, Dictionary<string, TextStyle> styles)
        {
            base.Measure(graphics, availableWidth, variables, styles);
            PreferredSize = new Size(1, global::System.Math.Max(0, height));
        }
        public override void Paint(Graphics graphics, int availableWidth)
        {
        }
    }

    /// <summary>
    /// A block of text wrapped by TextWrapper.msm, with alignment taken from Anchor. The wrapped
    /// result is cached and reused while the text, the UI culture name and the width stay the same.
    /// </summary>
    private sealed class ColumnElement : Element
    {
        public string Text;
        public int maxWidth;
        public Color textColor;
        private string wrappedText;
        private string cachedSource;
        private string cachedCulture;
        private int cachedWidth = -1;

        public override void Measure(Graphics graphics, int availableWidth, Dictionary<string, double> variables, Dictionary<string, TextStyle> styles)
        {
            base.Measure(graphics, availableWidth, variables, styles);
            int width = global::System.Math.Min((maxWidth > 0) ? maxWidth : availableWidth, availableWidth);
            TextFormatFlags textFormatFlags = TextFormatFlags.TextBoxControl | TextFormatFlags.NoPrefix | TextFormatFlags.WordBreak;
            // The pre-wrapped text is measured again with WordBreak, so a line still too long for
            // the width wraps further instead of overflowing.
            string text = WrapText(graphics, width);
            Size size = TextRenderer.MeasureText(graphics, text, Style.Font, new Size(width, int.MaxValue), textFormatFlags);
            PreferredSize = new Size(width, size.Height);
        }

        public override void Paint(Graphics graphics, int availableWidth)
        {
            Rectangle area = Bounds;
            TextFormatFlags textFormatFlags = TextFormatFlags.TextBoxControl | TextFormatFlags.NoPrefix | TextFormatFlags.WordBreak;
            if (Anchor == HorizontalAlign.Center)
            {
                textFormatFlags |= TextFormatFlags.HorizontalCenter;
            }
            else if (Anchor == HorizontalAlign.Right)
            {
                textFormatFlags |= TextFormatFlags.Right;
            }
            // Paint wraps to the laid-out width. When this equals the measured width, the cached
            // result is returned without re-wrapping.
            string text = WrapText(graphics, global::System.Math.Max(1, area.Width));
            TextRenderer.DrawText(graphics, text, Style.Font, area, Style.Color, textColor, textFormatFlags);
        }

        private string WrapText(Graphics graphics, int width)
        {
            // All three keys must match: the same width, the same source text (with null treated
            // as empty) and the same UI culture name. A change to any of them rebuilds the cache.
            if (wrappedText != null && cachedWidth == width && string.Equals(cachedSource, Text ?? string.Empty, StringComparison.Ordinal) && string.Equals(cachedCulture, (CultureInfo.CurrentUICulture != null) ? CultureInfo.CurrentUICulture.Name : string.Empty, StringComparison.Ordinal))
            {
                return wrappedText;
            }
            // The callback reports a string's single-line pixel width with no padding or prefix
            // handling, so the wrapper can measure candidate lines with the element's current
            // font.
            Func<string, int> measure = (string text) => TextRenderer.MeasureText(graphics, text ?? string.Empty, Style.Font, new Size(int.MaxValue, int.MaxValue), TextFormatFlags.NoPadding | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine).Width;
            wrappedText = TextWrapper.msm(Text ?? string.Empty, global::System.Math.Max(1, width), measure, CultureInfo.CurrentUICulture);
            cachedSource = (Text ?? string.Empty);
            cachedCulture = ((CultureInfo.CurrentUICulture != null) ? CultureInfo.CurrentUICulture.Name : string.Empty);
            cachedWidth = width;
            return wrappedText;
        }
    }

    /// <summary>
    /// A square image loaded by key through IconLoader.okt, with a grey placeholder labelled
    /// "Avatar" when nothing loads.
    /// </summary>
    private sealed class LinkElement : Element
    {
        public string imageKey;
        public Size size;

        public override void Measure(Graphics graphics, int availableWidth, Dictionary<string, double> variables, Dictionary<string, TextStyle> styles)
        {
            base.Measure(graphics, availableWidth, variables, styles);
            // The square's side comes from size.Width alone, with 120 when it is not positive.
            // size.Height is not used.
            int side = (size.Width > 0) ? size.Width : 120;
            PreferredSize = new Size(side, side);
        }
        public override void Paint(Graphics graphics, int availableWidth)
        {
            // Draws the largest square that fits Bounds, centred on the shorter dimension, with a
            // minimum side of 1.
            int side = global::System.Math.Max(1, global::System.Math.Min(Bounds.Width, Bounds.Height));
            Rectangle rectangle = new Rectangle(Bounds.Left + (Bounds.Width - side) / 2, Bounds.Top + (Bounds.Height - side) / 2, side, side);
            Bitmap bitmap = null;
            try
            {
                // Any exception from loading is swallowed, and the placeholder is drawn instead.
                bitmap = IconLoader.okt(imageKey ?? string.Empty, imageKey ?? string.Empty, side, true);
            }
            catch
            {
                bitmap = null;
            }
            if (bitmap != null)
            {
                graphics.DrawImage(bitmap, rectangle);
                // The loaded bitmap is disposed right after drawing, so every paint loads it
                // again.
                bitmap.Dispose();
                return;
            }
            SolidBrush brush = new SolidBrush(Color.DarkGray);
            try
            {
                graphics.FillRectangle(brush, rectangle);
            }
            finally
            {
                brush.Dispose();
            }
            Pen pen = new Pen(Color.LightGray, 2f);
            try
            {
                graphics.DrawRectangle(pen, rectangle);
            }
            finally
            {
                pen.Dispose();
            }
            // The placeholder label uses a fixed 12-point bold font, separate from the element's
            // Style.
            Font font = new Font("微软雅黑", 12f, FontStyle.Bold);
            try
            {
                Size textSize = TextRenderer.MeasureText("Avatar", font);
                Point point = new Point(rectangle.Left + (rectangle.Width - textSize.Width) / 2, rectangle.Top + (rectangle.Height - textSize.Height) / 2);
                TextRenderer.DrawText(graphics, "Avatar", font, point, Color.White);
            }
            finally
            {
                font.Dispose();
            }
        }
    }

    /// <summary>
    /// Holds an ordered list of elements.
    /// </summary>
    private sealed class Connector
    {
        public readonly List<Element> items = new List<Element>();
    }

    /// <summary>
    /// The spec format is "family, size, style, style…". The size is clamped to 6–72 points and
    /// defaults to 9, and style words are matched case-insensitively, with unknown ones ignored.
    /// For example, "Name, 100, bold" gives a 72-point bold font.
    /// </summary>
    private static Font ParseFont(string spec)
    {
        if (string.IsNullOrWhiteSpace(spec))
        {
            return SystemFonts.DefaultFont;
        }
        FontStyle fontStyle = FontStyle.Regular;
        // Outer whitespace and quotes are stripped first, so a quoted spec parses the same as an
        // unquoted one.
        List<string> parts = spec.Trim().Trim('"').Split(new char[1]
        {
        ','
        }, StringSplitOptions.RemoveEmptyEntries).Select((string ts) => ts.Trim())
            .ToList();
        if (parts.Count == 0)
        {
            return SystemFonts.DefaultFont;
        }
        string familyName = parts[0];
        float size = 9f;
        try
        {
            if (parts.Count >= 2 && float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var parsed))
            {
                size = global::System.Math.Max(6f, global::System.Math.Min(72f, parsed));
            }
            for (int i = 2; i < parts.Count; i++)
            {
                string part = parts[i];
                if (part.Equals("bold", StringComparison.OrdinalIgnoreCase))
                {
                    fontStyle |= FontStyle.Bold;
                }
                else if (part.Equals("italic", StringComparison.OrdinalIgnoreCase))
                {
                    fontStyle |= FontStyle.Italic;
                }
                else if (part.Equals("underline", StringComparison.OrdinalIgnoreCase))
                {
                    fontStyle |= FontStyle.Underline;
                }
                else if (part.Equals("strikeout", StringComparison.OrdinalIgnoreCase))
                {
                    fontStyle |= FontStyle.Strikeout;
                }
            }
            return new Font(familyName, size, (fontStyle == FontStyle.Regular) ? FontStyle.Regular : fontStyle, GraphicsUnit.Point);
        }
        catch
        {
            // Any failure while constructing the font returns the system default font.
            return SystemFonts.DefaultFont;
        }
    }

    protected override void OnPaintBackground(PaintEventArgs e)
    {
        // Clears to the form's backColor field rather than letting the base class paint, which
        // also gives the border its reference colour.
        e.Graphics.Clear(backColor);
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);
        checked
        {
            // A border is drawn only on a borderless form with a positive inset, in black or
            // white, whichever contrasts with the background.
            if (base.FormBorderStyle == FormBorderStyle.None && borderInset > 0)
            {
                SolidBrush solidBrush = new SolidBrush(ContrastingTextColor(backColor));
                try
                {
                    int inset = borderInset;
                    Rectangle clientRectangle = ClientRectangle;
                    if (clientRectangle.Width > 0 && clientRectangle.Height > 0)
                    {
                        // Top and bottom bars span the full width, and the side bars fill only the
                        // space between them, so no pixel is painted twice. For a 300 × 200 client
                        // area and an inset of 2, the sides are (0,2,2,196) and (298,2,2,196).
                        e.Graphics.FillRectangle(solidBrush, 0, 0, clientRectangle.Width, inset);
                        e.Graphics.FillRectangle(solidBrush, 0, clientRectangle.Height - inset, clientRectangle.Width, inset);
                        e.Graphics.FillRectangle(solidBrush, 0, inset, inset, clientRectangle.Height - (2 * inset));
                        e.Graphics.FillRectangle(solidBrush, clientRectangle.Width - inset, inset, inset, clientRectangle.Height - (2 * inset));
                    }
                }
                finally
                {
                    solidBrush.Dispose();
                }
            }
        }
    }

    private static Color ContrastingTextColor(Color color)
    {
        // The threshold is 0.5 on linear luminance. White (1.0) gets black, while mid-grey 128
        // (about 0.216) gets white.
        return (RelativeLuminance(color) >= 0.5) ? Color.Black : Color.White;
    }

    private static double RelativeLuminance(Color color)
    {
        double red = LinearizeChannel(color.R);
        double green = LinearizeChannel(color.G);
        double blue = LinearizeChannel(color.B);
        // Weights the linearised channels with the sRGB/Rec. 709 luminance coefficients, so green
        // contributes most and blue least.
        return 0.2126 * red + 0.7152 * green + 0.0722 * blue;
    }

    private void HandleFocusRequest(object sender, EventArgs e)
    {
        canvas.Focus();
    }

    private void HandleLayoutRefresh(object sender, EventArgs e)
    {
        // The scroll bar is updated before the stored offset is applied again, passing true where
        // the scroll-bar handlers pass false.
        UpdateScrollBar();
        SetScrollOffset(scrollOffset, true);
    }

    private void HandleScroll(object sender, ScrollEventArgs e)
    {
        // The Scroll and ValueChanged events both route the bar's value through SetScrollOffset.
        SetScrollOffset(scrollBar.Value, false);
    }

    private void HandleScrollValueChanged(object sender, EventArgs e)
    {
        SetScrollOffset(scrollBar.Value, false);
    }

    private void ResetDirty()
    {
        isDirty = false;
        canvas.Invalidate();
    }

    /// <summary>
    /// The sRGB transfer curve: values at or below 0.04045 are divided by 12.92, and larger ones
    /// use ((v + 0.055) / 1.055)^2.4. For example, 128 gives 0.502, which becomes about 0.216.
    /// </summary>
    internal static double LinearizeChannel(int channel)
    {
        double value = (double)channel / 255.0;
        if (!(value <= 0.04045))
        {
            return global::System.Math.Pow((value + 0.055) / 1.055, 2.4);
        }
        return value / 12.92;
    }

    /// <summary>
    /// Displays the owner's backBuffer at the owner's scrollOffset. It holds no image of its own,
    /// and it takes ownership of every bitmap passed to SetBitmap.
    /// </summary>
    internal sealed class CanvasPanel : Control
    {
        private readonly CellGridForm owner;
        public CanvasPanel(CellGridForm owner)
        {
            if (owner == null)
            {
                throw new ArgumentNullException("owner");
            }
            this.owner = owner;
            // Double-buffered user painting with AllPaintingInWmPaint avoids flicker while the
            // buffer is copied during scrolling.
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            base.TabStop = false;
            BackgroundImageLayout = ImageLayout.None;
        }

        public void SetBitmap(Bitmap bitmap)
        {
            int height = base.Height;
            int contentHeight = (owner != null) ? owner.bitmapHeight : (-1);
            // When the content is taller than the panel but the new bitmap is no taller than the
            // panel, the new bitmap is disposed and the current buffer is kept. For example, with
            // a 400-pixel panel and 1200 pixels of content, a 400-pixel bitmap is dropped.
            if (owner != null && bitmap != null && contentHeight > height && bitmap.Height <= height)
            {
                bitmap.Dispose();
                Invalidate();
                return;
            }
            // Handing back the current buffer only repaints. Any other bitmap replaces the buffer,
            // and the old one is disposed.
            if (owner?.backBuffer != bitmap)
            {
                if (owner?.backBuffer != null)
                {
                    owner.backBuffer.Dispose();
                }
                if (owner != null)
                {
                    owner.backBuffer = bitmap;
                }
            }
            Invalidate();
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            e.Graphics.Clear(owner.backColor);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Bitmap bitmap = owner.backBuffer;
            if (bitmap != null && base.Width > 0 && base.Height > 0)
            {
                e.Graphics.CompositingMode = CompositingMode.SourceOver;
                e.Graphics.CompositingQuality = CompositingQuality.HighQuality;
                // Source and destination rectangles have the same size, so this is a 1:1 pixel
                // copy, and nearest-neighbour sampling with a half-pixel offset avoids blurring.
                e.Graphics.InterpolationMode = InterpolationMode.NearestNeighbor;
                e.Graphics.PixelOffsetMode = PixelOffsetMode.Half;
                e.Graphics.SmoothingMode = SmoothingMode.None;
                int width = global::System.Math.Min(base.Width, bitmap.Width);
                int height = global::System.Math.Min(base.Height, bitmap.Height);
                // The offset is clamped to [0, bitmap height − visible height]. With a 1200-pixel
                // bitmap and a 400-pixel panel, a stored offset of 950 draws from row 800.
                int maxOffset = global::System.Math.Max(0, bitmap.Height - height);
                int offset = owner.scrollOffset;
                if (offset < 0)
                {
                    offset = 0;
                }
                if (offset > maxOffset)
                {
                    offset = maxOffset;
                }
                if (width > 0 && height > 0)
                {
                    Rectangle srcRect = new Rectangle(0, offset, width, height);
                    Rectangle destRect = new Rectangle(0, 0, width, height);
                    e.Graphics.DrawImage(bitmap, destRect, srcRect, GraphicsUnit.Pixel);
                }
            }
            base.OnPaint(e);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            Invalidate();
        }
    }

    /// <summary>
    /// Draws a given image stretched to its Bounds, or a grey placeholder when the image is null.
    /// </summary>
    private sealed class ImageElement : Element
    {
        public Image image;
        public Size fixedSize;

        public override void Measure(Graphics graphics, int availableWidth, Dictionary<string, double> variables, Dictionary<string, TextStyle> styles)
        {
            base.Measure(graphics, availableWidth, variables, styles);
            if (image == null)
            {
                // With no image, the element keeps fixedSize unless both of its dimensions are
                // zero, in which case it takes no space.
                PreferredSize = (fixedSize.IsEmpty ? Size.Empty : fixedSize);
            }
            else
            {
                // With an image, fixedSize applies only when both of its dimensions are positive;
                // otherwise the image's natural size is used.
                PreferredSize = ((fixedSize.Width > 0 && fixedSize.Height > 0) ? fixedSize : image.Size);
            }
        }
        public override void Paint(Graphics graphics, int availableWidth)
        {
            if (image == null)
            {
                SolidBrush solidBrush = new SolidBrush(Color.DarkGray);
                try
                {
                    graphics.FillRectangle(solidBrush, Bounds);
                }
                finally
                {
                    solidBrush.Dispose();
                }
                Pen pen = new Pen(Color.LightGray, 2f);
                try
                {
                    graphics.DrawRectangle(pen, Bounds);
                }
                finally
                {
                    pen.Dispose();
                }
            }
            else
            {
                Rectangle destRect = Bounds;
                // The whole source image is scaled into Bounds, so a Bounds with different
                // proportions distorts the image.
                Rectangle srcRect = new Rectangle(0, 0, image.Width, image.Height);
                graphics.DrawImage(image, destRect, srcRect, GraphicsUnit.Pixel);
            }
        }
    }
}
