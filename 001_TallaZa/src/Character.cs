/*
 * Maps one row of the characters table to an object whose protected fields the data layer reads
 * and writes by field name through the nested accessor provider. Game code uses the plain id
 * properties, and turns the body and cloth ids into table items through the attached GameContext.
 * Context must be set before Body, HatCloth, BodyCloth, ShoesCloth, Name,
 * GetRequiredAssetBundlesForSprite or AttachPartsTo are used. Id must be assigned before
 * CharacterId or LivingSceneId are read, since both cast it. Equality, hashing and ToString cover
 * all thirteen mapped fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TallaZa.Data;
using TallaZa.Data.SQLite;
using UnityEngine;

/// <summary>
/// Every field tagged with Column below must also appear in both switches of the nested
/// MappedFieldAccessorProvider named here, or its accessor lookup throws NotSupportedException.
/// </summary>
[Table("characters", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(MappedFieldAccessorProvider))]
public class Character : IEntity, IIdAssignableEntity, ICharacter, ICharacterPartsContainer, INpc, IHasContext<GameContext>
{
    /// <summary>
    /// Null until the row has an id; Id throws on read while it is null, and IdAssigned reports the
    /// state without throwing.
    /// </summary>
    [Column("id")]
    [PrimaryKey]
    protected int? _id;
    /// <summary>
    /// Written back by the setter delegate, which unboxes an int and converts it to the enum
    /// without checking that the number is a defined member.
    /// </summary>
    [Column("character_type")]
    protected character_character_type _characterType;
    [Column("status")]
    protected int _status;
    [Column("name_id")]
    protected int _nameId;
    [Column("navigator")]
    protected int _navigator;
    [Column("non_player")]
    protected int _nonPlayer;
    /// <summary>
    /// _bodyId and the three cloth ids below are keys into Context.Bodies and Context.Clothes; the
    /// typed part properties resolve them.
    /// </summary>
    [Column("body_id")]
    protected int _bodyId;
    [Column("head_cloth_id")]
    protected int _headClothId;
    [Column("body_cloth_id")]
    protected int _bodyClothId;
    [Column("foot_cloth_id")]
    protected int _footClothId;
    [Column("deleted")]
    protected int _deleted;
    [Column("created")]
    protected DateTime _created;
    [Column("modified")]
    protected DateTime _modified;

	public Character()
    {
    }

    public event Action<ICharacterPartsContainer> PartsChanged;

    /// <summary>
    /// Resolves BodyId through Context.Bodies. The as-cast yields null when the lookup returns null
    /// or an item of another type, so callers must expect null. The setter stores only the item's
    /// Id and rejects null, so a slot cannot be cleared through it.
    /// </summary>
    public FullBodyTableItem Body
    {
        get
        {
            if(Context == null) throw new InvalidOperationException("Context not yet attached.");
            return Context.Bodies.Get(BodyId) as FullBodyTableItem;
        }

        set
        {
            if(value == null) throw new ArgumentNullException("value");
            BodyId = value.Id;
        }
    }

    /// <summary>
    /// Follows the Body pattern, but all three cloth properties share Context.Clothes and differ
    /// only in which id they read and which cloth type the as-cast accepts; for example, a head
    /// cloth id that points at a body cloth reads back as null here.
    /// </summary>
    public HatClothTableItem HatCloth
    {
        get
        {
            if(Context == null) throw new InvalidOperationException("Context not yet attached.");
            return Context.Clothes.Get(HeadClothId) as HatClothTableItem;
        }

        set
        {
            if(value == null) throw new ArgumentNullException("value");
            HeadClothId = value.Id;
        }
    }
    public BodyClothTableItem BodyCloth
    {
        get
        {
            if(Context == null) throw new InvalidOperationException("Context not yet attached.");
            return Context.Clothes.Get(BodyClothId) as BodyClothTableItem;
        }

        set
        {
            if(value == null) throw new ArgumentNullException("value");
            BodyClothId = value.Id;
        }
    }
    public ShoesClothTableItem ShoesCloth
    {
        get
        {
            if(Context == null) throw new InvalidOperationException("Context not yet attached.");
            return Context.Clothes.Get(FootClothId) as ShoesClothTableItem;
        }

        set
        {
            if(value == null) throw new ArgumentNullException("value");
            FootClothId = value.Id;
        }
    }

	/// <summary>
	/// Maps the character to its home scene: for example, Crow gives Craft and Fox gives Sweets.
	/// Sheep, Pigeon and Cat break out of the switch, as any unlisted id falls through, then log a
	/// warning and return scenes_id.None.
	/// </summary>
	public scenes_id LivingSceneId
	{
		get
		{
			// CharacterId casts Id, so this throws InvalidOperationException before an id is
			// assigned.
			switch (CharacterId)
			{
				case characters_id.Owlmina:
				case characters_id.Hydrant:
				case characters_id.Squirrer:
				case characters_id.Milch:
					return scenes_id.Loft;
				case characters_id.Crow:
					return scenes_id.Craft;
				case characters_id.Rabbit:
					return scenes_id.Forest;
				case characters_id.Sheep:
				case characters_id.Pigeon:
				case characters_id.Cat:
					break;
				case characters_id.Fox:
					return scenes_id.Sweets;
			}
			Debug.LogWarning("character " + CharacterId + " lives nowhere.");
			return scenes_id.None;
		}
	}

	/// <summary>
	/// Collects asset bundles from the body, then the hat, body and shoe cloths in that order,
	/// skipping slots that resolve to null. Nothing removes duplicates, so a bundle named by two
	/// parts appears twice.
	/// </summary>
	public IEnumerable<AssetBundleData> GetRequiredAssetBundlesForSprite()
	{
		var entities = new List<AssetBundleData>();

		// The four parts are resolved up front, so this throws here if Context is not attached.
		var body = Body;
		var hatCloth = HatCloth;
		var bodyCloth = BodyCloth;
		var shoesCloth = ShoesCloth;

		if (body != null) entities.AddRange(body.GetRequiredAssetBundlesForSprite());
		if (hatCloth != null) entities.AddRange(hatCloth.GetRequiredAssetBundlesForSprite());
		if (bodyCloth != null) entities.AddRange(bodyCloth.GetRequiredAssetBundlesForSprite());
		if (shoesCloth != null) entities.AddRange(shoesCloth.GetRequiredAssetBundlesForSprite());

		return entities;
	}

    /// <summary>
    /// Looks up NameId in Context.Names and returns its Name_, or an empty string when the lookup
    /// returns null.
    /// </summary>
    public string Name
    {
        get
        {
            var name = Context.Names.Get(NameId);
            return name == null ? string.Empty : name.Name_;
        }
    }

    /// <summary>
    /// Reinterprets the numeric row id as a characters_id value, so an id of a given number maps to
    /// the enum member with that number.
    /// </summary>
    public characters_id CharacterId => (characters_id)Id;

	/// <summary>
	/// Hands the sprite to the hat, body and shoe cloths in that order, skipping empty slots
	/// through ?., and to the body last; merge is passed unchanged to every part.
	/// </summary>
	public void AttachPartsTo(CharacterSprite sprite, bool merge = true)
	{
		foreach (var cloth in new Cloth[] {HatCloth, BodyCloth, ShoesCloth})
			cloth?.AttachPartsTo(sprite, merge);
		Body.AttachPartsTo(sprite, merge);
	}

    /// <summary>
    /// Set from outside after loading; every Context-based member here depends on it.
    /// </summary>
    public GameContext Context { get; set; }

    /// <summary>
    /// Throws until a value is assigned, either through this setter or through the mapper's _id
    /// delegate.
    /// </summary>
    public virtual int Id
    {
        get
        {
            if(!_id.HasValue) throw new InvalidOperationException("Id not yet assigned.");
            return _id.Value;
        }
        set { _id = value; }
    }

    public bool IdAssigned => _id.HasValue;

    public character_character_type CharacterType
    {
        get { return _characterType; }
        set { _characterType = value; }
    }

    public int Status
    {
        get { return _status; }
        set { _status = value; }
    }

    public int NameId
    {
        get { return _nameId; }
        set { _nameId = value; }
    }

    public int Navigator
    {
        get { return _navigator; }
        set { _navigator = value; }
    }

    public int NonPlayer
    {
        get { return _nonPlayer; }
        set { _nonPlayer = value; }
    }

    public int BodyId
    {
        get { return _bodyId; }
        set { _bodyId = value; }
    }

    public int HeadClothId
    {
        get { return _headClothId; }
        set { _headClothId = value; }
    }

    public int BodyClothId
    {
        get { return _bodyClothId; }
        set { _bodyClothId = value; }
    }

    public int FootClothId
    {
        get { return _footClothId; }
        set { _footClothId = value; }
    }

    public int Deleted
    {
        get { return _deleted; }
        set { _deleted = value; }
    }

    public DateTime Created
    {
        get { return _created; }
        set { _created = value; }
    }

    public DateTime Modified
    {
        get { return _modified; }
        set { _modified = value; }
    }

    /// <summary>
    /// Compares every mapped field. The exact-type check means a subclass instance never equals a
    /// Character, even when its fields match. Context is not compared, so the same row loaded into
    /// two contexts counts as equal.
    /// </summary>
    public override bool Equals(object obj)
    {
        if(obj == null) return false;
        if(ReferenceEquals(this, obj)) return true;
        if(obj.GetType() != typeof(Character)) return false;
        var other = (Character)obj;
        return _id == other._id
            && _characterType == other._characterType
            && _status == other._status
            && _nameId == other._nameId
            && _navigator == other._navigator
            && _nonPlayer == other._nonPlayer
            && _bodyId == other._bodyId
            && _headClothId == other._headClothId
            && _bodyClothId == other._bodyClothId
            && _footClothId == other._footClothId
            && _deleted == other._deleted
            && _created == other._created
            && _modified == other._modified;
    }

    /// <summary>
    /// XORs the hash of every field that Equals compares, so equal objects hash equally; a null _id
    /// contributes 0. Changing any of these fields changes the hash, so an instance must not be
    /// mutated while it is a key in a hash-based collection.
    /// </summary>
    public override int GetHashCode()
    {
        return _id.GetHashCode()
            ^ _characterType.GetHashCode()
            ^ _status.GetHashCode()
            ^ _nameId.GetHashCode()
            ^ _navigator.GetHashCode()
            ^ _nonPlayer.GetHashCode()
            ^ _bodyId.GetHashCode()
            ^ _headClothId.GetHashCode()
            ^ _bodyClothId.GetHashCode()
            ^ _footClothId.GetHashCode()
            ^ _deleted.GetHashCode()
            ^ _created.GetHashCode()
            ^ _modified.GetHashCode();
    }

    /// <summary>
    /// A null _id formats as empty text.
    /// </summary>
    public override string ToString()
    {
        return string.Format("[Character:  _id={0}, _characterType={1}, _status={2}, _nameId={3}, _navigator={4}, _nonPlayer={5}, _bodyId={6}, _headClothId={7}, _bodyClothId={8}, _footClothId={9}, _deleted={10}, _created={11}, _modified={12}]",
            new object[] { _id, _characterType, _status, _nameId, _navigator, _nonPlayer, _bodyId, _headClothId, _bodyClothId, _footClothId, _deleted, _created, _modified });
    }

    /// <summary>
    /// Gives the data layer typed delegates for each mapped field, so it can read and write the
    /// protected fields by their C# names. The names in both switches must match the field names
    /// exactly.
    /// </summary>
    private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
    {
        public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            switch(propOrFieldInfo.Name)
            {
	            case "_id": return delegate(object obj) { return ((Character)obj)._id; };
	            case "_characterType": return delegate(object obj) { return ((Character)obj)._characterType; };
	            case "_status": return delegate(object obj) { return ((Character)obj)._status; };
	            case "_nameId": return delegate(object obj) { return ((Character)obj)._nameId; };
	            case "_navigator": return delegate(object obj) { return ((Character)obj)._navigator; };
	            case "_nonPlayer": return delegate(object obj) { return ((Character)obj)._nonPlayer; };
	            case "_bodyId": return delegate(object obj) { return ((Character)obj)._bodyId; };
	            case "_headClothId": return delegate(object obj) { return ((Character)obj)._headClothId; };
	            case "_bodyClothId": return delegate(object obj) { return ((Character)obj)._bodyClothId; };
	            case "_footClothId": return delegate(object obj) { return ((Character)obj)._footClothId; };
	            case "_deleted": return delegate(object obj) { return ((Character)obj)._deleted; };
	            case "_created": return delegate(object obj) { return ((Character)obj)._created; };
	            case "_modified": return delegate(object obj) { return ((Character)obj)._modified; };
	            default: throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
            }
        }

        public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            switch(propOrFieldInfo.Name)
            {
	            // Unboxes val as exactly int, so a value boxed as another numeric type throws
	            // InvalidCastException, and a null throws instead of clearing _id.
	            case "_id": return delegate(object obj, object val) { ((Character)obj)._id = (int)val; };
	            case "_characterType": return delegate(object obj, object val) { ((Character)obj)._characterType = (character_character_type)(int)val; };
	            case "_status": return delegate(object obj, object val) { ((Character)obj)._status = (int)val; };
	            case "_nameId": return delegate(object obj, object val) { ((Character)obj)._nameId = (int)val; };
	            case "_navigator": return delegate(object obj, object val) { ((Character)obj)._navigator = (int)val; };
	            case "_nonPlayer": return delegate(object obj, object val) { ((Character)obj)._nonPlayer = (int)val; };
	            case "_bodyId": return delegate(object obj, object val) { ((Character)obj)._bodyId = (int)val; };
	            case "_headClothId": return delegate(object obj, object val) { ((Character)obj)._headClothId = (int)val; };
	            case "_bodyClothId": return delegate(object obj, object val) { ((Character)obj)._bodyClothId = (int)val; };
	            case "_footClothId": return delegate(object obj, object val) { ((Character)obj)._footClothId = (int)val; };
	            case "_deleted": return delegate(object obj, object val) { ((Character)obj)._deleted = (int)val; };
	            // Dates must arrive already boxed as DateTime.
	            case "_created": return delegate(object obj, object val) { ((Character)obj)._created = (DateTime)val; };
	            case "_modified": return delegate(object obj, object val) { ((Character)obj)._modified = (DateTime)val; };
	            default: throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
            }
        }
    }
}
