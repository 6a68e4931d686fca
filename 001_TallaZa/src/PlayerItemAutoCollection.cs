//----------------------------------------------------
//       THIS CODE IS AUTO-GENERATED. PLEASE DO NOT MODIFY!!
//----------------------------------------------------
using System;
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;
using TallaZa.Data.SQLite;
using System.ComponentModel;
using UnityEngine;

/// <summary>
/// Tracks one timed item-collection run of a collector building as a database row, keeping five
/// mapped fields, raising PropertyChanged from setters that see a new value, and reaching the
/// related building and entries through an attached StreetContext. A run moves from NotStarted to
/// Collecting in Start, to DoneAndWaitingReceived in UpdateStatus once DoneDatetime has passed, and
/// to Received in ReceiveCollectedItems. Start builds per-item expectation and variance entries and
/// tells items in the target sections they entered the range, and collector moves shift those
/// notifications and guaranteed minimums. On completion each entry draws a normally distributed
/// quantity scaled by the number of targetable sections that TargetSectionDecider counts around the
/// collector. Context must be attached before any lookup that goes through it.
/// </summary>
[Table("player_item_auto_collections",
	OptIn = true,
	CheckCollationAttribute = false,
	CheckPrimaryKeyAttribute = true,
	CheckAutoIncrementAttribute = false,
	CheckIndexedAttribute = false,
	CheckNotNullAttribute = false,
	CheckMaxStringLengthAttribute = false,
	MappedFieldAccessorProviderType = typeof(MappedFieldAccessorProvider))]
