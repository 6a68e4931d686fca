/*
 * Holds one row of the pet_evolutions table as an entity that links a pattern id to a before pet
 * id and an after pet id, with created and modified timestamps. Public properties wrap protected
 * fields tagged with Column attributes. The nested provider gives the data layer typed getter and
 * setter delegates, looked up by those field names. The id stays unset until it is assigned, and
 * equality and hashing cover every mapped field.
 */
using System;
using TallaZa.Data;
using TallaZa.Data.SQLite;

/// <summary>
/// The attribute names the nested MappedFieldAccessorProvider, so each Column-tagged field below
/// needs a case with exactly the same field name in both of its switches.
/// </summary>
[Table ("pet_evolutions", OptIn = true, CheckCollationAttribute=false, CheckPrimaryKeyAttribute=true, CheckAutoIncrementAttribute=false, CheckIndexedAttribute=false, CheckNotNullAttribute=false, CheckMaxStringLengthAttribute=false, MappedFieldAccessorProviderType=typeof(MappedFieldAccessorProvider))]
public class PetEvolution : IEntity, IIdAssignableEntity, IHasContext<GameContext>
{
    /// <summary>
    /// Nullable, so an entity with no id yet can be told apart from one whose id is 0; IdAssigned
    /// reports which of the two holds.
    /// </summary>
    [Column ("id"), PrimaryKey]
    protected int? _id;
    [Column ("pet_parameter_pattern_id")]
    protected int _petParameterPatternId;
    [Column ("before_pet_id")]
    protected int _beforePetId;
    [Column ("after_pet_id")]
    protected int _afterPetId;
    [Column ("created")]
    protected DateTime? _created;
    [Column ("modified")]
    protected DateTime? _modified;

    public PetEvolution ()
    {
    }

	public GameContext Context { get; set; }

	/// <summary>
	/// Reading the id before it is assigned throws InvalidOperationException, so test IdAssigned
	/// first. The setter always stores a value and cannot clear it back to unset.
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

	public int PetParameterPatternId
	{
		get { return this._petParameterPatternId; }
		set { this._petParameterPatternId = value; }
	}

	public int BeforePetId
	{
		get { return this._beforePetId; }
		set { this._beforePetId = value; }
	}

	public int AfterPetId
	{
		get { return this._afterPetId; }
		set { this._afterPetId = value; }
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
			
		// This is an exact type match rather than an is-test. Because Id is virtual and can be
		// overridden, an instance of a subclass never equals a plain PetEvolution, even when every
		// field matches.
		if (obj.GetType () != typeof(PetEvolution))
			return false;
		
		var other = (PetEvolution)obj;
		// Compares the raw fields, not Id, so comparing two unassigned entities never throws; they
		// are equal when their other values match. The timestamps take part too, so a copy whose
		// Modified value differs is not equal.
		return
			(this._id == other._id) &&
			(this._petParameterPatternId == other._petParameterPatternId) &&
			(this._beforePetId == other._beforePetId) &&
			(this._afterPetId == other._afterPetId) &&
			(this._created == other._created) &&
			(this._modified == other._modified);
	}

	/// <summary>
	/// The XOR of the field hashes keeps equal objects at equal hashes. XOR ignores order, so
	/// BeforePetId 3 with AfterPetId 5 hashes the same as 5 with 3, and an unassigned _id adds 0.
	/// Equals still tells such cases apart.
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
			_petParameterPatternId.GetHashCode () ^
			_beforePetId.GetHashCode () ^
			_afterPetId.GetHashCode () ^
			_created.GetHashCode () ^
			_modified.GetHashCode ();
	}
	
	public override string ToString()
	{
		return string.Format("[PetEvolution:  _id={0}, _petParameterPatternId={1}, _beforePetId={2}, _afterPetId={3}, _created={4}, _modified={5}]", _id, _petParameterPatternId, _beforePetId, _afterPetId, _created, _modified);
	}

	#region Mapped field accessor provider

	/// <summary>
	/// Each case returns a lambda that casts the object to PetEvolution and boxes one field. A name
	/// with no case throws NotSupportedException at the moment the delegate is requested, not when
	/// it is called.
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
								return (object)((PetEvolution)obj)._id;
							};
				case "_petParameterPatternId":
					return
						obj =>
							{
								return (object)((PetEvolution)obj)._petParameterPatternId;
							};
				case "_beforePetId":
					return
						obj =>
							{
								return (object)((PetEvolution)obj)._beforePetId;
							};
				case "_afterPetId":
					return
						obj =>
							{
								return (object)((PetEvolution)obj)._afterPetId;
							};
				case "_created":
					return
						obj =>
							{
								return (object)((PetEvolution)obj)._created;
							};
				case "_modified":
					return
						obj =>
							{
								return (object)((PetEvolution)obj)._modified;
							};
			default:
				throw new NotSupportedException ("not supported field: " + propOrFieldInfo.Name);
			}
		}

		/// <summary>
		/// Each setter unboxes val to the field's exact type. The integer fields need a boxed int,
		/// and the timestamps need a boxed DateTime or null. Because _id is cast to int, the mapper
		/// always leaves the id assigned.
		/// </summary>
		public Action<object,object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name)
			{
				case "_id":
					return
						(obj, val) =>
							{
								((PetEvolution)obj)._id = (int)val;
							};
				case "_petParameterPatternId":
					return
						(obj, val) =>
							{
								((PetEvolution)obj)._petParameterPatternId = (int)val;
							};
				case "_beforePetId":
					return
						(obj, val) =>
							{
								((PetEvolution)obj)._beforePetId = (int)val;
							};
				case "_afterPetId":
					return
						(obj, val) =>
							{
								((PetEvolution)obj)._afterPetId = (int)val;
							};
				case "_created":
					return
						(obj, val) =>
							{
								((PetEvolution)obj)._created = (DateTime?)val;
							};
				case "_modified":
					return
						(obj, val) =>
							{
								((PetEvolution)obj)._modified = (DateTime?)val;
							};
			default:
				throw new NotSupportedException ("not supported field: " + propOrFieldInfo.Name);
			}
		}
	}
	#endregion
}
