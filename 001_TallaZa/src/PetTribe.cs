/*
 * Holds one row of the pet_tribes table: a name, a description, two sprite ids and a sort number.
 * The sprite properties resolve those ids through the Context property, which must be set first,
 * and wrap each sprite found in an LSSpriteImage. GetAssetBundleRequirements feeds the same two
 * sprite lookups into LSAssetBundleUtility. The nested accessor provider reads and writes the
 * column fields for the table mapper.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using TallaZa.Data;
using TallaZa.Data.SQLite;

[Table("pet_tribes", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(PetTribe.MappedFieldAccessorProvider))]
public class PetTribe : IAssetBundleRequirer, IEntity, IIdAssignableEntity, IHasContext<GameContext>
{
	[Column("id"), PrimaryKey]
	protected int? _id;
	
	[Column("name")]
	protected string _name;
	
	[Column("description")]
	protected string _description;
	
	[Column("background_sprite_id")]
	protected int _backgroundSpriteId;
	
	[Column("deformed_sprite_id")]
	protected int _deformedSpriteId;
	
	[Column("sort_no")]
	protected int _sortNo;
	
	[Column("created")]
	protected DateTime? _created;
	
	[Column("modified")]
	protected DateTime? _modified;
	
	public PetTribe()
	{
	}

	public Sprite MasterDeformeSpriteItem {
		// Returns whatever Context.Sprites.Get gives for DeformedSpriteId; DeformeSprite treats
		// null as no sprite.
		get { return Context.Sprites.Get(DeformedSpriteId); }
	}

	public LSSpriteImage DeformeSprite {
		// Null when the sprite is missing; otherwise a new LSSpriteImage built on each read from
		// the sprite's atlas and entry name.
		get { var x = MasterDeformeSpriteItem; if (x == null) return null; return new LSSpriteImage(x.Atlas, x.SpriteEntry.name); }
	}

	public Sprite MasterBackgroundSpriteItem {
		get { return Context.Sprites.Get(BackgroundSpriteId); }
	}

	public LSSpriteImage BackgroundSprite {
		// Same as DeformeSprite, but for BackgroundSpriteId.
		get { var x = MasterBackgroundSpriteItem; if (x == null) return null; return new LSSpriteImage(x.Atlas, x.SpriteEntry.name); }
	}

	/// <summary>
	/// Unlike the iterator in PetData, this runs both sprite lookups at call time. The array passes
	/// through Compact before GetAllRequirements collects the bundles each sprite requires.
	/// </summary>
	public IEnumerable<AssetBundleData> GetAssetBundleRequirements()
	{
		return LSAssetBundleUtility.GetAllRequirements(new IAssetBundleRequirer[] {
			MasterDeformeSpriteItem,
			MasterBackgroundSpriteItem,
		}.Compact());
 	}

	public GameContext Context { get; set; }

	public virtual int Id {
		get {
			// Throws until an id is assigned; IdAssigned reports whether one has been.
			if(!_id.HasValue) throw new InvalidOperationException("Id not yet assigned.");
			return _id.Value;
		}
		set { _id = value; }
	}

	public bool IdAssigned {
		get { return _id.HasValue; }
	}

	public string Name {
		get { return _name; }
		set { _name = value; }
	}

	public string Description {
		get { return _description; }
		set { _description = value; }
	}

	public int BackgroundSpriteId {
		get { return _backgroundSpriteId; }
		set { _backgroundSpriteId = value; }
	}

	public int DeformedSpriteId {
		get { return _deformedSpriteId; }
		set { _deformedSpriteId = value; }
	}

	public int SortNo {
		get { return _sortNo; }
		set { _sortNo = value; }
	}

	public DateTime? Created {
		get { return _created; }
		set { _created = value; }
	}

	public DateTime? Modified {
		get { return _modified; }
		set { _modified = value; }
	}

	/// <summary>
	/// Needs the exact type PetTribe. Strings compare by value with ==, so two null names count as
	/// equal.
	/// </summary>
	public override bool Equals(object obj)
	{
		if(obj == null) return false;
		if(ReferenceEquals(this, obj)) return true;
		if(obj.GetType() != typeof(PetTribe)) return false;
		var other = (PetTribe)obj;
		return _id == other._id
			&& _name == other._name
			&& _description == other._description
			&& _backgroundSpriteId == other._backgroundSpriteId
			&& _deformedSpriteId == other._deformedSpriteId
			&& _sortNo == other._sortNo
			&& _created == other._created
			&& _modified == other._modified;
	}

	public override int GetHashCode()
	{
		// Null strings hash as 0, in line with Equals treating two nulls as equal; an unassigned
		// id and empty dates also hash as 0.
		return _id.GetHashCode()
			^ (_name != null ? _name.GetHashCode() : 0)
			^ (_description != null ? _description.GetHashCode() : 0)
			^ _backgroundSpriteId.GetHashCode()
			^ _deformedSpriteId.GetHashCode()
			^ _sortNo.GetHashCode()
			^ _created.GetHashCode()
			^ _modified.GetHashCode();
	}

	public override string ToString()
	{
		return string.Format("[PetTribe:  _id={0}, _name={1}, _description={2}, _backgroundSpriteId={3}, _deformedSpriteId={4}, _sortNo={5}, _created={6}, _modified={7}]",
			_id, _name, _description, _backgroundSpriteId, _deformedSpriteId, _sortNo, _created, _modified);
	}

	/// <summary>
	/// Name-keyed getter and setter delegates for the mapper. An unknown name throws
	/// NotSupportedException, so a new column field needs a case in both switches.
	/// </summary>
	private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
	{
		public MappedFieldAccessorProvider()
		{
		}

		public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch(propOrFieldInfo.Name) {
			case "_id": return obj => ((PetTribe)obj)._id;
			case "_name": return obj => ((PetTribe)obj)._name;
			case "_description": return obj => ((PetTribe)obj)._description;
			case "_backgroundSpriteId": return obj => ((PetTribe)obj)._backgroundSpriteId;
			case "_deformedSpriteId": return obj => ((PetTribe)obj)._deformedSpriteId;
			case "_sortNo": return obj => ((PetTribe)obj)._sortNo;
			case "_created": return obj => ((PetTribe)obj)._created;
			case "_modified": return obj => ((PetTribe)obj)._modified;
			}
			throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}

		public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch(propOrFieldInfo.Name) {
			case "_id": return (obj, val) => ((PetTribe)obj)._id = (int)val;
			// A null value passes through the string cast as null.
			case "_name": return (obj, val) => ((PetTribe)obj)._name = (string)val;
			case "_description": return (obj, val) => ((PetTribe)obj)._description = (string)val;
			case "_backgroundSpriteId": return (obj, val) => ((PetTribe)obj)._backgroundSpriteId = (int)val;
			case "_deformedSpriteId": return (obj, val) => ((PetTribe)obj)._deformedSpriteId = (int)val;
			case "_sortNo": return (obj, val) => ((PetTribe)obj)._sortNo = (int)val;
			case "_created": return (obj, val) => ((PetTribe)obj)._created = (DateTime?)val;
			case "_modified": return (obj, val) => ((PetTribe)obj)._modified = (DateTime?)val;
			}
			throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}
	}
}
