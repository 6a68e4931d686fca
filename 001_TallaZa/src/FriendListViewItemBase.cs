/*
 * Fills one list row with a friend's data read from the item's Settings: the name, the profile
 * image, the harapeko icon, the lucky-friend icon and background, with rank and score also
 * available to subclasses. ApplySettings rebuilds the row each time its settings change. The
 * profile image is only requested once the row has first come into view, which OnItemCameIntoView
 * records in onceCameIntoView; after that, later ApplySettings calls load it directly. A friend
 * whose playerId is 2 skips the normal path: it gets a fixed name and image when useNpcUser is
 * set, and is removed from the list otherwise.
 */
using UnityEngine;

/// <summary>
/// リストビューアイテムの表示項目として友達情報を表示するためのもの
/// </summary>
public class FriendListViewItemBase : SE9UIListViewItem {

    /// <summary>
    /// リストビュー内の順位を設定値に保存するためのキー
    /// </summary>
    public const string SETTINGS_KEY_RANK = "RANK";
    /// <summary>
    /// スコアを設定値に保存するためのキー
    /// </summary>
    public const string SETTINGS_KEY_SCORE = "SCORE";
    /// <summary>
    /// 友だち情報を設定値に保存するためのキー
    /// </summary>
    public const string SETTINGS_KEY_LINE_DATA = "LINE_DATA";
    /// <summary>
    /// LSFriendを設定値に保存するためのキー
    /// </summary>
    public const string SETTINGS_KEY_FRIEND_PLAYER_DATA = "FRIEND_PLAYER_DATA";

    /// <summary>
    /// 通常時の背景色
    /// </summary>
    public const string LIST_VIEW_BACKGROUND = "background_darkblue_line_orange";

    /// <summary>
    /// きぼう友だちの通常時の背景色
    /// </summary>
    public const string LUCKY_FRIEND_LIST_VIEW_BACKGROUND = "background_red_line_pink";

    public UISysFontLabel userNameLabel;
    public UITexture userImageTexture;
    public GameObject heartIcon;
    /// <summary>
    /// ハラペコメールのアイコン
    /// </summary>
    public GameObject harapekoIcon;
    public bool useNpcUser;
    public GameObject loadingAnimation;
    /// <summary>
    /// きぼう友だちのアイコン
    /// </summary>
    public GameObject luckyFriendIcon;
    /// <summary>
    /// リストビュー背景
    /// </summary>
    public UISprite listViewBackground;

    /// <summary>
    /// Set the first time the row is in view, or directly in the playerId 2 branch. It gates
    /// LoadProfileImage, so rows that never scroll into view never request an image.
    /// </summary>
    protected bool onceCameIntoView = false;

    /// <summary>
    /// Passed to GetDisplayName as the length limit for the shown name.
    /// </summary>
    private int maxUserNameLength = 16;

    // -----------
    // Property
    // -----------
    /// <summary>
    /// 表示する友だち情報
    /// </summary>
    public LSFriendProfile LineFriend {
        get {
            // A missing key and a stored null both give null; any other value is cast, so a value
            // of another type throws InvalidCastException.
            var data = Settings.ContainsKey(SETTINGS_KEY_LINE_DATA) ? Settings[SETTINGS_KEY_LINE_DATA] : null;
            
            return (data == null) ? null : (LSFriendProfile)data;
        }
    }
    /// <summary>
    /// 表示するLSFriend
    /// </summary>
    public LSFriend FriendPlayerData {
        get {
            // Null Settings gives null; otherwise a null stored value gives null and anything else
            // is cast to LSFriend.
            if (Settings == null)
                return null;

            var data = Settings[SETTINGS_KEY_FRIEND_PLAYER_DATA];
            return data == null ? null : (LSFriend)data;
        }
    }
    
    /// <summary>
    /// ゲームアイテムのリストビュー内順位
    /// </summary>
    protected int Rank {
        get {
            var data = Settings[SETTINGS_KEY_RANK];
            
            // A null stored rank reads as 0; a non-int value fails the unboxing cast.
            return (data == null) ? 0 : (int)data;
        }
    }
    
