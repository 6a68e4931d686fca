/*
 * List view of gacha stamp shop entries, laid out horizontally by hand as building items and wider
 * banner items. AddItem picks the prefab and registers each item with invisibleItemsDisabler.
 * ItemReposition then places the items left to right from FIRST_POSITION_X. Shortly after Start,
 * the draggable camera is moved so its top-left corner meets initialCameraTopLeft. The navigation
 * helpers read or set NavigationActive on building items only.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// ilsdialog_gacha_stamp_charge_miniで見えるリストビューはこいつ
/// </summary>
public class LSGachaStampShopListView : SE9UIDialogListView
{
    public const string ITEM_SETTINGS_KEY_STAMP_SHOP = "STAMP_SHOP";

    /// <summary>
    /// Left edge x used by ItemReposition; building items advance it by BUILDING_WIDTH, and every
    /// other item by BANNER_WIDTH.
    /// </summary>
    public const float FIRST_POSITION_X = -330f;

    public const float BANNER_WIDTH = 560f;

    public const float BUILDING_WIDTH = 300f;

    public Transform initialCameraTopLeft;

    public Transform contentsArea;

    public GameObject listViewBuildingItem;

    public GameObject listViewBannerItem;
    public LSInvisibleListViewItemsDisabler invisibleItemsDisabler;

    public LSGachaStampShopListView()
    {
    }

    public LSGachaStampShopListDialog ParentDialog { get; set; }

    protected override void Start()
    {
        base.Start();
        if (ParentDialog == null) {
            SE9Logger.LogError("ParentDialog not set!!");
            return;
        }
        // Runs only when ParentDialog is set, after a 0.1 s delay.
        Invoke("AdjustCameraPosition", 0.1f);
    }

    public bool IsExistsActiveNavigation(){
        bool result = false;
        // True as soon as one building item has navigation on; banners are ignored.
        foreach (var item in Items) {
            var building = item.GetComponent<LSGachaStampShopListViewBuildingItem>();
            if (building != null) {
                if (building.NavigationActive) {
                    result = true;
                    break;
                }
            }
        }
        return result;
    }

    public void AllItemNavigationActive(bool pActive){
        foreach (var item in Items) {
            var building = item.GetComponent<LSGachaStampShopListViewBuildingItem>();
            if (building != null) {
                // Navigation is changed only on items whose navigation state differs from pActive.
                if (building.NavigationActive != pActive) {
                    building.NavigationActive = pActive;   
                }
            }
        }
    }

    public void ItemReposition(){
        Reposition();
        // The base layout runs first, then grid is turned off and the items are placed by hand
        // below.
        grid.enabled = false;

        float positionX = FIRST_POSITION_X;
        // Example: building, building, banner, building sit at x -330, -30, 270 and 830.
        foreach (var item in Items) {
            var building = item.GetComponent<LSGachaStampShopListViewBuildingItem>();
            if (building != null) {
                item.gameObject.transform.localPosition = new Vector3(positionX, 0f, 0f);
                positionX += LSGachaStampShopListView.BUILDING_WIDTH;
            }else{
                item.gameObject.transform.localPosition = new Vector3(positionX, 0f, 0f);
                positionX += LSGachaStampShopListView.BANNER_WIDTH;
            }
        }

    }

    public SE9UIListViewItem AddItem(GachaSeriesShop gachaSeriesShop, bool isBanner, bool autoReposition)
    {
        Hashtable hash;
        hash = new Hashtable();
        hash[ITEM_SETTINGS_KEY_STAMP_SHOP] = gachaSeriesShop;
        SE9UIListViewItem item;
        if (isBanner){
            item = base.AddItem(hash, autoReposition, listViewBannerItem);
        }else{
            item = base.AddItem(hash, autoReposition, listViewBuildingItem);
        }

        // Every added item, banner or building, is registered with the disabler in state None.
        invisibleItemsDisabler.AddTargetListViewItem(item, LSInvisibleListViewItemsDisabler.TargetState.None);
        return item;
    }

    private void AdjustCameraPosition() {
        var dCamera = GetDraggableLayer().GetDraggableCamera().camera;
        // Viewport (0, 1) is the top-left of the view. The camera is shifted in x and y by the gap
        // to initialCameraTopLeft, and keeps its z.
        var target = dCamera.ViewportToWorldPoint(new Vector3(0, 1, 0));
        var delta = initialCameraTopLeft.position - target;
        var newPosition = dCamera.transform.position;
        newPosition = new Vector3(newPosition.x + delta.x, newPosition.y + delta.y, newPosition.z);
        dCamera.transform.position = newPosition;
    }
}
