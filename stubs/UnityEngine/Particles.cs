// Stand-in for the Unity engine's particles: ParticleSystem and ParticleEmitter keep their fields and
// playing/stopped state; no particle is simulated, so particleCount is 0.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public float emissionRate = 10.0f;
		public float startLifetime = 5.0f;
		public float startDelay;
		public bool loop = true;
		public bool enableEmission = true;
		private bool playOnAwake = true;
		private bool mPlaying;

		// Plays on activation, as a system set to play on awake does.
		internal override void OnObjectActivated()
		{
			if (playOnAwake && gameObject.activeInHierarchy) mPlaying = true;
		}

		public bool isStopped { get { return !mPlaying; } }

		public int particleCount { get { return 0; } }

		public void Play(bool withChildren = true) { ForEach(withChildren, ps => ps.mPlaying = true); }

		public void Stop(bool withChildren = true) { ForEach(withChildren, ps => ps.mPlaying = false); }

		public void Clear(bool withChildren = true) { }

		private void ForEach(bool withChildren, System.Action<ParticleSystem> action)
		{
			if (!withChildren) action(this);
			else foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true)) action(ps);
		}
	}

	public class ParticleEmitter : Component
	{
		public bool enabled = true;
		public bool emit = true;
		private int mBursts;

		public int particleCount { get { return 0; } }

		internal int Bursts { get { return mBursts; } }

		public void Emit() { ++mBursts; }

		public void ClearParticles() { }
	}
}
