// Stands in for UnityEngine.UI: graphics, buttons, toggles, scroll rects and layout groups.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1;
        public void SetNativeSize()
        {
            if (sprite) ((RectTransform)transform).sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
        }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
        public int fontSize { get; set; } = 14;
    }

    public class Button : UIBehaviour, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
        /// <summary>
        /// Every click fires onClick here, whatever the pointer button and whatever the button's
        /// state. Unity's Button only reacts to the left button, and only while it is active and
        /// interactable.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) => onClick.Invoke();
    }

    public class Toggle : UIBehaviour, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        bool m_IsOn;
        ToggleGroup m_Group;

        public ToggleGroup group
        {
            get => m_Group;
            set
            {
                if (m_Group) m_Group.toggles.Remove(this);
                m_Group = value;
                if (!m_Group || !isActiveAndEnabled) return;
                m_Group.toggles.Add(this);
                if (m_IsOn) m_Group.NotifyToggleOn(this);
            }
        }

        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                if (m_Group && m_Group.isActiveAndEnabled && isActiveAndEnabled && (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff)))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this);
                }
                onValueChanged.Invoke(m_IsOn);
            }
        }

        protected virtual void OnEnable() { if (m_Group && !m_Group.toggles.Contains(this)) m_Group.toggles.Add(this); }
        protected virtual void OnDisable() { if (m_Group) m_Group.toggles.Remove(this); }

        /// <summary>
        /// Any click flips the toggle here, whereas Unity's Toggle ignores clicks that are not the
        /// left button or that arrive while it is inactive or not interactable.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) => isOn = !isOn;
    }

    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff { get; set; }
        [NonSerialized] internal List<Toggle> toggles = new();
        internal bool AnyTogglesOn() => toggles.Exists(t => t.isOn);
        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (var t in toggles.ToArray()) if (t != toggle) t.isOn = false;
        }
    }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform content { get; set; }
        internal Vector2 normalizedPosition { get; set; }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : UIBehaviour
    {
        public float spacing { get; set; }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        internal override void Added() => Driver.layouts.Add(this);

        internal void Layout()
        {
            float at = ((RectTransform)transform).sizeDelta.y / 2;
            foreach (Transform k in transform)
            {
                if (!k.go.activeSelf || !(k is RectTransform r)) continue;
                r.anchoredPosition = new Vector2(0, at - r.sizeDelta.y / 2);
                at -= r.sizeDelta.y + spacing;
            }
        }
    }
}
