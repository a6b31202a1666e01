using GTA;
using GTA.Math;
using GTA.Native;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.IO.Ports;
using System.Media;
using System.Dynamic;
using System.Runtime.CompilerServices;

namespace GTA5_VEHICLES_PERSISTENCE
{
    public partial class MainScript : Script
    {
        // This method handles setting and unsetting InRelatedVehicle flag if a saved vehicle
        // exists.
        public void ManageTrailerlessVehicleEntry(GameAvatar VehicleOwner)
        {
            // This is independent from InRelatedVehicle flag. It is basically how the
            // game is informed that one is traveling using a saved vehicle.
            MainScript.IN_SAVED_VEHICLE = true;

            // Collects the save IDs of this owner's active vehicles whose entity is the one the
            // player sits in; it is empty when the player is on foot or in an unsaved vehicle.
            IEnumerable<long> savedVehicleIDs = VehicleOwner.ActiveVehicles.Where(kvp => kvp.Value == Game.Player.Character.CurrentVehicle).Select(kvp => kvp.Key);

            // With no match, IN_SAVED_VEHICLE stays true but no ID, flag or last avatar is
            // recorded.
            if (savedVehicleIDs.Any())
            {
                // Only the first matching ID is used if more than one entry points at the same
                // vehicle.
                VehicleOwner.LastUsedSaveVehicleID = savedVehicleIDs.FirstOrDefault();

                // Setting this flag here is required at character switch because the other caller is in the main loop
                // which takes care of it when character is not switching. However when character is switching this
                // method here manages setting the flag.

                VehicleOwner.VirtualVehiclesPerZoneAndID[VehicleOwner.LastUsedSaveVehicleID].InRelatedVehicle = true;

                // Other scripts read this to know whose saved vehicle the player is using, which
                // may differ from the active character.
                MainScript.LAST_AVATAR_WHOS_SAVED_VEHICLE_WAS_USED = VehicleOwner; // This one shows lasted avatar who owns the vehicle the player pretends to use.

                // The null-conditional guards against the player having left the vehicle by the
                // time this runs; only helicopters are unfrozen here.
                if (Game.Player.Character.CurrentVehicle?.ClassType == VehicleClass.Helicopters)
                {
                    Game.Player.Character.CurrentVehicle.FreezePosition = false;
                }
            }

        }

        /// <summary>
        /// Keyed by string, each entry pairs two virtual vehicles.
        /// </summary>
        public static Dictionary<string, KeyValuePair<GtaVirtualVehicle, GtaVirtualVehicle>> SWITCH_BOX = new Dictionary<string, KeyValuePair<GtaVirtualVehicle, GtaVirtualVehicle>>();
        public static bool IN_SAVED_VEHICLE { get; set; } = false;
        public static string PLAYER_RADIO_WITNESS { get; set; } = string.Empty; // It stores radio station name when player is in a saved vehicle to keep it selected when exiting the vehicle.
        public static GameAvatar OwnerAvatar = null; // Ownner of MainScript.LastUsedSaveVehicleID or vehicle player is in just before switching characters
        public static bool SAVE_ACTION_PERFORMED { get; set; } = false; // Used to prevent applying 'SAVE_VEHICLES_IN_VICINITY = false' in chunk below if save action was performed
        public static bool UNSAVE_ACTION_PERFORMED { get; set; } = false;
        public static bool LOCATE_SAVED_VEHICLES { get; set; } = true; // Controls to show or not blips of saved vehicles in every zone
        private static bool? storedFlag = null;
        public static bool NOTIFIED { get; set; } = false;
        public static bool MOD_RUNNING { get; set; } = true;
        public static bool IS_OTHER_AVATAR { get; set; } = true;
        public static bool OVERRIDE_ENGINE_BEHAVIOUR_AT_CHARACTER_SWITCH_FOR_TRAILERS { get; set; } = true; // Maintains engine from being shut off when traveling with a trailer at character switch time. It is automatically synced in the main loop
        /// <summary>
        /// Vehicles listed here are skipped by deletion logic on ActiveVehicles and checked before
        /// attaching, because their position stops updating while a trailer is detached or
        /// attached.
        /// </summary>
        public static Dictionary<long, GtaVirtualVehicle> NoPositionUpdateGvvInUseTempList = new Dictionary<long, GtaVirtualVehicle>(); // Speciale list added to keep track of saved vehicles that have stopped receiving updates from detaching and attcaching trailers. This is needed to help scripts decide when not to apply deletion logic to ActiveVehicles ,and as criteria to permit attaching vehicles.
        public static string lastOwner = "";
        public static string lastSVID = "";
    }
}
