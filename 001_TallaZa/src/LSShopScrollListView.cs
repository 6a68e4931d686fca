/*
 * A shop list view that reads and sets the NavigationActive flag across all its items and aligns
 * its scroll camera's top-left corner with initialCameraTopLeft. Every item must be an
 * LSShopScrollListViewItem, or the casts throw.
 */
using UnityEngine;


/// <summary>
/// ショップ画面のリストで必要な機能を提供します。
/// </summary>
public class LSShopScrollListView : SE9UIListView
{
    /// <summary>
    /// リスト表示時のカメラの初期位置（左上）
    /// </summary>
    public Transform initialCameraTopLeft;

 
    public bool IsExistsActiveNavigation( )
    {
        bool pActive = false;
        // Stops at the first item with navigation on; an empty list gives false.
        foreach (var listview in Items)
        {
            var shopListView = (LSShopScrollListViewItem)listview;
            if (shopListView.NavigationActive)
            {
                pActive = true;
                break;
            }
        }
        return pActive;
    }

    public void AllItemNavigationActive(bool pActive)
    {
        foreach (var listview in Items)
        {
            var shopListView = (LSShopScrollListViewItem)listview;
            // Navigation is changed only on items whose navigation state differs from pActive.
            if (shopListView.NavigationActive != pActive)
            {
                shopListView.NavigationActive = pActive;
            }
        }
    }

    /// <summary>
    /// 自身の scrollView の UIScrollView をスクロールさせて、初期のトップレフトをItemの位置にする
    /// </summary>
    public void AdjustCameraPosition() {
        // Moves the camera only in x and y, by the offset between its viewport top-left corner and
        // the marker.
        var scrollView = GetDraggableLayer().GetDraggableCamera().camera;

        var scrollViewTopLeft = scrollView.ViewportToWorldPoint(new Vector3(0.0f, 1.0f, 0.0f));
        var delta = initialCameraTopLeft.position - scrollViewTopLeft;

        var orgPos = scrollView.transform.position;
        var nextPost = new Vector3(orgPos.x + delta.x, orgPos.y + delta.y, orgPos.z);
        scrollView.transform.position = nextPost;
    }
}
