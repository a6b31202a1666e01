/*
 * Drives the F7 mod menu with key presses and reads the host's "[screen]" lines. Each line renders
 * the current page as a title, then items separated by " / ", with ">" before the selected item.
 * InOrder checks that a series of screens appears one after another, which tests the path of
 * navigation rather than mere presence. After the menu changes, the tests read the copied ini to
 * see which settings were written. They also use Saves and the printed messages to see which
 * changes took effect at once. InAdder holds three commands joined by newlines; Play writes it
 * with WriteLine, so the host reads them as three separate lines.
 */
using System.IO;
using Xunit;

namespace VehiclesPersistence.Tests
{
    /// <summary>The mod menu (F7): startup settings, gameplay settings and keys.</summary>
    public class ModMenuTests
    {
        /// <summary>
        /// Spawns an adder, walks beside it and gets in, as the setup for tests that need the
        /// player seated.
        /// </summary>
        const string InAdder = "spawn adder 300 300 0\ngoto 300 302 0\nenter";

        /// <summary>Each part is found in the text after the one before it.</summary>
        static void InOrder(string text, params string[] parts)
        {
            // at marks where the search for the next part begins. Starting at 0, the first part
            // may lie anywhere in the text.
            int at = 0;
            foreach (string part in parts)
            {
                int found = text.IndexOf(part, at);
                Assert.True(found >= 0, "not found after position " + at + ": " + part);
                // Moving past the end of the match stops two parts from matching the same text.
                // For example, in "BA B" with parts "A" then "B", A is found at 1, at becomes 2,
                // and B is then found at 3.
                at = found + part.Length;
            }
        }

        [Fact]
        public void TheMenuKeyOpensAndClosesTheMenuTheArrowsReturnAndBackMoveInItAndThePadOpensIt()
        {
            using (var game = new GameFolder())
            {
                // The sequence is: F7 opens the menu, Down selects GAMEPLAY, Return enters it and
                // Back leaves it. F7 then closes the menu, shown as nothing drawn, and the pad
                // pair reopens it on the page last shown.
                string output = game.Play("tick", "press F7", "press Down", "press Return", "press Back", "press F7", "tick", "pad 69 74", "tick");
                InOrder(output,
                    "[screen] Vehicles Persistence | Version 1.0 / > STARTUPS + / GAMEPLAY + / KEYS +",
                    "[screen] Vehicles Persistence | Version 1.0 / STARTUPS + / > GAMEPLAY + / KEYS +",
                    "[screen] Vehicles Persistence | GAMEPLAY / > Active Session Settings + / Single Character Vehicles Blips Color + / Franklin's Blips Colors + {Franklin}",
                    "[screen] Vehicles Persistence | Version 1.0 / STARTUPS + / > GAMEPLAY +",
                    "[screen] (nothing drawn)",
                    "[screen] Vehicles Persistence | Version 1.0 / STARTUPS + / > GAMEPLAY +");
            }
        }

        [Fact]
        public void AStartupCheckboxAppliesIsMirroredAndWrittenWhileAnActiveSessionCheckboxOnlyApplies()
        {
            using (var game = new GameFolder())
            {
                // Big messages are turned off so that any save feedback would have to come as a
                // notification. The count of notifications below then shows which messages the
                // unchecked boxes suppressed.
                game.Set("ENABLE_BIG_MESSAGES", "0");
                // The navigation unchecks Enable Notifications under STARTUPS, then Show
                // Notifications under Active Session Settings. Up then moves to the gamepad
                // checkbox and Return unchecks it. The menu closes, F9 saves and the pad pair is
                // pressed.
                string output = game.Play("tick", InAdder, "press F7", "press Return", "press Return", "press Back", "press Down", "press Return",
                    "press Return", "press Up", "press Return", "press F7", "tick", "press F9", "tick 5", "pad 69 74", "tick");
                InOrder(output, "STARTUPS / > Enable Notifications [ ]", "Active Session Settings / > Show Notifications [ ]",
                    "> Enable Mod's Gamepad Support [ ]", "[notification] Mod's Gamepad Support Disabled...");
                Assert.Single(game.Saves("Franklin"));
                // The only notification printed is the gamepad-disabled one; the save itself shows
                // none because notifications were switched off.
                Assert.Single(output.Split('\n'), l => l.StartsWith("[notification]"));
                string ini = File.ReadAllText(game.Ini);
                // The startup checkbox is written to the ini as 0, while the gamepad setting
                // changed in the active session stays 1 there.
                Assert.Contains("ENABLE_NOTIFICATIONS_AT_STARTUP=0", ini);
                Assert.Contains("ENABLE_MOD_GAMEPAD_SUPPORT=1", ini);
            }
        }

