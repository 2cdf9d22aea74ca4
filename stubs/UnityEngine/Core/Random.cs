// Stand-in for UnityEngine.Random: one seedable System.Random; float Range includes max, int Range excludes it.
using System;

namespace UnityEngine {

public static class Random {
	static System.Random sRandom = new System.Random();

	public static void InitState(int seed) { sRandom = new System.Random(seed); }
	/// <summary>
	/// NextDouble never reaches 1, unlike Unity's inclusive value.
	/// </summary>
	public static float value { get { return (float)sRandom.NextDouble(); } }
	public static float Range(float min, float max) { return min + (max - min) * value; }
	public static int Range(int min, int max) { return max > min ? min + sRandom.Next(max - min) : min; }
}

}
