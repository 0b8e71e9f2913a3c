/*
 * The program's UI helper (004 calls it IconLoader): code images, links and message boxes.
 * Render turns a text into a square QR-code bitmap of the asked size (through the QRCoder
 * package), used by the markup dialog's code element; the empty first text falls back to the
 * second. The quiet-zone flag keeps or drops the blank border modules. CreateCodeImage draws the
 * code dialog's image, ShowCodeDialog shows that dialog, OpenLink opens a link in the system's
 * browser and ShowMessage shows a message box over an owner window. Language is the interface
 * language Localizer keeps.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;
using QRCoder;

internal static class CodeImageRenderer
{
    /// <summary>
    /// The interface languages, numbered as the language file stores them (0 to 5); English is the
    /// default value, and UNKNOWN, which the file never holds, stands until a language is chosen.
    /// </summary>
    public enum Language
    {
        English,
        Spanish,
        German,
        French,
        Chinese,
        Japanese,
        UNKNOWN
    }

    /// <summary>The side, in pixels, of the code dialog's image.</summary>
    private const int CodeImageSize = 200;

    public static Image CreateCodeImage(string text, string fallbackText)
    {
        return Render(text, fallbackText, CodeImageSize, true);
    }

    /// <summary>Shows the code dialog with its own code and link over the owner.</summary>
    public static void ShowCodeDialog(Form owner)
    {
        using (ImagePreviewForm2 form = new ImagePreviewForm2())
        {
            form.ShowDialog(owner);
        }
    }

    /// <summary>Whether this system has a shell that opens links: Windows, or xdg-open elsewhere.</summary>
    public static bool CanOpenLink()
    {
        return Environment.OSVersion.Platform == PlatformID.Win32NT || File.Exists("/usr/bin/xdg-open");
    }

    /// <summary>Opens a link or page in the system's browser; a failure is shown over the owner.</summary>
    public static void OpenLink(string link, Form owner, string caption, bool external)
    {
        try
        {
            Process.Start(new ProcessStartInfo { FileName = link, UseShellExecute = true });
        }
        catch (Exception ex)
        {
            ShowMessage(ex.Message, owner, caption, MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, default(LayoutForm.DialogOptions));
        }
    }

    /// <summary>A message box over the owner (none when null); the system box has no dark mode.</summary>
    public static DialogResult ShowMessage(string text, IWin32Window owner, string caption, MessageBoxButtons buttons = MessageBoxButtons.OK, MessageBoxIcon icon = MessageBoxIcon.None, MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1, LayoutForm.DialogOptions options = default(LayoutForm.DialogOptions))
    {
        return MessageBox.Show(owner, text, caption, buttons, icon, defaultButton);
    }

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
