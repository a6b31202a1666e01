// Stand-in for the game's entities (GTA.Entity, Vehicle, Ped, Player, Blip, Model): plain objects of the stand-in world.
using System;
using System.Collections.Generic;
using System.Drawing;
using GTA.Math;
using GTA.Native;

namespace GTA
{
    public struct Model
    {
        public Model(int hash)
        {
            Hash = hash;
        }

        public Model(PedHash hash) : this((int)hash)
        {
        }

        public int Hash { get; }

        public static bool operator ==(Model a, Model b) => a.Hash == b.Hash;
        public static bool operator !=(Model a, Model b) => a.Hash != b.Hash;
        public override bool Equals(object obj) => obj is Model m && m.Hash == Hash;
        public override int GetHashCode() => Hash;
    }

    public abstract class Entity
    {
        internal Vector3 position;
        internal bool Deleted;

        /// <summary>
        /// In this stub existence is only the Deleted flag that Delete sets, while
        /// ScriptHookVDotNet asks the game whether the entity still exists.
        /// </summary>
        public static bool Exists(Entity entity) => entity != null && !entity.Deleted;

        /// <summary>
        /// The setter is internal in this stub, while ScriptHookVDotNet's Position can be set
        /// publicly, so scripts here can move an entity only through PositionNoOffset.
        /// </summary>
        public virtual Vector3 Position { get => position; internal set => position = value; }
        public float Heading { get; set; }
        public Model Model { get; internal set; }
        public bool IsPersistent { get; set; }
        public bool IsDead { get; internal set; }
        /// <summary>
        /// In this stub water and air are judged from Z alone (below 0, above 1), unlike
        /// ScriptHookVDotNet, where both ask the game; a Z of 0.5, for example, counts as neither.
        /// </summary>
        public bool IsInWater => Position.Z < 0f;
        public bool IsInAir => Position.Z > 1f;
        public bool FreezePosition { get; set; }
        public Vector3 PositionNoOffset { set => Position = value; }
        public int Health { get; internal set; } = 1000;
        /// <summary>
        /// Here this is simply Z, as if the ground were always at height 0, unlike the real
        /// property, which asks the game.
        /// </summary>
        public float HeightAboveGround => Position.Z;
        public bool IsInvincible { get; set; }
        public bool IsFireProof { get; set; }
        public bool IsExplosionProof { get; set; }
        public bool IsBulletProof { get; set; }
        public bool IsCollisionProof { get; set; }
        public Blip CurrentBlip { get; internal set; }

        public Blip AddBlip()
        {
            CurrentBlip = new Blip(this);
            World.Blips.Add(CurrentBlip);
            return CurrentBlip;
        }

        public bool IsNearEntity(Entity entity, Vector3 distance)
        {
            Vector3 d = Position - entity.Position;
            return System.Math.Abs(d.X) <= distance.X && System.Math.Abs(d.Y) <= distance.Y && System.Math.Abs(d.Z) <= distance.Z;
        }

        /// <summary>A point given in the entity's own frame (X right, Y forward, Z up) in world coordinates.</summary>
        internal Vector3 Offset(float right, float forward, float up)
        {
            double h = Heading * System.Math.PI / 180.0;
            return Position + new Vector3((float)(right * System.Math.Cos(h) - forward * System.Math.Sin(h)), (float)(right * System.Math.Sin(h) + forward * System.Math.Cos(h)), up);
        }
    }

    public class Vehicle : Entity
    {
        internal Vehicle Trailer, Tractor;
        internal bool IsMissionEntity, CustomTires;
        internal int Handle;
        internal readonly Dictionary<int, bool> Extras = new Dictionary<int, bool>();
        internal readonly HashSet<VehicleDoor> BrokenDoors = new HashSet<VehicleDoor>();
        readonly Dictionary<VehicleMod, int> _mods = new Dictionary<VehicleMod, int>();
        readonly HashSet<VehicleToggleMod> _toggleMods = new HashSet<VehicleToggleMod>();
        readonly HashSet<VehicleNeonLight> _neons = new HashSet<VehicleNeonLight>();

        public VehicleClass ClassType { get; internal set; }
        public string DisplayName { get; internal set; }
        public VehicleColor PrimaryColor { get; set; }
        public VehicleColor SecondaryColor { get; set; }
        public VehicleColor PearlescentColor { get; set; }
        public VehicleColor RimColor { get; set; }
        public VehicleColor TrimColor { get; set; }
        public VehicleColor DashboardColor { get; set; }
        public Color CustomPrimaryColor { get; set; } = Color.FromArgb(255, 0, 0, 0);
        public Color CustomSecondaryColor { get; set; } = Color.FromArgb(255, 0, 0, 0);
        public Color TireSmokeColor { get; set; } = Color.FromArgb(255, 255, 255, 255);
        public Color NeonLightsColor { get; set; } = Color.FromArgb(255, 255, 0, 255);
        public float DirtLevel { get; set; }
        public int Livery { get; set; }
        public string NumberPlate { get; set; }
        public NumberPlateType NumberPlateType { get; set; }
        public VehicleWheelType WheelType { get; set; }
        public VehicleWindowTint WindowTint { get; set; }
        public float EngineHealth { get; set; } = 1000f;
        public bool CanTiresBurst { get; internal set; } = true;
        public VehicleRoofState RoofState { get; set; }
        public VehicleLockStatus LockStatus { get; set; }
        public RadioStation RadioStation { get; set; }
        public bool IsRadioEnabled { get; set; } = true;
        public bool IsStolen { get; set; }
        public bool EngineRunning { get; internal set; }
        /// <summary>
        /// In this stub IsStopped is always true and IsConvertible always false, whereas the real
        /// properties ask the game about the vehicle.
        /// </summary>
        public bool IsStopped => true;
        public bool IsDriveable => !IsDead;
        public bool IsConvertible => false;

