/*
 * Maps one row of the item_materials table onto an entity for an item's crafting recipe: the
 * building it is crafted in, up to three material slots with quantities, a base time in seconds
 * and an optional display condition. The nested accessor provider gives the data layer getter and
 * setter delegates keyed by backing field name, so it reads and writes the protected fields
 * through them. Item, CraftBuilding and the condition group resolve ids through the assigned
 * Context, while TryGetMaterial resolves through LSGameManager.GameContext. GetMaterials walks the
 * three slots through TryGetMaterial, and equality and hashing cover every mapped field.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using TallaZa.CodeGenerator;
using TallaZa.Data;
using TallaZa.Data.SQLite;

/// <summary>
/// The accessor provider named here is the nested class below, so a mapped field without a case in
/// both of its switches reaches the NotSupportedException default when the data layer asks for it.
/// </summary>
[Table ( "item_materials", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof ( ItemMaterial.MappedFieldAccessorProvider ) )]
public class ItemMaterial
	: IEntity, IIdAssignableEntity, IHasLanguageMask, IHasContext<GameContext>
{
	#region static stuff
	/// <summary>
	/// Both switches match the backing field name as an exact string, so renaming a field means
	/// renaming its case label too.
	/// </summary>
	private class MappedFieldAccessorProvider
		: IMappedFieldAccessorProvider
	{

		/// <summary>
		/// The returned delegate casts its argument to ItemMaterial only when invoked, so a wrong
		/// object type fails at call time with InvalidCastException, not at lookup.
		/// </summary>
		public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name)
			{
				case "_id":
					return obj => ((ItemMaterial)obj)._id;
				case "_languageMask":
					return obj => ((ItemMaterial)obj)._languageMask;
				case "_itemId":
					return obj => ((ItemMaterial)obj)._itemId;
				case "_craftBuildingId":
					return obj => ((ItemMaterial)obj)._craftBuildingId;
				case "_craftMaterialId1":
					return obj => ((ItemMaterial)obj)._craftMaterialId1;
				case "_craftMaterialId2":
					return obj => ((ItemMaterial)obj)._craftMaterialId2;
				case "_craftMaterialId3":
					return obj => ((ItemMaterial)obj)._craftMaterialId3;
				case "_craftMaterialQuantity1":
					return obj => ((ItemMaterial)obj)._craftMaterialQuantity1;
				case "_craftMaterialQuantity2":
					return obj => ((ItemMaterial)obj)._craftMaterialQuantity2;
				case "_craftMaterialQuantity3":
					return obj => ((ItemMaterial)obj)._craftMaterialQuantity3;
				case "_description":
					return obj => ((ItemMaterial)obj)._description;
				case "_baseRequiredSeconds":
					return obj => ((ItemMaterial)obj)._baseRequiredSeconds;
				case "_displayConditionGroupId":
					return obj => ((ItemMaterial)obj)._displayConditionGroupId;
				case "_isInactive":
					return obj => ((ItemMaterial)obj)._isInactive;
				default:
					throw new NotSupportedException ( "not supported field: " + propOrFieldInfo.Name );
			}
		}

		/// <summary>
		/// Each setter unboxes to the exact cast type: a boxed long handed to an int column throws
		/// InvalidCastException, and null is accepted only where the cast is to a nullable type.
		/// </summary>
		public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name)
			{
				case "_id":
					return ( obj, val ) => ((ItemMaterial)obj)._id = (int)val;
				case "_languageMask":
					return ( obj, val ) => ((ItemMaterial)obj)._languageMask = (long)val;
				case "_itemId":
					return ( obj, val ) => ((ItemMaterial)obj)._itemId = (int)val;
				case "_craftBuildingId":
					return ( obj, val ) => ((ItemMaterial)obj)._craftBuildingId = (int)val;
				case "_craftMaterialId1":
					return ( obj, val ) => ((ItemMaterial)obj)._craftMaterialId1 = (int)val;
				case "_craftMaterialId2":
					return ( obj, val ) => ((ItemMaterial)obj)._craftMaterialId2 = (int?)val;
				case "_craftMaterialId3":
					return ( obj, val ) => ((ItemMaterial)obj)._craftMaterialId3 = (int?)val;
				case "_craftMaterialQuantity1":
					return ( obj, val ) => ((ItemMaterial)obj)._craftMaterialQuantity1 = (int)val;
				case "_craftMaterialQuantity2":
					return ( obj, val ) => ((ItemMaterial)obj)._craftMaterialQuantity2 = (int?)val;
				case "_craftMaterialQuantity3":
					return ( obj, val ) => ((ItemMaterial)obj)._craftMaterialQuantity3 = (int?)val;
				case "_description":
					return ( obj, val ) => ((ItemMaterial)obj)._description = (string)val;
				case "_baseRequiredSeconds":
					return ( obj, val ) => ((ItemMaterial)obj)._baseRequiredSeconds = (int)val;
				case "_displayConditionGroupId":
					return ( obj, val ) => ((ItemMaterial)obj)._displayConditionGroupId = (int?)val;
				case "_isInactive":
					return ( obj, val ) => ((ItemMaterial)obj)._isInactive = (bool)val;
				default:
					throw new NotSupportedException ( "not supported field: " + propOrFieldInfo.Name );
			}
		}
	}
	#endregion

	/// <summary>
	/// Null until an id is assigned; the Id getter throws while it is null and IdAssigned reports
	/// whether it is set.
	/// </summary>
	[Column ( "id" )]
	[PrimaryKey]
	protected int? _id;
	[Column ( "language_mask" )]
	protected long _languageMask;
	[Column ( "item_id" )]
	protected int _itemId;
	[Column ( "craft_building_id" )]
	protected int _craftBuildingId;
	/// <summary>
	/// Slot one is non-nullable, so it always has an id and quantity, while slots two and three may
	/// be empty.
	/// </summary>
	[Column ( "craft_material_id1" )]
	protected int _craftMaterialId1;
	[Column ( "craft_material_id2" )]
	protected int? _craftMaterialId2;
	[Column ( "craft_material_id3" )]
	protected int? _craftMaterialId3;
	[Column ( "craft_material_quantity1" )]
	protected int _craftMaterialQuantity1;
	[Column ( "craft_material_quantity2" )]
	protected int? _craftMaterialQuantity2;
	[Column ( "craft_material_quantity3" )]
	protected int? _craftMaterialQuantity3;
	[Column ( "description" )]
	protected string _description;
	[Column ( "base_required_seconds" )]
	protected int _baseRequiredSeconds;
	[Column ( "display_condition_group_id" )]
	protected int? _displayConditionGroupId;
	[Column ( "is_inactive" )]
	protected bool _isInactive;

	/// <summary>
	/// Explicit interface implementation, reachable only through IHasLanguageMask; the public
	/// LanguageMask property exposes the raw long instead.
	/// </summary>
	[ProtectFromCodeGenerator]
	LSLanguageMask IHasLanguageMask.LanguageMask
	{
		// A new wrapper is built on each read.
		get { return new LSLanguageMask ( _languageMask ); }
	}

	/// <summary>
	/// Looked up on every read with no caching, and Context must be set first or the read throws
	/// NullReferenceException.
	/// </summary>
	public Item Item
	{
		get { return ((EntitySet<GameContext, Item>)Context.Items).Get ( ItemId ); }
	}

	public Building CraftBuilding
	{
		get { return ((EntitySet<GameContext, Building>)Context.Buildings).Get ( CraftBuildingId ); }
	}

	/// <summary>
	/// Cache filled lazily by DisplayConditionGroupData.
	/// </summary>
	private DisplayConditionGroup _displayConditionGroup;
	public DisplayConditionGroup DisplayConditionGroupData
	{
		get
		{
			// The test is on the cache being null, so a lookup that returns null is retried on the
			// next read, and changing DisplayConditionGroupId after a successful load keeps the
			// earlier group.
			if ( DisplayConditionGroupId != null  &&  _displayConditionGroup == null )
				_displayConditionGroup = Context.DisplayConditionGroups.Get ( DisplayConditionGroupId.Value );

			return _displayConditionGroup ;
		}
	}

	/// <summary>
	/// Index 0, 1 and 2 select slots one to three; any other index leaves both values null and
	/// returns false. Example: idx 1 with CraftMaterialId2 = 50 but CraftMaterialQuantity2 null
	/// returns false, with item null and quantity 0.
	/// </summary>
	public bool TryGetMaterial ( int idx, out Item item, out int quantity )
	{
		item = null;
		quantity = 0;

		int? itemId = null;
		int? _quantity = null;

		switch ( idx )
		{
			case 0:
				itemId = CraftMaterialId1;
				_quantity = CraftMaterialQuantity1;
				break;
			case 1:
				itemId = CraftMaterialId2;
				_quantity = CraftMaterialQuantity2;
				break;
			case 2:
				itemId = CraftMaterialId3;
				_quantity = CraftMaterialQuantity3;
				break;
		}

		if ( !itemId.HasValue  ||  !_quantity.HasValue )
			return false;

		// Resolves through the global LSGameManager.GameContext, not this entity's Context, so it
		// works even when Context is unset.
		item = ((EntitySet<GameContext, Item>)LSGameManager.GameContext.Items).Get ( itemId.Value );

		// An id with no matching item counts as an empty slot, and quantity stays 0.
		if ( item == null )
			return false;

		quantity = _quantity.Value;

		return true;
	}

	/// <summary>
	/// True when there is no condition group or the group reports it should display; after the
	/// first load both reads return the same cached group.
	/// </summary>
	public bool IsDisplay()
	{
		if ( DisplayConditionGroupData != null  &&  !DisplayConditionGroupData.IsDisplay() )
			return false;

		return true;
	}

	/// <summary>
	/// Lazy iterator: slots are checked only as the caller enumerates, in slot order, and empty
	/// slots are skipped without stopping the loop. Example: slots one and three filled with slot
	/// two empty yields two pairs, for slot one then slot three.
	/// </summary>
	public IEnumerable<KeyValuePair<Item,int>> GetMaterials ()
	{
		for ( int i = 0; i < 3; i ++ )
		{
			Item item = null;
			int quantity = 0;
			
			if ( TryGetMaterial ( i, out item, out quantity ) )
				yield return new KeyValuePair<Item, int> ( item, quantity );
		}
	}

	/// <summary>
	/// Set from outside; Item, CraftBuilding and DisplayConditionGroupData all need it before use.
	/// </summary>
	public GameContext Context { get; set; }

	/// <summary>
	/// Virtual, so derived entities may change how the id is read or stored.
	/// </summary>
	public virtual int Id
	{
		get
		{
			if ( !_id.HasValue )
				throw new InvalidOperationException ( "Id not yet assigned." );

			return _id.Value;
		}
		set { _id = value; }
	}

	public bool IdAssigned
	{
		get { return _id.HasValue; }
	}

	public long LanguageMask
	{
		get { return _languageMask; }
		set { _languageMask = value; }
	}

	public int ItemId
	{
		get { return _itemId; }
		set { _itemId = value; }
	}

	public int CraftBuildingId
	{
		get { return _craftBuildingId; }
		set { _craftBuildingId = value; }
	}

	public int CraftMaterialId1
	{
		get { return _craftMaterialId1; }
		set { _craftMaterialId1 = value; }
	}

	public int? CraftMaterialId2
	{
		get { return _craftMaterialId2; }
		set { _craftMaterialId2 = value; }
	}

	public int? CraftMaterialId3
	{
		get { return _craftMaterialId3; }
		set { _craftMaterialId3 = value; }
	}

	public int CraftMaterialQuantity1
	{
		get { return _craftMaterialQuantity1; }
		set { _craftMaterialQuantity1 = value; }
	}

	public int? CraftMaterialQuantity2
	{
		get { return _craftMaterialQuantity2; }
		set { _craftMaterialQuantity2 = value; }
	}

	public int? CraftMaterialQuantity3
	{
		get { return _craftMaterialQuantity3; }
		set { _craftMaterialQuantity3 = value; }
	}

	public string Description
	{
		get { return _description; }
		set { _description = value; }
	}

	public int BaseRequiredSeconds
	{
		get { return _baseRequiredSeconds; }
		set { _baseRequiredSeconds = value; }
	}

	public int? DisplayConditionGroupId
	{
		get { return _displayConditionGroupId; }
		set { _displayConditionGroupId = value; }
	}

	public bool IsInactive
	{
		get { return _isInactive; }
		set { _isInactive = value; }
	}

	/// <summary>
	/// The exact type check means an instance of a derived class never equals an ItemMaterial, even
	/// with identical fields.
	/// </summary>
	public override bool Equals ( object obj )
	{
		if ( obj == null )
			return false;

		if ( ReferenceEquals ( this, obj ) )
			return true;

		if ( obj.GetType () != typeof ( ItemMaterial ) )
			return false;

		ItemMaterial other = (ItemMaterial)obj;

		// Lifted == on the nullable fields treats two nulls as equal and null against a value as
		// unequal; description compares by string value.
		return _id == other._id
			&&  _languageMask == other._languageMask
			&&  _itemId == other._itemId
			&&  _craftBuildingId == other._craftBuildingId
			&&  _craftMaterialId1 == other._craftMaterialId1
			&&  _craftMaterialId2 == other._craftMaterialId2
			&&  _craftMaterialId3 == other._craftMaterialId3
			&&  _craftMaterialQuantity1 == other._craftMaterialQuantity1
			&&  _craftMaterialQuantity2 == other._craftMaterialQuantity2
			&&  _craftMaterialQuantity3 == other._craftMaterialQuantity3
			&&  _description == other._description
			&&  _baseRequiredSeconds == other._baseRequiredSeconds
			&&  _displayConditionGroupId == other._displayConditionGroupId
			&&  _isInactive == other._isInactive;
	}

	/// <summary>
	/// XOR of every field hash, matching the fields Equals compares; null nullables and a null
	/// description add 0. The fields are mutable, so changing one after the entity sits in a hash
	/// set or dictionary changes its hash.
	/// </summary>
	public override int GetHashCode ()
	{
		return _id.GetHashCode ()
			^ _languageMask.GetHashCode ()
			^ _itemId.GetHashCode ()
			^ _craftBuildingId.GetHashCode ()
			^ _craftMaterialId1.GetHashCode ()
			^ _craftMaterialId2.GetHashCode ()
			^ _craftMaterialId3.GetHashCode ()
			^ _craftMaterialQuantity1.GetHashCode ()
			^ _craftMaterialQuantity2.GetHashCode ()
			^ _craftMaterialQuantity3.GetHashCode ()
			^ ( _description != null ? _description.GetHashCode () : 0 )
			^ _baseRequiredSeconds.GetHashCode ()
			^ _displayConditionGroupId.GetHashCode ()
			^ _isInactive.GetHashCode ();
	}

	/// <summary>
	/// string.Format writes null values as empty text, so unset ids and quantities appear blank.
	/// </summary>
	public override string ToString ()
	{
		return string.Format (
			"[ItemMaterial:  _id={0}, _languageMask={1}, _itemId={2}, _craftBuildingId={3}, _craftMaterialId1={4}, _craftMaterialId2={5}, _craftMaterialId3={6}, _craftMaterialQuantity1={7}, _craftMaterialQuantity2={8}, _craftMaterialQuantity3={9}, _description={10}, _baseRequiredSeconds={11}, _displayConditionGroupId={12}, _isInactive={13}]",
			new object[] { _id, _languageMask, _itemId, _craftBuildingId, _craftMaterialId1, _craftMaterialId2, _craftMaterialId3, _craftMaterialQuantity1, _craftMaterialQuantity2, _craftMaterialQuantity3, _description, _baseRequiredSeconds, _displayConditionGroupId, _isInactive } );
	}
}
