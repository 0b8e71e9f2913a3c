/*
 * Runs a request and reply XML exchange over the channel base. SendHandshake sends the outgoing
 * document wrapped in a MessageBundle, and the first complete reply that OnDataReceived gathers is
 * parsed into the incoming document. Whether that reply has an ApplyChanges element decides the
 * framing used from then on. Exchange then sends one request, optionally stamped with the next
 * purchase order number, and waits on a handle that OnDataReceived sets once the reply text is
 * assembled in the shared response builder. While the incoming document is null, every received
 * chunk is treated as part of the handshake reply, so SendHandshake has to complete before
 * Exchange is used.
 */
using System;
using System.Threading;
using System.Xml;

internal sealed class XmlChannel : ChannelBase, IXmlSink, IResourceOwner, IDisposable
{
  /// <summary>
  /// Set from the handshake reply. When true, requests and replies use the length-framed form
  /// instead of the trailing end marker.
  /// </summary>
  private Boolean applyChanges;
  /// <summary>
  /// Starts at 0 and is incremented before use, so the first counted request gets 1.
  /// </summary>
  private Int32 purchaseOrdersCount;

  /// <summary>
  /// Stays null until the handshake reply is parsed; OnDataReceived branches on that.
  /// </summary>
  private XmlDocument inputXML;

  private XmlDocument outputXML;

  /// <summary>
  /// Collects received chunks until the gathered text contains the end marker, and keeps an
  /// unfinished frame for the next chunk; it is cleared at the start of each send.
  /// </summary>
  private readonly System.Text.StringBuilder responseBuilder = new System.Text.StringBuilder();

  private readonly System.Text.Decoder utf8Decoder = System.Text.Encoding.UTF8.GetDecoder();

  /// <summary>
  /// Auto-reset handles: each Set releases one wait. This one is set when the handshake reply has
  /// been parsed; responseComplete is set when an Exchange reply is complete.
  /// </summary>
  private EventWaitHandle nextResponseMessage = new AutoResetEvent(false);
  private EventWaitHandle responseComplete = new AutoResetEvent(false);

  /// <summary>
  /// Receives the reply text for the current Exchange and is replaced by a new builder before every
  /// send.
  /// </summary>
  private System.Text.StringBuilder response = new System.Text.StringBuilder();

  public XmlChannel(ChannelSettings ChannelSettings, Int32 BufferSize) : base(ChannelSettings, "Form_FunctionExportXML", BufferSize)
  {
    // Unless replaced, the outgoing document is a ResponseMessage holding one Error element with
    // Severity 0, and SendHandshake sends it as is.
    SetOutgoingDocument(new XmlDocument());
    GetOutgoingDocument().LoadXml("<ResponseMessage><Error Severity=\"0\" /></ResponseMessage>");
  }

  [System.Runtime.CompilerServices.SpecialName]
  public XmlDocument GetIncomingDocument()
  {
    return inputXML;
  }

  private void SetIncomingDocument(XmlDocument value)
  {
    inputXML = value;
  }

  [System.Runtime.CompilerServices.SpecialName]
  public XmlDocument GetOutgoingDocument()
  {
    return outputXML;
  }

  private void SetOutgoingDocument(XmlDocument value)
  {
    outputXML = value;
  }

