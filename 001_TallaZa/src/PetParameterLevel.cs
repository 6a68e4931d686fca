/////////////////////////////////////////////////////////////
// THIS FILE WAS SCAFFOLDED AUTOMATICALLY; MODIFY AT WILL. //
/////////////////////////////////////////////////////////////

using System;
using TallaZa.Data;
using TallaZa.Data.SQLite;

/// <summary>
/// Binds the class to the pet_parameter_levels table through the nested provider. Among the Check
/// flags, only the primary-key check is on.
/// </summary>
[Table("pet_parameter_levels", OptIn = true, 
      CheckCollationAttribute = false, 
      CheckPrimaryKeyAttribute = true, 
      CheckAutoIncrementAttribute = false, 
      CheckIndexedAttribute = false, 
      CheckNotNullAttribute = false, 
      CheckMaxStringLengthAttribute = false, 
      MappedFieldAccessorProviderType = typeof (MappedFieldAccessorProvider))]
public class PetParameterLevel : IEntity, IIdAssignableEntity, IHasContext<GameContext> 
{
  #region Constructors 

  public PetParameterLevel()
  {
  }
  
  #endregion
  
  #region Private Classes 

  /// <summary>
  /// Each returned delegate casts the boxed entity to PetParameterLevel and touches one field
  /// chosen by its C# name, for example "_experienceValue". Names without a case throw
  /// NotSupportedException, so a new [Column] field needs a case in both switches.
  /// </summary>
  private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
	{
		public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name)
			{
			case "_id":
				return (obj) => ((PetParameterLevel) obj)._id;
			case "_petState":
				return (obj) => ((PetParameterLevel) obj)._petState;
			case "_petParameterId":
				return (obj) => ((PetParameterLevel) obj)._petParameterId;
			case "_level":
				return (obj) => ((PetParameterLevel) obj)._level;
			case "_experienceValue":
				return (obj) => ((PetParameterLevel) obj)._experienceValue;
			case "_created":
				return (obj) => ((PetParameterLevel) obj)._created;
			case "_modified":
				return (obj) => ((PetParameterLevel) obj)._modified;
			}
			
			throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}
		
		public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name)
			{
			case "_id":
				// Every numeric field, _id included, is unboxed as a plain int. A null value
				// throws, and a boxed long or other numeric type throws InvalidCastException. Only
				// the two timestamps accept null.
				return (obj, val) => ((PetParameterLevel) obj)._id = (int)val;
			case "_petState":
				return (obj, val) => ((PetParameterLevel) obj)._petState = (int)val;
			case "_petParameterId":
				return (obj, val) => ((PetParameterLevel) obj)._petParameterId = (int)val;
			case "_level":
				return (obj, val) => ((PetParameterLevel) obj)._level = (int)val;
			case "_experienceValue":
				return (obj, val) => ((PetParameterLevel) obj)._experienceValue = (int)val;
			case "_created":
				return (obj, val) => ((PetParameterLevel) obj)._created = (DateTime?)val;
			case "_modified":
				return (obj, val) => ((PetParameterLevel) obj)._modified = (DateTime?)val;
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
  /// The getter throws InvalidOperationException while _id is null, so check IdAssigned on an
  /// entity that has not yet received a key.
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

  /// <summary>
  /// Null marks an entity with no key yet, and the PrimaryKey mark ties this field to the id
  /// column.
  /// </summary>
  [Column("id"), PrimaryKey]
  protected int? _id;
  /// <summary>
  /// A plain int with no range check, so any value is stored unchanged.
  /// </summary>
  public int PetState { 
  	get {
  		return _petState;
  	}
  	
  	set {
  		_petState = value;
  	}
  }

  [Column("pet_state")]
  protected int _petState;
  public int PetParameterId { 
  	get {
  		return _petParameterId;
  	}
  	
  	set {
  		_petParameterId = value;
  	}
  }

  [Column("pet_parameter_id")]
  protected int _petParameterId;
  /// <summary>
  /// Level and ExperienceValue are independent ints. Nothing here derives one from the other or
  /// keeps either one non-negative.
  /// </summary>
  public int Level { 
  	get {
  		return _level;
  	}
  	
  	set {
  		_level = value;
  	}
  }

  [Column("level")]
  protected int _level;
  public int ExperienceValue { 
  	get {
  		return _experienceValue;
  	}
  	
  	set {
  		_experienceValue = value;
  	}
  }

  [Column("experience_value")]
  protected int _experienceValue;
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
  /// Equal only for the exact PetParameterLevel type with all seven fields matching, Created and
  /// Modified included. Two rows with the same state, parameter and level but different timestamps
  /// are unequal.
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
	
  	if (obj.GetType() != typeof(PetParameterLevel))
  	{
  		return false;
  	}
  	
  	var impl = (PetParameterLevel)obj;
  	
  	return 
	    this._id == impl._id
	&&  this._petState == impl._petState
	&&  this._petParameterId == impl._petParameterId
	&&  this._level == impl._level
	&&  this._experienceValue == impl._experienceValue
	&&  this._created == impl._created
	&&  this._modified == impl._modified;
  }

  /// <summary>
  /// XORs the same seven field hashes that Equals compares. Ints hash to themselves, so Level 3 and
  /// ExperienceValue 3 cancel out. Any mutation changes the hash of an instance already stored in a
  /// hash set.
  /// </summary>
  public override int GetHashCode()
  {
  	return
		this._id.GetHashCode()
	^	this._petState.GetHashCode()
	^	this._petParameterId.GetHashCode()
	^	this._level.GetHashCode()
	^	this._experienceValue.GetHashCode()
	^	this._created.GetHashCode()
	^	this._modified.GetHashCode();	
  }

  #endregion
  
  #region To String 

  /// <summary>
  /// Writes raw values, so a null _id or timestamp appears as empty text.
  /// </summary>
  public override string ToString()
  {
  	return string.Format("[PetParameterLevel: " 
  		+ " _id={0}"
  		+ ", _petState={1}"
  		+ ", _petParameterId={2}"
  		+ ", _level={3}"
  		+ ", _experienceValue={4}"
  		+ ", _created={5}"
  		+ ", _modified={6}"
		+ "]",
  		this._id, 
  		this._petState, 
  		this._petParameterId, 
  		this._level, 
  		this._experienceValue, 
  		this._created, 
  		this._modified);
  }

  #endregion

}
