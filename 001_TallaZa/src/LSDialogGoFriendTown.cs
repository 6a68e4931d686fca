/*
 * Opens a list of friends' towns, ordered by street ranking. OnShow starts loading the list,
 * requests account mapping, and shows a one-time nickname notice to non-guest players.
 * ShowFriendList chains the friend load and the ranking load, then fills a mini list view and
 * attaches it to the dialog. Any load failure dismisses the waiting animation, shows an error
 * dialog and closes this one.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

public class LSDialogGoFriendTown : SE9UIDialog {
    public Transform topLeft;
    public Transform bottomRight;
    
    private PlayerItem targetPlayerItem;
    private LSFriendListMiniListView listView;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override IEnumerator OnShow()
    {
        ShowFriendList();
        LSHSPManager hspManager = LSHSPManager.Instance;
        hspManager.RequestMappingToLineAccount();

        // The notice is shown only to non-guest players. The flag stored in OtherStatus keeps it
        // from appearing on later openings.
        if (!hspManager.LoggedInAsGuest)
        {
            OtherStatus otherStatusItem = LSGameManager.GameContext.Street.OtherStatus;
            if (!otherStatusItem.GoFriendDialogWasAlreadyOpened)
            {
                LSDialogNoticeFriendNicknameAtFirst.ShowOverlapDialog();
                otherStatusItem.GoFriendDialogWasAlreadyOpened = true;
            }
        }
        yield return StartCoroutine(base.OnShow());
    }

    private void ShowFriendList()
    {
        LoadingAnimationMetaData loadingAnim = LoadingAnimationManager.Instance.ShowWaitingAnimation();
        listView = SE9UIManager.CreateListView<LSFriendListMiniListView>();
        listView.LoadListViewItem("LSGoFriendTownListViewItem");

        var friendManager = LSFriendManager.Instance;
        var rankingManager = LSRankingManager.Instance;
        var option = LSFriendManager.CacheRefreshOptions.RefreshFriendGameData;
        var filter = LSFriendManager.FriendFilterType.OnlyGamePlayers;
        var fhm = LSFriendHelpManager.Instance;

        // すべてのフレンドのゲームデータをロードした後、各ストリートのランキング値をロードします.
        friendManager.LoadAllFromCacheOrServer(true, filter, option)
            .ThenPromise(friends => rankingManager.LoadRankingScore(false, friends))
            .Callback((succeeded, rankingScoreDic, error) =>
            {
                // On failure the loading animation is dismissed before OnLoadingError, which also
                // closes this dialog.
                if (!succeeded)
                {
                    loadingAnim.Dismiss();
                    OnLoadingError(error.ToString());
                    return;
                }

                // ストリートランキング値順にソートされたフレンドリストに従って、フレンドタウンリストを表示します.
                var sortedFriendList = fhm.SortFriends(rankingScoreDic).ToList();
                foreach (LSFriend friend in sortedFriendList)
                {
                    // Each list item is a Hashtable holding the friend under FRIEND_PLAYER_DATA
                    // and friend.LineProfile under LINE_DATA.
                    var itemData = new Hashtable();
                    itemData.Add("FRIEND_PLAYER_DATA", friend);
                    itemData.Add("LINE_DATA", friend.LineProfile);
                    listView.AddItem(itemData);
                }
                // The bounds are assigned and the list is stored as relationalListView before
                // ShowRelational is called.
                listView.TopLeft = topLeft;
                listView.BottomRight = bottomRight;
                this.relationalListView = listView;
                this.ShowRelational();

                loadingAnim.Dismiss();
            });
    }

    private void OnLoadingError(string msg)
    {
        // The load completes asynchronously, so the dialog may already be destroyed by the time
        // this runs. In that case nothing is logged or shown.
        if (SE9UnityTools.IsDestroyed(this)) return;

        string logMsg = "GetLineFriendsWithPlayGames() failed.. " + msg;
        SE9Logger.LogError(logMsg);

        var options = new LSShowDialog.DialogOptions();
        options.UseHelpButton = true;
        options.UseOverlapLayer = true;
        options.Error = msg;
        LSShowDialog.ShowErrorDialog(Localization.instance.Get("CommonErrorDialogTitle"),
        Localization.instance.Get("CommonErrorDialogMessage"), options);

        this.Close();
    }

    public override void Close()
    {
        base.Close();
    }
}
