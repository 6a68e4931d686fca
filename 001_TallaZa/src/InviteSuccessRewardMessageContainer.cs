/*
 * Presents one InviteSuccessReward record as a message-box entry. Its text, confirmation text and
 * icon are chosen by casting the record's InviteType to InviteRewardType. Normal entries offer the
 * marble count from the balance settings, Campaign entries offer coins and an item described by
 * the campaign fields, and Invited entries offer hearts. The entry is addressed by member number,
 * not player id, so GetPlayerId throws, and ReceiveExecute passes the entry to
 * LSMessageController.GetInviteReward. An InviteType outside the three cases yields empty texts
 * and leaves the icon untouched.
 */
using System;
using System.Text;
using TallaZa.Data;

/// <summary>
/// Invite data for canpaign
/// </summary>
public class InviteSuccessRewardMessageContainer : ILSMessage
{
    public string hspMemberNo;
    public InviteSuccessReward inviteRewardData;

    /// <summary>
    /// Initializes a new instance of the <see cref="InviteSuccessRewardMessageContainer"/> class.
    /// </summary>
    /// <param name="item">Invite reward data.</param>
    public InviteSuccessRewardMessageContainer( InviteSuccessReward item )
    {
        this.inviteRewardData = item;
    }

    /// <summary>
    /// 複数でも受け取れるかどうか
    /// </summary>
    public bool CanReceiveWithOthers { get { return false; } }

    /// <summary>
    /// Hsp会員Noがあるかどうか
    /// </summary>
    public bool HasHspMemberNo
    {
        get
        {
            return true;
        }
    }

    public bool HasPlayerId
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// Always true; no queued retriable action is checked here, unlike the compensation and
    /// invite-success entries.
    /// </summary>
    public bool IsValid( GameContext context )
    {
        return true;
    }

    /// <summary>
    /// Hsp会員Noで取得
    /// </summary>
    /// <returns>会員番号</returns>
    public string GetHspMemberNo()
    {
        // Reads the record's member number, not the public hspMemberNo field.
        return this.inviteRewardData.HspMemberNo;
    }

    /// <summary>
    /// ユーザIDで取得
    /// </summary>
    /// <returns>ユーザID</returns>
    public int GetPlayerId()
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// アイテムIDを取得
    /// </summary>
    /// <returns>アイテムID</returns>
    public int GetItemId()
    {
        return this.inviteRewardData.CampaignItemId;
    }

    public DateTime GetRequestedTime()
    {
        // A record with no Created value reports DateTime.MinValue, the earliest possible time.
        return this.inviteRewardData.Created ?? DateTime.MinValue;
    }

    /// <summary>
    /// メッセージの文言
    /// </summary>
    /// <returns>メッセージの文言</returns>
    public string GetMessagePhraze( LSFriendProfile lineFriendContainer )
    {
        // The profile's display name, requested with 16, or the literal unknown when no profile is
        // given, fills {0} of the Normal and Invited templates. The Campaign template takes the
        // campaign count instead.
        var friendName = lineFriendContainer != null ? lineFriendContainer.GetDisplayName( 16 ) : "unknown";
        var message = string.Empty;

        switch ( (InviteRewardType)this.inviteRewardData.InviteType )
        {
            case InviteRewardType.Normal:
                {
                    // 友達紹介
                    message = string.Format( Localization.instance.Get( "FriendInvitation_GameStart" ), friendName );
                    break;
                }
            case InviteRewardType.Campaign:
                {
                    // キャンペーン
                    message = string.Format( Localization.instance.Get( "FriendInvitation_SpecialBonusUketorou" ), this.inviteRewardData.CampaignNumberOfCampaign );
                    break;
                }
            case InviteRewardType.Invited:
                {
                    // ハート
                    message = string.Format( Localization.instance.Get( "FriendInvitation_HeartKuretayo" ), friendName );
                    break;
                }
        }

        // Stays empty when InviteType matches no case.
        return message;
    }

