/*
 * Covers saving and releasing vehicles, reloading saves across host runs, and failures that must
 * not stop the game. Each Play starts a new host process on the same GameFolder, so a later Play
 * in one test sees the saves and ini left by the earlier one; this is how the restart tests work.
 * LiveHost is used where commands must be fed while the host is running, and WaitFor holds the
 * test until a given line is printed. Message assertions depend on the ENABLE_BIG_MESSAGES
 * setting, which decides between big messages and notifications.
 */
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace VehiclesPersistence.Tests
{
    public class SaveTests
    {
        [Fact]
        public void TheSaveKeySavesTheVehicleOnceAndDoesNothingOnFoot()
        {
            using (var game = new GameFolder())
            {
                // The key is pressed without entering the spawned adder, so nothing is saved and
                // no message is printed.
                string onFoot = game.Play("spawn adder 3 0 0", "press F9", "tick 3");
                Assert.Empty(game.Saves("Franklin"));
                Assert.DoesNotContain("[big message]", onFoot);

                // This run reuses the same folder, which holds no save after the first run. The
                // second F9 press in the same vehicle must give the Already Saved notification
                // instead of another file.
                string output = game.Play("spawn adder 3 0 0", "enter", "press F9", "tick 3", "press F9");
                string save = Assert.Single(game.Saves("Franklin"));
                Assert.EndsWith("-ADDER.xml", save);
                Assert.Contains("[big message] Vehicle Saved | Total Number Of Saved Vehicles Now 1", output);
                Assert.Contains("[blip] created", output);
                Assert.Contains("[notification] Vehicle Already  Saved", output);
            }
        }

        [Fact]
        public void WithBigMessagesOffTheSaveShowsANotification()
        {
            using (var game = new GameFolder())
            {
                game.Set("ENABLE_BIG_MESSAGES", "0");
                string output = game.Play("spawn adder 3 0 0", "enter", "press F9", "tick 3");
                Assert.Single(game.Saves("Franklin"));
                Assert.Contains("[notification] Vehicle Saved", output);
                Assert.DoesNotContain("[big message]", output);
            }
        }

        [Fact]
        public void TheReleaseKeyDeletesTheSaveOnlyInASavedVehicle()
        {
            using (var game = new GameFolder())
            {
                // The saved adder is left and the unsaved bati entered. F10 there must leave the
                // adder's save alone.
                string output = game.Play("spawn adder 3 0 0", "spawn bati 20 0 0", "enter", "press F9", "tick 3",
                    "exit", "goto 20 0 0", "enter", "press F10", "tick 3");
                Assert.Single(game.Saves("Franklin"));
                Assert.DoesNotContain("RELEASED", output);
            }
            // A fresh folder, so the release below starts from no saves.
            using (var game = new GameFolder())
            {
                string output = game.Play("spawn adder 3 0 0", "enter", "press F9", "tick 3", "press F10", "tick 3");
                Assert.Empty(game.Saves("Franklin"));
                Assert.Contains("[big message] VEHICLE RELEASED | TOTAL NUMBER OF SAVED VEHICLES NOW 0", output);
            }
        }

        [Fact]
        public void ASaveComesBackAfterARestartWhenThePlayerComesNear()
        {
            using (var game = new GameFolder())
            {
                // The first run saves MYCAR at (300, 300) and leaves it. The runs that follow only
                // read what this one wrote.
                game.Play("spawn adder 300 300 0 MYCAR", "goto 300 302 0", "enter", "press F9", "tick 3", "exit", "tick 3");
                string first = game.Play("tick 3");
                // On a restart far from the save, only its blip is created. The vehicle itself is
                // not spawned, as the next assertion shows.
                Assert.Contains("[blip] created #2 PersonalVehicleCar colour 3 'ADDER' at (300, 300, 0)", first);
                Assert.DoesNotContain("appeared", first);

                // A third run moves the player ten units from the save, and the vehicle is spawned
                // with its plate and colours.
                string output = game.Play("tick", "goto 310 300 0", "tick 3");
                Assert.Contains("[world] appeared: ADDER 'MYCAR' #2 MetallicSilver/MetallicBlue at (300, 300, 0)", output);
            }
        }

        [Fact]
        public void ASaveInTheZoneAheadComesBackWithinTheLoadDistance()
        {
            using (var game = new GameFolder())
            {
                // The save sits at Y 550 and the player ends the run back at the origin.
                game.Play("spawn adder 0 550 0", "goto 0 552 0", "enter", "press F9", "tick 3", "exit", "goto 0 0 0", "tick 3");
                // In a new run the player stops at Y 400, 150 units short of the save, and it
                // still comes back.
                string output = game.Play("tick", "goto 0 400 0", "tick 3");
                Assert.Contains("[world] appeared: ADDER", output);
            }
        }

        [Fact]
        public void ASaveWhoseModelCannotBeCreatedDoesNotStopTheGame()
        {
            using (var game = new GameFolder())
            {
                game.Play("spawn adder 300 300 0", "goto 300 302 0", "enter", "press F9", "tick 3", "exit", "goto 0 0 0", "tick 3");
                string save = Assert.Single(game.Saves("Franklin"));
                // The model hash in the XML is replaced with one the host cannot create.
                File.WriteAllText(save, Regex.Replace(File.ReadAllText(save), "<ModelHash>.*</ModelHash>", "<ModelHash>12345</ModelHash>"));
                // Reloaded once at the start, then brought back as the player comes near it.
                using (var host = new LiveHost(game))
                {
                    // The player walks near the save to trigger the spawn, then moves away. The
                    // later position acts as a marker that the commands ran.
                    host.Send("goto 300 290 0", "tick 3", "goto 1 2 0");
                    // Waiting for the marker makes sure every command was handled before quitting.
                    host.WaitFor(0, "is at (1, 2, 0)");
                    Assert.DoesNotContain("failed", host.Quit());
                }
            }
        }

        [Fact]
        public void ExceptionsAreWrittenToTheErrorLog()
        {
            using (var game = new GameFolder())
            {
                // A goto with a non-numeric coordinate makes the host reject the command.
                string output = game.Play("goto here 0 0");
                Assert.Contains("[host] can't do 'goto here 0 0'", output);
                // The parse error reaches the mod's error log with an "[ERROR] :" prefix.
                Assert.Contains("[ERROR] : Input string was not in a correct format.", File.ReadAllText(Path.Combine(game.ModFolder, "Error_Log.log")));
            }
        }
    }
}
