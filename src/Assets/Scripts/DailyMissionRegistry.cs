/*
 * Keeps the set of daily missions: up to three active missions drawn at random from the inspector
 * array, plus achievement missions that track progress whether or not they are active. A progress
 * call on a mission id updates that mission if it is active or an achievement, then forwards the
 * same amount to its "_Achievement" counterpart. Completion arrives through each mission's
 * complete event, which HookupEventsForDailyMissions subscribes only for active and achievement
 * missions, so it must run again after any change to the active list. State persists to
 * PlayerPrefs as the active-id list, per-mission triplets and the generation time, and Update
 * refills empty slots when the calendar day changes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using EasyObjectPool;


public class DailyMissionRegistry : MonoBehaviour
{
    /// <summary>
    /// Order matters: saved data is stored as triplets in this array's order, so reordering or
    /// inserting missions shifts saved values onto other missions.
    /// </summary>
    public DailyMission[] missions;
    public Sprite coinMultiplierSprite;
    public Sprite scoreMultiplierSprite;
    public Sprite coinRewardSprite;
    public Sprite achievementSprite;

	/// <summary>
	/// Names of the active missions in unlock order; saved as a comma-joined string, so names must
	/// not contain commas.
	/// </summary>
	private List<string> mActiveMissions = new List<string>();
	/// <summary>
	/// Maps each mission name to that name plus "_Achievement", the id that RegisterProgress and
	/// SetProgress forward to.
	/// </summary>
	private Dictionary<string, string> mAchievementNames = new Dictionary<string, string>();
	private Dictionary<string, DailyMission> mMissionMap = new Dictionary<string, DailyMission>();

	private static DailyMissionRegistry mInstance = null;
    public static DailyMissionRegistry instance { get { return mInstance; } }

    public DateTime missionGenerationTime { get; set; }

    public int NumActiveMissions { get { return mActiveMissions.Count; } }

    private void Awake()
    {
        mInstance = this;

		// Dictionary.Add throws on a duplicate mission name, so names in the array must be unique;
		// Load runs only after both maps are filled because it looks missions up by name.
		for (int i = 0; i < missions.Length; i++) {
			mAchievementNames[missions[i].name] = missions[i].name + "_Achievement";
			mMissionMap.Add (missions [i].name, missions [i]);
		}

		Load ();
    }
    
	/// <summary>
	/// Returns null for unknown ids rather than throwing.
	/// </summary>
	public DailyMission FindMission(string registrationId)
	{
		DailyMission mission = null;
		if (mMissionMap.TryGetValue (registrationId, out mission)) {
			return mission;
		}

		return null;
	}

	/// <summary>
	/// Adds progressAmount if the mission is active or an achievement, then recurses once on its
	/// achievement id. Example: RegisterProgress("X", 5) raises X by 5 when X is active, then calls
	/// RegisterProgress("X_Achievement", 5), which raises that mission if it exists and stops
	/// because the id contains "_Achievement". Unknown ids return silently.
	/// </summary>
	public void RegisterProgress(string registrationId, int progressAmount = 1)
	{
		bool isActiveMission = IsMissionActive(registrationId);

		DailyMission mission = FindMission(registrationId);
		if (mission == null) {
			return;
		}

		if (isActiveMission || mission.IsAchievement()) {
			mission.SetProgress(mission.progress + progressAmount, true);
		}

		// Any id reaching here passed FindMission, so it is a key in mAchievementNames and the
		// lookup succeeds.
		if (!registrationId.Contains("_Achievement")) {
			RegisterProgress(mAchievementNames [registrationId], progressAmount);
		}
	}

	/// <summary>
	/// Same flow as RegisterProgress, but it replaces progress with progressAmount instead of
	/// adding to it, and mirrors that value onto the achievement id.
	/// </summary>
	public void SetProgress(string registrationId, int progressAmount)
	{
		bool isActiveMission = IsMissionActive(registrationId);
		
		DailyMission mission = FindMission(registrationId);
		if (mission == null) {
			return;
		}
		
		if (isActiveMission || mission.IsAchievement()) { 
			mission.SetProgress(progressAmount, true);
		}
		
		if (!registrationId.Contains("_Achievement")) {
			SetProgress(mAchievementNames [registrationId], progressAmount);
		}
	}

	/// <summary>
	/// Unlike the two methods above, it does not forward to the achievement id, and it logs unknown
	/// ids as errors.
	/// </summary>
	public void ResetProgress(string registrationId)
	{
		bool isActiveMission = IsMissionActive(registrationId);

		DailyMission mission = FindMission(registrationId);
		if (mission == null) {
			Debug.LogError("Couldn't find mission: " + registrationId);
			return;
		}

		if (isActiveMission || mission.IsAchievement()) {
			mission.ResetProgress();
		}
	}

    /// <summary>
    /// Clears unfinished singleRun missions whether or not they are active; completed ones keep
    /// their progress.
    /// </summary>
    public void ResetSingleRunMissions()
    {
        for (int i = 0; i < missions.Length; i++)
        {
            if (missions[i].singleRun && !missions[i].isComplete)
            {
                missions[i].ResetProgress();
            }
        }
    }

    public bool IsMissionActive(string registrationId)
    {
        return mActiveMissions.Contains(registrationId);
    }

    /// <summary>
    /// Three ints per active mission in active-list order: progress, activeVariant, reward.
    /// </summary>
    public List<int> ActiveMissionData()
    {
        List <int> data = new List<int>();
        for (int i = 0; i < mActiveMissions.Count; i++) {
            DailyMission mission = FindMission(mActiveMissions[i]); 
            data.Add(mission.progress);
            data.Add(mission.activeVariant);
            data.Add(mission.reward);
        }

        return data;
    }

    /// <summary>
    /// Same triplet layout over every mission in array order; Save writes this, and Load reads
    /// mission i from indices i*3 to i*3+2.
    /// </summary>
    public List<int> AllMissionData()
    {
        List<int> data = new List<int>();
        for (int i = 0; i < missions.Length; i++) {
            DailyMission mission = missions[i]; 
            data.Add(mission.progress);
            data.Add(mission.activeVariant);
            data.Add(mission.reward);
        }
        
        return data;
    }
    
    /// <summary>
    /// Clears all slots and stamps the time before drawing, so the Save inside UnlockNewMission
    /// records the new time.
    /// </summary>
    public void RegenerateMissions()
    {
		mActiveMissions.Clear ();
        missionGenerationTime = DateTime.Now;
        
		UnlockNewMission();
		UnlockNewMission();
		UnlockNewMission();
		HookupEventsForDailyMissions();
    }

	/// <summary>
	/// Only tops up to three slots; missions still active keep their progress.
	/// </summary>
	public void FillEmptyMissions()
	{
		while (mActiveMissions.Count < 3) {
			UnlockNewMission ();
		}
		HookupEventsForDailyMissions ();
	}
    
    public void UnlockNewMission()
    {
        GameData.instance.newDailies = true;
        
        // look through all active missions and find out which rewards are currently taken, then give out whichever isn't taken
        int rewardTypeToGive = DailyMission.kRewardCoins;
        if (!RewardTypeExists(DailyMission.kRewardCoins))
        {
            rewardTypeToGive = DailyMission.kRewardCoins;
        }
        else if (!RewardTypeExists(DailyMission.kRewardScoreMultiplier))
        {
            rewardTypeToGive = DailyMission.kRewardScoreMultiplier;
        }
        else {
            rewardTypeToGive = DailyMission.kRewardCoinMultiplier;
        }
        
        // try find one that is not already unlocked
        DailyMission missionToUnlock = missions[UnityEngine.Random.Range(0, missions.Length)];
        // The draw repeats until it hits a mission that is neither active nor an achievement, so
        // the array must hold such a mission for every open slot.
        while (mActiveMissions.Contains(missionToUnlock.name) || missionToUnlock.IsAchievement()) {
			missionToUnlock = missions[UnityEngine.Random.Range(0, missions.Length)];
        }
        // UnlockMission resets progress before the variant and reward are set below; Save then
        // persists all three.
        UnlockMission(missionToUnlock.name);
        
        if (missionToUnlock.variants.Length > 0) {
            missionToUnlock.activeVariant = UnityEngine.Random.Range(0, missionToUnlock.variants.Length);
        } else {
            missionToUnlock.activeVariant = 0;
        }
        
        missionToUnlock.reward = rewardTypeToGive;

        Save();    
    }
    
    private bool RewardTypeExists(int rewardType)
    {
		for (int i = 0; i < mActiveMissions.Count; i++) {
			DailyMission mission = FindMission (mActiveMissions [i]);
            if (mission != null) {
                if (mission.reward == rewardType) {
                    return true;
                }
            }
            
        }
        
        return false;
    }

    /// <summary>
    /// No check for an existing entry is made, so callers must not unlock an active id twice.
    /// Hooking events here lets the new mission report completion at once.
    /// </summary>
    public void UnlockMission(string registrationId)
    {
        DailyMission mission = FindMission(registrationId);

        mActiveMissions.Add(registrationId);
        mission.ResetProgress();

		HookupEventsForDailyMissions();
    }
    
    /// <summary>
    /// A MinValue generation time is stored as an empty string, which Load treats as a first
    /// launch.
    /// </summary>
    public void Save()
    {
        List<int> data = AllMissionData();

		PlayerPrefs.SetString("activeMissions", DataHelper.StringArrayToString(mActiveMissions));
        PlayerPrefs.SetString("missionData", DataHelper.IntArrayToString(data));
        PlayerPrefs.SetString("missionGenerationTime", DataHelper.DateToString(missionGenerationTime));
        PlayerPrefs.Save();
    }

    public void Load()
    {
		mActiveMissions = DataHelper.StringToStringArray(PlayerPrefs.GetString("activeMissions", string.Empty));
        List<int> data = DataHelper.StringToIntArray(PlayerPrefs.GetString("missionData", string.Empty));
        string dateString = PlayerPrefs.GetString("missionGenerationTime", string.Empty);
        missionGenerationTime = DataHelper.StringToDate(dateString);
        
        // First launch is decided from the raw stored string, not the parsed date.
        if (dateString == null || dateString.Length == 0)
        {
            // reset all missions if this is the first time we launch
            for (int i = 0; i < missions.Length; i++)
            {
				DailyMission mission = missions[i]; 
                mission.ResetProgress();
            }
            
            RegenerateMissions();
        }
        else {
            for (int i = 0; i < missions.Length; i++) {
                DailyMission mission = missions[i]; 
                // Mission i reads progress from data[i*3], the variant from data[i*3+1] and the
                // reward from data[i*3+2]. With 2 saved missions (6 ints), mission 2 would need
                // index 8, so it keeps its defaults.
                int firstIndex = i * 3;
                if (firstIndex + 2 < data.Count) {
                    mission.ResetProgress();
                    mission.activeVariant = data[firstIndex + 1];
                    mission.reward = data[firstIndex + 2];
                    // Progress is restored only when positive, and SetProgress gets false here
                    // instead of the true passed during play.
                    if (data[firstIndex] > 0) {
                        mission.SetProgress(data[firstIndex], false);
                    }
                }
            }
        }

		// Re-hooks because the active list was replaced.
		HookupEventsForDailyMissions();
    }
    
    /// <summary>
    /// Deleting the keys makes Load take the first-launch path and regenerate missions.
    /// </summary>
    public void ClearSaveData()
    {
        PlayerPrefs.DeleteKey("activeMissions");
        PlayerPrefs.DeleteKey("missionData");
        PlayerPrefs.DeleteKey("missionGenerationTime");
        PlayerPrefs.Save();
        
        Load();
    }
    
    /////////////////////
    // MISSION STUFF
    /////////////////////
    
    private void HookupEventsForDailyMissions()
    {
		if (missions == null) {
			Debug.Log ("!! missions == null, this should never happen");
		}

		for (int i = 0; i < missions.Length; i++) {
			DailyMission mission = missions [i];
			
			// Removing before adding keeps at most one subscription of this handler per mission,
			// however often this runs.
			if (mission.HasSubscribers ()) {
				mission.complete -= OnDailyMissionComplete; 
			}

			if (IsMissionActive (mission.name) || mission.IsAchievement()) {
				mission.complete += OnDailyMissionComplete;
			}

		}
    }

	/// <summary>
	/// Unsubscribes and frees the slot, which stays empty until FillEmptyMissions runs.
	/// </summary>
	public void RemoveMission(DailyMission mission)
	{
		mission.complete -= OnDailyMissionComplete; // avoid getting this event any more
        mActiveMissions.Remove(mission.name);
	}

	/// <summary>
	/// Steps run in order: guard, record for this run, popup, reward, removal, both saves,
	/// analytics, sound. Achievements are not recorded and give no reward, and on Android they show
	/// no popup.
	/// </summary>
	private void OnDailyMissionComplete(DailyMission mission)
	{
		if (!IsMissionActive(mission.name) && !mission.IsAchievement()) {
			return;
		}

		if (!mission.IsAchievement()) {
            GameData.instance.missionsCompleteThisRun.Add(mission);
		}

		bool showPopup = true;
		if (Application.platform == RuntimePlatform.Android && mission.IsAchievement()) {
			showPopup = false;
		}
		if (showPopup) {
			ShowMissionPopup (mission);
		}
		GiveReward (mission);
		
		// Removing before Save keeps the finished mission out of the stored active list. An
		// achievement has no active entry, but it is unsubscribed until the next hookup adds it
		// back.
		RemoveMission(mission);
		Save ();
        GameData.instance.Save();

        // Sends the mission's array position, or -1 if it is not in the array.
        int missionIndex = MissionIndex(mission);
        Game.instance.SendAnalyticEvent("MissionComplete", "name", missionIndex);

		SoundManager.instance.PlayEffect("MissionComplete", false);
	}

    private int MissionIndex(DailyMission mission)
    {
        for (int i = 0; i < missions.Length; i++) {
            if (missions[i] == mission) {
                return i;
            }
        }
        
        return -1;
    }

	/// <summary>
	/// The achievement sprite takes priority over the reward type, and any reward other than coins
	/// or coin multiplier shows the score multiplier sprite.
	/// </summary>
	private void ShowMissionPopup(DailyMission mission)
	{
		Sprite sprite = null;
		if (mission.IsAchievement ()) {
			sprite = achievementSprite;
		} else if (mission.reward == DailyMission.kRewardCoins) {
			sprite = coinRewardSprite;
		} else if (mission.reward == DailyMission.kRewardCoinMultiplier) {
			sprite = coinMultiplierSprite;
		} else {
			sprite = scoreMultiplierSprite;
		}

		GameplayUI.instance.ShowPopup (mission.FullDescription (), sprite);
	}
    
    /// <summary>
    /// Coins add 100, and each multiplier reward raises its multiplier by 1; achievements and
    /// unknown reward codes give nothing.
    /// </summary>
    private void GiveReward(DailyMission mission)
    {
		if (mission.IsAchievement ()) {
			return;
		}

        if (mission.reward == DailyMission.kRewardCoins) {
            GameData.instance.coins += 100;
        } else if (mission.reward == DailyMission.kRewardCoinMultiplier) {
            GameData.instance.coinMultiplier += 1;
        } else if (mission.reward == DailyMission.kRewardScoreMultiplier){
            GameData.instance.scoreMultiplier += 1;
        }
    }

    /// <summary>
    /// Debug-only keys: Q completes the first active mission, and R sets the time to MinValue so
    /// the next Update refills slots.
    /// </summary>
    private void UpdateCheats()
    {
        if (Input.GetKeyDown(KeyCode.Q)) {
            if (mActiveMissions.Count > 0) {
                DailyMission mission = FindMission(mActiveMissions[0]);
                mission.Complete(true);
            }
        }

        if (Input.GetKeyDown(KeyCode.R)) {
            this.missionGenerationTime = DateTime.MinValue;
        }
    }
    
    private void Update()
    {
        if (Debug.isDebugBuild) UpdateCheats();

        // Compares local calendar day, month and year, not a 24-hour span: missions generated at
        // 23:50 refill at midnight. MinValue also triggers this, as set by the R key or by a
        // stored date that failed to parse.
        if (missionGenerationTime == DateTime.MinValue || ( missionGenerationTime.Day != System.DateTime.Now.Day || missionGenerationTime.Month != System.DateTime.Now.Month || missionGenerationTime.Year != System.DateTime.Now.Year ))
        {
            missionGenerationTime = System.DateTime.Now;
            FillEmptyMissions();
        }
    }
    
    /// <summary>
    /// Counts whole days, truncated: 2.7 days since generation lowers both multipliers by 2, and
    /// under one day changes nothing. The result depends on running before Update restamps the
    /// time.
    /// </summary>
    public void CheckDaysAbsent()
    {
        if (missionGenerationTime != DateTime.MinValue) {
            TimeSpan diff = DateTime.Now - missionGenerationTime;
            int totalDays = (int)diff.TotalDays;
            if (totalDays > 0) {
                GameData.instance.scoreMultiplier -= totalDays;
                GameData.instance.coinMultiplier -= totalDays;
            }
        }
    }

    /// <summary>
    /// Clears and fills the caller's list in active-list order instead of allocating a new one.
    /// </summary>
    public void ActiveMissions(List<DailyMission> returnActiveMissions)
    {
        returnActiveMissions.Clear();

		for (int i = 0; i < mActiveMissions.Count; i++) {
			returnActiveMissions.Add(FindMission(mActiveMissions[i]));
        }
    }

    /// <summary>
    /// Leaves only achievements subscribed, and the emptied slots stay empty until the date check
    /// in Update or FillEmptyMissions fills them.
    /// </summary>
    public void ClearMissions()
    {
        mActiveMissions.Clear();
        HookupEventsForDailyMissions();
    }
}
