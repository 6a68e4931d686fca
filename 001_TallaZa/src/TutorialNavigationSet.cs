/*
 * Holds TutorialNavigation entities indexed by MissionId. Lookups can be made by raw id, by a
 * player mission or by a mission.
 */
using TallaZa.Data;
using TallaZa.Data.SQLite;
using System.Collections.Generic;
using System.Linq;

public class TutorialNavigationSet : DbEntitySet<GameContext, TutorialNavigation>
{
	private IEntityLookup<int, TutorialNavigation> lookupByMissionId;

	public TutorialNavigationSet(GameContext context, SQLiteConnection dbConnection)
		: base(context, dbConnection)
	{
		Initialize_Generated();
	}

	public TutorialNavigationSet(GameContext context, IEnumerable<TutorialNavigation> entities)
		: base(context, entities)
	{
		Initialize_Generated();
	}

	public TutorialNavigationSet(GameContext context)
		: base(context)
	{
		Initialize_Generated();
	}
	
	private void Initialize_Generated()
	{
		// Keyed on MissionId and built in every constructor, so every Find method can use it.
		lookupByMissionId = MakeLookup("MissionId", x => x.MissionId);
	}

	public TutorialNavigation FindByMissionId(int key)
	{
		// Returns the first navigation for the mission, or null when the mission has none.
		return lookupByMissionId[key].FirstOrDefault();
	}

	public EntityLookupResult<TutorialNavigation> FindAllByMissionId(int key)
	{
		return lookupByMissionId[key];
	}

	public IEnumerable<TutorialNavigation> FindAllByPlayerMission(PlayerMission playerMission)
	{
		// Uses the player mission's MissionId field as the key.
		return FindAllByMissionId(playerMission.MissionId);
	}

	public IEnumerable<TutorialNavigation> FindAllByMission(Mission mission)
	{
		// Uses the mission's own Id, which matches the MissionId stored on each navigation.
		return FindAllByMissionId(mission.Id);
	}
}
