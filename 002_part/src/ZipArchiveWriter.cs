/*
 * Writes the end of a ZIP archive: the central directory records of entries passing pwl(), then
 * the end-of-central-directory record. When counts, sizes or offsets exceed the classic limits, or
 * Zip64 is forced, the Zip64 record and its locator are written first. Directory records are
 * gathered in a MemoryStream first, so their total length is known and start is derived as end
 * minus that length. On a CountingStream, r6yu2abFh05jq8MBR is switched on before writing and off
 * after the trailer, and its values are patched into disk-number fields. Returns whether Zip64
 * records were written.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

internal static class ZipArchiveWriter
{
    public static bool WriteZipArchive(Stream stream, ICollection<Entry> entries, uint segmentCount, Zip64Mode zip64, string comment, EncodingOptions options)
    {
        CountingStream counter = stream as CountingStream;
        if (counter != null)
        {
            counter.r6yu2abFh05jq8MBR(true);
        }

        long directoryLength = 0L;
        // Buffering measures the directory length before anything reaches the target stream.
        using (MemoryStream buffer = new MemoryStream())
        {
            foreach (Entry entry in entries)
            {
                if (entry.pwl())
                {
                    entry.pzg(buffer);
                }
            }
            byte[] directoryBytes = buffer.ToArray();
            stream.Write(directoryBytes, 0, directoryBytes.Length);
            directoryLength = directoryBytes.Length;
        }

        PositionedStream positioned = stream as PositionedStream;
        // end comes from the PositionedStream's own method when available, otherwise from
        // Position. For example, end 5000 with a 600-byte directory gives start 4400.
        long end = positioned != null ? positioned.YCtJnO4hz14JnxL1k() : stream.Position;
        long start = end - directoryLength;
        // segment stays 0 without a CountingStream, which skips all disk-number patching below.
        uint segment = counter != null ? (uint)counter.uwzIx04kUVgAWPvoknEmx5RAkMZEmu() : 0u;
        long size = end - start;
        int count = CountEntries(entries);
        // Zip64 is required when it is forced, when 65535 or more entries are counted, or when
        // size or start exceed 0xFFFFFFFF. For example, 70000 entries require it in any mode.
        bool needsZip64 = zip64 == Zip64Mode.Always || count >= 65535 || size > 0xFFFFFFFFL || start > 0xFFFFFFFFL;

        byte[] trailer = null;
        if (needsZip64)
        {
            // A required Zip64 under Never throws. The message depends on whether the immediate
            // caller, read through StackFrame(1), is declared in ArchiveWriter.
            if (zip64 == Zip64Mode.Never)
            {
                if (new StackFrame(1).GetMethod().DeclaringType == typeof(ArchiveWriter))
                {
                    throw new WriteException(ResourceStrings.Resolve(211481669));
                }
                throw new WriteException(ResourceStrings.Resolve(211482069));
            }

            byte[] zip64Trailer = BuildZip64EndOfCentralDirectory(start, end, count, segmentCount);
            trailer = BuildEndOfCentralDirectory(start, end, zip64, count, comment, options);
            // For segmented output, the value from uv3PUzV2SXyMQAI0v for the combined trailer
            // length is patched into the Zip64 record's disk fields at offsets 16 and 20. The same
            // value goes into the locator's fields at 60 and 72.
            if (segment != 0u)
            {
                uint value = counter.uv3PUzV2SXyMQAI0v(zip64Trailer.Length + trailer.Length);
                Array.Copy(BitConverter.GetBytes(value), 0, zip64Trailer, 16, 4);
                Array.Copy(BitConverter.GetBytes(value), 0, zip64Trailer, 20, 4);
                Array.Copy(BitConverter.GetBytes(value), 0, zip64Trailer, 60, 4);
                Array.Copy(BitConverter.GetBytes(value), 0, zip64Trailer, 72, 4);
            }
            stream.Write(zip64Trailer, 0, zip64Trailer.Length);
        }
        else
        {
            trailer = BuildEndOfCentralDirectory(start, end, zip64, count, comment, options);
        }

        // The classic record's disk fields at offsets 4 and 6 get the same patch, cast to 16 bits.
        if (segment != 0u)
        {
            ushort value = (ushort)counter.uv3PUzV2SXyMQAI0v(trailer.Length);
            Array.Copy(BitConverter.GetBytes(value), 0, trailer, 4, 2);
            Array.Copy(BitConverter.GetBytes(value), 0, trailer, 6, 2);
        }
        stream.Write(trailer, 0, trailer.Length);

        if (counter != null)
        {
            counter.r6yu2abFh05jq8MBR(false);
        }
        return needsZip64;
    }

    /// <summary>
    /// Never returns exr() and Always returns exq(). Otherwise exr() is kept for a null comment or
    /// one that survives an encode/decode round trip; a comment that changes on decoding switches
    /// to exq().
    /// </summary>
    private static Encoding GetEncoding(EncodingOptions options, string comment)
    {
        EncodingChoice choice = options.exs();
        if (choice == EncodingChoice.Never)
        {
            return options.exr();
        }
        if (choice == EncodingChoice.Always)
        {
            return options.exq();
        }

        Encoding encoding = options.exr();
        if (comment == null)
        {
            return encoding;
        }
        byte[] bytes = encoding.GetBytes(comment);
        if (encoding.GetString(bytes, 0, bytes.Length).Equals(comment))
        {
            return encoding;
        }
        return options.exq();
    }

    /// <summary>
    /// Builds the 22-byte little-endian end-of-central-directory record followed by the comment
    /// bytes. Fields that overflow are filled with 0xFF, as the ZIP format requires when Zip64
    /// values apply.
    /// </summary>
    private static byte[] BuildEndOfCentralDirectory(long start, long end, Zip64Mode zip64, int count, string comment, EncodingOptions options)
    {
        Encoding encoding = GetEncoding(options, comment);
        int i = 0;
        int headerLength = 22;
        byte[] commentBytes = null;
        short commentLength = 0;
        if (comment != null && comment.Length != 0)
        {
            commentBytes = encoding.GetBytes(comment);
            commentLength = (short)commentBytes.Length;
        }

        byte[] record = new byte[headerLength + commentLength];
        int pos = 0;
        Array.Copy(BitConverter.GetBytes(101010256u), 0, record, pos, 4);
        pos += 4;
        // Disk number and start-disk fields stay zero unless the caller patches them.
        record[pos++] = 0;
        record[pos++] = 0;
        record[pos++] = 0;
        record[pos++] = 0;

        // The entry count is written twice, for this disk and in total. For example, count 300
        // writes 0x2C,0x01 each time, and 65535 or more, or forced Zip64, writes 0xFFFF.
        if (count >= 65535 || zip64 == Zip64Mode.Always)
        {
            for (i = 0; i < 4; i++)
            {
                record[pos++] = 255;
            }
        }
        else
        {
            record[pos++] = (byte)count;
            record[pos++] = (byte)((count & 0xFF00) >> 8);
            record[pos++] = (byte)count;
            record[pos++] = (byte)((count & 0xFF00) >> 8);
        }

        // Directory size, then start offset, 4 bytes each. If either reaches 0xFFFFFFFF, all 8
        // bytes become 0xFF.
        long size = end - start;
        if (size >= 0xFFFFFFFFL || start >= 0xFFFFFFFFL)
        {
            for (i = 0; i < 8; i++)
            {
                record[pos++] = 255;
            }
        }
        else
        {
            record[pos++] = (byte)size;
            record[pos++] = (byte)((size & 0xFF00L) >> 8);
            record[pos++] = (byte)((size & 0xFF0000L) >> 16);
            record[pos++] = (byte)((size & 0xFF000000L) >> 24);
            record[pos++] = (byte)start;
            record[pos++] = (byte)((start & 0xFF00L) >> 8);
            record[pos++] = (byte)((start & 0xFF0000L) >> 16);
            record[pos++] = (byte)((start & 0xFF000000L) >> 24);
        }

        if (comment == null || comment.Length == 0)
        {
            record[pos++] = 0;
            record[pos++] = 0;
        }
        else
        {
            // Clamps the comment length to the space left after its 2-byte length field.
            if (commentLength + pos + 2 > record.Length)
            {
                commentLength = (short)(record.Length - pos - 2);
            }
            record[pos++] = (byte)commentLength;
            record[pos++] = (byte)((commentLength & 0xFF00) >> 8);
            if (commentLength != 0)
            {
                for (i = 0; i < commentLength && pos + i < record.Length; i++)
                {
                    record[pos + i] = commentBytes[i];
                }
                pos += i;
            }
        }
        return record;
    }

    /// <summary>
    /// Builds the 56-byte Zip64 end-of-central-directory record followed by the 20-byte locator, 76
    /// bytes in all. The size field holds 44, the record's length after its first 12 bytes, and
    /// version 45 is written for both made-by and needed.
    /// </summary>
    private static byte[] BuildZip64EndOfCentralDirectory(long start, long end, int count, uint segmentCount)
    {
        byte[] record = new byte[76];
        int pos = 0;
        Array.Copy(BitConverter.GetBytes(101075792u), 0, record, pos, 4);
        pos += 4;
        Array.Copy(BitConverter.GetBytes(44L), 0, record, pos, 8);
        pos += 8;
        record[pos++] = 45;
        record[pos++] = 0;
        record[pos++] = 45;
        record[pos++] = 0;
        // Disk number and start-disk fields start at zero; the caller may patch them at offsets 16
        // and 20.
        for (int i = 0; i < 8; i++)
        {
            record[pos++] = 0;
        }

        // The count fills both the this-disk and total fields, followed by the directory size and
        // its start offset.
        long entryCount = count;
        Array.Copy(BitConverter.GetBytes(entryCount), 0, record, pos, 8);
        pos += 8;
        Array.Copy(BitConverter.GetBytes(entryCount), 0, record, pos, 8);
        pos += 8;
        Array.Copy(BitConverter.GetBytes(end - start), 0, record, pos, 8);
        pos += 8;
        Array.Copy(BitConverter.GetBytes(start), 0, record, pos, 8);
        pos += 8;
        // Locator: the disk holding the Zip64 record is segmentCount minus one (0 when
        // segmentCount is 0), so 3 segments give disk 2. Next comes that record's offset, which is
        // end because it follows the directory, then the disk total.
        Array.Copy(BitConverter.GetBytes(117853008u), 0, record, pos, 4);
        pos += 4;
        Array.Copy(BitConverter.GetBytes(segmentCount == 0u ? 0u : segmentCount - 1u), 0, record, pos, 4);
        pos += 4;
        Array.Copy(BitConverter.GetBytes(end), 0, record, pos, 8);
        pos += 8;
        Array.Copy(BitConverter.GetBytes(segmentCount), 0, record, pos, 4);
        pos += 4;
        return record;
    }

    /// <summary>
    /// Applies the same pwl() filter used when writing the directory, so the recorded counts match
    /// the records actually written.
    /// </summary>
    private static int CountEntries(ICollection<Entry> entries)
    {
        int count = 0;
        foreach (Entry entry in entries)
        {
            if (entry.pwl())
            {
                count++;
            }
        }
        return count;
    }
}
