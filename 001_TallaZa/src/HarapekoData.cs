/*
 * Holds one row of the "harapekos" SQLite table, keeping each column in a protected field that the
 * nested accessor provider reads and writes by field name. Public properties wrap those fields:
 * some convert the stored value, and some turn stored ids into objects through the attached
 * Context or the global LSGameManager.GameContext. Four feed slots, each spread over three
 * nullable columns, are packed into and unpacked from FeedItem objects. Context must be attached
 * before any lookup that uses it, and the asset description is loaded from the asset bundle once
 * and then cached. Equality, hashing and ToString use only the mapped fields.
 */
using System;
using System.Collections.Generic;
using TallaZa.Data;
using TallaZa.Data.SQLite;
using UnityEngine;


[Table("harapekos", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(HarapekoData.MappedFieldAccessorProvider))]
public class HarapekoData : IAssetBundleRequirer, IEntity, IIdAssignableEntity, IHasContext<GameContext>
{
	/// <summary>
	/// Has no Column attribute, so it is not mapped, not compared in Equals and not part of the
	/// hash; it is filled lazily by AssetDescription.
	/// </summary>
	private HarapekoAssetDescription cachedAssetDesc;

	[PrimaryKey]
	[Column("id")]
	protected int? _id;
	[Column("harapeko_series_id")]
	protected int _harapekoSeriesId;
	[Column("asset_bundle_id")]
	protected int _assetBundleId;
	[Column("appearance_weight")]
	protected int _appearanceWeight;
	[Column("words_start")]
	protected string _wordsStart;
	[Column("feed_item_id1")]
	protected int? _feedItemId1;
	[Column("feed_item_quantity1")]
	protected int? _feedItemQuantity1;
	[Column("feed_exchange_item_quantity1")]
	protected int? _feedExchangeItemQuantity1;
	[Column("feed_item_id2")]
	protected int? _feedItemId2;
	[Column("feed_item_quantity2")]
	protected int? _feedItemQuantity2;
	[Column("feed_exchange_item_quantity2")]
	protected int? _feedExchangeItemQuantity2;
	[Column("feed_item_id3")]
	protected int? _feedItemId3;
	[Column("feed_item_quantity3")]
	protected int? _feedItemQuantity3;
	[Column("feed_exchange_item_quantity3")]
	protected int? _feedExchangeItemQuantity3;
	[Column("feed_item_id4")]
	protected int? _feedItemId4;
	[Column("feed_item_quantity4")]
	protected int? _feedItemQuantity4;
	[Column("feed_exchange_item_quantity4")]
	protected int? _feedExchangeItemQuantity4;
	[Column("name")]
	protected string _name;
	[Column("appearance_message")]
	protected string _appearanceMessage;

	/// <summary>
	/// Selects which animation LoadAnimation asks the cached asset description for.
	/// </summary>
	public enum AnimationType
	{
		Walk	, // ハラペコ歩き
		Run		,
		Down1	, // 空腹で倒れる初段
		Down2	, // 空腹で倒れる連弾
		Down3	, // 空腹で倒れる終わり
		Happy	, // ハラペコ起きる
		GetUp	,
	}

	/// <summary>
	/// One feed slot as a detached value; it keeps only the item id, so it does not change this
	/// record's columns until it is written back through SetFeedItem or FeedItems.
	/// </summary>
	public class FeedItem {
		/// <summary>
		/// Resolves the id through the global game context and then stores the found item's Id, so
		/// an id the lookup cannot resolve to an item ends up as ItemId 0.
		/// </summary>
		public FeedItem(items_id itemId, int quantity, int exchangeItemQuantity) :
		this(LSGameManager.GameContext.Items.Get(itemId), quantity, exchangeItemQuantity) {
		}

		public FeedItem(Item item, int quantity, int exchangeItemQuantity) {
			this.Item = item;
			this.Quantity = quantity;
			this.ExchangeItemQuantity = exchangeItemQuantity;
		}

