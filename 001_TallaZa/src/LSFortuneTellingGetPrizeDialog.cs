/*
 * Fills a single gacha result panel made of one icon sprite, a title label and an icon-label
 * message. Awake finds the title and message components by child path under this transform, so
 * those children must exist before any SetPrizeGetPanelWith call. Each setter picks the icon for
 * its kind of prize: item results use the item's own atlas, while coin and marble results use the
 * serialized atlases. Each setter then sets the title from the result's rare rank through
 * GetPrizePanelTitle and formats a localized message from a name or tag and an amount.
 * OnOKButtonClick closes the dialog.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using TallaZa.Data;


/// <summary>
///ガチャ結果ダイアログ(単数結果)
/// </summary>
public class LSFortuneTellingGetPrizeDialog : SE9UIDialog
{
	#region Constants

	/// <summary>
	/// These are child paths resolved once in Awake. If a child is missing, Find returns null and
	/// the GetComponent call in Awake throws.
	/// </summary>
	private const string ITEM_GET_PANEL_TITLE_PATH = "Main/Title";
    private const string ITEM_GET_PANEL_MESSAGE_PATH = "Main/IconLabel";

    /// <summary>
    /// These are sprite names looked up in coinIconAtlas and marbleIconAtlas respectively.
    /// </summary>
    private const string COIN_ICON_SPRITE_NAME = "coin_shadow";
    private const string MARBLE_ICON_SPRITE_NAME = "marble_shadow";
    #endregion

    #region Fields

    public  UISprite               itemGetPanelIconSprite;
    private LSUILabel               itemGetPanelTitle;
    private LSIconLabelController   itemGetPanelMessage;

    [SerializeField] 
    private UIAtlas                 coinIconAtlas;
    [SerializeField] 
    private UIAtlas                 marbleIconAtlas;

    public Vector2                  maxSpriteSize = new Vector2(160f, 160f);
    #endregion

    /// <summary>
    /// 初回起動時
    /// </summary>
    protected override void Awake() {
        base.Awake();

        itemGetPanelTitle   = transform.Find(ITEM_GET_PANEL_TITLE_PATH).GetComponent(typeof(LSUILabel)) as LSUILabel;
        itemGetPanelMessage = transform.Find(ITEM_GET_PANEL_MESSAGE_PATH).GetComponent(typeof(LSIconLabelController)) as LSIconLabelController;
    }

	#region Displaying

	protected override IEnumerator OnShow() {
		yield return StartCoroutine(base.OnShow());
	}

	#endregion

	// 景品取得ページを仕立てる
	public void SetPrizeGetPanelWithItem(FortuneTellingResult result)
	{	
        // ItemId is read through Value, so an item result must carry an id. The item, with its
        // sprite and name, comes from the game context's item table.
        Item item = LSGameManager.GameContext.Items.Get(result.gachaInfo.ItemId.Value);
        UIAtlas atlas = item.Sprite.Atlas;

	    // With no atlas, the icon keeps whatever sprite it showed before, but the title and
	    // message are still set.
	    if (atlas != null){
	        itemGetPanelIconSprite.atlas     = atlas;
	        itemGetPanelIconSprite.spriteName = item.Sprite.Name;
            // Item icons are scaled to fit maxSpriteSize, which is 160 by 160 by default. The coin
            // and marble setters use MakePixelPerfect instead.
            SE9UnityTools.AdjustSpriteSize(itemGetPanelIconSprite, maxSpriteSize);
	    }

        string titleText = GetPrizePanelTitle(result.rareRank);
        itemGetPanelTitle.text = titleText;

        string itemName = item.Name;
        // The item name is the first format argument and the count is the second.
        itemGetPanelMessage.SetValue(String.Format( Localization.instance.Get("FortuneTelling_KoAtattayo"), itemName, result.gachaInfo.Count.ToString()));
    }

    // マイを景品取得ページに仕立てる
    public void SetPrizeGetPanelWithCoin(FortuneTellingResult result) 
    {
	    itemGetPanelIconSprite.atlas     = coinIconAtlas;
	    itemGetPanelIconSprite.spriteName = COIN_ICON_SPRITE_NAME;
        itemGetPanelIconSprite.MakePixelPerfect();
	
        string titleText = GetPrizePanelTitle(result.rareRank);
        itemGetPanelTitle.text = titleText;
        int  resultCoinValue = (int)result.gachaInfo.Coin.Value;

        // Instead of a name, the literal "[COIN]" tag is the first format argument, followed by
        // the coin amount as the second.
        itemGetPanelMessage.SetValue(String.Format(Localization.instance.Get("FortuneTelling_MaiAtattayoIconVersion"), "[COIN]", resultCoinValue.ToString()));
    }

    // ビーズを景品取得ページに仕立てる
    public void SetPrizeGetPanelWithMarble(FortuneTellingResult result) 
    {
	    itemGetPanelIconSprite.atlas     = marbleIconAtlas;
	    itemGetPanelIconSprite.spriteName = MARBLE_ICON_SPRITE_NAME;
        itemGetPanelIconSprite.MakePixelPerfect();
	
        string titleText = GetPrizePanelTitle(result.rareRank);
        itemGetPanelTitle.text = titleText;

        // The marble message uses a different localization key from the coin message. The
        // "[MARBLE]" tag and the marble amount fill its two arguments.
        itemGetPanelMessage.SetValue(string.Format(Localization.instance.Get("FortuneTelling_KoAtattayoIconVersion"), "[MARBLE]", result.gachaInfo.Marble.Value.ToString()));
    }

    //ラビットコインガチャの景品表示
    public void SetPrizeGetPanelWithRabbitCoin(FortuneTellingResult result)
    {
        // Uses the same item lookup and icon sizing as SetPrizeGetPanelWithItem. The message uses
        // a different localization key, with the item name and count as its arguments.
        Item item = LSGameManager.GameContext.Items.Get(result.gachaInfo.ItemId.Value);
        UIAtlas atlas = item.Sprite.Atlas;

        if (atlas != null)
        {
            itemGetPanelIconSprite.atlas = atlas;
            itemGetPanelIconSprite.spriteName = item.Sprite.Name;
            SE9UnityTools.AdjustSpriteSize(itemGetPanelIconSprite, maxSpriteSize);
        }

        string titleText = GetPrizePanelTitle(result.rareRank);
        itemGetPanelTitle.text = titleText;

        string itemName = item.Name;
        itemGetPanelMessage.SetValue(String.Format(Localization.instance.Get("FortuneTelling_MaiAtattayoIconVersion"), itemName, result.gachaInfo.Count.ToString()));
    }

    //ガチャの当たりレアリティ別テキストを返す
    private string GetPrizePanelTitle(FortuneTelling.RareRank rareRank)
    {
        string titleText = null;

        // Only the rare rank gets its own title. Normal and any other rank value fall through to
        // the same FortuneTelling_Lucky text.
        switch (rareRank)
        {
            case FortuneTelling.RareRank.rare:
                titleText = Localization.instance.Get("FortuneTelling_RareItemGet");
                break;

            case FortuneTelling.RareRank.normal:
            default:
                titleText = Localization.instance.Get("FortuneTelling_Lucky");
                break;
        }

        return titleText;
    }

    #region EventHandlers

    // 戻るボタンを押したら
    private void OnOKButtonClick()
	{		// ルームに戻る
	    this.Close();
	}

	#endregion
}
