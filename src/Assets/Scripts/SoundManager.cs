/*
 * A persistent singleton that adds one music AudioSource and six effect sources. It plays named
 * effects round-robin and plays music either as one looping track or as a shuffled sequence. Start
 * loops track 0. BeginShuffle switches to a random order over a range of tracks, and Update moves
 * to the next one once the current track's length has passed in unscaled time. Update also polls
 * the music and sound flags in GameData: it stops sources when a flag goes off and restarts the
 * current track when music comes back on.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundManager : MonoBehaviour
{
	public AudioClip[] effects;
	public AudioClip[] music;

	const int kEffectSources = 6;

	static SoundManager mInstance;

	AudioSource mMusicSource;
	AudioSource[] mEffectSources;
	int mNextEffectSource;

	/// <summary>
	/// -1 means nothing has played yet; PlayNextShuffled then finds no match and starts at the
	/// first shuffled entry.
	/// </summary>
	int mCurrentTrack = -1;
	bool mLoopTrack;
	float mTrackEndTime;
	List<int> mShuffle = new List<int>();
	bool mMusicWasEnabled;
	bool mSfxWasEnabled;

	public static SoundManager instance
	{
		get { return mInstance; }
	}

	void Awake()
	{
		// Only the surviving instance adds AudioSources; a duplicate is destroyed before it adds
		// any.
		if (mInstance != null && mInstance != this)
		{
			Destroy(gameObject);
			return;
		}

		mInstance = this;
		DontDestroyOnLoad(gameObject);

		mMusicSource = gameObject.AddComponent<AudioSource>();
		mEffectSources = new AudioSource[kEffectSources];
		for (int i = 0; i < kEffectSources; i++)
		{
			mEffectSources[i] = gameObject.AddComponent<AudioSource>();
		}
	}

	void Start()
	{
		// A duplicate marked for destruction in Awake plays nothing.
		if (mInstance != this)
		{
			return;
		}

		mMusicWasEnabled = MusicEnabled();
		mSfxWasEnabled = SfxEnabled();

		// the menu track, until a run begins the shuffle
		PlayTrack(0, true);
	}

	// randomPitch: a slight pitch change so that often repeated effects (coins, rockets) don't sound the same each time
	public void PlayEffect(string name, bool randomPitch = true)
	{
		AudioClip clip = FindClip(effects, name);
		// Unknown names are logged even while effects are switched off.
		if (clip == null)
		{
			Debug.LogError("SoundManager: no effect named " + name);
			return;
		}

		if (!SfxEnabled())
		{
			return;
		}

		AudioSource source = mEffectSources[mNextEffectSource];
		// A seventh effect in quick succession reuses the first source and cuts off its clip.
		mNextEffectSource = (mNextEffectSource + 1) % kEffectSources;

		source.clip = clip;
		// Pitch is picked between 0.9 and 1.1.
		source.pitch = randomPitch ? Random.Range(0.9f, 1.1f) : 1.0f;
		source.Play();
	}

	public void BeginShuffle(int first, int last)
	{
		mShuffle.Clear();
		for (int i = first; i <= last; i++)
		{
			mShuffle.Add(i);
		}

		// A Fisher–Yates shuffle: the int Random.Range excludes its maximum, so j runs from 0 to
		// i.
		for (int i = mShuffle.Count - 1; i > 0; i--)
		{
			int j = Random.Range(0, i + 1);
			int swap = mShuffle[i];
			mShuffle[i] = mShuffle[j];
			mShuffle[j] = swap;
		}

		PlayNextShuffled();
	}

	void PlayNextShuffled()
	{
		// Example: shuffle [3, 1, 4, 2]. If current is 1, next is 4; if current is 2, it wraps to
		// 3. If current is the menu track 0, which is not in the list, IndexOf gives -1 and 3
		// plays.
		int index = mShuffle.IndexOf(mCurrentTrack);
		int next = mShuffle[(index + 1) % mShuffle.Count];
		PlayTrack(next, false);
	}

	void PlayTrack(int track, bool loop)
	{
		if (music == null || track < 0 || track >= music.Length)
		{
			Debug.LogError("SoundManager: no music track " + track);
			return;
		}

		mCurrentTrack = track;
		mLoopTrack = loop;
		mMusicSource.clip = music[track];
		mMusicSource.loop = loop;
		// Unscaled time, like audio playback, is not slowed by Time.timeScale. At least 1 second
		// stops a zero-length clip from advancing every frame.
		mTrackEndTime = Time.unscaledTime + Mathf.Max(1.0f, music[track].length);

		// With music off, the track is still chosen and timed, so switching music on later starts
		// it via Update.
		if (MusicEnabled())
		{
			mMusicSource.Play();
		}
	}

	void Update()
	{
		if (mInstance != this)
		{
			return;
		}

		bool musicEnabled = MusicEnabled();
		if (musicEnabled != mMusicWasEnabled)
		{
			mMusicWasEnabled = musicEnabled;
			if (!musicEnabled)
			{
				mMusicSource.Stop();
			}
			else if (mCurrentTrack >= 0)
			{
				// Turning music back on restarts the current track from the beginning and resets
				// its end time.
				PlayTrack(mCurrentTrack, mLoopTrack);
			}
		}

		bool sfxEnabled = SfxEnabled();
		if (sfxEnabled != mSfxWasEnabled)
		{
			mSfxWasEnabled = sfxEnabled;
			if (!sfxEnabled)
			{
				for (int i = 0; i < kEffectSources; i++)
				{
					mEffectSources[i].Stop();
				}
			}
		}

		// Looping tracks, such as the menu track, never advance; the shuffle moves only while
		// music is on.
		if (musicEnabled && mShuffle.Count > 0 && !mLoopTrack && Time.unscaledTime >= mTrackEndTime)
		{
			PlayNextShuffled();
		}
	}

	bool MusicEnabled()
	{
		// With no GameData, both music and effects count as on.
		return GameData.instance == null || GameData.instance.musicEnabled;
	}

	bool SfxEnabled()
	{
		return GameData.instance == null || GameData.instance.sfxEnabled;
	}

	static AudioClip FindClip(AudioClip[] clips, string name)
	{
		if (clips == null)
		{
			return null;
		}

		for (int i = 0; i < clips.Length; i++)
		{
			// Returns the first clip whose asset name matches exactly.
			if (clips[i] != null && clips[i].name == name)
			{
				return clips[i];
			}
		}

		return null;
	}
}
