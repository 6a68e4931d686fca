//This file was auto-generated.
using System;
using TallaZa.Data;
using TallaZa.Data.SQLite;
using TallaZa.CodeGenerator;

/// <summary>
/// Maps PetAction to the "pet_actions" table and names the nested MappedFieldAccessorProvider as
/// its accessor provider, so every [Column] field here must also appear in both switches of that
/// provider, or GetGetFunc/GetSetFunc throws NotSupportedException for the missing name.
/// </summary>
[Table("pet_actions", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(PetAction.MappedFieldAccessorProvider))]
public class PetAction : IEntity, IIdAssignableEntity, IHasContext<GameContext>
{
	/// <summary>
	/// Null means no id has been assigned yet: the Id getter throws in that state, and IdAssigned
	/// reports it without throwing.
	/// </summary>
	[PrimaryKey]
	[Column("id")]
	protected int? _id;
	
	[Column("name")]
	protected string _name;
	
	[Column("pet_parameter_id")]
	protected int? _petParameterId;
	
	[Column("parameter_rise_value")]
	protected int? _parameterRiseValue;
	
	[Column("created")]
	protected DateTime? _created;
	
	[Column("modified")]
	protected DateTime? _modified;

	public PetAction()
	{
	}
	
	/// <summary>
	/// The getter folds a null column value into 0, so a caller reading this property cannot tell
	/// an unset parameter id from a stored 0. The setter always stores a non-null value.
	/// </summary>
	[ProtectFromCodeGenerator]
	public int PetParameterId {
		get {
			// For example, a row whose pet_parameter_id was never set gives _petParameterId ==
			// null, so this returns 0.
			return _petParameterId ?? default(int);
		}
		set {
			_petParameterId = value;
		}
	}
	
	[ProtectFromCodeGenerator]
	public int ParameterRiseValue {
		get {
			// As with PetParameterId, a null rise value reads as 0, and the nullable field keeps
			// the difference.
			return _parameterRiseValue ?? default(int);
		}
		set {
			_parameterRiseValue = value;
		}
	}

	/// <summary>
	/// Context is not a column and is left out of Equals, GetHashCode and ToString, so two entities
	/// bound to different contexts can still compare equal.
	/// </summary>
	public GameContext Context { get; set; }

	public virtual int Id {
		get { 
			if(!_id.HasValue)
			{
				// Check IdAssigned before reading Id on an entity that has not yet received its
				// key.
				throw new InvalidOperationException("Id not yet assigned.");
			}
			return _id.Value; 
		}
		set { _id = value; }
	}

	public bool IdAssigned { get { return _id.HasValue; } }
	
	public string Name {
		get { 
			return _name;
		}
		set { _name = value; }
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
	/// Two instances are equal when all six mapped fields match by value. Two unassigned entities
	/// (both _id null) count as equal when their other fields also agree.
	/// </summary>
	public override bool Equals (object obj)
	{
		if (obj == null) {
			return false;
		}
		
		if (object.ReferenceEquals (this, obj)) {
			return true;
		}
		
		// An exact type test rather than "is", so an instance of a subclass (Id is virtual) is
		// never equal to a plain PetAction.
		if (obj.GetType () != typeof(PetAction)) {
			return false;
		}

		PetAction other = (PetAction)obj;
		return 
			(this._id == other._id) &&
			(this._name == other._name) &&
			(this._petParameterId == other._petParameterId) &&
			(this._parameterRiseValue == other._parameterRiseValue) &&
			(this._created == other._created) &&
			(this._modified == other._modified)
;
	}

	/// <summary>
	/// XOR-combines the same six fields that Equals compares, so equal objects always hash alike.
	/// XOR does not depend on order, so _petParameterId = 3 with _parameterRiseValue = 5 hashes the
	/// same as 5 with 3.
	/// </summary>
	public override int GetHashCode ()
	{
		unchecked {
			int hash = 0;
			hash ^= _id.GetHashCode();
			// Only the string needs a null guard. The nullable struct fields return 0 from
			// GetHashCode when empty instead of throwing.
			hash ^= !object.ReferenceEquals(_name, null) ? _name.GetHashCode() : 0;
			hash ^= _petParameterId.GetHashCode();
			hash ^= _parameterRiseValue.GetHashCode();
			hash ^= _created.GetHashCode();
			hash ^= _modified.GetHashCode();

			return hash;
		}
	}

	public override string ToString ()
	{
		// Prints the raw fields rather than the properties, so an unset id shows as empty instead
		// of throwing as Id would.
		return string.Format (
			"[PetAction:" +
			"  _id={0}" + 
			", _name={1}" + 
			", _petParameterId={2}" + 
			", _parameterRiseValue={3}" + 
			", _created={4}" + 
			", _modified={5}" + 
			"]",
			_id, _name, _petParameterId, _parameterRiseValue, _created, _modified
		);
	}
	
	private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
	{
		public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch(propOrFieldInfo.Name)
			{
			case "_id":
				// A null int? boxes to a null object, so the mapper sees null for an empty column.
				return (obj) => ((PetAction)obj)._id;
			case "_name":
				return (obj) => ((PetAction)obj)._name;
			case "_petParameterId":
				return (obj) => ((PetAction)obj)._petParameterId;
			case "_parameterRiseValue":
				return (obj) => ((PetAction)obj)._parameterRiseValue;
			case "_created":
				return (obj) => ((PetAction)obj)._created;
			case "_modified":
				return (obj) => ((PetAction)obj)._modified;
			default:
				// Reached for any field name not listed above, including a newly added column
				// whose case was not added here.
				throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
			}
		}

		public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch(propOrFieldInfo.Name)
			{
			case "_id":
				// Expects a boxed int and stores it into the nullable field.
				return (obj, val) => ((PetAction)obj)._id = (int)val;
			case "_name":
				return (obj, val) => ((PetAction)obj)._name = (string)val;
			case "_petParameterId":
				// The nullable cast accepts either null or a boxed int.
				return (obj, val) => ((PetAction)obj)._petParameterId = (int?)val;
			case "_parameterRiseValue":
				return (obj, val) => ((PetAction)obj)._parameterRiseValue = (int?)val;
			case "_created":
				return (obj, val) => ((PetAction)obj)._created = (DateTime?)val;
			case "_modified":
				return (obj, val) => ((PetAction)obj)._modified = (DateTime?)val;
			default:
				throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
			}
		}
	}
}
