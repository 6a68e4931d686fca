/*
 * Spends marbles to skip a pet's wait after going out. It stores the target pet id, serializes it
 * through the data dictionary, and returns early if the pet is gone. Otherwise it logs the
 * consumption and clears the player's last pet return time.
 */
using System;
using System.Collections.Generic;
using Debug = UnityEngine.Debug;

public class LSMarblePetGoOutTimeShorteningAction : LSMarbleRemoveAction
{
	public const string ITEM_TYPE_CODE = "dreamgarden_coin_009";

	private const string DATA_KEY_TARGET_PLAYER_PET_ID = "targetPlayerPetId";

	private int targetPlayerPetId;

	public LSMarblePetGoOutTimeShorteningAction(TallaZa.Data.GameContext context, int marbleAmount,
												PlayerPet targetPlayerPetTableItem)
		: base(context, LSMarbleActionType.PetGoOutTimeShortening, marbleAmount, ITEM_TYPE_CODE)
	{
		this.targetPlayerPetId = targetPlayerPetTableItem.Id;
	}

	public LSMarblePetGoOutTimeShorteningAction(
		TallaZa.Data.GameContext context,
		Dictionary<string, object> data)
		: base(context, data)
	{
		this.targetPlayerPetId = (int)GetSafely<long>(data, DATA_KEY_TARGET_PLAYER_PET_ID);
	}

	public PlayerPet TargetPlayerPet
	{
		get
		{
			return Context.Street.PlayerPets.Get(this.targetPlayerPetId);
		}
	}

	protected override void ExecuteAction()
	{
		if (TargetPlayerPet == null)
		{
			return;
		}

		// ログを送る
		try
		{
			// Logging happens inside a try block, so even a failed log, such as a null PetId,
			// still reaches the reset below.
			SendConsumptionLog();
		}
		catch (System.IO.IOException e)
		{
			Debug.LogWarning("An IOException thrown while logging cash payment: " + e);
		}
		catch (Exception e)
		{
			Debug.LogException(e);
			LSErrorReport.OnUnexpectedException(e, LSErrorReportType.UnexpectedException);
		}

		// Setting the return time to null removes the recorded return time; this action does not
		// change the pet itself.
		Context.Player.LastPetReturnedDatetime = null;
	}

	private void SendConsumptionLog()
	{
		APISingletonModel<LogConsumptionAPI>.Instance.LogPetGoOutTimeShorten(
		   MarbleAmount, LSGameManager.CurrentScene, TargetPlayerPet.PetId.Value);
	}

	public override Dictionary<string, object> GetDataDictionary()
	{
		var dictionary = base.GetDataDictionary();
		dictionary[DATA_KEY_TARGET_PLAYER_PET_ID] = targetPlayerPetId;
		return dictionary;
	}
}
