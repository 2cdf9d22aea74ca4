// Stand-in for UnityEngine.AudioClip: a named, silent clip of a given length.
namespace UnityEngine {

public sealed class AudioClip : Object {
	public int samples { get; private set; }
	public int channels { get; private set; }
	public int frequency { get; private set; }
	public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

	/// <summary>
	/// stream is ignored here, unlike Unity.
	/// </summary>
	public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) {
		AudioClip c = new AudioClip();
		c.name = name;
		c.samples = lengthSamples;
		c.channels = channels;
		c.frequency = frequency;
		return c;
	}
}

}
