/*
 * Fills a dialog that shows several gacha results at once. SetDialog walks the results list and
 * hands the i-th result, together with the i-th entries of the itemSprite, itemNames and
 * itemNumbers arrays, to SetContents. SetContents chooses the icon, amount and name by the
 * result's item type. Item and rabbit-coin results read the game's item table, while coin and
 * marble results use the serialized atlases and common localized names. Awake looks up the room's
 * fortune-telling panel in the scene.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;


/// <summary>
/// ガチャ結果ダイアログ(複数結果用)
/// </summary>
public class LSFortuneTellingPluralGetPrizeDialog : SE9UIDialog
{
    #region Constants

    /// <summary>
    /// These are sprite names looked up in coinIconAtlas and marbleIconAtlas.
    /// </summary>
    private const string COIN_ICON_SPRITE_NAME = "coin_shadow";
    private const string MARBLE_ICON_SPRITE_NAME = "marble_shadow";
	
    #endregion


    #region Fields

    //ルーム画面占いパネル、占い複数結果反映用
    public LSFortuneTellingRoomPanel fortuneTellingRoomPanel;

    //結果反映先スプライト配列
    public UISprite[]               itemSprite;
    //結果反映先テキスト配列
    public LSUILabel[]              itemNames;
    //結果反映先数値テキスト配列
    public LSUILabel[]              itemNumbers;

    [SerializeField] 
    private UIAtlas                 coinIconAtlas;
    [SerializeField] 
    private UIAtlas                 marbleIconAtlas;

    [SerializeField]
    private GameObject              okButton;
    [SerializeField]
    private GameObject              continueButton;
    [SerializeField]
    private GameObject              closeButton;

    public Vector2                  maxSpriteSize = new Vector2(80f, 80f);

    #endregion

    /// <summary>
    /// 初期化
    /// </summary>
    protected override void Awake() {
        base.Awake();

        //ルーム画面占いパネル取得
        fortuneTellingRoomPanel = FindObjectOfType(typeof(LSFortuneTellingRoomPanel)) as LSFortuneTellingRoomPanel;
    }

	#region Displaying

	protected override IEnumerator OnShow() {
		yield return StartCoroutine(base.OnShow());
	}

	#endregion

    /// <summary>
    /// ガチャ結果を反映させる
    /// </summary>
    /// <param name="results">ガチャ結果のリスト</param>
    public void SetDialog(List<FortuneTellingResult> results)
    {
        // Select pairs each result with its position. The three arrays must be at least as long as
        // results, or indexing throws IndexOutOfRangeException; for example, five results need
        // five sprites, five name labels and five number labels.
        foreach (var indexValue in results.Select((v, i) => new { Value = v, Index = i }))
        {
            SetContents(indexValue.Value, indexValue.Index, itemSprite[indexValue.Index], itemNames[indexValue.Index], itemNumbers[indexValue.Index]);
        }
    }

    /// <summary>
    /// コンテンツをセットする
    /// </summary>
    /// <param name="result">ガチャ結果</param>
    /// <param name="index">コンテンツを取得する配列の添字</param>
    /// <param name="sprite">設定するスプライト</param>
    /// <param name="label">設定する名称テキスト</param>
    /// <param name="itemNumber">設定する数値テキスト</param>
    private void SetContents(FortuneTellingResult result, int index, UISprite sprite, LSUILabel label, LSUILabel itemNumber)
    {
        // The name stays empty for an item type that matches no case. In that case the name label
        // is cleared, while the sprite and number label keep their previous values.
        string itemName = string.Empty;

        switch (result.gachaInfo.ItemType)
        {
            // Item and RabbitCoin share one branch: both look up the item by its nullable ItemId
            // and show Count as the amount.
            case gacha_items_item_type.Item:
            case gacha_items_item_type.RabbitCoin:
                Item item = LSGameManager.GameContext.Items.Get(result.gachaInfo.ItemId.Value);
                UIAtlas atlas = item.Sprite.Atlas;

                // Without an atlas, this slot's sprite keeps its previous atlas and sprite name.
                if (atlas != null) {
                    sprite.atlas = atlas;
                    sprite.spriteName = item.Sprite.Name;
                    SE9UnityTools.AdjustSpriteSize(sprite, maxSpriteSize);
                }

                itemNumber.text = result.gachaInfo.Count.ToString();
                itemName = item.Name;
                break;

            case gacha_items_item_type.Coin:
                sprite.atlas = coinIconAtlas;
                sprite.spriteName = COIN_ICON_SPRITE_NAME;
                SE9UnityTools.AdjustSpriteSize(sprite, maxSpriteSize);

                // The coin amount is shown as Coin.Value, and the name comes from the common
                // localized coin text.
                itemNumber.text = result.gachaInfo.Coin.Value.ToString();
                itemName = Localization.instance.Get("Common_Coin");
                break;

            case gacha_items_item_type.Marble:
                sprite.atlas = marbleIconAtlas;
                sprite.spriteName = MARBLE_ICON_SPRITE_NAME;

                itemNumber.text = result.gachaInfo.Marble.Value.ToString();
                itemName = Localization.instance.Get("Common_Marble");
                break;
        }

        // This runs after every case, including Marble, which does no sizing of its own. Each
        // slot's icon therefore ends up fitted to maxSpriteSize, which is 80 by 80 by default.
        SE9UnityTools.AdjustSpriteSize(sprite, maxSpriteSize);

        label.text = itemName;
    }

    #region EventHandlers

    // 戻るボタンを押したら
    private void OnOKButtonClick()
    {
        this.Close();
    }

    #endregion
}
