/*
 * Reacts to key releases by saving, unsaving or locating the player's current vehicle and any
 * trailer it tows. The save and unsave keys first branch on ALL_CHARACTER_VEHICLES_MOD. When it is
 * off, a vehicle counts as saved only if it is a value in ACTIVE_AVATAR.ActiveVehicles. When it is
 * on, HelperMethodsRep.GetOwnerAvatar names the owning character or returns null. Each case calls
 * the HelperMethodsRep save or unsave routines, writes an OperationType and owner into
 * OPERATION_INFORMER, and raises SAVE_ACTION_PERFORMED or UNSAVE_ACTION_PERFORMED. The T key works
 * as a modifier that switches to trailer handling, a separate key toggles minimap blips, and all
 * state is shared through fields of the partial MainScript class.
 */
using GTA;
using GTA.Math;
using GTA.Native;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace GTA5_VEHICLES_PERSISTENCE
{
    public partial class MainScript : Script
    {
        /// <summary>
        /// Key-up handler. The checks for SAVE_VEHICLE_KEY, UNSAVE_VEHICLE_KEY, Keys.T and
        /// DISPLAY_SAVED_VEHICLES_ON_MINIMAP_KEY are separate if statements, not an else chain. If
        /// two settings name the same key, every matching block runs in turn for one release, in
        /// the order they appear.
        /// </summary>
        private void MainScript_KeyUp(object sender, KeyEventArgs e)
        {
            // Save path. It is split first by mode, then by whether the current vehicle tows a
            // trailer, and finally by which of truck and trailer are already saved and whether T
            // is held.
            if (e.KeyCode == SAVE_VEHICLE_KEY)
            {
                // Active-avatar mode tests only ACTIVE_AVATAR.ActiveVehicles. A vehicle stored by
                // some other character is therefore treated here as unsaved and can be saved again
                // for the active avatar.
                if (!ALL_CHARACTER_VEHICLES_MOD)
                {
                    // Any exception thrown by a helper or a native call is caught below and handed
                    // to Logger.Log. Flags already written before the throw keep their new values,
                    // and the script goes on running.
                    try
                    {
                        // If the player has left the vehicle before releasing the key, the whole
                        // save is a no-op: no helper call, no message and no flag change.
                        if (Game.Player.Character.IsInVehicle())
                        {
                            //Single Vehicle
                            if (!Function.Call<Boolean>(Hash.IS_VEHICLE_ATTACHED_TO_TRAILER, Game.Player.Character.CurrentVehicle))
                            {
                                //If The vehicle isn't saved from before or
                                //It hasn't been unsaved and almost overwrite an existing saved vehicle
                                if (!ACTIVE_AVATAR.ActiveVehicles.ContainsValue(Game.Player.Character.CurrentVehicle))
                                {
                                    //Save the vehicle and draw a message
                                    HAS_SAVED_A_VEHICLE = true;
                                    // The third argument is false on this single-vehicle path and
                                    // true on every path that saves a truck with an attached
                                    // trailer. The returned ID is dropped here because no trailer
                                    // needs it.
                                    HelperMethodsRep.SaveVehicle(Game.Player.Character.CurrentVehicle, ACTIVE_AVATAR, false);

                                    // Message choice: ENABLE_DISPLAY_BIG_MESSAGES == 1 wins over
                                    // NOTIFICATIONS_ENABLED_AT_STARTUP == 1. Settings 1 and 1 give
                                    // VehicleSaved, and 0 and 1 give VehicleSavedNoBigMessage.
                                    // With 0 and 0, the vehicle is still saved, but
                                    // OPERATION_INFORMER and SAVE_ACTION_PERFORMED are left as
                                    // they were.
                                    if (ENABLE_DISPLAY_BIG_MESSAGES == 1)
                                    {
                                        // TypeOfOperation and VehicleOwner are both filled before
                                        // SAVE_ACTION_PERFORMED is raised in the same branch.
                                        OPERATION_INFORMER.TypeOfOperation = OperationType.VehicleSaved;
                                        OPERATION_INFORMER.VehicleOwner = ACTIVE_AVATAR;
                                        SAVE_ACTION_PERFORMED = true;
                                    }
                                    else if (NOTIFICATIONS_ENABLED_AT_STARTUP == 1)
                                    {
                                        // The notification variant records the same owner, so only
                                        // the operation type tells the two display modes apart.
                                        OPERATION_INFORMER.TypeOfOperation = OperationType.VehicleSavedNoBigMessage;
                                        OPERATION_INFORMER.VehicleOwner = ACTIVE_AVATAR;
                                        SAVE_ACTION_PERFORMED = true;
                                    }

                                    // Script.Wait yields this script for 50 ms after the save.
                                    // DO_IT_ONCE is cleared only after that pause, and only on the
                                    // path where a save really happened.
                                    Wait(50);
                                    DO_IT_ONCE = false;
                                }

                                //Else if the vehicle is already saved, do nothing
                                else
                                {
                                    // Already saved: no helper is called and no owner is written,
                                    // only NoSave. SAVE_ACTION_PERFORMED is raised whatever the
                                    // two display settings are.
                                    OPERATION_INFORMER.TypeOfOperation = OperationType.NoSave;
                                    SAVE_ACTION_PERFORMED = true;
                                }
                            }

                            //Towing a trailer
                            else
                            {
                                //Controller for multiple key presses
                                Vehicle trailer = HelperMethodsRep.GetTrailer(Game.Player.Character.CurrentVehicle);

                                //1st Iteration, none of the vehicles is saved
                                if (!ACTIVE_AVATAR.ActiveVehicles.ContainsValue(Game.Player.Character.CurrentVehicle) &&
                                   !ACTIVE_AVATAR.ActiveVehicles.ContainsValue(trailer))
                                {
                                    //Push t not pressed
                                    //Save Trucker
                                    if (!T_PRESSED)
                                    {
                                        //Save the current vehicle and assign the vehicle ID as trailer owner ID
                                        HAS_SAVED_A_VEHICLE = true;
                                        // Towing path. The two ContainsValue tests split into four
                                        // states, each tested in its own else-if: neither saved,
                                        // truck only, trailer only, both. With neither saved and T
                                        // up, the truck is saved first so that its returned ID can
                                        // serve as the trailer's owner ID.
                                        Int64 ownerID = HelperMethodsRep.SaveVehicle(Game.Player.Character.CurrentVehicle, ACTIVE_AVATAR, true);
                                        //Save the trailer and
                                        HAS_SAVED_A_VEHICLE = true;
                                        // The order is required, because ownerID exists only after
                                        // SaveVehicle returns. HAS_SAVED_A_VEHICLE is written
                                        // before each of the two saves.
                                        HelperMethodsRep.SaveAttachedTrailer(trailer, ACTIVE_AVATAR, ownerID);

                                        // Only the notification branch raises the flag itself. The
                                        // unconditional assignment after this if-else raises it
                                        // even when both display settings are off, in which case
                                        // OPERATION_INFORMER keeps its previous contents.
                                        if (ENABLE_DISPLAY_BIG_MESSAGES == 1)
                                        {
                                            OPERATION_INFORMER.TypeOfOperation = OperationType.VehicleAndTrailerSaved;
                                            OPERATION_INFORMER.VehicleOwner = ACTIVE_AVATAR;
                                        }
                                        else if (NOTIFICATIONS_ENABLED_AT_STARTUP == 1)
                                        {
                                            OPERATION_INFORMER.TypeOfOperation = OperationType.VehicleAndTrailerSavedNoBigMessage;
                                            // VehicleOwner is recorded without TrailerOwner,
                                            // though both vehicles now belong to ACTIVE_AVATAR.
                                            OPERATION_INFORMER.VehicleOwner = ACTIVE_AVATAR;
                                            SAVE_ACTION_PERFORMED = true;
                                        }

                                        // Raised in every case of this branch, which differs from
                                        // the single-vehicle path, where the flag depends on the
                                        // display settings.
                                        SAVE_ACTION_PERFORMED = true;

                                        // The pause is 100 ms here, after two saves, instead of
                                        // the 50 ms used after one.
                                        Wait(100);
                                        DO_IT_ONCE = false;
                                    }

                                    //Push T Pressed Only Save Trailer
                                    else
                                    {
                                        // T held with neither saved: only the trailer is saved,
                                        // and 0 is passed as owner ID. 0 appears exactly where no
                                        // truck is saved alongside the trailer in the same step.
                                        HAS_SAVED_A_VEHICLE = true;
                                        HelperMethodsRep.SaveAttachedTrailer(trailer, ACTIVE_AVATAR, 0);

                                        // The big-message branch writes the avatar into
                                        // TrailerOwner, while the notification branch writes it
                                        // into VehicleOwner. SAVE_ACTION_PERFORMED is raised only
                                        // when one of the two settings is 1.
                                        if (ENABLE_DISPLAY_BIG_MESSAGES == 1)
                                        {
                                            OPERATION_INFORMER.TypeOfOperation = OperationType.TrailerSaved;
                                            OPERATION_INFORMER.TrailerOwner = ACTIVE_AVATAR;
                                            SAVE_ACTION_PERFORMED = true;
                                        }
                                        else if (NOTIFICATIONS_ENABLED_AT_STARTUP == 1)
                                        {
                                            // This notification type carries the avatar in
                                            // VehicleOwner even though only a trailer was saved.
                                            OPERATION_INFORMER.TypeOfOperation = OperationType.TrailerSavedNoBigMessage;
                                            OPERATION_INFORMER.VehicleOwner = ACTIVE_AVATAR;
                                            SAVE_ACTION_PERFORMED = true;
                                        }

                                        // The truck stays unsaved after this branch, so a later
                                        // save press without T falls into the trailer-only state
                                        // below.
                                        Wait(50);
                                        DO_IT_ONCE = false;
                                    }
                                }

                                //Second Iteration, the Truck Is Saved But Not the Trailer
                                else if (ACTIVE_AVATAR.ActiveVehicles.ContainsValue(Game.Player.Character.CurrentVehicle) &&
                                    !ACTIVE_AVATAR.ActiveVehicles.ContainsValue(trailer))
                                {
                                    //Push T pressed, Save Trailer & Trucker
                                    if (T_PRESSED)
                                    {
                                        //Lookup For Current Saved Key In ActiveVehicles Dictionary, Entry is Exists Because The Vehicle Is Saved
                                        Int64 trailerOwnerID = ACTIVE_AVATAR.ActiveVehicles.Where(kvp => kvp.Value == Game.Player.Character.CurrentVehicle).Select(kvp => kvp.Key).First();
                                        //Save the trailer and
                                        HAS_SAVED_A_VEHICLE = true;
                                        // trailerOwnerID is the ActiveVehicles key whose value is
                                        // the current vehicle. The enclosing condition ensures
                                        // such an entry exists, so First finds one. If several
                                        // keys held the same vehicle, the first in dictionary
                                        // enumeration order would be used.
                                        HelperMethodsRep.SaveAttachedTrailer(trailer, ACTIVE_AVATAR, trailerOwnerID);

                                        // Both owner fields are filled with ACTIVE_AVATAR here.
                                        // The flag is raised below whichever display setting
                                        // applies.
                                        if (ENABLE_DISPLAY_BIG_MESSAGES == 1)
                                        {
                                            OPERATION_INFORMER.TypeOfOperation = OperationType.TrailerSaved;
                                            OPERATION_INFORMER.VehicleOwner = ACTIVE_AVATAR;
                                            OPERATION_INFORMER.TrailerOwner = ACTIVE_AVATAR;
                                        }
                                        else if (NOTIFICATIONS_ENABLED_AT_STARTUP == 1)
                                        {
                                            // The notification variant fills only VehicleOwner.
                                            // TrailerOwner keeps whatever value it had before this
                                            // event.
                                            OPERATION_INFORMER.TypeOfOperation = OperationType.TrailerSavedNoBigMessage;
                                            OPERATION_INFORMER.VehicleOwner = ACTIVE_AVATAR;
                                            SAVE_ACTION_PERFORMED = true;
                                        }

                                        SAVE_ACTION_PERFORMED = true;

                                        // After the pause, SAVED_VEHICLE_UNSAVE_TRAILER is cleared
                                        // and SAVED_VEHICLE_SAVED_TRAILER is set. Together they
                                        // record that the saved truck now has a saved trailer as
                                        // well.
                                        Wait(50);
                                        //Mark I've Just Saved The Trailer When In Save Vehicle Save Trailer Mode
                                        SAVED_VEHICLE_UNSAVE_TRAILER = false;
                                        SAVED_VEHICLE_SAVED_TRAILER = true;
                                        DO_IT_ONCE = false;
                                    }

                                    //Push t not pressed only save truck
                                    else
                                    {
                                        // Truck saved, trailer not, T up: nothing is saved. NoSave
                                        // is reported, and after 100 ms an error sound plays and a
                                        // notification asks the player to hold T. The key name
                                        // comes from the Keys value's ToString in the interpolated
                                        // string.
                                        OPERATION_INFORMER.TypeOfOperation = OperationType.NoSave;
                                        SAVE_ACTION_PERFORMED = true;
                                        Wait(100);
                                        Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "ERROR",
                                                "HUD_FRONTEND_DEFAULT_SOUNDSET", true);
                                        HelperMethodsRep.DrawCustomNotification("CHAR_LS_CUSTOMS", "To Save Trailer", $"Hold T And Press {SAVE_VEHICLE_KEY}", 5000);
                                    }
                                }



                                //Third iteration, The Trailer Is Saved But Not The Truck
                                else if (!ACTIVE_AVATAR.ActiveVehicles.ContainsValue(Game.Player.Character.CurrentVehicle) &&
                                    ACTIVE_AVATAR.ActiveVehicles.ContainsValue(trailer))
                                {
                                    //Push T Not Pressed, Save Trucker
                                    if (!T_PRESSED)
                                    {
                                        //Save the vehicle
                                        HAS_SAVED_A_VEHICLE = true;
                                        // Trailer saved, truck not, T up: the truck is saved with
                                        // true. Its returned ID is passed with true to
                                        // UpdateSavedTrailer for the trailer already stored under
                                        // ACTIVE_AVATAR.
                                        Int64 vehID = HelperMethodsRep.SaveVehicle(Game.Player.Character.CurrentVehicle, ACTIVE_AVATAR, true);

                                        //Update savedTrailer property to true to synchronize it with the saved trailer
                                        HelperMethodsRep.UpdateSavedTrailer(ACTIVE_AVATAR, trailer, true, vehID);

                                        // Unlike the other save branches, this one does not pause
                                        // before the state flags below are written.
                                        if (ENABLE_DISPLAY_BIG_MESSAGES == 1)
                                        {
                                            // Reported as a plain vehicle save even though the
                                            // trailer record was also updated.
                                            OPERATION_INFORMER.TypeOfOperation = OperationType.VehicleSaved;
                                            OPERATION_INFORMER.VehicleOwner = ACTIVE_AVATAR;
                                            SAVE_ACTION_PERFORMED = true;
                                        }
                                        else if (NOTIFICATIONS_ENABLED_AT_STARTUP == 1)
                                        {
                                            OPERATION_INFORMER.TypeOfOperation = OperationType.VehicleSavedNoBigMessage;
                                            OPERATION_INFORMER.VehicleOwner = ACTIVE_AVATAR;
                                            SAVE_ACTION_PERFORMED = true;
                                        }

                                        //Mark I've Just Saved The Trailer When In Save Vehicle Save Trailer Mode
                                        SAVED_VEHICLE_SAVED_TRAILER = true;
                                        //Universal Variable To Show Last Save Performs Trailer Unsave
                                        UNSAVED_VEHICLE_SAVED_TRAILER = false;
                                        // SAVED_VEHICLE_SAVED_TRAILER is set and
                                        // UNSAVED_VEHICLE_SAVED_TRAILER cleared before DO_IT_ONCE,
                                        // so the trailer state matches the new truck save.
                                        DO_IT_ONCE = false;
                                    }

                                    //Push T pressed, Can't kipe a saved trailer
                                    else
                                    {
                                        // T held while only the trailer is saved: it cannot be
                                        // saved twice. Only an error sound and a hint to press the
                                        // save key without T are given, and OPERATION_INFORMER and
                                        // the action flags are left untouched.
                                        Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "ERROR", "HUD_FRONTEND_DEFAULT_SOUNDSET", true);
                                        HelperMethodsRep.DrawCustomNotification("CHAR_LS_CUSTOMS", "Trailer Already Saved", $"Press {SAVE_VEHICLE_KEY} To Save Trucker", 5000);
                                    }
                                }

                                //Fourth Iteration, Both Are Saved Already, This Is Annoying
                                else if (ACTIVE_AVATAR.ActiveVehicles.ContainsValue(Game.Player.Character.CurrentVehicle)
                                    && ACTIVE_AVATAR.ActiveVehicles.ContainsValue(trailer))
                                {
                                    //No Matter The Key Combination, If Your Making This, It Means Tt What You Trying To Get Sucks
                                    OPERATION_INFORMER.TypeOfOperation = OperationType.NoSaveVehicleAndTrailer;
                                    // Both already saved: reported as NoSaveVehicleAndTrailer
                                    // whether or not T is held, and no owner field is written.
                                    SAVE_ACTION_PERFORMED = true;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The exception is logged, and the rest of the handler, including the T
                        // release and blip checks, still runs.
                        Logger.Log(ex);
                    }
                }


                /// <summary>
                /// Do It For All Characters
                /// </summary>

                //True do it for all characters
                else
                {
                    // All-characters mode. GetOwnerAvatar returns the owning GameAvatar or null,
                    // so a vehicle owned by any character blocks a new save and its owner can be
                    // named. New saves still always go to ACTIVE_AVATAR.
                    try
                    {
                        //Vehicle Stuff
                        if (Game.Player.Character.IsInVehicle())
                        {
                            //Single Vehicle
                            if (!Function.Call<Boolean>(Hash.IS_VEHICLE_ATTACHED_TO_TRAILER, Game.Player.Character.CurrentVehicle))
                            {
                                //If The vehicle isn't saved from before or
                                //It hasn't been unsaved and almost overwrite an existing saved vehicle
                                GameAvatar owner = HelperMethodsRep.GetOwnerAvatar(Game.Player.Character.CurrentVehicle);

                                // Three outcomes, with owners compared by ==. null means save for
                                // ACTIVE_AVATAR. The active avatar itself gives NoSave. Any other
                                // owner gives NoSaveOtherCharVehicle with that owner.
                                if (owner == null)
                                {
                                    //Save the vehicle and draw a message
                                    HAS_SAVED_A_VEHICLE = true;
                                    HelperMethodsRep.SaveVehicle(Game.Player.Character.CurrentVehicle, ACTIVE_AVATAR, false);

                                    if (ENABLE_DISPLAY_BIG_MESSAGES == 1)
                                    {
                                        // Same message selection as in active-avatar mode: the
                                        // big-message setting is checked first, and with both
                                        // settings off no message state is written.
                                        OPERATION_INFORMER.TypeOfOperation = OperationType.VehicleSaved;
                                        OPERATION_INFORMER.VehicleOwner = ACTIVE_AVATAR;
                                        SAVE_ACTION_PERFORMED = true;
                                    }
                                    else if (NOTIFICATIONS_ENABLED_AT_STARTUP == 1)
                                    {
                                        OPERATION_INFORMER.TypeOfOperation = OperationType.VehicleSavedNoBigMessage;
                                        OPERATION_INFORMER.VehicleOwner = ACTIVE_AVATAR;
                                        SAVE_ACTION_PERFORMED = true;
                                    }

                                    // This mode pauses 100 ms after a single save, where
                                    // active-avatar mode pauses 50 ms.
                                    Wait(100);
                                    DO_IT_ONCE = false;
                                }

                                //Else if the vehicle is mine and saved, do nothing
                                else if (owner == ACTIVE_AVATAR)
                                {
                                    // The vehicle already belongs to the active avatar, so nothing
                                    // is saved and no owner is recorded.
                                    OPERATION_INFORMER.TypeOfOperation = OperationType.NoSave;
                                    SAVE_ACTION_PERFORMED = true;
                                }

                                //Else if the vehicle is another char vehicle, do nothing
                                else
                                {
                                    // Another character's vehicle is left alone, and that owner is
                                    // handed to OPERATION_INFORMER so the message can name it.
                                    OPERATION_INFORMER.TypeOfOperation = OperationType.NoSaveOtherCharVehicle;
                                    OPERATION_INFORMER.VehicleOwner = owner;
                                    SAVE_ACTION_PERFORMED = true;
                                }
                            }

                            //Towing a trailer
                            else
                            {
                                //Controller for multiple key presses
                                Vehicle trailer = HelperMethodsRep.GetTrailer(Game.Player.Character.CurrentVehicle);
                                // Both owners are looked up once before the branches. Saves made
                                // later in this same event do not change vehicleOwner or
                                // trailerOwner.
                                GameAvatar vehicleOwner = HelperMethodsRep.GetOwnerAvatar(Game.Player.Character.CurrentVehicle);
                                GameAvatar trailerOwner = HelperMethodsRep.GetOwnerAvatar(trailer);

                                //If Both Trailer And Vehicle Ar Not Saved
                                if (vehicleOwner == null && trailerOwner == null)
                                {
                                    //Push t not pressed
                                    //Save Trucker
                                    if (!T_PRESSED)
                                    {
                                        //Save the current vehicle and assign the vehicle ID as trailer owner ID
                                        HAS_SAVED_A_VEHICLE = true;
                                        //For Whatever Reason Save The Vehicles In The Char Script And Show Messages Here
                                        Int64 ownerID = HelperMethodsRep.SaveVehicle(Game.Player.Character.CurrentVehicle, ACTIVE_AVATAR, true);
                                        //Save the trailer and
                                        HAS_SAVED_A_VEHICLE = true;
                                        // Same two-step order as in active-avatar mode: the truck
                                        // is saved first, and its returned ID becomes the
                                        // trailer's owner ID.
                                        HelperMethodsRep.SaveAttachedTrailer(trailer, ACTIVE_AVATAR, ownerID);

                                        if (ENABLE_DISPLAY_BIG_MESSAGES == 1)
                                        {
                                            // In this mode both display branches raise the flag
                                            // themselves, and with both settings off it stays as
                                            // it was.
                                            OPERATION_INFORMER.TypeOfOperation = OperationType.VehicleAndTrailerSaved;
                                            OPERATION_INFORMER.VehicleOwner = ACTIVE_AVATAR;
                                            SAVE_ACTION_PERFORMED = true;
                                        }
                                        else if (NOTIFICATIONS_ENABLED_AT_STARTUP == 1)
                                        {
                                            OPERATION_INFORMER.TypeOfOperation = OperationType.VehicleAndTrailerSavedNoBigMessage;
                                            OPERATION_INFORMER.VehicleOwner = ACTIVE_AVATAR;
                                            SAVE_ACTION_PERFORMED = true;
                                        }

                                        Wait(100);
                                        DO_IT_ONCE = false;
                                    }

                                    //Push T Pressed Only Save Trailer
                                    else
                                    {
                                        // T held with neither saved: the trailer alone is saved
                                        // under ACTIVE_AVATAR with owner ID 0.
                                        HelperMethodsRep.SaveAttachedTrailer(trailer, ACTIVE_AVATAR, 0);

                                        if (ENABLE_DISPLAY_BIG_MESSAGES == 1)
                                        {
                                            // The big-message variant records the avatar as
                                            // TrailerOwner. The flag is raised after the if-else
                                            // whichever setting applies.
                                            OPERATION_INFORMER.TypeOfOperation = OperationType.TrailerSaved;
                                            OPERATION_INFORMER.TrailerOwner = ACTIVE_AVATAR;
                                        }
                                        else if (NOTIFICATIONS_ENABLED_AT_STARTUP == 1)
                                        {
                                            OPERATION_INFORMER.TypeOfOperation = OperationType.TrailerSavedNoBigMessage;
                                            OPERATION_INFORMER.VehicleOwner = ACTIVE_AVATAR;
                                            SAVE_ACTION_PERFORMED = true;
                                        }

                                        SAVE_ACTION_PERFORMED = true;

                                        Wait(100);
                                        DO_IT_ONCE = false;
                                    }
                                }

                                //if The vehicle is mine but the trailer isn't saved
                                else if (vehicleOwner != null && trailerOwner == null)
                                {
                                    //Push t not pressed
                                    //Do Nothing
                                    if (!T_PRESSED)
                                    {
                                        // Truck owned by any character, trailer free, T up:
                                        // nothing is saved. An error sound and a hint to hold T
                                        // are shown, and SAVED_VEHICLE_UNSAVE_TRAILER is cleared.
                                        Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "ERROR",
                                                "HUD_FRONTEND_DEFAULT_SOUNDSET", true);
                                        HelperMethodsRep.DrawCustomNotification("CHAR_LS_CUSTOMS", "Trucker Already Saved", $"Hold T And Press {SAVE_VEHICLE_KEY} To Save The Trailer", 5000);
                                        SAVED_VEHICLE_UNSAVE_TRAILER = false;
                                    }

                                    //Push T pressed
                                    //Save Trailer
                                    else
                                    {
                                        //We Need The ID So Get The Whole Object For Once
                                        Int64 vehID = HelperMethodsRep.GetGtaVirtualVehicleFromVehicle(Game.Player.Character.CurrentVehicle, vehicleOwner).ID;
                                        // T held: the truck's record is read from vehicleOwner,
                                        // which may be another character, only to get its ID. The
                                        // trailer is then saved under ACTIVE_AVATAR with that ID,
                                        // so truck and trailer can belong to different characters.
                                        HAS_SAVED_A_VEHICLE = true;
                                        // The returned trailerID is passed, with true, to
                                        // UpdateExitedSavedCar on vehicleOwner's side for the
                                        // current truck, so the truck owner's record is updated
                                        // after the trailer save.
                                        Int64 trailerID = HelperMethodsRep.SaveAttachedTrailer(trailer, ACTIVE_AVATAR, vehID);
                                        //The trailer basically overwrites vehOwner's ID, gotta update save trailer fo vehOwner
                                        HelperMethodsRep.UpdateExitedSavedCar(vehicleOwner, Game.Player.Character.CurrentVehicle, trailerID, true);

                                        if (ENABLE_DISPLAY_BIG_MESSAGES == 1)
                                        {
                                            // The two owner fields can differ here. For example,
                                            // the truck may belong to another avatar while the
                                            // trailer now belongs to ACTIVE_AVATAR.
                                            OPERATION_INFORMER.TypeOfOperation = OperationType.TrailerSaved;
                                            OPERATION_INFORMER.VehicleOwner = vehicleOwner;
                                            OPERATION_INFORMER.TrailerOwner = ACTIVE_AVATAR;
                                            SAVE_ACTION_PERFORMED = true;
                                        }
                                        else if (NOTIFICATIONS_ENABLED_AT_STARTUP == 1)
                                        {
                                            OPERATION_INFORMER.TypeOfOperation = OperationType.TrailerSavedNoBigMessage;
                                            OPERATION_INFORMER.VehicleOwner = vehicleOwner;
                                            OPERATION_INFORMER.TrailerOwner = ACTIVE_AVATAR;
                                            SAVE_ACTION_PERFORMED = true;
                                        }

                                        // The player is in a saved truck, so IN_SAVED_VEHICLE is
                                        // set. The trailer flags move to the saved-truck,
                                        // saved-trailer state without any pause first.
                                        IN_SAVED_VEHICLE = true;
                                        SAVED_VEHICLE_UNSAVE_TRAILER = false;
                                        SAVED_VEHICLE_SAVED_TRAILER = true;
                                        DO_IT_ONCE = false;
                                    }
                                }

                                //if the vehicle is not saved, but the trailer is, is not even active in the script dictionary
                                else if (vehicleOwner == null && trailerOwner != null)
                                {
                                    //Push t not pressed
                                    if (!T_PRESSED)
                                    {
                                        //Save the vehicle
                                        HAS_SAVED_A_VEHICLE = true;
                                        // Truck free, trailer owned by some character, T up: the
                                        // truck is saved for ACTIVE_AVATAR. UpdateSavedTrailer is
                                        // then called on trailerOwner, not on ACTIVE_AVATAR, with
                                        // the new truck ID.
                                        Int64 vehID = HelperMethodsRep.SaveVehicle(Game.Player.Character.CurrentVehicle, ACTIVE_AVATAR, true);

                                        //Update savedTrailer property to true to synchronize it with the saved trailer
                                        HelperMethodsRep.UpdateSavedTrailer(trailerOwner, trailer, true, vehID);

                                        if (ENABLE_DISPLAY_BIG_MESSAGES == 1)
                                        {
                                            // Reported as a vehicle save for ACTIVE_AVATAR. The
                                            // trailer's owner is not written into
                                            // OPERATION_INFORMER.
                                            OPERATION_INFORMER.TypeOfOperation = OperationType.VehicleSaved;
                                            OPERATION_INFORMER.VehicleOwner = ACTIVE_AVATAR;
                                            SAVE_ACTION_PERFORMED = true;

                                        }
                                        else if (NOTIFICATIONS_ENABLED_AT_STARTUP == 1)
                                        {
                                            OPERATION_INFORMER.TypeOfOperation = OperationType.VehicleSavedNoBigMessage;
                                            OPERATION_INFORMER.VehicleOwner = ACTIVE_AVATAR;
                                            SAVE_ACTION_PERFORMED = true;

                                        }

                                        Wait(100);

                                        // After the 100 ms pause, the player is marked as in a
                                        // saved vehicle, UNSAVED_VEHICLE_SAVED_TRAILER is cleared
                                        // and SAVED_VEHICLE_SAVED_TRAILER is set.
                                        IN_SAVED_VEHICLE = true;
                                        UNSAVED_VEHICLE_SAVED_TRAILER = false;
                                        SAVED_VEHICLE_SAVED_TRAILER = true;
                                        DO_IT_ONCE = false;
                                    }

                                    //Push T pressed, Can't kipe a saved trailer
                                    else
                                    {
                                        // T held with the trailer already owned: reported as
                                        // NoSaveOtherCharTrailer with trailerOwner even when that
                                        // owner is ACTIVE_AVATAR. An error sound and a hint to
                                        // save the truck without T follow.
                                        OPERATION_INFORMER.TypeOfOperation = OperationType.NoSaveOtherCharTrailer;
                                        OPERATION_INFORMER.TrailerOwner = trailerOwner;
                                        SAVE_ACTION_PERFORMED = true;
                                        Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "ERROR", "HUD_FRONTEND_DEFAULT_SOUNDSET", true);
                                        HelperMethodsRep.DrawCustomNotification("CHAR_LS_CUSTOMS", "If you Want To Save ", $"The Trucker Press {SAVE_VEHICLE_KEY}", 5000);
                                    }
                                }

                                //If Both Are Saved In The Script & Virtual File, Are Going To Test The Vehicles
                                else if (vehicleOwner != null && trailerOwner != null)
                                {
                                    // Both owned: nothing is saved. T up reports
                                    // NoSaveVehicleAndTrailer. T held reports
                                    // NoSaveOtherCharTrailer with trailerOwner, whoever that is.
                                    if (!T_PRESSED)
                                    {
                                        OPERATION_INFORMER.TypeOfOperation = OperationType.NoSaveVehicleAndTrailer;
                                        SAVE_ACTION_PERFORMED = true;
                                    }
                                    else
                                    {
                                        // No sound or notification is played here, unlike the
                                        // trailer-only refusal above.
                                        OPERATION_INFORMER.TypeOfOperation = OperationType.NoSaveOtherCharTrailer;
                                        OPERATION_INFORMER.TrailerOwner = trailerOwner;
                                        SAVE_ACTION_PERFORMED = true;
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Logged the same way as in active-avatar mode.
                        Logger.Log(ex);
                    }
                }
            }


            /// <summary>
            ///     Unsaving Stuff, Single And Multi Controller
            /// </summary>
            if (e.KeyCode == UNSAVE_VEHICLE_KEY)
            {
                // Unsave path, active-avatar mode. Only entries in ACTIVE_AVATAR.ActiveVehicles
                // can be released, and a vehicle missing from it makes the key do nothing.
                if (!ALL_CHARACTER_VEHICLES_MOD)
                {
                    try
                    {
                        if (Game.Player.Character.IsInVehicle())
                        {
                            //Single Vehicle
                            if (!Function.Call<Boolean>(Hash.IS_VEHICLE_ATTACHED_TO_TRAILER, Game.Player.Character.CurrentVehicle))
                            {
                                //If The vehicle is saved from before or
                                //It has been saved and then unsaved and active in the dictionary
                                if (ACTIVE_AVATAR.ActiveVehicles.ContainsValue(Game.Player.Character.CurrentVehicle))
                                {
                                    //Unsave the vehicle
                                    HelperMethodsRep.UnsaveVehicle(Game.Player.Character.CurrentVehicle, ACTIVE_AVATAR, 0);

                                    // UnsaveVehicle has already run with 0 as its third argument
                                    // before the message is chosen. The same priority between the
                                    // two display settings applies.
                                    if (ENABLE_DISPLAY_BIG_MESSAGES == 1)
                                    {
                                        // UNSAVE_ACTION_PERFORMED is the unsave counterpart of
                                        // SAVE_ACTION_PERFORMED and is raised only inside these
                                        // display branches.
                                        OPERATION_INFORMER.TypeOfOperation = OperationType.UnsaveVehicle;
                                        OPERATION_INFORMER.VehicleOwner = ACTIVE_AVATAR;
                                        UNSAVE_ACTION_PERFORMED = true;
                                    }
                                    else if (NOTIFICATIONS_ENABLED_AT_STARTUP == 1)
                                    {
                                        OPERATION_INFORMER.TypeOfOperation = OperationType.UnsaveVehicleNoBigMessage;
                                        OPERATION_INFORMER.VehicleOwner = ACTIVE_AVATAR;
                                        UNSAVE_ACTION_PERFORMED = true;
                                    }

                                    // A 200 ms pause follows every successful unsave in this mode.
                                    // DO_IT_ONCE and IN_SAVED_VEHICLE are cleared afterwards.
                                    Wait(200);
                                    DO_IT_ONCE = false;

                                    IN_SAVED_VEHICLE = false;

                                    // Blips are rebuilt through RefreshBlips only while
                                    // LOCATE_SAVED_VEHICLES is on, so the minimap is left alone
                                    // when blip display is off.
                                    if (LOCATE_SAVED_VEHICLES)
                                    {
                                        HelperMethodsRep.RefreshBlips();
                                    }
                                }
                            }

                            //Towing a trailer
                            else
                            {
                                //Controller for multiple key presses
                                //Find the current trailer
                                Vehicle trailer = HelperMethodsRep.GetTrailer(Game.Player.Character.CurrentVehicle);

                                // T up with a trailer: three of the four states are handled, and
                                // with neither saved nothing happens. With both saved, the trailer
                                // record and the truck record are both fetched and passed to
                                // UnsaveAttachedTrailer before UnsaveVehicle removes the truck.
                                // The lookups therefore run while both records still exist.
                                if (!T_PRESSED)
                                {
                                    //1st Iteration, bot are active vehicles
                                    if (ACTIVE_AVATAR.ActiveVehicles.ContainsValue(Game.Player.Character.CurrentVehicle) &&
                                            ACTIVE_AVATAR.ActiveVehicles.ContainsValue(trailer))
                                    {
                                        //Unsave Truck And Unsave Trailer
                                        //Find the trailer id
                                        GtaVirtualVehicle trailerGvv = HelperMethodsRep.GetGtaVirtualVehicleFromVehicle(trailer, ACTIVE_AVATAR);
                                        //Unsave The Trailer -> Build Dependancy
                                        HelperMethodsRep.UnsaveAttachedTrailer(HelperMethodsRep.GetGtaVirtualVehicleFromVehicle(Game.Player.Character.CurrentVehicle, ACTIVE_AVATAR), trailerGvv, ACTIVE_AVATAR);
                                        //Unsave The Vehicle
                                        HelperMethodsRep.UnsaveVehicle(Game.Player.Character.CurrentVehicle, ACTIVE_AVATAR, 0);

                                        // Reported as a combined release, with the active avatar
                                        // as VehicleOwner.
                                        if (ENABLE_DISPLAY_BIG_MESSAGES == 1)
                                        {
                                            OPERATION_INFORMER.TypeOfOperation = OperationType.UnsaveVehicleAndTrailer;
                                            OPERATION_INFORMER.VehicleOwner = ACTIVE_AVATAR;
                                            UNSAVE_ACTION_PERFORMED = true;
                                        }
                                        else if (NOTIFICATIONS_ENABLED_AT_STARTUP == 1)
                                        {
                                            OPERATION_INFORMER.TypeOfOperation = OperationType.UnsaveVehicleAndTrailerNoBigMessage;
                                            OPERATION_INFORMER.VehicleOwner = ACTIVE_AVATAR;
                                            UNSAVE_ACTION_PERFORMED = true;
                                        }

                                        Wait(200);

                                        // Neither vehicle is saved any more, so
                                        // SAVED_VEHICLE_SAVED_TRAILER is cleared together with
                                        // IN_SAVED_VEHICLE.
                                        IN_SAVED_VEHICLE = false;
                                        SAVED_VEHICLE_SAVED_TRAILER = false;
                                        DO_IT_ONCE = false;

                                        if (LOCATE_SAVED_VEHICLES)
                                        {
                                            HelperMethodsRep.RefreshBlips();
                                        }

                                    }

                                    //2nd Iteration, only trailer is saved, must be true, because the vehicle pre saved is hidden
                                    else if (!ACTIVE_AVATAR.ActiveVehicles.ContainsValue(Game.Player.Character.CurrentVehicle) &&
                                        ACTIVE_AVATAR.ActiveVehicles.ContainsValue(trailer))
                                    {
                                        // Only the trailer saved, T up: nothing is released. Two
                                        // error sounds and two notifications are shown, and the
                                        // second names UNSAVE_VEHICLE_KEY with T held as the way
                                        // to release the trailer.
                                        Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "ERROR", "HUD_FRONTEND_DEFAULT_SOUNDSET", true);
                                        HelperMethodsRep.DrawCustomNotification("CHAR_LS_CUSTOMS", "Only Saved Vehicles", " Can be Released", 2000);
                                        Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "ERROR", "HUD_FRONTEND_DEFAULT_SOUNDSET", true);
                                        HelperMethodsRep.DrawCustomNotification("CHAR_LS_CUSTOMS", "To Release The Trailer", $"Hold T And Press {UNSAVE_VEHICLE_KEY} ", 5000);
                                    }

                                    //1st a truck not a trailer
                                    else if (ACTIVE_AVATAR.ActiveVehicles.ContainsValue(Game.Player.Character.CurrentVehicle) &&
                                        !ACTIVE_AVATAR.ActiveVehicles.ContainsValue(trailer))
                                    {
                                        // Only the truck saved: the truck is released alone with
                                        // 0, and the unsaved trailer needs no change.
                                        HelperMethodsRep.UnsaveVehicle(Game.Player.Character.CurrentVehicle, ACTIVE_AVATAR, 0);

                                        if (ENABLE_DISPLAY_BIG_MESSAGES == 1)
                                        {
                                            OPERATION_INFORMER.TypeOfOperation = OperationType.UnsaveVehicle;
                                            OPERATION_INFORMER.VehicleOwner = ACTIVE_AVATAR;
                                            UNSAVE_ACTION_PERFORMED = true;
                                        }
                                        else if (NOTIFICATIONS_ENABLED_AT_STARTUP == 1)
                                        {
                                            OPERATION_INFORMER.TypeOfOperation = OperationType.UnsaveVehicleNoBigMessage;
                                            OPERATION_INFORMER.VehicleOwner = ACTIVE_AVATAR;
                                            UNSAVE_ACTION_PERFORMED = true;
                                        }

                                        Wait(200);
                                        DO_IT_ONCE = false;
                                        // IN_SAVED_VEHICLE is cleared, while the trailer flags
                                        // keep their values because no trailer was saved.
                                        IN_SAVED_VEHICLE = false;

                                        if (LOCATE_SAVED_VEHICLES)
                                        {
                                            HelperMethodsRep.RefreshBlips();
                                        }
                                    }
                                }

                                //pushed t
                                else
                                {
                                    //Both are saved, unsave trailer only via this case
                                    if (ACTIVE_AVATAR.ActiveVehicles.ContainsValue(trailer))
                                    {
                                        //Unsave Truck And Unsave Trailer
                                        //Find the trailer id
                                        GtaVirtualVehicle trailerGvv = HelperMethodsRep.GetGtaVirtualVehicleFromVehicle(trailer, ACTIVE_AVATAR);
                                        //Unsave The Trailer -> Build Dependancy
                                        HelperMethodsRep.UnsaveAttachedTrailer(HelperMethodsRep.GetGtaVirtualVehicleFromVehicle(Game.Player.Character.CurrentVehicle, ACTIVE_AVATAR), trailerGvv, ACTIVE_AVATAR);

                                        // T held: only the trailer needs to be in ActiveVehicles.
                                        // UnsaveAttachedTrailer gets the truck's record looked up
                                        // under ACTIVE_AVATAR whether or not the truck is saved.
                                        // The truck itself is never unsaved on this path.
                                        if (ENABLE_DISPLAY_BIG_MESSAGES == 1)
                                        {
                                            OPERATION_INFORMER.TypeOfOperation = OperationType.UnsaveTrailer;
                                            OPERATION_INFORMER.VehicleOwner = ACTIVE_AVATAR;
                                            UNSAVE_ACTION_PERFORMED = true;
                                        }
                                        else if (NOTIFICATIONS_ENABLED_AT_STARTUP == 1)
                                        {
                                            OPERATION_INFORMER.TypeOfOperation = OperationType.UnsaveTrailerNoBigMessage;
                                            OPERATION_INFORMER.VehicleOwner = ACTIVE_AVATAR;
                                            UNSAVE_ACTION_PERFORMED = true;
                                        }

                                        // Both trailer flags are cleared. IN_SAVED_VEHICLE is not
                                        // changed, because the truck's state is untouched.
                                        Wait(200);
                                        UNSAVED_VEHICLE_SAVED_TRAILER = false;
                                        SAVED_VEHICLE_SAVED_TRAILER = false;
                                        DO_IT_ONCE = false;

                                        if (LOCATE_SAVED_VEHICLES)
                                        {
                                            HelperMethodsRep.RefreshBlips();
                                        }
                                    }
                                }
                                trailer = null;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Logged like the other catch blocks. The T release check below still runs
                        // for this event.
                        Logger.Log(ex);
                    }
                }

                //True - Do it for all chars
                else
                {
                    // All-characters unsave. Ownership again comes from GetOwnerAvatar. Only
                    // vehicles owned by the active avatar are released, and other owners are
                    // reported through OPERATION_INFORMER.
                    try
                    {
                        if (Game.Player.Character.IsInVehicle())
                        {
                            //Single Vehicle
                            if (!Function.Call<Boolean>(Hash.IS_VEHICLE_ATTACHED_TO_TRAILER, Game.Player.Character.CurrentVehicle))
                            {
                                //If The vehicle is saved from before or
                                //It has been saved and then unsaved and active in the dictionary
                                //The idea is to use the entire dictionary for get owner
                                //VehicleOwner = null >>  Not Saved
                                //VehicleOwner = not null >> Saved
                                //VehicleOwner = not null but != ACTIVE_AVATAR >> Saved And Not Mine, Cannot Ulink
                                GameAvatar vehicleOwner = HelperMethodsRep.GetOwnerAvatar(Game.Player.Character.CurrentVehicle);

                                // A null owner means the vehicle is not saved, and the release is
                                // then ignored without any message.
                                if (vehicleOwner != null)
                                {
                                    //if key press is for my char, must have one of my chars like: the active/ a different one, needs the pointer object
                                    if (string.Equals(vehicleOwner.Name, ACTIVE_AVATAR.Name, StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        //Unsave the vehicle
                                        HelperMethodsRep.UnsaveVehicle(Game.Player.Character.CurrentVehicle, vehicleOwner, 0);

                                        // The owner was matched by Name with
                                        // InvariantCultureIgnoreCase, not with ==, so names "abc"
                                        // and "ABC" count as the same avatar here. UnsaveVehicle
                                        // receives vehicleOwner, the object found by the lookup,
                                        // rather than ACTIVE_AVATAR.
                                        if (ENABLE_DISPLAY_BIG_MESSAGES == 1)
                                        {
                                            OPERATION_INFORMER.TypeOfOperation = OperationType.UnsaveVehicle;
                                            OPERATION_INFORMER.VehicleOwner = vehicleOwner;
                                            UNSAVE_ACTION_PERFORMED = true;
                                        }
                                        else if (NOTIFICATIONS_ENABLED_AT_STARTUP == 1)
                                        {
                                            OPERATION_INFORMER.TypeOfOperation = OperationType.UnsaveVehicleNoBigMessage;
                                            OPERATION_INFORMER.VehicleOwner = vehicleOwner;
                                            UNSAVE_ACTION_PERFORMED = true;
                                        }

                                        Wait(200);
                                        DO_IT_ONCE = false;

                                        IN_SAVED_VEHICLE = false;

                                        if (LOCATE_SAVED_VEHICLES)
                                        {
                                            HelperMethodsRep.RefreshBlips();
                                        }
                                    }

                                    //if the saved vehicle is another char vehicle
                                    else
                                    {
                                        // Another character's vehicle is never released. Its owner
                                        // is named in OPERATION_INFORMER instead.
                                        OPERATION_INFORMER.TypeOfOperation = OperationType.NoUnsaveOtherCharVehicle;
                                        OPERATION_INFORMER.VehicleOwner = vehicleOwner;
                                        UNSAVE_ACTION_PERFORMED = true;
                                    }
                                }
                            }

                            //Towing a trailer
                            else
                            {
                                //Controller for multiple key presses
                                //Find the current trailer
                                Vehicle trailer = HelperMethodsRep.GetTrailer(Game.Player.Character.CurrentVehicle);
                                // Both owners are fetched once. Each null or non-null combination
                                // is split further by comparing the owner with ACTIVE_AVATAR using
                                // ==.
                                GameAvatar vehicleOwner = HelperMethodsRep.GetOwnerAvatar(Game.Player.Character.CurrentVehicle);
                                GameAvatar trailerOwner = HelperMethodsRep.GetOwnerAvatar(trailer);

                                //If Both Trailer And Vehicle Are Saved
                                if (vehicleOwner != null && trailerOwner != null)
                                {
                                    //First, Both Are Saved For Me
                                    if (vehicleOwner == ACTIVE_AVATAR && trailerOwner == ACTIVE_AVATAR)
                                    {
                                        //push t not pressed
                                        if (!T_PRESSED)
                                        {
                                            //Unsave Truck And Unsave Trailer
                                            //Find the trailer id
                                            GtaVirtualVehicle trailerGvv = HelperMethodsRep.GetGtaVirtualVehicleFromVehicle(trailer, trailerOwner);
                                            //Unsave The Trailer -> Build Dependancy
                                            HelperMethodsRep.UnsaveAttachedTrailer(HelperMethodsRep.GetGtaVirtualVehicleFromVehicle(Game.Player.Character.CurrentVehicle, vehicleOwner), trailerGvv, trailerOwner);
                                            //Unsave The Vehicle
                                            HelperMethodsRep.UnsaveVehicle(Game.Player.Character.CurrentVehicle, vehicleOwner, 0);

                                            // Both mine, T up: the trailer record and the truck
                                            // record are fetched and passed to
                                            // UnsaveAttachedTrailer, and only then is the truck
                                            // unsaved with 0, the same order as in active-avatar
                                            // mode.
                                            if (ENABLE_DISPLAY_BIG_MESSAGES == 1)
                                            {
                                                // Both owner fields are written, and here both hold
                                                // the active avatar.
                                                OPERATION_INFORMER.TypeOfOperation = OperationType.UnsaveVehicleAndTrailer;
                                                OPERATION_INFORMER.VehicleOwner = vehicleOwner;
                                                OPERATION_INFORMER.TrailerOwner = trailerOwner;
                                                UNSAVE_ACTION_PERFORMED = true;
                                            }
                                            else if (NOTIFICATIONS_ENABLED_AT_STARTUP == 1)
                                            {
                                                OPERATION_INFORMER.TypeOfOperation = OperationType.UnsaveVehicleAndTrailerNoBigMessage;
                                                OPERATION_INFORMER.VehicleOwner = vehicleOwner;
                                                OPERATION_INFORMER.TrailerOwner = trailerOwner;
                                                UNSAVE_ACTION_PERFORMED = true;
                                            }

                                            Wait(200);
                                            IN_SAVED_VEHICLE = false;
                                            SAVED_VEHICLE_SAVED_TRAILER = false;
                                            DO_IT_ONCE = false;

                                            if (LOCATE_SAVED_VEHICLES)
                                            {
                                                HelperMethodsRep.RefreshBlips();
                                            }
                                        }

                                        //push t pressed
                                        else
                                        {
                                            //Find the trailer id
                                            GtaVirtualVehicle trailerGvv = HelperMethodsRep.GetGtaVirtualVehicleFromVehicle(trailer, trailerOwner);
                                            //Unsave The Attached Trailer And Keep The Truck
                                            HelperMethodsRep.UnsaveAttachedTrailer(HelperMethodsRep.GetGtaVirtualVehicleFromVehicle(Game.Player.Character.CurrentVehicle, vehicleOwner), trailerGvv, trailerOwner);

                                            // Both mine, T held: only the trailer is released and
                                            // the truck stays saved. The big-message branch sets
                                            // TrailerOwner, while the notification branch places
                                            // the trailer's owner in VehicleOwner.
                                            if (ENABLE_DISPLAY_BIG_MESSAGES == 1)
                                            {
                                                OPERATION_INFORMER.TypeOfOperation = OperationType.UnsaveTrailer;
                                                // No vehicle Owner Because We Have To To Push The Key Twice To Make This Operation
                                                OPERATION_INFORMER.TrailerOwner = trailerOwner;
                                                UNSAVE_ACTION_PERFORMED = true;
                                            }
                                            else if (NOTIFICATIONS_ENABLED_AT_STARTUP == 1)
                                            {
                                                OPERATION_INFORMER.TypeOfOperation = OperationType.UnsaveTrailerNoBigMessage;
                                                OPERATION_INFORMER.VehicleOwner = trailerOwner;
                                                UNSAVE_ACTION_PERFORMED = true;
                                            }

                                            Wait(200);
                                            // The truck remains saved, so
                                            // SAVED_VEHICLE_UNSAVE_TRAILER becomes true and
                                            // SAVED_VEHICLE_SAVED_TRAILER false, and
                                            // IN_SAVED_VEHICLE is left as is.
                                            SAVED_VEHICLE_UNSAVE_TRAILER = true;
                                            SAVED_VEHICLE_SAVED_TRAILER = false;
                                            DO_IT_ONCE = false;

                                            if (LOCATE_SAVED_VEHICLES)
                                            {
                                                HelperMethodsRep.RefreshBlips();
                                            }
                                        }
                                    }

                                    //Second, Vehicle Is Mine, Trailer Isn't
                                    else if (vehicleOwner == ACTIVE_AVATAR && trailerOwner != ACTIVE_AVATAR)
                                    {
                                        //push t not pressed
                                        if (!T_PRESSED)
                                        {
                                            //Unsave Truck And Unsave Trailer
                                            //Find the trailer id
                                            GtaVirtualVehicle trailerGvv = HelperMethodsRep.GetGtaVirtualVehicleFromVehicle(trailer, trailerOwner);
                                            //Unsave The Vehicle
                                            HelperMethodsRep.UnsaveVehicle(Game.Player.Character.CurrentVehicle, vehicleOwner, trailerGvv.ID);

                                            // Truck mine, trailer another character's, T up: the
                                            // trailer's record is read from its owner, and only
                                            // the truck is unsaved. The third argument is that
                                            // trailer's ID, the one UnsaveVehicle call in this
                                            // handler that does not pass 0. The trailer stays
                                            // saved for its owner.
                                            if (ENABLE_DISPLAY_BIG_MESSAGES == 1)
                                            {
                                                OPERATION_INFORMER.TypeOfOperation = OperationType.UnsaveVehicle;
                                                OPERATION_INFORMER.VehicleOwner = vehicleOwner;
                                                UNSAVE_ACTION_PERFORMED = true;
                                            }
                                            else if (NOTIFICATIONS_ENABLED_AT_STARTUP == 1)
                                            {
                                                OPERATION_INFORMER.TypeOfOperation = OperationType.UnsaveVehicleNoBigMessage;
                                                OPERATION_INFORMER.VehicleOwner = vehicleOwner;
                                                UNSAVE_ACTION_PERFORMED = true;
                                            }

                                            // The pause is 100 ms here.
                                            // UNSAVED_VEHICLE_SAVED_TRAILER is set because the
                                            // truck is now free while the trailer is still saved,
                                            // and DO_IT_ONCE is cleared only after the blip
                                            // refresh.
                                            Wait(100);
                                            IN_SAVED_VEHICLE = false;
                                            SAVED_VEHICLE_SAVED_TRAILER = false;
                                            UNSAVED_VEHICLE_SAVED_TRAILER = true;

                                            if (LOCATE_SAVED_VEHICLES)
                                            {
                                                HelperMethodsRep.RefreshBlips();
                                            }

                                            DO_IT_ONCE = false;
                                        }

                                        //push t pressed, don't have any tools for this yet
                                        else
                                        {
                                            // T held: the other character's trailer is left as is
                                            // and reported with NoUnsaveOtherCharTrailer.
                                            OPERATION_INFORMER.TypeOfOperation = OperationType.NoUnsaveOtherCharTrailer;
                                            OPERATION_INFORMER.TrailerOwner = trailerOwner;
                                            UNSAVE_ACTION_PERFORMED = true;
                                        }
                                    }

                                    //None Are Mine
                                    else if (vehicleOwner != ACTIVE_AVATAR && trailerOwner != ACTIVE_AVATAR)
                                    {
                                        // Neither vehicle belongs to the active avatar: both
                                        // owners are recorded and nothing is released.
                                        OPERATION_INFORMER.TypeOfOperation = OperationType.NoUnsaveOtherVehicleAndTrailer;
                                        OPERATION_INFORMER.VehicleOwner = vehicleOwner;
                                        OPERATION_INFORMER.TrailerOwner = trailerOwner;
                                        UNSAVE_ACTION_PERFORMED = true;
                                    }

                                    //Trailer Is Mine, Vehicle Isn't
                                    else if (vehicleOwner != ACTIVE_AVATAR && trailerOwner == ACTIVE_AVATAR)
                                    {
                                        //Push T Not Pressed
                                        if (!T_PRESSED)
                                        {
                                            // Trailer mine, truck not, T up: refused with
                                            // NoUnsaveOtherCharVehicle, which names the truck's
                                            // owner.
                                            OPERATION_INFORMER.TypeOfOperation = OperationType.NoUnsaveOtherCharVehicle;
                                            OPERATION_INFORMER.VehicleOwner = vehicleOwner;
                                            UNSAVE_ACTION_PERFORMED = true;
                                        }

                                        //Push T Only Unsave Trailer
                                        else
                                        {
                                            //Find the trailer id
                                            GtaVirtualVehicle trailerGvv = HelperMethodsRep.GetGtaVirtualVehicleFromVehicle(trailer, trailerOwner);
                                            //Unsave The Attached Trailer And Keep Truck
                                            HelperMethodsRep.UnsaveAttachedTrailer(HelperMethodsRep.GetGtaVirtualVehicleFromVehicle(Game.Player.Character.CurrentVehicle, vehicleOwner), trailerGvv, trailerOwner);

                                            // T held: the trailer record from ACTIVE_AVATAR and
                                            // the truck record from its other owner go to
                                            // UnsaveAttachedTrailer. The truck stays saved for
                                            // that owner.
                                            if (ENABLE_DISPLAY_BIG_MESSAGES == 1)
                                            {
                                                OPERATION_INFORMER.TypeOfOperation = OperationType.UnsaveTrailer;
                                                OPERATION_INFORMER.VehicleOwner = trailerOwner;
                                                UNSAVE_ACTION_PERFORMED = true;
                                            }
                                            else if (NOTIFICATIONS_ENABLED_AT_STARTUP == 1)
                                            {
                                                OPERATION_INFORMER.TypeOfOperation = OperationType.UnsaveTrailerNoBigMessage;
                                                OPERATION_INFORMER.VehicleOwner = trailerOwner;
                                                UNSAVE_ACTION_PERFORMED = true;
                                            }

                                            Wait(100);
                                            // The truck is still someone's saved vehicle, so
                                            // IN_SAVED_VEHICLE is set true and the state moves to
                                            // saved truck with unsaved trailer.
                                            IN_SAVED_VEHICLE = true;
                                            SAVED_VEHICLE_SAVED_TRAILER = false;
                                            SAVED_VEHICLE_UNSAVE_TRAILER = true;

                                            if (LOCATE_SAVED_VEHICLES)
                                            {
                                                HelperMethodsRep.RefreshBlips();
                                            }

                                            DO_IT_ONCE = false;
                                        }
                                    }
                                }

                                //if the vehicle is saved but the trailer isn't saved
                                else if (vehicleOwner != null && trailerOwner == null)
                                {
                                    //The truck is mine
                                    //Release The Truck
                                    if (vehicleOwner == ACTIVE_AVATAR)
                                    {
                                        //Unsave The Vehicle
                                        HelperMethodsRep.UnsaveVehicle(Game.Player.Character.CurrentVehicle, vehicleOwner, 0);

                                        // Truck saved, trailer free: T is not consulted. A truck
                                        // owned by ACTIVE_AVATAR is released with 0.
                                        if (ENABLE_DISPLAY_BIG_MESSAGES == 1)
                                        {
                                            OPERATION_INFORMER.TypeOfOperation = OperationType.UnsaveVehicle;
                                            OPERATION_INFORMER.VehicleOwner = vehicleOwner;
                                            UNSAVE_ACTION_PERFORMED = true;
                                        }
                                        else if (NOTIFICATIONS_ENABLED_AT_STARTUP == 1)
                                        {
                                            OPERATION_INFORMER.TypeOfOperation = OperationType.UnsaveVehicleNoBigMessage;
                                            OPERATION_INFORMER.VehicleOwner = vehicleOwner;
                                            UNSAVE_ACTION_PERFORMED = true;
                                        }

                                        Wait(200);
                                        DO_IT_ONCE = false;

                                        IN_SAVED_VEHICLE = false;

                                        if (LOCATE_SAVED_VEHICLES)
                                        {
                                            HelperMethodsRep.RefreshBlips();
                                        }
                                    }

                                    //The truck belongs to another character, it can't be released
                                    else
                                    {
                                        // Truck owned by another character: the release is
                                        // refused. After a 1000 ms pause, an error sound and a
                                        // notification naming SAVE_VEHICLE_KEY with T held are
                                        // shown.
                                        OPERATION_INFORMER.TypeOfOperation = OperationType.NoUnsaveOtherCharVehicle;
                                        OPERATION_INFORMER.VehicleOwner = vehicleOwner;
                                        UNSAVE_ACTION_PERFORMED = true;

                                        Wait(1000);
                                        Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "ERROR", "HUD_FRONTEND_DEFAULT_SOUNDSET", true);
                                        HelperMethodsRep.DrawCustomNotification("CHAR_LS_CUSTOMS", $"Hold T And Press {SAVE_VEHICLE_KEY} ", "To Save The Trailer", 5000);
                                    }
                                }

                                //if the trailer is saved not but the vehicle
                                else if (vehicleOwner == null && trailerOwner != null)
                                {
                                    //push t not pressed
                                    if (!T_PRESSED)
                                    {
                                        // Trailer saved, truck free, T up: the same
                                        // two-notification hint as in active-avatar mode, and
                                        // nothing is released.
                                        Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "ERROR", "HUD_FRONTEND_DEFAULT_SOUNDSET", true);
                                        HelperMethodsRep.DrawCustomNotification("CHAR_LS_CUSTOMS", "Only Saved Vehicles", " Can be Released", 2000);
                                        Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "ERROR", "HUD_FRONTEND_DEFAULT_SOUNDSET", true);
                                        HelperMethodsRep.DrawCustomNotification("CHAR_LS_CUSTOMS", "To Release The Trailer  ", $"Hold T And Press {UNSAVE_VEHICLE_KEY}", 5000);
                                    }

                                    // push t pressed, trailer is saved but the vehicle doesn't
                                    else
                                    {
                                        //Unsave Trailer
                                        if (trailerOwner == ACTIVE_AVATAR)
                                        {
                                            //Unsave Attached Trailer - No Vehicle Exists
                                            //Find the trailer id
                                            GtaVirtualVehicle trailerGvv = HelperMethodsRep.GetGtaVirtualVehicleFromVehicle(trailer, trailerOwner);
                                            //Unsave The Trailer -> Build Dependancy
                                            HelperMethodsRep.UnsaveAttachedTrailer(null, trailerGvv, trailerOwner);

                                            // T held and the trailer is mine:
                                            // UnsaveAttachedTrailer gets null for the truck, since
                                            // the truck has no saved record to look up.
                                            if (ENABLE_DISPLAY_BIG_MESSAGES == 1)
                                            {
                                                OPERATION_INFORMER.TypeOfOperation = OperationType.UnsaveTrailer;
                                                OPERATION_INFORMER.TrailerOwner = trailerOwner;
                                                UNSAVE_ACTION_PERFORMED = true;
                                            }
                                            else if (NOTIFICATIONS_ENABLED_AT_STARTUP == 1)
                                            {
                                                OPERATION_INFORMER.TypeOfOperation = OperationType.UnsaveTrailerNoBigMessage;
                                                OPERATION_INFORMER.VehicleOwner = trailerOwner;
                                                UNSAVE_ACTION_PERFORMED = true;
                                            }

                                            Wait(200);
                                            // Both trailer flags are cleared after the pause, and
                                            // IN_SAVED_VEHICLE is left untouched.
                                            UNSAVED_VEHICLE_SAVED_TRAILER = false;
                                            SAVED_VEHICLE_SAVED_TRAILER = false;
                                            DO_IT_ONCE = false;

                                            if (LOCATE_SAVED_VEHICLES)
                                            {
                                                HelperMethodsRep.RefreshBlips();
                                            }
                                        }

                                        //Push T Pressed, It's Not Mine
                                        else
                                        {
                                            // Another character's trailer is refused and its owner
                                            // is named.
                                            OPERATION_INFORMER.TypeOfOperation = OperationType.NoUnsaveOtherCharTrailer;
                                            OPERATION_INFORMER.TrailerOwner = trailerOwner;
                                            UNSAVE_ACTION_PERFORMED = true;
                                        }
                                    }
                                }

                                //if none of them isn't saved trailer
                                else if (vehicleOwner == null && trailerOwner == null)
                                {
                                    //Push T Not Pressed
                                    if (!T_PRESSED)
                                    {
                                        // Neither saved: the same error sound and notification
                                        // appear whether or not T is held.
                                        Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "ERROR", "HUD_FRONTEND_DEFAULT_SOUNDSET", true);
                                        HelperMethodsRep.DrawCustomNotification("CHAR_LS_CUSTOMS", "Only Saved Vehicles ", "Can Be Released", 5000);
                                    }

                                    //Push T Pressed
                                    else
                                    {
                                        Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "ERROR", "HUD_FRONTEND_DEFAULT_SOUNDSET", true);
                                        HelperMethodsRep.DrawCustomNotification("CHAR_LS_CUSTOMS", "Only Saved Vehicles ", "Can Be Released", 5000);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Log(ex);
                    }
                }
            }
            //Release T Key
            if (e.KeyCode == Keys.T)
            {
                // T_PRESSED is only cleared in this handler. While it is true, the save and unsave
                // blocks above take their T-held branches.
                T_PRESSED = false;
            }
            //Show Blips On The Minimap
            if (e.KeyCode == DISPLAY_SAVED_VEHICLES_ON_MINIMAP_KEY)
            {
                //Do just for the active avatar
                if (!ALL_CHARACTER_VEHICLES_MOD)
                {
                    //Toggle The Minimap Blips
                    LOCATE_SAVED_VEHICLES = !LOCATE_SAVED_VEHICLES;

                    // Active-avatar mode flips LOCATE_SAVED_VEHICLES first and then acts on the
                    // new value. Turning on removes every blip and then shows only
                    // ACTIVE_AVATAR's, and turning off removes all blips.
                    if (LOCATE_SAVED_VEHICLES)
                    {
                        //Try To Remove All The Blips First
                        HelperMethodsRep.RemoveAllBlips();
                        //Show Blips On The Map For The Active Avatar
                        HelperMethodsRep.ShowBlip(ACTIVE_AVATAR);
                    }
                    else
                    {
                        //Try To Remove All The Blips First
                        HelperMethodsRep.RemoveAllBlips();
                    }
                }
                //Do for all characters
                else
                {
                    // All-characters mode tests the old value and writes the new one after acting.
                    // Turning on calls ShowBlip for each character in SCRIPT_HEART with a
                    // non-empty VirtualVehiclesPerZoneAndID, without removing existing blips
                    // first.
                    if (!LOCATE_SAVED_VEHICLES)
                    {
                        foreach (GameAvatar character in SCRIPT_HEART.Values)
                        {
                            // For example, characters holding 3, 0 and 2 entries give two ShowBlip
                            // calls. A character with no stored vehicles is skipped.
                            if (character.VirtualVehiclesPerZoneAndID.Count != 0)
                            {
                                //Show Blips On The Map For Every Character
                                HelperMethodsRep.ShowBlip(character);
                            }

                        }
                        // The flag is set only after the loop, so the next press of this key takes
                        // the removal branch.
                        LOCATE_SAVED_VEHICLES = true;
                    }
                    else
                    {
                        //Try To Remove All The Blips First
                        HelperMethodsRep.RemoveAllBlips();
                        // Turning off removes every blip at once, not character by character, and
                        // then clears the flag.
                        LOCATE_SAVED_VEHICLES = false;
                    }
                }
            }
        }
    }
}
