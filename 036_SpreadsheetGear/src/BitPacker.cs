/// <summary>
/// Packs and unpacks bit fields in one 32-bit value, lowest bit first. Separate read and write
/// cursors each move forward by the field width on every call, so fields must be read back in the
/// order and widths they were written. The factories set the write cursor to the source width so
/// later writes land above the loaded bits, while reading starts at bit zero.
/// </summary>
struct BitPacker
{
    private uint bits;
    private int writePosition;
    private int readPosition;

    private BitPacker(uint value, int position)
    {
        bits = value;
        writePosition = position;
        readPosition = 0;
    }

    public static BitPacker FromUInt32(uint value)
    {
        return new BitPacker(value, 32);
    }

    public static BitPacker FromUInt16(ushort value)
    {
        return new BitPacker(value, 16);
    }

    public static BitPacker FromByte(byte value)
    {
        return new BitPacker(value, 8);
    }

    public static uint ToUInt32(BitPacker packer)
    {
        return packer.bits;
    }

    public static ushort ToUInt16(BitPacker packer)
    {
        return (ushort)packer.bits;
    }

    public static byte ToByte(BitPacker packer)
    {
        return (byte)packer.bits;
    }

    internal uint ReadBits(int count)
    {
        // Shifts the field down to bit 0 and keeps its low count bits. For example, bits
        // 0b10110100 with readPosition 2 and count 3 give 0b101, which is 5.
        int result = (int)(bits >> readPosition) & ~(-1 << count);
        readPosition += count;
        return (uint)result;
    }

    internal int ReadSignedBits(int count)
    {
        // The left shift puts the field's top bit at bit 31, then the arithmetic right shift
        // sign-extends it. For example, a 4-bit field 0b1110 at position 0 gives -2.
        int result = (int)bits << 32 - count - readPosition >> 32 - count;
        readPosition += count;
        return result;
    }

    internal ushort ReadUInt16(int count)
    {
        return (ushort)this.ReadBits(count);
    }

    internal short ReadInt16(int count)
    {
        return (short)this.ReadSignedBits(count);
    }

    internal byte ReadByte(int count)
    {
        return (byte)this.ReadBits(count);
    }

    internal bool ReadFlag(int count)
    {
        return this.ReadBits(count) != 0u;
    }

    internal bool ReadBit()
    {
        return ((int)bits & 1 << readPosition++) != 0;
    }

    internal void SkipBits(int count)
    {
        readPosition += count;
    }

    internal void ResetRead()
    {
        readPosition = 0;
    }

    internal void WriteBits(uint value, int count)
    {
        // The value is ORed in unmasked, so it must fit in count bits. OR cannot clear bits, so
        // the target bits must still be zero.
        bits |= value << writePosition;
        writePosition += count;
    }

    internal void WriteMaskedBits(int value, int count)
    {
        // Masks the value to its low count bits first. For example, -1 with count 3 writes only
        // 0b111.
        bits |= ((uint)value & ~(uint.MaxValue << count)) << writePosition;
        writePosition += count;
    }

    internal void WriteFlag(bool value, int count)
    {
        this.WriteBits((uint)(value ? 1 : 0), count);
    }

    internal void WriteBit(bool value)
    {
        if (value)
        {
            bits |= 1u << writePosition;
        }
        writePosition++;
    }

    internal void SkipWrite(int count)
    {
        writePosition += count;
    }

    internal void Clear()
    {
        // Clear is the only way to unset bits that earlier writes set.
        bits = 0u;
        writePosition = readPosition = 0;
    }
}
