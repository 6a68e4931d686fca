/*
 * Side panel for the takarakuji seller, showing a guide title and message plus purchase,
 * prize-list and my-ticket buttons. On Show it fetches the street's active event. SetupGuide then
 * picks localized keys from the serialized MessageKeys by event phase and fills them with that
 * phase's end or start date. SetupButtons decides which buttons appear and which are enabled. Each
 * button opens its own window for the active event, and Hide clears the stored event.
 */
using System;
using TallaZa.Data;
using UnityEngine;


public class LSPanelTakarakujiSeller : LSRightPanelBase
{
	[SerializeField] UIImageButton uiPurchaseButton;
	[SerializeField] UIImageButton uiPrizeListButton;
	[SerializeField] UIImageButton uiMyTicketButton;
	[SerializeField] LSUILabel uiGuideTitle;
	[SerializeField] LSUILabel uiGuideMessage;
	/// <summary>
	/// Localization keys are set per phase in the inspector rather than fixed in code.
	/// </summary>
	[SerializeField] MessageKeys messageKeys;

	[Serializable]
	class MessageKeys
	{
		public string inactiveTitle;
		public string inactiveMessage;
		public string inPurchasablePeriodTitle;
		public string inPurchasablePeriodMessage;
		public string waitExchangablePeriodTitle;
		public string waitExchangablePeriodMessage;
		public string inExchangeablePeriodBeforeWinningCheckTitle;
		public string inExchangeablePeriodBeforeWinningCheckMessage;
		public string inExchangeablePeriodAfterWinningCheckTitle;
		public string inExchangeablePeriodAfterWinningCheckMessage;
	}

	/// <summary>
	/// Set on every Show and cleared in Hide; button handlers do nothing when it is null.
	/// </summary>
	private TakarakujiEvent activeEvent;

	protected override void Awake()
	{
		base.Awake();

		// Handlers are assigned rather than added, so each button keeps exactly this one onClick
		// handler from this panel.
		UIEventListener.Get(this.uiPurchaseButton.gameObject).onClick = this.UIPurchaseButton_OnClick;
		UIEventListener.Get(this.uiPrizeListButton.gameObject).onClick = this.UIPrizeListButton_OnClick;
		UIEventListener.Get(this.uiMyTicketButton.gameObject).onClick = this.UIMyTicketButton_OnClick;
	}

	public override void Start()
	{
		base.Start();
		this.type = PanelType.LSPanelTakarakujiSeller;
		this.id = LSPanelHelper.GetId(this.type);
		LSPanelController.Instance.RegisterPanel(id, this);
		// The panel starts invisible with alpha 0.
		this.uiPanelAlpha = this.GetComponent<UIPanelAlpha>();
		this.uiPanelAlpha.alpha = 0;
	}
	
