/*
 * Measures and paints laid-out elements: rounded buttons whose colours come from a scheme, and
 * grids whose size depends on wrapped header, cell and footer text. Each element first gets
 * Measure, where the base class turns width and height expressions into fixed sizes and the
 * subclass sets PreferredSize, and later gets Paint, which draws inside Bounds. Button colours
 * left Empty fall back to GetColors, and rounded outlines come from CreateRoundedPath. Two string
 * helpers stand apart from drawing: one splits a command line on unquoted whitespace, and one
 * fills $N placeholders inside a quoted match.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
internal sealed partial class CellGridForm : global::System.Windows.Forms.Form
{
	/// <summary>
	/// Used as a regex MatchEvaluator on quoted spans; ValueResolver must be set before any Replace
	/// call reaches Evaluate.
	/// </summary>
	private sealed class PlaceholderFormatter
	{
		/// <summary>
		/// Receives the placeholder number as a digit string, such as "1" for $1, and returns the
		/// text to insert.
		/// </summary>
		public global::System.Func<string, string> ValueResolver;

		/// <summary>
		/// Takes a match such as "run $1", drops its first and last characters, and replaces each
		/// $N inside with the resolver's value passed through EscapeQuotes. It then wraps the
		/// result in double quotes again, so with 1 resolving to a b the result is "run a b". A
		/// match shorter than two characters makes Substring throw.
		/// </summary>
		internal string Evaluate(global::System.Text.RegularExpressions.Match match)
		{
			string inner = ((global::System.Text.RegularExpressions.Capture)match).Value.Substring(1, ((global::System.Text.RegularExpressions.Capture)match).Value.Length - 2);
			// The lambda reads ValueResolver when each reference is replaced, so it uses whatever
			// resolver is set at that moment.
			inner = global::System.Text.RegularExpressions.Regex.Replace(inner, "\\$(\\d+)", new global::System.Text.RegularExpressions.MatchEvaluator((global::System.Text.RegularExpressions.Match reference) => {
				string key = ((global::System.Text.RegularExpressions.Capture)reference.Groups[1]).Value;
				return global::CellGridForm.EscapeQuotes(ValueResolver.Invoke(key));
			}));
			// The outer quotes are added back as plain quote characters and are never escaped;
			// only the inserted values go through EscapeQuotes.
			return "\"" + inner + "\"";
		}
	}

	private static class CommandLineSplitter
	{
		/// <summary>
		/// Quote characters stay in the token and only toggle whether whitespace splits, so a "b c"
		/// d gives a, "b c" and d. An unbalanced quote keeps the rest of the line in one token, and
		/// a null command line throws.
		/// </summary>
		public static global::System.Collections.Generic.List<string> SplitArguments(string commandLine)
		{
			global::System.Collections.Generic.List<string> arguments = new global::System.Collections.Generic.List<string>();
			global::System.Text.StringBuilder current = new global::System.Text.StringBuilder();
			bool inQuotes = false;
			for (int i = 0; i < commandLine.Length; i++)
			{
				char c = commandLine[i];
				// The quote is appended before the state flips, so both the opening and the
				// closing quote stay in the argument text.
				if (c == '"')
				{
					current.Append(c);
					inQuotes = !inQuotes;
				}
				else if (char.IsWhiteSpace(c) && !inQuotes)
				{
					FlushToken(arguments, current);
				}
				else
				{
					current.Append(c);
				}
			}
			// Flushes the last token, because the loop only ends a token when it meets whitespace.
			FlushToken(arguments, current);
			return arguments;
		}

		/// <summary>
		/// Empty builders are skipped, so runs of spaces or leading and trailing whitespace never
		/// produce empty arguments.
		/// </summary>
		private static void FlushToken(global::System.Collections.Generic.List<string> arguments, global::System.Text.StringBuilder current)
		{
			if (current.Length != 0)
			{
				arguments.Add(current.ToString());
				current.Clear();
			}
		}
	}

	/// <summary>
	/// Subclasses are measured before they are painted: Measure fills PreferredSize and the
	/// optional fixed sizes, and Paint draws inside Bounds.
	/// </summary>
	private abstract class Element
	{
		public string Caption;

		public global::CellGridForm.TextStyle Style;

		public string WidthExpression;

		public string HeightExpression;

		public global::CellGridForm.HorizontalAlign Anchor;

		public string Source;

		public string Target;

		public string Group;

		public string Description;

		public int Row;

		public int Column;

		public bool IsVisible;

		public string Tag;

		public string Summary;

		public bool IsSelected;

		/// <summary>
		/// This is the area Paint draws into. Measure never sets it; it only computes
		/// PreferredSize.
		/// </summary>
		public global::System.Drawing.Rectangle Bounds;

		public global::System.Drawing.Size PreferredSize;

		/// <summary>
		/// Stays null until WidthExpression evaluates. A later failed evaluation leaves the
		/// previous value unchanged.
		/// </summary>
		public int? FixedWidth;

		public int? FixedHeight;

		public abstract void Paint(global::System.Drawing.Graphics graphics, int pass);

		/// <summary>
		/// Either side being positive is enough, so a 0 by 20 rectangle counts as having area.
		/// </summary>
		public bool HasArea()
		{
			return Bounds.Width > 0 || Bounds.Height > 0;
		}

		/// <summary>
		/// Only the expressions are handled here, and each one independently. Subclasses call this
		/// first and then compute their own PreferredSize.
		/// </summary>
		public virtual void Measure(global::System.Drawing.Graphics graphics, int pass, global::System.Collections.Generic.Dictionary<string, double> variables, global::System.Collections.Generic.Dictionary<string, global::CellGridForm.TextStyle> styles)
		{
			if (!string.IsNullOrEmpty(WidthExpression) && global::CellGridForm.ExpressionEvaluator.TryEvaluate(WidthExpression, variables, out var width))
			{
				// Math.Round rounds halves to even by default, so 2.5 becomes 2 and 3.5 becomes 4.
				FixedWidth = (int?)global::System.Math.Round(width);
			}
			if (!string.IsNullOrEmpty(HeightExpression) && global::CellGridForm.ExpressionEvaluator.TryEvaluate(HeightExpression, variables, out var height))
			{
				FixedHeight = (int?)global::System.Math.Round(height);
			}
		}

		/// <summary>
		/// Chooses one base colour by scheme. Any scheme not listed, including disabled, falls back
		/// to the first colour. The colours are parsed again on every call.
		/// </summary>
		protected static void GetColors(global::CellGridForm.ColorScheme scheme, bool filled, out global::System.Drawing.Color fill, out global::System.Drawing.Color stroke, out global::System.Drawing.Color text)
		{
			global::System.Drawing.Color baseColor = global::System.Drawing.ColorTranslator.FromHtml("#94a3b8");
			global::System.Drawing.Color primary = global::System.Drawing.ColorTranslator.FromHtml("#6d5efc");
			global::System.Drawing.Color info = global::System.Drawing.ColorTranslator.FromHtml("#2bb5ff");
			global::System.Drawing.Color accent = global::System.Drawing.ColorTranslator.FromHtml("#22d3ee");
			global::System.Drawing.Color success = global::System.Drawing.ColorTranslator.FromHtml("#22c55e");
			global::System.Drawing.Color danger = global::System.Drawing.ColorTranslator.FromHtml("#ef4444");
			global::System.Drawing.Color warning = global::System.Drawing.ColorTranslator.FromHtml("#f59e0b");
			global::System.Drawing.Color highlight = global::System.Drawing.ColorTranslator.FromHtml("#7c5cff");
			global::System.Drawing.Color color = scheme switch
			{
				global::CellGridForm.ColorScheme.primary => primary,
				global::CellGridForm.ColorScheme.info => info,
				global::CellGridForm.ColorScheme.accent => accent,
				global::CellGridForm.ColorScheme.success => success,
				global::CellGridForm.ColorScheme.danger => danger,
				global::CellGridForm.ColorScheme.warning => warning,
				global::CellGridForm.ColorScheme.highlight => highlight,
				_ => baseColor,
			};
			// A filled style uses the scheme colour for both fill and outline, so the border
			// cannot be seen against the fill.
			if (filled)
			{
				fill = color;
				stroke = color;
				global::System.Drawing.Color textColor;
				// Success and warning get black text and every other scheme gets white, to keep
				// text readable on those fills.
				switch (scheme)
				{
				case global::CellGridForm.ColorScheme.success:
				case global::CellGridForm.ColorScheme.warning:
					textColor = global::System.Drawing.Color.Black;
					break;
				default:
					textColor = global::System.Drawing.Color.White;
					break;
				}
				text = textColor;
			}
			else
			{
				// An outlined style draws only the stroke and the text in the scheme colour, over
				// a transparent fill.
				fill = global::System.Drawing.Color.Transparent;
				stroke = color;
				text = color;
			}
		}

		/// <summary>
		/// Builds the outline that both the fill and the stroke follow, so the two always share the
		/// same shape.
		/// </summary>
		protected static global::System.Drawing.Drawing2D.GraphicsPath CreateRoundedPath(global::System.Drawing.Rectangle rect, int radius)
		{
			global::System.Drawing.Drawing2D.GraphicsPath path = new global::System.Drawing.Drawing2D.GraphicsPath();
			// A zero or negative radius gives square corners instead of arcs of size zero.
			if (radius <= 0)
			{
				path.AddRectangle(rect);
				return path;
			}
			// The four 90-degree arcs go clockwise from the top-left corner. Each arc's bounding
			// square is diameter wide, so a radius of 10 gives 20-pixel corner squares.
			int diameter = radius * 2;
			path.AddArc(rect.Left, rect.Top, diameter, diameter, 180f, 90f);
			path.AddArc(rect.Right - diameter, rect.Top, diameter, diameter, 270f, 90f);
			path.AddArc(rect.Right - diameter, rect.Bottom - diameter, diameter, diameter, 0f, 90f);
			path.AddArc(rect.Left, rect.Bottom - diameter, diameter, diameter, 90f, 90f);
			// CloseFigure draws the last straight edge back to the start; the other straight edges
			// come from the path joining one arc to the next.
			path.CloseFigure();
			return path;
		}
	}

	/// <summary>
	/// A single rounded box with centred text. Its colours come from the explicit colour fields
	/// first and from Variant for any that are left Empty.
	/// </summary>
	private sealed class ButtonElement : global::CellGridForm.Element
	{
		public string Text;

		/// <summary>
		/// With disabled and no explicit colours, GetColors returns its fallback colour.
		/// </summary>
		public global::CellGridForm.ColorScheme Variant = global::CellGridForm.ColorScheme.disabled;

		public bool FillEnabled = true;

		public int CornerRadius = 10;

		public int StrokeWidth = 2;

		public global::System.Drawing.Color FillColor = global::System.Drawing.Color.Empty;

		public global::System.Drawing.Color StrokeColor = global::System.Drawing.Color.Empty;

		public global::System.Drawing.Color TextColor = global::System.Drawing.Color.Empty;

		public int MinWidth;

		public int MinHeight;

		public bool IsFilled;

		private bool highlighted;

		public bool IsHighlighted()
		{
			return highlighted;
		}

		public void SetHighlighted(bool value)
		{
			highlighted = value;
		}

		public override void Measure(global::System.Drawing.Graphics graphics, int pass, global::System.Collections.Generic.Dictionary<string, double> variables, global::System.Collections.Generic.Dictionary<string, global::CellGridForm.TextStyle> styles)
		{
			base.Measure(graphics, pass, variables, styles);
			// PreferredSize depends only on the minimums, with floors of 64 by 24, so MinWidth 40
			// still measures 64 wide. The fixed sizes set by the base call do not change it.
			int width = global::System.Math.Max(MinWidth, 64);
			int height = global::System.Math.Max(MinHeight, 24);
			PreferredSize = new global::System.Drawing.Size(width, height);
		}

		public override void Paint(global::System.Drawing.Graphics graphics, int pass)
		{
			global::System.Drawing.Rectangle bounds = Bounds;
			string text = Text ?? string.Empty;
			bool fill = FillEnabled;
			// A radius of -1 means half the height, which gives pill ends, for example a radius of
			// 15 for a 30-pixel-tall button.
			int radius = ((CornerRadius == -1) ? (bounds.Height / 2) : CornerRadius);
			int strokeWidth = global::System.Math.Max(1, StrokeWidth);
			global::System.Drawing.Color fillColor = FillColor;
			global::System.Drawing.Color strokeColor = StrokeColor;
			global::System.Drawing.Color textColor = TextColor;
			// Only colours that are Empty take scheme defaults, so an explicit Transparent is kept
			// as given.
			if (fillColor.IsEmpty || strokeColor.IsEmpty || textColor.IsEmpty)
			{
				global::CellGridForm.Element.GetColors(Variant, fill, out var defaultFill, out var defaultStroke, out var defaultText);
				if (fillColor.IsEmpty)
				{
					fillColor = defaultFill;
				}
				if (strokeColor.IsEmpty)
				{
					strokeColor = defaultStroke;
				}
				if (textColor.IsEmpty)
				{
					textColor = defaultText;
				}
			}
			// The caller's Graphics settings are saved here and restored after the shape is drawn,
			// so later elements drawn with the same Graphics are not affected.
			global::System.Drawing.Drawing2D.SmoothingMode oldSmoothing = graphics.SmoothingMode;
			global::System.Drawing.Drawing2D.PixelOffsetMode oldPixelOffset = graphics.PixelOffsetMode;
			global::System.Drawing.Drawing2D.CompositingQuality oldCompositing = graphics.CompositingQuality;
			graphics.SmoothingMode = global::System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			graphics.PixelOffsetMode = global::System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
			graphics.CompositingQuality = global::System.Drawing.Drawing2D.CompositingQuality.HighQuality;
			using (global::System.Drawing.Drawing2D.GraphicsPath path = global::CellGridForm.Element.CreateRoundedPath(bounds, radius))
			{
				// A fill with alpha zero is skipped, since drawing it would change nothing.
				if (fill && fillColor.A > 0)
				{
					using (global::System.Drawing.SolidBrush fillBrush = new global::System.Drawing.SolidBrush(fillColor))
					{
						graphics.FillPath(fillBrush, path);
					}
				}
				using (global::System.Drawing.Pen pen = new global::System.Drawing.Pen(strokeColor, strokeWidth))
				{
					pen.LineJoin = global::System.Drawing.Drawing2D.LineJoin.Round;
					// An inset pen keeps the whole stroke width inside the path, so the border
					// does not go past Bounds.
					pen.Alignment = global::System.Drawing.Drawing2D.PenAlignment.Inset;
					graphics.DrawPath(pen, path);
				}
			}
			// Settings are restored before the text is drawn; text quality is controlled
			// separately through TextRenderingHint.
			graphics.SmoothingMode = oldSmoothing;
			graphics.PixelOffsetMode = oldPixelOffset;
			graphics.CompositingQuality = oldCompositing;
			global::System.Drawing.Text.TextRenderingHint oldHint = graphics.TextRenderingHint;
			graphics.TextRenderingHint = global::System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
			// The text is centred in Bounds both ways. NoClip lets long text draw past the box
			// rather than be cut off, and Style must be set or reading Style.Font throws.
			using (global::System.Drawing.StringFormat format = new global::System.Drawing.StringFormat(global::System.Drawing.StringFormatFlags.NoClip))
			{
				format.Alignment = global::System.Drawing.StringAlignment.Center;
				format.LineAlignment = global::System.Drawing.StringAlignment.Center;
				using (global::System.Drawing.SolidBrush textBrush = new global::System.Drawing.SolidBrush(textColor))
				{
					graphics.DrawString(text ?? string.Empty, Style.Font, textBrush, bounds, format);
				}
			}
			graphics.TextRenderingHint = oldHint;
		}
	}

	/// <summary>
	/// Owns its Font, which is disposed together with the style.
	/// </summary>
	private sealed class TextStyle : global::System.IDisposable
	{
		public readonly global::System.Drawing.Font Font;

		public readonly global::System.Drawing.Color Color;

		public TextStyle(global::System.Drawing.Font font, global::System.Drawing.Color color)
		{
			Font = font;
			Color = color;
		}

		/// <summary>
		/// Errors from disposing the font are swallowed, so disposing a style never throws.
		/// </summary>
		public void Dispose()
		{
			try
			{
				Font?.Dispose();
			}
			catch
			{
			}
		}
	}

	/// <summary>
	/// Collects table settings and then writes them into an existing GridRenderer.
	/// </summary>
	private sealed class TableBuilder
	{
		public global::CellGridForm.GridRenderer Shape;

		public string[] Labels;

		public global::System.Collections.Generic.List<string[]> Rows = new System.Collections.Generic.List<string[]>();

		public string Title;

		public global::System.Collections.Generic.Dictionary<int, global::CellGridForm.GridRenderer.CellOverride> CellStyles = new System.Collections.Generic.Dictionary<int, global::CellGridForm.GridRenderer.CellOverride>();

		public global::CellGridForm.ColorScheme Mode = global::CellGridForm.ColorScheme.disabled;

		public bool ShowBorder = true;

		public int Padding = 10;

		public int Spacing = 2;

		public global::System.Drawing.Color BorderColor = global::System.Drawing.Color.Empty;

		public global::System.Drawing.Color FillColor = global::System.Drawing.Color.Empty;

		public global::System.Drawing.Color TextColor = global::System.Drawing.Color.Empty;

		public global::System.Drawing.Color HeaderColor = global::System.Drawing.Color.Empty;

		/// <summary>
		/// Writes onto Shape itself, so the returned grid is the same object and Shape must be set
		/// or the first assignment throws. Rows and CellStyles are assigned by reference, not
		/// copied.
		/// </summary>
		public global::CellGridForm.GridRenderer Build()
		{
			global::CellGridForm.GridRenderer grid = Shape;
			grid.ColumnHeaders = Labels;
			grid.Rows = Rows;
			grid.Footer = Title;
			grid.BorderColor = HeaderColor;
			grid.ColorScheme = Mode;
			grid.FillEnabled = ShowBorder;
			grid.CornerRadius = Padding;
			grid.BorderWidth = Spacing;
			grid.FillColor = BorderColor;
			grid.BorderColor2 = FillColor;
			grid.HeaderColor = TextColor;
			grid.CellStyles = CellStyles;
			return grid;
		}
	}

	private sealed partial class GridRenderer : global::CellGridForm.Element
	{
		public int ColumnCount;

		public int[] ColumnWidths;

		public global::CellGridForm.HorizontalAlign DefaultAlignment;

		public string[] ColumnHeaders;

		public global::System.Collections.Generic.List<string[]> Rows = new System.Collections.Generic.List<string[]>();

		public string Footer;

		public global::System.Drawing.Color BorderColor = global::System.Drawing.Color.Empty;

		public global::System.Drawing.Color GridColor = global::System.Drawing.Color.White;

		public global::CellGridForm.ColorScheme ColorScheme = global::CellGridForm.ColorScheme.disabled;

		public bool FillEnabled = true;

		public int CornerRadius = 10;

		public int BorderWidth = 2;

		public global::System.Drawing.Color FillColor = global::System.Drawing.Color.Empty;

		public global::System.Drawing.Color BorderColor2 = global::System.Drawing.Color.Empty;

		public global::System.Drawing.Color HeaderColor = global::System.Drawing.Color.Empty;

		public global::System.Collections.Generic.Dictionary<int, global::CellGridForm.GridRenderer.CellOverride> CellStyles = new System.Collections.Generic.Dictionary<int, global::CellGridForm.GridRenderer.CellOverride>();

		/// <summary>
		/// A cell listed here, keyed by (row, column), is measured from its own text and MinHeight
		/// instead of from the row's string.
		/// </summary>
		public global::System.Collections.Generic.Dictionary<(int, int), global::CellGridForm.GridRenderer.CellInfo> CellLayouts = new System.Collections.Generic.Dictionary<(int, int), global::CellGridForm.GridRenderer.CellInfo>();

		/// <summary>
		/// Height is the sum of the footer, the tallest header cell and the tallest cell of each
		/// row, plus one pixel at the start and one at the end. Wrapped text is measured at its
		/// column width minus 8, and each measured line block gets 6 pixels of padding with a
		/// minimum of 18.
		/// </summary>
		public override void Measure(global::System.Drawing.Graphics graphics, int pass, global::System.Collections.Generic.Dictionary<string, double> variables, global::System.Collections.Generic.Dictionary<string, global::CellGridForm.TextStyle> styles)
		{
			base.Measure(graphics, pass, variables, styles);
			// With ColumnWidths 100 and 150 and two columns, the width is 250 + 3 = 253: one extra
			// pixel per column plus one. Without enough widths each column counts as 100, so three
			// columns give 304.
			int totalWidth = ((ColumnWidths != null && ColumnWidths.Length >= ColumnCount) ? (global::System.Linq.Enumerable.Sum(ColumnWidths) + (ColumnCount + 1)) : (ColumnCount * 100 + (ColumnCount + 1)));
			int totalHeight = 1;
			// The footer wraps across the whole table width less 8 pixels, never below 8, and is
			// centred.
			if (!string.IsNullOrEmpty(Footer))
			{
				int footerWidth = totalWidth - 8;
				TextFormatFlags footerFlags = TextFormatFlags.HorizontalCenter | TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix | TextFormatFlags.TextBoxControl;
				global::System.Drawing.Size footerSize = global::System.Windows.Forms.TextRenderer.MeasureText(graphics, Footer, Style.Font, new global::System.Drawing.Size(global::System.Math.Max(8, footerWidth), int.MaxValue), footerFlags);
				// A footer measuring 15 pixels high takes 21 pixels; one measuring 10 high is
				// raised to the 18-pixel minimum.
				int footerHeight = global::System.Math.Max(18, footerSize.Height + 6);
				totalHeight += footerHeight;
			}
			if (ColumnHeaders != null && ColumnHeaders.Length == ColumnCount)
			{
				int headerHeight = 0;
				for (int column = 0; column < ColumnCount; column++)
				{
					int columnWidth = ((ColumnWidths != null && ColumnWidths.Length >= ColumnCount) ? ColumnWidths[column] : 100);
					global::System.Drawing.Font baseFont = GetHeaderStyle(column).Font;
					global::System.Drawing.Font headerFont = baseFont;
					// Headers are measured in bold, because bold text can wrap onto more lines
					// than the regular weight.
					if ((headerFont.Style & global::System.Drawing.FontStyle.Bold) == 0)
					{
						headerFont = new global::System.Drawing.Font(baseFont, baseFont.Style | global::System.Drawing.FontStyle.Bold);
					}
					try
					{
						TextFormatFlags headerFlags = TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix | TextFormatFlags.TextBoxControl;
						global::System.Drawing.Size headerSize = global::System.Windows.Forms.TextRenderer.MeasureText(graphics, ColumnHeaders[column] ?? string.Empty, headerFont, new global::System.Drawing.Size(columnWidth - 8, int.MaxValue), headerFlags);
						int cellHeight = global::System.Math.Max(18, headerSize.Height + 6);
						if (headerHeight < cellHeight)
						{
							headerHeight = cellHeight;
						}
					}
					finally
					{
						// Only a font created here is disposed; the style's own font stays with
						// its TextStyle.
						if ((object)headerFont != baseFont)
						{
							headerFont.Dispose();
						}
					}
				}
				totalHeight += headerHeight;
			}
			// A null Rows list is treated as having no rows, leaving only the header and footer in
			// the height.
			int rowCount = ((Rows != null) ? Rows.Count : 0);
			for (int row = 0; row < rowCount; row++)
			{
				string[] cells = Rows[row];
				int rowHeight = 0;
				for (int column = 0; column < ColumnCount; column++)
				{
					int columnWidth = ((ColumnWidths != null && ColumnWidths.Length >= ColumnCount) ? ColumnWidths[column] : 100);
					global::CellGridForm.TextStyle cellStyle = GetHeaderStyle(column);
					global::CellGridForm.GridRenderer.CellInfo layout = null;
					// Layout cells are measured without wrapping. Their content is at least 24
					// pixels and at least MinHeight, plus 6 more, so text 15 pixels high gives
					// max(24, 23) = 24 and then 30. The continue skips normal text measurement for
					// that cell.
					if (CellLayouts != null && CellLayouts.TryGetValue((row, column), out layout))
					{
						TextFormatFlags layoutFlags = TextFormatFlags.NoPrefix | TextFormatFlags.TextBoxControl;
						global::System.Drawing.Size layoutSize = global::System.Windows.Forms.TextRenderer.MeasureText(graphics, layout.Text ?? string.Empty, cellStyle.Font, new global::System.Drawing.Size(int.MaxValue, int.MaxValue), layoutFlags);
						int contentHeight = global::System.Math.Max(layout.MinHeight, global::System.Math.Max(24, layoutSize.Height + 8));
						int layoutHeight = global::System.Math.Max(18, contentHeight + 6);
						if (rowHeight < layoutHeight)
						{
							rowHeight = layoutHeight;
						}
						continue;
					}
					string cellValue;
					// A row with fewer strings than columns, or a null entry, is measured as empty
					// text, which the 18-pixel minimum still covers.
					if (column >= cells.Length)
					{
						string emptyText = string.Empty;
						cellValue = emptyText;
					}
					else
					{
						string rawValue = cells[column];
						cellValue = rawValue ?? string.Empty;
					}
					string cellText = cellValue;
					TextFormatFlags cellFlags = TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix | TextFormatFlags.TextBoxControl;
					global::System.Drawing.Size cellSize = global::System.Windows.Forms.TextRenderer.MeasureText(graphics, cellText, cellStyle.Font, new global::System.Drawing.Size(columnWidth - 8, int.MaxValue), cellFlags);
					int cellHeight = global::System.Math.Max(18, cellSize.Height + 6);
					if (rowHeight < cellHeight)
					{
						rowHeight = cellHeight;
					}
				}
				// The row takes the height of its tallest cell, with a minimum of 18 even when
				// there are no columns.
				totalHeight += global::System.Math.Max(18, rowHeight);
			}
			// Two pixels are added to the width and one more to the height, and the height is
			// never less than 18.
			PreferredSize = new global::System.Drawing.Size(totalWidth + 2, global::System.Math.Max(18, totalHeight + 1));
		}
	}
}
