// Stand-in for Unity UI's Dropdown and Selectable: keeps its options and value; setting a different value
// calls onValueChanged. Nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text;

            public OptionData(string text) { this.text = text; }
        }

        public class DropdownEvent : UnityEvent<int>
        {
        }

        public List<OptionData> options = new List<OptionData>();
        public DropdownEvent onValueChanged = new DropdownEvent();
        int selected;

        public int value
        {
            get => selected;
            set
            {
                int v = options.Count == 0 ? 0 : Mathf.Max(0, Mathf.Min(value, options.Count - 1));
                if (v == selected) return;
                selected = v;
                onValueChanged.Invoke(v);
            }
        }

        public void AddOptions(List<string> newOptions)
        {
            foreach (string s in newOptions) options.Add(new OptionData(s));
        }

        public void ClearOptions()
        {
            options.Clear();
            selected = 0;
        }

        // The shown caption is not drawn, so there is nothing to refresh.
        public void RefreshShownValue()
        {
        }
    }
}