    /// <summary>
    /// スコア
    /// </summary>
    protected int Score {
        get {
            var data = Settings[SETTINGS_KEY_SCORE];
            
            return (data == null) ? 0 : (int)data;
        }
    }

    // ----------
    // Method
    // ----------
    /// <summary>
    /// 設定値の各パラメータで、このリストビューアイテムのUIを再構築します。
    /// </summary>
    public override void ApplySettings() {

        var playerData = FriendPlayerData;
        
        // The harapeko icon is only touched when friend data exists, so without data it keeps
        // whatever state it already had.
        if (harapekoIcon != null && playerData != null) {
            harapekoIcon.SetActive(playerData.askedForHarapekoHelpToMe);
        }
        

        if (luckyFriendIcon != null) {
            // Hidden when there is no friend data.
            luckyFriendIcon.SetActive(playerData != null && playerData.isLuckyFriend);
        }

        if (listViewBackground != null) {
            // Without friend data the normal background is used.
            if (playerData != null && playerData.isLuckyFriend) {
                listViewBackground.spriteName = LUCKY_FRIEND_LIST_VIEW_BACKGROUND;
            } else {
                listViewBackground.spriteName = LIST_VIEW_BACKGROUND;
            }
        }
        

        // A friend with playerId 2 gets no profile name and no image load; both sub-branches
        // return early.
        if (playerData != null && playerData.playerId == 2) {
            if (useNpcUser) {
                userNameLabel.Text = Localization.instance.Get("Common_Nonpu");
                userImageTexture.mainTexture = Resources.Load("Texture/NoPhotoIcon") as Texture2D;
                // Marking the row as seen keeps OnItemCameIntoView from later calling
                // LoadProfileImage for this row.
                onceCameIntoView = true;
                loadingAnimation.SetActive(false);
            } else {
	            // Without useNpcUser the row removes itself from its list view, and the return
	            // below stops any further setup.
	            listView.DeleteItem(this);
			}
            return;
        }

        LSFriendProfile profile = LineFriend;
        
        if (userNameLabel != null) {
            if (profile != null) {
                // The name is shortened to maxUserNameLength by GetDisplayName; with no profile
                // the label is cleared.
                userNameLabel.Text = profile.GetDisplayName(maxUserNameLength);
            } else {
                userNameLabel.Text = string.Empty;
            }
        }
        
        // Rows that were already in view reload the image at once, since OnItemCameIntoView will
        // not fire for them again.
        // The spinner is turned on before the load call, and only while no image is set, so a
        // default image assigned synchronously there can turn it off again.
        loadingAnimation.SetActive(userImageTexture == null || userImageTexture.mainTexture == null);
        if (onceCameIntoView) {
            LoadProfileImage();
        }
    }
    
    /// <summary>
    /// アイテムがビュー内に初めて入ったイベントを処理します。
    /// </summary>
    protected override void OnItemCameIntoView () {
        // Only the first entry into view starts a load; later entries do nothing, even if that
        // first load set no image.
        if (!onceCameIntoView) {
            onceCameIntoView = true;

            // Settings can still be null if the row enters view before settings are applied. In
            // that case ApplySettings loads the image later, because onceCameIntoView is already
            // true.
            if (Settings != null) {
                LoadProfileImage();
            }
        }
    }
    
    /// <summary>
    /// プロフィール画像を読み込みます。
    /// </summary>
    protected virtual void LoadProfileImage () {
        // An image that is already assigned is kept, so repeated calls never reload it.
        if (Settings == null || userImageTexture == null || userImageTexture.mainTexture != null)
            return;
        
        LSFriendProfile user = LineFriend;
        
        if (user == null) {
            // プロフィール画像がない場合はデフォルトイメージを使用
            var texture = LSFriendProfile.GetDefaultProfileImage();
            if (userImageTexture != null) {
                userImageTexture.mainTexture = texture;
                
                loadingAnimation.SetActive(false);
            }
        } else {
            // The callback may run later. A null texture leaves both the image and the spinner
            // unchanged.
            user.GetProfileImage((texture) => {
                // 画像の設定
                if (texture != null && userImageTexture != null) {
                    userImageTexture.mainTexture = texture;
                    
                    loadingAnimation.SetActive(false);
                }
            });
        }
    }
}