        public override Vector3 Position
        {
            get => position;
            internal set
            {
                position = value;
                // An attached trailer follows its truck, a few metres behind it.
                if (Trailer != null) Trailer.Position = Offset(0f, -10f, 0f);
            }
        }

        public bool IsNeonLightsOn(VehicleNeonLight light) => _neons.Contains(light);

        public void SetNeonLightsOn(VehicleNeonLight light, bool on)
        {
            if (on) _neons.Add(light); else _neons.Remove(light);
        }

        public bool IsToggleModOn(VehicleToggleMod mod) => _toggleMods.Contains(mod);

        public void ToggleMod(VehicleToggleMod mod, bool on)
        {
            if (on) _toggleMods.Add(mod); else _toggleMods.Remove(mod);
        }

        public int GetMod(VehicleMod mod) => _mods.TryGetValue(mod, out int value) ? value : -1;

        public void SetMod(VehicleMod mod, int value, bool variations)
        {
            _mods[mod] = value;
            if (mod == VehicleMod.FrontWheels) CustomTires = variations;
        }

        public bool IsDoorBroken(VehicleDoor door) => BrokenDoors.Contains(door);

        public void ToggleExtra(int extra, bool on)
        {
            if (Extras.ContainsKey(extra)) Extras[extra] = on;
        }

        /// <summary>
        /// This is empty in this stub, while the real call sets the vehicle's mod kit in the game.
        /// </summary>
        public void InstallModKit()
        {
        }

        /// <summary>
        /// This stub just drops the vehicle to Z 0 without moving an attached trailer, while the
        /// real method asks the game to settle the vehicle properly on the ground where it stands.
        /// </summary>
        public bool PlaceOnGround()
        {
            position = new Vector3(position.X, position.Y, 0f);
            return true;
        }

        public void Delete()
        {
            if (Deleted) return;
            Deleted = true;
            World.Vehicles.Remove(this);
            if (Tractor != null) Tractor.Trailer = null;
            if (Trailer != null) Trailer.Tractor = null;
            Tractor = Trailer = null;
            if (Game.Player.Character.CurrentVehicle == this) Game.Player.Character.Leave();
            World.Blips.RemoveAll(b => b.Entity == this);
        }

        internal void Attach(Vehicle trailer)
        {
            if (trailer == null || trailer == this) return;
            if (trailer.Tractor != null) trailer.Tractor.Trailer = null;
            Trailer = trailer;
            trailer.Tractor = this;
            trailer.Heading = Heading;
            Position = position;
        }

        public override string ToString() => string.Format("{0} '{1}' #{2}", DisplayName, NumberPlate, Handle);

        internal string Describe() => string.Format("{0} {1}/{2} at {3}", this, PrimaryColor, SecondaryColor, Position);
    }

    public class Ped : Entity
    {
        public Vehicle CurrentVehicle { get; internal set; }
        public Vehicle LastVehicle { get; internal set; }
        public bool IsInFlyingVehicle => CurrentVehicle != null && (CurrentVehicle.ClassType == VehicleClass.Helicopters || CurrentVehicle.ClassType == VehicleClass.Planes);

        public override Vector3 Position
        {
            get => CurrentVehicle != null ? CurrentVehicle.Position : position;
            internal set
            {
                if (CurrentVehicle != null) CurrentVehicle.Position = value;
                position = value;
            }
        }

        public bool IsInVehicle() => CurrentVehicle != null;

        public bool IsInVehicle(Vehicle vehicle) => vehicle != null && CurrentVehicle == vehicle;

        internal void Enter(Vehicle vehicle)
        {
            CurrentVehicle = LastVehicle = vehicle;
            vehicle.EngineRunning = true;
            Game.RadioStation = vehicle.RadioStation;
        }

        /// <summary>Gets out on the driver's side, the engine stops and the radio goes off.</summary>
        internal void Leave()
        {
            Vehicle vehicle = CurrentVehicle;
            if (vehicle == null) return;
            position = vehicle.Offset(-2f, 0f, 0f);
            CurrentVehicle = null;
            vehicle.EngineRunning = false;
            Game.RadioStation = RadioStation.RadioOff;
        }
    }

    public class Player
    {
        public Ped Character { get; internal set; }
    }

    public class Blip
    {
        static int _count;
        internal readonly int Id = ++_count;
        internal readonly Entity Entity;
        internal int Colour;
        internal bool IsFriendly;
        readonly Vector3 _position;

        internal Blip(Entity entity, Vector3 position = default(Vector3))
        {
            Entity = entity;
            _position = position;
        }

        internal Vector3 Position => Entity != null ? Entity.Position : _position;

        public BlipSprite Sprite { get; set; } = BlipSprite.Standard;
        public BlipColor Color { set => Colour = (int)value; }
        public bool IsFlashing { internal get; set; }
        public bool ShowRoute { internal get; set; }
        public float Scale { internal get; set; } = 1f;
        public string Name { internal get; set; }
        public int Rotation { internal get; set; }

        public void Remove()
        {
            World.Blips.Remove(this);
            if (Entity != null && Entity.CurrentBlip == this) Entity.CurrentBlip = null;
        }

        /// <summary>How the blip is reported when it appears or changes.</summary>
        internal string Describe() => string.Format("#{0} {1} colour {2}{3}{4}{5} at {6}", Id, Sprite, Colour,
            Name != null ? " '" + Name + "'" : "", Entity is Vehicle v ? " on " + v.DisplayName : "",
            (IsFlashing ? " flashing" : "") + (ShowRoute ? " route" : ""), Position);
    }
}
