using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[Collection("Windows")]
public class FirmwareUploaderTests
{
    /// <summary>
    /// Runs the uploader window as Program.Main does, on its own thread, with the user's application
    /// data folder at a temporary folder. Modal message boxes are closed from a timer on the window's
    /// thread, and their captions and texts are kept.
    /// </summary>
    private static string RunWindow(bool withAppData, out string messages)
    {
        return RunWindow(withAppData, out messages, out string logFile);
    }

    private static string RunWindow(bool withAppData, out string messages, out string logFileText)
    {
        string appData = Path.Combine(Path.GetTempPath(), "fwu-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(appData, "CPFWUploader"));
        if (withAppData)
        {
            File.WriteAllText(Path.Combine(appData, "CPFWUploader", "appdata.txt"), "package");
        }
        string oldConfig = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", appData);
        string shown = string.Empty;
        string log = string.Empty;
        DateTime start = DateTime.Now.AddSeconds(-1);
        var thread = new Thread(() =>
        {
            var form = new FirmwareUpdateForm();
            var closer = new System.Windows.Forms.Timer { Interval = 200 };
            closer.Tick += (s, e) =>
            {
                foreach (Form open in Application.OpenForms.Cast<Form>().ToArray())
                {
                    if (open != form)
                    {
                        shown += open.Text + ": " + Describe(open) + "\n";
                        open.Close();
                    }
                }
            };
            closer.Start();
            form.FormClosed += (s, e) => log = form.Controls.OfType<TextBox>().First().Text;
            Application.Run(form);
            closer.Dispose();
        });
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        Assert.True(thread.Join(120000), "the window did not close");
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldConfig);
        Directory.Delete(appData, true);
        messages = shown;
        string logFile = new DirectoryInfo(Path.GetTempPath()).GetFiles("FormMain_*.log")
            .Where(f => f.LastWriteTime >= start).OrderBy(f => f.LastWriteTime).Last().FullName;
        Assert.Contains("Firmware Uploader", File.ReadAllText(logFile));
        logFileText = File.ReadAllText(logFile);
        Assert.True(logFileText.Contains("End of run"), logFileText + shown);
        return log;
    }

    /// <summary>The message box's text: its labels', or the text field Mono's message box keeps.</summary>
    private static string Describe(Form box)
    {
        var field = box.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
        return field != null ? (string)field.GetValue(box) : string.Join(" ", box.Controls.Cast<Control>().Select(c => c.Text));
    }

    [Fact]
    public void RunWithNoInstrumentLogsTheFailureShowsItsMessageAndCloses()
    {
        string log = RunWindow(true, out string messages);
        Assert.True(log.Contains("Starting execution"), log + messages);
        Assert.Contains("Connecting to Charger", log);
        Assert.Contains("Sending Firmware - Failed!", log);
        Assert.Contains("Problem when Uploading: Firmware Uploader has failed.", messages);
        Assert.Contains("False", File.ReadAllLines(Path.Combine(Path.GetTempPath(), "Default.bl9")).Last());
    }

    [Fact]
    public void RunWithoutApplicationDataStopsBeforeConnecting()
    {
        string log = RunWindow(false, out string messages);
        Assert.Contains("Invalid AppData.", log);
        Assert.DoesNotContain("Connecting to Charger", log);
        Assert.Contains("CHARGER Firmware Uploader: Firmware Uploader has failed.", messages);
    }

    [Fact]
    public void RunWithTheInstrumentConnectsAndStopsAtTheDeviceAcceptanceCheck()
    {
        using (var instrument = new Instrument("061", "03.31"))
        {
            string log = RunWindow(true, out string messages, out string logFile);
            Assert.Contains("USB serial port:" + instrument.PortName, logFile);
            Assert.Contains("Failed Authentication!", logFile);
            Assert.Contains("Sending Firmware - Failed!", log);
            Assert.Contains("Problem when Uploading: Firmware Uploader has failed.", messages);
        }
    }
}
