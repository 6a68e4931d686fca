/*
 * Shows a single item icon over a building whose CollectController reports an item ready, and
 * collects the item when the icon is clicked, optionally gated by FuncCanClick. The icon is
 * created hidden in Awake and shown again on each UpdateIcon. PlayPopAnimation sets the
 * isAnimationPlaying flag and HideItemIcon clears it.
 */
using System;
using UnityEngine;

public class ItemIconController : BuildingIconController
{
    public GameObject itemIconPrefab;

    private CollectController collectController;

    private ItemIcon itemIcon;


    /// <summary>
    /// Optional gate checked before each click collects; when null, every click collects.
    /// </summary>
    public Func<bool> FuncCanClick { get; set; }


    protected override void Awake()
    {
        base.Awake();

        this.itemIcon = AddIcon(this.itemIconPrefab, this.gameObject, "ItemIcon_Click", float.MaxValue).GetComponent<ItemIcon>();
        HideItemIcon();
    }

    protected override void Start()
    {
        collectController = this.gameObject.GetComponent<CollectController>();
    }

    public override void UpdateIcon()
    {
        base.UpdateIcon();
        ShowItemIcon();
    }

    public void SetItemImage(Item item, int quantity)
    {
        this.itemIcon.SetItemImage(item, quantity);
    }

    public void ShowItemIcon()
    {
        if (this.gameObject == null || !this.gameObject.activeInHierarchy || !enabled)
        {
            return;
        }

        var building = controller.PlayerBuildingData;
        if (building.IsWarehouseBuilding || building.IsSleepBuilding)
        {
            return;
        }

        // If Start did not find the component, it is looked up again here; with none present the
        // icon is not shown.
        if (collectController == null)
        {
            collectController = this.gameObject.GetComponent<CollectController>();
            if (collectController == null) return;
        }
        if (!collectController.CanCollect) return;

        // Rewinds tweens from any earlier pop-up before all children are shown again.
        this.itemIcon.Reset();

        this.itemIcon.gameObject.SetActive(true);
        this.itemIcon.ShowIcon();
    }

    public void HideItemIcon(UITweener tweener = null)
    {
        this.isAnimationPlaying = false;
        this.itemIcon.gameObject.SetActive(false);
    }

    public void PlayPopAnimation(UITweener.OnFinished onFinished)
    {
        this.isAnimationPlaying = true;
        this.itemIcon.PopUp(onFinished);
    }

    private void ItemIcon_Click()
    {
        if (this.FuncCanClick != null)
        {
            if (!this.FuncCanClick())
            {
                return;
            }
        }
        this.collectController.CollectItem();
    }
}
