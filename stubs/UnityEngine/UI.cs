// Stand-in for Unity 4.6's UI (UnityEngine.UI): the components keep their state and raise their events; nothing is drawn.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        string textValue = "";

        public OnChangeEvent onValueChange { get; set; } = new OnChangeEvent();

        public string text
        {
            get { return textValue; }
            set
            {
                if (textValue != (value ?? ""))
                {
                    textValue = value ?? "";
                    onValueChange.Invoke(textValue);
                }
            }
        }

        /// <summary>
        /// Does nothing in this stub. Unity's InputField moves the caret to the end of the text and
        /// extends the selection when shift is true.
        /// </summary>
        public void MoveTextEnd(bool shift)
        {
        }
    }

    public class ScrollRect : MonoBehaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        public RectTransform content { get; set; }
        public Vector2 velocity { get; set; }
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

        float Range()
        {
            return Mathf.Max(0f, content.sizeDelta.y - ((RectTransform)transform).sizeDelta.y);
        }

        /// <summary>
        /// Only vertical scrolling is modelled: the x part is always 0 here and the setter ignores
        /// value.x, while Unity's ScrollRect also tracks horizontal position.
        /// </summary>
        public Vector2 normalizedPosition
        {
            get { float r = Range(); return new Vector2(0f, r > 0f ? 0.5f - content.localPosition.y / r : 1f); }
            set
            {
                content.localPosition = new Vector3(content.localPosition.x, (0.5f - value.y) * Range(), content.localPosition.z);
                onValueChanged.Invoke(normalizedPosition);
            }
        }

        public float verticalNormalizedPosition
        {
            get { return normalizedPosition.y; }
            set { normalizedPosition = new Vector2(0f, value); }
        }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        public ToggleEvent onValueChanged = new ToggleEvent();
        bool on;
        ToggleGroup toggleGroup;

        public ToggleGroup group
        {
            get { return toggleGroup; }
            set
            {
                if (toggleGroup != null)
                {
                    toggleGroup.toggles.Remove(this);
                }
                toggleGroup = value;
                if (value != null)
                {
                    value.toggles.Add(this);
                    if (on)
                    {
                        value.NotifyToggleOn(this);
                    }
                }
            }
        }

        public bool isOn
        {
            get { return on; }
            set
            {
                if (on == value)
                {
                    return;
                }
                on = value;
                if (toggleGroup != null && (on || (!toggleGroup.allowSwitchOff && !toggleGroup.AnyTogglesOn())))
                {
                    on = true;
                    toggleGroup.NotifyToggleOn(this);
                }
                onValueChanged.Invoke(on);
            }
        }
    }

    public class ToggleGroup : MonoBehaviour
    {
        internal List<Toggle> toggles = new List<Toggle>();

        public bool allowSwitchOff { get; set; }

        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle t in toggles.ToArray())
            {
                if (t != toggle)
                {
                    t.isOn = false;
                }
            }
        }

        internal bool AnyTogglesOn()
        {
            return toggles.Any(t => t.isOn);
        }

        public IEnumerable<Toggle> ActiveToggles()
        {
            return toggles.Where(t => t.isOn);
        }
    }
}
