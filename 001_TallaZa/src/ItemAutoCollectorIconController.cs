/*
 * Keeps one lazily created icon per collector state (waiting, collecting, done, recovering) above
 * the building and shows only the one matching the player data. It hides that icon for warehouse,
 * sleep or unfinished buildings. Clicking the shown icon opens the result panel for a finished
 * collection, asks the building controller to confirm a new collection when one can start, or
 * otherwise opens the collector panel.
 */
using UnityEngine;

public class ItemAutoCollectorIconController : BuildingIconController
{
    [System.Serializable]
    public struct Icons
    {
        public ItemAutoCollectorIcon waiting;
        public ItemAutoCollectorIcon collecting;
        public ItemAutoCollectorIcon collectionDone;
        public ItemAutoCollectorIcon recovering;
    }
    
    /// <summary>
    /// Prefabs assigned per state; each is instantiated only the first time its state is shown.
    /// </summary>
    public ItemAutoCollectorIconController.Icons itemAutoCollectorIconPrefabs;
    
    /// <summary>
    /// Instances created from itemAutoCollectorIconPrefabs, filled field by field through
    /// SetCurrentIcon's ref parameter. A null field means that state has not been shown yet.
    /// </summary>
    private ItemAutoCollectorIconController.Icons instantiatedItemAutoCollectorIcons;
    /// <summary>
    /// The icon now visible, or null after HideCurrentItemAutoCollectorIcon.
    /// </summary>
    private ItemAutoCollectorIcon currentItemAutoCollectorIcon;

    /// <summary>
    /// PlayerBuilding を取得するプロパティ
    /// </summary>
    public PlayerItemAutoCollectorBuilding PlayerItemAutoCollector {
        get { return (PlayerItemAutoCollectorBuilding)PlayerBuilding; }
    }

    public override void UpdateIcon()
    {
        base.UpdateIcon();
        UpdateItemAutoCollectorIcon();
    }

    public void UpdateItemAutoCollectorIcon()
    {
        Debug.Log("UpdateItemAutoCollectorIcon");

        // Returns without change when the object is inactive or the component is disabled.
        if (this.gameObject == null || !this.gameObject.activeInHierarchy || !enabled)
        {
            return;
        }

        if (controller.PlayerBuildingData.IsWarehouseBuilding
        || controller.PlayerBuildingData.IsSleepBuilding
        || !controller.IsConstructionCompleted)
        {
            this.HideCurrentItemAutoCollectorIcon();
            return;
        }

        PlayerItemAutoCollection collection = this.PlayerItemAutoCollector.GetCurrentCollection();
        if (collection != null)
        {
            if (collection.IsDone)
            {
                this.SetCurrentIcon(this.itemAutoCollectorIconPrefabs.collectionDone,
                    ref this.instantiatedItemAutoCollectorIcons.collectionDone);
            }
            else
            {
                this.SetCurrentIcon(this.itemAutoCollectorIconPrefabs.collecting,
                    ref this.instantiatedItemAutoCollectorIcons.collecting);
            }
        }
        else if (this.PlayerItemAutoCollector.IsRecovering)
        {
            this.SetCurrentIcon(this.itemAutoCollectorIconPrefabs.recovering,
                ref this.instantiatedItemAutoCollectorIcons.recovering);
        }
        else
        {
            this.SetCurrentIcon(this.itemAutoCollectorIconPrefabs.waiting,
                ref this.instantiatedItemAutoCollectorIcons.waiting);
        }
    }

    /// <summary>
    /// Instantiates the state's icon on first need and stores it back through ref, so later calls
    /// reuse it. It then hides the previously shown icon if that icon differs and activates this
    /// one; repeating the same state leaves one active icon.
    /// </summary>
    private void SetCurrentIcon(ItemAutoCollectorIcon prefab, ref ItemAutoCollectorIcon instantiated)
    {
        if (instantiated == null)
        {
            // The string names the click handler method below, so both must change together.
            instantiated = this.AddIcon(prefab.gameObject, this.gameObject, "ItemAutoCollectorIcon_Click", float.MaxValue).GetComponent<ItemAutoCollectorIcon>();
            instantiated.Initialize(this.PlayerItemAutoCollector);
        }
        if (currentItemAutoCollectorIcon != null && currentItemAutoCollectorIcon != instantiated)
        {
            this.currentItemAutoCollectorIcon.gameObject.SetActive(false);
        }
        instantiated.gameObject.SetActive(true);
        this.currentItemAutoCollectorIcon = instantiated;
    }

    private void HideCurrentItemAutoCollectorIcon()
    {
        if (null != currentItemAutoCollectorIcon)
        {
            currentItemAutoCollectorIcon.gameObject.SetActive(false);
            currentItemAutoCollectorIcon = null;
        }
    }

    /// <summary>
    /// Checked in order: a finished collection wins over starting a new one, which wins over
    /// opening the panel. The start branch casts controller, so this component must sit on a
    /// building driven by ItemAutoCollectorController.
    /// </summary>
    private void ItemAutoCollectorIcon_Click()
    {
        PlayerItemAutoCollection currentCollection = this.PlayerItemAutoCollector.GetCurrentCollection();
        if (currentCollection != null && currentCollection.IsDone)
        {
            LSItemAutoCollectionResultPanel resultPanel =
                LSItemAutoCollectionResultPanel.Create(currentCollection);
            resultPanel.Show(false);
        }
        else if (PlayerItemAutoCollector.CanStartCollection)
        {
            ((ItemAutoCollectorController)controller).OnCollectionStartRequested();
        }
        else
        {
            LSPanelController instance = LSPanelController.Instance;
            TallaZaInterface.IPanel panel = instance.GetPanelWithId(
                LSPanelHelper.GetId(PanelType.LSPanelItemAutoCollector));
            panel.Show(this.gameObject);
        }
    }
}
