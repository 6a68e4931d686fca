/*
 * Maps one row of pet_parameter_patterns to an object carrying an id, four integer parameter
 * levels and created and modified timestamps. The Table attribute names the nested provider, whose
 * two switches return getter and setter delegates keyed on the field's name, so each column field
 * needs a case in both. Equals, GetHashCode and ToString cover the same seven fields, which keeps
 * equality and hashing consistent.
 */
using System;
using UnityEngine;
using TallaZa.Data;
using TallaZa.Data.SQLite;

[Table("pet_parameter_patterns", OptIn = true, CheckPrimaryKeyAttribute = true, MappedFieldAccessorProviderType = typeof(PetParameterPattern.MappedFieldAccessorProvider))]
public class PetParameterPattern : IEntity, IIdAssignableEntity, IHasContext<GameContext>
{
	public PetParameterPattern() { }


	#region Columns
	[PrimaryKey]
	[Column("id")]
	protected int? _id;

	/// <summary>
	/// The four level columns are plain ints, so an unset level reads as 0 rather than null, and
	/// their setter delegates require a boxed int.
	/// </summary>
	[Column("parameter_level1")]
	protected int _parameterLevel1;

	[Column("parameter_level2")]
	protected int _parameterLevel2;

	[Column("parameter_level3")]
	protected int _parameterLevel3;

	[Column("parameter_level4")]
	protected int _parameterLevel4;

	[Column("created")]
	protected DateTime? _created;

	[Column("modified")]
	protected DateTime? _modified;
	#endregion

	public GameContext Context { get; set; }
	/// <summary>
	/// Throws InvalidOperationException until an id has been set, either through this setter or
	/// through the provider's _id setter delegate; IdAssigned reports which state applies.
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
	public int ParameterLevel1
	{
		get { return _parameterLevel1; }
		set { _parameterLevel1 = value; }
	}
	public int ParameterLevel2
	{
		get { return _parameterLevel2; }
		set { _parameterLevel2 = value; }
	}
	public int ParameterLevel3
	{
		get { return _parameterLevel3; }
		set { _parameterLevel3 = value; }
	}
	public int ParameterLevel4
	{
		get { return _parameterLevel4; }
		set { _parameterLevel4 = value; }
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
		if (obj.GetType() != typeof(PetParameterPattern))
		{
			return false;
		}


		PetParameterPattern compareObj = (PetParameterPattern)obj;
		// The comparisons run in field order and stop at the first mismatch; a null _id on both
		// sides compares equal through the lifted operator.
		return 
			_id == compareObj._id
			&& _parameterLevel1 == compareObj._parameterLevel1
			&& _parameterLevel2 == compareObj._parameterLevel2
			&& _parameterLevel3 == compareObj._parameterLevel3
			&& _parameterLevel4 == compareObj._parameterLevel4
			&& _created == compareObj._created
			&& _modified == compareObj._modified ; 
	}

	public override int GetHashCode()
	{
		// XOR of the seven field hashes, in which identical level values cancel out: levels 2, 2,
		// 5, 5 contribute 0, the same as levels 7, 7, 1, 1, so such objects collide but stay
		// unequal under Equals.
		return
			_id.GetHashCode()
			^ _parameterLevel1.GetHashCode()
			^ _parameterLevel2.GetHashCode()
			^ _parameterLevel3.GetHashCode()
			^ _parameterLevel4.GetHashCode()
			^ _created.GetHashCode()
			^ _modified.GetHashCode() ; 
	}

	public override string ToString()
	{
		// Prints the raw field values; an unset id or timestamp formats as an empty string.
		return string.Format("[PetParameterPattern:  _id={0}, _parameterLevel1={1}, _parameterLevel2={2}, _parameterLevel3={3}, _parameterLevel4={4}, _created={5}, _modified={6}]", _id, _parameterLevel1, _parameterLevel2, _parameterLevel3, _parameterLevel4, _created, _modified);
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
					return ((PetParameterPattern) obj)._id;
				};
			case "_parameterLevel1":
				return (object obj) => {
					return ((PetParameterPattern) obj)._parameterLevel1;
				};
			case "_parameterLevel2":
				return (object obj) => {
					return ((PetParameterPattern) obj)._parameterLevel2;
				};
			case "_parameterLevel3":
				return (object obj) => {
					return ((PetParameterPattern) obj)._parameterLevel3;
				};
			case "_parameterLevel4":
				return (object obj) => {
					return ((PetParameterPattern) obj)._parameterLevel4;
				};
			case "_created":
				return (object obj) => {
					return ((PetParameterPattern) obj)._created;
				};
			case "_modified":
				return (object obj) => {
					return ((PetParameterPattern) obj)._modified;
				};
			}

			// Thrown for any field name not listed, including the public property names, because
			// the switch matches only the underscore field names.
			throw new System.NotSupportedException("not supported field: "+propOrFieldInfo.Name);
		}

		public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name)
			{
			case "_id":
				// Unboxes to int before widening to int?, so a null or non-int value throws
				// instead of clearing the id.
				return (obj, val) => {
					((PetParameterPattern) obj)._id = (int) val;
				};
			case "_parameterLevel1":
				return (obj, val) => {
					((PetParameterPattern) obj)._parameterLevel1 = (int) val;
				};
			case "_parameterLevel2":
				return (obj, val) => {
					((PetParameterPattern) obj)._parameterLevel2 = (int) val;
				};
			case "_parameterLevel3":
				return (obj, val) => {
					((PetParameterPattern) obj)._parameterLevel3 = (int) val;
				};
			case "_parameterLevel4":
				return (obj, val) => {
					((PetParameterPattern) obj)._parameterLevel4 = (int) val;
				};
			case "_created":
				return (obj, val) => {
					((PetParameterPattern) obj)._created = (DateTime?) val;
				};
			case "_modified":
				return (obj, val) => {
					((PetParameterPattern) obj)._modified = (DateTime?) val;
				};
			}

			throw new System.NotSupportedException("not supported field: "+propOrFieldInfo.Name);
		}

		#endregion
	}
}
