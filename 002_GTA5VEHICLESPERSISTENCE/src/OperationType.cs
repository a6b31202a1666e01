/*
 * Defines a single enum of named integer codes, one per outcome of saving, unsaving, destroying,
 * entering or exiting a vehicle or trailer.
 */
using System.Windows.Forms;

using GTA;
using GTA.Math;
using GTA.Native;

namespace GTA5_VEHICLES_PERSISTENCE
{
    public enum OperationType
    {
        /// <summary>
        /// Only this value is set explicitly; each later one counts up by one, so TrailerSaved is 1
        /// and UnsaveTrailerNoBigMessage is 28. Inserting a member mid-list renumbers all members
        /// after it.
        /// </summary>
        VehicleSaved = 0,
        TrailerSaved,
        VehicleAndTrailerSaved,
        NoSave,
        NoSaveOtherCharVehicle,
        NoSaveOtherCharTrailer,
        UnsaveVehicle,
        Destruction,
        DestructionNoBigMessage,
        UnsaveTrailer,
        NoUnsaveOtherCharVehicle,
        NoUnsaveOtherCharTrailer,
        NoUnsaveOtherVehicleAndTrailer,
        NoSaveVehicleAndTrailer,
        EnteredSavedVehicle,
        ExitedSavedVehicle,
        EnteredSavedVehicleWithSavedTrailer,
        ExitedSavedVehicleWithSavedTrailer,
        EnteredUnsaveVehicleWithSavedTrailer,
        ExitedUnsaveVehicleWithSavedTrailer,
        EnteredSavedVehicleWithUnsavedTrailer,
        ExitedSavedVehicleWithUnsavedTrailer,
        UnsaveVehicleAndTrailer,
        VehicleSavedNoBigMessage,
        VehicleAndTrailerSavedNoBigMessage,
        TrailerSavedNoBigMessage,
        UnsaveVehicleNoBigMessage,
        UnsaveVehicleAndTrailerNoBigMessage,
        UnsaveTrailerNoBigMessage
    }
}
