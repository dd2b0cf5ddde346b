/// <summary>
/// Reads and writes the ZIP container format. For reading, FindEndOfCentralDirectory scans the end
/// of the stream for the end record and returns the central directory's offset, following the Zip64
/// locator when the 32-bit offset holds 0xFFFFFFFF. CentralDirectoryEntry.ReadFrom then parses one
/// directory record per call, and ZipEntryRecord.CreateFromArchive turns a record into an entry
/// whose data OpenRead exposes. For writing, ZipEntryRecord writes a placeholder local header,
/// sends data through a CRC-counting stream and an optional deflater, then seeks back to complete
/// the header. The little-endian helpers and ThrowCorrupt/ThrowUnsupported are used by both
/// directions.
/// </summary>
internal class ZipArchiveBase : System.IDisposable {
    internal static bool GlobalFlag;

    internal const uint DefaultVersionMade = 2162688u;

    /// <summary>
    /// Records in the order they were added; the string indexer searches this list from the front.
    /// </summary>
    protected readonly System.Collections.Generic.List<ZipArchiveBase.ZipEntryRecord> Entries;

    /// <summary>
    /// Parsed directory records; ReadCentralDirectoryOffset sets its capacity from the end record's
    /// entry count.
    /// </summary>
    protected readonly System.Collections.Generic.List<ZipArchiveBase.CentralDirectoryEntry> CentralDirectory;

    /// <summary>
    /// Signatures are little-endian 32-bit ints, so they compare directly with values from
    /// ReadInt32 and can be searched for in byte buffers.
    /// </summary>
    internal const int LocalFileHeaderSignature = 67324752;

    internal const int DataDescriptorSignature = 134695760;

    internal const int CentralHeaderSignature = 33639248;

    internal const int Zip64EndRecordSignature = 101075792;

    internal const int Zip64LocatorSignature = 117853008;

    internal const int EndOfCentralDirSignature = 101010256;

    internal ZipArchiveBase() {
        Entries = new System.Collections.Generic.List<ZipArchiveBase.ZipEntryRecord>();
        this.CentralDirectory = new System.Collections.Generic.List<ZipArchiveBase.CentralDirectoryEntry>();
    }

    /// <summary>
    /// Compares two entry paths, ignoring one leading '/' on each and using char.ToUpper on every
    /// character to ignore case. Example: "/xl/Styles.xml" and "XL/styles.xml" match; "/" and ""
    /// match because both become empty; "a" and "ab" differ because the first runs out while the
    /// second still has characters. A null argument throws on .Length.
    /// </summary>
    internal static bool PathsEqual(string first, string second) {
        int num = 0;
        int num2 = first.Length;
        int num3 = 0;
        int num4 = second.Length;
        if (num2 != 0 && '/' == first[num]) { num++; }
        if (num4 != 0 && '/' == second[num3]) { num3++; }

        while (true) {
            if (num == num2) { return num3 == num4; }
            if (num3 == num4) { return false; }
            if (char.ToUpper(first[num]) != char.ToUpper(second[num3]))  { return false; }

            num++;
            num3++;
        }
    }

    /// <summary>
    /// Linear lookup with PathsEqual, so each call is O(n). A duplicate name returns the earliest
    /// record, and the result is null when nothing matches.
    /// </summary>
    internal ZipArchiveBase.ZipEntryRecord this[string name] {
        get {
            for (int i = 0; i < this.Entries.Count; i++) {
                ZipArchiveBase.ZipEntryRecord entry = this.Entries[i];
                if (ZipArchiveBase.PathsEqual(entry.FileName, name)) { return entry; }
            }

            return null;
        }
    }

    public virtual void Dispose() {
    }

    /// <summary>
    /// Reads exactly length bytes and maps each one to a single char with no UTF-8 decoding,
    /// throwing ThrowCorrupt at end of stream. The result stops at the first NUL byte, but all
    /// length bytes are still consumed so the stream stays on the next field. Example: bytes a,
    /// backslash, b, NUL, c with normalizeSlashes give "a/b".
    /// </summary>
    internal static string ReadFixedString(System.IO.Stream stream, int length, bool normalizeSlashes) {
        char[] buffer = new char[length];

        int num2 = length;

        for (int i = 0; i < length; i++) {
            int num3 = stream.ReadByte();
            if (-1 == num3) { ZipArchiveBase.ThrowCorrupt(); }

            // Only names are normalized; comment text keeps its backslashes.
            if (92 == num3 && normalizeSlashes) { num3 = 47; }
            buffer[i] = (char)num3;

            if (0 == num3 && num2 > i) {
                num2 = i;
            }
        }

        string result = new string(buffer, 0, num2);
        return result;
    }

    /// <summary>
    /// Writes the same four bytes as WriteInt32.
    /// </summary>
    internal static void WriteUInt32(byte[] buffer, int offset, int value) {
        ZipArchiveBase.WriteInt32(buffer, offset, value);
    }

    /// <summary>
    /// Little-endian store: 0x12345678 becomes 78 56 34 12 at offset through offset+3, so the
    /// buffer needs four bytes of room there.
    /// </summary>
    internal static void WriteInt32(byte[] buffer, int offset, int value) {
        buffer[offset] = (byte)(value >> 0);
        buffer[offset + 1] = (byte)(value >> 8);
        buffer[offset + 2] = (byte)(value >> 16);
        buffer[offset + 3] = (byte)(value >> 24);
    }

    internal static int ReadInt32(System.IO.Stream stream) {
        return ZipArchiveBase.ReadInt32Le(stream);
    }

    // int としての32 bit little endian 読み込み
    internal static int ReadInt32Le(System.IO.Stream stream) {
        int _0 = stream.ReadByte();
        int _1 = stream.ReadByte();
        int _2 = stream.ReadByte();
        int _3 = stream.ReadByte();
        // ReadByte returns 0–255, or -1 at end, so the OR is negative exactly when any of the four
        // reads hit the end.
        if ((_0 | _1 | _2 | _3) < 0) { ZipArchiveBase.ThrowCorrupt(); }

        return ((_3 << 24) + (_2 << 16) + (_1 << 8) + _0);
    }

