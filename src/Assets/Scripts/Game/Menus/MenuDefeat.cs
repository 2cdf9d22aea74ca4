/*
 * Runs the game-over screen. When it is enabled it shows the score and coin total, reports and
 * saves the run, picks which offer buttons to show, and slides them in. Update fades the panel in
 * and rewrites the coin total whenever it changes, for example after an ad reward. DetermineOffers
 * and ChooseOfferLevel share mOfferLevel with the unlock handlers, so each unlock grants the level
 * whose price is currently printed on the buttons.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Advertisements;

//---------------------------------------------------------------------------------------------------------

public class MenuDefeat : MonoBehaviour
{
	public Text scoreLabel;
	public Text totalCoinsLabel;
	/// <summary>
	/// Indexed by meaning: 0 is the rewarded-ad offer, 1 is always shown, and 2 and 3 are the
	/// character and launcher unlock offers whose labels ChooseOfferLevel rewrites.
	/// </summary>
	public GameObject[] offers;
	public CanvasGroup fadeIn;
	public Sprite coinSprite;

	/// <summary>
	/// Last drawn rarity: 0, 1 or 2. The unlock buttons pass it on plus one.
	/// </summary>
	private int mOfferLevel;
	/// <summary>
	/// Once set, the ad offer leaves the pool for the rest of this screen's lifetime.
	/// </summary>
	private bool mAdWatched;
	private int mPrevCoinsDisplayed = -1;

	//---------------------------------------------------------------------------------------------------------

	private void OnEnable()
	{
		SoundManager.instance.PlayEffect("GameOver3");

		DetermineOffers();
		EMGameCenterService.instance.ReportScore(GameData.instance.score, "com.melnolia.rocketrascal.score");

		scoreLabel.text = EMLocalizedText.Get( "[SCORE_LONG]", EMLocalizedText.FormatNumber( GameData.instance.score ) );
		// The new-high-score text replaces the plain score text only when this run's score equals
		// the stored high score.
		if ( GameData.instance.score == GameData.instance.highScore )
			scoreLabel.text = EMLocalizedText.Get( "[NEW_HIGH_SCORE]", EMLocalizedText.FormatNumber( GameData.instance.score ) );

		totalCoinsLabel.text = EMLocalizedText.Get( "[TOTAL]" ) + ": " + EMLocalizedText.FormatNumber( GameData.instance.coins );
		mPrevCoinsDisplayed = GameData.instance.coins;

		// Each offer starts one screen width to the left and tweens back to its layout position
		// over 0.35 s.
		for ( int i = 0; i < offers.Length; i++ )
			offers[i].transform.localPositionFrom( 0.35f, offers[i].transform.localPosition + Vector3.left * Screen.width );
		fadeIn.alpha = 0.0f;

		GameData.instance.Save();
		DailyMissionRegistry.instance.Save();

		Game.instance.SendAnalyticEventWithParameters( "Defeat",
			"score", GameData.instance.score,
			"coins", GameData.instance.coinsThisRun,
			"totalCoins", GameData.instance.coins,
			"time", GameData.instance.playtimeThisRun );
	}

	private void Update()
	{
		if ( fadeIn.alpha < 1.0f )
		{
			// Adds about one third of full alpha per 0.1 s, so the panel fades in over roughly 0.3
			// s.
			fadeIn.alpha += Mathf.Min( 1.0f, Time.deltaTime / 0.3f );
		}

		// The ad reward arrives later through OnAdWatched. This check picks up that change, or any
		// other coin change, on the next frame.
		if ( mPrevCoinsDisplayed != GameData.instance.coins )
		{
			totalCoinsLabel.text = EMLocalizedText.Get( "[TOTAL]" ) + ": " + EMLocalizedText.FormatNumber( GameData.instance.coins );
			mPrevCoinsDisplayed = GameData.instance.coins;
		}
	}

	//---------------------------------------------------------------------------------------------------------

	public void OnReturnToMenuPressed()
	{
		Game.instance.PlayButtonSFX();
		
		// Reloading the active scene is how the game returns to its start menu. Resetting replays
		// afterwards still applies, because the scene load is not immediate.
		UnityEngine.SceneManagement.SceneManager.LoadScene( UnityEngine.SceneManagement.SceneManager.GetActiveScene().name );
		GameData.instance.replays = 0;

		Game.instance.SendAnalyticEvent( "ReturnToMenu" );
	}

	//---------------------------------------------------------------------------------------------------------

	public void OnEveryplaySharePressed()
	{
		Game.instance.PlayButtonSFX();

		Everyplay.ShowSharingModal();
		DailyMissionRegistry.instance.RegisterProgress( "Everyplay", 1 );

		Game.instance.SendAnalyticEvent( "EveryplayShareStarted" );
	}

	public void OnWatchAdPressed()
	{
		Game.instance.PlayButtonSFX();

		Advertisement.Show( "rewardedVideo", new ShowOptions() { resultCallback = OnAdWatched } );
		// The flag is set before the ad ends so the redraw below already leaves out the ad offer.
		// The reward itself depends only on the callback.
		mAdWatched = true;

		DetermineOffers();
	}

	private void OnAdWatched( ShowResult result )
	{
		// A skipped or failed ad grants nothing. A finished ad grants kVideoReward times
		// coinMultiplier, so a multiplier of 2 doubles the reward.
		if ( result == ShowResult.Finished )
		{
			int reward = GameData.kVideoReward * GameData.instance.coinMultiplier;
			GameData.instance.coins += reward;
			DailyMissionRegistry.instance.RegisterProgress( "Twofer", 1 );

			GameplayUI.instance.CreateCoinPopupAtWorldPosition( reward, Camera.main.transform.position );

			Game.instance.SendAnalyticEvent( "AdWatched" );
		}
	}

	public void OnSharePressed()
	{
		Game.instance.PlayButtonSFX();

		string text = EMLocalizedText.Get( "[SHARE_TEXT]", EMLocalizedText.FormatNumber( GameData.instance.score ) );
		EMShareSheet.ShowShareSheet( text, "http://gameblog.example #rocketrascal", null );

		Game.instance.SendAnalyticEvent( "SharePlaythroughPressed" );
	}

	//---------------------------------------------------------------------------------------------------------

	public void OnAgainPressed()
	{
		Game.instance.PlayButtonSFX();

		GameData.instance.replays++;
		Game.instance.SendAnalyticEvent( "PlayAgain", "replays", GameData.instance.replays );
		// The scene reloads with this flag set. MenuIntro.OnEnable sees it, starts a run at once
		// through OnPlayPressed, and clears it.
		Game.instance.playingAgain = true;

		UnityEngine.SceneManagement.SceneManager.LoadScene( UnityEngine.SceneManagement.SceneManager.GetActiveScene().name );
	}

	//---------------------------------------------------------------------------------------------------------

	public void DetermineOffers()
	{
		List<int> offerIndices = new List<int>();

		// The level is redrawn on every call, so labels and unlock level change together each time
		// the offers are picked again.
		ChooseOfferLevel();

		// Duplicate entries act as weights. With the ad ready and enough coins, the pool is
		// 0,0,2,2,3,3, so each of the three offers has a 1/3 chance.
		if ( Advertisement.IsReady() && !mAdWatched )
		{
			offerIndices.Add( 0 );
			offerIndices.Add( 0 );
		}

		if ( GameData.instance.coins > GameData.kCommonCost )
		{
			offerIndices.Add( 2 );
			offerIndices.Add( 2 );
			offerIndices.Add( 3 );
			offerIndices.Add( 3 );
		}

		// An empty pool gives -1, which matches no index, so only offer 1 stays active.
		// Random.Range with ints excludes the upper bound.
		int offer = offerIndices.Count > 0 ? offerIndices[ Random.Range( 0, offerIndices.Count ) ] : -1;
		for ( int i = 0; i < offers.Length; i++ )
			offers[i].SetActive( i == 1 || i == offer );
	}

	private void ChooseOfferLevel()
	{
		List<int> offerLevels = new List<int>();

		// Level 0 is always a candidate, so the list is never empty.
		offerLevels.Add( 0 );

		if ( GameData.instance.coins > GameData.kUncommonCost )
		{
			for ( int i = 0; i < 3; i++ ) offerLevels.Add( 1 );
		}

		if ( GameData.instance.coins > GameData.kRareCost )
		{
			// If both coin checks pass, the list holds one 0, three 1s and nine 2s: 13 entries.
			// That makes level 2 come up 9/13 of the time, level 1 3/13 and level 0 1/13. With
			// only the first check passing, it is 1/4 against 3/4.
			for ( int i = 0; i < 9; i++ ) offerLevels.Add( 2 );
		}

		mOfferLevel = offerLevels[ Random.Range( 0, offerLevels.Count ) ];

		string cost = string.Empty;
		string characterLevel = string.Empty;
		string launcherLevel = string.Empty;

		SystemLanguage lang = Application.systemLanguage;

		if ( mOfferLevel == 0 )
		{
			cost = "<color=red>" + EMLocalizedText.FormatNumber( GameData.kCommonCost ) + "</color>";
			characterLevel = "<color=red>" + EMLocalizedText.Get( "[COMMON]" ) + "</color>";
			launcherLevel = "<color=red>" + EMLocalizedText.Get( "[COMMON]" ) + "</color>";

			// Russian uses separate keys for the rarity word in each offer sentence instead of the
			// shared one.
			if ( lang == SystemLanguage.Russian )
			{
				characterLevel = "<color=red>" + EMLocalizedText.Get( "[CHAR_OFFER_COMMON]" ) + "</color>";
				launcherLevel = "<color=red>" + EMLocalizedText.Get( "[LAUNCHER_OFFER_COMMON]" ) + "</color>";
			}
		}
		else if ( mOfferLevel == 1 )
		{
			cost = "<color=blue>" + EMLocalizedText.FormatNumber( GameData.kUncommonCost ) + "</color>";
			characterLevel = "<color=blue>" + EMLocalizedText.Get( "[UNCOMMON]" ) + "</color>";
			launcherLevel = "<color=blue>" + EMLocalizedText.Get( "[UNCOMMON]" ) + "</color>";

			if ( lang == SystemLanguage.Russian )
			{
				characterLevel = "<color=blue>" + EMLocalizedText.Get( "[CHAR_OFFER_UNCOMMON]" ) + "</color>";
				launcherLevel = "<color=blue>" + EMLocalizedText.Get( "[LAUNCHER_OFFER_UNCOMMON]" ) + "</color>";
			}

		}
		else
		{
			cost = "<color=green>" + EMLocalizedText.FormatNumber( GameData.kRareCost ) + "</color>";
			characterLevel = "<color=green>" + EMLocalizedText.Get( "[RARE]" ) + "</color>";
			launcherLevel = "<color=green>" + EMLocalizedText.Get( "[RARE]" ) + "</color>";

			if ( lang == SystemLanguage.Russian )
			{
				characterLevel = "<color=green>" + EMLocalizedText.Get( "[CHAR_OFFER_RARE]" ) + "</color>";
				launcherLevel = "<color=green>" + EMLocalizedText.Get( "[LAUNCHER_OFFER_RARE]" ) + "</color>";
			}
		}

		// Both offer texts are filled with the same cost and colour. Only the rarity key differs
		// between the character and launcher sentences.
		offers[ 2 ].transform.FindChild( "Text" ).GetComponent<Text>().text = EMLocalizedText.Get( "[COINS_FOR_CHARACTER]", cost, characterLevel );
		offers[ 3 ].transform.FindChild( "Text" ).GetComponent<Text>().text = EMLocalizedText.Get( "[COINS_FOR_LAUNCHER]", cost, launcherLevel );
	}

	public void OnUnlockCharacterPressed()
	{
		Game.instance.PlayButtonSFX();

		GameObject unlockGO = GameplayUI.instance.ShowMenu( "MenuUnlock" );
		// Offer levels 0 to 2 are passed on as 1 to 3.
		unlockGO.GetComponent<MenuUnlock>().ImmediateUnlock( mOfferLevel + 1, UnlockableData.UnlockableItemType.Character );

		Game.instance.SendAnalyticEvent( "CharacterUnlockedViaDefeat", "offerLevel", mOfferLevel );
	}

	public void OnUnlockLauncherPressed()
	{
		Game.instance.PlayButtonSFX();

		GameObject unlockGO = GameplayUI.instance.ShowMenu( "MenuUnlock" );
		unlockGO.GetComponent<MenuUnlock>().ImmediateUnlock( mOfferLevel + 1, UnlockableData.UnlockableItemType.Launcher );

		Game.instance.SendAnalyticEvent( "LauncherUnlockedViaMenu", "offerLevel", mOfferLevel );
	}
}
