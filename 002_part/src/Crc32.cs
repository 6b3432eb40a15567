public static class Crc32
{
	/// <summary>
	/// The CRC-32 (IEEE) of the bytes.
	/// </summary>
	public static uint Compute(byte[] bytes)
	{
		return System.IO.Hashing.Crc32.HashToUInt32(bytes);
	}
}
