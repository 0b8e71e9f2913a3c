/*
 * Renders page content to an image through PageRenderer, then re-encodes it as JPEG at a given
 * quality with System.Drawing. The JPEG is wrapped in a text document written object by object,
 * and each object's starting byte offset is recorded as it is written. A closing table lists those
 * offsets and the position where the table begins. Text and raw bytes share one MemoryStream, so
 * the StreamWriter is flushed before every position read or direct byte write; this keeps the
 * offsets exact.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

internal sealed class PdfImageBuilder : ContentEncoderBase, IDisposable
{
    /// <summary>
    /// Raw bytes written straight after the header text, bypassing the writer's text encoding.
    /// </summary>
    private readonly byte[] binaryMarker = new byte[] { 37, 226, 227, 207, 211 };

    public PdfImageBuilder()
    {
    }

    public PdfImageBuilder(ImageHandle handler) : base(handler)
    {
    }

    public byte[] BuildDocument(int length)
    {
        // Uses resource-string arguments, resolution 150 and quality 85.
        return BuildDocument(length, ResourceStrings.Resolve(211438106), ResourceStrings.Resolve(211438100), 150, 85L);
    }

    /// <summary>
    /// Reads two hex characters per byte, after removing only the first character when the string
    /// starts with a resource-string prefix. An odd trailing character is dropped by the halved
    /// length, so 5 digits give 2 bytes. byte.Parse throws on non-hex characters.
    /// </summary>
    private byte[] HexStringToByteArray(string hex)
    {
        if (hex.StartsWith(ResourceStrings.Resolve(211433780)))
        {
            hex = hex.Substring(1);
        }

        byte[] bytes = new byte[hex.Length / 2];
        for (int i = 0; i < bytes.Length; i++)
        {
            bytes[i] = byte.Parse(hex.Substring(i * 2, 2),
                                  System.Globalization.NumberStyles.HexNumber,
                                  System.Globalization.CultureInfo.InvariantCulture);
        }
        return bytes;
    }

    public byte[] BuildDocument(int length, string tag, string iid, int resolution, long quality)
    {
        // Multiplies before dividing, so truncation happens once. For example, a count of 2,
        // length 300 and resolution 150 give max_index 600 and html_size 600*72/150 = 288.
        int max_index = jju().lkh().Count * length;
        int html_size = max_index * 72 / resolution;
        string temp = html_size.ToString(System.Globalization.CultureInfo.InvariantCulture);

        byte[] png;
        using (PageRenderer enc = new PageRenderer(jju()))
        {
            // Tag and iid are converted from hex before rendering, and the renderer is disposed as
            // soon as it returns the image bytes.
            png = enc.ony(length, HexStringToByteArray(tag), HexStringToByteArray(iid), true);
        }

        byte[] jpeg;
        using (MemoryStream stream = new MemoryStream())
        {
            stream.Write(png, 0, png.Length);
            // Rewinds so Image.FromStream reads from the first byte.
            stream.Position = 0;
            using (System.Drawing.Image img = System.Drawing.Image.FromStream(stream))
            using (MemoryStream filtered_out = new MemoryStream())
            {
                // First throws if no installed encoder has the resolved MIME type.
                System.Drawing.Imaging.ImageCodecInfo jpgCodec =
                    System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders().First(i => i.MimeType == ResourceStrings.Resolve(211438187));
                System.Drawing.Imaging.EncoderParameters encParams = new System.Drawing.Imaging.EncoderParameters(1);
                encParams.Param = new System.Drawing.Imaging.EncoderParameter[]
                {
                    new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Quality, quality)
                };
                img.Save(filtered_out, jpgCodec, encParams);
                jpeg = filtered_out.ToArray();
            }
        }

        byte[] asset_info;
        using (MemoryStream computed_temp = new MemoryStream())
        {
            // Each Flush pushes buffered text into computed_temp, so its Position includes
            // everything written so far.
            StreamWriter writer = new StreamWriter(computed_temp, System.Text.Encoding.GetEncoding(ResourceStrings.Resolve(211438086)));
            List<long> computed_value = new List<long>();
            writer.Write(ResourceStrings.Resolve(211438130));
            writer.Flush();
            // The writer was flushed just before, so the marker bytes land after the header text.
            computed_temp.Write(binaryMarker, 0, binaryMarker.Length);
            writer.WriteLine();
            writer.Flush();

            // The offset is recorded before each object is written, and the list count becomes the
            // object's number, so numbering starts at 1.
            computed_value.Add(computed_temp.Position);
            writer.Write(computed_value.Count.ToString() + ResourceStrings.Resolve(211438113));
            writer.Flush();

            computed_value.Add(computed_temp.Position);
            writer.Write(computed_value.Count.ToString() + ResourceStrings.Resolve(211438572) +
                         temp + ResourceStrings.Resolve(211460100) +
                         temp + ResourceStrings.Resolve(211438416));
            // content is built first so its string Length can be written ahead of it in the next
            // object.
            string content = ResourceStrings.Resolve(211438372) + temp + ResourceStrings.Resolve(211530962) +
                             temp + ResourceStrings.Resolve(211530958);
            writer.Flush();

            computed_value.Add(computed_temp.Position);
            writer.Write(computed_value.Count.ToString() + ResourceStrings.Resolve(211530996) +
                         content.Length.ToString() + ResourceStrings.Resolve(211530898) +
                         content + ResourceStrings.Resolve(211530886));
            writer.Flush();

            computed_value.Add(computed_temp.Position);
            // The image object's header uses max_index for both dimensions, then the JPEG bytes go
            // into the stream raw after a flush.
            writer.Write(computed_value.Count.ToString() + ResourceStrings.Resolve(211530924) +
                         max_index.ToString() + ResourceStrings.Resolve(211530853) +
                         max_index.ToString() + ResourceStrings.Resolve(211530774));
            writer.Flush();
            computed_temp.Write(jpeg, 0, jpeg.Length);
            writer.Write(ResourceStrings.Resolve(211531243));
            writer.Flush();

            computed_value.Add(computed_temp.Position);
            // A further object records the JPEG byte length, written after the image data itself.
            writer.Write(computed_value.Count.ToString() + ResourceStrings.Resolve(211531159) +
                         jpeg.Length.ToString() + ResourceStrings.Resolve(211531136));
            writer.Flush();

            // save marks where the offset table begins. The table declares Count+1 entries, so 5
            // recorded offsets give 6, and each offset uses a resource format string.
            long save = computed_temp.Position;
            writer.Write(ResourceStrings.Resolve(211531184) + (computed_value.Count + 1).ToString() + ResourceStrings.Resolve(211531169));
            foreach (long offset in computed_value)
            {
                writer.Write(offset.ToString(ResourceStrings.Resolve(211531084)) + ResourceStrings.Resolve(211531123));
            }
            writer.Write(ResourceStrings.Resolve(211531106) + (computed_value.Count + 1).ToString() +
                         ResourceStrings.Resolve(211531016) + save.ToString() + ResourceStrings.Resolve(211531043));
            writer.Flush();

            computed_temp.Position = 0;
            asset_info = computed_temp.ToArray();
        }

        return asset_info;
    }
}
