/*
 * Swaps the position of the target's building with a second building on the same lane.
 * GetTargetableSections lists the sections of every building that qualifies. Qualifying buildings
 * are direct neighbours, buildings of equal width, and buildings of a different width where the
 * wider one fits at the narrower one's spot using vacant sections beside it. Commit hands the swap
 * to ReplacePositionWith, records an exchange activity and finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;

namespace TallaZa.BuildingManagerMode
{
	public class BuildingReplaceMode : IBuildingManagerMode
	{
		public BuildingReplaceMode (StreetContext context, scenes_id sceneId, IBuildingReplaceModeTarget target)
		{
			this.Context = context;
			this.SceneId = sceneId;
			this.Target = target;
			// The lane is read from the target once, at start.
			this.LaneType = this.Target.LaneType;
			target.OnModeStarted (this);
		}

		public event Action<IBuildingManagerMode> OnModeFinished;

		public StreetContext Context { get; private set; }

		public scenes_id SceneId { get; private set; }

		public IBuildingReplaceModeTarget Target { get; private set; }

		/// <summary>
		/// Set only by a successful Commit, handed to the target's finish callback, then cleared;
		/// it stays null on Cancel.
		/// </summary>
		public PlayerBuilding SecondTarget { get; private set; }

		public BuildingLaneType LaneType { get; private set; }

		public bool IsFinished { get; private set; }

		public int FinishedFrame { get; private set; }

		/// <summary>
		/// 位置入れ替えコミット
		/// </summary>
		public bool Commit (PlayerBuilding secondTarget)
		{
			if (this.IsFinished) {
				throw new InvalidOperationException ("Already finished.");
			}

			// If the swap is refused, false is returned and the mode stays open with SecondTarget
			// unset.
			if (!this.Target.PlayerBuilding.ReplacePositionWith (secondTarget)) {
				return false;
			}

			this.SecondTarget = secondTarget;

			// 建物アクティビティ
			this.Context.PlayerActivities.ExchangeBuildingLocation (this.Target.PlayerBuilding.Id, 1); 

			// The exchange activity is recorded under the first building's id only, with count 1.
			this.OnFinished (true);

			return true;
		}

		public void Cancel ()
		{
			if (this.IsFinished) {
				throw new InvalidOperationException ("Already finished.");
			}

			this.OnFinished (false);
		}

		void OnFinished (bool commited)
		{
			this.IsFinished = true;
			this.FinishedFrame = UnityEngine.Time.frameCount;

			// The target receives the second building alongside the commit flag.
			this.Target.OnModeFinished (this, commited, this.SecondTarget);
			if (this.OnModeFinished != null) {
				this.OnModeFinished (this);
			}

			this.Context = null;
			this.Target = null;
			this.SecondTarget = null;
		}

		/// <summary>
		/// 入れ替え候補を取得
		/// </summary>
		public IEnumerable<int> GetTargetableSections ()
		{
			List<int> result = new List<int> ();
			// Both the occupied buildings and the vacant sections are queried once and reused for
			// every candidate.
			var playerBuildings = this.Context.PlayerBuildings.GetAllInScene (this.SceneId, this.Target.LaneType, true, false);
			var vacantSections = this.Context.PlayerBuildings.GetVacantSections (this.Target.LaneType, this.SceneId);

			foreach (var playerBuilding in playerBuildings) {
				// 隣に並ぶ場合
				if (this.Target.PlayerBuilding.RightSection == playerBuilding.LeftSection) {
					// A building directly touching the target on either side qualifies whatever
					// its width.
					for (int i = playerBuilding.LeftSection; i < playerBuilding.RightSection; i++) {
						result.Add (i);
					}
					continue;
				}
				if (playerBuilding.RightSection == this.Target.PlayerBuilding.LeftSection) {
					for (int i = playerBuilding.LeftSection; i < playerBuilding.RightSection; i++) {
						result.Add (i);
					}
					continue;
				}

				// サイズが同じ場合
				if (this.Target.SectionWidth == playerBuilding.Width) {
					// Equal width means the two can always trade places.
					for (int i = playerBuilding.LeftSection; i < playerBuilding.RightSection; i++) {
						result.Add (i);
					}
					continue;
				}

				// 遷移元が遷移対象より広い場合
				if (this.Target.SectionWidth < playerBuilding.Width) {
					// The wider candidate must fit where the target sits.
					if (this.CheckReplacementBuilding (playerBuilding, this.Target.PlayerBuilding, vacantSections)) {
						for (int i = playerBuilding.LeftSection; i < playerBuilding.RightSection; i++) {
							result.Add (i);
						}
					}
					continue;
				}

				//  遷移対象が遷移元より広い場合
				if (playerBuilding.Width < this.Target.SectionWidth) {
					// The wider target must fit where the candidate sits.
					if (this.CheckReplacementBuilding (this.Target.PlayerBuilding, playerBuilding, vacantSections)) {
						for (int i = playerBuilding.LeftSection; i < playerBuilding.RightSection; i++) {
							result.Add (i);
						}
					}
					continue;
				}

			}
			return result;
		}

		/// <summary>
		/// 入れ替え可能かチェックを行う
		/// AA.BBB -> BBB.AA
		/// </summary>
		bool CheckReplacementBuilding (PlayerBuilding wide, PlayerBuilding narrow, HashSet<int> vacantSections)
		{
			// Counts a run of usable sections: those inside the narrow building, or vacant.
			int matched = 0;
			// The number of extra sections the wide building needs beyond the narrow one.
			int margin = wide.Width - narrow.Width;
			// First tries extending to the right. Example: narrow 5..7 and wide width 3 give
			// margin 1, so 5..7 is scanned; 5 and 6 lie inside, and if 7 is vacant the run reaches
			// 3 and the result is true.
			for (int i = narrow.LeftSection; i < narrow.RightSection + margin; i++) {
				if (i < narrow.RightSection || vacantSections.Contains (i)) {
					matched++;
					if (matched == wide.Width) {
						return true;
					}
				} else {
					// A non-vacant section outside the narrow building resets the run.
					matched = 0;
					continue;
				}
			}
			matched = 0;

			// Then tries extending to the left over the margin; in the same example, 4 must be
			// vacant and 5 and 6 are inside.
			for (int i = narrow.LeftSection - margin; i < narrow.RightSection; i++) {
				if (narrow.LeftSection <= i || vacantSections.Contains (i)) {
					matched++;
					if (matched == wide.Width) {
						return true;
					}
				} else {
					matched = 0;
					continue;
				}
			}
			return false;
		}
	}
}
