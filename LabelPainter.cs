/*
 * Draws one labelled marker that spans startX to endX inside a clipped area. The parts are an
 * optional translucent background, an optional outline shaped as a bracket curve or a rounded
 * frame, and optional centred text. All settings come in through the constructor, and Draw does
 * nothing once the painter is disposed. The outline's dash pattern is chosen from the signal
 * class, and the text label is created and disposed within each Draw call.
 */
using System;
using SharpDX.Direct2D1;
using SharpDX.Mathematics.Interop;

internal sealed class LabelPainter : IDisposable
{
	private MarkerData.SignalClass signalClass;

	private bool drawBracket;

	private float startX;

	private float endX;

	private float baseY;

	private TextLabel label;

	private LayoutElement.ElementContext context;

	private bool fillBackground;

	private bool drawOutline;

	private string text;

	private ushort fontSize;

	private bool disposed;

	private RawColor4 color = new RawColor4(1f, 0f, 0f, 0.5f);

	private RawColor4 backgroundColor = new RawColor4(0.502f, 0.502f, 0.502f, 0.5f);

	private bool rotateLabel = true;

	public LabelPainter(LayoutElement.ElementContext context, float startX, float endX, float baseY, string text, bool fillBackground, bool drawOutline, RawColor4 color, ushort fontSize, ushort shapeKind, MarkerData.SignalClass signalClass, bool rotateLabel)
	{
		this.context = context;
		this.color = color;
		this.startX = startX;
		this.endX = endX;
		this.baseY = baseY;
		this.fillBackground = fillBackground;
		this.drawOutline = drawOutline;
		// Only shape kind 1 selects the bracket curve; every other value draws the rounded frame.
		this.drawBracket = (shapeKind == 1);
		this.signalClass = signalClass;
		this.rotateLabel = rotateLabel;
		this.text = text;
		this.fontSize = fontSize;
	}

	public void Draw(RawRectangleF bounds, float strokeWidth, float offset, float scale, float pivot)
	{
		bool flag = this.disposed;
		if (!flag)
		{
			// The clip is pushed before the try, so the PopClip in finally always matches it, even
			// when drawing throws.
			this.context.GetCanvas().PushAxisAlignedClip(bounds, AntialiasMode.PerPrimitive);
			try
			{
				// A zero or inverted span is widened to one unit centred on startX: for example,
				// 10 to 10 becomes 9.5 to 10.5. The fields themselves change, so later calls see
				// the widened span.
				bool flag2 = this.startX >= this.endX;
				if (flag2)
				{
					this.startX -= 0.5f;
					this.endX = this.startX + 1f;
				}
				bool flag3 = this.fillBackground;
				if (flag3)
				{
					RawRectangleF area = new RawRectangleF(this.startX, bounds.Top, this.endX, bounds.Bottom);
					SolidColorBrush brush = new SolidColorBrush(this.context.GetCanvas(), this.backgroundColor);
					try
					{
						this.context.GetCanvas().FillRectangle(area, brush);
					}
					finally
					{
						((IDisposable)brush).Dispose();
					}
				}
				bool flag4 = this.drawOutline;
				if (flag4)
				{
					this.DrawOutline(bounds, strokeWidth);
				}
				bool flag5 = !string.IsNullOrEmpty(this.text);
				if (flag5)
				{
					// The label sits at the span's midpoint, 15 units above baseY when rotated and
					// 5 units above otherwise.
					float num = this.startX + (this.endX - this.startX) / 2f;
					float labelY = this.baseY - (float)(this.rotateLabel ? 15 : 5);
					// This shift is used only for rotated labels. It is the distance from the
					// pivot times (scale − 1), plus offset: midpoint 110, pivot 100, scale 2 and
					// offset 3 give 10 × 1 + 3 = 13.
					float shift = (num - pivot) * (scale - 1f) + offset;
					this.label = new TextLabel(this.context, this.text, num, labelY, this.color, false, false, -1, StartupMarker.HorizontalAlign.Center, StartupMarker.VerticalAlign.Center, this.rotateLabel, 0f, SharpDX.DirectWrite.WordWrapping.NoWrap);
					this.label.SetFontSize(this.fontSize, this.rotateLabel ? 30 : 0);
					this.label.Render(bounds, 0f, this.rotateLabel ? shift : 0f);
				}
			}
			finally
			{
				this.context.GetCanvas().PopAxisAlignedClip();
				TextLabel textLabel = this.label;
				if (textLabel != null)
				{
					textLabel.Dispose();
				}
				this.label = null;
			}
		}
	}

