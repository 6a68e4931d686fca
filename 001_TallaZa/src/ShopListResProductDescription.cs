/*
 * Adapts a ResourceProduct to the shop list item interface: it costs only coins, needs no items
 * and reports no rewards, limits or badges. Selecting it opens navigation when the player has
 * enough coins, and otherwise shows a materials dialog with the coin price. Clicking the
 * navigation area buys it: coins are removed, and the product's slot is injected with its asset
 * bundle or cleared. The current scene is then reloaded behind a waiting animation, and a done
 * dialog follows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TallaZa.Data;
using System.Linq;
using EVVEVEX;
using EVVEVEX.Promise;

public class ShopListResProductDescription : IShopListItemDescription
{
    public ShopListResProductDescription(ResourceProduct resourceProduct, StreetContext context)
    {
        this.ResourceProduct = resourceProduct;
        this.Context = context;
    }

    public ResourceProduct ResourceProduct
    {
        get; private set;
    }

    public StreetContext Context
    {
        get; private set;
    }

    public string Name
    {
        get
        {
            return this.ResourceProduct.Name;
        }
    }

    public string Description
    {
        get
        {
            return this.ResourceProduct.Description;
        }
    }

    public string WarningText
    {
        get
        {
            return null;
        }
    }

    public DateTime? DisplayToDatetime
    {
        get
        {
            return null;
        }
    }

    public int RequiredCoin
    {
        get
        {
            return this.ResourceProduct.Price;
        }
    }

    public int RequiredMarble
    {
        get
        {
            return 0;
        }
    }

    public IEnumerable<RequiredItemsToBuild> RequiredItems
    {
        get
        {
            return Enumerable.Empty<RequiredItemsToBuild>();
        }
    }

    public buildings_building_class BuildingClass
    {
        get
        {
            return buildings_building_class.None;
        }
    }

    public buildings_building_type BuildingType
    {
        get
        {
            return buildings_building_type.None;
        }
    }

    public int ShoppingExperience
    {
        get
        {
            return 0;
        }
    }

    public int ShoppingBonus
    {
        get
        {
            return 0;
        }
    }

    public bool IsPRItem
    {
        get
        {
            // Resource products always report themselves as PR items.
            return true;
        }
    }

    public int MaxPossesions
    {
        get
        {
            return 0;
        }
    }

    public int CurrentPosessions
    {
        get
        {
            return 0;
        }
    }

    public bool ShouldBeShaded
    {
        get
        {
            return false;
        }
    }

    public bool ShouldShowMaxBuildingsUI
    {
        get
        {
            return false;
        }
    }

    public bool ShouldShowNewBadge
    {
        get
        {
            return false;
        }
    }

    public void LoadShopMenuImageSpriteTo(UISprite uiSprite)
    {
        this.ResourceProduct.LoadShopMenuImageSpriteTo(uiSprite);
    }

    public void OnItemSelect(LSShopScrollListViewItem listViewItem, LSShopMenuMainPanel shopMenuMainPanel)
    {
        if (CanBuy())
        {
            var listView = (LSShopScrollListView)listViewItem.listView;
            if (!listView.IsExistsActiveNavigation())
            {
                listViewItem.NavigationActive = true;
            }
        }
        else
        {
            var materialsDialog = SE9UIManager.CreateWindow<LSShortOfMaterialsDialog>(string.Empty);
            // The dialog gets the coin price, an empty item list and no marble action delegate.
            materialsDialog.Initialize(this.RequiredCoin, this.RequiredItems, null);
            SE9UIManager.ShowWindow(materialsDialog, false, false);
        }
    }

    public void OnNavigationAreaClick(LSShopMenuMainPanel shopMenuMainPanel)
    {
        // Buy checks the coins again itself, so a click without enough coins does nothing.
        Buy();
    }

    private bool CanBuy()
    {
        var player = this.Context.Player;
        // An equal price and balance is enough; for example, price 100 with 100 coins passes.
        return this.ResourceProduct.Price <= player.Coin;
    }

    private void Buy()
    {
        if (!this.CanBuy())
        {
            return;
        }

        var player = this.Context.Player;
        // Coins are taken before the slot changes, under the history tag BUY_RESOURCE_PRODUCT.
        player.RemoveCoin(this.RequiredCoin, "BUY_RESOURCE_PRODUCT");

        var slotManager = ResourceInjectionSlotManager.Instance;
        var ab = this.ResourceProduct.AssetBundleData;

        IPromise p;
        // A product without an asset bundle clears its slot instead and uses an already-finished
        // promise, so the same chain follows.
        if (ab != null)
        {
            p = slotManager.Inject(this.ResourceProduct.Slot, ab);
        }
        else
        {
            slotManager.Remove(this.ResourceProduct.Slot);
            p = Promise.Empty;
        }

        var loading = LoadingAnimationManager.Instance.ShowWaitingAnimation();
        // Finally dismisses the waiting animation once the slot promise settles and before the
        // scene reload. The current scene is then reloaded, and after that the done dialog opens
        // with the product's message.
        p.Finally(() => loading.Dismiss())
         .ThenCoroutine(() =>
         {
             return LSGameManager.Instance.SwitchScene(LSGameManager.CurrentScene, true, null, false, null);
         })
         .Then(() =>
         {
             var loc = Localization.instance;
             var confirmDialog = SE9UIManager.CreateWindow<LSConfirmDialog>(string.Empty);
             confirmDialog.SetDialogType(ConfirmDialogType.Simple);
             confirmDialog.SetTitle(loc.Get("ResourceProduct_Done_Title"));
             confirmDialog.SetMessage(this.ResourceProduct.DoneMessage);
             confirmDialog.Show();
         });
    }
}
