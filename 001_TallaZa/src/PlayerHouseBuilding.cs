/*
 * Models a resident house. It finds its residents by building id, picks a body color, and filters
 * clothing set data by house kind and by that color. An upgrade is offered only after construction
 * completes and only when every current resident meets the next level's required resident level.
 * FillResidents creates or reassigns characters until the resident count matches the level.
 * Removal detaches the residents and unregisters those who cannot be homeless.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class PlayerHouseBuilding : PlayerBuilding, IUpgradable
{
	public event Action<PlayerHouseBuilding> OnResidentLevelRaised;

	public EntityLookupResult<PlayerCharacter> PlayerCharacters
	{
		get
		{
			return Context.PlayerCharacters.FindAllByPlayerBuildingId(Id);
		}
	}

	public int ColorId
	{
		get { return _colorId.Value; }
		set
		{
			if (_colorId != value) {
				_colorId = value;
				OnPropertyChanged("ColorId");
			}
		}
	}

	/// <summary>
	/// 住民増加ボーナス(%)
	/// </summary>
	public int Bonus_percent {
		get { return NowLevelData.BonusPercent; }
	}

	/// <summary>
	/// 移動範囲に対するボーナス。
	/// </summary>
	public int MovableRangeBonus {
		get {
			return (NowLevelData != null && NowLevelData.MovableRangeBonus != null) ? NowLevelData.MovableRangeBonus.Value : 0;
		}
	}

	/// <summary>
	/// 活動に対する予算補助。
	/// </summary>
	public int BudgetBonus {
		get {
			return NowLevelData != null ? NowLevelData.BudgetBonus : 0;
		}
	}

	public CharacterColor Color
	{
		get { return LSGameManager.GameContext.CharacterColors.Get(ColorId); }
		// A null color is stored as id 0.
		set { ColorId = (value != null ? value.Id : 0); }
	}

	public bool IsThemeHouse
	{
		get { return (BuildingData != null) ? BuildingData.IsThemeHouse : false; }
	}

	/// <summary>
	/// 住民が使用可能な、テーマ以外の服装データのリストを取得する。
	/// </summary>
	public IEnumerable<NonThemeBodyClothSetData> AvailableNonThemeBodyClothSetData
	{
		get
		{
			// The missing-Building check runs before the theme check, so this returns empty rather
			// than throwing.
			if (Building == null) {
				return Enumerable.Empty<NonThemeBodyClothSetData>();
			}

			if (IsThemeHouse) {
				throw new InvalidOperationException("AvailableNonThemeBodyClothGroups is not defined for theme house");
			}

			IEnumerable<NonThemeBodyClothSetData> query = Context.NonThemeBodyClothSetData;

			if (Color != null) {
				// The color filter is kept only if it leaves at least one set. For example, a red
				// house with sets [blue, none] keeps [none], but with [blue, green] it falls back
				// to all sets.
				var query2 = query.Where(x => (x.CharacterColor == Color || x.CharacterColor == null));

				if (query2.Any()) {
					query = query2;
				}
			}

			return query;
		}
	}

	/// <summary>
	/// 指定された状況下で住民が使用可能な、テーマ設定された服装データのリストを取得する。
	/// 返却されるリストには Building に含まれる自報字の服装データセットも含まれる。
	/// </summary>
	/// <param name='situation'>
	/// 服装使用条件。
	/// </param>
	public IEnumerable<BuildingBodyClothSetData> GetAvailableThemeBodyClothSetData(Cloth.SelectionSituation situation)
	{
		if (Building == null) {
			return Enumerable.Empty<BuildingBodyClothSetData>();
		}

		if (!IsThemeHouse) {
			throw new InvalidOperationException("GetAvailableThemeBodyClothGroups is not defined for non-theme house");
		}

		// Starts from the Building's own theme sets for the situation, then applies the same color
		// fallback as the non-theme list.
		IEnumerable<BuildingBodyClothSetData> query = Building.GetAvailableThemeBodyClothSetData(situation);

		if (Color != null) {
			var query2 = query.Where(x => (x.CharacterColor == Color || x.CharacterColor == null));
			if (query2.Any()) {
				query = query2;
			}
		}

		return query;
	}

	public void Upgrade()
	{
		UpgradeBase();
	}

	public UpgradeStatus CheckUpgradeStatus()
	{
		var status = UpgradeStatus.None;

		switch (Status) {
		case player_buildings_status.ConstructCompleted:
			status = CheckUpgradeStatusBase();
			// 住民レベルが条件満たしてない場合
			if (status != UpgradeStatus.None && !IsResidentLevelConditionClear()) {
				status = UpgradeStatus.None;
			}
			break;
		}

		return status;
	}

	public bool IsResidentLevelConditionClear()
	{
		// With no next level the count is -1, which never equals a resident count, so this is
		// false. For example, 3 residents with 2 at or above the required level gives 2 != 3,
		// false. With no residents and a next level it gives 0 == 0, true.
		return GetResidentNumClearLevelCondition() == GetResidents().Count;
	}

	public int GetResidentNumClearLevelCondition()
	{
		var residents = Context.PlayerCharacters.FindAllByPlayerBuildingId(Id);
		var level = NextLevelData;

		// No next level, for example at the last level, yields -1 rather than a count.
		if (level == null) {
			return -1;
		}

		var clearedCount = 0;
		var requiredResidentLevel = level.RequiredResidentLevel;

		for (int i = 0; i < residents.Count; i++) {
			PlayerCharacter resident = residents[i];
			if (resident.Level >= requiredResidentLevel) {
				clearedCount++;
			}
		}
		return clearedCount;
	}

	public EntityLookupResult<PlayerCharacter> GetResidents()
	{
		return Context.PlayerCharacters.FindAllByPlayerBuildingId(Id);
	}

	public bool UpgradeIconEnable() {
		return true;
	}

	/// <summary>
	/// 建物が撤去された場合の処理。
	/// </summary>
	public override void OnRemoved()
	{
		base.OnRemoved();

		// Residents are copied to an array first, so the loop walks a fixed list while Home is
		// cleared and some residents are removed.
		var players = GetResidents().ToArray();

		for (int i = 0; i < players.Length; i++) {
			PlayerCharacter player = players[i];
			player.Home = null;

			// シーズン住民でない場合は住民登録を解除する。
			if (!player.CanBeHomeLess) {
				Context.PlayerCharacters.RemoveResident(player);
			}
		}
	}

	/// <summary>
	/// 取得可能な色をランダムで選び、色を変える
	/// </summary>
	public void ChooseColor() {
		if (BuildingData == null) {
			SE9Logger.LogWarning("master building data not set.");
			return;
		}

		// Picks a random allowed color; an empty list clears the color to null, which is stored as
		// id 0.
		var colors = this.BuildingData.GetAvailableColors();
		if (colors.Any())
		{
			this.Color = SE9Utility.PickRandom(colors);
		}
		else
		{
			this.Color = null;
		}
	}

	/// <summary>
	/// レベルにそった人数のプレイヤーキャラクターを住民に設定する
	/// </summary>
	public List<PlayerCharacter> FillResidents() {
		var playerCharacters = this.PlayerCharacters;
		var alreadyCount = playerCharacters.Count;

		int levelCount;
		// A completed house targets Level residents; otherwise Level - 1. For example, a Level 3
		// house that is not completed targets 2.
		if (this.Status == player_buildings_status.ConstructCompleted) {
			levelCount = this.Level;
		} else {
			levelCount = this.Level - 1;
		}

		if (alreadyCount >= levelCount) {
			// Returns null, not an empty list, when the house is already full, so callers must
			// handle both.
			return null;
		}

		var newResidents = new List<PlayerCharacter>();
		for (int i = 0; i < (levelCount - alreadyCount); i++) {
			PlayerCharacter playerCharacter = null;
			if (this.BuildingId == 1) { // うさぎの住民キャラを使う
				var characterId = characters_id.None;
				// The slot index alreadyCount + i picks Alice, Marc and Chloe for slots 0 to 2.
				// For example, with 1 existing resident and a target of 3 it adds Marc, then
				// Chloe. Slots 3 and up use None.
				switch (alreadyCount + i) {
				case 0:
					characterId = characters_id.Alice;
					break;
				case 1:
					characterId = characters_id.Marc;
					break;
				case 2:
					characterId = characters_id.Chloe;
					break;
				default:
					break;
				}
				// An existing unique resident is moved here by setting Home; otherwise a new one
				// is created for this house.
				playerCharacter = Context.PlayerCharacters.GetUniqueResident(characterId);
				if (playerCharacter == null) {
					playerCharacter = Context.PlayerCharacters.CreateResident(this, characterId);
				} else {
					playerCharacter.Home = this;
				}
			}
			else {
				playerCharacter = Context.PlayerCharacters.CreateResident(this);
			}

			// Null results are skipped, so the list can be shorter than the shortfall.
			if (playerCharacter != null) {
				newResidents.Add(playerCharacter);
			}
		}

		return newResidents;
	}

	/// <summary>
	/// 住人の住居レベルが一回使用していたレベル数上がった
	/// </summary>
	public void ResidentLevelRaised(PlayerCharacter resident)
	{
		if (resident == null) {
			SE9Logger.LogError("resident is NULL");
			return;
		}

		// The event passes the house, not the resident.
		if (this.OnResidentLevelRaised != null) {
			this.OnResidentLevelRaised(this);
		}
	}
}
