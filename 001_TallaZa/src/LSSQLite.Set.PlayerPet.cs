/*
 * Holds the player's pets through their stages from egg to pet, indexed by the nullable PetId. The
 * queries filter the set by Status, and Create adds a new egg and saves it at once.
 */
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;
using TallaZa.Data.SQLite;

public class PlayerPetSet : ChangeableEntitySetBase<StreetContext, PlayerPet> {
	private IEntityLookup<int?, PlayerPet> lookupByPetId;

	public PlayerPetSet(StreetContext context, SQLiteConnection dbConnection) : base(context, dbConnection) {
		Initialize_Generated();
	}

	public PlayerPetSet(StreetContext context, IEnumerable<PlayerPet> entities) : base(context, entities) {
		Initialize_Generated();
	}

	public PlayerPetSet(StreetContext context) : base(context) {
		Initialize_Generated();
	}

	private void Initialize_Generated()
	{
		this.lookupByPetId = this.MakeLookup<int?>("PetId", (PlayerPet x) => x.PetId, null);
	}
	public PlayerPet FindByPetId(int? key) {
		return lookupByPetId[key].FirstOrDefault();
	}

	public EntityLookupResult<PlayerPet> FindAllByPetId(int? key) {
		return lookupByPetId[key];
	}

	/// <summary>
	/// A null master item gives null; otherwise this looks up the record whose PetId equals the
	/// master's Id.
	/// </summary>
	public PlayerPet Get(PetData masterPetTableItem) {
		if(masterPetTableItem == null) {
			return null;
		}

		return this.FindByPetId(masterPetTableItem.Id);
	}

	/// <summary>
	/// Returns the first record in any egg, larva or evolution state, or null when there is none.
	/// </summary>
	public PlayerPet GetEggOrLarva() {
		return this.FirstOrDefault(x => x.Status == pet_status.Egg ||
		                                x.Status == pet_status.Larva ||
		                                x.Status == pet_status.EvolveForLarva ||
		                                x.Status == pet_status.EvolveForPet ||
		                                x.Status == pet_status.EvolveWaitingForLarva ||
		                                x.Status == pet_status.EvolveWaitingForPet);
	}

	public IEnumerable<PlayerPet> GetWalkInStreetPets() {
		return this.Where(x => x.Status == pet_status.WalkInStreet);
	}

	/// <summary>
	/// Hotel pets count only when they have a name and a PetId, while every WalkInStreet pet is
	/// included without those checks. Results are ordered by Id.
	/// </summary>
	public IEnumerable<PlayerPet> GetHotelPets() {
		return this.Where(p => (string.IsNullOrEmpty(p.Name) == false &&
		                       	p.PetId != null &&
		                       	p.Status == pet_status.Hotel) ||
		                      	p.Status == pet_status.WalkInStreet).OrderBy(p => p.Id);
	}

	public string GetPetName(int playerPetId) {
		return this.FirstOrDefault(x => x.Id == playerPetId).Name;
	}
	
	/// <summary>
	/// Counts records across all statuses whose PetEventId equals eventId; a null PetEventId never
	/// matches.
	/// </summary>
	public int GetEventRestEggCount(int eventId) {
		var configuredCount = 0;
		foreach (var egg in this) {
			var petEventId = egg.PetEventId;
			if (petEventId == eventId && petEventId.HasValue) {
				configuredCount++;
			}
		}

		return configuredCount;
	}

	/// <summary>
	/// A null master item returns null without adding anything. The new record starts as an Egg
	/// with zeroed levels and experience, EggId taken from the master, no larva or pet id, and one
	/// timestamp shared by Modified and Created.
	/// </summary>
	public PlayerPet Create(PetData masterPetTableItem, PetEvent petEvent, int personalitieId){
		if (masterPetTableItem == null) {
			return null;
		}

		var now = LSDateTime.JapanNow;

		var entity = new PlayerPet {
			Id = GetNextId(),
			Name = string.Empty,
			ExperienceValue1 = 0,
			ExperienceValue2 = 0,
			ExperienceValue3 = 0,
			ExperienceValue4 = 0,
			ParameterLevel1 = 0,
			ParameterLevel2 = 0,
			ParameterLevel3 = 0,
			ParameterLevel4 = 0,
			PetPersonalityId = personalitieId,
			PetEventId = petEvent.Id,
			EggId = masterPetTableItem.Id,
			LarvaId = null,
			PetId = null,
			LastRiseActionDatetime = null,
			Status = pet_status.Egg,
			Modified = now,
			Created = now,
		};

		this.AddInternal(entity);

		// Saved immediately, whereas the other add methods in these sets leave saving to the
		// caller.
		Context.GameContext.SaveChanges(true);

		return entity;
	}
}
