// Stand-in for Unity's 2D physics, ParticleSystem, audio and AnimationCurve: values the code reads back are stored, nothing is simulated or heard.
using System;

namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		public virtual bool OverlapPoint(Vector2 point) { return false; }
	}

	public class BoxCollider2D : Collider2D
	{
		/// <summary>
		/// Hits are tested against the RectTransform's world rectangle, unlike Unity, which uses
		/// the collider's own size and offset.
		/// </summary>
		public override bool OverlapPoint(Vector2 point)
		{
			return isActiveAndEnabled && transform is RectTransform rt && rt.worldRect.Contains(point);
		}
	}

	public class EdgeCollider2D : Collider2D
	{
		public Vector2[] points = { new Vector2(-0.5f, 0), new Vector2(0.5f, 0) };
	}

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float angularVelocity;
	}

	public struct ContactPoint2D
	{
		public Vector2 point { get; }
		public Vector2 normal { get; }
		public ContactPoint2D(Vector2 point, Vector2 normal) { this.point = point; this.normal = normal; }
	}

	public class Collision2D
	{
		public Collider2D collider { get; }
		public ContactPoint2D[] contacts { get; }
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }

		public Collision2D(Collider2D collider, ContactPoint2D[] contacts)
		{
			this.collider = collider;
			this.contacts = contacts;
		}
	}

	// Plays for main.duration seconds of scaled time; modules write through to the system as in the engine.
	public class ParticleSystem : Component
	{
		public bool playOnAwake = true;
		[NonSerialized] internal bool m_live;
		float m_duration = 1;
		[NonSerialized] double m_end = double.MinValue;

		public bool isPlaying { get { return Time.s_time < m_end; } }
		public bool IsAlive() { return isPlaying; }
		public void Play() { m_end = Time.s_time + m_duration; }
		public void Stop() { m_end = double.MinValue; }

		public MainModule main { get { return new MainModule(this); } }
		public ShapeModule shape { get { return new ShapeModule(); } }
		public EmissionModule emission { get { return new EmissionModule(); } }

		public struct MainModule
		{
			readonly ParticleSystem m_ps;
			internal MainModule(ParticleSystem ps) { m_ps = ps; }
			public float duration { get { return m_ps.m_duration; } set { m_ps.m_duration = value; } }
			/// <summary>
			/// The start colour, shape scale and bursts are discarded, while Unity stores them on
			/// the system.
			/// </summary>
			public Color startColor { set { } }
		}

		public struct ShapeModule
		{
			public Vector3 scale { set { } }
		}

		public struct EmissionModule
		{
			public void SetBursts(Burst[] bursts) { }
		}

		public struct Burst
		{
			public Burst(float time, short minCount, short maxCount) { }
		}
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public float volume = 1;

		/// <summary>
		/// Nothing is played or stopped, and the source never reports that it is playing.
		/// </summary>
		public void Play() { }
		public void Stop() { }
		public void PlayOneShot(AudioClip clip, float volumeScale = 1) { }
	}

	public static class AudioListener
	{
		public static float volume = 1;
	}

	public struct Keyframe
	{
		public Keyframe(float time, float value) { }
	}

	public class AnimationCurve
	{
		public AnimationCurve(params Keyframe[] keys) { }
	}
}
