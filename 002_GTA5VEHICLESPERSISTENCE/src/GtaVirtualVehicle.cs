/*
 * Snapshot of one vehicle as plain values: model, position and heading, colours, mods, damage,
 * protections, zone and radio. Most enum values are kept as their names. VehicleExtensions builds
 * these records with the parameterless constructor and then adds to the five lists it creates. The
 * internal members InRange, InRelatedVehicle, RelatedVehicle, WasRadioOn and StaticBlip hold
 * runtime links and flags rather than saved data.
 */
using System;
using System.Collections.Generic;
using GTA;
using GTA.Math;

namespace GTA5_VEHICLES_PERSISTENCE
{
    /// <summary>
    /// This record is written to its XML file with XmlSerializer, which stores the public
    /// properties; the internal ones and the NonSerialized fields are not stored.
    /// </summary>
    [Serializable]
    public class GtaVirtualVehicle
    {
        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to rebuild records. This one also
        /// creates every list, so Add calls on a fresh record cannot hit null.
        /// </summary>
        public GtaVirtualVehicle()
        {
            registeredModsValues = new List<string>();
            toggleMods = new List<VehicleToggleMod>();
            neonLightsPos = new List<VehicleNeonLight>();
            brokenDoors = new List<VehicleDoor>();
            extras = new List<int>();

            // Vector3 is a struct, so both assignments leave playerPosition at the origin.
            playerPosition = new Vector3();
            playerPosition = Vector3.Zero;
        }

        /// <summary>
        /// This constructor does not create the lists, so NeonLightsPos, ToggleMods, BrokenDoors,
        /// Extras and RegisteredModsValues stay null until they are assigned.
        /// </summary>
        public GtaVirtualVehicle(string vehicleType, string vehicleName, int modelHash, string numberplate, string primarycolor)
        {
            VehicleType = vehicleType;
            VehicleName = vehicleName;
            ModelHash = modelHash;
            NumberPlate = numberplate;
            PrimaryColor = primarycolor;
        }

        /// <summary>
        /// Either passed into the VehicleExtensions converters, or taken from the 17-digit clock
        /// value they build when given 0.
        /// </summary>
        public long ID { get; set; }
        public string VehicleType { get; set; }
        public string VehicleName { get; set; }
        public int ModelHash { get; set; }

        /// <summary>
        /// World coordinates. ToGtaVirtualVehicleWithoutPositionUpdate copies these and Heading
        /// from an earlier record instead of reading the live vehicle.
        /// </summary>
        public float PositionX { get; set; }
        public float PositionY { get; set; }
        public float PositionZ { get; set; }

        public float Heading { get; set; }
        public string PrimaryColor { get; set; }
        public string SecondaryColor { get; set; }

        public string CustomPrimaryColor { get; set; }
        public string CustomSecondaryColor { get; set; }

        public float DirtLevel { get; set; }
        public int Livery { get; set; }
        public string LockStatus { get; set; }
        public string NumberPlate { get; set; }
        public string NumberPlateType { get; set; }
        public string PearlescentColor { get; set; }
        public string RimColor { get; set; }
        /// <summary>
        /// Set only when the vehicle is convertible; otherwise it stays null.
        /// </summary>
        public string RoofState { get; set; }
        public string TyreSmokeColor { get; set; }
        public string WheelType { get; set; }
        public string WindowTint { get; set; }

        public string NeonLightsColor { get; set; }
        public List<VehicleNeonLight> NeonLightsPos { get { return neonLightsPos; } set { neonLightsPos = value; } }
        public bool CanTyreBurst { get; set; }
        public bool IsBulletProof { get; set; }
        public bool IsCollisionProof { get; set; }
        public bool IsExplosionProof { get; set; }
        public bool IsFireProof { get; set; }
        public int Health { get; set; }
        public float EngineHealth { get; set; }
        public bool IsInvincible { get; set; }
        /// <summary>
        /// True when wheel mod slot 23 or 24 reports a variation when the snapshot is taken.
        /// </summary>
        public bool CustomTyres { get; set; }


        public string DashboardColor { get; set; }
        public string TrimColor { get; set; }

        /// <summary>
        /// One "ModName=value" entry per VehicleMod member, in enum order, including mods that are
        /// not fitted.
        /// </summary>
        public List<string> RegisteredModsValues
        {
            get
            {
                return registeredModsValues;
            }
            set
            {
                registeredModsValues = value;
            }
        }

        public List<VehicleToggleMod> ToggleMods
        {
            get
            {
                return toggleMods;
            }
            set
            {
                toggleMods = value;
            }
        }
        public List<VehicleDoor> BrokenDoors { get { return brokenDoors; } set { brokenDoors = value; } }
        /// <summary>
        /// Extra indexes 1 to 9 that exist on the model, whether or not they are switched on.
        /// </summary>
        public List<int> Extras { get { return extras; } set { extras = value; } }


        public VehicleClass VehicleClassType { get; set; }
        public string LastRadioStationCode { get; set; }

        /// <summary>
        /// Zone name taken from the vehicle's X and Y. The no-position-update converter leaves it
        /// null.
        /// </summary>
        public string SaveZone { get; set; }

        public bool AttachedTrailer { get; set; }
        public long TrailerID { get; set; }
        public long TruckerID { get; set; }
        public bool HasTrailer { get; set; }

        public string Owner { get; set; }
        public RadioStation RadioStation { get; set; }
        public string ImageString { get; set; }

        //New Settings
        internal bool InRange { get { return _inRange; } set { _inRange = value; } }
        internal bool InRelatedVehicle { get { return _inRelatedVehicle; } set { _inRelatedVehicle = value; } }
        internal Vehicle RelatedVehicle { get { return _relatedVehicle; } set { _relatedVehicle = value; } }
        internal bool WasRadioOn { get; set; }
        internal Blip StaticBlip { get; set; }

        //MEMBERS
        List<string> registeredModsValues;
        List<VehicleToggleMod> toggleMods;
        List<VehicleNeonLight> neonLightsPos;
        List<int> extras;
        List<VehicleDoor> brokenDoors;

        /// <summary>
        /// NonSerialized affects only runtime formatters; XmlSerializer skips these private fields
        /// anyway.
        /// </summary>
        [NonSerialized]
        Vector3 playerPosition;
        [NonSerialized]
        Vehicle _relatedVehicle;
        [NonSerialized]
        bool _inRange;
        [NonSerialized]
        bool _inRelatedVehicle;
    }
}
