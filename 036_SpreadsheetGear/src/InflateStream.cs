/*
 * Wraps a stream of raw deflate data so that reads return the decompressed bytes, using either the
 * managed Inflater or the framework's DeflateStream depending on a static switch. The constructor
 * is private, so instances come only from the two factory methods. Read passes each request to
 * Inflater.Inflate and adds the returned count to a running position. Close disposes the inflater
 * and closes the base stream unless keepOpen was set. Length is reported only when a non-negative
 * uncompressed length was supplied.
 */
using System;

// Read-only stream that inflates deflate compressed data
internal class InflateStream : System.IO.Stream
{
    // Bytes and streams
    private System.IO.Stream compressedStream;
    #region fields
    private bool keepOpen;// Keep the stream open
    private Inflater inflater;
    private long length;
    private long position;
    #endregion

    // Selects the managed inflater instead of the framework's DeflateStream
    internal static bool UseManagedInflater = true;

    /// <summary>
    /// When the managed inflater is off, the framework stream is returned and both lengths are
    /// ignored. When it is on, Inflater uses them to size its buffers. The window is min(length,
    /// 65536) bytes and the input buffer is min(compressedLength, 16384) bytes; a negative value
    /// gives the full size, so a length of 1000 gives a 1000-byte window.
    /// </summary>
    internal static System.IO.Stream CreateInflateStream(System.IO.Stream baseStream, bool keepOpen, long length, long compressedLength)
    {
        if (!UseManagedInflater)
        {
            return new System.IO.Compression.DeflateStream(baseStream, System.IO.Compression.CompressionMode.Decompress, keepOpen);
        }
        return new InflateStream(baseStream, keepOpen, length, compressedLength);
    }

    /// <summary>
    /// Differs from CreateInflateStream only in the framework branch, which returns a wrapper that
    /// reports Length and Position.
    /// </summary>
    internal static System.IO.Stream CreateSeekableInflateStream(System.IO.Stream baseStream, bool keepOpen, long length, long compressedLength)
    {
        if (!UseManagedInflater)
        {
            return new PositionTrackingDeflateStream(baseStream, keepOpen, length);
        }
        return new InflateStream(baseStream, keepOpen, length, compressedLength);
    }

    private InflateStream(System.IO.Stream compressedStream, bool keepOpen, long length, long compressedLength)
        : base()
    {
        this.compressedStream = compressedStream;
        this.keepOpen = keepOpen;
        this.length = length;

        // The inflater reads compressedStream itself, in chunks of up to the input buffer size, so
        // the base stream can be read past the bytes already decoded.
        this.inflater = new Inflater(compressedStream, length, compressedLength);
    }

    public override long Seek(long offset, System.IO.SeekOrigin origin)
    {
        throw new NotSupportedException();
    }

    public override void Close()
    {
        // Close inflator
        if (this.inflater != null)
        {
            this.inflater.Dispose();
            // Clearing the field makes a repeated Close skip the dispose.
            this.inflater = null;
        }

        // Close the input stream if it is to be closed
        if (!this.keepOpen)
        {
            compressedStream.Close();
        }
    }

    public override void Flush()
    {
    }

    public override void SetLength(long value)
    {
        throw new NotSupportedException();
    }

    // Stream Properties
    public override bool CanRead { get { return true; } }
    public override bool CanWrite { get { return false; } }
    public override bool CanSeek { get { return this.length >= 0; } }

    public override long Length
    {
        get
        {
            // A negative length means the uncompressed size is unknown, the same convention
            // Inflater uses.
            if (this.length >= 0)
            {
                return this.length;
            }
            throw new NotSupportedException();
        }
    }

    public override long Position
    {
        get
        {
            // Counts decompressed bytes handed out by Read, not bytes consumed from
            // compressedStream.
            return this.position;
        }
        set
        {
            throw new NotSupportedException();
        }
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
        int amountRead;

        // Use our inflater to read the data
        amountRead = this.inflater.Inflate(buffer, offset, count);
        // Inflate keeps decoding until count bytes are copied or the final block ends, so a short
        // result only happens at the end of the data. For example, asking for 100 bytes with 40
        // left returns 40, and the next call returns 0.
        this.position += amountRead;

        return amountRead;
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
        throw new NotSupportedException();
    }

    #region PositionTrackingDeflateStream class
    /// <summary>
    /// Adds a caller-supplied length and a running read position on top of DeflateStream, whose own
    /// Length and Position getters throw NotSupportedException.
    /// </summary>
    private class PositionTrackingDeflateStream : System.IO.Compression.DeflateStream
    {
        private long length;		// Length of the subfile
        private long position;

        #region internal PositionTrackingDeflateStream(System.IO.Stream stream, bool leaveOpen, long length)
        internal PositionTrackingDeflateStream(System.IO.Stream stream, bool leaveOpen, long length) : base(stream, System.IO.Compression.CompressionMode.Decompress, leaveOpen)
        {
            this.length = length;
        }
        #endregion

        #region public override bool CanSeek { get }
        public override bool CanSeek
        {
            get
            {
                return true;
            }
        }
        #endregion

        #region public override long Length { get }
        public override long Length
        {
            get
            {
                return this.length;
            }
        }
        #endregion

        #region public override long Position { get; set; }
        public override long Position
        {
            get
            {
                return this.position;
            }
            set
            {
                base.Position = value;
            }
        }
        #endregion

        #region public override int Read(byte[] buffer, int offset, int count)
        public override int Read(byte[] buffer, int offset, int count)
        {
            int Result;

            Result = base.Read(buffer, offset, count);
            // Advances by the bytes actually produced, which can be fewer than count.
            position += Result;
            return Result;
        }
        #endregion

        #region public override void Write(byte[] buffer, int offset, int count)
        public override void Write(byte[] buffer, int offset, int count)
        {
            base.Write(buffer, offset, count);
            position += count;
            if (position > this.length)
                this.length = position;
        }
        #endregion
    }
    #endregion
}
