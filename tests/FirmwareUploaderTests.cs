using System;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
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

    /// <summary>
    /// The upload from behind the checks, with the controller the window connects and the stand-in
    /// instrument. What the package's tag, the device check and the key exchange would give is set
    /// here alone: the package's archive where TryUnpackPayload puts it, the verified key state, and
    /// the instrument's reply to the key exchange (which sets the block size).
    /// </summary>
    [Fact]
    public void UploadFromBehindTheChecksProgramsBothImagesAndMatchesTheBounds()
    {
        byte[] start = Image("STARTFIRM", 0x0400, 1500, 1), end = Image("ENDMODFIRM", 0x1000, 1000, 2);
        SetArchive(("*SP1", Encoding.ASCII.GetBytes("<FILE_PROCESSING><FILE_TEXT_TO_UPLOAD><ADDRESS_BOTTOM_BOUND>0400"
            + "</ADDRESS_BOTTOM_BOUND><ADDRESS_TOP_BOUND>13E7</ADDRESS_TOP_BOUND></FILE_TEXT_TO_UPLOAD></FILE_PROCESSING>")),
            ("*SP2", start), ("*SP3", end));
        using (var instrument = new Instrument("061", "03.31"))
        {
            string log = RunSteps(form =>
            {
                Assert.False((bool)Step(form, "_f_isSyncProgMode"));
                var controller = (MountController)SmallDialogsTests.Field(form, "_EFM");
                LicenseManager.SetVerified(true);
                typeof(MountController).GetField("pendingMessage", BindingFlags.NonPublic | BindingFlags.Instance)
                    .SetValue(controller, "reply to the key exchange");
                Assert.True((bool)Step(form, "_f_isReadChargerIdentification"));
                Assert.True(AppEnvironment.TryGetArchiveEntry(string.Empty, "*SP1", out byte[] package));
                var bounds = new DataSet();
                bounds.ReadXml(new MemoryStream(package));
                DataRow row = bounds.Tables["FILE_TEXT_TO_UPLOAD"].Rows[0];
                Assert.True(controller.MatchesFrame(true, Convert.ToUInt16((string)row["ADDRESS_BOTTOM_BOUND"], 16)));
                Assert.True(controller.MatchesFrame(false, Convert.ToUInt16((string)row["ADDRESS_TOP_BOUND"], 16)));
            });
            Assert.Contains("Finsihed Programming", log);
            Assert.Contains("R", instrument.GetCommands());
            Assert.Equal(start.Skip(start.Length - 1500), instrument.ReadMemory(0x0400, 1500));
            Assert.Equal(end.Skip(end.Length - 1000), instrument.ReadMemory(0x1000, 1000));
        }
    }

    /// <summary>An image whose type byte the loader refuses is not sent.</summary>
    [Fact]
    public void ImageOfAnUnknownTypeIsRefusedBeforeSending()
    {
        byte[] image = Image("STARTFIRM", 0x0400, 200, 1);
        image[Array.IndexOf(image, (byte)'>') + 22] = 5;
        SetArchive(("*SP2", image));
        using (var instrument = new Instrument("061", "03.31"))
        {
            string log = RunSteps(form =>
            {
                Step(form, "_f_isSyncProgMode");
                Assert.False((bool)Step(form, "_f_isReadChargerIdentification"));
            });
            Assert.Contains("Invalid Target SPH File", log);
            Assert.Empty(instrument.ReadMemory(0x0400, 1));
        }
    }

    /// <summary>
    /// An image as the loader reads it: the header up to the ">" that closes "&lt;Version&gt;", the
    /// version, then the first and last address, the version byte, the checksum, the type byte and
    /// the data.
    /// </summary>
    private static byte[] Image(string kind, int address, int length, byte type)
    {
        var data = new byte[length];
        new Random(length).NextBytes(data);
        uint checksum = 0;
        for (int i = 0; i < length; i++)
        {
            checksum += (uint)((byte)i ^ data[i]);
        }
        var image = new System.Collections.Generic.List<byte>(Encoding.ASCII.GetBytes("APP_DSPIC;" + kind + ";<Version>03.31;.."));
        image.AddRange(BigEndian((uint)address));
        image.AddRange(BigEndian((uint)(address + length - 1)));
        image.Add(1);
        image.AddRange(BigEndian(checksum));
        image.Add(type);
        image.AddRange(data);
        return image.ToArray();
    }

    private static byte[] BigEndian(uint value)
    {
        return new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
    }

    /// <summary>Where the package's unpacking leaves its archive.</summary>
    private static readonly FieldInfo ArchiveBytes = typeof(AppEnvironment).GetField("archiveBytes", BindingFlags.NonPublic | BindingFlags.Static);

    /// <summary>Puts a zip of the entries where the package's unpacking leaves its archive.</summary>
    private static void SetArchive(params (string Name, byte[] Bytes)[] entries)
    {
        var zip = new MemoryStream();
        using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
        {
            foreach (var entry in entries)
            {
                using (Stream stream = archive.CreateEntry(entry.Name).Open())
                {
                    stream.Write(entry.Bytes, 0, entry.Bytes.Length);
                }
            }
        }
        ArchiveBytes.SetValue(null, zip.ToArray());
    }

    /// <summary>
    /// Runs the steps on a window thread with a new uploader window, then clears what the test set
    /// and closes the controller, as the window does at its end. Returns the window's text box.
    /// </summary>
    private static string RunSteps(Action<FirmwareUpdateForm> steps)
    {
        string log = null;
        Exception failure = null;
        var thread = new Thread(() =>
        {
            var form = new FirmwareUpdateForm();
            try
            {
                // The window's handle, as the running window has; the timer that reads the replies ticks on its thread.
                Assert.NotEqual(IntPtr.Zero, form.Handle);
                steps(form);
            }
            catch (Exception ex)
            {
                failure = ex;
            }
            finally
            {
                LicenseManager.SetVerified(false);
                ArchiveBytes.SetValue(null, null);
                ((MountController)SmallDialogsTests.Field(form, "_EFM"))?.Dispose();
                log = form.Controls.OfType<TextBox>().First().Text;
                form.Dispose();
            }
        });
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        Assert.True(thread.Join(120000), "the steps did not end");
        if (failure != null)
        {
            throw new Exception(log, failure);
        }
        return log;
    }

    private static object Step(FirmwareUpdateForm form, string name)
    {
        return typeof(FirmwareUpdateForm).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, null);
    }
}
