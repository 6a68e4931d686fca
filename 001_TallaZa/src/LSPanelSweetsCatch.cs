/*
 * Side panel for the sweets-catch building, with three states. During a game session everything is
 * hidden. When a game can start, only the start button shows. Otherwise the panel shows a
 * countdown to the next game plus a button that pays marbles to shorten the wait. PanelSettings
 * finds the game controller in the scene and wires the button and status handlers, Hide removes
 * them, and UpdatePanel decides the state each time the display or game status changes.
 */
using UnityEngine;

public class LSPanelSweetsCatch : LSRightPanelBase
{
	public SE9CountingLabel uiTimeToNext;
	public GameObject uiStartGameButton;
	public GameObject uiShortenTimeButton;
	public LSUILabel uiShortenTimeLabel;
	public GameObject uiActionArea;
	public GameObject uiTimeArea;

	private PlayerBuilding playerBuilding;
	private SweetsCatchGameController sweetsCatchGameController;

	public override void Start()
	{
		// Unlike some sibling panels, base.Start runs before this panel's type and id are set.
		base.Start();
		
		this.type = PanelType.SweetsCatchPanel;
		this.id = LSPanelHelper.GetId(this.type);
		LSPanelController.Instance.RegisterPanel(id, this);
	}
	
	public override void Show(GameObject go = null)
	{
		base.Show(go);
	}

	protected override void PanelSettings()
	{
		base.PanelSettings();
		this.playerBuilding = controller.PlayerBuildingData;
		// Searches the scene for the game controller on each panel setup; the start button does
		// nothing if none is found.
		this.sweetsCatchGameController = FindObjectOfType<SweetsCatchGameController>();

		if (this.sweetsCatchGameController != null)
		{
			this.sweetsCatchGameController.StatusChanged += OnGameStatusChanged;
		}

		// These handlers are added on every setup and removed in Hide, so each Show and Hide pair
		// leaves one subscription.
		UIEventListener.Get(this.uiShortenTimeButton).onClick += this.OnShortenTimeButtonClicked;
		UIEventListener.Get(this.uiStartGameButton).onClick += this.OnStartGameButtonClicked;
	}

	protected override void DisplaySettings(UIPanelAlpha uiPanelAlpha)
	{
		base.DisplaySettings(uiPanelAlpha);

		this.UpdatePanel();
	}

	public override void Hide()
	{
		if (this.sweetsCatchGameController != null)
		{
			this.sweetsCatchGameController.StatusChanged -= OnGameStatusChanged;
		}

		UIEventListener.Get(this.uiShortenTimeButton).onClick -= this.OnShortenTimeButtonClicked;
		UIEventListener.Get(this.uiStartGameButton).onClick -= this.OnStartGameButtonClicked;
		this.uiTimeToNext.StopCount();

		base.Hide();
	}

	private void OnGameStatusChanged(SweetsCatchGameController game)
	{
		this.UpdatePanel();
	}

	private void OnShortenTimeButtonClicked(GameObject button)
	{
		var nowLevelData = this.playerBuilding.NowLevelData;
		// Levels without a configured cost fall back to one marble.
		int requiredMarbles = nowLevelData.MarbleToShortenRecoveryTime ?? 1;

		var gameContext = LSGameManager.GameContext;
		var action = new LSMarbleRecoveryTimeShorteningAction(gameContext, requiredMarbles, this.playerBuilding);
		var wizard = new LSMarbleConsumptionWizard(
			Localization.instance.Get("Common_Confirmation"),
			string.Format(Localization.instance.Get("Common_WoTukaukedoiiKana"),
				"[MARBLE]", requiredMarbles),
			action
		);
		// Once the marbles are spent, the start dialog opens for the controller's configured sweet
		// item.
		wizard.OnMarbleConsumed +=
			_ => LSSweetsCatchStartDialog.Open(this.sweetsCatchGameController.settings.SweetItem);
		wizard.Start();
	}

	private void OnStartGameButtonClicked(GameObject button)
	{
		if (this.sweetsCatchGameController == null)
		{
			return;
		}

		// Closes this panel first so the start dialog is not stacked over it.
		LSPanelController.Instance.DismissCurrent();
		
		LSSweetsCatchStartDialog.Open(this.sweetsCatchGameController.settings.SweetItem);
	}

	private void UpdatePanel()
	{
		// A running session hides the whole panel content and stops the countdown.
		if (SweetsCatchGameController.InSession)
		{
			this.uiActionArea.SetActive(false);
			this.uiTimeArea.SetActive(false);
			this.uiStartGameButton.SetActive(false);
			this.uiTimeToNext.StopCount();
			return;
		}
		if (this.sweetsCatchGameController.CanStartGame())
		{
			this.uiActionArea.SetActive(true);
			this.uiTimeArea.SetActive(false);
			this.uiStartGameButton.SetActive(true);
			this.uiTimeToNext.StopCount();
			return;
		}
		this.uiActionArea.SetActive(true);
		this.uiTimeArea.SetActive(true);
		this.uiStartGameButton.SetActive(false);

		var nowLevelData = this.playerBuilding.NowLevelData;
		int requiredMarbles = nowLevelData.MarbleToShortenRecoveryTime ?? 1;
		this.uiShortenTimeLabel.text = string.Format(Localization.instance.Get("Common_JikanTansyku"),
			requiredMarbles);

		// The remaining wait drives both the visible countdown and a delayed call by name that
		// re-runs UpdatePanel when the wait ends. The whole seconds go to the label, while the
		// delay keeps the fractional part.
		float remainTimeInSec = (float)this.sweetsCatchGameController.TimeToNextGame.TotalSeconds;
		this.uiTimeToNext.Value = (int)remainTimeInSec;
		this.uiTimeToNext.StartCount();
		this.Invoke("UpdatePanel", remainTimeInSec);
	}
}
