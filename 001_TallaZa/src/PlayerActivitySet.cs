/*
 * Tracks per-mission counters of player activities and answers whether mission goals have been
 * met. Each recorded action goes through AddActivity, which adds to the player's overall activity
 * history and then finds or creates one PlayerActivity per active, unexpired mission that has a
 * matching Activity goal, and raises the count on it. IsMissionConditionMatch and
 * CountHistoryOfActivityNum read these counters back. Filters can be by activity id, mission and,
 * for some activity types, building, scene or item id. When the set is built, CleanUp first drops
 * records whose mission is missing or no longer Active, and Summarize then merges records that
 * share a match condition into one record.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using TallaZa.Data;

/// <summary>
/// Entity set of PlayerActivity rows attached to a StreetContext, with lookups on activity id and
/// player mission id.
/// </summary>
public class PlayerActivitySet : ChangeableEntitySetBase<StreetContext, PlayerActivity>
{
	#region Constructor

	/// <summary>
	/// All three constructors run the same two steps after the base loads the entities: build the
	/// lookups, then clean up and merge the loaded records.
	/// </summary>
	public PlayerActivitySet(StreetContext context, TallaZa.Data.SQLite.SQLiteConnection dbConnection)
		: base(context, dbConnection)
	{
		Initialize_Generated();
		
		Initialize();
	}
	
	public PlayerActivitySet(StreetContext context, IEnumerable<PlayerActivity> entities)
		: base(context, entities)
	{
		Initialize_Generated();
		
		Initialize();
	}
	
	public PlayerActivitySet(StreetContext context)
		: base(context)
	{
		Initialize_Generated();
		
		Initialize();
	}
	
	#endregion
	#region Lookups

	/// <summary>
	/// Keyed indexes built by MakeLookup. An index may hold several records for one key, so the
	/// FindBy methods return only the first of them.
	/// </summary>
	private IEntityLookup<Int32, PlayerActivity> lookupByActivityId;
	private IEntityLookup<Int32? , PlayerActivity> lookupByPlayerMissionId;
	
	/// <summary>
	/// Must run before Initialize so the lookups exist while CleanUp and Summarize remove records.
	/// </summary>
	private void Initialize_Generated()
	{
		lookupByActivityId = MakeLookup("ActivityId", x => x.ActivityId);
		lookupByPlayerMissionId = MakeLookup("PlayerMissionId", x => x.PlayerMissionId);
	}
	
	/// <summary>
	/// Returns the first record with this activity id, or null through FirstOrDefault when none is
	/// indexed.
	/// </summary>
	public PlayerActivity FindByActivityId(Int32 key)
	{
		return lookupByActivityId[key].FirstOrDefault();
	}
	
	public EntityLookupResult<PlayerActivity> FindAllByActivityId(Int32 key)
	{
		return lookupByActivityId[key];
	}

	/// <summary>
	/// Key is nullable, so records that have no mission can be looked up with null.
	/// </summary>
	public PlayerActivity FindByPlayerMissionId(Int32? key)
	{
		return lookupByPlayerMissionId[key].FirstOrDefault();
	}
	
	public EntityLookupResult<PlayerActivity> FindAllByPlayerMissionId(Int32? key)
	{
		return lookupByPlayerMissionId[key];
	}

	#endregion
	#region Initialization

	/// <summary>
	/// CleanUp has to run before Summarize, so that records of inactive or unknown missions are
	/// removed and never folded into a surviving record's total.
	/// </summary>
	private void Initialize()
	{
		CleanUp();
		Summarize();
	}

	#endregion
	#region ActivityCount

	/// <summary>
	/// Reports whether at least one record passes IsMissionConditionMatch for the given mission. It
	/// returns on the first hit and ignores the counts.
	/// </summary>
	public bool IsItemExist(int? activity_id, int? building_id, int? character_id, int? scene_id, int? item_id, int? combo_id, int playerMissionId)
	{
		foreach (PlayerActivity item in this) {
			if (IsMissionConditionMatch(item, activity_id, building_id, character_id, scene_id, item_id, combo_id, playerMissionId)) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Convenience overload that unpacks a match condition. A null mission logs a warning and
	/// counts as zero instead of reaching the overload below.
	/// </summary>
	public int CountHistoryOfActivityNum(PlayerActivityMatchCondition matchCondition, PlayerMission playerMission)
	{
		if (playerMission == null) {
			UnityEngine.Debug.LogWarning("playerMission is null.");
			return 0;
		}
		
		return CountHistoryOfActivityNum(matchCondition.activityId, matchCondition.buildingId, matchCondition.characterId, matchCondition.sceneId, matchCondition.itemId, matchCondition.comboId, playerMission);
	}
	
	/// <summary>
	/// Sums the counts of all matching records, and a record with a null Count counts as 1. For
	/// example, records with Counts 2, null and 4 that match give 7. If the mission is not Active,
	/// every record is skipped and the result is 0.
	/// </summary>
	public int CountHistoryOfActivityNum(int? activity_id, int? building_id, int? character_id, int? scene_id, int? item_id, int? combo_id, PlayerMission playerMissionItem = null)
	{
		int count = 0;
		foreach (PlayerActivity playerActivity in this) {
			// PlayerMissionがアクティブでないなら除外
			if (playerMissionItem != null && playerMissionItem.Status != player_missions_status.Active) continue;
			
			// Restricts matches to records tied to this mission's Id.
			if (!IsMissionConditionMatch(playerActivity, activity_id, building_id, character_id, scene_id, item_id, combo_id, playerMissionItem.Id)) continue;
			
			// A null Count stands for a single occurrence, the same default Summarize uses.
			count += playerActivity.Count ?? 1;
		}
		
		return count;
	}

	#endregion
	#region ActivityMatch

	/// <summary>
	/// A record matches only if activity_id is non-null and equals the record's ActivityId, and the
	/// record's PlayerMissionId is non-null and equals playerMissionId. After that, the activity
	/// type decides which extra filter applies. For most filtered types a null filter argument is a
	/// wildcard, so building_id null matches every building.
	/// </summary>
	private bool IsMissionConditionMatch(PlayerActivity playerActivity, int? activity_id, int? building_id, int? character_id, int? scene_id, int? item_id, int? combo_id, int playerMissionId)
	{
		if (!(activity_id == playerActivity.ActivityId && activity_id != null)) return false;
		if (!(playerActivity.PlayerMissionId == playerMissionId && playerActivity.PlayerMissionId != null)) return false;

		// Switches on the record's own ActivityId, which the first check has already tied to
		// activity_id.
		var result = (ActivityType)playerActivity.ActivityId;

		switch (result) {
		case ActivityType.LevelUp:
			break;
		case ActivityType.ExpandScene:
			if (scene_id != null && scene_id != playerActivity.SceneId) return false;
			break;
		case ActivityType.ResidentFallDown:
			break;
		case ActivityType.SearchResident:
			break;
		case ActivityType.TapPedestrian:
			break;
		case ActivityType.ConstructBuilding:
			if (building_id != null && building_id != playerActivity.BuildingId) return false;
			break;
		case ActivityType.MoveBuilding:
			if (building_id != null && building_id != playerActivity.BuildingId) return false;
			break;
		case ActivityType.ExchangeBuildingLocation:
			break;
		case ActivityType.DeleteBuilding:
			if (building_id != null && building_id != playerActivity.BuildingId) return false;
			break;
		case ActivityType.BuildingLevelUp:
			if (building_id != null && building_id != playerActivity.BuildingId) return false;
			break;
		case ActivityType.SellAllInShopByMarble:
			if (building_id != null && building_id != playerActivity.BuildingId) return false;
			break;
		case ActivityType.ChargeCommodity:
			if (building_id != null && building_id != playerActivity.BuildingId) return false;
			break;
		case ActivityType.PresentMaterialToFriend:
			if (item_id != null && item_id != playerActivity.ItemId) return false;
			break;
		case ActivityType.HelpFriend:
			break;
		// Unlike the other item filters, this one has no null wildcard. A null item_id matches
		// only records whose ItemId is also null, and a value of 5 matches only ItemId 5.
		case ActivityType._GetItem:
		case ActivityType.GetItem:
			if (item_id != playerActivity.ItemId) return false;
			break;
		case ActivityType.SellMaterial:
			if (item_id != null && item_id != playerActivity.ItemId) return false;
			break;
		case ActivityType.CarnivalStart:
			break;
		case ActivityType.Call:
			if (building_id != null && building_id != playerActivity.BuildingId) return false;
			break;
		case ActivityType.MoveToScene:
			if (scene_id != null && scene_id != playerActivity.SceneId) return false;
			break;
		case ActivityType.RequestItemToFriend:
			if (item_id != null && item_id != playerActivity.ItemId) return false;
			break;
		case ActivityType.UranaiMiniGame:
			break;
		case ActivityType.DropHachimitu:
			break;
		case ActivityType.SalomeTap:
			break;
		case ActivityType.UseGacha:
			break;
		case ActivityType.SendInviteMessage:
			break;
		case ActivityType.GetMessage:
			break;
		case ActivityType.SearchShop:
			break;
		case ActivityType.HoneyHead:
			break;
		case ActivityType.TapObake:
			break;
		case ActivityType.PlaySweetsCatch:
			break;
		case ActivityType.PetGetEgg:
			break;
		case ActivityType.PetAction1:
			break;
		case ActivityType.PetAction2:
			break;
		case ActivityType.PetAction5:
			break;
		case ActivityType.PetAction6:
			break;
		case ActivityType.PetGiveMeal:
			if (item_id != null && item_id != playerActivity.ItemId) return false;
			break;
		case ActivityType.PetHasGoneOut:
			break;
		case ActivityType.PetHatching:
			break;
		case ActivityType.PetAdultEvolution:
			break;
		case ActivityType.PinMove:
			break;
		case ActivityType.BuildingLevelChange:
			if (building_id != null && building_id != playerActivity.BuildingId) return false;
			break;
		case ActivityType.SeeMissionLibrary:
			break;
		case ActivityType.ItemAutoCollectionStart:
		case ActivityType.ItemAutoCollectionReceived:
			if (building_id != null && building_id != playerActivity.BuildingId) return false;
			break;
		// Activity ids with no case here log a warning and never match, so any new ActivityType
		// needs a case before its records can count.
		default:
			UnityEngine.Debug.LogWarning("Unknown activity: " + playerActivity.ActivityId);
			return false;
		}

		return true;
	}
	
	#endregion
	#region Add

	/// <summary>
	/// Records an activity described by a mission goal, copying the goal's filter ids. The current
	/// Japan time is used as the action time.
	/// </summary>
	public void AddActivity(MissionGoal goalItem, int? target_player_id, int count)
	{
		AddActivity(
			goalItem.ActivityId.Value, // GoalTypeがActivityの時にはnullにはならない
			target_player_id,
			goalItem.BuildingId,
			goalItem.CharacterId,
			goalItem.SceneId,
			goalItem.ItemId,
			goalItem.ComboId,
			count,
			LSDateTime.JapanNow);
	}

	/// <summary>
	/// Shorthand for the full overload, stamped with the current Japan time.
	/// </summary>
	private void AddActivity(int activity_id, int? target_player_id, int? building_id, int? character_id, int? scene_id, int? item_id, int? combo_id, int count)
	{
		AddActivity(activity_id, target_player_id, building_id, character_id, scene_id, item_id, combo_id, count, LSDateTime.JapanNow);
	}

	/// <summary>
	/// Records the activity in the overall history once, then visits each active mission. A mission
	/// is skipped when its TimedOutAt is earlier than actionTime. For each mission, the first goal
	/// of type Activity with this activity id gets its counter found or created and raised by
	/// count, and the break stops further goals on the same mission. Finally it sets
	/// MissionManager's check flag so missions are evaluated again.
	/// </summary>
	private void AddActivity(int activity_id, int? target_player_id, int? building_id, int? character_id, int? scene_id, int? item_id, int? combo_id, int count, DateTime actionTime)
	{
		// プレイヤーの行動履歴にも加算する
		Context.PlayerActivityHistories.AddActivityHistory(activity_id, count);
		
		// active中のplayerMission
		foreach (PlayerMission playerMission in Context.PlayerMissions.GetActiveMissionList()){
			// 制限時間以内であるかチェック(超過していたらcontinue)
			if (playerMission.TimedOutAt < actionTime) continue;
						
			// Only goals of type Activity whose ActivityId equals activity_id are handled. Other
			// goals are skipped.
			foreach (MissionGoal goalItem in playerMission.Mission.MissionGoals) {
				if (!(goalItem.GoalType == mission_goals_goal_type.Activity && goalItem.ActivityId == activity_id)) {
					continue;
				}

				// ないなら追加する
				PlayerActivity playerActivity = FindActivity(playerMission, activity_id, target_player_id, building_id, character_id, scene_id, item_id, combo_id);
				if (playerActivity == null) {
					playerActivity = CreateActivity(playerMission, activity_id, target_player_id, building_id, character_id, scene_id, item_id, combo_id);
				}

				// PlayerActivityにカウントを加算
				if (!playerActivity.Count.HasValue) playerActivity.Count = 1;
				// A record new from CreateActivity starts at 0, so it ends up at exactly count. An
				// existing record with Count 3 and count 2 becomes 5. A null Count is first taken
				// as 1.
				playerActivity.Count = playerActivity.Count + count;
					
				// Stops after the first matching goal, so a call adds to at most one record per
				// mission.
				break;
			}
		}

		MissionManager.Instance.isMissionCheckPoint = true;
	}

	/// <summary>
	/// First record whose full match condition equals the given mission and ids, or null if there
	/// is none.
	/// </summary>
	public PlayerActivity FindActivity(PlayerMission playerMission, int activity_id, int? target_player_id, int? building_id, int? character_id, int? scene_id, int? item_id, int? combo_id)
	{
		return FindAllActivities(playerMission, activity_id, target_player_id, building_id, character_id, scene_id, item_id, combo_id).FirstOrDefault();
	}

	/// <summary>
	/// Logs an error and returns null, not an empty sequence, when the mission is null.
	/// </summary>
	public IEnumerable<PlayerActivity> FindAllActivities(PlayerMission playerMission, int activity_id, int? target_player_id, int? building_id, int? character_id, int? scene_id, int? item_id, int? combo_id)
	{
		if (playerMission == null) {
			UnityEngine.Debug.LogError("playerMission is null.");
			return null;
		}

		return FindAllActivities(playerMission.Id, activity_id, target_player_id, building_id, character_id, scene_id, item_id, combo_id);
	}

	/// <summary>
	/// Builds a PlayerActivityMatchCondition from the mission id and every filter id, including
	/// target player, character and combo.
	/// </summary>
	public IEnumerable<PlayerActivity> FindAllActivities(int player_mission_id, int activity_id, int? target_player_id, int? building_id, int? character_id, int? scene_id, int? item_id, int? combo_id)
	{
		return FindAllActivities(new PlayerActivityMatchCondition() {
			playerMissionId = player_mission_id,
			activityId = activity_id,
			targetPlayerId = target_player_id,
			buildingId = building_id,
			characterId = character_id,
			sceneId = scene_id,
			itemId = item_id,
			comboId = combo_id
		});
	}

	/// <summary>
	/// Compares each record's MatchCondition with cond through the condition type's == operator.
	/// The result is a lazy Where, so it is evaluated each time it is enumerated.
	/// </summary>
	public IEnumerable<PlayerActivity> FindAllActivities(PlayerActivityMatchCondition cond)
	{
		return this.Where(x => x.MatchCondition == cond);
	}

	/// <summary>
	/// Finds records that share the given record's condition, the record itself included if it is
	/// in the set. A null argument gives an empty sequence.
	/// </summary>
	public IEnumerable<PlayerActivity> FindAllActivitiesWithSameCondition(PlayerActivity activity)
	{
		if (activity == null) {
			UnityEngine.Debug.LogError("activity is null.");
			return Enumerable.Empty<PlayerActivity>();
		}
		
		return FindAllActivities(activity.MatchCondition);
	}

	/// <summary>
	/// Creates and adds a record for the current player and this mission with Count 0, leaving the
	/// increment to the caller. A null mission logs an error and returns null without adding
	/// anything.
	/// </summary>
	public PlayerActivity CreateActivity(PlayerMission playerMission, int activity_id, int? target_player_id, int? building_id, int? character_id, int? scene_id, int? item_id, int? combo_id)
	{
		if (playerMission == null) {
			UnityEngine.Debug.LogError("playerMission is null.");
			return null;
		}
		
		Player player = Context.Player;

		PlayerActivity playerActivity = new PlayerActivity();
		playerActivity.PlayerId = player.Id;
		playerActivity.ActivityId = activity_id;
		playerActivity.TargetPlayerId = target_player_id;
		playerActivity.BuildingId = building_id;
		playerActivity.CharacterId = character_id;
		playerActivity.SceneId = scene_id;
		playerActivity.ItemId = item_id;
		playerActivity.ComboId = combo_id;
		playerActivity.PlayerMissionId = playerMission.Id;
		playerActivity.Count = 0;
		playerActivity.Created = LSDateTime.JapanNow;
		AddInternal(playerActivity);
		
		return playerActivity;
	}

	/// <summary>
	/// Removes every record of a mission. Matches are gathered first and removed afterwards, so the
	/// set is not changed while it is being enumerated.
	/// </summary>
	public void RemoveActivity(int playerMissionId)
	{
		List<PlayerActivity> removeList = new List<PlayerActivity>();
		foreach (PlayerActivity playerActivity in this) {
			// PlayerMissionIdが一致していたら
			if (playerActivity.PlayerMissionId == playerMissionId) {
				removeList.Add(playerActivity);
			}
		}
		
		foreach (var item in removeList) {
			RemoveInternal(item);
		}
	}

	// パラメータも含めて登録
	public void LevelUp(int count = 1)
	{
		// The wrappers below each pass one activity type plus only the ids that type's matching
		// uses. Every other id is left null.
		AddActivity((int)ActivityType.LevelUp, null, null, null, null, null, null, count);
	}
	
	public void ExpandScene(int scene_id, int count = 1)
	{
		AddActivity((int)ActivityType.ExpandScene, null, null, null, scene_id, null, null, count);
	}
	
	public void ResidentFallDown(int count = 1)
	{
		AddActivity((int)ActivityType.ResidentFallDown, null, null, null, null, null, null, count);
	}
	
	public void SearchResident(int? character_id, int count = 1)
	{
		AddActivity((int)ActivityType.SearchResident, null, null, character_id, null, null, null, count);
	}
	
	public void TapPedestrian(int count = 1)
	{
		AddActivity((int)ActivityType.TapPedestrian, null, null, null, null, null, null, count);
	}
	
	/// <summary>
	/// Uses constructedAt rather than the current time, so mission time limits are checked against
	/// when the building was constructed. A null building logs a warning and records nothing.
	/// </summary>
	public void ConstructBuilding(Building building, DateTime constructedAt, int count = 1)
	{
		if (building == null) {
			UnityEngine.Debug.LogWarning("building is null!");
			return;
		}

		AddActivity((int)ActivityType.ConstructBuilding, null, building.Id, null, null, null, null, count, constructedAt);
	}
	
	public void MoveBuilding(int building_id, int count = 1)
	{
		AddActivity((int)ActivityType.MoveBuilding, null, building_id, null, null, null, null, count);
	}
	
	public void ExchangeBuildingLocation(int building_id, int count = 1)
	{
		AddActivity((int)ActivityType.ExchangeBuildingLocation, null, building_id, null, null, null, null, count);
	}
	
	public void InsertBuilding(int buildingId, int count = 1)
	{
		AddActivity((int)ActivityType.InsertBuilding, null, buildingId, null, null, null, null, count);
	}
	
	public void DeleteBuilding(int building_id, int count = 1)
	{
		AddActivity((int)ActivityType.DeleteBuilding, null, building_id, null, null, null, null, count);
	}

	/// <summary>
	/// Records with leveledUpAt as the action time and a fixed increment of 1.
	/// </summary>
	public void BuildingLevelUp(Building building, DateTime leveledUpAt, int count = 1)
	{
		if (building == null) {
			UnityEngine.Debug.LogWarning("building is null!");
			return;
		}

		AddActivity((int)ActivityType.BuildingLevelUp, null, building.Id, null, null, null, null, 1, leveledUpAt);
	}
	
	public void SellAllInShopByMarble(int building_id, int count = 1)
	{
		AddActivity((int)ActivityType.SellAllInShopByMarble, null, building_id, null, null, null, null, count);
	}
	
	public void ChargeCommodity(int building_id, int count = 1)
	{
		AddActivity((int)ActivityType.ChargeCommodity, null, building_id, null, null, null, null, count);
	}
	
	public void PresentMaterialToFriend(int target_player_id, int item_id, int count = 1)
	{
		AddActivity((int)ActivityType.PresentMaterialToFriend, target_player_id, null, null, null, item_id, null, count);
	}
	
	public void RequestMaterialToFriend(int target_player_id, int item_id, int count = 1)
	{
		AddActivity((int)ActivityType.RequestItemToFriend, target_player_id, null, null, null, item_id, null, count);
	}
	
	public void HelpFriend(int target_player_id, int count = 1)
	{
		AddActivity((int)ActivityType.HelpFriend, target_player_id, null, null, null, null, null, count);
	}
	
	/// <summary>
	/// Records the item under both GetItem and _GetItem, so goals defined on either activity id are
	/// advanced. The overall history is also increased under each id.
	/// </summary>
	public void GetItem(int item_id, int count = 1)
	{
		AddActivity((int)ActivityType.GetItem, null, null, null, null, item_id, null, count);
		AddActivity((int)ActivityType._GetItem, null, null, null, null, item_id, null, count);
	}
	
	public void SellMaterial(int item_id, int count = 1)
	{
		AddActivity((int)ActivityType.SellMaterial, null, null, null, null, item_id, null, count);
	}
	
	public void CarnivalStart(int count = 1)
	{
		AddActivity((int)ActivityType.CarnivalStart, null, null, null, null, null, null, count);
	}
	
	/// <summary>
	/// A null building logs a warning and records nothing.
	/// </summary>
	public void Call(Building building, int count = 1)
	{
		if (building == null) {
			UnityEngine.Debug.LogWarning("building is null");
			return;
		}

		AddActivity((int)ActivityType.Call, null, building.Id, null, null, null, null, count);
	}
	
	public void MoveToScene(int scene_id, int count = 1)
	{
		AddActivity((int)ActivityType.MoveToScene, null, null, null, scene_id, null, null, count);
	}
	
	public void Uranai(int count = 1)
	{
		AddActivity((int)ActivityType.UranaiMiniGame, null, null, null, null, null, null, count);
	}
	
	public void DropHachimitu(int count = 1)
	{
		AddActivity((int)ActivityType.DropHachimitu, null, null, null, null, null, null, count);
	}
	
	public void TapSalome(int count = 1)
	{
		AddActivity((int)ActivityType.SalomeTap, null, null, null, null, null, null, count);
	}
	
	public void UseGacha(int count = 1)
	{
		AddActivity((int)ActivityType.UseGacha, null, null, null, null, null, null, count);
	}
		
	public void GetMessage(int count = 1)
	{
		AddActivity((int)ActivityType.GetMessage, null, null, null, null, null, null, count);
	}

	public void SendInviteMessage(int count = 1)
	{
		AddActivity((int)ActivityType.SendInviteMessage, null, null, null, null, null, null, count);
	}

	public void SearchShop(int count = 1)
	{
		AddActivity((int)ActivityType.SearchShop, null, null, null, null, null, null, count);
	}

	public void HoneyHead(int count = 1)
	{
		AddActivity((int)ActivityType.HoneyHead, null, null, null, null, null, null, count);
	}

	public void TapObake(int count = 1)
	{
		AddActivity((int)ActivityType.TapObake, null, null, null, null, null, null, count);
	}

	public void PlaySweetsCatch(int count = 1)
	{
		AddActivity((int)ActivityType.PlaySweetsCatch, null, null, null, null, null, null, count);
	}

	public void GetEgg(int count = 1)
	{
		AddActivity((int)ActivityType.PetGetEgg, null, null, null, null, null, null, count);
	}

	public void PetAction1(int count = 1)
	{
		AddActivity((int)ActivityType.PetAction1, null, null, null, null, null, null, count);
	}

	public void PetAction2(int count = 1)
	{
		AddActivity((int)ActivityType.PetAction2, null, null, null, null, null, null, count);
	}

	public void PetAction5(int count = 1)
	{
		AddActivity((int)ActivityType.PetAction5, null, null, null, null, null, null, count);
	}

	public void PetAction6(int count = 1)
	{
		AddActivity((int)ActivityType.PetAction6, null, null, null, null, null, null, count);
	}

	public void GiveMeal(int? itemId, int count = 1)
	{
		AddActivity((int)ActivityType.PetGiveMeal, null, null, null, null, itemId, null, count);
	}

	public void PetHasGoneOut(int count = 1)
	{
		AddActivity((int)ActivityType.PetHasGoneOut, null, null, null, null, null, null, count);
	}

	public void Hatcing(int count = 1)
	{
		AddActivity((int)ActivityType.PetHatching, null, null, null, null, null, null, count);
	}

	public void AdultEvolution(int count = 1)
	{
		AddActivity((int)ActivityType.PetAdultEvolution, null, null, null, null, null, null, count);
	}

	public void PinMove(int count = 1)
	{
		AddActivity((int)ActivityType.PinMove, null, null, null, null, null, null, count);
	}

	public void BuildingLevelChange(Building building, int count = 1)
	{
		if (building == null) {
			UnityEngine.Debug.LogWarning("building is null!");
			return;
		}

		AddActivity((int)ActivityType.BuildingLevelChange, null, building.Id, null, null, null, null, count);
	}

	public void SeeMissionLibrary(int count = 1)
	{
		AddActivity((int)ActivityType.SeeMissionLibrary, null, null, null, null, null, null, count);
	}

	/// <summary>
	/// Unlike most wrappers, count has no default here.
	/// </summary>
	public void PurchaseTakarakujiTicket(int count)
	{
		AddActivity((int)ActivityType.PurchaseTakarakujiTicket, null, null, null, null, null, null, count);
	}
	
	public void CheckTakarakujiWinning()
	{
		AddActivity((int)ActivityType.CheckTakarakujiWinning, null, null, null, null, null, null, 1);
	}

	/// <summary>
	/// Passes the building id and scene id of the collection. Matching for this type only filters
	/// on building id.
	/// </summary>
	public void ItemAutoCollectionStart(PlayerItemAutoCollection collection)
	{
		AddActivity((int)ActivityType.ItemAutoCollectionStart, null, collection.PlayerBuilding.Building.Id, null, (int)collection.SceneId, null, null, 1);
	}

	public void ItemAutoCollectionReceived(PlayerItemAutoCollection collection)
	{
		AddActivity((int)ActivityType.ItemAutoCollectionReceived, null, collection.PlayerBuilding.Building.Id, null, (int)collection.SceneId, null, null, 1);
	}

	#endregion
	#region 前処理

	/// <summary>
	/// Needs the PlayerMissions set. If it is not loaded yet, CleanUp subscribes to EntitySetLoaded
	/// and runs again when a PlayerMissionSet loads. That later run does not repeat Summarize. A
	/// record is removed when its mission cannot be found or is not Active.
	/// </summary>
	void CleanUp()
	{
		PlayerMissionSet ms = Context.PlayerMissions;
		if (ms == null) {
			Context.EntitySetLoaded += (sender, eventArgs) => {
				if (eventArgs.EntitySet is PlayerMissionSet) {
					CleanUp();
				}
			};
			
			return;
		}

		// PlayerMissionのステータスをチェックして、Activeでないなら削除
		foreach (var item in Entities.ToArray()) {
			// A null PlayerMissionId is looked up as id 0. The record is removed if Get finds no
			// mission for that id.
			PlayerMission pm = ms.Get(item.PlayerMissionId ?? 0);
			if (pm == null || pm.Status != player_missions_status.Active) {
				RemoveInternal(item);
			}
		}
	}

	#endregion
	#region 後処理

	// 集計を行う
	void Summarize()
	{
		// Groups over a copy of the set, because records are removed while the groups are walked.
		var groups = this
			.ToArray()
			.GroupBy(x => x.MatchCondition);

		foreach (var group in groups) {
			var top = group.FirstOrDefault();
			if (top == null) continue;

			top.Count = group.Select(x => x.Count ?? 1).Sum();

			foreach (var item in group.Skip(1)) {
				RemoveInternal(item);
			}
		}
	}

	#endregion

	/// <summary>
	/// After the base loads from the database, deletes every player_activities row whose
	/// activity_id is LevelUpSpecial, directly through SQL.
	/// </summary>
	protected override void OnLoading(TallaZa.Data.SQLite.SQLiteConnection dbConnection)
	{
		base.OnLoading(dbConnection);
		
		dbConnection.Execute("DELETE FROM player_activities WHERE activity_id = " + ((int)ActivityType.LevelUpSpecial));
	}

}
