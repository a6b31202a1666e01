/*
 * Turns a live GTA.Vehicle into a GtaVirtualVehicle record. ToGtaVirtualVehicle reads position,
 * colours, protections, health, neon, three toggle mods, every VehicleMod value, extras, broken
 * doors, roof, radio and zone. ToGtaVirtualVehicleWithoutPositionUpdate reads the same things,
 * except that position and heading come from an existing record and the zone is not set. The
 * ForCompare and ForMission variants fill only model hash and number plate, plus position for
 * ForMission. Each method starts from the parameterless constructor, so its lists exist before
 * anything is added.
 */
using System;
using GTA;
using GTA.Math;
using GTA.Native;

namespace GTA5_VEHICLES_PERSISTENCE
{
    public static class VehicleExtensions
    {
        public static GtaVirtualVehicle ToGtaVirtualVehicle(this GTA.Vehicle VehicleToCast, long ID = 0)
        {
            GtaVirtualVehicle _vehCopy = new GtaVirtualVehicle();

            // A nonzero ID is kept as given; 0 asks for a clock-based ID. Seventeen digits stay
            // below Int64.MaxValue, which has 19, so Parse cannot overflow. Records made within
            // the same millisecond get equal IDs.
            if (ID != 0) {
                _vehCopy.ID = ID;
            }
            else {
                // The clock is read once and written as padded digits in the order year, month,
                // day, hour, minute, second, millisecond. So 9:05:07.042 on 3 March 2025 gives
                // 20250303090507042: every ID has 17 digits.
                _vehCopy.ID = Int64.Parse(DateTime.Now.ToString("yyyyMMddHHmmssfff", System.Globalization.CultureInfo.InvariantCulture));

            
            }

            // The class type is stored twice: as a string here and as the enum in VehicleClassType
            // below.
            _vehCopy.VehicleType = VehicleToCast.ClassType.ToString();
            _vehCopy.VehicleName = VehicleToCast.DisplayName;
            _vehCopy.ModelHash = VehicleToCast.Model.Hash;
            _vehCopy.PositionX = VehicleToCast.Position.X;
            _vehCopy.PositionY = VehicleToCast.Position.Y;
            _vehCopy.PositionZ = VehicleToCast.Position.Z;
            _vehCopy.Heading = VehicleToCast.Heading;
            // Colours are stored as the text of their ToString, not as numbers.
            _vehCopy.PrimaryColor = VehicleToCast.PrimaryColor.ToString();
            _vehCopy.SecondaryColor = VehicleToCast.SecondaryColor.ToString();
            _vehCopy.CustomPrimaryColor = VehicleToCast.CustomPrimaryColor.ToString();
            _vehCopy.CustomSecondaryColor = VehicleToCast.CustomSecondaryColor.ToString();
            _vehCopy.DirtLevel = VehicleToCast.DirtLevel;
            _vehCopy.Livery = VehicleToCast.Livery;
            _vehCopy.NumberPlate = VehicleToCast.NumberPlate;
            _vehCopy.NumberPlateType = VehicleToCast.NumberPlateType.ToString();
            _vehCopy.PearlescentColor = VehicleToCast.PearlescentColor.ToString();
            _vehCopy.RimColor = VehicleToCast.RimColor.ToString();
            _vehCopy.TyreSmokeColor = VehicleToCast.TireSmokeColor.ToString();
            _vehCopy.WheelType = VehicleToCast.WheelType.ToString();
            _vehCopy.WindowTint = VehicleToCast.WindowTint.ToString();
            _vehCopy.NeonLightsColor = VehicleToCast.NeonLightsColor.ToString();
            _vehCopy.IsBulletProof = VehicleToCast.IsBulletProof;
            _vehCopy.IsCollisionProof = VehicleToCast.IsCollisionProof;
            _vehCopy.IsExplosionProof = VehicleToCast.IsExplosionProof;
            _vehCopy.IsFireProof = VehicleToCast.IsFireProof;
            _vehCopy.Health = VehicleToCast.Health;
            _vehCopy.EngineHealth = VehicleToCast.EngineHealth;
            _vehCopy.IsInvincible = VehicleToCast.IsInvincible;

            //IS CUSTOM TIRES 
            if (Function.Call<bool>(Hash.GET_VEHICLE_MOD_VARIATION, VehicleToCast, 23) ||
                    Function.Call<bool>(Hash.GET_VEHICLE_MOD_VARIATION, VehicleToCast, 24)
                ) {
                // If either wheel mod slot, 23 or 24, reports a variation, the tyres count as
                // custom.
                _vehCopy.CustomTyres = true;
            }
            else if (Function.Call<bool>(Hash.GET_VEHICLE_MOD_VARIATION, VehicleToCast, 23) == false ||
                Function.Call<bool>(Hash.GET_VEHICLE_MOD_VARIATION, VehicleToCast, 24)
                ) {
                // Reached only when both calls returned false, so the first test holds and
                // CustomTyres becomes false. This queries slot 23 a second time.
                _vehCopy.CustomTyres = false;
            }

            _vehCopy.TrimColor = VehicleToCast.TrimColor.ToString();
            _vehCopy.DashboardColor = VehicleToCast.DashboardColor.ToString();
            _vehCopy.CanTyreBurst = VehicleToCast.CanTiresBurst;
            // Checks every neon position and keeps only the lit ones, so the list is empty when no
            // neon is on.
            foreach (var n in (VehicleNeonLight[])Enum.GetValues(typeof(VehicleNeonLight)))
            {
                if (VehicleToCast.IsNeonLightsOn(n))
                {
                    _vehCopy.NeonLightsPos.Add(n);
                }
            }


            //FIXING TOGGLE MODS
            if (VehicleToCast.IsToggleModOn(VehicleToggleMod.Turbo))
            {
                // Only Turbo, XenonHeadlights and TireSmoke are checked; no other toggle mod is
                // recorded.
                _vehCopy.ToggleMods.Add(VehicleToggleMod.Turbo);
            }
            if (VehicleToCast.IsToggleModOn(VehicleToggleMod.XenonHeadlights))
            {
                _vehCopy.ToggleMods.Add(VehicleToggleMod.XenonHeadlights);
            }
            if (VehicleToCast.IsToggleModOn(VehicleToggleMod.TireSmoke))
            {
                _vehCopy.ToggleMods.Add(VehicleToggleMod.TireSmoke);
            }

            //FIXING AVAILABLE MODS               
            var vm = (VehicleMod[])Enum.GetValues(typeof(VehicleMod));
            // Produces exactly one entry per VehicleMod member in Enum.GetValues order. If GetMod
            // returns 3 for a mod, the entry is that mod's name followed by "=3".
            for (int i = 0; i < vm.Length; i++)
            {

                _vehCopy.RegisteredModsValues.Add(string.Format("{0}={1}", vm[i].ToString(), VehicleToCast.GetMod(vm[i]).ToString())); //Format: Name of mod = Current mod value with valid integer value 
            }

            //FIXING AVAILABLE EXTRAS MODS
            for (int i = 1; i < 10; i++)
            {

                // i runs from 1 to 9, so an extra numbered 10 or higher is never recorded.
                if (Function.Call<bool>(Hash.DOES_EXTRA_EXIST, VehicleToCast, i)) //Discovering Available extras
                {
                    _vehCopy.Extras.Add(i);
                }
            }

            //FIXING BROKEN DOORS
            foreach (var d in (VehicleDoor[])Enum.GetValues(typeof(VehicleDoor)))
            {
                // Only broken doors are listed; an intact vehicle gives an empty list.
                if (VehicleToCast.IsDoorBroken(d))
                {
                    _vehCopy.BrokenDoors.Add(d);
                }
            }

            // For a vehicle that is not convertible, RoofState stays null.
            if (VehicleToCast.IsConvertible)
            {
                _vehCopy.RoofState = VehicleToCast.RoofState.ToString();
            }

            _vehCopy.VehicleClassType = VehicleToCast.ClassType;

            // A null or empty code from GetRadioCode is saved as "OFF". Otherwise GetRadioCode is
            // called a second time, and that second result is what gets stored.
            _vehCopy.LastRadioStationCode = string.IsNullOrEmpty(HelperMethodsRep.GetRadioCode()) ? "OFF" : HelperMethodsRep.GetRadioCode();
            // The zone is looked up from X and Y only; height plays no part.
            _vehCopy.SaveZone = World.GetZoneName(new Vector2(VehicleToCast.Position.X, VehicleToCast.Position.Y));
            // Read from Game, not from the vehicle.
            _vehCopy.RadioStation = Game.RadioStation;

            return _vehCopy;
        }


