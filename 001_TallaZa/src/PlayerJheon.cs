/*
 * Stores one player's help request, which stores a reward when it starts and hands that reward out
 * after a wait. RequestHelp sets the status and a completion time, then ChooseWonItem stores
 * either an item or hearts. It picks an item from GetCandidateItems, which lists items still short
 * for active missions, for mission buildings and for upgrades, less the ones already being
 * generated. AcquireWonItem clears the request and grants the stored reward through Context, so
 * Context must be attached first. The database reads and writes the backing fields through the
 * nested provider, which bypasses the property setters and so raises no change events.
 */
using TallaZa.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using TallaZa.Data.SQLite;
using UnityEngine;

/// <summary>
/// MappedFieldAccessorProviderType names the nested provider, whose delegates read and write the
/// backing fields by name.
/// </summary>
[Table("player_jheons", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(PlayerJheon.MappedFieldAccessorProvider))]
public class PlayerJheon : INotifyPropertyChanged, IEntity, IIdAssignableEntity, IHasContext<StreetContext>
{
	public event PropertyChangedEventHandler PropertyChanged;

	/// <summary>
	/// Null until an id is assigned; the Id getter throws while it is null, and IdAssigned reports
	/// it.
	/// </summary>
	[PrimaryKey]
	[Column("id")]
	protected int? _id;

	[Column("status")]
	protected player_jheons_status _status;

	[Column("won_type")]
	protected player_jheons_won_type _wonType;

	[Column("won_item_id")]
	protected int _wonItemId;

	[Column("won_quantity")]
	protected int _wonQuantity;

	/// <summary>
	/// Holds DateTime.MinValue when no request is pending, because AcquireWonItem resets it to that
	/// value.
	/// </summary>
	[Column("help_completed_at")]
	protected DateTime _helpCompletedAt;

	/// <summary>
	/// Reads through Context, so it fails whenever Context is null.
	/// </summary>
	public JheonSettings Settings { get { return Context.JheonSettings; } }

	public bool CanAcquireWonItem
	{
		get
		{
			// Compares against LSDateTime.JapanNow; a request made at 12:00 with
			// RequiredSecondsToHelp 600 becomes acquirable from 12:10. WonType is not checked
			// here, so AcquireWonItem can still return None.
			if (Status == player_jheons_status.HelpRequested && HelpCompletedAt <= LSDateTime.JapanNow) {
				return true;
			}

			return false;
		}
	}

	/// <summary>
	/// Gets a value indicating whether this <see cref="PlayerJheon"/> is help requested.
	/// </summary>
	/// <value><c>true</c> if help requested; otherwise, <c>false</c>.</value>
	public bool HelpRequested { get { return Status == player_jheons_status.HelpRequested; } }

	public bool CanRequestHelp()
	{
		// Depends only on whether any item category has a shortage left; the current status is not
		// checked.
		var candidateItems = GetCandidateItems();
		return candidateItems.Any();
	}

	public void RequestHelp()
	{
		// A repeated request returns early and keeps the existing completion time and reward.
		if (Status == player_jheons_status.HelpRequested) {
			Debug.LogWarning("help already requested.");
			return;
		}

		Status = player_jheons_status.HelpRequested;
		// The reward is drawn here, at request time, so what the player receives is fixed before
		// the wait begins.
		HelpCompletedAt = LSDateTime.JapanNow.AddSeconds(Settings.RequiredSecondsToHelp);
		ChooseWonItem();
	}

	/// <summary>
	/// Both out values start as null and 0 and stay that way on the early exits. HelpCompletedAt is
	/// not checked, so callers gate this with CanAcquireWonItem.
	/// </summary>
	public player_jheons_won_type AcquireWonItem(out Item wonItem, out int wonQuantity)
	{
		wonItem = null;
		wonQuantity = 0;

		if (Status != player_jheons_status.HelpRequested) {
			Debug.LogWarning("not yet help requested.");
			return player_jheons_won_type.None;
		}
		if (WonType == player_jheons_won_type.None) {
			Debug.Log("there are no won items.");
			return player_jheons_won_type.None;
		}

		// Only the status and time are reset; WonType, WonItemId and WonQuantity are kept and are
		// still read below to fill the out values.
		Status = player_jheons_status.None;
		HelpCompletedAt = DateTime.MinValue;

		switch (WonType) {
		case player_jheons_won_type.Item:
			Context.PlayerItems.IncrementItem(WonItem, WonQuantity);
			break;

		case player_jheons_won_type.Heart:
			Context.Player.AddHeart(WonQuantity);
			break;
		}

		wonItem = WonItem;
		wonQuantity = WonQuantity;

		return WonType;
	}

