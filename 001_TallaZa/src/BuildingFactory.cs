/*
 * Entity for the "building_factories" table, linking a building to the item it yields, the
 * quantity, a recovery time in seconds and a required marbles count. The table attribute names the
 * nested provider, which hands the data layer a getter and setter delegate for each mapped field,
 * chosen by field name. Item and Building are resolved through the attached Context by stored id,
 * and their setters only copy the target's Id. The id stays null until assigned, and Id throws
 * until then.
 */
#pragma warning disable 1591
#region ReSharper warnings
// ReSharper disable PartialTypeWithSinglePart
// ReSharper disable InconsistentNaming
// ReSharper disable RedundantNameQualifier
#endregion

using System;
using System.Runtime.CompilerServices;
using TallaZa.Data;
using TallaZa.Data.SQLite;
using Accessor = System.Func<object, object>;
using Mutator = System.Action<object, object>;

[Table("building_factories"
	, OptIn = true
	, MappedFieldAccessorProviderType = typeof (BuildingFactory.MappedFieldAccessorProvider)
	, CheckCollationAttribute = false
	, CheckPrimaryKeyAttribute = true
	, CheckAutoIncrementAttribute = false
	, CheckIndexedAttribute = false
	, CheckNotNullAttribute = false
	, CheckMaxStringLengthAttribute = false
	)]
public class BuildingFactory : IEntity, IIdAssignableEntity, IHasContext<GameContext>
{
	#region Fields

	/// <summary>
	/// Null means no id yet. IdAssigned reports this, and the Id getter throws while it holds.
	/// </summary>
	[PrimaryKey]
	[Column("id")]
	protected int? _id;

	[Column("building_id")]
	protected int _buildingId;

	[Column("item_id")]
	protected int _itemId;

	[Column("item_quantity")]
	protected int _itemQuantity;

	[Column("recovery_seconds")]
	protected int _recoverySeconds;

	[Column("required_marbles_to_shorten")]
	protected int _requiredMarblesToShorten;

	#endregion Fields

	#region Constructors

	public BuildingFactory ()
	{
	}

	#endregion Constructors

	#region Nesting navigation-properties

	public Item Item
	{
		// Looks up ItemId in the context's items, so Context must be attached before this is read.
		get { return Context.Items.Get (ItemId); }
		set
		{
			if (value == null)
				throw new ArgumentNullException (
					"value");
			ItemId = value.Id;
		}
	}

	#endregion Nesting navigation-properties

	#region Nesting other properties

	public TimeSpan RecoveryTime
	{
		// Whole seconds become a TimeSpan; for example, 90 reads back as 1 minute 30 seconds.
		get { return new TimeSpan (0, 0, _recoverySeconds); }
		// The cast drops fractional seconds, so 90.9 seconds is stored as 90.
		set { _recoverySeconds = (int)value.TotalSeconds; }
	}

	#endregion Nesting other properties

	#region IHasContext<GameContext> Members

	public GameContext Context { get; set; }

	#endregion IHasContext<GameContext> Members

	#region Properties

	public virtual int Id
	{
		get
		{
			if (!_id.HasValue)
				throw new InvalidOperationException (
					"Id not yet assigned.");
			return _id.Value;
		}
		set { _id = value; }
	}

	public bool IdAssigned
	{
		get { return _id.HasValue; }
	}

	public int BuildingId
	{
		get { return _buildingId; }
		set { _buildingId = value; }
	}

	public int ItemId
	{
		get { return _itemId; }
		set { _itemId = value; }
	}

	public int ItemQuantity
	{
		get { return _itemQuantity; }
		set { _itemQuantity = value; }
	}

	public int RequiredMarblesToShorten
	{
		get { return _requiredMarblesToShorten; }
		set { _requiredMarblesToShorten = value; }
	}

