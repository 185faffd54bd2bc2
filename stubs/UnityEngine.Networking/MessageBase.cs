// Stand-in for Unity's UNet MessageBase: a network message. Unless a subclass overrides Serialize / Deserialize,
// its public instance fields are written and read in declaration order (base class fields first), which is what
// UNet's code generator produced.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Networking
{
	public abstract class MessageBase
	{
		/// <summary>
		/// Unity's own MessageBase leaves both methods empty and its weaver writes overrides into
		/// each message class at build time; here a subclass without overrides gets this reflection
		/// walk at run time.
		/// </summary>
		public virtual void Deserialize(NetworkReader reader) { MessageFields.ReadFields(this, reader); }
		public virtual void Serialize(NetworkWriter writer) { MessageFields.WriteFields(this, writer); }
	}

	// Field-by-field serialization by reflection: primitives, string, enums, Vector2/3/4, Quaternion, Color,
	// NetworkInstanceId, byte[], arrays and List<T> of those, and structs / classes made of public fields.
	internal static class MessageFields
	{
		static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

		static FieldInfo[] FieldsOf(Type type)
		{
			lock (s_Fields)
			{
				FieldInfo[] found;
				if (s_Fields.TryGetValue(type, out found)) return found;
				List<Type> chain = new List<Type>();
				for (Type t = type; t != null && t != typeof(MessageBase) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
					chain.Insert(0, t);
				List<FieldInfo> fields = new List<FieldInfo>();
				foreach (Type t in chain)
				{
					List<FieldInfo> own = new List<FieldInfo>();
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
						if (!f.IsNotSerialized) own.Add(f);
					own.Sort((a, b) => a.MetadataToken.CompareTo(b.MetadataToken));
					fields.AddRange(own);
				}
				found = fields.ToArray();
				s_Fields[type] = found;
				return found;
			}
		}

		internal static void WriteFields(object obj, NetworkWriter w)
		{
			foreach (FieldInfo f in FieldsOf(obj.GetType())) WriteValue(w, f.FieldType, f.GetValue(obj));
		}

		internal static void ReadFields(object obj, NetworkReader r)
		{
			foreach (FieldInfo f in FieldsOf(obj.GetType())) f.SetValue(obj, ReadValue(r, f.FieldType));
		}

		static void WriteValue(NetworkWriter w, Type t, object v)
		{
			if (t.IsEnum) { t = Enum.GetUnderlyingType(t); v = Convert.ChangeType(v, t); }
			if (t == typeof(int)) w.Write((int)v);
			else if (t == typeof(uint)) w.Write((uint)v);
			else if (t == typeof(short)) w.Write((short)v);
			else if (t == typeof(ushort)) w.Write((ushort)v);
			else if (t == typeof(long)) w.Write((long)v);
			else if (t == typeof(ulong)) w.Write((ulong)v);
			else if (t == typeof(byte)) w.Write((byte)v);
			else if (t == typeof(sbyte)) w.Write((sbyte)v);
			else if (t == typeof(float)) w.Write((float)v);
			else if (t == typeof(double)) w.Write((double)v);
			else if (t == typeof(bool)) w.Write((bool)v);
			else if (t == typeof(char)) w.Write((char)v);
			else if (t == typeof(string)) w.Write((string)v);
			else if (t == typeof(Vector2)) w.Write((Vector2)v);
			else if (t == typeof(Vector3)) w.Write((Vector3)v);
			else if (t == typeof(Vector4)) w.Write((Vector4)v);
			else if (t == typeof(Quaternion)) w.Write((Quaternion)v);
			else if (t == typeof(Color)) w.Write((Color)v);
			else if (t == typeof(NetworkInstanceId)) w.WritePackedUInt32(((NetworkInstanceId)v).Value);
			else if (t == typeof(byte[])) w.WriteBytesFull((byte[])v);
			else if (t.IsArray || IsList(t))
			{
				IList list = (IList)v;
				if (list == null) { w.Write(-1); return; }
				Type element = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				w.Write(list.Count);
				foreach (object item in list) WriteValue(w, element, item);
			}
			else if (IsComposite(t))
			{
				if (!t.IsValueType)
				{
					w.Write(v != null);
					if (v == null) return;
				}
				WriteFields(v, w);
			}
			else throw new NotSupportedException("MessageBase field of type " + t.FullName + " can't be sent");
		}

		static object ReadValue(NetworkReader r, Type t)
		{
			if (t.IsEnum) return Enum.ToObject(t, ReadValue(r, Enum.GetUnderlyingType(t)));
			if (t == typeof(int)) return r.ReadInt32();
			if (t == typeof(uint)) return r.ReadUInt32();
			if (t == typeof(short)) return r.ReadInt16();
			if (t == typeof(ushort)) return r.ReadUInt16();
			if (t == typeof(long)) return r.ReadInt64();
			if (t == typeof(ulong)) return r.ReadUInt64();
			if (t == typeof(byte)) return r.ReadByte();
			if (t == typeof(sbyte)) return r.ReadSByte();
			if (t == typeof(float)) return r.ReadSingle();
			if (t == typeof(double)) return r.ReadDouble();
			if (t == typeof(bool)) return r.ReadBoolean();
			if (t == typeof(char)) return r.ReadChar();
			if (t == typeof(string)) return r.ReadString();
			if (t == typeof(Vector2)) return r.ReadVector2();
			if (t == typeof(Vector3)) return r.ReadVector3();
			if (t == typeof(Vector4)) return r.ReadVector4();
			if (t == typeof(Quaternion)) return r.ReadQuaternion();
			if (t == typeof(Color)) return r.ReadColor();
			if (t == typeof(NetworkInstanceId)) return new NetworkInstanceId(r.ReadPackedUInt32());
			if (t == typeof(byte[])) return r.ReadBytesAndSize();
			if (t.IsArray || IsList(t))
			{
				int n = r.ReadInt32();
				if (n < 0) return null;
				Type element = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				IList list = t.IsArray ? (IList)Array.CreateInstance(element, n) : (IList)Activator.CreateInstance(t);
				for (int i = 0; i < n; i++)
				{
					object item = ReadValue(r, element);
					if (t.IsArray) list[i] = item; else list.Add(item);
				}
				return list;
			}
			if (IsComposite(t))
			{
				if (!t.IsValueType && !r.ReadBoolean()) return null;
				object obj = Activator.CreateInstance(t, true);
				ReadFields(obj, r);
				return obj;
			}
			// Where UNet's weaver rejects an unsupported field type when the project is built,
			// this stub throws only when such a message is sent or received.
			throw new NotSupportedException("MessageBase field of type " + t.FullName + " can't be received");
		}

		static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

		// A plain struct or class of public fields (not an engine object, delegate or interface).
		static bool IsComposite(Type t)
		{
			return !t.IsPrimitive && !t.IsInterface && !t.IsAbstract && !t.IsPointer
				&& !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t);
		}
	}
}
