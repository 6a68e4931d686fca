/*
 * Row for one premium gacha building. ApplySettings reads the GachaSeriesBuilding from Settings
 * and fills the name and summary. It then shows either shop visitor icons or a house/deco bonus,
 * both taken from level 1 data. OnLoad and OnUnload load and release the menu image and enable or
 * disable the panel and the GameObject. The first load after each ApplySettings fits the stretch
 * size to the image's pixel size and hides the image briefly.
 */
using UnityEngine;
using EVVEVEX.Promise;

public class LSPremiumGachaListViewItem : SE9UIListViewItem
{
    /// <summary>
    /// Example: a BonusPercent of 5 renders as "+5%".
    /// </summary>
    public const string MESSAGE_HOUSEDECO_BONUS = "+{0}%";

    public LSUILabel itemTitleNameLabel;
    public LSUILabel describeItemLabel;
    public UISprite premiumImage;

    public GameObject shopParametersArea;
    public UISprite[] shopExpIcons;

    public GameObject houseDecoParametersArea;
    public LSUILabel houseDecoBonusLabel;

    public GachaSeriesBuilding GachaBuildingInfo { get; set; }

    private bool isAdjustImageSize;

    public override void ApplySettings()
    {
        base.ApplySettings();

        // Reset so the next OnLoad fits the image size again.
        this.isAdjustImageSize = false;
        GachaBuildingInfo = (GachaSeriesBuilding)Settings["GACHA_BUILDING"];

        Building building = GachaBuildingInfo.Building;

        itemTitleNameLabel.text = building.Name;
        describeItemLabel.text = building.Summary;

        switch (building.BuildingType)
        {
            case buildings_building_type.Shop:
                shopParametersArea.SetActive(true);
                houseDecoParametersArea.SetActive(false);

                // ショップの訪問人数
                int count = building.GetLevelData(1).ResidentShoppingExperience;
                // Example: a count of 3 with 5 icons shows the first three and hides two; any
                // count at or above the array length shows all of them.
                for (int i = 0; i < shopExpIcons.Length; ++i)
                {
                    shopExpIcons[i].gameObject.SetActive(i < count);
                }
                break;
            case buildings_building_type.House:
            case buildings_building_type.Deco:
                shopParametersArea.SetActive(false);
                houseDecoParametersArea.SetActive(true);

                houseDecoBonusLabel.text = string.Format(MESSAGE_HOUSEDECO_BONUS,building.GetLevelData(1).BonusPercent);
                break;
            // Other building types hide both parameter areas.
            default:
                shopParametersArea.SetActive(false);
                houseDecoParametersArea.SetActive(false);
                break;
        }
    }

    public override void OnLoad()
    {
        base.OnLoad();
        // 画像のロード
        GachaBuildingInfo.Building.LoadShopMenuImageSpriteTo(premiumImage);
        //画像サイズ調整
        if (!this.isAdjustImageSize)
        {
            this.isAdjustImageSize=true;
            this.AdjustImageSize();
        }
        
        // Re-enables what OnUnload disabled.
        GetComponent<UIPanel>().enabled = true;
        gameObject.SetActive(true);
    }

    public override void OnUnload()
    {
        base.OnUnload();
        // Sprite and atlas references are cleared before the building is asked to unload its
        // bundle when it is no longer referenced.
        premiumImage.spriteName = null;
        premiumImage.atlas = null;
        // 画像の参照チェック
        GachaBuildingInfo.Building.UnloadShopMenuAssetBundleIfNoReferences();
        GetComponent<UIPanel>().enabled = false;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 画像の対応するサイズを調整する
    /// </summary>
    private void AdjustImageSize()
    {
        UIStretch stretch = premiumImage.GetComponent<UIStretch>();
        // The sprite's outer UV rectangle is converted to pixels using the loaded texture's size,
        // so the image must already be loaded by OnLoad.
        Rect afterLoad = NGUIMath.ConvertToPixels(premiumImage.outerUV, premiumImage.mainTexture.width, premiumImage.mainTexture.height, false);
        stretch.initialSize = new Vector2(afterLoad.width, afterLoad.height);
        premiumImage.enabled = false;
        //0.01f秒待ってから表示
        Invoke("Activate", 0.01f);
    }

    /// <summary>
    /// 表示フラグを変更する
    /// </summary>
    private void Activate() 
    {
        premiumImage.enabled = true;
    }
}
