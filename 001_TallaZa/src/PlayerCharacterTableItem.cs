/*
 * Defines the randomly dressed player characters: a shared base that adds a shoes slot, a
 * non-theme kind built from separate body parts and clothes, and a theme kind built from one whole
 * body and one full cloth with optional shoes. Each slot is stored as a nullable id in a
 * base-class field. Writing an id raises PropertyChanged and then OnPartsChanged, but only when
 * the value really changes. Reading the matching object property looks the id up in Context.Bodies
 * or Context.Clothes, and it throws if no Context is attached. The static Create factories build
 * the row through the base Create and then call CreateBodyAndCloth, which picks parts at random
 * from the home's available sets. AttachPartsTo, Wears and DressIn then work on whichever slots
 * each kind has.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;


/// <summary>
/// Common base for the non-theme and theme characters: it holds the shoes slot and the name-taking
/// factory they share.
/// </summary>
public abstract class PlayerRandomCharacterTableItem : PlayerCharacter
{
    protected PlayerRandomCharacterTableItem()
    {
    }

    /// <summary>
    /// Backed by the base field _footClothId. Setting the same value twice, for example 5 and then
    /// 5, raises the notifications only once.
    /// </summary>
    public int? ShoesClothId
    {
        get
        {
            return _footClothId;
        }
        set
        {
            if (value != _footClothId)
            {
                _footClothId = value;
                OnPropertyChanged("ShoesClothId");
                // Runs after the property notification, so PropertyChanged handlers already see
                // the new id when parts-change handling starts.
                OnPartsChanged();
            }
        }
    }

    public ShoesClothTableItem ShoesCloth
    {
        get
        {
            // This check comes before the id test, so reading the property without a Context
            // throws even when the id is null.
            if (Context == null)
            {
                throw new InvalidOperationException("Context not yet attached.");
            }
            // The as cast yields null when the id points to a cloth that is not a
            // ShoesClothTableItem. A null id skips the lookup altogether.
            return (ShoesClothId == null) ? null : (Context.Clothes.Get((int)ShoesClothId) as ShoesClothTableItem);
        }
        set
        {
            // Assigning null clears the id, and assigning an item stores only its Id.
            ShoesClothId = ((value != null) ? new int?(value.Id) : null);
        }
    }

    /// <summary>
    /// Calls the three-argument base Create and then copies name.Id into NameId, so name must be
    /// non-null.
    /// </summary>
    protected static T Create<T>(StreetContext context, player_characters_player_characters_class playerCharactersClass, Name name, int homeId) where T : PlayerRandomCharacterTableItem, new()
    {
        T pc = Create<T>(context, playerCharactersClass, homeId);
        pc.NameId = name.Id;

        return pc;
    }
}

/// <summary>
/// Appearance is assembled from three body parts (base, eye, face) and three clothes (hat, body,
/// shoes).
/// </summary>
public class PlayerNonThemeCharacterTableItem : PlayerRandomCharacterTableItem
{
    public PlayerNonThemeCharacterTableItem()
    {
    }

    /// <summary>
    /// Same change-only notify pattern as ShoesClothId. Every slot setter below also calls
    /// OnPartsChanged.
    /// </summary>
    public int? HatClothId
    {
        get
        {
            return _headClothId;
        }
        set
        {
            if (value != _headClothId)
            {
                _headClothId = value;
                OnPropertyChanged("HatClothId");
                OnPartsChanged();
            }
        }
    }

    public int? BodyClothId
    {
        get
        {
            return _bodyClothId;
        }
        set
        {
            if (value != _bodyClothId)
            {
                _bodyClothId = value;
                OnPropertyChanged("BodyClothId");
                OnPartsChanged();
            }
        }
    }

    /// <summary>
    /// The body-part ids are resolved through Context.Bodies, while the cloth ids go through
    /// Context.Clothes.
    /// </summary>
    public int? BaseBodyId
    {
        get
        {
            return _baseBodyId;
        }
        set
        {
            if (value != _baseBodyId)
            {
                _baseBodyId = value;
                OnPropertyChanged("BaseBodyId");
                OnPartsChanged();
            }
        }
    }

    public int? EyeBodyId
    {
        get
        {
            return _eyeBodyId;
        }
        set
        {
            if (value != _eyeBodyId)
            {
                _eyeBodyId = value;
                OnPropertyChanged("EyeBodyId");
                OnPartsChanged();
            }
        }
    }

    public int? FaceBodyId
    {
        get
        {
            return _faceBodyId;
        }
        set
        {
            if (value != _faceBodyId)
            {
                _faceBodyId = value;
                OnPropertyChanged("FaceBodyId");
                OnPartsChanged();
            }
        }
    }

    public BaseBodyTableItem BaseBody
    {
        get
        {
            if (Context == null)
            {
                throw new InvalidOperationException("Context not yet attached.");
            }
            return (BaseBodyId == null) ? null : (Context.Bodies.Get((int)BaseBodyId) as BaseBodyTableItem);
        }
        set
        {
            BaseBodyId = ((value != null) ? new int?(value.Id) : null);
        }
    }

    public EyeBodyTableItem EyeBody
    {
        get
        {
            if (Context == null)
            {
                throw new InvalidOperationException("Context not yet attached.");
            }
            return (EyeBodyId == null) ? null : (Context.Bodies.Get((int)EyeBodyId) as EyeBodyTableItem);
        }
        set
        {
            EyeBodyId = ((value != null) ? new int?(value.Id) : null);
        }
    }

    /// <summary>
    /// The face slot is cast to MouthBodyTableItem, so a face id whose body is of another type
    /// reads as null.
    /// </summary>
    public MouthBodyTableItem FaceBody
    {
        get
        {
            if (Context == null)
            {
                throw new InvalidOperationException("Context not yet attached.");
            }
            return (FaceBodyId == null) ? null : (Context.Bodies.Get((int)FaceBodyId) as MouthBodyTableItem);
        }
        set
        {
            FaceBodyId = ((value != null) ? new int?(value.Id) : null);
        }
    }

    public HatClothTableItem HatCloth
    {
        get
        {
            if (Context == null)
            {
                throw new InvalidOperationException("Context not yet attached.");
            }
            return (HatClothId == null) ? null : (Context.Clothes.Get((int)HatClothId) as HatClothTableItem);
        }
        set
        {
            HatClothId = ((value != null) ? new int?(value.Id) : null);
        }
    }

    public BodyClothTableItem BodyCloth
    {
        get
        {
            if (Context == null)
            {
                throw new InvalidOperationException("Context not yet attached.");
            }
            return (BodyClothId == null) ? null : (Context.Clothes.Get((int)BodyClothId) as BodyClothTableItem);
        }
        set
        {
            BodyClothId = ((value != null) ? new int?(value.Id) : null);
        }
    }

    /// <summary>
    /// Only the base body and the body cloth are required, so the hat, shoes, eyes and face may all
    /// be null. The check reads through the getters and therefore throws without a Context.
    /// </summary>
    public override bool HasBodyAndClothCreated
    {
        get
        {
            return BaseBody != null && BodyCloth != null;
        }
    }

    /// <summary>
    /// Create the player-character (non-theme), body, and cloth by magic.
    /// </summary>
    public static PlayerNonThemeCharacterTableItem Create(Player player, StreetContext context, Name name, int homeId)
    {
        // Creation runs in this order: build the row, choose its parts, then set
        // PlayerCharactersClass to NonTheme.
        PlayerNonThemeCharacterTableItem pc = Create<PlayerNonThemeCharacterTableItem>(context, player_characters_player_characters_class.NonTheme, name, homeId);
        pc.CreateBodyAndCloth(player);
        pc.PlayerCharactersClass = player_characters_player_characters_class.NonTheme;
        return pc;
    }

    /// <summary>
    /// Clothes are attached before body parts, and each slot is passed to the base overload even
    /// when it is null.
    /// </summary>
    public override void AttachPartsTo(CharacterSprite characterSprite, bool merge = true)
    {
        AttachPartsTo(characterSprite, HatCloth, merge);
        AttachPartsTo(characterSprite, BodyCloth, merge);
        AttachPartsTo(characterSprite, ShoesCloth, merge);
        AttachPartsTo(characterSprite, BaseBody, merge);
        AttachPartsTo(characterSprite, EyeBody, merge);
        AttachPartsTo(characterSprite, FaceBody, merge);
    }

    /// <summary>
    /// When Home is null, or the home offers no sets, this logs and leaves every id as it was. Base
    /// body, eyes, face and hat come together from one random home set. The body cloth and shoes
    /// are then picked separately from context-wide non-theme lists.
    /// </summary>
    public override void CreateBodyAndCloth(Player player)
    {
        if (Home == null)
        {
            UnityEngine.Debug.LogWarning("home is null.");
            return;
        }

        var ctx = player.Context;
        // Materialized so that Count can be checked before PickRandom runs on the same items.
        var availablebodyClothPairs = Home.AvailableNonThemeBodyClothSetData.ToList();
        if (availablebodyClothPairs.Count == 0)
        {
            UnityEngine.Debug.LogError("There are no available body cloth groups");
            return;
        }
        var availablebodyClothPair = availablebodyClothPairs.PickRandom();

        BaseBodyId = availablebodyClothPair.BaseBodyId;
        EyeBodyId = availablebodyClothPair.EyeBodyId;
        FaceBodyId = availablebodyClothPair.FaceBodyId;
        HatClothId = availablebodyClothPair.HatClothId;

        var situation = global::Cloth.SelectionSituation.CharacterCreation;
        // The CharacterCreation situation limits both lists to clothes offered when a character is
        // first made.
        var availableBodyClothes = ctx.Clothes.GetAvailableNonThemeClothes(clothes_clothes_class.BodyCloth, situation);
        var availableFootClothes = ctx.Clothes.GetAvailableNonThemeClothes(clothes_clothes_class.Shoes, situation);
        // Each of the six setters above may call OnPartsChanged, so a single run can fire it up to
        // six times.
        BodyClothId = availableBodyClothes.PickRandom().Id;
        ShoesClothId = availableFootClothes.PickRandom().Id;
    }

    /// <summary>
    /// Compares the cloth against the slot that matches its class; any class other than hat, body
    /// cloth or shoes gives false. A null argument throws NullReferenceException.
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
    /// Replaces only the matching slot, and other classes are ignored. A cloth whose class says Hat
    /// but which is not a HatClothTableItem comes out of the as cast as null and clears that slot.
    /// </summary>
    public override void DressIn(Cloth cloth)
    {
        if (cloth == null)
        {
            throw new NullReferenceException("cloth");
        }

        switch (cloth.ClothClass)
        {
            case clothes_clothes_class.Hat:
                HatCloth = cloth as HatClothTableItem;
                break;
            case clothes_clothes_class.BodyCloth:
                BodyCloth = cloth as BodyClothTableItem;
                break;
            case clothes_clothes_class.Shoes:
                ShoesCloth = cloth as ShoesClothTableItem;
                break;
        }
    }

    /// <summary>
    /// Uses the context-wide non-theme list for the given class, not anything limited to this
    /// character's home.
    /// </summary>
    public override IEnumerable<Cloth> GetAvailableClothes(clothes_clothes_class clothClass, Cloth.SelectionSituation situation)
    {
        return Context.Clothes.GetAvailableNonThemeClothes(clothClass, situation);
    }
}


/// <summary>
/// Appearance is one whole body plus one full cloth; shoes are added only for a cloth of class
/// FullWithoutShoes.
/// </summary>
public class PlayerThemeCharacterTableItem : PlayerRandomCharacterTableItem
{
    public PlayerThemeCharacterTableItem()
    {
    }

    /// <summary>
    /// Body and cloth ids use the same change-only notify pattern as the other slots.
    /// </summary>
    public int? BodyId
    {
        get
        {
            return _bodyId;
        }
        set
        {
            if (value != _bodyId)
            {
                _bodyId = value;
                OnPropertyChanged("BodyId");
                OnPartsChanged();
            }
        }
    }

    public int? ClothId
    {
        get
        {
            return _clothId;
        }
        set
        {
            if (value != _clothId)
            {
                _clothId = value;
                OnPropertyChanged("ClothId");
                OnPartsChanged();
            }
        }
    }

    public Body Body
    {
        get
        {
            if (Context == null)
            {
                throw new InvalidOperationException("Context not yet attached.");
            }
            // There is no cast here, so any body type is returned.
            return (BodyId == null) ? null : Context.Bodies.Get((int)BodyId);
        }
        set
        {
            BodyId = ((value != null) ? new int?(value.Id) : null);
        }
    }

    public Cloth Cloth
    {
        get
        {
            if (Context == null)
            {
                throw new InvalidOperationException("Context not yet attached.");
            }
            return (ClothId == null) ? null : Context.Clothes.Get((int)ClothId);
        }
        set
        {
            ClothId = ((value != null) ? new int?(value.Id) : null);
        }
    }

    /// <summary>
    /// Shoes are not required.
    /// </summary>
    public override bool HasBodyAndClothCreated
    {
        get
        {
            return Body != null && Cloth != null;
        }
    }

    /// <summary>
    /// Create the player-character (theme), body, and cloth by magic.
    /// </summary>
    public static PlayerThemeCharacterTableItem Create(
        Player player,
        StreetContext context,
        Name name,
        int homeId)
    {
        // Unlike the non-theme factory, PlayerCharactersClass is set before the body and cloth are
        // chosen.
        PlayerThemeCharacterTableItem pc = Create<PlayerThemeCharacterTableItem>(context, player_characters_player_characters_class.Theme, name, homeId);
        pc.PlayerCharactersClass = player_characters_player_characters_class.Theme;
        pc.CreateBodyAndCloth(player);
        return pc;
    }

    public override void CreateBodyAndCloth(Player player)
    {
        var availableBodyClothPairs = Home.GetAvailableThemeBodyClothSetData(global::Cloth.SelectionSituation.CharacterCreation).ToList();

        // The first pass works on a copy with the pairs worn by other theme residents removed; the
        // second pass only runs if that leaves nothing, and it uses the full list. Example: the
        // home offers pairs A and B and two neighbours wear A and B, so the first pass empties the
        // copy and the second picks A or B. With an empty list both passes fail and the ids stay
        // unchanged.
        if (!ChooseClothAndBodyPair(availableBodyClothPairs.ToList(), false))
            ChooseClothAndBodyPair(availableBodyClothPairs, true);
    }

    /// <summary>
    /// Returns false only when no pair is left; the list passed in is trimmed in place, so the
    /// first pass is given a copy and the second pass gets the full list.
    /// </summary>
    private bool ChooseClothAndBodyPair(List<BuildingBodyClothSetData> availableBodyClothPairs, bool allowDuplication)
    {
        if (!allowDuplication)
        {
            // Only other theme residents whose body and cloth both resolve are excluded.
            foreach (PlayerThemeCharacterTableItem sameHomeResident in Home.GetResidents().Where(r => r != this).OfType<PlayerThemeCharacterTableItem>())
            {
                if (sameHomeResident.Body == null || sameHomeResident.Cloth == null)
                    continue;

                // A pair is removed only when both ids match, so a pair that shares just the body
                // or just the cloth stays available.
                availableBodyClothPairs.RemoveAll(x => x.Body.Id == sameHomeResident.BodyId && x.Cloth.Id == sameHomeResident.ClothId);
            }
        }

        var availableBodyClothPair = availableBodyClothPairs.PickRandom();
        // A null pick is treated as no pair left, and the ids are not touched.
        if (availableBodyClothPair != null)
        {
            BodyId = availableBodyClothPair.Body.Id;
            ClothId = availableBodyClothPair.Cloth.Id;
        }
        else
        {
            return false;
        }

        // 靴下繋がりのものは靴を付ける
        if (availableBodyClothPair.Cloth.ClothClass == clothes_clothes_class.FullWithoutShoes)
        {
            var ctx = Context;
            var availableShoes = ctx.Clothes.GetAvailableThemeShoes(global::Cloth.SelectionSituation.CharacterCreation);
            ShoesClothId = availableShoes.PickRandom().Id;
        }
        return true;
    }

    /// <summary>
    /// Attaches the cloth first, then the shoes, then the body.
    /// </summary>
    public override void AttachPartsTo(CharacterSprite characterSprite, bool merge = true)
    {
        AttachPartsTo(characterSprite, Cloth, merge);
        AttachPartsTo(characterSprite, ShoesCloth, merge);
        AttachPartsTo(characterSprite, Body, merge);
    }

    /// <summary>
    /// Full and FullWithoutShoes both compare against the single Cloth slot, and shoes against
    /// ShoesCloth. Null throws.
    /// </summary>
    public override bool Wears(Cloth cloth)
    {
        if (cloth == null)
        {
            throw new NullReferenceException("cloth");
        }

        switch (cloth.ClothClass)
        {
            case clothes_clothes_class.Full:
            case clothes_clothes_class.FullWithoutShoes:
                return cloth.Equals(Cloth);
            case clothes_clothes_class.Shoes:
                return cloth.Equals(ShoesCloth);
            default:
                return false;
        }
    }

    /// <summary>
    /// Dressing in a Full cloth leaves any earlier shoes id in place. Classes not listed are
    /// ignored.
    /// </summary>
    public override void DressIn(Cloth cloth)
    {
        if (cloth == null)
        {
            throw new NullReferenceException("cloth");
        }

        switch (cloth.ClothClass)
        {
            case clothes_clothes_class.Full:
            case clothes_clothes_class.FullWithoutShoes:
                Cloth = cloth;
                break;
            case clothes_clothes_class.Shoes:
                ShoesCloth = cloth as ShoesClothTableItem;
                break;
        }
    }

    /// <summary>
    /// Keeps only the home's pairs with the requested class whose body is the current Body, takes
    /// their cloths, and drops repeats by entity id. Shoes come from context-wide theme shoes, and
    /// only while the current cloth is FullWithoutShoes. The query runs lazily, when the result is
    /// enumerated.
    /// </summary>
    public override IEnumerable<Cloth> GetAvailableClothes(clothes_clothes_class clothClass, Cloth.SelectionSituation situation)
    {
        var availableClothes =
            Home.GetAvailableThemeBodyClothSetData(situation)
            .Where(x => (x.Cloth.ClothClass == clothClass) && (x.Body == Body))
                .Select(x => x.Cloth)
                .Distinct(new EntityIdEqualityComparer<Cloth>());
        if (clothClass == clothes_clothes_class.Shoes && Cloth != null &&
            Cloth.ClothClass == clothes_clothes_class.FullWithoutShoes)
        {
            availableClothes = availableClothes.Concat(Context.Clothes.GetAvailableThemeShoes(situation));
        }
        return availableClothes;
    }
}