    internal static long ReadInt64(System.IO.Stream stream) {
        // Operands are evaluated left to right, so the low 32 bits are read before the high 32
        // bits, as little-endian order needs. A value with the top bit set comes out negative.
        return ZipArchiveBase.ReadUInt32(stream) + ((long)ZipArchiveBase.ReadUInt32(stream) << 32);
    }

    // uint としての32 bit little endian 読み込み
    internal static uint ReadUInt32(System.IO.Stream stream) {
        int _0 = stream.ReadByte();
        int _1 = stream.ReadByte();
        int _2 = stream.ReadByte();
        int _3 = stream.ReadByte();
        if ((_0 | _1 | _2 | _3) < 0) { ZipArchiveBase.ThrowCorrupt(); }

        return (((uint)_3 << 24) + ((uint)_2 << 16) + ((uint)_1 << 8) + (uint)_0);
    }

    /// <summary>
    /// Returns 0–65535 in an int and throws ThrowCorrupt if either byte lies past the end.
    /// </summary>
    internal static int ReadUInt16(System.IO.Stream stream) {
        int _0 = stream.ReadByte();
        int _1 = stream.ReadByte();
        if ((_0 | _1) < 0) { ZipArchiveBase.ThrowCorrupt(); }

        return ((_1 << 8) + _0);
    }

    /// <summary>
    /// Raises IOException for malformed or truncated data.
    /// </summary>
    internal static void ThrowCorrupt() {
        throw new System.IO.IOException("Corrupt Zip Archive");
    }

    /// <summary>
    /// Raises IOException for multi-disk archives and encrypted entries, the two cases that call
    /// it.
    /// </summary>
    internal static void ThrowUnsupported() {
        throw new System.IO.IOException("Unsupported Zip Archive");
    }

    /// <summary>
    /// Finds the end-of-central-directory record and returns the directory's start offset through
    /// ReadCentralDirectoryOffset. It first tests the last 22 bytes, which covers an archive with
    /// no comment. Otherwise it steps back 512 bytes at a time, reading 534-byte windows, and stops
    /// once a window starts at 0 or at least 16,384 bytes before the end; then it throws. Streams
    /// shorter than 22 bytes fail at once, and stream.Position is left moved.
    /// </summary>
    protected long FindEndOfCentralDirectory(System.IO.Stream stream) {
        long num = stream.Length;

        long num3 = num - 22L;    // the header is 22 bytes as minimum
        if (0L <= num3) {
            stream.Position = num3;

            byte[] array = new byte[22];
            stream.Read(array, 0, 22);
            // IndexOf must find the signature at index 0, meaning the record fills the last 22
            // bytes exactly.
            if (ArrayCopy.IndexOf(ZipArchiveBase.EndOfCentralDirSignature, array, 0, 22) == 0) {
                return this.ReadCentralDirectoryOffset(array, 0, stream, num3);
            }

            int num4 = 512;

            // The 22 extra bytes make neighbouring windows overlap, so a record cut by a 512-byte
            // step still appears whole in the next window.
            array = new byte[num4 + 22];
            // Example: a 1,000-byte file with a 100-byte comment has its record at 878. The first
            // test at 978 fails; the loop moves to 466, reads 466–999, finds the signature at
            // index 412, and passes position 878.
            while (0L < num3 && num - num3 < 16384L) {
                num3 = num3 - num4;
                // Clamping at 0 makes the last window start at the beginning of the file, even if
                // it re-reads bytes already searched.
                if (0L > num3) { num3 = 0L; }

                stream.Seek(num3, System.IO.SeekOrigin.Begin);

                stream.Read(array, 0, array.Length);
                int num5 = ArrayCopy.IndexOf(ZipArchiveBase.EndOfCentralDirSignature, array, 0, array.Length);
                // num3 + num5 is the record's absolute position, which the Zip64 path needs to
                // find the locator.
                if (0 <= num5) { return this.ReadCentralDirectoryOffset(array, num5, stream, num3 + num5); }
            }
        }

        ZipArchiveBase.ThrowCorrupt();
        return 0L;
    }

    /// <summary>
    /// Parses the end record at buffer[offset]: disk numbers at 4 and 6, entry counts at 8 and 10,
    /// directory offset at 16. If the 32-bit offset is 0xFFFFFFFF, it reads the Zip64 locator,
    /// follows its pointer to the Zip64 end record and returns that record's 64-bit offset. The
    /// stream position is left moved.
    /// </summary>
    private long ReadCentralDirectoryOffset(byte[] buffer, int offset, System.IO.Stream stream, long position) {
        int num = ArrayCopy.ReadUInt16(buffer, offset + 10);

        // Differing disk numbers, or a per-disk count that differs from the total, mean a
        // multi-disk archive, which is rejected.
        if (num != ArrayCopy.ReadUInt16(buffer, offset + 8) ||
            ArrayCopy.ReadUInt16(buffer, offset + 4) != ArrayCopy.ReadUInt16(buffer, offset + 6))
        {
            ZipArchiveBase.ThrowUnsupported();
        }

        // Only reserves room for the total count; no entries are added here.
        this.CentralDirectory.Capacity = num;

        uint num2 = ArrayCopy.ReadUInt32(buffer, offset + 16);
        if (uint.MaxValue != num2) { return num2; }

        // The locator sits directly before the end record, the layout
        // ZipArchiveWriter.WriteEndOfCentralDirectory produces.
        stream.Seek((position - 20L), System.IO.SeekOrigin.Begin);

        // Sized for the fixed part of the Zip64 end record, which is read into this same buffer
        // after the locator.
        byte[] array = new byte[56];
        stream.Read(array, 0, 20);

        // index locator for zip64, 20 Bytes, locator
        if (ArrayCopy.ReadInt32(array, 0) != 117853008)    { ZipArchiveBase.ThrowCorrupt(); }

        // 8, 対象のレコード位置情報
        long num3 = ArrayCopy.ReadInt64(array, 8);
        stream.Seek(num3, System.IO.SeekOrigin.Begin);
        stream.Read(array, 0, array.Length);

        // zip64 end of central directory record, 56 bytes
        if (ZipArchiveBase.Zip64EndRecordSignature != ArrayCopy.ReadInt32(array, 0))    { ZipArchiveBase.ThrowCorrupt(); }

        // 48, central directory の開始オフセット
        return ArrayCopy.ReadInt64(array, 48);
    }