		/// <summary>
		/// Looks the item up again on every read, using the global game context rather than any
		/// record's Context.
		/// </summary>
		public Item Item {
			get {
				return LSGameManager.GameContext.Items.Get(ItemId);
			}
			set {
				// A null item is stored as id 0.
				ItemId = value != null ? value.Id : 0;
			}
		}

		public int ItemId { get; set; }
		public int Quantity { get; set; }
		public int ExchangeItemQuantity { get; set; }
	}

	
	[TallaZa.CodeGenerator.ProtectFromCodeGenerator]
	public string Name {
		// 名前が無い場合は「ハラペコ」と表示する
		get { return string.IsNullOrEmpty(_name) ? Localization.instance.Get("Common_Pekota") : _name; }
		set { _name = value; }
	}

	public AssetBundleData AssetBundleData {
		// Uses Context without a null check, so Context must be attached before this is read.
		get { return Context.AssetBundleData.Get(AssetBundleId); }
		set {
			if (value == null) throw new ArgumentNullException("value");
			AssetBundleId = value.Id;
		}
	}

	public HarapekoAssetDescription AssetDescription {
		get {
			// Only a successful load is cached; while the bundle data or its reference is missing,
			// null is returned and the load is tried again on the next read.
			if (cachedAssetDesc == null) {
				var bundleData = this.AssetBundleData;
				if (bundleData == null) return null;

				var ms9Ref = bundleData.AssetBundleRef;
				if (ms9Ref == null) return null;

				// The cache is not cleared when AssetBundleId changes later, so the description
				// first loaded keeps being returned.
				cachedAssetDesc = HarapekoAssetDescription.CreateFromAssetBundle(ms9Ref);
			}

			return cachedAssetDesc;
		}
	}

	/// <summary>
	/// The column stores hundredths as an integer: setting 1.5f stores 150, and reading 150 gives
	/// 150 / 100.0f = 1.5f.
	/// </summary>
	[TallaZa.CodeGenerator.ProtectFromCodeGenerator]
	public float AppearanceWeight {
		get { return _appearanceWeight / 100.0f; }
		// The cast truncates toward zero, so any precision below one hundredth is dropped, for
		// example 0.257f stores 25.
		set { _appearanceWeight = (int)(value * 100); }
	}

	/// <summary>
	/// Reading yields only the filled slots in order 0 to 3; writing packs the given items into
	/// slots from 0 up and clears the rest. If only slots 0 and 3 are filled, reading gives two
	/// items and writing them back puts the second one into slot 1 and clears slots 2 and 3.
	/// </summary>
	public IEnumerable<FeedItem> FeedItems {
		get {
			for (int i=0; i<4; ++i) {
				FeedItem feedItem = GetFeedItem(i);
				if (feedItem != null) yield return feedItem;
			}
		}
		set {
			int idx = 0;
			if (value != null) {
				foreach (var feedItem in value) {
					// Items beyond the fourth reach SetFeedItem with an index of 4 or more, which
					// only logs a warning, so they are dropped.
					SetFeedItem(idx++, feedItem);
				}
			}
			for (; idx < 4; ++idx) {
				SetFeedItem(idx, null);
			}
		}
	}

