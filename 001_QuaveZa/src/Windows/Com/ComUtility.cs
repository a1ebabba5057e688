/*
 * Splits a Guid into the four fields of the Win32 GUID structure by reading the bytes from
 * ToByteArray with a little-endian BinaryReader: 4, 2, 2 and then 8 bytes.
 */
using System;
using System.IO;

namespace QuaveZa.Windows.Com
{
	public static class ComUtility
	{
		public static void ToGUID(Guid guid, out UInt32 data1, out UInt16 data2, out UInt16 data3, out byte[] data4)
		{
			using (BinaryReader reader = new BinaryReader(new MemoryStream(guid.ToByteArray(), false)))
			{
				data1 = reader.ReadUInt32();
				data2 = reader.ReadUInt16();
				data3 = reader.ReadUInt16();
				data4 = reader.ReadBytes(8);
			}
		}
	}
}
