using System;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Xunit;

[Collection("Windows")]
public class SoftwareUpdateTests
{
    private static T Field<T>(object owner, string name) =>
        (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);

    private static string TempFolder()
    {
        string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(path);
        return path;
    }

    private static byte[] Zip(string entry, string text)
    {
        using (var stream = new MemoryStream())
        {
            using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
            using (var writer = new StreamWriter(zip.CreateEntry(entry).Open()))
                writer.Write(text);
            return stream.ToArray();
        }
    }

    [Fact]
    public void CheckShowsNotesAndPreviewDownloadsThePackageAndChecksItsTag()
    {
        string served = TempFolder(), target = TempFolder();
        using (var server = new UpdateServer(served, 8471))
        {
            AppEnvironment.UpdateServer = server.Address;
            // The manifest, read by AppEnvironment and by the form, each under its own decoder's names.
            var manifest = new DataSet();
            DataTable check = manifest.Tables.Add(StringDecoder.iaa(-1818512201));
            check.Columns.Add(StringDecoder.iaa(-1818512263));
            check.Columns.Add(StringDecoder.iaa(-1818512277));
            check.Rows.Add("2.1.0.0", server.Address + "preview.png");
            DataTable notes = manifest.Tables.Add(StringTable.gso(-188955055));
            foreach (int id in new[] { -188879234, -188879429, -188955237, -188879609 })
                notes.Columns.Add(StringTable.gso(id));
            notes.Rows.Add("older notes", "what is new", "2.1.0.0", "details");
            manifest.WriteXml(Path.Combine(served, StringDecoder.iaa(-1818512439)));
            new Bitmap(8, 6).Save(Path.Combine(served, "preview.png"), ImageFormat.Png);
            // The package: header, salt, tag, CRC-16 of the body, body.
            byte[] body = Zip("setup.txt", "installer");
            var package = new MemoryStream();
            package.Write(new byte[144], 0, 144);
            package.Write(Encoding.ASCII.GetBytes(StringDecoder.iaa(-1818512515)), 0, 7);
            package.Write(new ChecksumCalculator().ComputeChecksumBytes(body, 0), 0, 2);
            package.Write(body, 0, body.Length);
            File.WriteAllBytes(Path.Combine(served, StringTable.gso(-188879976) + StringTable.gso(-188879823)), package.ToArray());

            var data = new DataSet();
            Assert.True(AppEnvironment.LoadUpdateManifest(data, AppEnvironment.UpdateUrl, new Version(2, 0, 0, 0)));
            Assert.NotNull(AppEnvironment.Status.Image);

            Environment.SetEnvironmentVariable(StringTable.gso(-188879955), target);
            using (var form = new SoftwareUpdateForm(data, AppEnvironment.SoftwareKind.RFEWIN_SOFTWARE))
            {
                form.Show();
                Assert.Equal("what is new", Field<TextBox>(form, "notesTextBox").Text);
                Assert.Same(AppEnvironment.Status.Image, Field<PictureBox>(form, "previewPictureBox").Image);

                // What the update button downloads and saves (its failure path opens a modal message box).
                string name = StringTable.gso(-188879823);
                byte[] download = AppEnvironment.DownloadBytes(StringTable.gso(-188879976) + name, out string error, string.Empty, false);
                Assert.Equal(package.ToArray(), download);
                // Stopped at the tag: the 7-byte tag cannot hold the hidden tag's placeholder.
                Assert.False(AppEnvironment.TrySavePayload(name, download, Path.Combine(target, name), out string message, false));
                Assert.Contains(StringDecoder.iaa(-1818525292), message);
                Assert.Empty(Directory.GetFiles(target));
            }
            // The next step the program hands on: unpacking the package's archive.
            Assert.True(AppEnvironment.TryExtractArchive(new MemoryStream(body), target, true, false, out _));
            Assert.Equal("installer", File.ReadAllText(Path.Combine(target, "setup.txt")));
        }
    }

    [Fact]
    public void DamagedArchiveIsRejectedAndNothingIsUnpacked()
    {
        string target = TempFolder();
        byte[] archive = Zip("setup.txt", "installer");
        Array.Resize(ref archive, archive.Length - 30);
        Assert.False(AppEnvironment.TryExtractArchive(new MemoryStream(archive), target, true, false, out string log));
        Assert.NotEmpty(log);
        Assert.Empty(Directory.GetFiles(target));
    }
}
