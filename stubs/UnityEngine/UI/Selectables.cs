// Stand-in for the Unity engine's UI controls (not the engine): Selectable, Button, Toggle, ToggleGroup, Slider, Scrollbar, InputField; plain state and their events.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour
    {
        private Graphic m_TargetGraphic;

        public bool interactable { get; set; } = true;

        /// <summary>The graphic set on the control, else the Graphic on its own object.</summary>
        public Graphic targetGraphic
        {
            get
            {
                if (m_TargetGraphic == null) m_TargetGraphic = GetComponent<Graphic>();
                return m_TargetGraphic;
            }
            set => m_TargetGraphic = value;
        }

        public Image image { get => targetGraphic as Image; set => targetGraphic = value; }

        /// <summary>
        /// Only the interactable flag counts here, whereas Unity also needs every parent
        /// CanvasGroup to allow interaction.
        /// </summary>
        public virtual bool IsInteractable() => interactable;

        /// <summary>A left click on an active, interactable control.</summary>
        protected bool AcceptsClick(PointerEventData eventData) =>
            (eventData == null || eventData.button == PointerEventData.InputButton.Left) && IsActive() && IsInteractable();
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (AcceptsClick(eventData)) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        private bool m_IsOn;
        private ToggleGroup m_Group;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        public bool isOn { get => m_IsOn; set => Set(value, true); }


        /// <summary>Joining a group while on switches the group's other toggles off.</summary>
        public ToggleGroup group
        {
            get => m_Group;
            set
            {
                var old = m_Group;
                if (old != null) old.UnregisterToggle(this);
                m_Group = value;
                if (value == null || !IsActive()) return;
                value.RegisterToggle(this);
                if (value != old && m_IsOn) value.NotifyToggleOn(this, true);
            }
        }

        // Non-public: src's ExtensionsMethods finds it by reflection (name "Set", two parameters).
        internal void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (m_Group != null && IsActive())
            {
                // In a group without allowSwitchOff the last toggle on stays on.
                if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this, sendCallback);
                }
            }
            if (sendCallback) onValueChanged.Invoke(m_IsOn);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_Group != null) m_Group.RegisterToggle(this);
        }

        protected override void OnDisable()
        {
            if (m_Group != null) m_Group.UnregisterToggle(this);
            base.OnDisable();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (AcceptsClick(eventData)) isOn = !isOn;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        [NonSerialized] private List<Toggle> toggles;

        private List<Toggle> Toggles => toggles ??= new List<Toggle>();

        public bool allowSwitchOff { get; set; }

        public void RegisterToggle(Toggle toggle)
        {
            if (!Toggles.Contains(toggle)) Toggles.Add(toggle);
        }

        public void UnregisterToggle(Toggle toggle) => Toggles.Remove(toggle);

        public bool AnyTogglesOn() => Toggles.Exists(t => t != null && t.isOn);

        /// <summary>Switches every other registered toggle off.</summary>
        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            foreach (var t in Toggles.ToArray())
            {
                if (t == toggle || t == null) continue;
                t.Set(false, sendCallback);
            }
        }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        private float m_MinValue;
        private float m_MaxValue = 1f;
        private bool m_WholeNumbers;
        private float m_Value;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public float minValue { get => m_MinValue; set { m_MinValue = value; Set(m_Value); } }
        public float maxValue { get => m_MaxValue; set { m_MaxValue = value; Set(m_Value); } }
        public bool wholeNumbers { get => m_WholeNumbers; set { m_WholeNumbers = value; Set(m_Value); } }

        /// <summary>Clamped to [minValue, maxValue], rounded when wholeNumbers; listeners hear each change.</summary>
        public float value { get => m_Value; set => Set(value); }

        private void Set(float input)
        {
            float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (m_WholeNumbers) v = Mathf.Round(v);
            if (v == m_Value) return;
            m_Value = v;
            onValueChanged.Invoke(v);
        }
    }

    public class Scrollbar : Selectable
    {
        [Serializable] public class ScrollEvent : UnityEvent<float> { }

        private float m_Value;
        private float m_Size = 0.2f;

        public ScrollEvent onValueChanged { get; set; } = new ScrollEvent();

        /// <summary>Scroll position from 0 to 1; listeners hear each change.</summary>
        public float value
        {
            get => m_Value;
            set
            {
                float v = Mathf.Clamp01(value);
                if (v == m_Value) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }

        /// <summary>Handle size as a fraction of the track, 0 to 1.</summary>
        public float size { get => m_Size; set => m_Size = Mathf.Clamp01(value); }
    }

    public class InputField : Selectable
    {
        private string m_Text = string.Empty;

        /// <summary>
        /// Only stores the text in this stub, whereas Unity's InputField setter also applies its
        /// limits and sends onValueChanged.
        /// </summary>
        public string text { get => m_Text; set => m_Text = value ?? string.Empty; }
    }
}
