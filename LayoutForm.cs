/*
 * Shows a borderless modal dialog that lays out markup text as blocks on a canvas, or renders the
 * same content off-screen and saves it as a PNG. Text first goes through Localize, which expands
 * tokens and swaps keyed arguments for resource strings in the current UI culture. The constructor
 * then builds the canvas and scroll bar, seeds default styles and metrics, and calls Load, which
 * parses markup, or wraps plain text, before running the layout and render passes. The canvas
 * mouse handlers share the drag, hover and scroll fields. Show returns a result code and a log,
 * and TryExportPng reuses the constructor without showing the form.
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

internal sealed partial class LayoutForm : Form
{
    /// <summary>
    /// Receives every mouse and paint event for the content; it is built with a reference back to
    /// this form.
    /// </summary>
    private readonly BitmapPanel canvas;
    private bool hideHint;
    private string sourceText;
    private TextAlignment? alignment;
    private int resultCode;
    private Color? accentColor;
    private readonly DialogOptions options;
    /// <summary>
    /// Image of the rendered content; TryExportPng clones it to save, and Dispose releases it.
    /// </summary>
    private Bitmap backBuffer;
    public bool keepOpen;
    private string lastText;
    private readonly VScrollBar scrollBar;
    private int scrollOffset;
    private int contentWidth;
    private bool debugEnabled;
    private int contentWidth2;
    private int contentHeight;
    private int extentRight;
    private int extentBottom;
    private int borderWidth;
    /// <summary>
    /// Drag state is set by a left-button MouseDown on the canvas; while dragging is true, the
    /// MouseLeave handler leaves hover state alone.
    /// </summary>
    private bool dragging;
    private int dragStartY;
    private int dragDelta;
    private bool dragMoved;
    private int hoverIndex;
    private int layoutHeight;
    private bool inGroup;
    private Func<string, object, bool> externalHandler;
    private ActiveLink activeLink;
    private object hoverTarget;
    private bool hasHover;
    private bool isPainting;

    /// <summary>
    /// Case-insensitive; the constructor adds a 14pt bold style and a 9.5pt regular style,
    /// LoadPlain needs the second one, and Dispose disposes every value.
    /// </summary>
    private readonly Dictionary<string, TextStyle> namedStyles = new Dictionary<string, TextStyle>(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// The constructor seeds three entries (20, 20 and 8); LoadPlain uses the first two keys as the
    /// box's width and height expressions.
    /// </summary>
    private readonly Dictionary<string, double> metrics = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase);
    private readonly List<Block> blocks = new List<Block>();
    private readonly Dictionary<string, Block> blocksByName = new Dictionary<string, Block>(StringComparer.OrdinalIgnoreCase);
    private Padding padding = new Padding(16, 16, 16, 16);
    private int columnWidth = 600;
    private Color backgroundColor = Color.White;
    private readonly Dictionary<int, Color> colorPalette = new Dictionary<int, Color>();
    private Padding cellPadding = Padding.Empty;
    /// <summary>
    /// GetText returns this buffer, and its contents end every log built by Show and TryExportPng.
    /// </summary>
    private StringBuilder debugLog = new StringBuilder(1024);
    private int borderSetting = -1;
    private readonly List<string> errorMessages = new List<string>();
    private readonly HashSet<string> reportedCodes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
    private List<Block> groupItems = new List<Block>();
    private readonly List<ElementGroup> groups = new List<ElementGroup>();
    private readonly List<HitRegion> hitRegions = new List<HitRegion>();
    /// <summary>
    /// Starts far outside any canvas coordinate, so no real mouse position can equal it before the
    /// first move.
    /// </summary>
    private Point lastMouseLocation = new Point(-10000, -10000);
    private Rectangle hoverBounds = Rectangle.Empty;

    /// <summary>
    /// Fixed case-insensitive keyword set; several of its entries are the same words Localize tests
    /// with ContainsWord.
    /// </summary>
    private static readonly HashSet<string> keywords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
    {
        ObfuscatedStringCache.GetString(667365571), ObfuscatedStringCache.GetString(667365588), ObfuscatedStringCache.GetString(667365605),
        ObfuscatedStringCache.GetString(667365611), ObfuscatedStringCache.GetString(667365627), ObfuscatedStringCache.GetString(667365642),
        ObfuscatedStringCache.GetString(667365662), ObfuscatedStringCache.GetString(667365665), ObfuscatedStringCache.GetString(667365684),
        ObfuscatedStringCache.GetString(667365690), ObfuscatedStringCache.GetString(667365710), ObfuscatedStringCache.GetString(667365714),
        ObfuscatedStringCache.GetString(667365735), ObfuscatedStringCache.GetString(667365739), ObfuscatedStringCache.GetString(667365758),
        ObfuscatedStringCache.GetString(667365773), ObfuscatedStringCache.GetString(667365779), ObfuscatedStringCache.GetString(667365792),
        ObfuscatedStringCache.GetString(667365813), ObfuscatedStringCache.GetString(667385855), ObfuscatedStringCache.GetString(667365819),
        ObfuscatedStringCache.GetString(667365499), ObfuscatedStringCache.GetString(667365834), ObfuscatedStringCache.GetString(667365852),
        ObfuscatedStringCache.GetString(667365856), ObfuscatedStringCache.GetString(667365872), ObfuscatedStringCache.GetString(667365888),
        ObfuscatedStringCache.GetString(667365916), ObfuscatedStringCache.GetString(667365932), ObfuscatedStringCache.GetString(667365947),
        ObfuscatedStringCache.GetString(667365968), ObfuscatedStringCache.GetString(667365997)
    };

    /// <summary>
    /// Both patterns are built once and shared by all instances, matching case-insensitively.
    /// </summary>
    private static readonly Regex cellRegex = new Regex(ObfuscatedStringCache.GetString(667366013), RegexOptions.IgnoreCase);
    private static readonly Regex attributeRegex = new Regex(ObfuscatedStringCache.GetString(667366079), RegexOptions.IgnoreCase);

    /// <summary>
    /// Uses default(DialogOptions) when no options are passed.
    /// </summary>
    private LayoutForm(string text) : this(text, default(DialogOptions))
    {
    }

    private LayoutForm(string text, DialogOptions dialogOptions)
    {
        this.Text = ObfuscatedStringCache.GetString(667365516);
        this.Font = new Font(ObfuscatedStringCache.GetString(667365492), 11f, FontStyle.Regular, GraphicsUnit.Point);
        options = dialogOptions;
        // The window has no title bar, control box, or minimize and maximize buttons.
        FormBorderStyle = FormBorderStyle.None;
        ControlBox = false;
        MaximizeBox = false;
        MinimizeBox = false;
        // Automatic scaling is off and the base is fixed at 96 DPI, so layout sizes are used as
        // raw pixels.
        this.AutoScaleMode = AutoScaleMode.None;
        this.AutoScaleDimensions = new SizeF(96f, 96f);
        // All painting goes through user code with double buffering, which avoids flicker when the
        // canvas is invalidated on hover.
        this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        this.AutoScroll = false;

        // The canvas starts at 1x1; its Resize event calls OnLayoutChanged once it is given a real
        // size.
        canvas = new BitmapPanel(this) { Left = 0, Top = 0, Width = 1, Height = 1, TabStop = false };
        this.Controls.Add(canvas);
        canvas.MouseClick += HandleClick;
        canvas.MouseMove += UpdateHover;
        // Skipped during a drag because the canvas holds capture; it repaints only if a link,
        // target or hover flag was active, so leaving an idle canvas causes no redraw.
        canvas.MouseLeave += (sender, e) =>
        {
            if (dragging)
                return;
            bool hadHover = activeLink != null || hoverTarget != null || hasHover;
            ClearHover();
            if (hadHover)
                canvas.Invalidate();
        };
        canvas.Paint += PaintHover;
        // Focusing on enter lets wheel events reach the canvas without a click first.
        canvas.MouseEnter += (sender, e) => canvas.Focus();
        canvas.MouseWheel += OnCanvasMouseWheel;
        // Only the left button starts a drag; it clears the moved flag and delta, records the
        // start Y, and captures the mouse so moves and the release outside the canvas still
        // arrive.
        canvas.MouseDown += (sender, e) =>
        {
            if (e.Button != MouseButtons.Left)
                return;
            dragging = true;
            dragMoved = false;
            dragDelta = 0;
            dragStartY = e.Y;
            canvas.Capture = true;
        };
        // A second MouseMove subscriber; it runs after UpdateHover because handlers fire in
        // subscription order.
        canvas.MouseMove += OnCanvasMouseMove;
        canvas.MouseUp += OnCanvasMouseUp;
        canvas.Resize += OnLayoutChanged;

        // Hidden and disabled until content needs scrolling; the right anchor keeps it on the
        // form's right edge when the form resizes.
        scrollBar = new VScrollBar
        {
            Visible = false,
            Enabled = false,
            Minimum = 0,
            TabStop = false,
            Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right
        };
        this.Controls.Add(scrollBar);
        scrollBar.Scroll += OnScrollbarScroll;
        scrollBar.ValueChanged += OnScrollbarValueChanged;

        // Each TextStyle holds its own Font, and Dispose frees it.
        namedStyles[ObfuscatedStringCache.GetString(667358704)] = new TextStyle(new Font(ObfuscatedStringCache.GetString(667365492), 14f, FontStyle.Bold), Color.FromArgb(17, 17, 17));
        namedStyles[ObfuscatedStringCache.GetString(667365522)] = new TextStyle(new Font(ObfuscatedStringCache.GetString(667365492), 9.5f, FontStyle.Regular), Color.FromArgb(34, 34, 34));
        metrics[ObfuscatedStringCache.GetString(667365541)] = 20d;
        metrics[ObfuscatedStringCache.GetString(667365546)] = 20d;
        metrics[ObfuscatedStringCache.GetString(667365567)] = 8d;
        // Null text becomes empty, so Load and SplitLines never receive null.
        sourceText = text ?? string.Empty;
        // Load runs last because layout reads the styles and metrics seeded above.
        Load();
    }

    /// <summary>
    /// Passes default(DialogOptions) on.
    /// </summary>
    public static int Show(IWin32Window owner, string text)
    {
        return Show(owner, text, default(DialogOptions));
    }

    public static int Show(IWin32Window owner, string text, DialogOptions dialogOptions)
    {
        string log;
        return Show(owner, text, dialogOptions, out log);
    }

    public static int Show(IWin32Window owner, string text, out string log)
    {
        return Show(owner, text, default(DialogOptions), out log);
    }

    public static int Show(IWin32Window owner, string text, DialogOptions dialogOptions, out string log)
    {
        return Show(owner, text, (ResourceManager)null, dialogOptions, out log);
    }

    public static int Show(IWin32Window owner, string text, ResourceManager resources, out string log)
    {
        return Show(owner, text, resources, default(DialogOptions), out log);
    }

    public static int Show(IWin32Window owner, string text, ResourceManager resources, DialogOptions dialogOptions, out string log)
    {
        // Localizes here and passes no resources on, so the overload that opens the dialog does
        // not translate the text twice.
        string localized = Localize(text, resources);
        return Show(owner, localized, (ResourceManager)null, (Func<string, object, bool>)null, dialogOptions, out log);
    }

    /// <summary>
    /// Passes default(DialogOptions) on with the given resources and handler.
    /// </summary>
    public static int Show(IWin32Window owner, string text, ResourceManager resources, Func<string, object, bool> handler, out string log)
    {
        return Show(owner, text, resources, handler, default(DialogOptions), out log);
    }

    public static int Show(IWin32Window owner, string text, ResourceManager resources, Func<string, object, bool> handler, DialogOptions dialogOptions, out string log)
    {
        // The constructor already loads and lays out the content, so the form is complete before
        // ShowDialog.
        using (LayoutForm form = new LayoutForm(Localize(text, resources), dialogOptions))
        {
            WaitWindowManager.Reset();
            form.externalHandler = handler;
            // Centers on the owner when one is given, otherwise on the screen.
            form.StartPosition = owner == null ? FormStartPosition.CenterScreen : FormStartPosition.CenterParent;
            form.ShowInTaskbar = false;
            DialogResult result = owner == null ? form.ShowDialog() : form.ShowDialog(owner);
            // The log holds a header line, a blank line, the text as passed in (before
            // localization), then the debug buffer.
            log = ObfuscatedStringCache.GetString(667366137) + Environment.NewLine + Environment.NewLine + text + Environment.NewLine + form.GetText();
            // A nonzero resultCode set during the dialog takes precedence; otherwise OK gives 1
            // and any other result gives 0. For example, resultCode 3 with OK returns 3, and
            // resultCode 0 with Cancel returns 0.
            return form.resultCode != 0 ? form.resultCode : result == DialogResult.OK ? 1 : 0;
        }
    }

    public static bool TryExportPng(string text, ResourceManager resources, DialogOptions dialogOptions, string outputPath, out string log, out string error)
    {
        log = string.Empty;
        error = string.Empty;
        string source = text ?? string.Empty;
        try
        {
            // The form is never shown; construction alone runs Load and the render passes.
            using (LayoutForm form = new LayoutForm(Localize(source, resources), dialogOptions))
            {
                // Renders again only when no usable back buffer exists yet.
                if (form.backBuffer == null || form.backBuffer.Width <= 0 || form.backBuffer.Height <= 0)
                    form.RenderCanvas();

                // A bare file name has no directory part, so nothing is created for it.
                string directory = Path.GetDirectoryName(outputPath);
                if (!string.IsNullOrEmpty(directory))
                    Directory.CreateDirectory(directory);

                // Cloning to 32bpp ARGB gives the saved PNG a fixed pixel format whatever the
                // buffer's format is.
                using (Bitmap copy = form.backBuffer.Clone(new Rectangle(0, 0, form.backBuffer.Width, form.backBuffer.Height), PixelFormat.Format32bppArgb))
                {
                    copy.Save(outputPath, ImageFormat.Png);
                }

                log = ObfuscatedStringCache.GetString(667366137) + Environment.NewLine + Environment.NewLine + source + Environment.NewLine + form.GetText();
                return true;
            }
        }
        catch (Exception ex)
        {
            error = ex.Message;
            log = ObfuscatedStringCache.GetString(667366137) + Environment.NewLine + Environment.NewLine + source + Environment.NewLine
                + ObfuscatedStringCache.GetString(667407858) + ex.ToString();
            return false;
        }
    }

    private string GetText()
    {
        return debugLog.ToString();
    }

    /// <summary>
    /// Each style is disposed in its own try, so one failure does not stop the rest, and
    /// base.Dispose always runs.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            try
            {
                foreach (KeyValuePair<string, TextStyle> style in namedStyles)
                {
                    try
                    {
                        style.Value?.Dispose();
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
                backBuffer.Dispose();
            if (canvas != null)
                canvas.Dispose();

            // Images held by image blocks are released here as well.
            foreach (ImageBlock imageBlock in blocks.OfType<ImageBlock>())
            {
                try
                {
                    if (imageBlock != null && imageBlock.image != null)
                        imageBlock.image.Dispose();
                }
                catch
                {
                }
            }
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Null becomes empty, so callers can concatenate the result directly.
    /// </summary>
    private static string EscapeQuotes(string value)
    {
        if (value != null)
            return value.Replace(ObfuscatedStringCache.GetString(667356487), ObfuscatedStringCache.GetString(667359047));
        return string.Empty;
    }

    /// <summary>
    /// Replaces the text between the last two double quotes. For example, x "a" "b" becomes x "a"
    /// "NEW". With fewer than two quotes, the escaped value is appended after the trimmed line
    /// between fixed prefix and suffix strings.
    /// </summary>
    private static string ReplaceLastArgument(string line, string value)
    {
        int last = line.LastIndexOf('"');
        // Requiring last > 0 means a lone quote at index 0 gives first = -1 and takes the append
        // path.
        int first = last > 0 ? line.LastIndexOf('"', last - 1) : -1;
        string escaped = EscapeQuotes(value);
        if (first >= 0 && last > first)
            return line.Substring(0, first + 1) + escaped + line.Substring(last);
        return line.TrimEnd() + ObfuscatedStringCache.GetString(667366165) + escaped + ObfuscatedStringCache.GetString(667356487);
    }

    /// <summary>
    /// Builds a new pattern from the attribute name on every call; the replace count of 1 changes
    /// only the first occurrence, and a missing attribute is appended instead.
    /// </summary>
    private static string SetAttribute(string line, string name, string value)
    {
        Regex regex = new Regex(ObfuscatedStringCache.GetString(667365279) + name + ObfuscatedStringCache.GetString(667366174), RegexOptions.IgnoreCase);
        string escaped = EscapeQuotes(value);
        if (regex.IsMatch(line))
            return regex.Replace(line, name + ObfuscatedStringCache.GetString(667366211) + escaped + ObfuscatedStringCache.GetString(667356487), 1);
        return line.TrimEnd() + ObfuscatedStringCache.GetString(667408865) + name + ObfuscatedStringCache.GetString(667366211) + escaped + ObfuscatedStringCache.GetString(667356487);
    }

    /// <summary>
    /// Returns null when the attribute is absent and the named group's value otherwise, so an empty
    /// value stays distinct from a missing one.
    /// </summary>
    private static string ExtractAttribute(string line, string name)
    {
        Match match = Regex.Match(line, ObfuscatedStringCache.GetString(667365279) + name + ObfuscatedStringCache.GetString(667366228), RegexOptions.IgnoreCase);
        if (!match.Success)
            return null;
        return match.Groups[ObfuscatedStringCache.GetString(667366292)].Value;
    }

    /// <summary>
    /// Each match is handed to MarkupReplacer.ExpandMatch, which resolves it with the given lookup.
    /// </summary>
    private static string ReplaceTokens(string line, Func<string, string> lookup)
    {
        MarkupReplacer markupReplacer = new MarkupReplacer();
        markupReplacer.replacer = lookup;
        return Regex.Replace(line, ObfuscatedStringCache.GetString(667366300), markupReplacer.ExpandMatch);
    }

    private static string Localize(string text, ResourceManager resources)
    {
        // Blank text, or no resource manager, returns the input unchanged.
        if (string.IsNullOrWhiteSpace(text) || resources == null)
            return text;

        CultureInfo culture = CultureInfo.CurrentUICulture;
        // A missing resource gives the key wrapped in two fixed strings rather than null, so later
        // string building never sees null.
        Func<string, string> lookup = key =>
            resources.GetString(key, culture) ?? ObfuscatedStringCache.GetString(667412210) + key + ObfuscatedStringCache.GetString(667412218);

        // Line endings are normalized before the split on '\n', and the join at the end uses
        // Environment.NewLine, so the output always uses the platform newline.
        string[] lines = text.Replace(ObfuscatedStringCache.GetString(667412110), ObfuscatedStringCache.GetString(667412119)).Split(new char[] { '\n' });
        for (int i = 0; i < lines.Length; i++)
        {
            LineProcessor line = new LineProcessor();
            // Tokens are expanded before the keyword tests, so the tests and attribute lookups see
            // the expanded line.
            lines[i] = ReplaceTokens(lines[i], lookup);
            line.Text = lines[i];
            Func<string, bool> contains = line.ContainsWord;

            // The first keyword branch that finds a key attribute rewrites the line and skips the
            // rest; a keyword without any key attribute falls through to the later tests.
            if (contains(ObfuscatedStringCache.GetString(667365662)))
            {
                string key = ExtractAttribute(line.Text, ObfuscatedStringCache.GetString(667366313)) ?? ExtractAttribute(line.Text, ObfuscatedStringCache.GetString(667366335));
                if (key != null)
                {
                    lines[i] = ReplaceLastArgument(line.Text, lookup(key));
                    continue;
                }
            }

            if (contains(ObfuscatedStringCache.GetString(667365665)))
            {
                string key = ExtractAttribute(line.Text, ObfuscatedStringCache.GetString(667366337)) ?? ExtractAttribute(line.Text, ObfuscatedStringCache.GetString(667366335));
                if (key != null)
                {
                    lines[i] = ReplaceLastArgument(line.Text, lookup(key));
                    continue;
                }
            }

            // Unlike the other branches, this one writes the localized value into a named
            // attribute rather than the last quoted argument.
            if (contains(ObfuscatedStringCache.GetString(667365684)))
            {
                string key = ExtractAttribute(line.Text, ObfuscatedStringCache.GetString(667366359));
                if (key != null)
                {
                    lines[i] = SetAttribute(line.Text, ObfuscatedStringCache.GetString(667366374), lookup(key));
                    continue;
                }
            }

            if (contains(ObfuscatedStringCache.GetString(667365735)) || contains(ObfuscatedStringCache.GetString(667365739)) || contains(ObfuscatedStringCache.GetString(667365714)))
            {
                string key = ExtractAttribute(line.Text, ObfuscatedStringCache.GetString(667366378))
                    ?? ExtractAttribute(line.Text, ObfuscatedStringCache.GetString(667366393))
                    ?? ExtractAttribute(line.Text, ObfuscatedStringCache.GetString(667366335));
                if (key != null)
                {
                    lines[i] = ReplaceLastArgument(line.Text, lookup(key));
                    continue;
                }
            }

            // As the last test, it needs no continue.
            if (contains(ObfuscatedStringCache.GetString(667365813)))
            {
                string key = ExtractAttribute(line.Text, ObfuscatedStringCache.GetString(667366415)) ?? ExtractAttribute(line.Text, ObfuscatedStringCache.GetString(667366335));
                if (key != null)
                    lines[i] = ReplaceLastArgument(line.Text, lookup(key));
            }
        }
        return string.Join(Environment.NewLine, lines);
    }

    /// <summary>
    /// Calls are omitted unless the DEBUG symbol is defined, and their arguments are then not
    /// evaluated either.
    /// </summary>
    [Conditional("DEBUG")]
    private void LogDebug(string category, string message, string detail)
    {
        if (!debugEnabled)
            return;
        _ = canvas?.Width;
        _ = canvas?.Height;
        _ = backBuffer?.Width;
        _ = backBuffer?.Height;
    }

    private void Load()
    {
        List<string> lines = SplitLines(sourceText);
        // When no line counts as a code line, the whole source is shown as one plain text box.
        if (!lines.Any(IsCodeLine))
        {
            LoadPlain(sourceText);
            return;
        }
        // Fixed pass order: LoadLayout fills the blocks, then layout, rendering, tooltips and the
        // final layout update each build on the previous pass.
        LoadLayout(lines);
        LayoutNodes();
        RenderItems();
        BuildTooltips();
        UpdateLayout();
    }

    private void LoadPlain(string text)
    {
        // Resets the background to white and builds one left-aligned box in the body style, capped
        // at columnWidth and sized by the two metric keys; a null text gets a fixed fallback
        // string.
        backgroundColor = Color.White;
        TextStyle style = namedStyles[ObfuscatedStringCache.GetString(667365522)];
        BoxElement box = new BoxElement
        {
            Style = style,
            Text = text ?? ObfuscatedStringCache.GetString(667408865),
            MaxWidth = columnWidth,
            WidthExpression = ObfuscatedStringCache.GetString(667365541),
            HeightExpression = ObfuscatedStringCache.GetString(667365546),
            Anchor = TextAlignment.Left
        };
        blocks.Add(box);
        // Runs the same four passes in the same order as Load's markup path.
        LayoutNodes();
        RenderItems();
        BuildTooltips();
        UpdateLayout();
    }
}
