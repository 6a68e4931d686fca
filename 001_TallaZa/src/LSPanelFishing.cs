/*
 * Right-side panel for the fishing building, driven by the FishGameManager singleton. Show
 * subscribes to the manager's StatusChanged event and to the shorten button, and Hide removes
 * both. UpdatePanel hides the time area when fishing is available or there is no fish data.
 * Otherwise it shows the marble cost and a per-second countdown taken from the manager's
 * TimeToNext. Spending marbles starts a fishing game at once.
 */
using UnityEngine;

public class LSPanelFishing : LSRightPanelBase
{
    [SerializeField]
    GameObject uiTimeArea;

    [SerializeField]
    LSUILabel uiTimeToNext;

    [SerializeField]
    GameObject uiShortenTimeButton;

    [SerializeField]
    LSUILabel uiShortenTimeLabel;

    PlayerBuilding keseranPasaranBottle;

    FishGameManager fishGameManager;

    #region MonoBehaviour lifecycle

    public override void Start()
    {
        base.Start();

        type = PanelType.FishingPanel;
        id = LSPanelHelper.GetId(type);
        LSPanelController.Instance.RegisterPanel(id, this);
        uiPanelAlpha = GetComponent<UIPanelAlpha>();
        uiPanelAlpha.alpha = 0f;
    }

    #endregion

    #region Panel Common Methods

    public override void Show(GameObject go = null)
    {
        base.Show(go);
        // The manager is cached here so that Hide unsubscribes from the same instance.
        fishGameManager = FishGameManager.Instance;

        UpdatePanel();
        fishGameManager.StatusChanged += OnGameStatusChanged;
        UIEventListener.Get(uiShortenTimeButton).onClick += OnShortenTimeButtonClicked;
    }

    public override void Hide()
    {
        CancelUpdateTimeFieldInvoke();
        fishGameManager.StatusChanged -= OnGameStatusChanged;
        UIEventListener.Get(uiShortenTimeButton).onClick -= OnShortenTimeButtonClicked;

        base.Hide();
    }

    protected override void PanelSettings()
    {
        base.PanelSettings();
    }

    #endregion

    void OnGameStatusChanged(FishGameManager fishGameManager)
    {
        UpdatePanel();
    }

    void OnShortenTimeButtonClicked(GameObject button)
    {
        // The cost is the MarbleToShortenRecoveryTime of the building's current level data.
        int requiredMarbleCount = controller.PlayerBuildingData.NowLevelData.MarbleToShortenRecoveryTime.Value;

        var context = LSGameManager.GameContext;

        var wizard = new LSMarbleConsumptionWizard(
            Localization.instance.Get("Common_Confirmation"),
            string.Format(Localization.instance.Get("Common_WoTukaukedoiiKana"), "[MARBLE]", requiredMarbleCount),
            new LSMarbleFishingAction(context, requiredMarbleCount));
        // After the marbles are consumed, a game starts immediately instead of a timer being
        // recomputed.
        wizard.OnMarbleConsumed += (_) =>
        {
            fishGameManager.StartGame();
        };
        wizard.Start();
    }

    void UpdatePanel()
    {
        // The area is hidden by moving it to y 1000, and the countdown stops while fishing is
        // possible or no fish data exists.
        if (fishGameManager.CanFishing || fishGameManager.NoFishData)
        {
            uiTimeArea.transform.localPosition = new Vector3(0, 1000, 0);
            CancelUpdateTimeFieldInvoke();
        }
        else if(!fishGameManager.CanFishing)
        {
            uiTimeArea.transform.localPosition = new Vector3(0, -290, 0);
            int requiredMarbleCount = controller.PlayerBuildingData.NowLevelData.MarbleToShortenRecoveryTime.Value;
            uiShortenTimeLabel.text = string.Format(Localization.instance.Get("Common_JikanTansyku"), requiredMarbleCount);
            SetUpdateTimeFieldInvoke();
        }
    }

    void UpdateTimeField()
    {
        // The countdown only displays TimeToNext. Hiding the area when time runs out depends on
        // StatusChanged calling UpdatePanel.
        var timeSpan = fishGameManager.TimeToNext;
        uiTimeToNext.text = string.Format("{0:00}:{1:00}:{2:00}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
    }

    void SetUpdateTimeFieldInvoke()
    {
        // Cancel first so only one repeating invoke runs. It fires immediately, then every second.
        CancelUpdateTimeFieldInvoke();
        InvokeRepeating("UpdateTimeField", 0.0f, 1.0f);
    }

    void CancelUpdateTimeFieldInvoke()
    {
        CancelInvoke("UpdateTimeField");
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // On resume the panel is redrawn, because time has passed while paused.
        if (IsShown && !pauseStatus)
        {
            UpdatePanel();
        }
    }
}
