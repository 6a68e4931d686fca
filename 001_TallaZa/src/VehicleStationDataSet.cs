/*
 * Finds vehicle station data by building id. A table row always wins, and for keys 52 and 54 there
 * is a fallback to a bus or taxi station object. That object is created on first request, given
 * this set's Context, and cached in a field.
 */
using TallaZa.Data;
using TallaZa.Data.SQLite;
using System.Collections.Generic;

public class VehicleStationDataSet : DbEntitySet<GameContext, VehicleStationData>
{
	/// <summary>
	/// Both fields stay null until FindByBuildingId first falls back for their key, and are reused
	/// after that.
	/// </summary>
	private VehicleStationData busStation;
	private VehicleStationData taxiStation;
	private IEntityLookup<int, VehicleStationData> lookupByBuildingId;

	public VehicleStationDataSet(GameContext context, SQLiteConnection dbConnection)
		: base(context, dbConnection)
	{
		Initialize_Generated();
		// Runs after the empty Initialize_Generated; every constructor builds the BuildingId
		// lookup here.
		Initialize();
	}

	public VehicleStationDataSet(GameContext context, IEnumerable<VehicleStationData> entities)
		: base(context, entities)
	{
		Initialize_Generated();
		Initialize();
	}

	public VehicleStationDataSet(GameContext context)
		: base(context)
	{
		Initialize_Generated();
		Initialize();
	}
	
	private void Initialize_Generated()
	{
	}

	private void Initialize()
	{
		lookupByBuildingId = MakeLookup("BuildingId", x => x.BuildingId);
	}

	public VehicleStationData FindByBuildingId(int key)
	{
		VehicleStationData v = lookupByBuildingId[key].FirstOrDefault();
		// A stored row for the building takes precedence over any fallback object.
		if (v != null) return v;

		switch (key) {
		case 52:
			if (busStation == null) {
				busStation = new BusStationTableItem();
				// The new object gets this set's Context, just as rows loaded into the set would.
				busStation.Context = Context;
			}
			return busStation;
		case 54:
			if (taxiStation == null) {
				taxiStation = new TaxiStationTableItem();
				taxiStation.Context = Context;
			}
			return taxiStation;
		}

		// Reached only for keys other than 52 and 54, so v is still null here.
		return v;
	}
}
