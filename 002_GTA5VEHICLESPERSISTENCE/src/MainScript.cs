/*
 * Sets up the mod's shared state when the script is constructed. It loads the settings file, reads
 * startup options, key bindings and blip colours into static properties, and builds one GameAvatar
 * per saved-vehicles folder (Franklin, Michael, Trevor and Others) into the SCRIPT_HEART
 * dictionary. Each avatar's saved vehicles are read from its folder when that folder exists, and
 * the folder is created when it doesn't. The key and tick handlers are attached only after all of
 * that succeeds, so a missing settings file or a bad value stops the script before any handler is
 * attached. A first-chance exception hook then logs exceptions thrown anywhere in the app domain.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using GTA;
using GTA.Math;
using GTA.Native;
using System.Windows.Forms;
using Control = GTA.Control;

namespace GTA5_VEHICLES_PERSISTENCE
{
    public partial class MainScript : Script
    {
        private Blip _destination;
        private bool DO_ONCE_CS;
        private int UPDATE_VEHICLE_STATE_AT_SWITH;
        private bool DO_ONCE_AFTER_9;
        private GameAvatar VEHICLE_OWNER_AVATAR;
        private GameAvatar TRAILER_OWNER_AVATAR;
        public static GtaVirtualVehicle LastUsedSavedVehicleBeforeMission;
        private bool HasChangedVehicle;
        private string CharNameChange;
        private bool ActiveAvatarSet;
        public static String RADIO_NAME { get; set; }
        public bool REPORT_IN { get; private set; }
        public bool FOUND_SAVED_VEHICLE { get; private set; }
        public KeyValuePair<GameAvatar, Vehicle> AVATAR_VEHICLE { get; set; }
        public KeyValuePair<GameAvatar, Vehicle> AVATAR_TRAILER { get; set; }
        public bool SAVED_VEHICLE_WITH_TRAILER_FOUND { get; set; }
        public bool SAVED_TRAILER_FOUND { get; set; }
        public static bool SAVED_VEHICLE_SAVED_TRAILER
        {
            get;
            set;
        }
        public static bool SAVED_VEHICLE_UNSAVE_TRAILER
        {
            get;
            set;
        }
        public static bool UNSAVED_VEHICLE_SAVED_TRAILER
        {
            get;
            set;
        }

        private GameAvatar VEHICLE_AVATAR { get; set; }
        private GameAvatar TRAILER_AVATAR { get; set; }

        /// <summary>
        /// Loaded once in the constructor and read for every setting below. Because it is static, a
        /// new MainScript instance replaces the value that all code sees.
        /// </summary>
        public static GTA.ScriptSettings SCRIPT_SETTINGS;
        /// <summary>
        /// Holds the four avatars under the keys FRANKLIN, MICHAEL, TREVOR and OTHERS, which are
        /// the same strings stored in each avatar's Name. It is replaced with a fresh dictionary on
        /// every constructor run.
        /// </summary>
        public static Dictionary<String, GameAvatar> SCRIPT_HEART { get; set; }
        public static GameAvatar ACTIVE_AVATAR { get; set; }
        public static OperationInformer OPERATION_INFORMER { get; set; }
        public static GameAvatar LAST_AVATAR_WHOS_SAVED_VEHICLE_WAS_USED { get; set; }
        public static GameAvatar LAST_AVATAR_WHOS_SAVED_TRAILER_WAS_USED { get; set; }
        public static bool RADIO_WAS_ON { get; set; }
        public static bool RADIO_TUNED_FIRST_TIME { get; set; }
        public static string MOD_SAVE_DIR { get; set; }
        public static string ERROR_FILE_PATH { get; set; }
        public static int AUTO_HIDE_SAVED_VEHICLES_DETAILS_AT_START_UP { get; set; }
        public static int NOTIFICATIONS_ENABLED_AT_STARTUP { get; set; }
        public bool POSITION_UPDATE_BEFORE_SWITCH_ENABLE { get; private set; }
        public static int UPDATE_SAVED_VEHICLES_POSITIONS { get; set; }
        /// <summary>
        /// Declared as float but filled through int.Parse, so the ini value must be a whole number:
        /// "150" gives 150f, while "150.5" throws a FormatException.
        /// </summary>
        public static float LOAD_DISTANCE { get; set; }
        public static int ENABLE_DISPLAY_BIG_MESSAGES { get; set; }
        public static int SHOW_SAVED_VEHICLE_DETAILS_WINDOW_WHEN_ENTERING_SAVED_VEHICLE { get; set; }
        public static int ENABLE_SAVED_VEHICLE_DETAILS_WINDOW { get; set; }
        public static int ENABLE_MOD_GAMEPAD_SUPPORT { get; set; }
        public static Keys SAVE_VEHICLE_KEY { get; set; }
        public static Keys UNSAVE_VEHICLE_KEY { get; set; }
        public static Keys MOBILE_RADIO_KEY { get; set; }
        public static Keys DISPLAY_SAVED_VEHICLES_ON_MINIMAP_KEY { get; set; }
        public static Keys DISPLAY_MAIN_MENU_KEY { get; set; }
        public static Keys SHOW_SAVED_VEHICLE_DETAILS_KEY { get; set; }
        public static int ACTIVE_CHARACTER_VEHICLES_ONLY_DEFAULT_BLIP_COLOR { get; set; }
        public static int ACTIVE_CHARACTER_VEHICLES_ONLY_ACTIVE_AND_LAST_USED_SAVED_VEHICLE_BLIP_COLOR { get; set; }
        public static int FRANKLIN_DEFAULT_BLIP_COLOR { get; set; }
        public static int FRANKLIN_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR { get; set; }
        public static int MICHAEL_DEFAULT_BLIP_COLOR { get; set; }
        public static int MICHAEL_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR { get; set; }
        public static int TREVOR_DEFAULT_BLIP_COLOR { get; set; }
        public static int TREVOR_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR { get; set; }
        public static int OTHER_AVATAR_DEFAULT_BLIP_COLOR { get; set; }
        public static int OTHER_AVATAR_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR { get; set; }
        public static bool ALL_CHARACTER_VEHICLES_MOD { get; set; }
        public static Ped ACTIVE_CHARACTER { get; set; }
        public bool SET_AVATAR_CHARACTER { get; private set; }
        public static string ModResourcesFile;
        public static bool DO_ONCE { get; set; }
        public static bool CLEAN_BLIPS_AT_STARTUP { get; set; }
        /// <summary>
        /// Nullable so that null can stand for a third state besides completed and not completed;
        /// the value is kept in the field _switchCompleted.
        /// </summary>
        public static bool? SWITCH_COMPLETED
        {
            get { return _switchCompleted; }
            set { _switchCompleted = value; }
        }
        public static bool BLIPS_ACTUALIZED { get; set; }
        public static bool WAS_IN_MISSION { get; set; }
        public static bool BRING_VH_TO_PLAYER { get; set; }
        public static bool UNLOCK { get; set; }
        public static bool LOCKED { get; set; }
        public static bool CHECK_SWITCH { get; set; }
        public static bool VEHICLE_DESTROYED { get; set; }
        public static bool UNFREEZE_RELOAD { get; set; }
        public static bool READY_TO_REMOVE_DUPLICATES { get; set; }
        public static bool MOD_STARTED { get; set; }
        public static bool READY_TO_REMOVE_DUPLICATES_AT_STARTUP { get; set; }
        public static string ACTIVE_ZONE_WITNESS { get; set; }
        public static bool ACTIVE_ZONE_WITNESS_RUN_ONCE { get; set; }
        public static string ACTIVE_ZONE { get; set; }
        public static bool ATTACHED_TO_TRAILER { get; set; }
        public bool BELONGS_TO_NOBODY { get; private set; }
        public static bool DO_IT_ONCE { get; set; }
        public static bool DO_IT_ONCE_TRAILER { get; set; }
        public static bool SAVED_VEHICLE_IN_USE { get; set; }
        public static bool SHOW_ALL_BLIPS { get; set; }
        public static bool MISSION_FLAG { get; set; }
        public static bool HAS_SAVED_A_VEHICLE { get; set; }
        /// <summary>
        /// Keyed by a 64-bit id, the same key type as each avatar's ActiveVehicles. It is created
        /// empty in the constructor.
        /// </summary>
        public static Dictionary<Int64, QuickVehDetails> TEMP_NO_POSITION_UPDATE_LIST { get; set; }
        public static List<GtaVirtualVehicle> TEMP_NO_POSITION_UPDATE_LIST_TO_MOVE { get; set; }
        public static bool PAUSE_DUPLICATE_REMOVAL { get; set; }

        public static String ACTIVE_RADIO_STATION { get; set; }

        /// <summary>
        /// Created empty in the constructor. As an ObservableCollection, it raises
        /// CollectionChanged on each add or removal.
        /// </summary>
        public static ObservableCollection<Blip> MOD_BLIPS { get; set; }
        private bool _radioTunned = false;
        private string _radioWitness;
        private bool _radioSet = false;

        public static bool RADIO_TUNNED { get; set; }
        /// <summary>
        /// Set to true by MainScript_KeyDown when the T key goes down.
        /// </summary>
        bool T_PRESSED = false;
        private bool _vehicle_locked_Check = false;
        private bool _no_pos_update_check = false;
        private bool _no_rt_owner_check = false;
        private bool _game_blips_reset = false;
        private static bool? _switchCompleted;
        public MainScript()
        {
            // Created before anything else because the avatars are added to it at the end of the
            // constructor. Any dictionary from an earlier construction is dropped here.
            SCRIPT_HEART = new Dictionary<string, GameAvatar>();
            // The path is built from Environment.CurrentDirectory, so the settings file is found
            // only when the process working directory holds the scripts folder.
            if (File.Exists(Environment.CurrentDirectory + "\\scripts\\VehiclesPersistence\\VehiclesPersistence.ini"))
            {
                SCRIPT_SETTINGS = ScriptSettings.Load(Environment.CurrentDirectory + "\\scripts\\VehiclesPersistence\\VehiclesPersistence.ini");
            }
            else
            {
                // Throwing from the constructor aborts loading the script, so none of the handlers
                // below are ever attached.
                throw new FileNotFoundException("The VehiclesPersistence.ini file is missing... the mod can't load without it...");
            }

            OPERATION_INFORMER = new OperationInformer();
            LAST_AVATAR_WHOS_SAVED_VEHICLE_WAS_USED = null;
            TEMP_NO_POSITION_UPDATE_LIST = new Dictionary<long, QuickVehDetails>();
            // Uses the same working-directory base as the settings file.
            ERROR_FILE_PATH = Environment.CurrentDirectory + @"\scripts\VehiclesPersistence\Error_Log.log";
            if (!File.Exists(ERROR_FILE_PATH))
            {
                // The stream returned by File.Create is disposed at once, so the new empty log
                // file is not left open.
                File.Create(ERROR_FILE_PATH).Dispose();
            }
            MOD_BLIPS = new ObservableCollection<Blip>();

            // A missing or empty SAVESDIR falls back to the default folder created further down.
            MOD_SAVE_DIR = SCRIPT_SETTINGS.GetValue("PATHS", "SAVESDIR");

            // Each numeric setting goes through int.Parse, which throws on an absent or
            // non-numeric value. That stops the constructor before the handlers are attached, so
            // the first-chance hook is not yet listening either.
            AUTO_HIDE_SAVED_VEHICLES_DETAILS_AT_START_UP = int.Parse(SCRIPT_SETTINGS.GetValue("STARTUP", "AUTO_HIDE_SAVED_VEHICLES_DETAILS_AT_STARTUP"));

            NOTIFICATIONS_ENABLED_AT_STARTUP = int.Parse(SCRIPT_SETTINGS.GetValue("STARTUP", "ENABLE_NOTIFICATIONS_AT_STARTUP"));

            UPDATE_SAVED_VEHICLES_POSITIONS = int.Parse(SCRIPT_SETTINGS.GetValue("STARTUP", "UPDATE_SAVED_VEHICLES_POSITIONS"));

            LOAD_DISTANCE = int.Parse(SCRIPT_SETTINGS.GetValue("STARTUP", "LOAD_DISTANCE"));

            // Only exactly 1 turns this on; 0, 2 and -1 all give false.
            ALL_CHARACTER_VEHICLES_MOD = int.Parse(SCRIPT_SETTINGS.GetValue("STARTUP", "ALL_CHARACTERS_VEHICLES_AVAILABLE")) == 1 ? true : false;

            ENABLE_DISPLAY_BIG_MESSAGES = int.Parse(SCRIPT_SETTINGS.GetValue("STARTUP", "ENABLE_BIG_MESSAGES"));

            SHOW_SAVED_VEHICLE_DETAILS_WINDOW_WHEN_ENTERING_SAVED_VEHICLE = int.Parse(SCRIPT_SETTINGS.GetValue("STARTUP", "SHOW_SAVED_VEHICLE_DETAILS_WINDOW_WHEN_ENTERING_SAVED_VEHICLE"));

            ENABLE_SAVED_VEHICLE_DETAILS_WINDOW = int.Parse(SCRIPT_SETTINGS.GetValue("STARTUP", "ENABLE_SAVED_VEHICLE_DETAILS_WINDOW"));

            ENABLE_MOD_GAMEPAD_SUPPORT = int.Parse(SCRIPT_SETTINGS.GetValue("STARTUP", "ENABLE_MOD_GAMEPAD_SUPPORT"));

            // Keys are stored as numeric key codes cast to Keys; for example, 116 gives Keys.F5.
            // The cast does no checking, so a number with no named Keys member is still accepted.
            SAVE_VEHICLE_KEY = (Keys)int.Parse(SCRIPT_SETTINGS.GetValue("KEYS", "SAVE_VEHICLES"));

            UNSAVE_VEHICLE_KEY = (Keys)int.Parse(SCRIPT_SETTINGS.GetValue("KEYS", "RELEASE_VEHICLES"));

            MOBILE_RADIO_KEY = (Keys)int.Parse(SCRIPT_SETTINGS.GetValue("KEYS", "MOBILE_RADIO"));

            DISPLAY_SAVED_VEHICLES_ON_MINIMAP_KEY = (Keys)int.Parse(SCRIPT_SETTINGS.GetValue("KEYS", "DISPLAY_SAVED_VEHICLES_ON_MINIMAP"));

            DISPLAY_MAIN_MENU_KEY = (Keys)int.Parse(SCRIPT_SETTINGS.GetValue("KEYS", "DISPLAY_MAIN_MENU"));

            SHOW_SAVED_VEHICLE_DETAILS_KEY = (Keys)int.Parse(SCRIPT_SETTINGS.GetValue("KEYS", "SHOW_SAVED_VEHICLE_DETAILS"));

            // Blip colours stay as raw ints and are copied onto the matching avatars below.
            ACTIVE_CHARACTER_VEHICLES_ONLY_DEFAULT_BLIP_COLOR = int.Parse(SCRIPT_SETTINGS.GetValue("GAMEPLAY", "ACTIVE_CHARACTER_VEHICLES_ONLY_DEFAULT_BLIP_COLOR"));

            ACTIVE_CHARACTER_VEHICLES_ONLY_ACTIVE_AND_LAST_USED_SAVED_VEHICLE_BLIP_COLOR = int.Parse(SCRIPT_SETTINGS.GetValue("GAMEPLAY", "ACTIVE_CHARACTER_VEHICLES_ONLY_ACTIVE_AND_LAST_USED_SAVED_VEHICLE_BLIP_COLOR"));

            FRANKLIN_DEFAULT_BLIP_COLOR = int.Parse(SCRIPT_SETTINGS.GetValue("GAMEPLAY", "FRANKLIN_DEFAULT_BLIP_COLOR"));

            FRANKLIN_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR = int.Parse(SCRIPT_SETTINGS.GetValue("GAMEPLAY", "FRANKLIN_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR"));

            MICHAEL_DEFAULT_BLIP_COLOR = int.Parse(SCRIPT_SETTINGS.GetValue("GAMEPLAY", "MICHAEL_DEFAULT_BLIPCOLOR"));

            MICHAEL_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR = int.Parse(SCRIPT_SETTINGS.GetValue("GAMEPLAY", "MICHAEL_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR"));

            TREVOR_DEFAULT_BLIP_COLOR = int.Parse(SCRIPT_SETTINGS.GetValue("GAMEPLAY", "TREVOR_DEFAULT_BLIP_COLOR"));

            TREVOR_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR = int.Parse(SCRIPT_SETTINGS.GetValue("GAMEPLAY", "TREVOR_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR"));

            OTHER_AVATAR_DEFAULT_BLIP_COLOR = int.Parse(SCRIPT_SETTINGS.GetValue("GAMEPLAY", "OTHER_AVATAR_DEFAULT_BLIP_COLOR"));

            OTHER_AVATAR_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR = int.Parse(SCRIPT_SETTINGS.GetValue("GAMEPLAY", "OTHER_AVATAR_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR"));

            // Directory.CreateDirectory does nothing when a folder already exists, so this default
            // branch is harmless on later runs.
            if (string.IsNullOrEmpty(MOD_SAVE_DIR))
            {
                MOD_SAVE_DIR = Environment.CurrentDirectory + "\\scripts\\VehiclesPersistence\\SaveVehicles";
                Directory.CreateDirectory(MOD_SAVE_DIR);
                Directory.CreateDirectory(MOD_SAVE_DIR + "\\Franklin");
                Directory.CreateDirectory(MOD_SAVE_DIR + "\\Michael");
                Directory.CreateDirectory(MOD_SAVE_DIR + "\\Trevor");
                Directory.CreateDirectory(MOD_SAVE_DIR + "\\Others");
            }

            // When SAVESDIR is set, that folder must already exist, because GetDirectories throws
            // DirectoryNotFoundException for a missing path. Only the default branch above creates
            // the root folder.
            DirectoryInfo modSaveDir = new DirectoryInfo(MOD_SAVE_DIR);

            DirectoryInfo[] existingDirs = modSaveDir.GetDirectories();

            GameAvatar franklin = new GameAvatar();

            // Folder names are compared ignoring case, so a folder named "FRANKLIN" or "franklin"
            // is picked up and its real FullName is kept.
            if (existingDirs.Where(d => string.Equals(d.Name, "franklin", StringComparison.InvariantCultureIgnoreCase)).Any())
            {
                franklin.SavedVehiclesDirectory = existingDirs.Where(d => string.Equals(d.Name, "franklin", StringComparison.InvariantCultureIgnoreCase)).First().FullName;
                // SavedVehiclesDirectory is assigned first because the avatar is handed to
                // XmlDeserialize with that path already on it.
                HelperMethodsRep.XmlDeserialize(franklin);
            }
            else
            {
                // A newly created folder has nothing to read, so XmlDeserialize is skipped for
                // this avatar.
                Directory.CreateDirectory(MOD_SAVE_DIR + "\\Franklin");
                franklin.SavedVehiclesDirectory = MOD_SAVE_DIR + "\\Franklin";
            }
            // These assignments come after the load, so ActiveVehicles is always a new empty
            // dictionary, and Name and both colours always take these values whatever the load
            // set.
            franklin.ActiveVehicles = new Dictionary<Int64, Vehicle>();
            franklin.Name = "FRANKLIN";
            franklin.BlipNativeColor = FRANKLIN_DEFAULT_BLIP_COLOR;
            franklin.LastUsedVehicleBlipColor = FRANKLIN_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR;

            // Same steps as for franklin, using the michael folder, the MICHAEL name and Michael's
            // colours.
            GameAvatar michael = new GameAvatar();
            if (existingDirs.Where(d => string.Equals(d.Name, "michael", StringComparison.InvariantCultureIgnoreCase)).Any())
            {
                michael.SavedVehiclesDirectory = existingDirs.Where(d => string.Equals(d.Name, "michael", StringComparison.InvariantCultureIgnoreCase)).First().FullName;
                HelperMethodsRep.XmlDeserialize(michael);
            }
            else
            {
                Directory.CreateDirectory(MOD_SAVE_DIR + "\\Michael");
                michael.SavedVehiclesDirectory = MOD_SAVE_DIR + "\\Michael";
            }
            michael.ActiveVehicles = new Dictionary<Int64, Vehicle>();
            michael.Name = "MICHAEL";
            michael.BlipNativeColor = MICHAEL_DEFAULT_BLIP_COLOR;
            michael.LastUsedVehicleBlipColor = MICHAEL_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR;

            // Same steps again for the trevor folder.
            GameAvatar trevor = new GameAvatar();
            if (existingDirs.Where(d => string.Equals(d.Name, "trevor", StringComparison.InvariantCultureIgnoreCase)).Any())
            {
                trevor.SavedVehiclesDirectory = existingDirs.Where(d => string.Equals(d.Name, "trevor", StringComparison.InvariantCultureIgnoreCase)).First().FullName;
                HelperMethodsRep.XmlDeserialize(trevor);
            }
            else
            {
                Directory.CreateDirectory(MOD_SAVE_DIR + "\\Trevor");
                trevor.SavedVehiclesDirectory = MOD_SAVE_DIR + "\\Trevor";
            }
            trevor.ActiveVehicles = new Dictionary<Int64, Vehicle>();
            trevor.Name = "TREVOR";
            trevor.BlipNativeColor = TREVOR_DEFAULT_BLIP_COLOR;
            trevor.LastUsedVehicleBlipColor = TREVOR_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR;

            // Same steps for the catch-all others folder, using the OTHER_AVATAR colours.
            GameAvatar otherChars = new GameAvatar();
            if (existingDirs.Where(d => string.Equals(d.Name, "others", StringComparison.InvariantCultureIgnoreCase)).Any())
            {
                otherChars.SavedVehiclesDirectory = existingDirs.Where(d => string.Equals(d.Name, "others", StringComparison.InvariantCultureIgnoreCase)).First().FullName;
                HelperMethodsRep.XmlDeserialize(otherChars);
            }
            else
            {
                Directory.CreateDirectory(MOD_SAVE_DIR + "\\Others");
                otherChars.SavedVehiclesDirectory = MOD_SAVE_DIR + "\\Others";
            }
            otherChars.ActiveVehicles = new Dictionary<Int64, Vehicle>();
            otherChars.Name = "OTHERS";
            otherChars.BlipNativeColor = OTHER_AVATAR_DEFAULT_BLIP_COLOR; ;
            otherChars.LastUsedVehicleBlipColor = OTHER_AVATAR_ACTIVE_AND_LAST_USED_VEHICLE_BLIP_COLOR;

            // The dictionary was created empty at the start of this constructor, so these four
            // distinct keys cannot collide and Add will not throw.
            SCRIPT_HEART.Add("FRANKLIN", franklin);
            SCRIPT_HEART.Add("MICHAEL", michael);
            SCRIPT_HEART.Add("TREVOR", trevor);
            SCRIPT_HEART.Add("OTHERS", otherChars);

            // Handlers are attached last, so none of them runs before the settings and avatars
            // above are in place.
            KeyUp += MainScript_KeyUp;
            KeyDown += MainScript_KeyDown;
            Tick += MainScript_Tick;
            // FirstChanceException fires when an exception is thrown, before any catch block runs,
            // so exceptions that are later handled are logged too.
            AppDomain.CurrentDomain.FirstChanceException += CurrentDomain_FirstChanceException;
        }

        /// <summary>
        /// The check is on the exact type, so every exception except ThreadAbortException, which is
        /// raised when a thread is aborted, is passed to Logger.Log.
        /// </summary>
        private void CurrentDomain_FirstChanceException(object sender, System.Runtime.ExceptionServices.FirstChanceExceptionEventArgs e)
        {
            if(e.Exception.GetType() != typeof(System.Threading.ThreadAbortException))
            {
                Logger.Log(e.Exception);
            }
        }

        /// <summary>
        /// KeyCode carries no modifier bits, so Shift+T or Ctrl+T also set the flag. This handler
        /// only ever sets T_PRESSED to true and never clears it, and every other key is ignored.
        /// </summary>
        private void MainScript_KeyDown(object sender, KeyEventArgs e)
        {
            if(e.KeyCode == Keys.T)
            {
                T_PRESSED = true;
            }
        }
    }
}
