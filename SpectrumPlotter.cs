/// <summary>
/// Keeps a waterfall bitmap (the canvas) and the latest row of normalised levels, and turns
/// measured traces into images. ComputeLevels fills the levels from one profile, and ShiftCanvasUp
/// moves the canvas down a pixel and paints those levels as the new top row. RenderWaterfall
/// repaints the whole canvas from a set of profiles, and RenderSpectrum scales the canvas into a
/// new bitmap with dotted marker lines. SetCanvas must supply a bitmap before any render call, and
/// ComputeLevels must run before ShiftCanvasUp or an autoscaled GetRange. Failures are not thrown
/// but appended to a log read through TakeErrorLog and HasNoErrors.
/// </summary>
internal sealed class SpectrumPlotter {
    /// <summary>
    /// One level per trace point, on the 0 to height-1 pixel scale that NormalizeValue produces.
    /// ShiftCanvasUp reads one entry per canvas column, so it needs at least canvas-width entries.
    /// </summary>
    private float[] levels;
    private System.Drawing.Bitmap canvas;
    /// <summary>
    /// The constructor sets the span, and RenderSpectrum replaces it whenever it gets a non-empty
    /// profile.
    /// </summary>
    private double startFrequency;
    private double endFrequency;
    /// <summary>
    /// Two rows of five colour stops. GetColor picks row 0 when inverted is false and row 1 when it
    /// is true.
    /// </summary>
    private readonly System.Drawing.Color[,] palette = new System.Drawing.Color[,]{{System.Drawing.Color.DarkBlue, System.Drawing.Color.LightBlue, System.Drawing.Color.Yellow, System.Drawing.Color.Orange, System.Drawing.Color.Red}, {System.Drawing.Color.FromArgb(22, 102, 186), System.Drawing.Color.FromArgb(54, 140, 231), System.Drawing.Color.FromArgb(122, 179, 239), System.Drawing.Color.FromArgb(190, 218, 247), System.Drawing.Color.FromArgb(222, 236, 251)}};
    private readonly System.Drawing.Pen markerPen = new System.Drawing.Pen(System.Drawing.Color.Black, 2f){DashStyle = System.Drawing.Drawing2D.DashStyle.Dot};
    /// <summary>
    /// Newline-terminated messages build up here until TakeErrorLog empties the log.
    /// </summary>
    private string errorLog = string.Empty;
    public SpectrumPlotter(double start, double end) {
        startFrequency = start;
        endFrequency = end;
    }
    /// <summary>
    /// Clears as it returns, so each message is reported once.
    /// </summary>
    public string TakeErrorLog() {
        string log = errorLog;
        errorLog = string.Empty;
        return log;
    }
    public System.Drawing.Bitmap GetCanvas() {
        return canvas;
    }
    public void SetCanvas(System.Drawing.Bitmap bitmap) {
        canvas = bitmap;
    }
    /// <summary>
    /// Disposes whichever bitmap the canvas field holds, including one handed in through SetCanvas.
    /// </summary>
    ~SpectrumPlotter() {
        try {
            canvas?.Dispose();
            canvas = null;
        } catch (System.Exception ex) {
            AppendError(ObfuscatedStringCache.GetString(667323768) + ex.ToString());
        }
    }
    public bool HasNoErrors() {
        return string.IsNullOrEmpty(errorLog);
    }
    private void AppendError(string message) {
        errorLog = errorLog + message + System.Environment.NewLine;
    }
    /// <summary>
    /// Returns null on a bad size or on an exception, with the cause logged. Otherwise the caller
    /// gets a new bitmap of the requested width and the canvas height.
    /// </summary>
    internal System.Drawing.Bitmap RenderSpectrum(SignalProfile profile, double[] markers, int width, double selectedFrequency, double frequencyOffset) {
        int height;
        System.Drawing.Bitmap result = null;
        try {
            height = canvas.Height;
            // Both sides must be between 1 and 10000 pixels.
            if (width > 0 && height > 0 && width <= 10000 && height <= 10000) {
                result = new System.Drawing.Bitmap(width, height);
                using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(result)) {
                    graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    graphics.DrawImage(canvas, 0, 0, width, height);
                    // A null or empty profile keeps the previously stored span.
                    if (profile != null && profile.GetLength() > 0) {
                        startFrequency = profile.GetStart();
                        endFrequency = profile.GetEnd();
                    }
                    if (markers != null && markers.Length != 0) {
                        for (ushort index = 0; index < markers.Length; index++) {
                            double marker = markers[index];
                            // Zero or negative markers count as unset and are skipped.
                            if (marker > 0d && marker >= startFrequency && marker <= endFrequency) {
                                // Linear position across the width. With a span of 2400 to 2500
                                // and a width of 500, a marker at 2450 lands at x = 250.
                                float x = (float)((marker - startFrequency) / (endFrequency - startFrequency) * width);
                                graphics.DrawLine(markerPen, x, 0f, x, (float)height);
                            }
                        }
                    }
                    if (selectedFrequency > 0d && selectedFrequency >= startFrequency && selectedFrequency <= endFrequency) {
                        // The range test uses the raw frequency, but the position subtracts the
                        // offset. A selection of 2450 with an offset of 10 is drawn where 2440
                        // would be.
                        float selectedX = (float)((selectedFrequency - frequencyOffset - startFrequency) / (endFrequency - startFrequency) * width);
                        graphics.DrawLine(markerPen, selectedX, 0f, selectedX, (float)height);
                    }
                }
            } else {
                AppendError(string.Format(ObfuscatedStringCache.GetString(667323818), width, height));
            }
        } catch (System.Exception ex) {
            AppendError(ObfuscatedStringCache.GetString(667323875) + ex.ToString());
        }
        return result;
    }
    /// <summary>
    /// The image moves down by one row, so the bottom row drops off and the top row is rewritten
    /// from levels with the current colour range.
    /// </summary>
    internal void ShiftCanvasUp(bool inverted, float maxValue, float minValue) {
        int width;
        System.Drawing.Imaging.BitmapData data = null;
        try {
            int height;
            int shift = 1;
            width = canvas.Width;
            height = canvas.Height - shift;
            if (height > 0 && width > 0) {
                using (System.Drawing.Bitmap copy = new System.Drawing.Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb)) {
                    using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(copy)) {
                        // Rows 0 to height-2 are copied to a temporary bitmap first, because
                        // drawing the canvas onto itself at y = 1 would read rows it had already
                        // overwritten.
                        graphics.DrawImage(canvas, new System.Drawing.Rectangle(0, 0, width, height), new System.Drawing.Rectangle(0, 0, width, height), System.Drawing.GraphicsUnit.Pixel);
                    }
                    using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(canvas)) {
                        System.Drawing.Rectangle target = new System.Drawing.Rectangle(0, shift, width, height);
                        graphics.DrawImage(copy, target);
                    }
                }
            }
            // Scan0 points at row 0, and only width*4 bytes are copied, so just the top row
            // changes. When the canvas is one pixel high, the shift is skipped but this row is
            // still written.
            data = canvas.LockBits(new System.Drawing.Rectangle(0, 0, width, canvas.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            nint scan0 = data.Scan0;
            int bytesPerPixel = 4;
            byte[] buffer = new byte[width * bytesPerPixel];
            // Each column writes its own four bytes, so the parallel iterations never overlap.
            // Blue, green, red, alpha is the memory order of Format32bppArgb.
            System.Threading.Tasks.Parallel.For(0, width, column => {
                System.Drawing.Color color = GetColor(levels[column], minValue, maxValue, inverted);
                int index = column * bytesPerPixel;
                buffer[index] = color.B;
                buffer[index + 1] = color.G;
                buffer[index + 2] = color.R;
                buffer[index + 3] = color.A;
            });
            System.Runtime.InteropServices.Marshal.Copy(buffer, 0, scan0, buffer.Length);
        } catch (System.Exception ex) {
            AppendError(ObfuscatedStringCache.GetString(667323907) + ex.ToString());
        } finally {
            if (data != null) {
                canvas.UnlockBits(data);
            }
        }
    }
    private System.Drawing.Color GetColor(float value, float low, float high, bool inverted) {
        System.Drawing.Color color = System.Drawing.Color.LightGray;
        try {
            // The value is clamped to [low, high] and mapped to a ratio from 0 to 1. With low 0
            // and high 100, a value of 60 gives 0.6, the third band, blended a third of the way
            // from stop 2 to stop 3. When high equals low, the ratio is NaN, every comparison
            // fails, and the last stop is returned.
            float ratio = (System.Math.Max(low, System.Math.Min(high, value)) - low) / (high - low);
            int scheme = System.Convert.ToInt32(inverted);
            if (ratio < 0.25f) {
                color = Blend(palette[scheme, 0], palette[scheme, 1], ratio / 0.25f);
            } else if (ratio < 0.5f) {
                color = Blend(palette[scheme, 1], palette[scheme, 2], (ratio - 0.25f) / 0.25f);
            } else if (ratio < 0.8f) {
                color = Blend(palette[scheme, 2], palette[scheme, 3], (ratio - 0.5f) / 0.3f);
            } else if (ratio < 1f) {
                color = Blend(palette[scheme, 3], palette[scheme, 4], (ratio - 0.8f) / 0.19999999f);
            } else {
                color = palette[scheme, 4];
            }
        } catch {
            color = System.Drawing.Color.LightGray;
        }
        return color;
    }
    private System.Drawing.Color Blend(System.Drawing.Color from, System.Drawing.Color to, float amount) {
        // Each channel is interpolated linearly and truncated: red 0 to 255 at amount 0.5 gives
        // 127. The alpha is always 255.
        int red = (int)(from.R + amount * (to.R - from.R));
        int green = (int)(from.G + amount * (to.G - from.G));
        int blue = (int)(from.B + amount * (to.B - from.B));
        return System.Drawing.Color.FromArgb(red, green, blue);
    }
    internal void GetRange(bool autoScale, float top, float bottom, float offset, ref float maxLevel, ref float minLevel) {
        // In manual mode, top and bottom run through NormalizeValue, which makes maxLevel height-1
        // and minLevel 0. Autoscale only widens the incoming bounds with the extremes of levels,
        // and it throws when levels is empty.
        if (!autoScale) {
            System.Drawing.Size size = canvas.Size;
            ushort height = (ushort)size.Height;
            offset = 0f;
            maxLevel = NormalizeValue(top, offset, top, bottom, height);
            minLevel = NormalizeValue(bottom, offset, top, bottom, height);
            return;
        }
        minLevel = System.Math.Min(minLevel, System.Linq.Enumerable.Min(levels));
        maxLevel = System.Math.Max(maxLevel, System.Linq.Enumerable.Max(levels));
    }
    internal void ComputeLevels(SignalProfile profile, float top, float bottom, float offset, TraceData.AmplitudeUnit unit) {
        // Levels are reallocated on every call, sized to the profile, and each parallel iteration
        // writes only its own slot.
        levels = new float[profile.GetLength()];
        ushort height = (ushort)canvas.Height;
        offset = 0f;
        System.Threading.Tasks.Parallel.For(0, (int)profile.GetLength(), index => {
            float level = NormalizeValue(profile.GetValueAt((ushort)index), offset, top, bottom, height);
            levels[index] = level;
        });
    }
    /// <summary>
    /// Row r of the canvas is coloured from profiles[r], up to the smaller of the canvas height and
    /// the profile count. Each profile needs at least canvas-width points.
    /// </summary>
    internal void RenderWaterfall(SignalProfile[] profiles, bool inverted, bool autoScale, float top, float bottom, float offset, TraceData.AmplitudeUnit unit, out float maxLevel, out float minLevel) {
        System.Drawing.Imaging.BitmapData data = null;
        maxLevel = top;
        minLevel = bottom;
        try {
            int height;
            byte[] pixels;
            int row;
            ushort column;
            int index;
            SignalProfile profile;
            int width = canvas.Width;
            height = canvas.Height;
            int size;
            int rows = System.Math.Min(height, profiles.Length);
            nint scan0;
            float topLevel, bottomLevel, level;
            System.Drawing.Rectangle area = new System.Drawing.Rectangle(0, 0, width, height);
            data = canvas.LockBits(area, System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            scan0 = data.Scan0;
            size = System.Math.Abs(data.Stride) * height;
            pixels = new byte[size];
            // In autoscale, the bounds start inverted and are widened row by row. Early rows are
            // therefore coloured against a narrower range than later ones, and the out values end
            // up as the extremes over all drawn rows.
            if (autoScale) {
                maxLevel = -1000f;
                minLevel = 1000f;
            }
            for (row = 0; row < rows; row++) {
                profile = profiles[row];
                // Returning here skips the copy, so a null profile leaves the canvas unchanged.
                // The finally block still unlocks it.
                if (profile == null) {
                    return;
                }
                if (autoScale) {
                    UpdateBounds(profile, ref maxLevel, ref minLevel);
                }
                offset = 0f;
                // These always come out as height-1 and 0, so GetColor effectively uses
                // level/(height-1) as its ratio.
                topLevel = NormalizeValue(maxLevel, offset, maxLevel, minLevel, (ushort)height);
                bottomLevel = NormalizeValue(minLevel, offset, maxLevel, minLevel, (ushort)height);
                for (column = 0; column < width; column++) {
                    level = NormalizeValue(profile.GetValueAt(column), offset, maxLevel, minLevel, (ushort)height);
                    System.Drawing.Color color = GetColor(level, bottomLevel, topLevel, inverted);
                    index = row * data.Stride + column * 4;
                    pixels[index] = color.B;
                    pixels[index + 1] = color.G;
                    pixels[index + 2] = color.R;
                    pixels[index + 3] = color.A;
                }
            }
            // The buffer starts zeroed and is copied whole, stride padding included. Rows past the
            // profile count become fully transparent black.
            System.Runtime.InteropServices.Marshal.Copy(pixels, 0, scan0, size);
        } catch (System.Exception ex) {
            AppendError(ObfuscatedStringCache.GetString(667322994) + ex.ToString());
        } finally {
            if (data != null) {
                canvas.UnlockBits(data);
            }
        }
    }
    internal static float NormalizeValue(float value, double offset, double top, double bottom, ushort height) {
        // Maps bottom to 0 and top to height-1, rounding half to even. With top -20, bottom -100
        // and height 81, a value of -60 gives 40. Values outside the range map outside 0 to
        // height-1.
        return (float)System.Math.Round((value + offset - bottom) / ((top - bottom) / (float)(height - 1)));
    }
    /// <summary>
    /// Builds a peak hold. Output i takes, per point, the maximum over source traces 0 through
    /// last, and last rises by one for each output. With available 10 and window 4, the outputs
    /// cover traces 0–6, 0–7, 0–8 and 0–9. When available is less than window, output i covers
    /// traces 0 to i.
    /// </summary>
    internal TraceSet DownsampleSeries(ushort available, TraceSet traces, ushort window) {
        if (traces == null || traces.GetCount() < 1) {
            return null;
        }
        ushort point, last, index, count;
        SignalProfile source;
        ushort previous;
        TraceSet result;
        SignalProfile target;
        float value;
        // The point count comes from trace 0 and is applied to every trace.
        ushort length = traces.GetTrace(0).GetLength();
        if (available < window) {
            last = 0;
            count = available;
        } else {
            last = (ushort)(available - window);
            count = window;
        }
        result = new TraceSet(count);
        for (index = 0; index < count; index++) {
            source = traces.GetTrace(index);
            // Each output copies the start, step, length and timestamp of the source trace at the
            // same position.
            result.Add(new SignalProfile(source.GetStart(), source.GetStep(), source.GetLength()));
            target = result.GetTrace(index);
            target.SetTimestamp(source.GetTimestamp());
            for (previous = 0; previous <= last; previous++) {
                SignalProfile trace = traces.GetTrace(previous);
                for (point = 0; point < length; point++) {
                    value = trace.GetLevelCorrected(point, null, false);
                    if (value > target.GetLevelCorrected(point, null, false)) {
                        target.SetSample(point, value);
                    }
                }
            }
            last++;
        }
        return result;
    }
    internal static void UpdateBounds(SignalProfile profile, ref float maxLevel, ref float minLevel) {
        // Only widens the bounds and never narrows them, so callers seed them before the first
        // call.
        double highest = profile.GetMaxValue();
        double lowest = profile.GetMinValue();
        maxLevel = System.Math.Max(maxLevel, (float)highest);
        minLevel = System.Math.Min(minLevel, (float)lowest);
    }
}
