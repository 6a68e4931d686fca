/*
 * Keeps the street's pet visit records and answers questions about them: which visiting pets from
 * other owners are here, whether the street's own pet is out, and whether any notices are unread.
 * Records arrive in bulk through UpdateByReceivedEntities, which keeps the local read state,
 * merges each incoming record through AddOrReplace and drops any local record the batch no longer
 * contains. AddOrReplace moves nextId past any id it receives, so later GetNextId calls do not
 * reuse it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TallaZa.Data;
using TallaZa.Data.SQLite;

public class PlayerPetVisitSet : ChangeableEntitySetBase<StreetContext, PlayerPetVisit>
{
	#region Mandatory
	public PlayerPetVisitSet(StreetContext context, SQLiteConnection dbConnection) : base(context, dbConnection) { Initialize_Generated(); }
	public PlayerPetVisitSet(StreetContext context, IEnumerable<PlayerPetVisit> entities) : base(context, entities) { Initialize_Generated(); }
	public PlayerPetVisitSet(StreetContext context) : base(context) { Initialize_Generated(); }
	private void Initialize_Generated() {}
	#endregion

	public PlayerPetVisit FindByPetId(int key)
	{
		return this.FirstOrDefault(x => x.PetId == key);
	}

	public PlayerPetVisit Get(PlayerPet pet)
	{
		if (pet == null) { return null; }
		return this.FindByPetId(pet.Id);
	}

	/// <summary>
	/// Uses the id overload of Get, so the argument is the visit record's own Id, not a pet id.
	/// Returns false when nothing has that id.
	/// </summary>
	public bool Remove(int petVisitId)
	{
		PlayerPetVisit removalEntity = this.Get(petVisitId);
		if (removalEntity != null)
		{
			return this.RemoveInternal(removalEntity);
		}
		return false;
	}

	/// <summary>
	/// A record whose Id is already present is ignored without error.
	/// </summary>
	public void Add(PlayerPetVisit petVisitItem)
	{
		if (this.ContainsId(petVisitItem.Id))
		{
			return;
		}
		this.AddInternal(petVisitItem);
	}

	/// <summary>
	/// Uses the same filter as GetVisitedPets: not owned by this street, currently in it, and with
	/// status STATUS_GO_OUT.
	/// </summary>
	public bool HasFriendPetVisit()
	{
		return this.Any(visit => !visit.IsOwnedByContextStreet && visit.IsInContextStreet() && visit.Status == PlayerPetVisitStatus.STATUS_GO_OUT);
	}

	public bool HasUnreadNotice()
	{
		return this.Entities.Where(x => x.CurrentNoticeType != PetVisitNoticeType.None)
					.Any(x => !x.IsReadNotice);

	}

	public void AllRead()
	{
		foreach (var item in this)
		{
			// A lost pet that is neither returning home nor already going home only gets
			// LOST_MESSAGE_READ. Every other record becomes ALL_READ.
			if (item.AlreadyLost && !item.ToLostReturnHome && item.Status != PlayerPetVisitStatus.STATUS_GO_HOME)
			{
				item.ReadStatus = PetVisitReadStatus.LOST_MESSAGE_READ;
			}
			else
			{
				item.ReadStatus = PetVisitReadStatus.ALL_READ;
			}
		}
	}

	public IEnumerable<PlayerPetVisit> GetVisitedPets()
	{
		return this.Where(visit => !visit.IsOwnedByContextStreet && visit.IsInContextStreet() && visit.Status == PlayerPetVisitStatus.STATUS_GO_OUT);
	}

	public PlayerPetVisit GetOwnedByContextStreet(bool onlyGoneOut = true)
	{
		return this.FirstOrDefault(x =>
		{
			if (!x.IsOwnedByContextStreet) { return false; }
			// With onlyGoneOut false, the first owned record is returned whatever its status.
			if (onlyGoneOut && x.Status != PlayerPetVisitStatus.STATUS_GO_OUT) { return false; }
			return true;
		});
	}

	public bool HasStreetPetGoneOut()
	{
		var streetPet = this.GetOwnedByContextStreet(onlyGoneOut: true);
		if (streetPet != null && !streetPet.GetHomeTimeIsOver)
		{
			return true;
		}
		return false;
	}

	public void AddOrReplace(PlayerPetVisit replacement)
	{
		if (replacement == null)
		{
			throw new ArgumentNullException("replacement");
		}

		PlayerPetVisit originalEntity = null;
		int id;
		if (replacement.IdAssigned)
		{
			id = replacement.Id;
			originalEntity = this.Get(id);
			// For example, receiving id 7 while nextId is 5 sets nextId to 8.
			if (id >= nextId) { nextId = id + 1; }
		}
		else
		{
			int autoSetId = GetNextId();
			replacement.Id = autoSetId;
			id = autoSetId;
		}

		// An existing record is updated in place by ReplaceBy, so references already held to it
		// stay current.
		if (originalEntity != null)
		{
			originalEntity.ReplaceBy(replacement);
		}
		else
		{
			AddInternal(replacement);
		}
	}
	
	public void UpdateByReceivedEntities(IEnumerable<PlayerPetVisit> _newPlayerPetVisits)
	{
		var newPlayerPetVisits = _newPlayerPetVisits.ToList();
		// This runs before any merge, so each incoming record takes ReadStatus from the local
		// record with the same Id while that record is still unchanged.
		foreach (var newEntity in newPlayerPetVisits)
		{
			var prevEntity = this.FirstOrDefault(x => x.Id == newEntity.Id);
			if (prevEntity != null)
			{
				newEntity.ReadStatus = prevEntity.ReadStatus;
			}
		}

		// For example, with local ids {1,2,3} and incoming ids {2,4}, 2 is replaced, 4 is added,
		// and 1 and 3 are removed.
		var removalIds = new HashSet<int>(this.Ids);

		foreach (var entity in newPlayerPetVisits)
		{
			AddOrReplace(entity);
			// This must follow AddOrReplace, which assigns an Id to records that arrived without
			// one.
			removalIds.Remove(entity.Id);
		}

		foreach (var removalId in removalIds)
		{
			RemoveInternal(removalId);
		}
	}
}
