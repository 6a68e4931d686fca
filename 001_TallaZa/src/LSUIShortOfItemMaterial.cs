/*
 * A row for one required item, showing its name, sprite, owned count and required count. When a
 * marble price label exists, it either shows a marble purchase button with the price or, if no
 * marbles are needed, hides the button and moves the row's parts to x 0. Clicking the button
 * raises OnMarbleButtonClicked with this row, the item and the required quantity.
 */
using System;
using System.Linq;
using UnityEngine;
using TallaZa.Data;
using EVVEVEX;
using EVVEVEX.Promise;

public class LSUIShortOfItemMaterial : MonoBehaviour
{
    public event Action<LSUIShortOfItemMaterial, Item, int> OnMarbleButtonClicked;

    public LSUILabel uiItemName;
    public UISprite uiItemSprite;
    public LSUILabel uiCurrentQuantity;
    public LSUILabel uiRequiredQuantity;
    public GameObject uiMarbleButton;
    public LSUILabel uiRequiredMarbleToPurchase;
    public GameObject itemImageWrapper;
    public GameObject quantityComponents;

    public Item RequiredItem { get; set; }
    public int RequiredQuantity { get; set; }

    private void Awake()
    {
        // The click handler reads RequiredItem and RequiredQuantity at click time, so it sees
        // values set by any later Initialize.
        if (this.uiMarbleButton != null) {
            UIEventListener.Get(this.uiMarbleButton).onClick += (_) =>
            {
                if (this.OnMarbleButtonClicked != null)
                {
                    this.OnMarbleButtonClicked(this, this.RequiredItem, this.RequiredQuantity);
                }
            };
        }
    }

    public void Initialize(Item reqItem, int reqQuantity, bool update = true)
    {
        this.RequiredItem = reqItem;
        this.RequiredQuantity = reqQuantity;

        if (update)
        {
            this.UpdateUI();
        }
    }

    public void UpdateUI()
    {
        var playerItems = LSGameManager.GameContext.Street.PlayerItems;
        var currentQuantity = playerItems.GetQuantityOfPlayerItems(this.RequiredItem);

        this.uiItemName.text = this.RequiredItem.Name;
        this.uiItemSprite.SetSpriteImage(this.RequiredItem.Sprite);
        this.uiItemSprite.MakePixelPerfect();

        this.uiCurrentQuantity.text = currentQuantity.ToString();
        this.uiRequiredQuantity.text = this.RequiredQuantity.ToString();

        if (this.uiRequiredMarbleToPurchase != null)
        {
            // The shortfall is clamped at zero: needing 5 with 8 owned gives 0, and needing 5 with
            // 2 owned gives 3.
            var shortOfAmount = Mathf.Max(0, this.RequiredQuantity - currentQuantity);
            var numMarblesToPurchase = this.RequiredItem.GetNumMarblesToPurchase(shortOfAmount);

            if (numMarblesToPurchase == 0)
            {
                this.uiMarbleButton.SetActive(false);
                // Adding minus the current x sets each x to 0 while keeping y and z. For example,
                // x 40 becomes 40 + (-40) = 0, and repeated calls leave it at 0.
                this.uiItemName.transform.localPosition += new Vector3(-uiItemName.transform.localPosition.x, 0, 0);
                this.itemImageWrapper.transform.localPosition += new Vector3(-itemImageWrapper.transform.localPosition.x, 0, 0);
                this.quantityComponents.transform.localPosition += new Vector3(-quantityComponents.transform.localPosition.x, 0, 0);
            }
            else
            {
                this.uiMarbleButton.SetActive(true);
                // The label shows the marble count that GetNumMarblesToPurchase returns for the
                // shortfall.
                this.uiRequiredMarbleToPurchase.text = numMarblesToPurchase.ToString();
            }
        }
    }
}
