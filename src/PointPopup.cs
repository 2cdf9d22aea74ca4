/*
 * Shows floating points or coins text. Enabling it resets its scale and opacity to zero. Each
 * frame it then grows, rises, stays inside the screen width, and fades in for half a second. After
 * that it fades out until it returns itself to its pool.
 */
using UnityEngine;
using UnityEngine.UI;

public class PointPopup : MonoBehaviour
{
	public Text label;
	public Text labelShadow;

	float mTimer;

	public void SetScore(int score)
	{
		SetText(EMLocalizedText.Get("[GAINED_POINTS]", EMLocalizedText.FormatNumber(score)));
	}

	public void SetCoins(int coins)
	{
		SetText(EMLocalizedText.Get("[GAINED_COINS]", EMLocalizedText.FormatNumber(coins)));
	}

	public void SetText(string text)
	{
		label.text = text;
		// The shadow copies the label so both always show the same text.
		labelShadow.text = label.text;
	}

	void OnEnable()
	{
		transform.localScale = Vector3.zero;
		mTimer = 0.0f;
		ChangeLabelAlpha(0);
	}

	void ChangeLabelAlpha(float alpha)
	{
		label.color = new Color(label.color.r, label.color.g, label.color.b, alpha);
		labelShadow.color = new Color(labelShadow.color.r, labelShadow.color.g, labelShadow.color.b, alpha);
	}

	/// <summary>
	/// One corner buffer is shared by every popup, so Update allocates no array.
	/// </summary>
	static Vector3[] mWorldCorners = new Vector3[4];

	void Update()
	{
		float scale = transform.localScale.x;
		scale += Time.deltaTime * 3;
		scale = Mathf.Min(scale, 1.0f);
		// The stored scale already carries the 0.92 factor, so the next frame reads it back. The
		// scale therefore settles at 0.92 at most.
		transform.localScale = Vector3.one * scale * 0.92f; //hack

		transform.position += Vector3.up * Time.deltaTime * 30;

		mTimer += Time.deltaTime;

		RectTransform cornersSource = transform.GetChild(0).GetComponent<RectTransform>();
		cornersSource.GetWorldCorners(mWorldCorners);

		//clamping on the x axis
		float minX = mWorldCorners[0].x;
		float maxX = mWorldCorners[0].x;

		for (int i = 1; i < 4; ++i)
		{
			minX = Mathf.Min(minX, mWorldCorners[i].x);
			maxX = Mathf.Max(maxX, mWorldCorners[i].x);
		}

		if (minX < 0)
		{
			// Corner x values are compared with pixel bounds, and any overhang is pushed back; for
			// example, minX -20 moves the popup 20 to the right.
			transform.Translate(Vector3.right * -minX);
		}
		if (maxX > Screen.width)
		{
			transform.Translate(Vector3.left * (maxX-Screen.width));
		}

		if (mTimer > 0.5f)
		{
			//linearly fade
			float alpha = label.color.a;
			alpha -= Time.deltaTime * 1.5f;
			ChangeLabelAlpha(alpha);

			if (alpha <= 0)
			{
				GetComponent<PoolableObject>().ReturnToPool();
			}
		}
		else
		{
			//linearly fade in
			float alpha = label.color.a;
			alpha += Time.deltaTime * 3;
			ChangeLabelAlpha(alpha);
		}
	}
}
