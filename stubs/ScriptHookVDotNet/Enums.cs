// Stand-in for the game's script API enums: the members the mod names, and the few the stand-in world needs.
namespace GTA
{
    public enum Font { Monospace = 3 }

    /// <summary>Control numbers of the game; the stand-in maps keys and the gamepad onto them.</summary>
    public enum Control { PhoneLeft = 174, PhoneRight = 175 }

    /// <summary>
    /// Numbered from 0 in declared order in this stub, like the other unvalued enums here; in the
    /// library each member carries the game's own number, so a value cast to or from int differs.
    /// </summary>
    public enum VehicleClass { Super, Motorcycles, Cycles, Boats, Helicopters, Planes, Utility, Commercial }

    public enum VehicleColor { MetallicBlack, MetallicSilver, MetallicRed, MetallicBlue, MetallicGreen, MetallicWhite }

    public enum NumberPlateType { BlueOnWhite, YellowOnBlack }

    public enum VehicleWheelType { Sport, Muscle, BikeWheels }

    public enum VehicleWindowTint { None, Limo }

    public enum VehicleRoofState { Closed, Opened }

    public enum VehicleLockStatus { Unlocked, Locked }

    public enum VehicleNeonLight { Left, Right, Front, Back }

    public enum VehicleToggleMod { Turbo = 18, TireSmoke = 20, XenonHeadlights = 22 }

    public enum VehicleDoor { FrontLeftDoor, FrontRightDoor, BackLeftDoor, BackRightDoor, Hood, Trunk }

    public enum VehicleMod
    {
        Spoilers, FrontBumper, RearBumper, SideSkirt, Exhaust, Frame, Grille, Hood, Fender, RightFender,
        Roof, Engine, Brakes, Transmission, Horns, Suspension, Armor, FrontWheels, BackWheels, PlateHolder,
        VanityPlates, TrimDesign, Ornaments, Dashboard, DialDesign, DoorSpeakers, Seats, SteeringWheels,
        ColumnShifterLevers, Plaques, Speakers, Trunk, Hydraulics, EngineBlock, AirFilter, Struts,
        ArchCover, Aerials, Trim, Tank, Windows, Livery
    }

    public enum RadioStation
    {
        LosSantosRockRadio, NonStopPopFM, RadioLosSantos, ChannelX, WestCoastTalkRadio, RebelRadio, SoulwaxFM,
        EastLosFM, WestCoastClassics, TheBlueArk, WorldWideFM, FlyloFM, TheLowdown, TheLab, RadioMirrorPark, Space,
        VinewoodBoulevardRadio, SelfRadio, BlaineCountyRadio, RadioOff = 255
    }

    public enum BlipSprite { Standard = 1, Waypoint = 8, Number10 = 26, PersonalVehicleCar = 225, PersonalVehicleBike = 226, Helicopter = 64, Plane = 90, Boat = 427, Container = 479 }

    public enum BlipColor { White = 0, Yellow = 5 }
}

namespace GTA.Native
{
    /// <summary>Ped models: the three characters and one other.</summary>
    public enum PedHash : uint
    {
        Michael = 0x0D7114C9,
        Franklin = 0x9B22DBAF,
        Trevor = 0x9B810FA2,
        Hipster01AMY = 0x2307A353
    }
}
