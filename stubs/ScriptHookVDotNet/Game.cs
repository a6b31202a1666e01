// Stand-in for the game itself (GTA.Game and GTA.World): an in-memory world with a clock, the player, vehicles and
// blips. What the game would show is written to standard output, one tagged line each.
using System;
using System.Collections.Generic;
using System.Linq;
using GTA.Math;
using GTA.Native;
using System.Windows.Forms;

namespace GTA
{
    public static class Game
    {
        internal static int Time;
        internal static readonly HashSet<int> Held = new HashSet<int>();
        internal static readonly HashSet<int> JustPressed = new HashSet<int>();
        internal static int SwitchFrames;
        internal static string NotificationText = "";
        internal static int NotificationCount;
        internal static readonly List<string> Drawn = new List<string>();
        static List<string> _lastDrawn = new List<string>();
        static Dictionary<int, string> _lastBlips = new Dictionary<int, string>();
        static Dictionary<Vehicle, string> _lastVehicles = new Dictionary<Vehicle, string>();

        public static Player Player { get; } = new Player { Character = new Ped { Model = new Model(PedHash.Franklin) } };
        public static RadioStation RadioStation { get; set; } = RadioStation.RadioOff;
        public static bool MissionFlag => false;

        static PedHash _switchTo;
        static readonly Dictionary<int, Vector3> _lastPlaces = new Dictionary<int, Vector3>();

        /// <summary>The frontend and phone controls each key raises, as the game maps them.</summary>
        static readonly Dictionary<Keys, int[]> _keyControls = new Dictionary<Keys, int[]>
        {
            { Keys.Up, new[] { 188, 172 } }, { Keys.Down, new[] { 187, 173 } },
            { Keys.Left, new[] { 189, 174 } }, { Keys.Right, new[] { 190, 175 } },
            { Keys.Return, new[] { 201, 176 } }, { Keys.Back, new[] { 202, 177 } }, { Keys.Escape, new[] { 202, 177 } },
        };

        /// <summary>A key goes down (its controls are just pressed, then held) or up (released).</summary>
        internal static void Key(Keys key, bool down)
        {
            if (!_keyControls.TryGetValue(key, out int[] controls)) return;
            foreach (int control in controls)
            {
                if (down)
                {
                    JustPressed.Add(control);
                    Held.Add(control);
                }
                else
                    Held.Remove(control);
            }
        }

        /// <summary>Starts a character switch: it is in progress for six frames, and midway the player becomes the other character.</summary>
        internal static void Switch(PedHash to)
        {
            _switchTo = to;
            SwitchFrames = 6;
        }

        /// <summary>Starts a frame: the clock moves on and a switch in progress goes on.</summary>
        internal static void BeginFrame()
        {
            Time += 50;
            if (SwitchFrames == 0 || --SwitchFrames != 3) return;
            Ped old = Player.Character;
            _lastPlaces[old.Model.Hash] = old.Position;
            if (old.CurrentVehicle != null) old.CurrentVehicle.EngineRunning = false;
            var model = new Model(_switchTo);
            Player.Character = new Ped { Model = model, position = _lastPlaces.TryGetValue(model.Hash, out Vector3 place) ? place : old.Position };
            Show("world", "the player is now " + _switchTo + " at " + Player.Character.Position);
        }

        /// <summary>One line of what the game shows, tagged.</summary>
        internal static void Show(string tag, string text)
        {
            Console.WriteLine("[{0}] {1}", tag, text);
        }

        /// <summary>
        /// Ends a frame: reports the vehicles that appeared or went, the blips that appeared, changed or went, and
        /// what was drawn when it differs from the last drawing reported.
        /// </summary>
        internal static void EndFrame()
        {
            foreach (var gone in _lastVehicles.Where(v => !World.Vehicles.Contains(v.Key)))
                Show("world", "gone: " + gone.Value);
            foreach (var vehicle in World.Vehicles.Where(v => !_lastVehicles.ContainsKey(v)))
                Show("world", "appeared: " + vehicle.Describe());
            _lastVehicles = World.Vehicles.ToDictionary(v => v, v => v.ToString());
            var blips = World.Blips.ToDictionary(b => b.Id, b => b.Describe());
            foreach (var gone in _lastBlips.Keys.Where(id => !blips.ContainsKey(id)))
                Show("blip", "removed #" + gone);
            foreach (var blip in blips.Where(b => !_lastBlips.TryGetValue(b.Key, out string old) || old != b.Value))
                Show("blip", (_lastBlips.ContainsKey(blip.Key) ? "changed " : "created ") + blip.Value);
            _lastBlips = blips;
            if (!Drawn.SequenceEqual(_lastDrawn))
            {
                Show("screen", Drawn.Count == 0 ? "(nothing drawn)" : string.Join(" / ", Drawn));
                _lastDrawn = Drawn.ToList();
            }
            Drawn.Clear();
            JustPressed.Clear();
        }
    }

