/*
 * Shows either the coin count or the high score in a panel that fades in, holds, fades out and
 * holds, switching to the other panel after each fade-out when both values are positive. OnEnable
 * picks the first panel (at random if both qualify), hides both panels and starts a fade-in after
 * a longer first delay. Update refreshes both texts every frame, counts the delay down, then moves
 * the chosen panel's alpha.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfoDisplay : MonoBehaviour
{
    public CanvasGroup coinContainer;
    public Text coinText;
    public CanvasGroup highScoreContainer;
    public Text highScoreText;

    bool mShowCoins;
    bool mShowHighScore;
    CanvasGroup mCanvasGroupToShow;
    int mFadeDirection;
    float mFadeDelay = 1f;

    void OnEnable()
    {
        mFadeDelay = 1.5f;
        mShowCoins = GameData.instance.coins > 0;
        mShowHighScore = GameData.instance.highScore > 0;
        coinContainer.alpha = 0;
        highScoreContainer.alpha = 0;
        if (mShowCoins && mShowHighScore)
        {
            mCanvasGroupToShow = Random.Range(0, 2) == 0 ? coinContainer : highScoreContainer;
        }
        else if (mShowCoins)
        {
            mCanvasGroupToShow = coinContainer;
        }
        else if (mShowHighScore)
        {
            mCanvasGroupToShow = highScoreContainer;
        }
        mFadeDirection = 1;
    }

    // Update is called once per frame
    void Update()
    {
        if (mCanvasGroupToShow == null)
        {
            return;
        }

        coinText.text = EMLocalizedText.FormatNumber(GameData.instance.coins);
        highScoreText.text = EMLocalizedText.Get("[HIGH_SCORE]", EMLocalizedText.FormatNumber(GameData.instance.highScore));

        if (mFadeDelay > 0f)
        {
            mFadeDelay -= Time.deltaTime;
        }
        else
        {
            // The direction is +1 or -1, so alpha moves one unit per second and a full fade takes
            // about one second.
            float alpha = mCanvasGroupToShow.alpha += mFadeDirection * Time.deltaTime;
            // Going past 0 or 1 ends a fade: alpha is clamped, a one-second pause starts and the
            // direction flips.
            if (alpha > 1f || alpha < 0f)
            {
                mFadeDelay = 1f;
                alpha = Mathf.Max(0f, Mathf.Min(1f, alpha));
                mCanvasGroupToShow.alpha = alpha;
                mFadeDirection = -mFadeDirection;
                // A fade-out has just ended, so the panel switches only if the other value is
                // positive, and the next panel starts from zero.
                if (mFadeDirection == 1)
                {
                    alpha = 0f;
                    if (mCanvasGroupToShow == coinContainer)
                    {
                        if (mShowHighScore)
                        {
                            mCanvasGroupToShow = highScoreContainer;
                        }
                    }
                    else if (mCanvasGroupToShow == highScoreContainer)
                    {
                        if (mShowCoins)
                        {
                            mCanvasGroupToShow = coinContainer;
                        }
                    }
                }
            }
            mCanvasGroupToShow.alpha = alpha;
        }
    }
}
