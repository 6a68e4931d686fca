/*
 * Keeps a contiguous selection of movable buildings on one lane, grown to the left or right of a
 * base building. The far edge may lie at most MAX_SELECTABLE_SECTIONS away, measured from the
 * base's opposite edge. ExpandOrShrinkTo walks outward from the base toward a target building. It
 * gives up on any gap or immovable building; otherwise it rebuilds the list with the base first.
 * GetTargetableSections makes the same walk but stops at the first obstacle, listing every section
 * reachable. Commit and Cancel only close the mode through OnFinished, which notifies the target,
 * then listeners, then drops its references.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;
using UnityEngine;

namespace TallaZa.BuildingManagerMode
{
	/// <summary>
	/// 一括範囲選択モードを実装します。
	/// </summary>
	public class BuildingRangeSelectionMode : IBuildingManagerMode
	{
		/// <summary>
		/// The limit counts from the base's opposite edge, so the base plus everything selected on
		/// one side fits within this many sections.
		/// </summary>
		const int MAX_SELECTABLE_SECTIONS = 30;

		/// <summary>
		/// Rebuilt on each successful expand or shrink; set to null when the mode finishes, after
		/// which Selections returns null.
		/// </summary>
		List<PlayerBuilding> selections = new List<PlayerBuilding> ();

		/// <summary>
		/// Without initialSelections the selection starts as the base alone.
		/// </summary>
		public BuildingRangeSelectionMode (
			StreetContext context,
			scenes_id sceneId,
			BuildingLaneType laneType,
			IBuildingRangeSelectionModeTarget target,
			PlayerBuilding selectionBase,
			IEnumerable<PlayerBuilding> initialSelections = null)
		{
			Context = context;
			Target = target;
			SceneId = sceneId;
			LaneType = laneType;
			SelectionBase = selectionBase;
			if (initialSelections == null) {
				selections.Add (selectionBase);
			} else {
				// The base must be among the initial selections, matched by entity id; otherwise
				// the constructor throws before any callback runs.
				if (!initialSelections.Contains (SelectionBase, new EntityIdEqualityComparer<PlayerBuilding> ())) {
					throw new ArgumentException ("initialSelections must contains selectionBase", "initialSelections");
				}
				selections.AddRange (initialSelections);
			}

			// The target hears about the start and then the initial selection.
			target.OnModeStarted (this);
			target.OnSelectionChanged (this);
		}

		public event Action<IBuildingManagerMode> OnModeFinished;

		public StreetContext Context { get; private set; }
		public IBuildingRangeSelectionModeTarget Target { get; private set; }
		public scenes_id SceneId { get; private set; }
		public BuildingLaneType LaneType { get; private set; }
		public bool IsFinished { get; private set; }
		public int FinishedFrame { get; private set; }

		/// <summary>
		/// 選択の起点となった建物を示します。
		/// Selections には SelectionBase 以外の建物も含む可能性があるので注意が必要です。
		/// </summary>
		public PlayerBuilding SelectionBase { get; private set; }
		/// <summary>
		/// 現在選択状態の建物を示します。
		/// 要素の 0 番目は常に SelectionBase で、2 番目以降の順序は保証しません。
		/// </summary>
		public IEnumerable<PlayerBuilding> Selections { get { return selections; } }

		/// <summary>
		/// 選択建物群を target に拡大(縮小)します。
		/// 拡大/縮小先が非選択状態の建設済み建物でかつ選択可能な建物ではない時、
		/// 拡大/縮小はキャンセルされます。
		/// </summary>
		/// <returns>The or shrink to.</returns>
		/// <param name="target">Target.</param>
		/// <remarks>
		/// target は 0 以下でもかまいませんが、
		/// target に最も近い選択建物は他の選択建物と空白なく重なっていなければなりません。
		/// つまり連続した選択状態は常に存在します。
		/// </remarks>
		public void ExpandOrShrinkTo (PlayerBuilding target)
		{
			// Checks run in order: finished, null target, lane mismatch; each one throws.
			if (IsFinished) {
				throw new InvalidOperationException ("Already finished.");
			}
			if (target == null) {
				throw new ArgumentNullException ("target");
			}
			if (LaneType != target.LaneType) {
				throw new ArgumentException ("target must be deplyed on same lane as selections[0]", "target");
			}
			var setContext = Context.PlayerBuildings;
			var currentMinLeftSection = selections.Min (x => x.LeftSection);
			var currentMaxRightSection = selections.Max (x => x.RightSection);
			// The side is chosen by comparing the target with the base. A target whose span does
			// not extend past either base edge falls to the last branch.
			if (target.LeftSection < SelectionBase.LeftSection) {
				// Example: base 10..12 gives a limit of 12 - 30 = -18, so any target starting at
				// or after -18 may be considered.
				var minLeftSection = SelectionBase.RightSection - MAX_SELECTABLE_SECTIONS; // ex. RightSection is 30, then minSection is 0
				if (target.LeftSection < minLeftSection) {
					return;
				}
				var leftPlayerBuildings = Context.PlayerBuildings.FindBetweenSections (
					                         SceneId, LaneType, target.LeftSection, SelectionBase.LeftSection);

				// 飛び地を認めない
				var checkedLeftSection = SelectionBase.LeftSection;
				// Walks from the base leftward, nearest first. Each building's right edge must
				// reach the section already covered; touching counts. Example: base left 10,
				// building 7..10 passes and moves the check to 7, then 3..6 fails because 6 < 7. A
				// gap or an immovable building returns with the selection unchanged and no
				// notification.
				foreach (var x in leftPlayerBuildings.OrderByDescending (x => x.LeftSection)) {
					if (x.RightSection < checkedLeftSection || !x.AllowsMove) {
						return;
					} else {
						checkedLeftSection = x.LeftSection;
					}
				}

				// The list is rebuilt from scratch, base first. The range is queried again and
				// buildings with a null BuildingObject are left out.
				selections.Clear ();
				selections.Add (SelectionBase);
				selections.AddRange (
					setContext.FindBetweenSections (SceneId, LaneType, target.LeftSection, SelectionBase.LeftSection)
					.Where (x => x.BuildingObject != null));
			} else if (target.RightSection > SelectionBase.RightSection) {
				// Mirror of the left-side rule. Example: base 0..2 allows targets whose right edge
				// is at most 30.
				var maxRightSection = SelectionBase.LeftSection + MAX_SELECTABLE_SECTIONS; // ex. LeftSection is 0, then maxSection is 30
				if (target.RightSection > maxRightSection) {
					return;
				}
				var rightPlayerBuildings = Context.PlayerBuildings.FindBetweenSections (
					                          SceneId, LaneType, SelectionBase.RightSection, target.RightSection);

				// 飛び地を認めない
				var checkedRightSection = SelectionBase.RightSection;
				// Walks rightward, nearest first; each building's left edge must not lie beyond
				// the covered right edge.
				foreach (var x in rightPlayerBuildings.OrderBy (x => x.LeftSection)) {
					if (x.LeftSection > checkedRightSection || !x.AllowsMove) {
						return;
					} else {
						checkedRightSection = x.RightSection;
					}
				}

				selections.Clear ();
				selections.Add (SelectionBase);
				selections.AddRange (
					setContext.FindBetweenSections (SceneId, LaneType, SelectionBase.RightSection, target.RightSection)
					.Where (x => x.BuildingObject != null));
			} else {
				// A target within the base's span, including the base itself, shrinks the
				// selection back to the base alone.
				selections.Clear ();
				selections.Add (SelectionBase);
			}
			// Reached only when the selection was rebuilt; the early returns skip this
			// notification.
			Target.OnSelectionChanged (this);
		}

		/// <summary>
		/// Commit does no checks of its own and only closes the mode.
		/// </summary>
		public void Commit ()
		{
			if (IsFinished) {
				throw new InvalidOperationException ("Already finished.");
			}
			OnFinished (true);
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
			IsFinished = true;
			FinishedFrame = Time.frameCount;

			Target.OnModeFinished (this, commited);
			if (OnModeFinished != null) {
				OnModeFinished (this);
			}

			// 外部からの参照を切る
			Context = null;
			selections = null;
			Target = null;
		}

		/// <summary>
		/// Uses the same outward walk as ExpandOrShrinkTo, but stops at the first gap or immovable
		/// building and keeps what was reached.
		/// </summary>
		public IEnumerable<int> GetTargetableSections ()
		{
			var minSection = SelectionBase.RightSection - MAX_SELECTABLE_SECTIONS; // ex. RightSection is 30, then minSection is 0
			var maxSection = SelectionBase.LeftSection + MAX_SELECTABLE_SECTIONS; // ex. LeftSection is 0, then maxSection is 30
			var leftPlayerBuildings = Context.PlayerBuildings.FindBetweenSections (SceneId, LaneType, minSection, SelectionBase.LeftSection);
			var rightPlayerBuildings = Context.PlayerBuildings.FindBetweenSections (SceneId, LaneType, SelectionBase.RightSection, maxSection);

			var candidates = new List<PlayerBuilding> ();
			candidates.Add (SelectionBase);

			// 飛び地を認めない
			var checkedLeftSection = SelectionBase.LeftSection;
			foreach (var x in leftPlayerBuildings.OrderByDescending (x => x.LeftSection)) {
				if (x.RightSection < checkedLeftSection || !x.AllowsMove) {
					break;
				} else {
					candidates.Add (x);
					checkedLeftSection = x.LeftSection;
				}
			}

			// 飛び地を認めない
			var checkedRightSection = SelectionBase.RightSection;
			foreach (var x in rightPlayerBuildings.OrderBy (x => x.LeftSection)) {
				if (x.LeftSection > checkedRightSection || !x.AllowsMove) {
					break;
				} else {
					candidates.Add (x);
					checkedRightSection = x.RightSection;
				}
			}

			// Each candidate contributes its sections from LeftSection for Width sections.
			// Example: a base at 10..12 contributes 10 and 11.
			return candidates.SelectMany (x => Enumerable.Range (x.LeftSection, x.Width));
		}
	}
}
