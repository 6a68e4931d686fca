/*
 * Adds a slot machine icon over the building in Awake and keeps it visible only while the
 * building's player data exists and is constructed. Clicking the icon opens a new slot machine
 * panel window.
 */
using UnityEngine;


public class SlotMachineIconController : BuildingIconController
{
    // Prefab 保持用
    public GameObject slotMachineIconPrefab;

    // インスタンス保持用フィールド
    private GameObject slotMachineIcon;

    protected override void Awake()
    {
        base.Awake();

        // The icon starts hidden until UpdateIcon sees a constructed building.
        this.slotMachineIcon = AddIcon(this.slotMachineIconPrefab, this.gameObject, "SlotMachineIcon_Click", 200f);
        this.slotMachineIcon.SetActive(false);
    }

    public override void UpdateIcon()
    {
        // The slot icon's visibility is set before the base class updates its own icons.
        UpdateSlotMachineIcon();        
        base.UpdateIcon();
    }

    private void UpdateSlotMachineIcon()
    {
        if (this.gameObject == null || !this.gameObject.activeInHierarchy || !enabled)
        {
            return;
        }

        if (slotMachineIcon == null)
        {
            return;
        }

        // A missing controller or missing player data counts as not constructed, which hides the
        // icon.
        PlayerBuilding building = null;
        if (controller != null)
        {
            building = controller.PlayerBuildingData;
        }

        if (building != null && building.IsConstructed)
        {
            slotMachineIcon.SetActive(true);
        }
        else
        {
            slotMachineIcon.SetActive(false);
        }
    }

    private void SlotMachineIcon_Click()
    {
        var panel = SE9UIManager.CreateWindow<LSSlotMachinePanel>(string.Empty);

        panel.Show();
    }
}
