/*
 * Keeps the player's placed buildings, each occupying a half-open range of sections on one lane of
 * one scene, and answers queries over them: by building id, by scene and lane, by section overlap,
 * and by which sections are free. Most queries filter on status through Matches, which decides
 * whether buildings under construction, being deployed or stored in the warehouse are counted. The
 * section queries feed the placement checks, InsertPosition's push-aside layout and
 * BuildBuilding's choice of a default spot. Buying and upgrading run a cost check first, then
 * either hand marble payment to a marble action with a callback or pay coins and items directly
 * and build. Queries returning a plain IEnumerable are lazy and read the set when enumerated,
 * while SearchResult takes a sorted copy when it is created.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;
using TallaZa.Data.SQLite;

/// <summary>
/// プレイヤーの街にある建物のセット。
/// 建物は（シーン, レーン）毎に区画 [LeftSection, RightSection) を占める。
/// 倉庫にしまわれた建物（WarehouseBuilding）は倉庫のシーンの区画を占める。
/// </summary>
public class PlayerBuildingSet : ChangeableEntitySetBase<StreetContext, PlayerBuilding>, IPlayerBuildingMap
{
	/// <summary>検索結果。列挙したときの順番は区画順。</summary>
	public class SearchResult<T> : IEnumerable<T> where T : PlayerBuilding
	{
		/// <summary>
		/// Sorted copy taken at construction, so later changes to the set do not show up in an
		/// existing result.
		/// </summary>
		private readonly List<T> items;

		public SearchResult(IEnumerable<T> items)
		{
			// Sorts by scene, then by left section; LINQ's OrderBy is stable, so buildings with
			// the same scene and left edge keep their source order.
			this.items = items.OrderBy(x => x.SceneId).ThenBy(x => x.LeftSection).ToList();
		}

		public IEnumerator<T> GetEnumerator()
		{
			return this.items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}
	}

	/// <summary>
	/// Index from building id to the player buildings of that id, used by GetByBuildingId instead
	/// of scanning the whole set.
	/// </summary>
	private IEntityLookup<int, PlayerBuilding> lookupByBuildingId;

	/// <summary>最後にバックグラウンド売上を計算したときの売上合計</summary>
	public int LastAbsenceIncome { get; private set; }

	/// <summary>
	/// All three constructors run Initialize after the base constructor, so the lookup exists
	/// before any id query runs.
	/// </summary>
	public PlayerBuildingSet(StreetContext context, SQLiteConnection dbConnection) : base(context, dbConnection) { Initialize_Generated(); this.Initialize(); }
	public PlayerBuildingSet(StreetContext context, IEnumerable<PlayerBuilding> entities) : base(context, entities) { Initialize_Generated(); this.Initialize(); }
	public PlayerBuildingSet(StreetContext context) : base(context) { Initialize_Generated(); this.Initialize(); }

	private void Initialize_Generated() {}

	private void Initialize()
	{
		lookupByBuildingId = MakeLookup("BuildingId", x => x.BuildingId);
	}

	//======================================
	// 絞り込み

	/// <summary>
	/// 建物を数えるかどうか。
	/// 工事中（UnderConstructing）はincludesUnderConstruction、新規配置中（Deploying）はincludesDeploying、
	/// 倉庫の中（WarehouseBuilding）はincludesWarehouseのときだけ含める。
	/// </summary>
	private static bool Matches(PlayerBuilding pb, bool includesUnderConstruction, bool includesDeploying, bool includesWarehouse)
	{
		// The three flags are checked independently; any status not listed here, such as a
		// finished building in town, is always counted.
		switch (pb.Status)
		{
		case player_buildings_status.UnderConstructing:
			return includesUnderConstruction;
		case player_buildings_status.Deploying:
			return includesDeploying;
		case player_buildings_status.WarehouseBuilding:
			return includesWarehouse;
		default:
			return true;
		}
	}

	/// <summary>街にある（倉庫に無い）か</summary>
	private static bool IsInTown(PlayerBuilding pb)
	{
		// Every other status, including under construction and deploying, counts as in town.
		return pb.Status != player_buildings_status.WarehouseBuilding;
	}

	private IEnumerable<PlayerBuilding> InLane(scenes_id sceneId, BuildingLaneType laneType)
	{
		// Filters on scene and lane only, not status, so warehouse and unfinished buildings on
		// that lane are included.
		return this.Where(x => x.SceneId == sceneId && x.LaneType == laneType);
	}

	//======================================
	// 建物IDでの検索

	public SearchResult<PlayerBuilding> GetByBuildingId(int buildingId, bool all = true, bool canMove = true, bool order = false)
	{
		// The three flags go to Matches in order: the first controls under-construction buildings,
		// the second deploying ones and the third warehouse ones.
		var found = ((IEnumerable<PlayerBuilding>)lookupByBuildingId[buildingId]).Where(x => Matches(x, all, canMove, order));
		return new SearchResult<PlayerBuilding>(found);
	}

	public SearchResult<PlayerBuilding> GetByBuildingId(buildings_id buildingId, bool all = true, bool canMove = true, bool order = false)
	{
		return GetByBuildingId((int)buildingId, all, canMove, order);
	}

	/// <summary>
	/// A null building yields an empty sequence instead of throwing; the three flags are passed on
	/// unchanged to GetByBuildingId.
	/// </summary>
	public IEnumerable<PlayerBuilding> Get(Building building, bool progressCount, bool stagingAndProgressCount, bool demolishingCount)
	{
		if (building == null)
			return Enumerable.Empty<PlayerBuilding>();
		return GetByBuildingId(building.Id, progressCount, stagingAndProgressCount, demolishingCount);
	}

	/// <summary>
	/// 指定の建物の数。既定では工事中・配置中も数え、倉庫の中は数えない。
	/// </summary>
	public int CountByBuildingId(int buildingId, bool progressCount = true, bool stagingAndProgressCount = true, bool demolishingCount = false, scenes_id? sceneId = null)
	{
		// A null sceneId counts across every scene; with the defaults, warehouse buildings are
		// left out.
		return GetByBuildingId(buildingId, progressCount, stagingAndProgressCount, demolishingCount)
			.Count(x => sceneId == null || x.SceneId == sceneId.Value);
	}

	public int CountByBuildingId(buildings_id buildingId, bool progressCount = true, bool stagingAndProgressCount = true, bool demolishingCount = false, scenes_id? sceneId = null)
	{
		return CountByBuildingId((int)buildingId, progressCount, stagingAndProgressCount, demolishingCount, sceneId);
	}

	/// <summary>
	/// 指定時刻の時点で建設が完了している建物の数。
	/// </summary>
	public int CountByBuildingId(int buildingId, DateTime checkAsAt, bool progressCount, bool stagingAndProgressCount, bool demolishingCount, scenes_id? sceneId)
	{
		// Same as the counter above, but a building is only counted when
		// IsConstructionCompletedAsAt is true for checkAsAt.
		return GetByBuildingId(buildingId, progressCount, stagingAndProgressCount, demolishingCount)
			.Count(x => (sceneId == null || x.SceneId == sceneId.Value) && x.IsConstructionCompletedAsAt(checkAsAt));
	}

	public bool Has(buildings_id buildingId, bool progressCount = true, bool stagingAndProgressCount = true, bool demolishingCount = false)
	{
		// Counts all matches just to compare the total with zero.
		return CountByBuildingId((int)buildingId, progressCount, stagingAndProgressCount, demolishingCount) > 0;
	}

	/// <summary>建設が終わった指定の建物を街に持っているか</summary>
	public bool HasBuilding(int buildingId)
	{
		// All three flags are false, so only buildings that are not under construction, not
		// deploying and not in the warehouse are considered, and each must also report
		// IsConstructed.
		return GetByBuildingId(buildingId, false, false, false).Any(x => x.IsConstructed);
	}

	/// <summary>指定の建物で、レベルが指定以上のものがあるか</summary>
	public bool CheckBuildingLv(int buildingId, int level)
	{
		// Uses the same status filter as HasBuilding but does not check IsConstructed, so only the
		// level decides.
		return GetByBuildingId(buildingId, false, false, false).Any(x => x.Level >= level);
	}

	/// <summary>レベルが指定以上の建物（レベル変更できる建物）</summary>
	public IEnumerable<PlayerBuilding> GetAllBuildingLv(int level)
	{
		// Takes only the Building lane, so roads, wallpapers and pins are never returned, whatever
		// their level.
		return this.Where(x => IsInTown(x) && x.LaneType == BuildingLaneType.Building && x.Level >= level);
	}

	//======================================
	// 全体の検索

	public IEnumerable<PlayerBuilding> GetAll(bool enableVisitingPlayerBuilding, bool onlyActiveBuilding, bool isVisitMode)
	{
		// Active means built and in town: no construction, no staging, nothing in the warehouse.
		// A visiting street shows what its owner placed, including buildings still being built.
		bool includesUnfinished = !onlyActiveBuilding || (isVisitMode && enableVisitingPlayerBuilding);
		// Warehouse buildings are always excluded; the two unfinished statuses are either both
		// included or both dropped.
		return this.Where(x => Matches(x, includesUnfinished, includesUnfinished, false));
	}

	public IEnumerable<PlayerBuilding> GetAll(bool includeDeployed)
	{
		// Under-construction buildings are always kept; only deploying ones depend on the flag.
		return this.Where(x => Matches(x, true, includeDeployed, false));
	}

	public IEnumerable<T> GetAll<T>() where T : PlayerBuilding
	{
		// OfType picks the subclass, and the warehouse filter is the only status check, so
		// unfinished buildings of type T are included.
		return this.OfType<T>().Where(x => IsInTown(x));
	}

	public int CountAll(bool progressCount, bool stagingAndProgressCount, bool demolishingCount, scenes_id? sceneId)
	{
		// For example, with all flags false and sceneId null, this counts only the buildings with
		// an ordinary status across every scene.
		return this.Where(x => Matches(x, progressCount, stagingAndProgressCount, demolishingCount) && (sceneId == null || x.SceneId == sceneId.Value)).Count();
	}

	public int CountAll(DateTime checkAsAt, bool progressCount, bool stagingAndProgressCount, bool demolishingCount, scenes_id? sceneId)
	{
		// Adds a completion check at checkAsAt on top of the status and scene filters.
		return this.Where(x => Matches(x, progressCount, stagingAndProgressCount, demolishingCount) && (sceneId == null || x.SceneId == sceneId.Value) && x.IsConstructionCompletedAsAt(checkAsAt)).Count();
	}

	public SearchResult<PlayerBuilding> GetAllInScene(scenes_id sceneId, bool progressCount, bool stagingAndProgressCount, bool demolishingCount)
	{
		// Result is sorted by left section, since every entry has the same scene.
		return new SearchResult<PlayerBuilding>(this.Where(x => x.SceneId == sceneId && Matches(x, progressCount, stagingAndProgressCount, demolishingCount)));
	}

	public SearchResult<PlayerBuilding> GetAllInScene(scenes_id sceneId, BuildingLaneType laneType, bool progressCount = true, bool stagingAndProgressCount = true)
	{
		// Warehouse buildings are always excluded here; the two remaining flags default to
		// including unfinished buildings.
		return new SearchResult<PlayerBuilding>(InLane(sceneId, laneType).Where(x => Matches(x, progressCount, stagingAndProgressCount, false)));
	}

	public SearchResult<T> GetAllInScene<T>(scenes_id sceneId) where T : PlayerBuilding
	{
		// Sorted by left section and restricted to buildings in town, with no lane filter.
		return new SearchResult<T>(this.OfType<T>().Where(x => x.SceneId == sceneId && IsInTown(x)));
	}

	/// <summary>
	/// 道・壁紙・ピン以外の建物。onlyPureなら倉庫の中の建物を除く。onlyCurrentSceneなら今のシーンだけ。
	/// </summary>
	public IEnumerable<PlayerBuilding> GetAllWithoutSpecialDeco(bool onlyPure = false, bool onlyCurrentScene = false)
	{
		// Lazy: LSGameManager.CurrentScene is read each time the sequence is enumerated, not when
		// this method is called.
		return this.Where(x => x.LaneType == BuildingLaneType.Building
			&& (!onlyPure || IsInTown(x))
			&& (!onlyCurrentScene || x.SceneId == LSGameManager.CurrentScene));
	}

	public IEnumerable<PlayerBuilding> GetAllRoads(bool includesDeploying)
	{
		return GetAllOfLane(BuildingLaneType.Road, includesDeploying);
	}

	public IEnumerable<PlayerBuilding> GetAllWallpapers(bool includesDeploying)
	{
		return GetAllOfLane(BuildingLaneType.Wallpaper, includesDeploying);
	}

	public IEnumerable<PlayerBuilding> GetAllPins(bool includesDeploying)
	{
		return GetAllOfLane(BuildingLaneType.Pin, includesDeploying);
	}

	private IEnumerable<PlayerBuilding> GetAllOfLane(BuildingLaneType laneType, bool includesDeploying)
	{
		// Under-construction buildings are always included and warehouse ones never; only
		// deploying depends on the caller.
		return this.Where(x => x.LaneType == laneType && Matches(x, true, includesDeploying, false));
	}

	public PlayerBuilding GetPlayerBuilding(int playerBuildingId)
	{
		return Get(playerBuildingId);
	}

	/// <summary>
	/// isCheckAvaiabilityなら、無いときや型が違うときに例外。そうでなければnull。
	/// </summary>
	public T GetPlayerBuilding<T>(int playerBuildingId, bool isCheckAvaiability = false) where T : PlayerBuilding
	{
		var pb = Get(playerBuildingId);
		// The cast gives null both when no building has this id and when the building is of
		// another type; the flag below tells these cases apart.
		var result = pb as T;
		if (result == null && isCheckAvaiability)
		{
			if (pb == null)
				throw new KeyNotFoundException("no player building: " + playerBuildingId);
			throw new InvalidOperationException(string.Format("player building {0} is not {1}", playerBuildingId, typeof(T).Name));
		}
		return result;
	}

	public PlayerBuilding FindByGeneratingPlayerItemId(int playerItemId)
	{
		// Returns the first match in the set's own order, or null; buildings without a generating
		// item are skipped.
		return this.FirstOrDefault(x => x.GeneratingPlayerItemId != null && (int)x.GeneratingPlayerItemId.Value == playerItemId);
	}

	//======================================
	// 区画

	/// <summary>[leftSection, rightSection) に少しでもかかる建物</summary>
	public SearchResult<PlayerBuilding> FindBetweenSections(scenes_id sceneId, BuildingLaneType laneType, int leftSection, int rightSection)
	{
		// Half-open overlap test: a building on [2,5) does not touch the query [5,7), while one on
		// [4,6) does. No status filter, so every building on the lane counts.
		return new SearchResult<PlayerBuilding>(InLane(sceneId, laneType).Where(x => x.LeftSection < rightSection && leftSection < x.RightSection));
	}

	/// <summary>結果をbuildingsに入れ直す（リストを使い回すため）</summary>
	public void FindBetweenSections(scenes_id sceneId, BuildingLaneType laneType, int leftSection, int rightSection, ref List<PlayerBuilding> buildings)
	{
		// Reuses the caller's list when there is one; it is always cleared first, so old entries
		// never remain.
		if (buildings == null)
			buildings = new List<PlayerBuilding>();
		buildings.Clear();
		buildings.AddRange(FindBetweenSections(sceneId, laneType, leftSection, rightSection));
	}

	public bool IsEmptyBetweenSections(scenes_id sceneId, BuildingLaneType laneType, int leftSection, int rightSection)
	{
		return !FindBetweenSections(sceneId, laneType, leftSection, rightSection).Any();
	}

	public PlayerBuilding GetPlayerBuildingAt(int section, scenes_id sceneId, BuildingLaneType laneType, bool progressCount = true, bool stagingAndProgressCount = true)
	{
		// Returns the first hit in the set's order, not in section order; with the default flags
		// only warehouse buildings are skipped.
		return InLane(sceneId, laneType).FirstOrDefault(x => x.LeftSection <= section && section < x.RightSection && Matches(x, progressCount, stagingAndProgressCount, false));
	}

	public bool HasPlayerBuildingAt(int section, scenes_id sceneId, BuildingLaneType laneType)
	{
		return GetPlayerBuildingAt(section, sceneId, laneType) != null;
	}

	/// <summary>この街にある建物なら、その区画 [leftSection, rightSection)</summary>
	bool IPlayerBuildingMap.TryGetSectionOf(PlayerBuilding playerBuilding, out int leftSection, out int rightSection)
	{
		// Membership is checked by id, so a building from another set, or one already removed,
		// reports false with both sections set to 0.
		if (playerBuilding == null || !ContainsId(playerBuilding.Id)) {
			leftSection = rightSection = 0;
			return false;
		}
		leftSection = playerBuilding.LeftSection;
		rightSection = playerBuilding.RightSection;
		return true;
	}

	/// <summary>シーンのレーンで空いている区画</summary>
	public HashSet<int> GetVacantSections(BuildingLaneType laneType, scenes_id sceneId)
	{
		return GetVacantSections(laneType, sceneId, Enumerable.Empty<PlayerBuilding>());
	}

	private HashSet<int> GetVacantSections(BuildingLaneType laneType, scenes_id sceneId, IEnumerable<PlayerBuilding> ignored)
	{
		var result = new HashSet<int>();
		// An unknown scene has no land, so the result is an empty set and nothing counts as
		// vacant.
		var scene = Context.PlayerScenes.GetItem(sceneId, false);
		if (scene == null)
			return result;

		// Null entries in the ignored list are dropped; ignored buildings free their sections,
		// which lets a building that is being moved count its own spot as empty.
		var ignoredSet = new HashSet<PlayerBuilding>(ignored.Where(x => x != null));
		var occupied = new HashSet<int>();
		// Every building on the lane occupies its sections whatever its status, since InLane does
		// not filter by status.
		foreach (var pb in InLane(sceneId, laneType)) {
			if (ignoredSet.Contains(pb))
				continue;
			for (int x = pb.LeftSection; x < pb.RightSection; x++)
				occupied.Add(x);
		}

		// Land runs over [LandX1, LandX2); for land 0 to 10 with one building on [3,5), the vacant
		// sections are 0–2 and 5–9.
		for (int x = scene.LandX1; x < scene.LandX2; x++) {
			if (!occupied.Contains(x))
				result.Add(x);
		}
		return result;
	}

	/// <summary>
	/// 幅widthの建物を左端に置ける区画。ignoredの建物は無いものとして考える（動かす建物自身など）。
	/// </summary>
	public List<int> GetValidVacantSections(BuildingLaneType laneType, scenes_id sceneId, int width, IEnumerable<PlayerBuilding> ignored)
	{
		// A null ignored list is treated as empty.
		var vacant = GetVacantSections(laneType, sceneId, ignored ?? Enumerable.Empty<PlayerBuilding>());
		var result = new List<int>();
		// Ascending order makes the leftmost valid spot come first, and BuildBuilding relies on
		// that when it takes entry 0.
		foreach (var left in vacant.OrderBy(x => x)) {
			bool fits = true;
			// Every section from left to left+width-1 must be free. With vacant {3,4,5,7} and
			// width 2: 3 fits (3,4), 4 fits (4,5), 5 fails because 6 is taken, and 7 fails because
			// 8 is not vacant. A width of 0 or less accepts every vacant section.
			for (int x = left; x < left + width; x++) {
				if (!vacant.Contains(x)) { fits = false; break; }
			}
			if (fits)
				result.Add(left);
		}
		return result;
	}

	public List<int> GetValidVacantSections(BuildingLaneType laneType, scenes_id sceneId, int width, PlayerBuilding ignored = null)
	{
		// Wraps a single building in an array, or uses an empty sequence for null.
		return GetValidVacantSections(laneType, sceneId, width, ignored == null ? Enumerable.Empty<PlayerBuilding>() : new[] { ignored });
	}

	/// <summary>今のシーンで、床（道）が敷かれていない区画</summary>
	public List<int> GetSectionNoDecoFloorList()
	{
		// Lists free sections on the road lane of the current scene in ascending order.
		return GetVacantSections(BuildingLaneType.Road, LSGameManager.CurrentScene).OrderBy(x => x).ToList();
	}

	/// <summary>
	/// 今のシーンで、床decoを左端に置ける区画。同じ床が既にある区画には置けない（他の床は置き換える）。
	/// </summary>
	public List<int> GetPutDecoFloorSectionNoList(Building deco)
	{
		var result = new List<int>();
		var sceneId = LSGameManager.CurrentScene;
		var scene = Context.PlayerScenes.GetItem(sceneId, false);
		if (scene == null || deco == null)
			return result;
		// Tries every left edge at which the whole width stays on the land; an edge is rejected
		// only when a floor with the same building id already overlaps the span.
		for (int left = scene.LandX1; left + deco.Width <= scene.LandX2; left++) {
			if (!FindBetweenSections(sceneId, BuildingLaneType.Road, left, left + deco.Width).Any(x => x.BuildingId == deco.Id))
				result.Add(left);
		}
		return result;
	}

	/// <summary>新しい建物を指定の左端に置けるか</summary>
	public bool CanDeployAt(scenes_id sceneId, Building building, int newLeftSection)
	{
		var scene = Context.PlayerScenes.GetItem(sceneId, false);
		if (scene == null || building == null)
			return false;
		// The whole width must fit inside [LandX1, LandX2): on land 0 to 10, a width-3 building
		// may start at 0 through 7.
		if (newLeftSection < scene.LandX1 || newLeftSection + building.Width > scene.LandX2)
			return false;

		var existing = FindBetweenSections(sceneId, building.LaneType, newLeftSection, newLeftSection + building.Width);
		// On the road lane, overlapping a different floor is allowed because buying replaces it;
		// only the same floor blocks.
		if (building.LaneType == BuildingLaneType.Road) {
			// A floor replaces other floors but not the same one.
			return !existing.Any(x => x.BuildingId == building.Id);
		}
		return !existing.Any();
	}

	/// <summary>
	/// まとまった建物を、並びを保ったまま左端がnewLeftEdgeSectionになるよう動かせるか
	/// </summary>
	public bool CanDeployAt(IEnumerable<PlayerBuilding> playerBuildings, int newLeftEdgeSection)
	{
		var group = playerBuildings.ToList();
		// An empty group trivially fits.
		if (group.Count == 0)
			return true;
		// The first building's scene and lane are used for the whole group.
		var sceneId = group[0].SceneId;
		var laneType = group[0].LaneType;
		var scene = Context.PlayerScenes.GetItem(sceneId, false);
		if (scene == null)
			return false;

		// Shifts every member by the same delta so their spacing is kept; for members at 4 and 7
		// moved to edge 10, delta is 6 and they land at 10 and 13.
		var delta = newLeftEdgeSection - group.Min(x => x.LeftSection);
		foreach (var pb in group) {
			var left = pb.LeftSection + delta;
			if (left < scene.LandX1 || left + pb.Width > scene.LandX2)
				return false;
			// Overlaps with other group members are ignored because they all move together; any
			// other building in the way blocks the move, whatever its status.
			if (FindBetweenSections(sceneId, laneType, left, left + pb.Width).Any(x => !group.Contains(x)))
				return false;
		}
		return true;
	}

	/// <summary>
	/// 建物のまとまりを、左端newLeftEdgeSectionに差し込む。
	/// もとの位置で「newLeftEdgeSection + divisionOffset」より左から始まる建物は左へ、それ以外は右へ押しのける。
	/// movementsには動く建物と新しい左端が入る。previewならmovementsを返すだけで動かさない。
	/// 押しのけた建物が土地からはみ出すか、動かせない建物にぶつかるならfalse（何も動かさない）。
	/// </summary>
	public bool InsertPosition(IEnumerable<PlayerBuilding> targets, int newLeftEdgeSection, int divisionOffset, out Dictionary<PlayerBuilding, int> movements, bool preview)
	{
		// Keyed by id, so a building reached through two different objects gets one entry; on a
		// false return the dictionary may already hold some entries, but no LeftSection is
		// changed.
		movements = new Dictionary<PlayerBuilding, int>(new EntityIdEqualityComparer<PlayerBuilding>());
		var group = targets.ToList();
		if (group.Count == 0)
			return true;

		var sceneId = group[0].SceneId;
		var laneType = group[0].LaneType;
		var scene = Context.PlayerScenes.GetItem(sceneId, false);
		if (scene == null)
			return false;

		var groupSet = new HashSet<PlayerBuilding>(group, new EntityIdEqualityComparer<PlayerBuilding>());
		// The group keeps its internal spacing: each member's offset from the leftmost member is
		// added to newLeftEdgeSection.
		var baseSection = group.Min(x => x.LeftSection);
		var groupRight = newLeftEdgeSection;
		foreach (var pb in group) {
			var left = newLeftEdgeSection + (pb.LeftSection - baseSection);
			movements[pb] = left;
			groupRight = Math.Max(groupRight, left + pb.Width);
		}
		// The group itself must fit inside the land before anything is pushed aside.
		if (newLeftEdgeSection < scene.LandX1 || groupRight > scene.LandX2)
			return false;

		// Other buildings whose old left edge lies left of division go left, and all the rest go
		// right. For example, a group of width 2 inserted at 5 with divisionOffset 1 gives
		// division 6 and a group span of [5,7).
		var division = newLeftEdgeSection + divisionOffset;
		// Every other building on the lane is considered, whatever its status.
		var others = InLane(sceneId, laneType).Where(x => !groupSet.Contains(x)).ToList();

		// 左側：右から順に、境界にかからないよう左へ詰める
		var boundary = newLeftEdgeSection;
		// Visits left-side buildings from right to left. Continuing the example, a building on
		// [3,6) overlaps boundary 5, so it is pushed to [2,5) and boundary becomes 2.
		foreach (var pb in others.Where(x => x.LeftSection < division).OrderByDescending(x => x.LeftSection)) {
			// A building that already ends at or before the boundary stays put, and its left edge
			// becomes the new boundary for the buildings further left.
			if (pb.RightSection <= boundary) {
				boundary = pb.LeftSection;
				continue;
			}
			var left = boundary - pb.Width;
			// One building that cannot move, or that would leave the land, fails the whole insert.
			if (!pb.AllowsMove || left < scene.LandX1)
				return false;
			movements[pb] = left;
			boundary = left;
		}

		// 右側：左から順に、右へ詰める
		boundary = groupRight;
		// Visits right-side buildings from left to right. In the example, a building on [6,8)
		// starts before the group's right edge 7, so it moves to 7 and boundary becomes 9.
		foreach (var pb in others.Where(x => x.LeftSection >= division).OrderBy(x => x.LeftSection)) {
			// A building that already starts at or after the boundary stays put, and its right
			// edge becomes the boundary for the next one.
			if (pb.LeftSection >= boundary) {
				boundary = pb.RightSection;
				continue;
			}
			// Fails if the building cannot move or its pushed span would pass LandX2.
			if (!pb.AllowsMove || boundary + pb.Width > scene.LandX2)
				return false;
			movements[pb] = boundary;
			boundary += pb.Width;
		}

		// Positions are only written after both sides have been checked, so a false return or a
		// preview never changes any building.
		if (!preview) {
			foreach (var movement in movements)
				movement.Key.LeftSection = movement.Value;
		}
		return true;
	}

	//======================================
	// 建設・購入

	/// <summary>
	/// 建物を建てる（支払いはしない）。leftSectionが無ければ最初に空いている区画に置く。
	/// 工事中（待ち時間は1レベル目のもの）として追加する。
	/// </summary>
	public PlayerBuilding BuildBuilding(scenes_id sceneId, Building building, int? leftSection = null, int? appearanceLevel = null)
	{
		// Payment is not taken here; the callers pay before building.
		if (building == null)
			throw new ArgumentNullException("building");

		var pb = PlayerBuilding.CreatePlayerBuilding(building.BuildingType);
		// The new building gets the set's next id and the current player's id before it is added.
		pb.Id = GetNextId();
		pb.Context = this.Context;
		pb.PlayerId = this.Context.Player.Id;
		pb.BuildingType = building.BuildingType;
		pb.BuildingId = building.Id;
		pb.SceneId = sceneId;
		pb.Level = 1;
		pb.AppearanceLevel = appearanceLevel;
		// A house takes one of the colours its building may have.
		var house = pb as PlayerHouseBuilding;
		if (house != null)
			house.ChooseColor();

		// With no left edge given, the leftmost spot wide enough is used; if there is none, it
		// falls back to the land's left edge even if that spot is occupied.
		if (leftSection == null) {
			var sections = GetValidVacantSections(building.LaneType, sceneId, building.Width);
			if (sections.Count > 0) {
				leftSection = sections[0];
			} else {
				var scene = Context.PlayerScenes.GetItem(sceneId, true);
				leftSection = scene.LandX1;
			}
		}
		pb.LeftSection = leftSection.Value;

		// Wait time comes from level 1, or is 0 when no level-1 data exists.
		var levelData = building.GetLevelData(1);
		pb.WaitTime = levelData != null ? levelData.WaitTime : 0;
		pb.Status = player_buildings_status.UnderConstructing;
		// Created and Modified share one timestamp, so a new building shows no modification.
		var now = LSDateTime.JapanNow;
		pb.Created = now;
		pb.Modified = now;

		// Only added to the set once every field is set.
		AddInternal(pb);
		return pb;
	}

	/// <summary>
	/// 指定レベルに必要なコイン・アイテム・マーブルが揃っているか。
	/// ignoreCoinDiminishならコインは確かめない。
	/// </summary>
	public BuyErrorInformation CheckPayBuildingCost(int buildingId, int level, bool ignoreCoinDiminish = false)
	{
		// Throws for a friend street, an unknown building or a missing level instead of returning
		// an error.
		if (Context.IsFriendStreet)
			throw new InvalidOperationException("Cannot pay building cost in a friend street.");

		var building = Context.Buildings.Get(buildingId);
		if (building == null)
			throw new ArgumentException("no such building: " + buildingId);
		if (building.GetLevelData(level) == null)
			throw new ArgumentException(string.Format("no level {0} for building {1}", level, buildingId));

		int shortAmount;
		// Checks run in the order coins, items, marbles, and only the first shortfall is reported.
		if (!ignoreCoinDiminish && !building.AreCoinMaterialsEnough(level, out shortAmount))
			return new BuyErrorInformation { type = BuyErrorInformation.ErrorType.Coin, shortOfAmount = shortAmount };

		int shortItemId;
		if (!building.AreItemMaterialsEnough(Context, level, out shortItemId, out shortAmount))
			return new BuyErrorInformation { type = BuyErrorInformation.ErrorType.Item, shortOfAmount = shortAmount };

		if (!building.AreMarbleMaterialsEnough(level, out shortAmount))
			return new BuyErrorInformation { type = BuyErrorInformation.ErrorType.Marble, shortOfAmount = shortAmount };

		return new BuyErrorInformation { type = BuyErrorInformation.ErrorType.None };
	}

	/// <summary>コインとアイテムを払う（マーブルは払わない）</summary>
	private void PayCoinsAndItems(Building building, int level, string tag)
	{
		// Coins are taken before items, so a failed coin payment throws before any item is used
		// up.
		var levelData = building.GetLevelData(level);
		if (levelData.RequiredCoin > 0 && !Context.Player.RemoveCoin(levelData.RequiredCoin, tag))
			throw new InvalidOperationException("not enough coins to pay for " + tag);

		foreach (var required in building.GetRequiredItemsToBuild(level)) {
			// Entries with item id 0 or a quantity of zero or less are skipped instead of being
			// decremented.
			if (required.ItemId == 0 || required.Quantity <= 0)
				continue;
			Context.PlayerItems.DecrementItem(required.ItemId, required.Quantity, PlayerHadItemUsedType.Building);
		}
	}

	/// <summary>
	/// 建物を買う。マーブルが要るものはHSPに消費を送り、成功したら建てる。
	/// 建てた建物（失敗ならnull）と結果をcallbackに返す。
	/// </summary>
	public void BuyBuilding(scenes_id sceneId, Building building, Action<BuyErrorInformation, PlayerBuilding> callback)
	{
		// A null callback is replaced with a no-op so the paths below can call it without checks.
		callback = callback ?? delegate { };
		BuyWith(sceneId, building, callback,
			marbles => {
				// The marble action reports back later; the building is passed on only when the
				// request succeeded, otherwise null.
				new LSMarbleBuildingBuyAction(Context.GameContext, marbles, sceneId, building).Request((result, pb) => {
					callback(MarbleResult(result), result.IsSucceeded ? pb : null);
				});
			},
			() => BuyBuildingWithoutMarbles(sceneId, building));
	}

	/// <summary>
	/// 床（道）を左端leftSectionに買う。
	/// </summary>
	public void BuyRoad(scenes_id sceneId, Building decoRoad, int leftSection, Action<BuyErrorInformation, PlayerBuilding> callback)
	{
		callback = callback ?? delegate { };
		BuyWith(sceneId, decoRoad, callback,
			marbles => {
				// Same as BuyBuilding, but the marble action also receives the chosen left
				// section.
				new LSMarbleRoadBuyAction(Context.GameContext, marbles, sceneId, decoRoad, leftSection).Request((result, pb) => {
					callback(MarbleResult(result), result.IsSucceeded ? pb : null);
				});
			},
			() => BuyRoadWithoutMarbles(sceneId, decoRoad, leftSection));
	}

	private void BuyWith(scenes_id sceneId, Building building, Action<BuyErrorInformation, PlayerBuilding> callback, Action<int> buyByMarble, Func<PlayerBuilding> buy)
	{
		if (building == null)
			throw new ArgumentNullException("building");

		// Cost is checked for level 1, which is the level BuildBuilding creates.
		var error = CheckPayBuildingCost(building.Id, 1);
		if (error.type != BuyErrorInformation.ErrorType.None) {
			callback(error, null);
			return;
		}

		// Any marble cost sends the purchase through the marble request, and neither coins nor
		// items are paid on this path.
		var marbles = building.GetLevelData(1).RequiredMarble;
		if (marbles > 0) {
			buyByMarble(marbles);
			return;
		}
		// Without marbles the purchase runs at once, and the callback gets the None result with
		// the new building.
		callback(error, buy());
	}

	private static BuyErrorInformation MarbleResult(LSMarbleActionResult result)
	{
		// A failed marble request is reported as MarbleRequest, and the raw result is attached
		// either way.
		return new BuyErrorInformation {
			type = result.IsSucceeded ? BuyErrorInformation.ErrorType.None : BuyErrorInformation.ErrorType.MarbleRequest,
			marbleActionResult = result,
		};
	}

	/// <summary>コインとアイテムを払って建てる（マーブルはマーブルアクション側で払い済み）</summary>
	public PlayerBuilding BuyBuildingWithoutMarbles(scenes_id sceneId, Building building)
	{
		// Pays first, then builds at the default spot chosen by BuildBuilding.
		PayCoinsAndItems(building, 1, "BUY_BUILDING_" + building.Id);
		return BuildBuilding(sceneId, building);
	}

	/// <summary>コインとアイテムを払って床を敷く。同じ区画の他の床は取り除く。</summary>
	public PlayerDecoBuilding BuyRoadWithoutMarbles(scenes_id sceneId, Building decoRoad, int leftSection)
	{
		PayCoinsAndItems(decoRoad, 1, "BUY_BUILDING_" + decoRoad.Id);
		// The search result is a copy, so removing the overlapping floors cannot disturb the loop.
		foreach (var replaced in FindBetweenSections(sceneId, BuildingLaneType.Road, leftSection, leftSection + decoRoad.Width).ToList())
			RemoveBuilding(replaced.Id);
		return (PlayerDecoBuilding)BuildBuilding(sceneId, decoRoad, leftSection);
	}

	/// <summary>
	/// toLevelへのアップグレード代を払い、アップグレードを始める。マーブルが要るときはHSPに消費を送る。
	/// </summary>
	public void PayAndUpgradeBuilding(PlayerBuilding playerBuilding, int toLevel, Action<BuyErrorInformation> callback)
	{
		if (playerBuilding == null)
			throw new ArgumentNullException("playerBuilding");
		callback = callback ?? delegate { };

		// The cost check comes before the marble and upgrade steps, so a shortfall reaches the
		// callback and nothing is paid.
		var error = CheckPayBuildingCost(playerBuilding.BuildingId, toLevel);
		if (error.type != BuyErrorInformation.ErrorType.None) {
			callback(error);
			return;
		}

		// With a marble cost the upgrade goes to the marble action, and the callback only fires
		// when it answers.
		var marbles = playerBuilding.BuildingData.GetLevelData(toLevel).RequiredMarble;
		if (marbles > 0) {
			new LSMarbleBuildingUpgradeAction(Context.GameContext, marbles, playerBuilding, toLevel).Request(result => callback(MarbleResult(result)));
			return;
		}

		// On the direct path the callback receives the same None result the cost check returned.
		PayAndUpgradeBuildingWithoutMarbles(playerBuilding, toLevel);
		callback(error);
	}

	public void PayAndUpgradeBuildingWithoutMarbles(PlayerBuilding playerBuilding, int toLevel)
	{
		var upgradable = playerBuilding as IUpgradable;
		if (upgradable == null)
			throw new InvalidOperationException("building is not upgradable: " + playerBuilding.BuildingId);
		// Both checks run before payment, so a call that is not upgradable or skips a level pays
		// nothing; going from level 2, only toLevel 3 is accepted.
		if (toLevel != playerBuilding.Level + 1)
			throw new ArgumentOutOfRangeException("toLevel", "can upgrade only to the next level");

		// Pays for the target level, then lets the building raise its own level.
		PayCoinsAndItems(playerBuilding.BuildingData, toLevel, "UPGRADE_BUILDING_" + playerBuilding.BuildingId);
		upgradable.Upgrade();
	}

	/// <summary>建物を取り除く（売却・撤去）。無ければfalse。</summary>
	public bool RemoveBuilding(int playerBuildingId)
	{
		var pb = Get(playerBuildingId);
		if (pb == null)
			return false;

		// The building is told before and after it leaves the set, in that order.
		pb.OnBeforeRemove();
		RemoveInternal(pb);
		pb.OnRemoved();
		// Activity records are cleared by building id, and only when the context has them.
		if (Context.PlayerActivities != null)
			Context.PlayerActivities.DeleteBuilding(pb.BuildingId);
		return true;
	}

	//======================================
	// お店の売上

	/// <summary>
	/// アプリがバックグラウンドにいた間に住民がお店で払った額を、各お店の売上に加える。
	/// 売上はそのレベルの総収益で止まる。加えた合計はLastAbsenceIncome。
	/// </summary>
	public void AcquireBackgroundSales(float elapsedSecondsInBackground, Dictionary<PlayerShopBuilding, int> shopToPaymentAmount)
	{
		int total = 0;
		// Zero or negative elapsed time, or a null dictionary, adds nothing and sets
		// LastAbsenceIncome to 0.
		if (elapsedSecondsInBackground > 0 && shopToPaymentAmount != null) {
			foreach (var entry in shopToPaymentAmount) {
				var shop = entry.Key;
				// Payments of zero or less, shops still under construction and sleeping shops are
				// skipped.
				if (entry.Value <= 0 || !shop.IsConstructed || shop.IsSleepBuilding)
					continue;
				// The total adds how much Income actually changed as read back after the
				// assignment, not the payment itself, so any adjustment the setter makes is what
				// gets counted.
				var before = shop.Income;
				shop.Income = before + entry.Value;
				total += shop.Income - before;
			}
		}
		this.LastAbsenceIncome = total;
	}

	/// <summary>
	/// すべてのお店の品（コレクション数）が満タンになる時刻。お店が無ければDateTime.MaxValue。
	/// </summary>
	public DateTime CalcNextTimeWhenAllShopCollectCountReachLimit()
	{
		var now = LSDateTime.JapanNow;
		var latest = DateTime.MinValue;
		foreach (var shop in GetAll<PlayerShopBuilding>()) {
			if (!shop.IsConstructed || shop.IsSleepBuilding)
				continue;
			// A shop with no remaining stock counts as full now, and a negative remaining time is
			// clamped to 0. With shops full in 30 s and 120 s, the answer is now plus 120 s.
			var full = shop.RemainStockCount > 0 ? now.AddSeconds(Math.Max(shop.FullStockRemainTime, 0)) : now;
			if (full > latest)
				latest = full;
		}
		// MaxValue is returned only when no constructed, awake shop was seen.
		return latest == DateTime.MinValue ? DateTime.MaxValue : latest;
	}
}
