/*
 * Shows a Harapeko's feeding history as a scrollable list, together with the items it still wants
 * and how many of each remain. OnShow builds the list and fills the want slots before the base
 * show runs, so SetPlayerHarapeko must be called before Show. OK closes this dialog and opens the
 * main LSHarapekoDialog in its default state.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;

public class LSHarapekoHistoryDialog : SE9UIDialog 
{

	public PlayerHarapekoModelData PlayerHarapeko { get; set; }

	public const string SETTINGS_KEY_HARAPEKO_HISTORY_FRIEND_DATA = "HARAPEKO_HISTORY_FRIEND_DATA";

	public const string SETTINGS_KEY_HARAPEKO_HISTORY_DATA = "HARAPEKO_HISTORY_DATA";
	
	public UnityEngine.Transform topLeft;
	public UnityEngine.Transform bottomRight;
    public LSUILabel titleLabel;
    public HarapekoHistoryItem[] dialogItems;
    public GameObject noListDisplayLabel;

    private PlayerItem targetPlayerItem;

	private LSHarapekoHistoryListView listView;

	protected override IEnumerator OnShow()
	{
		ShowHistoryList();
        SetDialog();

		yield return StartCoroutine (base.OnShow ());
	}

    public void SetPlayerHarapeko(PlayerHarapekoModelData harapekoData)
    {
        PlayerHarapeko = harapekoData;
    }

	void SetDialog()
	{
        // Every slot is hidden first, so slots beyond the current want count stay hidden. One slot
        // is then filled per want item in order, so dialogItems needs at least as many entries as
        // WantItems.
        ResetItems();

        titleLabel.text = string.Format(Localization.instance.Get("PekotaHistory_OnakaNoNaka"), PlayerHarapeko.Name);

        var index = 0;
        foreach (HarapekoData.FeedItem feedDataItem in PlayerHarapeko.WantItems)
        {
            var dialogItem = dialogItems[index];
            dialogItem.gameObject.SetActive(true);

            dialogItem.itemName.text = feedDataItem.Item.Name;
			var remainningQuantity = PlayerHarapeko.GetRemainingRequiredItemsQuantity(feedDataItem);
			string requierdLabelText = string.Empty;
			// A remaining quantity of 0 shows "OK♪" instead of "0"; any other count, such as 4,
			// shows as "4".
			if(remainningQuantity!=0){
				requierdLabelText = remainningQuantity.ToString ();
			}else {
				requierdLabelText = "OK♪";	
			}
            dialogItem.requiredLabel.text = requierdLabelText;
            var itemSprite = feedDataItem.Item.Sprite;
            dialogItem.itemImage.atlas = itemSprite.Atlas;
            dialogItem.itemImage.spriteName = itemSprite.Name;
            SE9UnityTools.AdjustSpriteSize(dialogItems[index].itemImage, HarapekoDialogConstant.spriteImageMaxSize);

            index++;
        }
	}

    void ResetItems()
    {
        foreach (var dialogItem in dialogItems)
        {
            dialogItem.gameObject.SetActive(false);
        }
    }

	void ShowHistoryList()
	{
		// This method runs synchronously and dismisses the animation at its end, so the animation
		// stays up only while the list is built.
		var loadingAnimation = LoadingAnimationManager.Instance.ShowLoadingAnimation(LoadingAnimationType.ModalLewis, LoadingAnimationOption.UseTips);
		loadingAnimation.ContentsType = LoadingAnimationContentsType.VisitingFriend;

		listView = SE9UIManager.CreateListView<LSHarapekoHistoryListView>();
		listView.LoadListViewItem ("LSHarapekoHistoryListViewItem");

        if (PlayerHarapeko.FeedHistories != null)
        {
            var friendMan = SE9Singleton<LSFriendManager>.Instance;
            // Entries are added newest first by FedAt. The player's own feeds use the profile's
            // generated friend data. Other feeders are looked up only when the friend cache is
            // filled; otherwise the entry gets a null friend.
            foreach (PlayerHarapekoFeedHistory feedHistory in PlayerHarapeko.FeedHistories.OrderByDescending(f => f.FedAt))
            {
                if (feedHistory.FeederPlayerId != LSGameManager.GameContext.Player.Id)
                {
                    LSFriend friend = null;
                    if (friendMan.Cached)
                    {
                        friend = friendMan.FindByPlayerIdFromCache(feedHistory.FeederPlayerId, true);
                    }
                    listView.AddItem(feedHistory, friend);
                }
                else {
                    listView.AddItem(feedHistory, SE9Singleton<LSMyProfileController>.Instance.MyGeneratedFriendData);
                }
                
            }
        }

        // The empty-list label shows both when there is no collection and when it has no entries.
        if (PlayerHarapeko.FeedHistories == null || PlayerHarapeko.FeedHistories.Count() == 0)
        {
            noListDisplayLabel.SetActive(true);
        }
        else {
            noListDisplayLabel.SetActive(false);
        }

        listView.TopLeft = topLeft;
        listView.BottomRight = bottomRight;
        listView.ParentWindow = this;
        // The bounds and parent are set before the view is registered as the relational list view,
        // which ShowRelational then displays.
        relationalListView = listView;

        ShowRelational();

		loadingAnimation.Dismiss();
	}

    void OnOkClick()
    {
        Close();
        LSHarapekoDialog dialog = SE9UIManager.CreateWindow<LSHarapekoDialog>(string.Empty, true);
        dialog.PlayerHarapeko = PlayerHarapeko;
        dialog.ResetDialog();
        dialog.SetDialog(LSHarapekoDialog.HarapekoDialogType.Default);
        dialog.Show(false);
    }

	public override void Close()
	{
		base.Close();
	}
}
