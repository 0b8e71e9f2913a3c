/*
 * Computes the dialog's layout, paints its hover highlight and handles its clicks. LayoutNodes
 * makes two passes over the block list. Each block is measured, sized by its type, placed relative
 * to the previous block or to named blocks through PositionNode, and kept inside the column. It
 * then sizes the canvas and scroll bar and, in debug mode, logs sizes, overlaps and blocks that
 * fall outside the content. Mouse handlers add scrollOffset to the pointer Y so that hit tests on
 * blocks and hitRegions use content coordinates. A click can toggle a check element, open a link,
 * run a command or close the form with OK, and ResetScrollState re-renders while keeping the
 * scroll position.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Text;
using System.Windows.Forms;

internal sealed partial class LayoutForm : Form
{
	/// <summary>
	/// Runs two full passes so that a block anchored to a block later in the list can use bounds
	/// set in the first pass, since anchors only count once HasBounds is true. extentRight and
	/// extentBottom only ever grow, so they end as the largest right and bottom edges over both
	/// passes. Per-block debug details are written only in the second pass.
	/// </summary>
	private void LayoutNodes()
	{
		// The measuring Graphics comes from this scope and is disposed in the finally block at the
		// end, even if layout throws.
		LayoutForm.GraphicsScope scope = this.CreateMeasureContext();
		try
		{
			Graphics graphics = scope.Canvas;
			// Extents start at the padding corner, so an empty block list still gives a
			// padding-only content size.
			this.extentRight = this.padding.Left;
			this.extentBottom = this.padding.Top;
			if (this.debugEnabled)
			{
				this.debugLog.AppendLine(ObfuscatedStringCache.GetString(667367410));
				this.debugLog.AppendFormat(ObfuscatedStringCache.GetString(667367461), DateTime.Now);
				this.debugLog.AppendFormat(ObfuscatedStringCache.GetString(667367491), new object[]
				{
					this.ScreenDpi,
					this.columnWidth,
					this.padding.Left,
					this.padding.Top,
					this.padding.Right,
					this.padding.Bottom
				});
				this.debugLog.AppendFormat(ObfuscatedStringCache.GetString(667367555), this.blocks.Count);
			}
			// left and right are the column's edges, used later to keep anchored visible blocks
			// inside it.
			int left = this.padding.Left;
			int right = this.padding.Left + this.columnWidth;
			for (int i = 0; i < 2; i++)
			{
				// previous is reset at the start of each pass, so the first block always stacks
				// from padding.Top.
				LayoutForm.Block previous = null;
				for (int j = 0; j < this.blocks.Count; j++)
				{
					LayoutForm.Block block = this.blocks[j];
					// Stores in metrics, under a fixed key, the bottom of the previous block (or
					// padding.Top for the first block) before Layout runs, so Layout can read that
					// value through the metrics it receives.
					this.metrics[ObfuscatedStringCache.GetString(667367576)] = ((previous != null) ? ((double)previous.Bounds.Bottom) : ((double)this.padding.Top));
					int? available = null;
					string anchorKind = null;
					string anchorName = null;
					// For a visible block, Name names a block to sit to the right of, and Icon
					// names a block to sit to the left of. Each one gives a width budget. For
					// example, with padding.Left 10, columnWidth 400 and the Name anchor's right
					// edge at 260, available is 150.
					if (block.IsVisible)
					{
						if (!string.IsNullOrEmpty(block.Name))
						{
							anchorKind = ObfuscatedStringCache.GetString(667367594);
							anchorName = block.Name;
							LayoutForm.Block leftAnchor;
							if (this.blocksByName.TryGetValue(block.Name, out leftAnchor) && leftAnchor.HasBounds())
							{
								available = new int?(Math.Max(0, this.padding.Left + this.columnWidth - leftAnchor.Bounds.Right));
							}
						}
						else if (!string.IsNullOrEmpty(block.Icon))
						{
							anchorKind = ObfuscatedStringCache.GetString(667367608);
							anchorName = block.Icon;
							LayoutForm.Block rightAnchor;
							if (this.blocksByName.TryGetValue(block.Icon, out rightAnchor) && rightAnchor.HasBounds())
							{
								// The budget left of an Icon anchor is its left edge minus
								// padding.Left; for example, a left edge of 300 with padding 10
								// gives 290.
								available = new int?(Math.Max(0, rightAnchor.Bounds.Left - this.padding.Left));
							}
						}
					}
					int originalWidth = 0;
					// A zero widthLimit means no cap, whether there is no anchor or the budget is
					// clamped to 0. The cap never exceeds columnWidth.
					int widthLimit = (available != null) ? Math.Min(this.columnWidth, available.Value) : 0;
					if (widthLimit > 0)
					{
						// Box and combo max widths are narrowed only when unset (0) or wider than
						// the limit, and the narrowed value stays on the block for the second
						// pass. originalWidth is kept only for the debug log.
						if (block is LayoutForm.BoxElement)
						{
							LayoutForm.BoxElement box = (LayoutForm.BoxElement)block;
							originalWidth = box.MaxWidth;
							if (box.MaxWidth == 0 || box.MaxWidth > widthLimit)
							{
								box.MaxWidth = widthLimit;
							}
						}
						else if (block is LayoutForm.ComboElement)
						{
							LayoutForm.ComboElement combo = (LayoutForm.ComboElement)block;
							originalWidth = combo.maxWidth;
							if (combo.maxWidth == 0 || combo.maxWidth > widthLimit)
							{
								combo.maxWidth = widthLimit;
							}
						}
					}
					block.Layout(graphics, this.columnWidth, this.metrics, this.namedStyles);
					// int.MinValue marks "no fixed coordinate"; any such value still left after
					// the anchor checks is replaced by the padding corner below.
					int x = block.FixedWidth.GetValueOrDefault(int.MinValue);
					int y = block.FixedHeight.GetValueOrDefault(int.MinValue);
					// When Subtitle equals a fixed keyword, the block stacks under the previous
					// block, with Column as the vertical gap.
					if (!string.IsNullOrEmpty(block.Subtitle) && block.Subtitle.Equals(ObfuscatedStringCache.GetString(667367629), StringComparison.OrdinalIgnoreCase) && previous != null)
					{
						y = previous.Bounds.Bottom + block.Column;
					}
					// A hidden block with a Name is placed to the right of that named block, with
					// Row as the horizontal gap.
					if (!string.IsNullOrEmpty(block.Name) && !block.IsVisible)
					{
						LayoutForm.Block leftOf;
						if (this.blocksByName.TryGetValue(block.Name, out leftOf) && leftOf.HasBounds())
						{
							x = leftOf.Bounds.Right + block.Row;
						}
					}
					// Any other Subtitle names a block to sit under, again with Column as the gap.
					if (!string.IsNullOrEmpty(block.Subtitle) && !block.Subtitle.Equals(ObfuscatedStringCache.GetString(667367629), StringComparison.OrdinalIgnoreCase))
					{
						LayoutForm.Block above;
						if (this.blocksByName.TryGetValue(block.Subtitle, out above) && above.HasBounds())
						{
							y = above.Bounds.Bottom + block.Column;
						}
					}
					if (x == int.MinValue)
					{
						x = this.padding.Left;
					}
					if (y == int.MinValue)
					{
						y = this.padding.Top;
					}
					// layoutWidth is the width used for alignment. Box and combo blocks use their
					// max width when it is positive, otherwise the column, and never more than the
					// column.
					int layoutWidth;
					if (block is LayoutForm.BoxElement)
					{
						layoutWidth = Math.Min((((LayoutForm.BoxElement)block).MaxWidth > 0) ? ((LayoutForm.BoxElement)block).MaxWidth : this.columnWidth, this.columnWidth);
					}
					else if (block is LayoutForm.ComboElement)
					{
						layoutWidth = Math.Min((((LayoutForm.ComboElement)block).maxWidth > 0) ? ((LayoutForm.ComboElement)block).maxWidth : this.columnWidth, this.columnWidth);
					}
					else if (block is LayoutForm.ActiveLink)
					{
						LayoutForm.ActiveLink link = (LayoutForm.ActiveLink)block;
						// Interactive links only ever grow to fit their single-line text plus
						// margins. For example, text measuring 70.2×15.1 rounds up to 71×16, which
						// gives a minimum of max(48, 87) = 87 wide and max(24, 24) = 24 high.
						if (link.IsInteractive)
						{
							Font font;
							if (link.Style != null && link.Style.Font != null)
							{
								font = link.Style.Font;
							}
							else
							{
								// Links with no font of their own use the font of a fixed entry in
								// namedStyles.
								font = this.namedStyles[ObfuscatedStringCache.GetString(667365522)].Font;
							}
							string text = link.Text ?? string.Empty;
							StringFormat stringFormat = new StringFormat(StringFormatFlags.NoWrap | StringFormatFlags.NoClip);
							try
							{
								stringFormat.Alignment = StringAlignment.Center;
								stringFormat.LineAlignment = StringAlignment.Center;
								SizeF textSize = graphics.MeasureString(text, font, int.MaxValue, stringFormat);
								int textWidth = (int)Math.Ceiling((double)textSize.Width);
								int textHeight = (int)Math.Ceiling((double)textSize.Height);
								int minWidth = Math.Max(48, textWidth + 16);
								int minHeight = Math.Max(24, textHeight + 8);
								if (link.MinWidth < minWidth)
								{
									link.MinWidth = minWidth;
								}
								if (link.MinHeight < minHeight)
								{
									link.MinHeight = minHeight;
								}
							}
							finally
							{
								stringFormat.Dispose();
							}
						}
						layoutWidth = link.MinWidth;
					}
					else if (block is LayoutForm.IconElement)
					{
						// Icons with no positive preferred width align as if they were 120 wide.
						layoutWidth = ((((LayoutForm.IconElement)block).preferredSize.Width > 0) ? ((LayoutForm.IconElement)block).preferredSize.Width : 120);
					}
					else
					{
						layoutWidth = block.PreferredSize.Width;
					}
					// Centering example: padding.Left 10, column 400 and width 100 give x = 10 +
					// 150 = 160. For right alignment, FixedWidth is used as an extra inset from
					// the right, so FixedWidth 20 gives x = 10 + 400 - 100 - 20 = 290.
					if (block.Anchor == LayoutForm.TextAlignment.Center)
					{
						x = this.padding.Left + (this.columnWidth - layoutWidth) / 2;
					}
					else if (block.Anchor == LayoutForm.TextAlignment.Right)
					{
						int rightOffset = block.FixedWidth.GetValueOrDefault();
						x = this.padding.Left + this.columnWidth - layoutWidth - rightOffset;
					}
					// The drawn width matches layoutWidth for boxes, combos and links. For icons
					// with no positive preferred width, it falls back to PreferredSize.Width
					// rather than 120.
					int width;
					if (block is LayoutForm.BoxElement || block is LayoutForm.ComboElement)
					{
						width = layoutWidth;
					}
					else if (block is LayoutForm.ActiveLink)
					{
						width = ((LayoutForm.ActiveLink)block).MinWidth;
					}
					else if (block is LayoutForm.IconElement)
					{
						width = (((((LayoutForm.IconElement)block).preferredSize.Width > 0) ? ((LayoutForm.IconElement)block).preferredSize.Width : block.PreferredSize.Width));
					}
					else
					{
						width = block.PreferredSize.Width;
					}
					int height;
					if (block is LayoutForm.ActiveLink)
					{
						height = ((LayoutForm.ActiveLink)block).MinHeight;
					}
					else if (block is LayoutForm.IconElement)
					{
						height = (((((LayoutForm.IconElement)block).preferredSize.Height > 0) ? ((LayoutForm.IconElement)block).preferredSize.Height : block.PreferredSize.Height));
					}
					else
					{
						height = block.PreferredSize.Height;
					}
					// PositionNode may replace x and y from the block's anchors, and it overrides
					// the alignment result above.
					this.PositionNode(block, previous, ref x, ref y, width, height);
					// A visible anchored block is then centered in the gap between its anchor and
					// the column edge. For example, right 410, anchor right 260 and width 100 give
					// a gap of 50, so x = 285. A block wider than the column ends up at left.
					if (block.IsVisible)
					{
						if (!string.IsNullOrEmpty(block.Name))
						{
							LayoutForm.Block leftTarget;
							if (this.blocksByName.TryGetValue(block.Name, out leftTarget) && leftTarget.HasBounds())
							{
								int leftGap = right - leftTarget.Bounds.Right - width;
								if (leftGap < 0)
								{
									leftGap = 0;
								}
								x = leftTarget.Bounds.Right + leftGap / 2;
							}
						}
						else if (!string.IsNullOrEmpty(block.Icon))
						{
							LayoutForm.Block rightTarget;
							if (this.blocksByName.TryGetValue(block.Icon, out rightTarget) && rightTarget.HasBounds())
							{
								int rightGap = rightTarget.Bounds.Left - left - width;
								if (rightGap < 0)
								{
									rightGap = 0;
								}
								x = left + rightGap / 2;
							}
						}
						if (x < left)
						{
							x = left;
						}
						if (x + width > right)
						{
							x = Math.Max(left, right - width);
						}
					}
					if (i == 1 && this.debugEnabled && block.IsVisible && widthLimit > 0)
					{
						int finalWidth = (block is LayoutForm.BoxElement) ? ((LayoutForm.BoxElement)block).MaxWidth : ((block is LayoutForm.ComboElement) ? ((LayoutForm.ComboElement)block).maxWidth : width);
						this.debugLog.AppendFormat(ObfuscatedStringCache.GetString(667367632), new object[]
						{
							anchorKind ?? ObfuscatedStringCache.GetString(667367732),
							anchorName ?? ObfuscatedStringCache.GetString(667367732),
							widthLimit,
							originalWidth,
							finalWidth,
							block.PreferredSize.Width,
							block.PreferredSize.Height
						});
					}
					// Bounds are committed only here. Grid cells are laid out afterwards because
					// they need the grid's final rectangle.
					block.Bounds = new Rectangle(x, y, width, height);
					LayoutForm.GridElement grid = block as LayoutForm.GridElement;
					if (grid != null && grid.CellLayouts != null && grid.CellLayouts.Count > 0)
					{
						grid.LayoutCells(graphics);
					}
					if (block.Bounds.Right > this.extentRight)
					{
						this.extentRight = block.Bounds.Right;
					}
					if (block.Bounds.Bottom > this.extentBottom)
					{
						this.extentBottom = block.Bounds.Bottom;
					}
					if (i == 1 && this.debugEnabled)
					{
						this.AppendNodeDetails(this.debugLog, j, block, layoutWidth);
					}
					previous = block;
				}
			}
			// Row groups are laid out once, after both passes, when every block has bounds.
			if (this.groups.Count > 0)
			{
				this.LayoutRows();
			}
			// Overflow past the column is only logged. totalWidth below uses expectedWidth, so
			// over-wide content never widens the layout.
			int expectedWidth = this.padding.Left + this.columnWidth + this.padding.Right;
			int actualWidth = this.extentRight + this.padding.Right;
			bool overflow = actualWidth > expectedWidth;
			if (this.debugEnabled && overflow)
			{
				int overflowAmount = actualWidth - expectedWidth;
				this.debugLog.AppendFormat(ObfuscatedStringCache.GetString(667367742), new object[]
				{
					this.columnWidth,
					expectedWidth,
					actualWidth,
					overflowAmount
				});
			}
			int totalWidth = expectedWidth;
			int totalHeight = this.extentBottom + this.padding.Bottom;
			// hoverIndex ends up holding the padded content width plus cellPadding, and
			// layoutHeight the matching height. The later bounds checks and SaveDebugImage compare
			// against both.
			this.hoverIndex = totalWidth + this.cellPadding.Left + this.cellPadding.Right;
			this.layoutHeight = totalHeight + this.cellPadding.Top + this.cellPadding.Bottom;
			this.contentWidth2 = this.hoverIndex;
			this.contentHeight = this.layoutHeight;
			int border = this.borderWidth;
			int reserved = 0;
			int clientWidth = base.ClientSize.Width;
			int clientHeight = base.ClientSize.Height;
			// The available height is at least 1. The scroll bar's width is set aside only when
			// the content is taller than the space available.
			int availableHeight = Math.Max(1, clientHeight - border * 2 - reserved);
			bool needsScroll = this.layoutHeight > availableHeight;
			int scrollWidth = needsScroll ? SystemInformation.VerticalScrollBarWidth : 0;
			// The canvas is clipped to the client area minus both borders and any scroll bar, and
			// is never smaller than 1×1.
			int canvasWidth = Math.Min(this.hoverIndex, clientWidth - border * 2 - scrollWidth);
			int canvasHeight = Math.Min(this.layoutHeight, availableHeight);
			this.canvas.Left = border;
			this.canvas.Top = border;
			this.canvas.Width = Math.Max(1, canvasWidth);
			this.canvas.Height = Math.Max(1, canvasHeight);
			// The scroll bar sits flush right. With scrollWidth 0 it is given zero width.
			this.scrollBar.SetBounds(clientWidth - border - scrollWidth, this.canvas.Top, scrollWidth, this.canvas.Height);
			this.scrollBar.BringToFront();
			// Renders first, then updates the scroll bar range, then reapplies the current
			// scrollOffset against that new range.
			this.RenderCanvas();
			this.UpdateScrollBar();
			this.SetScrollOffset(this.scrollOffset, true);
			if (this.debugEnabled)
			{
				this.debugLog.AppendLine();
				this.debugLog.AppendFormat(ObfuscatedStringCache.GetString(667367837), this.extentRight, this.extentBottom);
				this.debugLog.AppendFormat(ObfuscatedStringCache.GetString(667367875), totalWidth, totalHeight);
				this.debugLog.AppendFormat(ObfuscatedStringCache.GetString(667367912), new object[]
				{
					this.hoverIndex,
					this.layoutHeight,
					this.cellPadding.Left,
					this.cellPadding.Top,
					this.cellPadding.Right,
					this.cellPadding.Bottom
				});
				this.debugLog.AppendFormat(ObfuscatedStringCache.GetString(667367989), new object[]
				{
					this.canvas.Width,
					this.canvas.Height,
					clientWidth,
					clientHeight,
					border * 2,
					reserved,
					scrollWidth
				});
				// The back buffer may still be null, so its size is logged as 0×0 in that case.
				int bufferWidth = (this.backBuffer != null) ? this.backBuffer.Width : 0;
				int bufferHeight = (this.backBuffer != null) ? this.backBuffer.Height : 0;
				this.debugLog.AppendFormat(ObfuscatedStringCache.GetString(667368090), bufferWidth, bufferHeight);
				this.debugLog.AppendFormat(ObfuscatedStringCache.GetString(667368134), needsScroll, this.contentWidth, this.scrollOffset);
				this.debugLog.AppendFormat(ObfuscatedStringCache.GetString(667368199), new object[]
				{
					this.scrollBar.Left,
					this.scrollBar.Top,
					this.scrollBar.Width,
					this.scrollBar.Height,
					this.scrollBar.Visible,
					this.scrollBar.Enabled
				});
				this.debugLog.AppendLine(ObfuscatedStringCache.GetString(667368270) + this.CountLabels().ToString());
				List<string> overlaps = new List<string>();
				// Checks every pair of blocks that are not spacers. Pairs where either block has zero
				// width or height are skipped.
				List<LayoutForm.Block> visibleBlocks = this.blocks.Where(block => !(block is LayoutForm.SpacerElement)).ToList<LayoutForm.Block>();
				for (int first = 0; first < visibleBlocks.Count; first++)
				{
					for (int second = first + 1; second < visibleBlocks.Count; second++)
					{
						LayoutForm.Block firstBlock = visibleBlocks[first];
						LayoutForm.Block secondBlock = visibleBlocks[second];
						if (firstBlock.Bounds.Width != 0 && firstBlock.Bounds.Height != 0 && secondBlock.Bounds.Width != 0 && secondBlock.Bounds.Height != 0 && firstBlock.Bounds.IntersectsWith(secondBlock.Bounds))
						{
							// Blocks without a Key are named by their type name in the overlap
							// report.
							string firstName = string.IsNullOrEmpty(firstBlock.Key) ? firstBlock.GetType().Name : firstBlock.Key;
							string secondName = string.IsNullOrEmpty(secondBlock.Key) ? secondBlock.GetType().Name : secondBlock.Key;
							overlaps.Add(string.Format(ObfuscatedStringCache.GetString(667368292), new object[]
							{
								firstName,
								first,
								secondName,
								second,
								firstBlock.Bounds,
								secondBlock.Bounds
							}));
						}
					}
				}
				if (overlaps.Count > 0)
				{
					this.debugLog.AppendLine();
					this.debugLog.AppendLine(ObfuscatedStringCache.GetString(667368381));
					for (int k = 0; k < overlaps.Count; k++)
					{
						this.debugLog.AppendLine(ObfuscatedStringCache.GetString(667409047) + overlaps[k]);
					}
				}
				// Lists every block whose right or bottom edge goes past hoverIndex or
				// layoutHeight, and writes a single line when none do.
				int outside = 0;
				foreach (LayoutForm.Block item in this.blocks)
				{
					if (item.Bounds.Right > this.hoverIndex || item.Bounds.Bottom > this.layoutHeight)
					{
						this.debugLog.AppendFormat(ObfuscatedStringCache.GetString(667368420), item.Key, item.Bounds);
						outside++;
					}
				}
				if (outside == 0)
				{
					this.debugLog.AppendLine(ObfuscatedStringCache.GetString(667368455));
				}
			}
		}
		finally
		{
			scope.Dispose();
		}
	}

	/// <summary>
	/// Because of Conditional("DEBUG"), calls to this method are left out unless the DEBUG symbol
	/// is defined at the call site.
	/// </summary>
	[Conditional("DEBUG")]
	private void SaveDebugImage(string path)
	{
		if (string.IsNullOrEmpty(path))
		{
			return;
		}
		try
		{
			// Re-renders when there is no back buffer or its size no longer matches the current
			// layout size.
			if (this.backBuffer == null || this.backBuffer.Width != this.hoverIndex || this.backBuffer.Height != this.layoutHeight)
			{
				this.RenderCanvas();
			}
			string fileName = path + ObfuscatedStringCache.GetString(667368467);
			// Copies the buffer as 32-bit ARGB and saves it as PNG to the path plus a fixed
			// suffix. Any failure is caught and logged only in debug mode.
			using (Bitmap bitmap = this.backBuffer.Clone(new Rectangle(0, 0, this.backBuffer.Width, this.backBuffer.Height), PixelFormat.Format32bppArgb))
			{
				bitmap.Save(fileName, ImageFormat.Png);
			}
			if (this.debugEnabled)
			{
				this.debugLog.AppendFormat(ObfuscatedStringCache.GetString(667368493), fileName);
			}
		}
		catch (Exception ex)
		{
			if (this.debugEnabled)
			{
				this.debugLog.AppendFormat(ObfuscatedStringCache.GetString(667368515), ex.Message);
			}
		}
	}

	/// <summary>
	/// Applies anchors in a fixed order, so later ones win: Name (x), Subtitle name (y), the
	/// Subtitle keyword (y), Icon (x), then Tooltip (y). Each anchor applies only when its target
	/// has bounds. A Tooltip equal to the keyword places the block above the previous block and
	/// returns straight away.
	/// </summary>
	private void PositionNode(LayoutForm.Block block, LayoutForm.Block previous, ref int x, ref int y, int width, int height)
	{
		if (block == null)
		{
			return;
		}
		if (!string.IsNullOrEmpty(block.Name))
		{
			LayoutForm.Block leftOf;
			if (this.blocksByName.TryGetValue(block.Name, out leftOf) && leftOf.HasBounds())
			{
				x = leftOf.Bounds.Right + block.Row;
			}
		}
		if (!string.IsNullOrEmpty(block.Subtitle) && !block.Subtitle.Equals(ObfuscatedStringCache.GetString(667367629), StringComparison.OrdinalIgnoreCase))
		{
			LayoutForm.Block above;
			if (this.blocksByName.TryGetValue(block.Subtitle, out above) && above.HasBounds())
			{
				y = above.Bounds.Bottom + block.Column;
			}
		}
		if (!string.IsNullOrEmpty(block.Subtitle) && block.Subtitle.Equals(ObfuscatedStringCache.GetString(667367629), StringComparison.OrdinalIgnoreCase) && previous != null && previous.HasBounds())
		{
			y = previous.Bounds.Bottom + block.Column;
		}
		if (!string.IsNullOrEmpty(block.Icon))
		{
			LayoutForm.Block rightOf;
			if (this.blocksByName.TryGetValue(block.Icon, out rightOf) && rightOf.HasBounds())
			{
				// Places the block left of the Icon target. For example, an anchor at left 300
				// with width 80 and Row 10 gives x = 210.
				x = rightOf.Bounds.Left - width - block.Row;
			}
		}
		if (!string.IsNullOrEmpty(block.Tooltip))
		{
			if (block.Tooltip.Equals(ObfuscatedStringCache.GetString(667367629), StringComparison.OrdinalIgnoreCase) && previous != null && previous.HasBounds())
			{
				// Places the block above the previous block. For example, previous top 100, height
				// 30 and Column 5 give y = 65.
				y = previous.Bounds.Top - height - block.Column;
				return;
			}
			LayoutForm.Block below;
			if (this.blocksByName.TryGetValue(block.Tooltip, out below) && below.HasBounds())
			{
				y = below.Bounds.Top - height - block.Column;
			}
		}
	}

	/// <summary>
	/// Writes the shared lines (identity, anchors, fixed and preferred sizes, bounds) and then at
	/// most one type-specific line. A missing fixed width or height is shown as a placeholder
	/// string.
	/// </summary>
	private void AppendNodeDetails(StringBuilder builder, int index, LayoutForm.Block block, int layoutWidth)
	{
		builder.AppendFormat(ObfuscatedStringCache.GetString(667368546), new object[]
		{
			index,
			block.GetType().Name,
			block.Key ?? string.Empty,
			block.Anchor
		});
		builder.AppendFormat(ObfuscatedStringCache.GetString(667368596), new object[]
		{
			block.WidthExpression ?? string.Empty,
			block.HeightExpression ?? string.Empty,
			block.Name ?? string.Empty,
			block.Subtitle ?? string.Empty,
			block.Row,
			block.Column
		});
		builder.AppendFormat(ObfuscatedStringCache.GetString(667368677), new object[]
		{
			(block.FixedWidth != null) ? block.FixedWidth.Value.ToString() : ObfuscatedStringCache.GetString(667368746),
			(block.FixedHeight != null) ? block.FixedHeight.Value.ToString() : ObfuscatedStringCache.GetString(667368746),
			block.PreferredSize.Width,
			block.PreferredSize.Height,
			layoutWidth
		});
		builder.AppendFormat(ObfuscatedStringCache.GetString(667368765), new object[]
		{
			block.Bounds.Left,
			block.Bounds.Top,
			block.Bounds.Width,
			block.Bounds.Height
		});
		if (block is LayoutForm.BoxElement)
		{
			LayoutForm.BoxElement box = (LayoutForm.BoxElement)block;
			builder.AppendFormat(ObfuscatedStringCache.GetString(667368805), box.MaxWidth);
			return;
		}
		if (block is LayoutForm.ComboElement)
		{
			LayoutForm.ComboElement combo = (LayoutForm.ComboElement)block;
			builder.AppendFormat(ObfuscatedStringCache.GetString(667368838), combo.maxWidth, (combo.lines != null) ? combo.lines.Length : 0);
			return;
		}
		if (block is LayoutForm.ImageBlock)
		{
			LayoutForm.ImageBlock imageBlock = block as LayoutForm.ImageBlock;
			if (imageBlock != null && imageBlock.image != null)
			{
				// The image line goes to this.debugLog rather than to builder. The only caller
				// passes debugLog, so both end up in the same log.
				this.debugLog.AppendFormat(ObfuscatedStringCache.GetString(667368885), new object[]
				{
					imageBlock.image.Width,
					imageBlock.image.Height,
					imageBlock.image.HorizontalResolution,
					imageBlock.image.VerticalResolution,
					block.Bounds.Width,
					block.Bounds.Height
				});
			}
		}
		else if (block is LayoutForm.GridElement)
		{
			LayoutForm.GridElement grid = (LayoutForm.GridElement)block;
			builder.AppendFormat(ObfuscatedStringCache.GetString(667368953), grid.ColumnCount, string.Join<int>(ObfuscatedStringCache.GetString(667406277), grid.ColumnWidths ?? new int[0]), (grid.Rows != null) ? grid.Rows.Count : 0);
		}
	}

	/// <summary>
	/// Clears both kinds of hover: the highlighted link block and the hit-region target.
	/// </summary>
	private void ClearHover()
	{
		if (this.activeLink != null)
		{
			this.activeLink.SetHighlighted(false);
			this.activeLink = null;
		}
		this.hoverTarget = null;
		this.hasHover = false;
		this.hoverBounds = Rectangle.Empty;
	}

	/// <summary>
	/// The pointer is shifted by scrollOffset into content coordinates. Both searches run from the
	/// end of their list, so the last matching item wins.
	/// </summary>
	private void UpdateHover(object sender, MouseEventArgs e)
	{
		Point location = new Point(e.Location.X, e.Location.Y + this.scrollOffset);
		LayoutForm.ActiveLink hovered = null;
		for (int i = this.blocks.Count - 1; i >= 0; i--)
		{
			LayoutForm.ActiveLink candidate = this.blocks[i] as LayoutForm.ActiveLink;
			if (candidate != null && candidate.Bounds.Contains(location))
			{
				hovered = candidate;
				break;
			}
		}
		// Highlights change only when the hovered link differs from the current one, so each link
		// is switched on or off once per change.
		if (hovered != this.activeLink)
		{
			if (this.activeLink != null)
			{
				this.activeLink.SetHighlighted(false);
			}
			this.activeLink = hovered;
			if (this.activeLink != null)
			{
				this.activeLink.SetHighlighted(true);
			}
		}
		object target = null;
		Rectangle bounds = Rectangle.Empty;
		bool found = false;
		// A region counts for hover only if it has a link, a tooltip, IsHot or IsSelected. Plain
		// regions never show the hand cursor.
		if (this.hitRegions != null && this.hitRegions.Count > 0)
		{
			for (int j = this.hitRegions.Count - 1; j >= 0; j--)
			{
				LayoutForm.HitRegion region = this.hitRegions[j];
				Rectangle regionBounds = region.Bounds;
				if (regionBounds.Contains(location) && (!string.IsNullOrEmpty(region.Link) || !string.IsNullOrEmpty(region.Tooltip) || region.IsHot || region.IsSelected))
				{
					target = region;
					bounds = regionBounds;
					found = true;
					break;
				}
			}
		}
		// Repaints when the hover target or flag changes, and also on every move while a link is
		// active.
		bool changed = target != this.hoverTarget || found != this.hasHover;
		this.hoverTarget = target;
		this.hoverBounds = bounds;
		this.hasHover = found;
		this.canvas.Cursor = (this.hasHover ? Cursors.Hand : Cursors.Default);
		if (changed || this.activeLink != null)
		{
			this.canvas.Invalidate();
		}
	}

	/// <summary>
	/// Counts the ActiveLink blocks for the debug log; a null list gives 0.
	/// </summary>
	private int CountLabels()
	{
		int count = 0;
		if (this.blocks != null)
		{
			for (int i = 0; i < this.blocks.Count; i++)
			{
				if (this.blocks[i] is LayoutForm.ActiveLink)
				{
					count++;
				}
			}
		}
		return count;
	}

	/// <summary>
	/// Stops at the first ActiveLink found; a null list gives false.
	/// </summary>
	private bool HasLabels()
	{
		if (this.blocks == null)
		{
			return false;
		}
		for (int i = 0; i < this.blocks.Count; i++)
		{
			if (this.blocks[i] is LayoutForm.ActiveLink)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// A click that ends a drag is only logged and then ignored. Otherwise regions are tested from
	/// the last one back. A region under the pointer that does nothing lets the search go on to
	/// earlier regions, and the first region that acts ends it.
	/// </summary>
	private void HandleClick(object sender, MouseEventArgs e)
	{
		if (this.dragMoved)
		{
			this.dragMoved = false;
			this.LogEvent(ObfuscatedStringCache.GetString(667369003), null, new Point(e.Location.X, e.Location.Y + this.scrollOffset), false, false, ObfuscatedStringCache.GetString(667369029));
			return;
		}
		if (this.hitRegions == null || this.hitRegions.Count == 0)
		{
			this.LogEvent(ObfuscatedStringCache.GetString(667369035), null, new Point(e.Location.X, e.Location.Y + this.scrollOffset), false, false, null);
			return;
		}
		Point location = new Point(e.Location.X, e.Location.Y + this.scrollOffset);
		bool handled = false;
		bool closing = false;
		bool dialogResult = false;
		LayoutForm.HitRegion clickedRegion = null;
		string reason = null;
		for (int i = this.hitRegions.Count - 1; i >= 0; i--)
		{
			LayoutForm.HitRegion region = this.hitRegions[i];
			if (region.Bounds.Contains(location))
			{
				clickedRegion = region;
				// An IsHot region with Text toggles the check element of that name. A target that
				// is not a check element leaves the region unhandled. After a toggle the view is
				// re-rendered with the scroll position kept, tooltips are rebuilt, and any Tooltip
				// is dispatched as a command, where an exception counts as false.
				if (region.IsHot && !string.IsNullOrEmpty(region.Text))
				{
					LayoutForm.Block target;
					if (this.blocksByName != null && this.blocksByName.TryGetValue(region.Text, out target))
					{
						LayoutForm.CheckElement check = target as LayoutForm.CheckElement;
						if (check != null)
						{
							check.isChecked = !check.isChecked;
							if (this.debugEnabled && this.debugLog != null)
							{
								int scrollValue = (this.scrollBar != null) ? this.scrollBar.Value : this.scrollOffset;
								this.debugLog.AppendLine(ObfuscatedStringCache.GetString(667369051) + scrollValue.ToString());
							}
							this.ResetScrollState(true);
							this.BuildTooltips();
							dialogResult = false;
							if (!string.IsNullOrEmpty(region.Tooltip))
							{
								try
								{
									dialogResult = CommandRegistry.TryDispatch(region.Tooltip, this);
								}
								catch
								{
									dialogResult = false;
								}
							}
							// A toggle closes the form when the region IsSelected or the
							// dispatched command returned true.
							closing = (region.IsSelected || dialogResult);
							reason = ObfuscatedStringCache.GetString(667369117);
							this.LogEvent(ObfuscatedStringCache.GetString(667369132), region, location, dialogResult, closing, ObfuscatedStringCache.GetString(667369138) + (check.isChecked ? ObfuscatedStringCache.GetString(667391566) : ObfuscatedStringCache.GetString(667369153)));
							handled = true;
						}
					}
				}
				else if (!string.IsNullOrEmpty(region.Link))
				{
					// Opening a link never closes the form, and an exception is logged as a failed
					// open.
					bool opened;
					try
					{
						opened = LayoutForm.OpenLink(region.Link);
					}
					catch
					{
						opened = false;
					}
					reason = ObfuscatedStringCache.GetString(667369173);
					this.LogEvent(ObfuscatedStringCache.GetString(667369132), region, location, false, false, ObfuscatedStringCache.GetString(667369176) + (opened ? ObfuscatedStringCache.GetString(667391566) : ObfuscatedStringCache.GetString(667369153)));
					handled = true;
				}
				else
				{
					// A Tooltip with no link runs through externalHandler when one is set.
					// Exceptions are swallowed, which leaves the result false.
					if (!string.IsNullOrEmpty(region.Tooltip))
					{
						dialogResult = false;
						try
						{
							if (this.externalHandler != null)
							{
								dialogResult = this.externalHandler(region.Tooltip, null);
							}
						}
						catch
						{
						}
						closing = (region.IsSelected || dialogResult);
						reason = ObfuscatedStringCache.GetString(667366789);
						this.LogEvent(ObfuscatedStringCache.GetString(667369132), region, location, dialogResult, closing, null);
						handled = true;
					}
					else if (region.IsSelected)
					{
						closing = true;
						reason = ObfuscatedStringCache.GetString(667366794);
						this.LogEvent(ObfuscatedStringCache.GetString(667369132), region, location, false, true, null);
						handled = true;
					}
				}
				if (handled)
				{
					break;
				}
			}
		}
		if (!handled)
		{
			this.LogEvent(ObfuscatedStringCache.GetString(667369198), null, location, false, false, null);
		}
		// Closing sets DialogResult to OK before Close, so the caller sees OK.
		if (closing)
		{
			this.LogEvent(ObfuscatedStringCache.GetString(667369201), clickedRegion, location, dialogResult, true, reason);
			base.DialogResult = DialogResult.OK;
			base.Close();
		}
	}

	/// <summary>
	/// The message is always built but is kept only in debug mode. The outer catch keeps logging
	/// from ever interrupting click handling.
	/// </summary>
	private void LogEvent(string eventName, LayoutForm.HitRegion region, Point location, bool handled, bool closing, string detail)
	{
		try
		{
			string regionText = (region != null) ? region.Text : null;
			string link = (region != null) ? region.Link : null;
			string tooltip = (region != null) ? region.Tooltip : null;
			bool selected = region != null && region.IsSelected;
			Rectangle bounds = (region != null) ? region.Bounds : Rectangle.Empty;
			string message = string.Concat(new string[]
			{
				ObfuscatedStringCache.GetString(667369223),
				eventName,
				ObfuscatedStringCache.GetString(667366858),
				regionText,
				ObfuscatedStringCache.GetString(667369244),
				link,
				ObfuscatedStringCache.GetString(667369251),
				tooltip,
				ObfuscatedStringCache.GetString(667369276),
				selected ? ObfuscatedStringCache.GetString(667391566) : ObfuscatedStringCache.GetString(667369153),
				ObfuscatedStringCache.GetString(667369295),
				location.X.ToString(),
				ObfuscatedStringCache.GetString(667406277),
				location.Y.ToString(),
				ObfuscatedStringCache.GetString(667369299),
				bounds.ToString(),
				ObfuscatedStringCache.GetString(667369313),
				handled ? ObfuscatedStringCache.GetString(667391566) : ObfuscatedStringCache.GetString(667369153),
				ObfuscatedStringCache.GetString(667369341),
				closing ? ObfuscatedStringCache.GetString(667391566) : ObfuscatedStringCache.GetString(667369153),
				string.IsNullOrEmpty(detail) ? string.Empty : (ObfuscatedStringCache.GetString(667408865) + detail)
			});
			if (this.debugEnabled && this.debugLog != null)
			{
				this.debugLog.AppendLine(message);
			}
		}
		catch
		{
		}
	}

	private void PaintHover(object sender, PaintEventArgs e)
	{
		// Nothing is drawn unless there is a hover target with a positive size.
		if (!this.hasHover || this.hoverBounds.Width <= 0 || this.hoverBounds.Height <= 0)
		{
			return;
		}
		Graphics graphics = e.Graphics;
		// hoverBounds is in content coordinates, so it is shifted up by scrollOffset. If it is
		// scrolled fully off the canvas, nothing is drawn.
		Rectangle area = new Rectangle(this.hoverBounds.Left, this.hoverBounds.Top - this.scrollOffset, this.hoverBounds.Width, this.hoverBounds.Height);
		Rectangle visibleArea = new Rectangle(0, 0, this.canvas.Width, this.canvas.Height);
		if (!area.IntersectsWith(visibleArea))
		{
			return;
		}
		Rectangle highlight = area;
		// The highlight is grown 3 px left and right and 2 px top and bottom; for example, 100×20
		// becomes 106×24.
		highlight.Inflate(3, 2);
		using (GraphicsPath path = new GraphicsPath())
		{
			LayoutForm.BuildRoundedPath(path, highlight, 8f);
			using (SolidBrush brush = new SolidBrush(Color.FromArgb(40, 180, 220, 255)))
			{
				using (Pen pen = new Pen(Color.FromArgb(200, 180, 220, 255), 2.2f))
				{
					graphics.FillPath(brush, path);
					graphics.DrawPath(pen, path);
				}
			}
		}
		// Only areas up to 40 px high also get an underline, drawn 1 px below the area.
		if (area.Height <= 40)
		{
			using (Pen underline = new Pen(Color.FromArgb(220, 180, 220, 255), 1.6f))
			{
				int lineY = area.Bottom + 1;
				e.Graphics.DrawLine(underline, area.Left, lineY, area.Right, lineY);
			}
		}
	}

	/// <summary>
	/// The radius is clamped to between 0 and half of the shorter side. For example, 106×24 with
	/// radius 8 keeps 8, so the diameter is 16, while 10×6 clamps it to 3, for a diameter of 6. A
	/// zero-sized rectangle gives zero-sized arcs.
	/// </summary>
	private static void BuildRoundedPath(GraphicsPath path, Rectangle bounds, float radius)
	{
		float maxRadius = (float)Math.Min(bounds.Width, bounds.Height) / 2f;
		float diameter = Math.Max(0f, Math.Min(radius, maxRadius)) * 2f;
		path.Reset();
		path.AddArc((float)bounds.Left, (float)bounds.Top, diameter, diameter, 180f, 90f);
		path.AddArc((float)bounds.Right - diameter, (float)bounds.Top, diameter, diameter, 270f, 90f);
		path.AddArc((float)bounds.Right - diameter, (float)bounds.Bottom - diameter, diameter, diameter, 0f, 90f);
		path.AddArc((float)bounds.Left, (float)bounds.Bottom - diameter, diameter, diameter, 90f, 90f);
		path.CloseFigure();
	}

	/// <summary>
	/// With preserveScroll false it only re-renders the items. With true it saves the scroll bar
	/// value (or scrollOffset when there is no scroll bar), re-renders, rebuilds the scroll range,
	/// and then restores the saved value clamped to the new range.
	/// </summary>
	private void ResetScrollState(bool preserveScroll)
	{
		if (preserveScroll)
		{
			int savedValue = 0;
			bool hasScrollBar = this.scrollBar != null;
			bool scrollBarVisible = hasScrollBar && this.scrollBar.Visible;
			if (preserveScroll)
			{
				savedValue = (hasScrollBar ? this.scrollBar.Value : this.scrollOffset);
			}
			try
			{
				if (this.debugEnabled && this.debugLog != null)
				{
					this.debugLog.AppendLine(ObfuscatedStringCache.GetString(667369354) + savedValue.ToString() + ObfuscatedStringCache.GetString(667369398) + (hasScrollBar ? ObfuscatedStringCache.GetString(667391566) : ObfuscatedStringCache.GetString(667369153)) + ObfuscatedStringCache.GetString(667369414) + (scrollBarVisible ? ObfuscatedStringCache.GetString(667391566) : ObfuscatedStringCache.GetString(667369153)));
				}
			}
			catch
			{
			}
			this.RenderItems();
			this.UpdateScrollBar();
			this.SetScrollOffset(this.scrollOffset, true);
			int minimum = 0;
			int largeChange = 1;
			int maximum = 0;
			int maxValue = 0;
			bool visible = false;
			if (this.scrollBar != null)
			{
				minimum = this.scrollBar.Minimum;
				largeChange = Math.Max(1, this.scrollBar.LargeChange);
				maximum = this.scrollBar.Maximum;
				// The highest value that can be reached is Maximum - LargeChange + 1. For example,
				// Minimum 0, Maximum 999 and LargeChange 300 give 700, so a saved 850 comes back
				// as 700.
				maxValue = Math.Max(minimum, maximum - largeChange + 1);
				visible = this.scrollBar.Visible;
			}
			// Without a scroll bar, the saved value is only kept from going below 0.
			int newOffset = (this.scrollBar != null) ? Math.Max(minimum, Math.Min(savedValue, maxValue)) : Math.Max(0, savedValue);
			this.scrollOffset = newOffset;
			// The scroll bar's Value is set only while it is visible. An exception from the
			// assignment is logged in debug mode and does not stop the reset.
			if (this.scrollBar != null && visible)
			{
				try
				{
					this.scrollBar.Value = newOffset;
				}
				catch (Exception ex)
				{
					try
					{
						if (this.debugEnabled && this.debugLog != null)
						{
							this.debugLog.AppendLine(ObfuscatedStringCache.GetString(667369425) + ex.Message);
						}
					}
					catch
					{
					}
				}
			}
			try
			{
				string summary = ObfuscatedStringCache.GetString(667369467) + savedValue.ToString() + ObfuscatedStringCache.GetString(667336739) + minimum.ToString() + ObfuscatedStringCache.GetString(667336754) + maxValue.ToString() + ObfuscatedStringCache.GetString(667336763) + largeChange.ToString() + ObfuscatedStringCache.GetString(667336778) + maximum.ToString() + ObfuscatedStringCache.GetString(667336798) + (visible ? ObfuscatedStringCache.GetString(667391566) : ObfuscatedStringCache.GetString(667369153)) + ObfuscatedStringCache.GetString(667336814) + newOffset.ToString();
				if (this.debugEnabled && this.debugLog != null)
				{
					this.debugLog.AppendLine(summary);
				}
			}
			catch
			{
			}
			// Repaints the whole form after the reset.
			this.Invalidate();
			return;
		}
		this.RenderItems();
	}
}
