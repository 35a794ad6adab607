// Stand-in for Unity's particle system (UnityEngine.ParticleSystem with the modules the game reads,
// ParticleSystemRenderer): nothing is emitted or drawn. Module values set are kept on the system (the
// modules are handles onto it, as in Unity); a system is alive from Play until Stop.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		/// <summary>
		/// Every system starts out playing, as if Unity's playOnAwake were always on; this stub has
		/// no such setting.
		/// </summary>
		private bool m_Playing = true;
		internal MinMaxGradient m_StartColor = new MinMaxGradient(Color.white);
		internal MinMaxCurve m_StartLifetime = new MinMaxCurve(5f);
		internal MinMaxCurve m_RotationZ = new MinMaxCurve(0f);

		public struct MinMaxCurve
		{
			public MinMaxCurve(float constant)
			{
				this.constant = constant;
			}

			public float constant { get; set; }
		}

		public struct MinMaxGradient
		{
			public MinMaxGradient(Color color)
			{
				this.color = color;
			}

			public Color color { get; set; }
		}

		public struct MainModule
		{
			private readonly ParticleSystem m_System;

			internal MainModule(ParticleSystem system)
			{
				m_System = system;
			}

			public MinMaxGradient startColor
			{
				get { return m_System.m_StartColor; }
				set { m_System.m_StartColor = value; }
			}

			public MinMaxCurve startLifetime
			{
				get { return m_System.m_StartLifetime; }
				set { m_System.m_StartLifetime = value; }
			}
		}

		public struct RotationOverLifetimeModule
		{
			private readonly ParticleSystem m_System;

			internal RotationOverLifetimeModule(ParticleSystem system)
			{
				m_System = system;
			}

			public MinMaxCurve z
			{
				get { return m_System.m_RotationZ; }
				set { m_System.m_RotationZ = value; }
			}
		}

		public MainModule main
		{
			get { return new MainModule(this); }
		}

		public RotationOverLifetimeModule rotationOverLifetime
		{
			get { return new RotationOverLifetimeModule(this); }
		}

		// No particles are ever emitted.
		public int particleCount
		{
			get { return 0; }
		}

		public void Play(bool withChildren = true)
		{
			foreach (ParticleSystem system in Systems(withChildren))
				system.m_Playing = true;
		}

		public void Stop(bool withChildren = true)
		{
			foreach (ParticleSystem system in Systems(withChildren))
				system.m_Playing = false;
		}

		/// <summary>
		/// Only the playing flags are read. Unity's IsAlive stays true after Stop while particles
		/// live on, but here it turns false at once.
		/// </summary>
		public bool IsAlive(bool withChildren = true)
		{
			foreach (ParticleSystem system in Systems(withChildren))
			{
				if (system.m_Playing)
					return true;
			}
			return false;
		}

		private ParticleSystem[] Systems(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new ParticleSystem[] { this };
		}
	}

	public class ParticleSystemRenderer : Renderer
	{
		public float lengthScale { get; set; } = 2f;
		public Vector3 pivot { get; set; }
	}
}
