/*
 * Gacha series banner row. It shows the marble price when the series asks for it, loads the banner
 * sprite through a smart reference, and sizes it. On destroy it clears the atlas and unloads the
 * banner when nothing else references it.
 */
using UnityEngine;

public class LSPremiumGachaSeriesListViewItem : SE9UIListViewItem
{
    public UISprite uiBanner;
    public GameObject marbleIcon;
    public LSUILabel requiredMarbleLabel;

    public GachaSeries Series
    {
        get
        {
            GachaSeries series = null;

            // Series is null when Settings is null or the stored value is not a GachaSeries.
            if (Settings != null)
            {
                series = Settings["GACHA_SERIES"] as GachaSeries;
            }

            return series;
        }
    }

    public override void ApplySettings()
    {
        base.ApplySettings();

        if (Series == null)
        {
            SE9Logger.LogError("series not set!");
            return;
        }

        var displayMarblePrice = Series.DisplayMarblePrice;
        //マーブル数の更新
        if (displayMarblePrice)
        {
            marbleIcon.SetActive(true);
            // Example: a RequiredMarble of 300 shows "x300".
            requiredMarbleLabel.text = "x" + Series.RequiredMarble;
        }
        else
        {
            marbleIcon.SetActive(false);
        }

        // 画像差し替え
        Series.BannerSprite.LoadWithSmartRefTo(uiBanner);

        //SpriteSizeだと、画面からあふれてしまう場合があるので、その場合は指定する。
        //マジックナンバー多くなってくるようであれば、
        //Masterデータから取得するようにすれば解決するかも
        if (Series.SeriesImageSpriteId == 1871)
        {
            uiBanner.transform.localScale = new Vector3(471, 446);
        }
        else
        {
            uiBanner.MakePixelPerfect();
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // 画像の参照チェック
        if (uiBanner != null)
        {
            uiBanner.atlas = null;
        }
        // Unloading is skipped when the game context, the series or its sprite is gone.
        if (LSGameManager.GameContext != null && Series != null && Series.BannerSprite != null)
        {
            Series.BannerSprite.UnloadIfNoReferencesWithSmartRef();
        }
    }
}
