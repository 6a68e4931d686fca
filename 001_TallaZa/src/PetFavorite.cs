/*
 * Holds one row of the pet_favorites table, made up of an id, a name and created and modified
 * timestamps. Properties wrap Column-tagged protected fields, and the nested provider exposes
 * per-field delegates that the data layer uses to read and write them. The id must be assigned
 * before Id can be read, while equality and hashing compare the raw fields.
 */
using System;
using TallaZa.Data;
using TallaZa.Data.SQLite;

[Table ("pet_favorites", OptIn = true, CheckCollationAttribute=false, CheckPrimaryKeyAttribute=true, CheckAutoIncrementAttribute=false, CheckIndexedAttribute=false, CheckNotNullAttribute=false, CheckMaxStringLengthAttribute=false, MappedFieldAccessorProviderType=typeof(MappedFieldAccessorProvider))]
public class PetFavorite : IEntity, IIdAssignableEntity, IHasContext<GameContext>
{
    [Column ("id"), PrimaryKey]
    protected int? _id;
    /// <summary>
    /// Can be null; Equals, GetHashCode and ToString all accept a null name.
    /// </summary>
    [Column ("name")]
    protected string _name;
    [Column ("created")]
    protected DateTime? _created;
    [Column ("modified")]
    protected DateTime? _modified;

    public PetFavorite ()
    {
    }

	public GameContext Context { get; set; }

	/// <summary>
	/// Throws InvalidOperationException until a value has been set, either through the setter or
	/// through the mapper's _id delegate. IdAssigned lets callers check this without catching the
	/// exception.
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

	public string Name
	{
		get { return this._name; }
		set { this._name = value; }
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
			
		// An exact runtime type check, so a subclass instance is never equal to a base instance.
		if (obj.GetType () != typeof(PetFavorite))
			return false;
		
		var other = (PetFavorite)obj;
		// String == compares by ordinal value, so two different string objects holding "Rex"
		// match, and two null names also match.
		return
			(this._id == other._id) &&
			(this._name == other._name) &&
			(this._created == other._created) &&
			(this._modified == other._modified);
	}

	/// <summary>
	/// A null name adds 0 to the XOR instead of throwing. Because of this, a favorite with a null
	/// name and one with an empty name can hash the same while staying unequal.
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
			(!object.ReferenceEquals (_name, null) ? _name.GetHashCode () : 0) ^
			_created.GetHashCode () ^
			_modified.GetHashCode ();
	}
	
	public override string ToString()
	{
		return string.Format("[PetFavorite:  _id={0}, _name={1}, _created={2}, _modified={3}]", _id, _name, _created, _modified);
	}

	#region Mapped field accessor provider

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
								return (object)((PetFavorite)obj)._id;
							};
				case "_name":
					return
						obj =>
							{
								return (object)((PetFavorite)obj)._name;
							};
				case "_created":
					return
						obj =>
							{
								return (object)((PetFavorite)obj)._created;
							};
				case "_modified":
					return
						obj =>
							{
								return (object)((PetFavorite)obj)._modified;
							};
			default:
				throw new NotSupportedException ("not supported field: " + propOrFieldInfo.Name);
			}
		}

		/// <summary>
		/// Each returned action casts val straight to the field's type. _id needs a boxed int,
		/// _name needs a string or null, and the timestamps need a DateTime or null.
		/// </summary>
		public Action<object,object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name)
			{
				case "_id":
					return
						(obj, val) =>
							{
								((PetFavorite)obj)._id = (int)val;
							};
				case "_name":
					return
						(obj, val) =>
							{
								((PetFavorite)obj)._name = (string)val;
							};
				case "_created":
					return
						(obj, val) =>
							{
								((PetFavorite)obj)._created = (DateTime?)val;
							};
				case "_modified":
					return
						(obj, val) =>
							{
								((PetFavorite)obj)._modified = (DateTime?)val;
							};
			default:
				throw new NotSupportedException ("not supported field: " + propOrFieldInfo.Name);
			}
		}
	}
	#endregion
}