	/// <summary>
	/// Reads HarapekoSeries, so it throws InvalidOperationException when Context is not attached.
	/// </summary>
	public Item ExchangeItem {
		get {
			// 交換アイテムは、ハラペコシリーズで固定する
			if (this.HarapekoSeries == null)
				return null;
			
			return this.HarapekoSeries.ExchangeRewardItem;
		}
	}
	/// <summary>
	/// Returns a new FeedItem built from slot idx (0 to 3), or null when the index is out of range
	/// or any of the slot's three columns is null.
	/// </summary>
	public FeedItem GetFeedItem(int idx) {
		int? itemId;
		int? itemQuantity;
		int? exchangeItemQuantity;
		switch (idx) {
		case 0: itemId = FeedItemId1; itemQuantity = FeedItemQuantity1; exchangeItemQuantity = FeedExchangeItemQuantity1; break;
		case 1: itemId = FeedItemId2; itemQuantity = FeedItemQuantity2; exchangeItemQuantity = FeedExchangeItemQuantity2; break;
		case 2: itemId = FeedItemId3; itemQuantity = FeedItemQuantity3; exchangeItemQuantity = FeedExchangeItemQuantity3; break;
		case 3: itemId = FeedItemId4; itemQuantity = FeedItemQuantity4; exchangeItemQuantity = FeedExchangeItemQuantity4; break;
		default:
			Debug.LogWarning("idx must be 0 <= idx <= 3"); 
			return null;
		}
		
		// A slot counts as filled only when all three columns have values; a partly filled slot
		// reads as empty.
		if (itemId == null || itemQuantity == null || exchangeItemQuantity == null) 
			return null;
		

		// Uses the global game context, not this record's Context, to resolve the item.
		var item = LSGameManager.GameContext.Items.Get(itemId.Value);
		return new FeedItem(item, itemQuantity.Value, exchangeItemQuantity.Value);
	}
	
	/// <summary>
	/// Writes one slot's three columns together; passing null clears all three, so the slot reads
	/// back as empty.
	/// </summary>
	public void SetFeedItem(int idx, FeedItem feedItem) {
		int? itemId;
		int? itemQuantity;
		int? exchangeItemQuantity;
		if (feedItem != null) {
			itemId = feedItem.ItemId;
			itemQuantity = feedItem.Quantity;
			exchangeItemQuantity = feedItem.ExchangeItemQuantity;
		} else {
			itemId = null;
			itemQuantity = null;
			exchangeItemQuantity = null;
		}

		switch (idx) {
		case 0: FeedItemId1 = itemId; FeedItemQuantity1 = itemQuantity; FeedExchangeItemQuantity1 = exchangeItemQuantity; break;
		case 1: FeedItemId2 = itemId; FeedItemQuantity2 = itemQuantity; FeedExchangeItemQuantity2 = exchangeItemQuantity; break;
		case 2: FeedItemId3 = itemId; FeedItemQuantity3 = itemQuantity; FeedExchangeItemQuantity3 = exchangeItemQuantity; break;
		case 3: FeedItemId4 = itemId; FeedItemQuantity4 = itemQuantity; FeedExchangeItemQuantity4 = exchangeItemQuantity; break;
		default:
			Debug.LogWarning("idx must be 0 <= idx <= 3"); 
			break;
		}
	}

	/// <summary>
	/// Returns null when the asset description cannot be loaded; otherwise the description picks
	/// the animation.
	/// </summary>
	public SsAnimation LoadAnimation(AnimationType animType) {
		var harapekoAssetDesc = AssetDescription;
		if (harapekoAssetDesc == null) return null;
		return harapekoAssetDesc.GetAnimation(animType);
	}

	/// <summary>
	/// Yields nothing or one bundle, and looks the bundle up twice through Context.
	/// </summary>
	public IEnumerable<AssetBundleData> GetAssetBundleRequirements() {
		if (this.AssetBundleData != null) yield return this.AssetBundleData;
	}

	public GameContext Context { get; set; }

	/// <summary>
	/// Throws until an id has been set, either here or by the mapper through the "_id" accessor;
	/// IdAssigned lets callers check first.
	/// </summary>
	public virtual int Id {
		get {
			if (!_id.HasValue) throw new InvalidOperationException("Id not yet assigned.");
			return _id.Value;
		}
		set { _id = value; }
	}

	public bool IdAssigned {
		get { return _id.HasValue; }
	}

	public int HarapekoSeriesId {
		get { return _harapekoSeriesId; }
		set { _harapekoSeriesId = value; }
	}

	public int AssetBundleId {
		get { return _assetBundleId; }
		set { _assetBundleId = value; }
	}

