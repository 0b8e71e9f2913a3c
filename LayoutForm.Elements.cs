/*
 * Lays out and paints the preview window's elements into a bitmap that a scrollable panel shows
 * from the current scroll offset. The elements are labels, marked lists, images, checkboxes and
 * switches, and grids. Each Block subclass works in two passes: Layout reads its resolved Style
 * and sets PreferredSize, then Draw paints inside the Bounds it has been given. The form paints a
 * frame in a contrasting colour when it has no border. Static helpers read font descriptions,
 * split quoted arguments and evaluate arithmetic formulas over a dictionary of named variables.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Linq;
using System.Text.RegularExpressions;
using System.Globalization;

internal sealed partial class LayoutForm : System.Windows.Forms.Form
{
    /// <summary>
    /// Never throws: a blank or empty description, or a Font constructor that fails, gives
    /// SystemFonts.DefaultFont, which the caller must not dispose as if it owned it.
    /// </summary>
    private static Font ParseFont(string description)
    {
        if (string.IsNullOrWhiteSpace(description)) return SystemFonts.DefaultFont;
        // Support comma-separated font description: Family,Size,Bold,Italic...
        var parts = description.Trim().Trim('"').Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToList();
        if (parts.Count == 0) return SystemFonts.DefaultFont;
        string family = parts[0];
        float size = 9f;
        FontStyle style = FontStyle.Regular;
        if (parts.Count >= 2)
        {
            float sz;
            // Size falls back to 9 points when the second part is missing or unparsable, and is
            // clamped to 6–72, so "Arial,100" gives 72 and "Arial,abc" gives 9; the invariant
            // culture keeps "10.5" readable on comma-decimal systems.
            if (float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out sz))
                size = Math.Max(6f, Math.Min(72f, sz));
        }
        // Every part after the size is compared case-insensitively with four keywords, and each
        // match ORs in its style flag; parts that match nothing are ignored, and repeated keywords
        // add nothing more.
        for (int i = 2; i < parts.Count; i++)
        {
            var p = parts[i];
            if (p.Equals(ObfuscatedStringCache.GetString(667337906), StringComparison.OrdinalIgnoreCase)) style |= FontStyle.Bold;
            else if (p.Equals(ObfuscatedStringCache.GetString(667337925), StringComparison.OrdinalIgnoreCase)) style |= FontStyle.Italic;
            else if (p.Equals(ObfuscatedStringCache.GetString(667337930), StringComparison.OrdinalIgnoreCase)) style |= FontStyle.Underline;
            else if (p.Equals(ObfuscatedStringCache.GetString(667337946), StringComparison.OrdinalIgnoreCase)) style |= FontStyle.Strikeout;
        }
        // An unknown family name can make the Font constructor throw, and any such failure falls
        // back to the default font.
        try { return new Font(family, size, style == FontStyle.Regular ? FontStyle.Regular : style, GraphicsUnit.Point); }
        catch { return SystemFonts.DefaultFont; }
    }

    /// <summary>
    /// Clears with the form's backgroundColor, the same colour BitmapPanel clears with, so the two
    /// surfaces match.
    /// </summary>
    protected override void OnPaintBackground(PaintEventArgs e)
    {
        e.Graphics.Clear(backgroundColor);
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);
        // Borderless window: draw a frame in the colour contrasting with the background.
        if (this.FormBorderStyle == System.Windows.Forms.FormBorderStyle.None && borderWidth > 0)
        {
            Color dark = ContrastColor(backgroundColor);
            using (var b = new SolidBrush(dark))
            {
                // The four strips do not overlap: with borderWidth 2 on a 100×50 client, top
                // covers rows 0–1, bottom rows 48–49, and the sides start at y 2 with height 46.
                int t = borderWidth;
                var client = this.ClientRectangle;
                if (client.Width > 0 && client.Height > 0)
                {
                    // Top
                    e.Graphics.FillRectangle(b, 0, 0, client.Width, t);
                    // Bottom
                    e.Graphics.FillRectangle(b, 0, client.Height - t, client.Width, t);
                    // Left
                    e.Graphics.FillRectangle(b, 0, t, t, client.Height - 2 * t);
                    // Right
                    e.Graphics.FillRectangle(b, client.Width - t, t, t, client.Height - 2 * t);
                }
            }
        }
    }

    /// <summary>
    /// The cut-off is 0.5 on linear luminance, not on raw channel values, so a mid grey of 128
    /// (luminance about 0.22) still gets white.
    /// </summary>
    private static Color ContrastColor(Color color)
    {
        // White on dark backgrounds, black on light ones.
        return Luminance(color) < 0.5 ? Color.White : Color.Black;
    }

    /// <summary>
    /// Weights the linearised channels with the Rec. 709 coefficients, which sum to 1, so the
    /// result runs from 0 for black to 1 for white; for RGB 128,128,128 each channel is about 0.216
    /// and so is the sum.
    /// </summary>
    private static double Luminance(Color color)
    {
        double red = ToLinearChannel(color.R);
        double green = ToLinearChannel(color.G);
        double blue = ToLinearChannel(color.B);
        return 0.2126 * red + 0.7152 * green + 0.0722 * blue;
    }

    /// <summary>
    /// The scroll bar range is refreshed first, so that re-applying the current offset with true
    /// works against the new layout height.
    /// </summary>
    private void OnLayoutChanged(object sender, System.EventArgs e) { UpdateScrollBar(); SetScrollOffset(this.scrollOffset, true); }
    /// <summary>
    /// Scroll and ValueChanged both read scrollBar.Value and pass false, so either event alone
    /// keeps scrollOffset in step with the bar.
    /// </summary>
    private void OnScrollbarScroll(object sender, System.Windows.Forms.ScrollEventArgs e) { SetScrollOffset(this.scrollBar.Value, false); }
    private void OnScrollbarValueChanged(object sender, System.EventArgs e) { SetScrollOffset(this.scrollBar.Value, false); }
    /// <summary>
    /// Clears isPainting before invalidating, so the canvas repaint that follows does not see a
    /// paint still marked as running.
    /// </summary>
    private void ClearRepaintFlag() { this.isPainting = false; this.canvas.Invalidate(); }
    /// <summary>
    /// Applies the sRGB transfer curve to a 0–255 channel: values up to 0.04045 are divided by
    /// 12.92, and the rest use the 2.4 power curve, so 0 maps to 0 and 255 to 1.
    /// </summary>
    internal static double ToLinearChannel(int channel)
    {
        double value = channel / 255.0;
        return value <= 0.04045 ? value / 12.92 : Math.Pow((value + 0.055) / 1.055, 2.4);
    }

    /// <summary>
    /// A list of word-wrapped lines, each drawn with a leading marker.
    /// </summary>
    private sealed class ComboElement : LayoutForm.Block
    {
        /// <summary>
        /// A value of 0 or less means no limit of its own; a positive value can only narrow the
        /// width the layout is given, never widen it.
        /// </summary>
        public int maxWidth;
        public System.Drawing.Color textColor;
        /// <summary>
        /// Starts as an empty array, and both loops treat null as no lines, so PreferredSize then
        /// has height 0.
        /// </summary>
        public string[] lines = new string[0];

        public override void Layout(System.Drawing.Graphics g, int width, System.Collections.Generic.Dictionary<string, double> variables, System.Collections.Generic.Dictionary<string, LayoutForm.TextStyle> styles)
        {
            base.Layout(g, width, variables, styles);
            // For example, maxWidth 300 with an available width of 500 gives 300, and maxWidth 0
            // with 500 gives 500.
            int layoutWidth = System.Math.Min(maxWidth > 0 ? maxWidth : width, width);
            int totalHeight = 0;
            System.Windows.Forms.TextFormatFlags flags = System.Windows.Forms.TextFormatFlags.NoPrefix | System.Windows.Forms.TextFormatFlags.TextBoxControl | System.Windows.Forms.TextFormatFlags.WordBreak;
            for (int i = 0; i < (lines != null ? lines.Length : 0); i++)
            {
                // The same marker string is put in front of each line in Layout and in Draw, so
                // the measured heights match what is drawn.
                string line = ObfuscatedStringCache.GetString(667365336) + lines[i];
                System.Drawing.Size size = System.Windows.Forms.TextRenderer.MeasureText(g, line, Style.Font, new System.Drawing.Size(layoutWidth, int.MaxValue), flags);
                // Each wrapped line adds its measured height plus 2 pixels of spacing, and Draw
                // advances y by the same amount.
                totalHeight += size.Height + 2;
            }
            PreferredSize = new System.Drawing.Size(layoutWidth, System.Math.Max(0, totalHeight));
        }

        /// <summary>
        /// Measures each line again at Bounds.Width to step y, so the lines stack the same way
        /// Layout counted them when the bounds width equals the layout width.
        /// </summary>
        public override void Draw(System.Drawing.Graphics g, int width)
        {
            int lineWidth = Bounds.Width;
            int y = Bounds.Top;
            System.Windows.Forms.TextFormatFlags flags = System.Windows.Forms.TextFormatFlags.NoPrefix | System.Windows.Forms.TextFormatFlags.TextBoxControl | System.Windows.Forms.TextFormatFlags.WordBreak;
            for (int i = 0; i < (lines != null ? lines.Length : 0); i++)
            {
                string line = ObfuscatedStringCache.GetString(667365336) + lines[i];
                // Style.Color is the foreground and textColor the background, the same order as in
                // LabelElement. The line may use the rest of Bounds, which Layout sized to hold
                // every line.
                System.Windows.Forms.TextRenderer.DrawText(g, line, Style.Font, new System.Drawing.Rectangle(Bounds.Left, y, lineWidth, Bounds.Bottom - y), Style.Color, textColor, flags);
                System.Drawing.Size size = System.Windows.Forms.TextRenderer.MeasureText(g, line, Style.Font, new System.Drawing.Size(lineWidth, int.MaxValue), flags);
                y += size.Height + 2;
            }
        }
    }

    /// <summary>
    /// Strips the delimiters of a matched span, substitutes the inner placeholders through
    /// <see cref="replacer" /> and wraps the result in quotes again.
    /// </summary>
    private sealed class MarkupReplacer
    {
        public System.Func<string, string> replacer;

        /// <summary>
        /// Removes the first and last characters of the match, replaces each match of the inner
        /// pattern through ReplaceInner, then puts the same quote string on both ends; a match
        /// shorter than two characters makes Substring throw.
        /// </summary>
        internal string ExpandMatch(System.Text.RegularExpressions.Match match)
        {
            string inner = match.Value.Substring(1, match.Value.Length - 2);
            inner = System.Text.RegularExpressions.Regex.Replace(inner, ObfuscatedStringCache.GetString(667365234), new System.Text.RegularExpressions.MatchEvaluator(ReplaceInner));
            return ObfuscatedStringCache.GetString(667356487) + inner + ObfuscatedStringCache.GetString(667356487);
        }

        /// <summary>
        /// The pattern used by ExpandMatch has to capture the name in group 1, and the text
        /// replacer returns is passed through LayoutForm.EscapeQuotes so it cannot close the
        /// surrounding quotes.
        /// </summary>
        internal string ReplaceInner(System.Text.RegularExpressions.Match match)
        {
            string name = match.Groups[1].Value;
            return LayoutForm.EscapeQuotes(replacer(name));
        }
    }

    /// <summary>
    /// An image scaled into its bounds, or a grey placeholder when no image is set.
    /// </summary>
    private sealed class ImageBlock : LayoutForm.Block
    {
        /// <summary>
        /// When this is null, Draw paints a dark grey box with a light grey outline, and imageSize
        /// alone decides the size.
        /// </summary>
        public System.Drawing.Image image;
        public System.Drawing.Size imageSize;

        public override void Layout(System.Drawing.Graphics g, int width, System.Collections.Generic.Dictionary<string, double> variables, System.Collections.Generic.Dictionary<string, LayoutForm.TextStyle> styles)
        {
            base.Layout(g, width, variables, styles);
            if (image == null)
            {
                PreferredSize = imageSize.IsEmpty ? System.Drawing.Size.Empty : imageSize;
                return;
            }
            // imageSize is used only when both sides are positive; otherwise the image's own size
            // is used, so a 0×50 imageSize falls back to the natural size.
            PreferredSize = imageSize.Width > 0 && imageSize.Height > 0 ? imageSize : image.Size;
        }

        public override void Draw(System.Drawing.Graphics g, int width)
        {
            if (image == null)
            {
                using (System.Drawing.SolidBrush placeholderBrush = new System.Drawing.SolidBrush(System.Drawing.Color.DarkGray))
                {
                    g.FillRectangle(placeholderBrush, Bounds);
                }
                using (System.Drawing.Pen placeholderPen = new System.Drawing.Pen(System.Drawing.Color.LightGray, 2f))
                {
                    g.DrawRectangle(placeholderPen, Bounds);
                }
                return;
            }
            // The whole image is stretched into Bounds without keeping its aspect ratio.
            System.Drawing.Rectangle destination = Bounds;
            System.Drawing.Rectangle source = new System.Drawing.Rectangle(0, 0, image.Width, image.Height);
            g.DrawImage(image, destination, source, System.Drawing.GraphicsUnit.Pixel);
        }
    }

    /// <summary>
    /// Splits a line at whitespace outside double quotes; the quotes stay in the tokens.
    /// </summary>
    private static class CommandLineSplitter
    {
        /// <summary>
        /// For example, a "b c"  d gives the three tokens a, "b c" and d; runs of whitespace give
        /// no empty tokens, an unclosed quote joins the rest of the line into one token, and a null
        /// input throws.
        /// </summary>
        public static System.Collections.Generic.List<string> Split2(string input)
        {
            System.Collections.Generic.List<string> tokens = new System.Collections.Generic.List<string>();
            System.Text.StringBuilder current = new System.Text.StringBuilder();
            bool inQuotes = false;
            for (int i = 0; i < input.Length; i++)
            {
                char c = input[i];
                // A quote is kept in the token and flips quoting, so a"b c"d gives the single
                // token a"b c"d.
                if (c == '"')
                {
                    current.Append(c);
                    inQuotes = !inQuotes;
                }
                else if (char.IsWhiteSpace(c) && !inQuotes)
                {
                    FlushToken(tokens, current);
                }
                else
                {
                    current.Append(c);
                }
            }
            FlushToken(tokens, current);
            return tokens;
        }

        /// <summary>
        /// Skipping empty builders is what drops the empty tokens, both between runs of whitespace
        /// and at the end of the input.
        /// </summary>
        private static void FlushToken(System.Collections.Generic.List<string> tokens, System.Text.StringBuilder current)
        {
            if (current.Length == 0) return;
            tokens.Add(current.ToString());
            current.Clear();
        }
    }

    /// <summary>
    /// A resolved font and text colour.
    /// </summary>
    private sealed class TextStyle : System.IDisposable
    {
        /// <summary>Resolved font.</summary>
        public readonly System.Drawing.Font Font;

        /// <summary>Resolved text colour.</summary>
        public readonly System.Drawing.Color Color;
        public TextStyle(System.Drawing.Font font, System.Drawing.Color color) { Font = font; Color = color; }

        /// <summary>
        /// Disposes only the font, and swallows any exception from doing so; Color needs no
        /// cleanup.
        /// </summary>
        public void Dispose()
        {
            try { Font?.Dispose(); } catch { }
        }
    }

    /// <summary>
    /// Evaluates arithmetic formulas with numbers, variable names, + - * / and parentheses.
    /// </summary>
    private static class ExpressionEvaluator
    {
        /// <summary>
        /// Never throws: any failure in tokenising or evaluating, such as a null expression or an
        /// operator short of operands, gives false with result 0; for example "-3" pushes only one
        /// value before the minus, so the call returns false.
        /// </summary>
        public static bool TryEvaluate(string expression, System.Collections.Generic.Dictionary<string, double> variables, out double result)
        {
            try
            {
                System.Collections.Generic.List<ExpressionEvaluator.Token> postfix = ToPostfix(Tokenize(expression));
                result = EvaluatePostfix(postfix, variables);
                return true;
            }
            catch
            {
                result = 0;
                return false;
            }
        }

        /// <summary>
        /// Splits the formula into a flat token list. Unknown characters are skipped.
        /// </summary>
        private static System.Collections.Generic.List<ExpressionEvaluator.Token> Tokenize(string expression)
        {
            System.Collections.Generic.List<ExpressionEvaluator.Token> tokens = new System.Collections.Generic.List<ExpressionEvaluator.Token>();
            int position = 0;
            while (position < expression.Length)
            {
                System.Char c = expression[position];
                if (System.Char.IsWhiteSpace(c))
                {
                    position++;
                    continue;
                }

                // A number starts with a digit or a dot and goes on over digits, dots, e/E and
                // signs, so "1.5e-3" is one token.
                if (System.Char.IsDigit(c) || c == '.')
                {
                    int end = position + 1;
                    while (end < expression.Length && (System.Char.IsDigit(expression[end]) || expression[end] == '.' || expression[end] == 'e' || expression[end] == 'E' || expression[end] == '+' || expression[end] == '-'))
                    {
                        // A sign stays inside the number only right after e or E, so "2-3" gives
                        // the number 2, a minus and the number 3, not one token.
                        if ((expression[end] == '+' || expression[end] == '-') && (expression[end - 1] != 'e' && expression[end - 1] != 'E'))
                        {
                            break;
                        }

                        end++;
                    }

                    double number;
                    // The parse result is not checked, so text such as "1.2.3" or "2e" becomes the
                    // number 0 and evaluation goes on.
                    System.Double.TryParse(expression.Substring(position, end - position), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out number);
                    tokens.Add(new ExpressionEvaluator.Token()
                    {
                        Kind = ExpressionEvaluator.TokenKind.Number,
                        Number = number
                    });
                    position = end;
                }
                else if (System.Char.IsLetter(c) || c == '_')
                {
                    int end = position + 1;
                    while (end < expression.Length && (System.Char.IsLetterOrDigit(expression[end]) || expression[end] == '_'))
                    {
                        end++;
                    }

                    tokens.Add(new ExpressionEvaluator.Token()
                    {
                        Kind = ExpressionEvaluator.TokenKind.Identifier,
                        Name = expression.Substring(position, end - position)
                    });
                    position = end;
                }
                else if (c == '+')
                {
                    tokens.Add(new ExpressionEvaluator.Token()
                    {
                        Kind = ExpressionEvaluator.TokenKind.Plus
                    });
                    position++;
                }
                else if (c == '-')
                {
                    tokens.Add(new ExpressionEvaluator.Token()
                    {
                        Kind = ExpressionEvaluator.TokenKind.Minus
                    });
                    position++;
                }
                else if (c == '*')
                {
                    tokens.Add(new ExpressionEvaluator.Token()
                    {
                        Kind = ExpressionEvaluator.TokenKind.Multiply
                    });
                    position++;
                }
                else if (c == '/')
                {
                    tokens.Add(new ExpressionEvaluator.Token()
                    {
                        Kind = ExpressionEvaluator.TokenKind.Divide
                    });
                    position++;
                }
                else if (c == '(')
                {
                    tokens.Add(new ExpressionEvaluator.Token()
                    {
                        Kind = ExpressionEvaluator.TokenKind.OpenParen
                    });
                    position++;
                }
                else if (c == ')')
                {
                    tokens.Add(new ExpressionEvaluator.Token()
                    {
                        Kind = ExpressionEvaluator.TokenKind.CloseParen
                    });
                    position++;
                }
                else
                {
                    // Any other character, such as % or ^, is dropped silently, so "2^3" is read
                    // as "2 3" and evaluates to the last value, 3.
                    position++;
                }
            }

            return tokens;
        }

        /// <summary>
        /// Shunting-yard: converts the infix token list into postfix order, with * and / binding tighter than + and -, left-associative.
        /// </summary>
        private static System.Collections.Generic.List<ExpressionEvaluator.Token> ToPostfix(System.Collections.Generic.List<ExpressionEvaluator.Token> tokens)
        {
            System.Collections.Generic.List<ExpressionEvaluator.Token> output = new System.Collections.Generic.List<ExpressionEvaluator.Token>();
            System.Collections.Generic.Stack<ExpressionEvaluator.Token> operators = new System.Collections.Generic.Stack<ExpressionEvaluator.Token>();
            // Parentheses get precedence 0, so the popping loop below never takes an open
            // parenthesis off the stack.
            System.Func<ExpressionEvaluator.TokenKind, int> precedence = kind =>
            {
                if (kind == ExpressionEvaluator.TokenKind.Multiply || kind == ExpressionEvaluator.TokenKind.Divide)
                {
                    return 2;
                }

                if (kind == ExpressionEvaluator.TokenKind.Plus || kind == ExpressionEvaluator.TokenKind.Minus)
                {
                    return 1;
                }

                return 0;
            };
            for (int i = 0; i < tokens.Count; i++)
            {
                Token token = tokens[i];
                if (token.Kind == ExpressionEvaluator.TokenKind.Number || token.Kind == ExpressionEvaluator.TokenKind.Identifier)
                {
                    output.Add(token);
                    continue;
                }

                if (token.Kind == ExpressionEvaluator.TokenKind.Plus || token.Kind == ExpressionEvaluator.TokenKind.Minus || token.Kind == ExpressionEvaluator.TokenKind.Multiply || token.Kind == ExpressionEvaluator.TokenKind.Divide)
                {
                    // Popping on equal precedence makes the operators left-associative: "8 - 3 -
                    // 2" becomes 8 3 - 2 - and gives 3, and "a + b * 2" becomes a b 2 * +.
                    while (operators.Count > 0 && (operators.Peek().Kind == ExpressionEvaluator.TokenKind.Plus || operators.Peek().Kind == ExpressionEvaluator.TokenKind.Minus || operators.Peek().Kind == ExpressionEvaluator.TokenKind.Multiply || operators.Peek().Kind == ExpressionEvaluator.TokenKind.Divide) && precedence(operators.Peek().Kind) >= precedence(token.Kind))
                    {
                        output.Add(operators.Pop());
                    }

                    operators.Push(token);
                }
                else if (token.Kind == ExpressionEvaluator.TokenKind.OpenParen)
                {
                    operators.Push(token);
                }
                else if (token.Kind == ExpressionEvaluator.TokenKind.CloseParen)
                {
                    // An unmatched closing parenthesis finds no opening one, pops every operator
                    // waiting on the stack and is then dropped.
                    while (operators.Count > 0 && operators.Peek().Kind != ExpressionEvaluator.TokenKind.OpenParen)
                    {
                        output.Add(operators.Pop());
                    }

                    // Discard the matching opening parenthesis.
                    if (operators.Count > 0 && operators.Peek().Kind == ExpressionEvaluator.TokenKind.OpenParen)
                    {
                        operators.Pop();
                    }
                }
            }

            // An unclosed opening parenthesis is moved to the output here too; EvaluatePostfix has
            // no case for it and skips it, so "(1+2" still gives 3.
            while (operators.Count > 0)
            {
                output.Add(operators.Pop());
            }

            return output;
        }

        /// <summary>
        /// Evaluates a postfix token list against the variable map. Unknown variables
        /// evaluate to 0 and division by zero yields 0.
        /// </summary>
        private static double EvaluatePostfix(System.Collections.Generic.List<ExpressionEvaluator.Token> tokens, System.Collections.Generic.Dictionary<string, double> variables)
        {
            System.Collections.Generic.Stack<double> values = new System.Collections.Generic.Stack<double>();
            for (int i = 0; i < tokens.Count; i++)
            {
                Token token = tokens[i];
                double right;
                double left;
                switch (token.Kind)
                {
                    // The operator cases pop right before left, so that 8 3 - gives 8 - 3 and 8 2
                    // / gives 8 / 2.
                    case ExpressionEvaluator.TokenKind.Number:
                        values.Push(token.Number);
                        break;

                    case ExpressionEvaluator.TokenKind.Identifier:
                        double value;
                        // A name missing from the dictionary, or a null dictionary, gives 0, so
                        // "width * 2" with no width defined gives 0.
                        values.Push((variables != null && variables.TryGetValue(token.Name, out value)) ? value : 0);
                        break;

                    case ExpressionEvaluator.TokenKind.Plus:
                        right = values.Pop();
                        left = values.Pop();
                        values.Push(left + right);
                        break;

                    case ExpressionEvaluator.TokenKind.Minus:
                        right = values.Pop();
                        left = values.Pop();
                        values.Push(left - right);
                        break;

                    case ExpressionEvaluator.TokenKind.Multiply:
                        right = values.Pop();
                        left = values.Pop();
                        values.Push(left * right);
                        break;

                    case ExpressionEvaluator.TokenKind.Divide:
                        right = values.Pop();
                        left = values.Pop();
                        // A zero divisor gives 0 rather than an infinity or NaN, so "5 / (2 - 2)"
                        // evaluates to 0.
                        values.Push(right == 0 ? 0 : left / right);
                        break;
                }
            }

            // Empty input gives 0, and when operands are left over, such as from "3 4", the last
            // one pushed is returned, here 4.
            return values.Count > 0 ? values.Pop() : 0;
        }

        internal enum TokenKind
        {
            Number,
            Identifier,
            Plus,
            Minus,
            Multiply,
            Divide,
            OpenParen,
            CloseParen
        }

        /// <summary>
        /// Only the field that matches Kind is set: Number for numbers and Name for identifiers.
        /// </summary>
        internal struct Token
        {
            public ExpressionEvaluator.TokenKind Kind;
            public string Name;
            public double Number;
        }
    }

    /// <summary>
    /// Single-line text drawn at the element's origin.
    /// </summary>
    private sealed class LabelElement : LayoutForm.Block
    {
        public string text;

        /// <summary>Background colour passed to the text renderer.</summary>
        public System.Drawing.Color textColor;

        /// <summary>
        /// Measures the text single-line with the element's font via <see cref="T:System.Windows.Forms.TextRenderer" />.
        /// </summary>
        public override void Layout(System.Drawing.Graphics g, int width, System.Collections.Generic.Dictionary<string, double> variables, System.Collections.Generic.Dictionary<string, LayoutForm.TextStyle> styles)
        {
            base.Layout(g, width, variables, styles);
            System.Windows.Forms.TextFormatFlags flags = System.Windows.Forms.TextFormatFlags.NoPrefix | System.Windows.Forms.TextFormatFlags.NoPadding;
            // The unbounded proposed size keeps the text on one line, and NoPadding makes the
            // measured size match the padless DrawText in Draw.
            System.Drawing.Size size = System.Windows.Forms.TextRenderer.MeasureText(g, text ?? string.Empty, Style.Font, new System.Drawing.Size(int.MaxValue, int.MaxValue), flags);
            PreferredSize = new System.Drawing.Size(size.Width, size.Height);
        }

        /// <summary>Draws the text single-line at the element's origin.</summary>
        public override void Draw(System.Drawing.Graphics g, int width)
        {
            System.Windows.Forms.TextFormatFlags flags = System.Windows.Forms.TextFormatFlags.NoPrefix | System.Windows.Forms.TextFormatFlags.NoPadding;
            System.Windows.Forms.TextRenderer.DrawText(g, text ?? string.Empty, Style.Font, Bounds.Location, Style.Color, textColor, flags);
        }
    }

    /// <summary>
    /// Collects grid settings and applies them to a <see cref="LayoutForm.GridElement" />.
    /// </summary>
    private sealed class BlockBuilder
    {
        public LayoutForm.GridElement target;
        public string[] labels;
        public System.Collections.Generic.List<string[]> rows = new System.Collections.Generic.List<string[]>();
        public System.Collections.Generic.Dictionary<int, LayoutForm.GridElement.ColumnStyle> items = new System.Collections.Generic.Dictionary<int, LayoutForm.GridElement.ColumnStyle>();
        public string title;
        public LayoutForm.BlockAlignment alignment = LayoutForm.BlockAlignment.Center;
        public bool showBorder = true;
        public int spacing = 10;
        public int padding = 2;
        public System.Drawing.Color backgroundColor = System.Drawing.Color.Empty;
        public System.Drawing.Color foregroundColor = System.Drawing.Color.Empty;
        public System.Drawing.Color borderColor = System.Drawing.Color.Empty;
        public System.Drawing.Color accentColor = System.Drawing.Color.Empty;
        public BlockBuilder() { }
        /// <summary>
        /// Writes the collected values onto target and returns that same instance rather than a new
        /// grid, so target must be set first or the first assignment throws; the rows list and
        /// items dictionary are passed on as the same objects, not copies.
        /// </summary>
        public LayoutForm.GridElement Build()
        {
            LayoutForm.GridElement grid = target;
            grid.Headers = labels;
            grid.Rows = rows;
            grid.Caption = title;
            grid.HeaderBackColor = accentColor;
            grid.CellShape = alignment;
            grid.FillBackground = showBorder;
            grid.CornerRadius = spacing;
            grid.BorderWidth = padding;
            grid.BackgroundColor = backgroundColor;
            grid.BorderColor = foregroundColor;
            grid.ForeColor = borderColor;
            grid.ColumnStyles = items;
            return grid;
        }
    }

    /// <summary>
    /// The control that paints the owner's back buffer, cropped at the current scroll offset.
    /// </summary>
    internal sealed class BitmapPanel : System.Windows.Forms.Control
    {
        private readonly LayoutForm owner;
        /// <summary>
        /// The owner is required because painting reads its backBuffer, scrollOffset and
        /// backgroundColor on every paint.
        /// </summary>
        public BitmapPanel(LayoutForm owner)
        {
            if (owner == null) throw new System.ArgumentNullException(ObfuscatedStringCache.GetString(667365347));
            this.owner = owner;
            // The panel paints itself in OnPaint, double-buffered, and ResizeRedraw repaints it
            // whenever its size changes.
            SetStyle(System.Windows.Forms.ControlStyles.OptimizedDoubleBuffer | System.Windows.Forms.ControlStyles.AllPaintingInWmPaint | System.Windows.Forms.ControlStyles.UserPaint | System.Windows.Forms.ControlStyles.ResizeRedraw, true);
            this.TabStop = false; // never steal tab focus from the host form
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
        }

        /// <summary>
        /// Replaces the displayed bitmap; the previous one is disposed.
        /// </summary>
        public void SetBitmap(System.Drawing.Bitmap bitmap)
        {
            // The panel takes over ownership of any bitmap it is given: either it is disposed at
            // once or it replaces owner.backBuffer, so callers must not use it after the call.
            int currentHeight = Height;
            int fullHeight = owner != null ? owner.layoutHeight : -1;
            if (owner != null && bitmap != null && fullHeight > currentHeight && bitmap.Height <= currentHeight)
            {
                // The panel is shorter than the full layout and the new bitmap fits it:
                // the bitmap is discarded and the current frame repainted.
                bitmap.Dispose();
                Invalidate();
                return;
            }
            // Passing the bitmap already shown is a no-op apart from the repaint, which avoids
            // disposing the bitmap that is about to be kept.
            if (!object.ReferenceEquals(owner != null ? owner.backBuffer : null, bitmap))
            {
                if (owner != null && owner.backBuffer != null) owner.backBuffer.Dispose();
                if (owner != null) owner.backBuffer = bitmap;
            }
            Invalidate();
        }
        protected override void OnPaintBackground(PaintEventArgs ev)
        {
            ev.Graphics.Clear(owner.backgroundColor);
        }
        protected override void OnPaint(PaintEventArgs ev)
        {
            // Copies pixels 1:1, so nearest-neighbour interpolation and the half-pixel offset keep
            // the copy from blurring.
            System.Drawing.Bitmap bmp = owner.backBuffer;
            if (bmp != null && Width > 0 && Height > 0)
            {
                ev.Graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
                ev.Graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                ev.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
                ev.Graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.Half;
                ev.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;

                // Crop the bitmap from the scroll offset downward, clamped to the bitmap's size.
                int wc = Math.Min(Width, bmp.Width);
                int hc = Math.Min(Height, bmp.Height);
                // For example, a 300×200 panel over a 280×600 bitmap with scrollOffset 500 gives
                // wc 280, hc 200 and maxTop 400, so rows 400–599 are shown; a negative offset
                // shows from row 0.
                int maxTop = Math.Max(0, bmp.Height - hc);
                int topCrop = owner.scrollOffset;
                if (topCrop < 0) topCrop = 0;
                if (topCrop > maxTop) topCrop = maxTop;
                if (wc > 0 && hc > 0)
                {
                    System.Drawing.Rectangle srcR = new System.Drawing.Rectangle(0, topCrop, wc, hc);
                    System.Drawing.Rectangle dstR = new System.Drawing.Rectangle(0, 0, wc, hc);
                    ev.Graphics.DrawImage(bmp, dstR, srcR, System.Drawing.GraphicsUnit.Pixel);
                }
            }
            base.OnPaint(ev);
        }
        /// <summary>
        /// Invalidates after the base handler, so a resize also repaints the cropped area.
        /// </summary>
        protected override void OnResize(System.EventArgs ev)
        {
            base.OnResize(ev);
            Invalidate();
        }
    }

    /// <summary>
    /// A checkbox, or a toggle switch when <see cref="rounded" /> is set, with an optional text label, tinted by <see cref="isChecked" />.
    /// </summary>
    private sealed class CheckElement : LayoutForm.Block
    {
        public string text;
        public bool isChecked;
        public bool switchOnLeft = true;
        public bool rounded;
        public int gap = 8;
        public System.Drawing.Color textColor;
        private int switchSize;
        private System.Drawing.Size textSize;

        /// <summary>Measures the mark, scaled to the device DPI, and the label text.</summary>
        public override void Layout(System.Drawing.Graphics g, int width, System.Collections.Generic.Dictionary<string, double> variables, System.Collections.Generic.Dictionary<string, LayoutForm.TextStyle> styles)
        {
            base.Layout(g, width, variables, styles);
            // The mark is 18 pixels at 96 DPI and grows in proportion, for example 27 at 144 DPI,
            // but never drops below 12.
            switchSize = System.Math.Max(12, (int)System.Math.Round(18.0 * (g.DpiX / 96.0)));
            if (!string.IsNullOrEmpty(text))
            {
                System.Drawing.SizeF measured = g.MeasureString(text, Style.Font);
                textSize = new System.Drawing.Size((int)System.Math.Ceiling(measured.Width), (int)System.Math.Ceiling(measured.Height));
            }
            else
            {
                textSize = System.Drawing.Size.Empty;
            }
            // The gap is added only when there is label text, and a negative gap counts as 0.
            int markGap = textSize.Width > 0 ? System.Math.Max(0, gap) : 0;
            int markLength, markHeight;
            if (rounded) { markLength = switchSize; markHeight = (int)System.Math.Round(markLength * 2.0); }
            else { markLength = switchSize; markHeight = switchSize; }
            // For a switch at 96 DPI with 8 pixels of gap and 60-pixel text, the mark is 36 wide
            // and 18 tall, so PreferredSize is 104 wide and the larger of 18 and the text height
            // tall.
            int totalWidth = markHeight + markGap + textSize.Width;
            int totalHeight = System.Math.Max(markLength, textSize.Height);
            PreferredSize = new System.Drawing.Size(totalWidth, totalHeight);
        }

        public override void Draw(System.Drawing.Graphics g, int width)
        {
            System.Drawing.Rectangle bounds = Bounds;
            int markLength = switchSize;
            int markHeight = rounded ? (int)System.Math.Round(markLength * 2.0) : markLength;
            int markGap = textSize.Width > 0 ? System.Math.Max(0, gap) : 0;
            // textRect supplies only the left edge and width for the label; the label itself is
            // centred vertically across the whole bounds further down.
            int textY = bounds.Top + (bounds.Height - textSize.Height) / 2;
            int offsetShift = -1;
            System.Drawing.Rectangle markRect, textRect;
            // With the switch on the left, the label takes whatever width is left after the mark
            // and gap, which can be 0; on the right the mark is placed after the measured text.
            if (switchOnLeft) { markRect = new System.Drawing.Rectangle(bounds.Left, bounds.Top + (bounds.Height - markLength) / 2, markHeight, markLength); textRect = new System.Drawing.Rectangle(markRect.Right + markGap, textY + offsetShift, System.Math.Max(0, bounds.Width - markHeight - markGap), textSize.Height); }
            else { textRect = new System.Drawing.Rectangle(bounds.Left, textY + offsetShift, textSize.Width, textSize.Height); markRect = new System.Drawing.Rectangle(textRect.Right + markGap, bounds.Top + (bounds.Height - markLength) / 2, markHeight, markLength); }
            // The two colours come from HTML colour strings: the first fills a checked mark, the
            // second an unchecked switch.
            System.Drawing.Color primaries = System.Drawing.ColorTranslator.FromHtml(ObfuscatedStringCache.GetString(667365366));
            System.Drawing.Color secondaries = System.Drawing.ColorTranslator.FromHtml(ObfuscatedStringCache.GetString(667365380));
            System.Drawing.Color border = System.Drawing.Color.FromArgb(173, 181, 189);
            System.Drawing.Color knob = System.Drawing.Color.White;
            // Antialiasing is turned on for the curved shapes and the earlier mode is restored
            // afterwards, so later elements drawn on the same Graphics are unaffected.
            System.Drawing.Drawing2D.SmoothingMode originalSmoothing = g.SmoothingMode;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            if (rounded)
            {
                System.Drawing.Rectangle pillRect = markRect;
                pillRect.Inflate(-1, -1);
                float pillRadius = pillRect.Height / 2f;
                using (System.Drawing.Drawing2D.GraphicsPath pillPath = new System.Drawing.Drawing2D.GraphicsPath())
                {
                    LayoutForm.BuildRoundedPath(pillPath, pillRect, pillRadius);
                    using (System.Drawing.SolidBrush pillBrush = new System.Drawing.SolidBrush(isChecked ? primaries : secondaries))
                    {
                        g.FillPath(pillBrush, pillPath);
                    }
                    using (System.Drawing.Pen pillBorder = new System.Drawing.Pen(border, 1.4f))
                    {
                        g.DrawPath(pillBorder, pillPath);
                    }
                }
                // For an 18-pixel mark the pill is 16 tall after the inset, the margin is the
                // larger of 2 and 10% of 16, so 2, and the knob is 12 across, set against the
                // right end when checked and the left end otherwise.
                int knobMargin = System.Math.Max(2, (int)System.Math.Round(pillRect.Height * 0.1));
                int knobDiameter = pillRect.Height - knobMargin * 2;
                int knobLeft = isChecked ? pillRect.Right - knobMargin - knobDiameter : pillRect.Left + knobMargin;
                int knobTop = pillRect.Top + knobMargin;
                System.Drawing.Rectangle knobRect = new System.Drawing.Rectangle(knobLeft, knobTop, knobDiameter, knobDiameter);
                using (System.Drawing.SolidBrush knobBrush = new System.Drawing.SolidBrush(knob))
                {
                    g.FillEllipse(knobBrush, knobRect);
                }
                using (System.Drawing.Pen knobPen = new System.Drawing.Pen(System.Drawing.Color.FromArgb(0x3C, 0, 0, 0), 1f))
                {
                    g.DrawEllipse(knobPen, knobRect);
                }
            }
            else
            {
                int markSide = switchSize;
                // The box is a square switchSize on a side, centred vertically in markRect and
                // flush with its left edge.
                System.Drawing.Rectangle tickRect = new System.Drawing.Rectangle(markRect.Left, markRect.Top + (markRect.Height - markSide) / 2, markSide, markSide);
                using (System.Drawing.SolidBrush boxBrush = new System.Drawing.SolidBrush(isChecked ? primaries : System.Drawing.Color.White))
                {
                    g.FillRectangle(boxBrush, tickRect);
                }
                using (System.Drawing.Pen boxPen = new System.Drawing.Pen(System.Drawing.Color.FromArgb(0x66, 0x66, 0x66), 1.6f))
                {
                    g.DrawRectangle(boxPen, tickRect);
                }
                if (isChecked)
                {
                    // The tick is a polyline through three points given as fractions of the box
                    // side, so it scales with DPI; the pen is 12% of the side wide but never
                    // thinner than 2 pixels.
                    int legX1 = tickRect.Left + (int)System.Math.Round(markSide * 0.22);
                    int legY1 = tickRect.Top + (int)System.Math.Round(markSide * 0.55);
                    int legX2 = tickRect.Left + (int)System.Math.Round(markSide * 0.42);
                    int legY2 = tickRect.Top + (int)System.Math.Round(markSide * 0.75);
                    int legX3 = tickRect.Left + (int)System.Math.Round(markSide * 0.82);
                    int legY3 = tickRect.Top + (int)System.Math.Round(markSide * 0.28);
                    using (System.Drawing.Pen tickPen = new System.Drawing.Pen(System.Drawing.Color.White, System.Math.Max(2f, markSide * 0.12f)) { StartCap = System.Drawing.Drawing2D.LineCap.Round, EndCap = System.Drawing.Drawing2D.LineCap.Round })
                    {
                        g.DrawLines(tickPen, new[] { new System.Drawing.Point(legX1, legY1), new System.Drawing.Point(legX2, legY2), new System.Drawing.Point(legX3, legY3) });
                    }
                }
            }
            g.SmoothingMode = originalSmoothing;

            if (!string.IsNullOrEmpty(text) && textRect.Width > 0)
            {
                // A label with no room, where textRect has no width, is skipped; otherwise it is
                // drawn on one line, centred vertically, and cut with an ellipsis when too long.
                System.Drawing.Rectangle labelRect = new System.Drawing.Rectangle(textRect.Left, bounds.Top, textRect.Width, bounds.Height);
                System.Windows.Forms.TextRenderer.DrawText(g, text, Style.Font, labelRect, Style.Color, textColor, System.Windows.Forms.TextFormatFlags.SingleLine | System.Windows.Forms.TextFormatFlags.NoPadding | System.Windows.Forms.TextFormatFlags.EndEllipsis | System.Windows.Forms.TextFormatFlags.VerticalCenter);
            }
        }
    }

    /// <summary>
    /// A square element whose side is the preferred width, or 120 when none is set.
    /// </summary>
    private sealed partial class IconElement : LayoutForm.Block
    {
        public string Payload;
        public System.Drawing.Size preferredSize;

        public override void Layout(System.Drawing.Graphics g, int width, System.Collections.Generic.Dictionary<string, double> variables, System.Collections.Generic.Dictionary<string, LayoutForm.TextStyle> styles)
        {
            base.Layout(g, width, variables, styles);
            // preferredSize.Width sets both sides, so its height is not used; a width of 0 or less
            // gives 120×120.
            int nativePx = preferredSize.Width > 0 ? preferredSize.Width : 120;
            PreferredSize = new System.Drawing.Size(nativePx, nativePx);
        }
    }
}
