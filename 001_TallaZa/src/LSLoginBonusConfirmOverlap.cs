/*
 * A confirm window for a login bonus that can be received. Create refuses bonuses that are not
 * WaitingToReceive and builds the last-day subclass for the final day. On show, InitializeUI fills
 * in the reward's sprite, name and quantity. The OK coroutine shows a waiting animation, receives
 * the bonus into the street, saves player data and closes.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Has no members of its own; Create picks this type for last-day bonuses.
/// </summary>
public class LSLastDayLoginBonusConfirmOverlap : LSLoginBonusConfirmOverlap
{
}

public class LSLoginBonusConfirmOverlap : SE9UIOverlap
{
    public static LSLoginBonusConfirmOverlap Create(PlayerLoginBonus targetBonus)
    {
        // Logs a warning and returns null, so callers must check the result.
        if (targetBonus.Status != player_login_bonuses_status.WaitingToReceive)
        {
            Debug.LogWarning("The specified bonus is not receivable.");
            return null;
        }

        LSLoginBonusConfirmOverlap instance = null;
        if (targetBonus.IsLastDay)
        {
            instance = SE9UIManager.CreateWindow<LSLastDayLoginBonusConfirmOverlap>(string.Empty, true);
        }
        else
        {
            instance = SE9UIManager.CreateWindow<LSLoginBonusConfirmOverlap>(string.Empty, true);
        }
        instance.TargetBonus = targetBonus;
        return instance;
    }

    public override bool AllowsDuplicates
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// Set only inside Create, so the window should be built through it.
    /// </summary>
    public PlayerLoginBonus TargetBonus { get; private set; }

    public UISprite uiRewardSprite;
    public UILabel uiRewardName;
    public UILabel uiRewardQuantity;

    public LSSpriteImage spriteCoin;
    public LSSpriteImage spriteHeart;
    public LSSpriteImage spriteMarble;

    protected override IEnumerator OnShow()
    {
        this.InitializeUI();

        return base.OnShow();
    }

    private void InitializeUI()
    {
        IReceivableReward reward = this.TargetBonus.Reward;
        if (reward != null)
        {
            ISpriteImage sprite = null;
            // Only the sprite depends on the type; the name comes from reward.Name for every type.
            switch (reward.RewardType)
            {
                case LSReceivableRewardType.Coin:
                    sprite = spriteCoin;
                    break;
                case LSReceivableRewardType.Heart:
                    sprite = spriteHeart;
                    break;
                case LSReceivableRewardType.Item:
                    LSReceivableItemReward itemReward = (LSReceivableItemReward)reward;
                    var item = itemReward.Item;
                    if (item != null)
                    {
                        sprite = item.Sprite;
                    }
                    break;
                case LSReceivableRewardType.Marble:
                    sprite = spriteMarble;
                    break;
                default:
                    Debug.Log("unknown type: " + reward.RewardType);
                    break;
            }

            // Also called when the sprite is null, which happens for an unknown type or an item
            // reward without an item.
            ISpriteImageExtension.SetSpriteImage(uiRewardSprite, sprite, true);
            uiRewardName.text = reward.Name;
            uiRewardQuantity.text = reward.Quantity.ToString();
        }
        else
        {
            Debug.LogWarning("no rewards?");
        }

        var panel = this.GetComponent<UIPanel>();
        if (panel != null)
        {
            panel.Refresh();
        }
    }

    IEnumerator OnOKClick()
    {
        if (this.TargetBonus == null)
        {
            this.Close();
            yield break;
        }

        // Display UI wainting
        LoadingAnimationMetaData loadingAnim = LoadingAnimationManager.Instance.ShowWaitingAnimation();

        // Each yield lets a frame pass between showing the animation, receiving the bonus and
        // saving.
        yield return null;

        var gameContext = LSGameManager.GameContext;
        // Receive is given the street of the current game context.
        this.TargetBonus.Receive(gameContext.Street);
        yield return null;

        LSGameManager.Instance.SavePlayerData();
        yield return null;

        loadingAnim.Dismiss();
        this.Close();
    }
}
