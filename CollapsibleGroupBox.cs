/*
 * Turns an existing GroupBox into a panel that folds down to a 25-pixel-wide strip and opens
 * again. The constructor records the box's text, size and size limits. It then adds a transparent,
 * fill-docked overlay panel and a 12x12 flat toggle button to the box's controls. A click on the
 * button, or on the overlay while folded, flips the state, and ApplyState hides or restores the
 * children and swaps the size limits. The button's Paint handler draws the arrow, and the vertical
 * caption is drawn only when DrawCaption is called.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

internal sealed class CollapsibleGroupBox : IDisposable
{
	public GroupBox Host;

	private string caption;

	private string originalText;

	private Button toggleButton;

	private Panel overlayPanel;

	private EventHandler toggleHandler;

	private Size originalSize;

	private Size originalMinimumSize;

	private Size originalMaximumSize;

	private Size collapsedSize;

	private bool collapsed;

	private StringFormat captionFormat = new StringFormat();

	private Color foreColor = Color.Black;

	private Color arrowColor = Color.DarkBlue;

	private Brush arrowBrush;

	private Pen arrowPen;

	private SolidBrush captionBrush;

	private bool disposed;

	private EventHandler collapsedChanged;

	public CollapsibleGroupBox(GroupBox a)
	{
		Host = a;
		caption = a.Text;
		originalText = a.Text;
		originalSize = a.Size;
		originalMinimumSize = a.MinimumSize;
		originalMaximumSize = a.MaximumSize;
		// The folded size keeps the height the box had at construction, so later height changes
		// are not used when folding.
		collapsedSize = new Size(25, a.Height);
		toggleHandler = new EventHandler(OnToggleClick);
		overlayPanel = new Panel();
		overlayPanel.BackColor = Color.Transparent;
		overlayPanel.Visible = true;
		overlayPanel.Dock = DockStyle.Fill;
		Host.Controls.Add(overlayPanel);
		toggleButton = new Button();
		toggleButton.Size = new Size(12, 12);
		toggleButton.FlatStyle = FlatStyle.Flat;
		toggleButton.FlatAppearance.BorderSize = 0;
		toggleButton.Text = string.Empty;
		toggleButton.Visible = true;
		Host.Controls.Add(toggleButton);
		toggleButton.Click += toggleHandler;
		toggleButton.Paint += new PaintEventHandler(OnTogglePaint);
		foreColor = Host.ForeColor;
		// Takes the host's colour once. Later changes to Host.ForeColor are not picked up; only
		// SetForeColor changes the caption brush.
		captionBrush = new SolidBrush(foreColor);
		// The state starts expanded because collapsed defaults to false. This places the button
		// near the top-right corner.
		ApplyState();
	}

	public Button GetToggleButton()
	{
		return toggleButton;
	}

	public string GetCaption()
	{
		return caption;
	}

	/// <summary>
	/// SetCaption repaints only when folded, because the caption is drawn only then. The expanded
	/// box keeps showing originalText, whatever caption is set.
	/// </summary>
	public void SetCaption(string a)
	{
		caption = a;
		if (collapsed)
		{
			Host.Invalidate();
		}
	}

	public bool IsCollapsed()
	{
		return collapsed;
	}

	/// <summary>
	/// SetCollapsed does nothing and raises no event when the state is unchanged. Unlike a click,
	/// it does not move focus to the host.
	/// </summary>
	public void SetCollapsed(bool a)
	{
		if (a != collapsed)
		{
			collapsed = a;
			ApplyState();
			OnCollapsedChanged(new EventArgs());
		}
	}

	public Color GetForeColor()
	{
		return foreColor;
	}

	public void SetForeColor(Color a)
	{
		if (foreColor != a)
		{
			foreColor = a;
			captionBrush.Dispose();
			captionBrush = new SolidBrush(foreColor);
			if (collapsed)
			{
				Host.Invalidate();
			}
		}
	}

	public Color GetArrowColor()
	{
		return arrowColor;
	}

	public void SetArrowColor(Color a)
	{
		if (arrowColor != a)
		{
			arrowColor = a;
			// Clearing both makes the next toggle paint rebuild the brush and pen in the new
			// colour.
			if (arrowBrush != null)
			{
				arrowBrush.Dispose();
			}
			if (arrowPen != null)
			{
				arrowPen.Dispose();
			}
			arrowBrush = null;
			arrowPen = null;
			toggleButton.Invalidate();
		}
	}

	public void Dispose()
	{
		Dispose(disposing: true);
		GC.SuppressFinalize(this);
	}

	/// <summary>
	/// Disposes only the drawing objects and the two added controls; the host GroupBox itself is
	/// not disposed. A second call returns at once because of the disposed flag.
	/// </summary>
	protected void Dispose(bool disposing)
	{
		if (disposed)
		{
			return;
		}
		if (disposing)
		{
			if (captionBrush != null)
			{
				captionBrush.Dispose();
			}
			if (arrowPen != null)
			{
				arrowPen.Dispose();
			}
			if (arrowBrush != null)
			{
				arrowBrush.Dispose();
			}
			if (captionFormat != null)
			{
				captionFormat.Dispose();
			}
			if (overlayPanel != null)
			{
				overlayPanel.Dispose();
			}
			if (toggleButton != null)
			{
				toggleButton.Dispose();
			}
		}
		disposed = true;
	}

	/// <summary>
	/// Combines the handler in a compare-and-swap loop that retries if another thread changed the
	/// delegate meanwhile, so concurrent adds are not lost.
	/// </summary>
	public void AddCollapsedChangedHandler(EventHandler a)
	{
		EventHandler eventHandler = collapsedChanged;
		EventHandler value;
		do
		{
			value = eventHandler;
			EventHandler value2 = (EventHandler)System.Delegate.Combine(value, a);
			eventHandler = System.Threading.Interlocked.CompareExchange(ref collapsedChanged, value2, value);
		}
		while (eventHandler != value);
	}

	public void RemoveCollapsedChangedHandler(EventHandler a)
	{
		EventHandler eventHandler = collapsedChanged;
		EventHandler value;
		do
		{
			value = eventHandler;
			EventHandler value2 = (EventHandler)System.Delegate.Remove(value, a);
			eventHandler = System.Threading.Interlocked.CompareExchange(ref collapsedChanged, value2, value);
		}
		while (eventHandler != value);
	}

	protected void OnCollapsedChanged(EventArgs a)
	{
		if (collapsedChanged != null)
		{
			collapsedChanged(this, a);
		}
	}

	/// <summary>
	/// A click always flips the state and raises the event, then puts focus on the host.
	/// </summary>
	private void OnToggleClick(object a, EventArgs e)
	{
		collapsed = !collapsed;
		ApplyState();
		Host.Focus();
		OnCollapsedChanged(new EventArgs());
	}

	private void OnTogglePaint(object a, PaintEventArgs e)
	{
		// The brush and pen are created here on first paint and again after SetArrowColor clears
		// them. Only the brush is used for the fill.
		if (arrowBrush == null)
		{
			arrowBrush = new SolidBrush(arrowColor);
			arrowPen = new Pen(arrowBrush);
		}
		// With the 12x12 button, num is 11 and height is 12. Open gives (11,1), (1,6), (11,11), a
		// left-pointing triangle; folded gives (1,1), (11,6), (1,11), pointing right.
		int num = toggleButton.Width - 1;
		int height = toggleButton.Height;
		if (!collapsed)
		{
			Point[] points = new Point[3]
			{
				new Point(num, 1),
				new Point(1, height / 2),
				new Point(num, height - 1)
			};
			e.Graphics.FillPolygon(arrowBrush, points);
		}
		else
		{
			Point[] points2 = new Point[3]
			{
				new Point(1, 1),
				new Point(num, height / 2),
				new Point(1, height - 1)
			};
			e.Graphics.FillPolygon(arrowBrush, points2);
		}
	}

	private void ApplyState()
	{
		if (collapsed)
		{
			Host.SuspendLayout();
			Host.MinimumSize = collapsedSize;
			Host.MaximumSize = collapsedSize;
			Host.Text = string.Empty;
			// The overlay's click handler is attached only while folded and detached on expand, so
			// clicks on the strip open it again.
			overlayPanel.Click += toggleHandler;
			toggleButton.Left = 6;
			toggleButton.Top = 1;
			// This hides every child, including the overlay and the toggle button. Both are made
			// visible again further down.
			for (int i = 0; i < Host.Controls.Count; i++)
			{
				Host.Controls[i].Visible = false;
			}
			Host.Width = 25;
			overlayPanel.Visible = true;
			Host.ResumeLayout(performLayout: true);
		}
		else
		{
			Host.SuspendLayout();
			Host.MinimumSize = originalMinimumSize;
			Host.MaximumSize = originalMaximumSize;
			Host.Text = originalText;
			Host.Width = originalSize.Width;
			// Puts the button two button widths from the right edge. For example, an original
			// width of 200 with a 12-pixel button gives a Left of 176.
			toggleButton.Left = originalSize.Width - 2 * toggleButton.Width;
			toggleButton.Top = 1;
			overlayPanel.Click -= toggleHandler;
			for (int j = 0; j < Host.Controls.Count; j++)
			{
				bool flag = true;
				Control control = Host.Controls[j];
				// A disabled child whose Tag is the boolean false stays hidden. Enabled children,
				// and disabled ones with a null or true Tag, are shown. A non-bool Tag makes the
				// cast throw; the empty catch swallows that, so the child is shown.
				if (!control.Enabled)
				{
					try
					{
						if (control.Tag != null && !(bool)control.Tag)
						{
							flag = false;
						}
					}
					catch
					{
					}
				}
				if (flag)
				{
					control.Visible = true;
				}
			}
			Host.ResumeLayout(performLayout: true);
		}
		// Runs in both states, so the button shows again after the folded loop hid it.
		toggleButton.Visible = true;
	}

	public void DrawCaption(Graphics a)
	{
		if (collapsed)
		{
			// DirectionVertical makes the text run top to bottom. It starts 3 pixels from the left
			// and 8 pixels below the toggle button.
			captionFormat.FormatFlags = StringFormatFlags.DirectionVertical;
			a.DrawString(caption, Host.Font, captionBrush, 3f, toggleButton.Bottom + 8, captionFormat);
		}
	}
}
