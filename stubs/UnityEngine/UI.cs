// Stand-in for the engine's UI controls (UnityEngine.UI), written from how the scripts call them.
using UnityEngine.Events;

namespace UnityEngine
{
    public class Canvas : Behaviour { }
    public enum TextAnchor { UpperLeft }
}

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.EventSystems;

    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;
        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;
        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = string.Empty;
        public virtual string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
    }

    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, disabledColor;
        public float colorMultiplier, fadeDuration;
        public static ColorBlock defaultColorBlock
        {
            get { return new ColorBlock { normalColor = Color.white, highlightedColor = Color.white, pressedColor = Color.gray, disabledColor = Color.gray, colorMultiplier = 1f, fadeDuration = 0.1f }; }
        }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;
        [SerializeField] ColorBlock m_Colors = ColorBlock.defaultColorBlock;
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public ColorBlock colors { get { return m_Colors; } set { m_Colors = value; } }
        /// <summary>
        /// Only this control's own flag counts here, unlike Unity, which also treats a control as
        /// not interactable under a parent CanvasGroup whose interactable is off.
        /// </summary>
        public bool IsInteractable() { return m_Interactable; }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
        /// <summary>A click reaches the listeners only on an active, interactable button, as a tap would.</summary>
        public void Press()
        {
            if (IsActive() && IsInteractable()) m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleEvent m_OnValueChanged = new ToggleEvent();
        public ToggleEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                // No group is consulted in this stub, so turning one toggle on never turns others
                // off, unlike Unity's Toggle with a ToggleGroup.
                if (m_IsOn == value) return;
                m_IsOn = value;
                m_OnValueChanged.Invoke(value);
            }
        }
    }

    public class ToggleGroup : UIBehaviour
    {
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        [SerializeField] float m_MinValue;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] float m_Value;
        [SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();
        public float minValue { get { return m_MinValue; } set { m_MinValue = value; this.value = m_Value; } }
        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; this.value = m_Value; } }
        public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        /// <summary>The value is kept within its range, and listeners hear only a real change.</summary>
        public float value
        {
            get { return m_Value; }
            set
            {
                var clamped = Mathf.Clamp(value, m_MinValue, m_MaxValue);
                if (m_Value == clamped) return;
                m_Value = clamped;
                m_OnValueChanged.Invoke(clamped);
            }
        }
    }

    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }
        public class SubmitEvent : UnityEvent<string> { }
        [SerializeField] string m_Text = string.Empty;
        [SerializeField] Text m_TextComponent;
        [SerializeField] Graphic m_Placeholder;
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
        public Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; } }
        public Graphic placeholder { get { return m_Placeholder; } set { m_Placeholder = value; } }
        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
        public string text
        {
            get { return m_Text; }
            set
            {
                value = value ?? string.Empty;
                if (m_Text == value) return;
                m_Text = value;
                if (m_TextComponent != null) m_TextComponent.text = value;
                m_OnValueChanged.Invoke(value);
            }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }
        public RectTransform content;
        public RectTransform viewport;
        [SerializeField] Vector2 m_NormalizedPosition = new Vector2(0f, 1f);
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public Vector2 normalizedPosition
        {
            get { return m_NormalizedPosition; }
            // Setting the position only stores it and raises the event in this stub, unlike
            // Unity's ScrollRect, which moves the content to match and reads the value back from
            // where the content is.
            set { m_NormalizedPosition = value; m_OnValueChanged.Invoke(value); }
        }
        public float verticalNormalizedPosition
        {
            get { return m_NormalizedPosition.y; }
            set { normalizedPosition = new Vector2(m_NormalizedPosition.x, value); }
        }
    }

    public class Shadow : UIBehaviour
    {
        [SerializeField] Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);
        public Color effectColor { get { return m_EffectColor; } set { m_EffectColor = value; } }
    }
    public class Outline : Shadow { }
    public class LayoutElement : UIBehaviour
    {
        public float preferredHeight = -1f;
    }
    public abstract class LayoutGroup : UIBehaviour { }
    public class HorizontalLayoutGroup : LayoutGroup { }
    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { FixedColumnCount }
        public Vector2 cellSize = new Vector2(100f, 100f);
        public Constraint constraint = Constraint.FixedColumnCount;
    }

    public static class LayoutUtility
    {
        public static float GetPreferredHeight(RectTransform rect)
        {
            var element = rect.GetComponent<LayoutElement>();
            return element != null && element.preferredHeight >= 0f ? element.preferredHeight : rect.sizeDelta.y;
        }
    }

    public static class LayoutRebuilder
    {
        /// <summary>No text is measured here: a rect with a LayoutElement takes its preferred height.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            var element = layoutRoot.GetComponent<LayoutElement>();
            // Only the root's own LayoutElement is applied here, unlike Unity, which runs the
            // layout groups and content size fitters under the root.
            if (element != null && element.preferredHeight >= 0f) layoutRoot.sizeDelta = new Vector2(layoutRoot.sizeDelta.x, element.preferredHeight);
        }
    }

    /// <summary>The engine's default controls, as its menu creates them: a Button with an Image and a child Text,
    /// an InputField with an Image, a text and a placeholder Text.</summary>
    public static class DefaultControls
    {
        public static GameObject Create(System.Type type, string name)
        {
            var go = new GameObject(name);
            if (type == typeof(Button) || type == typeof(InputField) || type == typeof(Toggle) || type == typeof(Slider)) go.AddComponent<Image>();
            var component = go.AddComponent(type);
            if (component is Button) AddText(go, "Text");
            else if (component is Toggle) AddText(go, "Label");
            else if (component is InputField field)
            {
                field.placeholder = AddText(go, "Placeholder");
                field.textComponent = AddText(go, "Text");
            }
            return go;
        }

        static Text AddText(GameObject parent, string name)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child.AddComponent<Text>();
        }
    }
}
