// Stand-in for GoKit's Go: the hidden persistent object that drives every tween each frame.
using System.Collections.Generic;
using UnityEngine;

public class Go : MonoBehaviour
{
	static Go sInstance;
	static List<AbstractGoTween> sTweens = new List<AbstractGoTween>();

	internal static void addTween(AbstractGoTween tween)
	{
		if (sInstance == null)
		{
			// a destroyed driver means the engine was reset: its tweens died with it
			if ((object)sInstance != null)
				sTweens.Clear();
			GameObject go = new GameObject("GoKit");
			DontDestroyOnLoad(go);
			sInstance = go.AddComponent<Go>();
		}
		if (!sTweens.Contains(tween))
			sTweens.Add(tween);
	}

	internal static void removeTween(AbstractGoTween tween)
	{
		sTweens.Remove(tween);
	}

	public static void killAllTweens()
	{
		foreach (AbstractGoTween tween in sTweens)
			tween.mKilled = true;
		sTweens.Clear();
	}

	public static void killAllTweensWithTarget(object target)
	{
		foreach (AbstractGoTween tween in sTweens.ToArray())
			tween.killTarget(target);
	}

	void Update()
	{
		float dt = Time.deltaTime;
		foreach (AbstractGoTween tween in sTweens.ToArray())
		{
			if (tween.mKilled || !tween.mPlaying || tween.mDone || !sTweens.Contains(tween))
				continue;
			tween.advance(dt);
			if (tween.mDone && tween.autoRemoveOnComplete)
				sTweens.Remove(tween);
		}
	}
}
