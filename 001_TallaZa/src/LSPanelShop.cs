/*
 * Side panel for a shop building, showing rank clovers, level stars, the stocked-collection icons
 * and count, and the countdown to the next stock. It also shows income, bonus, level-up progress,
 * and buttons that pay marbles to collect early, upgrade or change level. PanelSettings builds the
 * static parts, and DisplaySettings decides which buttons appear. OnIncomeChanged and
 * OnCollectionCountChanged refresh the stock and timer from the building's events, which Show
 * subscribes and Hide removes. A background-sales event from the game manager also refreshes the
 * stock while the panel is shown.
 */
using UnityEngine;
using System;

public class LSPanelShop : LSRightPanelBase
{
	private const string ON_STOCK_SPRITE_NAME = "icon_coin-sack";
	private const string OFF_STOCK_SPRITE_NAME = "icon_coin-sack_off";
	
	/// <summary>
	/// One stocked collection takes 3600 seconds, which sets the marble cost of collecting early.
	/// </summary>
	private const float SEC_PER_ONE_COLLECT = 60.0f * 60.0f; // COLLECTの一つを作る時間:(秒)
	
	public UISprite[] rankCloverArray;
	public UISprite[] levelStarsArray;
	public LSUILabel toLevelUpLabel;
	public UISprite[] stockImageArray;
	public LSUILabel stockCountLabel;
	public LSUILabel playerExperienceLabel;
	public ProgressBar collectProgressBar;
	public LSUILabel nextTimeLabel;
	/// <summary>
	/// Countdown shown beside the caption for Japanese; nextTimeCountLabelBottom is used for every
	/// other language.
	/// </summary>
	public SE9CountingLabel nextTimeCountLabel;
	public SE9CountingLabel nextTimeCountLabelBottom;
	public LSUILabel currentIncomeLabel;
	public LSUILabel maxIncomeLabel;
	public LSUILabel bonusLabel;
	public LSUILabel urikiriLabel;
	public GameObject upgradeButtonObject;
	public GameObject fortuneTellingPanel;
	public GameObject urikiriButton;
	/// <summary>
	/// Whichever countdown label Start chose; all timer updates go through this reference.
	/// </summary>
	public SE9CountingLabel timeCountLabel;
	public GameObject levelChangeButton;

	/// <summary>
	/// Cached when PanelSettings runs and reused by OnTapUrikiri, so the cost shown and the cost
	/// charged match.
	/// </summary>
	private int numMarblesToUrikiri;

	public override void Start ()
	{
		this.type = PanelType.LSPanelShop;
		this.id = LSPanelHelper.GetId(this.type);
		LSPanelController.Instance.RegisterPanel(id, this);
		// Subscribed once for the panel's lifetime and removed in OnDestroy, unlike the building
		// events tied to Show and Hide.
		gameManager.OnBackgroundSalesProcessed += this.OnBackgroundSalesProcessed;
		this.nextTimeLabel.text = Localization.instance.Get("SidePanel_TuginoKaisyuuMade");
		// Non-Japanese captions get a line break, and the countdown moves to the bottom label
		// beneath them.
		if(Localization.instance.currentLanguage != LSUserLanguageCode.ja.ToString()) {
			this.nextTimeLabel.text = this.nextTimeLabel.text+ "\n";
			this.nextTimeCountLabel.gameObject.SetActive(false);
			this.nextTimeCountLabelBottom.gameObject.SetActive(true);
			this.timeCountLabel = this.nextTimeCountLabelBottom;
		} else {
			this.nextTimeCountLabel.gameObject.SetActive(true);
			this.nextTimeCountLabelBottom.gameObject.SetActive(false);
			this.timeCountLabel = this.nextTimeCountLabel;
		}
		// Runs after the caption and timeCountLabel are set, so base setup already has a countdown
		// label to use.
		base.Start();
	}
	
	void OnDestroy()
	{
		if (this.gameManager != null)
		{
			this.gameManager.OnBackgroundSalesProcessed -= this.OnBackgroundSalesProcessed;
		}
	}
	
