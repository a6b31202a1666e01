/*
 * Keeps saved vehicles in the game world for several avatars, each holding three collections:
 * lists of records keyed by zone name, a map from ID to record, and a map from ID to spawned
 * vehicle. Saving turns a live vehicle into a record, files it in all three collections and writes
 * it to an XML file that starts with its ID. Unsaving reverses this and deletes the matching XML
 * and thumbnail files. A periodic pass over four lookup positions respawns records within the load
 * distance through RespawnVehicle and VehicleReload, and deletes spawned vehicles that move beyond
 * that distance. The InRange flag on each record marks which records currently have a live
 * vehicle. Blip drawing, destruction checks and duplicate checks read the same collections, and a
 * shared pending-position list lets a vehicle reappear at a recorded spot instead of its saved
 * one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;

using GTA;
using GTA.Math;
using GTA.Native;

namespace GTA5_VEHICLES_PERSISTENCE
{
    /// <summary>
    /// All members are static and keep no state of their own apart from the fields below. Every
    /// method works on the avatar objects it is given or on the static fields of MainScript.
    /// </summary>
    public static class HelperMethodsRep
    {
        #region FIELDS
        /// <summary>
        /// Separator between a mod's name and its value in stored entries such as "Spoilers=3".
        /// GetModValue splits on it.
        /// </summary>
        private static char[] SPLIT_CHARS = { '=' };

        public static StringBuilder ZoneName = null;
        #endregion

        #region METHODS
        //Return character name
        public static string GetCharacterName(Ped PlayerPed)
        {
            // Casts the model hash to uint and looks that value up in PedHash. Enum.GetName
            // returns null when no member has that value, so models outside the enum give null.
            return (Enum.GetName(typeof(PedHash), (uint)PlayerPed.Model.Hash));
        }
        
        //ADD VEHICLE TO GAME SET
        public static long SaveVehicle(GTA.Vehicle ToSaveVh, GameAvatar gav, bool hasTrailer = false)
        {
            // Marking the vehicle persistent stops the game from cleaning it up while this code
            // tracks it. UnsaveVehicle and the cleaning pass clear the flag again before they let
            // it go.
            ToSaveVh.IsPersistent = true;
            ToSaveVh.IsStolen = false;

            // The record is built from the vehicle's current state. It is linked back to the live
            // vehicle with InRange set, because a spawned vehicle already exists for it.
            GtaVirtualVehicle tempVehicle = ToSaveVh.ToGtaVirtualVehicle();
            tempVehicle.RelatedVehicle = ToSaveVh;
            tempVehicle.InRange = true;
            // The owner name is taken from MainScript's active avatar, not from the gav argument.
            tempVehicle.Owner = MainScript.ACTIVE_AVATAR.Name;
            tempVehicle.HasTrailer = hasTrailer;

            // The zone list is created when the first vehicle is saved in that zone, and both
            // branches then add to the same three collections. Dictionary.Add throws
            // ArgumentException if the ID is already in the ID map or the active map, so the
            // record's ID must be new to this avatar.
            if (!(gav.VirtualVehicles.ContainsKey(tempVehicle.SaveZone)))
            {
                gav.VirtualVehicles.Add(tempVehicle.SaveZone, new List<GtaVirtualVehicle>());
                gav.VirtualVehicles[tempVehicle.SaveZone].Add(tempVehicle);
                gav.VirtualVehiclesPerZoneAndID.Add(tempVehicle.ID, tempVehicle);
                gav.ActiveVehicles.Add(tempVehicle.ID, ToSaveVh);
            }
            else
            {
                gav.VirtualVehicles[tempVehicle.SaveZone].Add(tempVehicle);
                gav.VirtualVehiclesPerZoneAndID.Add(tempVehicle.ID, tempVehicle);
                gav.ActiveVehicles.Add(tempVehicle.ID, ToSaveVh);
            }


            // The file is written before the method returns, because XmlSerializeOne invokes its
            // delegate directly. Callers can use the returned ID right away as the key into the ID
            // map and the active map.
            XmlSerializeOne(tempVehicle, gav.SavedVehiclesDirectory);
            return tempVehicle.ID;
        }

        //ADD TRAILER TO GAME SET
        public static long SaveAttachedTrailer(GTA.Vehicle TrailerToSave, GameAvatar gav, long truckerID = 0)
        {
            // Same steps as SaveVehicle, plus a link in both directions between the trailer and
            // the truck that pulls it.
            TrailerToSave.IsPersistent = true;
            TrailerToSave.IsStolen = false;

            GtaVirtualVehicle tempVehicle = TrailerToSave.ToGtaVirtualVehicle();
            tempVehicle.RelatedVehicle = TrailerToSave;
            tempVehicle.InRange = true;
            // A truckerID of 0 means the trailer is free. Any other value marks the trailer as
            // attached and stores that ID as its trucker.
            tempVehicle.AttachedTrailer = (truckerID != 0 ? true : false);
            tempVehicle.Owner = MainScript.ACTIVE_AVATAR.Name;
            tempVehicle.TruckerID = (truckerID != 0) ? truckerID : 0;

            if (!(gav.VirtualVehicles.ContainsKey(tempVehicle.SaveZone)))
            {
                gav.VirtualVehicles.Add(tempVehicle.SaveZone, new List<GtaVirtualVehicle>());
                gav.VirtualVehicles[tempVehicle.SaveZone].Add(tempVehicle);
                gav.VirtualVehiclesPerZoneAndID.Add(tempVehicle.ID, tempVehicle);
                gav.ActiveVehicles.Add(tempVehicle.ID, TrailerToSave);
            }
            else
            {
                gav.VirtualVehicles[tempVehicle.SaveZone].Add(tempVehicle);
                gav.VirtualVehiclesPerZoneAndID.Add(tempVehicle.ID, tempVehicle);
                gav.ActiveVehicles.Add(tempVehicle.ID, TrailerToSave);
            }

            XmlSerializeOne(tempVehicle, gav.SavedVehiclesDirectory);

            // The truck's record can belong to any of the four avatars, so its owner is found by
            // ID. The truck's record then gets this trailer's ID, and its file is rewritten so
            // that both saved files point at each other. With truckerID 0 the owner is null unless
            // some record has ID 0.
            GameAvatar owner = GetOwnerAvatar(truckerID);

            if (owner != null)
            {
                GtaVirtualVehicle ownerVehicle = owner.VirtualVehiclesPerZoneAndID[truckerID];
                ownerVehicle.TrailerID = tempVehicle.ID;
                XmlSerializeOne(ownerVehicle, owner.SavedVehiclesDirectory);
            }
            return tempVehicle.ID;
        }

        //AUTO REMOVE GTA VIRTUAL VEHICLE
        public static void UnsaveVehicle(GTA.Vehicle ToUnsave, GameAvatar gAvatar, long TrailerID = 0)
        {
            //Retrieve ID from active vehicles
            long tempID = RetrieveID(ToUnsave, gAvatar.ActiveVehicles);

            // The vehicle must be in this avatar's active map. Otherwise RetrieveID returns 0, and
            // the lookup of ID 0 in the ID map below throws KeyNotFoundException unless a record
            // has that ID.
            gAvatar.ActiveVehicles.Remove(tempID);
            
            //Find matching GTAVirtualVehicle in game set using ID
            string zoneString = gAvatar.VirtualVehiclesPerZoneAndID[tempID].SaveZone;
            // The record is removed from its zone list by matching its ID. First throws
            // InvalidOperationException if the zone list holds no record with that ID.
            gAvatar.VirtualVehicles[zoneString].Remove(gAvatar.VirtualVehicles[zoneString].Where(g => g.ID == tempID).First());
            gAvatar.VirtualVehiclesPerZoneAndID.Remove(tempID);
            // With persistence cleared, the game is free to despawn the vehicle once it no longer
            // needs it.
            ToUnsave.IsPersistent = false;

            // A nonzero TrailerID detaches that trailer's record, wherever it is owned.
            // GetOwnerAvatar must find the ID, or the next line dereferences null.
            if (TrailerID != 0)
            {
                GameAvatar TrailerAvatar = GetOwnerAvatar(TrailerID);
                GtaVirtualVehicle TrailerGvv = TrailerAvatar.VirtualVehiclesPerZoneAndID[TrailerID];
                TrailerGvv.AttachedTrailer = false;
                TrailerGvv.TruckerID = 0;
            }


            //Remove any local file connected to the vehicle
            ThreadStart threadStart = delegate
            {
                // The delegate is invoked directly below, so the files are deleted on the calling
                // thread before the method returns. Exceptions are logged and not rethrown, so the
                // in-memory removal above stands even when deleting a file fails.
                try
                {
                    DirectoryInfo directoryInfo = new DirectoryInfo(gAvatar.SavedVehiclesDirectory);
                    foreach (FileInfo file in directoryInfo.GetFiles())
                    {
                        // Files are matched by name prefix against the ID's decimal text. For
                        // example, ID 1234 matches "1234-ADDER.xml", which is the name format
                        // XmlSerializeOne writes. The loop stops at the first match, so at most
                        // one file per folder is deleted.
                        if (file.Name.StartsWith(tempID.ToString()))
                        {
                            file.Delete();
                            break;
                        }
                    }

                    // The thumbnail folder sits under the process's current directory. Its
                    // screenshots are named by ID in XmlSerializeOne, for example "1234.png".
                    DirectoryInfo thumbnailsDir = new DirectoryInfo(Environment.CurrentDirectory + "\\scripts\\VehiclesPersistence\\Thumbnails");
                    foreach (FileInfo file in thumbnailsDir.GetFiles())
                    {
                        if (file.Name.StartsWith(tempID.ToString()))
                        {
                            file.Delete();
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log(ex);
                }
            };

            threadStart.Invoke();
        }

        //AUTO REMOVE TRAILER
        public static void UnsaveAttachedTrailer(GtaVirtualVehicle TruckerGvv, GtaVirtualVehicle TrailerGvv, GameAvatar TrailerAvatar)
        {
            // The removal steps are held in one delegate so that both branches below run the same
            // code. There is no try/catch here, so file-system errors reach the caller, unlike in
            // UnsaveVehicle.
            Action action = delegate
            {
                // The trailer's record must still hold its spawned vehicle. If RelatedVehicle is
                // null, this line throws.
                TrailerGvv.RelatedVehicle.IsPersistent = false;

                TrailerAvatar.ActiveVehicles.Remove(TrailerGvv.ID);
                TrailerAvatar.VirtualVehicles[TrailerGvv.SaveZone].Remove(TrailerGvv);
                TrailerAvatar.VirtualVehiclesPerZoneAndID.Remove(TrailerGvv.ID);

                DirectoryInfo directoryInfo = new DirectoryInfo(TrailerAvatar.SavedVehiclesDirectory);
                foreach (FileInfo file in directoryInfo.GetFiles())
                {
                    if (file.Name.StartsWith(TrailerGvv.ID.ToString()))
                    {
                        file.Delete();
                        break;
                    }
                }

                DirectoryInfo thumbnailsDir = new DirectoryInfo(Environment.CurrentDirectory + "\\scripts\\VehiclesPersistence\\Thumbnails");
                foreach (FileInfo file in thumbnailsDir.GetFiles())
                {
                    if (file.Name.StartsWith(TrailerGvv.ID.ToString()))
                    {
                        file.Delete();
                        break;
                    }
                }
            };

            // Without a truck record only the trailer is removed. Otherwise the truck's link
            // fields are cleared first. That change is made to the in-memory truck record only,
            // and its file is not rewritten here.
            if (TruckerGvv == null)
            {
                action.Invoke();
                return;
            }

            TruckerGvv.HasTrailer = false;
            TruckerGvv.TrailerID = 0;
            action.Invoke();
        }

        //DESERIALIZE ALL VEHICLES FROM THE XML FILES OF THE AVATAR
        public static void XmlDeserialize(GameAvatar Avatar)
        {
            // Every file in the avatar's save folder is read as a record, so a file there that is
            // not a serialized GtaVirtualVehicle makes Deserialize throw. The records loaded here
            // go into the zone lists and the ID map but not into the active map, because no
            // vehicle has been spawned for them yet.
            string[] xmlFiles = Directory.GetFiles(Avatar.SavedVehiclesDirectory);
            foreach (var xmlFile in xmlFiles)
            {
                using(FileStream Filestream = new FileStream(xmlFile, FileMode.Open, FileAccess.Read))
                {
                    //Deserialize xml file to gtavirtualvehicle
                    XmlSerializer serializer = new XmlSerializer(typeof(GtaVirtualVehicle));
                    GtaVirtualVehicle Temp = (GtaVirtualVehicle)serializer.Deserialize(Filestream);

                    // A record that already names its zone is filed under that zone.
                    if (!string.IsNullOrEmpty(Temp.SaveZone))
                    {
                        if (!(Avatar.VirtualVehicles.ContainsKey(Temp.SaveZone)))
                        {
                            Avatar.VirtualVehicles.Add(Temp.SaveZone, new List<GtaVirtualVehicle>());
                            Avatar.VirtualVehicles[Temp.SaveZone].Add(Temp);
                            // Two files carrying the same ID make this Add throw
                            // ArgumentException, which stops the rest of the folder from loading.
                            Avatar.VirtualVehiclesPerZoneAndID.Add(Temp.ID, Temp);
                        }
                        else
                        {
                            Avatar.VirtualVehicles[Temp.SaveZone].Add(Temp);
                            Avatar.VirtualVehiclesPerZoneAndID.Add(Temp.ID, Temp);
                        }
                    }
                    else
                    {
                        // A record stored without a zone gets its zone from its stored X and Y.
                        // The new zone is kept only in memory until the record is saved again.
                        Temp.SaveZone = World.GetZoneName(new Vector2(Temp.PositionX, Temp.PositionY));
                        if (!(Avatar.VirtualVehicles.ContainsKey(Temp.SaveZone)))
                        {
                            Avatar.VirtualVehicles.Add(Temp.SaveZone, new List<GtaVirtualVehicle>());
                            Avatar.VirtualVehicles[Temp.SaveZone].Add(Temp);
                            Avatar.VirtualVehiclesPerZoneAndID.Add(Temp.ID, Temp);
                        }
                        else
                        {
                            Avatar.VirtualVehicles[Temp.SaveZone].Add(Temp);
                            Avatar.VirtualVehiclesPerZoneAndID.Add(Temp.ID, Temp);
                        }
                    }
                }
            }
        }

        //DESERIALIZE ONE GTA VIRTUAL VEHICLE FROM XML FILE WITH GIVEN ID
        public static GtaVirtualVehicle XmlDeserializeOne(GameAvatar Avatar, long gvvId)
        {
            GtaVirtualVehicle gvv = null;
            // Takes the first file whose full path contains the ID's text. If no file matches,
            // filename is null and the FileStream constructor throws, so a file for the ID must
            // exist.
            string filename = Directory.GetFiles(Avatar.SavedVehiclesDirectory).Where(s=>s.Contains(gvvId.ToString())).Select(s=>s).FirstOrDefault();
            using (FileStream Filestream = new FileStream(filename, FileMode.Open, FileAccess.Read))
            {
                XmlSerializer Xs = new XmlSerializer(typeof(GtaVirtualVehicle));
                gvv = (GtaVirtualVehicle)Xs.Deserialize(Filestream);
            }

            return gvv;
        }

        //RELOAD A GTA VIRTUAL VEHICLE FROM THE GAME SET
        public static Vehicle VehicleReload(GtaVirtualVehicle gvv)
        {
            //Loop to clean area
            Vehicle[] nearestVehicles = World.GetNearbyVehicles(new Vector3(gvv.PositionX, gvv.PositionY, gvv.PositionZ), 2.0f);
            // Before spawning, every vehicle within 2 units of the stored position is looked at,
            // so that the new spawn does not land on top of another vehicle.
            if (nearestVehicles != null)
            {
                foreach (var tempVeh in nearestVehicles)
                {
                    //Delete if it is same vehicle
                    if (tempVeh.Model.Hash == gvv.ModelHash && (tempVeh.NumberPlate == gvv.NumberPlate))
                    {
                        // A vehicle with the same model hash and plate is treated as an earlier
                        // spawn of this record. It is released and deleted, so the record is not
                        // in the world twice.
                        tempVeh.IsPersistent = false;
                        Function.Call(Hash.SET_ENTITY_AS_MISSION_ENTITY, tempVeh, false, false);
                        tempVeh.Delete();
                        continue;
                    }

                    //If it is some other vehicle, delete, only if it's not a saved vehicle from other avatars
                    if (!MainScript.SCRIPT_HEART["FRANKLIN"].ActiveVehicles.ContainsValue(tempVeh) &&
                        !MainScript.SCRIPT_HEART["MICHAEL"].ActiveVehicles.ContainsValue(tempVeh) &&
                        !MainScript.SCRIPT_HEART["TREVOR"].ActiveVehicles.ContainsValue(tempVeh) &&
                        !MainScript.SCRIPT_HEART["OTHERS"].ActiveVehicles.ContainsValue(tempVeh))
                    {
                        // Any other vehicle is deleted unless one of the four avatars tracks it in
                        // its active map. A saved vehicle of another avatar is left where it is.
                        tempVeh.IsPersistent = false;
                        tempVeh.Delete();
                        continue;
                    }

                    //If vehicle is saved for other avatars, then leave it alone
                    continue;
                }
            }

            // Spawns the vehicle at the stored position and heading. Setting PositionNoOffset and
            // then calling PlaceOnGround moves it to the exact stored point and then settles it on
            // the ground below.
            Vehicle veh = World.CreateVehicle(new Model(gvv.ModelHash), new Vector3(gvv.PositionX, gvv.PositionY, gvv.PositionZ), gvv.Heading);
            if (veh != null)
            {
                veh.PositionNoOffset = new Vector3(gvv.PositionX, gvv.PositionY, gvv.PositionZ);
                veh.PlaceOnGround();
            }

            //Try once more if the vehicle is not loaded yet; null is returned if it still is not
            if (veh == null)
            {
                // A single retry covers a spawn that returned null the first time. If this one
                // also fails, the method skips all setup and returns null.
                veh = World.CreateVehicle(new Model(gvv.ModelHash), new Vector3(gvv.PositionX, gvv.PositionY, gvv.PositionZ), gvv.Heading);
                if (veh != null)
                {
                    veh.PositionNoOffset = new Vector3(gvv.PositionX, gvv.PositionY, gvv.PositionZ);
                    veh.PlaceOnGround();
                }
            }


            if (veh != null)
            {
                // Extras 1 to 9 are each turned on when listed in Extras and off otherwise. The
                // result matches the stored set exactly rather than keeping the model's default
                // extras.
                if (gvv.Extras.Contains(1))
                {
                    veh.ToggleExtra(1, true);
                }
                else
                {
                    veh.ToggleExtra(1, false);
                }

                if (gvv.Extras.Contains(2))
                {
                    veh.ToggleExtra(2, true);
                }
                else
                {
                    veh.ToggleExtra(2, false);
                }

                if (gvv.Extras.Contains(3))
                {
                    veh.ToggleExtra(3, true);
                }
                else
                {
                    veh.ToggleExtra(3, false);
                }

                if (gvv.Extras.Contains(4))
                {
                    veh.ToggleExtra(4, true);
                }
                else
                {
                    veh.ToggleExtra(4, false);
                }

                if (gvv.Extras.Contains(5))
                {
                    veh.ToggleExtra(5, true);
                }
                else
                {
                    veh.ToggleExtra(5, false);
                }

                if (gvv.Extras.Contains(6))
                {
                    veh.ToggleExtra(6, true);
                }
                else
                {
                    veh.ToggleExtra(6, false);
                }

                if (gvv.Extras.Contains(7))
                {
                    veh.ToggleExtra(7, true);
                }
                else
                {
                    veh.ToggleExtra(7, false);
                }

                if (gvv.Extras.Contains(8))
                {
                    veh.ToggleExtra(8, true);
                }
                else
                {
                    veh.ToggleExtra(8, false);
                }

                if (gvv.Extras.Contains(9))
                {
                    veh.ToggleExtra(9, true);
                }
                else
                {
                    veh.ToggleExtra(9, false);
                }


                // Enum.Parse throws ArgumentException for a name that is not in the enum, so the
                // stored color, plate, wheel and tint strings must be enum member names. Custom
                // colors are rebuilt by ColorFromARGB from their Color.ToString text.
                veh.PrimaryColor = (VehicleColor)(Enum.Parse(typeof(VehicleColor), gvv.PrimaryColor));
                veh.SecondaryColor = (VehicleColor)(Enum.Parse(typeof(VehicleColor), gvv.SecondaryColor));
                veh.CustomPrimaryColor = ColorFromARGB(gvv.CustomPrimaryColor);
                veh.CustomSecondaryColor = ColorFromARGB(gvv.CustomSecondaryColor);
                veh.DirtLevel = gvv.DirtLevel;
                veh.Livery = gvv.Livery;
                veh.NumberPlate = gvv.NumberPlate;
                veh.NumberPlateType = (NumberPlateType)(Enum.Parse(typeof(NumberPlateType), gvv.NumberPlateType));
                veh.PearlescentColor = (VehicleColor)(Enum.Parse(typeof(VehicleColor), gvv.PearlescentColor));
                veh.RimColor = (VehicleColor)(Enum.Parse(typeof(VehicleColor), gvv.RimColor));
                veh.IsBulletProof = gvv.IsBulletProof;
                veh.IsCollisionProof = gvv.IsCollisionProof;
                veh.IsExplosionProof = gvv.IsExplosionProof;
                veh.IsFireProof = gvv.IsFireProof;
                veh.IsInvincible = gvv.IsInvincible;
                veh.TireSmokeColor = ColorFromARGB(gvv.TyreSmokeColor);
                veh.WheelType = (VehicleWheelType)(Enum.Parse(typeof(VehicleWheelType), gvv.WheelType));
                veh.WindowTint = (VehicleWindowTint)(Enum.Parse(typeof(VehicleWindowTint), gvv.WindowTint));


                // Tyre burst is set in both directions, so a spawned vehicle never keeps a setting
                // different from the stored one.
                if (!gvv.CanTyreBurst)
                {
                    Function.Call(Hash.SET_VEHICLE_TYRES_CAN_BURST, veh, false);
                }
                else
                {
                    Function.Call(Hash.SET_VEHICLE_TYRES_CAN_BURST, veh, true);
                }

                // Only doors listed as broken are broken off. Doors not in the list keep whatever
                // state the new vehicle spawns with.
                if (gvv.BrokenDoors.Contains(VehicleDoor.BackLeftDoor))
                {
                    Function.Call(Hash.SET_VEHICLE_DOOR_BROKEN, veh, Convert.ToInt32(VehicleDoor.BackLeftDoor), true);
                }

                if (gvv.BrokenDoors.Contains(VehicleDoor.BackRightDoor))
                {
                    Function.Call(Hash.SET_VEHICLE_DOOR_BROKEN, veh, Convert.ToInt32(VehicleDoor.BackRightDoor), true);
                }

                if (gvv.BrokenDoors.Contains(VehicleDoor.FrontLeftDoor))
                {
                    Function.Call(Hash.SET_VEHICLE_DOOR_BROKEN, veh, Convert.ToInt32(VehicleDoor.FrontLeftDoor), true);
                }

                if (gvv.BrokenDoors.Contains(VehicleDoor.FrontRightDoor))
                {
                    Function.Call(Hash.SET_VEHICLE_DOOR_BROKEN, veh, Convert.ToInt32(VehicleDoor.FrontRightDoor), true);
                }

                if (gvv.BrokenDoors.Contains(VehicleDoor.Hood))
                {
                    Function.Call(Hash.SET_VEHICLE_DOOR_BROKEN, veh, Convert.ToInt32(VehicleDoor.Hood), true);
                }

                if (gvv.BrokenDoors.Contains(VehicleDoor.Trunk))
                {
                    Function.Call(Hash.SET_VEHICLE_DOOR_BROKEN, veh, Convert.ToInt32(VehicleDoor.Trunk), true);
                }

                // A blank RoofState leaves the roof as spawned. Non-blank text must name a
                // VehicleRoofState member.
                if (!string.IsNullOrWhiteSpace(gvv.RoofState))
                {
                    veh.RoofState = (VehicleRoofState)(Enum.Parse(typeof(VehicleRoofState), gvv.RoofState));
                }

                // The mod kit is installed before any SetMod call. RegisteredModsValues is read by
                // position, and each index is paired with one mod, for example index 0 with
                // Spoilers and index 10 with Roof. GetModValue checks each entry's name against
                // that mod, so the list must hold at least 42 entries in this fixed order.
                veh.InstallModKit();
                veh.SetMod(VehicleMod.Spoilers, GetModValue(VehicleMod.Spoilers, gvv.RegisteredModsValues[0]), false);
                veh.SetMod(VehicleMod.FrontBumper, GetModValue(VehicleMod.FrontBumper, gvv.RegisteredModsValues[1]), false);
                veh.SetMod(VehicleMod.RearBumper, GetModValue(VehicleMod.RearBumper, gvv.RegisteredModsValues[2]), false);
                veh.SetMod(VehicleMod.SideSkirt, GetModValue(VehicleMod.SideSkirt, gvv.RegisteredModsValues[3]), false);
                veh.SetMod(VehicleMod.Exhaust, GetModValue(VehicleMod.Exhaust, gvv.RegisteredModsValues[4]), false);
                veh.SetMod(VehicleMod.Frame, GetModValue(VehicleMod.Frame, gvv.RegisteredModsValues[5]), false);
                veh.SetMod(VehicleMod.Grille, GetModValue(VehicleMod.Grille, gvv.RegisteredModsValues[6]), false);
                veh.SetMod(VehicleMod.Hood, GetModValue(VehicleMod.Hood, gvv.RegisteredModsValues[7]), false);
                veh.SetMod(VehicleMod.Fender, GetModValue(VehicleMod.Fender, gvv.RegisteredModsValues[8]), false);
                veh.SetMod(VehicleMod.RightFender, GetModValue(VehicleMod.RightFender, gvv.RegisteredModsValues[9]), false);
                veh.SetMod(VehicleMod.Roof, GetModValue(VehicleMod.Roof, gvv.RegisteredModsValues[10]), false);
                // CustomTyres is passed as SetMod's third argument for both wheel mods. Every
                // other mod passes false.
                if (gvv.CustomTyres)
                {
                    veh.SetMod(VehicleMod.FrontWheels, GetModValue(VehicleMod.FrontWheels, gvv.RegisteredModsValues[17]), true);
                    veh.SetMod(VehicleMod.BackWheels, GetModValue(VehicleMod.BackWheels, gvv.RegisteredModsValues[18]), true);
                }
                else
                {
                    veh.SetMod(VehicleMod.FrontWheels, GetModValue(VehicleMod.FrontWheels, gvv.RegisteredModsValues[17]), false);
                    veh.SetMod(VehicleMod.BackWheels, GetModValue(VehicleMod.BackWheels, gvv.RegisteredModsValues[18]), false);
                }
                veh.SetMod(VehicleMod.PlateHolder, GetModValue(VehicleMod.PlateHolder, gvv.RegisteredModsValues[19]), false);
                veh.SetMod(VehicleMod.VanityPlates, GetModValue(VehicleMod.VanityPlates, gvv.RegisteredModsValues[20]), false);
                veh.SetMod(VehicleMod.Ornaments, GetModValue(VehicleMod.Ornaments, gvv.RegisteredModsValues[22]), false);
                veh.SetMod(VehicleMod.ArchCover, GetModValue(VehicleMod.ArchCover, gvv.RegisteredModsValues[36]), false);
                veh.SetMod(VehicleMod.Trim, GetModValue(VehicleMod.Trim, gvv.RegisteredModsValues[38]), false);
                veh.SetMod(VehicleMod.Tank, GetModValue(VehicleMod.Tank, gvv.RegisteredModsValues[39]), false);
                veh.SetMod(VehicleMod.Windows, GetModValue(VehicleMod.Windows, gvv.RegisteredModsValues[40]), false);
                veh.SetMod(VehicleMod.Livery, GetModValue(VehicleMod.Livery, gvv.RegisteredModsValues[41]), false);
                veh.EngineHealth = gvv.EngineHealth;

                // These initial values are overwritten by TryParse. When parsing fails, the out
                // variable holds the enum's default value, and that is what gets assigned.
                var freshParsedTrimColor = VehicleColor.MetallicBlack;
                var freshParsedDashColor= VehicleColor.MetallicBlack;

                // When the stored text names a member, the second Parse gives the same value
                // TryParse produced. Unknown or null text falls back to the default value
                // described above.
                veh.TrimColor = Enum.TryParse(gvv.TrimColor, out freshParsedTrimColor) ? 
                                (VehicleColor)(Enum.Parse(typeof(VehicleColor), gvv.TrimColor)) :
                                freshParsedTrimColor;

                veh.DashboardColor = Enum.TryParse(gvv.DashboardColor, out freshParsedDashColor) ?
                                (VehicleColor)(Enum.Parse(typeof(VehicleColor), gvv.DashboardColor)) :
                                freshParsedDashColor;

                // Neon is set up only when a color string is stored. Each stored position is then
                // switched on, and positions that are not listed stay as spawned.
                if (!string.IsNullOrEmpty(gvv.NeonLightsColor))
                {
                    veh.NeonLightsColor = ColorFromARGB(gvv.NeonLightsColor);
                    if (gvv.NeonLightsPos.Count != 0)
                    {
                        foreach (var neonLight in gvv.NeonLightsPos)
                        {
                            veh.SetNeonLightsOn(neonLight, true);
                        }
                    }
                }

                // A null or empty ToggleMods list skips all three toggles and leaves them as
                // spawned. Otherwise tyre smoke, turbo and xenon headlights are each set on or off
                // to match the list, with InstallModKit called before every toggle.
                if (gvv.ToggleMods != null && gvv.ToggleMods.Count != 0)
                {
                    if (gvv.ToggleMods.Contains(VehicleToggleMod.TireSmoke))
                    {
                        veh.InstallModKit();
                        veh.ToggleMod(VehicleToggleMod.TireSmoke, true);
                    }
                    else
                    {
                        veh.InstallModKit();
                        veh.ToggleMod(VehicleToggleMod.TireSmoke, false);
                    }

                    if (gvv.ToggleMods.Contains(VehicleToggleMod.Turbo))
                    {
                        veh.InstallModKit();
                        veh.ToggleMod(VehicleToggleMod.Turbo, true);
                    }
                    else
                    {
                        veh.InstallModKit();
                        veh.ToggleMod(VehicleToggleMod.Turbo, false);
                    }

                    if (gvv.ToggleMods.Contains(VehicleToggleMod.XenonHeadlights))
                    {
                        veh.InstallModKit();
                        veh.ToggleMod(VehicleToggleMod.XenonHeadlights, true);
                    }
                    else
                    {
                        veh.InstallModKit();
                        veh.ToggleMod(VehicleToggleMod.XenonHeadlights, false);
                    }
                }

                


                Function.Call((Hash)0x3B988190C0AA6C0B, veh, false);

                // The remaining mod indexes (11 to 16, 21, 23 to 35 and 37) are applied after the
                // native call above, again behind InstallModKit. Keep this order if mods are
                // added.
                veh.InstallModKit();
                veh.SetMod(VehicleMod.Engine, GetModValue(VehicleMod.Engine, gvv.RegisteredModsValues[11]), false);
                veh.SetMod(VehicleMod.Brakes, GetModValue(VehicleMod.Brakes, gvv.RegisteredModsValues[12]), false);
                veh.SetMod(VehicleMod.Transmission, GetModValue(VehicleMod.Transmission, gvv.RegisteredModsValues[13]), false);
                veh.SetMod(VehicleMod.Horns, GetModValue(VehicleMod.Horns, gvv.RegisteredModsValues[14]), false);
                veh.SetMod(VehicleMod.Suspension, GetModValue(VehicleMod.Suspension, gvv.RegisteredModsValues[15]), false);
                veh.SetMod(VehicleMod.Armor, GetModValue(VehicleMod.Armor, gvv.RegisteredModsValues[16]), false);
                veh.SetMod(VehicleMod.TrimDesign, GetModValue(VehicleMod.TrimDesign, gvv.RegisteredModsValues[21]), false);
                veh.SetMod(VehicleMod.Dashboard, GetModValue(VehicleMod.Dashboard, gvv.RegisteredModsValues[23]), false);
                veh.SetMod(VehicleMod.DialDesign, GetModValue(VehicleMod.DialDesign, gvv.RegisteredModsValues[24]), false);
                veh.SetMod(VehicleMod.DoorSpeakers, GetModValue(VehicleMod.DoorSpeakers, gvv.RegisteredModsValues[25]), false);
                veh.SetMod(VehicleMod.Seats, GetModValue(VehicleMod.Seats, gvv.RegisteredModsValues[26]), false);
                veh.SetMod(VehicleMod.SteeringWheels, GetModValue(VehicleMod.SteeringWheels, gvv.RegisteredModsValues[27]), false);
                veh.SetMod(VehicleMod.ColumnShifterLevers, GetModValue(VehicleMod.ColumnShifterLevers, gvv.RegisteredModsValues[28]), false);
                veh.SetMod(VehicleMod.Plaques, GetModValue(VehicleMod.Plaques, gvv.RegisteredModsValues[29]), false);
                veh.SetMod(VehicleMod.Speakers, GetModValue(VehicleMod.Speakers, gvv.RegisteredModsValues[30]), false);
                veh.SetMod(VehicleMod.Trunk, GetModValue(VehicleMod.Trunk, gvv.RegisteredModsValues[31]), false);
                veh.SetMod(VehicleMod.Hydraulics, GetModValue(VehicleMod.Hydraulics, gvv.RegisteredModsValues[32]), false);
                veh.SetMod(VehicleMod.EngineBlock, GetModValue(VehicleMod.EngineBlock, gvv.RegisteredModsValues[33]), false);
                veh.SetMod(VehicleMod.AirFilter, GetModValue(VehicleMod.AirFilter, gvv.RegisteredModsValues[34]), false);
                veh.SetMod(VehicleMod.Struts, GetModValue(VehicleMod.Struts, gvv.RegisteredModsValues[35]), false);
                veh.SetMod(VehicleMod.Aerials, GetModValue(VehicleMod.Aerials, gvv.RegisteredModsValues[37]), false);

                // Persistence is set last, so the finished vehicle stays in the world until the
                // cleaning pass or an unsave clears it.
                veh.IsPersistent = true;

                Function.Call((Hash)0x300504B23BD3B711, veh, false);
                return veh;
            }

            // Reached only when both spawn attempts returned null. Callers such as RespawnVehicle
            // must handle a null vehicle.
            return null;
        }

        //ASYNC VERSION
        public static async Task<Vehicle> VehicleReloadAsync(GtaVirtualVehicle gvv)
        {
            // Runs VehicleReload on a thread-pool thread through Task.Run and hands its vehicle,
            // or null, to the awaiting caller.
            return await Task.Run(() =>
            {
                return VehicleReload(gvv);
            });
        }

        //SERIALIZATION STRING TO COLOR
        private static Int32[] FormatColor(String colorString)
        {
            // Parses the text of Color.ToString. For "Color [A=255, R=10, G=20, B=30]", everything
            // up to and including '[' is removed and the trailing ']' is trimmed. Splitting on ','
            // then gives "A=255", " R=10", " G=20" and " B=30".
            Int32 start = colorString.IndexOf('[');
            String argbText = colorString.Remove(0, start + 1).TrimEnd(']');

            //Split the string and put into array
            Char[] delim = { ',' };
            String[] values = argbText.Split(delim, StringSplitOptions.RemoveEmptyEntries);

            //Create a new 4 digit int array
            Int32[] parsed = new Int32[4];
            // Each part's text after '=' is parsed into the array in order. More than four parts
            // overflow the four slots, and fewer leave the later slots at 0. A part without '=',
            // such as a named-color form like "Color [Red]", makes the [1] index throw.
            for (Int32 i = 0; i < values.Length; i++)
            {

                parsed[i] = Int32.Parse(values[i].Split(new Char[] { '=' })[1]);
            }

            return parsed;
        }

        public static Color ColorFromARGB(string argbString)
        {
            Int32[] parsed = FormatColor(argbString);
            // The slots are in A, R, G, B order, which is the argument order of Color.FromArgb.
            // The example above gives alpha 255, red 10, green 20 and blue 30.
            return Color.FromArgb(parsed[0], parsed[1], parsed[2], parsed[3]);
        }

        //GET MOD VALUE FROM STRING
        public static int GetModValue(VehicleMod mod, string modEntry)
        {
            // For the entry "Spoilers=3" and mod Spoilers, the name part matches the enum name, so
            // "3" is parsed and 3 is returned. If the name does not match, modValue stays empty
            // and int.Parse throws FormatException.
            string modName = modEntry.Split(SPLIT_CHARS)[0];
            string modValue = string.Empty;
            if (modName == Enum.GetName(typeof(VehicleMod), mod))
            {
                modValue = modEntry.Split(SPLIT_CHARS)[1];
            }

            return int.Parse(modValue);
        }

        //MANAGE FOR MULTI-EFFECT AS WELL AS SINGLE CONTROL OF VEHICLES
        public static void ManageGameAvatarVehicles(GameAvatar avatar, Vector3[] _lookupPositions, GameAvatar ForMulti = null)
        {
            // With ForMulti null, the pass works on avatar. Otherwise it works only on ForMulti,
            // and avatar is not used. Both branches follow the same three steps: respawn nearby
            // records, apply pending positions, then clean up distant vehicles.
            if(ForMulti == null)
            {
                // Each slot ends up holding the zone name of lookup positions 0 to 3, so the array
                // passed in needs at least four positions. If two positions fall in the same zone,
                // that zone's list is walked twice. Records whose respawn set InRange are skipped
                // on the second walk.
                var searchZoneNames = new string[4];
                if (searchZoneNames[0] != World.GetZoneName(new Vector2(_lookupPositions[0].X, _lookupPositions[0].Y)))
                {
                    searchZoneNames[0] = World.GetZoneName(new Vector2(_lookupPositions[0].X, _lookupPositions[0].Y));
                }

                if (searchZoneNames[1] != World.GetZoneName(new Vector2(_lookupPositions[1].X, _lookupPositions[1].Y)))
                {
                    searchZoneNames[1] = World.GetZoneName(new Vector2(_lookupPositions[1].X, _lookupPositions[1].Y));
                }

                if (searchZoneNames[2] != World.GetZoneName(new Vector2(_lookupPositions[2].X, _lookupPositions[2].Y)))
                {
                    searchZoneNames[2] = World.GetZoneName(new Vector2(_lookupPositions[2].X, _lookupPositions[2].Y));
                }

                if (searchZoneNames[3] != World.GetZoneName(new Vector2(_lookupPositions[3].X, _lookupPositions[3].Y)))
                {
                    searchZoneNames[3] = World.GetZoneName(new Vector2(_lookupPositions[3].X, _lookupPositions[3].Y));
                }

                var sName = string.Empty;
                for (int i = 0; i < searchZoneNames.Length; i++)
                {
                    sName = searchZoneNames[i];

                    if (avatar.VirtualVehicles.ContainsKey(sName))
                    {
                        GtaVirtualVehicle gvvTemp = null;
                        for (int j = 0; j < avatar.VirtualVehicles[sName].Count; j++)
                        {
                            gvvTemp = avatar.VirtualVehicles[sName][j];

                            // The three branches run the same test. A record without a live
                            // vehicle whose distance check is within LOAD_DISTANCE goes to
                            // RespawnVehicle. The position-update setting and the pending list
                            // therefore decide only which branch runs, not the result.
                            if (MainScript.UPDATE_SAVED_VEHICLES_POSITIONS == 1)
                            {
                                if (!gvvTemp.InRange && Function.Call<float>(Hash.GET_DISTANCE_BETWEEN_COORDS, gvvTemp.PositionX, gvvTemp.PositionY, gvvTemp.PositionZ, Game.Player.Character.Position.X,
                                    Game.Player.Character.Position.Y, Game.Player.Character.Position.Y, false) <= MainScript.LOAD_DISTANCE)
                                {
                                    RespawnVehicle(avatar, gvvTemp);
                                }
                            }
                            else if (!MainScript.TEMP_NO_POSITION_UPDATE_LIST.ContainsKey(gvvTemp.ID))
                            {
                                if (!gvvTemp.InRange && Function.Call<float>(Hash.GET_DISTANCE_BETWEEN_COORDS, gvvTemp.PositionX, gvvTemp.PositionY, gvvTemp.PositionZ, Game.Player.Character.Position.X,
                                    Game.Player.Character.Position.Y, Game.Player.Character.Position.Y, false) <= MainScript.LOAD_DISTANCE)
                                {
                                    RespawnVehicle(avatar, gvvTemp);
                                }
                            }
                            else
                            {
                                if (!gvvTemp.InRange && Function.Call<float>(Hash.GET_DISTANCE_BETWEEN_COORDS, gvvTemp.PositionX, gvvTemp.PositionY, gvvTemp.PositionZ, Game.Player.Character.Position.X,
                                    Game.Player.Character.Position.Y, Game.Player.Character.Position.Y, false) <= MainScript.LOAD_DISTANCE)
                                {
                                    RespawnVehicle(avatar, gvvTemp);
                                }
                            }
                        }
                    }
                }

                //If UPDATE SAVED VEHICLES POSITION OPTION IS SET TO 0, THEN RESPAWN IN THIS PLACE
                if (MainScript.UPDATE_SAVED_VEHICLES_POSITIONS == 0 && MainScript.TEMP_NO_POSITION_UPDATE_LIST.Count != 0)
                {
                    // A fresh snapshot of the pending list is taken on every iteration, because
                    // entries are removed from the list inside the loop. Enumerating the live
                    // dictionary while it changes would throw.
                    for (int j = 0; j < MainScript.TEMP_NO_POSITION_UPDATE_LIST.Count; j++)
                    {
                        var keyVal = MainScript.TEMP_NO_POSITION_UPDATE_LIST.ToList()[j];

                        // The list is shared by every avatar, so only this avatar's records are
                        // taken here.
                        if(searchZoneNames.Contains(keyVal.Value.Zn) && avatar.VirtualVehiclesPerZoneAndID.ContainsKey(keyVal.Key))
                        {
                            //ALREADY SAVED CAR
                            var tempGvv = avatar.VirtualVehiclesPerZoneAndID[keyVal.Key];

                            //APPLIES TO VEHICLES NOT ATTACHED TO ANYTHING
                            if(!tempGvv.AttachedTrailer && tempGvv.TrailerID == 0 && tempGvv.TruckerID == 0)
                            {
                                // A vehicle with no trailer links that has no live spawn is moved
                                // to its pending position. It is taken out of its old zone list
                                // before SaveZone changes, because that removal is keyed by the
                                // old zone name.
                                if (!tempGvv.InRange && Function.Call<float>(Hash.GET_DISTANCE_BETWEEN_COORDS, keyVal.Value.X, keyVal.Value.Y, keyVal.Value.Z, Game.Player.Character.Position.X,
                                    Game.Player.Character.Position.Y, Game.Player.Character.Position.Y, false) <= MainScript.LOAD_DISTANCE)
                                {
                                    tempGvv.PositionX = keyVal.Value.X;
                                    tempGvv.PositionY = keyVal.Value.Y;
                                    tempGvv.PositionZ = keyVal.Value.Z;
                                    tempGvv.Heading = keyVal.Value.H;
                                    avatar.VirtualVehicles[tempGvv.SaveZone].Remove(tempGvv);
                                    tempGvv.SaveZone = keyVal.Value.Zn;
                                    RespawnVehicle(avatar, tempGvv);
                                    // The record is moved from its old zone list to the list for
                                    // its new zone so later passes find it there once.
                                    if (avatar.VirtualVehicles.ContainsKey(keyVal.Value.Zn))
                                    {
                                        avatar.VirtualVehicles[keyVal.Value.Zn].Add(tempGvv);
                                    }
                                    else
                                    {
                                        var zoneVehicles = new List<GtaVirtualVehicle>();
                                        zoneVehicles.Add(tempGvv);
                                        avatar.VirtualVehicles.Add(keyVal.Value.Zn, zoneVehicles);
                                    }

                                    // Blips are redrawn so the map shows the new spot. The entry
                                    // is then removed, so the pending position is applied only
                                    // once.
                                    if (MainScript.LOCATE_SAVED_VEHICLES) { RefreshBlips(); }
                                    MainScript.TEMP_NO_POSITION_UPDATE_LIST.Remove(tempGvv.ID);
                                }
                            }
                            else
                            {
                                //APPLIES TO TRAILERS(BECAUSE THEY ARE ATTACHED)
                                if (tempGvv.AttachedTrailer && tempGvv.TruckerID != 0)
                                {
                                    //RESPAW TO OTHER PLACE IF NOT IN RANGE, AND DISTANCE IS CLEAN FROM PLAYER
                                    if(!tempGvv.InRange && Function.Call<float>(Hash.GET_DISTANCE_BETWEEN_COORDS, keyVal.Value.X, keyVal.Value.Y, keyVal.Value.Z, Game.Player.Character.Position.X,
                                        Game.Player.Character.Position.Y, Game.Player.Character.Position.Y, false) <= MainScript.LOAD_DISTANCE)
                                    {
                                        //SAVE NEW POSITION
                                        tempGvv.PositionX = keyVal.Value.X;
                                        // An attached trailer takes its own pending position, and
                                        // its trucking vehicle takes the pending entry stored
                                        // under the trucker's ID.
                                        tempGvv.PositionY = keyVal.Value.Y;
                                        tempGvv.PositionZ = keyVal.Value.Z;
                                        tempGvv.Heading = keyVal.Value.H;
                                        tempGvv.SaveZone = keyVal.Value.Zn;


                                        //RESPAWN TRUCKER
                                        var truckerGtaVV = avatar.VirtualVehiclesPerZoneAndID[tempGvv.TruckerID];
                                        // The MainScript.TEMP_NO_POSITION_UPDATE_LIST indexer
                                        // throws KeyNotFoundException if the trucker has no
                                        // pending entry, so the trailer and its truck are expected
                                        // to be pending together. In this branch the truck's
                                        // record is looked up only in this avatar's ID map.
                                        truckerGtaVV.PositionX = MainScript.TEMP_NO_POSITION_UPDATE_LIST[tempGvv.TruckerID].X;
                                        truckerGtaVV.PositionY = MainScript.TEMP_NO_POSITION_UPDATE_LIST[tempGvv.TruckerID].Y;
                                        truckerGtaVV.PositionZ = MainScript.TEMP_NO_POSITION_UPDATE_LIST[tempGvv.TruckerID].Z;
                                        truckerGtaVV.Heading = MainScript.TEMP_NO_POSITION_UPDATE_LIST[tempGvv.TruckerID].H;
                                        truckerGtaVV.SaveZone = MainScript.TEMP_NO_POSITION_UPDATE_LIST[tempGvv.TruckerID].Zn;
                                        avatar.VirtualVehiclesPerZoneAndID[tempGvv.TruckerID] = truckerGtaVV;
                                        // Only the trailer record is passed, and RespawnVehicle's
                                        // attached branch reloads the truck as well and attaches
                                        // the two. Both pending entries are removed afterwards.
                                        RespawnVehicle(avatar, tempGvv);


                                        if (MainScript.LOCATE_SAVED_VEHICLES) { RefreshBlips(); }
                                        MainScript.TEMP_NO_POSITION_UPDATE_LIST.Remove(tempGvv.ID);
                                        MainScript.TEMP_NO_POSITION_UPDATE_LIST.Remove(truckerGtaVV.ID);
                                    }
                                }
                            }
                        }
                    }
                }

                //START CLEANING
                var toClean = avatar.ActiveVehicles.Keys.ToList();
                // The keys are copied to a list, so entries can be removed from the active map
                // inside the loop. A vehicle beyond LOAD_DISTANCE that the player is not sitting
                // in is released and deleted, and its record's InRange is cleared. The respawn
                // step can then bring it back when the player returns.
                if (toClean != null && toClean.Count != 0)
                {
                    foreach (var ID in toClean)
                    {
                        if (World.GetDistance(avatar.ActiveVehicles[ID].Position, Game.Player.Character.Position) > MainScript.LOAD_DISTANCE)
                        {
                            if (!Game.Player.Character.IsInVehicle(avatar.ActiveVehicles[ID]))
                            {
                                avatar.ActiveVehicles[ID].IsPersistent = false;
                                avatar.ActiveVehicles[ID].Delete();
                                avatar.ActiveVehicles.Remove(ID);
                                avatar.VirtualVehiclesPerZoneAndID[ID].InRange = false;
                            }
                        }
                    }
                }
            }
            else
            {
                #region MULTI
                // Same zone lookup as the single-avatar branch, but the records come from
                // ForMulti.
                var searchZoneNames = new string[4];
                if (searchZoneNames[0] != World.GetZoneName(new Vector2(_lookupPositions[0].X, _lookupPositions[0].Y)))
                {
                    searchZoneNames[0] = World.GetZoneName(new Vector2(_lookupPositions[0].X, _lookupPositions[0].Y));
                }

                if (searchZoneNames[1] != World.GetZoneName(new Vector2(_lookupPositions[1].X, _lookupPositions[1].Y)))
                {
                    searchZoneNames[1] = World.GetZoneName(new Vector2(_lookupPositions[1].X, _lookupPositions[1].Y));
                }

                if (searchZoneNames[2] != World.GetZoneName(new Vector2(_lookupPositions[2].X, _lookupPositions[2].Y)))
                {
                    searchZoneNames[2] = World.GetZoneName(new Vector2(_lookupPositions[2].X, _lookupPositions[2].Y));
                }

                if (searchZoneNames[3] != World.GetZoneName(new Vector2(_lookupPositions[3].X, _lookupPositions[3].Y)))
                {
                    searchZoneNames[3] = World.GetZoneName(new Vector2(_lookupPositions[3].X, _lookupPositions[3].Y));
                }

                var sName = string.Empty;
                for (int i = 0; i < searchZoneNames.Length; i++)
                {
                    sName = searchZoneNames[i];

                    if (ForMulti.VirtualVehicles.ContainsKey(sName))
                    {
                        GtaVirtualVehicle gvvTemp = null;
                        for (int j = 0; j < ForMulti.VirtualVehicles[sName].Count; j++)
                        {
                            gvvTemp = ForMulti.VirtualVehicles[sName][j];

                            // An outer distance check runs here before the same three-way branch.
                            // Each branch still requires that the record has no live vehicle and
                            // passes the distance check.
                            if (!gvvTemp.InRange && Function.Call<float>(Hash.GET_DISTANCE_BETWEEN_COORDS, gvvTemp.PositionX, gvvTemp.PositionY, gvvTemp.PositionZ, Game.Player.Character.Position.X,
                                Game.Player.Character.Position.Y, Game.Player.Character.Position.Z, false) <= MainScript.LOAD_DISTANCE)
                            {
                                if (MainScript.UPDATE_SAVED_VEHICLES_POSITIONS == 1)
                                {
                                    if (!gvvTemp.InRange && Function.Call<float>(Hash.GET_DISTANCE_BETWEEN_COORDS, gvvTemp.PositionX, gvvTemp.PositionY, gvvTemp.PositionZ, Game.Player.Character.Position.X,
                                        Game.Player.Character.Position.Y, Game.Player.Character.Position.Y, false) <= MainScript.LOAD_DISTANCE)
                                    {
                                        RespawnVehicle(ForMulti, gvvTemp);
                                    }
                                }
                                else if (!MainScript.TEMP_NO_POSITION_UPDATE_LIST.ContainsKey(gvvTemp.ID))
                                {
                                    if (!gvvTemp.InRange && Function.Call<float>(Hash.GET_DISTANCE_BETWEEN_COORDS, gvvTemp.PositionX, gvvTemp.PositionY, gvvTemp.PositionZ, Game.Player.Character.Position.X,
                                        Game.Player.Character.Position.Y, Game.Player.Character.Position.Y, false) <= MainScript.LOAD_DISTANCE)
                                    {
                                        RespawnVehicle(ForMulti, gvvTemp);
                                    }
                                }
                                else
                                {
                                    if (!gvvTemp.InRange && Function.Call<float>(Hash.GET_DISTANCE_BETWEEN_COORDS, gvvTemp.PositionX, gvvTemp.PositionY, gvvTemp.PositionZ, Game.Player.Character.Position.X,
                                        Game.Player.Character.Position.Y, Game.Player.Character.Position.Y, false) <= MainScript.LOAD_DISTANCE)
                                    {
                                        RespawnVehicle(ForMulti, gvvTemp);
                                    }
                                }
                            }
                        }
                    }
                }

                //If UPDATE SAVED VEHICLES POSITION OPTION IS SET TO 0, THEN RESPAWN IN THIS PLACE
                if (MainScript.UPDATE_SAVED_VEHICLES_POSITIONS == 0 && MainScript.TEMP_NO_POSITION_UPDATE_LIST.Count != 0)
                {
                    for (int j = 0; j < MainScript.TEMP_NO_POSITION_UPDATE_LIST.Count; j++)
                    {
                        var keyVal = MainScript.TEMP_NO_POSITION_UPDATE_LIST.ToList()[j];

                        // Pending entries in the searched zones are used only when ForMulti owns
                        // the ID. Otherwise tempGvv stays null and the entry is left for another
                        // avatar's pass.
                        if (searchZoneNames.Contains(keyVal.Value.Zn))
                        {
                            //ALREADY SAVED CAR
                            GtaVirtualVehicle tempGvv = null;

                            if(ForMulti.VirtualVehiclesPerZoneAndID.ContainsKey(keyVal.Key))
                            {
                                tempGvv = ForMulti.VirtualVehiclesPerZoneAndID[keyVal.Key];
                            }

                            if(tempGvv != null)
                            {
                                //APPLIES TO VEHICLES NOT ATTACHED TO ANYTHING
                                if (!tempGvv.AttachedTrailer && tempGvv.TrailerID == 0 && tempGvv.TruckerID == 0)
                                {
                                    if (!tempGvv.InRange && Function.Call<float>(Hash.GET_DISTANCE_BETWEEN_COORDS, keyVal.Value.X, keyVal.Value.Y, keyVal.Value.Z, Game.Player.Character.Position.X,
                                        Game.Player.Character.Position.Y, Game.Player.Character.Position.Y, false) <= MainScript.LOAD_DISTANCE)
                                    {
                                        tempGvv.PositionX = keyVal.Value.X;
                                        tempGvv.PositionY = keyVal.Value.Y;
                                        tempGvv.PositionZ = keyVal.Value.Z;
                                        tempGvv.Heading = keyVal.Value.H;
                                        // As in the single-avatar branch, the record leaves its
                                        // old zone list before SaveZone is overwritten, and then
                                        // joins the new zone's list, which is created if needed.
                                        ForMulti.VirtualVehicles[tempGvv.SaveZone].Remove(tempGvv);
                                        tempGvv.SaveZone = keyVal.Value.Zn;
                                        RespawnVehicle(ForMulti, tempGvv);
                                        if (ForMulti.VirtualVehicles.ContainsKey(keyVal.Value.Zn))
                                        {
                                            ForMulti.VirtualVehicles[keyVal.Value.Zn].Add(tempGvv);
                                        }
                                        else
                                        {
                                            var zoneVehicles = new List<GtaVirtualVehicle>();
                                            zoneVehicles.Add(tempGvv);
                                            ForMulti.VirtualVehicles.Add(keyVal.Value.Zn, zoneVehicles);
                                        }

                                        if (MainScript.LOCATE_SAVED_VEHICLES) { RefreshBlips(); }
                                        MainScript.TEMP_NO_POSITION_UPDATE_LIST.Remove(tempGvv.ID);
                                    }
                                }
                                else
                                {
                                    //APPLIES TO TRAILERS(BECAUSE THEY ARE ATTACHED)
                                    if (tempGvv.AttachedTrailer && tempGvv.TruckerID != 0)
                                    {
                                        //RESPAW TO OTHER PLACE IF NOT IN RANGE, AND DISTANCE IS CLEAN FROM PLAYER
                                        if (!tempGvv.InRange && Function.Call<float>(Hash.GET_DISTANCE_BETWEEN_COORDS, keyVal.Value.X, keyVal.Value.Y, keyVal.Value.Z, Game.Player.Character.Position.X,
                                            Game.Player.Character.Position.Y, Game.Player.Character.Position.Y, false) <= MainScript.LOAD_DISTANCE)
                                        {
                                            //SAVE NEW POSITION
                                            tempGvv.PositionX = keyVal.Value.X;
                                            tempGvv.PositionY = keyVal.Value.Y;
                                            tempGvv.PositionZ = keyVal.Value.Z;
                                            tempGvv.Heading = keyVal.Value.H;
                                            tempGvv.SaveZone = keyVal.Value.Zn;


                                            //RESPAW TRUCKER
                                            GameAvatar truckerAvatar = GetOwnerAvatar(tempGvv.TruckerID);
                                            // Here the truck's owner is found by ID across all
                                            // four avatars. If no avatar owns that ID,
                                            // GetOwnerAvatar returns null and this line throws.
                                            var truckerGtaVV = truckerAvatar.VirtualVehiclesPerZoneAndID[tempGvv.TruckerID];
                                            truckerGtaVV.PositionX = MainScript.TEMP_NO_POSITION_UPDATE_LIST[tempGvv.TruckerID].X;
                                            truckerGtaVV.PositionY = MainScript.TEMP_NO_POSITION_UPDATE_LIST[tempGvv.TruckerID].Y;
                                            truckerGtaVV.PositionZ = MainScript.TEMP_NO_POSITION_UPDATE_LIST[tempGvv.TruckerID].Z;
                                            truckerGtaVV.Heading = MainScript.TEMP_NO_POSITION_UPDATE_LIST[tempGvv.TruckerID].H;
                                            truckerGtaVV.SaveZone = MainScript.TEMP_NO_POSITION_UPDATE_LIST[tempGvv.TruckerID].Zn;
                                            truckerAvatar.VirtualVehiclesPerZoneAndID[tempGvv.TruckerID] = truckerGtaVV;
                                            RespawnVehicle(ForMulti, tempGvv);


                                            if (MainScript.LOCATE_SAVED_VEHICLES) { RefreshBlips(); }
                                            MainScript.TEMP_NO_POSITION_UPDATE_LIST.Remove(tempGvv.ID);
                                            MainScript.TEMP_NO_POSITION_UPDATE_LIST.Remove(truckerGtaVV.ID);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                //START CLEANING
                var toClean = ForMulti.ActiveVehicles.Keys.ToList();
                if (toClean != null && toClean.Count != 0)
                {
                    foreach (var ID in toClean)
                    {
                        // Same cleanup as the single-avatar branch, applied to ForMulti's spawned
                        // vehicles.
                        if (World.GetDistance(ForMulti.ActiveVehicles[ID].Position, Game.Player.Character.Position) > MainScript.LOAD_DISTANCE)
                        {
                            if (!Game.Player.Character.IsInVehicle(ForMulti.ActiveVehicles[ID]))
                            {
                                ForMulti.ActiveVehicles[ID].IsPersistent = false;
                                ForMulti.ActiveVehicles[ID].Delete();
                                ForMulti.ActiveVehicles.Remove(ID);
                                ForMulti.VirtualVehiclesPerZoneAndID[ID].InRange = false;
                            }
                        }
                    }
                }
                #endregion
            }
        }
        
        //BLIP MANAGEMENT
        public static void ShowBlip(GameAvatar gAvatar)
        {
            // Every blip drawn here is added to MainScript.MOD_BLIPS, so that RemoveAllBlips can
            // clear all of them before the next redraw.
            float blipScale = 0.85f;
            foreach (var tempGvv in gAvatar.VirtualVehiclesPerZoneAndID.Values)
            {
                // Vehicles and trailers are told apart by a case-insensitive search for "TRAILER"
                // in the stored vehicle name.
                if (tempGvv.VehicleName.IndexOf("TRAILER", StringComparison.OrdinalIgnoreCase) < 0)
                {
                    // A fixed blip is placed at the stored position and also kept on the record as
                    // StaticBlip. The sprite comes from GetSprite, which also sets it on the blip.
                    Blip ModBlip = World.CreateBlip(new Vector3(tempGvv.PositionX, tempGvv.PositionY, tempGvv.PositionZ));
                    MainScript.MOD_BLIPS.Add(ModBlip);
                    ModBlip.Scale = blipScale;
                    ModBlip.Name = tempGvv.VehicleName;
                    Function.Call(Hash.SET_BLIP_AS_FRIENDLY, ModBlip, true);
                    tempGvv.StaticBlip = ModBlip;
                    ModBlip.Sprite = GetSprite(tempGvv, ModBlip);

                    //Mark the last used vehicle specially
                    if(tempGvv.ID == gAvatar.LastUsedSaveVehicleID)
                    {
                        // For the last used vehicle while the player is inside it, the fixed blip
                        // is replaced by a blip attached to the vehicle, so the marker follows the
                        // vehicle as it moves. In every branch, the color comes from MainScript's
                        // shared colors unless ALL_CHARACTER_VEHICLES_MOD is set, in which case
                        // this avatar's own colors are used.
                        if (Entity.Exists(tempGvv.RelatedVehicle) && tempGvv.InRelatedVehicle)
                        {
                            ModBlip.Remove();
                            Blip tempBlip = tempGvv.RelatedVehicle.AddBlip();
                            tempBlip.Sprite = ModBlip.Sprite;
                            MainScript.MOD_BLIPS.Add(tempBlip);
                            if (!MainScript.ALL_CHARACTER_VEHICLES_MOD)
                            {
                                Function.Call(Hash.SET_BLIP_COLOUR, tempBlip, MainScript.ACTIVE_CHARACTER_VEHICLES_ONLY_ACTIVE_AND_LAST_USED_SAVED_VEHICLE_BLIP_COLOR);
                            }
                            else
                            {
                                Function.Call(Hash.SET_BLIP_COLOUR, tempBlip, gAvatar.LastUsedVehicleBlipColor);
                            }
                        }
                        else if(Entity.Exists(tempGvv.RelatedVehicle) && !tempGvv.InRelatedVehicle)
                        {
                            if (!MainScript.ALL_CHARACTER_VEHICLES_MOD)
                            {
                                Function.Call(Hash.SET_BLIP_COLOUR, ModBlip, MainScript.ACTIVE_CHARACTER_VEHICLES_ONLY_ACTIVE_AND_LAST_USED_SAVED_VEHICLE_BLIP_COLOR);
                            }
                            else
                            {
                                Function.Call(Hash.SET_BLIP_COLOUR, ModBlip, gAvatar.LastUsedVehicleBlipColor);
                            }
                        }
                        else if(!Entity.Exists(tempGvv.RelatedVehicle))
                        {
                            if (!MainScript.ALL_CHARACTER_VEHICLES_MOD)
                            {
                                Function.Call(Hash.SET_BLIP_COLOUR, ModBlip, MainScript.ACTIVE_CHARACTER_VEHICLES_ONLY_ACTIVE_AND_LAST_USED_SAVED_VEHICLE_BLIP_COLOR);
                            }
                            else
                            {
                                Function.Call(Hash.SET_BLIP_COLOUR, ModBlip, gAvatar.LastUsedVehicleBlipColor);
                            }
                        }
                    }
                    else
                    {
                        // Vehicles other than the last used one get the default color: the shared
                        // one, or this avatar's own when all characters' vehicles are shown.
                        if(!MainScript.ALL_CHARACTER_VEHICLES_MOD)
                        {
                            Function.Call(Hash.SET_BLIP_COLOUR, ModBlip, MainScript.ACTIVE_CHARACTER_VEHICLES_ONLY_DEFAULT_BLIP_COLOR);
                        }
                        else
                        {
                            Function.Call(Hash.SET_BLIP_COLOUR, ModBlip, gAvatar.BlipNativeColor);
                        }
                    }


                    //FOR TRAILERS
                    if(tempGvv.RelatedVehicle != null && Function.Call<bool>(Hash.IS_VEHICLE_ATTACHED_TO_TRAILER, tempGvv.RelatedVehicle))
                    {
                        // A trailer hitched to this vehicle that no avatar tracks still gets a
                        // white numbered blip, so the player can see what is being towed.
                        var attachedTrail = GetTrailer(tempGvv.RelatedVehicle);
                        if(GetOwnerAvatar(attachedTrail) == null)
                        {
                            MainScript.MOD_BLIPS.Add(attachedTrail.AddBlip());
                            attachedTrail.CurrentBlip.Sprite = BlipSprite.Number10;
                            attachedTrail.CurrentBlip.Color = BlipColor.White;
                        }
                    }
                }
                else
                {
                    // Saved trailers always start with a fixed blip at their stored position. The
                    // color follows the same last-used rule as vehicles, compared against
                    // LastUsedTrailerID.
                    Blip TrailerBlip = World.CreateBlip(new Vector3(tempGvv.PositionX, tempGvv.PositionY, tempGvv.PositionZ));
                    TrailerBlip.Scale = blipScale;
                    Function.Call(Hash.SET_BLIP_AS_FRIENDLY, TrailerBlip, true);
                    tempGvv.StaticBlip = TrailerBlip;
                    TrailerBlip.Sprite = GetSprite(tempGvv, TrailerBlip);
                    MainScript.MOD_BLIPS.Add(TrailerBlip);

                    if (!tempGvv.AttachedTrailer)
                    {
                        if(tempGvv.ID == gAvatar.LastUsedTrailerID)
                        {
                            if (!MainScript.ALL_CHARACTER_VEHICLES_MOD)
                            {
                                Function.Call(Hash.SET_BLIP_COLOUR, TrailerBlip, MainScript.ACTIVE_CHARACTER_VEHICLES_ONLY_ACTIVE_AND_LAST_USED_SAVED_VEHICLE_BLIP_COLOR);
                            }
                            else
                            {
                                Function.Call(Hash.SET_BLIP_COLOUR, TrailerBlip, gAvatar.LastUsedVehicleBlipColor);
                            }
                        }
                        else
                        {
                            if (!MainScript.ALL_CHARACTER_VEHICLES_MOD)
                            {
                                Function.Call(Hash.SET_BLIP_COLOUR, TrailerBlip, MainScript.ACTIVE_CHARACTER_VEHICLES_ONLY_DEFAULT_BLIP_COLOR);
                            }
                            else
                            {
                                Function.Call(Hash.SET_BLIP_COLOUR, TrailerBlip, gAvatar.BlipNativeColor);
                            }
                        }
                    }
                    else
                    {
                        if (tempGvv.ID == gAvatar.LastUsedTrailerID)
                        {
                            if (!MainScript.ALL_CHARACTER_VEHICLES_MOD)
                            {
                                Function.Call(Hash.SET_BLIP_COLOUR, TrailerBlip, MainScript.ACTIVE_CHARACTER_VEHICLES_ONLY_ACTIVE_AND_LAST_USED_SAVED_VEHICLE_BLIP_COLOR);
                            }
                            else
                            {
                                Function.Call(Hash.SET_BLIP_COLOUR, TrailerBlip, gAvatar.LastUsedVehicleBlipColor);
                            }
                        }
                        else
                        {
                            if (!MainScript.ALL_CHARACTER_VEHICLES_MOD)
                            {
                                Function.Call(Hash.SET_BLIP_COLOUR, TrailerBlip, MainScript.ACTIVE_CHARACTER_VEHICLES_ONLY_DEFAULT_BLIP_COLOR);
                            }
                            else
                            {
                                Function.Call(Hash.SET_BLIP_COLOUR, TrailerBlip, gAvatar.BlipNativeColor);
                            }
                        }

                        // For an attached trailer, the truck's owner is found by ID. If the truck
                        // record says the player is in it, the fixed blip is swapped for one
                        // attached to the trailer.
                        GameAvatar owner = GetOwnerAvatar(tempGvv.TruckerID);
                        if(owner != null)
                        {
                            if(owner.VirtualVehiclesPerZoneAndID[tempGvv.TruckerID].InRelatedVehicle)
                            {
                                TrailerBlip.Remove();
                                Blip tempBlip = tempGvv.RelatedVehicle.AddBlip();
                                tempBlip.Sprite = GetSprite(tempGvv, tempBlip);
                                MainScript.MOD_BLIPS.Add(tempBlip);

                                if (!MainScript.ALL_CHARACTER_VEHICLES_MOD)
                                {
                                    Function.Call(Hash.SET_BLIP_COLOUR, tempBlip, MainScript.ACTIVE_CHARACTER_VEHICLES_ONLY_ACTIVE_AND_LAST_USED_SAVED_VEHICLE_BLIP_COLOR);
                                }
                                else
                                {
                                    Function.Call(Hash.SET_BLIP_COLOUR, tempBlip, gAvatar.LastUsedVehicleBlipColor);
                                }
                            }
                        }
                        else
                        {
                            // When no avatar owns the trucker ID, the trailer gets a
                            // vehicle-attached blip in the last-used color. This path needs
                            // RelatedVehicle to be non-null.
                            TrailerBlip.Remove();
                            Blip tempBlip = tempGvv.RelatedVehicle.AddBlip();
                            tempBlip.Sprite = GetSprite(tempGvv, tempBlip);
                            MainScript.MOD_BLIPS.Add(tempBlip);

                            if (!MainScript.ALL_CHARACTER_VEHICLES_MOD)
                            {
                                Function.Call(Hash.SET_BLIP_COLOUR, tempBlip, MainScript.ACTIVE_CHARACTER_VEHICLES_ONLY_ACTIVE_AND_LAST_USED_SAVED_VEHICLE_BLIP_COLOR);
                            }
                            else
                            {
                                Function.Call(Hash.SET_BLIP_COLOUR, tempBlip, gAvatar.LastUsedVehicleBlipColor);
                            }
                        
                            // Marks the vehicle the player is driving, when the player is in one.
                            if (Game.Player.Character.IsInVehicle())
                            {
                                Blip tempTruckBlip = Game.Player.Character.CurrentVehicle.AddBlip();
                                tempTruckBlip.Sprite = BlipSprite.PersonalVehicleCar;
                                MainScript.MOD_BLIPS.Add(tempTruckBlip);
                            }
                        }
                    }                   
                }
            }
        }

        //REMOVE ALL MOD BLIPS
        public static void RemoveAllBlips()
        {
            // Each blip is removed from the game before the list is cleared, so no blip is left on
            // the map without a reference in MOD_BLIPS.
            if (MainScript.MOD_BLIPS.Count != 0)
            {
                foreach (var blipItem in MainScript.MOD_BLIPS)
                {
                    blipItem.Remove();
                }
                MainScript.MOD_BLIPS.Clear();
            }
        }

        //MAKE BLIP REFRESH
        public static void RefreshBlips()
        {
            // Script.Wait pauses the running script between removing and drawing, so this method
            // must run on a script's thread. Only the active avatar's blips are drawn, unless all
            // characters' vehicles are shown, in which case every avatar in SCRIPT_HEART is drawn
            // with a short pause between them.
            if (!MainScript.ALL_CHARACTER_VEHICLES_MOD)
            {
                RemoveAllBlips();
                Script.Wait(100);
                ShowBlip(MainScript.ACTIVE_AVATAR);
            }
            else
            {
                RemoveAllBlips();
                Script.Wait(100);
                foreach (var gav in MainScript.SCRIPT_HEART.Values)
                {
                    ShowBlip(gav);
                    Script.Wait(20);
                }
            }
        }

        //SERIALIZE OBJECT TO XML FILE, FILENAME IS THE ID
        public static void XmlSerializeOne(GtaVirtualVehicle gvv, string xmlSaveFilesPath)
        {
            //XML Saving Process goes here
            ThreadStart threadStart = delegate
            {
                // The file name is ID, a dash and the vehicle name, for example "1234-ADDER.xml".
                // FileMode.Create replaces an existing file of that name, so saving the same
                // record again overwrites it. A record whose vehicle name has changed leaves the
                // old file in place.
                using (FileStream fs = new FileStream(xmlSaveFilesPath + string.Format("\\{0}-{1}.xml", gvv.ID, gvv.VehicleName), FileMode.Create, FileAccess.Write, FileShare.Read))
                {
                    // HAS_SAVED_A_VEHICLE acts as a one-shot flag. Only the first write after it
                    // is set captures a thumbnail named by the ID, and the flag is then cleared.
                    if (MainScript.HAS_SAVED_A_VEHICLE)
                    {
                        ScreenCapturer.CaptureGameScreen(gvv.ID.ToString() + ".png");
                        MainScript.HAS_SAVED_A_VEHICLE = false;
                    }

                    //Seraialize GTAVirtualVehicle class
                    XmlSerializer serializer = new XmlSerializer(typeof(GtaVirtualVehicle));
                    serializer.Serialize(fs, gvv);
                }
            };

            // The delegate is invoked directly, so the write finishes before this method returns.
            threadStart.Invoke();
        }

        //ASYNC TASK FOR SERIALIZATION
        public static async Task XmlSerializeOneAsync(GtaVirtualVehicle gvv, string xmlSaveFilesPath)
        {
            // Runs the synchronous write on a thread-pool thread.
            await Task.Run(() =>
            {
                XmlSerializeOne(gvv, xmlSaveFilesPath);
            });
        }

        //UPDATE VEHICLE INFO AFTER EXIT
        public static long UpdateExitedSavedCar(GameAvatar gav, GTA.Vehicle ToUpdateVh, long TrailerID = 0, bool hasTrailer = false)
        {
            GtaVirtualVehicle gvv = null;

            // The vehicle must be in the active map. Otherwise gvv stays null and the return line
            // throws NullReferenceException.
            if (gav.ActiveVehicles.ContainsValue(ToUpdateVh))
            {
                long ID = RetrieveID(ToUpdateVh, gav.ActiveVehicles);
                GtaVirtualVehicle oldgvv = gav.VirtualVehiclesPerZoneAndID[ID];

                // The record is rebuilt from the vehicle's current state in both modes. Only when
                // positions are updated (setting 1) is the rebuilt record written to disk.
                if (MainScript.UPDATE_SAVED_VEHICLES_POSITIONS == 1)
                {
                    // The rebuilt record keeps the old ID and the old live-vehicle link.
                    // InRelatedVehicle is false because the player has just left the vehicle.
                    gvv = ToUpdateVh.ToGtaVirtualVehicle(ID);
                    gvv.TrailerID = TrailerID;
                    gvv.InRange = true;
                    gvv.RelatedVehicle = oldgvv.RelatedVehicle;
                    gvv.InRelatedVehicle = false;
                    gvv.HasTrailer = hasTrailer;
                    gvv.Owner = gav.Name;

                    //remove old gvv from gavatar
                    gav.VirtualVehicles[oldgvv.SaveZone].Remove(oldgvv);
                    // The old record is removed from its zone list and from the ID map before the
                    // new one is added. Because of this removal, the Add branch below is the one
                    // normally taken.
                    gav.VirtualVehiclesPerZoneAndID.Remove(oldgvv.ID);

                    //Add new gvv to gavatar under its current zone
                    var newZone = World.GetZoneName(new Vector2(ToUpdateVh.Position.X, ToUpdateVh.Position.Y));
                    if (!(gav.VirtualVehicles.ContainsKey(newZone)))
                    {
                        gav.VirtualVehicles.Add(newZone, new List<GtaVirtualVehicle>());
                        gav.VirtualVehicles[newZone].Add(gvv);
                    }
                    else
                    {
                        gav.VirtualVehicles[newZone].Add(gvv);
                    }

                    if (!gav.VirtualVehiclesPerZoneAndID.ContainsKey(gvv.ID))
                    {
                        gav.VirtualVehiclesPerZoneAndID.Add(gvv.ID, gvv);
                    }
                    else
                    {
                        gav.VirtualVehiclesPerZoneAndID[gvv.ID] = gvv;
                    }
                    // The write is started and not awaited, so this method returns before the file
                    // is written.
                    XmlSerializeOneAsync(gvv, gav.SavedVehiclesDirectory);
                }
                else
                {
                    // With positions not updated, the rebuilt record replaces the old one only in
                    // memory. The file on disk keeps the earlier saved state.
                    gvv = ToUpdateVh.ToGtaVirtualVehicle(ID);
                    gvv.TrailerID = TrailerID;
                    gvv.InRange = true;
                    gvv.RelatedVehicle = oldgvv.RelatedVehicle;
                    gvv.InRelatedVehicle = false;
                    gvv.HasTrailer = hasTrailer;
                    gvv.Owner = gav.Name;

                    //remove old gvv from gavatar
                    gav.VirtualVehicles[oldgvv.SaveZone].Remove(oldgvv);
                    gav.VirtualVehiclesPerZoneAndID.Remove(oldgvv.ID);

                    //Add new gvv to gavatar under its current zone
                    var newZone = World.GetZoneName(new Vector2(ToUpdateVh.Position.X, ToUpdateVh.Position.Y));
                    if (!(gav.VirtualVehicles.ContainsKey(newZone)))
                    {
                        gav.VirtualVehicles.Add(newZone, new List<GtaVirtualVehicle>());
                        gav.VirtualVehicles[newZone].Add(gvv);
                    }
                    else
                    {
                        gav.VirtualVehicles[newZone].Add(gvv);
                    }

                    if (!gav.VirtualVehiclesPerZoneAndID.ContainsKey(gvv.ID))
                    {
                        gav.VirtualVehiclesPerZoneAndID.Add(gvv.ID, gvv);
                    }
                    else
                    {
                        gav.VirtualVehiclesPerZoneAndID[gvv.ID] = gvv;
                    }
                }
            }

            return gvv.ID;
        }

        //UPDATE TRAILER INFO AFTER EXIT
        public static long UpdateSavedTrailer(GameAvatar gav, GTA.Vehicle TrailerToUpdate, bool trailerAttached = false, long truckerId = 0)
        {
            // Returns 0 when the trailer is not in this avatar's active map, and no record changes
            // in that case.
            long ID = 0;
            if (gav.ActiveVehicles.ContainsValue(TrailerToUpdate))
            {
                ID = RetrieveID(TrailerToUpdate, gav.ActiveVehicles);
                GtaVirtualVehicle oldgvv = gav.VirtualVehiclesPerZoneAndID[ID];
                GtaVirtualVehicle gvv = null;

                if (MainScript.UPDATE_SAVED_VEHICLES_POSITIONS == 1)
                {
                    gvv = TrailerToUpdate.ToGtaVirtualVehicle(ID);

                    gvv.InRange = true;
                    gvv.RelatedVehicle = oldgvv.RelatedVehicle;
                    gvv.InRelatedVehicle = false;
                    gvv.AttachedTrailer = trailerAttached;
                    // The trucker ID is kept only while the trailer is attached, so a detached
                    // trailer always stores 0.
                    gvv.TruckerID = ((trailerAttached) ? truckerId : 0);
                    gvv.Owner = gav.Name;

                    gav.VirtualVehicles[oldgvv.SaveZone].Remove(oldgvv);
                    // The ID map entry is replaced through the indexer. The zone list swap follows
                    // the same steps as UpdateExitedSavedCar.
                    gav.VirtualVehiclesPerZoneAndID[oldgvv.ID] = gvv;

                    var newZone = World.GetZoneName(new Vector2(TrailerToUpdate.Position.X, TrailerToUpdate.Position.Y));
                    if (!(gav.VirtualVehicles.ContainsKey(newZone)))
                    {
                        gav.VirtualVehicles.Add(newZone, new List<GtaVirtualVehicle>());
                        gav.VirtualVehicles[newZone].Add(gvv);
                    }
                    else
                    {
                        gav.VirtualVehicles[newZone].Add(gvv);
                    }
                    

                    // Only in position-update mode is the file rewritten, and this write is
                    // synchronous.
                    XmlSerializeOne(gvv, gav.SavedVehiclesDirectory);
                }
                else
                {
                    gvv = TrailerToUpdate.ToGtaVirtualVehicle(ID);

                    gvv.InRange = true;
                    gvv.RelatedVehicle = oldgvv.RelatedVehicle;
                    gvv.InRelatedVehicle = false;
                    gvv.AttachedTrailer = trailerAttached;
                    gvv.TruckerID = ((trailerAttached) ? truckerId : 0);
                    gvv.Owner = gav.Name;

                    gav.VirtualVehicles[oldgvv.SaveZone].Remove(oldgvv);
                    gav.VirtualVehiclesPerZoneAndID[oldgvv.ID] = gvv;

                    var newZone = World.GetZoneName(new Vector2(TrailerToUpdate.Position.X, TrailerToUpdate.Position.Y));
                    if (!(gav.VirtualVehicles.ContainsKey(newZone)))
                    {
                        gav.VirtualVehicles.Add(newZone, new List<GtaVirtualVehicle>());
                        gav.VirtualVehicles[newZone].Add(gvv);
                    }
                    else
                    {
                        gav.VirtualVehicles[newZone].Add(gvv);
                    }
                }
            }
            
            return ID;
        }

        //RETRIEVE ID FROM GIVEN VEHICLE
        public static long RetrieveID(GTA.Vehicle VH, Dictionary<long, GTA.Vehicle> ACTIVE_VEHICLES)
        {
            // Scans the active map for the entry whose value equals the given vehicle, using
            // Vehicle's == operator.
            var keyID = from p in ACTIVE_VEHICLES
                        where p.Value == VH
                        select p.Key;

            // Returns 0 when no entry matches, and the first matching key otherwise. Callers use 0
            // to mean not found.
            if (!keyID.Any())
            {
                return 0;
            }
            else
            {
                return keyID.FirstOrDefault<long>();
            }
        }

        //SEARCH FOR GTA VIRTUAL VEHICLE WITH EXPLICIT ID, NULL IF NOT FOUND
        public static GtaVirtualVehicle GetGtaVirtualVehicleWithID(long ID, List<GtaVirtualVehicle> SourceCollection)
        {
            GtaVirtualVehicle virtualVehicle = null;
            // Every record with a matching ID is assigned in turn, so the last match is returned,
            // or null when there is none.
            foreach (GtaVirtualVehicle item in SourceCollection.Where(p => p.ID == ID))
            {
                virtualVehicle = item;
            }

            return virtualVehicle;
        }

        //FOR DUPLICATION CHECKING
        public static GtaVirtualVehicle GetGtaVirtualVehicleFromVehicle(GTA.Vehicle Vh, GameAvatar OwnerAvatar)
        {
            // Joins the active map with the ID map on the ID, giving the record of the spawned
            // vehicle that equals Vh.
            var matchingGvvs = from kvp in OwnerAvatar.ActiveVehicles
                               where kvp.Value == Vh
                               from gvp in OwnerAvatar.VirtualVehiclesPerZoneAndID
                               where gvp.Key == kvp.Key
                               select gvp.Value;

            if (!(matchingGvvs.Any()))
            {
                return null;
            }

            return matchingGvvs.FirstOrDefault();
        }

        //DUPLICATION CHECKING FOR TWO GTA VIRTUAL VEHICLES
        public static bool CheckForDuplicate(GtaVirtualVehicle gv1, GtaVirtualVehicle gv2)
        {
            // Two records count as the same vehicle when both the number plate and the model hash
            // match. Position and every other field are ignored.
            if (gv1.NumberPlate != gv2.NumberPlate)
            {
                return false;
            }

            if (gv1.ModelHash != gv2.ModelHash)
            {
                return false;
            }

            return true;
        }

        //DUPLICATION CHECKING FOR TWO VEHICLES
        public static bool CheckForDuplicate(GTA.Vehicle V1, GTA.Vehicle V2)
        {
            // Same rule for live vehicles: model and plate must both match.
            if (V1.Model != V2.Model || V1.NumberPlate != V2.NumberPlate)
            {
                return false;
            }

            return true;
        }

        //DUPLICATION CHECKING FOR MISSION OPERATIONS
        public static bool CheckForDuplicateForMission(GtaVirtualVehicle gv1, GtaVirtualVehicle gv2)
        {
            if (gv1.NumberPlate != gv2.NumberPlate)
            {
                return false;
            }

            if (gv1.ModelHash != gv2.ModelHash)
            {
                return false;
            }

            // Mission duplicates also need exactly equal X, Y and Z floats. A vehicle moved by any
            // amount, however small, counts as a different vehicle.
            if(gv1.PositionX != gv2.PositionX)
            {
                return false;
            }

            if(gv1.PositionY != gv2.PositionY)
            {
                return false;
            }

            if(gv1.PositionZ != gv2.PositionZ)
            {
                return false;
            }

            return true;
        }

        //GET GTA VIRTUAL VEHICLE FROM CURRENT SAVED VEHICLES
        public static bool CheckForDuplicateInGameAvatar(this GTA.Vehicle vh, GameAvatar avatar, out GtaVirtualVehicle p_gvv)
        {
            // Builds a comparison record from the live vehicle and tests it against every record
            // this avatar owns. The first duplicate is returned through p_gvv, or null when none
            // is found, and the bool reports the same result. The query is run again by each Any
            // and FirstOrDefault call.
            var TempGVV = vh.ToGtaVirtualVehicleForCompare();
            var gvv_list = avatar.VirtualVehiclesPerZoneAndID.Values.Where(gvv=>CheckForDuplicate(TempGVV, gvv));

            p_gvv = ((gvv_list.Any()) ? gvv_list.FirstOrDefault() : null);

            if(!(gvv_list.Any()))
            {
                return false;
            }

            return true;
        }

        //GET CURRENT RADIO STATION NAME OF THE PLAYER
        public static string GetRadioCode()
        {
            return Function.Call<string>(Hash.GET_PLAYER_RADIO_STATION_NAME);
        }

        //DRAWS NOTIFICATIONS FROM CUSTOM IMAGES
        public static void DrawCustomNotification(string picName, string Title, string Message, int duration, int IconType = 7, int BackgroundColor = 0, bool blink = false)
        {
            // The background color is set only when it is nonzero. Script.Wait then blocks the
            // calling script for duration milliseconds before the notification is removed by its
            // handle.
            if (BackgroundColor != 0)
            {
                Function.Call(Hash._SET_NOTIFICATION_BACKGROUND_COLOR, BackgroundColor);
            }
            Function.Call(Hash._SET_NOTIFICATION_TEXT_ENTRY, "int");
            int handle = Function.Call<int>(Hash._SET_NOTIFICATION_MESSAGE, picName, picName, false, IconType, Title, Message);
            Function.Call<int>(Hash._DRAW_NOTIFICATION, blink, true);
            Script.Wait(duration);
            Function.Call(Hash._REMOVE_NOTIFICATION, handle);
        }

        //DRAWS NOTIFICATIONS WITH SIMPLE TEXT CONTENT
        public static void DrawCustomTextNotification(string TextToDraw, int duration, bool blink = false, int BackgroundColor = 0)
        {
            // The text version follows the same blocking pattern, with a plain string component
            // instead of a picture and title.
            if (BackgroundColor != 0)
            {
                Function.Call(Hash._SET_NOTIFICATION_BACKGROUND_COLOR, BackgroundColor);
            }
            Function.Call(Hash._SET_NOTIFICATION_TEXT_ENTRY, "string");
            Function.Call(Hash._ADD_TEXT_COMPONENT_STRING, TextToDraw);
            int handle = Function.Call<int>(Hash._DRAW_NOTIFICATION, blink, true);          
            Script.Wait(duration);
            Function.Call(Hash._REMOVE_NOTIFICATION, handle);
        }

        //TAKES IN VEHICLE(TRUCK), RETURNS TRAILER
        public static GTA.Vehicle GetTrailer(GTA.Vehicle Truck)
        {
            // The native writes the trailer into the output argument, and GetResult reads it back
            // as a Vehicle.
            OutputArgument oa = new OutputArgument();
            Function.Call<bool>(Hash.GET_VEHICLE_TRAILER_VEHICLE, Truck, oa);
            return oa.GetResult<GTA.Vehicle>();
        }

        //GET CHARACTER ZONE
        public static string GetCharacterZoneName2D()
        {
            return World.GetZoneName(new Vector2(Game.Player.Character.Position.X, Game.Player.Character.Position.Y));
        }

        //GET OWNER GAME AVATAR FROM GIVEN VEHICLE
        public static GameAvatar GetOwnerAvatar(this GTA.Vehicle vh)
        {
            // Checks the four avatar keys in a fixed order and returns the first avatar whose
            // active map holds the vehicle, or null when none does.
            if (MainScript.SCRIPT_HEART["FRANKLIN"].ActiveVehicles.ContainsValue(vh))
            {
                return MainScript.SCRIPT_HEART["FRANKLIN"];
            }

            if (MainScript.SCRIPT_HEART["MICHAEL"].ActiveVehicles.ContainsValue(vh))
            {
                return MainScript.SCRIPT_HEART["MICHAEL"];
            }

            if (MainScript.SCRIPT_HEART["TREVOR"].ActiveVehicles.ContainsValue(vh))
            {
                return MainScript.SCRIPT_HEART["TREVOR"];
            }

            if (MainScript.SCRIPT_HEART["OTHERS"].ActiveVehicles.ContainsValue(vh))
            {
                return MainScript.SCRIPT_HEART["OTHERS"];
            }

            return null;
        }

        //GET OWNER GAME AVATAR FROM BY GIVEN GTA VIRTUAL VEHICLE ID
        public static GameAvatar GetOwnerAvatar(long GtaVirtualVehicleID)
        {
            // Same fixed order, but matched by record ID in each avatar's ID map.
            if (MainScript.SCRIPT_HEART["FRANKLIN"].VirtualVehiclesPerZoneAndID.ContainsKey(GtaVirtualVehicleID))
            {
                return MainScript.SCRIPT_HEART["FRANKLIN"];
            }

            if(MainScript.SCRIPT_HEART["MICHAEL"].VirtualVehiclesPerZoneAndID.ContainsKey(GtaVirtualVehicleID))
            {
                return MainScript.SCRIPT_HEART["MICHAEL"];
            }

            if(MainScript.SCRIPT_HEART["TREVOR"].VirtualVehiclesPerZoneAndID.ContainsKey(GtaVirtualVehicleID))
            {
                return MainScript.SCRIPT_HEART["TREVOR"];
            }

            if(MainScript.SCRIPT_HEART["OTHERS"].VirtualVehiclesPerZoneAndID.ContainsKey(GtaVirtualVehicleID))
            {
                return MainScript.SCRIPT_HEART["OTHERS"];
            }

            return null;
        }

        //PARKING HEADING
        public static float GetParkingHeading()
        {
            // Takes two sidewalk points near the player; the parking heading is the direction from
            // the first to the second plus 88 degrees. For example, a direction heading of 90
            // gives 178.
            var sidewalkPoint = World.GetNextPositionOnSidewalk(Game.Player.Character.Position);
            var nextSidewalkPoint = World.GetNextPositionOnSidewalk(sidewalkPoint);

            // Takes the heading of the direction from one sidewalk point to the next and adds 88
            // degrees to get a parking heading.
            return (nextSidewalkPoint - sidewalkPoint).ToHeading() + 88f;
        }

        //RESPAWN/RELOAD VEHICLE
        private static void RespawnVehicle(GameAvatar avatar, GtaVirtualVehicle gvv)
        {
            // There are three cases. A free trailer or car that pulls no trailer is reloaded on
            // its own. An attached trailer is reloaded together with its truck, and the two are
            // hitched. A helicopter spawned by either case may then be pinned in place. In this
            // method a record with HasTrailer set is never reloaded by itself; it comes back only
            // through its trailer's record.
            if(gvv != null)
            {
                if (!gvv.AttachedTrailer && !gvv.HasTrailer)
                {
                    // The trailer test here is a case-sensitive Contains, unlike the
                    // case-insensitive check in ShowBlip.
                    if (gvv.VehicleName.Contains("TRAILER"))
                    {
                        //If it is a trailer
                        var veh = VehicleReload(gvv);
                        // The vehicle is marked as no longer needed right after spawning, and is
                        // then tracked through the active map.
                        Function.Call(Hash.SET_VEHICLE_AS_NO_LONGER_NEEDED, veh);
                        if (!avatar.ActiveVehicles.ContainsKey(gvv.ID))
                        {
                            avatar.ActiveVehicles.Add(gvv.ID, veh);
                        }

                        gvv.InRange = true;
                        gvv.RelatedVehicle = veh;
                        if (!avatar.VirtualVehiclesPerZoneAndID.ContainsKey(gvv.ID))
                        {
                            avatar.VirtualVehiclesPerZoneAndID.Add(gvv.ID, gvv);
                        }
                        else
                        {
                            avatar.VirtualVehiclesPerZoneAndID[gvv.ID] = gvv;
                        }
                    }
                    else
                    {
                        Vehicle veh = VehicleReload(gvv);
                        Function.Call(Hash.SET_VEHICLE_AS_NO_LONGER_NEEDED, veh);

                        // Car records change only when a vehicle actually spawned. The current
                        // radio state is recorded on the record at that point.
                        if (veh != null)
                        {
                            gvv.RelatedVehicle = veh;
                            if (Function.Call<bool>(Hash.IS_RADIO_ON))
                            {
                                gvv.WasRadioOn = true;
                            }
                            else
                            {
                                gvv.WasRadioOn = false;
                            }

                            if (!avatar.ActiveVehicles.ContainsKey(gvv.ID))
                            {
                                avatar.ActiveVehicles.Add(gvv.ID, veh);
                            }

                            gvv.InRange = true;
                            gvv.RelatedVehicle = veh;
                            if (!avatar.VirtualVehiclesPerZoneAndID.ContainsKey(gvv.ID))
                            {
                                avatar.VirtualVehiclesPerZoneAndID.Add(gvv.ID, gvv);
                            }
                            else
                            {
                                avatar.VirtualVehiclesPerZoneAndID[gvv.ID] = gvv;
                            }
                        }
                    }
                }
                // An attached trailer is spawned first, so that the truck spawned below has
                // something to be hitched to.
                if (gvv.AttachedTrailer && gvv.TruckerID != 0)
                {
                    //If it is attached, first reload trailer
                    Vehicle trailerVeh = VehicleReload(gvv);
                    gvv.InRange = true;
                    gvv.RelatedVehicle = trailerVeh;
                    if (!avatar.ActiveVehicles.ContainsKey(gvv.ID))
                    {
                        avatar.ActiveVehicles.Add(gvv.ID, trailerVeh);
                    }
                    else
                    {
                        avatar.ActiveVehicles[gvv.ID] = trailerVeh;
                    }

                    // The truck's record may belong to another avatar. That avatar's active map
                    // gets the spawned truck, but the truck's record is also written into this
                    // avatar's ID map.
                    GameAvatar truckerAvatar = GetOwnerAvatar(gvv.TruckerID);
                    if (truckerAvatar != null)
                    {
                        //Retrieve GtaVirtualVehicle of Trucker
                        var truckerGvv = truckerAvatar.VirtualVehiclesPerZoneAndID[gvv.TruckerID];
                        var truckVeh = VehicleReload(truckerGvv);
                        Function.Call(Hash.SET_VEHICLE_AS_NO_LONGER_NEEDED, truckVeh);

                        //attach trucker to trailer
                        Function.Call(Hash.ATTACH_VEHICLE_TO_TRAILER, truckVeh, trailerVeh, 5f);

                        //set paramaters of both trailer and trucker
                        gvv.AttachedTrailer = true;
                        // The links are set on both records after hitching: the trailer points to
                        // the truck and the truck points to the trailer, and both are marked as
                        // spawned.
                        gvv.TruckerID = truckerGvv.ID;
                        truckerGvv.InRange = true;
                        truckerGvv.TrailerID = gvv.ID;
                        truckerGvv.RelatedVehicle = truckVeh;

                        //trucker processing
                        if (!truckerAvatar.ActiveVehicles.ContainsKey(truckerGvv.ID))
                        {
                            truckerAvatar.ActiveVehicles.Add(truckerGvv.ID, truckVeh);
                        }
                        else
                        {
                            truckerAvatar.ActiveVehicles[truckerGvv.ID] = truckVeh;
                        }

                        if (!avatar.VirtualVehiclesPerZoneAndID.ContainsKey(truckerGvv.ID))
                        {
                            avatar.VirtualVehiclesPerZoneAndID.Add(truckerGvv.ID, truckerGvv);
                        }
                        else
                        {
                            avatar.VirtualVehiclesPerZoneAndID[truckerGvv.ID] = truckerGvv;
                        }
                    }

                    //trailer processing
                    if (!avatar.VirtualVehiclesPerZoneAndID.ContainsKey(gvv.ID))
                    {
                        avatar.VirtualVehiclesPerZoneAndID.Add(gvv.ID, gvv);
                    }
                    else
                    {
                        avatar.VirtualVehiclesPerZoneAndID[gvv.ID] = gvv;
                    }
                }

                // A spawned helicopter that is undamaged, switched off, on the ground and
                // driveable is frozen in place when the player is not within 10 units of it. If
                // the stored spot is also free, the blade native is called and the stored heading
                // is restored.
                if (gvv.RelatedVehicle != null && gvv.RelatedVehicle.ClassType == VehicleClass.Helicopters)
                {
                    if (gvv.RelatedVehicle.EngineHealth > 0f && !gvv.RelatedVehicle.EngineRunning && !gvv.RelatedVehicle.IsInAir && gvv.RelatedVehicle.IsDriveable && !Game.Player.Character.IsNearEntity(gvv.RelatedVehicle, new Vector3(10f, 10f, 10f)))
                    {
                        gvv.RelatedVehicle.FreezePosition = true;
                        if (!(Function.Call<bool>(Hash.IS_AREA_OCCUPIED, gvv.RelatedVehicle, gvv.PositionX, gvv.PositionY, gvv.PositionZ, 0.5f, 0.5f, 0.5f, 0, 1, 0)))
                        {
                            Function.Call(Hash.SET_HELI_BLADES_SPEED, gvv.RelatedVehicle, gvv.PositionX, gvv.PositionY, gvv.PositionZ, 1, 0, 0, 1);
                            gvv.RelatedVehicle.Heading = gvv.Heading;
                        }
                    }
                }
            }
        }
        #endregion

        #region HELPER METHODS
        /// <summary>
        /// The text is lowercased first because ToTitleCase leaves words in all capitals unchanged.
        /// For example, "ADDER" becomes "adder" and then "Adder".
        /// </summary>
        public static string SetToTitleCase(string InputString)
        {
            InputString = InputString.ToLower();
            return CultureInfo.CurrentCulture.TextInfo.ToTitleCase(InputString);
        }

        /// <summary>
        /// Sets the sprite on the blip and returns it, and also rotates plane blips to the stored
        /// heading. The checks run in order, so the POLICEB name or a bike or cycle class gives the
        /// bike sprite. A name containing "TRAILER" gives a numbered sprite when the trailer is
        /// attached and a container sprite when it is not.
        /// </summary>
        public static BlipSprite GetSprite(GtaVirtualVehicle gvv, Blip blip)
        {
            if (gvv.VehicleClassType == VehicleClass.Helicopters)
            {
                blip.Sprite = BlipSprite.Helicopter;
            }
            else if (gvv.VehicleClassType == VehicleClass.Planes)
            {
                blip.Sprite = BlipSprite.Plane;
                blip.Rotation = (int)gvv.Heading;
            }
            else if (gvv.VehicleClassType == VehicleClass.Motorcycles || gvv.VehicleClassType == VehicleClass.Cycles || gvv.VehicleName == "POLICEB")
            {
                blip.Sprite = BlipSprite.PersonalVehicleBike;
            }
            else if (gvv.VehicleClassType == VehicleClass.Boats)
            {
                blip.Sprite = BlipSprite.Boat;
            }
            else if (gvv.VehicleName.IndexOf("TRAILER", StringComparison.CurrentCultureIgnoreCase) >= 0)
            {
                blip.Sprite = ((gvv.AttachedTrailer) ? BlipSprite.Number10 : BlipSprite.Container);
            }
            else
            {
                blip.Sprite = BlipSprite.PersonalVehicleCar;
            }

            return blip.Sprite;
        }

        public static void CheckDestruction(GameAvatar avatar)
        {
            // A snapshot of the values is used because UnsaveVehicle removes entries from the
            // active map during the loop.
            var activeVehicles = avatar.ActiveVehicles.Values.ToList();
            for (int i = 0; i < activeVehicles.Count; i++)
            {
                // Four conditions are checked in order, and the first one that holds wins: a
                // destroyed trailer, engine health at or below 0, a destroyed helicopter, or a
                // non-boat in water with its engine off. Each unsaves the vehicle, tells the
                // operation informer which kind of destruction message to show, redraws blips if
                // enabled, and sets the destroyed flags.
                if (activeVehicles[i].DisplayName.Contains("TRAILER") && activeVehicles[i].IsDead)
                {
                    UnsaveVehicle(activeVehicles[i], avatar, 0);

                    MainScript.OPERATION_INFORMER.VehicleOwner = avatar;
                    if (MainScript.ENABLE_DISPLAY_BIG_MESSAGES == 1)
                        MainScript.OPERATION_INFORMER.TypeOfOperation = OperationType.Destruction;
                    else
                        MainScript.OPERATION_INFORMER.TypeOfOperation = OperationType.DestructionNoBigMessage;

                    if (MainScript.LOCATE_SAVED_VEHICLES) RefreshBlips();
                    MainScript.IN_SAVED_VEHICLE = false;
                    MainScript.VEHICLE_DESTROYED = true;
                }

                else if (Function.Call<float>(Hash.GET_VEHICLE_ENGINE_HEALTH, activeVehicles[i]) <= 0f)
                {
                    UnsaveVehicle(activeVehicles[i], avatar, 0);

                    MainScript.OPERATION_INFORMER.VehicleOwner = avatar;
                    if (MainScript.ENABLE_DISPLAY_BIG_MESSAGES == 1)
                        MainScript.OPERATION_INFORMER.TypeOfOperation = OperationType.Destruction;
                    else
                        MainScript.OPERATION_INFORMER.TypeOfOperation = OperationType.DestructionNoBigMessage;

                    if (MainScript.LOCATE_SAVED_VEHICLES) RefreshBlips();
                    MainScript.IN_SAVED_VEHICLE = false;
                    MainScript.VEHICLE_DESTROYED = true;
                }

                else if (activeVehicles[i].ClassType == VehicleClass.Helicopters && activeVehicles[i].IsDead)
                {
                    UnsaveVehicle(activeVehicles[i], avatar, 0);

                    MainScript.OPERATION_INFORMER.VehicleOwner = avatar;
                    if (MainScript.ENABLE_DISPLAY_BIG_MESSAGES == 1)
                        MainScript.OPERATION_INFORMER.TypeOfOperation = OperationType.Destruction;
                    else
                        MainScript.OPERATION_INFORMER.TypeOfOperation = OperationType.DestructionNoBigMessage;

                    if (MainScript.LOCATE_SAVED_VEHICLES) RefreshBlips();
                    MainScript.IN_SAVED_VEHICLE = false;
                    MainScript.VEHICLE_DESTROYED = true;
                }

                else if (activeVehicles[i].IsInWater && !activeVehicles[i].EngineRunning && (activeVehicles[i].ClassType != VehicleClass.Boats))
                {
                    UnsaveVehicle(activeVehicles[i], avatar, 0);

                    MainScript.OPERATION_INFORMER.VehicleOwner = avatar;
                    if (MainScript.ENABLE_DISPLAY_BIG_MESSAGES == 1)
                        MainScript.OPERATION_INFORMER.TypeOfOperation = OperationType.Destruction;
                    else
                        MainScript.OPERATION_INFORMER.TypeOfOperation = OperationType.DestructionNoBigMessage;

                    if (MainScript.LOCATE_SAVED_VEHICLES) RefreshBlips();
                    MainScript.IN_SAVED_VEHICLE = false;
                    MainScript.VEHICLE_DESTROYED = true;
                }
            }
        }
        #endregion
        #region DEBUG
        public static int az = 0, vc = 0;
        public static string ErrorLogPath = "D:\\Games\\Grand Theft Auto V\\scripts\\VehiclesPersistence\\Error_Log.log";
        private static string LogPath = "D:\\UsersFiles\\Developer\\Desktop\\OpsLog.txt";

        /// <summary>
        /// Encodes the image as PNG into memory and returns the bytes as a Base64 string.
        /// </summary>
        public static string ImageToString(Image _image)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                _image.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                return Convert.ToBase64String(ms.ToArray());
            }
        }
        #endregion
    }
}
