/*
 * Drives the vehicle persistence script on each call: it maps gamepad combinations onto the save
 * and unsave keys, clears blips once, picks the active avatar from the character's name and keeps
 * the avatars' vehicle records in step with the player. Flags kept between calls turn game states
 * into one-shot transitions, so each entry, exit, mission end or character switch is handled once.
 * ALL_CHARACTER_VEHICLES_MOD chooses between two parallel paths: only ACTIVE_AVATAR's vehicles, or
 * ownership looked up with GetOwnerAvatar. Records parked in SWITCH_BOX during a switch are
 * restored afterwards, and the radio station and a position snapshot are kept last.
 */
#region Using directives
using GTA;
using GTA.Native;
using GTA.Math;
using NativeUI;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using System.Media;
#endregion

namespace GTA5_VEHICLES_PERSISTENCE
{
    public partial class MainScript : Script
    {
        /// <summary>
        /// Each call is one pass. Sections run top to bottom, and later ones read flags and avatar
        /// fields written by earlier ones in the same pass; for example, the ACTIVE_AVATAR chosen
        /// in the avatar block is used by all the switch, entry and exit handling below. The
        /// Script.Wait calls inside pause this pass for the given number of milliseconds before it
        /// continues, so any state read after a wait reflects the game after that pause.
        /// </summary>
        private void MainScript_Tick(object sender, EventArgs e)
        {
            // Fires once per press. The first control must be held while the second goes down, and
            // IS_CONTROL_JUST_PRESSED is true only when the press starts, so holding both controls
            // does not repeat the save.
            if (Function.Call<bool>(Hash.IS_CONTROL_PRESSED, 2, 69) && Function.Call<bool>(Hash.IS_CONTROL_JUST_PRESSED, 2, 73))
            {
                if (ENABLE_MOD_GAMEPAD_SUPPORT == 1)
                {
                    // A KeyEventArgs built from SAVE_VEHICLE_KEY is handed to raise_KeyUp, so the
                    // gamepad combination is processed as a key-up of the configured save key
                    // rather than by save code of its own. Only a setting of exactly 1 enables
                    // this; any other value takes the feedback branch instead.
                    raise_KeyUp(this, new KeyEventArgs(SAVE_VEHICLE_KEY));
                }
                else
                {
                    // With gamepad support off, the combination is still detected but only gives
                    // feedback: a frontend error sound, a notification background colour and a
                    // custom notification saying that the mod's gamepad support is disabled.
                    Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "ERROR", "HUD_FRONTEND_DEFAULT_SOUNDSET", 0);
                    Function.Call(Hash._SET_NOTIFICATION_BACKGROUND_COLOR, 6);
                    HelperMethodsRep.DrawCustomNotification("CHAR_SOCIAL_CLUB", "Mod's Gamepad", "Support Disabled...", 2500, 7, 0, false);
                }
            }

            // Same pattern as the save combination, with a different second control, routed to
            // UNSAVE_VEHICLE_KEY. Both checks run on every call, so if both second controls went
            // down on the same call, both keys would be raised in order, save first.
            if (Function.Call<bool>(Hash.IS_CONTROL_PRESSED, 2, 69) && Function.Call<bool>(Hash.IS_CONTROL_JUST_PRESSED, 2, 99))
            {
                if (ENABLE_MOD_GAMEPAD_SUPPORT == 1)
                {
                    raise_KeyUp(this, new KeyEventArgs(UNSAVE_VEHICLE_KEY));
                }
                else
                {
                    Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "ERROR", "HUD_FRONTEND_DEFAULT_SOUNDSET", 0);
                    Function.Call(Hash._SET_NOTIFICATION_BACKGROUND_COLOR, 6);
                    HelperMethodsRep.DrawCustomNotification("CHAR_SOCIAL_CLUB", "Mod's Gamepad", "Support Disabled...", 2500, 7, 0, false);
                }
            }

            // Runs only while _game_blips_reset is false. Every blip the game reports as active is
            // removed, not only those this script made, and the flag then keeps later calls from
            // doing it again.
            if (!_game_blips_reset)
            {
                foreach (Blip blip in World.GetActiveBlips())
                {
                    blip.Remove();
                }
                _game_blips_reset = true;
            }

            // A second one-shot clean-up, gated by CLEAN_BLIPS_AT_STARTUP rather than
            // _game_blips_reset, passes blip removal to RemoveAllBlips. Because the flag is set
            // true afterwards, a false value here means the clean-up has not run yet.
            if (!CLEAN_BLIPS_AT_STARTUP)
            {
                HelperMethodsRep.RemoveAllBlips();
                CLEAN_BLIPS_AT_STARTUP = true;
            }

            // The character name is read on each call. When it differs from the last name kept in
            // CharNameChange, DO_ONCE is cleared, so the avatar selection below runs once for the
            // new character and then stays idle until the name changes again.
            var charName = HelperMethodsRep.GetCharacterName(Game.Player.Character);
            if (CharNameChange != charName) { DO_ONCE = false; CharNameChange = charName; }

            if (!DO_ONCE)
            {
                // Matching is case-insensitive through ToLower. A name such as "Trevor" becomes
                // "trevor" and selects SCRIPT_HEART["TREVOR"], while any name outside the three
                // falls to the default and selects the "OTHERS" entry. Each case needs its key to
                // be present in SCRIPT_HEART, since the dictionary indexer throws for a missing
                // key. The chosen avatar object is updated in place with the live character and a
                // display name.
                switch (charName.ToLower())
                {
                    case "franklin":
                        ACTIVE_AVATAR = SCRIPT_HEART["FRANKLIN"];
                        // The avatar keeps a reference to the live character, which the exit
                        // handling later reads through ACTIVE_AVATAR.Character.CurrentVehicle and
                        // LastVehicle.
                        ACTIVE_AVATAR.Character = Game.Player.Character;
                        ACTIVE_AVATAR.Name = "Franklin";
                        // ActiveAvatarSet is consumed later in this same call by the clean-up
                        // block that removes other avatars' spawned vehicles when vehicles are
                        // kept per character.
                        ActiveAvatarSet = true;
                        break;
                    case "michael":
                        ACTIVE_AVATAR = SCRIPT_HEART["MICHAEL"];
                        ACTIVE_AVATAR.Character = Game.Player.Character;
                        ACTIVE_AVATAR.Name = "Michael";
                        ActiveAvatarSet = true;
                        break;
                    case "trevor":
                        ACTIVE_AVATAR = SCRIPT_HEART["TREVOR"];
                        ACTIVE_AVATAR.Character = Game.Player.Character;
                        ACTIVE_AVATAR.Name = "Trevor";
                        ActiveAvatarSet = true;
                        break;
                    default:
                        ACTIVE_AVATAR = SCRIPT_HEART["OTHERS"];
                        ACTIVE_AVATAR.Character = Game.Player.Character;
                        ACTIVE_AVATAR.Name = "Others";
                        ActiveAvatarSet = true;
                        break;
                }

                // RefreshBlips runs after ACTIVE_AVATAR has been reassigned above, and only when
                // saved vehicles are being located.
                if (LOCATE_SAVED_VEHICLES)
                {
                    HelperMethodsRep.RefreshBlips();
                }

                // Setting DO_ONCE stops the selection from repeating until the character name
                // changes again.
                DO_ONCE = true;
            }

            // One-shot step. If the active avatar has any stored records, the first record of the
            // first zone in the dictionary's enumeration order is spawned with VehicleReload and
            // deleted straight away, and the break stops after that first zone. UNFREEZE_RELOAD is
            // set even when there are no records, so later calls skip the step while the flag
            // stays true.
            if (!UNFREEZE_RELOAD)
            {
                if (ACTIVE_AVATAR.VirtualVehicles.Count > 0)
                {
                    foreach (var pair in ACTIVE_AVATAR.VirtualVehicles)
                    {
                        var loadedVeh = HelperMethodsRep.VehicleReload(ACTIVE_AVATAR.VirtualVehicles[pair.Key][0]);
                        // VehicleReload gives null for a model the game cannot create.
                        if (loadedVeh != null)
                        {
                            // IsPersistent is cleared before Delete, so the vehicle spawned here
                            // is removed on the same call that created it and is not left marked
                            // persistent.
                            loadedVeh.IsPersistent = false;
                            loadedVeh.Delete();
                        }
                        break;
                    }
                }

                UNFREEZE_RELOAD = true;
            }

            if (LOCATE_SAVED_VEHICLES && !BLIPS_ACTUALIZED)
            {
                if (!ALL_CHARACTER_VEHICLES_MOD)
                {
                    if (LOCATE_SAVED_VEHICLES)
                    {
                        HelperMethodsRep.RefreshBlips();
                    }
                    BLIPS_ACTUALIZED = true;
                }
                else
                {
                    if (LOCATE_SAVED_VEHICLES)
                    {
                        HelperMethodsRep.RefreshBlips();
                    }
                    BLIPS_ACTUALIZED = true;
                }
            }

            // Runs in the same call as an avatar change. In per-character mode, every avatar whose
            // Name differs from the active one loses its spawned vehicles: each record's
            // RelatedVehicle is deleted if present (the ?. skips a null reference), its ID is
            // dropped from ActiveVehicles (Dictionary.Remove returns false rather than throwing
            // for an absent ID), and InRange is set false. For example, switching to Michael
            // removes the spawned vehicles of Franklin, Trevor and Others, while their records
            // stay in VirtualVehiclesPerZoneAndID.
            if (ActiveAvatarSet)
            {
                if (!ALL_CHARACTER_VEHICLES_MOD)
                {
                    foreach (var avatar in SCRIPT_HEART.Values)
                    {
                        if (avatar.Name != ACTIVE_AVATAR.Name)
                        {
                            foreach (var veh in avatar.VirtualVehiclesPerZoneAndID.Values)
                            {
                                veh.RelatedVehicle?.Delete();
                                avatar.ActiveVehicles.Remove(veh.ID);
                                veh.InRange = false;
                            }
                        }
                    }
                }
                // The flag is lowered in all-character mode too, where nothing is deleted, so the
                // block fires once per avatar change.
                ActiveAvatarSet = false;
            }

            // During a mission, vehicles of the last-used saved model within 100 units of its
            // stored position are deleted, unless they are the saved vehicle itself or sit exactly
            // at the stored position. This runs only when at least two such vehicles exist, so a
            // single copy is never removed.
            if (Game.MissionFlag)
            {
                // Both flags are raised on every call made during a mission. In this method,
                // PAUSE_DUPLICATE_REMOVAL is lowered again only by the post-mission branch below
                // or when a character switch completes.
                WAS_IN_MISSION = true;
                PAUSE_DUPLICATE_REMOVAL = true;
                // The record used is the last saved vehicle of
                // LAST_AVATAR_WHOS_SAVED_VEHICLE_WAS_USED. If no such avatar has been recorded
                // yet, the null-conditional skips the whole lookup and veh is null. With an avatar
                // present, its LastUsedSaveVehicleID must be a key of VirtualVehiclesPerZoneAndID,
                // or the indexer throws.
                var avatar = LAST_AVATAR_WHOS_SAVED_VEHICLE_WAS_USED;
                var veh = avatar?.VirtualVehiclesPerZoneAndID[avatar.LastUsedSaveVehicleID];
                if (veh != null)
                {
                    var nearbyVehs = World.GetNearbyVehicles(new Vector3(veh.PositionX, veh.PositionY, veh.PositionZ), 100f, new Model(veh.ModelHash)).ToList();
                    if (nearbyVehs.Count >= 2)
                    {
                        foreach (var nearbyVeh in nearbyVehs)
                        {
                            // Exact Vector3 equality is used. Only the saved vehicle itself and a
                            // vehicle still at exactly the stored coordinates are kept.
                            if (nearbyVeh != veh.RelatedVehicle && nearbyVeh.Position != new Vector3(veh.PositionX, veh.PositionY, veh.PositionZ))
                            {
                                nearbyVeh.Delete();
                            }
                        }
                    }
                }
            }
            else
            {
                // After a mission, vehicles of the saved model within LOAD_DISTANCE of the player
                // are scanned. The first one that CheckForDuplicate matches against the stored
                // record, and that no avatar owns, is adopted in the record's place. Records
                // linked to a trailer, meaning HasTrailer is set with a nonzero TrailerID, are
                // left alone.
                if (WAS_IN_MISSION)
                {
                    var avatar = LAST_AVATAR_WHOS_SAVED_VEHICLE_WAS_USED;
                    var veh = avatar?.VirtualVehiclesPerZoneAndID[avatar.LastUsedSaveVehicleID];
                    if (veh != null)
                    {
                        if (!veh.HasTrailer || veh.TrailerID == 0)
                        {
                            var nearbyVehs = World.GetNearbyVehicles(Game.Player.Character.Position, LOAD_DISTANCE, new Model(veh.ModelHash)).ToList();
                            if (nearbyVehs.Count > 0)
                            {
                                foreach (var nearbyVeh in nearbyVehs)
                                {
                                    // Two conditions must hold. CheckForDuplicate must accept the
                                    // candidate's compare snapshot against the stored record, and
                                    // GetOwnerAvatar must return null, so a vehicle already bound
                                    // to some avatar is never taken over.
                                    if (HelperMethodsRep.CheckForDuplicate(veh, nearbyVeh.ToGtaVirtualVehicleForCompare()) && HelperMethodsRep.GetOwnerAvatar(nearbyVeh) == null)
                                    {
                                        // ToGtaVirtualVehicle builds the replacement record from
                                        // the live vehicle under the old ID, so anything keyed by
                                        // that ID keeps resolving. The live vehicle, InRange and
                                        // player occupancy are filled in at once.
                                        var regoVeh = nearbyVeh.ToGtaVirtualVehicle(veh.ID);
                                        regoVeh.RelatedVehicle = nearbyVeh;
                                        regoVeh.InRange = true;
                                        regoVeh.InRelatedVehicle = Game.Player.Character.IsInVehicle(nearbyVeh);
                                        // The old record leaves the list of its SaveZone, which
                                        // must still be a key of VirtualVehicles or the indexer
                                        // throws. The new record is filed under ACTIVE_ZONE, and
                                        // that list is created first when the avatar has none.
                                        avatar.VirtualVehicles[veh.SaveZone].Remove(veh);
                                        if (!avatar.VirtualVehicles.ContainsKey(ACTIVE_ZONE))
                                        {
                                            avatar.VirtualVehicles.Add(ACTIVE_ZONE, new List<GtaVirtualVehicle>());
                                            avatar.VirtualVehicles[ACTIVE_ZONE].Add(regoVeh);
                                        }
                                        else
                                        {
                                            avatar.VirtualVehicles[ACTIVE_ZONE].Add(regoVeh);
                                        }
                                        // Remove comes before Add because Dictionary.Add throws on
                                        // an existing key; the same ID is re-added with the new
                                        // record. ActiveVehicles is updated the same way, so it
                                        // points at the adopted vehicle.
                                        avatar.VirtualVehiclesPerZoneAndID.Remove(veh.ID);
                                        avatar.VirtualVehiclesPerZoneAndID.Add(regoVeh.ID, regoVeh);
                                        avatar.ActiveVehicles.Remove(veh.ID);
                                        avatar.ActiveVehicles.Add(regoVeh.ID, nearbyVeh);
                                        // If locating was off, it is switched on and ShowBlip is
                                        // called for ACTIVE_AVATAR; if it was already on,
                                        // RefreshBlips runs instead. Either way, the adopted
                                        // vehicle then gets a blip of its own below.
                                        if (!LOCATE_SAVED_VEHICLES)
                                        {
                                            LOCATE_SAVED_VEHICLES = true;
                                            HelperMethodsRep.ShowBlip(ACTIVE_AVATAR);
                                        }
                                        else
                                        {
                                            HelperMethodsRep.RefreshBlips();
                                        }
                                        // The extra blip uses the personal-vehicle sprite,
                                        // flashes, shows a route and is kept in MOD_BLIPS. Its
                                        // colour comes from a fixed setting in per-character mode
                                        // and from the last-used avatar's LastUsedVehicleBlipColor
                                        // in all-character mode. The break ends the scan at the
                                        // first adopted vehicle.
                                        var blip = nearbyVeh.AddBlip();
                                        blip.Sprite = BlipSprite.PersonalVehicleCar;

                                        if (!ALL_CHARACTER_VEHICLES_MOD)
                                        {
                                            Function.Call(Hash.SET_BLIP_COLOUR, (InputArgument)blip, ACTIVE_CHARACTER_VEHICLES_ONLY_ACTIVE_AND_LAST_USED_SAVED_VEHICLE_BLIP_COLOR);
                                        }
                                        else
                                        {
                                            Function.Call(Hash.SET_BLIP_COLOUR, (InputArgument)blip, LAST_AVATAR_WHOS_SAVED_VEHICLE_WAS_USED.LastUsedVehicleBlipColor);
                                        }
                                        
                                        blip.IsFlashing = true;
                                        blip.ShowRoute = true;
                                        MOD_BLIPS.Add(blip);
                                        break;
                                    }
                                }
                            }
                        }
                        // Lowered on every non-mission call where the record resolves, even when
                        // nothing was adopted.
                        PAUSE_DUPLICATE_REMOVAL = false;
                    }
                }
            }

