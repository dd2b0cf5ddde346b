/*
 * Serializes a workbook set into a deflate-compressed stream of tagged records and rebuilds a set
 * from such a stream. Each record is a little-endian Int32 token, an Int32 payload byte count,
 * then the payload. The writer emits a flags record, then a Workbook record and a WorkbookName
 * record for each workbook, then an End record. The reader loops over records until End, opening
 * each Workbook payload into the held set and giving each name to the workbook opened most
 * recently, so a name record must follow its workbook. The Base64 methods wrap the byte-array
 * methods, and Dispose disposes the held set.
 */
namespace SpreadsheetGear.ComponentModel {
    using System;
    using System.Text;
    using System.IO;
    using SpreadsheetGear;

    internal class WorkbookSetContainer : IDisposable {

        /// <summary>
        /// The set being written or filled; Dispose releases it and clears the field, so a second
        /// Dispose does nothing.
        /// </summary>
        private IWorkbookSet _workbookSet;

        private enum Flags {
            None = 0x0000
        };

        /// <summary>
        /// Record tags written as the first Int32 of each record; the reader maps these numbers
        /// back, so changing them stops earlier saved data from reading correctly.
        /// </summary>
        private enum Token {
            Flags = 0x0000,
            Workbook = 0x0001,
            WorkbookName = 0x0002,
            End = 0x0003
        };

        internal WorkbookSetContainer(IWorkbookSet workbookSet) {
            this._workbookSet = workbookSet;
        }

        /// <summary>
        /// Starts from a new empty set from Factory and adds every workbook found in data.
        /// </summary>
        internal WorkbookSetContainer(byte[] data) {
            this._workbookSet = Factory.GetWorkbookSet();
            this.ReadFromMemory(data);
        }

        internal IWorkbookSet WorkbookSet {
            get {
                return this._workbookSet;
            }
            set {
                this._workbookSet = value;
            }
        }

        void IDisposable.Dispose() {
            if (this._workbookSet != null) {
                this._workbookSet.Dispose();
                this._workbookSet = null;
            }
        }

        internal void ReadFromMemory(byte[] data) {
            Stream deflateStream = StreamAdapter.CreateInflateStream(new MemoryStream(data), false, -1L, data.Length);
            IWorkbook workbook = null;
            StringBuilder workbookName = new StringBuilder();
            while (true) {
                // Every record header is a token then a payload byte count; unknown tokens are
                // skipped by that count, which keeps the reader aligned on the next header.
                Token token = (Token)ReadInt32(deflateStream);
                int cbData = ReadInt32(deflateStream);
                switch (token) {
                    case Token.Flags:
                        ReadInt32(deflateStream); // flags are read and ignored
                        break;
                    case Token.Workbook:
                        workbook = this._workbookSet.Workbooks.OpenFromMemory(ReadBytes(deflateStream, cbData));
                        break;
                    case Token.WorkbookName:
                        // Names are stored as two bytes per char, so a negative or odd length
                        // cannot be valid; for example "Book1.xlsx" has 10 chars and a length of
                        // 20.
                        if (cbData < 0 || (cbData & 1) != 0)
                            throw new FormatException();
                        workbookName.Length = 0;
                        while (cbData > 0) {
                            workbookName.Append(ReadChar(deflateStream));
                            cbData -= 2;
                        }
                        ((Workbook2)workbook).GetFileInfo().SetFullName(workbookName.ToString());
                        break;
                    case Token.End:
                        // The only way out of the loop; a stream that ends before End makes the
                        // byte readers throw EndOfStreamException.
                        return;
                    default:
                        ReadBytes(deflateStream, cbData); // for safety since other stuff can be added in the future
                        break;
                }
            }
        }

        internal void ReadFromBase64String(string base64) {
            this.ReadFromMemory(Convert.FromBase64String(base64));
        }

