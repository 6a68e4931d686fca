/*
 * Manages the player's resident characters: it creates them with a home and a name, looks them up
 * by building or master character, and settles experience earned while the app was in the
 * background. Random residents go through a home-capacity check and take a name from GetNewName.
 * Unique residents are tied to a master character id and may have no home.
 * AcquireBackgroundExperience reads balance settings and all shop buildings from the shared
 * Context, adds experience to each character that can visit a shop, and reports per-shop payments
 * through an out dictionary.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using TallaZa.Data;
using TallaZa.Data.SQLite;
using EVVEVEX;
using UnityEngine;

public class PlayerCharacterSet
		: ChangeableEntitySetBase<StreetContext, PlayerCharacter> {
	private IEntityLookup<int, PlayerCharacter> lookupByPlayerBuildingId;

	public PlayerCharacterSet(StreetContext context, SQLiteConnection dbConnection)
			: base(context, dbConnection) {
		Initialize_Generated();
	}
	
	public PlayerCharacterSet(StreetContext context, IEnumerable<PlayerCharacter> entities)
			: base(context, entities) {
		Initialize_Generated();
	}

	public PlayerCharacterSet(StreetContext context)
			: base(context) {
		Initialize_Generated();
	}

	private void Initialize_Generated() {
		lookupByPlayerBuildingId = this.MakeLookupIgnoringNull<int>("PlayerBuildingId", x => x.PlayerBuildingId);
	}

	public PlayerCharacter FindByPlayerBuildingId(int key) {
		return lookupByPlayerBuildingId[key].FirstOrDefault();
	}

	public EntityLookupResult<PlayerCharacter> FindAllByPlayerBuildingId(int key) {
		return lookupByPlayerBuildingId[key];
	}

	public void ResumeCorruptData() {
		// Creates the missing body and cloth data for each character flagged as lacking it, using
		// the current player from Context.
		foreach (PlayerCharacter character in this.Where(x => !x.HasBodyAndClothCreated)) {
			Debug.Log("create body and cloth: " + character);
			character.CreateBodyAndCloth(Context.Player);
		}
	}

	public PlayerUniqueCharacterTableItem GetUniqueResident(Character character) {
		return GetUniqueResident((characters_id)character.Id);
	}

	public PlayerUniqueCharacterTableItem GetUniqueResident(characters_id characterId) {
		// Considers only unique-character items; if several share the character id, the first one
		// found is returned.
		return this.OfType<PlayerUniqueCharacterTableItem>().FirstOrDefault(x => x.CharacterId == characterId);
	}
	
	public void RemoveResident(PlayerCharacter resident) {
		RemoveInternal(resident);
	}
	
	public PlayerCharacter CreateResident(PlayerBuilding home) {
		// Returns null when the house is already full, as the int overload does.
		return CreateResident(home.Id);
	}
	
	public PlayerRandomCharacterTableItem CreateResident(int homeId) {
		PlayerRandomCharacterTableItem character;
		var home = Context.PlayerBuildings.GetPlayerBuilding<PlayerHouseBuilding>(homeId, isCheckAvaiability: true);
		// The house level is the resident cap: a level 2 house that already holds 2 residents
		// refuses a third and returns null.
		if (home.GetResidents().Count() >= home.Level) {
			Debug.LogWarning("cannot create more residents in the house.");
			return null;
		}

		var player = Context.Player;
		// Theme houses and regular houses create different resident types, and both take a fresh
		// name from GetNewName.
		if (home.IsThemeHouse) {
			character = PlayerThemeCharacterTableItem.Create(player, Context, GetNewName(), homeId);
		} else {
			character = PlayerNonThemeCharacterTableItem.Create(player, Context, GetNewName(), homeId);
		}
		
		AddInternal(character);
		return character;
	}
	
	public PlayerUniqueCharacterTableItem CreateResident(PlayerBuilding home, characters_id characterId) {
		return CreateResident(home.Id, characterId);
	}

	public PlayerUniqueCharacterTableItem CreateResident(Character masterCharacter) {
		return CreateResident((int?)null, (characters_id)masterCharacter.Id);
	}

	public PlayerUniqueCharacterTableItem CreateResident(characters_id characterId) {
		return CreateResident((int?)null, characterId);
	}
	
	/// <summary>
	/// Unique residents skip both the capacity check and the name picker, and a null homeId leaves
	/// them without a home.
	/// </summary>
	public PlayerUniqueCharacterTableItem CreateResident(int? homeId, characters_id characterId) {
		var character = PlayerUniqueCharacterTableItem.Create(Context, homeId, characterId);		
		AddInternal(character);
		return character;
	}
	
	protected Name GetNewName()
	{
		var names = Context.Names;
		// Candidates are resident-type names compared by entity id, so two Name objects with the
		// same id count as one.
		var candidates = new HashSet<Name>(names.Where(x => x.NameType == names_name_type.Resident), new EntityIdEqualityComparer<Name>());
		var exclusionNames = this.Select(pc => pc.NameEntity).Compact();
		candidates.ExceptWith(exclusionNames);
		// When every resident name is taken, this logs an error and picks a name already in use,
		// so two residents can end up sharing a name.
		if (!candidates.Any()) {
			SE9Logger.LogError("no available names");
			return PickRandom(exclusionNames);
		}
		return PickRandom(candidates);
	}

	public int CountPlayerCharactersNum(int characterId)
	{
		return CountPlayerCharactersNum((characters_id)characterId);
	}

	public int CountPlayerCharactersNum(characters_id characterId)
	{
		int count = 0;
		// Counts every unique-character item with this id and skips random residents.
		for (int i = 0; i < this.Count; i++)
		{
			var charData = this.Entities[i];
			var uniqueCharData = charData as PlayerUniqueCharacterTableItem;
			if (uniqueCharData == null) continue;
			if (uniqueCharData.CharacterId != characterId) continue;
			count++;
		}
		return count;
	}

	public bool ExistsUniqueResident(characters_id characterId)
	{
		return GetUniqueResident(characterId) != null;
	}

	T PickRandom<T>(IEnumerable<T> collection) {
		// Random.Range with int arguments excludes the upper bound, giving an index from 0 to
		// Count - 1. The sequence is enumerated twice, once to count it and once to reach the
		// element.
		return collection.ElementAt(UnityEngine.Random.Range(0, collection.Count()));
	}

	/// <summary>
	/// アプリバックグラウンド期間中に住民が稼いだ経験値と住民が消費しマスターのサロンの売上となる所持金を算出して返す
	/// </summary>
	public int AcquireBackgroundExperience(DateTime now, float elapsedSecondsInBackground)
	{
		Dictionary<PlayerShopBuilding,int> shopToPaymentAmount;
		// Discards the per-shop payment breakdown and returns only the total experience.
		return AcquireBackgroundExperience(now, elapsedSecondsInBackground, out shopToPaymentAmount);
	}

	/// <summary>
	/// アプリバックグラウンド期間中に住民が稼いだ経験値と住民が消費しマスターのサロンの売上となる所持金を算出する
	/// </summary>
	public int AcquireBackgroundExperience(DateTime now, float elapsedSecondsInBackground, out Dictionary<PlayerShopBuilding, int> shopToPaymentAmount)
	{
		// 移動にかかる秒数
		float timePerShopSelling = Context.BalanceSettings.BackgroundSalesCoefficientResidentOneTripTime;
		// バックグラウンド時間を住民の移動時間で割ると『株のお店にいけたと考える回数』になる
		if (timePerShopSelling == 0) {
			// A zero trip time would divide by zero below, so no trips are assumed: the payments
			// are empty and no experience is added.
			shopToPaymentAmount = new Dictionary<PlayerShopBuilding, int>();
			return 0;
		}
		// This is the number of trips that fit in the background time; for example, 600 seconds
		// with a 60-second trip gives 10.
		float tripableTime = elapsedSecondsInBackground / timePerShopSelling;
		float coefficient = Context.BalanceSettings.BackgroundSalesCoefficientResidentExperience;
		// This is the moment the app went to the background, and each shop's remaining selling
		// time is measured from here.
		var completedTime = now.AddSeconds(-elapsedSecondsInBackground);
		int totalAquiredExp = 0;
		var allShops = Context.PlayerBuildings.GetAll<PlayerShopBuilding>().ToList();
		// Payments are summed per shop across all characters, keyed by entity id.
		shopToPaymentAmount = new Dictionary<PlayerShopBuilding, int>(allShops.Count, new EntityIdEqualityComparer<PlayerShopBuilding>());
		List<float> augends = new List<float>(allShops.Count);
		foreach (var character in this) {
			augends.Clear();
			float sumAugends = 0;
			int visitableShopCount = 0;
			for (int i = 0; i < allShops.Count; i++) {
				float augend = character.GetVisitProbabilityWeight(allShops[i], true);
				sumAugends += augend;
				if (augend > 0) visitableShopCount++;
				augends.Add(augend);
			}
			// A character whose shop weights sum to zero earns nothing and adds no payments.
			if (sumAugends == 0) continue;

			// tripableTimeはvisitableShopCountで頭打ちにする
			// （背景にいられるならば、売り上げを立てられる店がいくつあろうと、住民がいける店は5店舗が限界ということ）
			int sellableTimes = (int)(tripableTime * Mathf.Min(visitableShopCount, 5));

			// With 10 trips and 3 visitable shops, sellableTimes is 30, and each shop receives a
			// share of those visits in proportion to its weight.
			float acquiredExperience = 0;
			for (int i = 0; i < allShops.Count; i++) {
				var shop = allShops[i];
				float ratio = augends[i] / sumAugends;
				// These are the seconds the shop could still sell after the background began; a
				// shop whose selling ended earlier gives a negative span and therefore zero sales.
				var restSaleTime = shop.EndTimeOfSelling - completedTime;
				// 持ち時間の限界で売れる回数は上限がある
				int sales = Mathf.Max(0, Mathf.RoundToInt(Mathf.Min(sellableTimes * ratio, (float)restSaleTime.TotalSeconds / timePerShopSelling)));

				// For example, a weight ratio of 0.5 of 30 visits is 15, but a shop with 300
				// seconds left and a 60-second trip allows only 5. Sales is then 5, and experience
				// grows by 5 × ResidentShoppingExperience × coefficient.
				acquiredExperience += sales * shop.ResidentShoppingExperience * coefficient;
				// A negative amount gives zero payment rather than taking coins back.
				int payment = Mathf.Max(0, sales * character.GetPaidAmount());
				// TryGetValue leaves currentPayment at 0 for a shop not yet in the dictionary, so
				// the first payment starts the sum.
				int currentPayment;
				shopToPaymentAmount.TryGetValue(shop, out currentPayment);
				shopToPaymentAmount[shop] = currentPayment + payment;
			}
			// Experinece: 1 ～ ExperinceForNextLevel
			// Levelが1の場合に、Experience が ExperienceForNextLevel
			// Levelが2以上の場合に、Experience が ExperienceForNextLevel で、発生しないはず
			// しかし、バグ等での恒久的な回収などのミスがあり、ExperienceForNextLevelを超えていた。
			acquiredExperience = Mathf.Clamp(acquiredExperience, 0, character.ExperienceForNextLevel - character.Experience);
			// The experience was capped at what remains until the next level before this rounding,
			// so one background session adds no more than that amount.
			int describedAcquiredExperience = Mathf.RoundToInt(acquiredExperience);
			character.AddExperience(describedAcquiredExperience);
			// The returned total is the sum of the rounded per-character amounts.
			totalAquiredExp += describedAcquiredExperience;
		}
		return totalAquiredExp;
	}
}