            // Per-character switch handling. While the game reports a player switch in progress,
            // the first such call captures the vehicle and trailer in use into SWITCH_BOX under
            // the active avatar's name. On a later non-switching call where an avatar with that
            // same name is active, the entry is consumed to rebind or respawn them.
            if (!ALL_CHARACTER_VEHICLES_MOD)
            {
                if (Function.Call<bool>(Hash.IS_PLAYER_SWITCH_IN_PROGRESS))
                {
                    // Every switching call raises PAUSE_DUPLICATE_REMOVAL and ends by forcing
                    // UPDATE_SAVED_VEHICLES_POSITIONS to 0. The value it held is saved once in
                    // UPDATE_VEHICLE_STATE_AT_SWITH and written back after the switch; for
                    // example, a setting of 1 reads 0 for the whole switch and 1 again afterwards.
                    PAUSE_DUPLICATE_REMOVAL = true;
                    if (!DO_ONCE_CS)
                    {
                        // The trailer and occupancy flags are cleared, so no entry or exit state
                        // from before the switch is acted on after it; any exit write-back that
                        // was still pending is dropped.
                        UPDATE_VEHICLE_STATE_AT_SWITH = UPDATE_SAVED_VEHICLES_POSITIONS;
                        UNSAVED_VEHICLE_SAVED_TRAILER = false;
                        SAVED_VEHICLE_SAVED_TRAILER = false;
                        SAVED_VEHICLE_UNSAVE_TRAILER = false;
                        IN_SAVED_VEHICLE = false;
                        // Capture cases, all stored under the active avatar's name. A saved
                        // vehicle alone is stored with a null trailer. A saved vehicle with a
                        // saved trailer stores both records. A saved vehicle with an unsaved
                        // trailer stores a snapshot of the trailer with ID 0. An unsaved vehicle
                        // towing a saved trailer stores a snapshot of the vehicle with ID 0. An
                        // unsaved vehicle without a saved trailer stores nothing.
                        if (Game.Player.Character.IsInVehicle())
                        {
                            if (ACTIVE_AVATAR.ActiveVehicles.ContainsValue(Game.Player.Character.CurrentVehicle))
                            {
                                if (Function.Call<bool>(Hash.IS_VEHICLE_ATTACHED_TO_TRAILER, Game.Player.Character.CurrentVehicle))
                                {
                                    var TrailerVehicle = HelperMethodsRep.GetTrailer(Game.Player.Character.CurrentVehicle);
                                    if (ACTIVE_AVATAR.ActiveVehicles.ContainsValue(TrailerVehicle))
                                    {
                                        // Joins the avatar's live vehicles with its records on ID.
                                        // The ActiveVehicles pair whose value is the current
                                        // vehicle gives the ID, and the record under that key is
                                        // selected. First throws on an empty join, so the ID found
                                        // must also be a key of VirtualVehiclesPerZoneAndID.
                                        var trucker = from kvp in ACTIVE_AVATAR.ActiveVehicles
                                                      from gvp in ACTIVE_AVATAR.VirtualVehiclesPerZoneAndID
                                                      where kvp.Value == (Game.Player.Character.CurrentVehicle)
                                                      where gvp.Key == kvp.Key
                                                      select gvp.Value;

                                        var trailer = from tkvp in ACTIVE_AVATAR.ActiveVehicles
                                                      from tgvp in ACTIVE_AVATAR.VirtualVehiclesPerZoneAndID
                                                      where tkvp.Value == (TrailerVehicle)
                                                      where tgvp.Key == tkvp.Key
                                                      select tgvp.Value;

                                        var oTruckerGVV = trucker.First();
                                        var oTrailerGVV = trailer.First();

                                        // Only the first capture per avatar name is kept. A
                                        // leftover entry that was never consumed blocks a new one,
                                        // since Add would throw on the duplicate key.
                                        if (!SWITCH_BOX.ContainsKey(ACTIVE_AVATAR.Name))
                                        {
                                            // The pair holds the vehicle record as Key and, as
                                            // Value, the trailer record, an unsaved trailer
                                            // snapshot or null. The restore chooses its branch by
                                            // whether Value is null.
                                            SWITCH_BOX.Add(ACTIVE_AVATAR.Name, new KeyValuePair<GtaVirtualVehicle, GtaVirtualVehicle>(oTruckerGVV, oTrailerGVV));
                                        }
                                    }
                                    else
                                    {
                                        var trucker = from kvp in ACTIVE_AVATAR.ActiveVehicles
                                                      from gvp in ACTIVE_AVATAR.VirtualVehiclesPerZoneAndID
                                                      where kvp.Value == (Game.Player.Character.CurrentVehicle)
                                                      where gvp.Key == kvp.Key
                                                      select gvp.Value;


                                        // An unsaved trailer has no record, so a fresh snapshot is
                                        // taken from the live trailer with ID 0. ID 0 fails the
                                        // later VirtualVehiclesPerZoneAndID lookups unless a
                                        // record is stored under that key, which sends the restore
                                        // down its saved-truck, unsaved-trailer branch.
                                        var unsavedTrailer = VehicleExtensions.ToGtaVirtualVehicle(TrailerVehicle, 0);
                                        var oTruckerGVV = trucker.First();

                                        if (!SWITCH_BOX.ContainsKey(ACTIVE_AVATAR.Name))
                                        {
                                            SWITCH_BOX.Add(ACTIVE_AVATAR.Name, new KeyValuePair<GtaVirtualVehicle, GtaVirtualVehicle>(oTruckerGVV, unsavedTrailer));
                                        }
                                    }
                                }
                                else
                                {
                                    var trucker = from kvp in ACTIVE_AVATAR.ActiveVehicles
                                                  from gvp in ACTIVE_AVATAR.VirtualVehiclesPerZoneAndID
                                                  where kvp.Value == (Game.Player.Character.CurrentVehicle)
                                                  where gvp.Key == kvp.Key
                                                  select gvp.Value;

                                    var oTruckerGVV = trucker.First();

                                    if (!SWITCH_BOX.ContainsKey(ACTIVE_AVATAR.Name))
                                    {
                                        SWITCH_BOX.Add(ACTIVE_AVATAR.Name, new KeyValuePair<GtaVirtualVehicle, GtaVirtualVehicle>(oTruckerGVV, null));
                                    }
                                }
                            }
                            else if (Function.Call<bool>(Hash.IS_VEHICLE_ATTACHED_TO_TRAILER, Game.Player.Character.CurrentVehicle))
                            {
                                var TrailerVehicle = HelperMethodsRep.GetTrailer(Game.Player.Character.CurrentVehicle);
                                if (ACTIVE_AVATAR.ActiveVehicles.ContainsValue(TrailerVehicle))
                                {
                                    var trailer = from tkvp in ACTIVE_AVATAR.ActiveVehicles
                                                  from tgvp in ACTIVE_AVATAR.VirtualVehiclesPerZoneAndID
                                                  where tkvp.Value == (TrailerVehicle)
                                                  where tgvp.Key == tkvp.Key
                                                  select tgvp.Value;
                                    // The truck is unsaved here, so it is captured as a snapshot
                                    // with ID 0 next to the trailer's stored record.
                                    var unsavedTrucker = VehicleExtensions.ToGtaVirtualVehicle(Game.Player.Character.CurrentVehicle, 0);
                                    var oTrailerGVV = trailer.First();

                                    if (!SWITCH_BOX.ContainsKey(ACTIVE_AVATAR.Name))
                                    {
                                        SWITCH_BOX.Add(ACTIVE_AVATAR.Name, new KeyValuePair<GtaVirtualVehicle, GtaVirtualVehicle>(unsavedTrucker, oTrailerGVV));
                                    }
                                }
                            }
                        }

                        // DO_ONCE_CS limits capture to the first switching call. It also tells the
                        // code after the switch that a switch took place, so the saved setting is
                        // put back once.
                        DO_ONCE_CS = true;
                    }
                    UPDATE_SAVED_VEHICLES_POSITIONS = 0;
                }
                else
                {
                    // After the switch, a pending entry for the now-active avatar's name re-arms
                    // DO_ONCE_AFTER_9, so the restore runs on this call. Entries left by other
                    // avatars wait until an avatar with their name is active again.
                    if (SWITCH_BOX.ContainsKey(ACTIVE_AVATAR.Name))
                    {
                        DO_ONCE_AFTER_9 = false;
                    }

                    // The restore runs at most once per arming and ends by setting
                    // DO_ONCE_AFTER_9. A found entry is removed whether or not the vehicle
                    // matched, so a failed match is not retried.
                    if (!DO_ONCE_AFTER_9)
                    {
                        // If the player already sits in a vehicle, the stored record is rebound to
                        // it rather than spawning a new one. This happens only when
                        // CheckForDuplicate accepts the vehicle's compare snapshot against the
                        // stored Key.
                        if (Game.Player.Character.IsInVehicle())
                        {
                            if (SWITCH_BOX.ContainsKey(ACTIVE_AVATAR.Name))
                            {
                                if (SWITCH_BOX[ACTIVE_AVATAR.Name].Value == null)
                                {
                                    if (HelperMethodsRep.CheckForDuplicate(Game.Player.Character.CurrentVehicle.ToGtaVirtualVehicleForCompare(), SWITCH_BOX[ACTIVE_AVATAR.Name].Key))
                                    {
                                        // Rebinding updates the record's RelatedVehicle, the
                                        // avatar's ActiveVehicles entry, LastUsedSaveVehicleID and
                                        // the per-ID record, then takes the record out of its zone
                                        // list. The query matches by ID, and Single throws if that
                                        // zone list holds more than one record with the same ID.
                                        var regoVirVeh = SWITCH_BOX[ACTIVE_AVATAR.Name].Key;
                                        regoVirVeh.RelatedVehicle = Game.Player.Character.CurrentVehicle;
                                        ACTIVE_AVATAR.ActiveVehicles[regoVirVeh.ID] = Game.Player.Character.CurrentVehicle;
                                        ACTIVE_AVATAR.LastUsedSaveVehicleID = regoVirVeh.ID;
                                        ACTIVE_AVATAR.VirtualVehiclesPerZoneAndID[regoVirVeh.ID] = regoVirVeh;
                                        var gvvVeh = from g in ACTIVE_AVATAR.VirtualVehicles[regoVirVeh.SaveZone] where g.ID == regoVirVeh.ID select g;
                                        if (gvvVeh.Any())
                                        {
                                            ACTIVE_AVATAR.VirtualVehicles[regoVirVeh.SaveZone].Remove(gvvVeh.Single());
                                        }
                                        // For helicopters, planes and boats, the stored colours
                                        // and livery are written back onto the live vehicle.
                                        // Enum.Parse needs PrimaryColor and SecondaryColor to hold
                                        // VehicleColor member names and throws otherwise; the
                                        // custom colours go through ColorFromARGB.
                                        if (Game.Player.Character.CurrentVehicle.ClassType == VehicleClass.Helicopters || Game.Player.Character.CurrentVehicle.ClassType == VehicleClass.Planes || Game.Player.Character.CurrentVehicle.ClassType == VehicleClass.Boats)
                                        {
                                            Game.Player.Character.CurrentVehicle.PrimaryColor = (VehicleColor)Enum.Parse(typeof(VehicleColor), regoVirVeh.PrimaryColor);
                                            Game.Player.Character.CurrentVehicle.SecondaryColor = (VehicleColor)Enum.Parse(typeof(VehicleColor), regoVirVeh.SecondaryColor);
                                            Game.Player.Character.CurrentVehicle.CustomPrimaryColor = HelperMethodsRep.ColorFromARGB(regoVirVeh.CustomPrimaryColor);
                                            Game.Player.Character.CurrentVehicle.CustomSecondaryColor = HelperMethodsRep.ColorFromARGB(regoVirVeh.CustomSecondaryColor);
                                            Game.Player.Character.CurrentVehicle.Livery = regoVirVeh.Livery;
                                        }
                                        // Clearing DO_IT_ONCE makes the entry handling further
                                        // down this same call treat the vehicle as just entered,
                                        // so notices, LastUsedSaveVehicleID and trailer links are
                                        // set up as for a normal entry. The pass then pauses for
                                        // 100 ms.
                                        DO_IT_ONCE = false;
                                        Script.Wait(100);
                                    }
                                }
                                else
                                {
                                    // With a trailer stored, the truck is matched first. The
                                    // branches below cover three cases: saved truck with saved
                                    // trailer, saved truck with an unsaved trailer snapshot, and
                                    // unsaved truck snapshot with a saved trailer. The case is
                                    // chosen by whether each record's ID is a key of
                                    // VirtualVehiclesPerZoneAndID.
                                    if (HelperMethodsRep.CheckForDuplicate(Game.Player.Character.CurrentVehicle.ToGtaVirtualVehicleForCompare(), SWITCH_BOX[ACTIVE_AVATAR.Name].Key))
                                    {
                                        var regoVirTruck = SWITCH_BOX[ACTIVE_AVATAR.Name].Key;
                                        var regoVirTrail = SWITCH_BOX[ACTIVE_AVATAR.Name].Value;

                                        if (ACTIVE_AVATAR.VirtualVehiclesPerZoneAndID.ContainsKey(regoVirTruck.ID))
                                        {
                                            if (ACTIVE_AVATAR.VirtualVehiclesPerZoneAndID.ContainsKey(regoVirTrail.ID))
                                            {
                                                // The trailer is spawned from its record rather than
                                                // reused. The truck is unlocked while the trailer is
                                                // reloaded and attached, and its saved LockStatus is
                                                // put back right after, so the player's lock state
                                                // is kept.
                                                regoVirTruck.RelatedVehicle = Game.Player.Character.CurrentVehicle;
                                                var savedLockStatus = Game.Player.Character.CurrentVehicle.LockStatus;
                                                Game.Player.Character.CurrentVehicle.LockStatus = VehicleLockStatus.Unlocked;
                                                Vector3 behindTruck = Function.Call<Vector3>(Hash.GET_OFFSET_FROM_ENTITY_IN_WORLD_COORDS, Game.Player.Character.CurrentVehicle, 0.00f, -3.00f, 0.00f);
                                                regoVirTrail.PositionX = behindTruck.X;
                                                // The trailer record is moved 3 units behind the
                                                // truck, along its heading, with the truck's heading.
                                                regoVirTrail.PositionY = behindTruck.Y;
                                                // Z comes from the truck's own position rather than
                                                // from the offset point.
                                                regoVirTrail.PositionZ = Game.Player.Character.CurrentVehicle.Position.Z;
                                                regoVirTrail.Heading = Game.Player.Character.CurrentVehicle.Heading;
                                                // VehicleReload spawns the trailer from the edited
                                                // record, so the record's coordinates must be set
                                                // before this call; ATTACH_VEHICLE_TO_TRAILER then
                                                // couples the new trailer to the truck.
                                                Vehicle regoTrail = HelperMethodsRep.VehicleReload(regoVirTrail);
                                                Function.Call(Hash.ATTACH_VEHICLE_TO_TRAILER, Game.Player.Character.CurrentVehicle, regoTrail, 2.0f);
                                                Game.Player.Character.CurrentVehicle.LockStatus = savedLockStatus;
                                                regoVirTrail.RelatedVehicle = regoTrail;
                                                // Bookkeeping for both records: ActiveVehicles
                                                // points each ID at its live entity, both last-used
                                                // IDs are updated and both records leave their zone
                                                // lists. ATTACHED_TO_TRAILER is set so the entry
                                                // handling below takes its trailer branch, and
                                                // clearing DO_IT_ONCE makes that branch run on this
                                                // call.
                                                ACTIVE_AVATAR.ActiveVehicles[regoVirTruck.ID] = Game.Player.Character.CurrentVehicle;
                                                ACTIVE_AVATAR.LastUsedSaveVehicleID = regoVirTruck.ID;
                                                ACTIVE_AVATAR.VirtualVehiclesPerZoneAndID[regoVirTruck.ID] = regoVirTruck;
                                                // The truck's zone list is used without a
                                                // ContainsKey check, so the truck's SaveZone must be
                                                // a key of VirtualVehicles.
                                                ACTIVE_AVATAR.VirtualVehicles[regoVirTruck.SaveZone].Remove(regoVirTruck);
                                                ACTIVE_AVATAR.ActiveVehicles[regoVirTrail.ID] = regoTrail;
                                                ACTIVE_AVATAR.LastUsedTrailerID = regoVirTrail.ID;
                                                ACTIVE_AVATAR.VirtualVehiclesPerZoneAndID[regoVirTrail.ID] = regoVirTrail;
                                                if (ACTIVE_AVATAR.VirtualVehicles.ContainsKey(regoVirTrail.SaveZone))
                                                {
                                                    ACTIVE_AVATAR.VirtualVehicles[regoVirTrail.SaveZone].Remove(regoVirTrail);
                                                }
                                                ATTACHED_TO_TRAILER = true;
                                                DO_IT_ONCE = false;
                                                Script.Wait(100);
                                            }
                                            else
                                            {
                                                // Saved truck, unsaved trailer. The truck is rebound
                                                // as in the single-vehicle case, and the trailer is
                                                // respawned from its snapshot and attached. Because
                                                // the trailer has no record, it is not entered in
                                                // ActiveVehicles or in the per-ID dictionary.
                                                regoVirTruck.RelatedVehicle = Game.Player.Character.CurrentVehicle;
                                                ACTIVE_AVATAR.ActiveVehicles[regoVirTruck.ID] = Game.Player.Character.CurrentVehicle;
                                                ACTIVE_AVATAR.LastUsedSaveVehicleID = regoVirTruck.ID;
                                                ACTIVE_AVATAR.VirtualVehiclesPerZoneAndID[regoVirTruck.ID] = regoVirTruck;
                                                if (ACTIVE_AVATAR.VirtualVehicles.ContainsKey(regoVirTruck.SaveZone))
                                                {
                                                    ACTIVE_AVATAR.VirtualVehicles[regoVirTruck.SaveZone].Remove(regoVirTruck);
                                                }

                                                var savedLockStatus = Game.Player.Character.CurrentVehicle.LockStatus;
                                                Game.Player.Character.CurrentVehicle.LockStatus = VehicleLockStatus.Unlocked;
                                                Vector3 behindTruck = Function.Call<Vector3>(Hash.GET_OFFSET_FROM_ENTITY_IN_WORLD_COORDS, Game.Player.Character.CurrentVehicle, 0.00f, -3.00f, 0.00f);
                                                regoVirTrail.PositionX = behindTruck.X;
                                                regoVirTrail.PositionY = behindTruck.Y;
                                                regoVirTrail.PositionZ = Game.Player.Character.CurrentVehicle.Position.Z;
                                                regoVirTrail.Heading = Game.Player.Character.CurrentVehicle.Heading;
                                                Vehicle regoTrail = HelperMethodsRep.VehicleReload(regoVirTrail);
                                                Function.Call(Hash.ATTACH_VEHICLE_TO_TRAILER, Game.Player.Character.CurrentVehicle, regoTrail, 2.0f);
                                                Game.Player.Character.CurrentVehicle.LockStatus = savedLockStatus;
                                                regoVirTrail.RelatedVehicle = regoTrail;
                                                ATTACHED_TO_TRAILER = true;
                                                DO_IT_ONCE = false;
                                            }
                                        }
                                        else
                                        {
                                            // Unsaved truck towing a saved trailer. Only the
                                            // trailer is respawned, attached and recorded.
                                            // UNSAVED_VEHICLE_SAVED_TRAILER marks this state for
                                            // the exit handling.
                                            if (ACTIVE_AVATAR.VirtualVehiclesPerZoneAndID.ContainsKey(regoVirTrail.ID))
                                            {
                                                var savedLockStatus = Game.Player.Character.CurrentVehicle.LockStatus;
                                                Game.Player.Character.CurrentVehicle.LockStatus = VehicleLockStatus.Unlocked;
                                                Vector3 behindTruck = Function.Call<Vector3>(Hash.GET_OFFSET_FROM_ENTITY_IN_WORLD_COORDS, Game.Player.Character.CurrentVehicle, 0.00f, -3.00f, 0.00f);
                                                regoVirTrail.PositionX = behindTruck.X;
                                                regoVirTrail.PositionY = behindTruck.Y;
                                                regoVirTrail.PositionZ = Game.Player.Character.CurrentVehicle.Position.Z;
                                                regoVirTrail.Heading = Game.Player.Character.CurrentVehicle.Heading;
                                                Vehicle regoTrail = HelperMethodsRep.VehicleReload(regoVirTrail);
                                                Function.Call(Hash.ATTACH_VEHICLE_TO_TRAILER, Game.Player.Character.CurrentVehicle, regoTrail, 2.0f);
                                                Game.Player.Character.CurrentVehicle.LockStatus = savedLockStatus;
                                                if (!ACTIVE_AVATAR.ActiveVehicles.ContainsKey(regoVirTrail.ID))
                                                {
                                                    ACTIVE_AVATAR.ActiveVehicles.Add(regoVirTrail.ID, regoTrail);
                                                }
                                                else
                                                {
                                                    ACTIVE_AVATAR.ActiveVehicles[regoVirTrail.ID] = regoTrail;
                                                }
                                                regoVirTrail.RelatedVehicle = regoTrail;
                                                regoVirTrail.InRange = true;
                                                ACTIVE_AVATAR.VirtualVehiclesPerZoneAndID[regoVirTrail.ID] = regoVirTrail;
                                                if (ACTIVE_AVATAR.VirtualVehicles.ContainsKey(regoVirTrail.SaveZone))
                                                {
                                                    ACTIVE_AVATAR.VirtualVehicles[regoVirTrail.SaveZone].Remove(regoVirTrail);
                                                }
                                                UNSAVED_VEHICLE_SAVED_TRAILER = true;
                                                DO_IT_ONCE = false;
                                            }
                                        }
                                    }
                                }
                                // The entry is consumed after any in-vehicle restore attempt, and
                                // the current radio station is recorded in ACTIVE_RADIO_STATION.
                                SWITCH_BOX.Remove(ACTIVE_AVATAR.Name);
                                ACTIVE_RADIO_STATION = Game.RadioStation.ToString();
                            }
                        }
                        else
                        {
                            // On foot, a stored single vehicle is respawned beside the player
                            // instead. VehicleReload creates it, SET_ENTITY_COORDS moves it to the
                            // next sidewalk position found from the player, and GetParkingHeading
                            // gives its heading.
                            if (SWITCH_BOX.ContainsKey(ACTIVE_AVATAR.Name))
                            {
                                if (SWITCH_BOX[ACTIVE_AVATAR.Name].Value == null)
                                {
                                    var regoVirDe = SWITCH_BOX[ACTIVE_AVATAR.Name].Key;
                                    if (regoVirDe != null)
                                    {
                                        var regoVeh = HelperMethodsRep.VehicleReload(regoVirDe);
                                        var regoPos = World.GetNextPositionOnSidewalk(Game.Player.Character.Position);
                                        Function.Call(Hash.SET_ENTITY_COORDS, regoVeh, regoPos.X, regoPos.Y, regoPos.Z, 0.5f, 0.5f, 0.5f, false);
                                        regoVeh.Heading = HelperMethodsRep.GetParkingHeading();
                                        // The record's stored position is overwritten with the
                                        // sidewalk point. The record then moves from the list of
                                        // its old SaveZone to the ACTIVE_ZONE list, which is
                                        // created when the avatar has none.
                                        regoVirDe.PositionX = regoPos.X;
                                        regoVirDe.PositionY = regoPos.Y;
                                        regoVirDe.PositionZ = regoPos.Z;
                                        regoVirDe.Heading = regoPos.ToHeading();
                                        regoVirDe.RelatedVehicle = regoVeh;
                                        regoVirDe.InRange = true;
                                        // ActiveVehicles and LastUsedSaveVehicleID now point at
                                        // the respawned vehicle. VirtualVehiclesPerZoneAndID is
                                        // written with Add or with the indexer, depending on
                                        // whether the ID is already present, because Add throws on
                                        // an existing key.
                                        ACTIVE_AVATAR.ActiveVehicles[regoVirDe.ID] = regoVeh;
                                        ACTIVE_AVATAR.LastUsedSaveVehicleID = regoVirDe.ID;
                                        ACTIVE_AVATAR.VirtualVehicles[regoVirDe.SaveZone].Remove(regoVirDe);
                                        if (!ACTIVE_AVATAR.VirtualVehicles.ContainsKey(ACTIVE_ZONE))
                                        {
                                            var regolista = new List<GtaVirtualVehicle>();
                                            regolista.Add(regoVirDe);
                                            ACTIVE_AVATAR.VirtualVehicles.Add(ACTIVE_ZONE, regolista);
                                        }
                                        else
                                        {
                                            ACTIVE_AVATAR.VirtualVehicles[ACTIVE_ZONE].Add(regoVirDe);
                                        }
                                        if (!ACTIVE_AVATAR.VirtualVehiclesPerZoneAndID.ContainsKey(regoVirDe.ID))
                                        {
                                            ACTIVE_AVATAR.VirtualVehiclesPerZoneAndID.Add(regoVirDe.ID, regoVirDe);
                                        }
                                        else
                                        {
                                            ACTIVE_AVATAR.VirtualVehiclesPerZoneAndID[regoVirDe.ID] = regoVirDe;
                                        }
                                        if (regoVeh.ClassType == VehicleClass.Helicopters || regoVeh.ClassType == VehicleClass.Planes || regoVeh.ClassType == VehicleClass.Boats)
                                        {
                                            regoVeh.PrimaryColor = (VehicleColor)Enum.Parse(typeof(VehicleColor), regoVirDe.PrimaryColor);
                                            regoVeh.SecondaryColor = (VehicleColor)Enum.Parse(typeof(VehicleColor), regoVirDe.SecondaryColor);
                                            regoVeh.CustomPrimaryColor = HelperMethodsRep.ColorFromARGB(regoVirDe.CustomPrimaryColor);
                                            regoVeh.CustomSecondaryColor = HelperMethodsRep.ColorFromARGB(regoVirDe.CustomSecondaryColor);
                                            regoVeh.Livery = regoVirDe.Livery;
                                        }
                                    }
                                    // The pass then pauses for 100 ms and refreshes blips when
                                    // locating is on.
                                    DO_IT_ONCE = false;
                                    Script.Wait(100);
                                    if (LOCATE_SAVED_VEHICLES)
                                    {
                                        HelperMethodsRep.RefreshBlips();
                                    }
                                }
                                SWITCH_BOX.Remove(ACTIVE_AVATAR.Name);
                                ACTIVE_RADIO_STATION = Game.RadioStation.ToString();
                            }

                            if (SWITCH_BOX.ContainsKey(ACTIVE_AVATAR.Name))
                            {
                                if (SWITCH_BOX[ACTIVE_AVATAR.Name].Value != null)
                                {
                                    var regoVirTruck = SWITCH_BOX[ACTIVE_AVATAR.Name].Key;
                                    var regoVirTrail = SWITCH_BOX[ACTIVE_AVATAR.Name].Value;
                                    if (ACTIVE_AVATAR.VirtualVehiclesPerZoneAndID.ContainsKey(regoVirTruck.ID) && ACTIVE_AVATAR.VirtualVehiclesPerZoneAndID.ContainsKey(regoVirTrail.ID))
                                    {
                                        Vehicle regoTruck = HelperMethodsRep.VehicleReload(regoVirTruck);
                                        float regoHead = HelperMethodsRep.GetParkingHeading();
                                        Vector3 regoPos = World.GetNextPositionOnSidewalk(Game.Player.Character.Position);
                                        Function.Call(Hash.SET_ENTITY_COORDS, regoTruck, regoPos.X, regoPos.Y, regoPos.Z, 0.5f, 0.5f, 0.5f, false);
                                        regoTruck.Heading = regoHead;
                                        Vehicle regoTrail = HelperMethodsRep.VehicleReload(regoVirTrail);
                                        Function.Call(Hash.SET_ENTITY_COORDS, regoTrail, regoPos.X, regoPos.Y, regoPos.Z, 0.5f, 0.5f, 0.5f, false);
                                        regoTrail.Heading = regoHead;
                                        Function.Call(Hash.ATTACH_VEHICLE_TO_TRAILER, regoTruck, regoTrail, 5f);
                                        regoVirTrail.RelatedVehicle = regoTrail;
                                        regoVirTruck.RelatedVehicle = regoTruck;
                                        regoVirTruck.InRange = true;
                                        regoVirTrail.InRange = true;
                                        ACTIVE_AVATAR.ActiveVehicles[regoVirTruck.ID] = regoTruck;
                                        ACTIVE_AVATAR.LastUsedSaveVehicleID = regoVirTruck.ID;
                                        ACTIVE_AVATAR.VirtualVehiclesPerZoneAndID[regoVirTruck.ID] = regoVirTruck;
                                        ACTIVE_AVATAR.VirtualVehicles[regoVirTruck.SaveZone].Remove(regoVirTruck);
                                        ACTIVE_AVATAR.ActiveVehicles[regoVirTrail.ID] = regoTrail;
                                        ACTIVE_AVATAR.LastUsedTrailerID = regoVirTrail.ID;
                                        ACTIVE_AVATAR.VirtualVehiclesPerZoneAndID[regoVirTrail.ID] = regoVirTrail;
                                        if (ACTIVE_AVATAR.VirtualVehicles.ContainsKey(regoVirTrail.SaveZone))
                                        {
                                            ACTIVE_AVATAR.VirtualVehicles[regoVirTrail.SaveZone].Remove(regoVirTrail);
                                        }
                                        ATTACHED_TO_TRAILER = true;
                                        DO_IT_ONCE = false;
                                        Script.Wait(100);
                                    }
                                }
                                SWITCH_BOX.Remove(ACTIVE_AVATAR.Name);
                                ACTIVE_RADIO_STATION = Game.RadioStation.ToString();
                            }
                        }

                        // Set after any restore attempt, so the block waits until a new SWITCH_BOX
                        // entry for the active name re-arms it.
                        DO_ONCE_AFTER_9 = true;
                    }

                    // Runs on the first non-switching call after a switch. After a 200 ms pause,
                    // the saved UPDATE_SAVED_VEHICLES_POSITIONS value is put back,
                    // PAUSE_DUPLICATE_REMOVAL is lowered and DO_ONCE_CS is reset so the next
                    // switch is captured. This comes after the restore block, so the restore runs
                    // while the setting still reads 0, whereas the entry handling further down
                    // already sees the restored value.
                    if (DO_ONCE_CS)
                    {
                        Script.Wait(200);
                        UPDATE_SAVED_VEHICLES_POSITIONS = UPDATE_VEHICLE_STATE_AT_SWITH;
                        PAUSE_DUPLICATE_REMOVAL = false;
                        DO_ONCE_CS = false;
                    }
                }
            }
            else
            {
                // All-character switch handling uses the same capture-and-restore scheme.
                // Ownership of the vehicle and trailer is found with GetOwnerAvatar, so records of
                // any avatar can be captured, but the entry is still keyed by the active avatar's
                // name.
                if (Function.Call<bool>(Hash.IS_PLAYER_SWITCH_IN_PROGRESS))
                {
                    PAUSE_DUPLICATE_REMOVAL = true;
                    if (!DO_ONCE_CS)
                    {
                        UPDATE_VEHICLE_STATE_AT_SWITH = UPDATE_SAVED_VEHICLES_POSITIONS;
                        UNSAVED_VEHICLE_SAVED_TRAILER = false;
                        SAVED_VEHICLE_SAVED_TRAILER = false;
                        SAVED_VEHICLE_UNSAVE_TRAILER = false;
                        IN_SAVED_VEHICLE = false;
                        if (Game.Player.Character.IsInVehicle())
                        {

                            // VEHICLE_OWNER_AVATAR and TRAILER_OWNER_AVATAR are shared fields
                            // written here and rewritten during the restore. The joins below
                            // search the owners' dictionaries, not ACTIVE_AVATAR's.
                            VEHICLE_OWNER_AVATAR = HelperMethodsRep.GetOwnerAvatar(Game.Player.Character.CurrentVehicle);
                            if (VEHICLE_OWNER_AVATAR != null)
                            {
                                if (Function.Call<bool>(Hash.IS_VEHICLE_ATTACHED_TO_TRAILER, Game.Player.Character.CurrentVehicle))
                                {
                                    Vehicle TrailerVehicle = HelperMethodsRep.GetTrailer(Game.Player.Character.CurrentVehicle);
                                    TRAILER_OWNER_AVATAR = HelperMethodsRep.GetOwnerAvatar(TrailerVehicle);

                                    if (TRAILER_OWNER_AVATAR != null)
                                    {
                                        var trucker = from kvp in VEHICLE_OWNER_AVATAR.ActiveVehicles
                                                      from gvp in VEHICLE_OWNER_AVATAR.VirtualVehiclesPerZoneAndID
                                                      where kvp.Value == (Game.Player.Character.CurrentVehicle)
                                                      where gvp.Key == kvp.Key
                                                      select gvp.Value;

                                        var trailer = from tkvp in TRAILER_OWNER_AVATAR.ActiveVehicles
                                                      from tgvp in TRAILER_OWNER_AVATAR.VirtualVehiclesPerZoneAndID
                                                      where tkvp.Value == (TrailerVehicle)
                                                      where tgvp.Key == tkvp.Key
                                                      select tgvp.Value;

                                        var oTruckerGVV = trucker.First();
                                        var oTrailerGVV = trailer.First();

                                        if (!SWITCH_BOX.ContainsKey(ACTIVE_AVATAR.Name))
                                        {
                                            SWITCH_BOX.Add(ACTIVE_AVATAR.Name, new KeyValuePair<GtaVirtualVehicle, GtaVirtualVehicle>(oTruckerGVV, oTrailerGVV));
                                        }
                                    }
                                    else
                                    {
                                        var trucker = from kvp in VEHICLE_OWNER_AVATAR.ActiveVehicles
                                                      from gvp in VEHICLE_OWNER_AVATAR.VirtualVehiclesPerZoneAndID
                                                      where kvp.Value == (Game.Player.Character.CurrentVehicle)
                                                      where gvp.Key == kvp.Key
                                                      select gvp.Value;

                                        var unsavedTrailer = VehicleExtensions.ToGtaVirtualVehicle(TrailerVehicle, 0);
                                        var oTruckerGVV = trucker.First();

                                        if (!SWITCH_BOX.ContainsKey(ACTIVE_AVATAR.Name))
                                        {
                                            SWITCH_BOX.Add(ACTIVE_AVATAR.Name, new KeyValuePair<GtaVirtualVehicle, GtaVirtualVehicle>(oTruckerGVV, unsavedTrailer));
                                        }
                                    }
                                }
                                else
                                {
                                    var trucker = from kvp in VEHICLE_OWNER_AVATAR.ActiveVehicles
                                                  from gvp in VEHICLE_OWNER_AVATAR.VirtualVehiclesPerZoneAndID
                                                  where kvp.Value == (Game.Player.Character.CurrentVehicle)
                                                  where gvp.Key == kvp.Key
                                                  select gvp.Value;

                                    var oTruckerGVV = trucker.First();

                                    if (!SWITCH_BOX.ContainsKey(ACTIVE_AVATAR.Name))
                                    {
                                        SWITCH_BOX.Add(ACTIVE_AVATAR.Name, new KeyValuePair<GtaVirtualVehicle, GtaVirtualVehicle>(oTruckerGVV, null));
                                    }
                                }
                            }
                            else if (Function.Call<bool>(Hash.IS_VEHICLE_ATTACHED_TO_TRAILER, Game.Player.Character.CurrentVehicle))
                            {
                                Vehicle TrailerVehicle = HelperMethodsRep.GetTrailer(Game.Player.Character.CurrentVehicle);
                                TRAILER_OWNER_AVATAR = HelperMethodsRep.GetOwnerAvatar(TrailerVehicle);

                                if (TRAILER_OWNER_AVATAR != null)
                                {
                                    var trailer = from tkvp in TRAILER_OWNER_AVATAR.ActiveVehicles
                                                  from tgvp in TRAILER_OWNER_AVATAR.VirtualVehiclesPerZoneAndID
                                                  where tkvp.Value == (TrailerVehicle)
                                                  where tgvp.Key == tkvp.Key
                                                  select tgvp.Value;
                                    var unsavedTrucker = VehicleExtensions.ToGtaVirtualVehicle(Game.Player.Character.CurrentVehicle, 0);
                                    var oTrailerGVV = trailer.First();

                                    if (!SWITCH_BOX.ContainsKey(ACTIVE_AVATAR.Name))
                                    {
                                        SWITCH_BOX.Add(ACTIVE_AVATAR.Name, new KeyValuePair<GtaVirtualVehicle, GtaVirtualVehicle>(unsavedTrucker, oTrailerGVV));
                                        // Only in this capture case is DO_ONCE_AFTER_9 cleared at
                                        // capture time; the check after the switch clears it again
                                        // anyway when the name matches.
                                        DO_ONCE_AFTER_9 = false;
                                    }
                                }
                            }
                        }

                        DO_ONCE_CS = true;
                    }
                    UPDATE_SAVED_VEHICLES_POSITIONS = 0;
                }
                else
                {
                    // Restore after a switch in all-character mode. The rebind writes go to the
                    // avatar named by each record's Owner, looked up in SCRIPT_HEART after
                    // ToUpper, so an Owner of "Franklin" resolves to the "FRANKLIN" entry.
                    if (SWITCH_BOX.ContainsKey(ACTIVE_AVATAR.Name))
                    {
                        DO_ONCE_AFTER_9 = false;
                    }

                    if (!DO_ONCE_AFTER_9)
                    {
                        if (Game.Player.Character.IsInVehicle())
                        {
                            if (SWITCH_BOX.ContainsKey(ACTIVE_AVATAR.Name))
                            {
                                if (SWITCH_BOX[ACTIVE_AVATAR.Name].Value == null)
                                {
                                    if (HelperMethodsRep.CheckForDuplicate(Game.Player.Character.CurrentVehicle.ToGtaVirtualVehicleForCompare(), SWITCH_BOX[ACTIVE_AVATAR.Name].Key))
                                    {
                                        // The Owner string must map to a SCRIPT_HEART key and the
                                        // record's SaveZone must be a key of VirtualVehicles, or
                                        // the indexers throw. List.Remove itself returns false
                                        // when the record is not in that list.
                                        var regoVirDe = SWITCH_BOX[ACTIVE_AVATAR.Name].Key;
                                        regoVirDe.RelatedVehicle = Game.Player.Character.CurrentVehicle;
                                        VEHICLE_OWNER_AVATAR = SCRIPT_HEART[regoVirDe.Owner.ToUpper()];
                                        VEHICLE_OWNER_AVATAR.ActiveVehicles[regoVirDe.ID] = Game.Player.Character.CurrentVehicle;
                                        VEHICLE_OWNER_AVATAR.LastUsedSaveVehicleID = regoVirDe.ID;
                                        VEHICLE_OWNER_AVATAR.VirtualVehicles[regoVirDe.SaveZone].Remove(regoVirDe);
                                        if (Game.Player.Character.CurrentVehicle.ClassType == VehicleClass.Helicopters || Game.Player.Character.CurrentVehicle.ClassType == VehicleClass.Planes || Game.Player.Character.CurrentVehicle.ClassType == VehicleClass.Boats)
                                        {
                                            Game.Player.Character.CurrentVehicle.PrimaryColor = (VehicleColor)Enum.Parse(typeof(VehicleColor), regoVirDe.PrimaryColor);
                                            Game.Player.Character.CurrentVehicle.SecondaryColor = (VehicleColor)Enum.Parse(typeof(VehicleColor), regoVirDe.SecondaryColor);
                                            Game.Player.Character.CurrentVehicle.CustomPrimaryColor = HelperMethodsRep.ColorFromARGB(regoVirDe.CustomPrimaryColor);
                                            Game.Player.Character.CurrentVehicle.CustomSecondaryColor = HelperMethodsRep.ColorFromARGB(regoVirDe.CustomSecondaryColor);
                                            Game.Player.Character.CurrentVehicle.Livery = regoVirDe.Livery;
                                        }
                                        DO_IT_ONCE = false;
                                        Script.Wait(100);
                                    }
                                }
                                else
                                {
                                    if (HelperMethodsRep.CheckForDuplicate(Game.Player.Character.CurrentVehicle.ToGtaVirtualVehicleForCompare(), SWITCH_BOX[ACTIVE_AVATAR.Name].Key))
                                    {
                                        var regoVirTruck = SWITCH_BOX[ACTIVE_AVATAR.Name].Key;
                                        var regoVirTrail = SWITCH_BOX[ACTIVE_AVATAR.Name].Value;

                                        // A null Owner gives a null owner avatar. The pair of
                                        // owner results chooses between both saved, saved truck
                                        // with unsaved trailer, and unsaved truck with saved
                                        // trailer.
                                        VEHICLE_OWNER_AVATAR = regoVirTruck.Owner != null ? SCRIPT_HEART[regoVirTruck.Owner.ToUpper()] : null;
                                        TRAILER_OWNER_AVATAR = regoVirTrail.Owner != null ? SCRIPT_HEART[regoVirTrail.Owner.ToUpper()] : null;

                                        if (VEHICLE_OWNER_AVATAR != null)
                                        {
                                            if (TRAILER_OWNER_AVATAR != null)
                                            {
                                                // Truck and trailer can belong to different avatars
                                                // here, so each record's bookkeeping goes to its own
                                                // owner: the truck's to VEHICLE_OWNER_AVATAR and the
                                                // trailer's to TRAILER_OWNER_AVATAR. The trailer is
                                                // spawned 3 units behind the truck at the truck's
                                                // height and heading, with the same temporary unlock
                                                // as in per-character mode.
                                                regoVirTruck.RelatedVehicle = Game.Player.Character.CurrentVehicle;
                                                var savedLockStatus = Game.Player.Character.CurrentVehicle.LockStatus;
                                                Game.Player.Character.CurrentVehicle.LockStatus = VehicleLockStatus.Unlocked;
                                                Vector3 behindTruck = Function.Call<Vector3>(Hash.GET_OFFSET_FROM_ENTITY_IN_WORLD_COORDS, Game.Player.Character.CurrentVehicle, 0.00f, -3.00f, 0.00f);
                                                regoVirTrail.PositionX = behindTruck.X;
                                                regoVirTrail.PositionY = behindTruck.Y;
                                                regoVirTrail.PositionZ = Game.Player.Character.CurrentVehicle.Position.Z;
                                                regoVirTrail.Heading = Game.Player.Character.CurrentVehicle.Heading;
                                                Vehicle regoTrail = HelperMethodsRep.VehicleReload(regoVirTrail);
                                                Function.Call(Hash.ATTACH_VEHICLE_TO_TRAILER, Game.Player.Character.CurrentVehicle, regoTrail, 2.0f);
                                                regoVirTrail.InRange = true;
                                                regoVirTrail.RelatedVehicle = regoTrail;
                                                Game.Player.Character.CurrentVehicle.LockStatus = savedLockStatus;
                                                VEHICLE_OWNER_AVATAR.ActiveVehicles[regoVirTruck.ID] = Game.Player.Character.CurrentVehicle;
                                                VEHICLE_OWNER_AVATAR.LastUsedSaveVehicleID = regoVirTruck.ID;
                                                VEHICLE_OWNER_AVATAR.VirtualVehiclesPerZoneAndID[regoVirTruck.ID] = regoVirTruck;
                                                VEHICLE_OWNER_AVATAR.VirtualVehicles[regoVirTruck.SaveZone].Remove(regoVirTruck);
                                                TRAILER_OWNER_AVATAR.ActiveVehicles[regoVirTrail.ID] = regoTrail;
                                                TRAILER_OWNER_AVATAR.LastUsedTrailerID = regoVirTrail.ID;
                                                TRAILER_OWNER_AVATAR.VirtualVehiclesPerZoneAndID[regoVirTrail.ID] = regoVirTrail;
                                                if (TRAILER_OWNER_AVATAR.VirtualVehicles.ContainsKey(regoVirTrail.SaveZone))
                                                {
                                                    TRAILER_OWNER_AVATAR.VirtualVehicles[regoVirTrail.SaveZone].Remove(regoVirTrail);
                                                }
                                                ATTACHED_TO_TRAILER = true;
                                                DO_IT_ONCE = false;
                                                Script.Wait(100);
                                            }
                                            else
                                            {
                                                // Saved truck, unsaved trailer: the truck is rebound
                                                // under its owner, and the trailer is respawned from
                                                // its snapshot and attached without being recorded.
                                                regoVirTruck.RelatedVehicle = Game.Player.Character.CurrentVehicle;
                                                VEHICLE_OWNER_AVATAR.ActiveVehicles[regoVirTruck.ID] = Game.Player.Character.CurrentVehicle;
                                                VEHICLE_OWNER_AVATAR.LastUsedSaveVehicleID = regoVirTruck.ID;
                                                VEHICLE_OWNER_AVATAR.VirtualVehiclesPerZoneAndID[regoVirTruck.ID] = regoVirTruck;
                                                if (VEHICLE_OWNER_AVATAR.VirtualVehicles.ContainsKey(regoVirTruck.SaveZone))
                                                {
                                                    VEHICLE_OWNER_AVATAR.VirtualVehicles[regoVirTruck.SaveZone].Remove(regoVirTruck);
                                                }
                                                var savedLockStatus = Game.Player.Character.CurrentVehicle.LockStatus;
                                                Game.Player.Character.CurrentVehicle.LockStatus = VehicleLockStatus.Unlocked;
                                                Vector3 behindTruck = Function.Call<Vector3>(Hash.GET_OFFSET_FROM_ENTITY_IN_WORLD_COORDS, Game.Player.Character.CurrentVehicle, 0.00f, -3.00f, 0.00f);
                                                regoVirTrail.PositionX = behindTruck.X;
                                                regoVirTrail.PositionY = behindTruck.Y;
                                                regoVirTrail.PositionZ = Game.Player.Character.CurrentVehicle.Position.Z;
                                                regoVirTrail.Heading = Game.Player.Character.CurrentVehicle.Heading;
                                                Vehicle regoTrail = HelperMethodsRep.VehicleReload(regoVirTrail);
                                                Function.Call(Hash.ATTACH_VEHICLE_TO_TRAILER, Game.Player.Character.CurrentVehicle, regoTrail, 2.0f);
                                                regoVirTrail.InRange = true;
                                                regoVirTrail.RelatedVehicle = regoTrail;
                                                Game.Player.Character.CurrentVehicle.LockStatus = savedLockStatus;
                                                ATTACHED_TO_TRAILER = true;
                                                DO_IT_ONCE = false;
                                            }
                                        }
                                        else
                                        {
                                            if (TRAILER_OWNER_AVATAR != null)
                                            {
                                                // Unsaved truck, saved trailer: only the trailer is
                                                // respawned, attached and recorded under its owner,
                                                // and UNSAVED_VEHICLE_SAVED_TRAILER is set for the
                                                // exit handling.
                                                var savedLockStatus = Game.Player.Character.CurrentVehicle.LockStatus;
                                                Game.Player.Character.CurrentVehicle.LockStatus = VehicleLockStatus.Unlocked;
                                                Vector3 behindTruck = Function.Call<Vector3>(Hash.GET_OFFSET_FROM_ENTITY_IN_WORLD_COORDS, Game.Player.Character.CurrentVehicle, 0.00f, -3.00f, 0.00f);
                                                regoVirTrail.PositionX = behindTruck.X;
                                                regoVirTrail.PositionY = behindTruck.Y;
                                                regoVirTrail.PositionZ = Game.Player.Character.CurrentVehicle.Position.Z;
                                                regoVirTrail.Heading = Game.Player.Character.CurrentVehicle.Heading;
                                                Vehicle regoTrail = HelperMethodsRep.VehicleReload(regoVirTrail);
                                                Function.Call(Hash.ATTACH_VEHICLE_TO_TRAILER, Game.Player.Character.CurrentVehicle, regoTrail, 2.0f);
                                                Game.Player.Character.CurrentVehicle.LockStatus = savedLockStatus;
                                                if (!TRAILER_OWNER_AVATAR.ActiveVehicles.ContainsKey(regoVirTrail.ID))
                                                {
                                                    TRAILER_OWNER_AVATAR.ActiveVehicles.Add(regoVirTrail.ID, regoTrail);
                                                }
                                                else
                                                {
                                                    TRAILER_OWNER_AVATAR.ActiveVehicles[regoVirTrail.ID] = regoTrail;
                                                }
                                                regoVirTrail.RelatedVehicle = regoTrail;
                                                regoVirTrail.InRange = true;
                                                TRAILER_OWNER_AVATAR.VirtualVehiclesPerZoneAndID[regoVirTrail.ID] = regoVirTrail;
                                                if (TRAILER_OWNER_AVATAR.VirtualVehicles.ContainsKey(regoVirTrail.SaveZone))
                                                {
                                                    TRAILER_OWNER_AVATAR.VirtualVehicles[regoVirTrail.SaveZone].Remove(regoVirTrail);
                                                }
                                                UNSAVED_VEHICLE_SAVED_TRAILER = true;
                                                DO_IT_ONCE = false;
                                            }
                                        }
                                    }
                                }
                                SWITCH_BOX.Remove(ACTIVE_AVATAR.Name);
                                ACTIVE_RADIO_STATION = Game.RadioStation.ToString();
                            }
                        }
                        else
                        {
                            if (SWITCH_BOX.ContainsKey(ACTIVE_AVATAR.Name))
                            {
                                if (SWITCH_BOX[ACTIVE_AVATAR.Name].Value == null)
                                {
                                    // On foot, the single stored vehicle is respawned at the next
                                    // sidewalk point beside the player, and its record is refiled
                                    // under ACTIVE_ZONE of the owner named by the record's Owner.
                                    var regoVirDe = SWITCH_BOX[ACTIVE_AVATAR.Name].Key;
                                    var regoVeh = HelperMethodsRep.VehicleReload(regoVirDe);
                                    var regoPos = World.GetNextPositionOnSidewalk(Game.Player.Character.Position);
                                    Function.Call(Hash.SET_ENTITY_COORDS, regoVeh, regoPos.X, regoPos.Y, regoPos.Z, 0.5f, 0.5f, 0.5f, false);
                                    regoVeh.Heading = HelperMethodsRep.GetParkingHeading();
                                    regoVirDe.PositionX = regoPos.X;
                                    regoVirDe.PositionY = regoPos.Y;
                                    regoVirDe.PositionZ = regoPos.Z;
                                    regoVirDe.Heading = regoPos.ToHeading();
                                    regoVirDe.RelatedVehicle = regoVeh;
                                    regoVirDe.InRange = true;
                                    // The owner avatar's ActiveVehicles, LastUsedSaveVehicleID and
                                    // zone lists are updated rather than ACTIVE_AVATAR's, so a
                                    // vehicle belonging to another character stays filed with that
                                    // character.
                                    VEHICLE_OWNER_AVATAR = SCRIPT_HEART[regoVirDe.Owner.ToUpper()];
                                    VEHICLE_OWNER_AVATAR.ActiveVehicles[regoVirDe.ID] = regoVeh;
                                    VEHICLE_OWNER_AVATAR.LastUsedSaveVehicleID = regoVirDe.ID;
                                    VEHICLE_OWNER_AVATAR.VirtualVehicles[regoVirDe.SaveZone].Remove(regoVirDe);
                                    if (!VEHICLE_OWNER_AVATAR.VirtualVehicles.ContainsKey(ACTIVE_ZONE))
                                    {
                                        var regolista = new List<GtaVirtualVehicle>();
                                        regolista.Add(regoVirDe);
                                        VEHICLE_OWNER_AVATAR.VirtualVehicles.Add(ACTIVE_ZONE, regolista);
                                    }
                                    else
                                    {
                                        VEHICLE_OWNER_AVATAR.VirtualVehicles[ACTIVE_ZONE].Add(regoVirDe);
                                    }
                                    if (!VEHICLE_OWNER_AVATAR.VirtualVehiclesPerZoneAndID.ContainsKey(regoVirDe.ID))
                                    {
                                        VEHICLE_OWNER_AVATAR.VirtualVehiclesPerZoneAndID.Add(regoVirDe.ID, regoVirDe);
                                    }
                                    else
                                    {
                                        VEHICLE_OWNER_AVATAR.VirtualVehiclesPerZoneAndID[regoVirDe.ID] = regoVirDe;
                                    }
                                    if (regoVeh.ClassType == VehicleClass.Helicopters || regoVeh.ClassType == VehicleClass.Planes || regoVeh.ClassType == VehicleClass.Boats)
                                    {
                                        regoVeh.PrimaryColor = (VehicleColor)Enum.Parse(typeof(VehicleColor), regoVirDe.PrimaryColor);
                                        regoVeh.SecondaryColor = (VehicleColor)Enum.Parse(typeof(VehicleColor), regoVirDe.SecondaryColor);
                                        regoVeh.CustomPrimaryColor = HelperMethodsRep.ColorFromARGB(regoVirDe.CustomPrimaryColor);
                                        regoVeh.CustomSecondaryColor = HelperMethodsRep.ColorFromARGB(regoVirDe.CustomSecondaryColor);
                                        regoVeh.Livery = regoVirDe.Livery;
                                    }
                                    DO_IT_ONCE = false;
                                    Script.Wait(100);
                                    if (LOCATE_SAVED_VEHICLES)
                                    {
                                        HelperMethodsRep.RefreshBlips();
                                    }
                                }
                                SWITCH_BOX.Remove(ACTIVE_AVATAR.Name);
                                ACTIVE_RADIO_STATION = Game.RadioStation.ToString();
                            }

                            if (SWITCH_BOX.ContainsKey(ACTIVE_AVATAR.Name))
                            {
                                if (SWITCH_BOX[ACTIVE_AVATAR.Name].Value != null)
                                {
                                    var regoVirTruck = SWITCH_BOX[ACTIVE_AVATAR.Name].Key;
                                    var regoVirTrail = SWITCH_BOX[ACTIVE_AVATAR.Name].Value;
                                    if (ACTIVE_AVATAR.VirtualVehiclesPerZoneAndID.ContainsKey(regoVirTruck.ID) && ACTIVE_AVATAR.VirtualVehiclesPerZoneAndID.ContainsKey(regoVirTrail.ID))
                                    {
                                        Vehicle regoTruck = HelperMethodsRep.VehicleReload(regoVirTruck);
                                        float regoHead = HelperMethodsRep.GetParkingHeading();
                                        Vector3 regoPos = World.GetNextPositionOnSidewalk(Game.Player.Character.Position);
                                        Function.Call(Hash.SET_ENTITY_COORDS, regoTruck, regoPos.X, regoPos.Y, regoPos.Z, 0.5f, 0.5f, 0.5f, false);
                                        regoTruck.Heading = regoHead;
                                        Vehicle regoTrail = HelperMethodsRep.VehicleReload(regoVirTrail);
                                        Function.Call(Hash.SET_ENTITY_COORDS, regoTrail, regoPos.X, regoPos.Y, regoPos.Z, 0.5f, 0.5f, 0.5f, false);
                                        regoTrail.Heading = regoHead;
                                        Function.Call(Hash.ATTACH_VEHICLE_TO_TRAILER, regoTruck, regoTrail, 5f);
                                        regoVirTrail.RelatedVehicle = regoTrail;

                                        regoVirTruck.RelatedVehicle = regoTruck;
                                        regoVirTruck.InRange = true;
                                        regoVirTrail.InRange = true;

                                        ACTIVE_AVATAR.ActiveVehicles[regoVirTruck.ID] = regoTruck;
                                        ACTIVE_AVATAR.LastUsedSaveVehicleID = regoVirTruck.ID;
                                        ACTIVE_AVATAR.VirtualVehiclesPerZoneAndID[regoVirTruck.ID] = regoVirTruck;
                                        ACTIVE_AVATAR.VirtualVehicles[regoVirTruck.SaveZone].Remove(regoVirTruck);
                                        ACTIVE_AVATAR.ActiveVehicles[regoVirTrail.ID] = regoTrail;
                                        ACTIVE_AVATAR.LastUsedTrailerID = regoVirTrail.ID;
                                        ACTIVE_AVATAR.VirtualVehiclesPerZoneAndID[regoVirTrail.ID] = regoVirTrail;
                                        if (ACTIVE_AVATAR.VirtualVehicles.ContainsKey(regoVirTrail.SaveZone))
                                        {
                                            ACTIVE_AVATAR.VirtualVehicles[regoVirTrail.SaveZone].Remove(regoVirTrail);
                                        }
                                        ATTACHED_TO_TRAILER = true;
                                        DO_IT_ONCE = false;
                                        Script.Wait(100);
                                    }
                                }
                                SWITCH_BOX.Remove(ACTIVE_AVATAR.Name);
                                ACTIVE_RADIO_STATION = Game.RadioStation.ToString();
                            }
                        }

                        DO_ONCE_AFTER_9 = true;
                    }

                    // The saved position-update setting is put back after a 200 ms pause, as in
                    // per-character mode, and the flags are reset.
                    if (DO_ONCE_CS)
                    {
                        Script.Wait(200);
                        UPDATE_SAVED_VEHICLES_POSITIONS = UPDATE_VEHICLE_STATE_AT_SWITH;
                        PAUSE_DUPLICATE_REMOVAL = false;
                        DO_ONCE_CS = false;
                    }
                }
            }

