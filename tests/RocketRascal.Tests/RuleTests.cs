/*
 * Drives the running game through Host to check its rules: daily missions and their achievement
 * twins, rewards and multiplier caps, saving across restarts, the daily decay of multipliers,
 * unlock packs and the defeat offer, unlockable lookups, purchases, and two physics encounters.
 * Each test starts on the "Main" scene that SceneTest's constructor sets up. It then writes
 * straight into singletons such as DailyMissionRegistry.instance and GameData.instance and
 * advances frames with Host.Frames. Results are read back from those singletons, the Host log and
 * on-screen text. Tests that restart call Save first, and what they assert after Host.Start is
 * what the reload brought back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using Item = UnlockableData.UnlockableItem;
using ItemType = UnlockableData.UnlockableItemType;

public class RuleTests : SceneTest
{
	/// <summary>
	/// Read on every access rather than cached, so code after Host.Start sees whatever instance the
	/// restarted scene holds.
	/// </summary>
	static DailyMissionRegistry Registry
	{
		get { return DailyMissionRegistry.instance; }
	}

	/// <summary>
	/// Unlocks the named mission, then pins its variant index and reward kind so assertions don't
	/// depend on what generation picked; returns the registry's own object, so later progress shows
	/// on it.
	/// </summary>
	static DailyMission Activate(string name, int variant, int reward)
	{
		Registry.UnlockMission(name);
		DailyMission mission = Registry.FindMission(name);
		mission.activeVariant = variant;
		mission.reward = reward;
		return mission;
	}

	[Theory]
	[InlineData(DailyMission.kRewardCoins)]
	[InlineData(DailyMission.kRewardCoinMultiplier)]
	[InlineData(DailyMission.kRewardScoreMultiplier)]
	public void MissionsPayTheirRewardOnceOnCompletionWithMultipliersAtMostFive(int reward)
	{
		// Clearing first leaves only the two missions activated here, which is why the active
		// count can fall to 0 once both complete.
		Registry.ClearMissions();
		DailyMission rockets = Activate("ShootRockets", 0, reward);
		DailyMission coins = Activate("CollectCoins", 0, reward);
		GameData.instance.coins = 0;
		// Starting at 4 means a one-step multiplier reward lands exactly on the cap of five, and
		// only the matching reward kind may move it.
		GameData.instance.coinMultiplier = 4;
		GameData.instance.scoreMultiplier = 4;

		// 49 of the 50-rocket goal leaves one to go, which the description shows as a colored
		// suffix while unfinished.
		Registry.RegisterProgress("ShootRockets", 49);
		Assert.False(rockets.isComplete);
		Assert.Equal("Fire 50 rockets  <color=#ff0000ff>(1 to go)</color>", rockets.FullDescription());
		Registry.RegisterProgress("ShootRockets", 1);
		// The second call pushes past the goal; the two MissionComplete sounds and the 200-coin
		// total across both missions show nothing paid twice.
		Registry.RegisterProgress("ShootRockets", 1);
		Registry.RegisterProgress("CollectCoins", 50);

		Assert.True(rockets.isComplete && coins.isComplete);
		Assert.Equal("Fire 50 rockets", rockets.FullDescription());
		Assert.Equal(0, Registry.NumActiveMissions);
		// The run's list keeps completion order, rockets before coins.
		Assert.Equal(new List<DailyMission> { rockets, coins }, GameData.instance.missionsCompleteThisRun);
		Assert.Equal(2, Count("Audio: play MissionComplete"));
		Assert.Equal(reward == DailyMission.kRewardCoins ? 200 : 0, GameData.instance.coins);
		Assert.Equal(reward == DailyMission.kRewardCoinMultiplier ? 5 : 4, GameData.instance.coinMultiplier);
		Assert.Equal(reward == DailyMission.kRewardScoreMultiplier ? 5 : 4, GameData.instance.scoreMultiplier);
		// After 30 frames the popup shows the first completed mission's description.
		Host.Frames(30);
		Assert.Contains("Popup", Menus());
		Assert.Equal(rockets.FullDescription(), ChildText("Popup"));
	}

	[Fact]
	public void OnlyActiveMissionsAndAchievementsProgressAndSingleRunOnesResetEachRun()
	{
		Registry.ClearMissions();
		DailyMission survive = Activate("Survive", 0, DailyMission.kRewardCoins);
		// ShootRockets was cleared and not reactivated, so only its achievement counts the 3;
		// unknown names log an error instead of stopping the test.
		Registry.RegisterProgress("ShootRockets", 3);
		Registry.SetProgress("Survive", 10);
		Registry.RegisterProgress("NoSuchMission", 1);
		Registry.ResetProgress("NoSuchMission");

		Assert.Equal(0, Registry.FindMission("ShootRockets").progress);
		Assert.Equal(3, Registry.FindMission("ShootRockets_Achievement").progress);
		Assert.Equal(10, survive.progress);
		Assert.Equal(10, Registry.FindMission("Survive_Achievement").progress);
		// Unlike ShootRockets at 49, this single-run mission shows no to-go suffix while at 10 of
		// 30.
		Assert.Equal("Survive 30 seconds in one run", survive.FullDescription());
		Assert.True(Logged("Error: Couldn't find mission: NoSuchMission"));

		// Zeroes Survive and its achievement twin but leaves the cumulative
		// ShootRockets_Achievement at 3.
		Registry.ResetSingleRunMissions();
		Assert.Equal(0, survive.progress);
		Assert.Equal(0, Registry.FindMission("Survive_Achievement").progress);
		Assert.Equal(3, Registry.FindMission("ShootRockets_Achievement").progress);
	}

	[Fact]
	public void MissionsProgressVariantsRewardsAndCompletionSurviveARestartWithoutPayingTwice()
	{
		Registry.ClearMissions();
		// Variant 1 of ShootRockets has a goal of 100, so the 40 added below keeps it active
		// across the restart.
		Activate("ShootRockets", 1, DailyMission.kRewardScoreMultiplier);
		Activate("Finder", 0, DailyMission.kRewardCoins);
		Registry.RegisterProgress("ShootRockets", 40);
		Registry.RegisterProgress("CollectCoins_Achievement", 6000);
		// Both saves precede the restart; the snapshot taken next is compared with what reloads.
		Registry.Save();
		GameData.instance.Save();
		List<int> active = Registry.ActiveMissionData();

		Host.Start("Main");
		Assert.Equal(active, Registry.ActiveMissionData());
		Assert.True(Registry.IsMissionActive("ShootRockets") && Registry.IsMissionActive("Finder"));
		Assert.Equal(40, Registry.FindMission("ShootRockets").progress);
		Assert.Equal(100, Registry.FindMission("ShootRockets").variants[Registry.FindMission("ShootRockets").activeVariant]);
		Assert.True(Registry.FindMission("CollectCoins_Achievement").isComplete);
		// The generation time is still today, so the restart draws no new missions and the count
		// stays at 2.
		Assert.Equal(DateTime.Now.Date, Registry.missionGenerationTime.Date);
		Host.Frames(1);
		Assert.Equal(200, GameData.instance.coins);
		Assert.Equal(2, Registry.NumActiveMissions);
	}

	[Fact]
	public void AMissionSavedBelowItsVariantsGoalIsNotCompleteAfterARestart()
	{
		Registry.ClearMissions();
		// Completion after loading must be judged against variant 1's goal, which 4 does not
		// reach.
		DailyMission pacifist = Activate("Pacifist", 1, DailyMission.kRewardCoins);
		Registry.RegisterProgress("Pacifist", 4);
		Registry.Save();

		Host.Start("Main");
		// Looked up again after the restart rather than reusing the earlier reference.
		pacifist = Registry.FindMission("Pacifist");
		Assert.Equal(4, pacifist.progress);
		Assert.False(pacifist.isComplete);
	}

	[Fact]
	public void EachDayAwayLowersBothMultipliersDownToOneAndANewDayFillsTheMissions()
	{
		GameData.instance.scoreMultiplier = 5;
		GameData.instance.coinMultiplier = 2;
		GameData.instance.Save();
		Registry.ClearMissions();
		// Three whole days back: score multiplier 5 loses 3 to reach 2, while coin multiplier 2
		// stops at the floor of 1.
		Registry.missionGenerationTime = DateTime.Now.AddDays(-3).AddHours(-1);
		Registry.Save();

		Restart();
		Assert.Equal(2, GameData.instance.scoreMultiplier);
		Assert.Equal(1, GameData.instance.coinMultiplier);
		// The empty registry refills to 3 missions and the new generation time is written to
		// PlayerPrefs as well.
		Assert.Equal(3, Registry.NumActiveMissions);
		Assert.Equal(DateTime.Now.Date, Registry.missionGenerationTime.Date);
		Assert.Equal(DateTime.Now.Date, DataHelper.StringToDate(PlayerPrefs.GetString("missionGenerationTime")).Date);

		GameData.instance.Save();
		Registry.Save();
		// A second restart on the same day must not decay the multiplier again.
		Restart();
		Assert.Equal(2, GameData.instance.scoreMultiplier);
	}

	[Fact]
	public void PackButtonsNeedTheirCostAndEachPackUnlocksItsRarityForItsPrice()
	{
		Host.Press("Customize");
		Host.Press("Unlock");
		int[] costs = { GameData.kCommonCost, GameData.kUncommonCost, GameData.kRareCost };
		string[] packs = { "Common", "Uncommon", "Rare" };
		Assert.Equal(new[] { 100, 300, 600 }, costs);
		for (int i = 0; i < 3; i++)
		{
			// One coin short, the pack button must refuse; the frame lets buttons refresh after
			// coins change.
			GameData.instance.coins = costs[i] - 1;
			Host.Frames(1);
			Assert.False(Host.Press(packs[i]));
			// Five over the price, so a correct charge leaves exactly 5.
			GameData.instance.coins = costs[i] + 5;
			Host.Frames(1);
			Assert.True(Host.Press(packs[i]));
			Assert.Equal(5, GameData.instance.coins);
			Sprite sprite = GameObject.Find("UnlockedItem").GetComponent<Image>().sprite;
			// The revealed sprite is matched back to its item, whose rarity must equal the pack
			// index.
			Assert.Equal(i, Array.Find(UnlockableData.instance.items, it => it.sprite == sprite).rarity);
			Host.Frames(150);
			Host.Press("OK");
			// Close must succeed to return to the pack menu for the next iteration.
			Assert.True(Host.Press("Close"));
		}
	}

	[Fact]
	public void DefeatOffersTheAdUpToACommonPackThenAPackOfTheLevelTheCoinsAllow()
	{
		// With exactly a common pack's price, defeat offers the ad and no unlock; the ad adds 25
		// to make 125, then gives way to Replay.
		GameData.instance.coins = GameData.kCommonCost;
		GameplayUI.instance.ShowMenu("MenuDefeat");
		Assert.NotNull(GameObject.Find("WatchAd"));
		Assert.Null(GameObject.Find("UnlockCharacter") ?? GameObject.Find("UnlockLauncher"));
		Assert.True(Host.Press("WatchAd"));
		Assert.Equal(125, GameData.instance.coins);
		Assert.Null(GameObject.Find("WatchAd"));
		Assert.NotNull(GameObject.Find("Replay"));

		int[] costs = { 100, 300, 600 };
		string[] names = { "<color=red>Common</color>", "<color=blue>Uncommon</color>", "<color=green>Rare</color>" };
		var levels = new HashSet<int>();
		// With Host.Seed(7) from SceneTest, 30 defeats must offer each level at least once; the
		// first, at 125 coins, only Common.
		for (int i = 0; i < 30; i++)
		{
			GameData.instance.coins = i == 0 ? 125 : 1000;
			GameplayUI.instance.ShowMenu("MenuDefeat");
			bool character = GameObject.Find("UnlockCharacter") != null;
			// Exactly one of the two unlock offers appears per defeat.
			Assert.NotEqual(character, GameObject.Find("UnlockLauncher") != null);
			string offer = character ? "UnlockCharacter" : "UnlockLauncher";
			string text = ChildText(offer);
			// The level is read from the colored rarity name in the offer text, and its price must
			// sit between tags.
			int level = Array.FindIndex(names, n => text.Contains(n));
			Assert.Contains(">" + costs[level] + "<", text);
			Assert.True(i > 0 || level == 0);
			levels.Add(level);

			Host.Press(offer);
			// The offer charges its level's price from the starting balance.
			Assert.Equal((i == 0 ? 125 : 1000) - costs[level], GameData.instance.coins);
			Sprite sprite = GameObject.Find("UnlockedItem").GetComponent<Image>().sprite;
			Item item = Array.Find(UnlockableData.instance.items, it => it.sprite == sprite);
			Assert.Equal(level, item.rarity);
			Assert.Equal(character ? ItemType.Character : ItemType.Launcher, item.type);
		}
		Assert.Equal(3, levels.Count);
	}

	[Fact]
	public void UnlockablesFilterByRarityAndTypeAndLookUpByIdentifierOrSprite()
	{
		UnlockableData data = UnlockableData.instance;
		// Rarity -1 and ItemType.None each mean any, giving all 16 items and the 8 launchers.
		Assert.Equal(16, data.UnlockablesWithRarity(-1, ItemType.None).Count);
		Assert.Equal(8, data.UnlockablesWithRarity(-1, ItemType.Launcher).Count);
		for (int rarity = 0; rarity < 3; rarity++)
		{
			List<Item> characters = data.UnlockablesWithRarity(rarity, ItemType.Character);
			Assert.NotEmpty(characters);
			Assert.All(characters, it => Assert.True(it.rarity == rarity && it.type == ItemType.Character));
			// For each rarity, characters plus launchers make up the any-type count.
			Assert.Equal(characters.Count + data.UnlockablesWithRarity(rarity, ItemType.Launcher).Count, data.UnlockablesWithRarity(rarity, ItemType.None).Count);
		}
		Assert.Empty(data.UnlockablesWithRarity(7, ItemType.None));

		Item launcher = data.FindUnlockableItem(3, ItemType.Launcher);
		Assert.Equal(ItemType.Launcher, launcher.type);
		Assert.Equal(ItemType.Character, data.FindUnlockableItem(3, ItemType.Character).type);
		// Identifier 3 with ItemType.None resolves to the character, not the launcher.
		Assert.Equal(ItemType.Character, data.FindUnlockableItem(3, ItemType.None).type);
		Assert.Null(data.FindUnlockableItem(99, ItemType.None));
		Assert.Equal("launcher_3", data.LauncherWithIdentifier(3).name);
		Assert.Equal("character_3", data.CharacterWithIdentifier(3).name);
		Assert.Null(data.CharacterWithIdentifier(99));

		// Sprite lookups give -1 for a sprite of the other type and for null, while
		// IdentifierForUnlockable finds either type.
		Assert.Equal(3, data.IdentifierForLauncher(launcher.sprite));
		Assert.Equal(3, data.IdentifierForUnlockable(launcher.sprite));
		Assert.Equal(-1, data.IdentifierForCharacter(launcher.sprite));
		Assert.Equal(-1, data.IdentifierForUnlockable(null));
		Assert.Equal("Pulse Cannon", launcher.LocalizedName());
	}

	[Fact]
	public void ApprovedLauncherPurchasesUnlockAndSaveAndUnknownProductsFailWithTheDialog()
	{
		Assert.Equal("$0.99", IAPManager.instance.ProductInformation("launcher5").localizedPriceString);
		Assert.Null(IAPManager.instance.ProductInformation("launcher99"));

		// An unknown product logs, then shows the purchase-fail dialog, which OK dismisses.
		IAPManager.instance.BuyProductID("char99");
		Assert.True(Logged("IAPManager: can't buy char99"));
		Assert.Equal(EMLocalizedText.Get("[PURCHASE_FAIL]"), ChildText("MenuDialogOK"));
		Host.Press("OK");

		// Without approval the purchase leaves the launcher locked; once approved it unlocks, and
		// only the launcher, even across a restart.
		IAPManager.instance.BuyProductID("launcher5");
		Assert.False(GameData.instance.IsLauncherUnlocked(5));
		UnityPurchasing.approvePurchases = true;
		IAPManager.instance.BuyProductID("launcher5");
		Assert.True(GameData.instance.IsLauncherUnlocked(5));
		Assert.False(GameData.instance.IsCharacterUnlocked(5));
		Restart();
		Assert.True(GameData.instance.IsLauncherUnlocked(5));
	}

	[Fact]
	public void AChasersBeamKillsTheRascal()
	{
		Play();
		Avatar rascal = GameObject.Find("Avatar").GetComponent<Avatar>();
		LevelDirector director = GameObject.Find("Scene").GetComponent<LevelDirector>();
		Beam beam = UnityEngine.Object.Instantiate(director.chaserPrefab.GetComponent<Chaser>().beamPrefab);
		beam.name = "Beam";
		// The beam starts 120 units to the rascal's left; up to 60 frames are allowed for it to
		// reach him.
		beam.transform.position = rascal.transform.position + Vector3.left * 120f;
		for (int i = 0; i < 60 && !rascal.eaten; i++)
		{
			Host.Frames(1);
		}
		Assert.True(rascal.eaten);
		Assert.True(Logged("Analytics: KilledViaBeam"));
	}

	[Fact]
	public void ARocketKnocksAChasingWormBack()
	{
		Play();
		Transform rascal = GameObject.Find("Avatar").transform;
		// Made kinematic and pinned at height 200 so the rascal holds still while a worm is
		// sought.
		rascal.GetComponent<Rigidbody>().isKinematic = true;
		rascal.position = new Vector3(0f, 200f, 0f);
		Transform worms = GameObject.Find("Worms").transform;
		Sandworm worm = null;
		// Up to 3000 frames are searched for a worm that is not charging, with its head above -15
		// and 40 to 150 units below the rascal.
		for (int i = 0; i < 3000 && worm == null; i++)
		{
			Host.Frames(1);
			for (int w = 0; w < worms.childCount; w++)
			{
				Sandworm candidate = worms.GetChild(w).GetComponent<Sandworm>();
				float below = rascal.position.y - candidate.head.position.y;
				if (!candidate.Charging() && candidate.head.position.y > -15f && below > 40f && below < 150f)
				{
					worm = candidate;
				}
			}
		}
		Assert.NotNull(worm);
		// on a frame the worm updates its body, each collider is as long as the segment it covers
		var points = (List<Vector3>)typeof(Sandworm).GetField("mControlPoints", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(worm);
		bool fitted = false;
		// Up to 4 frames are tried; Body children map in order onto consecutive control-point
		// segments, and their count must equal points minus one.
		for (int i = 0; i < 4 && !fitted; i++)
		{
			Host.Frames(1);
			int segment = 0;
			fitted = true;
			for (int c = 0; c < worm.transform.childCount; c++)
			{
				CapsuleCollider body = worm.transform.GetChild(c).name == "Body" ? worm.transform.GetChild(c).GetComponent<CapsuleCollider>() : null;
				if (body != null)
				{
					fitted &= Mathf.Abs(body.height - (points[segment + 1] - points[segment]).magnitude) < 0.01f;
					segment++;
				}
			}
			fitted &= segment == points.Count - 1;
		}
		Assert.True(fitted);
		Vector3 head = Camera.main.WorldToScreenPoint(worm.head.position);
		// Tapping the head's screen position fires at the worm; the hit sound marks the moment of
		// impact.
		Host.Tap(head.x, head.y);
		for (int i = 0; i < 60 && !Logged("Audio: play SandwormHit"); i++)
		{
			Host.Frames(1);
		}
		Assert.True(Logged("Audio: play SandwormHit"));
		float hitY = worm.transform.position.y;
		Host.Frames(10);
		// Ten frames after the hit the worm must sit lower than it did at impact.
		Assert.True(worm.transform.position.y < hitY);
	}
}
