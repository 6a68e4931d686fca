/*
 * Shows what Jheon gave the player. Callers set WonType, WonItem and WonQuantity before showing.
 * OnShow sets the Jheon sprite when its data exists, switches the reward widgets by type, then
 * runs the base show. OK closes the panel.
 */
using TallaZa.Data;
using System.Collections;
using UnityEngine;

public class LSJheonRewardPanel : LSBasePanel
{
    public CharacterSprite uiJheonSprite;
    public UISprite uiRewardSprite;
    public UILabel uiRewardQuantity;
    public UILabel uiRewardName;
    public UISprite uiRewardHeart;

    Character jheonData;

    public player_jheons_won_type WonType
    {
        get;
        set;
    }

    public Item WonItem
    {
        get;
        set;
    }

    public int WonQuantity
    {
        get;
        set;
    }

    public PlayerJheon PlayerJheon
    {
        get;
        set;
    }

    protected override void Awake()
    {
        jheonData = LSGameManager.GameContext.Characters.Get(characters_id.Jheon);
    }

    protected override IEnumerator OnShow()
    {
        if (jheonData != null)
        {
            uiJheonSprite.SetModel(jheonData);
        }

        UpdateUIReward();

        return base.OnShow();
    }

    void UpdateUIReward()
    {
        // Item shows the name and sprite and needs WonItem to be non-null; Heart shows the heart
        // icon and WonQuantity. None and unknown types hide the name, sprite and quantity and
        // leave the heart icon's active state unchanged.
        switch (WonType)
        {
            // アイテム
            case player_jheons_won_type.Item:
                uiRewardName.gameObject.SetActive(true);
                uiRewardName.text = WonItem.Name;
                uiRewardSprite.gameObject.SetActive(true);
                uiRewardSprite.SetSpriteImage(WonItem.Sprite, false);
                // Resizes the sprite to fit the image that was just swapped in.
                uiRewardSprite.MakePixelPerfect();
                uiRewardHeart.gameObject.SetActive(false);
                uiRewardQuantity.gameObject.SetActive(false);
                break;
            // ジェオンのハートはここでしか回収しないため、プレイヤーを書き換えることはしない。
            case player_jheons_won_type.Heart:
                uiRewardName.gameObject.SetActive(false);
                uiRewardSprite.gameObject.SetActive(false);
                uiRewardHeart.gameObject.SetActive(true);
                uiRewardQuantity.gameObject.SetActive(true);
                uiRewardQuantity.text = WonQuantity.ToString();
                break;
            case player_jheons_won_type.None:
            default:
                uiRewardName.gameObject.SetActive(false);
                uiRewardSprite.gameObject.SetActive(false);
                uiRewardQuantity.gameObject.SetActive(false);
                break;
        }
    }

    void OnOkButtonClick()
    {
        Close();
    }
}
