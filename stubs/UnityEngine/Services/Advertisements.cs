// Stand-in for Unity Ads (UnityEngine.Advertisements): an ad is always ready and always watched to the end.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		public static bool IsReady()
		{
			return true;
		}

		public static void Show(string placementId, ShowOptions showOptions)
		{
			Debug.Log("Ads: showing " + placementId + ", finished");
			if (showOptions != null && showOptions.resultCallback != null)
				showOptions.resultCallback(ShowResult.Finished);
		}
	}
}
