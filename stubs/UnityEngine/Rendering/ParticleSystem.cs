// Stand-in for Unity's UnityEngine.ParticleSystem (engine not available): no particles; it keeps whether it plays
// and the module settings the scripts read or write. The modules are handles onto the system, as in Unity, so a
// copy of one changes the live system.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		bool emissionEnabled = true;
		float duration = 5f;

		public bool isPlaying { get; private set; }

		public EmissionModule emission { get { return new EmissionModule(this); } }
		public MainModule main { get { return new MainModule(this); } }

		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }

		/// <summary>There are no particles to advance; like Unity, simulating leaves the system paused.</summary>
		public void Simulate(float t) { isPlaying = false; }

		/// <summary>No particles are made.</summary>
		public void Emit(int count) { }

		public struct EmissionModule
		{
			readonly ParticleSystem system;
			internal EmissionModule(ParticleSystem system) { this.system = system; }

			public bool enabled
			{
				get { return system.emissionEnabled; }
				set { system.emissionEnabled = value; }
			}
		}

		public struct MainModule
		{
			readonly ParticleSystem system;
			internal MainModule(ParticleSystem system) { this.system = system; }

			public float duration { get { return system.duration; } }
		}
	}
}
