// Stand-in for Unity's UI and events (UnityEngine.UI, UnityEngine.Events): part of the plain Unity stand-in; nothing is drawn, the components keep their values and call their listeners.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	/// <summary>Runtime listeners only; a clone of its component starts with none.</summary>
	public class UnityEvent
	{
		List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call)
		{
			listeners.Add(call);
		}

		public void RemoveAllListeners()
		{
			listeners.Clear();
		}

		public void Invoke()
		{
			foreach (UnityAction call in listeners.ToArray())
				call();
		}
	}

	public class UnityEvent<T0>
	{
		List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call)
		{
			listeners.Add(call);
		}

		public void RemoveAllListeners()
		{
			listeners.Clear();
		}

		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> call in listeners.ToArray())
				call(arg0);
		}
	}
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = new Color(1f, 1f, 1f, 1f);
	}

	public class Text : Graphic
	{
		public string text = "";
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		public float fillAmount = 1f;
	}

	public class Selectable : Behaviour
	{
		public bool interactable = true;
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent
		{
		}

		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	/// <summary>
	/// Setting isOn calls onValueChanged when the value changes; in a group, turning one on turns the
	/// group's other toggles off, and the last one on can't be turned off unless the group allows it.
	/// </summary>
	public class Toggle : Selectable
	{
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		public ToggleEvent onValueChanged = new ToggleEvent();

		[SerializeField]
		bool m_IsOn;
		[SerializeField]
		ToggleGroup m_Group;

		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				if (value == m_IsOn)
					return;
				m_IsOn = value;
				if (value && m_Group != null)
					m_Group.TurnOthersOff(this);
				onValueChanged.Invoke(value);
			}
		}

		public ToggleGroup group
		{
			get { return m_Group; }
			set
			{
				m_Group = value;
				if (m_Group != null && m_IsOn)
					m_Group.TurnOthersOff(this);
			}
		}
	}

	/// <summary>Keeps at most one of its toggles (those on active objects) on.</summary>
	public class ToggleGroup : Behaviour
	{
		List<Toggle> Members()
		{
			List<Toggle> members = new List<Toggle>();
			foreach (Toggle t in UnityHost.FindAll<Toggle>())
			{
				if (t != null && t.group == this)
					members.Add(t);
			}
			return members;
		}

		internal void TurnOthersOff(Toggle on)
		{
			foreach (Toggle t in Members())
			{
				if (!ReferenceEquals(t, on) && t.isOn)
					t.isOn = false;
			}
		}
	}

	/// <summary>Setting value (kept in 0..1) calls onValueChanged when it changes.</summary>
	public class Scrollbar : Selectable
	{
		public class ScrollEvent : UnityEvent<float>
		{
		}

		public ScrollEvent onValueChanged = new ScrollEvent();

		[SerializeField]
		float m_Value;

		public float value
		{
			get { return m_Value; }
			set
			{
				float v = value < 0f ? 0f : (value > 1f ? 1f : value);
				if (v == m_Value)
					return;
				m_Value = v;
				onValueChanged.Invoke(v);
			}
		}
	}

	/// <summary>The host calls onEndEdit when editing ends.</summary>
	public class InputField : Selectable
	{
		public class SubmitEvent : UnityEvent<string>
		{
		}

		public SubmitEvent onEndEdit = new SubmitEvent();

		[SerializeField]
		string m_Text = "";

		public string text
		{
			get { return m_Text; }
			set { m_Text = value ?? ""; }
		}
	}
}
