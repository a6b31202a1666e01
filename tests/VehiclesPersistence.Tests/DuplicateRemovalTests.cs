using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Xunit;

namespace VehiclesPersistence.Tests
{
    public class DuplicateRemovalTests
    {
        [Fact]
        public void AParkedCopyOfASavedVehicleThatNobodyOwnsIsRemoved()
        {
            using (var game = new GameFolder())
            {
                string output = game.Play("tick 2", "goto 300 300 0", "spawn adder 300 302 0 MYCAR", "enter", "press F9", "tick 3", "exit",
                    "spawn adder 310 310 0 MYCAR", "spawn adder 320 310 0 OTHER", "tick 100");
                Assert.Contains("[world] gone: ADDER 'MYCAR' #2", output);
                Assert.DoesNotContain("gone: ADDER 'MYCAR' #1", output);
                Assert.DoesNotContain("gone: ADDER 'OTHER'", output);
            }
        }

        [Fact]
        public void NothingIsRemovedDuringASwitchAndACopyOfTheVehicleQueuedForTheSwitchStays()
        {
            using (var game = new GameFolder())
            {
                // An other character's vehicle, then Franklin switches away sitting in his saved car. A switch lasts
                // seconds in the game: each `switch` restarts it, so 80 of them keep it going for 4 s.
                string output = game.Play(new[] { "tick 2", "switch Hipster01AMY", "tick 10", "goto 300 300 0", "spawn adder 300 302 0 AMYCAR",
                    "enter", "press F9", "tick 3", "exit", "switch Franklin", "tick 10", "goto 400 400 0", "spawn adder 400 402 0 FRANK",
                    "enter", "press F9", "tick 3", "switch Michael", "spawn adder 405 400 0 AMYCAR", "switch Michael", "spawn adder 395 400 0 FRANK" }
                    .Concat(Enumerable.Repeat("switch Michael", 80)).Concat(new[] { "tick 100" }).ToArray());
                int switched = output.IndexOf("the player is now Michael");
                Assert.True(switched > 0, output);
                Assert.True(output.IndexOf("gone: ADDER 'AMYCAR' #3") > switched, output);
                Assert.DoesNotContain("gone: ADDER 'FRANK' #4", output);
                Assert.DoesNotContain("DuplicateRemover failed", output);
            }
        }

        [Fact]
        public void AVehicleLastCheckedAndThenDrivenIsNotCheckedAgainWhileTheSnapshotIsEmpty()
        {
            using (var game = new GameFolder())
            {
                // Franklin rides Michael's bike, checked while it was parked and Michael's; turning all-characters mode off
                // then leaves it owned by nobody (Michael has a vehicle in the zone Franklin rides into).
                game.Set("ALL_CHARACTERS_VEHICLES_AVAILABLE", "1");
                string output = game.Play("tick", "switch Michael", "tick 8", "goto 1400 -398 0", "spawn adder 1400 -400 0", "enter", "press F9",
                    "tick 3", "exit", "goto 0 0 0", "spawn bati 3 0 0 MIKE", "enter", "press F9", "tick 3", "exit", "switch Franklin", "tick 40",
                    "enter", "goto 1000 300 0", "tick 5", "press F7", "press Return", "press Down", "press Down", "press Down", "press Return",
                    "press F7", "tick 40");
                int off = output.IndexOf("[host] F7 pressed");
                Assert.InRange(output.IndexOf("Franklin got into BATI"), 0, off);
                Assert.DoesNotContain("gone: BATI", output.Substring(off));
            }
        }

        [Fact]
        public void ANewVhTxtPutsAFlashingWaypointWithARouteAfterRefreshingTheShownBlips()
        {
            using (var game = new GameFolder())
            using (var host = new LiveHost(game))
            {
                host.Send("tick 2", "goto 300 300 0", "spawn adder 300 302 0 MYCAR", "enter", "press F9", "tick 3", "exit");
                int mark = host.WaitFor(0, "colour 5 'ADDER'");
                Locate(game, 120.5f, -340f, 15f);
                host.WaitFor(mark, "Waypoint");
                Assert.Matches(@"\[blip\] removed #\d+\s+\[blip\] created #\d+ PersonalVehicleCar colour 5 'ADDER' at \(300, 302, 0\)\s+" +
                    @"\[blip\] created #\d+ Waypoint colour 5 flashing route at \(120.5, -340, 15\)", host.Output.Substring(mark));

                // Hidden saved blips are left alone.
                mark = host.Output.Length;
                host.Send("press F6");
                mark = host.WaitFor(mark, "[blip] removed");
                Locate(game, -50f, 60f, 0f);
                host.WaitFor(mark, "(-50, 60, 0)");
                string hidden = host.Quit().Substring(mark);
                Assert.Contains("Waypoint colour 5 flashing route at (-50, 60, 0)", hidden);
                Assert.DoesNotContain("PersonalVehicleCar", hidden);
            }
        }

        /// <summary>Writes vh.txt as the locator does on a double-click: the old file deleted, then X, Y, Z a line.</summary>
        static void Locate(GameFolder game, float x, float y, float z)
        {
            string file = Path.Combine(game.LocatorFolder, "vh.txt");
            if (File.Exists(file)) File.Delete(file);
            File.WriteAllLines(file, new[] { x.ToString(), y.ToString(), z.ToString() });
        }
    }

    /// <summary>
    /// The host started as GameFolder.Play starts it, but fed while it runs, so that the locator's file can be written
    /// after the mod's watcher has started.
    /// </summary>
    sealed class LiveHost : IDisposable
    {
        readonly Process _host;
        readonly StringBuilder _output = new StringBuilder();

        public LiveHost(GameFolder game)
        {
            _host = game.Start();
            _host.OutputDataReceived += (s, e) => { lock (_output) _output.AppendLine(e.Data); };
            _host.ErrorDataReceived += (s, e) => { lock (_output) _output.AppendLine(e.Data); };
            _host.BeginOutputReadLine();
            _host.BeginErrorReadLine();
            var until = DateTime.Now.AddSeconds(20);
            while (!Output.Contains("scripts running") && DateTime.Now < until) Thread.Sleep(50);
        }

        public string Output { get { lock (_output) return _output.ToString(); } }

        public void Send(params string[] commands)
        {
            foreach (string command in commands) _host.StandardInput.WriteLine(command);
            _host.StandardInput.Flush();
        }

        /// <summary>Lets frames pass until the text shows after position from; returns where it ends (fails after 20 s).</summary>
        public int WaitFor(int from, string text)
        {
            var until = DateTime.Now.AddSeconds(20);
            int at;
            while ((at = Output.IndexOf(text, from, StringComparison.Ordinal)) < 0)
            {
                Assert.True(DateTime.Now < until, "no '" + text + "' in:\n" + Output);
                Send("tick");
                Thread.Sleep(100);
            }
            return at + text.Length;
        }

        public string Quit()
        {
            Send("quit");
            Assert.True(_host.WaitForExit(60000), "the host did not end");
            _host.WaitForExit();
            return Output;
        }

        public void Dispose()
        {
            if (!_host.HasExited) _host.Kill();
            _host.Dispose();
        }
    }
}
