/*
 * Shows one category of cloth-change items as a labelled grid of pooled item widgets and tracks
 * which one is selected. ApplySettings returns any earlier widgets to the prefab pool and builds
 * one widget per entry of the Clothes setting. UpdateUI then sets the label text and grid cell
 * size from the ClothClass setting and refreshes each widget. Clicks on a widget go through
 * Select, which deselects the old widget, selects the new one and raises OnSelected. OnDismiss
 * also returns widgets to the pool, and OnDestroy drops the OnSelected subscribers.
 */
using System;
using System.Linq;
using UnityEngine;

public class LSClothChangeClothClassListViewItem : SE9UIListViewItem {
    /// <summary>
    /// 着せ替えのアイテムが選択状態になる時に呼ばれるイベントです。
    /// </summary>
    public Action<LSClothChangeClothClassListViewItem, IClothChangeUnit> OnSelected;

    /// <summary>
    /// UILabel です。着せ替えタイプの説明表記を行います。
    /// </summary>
    public LSUILabel uiClothClassLabel;
    /// <summary>
    /// 自身の UIGrid です。着せ替えアイテムをここに並べます。
    /// </summary>
    public SE9UIGrid uiClothesGrid;
    /// <summary>
    /// 着せ替えアイテムのスタンプです。
    /// </summary>
    public LSUIClothChangeClothItem uiClothItemPrefab;

    /// <summary>
    /// 帽子タイプのアイテムのサイズ
    /// </summary>
    public Vector2 hatCellSize;
    /// <summary>
    /// 着衣タイプのアイテムのサイズ（着せ替えセットも含まれます）
    /// </summary>
    public Vector2 bodyClothCellSize;
    /// <summary>
    /// フルコーディネートのアイテムのサイズ
    /// </summary>
    public Vector2 fullClothCellSize;
    /// <summary>
    /// フルコーディネート (靴なし) のアイテムのサイズ
    /// </summary>
    public Vector2 fullClothWithoutShoesCellSize;
    /// <summary>
    /// 靴のアイテムのサイズ
    /// </summary>
    public Vector2 shoesCellSize;

    /// <summary>
    /// どうぶつ用フルコーディネートアイテムのサイズ
    /// </summary>
    public Vector2 npcFullClothCellSize;

    // ---- cache ----
    LSUIClothChangeClothItem[] uiClothItems;
    // -----------
    // Property
    // -----------
    /// <summary>
    /// 着せ替えを行う対象です。
    /// </summary>
    public IClothChangeTarget Resident {
        // The as cast gives null when the stored value is not an IClothChangeTarget.
        get { return Settings["Resident"] as IClothChangeTarget; }
    }

    /// <summary>
    /// このアイテムに含まれる着せ替えを分類します。
    /// </summary>
    public ClothChangeClass ClothClass {
        // Unboxing cast, so a missing or non-ClothChangeClass value throws.
        get { return (ClothChangeClass)Settings["ClothClass"]; }
    }

    public IClothChangeUnit[] Clothes {
        // Gives null when the stored value is not an IClothChangeUnit array.
        get { return Settings["Clothes"] as IClothChangeUnit[]; }
    }

    public IClothChangeUnit SelectedCloth {
        get {
            // Nothing selected gives null.
            if (SelectedClothItem == null) {
                return null;
            }

            return SelectedClothItem.Cloth;
        }
    }

    /// <summary>
    /// Changed only through Select and ResetClothItems.
    /// </summary>
    public LSUIClothChangeClothItem SelectedClothItem { get; private set; }

