/*
 * Turns one-shot events raised by the main script into on-screen feedback: frontend sounds,
 * NativeUI big messages and custom notifications. On each tick the handler checks four static
 * flags on MainScript: SAVE_ACTION_PERFORMED, UNSAVE_ACTION_PERFORMED, VEHICLE_DESTROYED and
 * SAVED_VEHICLE_IN_USE. For every flag that is set, it reads OPERATION_INFORMER.TypeOfOperation to
 * choose a message, then clears that flag so the message is drawn once. Owner names and
 * saved-vehicle counts come from the VehicleOwner and TrailerOwner avatars on the same informer,
 * so the informer must be filled in before a flag is raised. ALL_CHARACTER_VEHICLES_MOD switches
 * most messages between a plain wording and one that names the owning character.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using NativeUI;
using GTA;
using GTA.Native;
using GTA.Math;

namespace GTA5_VEHICLES_PERSISTENCE
{
   /// <summary>
   /// Derives from NativeUI's BigMessageThread so that MessageInstance, the big-message handler it
   /// exposes, can draw the rank-up and shard messages. The class adds no state of its own and
   /// works entirely from MainScript's static fields.
   /// </summary>
   public class MessagesManagerScript : NativeUI.BigMessageThread
   {

      /// <summary>
      /// Hooks the tick handler once at construction. The script runtime then calls it on every
      /// tick, which lets the static flags act as a mailbox that is polled once per tick.
      /// </summary>
      public MessagesManagerScript()
      {
         Tick += new EventHandler(this.MessagesManagerScript_Tick);
      }

      /// <summary>
      /// Handles each set flag independently, in a fixed order: save, release, destruction, in-use.
      /// Every block reads the same TypeOfOperation. If two flags are raised on the same tick, only
      /// the block whose cases include that type draws anything, and the other set flags are still
      /// cleared without a message.
      /// </summary>
      void MessagesManagerScript_Tick(object sender, EventArgs e)
      {
         // On a successful save, two frontend sounds play, followed by either a rank-up big
         // message or, for the NoBigMessage variants, a short notification. On a refused save, an
         // error sound plays with a tinted notification.
         if (MainScript.SAVE_ACTION_PERFORMED)
         {
            if (MainScript.OPERATION_INFORMER.TypeOfOperation == OperationType.VehicleSaved)
            {
               // The -1 passed as sound id plays the sound without reserving an id, so nothing has
               // to be released afterwards.
               Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "UNDER_THE_BRIDGE", "HUD_AWARDS");
               Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "ScreenFlash", "1_6A", 1);
               // The third argument fills the rank slot of the rank-up message, so the number
               // shown is the entry count of the owner's VirtualVehiclesPerZoneAndID at the moment
               // this tick runs. For example, with five entries it displays 5. The 5000 is the
               // display time in milliseconds.
               MessageInstance.ShowRankupMessage("Vehicle Saved", "Total Number Of Saved Vehicles Now ", MainScript.OPERATION_INFORMER.VehicleOwner.VirtualVehiclesPerZoneAndID.Count, 5000);
            }

            if (MainScript.OPERATION_INFORMER.TypeOfOperation == OperationType.VehicleAndTrailerSaved)
            {
               Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "UNDER_THE_BRIDGE", "HUD_AWARDS");
               Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "ScreenFlash", "1_6A", 1);
               // Takes the count from VehicleOwner, so a truck-and-trailer save reports the truck
               // owner's total.
               MessageInstance.ShowRankupMessage("Truck-Trailer Saved", "Total Number Of Saved Vehicles Now ", MainScript.OPERATION_INFORMER.VehicleOwner.VirtualVehiclesPerZoneAndID.Count, 5000);
            }

            if (MainScript.OPERATION_INFORMER.TypeOfOperation == OperationType.TrailerSaved)
            {
               Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "UNDER_THE_BRIDGE", "HUD_AWARDS");
               Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "ScreenFlash", "1_6A", 1);
               // Trailer-only saves read TrailerOwner instead, so the informer must carry the
               // trailer's avatar for this case.
               MessageInstance.ShowRankupMessage("Trailer Saved", "Total Number Of Saved Vehicles Now ", MainScript.OPERATION_INFORMER.TrailerOwner.VirtualVehiclesPerZoneAndID.Count, 5000);
            }

            if (MainScript.OPERATION_INFORMER.TypeOfOperation == OperationType.NoSave)
            {
               Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "ERROR", "HUD_FRONTEND_DEFAULT_SOUNDSET", 1);
               // Tints the background of the notification drawn on the next line. It is set just
               // before drawing so that it applies to that notification.
               Function.Call(Hash._SET_NOTIFICATION_BACKGROUND_COLOR, 6);
               HelperMethodsRep.DrawCustomNotification("CHAR_LS_CUSTOMS", "Vehicle Already ", "Saved", 2500, 7, 0, false);
            }

            // This plain if starts a new if/else-if chain covering the three refusal cases below,
            // separate from the NoSave test above. Every test compares the same TypeOfOperation,
            // so at most one of them matches.
            if (MainScript.OPERATION_INFORMER.TypeOfOperation == OperationType.NoSaveOtherCharVehicle)
            {
               Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "ERROR", "HUD_FRONTEND_DEFAULT_SOUNDSET", 0);
               Function.Call(Hash._SET_NOTIFICATION_BACKGROUND_COLOR, 6);
               // Puts the owner's upper-cased name into the text, so a VehicleOwner named ann
               // gives "Can't Save " over "ANN's Vehicle". VehicleOwner and its Name must be
               // non-null, or the ToUpper call throws.
               HelperMethodsRep.DrawCustomNotification("CHAR_LS_CUSTOMS", "Can't Save ", string.Format("{0}'s Vehicle", MainScript.OPERATION_INFORMER.VehicleOwner.Name.ToUpper()), 2500, 7, 0, false);
            }

            else if (MainScript.OPERATION_INFORMER.TypeOfOperation == OperationType.NoSaveOtherCharTrailer)
            {
               Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "ERROR", "HUD_FRONTEND_DEFAULT_SOUNDSET", 0);
               Function.Call(Hash._SET_NOTIFICATION_BACKGROUND_COLOR, 6);
               // Here the name comes from TrailerOwner, the avatar the trailer is already saved
               // under. For example, it gives "Trailer Already Saved " over " By ANN".
               HelperMethodsRep.DrawCustomNotification("CHAR_LS_CUSTOMS", "Trailer Already Saved ", string.Format(" By {0}", MainScript.OPERATION_INFORMER.TrailerOwner.Name.ToUpper()), 2500, 7, 0, false);
            }

            else if (MainScript.OPERATION_INFORMER.TypeOfOperation == OperationType.NoSaveVehicleAndTrailer)
            {
               Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "ERROR", "HUD_FRONTEND_DEFAULT_SOUNDSET", 0);
               Function.Call(Hash._SET_NOTIFICATION_BACKGROUND_COLOR, 6);
               HelperMethodsRep.DrawCustomNotification("CHAR_LS_CUSTOMS", "Vehicle And Trailer", "Already Saved", 2500, 7, 0, false);
            }

            // The NoBigMessage variants play the same success sounds but show only a notification,
            // with a blank title and the outcome as its text. They form their own if/else-if
            // chain.
            if (MainScript.OPERATION_INFORMER.TypeOfOperation == OperationType.VehicleSavedNoBigMessage)
            {
               Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "UNDER_THE_BRIDGE", "HUD_AWARDS");
               Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "ScreenFlash", "1_6A", 1); 
               HelperMethodsRep.DrawCustomNotification("CHAR_LS_CUSTOMS", " ", "Vehicle Saved", 2500, 7, 20, false);
            }

            else if (MainScript.OPERATION_INFORMER.TypeOfOperation == OperationType.VehicleAndTrailerSavedNoBigMessage)
            {
               Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "UNDER_THE_BRIDGE", "HUD_AWARDS");
               Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "ScreenFlash", "1_6A", 1);
               HelperMethodsRep.DrawCustomNotification("CHAR_LS_CUSTOMS", " ", "Vehicle And Trailer Saved", 2500, 7, 20, false);
            }

            else if (MainScript.OPERATION_INFORMER.TypeOfOperation == OperationType.TrailerSavedNoBigMessage)
            {
               Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "UNDER_THE_BRIDGE", "HUD_AWARDS");
               Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "ScreenFlash", "1_6A", 1);
               HelperMethodsRep.DrawCustomNotification("CHAR_LS_CUSTOMS", " ", "Trailer Saved", 2500, 7, 20, false);
            }

            // Cleared after the branches so each save is reported once. Left set, the same message
            // would be drawn again on every following tick.
            MainScript.SAVE_ACTION_PERFORMED = false;
         }



         // Release feedback. With ALL_CHARACTER_VEHICLES_MOD on, the message names the owner;
         // otherwise it uses a generic wording. Both read the count when this tick runs.
         if (MainScript.UNSAVE_ACTION_PERFORMED)
         {
            // For a released vehicle, both the name and the count come from VehicleOwner.
            if (MainScript.OPERATION_INFORMER.TypeOfOperation == OperationType.UnsaveVehicle)
            {
               if (!MainScript.ALL_CHARACTER_VEHICLES_MOD)
               {
                  Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "LOSER", "HUD_AWARDS");
                  // Shows a shard with pure-white text on red for 5000 ms. The subtitle carries
                  // the owner's current VirtualVehiclesPerZoneAndID count, converted to text.
                  MessageInstance.ShowColoredShard("VEHICLE RELEASED", string.Format("TOTAL NUMBER OF SAVED VEHICLES NOW {0}", MainScript.OPERATION_INFORMER.VehicleOwner.VirtualVehiclesPerZoneAndID.Count.ToString()), HudColor.HUD_COLOUR_PURE_WHITE, HudColor.HUD_COLOUR_RED, 5000);
               }
               else
               {
                  Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "LOSER", "HUD_AWARDS");
                  // The title puts Name as stored, without upper-casing, in front of " VEHICLE
                  // RELEASED".
                  MessageInstance.ShowColoredShard(string.Format("{0} VEHICLE RELEASED", MainScript.OPERATION_INFORMER.VehicleOwner.Name), string.Format("TOTAL NUMBER OF SAVED VEHICLES NOW {0}", MainScript.OPERATION_INFORMER.VehicleOwner.VirtualVehiclesPerZoneAndID.Count.ToString()), HudColor.HUD_COLOUR_PURE_WHITE, HudColor.HUD_COLOUR_RED, 5000);
               }
            }

            // Starts a new if/else-if chain with the four cases after it. In the plain wording the
            // count is read from VehicleOwner; in the named wording both name and count are read
            // from TrailerOwner.
            if (MainScript.OPERATION_INFORMER.TypeOfOperation == OperationType.UnsaveTrailer)
            {
               if (!MainScript.ALL_CHARACTER_VEHICLES_MOD)
               {
                  Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "LOSER", "HUD_AWARDS");
                  MessageInstance.ShowColoredShard("TRAILER RELEASED", string.Format("TOTAL NUMBER OF SAVED VEHICLES NOW {0}", MainScript.OPERATION_INFORMER.VehicleOwner.VirtualVehiclesPerZoneAndID.Count.ToString()), HudColor.HUD_COLOUR_PURE_WHITE, HudColor.HUD_COLOUR_RED, 5000);
               }
               else
               {
                  Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "LOSER", "HUD_AWARDS");
                  MessageInstance.ShowColoredShard(string.Format("{0} TRAILER RELEASED", MainScript.OPERATION_INFORMER.TrailerOwner.Name), string.Format("TOTAL NUMBER OF SAVED VEHICLES NOW {0}", MainScript.OPERATION_INFORMER.TrailerOwner.VirtualVehiclesPerZoneAndID.Count.ToString()), HudColor.HUD_COLOUR_PURE_WHITE, HudColor.HUD_COLOUR_RED, 5000);
               }
            }

            else if (MainScript.OPERATION_INFORMER.TypeOfOperation == OperationType.NoUnsaveOtherCharVehicle)
            {
               Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "ERROR", "HUD_FRONTEND_DEFAULT_SOUNDSET", 0);
               Function.Call(Hash._SET_NOTIFICATION_BACKGROUND_COLOR, 6);
               // Refuses to release another character's vehicle. It reuses the error sound and
               // tint of the save refusals, with the owner's name upper-cased.
               HelperMethodsRep.DrawCustomNotification("CHAR_LS_CUSTOMS", "Can't Release", string.Format(" {0}'s Vehicle", MainScript.OPERATION_INFORMER.VehicleOwner.Name.ToUpper()), 2500, 7, 0, false);
            }

            else if (MainScript.OPERATION_INFORMER.TypeOfOperation == OperationType.NoUnsaveOtherCharTrailer)
            {
               Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "ERROR", "HUD_FRONTEND_DEFAULT_SOUNDSET", 0);
               Function.Call(Hash._SET_NOTIFICATION_BACKGROUND_COLOR, 6);
               HelperMethodsRep.DrawCustomNotification("CHAR_LS_CUSTOMS", "Can't Release", string.Format(" {0}'s Trailer", MainScript.OPERATION_INFORMER.TrailerOwner.Name.ToUpper()), 2500, 7, 0, false);
            }

            else if (MainScript.OPERATION_INFORMER.TypeOfOperation == OperationType.UnsaveVehicleAndTrailer)
            {
               // A truck released together with its trailer reports VehicleOwner's count, and in
               // named mode also VehicleOwner's name.
               if (!MainScript.ALL_CHARACTER_VEHICLES_MOD)
               {
                  Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "LOSER", "HUD_AWARDS");
                  MessageInstance.ShowColoredShard("TRUCKER & TRAILER RELEASED", string.Format("TOTAL NUMBER OF SAVED VEHICLES NOW {0}", MainScript.OPERATION_INFORMER.VehicleOwner.VirtualVehiclesPerZoneAndID.Count.ToString()), HudColor.HUD_COLOUR_PURE_WHITE, HudColor.HUD_COLOUR_RED, 5000);
               }
               else
               {
                  Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "LOSER", "HUD_AWARDS");
                  MessageInstance.ShowColoredShard(string.Format("{0} TRUCKER & TRAILER RELEASED", MainScript.OPERATION_INFORMER.VehicleOwner.Name), string.Format("TOTAL NUMBER OF SAVED VEHICLES NOW {0}", MainScript.OPERATION_INFORMER.VehicleOwner.VirtualVehiclesPerZoneAndID.Count.ToString()), HudColor.HUD_COLOUR_PURE_WHITE, HudColor.HUD_COLOUR_RED, 5000);
               }
            }

            else if (MainScript.OPERATION_INFORMER.TypeOfOperation == OperationType.NoUnsaveOtherVehicleAndTrailer)
            {
               // Only the all-characters mode shows anything for this case. With the mode off,
               // this branch draws nothing and the flag is still cleared at the end of the block.
               if (MainScript.ALL_CHARACTER_VEHICLES_MOD)
               {
                  Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "ERROR", "HUD_FRONTEND_DEFAULT_SOUNDSET", 0);
                  Function.Call(Hash._SET_NOTIFICATION_BACKGROUND_COLOR, 6);
                  // Names both owners, each passed through SetToTitleCase: the vehicle owner in
                  // the title and the trailer owner in the text. Both VehicleOwner and
                  // TrailerOwner must therefore be set.
                  HelperMethodsRep.DrawCustomNotification("CHAR_LS_CUSTOMS", string.Format("~x~Can't Release {0}'s ", HelperMethodsRep.SetToTitleCase(MainScript.OPERATION_INFORMER.VehicleOwner.Name)), string.Format("Vehicle And {0}'s Trailer", HelperMethodsRep.SetToTitleCase(MainScript.OPERATION_INFORMER.TrailerOwner.Name)), 2500, 7, 0, false);
               }

            }

            // Short-notification versions of the three release cases, in their own if/else-if
            // chain. Each plays the same losing sound but draws a notification instead of a shard,
            // so no count is shown.
            if (MainScript.OPERATION_INFORMER.TypeOfOperation == OperationType.UnsaveVehicleNoBigMessage)
            {
               if (!MainScript.ALL_CHARACTER_VEHICLES_MOD)
               {
                  Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "LOSER", "HUD_AWARDS");
                  HelperMethodsRep.DrawCustomNotification("CHAR_LS_CUSTOMS", " ", "Vehicle Released", 2500, 7, 8, false);
               }
               else
               {
                  Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "LOSER", "HUD_AWARDS");
                  HelperMethodsRep.DrawCustomNotification("CHAR_LS_CUSTOMS", " ", string.Format("{0}'s Vehicle Released", MainScript.OPERATION_INFORMER.VehicleOwner.Name), 2500, 7, 8, false);
               }
            }

            else if (MainScript.OPERATION_INFORMER.TypeOfOperation == OperationType.UnsaveTrailerNoBigMessage)
            {
               if (!MainScript.ALL_CHARACTER_VEHICLES_MOD)
               {
                  Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "LOSER", "HUD_AWARDS");
                  HelperMethodsRep.DrawCustomNotification("CHAR_LS_CUSTOMS", " ", "Trailer Released", 2500, 7, 8, false);
               }
               else
               {
                  Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "LOSER", "HUD_AWARDS");
                  HelperMethodsRep.DrawCustomNotification("CHAR_LS_CUSTOMS", " ", string.Format("{0}'s Trailer Released", MainScript.OPERATION_INFORMER.TrailerOwner.Name), 2500, 7, 8, false);
               }
            }

            else if (MainScript.OPERATION_INFORMER.TypeOfOperation == OperationType.UnsaveVehicleAndTrailerNoBigMessage)
            {
               if (!MainScript.ALL_CHARACTER_VEHICLES_MOD)
               {
                  Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "LOSER", "HUD_AWARDS");
                  HelperMethodsRep.DrawCustomNotification("CHAR_LS_CUSTOMS", " ", "Vehicle And Trailer Released", 2500, 7, 8, false);
               }
               else
               {
                  Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "LOSER", "HUD_AWARDS");
                  HelperMethodsRep.DrawCustomNotification("CHAR_LS_CUSTOMS", " ", string.Format("{0} Vehicle And Trailer Released", MainScript.OPERATION_INFORMER.VehicleOwner.Name), 2500, 7, 8, false);
               }

            }

            // Cleared unconditionally, even when no case matched, so an unexpected type is dropped
            // rather than retried on the next tick.
            MainScript.UNSAVE_ACTION_PERFORMED = false;
         }

         // Destruction feedback, raised through VEHICLE_DESTROYED. The big-message path also
         // resets the informer's VehicleHasBeenDestroyed field.
         if (MainScript.VEHICLE_DESTROYED)
         {
            if (MainScript.OPERATION_INFORMER.TypeOfOperation == OperationType.Destruction)
            {
               if (!MainScript.ALL_CHARACTER_VEHICLES_MOD)
               {
                  // In single-character mode the count comes from the active avatar, looked up in
                  // SCRIPT_HEART by its upper-cased name, rather than from VehicleOwner. The key
                  // must therefore match how SCRIPT_HEART entries are named.
                  GameAvatar activeAvatar = MainScript.SCRIPT_HEART[MainScript.ACTIVE_AVATAR.Name.ToUpper()];
                  Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "LOSER", "HUD_AWARDS", 1);
                  // Calls a native by its raw hash with a string argument. The same
                  // sound-and-native pair comes before every destruction message in this block.
                  Function.Call((Hash)0xB138AAB8A70D3C69, "GENERIC_FAILED");
                  MessageInstance.ShowColoredShard("VEHICLE DESTROYED", string.Format("TOTAL NUMBER OF SAVED VEHICLES NOW {0}", activeAvatar.VirtualVehiclesPerZoneAndID.Count.ToString()), HudColor.HUD_COLOUR_REDDARK, HudColor.HUD_COLOUR_RED, 5000);
                  // Reset only on the big-message path. The DestructionNoBigMessage branch below
                  // leaves VehicleHasBeenDestroyed unchanged.
                  MainScript.OPERATION_INFORMER.VehicleHasBeenDestroyed = false;
               }
               else
               {
                  GameAvatar gAv = MainScript.OPERATION_INFORMER.VehicleOwner;
                  Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "LOSER", "HUD_AWARDS", 1);
                  Function.Call((Hash)0xB138AAB8A70D3C69, "GENERIC_FAILED");
                  // Same shard as above, but the avatar comes from the informer and its
                  // upper-cased name starts the title; an owner named ann gives "ANN VEHICLE
                  // DESTROYED".
                  MessageInstance.ShowColoredShard(string.Format("{0} VEHICLE DESTROYED", gAv.Name.ToUpper()), string.Format("TOTAL NUMBER OF SAVED VEHICLES NOW {0}", gAv.VirtualVehiclesPerZoneAndID.Count.ToString()), HudColor.HUD_COLOUR_REDDARK, HudColor.HUD_COLOUR_RED, 5000);
                  MainScript.OPERATION_INFORMER.VehicleHasBeenDestroyed = false;
               }
            }

            // Short destruction notice. In named mode, both the notification icon and the title
            // are derived from VehicleOwner's name.
            if (MainScript.OPERATION_INFORMER.TypeOfOperation == OperationType.DestructionNoBigMessage)
            {
               if (!MainScript.ALL_CHARACTER_VEHICLES_MOD)
               {
                  Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "LOSER", "HUD_AWARDS", 1);
                  Function.Call((Hash)0xB138AAB8A70D3C69, "GENERIC_FAILED");
                  HelperMethodsRep.DrawCustomNotification("CHAR_LS_CUSTOMS", " ", "Vehicle Destroyed...", 2500, 7, 6, false);
               }
               else
               {
                  // An owner named OTHERS, compared case-insensitively, gets the CHAR_SOCIAL_CLUB
                  // icon. Any other owner gets an icon name built as CHAR_ followed by the
                  // SetToTitleCase result of the name. The same split repeats through the in-use
                  // block below.
                  if (!String.Equals(MainScript.OPERATION_INFORMER.VehicleOwner.Name, "OTHERS", StringComparison.CurrentCultureIgnoreCase))
                  {
                     Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "LOSER", "HUD_AWARDS", 1);
                     Function.Call((Hash)0xB138AAB8A70D3C69, "GENERIC_FAILED");
                     HelperMethodsRep.DrawCustomNotification(string.Format("CHAR_{0}", HelperMethodsRep.SetToTitleCase(MainScript.OPERATION_INFORMER.VehicleOwner.Name)), string.Format("{0}'s", HelperMethodsRep.SetToTitleCase(MainScript.OPERATION_INFORMER.VehicleOwner.Name)), " Vehicle Destroyed...", 2000, 7, 6, false);
                  }
                  else
                  {
                     Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "LOSER", "HUD_AWARDS", 1);
                     Function.Call((Hash)0xB138AAB8A70D3C69, "GENERIC_FAILED");
                     HelperMethodsRep.DrawCustomNotification("CHAR_SOCIAL_CLUB", string.Format("{0}'s ", HelperMethodsRep.SetToTitleCase(MainScript.OPERATION_INFORMER.VehicleOwner.Name)), " Vehicle Destroyed", 2000, 7, 6, false);
                  }

               }

            }
            // Cleared whether or not either destruction case matched, so each raised flag yields
            // at most one notice.
            MainScript.VEHICLE_DESTROYED = false;
         }

         // In-use feedback for entering or leaving saved vehicles and trailers. These
         // notifications play no sound. Each case has a plain wording and, in all-characters mode,
         // a named wording that follows the OTHERS test.
         if (MainScript.SAVED_VEHICLE_IN_USE)
         {
            // Entering a saved vehicle with no trailer involved reads only VehicleOwner.
            if (MainScript.OPERATION_INFORMER.TypeOfOperation == OperationType.EnteredSavedVehicle)
            {
               if (!MainScript.ALL_CHARACTER_VEHICLES_MOD)
               {
                  HelperMethodsRep.DrawCustomNotification("CHAR_LS_CUSTOMS", " ", "In Saved Vehicle", 2500, 7, 0, false);
               }
               else
               {
                  if (!String.Equals(MainScript.OPERATION_INFORMER.VehicleOwner.Name, "OTHERS", StringComparison.CurrentCultureIgnoreCase))
                  {
                     HelperMethodsRep.DrawCustomNotification(string.Format("CHAR_{0}", HelperMethodsRep.SetToTitleCase(MainScript.OPERATION_INFORMER.VehicleOwner.Name)), string.Format("In {0}'s", HelperMethodsRep.SetToTitleCase(MainScript.OPERATION_INFORMER.VehicleOwner.Name)), " Saved Vehicle", 2000, 7, 0, false);
                  }
                  else
                  {
                     HelperMethodsRep.DrawCustomNotification("CHAR_SOCIAL_CLUB", string.Format("In {0}'s ", HelperMethodsRep.SetToTitleCase(MainScript.OPERATION_INFORMER.VehicleOwner.Name)), " Saved Vehicle", 2000, 7, 0, false);
                  }
               }

            }

            // Exit cases report the stored position as updated. This code only displays that
            // message and changes no stored data.
            if (MainScript.OPERATION_INFORMER.TypeOfOperation == OperationType.ExitedSavedVehicle)
            {
               if (!MainScript.ALL_CHARACTER_VEHICLES_MOD)
               {
                  HelperMethodsRep.DrawCustomNotification("CHAR_LS_CUSTOMS", "Vehicle Position", " Updated", 2500, 7, 0, false);
               }
               else
               {
                  if (!String.Equals(MainScript.OPERATION_INFORMER.VehicleOwner.Name, "OTHERS", StringComparison.CurrentCultureIgnoreCase))
                  {
                     HelperMethodsRep.DrawCustomNotification(string.Format("CHAR_{0}", HelperMethodsRep.SetToTitleCase(MainScript.OPERATION_INFORMER.VehicleOwner.Name)), string.Format("{0}'s Vehicle", HelperMethodsRep.SetToTitleCase(MainScript.OPERATION_INFORMER.VehicleOwner.Name)), " Position Updated", 2000, 7, 0, false);

                  }
                  else
                  {
                     HelperMethodsRep.DrawCustomNotification("CHAR_SOCIAL_CLUB", string.Format("{0}'s Position ", HelperMethodsRep.SetToTitleCase(MainScript.OPERATION_INFORMER.VehicleOwner.Name)), " Updated", 2000, 7, 0, false);

                  }
               }
            }

            if (MainScript.OPERATION_INFORMER.TypeOfOperation == OperationType.EnteredSavedVehicleWithSavedTrailer)
            {
               if (!MainScript.ALL_CHARACTER_VEHICLES_MOD)
               {
                  // ~n~ is the game's line-break token, so the text shows "In Saved Vehicle" and
                  // "Saved Trailer" on two lines.
                  HelperMethodsRep.DrawCustomNotification("CHAR_LS_CUSTOMS", " ", "In Saved Vehicle~n~Saved Trailer", 2500, 7, 0, false);
               }
               else
               {
                  if (!String.Equals(MainScript.OPERATION_INFORMER.VehicleOwner.Name, "OTHERS", StringComparison.CurrentCultureIgnoreCase))
                  {
                     // Needs both owners: VehicleOwner for the icon and title, TrailerOwner for
                     // the text.
                     HelperMethodsRep.DrawCustomNotification(string.Format("CHAR_{0}", HelperMethodsRep.SetToTitleCase(MainScript.OPERATION_INFORMER.VehicleOwner.Name)), string.Format("In {0}'s", HelperMethodsRep.SetToTitleCase(MainScript.OPERATION_INFORMER.VehicleOwner.Name)), string.Format(" Saved Vehicle Attached To {0}'s Trailer", HelperMethodsRep.SetToTitleCase(MainScript.OPERATION_INFORMER.TrailerOwner.Name)), 2000, 7, 0, false);
                  }
                  else
                  {
                     HelperMethodsRep.DrawCustomNotification("CHAR_SOCIAL_CLUB", string.Format("In {0}'s ", HelperMethodsRep.SetToTitleCase(MainScript.OPERATION_INFORMER.VehicleOwner.Name)), string.Format(" Saved Vehicle Attached To {0}'s TRAILER", HelperMethodsRep.SetToTitleCase(MainScript.OPERATION_INFORMER.TrailerOwner.Name)), 2000, 7, 0, false);
                  }
               }

            }

            // Leaving a saved vehicle that pulls a saved trailer reports both as updated. In named
            // mode it draws on both owners' names.
            if (MainScript.OPERATION_INFORMER.TypeOfOperation == OperationType.ExitedSavedVehicleWithSavedTrailer)
            {
               if (!MainScript.ALL_CHARACTER_VEHICLES_MOD)
               {
                  HelperMethodsRep.DrawCustomNotification("CHAR_LS_CUSTOMS", " ", "Vehicle And Trailer Updated", 2500, 7, 0, false);
               }
               else
               {
                  if (!String.Equals(MainScript.OPERATION_INFORMER.VehicleOwner.Name, "OTHERS", StringComparison.CurrentCultureIgnoreCase))
                  {
                     HelperMethodsRep.DrawCustomNotification(string.Format("CHAR_{0}", HelperMethodsRep.SetToTitleCase(MainScript.OPERATION_INFORMER.VehicleOwner.Name)), string.Format("{0}'S", HelperMethodsRep.SetToTitleCase(MainScript.OPERATION_INFORMER.VehicleOwner.Name)), string.Format(" Vehicle And {0}'s Trailer Updated", HelperMethodsRep.SetToTitleCase(MainScript.OPERATION_INFORMER.TrailerOwner.Name)), 2000, 7, 0, false);

                  }
                  else
                  {
                     HelperMethodsRep.DrawCustomNotification("CHAR_SOCIAL_CLUB", string.Format("{0}'S ", HelperMethodsRep.SetToTitleCase(MainScript.OPERATION_INFORMER.VehicleOwner.Name)), string.Format(" Vehicle And {0}'s Trailer Updated", HelperMethodsRep.SetToTitleCase(MainScript.OPERATION_INFORMER.TrailerOwner.Name)), 2000, 7, 0, false);

                  }
               }
            }

            // The vehicle here is not saved, so the named wording reads only TrailerOwner. Both
            // wordings keep the CHAR_LS_CUSTOMS icon.
            if (MainScript.OPERATION_INFORMER.TypeOfOperation == OperationType.EnteredUnsaveVehicleWithSavedTrailer)
            {
               if (!MainScript.ALL_CHARACTER_VEHICLES_MOD)
               {
                  HelperMethodsRep.DrawCustomNotification("CHAR_LS_CUSTOMS", " ", "In Vehicle Attached To Saved Trailer", 2500, 7, 0, false);
               }
               else
               {
                  HelperMethodsRep.DrawCustomNotification("CHAR_LS_CUSTOMS", "In Vehicle ", string.Format("Attached To {0}'s Trailer", HelperMethodsRep.SetToTitleCase(MainScript.OPERATION_INFORMER.TrailerOwner.Name)), 2000, 7, 0, false);

               }

            }

            if (MainScript.OPERATION_INFORMER.TypeOfOperation == OperationType.ExitedUnsaveVehicleWithSavedTrailer)
            {
               if (!MainScript.ALL_CHARACTER_VEHICLES_MOD)
               {
                  HelperMethodsRep.DrawCustomNotification("CHAR_LS_CUSTOMS", " ", "Trailer Updated", 2500, 7, 0, false);
               }
               else
               {
                  // Here the OTHERS test and the icon use TrailerOwner, because only the trailer
                  // is saved.
                  if (!String.Equals(MainScript.OPERATION_INFORMER.TrailerOwner.Name, "OTHERS", StringComparison.CurrentCultureIgnoreCase))
                  {
                     // The title upper-cases the raw Name, while the icon uses the SetToTitleCase
                     // form; a trailer owner named ann gives the title "ANN's".
                     HelperMethodsRep.DrawCustomNotification(string.Format("CHAR_{0}", HelperMethodsRep.SetToTitleCase(MainScript.OPERATION_INFORMER.TrailerOwner.Name)), string.Format("{0}'s", MainScript.OPERATION_INFORMER.TrailerOwner.Name.ToUpper()), " Trailer Updated", 2000, 7, 0, false);
                  }
                  else
                  {
                     HelperMethodsRep.DrawCustomNotification("CHAR_SOCIAL_CLUB", string.Format("{0}'s ", HelperMethodsRep.SetToTitleCase(MainScript.OPERATION_INFORMER.TrailerOwner.Name)), " Trailer Updated", 2000, 7, 0, false);
                  }
               }
            }

            // A saved vehicle pulling an unsaved trailer reads only VehicleOwner, and the wording
            // calls the trailer free.
            if (MainScript.OPERATION_INFORMER.TypeOfOperation == OperationType.EnteredSavedVehicleWithUnsavedTrailer)
            {
               if (!MainScript.ALL_CHARACTER_VEHICLES_MOD)
               {
                  HelperMethodsRep.DrawCustomNotification("CHAR_LS_CUSTOMS", " ", "In Saved Vehicle~n~Free Trailer", 2500, 7, 0, false);
               }
               else
               {
                  if (!String.Equals(MainScript.OPERATION_INFORMER.VehicleOwner.Name, "OTHERS", StringComparison.CurrentCultureIgnoreCase))
                  {
                     HelperMethodsRep.DrawCustomNotification(string.Format("CHAR_{0}", HelperMethodsRep.SetToTitleCase(MainScript.OPERATION_INFORMER.VehicleOwner.Name)), string.Format("In {0}'s", HelperMethodsRep.SetToTitleCase(MainScript.OPERATION_INFORMER.VehicleOwner.Name)), " Saved Vehicle Attached To Free Trailer", 2500, 7, 0, false);
                  }
                  else
                  {
                     HelperMethodsRep.DrawCustomNotification("CHAR_SOCIAL_CLUB", string.Format("In {0}'S ", HelperMethodsRep.SetToTitleCase(MainScript.OPERATION_INFORMER.VehicleOwner.Name)), " Saved Vehicle Attached To Free Trailer", 2500, 7, 0, false);
                  }
               }

            }

            // Leaving a saved vehicle with an unsaved trailer reports that only the vehicle was
            // updated.
            if (MainScript.OPERATION_INFORMER.TypeOfOperation == OperationType.ExitedSavedVehicleWithUnsavedTrailer)
            {
               if (!MainScript.ALL_CHARACTER_VEHICLES_MOD)
               {
                  HelperMethodsRep.DrawCustomNotification("CHAR_LS_CUSTOMS", " ", "Vehicle Only Updated", 2500, 7, 0, false);
               }
               else
               {
                  if (!String.Equals(MainScript.OPERATION_INFORMER.VehicleOwner.Name, "OTHERS", StringComparison.CurrentCultureIgnoreCase))
                  {
                     HelperMethodsRep.DrawCustomNotification(string.Format("CHAR_{0}", HelperMethodsRep.SetToTitleCase(MainScript.OPERATION_INFORMER.VehicleOwner.Name)), string.Format("{0}'S", MainScript.OPERATION_INFORMER.VehicleOwner.Name.ToUpper()), " Vehicle Only Updated", 2500, 7, 0, false);

                  }
                  else
                  {
                     HelperMethodsRep.DrawCustomNotification("CHAR_SOCIAL_CLUB", string.Format("{0}'S ", HelperMethodsRep.SetToTitleCase(MainScript.OPERATION_INFORMER.VehicleOwner.Name)), " Vehicle Only Updated", 2500, 7, 0, false);

                  }
               }

            }

            // Cleared last, after all eight in-use cases have been tested, so each entry or exit
            // event produces at most one notification.
            MainScript.SAVED_VEHICLE_IN_USE = false;
         }
      }
   }
}
