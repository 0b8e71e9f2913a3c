/*
 * Turns a list of layout-script lines into the form's layout blocks, groups, named styles, metrics
 * and error messages. LoadLayout clears the per-layout collections and first calls CollectDefines,
 * which reads only the delimited definition section and hands each colour-mapping line to
 * AddColorMapping. It then walks the lines again: while a grid is open, grid sub-directives go to
 * a BlockBuilder, and every other line is matched against the top-level directives or passed to
 * ReportUnknownDirective. Most element directives call ApplyCommonAttributes, which resolves
 * style, size expressions, anchor and position and records keyed blocks in blocksByName. The
 * two-argument ParsePadding turns either per-side options or a list of numbers into a Padding.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

internal sealed partial class LayoutForm : Form
{
    private void LoadLayout(List<string> lines)
    {
        // Only these collections and flags are reset. namedStyles, metrics, accentColor,
        // alignment, backgroundColor, padding, columnWidth and cellPadding keep their values from
        // an earlier call until a directive in this script assigns them again.
        hideHint = false;
        blocks.Clear();
        blocksByName.Clear();
        errorMessages.Clear();
        inGroup = false;
        groupItems.Clear();
        groups.Clear();
        lastText = null;
        colorPalette.Clear();
        // CollectDefines makes a full separate pass, so whatever AddColorMapping records is
        // already in place before the first directive below is handled, wherever the section sits
        // in the script.
        CollectDefines(lines);

        // builder is non-null only between a grid directive and its closing keyword. skipping is
        // true between the section start and end keywords, whose contents belong to
        // CollectDefines.
        BlockBuilder builder = null;
        bool skipping = false;

        foreach (string line in lines)
        {
            string trimmed = line.Trim();
            // The same blank-line and prefix test appears in CollectDefines, so both passes ignore
            // the same lines.
            if (trimmed.Length == 0 || trimmed.StartsWith(ObfuscatedStringCache.GetString(667366424)))
            {
                continue;
            }

            List<string> tokens = CommandLineSplitter.Split2(trimmed);
            if (tokens.Count == 0)
            {
                continue;
            }

            // The keyword is upper-cased with the invariant culture, so directive names match
            // case-insensitively. The attributes are parsed for every line, including lines that
            // are then skipped.
            string keyword = tokens[0].ToUpperInvariant();
            AttributeSet attributes = AttributeSet.Parse(tokens.Skip(1).ToList());

            // Inside the definition section every line is dropped until the end keyword. Nothing
            // in the section, not even an element directive, produces a block.
            if (skipping)
            {
                if (keyword == ObfuscatedStringCache.GetString(667365888))
                {
                    skipping = false;
                }

                continue;
            }

            // Grid sub-directives are checked first only while a grid is open. A line that matches
            // none of them falls through to the top-level dispatch, so a label written inside a
            // grid is added to blocks at once and the grid stays open. A second grid directive at
            // this point replaces builder, and the first grid is never built.
            if (builder != null)
            {
                if (keyword == ObfuscatedStringCache.GetString(667365735))
                {
                    // Labels are split on '|' without trimming. A missing input yields a single
                    // empty label.
                    builder.labels = (attributes.GetInput() ?? string.Empty).Split(new[] { '|' });
                    continue;
                }

                if (keyword == ObfuscatedStringCache.GetString(667365714))
                {
                    builder.title = attributes.GetInput() ?? string.Empty;
                    // The colour option uses the same key that sets the text colour elsewhere;
                    // here it becomes the grid's accent colour and is applied only when present.
                    string titleColor = attributes.GetOption(ObfuscatedStringCache.GetString(667366432));
                    if (!string.IsNullOrEmpty(titleColor))
                    {
                        builder.accentColor = GetColor(titleColor);
                    }

                    continue;
                }

                // Each option of the grid style line is applied only when given, so fields that
                // are not mentioned keep the BlockBuilder's values. Repeating the line overrides
                // field by field.
                if (keyword == ObfuscatedStringCache.GetString(667365773))
                {
                    string value = attributes.GetOption(ObfuscatedStringCache.GetString(667366452));
                    if (!string.IsNullOrEmpty(value))
                    {
                        builder.alignment = ParseLineStyle(value);
                    }

                    value = attributes.GetOption(ObfuscatedStringCache.GetString(667366458));
                    if (!string.IsNullOrEmpty(value))
                    {
                        // True only when the value equals one literal exactly or a second literal
                        // in any case. Any other given value sets false.
                        builder.showBorder = value == ObfuscatedStringCache.GetString(667394178) || value.Equals(ObfuscatedStringCache.GetString(667391566), StringComparison.OrdinalIgnoreCase);
                    }

                    value = attributes.GetOption(ObfuscatedStringCache.GetString(667366479));
                    if (!string.IsNullOrEmpty(value))
                    {
                        // One special word, compared in any case, gives -1. Other values go
                        // through ParseIntOrDefault with 10 as its fallback.
                        builder.spacing = string.Compare(value, ObfuscatedStringCache.GetString(667366483), StringComparison.OrdinalIgnoreCase) == 0 ? -1 : ParseIntOrDefault(value, 10);
                    }

                    value = attributes.GetOption(ObfuscatedStringCache.GetString(667366502));
                    if (!string.IsNullOrEmpty(value))
                    {
                        // The fallback is 2, and the result is raised to at least 1, so "0" or
                        // "-3" both give a padding of 1.
                        builder.padding = Math.Max(1, ParseIntOrDefault(value, 2));
                    }

                    value = attributes.GetOption(ObfuscatedStringCache.GetString(667366516));
                    if (!string.IsNullOrEmpty(value))
                    {
                        builder.backgroundColor = GetColor(value);
                    }

                    value = attributes.GetOption(ObfuscatedStringCache.GetString(667366525));
                    if (!string.IsNullOrEmpty(value))
                    {
                        builder.foregroundColor = GetColor(value);
                    }

                    value = attributes.GetOption(ObfuscatedStringCache.GetString(667366530));
                    if (!string.IsNullOrEmpty(value))
                    {
                        builder.borderColor = GetColor(value);
                    }

                    continue;
                }

                if (keyword == ObfuscatedStringCache.GetString(667365779))
                {
                    // The column number is 1-based. It comes from the named option first and
                    // otherwise from the primary positional value, which is parsed with the
                    // invariant culture.
                    int columnNumber = attributes.GetInt(ObfuscatedStringCache.GetString(667366539), 0);
                    if (columnNumber <= 0)
                    {
                        string positional = attributes.GetPrimary();
                        if (!string.IsNullOrEmpty(positional))
                        {
                            int.TryParse(positional, NumberStyles.Integer, CultureInfo.InvariantCulture, out columnNumber);
                        }
                    }

                    // A missing, zero or negative column number makes the line a no-op, logged
                    // only when debugging is enabled.
                    if (columnNumber <= 0)
                    {
                        if (debugEnabled)
                        {
                            debugLog.AppendFormat(ObfuscatedStringCache.GetString(667366557), line);
                        }

                        continue;
                    }

                    int columnIndex = columnNumber - 1;
                    // With ColumnCount 2, "3" gives index 2, which is not below 2, so the line is
                    // logged and ignored. Column directives therefore depend on the column count
                    // set on the grid line.
                    if (columnIndex < 0 || columnIndex >= builder.target.ColumnCount)
                    {
                        if (debugEnabled)
                        {
                            debugLog.AppendFormat(ObfuscatedStringCache.GetString(667366604), columnNumber, builder.target.ColumnCount, line);
                        }

                        continue;
                    }

                    GridElement.ColumnStyle columnStyle = new GridElement.ColumnStyle();
                    // The alignment is read from the align key used for block anchors, then from a
                    // second key. HasAlignment records that one was given, because the alignment
                    // value alone cannot show absence.
                    string alignValue = attributes.GetOption(ObfuscatedStringCache.GetString(667366660));
                    if (string.IsNullOrEmpty(alignValue))
                    {
                        alignValue = attributes.GetOption(ObfuscatedStringCache.GetString(667366664));
                    }

                    if (!string.IsNullOrEmpty(alignValue))
                    {
                        columnStyle.HasAlignment = true;
                        columnStyle.Alignment = ParseTextAlign(alignValue);
                    }

                    string styleName = attributes.GetOption(ObfuscatedStringCache.GetString(667366680));
                    string fontSpec = attributes.GetOption(ObfuscatedStringCache.GetString(667366700));
                    string colorSpec = attributes.GetOption(ObfuscatedStringCache.GetString(667366432));
                    // The column font starts from the grid's own Style. A known named style
                    // replaces it, and an unknown name is ignored silently. Then the font and
                    // colour options override one part each. For example, a named style with font
                    // F1 and colour C1 plus a colour option C2 gives F1 with C2.
                    if (!string.IsNullOrEmpty(styleName) || !string.IsNullOrEmpty(fontSpec) || !string.IsNullOrEmpty(colorSpec))
                    {
                        TextStyle style = builder.target.Style;
                        TextStyle namedStyle;
                        if (!string.IsNullOrEmpty(styleName) && namedStyles.TryGetValue(styleName, out namedStyle))
                        {
                            style = namedStyle;
                        }

                        if (!string.IsNullOrEmpty(fontSpec))
                        {
                            style = new TextStyle(ParseFont(fontSpec), style.Color);
                        }

                        if (!string.IsNullOrEmpty(colorSpec))
                        {
                            style = new TextStyle(style.Font, GetColor(colorSpec));
                        }

                        columnStyle.HasFont = true;
                        columnStyle.Font = style;
                    }

                    // A later column directive for the same column replaces the earlier style as a
                    // whole; the two are not merged.
                    builder.items[columnIndex] = columnStyle;
                    continue;
                }

                if (keyword == ObfuscatedStringCache.GetString(667365739))
                {
                    // The row is stored before its cells are examined, so rowIndex (Count - 1) is
                    // this row. Without a target the raw cells are kept unchanged.
                    string[] cells = (attributes.GetInput() ?? string.Empty).Split(new[] { '|' });
                    builder.rows.Add(cells);
                    if (builder.target == null)
                    {
                        continue;
                    }

                    int rowIndex = builder.rows.Count - 1;
                    for (int cellIndex = 0; cellIndex < cells.Length; cellIndex++)
                    {
                        string cellText = cells[cellIndex] != null ? cells[cellIndex].Trim() : string.Empty;
                        Match cellMatch = cellRegex.Match(cellText);
                        // A cell matching cellRegex gets an override whose text comes from one
                        // named group. The optional tail group is scanned by attributeRegex for
                        // key/value pairs with lower-cased keys. Only two keys are recognised: one
                        // sets the back colour and the other the fore colour, and unknown keys are
                        // ignored.
                        if (cellMatch.Success)
                        {
                            GridElement.CellOverride cell = new GridElement.CellOverride();
                            cell.Text = (cellMatch.Groups[ObfuscatedStringCache.GetString(667366711)].Value ?? string.Empty).Trim();
                            cell.MinWidth = 0;
                            cell.MinHeight = 0;
                            string tail = cellMatch.Groups[ObfuscatedStringCache.GetString(667366715)].Success ? cellMatch.Groups[ObfuscatedStringCache.GetString(667366715)].Value : string.Empty;
                            if (!string.IsNullOrEmpty(tail))
                            {
                                foreach (Match attributeMatch in attributeRegex.Matches(tail))
                                {
                                    string attributeKey = attributeMatch.Groups[ObfuscatedStringCache.GetString(667366734)].Value.ToLowerInvariant();
                                    string attributeValue = attributeMatch.Groups[ObfuscatedStringCache.GetString(667366736)].Value;
                                    if (attributeKey == ObfuscatedStringCache.GetString(667366530))
                                    {
                                        cell.BackColorOverride = GetColor(attributeValue);
                                    }

                                    if (attributeKey == ObfuscatedStringCache.GetString(667366525))
                                    {
                                        cell.ForeColorOverride = GetColor(attributeValue);
                                    }
                                }
                            }

                            // The override is keyed by (row, column). The cell's text in rows is
                            // blanked so that only the override supplies the cell's content.
                            builder.target.CellLayouts[(rowIndex, cellIndex)] = cell;
                            cells[cellIndex] = string.Empty;
                            builder.rows[rowIndex] = cells;
                        }
                        else if (cellText.Length >= 8 && cellText.StartsWith(ObfuscatedStringCache.GetString(667366746), StringComparison.OrdinalIgnoreCase) && cellText.EndsWith(ObfuscatedStringCache.GetString(667366760)))
                        {
                            List<string> cellTokens = CommandLineSplitter.Split2(cellText.Substring(1, cellText.Length - 2));
                            // Only an inner line whose first token is the button directive keyword
                            // becomes a cell override. Text falls back to the same default as a
                            // top-level button, width and height default to 0, and the colours are
                            // set only when given. Cells matching neither form remain plain text.
                            if (cellTokens.Count > 0 && cellTokens[0].Equals(ObfuscatedStringCache.GetString(667385855), StringComparison.OrdinalIgnoreCase))
                            {
                                AttributeSet cellAttributes = AttributeSet.Parse(cellTokens.Skip(1).ToList());
                                GridElement.CellOverride cell = new GridElement.CellOverride
                                {
                                    Text = cellAttributes.GetOption(ObfuscatedStringCache.GetString(667366711)) ?? ObfuscatedStringCache.GetString(667366768),
                                    Note = cellAttributes.GetOption(ObfuscatedStringCache.GetString(667366789)) ?? string.Empty,
                                    IsSpanned = cellAttributes.GetBool(ObfuscatedStringCache.GetString(667366794), false),
                                    MinWidth = cellAttributes.GetInt(ObfuscatedStringCache.GetString(667366814), 0),
                                    MinHeight = cellAttributes.GetInt(ObfuscatedStringCache.GetString(667366822), 0)
                                };
                                string backSpec = cellAttributes.GetOption(ObfuscatedStringCache.GetString(667366530));
                                if (!string.IsNullOrEmpty(backSpec))
                                {
                                    cell.BackColorOverride = GetColor(backSpec);
                                }

                                string foreSpec = cellAttributes.GetOption(ObfuscatedStringCache.GetString(667366525));
                                if (!string.IsNullOrEmpty(foreSpec))
                                {
                                    cell.ForeColorOverride = GetColor(foreSpec);
                                }

                                builder.target.CellLayouts[(rowIndex, cellIndex)] = cell;
                                cells[cellIndex] = string.Empty;
                                builder.rows[rowIndex] = cells;
                            }
                        }
                    }

                    continue;
                }

                if (keyword == ObfuscatedStringCache.GetString(667365758))
                {
                    // The finished grid is appended when the closing keyword is reached, not where
                    // the grid began. Blocks added while the grid was open therefore come before
                    // it in blocks.
                    blocks.Add(builder.Build());
                    builder = null;
                    continue;
                }
            }

            if (keyword == ObfuscatedStringCache.GetString(667365834))
            {
                // The variable name is the text from index 3 up to the first '=', trimmed, and the
                // expression is everything after '='. If the name slice is " gap " and the
                // expression is "4*2", metrics["gap"] becomes 8. A failed evaluation leaves any
                // earlier value in place. Because metrics is also the variable table, later
                // definitions can use earlier ones.
                int equalsIndex = trimmed.IndexOf('=');
                if (equalsIndex > 0)
                {
                    string variableName = trimmed.Substring(3, equalsIndex - 3).Trim();
                    double result;
                    if (ExpressionEvaluator.TryEvaluate(trimmed.Substring(equalsIndex + 1).Trim(), metrics, out result))
                    {
                        metrics[variableName] = result;
                    }
                }
            }
            else if (keyword == ObfuscatedStringCache.GetString(667365856))
            {
                Color color = GetColor(attributes.GetFirstValue());
                // accentColor is form-wide. ApplyCommonAttributes uses it for link labels that
                // have neither a link colour nor an explicit colour.
                accentColor = color;
            }
            else if (keyword == ObfuscatedStringCache.GetString(667365872))
            {
                // A top-level section start: lines up to the end keyword are skipped by the check
                // at the top of the loop.
                skipping = true;
            }
            else if (keyword == ObfuscatedStringCache.GetString(667365888))
            {
                skipping = false;
            }
            else if (keyword == ObfuscatedStringCache.GetString(667365916))
            {
                TextAlignment textAlignment = ParseTextAlign(attributes.GetFirstValue());
                // alignment is nullable. Once set, it becomes the DefaultAlignment of later grids
                // and the anchor of later labels and boxes that have no align option.
                alignment = textAlignment;
            }
            else if (keyword == ObfuscatedStringCache.GetString(667365588) || keyword == ObfuscatedStringCache.GetString(667365571))
            {
                // Two keywords set the same colour. Each element copies backgroundColor in
                // ApplyCommonAttributes when it is declared, so changing it affects only the
                // elements that follow.
                backgroundColor = GetColor(attributes.GetFirstValue());
            }
            else if (keyword == ObfuscatedStringCache.GetString(667365605))
            {
                padding = ParsePadding(attributes.GetFirstValue());
            }
            else if (keyword == ObfuscatedStringCache.GetString(667365627))
            {
                int width;
                // Only widths above 100 are accepted: "100" is ignored and "101" is stored.
                // columnWidth is the default MaxWidth for later boxes and lists.
                if (int.TryParse(attributes.GetFirstValue(), NumberStyles.Integer, CultureInfo.InvariantCulture, out width) && width > 100)
                {
                    columnWidth = width;
                }
            }
            else if (keyword == ObfuscatedStringCache.GetString(667365642))
            {
                // The primary value names the style. A font or colour that is not given is taken
                // from the base named style, whose key must already exist in namedStyles, or the
                // indexer throws KeyNotFoundException. Reusing a name overwrites it, including the
                // base key, which changes the defaults for later styles and blocks.
                string styleKey = attributes.GetPrimary();
                if (!string.IsNullOrEmpty(styleKey))
                {
                    string fontSpec = attributes.GetOption(ObfuscatedStringCache.GetString(667366700));
                    string colorSpec = attributes.GetOption(ObfuscatedStringCache.GetString(667366432));
                    TextStyle style = new TextStyle(
                        string.IsNullOrEmpty(fontSpec) ? namedStyles[ObfuscatedStringCache.GetString(667365522)].Font : ParseFont(fontSpec),
                        string.IsNullOrEmpty(colorSpec) ? namedStyles[ObfuscatedStringCache.GetString(667365522)].Color : GetColor(colorSpec));
                    namedStyles[styleKey] = style;
                }
            }
            else if (keyword == ObfuscatedStringCache.GetString(667365662))
            {
                LabelElement label = new LabelElement();
                // ApplyCommonAttributes runs before the element-specific fields are set, and it
                // registers the block by key, so blocksByName already holds this object.
                ApplyCommonAttributes(label, attributes);
                label.text = attributes.GetInput() ?? string.Empty;
                blocks.Add(label);
            }
            else if (keyword == ObfuscatedStringCache.GetString(667365665))
            {
                BoxElement box = new BoxElement();
                ApplyCommonAttributes(box, attributes);
                string boxText = attributes.GetInput() ?? string.Empty;
                box.Text = UnescapeText(boxText);
                // The width option is used when present. Otherwise the columnWidth in effect at
                // this line applies.
                box.MaxWidth = attributes.GetInt(ObfuscatedStringCache.GetString(667366814), columnWidth);
                blocks.Add(box);
            }
            else if (keyword == ObfuscatedStringCache.GetString(667365684))
            {
                ComboElement combo = new ComboElement();
                ApplyCommonAttributes(combo, attributes);
                combo.maxWidth = attributes.GetInt(ObfuscatedStringCache.GetString(667366814), columnWidth);
                // Entries are split on ';', with empty entries dropped and the rest trimmed, so
                // "a; b;;c" becomes ["a","b","c"].
                string[] entries = (attributes.GetOption(ObfuscatedStringCache.GetString(667366374)) ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                combo.lines = entries.Select(entry => entry.Trim()).ToArray();
                blocks.Add(combo);
            }
            else if (keyword == ObfuscatedStringCache.GetString(667365690))
            {
                ImageBlock imageBlock = new ImageBlock();
                ApplyCommonAttributes(imageBlock, attributes);
                // The path option wins over the first positional value. The size option is parsed
                // unless it equals one special word, compared in any case, in which case imageSize
                // keeps its default.
                string imagePath = attributes.GetOption(ObfuscatedStringCache.GetString(667366830)) ?? attributes.GetFirstValue();
                imageBlock.image = LoadImage(imagePath);
                string sizeSpec = attributes.GetOption(ObfuscatedStringCache.GetString(667366832));
                if (!string.IsNullOrEmpty(sizeSpec) && !sizeSpec.Equals(ObfuscatedStringCache.GetString(667366843), StringComparison.OrdinalIgnoreCase))
                {
                    imageBlock.imageSize = ParseDimensions(sizeSpec);
                }

                blocks.Add(imageBlock);
                // A missing image does not stop the block from being added. An error message with
                // the optional key, the requested path, the current directory and the startup path
                // is queued instead.
                if (imageBlock.image == null)
                {
                    string keyText = string.IsNullOrEmpty(imageBlock.Key) ? string.Empty : ObfuscatedStringCache.GetString(667366858) + imageBlock.Key + ObfuscatedStringCache.GetString(667403059);
                    errorMessages.Add(ObfuscatedStringCache.GetString(667365690) + keyText + ObfuscatedStringCache.GetString(667366878) + imagePath + ObfuscatedStringCache.GetString(667366883) + Environment.CurrentDirectory + ObfuscatedStringCache.GetString(667366930) + Application.StartupPath + ObfuscatedStringCache.GetString(667366945));
                }
            }
            else if (keyword == ObfuscatedStringCache.GetString(667365499))
            {
                IconElement icon = new IconElement();
                ApplyCommonAttributes(icon, attributes);
                // The payload comes from its option, then from the input, then from an empty
                // string. The size option is applied only when present.
                icon.Payload = attributes.GetOption(ObfuscatedStringCache.GetString(667366955)) ?? attributes.GetInput() ?? string.Empty;
                string iconSize = attributes.GetOption(ObfuscatedStringCache.GetString(667366832));
                if (!string.IsNullOrEmpty(iconSize))
                {
                    icon.preferredSize = ParseDimensions(iconSize);
                }

                blocks.Add(icon);
            }
            else if (keyword == ObfuscatedStringCache.GetString(667385855))
            {
                ActiveLink link = new ActiveLink();
                ApplyCommonAttributes(link, attributes);
                // The text falls back from the option to the input to a default string. The
                // minimum size defaults to 100 by 28.
                link.Text = attributes.GetOption(ObfuscatedStringCache.GetString(667366711)) ?? attributes.GetInput() ?? ObfuscatedStringCache.GetString(667366768);
                link.MinWidth = attributes.GetInt(ObfuscatedStringCache.GetString(667366814), 100);
                link.MinHeight = attributes.GetInt(ObfuscatedStringCache.GetString(667366822), 28);
                string option = attributes.GetOption(ObfuscatedStringCache.GetString(667366452));
                if (!string.IsNullOrEmpty(option))
                {
                    link.Theme = ParseLineStyle(option);
                }

                option = attributes.GetOption(ObfuscatedStringCache.GetString(667366458));
                if (!string.IsNullOrEmpty(option))
                {
                    link.FillBackground = option == ObfuscatedStringCache.GetString(667394178) || option.Equals(ObfuscatedStringCache.GetString(667391566), StringComparison.OrdinalIgnoreCase);
                }

                option = attributes.GetOption(ObfuscatedStringCache.GetString(667366479));
                if (!string.IsNullOrEmpty(option))
                {
                    // int.Parse here throws FormatException on a non-numeric value, unlike the
                    // ParseIntOrDefault call in the grid style branch. The same special word again
                    // gives -1.
                    link.CornerRadius = string.Compare(option, ObfuscatedStringCache.GetString(667366483), StringComparison.OrdinalIgnoreCase) == 0 ? -1 : int.Parse(option, CultureInfo.InvariantCulture);
                }

                option = attributes.GetOption(ObfuscatedStringCache.GetString(667366502));
                if (!string.IsNullOrEmpty(option))
                {
                    link.BorderWidth = Math.Max(1, int.Parse(option, CultureInfo.InvariantCulture));
                }

                option = attributes.GetOption(ObfuscatedStringCache.GetString(667366516));
                if (!string.IsNullOrEmpty(option))
                {
                    link.BackgroundColor = GetColor(option);
                }

                option = attributes.GetOption(ObfuscatedStringCache.GetString(667366525));
                if (!string.IsNullOrEmpty(option))
                {
                    // These keys match the grid style options, but here the fore-colour key fills
                    // BorderColor and the border-colour key fills TextColor.
                    link.BorderColor = GetColor(option);
                }

                option = attributes.GetOption(ObfuscatedStringCache.GetString(667366530));
                if (!string.IsNullOrEmpty(option))
                {
                    link.TextColor = GetColor(option);
                }

                option = attributes.GetOption(ObfuscatedStringCache.GetString(667366974));
                if (!string.IsNullOrEmpty(option))
                {
                    link.IsInteractive = option == ObfuscatedStringCache.GetString(667394178) || option.Equals(ObfuscatedStringCache.GetString(667391566), StringComparison.OrdinalIgnoreCase);
                }

                blocks.Add(link);
                // Only buttons and toggles are collected into the open group, and each is also in
                // blocks.
                if (inGroup)
                {
                    groupItems.Add(link);
                }
            }
            else if (keyword == ObfuscatedStringCache.GetString(667365819))
            {
                CheckElement check = new CheckElement();
                ApplyCommonAttributes(check, attributes);
                check.text = attributes.GetOption(ObfuscatedStringCache.GetString(667366711)) ?? attributes.GetInput() ?? string.Empty;
                check.isChecked = attributes.GetBool(ObfuscatedStringCache.GetString(667366989), false);
                string side = attributes.GetOption(ObfuscatedStringCache.GetString(667366995));
                if (!string.IsNullOrEmpty(side))
                {
                    // A given side option puts the switch on the left unless it equals one
                    // literal, in any case. Without the option the element's own default stays.
                    check.switchOnLeft = !side.Equals(ObfuscatedStringCache.GetString(667367009), StringComparison.OrdinalIgnoreCase);
                }

                // The element's current gap is the default, so leaving out the option keeps the
                // value CheckElement starts with.
                check.gap = attributes.GetInt(ObfuscatedStringCache.GetString(667367028), check.gap);
                check.rounded = attributes.GetBool(ObfuscatedStringCache.GetString(667367033), false);
                string checkStyle = attributes.GetOption(ObfuscatedStringCache.GetString(667366680));
                // The rounded flag can come from the bool option or from a style option whose
                // value equals that same word. The style check applies only when the flag is still
                // false.
                if (!check.rounded && !string.IsNullOrEmpty(checkStyle))
                {
                    check.rounded = checkStyle.Equals(ObfuscatedStringCache.GetString(667367033), StringComparison.OrdinalIgnoreCase);
                }

                blocks.Add(check);
                if (inGroup)
                {
                    groupItems.Add(check);
                }
            }
            else if (keyword == ObfuscatedStringCache.GetString(667365710))
            {
                GridElement grid = new GridElement();
                ApplyCommonAttributes(grid, attributes);
                // A script with no alignment directive gives the enum's default value. ColumnCount
                // is at least 1, and the widths are parsed for exactly that many columns.
                grid.DefaultAlignment = alignment.GetValueOrDefault();
                grid.ColumnCount = Math.Max(1, attributes.GetInt(ObfuscatedStringCache.GetString(667367054), 1));
                grid.ColumnWidths = ParseColumnWidths(attributes.GetOption(ObfuscatedStringCache.GetString(667367057)), grid.ColumnCount);
                // The grid is not added yet: it stays in builder, receiving sub-directives, until
                // the closing keyword calls Build.
                builder = new BlockBuilder { target = grid };
            }
            else if (keyword == ObfuscatedStringCache.GetString(667365792))
            {
                // The height defaults to 8 and is clamped at 0 or above.
                int spacerHeight = Math.Max(0, attributes.GetInt(ObfuscatedStringCache.GetString(667366822), 8));
                SpacerElement spacer = new SpacerElement
                {
                    SpacerHeight = spacerHeight,
                    WidthExpression = ObfuscatedStringCache.GetString(667404299),
                    HeightExpression = ObfuscatedStringCache.GetString(667404299)
                };
                ApplyCommonAttributes(spacer, attributes);
                // Assigned again after ApplyCommonAttributes so that the clamped height is the
                // value left on the spacer.
                spacer.SpacerHeight = spacerHeight;
                blocks.Add(spacer);
            }
            else if (keyword == ObfuscatedStringCache.GetString(667365968))
            {
                // The text comes from the key option, the same key ApplyCommonAttributes stores as
                // Key, and otherwise from the first value. An empty result leaves lastText
                // unchanged.
                string text = attributes.GetOption(ObfuscatedStringCache.GetString(667367078));
                if (string.IsNullOrEmpty(text))
                {
                    text = attributes.GetFirstValue();
                }

                if (!string.IsNullOrEmpty(text))
                {
                    lastText = text.Trim();
                }
            }
            else if (keyword == ObfuscatedStringCache.GetString(667365611))
            {
                string paddingSpec = attributes.GetFirstValue();
                // The two-argument overload lets explicit side options override the positional
                // list.
                cellPadding = ParsePadding(paddingSpec, attributes);
            }
            else if (keyword == ObfuscatedStringCache.GetString(667365932))
            {
                // Starting a group discards items from any earlier unfinished group.
                inGroup = true;
                groupItems.Clear();
            }
            else if (keyword == ObfuscatedStringCache.GetString(667365947))
            {
                // An empty group is not recorded. Either way, the group state is reset for the
                // next group.
                if (inGroup && groupItems.Count > 0)
                {
                    ElementGroup group = new ElementGroup();
                    group.Items.AddRange(groupItems);
                    groups.Add(group);
                }

                inGroup = false;
                groupItems.Clear();
            }
            else if (keyword == ObfuscatedStringCache.GetString(667365852))
            {
                // This keyword is recognised and does nothing, so it is never reported as unknown.
                continue;
            }
            else
            {
                ReportUnknownDirective(keyword, trimmed);
            }
        }

        // A definition section that is never closed silently swallows the rest of the script; only
        // debug mode records it.
        if (skipping && debugEnabled)
        {
            debugLog.AppendLine(ObfuscatedStringCache.GetString(667367087));
        }
    }

    /// <summary>
    /// CollectDefines uses the same start and end keywords as the main pass. Inside the section it
    /// passes only colour-mapping lines, as tokens plus the original line, to AddColorMapping, and
    /// logs other keywords when debugging. Lines outside the section are ignored. Null entries are
    /// treated as blank here.
    /// </summary>
    private void CollectDefines(List<string> lines)
    {
        if (lines == null || lines.Count == 0)
        {
            return;
        }

        bool inSection = false;
        foreach (string line in lines)
        {
            string trimmed = (line ?? string.Empty).Trim();
            if (trimmed.Length == 0 || trimmed.StartsWith(ObfuscatedStringCache.GetString(667366424)))
            {
                continue;
            }

            List<string> tokens = CommandLineSplitter.Split2(trimmed);
            if (tokens.Count == 0)
            {
                continue;
            }

            string keyword = tokens[0].ToUpperInvariant();
            if (keyword == ObfuscatedStringCache.GetString(667365872))
            {
                inSection = true;
            }
            else if (keyword == ObfuscatedStringCache.GetString(667365888))
            {
                inSection = false;
            }
            else if (inSection)
            {
                if (keyword == ObfuscatedStringCache.GetString(667367151))
                {
                    AddColorMapping(tokens, line);
                }
                else if (debugEnabled)
                {
                    debugLog.AppendFormat(ObfuscatedStringCache.GetString(667367153), line);
                }
            }
        }
    }

    /// <summary>
    /// reportedCodes.Add returns false for a keyword it already holds, so each unknown keyword is
    /// logged once per set lifetime. Keywords in the keywords set are never logged, including grid
    /// sub-directives met with no grid open, which reach this method because no branch above takes
    /// them.
    /// </summary>
    private void ReportUnknownDirective(string keyword, string line)
    {
        if (debugEnabled && !keywords.Contains(keyword) && reportedCodes.Add(keyword))
        {
            debugLog.AppendFormat(ObfuscatedStringCache.GetString(667367209), keyword, line);
        }
    }

    /// <summary>
    /// It wraps the attributes in an ArgumentBinder and, unless Arguments is null, calls
    /// ApplyValues with four option keys, each paired with a one-element key list. These four keys
    /// are the ones ApplyCommonAttributes later reads into Name, Subtitle, Icon and Tooltip, and
    /// the paired keys are those read for Row and Column.
    /// </summary>
    private static void ApplyStyleDefaults(AttributeSet attributes)
    {
        ArgumentBinder binder = new ArgumentBinder();
        binder.Arguments = attributes;
        if (binder.Arguments == null)
        {
            return;
        }

        Action<string, string[]> apply = binder.ApplyValues;
        apply(ObfuscatedStringCache.GetString(667365280), new string[] { ObfuscatedStringCache.GetString(667367260) });
        apply(ObfuscatedStringCache.GetString(667365302), new string[] { ObfuscatedStringCache.GetString(667367269) });
        apply(ObfuscatedStringCache.GetString(667367278), new string[] { ObfuscatedStringCache.GetString(667367260) });
        apply(ObfuscatedStringCache.GetString(667367283), new string[] { ObfuscatedStringCache.GetString(667367269) });
    }

    private void ApplyCommonAttributes(Block block, AttributeSet attributes)
    {
        // This runs first, so every option read below sees the attribute set after ApplyValues.
        ApplyStyleDefaults(attributes);
        TextStyle style;
        string styleName = attributes.GetOption(ObfuscatedStringCache.GetString(667366680));
        // The named style is used only if it exists; otherwise the base style applies. The font
        // and colour options then replace one part each: a style with F1 and C1 plus font F2 and
        // colour C2 becomes F2 with C2.
        style = !string.IsNullOrEmpty(styleName) && namedStyles.ContainsKey(styleName) ? namedStyles[styleName] : namedStyles[ObfuscatedStringCache.GetString(667365522)];
        string colorSpec;
        string fontSpec = attributes.GetOption(ObfuscatedStringCache.GetString(667366700));
        colorSpec = attributes.GetOption(ObfuscatedStringCache.GetString(667366432));
        if (!string.IsNullOrEmpty(fontSpec))
        {
            style = new TextStyle(ParseFont(fontSpec), style.Color);
        }

        if (!string.IsNullOrEmpty(colorSpec))
        {
            style = new TextStyle(style.Font, GetColor(colorSpec));
        }

        // A label with a URL option is styled as a link. Underlining defaults to on and is added
        // only if the font lacks it. The link colour wins over everything; if neither a link
        // colour nor an explicit colour is given, accentColor is used, or, when no accent is set,
        // the contrast colour of the current background.
        string linkColor = attributes.GetOption(ObfuscatedStringCache.GetString(667367303));
        bool underline = attributes.GetBool(ObfuscatedStringCache.GetString(667367319), true);
        if (block is LabelElement && !string.IsNullOrEmpty(attributes.GetOption(ObfuscatedStringCache.GetString(667367331))))
        {
            if (underline && (style.Font.Style & FontStyle.Underline) == 0)
            {
                style = new TextStyle(new Font(style.Font, style.Font.Style | FontStyle.Underline), style.Color);
            }

            if (!string.IsNullOrEmpty(linkColor))
            {
                style = new TextStyle(style.Font, GetColor(linkColor));
            }
            else if (string.IsNullOrEmpty(colorSpec))
            {
                Color color = accentColor ?? GetContrastColor(backgroundColor);
                style = new TextStyle(style.Font, color);
            }
        }

        block.Style = style;
        // The key is read here but registered in blocksByName only at the end, after the block is
        // fully set up. A later block with the same key replaces the earlier entry.
        block.Key = attributes.GetOption(ObfuscatedStringCache.GetString(667367078));
        // Each of these element types receives the backgroundColor in effect at the moment it is
        // declared.
        if (block is LabelElement label)
        {
            label.textColor = backgroundColor;
        }

        if (block is BoxElement box)
        {
            box.TextForeColor = backgroundColor;
        }

        if (block is ComboElement combo)
        {
            combo.textColor = backgroundColor;
        }

        if (block is CheckElement check)
        {
            check.textColor = backgroundColor;
        }

        if (block is GridElement grid)
        {
            grid.HeaderTextColor = backgroundColor;
        }

        string widthExpression = attributes.GetOption(ObfuscatedStringCache.GetString(667367350));
        string heightExpression = attributes.GetOption(ObfuscatedStringCache.GetString(667367358));
        // Named width and height options take priority. TryGetPair supplies only the missing one,
        // so a width option plus the pair ("200","30") keeps the width option and takes "30" as
        // the height.
        if (string.IsNullOrEmpty(widthExpression) || string.IsNullOrEmpty(heightExpression))
        {
            string first;
            string second;
            if (attributes.TryGetPair(out first, out second))
            {
                if (string.IsNullOrEmpty(widthExpression))
                {
                    widthExpression = first;
                }

                if (string.IsNullOrEmpty(heightExpression))
                {
                    heightExpression = second;
                }
            }
        }

        block.WidthExpression = widthExpression;
        block.HeightExpression = heightExpression;
        // The anchor is resolved in order: the align option first. A label with no align option
        // but the special style gets Center. Otherwise labels and boxes fall back to the global
        // alignment when one is set.
        block.Anchor = ParseTextAlign(attributes.GetOption(ObfuscatedStringCache.GetString(667366660)));
        if (block is LabelElement && string.IsNullOrEmpty(attributes.GetOption(ObfuscatedStringCache.GetString(667366660))))
        {
            string labelStyle = attributes.GetOption(ObfuscatedStringCache.GetString(667366680));
            if (!string.IsNullOrEmpty(labelStyle) && labelStyle.Equals(ObfuscatedStringCache.GetString(667358704), StringComparison.OrdinalIgnoreCase))
            {
                block.Anchor = TextAlignment.Center;
            }
        }

        if (string.IsNullOrEmpty(attributes.GetOption(ObfuscatedStringCache.GetString(667366660))) && alignment.HasValue)
        {
            string blockStyle = attributes.GetOption(ObfuscatedStringCache.GetString(667366680));
            if (!(string.IsNullOrEmpty(blockStyle) ? false : blockStyle.Equals(ObfuscatedStringCache.GetString(667358704), StringComparison.OrdinalIgnoreCase)))
            {
                if (block is LabelElement || block is BoxElement)
                {
                    block.Anchor = alignment.Value;
                }
            }
        }

        // Name, Subtitle, Icon and Tooltip are read from the same keys passed to ApplyValues in
        // ApplyStyleDefaults.
        block.Name = attributes.GetOption(ObfuscatedStringCache.GetString(667365280));
        block.Subtitle = attributes.GetOption(ObfuscatedStringCache.GetString(667365302));
        block.Icon = attributes.GetOption(ObfuscatedStringCache.GetString(667367278));
        block.Tooltip = attributes.GetOption(ObfuscatedStringCache.GetString(667367283));
        string heightSpec = attributes.GetOption(ObfuscatedStringCache.GetString(667367260));
        if (!string.IsNullOrEmpty(heightSpec))
        {
            // Either of two literals, in any case, marks the block visible at row 0. Any other
            // value, or no value, leaves it not visible, with the row from ParseIntOrVariable
            // falling back to 0.
            if (heightSpec.Equals(ObfuscatedStringCache.GetString(667367366), StringComparison.OrdinalIgnoreCase) || heightSpec.Equals(ObfuscatedStringCache.GetString(667367381), StringComparison.OrdinalIgnoreCase))
            {
                block.IsVisible = true;
                block.Row = 0;
            }
            else
            {
                block.IsVisible = false;
                block.Row = ParseIntOrVariable(heightSpec, 0);
            }
        }
        else
        {
            block.IsVisible = false;
            block.Row = ParseIntOrVariable(heightSpec, 0);
        }
        // Column uses the same fallback of 0. IsEnabled defaults to false when its option is
        // absent, and that option key is also the one read as IsSpanned for grid cells.
        block.Column = ParseIntOrVariable(attributes.GetOption(ObfuscatedStringCache.GetString(667367269)), 0);
        block.Url = attributes.GetOption(ObfuscatedStringCache.GetString(667367331));
        block.Target = attributes.GetOption(ObfuscatedStringCache.GetString(667366789));
        block.IsEnabled = attributes.GetBool(ObfuscatedStringCache.GetString(667366794), false);
        if (!string.IsNullOrEmpty(block.Key))
        {
            blocksByName[block.Key] = block;
        }
    }

    /// <summary>
    /// When any of the four side options is present, they alone decide the result and missing sides
    /// are 0, so left=4 and top=2 give (4,2,0,0). The text is ignored in that case.
    /// </summary>
    private static Padding ParsePadding(string text, AttributeSet attributes)
    {
        if (attributes != null && (!string.IsNullOrEmpty(attributes.GetOption(ObfuscatedStringCache.GetString(667367386))) || !string.IsNullOrEmpty(attributes.GetOption(ObfuscatedStringCache.GetString(667367394))) || !string.IsNullOrEmpty(attributes.GetOption(ObfuscatedStringCache.GetString(667367402))) || !string.IsNullOrEmpty(attributes.GetOption(ObfuscatedStringCache.GetString(667396984)))))
        {
            int left = attributes.GetInt(ObfuscatedStringCache.GetString(667367386), 0);
            int top = attributes.GetInt(ObfuscatedStringCache.GetString(667367394), 0);
            int right = attributes.GetInt(ObfuscatedStringCache.GetString(667367402), 0);
            int bottom = attributes.GetInt(ObfuscatedStringCache.GetString(667396984), 0);
            return new Padding(left, top, right, bottom);
        }

        if (string.IsNullOrWhiteSpace(text))
        {
            return Padding.Empty;
        }

        // Commas, semicolons and spaces all separate values: "4" pads every side by 4, and "4, 8 4
        // 8" gives left 4, top 8, right 4, bottom 8. Two or three values, or a single non-numeric
        // value, give Padding.Empty. From the fifth value on, values are ignored, and int.Parse
        // throws if any of the first four is not a number.
        string[] parts = text.Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 1)
        {
            int all;
            if (int.TryParse(parts[0], out all))
            {
                return new Padding(all);
            }
        }
        else if (parts.Length >= 4)
        {
            int left = int.Parse(parts[0]);
            int top = int.Parse(parts[1]);
            int right = int.Parse(parts[2]);
            int bottom = int.Parse(parts[3]);
            return new Padding(left, top, right, bottom);
        }

        return Padding.Empty;
    }
}
