/*
 * Holds SSH message types, event and error holders, an XML request and reply exchange over a
 * channel, reflection helpers and a bitmap renderer. Each message type reports a body size and
 * writes its fields in the same order, and subclasses add their fields after the base fields. The
 * XML exchange first sends its own hello and parses the peer's hello, which picks how later
 * replies are framed. Exchange then sends one request at a time and parses the reply that
 * ReceiveData gathers in shared buffers and signals through an event. The reflection helper closes
 * stored generic definitions over caller types and passes them to a shared invoker factory.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;

/// <summary>
/// Carries no fields, so reading and writing its body do nothing and the message consists of its
/// number alone. Handling is left to the processor through ozj.
/// </summary>
[aoi("SSH_MSG_USERAUTH_SUCCESS", (byte)52)]
internal sealed class UserAuthSuccessMessage : SshMessage
{

    public UserAuthSuccessMessage()
    {
    }

    protected override void ReadBody()
    {
    }

    protected override void __ndef79c56bea7024aca57373e()
    {
    }

    internal override void Dispatch(aui processor)
    {
        processor.ozj(this);
    }

}

/// <summary>
/// Holds a name with a position and a total. All three are set once in the constructor and the
/// setters are private, so the values never change afterwards.
/// </summary>
internal sealed class ProgressEventArgs : EventArgs
{
    private string name;
    private long position;
    private long total;

    public ProgressEventArgs(string name, long position, long total)
    {
        this.SetName(name);
        this.SetPosition(position);
        this.SetTotal(total);
    }
    public string GetName()
    {
        return this.name;
    }
    private void SetName(string value)
    {
        this.name = value;
    }
    public long GetPosition()
    {
        return this.position;
    }
    private void SetPosition(long value)
    {
        this.position = value;
    }
    public long GetTotal()
    {
        return this.total;
    }
    private void SetTotal(long value)
    {
        this.total = value;
    }
}

/// <summary>
/// Base for event arguments that carry just a name, fixed at construction.
/// </summary>
internal abstract class NamedEventArgs : EventArgs
{
    private string name;

    protected NamedEventArgs(string name)
    {
        this.SetName(name);
    }

    public string GetName()
    {
        return this.name;
    }

    private void SetName(string value)
    {
        this.name = value;
    }
}

/// <summary>
/// Built only for sending: ReadBody and Dispatch both throw, so an incoming message of this number
/// cannot be parsed or dispatched through this class.
/// </summary>
[aoi("SSH_MSG_USERAUTH_REQUEST", (byte)50)]
internal abstract class UserAuthRequestMessage : SshMessage
{
    private readonly byte[] serviceBytes;
    private readonly byte[] userNameBytes;
    private readonly byte[] methodNameBytes;
    private readonly string methodName;

    /// <summary>
    /// The service comes from ayi.qet. The user name and the method name go through two different
    /// members of afd, so the two may not be encoded alike.
    /// </summary>
    protected UserAuthRequestMessage(yt connParam, string userName, string methodName)
    {
        this.serviceBytes = ayi.qet(connParam);
        this.userNameBytes = afd.kde.GetBytes(userName);
        this.methodNameBytes = afd.kdd.GetBytes(methodName);
        this.methodName = methodName;
    }
    public byte[] GetUserNameBytes()
    {
        return this.userNameBytes;
    }
    public byte[] GetServiceBytes()
    {
        return this.serviceBytes;
    }
    public virtual string GetMethodName()
    {
        return this.methodName;
    }

    /// <summary>
    /// Counts 4 bytes before each of the three byte fields plus their lengths. Example: user name 4
    /// bytes, service 14, method 9 gives base + 4 + 4 + 4 + 14 + 4 + 9 = base + 39. Any change to
    /// the write order or the fields must be matched here.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    protected override int GetBodySize()
    {
        return (((base.GetBodySize() + 4) + this.GetUserNameBytes().Length) + 4) + this.GetServiceBytes().Length + 4 + methodNameBytes.Length;
    }

    protected override void ReadBody()
    {
        throw new InvalidOperationException(ResourceStrings.jdc(211485225));
    }
    /// <summary>
    /// Writes user name, service and method in that order, the field order of an SSH user
    /// authentication request. Subclasses call this first and then add their own fields.
    /// </summary>
    protected override void __ndef79c56bea7024aca57373e()
    {
        this.kdw(this.userNameBytes);
        this.kdw(this.serviceBytes);
        this.kdw(this.methodNameBytes);
    }

    internal override void Dispatch(aui processor)
    {
        throw new NotSupportedException();
    }
}

internal sealed class SignedAuthRequestMessage : UserAuthRequestMessage
{
    private byte[] signature;
    private byte[] publicKey;
    private byte[] signatureData;
    /// <summary>
    /// The signature field holds the encoded signature name, not a signature; the actual signed
    /// bytes are kept in signatureData.
    /// </summary>
    public SignedAuthRequestMessage(yt connParam, string userName, string signatureName, byte[] publicKey) : base(connParam, userName, ResourceStrings.jdc(211485589))
    {
        this.SetSignature(afd.kdd.GetBytes(signatureName));
        this.SetPublicKey(publicKey);
    }

    /// <summary>
    /// Passing signatureData makes the message carry a signature. The shorter constructor leaves it
    /// null.
    /// </summary>
    public SignedAuthRequestMessage(yt connParam, string userName, string signatureName, byte[] publicKey, byte[] signatureData) : this(connParam, userName, signatureName, publicKey)
    {
        this.SetSignatureData(signatureData);
    }
    public byte[] GetSignature()
    {
        return this.signature;
    }

    private void SetSignature(byte[] value)
    {
        this.signature = value;
    }

    public byte[] GetPublicKey()
    {
        return this.publicKey;
    }

    private void SetPublicKey(byte[] value)
    {
        this.publicKey = value;
    }

    public byte[] GetSignatureData()
    {
        return this.signatureData;
    }

    public void SetSignatureData(byte[] value)
    {
        this.signatureData = value;
    }

    /// <summary>
    /// Adds 1 byte for the flag written first, then 4 plus the length of the name and of the key.
    /// Example: name 7 bytes, key 51 bytes, no signature data: base + 1 + 4 + 7 + 4 + 51 = base +
    /// 67.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    protected override int GetBodySize()
    {
        int @index = base.GetBodySize();
        @index++;
        @index += 4;
        @index += this.GetSignature().Length;
        @index += 4;
        @index += this.GetPublicKey().Length;
        // Must agree with the condition in the writer, so the size and the written bytes stay
        // equal whether or not signature data is set.
        if (this.GetSignatureData() != null)
        {
            @index += 4;
            @index += this.GetSignatureData().Length;
        }
        return @index;
    }

    protected override void __ndef79c56bea7024aca57373e()
    {
        base.__ndef79c56bea7024aca57373e();
        // The flag is true exactly when signature data is present. Without data, the message ends
        // after the public key.
        this.kdv(this.GetSignatureData() != null);
        this.kdw(this.GetSignature());
        this.kdw(this.GetPublicKey());
        if (this.GetSignatureData() != null)
        {
            this.kdw(this.GetSignatureData());
        }
    }
}

/// <summary>
/// Every operation throws NotSupportedException, so only the name handed to the base can be used.
/// </summary>
internal sealed class StubKeyExchange : KeyExchangeBase
{
    public StubKeyExchange(string name) : base(name)
    {
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override byte[] GetSharedSecret()
    {
        throw new NotSupportedException();
    }
    public override byte[] Encrypt(byte[] data)
    {
        throw new NotSupportedException();
    }
    public override bool Verify(byte[] data, byte[] signature)
    {
        throw new NotSupportedException();
    }
}

/// <summary>
/// Keeps a single name given in the constructor.
/// </summary>
internal sealed class SshNameAttribute : Attribute
{
    private string name;
    public SshNameAttribute(string name)
    {
        this.SetName(name);
    }

    public string GetName()
    {
        return this.name;
    }

    protected void SetName(string value)
    {
        this.name = value;
    }
}

/// <summary>
/// Before Exchange is used, the hello step must have run and the peer's hello must have arrived,
/// because ReceiveData treats all text as the hello until receivedDocument is set. The framing
/// choice depends on that hello.
/// </summary>
internal sealed class XmlMessageExchange : ExchangeBase, IExchangeable, IXmlExchange, IDisposable
{
    /// <summary>
    /// Text decoded but not yet consumed, kept across ReceiveData calls until a full hello, reply
    /// or chunk is present.
    /// </summary>
    private readonly StringBuilder pendingText = new StringBuilder();
    /// <summary>
    /// A single Decoder is reused, so a UTF-8 sequence split across two data pieces is kept and
    /// decoded when its last bytes arrive.
    /// </summary>
    private readonly Decoder utf8Decoder = Encoding.UTF8.GetDecoder();
    /// <summary>
    /// Set from the peer's hello and read by both Exchange and ReceiveData to choose chunked or
    /// end-marker framing.
    /// </summary>
    private bool chunkedFraming;
    private EventWaitHandle helloReceived = new AutoResetEvent(false);
    private EventWaitHandle replyReceived = new AutoResetEvent(false);
    private StringBuilder replyText = new StringBuilder();
    /// <summary>
    /// Grows by one on each Exchange that asks for a message id. Example: after two such calls the
    /// written value is "2".
    /// </summary>
    private int messageId;
    /// <summary>
    /// Null until the peer's hello is parsed, and it stays set afterwards. This switches
    /// ReceiveData from hello handling to reply handling.
    /// </summary>
    private XmlDocument receivedDocument;
    private XmlDocument sentDocument;

    /// <summary>
    /// The document sent as our hello is parsed once here from a fixed resource string.
    /// </summary>
    public XmlMessageExchange(acp channel, int writeTimeout) : base(channel, ResourceStrings.jdc(211487862), writeTimeout)
    {
        this.SetSentDocument(new XmlDocument());
        this.GetSentDocument().LoadXml(ResourceStrings.jdc(211487840));
    }

    [System.Runtime.CompilerServices.SpecialName]
    public XmlDocument GetReceivedDocument()
    {
        return this.receivedDocument;
    }

    private void SetReceivedDocument(XmlDocument value)
    {
        this.receivedDocument = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public XmlDocument GetSentDocument()
    {
        return this.sentDocument;
    }

    private void SetSentDocument(XmlDocument value)
    {
        this.sentDocument = value;
    }

    /// <summary>
    /// Sends one request and blocks until ReceiveData signals the reply, then parses the gathered
    /// reply text into a new document. An XmlException escapes if the reply is not well formed.
    /// </summary>
    public XmlDocument Exchange(XmlDocument rpcRequest, bool setResponseMessageID)
    {
        // Leftover text from earlier traffic is dropped so it cannot be read as part of this
        // reply.
        this.pendingText.Clear();
        XmlNamespaceManager xmlNamespaceManager = null;
        // The id is written into a node selected by namespace query. If the query finds no node,
        // the Value assignment throws NullReferenceException before anything is sent.
        if (setResponseMessageID)
        {
            this.messageId++;
            xmlNamespaceManager = new XmlNamespaceManager(rpcRequest.NameTable);
            xmlNamespaceManager.AddNamespace(ResourceStrings.jdc(211488166), ResourceStrings.jdc(211488093));
            rpcRequest.SelectSingleNode(ResourceStrings.jdc(211488111), xmlNamespaceManager).Value = this.messageId.ToString(CultureInfo.InvariantCulture);
        }
        // Reset before sending so that a signal or text from an earlier reply cannot end this wait
        // early.
        this.replyText = new StringBuilder();
        this.replyReceived.Reset();
        XmlDocument xmlDocument = new XmlDocument();
        if (this.chunkedFraming)
        {
            // The chunk header carries the UTF-8 byte count of the inner XML, matching the bytes
            // sent.
            StringBuilder stringBuilder = new StringBuilder(rpcRequest.InnerXml.Length + 10);
            stringBuilder.AppendFormat(ResourceStrings.jdc(211488021), Encoding.UTF8.GetByteCount(rpcRequest.InnerXml));
            stringBuilder.Append(rpcRequest.InnerXml);
            stringBuilder.Append(ResourceStrings.jdc(211488000));
            this.dsp(Encoding.UTF8.GetBytes(stringBuilder.ToString()));
            // Hands replyReceived to __n897f4011a8b4babbf258908d together with the value from
            // __n062f3d75e2293d4d6e57efa2. replyText is read only after that call returns.
            this.__n897f4011a8b4babbf258908d(this.replyReceived, this.__n062f3d75e2293d4d6e57efa2());
            xmlDocument.LoadXml(this.replyText.ToString());
        }
        else
        {
            // Without chunking, the request is followed by the end marker that ReceiveData also
            // searches for in replies.
            this.dsp(Encoding.UTF8.GetBytes(rpcRequest.InnerXml + ResourceStrings.jdc(211488061)));
            this.__n897f4011a8b4babbf258908d(this.replyReceived, this.__n062f3d75e2293d4d6e57efa2());
            xmlDocument.LoadXml(this.replyText.ToString());
        }
        if (setResponseMessageID && rpcRequest.SelectSingleNode(ResourceStrings.jdc(211488111), xmlNamespaceManager).Value != this.messageId.ToString(CultureInfo.InvariantCulture))
        {
            throw new adm(ResourceStrings.jdc(211488040));
        }
        return xmlDocument;
    }

    /// <summary>
    /// Sends our hello with the end marker appended, then hands helloReceived to the same wait call
    /// used by Exchange. ReceiveData sets that event once the peer's hello is parsed.
    /// </summary>
    protected override void __ndf720c7384ee554fafa231c1()
    {
        this.pendingText.Clear();
        string str = string.Format(ResourceStrings.jdc(211488494), this.GetSentDocument().InnerXml, ResourceStrings.jdc(211488061));
        this.dsp(Encoding.UTF8.GetBytes(str));
        this.__n897f4011a8b4babbf258908d(this.helloReceived, this.__n062f3d75e2293d4d6e57efa2());
    }

    protected override void ReceiveData(byte[] data)
    {
        // The character count comes from the stateful decoder, so bytes held back from an
        // unfinished sequence are not counted yet.
        char[] chars = new char[this.utf8Decoder.GetCharCount(data, 0, data.Length)];
        int charCount = this.utf8Decoder.GetChars(data, 0, data.Length, chars, 0);
        string text = new string(chars, 0, charCount);
        if (this.GetReceivedDocument() == null)
        {
            this.pendingText.Append(text);
            // The whole gathered text is searched for the end marker, so a marker split across
            // two pieces is still seen once its last part arrives.
            if (!this.pendingText.ToString().Contains(ResourceStrings.jdc(211488061)))
            {
                return;
            }
            try
            {
                text = this.pendingText.ToString();
                this.pendingText.Clear();
                this.SetReceivedDocument(new XmlDocument());
                // The end marker is removed from the whole gathered text before parsing. A parse
                // failure is rethrown wrapped in adm, with the XmlException kept as the inner
                // exception.
                this.GetReceivedDocument().LoadXml(text.Replace(ResourceStrings.jdc(211488061), string.Empty));
            }
            catch (XmlException ex)
            {
                throw new adm(ResourceStrings.jdc(211488409), ex);
            }
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(this.GetReceivedDocument().NameTable);
            nsmgr.AddNamespace(ResourceStrings.jdc(211488166), ResourceStrings.jdc(211488093));
            // Chunked framing is chosen when the peer's hello contains a node matching this query,
            // and end-marker framing when it does not.
            this.chunkedFraming = (this.GetReceivedDocument().SelectSingleNode(ResourceStrings.jdc(211488422), nsmgr) != null);
            this.helloReceived.Set();
            return;
        }
        else
        {
            if (this.chunkedFraming)
            {
                // Each pass reads one chunk header and copies the characters that its UTF-8 byte
                // count covers into replyText. Example (ASCII): a header of length 6 that says 12
                // at offset 0 copies characters 6 to 17, and the next search starts at 18.
                this.pendingText.Append(text);
                text = this.pendingText.ToString();
                int num = 0;
                for (; ; )
                {
                    // The match runs on the text after num, so match.Index is relative to num and
                    // has to be added back when start is computed.
                    Match match = Regex.Match(text.Substring(num), ResourceStrings.jdc(211488269));
                    if (!match.Success)
                    {
                        break;
                    }
                    // The header's named group holds the decimal byte count. Convert.ToInt32
                    // throws if that text is not a number that fits an int.
                    int count = Convert.ToInt32(match.Groups[ResourceStrings.jdc(211461666)].Value);
                    int start = num + match.Index + match.Length;
                    // count is in UTF-8 bytes, as the peer sends it. A chunk that runs past the end
                    // of the gathered text is left in pendingText until the rest of it arrives.
                    int charLength = CharsForUtf8Bytes(text, start, count);
                    if (charLength < 0)
                    {
                        break;
                    }
                    this.replyText.Append(text, start, charLength);
                    num = start + charLength;
                }
                // The end-of-message pattern is tested only on the text after the last chunk.
                // Text not yet consumed is kept for the next piece.
                this.pendingText.Clear();
                if (Regex.IsMatch(text.Substring(num), ResourceStrings.jdc(211488299)))
                {
                    // After a complete reply the text left after the last chunk is discarded,
                    // since pendingText was already cleared.
                    this.replyReceived.Set();
                }
                else
                {
                    this.pendingText.Append(text, num, text.Length - num);
                }
            }
            else
            {
                // Without chunking, text is gathered until the end marker appears anywhere in it,
                // and the marker is then stripped from the whole text.
                this.pendingText.Append(text);
                if (!this.pendingText.ToString().Contains(ResourceStrings.jdc(211488061)))
                {
                    return;
                }
                text = this.pendingText.ToString();
                this.pendingText.Clear();
                // Appends to replyText, which Exchange replaces with a new builder before each
                // request.
                this.replyText.Append(text.Replace(ResourceStrings.jdc(211488061), string.Empty));
                this.replyReceived.Set();
            }
            return;
        }
    }

    /// <summary>
    /// How many characters of text, from start, the next byteCount UTF-8 bytes decoded to, or -1
    /// when text ends first. A surrogate pair counts 2 + 2 = 4 bytes.
    /// </summary>
    private static int CharsForUtf8Bytes(string text, int start, int byteCount)
    {
        int i = start;
        for (int bytes = 0; bytes < byteCount; i++)
        {
            if (i >= text.Length)
            {
                return -1;
            }
            char c = text[i];
            // Characters below 0x80 count 1 byte, below 0x800 count 2, each surrogate counts 2,
            // and the rest count 3. Example: "aé€" is 1 + 2 + 3 = 6 bytes over 3 characters, so
            // byteCount 6 returns 3. The loop stops once the running total reaches or passes
            // byteCount.
            bytes += c < 0x80 ? 1 : (c < 0x800 || char.IsSurrogate(c)) ? 2 : 3;
        }
        return i - start;
    }

    /// <summary>
    /// Each handle is nulled after disposal, so a second dispose call skips it.
    /// </summary>
    protected override void __n944e843eedc01ebb64af4018(bool disposing)
    {
        base.__n944e843eedc01ebb64af4018(disposing);
        if (disposing)
        {
            if (this.helloReceived != null)
            {
                this.helloReceived.Dispose();
                this.helloReceived = null;
            }
            if (this.replyReceived != null)
            {
                this.replyReceived.Dispose();
                this.replyReceived = null;
            }
        }
    }
}

/// <summary>
/// Source, target, operation and exception are fixed at construction. Only the handled and retried
/// flags can change afterwards.
/// </summary>
internal sealed class FailureInfo
{
    private bool handled;
    private readonly Exception exception;
    private readonly object source;
    private readonly object target;
    private readonly string operation;
    private bool retried;
    internal FailureInfo(object source, object target, string operation, Exception exception)
    {
        this.source = source;
        this.target = target;
        this.exception = exception;
        this.operation = operation;
    }
    internal bool IsHandled()
    {
        return this.handled;
    }
    internal void SetHandled(bool value)
    {
        this.handled = value;
    }
    public Exception GetException()
    {
        return this.exception;
    }
    public object GetSource()
    {
        return this.source;
    }
    public object GetTarget()
    {
        return this.target;
    }
    public string GetOperation()
    {
        return this.operation;
    }
    public bool IsRetried()
    {
        return this.retried;
    }
    public void SetRetried(bool value)
    {
        this.retried = value;
    }
}

internal sealed class StringRemoveOperation : OperationBase
{
    private byte[] textBytes;
    private Encoding encoding;

    /// <summary>
    /// The encoding must be set before the text, because SetText encodes through GetEncoding.
    /// </summary>
    public StringRemoveOperation(uint recipientChannel, uint timeout, string text, Encoding encoding, Action<aua> writeFailed) : base(recipientChannel, timeout, writeFailed)
    {
        this.SetEncoding(encoding);
        this.SetText(text);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override lt GetOperationKind()
    {
        return lt.Remove;
    }

    public string GetText()
    {
        // Text is kept as encoded bytes, so GetText decodes them again with the same encoding on
        // each call.
        return this.GetEncoding().GetString(this.textBytes, 0, this.textBytes.Length);
    }
    private void SetText(string value)
    {
        this.textBytes = this.GetEncoding().GetBytes(value);
    }

    public Encoding GetEncoding()
    {
        return this.encoding;
    }
    private void SetEncoding(Encoding value)
    {
        this.encoding = value;
    }

    /// <summary>
    /// Adds 4 bytes before the text bytes. Example: a 10-byte text gives base + 14.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    protected override int GetBodySize()
    {
        return base.GetBodySize() + 4 + this.textBytes.Length;
    }

    /// <summary>
    /// Reads the base fields first and then the text bytes, the same order in which the writer
    /// below writes them.
    /// </summary>
    protected override void ReadBody()
    {
        base.ReadBody();
        this.textBytes = this.kds();
    }

    protected override void __ndef79c56bea7024aca57373e()
    {
        base.__ndef79c56bea7024aca57373e();
        this.kdw(this.textBytes);
    }
}

/// <summary>
/// Base for converters that write values, read values and decide which types they handle. The two
/// flags default to true and subclasses may override them.
/// </summary>
internal abstract class ValueConverter
{
    public abstract void WriteValue(awn writer, object value, jo serializer);
    public abstract object ReadValue(pb reader, Type objectType, object existingValue, jo serializer);
    public abstract bool __n101dbdea6dcf202562bea091(Type objectType);
    protected ValueConverter()
    {
    }
    public virtual bool IsNullable()
    {
        return true;
    }
    public virtual bool IsReadable()
    {
        return true;
    }
}

[Serializable]
internal class SshException : Exception
{
    public SshException()
    {
    }
    public SshException(string message) : base(message)
    {
    }
    public SshException(string message, Exception innerException) : base(message, innerException)
    {
    }
    public SshException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
    {
    }
    /// <summary>
    /// The message is first rewritten by akd.luw with the file type and fn, and the exception then
    /// carries the rewritten text.
    /// </summary>
    internal static SshException Create(aeo fileType, string fn, string message)
    {
        message = akd.luw(fileType, fn, message);
        return new SshException(message);
    }
}

/// <summary>
/// Keeps the window size and maximum packet size given at construction. Both setters are private,
/// so the values never change.
/// </summary>
internal sealed class ChannelWindow : ChannelBase
{
    private uint windowSize;
    private uint maxPacketSize;
    public ChannelWindow(uint senderChannel, uint windowSize, uint maximumPacketSize) : base(senderChannel)
    {
        this.SetWindowSize(windowSize);
        this.SetMaxPacketSize(maximumPacketSize);
    }
    public uint GetWindowSize()
    {
        return this.windowSize;
    }
    private void SetWindowSize(uint value)
    {
        this.windowSize = value;
    }
    public uint GetMaxPacketSize()
    {
        return this.maxPacketSize;
    }
    private void SetMaxPacketSize(uint value)
    {
        this.maxPacketSize = value;
    }
}

/// <summary>
/// Reads and writes go straight to the wrapped XText node, so changes show in its document at once.
/// </summary>
internal sealed class TextNodeWrapper : NodeWrapper
{
    public TextNodeWrapper(System.Xml.Linq.XText node) : base(node)
    {
    }
    private System.Xml.Linq.XText GetTextNode()
    {
        return (System.Xml.Linq.XText)this.__n75a00c34a1459624c21d4bb0();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override string GetValue()
    {
        return this.GetTextNode().Value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override void SetValue(string value)
    {
        this.GetTextNode().Value = value;
    }

    /// <summary>
    /// A node without a parent yields null. Otherwise the parent is wrapped through vl.hjj.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public override yp GetParent()
    {
        if (this.GetTextNode().Parent == null)
        {
            return null;
        }
        return vl.hjj(this.GetTextNode().Parent);
    }
}

/// <summary>
/// Keeps shared invokers and generic definitions in static fields. The public getters return
/// whatever the private setters last stored.
/// </summary>
internal static class ReflectionHelper
{
    private static readonly object syncRoot = new object();

    private static bool initialized;

    private static MethodInfo createListMethod;

    private static Type tupleListType;

    private static Assembly loadedAssembly;

    private static TypedInvoker<object, object> objectFactory;

    private static TypedInvoker<object, object> objectSetter;

    private static TypedInvoker<object, object> objectGetter;

    private static TypedInvoker<object, object> objectInvoker;

    private static TypedInvoker<object, object> objectConverter;

    private static Func<object, object> funcFactory;

    private static Func<object, object> funcGetter;

    private static Func<object, object> funcConverter;

    private static TypedInvoker<object, object> tupleFactory;
    public static Assembly GetLoadedAssembly()
    {
        return ReflectionHelper.loadedAssembly;
    }
    private static void SetLoadedAssembly(Assembly value)
    {
        ReflectionHelper.loadedAssembly = value;
    }
    public static TypedInvoker<object, object> GetObjectFactory()
    {
        return ReflectionHelper.objectFactory;
    }
    private static void SetObjectFactory(TypedInvoker<object, object> value)
    {
        ReflectionHelper.objectFactory = value;
    }
    public static TypedInvoker<object, object> GetObjectSetter()
    {
        return ReflectionHelper.objectSetter;
    }
    private static void SetObjectSetter(TypedInvoker<object, object> value)
    {
        ReflectionHelper.objectSetter = value;
    }
    public static TypedInvoker<object, object> GetObjectGetter()
    {
        return ReflectionHelper.objectGetter;
    }
    private static void SetObjectGetter(TypedInvoker<object, object> value)
    {
        ReflectionHelper.objectGetter = value;
    }
    public static TypedInvoker<object, object> GetObjectInvoker()
    {
        return ReflectionHelper.objectInvoker;
    }
    private static void SetObjectInvoker(TypedInvoker<object, object> value)
    {
        ReflectionHelper.objectInvoker = value;
    }
    public static TypedInvoker<object, object> GetObjectConverter()
    {
        return ReflectionHelper.objectConverter;
    }
    private static void SetObjectConverter(TypedInvoker<object, object> value)
    {
        ReflectionHelper.objectConverter = value;
    }
    public static Func<object, object> GetFuncFactory()
    {
        return ReflectionHelper.funcFactory;
    }
    private static void SetFuncFactory(Func<object, object> value)
    {
        ReflectionHelper.funcFactory = value;
    }
    public static Func<object, object> GetFuncGetter()
    {
        return ReflectionHelper.funcGetter;
    }
    private static void SetFuncGetter(Func<object, object> value)
    {
        ReflectionHelper.funcGetter = value;
    }
    public static Func<object, object> GetFuncConverter()
    {
        return ReflectionHelper.funcConverter;
    }
    private static void SetFuncConverter(Func<object, object> value)
    {
        ReflectionHelper.funcConverter = value;
    }
    public static TypedInvoker<object, object> GetTupleFactory()
    {
        return ReflectionHelper.tupleFactory;
    }
    private static void SetTupleFactory(TypedInvoker<object, object> value)
    {
        ReflectionHelper.tupleFactory = value;
    }
    /// <summary>
    /// Tries the given flags first. If nothing is found and NonPublic was not among them, it
    /// retries with NonPublic added; for example, Public | Instance becomes Public | NonPublic |
    /// Instance on the second try.
    /// </summary>
    private static MethodInfo FindMethod(Type type, string name, BindingFlags flags)
    {
        MethodInfo methodInfo = type.GetMethod(name, flags);
        if (methodInfo == null && (flags & BindingFlags.NonPublic) != BindingFlags.NonPublic)
        {
            methodInfo = type.GetMethod(name, flags | BindingFlags.NonPublic);
        }
        return methodInfo;
    }

    /// <summary>
    /// createListMethod must already hold a generic method definition. It is closed over d and
    /// handed to the invoker factory from sq.gup().
    /// </summary>
    public static ObjectInvoker<object> CreateGenericList(Type d)
    {
        MethodInfo methodInfo = ReflectionHelper.createListMethod.MakeGenericMethod(new Type[]
        {
            d
        });
        return sq.gup().__n7d7d67bdcf19413f09a73415(methodInfo);
    }

    /// <summary>
    /// Closes tupleListType over TKey and TValue and picks its constructor that takes a sequence of
    /// tuples. The constructor is looked up anew on each call.
    /// </summary>
    public static ObjectInvoker<object> CreateTupleList<TKey, TValue>()
    {
        ConstructorInfo constructor = ReflectionHelper.tupleListType.MakeGenericType(new Type[]
        {
            typeof(TKey),
            typeof(TValue)
        }).GetConstructor(new Type[]
        {
            typeof(IEnumerable<Tuple<TKey, TValue>>)
        });
        ObjectInvoker<object> listFactory = sq.gup().__n7d7d67bdcf19413f09a73415(constructor);
        return new ObjectInvoker<object>(args =>
        {
            // The invoker expects args[0] to be a sequence of key-value pairs. Select is deferred,
            // so each pair becomes a Tuple only as the constructor enumerates the sequence.
            IEnumerable<Tuple<TKey, TValue>> enumerable = ((IEnumerable<KeyValuePair<TKey, TValue>>)args[0]).Select(kvp => new Tuple<TKey, TValue>(kvp.Key, kvp.Value));
            return listFactory(new object[]
            {
                enumerable
            });
        });
    }
}

internal static class BitmapRenderer
{
    public static Bitmap RenderBitmap(string barcode, int scale, Color backgroundColorOnWatermarkPill, Color outlineColorOnWatermarkPill, Color watermarkTextColor, DocumentLoader.ImageFormat verifyStatus, bool showCachedLabel, bool showArchivedLabel, DocumentLoader.ImageOption archiveStatus, int daysUntilArchived, Bitmap watermarkLogo, double opacity, bool invertImageForExport, ImageCanvas.CanvasOptions canvasOptions, ImageCanvas.CanvasPosition failedBarcodeStyle, Bitmap failedWatermarkLogo)
    {
        // The canvas, image and loader are disposed in reverse order once ngi returns. The Bitmap
        // it returns is passed out, not disposed here, so the caller owns it.
        using (DocumentLoader loader = new DocumentLoader())
        using (ImageHandle image = loader.iid(barcode, verifyStatus, showCachedLabel, showArchivedLabel, archiveStatus, daysUntilArchived))
        using (ImageCanvas canvas = new ImageCanvas(image))
        {
            return canvas.ngi(scale, backgroundColorOnWatermarkPill, outlineColorOnWatermarkPill, watermarkTextColor, watermarkLogo, opacity, invertImageForExport, canvasOptions, failedBarcodeStyle, failedWatermarkLogo);
        }
    }
}
