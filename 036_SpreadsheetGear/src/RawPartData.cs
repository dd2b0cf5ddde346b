/// <summary>
/// Holds one record's raw bytes and type, reads them from a reader, grows by appending more bytes,
/// writes type then bytes, and copies by cloning the array.
/// </summary>
internal class RawPartData
{
	private byte[] bytes;

	private afj.afk recordType;

	internal void CopyFrom(RawPartData other)
	{
		recordType = other.recordType;
		bytes = (byte[])other.bytes.Clone();
	}

	internal virtual void ReadFrom(afj reader)
	{
		bytes = reader.ᜉ(reader.ᜍ());
		recordType = reader.ᜀ();
	}

	internal void Append(afj reader)
	{
		byte[] combined = new byte[bytes.Length + reader.ᜍ()];
		cr.ᜀ(bytes, combined, bytes.Length);
		reader.ᜀ(combined, bytes.Length, reader.ᜍ());
		bytes = combined;
	}

	internal virtual void WriteTo(afj writer)
	{
		writer.ᜀ(recordType);
		writer.ᜀ(bytes);
		writer.ᜊ();
	}
}
