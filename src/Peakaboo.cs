/*
 * Gives a hidden child object a 20 percent chance to slide out once, for 1.3s, when the avatar
 * climbs past it on screen. Start rolls the chance and deactivates the object on a miss; Update
 * waits for the avatar and an active game, then fires the slide, a mission tick and a sound. When
 * the slide-out finishes, OnSlideUpFinished places an inspiration message just above the child.
 */
using System;
using UnityEngine;

public class Peakaboo : MonoBehaviour
{
	public LevelDirector levelDirector;

	public Vector3 direction = Vector3.up;
	public float peakAmount = 250.0f;

	bool mHasPeaked;
	bool mWillPeak;

	GameObject mChild;
	GameObject mAvatar;
	Camera mCamera;

	float mPeakAmount;
	float mVariance;

	void Start()
	{
		mChild = transform.GetChild(0).gameObject;
		// Integer Range(0, 100) yields 0 to 99, so 20 of the 100 values succeed.
		mWillPeak = UnityEngine.Random.Range(0, 100) < 20;
		mHasPeaked = false;
		mPeakAmount = peakAmount;
		mCamera = GameObject.Find("Parallax2Camera").GetComponent<Camera>();
		mVariance = UnityEngine.Random.Range(-50f, 50f);

		// Objects that slide horizontally are measured with the main camera instead of the
		// parallax camera.
		if (Mathf.Abs(direction.x) > 0)
		{
			mCamera = Camera.main;
		}

		if (!mWillPeak)
		{
			// A deactivated object gets no Update calls, so a failed roll means it never peeks.
			gameObject.SetActive(false);
		}
	}

	void Update()
	{
		if (!mWillPeak || mHasPeaked)
		{
			return;
		}

		if (mAvatar == null)
		{
			mAvatar = GameObject.Find("Avatar");
		}

		if (mAvatar == null)
		{
			return;
		}

		if (!levelDirector.isGameActive)
		{
			return;
		}

		// Compares screen heights in pixels from two cameras; with mVariance of -30, the peek
		// starts while the avatar is still up to 30 pixels below the object.
		Vector3 avatarPos = Camera.main.WorldToScreenPoint(mAvatar.transform.position);
		Vector3 pos = mCamera.WorldToScreenPoint(transform.position);

		if (avatarPos.y - pos.y > mVariance)
		{
			mHasPeaked = true;
			GoTweenChain chain = new GoTweenChain();
			chain.autoRemoveOnComplete = true;
			// Slides out 250 units along direction in 0.3s, holds for 1s, then returns to the
			// local origin in 0.3s.
			var tween = mChild.transform.localPositionTo(0.3f, direction * mPeakAmount);
			tween.setOnCompleteHandler(OnSlideUpFinished);
			chain.append(tween);
			chain.appendDelay(1.0f);
			chain.append(mChild.transform.localPositionTo(0.3f, Vector3.zero));
			chain.play();

			DailyMissionRegistry.instance.RegisterProgress("Finder", 1);

			SoundManager.instance.PlayEffect("Secret");
		}
	}

	void OnSlideUpFinished(AbstractGoTween tween)
	{
		Vector3 screenPos = mCamera.WorldToScreenPoint(mChild.transform.position + Vector3.up * 15);
		GameplayUI.instance.CreateInspirationMessage(screenPos);
	}
}
