// Stand-in for Unity's MonoBehaviour, Time, coroutines, SceneManager and the player loop (host-side class Engine).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool m_awoken, m_on, m_started;

		public void Invoke(string methodName, float time) { Engine.s_invokes.Add(new Engine.Timer { owner = this, method = methodName, due = Time.s_time + time, repeat = -1 }); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.s_invokes.Add(new Engine.Timer { owner = this, method = methodName, due = Time.s_time + time, repeat = repeatRate }); }
		public void CancelInvoke(string methodName) { Engine.s_invokes.RemoveAll(t => ReferenceEquals(t.owner, this) && t.method == methodName); }
		public bool IsInvoking(string methodName) { return Engine.s_invokes.Exists(t => ReferenceEquals(t.owner, this) && t.method == methodName); }

		public Coroutine StartCoroutine(string methodName) { return Start((IEnumerator)Engine.Call(this, methodName), methodName); }
		public Coroutine StartCoroutine(IEnumerator routine) { return Start(routine, null); }
		Coroutine Start(IEnumerator routine, string name)
		{
			var c = new Coroutine { owner = this, name = name, routine = routine };
			Engine.s_coroutines.Add(c);
			Engine.Resume(c);
			return c;
		}
		public void StopCoroutine(string methodName) { Engine.s_coroutines.RemoveAll(c => ReferenceEquals(c.owner, this) && c.name == methodName); }
		public void StopAllCoroutines() { Engine.s_coroutines.RemoveAll(c => ReferenceEquals(c.owner, this)); }
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal string name;
		internal IEnumerator routine;
		internal float wait;
		internal int frame;
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_seconds;
		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}

	public static class Time
	{
		internal static double s_time;
		public static float timeScale = 1;
		public static float deltaTime { get; internal set; }
		public static float smoothDeltaTime { get; internal set; }
	}

	public static class Engine
	{
		internal class Timer { public MonoBehaviour owner; public string method; public double due; public float repeat; }

		internal static readonly List<GameObject> s_roots = new List<GameObject>();
		internal static readonly List<Timer> s_invokes = new List<Timer>();
		internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<Object> s_destroys = new List<Object>();
		static readonly Dictionary<(Type, string, int), MethodInfo> s_methods = new Dictionary<(Type, string, int), MethodInfo>();
		static readonly Assembly s_assembly = typeof(Engine).Assembly;
		static int s_frame;
		internal static string s_scene;

		public static event Action<float> TweenUpdate;
		public static event Action SceneUnloaded;
		public static bool QuitRequested { get; internal set; }
		public static IReadOnlyList<GameObject> Roots { get { return s_roots; } }

		public static void Reset()
		{
			DropScene();
			s_scene = null;
			Time.s_time = 0;
			Time.timeScale = 1;
			Time.deltaTime = Time.smoothDeltaTime = 0;
			Input.mousePosition = Vector3.zero;
			Input.hostMouseDown = Input.hostMouseHeld = Input.hostMouseUp = false;
			Input.hostKeysDown.Clear();
			QuitRequested = false;
			PlayerPrefs.s_prefs = null;
			AudioListener.volume = 1;
		}

		public static void LoadScene(string name, params GameObject[] roots)
		{
			DropScene();
			s_scene = name;
			s_roots.AddRange(roots);
			foreach (GameObject root in roots) Sync(root);
		}

		static void DropScene()
		{
			if (SceneUnloaded != null) SceneUnloaded();
			// Unloading a scene marks its objects destroyed without calling OnDisable or OnDestroy
			// on their behaviours, unlike Unity, which sends both when a scene unloads.
			foreach (GameObject root in s_roots) MarkDestroyed(root.transform);
			s_roots.Clear();
			s_invokes.Clear();
			s_coroutines.Clear();
			s_destroys.Clear();
		}

		public static void Step(float dt)
		{
			s_frame++;
			// smoothDeltaTime is set to the same value as deltaTime here, while Unity smooths it
			// over recent frames.
			Time.deltaTime = Time.smoothDeltaTime = dt * Time.timeScale;
			Time.s_time += Time.deltaTime;
			List<MonoBehaviour> live = LiveBehaviours();
			foreach (MonoBehaviour mb in live)
				if (mb.m_on && !mb.m_started && !mb.m_destroyed) { mb.m_started = true; Call(mb, "Start"); }
			foreach (MonoBehaviour mb in live)
				if (mb.m_on && mb.m_started && !mb.m_destroyed) Call(mb, "Update");
			RunInvokes();
			RunCoroutines();
			if (TweenUpdate != null) TweenUpdate(Time.deltaTime);
			foreach (MonoBehaviour mb in LiveBehaviours())
				if (mb.m_on && mb.m_started && !mb.m_destroyed) Call(mb, "LateUpdate");
			RunDestroys();
		}

		public static void Broadcast(string method, params object[] args)
		{
			foreach (MonoBehaviour mb in LiveBehaviours())
				if (mb.m_on && !mb.m_destroyed && Find(mb.GetType(), method, args.Length) != null) Call(mb, method, args);
		}

		static List<MonoBehaviour> LiveBehaviours()
		{
			var list = new List<MonoBehaviour>();
			foreach (GameObject root in s_roots.ToArray()) CollectLive(root.transform, list);
			return list;
		}

		static void CollectLive(Transform t, List<MonoBehaviour> list)
		{
			if (!t.m_go.m_active) return;
			foreach (Component c in t.m_go.m_comps) if (c is MonoBehaviour mb && mb.m_on) list.Add(mb);
			foreach (Transform ch in t.m_children) CollectLive(ch, list);
		}

		static void RunInvokes()
		{
			foreach (Timer t in s_invokes.ToArray())
			{
				if (!s_invokes.Contains(t)) continue;
				if (t.owner.m_destroyed) { s_invokes.Remove(t); continue; }
				if (Time.s_time + 1e-5 < t.due) continue;
				if (t.repeat > 0) t.due += t.repeat;
				else s_invokes.Remove(t);
				Call(t.owner, t.method);
			}
		}

		static void RunCoroutines()
		{
			foreach (Coroutine c in s_coroutines.ToArray())
			{
				if (!s_coroutines.Contains(c) || c.frame == s_frame) continue;
				if (c.owner.m_destroyed || !c.owner.m_go.activeInHierarchy) { s_coroutines.Remove(c); continue; }
				c.wait -= Time.deltaTime;
				if (c.wait <= 1e-5f) Resume(c);
			}
		}

		internal static void Resume(Coroutine c)
		{
			c.frame = s_frame;
			try
			{
				if (c.routine == null || !c.routine.MoveNext()) { s_coroutines.Remove(c); return; }
				// Only WaitForSeconds delays a coroutine; any other yielded value, including a
				// nested IEnumerator or Coroutine, just resumes it on the next frame, whereas
				// Unity waits for such a nested routine to finish and honours other instructions
				// such as WaitForEndOfFrame.
				c.wait = c.routine.Current is WaitForSeconds w ? w.m_seconds : 0;
			}
			catch (Exception e)
			{
				s_coroutines.Remove(c);
				Console.Error.WriteLine(e);
			}
		}

		internal static bool IsLive(GameObject go)
		{
			if (go.m_destroyed) return false;
			Transform t = go.transform;
			while (t.m_parent != null) t = t.m_parent;
			return s_roots.Contains(t.m_go);
		}

		// Brings every behaviour under go in line with its object's state: Awake on first activation in
		// the scene, OnEnable/OnDisable on each change, coroutines stopped when deactivated.
		internal static void Sync(GameObject go)
		{
			SyncTree(go.transform, IsLive(go));
		}

		static void SyncTree(Transform t, bool live)
		{
			GameObject go = t.m_go;
			foreach (Component c in go.m_comps.ToArray())
			{
				if (c.m_destroyed) continue;
				bool active = live && go.activeInHierarchy;
				if (c is MonoBehaviour mb)
				{
					if (active && !mb.m_awoken) { mb.m_awoken = true; Call(mb, "Awake"); active = live && go.activeInHierarchy; }
					bool on = active && mb.enabled && !mb.m_destroyed;
					if (!active) mb.StopAllCoroutines();
					if (on != mb.m_on) { mb.m_on = on; Call(mb, on ? "OnEnable" : "OnDisable"); }
				}
				else if (c is ParticleSystem ps)
				{
					if (active && !ps.m_live && ps.playOnAwake) ps.Play();
					if (!active) ps.Stop();
					ps.m_live = active;
				}
			}
			foreach (Transform ch in t.m_children.ToArray()) SyncTree(ch, live);
		}

		internal static void Destroy(Object obj)
		{
			if (obj != null) s_destroys.Add(obj);
		}

		static void RunDestroys()
		{
			while (s_destroys.Count > 0)
			{
				Object[] list = s_destroys.ToArray();
				s_destroys.Clear();
				foreach (Object o in list)
				{
					if (o.m_destroyed) continue;
					if (o is GameObject go)
					{
						Transform t = go.transform;
						if (t.m_parent != null) t.m_parent.m_children.Remove(t);
						else s_roots.Remove(go);
						Sync(go);
						// No OnDestroy message is sent for a destroyed object or component in this
						// stub, while Unity sends it to each behaviour that had been awakened.
						MarkDestroyed(t);
					}
					else if (o is Component c && !(c is Transform))
					{
						c.m_go.m_comps.Remove(c);
						if (c is MonoBehaviour mb && mb.m_on) { mb.m_on = false; Call(mb, "OnDisable"); }
						c.m_destroyed = true;
					}
				}
			}
		}

		static void MarkDestroyed(Transform t)
		{
			t.m_go.m_destroyed = true;
			foreach (Component c in t.m_go.m_comps) c.m_destroyed = true;
			foreach (Transform ch in t.m_children) MarkDestroyed(ch);
		}

		static MethodInfo Find(Type type, string name, int argc)
		{
			if (s_methods.TryGetValue((type, name, argc), out MethodInfo m)) return m;
			for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (mi.Name == name && mi.GetParameters().Length == argc) { m = mi; break; }
			return s_methods[(type, name, argc)] = m;
		}

		// Calls a method by name, private ones too; like the engine, an exception is logged and play goes on.
		internal static object Call(MonoBehaviour mb, string name, params object[] args)
		{
			MethodInfo m = Find(mb.GetType(), name, args.Length);
			if (m == null) return null;
			try
			{
				return m.Invoke(mb, args);
			}
			catch (TargetInvocationException e)
			{
				Console.Error.WriteLine(e.InnerException);
				return null;
			}
		}

		internal static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			GameObject src = original as GameObject ?? (original as Component).m_go;
			var map = new Dictionary<Object, Object>();
			GameObject copy = Clone(src.transform, map);
			copy.name = src.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
			copy.transform.m_parent = parent;
			if (parent != null) parent.m_children.Add(copy.transform);
			else if (s_scene != null) s_roots.Add(copy);
			Sync(copy);
			return (T)map[original];
		}

		static GameObject Clone(Transform t, Dictionary<Object, Object> map)
		{
			var go = new GameObject(t.m_go.name, t.m_go.m_comps.ConvertAll(c => c.GetType()).ToArray());
			go.tag = t.m_go.tag;
			go.m_active = t.m_go.m_active;
			map[t.m_go] = go;
			for (int i = 0; i < go.m_comps.Count; i++) map[t.m_go.m_comps[i]] = go.m_comps[i];
			foreach (Transform ch in t.m_children)
			{
				Transform copy = Clone(ch, map).transform;
				copy.m_parent = go.transform;
				go.transform.m_children.Add(copy);
			}
			return go;
		}

		// Engine types copy every field; game scripts copy what the engine serializes (public or [SerializeField]).
		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute))) continue;
					if (t.Assembly != s_assembly && (f.IsInitOnly || !f.IsPublic && !f.IsDefined(typeof(SerializeField)))) continue;
					f.SetValue(to, CopyValue(f.GetValue(from), map));
				}
		}

		static object CopyValue(object v, Dictionary<Object, Object> map)
		{
			if (v is Object o) return map.TryGetValue(o, out Object copy) ? copy : o;
			if (v is UnityEventBase e) return e.Copy();
			if (v is Array a)
			{
				var r = (Array)a.Clone();
				for (int i = 0; i < r.Length; i++) r.SetValue(CopyValue(a.GetValue(i), map), i);
				return r;
			}
			if (v is IList l && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				var r = (IList)Activator.CreateInstance(v.GetType());
				foreach (object x in l) r.Add(CopyValue(x, map));
				return r;
			}
			// Other objects, such as instances of [Serializable] classes or dictionaries, are
			// returned as the same reference, so clone and original share them, whereas Unity's
			// Instantiate gives the clone its own copy of serialized class instances and does not
			// copy fields of types it cannot serialize.
			return v;
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		/// <summary>
		/// Before any scene is loaded through Engine.LoadScene, or after Engine.Reset, the name is
		/// null, while Unity always reports the loaded active scene.
		/// </summary>
		public static Scene GetActiveScene() { return new Scene { name = Engine.s_scene }; }
	}
}
