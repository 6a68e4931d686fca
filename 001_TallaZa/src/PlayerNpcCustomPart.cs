/*
 * A stored record ties one character to optional override ids for a body and three cloth slots.
 * When an override is missing or does not resolve, the character's own part is used instead. Every
 * entity lookup goes through an attached StreetContext, so Context must be set before any
 * reference getter is read, or it throws. DressIn copies a whole NpcClothChange into the
 * overrides, Wears compares the effective parts with one, and AttachPartsTo pushes the effective
 * parts onto a sprite. A nested provider gives the data layer get and set delegates for each
 * mapped field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using TallaZa.Data;

/// <summary>
/// A new Column field needs a matching case in both switches of the nested
/// MappedFieldAccessorProvider, or requesting its accessor throws NotSupportedException.
/// </summary>
[Table("player_npc_custom_parts", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(PlayerNpcCustomPart.MappedFieldAccessorProvider))]
public class PlayerNpcCustomPart : INotifyPropertyChanged, IClothChangeTarget, IEntity, IIdAssignableEntity, ICharacterPartsContainer, IHasContext<StreetContext>
{
	#region constructor

	public PlayerNpcCustomPart()
	{
	}
	#endregion

	#region INotifyPropertyChanged Members

	public event PropertyChangedEventHandler PropertyChanged;
	/// <summary>
	/// Only the Custom* setters raise this, never the BodyId or cloth-id setters, even though both
	/// write the same backing fields.
	/// </summary>
	public event Action<ICharacterPartsContainer> PartsChanged;
	
	#endregion

	#region IClothChangeTarget メンバ
	/// <summary>
	/// Read from the referenced character, so it throws when Context is not attached.
	/// </summary>
	string IClothChangeTarget.Name
	{
		get	{ return CharacterData.Name; }
	}
	/// <summary>
	/// Anything other than NormalClothChange gives an empty result. Among the classes, only NpcFull
	/// returns entries: the NPC cloth changes recorded for this CharacterId. The player slot
	/// classes give none, and an unlisted class throws NotSupportedException.
	/// </summary>
	IEnumerable<IClothChangeUnit> IClothChangeTarget.GetAvailableClothes(ClothChangeClass clothClass, Cloth.SelectionSituation situation)
	{
		if(situation != Cloth.SelectionSituation.NormalClothChange) return Enumerable.Empty<IClothChangeUnit>();
		switch(clothClass){
		case ClothChangeClass.Hat:
		case ClothChangeClass.BodyCloth:
		case ClothChangeClass.Shoes:
		case ClothChangeClass.Full:
		case ClothChangeClass.FullWithoutShoes:
			return Enumerable.Empty<IClothChangeUnit>();
		case ClothChangeClass.NpcFull:
			return Context.NpcClothChanges.FindAllByCharacterId(CharacterId).Cast<IClothChangeUnit>();
		default:
			throw new NotSupportedException();
		}
	}

	#endregion

	
	#region IHasContext<StreeContext> メンバ
	public StreetContext Context { get; set; }
	#endregion

	#region Id

	/// <summary>
	/// Stays null until the data layer or a caller assigns it. IdAssigned reports this state
	/// without the throw that the Id getter raises.
	/// </summary>
	[TallaZa.Data.SQLite.PrimaryKey]
	[Column("id")]
	protected int? _id;

	/// <summary>
	/// Gets or sets the Id.
	/// </summary>
	/// <value>
	/// The Id.
	/// </value>
	public virtual int Id
	{
		get
		{
			if(_id == null) throw new InvalidOperationException("Id not yet assigned.");
			return _id.Value;
		}
		set
		{
			_id = value;
		}
	}
	/// <summary>
	/// Gets a value indicating whether the Id is assigned.
	/// </summary>
	/// <value>
	/// <c>true</c> if the Id is assigned; otherwise, <c>false</c>.
	/// </value>
	public bool IdAssigned
	{
		get
		{
			return(_id != null);
		}
	}
	#endregion

	#region CharacterId

	[Column("character_id")]
	protected int _characterId;

	public int CharacterId
	{
		get { return _characterId; }
		set
		{
			// Skipping equal values keeps listeners from being told about a set that changes
			// nothing; the same guard appears in each setter below.
			if (value != _characterId)
			{
				_characterId = value;
				OnPropertyChanged("CharacterId");
			}
		}
	}
	#endregion

	#region BodyId

	/// <summary>
	/// Null means no body override, so Body falls back to the character's body.
	/// </summary>
	[Column("body_id")]
	protected int? _bodyId;

	public int? BodyId
	{
		get { return _bodyId; }
		set
		{
			if (value != _bodyId)
			{
				_bodyId = value;
				OnPropertyChanged("BodyId");
			}
		}
	}
	#endregion

	#region HeadClothId

	[Column("head_cloth_id")]
	protected int? _headClothId;

	public int? HeadClothId
	{
		get { return _headClothId; }
		set
		{
			if (value != _headClothId)
			{
				_headClothId = value;
				OnPropertyChanged("HeadClothId");
			}
		}
	}
	#endregion

	#region BodyClothId

	[Column("body_cloth_id")]
	protected int? _bodyClothId;

	public int? BodyClothId
	{
		get { return _bodyClothId; }
		set
		{
			if (value != _bodyClothId)
			{
				_bodyClothId = value;
				OnPropertyChanged("BodyClothId");
			}
		}
	}
	#endregion

	#region FootClothId

	[Column("foot_cloth_id")]
	protected int? _footClothId;

	public int? FootClothId
	{
		get { return _footClothId; }
		set
		{
			if (value != _footClothId)
			{
				_footClothId = value;
				OnPropertyChanged("FootClothId");
			}
		}
	}
	#endregion

	#region Referenced Entities
	
	/// <summary>
	/// The getter needs Context and looks the character up by id on each read. The setter rejects
	/// null and stores only the id.
	/// </summary>
	public Character Character
	{
		get
		{
			if(Context == null) throw new InvalidOperationException("Context not yet attached.");
			return Context.Characters.Get(CharacterId);
		}
		set
		{
			if(value == null) throw new ArgumentNullException("value");
			CharacterId = value.Id;
		}
	}
	#endregion

	protected void OnPropertyChanged(string propName)
	{
		if(PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propName));
	}

	#region Equals and GetHashCode implementation
	/// <summary>
	/// The exact type must match, so an instance of a subclass never equals a PlayerNpcCustomPart.
	/// All six stored fields are compared, including a null _id.
	/// </summary>
	public override bool Equals(object obj)
	{
		if (obj == null)
			return false;
		if (ReferenceEquals(this, obj))
			return true;
		if (obj.GetType() != typeof(PlayerNpcCustomPart))
			return false;

		PlayerNpcCustomPart other = (PlayerNpcCustomPart)obj;
		return
			_id == other._id &&
			_characterId == other._characterId &&
			_bodyId == other._bodyId &&
			_headClothId == other._headClothId &&
			_bodyClothId == other._bodyClothId &&
			_footClothId == other._footClothId;
	}

	/// <summary>
	/// XOR of the field hashes; a null nullable hashes to 0. Because every field is mutable, the
	/// hash of an instance changes when any of them is set.
	/// </summary>
	public override int GetHashCode()
	{
		return
			_id.GetHashCode() ^
			_characterId.GetHashCode() ^
			_bodyId.GetHashCode() ^
			_headClothId.GetHashCode() ^
			_bodyClothId.GetHashCode() ^
			_footClothId.GetHashCode();
	}

	public override string ToString()
	{
		return string.Format(@"[PlayerNpcCustomPart:  _id={0}, _characterId={1}, _bodyId={2}, _headClothId={3}, _bodyClothId={4}, _footClothId={5}]", _id, _characterId, _bodyId, _headClothId, _bodyClothId, _footClothId);
	}
	#endregion

	#region ICharacterPartsContainer メンバ
	public Character CharacterData { get { return Character; } }
	/// <summary>
	/// These setters write the same fields as BodyId and the cloth ids, but raise PropertyChanged
	/// under the Custom name plus PartsChanged. For example, setting CustomBodyId from null to 5
	/// notifies "CustomBodyId" listeners and PartsChanged, while "BodyId" listeners hear nothing.
	/// </summary>
	public int? CustomBodyId { get { return _bodyId; } set { if(value != _bodyId){ _bodyId = value; OnPropertyChanged("CustomBodyId"); OnPartsChanged(); } } }
	public int? CustomHatClothId { get { return _headClothId; } set { if(value != _headClothId){ _headClothId = value; OnPropertyChanged("CustomHatClothId"); OnPartsChanged(); } } }
	public int? CustomBodyClothId { get { return _bodyClothId; } set { if(value != _bodyClothId){ _bodyClothId = value; OnPropertyChanged("CustomBodyClothId"); OnPartsChanged(); } } }
	public int? CustomShoesClothId { get { return _footClothId; } set { if(value != _footClothId){ _footClothId = value; OnPropertyChanged("CustomShoesClothId"); OnPartsChanged(); } } }

	/// <summary>
	/// Falls back per slot. If CustomBodyId is 7 but that entry is not a FullBodyTableItem,
	/// CustomBody yields null and the character's body is used.
	/// </summary>
	public FullBodyTableItem Body
	{
		get { return CustomBody ?? CharacterData.Body; }
	}
	public HatClothTableItem HatCloth
	{
		get { return CustomHatCloth ?? CharacterData.HatCloth; }
	}
	public BodyClothTableItem BodyCloth
	{
		get { return CustomBodyCloth ?? CharacterData.BodyCloth; }
	}
	public ShoesClothTableItem ShoesCloth
	{
		get { return CustomShoesCloth ?? CharacterData.ShoesCloth; }
	}



	/// <summary>
	/// The setter stores only the item's id; null clears the override.
	/// </summary>
	public FullBodyTableItem CustomBody
	{
		get
		{
			if(Context == null) throw new InvalidOperationException("Context not yet attached.");
			if(CustomBodyId == null) return null;
			// The "as" cast turns an entry of the wrong type into null rather than an exception.
			return Context.Bodies.Get(CustomBodyId.Value) as FullBodyTableItem;
		}
		set
		{
			if(value == null)
				CustomBodyId = null;
			else
				CustomBodyId = value.Id;
		}
	}
	public HatClothTableItem CustomHatCloth
	{
		get
		{
			if(Context == null) throw new InvalidOperationException("Context not yet attached.");
			if(CustomHatClothId == null) return null;
			// All three cloth slots share the Clothes table; the cast to the slot type is the only
			// filter that keeps a body cloth out of the hat slot.
			return Context.Clothes.Get(CustomHatClothId.Value) as HatClothTableItem;
		}
		set
		{
			if(value == null)
				CustomHatClothId = null;
			else
				CustomHatClothId = value.Id;
		}
	}
	public BodyClothTableItem CustomBodyCloth
	{
		get
		{
			if(Context == null) throw new InvalidOperationException("Context not yet attached.");
			if(CustomBodyClothId == null) return null;
			return Context.Clothes.Get(CustomBodyClothId.Value) as BodyClothTableItem;
		}
		set
		{
			if(value == null)
				CustomBodyClothId = null;
			else
				CustomBodyClothId = value.Id;
		}
	}
	public ShoesClothTableItem CustomShoesCloth
	{
		get
		{
			if(Context == null) throw new InvalidOperationException("Context not yet attached.");
			if(CustomShoesClothId == null) return null;
			return Context.Clothes.Get(CustomShoesClothId.Value) as ShoesClothTableItem;
		}
		set
		{
			if(value == null)
				CustomShoesClothId = null;
			else
				CustomShoesClothId = value.Id;
		}
	}
	
	protected void OnPartsChanged()
	{
		if(PartsChanged != null) PartsChanged(this);
	}

	#endregion

	#region Methods
	/// <summary>
	/// Each slot is overwritten, and a null slot in clothChange clears that override. Every setter
	/// that actually changes a value fires its own PartsChanged, so one call can raise up to four
	/// events. They come in hat, body cloth, shoes, body order.
	/// </summary>
	public void DressIn(NpcClothChange clothChange)
	{
		if(clothChange == null) throw new NullReferenceException("clothChange");
		CustomHatCloth = clothChange.HeadCloth;
		CustomBodyCloth = clothChange.BodyCloth;
		CustomShoesCloth = clothChange.FootCloth;
		CustomBody = clothChange.Body;
	}
	/// <summary>
	/// These private overloads skip parts that resolved to null, so a character with no hat simply
	/// attaches nothing for that slot.
	/// </summary>
	void AttachPartsTo(CharacterSprite sprite, Cloth cloth, bool merge)
	{
		if(cloth != null)
			cloth.AttachPartsTo(sprite, merge);
	}
	void AttachPartsTo(CharacterSprite sprite, Body body, bool merge)
	{
		if(body != null)
			body.AttachPartsTo(sprite, merge);
	}
	/// <summary>
	/// Attaches the effective parts, overrides first and then the character's fallbacks, in hat,
	/// body cloth, shoes, body order. The merge flag is passed to each part unchanged.
	/// </summary>
	public void AttachPartsTo(CharacterSprite sprite, bool merge = true)
	{
		AttachPartsTo(sprite, HatCloth, merge);
		AttachPartsTo(sprite, BodyCloth, merge);
		AttachPartsTo(sprite, ShoesCloth, merge);
		AttachPartsTo(sprite, Body, merge);
	}

	/// <summary>
	/// Compares effective parts with ==, so a slot that is null in clothChange matches only when
	/// neither the override nor the character supplies that part.
	/// </summary>
	public bool Wears(NpcClothChange clothChange)
	{
		if(clothChange == null) throw new NullReferenceException("clothChange");
		return HatCloth == clothChange.HeadCloth && BodyCloth == clothChange.BodyCloth && ShoesCloth == clothChange.FootCloth && Body == clothChange.Body;
	}
	#endregion
	
	/// <summary>
	/// Lets the data layer read and write the protected backing fields by name, without reflection
	/// at call time.
	/// </summary>
	private class MappedFieldAccessorProvider : TallaZa.Data.SQLite.IMappedFieldAccessorProvider
	{
		/// <summary>
		/// Each getter returns the field boxed; a null nullable field comes back as null.
		/// </summary>
		public System.Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch(propOrFieldInfo.Name)
			{
				case "_id":
					return delegate(object obj)
					{
						return ((global::PlayerNpcCustomPart)(obj))._id;
					};
				case "_characterId":
					return delegate(object obj)
					{
						return ((global::PlayerNpcCustomPart)(obj))._characterId;
					};
				case "_bodyId":
					return delegate(object obj)
					{
						return ((global::PlayerNpcCustomPart)(obj))._bodyId;
					};
				case "_headClothId":
					return delegate(object obj)
					{
						return ((global::PlayerNpcCustomPart)(obj))._headClothId;
					};
				case "_bodyClothId":
					return delegate(object obj)
					{
						return ((global::PlayerNpcCustomPart)(obj))._bodyClothId;
					};
				case "_footClothId":
					return delegate(object obj)
					{
						return ((global::PlayerNpcCustomPart)(obj))._footClothId;
					};
				default:
					throw new System.NotSupportedException("not supported field: " + propOrFieldInfo.Name);
			}
		}

		/// <summary>
		/// The setters write the backing fields directly, so loading values this way raises neither
		/// PropertyChanged nor PartsChanged.
		/// </summary>
		public System.Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch(propOrFieldInfo.Name)
			{
				case "_id":
					return delegate(object obj, object val)
					{
						((global::PlayerNpcCustomPart)(obj))._id = (int)(val);
					};
				case "_characterId":
					return delegate(object obj, object val)
					{
						((global::PlayerNpcCustomPart)(obj))._characterId = (int)(val);
					};
				// Casting to int? lets a null column value clear the override.
				case "_bodyId":
					return delegate(object obj, object val)
					{
						((global::PlayerNpcCustomPart)(obj))._bodyId = (int?)(val);
					};
				case "_headClothId":
					return delegate(object obj, object val)
					{
						((global::PlayerNpcCustomPart)(obj))._headClothId = (int?)(val);
					};
				case "_bodyClothId":
					return delegate(object obj, object val)
					{
						((global::PlayerNpcCustomPart)(obj))._bodyClothId = (int?)(val);
					};
				case "_footClothId":
					return delegate(object obj, object val)
					{
						((global::PlayerNpcCustomPart)(obj))._footClothId = (int?)(val);
					};
				default:
					throw new System.NotSupportedException("not supported field: " + propOrFieldInfo.Name);
			}
		}
	}
}
