// Stand-in for Unity's UNet NetworkReader: reads back, in order, what a NetworkWriter wrote.
using System;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
	public class NetworkReader
	{
		readonly BinaryReader m_Reader;

		public NetworkReader(byte[] buffer) { m_Reader = new BinaryReader(new MemoryStream(buffer ?? new byte[0], false)); }

		public byte ReadByte() { return m_Reader.ReadByte(); }
		public sbyte ReadSByte() { return m_Reader.ReadSByte(); }
		public short ReadInt16() { return m_Reader.ReadInt16(); }
		public ushort ReadUInt16() { return m_Reader.ReadUInt16(); }
		public int ReadInt32() { return m_Reader.ReadInt32(); }
		public uint ReadUInt32() { return m_Reader.ReadUInt32(); }
		public long ReadInt64() { return m_Reader.ReadInt64(); }
		public ulong ReadUInt64() { return m_Reader.ReadUInt64(); }
		public float ReadSingle() { return m_Reader.ReadSingle(); }
		public double ReadDouble() { return m_Reader.ReadDouble(); }
		public bool ReadBoolean() { return m_Reader.ReadBoolean(); }
		public char ReadChar() { return (char)m_Reader.ReadUInt16(); }

		public string ReadString()
		{
			// The length prefix here is a 32-bit int, while Unity's NetworkReader reads a 16-bit
			// string length.
			int n = m_Reader.ReadInt32();
			return Encoding.UTF8.GetString(ReadExactly(n));
		}

		public Vector2 ReadVector2() { return new Vector2(ReadSingle(), ReadSingle()); }
		public Vector3 ReadVector3() { return new Vector3(ReadSingle(), ReadSingle(), ReadSingle()); }
		public Vector4 ReadVector4() { return new Vector4(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle()); }
		public Quaternion ReadQuaternion() { return new Quaternion(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle()); }
		public Color ReadColor() { return new Color(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle()); }

		public byte[] ReadBytesAndSize()
		{
			// This size prefix is also a 32-bit int, and a negative size gives null; Unity reads a
			// 16-bit size.
			int n = m_Reader.ReadInt32();
			return n < 0 ? null : ReadExactly(n);
		}

		public uint ReadPackedUInt32()
		{
			byte a0 = ReadByte();
			if (a0 < 241) return a0;
			byte a1 = ReadByte();
			if (a0 <= 248) return (uint)(240 + 256 * (a0 - 241) + a1);
			byte a2 = ReadByte();
			if (a0 == 249) return (uint)(2288 + 256 * a1 + a2);
			byte a3 = ReadByte();
			if (a0 == 250) return (uint)(a1 + (a2 << 8) + (a3 << 16));
			byte a4 = ReadByte();
			return (uint)(a1 + (a2 << 8) + (a3 << 16) + (a4 << 24));
		}

		byte[] ReadExactly(int n)
		{
			byte[] bytes = m_Reader.ReadBytes(n);
			if (bytes.Length != n) throw new EndOfStreamException("NetworkReader: message too short");
			return bytes;
		}
	}
}