        internal byte[] SaveToMemory() {

            SerializationBuffer ms = new SerializationBuffer();
            Stream deflateStream = OutputStreams.CreateDeflateStream(ms);

            // Flags record: token 0, length 4, value 0, which is 12 bytes before compression.
            WriteInt32(deflateStream, (int)Token.Flags);
            WriteInt32(deflateStream, sizeof(int));
            WriteInt32(deflateStream, (int)Flags.None);

            for (int i = 0; i < this._workbookSet.Workbooks.Count; i++) {
                Workbook2 workbook = (Workbook2)this._workbookSet.Workbooks[i];

                SerializationBuffer workbookStream = new SerializationBuffer();
                Workbook2.WorkbookSnapshot workbookState = workbook.State;
                // A workbook with no save state gets default save options and no settings only for
                // this save; the finally restores the snapshot, so the workbook's state is the
                // same afterwards even if saving throws.
                if (WorkbookSaveState.AreEqual(workbookState.SaveState, null)) {
                    workbook.SetSaveOptions(DefaultSaveOptions.Default);
                    workbook.SetSaveSettings(null);
                }
                try {
                    // Saved into its own buffer first because its length must be written before
                    // its bytes.
                    workbook.SaveToStream(workbookStream, workbook.ToWriteSpreadsheetMLType);
                }
                finally {
                    workbook.State = workbookState;
                }
                WriteInt32(deflateStream, (int)Token.Workbook);
                WriteInt32(deflateStream, (int)workbookStream.Length);
                workbookStream.WriteTo(deflateStream, true);

                WriteInt32(deflateStream, (int)Token.WorkbookName);
                string workbookName = workbook.FullName;
                // The byte length is twice the char count, matching the reader's step of 2.
                WriteInt32(deflateStream, workbookName.Length * 2);
                for (int j = 0; j < workbookName.Length; j++)
                    WriteChar(deflateStream, workbookName[j]);
            }

            WriteInt32(deflateStream, (int)Token.End);
            WriteInt32(deflateStream, 0);
            // Closing flushes the compressor's remaining output into ms before its bytes are
            // taken.
            deflateStream.Close();

            return ms.ToArray();
        }

        internal string SaveToBase64String() {
            return Convert.ToBase64String(this.SaveToMemory());
        }

        /// <summary>
        /// Reads exactly count bytes in chunks of at most 81920, since Read may return fewer bytes
        /// than asked; a count of 0 returns an empty array, and a stream that runs short throws.
        /// </summary>
        private static byte[] ReadBytes(Stream deflateStream, int count) {
            if (count < 0)
                throw new FormatException();
            MemoryStream buffer = new MemoryStream();
            byte[] chunk = new byte[Math.Min(count, 81920)];
            int remaining = count;
            while (remaining > 0) {
                int read = deflateStream.Read(chunk, 0, Math.Min(remaining, chunk.Length));
                if (read <= 0)
                    throw new EndOfStreamException();
                buffer.Write(chunk, 0, read);
                remaining -= read;
            }
            return buffer.ToArray();
        }

        private static int ReadByteOrThrow(Stream stream) {
            int b = stream.ReadByte();
            if (b < 0)
                throw new EndOfStreamException();
            return b;
        }

        private static char ReadChar(Stream stream) {
            int i0 = ReadByteOrThrow(stream);
            int i1 = ReadByteOrThrow(stream);
            // Low byte first: the bytes 0x41, 0x00 give 'A'.
            return (char)((i0) | (i1 << 8));
        }

        private static int ReadInt32(Stream stream) {
            int i0 = ReadByteOrThrow(stream);
            int i1 = ReadByteOrThrow(stream);
            int i2 = ReadByteOrThrow(stream);
            int i3 = ReadByteOrThrow(stream);
            // Little-endian: the bytes 04 00 00 00 give 4; a top byte of 0x80 or more gives a
            // negative value, which ReadBytes rejects.
            return (i0) | (i1 << 8) | (i2 << 16) | (i3 << 24);
        }

        private static void WriteBytes(Stream stream, byte[] buffer) {
            stream.Write(buffer, 0, buffer.Length);
        }

        private static void WriteChar(Stream stream, char ch) {
            stream.WriteByte((byte)(ch & 0xFF));
            stream.WriteByte((byte)((ch >> 8) & 0xFF));
        }

        /// <summary>
        /// Writes the low byte first, mirroring ReadInt32.
        /// </summary>
        private static void WriteInt32(Stream stream, int i) {
            stream.WriteByte((byte)(i & 0xFF));
            stream.WriteByte((byte)((i >> 8) & 0xFF));
            stream.WriteByte((byte)((i >> 16) & 0xFF));
            stream.WriteByte((byte)((i >> 24) & 0xFF));
        }
    }
}
