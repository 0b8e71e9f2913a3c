using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[Collection("Windows")]
public class LayoutFormTests
{
    // Markup keywords and option names are hidden strings: written through the program's own decoder.
    private static string K(int id) => ObfuscatedStringCache.GetString(id);
    private static string Opt(int name, string value) => " " + K(name) + "=" + value;
    private static readonly string Below = Opt(667365302, K(667367629));

    [Fact]
    public void ShowClosesWithTheClickedButtonAndHandsOnItsCommand()
    {
        string markup = string.Join("\n",
            K(667365662) + " Question",
            K(667385855) + Opt(667366711, "Yes") + Opt(667367078, "yes") + Opt(667366789, "do-yes") + Below,
            K(667385855) + Opt(667366711, "No") + Opt(667367078, "no") + Opt(667366789, "do-no") + Below);
        string command = null;
        ClickWhenShown("no");

        int result = LayoutForm.Show(null, markup, null, (cmd, arg) => { command = cmd; return true; }, out string log);

        Assert.Equal(1, result);
        Assert.Equal("do-no", command);
        Assert.StartsWith(K(667366137), log);
    }

    [Fact]
    public void ShowWithoutHandlerClosesOnAButtonMarkedToClose()
    {
        // The short overloads reach the one that opens the dialog; with no handler the command
        // runs nothing, and the close flag closes.
        string markup = K(667385855) + Opt(667366711, "OK") + Opt(667367078, "ok") + Opt(667366789, "done") + Opt(667366794, K(667394178));
        ClickWhenShown("ok");

        Assert.Equal(1, LayoutForm.Show(null, markup, out string log));
    }

    private static void ClickWhenShown(string key)
    {
        EventHandler click = null;
        click = (s, e) =>
        {
            Form form = Application.OpenForms.OfType<LayoutForm>().FirstOrDefault();
            if (form == null || !form.Visible)
                return;
            Application.Idle -= click;
            var regions = (System.Collections.IList)SmallDialogsTests.Field(form, "hitRegions");
            var bounds = (Rectangle)SmallDialogsTests.Field(regions.Cast<object>().Single(r => (string)SmallDialogsTests.Field(r, "Text") == key), "Bounds");
            typeof(Control).GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(SmallDialogsTests.Field(form, "canvas"), new object[] { new MouseEventArgs(MouseButtons.Left, 1, bounds.X + 5, bounds.Y + 5, 0) });
        };
        Application.Idle += click;
    }

    [Fact]
    public void TryExportPngDrawsTextListGridQrImageAndButtonAtTheContentSize()
    {
        string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        string imagePath = Path.Combine(dir, "red.png");
        using (var red = new Bitmap(50, 40))
        {
            using (Graphics g = Graphics.FromImage(red))
                g.Clear(Color.Red);
            red.Save(imagePath, ImageFormat.Png);
        }
        string markup = string.Join("\n",
            K(667365665) + " Hello",
            K(667365684) + Opt(667366374, "one;two") + Below,
            K(667365710) + Opt(667367054, "2") + Below,
            K(667365735) + " a|b",
            K(667365739) + " 1|2",
            K(667365758),
            K(667385855) + Opt(667366711, "OK") + Below,
            K(667365499) + Opt(667366955, "https://example.invalid/") + Opt(667366832, "120x120") + Opt(667367350, "400") + Opt(667367358, "16"),
            K(667365690) + Opt(667366830, imagePath) + Opt(667367358, "600"));
        string png = Path.Combine(dir, "out", "page.png");

        bool ok = LayoutForm.TryExportPng(markup, null, LayoutForm.DialogOptions.None, png, out string log, out string error);

        Assert.True(ok, error);
        using (var saved = new Bitmap(png))
        {
            // Page padding 16 around the 600 px column; the image, lowest, ends at 600 + 40.
            Assert.Equal(new Size(16 + 600 + 16, 600 + 40 + 16), saved.Size);
            Assert.Equal(Color.Red.ToArgb(), saved.GetPixel(16 + 25, 620).ToArgb());
            // The code element is a QR code (black modules), not the grey placeholder.
            var code = Enumerable.Range(16, 120).SelectMany(y => Enumerable.Range(400, 120).Select(x => saved.GetPixel(x, y).ToArgb())).ToList();
            Assert.Contains(Color.Black.ToArgb(), code);
            Assert.DoesNotContain(Color.DarkGray.ToArgb(), code);
            // Text, list, grid and button drew something above the image.
            Assert.Contains(Enumerable.Range(16, 300).SelectMany(y => Enumerable.Range(16, 300).Select(x => saved.GetPixel(x, y).ToArgb())),
                argb => argb != Color.White.ToArgb());
        }
    }

    [Fact]
    public void TryExportPngReportsMarkupTheParserRejects()
    {
        // A button corner radius must be a number.
        string markup = K(667385855) + Opt(667366711, "OK") + Opt(667366479, "round");
        string png = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");

        bool ok = LayoutForm.TryExportPng(markup, null, LayoutForm.DialogOptions.None, png, out string log, out string error);

        Assert.False(ok);
        Assert.False(File.Exists(png));
        Assert.False(string.IsNullOrEmpty(error));
        Assert.Contains(markup + Environment.NewLine + K(667407858) + typeof(FormatException).FullName, log);
    }

    [Fact]
    public void ImageSourcesNamedAfterTheCodeAndAsmPrefixesLoad()
    {
        MethodInfo load = typeof(LayoutForm).GetMethod("LoadImage", BindingFlags.NonPublic | BindingFlags.Static);
        Assert.NotNull(load.Invoke(null, new object[] { "code: TestSwatch" }));
        Assert.NotNull(load.Invoke(null, new object[] { "asm:TestSwatch" }));
    }
}

namespace LayoutFormFixtures
{
    /// <summary>A resource class with one image, found by name as the program's own is.</summary>
    internal static class LocalizedResources
    {
        internal static Image TestSwatch => new Bitmap(3, 3);
    }
}
