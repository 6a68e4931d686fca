/*
 * Side panel for the workshop building: it shows up to three level stars and toggles the upgrade,
 * level-change and reservation buttons from the building's data. Start looks up the stars once,
 * and PanelSettings fills them when the panel is shown. DisplaySettings sets the buttons after the
 * fade-in completes. Tapping to make items opens the workshop content window. Buying a reservation
 * hides this panel and opens the reservation panel.
 */
using TallaZa.Data;
using UnityEngine;

/// <summary>
/// 作業小屋のilsdialog_side_panel_workshopを作るクラス
/// </summary>
public class LSPanelWorkShop : LSRightPanelBase {

    private GameObject panelCallerWorkshop;
    private LSConfirmDialog confirmDialog;

    [SerializeField]
    private GameObject upgradeButton;
	public GameObject levelChangeButton;

    // 予約購入ボタン
    public GameObject buyReservationButton;

    private UISprite[] levelStarArray = new UISprite[3];

    public override void Start() {
        type = PanelType.WorkShopPanel;
        id = LSPanelHelper.GetId(type);
        LSPanelController.Instance.RegisterPanel(id, this);

		base.Start();

        for (int i = 0; i < 3; ++i) {
            // Expects children LVBox/Star1 to Star3; a missing one makes Find return null and
            // GetComponent throw.
            levelStarArray[i] = transform.Find(string.Format("LVBox/Star{0}", i + 1)).GetComponent<UISprite>();
        }
    }

    public override void Show(GameObject go = null) {
        base.Show(go);
    }

    protected override void PanelSettings() {
        base.PanelSettings();

        if (controller == null) {
            return;
        }

        var data = controller.PlayerBuildingData;
        var level = data.Level;
        var maxLevel = data.MaxLevel;
        // Stars at or beyond maxLevel are hidden, and the rest are lit up to level. Example:
        // maxLevel 2, level 1 gives star 1 on, star 2 off and star 3 hidden.
        for (int i = 0; i < 3; ++i) {
            if (i < maxLevel) { // 0 ~ maxLevel - 1 まで
                levelStarArray[i].enabled = true;
            } else {
                levelStarArray[i].enabled = false;
                continue;
            }

            if (i < level) {
                levelStarArray[i].spriteName = ON_LEVEL_STAR_SPRITE;
            } else {
                levelStarArray[i].spriteName = OFF_LEVEL_STAR_SPRITE;
            }
        }
    }

    protected override void DisplaySettings(UIPanelAlpha uiPanelAlpha) {
        base.DisplaySettings(uiPanelAlpha);

        bool isUpgradable = false;
        var upgradable = controller.PlayerBuildingData as IUpgradable;
        if (upgradable != null) {
            var status = upgradable.CheckUpgradeStatus();
            if (status != UpgradeStatus.NotUpgradeable) {
                isUpgradable = true;
            }
        }
        upgradeButton.SetActive(isUpgradable);

        // Parses as (isUpgradable || level <= 1) ? false : true, so the button shows only when no
        // upgrade is offered and the level is 2 or more.
        levelChangeButton.SetActive(isUpgradable || controller.PlayerBuildingData.Level <= 1 ? false : true);

        // 予約続き購入ボタン
        buyReservationButton.SetActive(controller.PlayerBuildingData.CanBuyReservation());
    }

    // つくる
    private void OnGenerate_Tap (GameObject sender)
    {
        LSPanelWorkShopContent workShopContent = SE9UIManager.CreateWindow<LSPanelWorkShopContent>(string.Empty, true);
        workShopContent.SetParameter(controller.gameObject, false);  // 第２引数→trueあったら仕組みボタンオフ
        SE9UIManager.ShowWindow(workShopContent, true, true);
    }

    // 予約続き購入
    private void BuyReservation_Tap(GameObject sender) {
        // Hide leaves controller set, so its building data is still readable for the reservation
        // panel.
        Hide();

        LSReservationDescriptionPanel panel = LSReservationDescriptionPanel.Create(controller.PlayerBuildingData);
        SE9UIManager.ShowWindow(panel, true, true);
    }
}
