// Stand-in for Unity's PlayerPrefs: key/value settings kept in a file in the data folder (Application.persistentDataPath/PlayerPrefs.txt), loaded lazily, written by Save.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> s_Values;
		static bool s_Dirty;
		static bool s_ExitHooked;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		// One line per key: type letter (i, f, s), tab, escaped key, tab, escaped value.
		static Dictionary<string, object> Values
		{
			get
			{
				if (s_Values != null) return s_Values;
				s_Values = new Dictionary<string, object>();
				s_Dirty = false;
				if (!s_ExitHooked)
				{
					// like Unity, what was set is written when the program ends
					s_ExitHooked = true;
					AppDomain.CurrentDomain.ProcessExit += delegate { if (s_Dirty) Save(); };
				}
				string path = FilePath;
				if (!File.Exists(path)) return s_Values;
				foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
				{
					string[] parts = line.Split('\t');
					if (parts.Length != 3) continue;
					string key = Unescape(parts[1]), value = Unescape(parts[2]);
					if (parts[0] == "i") { int i; if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) s_Values[key] = i; }
					else if (parts[0] == "f") { float f; if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) s_Values[key] = f; }
					else if (parts[0] == "s") s_Values[key] = value;
				}
				return s_Values;
			}
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string Unescape(string s)
		{
			StringBuilder b = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '\\' && i + 1 < s.Length)
				{
					char c = s[++i];
					b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
				}
				else b.Append(s[i]);
			}
			return b.ToString();
		}

		public static void SetInt(string key, int value) { Values[key] = value; s_Dirty = true; }
		public static void SetFloat(string key, float value) { Values[key] = value; s_Dirty = true; }
		public static void SetString(string key, string value) { Values[key] = value ?? string.Empty; s_Dirty = true; }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
		}
		public static string GetString(string key) { return GetString(key, string.Empty); }
		public static string GetString(string key, string defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { if (Values.Remove(key)) s_Dirty = true; }

		public static void Save()
		{
			StringBuilder b = new StringBuilder();
			foreach (KeyValuePair<string, object> kv in Values)
			{
				string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
				string value = kv.Value is float ? ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
				b.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(value)).Append('\n');
			}
			File.WriteAllText(FilePath, b.ToString(), Encoding.UTF8);
			s_Dirty = false;
		}

		// Forgets the loaded values (they are read again from the file when next asked).
		internal static void ClearCache() { s_Values = null; s_Dirty = false; }

		// Application.Quit writes what was set, as Unity does on quitting.
		internal static void SaveIfChanged() { if (s_Values != null && s_Dirty) Save(); }
	}
}
