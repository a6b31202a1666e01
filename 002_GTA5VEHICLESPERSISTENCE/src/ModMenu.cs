/*
 * Builds an in-game NativeUI settings menu and runs it each frame. Its items read and write shared
 * static state on MainScript and persist it through MainScript.SCRIPT_SETTINGS. The constructor
 * builds a menu pool with three branches (startup settings, in-game settings with blip-colour
 * submenus, and key bindings), seeds every item from MainScript's current values, and only then
 * hooks KeyUp and Tick. Each frame ModMenu_Tick lets the pool draw and handle input, and the
 * configured key or a gamepad chord toggles the root menu through ModMenu_KeyUp. Startup
 * checkboxes change the live value, mirror it onto the matching session checkbox and save the
 * file, while session checkboxes change only the live value. Blip-colour changes redraw blips at
 * once, and key changes apply at once but are written to disk only when their item is selected.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GTA;
using NativeUI;
using GTA.Native;
using MenuControls = NativeUI.UIMenu.MenuControls;

#pragma warning disable

namespace GTA5_VEHICLES_PERSISTENCE
{
    /// <summary>
    /// A Script subclass, so the script host constructs it and raises its Tick and KeyUp events.
    /// Every menu and item property below has a private setter and is assigned only in the
    /// constructor.
    /// </summary>
    public class ModMenu : Script
    {

        #region 01_Variables

        #region Menus
        private UIResRectangle RectBanner { get; set; }
        /// <summary>
        /// Owns the whole menu tree, so ProcessMenus, IsAnyMenuOpen and CloseAllMenus act on every
        /// menu. Submenus join it through AddSubMenu, and MAIN_MENU itself is added only at the end
        /// of the constructor.
        /// </summary>
        private MenuPool MAIN_MENU_POOL { get; set; }
        private UIMenu MAIN_MENU { get; set; }
        /// <summary>
        /// Startup settings: each checkbox change is written to the STARTUP section of the settings
        /// file and saved at once. MainScript stores most of these as 1/0 integers, but
        /// ALL_CHARACTER_VEHICLES_MOD is a bool.
        /// </summary>
        private UIMenu STARTUPS { get; set; }
        private UIMenuCheckboxItem STARTUPS_NOTIFICATIONS { get; set; }
        private UIMenuCheckboxItem STARTUPS_UPDATE_VEHICLES_POSITIONS { get; set; }
        private UIMenuCheckboxItem STARTUPS_ALL_CHARACTERS_VEHICLES { get; set; }
        private UIMenuCheckboxItem STARTUPS_AUTO_HIDE_SAVED_VEHICLE_DETAILS { get; set; }
        private UIMenuCheckboxItem STARTUPS_ENABLE_DISPLAY_BIG_MESSAGES { get; set; }
        private UIMenuCheckboxItem STARTUPS_SHOW_SAVED_VEHICLE_DETAILS_WHEN_ENTERING_SAVED_VEHICLE { get; set; }
        private UIMenuCheckboxItem STARTUPS_ENABLE_SAVED_VEHICLE_DETAILS_WINDOW { get; set; }
        private UIMenuCheckboxItem STARTUPS_ENABLE_MOD_GAMEPAD_SUPPORT { get; set; }

        /// <summary>
        /// Parent of six submenus. Their item order (active settings, single-character colours,
        /// Franklin, Michael, Trevor, others) is relied on by the badge indices in the constructor
        /// and by the GAMEPLAY_OnItemSelect switch.
        /// </summary>
        private UIMenu GAMEPLAY { get; set; }
        /// <summary>
        /// Colour pair used while only the active character's vehicles are shown. Its items are
        /// usable only while ALL_CHARACTER_VEHICLES_MOD is false, the reverse of the four
        /// per-character submenus.
        /// </summary>
        private UIMenu GAMEPLAY_ACTIVE_CHARACTER_VEHICLES_BLIP_COLOR { get; set; }
        private UIMenuListItem GAMEPLAY_ACTIVE_CHARACTER_VEHICLES_BLIP_COLOR_DEFAULT_BLIP_COLOR { get; set; }
        private UIMenuListItem GAMEPLAY_ACTIVE_CHARACTER_VEHICLES_BLIP_COLOR_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR { get; set; }

        /// <summary>
        /// Per-character colour pairs exist for Franklin, Michael, Trevor and the "OTHERS"
        /// SCRIPT_HEART entry. Each writes into its matching entry and is usable only while all
        /// characters' vehicles are visible.
        /// </summary>
        private UIMenu GAMEPLAY_FRANKLIN { get; set; }
        private UIMenuListItem GAMEPLAY_FRANKLIN_DEFAULT_BLIP_COLOR { get; set; }
        private UIMenuListItem GAMEPLAY_FRANKLIN_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR { get; set; }

        private UIMenu GAMEPLAY_MICHAEL { get; set; }
        private UIMenuListItem GAMEPLAY_MICHAEL_DEFAULT_BLIP_COLOR { get; set; }
        private UIMenuListItem GAMEPLAY_MICHAEL_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR { get; set; }

        private UIMenu GAMEPLAY_TREVOR { get; set; }
        private UIMenuListItem GAMEPLAY_TREVOR_DEFAULT_BLIP_COLOR { get; set; }
        private UIMenuListItem GAMEPLAY_TREVOR_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR { get; set; }

        private UIMenu GAMEPLAY_OTHER_AVATAR { get; set; }
        private UIMenuListItem GAMEPLAY_OTHER_AVATAR_DEFAULT_BLIP_COLOR { get; set; }
        private UIMenuListItem GAMEPLAY_OTHER_AVATAR_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR { get; set; }

        /// <summary>
        /// Session mirrors of the startup checkboxes. They are initialised from them and kept in
        /// step when a startup box changes, but their own changes never reach the settings file.
        /// </summary>
        private UIMenu GAMEPLAY_ACTIVE_SETTINGS { get; set; }
        private UIMenuCheckboxItem GAMEPLAY_ACTIVE_SETTINGS_SHOW_NOTIFICATIONS { get; set; }
        private UIMenuCheckboxItem GAMEPLAY_ACTIVE_SETTINGS_ENABLE_DISPLAY_BIG_MESSAGES { get; set; }
        private UIMenuCheckboxItem GAMEPLAY_ACTIVE_SETTINGS_UPDATE_VEHICLES_POSITIONS { get; set; }
        private UIMenuCheckboxItem GAMEPLAY_ACTIVE_SETTINGS_ALL_CHARACTERS_VEHICLES { get; set; }
        private UIMenuCheckboxItem GAMEPLAY_ACTIVE_SETTINGS_AUTO_HIDE_SAVED_VEHICLES_DETAILS { get; set; }
        private UIMenuCheckboxItem GAMEPLAY_ACTIVE_SETTINGS_SHOW_SAVED_VEHICLE_DETAILS_WHEN_ENTERING_SAVED_VEHICLE { get; set; }
        private UIMenuCheckboxItem GAMEPLAY_ACTIVE_SETTINGS_ENABLE_SAVED_VEHICLE_DETAILS_WINDOW { get; set; }
        private UIMenuCheckboxItem GAMEPLAY_ACTIVE_SETTINGS_ENABLE_MOD_GAMEPAD_SUPPORT { get; set; }

        /// <summary>
        /// Each list item cycles through KEYBOARDS_KEYS. Cycling applies the key at once and stages
        /// it in SCRIPT_SETTINGS, and selecting the item writes the file.
        /// </summary>
        private UIMenu KEYS { get; set; }
        private UIMenuListItem KEYS_SAVE_VEHICLES { get; set; }
        private UIMenuListItem KEYS_UNSAVE_VEHICLES { get; set; }
        private UIMenuListItem KEYS_DISPLAY_SAVED_VEHICLES_ON_MINIMAP { get; set; }
        private UIMenuListItem KEYS_DISPLAY_MAIN_MENU { get; set; }
        private UIMenuListItem KEYS_SHOW_SAVED_VEHICLE_DETAILS { get; set; }
        #endregion

        #region Various
        private bool notify;


        /// <summary>
        /// Filled in the constructor with the integers 0 to 84 in order, so a list position always
        /// equals the blip colour number shown at it. It is held as object because the list items
        /// take a List&lt;object&gt;.
        /// </summary>
        public List<object> BLIPS_COLORS { get; set; }


        /// <summary>
        /// Each entry reads "Name = value", where the value is the number of the
        /// System.Windows.Forms.Keys member it is cast to; only the text after '=' is ever parsed.
        /// Several entries appear twice, and string lookups always land on the first copy.
        /// </summary>
        public List<object> KEYBOARDS_KEYS { get; set; } = new List<object>
        {
    "None = 0","LButton = 1","RButton = 2","Cancel = 3","MButton = 4","XButton1 = 5","XButton2 = 6",
            "Back = 8","Tab = 9","LineFeed = 10","Clear = 12","Return = 13","ShiftKey = 16","ControlKey = 17",
            "Menu = 18","Pause = 19","Capital = 20","KanaMode = 21","JunjaMode = 23","FinalMode = 24",
            "HanjaMode = 25","Escape = 27","IMEConvert = 28","IMENonconvert = 29","IMEAceept = 30","IMEModeChange = 31",
            "Space = 32","PageUp = 33","End = 35","Home = 36","Left = 37","Up = 38","Right = 39","Down = 40","Select = 41",
            "Print = 42","Execute = 43","PrintScreen = 44","Insert = 45","Delete = 46","Help = 47","D0 = 48","D1 = 49",
            "D2 = 50","D3 = 51","D4 = 52","D5 = 53","D6 = 54","D7 = 55","D8 = 56","D9 = 57","A = 65","B = 66","C = 67",
            "D = 68","E = 69","F = 70","G = 71","H = 72","I = 73","J = 74","K = 75","L = 76","M = 77","N = 78","O = 79",
            "P = 80","Q = 81","R = 82","S = 83","T = 84","U = 85","V = 86","W = 87","X = 88","Y = 89","Z = 90","LWin = 91",
            "RWin = 92","Apps = 93","Sleep = 95","NumPad0 = 96","NumPad1 = 97","NumPad2 = 98","NumPad3 = 99","NumPad4 = 100",
            "NumPad5 = 101","NumPad6 = 102","NumPad7 = 103","NumPad8 = 104","NumPad9 = 105","Multiply = 106","Add = 107","Separator = 108",
            "Subtract = 109","Decimal = 110","Divide = 111","F1 = 112","F2 = 113","F3 = 114","F4 = 115","F5 = 116","F6 = 117",
            "F7 = 118","F8 = 119","F9 = 120","F10 = 121","F11 = 122","F12 = 123","F13 = 124","F14 = 125","F15 = 126","F16 = 127",
            "F17 = 128","F18 = 129","F19 = 130","F20 = 131","F21 = 132","F22 = 133","F23 = 134","F24 = 135","NumLock = 144","Scroll = 145",
            "LShiftKey = 160","RShiftKey = 161","LControlKey = 162","RControlKey = 163","LMenu = 164","RMenu = 165","BrowserBack = 166",
            "BrowserForward = 167","BrowserRefresh = 168","BrowserStop = 169","BrowserSearch = 170","BrowserFavorites = 171","BrowserHome = 172",
            "VolumeMute = 173","VolumeDown = 174","VolumeUp = 175","MediaNextTrack = 176","MediaPreviousTrack = 177","MediaStop = 178",
            "MediaPlayPause = 179","LaunchMail = 180","SelectMedia = 181","LaunchApplication1 = 182","LaunchApplication2 = 183",
            "Oem1 = 186","Oem1 = 186","Oemplus = 187","Oemcomma = 188","OemMinus = 189","OemPeriod = 190","OemQuestion = 191",
            "OemQuestion = 191","Oemtilde = 192","Oemtilde = 192","OemOpenBrackets = 219","OemOpenBrackets = 219","Oem5 = 220",
            "Oem5 = 220","Oem6 = 221","Oem6 = 221","Oem7 = 222","Oem7 = 222","Oem8 = 223","OemBackslash = 226","OemBackslash = 226",
            "ProcessKey = 229","Packet = 231","Attn = 246","Crsel = 247","Exsel = 248","EraseEof = 249","Play = 250","Zoom = 251",
            "NoName = 252","Pa1 = 253","OemClear = 254","KeyCode = 65535","Alt = 262144"
};
        #endregion

        #endregion


        /// <summary>
        /// main mod menu class operations : This uses external class restricted members from the MainScript & the Mod's Helper methods
        /// </summary>
        public ModMenu()
        {

            #region Generating Mods static List
            // Built before any list item exists, because every blip-colour item below both
            // displays this list and searches it for its starting position.
            BLIPS_COLORS = new List<object>();
            for (int i = 0; i < 85; i++)
            {
                BLIPS_COLORS.Add(i);
            }

            #endregion


            #region Main Menu Creation
            RectBanner = new UIResRectangle(new Point(0, 0), new Size(new Point(0, 0)), Color.FromArgb(230, Color.Crimson));
            MAIN_MENU_POOL = new MenuPool();
            MAIN_MENU = new UIMenu("Vehicles Persistence", "~b~Version 1.0");
            MAIN_MENU.SetMenuWidthOffset(50);
            // Selection only recolours the chosen submenu's subtitle. Opening that submenu comes
            // from the binding AddSubMenu makes between the entry and the submenu.
            MAIN_MENU.OnItemSelect += MAIN_MENU_OnItemSelect;
            #endregion

            #region Startup menu Creation
            // Added first, so it is MAIN_MENU item 0, the index MAIN_MENU_OnItemSelect maps back
            // to STARTUPS.
            STARTUPS = MAIN_MENU_POOL.AddSubMenu(MAIN_MENU, "STARTUPS", "~b~Persist across sessions...");
            STARTUPS.SetMenuWidthOffset(50);
            STARTUPS.OnCheckboxChange += STARTUPS_OnCheckboxChange;
            // Each startup checkbox starts from MainScript's loaded value: exactly 1 means checked
            // and any other integer means unchecked.
            STARTUPS_NOTIFICATIONS = new UIMenuCheckboxItem("Enable Notifications", MainScript.NOTIFICATIONS_ENABLED_AT_STARTUP == 1 ? true : false);
            STARTUPS_ENABLE_DISPLAY_BIG_MESSAGES = new UIMenuCheckboxItem("Enable Display Big Messages", MainScript.ENABLE_DISPLAY_BIG_MESSAGES == 1 ? true : false);
            STARTUPS_UPDATE_VEHICLES_POSITIONS = new UIMenuCheckboxItem("Vehicles Positions Updated", MainScript.UPDATE_SAVED_VEHICLES_POSITIONS == 1 ? true : false);
            // This flag is already a bool, so it is passed straight through instead of being
            // compared with 1.
            STARTUPS_ALL_CHARACTERS_VEHICLES = new UIMenuCheckboxItem("All Characters Vehicles Visible", MainScript.ALL_CHARACTER_VEHICLES_MOD);
            STARTUPS_AUTO_HIDE_SAVED_VEHICLE_DETAILS = new UIMenuCheckboxItem("Auto-Hide Vehicles Details Window", MainScript.AUTO_HIDE_SAVED_VEHICLES_DETAILS_AT_START_UP == 1 ? true : false);
            STARTUPS_SHOW_SAVED_VEHICLE_DETAILS_WHEN_ENTERING_SAVED_VEHICLE = new UIMenuCheckboxItem("Show Vehicle Details Window At Vehicle Entery", MainScript.SHOW_SAVED_VEHICLE_DETAILS_WINDOW_WHEN_ENTERING_SAVED_VEHICLE == 1 ? true : false);
            STARTUPS_ENABLE_SAVED_VEHICLE_DETAILS_WINDOW = new UIMenuCheckboxItem("Enable Saved Vehicle Details Window", MainScript.ENABLE_SAVED_VEHICLE_DETAILS_WINDOW == 1 ? true : false);
            STARTUPS_ENABLE_MOD_GAMEPAD_SUPPORT = new UIMenuCheckboxItem("Enable Mod's Gamepad Support", MainScript.ENABLE_MOD_GAMEPAD_SUPPORT == 1 ? true : false);
            // Items are added so the details-window switch sits above the two options it gates.
            // GAMEPLAY_ACTIVE_SETTINGS uses the same order, which keeps the two menus aligned row
            // for row.
            STARTUPS.AddItem(STARTUPS_NOTIFICATIONS);
            STARTUPS.AddItem(STARTUPS_ENABLE_DISPLAY_BIG_MESSAGES);
            STARTUPS.AddItem(STARTUPS_UPDATE_VEHICLES_POSITIONS);
            STARTUPS.AddItem(STARTUPS_ALL_CHARACTERS_VEHICLES);
            STARTUPS.AddItem(STARTUPS_ENABLE_SAVED_VEHICLE_DETAILS_WINDOW);
            STARTUPS.AddItem(STARTUPS_AUTO_HIDE_SAVED_VEHICLE_DETAILS);
            STARTUPS.AddItem(STARTUPS_SHOW_SAVED_VEHICLE_DETAILS_WHEN_ENTERING_SAVED_VEHICLE);
            STARTUPS.AddItem(STARTUPS_ENABLE_MOD_GAMEPAD_SUPPORT);
            #endregion

            #region Gameplay Menu Creation



            #region Main Gameplay Menu

            GAMEPLAY = MAIN_MENU_POOL.AddSubMenu(MAIN_MENU, "GAMEPLAY", "~b~In Game Settings...");
            GAMEPLAY.SetMenuWidthOffset(50);
            GAMEPLAY.OnItemSelect += GAMEPLAY_OnItemSelect;
            #endregion

            #region Active Setup

            // Added first under GAMEPLAY, so it is GAMEPLAY item 0.
            GAMEPLAY_ACTIVE_SETTINGS = MAIN_MENU_POOL.AddSubMenu(GAMEPLAY, "Active Session Settings", "~r~Will affect the actual session regardless of the startups...");
            GAMEPLAY_ACTIVE_SETTINGS.SetMenuWidthOffset(50);
            GAMEPLAY_ACTIVE_SETTINGS.OnCheckboxChange += GAMEPLAY_ACTIVE_SETTINGS_OnCheckboxChange;

            // Seeded from the startup checkboxes just built rather than from MainScript, so both
            // menus open showing the same state.
            GAMEPLAY_ACTIVE_SETTINGS_SHOW_NOTIFICATIONS = new UIMenuCheckboxItem("Show Notifications",
                STARTUPS_NOTIFICATIONS.Checked);
            GAMEPLAY_ACTIVE_SETTINGS_ENABLE_DISPLAY_BIG_MESSAGES = new UIMenuCheckboxItem("Enable Display Big Messages"
                , STARTUPS_ENABLE_DISPLAY_BIG_MESSAGES.Checked);
            GAMEPLAY_ACTIVE_SETTINGS_UPDATE_VEHICLES_POSITIONS = new UIMenuCheckboxItem("Update Vehicles Positions"
                , STARTUPS_UPDATE_VEHICLES_POSITIONS.Checked);
            GAMEPLAY_ACTIVE_SETTINGS_ALL_CHARACTERS_VEHICLES = new UIMenuCheckboxItem("All Characters Vehicles Are Visible"
                , STARTUPS_ALL_CHARACTERS_VEHICLES.Checked);
            GAMEPLAY_ACTIVE_SETTINGS_AUTO_HIDE_SAVED_VEHICLES_DETAILS = new UIMenuCheckboxItem("Auto-Hide Saved Vehicles Details"
                , STARTUPS_AUTO_HIDE_SAVED_VEHICLE_DETAILS.Checked);
            GAMEPLAY_ACTIVE_SETTINGS_SHOW_SAVED_VEHICLE_DETAILS_WHEN_ENTERING_SAVED_VEHICLE = new UIMenuCheckboxItem("Show Vehicle Details Window At Vehicle Entery"
                , STARTUPS_SHOW_SAVED_VEHICLE_DETAILS_WHEN_ENTERING_SAVED_VEHICLE.Checked);
            GAMEPLAY_ACTIVE_SETTINGS_ENABLE_SAVED_VEHICLE_DETAILS_WINDOW = new UIMenuCheckboxItem("Enable Saved Vehicle Details Window"
                , STARTUPS_ENABLE_SAVED_VEHICLE_DETAILS_WINDOW.Checked);
            GAMEPLAY_ACTIVE_SETTINGS_ENABLE_MOD_GAMEPAD_SUPPORT = new UIMenuCheckboxItem("Enable Mod's Gamepad Support"
                , STARTUPS_ENABLE_MOD_GAMEPAD_SUPPORT.Checked);

            GAMEPLAY_ACTIVE_SETTINGS.AddItem(GAMEPLAY_ACTIVE_SETTINGS_SHOW_NOTIFICATIONS);
            GAMEPLAY_ACTIVE_SETTINGS.AddItem(GAMEPLAY_ACTIVE_SETTINGS_ENABLE_DISPLAY_BIG_MESSAGES);
            GAMEPLAY_ACTIVE_SETTINGS.AddItem(GAMEPLAY_ACTIVE_SETTINGS_UPDATE_VEHICLES_POSITIONS);
            GAMEPLAY_ACTIVE_SETTINGS.AddItem(GAMEPLAY_ACTIVE_SETTINGS_ALL_CHARACTERS_VEHICLES);
            GAMEPLAY_ACTIVE_SETTINGS.AddItem(GAMEPLAY_ACTIVE_SETTINGS_ENABLE_SAVED_VEHICLE_DETAILS_WINDOW);
            GAMEPLAY_ACTIVE_SETTINGS.AddItem(GAMEPLAY_ACTIVE_SETTINGS_AUTO_HIDE_SAVED_VEHICLES_DETAILS);
            GAMEPLAY_ACTIVE_SETTINGS.AddItem(GAMEPLAY_ACTIVE_SETTINGS_SHOW_SAVED_VEHICLE_DETAILS_WHEN_ENTERING_SAVED_VEHICLE);
            GAMEPLAY_ACTIVE_SETTINGS.AddItem(GAMEPLAY_ACTIVE_SETTINGS_ENABLE_MOD_GAMEPAD_SUPPORT);

            // Dependency rules applied at load time. With the details window off, auto-hide and
            // show-on-entry are greyed out in both menus. The checkbox handlers re-apply these
            // rules whenever the user toggles a parent option.
            if (!STARTUPS_ENABLE_SAVED_VEHICLE_DETAILS_WINDOW.Checked)
            {
                STARTUPS_AUTO_HIDE_SAVED_VEHICLE_DETAILS.Enabled = false;
                STARTUPS_SHOW_SAVED_VEHICLE_DETAILS_WHEN_ENTERING_SAVED_VEHICLE.Enabled = false;
                GAMEPLAY_ACTIVE_SETTINGS_AUTO_HIDE_SAVED_VEHICLES_DETAILS.Enabled = false;
                GAMEPLAY_ACTIVE_SETTINGS_SHOW_SAVED_VEHICLE_DETAILS_WHEN_ENTERING_SAVED_VEHICLE.Enabled = false;
            }
            // With auto-hide off, show-on-entry stays greyed out in both menus. This matches what
            // STARTUPS_OnCheckboxChange does when auto-hide is unchecked later.
            if (!STARTUPS_AUTO_HIDE_SAVED_VEHICLE_DETAILS.Checked)
            {
                STARTUPS_SHOW_SAVED_VEHICLE_DETAILS_WHEN_ENTERING_SAVED_VEHICLE.Enabled = false;
                GAMEPLAY_ACTIVE_SETTINGS_AUTO_HIDE_SAVED_VEHICLES_DETAILS.Checked = false;
                GAMEPLAY_ACTIVE_SETTINGS_SHOW_SAVED_VEHICLE_DETAILS_WHEN_ENTERING_SAVED_VEHICLE.Enabled = false;
            }



            #endregion

            #region Colors Set Up

            #region Main Player Blip Color setup
            // Added second under GAMEPLAY, so it is item 1.
            GAMEPLAY_ACTIVE_CHARACTER_VEHICLES_BLIP_COLOR = MAIN_MENU_POOL.AddSubMenu(GAMEPLAY, "Single Character Vehicles Blips Color", "~b~Blip Colors when only the active characters vehicles are visible...");
            GAMEPLAY_ACTIVE_CHARACTER_VEHICLES_BLIP_COLOR.SetMenuWidthOffset(50);
            GAMEPLAY_ACTIVE_CHARACTER_VEHICLES_BLIP_COLOR.OnListChange += GAMEPLAY_ACTIVE_CHARACTER_VEHICLES_BLIP_COLOR_OnListChange;
            #region Creation
            // The starting position is where the stored colour sits in BLIPS_COLORS, which equals
            // the colour itself; a stored 47 selects position 47. The lookup compares boxed
            // values, so it matches only when the stored value is an int from 0 to 84.
            GAMEPLAY_ACTIVE_CHARACTER_VEHICLES_BLIP_COLOR_DEFAULT_BLIP_COLOR = new UIMenuListItem("Default Blips Color", BLIPS_COLORS, BLIPS_COLORS.IndexOf(MainScript.ACTIVE_CHARACTER_VEHICLES_ONLY_DEFAULT_BLIP_COLOR));
            GAMEPLAY_ACTIVE_CHARACTER_VEHICLES_BLIP_COLOR_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR = new UIMenuListItem("Active & Last Used Vehicle Blips Color", BLIPS_COLORS, BLIPS_COLORS.IndexOf(MainScript.ACTIVE_CHARACTER_VEHICLES_ONLY_ACTIVE_AND_LAST_USED_SAVED_VEHICLE_BLIP_COLOR));
            GAMEPLAY_ACTIVE_CHARACTER_VEHICLES_BLIP_COLOR.AddItem(GAMEPLAY_ACTIVE_CHARACTER_VEHICLES_BLIP_COLOR_DEFAULT_BLIP_COLOR);
            GAMEPLAY_ACTIVE_CHARACTER_VEHICLES_BLIP_COLOR.AddItem(GAMEPLAY_ACTIVE_CHARACTER_VEHICLES_BLIP_COLOR_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR);
            GAMEPLAY_ACTIVE_CHARACTER_VEHICLES_BLIP_COLOR.RefreshIndex();
            #endregion

            #endregion

            #region Avatars

            #region Franklin
            // GAMEPLAY items 2 to 5 are the Franklin, Michael, Trevor and other-character
            // submenus, in this order of creation.
            GAMEPLAY_FRANKLIN = MAIN_MENU_POOL.AddSubMenu(GAMEPLAY, "Franklin's Blips Colors", "~b~Select Franklin's blips display colors...");
            GAMEPLAY_FRANKLIN.SetMenuWidthOffset(50);
            GAMEPLAY_FRANKLIN.OnListChange += GAMEPLAY_FRANKLIN_OnListChange;
            #region Creation
            GAMEPLAY_FRANKLIN_DEFAULT_BLIP_COLOR = new UIMenuListItem("Default Blips Color", BLIPS_COLORS, BLIPS_COLORS.IndexOf(MainScript.FRANKLIN_DEFAULT_BLIP_COLOR));
            GAMEPLAY_FRANKLIN_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR = new UIMenuListItem("Active & Last Used Vehicle Blips Color", BLIPS_COLORS, BLIPS_COLORS.IndexOf(MainScript.FRANKLIN_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR));
            GAMEPLAY_FRANKLIN.AddItem(GAMEPLAY_FRANKLIN_DEFAULT_BLIP_COLOR);
            GAMEPLAY_FRANKLIN.AddItem(GAMEPLAY_FRANKLIN_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR);
            #endregion
            #endregion

            #region Michael
            GAMEPLAY_MICHAEL = MAIN_MENU_POOL.AddSubMenu(GAMEPLAY, "Michael's Blips Colors", "~b~Select Michael's blips display colors...");
            GAMEPLAY_MICHAEL.SetMenuWidthOffset(50);
            GAMEPLAY_MICHAEL.OnListChange += GAMEPLAY_MICHAEL_OnListChange;
            #region Creation
            GAMEPLAY_MICHAEL_DEFAULT_BLIP_COLOR = new UIMenuListItem("Default Blips Color", BLIPS_COLORS, BLIPS_COLORS.IndexOf(MainScript.MICHAEL_DEFAULT_BLIP_COLOR));
            GAMEPLAY_MICHAEL_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR = new UIMenuListItem("Active & Last Used Vehicle Blips Color", BLIPS_COLORS, BLIPS_COLORS.IndexOf(MainScript.MICHAEL_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR));
            GAMEPLAY_MICHAEL.AddItem(GAMEPLAY_MICHAEL_DEFAULT_BLIP_COLOR);
            GAMEPLAY_MICHAEL.AddItem(GAMEPLAY_MICHAEL_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR);
            #endregion
            #endregion

            #region Trevor
            GAMEPLAY_TREVOR = MAIN_MENU_POOL.AddSubMenu(GAMEPLAY, "Trevor's Blips Colors", "~b~Select Trevor's blips display colors");
            GAMEPLAY_TREVOR.SetMenuWidthOffset(50);
            GAMEPLAY_TREVOR.OnListChange += GAMEPLAY_TREVOR_OnListChange;
            #region Creation
            GAMEPLAY_TREVOR_DEFAULT_BLIP_COLOR = new UIMenuListItem("Default Blips Color", BLIPS_COLORS, BLIPS_COLORS.IndexOf(MainScript.TREVOR_DEFAULT_BLIP_COLOR));
            GAMEPLAY_TREVOR_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR = new UIMenuListItem("Active & Last Used Vehicle Blips Color", BLIPS_COLORS, BLIPS_COLORS.IndexOf(MainScript.TREVOR_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR));
            GAMEPLAY_TREVOR.AddItem(GAMEPLAY_TREVOR_DEFAULT_BLIP_COLOR);
            GAMEPLAY_TREVOR.AddItem(GAMEPLAY_TREVOR_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR);
            #endregion
            #endregion

            #region Other Avatar
            GAMEPLAY_OTHER_AVATAR = MAIN_MENU_POOL.AddSubMenu(GAMEPLAY, "Other Character's Blips Colors", "~b~Select Other's blips display colors");
            GAMEPLAY_OTHER_AVATAR.SetMenuWidthOffset(50);
            GAMEPLAY_OTHER_AVATAR.OnListChange += GAMEPLAY_OTHER_AVATAR_OnListChange;
            #region Creation
            GAMEPLAY_OTHER_AVATAR_DEFAULT_BLIP_COLOR = new UIMenuListItem("Default Blips Color", BLIPS_COLORS, BLIPS_COLORS.IndexOf(MainScript.OTHER_AVATAR_DEFAULT_BLIP_COLOR));
            GAMEPLAY_OTHER_AVATAR_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR = new UIMenuListItem("Active & Last Used Vehicle Blips Color", BLIPS_COLORS, BLIPS_COLORS.IndexOf(MainScript.OTHER_AVATAR_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR));
            GAMEPLAY_OTHER_AVATAR.AddItem(GAMEPLAY_OTHER_AVATAR_DEFAULT_BLIP_COLOR);
            GAMEPLAY_OTHER_AVATAR.AddItem(GAMEPLAY_OTHER_AVATAR_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR);
            #endregion
            #endregion

            #region Availability Checks
            // Only one colour set is usable at a time. In single-character mode the four
            // per-character submenus lose their Left/Right controls and their items are disabled;
            // otherwise the single-character submenu is locked the same way. Removing the controls
            // stops the values from cycling. Enabled = false greys the items and makes the
            // OnListChange handlers ignore them.
            if (!MainScript.ALL_CHARACTER_VEHICLES_MOD)
            {
                GAMEPLAY_FRANKLIN.ResetKey(MenuControls.Right);
                GAMEPLAY_FRANKLIN.ResetKey(MenuControls.Left);
                GAMEPLAY_FRANKLIN_DEFAULT_BLIP_COLOR.Enabled = false;
                GAMEPLAY_FRANKLIN_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR.Enabled = false;

                GAMEPLAY_MICHAEL.ResetKey(MenuControls.Right);
                GAMEPLAY_MICHAEL.ResetKey(MenuControls.Left);
                GAMEPLAY_MICHAEL_DEFAULT_BLIP_COLOR.Enabled = false;
                GAMEPLAY_MICHAEL_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR.Enabled = false;

                GAMEPLAY_TREVOR.ResetKey(MenuControls.Right);
                GAMEPLAY_TREVOR.ResetKey(MenuControls.Left);
                GAMEPLAY_TREVOR_DEFAULT_BLIP_COLOR.Enabled = false;
                GAMEPLAY_TREVOR_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR.Enabled = false;

                GAMEPLAY_OTHER_AVATAR.ResetKey(MenuControls.Right);
                GAMEPLAY_OTHER_AVATAR.ResetKey(MenuControls.Left);
                GAMEPLAY_OTHER_AVATAR_DEFAULT_BLIP_COLOR.Enabled = false;
                GAMEPLAY_OTHER_AVATAR_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR.Enabled = false;
            }
            else
            {
                GAMEPLAY_ACTIVE_CHARACTER_VEHICLES_BLIP_COLOR.ResetKey(MenuControls.Right);
                GAMEPLAY_ACTIVE_CHARACTER_VEHICLES_BLIP_COLOR.ResetKey(MenuControls.Left);
                GAMEPLAY_ACTIVE_CHARACTER_VEHICLES_BLIP_COLOR_DEFAULT_BLIP_COLOR.Enabled = false;
                GAMEPLAY_ACTIVE_CHARACTER_VEHICLES_BLIP_COLOR_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR.Enabled = false;
            }


            #endregion

            #endregion

            #endregion

            #endregion

            #region Swapping Key Bindings Setup

            // Resets the highlighted row on every menu registered so far. It runs again after
            // MAIN_MENU is added at the end, which also covers KEYS.
            MAIN_MENU_POOL.RefreshIndex();
            MAIN_MENU_POOL.FormatDescriptions = true;
            // Added third under MAIN_MENU, so it is item 2.
            KEYS = MAIN_MENU_POOL.AddSubMenu(MAIN_MENU, "KEYS", "~b~Keys Mappings Modifications...Press Enter or A to validate...");
            KEYS.SetMenuWidthOffset(50);
            KEYS.OnListChange += KEYS_OnListChange;
            // Cycling a key list (OnListChange) applies and stages the binding. Selecting the item
            // (OnItemSelect) writes the file, matching the "Press Enter or A to validate" hint in
            // the subtitle.
            KEYS.OnItemSelect += KEYS_OnItemSelect;

            // Each stored setting is a key code. int.Parse throws if the value is absent or not
            // numeric, which would abort construction. GetKeyIndexFromResources turns a valid code
            // into a list position: a stored 116 selects "F5 = 116", and a code not in the list
            // selects "None = 0".
            KEYS_SAVE_VEHICLES = new UIMenuListItem("Save Vehicle Key", KEYBOARDS_KEYS, GetKeyIndexFromResources(int.Parse(MainScript.SCRIPT_SETTINGS.GetValue("KEYS", "SAVE_VEHICLES"))));
            KEYS_UNSAVE_VEHICLES = new UIMenuListItem("Release Vehicle Key", KEYBOARDS_KEYS, GetKeyIndexFromResources(int.Parse(MainScript.SCRIPT_SETTINGS.GetValue("KEYS", "RELEASE_VEHICLES"))));
            KEYS_DISPLAY_SAVED_VEHICLES_ON_MINIMAP = new UIMenuListItem("Blips Display Key", KEYBOARDS_KEYS, GetKeyIndexFromResources(int.Parse(MainScript.SCRIPT_SETTINGS.GetValue("KEYS", "DISPLAY_SAVED_VEHICLES_ON_MINIMAP"))));
            KEYS_DISPLAY_MAIN_MENU = new UIMenuListItem("Menu Display Key", KEYBOARDS_KEYS, GetKeyIndexFromResources(int.Parse(MainScript.SCRIPT_SETTINGS.GetValue("KEYS", "DISPLAY_MAIN_MENU"))));
            // The last argument is the item's description text, shown only for this key item.
            KEYS_SHOW_SAVED_VEHICLE_DETAILS = new UIMenuListItem("S. V. Display Details Key", KEYBOARDS_KEYS, GetKeyIndexFromResources(int.Parse(MainScript.SCRIPT_SETTINGS.GetValue("KEYS", "SHOW_SAVED_VEHICLE_DETAILS"))), "~b~Saved Vehicle Details Screen");

            KEYS.AddItem(KEYS_SAVE_VEHICLES);
            KEYS.AddItem(KEYS_UNSAVE_VEHICLES);
            KEYS.AddItem(KEYS_DISPLAY_SAVED_VEHICLES_ON_MINIMAP);
            KEYS.AddItem(KEYS_DISPLAY_MAIN_MENU);
            KEYS.AddItem(KEYS_SHOW_SAVED_VEHICLE_DETAILS);


            #endregion

            #region Others Changes
            // Puts a "+" label on every submenu entry. It must run after all AddSubMenu calls so
            // both loops see every entry.
            foreach (var item in MAIN_MENU.MenuItems)
            {
                item.SetRightLabel("+");
            }
            foreach (var item in GAMEPLAY.MenuItems)
            {
                item.SetRightLabel("+");
            }

            // These fixed indices follow the AddSubMenu order above. Adding or reordering GAMEPLAY
            // submenus shifts which entry gets which character badge.
            GAMEPLAY.MenuItems[2].SetLeftBadge(UIMenuItem.BadgeStyle.Franklin);
            GAMEPLAY.MenuItems[3].SetLeftBadge(UIMenuItem.BadgeStyle.Michael);
            GAMEPLAY.MenuItems[4].SetLeftBadge(UIMenuItem.BadgeStyle.Trevor);
            GAMEPLAY.MenuItems[5].SetLeftBadge(UIMenuItem.BadgeStyle.Mask);

            // The root menu is registered last; only from here on do ProcessMenus and
            // IsAnyMenuOpen include it.
            MAIN_MENU_POOL.Add(MAIN_MENU);
            MAIN_MENU_POOL.RefreshIndex();
            #endregion



            #region Event Subscriptions
            // Subscribed at the very end of the constructor, so neither handler can run against a
            // half-built menu tree.
            KeyUp += ModMenu_KeyUp;
            Tick += ModMenu_Tick;
            #endregion

        }



        #region 02_Operations

        #region Main Operations


        #region On Tick operations

        /// <summary>
        /// Main Mod's Menu methods handler
        /// Would Handle the User commands After transforming to menu settings
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ModMenu_Tick(object sender, EventArgs e)
        {
            // Runs every frame. The pool draws the open menus and processes their input, and that
            // processing raises the OnItemSelect, OnListChange and OnCheckboxChange handlers
            // below.
            MAIN_MENU_POOL?.ProcessMenus();
            // Gamepad shortcut: control 69 is held in input group 2, control 74 is newly pressed
            // in the same frame, and no menu is open. The last condition means the chord can only
            // open the menu, never close one.
            if (Function.Call<bool>(Hash.IS_CONTROL_PRESSED, 2, 69)
                && Function.Call<bool>(Hash.IS_CONTROL_JUST_PRESSED, 2, 74)
                && !MAIN_MENU_POOL.IsAnyMenuOpen())
            {

                if (MainScript.ENABLE_MOD_GAMEPAD_SUPPORT == 1)
                {
                    // Reuses the keyboard path by faking a KeyUp for the configured menu key, so
                    // the chord does exactly what that key does. Because no menu is open here, the
                    // call always lands in the branch that shows MAIN_MENU.
                    ModMenu_KeyUp(this, new KeyEventArgs(MainScript.DISPLAY_MAIN_MENU_KEY));
                }
                else
                {


                    // notify is never set anywhere, so this check is always true and the
                    // error sound and notification play on every press while gamepad support is
                    // off.
                    if (!notify)
                    {
                        Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "ERROR", "HUD_FRONTEND_DEFAULT_SOUNDSET", 0);
                        // The background colour is set first because it applies to the
                        // notification drawn right after it.
                        Function.Call(Hash._SET_NOTIFICATION_BACKGROUND_COLOR, 6);
                        HelperMethodsRep.DrawCustomNotification("CHAR_SOCIAL_CLUB", "Mod's Gamepad", "Support Disabled...", 2500, 7, 0, false);
                    }
                }

            }




        }

        #endregion

        #region Special Functions

        /// <summary>
        /// Converts a KEYBOARDS_KEYS position back to its key code by parsing the text after '='.
        /// For "F5 = 116" the split gives "F5 " and " 116", and int.Parse accepts the surrounding
        /// spaces, giving 116. A position outside the list throws ArgumentOutOfRangeException.
        /// </summary>
        private int GetUnderLyingKeyValue(int valueIndex)
        {
            return int.Parse(((string)KEYBOARDS_KEYS[valueIndex])
                .Split(new[] { '=' }, StringSplitOptions.RemoveEmptyEntries)[1]);
        }
        /// <summary>
        /// Reverse of GetUnderLyingKeyValue. It scans the whole list without stopping, and for each
        /// entry whose code matches it records IndexOf of that entry's text, which is the first
        /// copy of that text. A duplicated entry such as "Oem1 = 186" therefore maps to its first
        /// position. A code found nowhere leaves the result at 0, the "None = 0" entry.
        /// </summary>
        private int GetKeyIndexFromResources(int InputValue)
        {
            int result = 0;
            foreach (var key in KEYBOARDS_KEYS)
            {
                string entry = (string)key;
                string[] arrVal = entry.Split(new[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
                if (int.Parse(arrVal[1]) == InputValue)
                {
                    result = KEYBOARDS_KEYS.IndexOf(entry);
                }
            }

            return result;
        }
        #endregion

        #region UIMENU Operations

        #region Main Menu Operations

        #region On Item Selected
        /// <summary>
        /// Handles The Colors of the UIMenuSubTitle to Show the Subtitles
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="selectedItem"></param>
        /// <param name="index"></param>
        private void MAIN_MENU_OnItemSelect(UIMenu sender, UIMenuItem selectedItem, int index)
        {
            // Cases follow the AddSubMenu order on MAIN_MENU: 0 is STARTUPS, 1 is GAMEPLAY and 2
            // is KEYS. The chosen submenu's subtitle is recoloured as it opens.
            switch (index)
            {
                case 0:
                    STARTUPS.Subtitle.Color = Color.DodgerBlue;
                    break;
                case 1:
                    GAMEPLAY.Subtitle.Color = Color.DodgerBlue;
                    break;
                case 2:
                    KEYS.Subtitle.Color = Color.DodgerBlue;
                    break;
            }
        }

        #endregion

        #region Checkboxs 
        /// <summary>
        /// Each branch updates the MainScript value, copies the state onto the matching session
        /// checkbox so both menus agree, writes its STARTUP key and saves the file immediately. The
        /// branches are separate ifs, but any given checkbox matches exactly one of them.
        /// </summary>
        private void STARTUPS_OnCheckboxChange(UIMenu sender, UIMenuCheckboxItem checkboxItem, bool Checked)
        {

            #region Notifications Changes
            if (checkboxItem == STARTUPS_NOTIFICATIONS)
            {
                MainScript.NOTIFICATIONS_ENABLED_AT_STARTUP = Checked ? 1 : 0;
                GAMEPLAY_ACTIVE_SETTINGS_SHOW_NOTIFICATIONS.Checked = Checked;

                MainScript.SCRIPT_SETTINGS.SetValue("STARTUP", "ENABLE_NOTIFICATIONS_AT_STARTUP", MainScript.NOTIFICATIONS_ENABLED_AT_STARTUP.ToString());
                MainScript.SCRIPT_SETTINGS.Save();
            }
            #endregion

            #region Big Messages Changes
            if (checkboxItem == STARTUPS_ENABLE_DISPLAY_BIG_MESSAGES)
            {
                MainScript.ENABLE_DISPLAY_BIG_MESSAGES = Checked ? 1 : 0;
                GAMEPLAY_ACTIVE_SETTINGS_ENABLE_DISPLAY_BIG_MESSAGES.Checked = Checked;

                MainScript.SCRIPT_SETTINGS.SetValue("STARTUP", "ENABLE_BIG_MESSAGES", MainScript.ENABLE_DISPLAY_BIG_MESSAGES.ToString());
                MainScript.SCRIPT_SETTINGS.Save();
            }
            #endregion

            #region Mod's Position Updating
            if (checkboxItem == STARTUPS_UPDATE_VEHICLES_POSITIONS)
            {
                MainScript.UPDATE_SAVED_VEHICLES_POSITIONS = Checked ? 1 : 0;
                // Only switching updates off clears the list; switching them back on leaves it as
                // it is.
                if (!Checked)
                {
                    MainScript.TEMP_NO_POSITION_UPDATE_LIST.Clear();
                }
                GAMEPLAY_ACTIVE_SETTINGS_UPDATE_VEHICLES_POSITIONS.Checked = Checked;
                MainScript.SCRIPT_SETTINGS.SetValue("STARTUP", "UPDATE_SAVED_VEHICLES_POSITIONS", MainScript.UPDATE_SAVED_VEHICLES_POSITIONS.ToString());
                MainScript.SCRIPT_SETTINGS.Save();
            }
            #endregion

            #region Multiple Solo Characters Vehicles
            if (checkboxItem == STARTUPS_ALL_CHARACTERS_VEHICLES)
            {
                // The bool flag is written to the file as "1" or "0" at the end of this branch,
                // after the menus have been reconfigured for either direction.
                MainScript.ALL_CHARACTER_VEHICLES_MOD = Checked;
                if (Checked)
                {
                    // When blips are shown, every existing blip is removed and each SCRIPT_HEART
                    // entry's blips are redrawn. The Wait calls yield to the game between steps,
                    // so this handler spans several frames.
                    if (MainScript.LOCATE_SAVED_VEHICLES)
                    {
                        HelperMethodsRep.RemoveAllBlips();
                        Wait(50);
                        foreach (var player in MainScript.SCRIPT_HEART.Values)
                        {
                            HelperMethodsRep.ShowBlip(player);
                            Wait(50);
                        }
                    }

                    // Unlocks the four per-character colour submenus by enabling their items and
                    // restoring Left/Right to the phone controls. It also locks the
                    // single-character submenu, the inverse of the constructor's single-character
                    // setup.
                    GAMEPLAY_FRANKLIN_DEFAULT_BLIP_COLOR.Enabled = true;
                    GAMEPLAY_FRANKLIN_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR.Enabled = true;
                    GAMEPLAY_FRANKLIN.SetKey(MenuControls.Right, GTA.Control.PhoneRight);
                    GAMEPLAY_FRANKLIN.SetKey(MenuControls.Left, GTA.Control.PhoneLeft);

                    GAMEPLAY_MICHAEL_DEFAULT_BLIP_COLOR.Enabled = true;
                    GAMEPLAY_MICHAEL_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR.Enabled = true;
                    GAMEPLAY_MICHAEL.SetKey(MenuControls.Right, GTA.Control.PhoneRight);
                    GAMEPLAY_MICHAEL.SetKey(MenuControls.Left, GTA.Control.PhoneLeft);

                    GAMEPLAY_TREVOR_DEFAULT_BLIP_COLOR.Enabled = true;
                    GAMEPLAY_TREVOR_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR.Enabled = true;
                    GAMEPLAY_TREVOR.SetKey(MenuControls.Right, GTA.Control.PhoneRight);
                    GAMEPLAY_TREVOR.SetKey(MenuControls.Left, GTA.Control.PhoneLeft);

                    GAMEPLAY_OTHER_AVATAR_DEFAULT_BLIP_COLOR.Enabled = true;
                    GAMEPLAY_OTHER_AVATAR_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR.Enabled = true;
                    GAMEPLAY_OTHER_AVATAR.SetKey(MenuControls.Right, GTA.Control.PhoneRight);
                    GAMEPLAY_OTHER_AVATAR.SetKey(MenuControls.Left, GTA.Control.PhoneLeft);

                    GAMEPLAY_ACTIVE_CHARACTER_VEHICLES_BLIP_COLOR_DEFAULT_BLIP_COLOR.Enabled = false;
                    GAMEPLAY_ACTIVE_CHARACTER_VEHICLES_BLIP_COLOR_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR.Enabled = false;
                    GAMEPLAY_ACTIVE_CHARACTER_VEHICLES_BLIP_COLOR.ResetKey(MenuControls.Right);
                    GAMEPLAY_ACTIVE_CHARACTER_VEHICLES_BLIP_COLOR.ResetKey(MenuControls.Left);
                }
                else
                {
                    // Switching to single-character mode clears other characters' spawned vehicles
                    // in the current zone. Each of their virtual vehicles there is marked out of
                    // range, its live vehicle is deleted if one exists, and their ActiveVehicles
                    // list is emptied. Characters with nothing in ACTIVE_ZONE are skipped, and the
                    // active avatar, matched by Name, keeps its vehicles.
                    foreach (var player in MainScript.SCRIPT_HEART.Values)
                    {
                        if (player.Name != MainScript.ACTIVE_AVATAR.Name)
                        {
                            if (player.VirtualVehicles.ContainsKey(MainScript.ACTIVE_ZONE))
                            {
                                foreach (var vh in player.VirtualVehicles[MainScript.ACTIVE_ZONE])
                                {
                                    vh.InRange = false;
                                    vh.RelatedVehicle?.Delete();
                                }
                                player.ActiveVehicles.Clear();
                            }
                        }
                        Wait(50);
                    }

                    // Blips are then rebuilt for the active avatar alone, the only character whose
                    // vehicles remain visible.
                    if (MainScript.LOCATE_SAVED_VEHICLES)
                    {
                        HelperMethodsRep.RemoveAllBlips();
                        Wait(100);
                        HelperMethodsRep.ShowBlip(MainScript.ACTIVE_AVATAR);
                    }

                    // Exact inverse of the checked branch: the per-character submenus are locked
                    // and the single-character submenu is unlocked.
                    GAMEPLAY_FRANKLIN.ResetKey(MenuControls.Right);
                    GAMEPLAY_FRANKLIN.ResetKey(MenuControls.Left);
                    GAMEPLAY_FRANKLIN_DEFAULT_BLIP_COLOR.Enabled = false;
                    GAMEPLAY_FRANKLIN_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR.Enabled = false;

                    GAMEPLAY_MICHAEL.ResetKey(MenuControls.Right);
                    GAMEPLAY_MICHAEL.ResetKey(MenuControls.Left);
                    GAMEPLAY_MICHAEL_DEFAULT_BLIP_COLOR.Enabled = false;
                    GAMEPLAY_MICHAEL_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR.Enabled = false;

                    GAMEPLAY_TREVOR.ResetKey(MenuControls.Right);
                    GAMEPLAY_TREVOR.ResetKey(MenuControls.Left);
                    GAMEPLAY_TREVOR_DEFAULT_BLIP_COLOR.Enabled = false;
                    GAMEPLAY_TREVOR_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR.Enabled = false;

                    GAMEPLAY_OTHER_AVATAR.ResetKey(MenuControls.Right);
                    GAMEPLAY_OTHER_AVATAR.ResetKey(MenuControls.Left);
                    GAMEPLAY_OTHER_AVATAR_DEFAULT_BLIP_COLOR.Enabled = false;
                    GAMEPLAY_OTHER_AVATAR_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR.Enabled = false;

                    GAMEPLAY_ACTIVE_CHARACTER_VEHICLES_BLIP_COLOR.SetKey(MenuControls.Right, GTA.Control.PhoneRight);
                    GAMEPLAY_ACTIVE_CHARACTER_VEHICLES_BLIP_COLOR.SetKey(MenuControls.Left, GTA.Control.PhoneLeft);
                    GAMEPLAY_ACTIVE_CHARACTER_VEHICLES_BLIP_COLOR_DEFAULT_BLIP_COLOR.Enabled = true;
                    GAMEPLAY_ACTIVE_CHARACTER_VEHICLES_BLIP_COLOR_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR.Enabled = true;

                }
                MainScript.SCRIPT_SETTINGS.SetValue("STARTUP", "ALL_CHARACTERS_VEHICLES_AVAILABLE", MainScript.ALL_CHARACTER_VEHICLES_MOD ? "1" : "0");
                MainScript.SCRIPT_SETTINGS.Save();
            }
            #endregion

            #region Saved Vehicle Details
            // Auto-hide gates show-on-entry. Unchecking it greys show-on-entry out in both menus,
            // and checking it makes it available again. The checked value of show-on-entry is left
            // unchanged either way.
            if (checkboxItem == STARTUPS_AUTO_HIDE_SAVED_VEHICLE_DETAILS)
            {
                MainScript.AUTO_HIDE_SAVED_VEHICLES_DETAILS_AT_START_UP = Checked ? 1 : 0;
                GAMEPLAY_ACTIVE_SETTINGS_AUTO_HIDE_SAVED_VEHICLES_DETAILS.Checked = Checked;
                if (MainScript.AUTO_HIDE_SAVED_VEHICLES_DETAILS_AT_START_UP == 0)
                {
                    STARTUPS_SHOW_SAVED_VEHICLE_DETAILS_WHEN_ENTERING_SAVED_VEHICLE.Enabled = false;
                    GAMEPLAY_ACTIVE_SETTINGS_SHOW_SAVED_VEHICLE_DETAILS_WHEN_ENTERING_SAVED_VEHICLE.Enabled = false;
                }
                else
                {
                    STARTUPS_SHOW_SAVED_VEHICLE_DETAILS_WHEN_ENTERING_SAVED_VEHICLE.Enabled = true;
                    GAMEPLAY_ACTIVE_SETTINGS_SHOW_SAVED_VEHICLE_DETAILS_WHEN_ENTERING_SAVED_VEHICLE.Enabled = true;
                }
                MainScript.SCRIPT_SETTINGS.SetValue("STARTUP", "AUTO_HIDE_SAVED_VEHICLES_DETAILS_AT_STARTUP", MainScript.AUTO_HIDE_SAVED_VEHICLES_DETAILS_AT_START_UP);
                MainScript.SCRIPT_SETTINGS.Save();
            }
            if (checkboxItem == STARTUPS_SHOW_SAVED_VEHICLE_DETAILS_WHEN_ENTERING_SAVED_VEHICLE)
            {
                MainScript.SHOW_SAVED_VEHICLE_DETAILS_WINDOW_WHEN_ENTERING_SAVED_VEHICLE = Checked ? 1 : 0;
                GAMEPLAY_ACTIVE_SETTINGS_SHOW_SAVED_VEHICLE_DETAILS_WHEN_ENTERING_SAVED_VEHICLE.Checked = Checked;
                MainScript.SCRIPT_SETTINGS.SetValue("STARTUP", "SHOW_SAVED_VEHICLE_DETAILS_WINDOW_WHEN_ENTERING_SAVED_VEHICLE", MainScript.SHOW_SAVED_VEHICLE_DETAILS_WINDOW_WHEN_ENTERING_SAVED_VEHICLE);
                MainScript.SCRIPT_SETTINGS.Save();
            }

            // The details window gates both of its sub-options in both menus, and its new state
            // decides whether all four items are enabled.
            if (checkboxItem == STARTUPS_ENABLE_SAVED_VEHICLE_DETAILS_WINDOW)
            {
                MainScript.ENABLE_SAVED_VEHICLE_DETAILS_WINDOW = Checked ? 1 : 0;
                GAMEPLAY_ACTIVE_SETTINGS_ENABLE_SAVED_VEHICLE_DETAILS_WINDOW.Checked = Checked;
                STARTUPS_AUTO_HIDE_SAVED_VEHICLE_DETAILS.Enabled = MainScript.ENABLE_SAVED_VEHICLE_DETAILS_WINDOW == 1 ? true : false;
                STARTUPS_SHOW_SAVED_VEHICLE_DETAILS_WHEN_ENTERING_SAVED_VEHICLE.Enabled = MainScript.ENABLE_SAVED_VEHICLE_DETAILS_WINDOW == 1 ? true : false;
                GAMEPLAY_ACTIVE_SETTINGS_AUTO_HIDE_SAVED_VEHICLES_DETAILS.Enabled = MainScript.ENABLE_SAVED_VEHICLE_DETAILS_WINDOW == 1 ? true : false;
                GAMEPLAY_ACTIVE_SETTINGS_SHOW_SAVED_VEHICLE_DETAILS_WHEN_ENTERING_SAVED_VEHICLE.Enabled = MainScript.ENABLE_SAVED_VEHICLE_DETAILS_WINDOW == 1 ? true : false;
                MainScript.SCRIPT_SETTINGS.SetValue("STARTUP", "ENABLE_SAVED_VEHICLE_DETAILS_WINDOW", MainScript.ENABLE_SAVED_VEHICLE_DETAILS_WINDOW);
                MainScript.SCRIPT_SETTINGS.Save();
            }
            #endregion

            #region Gamepad Support
            // ModMenu_Tick reads this value on each chord press to decide between opening the menu
            // and playing the error notice.
            if (checkboxItem == STARTUPS_ENABLE_MOD_GAMEPAD_SUPPORT)
            {
                MainScript.ENABLE_MOD_GAMEPAD_SUPPORT = Checked ? 1 : 0;
                GAMEPLAY_ACTIVE_SETTINGS_ENABLE_MOD_GAMEPAD_SUPPORT.Checked = Checked;
                MainScript.SCRIPT_SETTINGS.SetValue("STARTUP", "ENABLE_MOD_GAMEPAD_SUPPORT", MainScript.ENABLE_MOD_GAMEPAD_SUPPORT);
                MainScript.SCRIPT_SETTINGS.Save();
            }
            #endregion
        }
        #endregion

        #endregion

        #region Gameplay Settings

        #region On Item Selected
        /// <summary>
        /// Handles The Colors of the UIMenuSubTitle to Show the Subtitles
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="selectedItem"></param>
        /// <param name="index"></param>
        private void GAMEPLAY_OnItemSelect(UIMenu sender, UIMenuItem selectedItem, int index)
        {
            // Cases follow the GAMEPLAY AddSubMenu order. The three named character submenus get
            // their own subtitle colours and the others get DodgerBlue.
            switch (index)
            {
                case 0:
                    GAMEPLAY_ACTIVE_SETTINGS.Subtitle.Color = Color.DodgerBlue;
                    break;
                case 1:
                    GAMEPLAY_ACTIVE_CHARACTER_VEHICLES_BLIP_COLOR.Subtitle.Color = Color.DodgerBlue;
                    break;
                case 2:
                    GAMEPLAY_FRANKLIN.Subtitle.Color = Color.Green;
                    break;
                case 3:
                    GAMEPLAY_MICHAEL.Subtitle.Color = Color.RoyalBlue;
                    break;
                case 4:
                    GAMEPLAY_TREVOR.Subtitle.Color = Color.Orange;
                    break;
                case 5:
                    GAMEPLAY_OTHER_AVATAR.Subtitle.Color = Color.DodgerBlue;
                    break;
            }
        }

        #endregion

        #region List Changed
        #region Single Solo Character Mod
        /// <summary>
        /// In single-character mode only the MainScript values change, and blips are redrawn for
        /// the active avatar alone, since only its vehicles are shown. newIndex is the colour
        /// itself because BLIPS_COLORS holds 0 to 84 in order; moving to position 12 stores colour
        /// 12. The Enabled check makes the handler ignore changes while the item is disabled.
        /// </summary>
        private void GAMEPLAY_ACTIVE_CHARACTER_VEHICLES_BLIP_COLOR_OnListChange(UIMenu sender, UIMenuListItem listItem, int newIndex)
        {
            #region Default Blip Color
            if (listItem.Enabled && listItem == GAMEPLAY_ACTIVE_CHARACTER_VEHICLES_BLIP_COLOR_DEFAULT_BLIP_COLOR)
            {
                MainScript.ACTIVE_CHARACTER_VEHICLES_ONLY_DEFAULT_BLIP_COLOR = newIndex;
                if (MainScript.LOCATE_SAVED_VEHICLES)
                {
                    HelperMethodsRep.RemoveAllBlips();
                    Wait(100);
                    HelperMethodsRep.ShowBlip(MainScript.ACTIVE_AVATAR);
                }
                MainScript.SCRIPT_SETTINGS.SetValue("GAMEPLAY", "ACTIVE_CHARACTER_VEHICLES_ONLY_DEFAULT_BLIP_COLOR", MainScript.ACTIVE_CHARACTER_VEHICLES_ONLY_DEFAULT_BLIP_COLOR);
                MainScript.SCRIPT_SETTINGS.Save();
            }

            #endregion

            #region Active & Last Used Vehicle Blip Color
            if (listItem.Enabled && listItem == GAMEPLAY_ACTIVE_CHARACTER_VEHICLES_BLIP_COLOR_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR)
            {
                MainScript.ACTIVE_CHARACTER_VEHICLES_ONLY_ACTIVE_AND_LAST_USED_SAVED_VEHICLE_BLIP_COLOR = newIndex;
                if (MainScript.LOCATE_SAVED_VEHICLES)
                {
                    HelperMethodsRep.RemoveAllBlips();
                    Wait(100);
                    HelperMethodsRep.ShowBlip(MainScript.ACTIVE_AVATAR);
                }
                MainScript.SCRIPT_SETTINGS.SetValue("GAMEPLAY", "ACTIVE_CHARACTER_VEHICLES_ONLY_ACTIVE_AND_LAST_USED_SAVED_VEHICLE_BLIP_COLOR", MainScript.ACTIVE_CHARACTER_VEHICLES_ONLY_ACTIVE_AND_LAST_USED_SAVED_VEHICLE_BLIP_COLOR);
                MainScript.SCRIPT_SETTINGS.Save();
            }

            #endregion
        }
        #endregion
        #region Franklin
        /// <summary>
        /// Besides the MainScript value, writes the colour onto the SCRIPT_HEART entry keyed
        /// "FRANKLIN"; the dictionary indexer throws if that key is absent. It then rebuilds every
        /// character's blips, because these items are enabled only while all characters are
        /// visible. Each change goes to the GAMEPLAY section and is saved at once.
        /// </summary>
        private void GAMEPLAY_FRANKLIN_OnListChange(UIMenu sender, UIMenuListItem listItem, int newIndex)
        {
            #region Default Blip Color
            if (listItem.Enabled && listItem == GAMEPLAY_FRANKLIN_DEFAULT_BLIP_COLOR)
            {
                MainScript.FRANKLIN_DEFAULT_BLIP_COLOR = newIndex;
                MainScript.SCRIPT_HEART["FRANKLIN"].BlipNativeColor = MainScript.FRANKLIN_DEFAULT_BLIP_COLOR;
                if (MainScript.LOCATE_SAVED_VEHICLES)
                {
                    HelperMethodsRep.RemoveAllBlips();
                    Wait(50);
                    foreach (var p in MainScript.SCRIPT_HEART.Values)
                    {
                        HelperMethodsRep.ShowBlip(p);
                        Wait(50);
                    }
                }
                MainScript.SCRIPT_SETTINGS.SetValue("GAMEPLAY", "FRANKLIN_DEFAULT_BLIP_COLOR", MainScript.FRANKLIN_DEFAULT_BLIP_COLOR);
                MainScript.SCRIPT_SETTINGS.Save();
            }

            #endregion


            #region Active & Last Used Blip Color
            // The active and last-used colour is stored in LastUsedVehicleBlipColor, separate from
            // BlipNativeColor, and is redrawn and saved the same way.
            if (listItem.Enabled && listItem == GAMEPLAY_FRANKLIN_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR)
            {
                MainScript.FRANKLIN_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR = newIndex;
                MainScript.SCRIPT_HEART["FRANKLIN"].LastUsedVehicleBlipColor = MainScript.FRANKLIN_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR;
                if (MainScript.LOCATE_SAVED_VEHICLES)
                {
                    HelperMethodsRep.RemoveAllBlips();
                    Wait(50);
                    foreach (var p in MainScript.SCRIPT_HEART.Values)
                    {
                        HelperMethodsRep.ShowBlip(p);
                        Wait(50);
                    }
                }
                MainScript.SCRIPT_SETTINGS.SetValue("GAMEPLAY", "FRANKLIN_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR", MainScript.FRANKLIN_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR);
                MainScript.SCRIPT_SETTINGS.Save();
            }

            #endregion
        }
        #endregion

        #region Michael
        /// <summary>
        /// Same flow as Franklin's handler, but it writes to the "MICHAEL" SCRIPT_HEART entry and
        /// its own settings keys.
        /// </summary>
        private void GAMEPLAY_MICHAEL_OnListChange(UIMenu sender, UIMenuListItem listItem, int newIndex)
        {
            #region Default Blip Color
            if (listItem.Enabled && listItem == GAMEPLAY_MICHAEL_DEFAULT_BLIP_COLOR)
            {
                MainScript.MICHAEL_DEFAULT_BLIP_COLOR = newIndex;
                MainScript.SCRIPT_HEART["MICHAEL"].BlipNativeColor = MainScript.MICHAEL_DEFAULT_BLIP_COLOR;
                if (MainScript.LOCATE_SAVED_VEHICLES)
                {
                    HelperMethodsRep.RemoveAllBlips();
                    Wait(50);
                    foreach (var p in MainScript.SCRIPT_HEART.Values)
                    {
                        HelperMethodsRep.ShowBlip(p);
                        Wait(50);
                    }
                }
                MainScript.SCRIPT_SETTINGS.SetValue("GAMEPLAY", "MICHAEL_DEFAULT_BLIPCOLOR", MainScript.MICHAEL_DEFAULT_BLIP_COLOR);
                MainScript.SCRIPT_SETTINGS.Save();
            }

            #endregion


            #region Active & Last Used Blip Color
            if (listItem.Enabled && listItem == GAMEPLAY_MICHAEL_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR)
            {
                MainScript.MICHAEL_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR = newIndex;
                MainScript.SCRIPT_HEART["MICHAEL"].LastUsedVehicleBlipColor = MainScript.MICHAEL_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR;
                if (MainScript.LOCATE_SAVED_VEHICLES)
                {
                    HelperMethodsRep.RemoveAllBlips();
                    Wait(50);
                    foreach (var p in MainScript.SCRIPT_HEART.Values)
                    {
                        HelperMethodsRep.ShowBlip(p);
                        Wait(50);
                    }
                }
                MainScript.SCRIPT_SETTINGS.SetValue("GAMEPLAY", "MICHAEL_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR", MainScript.MICHAEL_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR);
                MainScript.SCRIPT_SETTINGS.Save();

            }

            #endregion
        }


        #endregion

        #region Trevor
        /// <summary>
        /// Same flow as Franklin's handler, but it writes to the "TREVOR" SCRIPT_HEART entry and
        /// its own settings keys.
        /// </summary>
        private void GAMEPLAY_TREVOR_OnListChange(UIMenu sender, UIMenuListItem listItem, int newIndex)
        {
            #region Default Blip Color
            if (listItem.Enabled && listItem == GAMEPLAY_TREVOR_DEFAULT_BLIP_COLOR)
            {
                MainScript.TREVOR_DEFAULT_BLIP_COLOR = newIndex;
                MainScript.SCRIPT_HEART["TREVOR"].BlipNativeColor = MainScript.TREVOR_DEFAULT_BLIP_COLOR;
                if (MainScript.LOCATE_SAVED_VEHICLES)
                {
                    HelperMethodsRep.RemoveAllBlips();
                    Wait(50);
                    foreach (var p in MainScript.SCRIPT_HEART.Values)
                    {
                        HelperMethodsRep.ShowBlip(p);
                        Wait(50);
                    }
                }
                MainScript.SCRIPT_SETTINGS.SetValue("GAMEPLAY", "TREVOR_DEFAULT_BLIP_COLOR", MainScript.TREVOR_DEFAULT_BLIP_COLOR);
                MainScript.SCRIPT_SETTINGS.Save();
            }

            #endregion


            #region Active & Last Used Blip Color
            if (listItem.Enabled && listItem == GAMEPLAY_TREVOR_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR)
            {
                MainScript.TREVOR_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR = newIndex;
                MainScript.SCRIPT_HEART["TREVOR"].LastUsedVehicleBlipColor = MainScript.TREVOR_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR;
                if (MainScript.LOCATE_SAVED_VEHICLES)
                {
                    HelperMethodsRep.RemoveAllBlips();
                    Wait(50);
                    foreach (var p in MainScript.SCRIPT_HEART.Values)
                    {
                        HelperMethodsRep.ShowBlip(p);
                        Wait(50);
                    }
                }
                MainScript.SCRIPT_SETTINGS.SetValue("GAMEPLAY", "TREVOR_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR", MainScript.TREVOR_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR);
                MainScript.SCRIPT_SETTINGS.Save();

            }

            #endregion
        }

        #endregion

        #region Other Avatar
        /// <summary>
        /// Same flow as Franklin's handler, but it writes to the "OTHERS" SCRIPT_HEART entry and
        /// its own settings keys.
        /// </summary>
        private void GAMEPLAY_OTHER_AVATAR_OnListChange(UIMenu sender, UIMenuListItem listItem, int newIndex)
        {
            #region Default Blip Color
            if (listItem.Enabled && listItem == GAMEPLAY_OTHER_AVATAR_DEFAULT_BLIP_COLOR)
            {
                MainScript.OTHER_AVATAR_DEFAULT_BLIP_COLOR = newIndex;
                MainScript.SCRIPT_HEART["OTHERS"].BlipNativeColor = MainScript.OTHER_AVATAR_DEFAULT_BLIP_COLOR;
                if (MainScript.LOCATE_SAVED_VEHICLES)
                {
                    HelperMethodsRep.RemoveAllBlips();
                    Wait(50);
                    foreach (var p in MainScript.SCRIPT_HEART.Values)
                    {
                        HelperMethodsRep.ShowBlip(p);
                        Wait(50);
                    }
                }
                MainScript.SCRIPT_SETTINGS.SetValue("GAMEPLAY", "OTHER_AVATAR_DEFAULT_BLIP_COLOR", MainScript.OTHER_AVATAR_DEFAULT_BLIP_COLOR);
                MainScript.SCRIPT_SETTINGS.Save();
            }

            #endregion


            #region Active & Last Used Blip Color
            if (listItem.Enabled && listItem == GAMEPLAY_OTHER_AVATAR_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR)
            {
                MainScript.OTHER_AVATAR_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR = newIndex;
                MainScript.SCRIPT_HEART["OTHERS"].LastUsedVehicleBlipColor = MainScript.OTHER_AVATAR_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR;
                if (MainScript.LOCATE_SAVED_VEHICLES)
                {
                    HelperMethodsRep.RemoveAllBlips();
                    Wait(50);
                    foreach (var p in MainScript.SCRIPT_HEART.Values)
                    {
                        HelperMethodsRep.ShowBlip(p);
                        Wait(50);
                    }
                }
                MainScript.SCRIPT_SETTINGS.SetValue("GAMEPLAY", "OTHER_AVATAR_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR", MainScript.OTHER_AVATAR_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR);
                MainScript.SCRIPT_SETTINGS.Save();

            }

            #endregion
        }
        #endregion

        #endregion

        #region Checkboxes
        /// <summary>
        /// Session counterpart of STARTUPS_OnCheckboxChange. It writes the same MainScript fields,
        /// so each change takes effect now. It writes nothing to SCRIPT_SETTINGS and leaves the
        /// startup checkboxes as they are.
        /// </summary>
        private void GAMEPLAY_ACTIVE_SETTINGS_OnCheckboxChange(UIMenu sender, UIMenuCheckboxItem checkboxItem, bool Checked)
        {

            #region Notifications Changes
            if (checkboxItem == GAMEPLAY_ACTIVE_SETTINGS_SHOW_NOTIFICATIONS)
            {
                MainScript.NOTIFICATIONS_ENABLED_AT_STARTUP = Checked ? 1 : 0;
            }
            #endregion

            #region Big Messages Changes
            if (checkboxItem == GAMEPLAY_ACTIVE_SETTINGS_ENABLE_DISPLAY_BIG_MESSAGES)
            {
                MainScript.ENABLE_DISPLAY_BIG_MESSAGES = Checked ? 1 : 0;
            }
            #endregion

            #region Mod's Position Updating
            if (checkboxItem == GAMEPLAY_ACTIVE_SETTINGS_UPDATE_VEHICLES_POSITIONS)
            {
                MainScript.UPDATE_SAVED_VEHICLES_POSITIONS = Checked ? 1 : 0;
            }
            #endregion

            #region Multiple Solo Characters Vehicles
            // Same mode switch as the startup handler: it despawns other characters' vehicles when
            // turned off and swaps which colour submenus are usable. The flag is not persisted
            // here.
            if (checkboxItem == GAMEPLAY_ACTIVE_SETTINGS_ALL_CHARACTERS_VEHICLES)
            {
                MainScript.ALL_CHARACTER_VEHICLES_MOD = Checked;
                if (Checked)
                {
                    if (MainScript.LOCATE_SAVED_VEHICLES)
                    {
                        HelperMethodsRep.RemoveAllBlips();
                        Wait(50);
                        foreach (var player in MainScript.SCRIPT_HEART.Values)
                        {
                            HelperMethodsRep.ShowBlip(player);
                            Wait(50);
                        }
                    }

                    GAMEPLAY_FRANKLIN_DEFAULT_BLIP_COLOR.Enabled = true;
                    GAMEPLAY_FRANKLIN_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR.Enabled = true;
                    GAMEPLAY_FRANKLIN.SetKey(MenuControls.Right, GTA.Control.PhoneRight);
                    GAMEPLAY_FRANKLIN.SetKey(MenuControls.Left, GTA.Control.PhoneLeft);

                    GAMEPLAY_MICHAEL_DEFAULT_BLIP_COLOR.Enabled = true;
                    GAMEPLAY_MICHAEL_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR.Enabled = true;
                    GAMEPLAY_MICHAEL.SetKey(MenuControls.Right, GTA.Control.PhoneRight);
                    GAMEPLAY_MICHAEL.SetKey(MenuControls.Left, GTA.Control.PhoneLeft);

                    GAMEPLAY_TREVOR_DEFAULT_BLIP_COLOR.Enabled = true;
                    GAMEPLAY_TREVOR_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR.Enabled = true;
                    GAMEPLAY_TREVOR.SetKey(MenuControls.Right, GTA.Control.PhoneRight);
                    GAMEPLAY_TREVOR.SetKey(MenuControls.Left, GTA.Control.PhoneLeft);

                    GAMEPLAY_OTHER_AVATAR_DEFAULT_BLIP_COLOR.Enabled = true;
                    GAMEPLAY_OTHER_AVATAR_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR.Enabled = true;
                    GAMEPLAY_OTHER_AVATAR.SetKey(MenuControls.Right, GTA.Control.PhoneRight);
                    GAMEPLAY_OTHER_AVATAR.SetKey(MenuControls.Left, GTA.Control.PhoneLeft);

                    GAMEPLAY_ACTIVE_CHARACTER_VEHICLES_BLIP_COLOR_DEFAULT_BLIP_COLOR.Enabled = false;
                    GAMEPLAY_ACTIVE_CHARACTER_VEHICLES_BLIP_COLOR_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR.Enabled = false;
                    GAMEPLAY_ACTIVE_CHARACTER_VEHICLES_BLIP_COLOR.ResetKey(MenuControls.Right);
                    GAMEPLAY_ACTIVE_CHARACTER_VEHICLES_BLIP_COLOR.ResetKey(MenuControls.Left);
                }
                else
                {
                    foreach (var player in MainScript.SCRIPT_HEART.Values)
                    {
                        if (player.Name != MainScript.ACTIVE_AVATAR.Name)
                        {
                            if (player.VirtualVehicles.ContainsKey(MainScript.ACTIVE_ZONE))
                            {
                                foreach (var vh in player.VirtualVehicles[MainScript.ACTIVE_ZONE])
                                {
                                    vh.InRange = false;
                                    vh.RelatedVehicle?.Delete();
                                }
                                player.ActiveVehicles.Clear();
                            }
                        }
                        Wait(50);
                    }

                    if (MainScript.LOCATE_SAVED_VEHICLES)
                    {
                        HelperMethodsRep.RemoveAllBlips();
                        Wait(100);
                        HelperMethodsRep.ShowBlip(MainScript.ACTIVE_AVATAR);
                    }

                    GAMEPLAY_FRANKLIN.ResetKey(MenuControls.Right);
                    GAMEPLAY_FRANKLIN.ResetKey(MenuControls.Left);
                    GAMEPLAY_FRANKLIN_DEFAULT_BLIP_COLOR.Enabled = false;
                    GAMEPLAY_FRANKLIN_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR.Enabled = false;

                    GAMEPLAY_MICHAEL.ResetKey(MenuControls.Right);
                    GAMEPLAY_MICHAEL.ResetKey(MenuControls.Left);
                    GAMEPLAY_MICHAEL_DEFAULT_BLIP_COLOR.Enabled = false;
                    GAMEPLAY_MICHAEL_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR.Enabled = false;

                    GAMEPLAY_TREVOR.ResetKey(MenuControls.Right);
                    GAMEPLAY_TREVOR.ResetKey(MenuControls.Left);
                    GAMEPLAY_TREVOR_DEFAULT_BLIP_COLOR.Enabled = false;
                    GAMEPLAY_TREVOR_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR.Enabled = false;

                    GAMEPLAY_OTHER_AVATAR.ResetKey(MenuControls.Right);
                    GAMEPLAY_OTHER_AVATAR.ResetKey(MenuControls.Left);
                    GAMEPLAY_OTHER_AVATAR_DEFAULT_BLIP_COLOR.Enabled = false;
                    GAMEPLAY_OTHER_AVATAR_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR.Enabled = false;

                    GAMEPLAY_ACTIVE_CHARACTER_VEHICLES_BLIP_COLOR.SetKey(MenuControls.Right, GTA.Control.PhoneRight);
                    GAMEPLAY_ACTIVE_CHARACTER_VEHICLES_BLIP_COLOR.SetKey(MenuControls.Left, GTA.Control.PhoneLeft);
                    GAMEPLAY_ACTIVE_CHARACTER_VEHICLES_BLIP_COLOR_DEFAULT_BLIP_COLOR.Enabled = true;
                    GAMEPLAY_ACTIVE_CHARACTER_VEHICLES_BLIP_COLOR_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR.Enabled = true;

                }
            }
            #endregion

            #region Saved Vehicle Details
            // Only the session menu's show-on-entry item is greyed out or restored here; the
            // startup item keeps its state.
            if (checkboxItem == GAMEPLAY_ACTIVE_SETTINGS_AUTO_HIDE_SAVED_VEHICLES_DETAILS)
            {
                MainScript.AUTO_HIDE_SAVED_VEHICLES_DETAILS_AT_START_UP = Checked ? 1 : 0;
                if (MainScript.AUTO_HIDE_SAVED_VEHICLES_DETAILS_AT_START_UP == 0)
                {
                    GAMEPLAY_ACTIVE_SETTINGS_SHOW_SAVED_VEHICLE_DETAILS_WHEN_ENTERING_SAVED_VEHICLE.Enabled = false;
                }
                else
                {
                    GAMEPLAY_ACTIVE_SETTINGS_SHOW_SAVED_VEHICLE_DETAILS_WHEN_ENTERING_SAVED_VEHICLE.Enabled = true;
                }
            }
            if (checkboxItem == GAMEPLAY_ACTIVE_SETTINGS_SHOW_SAVED_VEHICLE_DETAILS_WHEN_ENTERING_SAVED_VEHICLE)
            {
                MainScript.SHOW_SAVED_VEHICLE_DETAILS_WINDOW_WHEN_ENTERING_SAVED_VEHICLE = Checked ? 1 : 0;
            }

            // Gates only the session menu's two sub-options; the startup items keep their enabled
            // state.
            if (checkboxItem == GAMEPLAY_ACTIVE_SETTINGS_ENABLE_SAVED_VEHICLE_DETAILS_WINDOW)
            {
                MainScript.ENABLE_SAVED_VEHICLE_DETAILS_WINDOW = Checked ? 1 : 0;
                GAMEPLAY_ACTIVE_SETTINGS_AUTO_HIDE_SAVED_VEHICLES_DETAILS.Enabled = MainScript.ENABLE_SAVED_VEHICLE_DETAILS_WINDOW == 1 ? true : false;
                GAMEPLAY_ACTIVE_SETTINGS_SHOW_SAVED_VEHICLE_DETAILS_WHEN_ENTERING_SAVED_VEHICLE.Enabled = MainScript.ENABLE_SAVED_VEHICLE_DETAILS_WINDOW == 1 ? true : false;
            }
            #endregion

            #region Gamepad Support
            if (checkboxItem == GAMEPLAY_ACTIVE_SETTINGS_ENABLE_MOD_GAMEPAD_SUPPORT)
            {
                MainScript.ENABLE_MOD_GAMEPAD_SUPPORT = Checked ? 1 : 0;
            }
            #endregion
        }
        #endregion
        #endregion

        #region Keys Settings

        #region List Changed
        /// <summary>
        /// Each branch turns the new list position into a key code and applies it to MainScript at
        /// once, so the new key works immediately. It then stages the code in SCRIPT_SETTINGS
        /// without saving; KEYS_OnItemSelect does the save. Cycling to "F5 = 116" sets Keys.F5 and
        /// stages 116, and choosing "None = 0" binds Keys.None.
        /// </summary>
        private void KEYS_OnListChange(UIMenu sender, UIMenuListItem listItem, int newIndex)
        {
            #region Save Vehicle Key Changes

            if (listItem == KEYS_SAVE_VEHICLES)
            {
                int keyCode = GetUnderLyingKeyValue(newIndex);
                MainScript.SAVE_VEHICLE_KEY = (Keys)keyCode;
                MainScript.SCRIPT_SETTINGS.SetValue("KEYS",
                    "SAVE_VEHICLES", keyCode);
            }
            #endregion

            #region Release Vehicle Key Changes
            if (listItem == KEYS_UNSAVE_VEHICLES)
            {
                int keyCode = GetUnderLyingKeyValue(newIndex);
                MainScript.UNSAVE_VEHICLE_KEY = (Keys)keyCode;
                MainScript.SCRIPT_SETTINGS.SetValue("KEYS",
                    "RELEASE_VEHICLES", keyCode);
            }
            #endregion

            #region Display Saved Vehicles on Minimap Changes
            if (listItem == KEYS_DISPLAY_SAVED_VEHICLES_ON_MINIMAP)
            {
                int keyCode = GetUnderLyingKeyValue(newIndex);
                MainScript.DISPLAY_SAVED_VEHICLES_ON_MINIMAP_KEY = (Keys)keyCode;
                MainScript.SCRIPT_SETTINGS.SetValue("KEYS",
                    "DISPLAY_SAVED_VEHICLES_ON_MINIMAP", keyCode);
            }
            #endregion
            #region Display Main Menu Command Changes
            if (listItem == KEYS_DISPLAY_MAIN_MENU)
            {
                int keyCode = GetUnderLyingKeyValue(newIndex);
                // Changing this key also changes what ModMenu_KeyUp reacts to, and therefore what
                // the gamepad chord fakes.
                MainScript.DISPLAY_MAIN_MENU_KEY = (Keys)keyCode;
                MainScript.SCRIPT_SETTINGS.SetValue("KEYS",
                    "DISPLAY_MAIN_MENU", keyCode);
            }
            #endregion

            #region Show Saved Vehicle Details Screen
            if (listItem == KEYS_SHOW_SAVED_VEHICLE_DETAILS)
            {
                int keyCode = GetUnderLyingKeyValue(newIndex);
                MainScript.SHOW_SAVED_VEHICLE_DETAILS_KEY = (Keys)keyCode;
                MainScript.SCRIPT_SETTINGS.SetValue("KEYS",
                    "SHOW_SAVED_VEHICLE_DETAILS", keyCode);
            }
            #endregion





        }


        #endregion

        #region Item Selected
        /// <summary>
        /// Selecting any of the five key items saves the whole settings file. That save also writes
        /// every other key change staged since the last save.
        /// </summary>
        private void KEYS_OnItemSelect(UIMenu sender, UIMenuItem selectedItem, int index)
        {
            if (selectedItem == KEYS_SAVE_VEHICLES)
            {
                MainScript.SCRIPT_SETTINGS.Save();
            }
            if (selectedItem == KEYS_UNSAVE_VEHICLES)
            {
                MainScript.SCRIPT_SETTINGS.Save();
            }
            if (selectedItem == KEYS_DISPLAY_SAVED_VEHICLES_ON_MINIMAP)
            {
                MainScript.SCRIPT_SETTINGS.Save();
            }
            if (selectedItem == KEYS_DISPLAY_MAIN_MENU)
            {
                MainScript.SCRIPT_SETTINGS.Save();
            }
            if (selectedItem == KEYS_SHOW_SAVED_VEHICLE_DETAILS)
            {
                MainScript.SCRIPT_SETTINGS.Save();
            }
        }

        #endregion
        #endregion




        #endregion


        #endregion

        #endregion

        #region EventsSubscribed

        #region KeyBoard Events

        #region On Key Up
        /// <summary>
        /// Display Mods Menu
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ModMenu_KeyUp(object sender, KeyEventArgs e)
        {
            // The configured menu key toggles the menu. With no menu open it shows MAIN_MENU;
            // otherwise it closes every menu in the pool, whether the open one is the root or a
            // submenu.
            if (e.KeyCode == MainScript.DISPLAY_MAIN_MENU_KEY)
            {
                if (!MAIN_MENU_POOL.IsAnyMenuOpen())
                {
                    if (!MAIN_MENU.Visible)
                    {
                        MAIN_MENU.Visible = true;
                    }
                }
                else
                {
                    MAIN_MENU_POOL.CloseAllMenus();
                }
            }
        }
        #endregion
        #endregion

        #endregion

    }
}
