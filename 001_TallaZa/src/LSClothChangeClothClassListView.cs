/*
 * Builds a vertical list of clothing-category cells for one wearer and passes cloth picks from any
 * cell on to OnClothSelected, tagged with that cell's category. AddClothClassContainer creates
 * each cell and hooks Item_Selected to it. SelectCloth and GetSelectedClothes drive or read the
 * cells. Reposition stacks the cells downward from offset and puts bottomBlock below the last one.
 * A layout asked for before Start is held until the next LateUpdate.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 人間に着せ替え可能なカテゴリ選択における一覧。
/// </summary>
public class LSClothChangeClothClassListView : SE9UIListView {
    public Action<LSClothChangeClothClassListView, ClothChangeClass, IClothChangeUnit> OnClothSelected;

    public Vector2 offset;
    public float padding = 10f;
    public Transform bottomBlock;

    private bool started;
    /// <summary>
    /// Marks a layout requested before Start ran, so LateUpdate performs it once the view has
    /// started.
    /// </summary>
    private bool repositionNow;

    protected override void Start() {
        started = true;
        base.Start();
    }

    private void LateUpdate() {
        if (repositionNow) {
            repositionNow = false;
            Reposition();
        }
    }
	
    /// <summary>
    /// カテゴリを追加。
    /// </summary>
    public LSClothChangeClothClassListViewItem AddClothClassContainer(IClothChangeTarget resident,
                                                                      ClothChangeClass clothClass,
                                                                      IEnumerable<IClothChangeUnit> clothes,
                                                                      bool autoReposition) {
        // ToArray copies the clothes, so later changes to the caller's sequence don't reach the
        // cell; a null sequence throws here.
        var settings = new Hashtable {
            { "Resident", resident },
            { "ClothClass", clothClass },
            { "Clothes", clothes.ToArray() },
        };
        // The as cast gives null when the created item is not a category cell; then no handler is
        // hooked up and null is returned.
        var cell = AddItem(settings, autoReposition, null) as LSClothChangeClothClassListViewItem;
        if (cell != null) {
            cell.OnSelected += Item_Selected;
        }
        return cell;
    }

    /// <summary>
    /// カテゴリ、アイテムを指定して、着せ替えてUIで選択する。
    /// </summary>
    public void SelectCloth(ClothChangeClass clothClass, IClothChangeUnit cloth) {
        // Only the first cell with that category is used; with no match the call does nothing.
        var cell = Items.OfType<LSClothChangeClothClassListViewItem>().FirstOrDefault(x => x.ClothClass == clothClass);
        if (cell != null) {
            cell.Select(cloth);
        }
    }

    /// <summary>
    /// 現在選択している着せ替え。
    /// </summary>
    public IEnumerable<IClothChangeUnit> GetSelectedClothes() {
        // The query is lazy, so it reads each cell's SelectedCloth when it is enumerated, skipping
        // cells with nothing selected.
        return Items.OfType<LSClothChangeClothClassListViewItem>()
            .Select(x => x.SelectedCloth)
            .Where(x => x != null);
    }

    public override void Reposition(bool forceSort) {
        if (!started) {
            repositionNow = true;
            return;
        }
        // Example: offset (0, 0), padding 10, cells 100 and 50 high: the cells sit at y 0 and
        // -110, and bottomBlock at -170.
        float offsetY = 0.0f;
        foreach (LSClothChangeClothClassListViewItem item in Items) {
            item.transform.localPosition = new Vector3(offset.x, offset.y - offsetY, 0.0f);
            offsetY += item.RelativeContentsHeight;
            offsetY += padding;
        }
        bottomBlock.localPosition = new Vector3(offset.x, offset.y - offsetY, 0.0f);
    }

    private void Item_Selected(LSClothChangeClothClassListViewItem sender, IClothChangeUnit cloth) {
        if (sender == null) {
            return;
        }
        if (OnClothSelected != null) {
            OnClothSelected(this, sender.ClothClass, cloth);
        }
    }
    
    private void OnDismiss() {
        foreach (LSClothChangeClothClassListViewItem eachItem in Items.OfType<LSClothChangeClothClassListViewItem>()) {
            eachItem.OnDismiss();
        }
    }

    protected override void OnDestroy() {
        OnClothSelected = null;
        base.OnDestroy();
    }
}
