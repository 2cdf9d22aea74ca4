/*
 * Fades a SpriteRenderer's alpha from its starting value to zero over duration seconds, and
 * restarts the fade each time the object is enabled.
 */
using UnityEngine;

public class Fade : MonoBehaviour
{
	public float duration = 0.25f;
	public float alpha = 1.0f;

	float mStartAlpha;
	SpriteRenderer mRenderer;

	void Awake()
	{
		mStartAlpha = alpha;
		mRenderer = GetComponent<SpriteRenderer>();
	}

	void OnEnable()
	{
		alpha = mStartAlpha;
		Tint();
	}

	void Update()
	{
		// Example: starting alpha 1 and duration 0.25 lose 4 per second, reaching 0 after a
		// quarter second and staying there.
		alpha = Mathf.Max(0.0f, alpha - mStartAlpha * Time.deltaTime / duration);
		Tint();
	}

	void Tint()
	{
		if (mRenderer != null)
		{
			Color color = mRenderer.color;
			color.a = alpha;
			mRenderer.color = color;
		}
	}
}
