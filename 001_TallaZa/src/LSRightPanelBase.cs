/*
 * Shared base for building side panels. Show binds the panel to the BuildingController of the
 * given object, fills labels through the virtual PanelSettings and shows the panel. Once the
 * fade-in reaches full alpha, the virtual DisplaySettings runs so subclasses can set up buttons.
 * Hide removes the utility-button hook, clears the warehouse icon and tells the controller. The
 * subclasses here register themselves with LSPanelController before calling base.Start.
 */
using UnityEngine;

/// <summary>
/// パネルは右からニョキっと出てくるので、RightPanelBase
/// LSPanelBaseだとややこしいので、RightPanelBase
/// </summary>
public class LSRightPanelBase : LSPanel
{
    protected const string ON_LEVEL_STAR_SPRITE = "icon_star";
    protected const string OFF_LEVEL_STAR_SPRITE = "star_off";
    /// <summary>
    /// Kept after Hide, and reused when Show is called with a null object.
    /// </summary>
    protected BuildingController controller;

    public BuildingController Controller {
        get { return controller; }
    }

    public LSUILabel nameLabel;

    public GameObject utilityButton;

    public override void Start ()
	{
		uiPanelAlpha = GetComponent<UIPanelAlpha>();
        // Fires after each alpha update. DisplaySettings runs only when the panel is essentially
        // fully visible, above 0.99.
        uiPanelAlpha.OnFinishUpdateAlpha = (UIPanelAlpha uiPanelAlpha) => {
            if (uiPanelAlpha.alpha > 0.99f) {
                DisplaySettings(uiPanelAlpha);
            }
        };
		// The panel starts hidden at alpha 0, applied at once rather than faded.
		HideWithDelay();
		uiPanelAlpha.UpdateImmediately();
		GetComponent<UIPanel>().Refresh();
	}

	protected void HideWithDelay()
	{
        uiPanelAlpha.alpha = 0f;
	}

	public override void Show (GameObject go = null)
	{
		if (go != null) {
			controller = go.GetComponent<BuildingController>();
		}

		if (controller != null) {
            PlayerBuilding data = controller.PlayerBuildingData;
            // A building busy generating an item gets the GenerateItemTime panel instead. That
            // panel itself is exempt, so it doesn't hand off to itself.
            if (type != PanelType.GenerateItemTime && data.IsGeneratingItem()) {
                Hide();
                var panel = LSPanelController.Instance.GetPanelWithId(LSPanelHelper.GetId(PanelType.GenerateItemTime));
                panel.Show(go);
                return;
            }
        }

        if (utilityButton != null) {
            UIEventListener.Get (utilityButton).onClick += OnUtilityClick;
        }

        // Labels are filled before the panel becomes visible.
        PanelSettings();
        base.Show();

        if (LSGameManager.CurrentScene == scenes_id.Warehouse) {
            LSScrollManager.Instance.MoveCameraInFrontOf(go.transform);
            controller.UpdatePutWarehouseIcon(true);
        }

        uiPanelAlpha.UpdateImmediately();
        GetComponent<UIPanel>().Refresh();

        if (controller != null) {
            controller.OnSidePanelShow();
        }
	}

	public override void Hide ()
	{
        if (utilityButton != null) {
            UIEventListener.Get (utilityButton).onClick -= OnUtilityClick;
        }

        if (LSGameManager.CurrentScene == scenes_id.Warehouse) {
            controller.UpdatePutWarehouseIcon(false);
        }

        base.Hide();

        if (controller != null) {
            controller.OnSidePanelHide();
        }
	}

	protected virtual void PanelSettings()
	{
		if (nameLabel != null && controller != null) {
            nameLabel.text = controller.PlayerBuildingData.Name;
		}
	}

	protected virtual void DisplaySettings (UIPanelAlpha uiPanelAlpha)
	{
	}

	protected void OnUtilityClick (GameObject sender)
	{
        var lsPanelController = LSPanelController.Instance;
        // The flag is set before the utility panel is shown for this panel's building.
        lsPanelController.IsBuildingUtilityPanelEnabled = true;
        string panelId = LSPanelHelper.GetId(PanelType.LSPanelBuildingUtility);
        var panel = lsPanelController.GetPanelWithId(panelId);
        panel.Show(controller.gameObject);
	}

    /// <summary>
    /// Opens the upgrade dialog for the same building, then hides this panel; LevelChangeClick does
    /// the same with the level-change dialog.
    /// </summary>
    protected virtual void UpgradeClick(GameObject sender) {
        LSBuildingUpgradeDialog dialog = SE9UIManager.CreateWindow<LSBuildingUpgradeDialog>();
        dialog.DialogSettings(controller);
        SE9UIManager.ShowWindow(dialog, false, true);

        Hide();
    }

	protected virtual void LevelChangeClick(GameObject sender) {
		LSBuildingLevelChangeDialog dialog = SE9UIManager.CreateWindow<LSBuildingLevelChangeDialog>();
		dialog.DialogSettings (controller);
		SE9UIManager.ShowWindow(dialog, false, true);

		Hide();
	}

    public virtual void CheatLevelUp() { }
}
