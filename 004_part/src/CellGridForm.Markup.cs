/*
 * Turns a list of text lines into a list of display elements, plus groups, colour overrides, named
 * styles and page settings, all held in the form's fields. ParseDocument first clears that state
 * and lets ScanConditionals pick up colour overrides from the conditional blocks, then reads the
 * lines again one by one. A table keyword opens a TableBuilder that takes the following row, label
 * and style lines until a close keyword adds the built table to the elements. Element lines go
 * through ApplyCommonAttributes for style, size, alignment, position and id. Unknown keywords are
 * logged once each when tracing is on.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

internal sealed partial class CellGridForm : Form
{
    /// <summary>
    /// Rebuilds all parsed state from the given lines. Only the collections and fields reset below
    /// start fresh; named styles, variables, colours and column width keep any values from an
    /// earlier call. Each line is trimmed, skipped if empty or if it starts with the comment
    /// prefix, split into a head word (upper-cased) and an ArgumentTable, then sent to the handler
    /// for that head.
    /// </summary>
    private void ParseDocument(List<string> lines)
    {
        // Cleared before ScanConditionals runs, so colour overrides from an earlier document do
        // not carry over.
        isInitialized = false;
        elements.Clear();
        elementsById.Clear();
        linkTargets.Clear();
        collectingGroup = false;
        groupItems.Clear();
        connectors.Clear();
        pageTitle = null;
        colorOverrides.Clear();
        // Reads the whole list ahead of the main loop, so the overrides it records are in place
        // before any element line is handled. The main loop then skips those same conditional
        // blocks.
        ScanConditionals(lines);

        // Not null while a table is open. The table keywords below are checked only in that state.
        TableBuilder table = null;
        bool skipping = false;
        foreach (string raw in lines)
        {
            string line = raw.Trim();
            if (line.Length == 0 || line.StartsWith(StringTable.gso(-188936455)))
                continue;
            List<string> parts = CommandLineSplitter.SplitArguments(line);
            if (parts.Count == 0)
                continue;
            string head = parts[0].ToUpperInvariant();
            ArgumentTable args = ArgumentTable.Parse(parts.Skip(1).ToList());
            // Inside a conditional block every line is dropped, table lines included, until the
            // end keyword. ScanConditionals has already read those lines.
            if (skipping)
            {
                if (head == StringTable.gso(-188940147))
                    skipping = false;
                continue;
            }

            // A head that is not a table keyword falls through to the top-level handlers even
            // while a table is open. An element defined there lands in the list ahead of the
            // table, because the table is added only when it closes.
            if (table != null)
            {
                if (head == StringTable.gso(-188939988))
                {
                    // Header labels are split on '|', so "Name|Size|Date" gives three labels. A
                    // missing display name gives one empty label.
                    table.Labels = (args.GetDisplayName() ?? string.Empty).Split('|');
                    continue;
                }
                if (head == StringTable.gso(-188939969))
                {
                    table.Title = args.GetDisplayName() ?? string.Empty;
                    string headerColor = args.GetValue(StringTable.gso(-188936479));
                    if (!string.IsNullOrEmpty(headerColor))
                        table.HeaderColor = ResolveColor(headerColor);
                    continue;
                }
                if (head == StringTable.gso(-188939918))
                {
                    string value = args.GetValue(StringTable.gso(-188936467));
                    if (!string.IsNullOrEmpty(value))
                        table.Mode = ParseDisplayKind(value);
                    value = args.GetValue(StringTable.gso(-188936485));
                    if (!string.IsNullOrEmpty(value))
                        table.ShowBorder = value == StringTable.gso(-188958683) || value.Equals(StringTable.gso(-188970973), StringComparison.OrdinalIgnoreCase);
                    value = args.GetValue(StringTable.gso(-188936504));
                    // A special keyword stores -1. Any other value goes through ParseIntOr with 10
                    // as the fallback.
                    if (!string.IsNullOrEmpty(value))
                        table.Padding = string.Compare(value, StringTable.gso(-188936652), StringComparison.OrdinalIgnoreCase) == 0 ? -1 : ParseIntOr(value, 10);
                    value = args.GetValue(StringTable.gso(-188936641));
                    // Clamped to at least 1, so "0" or a negative value gives a spacing of 1.
                    if (!string.IsNullOrEmpty(value))
                        table.Spacing = Math.Max(1, ParseIntOr(value, 2));
                    value = args.GetValue(StringTable.gso(-188936659));
                    if (!string.IsNullOrEmpty(value))
                        table.BorderColor = ResolveColor(value);
                    value = args.GetValue(StringTable.gso(-188936682));
                    if (!string.IsNullOrEmpty(value))
                        table.FillColor = ResolveColor(value);
                    value = args.GetValue(StringTable.gso(-188936701));
                    if (!string.IsNullOrEmpty(value))
                        table.TextColor = ResolveColor(value);
                    continue;
                }
                if (head == StringTable.gso(-188939936))
                {
                    // Column numbers start at 1. The number comes from a named key first, then
                    // from the primary argument if the key is missing or not positive.
                    int columnNumber = args.GetInt(StringTable.gso(-188936692), 0);
                    if (columnNumber <= 0)
                    {
                        string primary = args.GetPrimary();
                        if (!string.IsNullOrEmpty(primary))
                            int.TryParse(primary, NumberStyles.Integer, CultureInfo.InvariantCulture, out columnNumber);
                    }
                    if (columnNumber <= 0)
                    {
                        if (traceEnabled)
                            debugLog.AppendFormat(StringTable.gso(-188936586), raw);
                        continue;
                    }
                    int columnIndex = columnNumber - 1;
                    // The number 3 with ColumnCount 4 gives index 2. The number 5 fails this
                    // check, is logged when tracing, and is ignored.
                    if (columnIndex < 0 || columnIndex >= table.Shape.ColumnCount)
                    {
                        if (traceEnabled)
                            debugLog.AppendFormat(StringTable.gso(-188936635), columnNumber, table.Shape.ColumnCount, raw);
                        continue;
                    }
                    GridRenderer.CellOverride cellOverride = new GridRenderer.CellOverride();
                    string align = args.GetValue(StringTable.gso(-188936803));
                    if (string.IsNullOrEmpty(align))
                        align = args.GetValue(StringTable.gso(-188936823));
                    if (!string.IsNullOrEmpty(align))
                    {
                        cellOverride.HasAlignment = true;
                        cellOverride.Alignment = ParseHorizontalAlign(align);
                    }
                    string styleName = args.GetValue(StringTable.gso(-188936711));
                    string fontSpec = args.GetValue(StringTable.gso(-188936731));
                    string colorSpec = args.GetValue(StringTable.gso(-188936479));
                    // The cell style starts from the table's own style. A named style replaces it
                    // whole, then a font spec or a colour spec each replaces just that part. A
                    // style name not found in fontsByName leaves the table style.
                    if (!string.IsNullOrEmpty(styleName) || !string.IsNullOrEmpty(fontSpec) || !string.IsNullOrEmpty(colorSpec))
                    {
                        TextStyle style = table.Shape.Style;
                        TextStyle namedStyle;
                        if (!string.IsNullOrEmpty(styleName) && fontsByName.TryGetValue(styleName, out namedStyle))
                            style = namedStyle;
                        if (!string.IsNullOrEmpty(fontSpec))
                            style = new TextStyle(ParseFont(fontSpec), style.Color);
                        if (!string.IsNullOrEmpty(colorSpec))
                            style = new TextStyle(style.Font, ResolveColor(colorSpec));
                        cellOverride.HasStyle = true;
                        cellOverride.Style = style;
                    }
                    // One override per column. A later line for the same column replaces the
                    // earlier one completely.
                    table.CellStyles[columnIndex] = cellOverride;
                    continue;
                }
                if (head == StringTable.gso(-188940008))
                {
                    // The row is stored before its cells are checked. Cells turned into layouts
                    // below are blanked in this same array, so the stored row shows the change.
                    string[] cells = (args.GetDisplayName() ?? string.Empty).Split('|');
                    table.Rows.Add(cells);
                    if (table.Shape == null)
                        continue;
                    int rowIndex = table.Rows.Count - 1;
                    for (int i = 0; i < cells.Length; i++)
                    {
                        string cell = cells[i] != null ? cells[i].Trim() : string.Empty;
                        // A cell that matches entryPattern becomes a CellInfo keyed by (row,
                        // column). Its text is cleared in the row so the layout is drawn in place
                        // of the plain text.
                        Match match = entryPattern.Match(cell);
                        if (match.Success)
                        {
                            GridRenderer.CellInfo info = new GridRenderer.CellInfo();
                            info.Text = (match.Groups[StringTable.gso(-188936752)].Value ?? string.Empty).Trim();
                            info.MinWidth = 0;
                            info.MinHeight = 0;
                            string attributes = match.Groups[StringTable.gso(-188936740)].Success ? match.Groups[StringTable.gso(-188936740)].Value : string.Empty;
                            if (!string.IsNullOrEmpty(attributes))
                            {
                                // Attribute keys are lower-cased before comparing. Only two keys
                                // are used: one sets the fill override, the other the border
                                // override. Other keys are ignored.
                                foreach (Match attribute in attributePattern.Matches(attributes))
                                {
                                    string key = attribute.Groups[StringTable.gso(-188936761)].Value.ToLowerInvariant();
                                    string value = attribute.Groups[StringTable.gso(-188936911)].Value;
                                    if (key == StringTable.gso(-188936701))
                                        info.FillColorOverride = ResolveColor(value);
                                    if (key == StringTable.gso(-188936682))
                                        info.BorderColorOverride = ResolveColor(value);
                                }
                            }
                            table.Shape.CellLayouts[(rowIndex, i)] = info;
                            cells[i] = string.Empty;
                            table.Rows[rowIndex] = cells;
                        }
                        else if (cell.Length >= 8 && cell.StartsWith(StringTable.gso(-188936901), StringComparison.OrdinalIgnoreCase) && cell.EndsWith(StringTable.gso(-188905898)))
                        {
                            List<string> inner = CommandLineSplitter.SplitArguments(cell.Substring(1, cell.Length - 2));
                            if (inner.Count > 0 && inner[0].Equals(StringTable.gso(-188886558), StringComparison.OrdinalIgnoreCase))
                            {
                                ArgumentTable cellArgs = ArgumentTable.Parse(inner.Skip(1).ToList());
                                GridRenderer.CellInfo info = new GridRenderer.CellInfo();
                                // Missing keys fall back to a default caption, an empty tooltip,
                                // unlocked, and zero minimum sizes. The colour overrides are set
                                // only when given.
                                info.Text = cellArgs.GetValue(StringTable.gso(-188936752)) ?? StringTable.gso(-188936919);
                                info.ToolTip = cellArgs.GetValue(StringTable.gso(-188936938)) ?? string.Empty;
                                info.IsLocked = cellArgs.GetBool(StringTable.gso(-188936957), false);
                                info.MinWidth = cellArgs.GetInt(StringTable.gso(-188936945), 0);
                                info.MinHeight = cellArgs.GetInt(StringTable.gso(-188936841), 0);
                                string fill = cellArgs.GetValue(StringTable.gso(-188936701));
                                if (!string.IsNullOrEmpty(fill))
                                    info.FillColorOverride = ResolveColor(fill);
                                string border = cellArgs.GetValue(StringTable.gso(-188936682));
                                if (!string.IsNullOrEmpty(border))
                                    info.BorderColorOverride = ResolveColor(border);
                                table.Shape.CellLayouts[(rowIndex, i)] = info;
                                cells[i] = string.Empty;
                                table.Rows[rowIndex] = cells;
                            }
                        }
                    }
                    continue;
                }
                if (head == StringTable.gso(-188940029))
                {
                    // Build runs only here. If the lines end while a table is still open, that
                    // table is never added to the elements.
                    elements.Add(table.Build());
                    table = null;
                    continue;
                }
            }

            if (head == StringTable.gso(-188940105))
            {
                // Variable definitions are read from the raw line, not from args. The name is the
                // text after the first three characters up to the first '=', trimmed. A line with
                // no '=' is ignored.
                int equalsIndex = line.IndexOf('=');
                if (equalsIndex <= 0)
                    continue;
                string name = line.Substring(3, equalsIndex - 3).Trim();
                double result;
                // The expression is evaluated against the variables already defined, so a later
                // definition can use earlier ones. If evaluation fails, any earlier value for that
                // name stays.
                if (!ExpressionEvaluator.TryEvaluate(line.Substring(equalsIndex + 1).Trim(), lowerEdgesByName, out result))
                    continue;
                lowerEdgesByName[name] = result;
            }
            else if (head == StringTable.gso(-188940115))
            {
                backColor2 = ResolveColor(args.GetDefault());
            }
            else if (head == StringTable.gso(-188940131))
            {
                // Starts skipping here. The end keyword, whether handled in the skipping branch
                // above or here, turns it off again.
                skipping = true;
            }
            else if (head == StringTable.gso(-188940147))
            {
                skipping = false;
            }
            else if (head == StringTable.gso(-188940063))
            {
                defaultAlignment = ParseHorizontalAlign(args.GetDefault());
            }
            else if (head == StringTable.gso(-188939847) || head == StringTable.gso(-188939856))
            {
                backColor = ResolveColor(args.GetDefault());
            }
            else if (head == StringTable.gso(-188939862))
            {
                contentPadding = ParsePadding(args.GetDefault());
            }
            else if (head == StringTable.gso(-188939896))
            {
                int width;
                // Only widths above 100 are taken. "80" leaves the current columnWidth, "400" sets
                // it. The new width is the default for column and box elements that come after
                // this line.
                if (!int.TryParse(args.GetDefault(), NumberStyles.Integer, CultureInfo.InvariantCulture, out width) || width <= 100)
                    continue;
                columnWidth = width;
            }
            else if (head == StringTable.gso(-188939785))
            {
                string styleName = args.GetPrimary();
                if (string.IsNullOrEmpty(styleName))
                    continue;
                string fontSpec = args.GetValue(StringTable.gso(-188936731));
                string colorSpec = args.GetValue(StringTable.gso(-188936479));
                // Defines or replaces a named style. A missing font or colour comes from the
                // default entry, not from an existing style of that name, so the default entry
                // must already be in fontsByName.
                fontsByName[styleName] = new TextStyle(
                    string.IsNullOrEmpty(fontSpec) ? fontsByName[StringTable.gso(-188960718)].Font : ParseFont(fontSpec),
                    string.IsNullOrEmpty(colorSpec) ? fontsByName[StringTable.gso(-188960718)].Color : ResolveColor(colorSpec));
            }
            else if (head == StringTable.gso(-188939805))
            {
                LabelElement label = new LabelElement();
                ApplyCommonAttributes(label, args);
                label.Text = args.GetDisplayName() ?? string.Empty;
                elements.Add(label);
            }
            else if (head == StringTable.gso(-188939794))
            {
                ColumnElement column = new ColumnElement();
                ApplyCommonAttributes(column, args);
                string text = args.GetDisplayName() ?? string.Empty;
                column.Text = ReplaceBreakTags(text);
                // A width given on the element wins. Otherwise the columnWidth in effect when this
                // line is read is used.
                column.maxWidth = args.GetInt(StringTable.gso(-188936945), columnWidth);
                elements.Add(column);
            }
            else if (head == StringTable.gso(-188939815))
            {
                BoxElement box = new BoxElement();
                ApplyCommonAttributes(box, args);
                box.maxWidth = args.GetInt(StringTable.gso(-188936945), columnWidth);
                // The list value is split on ';' with empty entries dropped. Each entry then goes
                // through ElementFilters.Instance.TrimItem.
                string[] entries = (args.GetValue(StringTable.gso(-188947994)) ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                box.lines = entries.Select(ElementFilters.Instance.TrimItem).ToArray();
                elements.Add(box);
            }
            else if (head == StringTable.gso(-188939833))
            {
                ImageElement imageElement = new ImageElement();
                ApplyCommonAttributes(imageElement, args);
                // The named source key wins over the default argument. One special size value, in
                // any letter case, leaves fixedSize unset.
                string source = args.GetValue(StringTable.gso(-188936833)) ?? args.GetDefault();
                imageElement.image = LoadImageSource(source);
                string sizeSpec = args.GetValue(StringTable.gso(-188936855));
                if (!string.IsNullOrEmpty(sizeSpec) && !sizeSpec.Equals(StringTable.gso(-188936876), StringComparison.OrdinalIgnoreCase))
                    imageElement.fixedSize = ParseSize(sizeSpec);
                elements.Add(imageElement);
                // The element stays in the list even when LoadImageSource returns null. In that
                // case a message with the source, the current directory and the startup path is
                // added to linkTargets, with the caption when there is one.
                if (imageElement.image != null)
                    continue;
                string captionPart = string.IsNullOrEmpty(imageElement.Caption) ? string.Empty : StringTable.gso(-188936893) + imageElement.Caption + StringTable.gso(-188963775);
                linkTargets.Add(StringTable.gso(-188939833) + captionPart + StringTable.gso(-188936881) + source + StringTable.gso(-188937028) + Environment.CurrentDirectory + StringTable.gso(-188937077) + Application.StartupPath + StringTable.gso(-188936966));
            }
            else if (head == StringTable.gso(-188939661))
            {
                LinkElement link = new LinkElement();
                ApplyCommonAttributes(link, args);
                // The image key falls back from its own key to the display name, then to an empty
                // string.
                link.imageKey = args.GetValue(StringTable.gso(-188936988)) ?? args.GetDisplayName() ?? string.Empty;
                string linkSize = args.GetValue(StringTable.gso(-188936855));
                if (!string.IsNullOrEmpty(linkSize))
                    link.size = ParseSize(linkSize);
                elements.Add(link);
            }
            else if (head == StringTable.gso(-188886558))
            {
                ButtonElement button = new ButtonElement();
                ApplyCommonAttributes(button, args);
                // Caption order is the caption key, then the display name, then a default caption.
                // The default minimum size is 100 by 28.
                button.Text = args.GetValue(StringTable.gso(-188936752)) ?? args.GetDisplayName() ?? StringTable.gso(-188936919);
                button.MinWidth = args.GetInt(StringTable.gso(-188936945), 100);
                button.MinHeight = args.GetInt(StringTable.gso(-188936841), 28);
                string value = args.GetValue(StringTable.gso(-188936467));
                if (!string.IsNullOrEmpty(value))
                    button.Variant = ParseDisplayKind(value);
                value = args.GetValue(StringTable.gso(-188936485));
                if (!string.IsNullOrEmpty(value))
                    button.FillEnabled = value == StringTable.gso(-188958683) || value.Equals(StringTable.gso(-188970973), StringComparison.OrdinalIgnoreCase);
                value = args.GetValue(StringTable.gso(-188936504));
                if (!string.IsNullOrEmpty(value))
                    button.CornerRadius = string.Compare(value, StringTable.gso(-188936652), StringComparison.OrdinalIgnoreCase) == 0 ? -1 : int.Parse(value, CultureInfo.InvariantCulture);
                value = args.GetValue(StringTable.gso(-188936641));
                if (!string.IsNullOrEmpty(value))
                    button.StrokeWidth = Math.Max(1, int.Parse(value, CultureInfo.InvariantCulture));
                value = args.GetValue(StringTable.gso(-188936659));
                if (!string.IsNullOrEmpty(value))
                    button.FillColor = ResolveColor(value);
                value = args.GetValue(StringTable.gso(-188936682));
                if (!string.IsNullOrEmpty(value))
                    button.StrokeColor = ResolveColor(value);
                value = args.GetValue(StringTable.gso(-188936701));
                if (!string.IsNullOrEmpty(value))
                    button.TextColor = ResolveColor(value);
                value = args.GetValue(StringTable.gso(-188936977));
                if (!string.IsNullOrEmpty(value))
                    button.IsFilled = value == StringTable.gso(-188958683) || value.Equals(StringTable.gso(-188970973), StringComparison.OrdinalIgnoreCase);
                elements.Add(button);
                // While a group is open, buttons and checkboxes are also added to groupItems. They
                // still stay in the main element list.
                if (collectingGroup)
                    groupItems.Add(button);
            }
            else if (head == StringTable.gso(-188939960))
            {
                CheckElement check = new CheckElement();
                ApplyCommonAttributes(check, args);
                check.Caption2 = args.GetValue(StringTable.gso(-188936752)) ?? args.GetDisplayName() ?? string.Empty;
                check.isOn = args.GetBool(StringTable.gso(-188936994), false);
                string boxSide = args.GetValue(StringTable.gso(-188937012));
                // The box goes after the text only for one keyword, in any letter case. Any other
                // non-empty value puts it first, and no value keeps the element's default.
                if (!string.IsNullOrEmpty(boxSide))
                    check.boxFirst = !boxSide.Equals(StringTable.gso(-188937158), StringComparison.OrdinalIgnoreCase);
                check.gap = args.GetInt(StringTable.gso(-188937179), check.gap);
                check.isSwitch = args.GetBool(StringTable.gso(-188937198), false);
                string checkStyle = args.GetValue(StringTable.gso(-188936711));
                // A switch can be asked for with its flag or with a style name equal to the switch
                // keyword.
                if (!check.isSwitch && !string.IsNullOrEmpty(checkStyle))
                    check.isSwitch = checkStyle.Equals(StringTable.gso(-188937198), StringComparison.OrdinalIgnoreCase);
                elements.Add(check);
                if (collectingGroup)
                    groupItems.Add(check);
            }
            else if (head == StringTable.gso(-188939981))
            {
                GridRenderer grid = new GridRenderer();
                ApplyCommonAttributes(grid, args);
                // With no default alignment set, the grid gets the enum's default value.
                grid.DefaultAlignment = defaultAlignment.GetValueOrDefault();
                // At least one column. ParseWidths gets the final column count so the widths match
                // it.
                grid.ColumnCount = Math.Max(1, args.GetInt(StringTable.gso(-188937185), 1));
                grid.ColumnWidths = ParseWidths(args.GetValue(StringTable.gso(-188937206)), grid.ColumnCount);
                TableBuilder builder = new TableBuilder();
                builder.Shape = grid;
                // From here on, table keywords go to this builder until the close keyword.
                table = builder;
            }
            else if (head == StringTable.gso(-188939923))
            {
                // Height is clamped to zero or more, with 8 as the default. It is set again after
                // ApplyCommonAttributes, which replaces both size expressions with whatever the
                // arguments give.
                int spacerHeight = Math.Max(0, args.GetInt(StringTable.gso(-188936841), 8));
                SpacerElement spacer = new SpacerElement();
                spacer.height = spacerHeight;
                spacer.WidthExpression = StringTable.gso(-188960903);
                spacer.HeightExpression = StringTable.gso(-188960903);
                ApplyCommonAttributes(spacer, args);
                spacer.height = spacerHeight;
                elements.Add(spacer);
            }
            else if (head == StringTable.gso(-188940227))
            {
                // The title comes from the caption key, then from the default argument. A blank
                // result keeps the previous title, which is null after the reset.
                string title = args.GetValue(StringTable.gso(-188959685));
                if (string.IsNullOrEmpty(title))
                    title = args.GetDefault();
                if (string.IsNullOrEmpty(title))
                    continue;
                pageTitle = title.Trim();
            }
            else if (head == StringTable.gso(-188939880))
            {
                string paddingSpec = args.GetDefault();
                contentPadding2 = ParsePadding(paddingSpec, args);
            }
            else if (head == StringTable.gso(-188940079))
            {
                // Opening a group drops items collected by a group that was never closed.
                collectingGroup = true;
                groupItems.Clear();
            }
            else if (head == StringTable.gso(-188940088))
            {
                // A connector is made only when the group holds at least one item. Closing an
                // empty group, or closing with none open, only resets the state.
                if (collectingGroup && groupItems.Count > 0)
                {
                    Connector connector = new Connector();
                    connector.items.AddRange(groupItems);
                    connectors.Add(connector);
                }
                collectingGroup = false;
                groupItems.Clear();
            }
            else if (head == StringTable.gso(-188940127))
            {
                // This keyword is accepted and ignored, so it is not reported as unknown.
                continue;
            }
            else
            {
                ReportUnknownKey(head, line);
            }
        }
        // A conditional block left open at the end of the lines is only logged. Its lines have
        // already been skipped.
        if (skipping && traceEnabled)
            debugLog.AppendLine(StringTable.gso(-188937097));
    }

    /// <summary>
    /// First pass over the lines. It uses the same comment, blank-line and block-start/block-end
    /// rules as the main loop, but only acts on lines inside a block. Colour override lines there
    /// go to ParseColorOverride with the split parts and the raw line. Any other line inside a
    /// block is logged when tracing.
    /// </summary>
    private void ScanConditionals(List<string> lines)
    {
        if (lines == null || lines.Count == 0)
            return;
        bool inside = false;
        foreach (string raw in lines)
        {
            // Null entries are treated as empty lines here.
            string line = (raw ?? string.Empty).Trim();
            if (line.Length == 0 || line.StartsWith(StringTable.gso(-188936455)))
                continue;
            List<string> parts = CommandLineSplitter.SplitArguments(line);
            if (parts.Count == 0)
                continue;
            string head = parts[0].ToUpperInvariant();
            if (head == StringTable.gso(-188940131))
            {
                inside = true;
            }
            else if (head == StringTable.gso(-188940147))
            {
                inside = false;
            }
            else if (inside)
            {
                if (head == StringTable.gso(-188937289))
                    ParseColorOverride(parts, raw);
                else if (traceEnabled)
                    debugLog.AppendFormat(StringTable.gso(-188937311), raw);
            }
        }
    }

    /// <summary>
    /// Logs an unknown keyword only when tracing is on and the key is not in ignoredNames.
    /// reportedNames.Add succeeds only the first time, so each key is logged once per run however
    /// many lines use it.
    /// </summary>
    private void ReportUnknownKey(string key, string line)
    {
        if (traceEnabled && !ignoredNames.Contains(key) && reportedNames.Add(key))
            debugLog.AppendFormat(StringTable.gso(-188937223), key, line);
    }

    /// <summary>
    /// Runs DefaultsApplier.NormalizeList on the given argument table for four keys: the ones later
    /// read as Source, Target, Group and Description. Source and Group are paired with the row key,
    /// Target and Description with the column key. A null table does nothing.
    /// </summary>
    private static void RegisterSectionAliases(ArgumentTable args)
    {
        DefaultsApplier applier = new DefaultsApplier();
        applier.arguments = args;
        if (applier.arguments == null)
            return;
        Action<string, string[]> normalize = applier.NormalizeList;
        normalize(StringTable.gso(-188939453), new[] { StringTable.gso(-188937276) });
        normalize(StringTable.gso(-188939599), new[] { StringTable.gso(-188937267) });
        normalize(StringTable.gso(-188937418), new[] { StringTable.gso(-188937276) });
        normalize(StringTable.gso(-188937437), new[] { StringTable.gso(-188937267) });
    }

    private void ApplyCommonAttributes(Element element, ArgumentTable args)
    {
        // Called first, so whatever NormalizeList changes in args is in place before any value
        // below is read.
        RegisterSectionAliases(args);
        string styleName = args.GetValue(StringTable.gso(-188936711));
        // A style name not found in fontsByName falls back to the default entry, which must exist.
        TextStyle style = !string.IsNullOrEmpty(styleName) && fontsByName.ContainsKey(styleName) ? fontsByName[styleName] : fontsByName[StringTable.gso(-188960718)];
        string fontSpec = args.GetValue(StringTable.gso(-188936731));
        string colorSpec = args.GetValue(StringTable.gso(-188936479));
        if (!string.IsNullOrEmpty(fontSpec))
            style = new TextStyle(ParseFont(fontSpec), style.Color);
        if (!string.IsNullOrEmpty(colorSpec))
            style = new TextStyle(style.Font, ResolveColor(colorSpec));
        string linkColor = args.GetValue(StringTable.gso(-188937425));
        bool underline = args.GetBool(StringTable.gso(-188937441), true);
        // Only a label that has a tag value is styled as a link. It is underlined unless the
        // underline flag is false, and never underlined twice. Its colour comes from an explicit
        // link colour, else from backColor2, else from ContrastAccent(backColor). An explicit
        // colour spec skips the accent.
        if (element is LabelElement && !string.IsNullOrEmpty(args.GetValue(StringTable.gso(-188937357))))
        {
            if (underline && (style.Font.Style & FontStyle.Underline) == 0)
                style = new TextStyle(new Font(style.Font, style.Font.Style | FontStyle.Underline), style.Color);
            if (!string.IsNullOrEmpty(linkColor))
            {
                style = new TextStyle(style.Font, ResolveColor(linkColor));
            }
            else if (string.IsNullOrEmpty(colorSpec))
            {
                Color accent = backColor2.HasValue ? backColor2.Value : ContrastAccent(backColor);
                style = new TextStyle(style.Font, accent);
            }
        }
        element.Style = style;
        // The caption also serves as the element's id for elementsById at the end of this method.
        element.Caption = args.GetValue(StringTable.gso(-188959685));

        LabelElement label = element as LabelElement;
        // Labels, columns, boxes, checkboxes and grids all take backColor as their text or grid
        // colour, whatever style colour was chosen above.
        if (label != null)
            label.TextColor = backColor;
        ColumnElement column = element as ColumnElement;
        if (column != null)
            column.textColor = backColor;
        BoxElement box = element as BoxElement;
        if (box != null)
            box.textColor = backColor;
        CheckElement check = element as CheckElement;
        if (check != null)
            check.textColor = backColor;
        GridRenderer grid = element as GridRenderer;
        if (grid != null)
            grid.GridColor = backColor;

        string width = args.GetValue(StringTable.gso(-188969123));
        string height = args.GetValue(StringTable.gso(-188937346));
        // Named width and height keys win. Only a side that is still missing is filled from
        // TryGetPair.
        if (string.IsNullOrEmpty(width) || string.IsNullOrEmpty(height))
        {
            string pairWidth, pairHeight;
            if (args.TryGetPair(out pairWidth, out pairHeight))
            {
                if (string.IsNullOrEmpty(width))
                    width = pairWidth;
                if (string.IsNullOrEmpty(height))
                    height = pairHeight;
            }
        }
        element.WidthExpression = width;
        element.HeightExpression = height;

        element.Anchor = ParseHorizontalAlign(args.GetValue(StringTable.gso(-188936803)));
        // With no explicit alignment, a label whose style name equals the centering keyword is
        // centered.
        if (element is LabelElement && string.IsNullOrEmpty(args.GetValue(StringTable.gso(-188936803))))
        {
            string labelStyle = args.GetValue(StringTable.gso(-188936711));
            if (!string.IsNullOrEmpty(labelStyle) && labelStyle.Equals(StringTable.gso(-188969348), StringComparison.OrdinalIgnoreCase))
                element.Anchor = HorizontalAlign.Center;
        }
        // With no explicit alignment and a default alignment set, labels and columns take the
        // default unless they carry the centering style. Other element kinds keep what
        // ParseHorizontalAlign returned.
        if (string.IsNullOrEmpty(args.GetValue(StringTable.gso(-188936803))) && defaultAlignment.HasValue)
        {
            string styleKey = args.GetValue(StringTable.gso(-188936711));
            bool centered = !string.IsNullOrEmpty(styleKey) && styleKey.Equals(StringTable.gso(-188969348), StringComparison.OrdinalIgnoreCase);
            if (!centered && (element is LabelElement || element is ColumnElement))
                element.Anchor = defaultAlignment.Value;
        }

        element.Source = args.GetValue(StringTable.gso(-188939453));
        element.Target = args.GetValue(StringTable.gso(-188939599));
        element.Group = args.GetValue(StringTable.gso(-188937418));
        element.Description = args.GetValue(StringTable.gso(-188937437));

        string row = args.GetValue(StringTable.gso(-188937276));
        // A row value equal to either of two keywords makes the element visible and puts it in row
        // 0. Any other value, including none, leaves it not visible and parses the row with
        // variables, using 0 as the fallback.
        if (!string.IsNullOrEmpty(row) && (row.Equals(StringTable.gso(-188937370), StringComparison.OrdinalIgnoreCase) || row.Equals(StringTable.gso(-188937387), StringComparison.OrdinalIgnoreCase)))
        {
            element.IsVisible = true;
            element.Row = 0;
        }
        else
        {
            element.IsVisible = false;
            element.Row = ParseIntWithVariables(row, 0);
        }
        element.Column = ParseIntWithVariables(args.GetValue(StringTable.gso(-188937267)), 0);
        element.Tag = args.GetValue(StringTable.gso(-188937357));
        element.Summary = args.GetValue(StringTable.gso(-188936938));
        element.IsSelected = args.GetBool(StringTable.gso(-188936957), false);
        // An element with a caption is registered by it. A later element with the same caption
        // replaces the earlier entry.
        if (!string.IsNullOrEmpty(element.Caption))
            elementsById[element.Caption] = element;
    }

    /// <summary>
    /// Builds a Padding from the arguments or from text. If any of the four side keys is present,
    /// all four are read with 0 as the default, so only left=5 gives (5, 0, 0, 0) and the text is
    /// ignored. Otherwise the text is split on commas, semicolons and spaces.
    /// </summary>
    private static Padding ParsePadding(string text, ArgumentTable args)
    {
        if (args != null)
        {
            if (!string.IsNullOrEmpty(args.GetValue(StringTable.gso(-188937406)))
                || !string.IsNullOrEmpty(args.GetValue(StringTable.gso(-188959541)))
                || !string.IsNullOrEmpty(args.GetValue(StringTable.gso(-188937398)))
                || !string.IsNullOrEmpty(args.GetValue(StringTable.gso(-188937550))))
            {
                int left = args.GetInt(StringTable.gso(-188937406), 0);
                int top = args.GetInt(StringTable.gso(-188959541), 0);
                int right = args.GetInt(StringTable.gso(-188937398), 0);
                int bottom = args.GetInt(StringTable.gso(-188937550), 0);
                return new Padding(left, top, right, bottom);
            }
        }
        if (string.IsNullOrWhiteSpace(text))
            return Padding.Empty;
        string[] values = text.Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries);
        // One number sets all four sides, so "6" gives 6 on every side. A single value that is not
        // a number gives Padding.Empty.
        if (values.Length == 1)
        {
            int all;
            if (int.TryParse(values[0], out all))
                return new Padding(all);
        }
        else if (values.Length >= 4)
        {
            int left = int.Parse(values[0]);
            int top = int.Parse(values[1]);
            int right = int.Parse(values[2]);
            int bottom = int.Parse(values[3]);
            return new Padding(left, top, right, bottom);
        }
        // Two or three values, like blank text, give Padding.Empty.
        return Padding.Empty;
    }
}
