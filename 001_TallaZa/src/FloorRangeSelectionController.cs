/*
 * Range selection controller for the road lane that opens decoration panels for selection and
 * insert modes. It keeps the base background fitting, which stretches width only and sets no
 * height.
 */
using UnityEngine;
using TallaZa;
using TallaZa.Data;
using TallaZa.BuildingManagerMode;

public class FloorRangeSelectionController : BuildingRangeSelectionControllerBase, IDeploymentTarget {
	public override BuildingLaneType LaneType {
		get { return BuildingLaneType.Road; }
	}

	protected override void OnRangeSelectionModeStarted(BuildingRangeSelectionMode  mode) {
		var window = SE9UIManager.CreateWindow<LSRangeSelectionDecoPanel>("");
		window.SetRangeSelectionMode(mode);
		SE9UIManager.ShowWindow(window, false);
	}

	protected override void OnInsertModeStarted(BuildingInsertMode mode) {
		var window = SE9UIManager.CreateWindow<LSInsertDecoPanel>("");
		window.SetInsertMode(mode);
		SE9UIManager.ShowWindow(window, false);
	}
}