            // Per-character entry and exit tracking, where a vehicle counts as saved only if it is
            // a value in ACTIVE_AVATAR.ActiveVehicles. In a vehicle, the trailer state is checked
            // first, so a detach is settled before the entry handling runs. On foot, a pending
            // exit is written back through UpdateExitedSavedCar or UpdateSavedTrailer.
            if (!ALL_CHARACTER_VEHICLES_MOD)
            {
                if (Game.Player.Character.IsInVehicle())
                {
                    if (Function.Call<bool>(Hash.IS_VEHICLE_ATTACHED_TO_TRAILER, Game.Player.Character.CurrentVehicle))
                    {
                        // The first call that sees a trailer attached raises ATTACHED_TO_TRAILER
                        // and clears DO_IT_ONCE, so the trailer branch of the entry handling runs
                        // once even when the trailer is hitched after the player got in.
                        if (!ATTACHED_TO_TRAILER)
                        {
                            ATTACHED_TO_TRAILER = true;
                            DO_IT_ONCE = false;
                        }
                    }
                    else
                    {
                        // A trailer-state flag set at entry, with no trailer attached now, means
                        // the trailer has come off, and the flag decides what is saved. A saved
                        // truck with a saved trailer writes the trailer back through
                        // UpdateSavedTrailer, which is skipped during a switch, then clears the
                        // trailer flags.
                        if (SAVED_VEHICLE_SAVED_TRAILER)
                        {
                            if (!Function.Call<bool>(Hash.IS_PLAYER_SWITCH_IN_PROGRESS))
                            {
                                // LastUsedTrailerID must be a key of ActiveVehicles, or the
                                // indexer throws.
                                HelperMethodsRep.UpdateSavedTrailer(ACTIVE_AVATAR, ACTIVE_AVATAR.ActiveVehicles[ACTIVE_AVATAR.LastUsedTrailerID], false, 0);
                            }

                            // Detach and exit notices need both NOTIFICATIONS_ENABLED_AT_STARTUP
                            // and UPDATE_SAVED_VEHICLES_POSITIONS to be 1. Nothing is announced
                            // while position updates are off, or during a switch, when the setting
                            // reads 0.
                            if (NOTIFICATIONS_ENABLED_AT_STARTUP == 1 && UPDATE_SAVED_VEHICLES_POSITIONS == 1)
                            {
                                OPERATION_INFORMER.TypeOfOperation = OperationType.ExitedUnsaveVehicleWithSavedTrailer;
                                OPERATION_INFORMER.TrailerOwner = ACTIVE_AVATAR;
                                SAVED_VEHICLE_IN_USE = true;
                            }
                            ATTACHED_TO_TRAILER = false;
                            SAVED_VEHICLE_SAVED_TRAILER = false;
                            var veh = ACTIVE_AVATAR.VirtualVehiclesPerZoneAndID[ACTIVE_AVATAR.LastUsedSaveVehicleID];
                            var trailer = ACTIVE_AVATAR.VirtualVehiclesPerZoneAndID[ACTIVE_AVATAR.LastUsedTrailerID];
                            if (LOCATE_SAVED_VEHICLES)
                            {
                                HelperMethodsRep.RefreshBlips();
                            }
                        }
                        // When a saved truck loses an unsaved trailer, nothing is written; only
                        // the flags are cleared and the blips refreshed.
                        if (SAVED_VEHICLE_UNSAVE_TRAILER)
                        {
                            SAVED_VEHICLE_UNSAVE_TRAILER = false;
                            ATTACHED_TO_TRAILER = false;
                            if (LOCATE_SAVED_VEHICLES)
                            {
                                HelperMethodsRep.RefreshBlips();
                            }
                        }
                        // An unsaved vehicle that drops a saved trailer writes the trailer back,
                        // then pauses 50 ms before the notice step.
                        if (UNSAVED_VEHICLE_SAVED_TRAILER)
                        {
                            if (!Function.Call<bool>(Hash.IS_PLAYER_SWITCH_IN_PROGRESS))
                            {
                                HelperMethodsRep.UpdateSavedTrailer(ACTIVE_AVATAR, ACTIVE_AVATAR.ActiveVehicles[ACTIVE_AVATAR.LastUsedTrailerID], false, 0);
                            }
                            Script.Wait(50);

                            if (NOTIFICATIONS_ENABLED_AT_STARTUP == 1 && UPDATE_SAVED_VEHICLES_POSITIONS == 1)
                            {
                                OPERATION_INFORMER.TypeOfOperation = OperationType.ExitedUnsaveVehicleWithSavedTrailer;
                                OPERATION_INFORMER.TrailerOwner = ACTIVE_AVATAR;
                                SAVED_VEHICLE_IN_USE = true;
                            }
                            UNSAVED_VEHICLE_SAVED_TRAILER = false;
                            ATTACHED_TO_TRAILER = false;
                            if (LOCATE_SAVED_VEHICLES)
                            {
                                HelperMethodsRep.RefreshBlips();
                            }
                        }
                    }
                    // Without a trailer, the entry is handled once, while DO_IT_ONCE is false. If
                    // the vehicle is one of the active avatar's, its ActiveVehicles key becomes
                    // LastUsedSaveVehicleID, the notice is filled in when notifications are 1, and
                    // ManageTrailerlessVehicleEntry is called for the avatar. DO_IT_ONCE is then
                    // set whether or not the vehicle was saved.
                    if (!ATTACHED_TO_TRAILER)
                    {
                        if (!DO_IT_ONCE)
                        {

                            if (ACTIVE_AVATAR.ActiveVehicles.ContainsValue(Game.Player.Character.CurrentVehicle))
                            {
                                // The query finds the key whose value is the current vehicle; the
                                // ContainsValue test just above guarantees that First has a match.
                                ACTIVE_AVATAR.LastUsedSaveVehicleID = (from kvp in ACTIVE_AVATAR.ActiveVehicles
                                                                       where kvp.Value == (Game.Player.Character.CurrentVehicle)
                                                                       select kvp.Key).First();

                                if (NOTIFICATIONS_ENABLED_AT_STARTUP == 1)
                                {
                                    OPERATION_INFORMER.TypeOfOperation = OperationType.EnteredSavedVehicle;
                                    OPERATION_INFORMER.VehicleOwner = ACTIVE_AVATAR;
                                    SAVED_VEHICLE_IN_USE = true;
                                }

                                ManageTrailerlessVehicleEntry(ACTIVE_AVATAR);

                                if (LOCATE_SAVED_VEHICLES)
                                {
                                    HelperMethodsRep.RefreshBlips();
                                }
                            }
                            DO_IT_ONCE = true;
                        }
                    }
                    else
                    {
                        // With a trailer, the truck and trailer are each checked against
                        // ACTIVE_AVATAR.ActiveVehicles. VEHICLE_AVATAR and TRAILER_AVATAR are
                        // reset first, so a null left after the checks means "not saved". Three of
                        // the four combinations set a state flag read by the detach and exit
                        // handling; when neither vehicle is saved, nothing is recorded.
                        if (!DO_IT_ONCE)
                        {
                            VEHICLE_AVATAR = null;
                            TRAILER_AVATAR = null;
                            Vehicle TrailerVehicle = HelperMethodsRep.GetTrailer(Game.Player.Character.CurrentVehicle);

                            if (ACTIVE_AVATAR.ActiveVehicles.ContainsValue(Game.Player.Character.CurrentVehicle))
                            {
                                ACTIVE_AVATAR.LastUsedSaveVehicleID = (from kvp in ACTIVE_AVATAR.ActiveVehicles
                                                                       where kvp.Value == (Game.Player.Character.CurrentVehicle)
                                                                       select kvp.Key).First();
                                // LAST_AVATAR_WHOS_SAVED_VEHICLE_WAS_USED is what the exit
                                // handling and the mission code above read to find the record to
                                // update.
                                VEHICLE_AVATAR = ACTIVE_AVATAR;
                                LAST_AVATAR_WHOS_SAVED_VEHICLE_WAS_USED = ACTIVE_AVATAR;
                            }
                            // The trailer is checked independently of the truck, so a saved
                            // trailer behind an unsaved truck is still found, and its avatar is
                            // kept in LAST_AVATAR_WHOS_SAVED_TRAILER_WAS_USED.
                            if (ACTIVE_AVATAR.ActiveVehicles.ContainsValue(TrailerVehicle))
                            {
                                ACTIVE_AVATAR.LastUsedTrailerID = (from k in ACTIVE_AVATAR.ActiveVehicles
                                                                   where k.Value == (TrailerVehicle)
                                                                   select k.Key).First();
                                TRAILER_AVATAR = ACTIVE_AVATAR;
                                LAST_AVATAR_WHOS_SAVED_TRAILER_WAS_USED = ACTIVE_AVATAR;
                            }
                            // Both saved: the records are linked both ways. For example, truck ID
                            // 12 and trailer ID 30 give the truck TrailerID 30 and HasTrailer, and
                            // give the trailer TruckerID 12 and AttachedTrailer; the truck is also
                            // marked InRelatedVehicle. IN_SAVED_VEHICLE and
                            // SAVED_VEHICLE_SAVED_TRAILER route the later exit or detach.
                            if (VEHICLE_AVATAR != null && TRAILER_AVATAR != null)
                            {
                                IN_SAVED_VEHICLE = true;
                                SAVED_VEHICLE_SAVED_TRAILER = true;
                                GtaVirtualVehicle saved_regoVeh = null;
                                GtaVirtualVehicle saved_regoTrailerVeh = null;
                                // Both last-used IDs were just taken from ActiveVehicles keys;
                                // First also needs those IDs to be keys of
                                // VirtualVehiclesPerZoneAndID.
                                var vehiRego = ACTIVE_AVATAR.VirtualVehiclesPerZoneAndID.Where(k => k.Key == ACTIVE_AVATAR.LastUsedSaveVehicleID);
                                var trailRego = ACTIVE_AVATAR.VirtualVehiclesPerZoneAndID.Where(tg => tg.Key == ACTIVE_AVATAR.LastUsedTrailerID);
                                saved_regoVeh = vehiRego.First().Value;
                                saved_regoTrailerVeh = trailRego.First().Value;
                                saved_regoVeh.InRelatedVehicle = true;
                                saved_regoVeh.TrailerID = saved_regoTrailerVeh.ID;
                                saved_regoVeh.HasTrailer = true;
                                saved_regoTrailerVeh.AttachedTrailer = true;
                                saved_regoTrailerVeh.TruckerID = saved_regoVeh.ID;

                                // The notice is filled in only after a 100 ms pause, and a further
                                // 50 ms pause precedes the blip refresh.
                                if (NOTIFICATIONS_ENABLED_AT_STARTUP == 1)
                                {
                                    Script.Wait(100);
                                    OPERATION_INFORMER.TypeOfOperation = OperationType.EnteredSavedVehicleWithSavedTrailer;
                                    OPERATION_INFORMER.VehicleOwner = VEHICLE_AVATAR;
                                    OPERATION_INFORMER.TrailerOwner = TRAILER_AVATAR;
                                    SAVED_VEHICLE_IN_USE = true;
                                }

                                Script.Wait(50);
                                if (LOCATE_SAVED_VEHICLES)
                                {
                                    HelperMethodsRep.RefreshBlips();
                                }
                            }

                            // Saved truck, unsaved trailer: handled like a trailerless entry
                            // through ManageTrailerlessVehicleEntry. SAVED_VEHICLE_UNSAVE_TRAILER
                            // marks that no trailer record needs saving on exit or detach.
                            if (VEHICLE_AVATAR != null && TRAILER_AVATAR == null)
                            {
                                IN_SAVED_VEHICLE = true;
                                SAVED_VEHICLE_UNSAVE_TRAILER = true;
                                if (!DO_IT_ONCE)
                                {
                                    if (NOTIFICATIONS_ENABLED_AT_STARTUP == 1)
                                    {
                                        OPERATION_INFORMER.TypeOfOperation = OperationType.EnteredSavedVehicleWithUnsavedTrailer;
                                        OPERATION_INFORMER.VehicleOwner = VEHICLE_AVATAR;
                                        SAVED_VEHICLE_IN_USE = true;
                                    }

                                    ManageTrailerlessVehicleEntry(VEHICLE_AVATAR);

                                    DO_IT_ONCE = true;

                                    if (LOCATE_SAVED_VEHICLES)
                                    {
                                        HelperMethodsRep.RefreshBlips();
                                    }
                                }
                            }

                            // Unsaved truck, saved trailer: only the trailer record, found by
                            // LastUsedTrailerID, is marked AttachedTrailer, and
                            // UNSAVED_VEHICLE_SAVED_TRAILER routes the later write-back.
                            if (VEHICLE_AVATAR == null && TRAILER_AVATAR != null)
                            {
                                UNSAVED_VEHICLE_SAVED_TRAILER = true;
                                TRAILER_AVATAR = ACTIVE_AVATAR;
                                (from tg in TRAILER_AVATAR.VirtualVehiclesPerZoneAndID
                                 where tg.Key == TRAILER_AVATAR.LastUsedTrailerID
                                 select tg.Value).First().AttachedTrailer = true;

                                if (NOTIFICATIONS_ENABLED_AT_STARTUP == 1)
                                {
                                    OPERATION_INFORMER.TypeOfOperation = OperationType.EnteredUnsaveVehicleWithSavedTrailer;
                                    OPERATION_INFORMER.TrailerOwner = TRAILER_AVATAR;
                                    SAVED_VEHICLE_IN_USE = true;
                                }
                                if (LOCATE_SAVED_VEHICLES)
                                {
                                    HelperMethodsRep.RefreshBlips();
                                }
                            }
                        }
                    }
                    // DO_IT_ONCE is set at the end of every in-vehicle call, so the entry handling
                    // repeats only after an exit, a trailer hitch or a switch restore clears it.
                    DO_IT_ONCE = true;
                }
                else
                {
                    // On foot: if the last entry was a saved vehicle, the exit is written back
                    // once and IN_SAVED_VEHICLE is cleared; otherwise a pending
                    // unsaved-vehicle-with-saved-trailer state writes the trailer back.
                    // Write-backs guarded by the switch check are skipped during a switch, but the
                    // flags are still cleared, so such an exit is not saved later.
                    if (IN_SAVED_VEHICLE)
                    {
                        if (!ATTACHED_TO_TRAILER)
                        {
                            // Ground vehicles, meaning anything but helicopters and planes, are
                            // written back at once. UpdateExitedSavedCar receives
                            // LAST_AVATAR_WHOS_SAVED_VEHICLE_WAS_USED and the vehicle, which on
                            // foot is LastVehicle because CurrentVehicle is null.
                            if (Game.Player.Character.LastVehicle != null && Game.Player.Character.LastVehicle.ClassType != VehicleClass.Helicopters && Game.Player.Character.LastVehicle.ClassType != VehicleClass.Planes)
                            {
                                if (!Function.Call<bool>(Hash.IS_PLAYER_SWITCH_IN_PROGRESS))
                                {
                                    HelperMethodsRep.UpdateExitedSavedCar(LAST_AVATAR_WHOS_SAVED_VEHICLE_WAS_USED, ACTIVE_AVATAR.Character.CurrentVehicle ?? ACTIVE_AVATAR.Character.LastVehicle, 0, false);
                                }
                                if (NOTIFICATIONS_ENABLED_AT_STARTUP == 1 && UPDATE_SAVED_VEHICLES_POSITIONS == 1)
                                {
                                    OPERATION_INFORMER.TypeOfOperation = OperationType.ExitedSavedVehicle;
                                    SAVED_VEHICLE_IN_USE = true;
                                }
                                // A 100 ms pause precedes the blip refresh in this branch.
                                Script.Wait(100);
                                if (LOCATE_SAVED_VEHICLES)
                                {
                                    HelperMethodsRep.RefreshBlips();
                                }
                            }
                            else if (Game.Player.Character.LastVehicle != null && (Game.Player.Character.LastVehicle.ClassType == VehicleClass.Helicopters || ACTIVE_AVATAR.Character.LastVehicle.ClassType == VehicleClass.Planes))
                            {
                                // Helicopters and planes are written back only when the last
                                // vehicle is on the ground and not destroyed. If it is still
                                // airborne, nothing is saved, and IN_SAVED_VEHICLE is cleared
                                // below anyway, so the exit is not retried.
                                if (!Game.Player.Character.LastVehicle.IsInAir && !Game.Player.Character.LastVehicle.IsDead)
                                {
                                    if (!Function.Call<bool>(Hash.IS_PLAYER_SWITCH_IN_PROGRESS))
                                    {
                                        HelperMethodsRep.UpdateExitedSavedCar(LAST_AVATAR_WHOS_SAVED_VEHICLE_WAS_USED, Game.Player.Character.CurrentVehicle ?? Game.Player.Character.LastVehicle, 0, false);
                                    }
                                    if (NOTIFICATIONS_ENABLED_AT_STARTUP == 1 && UPDATE_SAVED_VEHICLES_POSITIONS == 1)
                                    {
                                        OPERATION_INFORMER.TypeOfOperation = OperationType.ExitedSavedVehicle;
                                        SAVED_VEHICLE_IN_USE = true;
                                    }
                                    if (LOCATE_SAVED_VEHICLES)
                                    {
                                        HelperMethodsRep.RefreshBlips();
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Leaving a saved truck with a saved trailer: the truck record's
                            // InRelatedVehicle is cleared, the truck is written back with the
                            // trailer ID and true, and that call's result is passed into
                            // UpdateSavedTrailer with true, tying the two updates together. Both
                            // last-used IDs must be nonzero; if either is zero, the write is
                            // skipped and the trailer flags stay set.
                            if (SAVED_VEHICLE_SAVED_TRAILER)
                            {
                                if (LAST_AVATAR_WHOS_SAVED_VEHICLE_WAS_USED.LastUsedSaveVehicleID != 0 && LAST_AVATAR_WHOS_SAVED_TRAILER_WAS_USED.LastUsedTrailerID != 0)
                                {
                                    var exited_saved_car_entry = from k in LAST_AVATAR_WHOS_SAVED_VEHICLE_WAS_USED.VirtualVehiclesPerZoneAndID where k.Key == LAST_AVATAR_WHOS_SAVED_VEHICLE_WAS_USED.LastUsedSaveVehicleID select k;
                                    if (exited_saved_car_entry.Any())
                                    {
                                        exited_saved_car_entry.First().Value.InRelatedVehicle = false;
                                    }
                                    var opositeTruck = HelperMethodsRep.UpdateExitedSavedCar(LAST_AVATAR_WHOS_SAVED_VEHICLE_WAS_USED, LAST_AVATAR_WHOS_SAVED_VEHICLE_WAS_USED.ActiveVehicles[LAST_AVATAR_WHOS_SAVED_VEHICLE_WAS_USED.LastUsedSaveVehicleID], LAST_AVATAR_WHOS_SAVED_TRAILER_WAS_USED.LastUsedTrailerID, true);
                                    HelperMethodsRep.UpdateSavedTrailer(LAST_AVATAR_WHOS_SAVED_TRAILER_WAS_USED, LAST_AVATAR_WHOS_SAVED_TRAILER_WAS_USED.ActiveVehicles[LAST_AVATAR_WHOS_SAVED_TRAILER_WAS_USED.LastUsedTrailerID], true, opositeTruck);

                                    if (NOTIFICATIONS_ENABLED_AT_STARTUP == 1 && UPDATE_SAVED_VEHICLES_POSITIONS == 1)
                                    {
                                        OPERATION_INFORMER.TypeOfOperation = OperationType.ExitedSavedVehicleWithSavedTrailer;
                                        OPERATION_INFORMER.VehicleOwner = LAST_AVATAR_WHOS_SAVED_VEHICLE_WAS_USED;
                                        OPERATION_INFORMER.TrailerOwner = LAST_AVATAR_WHOS_SAVED_TRAILER_WAS_USED;
                                        SAVED_VEHICLE_IN_USE = true;
                                    }
                                    if (LOCATE_SAVED_VEHICLES)
                                    {
                                        HelperMethodsRep.RefreshBlips();
                                    }

                                    SAVED_VEHICLE_SAVED_TRAILER = false;
                                    ATTACHED_TO_TRAILER = false;
                                }
                            }
                            // Leaving a saved truck with an unsaved trailer writes back only the
                            // truck; First here needs a record for LastUsedSaveVehicleID.
                            if (SAVED_VEHICLE_UNSAVE_TRAILER)
                            {
                                if (LAST_AVATAR_WHOS_SAVED_VEHICLE_WAS_USED.LastUsedSaveVehicleID != 0)
                                {
                                    var exited_saved_car_entry = from k in LAST_AVATAR_WHOS_SAVED_VEHICLE_WAS_USED.VirtualVehiclesPerZoneAndID where k.Key == LAST_AVATAR_WHOS_SAVED_VEHICLE_WAS_USED.LastUsedSaveVehicleID select k;
                                    exited_saved_car_entry.First().Value.InRelatedVehicle = false;
                                }
                                if (!Function.Call<bool>(Hash.IS_PLAYER_SWITCH_IN_PROGRESS))
                                {
                                    HelperMethodsRep.UpdateExitedSavedCar(LAST_AVATAR_WHOS_SAVED_VEHICLE_WAS_USED, ACTIVE_AVATAR.Character.CurrentVehicle ?? ACTIVE_AVATAR.Character.LastVehicle, 0, false);
                                }

                                if (NOTIFICATIONS_ENABLED_AT_STARTUP == 1 && UPDATE_SAVED_VEHICLES_POSITIONS == 1)
                                {
                                    OPERATION_INFORMER.TypeOfOperation = OperationType.ExitedSavedVehicleWithUnsavedTrailer;
                                    OPERATION_INFORMER.VehicleOwner = LAST_AVATAR_WHOS_SAVED_VEHICLE_WAS_USED;
                                    SAVED_VEHICLE_IN_USE = true;
                                }

                                if (LOCATE_SAVED_VEHICLES)
                                {
                                    HelperMethodsRep.RefreshBlips();
                                }
                                SAVED_VEHICLE_UNSAVE_TRAILER = false;
                                ATTACHED_TO_TRAILER = false;
                            }

                        }
                        IN_SAVED_VEHICLE = false;
                    }
                    else if (UNSAVED_VEHICLE_SAVED_TRAILER)
                    {
                        // Leaving an unsaved vehicle that tows a saved trailer writes back only
                        // the trailer of LAST_AVATAR_WHOS_SAVED_TRAILER_WAS_USED.
                        if (!Function.Call<bool>(Hash.IS_PLAYER_SWITCH_IN_PROGRESS))
                        {
                            HelperMethodsRep.UpdateSavedTrailer(LAST_AVATAR_WHOS_SAVED_TRAILER_WAS_USED, LAST_AVATAR_WHOS_SAVED_TRAILER_WAS_USED.ActiveVehicles[LAST_AVATAR_WHOS_SAVED_TRAILER_WAS_USED.LastUsedTrailerID], false, 0);
                        }

                        if (NOTIFICATIONS_ENABLED_AT_STARTUP == 1 && UPDATE_SAVED_VEHICLES_POSITIONS == 1)
                        {
                            OPERATION_INFORMER.TypeOfOperation = OperationType.ExitedUnsaveVehicleWithSavedTrailer;
                            OPERATION_INFORMER.TrailerOwner = LAST_AVATAR_WHOS_SAVED_TRAILER_WAS_USED;
                            SAVED_VEHICLE_IN_USE = true;
                        }
                        if (LOCATE_SAVED_VEHICLES)
                        {
                            HelperMethodsRep.RefreshBlips();
                        }
                        UNSAVED_VEHICLE_SAVED_TRAILER = false;
                        ATTACHED_TO_TRAILER = false;
                    }
                    // Each on-foot call clears the radio fields and DO_IT_ONCE, so the next entry
                    // is handled afresh.
                    RADIO_NAME = ""; RADIO_TUNNED = false;
                    DO_IT_ONCE = false;
                    IN_SAVED_VEHICLE = false;
                }
            }
            else
            {
                // All-character entry and exit tracking mirrors the per-character section, but
                // ownership comes from GetOwnerAvatar, so the truck and trailer may belong to
                // different avatars. The two LAST_AVATAR fields are set at entry to record whose
                // records the exit must update.
                if (Game.Player.Character.IsInVehicle())
                {
                    if (Function.Call<bool>(Hash.IS_VEHICLE_ATTACHED_TO_TRAILER, Game.Player.Character.CurrentVehicle))
                    {
                        if (!ATTACHED_TO_TRAILER)
                        {
                            ATTACHED_TO_TRAILER = true;
                            DO_IT_ONCE = false;
                        }
                    }
                    else
                    {
                        if (SAVED_VEHICLE_SAVED_TRAILER)
                        {
                            // The detached trailer is found through
                            // LAST_AVATAR_WHOS_SAVED_TRAILER_WAS_USED and its LastUsedTrailerID.
                            // FirstOrDefault gives null when that ID is not in ActiveVehicles, and
                            // that null is then what UpdateSavedTrailer receives.
                            TRAILER_AVATAR = LAST_AVATAR_WHOS_SAVED_TRAILER_WAS_USED;
                            Vehicle TrailerVehicle = (from kvp in TRAILER_AVATAR.ActiveVehicles
                                                      where kvp.Key == (TRAILER_AVATAR.LastUsedTrailerID)
                                                      select kvp.Value).FirstOrDefault();

                            if (!Function.Call<bool>(Hash.IS_PLAYER_SWITCH_IN_PROGRESS))
                            {
                                HelperMethodsRep.UpdateSavedTrailer(TRAILER_AVATAR, TrailerVehicle, false, 0);
                            }

                            if (NOTIFICATIONS_ENABLED_AT_STARTUP == 1 && UPDATE_SAVED_VEHICLES_POSITIONS == 1)
                            {
                                OPERATION_INFORMER.TypeOfOperation = OperationType.ExitedUnsaveVehicleWithSavedTrailer;
                                OPERATION_INFORMER.TrailerOwner = TRAILER_AVATAR;
                                SAVED_VEHICLE_IN_USE = true;
                            }

                            ATTACHED_TO_TRAILER = false;
                            SAVED_VEHICLE_SAVED_TRAILER = false;
                            if (LOCATE_SAVED_VEHICLES)
                            {
                                HelperMethodsRep.RefreshBlips();
                            }
                        }
                        if (SAVED_VEHICLE_UNSAVE_TRAILER)
                        {
                            SAVED_VEHICLE_UNSAVE_TRAILER = false;
                            ATTACHED_TO_TRAILER = false;
                            if (LOCATE_SAVED_VEHICLES)
                            {
                                HelperMethodsRep.RefreshBlips();
                            }
                        }
                        if (UNSAVED_VEHICLE_SAVED_TRAILER)
                        {
                            // Here the trailer is read through the indexer, which needs the ID to
                            // be present, and a 50 ms pause follows the write-back.
                            TRAILER_AVATAR = LAST_AVATAR_WHOS_SAVED_TRAILER_WAS_USED;
                            Vehicle TrailerVehicle = TRAILER_AVATAR.ActiveVehicles[TRAILER_AVATAR.LastUsedTrailerID];
                            if (!Function.Call<bool>(Hash.IS_PLAYER_SWITCH_IN_PROGRESS))
                            {
                                HelperMethodsRep.UpdateSavedTrailer(TRAILER_AVATAR, TrailerVehicle, false, 0);
                            }
                            Script.Wait(50);

                            if (NOTIFICATIONS_ENABLED_AT_STARTUP == 1 && UPDATE_SAVED_VEHICLES_POSITIONS == 1)
                            {
                                OPERATION_INFORMER.TypeOfOperation = OperationType.ExitedUnsaveVehicleWithSavedTrailer;
                                OPERATION_INFORMER.TrailerOwner = TRAILER_AVATAR;
                                SAVED_VEHICLE_IN_USE = true;
                            }
                            UNSAVED_VEHICLE_SAVED_TRAILER = false;
                            ATTACHED_TO_TRAILER = false;
                            if (LOCATE_SAVED_VEHICLES)
                            {
                                HelperMethodsRep.RefreshBlips();
                            }
                        }
                    }
                    if (!ATTACHED_TO_TRAILER)
                    {
                        if (!DO_IT_ONCE)
                        {
                            // A trailerless entry counts as saved when GetOwnerAvatar finds an
                            // owner. The notice is filled in after a 100 ms pause, and
                            // ManageTrailerlessVehicleEntry is called for that owner.
                            VEHICLE_AVATAR = HelperMethodsRep.GetOwnerAvatar(Game.Player.Character.CurrentVehicle);
                            if (VEHICLE_AVATAR != null)
                            {
                                if (NOTIFICATIONS_ENABLED_AT_STARTUP == 1)
                                {
                                    Script.Wait(100);
                                    OPERATION_INFORMER.TypeOfOperation = OperationType.EnteredSavedVehicle;
                                    OPERATION_INFORMER.VehicleOwner = VEHICLE_AVATAR;
                                    SAVED_VEHICLE_IN_USE = true;
                                }

                                ManageTrailerlessVehicleEntry(VEHICLE_AVATAR);

                                if (LOCATE_SAVED_VEHICLES)
                                {
                                    HelperMethodsRep.RefreshBlips();
                                }
                            }
                            DO_IT_ONCE = true;
                        }
                    }
                    else
                    {
                        if (!DO_IT_ONCE)
                        {
                            Vehicle TrailerVehicle = HelperMethodsRep.GetTrailer(Game.Player.Character.CurrentVehicle);
                            VEHICLE_AVATAR = HelperMethodsRep.GetOwnerAvatar(Game.Player.Character.CurrentVehicle);
                            TRAILER_AVATAR = HelperMethodsRep.GetOwnerAvatar(TrailerVehicle);
                            // Both saved: each avatar's last-used ID is taken from its
                            // ActiveVehicles key for the live entity, the two LAST_AVATAR fields
                            // record the owners, and the records are linked both ways as in
                            // per-character mode.
                            if (VEHICLE_AVATAR != null && TRAILER_AVATAR != null)
                            {
                                IN_SAVED_VEHICLE = true;
                                SAVED_VEHICLE_SAVED_TRAILER = true;
                                VEHICLE_AVATAR.LastUsedSaveVehicleID = (from kvp in VEHICLE_AVATAR.ActiveVehicles
                                                                        where kvp.Value == (Game.Player.Character.CurrentVehicle)
                                                                        select kvp.Key).First();
                                TRAILER_AVATAR.LastUsedTrailerID = (from Tkvp in TRAILER_AVATAR.ActiveVehicles
                                                                    where Tkvp.Value == (TrailerVehicle)
                                                                    select Tkvp.Key).First();

                                LAST_AVATAR_WHOS_SAVED_VEHICLE_WAS_USED = VEHICLE_AVATAR;
                                LAST_AVATAR_WHOS_SAVED_TRAILER_WAS_USED = TRAILER_AVATAR;

                                GtaVirtualVehicle saved_regoVeh = (from k in VEHICLE_AVATAR.VirtualVehiclesPerZoneAndID where k.Key == VEHICLE_AVATAR.LastUsedSaveVehicleID select k).FirstOrDefault().Value;
                                GtaVirtualVehicle saved_regoTrailerVeh = (from tg in TRAILER_AVATAR.VirtualVehiclesPerZoneAndID where tg.Key == TRAILER_AVATAR.LastUsedTrailerID select tg).FirstOrDefault().Value;

                                saved_regoVeh.InRelatedVehicle = true;
                                saved_regoVeh.TrailerID = saved_regoTrailerVeh.ID;
                                saved_regoVeh.HasTrailer = true;
                                saved_regoTrailerVeh.AttachedTrailer = true;
                                saved_regoTrailerVeh.TruckerID = saved_regoVeh.ID;

                                if (NOTIFICATIONS_ENABLED_AT_STARTUP == 1)
                                {
                                    Script.Wait(100);
                                    OPERATION_INFORMER.TypeOfOperation = OperationType.EnteredSavedVehicleWithSavedTrailer;
                                    OPERATION_INFORMER.VehicleOwner = VEHICLE_AVATAR;
                                    OPERATION_INFORMER.TrailerOwner = TRAILER_AVATAR;
                                    SAVED_VEHICLE_IN_USE = true;
                                }

                                Script.Wait(50);
                                if (LOCATE_SAVED_VEHICLES)
                                {
                                    HelperMethodsRep.RefreshBlips();
                                }
                            }
                            // Saved truck, unsaved trailer: besides the trailerless handling, the
                            // unsaved trailer gets a white blip with the Number10 sprite.
                            if (VEHICLE_AVATAR != null && TRAILER_AVATAR == null)
                            {
                                IN_SAVED_VEHICLE = true;
                                SAVED_VEHICLE_UNSAVE_TRAILER = true;
                                if (!DO_IT_ONCE)
                                {
                                    if (NOTIFICATIONS_ENABLED_AT_STARTUP == 1)
                                    {
                                        OPERATION_INFORMER.TypeOfOperation = OperationType.EnteredSavedVehicleWithUnsavedTrailer;
                                        OPERATION_INFORMER.VehicleOwner = VEHICLE_AVATAR;
                                        SAVED_VEHICLE_IN_USE = true;
                                    }

                                    ManageTrailerlessVehicleEntry(VEHICLE_AVATAR);

                                    DO_IT_ONCE = true;

                                    TrailerVehicle.AddBlip();
                                    TrailerVehicle.CurrentBlip.Sprite = BlipSprite.Number10;
                                    TrailerVehicle.CurrentBlip.Color = BlipColor.White;
                                }
                            }

                            // Unsaved truck, saved trailer: the trailer's record is found by
                            // joining the trailer owner's ActiveVehicles and records on ID and is
                            // marked AttachedTrailer. Its ID becomes the owner's LastUsedTrailerID
                            // for the later write-back.
                            if (VEHICLE_AVATAR == null && TRAILER_AVATAR != null)
                            {
                                UNSAVED_VEHICLE_SAVED_TRAILER = true;
                                GtaVirtualVehicle trailRego = null;
                                IEnumerable<GtaVirtualVehicle> veryTrailerRego = from T in TRAILER_AVATAR.ActiveVehicles from G in TRAILER_AVATAR.VirtualVehiclesPerZoneAndID where T.Value == (TrailerVehicle) where G.Key == (T.Key) select G.Value;

                                bool hasTrailerRego = veryTrailerRego.Any();
                                if (hasTrailerRego)
                                {
                                    trailRego = veryTrailerRego.FirstOrDefault();
                                    trailRego.AttachedTrailer = true;
                                }

                                LAST_AVATAR_WHOS_SAVED_TRAILER_WAS_USED = TRAILER_AVATAR;
                                LAST_AVATAR_WHOS_SAVED_TRAILER_WAS_USED.LastUsedTrailerID = trailRego.ID;

                                if (NOTIFICATIONS_ENABLED_AT_STARTUP == 1)
                                {
                                    OPERATION_INFORMER.TypeOfOperation = OperationType.EnteredUnsaveVehicleWithSavedTrailer;
                                    OPERATION_INFORMER.TrailerOwner = TRAILER_AVATAR;
                                    SAVED_VEHICLE_IN_USE = true;
                                }
                                if (LOCATE_SAVED_VEHICLES)
                                {
                                    HelperMethodsRep.RefreshBlips();
                                }
                            }
                        }
                    }
                    DO_IT_ONCE = true;
                }
                else
                {
                    // The on-foot exit write-back here mirrors the per-character one. The truck
                    // record's InRelatedVehicle is cleared first, and both ground vehicles and
                    // aircraft are written only when the last vehicle is not airborne and not
                    // destroyed.
                    if (IN_SAVED_VEHICLE)
                    {
                        if (!ATTACHED_TO_TRAILER)
                        {
                            if (LAST_AVATAR_WHOS_SAVED_VEHICLE_WAS_USED?.LastUsedSaveVehicleID != 0)
                            {
                                var exited_saved_car_entry = from k in LAST_AVATAR_WHOS_SAVED_VEHICLE_WAS_USED.VirtualVehiclesPerZoneAndID where k.Key == LAST_AVATAR_WHOS_SAVED_VEHICLE_WAS_USED.LastUsedSaveVehicleID select k;
                                if (exited_saved_car_entry.Any())
                                {
                                    exited_saved_car_entry.First().Value.InRelatedVehicle = false;
                                }
                            }
                            if (Game.Player.Character.LastVehicle != null && Game.Player.Character.LastVehicle.ClassType != VehicleClass.Helicopters && Game.Player.Character.LastVehicle.ClassType != VehicleClass.Planes)
                            {
                                if (!Game.Player.Character.LastVehicle.IsInAir && !Game.Player.Character.LastVehicle.IsDead)
                                {
                                    if (!Function.Call<bool>(Hash.IS_PLAYER_SWITCH_IN_PROGRESS))
                                    {
                                        HelperMethodsRep.UpdateExitedSavedCar(LAST_AVATAR_WHOS_SAVED_VEHICLE_WAS_USED, Game.Player.Character.CurrentVehicle ?? Game.Player.Character.LastVehicle, 0, false);
                                    }
                                    if (NOTIFICATIONS_ENABLED_AT_STARTUP == 1 && UPDATE_SAVED_VEHICLES_POSITIONS == 1)
                                    {
                                        OPERATION_INFORMER.TypeOfOperation = OperationType.ExitedSavedVehicle;
                                        OPERATION_INFORMER.VehicleOwner = VEHICLE_AVATAR;
                                        SAVED_VEHICLE_IN_USE = true;
                                    }
                                    if (LOCATE_SAVED_VEHICLES)
                                    {
                                        HelperMethodsRep.RefreshBlips();
                                    }
                                }
                            }
                            else if (Game.Player.Character.LastVehicle != null && (Game.Player.Character.LastVehicle.ClassType == VehicleClass.Helicopters || Game.Player.Character.LastVehicle.ClassType == VehicleClass.Planes))
                            {
                                if (!Game.Player.Character.LastVehicle.IsInAir && !Game.Player.Character.LastVehicle.IsDead)
                                {
                                    if (!Function.Call<bool>(Hash.IS_PLAYER_SWITCH_IN_PROGRESS))
                                    {
                                        HelperMethodsRep.UpdateExitedSavedCar(LAST_AVATAR_WHOS_SAVED_VEHICLE_WAS_USED, Game.Player.Character.CurrentVehicle ?? Game.Player.Character.LastVehicle, 0, false);
                                    }
                                    if (NOTIFICATIONS_ENABLED_AT_STARTUP == 1 && UPDATE_SAVED_VEHICLES_POSITIONS == 1)
                                    {
                                        OPERATION_INFORMER.TypeOfOperation = OperationType.ExitedSavedVehicle;
                                        OPERATION_INFORMER.VehicleOwner = VEHICLE_AVATAR;
                                        SAVED_VEHICLE_IN_USE = true;
                                    }
                                    if (LOCATE_SAVED_VEHICLES)
                                    {
                                        HelperMethodsRep.RefreshBlips();
                                    }
                                }
                            }
                        }
                        else
                        {
                            // The combined truck-and-trailer write is skipped during a switch,
                            // while the notice and the flag clearing still run.
                            if (SAVED_VEHICLE_SAVED_TRAILER)
                            {
                                if (LAST_AVATAR_WHOS_SAVED_VEHICLE_WAS_USED.LastUsedSaveVehicleID != 0 && LAST_AVATAR_WHOS_SAVED_TRAILER_WAS_USED.LastUsedTrailerID != 0)
                                {
                                    var exited_saved_car_entry = from k in LAST_AVATAR_WHOS_SAVED_VEHICLE_WAS_USED.VirtualVehiclesPerZoneAndID where k.Key == LAST_AVATAR_WHOS_SAVED_VEHICLE_WAS_USED.LastUsedSaveVehicleID select k;
                                    if (exited_saved_car_entry.Any())
                                    {
                                        exited_saved_car_entry.First().Value.InRelatedVehicle = false;
                                    }
                                    if (!Function.Call<bool>(Hash.IS_PLAYER_SWITCH_IN_PROGRESS))
                                    {
                                        var opositeTrucker = HelperMethodsRep.UpdateExitedSavedCar(LAST_AVATAR_WHOS_SAVED_VEHICLE_WAS_USED, LAST_AVATAR_WHOS_SAVED_VEHICLE_WAS_USED.ActiveVehicles[LAST_AVATAR_WHOS_SAVED_VEHICLE_WAS_USED.LastUsedSaveVehicleID], LAST_AVATAR_WHOS_SAVED_TRAILER_WAS_USED.LastUsedTrailerID, true);
                                        HelperMethodsRep.UpdateSavedTrailer(LAST_AVATAR_WHOS_SAVED_TRAILER_WAS_USED, LAST_AVATAR_WHOS_SAVED_TRAILER_WAS_USED.ActiveVehicles[LAST_AVATAR_WHOS_SAVED_TRAILER_WAS_USED.LastUsedTrailerID], true, opositeTrucker);
                                    }

                                    if (NOTIFICATIONS_ENABLED_AT_STARTUP == 1 && UPDATE_SAVED_VEHICLES_POSITIONS == 1)
                                    {
                                        OPERATION_INFORMER.TypeOfOperation = OperationType.ExitedSavedVehicleWithSavedTrailer;
                                        OPERATION_INFORMER.VehicleOwner = LAST_AVATAR_WHOS_SAVED_VEHICLE_WAS_USED;
                                        OPERATION_INFORMER.TrailerOwner = LAST_AVATAR_WHOS_SAVED_TRAILER_WAS_USED;
                                        SAVED_VEHICLE_IN_USE = true;
                                    }
                                    SAVED_VEHICLE_SAVED_TRAILER = false;
                                    ATTACHED_TO_TRAILER = false;
                                    if (LOCATE_SAVED_VEHICLES)
                                    {
                                        HelperMethodsRep.RefreshBlips();
                                    }
                                }
                            }
                            if (SAVED_VEHICLE_UNSAVE_TRAILER)
                            {
                                if (LAST_AVATAR_WHOS_SAVED_VEHICLE_WAS_USED.LastUsedSaveVehicleID != 0)
                                {
                                    var exited_saved_car_entry = from k in LAST_AVATAR_WHOS_SAVED_VEHICLE_WAS_USED.VirtualVehiclesPerZoneAndID where k.Key == LAST_AVATAR_WHOS_SAVED_VEHICLE_WAS_USED.LastUsedSaveVehicleID select k;
                                    exited_saved_car_entry.First().Value.InRelatedVehicle = false;
                                }
                                if (!Function.Call<bool>(Hash.IS_PLAYER_SWITCH_IN_PROGRESS))
                                {
                                    HelperMethodsRep.UpdateExitedSavedCar(LAST_AVATAR_WHOS_SAVED_VEHICLE_WAS_USED, ACTIVE_AVATAR.Character.CurrentVehicle ?? ACTIVE_AVATAR.Character.LastVehicle, 0, false);
                                }
                                if (NOTIFICATIONS_ENABLED_AT_STARTUP == 1 && UPDATE_SAVED_VEHICLES_POSITIONS == 1)
                                {
                                    OPERATION_INFORMER.TypeOfOperation = OperationType.ExitedSavedVehicleWithUnsavedTrailer;
                                    OPERATION_INFORMER.VehicleOwner = LAST_AVATAR_WHOS_SAVED_VEHICLE_WAS_USED;
                                    SAVED_VEHICLE_IN_USE = true;
                                }
                                SAVED_VEHICLE_UNSAVE_TRAILER = false;
                                ATTACHED_TO_TRAILER = false;
                                if (LOCATE_SAVED_VEHICLES)
                                {
                                    HelperMethodsRep.RefreshBlips();
                                }
                            }
                            // A saved trailer towed by an unsaved vehicle is written back from
                            // LAST_AVATAR_WHOS_SAVED_TRAILER_WAS_USED, after the two truck cases
                            // above.
                            if (UNSAVED_VEHICLE_SAVED_TRAILER)
                            {
                                if (!Function.Call<bool>(Hash.IS_PLAYER_SWITCH_IN_PROGRESS))
                                {
                                    HelperMethodsRep.UpdateSavedTrailer(LAST_AVATAR_WHOS_SAVED_TRAILER_WAS_USED, LAST_AVATAR_WHOS_SAVED_TRAILER_WAS_USED.ActiveVehicles[LAST_AVATAR_WHOS_SAVED_TRAILER_WAS_USED.LastUsedTrailerID], false, 0);
                                }
                                if (NOTIFICATIONS_ENABLED_AT_STARTUP == 1 && UPDATE_SAVED_VEHICLES_POSITIONS == 1)
                                {
                                    OPERATION_INFORMER.TypeOfOperation = OperationType.ExitedUnsaveVehicleWithSavedTrailer;
                                    OPERATION_INFORMER.TrailerOwner = LAST_AVATAR_WHOS_SAVED_TRAILER_WAS_USED;
                                    SAVED_VEHICLE_IN_USE = true;
                                }
                                UNSAVED_VEHICLE_SAVED_TRAILER = false;
                                ATTACHED_TO_TRAILER = false;
                                if (LOCATE_SAVED_VEHICLES)
                                {
                                    HelperMethodsRep.RefreshBlips();
                                }
                            }
                        }
                        IN_SAVED_VEHICLE = false;
                    }
                    else if (UNSAVED_VEHICLE_SAVED_TRAILER)
                    {
                        if (!Function.Call<bool>(Hash.IS_PLAYER_SWITCH_IN_PROGRESS))
                        {
                            HelperMethodsRep.UpdateSavedTrailer(LAST_AVATAR_WHOS_SAVED_TRAILER_WAS_USED, LAST_AVATAR_WHOS_SAVED_TRAILER_WAS_USED.ActiveVehicles[LAST_AVATAR_WHOS_SAVED_TRAILER_WAS_USED.LastUsedTrailerID], false, 0);
                        }
                        if (NOTIFICATIONS_ENABLED_AT_STARTUP == 1 && UPDATE_SAVED_VEHICLES_POSITIONS == 1)
                        {
                            OPERATION_INFORMER.TypeOfOperation = OperationType.ExitedUnsaveVehicleWithSavedTrailer;
                            OPERATION_INFORMER.TrailerOwner = LAST_AVATAR_WHOS_SAVED_TRAILER_WAS_USED;
                            SAVED_VEHICLE_IN_USE = true;
                        }
                        UNSAVED_VEHICLE_SAVED_TRAILER = false;
                        ATTACHED_TO_TRAILER = false;

                        // In this branch, blips are refreshed regardless of LOCATE_SAVED_VEHICLES.
                        HelperMethodsRep.RefreshBlips();
                    }
                    RADIO_NAME = ""; RADIO_TUNNED = false;
                    DO_IT_ONCE = false;
                    IN_SAVED_VEHICLE = false;
                }
            }

            // Radio persistence for saved vehicles. _radioWitness holds the last station seen,
            // compared case-insensitively as text, and a change raises _radioTunned. Once the
            // stored station has been applied (_radioSet), a change while the player is in an
            // owned vehicle is written to the record at LAST_AVATAR_WHOS_SAVED_VEHICLE_WAS_USED's
            // LastUsedSaveVehicleID.
            if (Game.Player.Character.IsInVehicle())
            {
                if (LAST_AVATAR_WHOS_SAVED_VEHICLE_WAS_USED != null)
                {
                    if (!string.Equals(_radioWitness, Game.RadioStation.ToString(), StringComparison.InvariantCultureIgnoreCase)){ _radioTunned = true; _radioWitness = Game.RadioStation.ToString(); }
                    if (_radioTunned && _radioSet)
                    {
                        if (HelperMethodsRep.GetOwnerAvatar(Game.Player.Character.CurrentVehicle) != null)
                        {
                            LAST_AVATAR_WHOS_SAVED_VEHICLE_WAS_USED.VirtualVehiclesPerZoneAndID[LAST_AVATAR_WHOS_SAVED_VEHICLE_WAS_USED.LastUsedSaveVehicleID].RadioStation = Game.RadioStation;
                            ACTIVE_RADIO_STATION = Game.RadioStation.ToString();
                        }
                        _radioTunned = false;
                    }

                    // On the first call in an owned vehicle, the stored station is applied to both
                    // the vehicle and the game, and _radioSet is raised. Leaving the vehicle
                    // clears _radioSet, so each entry applies the station again. On the next call,
                    // if the applied station differs from the last one seen, that same value is
                    // written back to the record once.
                    if (!_radioSet && HelperMethodsRep.GetOwnerAvatar(Game.Player.Character.CurrentVehicle) != null)
                    {
                        Game.Player.Character.CurrentVehicle.IsRadioEnabled = true;
                        RadioStation regoRadio = LAST_AVATAR_WHOS_SAVED_VEHICLE_WAS_USED.VirtualVehiclesPerZoneAndID[LAST_AVATAR_WHOS_SAVED_VEHICLE_WAS_USED.LastUsedSaveVehicleID].RadioStation;
                        ACTIVE_RADIO_STATION = regoRadio.ToString();
                        Game.Player.Character.CurrentVehicle.RadioStation = regoRadio;
                        Game.RadioStation = regoRadio;
                        _radioSet = true;
                    }
                }
            }
            else
            {
                if (_radioSet) { _radioSet = false; }
            }

            if (Game.Player.Character.IsInVehicle())
            {
                // Runs once per entry while UPDATE_SAVED_VEHICLES_POSITIONS is 0, which includes
                // the whole of a switch. The stored position, heading and zone of the owned
                // vehicle are copied into TEMP_NO_POSITION_UPDATE_LIST under its ID, and
                // ContainsKey keeps the first snapshot for each ID. _no_pos_update_check is set
                // only when a snapshot is taken, so an unowned vehicle is checked again on each
                // call.
                if (!_no_pos_update_check && UPDATE_SAVED_VEHICLES_POSITIONS == 0)
                {
                    if (!Function.Call<bool>(Hash.IS_VEHICLE_ATTACHED_TO_TRAILER, Game.Player.Character.CurrentVehicle))
                    {
                        // GetGtaVirtualVehicleFromVehicle gives the owner's record for the live
                        // vehicle, so the snapshot holds that record's saved coordinates, not the
                        // vehicle's current ones.
                        var ownerAvatar = HelperMethodsRep.GetOwnerAvatar(Game.Player.Character.CurrentVehicle);
                        if (ownerAvatar != null)
                        {
                            var ownerVeh = HelperMethodsRep.GetGtaVirtualVehicleFromVehicle(Game.Player.Character.CurrentVehicle, ownerAvatar);
                            var saveData = new QuickVehDetails() { X = ownerVeh.PositionX, Y = ownerVeh.PositionY, Z = ownerVeh.PositionZ, H = ownerVeh.Heading, Zn = ownerVeh.SaveZone};
                            if (!TEMP_NO_POSITION_UPDATE_LIST.ContainsKey(ownerVeh.ID))
                            {
                                TEMP_NO_POSITION_UPDATE_LIST.Add(ownerVeh.ID, saveData);
                            }
                            _no_pos_update_check = true;
                        }
                    }
                    else
                    {
                        // With a trailer attached, snapshots are taken only when both truck and
                        // trailer have owners, trailer first and then truck, and any earlier
                        // snapshot for either ID is kept.
                        var TrailerVehicle = HelperMethodsRep.GetTrailer(Game.Player.Character.CurrentVehicle);

                        var truckerAvatar = HelperMethodsRep.GetOwnerAvatar(Game.Player.Character.CurrentVehicle);
                        var trailerAvatar = HelperMethodsRep.GetOwnerAvatar(TrailerVehicle);

                        if (truckerAvatar != null && trailerAvatar != null)
                        {
                            var truckerVeh = HelperMethodsRep.GetGtaVirtualVehicleFromVehicle(Game.Player.Character.CurrentVehicle, truckerAvatar);
                            var trailerVeh = HelperMethodsRep.GetGtaVirtualVehicleFromVehicle(TrailerVehicle, trailerAvatar);
                            
                            var saveTruckData = new QuickVehDetails() { X = truckerVeh.PositionX, Y = truckerVeh.PositionY, Z = truckerVeh.PositionZ, H = truckerVeh.Heading, Zn = truckerVeh.SaveZone };
                            var saveTrailData = new QuickVehDetails() { X = trailerVeh.PositionX, Y = trailerVeh.PositionY, Z = trailerVeh.PositionZ, H = trailerVeh.Heading, Zn = trailerVeh.SaveZone };
                            if (!TEMP_NO_POSITION_UPDATE_LIST.ContainsKey(trailerVeh.ID))
                            {
                                TEMP_NO_POSITION_UPDATE_LIST.Add(trailerVeh.ID, saveTrailData);
                            }
                            if (!TEMP_NO_POSITION_UPDATE_LIST.ContainsKey(truckerVeh.ID))
                            {
                                TEMP_NO_POSITION_UPDATE_LIST.Add(truckerVeh.ID, saveTruckData);
                            }
                            _no_pos_update_check = true;
                        }
                    }
                }
            }
            else
            {
                // Leaving the vehicle re-arms the snapshot check for the next entry.
                if (_no_pos_update_check)
                {
                    _no_pos_update_check = false;
                }
            }
        }
    }
}
