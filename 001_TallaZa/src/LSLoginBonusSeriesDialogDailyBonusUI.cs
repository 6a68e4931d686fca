/*
 * Fills one day's cell in a login-bonus series dialog from a PlayerLoginBonus, setting the day
 * label, the reward sprite, name and quantity, and the received or not-received decorations.
 */
using UnityEngine;

public class LSLoginBonusSeriesDialogDailyBonusUI : MonoBehaviour
{
    public LSUILabelFormat uiDay;
    public UISprite uiRewardSprite;
    public UILabel uiRewardName;
    public UILabel uiRewardQuantity;
    public GameObject[] itemsWhenReceived;
    public GameObject[] itemsWhenNotReceived;

    public LSSpriteImage spriteCoin;
    public LSSpriteImage spriteHeart;
    public LSSpriteImage spriteMarble;
    
    public PlayerLoginBonus LoginBonus { get; private set; }

    public void SetLoginBonus(PlayerLoginBonus loginBonus)
    {
        LoginBonus = loginBonus;

        uiDay.SetFormatParams(loginBonus.Day);

        var reward = loginBonus.Reward;

        // A missing reward leaves the sprite, name and quantity untouched, but the received state
        // below is still applied.
        if (reward == null)
        {
            Debug.LogWarning("no rewards?");
        }
        else
        {
            ISpriteImage spriteImage = null;
            // Coin, heart and marble rewards use the sprites assigned in the inspector, and item
            // rewards use the item's own sprite. An unknown type, or an item that is null, leaves
            // spriteImage null.
            switch (reward.RewardType)
            {
                case LSReceivableRewardType.Coin:
                    spriteImage = spriteCoin;
                    break;
                    
                case LSReceivableRewardType.Heart:
                    spriteImage = spriteHeart;
                    break;
                    
                case LSReceivableRewardType.Item:
                    var itemReward = (LSReceivableItemReward)reward;
                    var item = itemReward.Item;
                    if (item != null)
                    {
                        spriteImage = item.Sprite;
                    }
                    break;
                    
                case LSReceivableRewardType.Marble:
                    spriteImage = spriteMarble;
                    break;
                    
                default:
                    Debug.Log("unknown type: " + reward.RewardType);
                    break;
            }

            if (uiRewardSprite != null)
            {
                uiRewardSprite.SetSpriteImage(spriteImage);
            }

            // Only an item reward whose ItemKind is 1 shows a name; every other reward clears the
            // name label.
            var rewardName = string.Empty;
            if (reward.RewardType == LSReceivableRewardType.Item)
            {
                var item = ((LSReceivableItemReward)reward).Item;
                if (item != null)
                {
                    if (item.ItemKind == 1)
                    {
                        rewardName = item.Name;
                    }
                }
            }
            if (uiRewardName != null)
            {
                uiRewardName.text = rewardName;
            }
            
            if (uiRewardQuantity != null)
            {
                uiRewardQuantity.text = reward.Quantity.ToString();
            }
        }

        // Any status other than Unreceivable counts as received. The two GameObject arrays are
        // switched in opposite directions.
        var received = (loginBonus.Status != player_login_bonuses_status.Unreceivable);
        foreach (var go in itemsWhenReceived)
        {
            go.SetActive(received);
        }
        foreach (var go in itemsWhenNotReceived)
        {
            go.SetActive(!received);
        }
    }
}
