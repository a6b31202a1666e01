// Stand-in for the game's GTA.Native: Function.Call runs each native the mod calls against the stand-in world.
using System;
using System.Linq;
using GTA.Math;

namespace GTA.Native
{
    /// <summary>The natives the mod calls by name; any other value (a raw hash) does nothing.</summary>
    public enum Hash : ulong
    {
        /// <summary>
        /// Values run from 1 in this stub instead of the natives' real hashes, so a raw hash cast
        /// to Hash matches no case and Run returns null.
        /// </summary>
        ATTACH_VEHICLE_TO_TRAILER = 1, DOES_EXTRA_EXIST, GET_DISTANCE_BETWEEN_COORDS, GET_OFFSET_FROM_ENTITY_IN_WORLD_COORDS,
        GET_PLAYER_RADIO_STATION_NAME, GET_VEHICLE_ENGINE_HEALTH, GET_VEHICLE_MOD_VARIATION, GET_VEHICLE_TRAILER_VEHICLE,
        IS_AREA_OCCUPIED, IS_CONTROL_JUST_PRESSED, IS_CONTROL_PRESSED, IS_PLAYER_SWITCH_IN_PROGRESS, IS_RADIO_ON,
        IS_VEHICLE_ATTACHED_TO_TRAILER, PLAY_SOUND_FRONTEND, SET_BLIP_AS_FRIENDLY, SET_BLIP_COLOUR, SET_ENTITY_AS_MISSION_ENTITY,
        SET_ENTITY_COORDS, SET_HELI_BLADES_SPEED, SET_VEHICLE_AS_NO_LONGER_NEEDED, SET_VEHICLE_DOOR_BROKEN,
        SET_VEHICLE_TYRES_CAN_BURST, _ADD_TEXT_COMPONENT_STRING, _DRAW_NOTIFICATION, _REMOVE_NOTIFICATION,
        _SET_NOTIFICATION_BACKGROUND_COLOR, _SET_NOTIFICATION_MESSAGE, _SET_NOTIFICATION_TEXT_ENTRY
    }

    public class InputArgument
    {
        internal object Value;

        internal InputArgument(object value)
        {
            Value = value;
        }

        public static implicit operator InputArgument(bool value) => new InputArgument(value);
        public static implicit operator InputArgument(int value) => new InputArgument(value);
        public static implicit operator InputArgument(float value) => new InputArgument(value);
        public static implicit operator InputArgument(string value) => new InputArgument(value);
        public static implicit operator InputArgument(Entity value) => new InputArgument(value);
        public static implicit operator InputArgument(Blip value) => new InputArgument(value);
    }

    public class OutputArgument : InputArgument
    {
        public OutputArgument() : base(null)
        {
        }

        public T GetResult<T>() => (T)Value;
    }

    public static class Function
    {
        public static void Call(Hash hash, params InputArgument[] arguments)
        {
            Run(hash, arguments);
        }

        public static T Call<T>(Hash hash, params InputArgument[] arguments)
        {
            object result = Run(hash, arguments);
            return result == null ? default(T) : result is T t ? t : (T)Convert.ChangeType(result, typeof(T));
        }

