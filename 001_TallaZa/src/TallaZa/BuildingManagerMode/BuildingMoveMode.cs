/*
 * Lets a group of player buildings on one lane be dragged to a new position and then committed or
 * cancelled. While the drag is open, map queries are answered as if the group already sat at its
 * tentative position. The constructor records the group's edge buildings and membership, and keeps
 * the tentative left edge in NewLeftEdgeSection. MoveTo changes that edge and notifies the target
 * and listeners. Commit checks CanCommit, shifts every building by the offset and records a move
 * activity. Commit and Cancel both end in OnFinished, after which MoveTo, Commit and Cancel throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;
using UnityEngine;

namespace TallaZa.BuildingManagerMode
{
	/// <summary>
	/// 建物の位置を動かします。
	/// </summary>
	/// <remarks>
	/// BuildingMoveMode が実行されている時、
	/// 移動中の建物集合が存在しないかのように位置を計算します。
	/// これを実現するためのロジックを IPlayerBuildingMap に実装しています。
	/// </remarks>
	public class BuildingMoveMode : IPlayerBuildingMap, IBuildingManagerMode
	{
		/// <summary>
		/// The leftmost and rightmost buildings of the group, taken at construction; their sections
		/// mark the group's original span, which MoveDistance and the map overrides measure from.
		/// </summary>
		PlayerBuilding leftEdgeEntity;
		PlayerBuilding rightEdgeEntity;

		// dependent data of target
		HashSet<PlayerBuilding> targetPlayerBuildingSet;

		/// <summary>
		/// All the group-derived data is computed before OnModeStarted, so the target can already
		/// query NewLeftEdgeSection, MoveDistance and the map overrides from inside that callback.
		/// </summary>
		public BuildingMoveMode (StreetContext context, scenes_id sceneId, IBuildingMoveModeTarget target, bool isTargetNewBuilding)
		{
			Context = context;
			SceneId = sceneId;
			Target = target;

			// 先に target が依存するデータを計算して保存
			var buildings = target.GetPlayerBuildings ();
			leftEdgeEntity = BuildingObjectUtility.GetLeftEdgeEntity (buildings);
			rightEdgeEntity = BuildingObjectUtility.GetRightEdgeEntity (buildings);
			// The tentative edge starts at the current edge, so MoveDistance starts at 0 and every
			// map query falls through to the real map until the first MoveTo.
			NewLeftEdgeSection = leftEdgeEntity.LeftSection;
			IsTargetNewBuilding = isTargetNewBuilding;
			// The lane is read from the first building, so the group must not be empty here.
			LaneType = buildings[0].LaneType;

			// Membership is judged by EntityIdEqualityComparer rather than by reference; this set
			// drives both map overrides.
			targetPlayerBuildingSet = new HashSet<PlayerBuilding> (buildings, new EntityIdEqualityComparer<PlayerBuilding> ());

			target.OnModeStarted (this);
		}

		public event Action<BuildingMoveMode> OnPositionChanged;
		public event Action<IBuildingManagerMode> OnModeFinished;

		/// <summary>
		/// 移動対象のプレイヤー建物集合に依存せず、
		/// 指定された区画に建物が存在するかどうかを判定します。
		/// </summary>
		/// <param name="section">Section.</param>
		bool IPlayerBuildingMap.HasPlayerBuildingAt (
			int section, scenes_id sceneId, BuildingLaneType laneType)
		{
			// Only the group's own scene and lane are overridden, and only once the group has been
			// displaced; with MoveDistance 0 the real map already answers correctly.
			if (sceneId == SceneId &&
				laneType == LaneType &&
				MoveDistance != 0) {

				// 移動後の移動対象の占有域内では、移動前の同区画の建物が存在する && 移動対象であるとき
				if (NewLeftEdgeSection <= section && section < NewRightEdgeSection) {
					// The section is mapped back to where it was before the move. Example: the
					// group spans 10..14 and is moved to 15, so MoveDistance is 5; asking about 16
					// looks up 11, and if a group member stands there, 16 counts as occupied.
					var playerBuilding = Context.PlayerBuildings.GetPlayerBuildingAt (section - MoveDistance, sceneId, laneType);
					if (playerBuilding != null && targetPlayerBuildingSet.Contains (playerBuilding)) {
						return true;
					}
				}

				// 移動対象の元の占有域内では、移動後の同区画の建物が存在する
				if (leftEdgeEntity.LeftSection <= section && section < rightEdgeEntity.RightSection) {
					// A section still held in the real map by a group member counts as empty,
					// because that member has moved away. The new-span check runs first, so where
					// the old and new spans overlap the moved group wins.
					var playerBuilding = Context.PlayerBuildings.GetPlayerBuildingAt (section, sceneId, laneType);
					if (playerBuilding != null && targetPlayerBuildingSet.Contains (playerBuilding)) {
						return false;
					}
				}
			}

			// Other scenes, other lanes and sections outside both spans go to the real map
			// unchanged.
			return Context.PlayerBuildings.HasPlayerBuildingAt (section, sceneId, laneType);
		}

		bool IPlayerBuildingMap.TryGetSectionOf (
			PlayerBuilding playerBuilding, out int leftSection, out int rightSection)
		{
			if (targetPlayerBuildingSet.Contains (playerBuilding)) {
				// A member keeps its offset from the group's left edge. Example: the group spans
				// 10..14 and a member spans 12..14; with NewLeftEdgeSection 15 the left becomes 12
				// - 10 + 15 = 17.
				leftSection = playerBuilding.LeftSection - leftEdgeEntity.LeftSection + NewLeftEdgeSection;
				// The right side is measured back from the new right edge. In the same example
				// NewRightEdgeSection is 15 + 4 = 19 and the member's gap to the old right edge is
				// 14 - 14 = 0, so the right stays at 19.
				rightSection = NewRightEdgeSection - (rightEdgeEntity.RightSection - playerBuilding.RightSection);
				return true;
			} else {
				return ((IPlayerBuildingMap)Context.PlayerBuildings).TryGetSectionOf (playerBuilding, out leftSection, out rightSection);
			}
		}

		public StreetContext Context { get; private set; }
		public scenes_id SceneId { get; private set; }
		public BuildingLaneType LaneType { get; private set; }
		public IBuildingMoveModeTarget Target { get; private set; }
		/// <summary>
		/// 移動対象が新規購入対象で現在マップ上に存在していないかどうかを示します。
		/// </summary>
		public bool IsTargetNewBuilding { get; private set; }
		public int NewLeftEdgeSection { get; private set; }
		/// <summary>
		/// The width comes from Target.SectionWidth, not from the edge buildings.
		/// </summary>
		public int NewRightEdgeSection { get { return NewLeftEdgeSection + Target.SectionWidth; } }
		/// <summary>
		/// Positive when the group moves right, negative when it moves left.
		/// </summary>
		public int MoveDistance { get { return NewLeftEdgeSection - leftEdgeEntity.LeftSection; } }
		public bool IsFinished { get; private set; }
		public int FinishedFrame { get; private set; }

		/// <summary>
		/// targetSection is a fractional pointer position. Positions outside the scene's land
		/// bounds are ignored without notifying anyone.
		/// </summary>
		public void MoveTo (float targetSection)
		{
			if (IsFinished) {
				throw new InvalidOperationException ("Already finished.");
			}
			var scene = Context.PlayerScenes.GetItem (SceneId, true);
			if (targetSection < scene.LandX1 || scene.LandX2 < targetSection) {
				return;
			}

			// The edge that follows the pointer depends on which side of the group's current
			// centre it falls. Example: left edge 10 and width 6 give centre 13. A target of 11.4
			// with a left building 2 wide gives round(10.4) = 10. A target of 15 with a right
			// building 2 wide gives round(16) - 6 = 10.
			var center = NewLeftEdgeSection + Target.SectionWidth / 2f;
			if (targetSection < center) {
				NewLeftEdgeSection = Mathf.RoundToInt (targetSection - leftEdgeEntity.Width / 2f);
			} else {
				NewLeftEdgeSection = Mathf.RoundToInt (targetSection + rightEdgeEntity.Width / 2f) - Target.SectionWidth;
			}

			// The target is told before the public event fires.
			Target.OnPositionChanged (this);

			if (OnPositionChanged != null) {
				OnPositionChanged (this);
			}
		}

		/// <summary>
		/// 移動後の場所がなんらかの事情で配置失敗した時 false を返します。
		/// </summary>
		/// <returns><c>true</c>, if commit was deployed, <c>false</c> otherwise.</returns>
		public bool Commit ()
		{
			if (IsFinished) {
				throw new InvalidOperationException ("Already finished.");
			}
			// A failed check returns false and leaves the mode open, so the caller can keep moving
			// or cancel.
			if (!CanCommit ()) {
				return false;
			}

			// The offset is recomputed from the buildings' current minimum LeftSection and added
			// to each of them; one MoveBuilding activity with count 1 is recorded per building.
			var playerBuildings = Target.GetPlayerBuildings ();
			var editBaseSection = playerBuildings.Min (x => x.LeftSection);
			var newBaseSection = NewLeftEdgeSection;
			var moveDelta = newBaseSection - editBaseSection;

			var actSet = Context.PlayerActivities;
			foreach (var playerBuilding in playerBuildings) {
				playerBuilding.LeftSection += moveDelta;
				actSet.MoveBuilding (playerBuilding.BuildingId, 1);
			}

			// Finishing comes after the positions are written, so handlers of the finish callbacks
			// already see the new sections.
			OnFinished (true);

			return true;
		}

		public void Cancel ()
		{
			if (IsFinished) {
				throw new InvalidOperationException ("Already finished.");
			}
			OnFinished (false);
		}

		void OnFinished (bool commited)
		{
			// IsFinished and the frame are set before the callbacks run. The target hears first,
			// then the public event fires, and the references are dropped last so both can still
			// use Context and Target.
			IsFinished = true;
			FinishedFrame = Time.frameCount;

			Target.OnModeFinished (this, commited);
			if (OnModeFinished != null) {
				OnModeFinished (this);
			}

			// 外部からの参照を切る
			Context = null;
			Target = null;
		}

		/// <summary>
		/// ただしく commit できる場所を列挙します。
		/// </summary>
		/// <returns>The targetable sections.</returns>
		public IEnumerable<int> GetTargetableSections ()
		{
			// An empty group yields no sections; otherwise the group itself is passed along to
			// GetValidVacantSections together with its lane, scene and width.
			var playerBuildings = Target.GetPlayerBuildings ().ToList ();
			if (playerBuildings.Count == 0) {
				return Enumerable.Empty<int> ();
			}
			var laneType = playerBuildings [0].LaneType;
			var sceneId = playerBuildings [0].SceneId;
			return Context.PlayerBuildings.GetValidVacantSections (
				laneType, sceneId, Target.SectionWidth, playerBuildings);
		}

		public bool CanCommit ()
		{
			var playerBuildings = Target.GetPlayerBuildings ();
			// An empty group counts as committable.
			if (!playerBuildings.Any ()) {
				return true;
			}
			return Context.PlayerBuildings.CanDeployAt (playerBuildings, NewLeftEdgeSection);
		}
	}
}
