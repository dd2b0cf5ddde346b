/// <summary>
/// Decodes raw deflate data read from an underlying stream.
/// </summary>
internal class Inflater : System.IDisposable
{
    // Table lengths
    private const int BITS = 15;
    private const int HEADER_TABLE_SIZE = 19;
    private const int LITERAL_TABLE_SIZE = 286;
    private const int DIST_TABLE_SIZE = 30;
    private const int CODE_LENGTHS_SIZE = 316;
    private const int STATIC_LITERAL_TABLE_SIZE = 288;

    private static readonly short[] lengthTable = { 3, 4, 5, 6, 7, 8, 9, 10, 11, 13, 15, 17, 19,
                        23, 27, 31, 35, 43, 51, 59, 67, 83, 99, 115, 131, 163, 195,
                        227, 258 };
    private static readonly short[] lengthExtra = { 0, 0, 0, 0, 0, 0, 0, 0, 1, 1, 1, 1, 2, 2, 2,
                        2, 3, 3, 3, 3, 4, 4, 4, 4, 5, 5, 5, 5, 0 };
    private static readonly short[] distOffset = { 1, 2, 3, 4, 5, 7, 9, 13, 17, 25, 33, 49, 65,
                        97, 129, 193, 257, 385, 513, 769, 1025, 1537, 2049, 3073,
                        4097, 6145, 8193, 12289, 16385, 24577 };
    private static readonly short[] distExtra = { 0, 0, 0, 0, 1, 1, 2, 2, 3, 3, 4, 4, 5, 5, 6, 6, 7,
                        7, 8, 8, 9, 9, 10, 10, 11, 11, 12, 12, 13, 13 };

    // Order in which the code length code lengths are stored
    private static readonly short[] codeOrder = { 16, 17, 18, 0, 8, 7, 9, 6, 10, 5, 11, 4, 12, 3,
                        13, 2, 14, 1, 15 };

    // Static members
    private static HuffmanTree staticLiteralLengthTable;
    private static HuffmanTree staticDistTable;

    // Code lengths, counts and symbols for the dynamic trees
    private short[] codeLengths = new short[CODE_LENGTHS_SIZE];
    private short[] literalCounts = new short[BITS + 1];
    private short[] literalSymbols = new short[LITERAL_TABLE_SIZE];
    private short[] distCounts = new short[BITS + 1];
    private short[] distSymbols = new short[DIST_TABLE_SIZE];

    // Huffman Stuff
    private HuffmanTree literalTreeTable;
    private HuffmanTree distTreeTable;

    // State of inflater
    private InputBuffer input;
    private InflaterState mode;
    private bool finalBlock;

    // Used with STORED mode
    private int storedBytesLeft;

    // Read the header of a stored block
    private void readBlockHeader()
    {
        // Align the stream at a byte boundary
        this.input.bitBuffer = 0;
        this.input.bitCount = 0;

        // Read the length and 1's complement of the length
        int storedLen = this.input.ReadByte();
        storedLen |= (this.input.ReadByte() << 8);

        // The second pair of bytes must be the one's complement of the length. For example, length
        // 0x0005 must be followed by 0xFA, 0xFF.
        if (this.input.ReadByte() != (~storedLen & 0xff) || this.input.ReadByte() != ((~storedLen >> 8) & 0xff))
        {
            this.input.ThrowInvalidData();
        }

        // Set the stored bytes left
        this.storedBytesLeft = storedLen;
    }

    private void generateTrees(ref HuffmanTree literal, short[] lengths, int offset, int index)
    {
        int i;

        // offs table is used to point at the correct place in the table
        short[] offs = new short[BITS + 1];

        // Clear all counts
        for (i = 0; i <= BITS; i++)
        {
            literal.counts[i] = 0;
        }

        // Set the count for all lengths
        for (i = 0; i < index; i++)
        {
            // Length-zero entries are counted in counts[0], but decoding starts at counts[1], so
            // unused symbols never get a code.
            literal.counts[lengths[offset + i]]++;
        }

        // Fill the array zeroing out 0 entries
        for (i = 1; i < BITS; i++)
        {
            // offs[len] holds the first slot in symbols for codes of that length, which are
            // canonical codes sorted by length. For example, counts of 0,2,3 for lengths 1..3 give
            // offs[2]=0 and offs[3]=2.
            offs[i + 1] = (short)(offs[i] + literal.counts[i]);
        }

        for (i = 0; i < index; i++)
        {
            if ((lengths[offset + i]) != 0)
            {
                literal.symbols[offs[lengths[offset + i]]++] = (short)i;
            }
        }
    }

