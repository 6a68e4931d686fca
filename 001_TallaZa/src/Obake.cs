/*
 * Holds one row of the obakes table in protected fields marked with Column, and exposes those
 * fields through public properties that read and write them directly. The data layer reaches the
 * fields through the nested accessor provider named in the Table attribute, which returns a getter
 * and a setter for each field name. ObakeSets looks up the owning set through Context, so Context
 * must be set before it is read. Equals, GetHashCode, ToString and both accessor switches all
 * cover the same twelve fields, so a new field has to be added to each of them to keep them in
 * step.
 */
using System;
using TallaZa.Data.SQLite;
using TallaZa.Data;

/// <summary>
/// The attribute binds the class to the obakes table and names the nested provider as the source of
/// field accessors. A column field with no matching case in that provider makes the provider throw
/// NotSupportedException.
/// </summary>
[Table("obakes", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(Obake.MappedFieldAccessorProvider))]
public class Obake : IEntity, IIdAssignableEntity, IHasContext<GameContext> {
	[Column("id")]
	[PrimaryKey]
	protected int? _id;
	[Column("obake_set_id")]
	protected int _obakeSetId;
	[Column("asset_bundle_id")]
	protected int _assetBundleId;
	[Column("resource_name")]
	protected string _resourceName;
	[Column("is_tappable")]
	protected bool _isTappable;
	[Column("item_id")]
	protected int _itemId;
	[Column("move_speed")]
	protected float _moveSpeed;
	[Column("appeared_weight")]
	protected int _appearedWeight;
	[Column("is_gradually_feed_out_to_transparent")]
	protected int _isGraduallyFeedOutToTransparent;
	[Column("created")]
	protected DateTime? _created;
	[Column("modified")]
	protected DateTime? _modified;
	[Column("tween_direction_type")]
	protected int _tweenDirectionType;
	
	public Obake() {
	}
	
	public ObakeSetData ObakeSets {
		// Repeats the lookup through Context on every read instead of caching it, so Context must
		// already be assigned.
		get { return Context.ObakeSetData.Get(ObakeSetId); }
	}
	
	public GameContext Context { get; set; }
	
	public virtual int Id {
		get {
			// Reading Id before an id is assigned throws InvalidOperationException, so callers
			// that may hit that case should check IdAssigned first.
			if (!_id.HasValue) {
				throw new InvalidOperationException("Id not yet assigned.");
			}
			return _id.Value;
		}
		set { _id = value; }
	}
	
	public bool IdAssigned {
		get { return _id.HasValue; }
	}
	
	public int ObakeSetId {
		get { return _obakeSetId; }
		set { _obakeSetId = value; }
	}
	
	public int AssetBundleId {
		get { return _assetBundleId; }
		set { _assetBundleId = value; }
	}
	
	public string ResourceName {
		get { return _resourceName; }
		set { _resourceName = value; }
	}
	
	public bool IsTappable {
		get { return _isTappable; }
		set { _isTappable = value; }
	}
	
	public int ItemId {
		get { return _itemId; }
		set { _itemId = value; }
	}
	
	public float MoveSpeed {
		get { return _moveSpeed; }
		set { _moveSpeed = value; }
	}
	
	public int AppearedWeight {
		get { return _appearedWeight; }
		set { _appearedWeight = value; }
	}
	
	public int IsGraduallyFeedOutToTransparent {
		get { return _isGraduallyFeedOutToTransparent; }
		set { _isGraduallyFeedOutToTransparent = value; }
	}
	
	public DateTime? Created {
		get { return _created; }
		set { _created = value; }
	}
	
	public DateTime? Modified {
		get { return _modified; }
		set { _modified = value; }
	}
	
	public int TweenDirectionType {
		get { return _tweenDirectionType; }
		set { _tweenDirectionType = value; }
	}
	
	public override bool Equals(object obj) {
		if (obj == null) {
			return false;
		}
		
		// If both are the same instance, skip
		if (object.ReferenceEquals(this, obj)) {
			return true;
		}
		
		// If obj is not of proper type, skip
		if (obj.GetType() != typeof(Obake)) {
			return false;
		}
		
		// Go for member data equality
		Obake objObake = (Obake)obj;
		
		// The nullable id and dates match when both are null or both hold the same value.
		// _resourceName is compared by string value, not by reference.
		return (_id			== objObake._id)
			 && (_obakeSetId			== objObake._obakeSetId)
			 && (_assetBundleId			== objObake._assetBundleId)
			 && (_resourceName			== objObake._resourceName)
			 && (_isTappable			== objObake._isTappable)
			 && (_itemId			== objObake._itemId)
			 && (_moveSpeed			== objObake._moveSpeed)
			 && (_appearedWeight			== objObake._appearedWeight)
			 && (_isGraduallyFeedOutToTransparent			== objObake._isGraduallyFeedOutToTransparent)
			 && (_created			== objObake._created)
			 && (_modified			== objObake._modified)
			 && (_tweenDirectionType			== objObake._tweenDirectionType)
			;
	}
	
