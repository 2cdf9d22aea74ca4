/*
 * A persistent singleton for app-wide hooks. It saves GameData and the daily missions when the app
 * is paused or quits, runs the absent-days check once at launch, plays the button sound, and sends
 * analytics custom events.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections.Generic;

public class Game : MonoBehaviour
{
	public bool looping;
	public bool playingAgain;
	public bool viewedIntro;
	public bool lowPerformance;

	static Game mInstance;

	public static Game instance
	{
		get { return mInstance; }
	}

	void Awake()
	{
		// Copies in scenes loaded later destroy themselves, so the first instance stays.
		if (mInstance != null && mInstance != this)
		{
			Destroy(gameObject);
			return;
		}

		mInstance = this;
		DontDestroyOnLoad(gameObject);
	}

	void Start()
	{
		// once per launch: the registry has loaded its missions (Awake) but not refreshed them yet (Update)
		if (mInstance == this && DailyMissionRegistry.instance != null)
		{
			DailyMissionRegistry.instance.CheckDaysAbsent();
		}
	}

	void OnApplicationPause(bool paused)
	{
		if (paused)
		{
			// Saves only on pause, not on resume, since the app may be killed while in the
			// background without a quit call.
			SaveProgress();
		}
	}

	void OnApplicationQuit()
	{
		SaveProgress();
	}

	void SaveProgress()
	{
		GameData.instance.Save();
		DailyMissionRegistry.instance.Save();
	}

	public void PlayButtonSFX()
	{
		SoundManager.instance.PlayEffect("ButtonPress", false);
	}

	public void SendAnalyticEvent(string name)
	{
		SendAnalyticEventWithParameters(name);
	}

	public void SendAnalyticEvent(string name, string key, object value)
	{
		SendAnalyticEventWithParameters(name, key, value);
	}

	public void SendAnalyticEventWithParameters(string name, params object[] keyValues)
	{
		// keyValues alternates key and value: ("level", 3, "score") gives {level: 3}, with a
		// trailing unpaired key dropped. No arguments sends null data; one lone key sends an empty
		// dictionary.
		Dictionary<string, object> data = keyValues.Length > 0 ? new Dictionary<string, object>() : null;
		for (int i = 0; i + 1 < keyValues.Length; i += 2)
		{
			data[keyValues[i].ToString()] = keyValues[i + 1];
		}

		Analytics.CustomEvent(name, data);
	}
}
