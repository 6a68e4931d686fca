/// <summary>
/// One method, which generates passengers for the Vehicle it is given.
/// </summary>
public interface IVehiclePassengerGenerator
{
    void GeneratePassengers(Vehicle vehicle);
}
