/*
 * Maps one row of pet_personalities, holding a label and a sprite id, and resolves that id to a
 * sprite record for display and asset loading. PersonalitySprite goes through MasterSpriteItem,
 * which looks the sprite up in Context, while GetAssetBundleRequirements looks it up in
 * LSGameManager.GameContext instead. Both paths yield nothing when the lookup returns null. The
 * nested provider supplies getter and setter delegates for the five column fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TallaZa.Data;
using System.Linq;
using TallaZa.Data.SQLite;

[Table("pet_personalities", OptIn = true, CheckPrimaryKeyAttribute = true, MappedFieldAccessorProviderType = typeof(PetPersonality.MappedFieldAccessorProvider))]
public class PetPersonality : IAssetBundleRequirer, IEntity, IIdAssignableEntity, IHasContext<GameContext>
{
	public PetPersonality() { }


	#region Columns
	[PrimaryKey]
	[Column("id")]
	protected int? _id;

	[Column("label")]
	protected string _label;

	[Column("sprite_id")]
	protected int _spriteId;

	[Column("created")]
	protected DateTime? _created;

	[Column("modified")]
	protected DateTime? _modified;
	#endregion

	#region Association Accessors
	/// <summary>
	/// Requires Context to be set, since Context is used with no null check. The result may be
	/// null, which PersonalitySprite handles.
	/// </summary>
	public Sprite MasterSpriteItem { get { return Context.Sprites.Get(SpriteId); } }
	#endregion

	#region Association Properties
	public LSSpriteImage PersonalitySprite{
		get {
			var sprite = this.MasterSpriteItem;
			// Builds a new image object from the sprite's atlas and entry name on every read, so
			// each caller gets a fresh instance. Returns null when the sprite is not found.
			return sprite == null ? null : new LSSpriteImage(sprite.Atlas, sprite.SpriteEntry.name);
		}
	}
	#endregion
	/// <summary>
	/// Resolves the sprite through the static LSGameManager.GameContext rather than Context, so it
	/// works on an object whose Context was never set. Returns an empty sequence when there is no
	/// sprite to load.
	/// </summary>
	public IEnumerable<AssetBundleData> GetAssetBundleRequirements() {
		Sprite sprite = LSGameManager.GameContext.Sprites.Get(SpriteId);

		if (sprite == null)
			return Enumerable.Empty<AssetBundleData>();

		return sprite.GetAssetBundleRequirements();
	}


	public GameContext Context { get; set; }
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
	public string Label
	{
		get { return _label; }
		set { _label = value; }
	}
	public int SpriteId
	{
		get { return _spriteId; }
		set { _spriteId = value; }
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
		if (obj.GetType() != typeof(PetPersonality))
		{
			return false;
		}


		PetPersonality compareObj = (PetPersonality)obj;
		return 
			_id == compareObj._id
			&& _label == compareObj._label
			&& _spriteId == compareObj._spriteId
			&& _created == compareObj._created
			&& _modified == compareObj._modified ; 
	}

	public override int GetHashCode()
	{
		// A null label adds 0, so hashing never dereferences null; this matches Equals, where two
		// null labels compare equal.
		return
			_id.GetHashCode()
			^ (_label != null ? _label.GetHashCode() : 0)
			^ _spriteId.GetHashCode()
			^ _created.GetHashCode()
			^ _modified.GetHashCode() ; 
	}

	public override string ToString()
	{
		return string.Format("[PetPersonality:  _id={0}, _label={1}, _spriteId={2}, _created={3}, _modified={4}]", _id, _label, _spriteId, _created, _modified);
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
					return ((PetPersonality) obj)._id;
				};
			case "_label":
				return (object obj) => {
					return ((PetPersonality) obj)._label;
				};
			case "_spriteId":
				return (object obj) => {
					return ((PetPersonality) obj)._spriteId;
				};
			case "_created":
				return (object obj) => {
					return ((PetPersonality) obj)._created;
				};
			case "_modified":
				return (object obj) => {
					return ((PetPersonality) obj)._modified;
				};
			}

			// Any name other than the five underscore fields throws, so a new column field needs a
			// case here and in GetSetFunc.
			throw new System.NotSupportedException("not supported field: "+propOrFieldInfo.Name);
		}

		public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name)
			{
			case "_id":
				return (obj, val) => {
					((PetPersonality) obj)._id = (int) val;
				};
			case "_label":
				return (obj, val) => {
					((PetPersonality) obj)._label = (string) val;
				};
			case "_spriteId":
				return (obj, val) => {
					((PetPersonality) obj)._spriteId = (int) val;
				};
			case "_created":
				return (obj, val) => {
					((PetPersonality) obj)._created = (DateTime?) val;
				};
			case "_modified":
				return (obj, val) => {
					((PetPersonality) obj)._modified = (DateTime?) val;
				};
			}

			throw new System.NotSupportedException("not supported field: "+propOrFieldInfo.Name);
		}

		#endregion
	}
}
