/*
 * Runs a stamp-shop exchange for one fixed building. A coroutine checks that the shop building
 * fits a vacant section in the current scene, shows the stamp shop list dialog and waits until it
 * has opened. It then downloads the building's asset bundles behind a waiting animation and
 * compares the held quantity of the required item with the price. On OK the item is removed and
 * the building is built in the Loft scene in the shop's color. OnGachaCostConsumed then adds it,
 * closes the shop windows and logs the exchange. There is no lottery, and the last-prize id that
 * PremiumGacha excludes is not touched.
 */
using System;
using TallaZa.Data;
using System.Collections;

public class LSStampShopController : SE9Singleton<LSStampShopController>
{
    /// <summary>
    /// ガチャスタンプショップリストダイアログを表示し、続けて使用するアイテムの消費確認ダイアログを表示する。
    /// </summary>
    /// <param name="gachaSeriesShop">交換対象のショップ商品</param>
    public void StartGachaSequence(GachaSeriesShop gachaSeriesShop)
    {
        StartCoroutine(_StartGachaSequence(gachaSeriesShop));
    }

    private IEnumerator _StartGachaSequence(GachaSeriesShop gachaSeriesShop)
    {
        // Only one building can come out, so its own width is checked, not a series maximum.
        var maxBuildingWidth = gachaSeriesShop.Building.Width;

        // 置く場所があるかどうかのチェック
        PlayerBuildingSet playerBuildingsInfo = LSGameManager.GameContext.ActiveStreet.PlayerBuildings;
        var vacantSections = playerBuildingsInfo.GetValidVacantSections(BuildingLaneType.Building,
                                                                        LSGameManager.CurrentScene,
                                                                        maxBuildingWidth);
        // With no fitting section, an error dialog is shown and nothing is downloaded or spent.
        if (vacantSections.Count == 0)
        {
            var errorTitle = Localization.instance.Get("Error_NoBuildingSpace");
            var errorMessage = Localization.instance.Get("Error_SellOrSpreadLand");
            LSShowDialog.ShowErrorDialog(errorTitle, errorMessage);
            yield break;
        }

        // シリーズ詳細ダイアログの表示
        if (SE9UIManager.WindowIsShown<LSGachaStampShopListDialog>() == false)
        {
            var seriesDialog = SE9UIManager.CreateWindow<LSGachaStampShopListDialog>();
            // When other windows are open, the list dialog is queued as an interrupting stock
            // window instead of being shown at once.
            if (SE9UIManager.AreAnyWindowsShown)
            {
                SE9UIManager.InterruptStockWindow(seriesDialog);
            }
            else
            {
                seriesDialog.Show();
            }
            
            // Waits each frame until the dialog reports Opened, or stops waiting if seriesDialog
            // compares equal to null.
            while (seriesDialog != null && seriesDialog.State != SE9UIWindowState.Opened)
            {
                yield return null;
            }
        }

        var loadingAnimManager = LoadingAnimationManager.Instance;
        // Dismissed in both the success and the failure branch below.
        var loadingAnim = loadingAnimManager.ShowWaitingAnimation();

        var assetBundleDownloader = new LSAssetBundleDownloader();
        StreetContext street = LSGameManager.GameContext.Street;
        assetBundleDownloader.Download(0, gachaSeriesShop.Building.GetRequiredAssetBundlesForMyStreet(1))
        .Then(() =>
        {
            // アセットバンドル取得が正常に終わったときの処理
            loadingAnim.Dismiss();
            // Reached only after the bundles have downloaded, so the confirm dialog opens once the
            // building's assets are available.
            ShowGachaStampConfirmDialog(gachaSeriesShop, OnGachaCostConsumed);
        })
        .Catch((object error) =>
        {
            // アセットのダウンロードが失敗したときの処理

            // ウェイティングを止める
            if (loadingAnim.State == LoadingAnimationState.Showing)
            {
                loadingAnim.Dismiss();
            }

            // エラーダイアログを表示する
            var dialogOpts = new LSShowDialog.DialogOptions
            {
                AllowStock = false,
                Error = error != null ? error.ToString() : "null",
                UseHelpButton = true,
                UseOverlapLayer = true,
            };
            LSShowDialog.ShowErrorDialogFromLocalizeKey("CommonErrorDialogTitle", "CommonErrorDialogMessage", dialogOpts);

            // アセットバンドルのエラーならばLog送信しない
            var isAssetbundleError = error is SE9AssetBundleError;
            // Asset bundle errors are shown but not reported. Other errors are reported, with a
            // non-Exception value wrapped in a new Exception built from its ToString text.
            if (!isAssetbundleError)
            {
                var exception = error is System.Exception ? (System.Exception) error : new System.Exception(error.ToString());
                LSErrorReport.OnUnexpectedException(exception, LSErrorReportType.UnexpectedException);
            }
        });
    }

