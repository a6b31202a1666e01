/*
 * Tests what happens to a saved vehicle while the game runs: its stored position on leaving, the
 * details panel, the map key, destruction and gamepad shortcuts. Most tests begin with SaveAdder,
 * which saves an adder at (300, 300) with Franklin seated, and then append their own commands
 * through Commands. After and Screens slice the output. After returns what follows a marker line,
 * such as the host's "is at" report after a goto. Screens keeps only the drawn screen text, so
 * panel sequences can be compared exactly. The stored position and zone are read back from the
 * save's XML, and blip colours from the host's blip lines.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace VehiclesPersistence.Tests
{
    /// <summary>Saved vehicles in play: position on exit, details panel, map key, destruction, gamepad shortcuts.</summary>
    public class SavedVehiclesInPlayTests
    {
        /// <summary>
        /// Leaves the player seated in the saved adder at (300, 300), which most tests below rely
        /// on.
        /// </summary>
        static readonly string[] SaveAdder = { "spawn adder 300 300 0", "goto 300 302 0", "enter", "press F9", "tick 3" };

        /// <summary>
        /// Returns a new array, so the shared SaveAdder is never changed.
        /// </summary>
        static string[] Commands(params string[] more) => SaveAdder.Concat(more).ToArray();

        /// <summary>What was printed after the first line holding the marker.</summary>
        static string After(string output, string marker)
        {
            // Ordinal search, so the match does not depend on the current culture.
            int at = output.IndexOf(marker, StringComparison.Ordinal);
            Assert.True(at >= 0, "not printed: " + marker);
            // The marker itself is cut off; only later output is returned.
            return output.Substring(at + marker.Length);
        }

        /// <summary>
        /// Split('\n') leaves a trailing '\r' on output with CRLF line ends, so it is trimmed
        /// before comparing. Substring(9) removes the "[screen] " prefix.
        /// </summary>
        static string[] Screens(string output) => output.Split('\n').Where(l => l.StartsWith("[screen] ")).Select(l => l.Substring(9).TrimEnd('\r')).ToArray();

        [Fact]
        public void LeavingASavedVehicleStoresItsNewPositionAndZoneOnlyWhenUpdatesAreOn()
        {
            // Each setting runs in its own fresh folder so the two saves cannot mix.
            foreach (string update in new[] { "1", "0" })
                using (var game = new GameFolder())
                {
                    game.Set("UPDATE_SAVED_VEHICLES_POSITIONS", update);
                    game.Play(Commands("goto 1500 300 0", "exit"));
                    string save = File.ReadAllText(Assert.Single(game.Saves("Franklin")));
                    // With updates on, the save moves to X 1500 and zone Z2_0. With updates off,
                    // it keeps X 300 and zone Z0_0 from the time it was saved.
                    Assert.Contains(update == "1" ? "<PositionX>1500</PositionX>" : "<PositionX>300</PositionX>", save);
                    Assert.Contains(update == "1" ? "<SaveZone>Z2_0</SaveZone>" : "<SaveZone>Z0_0</SaveZone>", save);
                }
        }

        [Fact]
        public void WithUpdatesOffAVehicleBroughtBackToItsStoredPlaceIsListedOnceAndComesBackOnce()
        {
            using (var game = new GameFolder())
            {
                game.Set("UPDATE_SAVED_VEHICLES_POSITIONS", "0");
                // Away and back twice, then all characters' vehicles on, Michael, off (Franklin's are cleared) and on again.
                string output = game.Play(Commands("goto 300 480 0", "exit", "tick 3", "goto 300 -300 0", "tick 3", "goto 300 200 0", "tick 3",
                    "goto 300 302 0", "enter", "tick 3", "goto 300 480 0", "exit", "tick 3", "press F7", "press Down", "press Return", "press Return",
                    "press Down", "press Down", "press Down", "press Return", "switch Michael", "tick 10", "press Return", "tick 3", "press Return", "tick 3"));
                // Only the output after the switch to Michael is checked, and exactly one
                // appearance of the adder must be printed there.
                Assert.Single(After(output, "the player is now Michael").Split('\n'), l => l.StartsWith("[world] appeared: ADDER"));
            }
        }

        [Fact]
        public void LeavingASavedHelicopterHoveringKeepsItsStoredPlace()
        {
            using (var game = new GameFolder())
            {
                // The buzzard is left hovering at a height of 80 away from its saved spot.
                game.Play("spawn buzzard 300 300 0", "goto 300 302 0", "enter", "press F9", "tick 3", "goto 330 300 80", "exit", "tick 2");
                string save = File.ReadAllText(Assert.Single(game.Saves("Franklin")));
                // With updates on by default, the save still keeps its ground position: X 300 and
                // Z 0.
                Assert.Contains("<PositionX>300</PositionX>", save);
                Assert.Contains("<PositionZ>0</PositionZ>", save);
            }
        }

        [Fact]
        public void TheDetailsPanelShowsTheSavedVehicleAndTheDetailsKeyHidesAndShowsIt()
        {
            using (var game = new GameFolder())
            {
                // Details are set to auto-hide at startup, and big messages are off so no message
                // is drawn as a screen line between panels.
                game.Set("AUTO_HIDE_SAVED_VEHICLES_DETAILS_AT_STARTUP", "1");
                game.Set("ENABLE_BIG_MESSAGES", "0");
                string output = game.Play("spawn buzzard 300 300 0", "goto 300 302 0", "enter", "press F9", "goto 300 302 50", "tick 3",
                    "press F5", "tick 3", "press F5", "tick 3", "exit", "spawn bati 320 300 0", "goto 320 302 0", "enter", "tick 3");
                // The altitude shows as 050.0 ft for a Z of 50; every flag reads NO for the
                // spawned buzzard.
                string panel = "Saved Vehicle Details / Alt : 050.0 ft / BulletProof Tyre NO / Invincible NO / Fireproof NO / Explosion Proof NO / BulletProof Body NO / Radio Station Name Non Stop Pop FM";
                // An exact comparison of the full sequence. The panel is shown, F5 hides it, F5
                // shows it again and leaving the vehicle clears it, so any extra screen line
                // fails.
                Assert.Equal(new[] { panel, "(nothing drawn)", panel, "(nothing drawn)" }, Screens(After(output, "is at (300, 302, 50)")));
                // The unsaved bati gets no details panel.
                Assert.DoesNotContain("Saved Vehicle Details", After(output, "got into BATI"));
            }
        }

        [Fact]
        public void NoDetailsPanelWhenTheWindowIsOff()
        {
            using (var game = new GameFolder())
            {
                game.Set("ENABLE_SAVED_VEHICLE_DETAILS_WINDOW", "0");
                // With the window off, no panel is drawn, yet the save is still written.
                Assert.DoesNotContain("Saved Vehicle Details", game.Play(Commands("tick 3")));
                Assert.Single(game.Saves("Franklin"));
            }
        }

        [Fact]
        public void TheMapKeyRemovesTheSavedVehiclesBlipsAndBringsThemBack()
        {
            using (var game = new GameFolder())
            {
                string output = game.Play(Commands("exit", "tick 3", "goto 297 300 0", "press F6", "tick 3", "goto 296 300 0", "press F6", "tick 3"));
                // The hidden text is cut between the two "is at" markers. It takes what follows
                // the first marker and removes what follows the second one.
                string hidden = After(output, "is at (297, 300, 0)");
                hidden = hidden.Substring(0, hidden.Length - After(hidden, "is at (296, 300, 0)").Length);
                Assert.Contains("[blip] removed", hidden);
                Assert.DoesNotContain("[blip] created", hidden);
                // After the second F6 the blip returns with colour 5 at the adder's stored place.
                Assert.Contains("PersonalVehicleCar colour 5 'ADDER' at (300, 300, 0)", After(output, "is at (296, 300, 0)"));
            }
        }

        [Fact]
        public void WithAllCharactersTheMapKeyBringsBackEachOwnersBlipColours()
        {
            using (var game = new GameFolder())
            {
                game.Set("ALL_CHARACTERS_VEHICLES_AVAILABLE", "1");
                // Franklin saves an adder, and Michael saves a bati and a bmx, all near (300–340,
                // 300).
                string output = game.Play(Commands("exit", "tick 3", "switch Michael", "tick 8",
                    "spawn bati 330 300 0", "goto 330 302 0", "enter", "press F9", "tick 3", "exit", "tick 3",
                    "spawn bmx 340 300 0", "goto 340 302 0", "enter", "press F9", "tick 3", "exit", "tick 3",
                    "goto 337 300 0", "press F6", "tick 3", "press F6", "tick 3"));
                string shown = After(output, "is at (337, 300, 0)");
                // Three removals, one for each saved vehicle, after the first F6.
                Assert.Equal(3, shown.Split('\n').Count(l => l.StartsWith("[blip] removed")));
                // Each blip comes back in its owner's colour for that vehicle: 25 for Franklin's
                // adder, and 38 and 42 for Michael's bati and bmx.
                Assert.Contains("colour 25 'ADDER'", shown);
                Assert.Contains("colour 38 'BATI'", shown);
                Assert.Contains("colour 42 'BMX'", shown);
            }
        }

        [Fact]
        public void AWreckedSavedVehicleIsReleasedWithTheDestructionMessage()
        {
            using (var game = new GameFolder())
            {
                // Wrecking the saved adder deletes its file and prints the destruction message.
                string output = game.Play(Commands("wreck", "tick 5"));
                Assert.Empty(game.Saves("Franklin"));
                Assert.Contains("[big message] VEHICLE DESTROYED | TOTAL NUMBER OF SAVED VEHICLES NOW 0", output);
            }
            using (var game = new GameFolder())
            {
                // The same wreck in a helicopter must also run without any failure.
                string output = game.Play("spawn buzzard 300 300 0", "goto 300 302 0", "enter", "press F9", "tick 3", "wreck", "tick 5");
                Assert.Empty(game.Saves("Franklin"));
                Assert.DoesNotContain("failed", output);
            }
        }

        [Fact]
        public void ASavedVehicleLeftInWaterIsReleasedWithANotificationWhenBigMessagesAreOff()
        {
            using (var game = new GameFolder())
            {
                game.Set("ENABLE_BIG_MESSAGES", "0");
                // The adder is left at Z −5, below the ground, and is released with the
                // notification form of the message.
                string output = game.Play(Commands("goto 300 300 -5", "exit", "tick 5"));
                Assert.Empty(game.Saves("Franklin"));
                Assert.Contains("[notification] Vehicle Destroyed...", output);
            }
        }

        [Fact]
        public void GamepadShortcutsSaveAndReleaseOnlyWhenGamepadSupportIsOn()
        {
            using (var game = new GameFolder())
            {
                // With gamepad support on by default, the first pad pair saves and the second
                // releases.
                string output = game.Play("spawn adder 300 300 0", "goto 300 302 0", "enter", "pad 69 73", "tick 3", "pad 69 99", "tick 3");
                Assert.Contains("[big message] Vehicle Saved | Total Number Of Saved Vehicles Now 1", output);
                Assert.Contains("[big message] VEHICLE RELEASED | TOTAL NUMBER OF SAVED VEHICLES NOW 0", output);
                Assert.Empty(game.Saves("Franklin"));
            }
            using (var game = new GameFolder())
            {
                game.Set("ENABLE_MOD_GAMEPAD_SUPPORT", "0");
                // With support off, both pad pairs print the disabled notification, while F9 still
                // saves.
                string output = game.Play("spawn adder 300 300 0", "goto 300 302 0", "enter", "pad 69 73", "tick 3", "press F9", "tick 3", "pad 69 99", "tick 3");
                Assert.Single(game.Saves("Franklin"));
                // Exactly two such notifications, one for each pad pair.
                Assert.Equal(2, output.Split('\n').Count(l => l.StartsWith("[notification] Mod's Gamepad Support Disabled")));
            }
        }
    }
}
