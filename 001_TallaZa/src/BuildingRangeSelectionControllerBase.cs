/*
 * Abstract component for one lane's selected range of player buildings, acting as the target of
 * range selection mode and then insert mode. During range selection it mirrors the mode's
 * selections, raises selected buildings to selectedZPosition, lowers dropped ones, records the
 * edge sections and controllers, and refits the background. During insert mode it tags and moves
 * the buildings. On finish it either saves and destroys itself (committed) or restarts range
 * selection with the same base and selections. LateUpdate recentres it on the edge buildings each
 * frame; subclasses supply LaneType and panel hooks.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using TallaZa;
using TallaZa.BuildingManagerMode;
using EVVEVEX.Promise;

public abstract class BuildingRangeSelectionControllerBase
	: MonoBehaviour, IBuildingInsertModeTarget, IBuildingRangeSelectionModeTarget, IDeploymentTarget {

#region Accesors from outside the instance

	[SerializeField]
	LSSpriteImage spriteOnValidPosition;
	[SerializeField]
	LSSpriteImage spriteOnInvalidPosition;
	[SerializeField]
	protected UISprite[] backgroundSprites;
	[SerializeField]
	protected float backgroundExtraWidth = 40f;

	public abstract BuildingLaneType LaneType { get; }

	[SerializeField]
	float selectedZPosition = -0.2f;
	[SerializeField]
	float nonSelectedZPosition = -5f;

#endregion

	protected List<PlayerBuilding>	selections = new List<PlayerBuilding>();
	protected PlayerBuilding		selectionBase = null;
	protected Transform	cachedTrans = null;

	protected LSGameManager gameManager;
	protected BuildingManager buildingManager;
	protected LSSectionManager sectionManager;

#region Deployment.

	void IBuildingRangeSelectionModeTarget.OnModeStarted(
			TallaZa.BuildingManagerMode.BuildingRangeSelectionMode mode) {
		// Kept so that a cancelled insert can restart range selection from the same base building.
		selectionBase = mode.SelectionBase;

		// Marks the sections the mode reports as targetable; OnDisable clears this mask type.
		sectionManager.SetSectionMasks(
				mode.GetTargetableSections(), LSSectionManager.MaskType.MoveTarget);

		SetBackground(spriteOnValidPosition);

		OnRangeSelectionModeStarted(mode);
	}

	void IBuildingRangeSelectionModeTarget.OnSelectionChanged(
			TallaZa.BuildingManagerMode.BuildingRangeSelectionMode mode) {
		// Lowers the previous selection before the list is replaced, so buildings that left the
		// selection do not stay raised.
		foreach(var unselected in selections) {
			GameObject building = unselected.BuildingObject;
			SE9UnityTools.SetTransformLocalPositionZ(building.transform, nonSelectedZPosition);
		}
		selections.Clear();
		selections.AddRange(mode.Selections);
		foreach(PlayerBuilding component in selections) {
			GameObject building = component.BuildingObject;
			SE9UnityTools.SetTransformLocalPositionZ(building.transform, selectedZPosition);
		}

		// The edge sections give the span used by SectionWidth and FitTransformToSelections;
		// LateUpdate reads the edge controllers to centre this object.
		PlayerBuilding left = BuildingObjectUtility.GetLeftEdgeEntity(selections);
		PlayerBuilding right = BuildingObjectUtility.GetRightEdgeEntity(selections);
		this.LeftEdgeSection = left.LeftSection;
		this.RightEdgeSection = right.RightSection;
		this.LeftEdgeObject = GetBuildingController(left);
		this.RightEdgeObject = GetBuildingController(right);

		FitTransformToSelections();
	}

	void IBuildingRangeSelectionModeTarget.OnModeFinished(
			TallaZa.BuildingManagerMode.BuildingRangeSelectionMode mode, bool commited) {
		// Every selected building is lowered either way, but only an uncommitted finish destroys
		// this object; on commit it is kept.
		foreach(var unselected in selections) {
			GameObject building = unselected.BuildingObject;
			SE9UnityTools.SetTransformLocalPositionZ(building.transform, nonSelectedZPosition);
		}

		if(!commited) {
			Destroy(gameObject);
		}
	}

#endregion

#region Insert mode.

	/// <summary>
	/// True while a move started by OnPositionChanged is running, so CanMoveNow stays false until
	/// its completion callback clears it.
	/// </summary>
	bool insertMode_movingObject = false;
	bool IBuildingInsertModeTarget.CanMoveNow { get { return !insertMode_movingObject; } }

	void IBuildingInsertModeTarget.OnModeStarted(
			BuildingInsertMode mode) {
		foreach(var building in selections) {
			var transform = building.BuildingObject.transform;
			// The "insert" tag marks buildings being moved; OnModeFinished restores each tag
			// through GetBuildingTag.
			transform.tag = "insert";
			SE9UnityTools.SetTransformLocalPositionZ(transform, selectedZPosition);
		}

		sectionManager.SetSectionMasks(
				mode.GetTargetableSections(), LSSectionManager.MaskType.MoveTarget);

		OnInsertModeStarted(mode);
	}

	void IBuildingInsertModeTarget.OnPositionChanged(
			BuildingInsertMode mode) {
		const float speed = 0.5f;
		// Buildings animate at 0.5 only when the mode moved a different number of buildings than
		// are selected. Example: 3 selected and 5 changed gives 0.5; 3 and 3 gives 0.
		bool forceMove = (mode.LastChangedBuildings.Count != selections.Count);
		insertMode_movingObject = true;
		BuildingObjectUtility.MoveObjectToSection(
				mode.LastChangedBuildings, forceMove ? speed : 0f, () => {
					insertMode_movingObject = false;
				});

		// The targetable sections are recomputed after every position change.
		sectionManager.SetSectionMasks(
				mode.GetTargetableSections(), LSSectionManager.MaskType.MoveTarget);
	}

	void IBuildingInsertModeTarget.OnModeFinished(
			BuildingInsertMode mode, bool commited) {
		scenes_id scene = LSGameManager.CurrentScene;
		// Puts every building of this lane in the context into its section with speed 0 and no
		// callback, before the tags are restored.
		BuildingObjectUtility.MoveAllToCorrectSection(mode.Context, scene, LaneType, 0, null);

		foreach(var building in selections) {
			var transform = building.BuildingObject.transform;
			transform.tag = buildingManager.GetBuildingTag(building);
			SE9UnityTools.SetTransformLocalPositionZ(transform, -0.2f);
		}

		if(commited) {
			// Saving is scheduled one frame later through CallAfterFrames.
			SE9UnityTools.CallAfterFrames(1, gameManager.SavePlayerData, this);
			Destroy(gameObject);
		} else {
			// On cancel, range selection restarts with this object, the same base and the same
			// selections.
			buildingManager.StartRangeSelectionMode(this, LaneType, selectionBase, selections);
		}

		// Runs after the commit or cancel handling, while selections is still filled.
		OnInsertModeFinished(mode, commited);
	}

#endregion

	/// <summary>
	/// Width in sections. Example: left edge 3 and right edge 7 give 4; an empty selection gives 0.
	/// </summary>
	public int SectionWidth {
		get {
			if(selections.Count == 0) {
				return 0;
			}
			return RightEdgeSection - LeftEdgeSection;
		}
	}

	public int LeftEdgeSection {
		get; private set;
	}

	public int RightEdgeSection {
		get; private set;
	}

	public IBuildingController LeftEdgeObject {
		get; private set;
	}

	public IBuildingController RightEdgeObject {
		get; private set;
	}

#region Unity lifecycle.

	void Awake() {
		cachedTrans = transform;
		gameManager = LSGameManager.Instance;
		buildingManager = BuildingManager.Instance;
		sectionManager = LSSectionManager.Instance;

		OnAwake();
	}

	protected virtual void OnAwake() {
	}

	public PlayerBuilding[] GetPlayerBuildings() {
		return selections.ToArray();
	}

	void SetBackground(ISpriteImage spriteImage) {
		for(int i = 0; i < backgroundSprites.Length; i++) {
			backgroundSprites[i].SetSpriteImage(spriteImage);
		}
	}

	protected virtual void OnRangeSelectionModeStarted(
			BuildingRangeSelectionMode mode) {
	}

	protected virtual void OnInsertModeStarted(
			BuildingInsertMode mode) {
	}

	protected virtual void OnInsertModeFinished(
			BuildingInsertMode mode, bool commited) {
	}

	void OnDisable() {
		// Masks are not cleared while the application is quitting or a level is loading.
		if(LSGameManager.applicationQuit || Application.isLoadingLevel) {
			return;
		}
		sectionManager.ClearSectionMasks(LSSectionManager.MaskType.MoveTarget);
	}

	void OnDestroy() {
		if(LSGameManager.applicationQuit) {
			return;
		}
		selections = null;
	}

	/// <summary>
	/// Centres on the outer edges of the two edge buildings and keeps y at 0. Example with section
	/// width w: left at x 100 with width 2 gives 100 - w; right at x 300 with width 1 gives 300 +
	/// 0.5w; the centre is 200 - 0.25w.
	/// </summary>
	void LateUpdate() {
		if(selections.Count <= 0) {
			return;
		}

		PlayerBuilding leftBuilding = LeftEdgeObject.PlayerBuilding;
		PlayerBuilding rightBuilding = RightEdgeObject.PlayerBuilding;

		float left = LeftEdgeObject.transform.localPosition.x - leftBuilding.Width * LSSectionManager.SECTION_WIDTH * 0.5f;
		float right = RightEdgeObject.transform.localPosition.x + rightBuilding.Width * LSSectionManager.SECTION_WIDTH * 0.5f;

		Vector3 localPosition = cachedTrans.localPosition;
		localPosition.x = (left + right) / 2f;
		localPosition.y = 0f;
		cachedTrans.localPosition = localPosition;
	}

	/// <summary>
	/// Only the x scale is set here; the building subclass also sets y.
	/// </summary>
	protected virtual void FitTransformToSelections() {
		float newWidth;
		if(selections.Count == 0) {
			// A size ZERO of sprite is inhibited.
			newWidth = 1e-05f;
		} else {
			float left = LeftEdgeSection * LSSectionManager.SECTION_WIDTH;
			float right = RightEdgeSection * LSSectionManager.SECTION_WIDTH;
			newWidth = right - left + backgroundExtraWidth;
		}

		for(int i = 0; i < backgroundSprites.Length; i++) {
			UISprite sprite = backgroundSprites[i];
			Vector3 localScale = sprite.transform.localScale;
			localScale.x = newWidth;
			sprite.transform.localScale = localScale;
		}
	}

#endregion

	IBuildingController GetBuildingController(PlayerBuilding playerBuilding) {
		// Looks the component up by interface type, and the as-cast gives null when none is found.
		return playerBuilding.BuildingObject.GetComponent(typeof(IBuildingController)) as IBuildingController;
	}

	/// <summary>
	/// Maps IDeploymentTarget.transform onto this component's own transform.
	/// </summary>
	Transform IDeploymentTarget.transform {
		get { return this.transform; }
	}
}