        static object Run(Hash hash, InputArgument[] a)
        {
            object[] v = a.Select(x => x.Value).ToArray();
            Vehicle vh = v.Length > 0 ? v[0] as Vehicle : null;
            float F(int i) => Convert.ToSingle(v[i]);
            switch (hash)
            {
                case Hash.ATTACH_VEHICLE_TO_TRAILER:
                    // The game's third argument, a radius, is ignored here.
                    vh.Attach((Vehicle)v[1]);
                    return null;
                case Hash.DOES_EXTRA_EXIST:
                    return vh.Extras.ContainsKey((int)v[1]);
                case Hash.GET_DISTANCE_BETWEEN_COORDS:
                    return World.GetDistance(new Vector3(F(0), F(1), (bool)v[6] ? F(2) : 0f), new Vector3(F(3), F(4), (bool)v[6] ? F(5) : 0f));
                case Hash.GET_OFFSET_FROM_ENTITY_IN_WORLD_COORDS:
                    return ((Entity)v[0]).Offset(F(1), F(2), F(3));
                case Hash.GET_PLAYER_RADIO_STATION_NAME:
                    return Game.RadioStation == RadioStation.RadioOff ? null : string.Format("RADIO_{0:00}", (int)Game.RadioStation + 1);
                case Hash.GET_VEHICLE_ENGINE_HEALTH:
                    return vh.EngineHealth;
                case Hash.GET_VEHICLE_MOD_VARIATION:
                    return vh.CustomTires;
                case Hash.GET_VEHICLE_TRAILER_VEHICLE:
                    ((OutputArgument)a[1]).Value = vh.Trailer;
                    return vh.Trailer != null;
                case Hash.IS_AREA_OCCUPIED:
                    return World.Vehicles.Any(o => o != vh && System.Math.Abs(o.Position.X - F(1)) <= F(4) && System.Math.Abs(o.Position.Y - F(2)) <= F(5) && System.Math.Abs(o.Position.Z - F(3)) <= F(6));
                case Hash.IS_CONTROL_JUST_PRESSED:
                    return Game.JustPressed.Contains((int)v[1]);
                case Hash.IS_CONTROL_PRESSED:
                    return Game.Held.Contains((int)v[1]) || Game.JustPressed.Contains((int)v[1]);
                case Hash.IS_PLAYER_SWITCH_IN_PROGRESS:
                    return Game.SwitchFrames > 0;
                case Hash.IS_RADIO_ON:
                    return Game.RadioStation != RadioStation.RadioOff;
                case Hash.IS_VEHICLE_ATTACHED_TO_TRAILER:
                    return vh.Trailer != null;
                case Hash.PLAY_SOUND_FRONTEND:
                    Game.Show("sound", v[1] + " " + v[2]);
                    return null;
                case Hash.SET_BLIP_AS_FRIENDLY:
                    ((Blip)v[0]).IsFriendly = (bool)v[1];
                    return null;
                case Hash.SET_BLIP_COLOUR:
                    ((Blip)v[0]).Colour = (int)v[1];
                    return null;
                case Hash.SET_ENTITY_AS_MISSION_ENTITY:
                    vh.IsMissionEntity = (bool)v[1];
                    return null;
                case Hash.SET_ENTITY_COORDS:
                    // Only a vehicle passed first is moved, and the trailing flags are ignored;
                    // the game moves any entity.
                    vh.Position = new Vector3(F(1), F(2), F(3));
                    return null;
                case Hash.SET_HELI_BLADES_SPEED:
                    // A no-op in this stub; in the game it sets the rotor blade speed.
                    return null;
                case Hash.SET_VEHICLE_AS_NO_LONGER_NEEDED:
                    if (vh != null) vh.IsPersistent = false;
                    return null;
                case Hash.SET_VEHICLE_DOOR_BROKEN:
                    vh.BrokenDoors.Add((VehicleDoor)(int)v[1]);
                    return null;
                case Hash.SET_VEHICLE_TYRES_CAN_BURST:
                    vh.CanTiresBurst = (bool)v[1];
                    return null;
                case Hash._SET_NOTIFICATION_TEXT_ENTRY:
                    Game.NotificationText = "";
                    return null;
                case Hash._ADD_TEXT_COMPONENT_STRING:
                    Game.NotificationText += (string)v[0];
                    return null;
                case Hash._SET_NOTIFICATION_MESSAGE:
                    Game.NotificationText = (v[4] + " " + v[5]).Trim();
                    return Game.NotificationCount + 1;
                case Hash._DRAW_NOTIFICATION:
                    Game.Show("notification", Game.NotificationText.Replace("~n~", " "));
                    return ++Game.NotificationCount;
                // Both are ignored in this stub; in the game one removes a shown notification and
                // the other sets the next one's background colour.
                case Hash._REMOVE_NOTIFICATION:
                case Hash._SET_NOTIFICATION_BACKGROUND_COLOR:
                    return null;
            }
            return null;
        }
    }
}
