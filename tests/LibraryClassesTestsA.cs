using System;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using Microsoft.Win32;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using Xunit;

public class LibraryClassesTestsA
{
    // The file EncryptedDataSetReader reads: 8-byte nonce, then ChaCha20 (key: the password's
    // UTF-8 bytes padded to 32) over a GZip stream of a BinaryFormatter DataSet.
    private static string WriteDataSetFile(DataSet dataSet, string password)
    {
        byte[] plain;
        using (var packed = new MemoryStream())
        {
            using (var gzip = new GZipStream(packed, CompressionMode.Compress, true))
                new BinaryFormatter().Serialize(gzip, dataSet);
            plain = packed.ToArray();
        }
        byte[] nonce = { 1, 2, 3, 4, 5, 6, 7, 8 }, key = new byte[32];
        Encoding.UTF8.GetBytes(password).CopyTo(key, 0);
        var engine = new ChaChaEngine(20);
        engine.Init(true, new ParametersWithIV(new KeyParameter(key), nonce));
        byte[] file = new byte[nonce.Length + plain.Length];
        nonce.CopyTo(file, 0);
        engine.ProcessBytes(plain, 0, plain.Length, file, nonce.Length);
        string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".dat");
        File.WriteAllBytes(path, file);
        return path;
    }

    [Fact]
    public void EncryptedDataSetFileLoadsWithItsPasswordAndRefusesAnother()
    {
        var dataSet = new DataSet("Stored");
        DataTable table = dataSet.Tables.Add("Items");
        table.Columns.Add("Name", typeof(string));
        table.Rows.Add("first");
        string path = WriteDataSetFile(dataSet, "secret");
        try
        {
            var reader = new EncryptedDataSetReader(path, "secret");
            Assert.True(reader.Load());
            Assert.Equal("first", reader.GetDataSet().Tables["Items"].Rows[0]["Name"]);

            var wrong = new EncryptedDataSetReader(path, "other");
            Assert.False(wrong.Load());
            Assert.Null(wrong.GetDataSet());
            Assert.False(new EncryptedDataSetReader(path + ".missing", "secret").Load());
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public void RegistryMarkerMarksAPortAndFindsTheMark()
    {
        string[] keys = { ObfuscatedStringCache.GetString(667413173), ObfuscatedStringCache.GetString(667413192) };
        foreach (string key in keys)
            Registry.CurrentUser.DeleteSubKeyTree(key, false);
        try
        {
            Assert.False(RegistryMarker.IsMarked(8080));
            Assert.True(RegistryMarker.TryMark(8080));
            Assert.True(RegistryMarker.IsMarked(8080));
        }
        finally
        {
            foreach (string key in keys)
                Registry.CurrentUser.DeleteSubKeyTree(key, false);
        }
    }
}
