/*
 * Shows a player harapeko's status: wanted items with their remaining quantities, a countdown, and
 * buttons that depend on its state. ResetDialog hides every optional part and enters Loading. The
 * caller then sets PlayerHarapeko and calls SetDialog with a type. SetDialog may resolve Eaten
 * into another type, then fills each row through SetItem and sets the title, messages, animation,
 * button groups and message box position. Button handlers open the eat, history or friend-call
 * dialogs, or request rewards and retry through an error dialog. ShowTimer runs every half second
 * from each non-Loading SetDialog call until Close cancels it.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TallaZa.Data;
using System.Linq;

public class LSHarapekoDialog : SE9UIDialog
{
    /// <summary>
    /// Shown as an item's text once its remaining count is zero. It is also used in SetItem's
    /// Default branch when the harapeko is FullyFed.
    /// </summary>
    public const string HARAPEKO_COMPLETE_MESSAGE = "OK♪ ";

    public LSUILabel harapekoMessageLabel;
    public LSUILabel TimeLimit;
    public GameObject timeLimitBox;

    public LSUILabel titleLabel;
    public LSUILabel dialogSubTitleLabel;

    public HarapekoDialogItem[] dialogItems; 

    public GameObject normalButtons;
    public GameObject completeButtons;
    public GameObject callFriendsButton;
    public GameObject noRewardButton;

    public SE9UIGrid itemGrid;
    public SE9UIGrid buttonGrid;
   
    public SsSprite pekota;
    
    public GameObject contents;
    public GameObject loading;
    public GameObject messageBox;

    /// <summary>
    /// The eatenFormatKey format takes two values (the amount before and after the last own
    /// feeding); nonEatFormatKey takes one (the remaining amount).
    /// </summary>
    private string eatenFormatKey = "PekotaAppear_AtoAto";
    private string nonEatFormatKey = "PekotaAppear_Ato";
    private string HARAPEKO_TITLE_KEY = "PekotaAppear_OnakaMitasou";
    private string WELCOME_MESSAGE_KEY = "PekotaAppear_OreiGaMoraeruyo";
    private string CONFIRM_HARAPEKO_MESSAGE_KEY = "PekotaAppear_OnakaHetta";
    private string FRIEND_HELP_HARAPEKO_MESSAGE_KEY = "PekotaAppear_ArigatoOnakaHukureta";
    private string FRIEND_HELP_THANKS_MESSAGE_KEY = "PekotaAppear_OnakaMitemiyou";
    private string COMPLETE_MESSAGE_KEY = "PekotaAppear_ArigatoPresent";
    private string COMPLETE_NOREWARD_MESSAGE_KEY = "PekotaAppear_OnakaIppai";

    /// <summary>
    /// Loading only swaps the views. SetDialog resolves Eaten into Default when complete, or into
    /// FriendHelp when another player fed last.
    /// </summary>
    public enum HarapekoDialogType
    {
        Default = 0,
        Loading,
        Confirm,
        Eaten,
        FriendHelp,
    }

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

    /// <summary>
    /// Hides the normal, complete and no-reward button groups, the time box and every item row,
    /// then shows the spinner. callFriendsButton is not touched here; SetDialog sets it every time.
    /// </summary>
    public void ResetDialog()
    {
        normalButtons.SetActive(false);
        completeButtons.SetActive(false);
        noRewardButton.SetActive(false);

        timeLimitBox.gameObject.SetActive(false);

        foreach (HarapekoDialogItem item in dialogItems)
        {
            item.gameObject.SetActive(false);
        }

        SetDialog(HarapekoDialogType.Loading);
    }

    public void SetDialog(HarapekoDialogType type)
    {
        // Loading returns before PlayerHarapeko is read, so ResetDialog works even before
        // PlayerHarapeko has been assigned, as OnCallFriends relies on.
        if (type == HarapekoDialogType.Loading)
        {
            contents.SetActive(false);
            loading.SetActive(true);

            titleLabel.text = string.Empty;
            return;
        }

        contents.SetActive(true);
        loading.SetActive(false);
        // Only the scale step checks for null. Everything after it reads PlayerHarapeko directly,
        // so a non-Loading call needs it set.
        if (PlayerHarapeko != null)
        {
            HarapekoAssetDescription assetDesc = PlayerHarapeko.AssetDescription;
            pekota.transform.localScale = assetDesc.scaleOnUI * Vector3.one;
        }

        // フレンド援助がおきていないかチェック
        if (type == HarapekoDialogType.Eaten)
        {
            var histories = PlayerHarapeko.FeedHistories;
            if (PlayerHarapeko.IsHarapekoComplete())
            {// トアル完了したらDefault
                type = HarapekoDialogType.Default;
            }
            else if (histories.Any() && histories.Last().FeederPlayerId != LSGameManager.GameContext.Player.Id)
            {// 自分以外に餌やってもらってたら
                type = HarapekoDialogType.FriendHelp;
            }
        }

        // Starts the half-second countdown. Close cancels it.
        InvokeRepeating("ShowTimer", 0.0f, 0.5f);

        // アイテム設定
        int count = 0;
        // Each row gets the resolved type, so the row texts and the header follow the same case.
        // count selects the matching dialogItems row.
        foreach (HarapekoData.FeedItem item in PlayerHarapeko.WantItems)
        {
            SetItem(item, type, count);
            Debug.Log("wantItem = " + item);
            Debug.Log("wantItem = " + item.ItemId);
            count++;
        }

        string titleMessageSub = string.Empty;
        string titleMessageMain = string.Empty;
        HarapekoData.AnimationType animType = HarapekoData.AnimationType.Down2;

        var locale = Localization.instance;

        switch (type)
        {
            // Default splits on Status. Hungry shows the harapeko's own message with the normal
            // buttons. Any other status plays se38 and shows either the reward button group or the
            // no-reward button, depending on CanReceivRewards.
            case HarapekoDialogType.Default:
                if (PlayerHarapeko.Status == PlayerHarapekoStatus.Hungry)
                {// トアル進行中
                    titleMessageMain = PlayerHarapeko.Message;
                    titleMessageSub = locale.Get(WELCOME_MESSAGE_KEY);
                    normalButtons.SetActive(true);
                }
                else
                {// トアル完了
                    SoundManager.Instance.PlaySe(SoundManager.SeType.se38);
                    if (PlayerHarapeko.CanReceivRewards)
                    {
                        titleMessageMain = locale.Get(COMPLETE_MESSAGE_KEY);
                        completeButtons.SetActive(true);
                    }
                    else
                    {
                        titleMessageMain = locale.Get(COMPLETE_NOREWARD_MESSAGE_KEY);
                        noRewardButton.SetActive(true);
                    }
                }
                break;
            case HarapekoDialogType.Confirm:
                titleMessageMain = locale.Get(CONFIRM_HARAPEKO_MESSAGE_KEY);
                titleMessageSub = locale.Get(WELCOME_MESSAGE_KEY);
                normalButtons.SetActive(true);
                break;
            // Eaten and FriendHelp use the same main message and differ only in the subtitle key.
            case HarapekoDialogType.Eaten:
                SoundManager.Instance.PlaySe(SoundManager.SeType.se38);
                titleMessageMain = locale.Get(FRIEND_HELP_HARAPEKO_MESSAGE_KEY);
                titleMessageSub = locale.Get(WELCOME_MESSAGE_KEY);
                normalButtons.SetActive(true);
                break;
            case HarapekoDialogType.FriendHelp:
                SoundManager.Instance.PlaySe(SoundManager.SeType.se38);
                titleMessageMain = locale.Get(FRIEND_HELP_HARAPEKO_MESSAGE_KEY);
                titleMessageSub = locale.Get(FRIEND_HELP_THANKS_MESSAGE_KEY);
                normalButtons.SetActive(true);
                break;
        }
        harapekoMessageLabel.text = titleMessageMain;
        titleLabel.text = string.Format(Localization.instance.Get(HARAPEKO_TITLE_KEY), PlayerHarapeko.Name);
        dialogSubTitleLabel.text = titleMessageSub;

        // ペコタのアニメ
        if (PlayerHarapeko.Status == PlayerHarapekoStatus.FullyFed)
        {
            animType = HarapekoData.AnimationType.Happy;
        }
        else if (PlayerHarapeko.FeedHistories.Any())
        {
            animType = HarapekoData.AnimationType.Down3;
        }
        else
        {
            animType = HarapekoData.AnimationType.Down2;
        }
        SwitchAnimation(animType);

        // 制限時間
        if (LSGameManager.IsPlayerScene && PlayerHarapeko.Status == PlayerHarapekoStatus.Hungry)
        {
            callFriendsButton.SetActive(true);
        }
        else
        {
            callFriendsButton.SetActive(false);
        }

        // The countdown box is visible only while Hungry. FullyFed hides it and lifts the message
        // box 80 units on y; any other status hides it and keeps the message box at the origin.
        if (PlayerHarapeko.Status == PlayerHarapekoStatus.Hungry)
        {
            timeLimitBox.gameObject.SetActive(true);
            messageBox.transform.localPosition = Vector3.zero;
        }
        else if (PlayerHarapeko.Status == PlayerHarapekoStatus.FullyFed)
        {
            timeLimitBox.gameObject.SetActive(false);
            messageBox.transform.localPosition = new Vector3(0f, 80f, 0f);
        }
        else
        {
            timeLimitBox.gameObject.SetActive(false);
            messageBox.transform.localPosition = Vector3.zero;
        }

        // Both grids are repositioned because rows and buttons may have been turned on or off
        // above.
        itemGrid.repositionNow = true;
        buttonGrid.repositionNow = true;
    }

    private void SetItem(HarapekoData.FeedItem wantItem, HarapekoDialogType type, int count)
    {
        string requiredMessage = string.Empty;
        // requiredItemCount is what is still needed; eatenItemCount is how many of this item have
        // been eaten so far. Both come from the model.
        int requiredItemCount = PlayerHarapeko.GetRemainingRequiredItemsQuantity(wantItem);
        int eatenItemCount = PlayerHarapeko.GetEatenItemsCount(wantItem.Item);

        Localization locale = Localization.instance;

        switch (type)
        {
            case HarapekoDialogType.Default:
                // With status Hungry and more needed, the row shows "remaining N". With nothing
                // needed, or status FullyFed, it shows OK. Any other status with items still
                // needed leaves the text empty.
                if (PlayerHarapeko.Status == PlayerHarapekoStatus.Hungry && requiredItemCount != 0)
                {// ペコタがおなか空かせている時→アイテム毎に必要な量を表示
                    requiredMessage = string.Format(locale.Get(nonEatFormatKey), requiredItemCount.ToString());
                }
                else if (requiredItemCount == 0 || PlayerHarapeko.Status == PlayerHarapekoStatus.FullyFed)
                {// ペコタがトアル完了済の場合→OK♪ を表示
                    requiredMessage = HARAPEKO_COMPLETE_MESSAGE;
                }
                break;
            case HarapekoDialogType.Eaten:
            case HarapekoDialogType.FriendHelp:
                // Eaten and FriendHelp share this logic. Zero remaining shows OK; an item never
                // eaten shows only the remaining count.
                if (requiredItemCount == 0)
                {// 必要数がゼロ
                    requiredMessage = HARAPEKO_COMPLETE_MESSAGE;
                }
                else if (eatenItemCount == 0)
                {// 1度も餌をやってない場合
                    requiredMessage = string.Format(locale.Get(nonEatFormatKey), requiredItemCount.ToString());
                }
                else
                {
                    // Filters the history down to this player's own feedings and takes the most
                    // recent one, to learn how much of this item that feeding gave.
                    var histories = PlayerHarapeko.FeedHistories.Where(f => f.FeederPlayerId == LSGameManager.GameContext.Player.Id);
                    var latestSelfHistory = histories.Last();
                    var item = latestSelfHistory.GetQuantity(wantItem.Item);
                    if (item != 0)
                    {
                        // Shows the amount before and after the last own feeding. For example, 3
                        // remaining and 2 given last time passes "5" and "3".
                        requiredMessage = string.Format(locale.Get(eatenFormatKey), (requiredItemCount + item).ToString(), requiredItemCount.ToString());
                    }
                    else
                    {
                        requiredMessage = string.Format(locale.Get(nonEatFormatKey), requiredItemCount.ToString());
                    }
                }
                break;
        }

        // Rows for null items stay hidden from ResetDialog. The caller still advances count, so
        // later rows stay aligned with their items.
        if (wantItem.Item != null)
        {
            dialogItems[count].gameObject.SetActive(true);
            dialogItems[count].itemName.text = wantItem.Item.Name;
            dialogItems[count].requiredItemsCount.text = requiredMessage;

            Sprite iconSprite = wantItem.Item.Sprite;
            dialogItems[count].itemImage.atlas = iconSprite.Atlas;
            dialogItems[count].itemImage.spriteName = iconSprite.Name;
            SE9UnityTools.AdjustSpriteSize(dialogItems[count].itemImage, HarapekoDialogConstant.spriteImageMaxSize);
        }
    }

    private void ShowTimer()
    {
        TimeSpan time = PlayerHarapeko.LimitDateTime - LSDateTime.LocalNow;
        // Negative spans are clamped to zero, so an expired limit shows zeros rather than negative
        // numbers.
        if (time.Ticks < 0)
        {
            time = new TimeSpan(0);
        }

        TimeLimit.text = string.Format(Localization.instance.Get("PekotaAppear_AtoJikan"), (int)time.TotalHours, time.Minutes, time.Seconds);
    }

    /// <summary>
    /// Opens the eat dialog with counts freshly zeroed to the length of WantItems. OnShow in that
    /// dialog then builds the rows.
    /// </summary>
    private void EatButtonClick()
    {
        Debug.Log("EatButtonClick");
        LSHarapekoEatDialog dialog = SE9UIManager.CreateWindow<LSHarapekoEatDialog>(string.Empty, true);
        dialog.SetPlayerHarapeko(PlayerHarapeko);
        dialog.ResetEatenCount();
        SE9UIManager.ShowWindow(dialog, false, true);
    }

	/// <summary>
	/// Switches to the spinner before the request so the buttons are hidden while it is pending.
	/// </summary>
	void OnThanksClick()
	{
		SetDialog(HarapekoDialogType.Loading);
		ReceiveRewards(PlayerHarapeko);
	}

	/// <summary>
	/// The method is static and uses only the captured harapeko. On failure, the error dialog's OK
	/// calls it again, and each failure creates a new error dialog.
	/// </summary>
	private static void ReceiveRewards(PlayerHarapekoModelData playerHarapeko)
	{
		playerHarapeko.ReceiveRewards(succeeded =>
		{
			if (succeeded)
			{
				LSHarapekoThanksDialog dialog = SE9UIManager.CreateWindow<LSHarapekoThanksDialog>(string.Empty, true);
				dialog.SetPlayerHarapeko(playerHarapeko);
                // Rewards are read from the model only after the server reports success.
                dialog.SetRewardsData(playerHarapeko.Rewards);
				dialog.SetDialog();
				SE9UIManager.ShowWindow(dialog, false, true);
			}
			else
			{
				LSHarapekoErrorDialog confirmDialog = SE9UIManager.CreateWindow<LSHarapekoErrorDialog>(string.Empty, true);
				confirmDialog.SetDialog(LSHarapekoErrorDialog.DialogType.Thanks);
				confirmDialog.OnOkClick += () => ReceiveRewards(playerHarapeko);
				SE9UIManager.ShowWindow(confirmDialog, false, false);
			}
		});
	}

    private void OnHistroyClick()
    {
        LSHarapekoHistoryDialog dialog = SE9UIManager.CreateWindow<LSHarapekoHistoryDialog>(string.Empty, true);
        dialog.SetPlayerHarapeko(PlayerHarapeko);

        SE9UIManager.ShowWindow(dialog, false, true);
    }

    void OnCallFriends()
    {
        // LINE連携してないアカウントの場合は、LINE連携用ダイアログを表示
        var hspManager = SE9Singleton<LSHSPManager>.Instance;
        // Runs the mapping request and then checks the guest flag in its callback. A non-guest
        // goes to the call-friends dialog; a guest gets a fresh main dialog in Default.
        hspManager.RequestMappingToLineAccount(() =>
        {
            if (!hspManager.LoggedInAsGuest)
            {
                LSHarapekoCallFriendsDialog dialog = SE9UIManager.CreateWindow<LSHarapekoCallFriendsDialog>(string.Empty, true);
                dialog.SetPlayerHarapeko(PlayerHarapeko);

                SE9UIManager.ShowWindow(dialog, false, true);
            }
            else
            {
                // ResetDialog comes before PlayerHarapeko is assigned; this works because Loading
                // never reads PlayerHarapeko. SetDialog(Default) must come after the assignment.
                LSHarapekoDialog dialog = SE9UIManager.CreateWindow<LSHarapekoDialog>(string.Empty, true);
                dialog.ResetDialog();
                dialog.PlayerHarapeko = PlayerHarapeko;
                dialog.SetDialog(HarapekoDialogType.Default);
                dialog.Show(false);
            }
        });
    }

    public override void Close()
    {
        // Stops the repeating ShowTimer started by SetDialog before the window closes.
        CancelInvoke();
        base.Close();
    }

    private void SwitchAnimation(HarapekoData.AnimationType animType)
    {
        // hFlip is set again on every switch along with the loaded animation.
        if (PlayerHarapeko == null) { return; }
        pekota.Animation = PlayerHarapeko.MasterData.LoadAnimation(animType); 
        pekota.hFlip = true;
    }
}
