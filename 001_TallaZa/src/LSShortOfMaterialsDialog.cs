/*
 * Tells the player whether the coin and items needed for something are on hand, and lets them
 * cover an item shortfall with marbles. Every Initialize overload ends in the dictionary form.
 * That form stores the needs in the wrapped LSUIShortOfMaterials, together with a factory for the
 * marble exchange action. The title is refreshed on show, after a marble purchase, or at once when
 * the dialog is already shown.
 */
using TallaZa.Data;
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class LSShortOfMaterialsDialog : SE9UIDialog {

  public event Action<LSShortOfMaterialsDialog> OnOkClick;

  public LSUILabel uiTitle;
  public LSUIShortOfMaterials uiMaterials;


  public int RequiredCoin {
    get { return uiMaterials.RequiredCoin; }
    set { uiMaterials.RequiredCoin = value; }
  }

  public Dictionary<Item, int> RequiredItems {
    get { return uiMaterials.RequiredItems; }
    set { uiMaterials.RequiredItems = value; }
  }


  public delegate LSMarbleRemoveAction CreateMarbleActionDelegate(Item item, int shortQuantity, int reqMarble);
  public CreateMarbleActionDelegate CreateItemExchangeAction { get; set; }


  protected override void Awake() {
    base.Awake();

    uiMaterials.OnMarbleButtonClicked += MarbleButtonClicked;
  }

  protected override IEnumerator OnShow() {
    UpdateUI();

    yield return StartCoroutine(base.OnShow());
  }

  public override void Close() {
    base.Close();
  }

  public override void Reset() {
    base.Reset();

    // Dropping all subscribers keeps a reused dialog from calling handlers left over from an
    // earlier use.
    OnOkClick = null;
  }

  public void Initialize(Item requiredItem, int requiredQuantity, CreateMarbleActionDelegate createItemExchangeAction, bool update = true) {
    var requiredCoin = 0;
    // Items are keyed by entity id through this comparer, so two Item objects with the same id
    // count as one entry.
    var requiredItems = new Dictionary<Item, int>(new EntityIdEqualityComparer<Item>());
    requiredItems.Add(requiredItem, requiredQuantity);
    Initialize(requiredCoin, requiredItems, createItemExchangeAction, update);
  }

  public void Initialize(int requiredCoin, IEnumerable<RequiredItemsToBuild> requiredItems, CreateMarbleActionDelegate createItemExchangeAction, bool update = true) {
    // Entries without an Item are dropped; two entries for the same item id make ToDictionary
    // throw.
    Initialize(requiredCoin, requiredItems.Where(x => x.Item != null).ToDictionary(x => x.Item, x => x.Quantity, new EntityIdEqualityComparer<Item>()), createItemExchangeAction, update);
  }

  public void Initialize(int requiredCoin, Dictionary<Item, int> requiredItems, CreateMarbleActionDelegate createItemExchangeAction, bool update = true) {
    RequiredCoin = requiredCoin;
    RequiredItems = requiredItems;
    CreateItemExchangeAction = createItemExchangeAction;
    // When the dialog is not yet shown, OnShow does this refresh instead.
    if (update && Shown) UpdateUI();
  }

  public void UpdateUI() {
    uiMaterials.UpdateUI();

    if (AreMaterialsEnough()) {
      uiTitle.text = Localization.instance.Get("House_ZairyouSorotta");
    } else {
      uiTitle.text = Localization.instance.Get("House_ZairyouTarinai");
    }
  }

  private bool AreMaterialsEnough() {
    // A single shortfall is enough to fail: too few coins, or any required item held in a lower
    // quantity than needed. A null item table checks coins only.
    if (LSGameManager.GameContext.Player.Coin < RequiredCoin) return false;

    var playerItems = LSGameManager.GameContext.Street.PlayerItems;
    if (RequiredItems != null && RequiredItems.Select(x => (playerItems.GetQuantityOfPlayerItems(x.Key) < x.Value))
                                              .Any(x => x)) return false;
    
    return true;
  }


  private void MarbleButtonClicked(LSUIShortOfMaterials sender, Item item, int reqQuantity) {

    var playerItems = LSGameManager.GameContext.Street.PlayerItems;
    // Example: needing 5 while holding 2 gives a shortfall of 3, which is priced in marbles below;
    // holding 5 or more returns without a wizard.
    int noHaveQuantity = reqQuantity - playerItems.GetQuantityOfPlayerItems(item.Id);
    if (noHaveQuantity <= 0) return;

    var reqMarble = item.GetNumMarblesToPurchase(noHaveQuantity);

    // CreateItemExchangeAction must have been set through Initialize, because it is called here
    // without a null check.
    LSMarbleRemoveAction marbleAction = CreateItemExchangeAction(item, noHaveQuantity, reqMarble);

    var wizard = new LSMarbleConsumptionWizard(
        title: Localization.instance.Get("House_ItemToKoukan"),
        detailFormat: string.Format(Localization.instance.Get("House_MarbleToKoukan"), "[MARBLE]", reqMarble, item.Name, noHaveQuantity),
        action: marbleAction);
    wizard.OnMarbleConsumed += _ => {
      this.UpdateUI();
    };
    wizard.OnWentToMarbleShop += _ => {
      this.Close();
    };
    wizard.Start();
  }

  private void OkClicked(GameObject sender) {
    var onOkClick = OnOkClick;
    if (onOkClick != null) onOkClick(this);
    Close();
  }
 }
