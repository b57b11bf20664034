// Stand-in for Unity's TextMeshPro package (TMPro: TMP_Text, TextMeshProUGUI, TMP_FontAsset,
// TMP_Dropdown): own plain code so the project's scripts run outside Unity. Nothing
// is drawn; a text keeps its string, colour, size and font for the host's dump.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject { }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        [SerializeField] protected TMP_FontAsset m_fontAsset;

        public virtual string text { get => m_text; set => m_text = value ?? ""; }
        public TMP_FontAsset font { get => m_fontAsset; set => m_fontAsset = value; }
    }

    /// <summary>A text on a canvas.</summary>
    public class TextMeshProUGUI : TMP_Text { }

    /// <summary>
    /// value picks one of options. With a placeholder set, value
    /// may also be -1 (nothing chosen: the placeholder shows); without one it stays within the
    /// options.
    /// </summary>
    public class TMP_Dropdown : Selectable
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

        [SerializeField] private Graphic m_Placeholder;
        [SerializeField] private List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] private int m_Value;
        [SerializeField] private DropdownEvent m_OnValueChanged = new DropdownEvent();

        public Graphic placeholder { get => m_Placeholder; set { m_Placeholder = value; RefreshShownValue(); } }
        public List<OptionData> options { get => m_Options; set { m_Options = value; RefreshShownValue(); } }
        public DropdownEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public int value { get => m_Value; set => Set(value, true); }

        /// <summary>Nothing happens for the current value or with no options; else clamped.</summary>
        private void Set(int input, bool sendCallback)
        {
            if (input == m_Value || m_Options.Count == 0) return;
            m_Value = Mathf.Clamp(input, m_Placeholder ? -1 : 0, m_Options.Count - 1);
            RefreshShownValue();
            if (sendCallback) m_OnValueChanged.Invoke(m_Value);
        }

        private void RefreshShownValue()
        {
            if (m_Placeholder) m_Placeholder.enabled = m_Options.Count == 0 || m_Value == -1;
        }
    }
}
