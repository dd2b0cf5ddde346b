/// <summary>
/// Writes a zip archive to a stream: each entry created through CreateEntry is recorded in the
/// shared entries list, and Finish (run by Dispose) appends a central directory header for every
/// recorded entry and then the end-of-directory record. When the directory's offset, its size or
/// the entry count is too big for the classic record, a 76-byte 64-bit record is written first.
/// </summary>
internal class ZipWriter : ZipArchiveBase {
    private System.IO.Stream stream;
    
    private ZipArchiveBase.ZipEntry currentEntry;
    
    internal ZipWriter(System.IO.Stream stream) {
        this.stream = stream;
    }
    
    /// <summary>
    /// Entries are listed in creation order, which is the order their central directory headers are
    /// written in.
    /// </summary>
    internal ZipArchiveBase.ZipEntry CreateEntry(string name) {
        ZipArchiveBase.ZipEntry entry = ZipArchiveBase.ZipEntry.Create(
                    this, stream, name);
        entries.Add(entry);
        currentEntry = entry;
        return entry;
    }
    
    internal void Finish() {
        this.WriteCentralDirectory();
    }
    
    private void WriteCentralDirectory() {
        // The directory must start at the current stream position, so the headers' byte length is
        // end minus start.
        long start = stream.Position;
        long end;
        for (int i = 0; i < entries.Count; i++) {
            entries[i].WriteCentralDirectoryHeader(stream);
        }
        end = stream.Position;
        this.WriteEndOfCentralDirectory(start, end);
    }
    
    private void WriteZip64EndOfCentralDirectory(long start, long end) {
        byte[] buffer = new byte[76];
        ArrayHelper.Write(buffer, 0, 101075792L);
        ArrayHelper.Write(buffer, 4, 44L);
        ArrayHelper.Write(buffer, 12, ((short)(45)));
        ArrayHelper.Write(buffer, 14, ((short)(45)));
        ArrayHelper.Write(buffer, 24, ((long)(entries.Count)));
        ArrayHelper.Write(buffer, 32, ((long)(entries.Count)));
        ArrayHelper.Write(buffer, 40, (end - start));
        ArrayHelper.Write(buffer, 48, start);
        ArrayHelper.Write(buffer, 56, 117853008L);
        ArrayHelper.Write(buffer, 60, 0);
        // The record is written at the position end, so this value points back at this buffer's
        // own start.
        ArrayHelper.Write(buffer, 64, end);
        ArrayHelper.Write(buffer, 72, 1);
        stream.Write(buffer, 0, buffer.Length);
    }
    
    private void WriteEndOfCentralDirectory(long start, long end) {
        // For example, 70000 entries selects the 64-bit path, and the classic record then stores
        // 65535 as its count.
        bool zip64 = ((start >= 4294967295) 
                    || ((end - start) >= 4294967295) 
                    || (entries.Count >= 65535) 
                    || ZipArchiveBase.ZipEntry.ForceZip64);
        if (zip64) {
            this.WriteZip64EndOfCentralDirectory(start, end);
        }
        byte[] buffer = new byte[22];
        int index = 0;
        buffer[index++] = ((byte)(80));
        buffer[index++] = ((byte)(75));
        buffer[index++] = 5;
        buffer[index++] = 6;
        buffer[index++] = 0;
        buffer[index++] = 0;
        buffer[index++] = 0;
        buffer[index++] = 0;
        // Only 16 bits of the count fit here; a count that does not fit is stored as 0xFFFF.
        int count = ((entries.Count >= 65535) ? 65535 : entries.Count);
        // The count is written twice, low byte first; for 300 entries that gives 44 then 1.
        buffer[index++] = ((byte)((count & 255)));
        buffer[index++] = ((byte)(((count 
                        & 65280) 
                        >> 8)));
        buffer[index++] = ((byte)((count & 255)));
        buffer[index++] = ((byte)(((count 
                        & 65280) 
                        >> 8)));
        // A directory size that does not fit in 32 bits is stored as 0xFFFFFFFF.
        uint size = (((end - start) >= 4294967295) ? 4294967295 : ((uint)((end - start))));
        buffer[index++] = ((byte)((size & 255)));
        buffer[index++] = ((byte)(((size & 65280) >> 8)));
        buffer[index++] = ((byte)(((size & 16711680) >> 16)));
        buffer[index++] = ((byte)(((size & 4278190080) >> 24)));
        // On the 64-bit path, -1 cast to uint gives 0xFFFFFFFF. Otherwise start is below
        // 4294967295 and fits without loss.
        uint offset = ((uint)(((zip64 == false) 
                            ? ((int)(((uint)(start)))) 
                            : -1)));
        buffer[index++] = ((byte)((offset & 255)));
        buffer[index++] = ((byte)(((offset & 65280) >> 8)));
        buffer[index++] = ((byte)(((offset & 16711680) >> 16)));
        buffer[index++] = ((byte)(((offset 
                        & 4278190080) 
                        >> 24)));
        // These two zero bytes bring index to 22, so the whole buffer is written.
        buffer[index++] = 0;
        buffer[index++] = 0;
        stream.Write(buffer, 0, index);
    }

    public override void Dispose() {
        if ((stream != null)) {
            this.Finish();
            // Clearing the stream makes a second Dispose skip writing the directory again.
            stream = null;
        }
    }
    
    internal void ReleaseEntry(ZipArchiveBase.ZipEntry entry) {
        currentEntry = null;
    }
}