	private void OnBackgroundSalesProcessed()
	{
		// Background sales can arrive while hidden; the view is only refreshed when visible, and
		// PanelSettings redraws it on the next show anyway.
		if (this.IsShown)
		{
			this.OnCollectionCountChanged();
		}
	}
	
	public override void Show(GameObject go)
	{
		base.Show(go);

		// Assumes the controller's building is a PlayerShopBuilding; the same cast is repeated in
		// every method here.
		var building = controller.PlayerBuildingData as PlayerShopBuilding;
		building.OnIncomeChanged += this.OnIncomeChanged;
		building.OnCollectionCountChanged += this.OnCollectionCountChanged;
	}
	
	public override void Hide()
	{
		base.Hide();
		var building = controller.PlayerBuildingData as PlayerShopBuilding;
		building.OnIncomeChanged -= this.OnIncomeChanged;
		building.OnCollectionCountChanged -= this.OnCollectionCountChanged;
		// Stops the ticking countdown, since OnCollectionCountChanged would otherwise leave it
		// running after the panel closes.
		timeCountLabel.StopCount();
	}

	protected override void PanelSettings()
	{
		base.PanelSettings ();
		
		var building = controller.PlayerBuildingData as PlayerShopBuilding;

		// Rank = SkillRank
		for (int i = 0; i < this.rankCloverArray.Length; i++)
		{
			// Clover i is shown while i is below ResidentShoppingExperience; with a value of 2,
			// the first two clovers are shown.
			rankCloverArray[i].gameObject.SetActive(i < building.NowLevelData.ResidentShoppingExperience);
		}
		
		// Level
		int max = building.MaxLevel;
		// Example: MaxLevel 3, Level 2 and five stars give stars 0 and 1 on, star 2 off, and stars
		// 3 and 4 disabled entirely.
		for (int i = 0; i < this.levelStarsArray.Length; i++)
		{
			if (i < max)
			{
				this.levelStarsArray[i].enabled = true;
			}
			else
			{
				this.levelStarsArray[i].enabled = false;
				continue;
			}
			
			if (i < building.Level)
			{
				this.levelStarsArray[i].spriteName = ON_LEVEL_STAR_SPRITE;
			}
			else
			{
				this.levelStarsArray[i].spriteName = OFF_LEVEL_STAR_SPRITE;
			}
		}
		
		
		// Collection
		this.OnCollectionCountChanged();
		
		
		// Income
		this.OnIncomeChanged();


		var currentBonus = building.GetBonus();
		// The bonus is a fraction, so 0.15 shows as "+15%".
		this.bonusLabel.text = string.Format("+{0}%", Mathf.RoundToInt(currentBonus * 100));


		// The early-collect cost is computed here on each panel setup and then formatted into the
		// button label.
		numMarblesToUrikiri = this.GetRequiredMarbleToShortenTime();
		urikiriLabel.text = string.Format(Localization.instance.Get("SidePanel_Urikiru"), this.numMarblesToUrikiri);
	}

	private void OnIncomeChanged()
	{
		var building = controller.PlayerBuildingData as PlayerShopBuilding;
		currentIncomeLabel.text = building.Income.ToString();
		maxIncomeLabel.text = string.Format("/{0}", building.MaxIncome);

		// An income change also redraws stock and timer, so both parts stay consistent after one
		// event.
		this.OnCollectionCountChanged();
	}
	
	private void OnCollectionCountChanged()
	{
		var building = controller.PlayerBuildingData as PlayerShopBuilding;
		var nowLevelData = building.NowLevelData;

		// 貯まっている数
		for (int i = 0; i < stockImageArray.Length; i++)
		{
			var stockImage = stockImageArray[i];
			
			// Icons beyond the level's stock capacity are deactivated. Of the rest, the first
			// StockCollectionCount icons use the filled sprite and the others use the empty one.
			bool enabled = i < nowLevelData.MaxCollectionStock;
			stockImage.gameObject.SetActive(enabled);
			
			if (enabled)
			{
				if (i < building.StockCollectionCount)
				{
					stockImage.spriteName = ON_STOCK_SPRITE_NAME;
				}
				else
				{
					stockImage.spriteName = OFF_STOCK_SPRITE_NAME;
				}
			}
		}
		
		stockCountLabel.text = string.Format("{0}/{1}", building.StockCollectionCount, nowLevelData.MaxCollectionStock);
		
		playerExperienceLabel.text = string.Format("+{0}", building.MaxCollectionPlayerExperience);
		
		
		// 次の回収までの時間
		this.timeCountLabel.StopCount();
		this.timeCountLabel.Value = (int)building.NextStockRemainTime;
		this.timeCountLabel.StartCount();

		// Stock count changes can fill or free slots, which decides whether early collection is
		// offered.
		this.UpdateUrikiriButtonStatus();
	}
	
