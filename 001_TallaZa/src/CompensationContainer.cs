/*
 * Wraps one Compensation record as a message-box entry behind ILSMessage, reading its id, item id,
 * title and content directly from that record. IsValid rejects the entry while a retriable
 * completion action for the same compensation id is queued in the game context. SetMessageImage
 * picks an icon from the item id, and ReceiveExecute hands the entry to LSMessageController. The
 * entry has neither a member number nor a player id, so both Has flags are false and both matching
 * getters throw; callers must check the flags first.
 */
using System;
using System.Linq;

/// <summary>
/// Compensation data for user.
/// </summary>
public class CompensationContainer : ILSMessage
{
    public bool responseResult;
    public Compensation compensationItem;

    /// <summary>
    /// Initializes a new instance of the <see cref="CompensationContainer"/> class.
    /// </summary>
    /// <param name="_compensationItem">Compensation data.</param>
    public CompensationContainer( Compensation _compensationItem )
    {
        // The record is stored as given. Every getter below dereferences it, so a null record
        // shows up as a NullReferenceException on first use, not here.
        this.compensationItem = _compensationItem;
    }

    public bool CanReceiveWithOthers { get { return false; } }

    public bool HasHspMemberNo
    {
        get
        {
            return false;
        }
    }

    public bool HasPlayerId
    {
        get
        {
            return false;
        }
    }

    public int CompensationId
    {
        get
        {
            return this.compensationItem.Id;
        }
    }

    /// <summary>
    /// Scans every queued retriable action of type LSCompleteCompensationAction. For example, with
    /// one queued for compensation 42, an entry whose Id is 42 returns false and any other id
    /// returns true.
    /// </summary>
    public bool IsValid( TallaZa.Data.GameContext context )
    {
        if ( context.RetriableRequestActions
                    .OfType<LSCompleteCompensationAction>()
                    .Any( x => x.CompensationId == this.CompensationId ) )
        {
            return false;
        }

        return true;
    }

    public string GetHspMemberNo()
    {
        throw new NotSupportedException();
    }

    public int GetPlayerId()
    {
        throw new NotSupportedException();
    }

    public int GetItemId()
    {
        return this.compensationItem.ItemId;
    }

    /// <summary>
    /// This is the largest DateTime, so in any comparison by requested time this entry comes after
    /// every real timestamp.
    /// </summary>
    public DateTime GetRequestedTime()
    {
        return DateTime.MaxValue;
    }

    public string GetMessagePhraze( LSFriendProfile lineFriendContainer )
    {
        return this.compensationItem.Title;
    }

    public string GetConfirmMessage( LSFriendProfile lineFriendContainer )
    {
        return this.compensationItem.Content;
    }

    public void SetMessageImage( UISprite uiSprite )
    {
        // The four fixed cases set only a sprite name, so they keep the sprite's current atlas and
        // active state. Any other item id is looked up in the item master, which sets atlas and
        // name together and hides the sprite when no item matches.
        items_id itemId = (items_id)compensationItem.ItemId;

        switch ( itemId )
        {
            case items_id.item_coin:
                {
                    uiSprite.spriteName = "coin";
                    break;
                }
            case items_id.item_marble:
                {
                    uiSprite.spriteName = "marble";
                    break;
                }
            case items_id.item_heart:
                {
                    uiSprite.spriteName = "heart";
                    break;
                }
            case items_id.item_trading_card:
                {
                    uiSprite.spriteName = "btn_larrycard_1";
                    break;
                }
            default:
                {
                    Item item = LSGameManager.GameContext.Items.Get( this.GetItemId() );
                    var isFindItem = item != null;
                    if ( isFindItem )
                    {
                        uiSprite.atlas = item.Sprite.Atlas;
                        uiSprite.spriteName = item.Sprite.Name;
                    }

                    uiSprite.gameObject.SetActive( isFindItem );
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
        // Returns true whatever ReceiveCompensation does.
        LSMessageController.Instance.ReceiveCompensation( this );
        return true;
    }

    public void ShowMessageDialog( UnityEngine.GameObject obj, LSFriendProfile lineFriendContainer )
    {
    }

    public void ShowCancelMessageDialog( UnityEngine.GameObject obj, LSFriendProfile lineFriendContainer = null )
    {
    }
}