    /// <summary>
    /// ガチャスタンプ用に必要なスタンプ数と所有スタンプ数を比較して交換できるかチェックするダイアログを表示する
    /// </summary>
    private void ShowGachaStampConfirmDialog(GachaSeriesShop gachaSeriesShop, Action<GachaSeriesShop, PlayerBuilding> onConsumed)
    {
        var street = LSGameManager.GameContext.Street;
        var playerItems = street.PlayerItems;
        var haveItemQuantity = playerItems.GetQuantityOf(gachaSeriesShop.RequiredItem);

        // For example, a price of 5 with 3 held shows a shortage of 2 in a simple dialog with no
        // OK action. Holding 5 or more opens the confirm.
        if (haveItemQuantity >= gachaSeriesShop.RequiredItemQuantity)
        {
            var dialog = SE9UIManager.CreateWindow<LSConfirmDialogOverlap>();
            var l = Localization.instance;

            dialog.SetTitle(l.Get("Common_TokusetuShop"));

            dialog.SetMessage(string.Format(l.Get("Common_WoTukaukedoiiKana"), "[ITEM]", gachaSeriesShop.RequiredItemQuantity),
                gachaSeriesShop.RequiredItem.Sprite.Atlas, gachaSeriesShop.RequiredItem.Sprite.Name);
            dialog.SetDialogType(ConfirmDialogType.Normal);

            dialog.OnOkClick += delegate
            {
                // Removal and building both happen only on OK, in that order, and the new building
                // is then passed to OnGachaCostConsumed.
                playerItems.DecrementItem(gachaSeriesShop.RequiredItem, gachaSeriesShop.RequiredItemQuantity,
                    PlayerHadItemUsedType.Other);

                var buildings = street.PlayerBuildings;
                // Passes the shop's ColorId, so the building is placed in the listed color.
                var newBuilding = buildings.BuildBuilding(scenes_id.Loft, gachaSeriesShop.Building, gachaSeriesShop.ColorId);

                onConsumed(gachaSeriesShop, newBuilding);
            };

            dialog.Show();
        }
        else
        {
            var dialog = SE9UIManager.CreateWindow<LSConfirmDialogOverlap>();
            var l = Localization.instance;

            var shortage = gachaSeriesShop.RequiredItemQuantity - haveItemQuantity;
            dialog.SetTitle(l.Get("Common_TokusetuShop"));
            dialog.SetMessage(string.Format(l.Get("Common_GaKoTarinaiyo"), "[ITEM]", shortage),
                gachaSeriesShop.RequiredItem.Sprite.Atlas, gachaSeriesShop.RequiredItem.Sprite.Name);
            dialog.SetOKButtonLabel("OK");
            dialog.SetDialogType(ConfirmDialogType.Simple);

            dialog.Show();
        }
    }

    private void OnGachaCostConsumed(GachaSeriesShop gachaSeriesShop, PlayerBuilding playerBuilding)
    {
        //ガチャで引き当てた建物の追加処理
        BuildingManager.Instance.BuildingAdded(playerBuilding, null, LSPremiumGachaController.CostType.GachaStamp, 0);

        // Closes the shop, combo list and stamp shop windows once the building has been added.
        SE9UIManager.CloseWindow<LSShopMenuMainPanel>();
        SE9UIManager.CloseWindow<LSPremiumGachaComboListOverlap>();
        SE9UIManager.CloseWindow<LSGachaStampShopListDialog>();

        PlayerBuildingSet buildingInfo = LSGameManager.GameContext.ActiveStreet.PlayerBuildings;
        // ガチャ抽選ではないため、抽選兼用ログはつけない
        APISingletonModel<LogActionAPI>.Instance.LogReplacedGachaStampItemAnBuilding(gachaSeriesShop.Id);
    }
}