	private void ChooseWonItem()
	{
		var candidates = GetCandidateItems();
		// Random.value lies in 0 to 1, so with WinItemsProbability 0.3 about 30% of requests pay
		// an item when candidates exist. Every other request pays hearts.
		if (candidates.Any() && UnityEngine.Random.value <= Settings.WinItemsProbability) {
			// Each remaining category key gets its weight from settings, and one key is picked by
			// those weights.
			var weights = candidates.Keys.ToDictionary(t => t, t => Settings.GetItemCandidateWeight(t));
			var itemCandidateType = SE9Utility.PickRandomWithWeight(weights);
			var item = DrawItemLots(candidates[itemCandidateType].ToArray());

			WonType = player_jheons_won_type.Item;
			WonItem = item;
			WonQuantity = 1;
		} else {
			WonType = player_jheons_won_type.Heart;
			// The hearts branch leaves WonItemId as it was.
			WonQuantity = Settings.WonHeartsQuantity;
		}
	}

	/// <summary>
	/// Gets the candidate items.
	/// </summary>
	/// <returns>The candidate items.</returns>
	public Dictionary<JheonSettings.ItemCandidateType, IEnumerable<ItemCandidate>> GetCandidateItems()
	{
		var candidates = new Dictionary<JheonSettings.ItemCandidateType, IEnumerable<ItemCandidate>>()
		{
			{JheonSettings.ItemCandidateType.MissionRequriements, GetMissionRequirementCandidates()},
			{JheonSettings.ItemCandidateType.MissionBuildingRequirements, GetMissionBuildingRequirementCandidates()},
			{JheonSettings.ItemCandidateType.LevelUpBuildingRequirements, GetLevelUpBuildingRequirementCandidates()}
		};


		// Iterating over a copied key array lets the loop remove keys from the dictionary. The
		// candidate sequences are lazy and are re-evaluated each time they are enumerated.
		foreach (var t in candidates.Keys.ToArray()) {
			candidates[t] = ExcludeGeneratingItem(candidates[t]);

			// Only categories that still have an item short after subtracting items being
			// generated remain in the result.
			if (candidates[t].Any() == false) {
				candidates.Remove(t);
			}
		}

		return candidates;
	}

	public class ItemCandidate
	{
		public Item Item { get; set; }
		public int ShortCount { get; set; }
	}

	public static Item DrawItemLots(ItemCandidate[] items)
	{
		if (items.Any() == false) {
			return null;
		}

		// Candidates are tried in ascending ShortCount, each with a 50% chance, and the first
		// success wins. With three items this gives 50%, 25% and 12.5%. The remaining 12.5% falls
		// to the last element of the input array, which is taken in input order, not sorted order.
		var candidate = items.OrderBy(i => i.ShortCount).FirstOrDefault(i => UnityEngine.Random.value <= 0.5f);
		if (candidate == null) {
			candidate = items.Last();
		}

		return candidate.Item;
	}

	/// <summary>
	/// Gets the mission requirement candidates.
	/// </summary>
	/// <returns>The mission requirement candidates.</returns>
	public IEnumerable<ItemCandidate> GetMissionRequirementCandidates()
	{
		// Missions closest to timing out come first. The same item short in two missions yields
		// two separate candidates.
		var playerMissions = Context.PlayerMissions.GetActiveMissionList().OrderBy(m => m.TimedOutAt);
		var itemAndQuantityPairs = playerMissions.SelectMany(m => m.GetShortItemCounts(Context));
		return itemAndQuantityPairs.Select(iq => new ItemCandidate() { Item=iq.Key, ShortCount=iq.Value });
	}

