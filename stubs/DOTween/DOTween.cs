// Stand-in for DOTween (DG.Tweening): tweens and sequences that run on the engine's scaled frame time (easing is linear).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public enum Ease { Linear, InSine, OutSine, InOutSine, OutBounce, InOutBounce }

	public enum RotateMode { Fast }

	public delegate void TweenCallback();

	public abstract class Tween
	{
		internal object target;
		internal float duration, delay, at;
		internal int loops = 1;
		internal bool relative, started, done, killed;
		internal TweenCallback onComplete;
		internal Sequence parent;
		float m_elapsed, m_loopTime;
		int m_loopsDone;

		protected Tween() { DOTween.s_tweens.Add(this); }

		// Takes the start values; Apply sets the state at a time within one loop.
		internal abstract void Begin();
		internal abstract void Apply(float time);
		internal virtual void Rewind() { }

		public void Kill(bool complete = false)
		{
			if (killed || parent != null) return;
			killed = true;
			DOTween.s_tweens.Remove(this);
			if (!complete) return;
			if (!started) { started = true; Begin(); }
			Apply(duration);
			DOTween.Fire(onComplete);
		}

		// Runs a top-level tween for dt seconds; true once its last loop has ended.
		internal bool Advance(float dt)
		{
			if (!started)
			{
				m_elapsed += dt;
				if (m_elapsed < delay) return false;
				dt = m_elapsed - delay;
				started = true;
				Begin();
			}
			while (!killed)
			{
				if (m_loopTime + dt < duration) { m_loopTime += dt; Apply(m_loopTime); return false; }
				dt -= duration - m_loopTime;
				Apply(duration);
				if (killed || loops != -1 && ++m_loopsDone >= loops) break;
				if (duration <= 0) return false;
				m_loopTime = 0;
				Rewind();
			}
			return !killed;
		}
	}

	public sealed class Tweener : Tween
	{
		readonly Func<Vector3> m_get;
		readonly Action<Vector3> m_set;
		readonly Vector3 m_param;
		internal float m_jumpPower;
		internal int m_jumps, m_vibrato;
		Vector3 m_from, m_to;

		internal Tweener(object target, Func<Vector3> get, Action<Vector3> set, Vector3 param, float duration)
		{
			this.target = target;
			this.duration = duration;
			m_get = get;
			m_set = set;
			m_param = param;
		}

		internal override void Begin()
		{
			m_from = m_get();
			m_to = m_vibrato > 0 ? m_from : relative ? m_from + m_param : m_param;
		}

		internal override void Apply(float time)
		{
			if (target is UnityEngine.Object o && o == null) return;
			float p = duration > 0 ? Math.Min(1, time / duration) : 1;
			if (p >= 1) m_set(m_to);
			else if (m_vibrato > 0) m_set(m_from + m_param * ((float)Math.Sin(p * m_vibrato * Math.PI) * (1 - p)));
			else
			{
				float f = p * m_jumps % 1;
				m_set(Vector3.LerpUnclamped(m_from, m_to, p) + new Vector3(0, m_jumpPower * 4 * f * (1 - f), 0));
			}
		}
	}

	public sealed class Sequence : Tween
	{
		readonly List<Tween> m_items = new List<Tween>();

		public Sequence Append(Tween t)
		{
			DOTween.s_tweens.Remove(t);
			t.parent = this;
			t.at = duration + t.delay;
			duration = t.at + t.duration;
			m_items.Add(t);
			return this;
		}

		internal override void Begin() { }
		internal override void Rewind() { foreach (Tween t in m_items) t.done = false; }

		internal override void Apply(float time)
		{
			foreach (Tween t in m_items)
			{
				if (killed || time < t.at) return;
				if (t.done) continue;
				if (!t.started) { t.started = true; t.Begin(); }
				t.Apply(Math.Min(time - t.at, t.duration));
				if (time - t.at < t.duration) return;
				t.done = true;
				DOTween.Fire(t.onComplete);
			}
		}
	}

	public static class DOTween
	{
		internal static readonly List<Tween> s_tweens = new List<Tween>();

		static DOTween()
		{
			Engine.TweenUpdate += Update;
			Engine.SceneUnloaded += () => { foreach (Tween t in s_tweens) t.killed = true; s_tweens.Clear(); };
		}

		static void Update(float dt)
		{
			foreach (Tween t in s_tweens.ToArray())
			{
				if (t.killed) continue;
				if (t.target is UnityEngine.Object o && o == null) t.Kill();
				else if (t.Advance(dt))
				{
					t.killed = true;
					s_tweens.Remove(t);
					Fire(t.onComplete);
				}
			}
		}

		// Like the library's safe mode: a failing callback is logged and the other tweens go on.
		internal static void Fire(TweenCallback callback)
		{
			try
			{
				if (callback != null) callback();
			}
			catch (Exception e)
			{
				Console.Error.WriteLine(e);
			}
		}

		public static DG.Tweening.Sequence Sequence() { return new DG.Tweening.Sequence(); }

		public static int Kill(object target, bool complete = false)
		{
			List<Tween> found = s_tweens.FindAll(t => !t.killed && ReferenceEquals(t.target, target));
			foreach (Tween t in found) t.Kill(complete);
			return found.Count;
		}

		public static bool IsTweening(object target, bool alsoCheckIfIsPlaying = false)
		{
			return s_tweens.Exists(t => !t.killed && ReferenceEquals(t.target, target));
		}
	}

	public static class TweenSettingsExtensions
	{
		/// <summary>
		/// The ease is ignored here, so every tween runs linearly, unlike DOTween, which shapes the
		/// motion by the chosen ease; the overload on the next line drops its curve the same way.
		/// </summary>
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { return t; }
		public static T SetEase<T>(this T t, AnimationCurve curve) where T : Tween { return t; }
		public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
		public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { t.relative = isRelative; return t; }
		public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops; return t; }
		public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
	}

	public static class ShortcutExtensions
	{
		/// <summary>
		/// snapping is ignored in this stub and in the shortcuts below, whereas DOTween rounds the
		/// tweened values to whole numbers when it is true.
		/// </summary>
		public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
		{
			return new Tweener(t, () => t.localPosition, v => t.localPosition = v, endValue, duration);
		}

		public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration, bool snapping = false)
		{
			return new Tweener(t, () => t.localPosition, v => t.localPosition = new Vector3(v.x, t.localPosition.y, t.localPosition.z), new Vector3(endValue, 0, 0), duration);
		}

		public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration, bool snapping = false)
		{
			return new Tweener(t, () => t.localPosition, v => t.localPosition = new Vector3(t.localPosition.x, v.y, t.localPosition.z), new Vector3(0, endValue, 0), duration);
		}

		public static Tweener DOScale(this Transform t, float endValue, float duration)
		{
			return new Tweener(t, () => t.localScale, v => t.localScale = v, new Vector3(endValue, endValue, endValue), duration);
		}

		public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			// The Euler angles are lerped component by component, so going from 350 to 10 degrees
			// turns 340 degrees backwards, unlike DOTween, whose RotateMode.Fast takes the
			// shortest way of 20 degrees.
			return new Tweener(t, () => t.eulerAngles, v => t.eulerAngles = v, endValue, duration);
		}

		public static Tweener DOLocalJump(this Transform t, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
		{
			return new Tweener(t, () => t.localPosition, v => t.localPosition = v, endValue, duration) { m_jumpPower = jumpPower, m_jumps = numJumps };
		}

		public static Tweener DOPunchPosition(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1, bool snapping = false)
		{
			// elasticity is ignored: the stub swings as far back as forward, with a linearly
			// decaying sine, while DOTween scales the backward swing by elasticity.
			return new Tweener(t, () => t.localPosition, v => t.localPosition = v, punch, duration) { m_vibrato = Math.Max(1, vibrato) };
		}

		public static Tweener DOFade(this Graphic g, float endValue, float duration)
		{
			return new Tweener(g, () => new Vector3(g.color.a, 0, 0), v => g.color = new Color(g.color.r, g.color.g, g.color.b, v.x), new Vector3(endValue, 0, 0), duration);
		}

		public static int DOKill(this Component target, bool complete = false)
		{
			return DOTween.Kill(target, complete);
		}
	}
}
