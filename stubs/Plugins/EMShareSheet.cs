// Stand-in for the EMShareSheet plug-in (the native share sheet): logs what it is asked to share.
using UnityEngine;

public static class EMShareSheet
{
	public static void ShowShareSheet(string text, string url, Texture2D image)
	{
		Debug.Log("ShareSheet: \"" + text + "\" " + url + (image != null ? " with image" : ""));
	}
}
