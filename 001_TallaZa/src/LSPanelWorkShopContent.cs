/*
 * Builds the workshop crafting list. SetParameter stores the workshop controller of the sender,
 * and OnShow opens a close overlay and fills a list view with each item the building can craft for
 * the player's language. SetParameter must run before OnShow, because the listing reads the stored
 * controller.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 工房画面
/// </summary>
public class LSPanelWorkShopContent : LSBasePanel
{
    private const string LIST_VIEW_ITEM_NAME = "LSWorkShopListViewItem";
    public int listViewItemShowCount = 5;
	
    public UnityEngine.Transform topLeft;
    public UnityEngine.Transform bottomRight;

    private FingerGestures fingerGestures;
    LSWorkShopController lsWorkShopController;

    #region プロパティ

    /// <summary>
    /// 予約かどうか
    /// </summary>
    public bool IsReservation
    {
        get;
        set;
    }

    public LSWorkShopController WorkShopController{
        get {return this.lsWorkShopController;}
    }

    #endregion
	
    protected override IEnumerator OnShow()
    {
        //同じパネルが立ち上がってしまうのでクリアしておきます。
        {
            relationalWindows.Clear();
            LSCloseOverlap window = SE9UIManager.CreateWindow<LSCloseOverlap>();
            window.forceClose = false;
            window.OnCloseBtnTap = this.Close;
            relationalWindows.Add(window);
        }

        // 初期化処理
        StartCoroutine(InitialSetting());

        yield return StartCoroutine(base.OnShow());
    }

    /// <summary>
    /// パラメータの設定
    /// </summary>
    /// <param name="sender">送信者</param>
    /// <param name="isReservation">予約かどうか</param>
    public void SetParameter(UnityEngine.GameObject sender, bool isReservation=false)
    {
        // The sender must carry an LSWorkShopController, and that object a BuildingController, for
        // InitialSetting to read the building.
        this.lsWorkShopController = sender.GetComponent<LSWorkShopController>();
        this.IsReservation = isReservation;
    }

    /// <summary>
    /// 初期セッティング
    /// </summary>
    /// <returns>コルーチン</returns>
    private IEnumerator InitialSetting()
    {
        BuildingController buildController = this.lsWorkShopController.GetComponent<BuildingController>();
        Building building = buildController.BuildingData;

        LSWorkShopListView listView = SE9UIManager.CreateListView<LSWorkShopListView>();
        listView.TopLeft = this.topLeft;
        listView.BottomRight = this.bottomRight;
		
        listView.LoadListViewItem(LIST_VIEW_ITEM_NAME);
        listView.ParentWindow = this;
        this.relationalListView = listView;

        // 画面作成
        Player player = LSGameManager.GameContext.Player;
        LSUserLanguage lang = player.Language;
        foreach(ItemMaterial item in building.GetCraftableItems(lang))
        {
            // Each row carries its item under the key "ItemData".
            System.Collections.Hashtable ht = new System.Collections.Hashtable();
            ht.Add("ItemData", item);
            listView.AddItem(ht);

            // ShowRelational runs after every full group of listViewItemShowCount items, and once
            // more below for a partial group. With 12 items and a count of 5 it runs at 5, at 10,
            // and then once for the last 2; with no items it never runs. The count must not be
            // zero.
            if(listView.Items.Count % this.listViewItemShowCount == 0)
            {
                this.ShowRelational();
            }
        }

        if(listView.Items.Count % this.listViewItemShowCount != 0)
        {
            this.ShowRelational();
        }

        yield return null;
    }
}
