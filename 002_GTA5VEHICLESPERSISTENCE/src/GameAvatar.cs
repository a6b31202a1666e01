/*
 * Keeps one character's state: its ped, the folder for saved vehicles, and three lookups: saved
 * vehicle records grouped by string key, live vehicles by long ID, and records by long ID. It also
 * holds counters and flags. The constructor creates all three dictionaries, so callers can add
 * entries at once. Character, SavedVehiclesDirectory and Name start out null. GetCharacterFromName
 * turns Name into a ped model and returns a ped of that model found in the world.
 */
using GTA;
using System;
using System.Collections.Generic;

namespace GTA5_VEHICLES_PERSISTENCE
{
    public class GameAvatar
    {
        /*CLASS CONSTRUCTOR*/
        public GameAvatar()
        {
            Character = null;
            SavedVehiclesDirectory = null;

            VirtualVehicles = new Dictionary<string, List<GtaVirtualVehicle>>();
            ActiveVehicles = new Dictionary<long, GTA.Vehicle>();
            VirtualVehiclesPerZoneAndID = new Dictionary<long, GtaVirtualVehicle>();
        }

        /*CLASS CODE*/
        public GTA.Ped Character {get; set;}
        public string Name { get; set; }
        public string SavedVehiclesDirectory { get; set; }
        public Dictionary<string, List<GtaVirtualVehicle>> VirtualVehicles { get; set; }
        public Dictionary<long, GTA.Vehicle> ActiveVehicles { get; set; }
        public long LastUsedSaveVehicleID { get; set; }
        public int BlipNativeColor { get; set; }
        public int LastUsedVehicleBlipColor { get; set; }
        public Dictionary<long, GtaVirtualVehicle> VirtualVehiclesPerZoneAndID { get; set; }
        public bool ZoneChanged { get; set; }
        public string ActiveZoneWitness { get; set; }
        public bool ActiveZoneWitnessRunOnce { get; set; }
        public long LastUsedTrailerID { get; set; }
        public long LastUsedSavedVehicleAtSwitchID { get; set; }
        public long LastUsedSavedTrailerAtSwitchID { get; set; }


        public GTA.Ped GetCharacterFromName()
        {
            // Enum.Parse throws if Name is null or is not the name of a PedHash member. The [0]
            // index throws if no ped of that model exists. If there are several such peds, the
            // first one in the returned array is used.
            return World.GetAllPeds(
                new Model((GTA.Native.PedHash)Enum.Parse(
                    typeof(GTA.Native.PedHash), this.Name
                    )))[0];

        }
    }
}
