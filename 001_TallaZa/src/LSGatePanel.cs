/*
 * Side panel for a door building. It shows the bonus percent of the door's current level, picks a
 * button label and a location animation from the building id, and on tap switches to the scene
 * behind that door. Start registers the panel with LSPanelController under the id for
 * PanelType.LSGatePanel and hooks the button. PanelSettings and DisplaySettings then read
 * controller.PlayerBuildingData. FuncButton_Click maps the same building ids to scenes, and the
 * three loft doors share one target.
 */
using UnityEngine;
using TallaZaInterface;

public class LSGatePanel : LSRightPanelBase
{
	public SsAnimation loftAnimation;
	public SsAnimation craftAnimation;
	public SsAnimation forestAnimation;
	public SsAnimation sweetAnimation;
	public SsAnimation warehouseAnimation;
	public SsSprite locationSsSprite;

	private LSUILabel funcButtonLabel;
	private LSUILabel bonusValueLabel;
	[SerializeField] GameObject funcButton;


	public override void Start()
	{
		base.Start();
		type = PanelType.LSGatePanel;

		id = LSPanelHelper.GetId(type);
		LSPanelController.Instance.RegisterPanel(id, this);

		CasheComponent();
		UIEventListener.Get(funcButton).onClick+= FuncButton_Click;
	}

	/// <summary>
	/// Finds the labels by child path, so the prefab must keep children named Button/Label and
	/// PercentLabel.
	/// </summary>
	private void CasheComponent()
	{
		funcButtonLabel = transform.Find("Button/Label").GetComponent<LSUILabel>();
		bonusValueLabel = transform.Find ("PercentLabel").GetComponent<LSUILabel>();
	}

	public override void Show(GameObject go)
	{
		base.Show(go);
	}

	public override void Hide()
	{
		base.Hide();
	}

	protected override void PanelSettings()
	{
		base.PanelSettings();

		if (controller == null) { return; }

		var buildingData = controller.PlayerBuildingData.NowLevelData;

		int bonusValue = buildingData.BonusPercent;
		// Full-width plus and percent signs wrap the number, so a BonusPercent of 15 shows as
		// ＋15％.
		bonusValueLabel.text = string.Format("＋{0}％", bonusValue);
	}

	protected override void DisplaySettings(UIPanelAlpha uiPanelAlpha)
	{
		base.DisplaySettings(uiPanelAlpha);

		if (controller == null) { return; }

		bool isOpen = false;

		// An id that is not listed leaves isOpen false, which hides the button while the sprite
		// keeps whatever animation it was last given.
		switch ((buildings_id)controller.PlayerBuildingData.BuildingId) 
		{
			case buildings_id.ForestDoor:
				funcButtonLabel.text = Localization.instance.Get("Gate_Forest");
				locationSsSprite.Animation = forestAnimation;
				isOpen = true;
				break;

			case buildings_id.CraftDoor:
				funcButtonLabel.text = Localization.instance.Get("Gate_Craft");
				locationSsSprite.Animation = craftAnimation;
				isOpen = true;
				break;

			case buildings_id.SweetsDoor:
				funcButtonLabel.text = Localization.instance.Get("Gate_Sweets");
				locationSsSprite.Animation = sweetAnimation;
				isOpen = true;
				break;

			case buildings_id.LoftDoorInForest:
			case buildings_id.LoftDoorInCraft:
			case buildings_id.LoftDoorInSweets:
				funcButtonLabel.text = Localization.instance.Get("Gate_Yaneura");
				locationSsSprite.Animation = loftAnimation;
				isOpen = true;
				break;

			case buildings_id.WarehouseDoor:
				funcButtonLabel.text = Localization.instance.Get("Gate_Warehouse");
				locationSsSprite.Animation = warehouseAnimation;
				isOpen = true;
				break;
		}

		funcButton.SetActive(isOpen);

		// Resetting before Play restarts the chosen animation from its beginning instead of
		// carrying over the playback state of the previous one.
		locationSsSprite.ResetAnimationStatus();
		locationSsSprite.Play();
	}           

	/// <summary>
	/// Must list the same ids as DisplaySettings; a tap on any other building does nothing.
	/// </summary>
	protected void FuncButton_Click(GameObject sender)
	{
		var buildingId = (buildings_id)controller.PlayerBuildingData.BuildingId;
		
		switch (buildingId)
		{
		case buildings_id.ForestDoor:
			LSGameManager.Instance.SwitchScene(scenes_id.Forest);
			break;
			
		case buildings_id.CraftDoor:
			LSGameManager.Instance.SwitchScene(scenes_id.Craft);
			break;
			
		case buildings_id.SweetsDoor:
			LSGameManager.Instance.SwitchScene(scenes_id.Sweets);
			break;
			
		case buildings_id.LoftDoorInForest:
		case buildings_id.LoftDoorInCraft:
		case buildings_id.LoftDoorInSweets:
			LSGameManager.Instance.SwitchScene(scenes_id.Loft);
			break;
			
		case buildings_id.WarehouseDoor:
			LSGameManager.Instance.SwitchScene(scenes_id.Warehouse);
			break;
		}
	}
}
