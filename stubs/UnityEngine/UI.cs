// Part of the stand-in for Unity: UnityEvent, the UI controls and graphics, and PointerEventData.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	/// <summary>
	/// Listeners added while a layout builder runs stand for the editor's persistent calls: Instantiate copies
	/// them (retargeted into the clone) and RemoveAllListeners keeps them. Others are runtime listeners.
	/// A listener whose target object was destroyed is skipped.
	/// </summary>
	[Serializable]
	public abstract class UnityEventBase
	{
		internal List<KeyValuePair<Delegate, bool>> calls = new List<KeyValuePair<Delegate, bool>>();

		protected void Add(Delegate d) { if (d != null) calls.Add(new KeyValuePair<Delegate, bool>(d, Engine.building)); }

		protected IEnumerable<Delegate> Listeners()
		{
			return calls.Where(c => c.Value).Concat(calls.Where(c => !c.Value)).Select(c => c.Key)
				.Where(d => !(d.Target is Object o) || o).ToArray();
		}

		internal UnityEventBase CloneWith(Func<Delegate, Delegate> remap)
		{
			var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
			copy.calls = calls.Where(c => c.Value).Select(c => new KeyValuePair<Delegate, bool>(remap(c.Key), true)).ToList();
			return copy;
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { Add(call); }
		public void Invoke() { foreach (UnityAction d in Listeners()) d(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { Add(call); }
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> d in Listeners()) d(arg0); }
	}
}

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}

	public class EventSystem : UIBehaviour { }
	public class BaseEventData { public BaseEventData(EventSystem eventSystem) { } }
	public class PointerEventData : BaseEventData { public PointerEventData(EventSystem eventSystem) : base(eventSystem) { } }
	public interface IEventSystemHandler { }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;

	[RequireComponent(typeof(RectTransform))]
	public class Graphic : UIBehaviour
	{
		[SerializeField] Color m_Color = Color.white;
		[SerializeField] bool m_RaycastTarget = true;
		public virtual Color color { get { return m_Color; } set { m_Color = value; } }
		public bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}

	public class MaskableGraphic : Graphic { }

	/// <summary>Measured, not drawn: each visible character (rich-text tags left out) is fontSize/2 wide.</summary>
	public class Text : MaskableGraphic
	{
		[SerializeField] string m_Text = "";
		public int fontSize = 14;
		public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
		public virtual float preferredWidth
		{
			get { return Regex.Replace(m_Text, "</?(b|i|color|size)(=[^>]*)?>", "").Split('\n').Max(l => l.Length) * fontSize * 0.5f; }
		}
	}

	public class Image : MaskableGraphic
	{
		[SerializeField] Sprite m_Sprite;
		[SerializeField] float m_FillAmount = 1f;
		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
	}

	public static class LayoutUtility
	{
		public static float GetPreferredWidth(RectTransform rect) { Text t = rect.GetComponent<Text>(); return t != null ? t.preferredWidth : 0f; }
	}

	[Serializable]
	public struct ColorBlock
	{
		public Color normalColor, pressedColor;
		internal static ColorBlock defaultColorBlock { get { return new ColorBlock { normalColor = Color.white, pressedColor = new Color(0.78f, 0.78f, 0.78f) }; } }
	}

	/// <summary>Interactable when its own flag and every CanvasGroup above it allow it.</summary>
	[RequireComponent(typeof(RectTransform))]
	public class Selectable : UIBehaviour
	{
		[SerializeField] bool m_Interactable = true;
		[SerializeField] ColorBlock m_Colors = ColorBlock.defaultColorBlock;
		[SerializeField] Graphic m_TargetGraphic;

		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
		public ColorBlock colors { get { return m_Colors; } }
		public Image image { get { return (m_TargetGraphic ?? (m_TargetGraphic = GetComponent<Graphic>())) as Image; } }

		public virtual bool IsInteractable()
		{
			if (!m_Interactable) return false;
			for (Transform t = transform; t != null; t = t.parent)
				foreach (CanvasGroup g in t.GetComponents<CanvasGroup>()) if (!g.interactable) return false;
			return true;
		}
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get { return m_OnClick; } }

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (IsActive() && IsInteractable()) m_OnClick.Invoke();
		}
	}

	/// <summary>Among toggles sharing a group, turning one on turns the others off; without allowSwitchOff the last one stays on.</summary>
	public class ToggleGroup : UIBehaviour
	{
		public bool allowSwitchOff;
		internal IEnumerable<Toggle> Toggles() { return Engine.Objects().SelectMany(g => g.comps.OfType<Toggle>()).Where(t => t.group == this); }
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }
		[SerializeField] bool m_IsOn;
		[SerializeField] ToggleGroup m_Group;
		public ToggleEvent onValueChanged = new ToggleEvent();

		public ToggleGroup group { get { return m_Group; } set { m_Group = value; } }
		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				if (m_IsOn == value) return;
				if (!value && m_Group != null && !m_Group.allowSwitchOff && !m_Group.Toggles().Any(t => t != this && t.m_IsOn)) return;
				m_IsOn = value;
				if (value && m_Group != null) foreach (Toggle t in m_Group.Toggles().Where(t => t != this).ToList()) t.isOn = false;
				onValueChanged.Invoke(m_IsOn);
			}
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (IsActive() && IsInteractable()) isOn = !isOn;
		}
	}

	public class Slider : Selectable
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }
		[SerializeField] float m_Value;
		[SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();

		public SliderEvent onValueChanged { get { return m_OnValueChanged; } }
		public float value
		{
			get { return m_Value; }
			set
			{
				float v = Mathf.Clamp01(value);
				if (v == m_Value) return;
				m_Value = v;
				m_OnValueChanged.Invoke(v);
			}
		}
	}
}