	protected override void DisplaySettings(UIPanelAlpha uiPanelAlpha)
	{
		base.DisplaySettings(uiPanelAlpha);
		
		if (controller != null)
		{
			var building = controller.PlayerBuildingData as PlayerShopBuilding;
			var nextLevelData = building.NextLevelData;
			
			bool toLevelUpLabelEnabled = false;
			bool upgradeButtonActive = false;
			bool levelChangeButtonActive;

			if (nextLevelData != null)
			{
				// Clamped at zero so overfilled buildings count as ready. Example: 10 required and
				// FillCount 7 gives 3 remaining and a bar at 70 percent, while FillCount 12 gives
				// 0 and shows the upgrade button instead.
				int remainingFills = Math.Max(0, nextLevelData.ExperienceOrFillCount - building.FillCount);
				if (remainingFills > 0)
				{
					this.toLevelUpLabel.text = string.Format(Localization.instance.Get("SidePanel_LevelUpMadeKaisyu"), remainingFills.ToString());
					
					var fillCount = (float)building.FillCount;
					var maxCount = (float)nextLevelData.ExperienceOrFillCount;
					var progress = (fillCount / maxCount) * 100;
					this.collectProgressBar.ExecuteUpdateWithAnimation(0, progress, 1.0f, true);

					toLevelUpLabelEnabled = true;
				}
				else
				{
					upgradeButtonActive = true;
				}
				levelChangeButtonActive = false;
			}
			else
			{
				// With no next level the building is at its top level, so the level-change button
				// is offered in place of progress.
				levelChangeButtonActive = true;
			}
			
			if (controller != null)
			{
				// Warehouse and sleep buildings never show upgrade or level-change buttons, even
				// when the level data would allow them.
				if (controller.PlayerBuildingData.IsWarehouseBuilding || controller.PlayerBuildingData.IsSleepBuilding)
				{
					upgradeButtonActive = false;
					levelChangeButtonActive = false;
				}
			}

			// The building's own upgrade check overrides the fill-count result when it reports no
			// upgrade.
			if (building.CheckUpgradeStatus() == UpgradeStatus.None)
			{
				upgradeButtonActive = false;
			}
			
			this.toLevelUpLabel.cachedTransform.gameObject.SetActive(toLevelUpLabelEnabled);
			this.collectProgressBar.gameObject.SetActive(toLevelUpLabelEnabled);
			this.upgradeButtonObject.gameObject.SetActive(upgradeButtonActive);
			// Level change also needs Level above 1, so a level-1 building never shows it.
			this.levelChangeButton.SetActive(levelChangeButtonActive && building.Level > 1);

			this.UpdateUrikiriButtonStatus();
			this.fortuneTellingPanel.SetActive(this.FortuneTellingPanelCanBeActive());
		}
	}

	/// <summary>
	/// The early-collect button is hidden while a collection is in progress, for warehouse and
	/// sleep buildings, and when the stock count equals the level's maximum. Example:
	/// MaxCollectionStock 3 with 3 stocked hides it, and 2 stocked shows it.
	/// </summary>
	private void UpdateUrikiriButtonStatus()
	{
		if (controller != null && controller.IsCollecting)
		{
			this.urikiriButton.SetActive(false);
			return;
		}
		if (controller != null)
		{
			if (controller.PlayerBuildingData.IsWarehouseBuilding || controller.PlayerBuildingData.IsSleepBuilding)
			{
				this.urikiriButton.SetActive(false);
				return;
			}
		}

		var building = controller.PlayerBuildingData as PlayerShopBuilding;
		var nowLevelData = building.NowLevelData;
		
		// 全て回収済み→
		if (building.StockCollectionCount == nowLevelData.MaxCollectionStock)
		{
			this.urikiriButton.SetActive(false);
		}
		else
		{
			this.urikiriButton.SetActive(true);
		}
	}
	