    // Decode huffman coded data until enough bytes are available
    private void decodeHuffman(ref HuffmanTree literalTable, ref HuffmanTree distTable, int lengthCount)
    {
        // Decoding stops once enough bytes are waiting in the window or the block ends. The window
        // can therefore hold up to one match beyond the request.
        while (this.input.availableBytes < lengthCount)
        {
            int symbol = literalTable.DecodeSymbol(ref this.input);

            if (symbol < 256)
            {
                // literal
                this.input.WriteByte(symbol);
            }
            else if ((symbol -= 257) >= 0)
            {
                // length and distance pair
                if (symbol >= lengthTable.Length)
                {
                    this.input.ThrowInvalidData();
                }
                // Base length plus extra bits. For example, symbol 265 gives index 8, which is 11
                // plus 1 extra bit, so lengths 11..12.
                int len = lengthTable[symbol] + this.input.ReadBits(lengthExtra[symbol]);
                symbol = distTable.DecodeSymbol(ref this.input);
                if (symbol >= distOffset.Length)
                {
                    this.input.ThrowInvalidData();
                }
                int dist = distOffset[symbol] + this.input.ReadBits(distExtra[symbol]);
                this.input.CopyMatch(dist, len);
            }
            else
            {
                // End of block
                this.mode = InflaterState.ReadHeader;
                return;
            }
        }
    }

    // Statically creates the (literal) and (distTable) tables
    static Inflater()
    {
        staticLiteralLengthTable = new HuffmanTree(new short[BITS + 1], new short[STATIC_LITERAL_TABLE_SIZE]);
        staticDistTable = new HuffmanTree(new short[BITS + 1], new short[DIST_TABLE_SIZE]);

        // Build the code length tree table
        short[] codeLengths = new short[STATIC_LITERAL_TABLE_SIZE];
        int j = 0;
        while (j < 144)
        {
            codeLengths[j++] = 8;
        }
        while (j < 256)
        {
            codeLengths[j++] = 9;
        }
        while (j < 280)
        {
            codeLengths[j++] = 7;
        }
        while (j < STATIC_LITERAL_TABLE_SIZE)
        {
            codeLengths[j++] = 8;
        }

        // Create the static tree based on the lengths
        // Create an inflater object!
        Inflater inflater = new Inflater();
        inflater.generateTrees(
            ref staticLiteralLengthTable,
            codeLengths,
            0,
            STATIC_LITERAL_TABLE_SIZE);

        // Build the static distance tree table
        j = 0;
        while (j < DIST_TABLE_SIZE)
        {
            codeLengths[j++] = 5;
        }

        // Create the static tree based on the lengths
        inflater.generateTrees(
            ref staticDistTable,
            codeLengths,
            0,
            DIST_TABLE_SIZE);
    }

    internal Inflater()
    {
    }

    /// <summary>
    /// Creates an inflater that reads compressed data from a stream.
    /// </summary>
    /// <param name="baseStream">The stream holding the compressed data</param>
    /// <param name="uncompressedLength">The number of bytes after decompression, or a negative value if unknown</param>
    /// <param name="compressedLength">The number of bytes used by this compressed file, or a negative value if unknown</param>
    /// <remarks>
    /// Call Inflate to decode a pre-determined number of bytes.
    /// </remarks>
    internal Inflater(System.IO.Stream baseStream, long uncompressedLength, long compressedLength)
        : this()
    {
        // The window is sized from the expected uncompressed length, capped at 65536 bytes. The
        // input buffer is sized from the compressed length, capped at 16384 bytes.
        this.input = new InputBuffer(baseStream, uncompressedLength, compressedLength);
        this.mode = InflaterState.ReadHeader;
    }

