// Stand-in for the game engine's API (UnityEngine): the legacy particle emitter. Nothing moves or
// is drawn; Emit adds particles that `particles` hands back.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Particle
	{
		public Vector3 position;
		public Vector3 velocity;
		public float energy;
		public float startEnergy;
		public float size;
		public Color color;
	}

	public class ParticleEmitter : Component
	{
		const int MaxParticles = 1000;

		public bool emit = true;
		public float minEnergy = 1, maxEnergy = 1;
		public float minSize = 0.1f, maxSize = 0.1f;
		public Vector3 worldVelocity;
		List<Particle> list = new List<Particle>();

		// Get returns a copy; set replaces them all.
		public Particle[] particles
		{
			get { return list.ToArray(); }
			set { list = new List<Particle>(value ?? new Particle[0]); }
		}

		public int particleCount { get { return list.Count; } }

		public void Emit() { Emit(1); }

		// Keeps at most MaxParticles, dropping the oldest.
		public void Emit(int count)
		{
			for (int i = 0; i < count; i++) {
				float e = Random.Range(minEnergy, maxEnergy);
				list.Add(new Particle {
					position = transform.position,
					velocity = worldVelocity,
					energy = e,
					startEnergy = e,
					size = Random.Range(minSize, maxSize),
					color = Color.white
				});
			}
			if (list.Count > MaxParticles) list.RemoveRange(0, list.Count - MaxParticles);
		}

		public void ClearParticles() { list.Clear(); }

		internal override void AfterCopy() { list = new List<Particle>(list); }
	}
}
