/*
 * Shows a list of stamp-card rewards and charges the player's uncharged stamps onto the card,
 * handing out rewards as their thresholds are reached. OnShow builds one list item per reward and
 * a close button, then starts ChargePoints. ChargePoints works out progress within the current
 * card cycle (StampCounts modulo the card's total points), scrolls to the relevant item and picks
 * one of four steps: a not-received dialog, a charge dialog, a direct charge step, or a result
 * dialog. CardAction moves points from the uncharged count into the stamp count, up to the next
 * reward threshold, and starts the item's PointCharge. The confirm dialogs' OnClose handlers chain
 * back into CardAction or ChargePoints, so isChargeDialogShown and beforUnchargePoint carry over
 * between rounds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TallaZa.Data;

public class LSGachaStampChargeListDialog : SE9UIDialog
{
	public Transform topLeft;
	public Transform bottmRight;
	public LSUILabel GoldGetLabel;

	LSGachaStampChargeListView listView;
	List<LSGachaStampChargeListViewItem> listViewItems;
	/// <summary>
	/// Set when the charge dialog is first shown. After that, later ChargePoints rounds charge
	/// directly through CardAction without asking again, and once no uncharged points remain they
	/// show the result dialog. Only ShowResetDialog clears it, and only while uncharged points
	/// remain.
	/// </summary>
	bool isChargeDialogShown;
	StampRewardSet stampRewards;
	PlayerStampCount playerStampCounts;
	/// <summary>
	/// The uncharged count at the start of a charging run. It is captured only while zero, and
	/// ShowResultDialog subtracts the current count from it to report how many points were
	/// consumed.
	/// </summary>
	int beforUnchargePoint;
	LSCloseOverlap closeButton;

	public override bool AllowsDuplicates { get { return false; } }

	protected override IEnumerator OnShow() {
		// The card: a step for each reward, in the order of the stamps it takes, and its close button, masked while
		// the stamps are charged.
		stampRewards = LSGameManager.GameContext.StampRewards;
		playerStampCounts = LSGameManager.GameContext.Street.PlayerStampCount;
		listView = SE9UIManager.CreateListView<LSGachaStampChargeListView>();
		listView.TopLeft = topLeft;
		listView.BottomRight = bottmRight;
		listView.ParentWindow = this;
		listView.ParentDialog = this;
		this.relationalListView = listView;
		listViewItems = new List<LSGachaStampChargeListViewItem>();
		foreach (var stampReward in stampRewards.GetStampRewards()) {
			// ChargePoints scans listViewItems in this order and acts on the first item that
			// matches, so this order decides which reward is handled first.
			var item = (LSGachaStampChargeListViewItem)listView.AddItem(stampReward, false);
			item.ParentDialog = this;
			listViewItems.Add(item);
		}
		listView.Reposition();

		relationalWindows.Clear();
		// The close button is the only relational window, because the list is cleared first. Its
		// tap closes this dialog. The charge, not-received and result dialogs mask and unmask it.
		closeButton = SE9UIManager.CreateWindow<LSCloseOverlap>();
		closeButton.forceClose = false;
		closeButton.OnCloseBtnTap = this.Close;
		relationalWindows.Add(closeButton);

		// Charging starts only after the base show finishes. It is not awaited, so OnShow returns
		// while the charge flow runs.
		yield return StartCoroutine(base.OnShow());
		// The stamps the gachas gave are charged onto the card, and its reached rewards given.
		StartCoroutine(ChargePoints());
	}

	public void SetView() {

		int allPointNum = stampRewards.GetAllPointNum();
		int rewardPoint = 0;

		if (allPointNum != 0) {
			// Progress within the current cycle. For example, with 10 points per card and 23
			// stamps, rewardPoint is 3 and the label shows 7. When the total is zero, both values
			// stay 0.
			rewardPoint = playerStampCounts.StampCounts % allPointNum;
		}

		int nextPointNum = allPointNum - rewardPoint;

		// 達成済みの場合、次報酬必要ポイント数は0とする
		if (nextPointNum == allPointNum && playerStampCounts.LastReceivedRewardStampCounts != 0)
		{
			nextPointNum = 0;
		}

		GoldGetLabel.text = string.Format(Localization.instance.Get("GachaStampChargeDialog_GoldGet"), nextPointNum.ToString());
	}

	public IEnumerator MoveCamera(LSGachaStampChargeListViewItem item) {

		// ChargePoints passes null when no reward lies beyond the last received one, and in that
		// case there is nothing to scroll to.
		if (item == null) {
			yield break;
		}

		yield return listView.MoveCameraInFrontOf(item.transform);
	}

	public IEnumerator ChargePoints() {

		SetView();

		int playerReceivedRewardPointNum;

		playerReceivedRewardPointNum = playerStampCounts.LastReceivedRewardStampCounts;

		int allPointNum = stampRewards.GetAllPointNum();
		int playerPointNum = 0;

		if (allPointNum != 0){
			playerPointNum = playerStampCounts.StampCounts % allPointNum;
		}

		// スタンプを達成済みの場合
		if (playerStampCounts.StampCounts != 0 && playerStampCounts.LastReceivedRewardStampCounts != 0 && playerPointNum == 0)
		{
			// With a full card and a received reward, for example 20 stamps on a 10-point card,
			// progress would read 0. It is raised to 10 so the last reward counts as reached.
			playerPointNum = stampRewards.GetAllPointNum();
		}

		LSGachaStampChargeListViewItem lsGachaStampChargeListViewItem = null;

		// 一番若いランチャーのItemがどれか判断し、item画像位置までの遷移・進捗0・アイテム受け取りの判断を行う
		foreach (LSGachaStampChargeListViewItem item in listViewItems)
		{
			// Matches a reward that has been reached but not yet received. For example, with last
			// received 3, progress 6 and items at 3, 5 and 10, the item at 5 matches. The view
			// scrolls to it, waits 0.2 s, shows the not-received dialog and ends this round
			// without charging.
			if (playerPointNum >= item.StampReward.StampCounts && item.StampReward.StampCounts > playerReceivedRewardPointNum
			    && playerReceivedRewardPointNum <= playerPointNum)
			{
				StartCoroutine(MoveCamera(item));
				yield return new WaitForSeconds(0.2f);
				ShowNotReceivedItemDialog(item);
				yield break;
			}


			// Otherwise, remembers the first reward beyond the last received one as the charge
			// target. For example, with received 5 and items at 3, 5 and 10, the target is 10.
			if (lsGachaStampChargeListViewItem == null && playerReceivedRewardPointNum < item.StampReward.StampCounts)
			{
				lsGachaStampChargeListViewItem = item;
			}
		}
		StartCoroutine(MoveCamera(lsGachaStampChargeListViewItem));

		// With uncharged points left, the first round asks through the charge dialog and later
		// rounds charge straight away. With none left after a charge, the result dialog reports
		// the run.
		if (playerStampCounts.UnchargedStampCount > 0)
		{
			if (isChargeDialogShown)
			{
				yield return new WaitForSeconds(0.2f);
				CardAction(lsGachaStampChargeListViewItem);
			}
			else
			{
				yield return new WaitForSeconds(0.2f);
				ShowChargeDialog(lsGachaStampChargeListViewItem);
			}
		}
		else if (isChargeDialogShown)
		{
			ShowResultDialog(lsGachaStampChargeListViewItem.StampReward);
		}
	}

	public void CardAction(LSGachaStampChargeListViewItem listViewItem) {
		int playerReceivedRewardPointNum;

		playerReceivedRewardPointNum = playerStampCounts.LastReceivedRewardStampCounts;

		int allPointNum = stampRewards.GetAllPointNum();
		int playerPointNum = 0;

		if (allPointNum != 0){
			playerPointNum = playerStampCounts.StampCounts % allPointNum;
		}

		int chargingPointNum = playerStampCounts.UnchargedStampCount;

		// The threshold of the next reward after the last received one, as stampRewards gives it.
		// When it is not positive, nothing is charged and no PointCharge starts.
		int nextRewardPointNum = stampRewards.GetNextRewardPointNum(playerReceivedRewardPointNum);

		if (nextRewardPointNum > 0) // 次の報酬が存在する場合
		{
			// Points still needed to reach the next reward. For example, with next 10, progress 6
			// and 7 uncharged, 4 points move and 3 stay uncharged. With only 2 uncharged, both
			// move.
			int points = nextRewardPointNum - playerPointNum;

			if (points <= chargingPointNum) // 次の報酬が満たすことができるポイント数以上の場合
			{
				playerStampCounts.AddUnchargedStampCount(-points); // 達成したポイント数分未チャージポイントから減らす
				playerStampCounts.AddStampCount(points); // StampCountにスタンプ数加算
				StartCoroutine(listViewItem.PointCharge()); // Cardアクションを行う
			}
			else // 次の報酬は満たすことができないポイント数以下の場合
			{
				playerStampCounts.AddUnchargedStampCount(-chargingPointNum); // 未チャージポイント分加算を行う
				playerStampCounts.AddStampCount(chargingPointNum); // StampCountにスタンプ数加算(インプット演出を行った際の加算)
				StartCoroutine(listViewItem.PointCharge()); // Cardアクションを行う
			}
		}
	}

	public void ShowChargeDialog(LSGachaStampChargeListViewItem listViewItem) {

		// Captured only on the first charge dialog of a run, so later rounds do not overwrite the
		// starting count. ShowResultDialog resets it to zero.
		if (beforUnchargePoint == 0)
		{
			beforUnchargePoint = playerStampCounts.UnchargedStampCount;
		}

		// The mask stays on until the not-received or result dialog closes.
		closeButton.ShowMask();
		LSConfirmDialogOverlap dialog = SE9UIManager.CreateWindow<LSConfirmDialogOverlap>(string.Empty, true);
		dialog.SetDialogType(ConfirmDialogType.NoCancel);
		dialog.SetTitle(Localization.instance.Get("GachaStampChargeListDialog_title"));
		dialog.SetMessage(string.Format(Localization.instance.Get("GachaStampChargeListDialog_PointChargeDialogMessage"), playerStampCounts.UnchargedStampCount));
		dialog.SetOKButtonLabel("OK");
		dialog.closesWindowOnPaused = true;
		dialog.OnClose += () => {
			//　このウインドウが表示されていなかった場合、終了
			if(SE9UIManager.WindowIsShown<LSGachaStampChargeListDialog>(false) == false){ return; }
			CardAction(listViewItem);
		};
		// Set before the dialog shows, so the next ChargePoints round skips the prompt and calls
		// CardAction directly.
		isChargeDialogShown = true;
		dialog.Show(false);
	}

	public void ShowNotReceivedItemDialog(LSGachaStampChargeListViewItem listViewItem) {
		closeButton.ShowMask();
		LSConfirmDialogOverlap dialog = SE9UIManager.CreateWindow<LSConfirmDialogOverlap>(string.Empty, true);
		dialog.SetDialogType(ConfirmDialogType.NoCancel);
		dialog.SetTitle(Localization.instance.Get("GachaStampCardGetItemDialog_Title"));
		dialog.SetMessage(Localization.instance.Get("GachaStampChargeListDialog_NotReceivedItemDialogMessage"));
		dialog.SetOKButtonLabel("OK");
		dialog.closesWindowOnPaused = true;
		dialog.OnClose += () => {
			//　このウインドウが表示されていなかった場合、終了
			if(SE9UIManager.WindowIsShown<LSGachaStampChargeListDialog>(false) == false){ return; }
			// The mask is lifted before the item's RecieveRewardItem runs for the reward that was
			// reached but not received.
			closeButton.HideMask();
			listViewItem.RecieveRewardItem();
		};
		dialog.Show(false);
	}

	public void ShowResetDialog() {
		LSConfirmDialogOverlap dialog = SE9UIManager.CreateWindow<LSConfirmDialogOverlap>(string.Empty, true);
		dialog.SetDialogType(ConfirmDialogType.NoCancel);
		dialog.SetTitle(Localization.instance.Get("GachaStampChargeListDialog_title"));
		dialog.SetMessage(Localization.instance.Get("GachaStampChargeListDialog_ResetDialogMessage"));
		dialog.SetOKButtonLabel("OK");
		dialog.closesWindowOnPaused = true;
		dialog.OnClose += () => {
			//　このウインドウが表示されていなかった場合、終了
			if(SE9UIManager.WindowIsShown<LSGachaStampChargeListDialog>(false) == false){ return; }

			// 未チャージポイントを所持している場合、チャージダイアログを表示できるようにする
			if (playerStampCounts.UnchargedStampCount > 0)
			{
				isChargeDialogShown = false;
			}

			// 全ての項目の表示をリセットして、最初から処理を開始する。
			foreach (LSGachaStampChargeListViewItem listViewItem in listViewItems)
			{
				listViewItem.ResetFrontView();
			}

			StartCoroutine(ChargePoints());
		};
		dialog.Show(false);
	}

	public void ShowGetItemDialog(StampReward stampReward) {

		// The label is refreshed first so it reflects the stamps just charged.
		SetView();

		LSGachaStampGetItemDialogOverlap dialog = SE9UIManager.CreateWindow<LSGachaStampGetItemDialogOverlap>(string.Empty, true);
		dialog.StampReward = stampReward;
		dialog.OnClose += () => {
			//　このウインドウが表示されていなかった場合、終了
			if(SE9UIManager.WindowIsShown<LSGachaStampChargeListDialog>(false) == false){ return; }
			// リセット確認ダイアログを表示させる
			if (playerStampCounts.LastReceivedRewardStampCounts == 0)
			{
				ShowResetDialog();
			}
			// スタンプ数が存在する場合最後にスタンプ数が存在すれば、リセットダイアログを押下後から開始させる
			else
			{
				StartCoroutine(ChargePoints());
			}
		};
		dialog.closesWindowOnPaused = true;
		dialog.Show(false);
	}

	public void ShowResultDialog(StampReward stampReward) {
		int pointNum = stampRewards.GetRewardPointNum(stampReward.StampCounts); // 報酬のポイント数
		int playerPointNum = playerStampCounts.StampCounts % stampRewards.GetAllPointNum(); // プレイヤーの現在の進捗ポイント数
		int previousNum = stampRewards.GetPreviousRewardPointNum(stampReward.StampCounts); // 前回の報酬の進捗ポイント数
		// For example, with pointNum P, progress 6 and previous threshold 5, the message shows P -
		// 1.
		int totalChargingPoint = pointNum - (playerPointNum - previousNum); // ゲットすることができたスタンプの総ポイント数
		// For example, 7 uncharged at the start and 3 now gives 4 consumed.
		int afterUnchargePoint = beforUnchargePoint - playerStampCounts.UnchargedStampCount; // 消費した未チャージポイント数

		SetView();

		LSConfirmDialogOverlap dialog = SE9UIManager.CreateWindow<LSConfirmDialogOverlap>(string.Empty, true);
		dialog.SetDialogType(ConfirmDialogType.NoCancel);
		dialog.SetTitle(Localization.instance.Get("GachaStampChargeListDialog_title"));
		dialog.SetMessage(string.Format(Localization.instance.Get("GachaStampChargeListDialog_ChargeResultDialogMessage"), afterUnchargePoint, totalChargingPoint));
		dialog.SetOKButtonLabel("OK");
		dialog.OnClose += () => {
			//　このウインドウが表示されていなかった場合、終了
			if(SE9UIManager.WindowIsShown<LSGachaStampChargeListDialog>(false) == false){ return; }
			closeButton.HideMask();
		};
		dialog.closesWindowOnPaused = true;
		dialog.Show(false);
		// Cleared so that the next charge dialog records a fresh starting count.
		beforUnchargePoint = 0;
	}
}
