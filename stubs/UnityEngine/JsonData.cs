// Stand-in for Unity's serialized asset data: fills an object's serialized fields (public or [SerializeField]) from JSON, as JsonUtility.FromJsonOverwrite does; an asset reference is its Resources path (a string).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// Fills an object's public and [SerializeField] fields from JSON, walking its class chain up
	/// to Object and recursing into nested objects, arrays and lists; unlike Unity's JsonUtility,
	/// which stores object references as instance IDs, a field holding an asset reads a Resources
	/// path string and loads it through Resources.Load, and NamedType reads a "$type" entry that
	/// JsonUtility does not use.
	/// </summary>
	internal static class JsonData
	{
		// The class named by a top-level "$type" (searched in the loaded assemblies), or null.
		internal static Type NamedType(string json)
		{
			using (JsonDocument doc = JsonDocument.Parse(json))
			{
				JsonElement t;
				if (doc.RootElement.ValueKind != JsonValueKind.Object || !doc.RootElement.TryGetProperty("$type", out t) || t.ValueKind != JsonValueKind.String) return null;
				string name = t.GetString();
				foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				{
					Type found = a.GetType(name, false);
					if (found != null) return found;
				}
				return null;
			}
		}

		internal static void Overwrite(string json, object target)
		{
			using (JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
				Fill(doc.RootElement, target);
		}

		static void Fill(JsonElement e, object target)
		{
			if (e.ValueKind != JsonValueKind.Object) return;
			for (Type t = target.GetType(); t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsLiteral || f.IsInitOnly || f.IsNotSerialized) continue;
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
					JsonElement v;
					if (!e.TryGetProperty(f.Name, out v)) continue;
					object value;
					if (Read(v, f.FieldType, f.GetValue(target), out value)) f.SetValue(target, value);
				}
		}

		static bool Read(JsonElement v, Type type, object current, out object value)
		{
			value = null;
			// an asset reference is written as its Resources path
			if (typeof(Object).IsAssignableFrom(type))
			{
				if (v.ValueKind != JsonValueKind.String) return false;
				value = Resources.Load(v.GetString(), type);
				return true;
			}
			if (typeof(Delegate).IsAssignableFrom(type)) return false;
			if (v.ValueKind == JsonValueKind.Null) return false;
			if (type == typeof(string)) { if (v.ValueKind != JsonValueKind.String) return false; value = v.GetString(); return true; }
			if (type == typeof(bool)) { if (v.ValueKind == JsonValueKind.True || v.ValueKind == JsonValueKind.False) { value = v.GetBoolean(); return true; } if (v.ValueKind == JsonValueKind.Number) { value = v.GetDouble() != 0; return true; } return false; }
			if (type.IsEnum)
			{
				if (v.ValueKind == JsonValueKind.Number) { value = Enum.ToObject(type, v.GetInt64()); return true; }
				if (v.ValueKind == JsonValueKind.String) { value = Enum.Parse(type, v.GetString(), true); return true; }
				return false;
			}
			if (type.IsPrimitive)
			{
				if (v.ValueKind != JsonValueKind.Number) return false;
				value = Convert.ChangeType(v.GetDouble(), type, System.Globalization.CultureInfo.InvariantCulture);
				if (type == typeof(int)) value = (int)v.GetInt64();
				else if (type == typeof(long)) value = v.GetInt64();
				return true;
			}
			if (type.IsArray)
			{
				if (v.ValueKind != JsonValueKind.Array) return false;
				Type et = type.GetElementType();
				List<object> items = ReadItems(v, et);
				Array a = Array.CreateInstance(et, items.Count);
				for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
				value = a;
				return true;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				if (v.ValueKind != JsonValueKind.Array) return false;
				IList list = (IList)Activator.CreateInstance(type);
				foreach (object item in ReadItems(v, type.GetGenericArguments()[0])) list.Add(item);
				value = list;
				return true;
			}
			if (v.ValueKind != JsonValueKind.Object) return false;
			object obj = current ?? (type.IsValueType ? Activator.CreateInstance(type) : EngineLoop.CreateComponentInstance(type));
			Fill(v, obj);
			value = obj;
			return true;
		}

		static List<object> ReadItems(JsonElement v, Type et)
		{
			List<object> items = new List<object>();
			foreach (JsonElement item in v.EnumerateArray())
			{
				object o;
				if (!Read(item, et, null, out o)) o = et.IsValueType ? Activator.CreateInstance(et) : null;
				items.Add(o);
			}
			return items;
		}
	}
}
