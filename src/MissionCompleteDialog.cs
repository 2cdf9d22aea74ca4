/*
 * Fills a mission-complete panel from a DailyMission. Achievements get the achievement icon and
 * empty reward text. Any other mission picks its icon and localized reward line by reward
 * constant, and every reward besides coins or coin multiplier is shown as a score multiplier.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionCompleteDialog : MonoBehaviour
{
	public Sprite rewardCoinMultiplierSprite;
	public Sprite rewardScoreMultiplierSprite;
	public Sprite rewardCoinsSprite;
	public Sprite achievementUnlockedSprite;

	public Text descriptionText;
	public Text rewardText;
	public Image rewardIcon;

	public void SetupWithMission(DailyMission mission)
	{
		if (mission.IsAchievement())
		{
			rewardIcon.sprite = achievementUnlockedSprite;
			rewardText.text = string.Empty;
		}
		else if (mission.reward == DailyMission.kRewardCoins)
		{
			rewardIcon.sprite = rewardCoinsSprite;
			// The coin amount in the text is the fixed value 100, not read from the mission.
			rewardText.text = EMLocalizedText.Get("[REWARD]") + ":" + EMLocalizedText.Get("[GAINED_COINS]", 100);
		}
		else if (mission.reward == DailyMission.kRewardCoinMultiplier)
		{
			rewardIcon.sprite = rewardCoinMultiplierSprite;
			rewardText.text = EMLocalizedText.Get("[REWARD]") + ":" + EMLocalizedText.Get("[REWARD_CM]");
		}
		else
		{
			rewardIcon.sprite = rewardScoreMultiplierSprite;
			rewardText.text = EMLocalizedText.Get("[REWARD]") + ":" + EMLocalizedText.Get("[REWARD_SM]");
		}

		descriptionText.text = mission.FullDescription();

		// The reward sprites can differ in size, so the icon is resized after the sprite is
		// assigned.
		rewardIcon.SetNativeSize();
	}
}
