/*
 * Announces a building won from a premium gacha with its shop image, a localized title and, when
 * stamps were added, a stamp-count line. AddStampCount must be set before SetImageAndTitle, which
 * reads it once. The continue handler starts another draw on the same Series.
 */
using System.Collections;

public class LSPremiumGetPrizeDialog : SE9UIDialog {

  public UISprite itemGetPanelIconSprite;

  public LSUILabel titleLabel;

  public UnityEngine.GameObject pointComponent;

  public LSUILabel pointLabel;

  private GachaSeries mGachaSeries;
  public GachaSeries Series { get { return mGachaSeries; } set { mGachaSeries = value; } }

  private LSPremiumGachaController.CostType mCostType;
  public LSPremiumGachaController.CostType CostType { get { return mCostType; } set { mCostType = value; } }

  private int mAddStampCount;
  public int AddStampCount { get { return mAddStampCount; } set { mAddStampCount = value; } }

  protected override void Awake() {
    base.Awake();
  }

  public void SetImageAndTitle(Building buildingData) {
    buildingData.LoadShopMenuImageSpriteTo(itemGetPanelIconSprite);
    itemGetPanelIconSprite.MakePixelPerfect();

    titleLabel.text = string.Format(Localization.instance.Get("Gacha_Dekitayo"), buildingData.Name);

    // A count of 0 or less hides the point component and clears its label, so a reused dialog
    // shows no old count.
    if (AddStampCount > 0) {
      this.pointComponent.SetActive(true);
      this.pointLabel.text =
          string.Format(Localization.instance.Get("PremiiumGetPrizeDialog_GetPoint"), AddStampCount.ToString());
    } else {
      this.pointComponent.SetActive(false);
      this.pointLabel.text = string.Empty;
    }
  }

  protected override IEnumerator OnShow() {
    return base.OnShow();
  }

  private void OnOKButtonClick() {
    Close();
  }

  /// <summary>
  /// The next sequence is always requested with the marble cost, and this dialog closes after the
  /// request.
  /// </summary>
  private void OnContinueButtonClick() {
    SE9Singleton<LSPremiumGachaController>.Instance.StartGachaSequence(Series, LSPremiumGachaController.CostType.Marble);
    Close();
  }
}
