/*
 * Holds the player's persistent progress and settings in one scene component, reachable through a
 * static instance that Awake sets before it immediately loads everything from PlayerPrefs. The
 * unlock methods change the in-memory lists and save at once, but only when the id is new. Every
 * other setter changes memory only, so callers must call Save to persist those values. Load fills
 * defaults for missing keys and resets the per-version session count when the stored version
 * differs from kCurrentVersion.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameData : MonoBehaviour {

	public const int kCurrentVersion = 1;

	int mScoreMultiplier;
	int mCoinMultiplier;
	
	int mCoins = 0;
	public int coins
	{
		get { return mCoins; }
		// Negative values clamp to zero, so setting -30 stores 0.
		set { mCoins = Mathf.Max(0, value); }
	}
	public int coinsThisRun {get;set;}
	public int score {get;set;}
	public int highScore {get;set;}
	public int lastScore {get;set;}
	public bool notificationsEnabled {get;set;}
	public bool sfxEnabled {get;set;}
	public bool musicEnabled {get;set;}
	public int chosenCharacter{get;set;}
	public int chosenLauncher{get;set;}
	public bool gameCenterLoginOnStart{get;set;}
	public int lastRateDialogVersion{get;set;}
	/// <summary>
	/// Private: Load and Save are its only readers and writers here.
	/// </summary>
	int lastPlayedVersion{get;set;}
	public int sessionsPlayedThisVersion{get;set;}
	public bool newDailies {get;set;}
	public bool newPurchases {get;set;}
	public bool hudlessPlay {get;set;}
	public bool tutorialFinished{get;set;}
	public bool firstRocketFired{get;set;}
	/// <summary>
	/// Never saved; the getter hands out this same list, so callers add to it directly.
	/// </summary>
	List<DailyMission> mMissionsCompleteThisRun = new List<DailyMission> ();
	public List<DailyMission> missionsCompleteThisRun
	{
		get { return mMissionsCompleteThisRun; }
	}

	public int scoreMultiplier
	{
		get { return mScoreMultiplier; }
		// Clamps to the range 1 to 5, so 7 stores 5 and 0 stores 1; the field stays 0 until this
		// setter or Load runs.
		set { mScoreMultiplier = Mathf.Max(1, value);
			mScoreMultiplier = Mathf.Min(5, mScoreMultiplier); }
	}
	
	public int coinMultiplier
	{
		get { return mCoinMultiplier; }
		set { mCoinMultiplier = Mathf.Max(1, value);
			mCoinMultiplier = Mathf.Min(5, mCoinMultiplier); }
	}
	
	/// <summary>
	/// Public static and mutable, and never written to PlayerPrefs, so changes last only for the
	/// session.
	/// </summary>
	public static int kCommonCost = 100;
	public static int kUncommonCost = 300;
	public static int kRareCost = 600;
	public static int kRerollCost = 50;
	public static int kVideoReward = 25;
	public static float kDifficultyCap = 2f;
	public static float kDifficultyIncrease = 0.005f;

	List<int> mUnlockedCharacters = new List<int>();
	List<int> mUnlockedLaunchers = new List<int>();

	static GameData mInstance = null;

	public static bool kKukuUnlocked = false;

	// Use this for initialization
	void Awake () {
		// Set in Awake, so instance is null before then, and a later GameData replaces the earlier
		// one.
		mInstance = this;
		Load();
	}

	public static GameData instance
	{
		get { return mInstance; }
	}

	/// UNLOCKS

	public void UnlockCharacter(int character)
	{
		// The Contains check keeps ids unique and skips the save when nothing changes.
		if( mUnlockedCharacters.Contains(character) == false )
		{
			mUnlockedCharacters.Add(character);
			Save();
		}
	}

	public bool IsCharacterUnlocked(int character)
	{
		return mUnlockedCharacters.Contains(character);
	}

	public void UnlockLauncher(int launcher)
	{
		if( mUnlockedLaunchers.Contains(launcher) == false )
		{
			mUnlockedLaunchers.Add(launcher);
			Save();
		}
	}

	public bool IsLauncherUnlocked(int launcher)
	{
		return mUnlockedLaunchers.Contains(launcher);
	}

	/// SAVE/LOAD
	
	public void Save()
	{
		PlayerPrefs.SetInt("coins", coins);
		PlayerPrefs.SetInt("notificationsEnabled", notificationsEnabled ? 1 : 0);
		PlayerPrefs.SetInt("musicEnabled", musicEnabled ? 1 : 0);
		PlayerPrefs.SetInt("sfxEnabled", sfxEnabled ? 1 : 0);
		// Both unlock lists are stored as strings built by DataHelper and parsed back by it in
		// Load.
		PlayerPrefs.SetString("unlockedCharacters", DataHelper.IntArrayToString(mUnlockedCharacters));
		PlayerPrefs.SetString("unlockedLaunchers", DataHelper.IntArrayToString(mUnlockedLaunchers));
		PlayerPrefs.SetInt("chosenCharacter", chosenCharacter);
		PlayerPrefs.SetInt("chosenLauncher", chosenLauncher);
		PlayerPrefs.SetInt("highScore", highScore);
		PlayerPrefs.SetInt("lastScore", lastScore);
		PlayerPrefs.SetInt("scoreMultiplier", scoreMultiplier);
		PlayerPrefs.SetInt("coinMultiplier", coinMultiplier);
		PlayerPrefs.SetInt("gcLoginOnStart", gameCenterLoginOnStart ? 1 : 0);
		PlayerPrefs.SetInt("lastRateDialogVersion", lastRateDialogVersion);
		PlayerPrefs.SetInt("sessionsPlayedThisVersion", sessionsPlayedThisVersion);
		PlayerPrefs.SetInt("lastPlayedVersion", lastPlayedVersion);
		PlayerPrefs.SetInt("newDailies", newDailies ? 1 : 0);
		PlayerPrefs.SetInt("newPurchases", newPurchases ? 1 : 0);
		PlayerPrefs.SetInt("tutorialFinished", tutorialFinished ? 1 : 0);

		// Flushes all the values set above to disk in one write.
		PlayerPrefs.Save();
	}

	public void Load()
	{
		// A new player starts with 200 coins, and the notification, music and sfx toggles default
		// to on.
		coins = PlayerPrefs.GetInt("coins", 200);
		notificationsEnabled = PlayerPrefs.GetInt("notificationsEnabled", 1) == 1;
		musicEnabled = PlayerPrefs.GetInt("musicEnabled", 1) == 1;
		sfxEnabled = PlayerPrefs.GetInt("sfxEnabled", 1) == 1;
		// When no list has been stored, the string "0" is passed to DataHelper instead.
		mUnlockedCharacters = DataHelper.StringToIntArray(PlayerPrefs.GetString("unlockedCharacters", "0"));
		mUnlockedLaunchers = DataHelper.StringToIntArray(PlayerPrefs.GetString("unlockedLaunchers", "0"));
		chosenCharacter = PlayerPrefs.GetInt("chosenCharacter", 0);
		chosenLauncher = PlayerPrefs.GetInt("chosenLauncher", 0);
		highScore = PlayerPrefs.GetInt("highScore", 0);
		lastScore = PlayerPrefs.GetInt("lastScore", 0);
		// Stored multipliers go through the clamping setters, so a stored 9 loads as 5.
		scoreMultiplier = PlayerPrefs.GetInt("scoreMultiplier", 1);
		coinMultiplier = PlayerPrefs.GetInt("coinMultiplier", 1);
		gameCenterLoginOnStart = PlayerPrefs.GetInt("gcLoginOnStart", 0) == 1;
		lastRateDialogVersion = PlayerPrefs.GetInt("lastRateDialogVersion", 0);
		sessionsPlayedThisVersion = PlayerPrefs.GetInt("sessionsPlayedThisVersion", 0);
		lastPlayedVersion = PlayerPrefs.GetInt("lastPlayedVersion", 0);
		newDailies = PlayerPrefs.GetInt("newDailies", 0) == 1;
		newPurchases = PlayerPrefs.GetInt("newPurchases", 0) == 1;
		tutorialFinished = PlayerPrefs.GetInt("tutorialFinished", 0) == 1;

		// With a stored version of 0 and kCurrentVersion 1, the count becomes 0 and the version 1,
		// held in memory until the next Save.
		if( lastPlayedVersion != kCurrentVersion )
		{
			// reset how many times the user played this version
			sessionsPlayedThisVersion = 0;
			lastPlayedVersion = kCurrentVersion;
		}
	}

	/// DEBUG

	public void ClearSaveGame()
	{
		// The notification, music, sfx and login flags are not deleted, so they keep their stored
		// values.
		PlayerPrefs.DeleteKey("coins");
		PlayerPrefs.DeleteKey("unlockedCharacters");
		PlayerPrefs.DeleteKey("unlockedLaunchers");
		PlayerPrefs.DeleteKey("chosenCharacter");
		PlayerPrefs.DeleteKey("chosenLauncher");
		PlayerPrefs.DeleteKey("highScore");
		PlayerPrefs.DeleteKey("lastScore");
		PlayerPrefs.DeleteKey("scoreMultiplier");
		PlayerPrefs.DeleteKey("coinMultiplier");
		PlayerPrefs.DeleteKey("lastRateDialogVersion");
		PlayerPrefs.DeleteKey("sessionsPlayedThisVersion");
		PlayerPrefs.DeleteKey("lastPlayedVersion");
		PlayerPrefs.DeleteKey("newDailies");
		PlayerPrefs.DeleteKey("newPurchases");
		PlayerPrefs.DeleteKey("tutorialFinished");
		// Reloading makes the deleted fields take Load's defaults, such as 200 coins.
		Load();
	}
	
	/// STATS

	public int NumUnlocks ()
	{
		// Characters and launchers are counted together, so one of each gives 2.
		return mUnlockedCharacters.Count + mUnlockedLaunchers.Count;
	}
	/// <summary>
	/// Like replays below, only kept in memory and never saved.
	/// </summary>
	public float playtimeThisRun
	{get;set;}
	
	public int replays
	{get;set;}
}
