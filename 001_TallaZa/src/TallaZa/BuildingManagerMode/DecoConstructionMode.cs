/*
 * Lets the player pick a position for a deco and then buys and places it, returning a promise for
 * the resulting PlayerBuilding. MoveTo centres the deco on the pointer and notifies the target and
 * listeners. Commit branches on the lane: Road purchases pass the position to BuyRoad, while other
 * lanes call BuyBuilding and set LeftSection in its callback. On success the promise resolves and
 * OnFinished logs, marks construction completed and records the activity. On failure the promise
 * is rejected and the mode stays open.
 */
using System;
using System.Collections.Generic;
using TallaZa.Data;
using EVVEVEX.Promise;
using UnityEngine;

namespace TallaZa.BuildingManagerMode
{
	/// <summary>
	/// デコの配置場所を選んで購入・建設します。
	/// </summary>
	/// <remarks>
	/// IPlayerBuildingMap を実装しない点以外は
	/// BuildingMoveMode と同様です。
	/// </remarks>
	public class DecoConstructionMode : IBuildingManagerMode
	{
		/// <summary>
		/// Read once from Target.Deco at start; width, purchase and activity all use this value,
		/// and it is cleared on finish.
		/// </summary>
		Building targetDeco;

		public DecoConstructionMode (
			StreetContext context, scenes_id sceneId, BuildingLaneType laneType,
			IDecoConstructionModeTarget target, int initialLeftSection)
		{
			Context = context;
			SceneId = sceneId;
			LaneType = laneType;
			Target = target;
			// The caller supplies the starting left section.
			NewLeftEdgeSection = initialLeftSection;

			targetDeco = Target.Deco;

			target.OnModeStarted (this);
		}


		public event Action<IBuildingManagerMode> OnModeFinished;
		public event Action<DecoConstructionMode> OnPositionChanged;

		public StreetContext Context { get; private set; }
		public scenes_id SceneId { get; private set; }
		public BuildingLaneType LaneType { get; private set; }
		public IDecoConstructionModeTarget Target { get; private set; }
		public int NewLeftEdgeSection { get; private set; }

		public int NewRightEdgeSection { get { return NewLeftEdgeSection + targetDeco.Width; } }

		public bool IsFinished { get; private set; }

		public int FinishedFrame { get; private set; }

		public void MoveTo (float targetSection)
		{
			if (IsFinished) {
				throw new InvalidOperationException ("Already finished.");
			}

			var scene = Context.PlayerScenes.GetItem (SceneId, true);
			if (targetSection < scene.LandX1 || scene.LandX2 < targetSection) {
				return;
			}

			// The deco is centred on the pointer. Example: 8.3 with width 3 gives round(6.8) = 7,
			// spanning 7..10.
			NewLeftEdgeSection = Mathf.RoundToInt (targetSection - targetDeco.Width / 2f);

			Target.OnPositionChanged (this);

			if (OnPositionChanged != null) {
				OnPositionChanged (this);
			}
		}

		public IPromise<PlayerBuilding> Commit ()
		{
			if (IsFinished) {
				throw new InvalidOperationException ("Already finished.");
			}
			if (!CanCommit ()) {
				// A failed check returns an already-rejected promise without finishing the mode.
				return Promise<PlayerBuilding>.Reject ("could not commit at current position");
			}
			// Settled later from inside the purchase callback.
			var deferred = Promise.Defer<PlayerBuilding> ();

			// 配置処理開始
			if (LaneType == BuildingLaneType.Road) {
				// On success the promise is resolved first, then the mode finishes.
				Context.PlayerBuildings.BuyRoad (SceneId, targetDeco, NewLeftEdgeSection, (errorInfo, playerBuilding) => {
					if (errorInfo.type == BuyErrorInformation.ErrorType.None) {
						deferred.Resolve (playerBuilding);
						OnFinished (true, playerBuilding);
					} else {
						// Rejection leaves the mode open, so the caller can retry or cancel.
						deferred.Reject (errorInfo);
					}
				});
			} else {
				Context.PlayerBuildings.BuyBuilding (SceneId, targetDeco, (errorInfo, playerBuilding) => {
					if (errorInfo.type == BuyErrorInformation.ErrorType.None) {
						// BuyBuilding is given no position, so the tentative left section is
						// written onto the bought building afterward.
						playerBuilding.LeftSection = NewLeftEdgeSection;

						deferred.Resolve (playerBuilding);
						OnFinished (true, playerBuilding);
					} else {
						deferred.Reject (errorInfo);
					}
				});
			}

			return deferred.Promise;
		}

		public void Cancel ()
		{
			if (IsFinished) {
				throw new InvalidOperationException ("Already finished.");
			}

			OnFinished (false);
		}

		void OnFinished (bool commited, PlayerBuilding commitedBuilding = null)
		{

			// Cancelling, or committing without a building, skips logging, the status change and
			// the activity.
			if (commited && commitedBuilding != null) {
				APISingletonModel<LogActionAPI>.Instance.LogBuildingCompleted ((buildings_id)commitedBuilding.BuildingId);
				commitedBuilding.Status = player_buildings_status.ConstructCompleted;
				this.Context.PlayerActivities.ConstructBuilding (
					this.targetDeco, commitedBuilding.ConstructionCompletedAt, 1);
			}
			// The target hears before the public event, and the references are dropped last.
			IsFinished = true;
			FinishedFrame = Time.frameCount;

			Target.OnModeFinished (this, commited, commitedBuilding);
			if (OnModeFinished != null) {
				OnModeFinished (this);
			}

			Context = null;
			Target = null;
			targetDeco = null;
		}

		public IEnumerable<int> GetTargetableSections ()
		{
			if (this.LaneType == BuildingLaneType.Road) {

				if (this.targetDeco.Id == 42) {
					// なしチケットの場合
					return this.Context.PlayerBuildings.GetSectionNoDecoFloorList ();
				}
				return this.Context.PlayerBuildings.GetPutDecoFloorSectionNoList (this.targetDeco);

			} else {
				// The null is cast so the overload taking a PlayerBuilding is chosen, with no
				// buildings passed along.
				return this.Context.PlayerBuildings.GetValidVacantSections (LaneType, this.SceneId, this.targetDeco.Width, (PlayerBuilding)null);
			}

		}

		public bool CanCommit ()
		{
			// Checks the captured deco at the tentative left section in this scene.
			return Context.PlayerBuildings.CanDeployAt (SceneId, targetDeco, NewLeftEdgeSection );
		}
	}
}
