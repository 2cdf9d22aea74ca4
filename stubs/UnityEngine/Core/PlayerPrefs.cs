// Stand-in for UnityEngine.PlayerPrefs: key/value pairs kept in the file Host.prefsPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine {

public static class PlayerPrefs {
	static Dictionary<string, object> sValues;
	internal static bool sDirty;

	static Dictionary<string, object> Values {
		get {
			if (sValues != null) return sValues;
			sValues = new Dictionary<string, object>();
			if (File.Exists(Host.prefsPath)) {
				foreach (string line in File.ReadAllLines(Host.prefsPath)) {
					string[] p = line.Split('\t');
					if (p.Length != 3) continue;
					string key = Unescape(p[0]), v = Unescape(p[2]);
					if (p[1] == "i") sValues[key] = int.Parse(v, CultureInfo.InvariantCulture);
					else if (p[1] == "f") sValues[key] = float.Parse(v, CultureInfo.InvariantCulture);
					else sValues[key] = v;
				}
			}
			return sValues;
		}
	}

	static object Get(string key) { object v; return Values.TryGetValue(key, out v) ? v : null; }
	static void Set(string key, object value) { Values[key] = value; sDirty = true; }

	public static int GetInt(string key) { return GetInt(key, 0); }
	public static int GetInt(string key, int defaultValue) { object v = Get(key); return v is int ? (int)v : defaultValue; }
	public static float GetFloat(string key) { return GetFloat(key, 0f); }
	public static float GetFloat(string key, float defaultValue) { object v = Get(key); return v is float ? (float)v : defaultValue; }
	public static string GetString(string key) { return GetString(key, ""); }
	public static string GetString(string key, string defaultValue) { object v = Get(key); return v is string ? (string)v : defaultValue; }
	public static void SetInt(string key, int value) { Set(key, value); }
	public static void SetFloat(string key, float value) { Set(key, value); }
	public static void SetString(string key, string value) { Set(key, value ?? ""); }
	public static bool HasKey(string key) { return Values.ContainsKey(key); }
	public static void DeleteKey(string key) { if (Values.Remove(key)) sDirty = true; }
	public static void DeleteAll() { Values.Clear(); sDirty = true; }

	/// <summary>
	/// Unity also writes its prefs to disk by itself when the application quits; here the file
	/// changes only when Save runs, directly or through Flush while a change is pending.
	/// </summary>
	public static void Save() {
		if (sValues == null) return;
		var sb = new StringBuilder();
		foreach (KeyValuePair<string, object> kv in sValues) {
			string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
			string v = kv.Value is float ? ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
			sb.Append(Escape(kv.Key)).Append('\t').Append(type).Append('\t').Append(Escape(v)).Append('\n');
		}
		string dir = Path.GetDirectoryName(Path.GetFullPath(Host.prefsPath));
		Directory.CreateDirectory(dir);
		File.WriteAllText(Host.prefsPath, sb.ToString());
		sDirty = false;
	}

	internal static void Flush() { if (sDirty) Save(); }
	internal static void Reload() { sValues = null; sDirty = false; }

	static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
	static string Unescape(string s) {
		if (s.IndexOf('\\') < 0) return s;
		var sb = new StringBuilder();
		for (int i = 0; i < s.Length; i++) {
			char c = s[i];
			if (c == '\\' && i + 1 < s.Length) {
				c = s[++i];
				sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			} else sb.Append(c);
		}
		return sb.ToString();
	}
}

}
