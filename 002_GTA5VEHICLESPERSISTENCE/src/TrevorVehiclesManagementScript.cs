/*
 * Manages Trevor's saved vehicles on every game tick. The constructor reads Trevor's avatar from
 * MainScript.SCRIPT_HEART under "TREVOR". On each tick, the handler calls
 * HelperMethodsRep.ManageGameAvatarVehicles with ZoneFinder's four lookup positions, then calls
 * CheckDestruction for Trevor.
 */
using GTA;
using GTA.Native;
using GTA.Math;
using System;

namespace GTA5_VEHICLES_PERSISTENCE
{
    public class TrevorVehiclesManagementScript : Script
    {
        private GameAvatar TrevorAvatar;
        public TrevorVehiclesManagementScript()
        {
            this.TrevorAvatar = MainScript.SCRIPT_HEART["TREVOR"];
            this.Tick += TrevorVehiclesManagementScript_Tick;
        }

        void TrevorVehiclesManagementScript_Tick(object sender, EventArgs e)
        {
            if (!MainScript.ALL_CHARACTER_VEHICLES_MOD)
            {
                // The name match ignores case and gates the work to ticks where Trevor is the
                // active avatar.
                if (String.Equals(MainScript.ACTIVE_AVATAR.Name, this.TrevorAvatar.Name, StringComparison.InvariantCultureIgnoreCase))
                {
                    HelperMethodsRep.ManageGameAvatarVehicles(this.TrevorAvatar, ZoneFinder.LookUpZones);
                    HelperMethodsRep.CheckDestruction(this.TrevorAvatar);
                }
            }
            else
            {
                // This branch runs regardless of who is active. Trevor's avatar is handed over
                // alongside the active one.
                Vector3[] zoneLookUps = ZoneFinder.LookUpZones;
                HelperMethodsRep.ManageGameAvatarVehicles(MainScript.ACTIVE_AVATAR, zoneLookUps, this.TrevorAvatar); // Is required to transmit zone lookups because in this type of mod, each script manages its own character.
                HelperMethodsRep.CheckDestruction(this.TrevorAvatar);
            }
        }
    }
}
