/*
 * Friend dialog with two tabs: one lists friends' towns to visit, the other lists friends who are
 * not yet players and can be invited. OnShow starts loading the visit tab. For a non-guest login,
 * it also shows a first-time nickname notice once and records that in OtherStatus. Each tab
 * coroutine closes the current relational list, highlights its own button, shows a waiting
 * animation, waits 0.3 s and creates a list view. It then loads friends through LSFriendManager
 * and, in the callback, fills the items, attaches the list as relationalListView and shows it. A
 * failed load logs an error, shows an error dialog and closes this dialog.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniLinq;
using TallaZa.Data;
using UnityEngine;

/// <summary>
/// GoFriendAndInviteListDialog
/// </summary>

public class LSGoFriendAndInviteListDialog : SE9UIDialog
{
	public enum DialogButtons
	{
		goFriend = 0,
		invite
	}
	/// <summary>
	/// Set in Awake, so it refers to the most recently created instance.
	/// </summary>
	public static LSGoFriendAndInviteListDialog Instance { get; private set;}

	/// <summary>
	/// ChangeButtonSprite gives the "on" sprite to the active tab's button and the plain sprite to
	/// the other.
	/// </summary>
	public const string BUTTON_SPRITE_NAME = "btn_green";
	public const string BUTTON_ON_SPRITE_NAME = "btn_green_on";
	public Transform topLeft;
	public Transform bottomRight;
	public GameObject noFriendLabel;

	PlayerItem targetPlayerItem;
	LSGoFriendAndInviteListView friendListView;
	LSGoFriendAndInviteListView inviteListView;

	public LSUILabel titleLabel;
	public LSUILabel inviteLabel;
	
	
	public UISprite goFriendButtonSprite;
	public UISprite inviteButtonSprite;


	protected override void Awake ()
	{
		base.Awake ();
		Instance = this;
	}

	protected override IEnumerator OnShow ()
	{
		// Not awaited: the base show runs while the friend list is still loading.
		StartCoroutine(ShowFriendList ());
		
		LSHSPManager hspManager = SE9Singleton<LSHSPManager>.Instance;
		hspManager.RequestMappingToLineAccount(null);
		if(!hspManager.LoggedInAsGuest)
		{
			OtherStatus otherStatusItem = LSGameManager.GameContext.Street.OtherStatus;
			if(!otherStatusItem.GoFriendDialogWasAlreadyOpened)
			{
				LSDialogNoticeFriendNicknameAtFirst.ShowOverlapDialog(null);
				otherStatusItem.GoFriendDialogWasAlreadyOpened = true;
			}
		}
		
		yield return StartCoroutine (base.OnShow ());
	}

	private IEnumerator ShowFriendList ()
	{
		CloseRelational ();
		ChangeButtonSprite(DialogButtons.goFriend);
		noFriendLabel.SetActive (false);

		LoadingAnimationMetaData loadingAnim = LoadingAnimationManager.Instance.ShowWaitingAnimation();
		yield return new WaitForSeconds (0.3f);

		titleLabel.text = Localization.instance.Get("FriendNoYaneura_OdekakeSiyou"); 
		inviteLabel.text = string.Empty;

		friendListView = SE9UIManager.CreateListView<LSGoFriendAndInviteListView> ();
		friendListView.LoadListViewItem ("LSGoFriendTownListViewItem");

		LSFriendManager friendManager = SE9Singleton<LSFriendManager>.Instance;
		LSRankingManager rankingManager = SE9Singleton<LSRankingManager>.Instance;
		LSFriendManager.CacheRefreshOptions cacheRefreshOptions = LSFriendManager.CacheRefreshOptions.RefreshFriendGameData;
		LSFriendManager.FriendFilterType filterType = LSFriendManager.FriendFilterType.OnlyGamePlayers;
		LSFriendHelpManager friendHelpManager = SE9Singleton<LSFriendHelpManager> .Instance;

		// Loads game-playing friends while refreshing their game data, then loads their ranking
		// scores. SortFriends orders them from that result. Each item's data is a Hashtable keyed
		// FRIEND_PLAYER_DATA and LINE_DATA.
		friendManager
			.LoadAllFromCacheOrServer(containsNonpu: true, type: filterType, cacheRefreshOptions: cacheRefreshOptions)
			.ThenPromise(friends => rankingManager.LoadRankingScore(forceReloading: false, friends: friends))
			.Callback((succeeded, rankingScoreDic, error) => {
			if (!succeeded) {
				// The animation is dismissed before the error dialog so that it does not stay on
				// screen.
				loadingAnim.Dismiss();
				OnLoadingError (error.ToString ());
				return;
			}

			var sortedFriends = friendHelpManager.SortFriends(rankingScoreDic).ToList();

			foreach (var friend in sortedFriends) {
				Hashtable itemData = new Hashtable ();
				itemData.Add ("FRIEND_PLAYER_DATA", friend);
				itemData.Add ("LINE_DATA", friend.LineProfile);
				friendListView.AddItem (itemData, true);
			}

			friendListView.TopLeft = this.topLeft;
			friendListView.BottomRight = this.bottomRight;
			friendListView.TopLeft = topLeft;
			friendListView.BottomRight = bottomRight; 
			// The list must be the relational list before ShowRelational, which displays it.
			relationalListView = friendListView;
			ShowRelational ();
			loadingAnim.Dismiss ();
		});
	}

	private IEnumerator ShowInviteList ()
	{
		CloseRelational ();
		ChangeButtonSprite(DialogButtons.invite);
		noFriendLabel.SetActive (false);

		LoadingAnimationMetaData loadingAnim = LoadingAnimationManager.Instance.ShowWaitingAnimation();
		yield return new WaitForSeconds (0.3f);

		titleLabel.text = Localization.instance.Get("FriendNoYaneura_SyoutaiSiyou");

		SetInviteLabel();
		inviteListView = SE9UIManager.CreateListView<LSGoFriendAndInviteListView>();
		inviteListView.LoadListViewItem("LSGoFriendAndInviteListInviteItem");

		LSFriendManager.FriendFilterType friendFilterType = LSFriendManager.FriendFilterType.WithoutGamePlayers;
			
		// Loads friends who are not players, from the cache without refreshing. Only those with
		// isCanInvite set become items.
		SE9Singleton<LSFriendManager>.Instance
			.LoadAllFromCacheOrServer(containsNonpu: false, type: friendFilterType, cacheRefreshOptions: LSFriendManager.CacheRefreshOptions.None)
			.Callback((isSucceeded, _friendDataList, error) => {
				if (!isSucceeded) {
					loadingAnim.Dismiss();
					OnLoadingError(error.ToString());
					return;
				}
				foreach (LSFriend friend in _friendDataList) {
					if (friend.isCanInvite == true) {
						Hashtable itemData = new Hashtable();
						itemData.Add("FRIEND_PLAYER_DATA", friend);
						itemData.Add("LINE_DATA", friend.LineProfile);
						inviteListView.AddItem(itemData, true);
					}
				}
				// Run after filling, so an empty invite list shows noFriendLabel.
				SetNoFriendLabel();
				inviteListView.TopLeft			= this.topLeft;
				inviteListView.BottomRight		= this.bottomRight;
				relationalListView = inviteListView;
				ShowRelational();
				loadingAnim.Dismiss();
			});
	}

	/// <summary>
	/// With no next reward, the label keeps whatever text it already has.
	/// </summary>
	public void SetInviteLabel(){
		TallaZa.Data.StreetContext street = LSGameManager.GameContext.Street;
		Player player = street.Player;
		var totalInviteCount = street.PlayerTotalSentInvitations.GetSeriesSentTotalCount();

		InvitationEvent nextReward = street.InvitationEvents.GetNextReward(player.Language);
		if (nextReward != null)
		{
			inviteLabel.text = GetProgressLabelText(totalInviteCount, nextReward);
		}
	}

	private string GetProgressLabelText(int invitedCount, InvitationEvent nextReward)
	{
		string itemName = string.Empty;
		if (nextReward.ItemId != null)
			itemName = LSGameManager.GameContext.Items.Get(nextReward.ItemId.Value).Name;

		var gameContext = LSGameManager.GameContext;
		var player = gameContext.Player;
		// The completion text is used once the count reaches both the next target and the series'
		// last reward count. Otherwise the label shows how many invites remain. For example, with
		// target 5 and 3 invited, it shows 2 remaining, the item name, 3 and 5. A null ItemId
		// leaves the item name empty.
		if (invitedCount >= nextReward.TargetNumberOfInvited && invitedCount >= gameContext.InvitationEvents.GetNowSeriesLastRewardCount(player.Language))
			return string.Format(Localization.instance.Get("FriendInvitation_BonusComp"), invitedCount, nextReward.TargetNumberOfInvited);
		else
			return string.Format(Localization.instance.Get("FriendInvitation_AtoNanninDeMoraeruyo"), nextReward.TargetNumberOfInvited - invitedCount, itemName, invitedCount, nextReward.TargetNumberOfInvited);
	}

	private void SetNoFriendLabel()
	{
		if (inviteListView.Items.Count == 0){
			noFriendLabel.SetActive(true);
		}
		else{
			noFriendLabel.SetActive(false);
		}
	}

	private void OnLoadingError (string msg)
	{
		SE9Logger.LogError ("GetLineFriendsWithPlayGames() failed.. " + msg, null, null);
		var options = new LSShowDialog.DialogOptions { UseHelpButton = true, UseOverlapLayer = true, Error = msg };
		LSShowDialog.ShowErrorDialog(Localization.instance.Get("CommonErrorDialogTitle"), Localization.instance.Get("CommonErrorDialogMessage"), options);
		// Any load failure closes the whole dialog after the error dialog is shown.
		Close ();
	}

	public void ChangeButtonSprite(DialogButtons button)
	{
		if (button == DialogButtons.goFriend){
			goFriendButtonSprite.spriteName = BUTTON_ON_SPRITE_NAME;
			inviteButtonSprite.spriteName = BUTTON_SPRITE_NAME;
		}
		else{
			goFriendButtonSprite.spriteName = BUTTON_SPRITE_NAME;
			inviteButtonSprite.spriteName = BUTTON_ON_SPRITE_NAME;
		}
	}

	public override void Close ()
	{
		base.Close ();
	}
}