	/// <summary>
	/// Gets the mission building requirement candidates.
	/// </summary>
	/// <returns>The mission building requirement candidates.</returns>
	public IEnumerable<ItemCandidate> GetMissionBuildingRequirementCandidates()
	{
		var playerMissions = Context.PlayerMissions.GetActiveMissionList().OrderBy(m => m.TimedOutAt);
		var playerBuildings = Context.PlayerBuildings;
		// Each building's shortage is reduced by the copies already under construction or
		// deploying, with a floor of 0. For example, 3 needed with 1 constructing leaves 2 to
		// build, and the items required for those 2 builds are collected.
		var buildingAndCounts = playerMissions.SelectMany(m => m.GetShortBuildingCounts(Context))
			.SelectKeyValue((bldg, shortCount)=>new{bldg, shortCount=Mathf.Max(shortCount - GetConstructingCountOf(playerBuildings, bldg), 0)})
			.Where(bc => bc.shortCount > 0);

		var playerItems = Context.PlayerItems;
		var requiredItems = buildingAndCounts.SelectMany(bc => bc.bldg.GetRequiredItemsToBuild(bc.shortCount));
		// ShortCount is the required quantity minus the quantity the player holds, with a floor of
		// zero.
		return requiredItems.Select(r => new ItemCandidate(){ Item=r.Item, ShortCount=GetShortQuantityOf(playerItems, r.Item, r.Quantity)});
	}

	/// <summary>
	/// Gets the level up building requirement candidates.
	/// </summary>
	/// <returns>The level up building requirement candidates.</returns>
	public IEnumerable<ItemCandidate> GetLevelUpBuildingRequirementCandidates()
	{
		// Only non-deployed buildings that are upgradable and whose upgrade status is not None
		// contribute.
		var buildings = Context.PlayerBuildings.GetAll(includeDeployed: false)
			.OfType<IUpgradable>()
			.Where(b => b.CheckUpgradeStatus() != UpgradeStatus.None);
		
		var playerItems = Context.PlayerItems;
		// Buildings that are IUpgradable but not PlayerBuilding are dropped here.
		var requiredItems = buildings.OfType<PlayerBuilding>().SelectMany(b => b.GetRequiredItemsToUpgrade());
		return requiredItems.Select(r => new ItemCandidate(){ Item=r.Item, ShortCount=GetShortQuantityOf(playerItems, r.Item, r.Quantity)});
	}

	private static int GetConstructingCountOf(PlayerBuildingSet playerBuildings, Building building)
	{
		// Counts the copies of this building whose status is under construction or deploying.
		return playerBuildings.Get(building, true, false, false).Where(b => b.Status == player_buildings_status.UnderConstructing || b.Status == player_buildings_status.Deploying).Count();
	}

	private static int GetShortQuantityOf(PlayerItemSet playerItems, Item item, int requiredQuantity)
	{
		var current = playerItems.GetQuantityOf(item);
		// Required 5 with 2 held gives 3; with 7 held it gives 0.
		return Mathf.Max(requiredQuantity - current, 0);
	}

	private IEnumerable<ItemCandidate> ExcludeGeneratingItem(IEnumerable<ItemCandidate> candidates)
	{
		var playerItems = Context.PlayerItems;
		// Builds new ItemCandidate objects, so the input candidates are not modified. Each
		// shortage is reduced by the number of generating entries for its item, and candidates
		// that reach zero are dropped.
		return candidates
			.Select(c => new ItemCandidate(){ Item=c.Item, ShortCount=Mathf.Max(c.ShortCount - playerItems.GetGeneratingItem(c.Item).Count(), 0)})
			.Where(c => c.ShortCount > 0);
	}

	public StreetContext Context {get; set; }

	public virtual int Id
	{
		get
		{
			// Reading Id before it is assigned throws rather than returning a default.
			if (!_id.HasValue) {
				throw new System.InvalidOperationException("Id not yet assigned.");
			}
			return _id.Value;
		}
		set { _id = value; }
	}

	public bool IdAssigned
	{
		get { return _id.HasValue; }
	}

	public player_jheons_status Status {
		get {
			return _status;
		}
		
		set {
			// Each setter raises PropertyChanged only when the value actually changes, so
			// assigning the same value is silent.
			if (value != _status) {
				_status = value;
				OnPropertyChanged("Status");
			}
		}
	}

	public player_jheons_won_type WonType {
		get {
			return _wonType;
		}
		
		set {
			if (value != _wonType) {
				_wonType = value;
				OnPropertyChanged("WonType");
			}
		}
	}

	public int WonItemId {
		get {
			return _wonItemId;
		}
		
		set {
			if (value != _wonItemId) {
				_wonItemId = value;
				OnPropertyChanged("WonItemId");
			}
		}
	}

	public int WonQuantity {
		get {
			return _wonQuantity;
		}
		
		set {
			if (value != _wonQuantity) {
				_wonQuantity = value;
				OnPropertyChanged("WonQuantity");
			}
		}
	}

