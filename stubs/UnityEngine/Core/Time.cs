// Stand-in for UnityEngine.Time: fixed 1/60 s frames scaled by timeScale, 0.02 s fixed steps.
using System;

namespace UnityEngine {

public static class Time {
	internal static double sTime, sFixedTime, sUnscaledTime;
	internal static float sDeltaTime, sUnscaledDeltaTime, sFixedDeltaTime = 0.02f;
	internal static bool sInFixedStep;

	public static float deltaTime { get { return sInFixedStep ? sFixedDeltaTime : sDeltaTime; } }
	public static float fixedDeltaTime { get { return sFixedDeltaTime; } set { sFixedDeltaTime = value; } }
	public static float time { get { return (float)(sInFixedStep ? sFixedTime : sTime); } }
	public static float unscaledDeltaTime { get { return sUnscaledDeltaTime; } }
	public static float unscaledTime { get { return (float)sUnscaledTime; } }
	public static float timeScale = 1f;

	internal static void Reset() {
		sTime = sFixedTime = sUnscaledTime = 0;
		sDeltaTime = sUnscaledDeltaTime = 0;
		sFixedDeltaTime = 0.02f;
		sInFixedStep = false;
		timeScale = 1f;
	}
}

}
