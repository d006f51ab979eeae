// Stand-in for Unity's Debug: every line goes to standard error.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		static string S(object m) { return m == null ? "Null" : m.ToString(); }
		static void Write(string s) { lock (Console.Error) Console.Error.WriteLine(s); }
		public static void Log(object message) { Write(S(message)); }
		/// <summary>
		/// Unity tags warnings and errors by their log type instead of prefixing the text.
		/// </summary>
		public static void LogWarning(object message) { Write("Warning: " + S(message)); }
		public static void LogError(object message) { Write("Error: " + S(message)); }
		public static void LogException(Exception exception) { Write("Exception: " + exception); }
	}
}
