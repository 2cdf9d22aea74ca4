/*
 * Moves a CanvasGroup's alpha from one value to another over 0.2 seconds of unscaled time, so it
 * also works while time is paused, then disables itself. Setup starts or restarts the fade.
 */
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class FadeCanvasGroup : MonoBehaviour
{
	const float kDuration = 0.2f;

	CanvasGroup mCanvasGroup;
	float mFrom;
	float mTo;
	float mTime;

	public void Setup(float from, float to)
	{
		mCanvasGroup = GetComponent<CanvasGroup>();
		mFrom = from;
		mTo = to;
		mTime = 0.0f;
		mCanvasGroup.alpha = from;
		enabled = true;
	}

	void Update()
	{
		// Does nothing until Setup has run.
		if (mCanvasGroup == null)
		{
			return;
		}

		mTime += Time.unscaledDeltaTime;
		float t = Mathf.Clamp01(mTime / kDuration);
		mCanvasGroup.alpha = Mathf.Lerp(mFrom, mTo, t);

		if (t >= 1.0f)
		{
			enabled = false;
		}
	}
}
