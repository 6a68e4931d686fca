//This file was auto-generated.
using System;
using TallaZa.Data;
using TallaZa.Data.SQLite;
using TallaZa.CodeGenerator;

/// <summary>
/// Maps PetBroughtItem to "pet_brought_items". The nested MappedFieldAccessorProvider handles the
/// seven [Column] fields, and any other field name makes it throw NotSupportedException.
/// </summary>
[Table("pet_brought_items", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(PetBroughtItem.MappedFieldAccessorProvider))]
public class PetBroughtItem : IEntity, IIdAssignableEntity, IHasContext<GameContext>
{
	[Column("id")]
	[PrimaryKey]
	protected int? _id;
	
	/// <summary>
	/// A plain int, so a new instance starts at 0.
	/// </summary>
	[Column("weight")]
	protected int _weight;
	
	[Column("reward_type")]
	protected LSReceivableRewardType _rewardType;
	
	/// <summary>
	/// Null whenever the reward is not an Item reward or has no item. The Reward getter uses it to
	/// pick which Create overload to call.
	/// </summary>
	[Column("reward_target_id")]
	protected int? _rewardTargetId;
	
	[Column("reward_quantity")]
	protected int _rewardQuantity;
	
	[Column("created")]
	protected DateTime? _created;
	
	[Column("modified")]
	protected DateTime? _modified;

	public PetBroughtItem()
	{
	}
	
	/// <summary>
	/// Each get builds a new reward object from RewardType, RewardQuantity and RewardTargetId, so
	/// changes made to the returned object are not written back to this entity. Assign through the
	/// setter to persist a change.
	/// </summary>
	public IReceivableReward Reward {
		get {
			try
			{
				if(this.RewardTargetId.HasValue)
				{
					// For example, RewardTargetId = 12 gives Create(RewardType, RewardQuantity,
					// "BROUGHT_ITEMS", 12). Without a target id, the PaymentPlaceCode.NONE
					// overload is called instead.
					return LSReceivableReward.Create(RewardType, RewardQuantity, "BROUGHT_ITEMS", this.RewardTargetId.Value);
				}
				else
				{
					return LSReceivableReward.Create(RewardType, RewardQuantity, "BROUGHT_ITEMS", PaymentPlaceCode.NONE);
				}
			}
			catch(NotImplementedException)
			{
				return null;
			}
		}
		set {
			// Null is rejected here, even though the getter can return null.
			if(value == null) throw new ArgumentNullException("value");
			this.RewardType = value.RewardType;
			this.RewardQuantity = value.Quantity;
			
			// Only Item rewards keep a target id. Every other type clears it, so an id left over
			// from an earlier item reward does not survive a change of type.
			if(value.RewardType == LSReceivableRewardType.Item)
			{
				// A plain cast, so an Item-typed reward that is not an LSReceivableItemReward
				// throws InvalidCastException.
				Item item = ((LSReceivableItemReward)value).Item;
				// An item reward with no item stores a null target, the same as a non-item reward.
				this.RewardTargetId = item != null ? (int?)item.Id : null;
			}
			else
			{
				this.RewardTargetId = null;
			}
		}
	}

	/// <summary>
	/// Context is not mapped and takes no part in Equals, GetHashCode or ToString.
	/// </summary>
	public GameContext Context { get; set; }

	public virtual int Id {
		get { 
			if(!_id.HasValue)
			{
				throw new InvalidOperationException("Id not yet assigned.");
			}
			return _id.Value; 
		}
		set { _id = value; }
	}

	public bool IdAssigned { get { return _id.HasValue; } }
	
	public int Weight {
		get { 
			return _weight;
		}
		set { _weight = value; }
	}
	
	public LSReceivableRewardType RewardType {
		get { 
			return _rewardType;
		}
		set { _rewardType = value; }
	}
	
	public int? RewardTargetId {
		get { 
			return _rewardTargetId;
		}
		set { _rewardTargetId = value; }
	}
	
	public int RewardQuantity {
		get { 
			return _rewardQuantity;
		}
		set { _rewardQuantity = value; }
	}
	
	public DateTime? Created {
		get { 
			return _created;
		}
		set { _created = value; }
	}
	
