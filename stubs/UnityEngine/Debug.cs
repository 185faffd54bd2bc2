// Stand-in for Unity's Debug: log lines go to standard output (warnings and errors prefixed) and to Application's log callbacks.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { Write(LogType.Log, message, null); }
		public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args), null); }
		public static void LogWarning(object message) { Write(LogType.Warning, message, null); }
		public static void LogError(object message) { Write(LogType.Error, message, null); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, GameFrames(exception.StackTrace)); }

		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }

		// The stack without the frames of the reflection call that ran the script (as Unity's console shows it).
		static string GameFrames(string stack)
		{
			if (stack == null) return null;
			List<string> lines = new List<string>();
			foreach (string line in stack.Split('\n'))
			{
				string l = line.TrimEnd('\r');
				if (l.Contains("at System.Reflection.") || l.Contains("at UnityEngine.EngineLoop.Call(")) continue;
				lines.Add(l);
			}
			return string.Join("\n", lines);
		}

		static void Write(LogType type, object message, string stack)
		{
			string text = message == null ? "Null" : message.ToString();
			string line;
			switch (type)
			{
				case LogType.Warning: line = "Warning: " + text; break;
				case LogType.Error: line = "Error: " + text; break;
				case LogType.Exception: line = "Exception: " + text + (stack != null ? "\n" + stack : ""); break;
				default: line = text; break;
			}
			Console.Out.WriteLine(line);
			Console.Out.Flush();
			Application.RaiseLog(text, stack ?? string.Empty, type);
		}
	}
}
