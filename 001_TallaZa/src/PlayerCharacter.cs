/*
 * Holds one persisted player character: its level, experience, budget, name and home building
 * link, mapped to the player_characters table. The class column picks one of three concrete
 * subclasses. Values such as movable range and maximum budget come from the level table in the
 * attached StreetContext, plus bonuses from the home building, so most getters need Context set
 * first and throw without it. Property setters raise PropertyChanged only when the value actually
 * changes. The nested accessor provider lets the data layer read and write the fields directly,
 * bypassing those setters. Visit targeting collects buildings in a section range, weights each one
 * by its distance from home, and picks one by weighted random choice.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TallaZa.CodeGenerator;
using UnityEngine;
using TallaZa.Data;
using TallaZa.Data.SQLite;

/// <summary>
/// The mapping uses the nested MappedFieldAccessorProvider for field access, so every column field
/// below needs a matching case in both of its switches.
/// </summary>
[Table("player_characters", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(PlayerCharacter.MappedFieldAccessorProvider))]
public abstract class PlayerCharacter : INotifyPropertyChanged, IClothChangeTarget, IEntity, IIdAssignableEntity, ICharacter, ICharacterPartsContainer, IHasContext<StreetContext>
{
	/// <summary>
	/// Raised once per AddExperience call that gained one or more levels, not once for each level
	/// gained.
	/// </summary>
	public event Action<PlayerCharacter> LevelRaised;
	/// <summary>
	/// Raised only through OnPartsChanged, with this character as the argument.
	/// </summary>
	public event Action<ICharacterPartsContainer> PartsChanged;
	/// <summary>
	/// Raised by the property setters, and only when the new value differs from the stored one.
	/// </summary>
	public event PropertyChangedEventHandler PropertyChanged;
	
    /// <summary>
    /// Fraction of MaxBudget used by GetPaidAmount; with MaxBudget 1000 the amount is 200.
    /// </summary>
    public const float PAID_AMOUNT_RATIO_TO_MAX_BUDGET = 0.2f;

	/// <summary>
	/// AddExperience stops raising Level once it reaches this value, whatever the level table still
	/// holds.
	/// </summary>
	public const int MAX_LEVEL = 100;

    /*===============================================================================================
    * 変数
    *==============================================================================================*/
	[Column("id")]
	[PrimaryKey]
	protected int? _id;

	/// <summary>
	/// Has no public property here; it is read and written only by the accessor provider, and it is
	/// part of Equals, GetHashCode and ToString.
	/// </summary>
	[Column("primary_id")]
	protected int? _primaryId;

	/// <summary>
	/// player_characters.player_id
	/// </summary>
	[Column("player_id")]
	protected int _playerId;

	/// <summary>
	/// player_characters.player_characters_class
	/// </summary>
	[
		Column("player_characters_class"),
		SingleTableInheritance(player_characters_player_characters_class.Unique, typeof(PlayerUniqueCharacterTableItem)),
		SingleTableInheritance(player_characters_player_characters_class.NonTheme, typeof(PlayerNonThemeCharacterTableItem)),
		SingleTableInheritance(player_characters_player_characters_class.Theme, typeof(PlayerThemeCharacterTableItem))
	]
	protected player_characters_player_characters_class _playerCharactersClass;

	/// <summary>
	/// player_characters.character_id
	/// </summary>
	[Column("character_id")]
	protected int? _characterId;

	/// <summary>
	/// player_characters.name_id
	/// </summary>
	[Column("name_id")]
	protected int _nameId;

	/// <summary>
	/// player_characters.player_building_id
	/// </summary>
	[Column("player_building_id")]
	protected int? _playerBuildingId;

	/// <summary>
	/// player_characters.level
	/// </summary>
	[Column("level")]
	protected int _level;

	/// <summary>
	/// player_characters.experience
	/// </summary>
	[Column("experience")]
	protected int? _experience;

	/// <summary>
	/// player_characters.budget
	/// </summary>
	[Column("budget"), DefaultValue(0)]
	protected int _budget;

	/// <summary>
	/// player_characters.body_id
	/// </summary>
	[Column("body_id")]
	protected int? _bodyId;

	/// <summary>
	/// player_characters.cloth_id
	/// </summary>
	[Column("cloth_id")]
	protected int? _clothId;

	/// <summary>
	/// player_characters.head_cloth_id
	/// </summary>
	[Column("head_cloth_id")]
	protected int? _headClothId;

	/// <summary>
	/// player_characters.body_cloth_id
	/// </summary>
	[Column("body_cloth_id")]
	protected int? _bodyClothId;

	/// <summary>
	/// player_characters.foot_cloth_id
	/// </summary>
	[Column("foot_cloth_id")]
	protected int? _footClothId;

	/// <summary>
	/// player_characters.base_body_id
	/// </summary>
	[Column("base_body_id")]
	protected int? _baseBodyId;

	/// <summary>
	/// player_characters.eye_body_id
	/// </summary>
	[Column("eye_body_id")]
	protected int? _eyeBodyId;

	/// <summary>
	/// player_characters.face_body_id
	/// </summary>
	[Column("face_body_id")]
	protected int? _faceBodyId;

	/// <summary>
	/// player_characters.mask_sprite_id
	/// </summary>
	[Column("mask_sprite_id")]
	protected int? _maskSpriteId;

	/// <summary>
	/// player_characters.created
	/// </summary>
	[Column("created")]
	protected DateTime _created;

	/// <summary>
	/// player_characters.modified
	/// </summary>
	[Column("modified")]
	protected DateTime _modified;

	/*===============================================================================================
	* Method
	*==============================================================================================*/
    public abstract void AttachPartsTo(CharacterSprite characterSprite, bool merge = true);
    /// <summary>
    /// Implemented by subclasses; the explicit IClothChangeTarget version below translates its
    /// cloth class into this one.
    /// </summary>
    public abstract IEnumerable<Cloth> GetAvailableClothes(clothes_clothes_class clothClass, Cloth.SelectionSituation situation);
    public abstract bool Wears(Cloth cloth);
    public abstract void DressIn(Cloth cloth);

	/// <summary>
	/// Maps five ClothChangeClass values one-to-one onto clothes_clothes_class and casts the result
	/// to IClothChangeUnit.
	/// </summary>
	IEnumerable<IClothChangeUnit> IClothChangeTarget.GetAvailableClothes(ClothChangeClass clothClass, Cloth.SelectionSituation situation)
	{
		switch (clothClass)
		{
			case ClothChangeClass.Hat:
				return GetAvailableClothes(clothes_clothes_class.Hat, situation).Cast<IClothChangeUnit>();

			case ClothChangeClass.BodyCloth:
				return GetAvailableClothes(clothes_clothes_class.BodyCloth, situation).Cast<IClothChangeUnit>();

			case ClothChangeClass.Shoes:
				return GetAvailableClothes(clothes_clothes_class.Shoes, situation).Cast<IClothChangeUnit>();

			case ClothChangeClass.Full:
				return GetAvailableClothes(clothes_clothes_class.Full, situation).Cast<IClothChangeUnit>();

			case ClothChangeClass.FullWithoutShoes:
				return GetAvailableClothes(clothes_clothes_class.FullWithoutShoes, situation).Cast<IClothChangeUnit>();

			// Player characters offer nothing for the NPC class, so callers get an empty sequence
			// instead of an exception.
			case ClothChangeClass.NpcFull:
				return Enumerable.Empty<IClothChangeUnit>();

			// Any ClothChangeClass value without a case above throws here.
			default:
				throw new NotSupportedException();
		}
	}
	
	/*===============================================================================================
	* プロパティ
	*==============================================================================================*/

	[ProtectFromCodeGenerator]
	public int Experience
	{
		// A null column value reads as 0, so callers never see a missing experience value.
		get { return _experience.HasValue ? _experience.Value : 0; }

		protected set
		{
			// The comparison is lifted to int?, so a stored null always differs from any value and
			// gets replaced, as happens in Create.
			if (value != _experience)
			{
				_experience = value;
				OnPropertyChanged("Experience");
			}
		}
	}

	public string Name
	{
		get
		{
			// NameEntity throws when Context is missing; a missing Name row yields the literal
			// text "null" instead.
			Name name = NameEntity;
			return (name != null) ? name.Name_ : "null";
		}
	}

	public int ExperienceForNextLevel
	{
		get
		{
			// Threshold is the next level's ExperienceOrFillCount, not a running total; experience
			// is reset by that amount on each level-up.
			var nextLevelData = NextLevelData;
			if (nextLevelData != null)
			{
				return nextLevelData.ExperienceOrFillCount;
			}
			// With no next-level row the threshold is int.MaxValue, so the AddExperience loop
			// condition fails for any experience below it.
			return int.MaxValue;
		}
	}

	public int MovableRange
	{
		get
		{
            // Uses the level table's value when set, otherwise 5 + Level; for example Level 3 with
            // no table value and a home bonus of 2 gives 10.
            var movableRange = CurrentLevelData.MovableRange.HasValue ? 
                CurrentLevelData.MovableRange.Value : 5 + Level;

            // Home throws without a Context, and so does CurrentLevelData above, so this property
            // needs Context attached.
            if (Home != null)
            {
                movableRange += Home.MovableRangeBonus;
            }

            return movableRange;
		}
	}

    public int MaxBudget
    {
        get
        {
            // Reads the current level row's Budget; a home adds its BudgetBonus, for example 800 +
            // 200 gives 1000.
            var maxBudget = CurrentLevelData.Budget.Value;

            if (Home != null)
            {
                maxBudget += Home.BudgetBonus;
            }

            return maxBudget;
        }
    }

    /// <summary>
    /// 住んでいる家。所属していない場合は null
    /// </summary>
    public PlayerHouseBuilding Home
    {
        // Each read looks the building up again by PlayerBuildingId, so the result always follows
        // the current id.
        get
        {
            if (Context == null)
            {
                throw new InvalidOperationException("Context not yet attached.");
            }

            if (!PlayerBuildingId.HasValue)
            {
                return null;
            }

            // The as cast yields null when the id points to a building that is not a
            // PlayerHouseBuilding.
            return Context.PlayerBuildings.Get(PlayerBuildingId.Value) as PlayerHouseBuilding;
        }
        // Stores only the building id; the change is reported as "PlayerBuildingId", not "Home".
        set
        {
            if (value == null)
            {
                PlayerBuildingId = null;
            }
            else
            {
                PlayerBuildingId = value.Id;
            }
        }
    }

    [ProtectFromCodeGenerator]
    public int Budget
    {
        get
        {
            return _budget;
        }
        set
        {
            // Clamps into 0..MaxBudget before comparing, so with MaxBudget 1000 a value of 1500
            // stores 1000 and a negative value stores 0. MaxBudget reads level data, so this
            // setter also needs Context.
            value = Mathf.Clamp(value, 0, MaxBudget);

            if (value != _budget)
            {
                _budget = value;
                OnPropertyChanged("Budget");
            }
        }
    }

    /// <summary>
    /// キャラクターの現在レベルのデータ
    /// </summary>
    public LevelCharacter CurrentLevelData
    {
        get
        {
            if (Context == null)
            {
                throw new InvalidOperationException("Context not yet attached.");
            }

            // Looks up the row for the current Level on each access; nothing is cached.
            return Context.LevelCharacters.FindByLevel(Level);
        }
    }

    /// <summary>
    /// キャラクターの次のレベルのデータ
    /// </summary>
    public LevelCharacter NextLevelData
    {
        get
        {
            if (Context == null)
            {
                throw new InvalidOperationException("Context not yet attached.");
            }

            // A null result means the table has no row for Level + 1, which HasNextLevel and
            // ExperienceForNextLevel rely on.
            return Context.LevelCharacters.FindByLevel(Level + 1);
        }
    }

    /// <summary>
    /// Base answer for subclasses to override; it is not read anywhere in this class.
    /// </summary>
    public virtual bool CanBeHomeLess
    {
        get { return false; }
    }

	/// <summary>
	/// 次のレベルがあるか。つまりレベルの上限に到達していて false。
	/// </summary>
	public bool HasNextLevel
	{
		get
		{
            // Depends only on whether the level table has a next row; it is independent of
            // MAX_LEVEL.
            return !(NextLevelData == null);
		}
	}

    public bool IsReachingToMaxLevel
    {
        get
        {
            // Compares against the constant only, without consulting the level table.
            return Level >= MAX_LEVEL;
        }
    }

    /// <summary>
    /// Paired with the empty CreateBodyAndCloth below; subclasses that build parts can override
    /// both.
    /// </summary>
    public virtual bool HasBodyAndClothCreated
    {
        get
        {
            return true;
        }
    }

	/*===============================================================================================
	* メソッド
	*==============================================================================================*/
	protected static T Create<T>(StreetContext context, player_characters_player_characters_class playerCharactersClass, int? homeId) where T : PlayerCharacter, new()
	{
		// Order matters here: Context, Level and PlayerBuildingId are set before Budget because
		// the Budget setter clamps against MaxBudget, which reads level 1 data and the home bonus
		// through Context.
		var ent = new T();
		ent.Context = context;
		ent.PlayerCharactersClass = playerCharactersClass;
		// The owner comes from the global game context rather than a parameter, so a player must
		// be loaded before creating characters.
		ent.PlayerId = LSGameManager.GameContext.Player.Id;
		ent.PlayerBuildingId = homeId;
		ent.Level = 1;
		ent.Experience = 0;
		// Starts with the full level 1 budget; that value is within the clamp unless the home
		// bonus is negative.
		ent.Budget = ent.CurrentLevelData.Budget.Value;

		// Both timestamps share one reading so Created and Modified start equal.
		var created = LSDateTime.JapanNow;
		ent.Modified = created;
		ent.Created = created;

		return ent;
	}

	public int AddExperience(int addedExperience)
	{
		// Nothing here lowers Level, so a negative amount only reduces Experience.
		Experience += addedExperience;

		bool raisesLevel = false;
		// Spends experience level by level. Example: Level 1, Experience 30, add 100 gives 130; a
		// threshold of 50 makes it Level 2 with 80; a next threshold of 100 stops the loop, and 80
		// is returned. The > 0 check keeps a zero threshold from looping forever.
		for (int expForNextLevel = ExperienceForNextLevel; 
				expForNextLevel > 0 && (Experience >= expForNextLevel) && !IsReachingToMaxLevel; 
				expForNextLevel = ExperienceForNextLevel)
		{
			++Level;
			Experience -= expForNextLevel;

			raisesLevel = true;
		}

		// Listeners and the home are told once, after all levels are gained.
		if (raisesLevel)
		{
			OnLevelRaised();
		}

		return Experience;
	}

    /// <summary>
    /// Scratch lists reused between calls to avoid new allocations; they are emptied and stored
    /// back in the finally block.
    /// </summary>
    List<float> _ChooseNextVisitTarget_weightList;
    List<PlayerBuilding> _ChooseNextVisitTarget_playerBuildings;

    /// <summary>
    /// Returns a weighted random building near the character, or null when none has positive
    /// weight. visitableBuildingsCount reports how many had positive weight.
    /// </summary>
    public PlayerBuilding ChooseNextVistTarget(scenes_id sceneId,
        PlayerBuilding prevVisitBuilding, out int visitableBuildingsCount)
    {
        var weightArray = _ChooseNextVisitTarget_weightList;
        if (weightArray == null)
        {
            // The first call sizes the list from MovableRange times 3; later calls reuse whatever
            // list was stored back.
            weightArray = new List<float>(MovableRange * 3);
        }

        var buildings = _ChooseNextVisitTarget_playerBuildings;
        if (buildings == null)
        {
            buildings = new List<PlayerBuilding>(MovableRange * 3);
        }

        visitableBuildingsCount = 0;

        try
        {
            // The street ownership result is passed on to each building's IsVisitable check.
            var isInMyStreet = !this.IsOwnedByFriendStreet();

            int leftSection, rightSection;
            // A homeless character searches the whole scene land from LandX1 to LandX2; otherwise
            // the range is the home's sections widened by MovableRange on both sides.
            if (Home == null)
            {
                var scene = Context.PlayerScenes.GetItem(sceneId, true);
                leftSection = scene.LandX1;
                rightSection = scene.LandX2;
            }
            else
            {
                leftSection = Home.LeftSection - MovableRange;
                rightSection = Home.RightSection + MovableRange;
            }

            // buildings is passed by ref, so the finally block stores whichever list the call left
            // in the variable.
            Context.PlayerBuildings.FindBetweenSections(sceneId, BuildingLaneType.Building, leftSection, rightSection, ref buildings);

            float weightSum = 0;
            for (int i = 0; i < buildings.Count; ++i)
            {
                var building = buildings[i];
                var weight = GetVisitProbabilityWeight(building, isInMyStreet);

                // The building just visited gets weight 0, so the character never picks it twice
                // in a row.
                if (building == prevVisitBuilding)
                {
                    weight = 0;
                }

                if (weight > 0)
                {
                    ++visitableBuildingsCount;
                }

                // Zero weights are still added so weightArray indexes stay aligned with buildings
                // in the second loop.
                weightArray.Add(weight);
                weightSum += weight;
            }

            // アベイラブルな建物がない場合
            if (weightSum == 0)
            {
                return null;
            }

            // Roulette pick. Example: weights [1, 0, 2] give a sum of 3; rand 1.5 passes the first
            // building (running sum 1), skips the zero, and picks the third at running sum 3.
            var rand = UnityEngine.Random.Range(0f, weightSum);

            float weightCounteredSum = 0;
            for (int i = 0; i < buildings.Count; ++i)
            {
                var building = buildings[i];
                var weight = weightArray[i];
                // Skipping zero weights means a rand of exactly 0 cannot select a building that
                // has weight 0.
                if (weight == 0)
                {
                    continue;
                }

                weightCounteredSum += weight;

                if (rand <= weightCounteredSum)
                {
                    return building;
                }
            }

            // Reached only if no running sum reaches rand.
            return null;
        }
        finally
        {
            // Runs on every return path and on exceptions, so the cached lists are always empty
            // when the next call starts.
            if (weightArray != null)
            {
                weightArray.Clear();
            }
            if (buildings != null)
            {
                buildings.Clear();
            }

            _ChooseNextVisitTarget_weightList = weightArray;
            _ChooseNextVisitTarget_playerBuildings = buildings;
        }
    }

    /// <summary>
    /// Returns 0, 1 or 2: 0 for unvisitable or out of range, 1 for in range, and 2 for a building
    /// touching the home section boundary. A homeless character gives 1 to any visitable building.
    /// </summary>
    public float GetVisitProbabilityWeight(PlayerBuilding bldg, bool inMyStreet, bool skipBldgStateCheck = false)
    {
        if (!skipBldgStateCheck && !bldg.IsVisitable(inMyStreet))
        {
            return 0;
        }

        if (Home == null)
        {
            return 1;
        }
        else
        {
            int movableGap;
            // The gap is measured from the nearer edges. Example: home 10..12, building 15..16
            // gives 15 - 12 = 3. Overlapping spans, including the home itself, give a negative gap
            // and count as in range.
            if (Home.LeftSection < bldg.LeftSection)
            {
                movableGap = bldg.LeftSection - Home.RightSection;
            }
            else
            {
                movableGap = Home.LeftSection - bldg.RightSection;
            }

            if (movableGap < MovableRange)
            {
                // Example: home 10..12 and building 12..14 share section 12, so they weigh 2 when
                // MovableRange is above 0.
                if ((Home.LeftSection == bldg.RightSection) || (Home.RightSection == bldg.LeftSection))
                {
                    return 2;
                }

                return 1;
            }
            else
            {
                // With MovableRange 5 and home 10..12, a building at 20..22 has a gap of 8 and is
                // excluded.
                return 0;
            }
        }
    }

    public IEnumerable<PlayerBuilding> GetVisitableBuildingsIn(IEnumerable<PlayerBuilding> candidates, 
        bool inMyStreet, bool skipBldgStateCheck = false)
    {
        // Filtering is lazy, so Home and building state are read when the result is enumerated,
        // not when this method is called.
        return candidates.Where(x => GetVisitProbabilityWeight(x, inMyStreet, skipBldgStateCheck) > 0f);
    }

    /// <summary>
    /// Called by subclasses after changing body or cloth parts.
    /// </summary>
    protected void OnPartsChanged()
    {
        if (PartsChanged != null)
        {
            PartsChanged(this);
        }
    }

	/// <summary>
	/// Looks up any level's row, unlike CurrentLevelData and NextLevelData, which are tied to
	/// Level.
	/// </summary>
	protected LevelCharacter GetLevelData(int level)
	{
		var table = Context.LevelCharacters;

		return table.FindByLevel(level);
	}

	protected void OnLevelRaised()
	{
		// Event subscribers are notified before the home building.
		if (LevelRaised != null)
		{
			LevelRaised(this);
		}

        if (Home != null)
        {
            Home.ResidentLevelRaised(this);
        }
	}

    public int GetPaidAmount(bool limitByCurrentBudget = true)
    {
        // Rounds up, so MaxBudget 1003 gives 200.6 and then 201; with the limit on and Budget 150
        // the result is 150.
        var maxAmount = Mathf.CeilToInt(MaxBudget * PAID_AMOUNT_RATIO_TO_MAX_BUDGET);
        if (limitByCurrentBudget)
        {
            maxAmount = Mathf.Min(maxAmount, Budget);
        }
        return maxAmount;
    }

    /// <summary>
    /// Default does nothing; subclasses that create parts override it together with
    /// HasBodyAndClothCreated.
    /// </summary>
    public virtual void CreateBodyAndCloth(Player player)
    {
    }

    /// <summary>
    /// Null-tolerant helper, so subclasses can pass optional clothes without checking them first.
    /// </summary>
    protected void AttachPartsTo(CharacterSprite sprite, Cloth cloth, bool merge)
    {
        if (cloth != null)
        {
            cloth.AttachPartsTo(sprite, merge);
        }
    }

    /// <summary>
    /// Same null-tolerant pattern as the cloth overload above, for body parts.
    /// </summary>
    protected void AttachPartsTo(CharacterSprite sprite, Body body, bool merge)
    {
        if (body != null)
        {
            body.AttachPartsTo(sprite, merge);
        }
    }

	/*===============================================================================================
	* プロパティ
	*==============================================================================================*/
	/// <summary>
	/// コンテキスト
	/// </summary>
	public StreetContext Context { get; set; }

	/// <summary>
	/// player_characters.id
	/// </summary>
	public virtual int Id
	{
		// Throws until an id is assigned; check IdAssigned first when the character may not be
		// saved yet.
		get
		{
			if (!_id.HasValue)
			{
				throw new InvalidOperationException("Id not yet assigned.");
			}
			return _id.Value;
		}
		// Unlike the other setters, it raises no PropertyChanged event.
		set
		{
			_id = value;
		}
	}

	public bool IdAssigned
	{
		get { return _id.HasValue; }
	}

	/// <summary>
	/// player_characters.player_id
	/// </summary>
	public int PlayerId
	{
		get
		{
			return _playerId;
		}
		set
		{
			// The same compare-then-notify pattern is used by each setter below; assigning an
			// equal value raises nothing.
			if (value != _playerId)
			{
				_playerId = value;
				OnPropertyChanged("PlayerId");
			}
		}
	}

	/// <summary>
	/// player_characters.player_characters_class
	/// </summary>
	public player_characters_player_characters_class PlayerCharactersClass
	{
		get
		{
			return _playerCharactersClass;
		}
		set
		{
			if (value != _playerCharactersClass)
			{
				_playerCharactersClass = value;
				OnPropertyChanged("PlayerCharactersClass");
			}
		}
	}

	/// <summary>
	/// player_characters.name_id
	/// </summary>
	public int NameId
	{
		get
		{
			return _nameId;
		}
		set
		{
			if (value != _nameId)
			{
				_nameId = value;
				OnPropertyChanged("NameId");
			}
		}
	}

	/// <summary>
	/// player_characters.player_building_id
	/// </summary>
	public int? PlayerBuildingId
	{
		get
		{
			return _playerBuildingId;
		}
		set
		{
			// int? comparison, so changing between null and a value counts as a change and
			// notifies.
			if (value != _playerBuildingId)
			{
				_playerBuildingId = value;
				OnPropertyChanged("PlayerBuildingId");
			}
		}
	}

	/// <summary>
	/// player_characters.level
	/// </summary>
	public int Level
	{
		get
		{
			return _level;
		}
		set
		{
			// No range check is done, so values above MAX_LEVEL or below 1 are stored as given.
			if (value != _level)
			{
				_level = value;
				OnPropertyChanged("Level");
			}
		}
	}

	/// <summary>
	/// player_characters.created
	/// </summary>
	public DateTime Created
	{
		get
		{
			return _created;
		}
		set
		{
			if (value != _created)
			{
				_created = value;
				OnPropertyChanged("Created");
			}
		}
	}

	/// <summary>
	/// player_characters.modified
	/// </summary>
	public DateTime Modified
	{
		get
		{
			return _modified;
		}
		set
		{
			if (value != _modified)
			{
				_modified = value;
				OnPropertyChanged("Modified");
			}
		}
	}

	/// <summary>
	/// The getter needs Context; the setter stores only the Name's Id and rejects null.
	/// </summary>
	public Name NameEntity
	{
		get
		{
			if (Context == null)
			{
				throw new InvalidOperationException("Context not yet attached.");
			}

			return Context.Names.Get(NameId);
		}
		set
		{
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            NameId = value.Id;
		}
	}

	/// <summary>
	/// Passes the name strings given by the setters, which match the property names.
	/// </summary>
	protected void OnPropertyChanged(string propName)
	{
		if (PropertyChanged != null)
		{
			PropertyChanged(this, new PropertyChangedEventArgs(propName));
		}
	}

	/// <summary>
	/// Two characters are equal only when they have the same runtime type and every mapped field
	/// matches, including the timestamps.
	/// </summary>
	public override bool Equals(object obj)
	{
        if (obj == null)
        {
            return false;
        }
        if (object.ReferenceEquals(this, obj))
        {
            return true;
        }
        // Only an instance of the same runtime type can match.
        if (obj.GetType() != GetType())
        {
            return false;
        }
        var that = (PlayerCharacter)obj;

        return _primaryId == that._primaryId && _id == that._id && _playerId == that._playerId && _playerCharactersClass == that._playerCharactersClass && _characterId == that._characterId && _nameId == that._nameId && _playerBuildingId == that._playerBuildingId && _level == that._level && _experience == that._experience && _budget == that._budget && _bodyId == that._bodyId && _clothId == that._clothId && _headClothId == that._headClothId && _bodyClothId == that._bodyClothId && _footClothId == that._footClothId && _baseBodyId == that._baseBodyId && _eyeBodyId == that._eyeBodyId && _faceBodyId == that._faceBodyId && _maskSpriteId == that._maskSpriteId && _created == that._created && _modified == that._modified;
	}

	public override int GetHashCode()
	{
        // Combines each field compared in Equals by XOR, so equal instances get equal hashes.
        return _primaryId.GetHashCode() ^ _id.GetHashCode() ^ _playerId.GetHashCode() ^ _playerCharactersClass.GetHashCode() ^ _characterId.GetHashCode() ^ _nameId.GetHashCode() ^ _playerBuildingId.GetHashCode() ^ _level.GetHashCode() ^ _experience.GetHashCode() ^ _budget.GetHashCode() ^ _bodyId.GetHashCode() ^ _clothId.GetHashCode() ^ _headClothId.GetHashCode() ^ _bodyClothId.GetHashCode() ^ _footClothId.GetHashCode() ^ _baseBodyId.GetHashCode() ^ _eyeBodyId.GetHashCode() ^ _faceBodyId.GetHashCode() ^ _maskSpriteId.GetHashCode() ^ _created.GetHashCode() ^ _modified.GetHashCode();
	}

	/// <summary>
	/// Lists the raw fields, so null ids print as empty rather than throwing as the Id getter
	/// would.
	/// </summary>
	public override string ToString()
	{
        return string.Format("[PlayerCharacter:  _primaryId={0}, _id={1}, _playerId={2}, _playerCharactersClass={3}, _characterId={4}, _nameId={5}, _playerBuildingId={6}, _level={7}, _experience={8}, _budget={9}, _bodyId={10}, _clothId={11}, _headClothId={12}, _bodyClothId={13}, _footClothId={14}, _baseBodyId={15}, _eyeBodyId={16}, _faceBodyId={17}, _maskSpriteId={18}, _created={19}, _modified={20}]", _primaryId, _id, _playerId, _playerCharactersClass, _characterId, _nameId, _playerBuildingId, _level, _experience, _budget, _bodyId, _clothId, _headClothId, _bodyClothId, _footClothId, _baseBodyId, _eyeBodyId, _faceBodyId, _maskSpriteId, _created, _modified);
	}

	/// <summary>
	/// Gives the data layer a delegate per field name; these write fields directly, so loading
	/// raises no PropertyChanged and skips the Budget clamp.
	/// </summary>
	private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
	{
		public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name)
			{
				case "_primaryId":
					return obj => ((PlayerCharacter)obj)._primaryId;

				case "_id":
					return obj => ((PlayerCharacter)obj)._id;

				case "_playerId":
					return obj => ((PlayerCharacter)obj)._playerId;

				case "_playerCharactersClass":
					return obj => ((PlayerCharacter)obj)._playerCharactersClass;

				case "_characterId":
					return obj => ((PlayerCharacter)obj)._characterId;

				case "_nameId":
					return obj => ((PlayerCharacter)obj)._nameId;

				case "_playerBuildingId":
					return obj => ((PlayerCharacter)obj)._playerBuildingId;
				
				case "_level":
					return obj => ((PlayerCharacter)obj)._level;
				
				case "_experience":
					return obj => ((PlayerCharacter)obj)._experience;

				case "_budget":
					return obj => ((PlayerCharacter)obj)._budget;

				case "_bodyId":
					return obj => ((PlayerCharacter)obj)._bodyId;

				case "_clothId":
					return obj => ((PlayerCharacter)obj)._clothId;

				case "_headClothId":
					return obj => ((PlayerCharacter)obj)._headClothId;

				case "_bodyClothId":
					return obj => ((PlayerCharacter)obj)._bodyClothId;

				case "_footClothId":
					return obj => ((PlayerCharacter)obj)._footClothId;

				case "_baseBodyId":
					return obj => ((PlayerCharacter)obj)._baseBodyId;

				case "_eyeBodyId":
					return obj => ((PlayerCharacter)obj)._eyeBodyId;

				case "_faceBodyId":
					return obj => ((PlayerCharacter)obj)._faceBodyId;

				case "_maskSpriteId":
					return obj => ((PlayerCharacter)obj)._maskSpriteId;

				case "_created":
					return obj => ((PlayerCharacter)obj)._created;

				case "_modified":
					return obj => ((PlayerCharacter)obj)._modified;
			}

			// A mapped field without a case here fails as soon as the mapping asks for it.
			throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}

		public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name)
			{
				case "_primaryId":
					// Casts to int? accept a stored null, but the plain int and DateTime casts
					// throw if the value is null.
					return (obj, val) => ((PlayerCharacter)obj)._primaryId = (int?)val;

				case "_id":
					return (obj, val) => ((PlayerCharacter)obj)._id = (int)val;

				case "_playerId":
					return (obj, val) => ((PlayerCharacter)obj)._playerId = (int)val;

				case "_playerCharactersClass":
					return (obj, val) => ((PlayerCharacter)obj)._playerCharactersClass = (player_characters_player_characters_class)val;
					
				case "_characterId":
					return (obj, val) => ((PlayerCharacter)obj)._characterId = (int?)val;
					
				case "_nameId":
					return (obj, val) => ((PlayerCharacter)obj)._nameId = (int)val;
					
				case "_playerBuildingId":
					return (obj, val) => ((PlayerCharacter)obj)._playerBuildingId = (int?)val;
					
				case "_level":
					return (obj, val) => ((PlayerCharacter)obj)._level = (int)val;
					
				case "_experience":
					return (obj, val) => ((PlayerCharacter)obj)._experience = (int?)val;

				case "_budget":
					return (obj, val) => ((PlayerCharacter)obj)._budget = (int)val;

				case "_bodyId":
					return (obj, val) => ((PlayerCharacter)obj)._bodyId = (int?)val;

				case "_clothId":
					return (obj, val) => ((PlayerCharacter)obj)._clothId = (int?)val;

				case "_headClothId":
					return (obj, val) => ((PlayerCharacter)obj)._headClothId = (int?)val;

				case "_bodyClothId":
					return (obj, val) => ((PlayerCharacter)obj)._bodyClothId = (int?)val;

				case "_footClothId":
					return (obj, val) => ((PlayerCharacter)obj)._footClothId = (int?)val;

				case "_baseBodyId":
					return (obj, val) => ((PlayerCharacter)obj)._baseBodyId = (int?)val;

				case "_eyeBodyId":
					return (obj, val) => ((PlayerCharacter)obj)._eyeBodyId = (int?)val;

				case "_faceBodyId":
					return (obj, val) => ((PlayerCharacter)obj)._faceBodyId = (int?)val;

				case "_maskSpriteId":
					return (obj, val) => ((PlayerCharacter)obj)._maskSpriteId = (int?)val;

				case "_created":
					return (obj, val) => ((PlayerCharacter)obj)._created = (DateTime)val;

				case "_modified":
					return (obj, val) => ((PlayerCharacter)obj)._modified = (DateTime)val;
			}

			// Same rule as the getter switch: each mapped field name needs a case here.
			throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}
	}
}
