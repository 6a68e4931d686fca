/*
 * Holds VehicleData entities indexed by VehicleStationId. Callers can get the first or all
 * vehicles of a station; every constructor builds the index.
 */
using TallaZa.Data;
using TallaZa.Data.SQLite;
using System.Collections.Generic;
using System.Linq;

public class VehicleDataSet : DbEntitySet<GameContext, VehicleData>
{
	private IEntityLookup<int, VehicleData> lookupByVehicleStationId;

	public VehicleDataSet(GameContext context, SQLiteConnection dbConnection)
		: base(context, dbConnection)
	{
		Initialize_Generated();
	}

	public VehicleDataSet(GameContext context, IEnumerable<VehicleData> entities)
		: base(context, entities)
	{
		Initialize_Generated();
	}

	public VehicleDataSet(GameContext context)
		: base(context)
	{
		Initialize_Generated();
	}
	
	private void Initialize_Generated()
	{
		// Keyed on VehicleStationId; each constructor calls this, so the Find methods can rely on
		// it.
		lookupByVehicleStationId = MakeLookup("VehicleStationId", x => x.VehicleStationId);
	}

	public VehicleData FindByVehicleStationId(int key)
	{
		// Returns only the first vehicle for the station, or null when the station has none.
		return lookupByVehicleStationId[key].FirstOrDefault();
	}

	public EntityLookupResult<VehicleData> FindAllByVehicleStationId(int key)
	{
		// Returns every vehicle whose VehicleStationId matches.
		return lookupByVehicleStationId[key];
	}

}
