/*
 * Represents one successful friend invitation, identified by InviteId and addressed by member
 * number, and offers the marble count from the balance settings. IsValid rejects the entry while a
 * retriable completion action for the same invite is queued. ReceiveExecute passes the entry to
 * LSMessageController.ReceiveInviteSuccess.
 */
using System;
using System.Linq;

public class InviteSuccessesContainer : ILSMessage
{
    public InviteSuccessesContainer()
    {
    }

    public int InviteId { get; set; }
    public DateTime SuccessDateTime { get; set; }
    public string HspMemberNo { get; set; }

    public bool CanReceiveWithOthers { get { return false; } }

    public bool HasHspMemberNo { get { return true; } }

    public bool IsValid( TallaZa.Data.GameContext context )
    {
        // For example, a queued LSCompleteInviteSuccessAction with InviteSuccessId 3 makes the
        // entry with InviteId 3 invalid and leaves other ids valid.
        if ( context.RetriableRequestActions
                    .OfType<LSCompleteInviteSuccessAction>()
                    .Any( x => x.InviteSuccessId == this.InviteId ) )
        {
            return false;
        }

        return true;
    }

    public bool HasPlayerId { get { return false; } }

    public string GetHspMemberNo()
    {
        return this.HspMemberNo;
    }

    public int GetPlayerId()
    {
        throw new NotSupportedException();
    }

    public int GetItemId()
    {
        return 0;
    }

    public DateTime GetRequestedTime()
    {
        return SuccessDateTime;
    }

    public string GetMessagePhraze( LSFriendProfile lineFriendContainer )
    {
        // The friend's name comes from the friend cache by member number, with the localized
        // unknown-player text as fallback. The profile argument is not used.
        var friendName = LSFriendManager.Instance.GetFriendNameFromCacheByHspMemberNo(
                                HspMemberNo, Localization.instance.Get( "Common_UnknownPlayer" ) );
        return string.Format( Localization.instance.Get( "FriendInvitation_GameStart" ), friendName );
    }

    public string GetConfirmMessage( LSFriendProfile lineFriendContainer )
    {
        var marbleCount = LSGameManager.GameContext.BalanceSettings.MarbleOfInvited;
        return string.Format( Localization.instance.Get( "FriendInvitation_MarbleUketoru" ), marbleCount );
    }

    public void SetMessageImage( UISprite uiSprite )
    {
        uiSprite.spriteName = "marble";
        uiSprite.gameObject.SetActive( true );
    }

    public bool IsReceive()
    {
        return true;
    }

    public bool ReceiveExecute()
    {
        //Item受け取りに追加
        LSMessageController.Instance.ReceiveInviteSuccess( this );
        return true;
    }

    public void ShowMessageDialog( UnityEngine.GameObject obj, LSFriendProfile lineFriendContainer )
    {
    }

    public void ShowCancelMessageDialog( UnityEngine.GameObject obj, LSFriendProfile lineFriendContainer )
    {
    }
}
