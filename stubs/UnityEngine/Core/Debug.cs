// Stand-in for UnityEngine.Debug: log lines go to Host.log and Host.onLog; isDebugBuild follows the build configuration.
using System;

namespace UnityEngine {

public static class Debug {
	// true in the editor and in development builds: here, a build in the Debug configuration
#if DEBUG
	public static bool isDebugBuild { get; set; } = true;
#else
	public static bool isDebugBuild { get; set; }
#endif
	public static void Log(object message) { Host.Write(message == null ? "Null" : message.ToString()); }
	public static void LogWarning(object message) { Host.Write("Warning: " + message); }
	public static void LogError(object message) { Host.Write("Error: " + message); }
	public static void DrawLine(Vector3 start, Vector3 end) { }
}

}
