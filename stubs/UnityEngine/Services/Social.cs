// Stand-in for Unity's Social API and Game Center: a local player, achievements and scores kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		void Authenticate(Action<bool> callback);
		bool authenticated { get; }
	}

	public interface IAchievement
	{
		string id { get; }
		double percentCompleted { get; }
		bool completed { get; }
	}

	class LocalUser : ILocalUser
	{
		/// <summary>
		/// Fixed name, where a real platform gives the signed-in player's name.
		/// </summary>
		public string userName { get { return "Player"; } }
		public string id { get { return "local"; } }
		public bool authenticated { get; private set; }

		/// <summary>
		/// Reports the result at once through the callback, whereas Unity's real platforms
		/// authenticate asynchronously.
		/// </summary>
		public void Authenticate(Action<bool> callback)
		{
			authenticated = !Social.failLogin;
			Debug.Log("Social: login " + (authenticated ? "succeeded as " + userName : "failed"));
			if (callback != null)
				callback(authenticated);
		}
	}

	class Achievement : IAchievement
	{
		public string id { get; set; }
		public double percentCompleted { get; set; }
		public bool completed { get { return percentCompleted >= 100.0; } }
	}
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
	public static class GameCenterPlatform
	{
		public static void ResetAllAchievements(Action<bool> callback)
		{
			Social.achievements.Clear();
			Debug.Log("GameCenter: achievements reset");
			if (callback != null)
				callback(true);
		}
	}
}

namespace UnityEngine
{
	public static class Social
	{
		public static bool failLogin;

		static LocalUser sLocalUser = new LocalUser();
		internal static Dictionary<string, double> achievements = new Dictionary<string, double>();
		static Dictionary<string, long> sScores = new Dictionary<string, long>();

		public static ILocalUser localUser { get { return sLocalUser; } }

		public static void LoadAchievements(Action<IAchievement[]> callback)
		{
			IAchievement[] list = achievements.Select(a => (IAchievement)new Achievement { id = a.Key, percentCompleted = a.Value }).ToArray();
			Debug.Log("Social: loaded " + list.Length + " achievements");
			if (callback != null)
				callback(list);
		}

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			bool ok = sLocalUser.authenticated;
			if (ok)
			{
				double old;
				achievements.TryGetValue(achievementID, out old);
				achievements[achievementID] = Math.Max(old, progress);
			}
			Debug.Log("Social: report progress " + achievementID + " " + progress + (ok ? "" : " failed (not logged in)"));
			if (callback != null)
				callback(ok);
		}

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			bool ok = sLocalUser.authenticated;
			if (ok)
			{
				long old;
				if (!sScores.TryGetValue(board, out old) || score > old)
					sScores[board] = score;
			}
			Debug.Log("Social: report score " + score + " to " + board + (ok ? "" : " failed (not logged in)"));
			if (callback != null)
				callback(ok);
		}

		/// <summary>
		/// Only logs the stored achievements; Unity opens the platform's achievements screen
		/// instead.
		/// </summary>
		public static void ShowAchievementsUI()
		{
			Debug.Log("Game Center achievements: " + achievements.Count);
			foreach (KeyValuePair<string, double> a in achievements)
				Debug.Log("  " + a.Key + " " + a.Value + "%");
		}

		/// <summary>
		/// Only logs the best score per board, unlike Unity, which opens the platform leaderboard
		/// screen.
		/// </summary>
		public static void ShowLeaderboardUI()
		{
			Debug.Log("Game Center leaderboards: " + sScores.Count);
			foreach (KeyValuePair<string, long> s in sScores)
				Debug.Log("  " + s.Key + ": " + sLocalUser.userName + " " + s.Value);
		}
	}
}
