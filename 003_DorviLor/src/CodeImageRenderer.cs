/*
 * Draws the program's code images. Render turns a text into a square QR-code bitmap of the asked
 * size (through the QRCoder package), used by the markup dialog's code element; the empty first
 * text falls back to the second. The quiet-zone flag keeps or drops the blank border modules.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using QRCoder;

internal static class CodeImageRenderer
{
    public static Bitmap Render(string text, string fallbackText, int size, bool quietZone)
    {
        string payload = string.IsNullOrEmpty(text) ? fallbackText ?? string.Empty : text;
        using (QRCodeGenerator generator = new QRCodeGenerator())
        using (QRCodeData data = generator.CreateQrCode(payload, QRCodeGenerator.ECCLevel.M))
        using (QRCode code = new QRCode(data))
        {
            int modules = data.ModuleMatrix.Count - (quietZone ? 0 : 8);
            using (Bitmap drawn = code.GetGraphic(Math.Max(1, size / modules), Color.Black, Color.White, quietZone))
            {
                // Scaled to exactly size x size with hard module edges.
                Bitmap image = new Bitmap(Math.Max(1, size), Math.Max(1, size));
                using (Graphics graphics = Graphics.FromImage(image))
                {
                    graphics.InterpolationMode = InterpolationMode.NearestNeighbor;
                    graphics.PixelOffsetMode = PixelOffsetMode.Half;
                    graphics.DrawImage(drawn, new Rectangle(0, 0, image.Width, image.Height));
                }
                return image;
            }
        }
    }
}
