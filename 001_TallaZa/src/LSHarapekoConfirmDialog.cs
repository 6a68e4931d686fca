/*
 * Builds a confirmation screen for the quantities the player picked to feed, and then submits
 * them. SetDialog stores the harapeko and the counts array, fills one row for each wanted item
 * whose count is nonzero, and starts a half-second countdown. OnOkClick turns the nonzero counts
 * into an item-to-quantity dictionary and hands it to the static FeedItems. FeedItems puts this
 * window into its loading view, prepares a main dialog in its Loading state and routes the server
 * reply to one of three outcomes. OnBackClick reopens the eat dialog with the same counts.
 * OnBackClick and Close both stop the countdown.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System;
using TallaZa.Data;

public class LSHarapekoConfirmDialog : SE9UIDialog
{
    public LSUILabel titleLabel;
    public LSUILabel harapekoMessageLabel;
    public LSUILabel TimeLimit;

    public HarapekoConfirmItem[] dialogItems;
    /// <summary>
    /// Holds one count per wanted item, in WantItems order. SetDialog stores the caller's array
    /// reference rather than a copy, and OnBackClick passes that same array back to the eat dialog,
    /// so the player's selection survives the round trip.
    /// </summary>
    public int[] eatenCount;

    public SE9UIGrid grid;

    public SsSprite pekota;
 
    public GameObject contents;
    public GameObject loading;

    private string HARAPEKO_TITLE_KEY = "PekotaAppear_OnakaMitasou";
    private string HARAPEKO_MESSAGE_KEY = "PekotaAppear_O_Na_Ka";

    public PlayerHarapekoModelData PlayerHarapeko { get; set; }

    public override bool AllowsDuplicates
    {
        get
        {
            return false;
        }
    }

    protected override IEnumerator OnShow()
    {
        yield return StartCoroutine(base.OnShow());
    }

    public void ResetDialog()
    {
        // Shows the contents view and hides every row. SetDialog then turns back on only the rows
        // with a nonzero count, so ResetDialog should run before it.
        SetDialogType(LSHarapekoDialog.HarapekoDialogType.Default);
        foreach (HarapekoConfirmItem item in dialogItems)
        {
            item.gameObject.SetActive(false);
        }
    }

    private void SetDialogType(LSHarapekoDialog.HarapekoDialogType type)
    {
        // Loading is the only type that hides the contents. Every other type, including Default,
        // shows the contents and hides the spinner.
        if (type == LSHarapekoDialog.HarapekoDialogType.Loading)
        {
            contents.SetActive(false);
            loading.SetActive(true);
        }
        else
        {
            contents.SetActive(true);
            loading.SetActive(false);
        }
    }

    public void SetDialog(PlayerHarapekoModelData harapekoData, int[] counts)
    {
        PlayerHarapeko = harapekoData;

        if (PlayerHarapeko != null)
        {
             titleLabel.text = string.Format(Localization.instance.Get(HARAPEKO_TITLE_KEY), PlayerHarapeko.Name);
             harapekoMessageLabel.text = Localization.instance.Get(HARAPEKO_MESSAGE_KEY);
             eatenCount = counts;

            HarapekoAssetDescription assetDesc = PlayerHarapeko.AssetDescription;
            pekota.transform.localScale = assetDesc.scaleOnUI * Vector3.one;


            // count walks WantItems, eatenCount and dialogItems together, so index i refers to the
            // same item in all three. Both arrays must be at least as long as WantItems.
            int count = 0;
            foreach (HarapekoData.FeedItem item in PlayerHarapeko.WantItems)
            {
                // Rows with a zero count stay hidden from ResetDialog. For example, counts {2, 0,
                // 1} show rows 0 and 2 only.
                if (eatenCount[count] != 0)
                {
                    dialogItems[count].gameObject.SetActive(true);

                    dialogItems[count].itemName.text = item.Item.Name;
                    dialogItems[count].eatenLabel.text = counts[count].ToString();

                    Sprite iconSprite = item.Item.Sprite;
                    dialogItems[count].itemImage.atlas = iconSprite.Atlas;
                    dialogItems[count].itemImage.spriteName = iconSprite.Name;
                    SE9UnityTools.AdjustSpriteSize(dialogItems[count].itemImage, HarapekoDialogConstant.spriteImageMaxSize);
                }
                count++;
            }

            pekota.Animation = PlayerHarapeko.MasterData.LoadAnimation(HarapekoData.AnimationType.Down2);
        }

        // Forces the grid to re-lay out the rows that are now visible. This runs even when
        // PlayerHarapeko is null.
        grid.repositionNow = true;
        // Calls ShowTimer by name right away and then every 0.5 seconds, so renaming ShowTimer
        // silently stops the countdown. Close and OnBackClick cancel it.
        InvokeRepeating("ShowTimer", 0.0f, 0.5f);
    }

    private void ShowTimer()
    {
        TimeSpan time = PlayerHarapeko.LimitDateTime - LSDateTime.LocalNow;

        // Hours come from TotalHours, so a day or more is not wrapped. For example, 1 day 2 h 5 m
        // prints 26 hours, then 5 minutes.
        TimeLimit.text = string.Format(Localization.instance.Get("PekotaAppear_AtoJikan"), (int)time.TotalHours, time.Minutes, time.Seconds);
    }

    void OnOkClick()
    {
        // The comparer makes item keys match by entity id. Add throws ArgumentException if the
        // same item comes up twice in WantItems with a nonzero count.
        Dictionary<Item, int> fedItems = new Dictionary<Item, int>(new EntityIdEqualityComparer<Item>());

        int count = 0;
        foreach (HarapekoData.FeedItem item in PlayerHarapeko.WantItems)
        {
            if (this.eatenCount[count] != 0)
            {
                fedItems.Add(item.Item, this.eatenCount[count]);
            }
            count++;
        }

        FeedItems(PlayerHarapeko, fedItems);
    }

    /// <summary>
    /// The method is static and needs only its two arguments, so the retry handler of the error
    /// dialog can call it again with the captured data.
    /// </summary>
    private static void FeedItems(PlayerHarapekoModelData playerHarapeko, Dictionary<Item, int> fedItems)
    {
        // Switches to the spinner only when the topmost window is a confirm dialog.
        var currentWindow = SE9UIManager.CurrentWindow as LSHarapekoConfirmDialog;
        if (currentWindow != null)
        {
            currentWindow.SetDialogType(LSHarapekoDialog.HarapekoDialogType.Loading);
        }

        // ResetDialog leaves the new main dialog in its Loading state. The dialog is not shown
        // here; it is shown only on success when no update is needed.
        LSHarapekoDialog dialog = SE9UIManager.CreateWindow<LSHarapekoDialog>(string.Empty, true);
        dialog.ResetDialog();
        playerHarapeko.FeedItems(fedItems, (resp, _, needsUpdate) =>
        {
            // This is Unity's destroyed-object check: if the prepared dialog was destroyed before
            // the reply arrived, the reply is ignored.
            if (dialog == null)
            {
                return;
            }
            if (resp.Succeeded)
            {
                Debug.Log("feeding done.");

                if (!needsUpdate)
                {
                    // The window is shown first and then SetDialog(Eaten) runs.
                    // LSHarapekoDialog.SetDialog may turn Eaten into Default (completed) or
                    // FriendHelp (last feed by another player).
                    SE9UIManager.ShowWindow(dialog, false, true);
                    dialog.SetDialog(LSHarapekoDialog.HarapekoDialogType.Eaten);
                }
                else
                {
                    // When the reply says the data needs updating, HarapekoManager refreshes the
                    // data and opens the dialog, and the prepared dialog is left unused.
                    HarapekoManager.Instance.UpdateAndOpenHarapekoDialog(playerHarapeko);
                }
            }
            else if (resp.HasAlreadyFullyFed)
            {
                LSHarapekoErrorDialog confirmDialog = SE9UIManager.CreateWindow<LSHarapekoErrorDialog>(string.Empty, true);
                confirmDialog.SetDialog(LSHarapekoErrorDialog.DialogType.AlreadyFullyFed);
                confirmDialog.OnOkClick = () =>
                {
                    HarapekoManager.Instance.UpdateAndOpenHarapekoDialog(playerHarapeko);
                };
                SE9UIManager.ShowWindow(confirmDialog, false, false);
            }
            else
            {
                // Any other failure offers a retry that calls FeedItems again with the same
                // dictionary. Each attempt creates new windows.
                LSHarapekoErrorDialog confirmDialog = SE9UIManager.CreateWindow<LSHarapekoErrorDialog>(string.Empty, true);
                confirmDialog.SetDialog(LSHarapekoErrorDialog.DialogType.Feed);
                confirmDialog.OnOkClick = () =>
                {
                    FeedItems(playerHarapeko, fedItems);
                };
                SE9UIManager.ShowWindow(confirmDialog, false, false);
            }
        });
    }

    void OnBackClick()
    {
        Close();
        CancelInvoke();

		// Reopens the eat dialog with the current counts. Its OnShow rebuilds the sliders and
		// labels from this array, so the player's choices are kept.
		LSHarapekoEatDialog dialog = SE9UIManager.CreateWindow<LSHarapekoEatDialog>(string.Empty, true);
        dialog.SetPlayerHarapeko(PlayerHarapeko);
		dialog.SetEatenCount(eatenCount);
		SE9UIManager.ShowWindow(dialog, false, true);
	}

    public override void Close()
    {
        CancelInvoke();
        base.Close();
    }
}
