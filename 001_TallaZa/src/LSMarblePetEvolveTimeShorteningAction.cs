/*
 * Spends marbles to skip the wait before a pet evolves. The target is found again through
 * GetEggOrLarva instead of a stored id, so nothing extra is serialized. ExecuteAction logs the
 * purchase, moves the pet to the matching waiting status, and then tells PetManager to run the
 * evolution.
 */
using System;
using System.Collections.Generic;
using Debug = UnityEngine.Debug;

public class LSMarblePetEvolveTimeShorteningAction : LSMarbleRemoveAction
{
	public const string ITEM_TYPE_CODE = "dreamgarden_coin_009";

	public LSMarblePetEvolveTimeShorteningAction(TallaZa.Data.GameContext context, int marbleAmount)
		: base(context, LSMarbleActionType.PetEvolveTimeShortening, marbleAmount, ITEM_TYPE_CODE)
	{
	}

	public LSMarblePetEvolveTimeShorteningAction(
		TallaZa.Data.GameContext context,
		Dictionary<string, object> data)
		: base(context, data)
	{
	}

	protected override void ExecuteAction()
	{
		var playerPet = Context.Street.PlayerPets.GetEggOrLarva();

		if (playerPet == null)
		{
			return;
		}

		// ログを送る
		try
		{
			// The log must be sent before the status changes below. SendConsumptionLog branches on
			// the EvolveFor statuses, and after the change neither branch would match.
			SendConsumptionLog(playerPet);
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

		// EvolveForLarva leads to EvolutionLarva and EvolveForPet leads to EvolutionPet. Any other
		// status leaves the pet unchanged.
		if (playerPet.Status == pet_status.EvolveForLarva)
		{
			playerPet.Status = pet_status.EvolveWaitingForLarva;
			PetManager.Instance.EvolutionLarva();
		}
		else if (playerPet.Status == pet_status.EvolveForPet)
		{
			playerPet.Status = pet_status.EvolveWaitingForPet;
			PetManager.Instance.EvolutionPet();
		}
	}
	
	private void SendConsumptionLog(PlayerPet targetPlayerPet)
	{
		// The larva case logs EggId and the adult case logs LarvaId; a missing id throws, and
		// ExecuteAction catches it.
		if (targetPlayerPet.Status == pet_status.EvolveForLarva)
		{
			// 幼虫の場合
			APISingletonModel<LogConsumptionAPI>.Instance.LogPetEvolveWaitTimeShorten(
			   MarbleAmount, LSGameManager.CurrentScene, targetPlayerPet.EggId.Value);
		}
		else if (targetPlayerPet.Status == pet_status.EvolveForPet)
		{
			// 親の場合
			APISingletonModel<LogConsumptionAPI>.Instance.LogPetEvolveWaitTimeShorten(
			   MarbleAmount, LSGameManager.CurrentScene, targetPlayerPet.LarvaId.Value);
		}
	}
}
