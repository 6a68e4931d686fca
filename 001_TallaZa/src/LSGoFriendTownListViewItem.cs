//================================================================================
// 
// ゲータウン表示リストアイテム
//
//================================================================================

using UnityEngine;


//--------------------------------------------------
/// <summary>
/// ゲータウン招待リストアイテム(招待用)
/// </summary>
//--------------------------------------------------
public class LSGoFriendTownListViewItem : FriendListViewItemBase
{
    // 確認ダイアログメッセージ
    string confirmDialogTitle;
    string confirmDialogMessage;

    #region OVERRIDE_METHOD

    //--------------------------------------------------
    /// <summary>
    /// オーバーライド：Awake
    /// </summary>
    //--------------------------------------------------
    protected override void Awake()
    {
        base.Awake();
        // メッセージ表示を読み込み
        this.confirmDialogTitle = Localization.instance.Get( "Common_Odekake" ); // 「お出かけ」
        // ButtonSend_Tap uses this message as a string.Format pattern, with the displayed name as
        // argument {0}.
        this.confirmDialogMessage = Localization.instance.Get( "FriendNoYaneura_AsobiNiIkuyo" );    // "[name]の家に遊びに行こうよ!!"
    }

    //--------------------------------------------------
    /// <summary>
    /// オーバーライド：ApplySettings
    /// </summary>
    //--------------------------------------------------
    public override void ApplySettings()
    {
        base.ApplySettings();
        // When no friend data is set nothing changes, so heartIcon keeps its previous state.
        var friend = this.FriendPlayerData;
        if( friend != null )
        {
            // 自分の場合はつがい度のアイコンを消しておく
            if( friend.playerId == LSGameManager.GameContext.Player.Id )
            {
                heartIcon.SetActive( false );
            }
            else
            {
                // For other players, the heart icon shows only while the help manager reports this
                // friend can be helped.
                bool isActiveIcon = SE9Singleton<LSFriendHelpManager>.Instance.CanHelpFriend( friend.playerId );
                heartIcon.SetActive( isActiveIcon );
            }
        }
    }

    #endregion

    #region CALLBACK

    //--------------------------------------------------
    /// <summary>
    /// イベント:お手紙ボタンタップ
    /// </summary>
    //--------------------------------------------------
    private void ButtonSend_Tap( GameObject sender )
    {
        // The name comes from the label as displayed, not from the friend data.
        string displayName = this.userNameLabel.Text;
        LSConfirmDialogOverlap window = SE9UIManager.CreateWindow<LSConfirmDialogOverlap>( string.Empty, true );
        window.SetTitle( confirmDialogTitle );
        window.SetMessage( string.Format( confirmDialogMessage, displayName ) );
        // Leaving for the friend's town happens only through the dialog's OK callback.
        window.OnOkClick = GoFriendTown;
        SE9UIManager.ShowWindow( window, false, true );
    }

    private void GoFriendTown( GameObject go )
    {
        // All windows and list views are dismissed before the scene switches to the friend's town,
        // chosen by player id.
        SE9UIManager.DismissAllWindow( true );
        SE9UIManager.DismissAllListView();
        LSGameManager.Instance.ChangeFriendScene( FriendPlayerData.playerId );
    }

    #endregion
}
