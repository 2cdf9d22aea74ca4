/*
 * Holds one serializable mission whose target is variants[activeVariant]. Progress is set from
 * outside, and reaching the target calls Complete. Complete marks the mission done once, then, if
 * broadcasting, unlocks its achievement and raises the complete event. In testMode every target
 * drops to 2.
 */
using System;
using UnityEngine;

[Serializable]
public class DailyMission {
    public const int kRewardCoins = 0;
    public const int kRewardCoinMultiplier = 1;
    public const int kRewardScoreMultiplier = 2;

    public string  name;
    public string  description;
    public int[]   variants;
    public bool    singleRun;
    public string  achievementId;

    int mActiveVariant = 0;

    public int activeVariant {
        get {
            return mActiveVariant;
        }
        set {
            mActiveVariant = value;
        }
    }
    public int reward {
        get;
        set;
    }
    bool mComplete;
    public bool isComplete {
        get {
            return mComplete;
        }
    }
    int mProgress = 1;
    public int progress {
        get {
            return mProgress;
        }
    }

    public delegate void DailyMissionComplete(DailyMission mission);
    public event DailyMissionComplete complete;

    public static bool testMode {
        get;
        set;
    }

    /// <summary>
    /// With no variants, any call completes the mission. Otherwise progress is replaced rather than
    /// added to. With variants {10, 50} and variant 1 active, a progress of 50 completes the
    /// mission. When allowComplete is false, it is marked complete without notifying anyone.
    /// </summary>
    public void SetProgress(int newProgress, bool allowComplete = true) {
        if (variants.Length == 0) {
            Complete(allowComplete);
        }
        else {
            mProgress = newProgress;
            int variant = variants[mActiveVariant];
            if (testMode)
                variant = 2;

            if (mProgress >= variant) {
                Complete(allowComplete);
            }
        }
    }

    /// <summary>
    /// Later calls do nothing, so the achievement and event fire at most once until ResetProgress.
    /// </summary>
    public void Complete(bool broadcast = true) {
        if (mComplete)
            return;

        mComplete = true;
        if (!broadcast)
            return;

        if (IsAchievement()) {
            EMGameCenterService.instance.UnlockAchievement(achievementId);
        }

        if (complete != null) {
            complete(this);
        }
    }

    public void ResetProgress() {
        mProgress = 0;
        mComplete = false;
    }

    /// <summary>
    /// Unfinished missions that are not single-run append the remaining count in red, so a target
    /// of 50 with progress 20 shows 30.
    /// </summary>
    public string FullDescription() {
        if (variants.Length > 0) {
            if (!mComplete && !singleRun) {
                string total = EMLocalizedText.FormatNumber(variants[mActiveVariant]);
                string left =  EMLocalizedText.FormatNumber(variants[mActiveVariant] - mProgress);
                return EMLocalizedText.Get(description, total) + "  <color=#ff0000ff>" + EMLocalizedText.Get("[PROGRESS]", left) + "</color>";
            }else {
                string total = EMLocalizedText.FormatNumber(variants[mActiveVariant]);
                return EMLocalizedText.Get(description, total);
            }
        }

        return EMLocalizedText.Get(description);
    }

    public bool IsAchievement() {
        return achievementId != null && achievementId.Length > 0;
    }

    public bool HasSubscribers() {
        return complete != null;
    }
}
