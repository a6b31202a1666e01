/*
 * Checks how the mod treats saved vehicles when the player switches character. Each test gets a
 * fresh GameFolder, feeds host commands through Play and inspects two things: the host's printed
 * world and blip events, and the per-character save folders. The player starts as Franklin, since
 * saves made before any switch land in his folder. AfterSwitch cuts the output at each switch
 * announcement, so an assertion only sees what happened between one switch and the next. Ini
 * values set with Set before Play choose between single-character and all-characters mode.
 */
using System;
using System.IO;
using Xunit;

namespace VehiclesPersistence.Tests
{
    public class CharacterSwitchTests
    {
        /// <summary>What the host printed after the n-th switch took place (1-based), up to the next one.</summary>
        static string AfterSwitch(string output, int n)
        {
            // Splitting on the announcement puts everything before the first switch in parts[0].
            // Each later part starts with the new character's name and runs up to the next
            // announcement. With three switches there are four parts, and n = 3 gives everything
            // after the last switch.
            string[] parts = output.Split(new[] { "the player is now " }, StringSplitOptions.None);
            // An n larger than the number of switches throws IndexOutOfRangeException, which fails
            // the test.
            return parts[n];
        }

        [Fact]
        public void SingleCharacterModeKeepsOnlyTheActiveCharactersVehicles()
        {
            using (var game = new GameFolder())
            {
                // Franklin saves an adder and walks to (310, 310). Michael then saves a bati, and
                // the player switches to Franklin and back to Michael, ticking long enough for
                // vehicles to load.
                string output = game.Play("tick", "spawn adder 300 300 0", "goto 300 302 0", "enter", "press F9", "tick 3", "exit",
                    "goto 310 310 0", "tick 3", "switch Michael", "tick 8",
                    "spawn bati 312 310 0", "enter", "press F9", "tick 3", "exit", "tick 3",
                    "switch Franklin", "tick 30", "switch Michael", "tick 30");
                // Assert.Single fails on zero or several files, so each character holds exactly
                // the one vehicle he saved.
                Assert.EndsWith("-ADDER.xml", Assert.Single(game.Saves("Franklin")));
                Assert.EndsWith("-BATI.xml", Assert.Single(game.Saves("Michael")));
                // Michael takes over at the spot Franklin walked to before the first switch.
                Assert.StartsWith("Michael at (310, 310, 0)", AfterSwitch(output, 1));
                // In single-character mode the previous character's vehicle leaves the world at
                // the switch and returns with him, as the next two assertions show.
                Assert.Contains("[world] gone: ADDER", AfterSwitch(output, 1));
                Assert.Contains("[world] appeared: ADDER", AfterSwitch(output, 2));
                Assert.Contains("[world] gone: BATI", AfterSwitch(output, 2));
                // Michael's bike comes back and stays: the copy left from the last time is no longer taken for his.
                Assert.Contains("[world] appeared: BATI", AfterSwitch(output, 3));
                Assert.DoesNotContain("[world] gone: BATI", AfterSwitch(output, 3));
                // ReadAllText also throws if the error log does not exist, so the log must be
                // present and empty.
                Assert.Equal("", File.ReadAllText(Path.Combine(game.ModFolder, "Error_Log.log")));
            }
        }

        [Fact]
        public void SwitchingInASavedVehicleBringsItBackBesideTheCharacter()
        {
            using (var game = new GameFolder())
            {
                // Franklin stays seated in the saved adder, drives it to (600, 600) and switches
                // away while inside it.
                string output = game.Play("tick", "spawn adder 300 300 0", "goto 300 302 0", "enter", "press F9", "tick 3",
                    "goto 600 600 0", "tick 3", "switch Michael", "tick 10", "goto 900 900 0", "tick 5", "switch Franklin", "tick 30");
                // The number after '#' is the host's instance count: the adder removed here is #1,
                // and the one recreated later is #2.
                Assert.Contains("[world] gone: ADDER '01SAN037' #1", AfterSwitch(output, 1));
                string back = AfterSwitch(output, 2);
                Assert.StartsWith("Franklin at (600, 600, 0)", back);
                // The recreated adder keeps its plate and colours and stands at X 604, four units
                // from where Franklin was left.
                Assert.Contains("[world] appeared: ADDER '01SAN037' #2 MetallicSilver/MetallicBlue at (604, 600, 0)", back);
                Assert.Contains("[blip] created", back);
            }
        }

