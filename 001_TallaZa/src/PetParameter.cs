/*
 * Maps one row of the pet_parameters table to an object holding an id, a name and two timestamps.
 * The Table attribute names the nested accessor provider, which gives the data layer a getter and
 * a setter delegate for each column field, chosen by the field's name. Equality, hashing and
 * ToString all read the same four fields.
 */
using System;
using UnityEngine;
using TallaZa.Data;
using TallaZa.Data.SQLite;

[Table("pet_parameters", OptIn = true, CheckPrimaryKeyAttribute = true, MappedFieldAccessorProviderType = typeof(PetParameter.MappedFieldAccessorProvider))]
public class PetParameter : IEntity, IIdAssignableEntity, IHasContext<GameContext>
{
	public PetParameter() { }


	#region Columns
	[PrimaryKey]
	[Column("id")]
	protected int? _id;

	[Column("name")]
	protected string _name;

	[Column("created")]
	protected DateTime? _created;

	[Column("modified")]
	protected DateTime? _modified;
	#endregion

	public GameContext Context { get; set; }
	/// <summary>
	/// Reading Id before it is assigned throws InvalidOperationException, so code that may hold a
	/// new, unsaved object should check IdAssigned first.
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
		set { _id = value; }
	}
	public bool IdAssigned { get { return _id.HasValue ; } }
	public string Name
	{
		get { return _name; }
		set { _name = value; }
	}
	public DateTime? Created
	{
		get { return _created; }
		set { _created = value; }
	}
	public DateTime? Modified
	{
		get { return _modified; }
		set { _modified = value; }
	}

	public override bool Equals(object obj)
	{
		if (obj == null)
		{
			return false;
		}
		if ((object)this == obj)
		{
			return true;
		}
		// The exact type test means an instance of a subclass never equals a PetParameter, even
		// when every field matches.
		if (obj.GetType() != typeof(PetParameter))
		{
			return false;
		}


		PetParameter compareObj = (PetParameter)obj;
		// Lifted nullable comparisons make two unset ids or timestamps count as equal, so two new
		// objects both named "Cat" with nothing else set are equal.
		return 
			_id == compareObj._id
			&& _name == compareObj._name
			&& _created == compareObj._created
			&& _modified == compareObj._modified ; 
	}

	public override int GetHashCode()
	{
		// Hashes the same fields as Equals, so equal objects hash alike, and an unset nullable
		// adds 0. Because the fields are mutable, changing one after the object is put into a hash
		// set changes its hash.
		return
			_id.GetHashCode()
			^ (_name != null ? _name.GetHashCode() : 0)
			^ _created.GetHashCode()
			^ _modified.GetHashCode() ; 
	}

	public override string ToString()
	{
		return string.Format("[PetParameter:  _id={0}, _name={1}, _created={2}, _modified={3}]", _id, _name, _created, _modified);
	}


	private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
	{
		#region IMappedFieldAccessorProvider implementation

		public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name)
			{
			case "_id":
				return (object obj) => {
					return ((PetParameter) obj)._id;
				};
			case "_name":
				return (object obj) => {
					return ((PetParameter) obj)._name;
				};
			case "_created":
				return (object obj) => {
					return ((PetParameter) obj)._created;
				};
			case "_modified":
				return (object obj) => {
					return ((PetParameter) obj)._modified;
				};
			}

			// Reached for any name outside the four mapped fields, so a new column field needs a
			// case here and in GetSetFunc.
			throw new System.NotSupportedException("not supported field: "+propOrFieldInfo.Name);
		}

		public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name)
			{
			case "_id":
				// The value must be a boxed int; a null value throws rather than clearing the id.
				return (obj, val) => {
					((PetParameter) obj)._id = (int) val;
				};
			case "_name":
				return (obj, val) => {
					((PetParameter) obj)._name = (string) val;
				};
			case "_created":
				return (obj, val) => {
					((PetParameter) obj)._created = (DateTime?) val;
				};
			case "_modified":
				return (obj, val) => {
					((PetParameter) obj)._modified = (DateTime?) val;
				};
			}

			throw new System.NotSupportedException("not supported field: "+propOrFieldInfo.Name);
		}

		#endregion
	}
}
