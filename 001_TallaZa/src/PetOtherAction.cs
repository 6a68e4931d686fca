/////////////////////////////////////////////////////////////
// THIS FILE WAS SCAFFOLDED AUTOMATICALLY; MODIFY AT WILL. //
/////////////////////////////////////////////////////////////

using System;
using TallaZa.Data;
using TallaZa.Data.SQLite;

/// <summary>
/// Binds the class to the pet_other_actions table, with the nested provider supplying field access.
/// Only the primary-key check is enabled.
/// </summary>
[Table("pet_other_actions", OptIn = true, 
      CheckCollationAttribute = false, 
      CheckPrimaryKeyAttribute = true, 
      CheckAutoIncrementAttribute = false, 
      CheckIndexedAttribute = false, 
      CheckNotNullAttribute = false, 
      CheckMaxStringLengthAttribute = false, 
      MappedFieldAccessorProviderType = typeof (MappedFieldAccessorProvider))]
public class PetOtherAction : IEntity, IIdAssignableEntity, IHasContext<GameContext> 
{
  #region Constructors 

  public PetOtherAction()
  {
  }
  
  #endregion
  
  #region Private Classes 

  /// <summary>
  /// Delegates are keyed by C# field name, for example "_petDiaryParameterId". Any unlisted name
  /// throws NotSupportedException, so a new column needs cases in both switches.
  /// </summary>
  private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
	{
		public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name)
			{
			case "_id":
				return (obj) => ((PetOtherAction) obj)._id;
			case "_name":
				return (obj) => ((PetOtherAction) obj)._name;
			case "_petDiaryParameterId":
				return (obj) => ((PetOtherAction) obj)._petDiaryParameterId;
			case "_parameterRiseValue":
				return (obj) => ((PetOtherAction) obj)._parameterRiseValue;
			case "_created":
				return (obj) => ((PetOtherAction) obj)._created;
			case "_modified":
				return (obj) => ((PetOtherAction) obj)._modified;
			}
			
			throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}
		
		public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name)
			{
			case "_id":
				return (obj, val) => ((PetOtherAction) obj)._id = (int)val;
			case "_name":
				// A null name passes through the string cast, while a value that is not a string
				// throws InvalidCastException.
				return (obj, val) => ((PetOtherAction) obj)._name = (string)val;
			case "_petDiaryParameterId":
				// Unlike _id, the two parameter fields unbox to int?, so a null from the store
				// leaves them unset instead of throwing.
				return (obj, val) => ((PetOtherAction) obj)._petDiaryParameterId = (int?)val;
			case "_parameterRiseValue":
				return (obj, val) => ((PetOtherAction) obj)._parameterRiseValue = (int?)val;
			case "_created":
				return (obj, val) => ((PetOtherAction) obj)._created = (DateTime?)val;
			case "_modified":
				return (obj, val) => ((PetOtherAction) obj)._modified = (DateTime?)val;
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
  /// Throws InvalidOperationException until a key has been set. IdAssigned reports whether reading
  /// is allowed.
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
  public string Name { 
  	get {
  		return _name;
  	}
  	
  	set {
  		_name = value;
  	}
  }

  [Column("name")]
  protected string _name;
  /// <summary>
  /// Nullable, so an action may carry no parameter id. Nothing ties it to ParameterRiseValue, and
  /// either one can be null on its own.
  /// </summary>
  public int? PetDiaryParameterId { 
  	get {
  		return _petDiaryParameterId;
  	}
  	
  	set {
  		_petDiaryParameterId = value;
  	}
  }

  [Column("pet_diary_parameter_id")]
  protected int? _petDiaryParameterId;
  public int? ParameterRiseValue { 
  	get {
  		return _parameterRiseValue;
  	}
  	
  	set {
  		_parameterRiseValue = value;
  	}
  }

  [Column("parameter_rise_value")]
  protected int? _parameterRiseValue;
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
  /// Value equality over all six fields, requiring the exact runtime type. _name uses string ==,
  /// which is ordinal and case-sensitive, so "Walk" and "walk" differ, while two null names are
  /// equal.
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
	
  	if (obj.GetType() != typeof(PetOtherAction))
  	{
  		return false;
  	}
  	
  	var impl = (PetOtherAction)obj;
  	
  	return 
	    this._id == impl._id
	&&  this._name == impl._name
	&&  this._petDiaryParameterId == impl._petDiaryParameterId
	&&  this._parameterRiseValue == impl._parameterRiseValue
	&&  this._created == impl._created
	&&  this._modified == impl._modified;
  }

  /// <summary>
  /// _name is null-checked because calling GetHashCode on a null string would throw. A null name
  /// contributes 0, as do empty nullable fields. The hash covers the same fields as Equals and
  /// changes whenever one of them is set.
  /// </summary>
  public override int GetHashCode()
  {
  	return
		this._id.GetHashCode()
	^	(!object.ReferenceEquals(this._name, null) ? this._name.GetHashCode() : 0)
	^	this._petDiaryParameterId.GetHashCode()
	^	this._parameterRiseValue.GetHashCode()
	^	this._created.GetHashCode()
	^	this._modified.GetHashCode();	
  }

  #endregion
  
  #region To String 

  /// <summary>
  /// A null _name or an empty nullable field is written as empty text.
  /// </summary>
  public override string ToString()
  {
  	return string.Format("[PetOtherAction: " 
  		+ " _id={0}"
  		+ ", _name={1}"
  		+ ", _petDiaryParameterId={2}"
  		+ ", _parameterRiseValue={3}"
  		+ ", _created={4}"
  		+ ", _modified={5}"
		+ "]",
  		this._id, 
  		this._name, 
  		this._petDiaryParameterId, 
  		this._parameterRiseValue, 
  		this._created, 
  		this._modified);
  }

  #endregion

}
