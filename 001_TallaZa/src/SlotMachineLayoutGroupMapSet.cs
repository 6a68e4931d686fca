/*
 * Holds SlotMachineLayoutGroupMap entities indexed by SlotMachineLayoutGroupId. Callers can get
 * one mapping or all mappings for a group; every constructor builds the index first.
 */
using TallaZa.Data;
using TallaZa.Data.SQLite;
using System.Linq;
using System.Collections.Generic;

public class SlotMachineLayoutGroupMapSet : DbEntitySet<GameContext, SlotMachineLayoutGroupMap>
{
	private IEntityLookup<int, SlotMachineLayoutGroupMap> lookupBySlotMachineLayoutGroupId;

	public SlotMachineLayoutGroupMapSet(GameContext context, SQLiteConnection dbConnection)
		: base(context, dbConnection)
	{
		Initialize_Generated();
	}

	public SlotMachineLayoutGroupMapSet(GameContext context, IEnumerable<SlotMachineLayoutGroupMap> entities)
		: base(context, entities)
	{
		Initialize_Generated();
	}

	public SlotMachineLayoutGroupMapSet(GameContext context)
		: base(context)
	{
		Initialize_Generated();
	}
	
	private void Initialize_Generated()
	{
		// Keyed on SlotMachineLayoutGroupId. Each constructor calls this, so the Find methods can
		// rely on the lookup being set.
		lookupBySlotMachineLayoutGroupId = MakeLookup("SlotMachineLayoutGroupId", x => x.SlotMachineLayoutGroupId);
	}

	public SlotMachineLayoutGroupMap FindBySlotMachineLayoutGroupId(int key)
	{
		// Returns only the first mapping for the group, or null when the group has none.
		return lookupBySlotMachineLayoutGroupId[key].FirstOrDefault();
	}

	public EntityLookupResult<SlotMachineLayoutGroupMap> FindAllBySlotMachineLayoutGroupId(int key)
	{
		// Returns every mapping for the group; use this when a group has several rows.
		return lookupBySlotMachineLayoutGroupId[key];
	}

}
