/*
 * Builds a grid of required-material entries for marble, coin and items, choosing "enough" or
 * "short" item prefabs from the player's inventory, and forwards each item entry's marble-button
 * click as its own event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LSUIShortOfMaterials : MonoBehaviour
{
    /// <summary>
    /// The event arguments are this component, the item, and the marble quantity passed on by the
    /// item entry.
    /// </summary>
    public event Action<LSUIShortOfMaterials, Item /* item */, int /* marble quantity */> OnMarbleButtonClicked;

    private const int MAX_MATERIALS = 4;

    public LSUIShortOfMarbleMaterial uiMarbleMaterialPrefab;
    public LSUIShortOfMarbleMaterial uiMarbleMaterialPrefabForOnlyOne;
    public LSUIShortOfCoinMaterial uiCoinMaterialPrefab;
    public LSUIShortOfCoinMaterial uiCoinMaterialPrefabForOnlyOne;
    public LSUIShortOfItemMaterial uiEnoughItemMaterialPrefab;
    public LSUIShortOfItemMaterial uiEnoughItemMaterialPrefabForOnlyOne;
    public LSUIShortOfItemMaterial uiShortItemMaterialPrefab;
    public LSUIShortOfItemMaterial uiShortItemMaterialPrefabForOnlyOne;
    
    public SE9UIGrid uiMaterialsContainer;

    /// <summary>
    /// Created in Awake, so UpdateUI must not run before Awake.
    /// </summary>
    private List<GameObject> uiMaterials;

    public Dictionary<Item, int> RequiredItems { get; set; }
    public int RequiredMarble { get; set; }
    public int RequiredCoin { get; set; }

    /// <summary>
    /// Counts one entry per required item, plus one for coin when RequiredCoin is above zero, plus
    /// one for marble when marble is shown and above zero. RequiredItems must not be null.
    /// </summary>
    public int NumMaterials
    {
        get
        {
            var count = RequiredItems.Count;

            if (RequiredCoin > 0)
            {
                ++count;
            }

            if (ShowMarbleMaterials && RequiredMarble > 0)
            {
                ++count;
            }

            return count;
        }
    }
    
    public bool ShowMarbleMaterials { get; set; }
    
    
    void Awake()
    {
        uiMaterials = new List<GameObject>();
    }
    
    /// <summary>
    /// Hides marble entries. RequiredMarble keeps its previous value but is not counted.
    /// </summary>
    public void Initialize(Dictionary<Item, int> reqItems, int reqCoin, bool update = true)
    {
        RequiredItems = reqItems;
        RequiredCoin = reqCoin;
        ShowMarbleMaterials = false;

        if (update)
        {
            UpdateUI();
        }
    }

    /// <summary>
    /// Shows marble entries alongside the coin and item entries.
    /// </summary>
    public void Initialize(Dictionary<Item, int> reqItems, int reqCoin, int reqMarble, bool update = true)
    {
        RequiredItems = reqItems;
        RequiredCoin = reqCoin;
        RequiredMarble = reqMarble;
        ShowMarbleMaterials = true;

        if (update)
        {
            UpdateUI();
        }
    }
    
    /// <summary>
    /// Destroys the previous entries and rebuilds them in order: marble, then coin, then items,
    /// then repositions the grid. Every type has a ForOnlyOne prefab that is used when NumMaterials
    /// is exactly 1. For example, with no items, 500 coin and marble hidden, NumMaterials is 1, so
    /// the coin entry uses uiCoinMaterialPrefabForOnlyOne.
    /// </summary>
    public void UpdateUI()
    {
        foreach (var materialGo in uiMaterials)
        {
            // Destroy takes effect at the end of the frame, so deactivating first hides the old
            // entries right away.
            materialGo.SetActive(false);
            Destroy(materialGo);
        }
        uiMaterials.Clear();

        if (ShowMarbleMaterials && RequiredMarble > 0)
        {
            LSUIShortOfMarbleMaterial uiMaterial;
            if (NumMaterials == 1)
            {
                uiMaterial = Instantiate(uiMarbleMaterialPrefabForOnlyOne) as LSUIShortOfMarbleMaterial;
            }
            else
            {
                uiMaterial = Instantiate(uiMarbleMaterialPrefab) as LSUIShortOfMarbleMaterial;
            }
            uiMaterial.gameObject.SetActive(true);
            uiMaterial.transform.parent = uiMaterialsContainer.transform;
            uiMaterial.transform.InitializeTransform();
            uiMaterial.Initialize(RequiredMarble, true);
            uiMaterials.Add(uiMaterial.gameObject);
        }

        if (RequiredCoin > 0)
        {
            LSUIShortOfCoinMaterial uiMaterial;
            if (NumMaterials == 1)
            {
                uiMaterial = Instantiate(uiCoinMaterialPrefabForOnlyOne) as LSUIShortOfCoinMaterial;
            }
            else
            {
                uiMaterial = Instantiate(uiCoinMaterialPrefab) as LSUIShortOfCoinMaterial;
            }
            uiMaterial.gameObject.SetActive(true);
            uiMaterial.transform.parent = uiMaterialsContainer.transform;
            uiMaterial.transform.InitializeTransform();
            uiMaterial.Initialize(RequiredCoin, true);
            uiMaterials.Add(uiMaterial.gameObject);
        }

        var playerItemSet = LSGameManager.GameContext.Street.PlayerItems;
        foreach (var pair in RequiredItems)
        {
            LSUIShortOfItemMaterial prefab;
            // An item counts as enough when the player's quantity is at least the required amount.
            // For example, owning 3 when 3 are required picks the enough prefab, and owning 2
            // picks the short one.
            if (playerItemSet.GetQuantityOfPlayerItems(pair.Key) >= pair.Value)
            {
                //enough items
                prefab = NumMaterials == 1 ? uiEnoughItemMaterialPrefabForOnlyOne : uiEnoughItemMaterialPrefab;
            }
            else
            {
                //short of items
                prefab = NumMaterials == 1 ? uiShortItemMaterialPrefabForOnlyOne : uiShortItemMaterialPrefab;
            }

            var uiShortOfMaterial = Instantiate(prefab) as LSUIShortOfItemMaterial;
            uiShortOfMaterial.transform.parent = uiMaterialsContainer.transform;
            uiShortOfMaterial.transform.InitializeTransform();
            uiShortOfMaterial.gameObject.SetActive(true);
            uiShortOfMaterial.Initialize(pair.Key, pair.Value, true);
            uiMaterials.Add(uiShortOfMaterial.gameObject);

            // A new lambda is attached to each new entry; the old entries are destroyed above.
            uiShortOfMaterial.OnMarbleButtonClicked += (item, uiItem, quantity) =>
            {
                if (OnMarbleButtonClicked != null)
                {
                    OnMarbleButtonClicked(this, uiItem, quantity);
                }
            };
        }
        
        uiMaterialsContainer.Reposition();
    }
}
