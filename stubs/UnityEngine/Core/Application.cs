// Stand-in for UnityEngine.Application: an iPhone player in English; URLs and screenshots are logged.
using System;

namespace UnityEngine {

public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

public enum SystemLanguage { English = 10, French = 14, German = 15, Japanese = 22, Russian = 30, Spanish = 34 }

public static class Application {
	/// <summary>
	/// Always iPhone and English here, unlike Unity, which reports the real device.
	/// </summary>
	public static RuntimePlatform platform { get { return RuntimePlatform.IPhonePlayer; } }
	public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
	public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
	public static void CaptureScreenshot(string filename) { Debug.Log("CaptureScreenshot: " + filename); }
}

}
