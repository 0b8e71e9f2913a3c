/*
 * Loads a private key from text read whole from a stream or file. One multiline regex pulls out a
 * key type, an optional cipher name with a hex IV, and a Base64 body. When both cipher and IV are
 * present, the body is decrypted with a key derived from the passphrase. The key type then picks
 * the parameter class; one type carries a further binary container with a magic number, optional
 * encryption of its own and components read in a fixed order. The parsed parameters and a
 * SignedMessage describing them are stored in fields, and Dispose releases the parameters.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

internal sealed partial class KeyFileReader : IDisposable
{
    private SignatureScheme keyParameters;
    private KeyInfoValue keyInfo;
    private bool disposed;

    public KeyFileReader(Stream stream)
    {
        // With no passphrase, any encrypted input ends in a PassphraseException.
        Load(stream, null);
    }

    public KeyFileReader(string path)
      : this(path, null)
    {
    }

    public KeyFileReader(string path, string passphrase)
    {
        // A null or empty path is rejected before any file is touched.
        if (string.IsNullOrEmpty(path))
        {
            throw new ArgumentNullException(ObfuscatedStringCache.GetString(667333272));
        }

        // The file is opened read-only with FileShare.Read and closed once Load returns or throws.
        using (FileStream fileStream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read))
        {
            Load(fileStream, passphrase);
        }
    }

    public KeyFileReader(Stream stream, string passphrase)
    {
        Load(stream, passphrase);
    }

    /// <summary>
    /// The pattern is compiled once for all readers; Multiline lets its anchors match at each line
    /// of the key text.
    /// </summary>
    private static readonly Regex KeyFilePattern = new Regex(ObfuscatedStringCache.GetString(667333283), RegexOptions.Multiline | RegexOptions.Compiled);

    public KeyInfoValue GetKeyInfo()
    {
        return keyInfo;
    }

    private void SetKeyInfo(KeyInfoValue value)
    {
        keyInfo = value;
    }

    private void Load(Stream stream, string passphrase)
    {
        if (stream == null)
        {
            throw new ArgumentNullException(ObfuscatedStringCache.GetString(667333549));
        }

        string cipherName;
        string keyType;
        Match match;
        // Disposing the StreamReader also closes the caller's stream, so a stream passed in cannot
        // be reused after construction.
        using (StreamReader streamReader = new StreamReader(stream))
        {
            string text = streamReader.ReadToEnd();
            match = KeyFilePattern.Match(text);
        }

        if (!match.Success)
        {
            throw new CacheException(ObfuscatedStringCache.GetString(667333552));
        }

        // Each piece comes from Match.Result substitution over the match's groups. An optional
        // group that did not take part yields an empty string, which the checks below treat as
        // absent.
        keyType = match.Result(ObfuscatedStringCache.GetString(667333584));
        cipherName = match.Result(ObfuscatedStringCache.GetString(667333601));
        string ivHex = match.Result(ObfuscatedStringCache.GetString(667333629));
        // Convert.FromBase64String throws FormatException on a malformed body; nothing here
        // catches it.
        byte[] blob = Convert.FromBase64String(match.Result(ObfuscatedStringCache.GetString(667333635)));
        byte[] data;
        // Decryption needs both a cipher name and an IV; if either is empty, the body is used as
        // plain data.
        if (!string.IsNullOrEmpty(cipherName) && !string.IsNullOrEmpty(ivHex))
        {
            if (string.IsNullOrEmpty(passphrase))
            {
                throw new PassphraseException(ObfuscatedStringCache.GetString(667333649));
            }

            // Each pair of hex digits gives one byte, so "0A1B2C" becomes {0x0A, 0x1B, 0x2C}. An
            // odd trailing digit is dropped by the integer division, and a non-hex pair throws
            // FormatException.
            byte[] iv = new byte[ivHex.Length / 2];
            for (int index = 0; index < iv.Length; index++)
            {
                iv[index] = Convert.ToByte(ivHex.Substring(index * 2, 2), 16);
            }

            // Each branch gives a key size in bits and a factory that builds the cipher from key
            // material and IV. An unrecognised name throws CacheException quoting that name.
            CipherSpec2 spec;
            if (cipherName == ObfuscatedStringCache.GetString(667333705))
            {
                spec = new CipherSpec2(192, (byte[] key, byte[] vector) => new AesCipher(key, new CbcBlockTransformer(vector), new PaddingMode()));
            }
            else if (cipherName == ObfuscatedStringCache.GetString(667333732))
            {
                spec = new CipherSpec2(192, (byte[] key, byte[] vector) => new AesCipher(key, new XorBlockTransform(vector), new PaddingMode()));
            }
            else if (cipherName == ObfuscatedStringCache.GetString(667333751))
            {
                spec = new CipherSpec2(64, (byte[] key, byte[] vector) => new CfbCipher(key, new CbcBlockTransformer(vector), new PaddingMode()));
            }
            else if (cipherName == ObfuscatedStringCache.GetString(667333765))
            {
                spec = new CipherSpec2(128, (byte[] key, byte[] vector) => new StreamCipher(key, new CbcBlockTransformer(vector), new PaddingMode()));
            }
            else if (cipherName == ObfuscatedStringCache.GetString(667333783))
            {
                spec = new CipherSpec2(192, (byte[] key, byte[] vector) => new StreamCipher(key, new CbcBlockTransformer(vector), new PaddingMode()));
            }
            else if (cipherName == ObfuscatedStringCache.GetString(667333793))
            {
                spec = new CipherSpec2(256, (byte[] key, byte[] vector) => new StreamCipher(key, new CbcBlockTransformer(vector), new PaddingMode()));
            }
            else
            {
                throw new CacheException(string.Format((IFormatProvider)CultureInfo.CurrentCulture, ObfuscatedStringCache.GetString(667333811), (object)cipherName));
            }

            data = DecryptPrivateData(spec, blob, passphrase, iv);
        }
        else
        {
            data = blob;
        }

        // The key type picks the parameter class. The first three classes take the bytes directly,
        // the fourth goes through oeg with the passphrase, and the fifth is parsed as a binary
        // container below.
        if (keyType == ObfuscatedStringCache.GetString(667333868))
        {
            keyParameters = new EcKeyParameters(data);
            SetKeyInfo(new SignedMessage(ObfuscatedStringCache.GetString(667379272), keyParameters));
        }
        else if (keyType == ObfuscatedStringCache.GetString(667333878))
        {
            keyParameters = new DataSource(data);
            SetKeyInfo(new SignedMessage(ObfuscatedStringCache.GetString(667379294), keyParameters));
        }
        else if (keyType == ObfuscatedStringCache.GetString(667333880))
        {
            keyParameters = new RawKeyData(data);
            SetKeyInfo(new SignedMessage(keyParameters.ToString(), keyParameters));
        }
        else if (keyType == ObfuscatedStringCache.GetString(667333889))
        {
            keyParameters = oeg(data, passphrase);
            SetKeyInfo(new SignedMessage(keyParameters.ToString(), keyParameters));
        }
        else if (keyType == ObfuscatedStringCache.GetString(667333911))
        {
            KeyFileReader.BinaryKeyReader reader = new KeyFileReader.BinaryKeyReader(data);
            // The container must open with this magic number; the following uint is read and
            // ignored.
            if (reader.ReadUInt322() != 1064303083u)
            {
                throw new CacheException(ObfuscatedStringCache.GetString(667333932));
            }

            reader.ReadUInt322();
            // Two ASCII strings follow, the key kind and the encryption name, then the byte length
            // of the private blob.
            string keyKind = reader.ReadString2(PacketBase.AsciiEncoding);
            string encryption = reader.ReadString2(PacketBase.AsciiEncoding);
            int length = (int)reader.ReadUInt322();
            byte[] plain;
            if (encryption == ObfuscatedStringCache.GetString(667331092))
            {
                plain = reader.ReadBytes2(length);
            }
            else
            {
                if (!(encryption == ObfuscatedStringCache.GetString(667330610)))
                {
                    throw new CacheException(string.Format(ObfuscatedStringCache.GetString(667333964), (object)encryption));
                }

                if (string.IsNullOrEmpty(passphrase))
                {
                    throw new PassphraseException(ObfuscatedStringCache.GetString(667333649));
                }

                // Here the key is the 24 bytes from DeriveLegacyKey and the IV is eight zero
                // bytes, unlike the text path, which takes its IV from the file.
                plain = new AesCipher(DeriveLegacyKey(passphrase, 24), new CbcBlockTransformer(new byte[8]), new PaddingMode()).__nb5f94db08eb712e42405559e(reader.ReadBytes2(length));
            }

            reader = new KeyFileReader.BinaryKeyReader(plain);
            // The decrypted blob opens with a length, which may be at most the blob length minus
            // 4. For a blob length of 100, a leading value above 96 is rejected. The uint and int
            // are compared as long, so a large uint cannot wrap.
            if (reader.ReadUInt322() > length - 4)
            {
                throw new CacheException(ObfuscatedStringCache.GetString(667334000));
            }

            if (keyKind == ObfuscatedStringCache.GetString(667334026))
            {
                // Components are read in this fixed order but passed to the constructor in a
                // different order, so the two sequences must be changed together.
                BigNumber publicExponent = reader.oek();
                BigNumber privateExponent = reader.oek();
                BigNumber modulus = reader.oek();
                BigNumber coefficient = reader.oek();
                BigNumber primeQ = reader.oek();
                BigNumber primeP = reader.oek();
                keyParameters = new EcKeyParameters(modulus, publicExponent, privateExponent, primeP, primeQ, coefficient);
                SetKeyInfo(new SignedMessage(ObfuscatedStringCache.GetString(667379272), keyParameters));
            }
            else
            {
                if (!(keyKind == ObfuscatedStringCache.GetString(667334088)))
                {
                    throw new NotSupportedException(string.Format(ObfuscatedStringCache.GetString(667334167), (object)keyKind));
                }

                // In this layout a zero uint must precede the five components.
                if (reader.ReadUInt322() != 0U)
                {
                    throw new CacheException(ObfuscatedStringCache.GetString(667334141));
                }

                BigNumber primeP = reader.oek();
                BigNumber generator = reader.oek();
                BigNumber subprimeQ = reader.oek();
                BigNumber publicValue = reader.oek();
                BigNumber privateValue = reader.oek();
                keyParameters = new DataSource(primeP, subprimeQ, generator, publicValue, privateValue);
                SetKeyInfo(new SignedMessage(ObfuscatedStringCache.GetString(667379294), keyParameters));
            }
        }
        else
        {
            // Any other key type ends here with NotSupportedException naming it.
            throw new NotSupportedException(string.Format((IFormatProvider)CultureInfo.CurrentCulture, ObfuscatedStringCache.GetString(667334206), new object[1]
            {
                keyType
            }));
        }
    }

    /// <summary>
    /// Collects key material by hashing the UTF-8 passphrase with MD5, then repeatedly hashing
    /// BlobConverter.aadq of the passphrase and the previous digest until at least length bytes
    /// exist. Each MD5 round adds 16 bytes, so length 24 takes two rounds and collects 32 bytes.
    /// The result of BlobConverter.aadm over the material and length is returned.
    /// </summary>
    private static byte[] DeriveLegacyKey(string passphrase, int length)
    {
        System.Collections.Generic.List<byte> keyMaterial = new System.Collections.Generic.List<byte>();
        using (System.Security.Cryptography.MD5 md5 = CryptoFactory.CreateMd5())
        {
            byte[] passphraseBytes = System.Text.Encoding.UTF8.GetBytes(passphrase);
            byte[] digest = md5.ComputeHash(passphraseBytes);
            keyMaterial.AddRange(digest);
            while (keyMaterial.Count < length)
            {
                digest = BlobConverter.aadq(passphraseBytes, digest);
                digest = md5.ComputeHash(digest);
                keyMaterial.AddRange(digest);
            }
        }

        return BlobConverter.aadm(keyMaterial.ToArray(), length);
    }

    /// <summary>
    /// Derives key material from the passphrase and IV with MD5, then runs the cipher built by spec
    /// over data. The caller has already made sure the passphrase is not empty.
    /// </summary>
    private static byte[] DecryptPrivateData(CipherSpec2 spec, byte[] data, string passphrase, byte[] iv)
    {
        if (spec == null)
        {
            throw new ArgumentNullException(ObfuscatedStringCache.GetString(667334232));
        }

        if (data == null)
        {
            throw new ArgumentNullException(ObfuscatedStringCache.GetString(667334243));
        }

        if (iv == null)
        {
            throw new ArgumentNullException(ObfuscatedStringCache.GetString(667334262));
        }

        System.Collections.Generic.List<byte> keyMaterial = new System.Collections.Generic.List<byte>();
        using (System.Security.Cryptography.MD5 md5 = CryptoFactory.CreateMd5())
        {
            // The seed joins the UTF-8 passphrase with aadm(iv, 8) and is reused in every round
            // below.
            byte[] seed = BlobConverter.aadq(System.Text.Encoding.UTF8.GetBytes(passphrase), BlobConverter.aadm(iv, 8));
            byte[] digest = md5.ComputeHash(seed);
            keyMaterial.AddRange(digest);
            // Rounds continue until key bits / 8 bytes are collected, 16 bytes per round. A
            // 256-bit spec needs 32 bytes and takes two rounds, 192 bits also takes two (32
            // bytes), and 64 or 128 bits take one.
            while (keyMaterial.Count < spec.abrt() / 8)
            {
                digest = BlobConverter.aadq(digest, seed);
                digest = md5.ComputeHash(digest);
                keyMaterial.AddRange(digest);
            }
        }

        // The factory gets the whole material list, which can hold more bytes than the key size,
        // together with the full IV.
        return spec.abrv().Invoke(keyMaterial.ToArray(), iv).__nb5f94db08eb712e42405559e(data);
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    protected void Dispose(bool disposing)
    {
        // As in EcKeyParameters, the finalizer path releases nothing and does not set disposed.
        if (!disposed)
        {
            if (disposing)
            {
                SignatureScheme current = keyParameters;
                if (current != null)
                {
                    ((IDisposable)current).Dispose();
                    keyParameters = null;
                }

                disposed = true;
            }
        }
    }

    ~KeyFileReader()
    {
        Dispose(disposing: false);
    }

    private sealed partial class BinaryKeyReader : PacketBase
    {
        /// <summary>
        /// Deserialize loads the bytes for the sequential reads below. The override hooks are
        /// empty, so no fields are parsed automatically, and callers read each value in container
        /// order.
        /// </summary>
        public BinaryKeyReader(byte[] data)
        {
            Deserialize(data);
        }

        public uint ReadUInt322()
        {
            return ReadUInt32();
        }

        public string ReadString2(System.Text.Encoding encoding)
        {
            return ReadString(encoding);
        }

        public byte[] ReadBytes2(int count)
        {
            return base.ReadBytes(count);
        }

        /// <summary>
        /// Returns whatever bytes have not been read yet.
        /// </summary>
        public byte[] ReadBytes()
        {
            return ReadRemaining();
        }

        protected override void OnDeserialize()
        {
        }

        protected override void OnSerialize()
        {
        }
    }
}
