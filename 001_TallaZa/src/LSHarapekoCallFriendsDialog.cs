/*
 * Lists ranked friends to ask for help, using the PlayerHarapeko data, and shows how many requests
 * remain. PlayerHarapeko must be set before Show, because OnShow passes it to the list view and
 * reads it for the message. OnShow may first show a one-time nickname notice, then fills the list
 * asynchronously from the ranking, looking each entry up in the friend cache. OnOkClick closes
 * this dialog and opens LSHarapekoDialog with the same data.
 */
using System.Collections;
using System.Collections.Generic;
using UniLinq;
using TallaZa.Data;
using UnityEngine;

/// <summary>
/// HarapekoCallFriendsDialog.
/// </summary>
public class LSHarapekoCallFriendsDialog : SE9UIDialog {
	public Transform topLeft;
	public Transform bottomRight;
	public LSUILabel messageLabel;
	PlayerItem targetPlayerItem;	
	LSHarapekoCallFriendsListView listView;
	string messageTempKey = "PekotaFriends_OnegaiDekiruyo";
	string COMPLETE_MESSAGE_KEY = "PekotaFriends_OnegaiDekiruTomodatiInai";
	
	public PlayerHarapekoModelData PlayerHarapeko { get; set; }
	
	public override bool AllowsDuplicates {
		get {
			return false;
		}
	}
	
	/// <summary>
	/// True only when the data is set and FriendHelpRemainCount is positive.
	/// </summary>
	public bool IsHelpRemainCount {
		get {
			if (PlayerHarapeko != null && PlayerHarapeko.FriendHelpRemainCount > 0) {
				return true;
			}
			
			return false;
		}
	}
	
	protected override IEnumerator OnShow () {
		
		OtherStatus otherStatusItem = LSGameManager.GameContext.Street.OtherStatus;
		if(!otherStatusItem.GoFriendDialogWasAlreadyOpened){
				LSDialogNoticeFriendNicknameAtFirst.ShowOverlapDialog(null);
				otherStatusItem.GoFriendDialogWasAlreadyOpened = true;
		}
				
		ShowFriendList();
		SetMessageLabel();
		yield return StartCoroutine (base.OnShow ());
	}
	
	public void DisableListViewItems() {
		foreach (SE9UIListViewItem listSe9UIListViewItem in listView.Items) {
			LSHarapekoCallFriendListViewItem item = listSe9UIListViewItem as LSHarapekoCallFriendListViewItem;
			// Skips items of other types and items without a help button.
			if (item != null && item.helpButton != null) {
				item.helpButton.SetActive(false);
			}
		}
	}
	
	public void SetMessageLabel() {
		var l = Localization.instance;
		// A null PlayerHarapeko makes IsHelpRemainCount false, so the short-circuit shows the
		// completion message without calling IsHarapekoComplete.
		if (IsHelpRemainCount == false || PlayerHarapeko.IsHarapekoComplete())
			messageLabel.text = l.Get(COMPLETE_MESSAGE_KEY); 
		else
			messageLabel.text = string.Format(l.Get(messageTempKey), PlayerHarapeko.FriendHelpRemainCount);
	}
	
	public void SetPlayerHarapeko(PlayerHarapekoModelData harapekoData) {
		PlayerHarapeko = harapekoData;
	}
	
	void ShowFriendList() {
		listView = SE9UIManager.CreateListView<LSHarapekoCallFriendsListView>();
		listView.PlayerHarapeko = PlayerHarapeko;
		listView.LoadListViewItem("LSHarapekoCallFriendListViewItem");

		SE9Singleton<LSRankingManager>.Instance.GetRanking(forceReloading: false, callBack: (succeeded, friendRankings) => {
			// On failure only a warning is logged; the list is never attached or shown.
			if (!succeeded) {
				Debug.LogWarning ("get line friends with play games failed.");
				return;
			}

			foreach (var ranking in friendRankings) {
				var player = SE9Singleton<LSFriendManager>.Instance.FindByPlayerIdFromCache(ranking.player_id);
				// 運営ID、または自分を除外
				if (player == null
					|| player.LineProfile == null
				    || player.playerId == 2
				    || player.playerId == LSGameManager.GameContext.Player.Id) {
					continue;
				}
				listView.AddItem(player);
			}

			listView.TopLeft = topLeft;
			listView.BottomRight = bottomRight; 
			listView.ParentWindow = this;
			relationalListView = listView;
			ShowRelational ();
		});
	}
	
	void OnOkClick () {
		Close ();
		// The new dialog gets the same PlayerHarapeko, is reset and opens in its Default type.
		LSHarapekoDialog dialog = SE9UIManager.CreateWindow<LSHarapekoDialog>(string.Empty, true);
		dialog.PlayerHarapeko = this.PlayerHarapeko;
		dialog.ResetDialog();
		dialog.SetDialog(LSHarapekoDialog.HarapekoDialogType.Default);
		dialog.Show(false);
	}
	
	public override void Close ()
	{
		base.Close ();
	}
}
