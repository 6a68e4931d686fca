/*
 * Spends marbles to buy a pet egg. The action carries no data of its own, so the base dictionary
 * is enough to rebuild it. ExecuteAction sends the consumption log first. It then draws an egg
 * only when PetManager holds no egg or larva yet.
 */
using System;
using System.Collections.Generic;
using Debug = UnityEngine.Debug;


public class LSMarblePetBuyEggAction : LSMarbleRemoveAction
{
	public const string ITEM_TYPE_CODE = "dreamgarden_coin_009";

	public LSMarblePetBuyEggAction(TallaZa.Data.GameContext context, int marbleAmount)
		: base(context, LSMarbleActionType.PetBuyEgg, marbleAmount, ITEM_TYPE_CODE)
	{
	}

	public LSMarblePetBuyEggAction(
		TallaZa.Data.GameContext context,
		Dictionary<string, object> data)
		: base(context, data)
	{
	}

	protected override void ExecuteAction()
	{
		// ログを送る
		try
		{
			APISingletonModel<LogConsumptionAPI>.Instance.LogPetBuyEgg(MarbleAmount, LSGameManager.CurrentScene);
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

		// たまごの確定
		var manager = PetManager.Instance;
		// This check keeps a repeated execution from drawing a second egg. OnEggGotten runs only
		// when the draw actually returns a pet.
		if (manager.EggOrLarvaTableItem == null)
		{
			var pet = manager.DrawEggLot();
			if (pet != null)
			{
				manager.OnEggGotten();
			}
		}
	}
}
