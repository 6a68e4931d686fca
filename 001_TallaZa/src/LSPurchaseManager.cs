/*
 * Runs a single real-money marble purchase through HSPPayment and applies its result to the
 * player. Purchase stores the item and the callback in fields, checks the launching state, then
 * starts payment with this object as the HSPPurchaseCB. OnPurchase grants the marbles, writes the
 * logs and purchase flags, calls back and uninitializes payment. The fields hold one item at a
 * time, so only one purchase may run; the static isPurchasing flag guards this.
 */
using System;
using UnityEngine;

public class LSPurchaseManager : SE9Singleton<LSPurchaseManager>, HSPPayment.HSPPurchaseCB
{
	/// <summary>
	/// Result code for which CheckPaymentResult shows the confirm-order-failure dialog.
	/// </summary>
	private const int RESULT_CODE_CONFIRM_ORDER_FAIL = 524300;

	private RealMoneyItem realMoneyItem;
	private Action<bool> callback;

	public static bool isPurchasing;

	public void Purchase(RealMoneyItem _realMoneyItem, Action<bool> _callback)
	{
		realMoneyItem = _realMoneyItem;
		callback = _callback;

		SE9Logger.LogDebug(string.Format("Purchase ProductID:{0}, Price:{1}, Marble:{2}", realMoneyItem.ProductId, realMoneyItem.Price, realMoneyItem.Marble));

		SE9Singleton<LSHSPLaunchingStateChecker>.Instance.CheckState(
			(state, canContinue) =>
			{
				SE9Singleton<LSHSPLaunchingStateChecker>.Instance.ShowDialogAccordingToState(state, 
					() =>
					{
						// The dialog's close action calls ResetGame only when canContinue is
						// false.
						if (canContinue)
						{
							return;
						}
						LSGameManager.Instance.ResetGame();
					});

				HSPPayment.Initialize();

				// A false return clears the flag here, so a new purchase can be started.
				bool isSucceeded = HSPPayment.Purchase(realMoneyItem.ProductId, this);
				if (!isSucceeded)
				{
					isPurchasing = false;
				}
			},
			(result) => 
			{ 
				Debug.LogWarning(result.GetDetail());
				Debug.LogWarning("cannot get state");

				if (callback != null)
				{
					callback(false);
				}
			});
	}

	public void OnPurchase(HSPResult result = null)
	{
		try
		{
			// A null result counts as a success.
			bool success = result == null ? true : result.IsSuccess();

			if (success)
			{
				Player ownerPlayer = LSGameManager.GameContext.Player;
				ownerPlayer.SetMarble(ownerPlayer.Marble + realMoneyItem.Marble);

				LSGameManager.GameContext.LogMarbleFlowStatements.AddMarble(realMoneyItem.Marble);

				APISingletonModel<LogCashPaymentAPI>.Instance.AddMarbleLog(realMoneyItem.Id, realMoneyItem.Marble, realMoneyItem.Price, PaymentPlaceCode.LINE_COIN_GATEWAY);

				// IsBuyable reads these flags and the OneSet record below to hide OneTime and
				// OneSet items once they are bought.
				LSGameManager.GameContext.Player.IsMarbleOncePurchased = 1;

				if ((real_money_items_item_type)realMoneyItem.ItemType == real_money_items_item_type.OneTime)
				{
					LSGameManager.GameContext.Player.IsOneTimeMarblePurchased = 1;
				}
				else if ((real_money_items_item_type)realMoneyItem.ItemType == real_money_items_item_type.OneSet)
				{
					LSGameManager.GameContext.Street.PlayerPurchasedRealMoneyItems.Create(realMoneyItem);
				}
			}
			else
			{
				SE9Logger.LogWarning(string.Format("OnPurchase Error !!! Code:{0}, Detail:{1}", result.GetCode(), result.GetDetail()));
				CheckPaymentResult(result);
			}

			if (callback != null)
			{
				callback(success);
			}

			HSPPayment.Uninitialize();
		}
		finally
		{
			// This runs even if granting or the callback throws, so the purchase lock never stays
			// set after OnPurchase.
			isPurchasing = false;
		}
	}

	private void CheckPaymentResult(HSPResult result)
	{
		int resultCode = result.GetCode();
		// Only the confirm-order failure shows a dialog; OnPurchase logs every other code and
		// shows nothing.
		switch(resultCode)
		{
			case RESULT_CODE_CONFIRM_ORDER_FAIL:
				LSShowDialog.ShowErrorDialogFromLocalizeKey("CommonErrorDialogTitle", "ErrorPaymentConfilmOrderFail");				
				break;
		}
	}
}
