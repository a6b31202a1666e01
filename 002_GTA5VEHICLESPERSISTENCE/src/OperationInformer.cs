/*
 * Bundles one operation's data: the target vehicle, the avatars owning it and its trailer, the
 * operation type and whether it was destroyed.
 */
using GTA;
using System;

namespace GTA5_VEHICLES_PERSISTENCE
{
    public class OperationInformer
    {
        public GTA.Vehicle TargetVehicle { get; set; }
        public GameAvatar VehicleOwner { get; set; }
        public GameAvatar TrailerOwner { get; set; }
        public OperationType TypeOfOperation { get; set; }
        public Boolean VehicleHasBeenDestroyed { get; set; }
    }
}
