/*
 * Manages Franklin's saved vehicles on every game tick. The constructor takes Franklin's avatar
 * from MainScript.SCRIPT_HEART and hooks the Tick handler. Each tick, the handler calls
 * HelperMethodsRep.ManageGameAvatarVehicles with the four positions ZoneFinder refreshes, then
 * calls CheckDestruction.
 */
using GTA;
using GTA.Native;
using GTA.Math;
using System;

namespace GTA5_VEHICLES_PERSISTENCE
{
    public class FranklinVehiclesManagementScript : Script
    {
        private GameAvatar FranklinAvatar;
        public static Vehicle VH { get; set; }

        public FranklinVehiclesManagementScript()
        {
            // VH is static, so every instance shares it, and it starts out null.
            FranklinVehiclesManagementScript.VH = null;
            this.FranklinAvatar = MainScript.SCRIPT_HEART["FRANKLIN"];
            this.Tick += FranklinVehiclesManagementScript_Tick;
        }

        void FranklinVehiclesManagementScript_Tick(object sender, EventArgs e)
        {
            if (!MainScript.ALL_CHARACTER_VEHICLES_MOD)
            {
                // The names are compared ignoring case, so Franklin's vehicles are managed only
                // while he is the active avatar.
                if (String.Equals(MainScript.ACTIVE_AVATAR.Name, this.FranklinAvatar.Name, StringComparison.InvariantCultureIgnoreCase))
                {
                    HelperMethodsRep.ManageGameAvatarVehicles(this.FranklinAvatar, ZoneFinder.LookUpZones);
                    HelperMethodsRep.CheckDestruction(this.FranklinAvatar);
                }
            }
            else
            {
                // In this mode the work runs on every tick. Both the active avatar and Franklin's
                // avatar are passed, whichever one is active.
                Vector3[] zoneLookUps = ZoneFinder.LookUpZones;
                HelperMethodsRep.ManageGameAvatarVehicles(MainScript.ACTIVE_AVATAR, zoneLookUps, this.FranklinAvatar); // Is required to transmit zone lookups because in this type of mod, each script manages its own character.
                HelperMethodsRep.CheckDestruction(this.FranklinAvatar);
            }
        }
    }
}
