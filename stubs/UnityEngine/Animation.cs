// Stand-in for the game engine's API (UnityEngine): the Animation component and its named
// states. Nothing is posed; each state only keeps a time that runs while it plays.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationState
	{
		public string name;
		public float time;
		public float speed = 1;
		public int layer;
		public float weight = 1;
		// Seconds; 1 unless the host sets it.
		public float length = 1;
		internal bool playing;

		public bool enabled { get { return playing; } set { playing = value; } }

		public float normalizedTime
		{
			get { return length > 0 ? time / length : 0; }
			set { time = value * length; }
		}

		public void AddMixingTransform(Transform mix) { }

		internal AnimationState Copy() { return (AnimationState)MemberwiseClone(); }
	}

	public class Animation : Behaviour
	{
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

		// A state is made on first use.
		public AnimationState this[string name]
		{
			get
			{
				AnimationState s;
				if (!states.TryGetValue(name, out s)) states[name] = s = new AnimationState { name = name };
				return s;
			}
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in states.Values) if (s.playing) return true;
				return false;
			}
		}

		public bool IsPlaying(string name) { AnimationState s; return states.TryGetValue(name, out s) && s.playing; }

		// Starts (or keeps) the state playing and stops the others on its layer.
		public bool Play(string name)
		{
			AnimationState s = this[name];
			foreach (AnimationState o in states.Values)
				if (o != s && o.layer == s.layer && o.playing) { o.playing = false; o.time = 0; }
			if (!s.playing && s.time >= s.length) s.time = 0;
			s.playing = true;
			return true;
		}

		public void CrossFade(string name, float fadeLength) { Play(name); }

		public void Stop(string name)
		{
			AnimationState s = this[name];
			s.playing = false;
			s.time = 0;
		}

		public void Stop()
		{
			foreach (AnimationState s in states.Values) { s.playing = false; s.time = 0; }
		}

		public void Rewind(string name) { this[name].time = 0; }

		// A playing state runs at its speed and stops at its length.
		internal void Advance(float dt)
		{
			foreach (AnimationState s in states.Values) {
				if (!s.playing) continue;
				s.time += dt * s.speed;
				if (s.time >= s.length - 1e-5f) { s.time = s.length; s.playing = false; }
			}
		}

		internal override void AfterCopy()
		{
			var old = states;
			states = new Dictionary<string, AnimationState>();
			foreach (var kv in old) states[kv.Key] = kv.Value.Copy();
		}
	}
}
