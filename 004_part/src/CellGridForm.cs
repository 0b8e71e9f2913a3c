/*
 * Parses a markup string into positioned elements and lays them out in a fixed-width column. It
 * paints them into a back-buffer bitmap and shows that bitmap on a child canvas, which scrolls
 * vertically by scroll bar, mouse wheel or drag. Every static ShowDialog overload ends in one that
 * localizes the markup line by line through a ResourceManager, runs the form modally, and returns
 * a result code plus a log. SaveHtmlAsPng builds the same form without showing it and writes its
 * back buffer to disk. The constructor must seed fonts and spacing before calling LoadDocument,
 * which parses, lays out, renders, rebuilds hit targets and sizes the form at once. The mouse
 * handlers and the canvas paint handler share the hover state: the highlighted button, the hovered
 * click region and its rectangle.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

internal sealed partial class CellGridForm : Form
{
	private readonly CanvasPanel canvas;

	private bool isInitialized;

	/// <summary>
	/// Named text styles, matched case-insensitively; the constructor seeds two, and Dispose
	/// disposes every stored style.
	/// </summary>
	private readonly Dictionary<string, TextStyle> fontsByName = new Dictionary<string, TextStyle>(StringComparer.OrdinalIgnoreCase);

	private string sourceHtml;

	/// <summary>
	/// Named spacing values, matched case-insensitively; the constructor seeds three of them.
	/// </summary>
	private readonly Dictionary<string, double> lowerEdgesByName = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase);

	private readonly List<Element> elements = new List<Element>();

	private readonly Dictionary<string, Element> elementsById = new Dictionary<string, Element>(StringComparer.OrdinalIgnoreCase);

	private HorizontalAlign? defaultAlignment;

	private Padding contentPadding = new Padding(16, 16, 16, 16);

	private int columnWidth = 600;

	/// <summary>
	/// When nonzero, ShowDialog returns this value instead of the code it maps from the
	/// DialogResult.
	/// </summary>
	private int resultCode;

	private Color backColor = Color.White;

	private Color? backColor2;

	private readonly Dictionary<int, Color> colorOverrides = new Dictionary<int, Color>();

	private readonly DialogOptions options;

	/// <summary>
	/// Rendered page bitmap; SaveHtmlAsPng clones it to write the PNG, and Dispose releases it.
	/// </summary>
	private Bitmap backBuffer;

	public bool closeOnClick;

	private string pageTitle;

	private Padding contentPadding2 = Padding.Empty;

	private readonly VScrollBar scrollBar;

	/// <summary>
	/// Vertical scroll position in pixels, added to mouse Y to turn canvas coordinates into page
	/// coordinates.
	/// </summary>
	private int scrollOffset;

	private int contentHeight;

	private bool traceEnabled;

	private int contentWidth;

	private int contentHeight2;

	private int extentRight;

	private int extentBottom;

	private int borderInset;

	/// <summary>
	/// Trace text that GetContent returns; ShowDialog and SaveHtmlAsPng append it to their log.
	/// </summary>
	private StringBuilder debugLog = new StringBuilder(1024);

	private int activeLinkIndex = -1;

	private readonly List<string> linkTargets = new List<string>();

	private readonly HashSet<string> reportedNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

	private bool isDragging;

	/// <summary>
	/// dragStartY holds the Y of the previous drag event; dragDelta sums the absolute movement, so
	/// a drag that goes down 2 and back up 2 still counts as 4.
	/// </summary>
	private int dragStartY;

	private int dragDelta;

	private bool dragMoved;

	private int bitmapWidth;

	private int bitmapHeight;

	private bool collectingGroup;

	private List<Element> groupItems = new List<Element>();

	private readonly List<Connector> connectors = new List<Connector>();

	private Func<string, object, bool> commandInvoker;

	private readonly List<ClickRegion> clickRegions = new List<ClickRegion>();

	/// <summary>
	/// Starts far off-screen at (-10000, -10000), so it lies outside every element and region.
	/// </summary>
	private Point lastMouseLocation = new Point(-10000, -10000);

	private ButtonElement hoveredRegion;

	private Rectangle highlightRect = Rectangle.Empty;

	private object hoveredLink;

	private bool hasHighlight;

	/// <summary>
	/// Filled once in the static constructor as a case-insensitive set.
	/// </summary>
	private static readonly HashSet<string> ignoredNames;

	private bool isDirty;

	private static readonly Regex entryPattern;

	private static readonly Regex attributePattern;

	private CellGridForm(string source)
		: this(source, DialogOptions.None)
	{
	}

	/// <summary>
	/// Sets up the borderless form, the canvas, the scroll bar and the seeded styles, then loads
	/// the document.
	/// </summary>
	private CellGridForm(string source, DialogOptions dialogOptions)
	{
		Text = StringTable.Get(-188939652);
		Font = new Font(StringTable.Get(-188939772), 11f, FontStyle.Regular, GraphicsUnit.Point);
		options = dialogOptions;
		FormBorderStyle = FormBorderStyle.None;
		ControlBox = false;
		MaximizeBox = false;
		MinimizeBox = false;
		// With autoscaling off and dimensions fixed at 96 DPI, all layout numbers stay raw pixels.
		base.AutoScaleMode = AutoScaleMode.None;
		base.AutoScaleDimensions = new SizeF(96f, 96f);
		SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, value: true);
		AutoScroll = false;
		// The canvas starts at 1 by 1 pixel, before any content has been measured.
		CanvasPanel canvasPanel = new CanvasPanel(this);
		canvasPanel.Left = 0;
		canvasPanel.Top = 0;
		canvasPanel.Width = 1;
		canvasPanel.Height = 1;
		canvasPanel.TabStop = false;
		canvas = canvasPanel;
		Controls.Add(canvas);
		canvas.MouseClick += HandleMouseClick;
		canvas.MouseMove += delegate(object sender, MouseEventArgs e)
		{
			// Hover tests run in page coordinates: the mouse at Y 40 with scrollOffset 300 tests
			// page Y 340.
			Point point = new Point(e.Location.X, e.Location.Y + scrollOffset);
			ButtonElement hoveredButton = null;
			// Scans from the end of the list, so when buttons overlap, the one added later wins.
			for (int num = elements.Count - 1; num >= 0; num--)
			{
				if (elements[num] is ButtonElement button && button.Bounds.Contains(point))
				{
					hoveredButton = button;
					break;
				}
			}
			// Highlighting changes only when the hovered button changes, and the old button is
			// unhighlighted before the new one is highlighted.
			if (hoveredButton != hoveredRegion)
			{
				if (hoveredRegion != null)
				{
					hoveredRegion.SetHighlighted(false);
				}
				hoveredRegion = hoveredButton;
				if (hoveredRegion != null)
				{
					hoveredRegion.SetHighlighted(true);
				}
			}
			object obj = null;
			Rectangle rectangle = Rectangle.Empty;
			bool flag = false;
			if (clickRegions != null && clickRegions.Count > 0)
			{
				for (int num = clickRegions.Count - 1; num >= 0; num--)
				{
					ClickRegion region = clickRegions[num];
					Rectangle regionBounds = region.bounds;
					// A region counts as hoverable only if it is enabled, has a subtitle or tag,
					// or is selected; any other region gets no hand cursor and no highlight.
					if (regionBounds.Contains(point) && (region.isEnabled || !string.IsNullOrEmpty(region.subtitle) || !string.IsNullOrEmpty(region.tag) || region.isSelected))
					{
						obj = region;
						rectangle = regionBounds;
						flag = true;
						break;
					}
				}
			}
			bool changed = obj != hoveredLink || flag != hasHighlight;
			hoveredLink = obj;
			highlightRect = rectangle;
			hasHighlight = flag;
			canvas.Cursor = (hasHighlight ? Cursors.Hand : Cursors.Default);
			// Repaints when the hovered region or highlight flag changed, and also on every move
			// while a button is hovered.
			if (changed || hoveredRegion != null)
			{
				canvas.Invalidate();
			}
		};
		canvas.MouseLeave += OnDeactivated;
		canvas.Paint += OnPaintHighlight;
		canvas.MouseEnter += HandleFocusRequest;
		canvas.MouseWheel += OnWheelScroll;
		canvas.MouseDown += OnDragStart;
		// A second MouseMove handler for drag scrolling; both handlers run on each move.
		canvas.MouseMove += delegate(object sender, MouseEventArgs e)
		{
			if (!isDragging)
			{
				return;
			}
			// The delta is measured from the previous event, and moving down scrolls up: going
			// from Y 100 to Y 110 lowers scrollOffset by 10.
			int num = e.Y - dragStartY;
			if (num != 0)
			{
				dragDelta += Math.Abs(num);
				// dragMoved turns true once the summed movement passes 3 pixels; moves of 2 and 2
				// total 4 and set it.
				if (dragDelta > 3)
				{
					dragMoved = true;
				}
				SetScrollOffset(scrollOffset - num, true);
				// Resets the reference point so the next delta is incremental rather than
				// cumulative.
				dragStartY = e.Y;
			}
		};
		canvas.MouseUp += OnDragEnd;
		canvas.Resize += HandleLayoutRefresh;
		// The scroll bar starts hidden and disabled, anchored to the right edge so it follows
		// resizing.
		VScrollBar vScrollBar = new VScrollBar();
		vScrollBar.Visible = false;
		vScrollBar.Enabled = false;
		vScrollBar.Minimum = 0;
		vScrollBar.TabStop = false;
		vScrollBar.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
		scrollBar = vScrollBar;
		Controls.Add(scrollBar);
		scrollBar.Scroll += HandleScroll;
		scrollBar.ValueChanged += HandleScrollValueChanged;
		// Seeds two named styles: 14-point bold and 9.5-point regular, in dark greys.
		fontsByName[StringTable.Get(-188969348)] = new TextStyle(new Font(StringTable.Get(-188939772), 14f, FontStyle.Bold), Color.FromArgb(17, 17, 17));
		fontsByName[StringTable.Get(-188960718)] = new TextStyle(new Font(StringTable.Get(-188939772), 9.5f, FontStyle.Regular), Color.FromArgb(34, 34, 34));
		lowerEdgesByName[StringTable.Get(-188939670)] = 20.0;
		lowerEdgesByName[StringTable.Get(-188939689)] = 20.0;
		lowerEdgesByName[StringTable.Get(-188939708)] = 8.0;
		// A null source becomes empty; LoadDocument runs last because it reads the styles and
		// spacing seeded above.
		sourceHtml = source ?? string.Empty;
		LoadDocument();
	}

	/// <summary>
	/// Builds the case-insensitive name set and the two case-insensitive patterns once for the
	/// whole type.
	/// </summary>
	static CellGridForm()
	{
		HashSet<string> hashSet = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		hashSet.Add(StringTable.Get(-188939856));
		hashSet.Add(StringTable.Get(-188939847));
		hashSet.Add(StringTable.Get(-188939862));
		hashSet.Add(StringTable.Get(-188939880));
		hashSet.Add(StringTable.Get(-188939896));
		hashSet.Add(StringTable.Get(-188939785));
		hashSet.Add(StringTable.Get(-188939805));
		hashSet.Add(StringTable.Get(-188939794));
		hashSet.Add(StringTable.Get(-188939815));
		hashSet.Add(StringTable.Get(-188939833));
		hashSet.Add(StringTable.Get(-188939981));
		hashSet.Add(StringTable.Get(-188939969));
		hashSet.Add(StringTable.Get(-188939988));
		hashSet.Add(StringTable.Get(-188940008));
		hashSet.Add(StringTable.Get(-188940029));
		hashSet.Add(StringTable.Get(-188939918));
		hashSet.Add(StringTable.Get(-188939936));
		hashSet.Add(StringTable.Get(-188939923));
		hashSet.Add(StringTable.Get(-188939942));
		hashSet.Add(StringTable.Get(-188886558));
		hashSet.Add(StringTable.Get(-188939960));
		hashSet.Add(StringTable.Get(-188939661));
		hashSet.Add(StringTable.Get(-188940105));
		hashSet.Add(StringTable.Get(-188940127));
		hashSet.Add(StringTable.Get(-188940115));
		hashSet.Add(StringTable.Get(-188940131));
		hashSet.Add(StringTable.Get(-188940147));
		hashSet.Add(StringTable.Get(-188940063));
		hashSet.Add(StringTable.Get(-188940079));
		hashSet.Add(StringTable.Get(-188940088));
		hashSet.Add(StringTable.Get(-188940227));
		hashSet.Add(StringTable.Get(-188940270));
		ignoredNames = hashSet;
		entryPattern = new Regex(StringTable.Get(-188940286), RegexOptions.IgnoreCase);
		attributePattern = new Regex(StringTable.Get(-188940220), RegexOptions.IgnoreCase);
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			// Each style is disposed inside its own try, so one failing disposal does not stop the
			// rest.
			try
			{
				foreach (KeyValuePair<string, TextStyle> item in fontsByName)
				{
					try
					{
						item.Value?.Dispose();
					}
					catch
					{
					}
				}
			}
			catch
			{
			}
			if (backBuffer != null)
			{
				backBuffer.Dispose();
			}
			if (canvas != null)
			{
				canvas.Dispose();
			}
			// Image elements own their bitmaps, so those are disposed along with the form.
			foreach (Element element in elements.OfType<ImageElement>())
			{
				try
				{
					(element as ImageElement)?.image?.Dispose();
				}
				catch
				{
				}
			}
		}
		base.Dispose(disposing);
	}

	public static int ShowDialog(IWin32Window owner, string markup)
	{
		return ShowDialog(owner, markup, DialogOptions.None);
	}

	public static int ShowDialog(IWin32Window owner, string markup, DialogOptions dialogOptions)
	{
		string log;
		return ShowDialog(owner, markup, dialogOptions, out log);
	}

	public static int ShowDialog(IWin32Window owner, string markup, out string log)
	{
		return ShowDialog(owner, markup, DialogOptions.None, out log);
	}

	public static int ShowDialog(IWin32Window owner, string markup, DialogOptions dialogOptions, out string log)
	{
		return ShowDialog(owner, markup, null, dialogOptions, out log);
	}

	public static int ShowDialog(IWin32Window owner, string markup, ResourceManager resources, out string log)
	{
		return ShowDialog(owner, markup, resources, DialogOptions.None, out log);
	}

	/// <summary>
	/// Localizes here, then passes null resources onward, so the next overload's LocalizeMarkup
	/// returns the text unchanged instead of translating it twice.
	/// </summary>
	public static int ShowDialog(IWin32Window owner, string markup, ResourceManager resources, DialogOptions dialogOptions, out string log)
	{
		string localized = LocalizeMarkup(markup, resources);
		return ShowDialog(owner, localized, null, null, dialogOptions, out log);
	}

	public static int ShowDialog(IWin32Window owner, string markup, ResourceManager resources, Func<string, object, bool> invoker, out string log)
	{
		return ShowDialog(owner, markup, resources, invoker, DialogOptions.None, out log);
	}

	public static int ShowDialog(IWin32Window owner, string markup, ResourceManager resources, Func<string, object, bool> invoker, DialogOptions dialogOptions, out string log)
	{
		// The constructor already parses, lays out and renders the localized markup before the
		// form is shown.
		CellGridForm form = new CellGridForm(LocalizeMarkup(markup, resources), dialogOptions);
		try
		{
			WaitWindowManager.Reset();
			form.commandInvoker = invoker;
			// Centers on the owner when one is given, otherwise on the screen.
			form.StartPosition = ((owner == null) ? FormStartPosition.CenterScreen : FormStartPosition.CenterParent);
			form.ShowInTaskbar = false;
			DialogResult dialogResult = ((owner == null) ? form.ShowDialog() : form.ShowDialog(owner));
			// The log holds the markup as passed in, before localization, followed by the trace.
			log = StringTable.Get(-188936314) + Environment.NewLine + Environment.NewLine + markup + Environment.NewLine + form.GetContent();
			// A nonzero resultCode wins; otherwise OK maps to 1 and any other result to 0, so
			// closing with Cancel and resultCode 0 returns 0.
			return (form.resultCode != 0) ? form.resultCode : ((dialogResult == DialogResult.OK) ? 1 : 0);
		}
		finally
		{
			// Disposing in finally releases the fonts, buffer and images even if showing the form
			// throws.
			form.Dispose();
		}
	}

	/// <summary>
	/// Renders without showing the form; returns false with the exception message in error on any
	/// failure.
	/// </summary>
	public static bool SaveHtmlAsPng(string markup, ResourceManager resources, DialogOptions dialogOptions, string path, out string log, out string error)
	{
		log = string.Empty;
		error = string.Empty;
		string text = markup ?? string.Empty;
		try
		{
			using (CellGridForm form = new CellGridForm(LocalizeMarkup(text, resources), dialogOptions))
			{
				// The constructor normally leaves a rendered buffer; RenderBitmap is called only
				// when it is missing or has zero size.
				if (form.backBuffer == null || form.backBuffer.Width <= 0 || form.backBuffer.Height <= 0)
				{
					form.RenderBitmap();
				}
				// For a bare file name the directory name is empty, so no directory is created.
				string directoryName = Path.GetDirectoryName(path);
				if (!string.IsNullOrEmpty(directoryName))
				{
					Directory.CreateDirectory(directoryName);
				}
				// Clones to 32-bit ARGB before saving, so the PNG keeps an alpha channel whatever
				// the buffer's own format.
				using (Bitmap bitmap = form.backBuffer.Clone(new Rectangle(0, 0, form.backBuffer.Width, form.backBuffer.Height), PixelFormat.Format32bppArgb))
				{
					bitmap.Save(path, ImageFormat.Png);
				}
				log = StringTable.Get(-188936314) + Environment.NewLine + Environment.NewLine + text + Environment.NewLine + form.GetContent();
				return true;
			}
		}
		catch (Exception ex)
		{
			error = ex.Message;
			log = StringTable.Get(-188936314) + Environment.NewLine + Environment.NewLine + text + Environment.NewLine + StringTable.Get(-188941343) + ex;
			return false;
		}
	}

	private string GetContent()
	{
		return debugLog.ToString();
	}

	private static string EscapeQuotes(string value)
	{
		// Null input yields an empty string rather than null.
		return value?.Replace(StringTable.Get(-188891616), StringTable.Get(-188929246)) ?? string.Empty;
	}

	/// <summary>
	/// Replaces the text between the last two double quotes: in a line ending a="old"&gt; the value
	/// old becomes the new escaped value. With fewer than two quotes, or only one quote at index 0,
	/// it appends a new quoted value to the right-trimmed line instead.
	/// </summary>
	private static string SetAttributeValue(string line, string value)
	{
		int num = line.LastIndexOf('"');
		int num2 = ((num > 0) ? line.LastIndexOf('"', num - 1) : (-1));
		string replacement = EscapeQuotes(value);
		if (num2 >= 0 && num > num2)
		{
			return line.Substring(0, num2 + 1) + replacement + line.Substring(num);
		}
		return line.TrimEnd(Array.Empty<char>()) + StringTable.Get(-188936198) + replacement + StringTable.Get(-188891616);
	}

	/// <summary>
	/// Rewrites only the first match of the named entry; if there is none, it appends the entry to
	/// the right-trimmed line. The name goes into the pattern unescaped.
	/// </summary>
	private static string SetStyleValue(string line, string name, string value)
	{
		Regex regex = new Regex(StringTable.Get(-188939430) + name + StringTable.Get(-188936221), RegexOptions.IgnoreCase);
		string replacement = EscapeQuotes(value);
		if (regex.IsMatch(line))
		{
			return regex.Replace(line, name + StringTable.Get(-188936400) + replacement + StringTable.Get(-188891616), 1);
		}
		return line.TrimEnd(Array.Empty<char>()) + StringTable.Get(-188954748) + name + StringTable.Get(-188936400) + replacement + StringTable.Get(-188891616);
	}

	/// <summary>
	/// Returns the named group of the first match, or null when the line has no such entry.
	/// </summary>
	private static string ExtractValue(string line, string name)
	{
		Match match = Regex.Match(line, StringTable.Get(-188939430) + name + StringTable.Get(-188936391), RegexOptions.IgnoreCase);
		if (!match.Success)
		{
			return null;
		}
		return match.Groups[StringTable.Get(-188936327)].Value;
	}

	private static string ReplaceTokens(string text, Func<string, string> resolver)
	{
		PlaceholderFormatter formatter = new PlaceholderFormatter();
		formatter.ValueResolver = resolver;
		// Each token match is passed to the formatter, which builds its replacement with the given
		// resolver.
		return Regex.Replace(text, StringTable.Get(-188936351), formatter.Evaluate);
	}

	/// <summary>
	/// Translates markup line by line through the resource manager with the current UI culture;
	/// blank markup or null resources return the input unchanged.
	/// </summary>
	private static string LocalizeMarkup(string markup, ResourceManager resources)
	{
		LocalizedStrings localizedStrings = new LocalizedStrings();
		localizedStrings.resourceManager = resources;
		if (string.IsNullOrWhiteSpace(markup) || localizedStrings.resourceManager == null)
		{
			return markup;
		}
		localizedStrings.culture = CultureInfo.CurrentUICulture;
		Func<string, string> translate = localizedStrings.GetString;
		// Line endings are normalized before splitting on newline and joined again with
		// Environment.NewLine, so the output uses the platform line ending.
		string[] array = markup.Replace(StringTable.Get(-188947893), StringTable.Get(-188953842)).Split(new char[1] { '\n' });
		for (int i = 0; i < array.Length; i++)
		{
			// Token replacement runs on every line before any attribute rewrite, and the rewrites
			// read the already-replaced line.
			string line = (array[i] = ReplaceTokens(array[i], translate));
			Func<string, bool> contains = new LineContext
			{
				Source = line
			}.Matches;
			// Checks run in a fixed order, and the first branch that finds a value rewrites the
			// line and skips the rest, so each line gets at most one attribute or style rewrite.
			if (contains(StringTable.Get(-188939805)))
			{
				// The first key is tried before a shared fallback key, which several branches
				// below also use.
				string text2 = ExtractValue(line, StringTable.Get(-188936362)) ?? ExtractValue(line, StringTable.Get(-188936380));
				if (text2 != null)
				{
					array[i] = SetAttributeValue(line, translate(text2));
					continue;
				}
			}
			if (contains(StringTable.Get(-188939794)))
			{
				string text2 = ExtractValue(line, StringTable.Get(-188936370)) ?? ExtractValue(line, StringTable.Get(-188936380));
				if (text2 != null)
				{
					array[i] = SetAttributeValue(line, translate(text2));
					continue;
				}
			}
			if (contains(StringTable.Get(-188939815)))
			{
				string text2 = ExtractValue(line, StringTable.Get(-188936516));
				if (text2 != null)
				{
					array[i] = SetStyleValue(line, StringTable.Get(-188947994), translate(text2));
					continue;
				}
			}
			if (contains(StringTable.Get(-188939988)) || contains(StringTable.Get(-188940008)) || contains(StringTable.Get(-188939969)))
			{
				string text2 = ExtractValue(line, StringTable.Get(-188936533)) ?? ExtractValue(line, StringTable.Get(-188936550)) ?? ExtractValue(line, StringTable.Get(-188936380));
				if (text2 != null)
				{
					array[i] = SetAttributeValue(line, translate(text2));
					continue;
				}
			}
			// Last branch, so it needs no continue.
			if (contains(StringTable.Get(-188939942)))
			{
				string text2 = ExtractValue(line, StringTable.Get(-188936568)) ?? ExtractValue(line, StringTable.Get(-188936380));
				if (text2 != null)
				{
					array[i] = SetAttributeValue(line, translate(text2));
				}
			}
		}
		return string.Join(Environment.NewLine, array);
	}

	/// <summary>
	/// Marked Conditional, so calls to it are compiled out of builds without DEBUG defined.
	/// </summary>
	[Conditional("DEBUG")]
	private void DebugLog(string category, string message, string detail)
	{
		if (!traceEnabled)
		{
			return;
		}
		_ = canvas?.Width;
		CanvasPanel panel = canvas;
		_ = ((panel == null) ? 0 : panel.Height);
		_ = backBuffer?.Width;
		_ = backBuffer?.Height;
	}

	/// <summary>
	/// If no line is recognized as markup, the whole source is shown as one plain text block;
	/// otherwise the full pipeline runs in this order.
	/// </summary>
	private void LoadDocument()
	{
		List<string> list = SplitLines(sourceHtml);
		if (!list.Any(IsHtmlLine))
		{
			AddTextBlock(sourceHtml);
			return;
		}
		ParseDocument(list);
		LayoutElements();
		RenderCanvas();
		RebuildHitTargets();
		FitToContent();
	}

	/// <summary>
	/// Shows plain text in one left-aligned column on white, using the seeded regular style and a
	/// width capped at columnWidth (600 by default). It then runs the same layout, render,
	/// hit-target and fit steps as LoadDocument.
	/// </summary>
	private void AddTextBlock(string text)
	{
		backColor = Color.White;
		TextStyle style = fontsByName[StringTable.Get(-188960718)];
		ColumnElement column = new ColumnElement();
		column.Style = style;
		// Null text is replaced by a fixed table string, so the column always has text.
		column.Text = text ?? StringTable.Get(-188954748);
		column.maxWidth = columnWidth;
		column.WidthExpression = StringTable.Get(-188939670);
		column.HeightExpression = StringTable.Get(-188939689);
		column.Anchor = HorizontalAlign.Left;
		elements.Add(column);
		LayoutElements();
		RenderCanvas();
		RebuildHitTargets();
		FitToContent();
	}
}
