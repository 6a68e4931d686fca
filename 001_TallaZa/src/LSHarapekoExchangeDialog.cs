/*
 * Lets the player trade for a Harapeko series' exchange reward item. The dialog shows the feed
 * item's remaining required count beside the reward's remaining count, and OK either opens a
 * shortage dialog or sends the exchange feed request. SetPlayerHarapeko must run before SetDialog,
 * which stores the feed item and eaten counts that OK, its retry paths and Back reuse. The static
 * FeedExchangeItems shows an LSHarapekoDialog while the request runs. It then switches that dialog
 * to the eaten state, reopens it through HarapekoManager, or replaces it with an
 * LSHarapekoErrorDialog.
 */
using System.Collections;

public class LSHarapekoExchangeDialog : SE9UIDialog
{
    public LSUILabel h1Message;
    public UISprite beforeItem;
    public LSUILabel beforeCount;
    public UISprite afterItem;
    public LSUILabel afterCount;
    /// <summary>
    /// Localization format with the exchange reward item's name as {0} and the Harapeko's name as
    /// {1}.
    /// </summary>
    string titleMessageKey = "PekotaEat_PekotaDaikoubutu";

    /// <summary>
    /// Kept so the same array can be handed on to the dialogs opened from OK and Back.
    /// </summary>
    private int[] eatenCounts;
    private HarapekoSeries harapekoSeries;
    private HarapekoData.FeedItem feedItem;

    public PlayerHarapekoModelData PlayerHarapeko { get; set; }

    public override bool AllowsDuplicates { get { return false; } }

    protected override IEnumerator OnShow()
    {
        yield return StartCoroutine(base.OnShow());
    }

    public void SetDialog(HarapekoData.FeedItem feedItem,int[] counts)
    {
        this.feedItem = feedItem;
        HarapekoSeries series = PlayerHarapeko.MasterData.HarapekoSeries;

        if (series != null)
        {
            string message = string.Format(Localization.instance.Get(titleMessageKey), series.ExchangeRewardItem.Name, PlayerHarapeko.Name);
            h1Message.text = message;
            eatenCounts = counts;
            beforeItem.atlas = feedItem.Item.Sprite.Atlas;
            beforeItem.spriteName = feedItem.Item.Sprite.Name;
            beforeCount.text = PlayerHarapeko.GetRemainingRequiredItemsQuantity(feedItem).ToString();
            SE9UnityTools.AdjustSpriteSize(beforeItem, HarapekoDialogConstant.spriteImageMaxSize);

            afterItem.atlas = series.ExchangeRewardItem.Sprite.Atlas;
            afterItem.spriteName = series.ExchangeRewardItem.Sprite.Name;
            afterCount.text = PlayerHarapeko.GetRemainingRequiredExchangeItemsQuantity(feedItem.Item).ToString();
            SE9UnityTools.AdjustSpriteSize(afterItem, HarapekoDialogConstant.spriteImageMaxSize);
        }
        else {
            UnityEngine.Debug.Log("ハラペコシリーズがない");
        }
    }

    public void SetPlayerHarapeko(PlayerHarapekoModelData harapekoModelData)
    {
        PlayerHarapeko = harapekoModelData;
    }

