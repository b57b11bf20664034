// Stand-in for Unity's UnityEngine.UI package (uGUI: graphics, controls, grid layout, RectMask2D)
// and its UIBehaviour base: own plain code so the project's scripts run outside Unity. Nothing is
// drawn; the components keep what a player would see (sprite, colour, text, control values).
// Taps and drags reach the controls through UIDispatch (EventSystems.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() => isActiveAndEnabled;
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;
        public virtual Color color { get => m_Color; set => m_Color = value; }
        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }

        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Type m_Type = Type.Simple;
        [SerializeField] private bool m_PreserveAspect;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Type type { get => m_Type; set => m_Type = value; }
        public bool preserveAspect { get => m_PreserveAspect; set => m_PreserveAspect = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }

    /// <summary>The legacy UI text.</summary>
    public class Text : MaskableGraphic
    {
        [SerializeField] private string m_Text = "";
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
    }

    /// <summary>Clips the raycasts of the objects under it to its rect.</summary>
    public class RectMask2D : UIBehaviour { }

    /// <summary>Only ignoreLayout: a child with it on is left out of its parent's layout group.</summary>
    public class LayoutElement : UIBehaviour
    {
        [SerializeField] private bool m_IgnoreLayout;
        public bool ignoreLayout { get => m_IgnoreLayout; set => m_IgnoreLayout = value; }
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField] private bool m_Interactable = true;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }

        /// <summary>Interactable itself and no CanvasGroup on it or above it says otherwise.</summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            // Unlike Unity, a CanvasGroup with ignoreParentGroups set does not stop this walk up
            // the parents, so a non-interactable group above it still blocks.
            for (var t = transform; t != null; t = t.parent)
                foreach (var g in t.GetComponents<CanvasGroup>())
                    if (g.enabled && !g.interactable) return false;
            return true;
        }

        /// <summary>
        /// Both handlers are empty in this stub, so a press changes no selection or colour
        /// transition, unlike Unity's Selectable.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        /// <summary>
        /// This stub clicks on any pointer button, while Unity's Button answers only the left one.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] private ToggleGroup m_Group;
        [SerializeField] private bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();

        /// <summary>
        /// Unlike Unity, setting a group registers nothing with it, and ToggleGroup finds its
        /// toggles by searching the scene each time.
        /// </summary>
        public ToggleGroup group
        {
            get => m_Group;
            set
            {
                m_Group = value;
                if (m_Group != null && m_IsOn && IsActive()) m_Group.NotifyToggleOn(this);
            }
        }

        public bool isOn { get => m_IsOn; set => Set(value); }

        private void Set(bool value)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            // In a group that must keep one toggle on, the last one on stays on.
            if (m_Group != null && m_Group.isActiveAndEnabled && IsActive()
                && (m_IsOn || !m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
            {
                m_IsOn = true;
                m_Group.NotifyToggleOn(this);
            }
            onValueChanged.Invoke(m_IsOn);
        }

        /// <summary>
        /// As with Button, any pointer button toggles here, where Unity reacts only to the left
        /// one.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }
    }

    /// <summary>Its toggles are the active, enabled ones whose group is this.</summary>
    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] private bool m_AllowSwitchOff;
        public bool allowSwitchOff { get => m_AllowSwitchOff; set => m_AllowSwitchOff = value; }

        private IEnumerable<Toggle> Toggles() => FindObjectsOfType<Toggle>().Where(t => t.group == this);

        /// <summary>
        /// Unity throws when the toggle is not in this group, while this stub turns the others off
        /// without that check.
        /// </summary>
        public void NotifyToggleOn(Toggle toggle)
        {
            foreach (var t in Toggles().ToList())
                if (t != toggle) t.isOn = false;
        }

        public bool AnyTogglesOn() => Toggles().Any(t => t.isOn);
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        [SerializeField] private float m_Value;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        public float value { get => m_Value; set => Set(value, true); }
        public SliderEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        private void Set(float input, bool sendCallback)
        {
            // The range is fixed at 0 to 1 in this stub, whereas Unity's Slider clamps to its
            // minValue and maxValue and can round to whole numbers.
            float v = Mathf.Clamp01(input);
            if (m_Value == v) return;
            m_Value = v;
            if (sendCallback) m_OnValueChanged.Invoke(v);
        }
    }

    /// <summary>The legacy dropdown: value picks one of options.</summary>
    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] private string m_Text;
            public OptionData() { }
            public OptionData(string text) { m_Text = text; }
            public string text { get => m_Text; set => m_Text = value; }
        }

        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] private List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] private int m_Value;
        [SerializeField] private DropdownEvent m_OnValueChanged = new DropdownEvent();

        public List<OptionData> options { get => m_Options; set => m_Options = value; }
        public DropdownEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public int value { get => m_Value; set => Set(value, true); }

        /// <summary>Nothing happens for the current value or with no options; else clamped to the options.</summary>
        private void Set(int input, bool sendCallback)
        {
            if (input == m_Value || m_Options.Count == 0) return;
            m_Value = Mathf.Clamp(input, 0, m_Options.Count - 1);
            if (sendCallback) m_OnValueChanged.Invoke(m_Value);
        }
    }

    /// <summary>
    /// Unity rebuilds a layout only after it is marked dirty, not every frame as this stub does.
    /// </summary>
    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        [SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;
        public RectOffset padding { get => m_Padding; set => m_Padding = value; }
        public TextAnchor childAlignment { get => m_ChildAlignment; set => m_ChildAlignment = value; }

        protected RectTransform rectTransform => (RectTransform)transform;
        protected List<RectTransform> rectChildren
            => transform.Cast<Transform>().Where(t => t.gameObject.activeSelf && !(t.GetComponent<LayoutElement>() is LayoutElement l && l.enabled && l.ignoreLayout)).Cast<RectTransform>().ToList();

        /// <summary>The layout is recomputed each frame while the group is enabled.</summary>
        protected virtual void LateUpdate() => SetLayout();
        public abstract void SetLayout();

        /// <summary>Where content of the given size starts along an axis, from the left or top edge.</summary>
        protected float GetStartOffset(int axis, float requiredSpaceWithoutPadding)
        {
            var size = rectTransform.rect.size;
            float available = axis == 0 ? size.x : size.y;
            float required = requiredSpaceWithoutPadding + (axis == 0 ? m_Padding.horizontal : m_Padding.vertical);
            float alignment = axis == 0 ? (int)m_ChildAlignment % 3 * 0.5f : (int)m_ChildAlignment / 3 * 0.5f;
            return (axis == 0 ? m_Padding.left : m_Padding.top) + (available - required) * alignment;
        }

        /// <summary>Places a child with its edge `pos` from the left (axis 0) or top (axis 1) edge
        /// and the given size. The stand-in's anchoredPosition is from the parent's pivot, so the
        /// child's anchors are centred.</summary>
        protected void SetChildAlongAxis(RectTransform child, int axis, float pos, float size)
        {
            var r = rectTransform.rect;
            child.anchorMin = child.anchorMax = new Vector2(0.5f, 0.5f);
            var sd = child.sizeDelta;
            var ap = child.anchoredPosition;
            if (axis == 0) { sd.x = size; ap.x = r.xMin + pos + size * child.pivot.x; }
            else { sd.y = size; ap.y = r.yMax - pos - size * (1f - child.pivot.y); }
            child.sizeDelta = sd;
            child.anchoredPosition = ap;
        }
    }

    /// <summary>Lays its active children out in a grid of cellSize cells.</summary>
    public class GridLayoutGroup : LayoutGroup
    {
        public enum Corner { UpperLeft = 0, UpperRight = 1, LowerLeft = 2, LowerRight = 3 }
        public enum Axis { Horizontal = 0, Vertical = 1 }
        public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }

        [SerializeField] private Corner m_StartCorner = Corner.UpperLeft;
        [SerializeField] private Axis m_StartAxis = Axis.Horizontal;
        [SerializeField] private Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField] private Vector2 m_Spacing = Vector2.zero;
        [SerializeField] private Constraint m_Constraint = Constraint.Flexible;
        [SerializeField] private int m_ConstraintCount = 2;

        public Corner startCorner { get => m_StartCorner; set => m_StartCorner = value; }
        public Axis startAxis { get => m_StartAxis; set => m_StartAxis = value; }
        public Vector2 cellSize { get => m_CellSize; set => m_CellSize = value; }
        public Vector2 spacing { get => m_Spacing; set => m_Spacing = value; }
        public Constraint constraint { get => m_Constraint; set => m_Constraint = value; }
        public int constraintCount { get => m_ConstraintCount; set => m_ConstraintCount = Math.Max(1, value); }

        public override void SetLayout()
        {
            var children = rectChildren;
            int n = children.Count;
            if (n == 0) return;
            var size = rectTransform.rect.size;

            int countX = 1, countY = 1;
            if (m_Constraint == Constraint.FixedColumnCount)
            {
                countX = m_ConstraintCount;
                if (n > countX) countY = (n + countX - 1) / countX;
            }
            else if (m_Constraint == Constraint.FixedRowCount)
            {
                countY = m_ConstraintCount;
                if (n > countY) countX = (n + countY - 1) / countY;
            }
            else
            {
                countX = m_CellSize.x + m_Spacing.x <= 0 ? int.MaxValue
                    : Math.Max(1, Mathf.FloorToInt((size.x - m_Padding.horizontal + m_Spacing.x + 0.001f) / (m_CellSize.x + m_Spacing.x)));
                countY = m_CellSize.y + m_Spacing.y <= 0 ? int.MaxValue
                    : Math.Max(1, Mathf.FloorToInt((size.y - m_Padding.vertical + m_Spacing.y + 0.001f) / (m_CellSize.y + m_Spacing.y)));
            }

            int perLine, actualX, actualY;
            if (m_StartAxis == Axis.Horizontal)
            {
                perLine = countX;
                actualX = Mathf.Clamp(countX, 1, n);
                actualY = Mathf.Clamp(countY, 1, Mathf.CeilToInt(n / (float)perLine));
            }
            else
            {
                perLine = countY;
                actualY = Mathf.Clamp(countY, 1, n);
                actualX = Mathf.Clamp(countX, 1, Mathf.CeilToInt(n / (float)perLine));
            }

            float startX = GetStartOffset(0, actualX * m_CellSize.x + (actualX - 1) * m_Spacing.x);
            float startY = GetStartOffset(1, actualY * m_CellSize.y + (actualY - 1) * m_Spacing.y);
            for (int i = 0; i < n; i++)
            {
                int x = m_StartAxis == Axis.Horizontal ? i % perLine : i / perLine;
                int y = m_StartAxis == Axis.Horizontal ? i / perLine : i % perLine;
                if ((int)m_StartCorner % 2 == 1) x = actualX - 1 - x;
                if ((int)m_StartCorner / 2 == 1) y = actualY - 1 - y;
                SetChildAlongAxis(children[i], 0, startX + (m_CellSize.x + m_Spacing.x) * x, m_CellSize.x);
                SetChildAlongAxis(children[i], 1, startY + (m_CellSize.y + m_Spacing.y) * y, m_CellSize.y);
            }
        }
    }
}
