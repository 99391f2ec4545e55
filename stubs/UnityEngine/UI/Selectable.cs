// Stand-in for UnityEngine.UI selectables (Unity UI): Selectable, Button, Toggle, ToggleGroup, Slider and InputField hold their values and fire their events as Unity does.
using System.Collections.Generic;
using UnityEngine.Events;
namespace UnityEngine.UI
{
	/// <summary>
	/// Selectable, Button, Toggle, ToggleGroup, Slider and InputField keep their values and raise
	/// onValueChanged: a toggle that turns on in a group switches the group's other toggles off,
	/// Slider clamps and rounds its value, and InputField cuts its text to characterLimit.
	/// </summary>
	public struct ColorBlock
	{
		public Color normalColor;
		public Color highlightedColor;
		public Color pressedColor;
		public Color disabledColor;
		public float colorMultiplier;
	}
	public struct SpriteState
	{
		public Sprite pressedSprite;
	}
	public class Selectable : EventSystems.UIBehaviour
	{
		public bool interactable { get; set; } = true;
		public ColorBlock colors { get; set; } = new ColorBlock { normalColor = Color.white, highlightedColor = new Color(0.9607843f, 0.9607843f, 0.9607843f, 1f), pressedColor = new Color(0.784313738f, 0.784313738f, 0.784313738f, 1f), disabledColor = new Color(0.784313738f, 0.784313738f, 0.784313738f, 0.5019608f), colorMultiplier = 1f };
		public SpriteState spriteState { get; set; }
		public virtual void Select()
		{
			if (EventSystems.EventSystem.current != null) EventSystems.EventSystem.current.SetSelectedGameObject(gameObject);
		}
	}
	public class Button : Selectable
	{
		/// <summary>
		/// Nothing here handles pointer or submit events, so onClick fires only when code invokes
		/// it; in Unity a click raises it.
		/// </summary>
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
	}
	public class Toggle : Selectable
	{
		public class ToggleEvent : UnityEvent<bool> { }
		bool _isOn;
		ToggleGroup _group;
		public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
		public ToggleGroup group
		{
			get { return _group; }
			set
			{
				if (_group != null) _group.UnregisterToggle(this);
				_group = value;
				if (_group != null) { _group.RegisterToggle(this); if (_isOn) _group.NotifyToggleOn(this); }
			}
		}
		public bool isOn
		{
			get { return _isOn; }
			set
			{
				if (_isOn == value) return;
				_isOn = value;
				if (_group != null && IsActive() && (_isOn || (!_group.AnyOtherOn(this) && !_group.allowSwitchOff)))
				{
					_isOn = true;
					_group.NotifyToggleOn(this);
				}
				onValueChanged.Invoke(_isOn);
			}
		}
	}
	public class ToggleGroup : EventSystems.UIBehaviour
	{
		readonly List<Toggle> _toggles = new List<Toggle>();
		public bool allowSwitchOff { get; set; }
		internal void RegisterToggle(Toggle toggle) { if (!_toggles.Contains(toggle)) _toggles.Add(toggle); }
		internal void UnregisterToggle(Toggle toggle) { _toggles.Remove(toggle); }
		internal void NotifyToggleOn(Toggle toggle)
		{
			foreach (Toggle t in _toggles.ToArray()) if (t != toggle) t.isOn = false;
		}
		internal bool AnyOtherOn(Toggle toggle) { return _toggles.Exists(t => t != toggle && t.isOn); }
	}
	public class Slider : Selectable
	{
		public class SliderEvent : UnityEvent<float> { }
		float _value;
		float _minValue;
		float _maxValue = 1f;
		bool _wholeNumbers;
		public SliderEvent onValueChanged { get; set; } = new SliderEvent();
		public RectTransform fillRect { get; set; }
		public float minValue { get { return _minValue; } set { _minValue = value; Set(_value, true); } }
		public float maxValue { get { return _maxValue; } set { _maxValue = value; Set(_value, true); } }
		public bool wholeNumbers { get { return _wholeNumbers; } set { _wholeNumbers = value; Set(_value, true); } }
		public float value { get { return _wholeNumbers ? Mathf.Round(_value) : _value; } set { Set(value, true); } }
		public float normalizedValue
		{
			get { return Mathf.Approximately(_minValue, _maxValue) ? 0f : Mathf.InverseLerp(_minValue, _maxValue, value); }
			set { this.value = Mathf.Lerp(_minValue, _maxValue, value); }
		}
		void Set(float input, bool sendCallback)
		{
			float v = Mathf.Clamp(input, Mathf.Min(_minValue, _maxValue), Mathf.Max(_minValue, _maxValue));
			if (_wholeNumbers) v = Mathf.Round(v);
			if (_value == v) return;
			_value = v;
			if (sendCallback) onValueChanged.Invoke(v);
		}
	}
	public class InputField : Selectable
	{
		public class SubmitEvent : UnityEvent<string> { }
		public class OnChangeEvent : UnityEvent<string> { }
		string _text = "";
		public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
		public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
		public int characterLimit { get; set; }
		public string text
		{
			get { return _text; }
			set
			{
				string v = value ?? "";
				if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
				if (_text == v) return;
				_text = v;
				onValueChanged.Invoke(v);
			}
		}
	}
}
