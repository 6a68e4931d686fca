/*
 * Lets the player choose how many of each wanted item to feed. Each row has a slider, plus, minus
 * and full buttons, and a selected-over-remaining label. eatenCounts, kept in WantItems order,
 * holds the selection. ResetEatenCount or SetEatenCount must run before the window is shown,
 * because OnShow rebuilds every row from it. Click handlers get a 1-based row number as a string,
 * change that row's count within its limits, then refresh the label, slider and buttons. OK passes
 * the counts to the confirm dialog, and Back returns to the main dialog.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Linq;

public class LSHarapekoEatDialog : SE9UIDialog
{
	/// <summary>
	/// These sprite names are assigned as the disabled sprites of the buttons by SettingButton, in
	/// active and non-active pairs.
	/// </summary>
	private const string PLUS_BUTTON_ACTIVE = "btn_positive";
	private const string PLUS_BUTTON_NON_ACTIVE = "btn_positive_non-active";
	private const string MINUS_BUTTON_ACTIVE = "btn_negative";
	private const string MINUS_BUTTON_NON_ACTIVE = "btn_negative_non-active";
	private const string FULL_BUTTON_ACTIVE = "btn_red";
	private const string FULL_BUTTON_NON_ACTIVE = "btn_red_on";
	private const string OK_BUTTON_ACTIVE = "btn_orange";
	private const string OK_BUTTON_NON_ACTIVE = "btn_orange_on";

    public LSUILabel titleLabel;
    public LSUILabel timeLimit;

    public HarapekoEatDialogItem[] dialogItems;

    /// <summary>
    /// The reference is shared with the confirm dialog, which passes the same array back when its
    /// back button is pressed.
    /// </summary>
    public int[] eatenCounts;

	public UIImageButton okButton;

    private string HARAPEKO_TITLE_KEY = "PekotaAppear_OnakaMitasou";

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
        // Rows are rebuilt before base.OnShow, so PlayerHarapeko and eatenCounts must already be
        // set when the window is shown.
        ResetDialog();
        SetDialog();
        yield return StartCoroutine(base.OnShow());
    }

    private void ResetDialog()
    {
        foreach (HarapekoEatDialogItem item in dialogItems)
        {
            item.gameObject.SetActive(false);
        }
    }

    public void SetPlayerHarapeko(PlayerHarapekoModelData harapekoData)
    {
        PlayerHarapeko = harapekoData;
    }

    public void SetEatenCount(int[] eatenCount)
    {
        eatenCounts = eatenCount;
    }

    /// <summary>
    /// 現在食物の数を 0 にリセットします.
    /// </summary>
    public void ResetEatenCount()
    {
        // The new array has one zeroed entry per wanted item, so indices line up with the rows. If
        // WantItems is null, eatenCounts is left unchanged.
        if (PlayerHarapeko.WantItems != null)
        {
            eatenCounts = new int[PlayerHarapeko.WantItems.Count()];
            for (int i = 0; i < eatenCounts.Length; i++)
            {
                eatenCounts[i] = 0;
            }
        }
    }

    private void SetDialog()
    {
        titleLabel.text = string.Format(Localization.instance.Get(HARAPEKO_TITLE_KEY), PlayerHarapeko.Name);
        // Shows the countdown right away and then every 0.5 seconds. BackButtonClick cancels it.
        InvokeRepeating("ShowTimer", 0.0f, 0.5f);

        int count = 0;
        foreach (HarapekoData.FeedItem item in PlayerHarapeko.WantItems)
        {
            dialogItems[count].gameObject.SetActive(true);

            dialogItems[count].itemName.text = item.Item.Name;

            // The remaining count is kept as a string and parsed back for the slider and the
            // comparison. The slider shows selected over remaining, so 2 of 5 gives 0.4.
            string requiredItem = PlayerHarapeko.GetRemainingRequiredItemsQuantity(item).ToString();
            dialogItems[count].requiredItemsCount.text = requiredItem;
            dialogItems[count].slider.sliderValue = eatenCounts[count] / float.Parse(requiredItem);

            SetButtons(count);

            string stringMessage = string.Empty;
            // When the selection equals the remaining count, the row shows OK and hides its
            // exchange button. Later clicks go through UpdateLabel, which always writes "n / m"
            // and leaves the exchange button as it is.
            if (eatenCounts[count] == int.Parse(requiredItem))
            {
                stringMessage = string.Format("OK♪ ");
                dialogItems[count].exchangeButton.SetActive(false);
            }
            else
            {
                stringMessage = string.Format("{0} / {1}", eatenCounts[count].ToString(), requiredItem);
                dialogItems[count].exchangeButton.SetActive(true);
            }
            dialogItems[count].eatenAndRequiredLabel.text = stringMessage;

            Sprite iconSprite = item.Item.Sprite;
            dialogItems[count].itemImage.atlas = iconSprite.Atlas;
            dialogItems[count].itemImage.spriteName = iconSprite.Name;
            SE9UnityTools.AdjustSpriteSize(dialogItems[count].itemImage, HarapekoDialogConstant.spriteImageMaxSize);

            count++;
        }
    }

	/// <summary>
	/// Reads how many the player owns, how many are still needed and how many are selected for this
	/// row, then refreshes the OK, minus, plus and full buttons. The OK state depends on every row,
	/// not just this one.
	/// </summary>
	void SetButtons(int itemNumber)
	{ 
		var want_item = PlayerHarapeko.WantItems.ToList() [itemNumber];
		int player_get = LSGameManager.GameContext.Street.PlayerItems.GetQuantityOfPlayerItems(want_item.ItemId);
		int remainingRequiredItemsQuantity = PlayerHarapeko.GetRemainingRequiredItemsQuantity(want_item);
		int eatItem = eatenCounts [itemNumber];

		SetOkButton();
		SetMinusButton(itemNumber, eatItem);
		SetPlusButton(itemNumber, player_get, eatItem, remainingRequiredItemsQuantity, dialogItems[itemNumber].plusButton, PLUS_BUTTON_ACTIVE, PLUS_BUTTON_NON_ACTIVE);
		SetPlusButton(itemNumber, player_get, eatItem, remainingRequiredItemsQuantity, dialogItems[itemNumber].fullButton, FULL_BUTTON_ACTIVE, FULL_BUTTON_NON_ACTIVE);
	}

	//UIImageButtonの制御
	IEnumerator SettingButton(UIImageButton button, bool isEnable, string spriteName)
	{
		button.disabledSprite = spriteName;
		button.isEnabled = isEnable;
		yield return null;	//OnInitを呼ばないと画像が反映されない為一フレーム待つ
        button.UpdateImage();
	}

	//okボタン
	void SetOkButton()
	{
		// The total is summed over all rows, so OK is enabled as soon as any row has a nonzero
		// selection.
		int total = 0;

		foreach (var i in eatenCounts)
		{
			total += i;
		}

		//合計が0ならnonactive
		if (total == 0)
		{
            StartCoroutine(SettingButton(okButton, false, OK_BUTTON_NON_ACTIVE));
		}
		else
		{
            StartCoroutine(SettingButton(okButton, true, OK_BUTTON_ACTIVE));
        }
	}
		
	void SetMinusButton(int itemNumber, int eatCount)
	{
		UIImageButton button = dialogItems [itemNumber].minusButton;

		//eatcountが0以下ならnonactive
		if (eatCount <= 0)
		{
            StartCoroutine(SettingButton(button, false, MINUS_BUTTON_NON_ACTIVE));
		}
		else
		{
            StartCoroutine(SettingButton(button, true, MINUS_BUTTON_ACTIVE));
		}
	}

	void SetPlusButton(int itemNumber, int playerItemCount, int eatCount, int requiredCount, UIImageButton button, string activeButtonName, string nonActiveButtonName)
	{
		//eatCountがrequiredCountより高くなるならnonactive
		if (eatCount >= requiredCount ||
			playerItemCount <= eatCount ||
			playerItemCount == 0)
		{
            StartCoroutine(SettingButton(button, false, nonActiveButtonName));
		}
		else
		{
            StartCoroutine(SettingButton(button, true, activeButtonName));
		}
    }


    private void ShowTimer()
    {
        TimeSpan time = PlayerHarapeko.LimitDateTime - LSDateTime.LocalNow;

        timeLimit.text = string.Format(Localization.instance.Get("PekotaAppear_AtoJikan"), (int)time.TotalHours, time.Minutes, time.Seconds);
    }

    void OnFullClick(string message)
    {
        Debug.Log("fullclick");
		SoundManager.Instance.PlaySe(SoundManager.SeType.se20);

		// message is the 1-based row number sent by the button, so "1" becomes index 0. int.Parse
		// throws on anything that is not a number.
		int count = int.Parse(message) - 1;

		var want_item = PlayerHarapeko.WantItems.ToList() [count];
		int required_count = PlayerHarapeko.GetRemainingRequiredItemsQuantity(want_item);
		int player_count = LSGameManager.GameContext.Street.PlayerItems.GetQuantityOfPlayerItems(want_item.Item.Id);

        if (player_count == 0)
        {
            return;
        }

        //持っている数より必要な数のほうが高い場合は持っている数で置き換え
        eatenCounts [count] = Mathf.Clamp(player_count, 0, required_count);

		//状況更新
		UpdateLabel(count, required_count.ToString());
		OnSliderChange(count, required_count.ToString());
		SetButtons(count);
	}

    void OnPlusClick(string message)
    {
        Debug.Log("plusClick");

		SoundManager.Instance.PlaySe(SoundManager.SeType.se20);

		int count = int.Parse(message) - 1;

		var want_item = PlayerHarapeko.WantItems.ToList() [count];
		int required_count = PlayerHarapeko.GetRemainingRequiredItemsQuantity(want_item);
		int player_count = LSGameManager.GameContext.Street.PlayerItems.GetQuantityOfPlayerItems(want_item.Item.Id);

        // Repeats the limits of SetPlusButton, so a click beyond what is needed or owned changes
        // nothing and skips the refresh.
        if (eatenCounts[count] >= required_count || player_count <= eatenCounts[count])
        {
            return;
        }
        eatenCounts[count]++;

		//状況更新
		UpdateLabel(count, required_count.ToString());
		OnSliderChange(count, required_count.ToString());
		SetButtons(count);
	}

    void OnMinusClick(string message)
    {
        Debug.Log("minusClick");

		SoundManager.Instance.PlaySe(SoundManager.SeType.se20);

		int count = int.Parse(message) - 1;

		var want_item = PlayerHarapeko.WantItems.ToList() [count];
		int required_count = PlayerHarapeko.GetRemainingRequiredItemsQuantity(want_item);

		// Keeps the count from going below zero; a click at zero changes nothing.
		if (eatenCounts [count] <= 0)
		{
			return;
		}
		eatenCounts [count]--;

		UpdateLabel(count, required_count.ToString());
		OnSliderChange(count, required_count.ToString());
		SetButtons(count);
	}

	void OnSliderChange(int count, string required)
    {
        // Uses the same selected-over-remaining ratio as SetDialog. required is the remaining
        // count as a string.
        dialogItems[count].slider.sliderValue = eatenCounts[count] / float.Parse(required);
    }

    private void UpdateLabel(int count, string required)
    {
        string stringMessage = string.Format("{0} / {1}", eatenCounts[count].ToString(), required);
        dialogItems[count].eatenAndRequiredLabel.text = stringMessage;
    }

    void OnOkClick()
    {
        // The confirm dialog gets this same array, not a copy, and shows only the rows with
        // nonzero counts.
        LSHarapekoConfirmDialog dialog = SE9UIManager.CreateWindow<LSHarapekoConfirmDialog>(string.Empty, true);
        dialog.ResetDialog();
        dialog.SetDialog(PlayerHarapeko, eatenCounts);
        SE9UIManager.ShowWindow(dialog, false, true);
    }

    private void ExchangeButton(string count)
    {
        LSHarapekoExchangeDialog dialog = SE9UIManager.CreateWindow<LSHarapekoExchangeDialog>(string.Empty, true);
        dialog.SetPlayerHarapeko(PlayerHarapeko);

        // count is the 1-based row number string, converted to an index into WantItems. The counts
        // array is passed along as well.
        dialog.SetDialog(PlayerHarapeko.WantItems.ToList()[int.Parse(count) - 1], eatenCounts);
        SE9UIManager.ShowWindow(dialog, false, true);
    }

    private void ExchangeButtonInfomation()
    {
        LSHarapekoExchangeInfomationDialog dialog = SE9UIManager.CreateWindow<LSHarapekoExchangeInfomationDialog>(string.Empty, true);
        dialog.SetDialog(PlayerHarapeko, eatenCounts);
        SE9UIManager.ShowWindow(dialog, false, true);
    }

    private void BackButtonClick()
    {
        // Stops this window's countdown, opens the main dialog in Default for the same harapeko,
        // and only then closes this window.
        CancelInvoke();
        LSHarapekoDialog dialog = SE9UIManager.CreateWindow<LSHarapekoDialog>(string.Empty, true);
        dialog.ResetDialog();

        dialog.PlayerHarapeko = this.PlayerHarapeko;
        dialog.SetDialog(LSHarapekoDialog.HarapekoDialogType.Default);
        SE9UIManager.ShowWindow(dialog, false, true);

        Close();
    }

    public override void Close()
    {
        base.Close();
    }
}
