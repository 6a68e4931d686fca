/*
 * Shows the popup image of one invitation event, looked up by id. The image changes only when the
 * event exists and its PopupSpriteId is not zero.
 */
using UnityEngine;

public class LSDetailRewardDialog : SE9UIOverlap
{
    public UISprite sprite;
    public void SetRewardInformation(int id)
    {
        InvitationEvent invitationEvent = LSGameManager.GameContext.InvitationEvents.Get(id);
        if (invitationEvent != null)
        {
            if (invitationEvent.PopupSpriteId != 0)
            {
                Sprite popupSprite = LSGameManager.GameContext.Sprites.Get(invitationEvent.PopupSpriteId);
                sprite.atlas = popupSprite.Atlas;
                sprite.spriteName = popupSprite.Name;
            }
        }
    }
}
