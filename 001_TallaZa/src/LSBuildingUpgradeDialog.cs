/*
 * Dialog that shows what the next level of a building brings, lists the materials it needs, and
 * shows the upgrade button only when the cost can be paid. Awake finds the child label and button
 * objects and subscribes to the materials panel's marble button. DialogSettings stores the
 * controller and fills in the texts, or closes the dialog at once when there is no next level.
 * Buying a missing item with marbles refreshes the materials panel and rechecks the button.
 * Tapping upgrade hides the button, starts the upgrade through the controller and closes.
 */
using System.Collections.Generic;
using TallaZa.Data;
using System.Linq;
using UnityEngine;
using instance = Localization;

/// <summary>
/// 建物のアップデート・ダイアログ
/// </summary>
public class LSBuildingUpgradeDialog : SE9UIDialog
{
    public override bool AllowsDuplicates
    {
        get { return false; }
    }


    /// <summary>
    /// Children are looked up by the names IconLabel, Title and UpgradeButton. If one is renamed,
    /// Find returns null and the following member access throws.
    /// </summary>
    protected override void Awake()
    {
        // Buildingの情報を表示するUIParts
        iconLabel = transform.Find("IconLabel").GetComponent<LSIconLabelController>();

        // Buildingのタイトル
        titleLabel = transform.Find("Title").GetComponent<LSUILabel>();
                
        // Buildingの更新ボタン
        upgradeButton = transform.Find("UpgradeButton").gameObject;

        uiBuildingMaterials.OnMarbleButtonClicked += OnMarbleButtonClicked;
    }

    /// <summary>
    /// ダイアログの表示開始前に呼ばれる
    /// </summary>
    protected override System.Collections.IEnumerator OnShow()
    {
        // アイテムの表示を更新
        uiBuildingMaterials.UpdateUI();

        yield return StartCoroutine(base.OnShow());
    }

    /// <summary>
    /// 必要な素材の情報を設定
    /// </summary>
    public void DialogSettings(BuildingController buildingController)
    {
        // Controllerの情報を保持
        controller = buildingController;

        // BuildingData取得
        Building building = controller.PlayerBuildingData.BuildingData;

        // 現在のレベルのデータ
        LevelBuilding nowLevelData = controller.PlayerBuildingData.NowLevelData;

        // 次のレベルのデータ
        LevelBuilding nextLevelData = controller.PlayerBuildingData.NextLevelData;

        //  アップグレード対象がある場合
        if (nextLevelData != null) {
            // Buidingのタイトル設定
            titleLabel.text = string.Format(instance.instance.Get("BuildingLevelUp_NoLevelUp"), building.Name);

            // Buildingのアイコンラベルのタイプ別情報設定
            switch (building.BuildingType) {
                // houseの場合
                case buildings_building_type.House:
                    // Building types not handled in this switch leave iconLabel in whatever state
                    // it already had.
                    iconLabel.gameObject.SetActive(true);
                    
                    // iconLabel設定
                    // ドールヤ〜ックールーヨ(ハート)
                    iconLabel.SetValue(instance.instance.Get("BuildingLevelUp_DollYattekuruyo"));
                    break;
                // shopの場合
                case buildings_building_type.Shop:
                    iconLabel.gameObject.SetActive(true);
                    
                    // iconLabel設定
                    // 売り上げアガルヨ〜 (ハート)
                    iconLabel.SetValue(string.Format(instance.instance.Get("BuildingLevelUp_UriageAgaruyo"), "[COIN]", nextLevelData.Income));
                    break;
                case buildings_building_type.Craft:
                    // The holding figure is 25 per current level, so level 2 shows 50.
                    int itemMaxinumHoldingNumber = 25 * nowLevelData.Level;

                    iconLabel.gameObject.SetActive(true);
                    
                    // iconLabel設定
                    // 制作／ミジカクナルッヨ (ハート)
                    iconLabel.SetValue(string.Format(instance.instance.Get("BuildingLevelUp_SeisakuMijikakuNaruyo"), itemMaxinumHoldingNumber));
                    break;
                case buildings_building_type.ItemAutoCollector:
                    PlayerItemAutoCollectorBuilding playerItemAutoCollector = (PlayerItemAutoCollectorBuilding)controller.PlayerBuildingData;

                    // Each one-side count is doubled before display; for example, counts of 3 now
                    // and 4 next show as 6 and 8.
                    int nowOneSideInc = playerItemAutoCollector.ItemAutoCollector.OneSideSectionCount * 2;
                    int afterOneSideInc = playerItemAutoCollector.GetNextLevelItemAutoCollector().OneSideSectionCount * 2;
                    
                    iconLabel.gameObject.SetActive(true);
                    
                    // iconLabel設定
                    // あつめるスペース／あつめるスペースのレベルアップの運用でよろしいでしょうかー？
                    iconLabel.SetValue(string.Format(instance.instance.Get("BuildingLevelUp_ItemAutoCollector"), nowOneSideInc, afterOneSideInc));
                    break;
            }
            // 素材エリア情報設定
            ItemAreaSettings(nextLevelData);

            // ﾋﾞﾙ更新ﾎﾞﾀﾝの表示状況更新
            UpdateUpgradeButtonStatus();
        } else {
            // 次はLvUP出来ないため、ダイアログを閉じる
            Close();
        }
    }