    // Read the next block header
    private void decodeFinal()
    {
        // The last block has been decoded
        if (this.finalBlock)
        {
            this.mode = InflaterState.Done;
            return;
        }

        this.finalBlock = (this.input.ReadBits(1) != 0);
        // Block types 0, 1 and 2 map directly onto Stored, StaticHuffman and DynamicHuffman. Type
        // 3 falls to the default case and is rejected.
        this.mode = (InflaterState)this.input.ReadBits(2);

        switch (this.mode)
        {
            case InflaterState.Stored:
                this.readBlockHeader();
                break;
            case InflaterState.DynamicHuffman:
                this.readHuffmanEncoding();
                break;
            case InflaterState.StaticHuffman:
                break;
            default:
                this.input.ThrowInvalidData();
                break;
        }
    }

    // Read Huffman Header
    // should be called from inside Inflate
    private void readHuffmanEncoding()
    {
        int i;

        // The dynamic trees reuse the same count and symbol arrays for every block. The literal
        // table first holds the code-length tree, which is later replaced.
        this.literalTreeTable = new HuffmanTree(this.literalCounts, this.literalSymbols);
        this.distTreeTable = new HuffmanTree(this.distCounts, this.distSymbols);

        // Load the length header, first 14 bits
        int literalLength = this.input.ReadBits(5) + 257;
        int distLength = this.input.ReadBits(5) + 1;
        int numCodeLen = this.input.ReadBits(4) + 4;

        // Throw an exception if we got incorrect lengths
        if (literalLength > LITERAL_TABLE_SIZE || distLength > DIST_TABLE_SIZE)
        {
            this.input.ThrowInvalidData();
        }

        // Load the initial weighting tree, and expand it
        for (i = 0; i < numCodeLen; i++)
        {
            this.codeLengths[codeOrder[i]] = (short)this.input.ReadBits(3);
        }

        // Code-length codes not sent in the header must be zero, so stale values from an earlier
        // block are not reused.
        for (; i < HEADER_TABLE_SIZE; i++)
        {
            this.codeLengths[codeOrder[i]] = 0;
        }

        this.generateTrees(ref this.literalTreeTable, this.codeLengths, 0, HEADER_TABLE_SIZE);

        // Read in the bit lengths to generate trees
        i = 0;
        while (i < literalLength + distLength)
        {
            int symbol = this.literalTreeTable.DecodeSymbol(ref this.input);

            if (symbol < 16)
            {
                this.codeLengths[i++] = (short)symbol;
                continue;
            }

            int bits;
            int repeat = 0;
            if (symbol == 16)
            {
                // Copy previous code length 3-6 times
                if (i == 0)
                {
                    this.input.ThrowInvalidData();
                }
                repeat = this.codeLengths[i - 1];
                bits = 3 + this.input.ReadBits(2);
            }
            else if (symbol == 17)
            {
                // Repeat '0' 3 - 10 times
                bits = 3 + this.input.ReadBits(3);
            }
            else
            {
                // Repeat '0' 11 - 138 times
                bits = 11 + this.input.ReadBits(7);
            }

            // Copy symbol, repeat times.
            if ((i + bits) > (literalLength + distLength))
            {
                this.input.ThrowInvalidData();
            }

            while (bits-- != 0)
            {
                this.codeLengths[i++] = (short)repeat;
            }
        }

        // Generate the two Huffman Trees
        this.generateTrees(
            ref this.literalTreeTable,
            this.codeLengths,
            0,
            literalLength);
        this.generateTrees(
            ref this.distTreeTable,
            this.codeLengths,
            literalLength,
            distLength);
    }

    public void Dispose()
    {
    }

    internal int Inflate(byte[] buffer, int offset, int count)
    {
        byte[] myBuffer;
        int currentOffset;
        int numberBytesToDo;

        // Set initial values
        myBuffer = buffer;
        currentOffset = offset;
        numberBytesToDo = count;

        // Repeat!
        while (true)
        {
            // We will work with 32k chunks at most
            int walkBytes = System.Math.Min(InputBuffer.WindowSize, numberBytesToDo);

            switch (this.mode)
            {
                case InflaterState.DynamicHuffman:
                    {
                        // Decode the data
                        this.decodeHuffman(ref this.literalTreeTable, ref this.distTreeTable, walkBytes);
                        break;
                    }
                case InflaterState.StaticHuffman:
                    {
                        // Decode the data
                        this.decodeHuffman(ref staticLiteralLengthTable, ref staticDistTable, walkBytes);
                        break;
                    }
                case InflaterState.Stored:
                    {
                        // Read bytes from the stream
                        this.inflateStored(walkBytes);
                        break;
                    }
                case InflaterState.ReadHeader:
                    {
                        // Read the next block header and decode again
                        this.decodeFinal();
                        continue;
                    }
                case InflaterState.Done:
                    {
                        // Once we enter the finished state we will NEVER exit.
                        return currentOffset - offset;
                    }
            }

            // Copy from sliding window, and increment sliding window offset, update count
            int copiedBytes = this.input.CopyOutput(myBuffer, currentOffset, numberBytesToDo);

            numberBytesToDo -= copiedBytes;		// Number copied to the buffer
            currentOffset += copiedBytes;		// Current offset

            if (numberBytesToDo == 0)
            {
                break;
            }
            else
            {
                continue;
            }
        }

        return currentOffset - offset;
    }