    /// <summary>
    /// 受け取り確認メッセージ
    /// </summary>
    /// <returns>受け取り確認メッセージ</returns>
    public string GetConfirmMessage( LSFriendProfile lineFriendContainer )
    {
        // message collects the whole text. extraMessage gathers the optional coin and item parts
        // of a Campaign entry before they go into the closing template.
        var message = new StringBuilder();
        var extraMessage = new StringBuilder();

        switch ( (InviteRewardType)this.inviteRewardData.InviteType )
        {
            case InviteRewardType.Normal:
                {
                    // 友達紹介
                    var marbleCount = LSGameManager.GameContext.BalanceSettings.MarbleOfInvited;
                    message.AppendFormat( Localization.instance.Get( "FriendInvitation_MarbleUketoru" ), marbleCount );
                    break;
                }
            case InviteRewardType.Campaign:
                {
                    // キャンペーン
                    message.AppendFormat( Localization.instance.Get( "FriendInvitation_SyoutaiSeikouPresent" ), this.inviteRewardData.CampaignNumberOfCampaign );
                    // The coin part appears only for a positive coin count; zero or a negative
                    // count leaves it out.
                    if ( 0 < this.inviteRewardData.CampaignCoin )
                    {
                        extraMessage.AppendFormat( Localization.instance.Get( "FriendInvitation_Coin" ), this.inviteRewardData.CampaignCoin );
                    }

                    // The item part requires the campaign item to exist in the item master. It
                    // uses CampaignNumberOfCampaign as its count, the same value shown in the
                    // opening line.
                    var item = LSGameManager.GameContext.Items.Get( this.GetItemId() );
                    if ( item != null )
                    {
                        extraMessage.AppendFormat( Localization.instance.Get( "FriendInvitation_Ko" ),
                            item.Name,
                            this.inviteRewardData.CampaignNumberOfCampaign );
                    }

                    // extraMessage is formatted into {0} through its string form. For example, 100
                    // coins and a found item give the opening line followed by the closing
                    // template holding both parts; with neither, the closing template has nothing
                    // in {0}.
                    message.AppendFormat( Localization.instance.Get( "FriendInvitation_Uketorimasuka" ), extraMessage );
                    break;
                }
            case InviteRewardType.Invited:
                {
                    // ハート
                    message.AppendFormat( Localization.instance.Get( "FriendInvitation_HeartUketorimasuka" ), this.inviteRewardData.HeartOfInvited );
                    break;
                }
        }

        return message.ToString();
    }


    /// <summary>
    /// メッセージのボタン画像情報
    /// </summary>
    /// <param name="uiSprite">画像情報</param>
    public void SetMessageImage( UISprite uiSprite )
    {
        // Normal and Invited always show a fixed sprite. Campaign shows the coin sprite when coins
        // are positive; otherwise it shows the campaign item's own atlas and sprite, and hides the
        // icon when no item matches.
        switch ( (InviteRewardType)this.inviteRewardData.InviteType )
        {
            case InviteRewardType.Normal:
                {
                    // 友達紹介
                    uiSprite.spriteName = "marble";
                    uiSprite.gameObject.SetActive( true );
                    break;
                }
            case InviteRewardType.Campaign:
                {
                    // キャンペーン
                    if ( 0 < this.inviteRewardData.CampaignCoin )
                    {
                        uiSprite.spriteName = "coin";
                        uiSprite.gameObject.SetActive( true );
                    }
                    else
                    {
                        var item = LSGameManager.GameContext.Items.Get( this.GetItemId() );

                        var isFindItem = item != null;
                        if ( isFindItem )
                        {
                            uiSprite.atlas = item.Sprite.Atlas;
                            uiSprite.spriteName = item.Sprite.Name;
                        }

                        uiSprite.gameObject.SetActive( isFindItem );
                    }

                    break;
                }
            case InviteRewardType.Invited:
                {
                    // ハート
                    uiSprite.spriteName = "heart";
                    uiSprite.gameObject.SetActive( true );
                    break;
                }
        }
    }

    /// <summary>
    /// アイテムを受け取ることができるか.
    /// </summary>
    public bool IsReceive()
    {
        return true;
    }

    /// <summary>
    /// アイテム受け取り実行.
    /// </summary>
    public bool ReceiveExecute()
    {
        // Returns true whatever GetInviteReward does.
        LSMessageController.Instance.GetInviteReward( this );
        return true;
    }

    public void ShowMessageDialog( UnityEngine.GameObject obj, LSFriendProfile lineFriendContainer )
    {
    }

    public void ShowCancelMessageDialog( UnityEngine.GameObject obj, LSFriendProfile lineFriendContainer = null )
    {
    }
}