        [Fact]
        public void AllCharactersModeKeepsEveryonesVehiclesAndRefusesAnothersCar()
        {
            using (var game = new GameFolder())
            {
                // Set rewrites the matching key line of the copied ini before the host starts, so
                // the host reads the new value at startup.
                game.Set("ALL_CHARACTERS_VEHICLES_AVAILABLE", "1");
                // After saving his bati, Michael walks back to Franklin's adder, enters it and
                // presses the save key.
                string output = game.Play("tick", "spawn adder 300 300 0", "goto 300 302 0", "enter", "press F9", "tick 3", "exit",
                    "goto 310 310 0", "tick 3", "switch Michael", "tick 10",
                    "spawn bati 312 310 0", "enter", "press F9", "tick 3", "exit",
                    "goto 300 302 0", "enter", "press F9", "tick 5", "exit", "tick 3", "switch Franklin", "tick 30");
                // In all-characters mode no switch removes any vehicle.
                Assert.DoesNotContain("[world] gone:", output);
                // The expected text is matched exactly, including its double space.
                Assert.Contains("[notification] Can't Save  FRANKLIN's Vehicle", output);
                // The refused save writes nothing: Franklin's folder still holds only the adder
                // and Michael's only the bati.
                Assert.EndsWith("-ADDER.xml", Assert.Single(game.Saves("Franklin")));
                Assert.EndsWith("-BATI.xml", Assert.Single(game.Saves("Michael")));
            }
        }

        [Fact]
        public void InAllCharactersModeAnothersSavedCarLeftAtASwitchComesBackBesideTheCharacterUnderItsOwner()
        {
            using (var game = new GameFolder())
            {
                game.Set("ALL_CHARACTERS_VEHICLES_AVAILABLE", "1");
                // Michael drives Franklin's saved adder to (600, 600) and switches away inside it.
                // He then returns through a second switch.
                string output = game.Play("tick", "spawn adder 300 300 0", "goto 300 302 0", "enter", "press F9", "tick 3", "exit", "tick 3",
                    "switch Michael", "tick 10", "enter", "goto 600 600 0", "tick 3", "switch Franklin", "tick 10", "switch Michael", "tick 30");
                Assert.DoesNotContain("failed", output);
                // After the third switch the adder is recreated as a third instance beside
                // Michael, at X 604.
                Assert.Contains("[world] appeared: ADDER '01SAN037' #3 MetallicSilver/MetallicBlue at (604, 600, 0)", AfterSwitch(output, 3));
                // The save stays in Franklin's folder, so the car is still kept under its owner
                // even though Michael moved it.
                Assert.EndsWith("-ADDER.xml", Assert.Single(game.Saves("Franklin")));
            }
        }

        [Fact]
        public void WithUpdatesOffAnotherCharactersStoredPlaceIsLeftToItsOwner()
        {
            using (var game = new GameFolder())
            {
                // With position updates off, the switch right after leaving the adder must not
                // make the mod fail on Franklin's stored place.
                game.Set("UPDATE_SAVED_VEHICLES_POSITIONS", "0");
                string output = game.Play("tick", "spawn adder 300 300 0", "goto 300 302 0", "enter", "press F9", "tick 3", "exit", "switch Michael", "tick 10");
                Assert.DoesNotContain("failed", output);
            }
        }

        [Fact]
        public void AnotherPlayerModelSavesIntoOthers()
        {
            using (var game = new GameFolder())
            {
                // Hipster01AMY is not one of the three named characters, so its save goes to the
                // Others folder.
                game.Play("tick", "switch Hipster01AMY", "tick 10", "spawn adder 3 0 0", "enter", "press F9", "tick 3");
                Assert.EndsWith("-ADDER.xml", Assert.Single(game.Saves("Others")));
                // Directory.GetFiles throws if the folder is missing, so this also requires
                // Franklin's folder to exist, empty.
                Assert.Empty(game.Saves("Franklin"));
            }
        }
    }
}
