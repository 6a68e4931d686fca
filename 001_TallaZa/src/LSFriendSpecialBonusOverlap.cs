/*
 * Sets the sprite's atlas and name to the combo popup sprite that the invitation-event data picks
 * for the player's language.
 */
using UnityEngine;

public class LSFriendSpecialBonusOverlap : SE9UIOverlap
{
    public UISprite sprite;
    public void SetBonusInformation()
    {
        TallaZa.Data.GameContext gameContext = LSGameManager.GameContext;
        Player player = LSGameManager.GameContext.Player;
        Sprite popupSprite = gameContext.InvitationEvents.GetComboSpriteData(player.Language);
        sprite.atlas = popupSprite.Atlas;
        sprite.spriteName = popupSprite.Name;

    }
}
