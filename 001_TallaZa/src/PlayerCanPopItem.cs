/*
 * Maps one row of the player_can_pop_item table to a tappable field item and runs its life cycle.
 * The nested accessor provider lets the data layer read and write the mapped fields directly, so
 * loading raises no PropertyChanged, while the public properties raise it on each real change.
 * Collect, the auto-collection range handlers and the IsSpawned check move Status between Spawn
 * and Dead and stamp GatherTime when they kill the item. Non-one-time items are then rerolled by
 * RebornAsNewItem, and they revive once NextSpawnTime has passed and nothing blocks their section.
 * Context must be attached first, because master data, buildings and auto-collectors are looked up
 * through it.
 */
using System;

using UnityEngine;

using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using TallaZa.Data;
using TallaZa.Data.SQLite;

[Table("player_can_pop_item", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(PlayerCanPopItem.MappedFieldAccessorProvider))]
public class PlayerCanPopItem : INotifyPropertyChanged, IIdAssignableEntity, IHasContext<StreetContext>
{

	/// <summary>
	/// Gives the data layer one delegate per mapped field name, which reads or writes the backing
	/// field of a boxed PlayerCanPopItem. A null name, or a name that is not mapped, ends in
	/// NotSupportedException.
	/// </summary>
	private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
	{
		/// <summary>
		/// Map from field name to switch index for the getters. It is filled with all nine mapped
		/// fields on the first lookup and reused by later calls.
		/// </summary>
		private static Dictionary<string, int> getFuncFieldIndexes;

		/// <summary>
		/// Same nine-entry map for the setters, built separately on the first GetSetFunc call.
		/// </summary>
		private static Dictionary<string, int> setFuncFieldIndexes;

		public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			string name = propOrFieldInfo.Name;
			if (name != null)
			{
				int index;
				if (PlayerCanPopItem.MappedFieldAccessorProvider.getFuncFieldIndexes == null)
				{
					Dictionary<string, int> dictionary;
					if ((dictionary = PlayerCanPopItem.MappedFieldAccessorProvider.getFuncFieldIndexes) == null)
					{
						dictionary = new Dictionary<string, int>(9);
						dictionary.Add("_id", 0);
						dictionary.Add("_itemId", 1);
						dictionary.Add("_sectionNum", 2);
						dictionary.Add("_sceneId", 3);
						dictionary.Add("_gatherTime", 4);
						dictionary.Add("_status", 5);
						dictionary.Add("_canTapNum", 6);
						dictionary.Add("_created", 7);
						dictionary.Add("_modified", 8);
						PlayerCanPopItem.MappedFieldAccessorProvider.getFuncFieldIndexes = dictionary;
					}
				}

				// Names that are not in the map fall through to the exception below.
				if (PlayerCanPopItem.MappedFieldAccessorProvider.getFuncFieldIndexes.TryGetValue(name, out index))
				{
					switch (index)
					{
						case 0:
							return (object obj) => ((PlayerCanPopItem)obj)._id;
						case 1:
							return (object obj) => ((PlayerCanPopItem)obj)._itemId;
						case 2:
							return (object obj) => ((PlayerCanPopItem)obj)._sectionNum;
						case 3:
							return (object obj) => ((PlayerCanPopItem)obj)._sceneId;
						case 4:
							return (object obj) => ((PlayerCanPopItem)obj)._gatherTime;
						case 5:
							return (object obj) => ((PlayerCanPopItem)obj)._status;
						case 6:
							return (object obj) => ((PlayerCanPopItem)obj)._canTapNum;
						case 7:
							return (object obj) => ((PlayerCanPopItem)obj)._created;
						case 8:
							return (object obj) => ((PlayerCanPopItem)obj)._modified;
					}
				}
			}

			throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}