    /// <summary>
    /// Table-driven CRC-32 with four lookup tables, so ComputeCrc can process four bytes per step.
    /// The register is kept inverted: Reset loads all ones and Checksum complements it, so an
    /// instance must be Reset before Update, because a default struct starts at zero. Example:
    /// Reset followed by no Update gives a Checksum of 0. As a struct, each copy tracks its own
    /// state.
    /// </summary>
    internal struct Crc32
    {
        /// <summary>
        /// Counts bytes passed to Update; Reset does not clear it.
        /// </summary>
        private long totalBytes;

        private static readonly uint[] table0 = new uint[256];

        private static readonly uint[] table1 = new uint[256];

        private static readonly uint[] table2 = new uint[256];

        private static readonly uint[] table3 = new uint[256];

        private uint crc;

        internal long TotalBytes
        {
            get
            {
                return this.totalBytes;
            }
        }

        internal uint Checksum
        {
            get
            {
                return ~this.crc;
            }
        }

        /// <summary>
        /// One single-byte table step on a register the caller passes in; it reads no instance
        /// state.
        /// </summary>
        internal uint CrcByteStep(uint current, byte value)
        {
            return ZipArchiveBase.Crc32.table0[((int)current ^ value) & 255] ^ current >> 8;
        }

        /// <summary>
        /// Adds count bytes from buffer[offset] to the running CRC; a count of 0 leaves it
        /// unchanged.
        /// </summary>
        internal void Update(byte[] buffer, int offset, int count)
        {
            this.totalBytes += count;
            this.crc = ZipArchiveBase.Crc32.ComputeCrc(buffer, offset, offset + count, this.crc);
        }

        /// <summary>
        /// Advances crc over buffer[start..end) and returns it without the final inversion, so
        /// calls can be chained.
        /// </summary>
        internal static uint ComputeCrc(byte[] buffer, int start, int end, uint crc)
        {
            // Each byte of the group is XORed with the matching register byte and looked up in the
            // table for how many bytes follow it in the group. This gives the same result as four
            // single-byte steps.
            while (start < end - 3) {
                crc = ZipArchiveBase.Crc32.table3[(buffer[start] ^ (int)crc) & 255] ^
                    ZipArchiveBase.Crc32.table2[(buffer[start + 1] ^ (int)crc >> 8) & 255] ^
                    ZipArchiveBase.Crc32.table1[(buffer[start + 2] ^ (int)crc >> 16) & 255] ^
                    ZipArchiveBase.Crc32.table0[(buffer[start + 3] ^ (int)crc >> 24) & 255];
                start += 4;
            }

            // Up to three leftover bytes use the plain single-byte step.
            while (start < end) {
                crc = ZipArchiveBase.Crc32.table0[(buffer[start++] ^ (int)crc) & 255] ^ (crc >> 8);
            }

            return crc;
        }

        internal void Reset()
        {
            this.crc = 4294967295u;
        }

        static Crc32()
        {
            // Polynomial in reflected, least-significant-bit-first form, to match the right shifts
            // below.
            uint num = 3988292384u;
            uint num2 = 0u;

            while ((ulong)num2 < (ulong)((long)Crc32.table0.Length)) {
                uint num3 = 8;
                uint num4 = num2;

                // Eight shift-and-XOR rounds give table0[n], the register change for byte n; n = 0
                // gives 0.
                while (0U < num3) {
                    if (1U == (num4 & 1u)) {
                        num4 = ((num4 >> 1) ^ num);
                    }
                    else {
                        num4 = (num4 >> 1);
                    }

                    num3 -= 1;
                }

                Crc32.table0[num2] = num4;
                num2 += 1u;
            }

            num2 = 0u;
            while ((ulong)num2 < (ulong)((long)Crc32.table0.Length)) {
                // table1, table2 and table3 are table0 extended by one, two and three zero bytes,
                // which the four-byte loop in ComputeCrc relies on.
                Crc32.table1[num2] = (Crc32.table0[num2] >> 8 ^ Crc32.table0[Crc32.table0[num2] & 255]);
                Crc32.table2[num2] = (Crc32.table1[num2] >> 8 ^ Crc32.table0[Crc32.table1[num2] & 255]);
                Crc32.table3[num2] = (Crc32.table2[num2] >> 8 ^ Crc32.table0[Crc32.table2[num2] & 255]);
                num2 += 1u;
            }
        }
    }

    /// <summary>
    /// Pass-through stream that runs every byte read from or written to baseStream through a Crc32,
    /// so Crc and BytesRead describe the data at this layer. In ZipEntryRecord it sits above the
    /// deflater, so the values describe uncompressed data. It cannot seek or report its length or
    /// position.
    /// </summary>
    internal class CrcStream : System.IO.Stream {
        private System.IO.Stream baseStream;

        /// <summary>
        /// A mutable struct held in a field, so Update calls change this field in place.
        /// </summary>
        private ZipArchiveBase.Crc32 crc;

        internal CrcStream(System.IO.Stream stream)
        {
            this.baseStream = stream;
            this.crc.Reset();
        }

        internal uint Crc
        {
            get
            {
                return this.crc.Checksum;
            }
        }

        /// <summary>
        /// The CRC covers only num, the bytes actually read, so short reads and a 0 at end of
        /// stream are counted correctly.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            int num = this.baseStream.Read(buffer, offset, count);
            this.crc.Update(buffer, offset, num);
            return num;
        }

        /// <summary>
        /// Data goes into the CRC before it is forwarded, so if the base write throws, the CRC
        /// already includes those bytes.
        /// </summary>
        public override void Write(byte[] buffer, int offset, int count)
        {
            this.crc.Update(buffer, offset, count);
            this.baseStream.Write(buffer, offset, count);
        }

        public override bool CanRead
        {
            get
            {
                return true;
            }
        }

