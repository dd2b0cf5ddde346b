/// <summary>
/// Keeps one chart record's unread bytes and record type, captured by Read, extended by Append with
/// the reader's remaining bytes, and emitted as one record by Write.
/// </summary>
internal class ByteBuffer
{
    private byte[] data;
    private ChartBinaryReader.RecordType recordType;
    internal void CopyFrom(ByteBuffer source)
    {
        recordType = source.recordType;
        // Cloning keeps the copy's bytes independent of the source.
        data = (byte[])source.data.Clone();
    }

    internal virtual void Read(ChartBinaryReader reader)
    {
        data = reader.ReadBytes(reader.GetRemaining());
        recordType = reader.GetRecordType();
    }

    internal void Append(ChartBinaryReader reader)
    {
        // Needs data already set by Read or CopyFrom; otherwise data is null.
        byte[] array = new byte[data.Length + reader.GetRemaining()];
        ArrayHelper.Copy(data, array, data.Length);
        reader.ReadBytes(array, data.Length, reader.GetRemaining());
        data = array;
    }

    internal virtual void Write(ChartBinaryReader writer)
    {
        writer.WriteRecordType(recordType);
        writer.WriteBytes(data);
        writer.EndRecord();
    }
}
