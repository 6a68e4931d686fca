/*
 * A pin panel for a building being constructed or upgraded. It shows a status title, a countdown
 * of the remaining time and the marble price to shorten it. Show subscribes to the controller's
 * wait-time changes and Hide unsubscribes, so the countdown is recomputed whenever the controller
 * reports a change. Once no time remains, the refresh hides the panel.
 */
using UnityEngine;
using TallaZaInterface;

public class LSPanelPinBuildTime : LSPanelPin
{
	public LSUILabel titleLabel;
	public SE9CountingLabel uiTimeToNext;
	public LSUILabel shortenTimeLabel;
	
	private bool IsConstructed
	{
		get 
		{
			return controller != null 
				&& controller.playerBuildingData != null 
				&& controller.playerBuildingData.IsConstructed;
		}
	}
	
	public override void Start()
	{
		// base.Start registers the panel under the Pin type first; type and id are then replaced
		// and registered again as PinBuildTime.
		base.Start();
		
		this.type = PanelType.PinBuildTime;
		this.id = LSPanelHelper.GetId(this.type);
		LSPanelController.Instance.RegisterPanel(this.id, this);
		
		uiTimeToNext.SetInterval(1);
	}
	
	public override void Show(GameObject go)
	{
		this.controller = go.GetComponent<PinController>();
		// Subscribed before base.Show; Hide removes this handler and stops the count.
		this.controller.OnWaitTimeChanged += UpdateTimeLabel;
		base.Show(go);
	}
	
	public override void Hide()
	{
		uiTimeToNext.StopCount();
		this.controller.OnWaitTimeChanged -= UpdateTimeLabel;
		base.Hide();
	}
	
	protected override void PanelSettings()
	{
		base.PanelSettings();
		
		if(this.controller != null) {
			// Any status other than these two leaves the title text unchanged.
			switch(this.controller.PlayerBuildingData.Status) 
			{
			case player_buildings_status.UnderUpgrading:
				titleLabel.text = Localization.instance.Get("Common_LevelUpTyu");
				break;
			case player_buildings_status.UnderConstructing:
				titleLabel.text = Localization.instance.Get("Common_Kensetutyu");
				break;
			}
			
			UpdateTimeLabel();
			
			int shortenMarbleNum = GetRequiredMarbleToShortenBuildTime();
			shortenTimeLabel.text = string.Format(Localization.instance.Get("Common_JikanTansyku"), shortenMarbleNum);
		}
	}
	
	/// <summary>
	/// Remaining time is wait time minus elapsed time, counted down to 0. For example, 600 minus
	/// 450 starts at 150. If nothing remains, the panel hides.
	/// </summary>
	protected virtual void UpdateTimeLabel()
	{
		uiTimeToNext.StopCount();
		uiTimeToNext.ValueToStop = 0;
		
		PlayerBuilding building = this.controller.PlayerBuildingData;
		
		int waitTime = building.GetWaitTime();
		
		int elapsed = building.GetElapsedConstructionTime();
		
		int remain = waitTime - elapsed;
		
		if(0 < remain) 
		{
			uiTimeToNext.Value = remain;
			uiTimeToNext.StartCount();
		} 
		else 
		{
			Hide();
		}
	}
	
	void OnShortenTimeButtonClicked(GameObject button)
	{
		// An already constructed building dismisses the current panel without charging anything.
		if (IsConstructed) {
			LSPanelController.Instance.DismissCurrent();
			return;
		}
		
		int shortenMarbleNum = GetRequiredMarbleToShortenBuildTime();
		if(shortenMarbleNum <= 0) 
		{
			return;
		}
		
		PlayerBuilding building = this.controller.PlayerBuildingData;
		
		TallaZa.Data.GameContext gameContext = LSGameManager.GameContext;
		
		var wizard
			= new LSMarbleConsumptionWizard(
				Localization.instance.Get("Common_Confirmation"),
				string.Format(
					Localization.instance.Get("Common_WoTukaukedoiiKana"),
					"[MARBLE]",
					shortenMarbleNum),
				new LSMarbleBuildTimeShorteningAction(gameContext, shortenMarbleNum, building)
			);
		
		// After the marbles are spent, the status bar and countdown are redrawn, and the countdown
		// hides the panel if no time remains.
		wizard.OnMarbleConsumed += _ => {
			controller.UpdateUnderConstructionStatusBar();
			UpdateTimeLabel();
		};
		
		wizard.Start();
	}
	
	private int GetRequiredMarbleToShortenBuildTime()
	{
		int remainingSec = controller.PlayerBuildingData.GetRemainConstructionTime();
		int secPerMarble = LSGameManager.GameContext.BalanceSettings.TimeShotenedByAMarble;
		// The division rounds up, so a partial interval costs a whole marble: 125 seconds at 60
		// per marble gives 3. With 0 seconds left the price is 0, and the click handler returns
		// without doing anything.
		int requiredMarble = Mathf.CeilToInt((float)remainingSec / secPerMarble);
		return requiredMarble;
	}
}