	public override void Show(GameObject go)
	{
		base.Show(go);
		
		var streetContext = LSGameManager.GameContext.Street;
		this.activeEvent = streetContext.TakarakujiEvents.GetActiveEvent();

		this.SetupGuide();
		this.SetupButtons();
	}
	private void SetupGuide()
	{
		var localization = Localization.instance;
		var streetContext = LSGameManager.GameContext.Street;
		
		// Without an active event, the inactive texts are shown with no date formatting.
		if (this.activeEvent == null)
		{
			this.uiGuideTitle.text = localization.Get(this.messageKeys.inactiveTitle);
			this.uiGuideMessage.text = localization.Get(this.messageKeys.inactiveMessage);
			return;
		}

		string titleKey;
		string messageKey;
		DateTime lastDate;
		// Purchase phase shows the sale end, exchange phase shows the exchange end with text
		// depending on whether the winning check is done, and any other phase shows the exchange
		// start date.
		if (this.activeEvent.InPurchasablePeriod)
		{
			titleKey = this.messageKeys.inPurchasablePeriodTitle;
			messageKey = this.messageKeys.inPurchasablePeriodMessage;
			lastDate = this.activeEvent.SaleEndDatetime;
		}
		else if (this.activeEvent.InExchangeablePeriod)
		{
			if (streetContext.PlayerTakarakujiEvents.DoneWinningCheck(this.activeEvent))
			{
				titleKey = this.messageKeys.inExchangeablePeriodAfterWinningCheckTitle;
				messageKey = this.messageKeys.inExchangeablePeriodAfterWinningCheckMessage;
			}
			else
			{
				titleKey = this.messageKeys.inExchangeablePeriodBeforeWinningCheckTitle;
				messageKey = this.messageKeys.inExchangeablePeriodBeforeWinningCheckMessage;
			}
			lastDate = this.activeEvent.ExchangeEndDatetime;
		}
		else
		{
			titleKey = this.messageKeys.waitExchangablePeriodTitle;
			messageKey = this.messageKeys.waitExchangablePeriodMessage;
			lastDate = this.activeEvent.ExchangeStartDatetime;
		}

		int year, month, day;
		// Year, month and day are passed as format arguments 0, 1 and 2 to both the title and the
		// message.
		LSDateTime.ExtractYearMonthDayFromDateTime0HourAs24Hour(lastDate, out year, out month, out day);
		this.uiGuideTitle.text = string.Format(localization.Get(titleKey), year, month, day);
		this.uiGuideMessage.text = string.Format(localization.Get(messageKey), year, month, day);
	}

	private void SetupButtons()
	{
		bool inPurchasablePeriod;
		bool inPrizeListPeriod;
		bool inExchangeablePeriod;
		bool inActivePeriod;
		
		// Here inActivePeriod is true only when there is no event. All three buttons are then
		// hidden and their enabled flags are left untouched.
		if (this.activeEvent == null)
		{
			inExchangeablePeriod = inPrizeListPeriod = inPurchasablePeriod = false;
			inActivePeriod = true;
		}
		else if (this.activeEvent.InPurchasablePeriod)
		{
			// During the purchase phase, all three buttons are enabled.
			inExchangeablePeriod = inPrizeListPeriod = inPurchasablePeriod = true;
			inActivePeriod = false;
		}
		else if (this.activeEvent.InExchangeablePeriod)
		{
			// Exchange phase and the waiting phase both disable only the purchase button.
			inPurchasablePeriod = false;
			inExchangeablePeriod = inPrizeListPeriod = true;
			inActivePeriod = false;
		}
		else
		{
			inPurchasablePeriod = false;
			inExchangeablePeriod = inPrizeListPeriod = true;
			inActivePeriod = false;
		}
		
		if (!inActivePeriod)
		{
			this.uiPurchaseButton.isEnabled = inPurchasablePeriod;
			this.uiPrizeListButton.isEnabled = inPrizeListPeriod;
			this.uiMyTicketButton.isEnabled = inExchangeablePeriod;
		}

		this.uiPurchaseButton.gameObject.SetActive(!inActivePeriod);
		this.uiPrizeListButton.gameObject.SetActive(!inActivePeriod);
		this.uiMyTicketButton.gameObject.SetActive(!inActivePeriod);
		// Refreshes each button's sprite after its enabled flag may have changed.
		this.uiPurchaseButton.UpdateImage();
		this.uiPrizeListButton.UpdateImage();
		this.uiMyTicketButton.UpdateImage();
	}

	public override void Hide()
	{
		this.activeEvent = null;
		
		base.Hide();
	}

	private void UIPurchaseButton_OnClick(GameObject sender)
	{
		if (this.activeEvent != null)
		{
			LSTakarakujiPurchasePanel.Create(this.activeEvent).Show(false);
		}
	}

	private void UIPrizeListButton_OnClick(GameObject sender)
	{
		if (this.activeEvent != null)
		{
			LSTakarakujiPrizeListPanel.Create(this.activeEvent).Show(false);
		}
	}

	private void UIMyTicketButton_OnClick(GameObject sender)
	{
		if (this.activeEvent != null)
		{
			LSTakarakujiMyTicketPanel.Create(this.activeEvent).Show(false);
		}
	}
}