public class PlayerItemAutoCollection :
	INotifyPropertyChanged, IEntity, IIdAssignableEntity, IHasContext<StreetContext>
{
	/// <summary>
	/// Null until an id is assigned; the Id getter throws until then and IdAssigned reports whether
	/// it is set.
	/// </summary>
	[Column("id"), PrimaryKey]
	protected int? _id;
	[Column("player_building_id")]
	protected int _playerBuildingId;
	[Column("done_datetime")]
	protected DateTime _doneDatetime;
	[Column("target_section_count")]
	protected int? _targetSectionCount;
	/// <summary>
	/// Stored as an integer column: the mapper's setter unboxes an int and casts it to the enum.
	/// </summary>
	[Column("status")]
	protected player_item_auto_collections_status _status;

	public event PropertyChangedEventHandler PropertyChanged;

	private PlayerItemAutoCollection()
	{
	}

	/// <summary>
	/// Copies only the building's Id; Context is not set here, so it must be attached before Start
	/// or any related lookup.
	/// </summary>
	public PlayerItemAutoCollection(PlayerItemAutoCollectorBuilding playerItemAutoCollectorBuilding){
		PlayerBuildingId = playerItemAutoCollectorBuilding.Id;
	}


	public StreetContext Context { get; set; }

	/// <summary>
	/// Unlike the other setters, assigning Id raises no PropertyChanged.
	/// </summary>
	public virtual int Id {
		get {
			if (!_id.HasValue) {
				throw new InvalidOperationException("Id not yet assigned.");
			}
			return _id.Value;
		}
		set
		{
			_id = value;
		}
	}

	public bool IdAssigned { get { return _id.HasValue; } }

	/// <summary>
	/// The comparison before assignment means writing an equal value raises no event.
	/// </summary>
	public int PlayerBuildingId { get { return _playerBuildingId; }
		set
		{
			if (value != _playerBuildingId) {
				_playerBuildingId = value;
				OnPropertyChanged("PlayerBuildingId");
			}
		}
	}

	public DateTime DoneDatetime { get { return _doneDatetime; }
		set
		{
			if (value != _doneDatetime) {
				_doneDatetime = value;
				OnPropertyChanged("DoneDatetime");
			}
		}
	}

	public int? TargetSectionCount { get { return _targetSectionCount; }
		set
		{
			if (value != _targetSectionCount) {
				_targetSectionCount = value;
				OnPropertyChanged("TargetSectionCount");
			}
		}
	}

	public player_item_auto_collections_status Status { get { return _status; }
		set
		{
			if (value != _status) {
				_status = value;
				OnPropertyChanged("Status");
			}
		}
	}

	/// <summary>
	/// Looked up through Context on every access rather than cached.
	/// </summary>
	public PlayerBuilding PlayerBuilding {
		get {
			if (Context == null) {
				throw new InvalidOperationException("Context not yet attached.");
			}
			return Context.PlayerBuildings.Get(PlayerBuildingId);
		}
	}

	public EntityLookupResult<PlayerItemAutoCollectionEntry> Results {
		get {
			if (Context == null) {
				throw new InvalidOperationException("Context not yet attached.");
			}
			// Queries by Id, so this also throws while the id is unassigned.
			return Context.PlayerItemAutoCollectionEntries.FindAllByPlayerItemAutoCollectionId(Id);
		}
	}




	protected void OnPropertyChanged(string propName)
	{
		if (PropertyChanged != null) {
			PropertyChanged(this, new PropertyChangedEventArgs(propName));
		}
	}

	/// <summary>
	/// Requires the exact runtime type, so a subclass instance is never equal; two unassigned
	/// entities (_id null on both) with the same other fields compare equal.
	/// </summary>
	public override bool Equals(object obj)
	{
		if (obj == null) {
			return false;
		}
		if (object.ReferenceEquals(this, obj)) {
			return true;
		}
		if (obj.GetType() != typeof(PlayerItemAutoCollection)) {
			return false;
		}

		var ent = (PlayerItemAutoCollection)obj;
		return
			(_id == ent._id) &&
			(_playerBuildingId == ent._playerBuildingId) &&
			(_doneDatetime == ent._doneDatetime) &&
			(_targetSectionCount == ent._targetSectionCount) &&
			(_status == ent._status);
	}

	public override int GetHashCode()
	{
		// XOR of the same five fields Equals compares, so equal entities get equal hashes.
		return
			_id.GetHashCode() ^
			_playerBuildingId.GetHashCode() ^
			_doneDatetime.GetHashCode() ^
			_targetSectionCount.GetHashCode() ^
			_status.GetHashCode();
	}

	public override string ToString()
	{
		return string.Format("[PlayerItemAutoCollection:  _id={0}, _playerBuildingId={1}, _doneDatetime={2}, _targetSectionCount={3}, _status={4}]",
			_id,
			_playerBuildingId,
			_doneDatetime,
			_targetSectionCount,
			_status);
	}

	/// <summary>
	/// Hands the mapper getter and setter delegates keyed by backing-field name, so loading writes
	/// fields directly and raises no PropertyChanged; any other name throws NotSupportedException.
	/// </summary>
	private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
	{
		public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name) {
			case "_id":
				return obj => ((PlayerItemAutoCollection)obj)._id;
			case "_playerBuildingId":
				return obj => ((PlayerItemAutoCollection)obj)._playerBuildingId;
			case "_doneDatetime":
				return obj => ((PlayerItemAutoCollection)obj)._doneDatetime;
			case "_targetSectionCount":
				return obj => ((PlayerItemAutoCollection)obj)._targetSectionCount;
			case "_status":
				return obj => ((PlayerItemAutoCollection)obj)._status;
			}
			throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}

		public Action<object, object> GetSetFunc (PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name) {
			case "_id":
				return (obj, val) => ((PlayerItemAutoCollection)obj)._id = (int)val;
			case "_playerBuildingId":
				return (obj, val) => ((PlayerItemAutoCollection)obj)._playerBuildingId = (int)val;
			case "_doneDatetime":
				return (obj, val) => ((PlayerItemAutoCollection)obj)._doneDatetime = (DateTime)val;
			case "_targetSectionCount":
				return (obj, val) => ((PlayerItemAutoCollection)obj)._targetSectionCount = (int?)val;
			case "_status":
				return (obj, val) => ((PlayerItemAutoCollection)obj)._status = (player_item_auto_collections_status)(int)val;
			}
			throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}
	}

	#region manual

	public PlayerItemAutoCollectorBuilding PlayerItemAutoCollectorBuilding {
		get {
			// Throws InvalidCastException if the building behind PlayerBuildingId is not a
			// collector building.
			return (PlayerItemAutoCollectorBuilding)this.PlayerBuilding;
		}
	}

	public bool IsDone {
		get {
			// Both finished states count, so GetResults keeps working after the items are
			// received.
			return Status == player_item_auto_collections_status.DoneAndWaitingReceived || Status == player_item_auto_collections_status.Received;
		}
	}

	public scenes_id SceneId {
		get {
			return PlayerItemAutoCollectorBuilding.SceneId;
		}
	}

	public void Start()
	{
		// Only a NotStarted run can start; the status flips first, then the end time, entries and
		// range notifications follow.
		if (Status != player_item_auto_collections_status.NotStarted) {
			throw new InvalidOperationException("Invalid status: " + Status);
		}
		Status = player_item_auto_collections_status.Collecting;

		var itemAutoCollector = PlayerItemAutoCollectorBuilding.ItemAutoCollector;
		// The end time is the current JapanNow plus the collector's CollectionTime, e.g. a start
		// at 10:00 with a two-hour CollectionTime finishes at 12:00.
		DoneDatetime = LSDateTime.JapanNow.Add(itemAutoCollector.CollectionTime);

		var entries = GenerateInitialEntries();
		Context.PlayerItemAutoCollectionEntries.OnCollectionEntriesChanged(this, entries);
		foreach (var canPopItem in GetPlayerCanPopItemsInTargetSections()) {
			canPopItem.OnAutoCollectionRangeEnter();
		}
	}

	/// <summary>
	/// Meant to be polled with the current time; the status check lets the transition, and so
	/// OnDone, happen once, and a time exactly equal to DoneDatetime already counts as done.
	/// </summary>
	public void UpdateStatus(DateTime now)
	{
		if (Status == player_item_auto_collections_status.Collecting && now >= DoneDatetime) {
			Status = player_item_auto_collections_status.DoneAndWaitingReceived;
			OnDone();
		}
	}

	/// <summary>
	/// Receives the collector's bounds from before the move; outside Collecting nothing changes.
	/// </summary>
	internal void OnCollectorSectionChanged(int oldLeftSection, int oldRightSection)
	{
		if (Status != player_item_auto_collections_status.Collecting) {
			return;
		}

		int leftSection, rightSection;
		GetTargetableSectionRange(out leftSection, out rightSection);

		int oldLeft, oldRight;
		// The old bounds are widened by OneSideSectionCount the same way as the new ones, so both
		// ranges are comparable.
		GetTargetableSectionRange(oldLeftSection, oldRightSection, out oldLeft, out oldRight);

		var canPopItems = Context.PlayerCanPopItems;
		var sceneID = this.SceneId;

		// Sections only in the old range get an exit notification; e.g. old [2,8) and new [4,10)
		// give exits for 2 and 3 and enters for 8 and 9.
		for (int section = oldLeft; section < oldRight; section++) {
			if (InSectionRange(section, leftSection, rightSection)) {
				continue;
			}
			var item = canPopItems.GetItem(section, sceneID);
			if (item != null) {
				item.OnAutoCollectionRangeExit();
			}
		}

		// Materialised as a list because IncrementGuaranteedMinimumQuantity may update or append
		// entries before they are saved back below.
		var entries = Context.PlayerItemAutoCollectionEntries.FindAllByPlayerItemAutoCollectionId(Id).ToList();
		for (int section = leftSection; section < rightSection; section++) {
			if (InSectionRange(section, oldLeft, oldRight)) {
				continue;
			}
			var item = canPopItems.GetItem(section, sceneID);
			if(item != null){
				// An item already spawned in a newly covered section is owed its CanTapNum as a
				// guaranteed minimum, while every item there still gets the enter notification.
				if (item.Status == player_can_pop_item_status.Spawn) {
					IncrementGuaranteedMinimumQuantity(entries, item.MasterData, item.CanTapNum);
				}
				item.OnAutoCollectionRangeEnter();
			}
		}

		Context.PlayerItemAutoCollectionEntries.OnCollectionEntriesChanged(this, entries);
	}

	private List<PlayerItemAutoCollectionEntry> GenerateInitialEntries()
	{
		var itemAutoCollector = this.PlayerItemAutoCollectorBuilding.ItemAutoCollector;

		// Each key is an item master and each value its spawn probability in this scene.
		var canPopItems = Context.Items.GetCanPopItemProbabilities(SceneId);

		var entryEntries = new List<PlayerItemAutoCollectionEntry>();
								
		// Each probability is weighted by the item's WaitTime, with 120 used when it is null; e.g.
		// probabilities 0.5 and 0.5 with wait times 120 and 60 give a sum of 90.
		float probabilitySum = canPopItems.Select(x => (x.Key.WaitTime ?? 120) * x.Value).Sum();

		foreach (var kvp in canPopItems) {
			var canPopItem = kvp.Key;
			var probability = kvp.Value;
			// Items with no positive probability get no entry here, though a spawned one can still
			// gain a zero-mean entry through the guaranteed minimum.
			if (probability <= 0) {
				continue;
			}

			int waitTime = canPopItem.WaitTime ?? 120;

			// With ExpectationCoefficient 1, CanPopItemMaxTapNum 3 and the sums above, the first
			// item expects 1 × 3 × 0.5 / 90 ≈ 0.0167 per section.
			float expectationPerSection = itemAutoCollector.ExpectationCoefficient * canPopItem.CanPopItemMaxTapNum * probability / probabilitySum;
			// waitTime is an int but probabilitySum a float, so the division is in floating point;
			// the variance grows with the logarithm of 1 plus that ratio.
			float variancePerSection = itemAutoCollector.VarianceCoefficient * expectationPerSection * Mathf.Log(1 + waitTime / probabilitySum);

			var entry = new PlayerItemAutoCollectionEntry(this, canPopItem,
				expectationPerSection,
				variancePerSection);
			entryEntries.Add(entry);
		}
							

		// 収穫開始と同時にPOPアイテムが乗っているなら、guaranteedMinimumQuantityに追加する
		foreach (var canPopItem in GetPlayerCanPopItemsInTargetSections()) {
			if (canPopItem.Status == player_can_pop_item_status.Spawn) {
				IncrementGuaranteedMinimumQuantity(entryEntries, canPopItem.MasterData, canPopItem.CanTapNum);
			}
		}

		return entryEntries;
	}

	/// <summary>
	/// The range is computed now, but the query is deferred, so the item list is read each time the
	/// result is enumerated.
	/// </summary>
	private IEnumerable<PlayerCanPopItem> GetPlayerCanPopItemsInTargetSections()
	{
		int targetLeftSection, targetRightSection;
		this.GetTargetableSectionRange(out targetLeftSection, out targetRightSection);

		return
			from x in Context.PlayerCanPopItems.GetAllIn(SceneId)
			where InSectionRange(x.SectionNum, targetLeftSection, targetRightSection)
			select x;
	}

	// entries: mutated
	private void IncrementGuaranteedMinimumQuantity(List<PlayerItemAutoCollectionEntry> entries, Item canPopItem, int incrementCount)
	{
		PlayerItemAutoCollectionEntry entry = null;
		for (int i = 0; i < entries.Count; i++) {
			var e = entries[i];
			if (e.ItemId == canPopItem.Id) {
				entry = e;
				break;
			}
		}
		if (entry == null) {
			entry = new PlayerItemAutoCollectionEntry(this, canPopItem, 0, 0);
			entries.Add(entry);
		}

		entry.IncrementGuaranteedMinimumQuantity(incrementCount);
	}

	/// <summary>
	/// Runs once, on the transition to DoneAndWaitingReceived.
	/// </summary>
	private void OnDone()
	{
		// The section count is fixed here, so later changes around the collector do not alter the
		// settled quantities.
		TargetSectionCount = new TargetSectionDecider(this.PlayerItemAutoCollectorBuilding).GetTargetableSectionCount();

		// Unregister canPopItems
		foreach (var canPopItem in GetPlayerCanPopItemsInTargetSections()) {
			// Passes DoneDatetime rather than the current time, so items see the real end of
			// collection even when UpdateStatus is called late.
			canPopItem.OnAutoCollectionRangeExit(DoneDatetime);
		}

		var entries = Context.PlayerItemAutoCollectionEntries.FindAllByPlayerItemAutoCollectionId(Id);
		foreach (var entry in entries) {
			// Such entries keep no SettledResult, which makes GetResults skip them.
			if (entry.Item == null || !entry.Item.IsCanPopItem) {
				Debug.LogWarning("CanPopItem missing. Master data changed?");
				continue;
			}

			// Mean and variance scale linearly with the count; e.g. 0.5 and 0.2 per section over 6
			// sections give mean 3 and variance 1.2, and a rounded draw below the guaranteed
			// minimum, including a negative one, is raised to that minimum.
			float expectation = entry.ExpectationPerSection * TargetSectionCount.Value;
			float variance = entry.VariancePerSection * TargetSectionCount.Value;
			var result = Mathf.Max(Mathf.RoundToInt(BoxMulerRand(expectation, variance)), entry.GuaranteedMinimumQuantity);
			entry.SettledResult = result;
		}

		if (PlayerItemAutoCollectorBuilding != null) {
			PlayerItemAutoCollectorBuilding.OnCollectionDone(this);
		}
	}

	/// <summary>
	/// Range-exit notifications go out only while Collecting, but the entries are always replaced
	/// by an empty set.
	/// </summary>
	internal void OnCancelled()
	{
		if (Status == player_item_auto_collections_status.Collecting) {
			foreach (var canPopItem in GetPlayerCanPopItemsInTargetSections()) {
				canPopItem.OnAutoCollectionRangeExit(LSDateTime.JapanNow);
			}
		}
		Context.PlayerItemAutoCollectionEntries.OnCollectionEntriesChanged(this, Enumerable.Empty<PlayerItemAutoCollectionEntry>());
	}

	public Dictionary<Item, int> GetResults()
	{
		// Both DoneAndWaitingReceived and Received pass this check.
		if (!this.IsDone) {
			throw new InvalidOperationException("Not yet done");
		}

		// Keyed by entity id, so different Item instances with the same id share a slot.
		var results = new Dictionary<Item, int>(new EntityIdEqualityComparer<Item>());
		var entries = Context.PlayerItemAutoCollectionEntries.FindAllByPlayerItemAutoCollectionId(Id);
		for (int i = 0; i < entries.Count; i++) {
			var entry = entries[i];
			// Entries that were never settled or settled at zero add nothing.
			if (!entry.SettledResult.HasValue || entry.SettledResult.Value == 0) {
				continue;
			}
			// Quantities are credited to the item named by the entry's FieldItemId, so several
			// collectable items that map to one drop item are summed together.
			var dropItem = Context.Items.Get(entry.Item.FieldItemId.Value);

			if (!results.ContainsKey(dropItem)) {
				results[dropItem] = 0;
			}
			results[dropItem] += entry.SettledResult.Value;
		}

		return results;
	}

	public void ReceiveCollectedItems()
	{
		// Only a finished, unreceived run can be received, so items are granted at most once per
		// run.
		if (Status != player_item_auto_collections_status.DoneAndWaitingReceived) {
			throw new InvalidOperationException("Invalid status: " + Status);
		}
		// Setting Received before GetResults is allowed because IsDone also accepts Received.
		Status = player_item_auto_collections_status.Received;

		var results = GetResults();
		var playerItems = this.Context.PlayerItems;
		foreach (var kvp in results) {
			playerItems.IncrementItem(kvp.Key, kvp.Value);
		}

		Context.PlayerItemAutoCollections.OnReceived(this);
		PlayerItemAutoCollectorBuilding.OnCollectionReceived(this);
	}

	/// <summary>
	/// 収穫対象エリアに含まれているか
	/// ただし完了後は常にすべてfalseになる
	/// </summary>
	public bool IsBlockingItemSpawnAt(scenes_id sceneID, int section)
	{
		// A NotStarted run is not done, so it still reports blocking for sections in its range.
		if (IsDone) {
			return false;
		}
		if (sceneID != SceneId) {
			return false;
		}

		int leftSection, rightSection;
		GetTargetableSectionRange(out leftSection, out rightSection);
		if (InSectionRange(section, leftSection, rightSection)) {
			return true;
		}

		return false;
	}

	public LSSmartAssetBundleRef LoadCollectorAssetBundle()
	{
		return PlayerItemAutoCollectorBuilding.ItemAutoCollector.AssetBundleData.LoadSmartRef();
	}

	#region helper

	/// <summary>
	/// Box–Muller transform: two uniform draws give a standard normal sample, which is scaled by
	/// the square root of the variance (the standard deviation) and shifted by the expectation.
	/// </summary>
	private static float BoxMulerRand(float expectation, float variance)
	{
		return expectation + Mathf.Sqrt(variance) * Mathf.Sqrt(-2 * Mathf.Log(UnityEngine.Random.value)) * Mathf.Cos(2 * Mathf.PI * UnityEngine.Random.value);
	}

	/// <summary>
	/// Half-open range: the left bound is included and the right bound excluded.
	/// </summary>
	private static bool InSectionRange(int targetSection, int leftSection, int rightSection)
	{ 
		return leftSection <= targetSection && targetSection < rightSection;  
	}

	/// <summary>
	/// Uses the building's current bounds; the result still includes the collector's own sections.
	/// </summary>
	public void GetTargetableSectionRange(out int leftSection, out int rightSection)
	{
		GetTargetableSectionRange(PlayerItemAutoCollectorBuilding.LeftSection, PlayerItemAutoCollectorBuilding.RightSection, out leftSection, out rightSection);
	}

	private void GetTargetableSectionRange(int collectorLeftSection, int collectorRightSection, out int leftSection, out int rightSection)
	{
        GetTargetableSectionRange(this.PlayerItemAutoCollectorBuilding.ItemAutoCollector,
									collectorLeftSection, collectorRightSection, 
									out leftSection, out rightSection);
	}

	/// <summary>
	/// Widens the collector's footprint by OneSideSectionCount on each side; e.g. a collector at
	/// [10,12) with 3 per side covers [7,15).
	/// </summary>
	public static void GetTargetableSectionRange(ItemAutoCollector itemAutoCollector, int collectorLeftSection, int collectorRightSection, out int leftSection, out int rightSection)
	{
		int oneSideSectionCount = itemAutoCollector.OneSideSectionCount;
		leftSection = collectorLeftSection - oneSideSectionCount;
		rightSection = collectorRightSection + oneSideSectionCount;
	}

	/// <summary>
	/// Holds the collector's bounds as given at construction and decides which surrounding sections
	/// can be collected.
	/// </summary>
	public class TargetSectionDecider
	{
		private IPlayerBuildingMap playerBuildings;
		private PlayerScene playerScene;

		private ItemAutoCollector itemAutoCollector;
		private int collectorLeftSection;
		private int collectorRightSection;

		public TargetSectionDecider(PlayerItemAutoCollectorBuilding playerItemAutoCollector)
			: this(playerItemAutoCollector.Context.PlayerBuildings, playerItemAutoCollector.Context.PlayerScenes.GetItem(playerItemAutoCollector.SceneId, false),
				playerItemAutoCollector.ItemAutoCollector, playerItemAutoCollector.LeftSection, playerItemAutoCollector.RightSection)
		{
		}

		public TargetSectionDecider(IPlayerBuildingMap playerBuildings, PlayerScene playerScene, ItemAutoCollector itemAutoCollector, int collectorLeftSection, int collectorRightSection)
		{
			this.playerBuildings = playerBuildings;
			this.playerScene = playerScene;
			this.itemAutoCollector = itemAutoCollector;
			this.collectorLeftSection = collectorLeftSection;
			this.collectorRightSection = collectorRightSection;
		}

		/// <summary>
		/// A section qualifies if it lies in the widened range, inside the scene's land [LandX1,
		/// LandX2) and under no building on the Building lane; the collector's own sections are not
		/// excluded here, so callers skip them.
		/// </summary>
		public bool IsTargetableSection(int section)
		{
			int leftSection, rightSection;
			PlayerItemAutoCollection.GetTargetableSectionRange(
				itemAutoCollector, collectorLeftSection, collectorRightSection, 
				out leftSection, out rightSection);

			if (section < leftSection || 
				section >= rightSection || 
				section < playerScene.LandX1 || 
				section >= playerScene.LandX2 ||
				playerBuildings.HasPlayerBuildingAt(section, playerScene.SceneId, BuildingLaneType.Building)) {
				return false;
			}

			return true;
		}

		/// <summary>
		/// Returns the qualifying side sections and sets the flag when any side section in range
		/// fails the test.
		/// </summary>
		public HashSet<int> GetTargetableSections(out bool nonCollectableSectionExistsInTargetRange)
		{
			nonCollectableSectionExistsInTargetRange = false;

			int oneSideSectionCount = itemAutoCollector.OneSideSectionCount;
			var results = new HashSet<int>();
			int targetLeftSection = collectorLeftSection - oneSideSectionCount;
			int targetRightSection = collectorRightSection + oneSideSectionCount;
			for (int section = targetLeftSection; section < targetRightSection; section++) {
				if (collectorLeftSection <= section && section < collectorRightSection) {
					continue;
				}

				if (IsTargetableSection(section)) {
					results.Add(section);
				} else {
					nonCollectableSectionExistsInTargetRange = true;
				}
			}
			return results;
		}

		public int GetTargetableSectionCount()
		{
			int oneSideSectionCount = itemAutoCollector.OneSideSectionCount;
			int targetLeftSection = collectorLeftSection - oneSideSectionCount;
			int targetRightSection = collectorRightSection + oneSideSectionCount;
			// With a collector at [10,12) and 3 per side, sections 7 through 14 are scanned, 10
			// and 11 are dropped, leaving 6 candidates; a LandX1 of 8 would cut that to 5.
			return Enumerable.Range(targetLeftSection, targetRightSection - targetLeftSection)
				.Where(section => section < collectorLeftSection || section >= collectorRightSection) // Collector self section is not targetable
				.Where(IsTargetableSection)
				.Count();
		}

		/// <summary>
		/// Same scan as GetTargetableSections but stops at the first side section that fails.
		/// </summary>
		public bool NonCollectableSectionExistsInTargetRange()
		{
			int oneSideSectionCount = itemAutoCollector.OneSideSectionCount;
			int targetLeftSection = collectorLeftSection - oneSideSectionCount;
			int targetRightSection = collectorRightSection + oneSideSectionCount;
			for (int section = targetLeftSection; section < targetRightSection; section++) {
				if (collectorLeftSection <= section && section < collectorRightSection) {
					continue;
				}

				if (!IsTargetableSection(section)) {
					return true;
				}
			}
			return false;
		}
	}




	#endregion


	#endregion

}
