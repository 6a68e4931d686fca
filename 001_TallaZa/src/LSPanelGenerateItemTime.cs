/*
 * Countdown panel for a workshop building that is producing an item, built on the build-time
 * panel's counter and marble shortening. Show binds the LSWorkShopController and its wait-time
 * event before the base binds the BuildingController. PanelSettings then sets the title by status,
 * shows the item being made with a scale tween, and picks which reservation button to show.
 * UpdateTimeLabel is overridden to count down the current item's remaining time at the building's
 * level instead of construction time. The tap handlers open the workshop content, reservation
 * purchase or reserved-item windows.
 */
using TallaZa.Data;
using UnityEngine;
using TallaZaInterface;

public class LSPanelGenerateItemTime : LSPanelBuildTime {	
	public GameObject seeOthersButton;

	public UISprite generateItemSprite;
	public GameObject buyReservationButton;
	public GameObject reservationButton;
	public GameObject reservedButton;
	
	private LSWorkShopController workshopController;

	/// <summary>
	/// The three item properties return null when no building data is bound, but they still need
	/// controller to be set.
	/// </summary>
	public PlayerItem CurrentGeneratingPlayerItem
	{
		get {
			if (controller.PlayerBuildingData == null) { return null; }

			return controller.PlayerBuildingData.CurrentGeneratingPlayerItem;
		}
	}

	public PlayerItem GeneratingPlayerItem
	{
		get {
			if (controller.PlayerBuildingData == null) { return null; }

			return controller.PlayerBuildingData.GeneratingPlayerItem;
		}
	}

	public PlayerItem ReservationGeneratingPlayerItem
	{
		get {
			if (controller.PlayerBuildingData == null) { return null; }

			return controller.PlayerBuildingData.ReservationGeneratingPlayerItem;
		}
	}

	public override void Start()
	{
		base.Start();
		type = PanelType.GenerateItemTime;
		
		id = LSPanelHelper.GetId(type);
		LSPanelController.Instance.RegisterPanel(id, this);

		uiTimeToNext .SetInterval (1f);
	}

	public override void Show(GameObject go)
	{
		// The base Show also subscribes UpdateTimeLabel to the BuildingController's event, so the
		// counter restarts on either event.
		workshopController = go.GetComponent(typeof(LSWorkShopController)) as LSWorkShopController;
		workshopController.OnWaitTimeChanged += UpdateTimeLabel;

		base.Show(go);
	}

	protected override void PanelSettings()
	{
		// base.PanelSettings runs first and already fills in the title, counter and shortening
		// price the build-time way. Its UpdateTimeLabel call is virtual, so it reaches this
		// override, and the lines below overwrite the title and price.
		base.PanelSettings();
		
		if (controller != null)
		{
			player_buildings_status status = controller.PlayerBuildingData.Status;
			var playerBldg = this.controller.PlayerBuildingData;

			if(status == player_buildings_status.UnderUpgrading)
			{
				titleLabel.text = Localization.instance.Get("Common_LevelUpTyu");
			}
			else if(status == player_buildings_status.UnderLevelChanging)
			{
				titleLabel.text = Localization.instance.Get("SidePanel_LevelChanging");
			}
			else if(status == player_buildings_status.UnderConstructing)
			{
				titleLabel.text = Localization.instance.Get("Common_Kensetutyu");
			}
			else if (playerBldg != null && playerBldg.IsGeneratingItem())
			{
				titleLabel.text = Localization.instance.Get("WorkShop_SeisakuTyu");
				
				// An item id of 0 means there is nothing to show, so the sprite is left as it was.
				int itemId = workshopController.GetGeneratingItemId();

				if(itemId != 0)
				{
					var globalContext = LSGameManager.GameContext;
					Item generatingItem = globalContext.Items.Get(itemId);
					
					generateItemSprite.atlas = generatingItem.Sprite.Atlas;
					generateItemSprite.spriteName = generatingItem.Sprite.Name;
					generateItemSprite.MakePixelPerfect();	

					// After MakePixelPerfect the sprite's scale is its natural size, so the tween
					// runs from unit scale to that size and replays on every refresh.
					var tweenScaleItem = generateItemSprite.GetComponent<TweenScale>();
					tweenScaleItem.from = Vector3.one;
					tweenScaleItem.to = generateItemSprite.transform.localScale;						
					tweenScaleItem.Reset();
					tweenScaleItem.Play(true); 
				}
			}
			UpdateTimeLabel ();
			int priceShorten = GetRequiredMarbleToShortenItemGenerateTime ();
			shortenTimeLabel.text = string.Format (Localization.instance.Get ("Common_JikanTansyku"), priceShorten);

			if(playerBldg as PlayerCraftBuilding != null) {
				// 製作所：他を見るボタン
				seeOthersButton.SetActive(true);
			} else {
				// どうぶつ小屋、スイーツ工房 : 完成するのを祈るボタン
				seeOthersButton.SetActive(false);
			}

			// At most one of the three reservation buttons shows. With no ReservationBuilding only
			// the buy button may appear; otherwise the other two both require GeneratingItem
			// status and differ only in whether a reserved item exists.
			if(playerBldg.ReservationBuilding == null) {
				// 指渡しが空いてない
				buyReservationButton.SetActive(playerBldg.CanBuyReservation());
				reservationButton.SetActive(false);
				reservedButton.SetActive(false);
			} else {
				// 指渡しが空いている（buy以外）
				buyReservationButton.SetActive(false);

				// 製作中のリソースが空のときは受注可能
				reservationButton.SetActive(playerBldg.Status == player_buildings_status.GeneratingItem && playerBldg.ReservationGeneratingPlayerItem == null);
				
				// 予約済み状態
				reservedButton.SetActive(playerBldg.Status == player_buildings_status.GeneratingItem && playerBldg.ReservationGeneratingPlayerItem != null);
			}
		}
	}

