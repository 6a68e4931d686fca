/*
 * Character tied to a fixed master Character record chosen by CharacterId. Each appearance slot
 * takes the player's custom part when one is set and otherwise falls back to the master default.
 * The factory copies the name from the master record, and a home is optional. Clothes can be
 * queried and checked, but changing them through DressIn is not supported.
 */
using System;
using System.Collections.Generic;
using TallaZa.Data;


public class PlayerUniqueCharacterTableItem : PlayerCharacter, ICharacter, ICharacterPartsContainer, INpc
{
    public PlayerUniqueCharacterTableItem()
    {
    }

    /// <summary>
    /// Casting a null _characterId to the enum throws, so CharacterId must be set by Create before
    /// the master or custom data is read.
    /// </summary>
    public characters_id CharacterId
    {
        get
        {
            return (characters_id)_characterId;
        }
        private set
        {
            // The null test makes sure the first assignment is always stored and notified.
            if (_characterId == null || (int)value != _characterId)
            {
                _characterId = (int)value;
                OnPropertyChanged("CharacterId");
            }
        }
    }

    public Character MasterData
    {
        get
        {
            if (Context == null)
            {
                throw new InvalidOperationException("Context not yet attached.");
            }
            return Context.Characters.Get(CharacterId);
        }
    }

    /// <summary>
    /// Looked up by CharacterId on every read.
    /// </summary>
    public PlayerNpcCustomPart CustomPart
    {
        get
        {
            if (Context == null)
            {
                throw new InvalidOperationException("Context not yet attached.");
            }
            return Context.PlayerNpcCustomParts.GetOrCreate(CharacterId);
        }
    }

    /// <summary>
    /// A custom part wins over the master part. For example, if the custom BodyCloth is null and
    /// the master BodyCloth is X, X is returned.
    /// </summary>
    public FullBodyTableItem Body
    {
        get
        {
            return CustomPart.Body ?? MasterData.Body;
        }
    }

    public HatClothTableItem HatCloth
    {
        get
        {
            return CustomPart.HatCloth ?? MasterData.HatCloth;
        }
    }

    public BodyClothTableItem BodyCloth
    {
        get
        {
            return CustomPart.BodyCloth ?? MasterData.BodyCloth;
        }
    }

    public ShoesClothTableItem ShoesCloth
    {
        get
        {
            return CustomPart.ShoesCloth ?? MasterData.ShoesCloth;
        }
    }

    /// <summary>
    /// This matches Create accepting a null homeId.
    /// </summary>
    public override bool CanBeHomeLess
    {
        get
        {
            return true;
        }
    }

    public static PlayerUniqueCharacterTableItem Create(StreetContext context, int? homeId, characters_id characterId)
    {
        // CharacterId must be set before NameId, because MasterData reads it.
        PlayerUniqueCharacterTableItem pc = Create<PlayerUniqueCharacterTableItem>(context, player_characters_player_characters_class.Unique, homeId);
        pc.CharacterId = characterId;
        pc.NameId = pc.MasterData.NameId;
        pc.PlayerCharactersClass = player_characters_player_characters_class.Unique;
        return pc;
    }

    public override void AttachPartsTo(CharacterSprite characterSprite, bool merge = true)
    {
        AttachPartsTo(characterSprite, HatCloth, merge);
        AttachPartsTo(characterSprite, BodyCloth, merge);
        AttachPartsTo(characterSprite, ShoesCloth, merge);
        AttachPartsTo(characterSprite, Body, merge);
    }

    /// <summary>
    /// An iterator that yields exactly one current item, which may be null, for hat, body cloth or
    /// shoes, and nothing for any other class. The situation argument is not used.
    /// </summary>
    public override IEnumerable<Cloth> GetAvailableClothes(clothes_clothes_class clothClass, Cloth.SelectionSituation situation)
    {
        switch (clothClass)
        {
            case clothes_clothes_class.Hat:
                yield return HatCloth;
                break;
            case clothes_clothes_class.BodyCloth:
                yield return BodyCloth;
                break;
            case clothes_clothes_class.Shoes:
                yield return ShoesCloth;
                break;
        }
    }

    /// <summary>
    /// Compares against the resolved slot, custom or master. Null throws, and any other class gives
    /// false.
    /// </summary>
    public override bool Wears(Cloth cloth)
    {
        if (cloth == null)
        {
            throw new NullReferenceException("cloth");
        }

        switch (cloth.ClothClass)
        {
            case clothes_clothes_class.Hat:
                return cloth.Equals(HatCloth);
            case clothes_clothes_class.BodyCloth:
                return cloth.Equals(BodyCloth);
            case clothes_clothes_class.Shoes:
                return cloth.Equals(ShoesCloth);
            default:
                return false;
        }
    }

    /// <summary>
    /// Always throws; clothes for this kind come from the custom parts and the master data.
    /// </summary>
    public override void DressIn(Cloth cloth)
    {
        throw new NotSupportedException();
    }
}
