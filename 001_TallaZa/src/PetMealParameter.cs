/*
 * Holds one row of the pet_meal_parameters table. Each row ties a meal id to a parameter and the
 * amount it rises by, plus a separate diary parameter and its rise amount. Every column, including
 * the foreign ids and amounts, is nullable. Properties pass values straight through to
 * Column-tagged fields, and the nested provider supplies the data layer's per-field delegates.
 * Equality, hashing and ToString all use the raw fields, so none of them depend on Id being
 * assigned.
 */
using System;
using TallaZa.Data;
using TallaZa.Data.SQLite;

[Table ("pet_meal_parameters", OptIn = true, CheckCollationAttribute=false, CheckPrimaryKeyAttribute=true, CheckAutoIncrementAttribute=false, CheckIndexedAttribute=false, CheckNotNullAttribute=false, CheckMaxStringLengthAttribute=false, MappedFieldAccessorProviderType=typeof(MappedFieldAccessorProvider))]
public class PetMealParameter : IEntity, IIdAssignableEntity, IHasContext<GameContext>
{
    /// <summary>
    /// Unlike the other columns, _id is only exposed through a non-nullable property that throws
    /// when it is unset. The remaining fields keep null as a value that can be read.
    /// </summary>
    [Column ("id"), PrimaryKey]
    protected int? _id;
    [Column ("pet_meal_id")]
    protected int? _petMealId;
    [Column ("pet_parameter_id")]
    protected int? _petParameterId;
    /// <summary>
    /// Null means the row holds no rise amount; the property returns it unchanged, and no default
    /// of 0 is filled in.
    /// </summary>
    [Column ("parameter_rise_value")]
    protected int? _parameterRiseValue;
    [Column ("pet_diary_parameter_id")]
    protected int? _petDiaryParameterId;
    [Column ("pet_diary_parameter_rise_value")]
    protected int? _petDiaryParameterRiseValue;
    [Column ("created")]
    protected DateTime? _created;
    [Column ("modified")]
    protected DateTime? _modified;

    public PetMealParameter ()
    {
    }

	public GameContext Context { get; set; }

	/// <summary>
	/// Reading Id throws InvalidOperationException until it is set. Assigning through the setter or
	/// through the mapper's _id delegate makes IdAssigned true, and nothing shown ever makes it
	/// false again.
	/// </summary>
	public virtual int Id
	{
		get
		{
			if (!_id.HasValue)
				throw new InvalidOperationException ("Id not yet assigned.");
			return _id.Value;
		}
		set
		{
			_id = value;
		}
	}
	
	public bool IdAssigned
	{
		get { return _id.HasValue; }
	}

	public int? PetMealId
	{
		get { return this._petMealId; }
		set { this._petMealId = value; }
	}

	public int? PetParameterId
	{
		get { return this._petParameterId; }
		set { this._petParameterId = value; }
	}

	public int? ParameterRiseValue
	{
		get { return this._parameterRiseValue; }
		set { this._parameterRiseValue = value; }
	}

	public int? PetDiaryParameterId
	{
		get { return this._petDiaryParameterId; }
		set { this._petDiaryParameterId = value; }
	}

	public int? PetDiaryParameterRiseValue
	{
		get { return this._petDiaryParameterRiseValue; }
		set { this._petDiaryParameterRiseValue = value; }
	}

	public DateTime? Created
	{
		get { return this._created; }
		set { this._created = value; }
	}

	public DateTime? Modified
	{
		get { return this._modified; }
		set { this._modified = value; }
	}

	public override bool Equals(object obj)
	{
		//
		// See the full list of guidelines at
		//   http://go.microsoft.com/fwlink/?LinkID=85237  
		// and also the guidance for operator== at
		//   http://go.microsoft.com/fwlink/?LinkId=85238
		//
		
		if (obj == null)
			return false;
		
		if (object.ReferenceEquals (this, obj))
			return true;
			
		// An exact runtime type check, so a subclass instance never equals a base instance even
		// with the same field values.
		if (obj.GetType () != typeof(PetMealParameter))
			return false;
		
		var other = (PetMealParameter)obj;
		// Lifted == on int? treats two nulls as equal and null versus 0 as unequal. For example,
		// rows whose ParameterRiseValue are null and 0 differ, even when every other field
		// matches.
		return
			(this._id == other._id) &&
			(this._petMealId == other._petMealId) &&
			(this._petParameterId == other._petParameterId) &&
			(this._parameterRiseValue == other._parameterRiseValue) &&
			(this._petDiaryParameterId == other._petDiaryParameterId) &&
			(this._petDiaryParameterRiseValue == other._petDiaryParameterRiseValue) &&
			(this._created == other._created) &&
			(this._modified == other._modified);
	}

