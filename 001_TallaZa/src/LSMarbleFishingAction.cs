/*
 * The marble-spending action for fishing. It passes the Fishing type and its item code to
 * LSMarbleRemoveAction. When executed, it sets the next fishing game time to the current Japan
 * time and logs a recovery-time shortening for the fishing house.
 */
using UnityEngine;
using TallaZa.Data;
using System.Collections.Generic;

public class LSMarbleFishingAction : LSMarbleRemoveAction {

	public const string ITEM_TYPE_CODE = "dreamgarden_coin_014";
	
	public LSMarbleFishingAction(GameContext context, int marbleAmount) : base(context, LSMarbleActionType.Fishing, marbleAmount, ITEM_TYPE_CODE) {}
	public LSMarbleFishingAction(GameContext context, Dictionary<string, object> data) : base(context, data) {}
	
	protected override void ExecuteAction() {
		LSGameManager.GameContext.Street.OtherStatus.FishingNextGameTime = LSDateTime.JapanNow;
		
		// The time is set before logging, so a logging failure leaves it changed. IO errors only
		// log a warning, while any other exception is also reported.
		try
		{
		APISingletonModel<LogConsumptionAPI>.Instance.LogRecoveryTimeShortened(MarbleAmount, scenes_id.Forest,
			buildings_id.FishingHouse);
		}
		catch (System.IO.IOException logException)
		{
			Debug.LogWarning("An IOException thrown while logging cash payment: " + logException);
		} catch (System.Exception e) {
			Debug.LogException(e);
			LSErrorReport.OnUnexpectedException(e);
		}
	}
}