	public DateTime HelpCompletedAt {
		get {
			return _helpCompletedAt;
		}
		
		set {
			if (value != _helpCompletedAt) {
				_helpCompletedAt = value;
				OnPropertyChanged("HelpCompletedAt");
			}
		}
	}

	
	public Item WonItem {
		get {
			// Only the id is stored, so the item is looked up again in Context.Items on every
			// read.
			if (Context == null) {
				throw new System.InvalidOperationException("Context not yet attached.");
			}
			return Context.Items.Get(WonItemId);
		}
		set {
			// The setter rejects null, so a null item result from DrawItemLots would throw here.
			if (value == null) {
				throw new System.ArgumentNullException("value");
			}
			WonItemId = value.Id;
		}
	}

	
	protected void OnPropertyChanged(string propName) {
		if (this.PropertyChanged != null) {
			this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
		}
	}
	/// <summary>
	/// Equality needs the exact type PlayerJheon, so subclasses never compare equal. It compares
	/// the six persisted fields and ignores Context and event subscribers.
	/// </summary>
	public override bool Equals(object obj)
	{
		if (obj == null) {
			return false;
		}
		if (System.Object.ReferenceEquals(this, obj)) {
			return true;
		}
		if (obj.GetType() != typeof(PlayerJheon)) {
			return false;
		}

		PlayerJheon playerJheonObj = (PlayerJheon)obj;
		return _id == playerJheonObj._id &&
			this._status == playerJheonObj._status &&
			this._wonType == playerJheonObj._wonType &&
			this._wonItemId == playerJheonObj._wonItemId &&
			this._wonQuantity == playerJheonObj._wonQuantity &&
			this._helpCompletedAt == playerJheonObj._helpCompletedAt;
	}

	public override int GetHashCode()
	{
		// XOR over the same six fields keeps the hash consistent with Equals.
		return this._id.GetHashCode() ^
			this._status.GetHashCode() ^
			this._wonType.GetHashCode() ^
			this._wonItemId.GetHashCode() ^
			this._wonQuantity.GetHashCode() ^
			this._helpCompletedAt.GetHashCode();
	}

	
	public override string ToString()
	{
		return string.Format("[PlayerJheon:  " + 
			"_id={0}, " +
			"_status={1}, " +
			"_wonType={2}, " +
			"_wonItemId={3}, " +
			"_wonQuantity={4}, " +
			"_helpCompletedAt={5}" +
			"]",
			_id,
			_status,
			_wonType,
			_wonItemId,
			_wonQuantity,
			_helpCompletedAt);
	}

	class MappedFieldAccessorProvider : TallaZa.Data.SQLite.IMappedFieldAccessorProvider
	{
		public System.Func<System.Object, System.Object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			// Each known field name maps to a getter delegate; any other name throws
			// NotSupportedException.
			switch (propOrFieldInfo.Name) {
			case "_id":
				return obj => ((PlayerJheon)obj)._id;
			case "_status":
				return obj => ((PlayerJheon)obj)._status;
			case "_wonType":
				return obj => ((PlayerJheon)obj)._wonType;
			case "_wonItemId":
				return obj => ((PlayerJheon)obj)._wonItemId;
			case "_wonQuantity":
				return obj => ((PlayerJheon)obj)._wonQuantity;
			case "_helpCompletedAt":
				return obj => ((PlayerJheon)obj)._helpCompletedAt;
			}
			throw new System.NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}

		public System.Action<System.Object, System.Object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			// Each value must box its exact type: int for the id, the enums and the counts, and
			// DateTime for the time. Unboxing any other type throws InvalidCastException.
			switch (propOrFieldInfo.Name) {
			case "_id":
				return (obj, val) => ((PlayerJheon)obj)._id = (int)val;
			case "_status":
				// The enums arrive as boxed ints and are cast back to their enum types.
				return (obj, val) => ((PlayerJheon)obj)._status = (player_jheons_status)(int)val;
			case "_wonType":
				return (obj, val) => ((PlayerJheon)obj)._wonType = (player_jheons_won_type)(int)val;
			case "_wonItemId":
				return (obj, val) => ((PlayerJheon)obj)._wonItemId = (int)val;
			case "_wonQuantity":
				return (obj, val) => ((PlayerJheon)obj)._wonQuantity = (int)val;
			case "_helpCompletedAt":
				return (obj, val) => ((PlayerJheon)obj)._helpCompletedAt = (System.DateTime)val;
			}
			throw new System.NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}
	}
}
