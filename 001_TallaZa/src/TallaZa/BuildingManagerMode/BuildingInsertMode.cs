/*
 * Drives an interactive move of a group of player buildings along one lane of a scene. The caller
 * feeds pointer positions to InsertTo, which decides where the group would land, asks the building
 * store for a preview of the resulting moves, and reports them through Target and
 * OnPositionChanged. A section map keyed by boundary records what occupies each one-section cell
 * and how much free space lies on each side. It is rebuilt after every accepted preview and drives
 * both GetTargetableSections and the insert decisions. Commit replays the last accepted preview
 * with the preview flag off and Cancel discards it; either ends the mode, after which InsertTo,
 * Commit and Cancel throw.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

using TallaZa.Data;

namespace TallaZa.BuildingManagerMode
{
	public class BuildingInsertMode : IBuildingManagerMode
	{
		// CanPopItemはTargetにできない
		HashSet<int> playerCanPopItemSections;

		// 挿入対象の建物セット
		HashSet<PlayerBuilding> targetPlayerBuildingSet;

		// 挿入対象の左端の位置
		int targetNewLeftSection;
		/// <summary>
		/// Exclusive right edge of the group, always targetNewLeftSection plus Target.SectionWidth;
		/// CreateSectionMap marks cells in [left, right) as Target, so both must be set before the
		/// map is rebuilt.
		/// </summary>
		int targetNewRightSection;

		/// <summary>
		/// Keyed by boundary from LandX1 - 1 to LandX2; each entry describes the one-section cell
		/// to its right, so entry 5 covers [5, 6).
		/// </summary>
		Dictionary<int, SectionEntry> sectionMap;

		// 両端の建物
		PlayerBuilding leftEdgeEntity;
		/// <summary>
		/// Leftmost and rightmost target buildings, fixed at construction; the left one's previewed
		/// position gives targetNewLeftSection, and both widths set the snap point in
		/// OnInsertToEmptySection.
		/// </summary>
		PlayerBuilding rightEdgeEntity;

		// 未commitの状態
		int? uncommitedLeftEdgeSection = null;
		/// <summary>
		/// Arguments of the last InsertPosition preview that succeeded; both stay null until one
		/// does.
		/// </summary>
		int? uncommitedDivisionOffset = null;


		// セクションの種類
		enum SectionType
		{
			AreaEnd,     // エリアの左右端
			Empty,       // 空き間
			CanPopItem,  // PlayerCanPopItemが表示中
			Building,    // 建物
			Target,      // ターゲットが動いたあとの、空け場所
		}

		// エリア端、CanPopItem発生区間、建物、空き間を表す
		class SectionEntry
		{
			public int Section { get; set; }
			/// <summary>
			/// A building only overwrites Empty, so Target and CanPopItem cells keep their type
			/// even when a building covers them.
			/// </summary>
			public SectionType NextRightSectionType { get; set; }
			/// <summary>
			/// Building covering this cell in the current preview, or null.
			/// </summary>
			public BuildingEntry NextRightSectionBuilding { get; set; }
			/// <summary>
			/// Length of the unbroken run of Empty or Target cells directly left or right of this
			/// boundary; any other cell type ends the run.
			/// </summary>
			public int ContiguousLeftEmptyCount { get; set; }
			public int ContiguousRightEmptyCount { get; set; }
			/// <summary>
			/// Empty or Target cells between this boundary and the nearest AreaEnd or CanPopItem on
			/// that side, counted across buildings, i.e. space reachable by pushing buildings.
			/// </summary>
			public int EmptyCountToNextLeftUnmovable { get; set; }
			public int EmptyCountToNextRightUnmovable { get; set; }

			public SectionEntry(int section, SectionType nextRightSectionType)
			{
				Section = section;
				NextRightSectionType = nextRightSectionType;
			}

			/// <summary>
			/// A positive direction is a left-to-right scan, which counts cells on the left, so it
			/// fills the Left count; any other value fills the Right count.
			/// </summary>
			public void SetContiguousEmptyCount(int direction, int emptyCount)
			{
				if(direction > 0)
					ContiguousLeftEmptyCount = emptyCount;
				else
					ContiguousRightEmptyCount = emptyCount;
			}

			public void SetEmptyCountToNextUnmovable(int direction, int emptyCount)
			{
				if(direction > 0)
					EmptyCountToNextLeftUnmovable = emptyCount;
				else
					EmptyCountToNextRightUnmovable = emptyCount;
			}
				

		}


		/// <summary>
		/// Pairs a building with the map entries at its previewed left and right edges, so free
		/// space around it is read from the map; either edge entry is null when the map has no key
		/// at that boundary.
		/// </summary>
		class BuildingEntry
		{


			public PlayerBuilding PlayerBuilding { get; set; }
			public SectionEntry LeftEdgeSectionEntry { get; set; }
			public SectionEntry RightEdgeSectionEntry { get; set; }

			public int Width { get{ return PlayerBuilding.Width; } }

			// 現在の左端の位置
			public int OldLeftSection { get{ return PlayerBuilding.LeftSection; } }
			/// <summary>
			/// Old values read the building's stored LeftSection, New values the previewed position
			/// given to CreateSectionMap.
			/// </summary>
			public int OldRightSection { get{ return OldLeftSection + Width; } }


			// 挿入後の左端の位置
			public int NewLeftSection { get; set; }
			public int NewRightSection { get{ return NewLeftSection + Width; } }

			/// <summary>
			/// Left free space is read at the left edge and right free space at the right edge, so
			/// the building's own cells are never counted.
			/// </summary>
			public int EmptyCountToNextLeftUnmovable { get{ return LeftEdgeSectionEntry.EmptyCountToNextLeftUnmovable; } }
			public int EmptyCountToNextRightUnmovable { get{ return RightEdgeSectionEntry.EmptyCountToNextRightUnmovable; } }

			public int ContiguousLeftEmptyCount { get{ return LeftEdgeSectionEntry.ContiguousLeftEmptyCount; } }
			public int ContiguousRightEmptyCount { get{ return RightEdgeSectionEntry.ContiguousRightEmptyCount; } }

		}



		#region  Public Members

		/// <summary>
		/// Raised after Target.OnPositionChanged each time a preview is accepted.
		/// </summary>
		public event Action<BuildingInsertMode> OnPositionChanged;
		/// <summary>
		/// Raised once, from OnFinished, after Target.OnModeFinished.
		/// </summary>
		public event Action<IBuildingManagerMode> OnModeFinished;

		public StreetContext Context { get; private set; }
		public scenes_id SceneId { get; private set; }
		public BuildingLaneType LaneType { get; private set; }
		public IBuildingInsertModeTarget Target { get; private set; }
		/// <summary>
		/// Left section for each building listeners must reposition: those moved by the latest
		/// preview at their new place, plus those moved only by the previous preview at their
		/// stored LeftSection.
		/// </summary>
		public Dictionary<PlayerBuilding, int> LastChangedBuildings { get; private set; }

		public bool IsFinished { get; private set; }
		public int FinishedFrame { get; private set; }
		/// <summary>
		/// When false, pointer positions over free cells are ignored and free cells are never
		/// listed as targetable.
		/// </summary>
		public bool IsMovingToEmptySectionEnabled { get; private set; }

		// 挿入途中の左端位置
		public int NewLeftEdgeSection{ get{ return targetNewLeftSection; } }
		public int NewRightEdgeSection{ get{ return targetNewRightSection; } }


		/// <summary>
		/// Throws ArgumentException when the target has no buildings. The group's range starts at
		/// its leftmost building's left section and spans Target.SectionWidth; the first map is
		/// built with no movements before target.OnModeStarted, so that callback sees a ready mode.
		/// </summary>
		public BuildingInsertMode(StreetContext context, scenes_id sceneId, IBuildingInsertModeTarget target, bool isMovingToEmptySectionEnabled)
		{
			Context = context;
			SceneId = sceneId;
			LaneType = target.LaneType;
			Target = target;
			IsMovingToEmptySectionEnabled = isMovingToEmptySectionEnabled;

			LastChangedBuildings = new Dictionary<PlayerBuilding, int>(new EntityIdEqualityComparer<PlayerBuilding>());

			var targetBuildings = target.GetPlayerBuildings();
			if(targetBuildings.Any() == false)
				throw new ArgumentException("Target must have player buildings.");

			targetPlayerBuildingSet = new HashSet<PlayerBuilding>(targetBuildings, new EntityIdEqualityComparer<PlayerBuilding>());
			leftEdgeEntity = BuildingObjectUtility.GetLeftEdgeEntity(targetBuildings);
			rightEdgeEntity = BuildingObjectUtility.GetRightEdgeEntity(targetBuildings);

			targetNewLeftSection = leftEdgeEntity.LeftSection;
			targetNewRightSection = targetNewLeftSection + Target.SectionWidth;


			// Taken once here; pop items spawning later are not reflected in this set.
			playerCanPopItemSections = new HashSet<int>(
				Context.PlayerCanPopItems
					.Where(x => x.SceneId == sceneId && x.IsSpawned)
					.Select(x => x.SectionNum)
			);

			// Relies on the target range set above, since CreateSectionMap reads it to mark Target
			// cells.
			sectionMap = CreateSectionMap(SceneId, LaneType, new Dictionary<PlayerBuilding, int>());


			target.OnModeStarted(this);
		}

		/// <summary>
		/// Target cells are always listed; Building cells when reachable free space on both sides
		/// totals at least SectionWidth, e.g. 1 left and 2 right with width 3; Empty cells only
		/// when moving to empty sections is enabled and the free run through the boundary fits the
		/// group. AreaEnd and CanPopItem cells are skipped.
		/// </summary>
		public IEnumerable<int> GetTargetableSections()
		{
			var list = new List<int>();
			foreach(var entry in sectionMap.Values)
			{
				if(entry.NextRightSectionType == SectionType.AreaEnd || entry.NextRightSectionType == SectionType.CanPopItem){
					continue;
				}

				if(entry.NextRightSectionType == SectionType.Empty){
					if(IsMovingToEmptySectionEnabled && entry.ContiguousLeftEmptyCount + entry.ContiguousRightEmptyCount >= Target.SectionWidth)
						list.Add(entry.Section);
				}

				if(entry.NextRightSectionType == SectionType.Building){
					if(entry.EmptyCountToNextLeftUnmovable + entry.EmptyCountToNextRightUnmovable >= Target.SectionWidth)
						list.Add(entry.Section);
				}

				if(entry.NextRightSectionType == SectionType.Target){
					list.Add(entry.Section);
				}
			}

			return list;
		}


		/// <summary>
		/// Turns a fractional pointer section into at most one preview. Positions outside [LandX1,
		/// LandX2], over a pop item or over one of the group's own buildings do nothing; over
		/// another building, the pointer's side of that building's centre and of the group's centre
		/// choose the insert side.
		/// </summary>
		public void InsertTo(float insertionSection)
		{
			if(IsFinished)
				throw new InvalidOperationException("Already finished.");

			// 挿入先が左端・右端
			var scene = Context.PlayerScenes.GetItem(SceneId, true);
			if(insertionSection < scene.LandX1 || insertionSection > scene.LandX2)
				return;

			// FloorToInt maps 4.7 to cell [4, 5); a value equal to LandX2 hits the right AreaEnd
			// entry.
			var nextRight = sectionMap[Mathf.FloorToInt(insertionSection)].NextRightSectionType;

			// 挿入先がCanPopItem
			if(nextRight == SectionType.CanPopItem)
				return;
		
			var nextRightEntry = GetNewBuildingAt(insertionSection);
			if(nextRightEntry != null)
			{
				if(IsMemberOfTarget(nextRightEntry))
				{
					return;
				}

				// すでに建物あり
				var nextRightCenter = nextRightEntry.NewLeftSection + nextRightEntry.Width / 2f;
				var targetCenter = targetNewLeftSection + Target.SectionWidth / 2f;


				if(insertionSection < nextRightCenter)
				{
					// ⇒すでに挿入済みの場合
					if(insertionSection < targetCenter)
					{
						// ⇒ 左挿入の場合
						// 左がBuilding または、左端を動かせない場合 次へ
						if(GetSectionTypeOfLeftOf(nextRightEntry) == SectionType.Building
						   || nextRightEntry.EmptyCountToNextRightUnmovable > 0
						   )
						{
							OnInsertToLeftOf(nextRightEntry);
						}else{
							// 右挿入
							OnInsertToRightOf(nextRightEntry);
						}
					}
					else
					{
						// ⇒ 右挿入の場合
						// 左に空きがないならば右へ
						if(GetSectionTypeOfLeftOf(nextRightEntry) == SectionType.Building
							   || nextRightEntry.ContiguousLeftEmptyCount < Target.SectionWidth)
						{
							// Group centre at or left of the pointer: it goes left only when that
							// side is a building or its free run is narrower than the group.
							OnInsertToLeftOf(nextRightEntry);
						}else{
							// 右挿入
							OnInsertToRightOf(nextRightEntry);
						}
					}


				}else
				{
					// ⇒すでに挿入済みの場合
					if(insertionSection < targetCenter)
					{
						// ⇒ 左挿入の場合
						// 左がBuilding または、左に空きがないならば右へ
						if(GetSectionTypeOfRightOf(nextRightEntry) == SectionType.Building
							|| nextRightEntry.ContiguousRightEmptyCount < Target.SectionWidth)
						{
							// Right half, group centre right of the pointer: goes right unless the
							// right cell is free and its run fits the whole group.
							OnInsertToRightOf(nextRightEntry);
						}else{
							// 右挿入
							OnInsertToLeftOf(nextRightEntry);
						}
					}else{
					
						// ⇒ 右挿入の場合
						// 左がBuilding または、左端を動かせない場合 次へ
						if(GetSectionTypeOfRightOf(nextRightEntry) == SectionType.Building
							|| nextRightEntry.EmptyCountToNextLeftUnmovable > 0
							)
						{
							// Right half, group centre at or left of the pointer: goes right when
							// the right cell is a building or any free space is reachable to the
							// left.
							OnInsertToRightOf(nextRightEntry);
						}else{
							// 右挿入
							OnInsertToLeftOf(nextRightEntry);
						}
					}


				}

			}else if(IsMovingToEmptySectionEnabled){
				// Unity rounds halves to the even integer, so 4.5 snaps to boundary 4.
				OnInsertToEmptySection(Mathf.RoundToInt(insertionSection));
			}
		}

		/// <summary>
		/// Places the group to end at nextRight's previewed left edge, shifted by whatever space
		/// the side it leaves cannot supply; does nothing unless reachable free space on both sides
		/// covers SectionWidth.
		/// </summary>
		void OnInsertToLeftOf(BuildingEntry nextRight)
		{
			// 挿入可能でない場合は何もしない
			if(nextRight.EmptyCountToNextLeftUnmovable + nextRight.EmptyCountToNextRightUnmovable < Target.SectionWidth)
				return;

			// With nextRight at 5 and width 3: group currently right of it with 1 reachable empty
			// to its right gives 5 - 2 = 3; group left of it with 5 empties to its left gives 5 -
			// 3 + 0 = 2, with only 1 gives 5 - 3 + 2 = 4.
			int newLeftEdgeSection;
			if(nextRight.NewLeftSection <= targetNewLeftSection)
			{
				// 現在左から左へは左端が動かない。動かす場合、空き間の長さ分の後退移動
				newLeftEdgeSection = nextRight.NewLeftSection - Mathf.Max(0, Target.SectionWidth - nextRight.EmptyCountToNextRightUnmovable);
			}else{
				// 現在右から左へは、nextRight以降は動かないので、空き間の長さ分の後退移動
				newLeftEdgeSection = nextRight.NewLeftSection - Target.SectionWidth + Mathf.Max(0, Target.SectionWidth - nextRight.EmptyCountToNextLeftUnmovable);
			}

			// Measured to nextRight's stored, not previewed, left section.
			int divisionOffset = nextRight.OldLeftSection - newLeftEdgeSection;

			OnInsert(newLeftEdgeSection, divisionOffset);
		}

		/// <summary>
		/// Mirror of OnInsertToLeftOf anchored at nextLeft's previewed right edge; e.g. nextLeft
		/// ending at 8, group right of it, width 3 and 3 reachable empties to its right gives 8.
		/// </summary>
		void OnInsertToRightOf(BuildingEntry nextLeft)
		{
			// 挿入可能でない場合は何もしない
			if(nextLeft.EmptyCountToNextLeftUnmovable + nextLeft.EmptyCountToNextRightUnmovable < Target.SectionWidth)
				return;

			int newLeftEdgeSection;
			if(nextLeft.NewLeftSection <= targetNewLeftSection)
			{
				// 現在左から右へは左端がnextLeftまで空きはないので、nextLeftの右端位置が左端
				newLeftEdgeSection = nextLeft.NewRightSection - Mathf.Max(0, Target.SectionWidth - nextLeft.EmptyCountToNextRightUnmovable);
			}else{
				// 現在右から右へは、nextLeftは動かないので、空き間の長さ分の後退移動
				newLeftEdgeSection = nextLeft.NewRightSection - Target.SectionWidth + Mathf.Max(0, Target.SectionWidth - nextLeft.EmptyCountToNextLeftUnmovable);
			}

			int divisionOffset = nextLeft.OldRightSection - newLeftEdgeSection;

			OnInsert(newLeftEdgeSection, divisionOffset);
		}

		/// <summary>
		/// Snaps the group into the unbroken free run around targetSection, which must be at least
		/// SectionWidth long.
		/// </summary>
		void OnInsertToEmptySection(int targetSection)
		{
			var entry = sectionMap[targetSection];

			// 挿入可能でない場合は何もしない
			if(entry.ContiguousLeftEmptyCount + entry.ContiguousRightEmptyCount < Target.SectionWidth)
				return;

			// 挿入した建物の左端
			int newLeftEdgeSection;
			int divisionOffset;

			int targetSectionInt = Mathf.RoundToInt(targetSection);


			// A pointer left of the group's centre centres the leftmost building on it with offset
			// 0; otherwise the rightmost building is centred on it, with offset SectionWidth.
			var targetCenter = targetNewLeftSection + Target.SectionWidth / 2f;

			// 空き間の中央寄りの枠を考える
			if(targetSection < targetCenter)
			{
				// ターゲットが左位置
				newLeftEdgeSection = Mathf.RoundToInt(targetSection - leftEdgeEntity.Width / 2f);
				divisionOffset = 0;
			}else{
				// ターゲットが右位置
				newLeftEdgeSection = Mathf.RoundToInt(targetSection + rightEdgeEntity.Width / 2f) - Target.SectionWidth;
				divisionOffset = Target.SectionWidth;
			}

			// 左挿入
			newLeftEdgeSection = Mathf.Clamp(
				newLeftEdgeSection,
				targetSectionInt - entry.ContiguousLeftEmptyCount,
				targetSectionInt + entry.ContiguousRightEmptyCount - Target.SectionWidth
			);

			// The clamp keeps the group inside the run: targetSection 6 with 2 free cells left, 4
			// right and width 3 allows edges 4 to 7, and a leftmost building of width 2 gives raw
			// edge 5, which is kept.
			OnInsert(newLeftEdgeSection, divisionOffset);
		}


		/// <summary>
		/// Requests a preview (last argument true); on failure nothing changes. On success it
		/// rebuilds LastChangedBuildings, the group range and the section map in that order, then
		/// notifies Target and OnPositionChanged.
		/// </summary>
		void OnInsert(int leftEdgeSection, int divisionOffset)
		{
			Dictionary<PlayerBuilding, int> buildingMovements;
			bool success = Context.PlayerBuildings.InsertPosition(Target.GetPlayerBuildings(), leftEdgeSection, divisionOffset, out buildingMovements, true);
			if(!success)
				return;

			// 挿入後の位置に全部いどうしMap
			var oldMovements = LastChangedBuildings;
			// Previous entries whose value differs from the stored LeftSection are re-recorded at
			// the stored LeftSection, so a building moved 4 to 7 last time but not now is reported
			// as 4.
			LastChangedBuildings = new Dictionary<PlayerBuilding, int>(new EntityIdEqualityComparer<PlayerBuilding>());

			// 挿入前からの差分だけを記憶する
			foreach(var playerBuilding in oldMovements.Keys)
			{
				if(oldMovements[playerBuilding] != playerBuilding.LeftSection)
				{
					LastChangedBuildings[playerBuilding] = playerBuilding.LeftSection;
				}
			}

			// New movements overwrite those reset entries, so a building moved by both previews
			// ends at its newest place.
			AddRangeToDictionary(buildingMovements, LastChangedBuildings);

			// The group follows its leftmost building; if the preview did not move it, its stored
			// position is used.
			targetNewLeftSection = buildingMovements.ContainsKey(leftEdgeEntity)
				? buildingMovements[leftEdgeEntity]
				: leftEdgeEntity.LeftSection;

			targetNewRightSection = targetNewLeftSection + Target.SectionWidth;

			sectionMap = CreateSectionMap(SceneId, LaneType, buildingMovements);

			// Only a successful preview is remembered for Commit.
			uncommitedLeftEdgeSection = leftEdgeSection;
			uncommitedDivisionOffset = divisionOffset;


			Target.OnPositionChanged(this);

			if(OnPositionChanged != null)
				OnPositionChanged(this);
		}

		/// <summary>
		/// Without an accepted preview nothing moves. Otherwise the last preview's arguments are
		/// replayed with the flag false, the call's result and movements are not examined, and
		/// InsertBuilding is called with 1 for each target building.
		/// </summary>
		public void Commit()
		{
			if(IsFinished)
				throw new InvalidOperationException("Already finished.");


			if(uncommitedDivisionOffset == null || uncommitedLeftEdgeSection == null){
				OnFinished(true);
				return;
			}

			Dictionary<PlayerBuilding, int> movements;
			Context.PlayerBuildings.InsertPosition(Target.GetPlayerBuildings(), uncommitedLeftEdgeSection.Value, uncommitedDivisionOffset.Value, out movements, false);


			// BuildingManiaを実行し、建物全ての位置を決める
			foreach(var playerBuilding in Target.GetPlayerBuildings())
			{
				Context.PlayerActivities.InsertBuilding(playerBuilding.BuildingId, 1);
			}


			OnFinished(true);
		}

		/// <summary>
		/// Ends the mode without another InsertPosition call, so no preview is applied here.
		/// </summary>
		public void Cancel()
		{
			if(IsFinished)
				throw new InvalidOperationException("Already finished.");

			OnFinished(false);
		}

		/// <summary>
		/// Listeners are notified before references are cleared, so they can still read Context and
		/// Target; IsFinished is already set, so InsertTo, Commit and Cancel throw even inside
		/// those callbacks.
		/// </summary>
		void OnFinished(bool commited)
		{
			IsFinished = true;
			FinishedFrame = Time.frameCount;

			Target.OnModeFinished(this, commited);

			if(OnModeFinished != null)
				OnModeFinished(this);

			Context = null;
			leftEdgeEntity = rightEdgeEntity = null;
			targetPlayerBuildingSet = null;
			sectionMap = null;
			Target = null;
		}

		#endregion




		#region  Internal Utility

		BuildingEntry GetNewBuildingAt(float targetSection)
		{
			var sectionEntry = GetSectionEntry(Mathf.FloorToInt(targetSection));
			return (sectionEntry != null) ? sectionEntry.NextRightSectionBuilding : null;
		}

		bool IsMemberOfTarget(BuildingEntry entry)
		{
			return targetPlayerBuildingSet.Contains(entry.PlayerBuilding);
		}

		/// <summary>
		/// Type of the cell starting at the building's previewed right edge; a boundary outside the
		/// map counts as AreaEnd.
		/// </summary>
		SectionType GetSectionTypeOfRightOf(BuildingEntry buildingEntry)
		{
			var sectionEntry = GetSectionEntry(buildingEntry.NewRightSection);
			return (sectionEntry != null) ? sectionEntry.NextRightSectionType : SectionType.AreaEnd;
		}

		/// <summary>
		/// Type of the cell ending at the building's previewed left edge.
		/// </summary>
		SectionType GetSectionTypeOfLeftOf(BuildingEntry buildingEntry)
		{
			var sectionEntry = GetSectionEntry(buildingEntry.NewLeftSection - 1);
			return (sectionEntry != null) ? sectionEntry.NextRightSectionType : SectionType.AreaEnd;
		}

		SectionEntry GetSectionEntry(int section)
		{
			SectionEntry entry;
			return sectionMap.TryGetValue(section, out entry) ? entry : null;
		}

		/// <summary>
		/// Builds in layers: AreaEnd entries at LandX1 - 1 and LandX2, one cell per section between
		/// typed Target, CanPopItem or Empty, every lane building at its moved or stored position,
		/// then the four free-space scans. On land 0 to 10 with a building over cells 3 and 4,
		/// boundary 3 gets ContiguousLeftEmptyCount 3 and boundary 5 gets 0.
		/// </summary>
		Dictionary<int, SectionEntry> CreateSectionMap(scenes_id sceneId, BuildingLaneType laneType, Dictionary<PlayerBuilding, int> movedBuildings)
		{
			var scene = Context.PlayerScenes.GetItem(sceneId, false);

			var map = new Dictionary<int, SectionEntry>();
	
			// AreaEnd（左端）
			map.Add(scene.LandX1 - 1, new SectionEntry(scene.LandX1 - 1, SectionType.AreaEnd));


			// 空き間
			for(int section = scene.LandX1 ; section < scene.LandX2 ; ++section)
			{
				SectionType type;
				if(targetNewLeftSection <= section && section < targetNewRightSection)
				{
					// すでに挿入後の位置を決定した場合は、Targetの位置を表示する
					type = SectionType.Target;
				}else{
					type = playerCanPopItemSections.Contains(section)
						? SectionType.CanPopItem
						: SectionType.Empty;
				}
				map.Add(section, new SectionEntry(section, type));
			}

			// AreaEnd（右端）
			map.Add(scene.LandX2, new SectionEntry(scene.LandX2, SectionType.AreaEnd));

			// 建物の場合
			{
				var playerBuildings = Context.PlayerBuildings.GetAllInScene(sceneId, laneType, true, true);

				foreach(var playerBuilding in playerBuildings)
				{
					int newLeft = movedBuildings.ContainsKey(playerBuilding) ? movedBuildings[playerBuilding] : playerBuilding.LeftSection;
					int newRight = newLeft + playerBuilding.Width;
			
					SectionEntry leftEdgeEntry;
					SectionEntry rightEdgeEntry;

					var entry = new BuildingEntry{
						PlayerBuilding = playerBuilding,
						NewLeftSection = newLeft,
						LeftEdgeSectionEntry = map.TryGetValue(newLeft, out leftEdgeEntry) ? leftEdgeEntry : null,
						RightEdgeSectionEntry = map.TryGetValue(newRight, out rightEdgeEntry) ? rightEdgeEntry : null,
					};


					// SectionEntryのnext情報を埋める
					for(int i = newLeft ; i < newRight ; ++i)
					{
						SectionEntry sectionEntry;
						if(!map.TryGetValue(i, out sectionEntry))
							continue;

						// Target and CanPopItem keep priority, so the group's own cells stay
						// targetable and pop-item cells stay blocked.
						if(sectionEntry.NextRightSectionType == SectionType.Empty){
							sectionEntry.NextRightSectionType = SectionType.Building;
						}
						sectionEntry.NextRightSectionBuilding = entry;
					}

				}
			}


			// 空き間の長さを算出
			UpdateContiguousEmptyCount(scene.LandX1, scene.LandX2, map, 1);
			// Cell types are final by now; each pair is one left-to-right and one right-to-left
			// pass.
			UpdateContiguousEmptyCount(scene.LandX1, scene.LandX2, map, -1);

			UpdateEmptyCountToUnmovable(scene.LandX1, scene.LandX2, map, 1);
			UpdateEmptyCountToUnmovable(scene.LandX1, scene.LandX2, map, -1);


			return map;
		}

		/// <summary>
		/// Visits boundaries LandX1 to LandX2 in scan order, checking the cell just passed (left
		/// cell ascending, right cell descending); Empty and Target extend the count, anything else
		/// resets it. The LandX1 - 1 entry is never visited and keeps zeros.
		/// </summary>
		void UpdateContiguousEmptyCount(int minSection, int maxSection, Dictionary<int, SectionEntry> sectionMap, int direction)
		{
			int count = 0;
			// direction * x sorts ascending for 1 and descending for -1.
			foreach(var i in Enumerable.Range(minSection, maxSection - minSection + 1)
				.OrderBy(x => direction * x))
			{
				var entry = sectionMap[i];

				var subSectionType = (direction <= 0)
					? entry.NextRightSectionType
					: sectionMap[i - 1].NextRightSectionType;

				switch (subSectionType){
				case SectionType.Empty:
				case SectionType.Target:
					++count;
					break;
				case SectionType.AreaEnd:
				case SectionType.CanPopItem:
					count = 0;
					break;
				case SectionType.Building:
					count = 0;
					break;
				}

				entry.SetContiguousEmptyCount(direction, count);
			}
		}

		/// <summary>
		/// Same pass except Building cells neither count nor reset; with cells 3 and 4 built on
		/// land from 0, boundaries 3, 4 and 5 get a left count of 3 and boundary 6 gets 4.
		/// </summary>
		void UpdateEmptyCountToUnmovable(int minSection, int maxSection, Dictionary<int, SectionEntry> sectionMap, int direction)
		{
			int count = 0;
			foreach(var i in Enumerable.Range(minSection, maxSection - minSection + 1)
				.OrderBy(x => direction * x))
			{
				var entry = sectionMap[i];
				var subSectionType = (direction <= 0)
					? entry.NextRightSectionType
					: sectionMap[i - 1].NextRightSectionType;

				switch (subSectionType){
				case SectionType.Empty:
				case SectionType.Target:
					++count;
					break;
				case SectionType.AreaEnd:
				case SectionType.CanPopItem:
					count = 0;
					break;
				case SectionType.Building:
					break;
				}

				entry.SetEmptyCountToNextUnmovable(direction, count);
				subSectionType = (direction <= 0)
					? sectionMap[i - 1].NextRightSectionType
					: entry.NextRightSectionType;
			
			};


		}


		/// <summary>
		/// Overwrites keys already present in dst.
		/// </summary>
		void AddRangeToDictionary<TKey, TValue>(IDictionary<TKey, TValue> src, IDictionary<TKey, TValue> dst)
		{
			foreach(var pair in src)
			{
				dst[pair.Key] = pair.Value;
			}
		}


		#endregion
	}
}
