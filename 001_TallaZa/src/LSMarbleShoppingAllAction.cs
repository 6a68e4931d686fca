/*
 * Spends marbles to sell everything in one player shop at once. It stores the shop id and resolves
 * it through the street's player buildings. ExecuteAction returns early if the shop is gone.
 * Otherwise it runs the sale, records a sell-all activity for the shop's building and then sends
 * the consumption log.
 */
using System;
using System.Collections.Generic;
using Debug = UnityEngine.Debug;

public class LSMarbleShoppingAllAction : LSMarbleRemoveAction
{
	public const string ITEM_TYPE_CODE = "dreamgarden_coin_014";

	private const string DATA_KEY_TARGET_SHOP_ID = "targetShopId";

	private int targetShopId;

	public LSMarbleShoppingAllAction(TallaZa.Data.GameContext context, int marbleAmount, PlayerShopBuilding targetShop)
		: base(context, LSMarbleActionType.ShoppingAll, marbleAmount, ITEM_TYPE_CODE)
	{
		this.targetShopId = targetShop.Id;
	}

	public LSMarbleShoppingAllAction(
		TallaZa.Data.GameContext context,
		Dictionary<string, object> data)
		: base(context, data)
	{
		this.targetShopId = (int)GetSafely<long>(data, DATA_KEY_TARGET_SHOP_ID);
	}

	public PlayerShopBuilding TargetShop
	{
		get
		{
			// Looks up the shop with the shop type parameter; the result feeds the null check and
			// every later step in ExecuteAction.
			return Context.Street.PlayerBuildings.GetPlayerBuilding<PlayerShopBuilding>(this.targetShopId, true);
		}
	}

	protected override void ExecuteAction()
	{
		if (TargetShop == null)
		{
			return;
		}

		// The sale runs before the activity is recorded and before the log is sent, so a logging
		// error cannot undo it.
		TargetShop.ShoppingAll(true, true);
		// Records one sell-all-by-marble event against the shop's building id.
		Context.Street.PlayerActivities.SellAllInShopByMarble(TargetShop.BuildingId, 1);

		// ログを送る
		try
		{
			APISingletonModel<LogConsumptionAPI>.Instance.LogSoldOut(MarbleAmount, LSGameManager.CurrentScene, TargetShop.BuildingData);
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
	}

	public override Dictionary<string, object> GetDataDictionary()
	{
		var dictionary = base.GetDataDictionary();
		dictionary[DATA_KEY_TARGET_SHOP_ID] = targetShopId;
		return dictionary;
	}
}