  public XmlDocument Exchange(XmlDocument xmlDocument, Boolean incrementPurchaseOrderCount)
  {
    responseBuilder.Clear();
    System.Xml.XmlNamespaceManager xmlNamespaces = null;

    // Invariant culture keeps the written number free of culture-specific formatting.
    if (incrementPurchaseOrderCount)
    {
      this.purchaseOrdersCount++;
      xmlNamespaces = new System.Xml.XmlNamespaceManager(xmlDocument.NameTable);
      xmlNamespaces.AddNamespace("Global", "*");

      xmlDocument.SelectSingleNode("//@Global:PurchaseOrderNumber", xmlNamespaces)
                 .Value = this.purchaseOrdersCount.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    // A fresh buffer and a reset handle before sending mean that text or a signal left over from
    // an earlier exchange cannot leak into this reply or end this wait early.
    response = new System.Text.StringBuilder();
    responseComplete.Reset();

    XmlDocument returnData = new XmlDocument();

    if (this.applyChanges)
    {
      // Framed form: the format string is filled with the inner XML's UTF-8 byte count, then the
      // XML follows, then a closing string. The extra 10 is only initial capacity.
      var innerXml = new System.Text.StringBuilder(xmlDocument.InnerXml.Length + 10);
      innerXml.AppendFormat(ObfuscatedStringCache.GetString(667332707), System.Text.Encoding.UTF8.GetByteCount(xmlDocument.InnerXml));
      innerXml.Append(xmlDocument.InnerXml);
      innerXml.Append(ObfuscatedStringCache.GetString(667332720));

      WriteBytes(System.Text.Encoding.UTF8.GetBytes(innerXml.ToString()));
      WaitUntilTrue(this.responseComplete, GetBufferSize());

      returnData.LoadXml(response.ToString());
    }
    else
    {
      // Unframed form: the XML followed by the same end marker that OnDataReceived looks for.
      WriteBytes(System.Text.Encoding.UTF8.GetBytes(xmlDocument.InnerXml + ObfuscatedStringCache.GetString(667332731)));
      WaitUntilTrue(this.responseComplete, GetBufferSize());

      returnData.LoadXml(response.ToString());
    }

    // Only when the counter was used, the PurchaseOrderNumber attribute is read again through the
    // same namespace manager and compared with the counter. A mismatch throws CacheException3
    // instead of returning the reply.
    if (incrementPurchaseOrderCount && xmlDocument.SelectSingleNode("//@Global:PurchaseOrderNumber", xmlNamespaces).Value != this.purchaseOrdersCount.ToString(System.Globalization.CultureInfo.InvariantCulture))
    {
      throw new CacheException3("Unexpected Response: The response message PO number does not match the request message PO number");
    }

    return returnData;
  }

  protected override void SendHandshake()
  {
    responseBuilder.Clear();

    // The outgoing document's inner XML is wrapped in a MessageBundle element and followed by the
    // end marker.
    String messageBundle = String.Format(
      "<MessageBundle>{0}</MessageBundle>{1}",
      GetOutgoingDocument().InnerXml,
      ObfuscatedStringCache.GetString(667332731));

    var messageBundleBytes = System.Text.Encoding.UTF8.GetBytes(messageBundle);

    WriteBytes(messageBundleBytes);
    WaitUntilTrue(this.nextResponseMessage, GetBufferSize());
  }

  protected override void OnDataReceived(Byte[] bytes)
  {
    Char[] chars = new Char[utf8Decoder.GetCharCount(bytes, 0, bytes.Length)];
    String rawResponse = new String(chars, 0, utf8Decoder.GetChars(bytes, 0, bytes.Length, chars, 0));

    if (GetIncomingDocument() == null)
    {
      responseBuilder.Append(rawResponse);

      // Only gathered text that contains the end marker triggers parsing, so a marker split across
      // two chunks is still seen; earlier chunks wait in responseBuilder.
      if (responseBuilder.ToString().Contains(ObfuscatedStringCache.GetString(667332731)) == false)
      {
        return;
      }

      try
      {
        rawResponse = responseBuilder.ToString();
        responseBuilder.Clear();

        // The incoming document is assigned before LoadXml. So even after a parse failure it is no
        // longer null, and later data takes the exchange branch.
        this.SetIncomingDocument(new XmlDocument());
        GetIncomingDocument().LoadXml(rawResponse.Replace(ObfuscatedStringCache.GetString(667332731), String.Empty));
      }
      catch (XmlException xmlEx)
      {
        throw new CacheException3("Unexpected Response: Could not parse the operation result returned from the remote system", xmlEx);
      }

      System.Xml.XmlNamespaceManager operations = new System.Xml.XmlNamespaceManager(GetIncomingDocument().NameTable);
      operations.AddNamespace("Global", "*");

      // Only the presence of the element decides the framing; its content is not read.
      this.applyChanges = GetIncomingDocument().SelectSingleNode("/OperationResult/ApplyChanges", operations) != null;

      this.nextResponseMessage.Set();
    }
    else
    {
      if (this.applyChanges)
      {
        // Text left over from the previous chunk (an unfinished frame) comes first.
        responseBuilder.Append(rawResponse);
        rawResponse = responseBuilder.ToString();
        responseBuilder.Clear();
        int index = 0;

        // Each pass matches the header pattern in the unread text, copies the characters that the
        // Length UTF-8 bytes after the header decode to into response, and moves index past them.
        // For example (ASCII), a 6-character header at offset 0 with Length 4 appends characters 6
        // to 9 and sets index to 10. A frame that runs past the end of the text waits for the rest.
        for (System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(rawResponse.Substring(index), ObfuscatedStringCache.GetString(667332966)); match.Success; match = System.Text.RegularExpressions.Regex.Match(rawResponse.Substring(index), ObfuscatedStringCache.GetString(667332966)))
        {
          Int32 length = Convert.ToInt32(match.Groups["Length"].Value);
          Int32 start = index + match.Index + match.Length;
          Int32 taken = CharsForUtf8Bytes(rawResponse, start, length);
          if (taken < 0)
          {
            break;
          }
          this.response.Append(rawResponse, start, taken);
          index = start + taken;
        }

        // The reply counts as complete only when the text after the last frame matches the closing
        // pattern. Otherwise the unread text is kept for the next chunk.
        if (System.Text.RegularExpressions.Regex.IsMatch(rawResponse.Substring(index), ObfuscatedStringCache.GetString(667333005)))
        {
          responseComplete.Set();
        }
        else
        {
          responseBuilder.Append(rawResponse, index, rawResponse.Length - index);
        }
      }
      else
      {
        // Same accumulate-until-marker scheme as the handshake, but here the marker is stripped
        // and the text is appended to response.
        responseBuilder.Append(rawResponse);

        if (responseBuilder.ToString().Contains(ObfuscatedStringCache.GetString(667332731)) == false)
        {
          return;
        }

        rawResponse = responseBuilder.ToString();
        responseBuilder.Clear();

        response.Append(rawResponse.Replace(ObfuscatedStringCache.GetString(667332731), String.Empty));

        responseComplete.Set();
      }
    }
  }

  /// <summary>
  /// How many characters of text, from start, the next byteCount UTF-8 bytes decoded to, or -1 when
  /// text ends first.
  /// </summary>
  private static Int32 CharsForUtf8Bytes(String text, Int32 start, Int32 byteCount)
  {
    Int32 i = start;
    for (Int32 count = 0; count < byteCount; i++)
    {
      if (i >= text.Length)
      {
        return -1;
      }
      Char c = text[i];
      count += c < 0x80 ? 1 : (c < 0x800 || Char.IsSurrogate(c)) ? 2 : 3;
    }
    return i - start;
  }

  protected override void DisposeObject(Boolean fromDisposeMethod)
  {
    // Base cleanup runs first. The wait handles are disposed only when called from Dispose, and
    // they are nulled so a second call skips them.
    base.DisposeObject(fromDisposeMethod);

    if (fromDisposeMethod)
    {
      if (this.nextResponseMessage != null)
      {
        this.nextResponseMessage.Dispose();
        this.nextResponseMessage = null;
      }

      if (this.responseComplete != null)
      {
        this.responseComplete.Dispose();
        this.responseComplete = null;
      }
    }
  }
}
