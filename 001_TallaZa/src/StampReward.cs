/*
 * Maps one row of the "stamp_rewards" table to an entity, with a nested provider that gives the
 * data layer per-field delegates for reading and writing the protected column fields by name. The
 * public properties wrap those fields. Reward converts between the stored type, quantity and
 * target columns and an IReceivableReward. The sprite properties turn the three gauge sprite ids
 * into sprites through Context, so Context must be assigned before any of them, or
 * GetAssetBundleRequirements, is used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;
using TallaZa.Data.SQLite;

[Table("stamp_rewards", OptIn=true, CheckIndexedAttribute=false, CheckAutoIncrementAttribute=false, CheckNotNullAttribute=false, CheckMaxStringLengthAttribute=false, CheckCollationAttribute=false, CheckPrimaryKeyAttribute=true, MappedFieldAccessorProviderType=typeof(StampReward.MappedFieldAccessorProvider))]
public class StampReward : IEntity, IIdAssignableEntity, IHasContext<GameContext>
{
	
	#region MappedFieldAccessorProvider
	
	/// <summary>
	/// Matches on the field name, not the column name, so a renamed field needs its case here
	/// updated too; any name without a case throws NotSupportedException.
	/// </summary>
	private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
	{
	  public MappedFieldAccessorProvider()
	  {
	  }
	
	  /// <summary>
	  /// The returned delegates box the field value, so an empty nullable field comes back as a
	  /// null object.
	  /// </summary>
	  public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
	  {
	    switch (propOrFieldInfo.Name)
	    {
	      case "_id":
	        return (obj) => ((StampReward)obj)._id;
	      case "_stampCounts":
	        return (obj) => ((StampReward)obj)._stampCounts;
	      case "_rewardType":
	        return (obj) => ((StampReward)obj)._rewardType;
	      case "_rewardTargetId":
	        return (obj) => ((StampReward)obj)._rewardTargetId;
	      case "_rewardQuantity":
	        return (obj) => ((StampReward)obj)._rewardQuantity;
	      case "_gaugeEmptySpriteId":
	        return (obj) => ((StampReward)obj)._gaugeEmptySpriteId;
	      case "_gaugeFullSpriteId":
	        return (obj) => ((StampReward)obj)._gaugeFullSpriteId;
	      case "_gaugeLabelSpriteId":
	        return (obj) => ((StampReward)obj)._gaugeLabelSpriteId;
	      case "_created":
	        return (obj) => ((StampReward)obj)._created;
	      case "_modified":
	        return (obj) => ((StampReward)obj)._modified;
	    }
	    throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
	  }
	
	  /// <summary>
	  /// Each setter unboxes with an exact cast: a boxed value of another type, such as a long for
	  /// an int field, throws InvalidCastException, and a null for a non-nullable field throws
	  /// NullReferenceException.
	  /// </summary>
	  public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
	  {
	    switch (propOrFieldInfo.Name)
	    {
	      case "_id":
	        return (obj, val) => ((StampReward)obj)._id = (int)val;
	      case "_stampCounts":
	        return (obj, val) => ((StampReward)obj)._stampCounts = (int)val;
	      case "_rewardType":
	        return (obj, val) => ((StampReward)obj)._rewardType = (int)val;
	      case "_rewardTargetId":
	        return (obj, val) => ((StampReward)obj)._rewardTargetId = (int?)val;
	      case "_rewardQuantity":
	        return (obj, val) => ((StampReward)obj)._rewardQuantity = (int)val;
	      case "_gaugeEmptySpriteId":
	        return (obj, val) => ((StampReward)obj)._gaugeEmptySpriteId = (int)val;
	      case "_gaugeFullSpriteId":
	        return (obj, val) => ((StampReward)obj)._gaugeFullSpriteId = (int)val;
	      case "_gaugeLabelSpriteId":
	        return (obj, val) => ((StampReward)obj)._gaugeLabelSpriteId = (int)val;
	      case "_created":
	        return (obj, val) => ((StampReward)obj)._created = (DateTime?)val;
	      case "_modified":
	        return (obj, val) => ((StampReward)obj)._modified = (DateTime?)val;
	    }
	    throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
	  }
	}
	
	#endregion MappedFieldAccessorProvider

	// mapped from _id

	[PrimaryKey][Column("id")]
	protected int? _id;

	// mapped from _stampCounts

	[Column("stamp_counts")]
	protected int _stampCounts;

	// mapped from _rewardType

	[Column("reward_type")]
	protected int _rewardType;
	
	/// <summary>
	/// A null target means the reward has no target id; the Reward getter picks its Create overload
	/// on this.
	/// </summary>
	[Column("reward_target_id")]
	protected int? _rewardTargetId;

	// mapped from _rewardQuantity

	[Column("reward_quantity")]
	protected int _rewardQuantity;

	// mapped from _gaugeEmptySpriteId

	[Column("gauge_empty_sprite_id")]
	protected int _gaugeEmptySpriteId;

	// mapped from _gaugeFullSpriteId

	[Column("gauge_full_sprite_id")]
	protected int _gaugeFullSpriteId;

	// mapped from _gaugeLabelSpriteId

	[Column("gauge_label_sprite_id")]
	protected int _gaugeLabelSpriteId;

	// mapped from _created

	[Column("created")]
	protected DateTime? _created;

	// mapped from _modified

	[Column("modified")]
	protected DateTime? _modified;
	
	/// <summary>
	/// Reading Id before a value is assigned throws, so callers that may hold an unsaved entity
	/// should test IdAssigned first. The setter takes a plain int, so Id cannot be set back to
	/// unassigned through it.
	/// </summary>
	public virtual int Id
	{
		get { if (!_id.HasValue) throw new InvalidOperationException("Id not yet assigned."); return _id.Value; }
		set	{ _id = value; }
	}

	public bool IdAssigned
	{
		get { return _id.HasValue; }
	}

	public int StampCounts
	{
		get { return _stampCounts; }
		set	{ _stampCounts = value; }
	}

	public int RewardType
	{
		get { return _rewardType; }
		set	{ _rewardType = value; }
	}
	
	public int? RewardTargetId
	{
		get { return _rewardTargetId; }
		set	{ _rewardTargetId = value; }
	}
	
	public int RewardQuantity
	{
		get { return _rewardQuantity; }
		set	{ _rewardQuantity = value; }
	}

	public int GaugeEmptySpriteId
	{
		get { return _gaugeEmptySpriteId; }
		set	{ _gaugeEmptySpriteId = value; }
	}

	public int GaugeFullSpriteId
	{
		get { return _gaugeFullSpriteId; }
		set	{ _gaugeFullSpriteId = value; }
	}

	public int GaugeLabelSpriteId
	{
		get { return _gaugeLabelSpriteId; }
		set	{ _gaugeLabelSpriteId = value; }
	}

	public DateTime? Created
	{
		get { return _created; }
		set	{ _created = value; }
	}

	public DateTime? Modified
	{
		get { return _modified; }
		set	{ _modified = value; }
	}

	public StampReward()
	{
	}

	/// <summary>
	/// Requires the exact type StampReward, so an instance of a subclass never equals a
	/// StampReward. Every column counts, including the Created and Modified timestamps.
	/// </summary>
	public override bool Equals(object obj)
	{
		if (obj == null)
			return false;

		if (object.ReferenceEquals(this, obj))
			return true;

		if (obj.GetType() != typeof(StampReward))
			return false;

		StampReward other = (StampReward)obj;
		return
			_id == other._id &&
			_stampCounts == other._stampCounts &&
			_rewardType == other._rewardType &&
			_rewardTargetId == other._rewardTargetId &&
			_rewardQuantity == other._rewardQuantity &&
			_gaugeEmptySpriteId == other._gaugeEmptySpriteId &&
			_gaugeFullSpriteId == other._gaugeFullSpriteId &&
			_gaugeLabelSpriteId == other._gaugeLabelSpriteId &&
			_created == other._created &&
			_modified == other._modified;
	}

	/// <summary>
	/// XORs the hashes of the same fields Equals compares, so equal objects always get equal
	/// hashes; an empty nullable field adds 0.
	/// </summary>
	public override int GetHashCode()
	{
		return
			_id.GetHashCode() ^ 
			_stampCounts.GetHashCode() ^ 
			_rewardType.GetHashCode() ^ 
			_rewardTargetId.GetHashCode() ^ 
			_rewardQuantity.GetHashCode() ^ 
			_gaugeEmptySpriteId.GetHashCode() ^ 
			_gaugeFullSpriteId.GetHashCode() ^ 
			_gaugeLabelSpriteId.GetHashCode() ^ 
			_created.GetHashCode() ^ 
			_modified.GetHashCode();
	}

	/// <summary>
	/// string.Format prints a null argument as an empty string, so an unassigned id shows as
	/// "_id=".
	/// </summary>
	public override string ToString()
	{
		return string.Format(
	"[StampReward: " +
			" _id={0}" +
			", _stampCounts={1}" +
			", _rewardType={2}" +
			", _rewardTargetId={3}" +
			", _rewardQuantity={4}" +
			", _gaugeEmptySpriteId={5}" +
			", _gaugeFullSpriteId={6}" +
			", _gaugeLabelSpriteId={7}" +
			", _created={8}" +
			", _modified={9}" +
	"]"
				,_id
				,_stampCounts
				,_rewardType
				,_rewardTargetId
				,_rewardQuantity
				,_gaugeEmptySpriteId
				,_gaugeFullSpriteId
				,_gaugeLabelSpriteId
				,_created
				,_modified
		);
	}
	
	/// <summary>
	/// Builds the reward from the stored columns with the source tag "STAMP_REWARD". When there is
	/// no target id it passes PaymentPlaceCode.NONE; otherwise it passes the target id. The cast to
	/// LSReceivableRewardType does not check the stored number. A NotImplementedException from
	/// Create makes the getter return null, so callers must handle null.
	/// </summary>
	public IReceivableReward Reward
	{
		get	
		{
			try
			{
				if ( RewardTargetId == null )
				{
					return LSReceivableReward.Create((LSReceivableRewardType)RewardType, RewardQuantity, "STAMP_REWARD", PaymentPlaceCode.NONE);
				}
				else
				{
					return LSReceivableReward.Create((LSReceivableRewardType)RewardType, RewardQuantity, "STAMP_REWARD", (int)RewardTargetId);
				}
			}
			catch ( NotImplementedException )
			{
				return null;
			}
		}
		// Null throws ArgumentNullException. Only Item rewards keep a target id, the Id of their
		// item, or null when the item is null. Every other reward type clears the target, so
		// setting a non-item reward drops any earlier target id.
		set
		{
			if ( value == null )
				throw new ArgumentNullException("value");

			RewardType = (int)value.RewardType;
			RewardQuantity = value.Quantity;

			if (value.RewardType == LSReceivableRewardType.Item)
			{
				Item item = ((LSReceivableItemReward)value).Item;
				
				RewardTargetId = item == null ? null : (int?)item.Id;
			}	
			else 
			{
				RewardTargetId = null;
			}
		}
	}

	/// <summary>
	/// Dereferences Context directly, so reading this before Context is set throws
	/// NullReferenceException.
	/// </summary>
	public Sprite MasterGaugeEmptySpriteItem
	{
		get
		{
			return Context.Sprites.Get(GaugeEmptySpriteId);
		}
	}

	/// <summary>
	/// Wraps the sprite's atlas and entry name in a new LSSpriteImage on each read, or returns null
	/// when the lookup gives null. The full and label gauge properties below follow the same
	/// pattern.
	/// </summary>
	public LSSpriteImage GaugeEmptySprite
	{
		get
		{
			Sprite masterSprite = MasterGaugeEmptySpriteItem;

			if (masterSprite != null )
			{
				return new LSSpriteImage(masterSprite.Atlas, masterSprite.SpriteEntry.name);
			}
			return null;
		}
	}

	public Sprite MasterGaugeFullSpriteItem
	{
		get
		{
			return Context.Sprites.Get(GaugeFullSpriteId);
		}
	}

	public LSSpriteImage GaugeFullSprite
	{
		get
		{
			Sprite masterSprite = MasterGaugeFullSpriteItem;

			if (masterSprite != null )
			{
				return new LSSpriteImage(masterSprite.Atlas, masterSprite.SpriteEntry.name);
			}
			return null;
		}
	}

	public Sprite MasterGaugeLabelSpriteItem
	{
		get
		{
			return Context.Sprites.Get(GaugeLabelSpriteId);
		}
	}

	public LSSpriteImage GaugeLabelSprite
	{
		get
		{
			Sprite masterSprite = MasterGaugeLabelSpriteItem;

			if (masterSprite != null )
			{
				return new LSSpriteImage(masterSprite.Atlas, masterSprite.SpriteEntry.name);
			}
			return null;
		}
	}
	
	/// <summary>
	/// Nothing in this class assigns Context, including the constructor. The loading code has to
	/// set it before any sprite property is read.
	/// </summary>
	public GameContext Context { get; set; }
	
	/// <summary>
	/// Looks up all three gauge sprites through Context on every call, then passes them through
	/// Compact and gathers the asset bundles they need. Context must therefore be set before this
	/// is called.
	/// </summary>
	public IEnumerable<AssetBundleData> GetAssetBundleRequirements()
	{
		IAssetBundleRequirer[] requirements = new IAssetBundleRequirer[]
		{ 
			MasterGaugeEmptySpriteItem,
			MasterGaugeFullSpriteItem,
			MasterGaugeLabelSpriteItem
		};
		
		return LSAssetBundleUtility.GetAllRequirements( requirements.Compact() );		
	}
}