	public string WordsStart {
		get { return _wordsStart; }
		set { _wordsStart = value; }
	}

	public int? FeedItemId1 {
		get { return _feedItemId1; }
		set { _feedItemId1 = value; }
	}

	public int? FeedItemQuantity1 {
		get { return _feedItemQuantity1; }
		set { _feedItemQuantity1 = value; }
	}

	public int? FeedExchangeItemQuantity1 {
		get { return _feedExchangeItemQuantity1; }
		set { _feedExchangeItemQuantity1 = value; }
	}

	public int? FeedItemId2 {
		get { return _feedItemId2; }
		set { _feedItemId2 = value; }
	}

	public int? FeedItemQuantity2 {
		get { return _feedItemQuantity2; }
		set { _feedItemQuantity2 = value; }
	}

	public int? FeedExchangeItemQuantity2 {
		get { return _feedExchangeItemQuantity2; }
		set { _feedExchangeItemQuantity2 = value; }
	}

	public int? FeedItemId3 {
		get { return _feedItemId3; }
		set { _feedItemId3 = value; }
	}

	public int? FeedItemQuantity3 {
		get { return _feedItemQuantity3; }
		set { _feedItemQuantity3 = value; }
	}

	public int? FeedExchangeItemQuantity3 {
		get { return _feedExchangeItemQuantity3; }
		set { _feedExchangeItemQuantity3 = value; }
	}

	public int? FeedItemId4 {
		get { return _feedItemId4; }
		set { _feedItemId4 = value; }
	}

	public int? FeedItemQuantity4 {
		get { return _feedItemQuantity4; }
		set { _feedItemQuantity4 = value; }
	}

	public int? FeedExchangeItemQuantity4 {
		get { return _feedExchangeItemQuantity4; }
		set { _feedExchangeItemQuantity4 = value; }
	}

	public string AppearanceMessage {
		get { return _appearanceMessage; }
		set { _appearanceMessage = value; }
	}

	/// <summary>
	/// Throws InvalidOperationException without a Context, unlike AssetBundleData; setting stores
	/// only the series Id, and null is rejected.
	/// </summary>
	public HarapekoSeries HarapekoSeries {
		get {
			if (Context == null) throw new InvalidOperationException("Context not yet attached.");
			return Context.HarapekoSeries.Get(HarapekoSeriesId);
		}
		set {
			if (value == null) throw new ArgumentNullException("value");
			HarapekoSeriesId = value.Id;
		}
	}

	/// <summary>
	/// Requires the exact type HarapekoData, so an instance of a subclass never equals one of this
	/// class; Context and the cached description are ignored.
	/// </summary>
	public override bool Equals(object obj) {
		if (obj == null) return false;
		if (object.ReferenceEquals(this, obj)) return true;
		if (obj.GetType() != typeof(HarapekoData)) return false;

		var other = (HarapekoData)obj;
		return _id == other._id
			&& _harapekoSeriesId == other._harapekoSeriesId
			&& _assetBundleId == other._assetBundleId
			&& _appearanceWeight == other._appearanceWeight
			&& _wordsStart == other._wordsStart
			&& _feedItemId1 == other._feedItemId1
			&& _feedItemQuantity1 == other._feedItemQuantity1
			&& _feedExchangeItemQuantity1 == other._feedExchangeItemQuantity1
			&& _feedItemId2 == other._feedItemId2
			&& _feedItemQuantity2 == other._feedItemQuantity2
			&& _feedExchangeItemQuantity2 == other._feedExchangeItemQuantity2
			&& _feedItemId3 == other._feedItemId3
			&& _feedItemQuantity3 == other._feedItemQuantity3
			&& _feedExchangeItemQuantity3 == other._feedExchangeItemQuantity3
			&& _feedItemId4 == other._feedItemId4
			&& _feedItemQuantity4 == other._feedItemQuantity4
			&& _feedExchangeItemQuantity4 == other._feedExchangeItemQuantity4
			&& _name == other._name
			&& _appearanceMessage == other._appearanceMessage;
	}

