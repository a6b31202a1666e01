/*
 * Manages Michael's saved vehicles on every game tick. The avatar stored under
 * MainScript.SCRIPT_HEART["MICHAEL"] is fetched once in the constructor. Each tick, the handler
 * passes it with ZoneFinder's lookup positions to HelperMethodsRep.ManageGameAvatarVehicles, then
 * calls CheckDestruction.
 */
using GTA;
using GTA.Native;
using GTA.Math;
using System;

namespace GTA5_VEHICLES_PERSISTENCE
{
    public class MichaelVehiclesManagementScript : Script
    {
        private GameAvatar MichaelAvatar;
        public MichaelVehiclesManagementScript()
        {
            this.MichaelAvatar = MainScript.SCRIPT_HEART["MICHAEL"];
            this.Tick += MichaelVehiclesManagementScript_Tick;
        }

        void MichaelVehiclesManagementScript_Tick(object sender, EventArgs e)
        {
            if (!MainScript.ALL_CHARACTER_VEHICLES_MOD)
            {
                // The check ignores case and limits the work to ticks when Michael is the active
                // avatar.
                if (String.Equals(MainScript.ACTIVE_AVATAR.Name, this.MichaelAvatar.Name, StringComparison.InvariantCultureIgnoreCase))
                {
                    HelperMethodsRep.ManageGameAvatarVehicles(this.MichaelAvatar, ZoneFinder.LookUpZones);
                    HelperMethodsRep.CheckDestruction(this.MichaelAvatar);
                }
            }
            else
            {
                // This path does not depend on who is active. Michael's avatar goes along as the
                // third argument.
                Vector3[] zoneLookUps = ZoneFinder.LookUpZones;
                HelperMethodsRep.ManageGameAvatarVehicles(MainScript.ACTIVE_AVATAR, zoneLookUps, this.MichaelAvatar); // Is required to transmit zone lookups because in this type of mod, each script manages its own character.
                HelperMethodsRep.CheckDestruction(this.MichaelAvatar);
            }
        }
    }
}