        public override bool CanSeek
        {
            get
            {
                return false;
            }
        }

        public override bool CanWrite
        {
            get
            {
                return true;
            }
        }

        public override void Flush()
        {
            this.baseStream.Flush();
        }

        /// <summary>
        /// Counts bytes in both directions, since Read and Write feed the same Crc32.
        /// </summary>
        public long BytesRead
        {
            get
            {
                return this.crc.TotalBytes;
            }
        }

        public override long Length
        {
            get
            {
                throw new System.NotSupportedException();
            }
        }

        public override long Position
        {
            get
            {
                throw new System.NotSupportedException();
            }
            set
            {
                throw new System.NotSupportedException();
            }
        }

        public override long Seek(long offset, System.IO.SeekOrigin origin)
        {
            throw new System.NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new System.NotSupportedException();
        }
    }

    /// <summary>
    /// One parsed central directory record. Only ReadFrom creates instances, and nothing changes
    /// the fields afterwards. Sizes and the local header offset start as the 32-bit values and are
    /// replaced by Zip64 values wherever the record marks them with 0xFFFFFFFF.
    /// </summary>
    internal class CentralDirectoryEntry
    {
        private string fileName;

        private string comment;

        private short versionMadeBy;

        private short versionNeeded;

        private ZipArchiveBase.CompressionMethod method;

        private long compressedSize;

        private long uncompressedSize;

        private long localHeaderOffset;

        private short internalAttributes;

        private int externalAttributes;

        private short flags;

        private uint crc;

        private CentralDirectoryEntry()
        {
        }

        internal string FileName
        {
            get
            {
                return this.fileName;
            }
        }

        internal string Comment
        {
            get
            {
                return this.comment;
            }
        }

        internal int VersionMadeBy
        {
            get
            {
                return (int)this.versionMadeBy;
            }
        }

        internal int VersionNeeded
        {
            get
            {
                return (int)this.versionNeeded;
            }
        }

        internal ZipArchiveBase.CompressionMethod Method
        {
            get
            {
                return this.method;
            }
        }

        internal long CompressedSize
        {
            get
            {
                return this.compressedSize;
            }
        }

        internal uint Crc
        {
            get
            {
                return this.crc;
            }
        }

        internal long LocalHeaderOffset
        {
            get
            {
                return this.localHeaderOffset;
            }
        }

        internal long UncompressedSize
        {
            get
            {
                return this.uncompressedSize;
            }
        }

        /// <summary>
        /// True only when internal attributes are 0 and external attributes have the 0x10 bit, the
        /// pair that ZipEntryRecord.WriteCentralHeader writes for directories.
        /// </summary>
        internal bool IsDirectory
        {
            get
            {
                return 0 == this.internalAttributes && 0x10 == (this.externalAttributes & 0x10);
            }
        }

        /// <summary>
        /// Reads one central directory record from the current position and leaves the stream after
        /// its comment. It returns null when the next signature is the end record or the Zip64 end
        /// record, which ends a walk over the directory. Any other signature that is not a central
        /// header throws ThrowCorrupt.
        /// </summary>
        internal static ZipArchiveBase.CentralDirectoryEntry ReadFrom(System.IO.Stream stream)
        {
            int num0 = ZipArchiveBase.ReadInt32(stream);

            if (ZipArchiveBase.CentralDirectoryEntry.IsNotCentralHeader(num0)) {
                switch (num0) {
                    case ZipArchiveBase.EndOfCentralDirSignature:
                        break;
                    case ZipArchiveBase.Zip64EndRecordSignature:
                        break;
                    default:
                        ZipArchiveBase.ThrowCorrupt();
                        break;
                }

                return null;
            }

            // The 46-byte fixed part minus the 4 signature bytes already read.
            byte[] array = new byte[42];
            if (stream.Read(array, 0, (int)array.Length) != array.Length) {
                ZipArchiveBase.ThrowCorrupt();
            }

            int num1 = 0;
            ZipArchiveBase.CentralDirectoryEntry result = new ZipArchiveBase.CentralDirectoryEntry();
            // Little-endian fields are parsed in record order, with num1 moving two or four bytes
            // per field.
            result.versionMadeBy = (short)(array[num1++] + array[num1++] * 256);
            result.versionNeeded = (short)(array[num1++] + array[num1++] * 256);
            result.flags = (short)(array[num1++] + array[num1++] * 256);
            result.method = (ZipArchiveBase.CompressionMethod)(ushort)(array[num1++] + array[num1++] * 256);
            // Skips the modification time and date, four bytes in all.
            num1++;
            num1++; num1++; num1++;

            // Built as uint so a 0xFFFFFFFF marker stays 4294967295 rather than -1, which is the
            // value ReadExtraFields tests for.
            result.crc = (uint)array[num1++] + array[num1++] * 256u + array[num1++] * 256u * 256u + array[num1++] * 256u * 256u * 256u;
            result.compressedSize = ((uint)array[num1++] + array[num1++] * 256u + array[num1++] * 256u * 256u + array[num1++] * 256u * 256u * 256u);
            result.uncompressedSize = ((uint)array[num1++] + array[num1++] * 256u + array[num1++] * 256u * 256u + array[num1++] * 256u * 256u * 256u);
            // Name, extra field and comment lengths, in that order.
            int num2 = (ushort)(array[num1++] + array[num1++] * 256);
            short num3 = (short)(array[num1++] + array[num1++] * 256);
            short num4 = (short)(array[num1++] + array[num1++] * 256);
            // Skips the disk number start.
            num1++; num1++;

            result.internalAttributes = (short)(array[num1++] + array[num1++] * 256);
            result.externalAttributes = array[num1++] + array[num1++] * 256 + array[num1++] * 256 * 256 + array[num1++] * 256 * 256 * 256;
            result.localHeaderOffset = ((uint)array[num1++] + array[num1++] * 256u + array[num1++] * 256u * 256u + array[num1++] * 256u * 256u * 256u);

            result.fileName = ZipArchiveBase.ReadFixedString(stream, num2, true);

            // The extra block lies between the name and the comment, so it must be consumed here
            // for the comment read to start at the right byte.
            result.ReadExtraFields(stream, (int)num3);

            if (0 != num4)
            {
                result.comment = ZipArchiveBase.ReadFixedString(stream, (int)num4, false);
            }

            return result;
        }

        /// <summary>
        /// Walks length bytes of extra fields, each an id, a size and data. For id 1 it reads an
        /// 8-byte value only for each field that held 0xFFFFFFFF, in the order uncompressed size,
        /// compressed size, local header offset, and throws if that overruns the field or the
        /// block. Example: with both sizes marked and a 20-byte block holding one 16-byte id 1
        /// field, the two reads use all 16 bytes and the loop ends at 0. Other fields, and any
        /// unread tail of id 1, are skipped with Seek, so the stream must be seekable.
        /// </summary>
        private void ReadExtraFields(System.IO.Stream stream, int length)
        {
            while (length >= 4)
            {
                int num = ZipArchiveBase.ReadUInt16(stream);
                int num2 = ZipArchiveBase.ReadUInt16(stream);
                length -= 4;

                if (1 == num)
                {
                    if (0x0ffffffff == this.uncompressedSize)
                    {
                        this.uncompressedSize = ZipArchiveBase.ReadInt64(stream);
                        length -= 8;
                        num2 -= 8;
                    }

                    if (0x0ffffffff == this.compressedSize)
                    {
                        this.compressedSize = ZipArchiveBase.ReadInt64(stream);
                        length -= 8;
                        num2 -= 8;
                    }

                    if (0x0ffffffff == this.localHeaderOffset)
                    {
                        this.localHeaderOffset = ZipArchiveBase.ReadInt64(stream);
                        length -= 8;
                        num2 -= 8;
                    }

                    if (num2 < 0 || length < 0)
                    {
                        ZipArchiveBase.ThrowCorrupt();
                    }
                }

                if (0 != num2)
                {
                    stream.Seek(num2, System.IO.SeekOrigin.Current);
                    length -= num2;
                }
            }
        }

        internal static bool IsNotCentralHeader(int signature)
        {
            return ZipArchiveBase.CentralHeaderSignature != signature;
        }
    }

    /// <summary>
    /// One archive member, either being written (FromStream) or read from an existing archive
    /// (FromArchive). Writing: CreateFromStream writes a zeroed placeholder header, the caller
    /// writes data to GetCrcStream, and FinishWrite puts in the real header; WriteCentralHeader
    /// later reuses that header's bytes. Reading: CreateFromArchive parses the local header and
    /// OpenRead exposes the data.
    /// </summary>
    internal class ZipEntryRecord
    {
        /// <summary>
        /// When set, every Zip64 field is written whatever the values are. It is shared by all
        /// records and by ZipArchiveWriter's end records.
        /// </summary>
        internal static bool useZip64;

        private string fileName;

        private ushort versionNeeded;

        private ushort flags;

        private bool isDirectory;

        private long compressedSize;

        private long uncompressedSize;

        private uint crc;

        /// <summary>
        /// Stream offset where the entry's data begins, just past the local header.
        /// </summary>
        private long dataOffset;

        /// <summary>
        /// Bytes of the last local header written; the buffer is replaced only when a larger header
        /// is needed.
        /// </summary>
        private byte[] headerBuffer;

        private long localHeaderOffset;

        /// <summary>
        /// When writing, this is set only when headerBuffer is reallocated.
        /// </summary>
        private int headerLength;

        private ZipArchiveBase archive;

        internal ZipArchiveBase.ZipEntryRecord.EntrySource source;

        private System.IO.Stream baseStream;

        private ZipArchiveBase.CrcStream crcStream;

        private System.IO.Stream compressor;

        /// <summary>
        /// BeginWrite reads this during CreateFromStream, so new entries are written as Deflated
        /// data.
        /// </summary>
        private ZipArchiveBase.CompressionMethod method = ZipArchiveBase.CompressionMethod.Deflated;

        private ZipEntryRecord(ZipArchiveBase owner)
        {
            this.archive = owner;
        }

        internal string FileName
        {
            get
            {
                return this.fileName;
            }
        }

        internal ushort VersionNeeded
        {
            get
            {
                return this.versionNeeded;
            }
        }

        internal ZipArchiveBase.CompressionMethod Method
        {
            get
            {
                return this.method;
            }
            set
            {
                this.method = value;
            }
        }

        internal long CompressedSize
        {
            get
            {
                return this.compressedSize;
            }
        }

        internal long UncompressedSize
        {
            get
            {
                return this.uncompressedSize;
            }
        }

        internal bool IsDirectory
        {
            get
            {
                return this.isDirectory;
            }
        }

        /// <summary>
        /// Parses the 30-byte local header at baseStream's current position, which
        /// CreateFromArchive sets to the central record's offset. CRC and sizes come from the
        /// central record, because local ones may be blank; the local file name becomes the entry
        /// name. dataOffset is computed from the header's own name and extra lengths.
        /// </summary>
        private void ReadLocalHeader(ZipArchiveBase.CentralDirectoryEntry entry)
        {
            this.localHeaderOffset = entry.LocalHeaderOffset;

            byte[] array = new byte[30];
            if (this.baseStream.Read(array, 0, (int)array.Length) != (int)array.Length)
            {
                ZipArchiveBase.ThrowCorrupt();
            }

            // The signature must be found at index 0 within the first four bytes.
            if (0 != ArrayCopy.IndexOf(67324752, array, 0, 4))
            {
                ZipArchiveBase.ThrowCorrupt();
            }

            this.versionNeeded = ArrayCopy.ReadUInt16(array, 4);
            this.flags = ArrayCopy.ReadUInt16(array, 6);
            this.method = (ZipArchiveBase.CompressionMethod)ArrayCopy.ReadUInt16(array, 8);
            this.crc = entry.Crc;
            this.compressedSize = entry.CompressedSize;
            this.uncompressedSize = entry.UncompressedSize;

            uint num = ArrayCopy.ReadUInt32(array, 14);
            uint num2 = ArrayCopy.ReadUInt32(array, 18);
            uint num3 = ArrayCopy.ReadUInt32(array, 22);

            // Flag bit 3 means CRC and sizes follow the data, so the local values are
            // cross-checked only when the bit is clear. A local size of 0xFFFFFFFF is accepted
            // because the real value is in the Zip64 extra.
            if (0 == (this.flags & 8))
            {
                if (num != this.crc || (num2 != this.compressedSize && uint.MaxValue != num2) || (num3 != this.uncompressedSize && uint.MaxValue != num3))
                {
                    ZipArchiveBase.ThrowCorrupt();
                }
            }

            ushort num4 = ArrayCopy.ReadUInt16(array, 26);
            int num5 = (int)ArrayCopy.ReadUInt16(array, 28);
            this.fileName = ZipArchiveBase.ReadFixedString(this.baseStream, (int)num4, true);
            // Flag bit 0 (encryption) is refused, after the name has been read.
            if (1 == (this.flags & 1))
            {
                ZipArchiveBase.ThrowUnsupported();
            }

            // Example: a 15-byte name and a 20-byte extra give 30 + 15 + 20 = 65, so data starts
            // 65 bytes after localHeaderOffset.
            this.headerLength = array.Length + num4 + num5;
            this.dataOffset = this.localHeaderOffset + (long)this.headerLength;
        }

        /// <summary>
        /// Starts a new entry at output's current position. The returned record already has its
        /// placeholder header written and its CRC stream ready.
        /// </summary>
        internal static ZipArchiveBase.ZipEntryRecord CreateFromStream(ZipArchiveBase owner, System.IO.Stream output, string name)
        {
            ZipArchiveBase.ZipEntryRecord record = new ZipArchiveBase.ZipEntryRecord(owner)
            {
                source = ZipArchiveBase.ZipEntryRecord.EntrySource.FromStream,
                baseStream = output,
                fileName = name
            };

            record.BeginWrite();
            return record;
        }

        /// <summary>
        /// Writes the placeholder local header, then builds the write chain: caller, CrcStream,
        /// deflater (only when Deflated), baseStream. dataOffset marks where data begins so
        /// FinishWrite can measure the compressed size.
        /// </summary>
        private void BeginWrite()
        {
            this.WriteLocalHeader(this.baseStream, false);
            this.dataOffset = this.baseStream.Position;
            System.IO.Stream stream = this.baseStream;
            if (this.Method == ZipArchiveBase.CompressionMethod.Deflated)
            {
                stream = (this.compressor = OutputStreams.CreateDeflater(stream));
            }

            this.crcStream = new ZipArchiveBase.CrcStream(stream);
        }

        /// <summary>
        /// Completes the entry. It disposes the compressor, takes the CRC and uncompressed size
        /// from crcStream, and takes the compressed size from how far baseStream advanced. If the
        /// final header needs a Zip64 extra the placeholder lacked, the data is shifted forward to
        /// make room. It then rewrites the header in place, returns to the end of the data and
        /// notifies the writer. baseStream must be seekable and readable, and GetCrcStream returns
        /// null afterwards.
        /// </summary>
        internal void FinishWrite()
        {
            if (null != this.compressor)
            {
                this.compressor.Dispose();
                this.compressor = null;
            }

            this.crc = this.crcStream.Crc;
            this.uncompressedSize = this.crcStream.BytesRead;

            long position = this.baseStream.Position;
            this.compressedSize = position - this.dataOffset;

            // Extra bytes the completed header needs: 16 under useZip64, otherwise 8 for each size
            // at or above 0xFFFFFFFF. The placeholder had none, so the header grows by this plus
            // 4.
            int num = this.GetZip64ExtraSize(true);

            if (0 != num)
            {
                int num2 = num + 4;
                long num3 = 0L;
                byte[] array = null;
                // Moves the data in chunks of at most 1 MiB, starting from the end, so each chunk
                // is read before the forward copy can overwrite it. Example: 1,500,000 data bytes
                // and a 20-byte shift move 1,048,576 bytes first and then the remaining 451,424.
                // The buffer is sized by the first chunk and reused.
                while (true)
                {
                    int num4 = (int)System.Math.Min(this.compressedSize - num3, 1048576L);

                    if (0 == num4)
                    {
                        break;
                    }

                    if (array == null)
                    {
                        array = new byte[num4];
                    }

                    long num5 = position - num3 - (long)num4;
                    this.baseStream.Position = num5;
                    if (this.baseStream.Read(array, 0, num4) != num4)
                    {
                        throw new System.IO.IOException();
                    }

                    this.baseStream.Position = num5 + (long)num2;
                    this.baseStream.Write(array, 0, num4);
                    num3 += (long)num4;
                }

                position += (long)num2;
                this.dataOffset += num2;
            }

            // WriteLocalHeader takes the position again, so setting it here keeps
            // localHeaderOffset unchanged.
            this.baseStream.Position = this.localHeaderOffset;
            this.WriteLocalHeader(this.baseStream, true);
            this.baseStream.Position = position;

            ((ZipArchiveWriter)this.archive).ReleaseEntry(this);
            this.crcStream = null;
        }

        /// <summary>
        /// The stream callers write entry data to; it is valid from CreateFromStream until
        /// FinishWrite.
        /// </summary>
        internal System.IO.Stream GetCrcStream()
        {
            return this.crcStream;
        }

        /// <summary>
        /// Seeks input to the central record's local header offset and parses the header there, so
        /// input must be seekable.
        /// </summary>
        internal static ZipArchiveBase.ZipEntryRecord CreateFromArchive(ZipArchiveBase owner, System.IO.Stream input, ZipArchiveBase.CentralDirectoryEntry entry)
        {
            input.Position = entry.LocalHeaderOffset;

            ZipArchiveBase.ZipEntryRecord record = new ZipArchiveBase.ZipEntryRecord(owner)
            {
                source = ZipArchiveBase.ZipEntryRecord.EntrySource.FromArchive,
                baseStream = input
            };

            record.ReadLocalHeader(entry);
            return record;
        }

        /// <summary>
        /// Returns a stream over dataOffset to dataOffset + compressedSize, wrapped in an inflater
        /// for Deflated entries. Any other method value is returned without decompression.
        /// </summary>
        internal System.IO.Stream OpenRead()
        {
            System.IO.Stream stream = new EntryDataStream(this.baseStream, this.dataOffset, this.compressedSize, this.archive);
            if (this.Method == ZipArchiveBase.CompressionMethod.Deflated)
            {
                stream = StreamAdapter.CreateInflater(stream, false, this.uncompressedSize, this.compressedSize);
            }

            return stream;
        }

        /// <summary>
        /// Changes only the attribute bytes that WriteCentralHeader writes.
        /// </summary>
        internal void MarkAsDirectory()
        {
            this.isDirectory = true;
        }

        /// <summary>
        /// Writes this record's central directory entry from headerBuffer, so FinishWrite must
        /// already have written the complete local header. A Zip64 extra with id 1 is added when
        /// RequiresZip64 holds. It contains uncompressed size, compressed size and offset in that
        /// order, each only if useZip64 is set or the value reaches 0xFFFFFFFF. Example: a 15-char
        /// name with only the offset above 4 GiB gives an extra of 8 and an array of 46 + 15 + 4 +
        /// 8 = 73 bytes.
        /// </summary>
        internal void WriteCentralHeader(System.IO.Stream output)
        {
            bool flag = this.RequiresZip64;
            int num = 0;
            int num2 = 46 + this.fileName.Length;
            if (flag)
            {
                if (!ZipArchiveBase.ZipEntryRecord.useZip64)
                {
                    if (this.uncompressedSize >= 4294967295L)
                    {
                        num = 8;
                    }

                    if (this.compressedSize >= 4294967295L)
                    {
                        num += 8;
                    }

                    if (this.localHeaderOffset >= 4294967295L)
                    {
                        num += 8;
                    }
                }
                else
                {
                    num = 24;
                }

                num2 += 4 + num;
            }

            byte[] array = new byte[num2];
            int num3 = 0;
            ZipArchiveBase.WriteUInt32(array, num3, ZipArchiveBase.CentralHeaderSignature);
            num3 += 4;
            // Version made by, fixed at 45.
            array[num3++] = 45;
            array[num3++] = 0;
            // 26 bytes from local offset 4 (version needed through extra length) go to central
            // offset 6 onward, where the fields come in the same order.
            ArrayCopy.Copy(this.headerBuffer, 4, array, num3, 26);
            if (flag)
            {
                // Replaces the copied extra-length low byte with this header's own extra size. The
                // maximum is 28, and the copied high byte is 0.
                array[30] = ((byte)((num != 0) ? (num + 4) : 0));
            }

            num3 += 26;
            // Comment length and disk number start, both 0.
            array[num3++] = 0;
            array[num3++] = 0;
            array[num3++] = 0;
            array[num3++] = 0;
            // Internal attributes are 1 for files and 0 for directories. The low byte of the
            // external attributes is 0x10 for directories and 0x20 otherwise, followed by fixed
            // upper bytes.
            array[num3++] = ((byte)(this.IsDirectory ? 0 : 1));
            array[num3++] = 0;
            array[num3++] = ((byte)(this.IsDirectory ? 16 : 32));
            array[num3++] = 0;
            array[num3++] = 182;
            array[num3++] = 129;
            // Holds 0xFFFFFFFF when the real offset goes into the Zip64 extra.
            ArrayCopy.Write(array, num3, (uint)((!ZipArchiveBase.ZipEntryRecord.useZip64 && this.localHeaderOffset < 4294967295L) ? this.localHeaderOffset : 4294967295L));
            num3 += 4;

            string value = this.fileName;
            int num4 = value.Length;
            // Name bytes come from headerBuffer, one byte per char, as WriteLocalHeader stored
            // them.
            ArrayCopy.Copy(this.headerBuffer, 30, array, num3, num4);
            num3 += num4;
            if (flag)
            {
                ArrayCopy.Write(array, num3, (ushort)1);
                ArrayCopy.Write(array, num3 + 2, (ushort)num);
                num3 += 4;
                if (ZipArchiveBase.ZipEntryRecord.useZip64 || this.uncompressedSize >= 4294967295L)
                {
                    ArrayCopy.Write(array, num3, this.uncompressedSize);
                    num3 += 8;
                }

                if (ZipArchiveBase.ZipEntryRecord.useZip64 || this.compressedSize >= 4294967295L)
                {
                    ArrayCopy.Write(array, num3, this.compressedSize);
                    num3 += 8;
                }

                if (ZipArchiveBase.ZipEntryRecord.useZip64 || this.localHeaderOffset >= 4294967295L)
                {
                    ArrayCopy.Write(array, num3, this.localHeaderOffset);
                    num3 += 8;
                }
            }

            output.Write(array, 0, num3);
        }

        /// <summary>
        /// Whether the central record needs a Zip64 extra. Unlike the local header, this also
        /// counts the header offset.
        /// </summary>
        private bool RequiresZip64
        {
            get
            {
                return ZipArchiveBase.ZipEntryRecord.useZip64 || this.compressedSize >= 4294967295L || this.uncompressedSize >= 4294967295L || this.localHeaderOffset >= 4294967295L;
            }
        }

        /// <summary>
        /// Size of the Zip64 extra's data, not counting its 4-byte id and size header. Only the
        /// local header uses the useZip64 value of 16; in every other case each size at or above
        /// 0xFFFFFFFF adds 8. The offset is not counted because the local header has no offset
        /// field.
        /// </summary>
        private int GetZip64ExtraSize(bool forLocalHeader)
        {
            int num = 0;
            if (ZipArchiveBase.ZipEntryRecord.useZip64 && forLocalHeader)
            {
                num = 16;
            }
            else
            {
                if (this.compressedSize >= 4294967295L)
                {
                    num += 8;
                }

                if (this.uncompressedSize >= 4294967295L)
                {
                    num += 8;
                }
            }

            return num;
        }

        /// <summary>
        /// Full local header length: 30 + name length, plus 4 + extraSize when there is an extra.
        /// Example: "xl/workbook.xml" gives 45 bytes, or 65 for the complete header under useZip64.
        /// </summary>
        private int GetLocalHeaderSize(bool forLocalHeader, out int extraSize)
        {
            int num = 30 + this.fileName.Length;
            extraSize = this.GetZip64ExtraSize(forLocalHeader);
            if (0 != extraSize)
            {
                num += 4 + extraSize;
            }

            return num;
        }

        /// <summary>
        /// Writes the local header at output's current position and stores that position in
        /// localHeaderOffset. With complete false no fields are filled, so the written bytes are
        /// the buffer's contents; on the first call that is a new zero buffer sized as a header
        /// without extra. With complete true it fills signature, version, flags, method, time and
        /// date, CRC, sizes, name and any Zip64 extra.
        /// </summary>
        private void WriteLocalHeader(System.IO.Stream output, bool complete)
        {
            this.localHeaderOffset = output.Position;
            int num2;
            int num = this.GetLocalHeaderSize(complete, out num2);
            bool flag = num2 != 0;
            if (null == this.headerBuffer || this.headerBuffer.Length < num)
            {
                this.headerBuffer = new byte[num];
                this.headerLength = num;
            }

            byte[] array = this.headerBuffer;
            if (complete)
            {
                int num3 = 0;
                ZipArchiveBase.WriteUInt32(array, num3, 67324752);
                num3 += 4;
                // Version needed is 45 when Zip64 data or a large offset is involved, and 20
                // otherwise.
                ushort num4 = (ushort)((flag || this.localHeaderOffset >= 4294967295L) ? 45 : 20);
                array[num3++] = (byte)num4;
                array[num3++] = (byte)(num4 >> 8);

                // Flags are 0, so bit 3 is clear and readers check CRC and sizes against the
                // central record.
                ushort num5 = 0;
                array[num3++] = (byte)num5;
                array[num3++] = (byte)(num5 >> 8);
                array[num3++] = (byte)this.Method;
                array[num3++] = (byte)((ushort)this.Method >> 8);
                // The time bytes are 0 and the date field gets fixed bytes, so every entry has the
                // same timestamp.
                array[num3++] = 0;
                array[num3++] = 0;
                array[num3++] = 33;
                array[num3++] = 0;
                array[num3++] = (byte)(this.crc & 255u);
                array[num3++] = (byte)((this.crc & 65280u) >> 8);
                array[num3++] = (byte)((this.crc & 16711680u) >> 16);
                array[num3++] = (byte)((this.crc & 4278190080u) >> 24);
                // Sizes go at header offsets 18 and 22; 0xFFFFFFFF marks a value moved into the
                // extra.
                ArrayCopy.Write(array, num3, (ZipArchiveBase.ZipEntryRecord.useZip64 || this.compressedSize >= 4294967295L) ? 4294967295u : ((uint)this.compressedSize));
                ArrayCopy.Write(array, num3 + 4, (ZipArchiveBase.ZipEntryRecord.useZip64 || this.uncompressedSize >= 4294967295L) ? 4294967295u : ((uint)this.uncompressedSize));
                num3 += 8;
                string value = this.fileName;
                ushort num6 = (ushort)value.Length;
                array[num3++] = (byte)(num6 & 255);
                array[num3++] = (byte)((num6 & 65280) >> 8);
                // Extra length includes the 4-byte id and size header. Only the low byte is
                // written, which is enough for the largest value, 20.
                array[num3++] = ((byte)((num2 != 0) ? (num2 + 4) : 0));
                array[num3++] = 0;
                // Each char is cut to its low byte, matching the one-char-per-byte reading in
                // ReadFixedString.
                for (int i = 0; i < value.Length; i++)
                {
                    array[num3] = (byte)value[i];
                    num3++;
                }

                if (flag)
                {
                    array[num3++] = 1;
                    array[num3++] = 0;
                    array[num3++] = ((byte)num2);
                    array[num3++] = 0;
                    // Uncompressed size comes before compressed size, the order ReadExtraFields
                    // expects.
                    if (ZipArchiveBase.ZipEntryRecord.useZip64 || this.uncompressedSize >= 4294967295L)
                    {
                        array[num3++] = (byte)(this.uncompressedSize & 255L);
                        array[num3++] = (byte)((this.uncompressedSize & 65280L) >> 8);
                        array[num3++] = (byte)((this.uncompressedSize & 16711680L) >> 16);
                        array[num3++] = (byte)((this.uncompressedSize & 4278190080L) >> 24);
                        array[num3++] = (byte)((this.uncompressedSize & 1095216660480L) >> 32);
                        array[num3++] = (byte)((this.uncompressedSize & 280375465082880L) >> 40);
                        array[num3++] = (byte)((this.uncompressedSize & 71776119061217280L) >> 48);
                        array[num3++] = (byte)((this.uncompressedSize & -72057594037927936L) >> 56);
                    }

                    if (ZipArchiveBase.ZipEntryRecord.useZip64 || this.compressedSize >= 4294967295L)
                    {
                        array[num3++] = (byte)(this.compressedSize & 255L);
                        array[num3++] = (byte)((this.compressedSize & 65280L) >> 8);
                        array[num3++] = (byte)((this.compressedSize & 16711680L) >> 16);
                        array[num3++] = (byte)((this.compressedSize & 4278190080L) >> 24);
                        array[num3++] = (byte)((this.compressedSize & 1095216660480L) >> 32);
                        array[num3++] = (byte)((this.compressedSize & 280375465082880L) >> 40);
                        array[num3++] = (byte)((this.compressedSize & 71776119061217280L) >> 48);
                        array[num3++] = (byte)((this.compressedSize & -72057594037927936L) >> 56);
                    }
                }
            }

            // Writes num bytes, which can be fewer than headerBuffer.Length when a larger earlier
            // buffer is reused.
            output.Write(array, 0, num);
        }

        internal enum EntrySource {
            Unset = 0,
            FromStream = 1,
            FromArchive = 2,
        }
    }

    /// <summary>
    /// Values match the ZIP method field. Readers cast raw field values, so other numbers can
    /// appear.
    /// </summary>
    internal enum CompressionMethod : ushort {
        Stored = 0,
        Deflated = 8,
    }
}
