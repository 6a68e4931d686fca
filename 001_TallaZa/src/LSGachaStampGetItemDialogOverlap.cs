/*
 * A dialog for one stamp reward. OnShow fills in the reward's sprite, name and quantity. The OK
 * coroutine shows a waiting animation, grants the reward through the street's stamp count, saves
 * player data and closes. doingAction blocks repeated OK taps while this work runs, and each show
 * clears it.
 */
using UnityEngine;
using System.Collections;

public class LSGachaStampGetItemDialogOverlap : SE9UIOverlap
{
    /// <summary>
    /// Must be set before showing. While it is null, the UI is left unfilled and OK just closes.
    /// </summary>
    public StampReward StampReward { get; set; }

    public override bool AllowsDuplicates
    {
        get
        {
            return false;
        }
    }

    public UISprite uiRewardSprite;
    public UILabel uiRewardName;
    public UILabel uiRewardQuantity;

    public LSSpriteImage spriteCoin;
    public LSSpriteImage spriteHeart;
    public LSSpriteImage spriteMarble;

    /// <summary>
    /// Set when the OK work starts and cleared only by OnShow.
    /// </summary>
    bool doingAction;

    protected override IEnumerator OnShow()
    {
        doingAction = false;

        this.InitializeUI();

        return base.OnShow();
    }

    private void InitializeUI()
    {
        if (this.StampReward == null)
        {
            return;
        }

        var localization = Localization.instance;
        var reward = this.StampReward.Reward;
        var rewardName = string.Empty;
        if (reward != null)
        {
            // Stays null for an unknown type, or for an item reward without a target id or item.
            // In that case the shown sprite is left as it was.
            ISpriteImage sprite = null;

            switch (reward.RewardType)
            {
                case LSReceivableRewardType.Coin:
                    {
                        sprite = this.spriteCoin;
                        rewardName = localization.Get("Common_Coin");
                    }
                    break;
                case LSReceivableRewardType.Heart:
                    {
                        sprite = this.spriteHeart;
                        rewardName = localization.Get("Common_Heart");
                    }
                    break;
                case LSReceivableRewardType.Item:
                    {
                        if (reward != null && this.StampReward.RewardTargetId != null)
                        {
                            // The cast assumes every reward of type Item is an
                            // LSReceivableItemReward.
                            var itemReward = (LSReceivableItemReward)reward;
                            var item = itemReward.Item;
                            if (item != null)
                            {
                                sprite = item.Sprite;
                                rewardName = item.Name;
                            }
                        }
                    }
                    break;
                case LSReceivableRewardType.Marble:
                    {
                        sprite = this.spriteMarble;
                        rewardName = localization.Get("Common_Marble");
                    }
                    break;
                default:
                    {
                        Debug.Log("unknown type: " + this.StampReward.RewardType);
                    }
                    break;
            }

            if (sprite != null)
            {
                this.uiRewardSprite.SetSpriteImage(sprite, true);
            }
            // For an unknown type the name is empty, but the quantity is still shown.
            this.uiRewardName.text = rewardName;
            this.uiRewardQuantity.text = reward.Quantity.ToString();
        }
        else
        {
            Debug.LogWarning("no rewards?");
        }

        // Refreshed so the panel redraws with the new content.
        var panel = this.GetComponent<UIPanel>();
        if (panel != null)
        {
            panel.Refresh();
        }
    }

    IEnumerator OnOKClick()
    {
        if (this.StampReward == null)
        {
            this.Close();
            yield break;
        }

        // A second tap while the first grant is still running is ignored.
        if (doingAction)
        {
            yield break;
        }

        doingAction = true;

        // Display UI wainting
        LoadingAnimationMetaData loadingAnim = LoadingAnimationManager.Instance.ShowWaitingAnimation();

        // Each yield lets a frame pass between showing the animation, granting the reward and
        // saving.
        yield return null;

        var spc = LSGameManager.GameContext.Street.PlayerStampCount;
        spc.ReceiveStampItem(this.StampReward);
        yield return null;

        LSGameManager.Instance.SavePlayerData();
        yield return null;

        // doingAction is not cleared here; the next OnShow clears it.
        loadingAnim.Dismiss();
        this.Close();
    }
}
