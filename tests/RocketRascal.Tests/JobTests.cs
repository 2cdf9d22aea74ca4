/*
 * Plays the game end to end, one [Fact] per feature: the intro, a run and its scoring, rockets,
 * enemies and worms, pause, options, credits, missions, the customize and pack menus, purchases,
 * social logins, looping past the top, saving and the debug cheat keys. Each test acts through
 * Host taps, presses, drags, keys and frame steps and through the inherited helpers Play, Die and
 * Restart. It then checks the menus shown, log lines, text on screen and GameData or
 * DailyMissionRegistry fields. Many tests first set shared state, such as GameData.instance
 * values, a single mission through OnlyMission, Debug.isDebugBuild or Social.failLogin. The static
 * helpers find the rascal, tap relative to its place on screen, list the enemies a rocket can take
 * out, and climb by repeated taps.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class JobTests : SceneTest
{
	/// <summary>
	/// A panel counts as shown by its CanvasGroup alpha: Job01 reads the intro's Buttons below 0.1
	/// at launch and at 1 after 120 frames.
	/// </summary>
	static float Alpha(string name)
	{
		return GameObject.Find(name).GetComponent<CanvasGroup>().alpha;
	}

	static GameObject Avatar()
	{
		return GameObject.Find("Avatar");
	}

	/// <summary>
	/// Screen y grows upward, because WorldToViewportPoint adds (p.y − camera y) / (2h) to 0.5, so
	/// this taps 200 pixels below the rascal and dx to the side. As Job03 shows, a tap pushes the
	/// rascal away from it, so this makes the rascal climb.
	/// </summary>
	static void TapBelowAvatar(float dx)
	{
		Vector3 at = Camera.main.WorldToScreenPoint(Avatar().transform.position);
		Host.Tap(at.x + dx, at.y - 200);
	}

	/// <summary>
	/// Keeps only the children with a BeamCannon or Chaser, the enemies Job06 expects a rocket to
	/// destroy; EnergyBalls stay out of the count.
	/// </summary>
	static List<Transform> Shooters(Transform enemies)
	{
		var list = new List<Transform>();
		for (int c = 0; c < enemies.childCount; c++)
		{
			Transform enemy = enemies.GetChild(c);
			if (enemy.GetComponent<BeamCannon>() != null || enemy.GetComponent<Chaser>() != null)
			{
				list.Add(enemy);
			}
		}
		return list;
	}

	/// <summary>
	/// Clears the registry, unlocks only the named mission, fixes its variant at 0 and sets its
	/// reward, then saves. Later checks read isComplete or the description from the returned
	/// object.
	/// </summary>
	static DailyMission OnlyMission(string name, int reward)
	{
		DailyMissionRegistry registry = DailyMissionRegistry.instance;
		registry.ClearMissions();
		registry.UnlockMission(name);
		DailyMission mission = registry.FindMission(name);
		mission.activeVariant = 0;
		mission.reward = reward;
		registry.Save();
		return mission;
	}

	/// <summary>
	/// i counts 20 for each tap, matching the 19 frames stepped after it. For example, Climb(600)
	/// taps at most 30 times, and fewer if Game.instance.looping turns true first.
	/// </summary>
	static void Climb(int frames)
	{
		for (int i = 0; i < frames && !Game.instance.looping; i += 20)
		{
			TapBelowAvatar(0);
			Host.Frames(19);
		}
	}

	/// <summary>
	/// Wrapping each localized [INSPIRE_n] line in quotes, for n from 1 to 6, makes it match a
	/// whole quoted text in the Screen() dump.
	/// </summary>
	static bool Inspired()
	{
		string screen = Screen();
		for (int n = 1; n <= 6; n++)
		{
			if (screen.Contains("\"" + EMLocalizedText.Get("[INSPIRE_" + n + "]") + "\""))
			{
				return true;
			}
		}
		return false;
	}

	[Fact]
	public void Job01_LaunchOpensTheIntroLoadsProgressAndDrawsMissionsOnce()
	{
		Assert.Equal("menus: MenuIntro", Menus());
		// At launch the intro's buttons are still faded out; they must be fully shown 120 frames
		// later.
		Assert.True(Alpha("Buttons") < 0.1f);
		Assert.Equal(3, DailyMissionRegistry.instance.NumActiveMissions);
		// Copied now, so that equal mission data after Restart shows the missions were loaded back
		// and not drawn anew.
		var missions = new List<int>(DailyMissionRegistry.instance.ActiveMissionData());
		Host.Frames(120);
		Assert.Equal(1f, Alpha("Buttons"));
		// The intro plays one of two sounds, so either log line passes.
		Assert.True(Logged("Audio: play Boing") || Logged("Audio: play Secret"));

		GameData.instance.highScore = 1234;
		GameData.instance.Save();
		// The high score saved just before Restart must come back from storage.
		Restart();
		Assert.Equal(1234, GameData.instance.highScore);
		Assert.Equal(missions, DailyMissionRegistry.instance.ActiveMissionData());
		float coins = 0, best = 0;
		// The coin and high score panels fade in and out at different times, so the loop keeps
		// each panel's highest alpha over 600 frames; both must pass 0.9 at some point.
		for (int i = 0; i < 600; i++)
		{
			Host.Frames(1);
			coins = Mathf.Max(coins, Alpha("CoinInfo"));
			best = Mathf.Max(best, Alpha("HighScoreInfo"));
		}
		Assert.True(coins > 0.9f && best > 0.9f);
		// 200 is the coin count a fresh save starts with, as Job05, Job08, Job12 and Job24 also
		// assume; 1234 is shown with a thousands separator.
		Assert.Equal("200", TextOf("CoinInfoText"));
		Assert.Equal("Best: 1,234", TextOf("HighScoreText"));
	}

	[Fact]
	public void Job02_PlayShowsTheHudAndTheScoreAndEnemySpeedRise()
	{
		GameData.instance.scoreMultiplier = 2;
		Play();
		Assert.Equal("menus: HUD", Menus());
		Host.Frames(120);
		// The formula takes the enemy multiplier to start at 1.01 and to rise by
		// kDifficultyIncrease per step, with each step adding scoreMultiplier points. For example,
		// if the increase were 0.01, a multiplier of 1.05 gives 4 steps and a score of 8.
		int steps = Mathf.RoundToInt((EnemyTime.multiplier - 1.01f) / GameData.kDifficultyIncrease);
		Assert.True(steps >= 3);
		Assert.Equal(2 * steps, GameData.instance.score);
		Assert.Contains("Tutorial", Menus());
		Assert.Equal(EMLocalizedText.Get("[TUTORIAL_1]"), TextOf("TutorialText"));

		// Just under the cap, one more step would pass it. The range accepts values from the cap
		// itself to one step above it, so the multiplier must reach the cap and then stop rising.
		EnemyTime.multiplier = GameData.kDifficultyCap - 0.001f;
		Host.Frames(120);
		Assert.InRange(EnemyTime.multiplier, GameData.kDifficultyCap, GameData.kDifficultyCap + GameData.kDifficultyIncrease);
	}

	[Fact]
	public void Job03_ATapTurnsTheLauncherFiresTheLaunchersRocketAndPushesTheRascalAway()
	{
		// Launcher 2 is unlocked and chosen, so the fired rocket must carry the rocket_2 sprite.
		GameData.instance.UnlockLauncher(2);
		GameData.instance.chosenLauncher = 2;
		Play();
		GameObject avatar = Avatar();
		Vector3 start = avatar.transform.position;
		Vector3 at = Camera.main.WorldToScreenPoint(avatar.transform.position);
		// The tap lands 100 pixels left of and below the rascal, so the launcher must point at it,
		// at 225 degrees. A unit direction at 225 degrees has both parts near −0.71, which the
		// −0.6 bounds allow.
		Host.Tap(at.x - 100, at.y - 100);

		// Precision 0 rounds both angles to whole degrees before comparing.
		Assert.Equal(225f, avatar.GetComponent<Avatar>().rocketLauncher.transform.eulerAngles.z, 0);
		Rocket rocket = GameObject.Find("Rocket(Clone)").GetComponent<Rocket>();
		Assert.Equal("rocket_2", rocket.sprite.sprite.name);
		Assert.True(Logged("Audio: play RocketLaunch"));
		Vector3 direction = rocket.GetComponent<ConstantTranslation>().direction;
		Assert.True(direction.x < -0.6f && direction.y < -0.6f);
		Host.Frames(2);
		Vector3 velocity = avatar.GetComponent<Rigidbody>().velocity;
		// Two frames after the shot the rascal moves up and right, away from the tap.
		Assert.True(velocity.x > 0 && velocity.y > 0);
		Host.Frames(20);
		Assert.True(avatar.transform.position.y > start.y + 20);
		// The main camera follows the rascal's height exactly.
		Assert.Equal(avatar.transform.position.y, Camera.main.transform.position.y);
	}

	[Fact]
	public void Job04_TheLevelFillsWithCoinsEnergyBallsShootersChasersAndChargingWorms()
	{
		// Pacifist is the only mission, so any progress it shows at the end comes from these runs.
		OnlyMission("Pacifist", DailyMission.kRewardCoins);
		var seen = new HashSet<string>();
		int coins = 0;
		bool alert = false;
		Play();
		// Up to four runs, ending early once all three enemy kinds have been seen. Each run lasts
		// until a worm eats the rascal or 1500 passes go by.
		for (int run = 0; run < 4 && seen.Count < 3; run++)
		{
			GameObject avatar = Avatar();
			// without its collider only a worm can end a run
			avatar.GetComponent<BoxCollider>().enabled = false;
			Transform enemies = GameObject.Find("Enemies").transform, collectibles = GameObject.Find("Collectibles").transform;
			for (int i = 0; i < 1500 && !avatar.GetComponent<Avatar>().eaten; i++)
			{
				// Every 30th pass taps to keep the climb going; the other passes step one frame.
				if (i % 30 == 0)
				{
					TapBelowAvatar(0);
				}
				else
				{
					Host.Frames(1);
				}
				for (int c = 0; c < enemies.childCount; c++)
				{
					seen.Add(enemies.GetChild(c).name);
				}
				int shown = 0;
				for (int c = 0; c < collectibles.childCount; c++)
				{
					// Only children with a Coin count; coins keeps the most seen at one time,
					// which must reach 10.
					shown += collectibles.GetChild(c).GetComponent<Coin>() != null ? 1 : 0;
				}
				coins = Mathf.Max(coins, shown);
				alert |= GameObject.Find("SnakeAlert") != null;
			}
			Die();
			// Closes each mission dialog in turn and stops when Press reports that no OK was
			// pressed.
			while (Host.Press("OK"))
			{
			}
			Host.Press("Again");
			Host.Frames(1);
		}
		// These are clone names, so the set must hold these three kinds and no other.
		Assert.Equal(new HashSet<string> { "EnergyBalls(Clone)", "BeamCannon(Clone)", "Chaser(Clone)" }, seen);
		Assert.True(coins >= 10);
		Assert.True(alert);
		Assert.True(Logged("Audio: play SandwormGrowl") && Logged("Audio: play SandwormCharge"));
		Assert.True(DailyMissionRegistry.instance.FindMission("Pacifist").progress > 0);
	}

	[Fact]
	public void Job05_CoinsAndAShootingStarPayTimesTheCoinMultiplierWithAPopup()
	{
		GameData.instance.coinMultiplier = 2;
		Play();
		bool popup = false;
		for (int i = 0; i < 4; i++)
		{
			// Tapping 60 pixels left of straight below pushes the rascal up and a little to the
			// right.
			TapBelowAvatar(-60);
			for (int f = 0; f < 10; f++)
			{
				Host.Frames(1);
				popup |= Screen().Contains("\"+40 coins\"");
			}
		}
		int coins = Count("Audio: play RetroCoinCollect"), stars = Count("Audio: play ShootingStar");
		Assert.True(coins > 0 && stars > 0 && popup);
		// Each coin sound pays 2 (the coinMultiplier) and each shooting star 40 (the popup's
		// amount). For example, 5 coins and 1 star give 10 + 40 = 50 this run, and 250 in total
		// from the 200 start.
		Assert.Equal(2 * coins + 40 * stars, GameData.instance.coinsThisRun);
		Assert.Equal(200 + GameData.instance.coinsThisRun, GameData.instance.coins);
	}

	[Fact]
	public void Job06_ARocketDestroysAShooterOrChaserForPointsWithAPopupAndAnExplosion()
	{
		GameData.instance.scoreMultiplier = 3;
		Play();
		Avatar().GetComponent<BoxCollider>().enabled = false;
		Transform enemies = GameObject.Find("Enemies").transform;
		int before = 0, shooters = 0;
		// before and shooters are taken on each pass ahead of the tap, so after the loop they hold
		// the state just before the kill.
		for (int i = 0; i < 200 && !Logged("Audio: play DestroyedEnemy"); i++)
		{
			before = GameData.instance.score;
			List<Transform> targets = Shooters(enemies);
			shooters = targets.Count;
			Vector3 at = targets.Count > 0 ? Camera.main.WorldToScreenPoint(targets[0].position) : Vector3.zero;
			// Aims at the first target only when its screen y lies between 0 and 1136, the screen
			// height the test assumes; otherwise it taps to climb every third pass.
			if (at.y > 0 && at.y < 1136)
			{
				Host.Tap(at.x, at.y);
			}
			else if (i % 3 == 0)
			{
				TapBelowAvatar(0);
			}
			Host.Frames(9);
		}
		Assert.Equal(shooters - 1, Shooters(enemies).Count);
		// With scoreMultiplier 3 the kill is worth 300, as the "+300" popup shows. Up to 6 more
		// points may come from the climb in the same frames, since the score also rises with time
		// (Job02).
		Assert.InRange(GameData.instance.score - before, 300, 306);
		Assert.Contains("\"+300\"", Screen());
		Assert.NotNull(GameObject.Find("Explosion(Clone)"));
	}

	[Fact]
	public void Job07_AWormsBiteEndsTheRunKeepsTheHighScoreShowsTheMissionsDoneThenDefeat()
	{
		DailyMission mission = OnlyMission("HoldSteady", DailyMission.kRewardCoins);
		Play();
		Transform avatar = Avatar().transform;
		// No taps: the rascal waits in place until a worm eats it, for up to 3000 frames.
		for (int i = 0; i < 3000 && !avatar.GetComponent<Avatar>().eaten; i++)
		{
			Host.Frames(1);
		}
		Assert.True(Camera.main.GetComponent<CameraShaker>().shaking);
		Host.Frames(10);
		Assert.NotNull(GameObject.Find("MotionBlurOrb(Clone)"));
		Die();
		Assert.True(Logged("Analytics: KilledViaSandworm"));
		// The eaten rascal has been shrunk to nothing.
		Assert.Equal(Vector3.zero, avatar.localScale);
		// The mission completed in this run is shown before the defeat menu.
		Assert.Equal("menus: BackgroundPanel, MenuMissionComplete", Menus());
		Assert.Equal(mission.FullDescription(), TextOf("Description"));
		// kRewardCoins pays 100 coins.
		Assert.Equal("Reward:+100 coins", TextOf("RewardText"));
		int score = GameData.instance.score;
		Assert.True(score > 0);
		Assert.Equal(score, GameData.instance.highScore);

		Assert.True(Host.Press("OK"));
		Assert.Equal("menus: BackgroundPanel, MenuDefeat", Menus());
		Assert.Equal("New high score: " + EMLocalizedText.FormatNumber(score) + "!", TextOf("ScoreLabel"));

		Host.Press("Again");
		Host.Frames(1);
		Avatar rascal = Avatar().GetComponent<Avatar>();
		Transform beam = GameObject.Find("EnergyBeam").transform;
		// On the second run, each tap lands 200 pixels from the rascal on the side away from the
		// energy beam. Since a tap pushes the rascal away from it, the rascal is driven into the
		// beam.
		for (int i = 0; i < 60 && !rascal.eaten; i++)
		{
			Vector3 from = Camera.main.WorldToScreenPoint(rascal.transform.position), to = Camera.main.WorldToScreenPoint(beam.position);
			Vector3 away = (from - to).normalized * 200;
			Host.Tap(from.x + away.x, from.y + away.y);
			Host.Frames(9);
		}
		Assert.True(Logged("Analytics: KilledViaEnergyBeam"));
	}

	[Fact]
	public void Job08_TheDefeatMenuShowsScoreCoinsOffersAndPlaysAgainSharesOrReturns()
	{
		// The high score is out of reach, so the label reads "Score:" and not "New high score" as
		// in Job07.
		GameData.instance.highScore = 100000;
		// With no missions, no mission-complete menu comes before the defeat menu.
		DailyMissionRegistry.instance.ClearMissions();
		Play();
		Die();
		Assert.Equal("menus: BackgroundPanel, MenuDefeat", Menus());
		string score = EMLocalizedText.FormatNumber(GameData.instance.score);
		Assert.Equal("Score: " + score, TextOf("ScoreLabel"));
		Assert.Equal("Total: 200", TextOf("TotalCoins"));
		// Exactly two of the four offers show, and Replay must be one of them.
		Assert.Equal(2, new List<string> { "WatchAd", "Replay", "UnlockCharacter", "UnlockLauncher" }.FindAll(o => GameObject.Find(o) != null).Count);
		Assert.NotNull(GameObject.Find("Replay"));

		Host.Press("Replay");
		Host.Press("Share");
		Assert.True(Logged("Everyplay: ShowSharingModal"));
		Assert.True(Logged("ShareSheet: \"I scored " + score + " points in Rocket Rascal!\""));

		Assert.True(Host.Press("Again"));
		Host.Frames(1);
		Assert.Equal("menus: HUD", Menus());
		Assert.Equal(0, GameData.instance.score);
		// replays counts the Again presses and goes back to 0 once the player returns to the menu.
		Assert.Equal(1, GameData.instance.replays);
		Die();
		Assert.True(Host.Press("Menu"));
		Host.Frames(1);
		Assert.Equal("menus: MenuIntro", Menus());
		Assert.Equal(0, GameData.instance.replays);
	}

	[Fact]
	public void Job09_PauseStopsTheRunAndLeadsToMissionsOptionsAndTheMenu()
	{
		Play();
		Assert.True(Host.Press("Pause"));
		int score = GameData.instance.score;
		Host.Frames(90);
		Assert.Equal("menus: BackgroundPanel, MenuPause", Menus());
		// An unchanged score over 90 paused frames shows the run has stopped.
		Assert.Equal(score, GameData.instance.score);

		Assert.True(Host.Press("Resume"));
		Host.Frames(90);
		Assert.Equal("menus: HUD", Menus());
		Assert.True(GameData.instance.score > score);

		Host.Press("Pause");
		Assert.True(Host.Press("Missions"));
		Assert.Contains("MenuDailies", Menus());
		Host.Press("Close");
		Assert.True(Host.Press("Options"));
		Assert.Contains("MenuOptions", Menus());
		Host.Press("Close");
		Assert.Contains("MenuPause", Menus());
		Assert.True(Host.Press("Menu"));
		Host.Frames(1);
		Assert.Equal("menus: MenuIntro", Menus());
	}

	[Fact]
	public void Job10_OptionsSwitchMusicSoundAndNotificationsKeepThemAndRestore()
	{
		Assert.True(Host.Press("Options"));
		Assert.Contains("MenuOptions", Menus());
		Host.Press("ButtonMusic");
		Host.Press("ButtonSFX");
		Host.Press("Notifications");
		Assert.False(GameData.instance.musicEnabled || GameData.instance.sfxEnabled || GameData.instance.notificationsEnabled);
		Assert.True(Logged("Audio: stop MenuTheme"));
		// Switched-off buttons are dimmed to alpha 0.3, compared to 3 decimals.
		Assert.Equal(0.3f, GameObject.Find("ButtonMusic").GetComponent<Image>().color.a, 3);
		Assert.Equal(0.3f, GameObject.Find("ButtonSFX").GetComponent<Image>().color.a, 3);
		// With sound off, pressing Credits must add no ButtonPress sound.
		int presses = Count("Audio: play ButtonPress");
		Host.Press("Credits");
		Assert.Contains("MenuCredits", Menus());
		Assert.Equal(presses, Count("Audio: play ButtonPress"));

		Restart();
		Assert.False(GameData.instance.musicEnabled || GameData.instance.sfxEnabled || GameData.instance.notificationsEnabled);
		// After Restart all three settings stay off, and the menu theme does not start until music
		// is switched back on.
		Assert.False(Logged("Audio: play MenuTheme"));
		Host.Press("Options");
		Host.Press("ButtonMusic");
		Assert.True(Logged("Audio: play MenuTheme"));
		Assert.Equal(1f, GameObject.Find("ButtonMusic").GetComponent<Image>().color.a);

		Host.Press("Restore");
		Assert.True(Logged("IAP: restore transactions"));
		Assert.Contains("MenuDialogOK", Menus());
		Assert.Equal(EMLocalizedText.Get("[RESTORING_PURCHASES]"), ChildText("MenuDialogOK"));
	}

	[Fact]
	public void Job11_CreditsScrollLoopAndOpenTheirLinks()
	{
		Host.Press("Options");
		Host.Press("Credits");
		Transform credits = GameObject.Find("CreditsText").transform;
		float start = credits.localPosition.y;
		Host.Frames(60);
		// The credits move 30 units up in 60 frames, compared to the whole unit.
		Assert.Equal(start + 30f, credits.localPosition.y, 0);
		bool looped = false;
		for (int i = 0; i < 3600 && !looped; i++)
		{
			Host.Frames(1);
			// A y back within 1 of the start means the credits wrapped around.
			looped = credits.localPosition.y < start + 1f;
		}
		Assert.True(looped);

		Host.Press("Facebook");
		Host.Press("Twitter");
		Host.Press("Tumblr");
		Assert.True(Logged("OpenURL: https://www.facebook.com/examplegame/"));
		Assert.True(Logged("OpenURL: https://twitter.com/examplegamedev"));
		Assert.True(Logged("OpenURL: http://examplegame.example"));
	}

	[Fact]
	public void Job12_TheMissionsMenuListsMissionsRewardsMultipliersAndRerollsForCoins()
	{
		DailyMissionRegistry registry = DailyMissionRegistry.instance;
		var active = new List<DailyMission>();
		registry.ActiveMissions(active);
		Assert.True(Host.Press("Missions"));
		// The icons are indexed by reward, so rewards 0, 1 and 2 must mean coins, coin multiplier
		// and score multiplier.
		string[] icons = { "reward_coins", "reward_coin_multiplier", "reward_score_multiplier" };
		for (int i = 0; i < 3; i++)
		{
			Assert.Equal(active[i].FullDescription(), TextOf("Mission" + (i + 1)));
			Assert.Equal(icons[active[i].reward], GameObject.Find("Reward" + (i + 1)).GetComponent<Image>().sprite.name);
		}
		// A fresh save shows a score multiplier of 1.
		Assert.Equal("1", ChildText("ScoreMultiplier"));

		Host.Press("Multipliers");
		Assert.Equal(EMLocalizedText.Get("[MISSION_HELP]"), ChildText("MenuDialogOK"));
		Host.Press("OK");
		List<string> before = active.ConvertAll(m => m.name);
		Host.Press("Reroll");
		Assert.Contains("MenuDialogYesNo", Menus());
		Host.Press("Yes");
		Assert.Contains("MenuDailies", Menus());
		// A reroll costs 50, so 200 − 50 = 150 coins remain.
		Assert.Equal(150, GameData.instance.coins);
		Assert.Equal(3, registry.NumActiveMissions);
		registry.ActiveMissions(active);
		Assert.NotEqual(before, active.ConvertAll(m => m.name));

		// With exactly 50 coins the reroll is refused with an explanation and nothing is taken, so
		// the coins must exceed the cost.
		GameData.instance.coins = 50;
		Host.Press("Reroll");
		Assert.Equal("Rerolling costs 50 coins, and you have 50.", ChildText("MenuDialogOK"));
		Host.Press("OK");
		Assert.Equal(50, GameData.instance.coins);

		registry.ClearMissions();
		Host.Frames(1);
		// With no missions, the first slot shows the time until new ones and has no reward icon.
		Assert.StartsWith("New missions in\n", TextOf("Mission1"));
		Assert.Null(GameObject.Find("Reward1"));
	}

	[Fact]
	public void Job13_PlayCompletesAMissionWithItsRewardAndPopupAndReportsAchievements()
	{
		// Pressing Achievements signs in to Social first, as Job14 checks, before this run.
		Host.Press("Missions");
		Host.Press("Achievements");
		Host.Press("Close");
		DailyMission mission = OnlyMission("HoldSteady", DailyMission.kRewardScoreMultiplier);
		Play();
		Host.Frames(200);
		Assert.True(mission.isComplete);
		// kRewardScoreMultiplier takes the score multiplier from 1 to 2.
		Assert.Equal(2, GameData.instance.scoreMultiplier);
		Assert.Contains("Popup", Menus());
		Assert.Equal(mission.FullDescription(), ChildText("Popup"));
		Assert.Equal("reward_score_multiplier", GameObject.Find("Popup").transform.FindChild("Icon").GetComponent<Image>().sprite.name);

		Die();
		Host.Press("OK");
		Host.Press("Replay");
		// Replay from the defeat menu completes the Everyplay achievement, which is reported at
		// 100 and shown in a popup with the achievement icon.
		Assert.True(DailyMissionRegistry.instance.FindMission("Everyplay_Achievement").isComplete);
		Assert.True(Logged("Social: report progress <PLAY_GAMES_ID_EVERYPLAY> 100"));
		Assert.Equal("achievement", GameObject.Find("Popup").transform.FindChild("Icon").GetComponent<Image>().sprite.name);
	}

	[Fact]
	public void Job14_GameCenterButtonsLogInFirstAFailedLoginShowsADialogAndDefeatReportsTheScore()
	{
		Host.Press("Missions");
		Social.failLogin = true;
		Host.Press("Achievements");
		// A failed login shows this dialog and opens no achievements.
		Assert.Equal("Could not sign in to Google Play Games. Please try again later.", ChildText("MenuDialogOK"));
		Assert.False(Logged("Game Center achievements"));
		Host.Press("OK");

		Social.failLogin = false;
		Host.Press("Leaderboard");
		Assert.True(Logged("Social: login succeeded"));
		Assert.True(Logged("Game Center leaderboards"));
		Host.Press("Achievements");
		// There are two login lines, the failed one and the Leaderboard one. The second
		// Achievements press adds none, so the signed-in session is reused.
		Assert.Equal(2, Count("Social: login"));
		Assert.True(Logged("Game Center achievements"));

		Host.Press("Close");
		DailyMissionRegistry.instance.ClearMissions();
		Play();
		Die();
		// A defeat reports the run's score.
		Assert.True(Logged("Social: report score " + GameData.instance.score + " to <PLAY_GAMES_ID_SCORE>"));
	}

	[Fact]
	public void Job15_CustomizeCarouselSnapsSelectsAnUnlockedOneShowsPricesAndFeaturedInfo()
	{
		Host.Press("Customize");
		Host.Press("Characters");
		ScrollRectSnapper snapper = GameObject.Find("CharacterSelect").GetComponent<ScrollRectSnapper>();
		Transform content = GameObject.Find("CharacterSelect").GetComponent<ScrollRect>().content;
		// A drag of −30, then 120 frames for the carousel to glide and snap.
		Assert.True(Host.Drag("CharacterSelect", -30));
		Host.Frames(120);
		Image snapped = snapper.snappedObject.GetComponent<Image>();
		int id = UnlockableData.instance.IdentifierForCharacter(snapped.sprite);
		// The drag must land on a character other than 0.
		Assert.NotEqual(0, id);
		// The item counts as snapped when its x plus the content's offset lies within 2 units of
		// the view's origin.
		Assert.InRange(content.localPosition.x + snapped.transform.localPosition.x, -2f, 2f);
		Assert.Equal(UnlockableData.instance.FindUnlockableItem(id, UnlockableData.UnlockableItemType.Character).LocalizedName(), TextOf("Title"));
		// A locked character shows its price on the Select button.
		Assert.Equal("$0.99", ChildText("Select"));

		GameData.instance.UnlockCharacter(id);
		Host.Frames(1);
		Assert.Equal("Select", ChildText("Select"));
		Host.Press("Select");
		Assert.Equal(id, GameData.instance.chosenCharacter);
		Assert.Equal("character_" + id, GameObject.Find("MenuCustomize").GetComponent<MenuCustomize>().avatar.avatarSprite.sprite.name);

		// Drags on, up to eight more times, until a featured character brings up the Info button.
		for (int i = 0; i < 8 && GameObject.Find("Info") == null; i++)
		{
			Host.Drag("CharacterSelect", -30);
			Host.Frames(120);
		}
		UnlockableData.UnlockableItem featured = UnlockableData.instance.FindUnlockableItem(
			UnlockableData.instance.IdentifierForCharacter(snapper.snappedObject.GetComponent<Image>().sprite), UnlockableData.UnlockableItemType.Character);
		Assert.True(Host.Press("Info"));
		Assert.Contains(featured.specialUnlockGameName, ChildText("MenuDialogOK"));
		Assert.True(Host.Press("Web"));
		Assert.True(Logged("OpenURL: " + featured.specialUnlockLink));

		Restart();
		// The chosen character is still chosen after Restart.
		Assert.Equal(id, GameData.instance.chosenCharacter);
	}

	[Fact]
	public void Job16_PacksUnlockARandomItemForCoinsThenUseShareOrShowAFeaturedGuest()
	{
		Host.Press("Customize");
		Host.Press("Unlock");
		// The three pack prices are 100, 300 and 600.
		Assert.Equal(new[] { "100", "300", "600" }, new[] { TextOf("CommonCost"), TextOf("UncommonCost"), TextOf("RareCost") });
		// 200 coins buy only the 100-coin Common pack; Press reports false for packs that cannot
		// be bought.
		Assert.False(Host.Press("Uncommon") || Host.Press("Rare"));
		Assert.True(Host.Press("Common"));
		Assert.Equal(100, GameData.instance.coins);
		// One Common pack brings the unlock count to 3, so a fresh save holds two unlocks, as
		// Job23 also expects.
		Assert.Equal(3, GameData.instance.NumUnlocks());
		// Use shows only after the reveal, within 150 frames.
		Assert.Null(GameObject.Find("Use"));
		Host.Frames(150);
		Sprite sprite = GameObject.Find("UnlockedItem").GetComponent<Image>().sprite;
		// The pack's item is found by its sprite and must be common, rarity 0.
		UnlockableData.UnlockableItem item = System.Array.Find(UnlockableData.instance.items, it => it.sprite == sprite);
		Assert.Equal(0, item.rarity);
		Assert.True(Host.Press("Share"));
		Assert.True(Logged("ShareSheet: \"I just unlocked " + item.LocalizedName()));
		Assert.True(Host.Press("Use"));
		// Use equips the item in its matching slot, character or launcher.
		Assert.Equal(item.identifier, item.type == UnlockableData.UnlockableItemType.Character ? GameData.instance.chosenCharacter : GameData.instance.chosenLauncher);
		Assert.Contains("MenuCustomize", Menus());

		GameData.instance.coins = 10000;
		Host.Press("Unlock");
		// Buys Rare packs, up to 12, closing each reveal before the next, until the featured
		// guest's OK dialog appears; that guest is character 7.
		for (int i = 0; i < 12 && !Menus().Contains("MenuDialogOK"); i++)
		{
			if (i > 0)
			{
				Host.Press("Close");
			}
			Host.Press("Rare");
			Host.Frames(150);
		}
		Assert.Contains("Mage Runner", ChildText("MenuDialogOK"));
		Assert.True(GameData.instance.IsCharacterUnlocked(7));
	}

	[Fact]
	public void Job17_BuyingALockedCharacterFailsUnpaidAndUnlocksAndSavesWhenApproved()
	{
		Host.Press("Customize");
		Host.Press("Characters");
		Host.Drag("CharacterSelect", -30);
		Host.Frames(120);
		ScrollRectSnapper snapper = GameObject.Find("CharacterSelect").GetComponent<ScrollRectSnapper>();
		int id = UnlockableData.instance.IdentifierForCharacter(snapper.snappedObject.GetComponent<Image>().sprite);
		Assert.True(Host.Press("Select"));
		// Purchases are declined until UnityPurchasing.approvePurchases is set, as done below.
		Assert.True(Logged("IAP: purchase char" + id + " declined"));
		Assert.Equal(EMLocalizedText.Get("[PURCHASE_FAIL]"), ChildText("MenuDialogOK"));
		Assert.False(GameData.instance.IsCharacterUnlocked(id));

		Host.Press("OK");
		Host.Press("Characters");
		Host.Drag("CharacterSelect", -30);
		Host.Frames(120);
		// The second drag may stop on another character, so id is read again and must still be
		// locked.
		id = UnlockableData.instance.IdentifierForCharacter(snapper.snappedObject.GetComponent<Image>().sprite);
		Assert.False(GameData.instance.IsCharacterUnlocked(id));
		UnityEngine.Purchasing.UnityPurchasing.approvePurchases = true;
		Host.Press("Select");
		Assert.True(Logged("IAP: purchase char" + id + " approved"));
		Assert.True(GameData.instance.IsCharacterUnlocked(id));
		Restart();
		// The bought character stays unlocked after Restart.
		Assert.True(GameData.instance.IsCharacterUnlocked(id));
	}

	[Fact]
	public void Job18_FlyingPastTheTopFadesReloadsAndGoesOnCountingTheLoopMissions()
	{
		DailyMission mission = OnlyMission("LooperSingle", DailyMission.kRewardCoinMultiplier);
		Play();
		// enemies and worms hidden: a straight climb reaches the top
		Host.Press("LowerRendering");
		Host.Press("LowerRendering");
		// Climbs until the rascal loops past the top, for up to 3000 frames.
		Climb(3000);
		Assert.True(Game.instance.looping);
		Assert.True(mission.isComplete);
		// kRewardCoinMultiplier raises the coin multiplier to 2.
		Assert.Equal(2, GameData.instance.coinMultiplier);
		int score = GameData.instance.score;
		Host.Frames(70);
		// 70 frames into the loop the rascal is back near the bottom, below y 100; 70 frames later
		// the loop is over and the HUD is back.
		Assert.True(Avatar().transform.position.y < 100);
		Host.Frames(70);
		Assert.False(Game.instance.looping);
		Assert.Equal("menus: HUD", Menus());
		Assert.True(GameData.instance.score > score);
		Assert.True(DailyMissionRegistry.instance.FindMission("SpaceEdgeOne_Achievement").isComplete);
	}

	[Fact]
	public void Job19_AfterMoreThanSevenSessionsTheRateQuestionShowsOnceAndOpensTheStore()
	{
		// With seven sessions already counted, the question must not show at the intro but only
		// after a run, on going back to the menu.
		GameData.instance.sessionsPlayedThisVersion = 7;
		Host.Frames(150);
		Assert.Equal("menus: MenuIntro", Menus());
		Play();
		Host.Press("Pause");
		Host.Press("Menu");
		Host.Frames(10);
		Assert.Contains("MenuDialogYesNo", Menus());
		Assert.Equal(EMLocalizedText.Get("[RATE]"), ChildText("MenuDialogYesNo"));
		Assert.True(Host.Press("Yes"));
		Assert.True(Logged("OpenURL: market://details?id=com.melnolia.rocketrascal"));

		Restart();
		Host.Frames(150);
		// After Restart the question does not come back.
		Assert.Equal("menus: MenuIntro", Menus());
	}

	[Fact]
	public void Job20_TheBackgroundBuildsSkyDriftsFollowsFiresAndPeeks()
	{
		// The sky holds at least eight children, and the cloud and chain positions are noted
		// before the run so the test can see them move.
		Assert.True(GameObject.Find("Sky").transform.childCount >= 8);
		float cloud = GameObject.Find("Cloud").transform.position.x, chain = GameObject.Find("Chain").transform.position.x;
		OnlyMission("Finder", DailyMission.kRewardCoins);
		Play();
		Transform star = GameObject.Find("ShootingStar").transform;
		float starX = star.position.x;
		Assert.Contains("object Shield", Screen());
		Host.Press("LowerRendering");
		Host.Press("LowerRendering");
		Climb(600);
		Camera main = Camera.main;
		Assert.True(main.transform.position.y > 1000);
		// The parallax cameras follow at half and a quarter of the main camera's height, to 2
		// decimals. For example, with the main camera at 1200 they sit at 600 and 300.
		Assert.Equal(0.5f, GameObject.Find("Parallax2Camera").transform.position.y / main.transform.position.y, 2);
		Assert.Equal(0.25f, GameObject.Find("Parallax3Camera").transform.position.y / main.transform.position.y, 2);
		// During the climb the cloud moves, the chain drifts right and the shooting star moves
		// left.
		Assert.NotEqual(cloud, GameObject.Find("Cloud").transform.position.x);
		Assert.True(GameObject.Find("Chain").transform.position.x > chain);
		Assert.True(star.position.x < starX);
		Assert.NotNull(GameObject.Find("BackgroundRocket(Clone)"));

		// a peekaboo peeks at random (one in five): climb again after each loop until one has
		bool inspired = false;
		for (int run = 0; run < 4 && !inspired; run++)
		{
			for (int i = 0; i < 150 && !inspired && !Game.instance.looping; i++)
			{
				TapBelowAvatar(0);
				Host.Frames(19);
				inspired = Inspired();
			}
			// Waits out the loop, then presses LowerRendering twice for the next climb, as at the
			// start.
			while (Game.instance.looping)
			{
				Host.Frames(10);
			}
			Host.Press("LowerRendering");
			Host.Press("LowerRendering");
		}
		Assert.True(inspired);
		Assert.True(DailyMissionRegistry.instance.FindMission("Finder").progress > 0);
	}

	[Fact]
	public void Job21_LowerRenderingHidesEnemiesWormsTheRascalAndCoinsStepByStep()
	{
		Play();
		string[] parts = { "Enemies", "Worms", "Avatar", "Collectibles" };
		// At level 0 all four parts exist, and each press hides the next one in order. At level 2
		// Enemies and Worms are gone while Avatar and Collectibles remain; at level 4 none is
		// left.
		for (int level = 0; level <= parts.Length; level++)
		{
			for (int i = 0; i < parts.Length; i++)
			{
				Assert.Equal(i >= level, GameObject.Find(parts[i]) != null);
			}
			Host.Press("LowerRendering");
		}
	}

	[Fact]
	public void Job22_EveryShownTextComesFromTheStringsFileWithNumbersAndParameters()
	{
		GameData.instance.coins = 12345;
		GameData.instance.highScore = 67890;
		GameData.instance.Save();
		Restart();
		// Each row is a series of presses followed by 5 frames and a screen dump, walking through
		// options, credits, missions, customize and the pack menu.
		string[][] visits = {
			new[] { "Options" }, new[] { "Credits" }, new[] { "Close", "Close", "Missions" }, new[] { "Close", "Customize" },
			new[] { "Unlock" }, new[] { "Close", "Close" },
		};
		var shown = new List<string>();
		// the intro fades the coins and the high score in and out in turn
		for (int i = 0; i < 16; i++)
		{
			Host.Frames(30);
			shown.Add(Screen());
		}
		foreach (string[] presses in visits)
		{
			foreach (string press in presses)
			{
				Assert.True(Host.Press(press), press);
			}
			Host.Frames(5);
			shown.Add(Screen());
		}
		Play();
		Host.Press("Pause");
		shown.Add(Screen());
		string all = string.Join("\n", shown);

		// A quoted text that still holds a bracketed key such as [TUTORIAL_1] is a string left
		// untranslated, and {0} is a parameter left unfilled.
		Assert.DoesNotMatch(@"""[^""]*\[[A-Z0-9_]+\]", all);
		Assert.DoesNotMatch(@"\{\d\}", all);
		Assert.False(Logged("String key missing"));
		// Coins and the high score are shown with thousands separators.
		Assert.Contains("\"12,345\"", all);
		Assert.Contains("\"Best: 67,890\"", all);
		Assert.Contains("\"Resume\"", all);
	}

	[Fact]
	public void Job23_CoinsUnlocksChoicesHighScoreSettingsAndMissionsSurviveARestart()
	{
		Host.Press("Customize");
		Host.Press("Unlock");
		Host.Press("Common");
		Host.Frames(150);
		Host.Press("Use");
		Host.Press("Close");
		Host.Press("Options");
		Host.Press("ButtonMusic");
		Host.Press("Close");
		Play();
		for (int i = 0; i < 4; i++)
		{
			TapBelowAvatar(-60);
			Host.Frames(9);
		}
		Die();
		while (Host.Press("OK"))
		{
		}
		GameData data = GameData.instance;
		// Records what must survive: coins, unlocks, both choices, the high score, the music
		// setting and the mission data.
		var saved = new List<object> { data.coins, data.NumUnlocks(), data.chosenCharacter, data.chosenLauncher, data.highScore, data.musicEnabled,
			string.Join(",", DailyMissionRegistry.instance.AllMissionData()), DailyMissionRegistry.instance.NumActiveMissions };
		// The coins have moved from 200 through the pack and the coins collected, one pack made 3
		// unlocks, and music is off.
		Assert.True(data.coins != 200 && data.NumUnlocks() == 3 && data.highScore > 0 && !data.musicEnabled);
		Assert.True(data.chosenCharacter != 0 || data.chosenLauncher != 0);

		// Host.Start("Main") brings the game up again, and every recorded value must match.
		Host.Start("Main");
		data = GameData.instance;
		Assert.Equal(saved, new List<object> { data.coins, data.NumUnlocks(), data.chosenCharacter, data.chosenLauncher, data.highScore, data.musicEnabled,
			string.Join(",", DailyMissionRegistry.instance.AllMissionData()), DailyMissionRegistry.instance.NumActiveMissions });

		// a pack bought and used just before the app quits
		Host.Frames(60);
		Host.Press("Customize");
		Host.Press("Unlock");
		Host.Press("Common");
		Host.Frames(150);
		Host.Press("Use");
		saved = new List<object> { GameData.instance.coins, GameData.instance.chosenCharacter, GameData.instance.chosenLauncher };
		// The pack bought and used here must survive a quit straight after, with no save called by
		// the test.
		Host.Quit();
		Host.Start("Main");
		Assert.Equal(saved, new List<object> { GameData.instance.coins, GameData.instance.chosenCharacter, GameData.instance.chosenLauncher });
	}

	[Fact]
	public void Job24_CheatKeysClearTheSaveTestModeAddCoinsRedrawMissionsAndTakeScreenshots()
	{
		DailyMissionRegistry registry = DailyMissionRegistry.instance;
		// a release build has no cheat keys
		Debug.isDebugBuild = false;
		Host.Key("M");
		Assert.Equal(200, GameData.instance.coins);
		Debug.isDebugBuild = true;
		Assert.True(Host.Key("M"));
		// With debug on, M adds 1000 coins, taking 200 to 1200.
		Assert.Equal(1200, GameData.instance.coins);
		Host.Key("T");
		Assert.True(DailyMission.testMode);
		GameData.instance.UnlockCharacter(3);
		// C clears the save: coins go back to 200, character 3 is locked again and three missions
		// are drawn.
		Host.Key("C");
		Assert.Equal(200, GameData.instance.coins);
		Assert.False(GameData.instance.IsCharacterUnlocked(3));
		Assert.Equal(3, registry.NumActiveMissions);

		Host.Press("Missions");
		Debug.isDebugBuild = false;
		// Q is ignored in a release build.
		Host.Key("Q");
		Assert.Equal(3, registry.NumActiveMissions);
		Debug.isDebugBuild = true;
		Host.Key("Q");
		Assert.Equal(0, registry.NumActiveMissions);
		// Q empties the active missions and leaves 300 coins, 100 more than after C.
		Assert.Equal(300, GameData.instance.coins);
		Host.Key("W");
		Assert.Equal(3, registry.NumActiveMissions);
		Host.Key("N");
		// W draws three missions and N adds a fourth.
		Assert.Equal(4, registry.NumActiveMissions);
		registry.ClearMissions();
		Host.Key("R");
		Assert.Equal(3, registry.NumActiveMissions);
		// R draws three again and stamps them with today's date.
		Assert.Equal(System.DateTime.Now.Date, registry.missionGenerationTime.Date);

		Host.Press("Close");
		Play();
		Host.Key("S");
		// S saves a numbered screenshot on the desktop under HOME, starting at 0.
		Assert.True(Logged("CaptureScreenshot: " + System.Environment.GetEnvironmentVariable("HOME") + "/Desktop/screenshot0.png"));
	}
}
