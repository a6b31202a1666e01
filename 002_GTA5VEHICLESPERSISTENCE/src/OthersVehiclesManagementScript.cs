/*
 * Manages the saved vehicles of the avatar stored under "OTHERS" in MainScript.SCRIPT_HEART. The
 * constructor fetches that avatar once. Each tick, the handler runs
 * HelperMethodsRep.ManageGameAvatarVehicles over ZoneFinder's lookup positions, then runs
 * CheckDestruction for that avatar.
 */
using GTA;
using GTA.Native;
using GTA.Math;
using System;

namespace GTA5_VEHICLES_PERSISTENCE
{
    public class OthersVehiclesManagementScript : Script
    {
        private GameAvatar OtherAvatar;
        public OthersVehiclesManagementScript()
        {
            this.OtherAvatar = MainScript.SCRIPT_HEART["OTHERS"];
            this.Tick += OtherAvatarsVehiclesManagementScript_Tick;
        }

        void OtherAvatarsVehiclesManagementScript_Tick(object sender, EventArgs e)
        {
            if (!MainScript.ALL_CHARACTER_VEHICLES_MOD)
            {
                // The comparison ignores case, so these vehicles are handled only when the active
                // avatar's name matches.
                if (String.Equals(MainScript.ACTIVE_AVATAR.Name, this.OtherAvatar.Name, StringComparison.InvariantCultureIgnoreCase))
                {
                    HelperMethodsRep.ManageGameAvatarVehicles(this.OtherAvatar, ZoneFinder.LookUpZones);
                    HelperMethodsRep.CheckDestruction(this.OtherAvatar);
                }
            }
            else
            {
                // This branch runs every tick. It passes the active avatar first and this script's
                // avatar last.
                Vector3[] zoneLookUps = ZoneFinder.LookUpZones;
                HelperMethodsRep.ManageGameAvatarVehicles(MainScript.ACTIVE_AVATAR, zoneLookUps, this.OtherAvatar); // Is required to transmit zone lookups because in this type of mod, each script manages its own character.
                HelperMethodsRep.CheckDestruction(this.OtherAvatar);
            }
        }
    }
}
