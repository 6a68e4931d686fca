/*
 * Right-side panel for a building with a collect timer, driven by the CollectController on the
 * selected building's object. Show looks up that controller, draws the panel, and hooks the status
 * callback and the shorten button. Hide undoes those steps. UpdatePanel either hides the time area
 * or shows it with a per-second countdown started by InvokeRepeating. When the countdown reaches
 * zero, the panel refreshes itself and resets the controller's timer.
 */
using UnityEngine;

public class LSPanelCollect : LSRightPanelBase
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

    CollectController collectController;

    #region MonoBehaviour lifecycle

    /// <summary>
    /// Registers under the id derived from its panel type and starts fully transparent until shown.
    /// </summary>
    public override void Start()
    {
        base.Start();

        type = PanelType.Collect;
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
        collectController = controller.gameObject.GetComponent<CollectController>();

        UpdatePanel();
        // Assigned with = rather than +=, so this replaces any existing handler. Hide sets it back
        // to null.
        collectController.OnStatusChanged = OnStatusChanged;
        // The += here and the -= in Hide keep exactly one click subscription, as long as Show and
        // Hide alternate.
        UIEventListener.Get(uiShortenTimeButton).onClick += OnShortenTimeButtonClicked;
    }

    public override void Hide()
    {
        CancelUpdateTimeFieldInvoke();
        collectController.OnStatusChanged = null;
        UIEventListener.Get(uiShortenTimeButton).onClick -= OnShortenTimeButtonClicked;

        base.Hide();
    }

    protected override void PanelSettings()
    {
        base.PanelSettings();
    }

    #endregion

    void OnStatusChanged(CollectController collectController)
    {
        UpdatePanel();
    }

    void OnShortenTimeButtonClicked(GameObject button)
    {
        var playerBuilding = controller.PlayerBuildingData;
        // The marble cost comes from the factory data. The same value is shown on the shorten
        // label in UpdatePanel.
        int requiredMarbleCount = collectController.FactoryData.RequiredMarblesToShorten;

        var context = LSGameManager.GameContext;

        var wizard = new LSMarbleConsumptionWizard(
            Localization.instance.Get("Common_Confirmation"),
            string.Format(Localization.instance.Get("Common_WoTukaukedoiiKana"), "[MARBLE]", requiredMarbleCount),
            new LSMarbleRecoveryTimeShorteningAction(context, requiredMarbleCount, playerBuilding));
        // After the marbles are spent, the controller's timer and condition are recomputed.
        wizard.OnMarbleConsumed += (_) =>
        {
            collectController.SetTimerAndUpdateCondition();
        };
        wizard.Start();
    }

    void UpdatePanel()
    {
        // The time area is hidden by moving it to y 1000 rather than deactivating it. This happens
        // when the next collect time has passed or the building is a warehouse, and the countdown
        // is stopped in that case.
        if (collectController.NextCanCollectTime < LSDateTime.JapanNow || controller.PlayerBuildingData.IsWarehouseBuilding)
        {
            uiTimeArea.transform.localPosition = new Vector3(0, 1000, 0);
            CancelUpdateTimeFieldInvoke();
            return;
        }

        // y -290 is the visible position of the time area.
        uiTimeArea.transform.localPosition = new Vector3(0, -290, 0);
        int requiredMarbleCount = collectController.FactoryData.RequiredMarblesToShorten;
        uiShortenTimeLabel.text = string.Format(Localization.instance.Get("Common_JikanTansyku"), requiredMarbleCount);
        SetUpdateTimeFieldInvoke();
    }

    void UpdateTimeField()
    {
        // Example: 1 h 2 min 5 s remaining shows as "01:02:05". Hours is the hours component only,
        // so whole days do not appear.
        var timeSpan = collectController.NextCanCollectTime - LSDateTime.JapanNow;
        if (timeSpan.TotalSeconds > 0.0f)
        {
            uiTimeToNext.text = string.Format("{0:00}:{1:00}:{2:00}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
        }
        else
        {
            // Once the time has run out, UpdatePanel takes the hidden branch and cancels the
            // repeating invoke, and then the controller's timer is reset.
            UpdatePanel();
            collectController.SetTimerAndUpdateCondition();
        }
    }

    void SetUpdateTimeFieldInvoke()
    {
        // Cancelling first means repeated UpdatePanel calls never stack two repeating invokes. The
        // new one fires immediately and then every second.
        CancelUpdateTimeFieldInvoke();
        InvokeRepeating("UpdateTimeField", 0.0f, 1.0f);
    }

    void CancelUpdateTimeFieldInvoke()
    {
        CancelInvoke("UpdateTimeField");
    }

    /// <summary>
    /// On resume the panel is redrawn, because time has passed while the app was paused.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (IsShown && !pauseStatus)
        {
            UpdatePanel();
        }
    }
}