	public DateTime? Modified {
		get { 
			return _modified;
		}
		set { _modified = value; }
	}

	/// <summary>
	/// Compares all seven stored columns. Reward is not compared on its own because it is rebuilt
	/// from those columns.
	/// </summary>
	public override bool Equals (object obj)
	{
		if (obj == null) {
			return false;
		}
		
		if (object.ReferenceEquals (this, obj)) {
			return true;
		}
		
		// An exact type match, so a subclass instance never equals a PetBroughtItem.
		if (obj.GetType () != typeof(PetBroughtItem)) {
			return false;
		}

		PetBroughtItem other = (PetBroughtItem)obj;
		return 
			(this._id == other._id) &&
			(this._weight == other._weight) &&
			(this._rewardType == other._rewardType) &&
			(this._rewardTargetId == other._rewardTargetId) &&
			(this._rewardQuantity == other._rewardQuantity) &&
			(this._created == other._created) &&
			(this._modified == other._modified)
;
	}

	/// <summary>
	/// XOR of the same fields that Equals uses. The order of the fields does not matter, and empty
	/// nullable fields add 0.
	/// </summary>
	public override int GetHashCode ()
	{
		unchecked {
			int hash = 0;
			hash ^= _id.GetHashCode();
			hash ^= _weight.GetHashCode();
			hash ^= _rewardType.GetHashCode();
			hash ^= _rewardTargetId.GetHashCode();
			hash ^= _rewardQuantity.GetHashCode();
			hash ^= _created.GetHashCode();
			hash ^= _modified.GetHashCode();

			return hash;
		}
	}

	public override string ToString ()
	{
		// Uses the fields directly, so it works before an id is assigned.
		return string.Format (
			"[PetBroughtItem:" +
			"  _id={0}" + 
			", _weight={1}" + 
			", _rewardType={2}" + 
			", _rewardTargetId={3}" + 
			", _rewardQuantity={4}" + 
			", _created={5}" + 
			", _modified={6}" + 
			"]",
			_id, _weight, _rewardType, _rewardTargetId, _rewardQuantity, _created, _modified
		);
	}
	
	private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
	{
		public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch(propOrFieldInfo.Name)
			{
			case "_id":
				// An empty int? field reaches the mapper as a null object.
				return (obj) => ((PetBroughtItem)obj)._id;
			case "_weight":
				return (obj) => ((PetBroughtItem)obj)._weight;
			case "_rewardType":
				return (obj) => ((PetBroughtItem)obj)._rewardType;
			case "_rewardTargetId":
				return (obj) => ((PetBroughtItem)obj)._rewardTargetId;
			case "_rewardQuantity":
				return (obj) => ((PetBroughtItem)obj)._rewardQuantity;
			case "_created":
				return (obj) => ((PetBroughtItem)obj)._created;
			case "_modified":
				return (obj) => ((PetBroughtItem)obj)._modified;
			default:
				// Thrown for any field name not handled above.
				throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
			}
		}

		public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch(propOrFieldInfo.Name)
			{
			case "_id":
				return (obj, val) => ((PetBroughtItem)obj)._id = (int)val;
			case "_weight":
				return (obj, val) => ((PetBroughtItem)obj)._weight = (int)val;
			case "_rewardType":
				// Expects the column value as a boxed int, unboxes it, then converts it to the
				// enum. C# enum casts do not check the value, so an integer that matches no member
				// is stored as it is.
				return (obj, val) => ((PetBroughtItem)obj)._rewardType = (LSReceivableRewardType)(int)val;
			case "_rewardTargetId":
				// Accepts either null or a boxed int.
				return (obj, val) => ((PetBroughtItem)obj)._rewardTargetId = (int?)val;
			case "_rewardQuantity":
				return (obj, val) => ((PetBroughtItem)obj)._rewardQuantity = (int)val;
			case "_created":
				return (obj, val) => ((PetBroughtItem)obj)._created = (DateTime?)val;
			case "_modified":
				return (obj, val) => ((PetBroughtItem)obj)._modified = (DateTime?)val;
			default:
				throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
			}
		}
	}
}