	/// <summary>
	/// Uses the same fields as Equals, so equal records hash alike; null strings add 0, as does a
	/// null nullable int. With XOR, equal values cancel: series id 5 and bundle id 5 together add
	/// nothing.
	/// </summary>
	public override int GetHashCode() {
		return _id.GetHashCode()
			^ _harapekoSeriesId.GetHashCode()
			^ _assetBundleId.GetHashCode()
			^ _appearanceWeight.GetHashCode()
			^ (_wordsStart != null ? _wordsStart.GetHashCode() : 0)
			^ _feedItemId1.GetHashCode()
			^ _feedItemQuantity1.GetHashCode()
			^ _feedExchangeItemQuantity1.GetHashCode()
			^ _feedItemId2.GetHashCode()
			^ _feedItemQuantity2.GetHashCode()
			^ _feedExchangeItemQuantity2.GetHashCode()
			^ _feedItemId3.GetHashCode()
			^ _feedItemQuantity3.GetHashCode()
			^ _feedExchangeItemQuantity3.GetHashCode()
			^ _feedItemId4.GetHashCode()
			^ _feedItemQuantity4.GetHashCode()
			^ _feedExchangeItemQuantity4.GetHashCode()
			^ (_name != null ? _name.GetHashCode() : 0)
			^ (_appearanceMessage != null ? _appearanceMessage.GetHashCode() : 0);
	}

	/// <summary>
	/// Prints the raw stored fields, so weight shows in hundredths and a missing name stays null
	/// rather than showing the fallback.
	/// </summary>
	public override string ToString() {
		return string.Format("[HarapekoData:  _id={0}, _harapekoSeriesId={1}, _assetBundleId={2}, _appearanceWeight={3}, _wordsStart={4}, _feedItemId1={5}, _feedItemQuantity1={6}, _feedExchangeItemQuantity1={7}, _feedItemId2={8}, _feedItemQuantity2={9}, _feedExchangeItemQuantity2={10}, _feedItemId3={11}, _feedItemQuantity3={12}, _feedExchangeItemQuantity3={13}, _feedItemId4={14}, _feedItemQuantity4={15}, _feedExchangeItemQuantity4={16}, _name={17}, _appearanceMessage={18}]",
			new object[] {
				_id, _harapekoSeriesId, _assetBundleId, _appearanceWeight, _wordsStart,
				_feedItemId1, _feedItemQuantity1, _feedExchangeItemQuantity1,
				_feedItemId2, _feedItemQuantity2, _feedExchangeItemQuantity2,
				_feedItemId3, _feedItemQuantity3, _feedExchangeItemQuantity3,
				_feedItemId4, _feedItemQuantity4, _feedExchangeItemQuantity4,
				_name, _appearanceMessage
			});
	}