	/// <summary>
	/// Builds flat-capped, mitred stroke properties with a dash pattern chosen by signal class.
	/// Class 1 uses the built-in dash, class 2 uses round-capped zero-length dashes with gaps of 3,
	/// class 3 uses a four-value custom pattern, and any other class is solid.
	/// </summary>
	private StrokeStyle CreateStrokeStyle()
	{
		StrokeStyleProperties properties = default(StrokeStyleProperties);
		properties.StartCap = CapStyle.Flat;
		properties.EndCap = CapStyle.Flat;
		properties.DashCap = CapStyle.Flat;
		properties.LineJoin = LineJoin.Miter;
		properties.MiterLimit = 10f;
		properties.DashStyle = DashStyle.Custom;
		properties.DashOffset = 0f;
		StrokeStyleProperties properties2 = properties;
		float[] array = null;
		switch (this.signalClass)
		{
		case (MarkerData.SignalClass)1:
			properties2.DashStyle = DashStyle.Dash;
			break;
		case (MarkerData.SignalClass)2:
			properties2.DashCap = CapStyle.Round;
			array = new float[]
			{
				0f,
				3f
			};
			break;
		case (MarkerData.SignalClass)3:
			array = new float[]
			{
				3f,
				2f,
				1f,
				3f
			};
			break;
		default:
			properties2.DashStyle = DashStyle.Solid;
			break;
		}
		StrokeStyle result;
		// Only classes 2 and 3 leave DashStyle as Custom, and those two are the only classes that
		// pass a dash array.
		if (array != null)
		{
			result = new StrokeStyle(this.context.GetPalette(), properties2, array);
		}
		else
		{
			result = new StrokeStyle(this.context.GetPalette(), properties2);
		}
		return result;
	}

	/// <summary>
	/// A new stroke style and brush are made for each outline, in the marker's own colour.
	/// </summary>
	private void DrawOutline(RawRectangleF bounds, float strokeWidth)
	{
		StrokeStyle strokeStyle = this.CreateStrokeStyle();
		SolidColorBrush brush = new SolidColorBrush(this.context.GetCanvas(), this.color);
		try
		{
			bool flag = this.drawBracket;
			if (flag)
			{
				this.DrawBracket(brush, strokeStyle, bounds, strokeWidth);
			}
			else
			{
				this.DrawFrame(brush, strokeStyle, bounds, strokeWidth);
			}
		}
		finally
		{
			((IDisposable)brush).Dispose();
		}
		if (strokeStyle != null)
		{
			strokeStyle.Dispose();
		}
	}

	/// <summary>
	/// Draws an open figure from the bottom of the clip at startX up to baseY, across to the
	/// midpoint, and back down at endX. It uses two cubic Bézier segments whose inner control
	/// points lie on the baseY line, which gives a rounded bracket.
	/// </summary>
	private void DrawBracket(SolidColorBrush brush, StrokeStyle strokeStyle, RawRectangleF bounds, float strokeWidth)
	{
		PathGeometry path = new PathGeometry(this.context.GetPalette());
		try
		{
			GeometrySink sink = path.Open();
			try
			{
				float num = this.endX - this.startX;
				float num2 = this.startX + num / 2f;
				float bottom = bounds.Bottom;
				float top = this.baseY;
				sink.BeginFigure(new RawVector2(this.startX, bottom), FigureBegin.Hollow);
				sink.AddBezier(new BezierSegment
				{
					Point1 = new RawVector2(this.startX, top),
					Point2 = new RawVector2(num2, top),
					Point3 = new RawVector2(num2, top)
				});
				sink.AddBezier(new BezierSegment
				{
					Point1 = new RawVector2(num2, top),
					Point2 = new RawVector2(this.endX, top),
					Point3 = new RawVector2(this.endX, bottom)
				});
				// The figure is left open, so no line is drawn along the bottom between its two
				// ends.
				sink.EndFigure(FigureEnd.Open);
				sink.Close();
				this.context.GetCanvas().DrawGeometry(path, brush, strokeWidth, strokeStyle);
			}
			finally
			{
				if (sink != null)
				{
					sink.Dispose();
				}
			}
		}
		finally
		{
			((IDisposable)path).Dispose();
		}
	}

	/// <summary>
	/// The frame's top edge is at baseY and its bottom is 20 units below the clip bottom, so the
	/// two lower rounded corners fall outside the clip and only the top corners show.
	/// </summary>
	private void DrawFrame(SolidColorBrush brush, StrokeStyle strokeStyle, RawRectangleF bounds, float strokeWidth)
	{
		RoundedRectangle frame = new RoundedRectangle
		{
			Rect = new RawRectangleF(this.startX, this.baseY, this.endX, bounds.Bottom + 20f),
			RadiusX = 20f,
			RadiusY = 20f
		};
		this.context.GetCanvas().DrawRoundedRectangle(frame, brush, strokeWidth, strokeStyle);
	}

	public void Dispose()
	{
		this.Dispose(true);
		GC.SuppressFinalize(this);
	}

	/// <summary>
	/// The disposed flag is set in finally, so the object counts as disposed even if releasing the
	/// label throws. The finalizer path leaves the label untouched.
	/// </summary>
	protected void Dispose(bool disposing)
	{
		try
		{
			bool flag = this.disposed;
			if (!flag)
			{
				bool flag2 = disposing;
				if (flag2)
				{
					TextLabel textLabel = this.label;
					if (textLabel != null)
					{
						textLabel.Dispose();
					}
					this.label = null;
				}
			}
		}
		finally
		{
			this.disposed = true;
		}
	}

	~LabelPainter()
	{
		this.Dispose(false);
	}
}
