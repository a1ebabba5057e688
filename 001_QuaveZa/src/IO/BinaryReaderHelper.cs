/*
 * Wraps a BinaryReader so that the type of the out variable picks the matching Read overload, each
 * reading one value of that size from the current position. Only the constructor sets reader, so a
 * default instance has none.
 */
using System;
using System.IO;

namespace QuaveZa.IO
{
	public struct BinaryReaderHelper
	{
		public BinaryReaderHelper(BinaryReader reader)
		{
			if (reader == null) throw new ArgumentNullException("reader");

			this.reader = reader;
		}

		public void Read(out bool value)
		{
			value = reader.ReadBoolean();
		}
		public void Read(out byte value)
		{
			value = reader.ReadByte();
		}
		public void Read(out short value)
		{
			value = reader.ReadInt16();
		}
		public void Read(out int value)
		{
			value = reader.ReadInt32();
		}
		public void Read(out long value)
		{
			value = reader.ReadInt64();
		}
		public void Read(out ushort value)
		{
			value = reader.ReadUInt16();
		}
		public void Read(out uint value)
		{
			value = reader.ReadUInt32();
		}
		public void Read(out ulong value)
		{
			value = reader.ReadUInt64();
		}

		private BinaryReader reader;
	}
}