    /// <summary>
    /// 標準的なテキスト高さを含むコンテンツの高さです。
    /// </summary>
    public float RelativeContentsHeight {
        get {
			// Starts as a zero-size box at the local origin, so the origin always lies inside the
			// measured area together with the label and grid boxes.
			Bounds bounds = new Bounds ();

			// 分類ラベル
			bounds.Encapsulate (NGUIMath.CalculateRelativeWidgetBounds (transform, uiClothClassLabel.cachedTransform));

			// 着せ替えリスト
			var gridSize = uiClothesGrid.CalcSize ();
			Bounds gridBounds = new Bounds ();
			var grideCellWidth = uiClothesGrid.cellWidth;
			var gridCellHeight = uiClothesGrid.cellHeight;
			// The box reaches half a cell left of and above the grid position and extends
			// CalcSize().y plus half a cell below it. For example, a 100x80 cell at (0,0) with a
			// size of (300,160) gives a min of (-50,-200), a max of (250,40) and a height of 240.
			gridBounds.min = uiClothesGrid.transform.localPosition - new Vector3 (grideCellWidth / 2.0f, gridSize.y + gridCellHeight / 2.0f, 0.0f);
			gridBounds.max = gridBounds.min + new Vector3 (gridSize.x, gridSize.y + gridCellHeight, 0.0f);

			bounds.Encapsulate (gridBounds);

            return bounds.size.y;
        }
    }

    // ---------
    // Method
    // ---------
    /// <summary>
    /// この分類の着せ替えアイテムのうち、任意の着せ替えアイテムを選択状態にします。
    /// もし、見つからなかった場合は、何もしません。
    /// </summary>
    /// <param name="cloth">着せ替え</param>
    public void Select(IClothChangeUnit cloth) {
        // Matches on the cloth reference. An unknown cloth leaves the selection unchanged and
        // raises no event. The widgets must already exist, so ApplySettings must have run first.
        var uiClothItem = uiClothItems.FirstOrDefault(x => x.Cloth == cloth);
        if (uiClothItem == null) {
            return;
        }

        Select(uiClothItem);
    }

    /// <summary>
    /// 選択状態の着せ替えアイテムを設定します。
    /// 何も選択しない (選択を解除する) 場合は null を設定します。
    /// </summary>
    /// <param name="uiClothItem">UIcloth item.</param>
    public void Select(LSUIClothChangeClothItem uiClothItem) {
        // Selecting the current widget again does nothing and raises no event.
        if (SelectedClothItem == uiClothItem) {
            return;
        }

        // The old widget is told first, so two widgets are never shown selected at once.
        if (SelectedClothItem != null) {
            SelectedClothItem.OnSelectedChange(false);
        }

        SelectedClothItem = uiClothItem;

        if (SelectedClothItem != null) {
            SelectedClothItem.OnSelectedChange(true);
        }

        if (OnSelected != null) {
            OnSelected(this, SelectedCloth);
        }
    }

    /// <summary>
    /// <inheritdoc cref="SE9UIListViewItem.ApplySettings"/>
    /// </summary>
    public override void ApplySettings() {
        // The base runs first, before the widgets are rebuilt from the new settings.
        base.ApplySettings();

        // Clearing first also drops the selection, so a reapplied item always starts with nothing
        // selected.
        ResetClothItems();
        CreateClothItems();

        // Runs after creation, so the new widgets receive their UpdateUI call.
        UpdateUI();
    }
    
    /// <summary>
    /// UI を更新します。
    /// </summary>
    public void UpdateUI () {
        UpdateClothClassLabel();
        UpdateClothesGrid();

        if (uiClothItems != null) {
            foreach (var clothItem in uiClothItems) {
                clothItem.UpdateUI();
            }
        }
    }

    /// <summary>
    /// 着せ替え変更アイテムのプールを可能な限り戻します。
    /// </summary>
    private void ResetClothItems() {
        if (uiClothItems != null) {
            var prefabObjectPool = SE9PrefabObjectPool.GetPool (uiClothItemPrefab);
            // The selection is cleared without raising OnSelected.
            if (SelectedClothItem != null) {
                SelectedClothItem.OnSelectedChange(false);
                SelectedClothItem = null;
            }
            foreach (var clothItem in uiClothItems) {
                prefabObjectPool.Save(clothItem, true);
            }

            uiClothItems = null;
        }
    }

