/*
 * Purchase confirmation dialog for clothes. The caller sets Clothes and Prices, and showing the
 * dialog builds one pooled row per cloth, fills the price slots, and splits the localized message
 * around its placeholder. Rows come from a prefab pool and are returned on every rebuild and on
 * Reset; Reset also removes all OK handlers.
 */
using System;
using System.Collections.Generic;
using TallaZa.Data;
using UnityEngine;
using System.Collections;

public class LSClothChangeBuyConfirmDialog : SE9UIDialog
{
    public LSUIClothChangeBuyConfirmDialogCloth uiClothPrefab;
    public SE9UIGrid uiClothesGrid;
    public SE9UITable uiMessageComponent;
    public LSClothChangePanel.PriceComponent[] uiPriceComponents;
    public UILabel uiMessagePre;
    public UILabel uiMessagePost;
    public LSClothChangePanel.PriceIconSettings priceIconSettings;

    public IEnumerable<IClothChangeUnit> Clothes { get; set; }
    public IEnumerable<LSClothChangePanel.Price> Prices { get; set; }

    public event Action<LSClothChangeBuyConfirmDialog> OnOkClick;



    /// <summary>
    /// Clothes and Prices must be set before the dialog is shown, because both are enumerated
    /// without a null check.
    /// </summary>
    protected override IEnumerator OnShow()
    {
        UpdateUI();

        UIPanel panel = GetComponent<UIPanel>();
        if (panel != null) {
            panel.Refresh();
        }

        // Returns the base enumerator directly rather than yielding, so the UI update above runs
        // as soon as OnShow is called.
        return base.OnShow();
    }

    public override void Reset()
    {
        ResetClothes();
        OnOkClick = null;

        base.Reset();
    }

    public void UpdateUI()
    {
        UpdateClothes();
        UpdateMessage();
    }

    public void UpdateClothes()
    {
        ResetClothes();

        SE9PrefabObjectPool pool = SE9PrefabObjectPool.GetPool(uiClothPrefab);
        foreach (IClothChangeUnit cloth in Clothes) {
            LSUIClothChangeBuyConfirmDialogCloth uiCloth = (LSUIClothChangeBuyConfirmDialogCloth)pool.Get();
            uiCloth.transform.parent = uiClothesGrid.transform;
            uiCloth.transform.ResetTransform();
            uiCloth.Cloth = cloth;
            uiCloth.UpdateUI();
            uiClothes.Add(uiCloth);
        }

        uiClothesGrid.Reposition();
    }

    public void UpdateMessage()
    {
        // プライスの示し方を変える
        var pricesEnumerator = Prices.GetEnumerator();
        // Slots are filled in order. Extra prices are ignored and unused slots are hidden; for
        // example, 3 slots with 2 prices shows slots 0 and 1 and hides slot 2.
        int i;
        for (i = 0; i < uiPriceComponents.Length; ++i) {
            if (pricesEnumerator.MoveNext()) {
                uiPriceComponents[i].SetActive(true);
                uiPriceComponents[i].SetPrice(pricesEnumerator.Current, priceIconSettings);
            } else {
                uiPriceComponents[i].SetActive(false);
            }
        }

        // 確認文に購入によって発生する代金のアイコンと金額を埋め込む作業
        string rawDialogMessage = Localization.instance.Get("ClothChangeBuyConfirm_Message");
        // A message with exactly one placeholder splits into two parts, so "A{0}B" gives "A" and
        // "B". A placeholder at the very start gives an empty first part and hides the pre label.
        // Any other placeholder count logs a warning and leaves both labels unchanged.
        string[] splitedMessage = rawDialogMessage.Split(new[] { "{0}" }, StringSplitOptions.None);
        if (splitedMessage.Length != 2) {
            Debug.LogWarning("invalid place holder counts!: " + rawDialogMessage);
        } else {
            if (splitedMessage[0] == string.Empty) {
                uiMessagePre.gameObject.SetActive(false);
            } else {
                uiMessagePre.gameObject.SetActive(true);
                uiMessagePre.text = splitedMessage[0];
            }
            if (splitedMessage[1] == string.Empty) {
                uiMessagePost.gameObject.SetActive(false);
            } else {
                uiMessagePost.gameObject.SetActive(true);
                uiMessagePost.text = splitedMessage[1];
            }
        }

        uiMessageComponent.Reposition();
    }

    private void ResetClothes()
    {
        SE9PrefabObjectPool pool = SE9PrefabObjectPool.GetPool(uiClothPrefab);
        // Every row goes back to the pool before the list is cleared, so rows are reused instead
        // of piling up under the grid.
        foreach (LSUIClothChangeBuyConfirmDialogCloth uiCloth in uiClothes) {
            pool.Save(uiCloth);
        }
        uiClothes.Clear();
    }

    private void OkButton_Click()
    {
        if (OnOkClick != null) {
            OnOkClick(this);
        }
    }

    private List<LSUIClothChangeBuyConfirmDialogCloth> uiClothes = new List<LSUIClothChangeBuyConfirmDialogCloth>();
}
