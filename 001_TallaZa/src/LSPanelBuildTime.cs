/*
 * Countdown panel for a building under construction, upgrade or level change, with a price in
 * marbles to finish early. Show binds the panel to the tapped BuildingController and listens for
 * wait-time changes. Hide stops the countdown and unsubscribes. UpdateTimeLabel restarts the
 * one-second counter from the building's remaining seconds and hides the panel once none are left.
 * The marble price is the remaining seconds divided by the seconds one marble saves, rounded up.
 */
using UnityEngine;
using TallaZaInterface;
using TallaZa.Data;

public class LSPanelBuildTime : LSRightPanelBase
{
	public LSUILabel titleLabel;
	public SE9CountingLabel uiTimeToNext;
	public LSUILabel shortenTimeLabel;
	
	private bool IsConstructed
	{
		get {
			// False when no controller or building data is bound yet, not only when construction
			// is unfinished.
			return controller != null && controller.PlayerBuildingData != null && controller.PlayerBuildingData.IsConstructed;
		}
	}
	
	public override void Start()
	{
		base.Start();
		type = PanelType.BuildTime;
		id = LSPanelHelper.GetId(type);
		LSPanelController.Instance.RegisterPanel(id, this);
		
		uiTimeToNext .SetInterval (1f);
	}
	
	public override void Show(GameObject go)
	{
		// The controller is taken and the handler subscribed before base.Show runs; Hide undoes
		// both, in reverse order.
		controller = go.GetComponent<BuildingController>();
		controller.OnWaitTimeChanged += UpdateTimeLabel;
		base.Show(go);
	}
	
	public override void Hide()
	{
		uiTimeToNext.StopCount ();
		controller.OnWaitTimeChanged -= UpdateTimeLabel;
		base.Hide();
	}
	
	protected override void PanelSettings()
	{
		base.PanelSettings();
		
		if (controller != null)
		{
			switch (controller.PlayerBuildingData.Status) {
			case player_buildings_status.UnderUpgrading:
				titleLabel.text = Localization.instance.Get("Common_LevelUpTyu");
				break;
				
			case player_buildings_status.UnderConstructing:
				titleLabel.text = Localization.instance.Get("Common_Kensetutyu");
				break;
				
			case player_buildings_status.UnderLevelChanging:
				titleLabel.text = Localization.instance.Get("SidePanel_LevelChanging");
				break;
			}
			
			UpdateTimeLabel ();
			
			int priceShorten = GetRequiredMarbleToShortenBuildTime ();
			shortenTimeLabel.text = string.Format (Localization.instance.Get ("Common_JikanTansyku"), priceShorten);
		}
	}
	
	protected virtual void UpdateTimeLabel()
	{
		uiTimeToNext .StopCount ();
		// The counter is stopped and its end value set to zero before a new start value is given,
		// so each call restarts cleanly from the fresh remaining time.
		uiTimeToNext .ValueToStop = 0;
		
		PlayerBuilding playerBldg = controller.PlayerBuildingData;
		
		int totalWaitTime = playerBldg.GetWaitTime ();
		int elapsedSeconds = playerBldg.GetElapsedConstructionTime();
		int remainSeconds = totalWaitTime - elapsedSeconds;
		
		if (0 < remainSeconds) {
			uiTimeToNext .Value = remainSeconds;
			uiTimeToNext .StartCount ();
		} else {
			this.Hide();
		}
	}
	
	private void OnShortenTimeButtonClicked(GameObject button)
	{
		// If the building has finished in the meantime, the panel is dismissed instead of charging
		// marbles.
		if (IsConstructed) {
			LSPanelController.Instance.DismissCurrent();
			return;
		}
		
		int marblePriceToShorten = GetRequiredMarbleToShortenBuildTime ();
		if (marblePriceToShorten <= 0) return;

		PlayerBuilding playerBldg = controller.PlayerBuildingData;
		GameContext context = LSGameManager.GameContext;

		LSMarbleConsumptionWizard wizard = new LSMarbleConsumptionWizard(
			Localization.instance.Get ("Common_Confirmation"), 
			string.Format (Localization.instance.Get ("Common_WoTukaukedoiiKana"), "[MARBLE]", marblePriceToShorten), 
			new LSMarbleBuildTimeShorteningAction (context, marblePriceToShorten, playerBldg)
		);

		wizard.OnMarbleConsumed += (_) => {
			this.controller.UpdateUnderConstructionStatusBar();
			this .UpdateTimeLabel();
		};
		wizard.Start();
	}
	
	int GetRequiredMarbleToShortenBuildTime()
	{
		int remainSeconds = this.controller.PlayerBuildingData.GetRemainConstructionTime();
		int shortenedTimeByMarble = LSGameManager.GameContext.BalanceSettings.TimeShotenedByAMarble;
		// Example: 125 seconds left at 60 seconds per marble gives 125 / 60 ≈ 2.08, rounded up to
		// 3. Zero seconds left gives 0, which the click handler treats as nothing to buy.
		int requiredMarbleNum = Mathf.CeilToInt((float)remainSeconds / shortenedTimeByMarble);
		return requiredMarbleNum;
	}
}
