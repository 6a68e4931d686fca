/*
 * Describes a reward message from a harapeko, either the player's own or a friend's, keyed by
 * HarapekoId into the game context's harapeko data. The localized templates are read in field
 * initializers, so Localization.instance must be ready whenever an instance is constructed.
 * GetMessagePhraze chooses between the own and friend templates by comparing PlayerId with the
 * current player. Equals and GetHashCode make two containers for the same player harapeko compare
 * as one.
 */
using System;

/// <summary>
/// ハラペコリワードデータ
/// </summary>
public class HarapekoRewardMessageContainer: ILSMessage
{
    public string MESSAGE_BOX_MESSAGE_FROM_MY_PEKOTA = Localization.instance.Get("MessageBox_PekotaTitle");
    public string MESSAGE_BOX_MESSAGE_FROM_FRIEND_PEKOTA = Localization.instance.Get("MessageBox_PekotaMessage");
    public string CONFIRM_MESSAGE = Localization.instance.Get("MessageBox_Uketoruyo");
    public string UNKNOWN_FRIEND_NAME = Localization.instance.Get("Common_UnknownPlayer");
    private string COMMON_PECOTA_NAME = Localization.instance.Get("Common_Pekota");

    public int PlayerId { get; set; }
    public int HarapekoId { get; set; }
    public int PlayerHarapekoId { get; set; }
    public DateTime RequestedTime { get; set; }
    public HarapekoRewardType RewardType { get; set; }
    /// <summary>
    /// ハラペコから出てくるアイテム
    /// </summary>
    public Item RewardItem { get; set; }

    /// <summary>
    /// Looked up again on every access, so the result follows the current harapeko data. IsValid
    /// treats a null result as an unknown id.
    /// </summary>
    public HarapekoData Harapeko
    {
        get
        {
            return LSGameManager.GameContext.HarapekoData.Get( this.HarapekoId );
        }
    }

    /// <summary>
    /// 複数でも受け取れるかどうか
    /// </summary>
    public bool CanReceiveWithOthers { get { return false; } }

    /// <summary>
    /// Hsp会員Noがあるかどうか
    /// </summary>
    public bool HasHspMemberNo { get { return false; } }

    public bool IsValid( TallaZa.Data.GameContext context )
    {
        return this.Harapeko != null;
    }

    /// <summary>
    /// ユーザIDがあるかどうか
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance has user id; otherwise, <c>false</c>.
    /// </value>
    public bool HasPlayerId { get { return true; } }

    /// <summary>
    /// Hsp会員Noで取得
    /// </summary>
    /// <returns>会員番号</returns>
    public string GetHspMemberNo()
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// ユーザIDで取得
    /// </summary>
    /// <returns>ユーザID</returns>
    public int GetPlayerId()
    {
        return this.PlayerId;
    }

    /// <summary>
    /// アイテムIDを取得
    /// </summary>
    /// <returns>アイテムID</returns>
    public int GetItemId()
    {
        // Gives -1 when RewardItem is null, otherwise the item's Id.
        return this.RewardItem != null ? this.RewardItem.Id : -1;
    }

    public DateTime GetRequestedTime()
    {
        return this.RequestedTime;
    }

    /// <summary>
    /// メッセージの文言
    /// </summary>
    /// <returns>メッセージの文言</returns>
    public string GetMessagePhraze( LSFriendProfile lineFriendContainer )
    {
        // Uses the harapeko's own name when present. A missing harapeko or an empty name falls
        // back to the common localized name.
        var pekotaName = string.Empty;
        if ( this.Harapeko != null && !string.IsNullOrEmpty( this.Harapeko.Name ) )
        {
            pekotaName = this.Harapeko.Name;
        }
        else
        {
            pekotaName = COMMON_PECOTA_NAME;
        }

        // 自分のハラペコだったら
        if ( this.PlayerId == LSGameManager.GameContext.Player.Id)
        {
            // For the player's own harapeko, only the harapeko name fills {0}.
            return string.Format( MESSAGE_BOX_MESSAGE_FROM_MY_PEKOTA, pekotaName );
        }

        // For a friend's harapeko, the friend's display name fills {0} and the harapeko name fills
        // {1}. For example, a harapeko named Momo with no profile given yields the friend template
        // with the unknown-player text in {0} and Momo in {1}.
        string friendName = lineFriendContainer != null ? lineFriendContainer.GetDisplayName( 18 ) : UNKNOWN_FRIEND_NAME;

        return string.Format( MESSAGE_BOX_MESSAGE_FROM_FRIEND_PEKOTA, friendName, pekotaName );
    }
    
    /// <summary>
    /// 受け取り確認メッセージ
    /// </summary>
    /// <returns>受け取り確認メッセージ</returns>
    public string GetConfirmMessage( LSFriendProfile lineFriendContainer ) { return string.Empty; }

    /// <summary>
    /// メッセージのボタン画像情報
    /// </summary>
    /// <param name="uiSprite">画像情報</param>
    public void SetMessageImage( UISprite uiSprite ) {}

    /// <summary>
    /// アイテムを受け取ることができるか．
    /// </summary>
    /// <returns>受け取ることが可能かどうか</returns>
    public bool IsReceive() { return true; }

    /// <summary>
    /// アイテム受け取り実行
    /// </summary>
    /// <returns>受け取る処理</returns>
    public bool ReceiveExecute() { return true; }

    public void ShowMessageDialog( UnityEngine.GameObject obj, LSFriendProfile lineFriendContainer ) {}

    public void ShowCancelMessageDialog( UnityEngine.GameObject obj, LSFriendProfile lineFriendContainer ) {}

    /// <summary>
    /// Equality depends only on PlayerId and PlayerHarapekoId; HarapekoId, RewardType, RewardItem
    /// and RequestedTime are ignored. The exact type check means a subclass instance never compares
    /// equal.
    /// </summary>
    public override bool Equals(object obj)
    {
        if ( ReferenceEquals( null, obj ) ) return false;
        if ( ReferenceEquals( this, obj ) ) return true;
        if (obj.GetType() != typeof(HarapekoRewardMessageContainer)) return false;

        var other = (HarapekoRewardMessageContainer)obj;
        return PlayerId == other.PlayerId && PlayerHarapekoId == other.PlayerHarapekoId;
    }

    public override int GetHashCode()
    {
        // Built from the same two fields as Equals, so equal containers hash alike. Int32 hashes
        // are the values themselves, so PlayerId 5 and PlayerHarapekoId 9 give 5 ^ 9 = 12, and the
        // swapped pair gives 12 as well.
        return PlayerId.GetHashCode() ^ PlayerHarapekoId.GetHashCode();
    }
}