	/// <summary>
	/// XOR of the field hashes, with each null nullable adding 0. A null ParameterRiseValue and a
	/// ParameterRiseValue of 0 therefore hash alike, and Equals still separates them. Equal objects
	/// always get equal hashes.
	/// </summary>
	public override int GetHashCode()
	{
		//
		// See the full list of guidelines at
		//   http://go.microsoft.com/fwlink/?LinkID=85237
		// and also the guidance for operator== at
		//   http://go.microsoft.com/fwlink/?LinkId=85238
		//
		
		return
			_id.GetHashCode () ^
			_petMealId.GetHashCode () ^
			_petParameterId.GetHashCode () ^
			_parameterRiseValue.GetHashCode () ^
			_petDiaryParameterId.GetHashCode () ^
			_petDiaryParameterRiseValue.GetHashCode () ^
			_created.GetHashCode () ^
			_modified.GetHashCode ();
	}
	
	public override string ToString()
	{
		// Prints the raw fields, so an unassigned id or a null column appears as an empty slot
		// instead of throwing the way Id would.
		return string.Format("[PetMealParameter:  _id={0}, _petMealId={1}, _petParameterId={2}, _parameterRiseValue={3}, _petDiaryParameterId={4}, _petDiaryParameterRiseValue={5}, _created={6}, _modified={7}]", _id, _petMealId, _petParameterId, _parameterRiseValue, _petDiaryParameterId, _petDiaryParameterRiseValue, _created, _modified);
	}

	#region Mapped field accessor provider

	/// <summary>
	/// Getter lambdas box each nullable field. A null field becomes a null object, and an int? that
	/// has a value becomes a boxed int, so callers never see a boxed Nullable.
	/// </summary>
	class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
	{
		public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name)
			{
				case "_id":
					return
						obj =>
							{
								return (object)((PetMealParameter)obj)._id;
							};
				case "_petMealId":
					return
						obj =>
							{
								return (object)((PetMealParameter)obj)._petMealId;
							};
				case "_petParameterId":
					return
						obj =>
							{
								return (object)((PetMealParameter)obj)._petParameterId;
							};
				case "_parameterRiseValue":
					return
						obj =>
							{
								return (object)((PetMealParameter)obj)._parameterRiseValue;
							};
				case "_petDiaryParameterId":
					return
						obj =>
							{
								return (object)((PetMealParameter)obj)._petDiaryParameterId;
							};
				case "_petDiaryParameterRiseValue":
					return
						obj =>
							{
								return (object)((PetMealParameter)obj)._petDiaryParameterRiseValue;
							};
				case "_created":
					return
						obj =>
							{
								return (object)((PetMealParameter)obj)._created;
							};
				case "_modified":
					return
						obj =>
							{
								return (object)((PetMealParameter)obj)._modified;
							};
			default:
				throw new NotSupportedException ("not supported field: " + propOrFieldInfo.Name);
			}
		}

		/// <summary>
		/// Setter lambdas cast val to each field's type. The int? casts accept either a boxed int
		/// or null, so a null column leaves the field unset.
		/// </summary>
		public Action<object,object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name)
			{
				// This is the only case cast to a non-nullable int, so val must be a boxed integer
				// here. The result always marks the id as assigned.
				case "_id":
					return
						(obj, val) =>
							{
								((PetMealParameter)obj)._id = (int)val;
							};
				case "_petMealId":
					return
						(obj, val) =>
							{
								((PetMealParameter)obj)._petMealId = (int?)val;
							};
				case "_petParameterId":
					return
						(obj, val) =>
							{
								((PetMealParameter)obj)._petParameterId = (int?)val;
							};
				case "_parameterRiseValue":
					return
						(obj, val) =>
							{
								((PetMealParameter)obj)._parameterRiseValue = (int?)val;
							};
				case "_petDiaryParameterId":
					return
						(obj, val) =>
							{
								((PetMealParameter)obj)._petDiaryParameterId = (int?)val;
							};
				case "_petDiaryParameterRiseValue":
					return
						(obj, val) =>
							{
								((PetMealParameter)obj)._petDiaryParameterRiseValue = (int?)val;
							};
				case "_created":
					return
						(obj, val) =>
							{
								((PetMealParameter)obj)._created = (DateTime?)val;
							};
				case "_modified":
					return
						(obj, val) =>
							{
								((PetMealParameter)obj)._modified = (DateTime?)val;
							};
			// Only the eight Column-tagged field names have cases; any other name throws
			// NotSupportedException when the setter is requested.
			default:
				throw new NotSupportedException ("not supported field: " + propOrFieldInfo.Name);
			}
		}
	}
	#endregion
}
