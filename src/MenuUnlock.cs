/*
 * Runs a pack-purchase screen where each of three buttons spends coins to unlock a random
 * character or launcher of one rarity, then plays a reveal animation. Update enables each button
 * only while the coin balance covers its cost. A press picks and unlocks an item, deducts coins
 * and starts a tween chain. Midway through, the chain swaps the gem for the item; at the end it
 * fades in Use, Share and Close. OnEnable resets the screen and is reused by Close to leave the
 * reveal, while mShowingInfoDialog makes one OnEnable skip that reset after a featured-item
 * dialog.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MenuUnlock : MonoBehaviour
{
	public GameObject rootContainer;
	public GameObject unlockContainer;
	public Image unlockGem;
	public Image unlockCharacterBG;
	public Image unlockCharacter;

	public GameObject buttonUse;
	public GameObject buttonClose;

	public Sprite commonGemSprite;
	public Sprite uncommonGemSprite;
	public Sprite rareGemSprite;

	public Button buttonCommon;
	public Button buttonUncommon;
	public Button buttonRare;
	public Button buttonShare;

	public Text commonCostText;
	public Text uncommonCostText;
	public Text rareCostText;

	/// <summary>
	/// Item from the latest pack, read by OnUsePressed, OnSharePressed and
	/// OnUnlockSequenceComplete.
	/// </summary>
	UnlockableData.UnlockableItem mUnlockedItem;
	/// <summary>
	/// Type filter passed to UnlockablesWithRarity; it is set only for the duration of
	/// ImmediateUnlock and reset to None afterwards.
	/// </summary>
	UnlockableData.UnlockableItemType mRestriction;

	/// <summary>
	/// True when the picked item was not owned before this pack, so duplicates never trigger the
	/// featured dialog.
	/// </summary>
	bool mNewUnlock;
	bool mShowingInfoDialog;

	void OnEnable()
	{
		// Set just before the featured dialog is shown; the menu's next enable clears it and keeps
		// the reveal state instead of resetting to the shop view.
		if (mShowingInfoDialog)
		{
			mShowingInfoDialog = false;
			return;
		}

		rootContainer.SetActive(true);
		unlockContainer.SetActive(false);
		buttonUse.SetActive(false);
		buttonShare.gameObject.SetActive(false);
		buttonClose.SetActive(true);
		unlockCharacterBG.gameObject.SetActive(false);
		// The reveal scales the gem down to zero, so it is restored here before it can be shown
		// again.
		unlockGem.transform.localScale = Vector3.one;
		unlockGem.gameObject.SetActive(true);

		commonCostText.text = EMLocalizedText.FormatNumber(GameData.kCommonCost);
		uncommonCostText.text = EMLocalizedText.FormatNumber(GameData.kUncommonCost);
		rareCostText.text = EMLocalizedText.FormatNumber(GameData.kRareCost);
	}

	void Update()
	{
		// Re-evaluated every frame so the buttons follow any change to the coin balance.
		buttonCommon.interactable = GameData.instance.coins >= GameData.kCommonCost;
		buttonUncommon.interactable = GameData.instance.coins >= GameData.kUncommonCost;
		buttonRare.interactable = GameData.instance.coins >= GameData.kRareCost;
	}

	//call from event system after opening this menu from another menu
	//very convenient
	public void ImmediateUnlock(int packLevel, UnlockableData.UnlockableItemType type)
	{
		// The restriction only affects the press handler called below; a packLevel other than 1, 2
		// or 3 does nothing, and the handler deducts the pack cost exactly as a button press
		// would.
		mRestriction = type;

		if (packLevel == 1)
		{
			OnCommonPressed();
		}
		else if (packLevel == 2)
		{
			OnUncommonPressed();
		}
		else if (packLevel == 3)
		{
			OnRarePressed();
		}

		mRestriction = UnlockableData.UnlockableItemType.None;
	}

	public void OnCommonPressed()
	{
		Game.instance.PlayButtonSFX();
		// Rarity index 0 is common, 1 uncommon and 2 rare, matching the gem sprite and cost used
		// below.
		UnlockRandomItem(0);

		unlockGem.sprite = commonGemSprite;
		unlockGem.SetNativeSize();

		GameData.instance.coins -= GameData.kCommonCost;
		PlayUnlockSequence();

		// The spending mission receives the number of coins spent, while the per-tier mission
		// counts one purchase.
		DailyMissionRegistry.instance.RegisterProgress("Spender", GameData.kCommonCost);
		DailyMissionRegistry.instance.RegisterProgress("PurchaseCommon", 1);

		Game.instance.SendAnalyticEvent("CommonPackPurchase");
	}

	public void OnUncommonPressed()
	{
		Game.instance.PlayButtonSFX();
		UnlockRandomItem(1);

		unlockGem.sprite = uncommonGemSprite;
		unlockGem.SetNativeSize();

		GameData.instance.coins -= GameData.kUncommonCost;
		PlayUnlockSequence();

		DailyMissionRegistry.instance.RegisterProgress("Spender", GameData.kUncommonCost);
		DailyMissionRegistry.instance.RegisterProgress("PurchaseUncommon", 1);

		Game.instance.SendAnalyticEvent("UncommonPackPurchase");
	}

	public void OnRarePressed()
	{
		Game.instance.PlayButtonSFX();
		UnlockRandomItem(2);

		unlockGem.sprite = rareGemSprite;
		unlockGem.SetNativeSize();

		GameData.instance.coins -= GameData.kRareCost;
		PlayUnlockSequence();

		DailyMissionRegistry.instance.RegisterProgress("Spender", GameData.kRareCost);
		DailyMissionRegistry.instance.RegisterProgress("PurchaseRare", 1);

		Game.instance.SendAnalyticEvent("RarePackPurchase");
	}

	public void OnUsePressed()
	{
		// Any type other than Character is treated as a launcher.
		if (mUnlockedItem.type == UnlockableData.UnlockableItemType.Character)
		{
			GameData.instance.chosenCharacter = mUnlockedItem.identifier;
			Game.instance.SendAnalyticEvent("CharacterChosenInUnlock", "identifier", mUnlockedItem.identifier);
		}
		else
		{
			GameData.instance.chosenLauncher = mUnlockedItem.identifier;
			Game.instance.SendAnalyticEvent("LauncherChosenInUnlock", "identifier", mUnlockedItem.identifier);
		}

		GameplayUI.instance.OpenPreviousMenu();
	}

	void UnlockRandomItem(int rarity)
	{
		List<UnlockableData.UnlockableItem> unlockables = UnlockableData.instance.UnlockablesWithRarity
		(
			rarity,
			mRestriction
		);

		// The integer Random.Range excludes its maximum, so the index falls in [0, Count); with an
		// empty list it returns 0 and the indexer throws.
		UnlockableData.UnlockableItem item = unlockables[UnityEngine.Random.Range(0, unlockables.Count)];
		mUnlockedItem = item;
		unlockCharacter.sprite = item.sprite;
		unlockCharacter.SetNativeSize();

		if (item.type == UnlockableData.UnlockableItemType.Character)
		{
			// Ownership is read before unlocking, because after UnlockCharacter the check would
			// always report the item as owned.
			mNewUnlock = !GameData.instance.IsCharacterUnlocked(item.identifier);

			GameData.instance.UnlockCharacter(item.identifier);
			DailyMissionRegistry.instance.RegisterProgress("UnlockCharacter", 1);
		}
		else
		{
			mNewUnlock = !GameData.instance.IsLauncherUnlocked(item.identifier);

			GameData.instance.UnlockLauncher(item.identifier);
			DailyMissionRegistry.instance.RegisterProgress("UnlockLauncher", 1);
		}

		Game.instance.SendAnalyticEvent("ItemUnlocked", "unlocks", GameData.instance.NumUnlocks());
	}

	void PlayUnlockSequence()
	{
		// Hiding the root also marks reveal mode, which OnClosePressed detects through
		// rootContainer.activeSelf.
		rootContainer.SetActive(false);
		unlockContainer.SetActive(true);
		buttonClose.SetActive(false);

		GoTweenChain chain = new GoTweenChain();
		chain.autoRemoveOnComplete = true;

		// Each shake moves 5 units left over 0.05s, right over 0.1s and back over 0.05s, so four
		// shakes take 0.8s; the return target is the position captured when the chain is built.
		Vector3 leftPos = unlockGem.transform.localPosition + Vector3.left * 5;
		Vector3 rightPos = unlockGem.transform.localPosition + Vector3.right * 5;
		int numShakes = 4;
		float dur = 0.05f;
		for(int i = 0; i < numShakes; ++i)
		{
			chain.append(unlockGem.transform.localPositionTo(dur, leftPos));
			chain.append(unlockGem.transform.localPositionTo(dur * 2, rightPos));
			chain.append(unlockGem.transform.localPositionTo(dur, unlockGem.transform.localPosition));
		}

		// The gem shrinks to zero in 0.15s, and its completion handler swaps in the item
		// mid-chain. The item then grows from zero in 0.15s and holds for 0.95s, so the buttons
		// appear about 2.05s after the press.
		var gemScatterTween = unlockGem.transform.scaleTo(0.15f, 0f);
		gemScatterTween.setOnCompleteHandler(OnGemScaledOut);
		chain.append(gemScatterTween);
		chain.append(unlockCharacter.transform.scaleFrom(0.15f, Vector3.zero));
		chain.appendDelay(0.95f);
		chain.setOnCompleteHandler(OnUnlockSequenceComplete);
		chain.play();

		SoundManager.instance.PlayEffect("DrumRoll");
	}

	void OnGemScaledOut(AbstractGoTween tween)
	{
		SoundManager.instance.PlayEffect("Tada", true);

		unlockGem.gameObject.SetActive(false);
		unlockCharacter.gameObject.SetActive(true);
		unlockCharacterBG.gameObject.SetActive(true);
		// The pulse tweens to absolute uniform scales 0.0035, 0.0015 and 0.003, then back to this
		// captured x value over 0.35s, about 0.8s in total.
		Vector3 originalScale = unlockCharacterBG.transform.localScale;

		GoTweenChain backgroundChain = new GoTweenChain();
		backgroundChain.autoRemoveOnComplete = true;
		backgroundChain.append(unlockCharacterBG.transform.scaleTo(0.15f, 0.0035f));
		backgroundChain.append(unlockCharacterBG.transform.scaleTo(0.15f, 0.0015f));
		backgroundChain.append(unlockCharacterBG.transform.scaleTo(0.15f, 0.003f));
		backgroundChain.append(unlockCharacterBG.transform.scaleTo(0.35f, originalScale.x));
		backgroundChain.play();

		GoTweenChain spinChain = new GoTweenChain();
		spinChain.autoRemoveOnComplete = true;
		// Two consecutive 0.25s tweens each turn the item through 360 degrees about z.
		spinChain.append(unlockCharacter.transform.localRotationTo(0.25f, new Vector3(0, 0, 360), true));
		spinChain.append(unlockCharacter.transform.localRotationTo(0.25f, new Vector3(0, 0, 360), true));
		spinChain.play();
	}

	void OnUnlockSequenceComplete(AbstractGoTween tween)
	{
		buttonClose.SetActive(true);
		buttonUse.SetActive(true);
		buttonShare.gameObject.SetActive(true);
		// Each button's alpha is zeroed and then cross-faded to full over 0.2s, ignoring time
		// scale.
		buttonClose.GetComponent<CanvasRenderer>().SetAlpha(0);
		buttonUse.GetComponent<CanvasRenderer>().SetAlpha(0);
		buttonClose.GetComponent<Image>().CrossFadeAlpha(1f, 0.2f, true);
		buttonUse.GetComponent<Image>().CrossFadeAlpha(1f, 0.2f, true);
		buttonShare.GetComponent<CanvasRenderer>().SetAlpha(0);
		buttonShare.GetComponent<Image>().CrossFadeAlpha(1f, 0.2f, true);
		
		// The featured-item dialog appears only for a first-time unlock whose item carries a
		// non-empty link.
		if (mNewUnlock && mUnlockedItem.specialUnlockLink != null && mUnlockedItem.specialUnlockLink.Length > 0)
		{
			UnlockableData.UnlockableItem item = mUnlockedItem;
			string msg = EMLocalizedText.Get
			(
				"[FEATURED_CHARACTER]",
				"<color=green>" + item.LocalizedName() + "</color>",
				"<color=red>" + item.specialUnlockGameName + "</color>",
				"<color=green>" + item.specialUnlockCreator + "</color>"
			);

			mShowingInfoDialog = true;

			//using MenuDialogOK -> hyperlink
			GameplayUI.instance.ShowDialog("MenuDialogOK", msg, item.specialUnlockLink);
		}
	}

	public void OnClosePressed()
	{
		Game.instance.PlayButtonSFX();

		// In the shop view Close leaves the menu; in the reveal view it returns to the shop by
		// re-running OnEnable.
		if (rootContainer.activeSelf)
		{
			GameplayUI.instance.OpenPreviousMenu();
		}
		else
		{
			OnEnable();
		}
	}

	public void OnSharePressed()
	{
		Game.instance.PlayButtonSFX();
		// Shares the item from the latest pack, so this is only meaningful after a reveal.
		string message = EMLocalizedText.Get("[SHARE_UNLOCK]", mUnlockedItem.LocalizedName());
		EMShareSheet.ShowShareSheet(message, "http://gameblog.example #rocketrascal", null);
		Game.instance.SendAnalyticEvent("CharacterSharePressed");
	}
	
}
