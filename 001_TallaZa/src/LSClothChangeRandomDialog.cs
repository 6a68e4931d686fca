/*
 * Runs a paid random outfit change for one resident through three states. OnShow collects the
 * cloth classes the player may buy for Resident. InitializeUI then either shows one button per
 * available class or, with exactly one class, goes straight to an OK/Cancel confirmation. Picking
 * a class, by button or by OK in the one-class case, goes through OnClothButtonClick, which buys a
 * random cloth, previews it on uiCharacterSprite and plays the dress-up effect. The effect's
 * finish handler shows the win message and moves to ConfirmingFix, where OK dresses the resident
 * and closes.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public enum LSClothChangeRandomDialogState
{
    ChoosingClothClass,
    ConfirmingBuyWhenOnlyOneClothClass,
    ConfirmingFix,
}

public class LSClothChangeRandomDialog : SE9UIDialog
{

    public CharacterSprite uiCharacterSprite;
    public LSIconLabelController uiMessage;
    public SE9UIGrid uiClothButtonsGrid;
    public GameObject uiHatButton;
    public GameObject uiBodyClothButton;
    public GameObject uiFullClothButton;
    public GameObject uiFullClothWithoutShoesButton;
    public GameObject uiShoesButton;
    public SE9UIGrid uiConfirmButtonsGrid;
    public SsSprite effectDressUp;

    public string localizeKeySelect;
    public string localizeKeySelectOne;
    public string localizeKeyWin;

    public LSClothChangeRandomDialogState ClothChangeState { get; private set; }

    /// <summary>
    /// Must be set before the dialog is shown, because OnShow, InitializeUI and the purchase all
    /// read it.
    /// </summary>
    public IClothChangeTarget Resident { get; set; }

    private ClothChangeClass[] availableClothClasses;
    private ClothChangeClass selectedClothClass;
    /// <summary>
    /// Result of the last random buy. If the buy returned null, OK in ConfirmingFix only closes the
    /// dialog.
    /// </summary>
    private IClothChangeUnit winningCloth;

    protected override IEnumerator OnShow()
    {
        Player player = LSGameManager.GameContext.Player;
        availableClothClasses = Cloth.GetAvailableClothClassesForRandomBuy(player, this.Resident).ToArray();
        InitializeUI();
        return base.OnShow();
    }

    private void InitializeUI()
    {
        uiCharacterSprite.SetModel(Resident, true);
        effectDressUp.gameObject.SetActive(false);

        BalanceSettings balanceSettings = LSGameManager.GameContext.BalanceSettings;
        uiMessage.gameObject.SetActive(true);
        // A missing BalanceSettings gives a price of 0. The localized text receives "[COIN]" as
        // argument 0 and the price as argument 1.
        int price = balanceSettings == null ? 0 : balanceSettings.PriceOfRandomClothChange;
        if (availableClothClasses.Length == 1)
        {
            uiMessage.SetValue(string.Format(Localization.instance.Get(localizeKeySelectOne), "[COIN]", price));
        }
        else
        {
            uiMessage.SetValue(string.Format(Localization.instance.Get(localizeKeySelect), "[COIN]", price));
        }

        // With an empty class list the else branch runs: every class button is hidden and the
        // state becomes ChoosingClothClass, so no purchase can start.
        if (availableClothClasses.Length == 1)
        {
            uiClothButtonsGrid.gameObject.SetActive(false);
            uiConfirmButtonsGrid.gameObject.SetActive(true);
            uiConfirmButtonsGrid.Reposition();
        }
        else
        {
            var hash = new Dictionary<ClothChangeClass, GameObject>()
            {
                { ClothChangeClass.Hat, uiHatButton },
                { ClothChangeClass.BodyCloth, uiBodyClothButton },
                { ClothChangeClass.Full, uiFullClothButton },
                { ClothChangeClass.FullWithoutShoes, uiFullClothWithoutShoesButton },
                { ClothChangeClass.Shoes, uiShoesButton },
            };
            foreach (var clothClass in hash.Keys)
            {
                var go = hash[clothClass];
                // A button in the map is shown only if its class is in availableClothClasses.
                // Reposition runs afterwards so the grid lays out only the visible buttons.
                go.SetActive(availableClothClasses.Any(x => x == clothClass));
            }
            uiClothButtonsGrid.gameObject.SetActive(true);
            uiConfirmButtonsGrid.gameObject.SetActive(false);
            uiClothButtonsGrid.Reposition();
        }
        if (availableClothClasses.Length == 1)
        {
            ClothChangeState = LSClothChangeRandomDialogState.ConfirmingBuyWhenOnlyOneClothClass;
        }
        else
        {
            ClothChangeState = LSClothChangeRandomDialogState.ChoosingClothClass;
        }
    }

    private void OnClothButtonClick(ClothChangeClass clothClass)
    {
        BalanceSettings balanceSettings = LSGameManager.GameContext.BalanceSettings;
        int price = balanceSettings == null ? 0 : balanceSettings.PriceOfRandomClothChange;
        Player player = LSGameManager.GameContext.Player;
        // When this call returns true, the method stops before any effect or purchase, leaving the
        // grids and the state unchanged.
        if (LSCoinConsumptionWizard.ShowPurchaseDialogIfNotEnough(price, player, true))
        {
            return;
        }

        effectDressUp.gameObject.SetActive(true);
        effectDressUp.ResetAnimationStatus();
        // OnEffectDressUpFinished detaches this handler again, so each purchase subscribes exactly
        // once.
        effectDressUp.AnimationFinished += OnEffectDressUpFinished;
        effectDressUp.Play();
        selectedClothClass = clothClass;
        winningCloth = Cloth.BuyRandomlyWithoutDressing(player, Resident, selectedClothClass);
        if (winningCloth != null)
        {
            winningCloth.AttachPartsTo(this.uiCharacterSprite);
        }

        // Both grids stay hidden while the effect plays, so no second purchase or OK can start
        // until the finish handler shows the confirm grid.
        uiClothButtonsGrid.gameObject.SetActive(false);
        uiConfirmButtonsGrid.gameObject.SetActive(false);
    }

    private void OnHatButtonClick(GameObject sender)
    {
        OnClothButtonClick(ClothChangeClass.Hat);
    }

    private void OnBodyClothButtonClick(GameObject sender)
    {
        OnClothButtonClick(ClothChangeClass.BodyCloth);
    }

    private void OnFullClothButtonClick(GameObject sender)
    {
        OnClothButtonClick(ClothChangeClass.Full);
    }

    private void OnFullClothWithoutShoesButtonClick(GameObject sender)
    {
        OnClothButtonClick(ClothChangeClass.FullWithoutShoes);
    }

    private void OnShoesButtonClick(GameObject sender)
    {
        OnClothButtonClick(ClothChangeClass.Shoes);
    }

    private void OnEffectDressUpFinished(SsSprite sender)
    {
        effectDressUp.AnimationFinished -= OnEffectDressUpFinished;
        effectDressUp.gameObject.SetActive(false);
        uiMessage.gameObject.SetActive(false);
        uiMessage.SetValue(Localization.instance.Get(localizeKeyWin));
        StartCoroutine(SE9UnityTools.CallAfter(0.01f, () =>{
            uiMessage.gameObject.SetActive(true);
        }));
        uiConfirmButtonsGrid.gameObject.SetActive(true);
        // ConfirmingFix makes the next OK dress the resident instead of buying again.
        ClothChangeState = LSClothChangeRandomDialogState.ConfirmingFix;
    }

    private void OnOkButtonClick()
    {
        // In ChoosingClothClass, OK does nothing. In the one-class state it buys the single class,
        // and its effect then leads to ConfirmingFix, where a second OK is needed.
        if (ClothChangeState == LSClothChangeRandomDialogState.ConfirmingBuyWhenOnlyOneClothClass)
        {
            if (availableClothClasses.Length > 0)
            {
                OnClothButtonClick(availableClothClasses[0]);
            }
        }
        else if (ClothChangeState == LSClothChangeRandomDialogState.ConfirmingFix)
        {
            if (winningCloth != null)
            {
                Resident.DressIn(winningCloth);
            }
            Close();
        }
    }

    private void OnCancelButtonClick()
    {
        Close();
    }
}