        [Fact]
        public void ASingleCharacterBlipColourChangesTheBlipAndTheIniAndTheDisabledCharacterListsDoNotChange()
        {
            using (var game = new GameFolder())
            {
                // After saving the adder, Right raises the active and last-used blip colour from 5
                // to 6, and the ticks let the blip be rebuilt. The navigation then opens
                // Franklin's list and presses Right on its disabled entry.
                string output = game.Play("tick", InAdder, "press F9", "tick 3", "press F7", "press Down", "press Return", "press Down", "press Return",
                    "press Down", "press Right", "tick 6", "press Back", "press Down", "press Return", "press Right", "tick");
                // Franklin's default colour stays at 2 and is marked disabled, so Right had no
                // effect in single-character mode.
                InOrder(output, "Active & Last Used Vehicle Blips Color < 6 >", "Franklin's Blips Colors / > Default Blips Color < 2 > (disabled)");
                Assert.Matches(@"\[blip\] created #\d+ PersonalVehicleCar colour 6 on ADDER", output);
                // The single-character page never shows this combination of values, so neither
                // list changed its other entries.
                Assert.DoesNotContain("Default Blips Color < 3 > / Active & Last Used Vehicle Blips Color < 25 >", output);
                string ini = File.ReadAllText(game.Ini);
                Assert.Contains("ACTIVE_CHARACTER_VEHICLES_ONLY_ACTIVE_AND_LAST_USED_SAVED_VEHICLE_BLIP_COLOR=6", ini);
                // Only the key that was edited changes in the ini; the single-character default
                // and Franklin's default keep their values.
                Assert.Contains("ACTIVE_CHARACTER_VEHICLES_ONLY_DEFAULT_BLIP_COLOR=3", ini);
                Assert.Contains("FRANKLIN_DEFAULT_BLIP_COLOR=2", ini);
            }
        }

        [Fact]
        public void InAllCharactersModeACharacterBlipColourChangesItsBlipsAndTheIniKeyTheModReads()
        {
            using (var game = new GameFolder())
            {
                game.Set("ALL_CHARACTERS_VEHICLES_AVAILABLE", "1");
                // Michael saves a bati and then the adder. The menu is opened on Michael's blip
                // colours, and Right moves his default colour from 38 to 39.
                string output = game.Play("tick", "switch Michael", "tick 8", "spawn bati 310 300 0", "goto 310 302 0", "enter", "press F9", "tick 3",
                    "exit", InAdder, "press F9", "tick 3", "press F7", "press Down", "press Return", "press Down", "press Down", "press Down",
                    "press Return", "press Right", "tick 12");
                // The bati's blip is rebuilt with the new colour, and the menu line shows the same
                // value.
                InOrder(output, "PersonalVehicleBike colour 38 'BATI'", "Michael's Blips Colors / > Default Blips Color < 38 >",
                    "PersonalVehicleBike colour 39 'BATI'", "Michael's Blips Colors / > Default Blips Color < 39 >");
                string ini = File.ReadAllText(game.Ini);
                // The value is written under the key spelled without an underscore between BLIP
                // and COLOR, and the underscored spelling does not appear in the ini.
                Assert.Contains("MICHAEL_DEFAULT_BLIPCOLOR=39", ini);
                Assert.DoesNotContain("MICHAEL_DEFAULT_BLIP_COLOR", ini);
            }
        }

        [Fact]
        public void AKeysListRebindsTheKeyAtOnceAndReturnWritesIt()
        {
            using (var game = new GameFolder())
            {
                // Up from the top selects KEYS, the last item. Return opens the list, and two
                // Rights move the Save Vehicle key to F11. Return writes the choice. F9 and then
                // F11 are pressed in the adder.
                string output = game.Play("tick", InAdder, "press F7", "press Up", "press Return", "press Right", "press Right", "press Return",
                    "press F7", "tick", "press F9", "tick 3", "press F11", "tick 3");
                Assert.Contains("KEYS / > Save Vehicle Key < F11 = 122 >", output);
                Assert.Single(game.Saves("Franklin"));
                Assert.Contains("[big message] Vehicle Saved | Total Number Of Saved Vehicles Now 1", output);
                // No "Already" message means F9 no longer saved; otherwise the F11 press would
                // have hit a vehicle that was already saved.
                Assert.DoesNotContain("Already", output);
                // 122 is the value the menu shows beside F11.
                Assert.Contains("SAVE_VEHICLES=122", File.ReadAllText(game.Ini));
            }
        }
    }
}
