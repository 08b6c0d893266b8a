// Stand-in for UnityEngine.UI (Graphic, Image, Text, Selectable, Button, InputField, Toggle, ToggleGroup, Slider,
// Dropdown, Outline) and UnityEngine.EventSystems.UIBehaviour; events are raised as Unity raises them.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField]
        private Color m_Color = Color.white;
        [SerializeField]
        private bool m_RaycastTarget = true;

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public bool raycastTarget
        {
            get { return m_RaycastTarget; }
            set { m_RaycastTarget = value; }
        }

        public virtual void SetNativeSize()
        {
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        [SerializeField]
        private Sprite m_Sprite;
        [SerializeField]
        private float m_FillAmount = 1f;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Math.Clamp(value, 0f, 1f); }
        }

        // The rect takes the size of the sprite.
        public override void SetNativeSize()
        {
            // Only sizeDelta is set here, from the raw sprite rect, whereas Unity also sets
            // anchorMax to anchorMin and divides the size by the image's pixels per unit.
            RectTransform rt = transform as RectTransform;
            if (m_Sprite != null && rt != null)
                rt.sizeDelta = m_Sprite.rect.size;
        }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField]
        private string m_Text = string.Empty;

        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField]
        private bool m_Interactable = true;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField]
        private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
        }
    }

    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        public class SubmitEvent : UnityEvent<string>
        {
        }

        [SerializeField]
        private string m_Text = string.Empty;
        [SerializeField]
        private Text m_TextComponent;
        [SerializeField]
        private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField]
        private SubmitEvent m_OnEndEdit = new SubmitEvent();

        // Setting the text shows it in the text component and raises onValueChanged when it changed.
        public string text
        {
            get { return m_Text; }
            set
            {
                value = value ?? string.Empty;
                if (value == m_Text)
                    return;
                m_Text = value;
                if (m_TextComponent != null)
                    m_TextComponent.text = value;
                m_OnValueChanged.Invoke(value);
            }
        }

        public Text textComponent
        {
            get { return m_TextComponent; }
            set { m_TextComponent = value; }
        }

        public OnChangeEvent onValueChanged
        {
            get { return m_OnValueChanged; }
        }

        public SubmitEvent onEndEdit
        {
            get { return m_OnEndEdit; }
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        [SerializeField]
        private bool m_AllowSwitchOff;
        internal readonly List<Toggle> m_Toggles = new List<Toggle>();

        public bool allowSwitchOff
        {
            get { return m_AllowSwitchOff; }
            set { m_AllowSwitchOff = value; }
        }

        internal void TurnOthersOff(Toggle on)
        {
            foreach (Toggle t in m_Toggles.ToArray())
                if (t != on)
                    t.isOn = false;
        }

        internal bool AnyOtherOn(Toggle except)
        {
            foreach (Toggle t in m_Toggles)
                if (t != except && t.isOn)
                    return true;
            return false;
        }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField]
        private bool m_IsOn;
        [SerializeField]
        private ToggleGroup m_Group;
        [SerializeField]
        private ToggleEvent m_OnValueChanged = new ToggleEvent();

        public ToggleEvent onValueChanged
        {
            get { return m_OnValueChanged; }
        }

        // Turning a toggle on turns the others of its group off; the last one on in a group that does not allow
        // switching off stays on. onValueChanged is raised when the value changes.
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (value == m_IsOn)
                    return;
                bool grouped = m_Group != null && m_Alive && m_OnEnableCalled && EngineLoop.IndexOf(m_Group.m_Toggles, this) >= 0;
                if (!value && grouped && !m_Group.allowSwitchOff && !m_Group.AnyOtherOn(this))
                    return;
                m_IsOn = value;
                if (value && grouped)
                    m_Group.TurnOthersOff(this);
                m_OnValueChanged.Invoke(value);
            }
        }

        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                if (m_OnEnableCalled)
                    Leave();
                m_Group = value;
                if (m_OnEnableCalled)
                    Join();
            }
        }

        private void Join()
        {
            if (m_Group == null)
                return;
            m_Group.m_Toggles.Add(this);
            if (m_IsOn)
                m_Group.TurnOthersOff(this);
        }

        private void Leave()
        {
            if (m_Group != null)
                EngineLoop.RemoveRef(m_Group.m_Toggles, this);
        }

        private void OnEnable()
        {
            Join();
        }

        private void OnDisable()
        {
            Leave();
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField]
        private float m_MinValue;
        [SerializeField]
        private float m_MaxValue = 1f;
        [SerializeField]
        private bool m_WholeNumbers;
        [SerializeField]
        private float m_Value;
        [SerializeField]
        private SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged
        {
            get { return m_OnValueChanged; }
        }

        public float minValue
        {
            get { return m_MinValue; }
            set
            {
                m_MinValue = value;
                this.value = m_Value;
            }
        }

        public float maxValue
        {
            get { return m_MaxValue; }
            set
            {
                m_MaxValue = value;
                this.value = m_Value;
            }
        }

        public bool wholeNumbers
        {
            get { return m_WholeNumbers; }
            set
            {
                m_WholeNumbers = value;
                this.value = m_Value;
            }
        }

        // Clamped to [minValue, maxValue], rounded with wholeNumbers; onValueChanged is raised on a change.
        public float value
        {
            get { return m_Value; }
            set
            {
                float v = value;
                if (v < m_MinValue)
                    v = m_MinValue;
                else if (v > m_MaxValue)
                    v = m_MaxValue;
                if (m_WholeNumbers)
                    v = (float)Math.Round(v, MidpointRounding.ToEven);
                if (v == m_Value)
                    return;
                m_Value = v;
                m_OnValueChanged.Invoke(v);
            }
        }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text;
            public Sprite image;

            public OptionData()
            {
            }

            public OptionData(string text)
            {
                this.text = text;
            }
        }

        public class DropdownEvent : UnityEvent<int>
        {
        }

        [SerializeField]
        private List<OptionData> m_Options = new List<OptionData>();
        [SerializeField]
        private int m_Value;
        [SerializeField]
        private DropdownEvent m_OnValueChanged = new DropdownEvent();

        public List<OptionData> options
        {
            get { return m_Options; }
            set { m_Options = value; }
        }

        public DropdownEvent onValueChanged
        {
            get { return m_OnValueChanged; }
        }

        // With no options the value cannot change; otherwise it is clamped to an option index.
        public int value
        {
            get { return m_Value; }
            set
            {
                if (value == m_Value || m_Options.Count == 0)
                    return;
                // Unity also refreshes the shown caption and image for the new option, which this
                // stub has none of.
                m_Value = Math.Clamp(value, 0, m_Options.Count - 1);
                m_OnValueChanged.Invoke(m_Value);
            }
        }
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
    }

    /// <summary>
    /// No mesh effect is applied and there is no effectColor or effectDistance, whereas Unity's
    /// Shadow and Outline add shadow or outline geometry to the graphic.
    /// </summary>
    public class Shadow : BaseMeshEffect
    {
    }

    public class Outline : Shadow
    {
    }
}
