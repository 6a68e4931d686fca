/*
 * Cloth is the abstract base for rows of the "clothes" table, and the mapper picks a concrete
 * table item type from the clothes_class column. Each row stores nullable sprite ids for body
 * parts, which GetSprite resolves through the GameContext in Context, and subclasses apply them to
 * a CharacterSprite through AttachIfNotNull. The static and instance purchase helpers check price
 * type and balance and charge coins through Player, while marble purchases are only packaged into
 * an LSMarbleClothChangeAction. Equality, hashing and ToString cover every mapped column field,
 * and the nested provider exposes those same fields to the mapper as getter and setter delegates.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using TallaZa.Data;
using TallaZa.CodeGenerator;
using System.Linq;
using TallaZa.Data.SQLite;

/// <summary>
/// The accessor provider named here answers by field name and throws NotSupportedException for any
/// name it has no case for, so a new Column field needs matching get and set cases in
/// MappedFieldAccessorProvider.
/// </summary>
[Table("clothes", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(Cloth.MappedFieldAccessorProvider))]
public abstract class Cloth : IClothChangeUnit, IEntity, IIdAssignableEntity, IHasLanguageMask, IHasContext<GameContext>, IComparable<IClothChangeUnit> {
	/// <summary>
	/// Null means no id yet: the Id getter throws until one is set, and IdAssigned reports which
	/// state the row is in.
	/// </summary>
	[PrimaryKey, Column("id")]
	protected int? _id;
	
	[Column("name")]
	protected string _name;
	
	[Column("clothes_type")]
	protected clothes_clothes_type _clothesType;
	
	/// <summary>
	/// The stored class value selects the concrete table item type listed in the attributes below,
	/// so each value that can appear in the column needs an entry here.
	/// </summary>
	[Column("clothes_class")]
	[SingleTableInheritance(clothes_clothes_class.Hat,   typeof(HatClothTableItem))]
	[SingleTableInheritance(clothes_clothes_class.Full,  typeof(FullClothTableItem))]
	[SingleTableInheritance(clothes_clothes_class.FullWithoutShoes, typeof(FullWithoutShoesClothTableItem))]
	[SingleTableInheritance(clothes_clothes_class.Shoes, typeof(ShoesClothTableItem))]
	[SingleTableInheritance(clothes_clothes_class.BodyCloth, typeof(BodyClothTableItem))]
	protected clothes_clothes_class _clothClass;
	
	/// <summary>
	/// These sprite id fields are each null when the cloth has no sprite for that part, and
	/// GetSprite turns a null id into a null Sprite.
	/// </summary>
	[Column("reserve_sprite_id")]
	protected int? _reserveSpriteId;

	[Column("earhat_f_sprite_id")]
	protected int? _earhatFSpriteId;
	
	[Column("earhat_b_sprite_id")]
	protected int? _earhatBSpriteId;
	
	[Column("sleeve_f_sprite_id")]
	protected int? _sleeveFSpriteId;
	
	[Column("shirt_f_sprite_id")]
	protected int? _shirtFSpriteId;
	
	[Column("pants_sprite_id")]
	protected int? _pantsSpriteId;
	
	[Column("bottom_f_sprite_id")]
	protected int? _bottomFSpriteId;
	
	[Column("shirt_b_sprite_id")]
	protected int? _shirtBSpriteId;
	
	[Column("bottom_b_sprite_id")]
	protected int? _bottomBSpriteId;
	
	[Column("sleeve_b_sprite_id")]
	protected int? _sleeveBSpriteId;
	
	[Column("shoes_f_sprite_id")]
	protected int? _shoesFSpriteId;
	
	[Column("shoes_b_sprite_id")]
	protected int? _shoesBSpriteId;
	
	[Column("item_sprite_id")]
	protected int? _itemSpriteId;
	
	[Column("status")]
	protected int _status;

	[Column("deleted")]
	protected int _deleted;
	
	[Column("created")]
	protected DateTime _created;
	
	[Column("modified")]
	protected DateTime _modified;
	
	/// <summary>
	/// The price is counted in the currency named by _priceType, as CanBuy and the buy helpers read
	/// it.
	/// </summary>
	[Column("price")]
	protected int _price;
	
	/// <summary>
	/// This is the primary ordering key in CompareTo, and Id breaks ties.
	/// </summary>
	[Column("sort_no")]
	protected int _sortNo;
	
	/// <summary>
	/// This flag and the two after it are chosen between by IsAvailableWith according to the
	/// SelectionSituation.
	/// </summary>
	[Column("is_available_with_character_creation")]
	protected bool _isAvailableWithCharacterCreation;
	
	[Column("is_available_with_random_cloth_change")]
	protected bool _isAvailableWithRandomClothChange;
	
	[Column("is_available_with_normal_cloth_change")]
	protected bool _isAvailableWithNormalClothChange;
	
	[Column("price_type")]
	protected clothes_price_type _priceType;

	/// <summary>
	/// The bits are kept as a raw long so the mapper can store them, and the LanguageMask property
	/// wraps them.
	/// </summary>
	[Column("language_mask")]
	protected long _languageMask;

	/// <summary>
	/// A null id returns null without touching Context, but any other id needs Context to be set,
	/// because the lookup goes through Context.Sprites.
	/// </summary>
	protected Sprite GetSprite(int? spriteId) {
		if (spriteId == null) {
			return null;
		}

		return Context.Sprites.Get(spriteId.Value);
	}

	/// <summary>
	/// A non-null part sprite always replaces the part. A null one removes the part only when merge
	/// is false, so merging keeps whatever the sprite already wore there: with a null shoes sprite,
	/// merge true leaves the old shoes on, and merge false takes them off.
	/// </summary>
	protected void AttachIfNotNull(CharacterSprite sprite, CharacterPartType type, Sprite partSprite, bool merge) {
		if (partSprite != null) {
			sprite.SetPart(type, partSprite);
		} else if (!merge) {
			sprite.TakeOffPart(type);
		}
	}

	[ProtectFromCodeGenerator]
	public LSLanguageMask LanguageMask {
		get { return new LSLanguageMask(_languageMask); }
		set { _languageMask = value.BitMask; }
	}

	#region Implements IClothChangeUnit

	/// <summary>
	/// Cloths are ordered by SortNo, then by Id: SortNo 3 comes before 5, and with equal SortNo 3,
	/// Id 7 comes before Id 10. A non-Cloth or null other compares as equal (0), and an unassigned
	/// Id on either side throws.
	/// </summary>
	int IComparable<IClothChangeUnit>.CompareTo(IClothChangeUnit other) {
		var otherCloth = other as Cloth;
		if (otherCloth != null) {
			int compareResult = SortNo.CompareTo(otherCloth.SortNo);
			if (compareResult == 0) {
				compareResult = Id.CompareTo(otherCloth.Id);;
			}
			return compareResult;
		}
		return 0;
	}

	/// <summary>
	/// The player's balance is read in the cloth's currency, with Marble narrowed to int. For any
	/// other price type the balance stays 0, so the result is true only when Price is 0 or less.
	/// For example, Price 50 with Coin 40 gives false.
	/// </summary>
	public bool CanBuy(Player player) {
		if (player == null) {
			throw new ArgumentNullException("player");
		}

		int haveAmount = 0;
		switch (PriceType) {
			case clothes_price_type.Coin:   haveAmount = player.Coin; break;
			case clothes_price_type.Marble: haveAmount = (int)player.Marble; break;
		}
		return haveAmount >= Price;
	}

	/// <summary>
	/// Coins are charged before dressing, and the target is dressed only when RemoveCoin reports
	/// success. The reason tag is built from Id before RemoveCoin runs, so an unassigned Id throws
	/// without charging anything.
	/// </summary>
	public bool BuyByCoin(Player player, IClothChangeTarget playerCharacter) {
		if (player == null) {
			throw new ArgumentNullException("player");
		}
		if (playerCharacter == null) {
			throw new ArgumentNullException("playerCharacter");
		}

		if (PriceType != clothes_price_type.Coin) {
			Debug.LogWarning("this cloth price type is not coin.");
			return false;
		}

		if (player.RemoveCoin(Price, "BUY_CLOTH_" + Id)) {
			playerCharacter.DressIn(this);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Nothing is charged here: the method only builds an action holding the summed marble price,
	/// for example prices 30 and 20 give amount 50. Any non-marble unit returns null with a
	/// warning, and an empty sequence yields amount 0. The units must all be Cloth for a
	/// PlayerCharacter, or all NpcClothChange for a PlayerNpcCustomPart, because Cast throws on
	/// other elements when they are enumerated. Any other target type throws NotSupportedException.
	/// </summary>
	public static LSMarbleClothChangeAction CreateBuyByMarbleAction(GameContext context, IEnumerable<IClothChangeUnit> clothes, IClothChangeTarget playerCharacter) {
		if (playerCharacter == null) {
			throw new ArgumentNullException("playerCharacter");
		}
		if (clothes == null) {
			throw new ArgumentNullException("clothes");
		}

		if (clothes.Any(x => x.PriceType != clothes_price_type.Marble)) {
			Debug.LogWarning("this cloth price type is not marble.");
			return null;
		}

		var amount = clothes.Select(x => x.Price).Sum();
		if (playerCharacter is PlayerCharacter) {
			return new LSMarbleClothChangeAction(context, amount, clothes.Cast<Cloth>(), (PlayerCharacter)playerCharacter);
		} else if (playerCharacter is PlayerNpcCustomPart) {
			return new LSMarbleClothChangeAction(context, amount, clothes.Cast<NpcClothChange>(), (PlayerNpcCustomPart)playerCharacter);
		} else {
			throw new NotSupportedException();
		}
	}

	/// <summary>
	/// The result is true when at least one ClothChangeClass offers a cloth for random change that
	/// the target is not already wearing.
	/// </summary>
	public static bool CanBuyRandomly(Player player, IClothChangeTarget playerCharacter) {
		var allClassTypes = Enum.GetValues(typeof(ClothChangeClass)).Cast<ClothChangeClass>();
		return allClassTypes.Any(c => CanBuyRandomly(player, playerCharacter, c));
	}

	/// <summary>
	/// This per-class check uses the same candidate filter as BuyRandomlyWithoutDressing: clothes
	/// available for RandomClothChange minus those the target wears.
	/// </summary>
	public static bool CanBuyRandomly(Player player, IClothChangeTarget playerCharacter, ClothChangeClass clothClass) {
		return playerCharacter.GetAvailableClothes(clothClass, SelectionSituation.RandomClothChange).Where(x => !playerCharacter.Wears(x)).Any();
	}

	/// <summary>
	/// The method picks one unworn random-change candidate and charges the random price, which is
	/// read from the global LSGameManager.GameContext and falls back to 0 when BalanceSettings is
	/// null. The &amp;&amp; skips charging when nothing was picked. It returns null when no cloth
	/// was picked or the charge failed; otherwise it returns the unit, and dressing is left to the
	/// caller.
	/// </summary>
	public static IClothChangeUnit BuyRandomlyWithoutDressing(Player player, IClothChangeTarget playerCharacter, ClothChangeClass clothClass) {
		if (player == null) {
			throw new ArgumentNullException("player");
		}
		if (playerCharacter == null) {
			throw new ArgumentNullException("playerCharacter");
		}

		var availableClothesUnits = playerCharacter.GetAvailableClothes(clothClass, SelectionSituation.RandomClothChange).Where(x => !playerCharacter.Wears(x));
		var clothUnit = availableClothesUnits.PickRandom();
		var price = LSGameManager.GameContext.BalanceSettings?.PriceOfRandomClothChange ?? 0;
		if (clothUnit != null && player.RemoveCoin(price, "BUY_CLOTH_RANDOMLY")) {
			return clothUnit;
		}
		return null;
	}

	/// <summary>
	/// This is a deferred iterator, so nothing is checked until it is enumerated, and each
	/// enumeration rechecks every class in the order Enum.GetValues returns them.
	/// </summary>
	public static IEnumerable<ClothChangeClass> GetAvailableClothClassesForRandomBuy(Player player, IClothChangeTarget playerCharacter) {
		var allClassTypes = Enum.GetValues(typeof(ClothChangeClass));
		foreach (ClothChangeClass clothClass in allClassTypes) {
			if (CanBuyRandomly(player, playerCharacter, clothClass)) {
				yield return clothClass;
			}
		}
	}

	/// <summary>
	/// Any SelectionSituation value outside the three known ones counts as unavailable.
	/// </summary>
	public bool IsAvailableWith(SelectionSituation situation) {
		switch (situation) {
			case SelectionSituation.CharacterCreation: return IsAvailableWithCharacterCreation;
			case SelectionSituation.NormalClothChange: return IsAvailableWithNormalClothChange;
			case SelectionSituation.RandomClothChange: return IsAvailableWithRandomClothChange;
			default: return false;
		}
	}

	/// <summary>
	/// Only PlayerCharacter targets are handled here; any other target, including null, throws
	/// NotSupportedException.
	/// </summary>
	public bool IsWornBy(IClothChangeTarget target) {
		var playerCharacter = target as PlayerCharacter;
		if (playerCharacter == null) {
			throw new NotSupportedException();
		}
		return playerCharacter.Wears(this);
	}

	/// <summary>
	/// Like IsWornBy, this accepts only a PlayerCharacter and hands the cloth to its DressIn.
	/// </summary>
	public void Dress(IClothChangeTarget target) {
		var playerCharacter = target as PlayerCharacter;
		if (playerCharacter == null) {
			throw new NotSupportedException();
		}
		playerCharacter.DressIn(this);
	}

	#endregion

	/// <summary>
	/// Subclasses place their own part sprites on the character sprite. The default merge of true
	/// keeps parts this cloth leaves null, following the rule in AttachIfNotNull.
	/// </summary>
	public abstract void AttachPartsTo(CharacterSprite sprite, bool merge = true);

	/// <summary>
	/// This is not a mapped column, so it must be set on each loaded instance before GetSprite
	/// resolves a non-null id.
	/// </summary>
	public GameContext Context { get; set; }

	/// <summary>
	/// Reading the Id before assignment throws InvalidOperationException. The setter takes a plain
	/// int, so once assigned, the id cannot be cleared through this property.
	/// </summary>
	public virtual int Id {
		get {
			if (!_id.HasValue) {
				throw new InvalidOperationException("Id not yet assigned.");
			}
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

	public clothes_clothes_type ClothesType {
		get { return _clothesType; }
		set { _clothesType = value; }
	}

	public clothes_clothes_class ClothClass {
		get { return _clothClass; }
		set { _clothClass = value; }
	}

	public int? ReserveSpriteId {
		get { return _reserveSpriteId; }
		set { _reserveSpriteId = value; }
	}

	public int? EarhatFSpriteId {
		get { return _earhatFSpriteId; }
		set { _earhatFSpriteId = value; }
	}

	public int? EarhatBSpriteId {
		get { return _earhatBSpriteId; }
		set { _earhatBSpriteId = value; }
	}

	public int? SleeveFSpriteId {
		get { return _sleeveFSpriteId; }
		set { _sleeveFSpriteId = value; }
	}

	public int? ShirtFSpriteId {
		get { return _shirtFSpriteId; }
		set { _shirtFSpriteId = value; }
	}

	public int? PantsSpriteId {
		get { return _pantsSpriteId; }
		set { _pantsSpriteId = value; }
	}

	public int? BottomFSpriteId {
		get { return _bottomFSpriteId; }
		set { _bottomFSpriteId = value; }
	}

	public int? ShirtBSpriteId {
		get { return _shirtBSpriteId; }
		set { _shirtBSpriteId = value; }
	}

	public int? BottomBSpriteId {
		get { return _bottomBSpriteId; }
		set { _bottomBSpriteId = value; }
	}

	public int? SleeveBSpriteId {
		get { return _sleeveBSpriteId; }
		set { _sleeveBSpriteId = value; }
	}

	public int? ShoesFSpriteId {
		get { return _shoesFSpriteId; }
		set { _shoesFSpriteId = value; }
	}

	public int? ShoesBSpriteId {
		get { return _shoesBSpriteId; }
		set { _shoesBSpriteId = value; }
	}

	public int? ItemSpriteId {
		get { return _itemSpriteId; }
		set { _itemSpriteId = value; }
	}

	public int Status {
		get { return _status; }
		set { _status = value; }
	}

	public int Deleted {
		get { return _deleted; }
		set { _deleted = value; }
	}

	public DateTime Created {
		get { return _created; }
		set { _created = value; }
	}

	public DateTime Modified {
		get { return _modified; }
		set { _modified = value; }
	}

	public int Price {
		get { return _price; }
		set { _price = value; }
	}

	public int SortNo {
		get { return _sortNo; }
		set { _sortNo = value; }
	}

	public bool IsAvailableWithCharacterCreation {
		get { return _isAvailableWithCharacterCreation; }
		set { _isAvailableWithCharacterCreation = value; }
	}

	public bool IsAvailableWithRandomClothChange {
		get { return _isAvailableWithRandomClothChange; }
		set { _isAvailableWithRandomClothChange = value; }
	}

	public bool IsAvailableWithNormalClothChange {
		get { return _isAvailableWithNormalClothChange; }
		set { _isAvailableWithNormalClothChange = value; }
	}

	public clothes_price_type PriceType {
		get { return _priceType; }
		set { _priceType = value; }
	}

	/// <summary>
	/// Two instances are equal when all mapped column fields match, including _id. Context is not
	/// compared, and two rows with no id and identical other fields are equal.
	/// </summary>
	public override bool Equals(object obj) {
		if (obj == null) {
			return false;
		}
		if (ReferenceEquals(this, obj)) {
			return true;
		}
		// Equals matches only when both instances have the same runtime type.
		if (obj.GetType() != GetType()) {
			return false;
		}

		var other = (Cloth)obj;
		return _id == other._id
			&& _name == other._name
			&& _clothesType == other._clothesType
			&& _clothClass == other._clothClass
			&& _reserveSpriteId == other._reserveSpriteId
			&& _earhatFSpriteId == other._earhatFSpriteId
			&& _earhatBSpriteId == other._earhatBSpriteId
			&& _sleeveFSpriteId == other._sleeveFSpriteId
			&& _shirtFSpriteId == other._shirtFSpriteId
			&& _pantsSpriteId == other._pantsSpriteId
			&& _bottomFSpriteId == other._bottomFSpriteId
			&& _shirtBSpriteId == other._shirtBSpriteId
			&& _bottomBSpriteId == other._bottomBSpriteId
			&& _sleeveBSpriteId == other._sleeveBSpriteId
			&& _shoesFSpriteId == other._shoesFSpriteId
			&& _shoesBSpriteId == other._shoesBSpriteId
			&& _itemSpriteId == other._itemSpriteId
			&& _status == other._status
			&& _deleted == other._deleted
			&& _created == other._created
			&& _modified == other._modified
			&& _price == other._price
			&& _sortNo == other._sortNo
			&& _isAvailableWithCharacterCreation == other._isAvailableWithCharacterCreation
			&& _isAvailableWithRandomClothChange == other._isAvailableWithRandomClothChange
			&& _isAvailableWithNormalClothChange == other._isAvailableWithNormalClothChange
			&& _priceType == other._priceType
			&& _languageMask == other._languageMask;
	}

	public override int GetHashCode() {
		// The hash XORs the same fields that Equals compares, so equal instances hash alike.
		// Because every field is mutable, changing one while the instance sits in a hash-based
		// collection leaves it under a stale hash.
		return _id.GetHashCode()
			^ (_name != null ? _name.GetHashCode() : 0)
			^ _clothesType.GetHashCode()
			^ _clothClass.GetHashCode()
			^ _reserveSpriteId.GetHashCode()
			^ _earhatFSpriteId.GetHashCode()
			^ _earhatBSpriteId.GetHashCode()
			^ _sleeveFSpriteId.GetHashCode()
			^ _shirtFSpriteId.GetHashCode()
			^ _pantsSpriteId.GetHashCode()
			^ _bottomFSpriteId.GetHashCode()
			^ _shirtBSpriteId.GetHashCode()
			^ _bottomBSpriteId.GetHashCode()
			^ _sleeveBSpriteId.GetHashCode()
			^ _shoesFSpriteId.GetHashCode()
			^ _shoesBSpriteId.GetHashCode()
			^ _itemSpriteId.GetHashCode()
			^ _status.GetHashCode()
			^ _deleted.GetHashCode()
			^ _created.GetHashCode()
			^ _modified.GetHashCode()
			^ _price.GetHashCode()
			^ _sortNo.GetHashCode()
			^ _isAvailableWithCharacterCreation.GetHashCode()
			^ _isAvailableWithRandomClothChange.GetHashCode()
			^ _isAvailableWithNormalClothChange.GetHashCode()
			^ _priceType.GetHashCode()
			^ _languageMask.GetHashCode();
	}

	public override string ToString() {
		// The field values are passed as one object array that fills placeholders 0 through 27 in
		// order, so the format string and the array must stay aligned.
		return string.Format("[Cloth:  _id={0}, _name={1}, _clothesType={2}, _clothClass={3}, _reserveSpriteId={4}, _earhatFSpriteId={5}, _earhatBSpriteId={6}, _sleeveFSpriteId={7}, _shirtFSpriteId={8}, _pantsSpriteId={9}, _bottomFSpriteId={10}, _shirtBSpriteId={11}, _bottomBSpriteId={12}, _sleeveBSpriteId={13}, _shoesFSpriteId={14}, _shoesBSpriteId={15}, _itemSpriteId={16}, _status={17}, _deleted={18}, _created={19}, _modified={20}, _price={21}, _sortNo={22}, _isAvailableWithCharacterCreation={23}, _isAvailableWithRandomClothChange={24}, _isAvailableWithNormalClothChange={25}, _priceType={26}, _languageMask={27}]",
			new object[] {
				_id, _name, _clothesType, _clothClass, _reserveSpriteId, _earhatFSpriteId, _earhatBSpriteId,
				_sleeveFSpriteId, _shirtFSpriteId, _pantsSpriteId, _bottomFSpriteId, _shirtBSpriteId, _bottomBSpriteId,
				_sleeveBSpriteId, _shoesFSpriteId, _shoesBSpriteId, _itemSpriteId, _status, _deleted, _created,
				_modified, _price, _sortNo, _isAvailableWithCharacterCreation, _isAvailableWithRandomClothChange,
				_isAvailableWithNormalClothChange, _priceType, _languageMask
			});
	}

	/// <summary>
	/// Each getter returns the field boxed. Each setter unboxes val to the exact stored type, so
	/// val must be a boxed int for _id, the int columns and the three enums (cast through int), a
	/// boxed long for _languageMask, and a bool or DateTime where declared. A boxed long passed for
	/// _status throws InvalidCastException.
	/// </summary>
	private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider {
		public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo) {
			switch (propOrFieldInfo.Name) {
				case "_id": return obj => ((Cloth)obj)._id;
				case "_name": return obj => ((Cloth)obj)._name;
				case "_clothesType": return obj => ((Cloth)obj)._clothesType;
				case "_clothClass": return obj => ((Cloth)obj)._clothClass;
				case "_reserveSpriteId": return obj => ((Cloth)obj)._reserveSpriteId;
				case "_earhatFSpriteId": return obj => ((Cloth)obj)._earhatFSpriteId;
				case "_earhatBSpriteId": return obj => ((Cloth)obj)._earhatBSpriteId;
				case "_sleeveFSpriteId": return obj => ((Cloth)obj)._sleeveFSpriteId;
				case "_shirtFSpriteId": return obj => ((Cloth)obj)._shirtFSpriteId;
				case "_pantsSpriteId": return obj => ((Cloth)obj)._pantsSpriteId;
				case "_bottomFSpriteId": return obj => ((Cloth)obj)._bottomFSpriteId;
				case "_shirtBSpriteId": return obj => ((Cloth)obj)._shirtBSpriteId;
				case "_bottomBSpriteId": return obj => ((Cloth)obj)._bottomBSpriteId;
				case "_sleeveBSpriteId": return obj => ((Cloth)obj)._sleeveBSpriteId;
				case "_shoesFSpriteId": return obj => ((Cloth)obj)._shoesFSpriteId;
				case "_shoesBSpriteId": return obj => ((Cloth)obj)._shoesBSpriteId;
				case "_itemSpriteId": return obj => ((Cloth)obj)._itemSpriteId;
				case "_status": return obj => ((Cloth)obj)._status;
				case "_deleted": return obj => ((Cloth)obj)._deleted;
				case "_created": return obj => ((Cloth)obj)._created;
				case "_modified": return obj => ((Cloth)obj)._modified;
				case "_price": return obj => ((Cloth)obj)._price;
				case "_sortNo": return obj => ((Cloth)obj)._sortNo;
				case "_isAvailableWithCharacterCreation": return obj => ((Cloth)obj)._isAvailableWithCharacterCreation;
				case "_isAvailableWithRandomClothChange": return obj => ((Cloth)obj)._isAvailableWithRandomClothChange;
				case "_isAvailableWithNormalClothChange": return obj => ((Cloth)obj)._isAvailableWithNormalClothChange;
				case "_priceType": return obj => ((Cloth)obj)._priceType;
				case "_languageMask": return obj => ((Cloth)obj)._languageMask;
			}
			throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}

		public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo) {
			switch (propOrFieldInfo.Name) {
				// The (int) unboxing here means a null val for _id throws, so the setter cannot
				// reset the id to unassigned.
				case "_id": return (obj, val) => ((Cloth)obj)._id = (int)val;
				case "_name": return (obj, val) => ((Cloth)obj)._name = (string)val;
				case "_clothesType": return (obj, val) => ((Cloth)obj)._clothesType = (clothes_clothes_type)(int)val;
				case "_clothClass": return (obj, val) => ((Cloth)obj)._clothClass = (clothes_clothes_class)(int)val;
				case "_reserveSpriteId": return (obj, val) => ((Cloth)obj)._reserveSpriteId = (int?)val;
				case "_earhatFSpriteId": return (obj, val) => ((Cloth)obj)._earhatFSpriteId = (int?)val;
				case "_earhatBSpriteId": return (obj, val) => ((Cloth)obj)._earhatBSpriteId = (int?)val;
				case "_sleeveFSpriteId": return (obj, val) => ((Cloth)obj)._sleeveFSpriteId = (int?)val;
				case "_shirtFSpriteId": return (obj, val) => ((Cloth)obj)._shirtFSpriteId = (int?)val;
				case "_pantsSpriteId": return (obj, val) => ((Cloth)obj)._pantsSpriteId = (int?)val;
				case "_bottomFSpriteId": return (obj, val) => ((Cloth)obj)._bottomFSpriteId = (int?)val;
				case "_shirtBSpriteId": return (obj, val) => ((Cloth)obj)._shirtBSpriteId = (int?)val;
				case "_bottomBSpriteId": return (obj, val) => ((Cloth)obj)._bottomBSpriteId = (int?)val;
				case "_sleeveBSpriteId": return (obj, val) => ((Cloth)obj)._sleeveBSpriteId = (int?)val;
				case "_shoesFSpriteId": return (obj, val) => ((Cloth)obj)._shoesFSpriteId = (int?)val;
				case "_shoesBSpriteId": return (obj, val) => ((Cloth)obj)._shoesBSpriteId = (int?)val;
				case "_itemSpriteId": return (obj, val) => ((Cloth)obj)._itemSpriteId = (int?)val;
				case "_status": return (obj, val) => ((Cloth)obj)._status = (int)val;
				case "_deleted": return (obj, val) => ((Cloth)obj)._deleted = (int)val;
				case "_created": return (obj, val) => ((Cloth)obj)._created = (DateTime)val;
				case "_modified": return (obj, val) => ((Cloth)obj)._modified = (DateTime)val;
				case "_price": return (obj, val) => ((Cloth)obj)._price = (int)val;
				case "_sortNo": return (obj, val) => ((Cloth)obj)._sortNo = (int)val;
				case "_isAvailableWithCharacterCreation": return (obj, val) => ((Cloth)obj)._isAvailableWithCharacterCreation = (bool)val;
				case "_isAvailableWithRandomClothChange": return (obj, val) => ((Cloth)obj)._isAvailableWithRandomClothChange = (bool)val;
				case "_isAvailableWithNormalClothChange": return (obj, val) => ((Cloth)obj)._isAvailableWithNormalClothChange = (bool)val;
				case "_priceType": return (obj, val) => ((Cloth)obj)._priceType = (clothes_price_type)(int)val;
				case "_languageMask": return (obj, val) => ((Cloth)obj)._languageMask = (long)val;
			}
			throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}
	}

	/// <summary>
	/// The explicit values 0 to 2 are the cases IsAvailableWith switches on, and any other value
	/// makes it return false.
	/// </summary>
	public enum SelectionSituation {
		CharacterCreation = 0,
		NormalClothChange = 1,
		RandomClothChange = 2,
	}
}
