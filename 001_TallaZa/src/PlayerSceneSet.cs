/*
 * Keeps one scene record per scene id, holding the land range of sections opened in that scene.
 * GetItem is the central accessor: it returns the existing record or, unless told not to, creates
 * one from the scene's config through AddScene, which also builds that scene's preset buildings.
 * Outside a friend's street, a handler on AllEntitySetLoaded adds records for scenes that have
 * player buildings but no scene record. It waits for that event because it reads the
 * PlayerBuildings set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;
using TallaZa.Data.SQLite;

public class PlayerSceneSet : ChangeableEntitySetBase<StreetContext, PlayerScene>
{
	private IEntityLookup<int, PlayerScene> lookupBySceneId;

	#region Mandatory
	public PlayerSceneSet(StreetContext context, SQLiteConnection dbConnection) : base(context, dbConnection) { Initialize_Generated(); this.Initialize(); }
	public PlayerSceneSet(StreetContext context, IEnumerable<PlayerScene> entities) : base(context, entities) { Initialize_Generated(); this.Initialize(); }
	public PlayerSceneSet(StreetContext context) : base(context) { Initialize_Generated(); this.Initialize(); }
	private void Initialize_Generated()
	{
		// Keyed by the enum value cast to int. FindBySceneId casts the same way.
		lookupBySceneId = MakeLookup<int>("SceneId", x => (int)x.SceneId);
	}
	#endregion

	public PlayerScene FindBySceneId(scenes_id key) { return lookupBySceneId[(int)key].FirstOrDefault(); }
	public EntityLookupResult<PlayerScene> FindAllBySceneId(scenes_id key) { return lookupBySceneId[(int)key]; }

	/// <summary>
	/// Creates the current scene's record if it is missing.
	/// </summary>
	public PlayerScene NowSceneData {
		get {
			return GetItem (LSGameManager.CurrentScene);
		}
	}

	private void Initialize()
	{
		if (!(this.Context is FriendStreetContext))
		{
			this.Context.AllEntitySetLoaded += _ => this.CreateMissingEntityFor1_4_2();
		}
	}

	private void CreateMissingEntityFor1_4_2()
	{
		var scenes = Enum.GetValues(typeof(scenes_id)).Cast<scenes_id>();
		var playerBuildings = Context.PlayerBuildings;
		foreach (var scene in scenes)
		{
			// NONE never gets a record here.
			if (scene == scenes_id.NONE) { continue; }
			if (this.Entities.Any(x => x.SceneId == scene)) { continue; }
			if (playerBuildings.Any(x => x.SceneId == scene))
			{
				// Called only to create the record; the returned value is not used.
				this.GetItem(scene);
			}
		}
	}

	/// <summary>
	/// data.scenesに現在のsceneがあるかどうか
	/// なければ新たに作る→DBに書き込む  result: PlayerSceneData
	/// </summary>
	/// <returns>The item.</returns>
	/// <param name="scene_id">Scene identifier.</param>
	public PlayerScene GetItem(scenes_id scene_id, bool createIfNone = true)
	{
		for (int i = 0; i < Entities.Count; i++)
		{
			PlayerScene tmpSceneData = this.Entities[i];
			if (tmpSceneData.SceneId == scene_id)
			{
				return tmpSceneData;
			}
		}
		if (!createIfNone) { return null; }

		var config = LSGameManager.Instance.GetSceneConfig(scene_id);
		// The left section count is negated so the range spans both sides of zero. For example,
		// left 2 and right 3 give LandX1 -2 and LandX2 3.
		return AddScene(scene_id, -config.leftSectionCount, config.rightSectionCount);
	}

	public PlayerScene GetCurrentItem()
	{
		return GetItem(LSGameManager.CurrentScene);
	}
	
	public PlayerScene AddScene(scenes_id scene_id, int land_x1, int land_x2)
	{
		// Returns null without changes when the scene already has a record, so preset buildings
		// are built only for a newly added scene.
		if (!IsSceneExist(scene_id)) {
			// PlayerId comes from the global game context, not from this set's Context.
			var entity = new PlayerScene()
			{
				Id = GetNextId(),
				PlayerId = LSGameManager.GameContext.Player.Id,
				SceneId = scene_id,
				LandX1 = land_x1,
				LandX2 = land_x2,
				Created = LSDateTime.JapanNow,
			};
			AddInternal(entity);

			CreateInitialBuildings(scene_id);
			return entity;
		}
		return null;
	}

	public bool IsSceneExist(scenes_id scene_id)
	{
		foreach(var entity in this.idToEntity.Values)
		{
			if (entity.SceneId == scene_id) { return true; }
		}
		return false;
	}

	public void CreateInitialBuildings(scenes_id sceneId)
	{
		var sceneConfig = LSGameManager.Instance.GetSceneConfig(sceneId);
		// A config with no preset list builds nothing.
		if (sceneConfig.presetBuildings == null) { return; }

		foreach (var preset in sceneConfig.presetBuildings)
		{
			var baseBuilding = LSGameManager.GameContext.Buildings.Get((int)preset.id);
			var playerBuildings = LSGameManager.GameContext.ActiveStreet.PlayerBuildings;
			// Each preset is built at its land_x1 in the active street and marked
			// ConstructCompleted right away.
			var pb = playerBuildings.BuildBuilding(sceneId, baseBuilding, preset.land_x1, null);
			pb.Status = player_buildings_status.ConstructCompleted;
		}
	}

	public PlayerScene GetSceneData(scenes_id scene_id, bool createIfNone = true)
	{
		return GetItem (scene_id, createIfNone);
	}
		
	/// <summary>
	/// シーンの現在開放されてるセクション数を取得.
	/// </summary>
	/// <returns>The scene sections.</returns>
	/// <param name="sceneId">Scene identifier.</param>
	public int GetSceneSections(int sceneId) {
		return GetSceneSections ((scenes_id)sceneId);
	}
	public int GetSceneSections(scenes_id scene_id)
	{
		int result_sections_num = 0;
		// Passes false so that asking for the count never creates a record. A scene without a
		// record reports 0 sections.
		PlayerScene sceneData = GetItem (scene_id, false);
		if (sceneData != null) {
			result_sections_num = sceneData.GetNumberOfSections ();
		}
		return result_sections_num;
	}

}