	public override int GetHashCode() {
		// XORs the hash of every field that Equals compares, so equal objects hash alike. A null
		// _resourceName and an unset nullable both contribute 0. The fields are mutable, so
		// changing one while the object is a hash key leaves it filed under its old hash.
		return _id.GetHashCode()
			^ _obakeSetId.GetHashCode()
			^ _assetBundleId.GetHashCode()
			^ (_resourceName != null ? _resourceName.GetHashCode() : 0)
			^ _isTappable.GetHashCode()
			^ _itemId.GetHashCode()
			^ _moveSpeed.GetHashCode()
			^ _appearedWeight.GetHashCode()
			^ _isGraduallyFeedOutToTransparent.GetHashCode()
			^ _created.GetHashCode()
			^ _modified.GetHashCode()
			^ _tweenDirectionType.GetHashCode()
			;
	}
	
	public override string ToString() {
		// Formats the raw fields, so an unassigned _id prints as empty instead of throwing the way
		// the Id getter would.
		return string.Format("[Obake:  _id={0}, _obakeSetId={1}, _assetBundleId={2}, _resourceName={3}, _isTappable={4}, _itemId={5}, _moveSpeed={6}, _appearedWeight={7}, _isGraduallyFeedOutToTransparent={8}, _created={9}, _modified={10}, _tweenDirectionType={11}]", 
		                     _id, 
		                     _obakeSetId, 
		                     _assetBundleId, 
		                     _resourceName, 
		                     _isTappable, 
		                     _itemId, 
		                     _moveSpeed, 
		                     _appearedWeight, 
		                     _isGraduallyFeedOutToTransparent, 
		                     _created, 
		                     _modified, 
		                     _tweenDirectionType);
	}
	
	/// <summary>
	/// Hands the data layer one delegate per field, keyed by the field's declared name. Renaming a
	/// field therefore means renaming its case in both switches.
	/// </summary>
	private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider {
		public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo) {
			switch (propOrFieldInfo.Name) {
			case "_id": return obj => ((Obake)obj)._id;
			case "_obakeSetId": return obj => ((Obake)obj)._obakeSetId;
			case "_assetBundleId": return obj => ((Obake)obj)._assetBundleId;
			case "_resourceName": return obj => ((Obake)obj)._resourceName;
			case "_isTappable": return obj => ((Obake)obj)._isTappable;
			case "_itemId": return obj => ((Obake)obj)._itemId;
			case "_moveSpeed": return obj => ((Obake)obj)._moveSpeed;
			case "_appearedWeight": return obj => ((Obake)obj)._appearedWeight;
			case "_isGraduallyFeedOutToTransparent": return obj => ((Obake)obj)._isGraduallyFeedOutToTransparent;
			case "_created": return obj => ((Obake)obj)._created;
			case "_modified": return obj => ((Obake)obj)._modified;
			case "_tweenDirectionType": return obj => ((Obake)obj)._tweenDirectionType;
			default: throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
			}
		}
		
		public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo) {
			switch (propOrFieldInfo.Name) {
			// Unboxes to int before storing into the nullable field, so the value must arrive as a
			// boxed int. A null or a boxed long throws instead of clearing the field or widening
			// the value.
			case "_id": return (obj, val) => ((Obake)obj)._id = (int)val;
			case "_obakeSetId": return (obj, val) => ((Obake)obj)._obakeSetId = (int)val;
			case "_assetBundleId": return (obj, val) => ((Obake)obj)._assetBundleId = (int)val;
			case "_resourceName": return (obj, val) => ((Obake)obj)._resourceName = (string)val;
			case "_isTappable": return (obj, val) => ((Obake)obj)._isTappable = (bool)val;
			case "_itemId": return (obj, val) => ((Obake)obj)._itemId = (int)val;
			// The value must be a boxed float. A boxed double, for example, throws
			// InvalidCastException on unboxing.
			case "_moveSpeed": return (obj, val) => ((Obake)obj)._moveSpeed = (float)val;
			case "_appearedWeight": return (obj, val) => ((Obake)obj)._appearedWeight = (int)val;
			case "_isGraduallyFeedOutToTransparent": return (obj, val) => ((Obake)obj)._isGraduallyFeedOutToTransparent = (int)val;
			case "_created": return (obj, val) => ((Obake)obj)._created = (DateTime?)val;
			case "_modified": return (obj, val) => ((Obake)obj)._modified = (DateTime?)val;
			case "_tweenDirectionType": return (obj, val) => ((Obake)obj)._tweenDirectionType = (int)val;
			default: throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
			}
		}
	}
}
