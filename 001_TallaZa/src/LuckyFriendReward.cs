/*
 * Maps one row of the lucky_friend_rewards table to an entity, with its five mapped fields read
 * and written through the nested accessor provider named in the Table attribute. The Reward
 * property converts between the stored type, quantity and optional target id and an
 * IReceivableReward built by LSReceivableReward.Create under the "LUCKY_FRIEND" tag.
 * GetAssetBundleRequirements resolves the row's asset bundle through the static game context.
 * Equals and GetHashCode use every mapped field, including the id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TallaZa.Data;
using TallaZa.Data.SQLite;

[Table("lucky_friend_rewards", OptIn=true, CheckCollationAttribute=false, CheckPrimaryKeyAttribute=true, CheckAutoIncrementAttribute=false, CheckIndexedAttribute=false, CheckNotNullAttribute=false, CheckMaxStringLengthAttribute=false, MappedFieldAccessorProviderType=typeof(MappedFieldAccessorProvider))]
public class LuckyFriendReward : IEntity
	, IIdAssignableEntity
	, IHasContext<GameContext>
{
	/// <summary>
	/// Stays null until an id is set, either by the Id setter or by the mapper; IdAssigned reports
	/// which state the entity is in.
	/// </summary>
	[Column("id"), PrimaryKey]
	protected int? _id;

	[Column("reward_type")]
	protected int _rewardType;

	[Column("reward_target_id")]
	protected int? _rewardTargetId;

	[Column("reward_quantity")]
	protected int _rewardQuantity;

	[Column("asset_bundle_id")]
	protected int _assetBundleId;

	public LuckyFriendReward()
	{
	}

	public GameContext Context { get; set; }
	public virtual int Id {
		get {
			// Reading Id before assignment throws, so callers that may hold an unsaved entity
			// should check IdAssigned first.
			if (!_id.HasValue) {
				throw new InvalidOperationException("Id not yet assigned.");
			}
			return _id.Value;
		}
		set {
			_id = value;
		}
	}
	public bool IdAssigned {
		get {
			return _id.HasValue;
		}
	}

	public int RewardType {
		get {
			return _rewardType;
		}
		set {
			_rewardType = value;
		}
	}

	public int? RewardTargetId {
		get {
			return _rewardTargetId;
		}
		set {
			_rewardTargetId = value;
		}
	}

	public int RewardQuantity {
		get {
			return _rewardQuantity;
		}
		set {
			_rewardQuantity = value;
		}
	}

	public int AssetBundleId {
		get {
			return _assetBundleId;
		}
		set {
			_assetBundleId = value;
		}
	}

	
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
		// The exact type is compared, so an instance of a subclass never equals a
		// LuckyFriendReward, even when every field matches.
		if (obj.GetType() != typeof(LuckyFriendReward))
		{
			return false;
		}
		LuckyFriendReward other = (LuckyFriendReward)obj;
		return _id == other._id && _rewardType == other._rewardType && _rewardTargetId == other._rewardTargetId && _rewardQuantity == other._rewardQuantity && _assetBundleId == other._assetBundleId;
	}

	public override int GetHashCode()
	{
		// Nullable hashes are 0 when empty, so a row with no id and no target hashes like one
		// whose id and target are both 0. It stays consistent with Equals because both use the
		// same five fields.
		return _id.GetHashCode() ^ _rewardType.GetHashCode() ^ _rewardTargetId.GetHashCode() ^ _rewardQuantity.GetHashCode() ^ _assetBundleId.GetHashCode();
	}

	public override string ToString()
	{
		return string.Format("[LuckyFriendReward:  _id={0}, _rewardType={1}, _rewardTargetId={2}, _rewardQuantity={3}, _assetBundleId={4}]", _id, _rewardType, _rewardTargetId, _rewardQuantity, _assetBundleId);
	}

	public IReceivableReward Reward {
		get {
			try{
				// With a target id, that id is passed as the target. Without one,
				// PaymentPlaceCode.NONE is passed in its place.
				if(RewardTargetId.HasValue) {
					return LSReceivableReward.Create( (LSReceivableRewardType)RewardType, RewardQuantity, "LUCKY_FRIEND", RewardTargetId.Value );
				}
				return LSReceivableReward.Create( (LSReceivableRewardType)RewardType, RewardQuantity, "LUCKY_FRIEND", PaymentPlaceCode.NONE );
			}catch( NotImplementedException ){
				return null;
			}
		}
		set {
			if(value==null) throw new ArgumentNullException("value");
			RewardType = (int)value.RewardType;
			RewardQuantity = value.Quantity;
			// Only Item rewards keep a target: the item's id, or null when the item is null. Every
			// other type clears the target, so a stale item id cannot survive a change of type.
			// AssetBundleId is left unchanged.
			if(value.RewardType==LSReceivableRewardType.Item) {
				Item item = ((LSReceivableItemReward)value).Item;
				RewardTargetId = item==null?default(int?):item.Id;
			}else{
				RewardTargetId = null;
			}
		}
	}

	public IEnumerable<AssetBundleData> GetAssetBundleRequirements() {
		// Uses LSGameManager.GameContext, not this entity's Context property. It yields one
		// bundle, or nothing when the lookup returns null.
		AssetBundleData spriteAB = LSGameManager.GameContext.AssetBundleData.Get( AssetBundleId );
		if(spriteAB!=null) yield return spriteAB;
	}

	/// <summary>
	/// Gives the mapper a delegate per field name, so no reflection is needed. Any name outside the
	/// five mapped fields throws NotSupportedException.
	/// </summary>
	private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
	{
		public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name)
			{
			case "_id":
				return (object obj) => { return (object)((LuckyFriendReward)obj)._id; };
			case "_rewardType":
				return (object obj) => { return (object)((LuckyFriendReward)obj)._rewardType; };
			case "_rewardTargetId":
				return (object obj) => { return (object)((LuckyFriendReward)obj)._rewardTargetId; };
			case "_rewardQuantity":
				return (object obj) => { return (object)((LuckyFriendReward)obj)._rewardQuantity; };
			case "_assetBundleId":
				return (object obj) => { return (object)((LuckyFriendReward)obj)._assetBundleId; };
			default:
				throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
			}
		}

		public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name)
			{
			case "_id":
				return (object obj, object val) => { ((LuckyFriendReward)obj)._id = (int)val; };
			case "_rewardType":
				return (object obj, object val) => { ((LuckyFriendReward)obj)._rewardType = (int)val; };
			case "_rewardTargetId":
				// The target id is cast to int? so that a stored null stays null.
				return (object obj, object val) => { ((LuckyFriendReward)obj)._rewardTargetId = (int?)val; };
			case "_rewardQuantity":
				return (object obj, object val) => { ((LuckyFriendReward)obj)._rewardQuantity = (int)val; };
			case "_assetBundleId":
				return (object obj, object val) => { ((LuckyFriendReward)obj)._assetBundleId = (int)val; };
			default:
				throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
			}
		}
	}
}
