/*
 * Specializes the range selection for the building lane. It sizes the background sprites to the
 * horizontal span of the selected sections and also to the height of the tallest selected
 * building's sprite, and stores that height in Height. It opens the building panels when selection
 * or insert mode starts, and refreshes building icons when an insert ends. A committed insert also
 * rebuilds the combo map through the ComboManager instance captured in OnAwake.
 */
using UnityEngine;
using TallaZa;
using TallaZa.BuildingManagerMode;

public class BuildingRangeSelectionController : BuildingRangeSelectionControllerBase {
	/// <summary>
	/// Height returned when a building's sprite mesh cannot be measured, so the background still
	/// reaches over that building.
	/// </summary>
	const float INVISIBLE_BUILDING_HEIGHT = 500f;

	ComboManager comboManager;

#region Unity lifecycle

	protected override void OnAwake() {
		comboManager = ComboManager.Instance;
	}

#endregion

#region implementation of BuildingRangeSelectionControllerBase

	public override BuildingLaneType LaneType {
		get { return BuildingLaneType.Building; }
	}

	public float Height {
		get; private set;
	}

	/// <summary>
	/// Width follows the base rule, and the y scale is also set to the tallest building. Example:
	/// sections 3 to 7 give (7 - 3) * SECTION_WIDTH + backgroundExtraWidth.
	/// </summary>
	protected override void FitTransformToSelections() {
		float newWidth, left, right;
		if(selections.Count == 0) {
			// A size ZERO of sprite is inhibited.
			newWidth = 1e-05f;
		} else {
			left = LeftEdgeSection * LSSectionManager.SECTION_WIDTH;
			right = RightEdgeSection * LSSectionManager.SECTION_WIDTH;
			newWidth = right - left + backgroundExtraWidth;
		}

		// Starts at a tiny non-zero value, so an empty selection still gives a non-zero y scale,
		// as the zero-size rule above requires.
		float maxHeight = 1e-05f;
		foreach(PlayerBuilding component in selections) {
			float h = GetBuildingHeight(component);
			if(h > maxHeight) {
				maxHeight = h;
			}
		}

		for(int i = 0; i < backgroundSprites.Length; i++) {
			UISprite sprite = backgroundSprites[i];
			Vector3 localScale = sprite.transform.localScale;
			localScale.x = newWidth;
			localScale.y = maxHeight;
			sprite.transform.localScale = localScale;
		}

		Height = maxHeight;
	}

	protected override void OnRangeSelectionModeStarted(BuildingRangeSelectionMode mode) {
		var window = SE9UIManager.CreateWindow<LSRangeSelectionBuildingPanel>("");
		window.SetRangeSelectionMode(mode);
		window.Show(false);
	}

	protected override void OnInsertModeStarted(BuildingInsertMode mode) {
		// SendMessage with DontRequireReceiver lets buildings without an
		// OnPositionChangeProcessStarted handler pass silently.
		foreach(PlayerBuilding building in selections) {
			GameObject obj = building.BuildingObject;
			var icon = obj.GetComponent<BuildingIconController>();
			if(icon != null) {
				icon.VisibleIcon(false);
			}
			obj.SendMessage("OnPositionChangeProcessStarted", SendMessageOptions.DontRequireReceiver);
		}

		var panel = SE9UIManager.CreateWindow<LSInsertBuildingPanel>("");
		panel.SetInsertMode(mode);
		SE9UIManager.ShowWindow(panel, false);
	}

	/// <summary>
	/// Icons are refreshed whether or not the insert was committed, but the combo map is rebuilt
	/// only on commit.
	/// </summary>
	protected override void OnInsertModeFinished(BuildingInsertMode mode, bool commited) {
		foreach(PlayerBuilding building in selections) {
			GameObject obj = building.BuildingObject;
			var icon = obj.GetComponent<BuildingIconController>();
			if(icon != null) {
				icon.UpdateIcon();
			}
		}
		if(commited) {
			comboManager.UpdateComboMap();
		}
	}

#endregion

	/// <summary>
	/// Falls back to INVISIBLE_BUILDING_HEIGHT at each missing link (object, controller or sprite,
	/// mesh); otherwise it returns the mesh bounds height.
	/// </summary>
	float GetBuildingHeight(PlayerBuilding playerBuilding) {
		if(playerBuilding.BuildingObject == null) {
			return INVISIBLE_BUILDING_HEIGHT;
		}
		BuildingController controller = playerBuilding.BuildingObject.GetComponent<BuildingController>();
		if(controller == null || controller.Sprite == null) {
			return INVISIBLE_BUILDING_HEIGHT;
		}
		Mesh mesh = controller.Sprite.GetSpriteMesh();
		if(mesh == null) {
			return INVISIBLE_BUILDING_HEIGHT;
		}
		return mesh.bounds.size.y;
	}
}
