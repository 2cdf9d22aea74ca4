// Stand-in for UnityEngine.SceneManagement: scenes are builders registered with Host.RegisterScene, loaded at the end of the frame.
using System;

namespace UnityEngine.SceneManagement {

public struct Scene {
	internal string mName;
	public string name { get { return mName; } }
}

public static class SceneManager {
	public static void LoadScene(string sceneName) { PlayerLoop.sPendingScene = sceneName; }
	public static Scene GetActiveScene() { return new Scene { mName = PlayerLoop.sActiveScene }; }
}

}
