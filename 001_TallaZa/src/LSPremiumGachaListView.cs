/*
 * A dialog list of the buildings in a premium gacha series, set up from ParentDialog.Series.
 * ParentDialog must be set before Start, which fills the banner and marble price and gives the
 * banner the list's draggable camera. AddItem wraps a building in settings and registers the new
 * row with invisibleItemsDisabler. AdjustCameraPosition scrolls the camera so its top-left corner
 * matches initialCameraTopLeft.
 */
using System.Collections;
using UnityEngine;

public class LSPremiumGachaListView : SE9UIDialogListView {

    public const string ITEM_SETTINGS_KEY_GACHA_BUILDING = "GACHA_BUILDING";

    public UISprite uiBanner;
    public GameObject marbleIcon;
    public LSUILabel requiredMarbleLabel;
    /// <summary>
    /// 表示が見切れないように、リストの上下のアイテムを待避させるコントローラ
    /// </summary>
    public LSInvisibleListViewItemsDisabler invisibleItemsDisabler;
    /// <summary>
    /// リスト表示時のカメラの初期位置（左上）
    /// </summary>
    public Transform initialCameraTopLeft;

    public LSPremiumGachaItemListDialog ParentDialog { get; set; }

    protected override void Start() {
        base.Start();

        // Without ParentDialog nothing below runs, so the banner and price keep their prefab
        // state.
        if (ParentDialog == null) {
            SE9Logger.LogError("ParentDialog not set!!");
            return;
        }

        uiBanner.SetSpriteImage(ParentDialog.Series.BannerSprite, makePerfect: false);

        var displayMarblePrice = ParentDialog.Series.DisplayMarblePrice;
        if (displayMarblePrice) {
            marbleIcon.SetActive(true);
            // Shown as x followed by the amount, for example x5.
            requiredMarbleLabel.text = "x" + ParentDialog.Series.RequiredMarble;
        } else {
            marbleIcon.SetActive(false);
        }

        // Lets drags that start on the banner scroll the list; skipped when the banner has no
        // UIDragCamera.
        var bannerUIDragCamera = uiBanner.GetComponent<UIDragCamera>();
        if (bannerUIDragCamera != null) {
            var draggableLayer = GetDraggableLayer();
            bannerUIDragCamera.draggableCamera = draggableLayer.GetDraggableCamera();
        }
    }

    public SE9UIListViewItem AddItem(GachaSeriesBuilding gachaBldgInfo, bool autoReposition) {
        var settings = new Hashtable();
        settings[ITEM_SETTINGS_KEY_GACHA_BUILDING] = gachaBldgInfo;

        // The result is null if the created item is not an LSPremiumGachaListViewItem, and that
        // value is still passed to the disabler.
        var result = AddItem(settings, autoReposition) as LSPremiumGachaListViewItem;

        invisibleItemsDisabler.AddTargetListViewItem(result, LSInvisibleListViewItemsDisabler.TargetState.None);

        return result;
    }

    /// <summary>
    /// 自身の scrollView の UIScrollView をスクロールさせて、初期のトップレフトをItemの位置にする
    /// </summary>
    public void AdjustCameraPosition() {
        var scrollView = GetDraggableLayer().GetDraggableCamera().camera;

        // Viewport (0,1) is the camera's top-left corner in world space. For example, a corner at
        // (-2,3) and a marker at (-1,5) move the camera by (1,2), and z is kept.
        var scrollViewTopLeft = scrollView.ViewportToWorldPoint(new Vector3(0.0f, 1.0f, 0.0f));
        var delta = initialCameraTopLeft.position - scrollViewTopLeft;

        var orgPos = scrollView.transform.position;
        var nextPost = new Vector3(orgPos.x + delta.x, orgPos.y + delta.y, orgPos.z);
        scrollView.transform.position = nextPost;
    }
}