		/// <summary>
		/// The setters expect val boxed as an int for the integer and enum columns, and as a
		/// DateTime? for the time columns. The two enum fields are converted from that int.
		/// </summary>
		public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			string name = propOrFieldInfo.Name;
			if (name != null)
			{
				int index;
				if (PlayerCanPopItem.MappedFieldAccessorProvider.setFuncFieldIndexes == null)
				{
					Dictionary<string, int> dictionary;
					if ((dictionary = PlayerCanPopItem.MappedFieldAccessorProvider.setFuncFieldIndexes) == null)
					{
						dictionary = new Dictionary<string, int>(9);
						dictionary.Add("_id", 0);
						dictionary.Add("_itemId", 1);
						dictionary.Add("_sectionNum", 2);
						dictionary.Add("_sceneId", 3);
						dictionary.Add("_gatherTime", 4);
						dictionary.Add("_status", 5);
						dictionary.Add("_canTapNum", 6);
						dictionary.Add("_created", 7);
						dictionary.Add("_modified", 8);
						PlayerCanPopItem.MappedFieldAccessorProvider.setFuncFieldIndexes = dictionary;
					}
				}

				if (PlayerCanPopItem.MappedFieldAccessorProvider.setFuncFieldIndexes.TryGetValue(name, out index))
				{
					switch (index)
					{
						case 0:
							return delegate (object obj, object val)
							{
								((PlayerCanPopItem)obj)._id = (int)val;
							};
						case 1:
							return delegate (object obj, object val)
							{
								((PlayerCanPopItem)obj)._itemId = (int)val;
							};
						case 2:
							return delegate (object obj, object val)
							{
								((PlayerCanPopItem)obj)._sectionNum = (int)val;
							};
						case 3:
							return delegate (object obj, object val)
							{
								((PlayerCanPopItem)obj)._sceneId = (scenes_id)((int)val);
							};
						case 4:
							return delegate (object obj, object val)
							{
								((PlayerCanPopItem)obj)._gatherTime = (DateTime?)val;
							};
						case 5:
							return delegate (object obj, object val)
							{
								((PlayerCanPopItem)obj)._status = (player_can_pop_item_status)((int)val);
							};
						case 6:
							return delegate (object obj, object val)
							{
								((PlayerCanPopItem)obj)._canTapNum = (int)val;
							};
						case 7:
							return delegate (object obj, object val)
							{
								((PlayerCanPopItem)obj)._created = (DateTime?)val;
							};
						case 8:
							return delegate (object obj, object val)
							{
								((PlayerCanPopItem)obj)._modified = (DateTime?)val;
							};
					}
				}
			}

			throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}
	}

	/// <summary>
	/// Kind of field animation that GetAnimationType reports. It is None only when there is no
	/// master data; otherwise it depends on whether the master item has a sprite.
	/// </summary>
	public enum AnimationType
	{
		None,
		NGUISpriteWithDefaultMotion,
		SsAnimation
	}

	/// <summary>
	/// Null until the row is inserted. Id throws while it is null, and IdAssigned reports whether
	/// it is set.
	/// </summary>
	[PrimaryKey]
	[Column("id")]
	protected int? _id;

	[Column("item_id")]
	protected int _itemId;

	[Column("section_num")]
	protected int _sectionNum;

	[Column("scene_id")]
	protected scenes_id _sceneId;

	/// <summary>
	/// Time the item last died. NextSpawnTime counts the respawn wait from here.
	/// </summary>
	[Column("gather_time")]
	protected DateTime? _gatherTime;

	[Column("status")]
	protected player_can_pop_item_status _status;

	/// <summary>
	/// Taps left before the item dies. Collect and FixIntegrityIfNeed keep it between 0 and
	/// MaxTapNum.
	/// </summary>
	[Column("can_tap_num")]
	protected int _canTapNum;

	[Column("created")]
	protected DateTime? _created;

	[Column("modified")]
	protected DateTime? _modified;

	private PropertyChangedEventHandler propertyChanged;

	/// <summary>
	/// Subscribers receive true from OnAutoCollectionRangeEnter only when that call itself moved
	/// the item from Spawn to Dead.
	/// </summary>
	private Action<bool> autoCollectionRangeEntered;

	/// <summary>
	/// Must be set before MasterData, the blocking checks or any status change are used, because
	/// all of them look things up through it.
	/// </summary>
	public StreetContext Context
	{
		get;
		set;
	}

	/// <summary>
	/// 一意なID. INSERT時に自動採番される.
	/// </summary>
	public virtual int Id
	{
		get
		{
			if (!this._id.HasValue)
			{
				throw new InvalidOperationException("Id not yet assigned.");
			}
			return this._id.Value;
		}
		set
		{
			this._id = value;
		}
	}

	public bool IdAssigned
	{
		get
		{
			return this._id.HasValue;
		}
	}

	/// <summary>
	/// The setters here are private and raise PropertyChanged only when the value actually changes,
	/// so assigning the same value is silent.
	/// </summary>
	public int ItemId
	{
		get
		{
			return this._itemId;
		}
		private set
		{
			if (value != this._itemId)
			{
				this._itemId = value;
				this.OnPropertyChanged("ItemId");
			}
		}
	}

	public int SectionNum
	{
		get
		{
			return this._sectionNum;
		}
		private set
		{
			if (value != this._sectionNum)
			{
				this._sectionNum = value;
				this.OnPropertyChanged("SectionNum");
			}
		}
	}

	public scenes_id SceneId
	{
		get
		{
			return this._sceneId;
		}
		private set
		{
			if (value != this._sceneId)
			{
				this._sceneId = value;
				this.OnPropertyChanged("SceneId");
			}
		}
	}

	public DateTime? GatherTime
	{
		get
		{
			return this._gatherTime;
		}
		// A nullable time counts as changed when either the value or HasValue differs. Going from
		// null to DateTime.MinValue gives equal GetValueOrDefault results but different HasValue,
		// so the event still fires.
		private set
		{
			DateTime? gatherTime = value;
			DateTime? dateTime = this._gatherTime;
			if ((gatherTime.GetValueOrDefault() == dateTime.GetValueOrDefault() ? gatherTime.HasValue == dateTime.HasValue : false) ? false : true)
			{
				this._gatherTime = value;
				this.OnPropertyChanged("GatherTime");
			}
		}
	}

	public player_can_pop_item_status Status
	{
		get
		{
			return this._status;
		}
		private set
		{
			if (value != this._status)
			{
				this._status = value;
				this.OnPropertyChanged("Status");
			}
		}
	}

	/// <summary>
	/// The only mapped value with a public setter. FixIntegrityIfNeed, Collect, UpdateStatus and
	/// RebornAsNewItem all write it.
	/// </summary>
	public int CanTapNum
	{
		get
		{
			return this._canTapNum;
		}
		set
		{
			if (value != this._canTapNum)
			{
				this._canTapNum = value;
				this.OnPropertyChanged("CanTapNum");
			}
		}
	}

	public DateTime? Created
	{
		get
		{
			return this._created;
		}
		private set
		{
			DateTime? created = value;
			DateTime? dateTime = this._created;
			if ((created.GetValueOrDefault() == dateTime.GetValueOrDefault() ? created.HasValue == dateTime.HasValue : false) ? false : true)
			{
				this._created = value;
				this.OnPropertyChanged("Created");
			}
		}
	}

	public DateTime? Modified
	{
		get
		{
			return this._modified;
		}
		private set
		{
			DateTime? modified = value;
			DateTime? dateTime = this._modified;
			if ((modified.GetValueOrDefault() == dateTime.GetValueOrDefault() ? modified.HasValue == dateTime.HasValue : false) ? false : true)
			{
				this._modified = value;
				this.OnPropertyChanged("Modified");
			}
		}
	}

	/// <summary>
	/// Copies the handler to a local before the null check, so an unsubscribe between the check and
	/// the call cannot leave a null delegate to invoke.
	/// </summary>
	protected void OnPropertyChanged(string propName)
	{
		PropertyChangedEventHandler propertyChangedEventHandler = this.propertyChanged;
		if (propertyChangedEventHandler != null)
		{
			propertyChangedEventHandler(this, new PropertyChangedEventArgs(propName));
		}
	}

    /// <summary>
    /// The synchronized accessors lock on the instance while combining delegates, so concurrent
    /// subscriptions do not lose handlers.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged
    {
        [MethodImpl(MethodImplOptions.Synchronized)]
        add { propertyChanged += value; }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove { propertyChanged -= value; }
    }

    public event Action<bool> AutoCollectionRangeEntered
    {
        [MethodImpl(MethodImplOptions.Synchronized)]
        add { autoCollectionRangeEntered += value; }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove { autoCollectionRangeEntered -= value; }
    }

	/// <summary>
	/// Requires the exact runtime type, so a subclass instance never compares equal. Two items with
	/// unassigned ids are equal if every other mapped field matches.
	/// </summary>
	public override bool Equals(object obj)
	{
		if (obj == null)
		{
			return false;
		}
		if (object.ReferenceEquals(this, obj))
		{
			return true;
		}
		if (obj.GetType() != typeof(PlayerCanPopItem))
		{
			return false;
		}
		PlayerCanPopItem playerCanPopItem = (PlayerCanPopItem)obj;
		int? id = this._id;
		int valueOrDefault = id.GetValueOrDefault();
		int? id2 = playerCanPopItem._id;
		return valueOrDefault == id2.GetValueOrDefault() && id.HasValue == id2.HasValue && this._itemId == playerCanPopItem._itemId && this._sectionNum == playerCanPopItem._sectionNum && this._sceneId == playerCanPopItem._sceneId && this._gatherTime == playerCanPopItem._gatherTime && this._status == playerCanPopItem._status && this._canTapNum == playerCanPopItem._canTapNum && this._created == playerCanPopItem._created && this._modified == playerCanPopItem._modified;
	}

	/// <summary>
	/// XOR of the same nine fields that Equals compares, so equal items hash alike. The hash
	/// changes whenever a field changes, including when Id is assigned, and a null nullable
	/// contributes 0.
	/// </summary>
	public override int GetHashCode()
	{
		return (((((((this._id.GetHashCode() ^ this._itemId.GetHashCode()) ^ this._sectionNum.GetHashCode()) ^ this._sceneId.GetHashCode()) ^ this._gatherTime.GetHashCode()) ^ this._status.GetHashCode()) ^ this._canTapNum.GetHashCode()) ^ this._created.GetHashCode()) ^ this._modified.GetHashCode();
	}

	public override string ToString()
	{
		return string.Format("[PlayerCanPopItem:  _id={0}, _itemId={1}, _sectionNum={2}, _sceneId={3}, _gatherTime={4}, _status={5}, _canTapNum={6}, _created={7}, _modified={8}]", new object[]
		{
			this._id,
			this._itemId,
			this._sectionNum,
			this._sceneId,
			this._gatherTime,
			this._status,
			this._canTapNum,
			this._created,
			this._modified
		});
	}

	public PlayerCanPopItem()
	{
	}

	/// <summary>
	/// Validates the master item, then sets the item, section, scene, Spawn status and creation
	/// time through the property setters. CanTapNum keeps its default of 0 and Id stays unassigned.
	/// </summary>
	public PlayerCanPopItem(Item masterData, int sectionNum, scenes_id sceneId)
	{
		if (masterData == null)
		{
			throw new ArgumentNullException("masterData");
		}
		if (!masterData.IsCanPopItem)
		{
			throw new ArgumentException("master item must be for can pop item.");
		}
		this.ItemId = masterData.Id;
		this.SectionNum = sectionNum;
		this.SceneId = sceneId;
		this.Status = player_can_pop_item_status.Spawn;
		this.Created = LSDateTime.JapanNow;
	}

	/// <summary>
	/// Reading this runs UpdateStatus first, so a plain check can kill a blocked item or revive a
	/// dead one, and either change raises PropertyChanged.
	/// </summary>
	public bool IsSpawned
	{
		get
		{
			this.UpdateStatus();
			return this.Status == player_can_pop_item_status.Spawn;
		}
	}

	/// <summary>
	/// These two ids get their master data from CanPopItemManager instead of Context.Items, and
	/// they are never reborn or revived.
	/// </summary>
	public bool IsOneTimeItem
	{
		get
		{
			return this.ItemId == 100000 || this.ItemId == 100001;
		}
	}

	/// <summary>
	/// GatherTime plus the master's WaitTime in seconds, or 120 seconds when WaitTime is unset. For
	/// example, an item gathered at 12:00:00 with no WaitTime respawns at 12:02:00. An item that
	/// was never gathered returns DateTime.MinValue, which any current time has already passed.
	/// </summary>
	public DateTime NextSpawnTime
	{
		get
		{
			if (this.GatherTime == null)
			{
				return DateTime.MinValue;
			}
			int value = (this.MasterData.WaitTime == null) ? 120 : this.MasterData.WaitTime.Value;
			return this.GatherTime.Value.AddSeconds((double)value);
		}
	}

	/// <summary>
	/// Throws when Context is missing, even for the special ids. Setting it stores only the item's
	/// Id.
	/// </summary>
	public Item MasterData
	{
		get
		{
			if (this.Context == null)
			{
				throw new InvalidOperationException("Context not yet attached.");
			}
			if (this.ItemId == 100000)
			{
				return CanPopItemManager.SpecialBigStoneData;
			}
			if (this.ItemId == 100001)
			{
				return CanPopItemManager.SpecialSmallStoneData;
			}
			return this.Context.Items.Get(this.ItemId);
		}
		private set
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}
			this.ItemId = value.Id;
		}
	}

	/// <summary>
	/// Item the player receives for each tap, named by the master's FieldItemId. Throws when that
	/// id is missing.
	/// </summary>
	public Item CollectedItem
	{
		get
		{
			if (this.Context == null)
			{
				throw new InvalidOperationException("Context not yet attached.");
			}
			if (this.MasterData.FieldItemId == null)
			{
				throw new InvalidOperationException("collected item id not specified.");
			}
			return this.Context.Items.Get(this.MasterData.FieldItemId.Value);
		}
	}

	/// <summary>
	/// Taps already made in this life. For example, with MaxTapNum 5 and CanTapNum 3 it is 2.
	/// </summary>
	public int CurrentTapCount
	{
		get
		{
			return this.MaxTapNum - this.CanTapNum;
		}
	}

	public int MaxTapNum
	{
		get
		{
			return this.MasterData.CanPopItemMaxTapNum;
		}
	}

	/// <summary>
	/// 「建造物あり」・「自動回収機設置済み」どちらかである場合にtrueを返します。
	/// </summary>
	public bool IsSpawnBlocked
	{
		get
		{
			return this.IsBlockedByBuilding || this.IsBlockedByAutoCollector;
		}
	}

	/// <summary>
	/// 建造物が設置されている場合にtrueを返します。
	/// </summary>
	public bool IsBlockedByBuilding
	{
		get
		{
			return this.Context.PlayerBuildings.GetPlayerBuildingAt(this.SectionNum, this.SceneId, BuildingLaneType.Building, true, true) != null;
		}
	}

	/// <summary>
	/// 自動回収機が設置されている場合にtrueを返します。
	/// </summary>
	public bool IsBlockedByAutoCollector
	{
		get
		{
			return this.Context.PlayerItemAutoCollections.IsBlockingItemSpawnAt(this.SceneId, this.SectionNum);
		}
	}

	/// <summary>
	/// 自然復活しなければならないが、生存状態でなかった場合は無条件復活。
	/// </summary>
	public void FixIntegrityIfNeed()
	{
		// A non-one-time item stuck at zero taps is rerolled with full taps. Otherwise taps above
		// the maximum are clamped, so 7 with MaxTapNum 5 becomes 5. A one-time item at zero is
		// left as it is.
		if (this.CanTapNum == 0 && !this.IsOneTimeItem)
		{
			this.RebornAsNewItem();
			return;
		}
		if (this.CanTapNum > this.MaxTapNum)
		{
			this.CanTapNum = this.MaxTapNum;
		}
	}

	/// <summary>
	/// 採集します。
	/// </summary>
	public void Collect()
	{
		// IsSpawned refreshes the status first, so a section that has just been blocked by a
		// building or auto-collector makes this throw.
		if (!this.IsSpawned)
		{
			throw new InvalidOperationException("cannot collect before spawned.");
		}
		// A spawned item with no taps left yields nothing, but it still goes through the death
		// step below.
		if (this.CanTapNum >= 1)
		{
			this.CanTapNum--;
			Context.PlayerItems.IncrementItem(CollectedItem, 1);
		}
		// On the last tap the item dies with GatherTime set to now. A non-one-time item is
		// rerolled at once to a new master with full taps, but it stays Dead until UpdateStatus
		// revives it after NextSpawnTime.
		if (this.CanTapNum <= 0)
		{
			this.GatherTime = LSDateTime.JapanNow;
			this.Status = player_can_pop_item_status.Dead;
			if (!this.IsOneTimeItem)
			{
				this.RebornAsNewItem();
			}
		}
	}

	/// <summary>
	/// 自動回収の範囲に侵入した
	/// </summary>
	internal void OnAutoCollectionRangeEnter()
	{
		// Only an item in Spawn is killed. A Dead item keeps its earlier GatherTime, and
		// subscribers receive false.
		bool killed = false;
		if (this.Status == player_can_pop_item_status.Spawn)
		{
			this.Status = player_can_pop_item_status.Dead;
			this.GatherTime = LSDateTime.JapanNow;
			killed = true;
		}
		if (this.autoCollectionRangeEntered != null)
		{
			this.autoCollectionRangeEntered(killed);
		}
	}

	/// <summary>
	/// 自動回収の範囲から出た
	/// </summary>
	internal void OnAutoCollectionRangeExit()
	{
		this.OnAutoCollectionRangeExit(LSDateTime.JapanNow);
	}

	/// <summary>
	/// 自動回収の範囲から出た
	/// </summary>
	/// <param name='exitTime'>Exit time.</param>
	internal void OnAutoCollectionRangeExit(DateTime exitTime)
	{
		// Marks the item Dead at exitTime and rerolls it, so the respawn waits the full wait time
		// counted from the exit. One-time items are left untouched.
		if (!this.IsOneTimeItem)
		{
			this.Status = player_can_pop_item_status.Dead;
			this.GatherTime = exitTime;
			this.RebornAsNewItem();
		}
	}

	/// <summary>
	/// Chooses the sprite path when the master item has a Sprite, and SsAnimation otherwise. Like
	/// MasterData, it needs Context.
	/// </summary>
	public PlayerCanPopItem.AnimationType GetAnimationType()
	{
		if (this.MasterData == null)
		{
			return PlayerCanPopItem.AnimationType.None;
		}
		return ((!(this.MasterData.Sprite != null)) ? PlayerCanPopItem.AnimationType.SsAnimation : PlayerCanPopItem.AnimationType.NGUISpriteWithDefaultMotion);
	}

	/// <summary>
	/// Resolves the master through LSGameManager.GameContext rather than Context, so it works
	/// without an attached context. Returns null when the id resolves to no item.
	/// </summary>
	public CanPopItemAnimationContainer LoadAnimationContainer(int tapCount)
	{
		Item item = null;
		if (this.ItemId == 100000)
		{
			item = CanPopItemManager.SpecialBigStoneData;
		}
		else if (this.ItemId == 100001)
		{
			item = CanPopItemManager.SpecialSmallStoneData;
		}
		else
		{
			item = LSGameManager.GameContext.Items.Get(this.ItemId);
		}
		if (item == null)
		{
			return null;
		}
		return item.LoadFieldAnimationContainer(tapCount);
	}

	/// <summary>
	/// The order matters: MasterData must change first so that CanTapNum is filled from the new
	/// item's maximum. The new item is drawn by probability from the scene's can-pop items.
	/// </summary>
	private void RebornAsNewItem()
	{
		this.MasterData = CanPopItemManager.GetItemSelectedByProbability(this.Context.Items.GetCanPopItems(this.SceneId, false));
		this.CanTapNum = this.MaxTapNum;
	}

	/// <summary>
	/// An item in Spawn dies as soon as its section is blocked, and dying here leaves GatherTime as
	/// it was. A Dead non-one-time item revives with full taps once the current time reaches
	/// NextSpawnTime and the section is free.
	/// </summary>
	private void UpdateStatus()
	{
		if (this.Status == player_can_pop_item_status.Spawn)
		{
			if (this.IsSpawnBlocked)
			{
				this.Status = player_can_pop_item_status.Dead;
				return;
			}
		}
		else if (this.Status == player_can_pop_item_status.Dead && !this.IsOneTimeItem && LSDateTime.JapanNow >= this.NextSpawnTime && !this.IsSpawnBlocked)
		{
			this.Status = player_can_pop_item_status.Spawn;
			this.CanTapNum = this.MaxTapNum;
		}
	}
}
