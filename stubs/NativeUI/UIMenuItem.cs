// Replacement for the NativeUI menu library, written for this project: the menu's items (plain, checkbox, list).
using System.Collections.Generic;
using System.Text;

namespace NativeUI
{
    public class UIMenuItem
    {
        public enum BadgeStyle { Franklin, Michael, Trevor, Mask }

        internal readonly string Text;
        internal readonly string Description;
        string _rightLabel;
        BadgeStyle? _badge;

        internal UIMenuItem(string text, string description = "")
        {
            Text = text;
            Description = description;
        }

        public bool Enabled { get; set; } = true;

        public void SetRightLabel(string label)
        {
            _rightLabel = label;
        }

        public void SetLeftBadge(BadgeStyle badge)
        {
            _badge = badge;
        }

        /// <summary>The item's value as drawn, or null when it has none.</summary>
        internal virtual string Value => null;

        /// <summary>One line: the marker when selected, the text, the value, the right label, the badge, disabled.</summary>
        internal string Describe(bool selected)
        {
            var line = new StringBuilder(selected ? "> " : "");
            line.Append(UIMenu.Plain(Text));
            if (Value != null) line.Append(' ').Append(Value);
            if (!string.IsNullOrEmpty(_rightLabel)) line.Append(' ').Append(UIMenu.Plain(_rightLabel));
            if (_badge != null) line.Append(" {").Append(_badge).Append('}');
            if (!Enabled) line.Append(" (disabled)");
            return line.ToString();
        }
    }

    public class UIMenuCheckboxItem : UIMenuItem
    {
        public UIMenuCheckboxItem(string text, bool check) : base(text)
        {
            Checked = check;
        }

        public bool Checked { get; set; }

        internal override string Value => Checked ? "[x]" : "[ ]";
    }

    public class UIMenuListItem : UIMenuItem
    {
        internal readonly List<object> Items;
        /// <summary>The selected value's position; out of range (e.g. -1) when none is selected yet.</summary>
        internal int Index;

        public UIMenuListItem(string text, List<object> items, int index) : this(text, items, index, "")
        {
        }

        public UIMenuListItem(string text, List<object> items, int index, string description) : base(text, description)
        {
            Items = items ?? new List<object>();
            Index = index;
        }

        internal override string Value => "< " + (Index >= 0 && Index < Items.Count ? Items[Index] : "?") + " >";
    }
}