    /// <summary>
    /// 素材アイテムエリアの設定
    /// </summary>
    /// <param name="nextLevelData">次の建物のレベル情報</param>
    private void ItemAreaSettings(LevelBuilding nextLevelData)
    {
        // BuildingData取得
        Building building = controller.PlayerBuildingData.BuildingData;

        // 必要な素材
        int requiredCoin = nextLevelData.RequiredCoin;
        int requiredMarble = nextLevelData.RequiredMarble;

        IEnumerable<RequiredItemsToBuild> requiredItemList = building.GetRequiredItemListFromLevel(nextLevelData.Level);
        // Entries with a null Item are dropped. The comparer keys items by entity id, so two
        // entries for the same item id would make ToDictionary throw.
        uiBuildingMaterials.Initialize(requiredItemList
                                                .Where(x => x.Item != null)
                                                .ToDictionary(x => x.Item, x => x.Quantity, new EntityIdEqualityComparer<Item>()),
                                       requiredCoin,
                                       requiredMarble,
                                       true);
    }

    private void OnTapUpgradeButton()
    {
        // The button is hidden before the upgrade starts, so it cannot be tapped a second time.
        upgradeButton.SetActive(false);
        controller.StartBuildingUpgrade();
        Close();
    }

    public override void Close()
    {
        // Closes all open list views before the dialog itself closes.
        SE9UIManager.DismissAllListView();

        base.Close();
    }

    private void OnMarbleButtonClicked(LSUIShortOfMaterials sender, Item item, int quantity)
    {
        PlayerItemSet playerItems = LSGameManager.GameContext.Street.PlayerItems;
        // The shortage is the required quantity minus the quantity owned; needing 5 with 3 owned
        // gives 2. A result of zero or less means the player already has enough, so the method
        // returns.
        int shortage = quantity - playerItems.GetQuantityOfPlayerItems(item.Id);
        if (0 >= shortage) return;

        // ビー玉入手ダイアログを出してアイテム親方の作業を始める
        int marble = item.GetNumMarblesToPurchase(shortage);

        LSMarbleItemExchangeActionPurposeType actionPurpose = LSMarbleItemExchangeActionPurposeType.UpgradeBuilding;
        int actionParameter = controller.PlayerBuildingData.BuildingId;

        LSMarbleConsumptionWizard wizard = new LSMarbleConsumptionWizard(
            Localization.instance.Get("Common_Confirmation"),
            string.Format(
                Localization.instance.Get("BuildingLevelUp_GetSimasuka"),
                "[MARBLE]",
                marble,
                item.Name,
                shortage
            ),
            new LSMarbleItemExchangeAction(LSGameManager.GameContext, marble, item, shortage, actionPurpose, actionParameter),
            true
        );
        // After marbles are spent, the panel that raised the event is refreshed and payability is
        // checked again, which may show the upgrade button.
        wizard.OnMarbleConsumed += _ => {
            sender.UpdateUI();
            UpdateUpgradeButtonStatus();
        };
        // Leaving for the marble shop closes this dialog.
        wizard.OnWentToMarbleShop += _outerWizard => {
            Close();
        };
        wizard.Start();
    }

    /// <summary>
    /// ビル更新ボタンの表示状況更新
    /// </summary>
    private void UpdateUpgradeButtonStatus()
    {
        // 該当ビル取得
        PlayerBuilding playerBuilding = controller.PlayerBuildingData;

        PlayerBuildingSet playerBuildings= LSGameManager.GameContext.ActiveStreet.PlayerBuildings;

        // 支払い可能なら決定ボタンを表示
        BuyErrorInformation buyErrInfo = playerBuildings.CheckPayBuildingCost(playerBuilding.BuildingId, playerBuilding.Level + 1);
        bool isEnough = buyErrInfo.type == BuyErrorInformation.ErrorType.OK ? true : false;

        upgradeButton.SetActive(isEnough);
    }

    private LSIconLabelController iconLabel;    // Buildingのアイコンラベル
    private LSUILabel titleLabel;               // Buildingのタイトル
    public LSUIShortOfMaterials uiBuildingMaterials;
    private GameObject upgradeButton;           // Buildingの更新処理(isActiveで制御)

    private BuildingController controller;
}
