/*
 * Tracks, for each pet diary entry, whether an item was brought and whether it has been received,
 * indexed by PlayerPetDiaryId. Create adds caller-built records, and ChangeToReceiveStatus moves a
 * record to receive and saves it locally and then to the server.
 */
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;
using TallaZa.Data.SQLite;
using Debug = UnityEngine.Debug;

public class PlayerPetBroughtStatusSet : ChangeableEntitySetBase<StreetContext, PlayerPetBroughtStatus> {
	private IEntityLookup<int, PlayerPetBroughtStatus> lookupByPlayerPetDiaryId;

	public PlayerPetBroughtStatusSet(StreetContext context, SQLiteConnection dbConnection) : base(context, dbConnection) {
		Initialize_Generated();
	}

	public PlayerPetBroughtStatusSet(StreetContext context, IEnumerable<PlayerPetBroughtStatus> entities) : base(context, entities) {
		Initialize_Generated();
	}

	public PlayerPetBroughtStatusSet(StreetContext context) : base(context) {
		Initialize_Generated();
	}

	private void Initialize_Generated()
	{
		this.lookupByPlayerPetDiaryId = this.MakeLookup<int>("PlayerPetDiaryId", (PlayerPetBroughtStatus x) => x.PlayerPetDiaryId, null);
	}
	public PlayerPetBroughtStatus FindByPlayerPetDiaryId(int key) {
		return lookupByPlayerPetDiaryId[key].FirstOrDefault();
	}

	public EntityLookupResult<PlayerPetBroughtStatus> FindAllByPlayerPetDiaryId(int key) {
		return lookupByPlayerPetDiaryId[key];
	}

	/// <summary>
	/// Checks by the entity's Id, not by diary id, and a null argument gives false.
	/// </summary>
	public bool Exist(PlayerPetBroughtStatus playerPetBroughtStatusTableItem) {
		if( playerPetBroughtStatusTableItem == null ) return false;

		return this.ContainsId(playerPetBroughtStatusTableItem.Id); 
	}

	/// <summary>
	/// Null or already-present records are logged and skipped, so adding the same Id twice has no
	/// effect.
	/// </summary>
	public void Create(PlayerPetBroughtStatus playerPetBroughtStatusTableItem) {
		if(playerPetBroughtStatusTableItem == null) {
			Debug.Log("PlayerPetBroughtStatusTableItem null");
			return;
		}
		if(Exist(playerPetBroughtStatusTableItem)) {
			Debug.Log("PlayerPetBroughtStatusTableItem exist");
			return;
		}
		AddInternal(playerPetBroughtStatusTableItem);
	}

	/// <summary>
	/// The master PetBroughtItem is returned only when the diary's record has status got; a null
	/// diary, no record or any other status gives null.
	/// </summary>
	public PetBroughtItem GetDiaryItem(PlayerPetDiary playerPetDiaryItem){
		if(playerPetDiaryItem != null) {
			var petStatus = this.FindByPlayerPetDiaryId(playerPetDiaryItem.Id);
			if(petStatus != null && petStatus.Status == BroghtStatusType.got) {
				
				//送られているかチェック
				return LSGameManager.GameContext.PetBroughtItems.Get(petStatus.PetBroughtItemId);
			}
		}
		return null;
	}

	/// <summary>
	/// 送られているペットかをチェック
	/// </summary>
	public bool IsPetBroughtItem(PlayerPetDiary playerPetDiaryItem) {
		// True for any record on the diary, whatever its status.
		return this.FindAllByPlayerPetDiaryId(playerPetDiaryItem.Id).Any();
	}

	/// <summary>
	/// The status changes to receive, then the local save runs before the server save.
	/// </summary>
	public void ChangeToReceiveStatus(PlayerPetDiary playerPetDiary){
		var petStatus = this.FindByPlayerPetDiaryId(playerPetDiary.Id);
		petStatus.Status = BroghtStatusType.receive;
		Context.SaveChanges(true);
		
		LSGameManager.GameContext.SaveToServer(false);
	}
}
