using System;
using System.Linq;
using GTA;
using GTA.Math;
using GTA.Native;

namespace GTA5_VEHICLES_PERSISTENCE
{
    // This script loads four zones in each interval (the current one and three
    // more at fixed offsets around the player).

    public class ZoneFinder : Script
    {
        /// <summary>
        /// While true, ActiveZones is left untouched each tick, but LookUpZones and ACTIVE_ZONE
        /// still refresh.
        /// </summary>
        public static bool Lookup { get; set; }
        public static Vector3[] LookUpZones { get; set; }
        /// <summary>
        /// Slot order matches LookUpZones: 0 current, 1 ahead, 2 and 3 to either side.
        /// </summary>
        public static string[] ActiveZones = new string[4];
       
       public ZoneFinder()
        {
            // Initialize LookUpZones
            ZoneFinder.LookUpZones = new Vector3[4];
            this.Tick += ZoneFinder_Tick;
        }

        /// <summary>
        /// Runs every tick and refreshes the player's zone and the three offset points, each
        /// LOAD_DISTANCE away.
        /// </summary>
        void ZoneFinder_Tick(object sender, EventArgs e)
        {
            // Getting near now and also near north, west and east
            MainScript.ACTIVE_ZONE = World.GetZoneName(new Vector2(Game.Player.Character.Position.X, Game.Player.Character.Position.Y));

            // Offsets are in the character's local frame, so "north" is ahead of the character and
            // west/east are to its sides, turning with its heading rather than following map
            // directions.
            Vector3 northOf = Function.Call<Vector3>(Hash.GET_OFFSET_FROM_ENTITY_IN_WORLD_COORDS, Game.Player.Character, 0.00f, MainScript.LOAD_DISTANCE, 0.00f);
            Vector3 westOf = Function.Call<Vector3>(Hash.GET_OFFSET_FROM_ENTITY_IN_WORLD_COORDS, Game.Player.Character, MainScript.LOAD_DISTANCE, 0.00f, 0.00f);
            // Negative X mirrors westOf, so with LOAD_DISTANCE 100 the side points sit 100 units
            // either side of the character.
            Vector3 eastof = Function.Call<Vector3>(Hash.GET_OFFSET_FROM_ENTITY_IN_WORLD_COORDS, Game.Player.Character, -MainScript.LOAD_DISTANCE, 0.00f, 0.00f);

            // The array is written in place, so scripts holding a reference see the new points
            // without reassigning.
            ZoneFinder.LookUpZones[0] = Game.Player.Character.Position;
            ZoneFinder.LookUpZones[1] = northOf;
            ZoneFinder.LookUpZones[2] = westOf;
            ZoneFinder.LookUpZones[3] = eastof;
            
            // Each slot is written only when the zone name changed, so unchanged zones keep their
            // existing string.
            if (!ZoneFinder.Lookup) // Now the vehicles manager scripts will use ZoneFinder.ActiveZones rather than MainScript.ACTIVE_ZONE to manage vehicles in ActiveVehicles dictionary.
            {
                if (ActiveZones[0] != MainScript.ACTIVE_ZONE)
                {
                    ActiveZones[0] = MainScript.ACTIVE_ZONE;
                }
                if (ActiveZones[1] != World.GetZoneName(new Vector2(northOf.X, northOf.Y)))
                {
                    ActiveZones[1] = World.GetZoneName(new Vector2(northOf.X, northOf.Y));
                }
                if (ActiveZones[2] != World.GetZoneName(new Vector2(westOf.X, westOf.Y)))
                {
                    ActiveZones[2] = World.GetZoneName(new Vector2(westOf.X, westOf.Y));
                }
                if (ActiveZones[3] != World.GetZoneName(new Vector2(eastof.X, eastof.Y)))
                {
                    ActiveZones[3] = World.GetZoneName(new Vector2(eastof.X, eastof.Y));
                }
            }

        }
    }
}
