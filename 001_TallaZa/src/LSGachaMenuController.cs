/*
 * Drives the premium gacha page of the shop menu. On Show it fetches the series list, checks that
 * every series has its required master data, downloads the asset bundles the page needs, and then
 * fills a reusable list view with one banner per series. Each asynchronous step re-checks IsShown,
 * so results that arrive after the page is hidden are dropped. Each Show method for the wait,
 * error and no-series boxes hides the other two first. Selecting a banner opens that series' item
 * list dialog, and the building bundles are downloaded in the background afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public class LSGachaMenuController : LSShopMenuContentBase
{
    public const string LISTVIEWITEM_PREFAB_NAME = "LSPremiumGachaSeriesListViewItem";

    public GameObject waitBox;
    public GameObject errorBox;
    public GameObject noSeriesBox;

    /// <summary>
    /// Created by the first CreateListView and then kept. Later Shows hide and refill the same
    /// instance, and Hide dismisses it through the UI manager.
    /// </summary>
    private LSPremiumGachaSeriesListView seriesListView;

    protected override void Awake()
    {
        base.Awake();
    }

    public override IEnumerator Show()
    {
        // The base show runs as a coroutine on the main panel, so this method carries on at once.
        // The loading below is driven by callbacks, and this coroutine itself only yields one
        // frame.
        shopMenuMainPanel.StartCoroutine(base.Show());

        // 表示更新
        HideErrorMessage();
        HideNoSeriesMessage();
        ShowWaitMessage();

        // ガチャ画像
        if (seriesListView != null)
        {
            // Hidden until the new data arrives, so banners from an earlier Show are not shown
            // during loading.
            seriesListView.gameObject.SetActive(false);
        }

        SE9Singleton<LSGachaSeriesManager>.Instance.GetGachaSeriesInfo(isGetGachaSeriesSucceeded =>
        {
            // The page may have been hidden while the request was running. In that case the result
            // is ignored and no box is touched.
            if (!IsShown)
            {
                return;
            }

            if (!isGetGachaSeriesSucceeded)
            {
                ShowErrorMessage();
                return;
            }

            // 必要なマスタデータ認識チェック
            if (!CheckRequiredMasterData())
            {
                // エラー表示済みなのでローディングを消すのみ
                HideWaitMessage();
                return;
            }

            // 最新のアセットバンドルを適用させるため、
            // 念のため次のバナー画像を含む関連画像のアセットバンドル情報に更新がないか確認してダウンロードする
            EnsureLatestAssetBundles((isAssetBundlesSucceeded, exp) =>
            {
                if (!IsShown)
                {
                    return;
                }

                if (!isAssetBundlesSucceeded)
                {
                    ShowErrorMessage();
                    return;
                }

                // The wait box is removed only when both the series list and the bundles are
                // ready. The building download starts without waiting for the list coroutine.
                HideWaitMessage();
                StartCoroutine(CreateListView());
                DownloadBuildingAssetBundles();
            });
        });

        yield return null;
    }

    public override void Hide()
    {
        base.Hide();

        if (seriesListView != null)
        {
            SE9UIManager.DismissListview(seriesListView);
        }
    }

    // 必要なマスタデータが認識できているかチェック
    private bool CheckRequiredMasterData()
    {
        var seriesList = LSGachaSeriesManager.Instance.gachaSeriesList;
        // All returns true for an empty list, so having no series passes this check and ends in
        // the no-series message instead.
        if (!seriesList.All(s => s.ExistsRequiredMasterData))
        {
            // 適切なデータが認識できていない場合は致命的エラー
            var dlg = SE9UIManager.CreateWindow<LSConfirmDialog>("", true);
            dlg.SetDialogType(ConfirmDialogType.Normal);
            dlg.SetTitle(Localization.instance.Get("PremiumGachaRequiredDataNotDownloadedTitle"));
            dlg.SetMessage(Localization.instance.Get("PremiumGachaRequiredDataNotDownloadedMessage"));
            dlg.OnOkClick = delegate(GameObject go)
            {
                LSGameManager.Instance.ResetGame(false, true, false);
            };
            dlg.Show(false);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Collects the bundles behind every series' banner, slide images and prize buildings. When the
    /// gacha stamp setting is on, it also adds stamp reward bundles and those of every valid gacha
    /// series shop. The whole list goes to one downloader, whose success flag and exception reach
    /// onFinish.
    /// </summary>
    private void EnsureLatestAssetBundles(Action<bool, Exception> onFinish)
    {
        var dlList = new List<AssetBundleData>();

        foreach (var series in LSGachaSeriesManager.Instance.gachaSeriesList)
        {
            // バナー画像
            dlList.Add(series.BannerSprite.AssetBundlesDataItem);
            // スライド画像
            dlList.AddRange(series.SlideImageSprites.Select(s => s.AssetBundlesDataItem));
            // 景品建物
            dlList.AddRange(series.PrizeBuildings.SelectMany(s => s.GetRequiredAssetBundlesForShopMenu()));
        }

        var isStampBonusEnable = LSGameManager.GameContext.BalanceSettings.EnableGachaStamp;
        if (isStampBonusEnable)
        {
            // スタンプ報酬のアセットバンドルをダウンロード項目に追加する
            foreach (var stampReward in LSGameManager.GameContext.StampRewards)
            {
                dlList.AddRange(stampReward.GetAssetBundleRequirements());
            }

            // スタンプ交換ガチャ用プレミアムガチャのボーナスの建物などの分も追加する
            foreach (var shop in LSGameManager.GameContext.GachaSeriesShops)
            {
                if (!shop.IsValid())
                {
                    continue;
                }

                dlList.AddRange(shop.Building.GetRequiredAssetBundlesForShopMenu());
                dlList.AddRange(shop.GetAssetBundleRequirements());
            }
        }

        var downloader = new LSAssetBundleDownloader();
        downloader.Download(0, dlList, onFinish, null);
    }

    public IEnumerator CreateListView()
    {
        if (!IsShown)
        {
            yield break;
        }

        var gachaSerieses = LSGachaSeriesManager.Instance.gachaSeriesList;

        if (seriesListView == null)
        {
            this.seriesListView = SE9UIManager.CreateListView<LSPremiumGachaSeriesListView>();
            this.seriesListView.TopLeft = this.shopMenuMainPanel.topLeft;
            this.seriesListView.BottomRight = this.shopMenuMainPanel.bottomRight;
            this.seriesListView.onSelect += OnBannerSelect;
            SE9UIManager.ShowListView(this.seriesListView, false);
        }

        // Reactivated each time because Show deactivates it while loading.
        seriesListView.gameObject.SetActive(true);

        // Waits one frame after activation before the items are cleared and re-added.
        yield return null;

        seriesListView.DeleteAllItems();

        if (gachaSerieses.Any())
        {
            foreach (var series in gachaSerieses)
            {
                this.seriesListView.AddItem(series, false);
            }

            this.seriesListView.Reposition();

            // The slide images of all series together are given to the list view as its combo
            // sprites.
            this.seriesListView.ComboSprites = GachaSeries.GetSlideImageSprites(gachaSerieses);
        }
        else
        {
            ShowNoSeriesMessage();

            // わかりやすいようにCombo画像を消す
            this.seriesListView.ComboSprites = null;
        }

        this.seriesListView.UpdateUI();
    }

    // 開催中のガチャシリーズの建物画像を取得する
    private void DownloadBuildingAssetBundles()
    {
        var seriesList = LSGachaSeriesManager.Instance.gachaSeriesList;
        if (seriesList == null)
        {
            return;
        }

        var prizeBendings = seriesList.SelectMany(s => s.PrizeBuildings);
        var downloader = new LSAssetBundleDownloader();
        // No completion callback is passed, so the menu does not wait for this download.
        downloader.Download(prizeBendings.SelectMany(pb => pb.GetRequiredAssetBundlesForMyStreet(1)));
    }

    private void OnBannerSelect(SE9UIListViewItem item, Hashtable settings)
    {
        // The cast assumes every item is a series banner. A banner whose Series is null does
        // nothing.
        var gachaSeriesBanner = (LSPremiumGachaSeriesListViewItem)item;

        if (gachaSeriesBanner.Series != null)
        {
            var dialog = SE9UIManager.CreateWindow<LSPremiumGachaItemListDialog>("", true);
            dialog.Series = gachaSeriesBanner.Series;

            if (this.seriesListView != null)
            {
                // The list's gacha buttons stay hidden while the dialog is open, and the dialog's
                // OnClose shows them again.
                this.seriesListView.gachaButtons.SetActive(false);
                dialog.OnClose += () => this.seriesListView.gachaButtons.SetActive(true);
            }

            SE9UIManager.ShowWindow(dialog, true, false);
        }
    }

    public void ShowErrorMessage()
    {
        this.HideWaitMessage();
        this.HideNoSeriesMessage();
        this.errorBox.SetActive(true);
    }

    public void HideErrorMessage()
    {
        this.errorBox.SetActive(false);
    }

    public void ShowWaitMessage()
    {
        this.HideErrorMessage();
        this.HideNoSeriesMessage();
        this.waitBox.SetActive(true);
    }

    public void HideWaitMessage()
    {
        this.waitBox.SetActive(false);
    }

    public void ShowNoSeriesMessage()
    {
        this.HideWaitMessage();
        this.HideErrorMessage();
        this.noSeriesBox.SetActive(true);
    }

    public void HideNoSeriesMessage()
    {
        this.noSeriesBox.SetActive(false);
    }
}
