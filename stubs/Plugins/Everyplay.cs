// Stand-in for the Everyplay plug-in (gameplay recording and sharing): logs what it is asked.
using UnityEngine;

public static class Everyplay
{
	public static void StartRecording()
	{
		Debug.Log("Everyplay: StartRecording");
	}

	public static void StopRecording()
	{
		Debug.Log("Everyplay: StopRecording");
	}

	public static void ShowSharingModal()
	{
		Debug.Log("Everyplay: ShowSharingModal");
	}

	public static void ShowWithPath(string path)
	{
		Debug.Log("Everyplay: ShowWithPath " + path);
	}
}
