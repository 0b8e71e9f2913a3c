/*
 * Holds everything one printed page needs behind getters: header, title, footer, text lines,
 * cells, elements, options, settings, layout, offset and a preview image. The preview is cloned on
 * construction, so the caller keeps its own bitmap while this object owns the copy. That copy is
 * disposed together with title and footer. Dispose and the finalizer share DisposeObject, which
 * does its work only once.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using SharpDX.Mathematics.Interop;

internal sealed class PrintPageData : IDisposable
{
  private bool disposed;
  private ActiveSource header;
  private MapSurface title;
  private MapSurface footer;
  private List<LabelPainter> elements;
  private StateHolder options;
  private SignalProfile printSettings;
  private Bitmap preview;
  private PageLayout layout;
  private List<string>[] textLines;
  private List<RawRectangleF>[] cells;
  /// <summary>
  /// The constructor always assigns offset, so this -240 only matters through the constructor's
  /// matching default.
  /// </summary>
  private float offset = -240f;
  private string pendingMessage = string.Empty;

  public PrintPageData(ActiveSource header, MapSurface title, MapSurface footer, List<string>[] textLines, List<RawRectangleF>[] cells, Bitmap preview, PageLayout layout, SignalProfile printSettings, List<LabelPainter> elements, StateHolder options, float offset = -240f)
  {
    this.header = header;
    this.title = title;
    this.footer = footer;
    this.elements = elements;
    this.options = options;
    this.textLines = textLines;
    this.cells = cells;
    this.preview?.Dispose();
    this.preview = null;
    if (preview != null)
    {
      // Cloned so that disposing this object never disposes the caller's bitmap.
      this.preview = (Bitmap)preview.Clone();
    }
    this.layout = layout;
    this.printSettings = printSettings;
    this.offset = offset;
  }

  public ActiveSource GetHeader()
  {
    return header;
  }

  public MapSurface GetTitleText()
  {
    return title;
  }

  public MapSurface GetFooterText()
  {
    return footer;
  }

  public List<LabelPainter> GetElements()
  {
    return elements;
  }

  public StateHolder GetOptions()
  {
    return options;
  }

  public SignalProfile GetPrintSettings()
  {
    return printSettings;
  }

  public Bitmap GetPreview()
  {
    return preview;
  }

  public PageLayout GetLayout()
  {
    return layout;
  }

  public List<string>[] GetTextLines()
  {
    return textLines;
  }

  public List<RawRectangleF>[] GetCells()
  {
    return cells;
  }

  public float GetOffset()
  {
    return offset;
  }

  /// <summary>
  /// Returns the pending message and clears it, so a second call returns an empty string.
  /// </summary>
  public string TakeMessage()
  {
    string message = pendingMessage;
    pendingMessage = string.Empty;
    return message;
  }

  ~PrintPageData()
  {
    DisposeObject(false);
  }

  public void Dispose()
  {
    DisposeObject(true);
    GC.SuppressFinalize(this);
  }

  protected void DisposeObject(bool fromDisposeMethod)
  {
    try
    {
      if (disposed)
      {
        return;
      }

      // Owned objects are disposed only from Dispose. From the finalizer they may already have
      // been finalized, so only the references are dropped.
      if (fromDisposeMethod)
      {
        title?.Dispose();
        footer?.Dispose();
        preview?.Dispose();
      }

      header = null;
      title = null;
      footer = null;
      options = null;
      printSettings = null;
      preview = null;
      layout = null;
      textLines = null;
      cells = null;
      elements = null;
    }
    finally
    {
      // Set in finally, so even if a Dispose call throws, the object is marked disposed and later
      // calls return early.
      disposed = true;
    }
  }
}
