// Stand-in for the game engine's API (UnityEngine): audio sources, clips and the listener.
// Nothing is heard; a source counts as playing for its clip's length of game time.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		// Seconds; 1 unless the host sets it.
		public float length = 1;

		public AudioClip() { }
		public AudioClip(string name, float length) { this.name = name; this.length = length; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public float pitch = 1;
		public bool loop;
		public bool playOnAwake = true;
		bool started;
		float startTime;

		public void Play() { started = true; startTime = Time.time; }
		public void Stop() { started = false; }

		// True for the clip's length after Play, or for as long as it loops; never without a clip.
		public bool isPlaying
		{
			get { return started && clip != null && (loop || Time.time - startTime < clip.length); }
		}
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1;
	}
}
