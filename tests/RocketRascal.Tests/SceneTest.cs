using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Each test: a fresh PlayerPrefs file, the static switches off, Random seeded, scene "Main" started.
public abstract class SceneTest : IDisposable
{
	/// <summary>
	/// A separate folder per test, deleted in Dispose.
	/// </summary>
	readonly string mDir = Path.Combine(Path.GetTempPath(), "rascal-tests", Guid.NewGuid().ToString("N"));

	// the game's static numbers and switches as a fresh launch has them, since the tests share one process
	static readonly List<KeyValuePair<FieldInfo, object>> sLaunchStatics = LaunchStatics();

	static List<KeyValuePair<FieldInfo, object>> LaunchStatics()
	{
		var values = new List<KeyValuePair<FieldInfo, object>>();
		foreach (Type type in typeof(Game).Assembly.GetTypes())
		{
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				// Only mutable value-type statics are captured, as read when SceneTest is first
				// used. Reading fields of open generic types would throw.
				if (!type.ContainsGenericParameters && !field.IsLiteral && !field.IsInitOnly && field.FieldType.IsValueType)
				{
					values.Add(new KeyValuePair<FieldInfo, object>(field, field.GetValue(null)));
				}
			}
		}
		return values;
	}

	protected SceneTest()
	{
		// Statics are restored before anything else so Restart sees launch values.
		foreach (KeyValuePair<FieldInfo, object> launch in sLaunchStatics)
		{
			launch.Key.SetValue(null, launch.Value);
		}
		Directory.CreateDirectory(mDir);
		Host.prefsPath = Path.Combine(mDir, "PlayerPrefs.txt");
		Host.onLog = null;
		UnityPurchasing.approvePurchases = false;
		// the editor build, with its cheat keys
		Debug.isDebugBuild = true;
		// the local player logged out
		Social.failLogin = true;
		// Authenticating while failLogin is set leaves the user logged out. The switch is then
		// cleared so later logins in a test can succeed.
		Social.localUser.Authenticate(null);
		Social.failLogin = false;
		// A fixed seed makes random picks, such as pack levels, repeat run to run.
		Host.Seed(7);
		// Registered before Restart so "Main" can be started.
		MainScene.Register();
		Restart();
	}

	protected static void Restart()
	{
		Host.Start("Main");
		Host.Frames(1);
	}

	protected static void Play()
	{
		Assert.True(Host.Press("Play"));
		Host.Frames(40);
	}

	// plays frames until the run ends with a dialog or the defeat menu
	protected static void Die()
	{
		// At most 3000 frames, checked every 10.
		for (int i = 0; i < 300 && !Menus().Contains("MenuDefeat") && !Menus().Contains("MenuMissionComplete"); i++)
		{
			Host.Frames(10);
		}
	}

	public void Dispose()
	{
		UnityPurchasing.approvePurchases = false;
		Social.failLogin = false;
		Directory.Delete(mDir, true);
	}

	protected static bool Logged(string text)
	{
		return Host.log.Exists(l => l.Contains(text));
	}

	protected static int Count(string text)
	{
		return Host.log.FindAll(l => l.Contains(text)).Count;
	}

	protected static string TextOf(string name)
	{
		return GameObject.Find(name).GetComponent<UnityEngine.UI.Text>().text;
	}

	protected static string ChildText(string name)
	{
		return GameObject.Find(name).transform.FindChild("Text").GetComponent<UnityEngine.UI.Text>().text;
	}

	protected static string Screen()
	{
		return Host.DescribeScreen();
	}

	protected static string Menus()
	{
		// The first line of the screen description lists the open menus.
		return Screen().Split('\n')[0];
	}
}
