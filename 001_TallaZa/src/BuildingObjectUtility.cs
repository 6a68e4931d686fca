/*
 * Finds the leftmost and rightmost buildings in a set and slides building objects to the local
 * positions of given sections. The many overloads all narrow down to MoveObjectToSection: single
 * items are wrapped in a collection, controllers are turned into their PlayerBuilding (dropping
 * nulls), and each building is paired with a target leftmost section. A coroutine hosted on
 * BuildingManager.Instance then moves every transform in step, keeping each one's z. When it ends,
 * it snaps them to the target and calls the callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public static class BuildingObjectUtility {

    /// <summary>
    /// Keeps the building with the smallest LeftSection; the strict &lt; means the first of several
    /// equal ones wins, and an empty input returns null.
    /// </summary>
    public static PlayerBuilding GetLeftEdgeEntity(IEnumerable<PlayerBuilding> playerBuildings) {
		if (!playerBuildings.Any()) {
			return null;
		}
		PlayerBuilding leftBuilding = null;
		foreach (var building in playerBuildings) {
			if (leftBuilding == null || building.LeftSection < (leftBuilding.LeftSection))  {
			    leftBuilding = building;
			}
		}
		return leftBuilding;
	}

	//並びは左が先でも右が先でもよい
	public static PlayerBuilding GetRightEdgeEntity(IEnumerable<PlayerBuilding> playerBuildings) {
		if (!playerBuildings.Any()) {
			return null;
		}
		PlayerBuilding rightBuilding = null;
		foreach (var building in playerBuildings) {
			if (rightBuilding == null || building.RightSection > (rightBuilding.RightSection))  {
			    rightBuilding = building;
			}
		}
		return rightBuilding;
	}

	/// <summary>
	/// Works from the transform's current x instead of the stored LeftSection, so it reflects where
	/// the object is drawn mid-move. For example, a centre of 10 and a width of 4 give 10 - 2 = 8.
	/// </summary>
	public static int GetLeftEdgeSectionByTransform(this IBuildingController buildingController) {
		var building = buildingController.PlayerBuilding;
		int width = building.BuildingData.Width;
		var centerSection = LSMoveObjectUtil.ConvertXPositionToSectionNumber(buildingController.transform.localPosition.x);
		return Mathf.RoundToInt(centerSection - (width / 2f));
	}

	/// <summary>
	/// Mirrors the left edge: the same centre of 10 and width of 4 give 12.
	/// </summary>
	public static int GetRightEdgeSectionByTransform(this IBuildingController buildingController) {
		var building = buildingController.PlayerBuilding;
		int width = building.BuildingData.Width;
		var centerSection = LSMoveObjectUtil.ConvertXPositionToSectionNumber(buildingController.transform.localPosition.x);
		return Mathf.RoundToInt(centerSection + (width / 2f));
	}

	public static void MoveToCorrectSection(IBuildingController buildingController, float duration, Action callback = null) {
		MoveToCorrectSection(new[] { buildingController }, duration, callback);
	}

	public static void MoveToCorrectSection(IEnumerable<IBuildingController> buildingControllers, float duration, Action callback = null) {
		// Controllers whose PlayerBuilding is null are skipped, so they are neither moved nor
		// looked up.
		var buildings = buildingControllers
			.Select(x => x.PlayerBuilding)
			.Where(x => x != null)
			.ToList();
		MoveObjectToCorrectSection(buildings, duration, callback);
	}

	public static void MoveObjectToCorrectSection(PlayerBuilding playerBuilding, float duration, Action callback = null) {
		MoveObjectToCorrectSection(new[] { playerBuilding }, duration, callback);
	}

	public static void MoveObjectToCorrectSection(IEnumerable<PlayerBuilding> playerBuildings, float duration, Action callback = null) {
		// Each building's target is its own stored LeftSection, so this pulls the drawn object
		// back to its data position; ToDictionary throws if the same building appears twice.
		var sections = playerBuildings.ToDictionary(x => x, x => x.LeftSection);
		MoveObjectToSection(sections, duration, callback);
	}

	public static void MoveToSection(IDictionary<IBuildingController, int> to, float duration, Action callback = null) {
		// Two controllers that share one PlayerBuilding would make ToDictionary throw.
		var dict = to.Where(x => x.Key.PlayerBuilding != null).ToDictionary(x => x.Key.PlayerBuilding, x => x.Value);
		MoveObjectToSection(dict, duration, callback);
	}

	public static void MoveToSection(IBuildingController buildingController, int to, float duration, Action callback = null) {
		var dict = new Dictionary<IBuildingController, int>();
		dict.Add(buildingController, to);
		MoveToSection(dict, duration, callback);
	}

	public static void MoveObjectToSection(PlayerBuilding playerBuilding, int to, float duration, Action callback = null) {
		var dict = new Dictionary<PlayerBuilding, int>();
		dict.Add(playerBuilding, to);
		MoveObjectToSection(dict, duration, callback);
	}

	public static void MoveObjectToSection(IDictionary<PlayerBuilding, int> to, float duration, Action callback = null) {
		// With nothing to move, the callback runs at once and synchronously, and no coroutine
		// starts.
		if (!to.Any()) {
			if (callback != null) callback();
			return;
		}
		// The coroutine lives on BuildingManager.Instance, so it stops if that object is disabled
		// or destroyed.
		BuildingManager.Instance.StartCoroutine(_MoveObjectToSection(to, duration, callback));
	}

	static IEnumerator _MoveObjectToSection(IDictionary<PlayerBuilding, int> to, float duration, Action callback = null) {
		// Start and target positions are captured once as Vector2, and buildings already at their
		// target are dropped.
		var selected = to.Select(x => new {
			Transform = x.Key.BuildingObject.transform,
			From = (Vector2)x.Key.BuildingObject.transform.localPosition,
			To = (Vector2)LSMoveObjectUtil.ConvertLeftmostSectionNumberToCenterLocalPosition(x.Key.BuildingObject, x.Value, x.Key.Width)
		}).Where(x => x.From != x.To).ToList();

		// A duration of zero or less skips the animation and only snaps.
		if (duration > 0f) {
            float time = 0f;
			while (time < duration) {
                // Linear interpolation: with a duration of 0.5 and a time of 0.25, alpha is 0.5,
                // which puts the object halfway.
                float alpha = Mathf.Clamp01(time / duration);
				for (int i = 0; i < selected.Count; i++) {
					var building = selected[i];
					// A transform destroyed mid-move compares equal to null in Unity and is
					// skipped.
					if (building.Transform == null) continue;
					var pos = building.Transform.localPosition;
					// Only x and y are interpolated; the current z is kept so depth ordering is
					// unchanged.
					pos = (Vector3)(building.From * (1 - alpha) + building.To * alpha) + Vector3.forward * pos.z;
					building.Transform.localPosition = pos;
				}
				yield return null;
				// Time is advanced after the yield, so the first frame draws alpha 0.
				time += Time.deltaTime;
			}
		}
		// The loop exits before alpha reaches 1, so this final pass places every object exactly on
		// its target.
		for (int i = 0; i < selected.Count; i++) {
			var building = selected[i];
			if (building.Transform == null) continue;
			var pos = building.Transform.localPosition;
			pos = (Vector3)building.To + Vector3.forward * pos.z;
			building.Transform.localPosition = pos;
		}
		if (callback != null) callback();
	}

	/// <summary>
	/// 理想の位置(左端のsectionID)に移動(左右に移動しないようにすることを優先する)
	/// </summary>
	public static void MoveAllToCorrectSection(
			TallaZa.Data.StreetContext context,
			scenes_id sceneId, BuildingLaneType laneType, float duration, Action callback = null) {
		// Gathers every building in the scene and lane and returns each one to its own
		// LeftSection.
		var playerBuildings = context.PlayerBuildings.GetAllInScene(sceneId, laneType, true, false);
		MoveObjectToCorrectSection(playerBuildings, duration, callback);
	}
}