	// @Override
	protected override void UpdateTimeLabel()
	{
		uiTimeToNext .StopCount ();
		uiTimeToNext .ValueToStop = 0;

		PlayerBuilding playerBldg = controller.PlayerBuildingData;

		bool validCountDown = false;
		// The panel hides itself when there is no current item, or when its remaining time at this
		// building level is zero or less.
		if (CurrentGeneratingPlayerItem != null)
		{
			PlayerItem item = CurrentGeneratingPlayerItem;
			int remainSeconds = item.GetRemainingTimeForGenerating (playerBldg.Level);
			if (remainSeconds > 0) {
				uiTimeToNext .Value = remainSeconds;
				uiTimeToNext .StartCount ();
				validCountDown = true;
			}
		}

		if (validCountDown == false) {
			this.Hide ();
		}
	}
	
	private void OnShortenTimeButtonClicked(GameObject button)
	{
		int marblePriceToShorten = GetRequiredMarbleToShortenItemGenerateTime ();
		
		var playerBldg = this.controller.PlayerBuildingData;
		if (playerBldg == null) {
			return;
		}

		PlayerItem itemToShortenFor = this.CurrentGeneratingPlayerItem;
		// A reserved item is passed along only when the current item is the building's
		// GeneratingPlayerItem, compared by Id; otherwise null goes to the shortening action.
		PlayerItem itemReserved = null;

		// 受渡しを購入した時().Idでの正しい比較ができない
		if(this.CurrentGeneratingPlayerItem.Id == this.GeneratingPlayerItem.Id) {
			// 順番の大事な（ほかの物より前にある）アイテムだった場合、予約したアイテムの時間のが長いかもしれないので、時間を受け取る
			itemReserved = this.ReservationGeneratingPlayerItem;
		}


		GameContext context = LSGameManager.GameContext;
		LSMarbleConsumptionWizard wizard = new LSMarbleConsumptionWizard(
			Localization.instance.Get ("Common_Confirmation"),
			string.Format (Localization.instance.Get ("WorkShop_TukaukedoIi"), "[MARBLE]", marblePriceToShorten), 
			new LSMarbleItemGenerationTimeShortening (context, marblePriceToShorten, itemToShortenFor, itemReserved)
		);

		// After payment the workshop's status bar and this counter are refreshed; the counter
		// hides the panel when no time remains.
		wizard.OnMarbleConsumed += (_) => {
			this.workshopController.UpdateItemGeneratingStatusBar();
			this .UpdateTimeLabel();				
		};
		wizard.Start();
	}
	
	int GetRequiredMarbleToShortenItemGenerateTime()
	{
		var playerBldg = this.controller.PlayerBuildingData;

		// With no current item the price is 0. Example: 90 seconds left at 60 seconds per marble
		// gives 1.5, rounded up to 2 marbles.
		if (CurrentGeneratingPlayerItem == null) {
			return 0;
		}

		int remainSeconds = this.CurrentGeneratingPlayerItem.GetRemainingTimeForGenerating(playerBldg.Level);
		int shortenedTimeByMarble = LSGameManager.GameContext.BalanceSettings.TimeShotenedByAMarble;
		int requiredMarbleNum = Mathf.CeilToInt((float)remainSeconds / (float)shortenedTimeByMarble);
		return requiredMarbleNum;
		}

	/// <summary>
	/// Look menu.
	/// </summary>
	/// <param name="sender">Sender.</param>
	private void LookMenu_Tap(GameObject sender)
	{
		// The panel is dismissed before the workshop content window opens; Reservation_Tap opens
		// the same window with the second argument true and without dismissing.
		LSPanelController.Instance.DismissCurrent();
		var panel = SE9UIManager.CreateWindow<LSPanelWorkShopContent>(string.Empty, true);
		panel.SetParameter (controller.gameObject, false);
		SE9UIManager.ShowWindow (panel, true, true);
	}	

	/// <summary>
	/// Buys the reservation.
	/// </summary>
	/// <param name="sender">Sender.</param>
	private void BuyReservation_Tap(GameObject sender)
	{
		// base.Hide resolves to the build-time panel's Hide, which stops the counter and
		// unsubscribes from the controller before the reservation description window is shown.
		base.Hide ();
		var panel = LSReservationDescriptionPanel.Create (this.controller.PlayerBuildingData);
		SE9UIManager.ShowWindow (panel, true, true);
	}	

	/// <summary>
	/// Reservation the specified sender.
	/// </summary>
	/// <param name="sender">Sender.</param>
	private void Reservation_Tap(GameObject sender)
	{
		var panel = SE9UIManager.CreateWindow<LSPanelWorkShopContent>(string.Empty, true);
		panel.SetParameter (controller.gameObject, true);
		SE9UIManager.ShowWindow (panel, true, true);
	}	

	/// <summary>
	/// Reserved the specified sender.
	/// </summary>
	/// <param name="sender">Sender.</param>
	private void Reserved_Tap(GameObject sender)
	{
		// Nothing happens when no item is reserved; otherwise the reserved-item dialog opens and
		// this panel hides.
		if (ReservationGeneratingPlayerItem != null) {
			var panel = SE9UIManager.CreateWindow<LSReservedItemDialog>(string.Empty, true);
			panel.DialogSettings (ReservationGeneratingPlayerItem);
			SE9UIManager.ShowWindow (panel, false, true);
			this.Hide ();
			return;
		}
	}
}
