/*
 * Defines the element types that LayoutForm measures and paints, and the helpers that read their
 * markup attributes. AttributeSet turns a token list into a quoted value, positional words and
 * case-insensitive options, and ArgumentBinder can later split a comma list held in one option
 * into more options. Every Block subclass calls the shared Layout first, which evaluates the width
 * and height expressions against a variable table, and then sets its own PreferredSize. Draw
 * paints into Bounds, which Layout never assigns, so Bounds must be set between the two calls.
 * Buttons take colours from the GetColors palette wherever no explicit colour is set, and icons
 * draw a placeholder when no code image can be rendered.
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

internal sealed partial class LayoutForm : Form {
    private sealed partial class IconElement : Block {
        /// <summary>
        /// Draws a square code image centred in Bounds, or a labelled grey placeholder if rendering
        /// throws or returns null.
        /// </summary>
        public override void Draw(Graphics graphics, int databaseId) {
            // The square's side is the shorter side of Bounds, at least 1. For Bounds 120x80 at
            // (10,20), size is 80 and the area is (30,20,80,80).
            int size = Math.Max(1, Math.Min(Bounds.Width, Bounds.Height));
            Bitmap image;
            Font font;

            Rectangle area = new Rectangle(Bounds.Left + ((Bounds.Width - size) / 2), Bounds.Top + ((Bounds.Height - size) / 2), size, size);
            image = null;
            try {
                // Payload is passed as both of the first two arguments, and a null Payload becomes
                // an empty string. Any exception from the renderer is swallowed and leads to the
                // placeholder.
                image = CodeImageRenderer.Render(Payload ?? string.Empty, Payload ?? string.Empty, size, true);
            } catch {
                image = null;
            }
            if (image != null) {
                graphics.DrawImage(image, area);
                // The rendered bitmap belongs to this method and is released as soon as it has
                // been drawn.
                image.Dispose();
                return;
            }
            // Placeholder: a dark grey square with a 2px light grey border and a fixed bold 12pt
            // caption, centred in white.
            SolidBrush fill = new SolidBrush(Color.DarkGray);
            try {
                graphics.FillRectangle(fill, area);
            } finally {
                fill.Dispose();
            }
            Pen border = new Pen(Color.LightGray, 2f);
            try {
                graphics.DrawRectangle(border, area);
            } finally {
                border.Dispose();
            }
            font = new Font(ObfuscatedStringCache.GetString(667365492), 12f, FontStyle.Bold);
            try {
                Size textSize = TextRenderer.MeasureText(ObfuscatedStringCache.GetString(667365499), font);
                Point location = new Point(area.Left + ((area.Width - textSize.Width) / 2), area.Top + ((area.Height - textSize.Height) / 2));
                TextRenderer.DrawText(graphics, ObfuscatedStringCache.GetString(667365499), font, location, Color.White);
            } finally {
                font.Dispose();
            }
        }
    }

    /// <summary>
    /// Plain mutable record of an interactive area together with its text, link target, tooltip and
    /// selection and hover flags.
    /// </summary>
    private sealed class HitRegion {
        public Rectangle Bounds;
        public string Text;
        public string Link;
        public string Tooltip;
        public bool IsSelected;
        public bool IsHot;
    }

    /// <summary>
    /// Transparent, non-focusable control with a hand cursor. Both paint overrides are empty, so it
    /// draws nothing of its own.
    /// </summary>
    private sealed class ClickSurface : Control {
        public ClickSurface() {
            SetStyle(ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = Color.Transparent;
            TabStop = false;
            Cursor = Cursors.Hand;
        }

        protected override void OnPaintBackground(PaintEventArgs e) {
        }

        protected override void OnPaint(PaintEventArgs e) {
        }
    }

    /// <summary>
    /// Expands a comma list stored in one option of Arguments into further options. Arguments must
    /// be set before use.
    /// </summary>
    private sealed class ArgumentBinder {
        public AttributeSet Arguments;

        /// <summary>
        /// For key "k" holding "big, w=10, h=20" with allowedKeys ["w"], k becomes "big", w becomes
        /// "10" and h is dropped. A null or empty allowedKeys accepts every name.
        /// </summary>
        internal void ApplyValues(string key, string[] allowedKeys) {
            string value = Arguments.GetOption(key);
            // A missing or blank option leaves Arguments unchanged.
            if (string.IsNullOrWhiteSpace(value)) {
                return;
            }
            string[] parts = value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) {
                return;
            }
            // The first comma part always replaces the option's own value, even when it contains
            // '='.
            Arguments.SetOption(key, parts[0].Trim());
            for (int index = 1; index < parts.Length; index++) {
                string part = parts[index].Trim();
                int separator = part.IndexOf('=');
                // Parts that start with '=', end with '=' or have no '=' are ignored.
                if (separator > 0 && separator != part.Length - 1) {
                    string name = part.Substring(0, separator).Trim();
                    string optionValue = part.Substring(separator + 1).Trim();
                    if (allowedKeys == null || allowedKeys.Length == 0) {
                        Arguments.SetOption(name, optionValue);
                    } else {
                        foreach (string allowed in allowedKeys) {
                            // Names are matched case-insensitively and stored with the casing they
                            // have in the value.
                            if (name.Equals(allowed, StringComparison.OrdinalIgnoreCase)) {
                                Arguments.SetOption(name, optionValue);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Holds a Graphics and its backing Bitmap so they can be released together. Either field may
    /// be null.
    /// </summary>
    private struct GraphicsScope : IDisposable {
        public Graphics Canvas;
        public Bitmap Buffer;

        public void Dispose() {
            if (Canvas != null) {
                // The Graphics is released before the Bitmap it may be drawing on.
                Canvas.Dispose();
            }
            if (Buffer != null) {
                Buffer.Dispose();
            }
        }
    }

    /// <summary>
    /// Invisible vertical gap: one pixel wide and SpacerHeight tall, with negative heights clamped
    /// to 0.
    /// </summary>
    private sealed class SpacerElement : Block {
        public int SpacerHeight;

        public override void Layout(Graphics graphics, int databaseId, Dictionary<string, double> variables, Dictionary<string, TextStyle> styles) {
            // The base call still evaluates any width or height expression into FixedWidth and
            // FixedHeight.
            base.Layout(graphics, databaseId, variables, styles);
            PreferredSize = new Size(1, Math.Max(0, SpacerHeight));
        }

        public override void Draw(Graphics graphics, int databaseId) {
        }
    }

    private sealed class ElementGroup {
        /// <summary>
        /// Blocks kept in insertion order. The list reference never changes, but its contents can.
        /// </summary>
        public readonly List<Block> Items = new List<Block>();
    }

    /// <summary>
    /// Parsed markup attributes: at most one quoted value, positional words in order, and named
    /// options looked up case-insensitively.
    /// </summary>
    private sealed class AttributeSet {
        private string QuotedValue;
        private readonly List<string> Positionals = new List<string>();
        private readonly Dictionary<string, string> Options = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Tokens are handled in order, so a later option with the same name overwrites an earlier
        /// one, and a later quoted token replaces an earlier one.
        /// </summary>
        public static AttributeSet Parse(List<string> tokens) {
            AttributeSet result = new AttributeSet();
            foreach (string token in tokens) {
                // A token that both starts and ends with the same fixed marker and is at least two
                // characters long is the quoted value. Surrounding whitespace and double quotes
                // are stripped from it.
                if (token.StartsWith(ObfuscatedStringCache.GetString(667356487)) && token.EndsWith(ObfuscatedStringCache.GetString(667356487)) && token.Length >= 2) {
                    result.QuotedValue = token.Trim().Trim(new char[] { '"' });
                } else {
                    int separator = token.IndexOf('=');
                    // A token whose first '=' is at index 0 or absent counts as positional.
                    if (separator > 0) {
                        string name = token.Substring(0, separator).Trim();
                        string value = token.Substring(separator + 1).Trim().Trim(new char[] { '"' });
                        // For either of two fixed option names, a value such as "a, b=2, c" stores
                        // "a" under that name, stores "2" under b, and drops c.
                        if (name.Equals(ObfuscatedStringCache.GetString(667365280), StringComparison.OrdinalIgnoreCase) || name.Equals(ObfuscatedStringCache.GetString(667365302), StringComparison.OrdinalIgnoreCase)) {
                            string[] parts = value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                            if (parts.Length != 0) {
                                result.Options[name] = parts[0].Trim();
                                for (int index = 1; index < parts.Length; index++) {
                                    string part = parts[index].Trim();
                                    int partSeparator = part.IndexOf('=');
                                    if (partSeparator > 0) {
                                        string partName = part.Substring(0, partSeparator).Trim();
                                        string partValue = part.Substring(partSeparator + 1).Trim();
                                        result.Options[partName] = partValue;
                                    }
                                }
                                // If the comma split yields no parts, the loop falls through and
                                // the whole value is stored as-is.
                                continue;
                            }
                        }
                        result.Options[name] = value;
                    } else {
                        result.Positionals.Add(token);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns null when the option is absent.
        /// </summary>
        public string GetOption(string name) {
            string value;
            if (!Options.TryGetValue(name, out value)) {
                return null;
            }
            return value;
        }

        /// <summary>
        /// Absent or non-integer text, parsed with the invariant culture, yields defaultValue.
        /// </summary>
        public int GetInt(string name, int defaultValue) {
            int value;
            if (!int.TryParse(GetOption(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out value)) {
                return defaultValue;
            }
            return value;
        }

        /// <summary>
        /// Only an absent or empty option gives defaultValue. Any other text is true only if, after
        /// lowercasing, it equals one of four fixed words, and false otherwise.
        /// </summary>
        public bool GetBool(string name, bool defaultValue) {
            string value = GetOption(name);
            if (string.IsNullOrEmpty(value)) {
                return defaultValue;
            }
            value = value.ToLowerInvariant();
            return value == ObfuscatedStringCache.GetString(667394178) || value == ObfuscatedStringCache.GetString(667391566) || value == ObfuscatedStringCache.GetString(667365306) || value == ObfuscatedStringCache.GetString(667365324);
        }

        /// <summary>
        /// Precedence: the quoted value, then the last positional if it is marker-wrapped, then all
        /// positionals joined by a fixed separator. Returns null if there are none.
        /// </summary>
        public string GetInput() {
            if (!string.IsNullOrEmpty(QuotedValue)) {
                return QuotedValue;
            }
            if (Positionals.Count > 0) {
                string last = Positionals[Positionals.Count - 1];
                if (last.StartsWith(ObfuscatedStringCache.GetString(667356487)) && last.EndsWith(ObfuscatedStringCache.GetString(667356487)) && last.Length >= 2) {
                    return last.Trim(new char[] { '"' });
                }
                return string.Join(ObfuscatedStringCache.GetString(667408865), Positionals.ToArray());
            }
            return null;
        }

        /// <summary>
        /// Falls back to a fixed named option when there are no positionals.
        /// </summary>
        public string GetPrimary() {
            if (Positionals.Count > 0) {
                return Positionals[0];
            }
            return GetOption(ObfuscatedStringCache.GetString(667365333));
        }

        /// <summary>
        /// Without positionals, returns the value of the first entry the options dictionary
        /// enumerates.
        /// </summary>
        public string GetFirstValue() {
            if (Positionals.Count > 0) {
                return Positionals[0];
            }
            if (Options.Count > 0) {
                return Options.First().Value;
            }
            return null;
        }

        public string GetSecond() {
            if (Positionals.Count <= 1) {
                return null;
            }
            return Positionals[1];
        }

        public void SetOption(string name, string value) {
            if (string.IsNullOrEmpty(name)) {
                return;
            }
            Options[name] = value;
        }

        /// <summary>
        /// Two positionals give the first two of them. A single positional "10, 20" is split at its
        /// first comma into "10" and "20". Otherwise the method returns false with both outputs
        /// null.
        /// </summary>
        public bool TryGetPair(out string first, out string second) {
            first = null;
            second = null;
            if (Positionals.Count == 0) {
                return false;
            }
            if (Positionals.Count >= 2) {
                first = Positionals[0];
                second = Positionals[1];
                return true;
            }
            string value = Positionals[0];
            int comma = value.IndexOf(',');
            // A comma at index 0 does not count as a split, so ",20" returns false.
            if (comma > 0) {
                first = value.Substring(0, comma).Trim();
                second = value.Substring(comma + 1).Trim();
                return true;
            }
            return false;
        }
    }

    private sealed class LineProcessor {
        public string Text;

        /// <summary>
        /// Builds a pattern by placing word between two fixed fragments and matches it
        /// case-insensitively. Text must not be null, because Regex.IsMatch rejects null input.
        /// </summary>
        internal bool ContainsWord(string word) {
            return Regex.IsMatch(Text, ObfuscatedStringCache.GetString(667365268) + word + ObfuscatedStringCache.GetString(667365279), RegexOptions.IgnoreCase);
        }
    }

    /// <summary>
    /// Rounded, optionally filled button that shows centred text. Any colour left as Color.Empty is
    /// taken from the Theme palette.
    /// </summary>
    private sealed class ActiveLink : Block {
        public string Text;
        public int MinWidth;
        public int MinHeight;
        public bool IsInteractive;
        private bool highlighted;
        public BlockAlignment Theme = BlockAlignment.Primary;
        public bool FillBackground = true;
        public int CornerRadius = 10;
        public int BorderWidth = 2;
        public Color BackgroundColor = Color.Empty;
        public Color BorderColor = Color.Empty;
        public Color TextColor = Color.Empty;

        public bool IsHighlighted() {
            return highlighted;
        }

        public void SetHighlighted(bool value) {
            highlighted = value;
        }

        public override void Layout(Graphics graphics, int databaseId, Dictionary<string, double> variables, Dictionary<string, TextStyle> styles) {
            base.Layout(graphics, databaseId, variables, styles);
            // The preferred size is never smaller than 64x24, however small MinWidth and MinHeight
            // are.
            int width = Math.Max(MinWidth, 64);
            int height = Math.Max(MinHeight, 24);
            PreferredSize = new Size(width, height);
        }

        public override void Draw(Graphics graphics, int databaseId) {
            GraphicsPath path;
            Pen pen;
            StringFormat format;
            Rectangle area = Bounds;
            string text = Text ?? string.Empty;
            bool fill = FillBackground;
            // A CornerRadius of -1 means a pill shape: for a height of 30, the radius is 15.
            int radius = (CornerRadius == -1) ? (area.Height / 2) : CornerRadius;
            int lineWidth = Math.Max(1, BorderWidth);
            Color background = BackgroundColor;
            Color border = BorderColor;
            Color foreground = TextColor;
            // The palette is consulted only when at least one colour is unset, and explicit
            // colours always win.
            if (background.IsEmpty || border.IsEmpty || foreground.IsEmpty) {
                Color themeBackground;
                Color themeBorder;
                Color themeForeground;
                GetColors(Theme, fill, out themeBackground, out themeBorder, out themeForeground);
                if (background.IsEmpty) {
                    background = themeBackground;
                }
                if (border.IsEmpty) {
                    border = themeBorder;
                }
                if (foreground.IsEmpty) {
                    foreground = themeForeground;
                }
            }
            // The caller's smoothing, pixel offset and compositing settings are saved here and
            // restored after the shape is drawn.
            SmoothingMode smoothing = graphics.SmoothingMode;
            PixelOffsetMode pixelOffset = graphics.PixelOffsetMode;
            CompositingQuality compositing = graphics.CompositingQuality;
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
            graphics.CompositingQuality = CompositingQuality.HighQuality;
            path = CreateRoundedPath(area, radius);
            try {
                // The fill is skipped when FillBackground is off or the background is fully
                // transparent. The outline is always drawn.
                if (fill && background.A > 0) {
                    SolidBrush backgroundBrush = new SolidBrush(background);
                    try {
                        graphics.FillPath(backgroundBrush, path);
                    } finally {
                        backgroundBrush.Dispose();
                    }
                }
                pen = new Pen(border, lineWidth);
                try {
                    pen.LineJoin = LineJoin.Round;
                    // An inset pen keeps the border stroke inside the path instead of half outside
                    // Bounds.
                    pen.Alignment = PenAlignment.Inset;
                    graphics.DrawPath(pen, path);
                } finally {
                    pen.Dispose();
                }
            } finally {
                if (path != null) {
                    path.Dispose();
                }
            }
            graphics.SmoothingMode = smoothing;
            graphics.PixelOffsetMode = pixelOffset;
            graphics.CompositingQuality = compositing;
            TextRenderingHint textHint = graphics.TextRenderingHint;
            graphics.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
            // The text is centred on both axes within Bounds and, with NoClip, is not clipped to
            // it. Style must be non-null here.
            format = new StringFormat(StringFormatFlags.NoClip);
            try {
                format.Alignment = StringAlignment.Center;
                format.LineAlignment = StringAlignment.Center;
                SolidBrush textBrush = new SolidBrush(foreground);
                try {
                    graphics.DrawString(text ?? string.Empty, Style.Font, textBrush, area, format);
                } finally {
                    textBrush.Dispose();
                }
            } finally {
                format.Dispose();
            }
            // Restores the caller's text rendering hint, which was switched to grid-fitted
            // antialiasing for this string.
            graphics.TextRenderingHint = textHint;
        }
    }

    /// <summary>
    /// Base for every laid-out element. Subclasses override Layout to set PreferredSize and
    /// implement Draw to paint into Bounds.
    /// </summary>
    private abstract class Block {
        public string Key;
        public TextStyle Style;
        public string WidthExpression;
        public string HeightExpression;
        public TextAlignment Anchor;
        public string Name;
        public string Subtitle;
        public string Icon;
        public string Tooltip;
        public int Row;
        public int Column;
        public bool IsVisible;
        public string Url;
        public string Target;
        public bool IsEnabled;
        public Rectangle Bounds;
        public Size PreferredSize;
        public int? FixedWidth;
        public int? FixedHeight;

        public abstract void Draw(Graphics graphics, int databaseId);

        protected Block() {
        }

        /// <summary>
        /// True when either dimension of Bounds is positive, so a zero-width but tall rectangle
        /// still counts.
        /// </summary>
        public bool HasBounds() {
            return Bounds.Width > 0 || Bounds.Height > 0;
        }

        /// <summary>
        /// When an expression is present and evaluates, it fixes that dimension. Math.Round rounds
        /// halves to even, so 12.5 becomes 12. A missing or failed expression leaves the earlier
        /// FixedWidth or FixedHeight unchanged.
        /// </summary>
        public virtual void Layout(Graphics graphics, int databaseId, Dictionary<string, double> variables, Dictionary<string, TextStyle> styles) {
            double width;
            if (!string.IsNullOrEmpty(WidthExpression) && ExpressionEvaluator.TryEvaluate(WidthExpression, variables, out width)) {
                FixedWidth = (int)Math.Round(width);
            }
            double height;
            if (!string.IsNullOrEmpty(HeightExpression) && ExpressionEvaluator.TryEvaluate(HeightExpression, variables, out height)) {
                FixedHeight = (int)Math.Round(height);
            }
        }

        /// <summary>
        /// The palette is rebuilt from fixed HTML colour strings on every call. Primary and any
        /// unlisted theme value both use the primary colour.
        /// </summary>
        protected static void GetColors(BlockAlignment theme, bool filled, out Color background, out Color border, out Color foreground) {
            Color primary = ColorTranslator.FromHtml(ObfuscatedStringCache.GetString(667365366));
            Color secondary = ColorTranslator.FromHtml(ObfuscatedStringCache.GetString(667365386));
            Color success = ColorTranslator.FromHtml(ObfuscatedStringCache.GetString(667365400));
            Color danger = ColorTranslator.FromHtml(ObfuscatedStringCache.GetString(667365422));
            Color warning = ColorTranslator.FromHtml(ObfuscatedStringCache.GetString(667365436));
            Color info = ColorTranslator.FromHtml(ObfuscatedStringCache.GetString(667365442));
            Color light = ColorTranslator.FromHtml(ObfuscatedStringCache.GetString(667365456));
            Color dark = ColorTranslator.FromHtml(ObfuscatedStringCache.GetString(667365478));
            Color accent = primary;
            switch (theme) {
                case BlockAlignment.Secondary:
                    accent = secondary;
                    break;
                case BlockAlignment.Success:
                    accent = success;
                    break;
                case BlockAlignment.Danger:
                    accent = danger;
                    break;
                case BlockAlignment.Warning:
                    accent = warning;
                    break;
                case BlockAlignment.Info:
                    accent = info;
                    break;
                case BlockAlignment.Light:
                    accent = light;
                    break;
                case BlockAlignment.Dark:
                    accent = dark;
                    break;
                default:
                    accent = primary;
                    break;
            }
            // Filled: background and border use the accent colour, with black text on Warning and
            // Light and white text on all others. Outlined: the background is transparent and both
            // the border and the text use the accent colour.
            if (filled) {
                background = accent;
                border = accent;
                switch (theme) {
                    case BlockAlignment.Warning:
                    case BlockAlignment.Light:
                    foreground = Color.Black;
                    break;
                    default:
                    foreground = Color.White;
                    break;
                }
            } else {
                background = Color.Transparent;
                border = accent;
                foreground = accent;
            }
        }

        /// <summary>
        /// Traces corner arcs clockwise from the top-left. For a 100x30 area with radius 15, the
        /// 30px arcs meet along the side edges and form a pill.
        /// </summary>
        protected static GraphicsPath CreateRoundedPath(Rectangle area, int radius) {
            GraphicsPath path = new GraphicsPath();
            // A zero or negative radius gives a plain rectangle.
            if (radius <= 0) {
                path.AddRectangle(area);
                return path;
            }
            int diameter = radius * 2;
            path.AddArc(area.Left, area.Top, diameter, diameter, 180f, 90f);
            path.AddArc(area.Right - diameter, area.Top, diameter, diameter, 270f, 90f);
            path.AddArc(area.Right - diameter, area.Bottom - diameter, diameter, diameter, 0f, 90f);
            path.AddArc(area.Left, area.Bottom - diameter, diameter, diameter, 90f, 90f);
            path.CloseFigure();
            return path;
        }
    }

    private sealed partial class GridElement : Block {
        public int ColumnCount;
        public int[] ColumnWidths;
        public TextAlignment DefaultAlignment;
        public string[] Headers;
        public string Caption;
        public List<string[]> Rows = new List<string[]>();
        public Color HeaderBackColor = Color.Empty;
        public Color HeaderTextColor = Color.White;
        public BlockAlignment CellShape = BlockAlignment.Primary;
        public bool FillBackground = true;
        public int CornerRadius = 10;
        public int BorderWidth = 2;
        public Color BackgroundColor = Color.Empty;
        public Color BorderColor = Color.Empty;
        public Color ForeColor = Color.Empty;
        public Dictionary<int, ColumnStyle> ColumnStyles = new Dictionary<int, ColumnStyle>();
        public Dictionary<ValueTuple<int, int>, CellOverride> CellLayouts = new Dictionary<ValueTuple<int, int>, CellOverride>();

        /// <summary>
        /// Computes the grid's size in pixels from the caption, the header row and each data row,
        /// allowing one pixel for each grid line.
        /// </summary>
        public override void Layout(Graphics graphics, int databaseId, Dictionary<string, double> variables, Dictionary<string, TextStyle> styles) {
            base.Layout(graphics, databaseId, variables, styles);
            // For 3 columns with widths 80, 120 and 100, the width is 300 + 4 = 304. Without
            // enough widths, every column counts as 100.
            int totalWidth = (ColumnWidths != null && ColumnWidths.Length >= ColumnCount) ? (ColumnWidths.Sum() + (ColumnCount + 1)) : ((ColumnCount * 100) + (ColumnCount + 1));
            // Starts at 1 for the top grid line.
            int totalHeight = 1;
            if (!string.IsNullOrEmpty(Caption)) {
                // The caption wraps centred across the full width minus 8px of padding, at least
                // 8. Its row is the measured height plus 6, and never less than 18.
                int captionWidth = totalWidth - 8;
                TextFormatFlags captionFlags = TextFormatFlags.HorizontalCenter | TextFormatFlags.NoPrefix | TextFormatFlags.TextBoxControl | TextFormatFlags.WordBreak;
                Size captionSize = TextRenderer.MeasureText(graphics, Caption, Style.Font, new Size(Math.Max(8, captionWidth), int.MaxValue), captionFlags);
                int captionHeight = Math.Max(18, captionSize.Height + 6);
                totalHeight += captionHeight;
            }
            // A header row is counted only when there is exactly one header per column.
            if (Headers != null && Headers.Length == ColumnCount) {
                int headerHeight = 0;
                for (int column = 0; column < ColumnCount; column++) {
                    int columnWidth = (ColumnWidths != null && ColumnWidths.Length >= ColumnCount) ? ColumnWidths[column] : 100;
                    Font columnFont = GetColumnFont(column).Font;
                    Font headerFont = columnFont;
                    // Headers are measured bold. A bold copy is made only when the column font is
                    // not already bold, and that copy is disposed after measuring.
                    if ((columnFont.Style & FontStyle.Bold) == 0) {
                        headerFont = new Font(columnFont, columnFont.Style | FontStyle.Bold);
                    }
                    try {
                        TextFormatFlags headerFlags = TextFormatFlags.NoPrefix | TextFormatFlags.TextBoxControl | TextFormatFlags.WordBreak;
                        Size headerSize = TextRenderer.MeasureText(graphics, Headers[column] ?? string.Empty, headerFont, new Size(columnWidth - 8, int.MaxValue), headerFlags);
                        // The header row takes the height of its tallest cell, and each cell is at
                        // least 18.
                        int cellHeight = Math.Max(18, headerSize.Height + 6);
                        if (headerHeight < cellHeight) {
                            headerHeight = cellHeight;
                        }
                    } finally {
                        if (headerFont != columnFont) {
                            headerFont.Dispose();
                        }
                    }
                }
                totalHeight += headerHeight;
            }
            int rowCount = (Rows != null) ? Rows.Count : 0;
            for (int row = 0; row < rowCount; row++) {
                string[] cells = Rows[row];
                int rowHeight = 0;
                for (int column = 0; column < ColumnCount; column++) {
                    int columnWidth = (ColumnWidths != null && ColumnWidths.Length >= ColumnCount) ? ColumnWidths[column] : 100;
                    TextStyle columnStyle = GetColumnFont(column);
                    CellOverride cellOverride = null;
                    // An override cell is measured on a single line with no width limit. Its
                    // content height is at least 24 and at least MinHeight, then 6 is added.
                    if (CellLayouts != null && CellLayouts.TryGetValue(new ValueTuple<int, int>(row, column), out cellOverride)) {
                        TextFormatFlags overrideFlags = TextFormatFlags.NoPrefix | TextFormatFlags.TextBoxControl;
                        Size overrideSize = TextRenderer.MeasureText(graphics, cellOverride.Text ?? string.Empty, columnStyle.Font, new Size(int.MaxValue, int.MaxValue), overrideFlags);
                        int contentHeight = Math.Max(cellOverride.MinHeight, Math.Max(24, overrideSize.Height + 8));
                        int cellHeight = Math.Max(18, contentHeight + 6);
                        if (rowHeight < cellHeight) {
                            rowHeight = cellHeight;
                        }
                    } else {
                        // Rows shorter than ColumnCount are measured as if the missing cells were
                        // empty.
                        string cellText = (column < cells.Length) ? (cells[column] ?? string.Empty) : string.Empty;
                        TextFormatFlags cellFlags = TextFormatFlags.NoPrefix | TextFormatFlags.TextBoxControl | TextFormatFlags.WordBreak;
                        // A normal cell wraps within its column width minus 8. For a measured
                        // height of 15, the cell is max(18, 21) = 21.
                        Size cellSize = TextRenderer.MeasureText(graphics, cellText, columnStyle.Font, new Size(columnWidth - 8, int.MaxValue), cellFlags);
                        int cellHeight = Math.Max(18, cellSize.Height + 6);
                        if (rowHeight < cellHeight) {
                            rowHeight = cellHeight;
                        }
                    }
                }
                totalHeight += Math.Max(18, rowHeight);
            }
            // Adds 2 to the width and 1 for the bottom line to the height, with the total height
            // never below 18.
            PreferredSize = new Size(totalWidth + 2, Math.Max(18, totalHeight + 1));
        }
    }
}
