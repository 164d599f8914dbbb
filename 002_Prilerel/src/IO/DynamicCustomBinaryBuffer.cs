using System;
using System.Buffers.Binary;
using System.IO;
using Microsoft.Xna.Framework;

namespace Prilerel.IO {
	/// <summary>
	/// A byte buffer written and read in order, little-endian. The capacity given at creation is only a start: the
	/// buffer grows as it is written, and only the written bytes are sent or saved. The read position stays with the
	/// instance, so separate calls on the same buffer carry on where the last one stopped.
	/// </summary>
	public class DynamicCustomBinaryBuffer {
		byte[] _data;
		int _length;
		int _position;

		public DynamicCustomBinaryBuffer(int initialCapacity) {
			_data = new byte[System.Math.Max(initialCapacity, 16)];
		}

		/// <summary>
		/// Wraps data that is already written; reading starts at its first byte.
		/// </summary>
		public DynamicCustomBinaryBuffer(byte[] data) {
			_data = data;
			_length = data.Length;
		}

		Span<byte> Next(int count) {
			if (_length + count > _data.Length)
				Array.Resize(ref _data, System.Math.Max(_data.Length * 2, _length + count));
			var span = new Span<byte>(_data, _length, count);
			_length += count;
			return span;
		}

		ReadOnlySpan<byte> Take(int count) {
			if (_position + count > _length)
				throw new EndOfStreamException("Read past the written end of the buffer.");
			var span = new ReadOnlySpan<byte>(_data, _position, count);
			_position += count;
			return span;
		}

		public void Write(byte v) { Next(1)[0] = v; }
		public void Write(short v) { BinaryPrimitives.WriteInt16LittleEndian(Next(2), v); }
		public void Write(ushort v) { BinaryPrimitives.WriteUInt16LittleEndian(Next(2), v); }
		public void Write(int v) { BinaryPrimitives.WriteInt32LittleEndian(Next(4), v); }
		public void Write(uint v) { BinaryPrimitives.WriteUInt32LittleEndian(Next(4), v); }
		public void Write(long v) { BinaryPrimitives.WriteInt64LittleEndian(Next(8), v); }
		public void Write(float v) { BinaryPrimitives.WriteSingleLittleEndian(Next(4), v); }

		public void Write(Vector3 v) {
			Write(v.X);
			Write(v.Y);
			Write(v.Z);
		}

		public byte ReadByte() { return Take(1)[0]; }
		public short ReadShort() { return BinaryPrimitives.ReadInt16LittleEndian(Take(2)); }
		public ushort ReadUshort() { return BinaryPrimitives.ReadUInt16LittleEndian(Take(2)); }
		public int ReadInt32() { return BinaryPrimitives.ReadInt32LittleEndian(Take(4)); }
		public uint ReadUInt32() { return BinaryPrimitives.ReadUInt32LittleEndian(Take(4)); }
		public long ReadLong() { return BinaryPrimitives.ReadInt64LittleEndian(Take(8)); }
		public float ReadFloat() { return BinaryPrimitives.ReadSingleLittleEndian(Take(4)); }

		public Vector3 ReadVector3() {
			float x = ReadFloat();
			float y = ReadFloat();
			return new Vector3(x, y, ReadFloat());
		}

		/// <summary>
		/// Writes the written bytes, not the capacity.
		/// </summary>
		public void WriteToStream(Stream s) {
			s.Write(_data, 0, _length);
		}

		/// <summary>
		/// Replaces the content with count bytes from the stream and starts reading at the first of them.
		/// </summary>
		public void ReadFromStream(Stream s, int count) {
			if (_data.Length < count)
				_data = new byte[count];
			int read = 0;
			while (read < count) {
				int n = s.Read(_data, read, count - read);
				if (n <= 0)
					throw new EndOfStreamException();
				read += n;
			}
			_length = count;
			_position = 0;
		}
	}
}
