/*
 * Wraps Unity's Social API for sign-in, achievements, leaderboards and scores. Achievement and
 * leaderboard names are first translated through mAndroidIdMap, and both achievement lists hold
 * the translated ids. mUnlockedAchievements is filled from LoadAchievements and from successful
 * reports, and mWaitingAchievements from failed reports, which RetryWaitingAchievements resends.
 * Update polls the authentication state every frame, and on a change it reloads achievements or
 * clears both lists, then raises authenticationChanged.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;

public class EMGameCenterService : MonoBehaviour
{
    /// <summary>
    /// Last authentication state seen; a mismatch with IsPlayerAuthenticated drives the refresh in
    /// Update.
    /// </summary>
    private bool mIsAuthenticated;
    private bool mTriedAuthentication;
    private List<string> mUnlockedAchievements = new List<string>();
    private List<string> mWaitingAchievements = new List<string>();
    /// <summary>
    /// Keys are the game's achievement and leaderboard names, and values are platform ids. Lookups
    /// use the indexer, so an unmapped name throws KeyNotFoundException.
    /// </summary>
    private Dictionary<string, string> mAndroidIdMap = new Dictionary<string, string>();

    public delegate void EMGameCenterLoginSucceeded();
    public event EMGameCenterLoginSucceeded loginSucceeded;

    public delegate void EMGameCenterLoginFailed();
    public event EMGameCenterLoginFailed loginFailed;

    public delegate void EMGameCenterAchievementsDownloaded(IAchievement[] achievements);
    public event EMGameCenterAchievementsDownloaded achievementsDownloaded;

    public delegate void EMGameCenterAuthenticationChanged();
    public event EMGameCenterAuthenticationChanged authenticationChanged;

    private static EMGameCenterService mInstance = null;
    public static EMGameCenterService instance { get { return mInstance; } }
    
    private void Awake()
    {
        mInstance = this;

        mAndroidIdMap.Add("com.melnolia.rocketrascal.destroychasers", "<PLAY_GAMES_ID_DESTROYCHASERS>");
        mAndroidIdMap.Add("com.melnolia.rocketrascal.destroywallclimbers", "<PLAY_GAMES_ID_DESTROYWALLCLIMBERS>");
        mAndroidIdMap.Add("com.melnolia.rocketrascal.collectcoins", "<PLAY_GAMES_ID_COLLECTCOINS>");
        mAndroidIdMap.Add("com.melnolia.rocketrascal.shootrockets", "<PLAY_GAMES_ID_SHOOTROCKETS>");
        mAndroidIdMap.Add("com.melnolia.rocketrascal.spender", "<PLAY_GAMES_ID_SPENDER>");
        mAndroidIdMap.Add("com.melnolia.rocketrascal.shootingstars", "<PLAY_GAMES_ID_SHOOTINGSTARS>");
        mAndroidIdMap.Add("com.melnolia.rocketrascal.everyplay", "<PLAY_GAMES_ID_EVERYPLAY>");
        mAndroidIdMap.Add("com.melnolia.rocketrascal.survive", "<PLAY_GAMES_ID_SURVIVE>");
        mAndroidIdMap.Add("com.melnolia.rocketrascal.space", "<PLAY_GAMES_ID_SPACE>");
        mAndroidIdMap.Add("com.melnolia.rocketrascal.repeats", "<PLAY_GAMES_ID_REPEATS>");
        mAndroidIdMap.Add("com.melnolia.rocketrascal.score", "<PLAY_GAMES_ID_SCORE>");
    }

    /// <summary>
    /// Starts Social.localUser.Authenticate, and the result comes back through
    /// OnAuthenticationFinished.
    /// </summary>
    public void Login()
    {
        mTriedAuthentication = false;
        if (!mTriedAuthentication) {
            mTriedAuthentication = true;
            Social.localUser.Authenticate((bool success) =>
                {
                    OnAuthenticationFinished(success);
                });
		}
		else {
            if (loginFailed != null) {
                loginFailed();
            }
		}
	}

	private void OnAuthenticationFinished(bool success)
	{
        if (success) {
            Debug.Log("GC login succeeded");
			
			// The state update and achievement reload sit inside the subscriber check, so when
			// loginSucceeded has no handlers, Update's polling does them instead.
			if (loginSucceeded != null) {
                mIsAuthenticated = true;

                PrepareAchievements();

                loginSucceeded();
			}
		}
		else {
            Debug.Log("GC login failed");
			if (loginFailed != null) {
				loginFailed();
			}
		}
	}

	public bool IsPlayerAuthenticated()
	{
		// Requires a non-empty user id as well as the authenticated flag.
		return Social.localUser.authenticated && Social.localUser != null && Social.localUser.id != null && Social.localUser.id.Length > 0;
	}

	public string PlayerID()
	{
		if (!IsPlayerAuthenticated()) {
			return String.Empty;
		}

		return Social.localUser.id;
	}
    
    public string PlayerName()
    {
        if (!IsPlayerAuthenticated()) {
            return String.Empty;
        }
        
        return Social.localUser.userName;
    }
    
    /// <summary>
    /// Clears both lists before the asynchronous load, so IsAchievementUnlocked reports false until
    /// OnAchievementsLoaded runs.
    /// </summary>
    public void PrepareAchievements()
    {
        mWaitingAchievements.Clear();
        mUnlockedAchievements.Clear();

        Social.LoadAchievements(OnAchievementsLoaded);
    }
    
    void OnAchievementsLoaded(IAchievement[] achievements) {
        if (achievements != null) {
            
            mUnlockedAchievements.Clear();
            
            foreach(IAchievement achievement in achievements) {
                // An achievement counts as unlocked when percentCompleted exceeds 0.99. A null
                // array leaves the lists unchanged and raises no event.
                if (achievement.percentCompleted > 0.99) {
                    mUnlockedAchievements.Add(achievement.id);
                }
            }
            
            if (achievementsDownloaded != null) {
                achievementsDownloaded(achievements);
            }
        }
    }
        
    public bool IsAchievementUnlocked(string achievementName)
    {
        achievementName = mAndroidIdMap[achievementName];
        return mUnlockedAchievements.Contains(achievementName);
    }

    bool IsAchievementPending(string achievementName)
    {
        achievementName = mAndroidIdMap[achievementName];
        return mWaitingAchievements.Contains(achievementName);
    }
    
    /// <summary>
    /// Reports 100 percent unless the player is signed out or the achievement is already unlocked
    /// or waiting for a retry. Success records the id as unlocked, and failure queues it in
    /// mWaitingAchievements.
    /// </summary>
    public void UnlockAchievement(string achievementName)
    {
        Debug.Log("EMGameCenterService unlock achievement: player authentication check");
        if (!IsPlayerAuthenticated()) {
            return;
        }
        
        Debug.Log("EMGameCenterService unlock achievement: unlock check");
        if (IsAchievementUnlocked(achievementName)) {
            return;
        }

        Debug.Log("EMGameCenterService unlock achievement: pending check");
        if (IsAchievementPending(achievementName)) {
            return;
        }
        
        // Translated only after the checks, because each check translates on its own.
        achievementName = mAndroidIdMap[achievementName];
        
        Debug.Log("EMGameCenterService unlocking ...");
        Social.ReportProgress(achievementName, 100.0f, delegate(bool success)
                              
                              {
                                  if (success) {
                                      Debug.Log("EMGameCenterService achievement unlock succeeded: " + achievementName);
                                      mUnlockedAchievements.Add(achievementName);
                                  }
                                  else {
                                      Debug.Log("EMGameCenterService achievement unlock failed: " + achievementName);
                                      // add it to the container for now
                                      mWaitingAchievements.Add(achievementName);
                                  }
                              }
                              );

    }
    
    /// <summary>
    /// Resends each waiting id not yet unlocked, then drops ids already in mUnlockedAchievements.
    /// Ids whose callback has not run yet stay queued, and a later call skips and removes them once
    /// they are unlocked.
    /// </summary>
    public void RetryWaitingAchievements() {
        
        if (!IsPlayerAuthenticated()) {
            return;
        }
        
        if (mWaitingAchievements.Count == 0) {
            return;
        }
        
        foreach(string waitingAchievement in mWaitingAchievements) {
            if (mUnlockedAchievements.Contains(waitingAchievement)) {
                continue;
            }
            Social.ReportProgress(waitingAchievement, 100.0f, delegate(bool success) {
                if (success && !mUnlockedAchievements.Contains(waitingAchievement)) {
                    mUnlockedAchievements.Add(waitingAchievement); 
                }
            });
        }
        
        mWaitingAchievements.RemoveAll( waitingAchievement => mUnlockedAchievements.Contains(waitingAchievement));
    }
    
    public void ClearAchievements()
    {
        // Resets achievements on Game Center but clears only the local unlocked list; the waiting
        // list is kept.
        GameCenterPlatform.ResetAllAchievements(delegate(bool success) {});
        mUnlockedAchievements.Clear();
    }
    
    public void ShowLeaderboards()
    {
        if (!IsPlayerAuthenticated()) {
            return;
        }
        
        Social.ShowLeaderboardUI();
    }
    
    public void ShowAchievements()
    {
        if (!IsPlayerAuthenticated()) {
            return;
        }

        Social.ShowAchievementsUI();
    }
    
    public void ReportScore(int score, string leaderboardID)
    {
        if (!IsPlayerAuthenticated()) {
            return;
        }
        
        // Leaderboard ids go through the same map, and OnScoreReported ignores the result.
        leaderboardID = mAndroidIdMap[leaderboardID];
        Social.ReportScore(score, leaderboardID, OnScoreReported);
    }
    
    void OnScoreReported(bool success)
    {
    }
	
	public void Update()
	{
        // A sign-in reloads achievements and a sign-out clears both lists; either change raises
        // authenticationChanged.
        if (IsPlayerAuthenticated() != mIsAuthenticated) {
            mIsAuthenticated = IsPlayerAuthenticated();
            if (mIsAuthenticated) {
                PrepareAchievements();
            }
            else {
                mWaitingAchievements.Clear();
                mUnlockedAchievements.Clear();
            }
            
            if (authenticationChanged != null) {
                authenticationChanged();
            }
        }
	}
}
