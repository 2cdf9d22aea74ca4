/*
 * Reads "key=value" lines from a text resource into a static table on the first Get call. It
 * returns the stored text for a key, optionally run through string.Format, and hands back unknown
 * keys unchanged.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

public static class EMLocalizedText
{
	static Dictionary<string, string> mTexts;

	static void Load()
	{
		// The table is created before the resource is checked, so a missing resource leaves it
		// empty rather than null, and later calls don't retry the load.
		mTexts = new Dictionary<string, string>();

		TextAsset asset = Resources.Load<TextAsset>("Localization/English");
		if (asset == null)
		{
			Debug.LogError("EMLocalizedText: Localization/English not found");
			return;
		}

		string[] lines = asset.text.Split('\n');
		for (int i = 0; i < lines.Length; i++)
		{
			string line = lines[i].TrimEnd('\r');
			int separator = line.IndexOf('=');
			// Skips comment lines, lines with no "=", and lines starting with "=" (an empty key);
			// "title = Hi" gives key "title" and value " Hi".
			if (line.StartsWith("#") || separator <= 0)
			{
				continue;
			}

			// Only the key is trimmed. A backslash followed by n in a value becomes a line break,
			// and a repeated key keeps its last value.
			mTexts[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Replace("\\n", "\n");
		}
	}

	public static string Get(string key)
	{
		if (mTexts == null)
		{
			Load();
		}

		string text;
		if (key != null && mTexts.TryGetValue(key, out text))
		{
			return text;
		}

		return key;
	}

	public static string Get(string key, params object[] args)
	{
		string text = Get(key);
		if (text == null || args == null)
		{
			return text;
		}

		try
		{
			// If the pattern is malformed or has too few arguments, the error is logged and the
			// raw text is returned.
			return string.Format(text, args);
		}
		catch (FormatException)
		{
			Debug.LogError("EMLocalizedText: bad parameters for " + key);
			return text;
		}
	}

	public static string FormatNumber(int number)
	{
		// Always uses commas and no decimals, whatever the device culture: 1234567 gives
		// "1,234,567".
		return number.ToString("N0", CultureInfo.InvariantCulture);
	}
}