    // Copy bytes of a stored block into the sliding window
    private void inflateStored(int walkBytes)
    {
        // Iterate while we need more bytes
        while (this.input.availableBytes < walkBytes)
        {
            // Do we have bytes to read?
            if (this.storedBytesLeft == 0)
            {
                this.mode = InflaterState.ReadHeader;
                return;
            }

            this.input.WriteByte(this.input.ReadByte());
            this.storedBytesLeft--;
        }
    }

    private struct InputBuffer
    {
        internal const int WindowSize = 32768;
        private const int MaxWindowBufferSize = 65536;
        private const int InputBufferSize = 16384;
        internal const string InvalidDataMessage = "Invalid compressed data.";

        // Sliding window of decoded bytes
        private byte[] window;
        private int writePosition;
        private int readPosition;
        internal int availableBytes;
        private int filledBytes;

        // Compressed input
        private System.IO.Stream stream;
        private byte[] inputBuffer;
        private int inputPosition;
        private int inputEnd;

        // Bits not consumed yet
        internal int bitBuffer;
        internal int bitCount;

        internal InputBuffer(System.IO.Stream stream, long uncompressedLength, long compressedLength)
        {
            this.writePosition = this.readPosition = this.bitBuffer = this.bitCount = this.availableBytes = this.filledBytes = 0;

            int windowLength = MaxWindowBufferSize;
            if (uncompressedLength >= 0L && uncompressedLength < MaxWindowBufferSize)
            {
                windowLength = (int)uncompressedLength;
            }
            this.window = new byte[windowLength];
            this.stream = stream;

            int inputLength = InputBufferSize;
            if (compressedLength >= 0L && compressedLength < InputBufferSize)
            {
                inputLength = (int)compressedLength;
            }
            this.inputBuffer = new byte[inputLength];
            this.inputPosition = 0;
            this.inputEnd = 0;
        }

        // Copy decoded bytes from the sliding window to the buffer
        internal int CopyOutput(byte[] buffer, int offset, int count)
        {
            int copied = 0;
            do
            {
                int length = System.Math.Min(this.availableBytes, count - copied);
                // A copy is split at the end of the window because the window wraps around. For
                // example, a 10-byte read starting 4 bytes before the end copies 4 bytes, then 6.
                if (length > this.window.Length - this.readPosition)
                {
                    length = this.window.Length - this.readPosition;
                }
                System.Buffer.BlockCopy(this.window, this.readPosition, buffer, offset + copied, length);
                this.readPosition += length;
                if (this.readPosition == this.window.Length)
                {
                    this.readPosition = 0;
                }
                this.availableBytes -= length;
                copied += length;
            } while (copied != count && this.availableBytes != 0);
            return copied;
        }

        internal int ReadByte()
        {
            if (this.inputPosition == this.inputEnd)
            {
                // Running out of compressed input in the middle of the data throws, rather than
                // returning partial bits.
                this.inputEnd = this.stream.Read(this.inputBuffer, 0, this.inputBuffer.Length);
                if (this.inputEnd == 0)
                {
                    throw new System.IO.EndOfStreamException();
                }
                this.inputPosition = 0;
            }
            return this.inputBuffer[this.inputPosition++];
        }

        internal int ReadBits(int count)
        {
            int bits = this.bitBuffer;
            int available = this.bitCount;
            for (; available < count; available += 8)
            {
                // New bytes are placed above the bits already held, least significant bit first,
                // as deflate requires.
                bits |= this.ReadByte() << available;
            }
            this.bitBuffer = bits >> count;
            this.bitCount = available - count;
            return bits & ((1 << count) - 1);
        }

