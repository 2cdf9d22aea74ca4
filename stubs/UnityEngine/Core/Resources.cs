// Stand-in for UnityEngine.Resources, TextAsset and AsyncOperation: text assets read from Resources/ beside the program.
using System;
using System.IO;

namespace UnityEngine {

public class TextAsset : Object {
	string mText;
	public TextAsset(string text) { mText = text; }
	public string text { get { return mText; } }
}

public class AsyncOperation { }

public static class Resources {
	public static T Load<T>(string path) where T : Object {
		// Only TextAsset loads here, from a Resources folder beside the program; Unity loads any
		// asset type built into the player.
		if (typeof(T) != typeof(TextAsset)) return null;
		foreach (string ext in new string[] { ".txt", ".json", ".bytes", "" }) {
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
			if (File.Exists(file)) return (T)(Object)new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
		}
		return null;
	}

	public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
}

}
