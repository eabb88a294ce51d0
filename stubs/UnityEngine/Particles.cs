// Stand-in for UnityEngine (particles): a ParticleSystem emits nothing but keeps its clock; it plays from its creation and is alive for duration + startLifetime.
namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		[SerializeField] float m_Duration = 5f;
		[SerializeField] float m_StartLifetime = 5f;
		[SerializeField] uint m_RandomSeed;
		// Game time when it started playing; null while paused at pausedTime.
		float? playingSince = Time.time;
		float pausedTime;

		public float duration { get { return m_Duration; } set { m_Duration = value; } }

		public float startLifetime { get { return m_StartLifetime; } set { m_StartLifetime = value; } }

		public uint randomSeed { get { return m_RandomSeed; } set { m_RandomSeed = value; } }

		float time { get { return playingSince.HasValue ? Time.time - playingSince.Value : pausedTime; } }

		public void Pause(bool withChildren)
		{
			foreach (ParticleSystem system in Systems(withChildren))
			{
				system.pausedTime = system.time;
				system.playingSince = null;
			}
		}

		// Moves the clock on by t (or to t when restart) and leaves the system paused there.
		public void Simulate(float t, bool withChildren, bool restart)
		{
			foreach (ParticleSystem system in Systems(withChildren))
			{
				system.pausedTime = restart ? t : system.time + t;
				system.playingSince = null;
			}
		}

		public bool IsAlive(bool withChildren)
		{
			foreach (ParticleSystem system in Systems(withChildren))
				if (system.time < system.duration + system.startLifetime)
					return true;
			return false;
		}

		ParticleSystem[] Systems(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
		}
	}
}
