// Stand-in for GoKit's tweens: AbstractGoTween, GoTween, GoTweenChain (linear ease).
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoTweenCollectionConfig
{
}

public abstract class AbstractGoTween
{
	public bool autoRemoveOnComplete = true;
	public float timeScale = 1f;

	internal bool mPlaying, mDone, mKilled;
	protected Action<AbstractGoTween> mOnComplete;

	public AbstractGoTween setOnCompleteHandler(Action<AbstractGoTween> onComplete)
	{
		mOnComplete = onComplete;
		return this;
	}

	public void play()
	{
		mPlaying = true;
	}

	public void destroy()
	{
		mKilled = true;
		Go.removeTween(this);
	}

	// runs the tween for dt seconds; returns the time left over once it is done
	internal abstract float advance(float dt);

	internal abstract void killTarget(object target);

	protected void Complete()
	{
		mDone = true;
		if (mOnComplete != null)
			mOnComplete(this);
	}
}

public class GoTween : AbstractGoTween
{
	public object target;
	public float duration;

	float mElapsed;
	bool mDidInit;
	Action mInit;
	Action<float> mApply;

	internal GoTween(object target, float duration, Action init, Action<float> apply)
	{
		this.target = target;
		this.duration = duration;
		mInit = init;
		mApply = apply;
	}

	bool TargetDestroyed()
	{
		UnityEngine.Object unityObject = target as UnityEngine.Object;
		return unityObject == null && (object)unityObject != null;
	}

	internal override float advance(float dt)
	{
		if (mDone)
			return dt;
		if (mKilled || TargetDestroyed())
		{
			mKilled = true;
			mDone = true;
			return dt;
		}
		if (!mDidInit)
		{
			mDidInit = true;
			if (mInit != null)
				mInit();
		}
		mElapsed += dt * timeScale;
		if (mApply != null)
			mApply(duration > 0f ? Mathf.Clamp01(mElapsed / duration) : 1f);
		if (mElapsed < duration)
			return 0f;
		Complete();
		return (mElapsed - duration) / timeScale;
	}

	internal override void killTarget(object target)
	{
		if (this.target != null && ReferenceEquals(this.target, target))
			destroy();
	}
}

public class GoTweenChain : AbstractGoTween
{
	List<AbstractGoTween> mItems = new List<AbstractGoTween>();
	int mIndex;

	public GoTweenChain() : this(new GoTweenCollectionConfig())
	{
	}

	/// <summary>
	/// The config is ignored here: unlike GoKit's, it carries no iterations or loop type, so a
	/// chain always plays through once.
	/// </summary>
	public GoTweenChain(GoTweenCollectionConfig config)
	{
		Go.addTween(this);
	}

	public GoTweenChain append(AbstractGoTween tween)
	{
		Go.removeTween(tween);
		tween.mPlaying = true;
		mItems.Add(tween);
		return this;
	}

	public GoTweenChain appendDelay(float delay)
	{
		mItems.Add(new GoTween(null, delay, null, null));
		return this;
	}

	internal override float advance(float dt)
	{
		if (mDone || mKilled)
			return dt;
		dt *= timeScale;
		while (mIndex < mItems.Count)
		{
			dt = mItems[mIndex].advance(dt);
			if (mKilled)
				return 0f;
			if (!mItems[mIndex].mDone)
				return 0f;
			mIndex++;
		}
		Complete();
		return dt / timeScale;
	}

	internal override void killTarget(object target)
	{
		foreach (AbstractGoTween item in mItems)
			item.killTarget(target);
	}
}
