/*
 * Right-side panel that shows only the name of the tapped object, with base.Show always given
 * null.
 */
using UnityEngine;
using TallaZaInterface;

public class LSPanelFriendBulding : LSRightPanelBase
{
	public override void Start()
	{
		type = PanelType.LSPanelFriendBuilding;
		
		id = LSPanelHelper.GetId(type);		
		LSPanelController.Instance.RegisterPanel(id, this);
		
		base.Start();
	}
	
	public override void Show(GameObject go = null)
	{	
		base.Show(null);

		// The name comes from the first component found on the object, checked in this order:
		// BuildingController, FloorController, WallpaperController, PinController. With none of
		// them, or a null object, the label keeps its previous text.
		if (go != null)
		{
			var buildingController = go.GetComponent<BuildingController>();
			if(buildingController != null)
			{
				nameLabel.text = buildingController.BuildingData.Name;
				return;
			}

			var floorController = go.GetComponent<FloorController>();
			if(floorController != null)
			{
				nameLabel.text = floorController.DecoBuildingData.Name;
				return;
			}

			var wallController = go.GetComponent<WallpaperController>();
			if(wallController != null)
			{
				nameLabel.text = wallController.PlayerBuildingData.Name;
				return;
			}

			var pinController = go.GetComponent<PinController>();
			if(pinController != null)
			{
				nameLabel.text = pinController.PlayerBuildingData.Name;
				return;
			}
		}
	}
}
