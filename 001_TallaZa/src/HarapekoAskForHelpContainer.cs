/*
 * Represents a request for help sent by a friend, identified by PlayerId, and finds the sender
 * through the friend manager's cache. The entry cannot be received: IsReceive is false and
 * GetItemId is 0. Its text is a localized help message naming the friend. IsValid depends on the
 * friend cache being loaded, so friend data has to be loaded before validation.
 */
using System;
using Debug = UnityEngine.Debug;

/// <summary>
/// ハラペコおたすけ募集データ
/// </summary>
public class HarapekoAskForHelpContainer: ILSMessage
{
    public LSFriend SenderFriend
    {
        get
        {
            var fm = LSFriendManager.Instance;
            // Looking up the sender without a loaded cache throws as a usage error, and IsValid
            // turns that error into false.
            if (!fm.Cached)
            {
                throw new InvalidOperationException("Friend data must be loaded before get sender friend.");
            }

            return fm.FindByPlayerIdFromCache(this.PlayerId, false);
        }
    }

    public int PlayerId { get; set; }
    public int PlayerHarapekoId { get; set; }
    public int MasterHarapekoId { get; set; }
    public string HspMemberNo { get; set; }
    public DateTime RequestedTime { get; set; }

    public bool CanReceiveWithOthers { get { return false; } }

    public bool HasHspMemberNo { get { return false; } }

    public bool HasPlayerId { get { return true; } }

    /// <summary>
    /// Reading SenderFriend is what performs the check. Only the InvalidOperationException from an
    /// unloaded cache gives false. A sender missing from a loaded cache still gives true, and other
    /// exceptions propagate.
    /// </summary>
    public bool IsValid( TallaZa.Data.GameContext context )
    {
        try
        {
            Debug.Log( "SenderFriend = " + this.SenderFriend );
            return true;
        }
        catch (InvalidOperationException ex)
        {
            Debug.LogWarning( ex );
            return false;
        }
    }

    public string GetHspMemberNo()
    {
        throw new NotSupportedException();
    }

    public int GetPlayerId()
    {
        return this.PlayerId;
    }

    public int GetItemId()
    {
        return 0;
    }

    public DateTime GetRequestedTime()
    {
        return this.RequestedTime;
    }

    public string GetMessagePhraze( LSFriendProfile lineFriendContainer )
    {
        // Without a profile, the {0} slot of the localized template is filled with an empty
        // string.
        var friendName = lineFriendContainer != null ? lineFriendContainer.GetDisplayName( 18 ) : string.Empty;
        return string.Format( Localization.instance.Get( "LINE_PekotaHelpMessage" ), friendName );
    }

    public string GetConfirmMessage( LSFriendProfile lineFriendContainer )
    {
        return string.Empty;
    }

    public void SetMessageImage( UISprite uiSprite )
    {
        uiSprite.spriteName = "pekota_icon";
        uiSprite.gameObject.SetActive( true );
    }

    public bool IsReceive()
    {
        return false;
    }

    public bool ReceiveExecute()
    {
        return true;
    }

    public void ShowMessageDialog( UnityEngine.GameObject obj, LSFriendProfile lineFriendContainer )
    {
    }

    public void ShowCancelMessageDialog( UnityEngine.GameObject obj, LSFriendProfile lineFriendContainer )
    {
    }
}