	public Building Building
	{
		get
		{
			// Checked first so a missing context gives a clear message instead of failing in the
			// lookup.
			if (Context == null)
				throw new InvalidOperationException (
					"Context not yet attached.");
			return Context.Buildings.Get (BuildingId);
		}
		set
		{
			if (value == null)
				throw new ArgumentNullException (
					"value");
			BuildingId = value.Id;
		}
	}

	#endregion Properties

	#region Object members

	public override bool Equals (object obj)
	{
		if (obj == null)
			return false;
		if (ReferenceEquals (this, obj))
			return true;
		// Exact type match, so an instance of a subclass never equals a BuildingFactory.
		if (obj.GetType () != typeof (BuildingFactory))
			return false;
		var x = ((BuildingFactory)obj);
		// Context is not compared, and two entities that both have no id yet are equal if their
		// other fields match.
		return x._id == _id
				&& x._buildingId == _buildingId
				&& x._itemId == _itemId
				&& x._itemQuantity == _itemQuantity
				&& x._recoverySeconds == _recoverySeconds
				&& x._requiredMarblesToShorten == _requiredMarblesToShorten;
	}

	public override int GetHashCode ()
	{
		// Combines the same fields that Equals compares, so equal objects get equal hashes. An
		// unassigned id contributes 0.
		return _id.GetHashCode ()
				^ _buildingId.GetHashCode ()
				^ _itemId.GetHashCode ()
				^ _itemQuantity.GetHashCode ()
				^ _recoverySeconds.GetHashCode ()
				^ _requiredMarblesToShorten.GetHashCode ();
	}

	public override string ToString ()
	{
		return string.Format (
			"[BuildingFactory:  _id={0}, _buildingId={1}, _itemId={2}, _itemQuantity={3}, _recoverySeconds={4}, _requiredMarblesToShorten={5}]"
			, _id
			, _buildingId
			, _itemId
			, _itemQuantity
			, _recoverySeconds
			, _requiredMarblesToShorten);
	}

	#endregion Object members

	#region Nested types

	private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
	{
		public MappedFieldAccessorProvider ()
		{
		}

		public Accessor GetGetFunc (PropertyOrFieldInfo propOrFieldInfo)
		{
			// The switch covers all six mapped fields. Each returned delegate casts its argument
			// to BuildingFactory.
			switch (propOrFieldInfo.Name) {
			case "_id":
				return obj => ((BuildingFactory)obj)._id;
			case "_buildingId":
				return obj => ((BuildingFactory)obj)._buildingId;
			case "_itemId":
				return obj => ((BuildingFactory)obj)._itemId;
			case "_itemQuantity":
				return obj => ((BuildingFactory)obj)._itemQuantity;
			case "_recoverySeconds":
				return obj => ((BuildingFactory)obj)._recoverySeconds;
			case "_requiredMarblesToShorten":
				return obj => ((BuildingFactory)obj)._requiredMarblesToShorten;
			}
			// Any name outside the mapped fields ends here.
			throw new NotSupportedException ("not supported field: " + propOrFieldInfo
				.Name);
		}

		public Mutator GetSetFunc (PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name) {
			case "_id":
				// The value must be a boxed int. Unboxing null throws, so this delegate cannot
				// reset the id to unassigned.
				return (obj, val) => ((BuildingFactory)obj)._id = (int)val;
			case "_buildingId":
				return (obj, val) => ((BuildingFactory)obj)._buildingId = (int)val;
			case "_itemId":
				return (obj, val) => ((BuildingFactory)obj)._itemId = (int)val;
			case "_itemQuantity":
				return (obj, val) => ((BuildingFactory)obj)._itemQuantity = (int)val;
			case "_recoverySeconds":
				return (obj, val) => ((BuildingFactory)obj)._recoverySeconds = (int)val;
			case "_requiredMarblesToShorten":
				return (obj, val) => ((BuildingFactory)obj)._requiredMarblesToShorten =
					(int)val;
			}
			throw new NotSupportedException ("not supported field: " + propOrFieldInfo
				.Name);
		}
	}

	#endregion Nested types
}
#pragma warning restore 1591