    void OkButtonClick()
    {
        if (PlayerHarapeko == null) {
            UnityEngine.Debug.LogWarning("PlayerHarapeko is null.");
            return;
        }

        var playerItems = LSGameManager.GameContext.Street.PlayerItems;
        var exchangeItem = PlayerHarapeko.ExchangeItem;
        var playerPropertyCount = playerItems.GetQuantityOfPlayerItems(exchangeItem);
        // For example, holding 3 of the exchange item while 5 are still required opens the
        // shortage dialog, while holding 5 or more goes straight to FeedExchangeItems.
        var reqQuantity = PlayerHarapeko.GetRemainingRequiredExchangeItemsQuantity(feedItem.Item);
        if (playerPropertyCount < reqQuantity)
        {
            LSShortOfMaterialsDialog shortOfMaterialsDialog = SE9UIManager.CreateWindow<LSShortOfMaterialsDialog>(string.Empty, true);
            var gameContext = LSGameManager.GameContext;
            // Builds the marble purchase action for the shortage dialog from the item, short
            // quantity and marble amount it is given. It reads PlayerHarapeko and feedItem when
            // invoked, not when created.
            LSShortOfMaterialsDialog.CreateMarbleActionDelegate createMarbleActionDelegate =
                        (item, shortQuantity, reqMarble) =>
                        {
							var action = new LSMarbleHarapekoExchangeItemAction(gameContext, reqMarble, PlayerHarapeko.MasterData, shortQuantity, feedItem.Item, PlayerHarapeko.GetRemainingRequiredItemsQuantity(feedItem));
                            return action;
                        };

            shortOfMaterialsDialog.Initialize(exchangeItem, reqQuantity, createMarbleActionDelegate, true);
            // Once the shortage dialog's OK fires, this dialog closes and a fresh exchange dialog
            // is built with the same Harapeko, feed item and counts, so its labels are recomputed.
            shortOfMaterialsDialog.OnOkClick += (LSShortOfMaterialsDialog dialog) =>
                {
                    Close();
                    LSHarapekoExchangeDialog exchangeDialog = SE9UIManager.CreateWindow<LSHarapekoExchangeDialog>(string.Empty, true);
					exchangeDialog.SetPlayerHarapeko(PlayerHarapeko);
                    exchangeDialog.SetDialog(feedItem, eatenCounts);
                exchangeDialog.Show(false);
            };
            shortOfMaterialsDialog.Show(false);
        }
        else
        {
            FeedExchangeItems(PlayerHarapeko, feedItem);
        }
    }

    static void FeedExchangeItems(PlayerHarapekoModelData playerHarapeko, HarapekoData.FeedItem feedItem)
    {
        LSHarapekoDialog dialog = SE9UIManager.CreateWindow<LSHarapekoDialog>(string.Empty, true);
        dialog.ResetDialog();
        SE9UIManager.ShowWindow(dialog, false, true);

        // The waiting dialog is shown before the request is sent, and the response callback
        // ignores its second argument.
        playerHarapeko.FeedExchangeItems(feedItem, (resp, _, needsUpdate) =>
        {
            // The dialog may be destroyed before the response arrives. Unity's overloaded equality
            // makes a destroyed component compare equal to null, so the callback stops here.
            if (dialog == null)
                return;

            if (resp.Succeeded)
            {
                // When needsUpdate is false, the waiting dialog stays open and switches to the
                // eaten state. When it is true, the dialog closes and HarapekoManager refreshes
                // and reopens the Harapeko dialog.
                if (needsUpdate == false)
                {
                    dialog.SetDialog(LSHarapekoDialog.HarapekoDialogType.Eaten);
                }
                else
                {
                    dialog.Close();
                    HarapekoManager.Instance.UpdateAndOpenHarapekoDialog(playerHarapeko);
                }
                return;
            }

            if (resp.HasAlreadyFullyFed)
            {
                dialog.Close();
                LSHarapekoErrorDialog errorDialog = SE9UIManager.CreateWindow<LSHarapekoErrorDialog>(string.Empty, true);
                errorDialog.SetDialog(LSHarapekoErrorDialog.DialogType.AlreadyFullyFed);
                errorDialog.OnOkClick = () =>
                {
                    HarapekoManager.Instance.UpdateAndOpenHarapekoDialog(playerHarapeko);
                };
                SE9UIManager.ShowWindow(errorDialog, false, false);
                return;
            }

            // Any other failure offers a retry: OK calls FeedExchangeItems again with the same
            // arguments, which opens a new waiting dialog and resends the request.
            dialog.Close();
            LSHarapekoErrorDialog eDialog = SE9UIManager.CreateWindow<LSHarapekoErrorDialog>(string.Empty, true);
            eDialog.SetDialog(LSHarapekoErrorDialog.DialogType.Feed);
            eDialog.OnOkClick = () =>
            {
                FeedExchangeItems(playerHarapeko, feedItem);
            };
            SE9UIManager.ShowWindow(eDialog, false, false);
        });
    }

    void BackButtonClick()
    {
        // Returns to the eat dialog, passing back the Harapeko and the eaten counts received in
        // SetDialog.
        Close();
        LSHarapekoEatDialog eatDialog = SE9UIManager.CreateWindow<LSHarapekoEatDialog>(string.Empty, true);
        eatDialog.SetPlayerHarapeko(PlayerHarapeko);
        eatDialog.SetEatenCount(eatenCounts);
        SE9UIManager.ShowWindow(eatDialog, false, true);
    }

    public override void Close()
    {
        base.Close();
    }
}
