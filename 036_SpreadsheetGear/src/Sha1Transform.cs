/// <summary>
/// Computes SHA-1 over 64-byte blocks and also runs an iterated hash chain over a 20-byte digest.
/// The five uint fields hold the running state. Reset loads the standard initial values and must
/// run before hashing starts. The base class feeds each full block to ProcessBlock and then calls
/// WriteDigest to emit the state as 20 big-endian bytes. ProcessBlocks is a one-block shortcut:
/// each iteration hashes a 4-byte counter followed by the previous 20-byte digest, starting from
/// the current fields. HashLastBlock takes that path only for a 20-byte buffer when iterating is
/// requested, and otherwise defers to the base class.
/// </summary>
internal class Sha1Transform : HashTransformBase
{
    /// <summary>
    /// Number of input bytes each ProcessBlock call consumes, matching the first argument passed to
    /// the base constructor.
    /// </summary>
    internal const int BlockLength = 64;
    /// <summary>
    /// Offset of the last byte of a block (64 - 1), which ProcessBlock uses when reading the
    /// sixteenth word.
    /// </summary>
    internal const int LastByteOffset = 63;
    /// <summary>
    /// Byte offset 20, where ProcessBlock starts reading word w5 (4 bytes per word × 5 preceding
    /// words).
    /// </summary>
    internal const int FifthWordOffset = 20;
    /// <summary>
    /// The five 32-bit chaining values. ProcessBlock adds into them, ProcessBlocks overwrites them,
    /// Reset sets them, Dispose zeroes them, and WriteDigest serializes them in order h0..h4.
    /// </summary>
    private uint h0;
    private uint h1;
    private uint h2;
    private uint h3;
    private uint h4;
    /// <summary>
    /// Passes 64 and 20 to the base class, which line up with BlockLength and the 20 bytes that
    /// WriteDigest writes.
    /// </summary>
    internal Sha1Transform()
        : base(64, 20)
    {
    }
    /// <summary>
    /// Runs iterations rounds of H = SHA-1(counter as 4 little-endian bytes || H), starting with H
    /// equal to the current fields and storing the final H back into them. Each 24-byte message
    /// fits in one padded block, so each iteration is a single compression from the initial values,
    /// with padding and length folded in as constants. The fields must already hold a digest when
    /// this is called. With iterations = 0 the loop is skipped and the fields keep their values.
    /// </summary>
    internal void ProcessBlocks(uint iterations)
    {
        // w1..w5 carry the previous digest into message words 1 to 5, which are bytes 4 to 23 of
        // the 24-byte message. At the end of each iteration they are overwritten with the new
        // digest.
        uint w1 = this.h0;
        uint w2 = this.h1;
        uint w3 = this.h2;
        uint w4 = this.h3;
        uint w5 = this.h4;
        // The counter stays below iterations, so it never wraps. Its value goes into the hash
        // input, so the order of iterations changes the result.
        for (uint counter = 0u; counter < iterations; counter++)
        {
            // Byte-swaps the counter, so its little-endian bytes land in big-endian word order.
            // For example, counter 1 gives w0 = 0x01000000 (message bytes 01 00 00 00), and
            // counter 0x0102 gives w0 = 0x02010000.
            uint w0 = (counter & 255u) << 24 | (counter & 65280u) << 8 | (counter & 16711680u) >> 8 | (counter & 4278190080u) >> 24;
            // Each iteration restarts from the same initial values that Reset loads, because each
            // iteration hashes a fresh one-block message rather than continuing a stream.
            uint v0 = 1732584193u;
            uint v1 = 4023233417u;
            uint v2 = 2562383102u;
            uint v3 = 271733878u;
            uint v4 = 3285377520u;
            // Each step adds f(b,c,d) + W + K + rotl(a,5) into one variable, then rotates another
            // left by 30. The roles of v0..v4 shift by one position per step instead of moving
            // values around, so the statement order must be kept exactly. The additions depend on
            // unchecked uint wraparound modulo 2^32.
            v4 += (v1 & (v2 ^ v3) ^ v3) + w0 + 1518500249u + (v0 << 5 | v0 >> 27);
            // The 30-bit left rotation of b is part of each step. It is written as a shift pair
            // because C# has no rotate operator for uint.
            v1 = v1 << 30 | v1 >> 2;
            v3 += (v0 & (v1 ^ v2) ^ v2) + w1 + 1518500249u + (v4 << 5 | v4 >> 27);
            v0 = v0 << 30 | v0 >> 2;
            v2 += (v4 & (v0 ^ v1) ^ v1) + w2 + 1518500249u + (v3 << 5 | v3 >> 27);
            v4 = v4 << 30 | v4 >> 2;
            v1 += (v3 & (v4 ^ v0) ^ v0) + w3 + 1518500249u + (v2 << 5 | v2 >> 27);
            v3 = v3 << 30 | v3 >> 2;
            v0 += (v2 & (v3 ^ v4) ^ v4) + w4 + 1518500249u + (v1 << 5 | v1 >> 27);
            v2 = v2 << 30 | v2 >> 2;
            v4 += (v1 & (v2 ^ v3) ^ v3) + w5 + 1518500249u + (v0 << 5 | v0 >> 27);
            v1 = v1 << 30 | v1 >> 2;
            // Message word 6 is the constant 0x80000000, which is the padding bit placed right
            // after the 24 message bytes.
            v3 += (v0 & (v1 ^ v2) ^ v2) + 2147483648u + 1518500249u + (v4 << 5 | v4 >> 27);
            v0 = v0 << 30 | v0 >> 2;
            // Message words 7 to 14 are zero in this fixed layout, so these steps omit the W term
            // entirely.
            v2 += (v4 & (v0 ^ v1) ^ v1) + 1518500249u + (v3 << 5 | v3 >> 27);
            v4 = v4 << 30 | v4 >> 2;
            v1 += (v3 & (v4 ^ v0) ^ v0) + 1518500249u + (v2 << 5 | v2 >> 27);
            v3 = v3 << 30 | v3 >> 2;
            v0 += (v2 & (v3 ^ v4) ^ v4) + 1518500249u + (v1 << 5 | v1 >> 27);
            v2 = v2 << 30 | v2 >> 2;
            v4 += (v1 & (v2 ^ v3) ^ v3) + 1518500249u + (v0 << 5 | v0 >> 27);
            v1 = v1 << 30 | v1 >> 2;
            v3 += (v0 & (v1 ^ v2) ^ v2) + 1518500249u + (v4 << 5 | v4 >> 27);
            v0 = v0 << 30 | v0 >> 2;
            v2 += (v4 & (v0 ^ v1) ^ v1) + 1518500249u + (v3 << 5 | v3 >> 27);
            v4 = v4 << 30 | v4 >> 2;
            v1 += (v3 & (v4 ^ v0) ^ v0) + 1518500249u + (v2 << 5 | v2 >> 27);
            v3 = v3 << 30 | v3 >> 2;
            v0 += (v2 & (v3 ^ v4) ^ v4) + 1518500249u + (v1 << 5 | v1 >> 27);
            v2 = v2 << 30 | v2 >> 2;
            // The final block word is 192, the message length in bits (24 bytes × 8). This is the
            // value the length field of the padding holds.
            v4 += (v1 & (v2 ^ v3) ^ v3) + 192u + 1518500249u + (v0 << 5 | v0 >> 27);
            v1 = v1 << 30 | v1 >> 2;
            // The schedule is expanded in place: W[i] = rotl(W[i-3] ^ W[i-8] ^ W[i-14] ^ W[i-16],
            // 1). Terms that are known zeros are written as 0 and constant words are written out.
            // For this word, W[13] and W[8] are zero, leaving w2 ^ w0.
            uint temp = 0u ^ w2 ^ w0;
            v3 += (v0 & (v1 ^ v2) ^ v2) + (w0 = temp << 1 | temp >> 31) + 1518500249u + (v4 << 5 | v4 >> 27);
            v0 = v0 << 30 | v0 >> 2;
            temp = 0u ^ w3 ^ w1;
            v2 += (v4 & (v0 ^ v1) ^ v1) + (w1 = temp << 1 | temp >> 31) + 1518500249u + (v3 << 5 | v3 >> 27);
            v4 = v4 << 30 | v4 >> 2;
            // Here W[15] = 192 enters the expansion for the new word 2, along with the current w4
            // and w2.
            temp = 192u ^ w4 ^ w2;
            v1 += (v3 & (v4 ^ v0) ^ v0) + (w2 = temp << 1 | temp >> 31) + 1518500249u + (v2 << 5 | v2 >> 27);
            v3 = v3 << 30 | v3 >> 2;
            temp = w0 ^ 0u ^ w5 ^ w3;
            v0 += (v2 & (v3 ^ v4) ^ v4) + (w3 = temp << 1 | temp >> 31) + 1518500249u + (v1 << 5 | v1 >> 27);
            v2 = v2 << 30 | v2 >> 2;
            temp = w1 ^ 0u ^ 2147483648u ^ w4;
            // From this step on, f is the parity b ^ c ^ d with a different additive constant. The
            // expanded words start to reuse w4 and w5 as rolling slots.
            v4 += (v1 ^ v2 ^ v3) + (w4 = temp << 1 | temp >> 31) + 1859775393u + (v0 << 5 | v0 >> 27);
            v1 = v1 << 30 | v1 >> 2;
            temp = w2 ^ 0u ^ 0u ^ w5;
            v3 += (v0 ^ v1 ^ v2) + (w5 = temp << 1 | temp >> 31) + 1859775393u + (v4 << 5 | v4 >> 27);
            v0 = v0 << 30 | v0 >> 2;
            // W[6] = 0x80000000 still enters the expansion here, since the schedule reaches back
            // 16 words. From this point the schedule needs new locals w6..w15, which act as a
            // 16-slot ring.
            temp = w3 ^ 0u ^ 0u ^ 2147483648u;
            uint w6;
            v2 += (v4 ^ v0 ^ v1) + (w6 = temp << 1 | temp >> 31) + 1859775393u + (v3 << 5 | v3 >> 27);
            v4 = v4 << 30 | v4 >> 2;
            temp = w4 ^ 192u ^ 0u ^ 0u;
            uint w7;
            v1 += (v3 ^ v4 ^ v0) + (w7 = temp << 1 | temp >> 31) + 1859775393u + (v2 << 5 | v2 >> 27);
            v3 = v3 << 30 | v3 >> 2;
            temp = w5 ^ w0 ^ 0u ^ 0u;
            uint w8;
            v0 += (v2 ^ v3 ^ v4) + (w8 = temp << 1 | temp >> 31) + 1859775393u + (v1 << 5 | v1 >> 27);
            v2 = v2 << 30 | v2 >> 2;
            temp = w6 ^ w1 ^ 0u ^ 0u;
            uint w9;
            v4 += (v1 ^ v2 ^ v3) + (w9 = temp << 1 | temp >> 31) + 1859775393u + (v0 << 5 | v0 >> 27);
            v1 = v1 << 30 | v1 >> 2;
            temp = w7 ^ w2 ^ 0u ^ 0u;
            uint w10;
            v3 += (v0 ^ v1 ^ v2) + (w10 = temp << 1 | temp >> 31) + 1859775393u + (v4 << 5 | v4 >> 27);
            v0 = v0 << 30 | v0 >> 2;
            temp = w8 ^ w3 ^ 0u ^ 0u;
            uint w11;
            v2 += (v4 ^ v0 ^ v1) + (w11 = temp << 1 | temp >> 31) + 1859775393u + (v3 << 5 | v3 >> 27);
            v4 = v4 << 30 | v4 >> 2;
            temp = w9 ^ w4 ^ 0u ^ 0u;
            uint w12;
            v1 += (v3 ^ v4 ^ v0) + (w12 = temp << 1 | temp >> 31) + 1859775393u + (v2 << 5 | v2 >> 27);
            v3 = v3 << 30 | v3 >> 2;
            temp = w10 ^ w5 ^ 192u ^ 0u;
            uint w13;
            v0 += (v2 ^ v3 ^ v4) + (w13 = temp << 1 | temp >> 31) + 1859775393u + (v1 << 5 | v1 >> 27);
            v2 = v2 << 30 | v2 >> 2;
            temp = w11 ^ w6 ^ w0 ^ 0u;
            uint w14;
            v4 += (v1 ^ v2 ^ v3) + (w14 = temp << 1 | temp >> 31) + 1859775393u + (v0 << 5 | v0 >> 27);
            v1 = v1 << 30 | v1 >> 2;
            temp = w12 ^ w7 ^ w1 ^ 192u;
            uint w15;
            v3 += (v0 ^ v1 ^ v2) + (w15 = temp << 1 | temp >> 31) + 1859775393u + (v4 << 5 | v4 >> 27);
            v0 = v0 << 30 | v0 >> 2;
            temp = w13 ^ w8 ^ w2 ^ w0;
            v2 += (v4 ^ v0 ^ v1) + (w0 = temp << 1 | temp >> 31) + 1859775393u + (v3 << 5 | v3 >> 27);
            v4 = v4 << 30 | v4 >> 2;
            temp = w14 ^ w9 ^ w3 ^ w1;
            v1 += (v3 ^ v4 ^ v0) + (w1 = temp << 1 | temp >> 31) + 1859775393u + (v2 << 5 | v2 >> 27);
            v3 = v3 << 30 | v3 >> 2;
            temp = w15 ^ w10 ^ w4 ^ w2;
            v0 += (v2 ^ v3 ^ v4) + (w2 = temp << 1 | temp >> 31) + 1859775393u + (v1 << 5 | v1 >> 27);
            v2 = v2 << 30 | v2 >> 2;
            temp = w0 ^ w11 ^ w5 ^ w3;
            v4 += (v1 ^ v2 ^ v3) + (w3 = temp << 1 | temp >> 31) + 1859775393u + (v0 << 5 | v0 >> 27);
            v1 = v1 << 30 | v1 >> 2;
            temp = w1 ^ w12 ^ w6 ^ w4;
            v3 += (v0 ^ v1 ^ v2) + (w4 = temp << 1 | temp >> 31) + 1859775393u + (v4 << 5 | v4 >> 27);
            v0 = v0 << 30 | v0 >> 2;
            temp = w2 ^ w13 ^ w7 ^ w5;
            v2 += (v4 ^ v0 ^ v1) + (w5 = temp << 1 | temp >> 31) + 1859775393u + (v3 << 5 | v3 >> 27);
            v4 = v4 << 30 | v4 >> 2;
            temp = w3 ^ w14 ^ w8 ^ w6;
            v1 += (v3 ^ v4 ^ v0) + (w6 = temp << 1 | temp >> 31) + 1859775393u + (v2 << 5 | v2 >> 27);
            v3 = v3 << 30 | v3 >> 2;
            temp = w4 ^ w15 ^ w9 ^ w7;
            v0 += (v2 ^ v3 ^ v4) + (w7 = temp << 1 | temp >> 31) + 1859775393u + (v1 << 5 | v1 >> 27);
            v2 = v2 << 30 | v2 >> 2;
            temp = w5 ^ w0 ^ w10 ^ w8;
            // From this step on, f is the bitwise majority (b|c)&d | b&c. For example, b=1100,
            // c=1010, d=0110 gives 1110, which is each bit set in at least two inputs.
            v4 += ((v1 | v2) & v3 | v1 & v2) + (w8 = temp << 1 | temp >> 31) + 2400959708u + (v0 << 5 | v0 >> 27);
            v1 = v1 << 30 | v1 >> 2;
            temp = w6 ^ w1 ^ w11 ^ w9;
            v3 += ((v0 | v1) & v2 | v0 & v1) + (w9 = temp << 1 | temp >> 31) + 2400959708u + (v4 << 5 | v4 >> 27);
            v0 = v0 << 30 | v0 >> 2;
            temp = w7 ^ w2 ^ w12 ^ w10;
            v2 += ((v4 | v0) & v1 | v4 & v0) + (w10 = temp << 1 | temp >> 31) + 2400959708u + (v3 << 5 | v3 >> 27);
            v4 = v4 << 30 | v4 >> 2;
            temp = w8 ^ w3 ^ w13 ^ w11;
            v1 += ((v3 | v4) & v0 | v3 & v4) + (w11 = temp << 1 | temp >> 31) + 2400959708u + (v2 << 5 | v2 >> 27);
            v3 = v3 << 30 | v3 >> 2;
            temp = w9 ^ w4 ^ w14 ^ w12;
            v0 += ((v2 | v3) & v4 | v2 & v3) + (w12 = temp << 1 | temp >> 31) + 2400959708u + (v1 << 5 | v1 >> 27);
            v2 = v2 << 30 | v2 >> 2;
            temp = w10 ^ w5 ^ w15 ^ w13;
            v4 += ((v1 | v2) & v3 | v1 & v2) + (w13 = temp << 1 | temp >> 31) + 2400959708u + (v0 << 5 | v0 >> 27);
            v1 = v1 << 30 | v1 >> 2;
            temp = w11 ^ w6 ^ w0 ^ w14;
            v3 += ((v0 | v1) & v2 | v0 & v1) + (w14 = temp << 1 | temp >> 31) + 2400959708u + (v4 << 5 | v4 >> 27);
            v0 = v0 << 30 | v0 >> 2;
            temp = w12 ^ w7 ^ w1 ^ w15;
            v2 += ((v4 | v0) & v1 | v4 & v0) + (w15 = temp << 1 | temp >> 31) + 2400959708u + (v3 << 5 | v3 >> 27);
            v4 = v4 << 30 | v4 >> 2;
            temp = w13 ^ w8 ^ w2 ^ w0;
            v1 += ((v3 | v4) & v0 | v3 & v4) + (w0 = temp << 1 | temp >> 31) + 2400959708u + (v2 << 5 | v2 >> 27);
            v3 = v3 << 30 | v3 >> 2;
            temp = w14 ^ w9 ^ w3 ^ w1;
            v0 += ((v2 | v3) & v4 | v2 & v3) + (w1 = temp << 1 | temp >> 31) + 2400959708u + (v1 << 5 | v1 >> 27);
            v2 = v2 << 30 | v2 >> 2;
            temp = w15 ^ w10 ^ w4 ^ w2;
            v4 += ((v1 | v2) & v3 | v1 & v2) + (w2 = temp << 1 | temp >> 31) + 2400959708u + (v0 << 5 | v0 >> 27);
            v1 = v1 << 30 | v1 >> 2;
            temp = w0 ^ w11 ^ w5 ^ w3;
            v3 += ((v0 | v1) & v2 | v0 & v1) + (w3 = temp << 1 | temp >> 31) + 2400959708u + (v4 << 5 | v4 >> 27);
            v0 = v0 << 30 | v0 >> 2;
            temp = w1 ^ w12 ^ w6 ^ w4;
            v2 += ((v4 | v0) & v1 | v4 & v0) + (w4 = temp << 1 | temp >> 31) + 2400959708u + (v3 << 5 | v3 >> 27);
            v4 = v4 << 30 | v4 >> 2;
            temp = w2 ^ w13 ^ w7 ^ w5;
            v1 += ((v3 | v4) & v0 | v3 & v4) + (w5 = temp << 1 | temp >> 31) + 2400959708u + (v2 << 5 | v2 >> 27);
            v3 = v3 << 30 | v3 >> 2;
            temp = w3 ^ w14 ^ w8 ^ w6;
            v0 += ((v2 | v3) & v4 | v2 & v3) + (w6 = temp << 1 | temp >> 31) + 2400959708u + (v1 << 5 | v1 >> 27);
            v2 = v2 << 30 | v2 >> 2;
            temp = w4 ^ w15 ^ w9 ^ w7;
            v4 += ((v1 | v2) & v3 | v1 & v2) + (w7 = temp << 1 | temp >> 31) + 2400959708u + (v0 << 5 | v0 >> 27);
            v1 = v1 << 30 | v1 >> 2;
            temp = w5 ^ w0 ^ w10 ^ w8;
            v3 += ((v0 | v1) & v2 | v0 & v1) + (w8 = temp << 1 | temp >> 31) + 2400959708u + (v4 << 5 | v4 >> 27);
            v0 = v0 << 30 | v0 >> 2;
            temp = w6 ^ w1 ^ w11 ^ w9;
            v2 += ((v4 | v0) & v1 | v4 & v0) + (w9 = temp << 1 | temp >> 31) + 2400959708u + (v3 << 5 | v3 >> 27);
            v4 = v4 << 30 | v4 >> 2;
            temp = w7 ^ w2 ^ w12 ^ w10;
            v1 += ((v3 | v4) & v0 | v3 & v4) + (w10 = temp << 1 | temp >> 31) + 2400959708u + (v2 << 5 | v2 >> 27);
            v3 = v3 << 30 | v3 >> 2;
            temp = w8 ^ w3 ^ w13 ^ w11;
            v0 += ((v2 | v3) & v4 | v2 & v3) + (w11 = temp << 1 | temp >> 31) + 2400959708u + (v1 << 5 | v1 >> 27);
            v2 = v2 << 30 | v2 >> 2;
            temp = w9 ^ w4 ^ w14 ^ w12;
            // The last stretch goes back to the parity function with a fourth constant.
            v4 += (v1 ^ v2 ^ v3) + (w12 = temp << 1 | temp >> 31) + 3395469782u + (v0 << 5 | v0 >> 27);
            v1 = v1 << 30 | v1 >> 2;
            temp = w10 ^ w5 ^ w15 ^ w13;
            v3 += (v0 ^ v1 ^ v2) + (w13 = temp << 1 | temp >> 31) + 3395469782u + (v4 << 5 | v4 >> 27);
            v0 = v0 << 30 | v0 >> 2;
            temp = w11 ^ w6 ^ w0 ^ w14;
            v2 += (v4 ^ v0 ^ v1) + (w14 = temp << 1 | temp >> 31) + 3395469782u + (v3 << 5 | v3 >> 27);
            v4 = v4 << 30 | v4 >> 2;
            temp = w12 ^ w7 ^ w1 ^ w15;
            v1 += (v3 ^ v4 ^ v0) + (w15 = temp << 1 | temp >> 31) + 3395469782u + (v2 << 5 | v2 >> 27);
            v3 = v3 << 30 | v3 >> 2;
            temp = w13 ^ w8 ^ w2 ^ w0;
            v0 += (v2 ^ v3 ^ v4) + (w0 = temp << 1 | temp >> 31) + 3395469782u + (v1 << 5 | v1 >> 27);
            v2 = v2 << 30 | v2 >> 2;
            temp = w14 ^ w9 ^ w3 ^ w1;
            v4 += (v1 ^ v2 ^ v3) + (w1 = temp << 1 | temp >> 31) + 3395469782u + (v0 << 5 | v0 >> 27);
            v1 = v1 << 30 | v1 >> 2;
            temp = w15 ^ w10 ^ w4 ^ w2;
            v3 += (v0 ^ v1 ^ v2) + (w2 = temp << 1 | temp >> 31) + 3395469782u + (v4 << 5 | v4 >> 27);
            v0 = v0 << 30 | v0 >> 2;
            temp = w0 ^ w11 ^ w5 ^ w3;
            v2 += (v4 ^ v0 ^ v1) + (w3 = temp << 1 | temp >> 31) + 3395469782u + (v3 << 5 | v3 >> 27);
            v4 = v4 << 30 | v4 >> 2;
            temp = w1 ^ w12 ^ w6 ^ w4;
            v1 += (v3 ^ v4 ^ v0) + (w4 = temp << 1 | temp >> 31) + 3395469782u + (v2 << 5 | v2 >> 27);
            v3 = v3 << 30 | v3 >> 2;
            temp = w2 ^ w13 ^ w7 ^ w5;
            v0 += (v2 ^ v3 ^ v4) + (w5 = temp << 1 | temp >> 31) + 3395469782u + (v1 << 5 | v1 >> 27);
            v2 = v2 << 30 | v2 >> 2;
            temp = w3 ^ w14 ^ w8 ^ w6;
            v4 += (v1 ^ v2 ^ v3) + (w6 = temp << 1 | temp >> 31) + 3395469782u + (v0 << 5 | v0 >> 27);
            v1 = v1 << 30 | v1 >> 2;
            temp = w4 ^ w15 ^ w9 ^ w7;
            v3 += (v0 ^ v1 ^ v2) + (w7 = temp << 1 | temp >> 31) + 3395469782u + (v4 << 5 | v4 >> 27);
            v0 = v0 << 30 | v0 >> 2;
            temp = w5 ^ w0 ^ w10 ^ w8;
            v2 += (v4 ^ v0 ^ v1) + (w8 = temp << 1 | temp >> 31) + 3395469782u + (v3 << 5 | v3 >> 27);
            v4 = v4 << 30 | v4 >> 2;
            temp = w6 ^ w1 ^ w11 ^ w9;
            v1 += (v3 ^ v4 ^ v0) + (w9 = temp << 1 | temp >> 31) + 3395469782u + (v2 << 5 | v2 >> 27);
            v3 = v3 << 30 | v3 >> 2;
            temp = w7 ^ w2 ^ w12 ^ w10;
            v0 += (v2 ^ v3 ^ v4) + (w10 = temp << 1 | temp >> 31) + 3395469782u + (v1 << 5 | v1 >> 27);
            v2 = v2 << 30 | v2 >> 2;
            temp = w8 ^ w3 ^ w13 ^ w11;
            v4 += (v1 ^ v2 ^ v3) + (w11 = temp << 1 | temp >> 31) + 3395469782u + (v0 << 5 | v0 >> 27);
            v1 = v1 << 30 | v1 >> 2;
            temp = w9 ^ w4 ^ w14 ^ w12;
            v3 += (v0 ^ v1 ^ v2) + (w12 = temp << 1 | temp >> 31) + 3395469782u + (v4 << 5 | v4 >> 27);
            v0 = v0 << 30 | v0 >> 2;
            temp = w10 ^ w5 ^ w15 ^ w13;
            // Ring slots are no longer assigned for the last three steps, because no later step
            // reads those words.
            v2 += (v4 ^ v0 ^ v1) + (temp << 1 | temp >> 31) + 3395469782u + (v3 << 5 | v3 >> 27);
            v4 = v4 << 30 | v4 >> 2;
            temp = w11 ^ w6 ^ w0 ^ w14;
            v1 += (v3 ^ v4 ^ v0) + (temp << 1 | temp >> 31) + 3395469782u + (v2 << 5 | v2 >> 27);
            v3 = v3 << 30 | v3 >> 2;
            temp = w12 ^ w7 ^ w1 ^ w15;
            v0 += (v2 ^ v3 ^ v4) + (temp << 1 | temp >> 31) + 3395469782u + (v1 << 5 | v1 >> 27);
            v2 = v2 << 30 | v2 >> 2;
            // Adding the initial values completes a single-block hash that started from them. The
            // sums are the new digest, and they become w1..w5 for the next iteration's message.
            w1 = v0 + 1732584193u;
            w2 = v1 + 4023233417u;
            w3 = v2 + 2562383102u;
            w4 = v3 + 271733878u;
            w5 = v4 + 3285377520u;
        }
        // The fields get the final digest only after the loop, so the fields themselves are not
        // read or changed during the iterations.
        this.h0 = w1;
        this.h1 = w2;
        this.h2 = w3;
        this.h3 = w4;
        this.h4 = w5;
    }
    /// <summary>
    /// Compresses one 64-byte block read from buffer starting at offset into the running state. It
    /// requires offset + 63 to be within the buffer. The block's big-endian words are loaded, then
    /// expanded in place through the 16-slot ring w0..w15 while 80 steps run, and finally the
    /// working values are added into the fields.
    /// </summary>
    protected override void ProcessBlock(byte[] buffer, int offset)
    {
        // The working copies start from the current chaining values, so this block continues
        // whatever the earlier blocks produced.
        uint v0 = this.h0;
        uint v1 = this.h1;
        uint v2 = this.h2;
        uint v3 = this.h3;
        uint v4 = this.h4;
        // Each word is four bytes in big-endian order. For example, bytes 01 02 03 04 form
        // 0x01020304.
        uint w0 = (uint)buffer[offset] << 24 | (uint)buffer[offset + 1] << 16 | (uint)buffer[offset + 2] << 8 | (uint)buffer[offset + 3];
        uint w1 = (uint)buffer[offset + 4] << 24 | (uint)buffer[offset + 5] << 16 | (uint)buffer[offset + 6] << 8 | (uint)buffer[offset + 7];
        uint w2 = (uint)buffer[offset + 8] << 24 | (uint)buffer[offset + 9] << 16 | (uint)buffer[offset + 10] << 8 | (uint)buffer[offset + 11];
        uint w3 = (uint)buffer[offset + 12] << 24 | (uint)buffer[offset + 13] << 16 | (uint)buffer[offset + 14] << 8 | (uint)buffer[offset + 15];
        uint w4 = (uint)buffer[offset + 16] << 24 | (uint)buffer[offset + 17] << 16 | (uint)buffer[offset + 18] << 8 | (uint)buffer[offset + 19];
        uint w5 = (uint)buffer[offset + Sha1Transform.FifthWordOffset] << 24 | (uint)buffer[offset + 21] << 16 | (uint)buffer[offset + 22] << 8 | (uint)buffer[offset + 23];
        uint w6 = (uint)buffer[offset + 24] << 24 | (uint)buffer[offset + 25] << 16 | (uint)buffer[offset + 26] << 8 | (uint)buffer[offset + 27];
        uint w7 = (uint)buffer[offset + 28] << 24 | (uint)buffer[offset + 29] << 16 | (uint)buffer[offset + 30] << 8 | (uint)buffer[offset + 31];
        uint w8 = (uint)buffer[offset + 32] << 24 | (uint)buffer[offset + 33] << 16 | (uint)buffer[offset + 34] << 8 | (uint)buffer[offset + 35];
        uint w9 = (uint)buffer[offset + 36] << 24 | (uint)buffer[offset + 37] << 16 | (uint)buffer[offset + 38] << 8 | (uint)buffer[offset + 39];
        uint w10 = (uint)buffer[offset + 40] << 24 | (uint)buffer[offset + 41] << 16 | (uint)buffer[offset + 42] << 8 | (uint)buffer[offset + 43];
        uint w11 = (uint)buffer[offset + 44] << 24 | (uint)buffer[offset + 45] << 16 | (uint)buffer[offset + 46] << 8 | (uint)buffer[offset + 47];
        uint w12 = (uint)buffer[offset + 48] << 24 | (uint)buffer[offset + 49] << 16 | (uint)buffer[offset + 50] << 8 | (uint)buffer[offset + 51];
        uint w13 = (uint)buffer[offset + 52] << 24 | (uint)buffer[offset + 53] << 16 | (uint)buffer[offset + 54] << 8 | (uint)buffer[offset + 55];
        uint w14 = (uint)buffer[offset + 56] << 24 | (uint)buffer[offset + 57] << 16 | (uint)buffer[offset + 58] << 8 | (uint)buffer[offset + 59];
        uint w15 = (uint)buffer[offset + 60] << 24 | (uint)buffer[offset + 61] << 16 | (uint)buffer[offset + 62] << 8 | (uint)buffer[offset + Sha1Transform.LastByteOffset];
        // The first steps use the choose function (b & (c ^ d)) ^ d, which equals (b&c) | (~b&d).
        // For example, b=0xF0, c=0xAA, d=0x55 gives 0xA5 both ways.
        v4 += (v1 & (v2 ^ v3) ^ v3) + w0 + 1518500249u + (v0 << 5 | v0 >> 27);
        v1 = v1 << 30 | v1 >> 2;
        v3 += (v0 & (v1 ^ v2) ^ v2) + w1 + 1518500249u + (v4 << 5 | v4 >> 27);
        v0 = v0 << 30 | v0 >> 2;
        v2 += (v4 & (v0 ^ v1) ^ v1) + w2 + 1518500249u + (v3 << 5 | v3 >> 27);
        v4 = v4 << 30 | v4 >> 2;
        v1 += (v3 & (v4 ^ v0) ^ v0) + w3 + 1518500249u + (v2 << 5 | v2 >> 27);
        v3 = v3 << 30 | v3 >> 2;
        v0 += (v2 & (v3 ^ v4) ^ v4) + w4 + 1518500249u + (v1 << 5 | v1 >> 27);
        v2 = v2 << 30 | v2 >> 2;
        v4 += (v1 & (v2 ^ v3) ^ v3) + w5 + 1518500249u + (v0 << 5 | v0 >> 27);
        v1 = v1 << 30 | v1 >> 2;
        v3 += (v0 & (v1 ^ v2) ^ v2) + w6 + 1518500249u + (v4 << 5 | v4 >> 27);
        v0 = v0 << 30 | v0 >> 2;
        v2 += (v4 & (v0 ^ v1) ^ v1) + w7 + 1518500249u + (v3 << 5 | v3 >> 27);
        v4 = v4 << 30 | v4 >> 2;
        v1 += (v3 & (v4 ^ v0) ^ v0) + w8 + 1518500249u + (v2 << 5 | v2 >> 27);
        v3 = v3 << 30 | v3 >> 2;
        v0 += (v2 & (v3 ^ v4) ^ v4) + w9 + 1518500249u + (v1 << 5 | v1 >> 27);
        v2 = v2 << 30 | v2 >> 2;
        v4 += (v1 & (v2 ^ v3) ^ v3) + w10 + 1518500249u + (v0 << 5 | v0 >> 27);
        v1 = v1 << 30 | v1 >> 2;
        v3 += (v0 & (v1 ^ v2) ^ v2) + w11 + 1518500249u + (v4 << 5 | v4 >> 27);
        v0 = v0 << 30 | v0 >> 2;
        v2 += (v4 & (v0 ^ v1) ^ v1) + w12 + 1518500249u + (v3 << 5 | v3 >> 27);
        v4 = v4 << 30 | v4 >> 2;
        v1 += (v3 & (v4 ^ v0) ^ v0) + w13 + 1518500249u + (v2 << 5 | v2 >> 27);
        v3 = v3 << 30 | v3 >> 2;
        v0 += (v2 & (v3 ^ v4) ^ v4) + w14 + 1518500249u + (v1 << 5 | v1 >> 27);
        v2 = v2 << 30 | v2 >> 2;
        v4 += (v1 & (v2 ^ v3) ^ v3) + w15 + 1518500249u + (v0 << 5 | v0 >> 27);
        v1 = v1 << 30 | v1 >> 2;
        // From the seventeenth step on, each word is derived as rotl(W[i-3] ^ W[i-8] ^ W[i-14] ^
        // W[i-16], 1). It is stored in the slot of W[i-16], which is no longer needed.
        uint temp = w13 ^ w8 ^ w2 ^ w0;
        v3 += (v0 & (v1 ^ v2) ^ v2) + (w0 = temp << 1 | temp >> 31) + 1518500249u + (v4 << 5 | v4 >> 27);
        v0 = v0 << 30 | v0 >> 2;
        temp = w14 ^ w9 ^ w3 ^ w1;
        v2 += (v4 & (v0 ^ v1) ^ v1) + (w1 = temp << 1 | temp >> 31) + 1518500249u + (v3 << 5 | v3 >> 27);
        v4 = v4 << 30 | v4 >> 2;
        temp = w15 ^ w10 ^ w4 ^ w2;
        v1 += (v3 & (v4 ^ v0) ^ v0) + (w2 = temp << 1 | temp >> 31) + 1518500249u + (v2 << 5 | v2 >> 27);
        v3 = v3 << 30 | v3 >> 2;
        temp = w0 ^ w11 ^ w5 ^ w3;
        v0 += (v2 & (v3 ^ v4) ^ v4) + (w3 = temp << 1 | temp >> 31) + 1518500249u + (v1 << 5 | v1 >> 27);
        v2 = v2 << 30 | v2 >> 2;
        temp = w1 ^ w12 ^ w6 ^ w4;
        // The parity function and a new constant take over here for the next twenty steps.
        v4 += (v1 ^ v2 ^ v3) + (w4 = temp << 1 | temp >> 31) + 1859775393u + (v0 << 5 | v0 >> 27);
        v1 = v1 << 30 | v1 >> 2;
        temp = w2 ^ w13 ^ w7 ^ w5;
        v3 += (v0 ^ v1 ^ v2) + (w5 = temp << 1 | temp >> 31) + 1859775393u + (v4 << 5 | v4 >> 27);
        v0 = v0 << 30 | v0 >> 2;
        temp = w3 ^ w14 ^ w8 ^ w6;
        v2 += (v4 ^ v0 ^ v1) + (w6 = temp << 1 | temp >> 31) + 1859775393u + (v3 << 5 | v3 >> 27);
        v4 = v4 << 30 | v4 >> 2;
        temp = w4 ^ w15 ^ w9 ^ w7;
        v1 += (v3 ^ v4 ^ v0) + (w7 = temp << 1 | temp >> 31) + 1859775393u + (v2 << 5 | v2 >> 27);
        v3 = v3 << 30 | v3 >> 2;
        temp = w5 ^ w0 ^ w10 ^ w8;
        v0 += (v2 ^ v3 ^ v4) + (w8 = temp << 1 | temp >> 31) + 1859775393u + (v1 << 5 | v1 >> 27);
        v2 = v2 << 30 | v2 >> 2;
        temp = w6 ^ w1 ^ w11 ^ w9;
        v4 += (v1 ^ v2 ^ v3) + (w9 = temp << 1 | temp >> 31) + 1859775393u + (v0 << 5 | v0 >> 27);
        v1 = v1 << 30 | v1 >> 2;
        temp = w7 ^ w2 ^ w12 ^ w10;
        v3 += (v0 ^ v1 ^ v2) + (w10 = temp << 1 | temp >> 31) + 1859775393u + (v4 << 5 | v4 >> 27);
        v0 = v0 << 30 | v0 >> 2;
        temp = w8 ^ w3 ^ w13 ^ w11;
        v2 += (v4 ^ v0 ^ v1) + (w11 = temp << 1 | temp >> 31) + 1859775393u + (v3 << 5 | v3 >> 27);
        v4 = v4 << 30 | v4 >> 2;
        temp = w9 ^ w4 ^ w14 ^ w12;
        v1 += (v3 ^ v4 ^ v0) + (w12 = temp << 1 | temp >> 31) + 1859775393u + (v2 << 5 | v2 >> 27);
        v3 = v3 << 30 | v3 >> 2;
        temp = w10 ^ w5 ^ w15 ^ w13;
        v0 += (v2 ^ v3 ^ v4) + (w13 = temp << 1 | temp >> 31) + 1859775393u + (v1 << 5 | v1 >> 27);
        v2 = v2 << 30 | v2 >> 2;
        temp = w11 ^ w6 ^ w0 ^ w14;
        v4 += (v1 ^ v2 ^ v3) + (w14 = temp << 1 | temp >> 31) + 1859775393u + (v0 << 5 | v0 >> 27);
        v1 = v1 << 30 | v1 >> 2;
        temp = w12 ^ w7 ^ w1 ^ w15;
        v3 += (v0 ^ v1 ^ v2) + (w15 = temp << 1 | temp >> 31) + 1859775393u + (v4 << 5 | v4 >> 27);
        v0 = v0 << 30 | v0 >> 2;
        temp = w13 ^ w8 ^ w2 ^ w0;
        v2 += (v4 ^ v0 ^ v1) + (w0 = temp << 1 | temp >> 31) + 1859775393u + (v3 << 5 | v3 >> 27);
        v4 = v4 << 30 | v4 >> 2;
        temp = w14 ^ w9 ^ w3 ^ w1;
        v1 += (v3 ^ v4 ^ v0) + (w1 = temp << 1 | temp >> 31) + 1859775393u + (v2 << 5 | v2 >> 27);
        v3 = v3 << 30 | v3 >> 2;
        temp = w15 ^ w10 ^ w4 ^ w2;
        v0 += (v2 ^ v3 ^ v4) + (w2 = temp << 1 | temp >> 31) + 1859775393u + (v1 << 5 | v1 >> 27);
        v2 = v2 << 30 | v2 >> 2;
        temp = w0 ^ w11 ^ w5 ^ w3;
        v4 += (v1 ^ v2 ^ v3) + (w3 = temp << 1 | temp >> 31) + 1859775393u + (v0 << 5 | v0 >> 27);
        v1 = v1 << 30 | v1 >> 2;
        temp = w1 ^ w12 ^ w6 ^ w4;
        v3 += (v0 ^ v1 ^ v2) + (w4 = temp << 1 | temp >> 31) + 1859775393u + (v4 << 5 | v4 >> 27);
        v0 = v0 << 30 | v0 >> 2;
        temp = w2 ^ w13 ^ w7 ^ w5;
        v2 += (v4 ^ v0 ^ v1) + (w5 = temp << 1 | temp >> 31) + 1859775393u + (v3 << 5 | v3 >> 27);
        v4 = v4 << 30 | v4 >> 2;
        temp = w3 ^ w14 ^ w8 ^ w6;
        v1 += (v3 ^ v4 ^ v0) + (w6 = temp << 1 | temp >> 31) + 1859775393u + (v2 << 5 | v2 >> 27);
        v3 = v3 << 30 | v3 >> 2;
        temp = w4 ^ w15 ^ w9 ^ w7;
        v0 += (v2 ^ v3 ^ v4) + (w7 = temp << 1 | temp >> 31) + 1859775393u + (v1 << 5 | v1 >> 27);
        v2 = v2 << 30 | v2 >> 2;
        temp = w5 ^ w0 ^ w10 ^ w8;
        // These twenty steps use bitwise majority and their own constant.
        v4 += ((v1 | v2) & v3 | v1 & v2) + (w8 = temp << 1 | temp >> 31) + 2400959708u + (v0 << 5 | v0 >> 27);
        v1 = v1 << 30 | v1 >> 2;
        temp = w6 ^ w1 ^ w11 ^ w9;
        v3 += ((v0 | v1) & v2 | v0 & v1) + (w9 = temp << 1 | temp >> 31) + 2400959708u + (v4 << 5 | v4 >> 27);
        v0 = v0 << 30 | v0 >> 2;
        temp = w7 ^ w2 ^ w12 ^ w10;
        v2 += ((v4 | v0) & v1 | v4 & v0) + (w10 = temp << 1 | temp >> 31) + 2400959708u + (v3 << 5 | v3 >> 27);
        v4 = v4 << 30 | v4 >> 2;
        temp = w8 ^ w3 ^ w13 ^ w11;
        v1 += ((v3 | v4) & v0 | v3 & v4) + (w11 = temp << 1 | temp >> 31) + 2400959708u + (v2 << 5 | v2 >> 27);
        v3 = v3 << 30 | v3 >> 2;
        temp = w9 ^ w4 ^ w14 ^ w12;
        v0 += ((v2 | v3) & v4 | v2 & v3) + (w12 = temp << 1 | temp >> 31) + 2400959708u + (v1 << 5 | v1 >> 27);
        v2 = v2 << 30 | v2 >> 2;
        temp = w10 ^ w5 ^ w15 ^ w13;
        v4 += ((v1 | v2) & v3 | v1 & v2) + (w13 = temp << 1 | temp >> 31) + 2400959708u + (v0 << 5 | v0 >> 27);
        v1 = v1 << 30 | v1 >> 2;
        temp = w11 ^ w6 ^ w0 ^ w14;
        v3 += ((v0 | v1) & v2 | v0 & v1) + (w14 = temp << 1 | temp >> 31) + 2400959708u + (v4 << 5 | v4 >> 27);
        v0 = v0 << 30 | v0 >> 2;
        temp = w12 ^ w7 ^ w1 ^ w15;
        v2 += ((v4 | v0) & v1 | v4 & v0) + (w15 = temp << 1 | temp >> 31) + 2400959708u + (v3 << 5 | v3 >> 27);
        v4 = v4 << 30 | v4 >> 2;
        temp = w13 ^ w8 ^ w2 ^ w0;
        v1 += ((v3 | v4) & v0 | v3 & v4) + (w0 = temp << 1 | temp >> 31) + 2400959708u + (v2 << 5 | v2 >> 27);
        v3 = v3 << 30 | v3 >> 2;
        temp = w14 ^ w9 ^ w3 ^ w1;
        v0 += ((v2 | v3) & v4 | v2 & v3) + (w1 = temp << 1 | temp >> 31) + 2400959708u + (v1 << 5 | v1 >> 27);
        v2 = v2 << 30 | v2 >> 2;
        temp = w15 ^ w10 ^ w4 ^ w2;
        v4 += ((v1 | v2) & v3 | v1 & v2) + (w2 = temp << 1 | temp >> 31) + 2400959708u + (v0 << 5 | v0 >> 27);
        v1 = v1 << 30 | v1 >> 2;
        temp = w0 ^ w11 ^ w5 ^ w3;
        v3 += ((v0 | v1) & v2 | v0 & v1) + (w3 = temp << 1 | temp >> 31) + 2400959708u + (v4 << 5 | v4 >> 27);
        v0 = v0 << 30 | v0 >> 2;
        temp = w1 ^ w12 ^ w6 ^ w4;
        v2 += ((v4 | v0) & v1 | v4 & v0) + (w4 = temp << 1 | temp >> 31) + 2400959708u + (v3 << 5 | v3 >> 27);
        v4 = v4 << 30 | v4 >> 2;
        temp = w2 ^ w13 ^ w7 ^ w5;
        v1 += ((v3 | v4) & v0 | v3 & v4) + (w5 = temp << 1 | temp >> 31) + 2400959708u + (v2 << 5 | v2 >> 27);
        v3 = v3 << 30 | v3 >> 2;
        temp = w3 ^ w14 ^ w8 ^ w6;
        v0 += ((v2 | v3) & v4 | v2 & v3) + (w6 = temp << 1 | temp >> 31) + 2400959708u + (v1 << 5 | v1 >> 27);
        v2 = v2 << 30 | v2 >> 2;
        temp = w4 ^ w15 ^ w9 ^ w7;
        v4 += ((v1 | v2) & v3 | v1 & v2) + (w7 = temp << 1 | temp >> 31) + 2400959708u + (v0 << 5 | v0 >> 27);
        v1 = v1 << 30 | v1 >> 2;
        temp = w5 ^ w0 ^ w10 ^ w8;
        v3 += ((v0 | v1) & v2 | v0 & v1) + (w8 = temp << 1 | temp >> 31) + 2400959708u + (v4 << 5 | v4 >> 27);
        v0 = v0 << 30 | v0 >> 2;
        temp = w6 ^ w1 ^ w11 ^ w9;
        v2 += ((v4 | v0) & v1 | v4 & v0) + (w9 = temp << 1 | temp >> 31) + 2400959708u + (v3 << 5 | v3 >> 27);
        v4 = v4 << 30 | v4 >> 2;
        temp = w7 ^ w2 ^ w12 ^ w10;
        v1 += ((v3 | v4) & v0 | v3 & v4) + (w10 = temp << 1 | temp >> 31) + 2400959708u + (v2 << 5 | v2 >> 27);
        v3 = v3 << 30 | v3 >> 2;
        temp = w8 ^ w3 ^ w13 ^ w11;
        v0 += ((v2 | v3) & v4 | v2 & v3) + (w11 = temp << 1 | temp >> 31) + 2400959708u + (v1 << 5 | v1 >> 27);
        v2 = v2 << 30 | v2 >> 2;
        temp = w9 ^ w4 ^ w14 ^ w12;
        // The last twenty steps use parity again. The final three slot writes here are never read.
        v4 += (v1 ^ v2 ^ v3) + (w12 = temp << 1 | temp >> 31) + 3395469782u + (v0 << 5 | v0 >> 27);
        v1 = v1 << 30 | v1 >> 2;
        temp = w10 ^ w5 ^ w15 ^ w13;
        v3 += (v0 ^ v1 ^ v2) + (w13 = temp << 1 | temp >> 31) + 3395469782u + (v4 << 5 | v4 >> 27);
        v0 = v0 << 30 | v0 >> 2;
        temp = w11 ^ w6 ^ w0 ^ w14;
        v2 += (v4 ^ v0 ^ v1) + (w14 = temp << 1 | temp >> 31) + 3395469782u + (v3 << 5 | v3 >> 27);
        v4 = v4 << 30 | v4 >> 2;
        temp = w12 ^ w7 ^ w1 ^ w15;
        v1 += (v3 ^ v4 ^ v0) + (w15 = temp << 1 | temp >> 31) + 3395469782u + (v2 << 5 | v2 >> 27);
        v3 = v3 << 30 | v3 >> 2;
        temp = w13 ^ w8 ^ w2 ^ w0;
        v0 += (v2 ^ v3 ^ v4) + (w0 = temp << 1 | temp >> 31) + 3395469782u + (v1 << 5 | v1 >> 27);
        v2 = v2 << 30 | v2 >> 2;
        temp = w14 ^ w9 ^ w3 ^ w1;
        v4 += (v1 ^ v2 ^ v3) + (w1 = temp << 1 | temp >> 31) + 3395469782u + (v0 << 5 | v0 >> 27);
        v1 = v1 << 30 | v1 >> 2;
        temp = w15 ^ w10 ^ w4 ^ w2;
        v3 += (v0 ^ v1 ^ v2) + (w2 = temp << 1 | temp >> 31) + 3395469782u + (v4 << 5 | v4 >> 27);
        v0 = v0 << 30 | v0 >> 2;
        temp = w0 ^ w11 ^ w5 ^ w3;
        v2 += (v4 ^ v0 ^ v1) + (w3 = temp << 1 | temp >> 31) + 3395469782u + (v3 << 5 | v3 >> 27);
        v4 = v4 << 30 | v4 >> 2;
        temp = w1 ^ w12 ^ w6 ^ w4;
        v1 += (v3 ^ v4 ^ v0) + (w4 = temp << 1 | temp >> 31) + 3395469782u + (v2 << 5 | v2 >> 27);
        v3 = v3 << 30 | v3 >> 2;
        temp = w2 ^ w13 ^ w7 ^ w5;
        v0 += (v2 ^ v3 ^ v4) + (w5 = temp << 1 | temp >> 31) + 3395469782u + (v1 << 5 | v1 >> 27);
        v2 = v2 << 30 | v2 >> 2;
        temp = w3 ^ w14 ^ w8 ^ w6;
        v4 += (v1 ^ v2 ^ v3) + (w6 = temp << 1 | temp >> 31) + 3395469782u + (v0 << 5 | v0 >> 27);
        v1 = v1 << 30 | v1 >> 2;
        temp = w4 ^ w15 ^ w9 ^ w7;
        v3 += (v0 ^ v1 ^ v2) + (w7 = temp << 1 | temp >> 31) + 3395469782u + (v4 << 5 | v4 >> 27);
        v0 = v0 << 30 | v0 >> 2;
        temp = w5 ^ w0 ^ w10 ^ w8;
        v2 += (v4 ^ v0 ^ v1) + (w8 = temp << 1 | temp >> 31) + 3395469782u + (v3 << 5 | v3 >> 27);
        v4 = v4 << 30 | v4 >> 2;
        temp = w6 ^ w1 ^ w11 ^ w9;
        v1 += (v3 ^ v4 ^ v0) + (w9 = temp << 1 | temp >> 31) + 3395469782u + (v2 << 5 | v2 >> 27);
        v3 = v3 << 30 | v3 >> 2;
        temp = w7 ^ w2 ^ w12 ^ w10;
        v0 += (v2 ^ v3 ^ v4) + (w10 = temp << 1 | temp >> 31) + 3395469782u + (v1 << 5 | v1 >> 27);
        v2 = v2 << 30 | v2 >> 2;
        temp = w8 ^ w3 ^ w13 ^ w11;
        v4 += (v1 ^ v2 ^ v3) + (w11 = temp << 1 | temp >> 31) + 3395469782u + (v0 << 5 | v0 >> 27);
        v1 = v1 << 30 | v1 >> 2;
        temp = w9 ^ w4 ^ w14 ^ w12;
        v3 += (v0 ^ v1 ^ v2) + (w12 = temp << 1 | temp >> 31) + 3395469782u + (v4 << 5 | v4 >> 27);
        v0 = v0 << 30 | v0 >> 2;
        temp = w10 ^ w5 ^ w15 ^ w13;
        v2 += (v4 ^ v0 ^ v1) + (w13 = temp << 1 | temp >> 31) + 3395469782u + (v3 << 5 | v3 >> 27);
        v4 = v4 << 30 | v4 >> 2;
        temp = w11 ^ w6 ^ w0 ^ w14;
        v1 += (v3 ^ v4 ^ v0) + (w14 = temp << 1 | temp >> 31) + 3395469782u + (v2 << 5 | v2 >> 27);
        v3 = v3 << 30 | v3 >> 2;
        temp = w12 ^ w7 ^ w1 ^ w15;
        v0 += (v2 ^ v3 ^ v4) + (w15 = temp << 1 | temp >> 31) + 3395469782u + (v1 << 5 | v1 >> 27);
        v2 = v2 << 30 | v2 >> 2;
        // Adding rather than assigning chains this block's result to all earlier blocks. Each
        // field wraps modulo 2^32.
        this.h0 += v0;
        this.h1 += v1;
        this.h2 += v2;
        this.h3 += v3;
        this.h4 += v4;
    }
    /// <summary>
    /// Restores the standard SHA-1 initial chaining values, so a new message can be hashed with the
    /// same instance.
    /// </summary>
    internal override void Reset()
    {
        this.h0 = 1732584193u;
        this.h1 = 4023233417u;
        this.h2 = 2562383102u;
        this.h3 = 271733878u;
        this.h4 = 3285377520u;
        // Also clears the base-class field jnd, so that state starts over together with the
        // chaining values.
        jnd = 0L;
    }
    /// <summary>
    /// Serializes h0..h4 as 20 big-endian bytes starting at offset, so output must have room for
    /// offset + 20 bytes.
    /// </summary>
    protected override void WriteDigest(byte[] output, int offset)
    {
        // The most significant byte goes first within each word. For example, h0 = 0x67452301 is
        // written as 67 45 23 01.
        output[offset] = (byte)(this.h0 >> 24);
        output[offset + 1] = (byte)(this.h0 >> 16);
        output[offset + 2] = (byte)(this.h0 >> 8);
        output[offset + 3] = (byte)this.h0;
        output[offset + 4] = (byte)(this.h1 >> 24);
        output[offset + 5] = (byte)(this.h1 >> 16);
        output[offset + 6] = (byte)(this.h1 >> 8);
        output[offset + 7] = (byte)this.h1;
        output[offset + 8] = (byte)(this.h2 >> 24);
        output[offset + 9] = (byte)(this.h2 >> 16);
        output[offset + 10] = (byte)(this.h2 >> 8);
        output[offset + 11] = (byte)this.h2;
        output[offset + 12] = (byte)(this.h3 >> 24);
        output[offset + 13] = (byte)(this.h3 >> 16);
        output[offset + 14] = (byte)(this.h3 >> 8);
        output[offset + 15] = (byte)this.h3;
        output[offset + 16] = (byte)(this.h4 >> 24);
        output[offset + 17] = (byte)(this.h4 >> 16);
        output[offset + 18] = (byte)(this.h4 >> 8);
        output[offset + 19] = (byte)this.h4;
    }
    /// <summary>
    /// Uses the iterated shortcut only when iterate is set and buffer is exactly 20 bytes long. All
    /// other cases fall through to the base implementation.
    /// </summary>
    internal override void HashLastBlock(uint iterations, byte[] buffer, bool iterate)
    {
        // The test buffer.Length + 4 == 24 holds only for a length of 20. The non-short-circuit &
        // evaluates both operands, which has no side effect here.
        if (buffer.Length + 4 == 24 & iterate)
        {
            // On this path the chain starts from the fields rather than from buffer's contents.
            // The result then overwrites buffer from index 0.
            this.ProcessBlocks(iterations);
            this.WriteDigest(buffer, 0);
            return;
        }
        // Any other buffer length, or iterate being false, is handled by the base class's own
        // processing.
        base.HashLastBlock(iterations, buffer, iterate);
    }
    /// <summary>
    /// Clears the chaining values before the base class releases its own resources.
    /// </summary>
    public override void Dispose()
    {
        // The chained assignment sets all five fields to zero in one statement.
        this.h0 = (this.h1 = (this.h2 = (this.h3 = (this.h4 = 0u))));
        base.Dispose();
    }
}
