// The example that does the game's script host's part for the stand-in game: with the current directory as the game
// folder it constructs the mod's scripts, then reads commands from standard input, one a line, and lets one frame
// pass after each.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using GTA.Native;
using GTA5_VEHICLES_PERSISTENCE;

namespace GameHost
{
    static class Program
    {
        static void Main()
        {
            // MainScript first: the other scripts read what its constructor fills.
            foreach (Type type in typeof(MainScript).Assembly.GetTypes()
                .Where(t => typeof(Script).IsAssignableFrom(t) && !t.IsAbstract)
                .OrderBy(t => t != typeof(MainScript)))
            {
                try
                {
                    Script.Running.Add((Script)Activator.CreateInstance(type, true));
                }
                catch (Exception e)
                {
                    Console.WriteLine("[host] {0} did not start: {1}", type.Name, (e.InnerException ?? e).Message);
                }
            }
            Console.WriteLine("[host] {0} scripts running; the player is {1} at {2}", Script.Running.Count, Name(Game.Player.Character), Game.Player.Character.Position);

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) continue;
                if (words[0] == "quit") break;
                try
                {
                    int frames = Run(words);
                    // Scripts tick only here, a set number of times after each command, whereas
                    // the game's script host ticks them continuously; while no command arrives, no
                    // script code runs.
                    for (int i = 0; i < frames; i++) Script.Frame();
                    Settle();
                }
                catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
                {
                    Console.WriteLine("[host] can't do '{0}': {1}", line, e.Message);
                    Script.Thrown(e);
                }
            }
            // The game ends: the file watchers' threads end with it.
            Environment.Exit(0);
        }

        /// <summary>Carries out one command; returns how many frames then pass.</summary>
        static int Run(string[] w)
        {
            Ped player = Game.Player.Character;
            Vehicle current = player.CurrentVehicle;
            switch (w[0])
            {
                case "spawn":
                    Vehicle spawned = World.CreateVehicle(new Model(World.HashOf(w[1])), Position(w, 2), 0f);
                    if (spawned == null)
                        return Say("unknown model " + w[1]);
                    if (w.Length > 5) spawned.NumberPlate = w[5];
                    break;
                case "enter":
                    Vehicle near = World.GetNearbyVehicles(player.Position, 5f).Where(v => v != current && v.Tractor == null)
                        .OrderBy(v => World.GetDistance(v.Position, player.Position)).FirstOrDefault();
                    if (near == null)
                        return Say("no vehicle within 5 m");
                    player.Enter(near);
                    Console.WriteLine("[world] {0} got into {1}", Name(player), near);
                    break;
                case "exit":
                    if (current == null)
                        return Say("the player is on foot");
                    player.Leave();
                    Console.WriteLine("[world] {0} got out of {1} at {2}", Name(player), current, player.Position);
                    break;
                case "goto":
                    player.Position = Position(w, 1);
                    Console.WriteLine("[world] {0} is at {1}", Name(player), player.Position);
                    break;
                case "trailer":
                    if (current == null)
                        return Say("the player is on foot");
                    Vehicle trailer = World.CreateVehicle(new Model(World.HashOf(w[1])), current.Position, current.Heading);
                    if (trailer == null)
                        return Say("unknown model " + w[1]);
                    current.Attach(trailer);
                    break;
                case "wreck":
                    if (current == null)
                        return Say("the player is on foot");
                    current.IsDead = true;
                    current.Health = 0;
                    current.EngineHealth = -4000f;
                    Console.WriteLine("[world] {0} is destroyed", current);
                    break;
                case "switch":
                    var character = (PedHash)Enum.Parse(typeof(PedHash), w[1], true);
                    Game.Switch(character);
                    Console.WriteLine("[world] switching to {0}", character);
                    break;
                case "press":
                case "down":
                case "up":
                    var key = (Keys)Enum.Parse(typeof(Keys), w[1], true);
                    Console.WriteLine("[host] {0} {1}", key, w[0] == "press" ? "pressed" : w[0]);
                    if (w[0] != "up")
                    {
                        Game.Key(key, true);
                        Script.Key(new KeyEventArgs(key), true);
                    }
                    if (w[0] != "down")
                    {
                        Game.Key(key, false);
                        Script.Key(new KeyEventArgs(key), false);
                    }
                    break;
                case "pad":
                    int held = int.Parse(w[1]);
                    Console.WriteLine("[host] gamepad: {0} held, {1} pressed", held, w[2]);
                    Game.Held.Add(held);
                    Game.JustPressed.Add(int.Parse(w[2]));
                    Script.Frame();
                    Game.Held.Remove(held);
                    return 0;
                case "tick":
                    int ticks = w.Length > 1 ? int.Parse(w[1]) : 1;
                    Console.WriteLine("[host] {0} frames pass", ticks);
                    return ticks;
                default:
                    return Say("unknown command " + w[0]);
            }
            return 1;
        }

        /// <summary>
        /// Lets background work the scripts started (a file written on the thread pool) finish before the next command,
        /// as it does in the game while the player gets to the next action; otherwise a quit would cut it off.
        /// </summary>
        static void Settle()
        {
            // Queued after the scripts' work items, so by the time it runs they have all started.
            var reached = new ManualResetEvent(false);
            ThreadPool.QueueUserWorkItem(_ => reached.Set());
            reached.WaitOne(5000);
            for (int waited = 0; waited < 5000; waited += 10)
            {
                ThreadPool.GetAvailableThreads(out int available, out _);
                ThreadPool.GetMaxThreads(out int max, out _);
                if (available == max) return;
                Thread.Sleep(10);
            }
        }

        static int Say(string text)
        {
            Console.WriteLine("[host] " + text);
            return 0;
        }

        static Vector3 Position(string[] w, int at)
        {
            float F(int i) => float.Parse(w[i], CultureInfo.InvariantCulture);
            return new Vector3(F(at), F(at + 1), F(at + 2));
        }

        static string Name(Ped ped) => Enum.GetName(typeof(PedHash), (uint)ped.Model.Hash);
    }
}
