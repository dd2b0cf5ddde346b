/// <summary>
/// Writes a ZIP archive in one pass over a seekable, readable stream. AddEntry starts a record at
/// the current output position. The caller writes data to its GetCrcStream and calls FinishWrite,
/// which rewrites the header and calls ReleaseEntry. Only one entry can be open at a time, because
/// all entries write to the same output. Finish or Dispose then appends the central directory and
/// end records.
/// </summary>
internal class ZipArchiveWriter : ZipArchiveBase
{
    private System.IO.Stream output;

    private ZipArchiveBase.ZipEntryRecord currentEntry;

    internal ZipArchiveWriter(System.IO.Stream stream)
    {
        output = stream;
    }

    /// <summary>
    /// Entries keeps the order in which entries were added, which becomes the central directory's
    /// order.
    /// </summary>
    internal ZipArchiveBase.ZipEntryRecord AddEntry(string name)
    {
        ZipArchiveBase.ZipEntryRecord entry = ZipArchiveBase.ZipEntryRecord.CreateFromStream(this, output, name);
        Entries.Add(entry);
        this.currentEntry = entry;
        return entry;
    }

    internal void Finish()
    {
        this.WriteCentralDirectory();
    }

    private void WriteCentralDirectory()
    {
        // This is called when all parts were added, so here we add CD record.
        long position = output.Position;

        for (int i = 0; i < Entries.Count; i++)
        {
            Entries[i].WriteCentralHeader(output);
        }

        // The end records store the directory size as end − start and its offset as start.
        long position2 = output.Position;
        this.WriteEndOfCentralDirectory(position, position2);
    }

    /// <summary>
    /// 76 bytes: the 56-byte Zip64 end record, then at 56 the 20-byte locator pointing to end,
    /// where this record begins.
    /// </summary>
    private void WriteZip64EndRecord(long start, long end)
    {
        byte[] array = new byte[76];
        ArrayCopy.Write(array, 0, 101075792L);
        ArrayCopy.Write(array, 4, 44L);
        ArrayCopy.Write(array, 12, (short)45);
        ArrayCopy.Write(array, 14, (short)45);
        ArrayCopy.Write(array, 24, (long)Entries.Count);
        ArrayCopy.Write(array, 32, (long)Entries.Count);
        ArrayCopy.Write(array, 40, end - start);
        ArrayCopy.Write(array, 48, start);
        ArrayCopy.Write(array, 56, 117853008L);
        ArrayCopy.Write(array, 60, 0);
        ArrayCopy.Write(array, 64, end);
        ArrayCopy.Write(array, 72, 1);
        output.Write(array, 0, array.Length);
    }

    private void WriteEndOfCentralDirectory(long start, long end)
    {
        // Zip64 records come first, so the locator ends right before the classic record, where
        // ReadCentralDirectoryOffset looks back 20 bytes.
        if (start >= uint.MaxValue || ZipArchiveBase.ZipEntryRecord.useZip64)
        {
            this.WriteZip64EndRecord(start, end);
        }

        byte[] value = new byte[22];
        int num = 0;

        // The same four bytes as EndOfCentralDirSignature, followed by two zero disk numbers.
        value[num++] = 80;
        value[num++] = 75;
        value[num++] = 5;
        value[num++] = 6;
        value[num++] = 0;
        value[num++] = 0;
        value[num++] = 0;
        value[num++] = 0;
        // Low 16 bits of the entry count, for this disk and in total.
        value[num++] = (byte)(Entries.Count & 255);
        value[num++] = (byte)((Entries.Count & 65280) >> 8);
        value[num++] = (byte)(Entries.Count & 255);
        value[num++] = (byte)((Entries.Count & 65280) >> 8);
        uint num2 = (uint)(end - start);
        value[num++] = (byte)(num2 & 255u);
        value[num++] = (byte)((num2 & 65280u) >> 8);
        value[num++] = (byte)((num2 & 16711680u) >> 16);
        value[num++] = (byte)((num2 & 4278190080u) >> 24);
        // 0xFFFFFFFF tells readers to take the offset from the Zip64 record.
        uint value4 = (start < uint.MaxValue && !ZipArchiveBase.ZipEntryRecord.useZip64) ? ((uint)start) : uint.MaxValue;
        value[num++] = (byte)(value4 & 255u);
        value[num++] = (byte)((value4 & 65280u) >> 8);
        value[num++] = (byte)((value4 & 16711680u) >> 16);
        value[num++] = (byte)((value4 & 4278190080u) >> 24);
        value[num++] = 0;
        value[num++] = 0;

        output.Write(value, 0, num);
    }

    /// <summary>
    /// Writes the directory and clears output, so later Dispose calls do nothing.
    /// </summary>
    public override void Dispose()
    {
        if (output != null)
        {
            this.WriteCentralDirectory();
            output = null;
        }
    }

    internal void ReleaseEntry(ZipArchiveBase.ZipEntryRecord entry)
    {
        this.currentEntry = null;
    }
}
