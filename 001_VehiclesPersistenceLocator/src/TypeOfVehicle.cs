namespace VehiclesPersistenceLocator
{
    /// <summary>
    /// The lists a saved vehicle can go to
    /// </summary>
    public enum TypeOfVehicle
    {
        Car,
        Helicopter,
        Plane,
        Boat,
        Trailer
    }
}
