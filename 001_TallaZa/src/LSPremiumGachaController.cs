/*
 * Runs a premium gacha from request to payment. A coroutine checks that the widest building in the
 * series fits somewhere, shows the series dialog and waits until it has opened, then draws the
 * prize. It downloads the prize's asset bundles behind a waiting animation and then asks for
 * marble or gacha-ticket payment. The prize is drawn before any cost is paid. The confirm dialogs
 * receive OnGachaCostConsumed as the callback that grants stamps, records the draw, saves, adds
 * the building and closes the shop windows. An early exit or a failed download leaves nothing
 * built or spent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TallaZa.Data;

public class LSPremiumGachaController : SE9Singleton<LSPremiumGachaController>
{
    /// <summary>
    /// Selects the payment branch after the download. Only Marble and GachaTicket open a confirm
    /// dialog, so None or GachaStamp passed to StartGachaSequence ends after the download with no
    /// dialog.
    /// </summary>
    public enum CostType
    {
        None,
        Marble,
        GachaTicket,
        GachaStamp,
    }
    
    /// <summary>
    /// ガチャシリーズ詳細ダイアログを表示し、続けて使用するアイテムの消費確認ダイアログを表示する。
    /// </summary>
    /// <param name="gachaSeries">表示するシリーズ</param>
    /// <param name="costType">消費するアイテムの種類</param>
    public void StartGachaSequence(GachaSeries gachaSeries, CostType costType)
    {
        // Runs as a coroutine so the sequence can wait frame by frame for the series dialog to
        // open.
        StartCoroutine(_StartGachaSequence(gachaSeries, costType));
    }
    
    private IEnumerator _StartGachaSequence(GachaSeries gachaSeries, CostType costType)
    {
        // The prize is not known yet, so the widest building in the series is checked up front;
        // for example, widths 2, 4 and 3 require a vacant section of width 4.
        var maxBuildingWidth = GetMaxGachaBuildingWidth(gachaSeries);

        // 置く場所があるかどうかのチェック
        PlayerBuildingSet playerBuildingsInfo = LSGameManager.GameContext.ActiveStreet.PlayerBuildings;
        var vacantSections = playerBuildingsInfo.GetValidVacantSections(BuildingLaneType.Building,
                                                                        LSGameManager.CurrentScene,
                                                                        maxBuildingWidth);
        // No section in the current scene fits the widest building, so an error dialog is shown
        // and the sequence ends before any draw.
        if (vacantSections.Count == 0)
        {
            var errorTitle = Localization.instance.Get("Error_NoBuildingSpace");
            var errorMessage = Localization.instance.Get("Error_SellOrSpreadLand");
            LSShowDialog.ShowErrorDialog(errorTitle, errorMessage);
            yield break;
        }

        // シリーズ詳細ダイアログの表示
        if (SE9UIManager.WindowIsShown<LSPremiumGachaItemListDialog>() == false)
        {
            var seriesDialog = SE9UIManager.CreateWindow<LSPremiumGachaItemListDialog>();
            seriesDialog.Series = gachaSeries;

            // When other windows are open, the dialog is queued as an interrupting stock window
            // instead of being shown at once.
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

        var gacha = new PremiumGacha(gachaSeries);
        
        // The draw happens here, before payment. PremiumGacha excludes the last recorded prize,
        // which only OnGachaCostConsumed updates, so a purchase that is never paid leaves that
        // exclusion unchanged.
        var seriesBuildingData = gacha.DoGacha();
        
        ///ここに入ってこないはずだがチェック用で残しておく
        if (seriesBuildingData == null)
        {
            SE9Logger.LogWarning("premium gacha failed! check probability settings.");
            var dialogOpts = new LSShowDialog.DialogOptions
            {
                UseHelpButton = true,
                UseOverlapLayer = true,
                Error = "invalid premium gacha settings.",
            };
            LSShowDialog.ShowErrorDialogFromLocalizeKey("Error_Error", "Error_ConstructionFailure", dialogOpts);
            yield break;
        }
        SE9Logger.LogDebug(string.Format("Gacha Result : {0}", seriesBuildingData.Building.Name));
        
        var buildingData = seriesBuildingData.Building;
        var loadingAnimManager = LoadingAnimationManager.Instance;
        // The waiting animation covers the download and is dismissed in both the success and the
        // failure branch.
        var loadingAnim = loadingAnimManager.ShowWaitingAnimation();

        var assetBundleDownloader = new LSAssetBundleDownloader();
        StreetContext street = LSGameManager.GameContext.Street;
        // Only the drawn building's bundles are fetched, and the confirm dialog opens only after
        // they have downloaded.
        assetBundleDownloader.Download(0, buildingData.GetRequiredAssetBundlesForMyStreet(1))
        .Then(() =>
        {
            // アセットバンドル取得が正常に終わったときの処理
            loadingAnim.Dismiss();
            
            switch (costType)
            {
                case CostType.Marble:
                    {
                        // Creates an LSMarblePremiumGachaAction fixed to the drawn building; the
                        // building is placed when the marble wizard executes that action.
                        ShowMarbleConfirmDialog(gachaSeries, buildingData, OnGachaCostConsumed);
                    }
                    break;
                case CostType.GachaTicket:
                    {
                        ShowGachaTicketConfirmDialog(gachaSeries, buildingData, OnGachaCostConsumed);
                    }
                    break;
            }
        })
        .Catch((object error) =>
        {
            // アセットのダウンロードが失敗したときの処理

            // ウェイティングを止める
            if (loadingAnim.State == LoadingAnimationState.Showing)
            {
                // Dismissed only while still showing, because the animation may already have
                // ended.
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
            // Asset bundle errors are shown to the player but not reported. Other errors are
            // reported, and a non-Exception error value is wrapped in a new Exception carrying its
            // ToString text.
            if (!isAssetbundleError)
            {
                var exception = error is System.Exception ? (System.Exception) error : new System.Exception(error.ToString());
                LSErrorReport.OnUnexpectedException(exception, LSErrorReportType.UnexpectedException);
            }
        });
    }
    

    private int GetMaxGachaBuildingWidth(GachaSeries series)
    {
        // Starts at 0, so a series with no buildings yields width 0.
        var width = 0;

        foreach (var seriesBuilding in series.GachaSeriesBuildings)
        {
            var building = seriesBuilding.Building;
            if (width < building.Width)
            {
                width = building.Width;
            }
        }

        return width;
    }

    /// <summary>
    /// 確認ダイアログを表示する
    /// </summary>
    /// <param name="gachaSeries"></param>
    /// <param name="prizeBuilding"></param>
    /// <param name="onConsumed"></param>
    private void ShowMarbleConfirmDialog(GachaSeries gachaSeries, Building prizeBuilding, Action<GachaSeries, PlayerBuilding, CostType> onConsumed)
    {
        var gameContext = LSGameManager.GameContext;
        var gachaAction = new LSMarblePremiumGachaAction(gameContext, gachaSeries.RequiredMarble,
                                                         gachaSeries, prizeBuilding);
        var consumptionWizard = new LSMarbleConsumptionWizard(
            Localization.instance.Get("Gacha_Premium"),
             string.Format(Localization.instance.Get("Common_WoTukaukedoiiKana"), "[MARBLE]", gachaSeries.RequiredMarble),
            gachaAction,
            true,
            null);

        // PrizePlayerBuilding is read when the event fires, not when the handler is attached, so
        // it holds whatever the action set while executing.
        consumptionWizard.OnMarbleConsumed += delegate { onConsumed(gachaSeries, gachaAction.PrizePlayerBuilding, CostType.Marble); };
        // Going to the marble shop closes the series dialog if it is still shown.
        consumptionWizard.OnWentToMarbleShop += delegate
        {
            var dialog = SE9UIManager.GetShownWindow<LSPremiumGachaItemListDialog>();
            if (dialog != null)
            {
                dialog.Close();
            }
        };
        consumptionWizard.Start();
    }

    /// <summary>
    /// ガチャチケットコンフィアムダイアログ表示
    /// </summary>
    /// <param name="gachaSeries"></param>
    /// <param name="prizeBuilding"></param>
    /// <param name="onConsumed"></param>
    private void ShowGachaTicketConfirmDialog(GachaSeries gachaSeries, Building prizeBuilding, Action<GachaSeries, PlayerBuilding, CostType> onConsumed)
    {
        // Any value other than true stops here with only a warning, and no dialog is shown.
        if (gachaSeries.IsPlayableByGachaTicket != true)
        {
            UnityEngine.Debug.LogWarning("This gacha series cannot be played by ticket.");
            return;
        }

        var street = LSGameManager.GameContext.Street;
        var playerItems = street.PlayerItems;

        GachaTicket gachaTicket = gachaSeries.RequiredGachaTicket;
        Item ticketItem = gachaTicket.Item;
        var requiredGachaTicketQuantity = gachaSeries.RequiredGachaTicketQuantity.Value;
        var playerHaveQuantity = playerItems.GetQuantityOf(ticketItem);

        // With enough tickets an OK/cancel confirm opens. Otherwise a simple dialog shows the
        // shortage (3 required and 1 held gives 2) and nothing is consumed.
        if (playerHaveQuantity >= requiredGachaTicketQuantity)
        {
            var dialog = SE9UIManager.CreateWindow<LSConfirmDialogOverlap>();

            var l = Localization.instance;

            string confirmedMessage = " \n" + string.Format(l.Get("Common_WoTukaukedoiiKana"), "[ITEM]", gachaSeries.RequiredGachaTicketQuantity.Value);
            string haveMessage = "\n\n" + string.Format(l.Get("PremiumGacha_GachaTicketQuantity"), playerHaveQuantity);

            //ダイアログにタイトルを出す
            dialog.SetTitle(l.Get("Gacha_Premium"));

            dialog.SetMessage(confirmedMessage + haveMessage, ticketItem.Sprite.Atlas, ticketItem.Sprite.Name);
            dialog.SetDialogType(ConfirmDialogType.Normal);

            dialog.OnOkClick += delegate
            {
                // Payment and placement happen only on OK: the tickets are removed, the prize is
                // built in the Loft scene, and the new building is passed to OnGachaCostConsumed.
                playerItems.DecrementItem(ticketItem, gachaSeries.RequiredGachaTicketQuantity.Value, PlayerHadItemUsedType.Other);

                var buildings = street.PlayerBuildings;
                var newBuilding = buildings.BuildBuilding(scenes_id.Loft, prizeBuilding);

                onConsumed(gachaSeries, newBuilding, CostType.GachaTicket);
            };
            dialog.Show();
        }
        else
        {
            var dialog = SE9UIManager.CreateWindow<LSConfirmDialogOverlap>();

            var l = Localization.instance;

            var shortage = requiredGachaTicketQuantity - playerHaveQuantity;
            dialog.SetTitle(l.Get("Gacha_Premium"));
            dialog.SetMessage(string.Format(l.Get("Common_GaKoTarinaiyo"), "[ITEM]", shortage),
                ticketItem.Sprite.Atlas, ticketItem.Sprite.Name);
            dialog.SetDialogType(ConfirmDialogType.Simple);

            dialog.Show();
        }
    }

    /// <summary>
    /// Runs once per paid draw. Besides stamps, it counts one gacha use, records the prize's
    /// building id for PremiumGacha's next exclusion, and saves player data before adding the
    /// building and logging.
    /// </summary>
    private void OnGachaCostConsumed(GachaSeries gachaSeries, PlayerBuilding playerBuilding, CostType costType)
    {
        //ガチャスタンプを配布する
        int stampCount = 0;
        // Stamps are drawn from the series only when the balance setting enables them. Otherwise
        // stampCount stays 0, and that value goes to BuildingAdded and decides whether the stamp
        // log is sent.
        if (LSGameManager.GameContext.BalanceSettings.EnableGachaStamp)
        {
            stampCount = gachaSeries.GetStampCountLot();
            if (stampCount > 0)
            {
                // ガチャスタンプを指定数付与する
                var playerStampCount = LSGameManager.GameContext.Street.PlayerStampCount;
                playerStampCount.AddUnchargedStampCount(stampCount);
            }
        }

        //ガチャを回した回数をカウントする
        LSGameManager.GameContext.Street.PlayerActivities.UseGacha(1);

        //さっき買った建物を記録する
        LSGameManager.GameContext.Street.OtherStatus.LastGachaSeriesBuildingId = playerBuilding.BuildingId;

        //街のデータを保存する
        LSGameManager.Instance.SavePlayerData();

        //ガチャで引き当てた建物の追加処理
        BuildingManager.Instance.BuildingAdded(playerBuilding, gachaSeries, costType, stampCount);

        // Closes the shop and gacha windows after the building has been added, for both marble and
        // ticket payments.
        SE9UIManager.CloseWindow<LSShopMenuMainPanel>();
        SE9UIManager.CloseWindow<LSPremiumGachaComboListOverlap>();
        SE9UIManager.CloseWindow<LSPremiumGachaItemListDialog>();

        PlayerBuildingSet buildingInfo = LSGameManager.GameContext.ActiveStreet.PlayerBuildings;
        APISingletonModel<LogActionAPI>.Instance.LogPremiumGachaBought((buildings_id)playerBuilding.BuildingId, gachaSeries, costType);
        // The vacant-section count is taken after the prize was built, so it reflects the Loft
        // scene with the new building in place.
        APISingletonModel<LogActionAPI>.Instance.LogNumberOfVacantSectionsWhenPremiumGachaBought(buildingInfo.GetVacantSections(BuildingLaneType.Building, scenes_id.Loft).Count);
        if (stampCount > 0)
        {
            APISingletonModel<LogActionAPI>.Instance.LogGivenGachaStamp(gachaSeries.Id, stampCount);
        }
    }
}
