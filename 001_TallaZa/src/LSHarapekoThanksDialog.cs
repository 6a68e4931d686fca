/*
 * Shows the rewards a Harapeko gives after being fed, one slot per reward, with its happy
 * animation and a sound effect. Callers set the Harapeko and rewards through SetPlayerHarapeko and
 * SetRewardsData before calling SetDialog, which does all the filling. OnShow only runs the base
 * show, and OK closes the dialog.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class LSHarapekoThanksDialog : SE9UIDialog
{
    const string COIN_ICON_SPRITE_NAME = "coin_shadow";
    const string MARBLE_ICON_SPRITE_NAME = "marble_shadow";
    const string HERAT_ICON_SPRITE_NAME = "heart";
    
    public PlayerHarapekoModelData PlayerHarapeko { get; set; }

    public HarapekoThanksItem[] thanksItems;
    public LSUILabel titleLabel;
    public LSUILabel messageLabel;
    public UIAtlas commonAtlas;

    private IEnumerable<HarapekoRewardBase> rewardsData;

    public SE9UIGrid grid;

    string HARAPEKO_TITLE_KEY = "PekotaAppear_OnakaMitasou";

    public SsSprite pekota;

    /// <summary>
    /// Bound used when first fitting coin, heart and marble icons. It defaults to 170 by 170 and,
    /// being public, can be changed in the inspector.
    /// </summary>
    public Vector2 maxSpriteSize = new Vector2(170f, 170f);

    protected override IEnumerator OnShow()
    {
        yield return StartCoroutine(base.OnShow());
    }

    void ResetItems()
    {
        foreach (var item in thanksItems)
        {
            item.gameObject.SetActive(false);
        }
    }

    public void SetDialog()
    {
        ResetItems();

        titleLabel.text = string.Format(Localization.instance.Get(HARAPEKO_TITLE_KEY), PlayerHarapeko.Name);

        var assetDesc = PlayerHarapeko.AssetDescription;
        // The scale is uniform: for example, scaleOnUI 0.8 gives (0.8, 0.8, 0.8).
        pekota.transform.localScale = assetDesc.scaleOnUI * Vector3.one;

        var index = 0;
        // Reward i goes to thanksItems[i], so there must be no more rewards than slots. Slots past
        // the reward count stay hidden by ResetItems.
        foreach (var rewardData in rewardsData)
        {
            thanksItems[index].gameObject.SetActive(true);
            switch (rewardData.Type)
            {
                case HarapekoRewardType.Coin:
                    // Coin, heart and marble use fixed sprites from the common atlas and rename
                    // the sprite's GameObject. Item rewards take the item's own atlas and sprite
                    // instead.
                    thanksItems[index].itemImage.atlas = commonAtlas;

                    thanksItems[index].itemImage.spriteName = COIN_ICON_SPRITE_NAME;
                    SE9UnityTools.AdjustSpriteSize(thanksItems[index].itemImage, maxSpriteSize);
                    thanksItems[index].itemImage.name = "コイン";
                    break;
                case HarapekoRewardType.Heart:
                    thanksItems[index].itemImage.atlas = commonAtlas;

                    thanksItems[index].itemImage.spriteName = HERAT_ICON_SPRITE_NAME;
                    SE9UnityTools.AdjustSpriteSize(thanksItems[index].itemImage, maxSpriteSize);
                    thanksItems[index].itemImage.name = "ハート";
                    break;
                case HarapekoRewardType.Item:
                    var itemReward = (HarapekoRewardItem)rewardData;
                    thanksItems[index].itemImage.atlas = itemReward.Item.Sprite.Atlas;
                    thanksItems[index].itemImage.spriteName = itemReward.Item.Sprite.Name;
                    break;
                case HarapekoRewardType.Marble:
                    thanksItems[index].itemImage.atlas = commonAtlas;

                    thanksItems[index].itemImage.spriteName = MARBLE_ICON_SPRITE_NAME;
                    SE9UnityTools.AdjustSpriteSize(thanksItems[index].itemImage, maxSpriteSize);
                    thanksItems[index].itemImage.name = "マーブル";
                    break;
            }

            thanksItems[index].countLabel.text = rewardData.Quantity.ToString();
            // Every slot, item rewards included, is then fitted to the shared
            // HarapekoDialogConstant size, after the type-specific fit above.
            SE9UnityTools.AdjustSpriteSize(thanksItems[index].itemImage, HarapekoDialogConstant.spriteImageMaxSize);
            index++;
        }

        pekota.Animation = PlayerHarapeko.MasterData.LoadAnimation(HarapekoData.AnimationType.Happy);
        SoundManager.Instance.PlaySe(SoundManager.SeType.se38);
        // The grid is repositioned last so it lays out only the slots activated above.
        grid.repositionNow = true;
    }

    public void SetPlayerHarapeko(PlayerHarapekoModelData harapekoData)
    {
        PlayerHarapeko = harapekoData;
    }

    public void SetRewardsData(IEnumerable<HarapekoRewardBase> rewards)
    {
        rewardsData = rewards;
    }

    void OnOkClick()
    {
        Debug.Log("アイテムゲット完了");
        Close();
    }
}
