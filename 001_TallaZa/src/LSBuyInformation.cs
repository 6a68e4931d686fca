/*
 * Shows the player's paid and free marble balances, paid and free coins, and player ID in an
 * overlap. Prepare is a coroutine: in the editor it fills the labels straight from the local
 * marble count, while on a device it requests the balance from the player object, waits frame by
 * frame for the reply, then fills the labels. It ends by passing success or the error text to the
 * caller.
 */
using UnityEngine;
using System.Collections;

public class LSBuyInformation : SE9UIOverlap
{
	public LSUILabel paidMarbleValue;
	public LSUILabel freeMarbleValue;
	public LSUILabel paidCoinValue;
	public LSUILabel freeCoinValue;
	public LSUILabel userIDLabel;

	// データ更新
	public IEnumerator Prepare (System.Action<bool,string> callback)
	{
		bool isSuccessed = true;
		string error = null;

		if (Application.isEditor) {
			// In the editor the whole local Marble count is shown as free marbles and the paid
			// count is shown as zero.
			this.UpdateValue ((int)LSGameManager.GameContext.Player.Marble, 0);
		} else {
			bool isLoading = true;
			var context = LSGameManager.GameContext;
			context.Player.UpdateMarbleBalance ((long freeMarble, long paidMarble, long totalMarble, HSPResult result) => {
				isLoading = false;

				isSuccessed = result.IsSuccess ();
				if (isSuccessed) {
					this.UpdateValue (freeMarble, paidMarble);
				} else {
					error = result.ToString ();
				}
			});

			// The coroutine stays here until the balance callback clears isLoading, so the
			// caller's callback always runs after the labels are filled or the error is stored.
			while (isLoading)
				yield return null;
		}

		if (callback != null) {
			callback (isSuccessed, error);
		}

		yield return null;
	}

	private void UpdateValue(long freeMarbleBalance, long paidMarbleBalance){
		// "#,0" adds group separators and drops decimals, e.g. 1234567 becomes "1,234,567" under a
		// comma-grouping culture.
		this.freeMarbleValue.text = string.Format ("{0:#,0}", freeMarbleBalance);
		this.paidMarbleValue.text = string.Format ("{0:#,0}", paidMarbleBalance);

		var player = LSGameManager.GameContext.Player;
		this.freeCoinValue.text = string.Format ("{0:#,0}",player.FreeCoin);
		this.paidCoinValue.text = string.Format ("{0:#,0}",player.PayCoin);

		PlayerRegistrationData registrationData = PlayerRegistrationDataManager.Instance.GetRegistrationData ();
		this.userIDLabel.text = Localization.instance.Get ("Setting_ID") + registrationData.playerID;
	}
}
