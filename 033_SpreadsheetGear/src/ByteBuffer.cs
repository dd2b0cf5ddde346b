internal class ByteBuffer
{
    private byte[] data;
    private ChartBinaryReader.RecordType recordType;
    internal void CopyFrom(ByteBuffer A_0)
    {
        recordType = A_0.recordType;
        // Cloned so the two records never share one byte array.
        data = (byte[])A_0.data.Clone();
    }

    internal virtual void Read(ChartBinaryReader A_0)
    {
        data = A_0.ReadBytes(A_0.GetRemaining());
        recordType = A_0.GetRecordType();
    }

    internal void Append(ChartBinaryReader A_0)
    {
        // Continuation bytes go after the existing data in a grown array, so the record keeps its
        // original byte order.
        byte[] array = new byte[data.Length + A_0.GetRemaining()];
        ArrayHelper.Copy(data, array, data.Length);
        A_0.ReadBytes(array, data.Length, A_0.GetRemaining());
        data = array;
    }

    internal virtual void Write(ChartBinaryReader A_0)
    {
        A_0.WriteRecordType(recordType);
        A_0.WriteBytes(data);
        A_0.EndRecord();
    }
}