	private void OnTapUrikiri()
	{
		var building = controller.PlayerBuildingData as PlayerShopBuilding;
		var gameContext = LSGameManager.GameContext;
		// The confirmation text passes the "[MARBLE]" placeholder as argument 0 and the cached
		// cost as argument 1 of the localized format.
		var wizard = new LSMarbleConsumptionWizard(
			Localization.instance.Get("Common_UriageKaisyu"),
			string.Format(Localization.instance.Get("Common_WoTukaukedoiiKana"),
				"[MARBLE]", this.numMarblesToUrikiri),
			new LSMarbleShoppingAllAction(gameContext, this.numMarblesToUrikiri, building),
			false
		);
		wizard.Start();

		// The panel closes right after the wizard starts, so it does not wait for the player's
		// answer.
		this.Hide();
	}
	
	//推しして回収したい数を算出
	private int GetRequiredMarbleToShortenTime()
	{
		var building = controller.PlayerBuildingData as PlayerShopBuilding;

		// Rounds the remaining time up to whole collections. Example: 5400 seconds / 3600 = 1.5,
		// which costs 2 marbles, and 0 seconds costs 0.
		int num = Mathf.CeilToInt( (float)((building.FullStockRemainTime / SEC_PER_ONE_COLLECT)));

		return num;
	}

	private bool FortuneTellingPanelCanBeActive()
	{
		var buildingId = this.controller.PlayerBuildingData.BuildingId;
		if (buildingId != 25) { return false; } // Not Dream Fortune Teller

		// The fortune-telling entry appears only when the player's heart count reaches the balance
		// setting's required amount.
		var playerHeart = (int)LSGameManager.GameContext.Player.Heart;
		var balance = LSGameManager.GameContext.BalanceSettings;
		var requiredHeart = balance.RequiredHeartForGacha;

		return playerHeart >= requiredHeart;
	}

	private void OnFortuneTellingPanelClick()
	{
		var panel = SE9UIManager.CreateWindow<LSFortuneTellingRoomPanel>(string.Empty, true);
		// The room window is opened with forceClose set to false before being shown.
		panel.forceClose = false;
		SE9UIManager.ShowWindow(panel, false, true);
	}
	
	/// <summary>
	/// Fills the building up to the next level's requirement, then switches the UI straight to the
	/// upgrade state. The progress label and bar are hidden after being updated, and the upgrade
	/// button appears unless the building is a warehouse or sleep building. It does nothing when
	/// there is no next level.
	/// </summary>
	public override void CheatLevelUp()
	{
		var building = controller.PlayerBuildingData as PlayerShopBuilding;
		var nextLevelData = building.NextLevelData;
		
		if (nextLevelData != null)
		{
			int remainingFills = Math.Max(0, nextLevelData.ExperienceOrFillCount - building.FillCount);

			building.FillCount += remainingFills;

			this.toLevelUpLabel.text = string.Format(Localization.instance.Get("SidePanel_LevelUpMadeKaisyu"), remainingFills.ToString());
			var fillCount = (float)building.FillCount;
			var maxCount = (float)nextLevelData.ExperienceOrFillCount;
			var progress = (fillCount / maxCount) * 100f;
			this.collectProgressBar.ExecuteUpdateWithAnimation(0, progress, 1.0f, true);
			
			this.toLevelUpLabel.cachedTransform.gameObject.SetActive(false);
			this.collectProgressBar.gameObject.SetActive(false);
			
			bool upgradeButtonActive = true;
			if (controller != null)
			{
				if (controller.PlayerBuildingData.IsWarehouseBuilding || controller.PlayerBuildingData.IsSleepBuilding)
				{
					upgradeButtonActive = false;
				}
			}
			this.upgradeButtonObject.gameObject.SetActive(upgradeButtonActive);
		}
	}
}
