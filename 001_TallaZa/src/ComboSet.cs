/*
 * Finds the combos a building takes part in. Each combo names up to five buildings, one per
 * column, and each column gets its own lookup. Searcher queries all five lookups for the
 * building's id and merges the hits into one set without duplicates, and GetCombosContaining wraps
 * one such search.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;
using TallaZa.Data.SQLite;

/// <summary>
/// コンボテーブルの集合
/// </summary>
public class ComboSet : DbEntitySet<GameContext, Combo>
{
	/// <summary>
	/// Each of the five lookups indexes one building column, so one building id can match different
	/// combos in each.
	/// </summary>
	private IEntityLookup<int, Combo> lookupByBuildingId1;
	private IEntityLookup<int, Combo> lookupByBuildingId2;
	private IEntityLookup<int, Combo> lookupByBuildingId3;
	private IEntityLookup<int, Combo> lookupByBuildingId4;
	private IEntityLookup<int, Combo> lookupByBuildingId5;

	public ComboSet(GameContext context, SQLiteConnection dbConnection) : base(context, dbConnection)
	{
		Initialize_Generated();
	}

	public ComboSet(GameContext context, IEnumerable<Combo> entities) : base(context, entities)
	{
		Initialize_Generated();
	}

	public ComboSet(GameContext context) : base(context)
	{
		Initialize_Generated();
	}

	#region 検索メソッド

	/// <summary>
	/// Makes a fresh Searcher per call, so results from one call are not shared with another.
	/// </summary>
	public IEnumerable<Combo> GetCombosContaining(Building building)
	{
		ComboSet.Searcher searcher = this.GetSearcher();
		searcher.SetTarget(building);
		return searcher.Result;
	}

	public Searcher GetSearcher()
	{
		return new Searcher(this);
	}

	/// <summary>
	/// Maps the slot number 1 to 5 onto its column lookup. Any other index throws
	/// IndexOutOfRangeException.
	/// </summary>
	private EntityLookupResult<Combo> FindAllByBuildingId(int index, int buildingId)
	{
		switch (index) {
		case  1: return this.FindAllByBuildingId1(buildingId);
		case  2: return this.FindAllByBuildingId2(buildingId);
		case  3: return this.FindAllByBuildingId3(buildingId);
		case  4: return this.FindAllByBuildingId4(buildingId);
		case  5: return this.FindAllByBuildingId5(buildingId);
		default: throw new IndexOutOfRangeException();
		}
	}
	#endregion

	private void Initialize_Generated()
	{
		lookupByBuildingId1 = this.MakeLookup<int>("BuildingId1", x => x.BuildingId1, null);
		lookupByBuildingId2 = this.MakeLookup<int>("BuildingId2", x => x.BuildingId2, null);
		lookupByBuildingId3 = this.MakeLookup<int>("BuildingId3", x => x.BuildingId3, null);
		// Columns 4 and 5 are built with MakeLookupIgnoringNull, unlike columns 1 to 3.
		lookupByBuildingId4 = this.MakeLookupIgnoringNull<int>("BuildingId4", x => x.BuildingId4, null);
		lookupByBuildingId5 = this.MakeLookupIgnoringNull<int>("BuildingId5", x => x.BuildingId5, null);
	}

	public Combo FindByBuildingId1(int key)
	{
		return lookupByBuildingId1[key].FirstOrDefault();
	}

	public EntityLookupResult<Combo> FindAllByBuildingId1(int key)
	{
		return lookupByBuildingId1[key];
	}

	public Combo FindByBuildingId2(int key)
	{
		return lookupByBuildingId2[key].FirstOrDefault();
	}

	public EntityLookupResult<Combo> FindAllByBuildingId2(int key)
	{
		return lookupByBuildingId2[key];
	}

	public Combo FindByBuildingId3(int key)
	{
		return lookupByBuildingId3[key].FirstOrDefault();
	}

	public EntityLookupResult<Combo> FindAllByBuildingId3(int key)
	{
		return lookupByBuildingId3[key];
	}

	public Combo FindByBuildingId4(int key)
	{
		return lookupByBuildingId4[key].FirstOrDefault();
	}

	public EntityLookupResult<Combo> FindAllByBuildingId4(int key)
	{
		return lookupByBuildingId4[key];
	}

	public Combo FindByBuildingId5(int key)
	{
		return lookupByBuildingId5[key].FirstOrDefault();
	}

	public EntityLookupResult<Combo> FindAllByBuildingId5(int key)
	{
		return lookupByBuildingId5[key];
	}

	#region サブクラス

	/// <summary>
	/// Comboクラスの検索をサポートするためのサブクラス
	/// </summary>
	public class Searcher
	{
		private readonly ComboSet comboSet;
		/// <summary>
		/// The set uses an EntityIdEqualityComparer, so a combo that lists the building in more
		/// than one column is stored once, as the comparer judges.
		/// </summary>
		private readonly HashSet<Combo> resultSet;

		/// <summary>
		/// A null ComboSet is rejected here at once, and not later inside SetTarget.
		/// </summary>
		public Searcher(ComboSet comboSet)
		{
			if (comboSet == null) {
				throw new ArgumentNullException("comboSet");
			}

			this.comboSet = comboSet;
			this.resultSet = new HashSet<Combo>(new EntityIdEqualityComparer<Combo>());
		}

		/// <summary>
		/// Exposes the live result set, so a later SetTarget changes what a caller still holding
		/// this value sees.
		/// </summary>
		public IEnumerable<Combo> Result
		{
			get {
				return this.resultSet;
			}
		}

		/// <summary>
		/// 建物をもとに検索条件をセットし、結果リストを更新する
		/// </summary>
		public void SetTarget(Building building)
		{
			// Clearing first keeps results of an earlier target out of this one. A null building
			// throws when its Id is read below.
			this.resultSet.Clear();

			// The loop bounds match the five cases of FindAllByBuildingId. A building in column 2
			// of combo A and column 4 of combos A and B gives A and B.
			for (int i = 1; i <= 5; i++) {
				var lookup = this.comboSet.FindAllByBuildingId(i, building.Id);
				foreach (var c in lookup) {
					this.resultSet.Add(c);
				}
			}
		}
	}

	#endregion
}
