/////////////////////////////////////////////////////////////
// THIS FILE WAS SCAFFOLDED AUTOMATICALLY; MODIFY AT WILL. //
/////////////////////////////////////////////////////////////

using System;
using TallaZa.Data;
using TallaZa.Data.SQLite;

/// <summary>
/// Binds the class to the pet_meals table and names the nested MappedFieldAccessorProvider as the
/// source of field getters and setters. Of the Check flags, only CheckPrimaryKeyAttribute is on,
/// which matches the PrimaryKey mark on _id.
/// </summary>
[Table("pet_meals", OptIn = true, 
      CheckCollationAttribute = false, 
      CheckPrimaryKeyAttribute = true, 
      CheckAutoIncrementAttribute = false, 
      CheckIndexedAttribute = false, 
      CheckNotNullAttribute = false, 
      CheckMaxStringLengthAttribute = false, 
      MappedFieldAccessorProviderType = typeof (MappedFieldAccessorProvider))]
public class PetMeal : IEntity, IIdAssignableEntity, IHasContext<GameContext> 
{
  #region Constructors 

  public PetMeal()
  {
  }

  /// <summary>
  /// Rounds up the marbles needed for numMeal meals. numMeal * MarbleQuantity is computed in int,
  /// then divided as float by ItemQuantity and ceiled. Example: numMeal 3, MarbleQuantity 5,
  /// ItemQuantity 4 gives 15 / 4 = 3.75, so 4. A product beyond int.MaxValue overflows before the
  /// float cast, and an ItemQuantity of 0 yields a float infinity or NaN instead of an exception.
  /// </summary>
  public int GetNumMarblesToExchange(int numMeal)
  {
      return UnityEngine.Mathf.CeilToInt((float)(numMeal*MarbleQuantity) / (float)ItemQuantity);

  }

  #endregion
  
  #region Private Classes 

  /// <summary>
  /// Returns one delegate per mapped field, keyed by the C# field name rather than the column name,
  /// so "_itemId", not "item_id". Each delegate casts the boxed entity to PetMeal, and any other
  /// type throws InvalidCastException. A new [Column] field needs a case in both switches, or the
  /// lookup throws NotSupportedException.
  /// </summary>
  private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
	{
		public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name)
			{
			case "_id":
				return (obj) => ((PetMeal) obj)._id;
			case "_targetType":
				return (obj) => ((PetMeal) obj)._targetType;
			case "_itemId":
				return (obj) => ((PetMeal) obj)._itemId;
			case "_itemQuantity":
				return (obj) => ((PetMeal) obj)._itemQuantity;
			case "_rarityType":
				return (obj) => ((PetMeal) obj)._rarityType;
			case "_marbleQuantity":
				return (obj) => ((PetMeal) obj)._marbleQuantity;
			case "_created":
				return (obj) => ((PetMeal) obj)._created;
			case "_modified":
				return (obj) => ((PetMeal) obj)._modified;
			}
			
			throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}
		
		public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name)
			{
			case "_id":
				// The value is unboxed as a plain int, so this setter can only assign a key. A
				// null, or a boxed value of another numeric type, throws.
				return (obj, val) => ((PetMeal) obj)._id = (int)val;
			case "_targetType":
				return (obj, val) => ((PetMeal) obj)._targetType = (int)val;
			case "_itemId":
				return (obj, val) => ((PetMeal) obj)._itemId = (int)val;
			case "_itemQuantity":
				return (obj, val) => ((PetMeal) obj)._itemQuantity = (int)val;
			case "_rarityType":
				// The stored value must arrive as a boxed int. It is converted to the enum without
				// a range check, so numbers with no named member are kept as they are.
				return (obj, val) => ((PetMeal) obj)._rarityType = (pet_meals_rarity_type)(int)val;
			case "_marbleQuantity":
				return (obj, val) => ((PetMeal) obj)._marbleQuantity = (int)val;
			case "_created":
				return (obj, val) => ((PetMeal) obj)._created = (DateTime?)val;
			case "_modified":
				return (obj, val) => ((PetMeal) obj)._modified = (DateTime?)val;
			}
			
			throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}
	}
  #endregion 
  
  #region IHasContext<GameContext> Members 

  public GameContext Context { get; set; }

  #endregion
   
  #region IIdAssignableEntity Members 

  /// <summary>
  /// Reading before a key is set throws InvalidOperationException, so check IdAssigned first. The
  /// setter takes a plain int, so once a key is assigned it cannot be cleared through this
  /// property.
  /// </summary>
  public virtual int Id
  {
  	get
  	{
  		if (!_id.HasValue)
  		{
  			throw new InvalidOperationException("Id not yet assigned.");
  		}
  		
  		return _id.Value;
  	}
  	
  	set
  	{
  		_id = value;
  	}
  }

  public bool IdAssigned 
  { 
  	get
  	{
  		return _id.HasValue;
  	}
  }
  
  #endregion
  
  #region Properties 

  [Column("id"), PrimaryKey]
  protected int? _id;

  /// <summary>TargetType の値: 自分のペット用か、よそのペット用か</summary>
  public enum MEAL_TARGET_TYPE {
  	MY_PET = 1,
  	OTHER_PET = 2,
  }

  /// <summary>
  /// TargetType holds a plain int, so compare it with MEAL_TARGET_TYPE members through a cast.
  /// Nothing here rejects values other than 1 or 2.
  /// </summary>
  public int TargetType { 
  	get {
  		return _targetType;
  	}
  	
  	set {
  		_targetType = value;
  	}
  }

  [Column("target_type")]
  protected int _targetType;
  public int ItemId { 
  	get {
  		return _itemId;
  	}
  	
  	set {
  		_itemId = value;
  	}
  }

  [Column("item_id")]
  protected int _itemId;
  public int ItemQuantity { 
  	get {
  		return _itemQuantity;
  	}
  	
  	set {
  		_itemQuantity = value;
  	}
  }

  [Column("item_quantity")]
  protected int _itemQuantity;
  public pet_meals_rarity_type RarityType { 
  	get {
  		return _rarityType;
  	}
  	
  	set {
  		_rarityType = value;
  	}
  }

  [Column("rarity_type")]
  protected pet_meals_rarity_type _rarityType;
  public int MarbleQuantity { 
  	get {
  		return _marbleQuantity;
  	}
  	
  	set {
  		_marbleQuantity = value;
  	}
  }

  [Column("marble_quantity")]
  protected int _marbleQuantity;
  public DateTime? Created { 
  	get {
  		return _created;
  	}
  	
  	set {
  		_created = value;
  	}
  }

  [Column("created")]
  protected DateTime? _created;
  public DateTime? Modified { 
  	get {
  		return _modified;
  	}
  	
  	set {
  		_modified = value;
  	}
  }

  [Column("modified")]
  protected DateTime? _modified;
  #endregion
  
  #region Object Equality 

  /// <summary>
  /// Compares by value over all eight fields, timestamps included, and requires the exact runtime
  /// type, so a subclass instance never equals a PetMeal. Two unsaved meals are equal when all
  /// other fields match, because two null _id values compare equal.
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
	
  	if (obj.GetType() != typeof(PetMeal))
  	{
  		return false;
  	}
  	
  	var impl = (PetMeal)obj;
  	
  	return 
	    this._id == impl._id
	&&  this._targetType == impl._targetType
	&&  this._itemId == impl._itemId
	&&  this._itemQuantity == impl._itemQuantity
	&&  this._rarityType == impl._rarityType
	&&  this._marbleQuantity == impl._marbleQuantity
	&&  this._created == impl._created
	&&  this._modified == impl._modified;
  }

  /// <summary>
  /// XORs the hash of every field that Equals compares, so equal objects hash alike. An int hashes
  /// to itself, so equal values cancel: ItemId 7 and ItemQuantity 7 together add nothing. Changing
  /// any field changes the hash, so do not mutate an instance used as a dictionary key.
  /// </summary>
  public override int GetHashCode()
  {
  	return
		this._id.GetHashCode()
	^	this._targetType.GetHashCode()
	^	this._itemId.GetHashCode()
	^	this._itemQuantity.GetHashCode()
	^	this._rarityType.GetHashCode()
	^	this._marbleQuantity.GetHashCode()
	^	this._created.GetHashCode()
	^	this._modified.GetHashCode();	
  }

  #endregion
  
  #region To String 

  /// <summary>
  /// Prints raw field values. string.Format writes null nullable fields, such as an unassigned _id,
  /// as empty text.
  /// </summary>
  public override string ToString()
  {
  	return string.Format("[PetMeal: " 
  		+ " _id={0}"
  		+ ", _targetType={1}"
  		+ ", _itemId={2}"
  		+ ", _itemQuantity={3}"
  		+ ", _rarityType={4}"
  		+ ", _marbleQuantity={5}"
  		+ ", _created={6}"
  		+ ", _modified={7}"
		+ "]",
  		this._id, 
  		this._targetType, 
  		this._itemId, 
  		this._itemQuantity, 
  		this._rarityType, 
  		this._marbleQuantity, 
  		this._created, 
  		this._modified);
  }

  #endregion

}