	/// <summary>
	/// Named by the Table attribute as this type's accessor provider; it hands the mapper direct
	/// delegates for the 19 Column fields, matched by field name.
	/// </summary>
	private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider {
		public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo) {
			switch (propOrFieldInfo.Name) {
			case "_id": return obj => ((HarapekoData)obj)._id;
			case "_harapekoSeriesId": return obj => ((HarapekoData)obj)._harapekoSeriesId;
			case "_assetBundleId": return obj => ((HarapekoData)obj)._assetBundleId;
			case "_appearanceWeight": return obj => ((HarapekoData)obj)._appearanceWeight;
			case "_wordsStart": return obj => ((HarapekoData)obj)._wordsStart;
			case "_feedItemId1": return obj => ((HarapekoData)obj)._feedItemId1;
			case "_feedItemQuantity1": return obj => ((HarapekoData)obj)._feedItemQuantity1;
			case "_feedExchangeItemQuantity1": return obj => ((HarapekoData)obj)._feedExchangeItemQuantity1;
			case "_feedItemId2": return obj => ((HarapekoData)obj)._feedItemId2;
			case "_feedItemQuantity2": return obj => ((HarapekoData)obj)._feedItemQuantity2;
			case "_feedExchangeItemQuantity2": return obj => ((HarapekoData)obj)._feedExchangeItemQuantity2;
			case "_feedItemId3": return obj => ((HarapekoData)obj)._feedItemId3;
			case "_feedItemQuantity3": return obj => ((HarapekoData)obj)._feedItemQuantity3;
			case "_feedExchangeItemQuantity3": return obj => ((HarapekoData)obj)._feedExchangeItemQuantity3;
			case "_feedItemId4": return obj => ((HarapekoData)obj)._feedItemId4;
			case "_feedItemQuantity4": return obj => ((HarapekoData)obj)._feedItemQuantity4;
			case "_feedExchangeItemQuantity4": return obj => ((HarapekoData)obj)._feedExchangeItemQuantity4;
			case "_name": return obj => ((HarapekoData)obj)._name;
			case "_appearanceMessage": return obj => ((HarapekoData)obj)._appearanceMessage;
			}
			// Any name outside the 19 mapped fields, including cachedAssetDesc, throws
			// NotSupportedException.
			throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}

		public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo) {
			switch (propOrFieldInfo.Name) {
			// Unboxing with (int) needs a boxed int, so a null or a value of another numeric type
			// throws here; the (int?) casts below accept null and give an empty slot column.
			case "_id": return (obj, val) => ((HarapekoData)obj)._id = (int)val;
			case "_harapekoSeriesId": return (obj, val) => ((HarapekoData)obj)._harapekoSeriesId = (int)val;
			case "_assetBundleId": return (obj, val) => ((HarapekoData)obj)._assetBundleId = (int)val;
			case "_appearanceWeight": return (obj, val) => ((HarapekoData)obj)._appearanceWeight = (int)val;
			case "_wordsStart": return (obj, val) => ((HarapekoData)obj)._wordsStart = (string)val;
			case "_feedItemId1": return (obj, val) => ((HarapekoData)obj)._feedItemId1 = (int?)val;
			case "_feedItemQuantity1": return (obj, val) => ((HarapekoData)obj)._feedItemQuantity1 = (int?)val;
			case "_feedExchangeItemQuantity1": return (obj, val) => ((HarapekoData)obj)._feedExchangeItemQuantity1 = (int?)val;
			case "_feedItemId2": return (obj, val) => ((HarapekoData)obj)._feedItemId2 = (int?)val;
			case "_feedItemQuantity2": return (obj, val) => ((HarapekoData)obj)._feedItemQuantity2 = (int?)val;
			case "_feedExchangeItemQuantity2": return (obj, val) => ((HarapekoData)obj)._feedExchangeItemQuantity2 = (int?)val;
			case "_feedItemId3": return (obj, val) => ((HarapekoData)obj)._feedItemId3 = (int?)val;
			case "_feedItemQuantity3": return (obj, val) => ((HarapekoData)obj)._feedItemQuantity3 = (int?)val;
			case "_feedExchangeItemQuantity3": return (obj, val) => ((HarapekoData)obj)._feedExchangeItemQuantity3 = (int?)val;
			case "_feedItemId4": return (obj, val) => ((HarapekoData)obj)._feedItemId4 = (int?)val;
			case "_feedItemQuantity4": return (obj, val) => ((HarapekoData)obj)._feedItemQuantity4 = (int?)val;
			case "_feedExchangeItemQuantity4": return (obj, val) => ((HarapekoData)obj)._feedExchangeItemQuantity4 = (int?)val;
			case "_name": return (obj, val) => ((HarapekoData)obj)._name = (string)val;
			case "_appearanceMessage": return (obj, val) => ((HarapekoData)obj)._appearanceMessage = (string)val;
			}
			throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}
	}
}
