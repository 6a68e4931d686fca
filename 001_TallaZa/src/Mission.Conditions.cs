/*
 * Adds the hand-written logic of the Mission entity: derived properties for ordering, time window,
 * scene, language mask and group key, plus checks that decide whether a mission may start or a
 * condition is met. ArePrerequisitesSatisfied loads this mission's prerequisite rows through the
 * attached GameContext and combines their results. IsConditionSatisfied is static and reads only
 * the player state held in a StreetContext, choosing a branch by condition type.
 * GetRequiredAssetBundles parses the beginning and congratulation conversations and resolves the
 * asset bundles they name. Any member that goes through Context needs it to be attached first, or
 * the generated navigation properties throw.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Data.SqlTypes;
using System.Linq;
using BN = BrookNovak.Collections;
using LS = TallaZa.Data;
using SR = System.Reflection;
using Sqlite = TallaZa.Data.SQLite;
using UL = UniLinq;
using UE = UnityEngine;

public partial class Mission
{
    #region Properties
    [TallaZa.CodeGenerator.ProtectFromCodeGenerator]
    public int SortNo
    {
        get
        {
            // A missing sort number reads as 0, so unsorted missions order together with any
            // mission whose sort number is 0.
            return _sortNo == null ? 0 : _sortNo.Value;
        }
        set
        {
            // Once set through this property the backing field is never null again, because an int
            // is always stored.
            _sortNo = value;
        }
    }

    public bool HasTimeLimit
    {
        get
        {
            // Only a deadline hour or an end time makes a limit; a start time on its own does not.
            return DeadlineHour != null || EndDatetime != null;
        }
    }
    public bool HasActivablePeriod
    {
        get
        {
            // Either bound is enough, unlike HasTimeLimit, which ignores the start time.
            return StartDatetime != null || EndDatetime != null;
        }
    }

    public bool WithinActivablePeriod
    {
        get
        {
            // Tests the current time from BaseNow against Interval, so a mission with no start or
            // end time is always within its period.
            return Interval.Contains(BaseNow);
        }
    }

    public static DateTime BaseNow
    {
        get
        {
            // Static, so every mission is checked against the same clock source.
            return LSDateTime.LocalNow;
        }
    }

    public BN.Interval<DateTime> Interval
    {
        get
        {
            // A missing start becomes DateTime.MinValue and a missing end becomes
            // DateTime.MaxValue, so open ends stretch to the limits of DateTime. A new interval is
            // built on every read.
            return new BN.Interval<DateTime>(StartDatetime != null ? StartDatetime.Value : DateTime.MinValue, EndDatetime == null ? DateTime.MaxValue : EndDatetime.Value);
        }
    }

    public BN.Interval<DateTime> ActivablePeriod
    {
        get
        {
            // Same value as Interval, built fresh on each read.
            return Interval;
        }
    }

    public scenes_id SceneId
    {
        get
        {
            // NavigatorCharacter throws InvalidOperationException when Context is not attached, so
            // this property needs Context too.
            Character navigator = NavigatorCharacter;
            // A mission with no navigator, or one the context cannot find, maps to scenes_id.None.
            return navigator == null ? scenes_id.None : navigator.LivingSceneId;
        }
    }

    [TallaZa.CodeGenerator.ProtectFromCodeGenerator]
    public LSLanguageMask LanguageMask
    {
        get
        {
            // Wraps the stored bit field on each read; the setter keeps only the raw BitMask.
            return new LSLanguageMask(_languageMask);
        }
        set
        {
            _languageMask = value.BitMask;
        }
    }

	public MissionGroupKey GroupKey
	{
		get
		{
			// The key is rebuilt from the two stored fields each time, and the setter splits it
			// back into them, so both fields change together.
			return new MissionGroupKey(RouteType, GroupType);
		}
		set
		{
			RouteType = value.RouteType;
			GroupType = value.GroupType;
		}
	}
    #endregion Properties
    public MissionGoal GetMissionGoals(int missionId, int activityId)
    {
        // Goes through MissionGoals, so Context must be attached and Id assigned. Returns the
        // first of this mission's goals whose ActivityId equals activityId, or null when none
        // does.
        return MissionGoals.FirstOrDefault(x => x.ActivityId == activityId && x.ActivityId != null);
    }

    #region ArePrerequisitesSatisfied
    /// <summary>
    /// 前提条件セットが満たされたかどうかを判定する。
    /// </summary>
    /// <param name="street">街データコンテキスト</param>
    /// <returns>前提条件セットが満たされた場合は <c>true</c>、そうでない場合は <c>false</c></returns>
    public bool ArePrerequisitesSatisfied(LS.StreetContext street)
    {
        // MissionPrerequisites runs a context lookup on every access, so the result is read once
        // into a local.
        EntityLookupResult<LS.MissionPrerequisite> prerequisites = MissionPrerequisites;
        // A mission with no prerequisites can always start.
        if (prerequisites.Count == 0)
        {
            return true;
        }

        // One pair of flags serves every either-one prerequisite in the set, whatever its type:
        // the first records that such a prerequisite exists, the second records that one of them
        // passed.
        bool hasEitherOneOfSameTypePrerequisites = false;
        bool hasSatisfiedEitherOneOfSameTypePrerequisite = false;
        for (int i = 0; i < prerequisites.Count; i++)
        {
            LS.MissionPrerequisite prerequisite = prerequisites[i];

            // 必ず満たされれなければならない条件群
            if (prerequisite.MustBeSatisfied)
            {
                // A failed mandatory prerequisite ends the check at once, even if an either-one
                // prerequisite has already passed.
                if (!prerequisite.IsSatisfied(street))
                {
                    return false;
                }
            }
            else if (prerequisite.EitherOneOfSameTypePrerequisitesMustBeSatisfied) // どれか一つが満たされれなければならない条件群
            {
                hasEitherOneOfSameTypePrerequisites = true;
                // After one either-one prerequisite passes, the rest are skipped without calling
                // IsSatisfied. Prerequisites with neither flag set are never evaluated.
                if (hasSatisfiedEitherOneOfSameTypePrerequisite)
                {
                    continue;
                }

                if (prerequisite.IsSatisfied(street))
                {
                    hasSatisfiedEitherOneOfSameTypePrerequisite = true;
                }
            }
        }

        // 同じ種類のうち、どれか一つが満たされれなければならない条件群があった場合で
        // 満たされているものがなかった場合
        if (hasEitherOneOfSameTypePrerequisites && !hasSatisfiedEitherOneOfSameTypePrerequisite)
        {
            return false;
        }

        return true;
    }
    #endregion ArePrerequisitesSatisfied

    #region IsConditionSatisfied
    /// <summary>
    /// 各種条件を満たしているか確認
    /// </summary>
    public static bool IsConditionSatisfied(IMissionCondition condition, LS.StreetContext context, PlayerMission activityPlayerMission = null, DateTime? checkAsAt = null)
    {
        // Each case returns false only when its check fails and otherwise falls through to true.
        // Condition types not listed here always pass.
        switch (condition.ConditionType)
        {
            case MissionConditionType.Mission:
                // 指定ミッションの達成条件が満たされていない場合
                if (!context.PlayerMissions.IsPlayerMissionsCompleteByMissionId(condition.RequiredMissionId.Value, true))
                {
                    return false;
                }
                break;

            case MissionConditionType.Activity:
                // With no Count this is an existence check scoped to the given player mission's
                // Id, so activityPlayerMission is required here.
                if (condition.Count == null)
                {
                    if (activityPlayerMission == null)
                    {
                        throw new ArgumentNullException("activityPlayerMission");
                    }
                    bool exist = context.PlayerActivities.IsItemExist((int)condition.ActivityId.Value, condition.BuildingId,
                                                                    condition.CharacterId, condition.SceneId,
                                                                    condition.ItemId, condition.ComboId, activityPlayerMission.Id);
                    if (!exist)
                    {
                        return false;
                    }
                }
                else
                {
                    // 回数条件の場合
                    int activityCount = context.PlayerActivities.CountHistoryOfActivityNum((int)condition.ActivityId.Value, condition.BuildingId,
                                                                 condition.CharacterId, condition.SceneId, condition.ItemId, condition.ComboId, activityPlayerMission);
                    int count = 0;
                    // For item and building activities the history count is capped by what the
                    // player holds now. Example: five get-item records but three items held gives
                    // 3, so a Count of 4 fails.
                    if ((condition.ActivityId == ActivityType.GetItem ||
                        condition.ActivityId == ActivityType._GetItem) &&
                        condition.ItemId != null)
                    {
                        // アイテムの場合は、増えて売れてを繰り返すと件数が増えるので、所持数でチェックする。//
                        count = GetAchievementItemCount(context, activityCount, condition.ItemId.Value);
                    }
                    else if (condition.ActivityId == ActivityType.ConstructBuilding &&
                        condition.BuildingId != null)
                    {
                        // Capped by the number of buildings with that id that the player owns.
                        count = GetAchievementBuildingCount(context, activityCount, condition.BuildingId.Value);
                    }
                    else
                    {
                        // Other activities use the raw history count.
                        count = activityCount;
                    }

                    // The condition passes when the effective count reaches Count, equal included.
                    if (count < condition.Count.Value)
                    {
                        return false;
                    }
                }
                break;
            // ここまで 通常条件 //

            // ここから 特殊条件 //
            case MissionConditionType.HistoryOfActivity:
                if (condition.ActivityId != null)
                {
                    // Building level-up returns directly and skips the generic history count
                    // below. It needs BuildingId and Count to be set.
                    switch (condition.ActivityId.Value)
                    {
                        // 建物レベルが指定の数値に達していたか
                        case ActivityType.BuildingLevelUp:
                            {
                                PlayerBuildingSet.SearchResult<PlayerBuilding> results =
                                context.PlayerBuildings.GetByBuildingId(condition.BuildingId.Value, false, false, false);
                                foreach (var buildingData in results)
                                {
                                    // レベルアップ回数は判定条件のCount - 1
                                    if (buildingData.Level >= condition.Count.Value + 1)
                                    {
                                        return true;
                                    }
                                }
                                return false;
                            }
                    }
                }

                if (condition.ActivityId != null)
                {
                    // A missing Count, or a missing ActivityId, lets this condition pass.
                    if (condition.Count != null && context.PlayerActivityHistories.GetCount((int)condition.ActivityId.Value) < condition.Count.Value)
                    {
                        return false;
                    }
                }
                break;

            case MissionConditionType.ObjectExistance:
                // With no ObjectType, or with a type not listed below, the condition passes.
                if (condition.ObjectType != null)
                {
                    switch (condition.ObjectType.Value)
                    {
                        case mission_object_type.Building:
                            PlayerBuildingSet buildingSet = context.PlayerBuildings;
                            int buildingNum;
                            // Without a building id, all buildings are counted; with one, only
                            // that id. The boolean flags passed differ between the two calls.
                            if (condition.BuildingId == null)
                            {
                                // When checkAsAt is given, the count is taken as at that time
                                // instead of now. The scene id, when set, is passed on as a
                                // nullable.
                                if (checkAsAt != null)
                                {
                                    buildingNum = buildingSet.CountAll(checkAsAt.Value, true, true, false, condition.SceneId != null ? (scenes_id?)condition.SceneId.Value : null);
                                }
                                else
                                {
                                    buildingNum = buildingSet.CountAll(true, true, false, condition.SceneId != null ? (scenes_id?)condition.SceneId.Value : null);
                                }
                            }
                            else
                            {
                                if (checkAsAt != null)
                                {
                                    buildingNum = buildingSet.CountByBuildingId(
                                            condition.BuildingId.Value, checkAsAt.Value, false, true, false, condition.SceneId != null ? (scenes_id?)condition.SceneId.Value : null);
                                }
                                else
                                {
                                    buildingNum = buildingSet.CountByBuildingId(
                                            condition.BuildingId.Value, false, true, false, condition.SceneId != null ? (scenes_id?)condition.SceneId.Value : null);
                                }
                            }
                            // Count must be set here, and in the resident, item and lottery-ticket
                            // branches, because its Value is read without a check.
                            if (buildingNum < condition.Count.Value)
                            {
                                return false;
                            }
                            break;

                        case mission_object_type.Resident:
                            // Without a character id, every player character counts towards the
                            // total.
                            if (condition.CharacterId == null)
                            {
                                if (context.PlayerCharacters.Count < condition.Count.Value)
                                {
                                    return false;
                                }
                            }
                            else if (context.PlayerCharacters.CountPlayerCharactersNum(condition.CharacterId.Value) < condition.Count.Value)
                            {
                                return false;
                            }
                            break;

                        case mission_object_type.Scene:
                            // A scene condition fails outright when it has no SceneId or no Count.
                            // Otherwise it compares the number of sections the player holds in
                            // that scene.
                            if (condition.SceneId == null)
                            {
                                return false;
                            }
                            else if (condition.Count == null || context.PlayerScenes.GetSceneSections(condition.SceneId.Value) < condition.Count.Value)
                            {
                                return false;
                            }
                            break;

                        case mission_object_type.Item:
                            if (condition.ItemId == null)
                            {
                                if (context.PlayerItems.CountAllItems(false, false) < condition.Count.Value)
                                {
                                    return false;
                                }
                            }
                            else if (context.PlayerItems.GetQuantityOfPlayerItems(condition.ItemId.Value) < condition.Count.Value)
                            {
                                return false;
                            }
                            break;

                        case mission_object_type.Combo:
                            // Unlike the other branches, a missing Count becomes 0 here. Combo
                            // counts come from the ComboManager singleton, not from the context.
                            int count = condition.Count ?? 0;
                            if (condition.ComboId == null)
                            {
                                if (ComboManager.Instance.GetAllComboCount() < count)
                                {
                                    return false;
                                }
                            }
                            else if (ComboManager.Instance.GetComboNum((int)condition.ComboId.Value) < count)
                            {
                                return false;
                            }
                            break;

                        case mission_object_type.TakarakujiTicket:
                            // Without an event id, every ticket the player holds counts; with one,
                            // only that event's tickets.
                            if (condition.TakarakujiEventId == null)
                            {
                                if (context.PlayerTakarakujiTickets.Entities.Count < condition.Count.Value)
                                {
                                    return false;
                                }
                            }
                            else if (context.PlayerTakarakujiTickets.CountOfEvent(condition.TakarakujiEventId.Value) < condition.Count.Value)
                            {
                                return false;
                            }
                            break;

                        case mission_object_type.PurchasedTakarakujiTicket:
                            // Same split as above, but only purchased tickets count.
                            if (condition.TakarakujiEventId == null)
                            {
                                if (context.PlayerTakarakujiTickets.CountPurchased() < condition.Count.Value)
                                {
                                    return false;
                                }
                            }
                            else if (context.PlayerTakarakujiTickets.CountPurchasedOfEvent(condition.TakarakujiEventId.Value) < condition.Count.Value)
                            {
                                return false;
                            }
                            break;

                        case mission_object_type.TakarakujiWinningCheck:
                            // Without an event id, any event whose winning check is done satisfies
                            // the condition.
                            if (condition.TakarakujiEventId == null)
                            {
                                if (!context.PlayerTakarakujiEvents.Any(x => x.DoneWinningCheck))
                                {
                                    return false;
                                }
                            }
                            else if (!context.PlayerTakarakujiEvents.DoneWinningCheck(condition.TakarakujiEventId.Value))
                            {
                                return false;
                            }
                            break;
                    }
                }
                break;

            case MissionConditionType.ObjectState:
                // The state check and the type check below are separate, and both run when a
                // condition sets both fields.
                if (condition.ObjectStateId != null)
                {
                    switch (condition.ObjectStateId.Value)
                    {
                        // 在庫切れ判定
                        case mission_prerequiresites_object_state_id.StockEmpty:
                            IEnumerable<PlayerBuilding> res =
                                context.PlayerBuildings.GetByBuildingId(condition.BuildingId.Value, false, false, false);
                            // Despite its name, this flag becomes true only for a shop building
                            // whose Income is not 0, and that makes the stock-empty check fail.
                            // Buildings that are not shops are ignored, and finding no buildings
                            // passes.
                            bool isShopBuilding = false;
                            foreach (PlayerBuilding b in res)
                            {
                                var shopBuilding = b as PlayerShopBuilding;
                                if (shopBuilding != null)
                                {
                                    // 商品が在庫切れの状態か
                                    if (shopBuilding.Income != 0)
                                    {
                                        isShopBuilding = true;
                                    }
                                }
                            }
                            if (isShopBuilding)
                            {
                                return false;
                            }
                            break;
                    }
                }
                if (condition.ObjectType != null)
                {
                    switch (condition.ObjectType.Value)
                    {
                        // 建物レベル
                        case mission_object_type.Building:
                            // A missing Count becomes level 0.
                            int buildingLevel = condition.Count != null ? condition.Count.Value : 0;

                            if (condition.BuildingId != null)
                            {
                                if (!context.PlayerBuildings.CheckBuildingLv(condition.BuildingId.Value, buildingLevel))
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                // A building-level condition without a building id always fails.
                                return false;
                            }

                            break;
                    }
                }
                break;

            case MissionConditionType.MissionAbort:
                // Passes only when the required mission is recorded as failed; RequiredMissionId
                // must be set.
                if (!context.PlayerMissions.IsPlayerMissionsFailedByMissionId(condition.RequiredMissionId.Value))
                {
                    return false;
                }
                break;
        }
        return true;
    }

    #endregion

	#region GetAchievementItemCount
	/// <summary>
	/// アイテムの取得可能件数取得メソッド
	/// 作って売る件数を証明するために、現在のアイテム所持数との、小さい方の値を返す。
	/// </summary>
	/// <returns>The achievement item count.</returns>
	/// <param name="context">Context.</param>
	/// <param name="activityCount">Activity count.</param>
	/// <param name="itemId">Item identifier.</param>
	public static int GetAchievementItemCount (LS.StreetContext context, int activityCount, int itemId)
	{
		// A null result means the item is not held, so the quantity stays 0 and the result is 0.
		PlayerItem playerItem = context.PlayerItems.GetItem (itemId, true);
		int nowItemCount = 0;
		if (playerItem != null) {
			nowItemCount = playerItem.Quantity;
		}

		// Example: seven recorded gets with two items still held returns 2.
		return UE.Mathf.Min (activityCount, nowItemCount);
	}
	#endregion

	#region GetAchievementBuildingCount
    /// <summary>
    /// 建物の取得可能件数取得メソッド
    /// </summary>
    /// <returns>The achievement building count.</returns>
    /// <param name="context">Context.</param>
    /// <param name="activityCount">Activity count.</param>
    /// <param name="buildingId">Building identifier.</param>
	public static int GetAchievementBuildingCount(LS.StreetContext context, int activityCount, int buildingId)
    {
        // Counts every building with this id, with no scene filter, and takes the smaller of that
        // and the activity count.
        int buildingCount = context.PlayerBuildings.CountByBuildingId(
            buildingId, false, false, false, null);

        return UE.Mathf.Min(activityCount, buildingCount);
    }
	#endregion

    /// <summary>
    /// データベース記載のコンバーセーションデータをパースする(ミッション開始時のデータ)
    /// </summary>
    public List<MissionConversationMessage> ParseBeginning()
    {
        // With no navigator, 0 is passed as the character id.
        return MissionConversationParser.Parse(NavigatorCharacterId ?? 0, Beginning);
    }

    /// <summary>
    /// データベース記載のコンバーセーションデータをパースする（ミッション達成時のデータ）
    /// </summary>
    public List<MissionConversationMessage> ParseCongratulation()
    {
        return MissionConversationParser.Parse(NavigatorCharacterId ?? 0, Congratulation);
    }

    /// <summary>
    /// このミッションで必要になるAssetBundleを返す
    /// </summary>
    public IEnumerable<AssetBundleData> GetRequiredAssetBundles()
    {
        // Both parses run here once; the query chains below read the combined result three
        // separate times.
        var parsedDatas = ParseBeginning().Concat(ParseCongratulation());
        // Motion ids that are set are looked up in the asset bundle table; these results are not
        // filtered for null, unlike the other two groups.
        var motions = parsedDatas.Select(x => x.Header.MotionAssetBundleId).Where(x => x != null).Select(x => Context.AssetBundleData.Get(x.Value));
        // Character source ids are de-duplicated and resolved through Context. Characters that are
        // not found are dropped, and each character's sprite bundles are flattened into one
        // sequence.
        var characters = parsedDatas.Where(x => x.Header.AnimationType == MissionConversationAnimationType.Character).Select(x => x.Header.SourceId).Distinct().Select(x => Context.Characters.Get(x)).Where(x => x != null).SelectMany(x => x.GetRequiredAssetBundlesForSprite());
        // For prefab entries the source id is itself an asset bundle id.
        var prefabs = parsedDatas.Where(x => x.Header.AnimationType == MissionConversationAnimationType.Prefab).Select(x => x.Header.SourceId).Distinct().Select(x => Context.AssetBundleData.Get(x)).Where(x => x != null);

        // The result is lazy: lookups run each time it is enumerated, so Context must still be
        // attached then. Bundles repeated across the three groups are not merged.
        return motions.Concat(characters).Concat(prefabs);
    }
}
