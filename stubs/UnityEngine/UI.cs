// Stand-in for Unity's events, UI components and event system with a gaze pointer.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase
	{
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		readonly List<UnityAction> calls = new List<UnityAction>();

		public void AddListener(UnityAction call) => calls.Add(call);
		public void RemoveListener(UnityAction call) => calls.Remove(call);

		public void Invoke()
		{
			foreach (UnityAction call in calls.ToArray())
				call();
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) => calls.Add(call);

		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> call in calls.ToArray())
				call(arg0);
		}
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;

	public class Image : Behaviour
	{
		public Sprite sprite;
		public Color color = Color.white;
		public float fillAmount = 1f;
	}

	public class Text : Behaviour
	{
		public string text = "";
	}

	public class Slider : Behaviour
	{
		[SerializeField] private float m_Value;

		public float value
		{
			get { return m_Value; }
			// This stub always clamps to 0..1 and raises no event. Unity clamps to
			// minValue..maxValue, which default to 0..1, and it invokes onValueChanged.
			set { m_Value = Mathf.Clamp01(value); }
		}
	}

	public class GridLayoutGroup : Behaviour
	{
		public int constraintCount;
		public TextAnchor childAlignment;
	}

	public class Button : Behaviour
	{
		public UnityEvent onClick = new UnityEvent();
	}

	public class GraphicRaycaster : Behaviour
	{
	}
}

namespace UnityEngine.EventSystems
{
	using UnityEngine.Events;

	public enum EventTriggerType
	{
		PointerEnter,
		PointerExit
	}

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem)
		{
		}
	}

	public class EventTrigger : MonoBehaviour
	{
		[Serializable]
		public class TriggerEvent : UnityEvent<BaseEventData>
		{
		}

		[Serializable]
		public class Entry
		{
			public EventTriggerType eventID;
			public TriggerEvent callback = new TriggerEvent();
		}

		public List<Entry> triggers = new List<Entry>();

		internal void Send(EventTriggerType type, BaseEventData data)
		{
			foreach (Entry e in triggers.ToArray())
				if (e.eventID == type)
					e.callback.Invoke(data);
		}
	}

	public class EventSystem : MonoBehaviour
	{
		EventTrigger current;

		/// <summary>
		/// Pointer enter and exit here come only from a 100-unit physics ray along the main
		/// camera's forward axis. Unity uses input modules and raycasters instead.
		/// </summary>
		void Update()
		{
			Camera cam = Camera.main;
			EventTrigger target = null;
			if (cam != null && Physics.Raycast(cam.transform.position, cam.transform.forward, out RaycastHit hit, 100f))
				target = hit.collider.GetComponentInParent<EventTrigger>();
			if (target == current)
				return;
			if (current)
				current.Send(EventTriggerType.PointerExit, new BaseEventData(this));
			current = target;
			if (target)
				target.Send(EventTriggerType.PointerEnter, new BaseEventData(this));
		}
	}
}
