/*
 * Shows up to three daily missions with reward icons, a countdown for empty slots, and the current
 * score and coin multipliers, all refreshed every frame from the mission registry and game data.
 * OnEnable and OnDisable pair the subscription and removal of Game Center login events. These
 * events let achievement or leaderboard requests made before sign-in finish once login succeeds.
 * Rerolling missions costs coins and is confirmed through a yes/no dialog, whose callback
 * unsubscribes itself.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

public class MenuDailies : MonoBehaviour {

  public Text mission1Text;
  public Text mission2Text;
  public Text mission3Text;
  public Image reward1Icon;
  public Image reward2Icon;
  public Image reward3Icon;

  public Sprite rewardIconCoins;
  public Sprite rewardIconCoinMultiplier;
  public Sprite rewardIconScoreMultiplier;

  /// <summary>
  /// Reused each frame as the output list for ActiveMissions, so no new list is allocated per
  /// frame.
  /// </summary>
  private List<DailyMission> mActiveMissions = new List<DailyMission>(3);

  /// <summary>
  /// At most one of these is true at a time. They record which Game Center screen to open after a
  /// pending login.
  /// </summary>
  private bool mTryingToShowAchievements;
  private bool mTryingToShowLeaderboards;

  public void OnClosePressed() {
    Game.instance.PlayButtonSFX();

    GameplayUI.instance.OpenPreviousMenu();
  }

  void OnEnable() {
    // Called directly so the mission texts are filled in before the first frame is drawn.
    Update();

    EMGameCenterService.instance.loginSucceeded += OnGameCenterLoginSucceeded;
    EMGameCenterService.instance.loginFailed += OnGameCenterLoginFailed;

    GameData.instance.newDailies = false;
  }


  /// <summary>
  /// The localized failure text names Game Center, so both spellings are replaced with the Google
  /// Play Games name before the dialog is shown.
  /// </summary>
  void OnGameCenterLoginFailed() {
    string didNotLogin = EMLocalizedText.Get("[GAMECENTER_FAIL]");
    didNotLogin = didNotLogin.Replace("Game Center", "Google Play Games");
    didNotLogin = didNotLogin.Replace("GameCenter", "Google Play Games");
    GameplayUI.instance.ShowDialog("MenuDialogOK", didNotLogin, null);
  }

  void OnGameCenterLoginSucceeded() {
    if (mTryingToShowAchievements) {
      EMGameCenterService.instance.ShowAchievements();
    } else if (mTryingToShowLeaderboards) {
      EMGameCenterService.instance.ShowLeaderboards();
    }

    // Both pending requests are cleared after a login attempt succeeds, so a later login does not
    // reopen a screen.
    mTryingToShowAchievements = false;
    mTryingToShowLeaderboards = false;
  }

  void OnDisable() {
    GameData.instance.newDailies = false;

    EMGameCenterService.instance.loginSucceeded -= OnGameCenterLoginSucceeded;
    EMGameCenterService.instance.loginFailed -= OnGameCenterLoginFailed;
  }

  /// <summary>
  /// Only called in debug builds. Q resets the generation time to now and clears missions, W
  /// regenerates them, and N unlocks another mission.
  /// </summary>
  void UpdateCheats() {
    // Regenerating missions is hard to test when the Editor is in the way
    if (Input.GetKeyDown(KeyCode.Q)) {
      DailyMissionRegistry.instance.missionGenerationTime = System.DateTime.Now;
      DailyMissionRegistry.instance.ClearMissions();
    }

    if (Input.GetKeyDown(KeyCode.W)) {
      DailyMissionRegistry.instance.RegenerateMissions();
    }

    if (Input.GetKeyDown(KeyCode.N)) {
      DailyMissionRegistry.instance.UnlockNewMission();
    }
  }

  void Update() {
    if (Debug.isDebugBuild) UpdateCheats();

    DailyMissionRegistry.instance.ActiveMissions(mActiveMissions);
    // Slots beyond the number of active missions get null, which UpdateMission turns into a
    // countdown.
    DailyMission mission0 = mActiveMissions.Count > 0 ? mActiveMissions[0] : null;
    DailyMission mission1 = mActiveMissions.Count > 1 ? mActiveMissions[1] : null;
    DailyMission mission2 = mActiveMissions.Count > 2 ? mActiveMissions[2] : null;

    UpdateMission(mission0, mission1Text, reward1Icon);
    UpdateMission(mission1, mission2Text, reward2Icon);
    UpdateMission(mission2, mission3Text, reward3Icon);

    Transform scoreMultiplier = transform.FindChild("Multipliers").FindChild("ScoreMultiplier");
    Transform coinMultiplier = transform.FindChild("Multipliers").FindChild("CoinMultiplier");

    scoreMultiplier.FindChild("Text").GetComponent<Text>().text = EMLocalizedText.FormatNumber(GameData.instance.scoreMultiplier);
    coinMultiplier.FindChild("Text").GetComponent<Text>().text = EMLocalizedText.FormatNumber(GameData.instance.coinMultiplier);
  }

  /// <summary>
  /// An empty slot counts down to midnight at the start of the day after missions were generated.
  /// For example, if missions were generated at 15:00 on some day and it is now 22:30 that same
  /// day, 1 h 30 min remain. The reward icon is hidden for empty slots.
  /// </summary>
  private void UpdateMission(DailyMission mission, Text missionText, Image rewardIcon) {
    if (mission == null) {
      // If there is no active mission, write out a message that tells us when the missions will be available again
      System.DateTime missionGenerationTime = DailyMissionRegistry.instance.missionGenerationTime;
      System.DateTime tomorrow = missionGenerationTime.AddDays(1);
      System.DateTime tomorrowMidnight = new System.DateTime(tomorrow.Year, tomorrow.Month, tomorrow.Day);
      System.TimeSpan timeRemaining = tomorrowMidnight - System.DateTime.Now;

      missionText.text = FormatTimeRemaining(timeRemaining);

      rewardIcon.gameObject.SetActive(false);
    } else {
      missionText.text = mission.FullDescription();
      if (mission.reward == DailyMission.kRewardCoins) {
        rewardIcon.sprite = rewardIconCoins;
        rewardIcon.SetNativeSize();
      } else if (mission.reward == DailyMission.kRewardCoinMultiplier) {
        rewardIcon.sprite = rewardIconCoinMultiplier;
        rewardIcon.SetNativeSize();
      } else {
        rewardIcon.sprite = rewardIconScoreMultiplier;
        rewardIcon.SetNativeSize();
      }

      rewardIcon.gameObject.SetActive(true);
    }
  }

  /// <summary>
  /// Only the two largest non-zero units are shown. For example, 2 days 5 hours gives the
  /// days/hours string, and 0 h 4 min 10 s gives minutes/seconds with 4 and 10.
  /// </summary>
  private string FormatTimeRemaining(System.TimeSpan timeRemaining) {
    string formattedTimeRemaining = EMLocalizedText.Get("[NEW_MISSIONS]");
    if (timeRemaining.Days > 0) {
      formattedTimeRemaining += EMLocalizedText.Get("[DAYS_HOURS]", new object[] { timeRemaining.Days, timeRemaining.Hours });
    } else if (timeRemaining.Hours > 0) {
      formattedTimeRemaining += EMLocalizedText.Get("[HOURS_MINUTES]", new object[] { timeRemaining.Hours, timeRemaining.Minutes });
    } else if (timeRemaining.Minutes > 0) {
      formattedTimeRemaining += EMLocalizedText.Get("[MINUTES_SECONDS]", new object[] { timeRemaining.Minutes, timeRemaining.Seconds });
    } else {
      formattedTimeRemaining += EMLocalizedText.Get("[SECONDS]", new object[] { timeRemaining.Seconds });
    }

    return formattedTimeRemaining;
  }

  public void OnAchievementsPressed() {
    Game.instance.PlayButtonSFX();
    Game.instance.SendAnalyticEvent("AchievementsViewed");

    // When not signed in, the request is remembered and a login is started.
    // OnGameCenterLoginSucceeded then opens the achievements screen.
    if (!EMGameCenterService.instance.IsPlayerAuthenticated()) {
      mTryingToShowAchievements = true;
      mTryingToShowLeaderboards = false;

      EMGameCenterService.instance.Login();
    } else {
      EMGameCenterService.instance.ShowAchievements();
    }
  }

  public void OnLeaderboardPressed() {
    Game.instance.PlayButtonSFX();
    Game.instance.SendAnalyticEvent("LeaderboardViewed");

    if (!EMGameCenterService.instance.IsPlayerAuthenticated()) {
      mTryingToShowLeaderboards = true;
      mTryingToShowAchievements = false;

      EMGameCenterService.instance.Login();
    } else {
      EMGameCenterService.instance.ShowLeaderboards();
    }
  }

  public void OnMultiplierButtonPressed() {
    Game.instance.PlayButtonSFX();

    Game.instance.SendAnalyticEvent("MultiplierInfoViewed");

    string multiplierMessage = EMLocalizedText.Get("[MISSION_HELP]");
    GameplayUI.instance.ShowDialog("MenuDialogOK", multiplierMessage, null);
  }

  public void OnRerollPressed() {
    Game.instance.PlayButtonSFX();

    Game.instance.SendAnalyticEvent("RerollViewed");
    // The player needs strictly more coins than the cost. Having exactly kRerollCost coins shows
    // the insufficient-coins message.
    if (GameData.instance.coins > GameData.kRerollCost) {
      string postRerollMessage = EMLocalizedText.Get("[REROLL]", new object[] { EMLocalizedText.FormatNumber(GameData.kRerollCost) });
      SimpleDialog dialog = GameplayUI.instance.ShowDialog("MenuDialogYesNo", postRerollMessage, null);

      dialog.buttonPressed += OnRerollButtonPressed;
    } else {
      string insufficientCoinsMessage = EMLocalizedText.Get("[REROLL_INSUFFICIENT]", new object[] { EMLocalizedText.FormatNumber(GameData.kRerollCost), EMLocalizedText.FormatNumber(GameData.instance.coins) });
      GameplayUI.instance.ShowDialog("MenuDialogOK", insufficientCoinsMessage, null);
    }
  }

  private void OnRerollButtonPressed(SimpleDialog dialog, string button) {
    Game.instance.PlayButtonSFX();
    // The coin check is repeated because coins may change while the dialog is open. Any answer
    // other than "ok" leaves coins and missions unchanged.
    if (button == "ok" && GameData.instance.coins > GameData.kRerollCost) {
      GameData.instance.coins -= GameData.kRerollCost;

      DailyMissionRegistry.instance.RegenerateMissions();
      Game.instance.SendAnalyticEvent("MissionsRerolled");
    }

    // Removing the handler keeps one dialog's later button presses from triggering another reroll.
    dialog.buttonPressed -= OnRerollButtonPressed;
  }
}
