// Stand-in for UnityEngine.AudioSource: plays nothing, writes what it plays to the log and keeps time while "playing".
using System;

namespace UnityEngine {

public sealed class AudioSource : Behaviour {
	public AudioClip clip;
	public float pitch = 1f;
	public bool loop;
	[NonSerialized] bool mPlaying;
	[NonSerialized] float mTime;

	public bool isPlaying { get { return mPlaying; } }

	public void Play() {
		mPlaying = clip != null;
		mTime = 0f;
		if (clip != null) Debug.Log("Audio: play " + clip.name + (loop ? " (loop)" : ""));
	}

	public void Stop() {
		if (mPlaying && clip != null) Debug.Log("Audio: stop " + clip.name);
		mPlaying = false;
	}

	void OnDisable() { mPlaying = false; }

	void Update() {
		if (!mPlaying || loop) return;
		// This only logs and keeps time. Unity would actually play the clip's audio.
		mTime += Time.unscaledDeltaTime * Mathf.Abs(pitch);
		if (clip == null || mTime >= clip.length) mPlaying = false;
	}
}

}
