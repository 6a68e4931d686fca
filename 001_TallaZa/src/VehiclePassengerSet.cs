/*
 * Holds VehiclePassenger entities indexed by VehicleId. Callers can get the first or all
 * passengers of a vehicle; every constructor builds the index.
 */
using TallaZa.Data;
using TallaZa.Data.SQLite;
using System.Collections.Generic;
using System.Linq;

public class VehiclePassengerSet : DbEntitySet<GameContext, VehiclePassenger>
{
	private IEntityLookup<int, VehiclePassenger> lookupByVehicleId;

	public VehiclePassengerSet(GameContext context, SQLiteConnection dbConnection)
		: base(context, dbConnection)
	{
		Initialize_Generated();
	}

	public VehiclePassengerSet(GameContext context, IEnumerable<VehiclePassenger> entities)
		: base(context, entities)
	{
		Initialize_Generated();
	}

	public VehiclePassengerSet(GameContext context)
		: base(context)
	{
		Initialize_Generated();
	}
	
	private void Initialize_Generated()
	{
		// Keyed on VehicleId; each constructor calls this, so the Find methods can rely on it.
		lookupByVehicleId = MakeLookup("VehicleId", x => x.VehicleId);
	}

	public VehiclePassenger FindByVehicleId(int key)
	{
		// Returns only the first passenger of the vehicle, or null when the vehicle has none.
		return lookupByVehicleId[key].FirstOrDefault();
	}

	public EntityLookupResult<VehiclePassenger> FindAllByVehicleId(int key)
	{
		// Returns every passenger whose VehicleId matches.
		return lookupByVehicleId[key];
	}

}
