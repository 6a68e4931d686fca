/*
 * Spends marbles to shorten a pet's current action wait. Only the target pet id is stored and
 * serialized. ExecuteAction looks the pet up first and returns silently if it no longer exists.
 * Otherwise it sends the consumption log and then asks PetManager to shorten the action time. The
 * log call sits inside a try block, so logging errors do not stop the shortening.
 */
using System;
using System.Collections.Generic;
using Debug = UnityEngine.Debug;

public class LSMarblePetActionTimeShorteningAction : LSMarbleRemoveAction
{
	public const string ITEM_TYPE_CODE = "dreamgarden_coin_009";

	private const string DATA_KEY_TARGET_PLAYER_PET_ID = "targetPlayerPetId";

	private int targetPlayerPetId;

	public LSMarblePetActionTimeShorteningAction(TallaZa.Data.GameContext context, int marbleAmount,
												 PlayerPet targetPlayerPetTableItem)
		: base(context, LSMarbleActionType.PetActionTimeShortening, marbleAmount, ITEM_TYPE_CODE)
	{
		this.targetPlayerPetId = targetPlayerPetTableItem.Id;
	}

	public LSMarblePetActionTimeShorteningAction(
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
		// TargetPlayerPet does a fresh lookup on each access, including the ones inside
		// SendConsumptionLog.
		if (TargetPlayerPet == null)
		{
			return;
		}

		// ログを送る
		try
		{
			// The log is sent before PetManager shortens the action, so it records the pet's
			// status from before the change.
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

		// 完了登録
		PetManager.Instance.ShortenActionTime();
	}

	private void SendConsumptionLog()
	{
		// Only eggs and larvae produce a log, with EggId and LarvaId respectively. Any other
		// status sends nothing. A null id makes .Value throw InvalidOperationException, which
		// ExecuteAction catches and reports.
		if (TargetPlayerPet.Status == pet_status.Egg)
		{
			// たまごの場合
			APISingletonModel<LogConsumptionAPI>.Instance.LogPetActionWaitTimeShorten(
			   MarbleAmount, LSGameManager.CurrentScene, TargetPlayerPet.EggId.Value);
		}
		else if (TargetPlayerPet.Status == pet_status.Larva)
		{
			// 幼虫の場合
			APISingletonModel<LogConsumptionAPI>.Instance.LogPetActionWaitTimeShorten(
			   MarbleAmount, LSGameManager.CurrentScene, TargetPlayerPet.LarvaId.Value);
		}
	}

	public override Dictionary<string, object> GetDataDictionary()
	{
		var dictionary = base.GetDataDictionary();
		dictionary[DATA_KEY_TARGET_PLAYER_PET_ID] = targetPlayerPetId;
		return dictionary;
	}
}