    /// <summary>
    /// 着せ替えのアイテムを、各種設定値から作成します。
    /// </summary>
    private void CreateClothItems() {
        var prefabObjectPool = SE9PrefabObjectPool.GetPool(uiClothItemPrefab);

        // Clothes must be non-null. Its length fixes the widget count, and an empty array gives an
        // empty grid.
        uiClothItems = new LSUIClothChangeClothItem[Clothes.Length];
        for (var i = 0; i < Clothes.Length; i++) {
            var cloth = Clothes[i];

            var uiItem = (LSUIClothChangeClothItem)prefabObjectPool.Get();
            uiItem.transform.parent = uiClothesGrid.transform;
            uiItem.transform.ResetTransform();

            uiItem.Cloth = cloth;
            uiItem.Resident = Resident;
            uiItem.OnClicked += ClothItem_Clicked;

            uiClothItems[i] = uiItem;

            // ドラッグスクロールを設定する
            var dragCamera = uiItem.gameObject.GetOrAddComponent<UIDragCamera>();
            // Sharing the list view's draggable camera lets drags that start on a widget scroll
            // the whole list.
            dragCamera.draggableCamera = this.listView.draggableCamera;
        }

        uiClothesGrid.Reposition();
    }
    
    /// <summary>
    /// 着せ替え分類のラベルを再構築します。
    /// </summary>
    private void UpdateClothClassLabel() {
        var localeKey = string.Empty;
        // Full, FullWithoutShoes and NpcFull share one label; any other value leaves the key
        // empty.
        switch (ClothClass) {
            case ClothChangeClass.Hat:
                localeKey = "ClothChange_Hat";
                break;
            case ClothChangeClass.BodyCloth:
                localeKey = "ClothChange_BodyCloth";
                break;
            case ClothChangeClass.Full:
            case ClothChangeClass.FullWithoutShoes:
            case ClothChangeClass.NpcFull:
	            localeKey = "ClothChange_FullCloth";
	            break;
            case ClothChangeClass.Shoes:
                localeKey = "ClothChange_Shoes";
                break;
        }
        uiClothClassLabel.text = Localization.instance.Get(localeKey);
    }

    /// <summary>
    /// 着せ替え一覧の表示を再構築します。
    /// </summary>
    private void UpdateClothesGrid() {
        // Vector2.one is the fallback for a class with no case below.
        var cellSize = Vector2.one;
        switch (ClothClass) {
            case ClothChangeClass.Hat:
                cellSize = hatCellSize;
                break;
            case ClothChangeClass.BodyCloth:
                cellSize = bodyClothCellSize;
                break;
            case ClothChangeClass.Full:
                cellSize = fullClothCellSize;
                break;
            case ClothChangeClass.FullWithoutShoes:
                cellSize = fullClothWithoutShoesCellSize;
                break;
            case ClothChangeClass.Shoes:
                cellSize = shoesCellSize;
                break;
            case ClothChangeClass.NpcFull:
                cellSize = npcFullClothCellSize;
                break;
        }

        uiClothesGrid.cellHeight = cellSize.y;
        uiClothesGrid.cellWidth = cellSize.x;
    }

    /// <summary>
    /// 画面が破棄される時に呼ばれます。
    /// </summary>
    public void OnDismiss() {
        ResetClothItems();
    }
    /// <summary>
    /// 着せ替えアイテムがクリックされた時に呼ばれます。
    /// </summary>
    /// <param name="uiClothItem">UI cloth item.</param>
    private void ClothItem_Clicked(LSUIClothChangeClothItem uiClothItem) {
        // A null widget is ignored, so a click can never clear the selection.
        if (uiClothItem != null) {
            Select(uiClothItem);
        }
    }


    void OnDestroy() {
        // Clears subscribers so this destroyed item keeps no references to them.
        OnSelected = null;
    }
}
