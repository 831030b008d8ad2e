// Stand-in for Unity's UI: UnityEvent, Canvas, Camera, Sprite, RectTransformUtility, EventSystems and the UnityEngine.UI controls.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase
	{
		internal abstract UnityEventBase Copy();
	}

	public class UnityEvent : UnityEventBase
	{
		List<UnityAction> m_calls = new List<UnityAction>();

		public void AddListener(UnityAction call) { m_calls.Add(call); }
		public void RemoveListener(UnityAction call) { m_calls.Remove(call); }
		public void RemoveAllListeners() { m_calls.Clear(); }
		public void Invoke() { foreach (UnityAction call in m_calls.ToArray()) call(); }
		internal override UnityEventBase Copy() { return new UnityEvent { m_calls = new List<UnityAction>(m_calls) }; }
	}

	public class UnityEvent<T0> : UnityEventBase
	{
		List<UnityAction<T0>> m_calls = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) { m_calls.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { m_calls.Remove(call); }
		public void RemoveAllListeners() { m_calls.Clear(); }
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in m_calls.ToArray()) call(arg0); }
		internal override UnityEventBase Copy() { return new UnityEvent<T0> { m_calls = new List<UnityAction<T0>>(m_calls) }; }
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem : Behaviour { }

	public class PointerEventData
	{
		public Vector2 position;
		public PointerEventData(EventSystem eventSystem) { }
	}

	public struct RaycastResult
	{
		public GameObject gameObject;
	}
}

namespace UnityEngine
{
	public class Sprite : Object { }

	public sealed class Canvas : Behaviour
	{
		public float referencePixelsPerUnit = 100;
		public Camera worldCamera;
	}

	// Orthographic: world = position + (screen - screen centre) * 2 * orthographicSize / Screen.height.
	public sealed class Camera : Behaviour
	{
		public float orthographicSize = 5;

		public static Camera main
		{
			get
			{
				foreach (GameObject root in Engine.s_roots)
					foreach (Camera c in root.GetComponentsInChildren<Camera>())
						if (c.enabled && c.gameObject.tag == "MainCamera") return c;
				return null;
			}
		}

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float k = 2 * orthographicSize / Screen.height;
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) * k, c.y + (p.y - Screen.height / 2f) * k, c.z + p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			float k = 2 * orthographicSize / Screen.height;
			Vector3 c = transform.position;
			return new Vector3((p.x - c.x) / k + Screen.width / 2f, (p.y - c.y) / k + Screen.height / 2f, p.z - c.z);
		}

		internal static Vector2 ToWorld(Camera cam, Vector2 screen)
		{
			return cam != null ? (Vector2)cam.ScreenToWorldPoint(screen) : new Vector2(screen.x - Screen.width / 2f, screen.y - Screen.height / 2f);
		}
	}

	public static class RectTransformUtility
	{
		/// <summary>
		/// The camera is treated as orthographic and unrotated, and the rectangle's rotation is
		/// ignored.
		/// </summary>
		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
		{
			return rect.worldRect.Contains(Camera.ToWorld(cam, screenPoint));
		}
	}
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = Color.white;
		public bool raycastTarget = true;

		public RectTransform rectTransform { get { return transform as RectTransform; } }

		/// <summary>
		/// Does nothing, unlike Unity, which fades the graphic's alpha over the duration.
		/// </summary>
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { }
	}

	public class Image : Graphic
	{
		public Sprite sprite;
	}

	public class Text : Graphic
	{
		public string text = "";
	}

	public class Selectable : Behaviour
	{
		public bool interactable = true;

		public bool IsInteractable() { return interactable; }
	}

	public class Button : Selectable
	{
		public UnityEvent onClick = new UnityEvent();
	}

	public class Toggle : Selectable
	{
		bool m_isOn;
		public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

		public bool isOn
		{
			get { return m_isOn; }
			set { if (m_isOn != value) { m_isOn = value; onValueChanged.Invoke(value); } }
		}
	}

	public class Slider : Selectable
	{
		float m_value;
		public UnityEvent<float> onValueChanged = new UnityEvent<float>();

		/// <summary>
		/// The value is always clamped to 0 to 1, the default range of Unity's slider, because this
		/// stub has no minValue or maxValue.
		/// </summary>
		public float value
		{
			get { return m_value; }
			set { value = Mathf.Clamp01(value); if (m_value != value) { m_value = value; onValueChanged.Invoke(value); } }
		}
	}

	public class Dropdown : Selectable
	{
		public class OptionData
		{
			public string text;
			public OptionData(string text) { this.text = text; }
		}

		int m_value;
		public Text captionText;
		public List<OptionData> options = new List<OptionData>();
		public UnityEvent<int> onValueChanged = new UnityEvent<int>();

		public int value
		{
			get { return m_value; }
			set
			{
				value = Math.Max(0, Math.Min(value, options.Count - 1));
				if (m_value == value) return;
				m_value = value;
				if (captionText != null) captionText.text = options[value].text;
				onValueChanged.Invoke(value);
			}
		}
	}

	public class InputField : Selectable
	{
		public string text = "";
	}

	// Returns the active raycast-target Graphics under the point below this object, front-most (last drawn) first.
	public class GraphicRaycaster : Behaviour
	{
		/// <summary>
		/// Only the enabled flag, raycastTarget and the world rectangle are checked, and results
		/// are ordered by hierarchy alone. Unity also sorts by canvas depth and can honour alpha
		/// thresholds and canvas groups.
		/// </summary>
		public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
		{
			Canvas canvas = GetComponent<Canvas>();
			Vector2 p = Camera.ToWorld(canvas != null ? canvas.worldCamera : null, eventData.position);
			Graphic[] all = GetComponentsInChildren<Graphic>();
			for (int i = all.Length - 1; i >= 0; i--)
			{
				Graphic g = all[i];
				if (g.enabled && g.raycastTarget && g.rectTransform != null && g.rectTransform.worldRect.Contains(p))
					resultAppendList.Add(new RaycastResult { gameObject = g.gameObject });
			}
		}
	}
}
