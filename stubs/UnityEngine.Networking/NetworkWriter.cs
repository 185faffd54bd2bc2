// Stand-in for Unity's UNet NetworkWriter: writes values into a little-endian binary buffer (the payload of a message).
using System;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
	public class NetworkWriter
	{
		readonly MemoryStream m_Stream = new MemoryStream();
		readonly BinaryWriter m_Writer;

		public NetworkWriter() { m_Writer = new BinaryWriter(m_Stream); }

		public byte[] ToArray() { m_Writer.Flush(); return m_Stream.ToArray(); }

		public void Write(byte value) { m_Writer.Write(value); }
		public void Write(sbyte value) { m_Writer.Write(value); }
		public void Write(short value) { m_Writer.Write(value); }
		public void Write(ushort value) { m_Writer.Write(value); }
		public void Write(int value) { m_Writer.Write(value); }
		public void Write(uint value) { m_Writer.Write(value); }
		public void Write(long value) { m_Writer.Write(value); }
		public void Write(ulong value) { m_Writer.Write(value); }
		public void Write(float value) { m_Writer.Write(value); }
		public void Write(double value) { m_Writer.Write(value); }
		public void Write(bool value) { m_Writer.Write(value); }
		public void Write(char value) { m_Writer.Write((ushort)value); }

		// Byte count then UTF-8 bytes; null is written as the empty string (as UNet did).
		public void Write(string value)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(value ?? string.Empty);
			// The length prefix here is a four-byte int with no length check; UNet wrote a
			// two-byte count and threw an exception on a string longer than its maximum.
			m_Writer.Write(bytes.Length);
			m_Writer.Write(bytes);
		}

		public void Write(Vector2 value) { Write(value.x); Write(value.y); }
		public void Write(Vector3 value) { Write(value.x); Write(value.y); Write(value.z); }
		public void Write(Vector4 value) { Write(value.x); Write(value.y); Write(value.z); Write(value.w); }
		public void Write(Quaternion value) { Write(value.x); Write(value.y); Write(value.z); Write(value.w); }
		public void Write(Color value) { Write(value.r); Write(value.g); Write(value.b); Write(value.a); }

		// Count then bytes (-1 for null); ReadBytesAndSize reads it back.
		public void WriteBytesFull(byte[] buffer)
		{
			if (buffer == null) { m_Writer.Write(-1); return; }
			m_Writer.Write(buffer.Length);
			m_Writer.Write(buffer);
		}

		// UNet's variable-length encoding: 1 byte up to 240, up to 5 bytes for large values.
		public void WritePackedUInt32(uint value)
		{
			if (value <= 240) { Write((byte)value); return; }
			if (value <= 2287)
			{
				Write((byte)((value - 240) / 256 + 241));
				Write((byte)((value - 240) % 256));
				return;
			}
			if (value <= 67823)
			{
				Write((byte)249);
				Write((byte)((value - 2288) / 256));
				Write((byte)((value - 2288) % 256));
				return;
			}
			if (value <= 16777215)
			{
				Write((byte)250);
				Write((byte)(value & 0xFF));
				Write((byte)((value >> 8) & 0xFF));
				Write((byte)((value >> 16) & 0xFF));
				return;
			}
			Write((byte)251);
			Write((byte)(value & 0xFF));
			Write((byte)((value >> 8) & 0xFF));
			Write((byte)((value >> 16) & 0xFF));
			Write((byte)((value >> 24) & 0xFF));
		}
	}
}