    public static class World
    {
        internal static readonly List<Vehicle> Vehicles = new List<Vehicle>();
        internal static readonly List<Blip> Blips = new List<Blip>();
        static int _handles;

        /// <summary>The models the stand-in world knows: name, name shown, class.</summary>
        internal static readonly (string Name, string DisplayName, VehicleClass Class)[] Models =
        {
            ("adder", "ADDER", VehicleClass.Super),
            ("bati", "BATI", VehicleClass.Motorcycles),
            ("bmx", "BMX", VehicleClass.Cycles),
            ("buzzard", "BUZZARD", VehicleClass.Helicopters),
            ("luxor", "LUXOR", VehicleClass.Planes),
            ("jetmax", "JETMAX", VehicleClass.Boats),
            ("phantom", "PHANTOM", VehicleClass.Commercial),
            ("trailers", "TRAILERS", VehicleClass.Utility),
        };

        /// <summary>The model's hash, computed from its name as the game does, so it is the same on every run.</summary>
        internal static int HashOf(string name)
        {
            uint h = 0;
            foreach (char c in name.ToLowerInvariant())
            {
                h += c;
                h += h << 10;
                h ^= h >> 6;
            }
            h += h << 3;
            h ^= h >> 11;
            h += h << 15;
            return (int)h;
        }

        /// <summary>Zones are cells of a coarse 1000 m grid of the map, the origin in the middle of one.</summary>
        public static string GetZoneName(Vector2 position)
        {
            return string.Format("Z{0}_{1}", (int)System.Math.Floor(position.X / 1000f + 0.5f), (int)System.Math.Floor(position.Y / 1000f + 0.5f));
        }

        public static Vehicle[] GetNearbyVehicles(Ped ped, float radius)
        {
            return GetNearbyVehicles(ped.Position, radius);
        }

        public static Vehicle[] GetNearbyVehicles(Vector3 position, float radius, params Model[] models)
        {
            return Vehicles.Where(v => GetDistance(v.Position, position) <= radius && (models.Length == 0 || models.Contains(v.Model))).ToArray();
        }

        public static Blip CreateBlip(Vector3 position)
        {
            var blip = new Blip(null, position);
            Blips.Add(blip);
            return blip;
        }

        public static Vehicle CreateVehicle(Model model, Vector3 position, float heading)
        {
            var m = Models.FirstOrDefault(x => HashOf(x.Name) == model.Hash);
            if (m.Name == null) return null;
            int n = ++_handles;
            var colours = (VehicleColor[])Enum.GetValues(typeof(VehicleColor));
            var vehicle = new Vehicle
            {
                Handle = n,
                Model = model,
                DisplayName = m.DisplayName,
                ClassType = m.Class,
                Heading = heading,
                NumberPlate = string.Format("{0:00}SAN{1:000}", n % 100, (n * 37) % 1000),
                PrimaryColor = colours[n % colours.Length],
                SecondaryColor = colours[(n + 2) % colours.Length],
                RadioStation = (RadioStation)(n % 19),
            };
            vehicle.Position = position;
            Vehicles.Add(vehicle);
            return vehicle;
        }

        public static float GetDistance(Vector3 a, Vector3 b)
        {
            return (a - b).Length();
        }

        public static Ped[] GetAllPeds(Model model)
        {
            return Game.Player.Character.Model == model ? new[] { Game.Player.Character } : new Ped[0];
        }

        public static Blip[] GetActiveBlips()
        {
            return Blips.ToArray();
        }

        /// <summary>Sidewalks run north-south along every 50 m line of the map.</summary>
        public static Vector3 GetNextPositionOnSidewalk(Vector3 position)
        {
            return new Vector3((float)System.Math.Round(position.X / 50f) * 50f + 4f, position.Y, position.Z);
        }
    }
}
