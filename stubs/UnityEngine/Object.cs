// Stand-in for Unity's Object, GameObject, Component, Behaviour, Transform and RectTransform: a plain object tree.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] internal bool m_destroyed;
		string m_name;

		public virtual string name { get { return m_name; } set { m_name = value; } }

		public static bool operator ==(Object a, Object b)
		{
			bool an = a is null || a.m_destroyed, bn = b is null || b.m_destroyed;
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return base.GetHashCode(); }
		/// <summary>
		/// Returns only the name, while Unity's ToString also appends the type in parentheses.
		/// </summary>
		public override string ToString() { return name; }

		public static T Instantiate<T>(T original, Transform parent) where T : Object { return Engine.Instantiate(original, parent); }
		public static void Destroy(Object obj) { Engine.Destroy(obj); }
	}

	public sealed class GameObject : Object
	{
		public string tag = "Untagged";
		internal readonly List<Component> m_comps = new List<Component>();
		internal bool m_active = true;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			Attach(new Transform());
			foreach (Type t in components) AddComponent(t);
		}

		public Transform transform { get { return (Transform)m_comps[0]; } }
		public bool activeSelf { get { return m_active; } }
		public bool activeInHierarchy
		{
			get { return m_active && (transform.m_parent == null || transform.m_parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (m_active == value) return;
			m_active = value;
			Engine.Sync(this);
		}

		internal void Attach(Component c)
		{
			c.m_go = this;
			m_comps.Add(c);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type);
			if (c is Transform t)
			{
				var old = transform;
				t.m_go = this;
				t.m_parent = old.m_parent;
				t.m_children = old.m_children;
				t.localPosition = old.localPosition;
				t.localScale = old.localScale;
				t.localEulerAngles = old.localEulerAngles;
				foreach (Transform ch in t.m_children) ch.m_parent = t;
				if (t.m_parent != null) t.m_parent.m_children[t.m_parent.m_children.IndexOf(old)] = t;
				m_comps[0] = t;
				return t;
			}
			Attach(c);
			Engine.Sync(this);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_comps) if (c is T r && !c.m_destroyed) return r;
			return default(T);
		}
		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (Component c in m_comps) if (c is T r && !c.m_destroyed) list.Add(r);
			return list.ToArray();
		}
		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			Collect(transform, list, includeInactive);
			return list.ToArray();
		}
		static void Collect<T>(Transform t, List<T> list, bool includeInactive)
		{
			if (!includeInactive && !t.gameObject.activeInHierarchy) return;
			foreach (Component c in t.gameObject.m_comps) if (c is T r && !c.m_destroyed) list.Add(r);
			foreach (Transform ch in t.m_children) Collect(ch, list, includeInactive);
		}

		public void SendMessage(string methodName, object value)
		{
			foreach (Component c in m_comps.ToArray())
				if (c is MonoBehaviour mb && !mb.m_destroyed) Engine.Call(mb, methodName, value);
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject m_go;

		public GameObject gameObject { get { return m_go; } }
		public Transform transform { get { return m_go.transform; } }
		public override string name { get { return m_go.name; } set { m_go.name = value; } }

		public T GetComponent<T>() { return m_go.GetComponent<T>(); }
		public T[] GetComponents<T>() { return m_go.GetComponents<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return m_go.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return m_go.GetComponentsInChildren<T>(); }
	}

	public class Behaviour : Component
	{
		bool m_enabled = true;

		public bool enabled
		{
			get { return m_enabled; }
			set { if (m_enabled != value) { m_enabled = value; if (this is MonoBehaviour) Engine.Sync(m_go); } }
		}
		public bool isActiveAndEnabled { get { return m_enabled && m_go.activeInHierarchy; } }
	}

	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Transform m_parent;
		[NonSerialized] internal List<Transform> m_children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Vector3 localScale { get; set; } = Vector3.one;
		public Vector3 localEulerAngles { get; set; }

		public Transform parent { get { return m_parent; } }
		public int childCount { get { return m_children.Count; } }
		public Transform GetChild(int index) { return m_children[index]; }

		/// <summary>
		/// Only the world position is kept when worldPositionStays is true; Unity also keeps world
		/// rotation and scale.
		/// </summary>
		public void SetParent(Transform p, bool worldPositionStays = true)
		{
			Vector3 pos = position;
			bool wasLive = Engine.IsLive(m_go);
			if (m_parent != null) m_parent.m_children.Remove(this);
			else Engine.s_roots.Remove(m_go);
			m_parent = p;
			if (p != null) p.m_children.Add(this);
			else if (wasLive) Engine.s_roots.Add(m_go);
			if (worldPositionStays) position = pos;
			Engine.Sync(m_go);
		}

		/// <summary>
		/// A root object is left where it is here, whereas Unity moves it to the end of the scene's
		/// root order.
		/// </summary>
		public void SetAsLastSibling()
		{
			List<Transform> list = m_parent != null ? m_parent.m_children : null;
			if (list == null) return;
			list.Remove(this);
			list.Add(this);
		}

		public bool IsChildOf(Transform p)
		{
			for (Transform t = this; t != null; t = t.m_parent) if (t == p) return true;
			return false;
		}

		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				Transform found = null;
				foreach (Transform ch in t.m_children) if (ch.name == part) { found = ch; break; }
				if (found == null) return null;
				t = found;
			}
			return t;
		}

		public Vector3 lossyScale
		{
			get { return m_parent == null ? localScale : Vector3.Scale(m_parent.lossyScale, localScale); }
		}

		/// <summary>
		/// Parent rotation is ignored here, so a child's world position is the parent position plus
		/// its local position scaled by lossyScale; Unity also rotates that offset.
		/// </summary>
		public Vector3 position
		{
			get { return m_parent == null ? localPosition : m_parent.TransformPoint(localPosition); }
			set { localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}

		public Vector3 TransformPoint(Vector3 p) { return position + Vector3.Scale(lossyScale, p); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 d = p - position, s = lossyScale;
			return new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
		}

		/// <summary>
		/// World angles are the sum of the parent and local Euler angles, which matches Unity's
		/// quaternion composition only for rotations about a single axis.
		/// </summary>
		public Vector3 eulerAngles
		{
			get { return m_parent == null ? localEulerAngles : m_parent.eulerAngles + localEulerAngles; }
			set { localEulerAngles = m_parent == null ? value : value - m_parent.eulerAngles; }
		}
		public Quaternion rotation
		{
			get { return Quaternion.Euler(eulerAngles); }
			set { eulerAngles = value.eulerAngles; }
		}

		public IEnumerator GetEnumerator() { return m_children.ToArray().GetEnumerator(); }
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta;
		public Vector2 pivot = new Vector2(0.5f, 0.5f);

		/// <summary>
		/// Size comes from sizeDelta alone, as in Unity only when the anchors coincide; here the
		/// anchors are not taken into account.
		/// </summary>
		public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }

		internal Rect worldRect
		{
			get
			{
				Vector3 p = position, s = lossyScale;
				Rect r = rect;
				float x0 = p.x + r.x * s.x, x1 = p.x + r.xMax * s.x, y0 = p.y + r.y * s.y, y1 = p.y + r.yMax * s.y;
				return Rect.MinMaxRect(Math.Min(x0, x1), Math.Min(y0, y1), Math.Max(x0, x1), Math.Max(y0, y1));
			}
		}
	}
}
