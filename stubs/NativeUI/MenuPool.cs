// Replacement for the NativeUI menu library, written for this project: the pool of menus, processed every frame.
using System.Collections.Generic;
using System.Linq;

namespace NativeUI
{
    public class MenuPool
    {
        readonly List<UIMenu> _menus = new List<UIMenu>();

        /// <summary>Descriptions are shown as written.</summary>
        public bool FormatDescriptions
        {
            set
            {
            }
        }

        public void Add(UIMenu menu)
        {
            if (!_menus.Contains(menu)) _menus.Add(menu);
        }

        /// <summary>Adds an item to the parent that opens a new submenu, titled like the parent with the item's text as subtitle.</summary>
        public UIMenu AddSubMenu(UIMenu parent, string text, string description)
        {
            var item = new UIMenuItem(text, description);
            parent.AddItem(item);
            var submenu = new UIMenu(parent.Title, text) { ParentMenu = parent };
            parent.Children[item] = submenu;
            Add(submenu);
            return submenu;
        }

        public void RefreshIndex()
        {
            foreach (UIMenu menu in _menus)
                menu.RefreshIndex();
        }

        public bool IsAnyMenuOpen() => _menus.Any(m => m.Visible);

        public void CloseAllMenus()
        {
            foreach (UIMenu menu in _menus)
                menu.Visible = false;
        }

        /// <summary>Reads the controls of the visible menu, then draws the menu visible after them.</summary>
        public void ProcessMenus()
        {
            _menus.FirstOrDefault(m => m.Visible)?.ProcessControls();
            _menus.FirstOrDefault(m => m.Visible)?.Draw();
        }
    }
}
