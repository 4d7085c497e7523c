// Stand-in for the Unity engine: UnityEvents (UnityEngine.Events) and the UI widgets (UnityEngine.UI).
// Nothing is drawn and no layout is computed; the widgets hold their state and fire their events.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    // Listeners are called in order; an exception in one is logged and the others still run.
    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> m_Calls = new List<Delegate>();

        public void RemoveAllListeners() => m_Calls.Clear();

        internal void InvokeAll(Action<Delegate> call)
        {
            foreach (Delegate d in m_Calls.ToArray())
            {
                try
                {
                    call(d);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => m_Calls.Add(call);
        public void RemoveListener(UnityAction call) => m_Calls.Remove(call);
        public void Invoke() => InvokeAll(d => ((UnityAction)d)());
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => m_Calls.Add(call);
        public void RemoveListener(UnityAction<T0> call) => m_Calls.Remove(call);
        public void Invoke(T0 arg0) => InvokeAll(d => ((UnityAction<T0>)d)(arg0));
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        [SerializeField] internal Color m_Color = Color.white;

        public virtual Color color { get => m_Color; set => m_Color = value; }
    }

    public class Text : Graphic
    {
        [SerializeField] internal string m_Text = "";

        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
    }

    public class Image : Graphic
    {
        [SerializeField] internal Sprite m_Sprite;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
    }

    public struct ColorBlock
    {
        Color m_NormalColor;
        Color m_HighlightedColor;
        Color m_PressedColor;
        Color m_DisabledColor;

        public Color normalColor { get => m_NormalColor; set => m_NormalColor = value; }
        public Color highlightedColor { get => m_HighlightedColor; set => m_HighlightedColor = value; }
        public Color pressedColor { get => m_PressedColor; set => m_PressedColor = value; }
        public Color disabledColor { get => m_DisabledColor; set => m_DisabledColor = value; }

        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            m_NormalColor = Color.white,
            m_HighlightedColor = new Color(0.96f, 0.96f, 0.96f, 1f),
            m_PressedColor = new Color(0.78f, 0.78f, 0.78f, 1f),
            m_DisabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f),
        };
    }

    public class Selectable : MonoBehaviour
    {
        [SerializeField] internal bool m_Interactable = true;
        [SerializeField] internal ColorBlock m_Colors = ColorBlock.defaultColorBlock;

        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public ColorBlock colors { get => m_Colors; set => m_Colors = value; }

        /// <summary>
        /// Reads only the interactable flag, whereas Unity also reports false when an enclosing
        /// CanvasGroup blocks interaction.
        /// </summary>
        public virtual bool IsInteractable() => m_Interactable;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] internal ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
    }

    // Setting isOn to a new value fires onValueChanged; in an active group, turning one on turns the others off.
    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField] internal bool m_IsOn;
        [SerializeField] internal ToggleGroup m_Group;
        public ToggleEvent onValueChanged = new ToggleEvent();

        /// <summary>
        /// Plain storage: unlike Unity, setting the group does not turn off the group's other
        /// toggles when this one is on.
        /// </summary>
        public ToggleGroup group { get => m_Group; set => m_Group = value; }

        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value)
                {
                    return;
                }
                m_IsOn = value;
                if (m_Group != null && m_Group.isActiveAndEnabled && isActiveAndEnabled)
                {
                    if (m_IsOn || (!m_Group.m_AllowSwitchOff && !m_Group.AnyTogglesOn()))
                    {
                        m_IsOn = true;
                        m_Group.NotifyToggleOn(this);
                    }
                }
                onValueChanged.Invoke(m_IsOn);
            }
        }
    }

    // Its toggles are the active, enabled Toggles in the scene whose group is this one.
    public class ToggleGroup : MonoBehaviour
    {
        [SerializeField] internal bool m_AllowSwitchOff;

        public bool allowSwitchOff { get => m_AllowSwitchOff; set => m_AllowSwitchOff = value; }

        List<Toggle> Members()
        {
            List<Toggle> list = new List<Toggle>();
            foreach (Toggle t in Engine.ActiveComponents<Toggle>())
            {
                if (t.m_Group == this && t.m_Enabled)
                {
                    list.Add(t);
                }
            }
            return list;
        }

        internal bool AnyTogglesOn() => Members().Exists(t => t.m_IsOn);

        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle t in Members())
            {
                if (t != toggle)
                {
                    t.isOn = false;
                }
            }
        }

        public IEnumerable<Toggle> ActiveToggles() => Members().FindAll(t => t.m_IsOn);
    }

    // value is clamped to minValue..maxValue (and rounded with wholeNumbers); a change fires onValueChanged.
    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField] internal float m_MinValue;
        [SerializeField] internal float m_MaxValue = 1f;
        [SerializeField] internal bool m_WholeNumbers;
        [SerializeField] internal float m_Value;
        [SerializeField] internal SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public float minValue { get => m_MinValue; set { m_MinValue = value; Set(m_Value); } }
        public float maxValue { get => m_MaxValue; set { m_MaxValue = value; Set(m_Value); } }
        public bool wholeNumbers { get => m_WholeNumbers; set { m_WholeNumbers = value; Set(m_Value); } }
        public float value { get => m_Value; set => Set(value); }

        void Set(float input)
        {
            float v = Mathf.Clamp(input, Math.Min(m_MinValue, m_MaxValue), Math.Max(m_MinValue, m_MaxValue));
            if (m_WholeNumbers)
            {
                v = (float)Math.Round(v);
            }
            if (v != m_Value)
            {
                m_Value = v;
                m_OnValueChanged.Invoke(v);
            }
        }
    }

    // Never focused. Setting text to a new value fires onValueChanged; the host may fire onEndEdit.
    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        public class SubmitEvent : UnityEvent<string>
        {
        }

        [SerializeField] internal string m_Text = "";
        [SerializeField] internal OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] internal SubmitEvent m_OnEndEdit = new SubmitEvent();

        public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public SubmitEvent onEndEdit { get => m_OnEndEdit; set => m_OnEndEdit = value; }
        public bool isFocused => false;

        public string text
        {
            get => m_Text;
            set
            {
                // The value is stored unchanged apart from null becoming empty, whereas Unity
                // first trims it to the character limit and filters it by the content type before
                // the change fires.
                string v = value ?? "";
                if (v != m_Text)
                {
                    m_Text = v;
                    m_OnValueChanged.Invoke(v);
                }
            }
        }

        public void DeactivateInputField()
        {
        }
    }

    public abstract class LayoutGroup : MonoBehaviour
    {
        [SerializeField] internal RectOffset m_Padding = new RectOffset();

        public RectOffset padding { get => m_Padding; set => m_Padding = value; }
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint
        {
            Flexible = 0,
            FixedColumnCount = 1,
            FixedRowCount = 2,
        }

        [SerializeField] internal Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField] internal Vector2 m_Spacing = Vector2.zero;
        [SerializeField] internal Constraint m_Constraint = Constraint.Flexible;
        [SerializeField] internal int m_ConstraintCount = 2;

        public Vector2 cellSize { get => m_CellSize; set => m_CellSize = value; }
        public Vector2 spacing { get => m_Spacing; set => m_Spacing = value; }
        public Constraint constraint { get => m_Constraint; set => m_Constraint = value; }
        public int constraintCount { get => m_ConstraintCount; set => m_ConstraintCount = Math.Max(1, value); }
    }
}
