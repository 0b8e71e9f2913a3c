using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// The tests that open windows share one collection, so they do not run at once: they share the
// wait window, and the uploader window's test closes every other window it finds.
[Collection("Windows")]
public class SmallDialogsTests
{
    private static string K(int id) => ObfuscatedStringCache.GetString(id);

    internal static object Field(object target, string name) =>
        target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(target);

    private static object StaticField(Type type, string name) =>
        type.GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

    // Runs the step once a modal form of that type (and kind) is up, from the form's own message loop.
    private static void WhenShown<T>(Action<T> step, Func<T, bool> kind = null) where T : Form
    {
        EventHandler idle = null;
        idle = (s, e) =>
        {
            T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => kind == null || kind(f));
            if (form == null || !form.Visible)
                return;
            Application.Idle -= idle;
            step(form);
        };
        Application.Idle += idle;
    }

    private static void Click(Control control) =>
        typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });

    [Fact]
    public void CodeEntryReturnsTheTrimmedTextOnOkAndAnEmptyTextOnCancel()
    {
        using (var form = new CodeEntryForm())
        {
            WhenShown<CodeEntryForm>(f => { ((TextBox)Field(f, "inputTextBox")).Text = "  K3Y-42  "; ((Button)Field(f, "okButton")).PerformClick(); });
            Assert.Equal(DialogResult.OK, form.ShowDialog());
            Assert.Equal("K3Y-42", form.GetEnteredText());
        }
        using (var form = new CodeEntryForm())
        {
            WhenShown<CodeEntryForm>(f => { ((TextBox)Field(f, "inputTextBox")).Text = "typed"; ((Button)Field(f, "cancelButton")).PerformClick(); });
            Assert.Equal(DialogResult.Cancel, form.ShowDialog());
            Assert.Equal(string.Empty, form.GetEnteredText());
        }
    }

    [Fact]
    public void MessageDialogShowsItsMessageAndClosesOnOk()
    {
        using (var dialog = new MessageDialog())
        {
            dialog.SetMessage("Saved to disk");
            string shown = null;
            WhenShown<MessageDialog>(f => { shown = f.messageLabel.Visible ? f.messageLabel.Text : null; ((Button)Field(f, "okButton")).PerformClick(); });
            Assert.Equal(DialogResult.OK, dialog.ShowDialog());
            Assert.Equal("Saved to disk", shown);
        }
    }

    [Fact]
    public void ImagePreviewShowsTheImageAndClosesOnAClick()
    {
        using (var image = new Bitmap(30, 20))
        using (var preview = new ImagePreviewForm(image))
        {
            Image shown = null;
            WhenShown<ImagePreviewForm>(f => { var box = (PictureBox)Field(f, "pictureBox"); shown = box.Image; Click(box); });
            preview.ShowDialog();
            Assert.Same(image, shown);
            Assert.False(preview.Visible);
        }
    }

    [Fact]
    public void CodeLinkDialogDrawsTheCodeImageOfItsLink()
    {
        const string link = "https://example.org/activate?id=42";
        using (var dialog = new ImagePreviewForm2())
        {
            dialog.SetImagePath(link);
            Bitmap drawn = null;
            string label = null;
            bool laidOut = false;
            WhenShown<ImagePreviewForm2>(f =>
            {
                var box = (PictureBox)Field(f, "codePictureBox");
                var linkLabel = (Label)Field(f, "linkLabel");
                drawn = new Bitmap(box.Image);
                label = linkLabel.Text;
                // Each control within the window and clear of the others, the whole image and the whole link shown.
                var controls = f.Controls.Cast<Control>().ToList();
                laidOut = controls.All(c => f.ClientRectangle.Contains(c.Bounds) && controls.All(o => o == c || !o.Bounds.IntersectsWith(c.Bounds)))
                    && box.ClientSize.Width >= drawn.Width && box.ClientSize.Height >= drawn.Height
                    && TextRenderer.MeasureText(label, linkLabel.Font).Width <= linkLabel.Width;
                ((Button)Field(f, "okButton")).PerformClick();
            });
            Assert.Equal(DialogResult.OK, dialog.ShowDialog());
            Assert.Equal(link, label);
            Assert.True(laidOut);
            using (Bitmap expected = CodeImageRenderer.Render(link, link, drawn.Width, true))
            {
                Assert.True(drawn.Width >= 100 && drawn.Width == drawn.Height);
                for (int y = 0; y < drawn.Height; y += 3)
                    for (int x = 0; x < drawn.Width; x += 3)
                        Assert.Equal(expected.GetPixel(x, y).ToArgb(), drawn.GetPixel(x, y).ToArgb());
            }
        }
    }

    [Fact]
    public void GroupBoxFoldsToAStripAndOpensAgain()
    {
        using (var form = new Form())
        {
            var box = new GroupBox { Text = "Options", Size = new Size(200, 150) };
            var child = new Button { Location = new Point(20, 30) };
            box.Controls.Add(child);
            form.Controls.Add(box);
            form.Show();
            var folding = new CollapsibleGroupBox(box);
            int changes = 0;
            folding.AddCollapsedChangedHandler((s, e) => changes++);

            folding.SetCollapsed(true);
            Assert.Equal(25, box.Width);
            Assert.False(child.Visible);

            folding.SetCollapsed(false);
            Assert.Equal(200, box.Width);
            Assert.True(child.Visible);
            Assert.Equal(2, changes);
        }
    }

    [Fact]
    public void WaitWindowShowsPostedTextAndHidesAgain()
    {
        WaitWindowManager.Start(null, false);
        Func<Form> waitForm = () => (Form)StaticField(typeof(WaitWindowManager), "waitForm");
        try
        {
            // Lets a tick take a Reset made before (the markup dialog makes one).
            SpinWait.SpinUntil(() => !(bool)StaticField(typeof(WaitWindowManager), "resetRequested"), 5000);
            WaitWindowManager.SetBusy(true);
            WaitWindowManager.SetText("Reading sweep");
            Assert.True(SpinWait.SpinUntil(() => waitForm().Visible && waitForm().Text == "Reading sweep", 5000));

            WaitWindowManager.SetBusy(false);
            Assert.True(SpinWait.SpinUntil(() => !waitForm().Visible && waitForm().Text.Length == 0, 5000));
        }
        finally
        {
            WaitWindowManager.Reset();
        }
    }

    [Fact]
    public void WaitWindowShowsWorkBegunRightAfterAReset()
    {
        WaitWindowManager.Start(null, false);
        Func<Form> waitForm = () => (Form)StaticField(typeof(WaitWindowManager), "waitForm");
        try
        {
            WaitWindowManager.Reset();
            WaitWindowManager.SetBusy(true);
            WaitWindowManager.SetText("Saving");
            Assert.True(SpinWait.SpinUntil(() => waitForm().Visible && waitForm().Text == "Saving", 5000));
        }
        finally
        {
            WaitWindowManager.Reset();
        }
    }

    [Fact]
    public void ActivationDialogShowsTheMachineIdAndRefusesAKeyItCannotVerify()
    {
        // Accept shows the refusal in a system message box: Mono's box is a window in
        // Application.OpenForms, closed here with its button as a user would.
        var controller = new DialogController();
        using (var dialog = new ActionDialog("Pro"))
        {
            dialog.SetController(controller);
            string id = null, refusal = null;
            WhenShown<ActionDialog>(f =>
            {
                id = ((TextBox)Field(f, "idTextBox")).Text;
                ((TextBox)Field(f, "keyTextBox")).Text = "AAAA-BBBB-CCCC-DDDD";
                WhenShown<Form>(box => { refusal = box.Text; box.Controls.OfType<Button>().Single().PerformClick(); }, box => box != f);
                ((Button)Field(f, "acceptButton")).PerformClick();
            });
            Assert.Equal(DialogResult.Cancel, dialog.ShowDialog());
            Assert.Equal(MachineIdentity.GetMachineId(), id);
            Assert.Equal(Localizer.GetLocalizedText(StringTable.nlv(429725340)), refusal);
            Assert.False(controller.lbz(string.Empty, out bool handled) || handled);
            Assert.Contains(StringTable.nlv(429725506), dialog.GetLog());
        }
    }

    private sealed class TranslationTable : ResourceManager
    {
        public override string GetString(string name, CultureInfo culture) =>
            name == K(667375775) ? "Enter code" : name == K(667375741) ? "Accept" : null;
    }

    [Fact]
    public void LanguageIsSavedAndReadBackAndAFormsCaptionsAreTranslated()
    {
        Directory.CreateDirectory(AppEnvironment.GetAppDataFolder());
        string file = Path.Combine(AppEnvironment.GetAppDataFolder(), K(667376186));
        FieldInfo manager = typeof(LocalizedResources).GetField("resourceManager", BindingFlags.NonPublic | BindingFlags.Static);
        try
        {
            Localizer.SetLanguage(CodeImageRenderer.Language.German);
            Localizer.SaveLanguage();
            Localizer.SetLanguage(CodeImageRenderer.Language.English);
            Localizer.InitializeLanguage();
            Assert.Equal(CodeImageRenderer.Language.German, Localizer.GetLanguage());

            // The program's translations are not in the sources: the test hands in a table for
            // the form's keys.
            manager.SetValue(null, new TranslationTable());
            using (var form = new CodeEntryForm())
            {
                Localizer.ApplyLocalization(form, new ToolTip());
                Assert.Equal("Enter code", form.Text);
                Assert.Equal("Accept", ((Button)Field(form, "okButton")).Text);
                Assert.Equal(LocalizedResources.GetStringResource1(), ((Button)Field(form, "cancelButton")).Text);
            }
        }
        finally
        {
            manager.SetValue(null, null);
            File.Delete(file);
        }
    }

    [Fact]
    public void ASavedLanguageOutOfRangeFallsBackToTheCulture()
    {
        Directory.CreateDirectory(AppEnvironment.GetAppDataFolder());
        string file = Path.Combine(AppEnvironment.GetAppDataFolder(), K(667376186));
        CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
        try
        {
            File.WriteAllText(file, "6");
            Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
            Localizer.SetLanguage(CodeImageRenderer.Language.UNKNOWN);
            Localizer.InitializeLanguage();
            Assert.Equal(CodeImageRenderer.Language.English, Localizer.GetLanguage());
        }
        finally
        {
            Thread.CurrentThread.CurrentUICulture = culture;
            File.Delete(file);
        }
    }

    [Fact]
    public void MachineIdLettersDecodeBackToTheHashedIdentity()
    {
        MachineIdentity.GetMachineId();
        Assert.Equal(MachineIdentity.GetHashedIdentity(), MachineIdentity.DecodeAlphabet(MachineIdentity.GetMachineId()));
        Assert.Equal(new byte[] { 0x0A, 0xFF }, MachineIdentity.HexToBytes("0AFF"));
        Assert.Null(MachineIdentity.HexToBytes("0AF"));
    }

    [Fact]
    public void MachineIdIsBuiltFromTheFallbackWhenWmiIsMissing()
    {
        string id = MachineIdentity.GetMachineId();
        var crc = new Crc32Calculator();
        string format = K(667406066);
        string hashed = crc.ComputeHash(Encoding.ASCII.GetBytes(Environment.MachineName)).ToString(format)
            + crc.ComputeHash(Encoding.ASCII.GetBytes(K(667414609))).ToString(format);

        Assert.Equal(hashed, MachineIdentity.GetHashedIdentity());
        Assert.Equal(MachineIdentity.EncodeAlphabet(hashed), id);
        Assert.StartsWith(AppEnvironment.XorEncodeText(hashed), MachineIdentity.GetSignedIdentity());
    }

    [Fact]
    public void NetworkHelperLogsItsFailure()
    {
        Assert.False(WmiNetworkHelper.SetDefaultGateway(IPAddress.Loopback));
        string log = WmiNetworkHelper.ReadAndClearLog();
        Assert.Contains(StringTable.gso(-188890476), log);
        Assert.Contains(nameof(WmiQuery), log);
    }

    [Fact]
    public void EachMessageKindGetsItsOwnLogLinePrefix()
    {
        var kinds = Enum.GetValues(typeof(MessageKind)).Cast<MessageKind>().Where(k => k != MessageKind.Unknown).ToList();
        var lines = kinds.Select(LogMessageFormatter.FormatMessage).ToList();

        Assert.Equal(kinds.Count, lines.Distinct().Count());
        Assert.Equal(K(667395378) + DateTime.Now.ToString(K(667395208)) + K(667395309), LogMessageFormatter.FormatMessage(MessageKind.Error));
        Assert.Equal(LogMessageFormatter.FormatMessage(MessageKind.General), LogMessageFormatter.FormatMessage(MessageKind.Unknown));
        Assert.Equal(LogMessageFormatter.FormatMessage(MessageKind.General), LogMessageFormatter.FormatMessage((MessageKind)12));
    }
}
