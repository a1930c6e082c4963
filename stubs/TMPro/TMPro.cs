// Stand-in for Unity's TextMesh Pro (TMPro): text components, font asset, input field, dropdown and the text-changed event.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityStandIn;

namespace TMPro
{
    public enum TextAlignmentOptions { TopLeft = 257, Top = 258, TopRight = 260, Left = 513, Center = 514, Right = 516 }

    public class TMP_FontAsset : ScriptableObject { }

    /// <summary>Holds what is set. A change of text is reported through
    /// TMPro_EventManager.TEXT_CHANGED_EVENT when the text is next rebuilt (the next frame), never
    /// inside the setter, as TMP rebuilds at render time.</summary>
    public abstract class TMP_Text : MaskableGraphic
    {
        private static readonly List<TMP_Text> s_changed = new List<TMP_Text>();

        [SerializeField] private string m_text = "";

        public virtual string text
        {
            get => m_text;
            set
            {
                if (m_text == value) return;
                m_text = value;
                lock (s_changed) if (!s_changed.Contains(this)) s_changed.Add(this);
                UnityHost.EngineUpdate -= Rebuild;
                UnityHost.EngineUpdate += Rebuild;
            }
        }

        public void SetText(string sourceText) => text = sourceText;

        public TMP_FontAsset font { get; set; }
        public float fontSize { get; set; } = 36f;
        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;

        internal static void Reset()
        {
            lock (s_changed) s_changed.Clear();
            TMPro_EventManager.TEXT_CHANGED_EVENT.Clear();
        }

        private static void Rebuild()
        {
            UnityHost.EngineUpdate -= Rebuild;
            TMP_Text[] changed;
            lock (s_changed) { changed = s_changed.ToArray(); s_changed.Clear(); }
            foreach (var t in changed)
                if (t != null && t.isActiveAndEnabled) TMPro_EventManager.TEXT_CHANGED_EVENT.Call(t);
        }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }

    /// <summary>TMP's listener list: handlers run in the order added.</summary>
    public class FastAction<A>
    {
        private readonly List<Action<A>> _delegates = new List<Action<A>>();

        public void Add(Action<A> rhs) { if (!_delegates.Contains(rhs)) _delegates.Add(rhs); }
        public void Remove(Action<A> rhs) => _delegates.Remove(rhs);
        public void Call(A a) { foreach (var d in _delegates.ToArray()) d(a); }
        internal void Clear() => _delegates.Clear();
    }

    public static class TMPro_EventManager
    {
        public static readonly FastAction<UnityEngine.Object> TEXT_CHANGED_EVENT = new FastAction<UnityEngine.Object>();
    }

    /// <summary>Setting text raises onValueChanged when it changes; onEndEdit is raised by the UI when editing ends.</summary>
    public class TMP_InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] private string m_Text = "";
        private OnChangeEvent _onValueChanged;
        private int _owner;

        /// <summary>Runtime listeners belong to this instance: a clone made by Instantiate starts with none.</summary>
        private void Own()
        {
            if (_owner == GetInstanceID()) return;
            _onValueChanged = new OnChangeEvent();
            _owner = GetInstanceID();
        }

        public OnChangeEvent onValueChanged { get { Own(); return _onValueChanged; } set { Own(); _onValueChanged = value; } }

        public string text { get => m_Text; set => SetText(value, true); }

        private void SetText(string value, bool notify)
        {
            value ??= "";
            if (m_Text == value) return;
            m_Text = value;
            if (notify) onValueChanged.Invoke(m_Text);
        }
    }

    /// <summary>value is kept within the options; setting it to another index raises onValueChanged.</summary>
    public class TMP_Dropdown : Selectable
    {
        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        [Serializable]
        public class OptionData
        {
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public OptionData(string text, Sprite image) { this.text = text; this.image = image; }
            public string text { get; set; }
            public Sprite image { get; set; }
        }

        [SerializeField] private List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] private int m_Value;
        private DropdownEvent _onValueChanged;
        private int _owner;

        /// <summary>Runtime listeners belong to this instance: a clone made by Instantiate starts with none.</summary>
        public DropdownEvent onValueChanged
        {
            get { if (_owner != GetInstanceID()) { _onValueChanged = new DropdownEvent(); _owner = GetInstanceID(); } return _onValueChanged; }
            set { _onValueChanged = value; _owner = GetInstanceID(); }
        }

        public List<OptionData> options { get => m_Options; set { m_Options = value; RefreshShownValue(); } }

        public int value { get => m_Value; set => Set(value, true); }

        private void Set(int input, bool notify)
        {
            if (m_Value == input || m_Options.Count == 0) return;
            m_Value = Mathf.Clamp(input, 0, m_Options.Count - 1);
            RefreshShownValue();
            if (notify) onValueChanged.Invoke(m_Value);
        }

        /// <summary>Redraws the caption in Unity; nothing is drawn here.</summary>
        public void RefreshShownValue() { }

        public void AddOptions(List<string> options) { foreach (var o in options) m_Options.Add(new OptionData(o)); RefreshShownValue(); }
        public void AddOptions(List<OptionData> options) { m_Options.AddRange(options); RefreshShownValue(); }

        public void ClearOptions()
        {
            m_Options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }
    }
}
