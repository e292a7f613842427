// Stand-in for Unity's ParticleSystem and its Particle: nothing is drawn or moves by itself; the
// system counts the particles it emits and ages them with game time, dropping each whose lifetime has
// run out. Play runs the system for its start delay plus one start lifetime.
using System.Collections.Generic;

namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position { get; set; }
			// The time it has left, and the time it had when emitted.
			public float lifetime { get; set; }
			public float startLifetime { get; set; }
		}

		readonly List<Particle> particles = new List<Particle>();
		double agedTo;
		double playingUntil = -1;

		public float startDelay { get; set; }
		public float startLifetime { get; set; } = 5f;
		public float startSize { get; set; } = 1f;
		public float gravityModifier { get; set; }

		// Ages the particles up to the current game time.
		void Age()
		{
			float passed = (float)(Time.now - agedTo);
			agedTo = Time.now;
			if (passed <= 0f)
			{
				return;
			}
			for (int i = particles.Count - 1; i >= 0; i--)
			{
				Particle p = particles[i];
				p.lifetime -= passed;
				if (p.lifetime <= 0f)
				{
					particles.RemoveAt(i);
				}
				else
				{
					particles[i] = p;
				}
			}
		}

		public bool isPlaying
		{
			get { return Time.now < playingUntil; }
		}

		public int particleCount
		{
			get
			{
				Age();
				return particles.Count;
			}
		}

		public void Play()
		{
			Age();
			playingUntil = Time.now + startDelay + startLifetime;
		}

		public void Emit(int count)
		{
			Age();
			for (int i = 0; i < count; i++)
			{
				Particle p = new Particle();
				p.position = Vector3.zero;
				p.lifetime = startLifetime;
				p.startLifetime = startLifetime;
				particles.Add(p);
			}
		}

		public void Clear()
		{
			particles.Clear();
		}

		public bool IsAlive()
		{
			return isPlaying || particleCount > 0;
		}

		// With withChildren, the particle systems of the children count too.
		public bool IsAlive(bool withChildren)
		{
			if (!withChildren)
			{
				return IsAlive();
			}
			foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
			{
				if (ps.IsAlive())
				{
					return true;
				}
			}
			return false;
		}

		public int GetParticles(Particle[] particles)
		{
			Age();
			int n = System.Math.Min(particles.Length, this.particles.Count);
			this.particles.CopyTo(0, particles, 0, n);
			return n;
		}

		public void SetParticles(Particle[] particles, int size)
		{
			Age();
			this.particles.Clear();
			for (int i = 0; i < size; i++)
			{
				if (particles[i].lifetime > 0f)
				{
					this.particles.Add(particles[i]);
				}
			}
		}
	}
}
