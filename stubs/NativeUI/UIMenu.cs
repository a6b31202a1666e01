// Replacement for the NativeUI menu library, written for this project: a menu, its items and its controls.
using System.Collections.Generic;
using System.Drawing;
using System.Text.RegularExpressions;
using GTA;

namespace NativeUI
{
    public delegate void ItemSelectHandler(UIMenu sender, UIMenuItem selectedItem, int index);

    public delegate void CheckboxChangeHandler(UIMenu sender, UIMenuCheckboxItem item, bool Checked);

    public delegate void ListChangeHandler(UIMenu sender, UIMenuListItem item, int newIndex);

    /// <summary>The menu's subtitle line.</summary>
    public class UIMenuSubtitle
    {
        internal readonly string Caption;

        internal UIMenuSubtitle(string caption)
        {
            Caption = caption;
        }

        public Color Color { internal get; set; } = Color.White;
    }

    public class UIMenu
    {
        /// <summary>The frontend controls: up, down, accept, cancel, and the default left and right.</summary>
        const int Up = 188, Down = 187, Accept = 201, Cancel = 202, DefaultLeft = 189, DefaultRight = 190;

        public enum MenuControls { Left, Right }

        internal readonly string Title;
        internal UIMenu ParentMenu;
        /// <summary>The items that open a submenu (made by MenuPool.AddSubMenu) and the submenu each opens.</summary>
        internal readonly Dictionary<UIMenuItem, UIMenu> Children = new Dictionary<UIMenuItem, UIMenu>();
        internal int Selected;
        readonly Dictionary<MenuControls, HashSet<int>> _keys = new Dictionary<MenuControls, HashSet<int>>
        {
            { MenuControls.Left, new HashSet<int> { DefaultLeft } },
            { MenuControls.Right, new HashSet<int> { DefaultRight } },
        };

        public UIMenu(string title, string subtitle)
        {
            Title = title;
            Subtitle = new UIMenuSubtitle(subtitle);
        }

        public event ItemSelectHandler OnItemSelect;
        public event CheckboxChangeHandler OnCheckboxChange;
        public event ListChangeHandler OnListChange;

        public UIMenuSubtitle Subtitle { get; }
        public List<UIMenuItem> MenuItems { get; } = new List<UIMenuItem>();
        public bool Visible { get; set; }

        /// <summary>A text menu has no width to change.</summary>
        public void SetMenuWidthOffset(int offset)
        {
        }

        public void AddItem(UIMenuItem item)
        {
            MenuItems.Add(item);
        }

        public void RefreshIndex()
        {
            Selected = 0;
        }

        /// <summary>Unbinds every control of the menu control.</summary>
        public void ResetKey(MenuControls control)
        {
            _keys[control].Clear();
        }

        /// <summary>Binds one more control to the menu control.</summary>
        public void SetKey(MenuControls control, GTA.Control key)
        {
            _keys[control].Add((int)key);
        }

        static bool Pressed(int control) => Game.JustPressed.Contains(control);

        bool Pressed(MenuControls control)
        {
            foreach (int key in _keys[control])
            {
                if (Pressed(key)) return true;
            }
            return false;
        }

        /// <summary>Reads this frame's controls: at most one action a frame.</summary>
        internal void ProcessControls()
        {
            if (Pressed(Cancel))
                GoBack();
            else if (MenuItems.Count == 0)
                return;
            else if (Pressed(Up))
                Selected = Selected <= 0 ? MenuItems.Count - 1 : Selected - 1;
            else if (Pressed(Down))
                Selected = Selected >= MenuItems.Count - 1 ? 0 : Selected + 1;
            else if (Pressed(MenuControls.Left))
                ChangeList(-1);
            else if (Pressed(MenuControls.Right))
                ChangeList(1);
            else if (Pressed(Accept))
                Select();
        }

        UIMenuItem Current => Selected >= 0 && Selected < MenuItems.Count ? MenuItems[Selected] : null;

        void GoBack()
        {
            Visible = false;
            if (ParentMenu != null) ParentMenu.Visible = true;
        }

        void ChangeList(int step)
        {
            if (!(Current is UIMenuListItem list) || !list.Enabled || list.Items.Count == 0) return;
            int count = list.Items.Count;
            if (list.Index < 0 || list.Index >= count)
                list.Index = step > 0 ? 0 : count - 1;
            else
                list.Index = (list.Index + step + count) % count;
            OnListChange?.Invoke(this, list, list.Index);
        }

        void Select()
        {
            UIMenuItem item = Current;
            if (item == null || !item.Enabled) return;
            int index = Selected;
            if (item is UIMenuCheckboxItem checkbox)
            {
                checkbox.Checked = !checkbox.Checked;
                OnCheckboxChange?.Invoke(this, checkbox, checkbox.Checked);
            }
            OnItemSelect?.Invoke(this, item, index);
            if (Children.TryGetValue(item, out UIMenu submenu))
            {
                Visible = false;
                submenu.Visible = true;
            }
        }

        /// <summary>Draws the menu into the frame: the title and subtitle, each item, and the selected item's description.</summary>
        internal void Draw()
        {
            Game.Drawn.Add(Plain(Title) + " | " + Plain(Subtitle.Caption));
            for (int i = 0; i < MenuItems.Count; i++)
                Game.Drawn.Add(MenuItems[i].Describe(i == Selected));
            string description = Plain(Current?.Description);
            if (description.Length > 0) Game.Drawn.Add("(" + description + ")");
        }

        /// <summary>The text without the game's colour and format codes such as ~b~.</summary>
        internal static string Plain(string text) => Regex.Replace(text ?? "", "~[a-zA-Z]~", "").Trim();
    }
}
