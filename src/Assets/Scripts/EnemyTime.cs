/*
 * Unity's frame and fixed time steps, both scaled by one shared multiplier; 0.5 halves every
 * movement that reads them.
 */
using UnityEngine;

public static class EnemyTime
{
	public static float multiplier = 1.0f;

	public static float deltaTime
	{
		get { return Time.deltaTime * multiplier; }
	}

	public static float fixedDeltaTime
	{
		get { return Time.fixedDeltaTime * multiplier; }
	}
}
