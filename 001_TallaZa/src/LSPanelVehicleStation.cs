/*
 * Side panel for a vehicle station building: it shows a countdown to the next vehicle and a button
 * that spends marbles to shorten the wait. Show binds the panel to the VehicleStation on the given
 * object and subscribes to its StateChanged event and to the button. Hide removes both. Every
 * refresh goes through SetTimeBox, which runs on show, on station state changes, when the fade-in
 * ends and when the app resumes.
 */
using UnityEngine;

public class LSPanelVehicleStation : LSRightPanelBase {
    [SerializeField]
    private UIPanelAlpha uiTimeBox;

    [SerializeField]
    private SE9CountingLabel uiTimeToNext;

    [SerializeField]
    private GameObject uiShortenTimeButton;

    [SerializeField]
    private LSUILabel titleLabelToShowTimeOfNextVehicle;
    [SerializeField]
    private LSUILabel uiShortenTimeLabel;

    private VehicleStation vehicleStation;

    /// <summary>
    /// The countdown label ticks once per second. Registering under the type's id lets
    /// LSPanelController find this panel.
    /// </summary>
    public override void Start() {
        type = PanelType.VehicleStationPanel;
        id = LSPanelHelper.GetId(type);
        LSPanelController.Instance.RegisterPanel(id, this);
        uiTimeToNext.SetInterval(1.0f);
        base.Start();
    }

    public override void Show(GameObject go) {
        // The station must be assigned before base.Show, because base.Show calls PanelSettings,
        // which reads it for the labels.
        vehicleStation = go.GetComponent<VehicleStation>();
        if (vehicleStation == null) {
            SE9Logger.LogError("received gameobject must have VehicleStation component.");
            return;
        }
        vehicleStation.StateChanged += OnVehicleStationStateChanged;
        UIEventListener.Get(uiShortenTimeButton).onClick += OnShortenTimeButtonClicked;

        base.Show(go);
        UpdateUI();
    }

    protected override void PanelSettings() {
        base.PanelSettings();

        string vehicleName = GetVehicleName();
		titleLabelToShowTimeOfNextVehicle.text = string.Format(Localization.instance.Get("SidePanel_TugiMade"), vehicleName);
        uiShortenTimeLabel.text = string.Format(Localization.instance.Get("Common_JikanTansyku"), vehicleStation.NumMarbleToShortenRecoveryTime);
    }

    protected override void DisplaySettings(UIPanelAlpha uiPanelAlpha) {
        base.DisplaySettings(uiPanelAlpha);
        SetTimeBox();
    }

    private string GetVehicleName() {
        return vehicleStation.VehicleName;
    }

    private void OnVehicleStationStateChanged(VehicleStation vehicleStation) {
        UpdateUI();
    }

    private void UpdateUI() {
        SetTimeBox();
    }

    private void SetTimeBox() {
        if (vehicleStation == null) {
            return;
        }
        // The countdown is hidden while a vehicle can be called or the building is a warehouse
        // building; otherwise it counts down from the remaining time.
        if (vehicleStation.IsCallable || controller.PlayerBuildingData.IsWarehouseBuilding) {
            uiTimeBox.alpha = 0.0f;
            uiTimeToNext.StopCount();
            uiTimeBox.gameObject.SetActive(false);
        } else {
            uiTimeBox.gameObject.SetActive(true);
            uiTimeBox.alpha = 1.0f;
            var timeToNext = vehicleStation.TimeToNext;
            // Seconds are rounded to the nearest whole number, e.g. 90.6 s shows as 91.
            uiTimeToNext.Value = Mathf.RoundToInt((float)timeToNext.TotalSeconds);
            uiTimeToNext.StartCount();
        }
    }

    public override void Hide() {
        if (vehicleStation != null) {
            uiTimeToNext.StopCount();
            vehicleStation.StateChanged -= OnVehicleStationStateChanged;
            UIEventListener.Get(uiShortenTimeButton).onClick -= OnShortenTimeButtonClicked;
            uiTimeBox.alpha = 1.0f; // reset
        }
        base.Hide();
    }

    private void OnShortenTimeButtonClicked(GameObject button) {
        var building = controller.PlayerBuildingData;
        var numMarble = vehicleStation.NumMarbleToShortenRecoveryTime;
        var ctx = LSGameManager.GameContext;
        var wizard = new LSMarbleConsumptionWizard(
            title: Localization.instance.Get("Common_Confirmation"),
            detailFormat: string.Format(Localization.instance.Get("WorkShop_TukaukedoIi"), "[MARBLE]", numMarble),
            action: new LSMarbleRecoveryTimeShorteningAction(ctx, numMarble, building)
            );
        // Calling is enabled only when the wizard reports that marbles were consumed.
        wizard.OnMarbleConsumed += (w) => {
                vehicleStation.EnableCalling();
            };
        wizard.Start();
    }

    private void OnApplicationPause(bool pauseStatus) {
        // On resume while shown, the countdown is rebuilt from the station's current TimeToNext.
        if (IsShown && !pauseStatus) {
            UpdateUI();
        }
    }
}
