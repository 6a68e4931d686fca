/*
 * Shows one marble-to-coin offer and, on tap, asks for confirmation through
 * LSMarbleConsumptionWizard before running an LSMarbleCoinExchangeAction. ApplySettings must run
 * before any tap, because it stores the data and the coin total the click handler reads.
 */
using UnityEngine;

/// <summary>
/// コイン交換所の 1 メニューの表示と、タップされたときのマーブル→コイン交換。
/// </summary>
public class LSCoinChangeController : MonoBehaviour
{
	public LSUILabel marbleLabel;
	public LSUILabel coinLabel;
	public GameObject exchangeButton;

	CoinChangeData data;
	int coinWithBonus;

	/// <summary>
	/// メニューの内容を設定する。
	/// </summary>
	/// <param name="unitMarble">1 マーブルで交換できるコインの数</param>
	public void ApplySettings(CoinChangeData data, int unitMarble)
	{
		this.data = data;
		// Example: 10 marbles at 1000 coins each with a 500 coin bonus give 10500 coins.
		this.coinWithBonus = data.marble * unitMarble + data.bonusCoin;

		if (marbleLabel != null) {
			marbleLabel.text = data.marble.ToString();
		}
		if (coinLabel != null) {
			coinLabel.text = coinWithBonus.ToString();
		}
		if (exchangeButton != null) {
			// Removing before adding leaves exactly one handler when ApplySettings runs again on
			// the same button, so one tap never starts two exchanges.
			UIEventListener.Get(exchangeButton).onClick -= OnExchangeClick;
			UIEventListener.Get(exchangeButton).onClick += OnExchangeClick;
		}
	}

	void OnExchangeClick(GameObject sender)
	{
		var action = new LSMarbleCoinExchangeAction(LSGameManager.GameContext, data.marble, coinWithBonus, data.bonusCoin, data.itemTypeCode);
		var wizard = new LSMarbleConsumptionWizard(
			Localization.instance.Get("Common_Confirmation"),
			string.Format(Localization.instance.Get("Common_WoTukaukedoiiKana"), "[MARBLE]", data.marble),
			action);
		wizard.Start();
	}
}
