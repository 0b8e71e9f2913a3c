/*
 * Loads a DataSet from a file. It decrypts with ChaCha using an 8-byte nonce prefix and a
 * password-derived key, then gunzips, then deserializes with BinaryFormatter. A binder limits the
 * types the formatter may resolve. Load must run before GetDataSet returns anything other than
 * null.
 */
using System;
using System.Text;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.IO.Compression;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using System.Data;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;

#nullable enable

#pragma warning disable CS0108

#pragma warning disable 1591

internal sealed class EncryptedDataSetReader
{
    private System.Data.DataSet dataSet;
    private string password;
    private string filePath;

    public EncryptedDataSetReader(string path, string key)
    {
        password = key;
        filePath = path;
    }

    public DataSet GetDataSet() => dataSet;

    /// <summary>
    /// An empty file or any exception along the way returns false and leaves dataSet unchanged.
    /// </summary>
    public bool Load()
    {
        bool result = true;
        try
        {
            var fileBytes = File.ReadAllBytes(filePath);
            if (fileBytes != null && fileBytes.Length > 0)
            {
                var decrypted = Decrypt(fileBytes);
                using (var stream = new MemoryStream(Decompress(decrypted)))
                {
                    var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                    formatter.Binder = new DataSetBinder();
                    dataSet = (DataSet)formatter.Deserialize(stream);
                }
            }
            else
            {
                result = false;
            }
        }
        catch
        {
            result = false;
        }
        return result;
    }

    /// <summary>
    /// The first 8 bytes are the nonce and the rest is ciphertext. Input shorter than 8 bytes makes
    /// Array.Copy throw, which Load catches.
    /// </summary>
    private byte[] Decrypt(byte[] data)
    {
        byte[] nonce = new byte[8];
        Array.Copy(data, 0, nonce, 0, nonce.Length);
        byte[] encdata = new byte[data.Length - nonce.Length];
        Array.Copy(data, nonce.Length, encdata, 0, encdata.Length);

        byte[] key = new byte[32];
        // The key is the UTF-8 password truncated or zero-padded to 32 bytes. A 10-character ASCII
        // password fills 10 bytes and leaves 22 zeros. The copy count is the character count, not
        // the byte count.
        Array.Copy(UTF8Encoding.UTF8.GetBytes(password), key, Math.Min(password.Length, 32));

        // ChaCha with 20 rounds. For a stream cipher, initialising with false only selects
        // direction, and the keystream XOR is the same either way.
        ChaChaEngine engine = new ChaChaEngine(20);
        ICipherParameters parameters = new Org.BouncyCastle.Crypto.Parameters.ParametersWithIV(
            new Org.BouncyCastle.Crypto.Parameters.KeyParameter(key), nonce);
        engine.Init(false, parameters);
        byte[] outs = new byte[encdata.Length];
        engine.ProcessBytes(encdata, 0, encdata.Length, outs, 0);
        return outs;
    }

    /// <summary>
    /// Resolves the type, then unwraps array element types so Int32[][] is checked as Int32. It
    /// returns the type only for System.Data types, DataSet or DataTable subtypes, primitives,
    /// enums, the listed value types and System.Collections types.
    /// </summary>
    private sealed class DataSetBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type? t = Type.GetType(typeName + ", " + assemblyName);
            Type? e = t;
            while (e != null && e.IsArray) e = e.GetElementType();
            if (e != null &&
                ((e.Assembly == typeof(DataSet).Assembly && e.Namespace == "System.Data") ||
                 typeof(DataSet).IsAssignableFrom(e) || typeof(DataTable).IsAssignableFrom(e) ||
                 e.IsPrimitive || e.IsEnum || e == typeof(string) || e == typeof(decimal) ||
                 e == typeof(DateTime) || e == typeof(TimeSpan) || e == typeof(Guid) ||
                 e == typeof(DateTimeOffset) || e == typeof(DBNull) || e == typeof(Version) ||
                 (e.Assembly == typeof(object).Assembly && e.Namespace == "System.Collections")))
            {
                return t!;
            }
            // A type that cannot be resolved or is not allowed stops deserialization. Load then
            // reports false.
            throw new SerializationException("Unexpected type in data file: " + typeName);
        }
    }

    private byte[] Decompress(byte[] data)
    {
        using (var input = new MemoryStream(data))
        using (var gzip = new GZipStream(input, CompressionMode.Decompress))
        using (var output = new MemoryStream())
        {
            gzip.CopyTo(output);
            return output.ToArray();
        }
    }
}
