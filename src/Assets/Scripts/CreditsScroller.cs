/*
 * Scrolls the credits text upward through the masked area at 30 units per second and restarts it
 * from below once it has scrolled through.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreditsScroller : MonoBehaviour {

    public Text credits;

    private RectMask2D mRectMask;
    private float mStartY;

    void OnEnable() {
        GetComponent<RectMask2D>().PerformClipping();
        mRectMask = GetComponent<RectMask2D>();

        // Set text to starting position
        Vector3 position = credits.transform.localPosition;
        // The start puts the text's center half its height plus half the mask's height below
        // center; text 400 tall in a mask 200 tall gives y = -300.
        position.y = -credits.rectTransform.sizeDelta.y / 2.0f - mRectMask.rectTransform.sizeDelta.y / 2.0f;
        credits.transform.localPosition = position;
    }
	
	void Update () {
        credits.transform.position += Vector3.up * Time.deltaTime * 30.0f;

        // The loop point adds the text's preferred height plus the mask height to that start, so
        // -300 + 600 gives 300 in the example above.
        float loopPoint = -credits.rectTransform.sizeDelta.y / 2.0f - mRectMask.rectTransform.sizeDelta.y / 2.0f
                        + (credits.preferredHeight + mRectMask.rectTransform.sizeDelta.y);

        if (credits.transform.localPosition.y > loopPoint) {
            Vector3 position = credits.transform.localPosition;
            position.y = -credits.rectTransform.sizeDelta.y / 2.0f - mRectMask.rectTransform.sizeDelta.y / 2.0f;
            credits.transform.localPosition = position;
        }
	}
}