        /// <summary>
        /// ORG must not be null, because its position and heading are copied. Everything else is
        /// read live, as in ToGtaVirtualVehicle, and ID follows the same rules.
        /// </summary>
        public static GtaVirtualVehicle ToGtaVirtualVehicleWithoutPositionUpdate(this GTA.Vehicle VehicleToCast, GtaVirtualVehicle ORG, long ID = 0)
        {
            GtaVirtualVehicle _vehCopy = new GtaVirtualVehicle();

            if (ID != 0)
            {
                _vehCopy.ID = ID;
            }
            else
            {
                // The ID comes from the same padded clock digits as in ToGtaVirtualVehicle.
                _vehCopy.ID = Int64.Parse(DateTime.Now.ToString("yyyyMMddHHmmssfff", System.Globalization.CultureInfo.InvariantCulture));


            }

            _vehCopy.VehicleType = VehicleToCast.ClassType.ToString();
            _vehCopy.VehicleName = VehicleToCast.DisplayName;
            _vehCopy.ModelHash = VehicleToCast.Model.Hash;
            // Position and heading come from ORG, so moving the live vehicle does not change the
            // stored place.
            _vehCopy.PositionX = ORG.PositionX;
            _vehCopy.PositionY = ORG.PositionY;
            _vehCopy.PositionZ = ORG.PositionZ;
            _vehCopy.Heading = ORG.Heading;
            _vehCopy.PrimaryColor = VehicleToCast.PrimaryColor.ToString();
            _vehCopy.SecondaryColor = VehicleToCast.SecondaryColor.ToString();
            _vehCopy.CustomPrimaryColor = VehicleToCast.CustomPrimaryColor.ToString();
            _vehCopy.CustomSecondaryColor = VehicleToCast.CustomSecondaryColor.ToString();
            _vehCopy.DirtLevel = VehicleToCast.DirtLevel;
            _vehCopy.Livery = VehicleToCast.Livery;
            _vehCopy.NumberPlate = VehicleToCast.NumberPlate;
            _vehCopy.NumberPlateType = VehicleToCast.NumberPlateType.ToString();
            _vehCopy.PearlescentColor = VehicleToCast.PearlescentColor.ToString();
            _vehCopy.RimColor = VehicleToCast.RimColor.ToString();
            _vehCopy.TyreSmokeColor = VehicleToCast.TireSmokeColor.ToString();
            _vehCopy.WheelType = VehicleToCast.WheelType.ToString();
            _vehCopy.WindowTint = VehicleToCast.WindowTint.ToString();
            _vehCopy.NeonLightsColor = VehicleToCast.NeonLightsColor.ToString();
            _vehCopy.IsBulletProof = VehicleToCast.IsBulletProof;
            _vehCopy.IsCollisionProof = VehicleToCast.IsCollisionProof;
            _vehCopy.IsExplosionProof = VehicleToCast.IsExplosionProof;
            _vehCopy.IsFireProof = VehicleToCast.IsFireProof;
            _vehCopy.Health = VehicleToCast.Health;
            _vehCopy.EngineHealth = VehicleToCast.EngineHealth;
            _vehCopy.IsInvincible = VehicleToCast.IsInvincible;

            //IS CUSTOM TIRES 
            if (Function.Call<bool>(Hash.GET_VEHICLE_MOD_VARIATION, VehicleToCast, 23) ||
                    Function.Call<bool>(Hash.GET_VEHICLE_MOD_VARIATION, VehicleToCast, 24)
                )
            {
                // Same test as in ToGtaVirtualVehicle: slot 23 or 24 reporting a variation means
                // custom tyres.
                _vehCopy.CustomTyres = true;
            }
            else if (Function.Call<bool>(Hash.GET_VEHICLE_MOD_VARIATION, VehicleToCast, 23) == false ||
                Function.Call<bool>(Hash.GET_VEHICLE_MOD_VARIATION, VehicleToCast, 24)
                )
            {
                // Reached only when both calls were false, so this always sets false.
                _vehCopy.CustomTyres = false;
            }

            _vehCopy.TrimColor = VehicleToCast.TrimColor.ToString();
            _vehCopy.DashboardColor = VehicleToCast.DashboardColor.ToString();
            _vehCopy.CanTyreBurst = VehicleToCast.CanTiresBurst;
            foreach (var n in (VehicleNeonLight[])Enum.GetValues(typeof(VehicleNeonLight)))
            {
                if (VehicleToCast.IsNeonLightsOn(n))
                {
                    _vehCopy.NeonLightsPos.Add(n);
                }
            }


            //FIXING TOGGLE MODS
            if (VehicleToCast.IsToggleModOn(VehicleToggleMod.Turbo))
            {
                _vehCopy.ToggleMods.Add(VehicleToggleMod.Turbo);
            }
            if (VehicleToCast.IsToggleModOn(VehicleToggleMod.XenonHeadlights))
            {
                _vehCopy.ToggleMods.Add(VehicleToggleMod.XenonHeadlights);
            }
            if (VehicleToCast.IsToggleModOn(VehicleToggleMod.TireSmoke))
            {
                _vehCopy.ToggleMods.Add(VehicleToggleMod.TireSmoke);
            }

            //FIXING AVAILABLE MODS               
            var vm = (VehicleMod[])Enum.GetValues(typeof(VehicleMod));
            for (int i = 0; i < vm.Length; i++) {

                // Same "ModName=value" list as in ToGtaVirtualVehicle, one entry per VehicleMod
                // member.
                _vehCopy.RegisteredModsValues.Add(string.Format("{0}={1}", vm[i].ToString(), VehicleToCast.GetMod(vm[i]).ToString())); //Format: Name of mod = Current mod value with valid integer value 
            }

            //FIXING AVAILABLE EXTRAS MODS
            for (int i = 1; i < 10; i++)
            {

                // Only extras 1 to 9 are checked.
                if (Function.Call<bool>(Hash.DOES_EXTRA_EXIST, VehicleToCast, i)) //Discovering Available extras
                {
                    _vehCopy.Extras.Add(i);
                }
            }

            //FIXING BROKEN DOORS
            foreach (var d in (VehicleDoor[])Enum.GetValues(typeof(VehicleDoor)))
            {
                if (VehicleToCast.IsDoorBroken(d))
                {
                    _vehCopy.BrokenDoors.Add(d);
                }
            }

            if (VehicleToCast.IsConvertible)
            {
                _vehCopy.RoofState = VehicleToCast.RoofState.ToString();
            }

            _vehCopy.VehicleClassType = VehicleToCast.ClassType;

            // A null or empty radio code becomes "OFF", as in ToGtaVirtualVehicle.
            _vehCopy.LastRadioStationCode = string.IsNullOrEmpty(HelperMethodsRep.GetRadioCode()) ? "OFF" : HelperMethodsRep.GetRadioCode();
            _vehCopy.RadioStation = Game.RadioStation;

            // SaveZone is not assigned in this method, so the returned record has it null.
            return _vehCopy;
        }


        /// <summary>
        /// For a null vehicle this returns a record with ModelHash 0 and NumberPlate null instead
        /// of throwing.
        /// </summary>
        public static GtaVirtualVehicle ToGtaVirtualVehicleForCompare(this GTA.Vehicle VehicleToCast) {
            GtaVirtualVehicle _vehCopy = new GtaVirtualVehicle();

            if (VehicleToCast != null) {
                _vehCopy.ModelHash = VehicleToCast.Model.Hash;
                _vehCopy.NumberPlate = VehicleToCast.NumberPlate;
            }
            return _vehCopy;
        }


        /// <summary>
        /// There is no null check, so calling this on a null vehicle throws at the first Model
        /// access. ID stays 0, and the lists come from the parameterless constructor.
        /// </summary>
        public static GtaVirtualVehicle ToGtaVirtualVehicleForMission(this GTA.Vehicle VehicleToCast) {
            return new GtaVirtualVehicle {

                ModelHash = VehicleToCast.Model.Hash,
                NumberPlate = VehicleToCast.NumberPlate,
                PositionX = VehicleToCast.Position.X,
                PositionY = VehicleToCast.Position.Y,
                PositionZ = VehicleToCast.Position.Z
            };
        }




    }
}