        // Copy an earlier part of the sliding window to its end
        internal void CopyMatch(int distance, int length)
        {
            // A match may reach back only into bytes already written. It also must not overwrite
            // decoded bytes the caller has not yet copied out. For example, with a 65536-byte
            // window and 60000 unread bytes, the longest match allowed is 5536.
            if (distance <= 0 || distance > this.filledBytes || length > this.window.Length - this.availableBytes)
            {
                this.ThrowInvalidData();
            }

            int source = this.writePosition - distance;
            byte[] buffer = this.window;
            if (source < 0)
            {
                source += buffer.Length;
            }

            while (length != 0)
            {
                // When the distance is shorter than the length, the source overlaps the bytes
                // being written. Copying at most distance bytes per step repeats the pattern. For
                // example, distance 1 with length 5 repeats one byte five times.
                int chunk = System.Math.Min(distance, length);
                if (chunk > buffer.Length - this.writePosition)
                {
                    chunk = buffer.Length - this.writePosition;
                }
                if (chunk > buffer.Length - source)
                {
                    chunk = buffer.Length - source;
                }
                System.Buffer.BlockCopy(buffer, source, buffer, this.writePosition, chunk);
                this.availableBytes += chunk;
                this.filledBytes = System.Math.Min(buffer.Length, this.filledBytes + chunk);
                if ((this.writePosition += chunk) == buffer.Length)
                {
                    this.writePosition = 0;
                }
                if ((source += chunk) == buffer.Length)
                {
                    source = 0;
                }
                length -= chunk;
            }
        }

        internal void WriteByte(int value)
        {
            // A write never overwrites bytes still waiting to be copied out.
            if (this.availableBytes >= this.window.Length)
            {
                this.ThrowInvalidData();
            }

            this.window[this.writePosition] = (byte)value;
            // filledBytes stops at the window length and limits how far back a match distance may
            // reach.
            if (this.filledBytes < this.window.Length)
            {
                this.filledBytes++;
            }
            if (++this.writePosition == this.window.Length)
            {
                this.writePosition = 0;
            }
            this.availableBytes++;
        }

        internal void ThrowInvalidData()
        {
            throw new System.IO.IOException(InvalidDataMessage);
        }
    }

    private struct HuffmanTree
    {
        internal readonly short[] counts;
        internal readonly short[] symbols;

        internal HuffmanTree(short[] counts, short[] symbols)
        {
            this.counts = counts;
            this.symbols = symbols;
        }

        internal int DecodeSymbol(ref InputBuffer input)
        {
            int bits = input.bitBuffer;
            int bitsLeft = input.bitCount;
            if (bitsLeft == 0)
            {
                bits = input.ReadByte();
                bitsLeft = 8;
            }

            int code = bits & 1;
            bits >>= 1;
            bitsLeft--;

            // Canonical decoding reads one bit at a time. It compares the code with the first code
            // of each length and uses counts to index into symbols.
            short[] countTable = this.counts;
            int count = countTable[1];
            if (code < count)
            {
                input.bitBuffer = bits;
                input.bitCount = bitsLeft;
                return this.symbols[code];
            }

            int index = count;
            int first = count << 1;
            code <<= 1;
            int length = 1;

            while (true)
            {
                if (bitsLeft == 0)
                {
                    // Codes are at most BITS long
                    bitsLeft = BITS - length;
                    if (bitsLeft == 0)
                    {
                        break;
                    }
                    bits = input.ReadByte();
                    if (bitsLeft > 8)
                    {
                        bitsLeft = 8;
                    }
                }

                code |= bits & 1;
                bits >>= 1;
                count = countTable[++length];
                if (code < first + count)
                {
                    input.bitBuffer = bits;
                    // Leftover bits are taken modulo 8 because the code path only ever holds bits
                    // from the last byte read. A code that spans bytes leaves 8 minus the bits
                    // used from that byte.
                    input.bitCount = (input.bitCount - length) & 7;
                    return this.symbols[index + (code - first)];
                }

                index += count;
                first = (first + count) << 1;
                code <<= 1;
                bitsLeft--;
            }

            throw new System.IO.IOException(InputBuffer.InvalidDataMessage);
        }
    }

    private enum InflaterState
    {
        Stored = 0,
        StaticHuffman = 1,
        DynamicHuffman = 2,
        ReadHeader = 3,
        Done = 4,
    }
}
