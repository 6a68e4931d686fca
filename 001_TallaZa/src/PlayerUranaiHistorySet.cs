/*
 * Stores Uranai results and keeps a second view of them, sorted newest first. Initialize fills the
 * sorted list from the loaded entities and trims the history to 1000. The OnNewEntity,
 * OnRemovedEntry and OnClearing overrides keep the sorted list in step with the base set.
 * ReverseSortKeyByCreated orders entries by Created descending, breaking ties by Id ascending.
 */
using System;
using System.Collections.Generic;
using TallaZa.Data;
using TallaZa.Data.SQLite;
using System.Linq;

// 占いの出力情報
public class PlayerUranaiHistorySet : ChangeableEntitySetBase<StreetContext, PlayerUranaiHistory>
{
	private const int MAX_HISTORY_COUNT = 1000; // 1000件を超えた場合は1000件以降を古い順に削除する
	
	/// <summary>
	/// Each key holds the Id and Created values the entity had when it was inserted.
	/// </summary>
	private SortedList<ReverseSortKeyByCreated, PlayerUranaiHistory> entitiesSortedDescendingByCreated;
	
	
	[Generated]
	public PlayerUranaiHistorySet(StreetContext context, SQLiteConnection dbConnection) : base(context, dbConnection)
	{
		this.Initialize_Generated();
		
		this.Initialize();
	}
	
	[Generated]
	public PlayerUranaiHistorySet(StreetContext context, IEnumerable<PlayerUranaiHistory> entities) : base(context, entities)
	{
		this.Initialize_Generated();
		
		this.Initialize();
	}
	
	[Generated]
	public PlayerUranaiHistorySet(StreetContext context) : base(context)
	{
		this.Initialize_Generated();
		
		this.Initialize();
	}
	
	[Generated]
	private void Initialize_Generated()
	{
		// 特になし
	}
	
	
	private void Initialize()
	{
		this.entitiesSortedDescendingByCreated = new SortedList<ReverseSortKeyByCreated, PlayerUranaiHistory>();
		for (var i = 0; i < this.Count; ++ i) {
			var entity = this.Entities[i];
			this.entitiesSortedDescendingByCreated.Add(new ReverseSortKeyByCreated(entity), entity);
		}
		
		// Cleanup runs only after the sorted list exists and is filled, so the removal hook has
		// keys to remove.
		this.Cleanup();
	}
	
	// 新しく占った情報を記録
	public void Add(GachaItem wonItem)
	{
		// A null item throws, and the result's Created time comes from JapanNow.
		if (wonItem == null) throw new ArgumentNullException("wonItem");
		
		var entity = new PlayerUranaiHistory
		{
			ResultGachaItemId = wonItem.Id,
			Created = LSDateTime.JapanNow
		};
		this.AddInternal(entity);
	}
	
	public IList<PlayerUranaiHistory> OrderByCreatedDescending()
	{
		// SortedList.Values is a read-only live view, so it reflects later adds and removals
		// without a new call.
		return this.entitiesSortedDescendingByCreated.Values;
	}
	
	/// <summary>
	/// Works directly on the database table and does not touch any in-memory set.
	/// </summary>
	public static void OnGachaItemUpdated(SQLiteConnection dbConnection)
	{
		dbConnection.DeleteAll<PlayerUranaiHistory>();
	}
	
	private void Cleanup()
	{
		if (this.Count <= MAX_HISTORY_COUNT) return;
		
		// Keeps the 1000 newest entries. With 1005 stored, the 5 oldest are removed.
		var itemsToBeRemoved = this.Entities.OrderByDescending(x => x.Created).Skip(MAX_HISTORY_COUNT).ToList();
		foreach (var item in itemsToBeRemoved) {
			this.RemoveInternal(item);
		}
	}

	protected override void OnClearing(IList<PlayerUranaiHistory> entities)
	{
		base.OnClearing(entities);
		
		this.entitiesSortedDescendingByCreated.Clear();
	}
	
	
	protected override void OnNewEntity(PlayerUranaiHistory entity)
	{
		base.OnNewEntity(entity);
		
		this.entitiesSortedDescendingByCreated.Add(new ReverseSortKeyByCreated(entity), entity);
	}
	
	protected override void OnRemovedEntry(PlayerUranaiHistory entity)
	{
		base.OnRemovedEntry(entity);
		
		// A new key finds the entry only while the entity's Id and Created still match the values
		// they had at insertion.
		this.entitiesSortedDescendingByCreated.Remove(new ReverseSortKeyByCreated(entity));
	}
	
	
	private class ReverseSortKeyByCreated : IComparable<ReverseSortKeyByCreated>
	{
		public ReverseSortKeyByCreated(PlayerUranaiHistory entity)
		{
			this.Id = entity.Id;
			this.Created = entity.Created;
		}
		
		public int Id { get; set; }
		public DateTime Created { get; set; }

		/// <summary>
		/// 10:00 sorts before 9:00. Entries with equal Created times sort as Id 3 before Id 7.
		/// </summary>
		public int CompareTo(ReverseSortKeyByCreated other)
		{
			if (this.Created == other.Created) {
				return this.Id.CompareTo(other.Id);
			}
			//DESC
			return -this.Created.CompareTo(other.Created);
		}
		
		public override bool Equals(object obj)
		{
			if (obj == null) return false;
			if (ReferenceEquals(this, obj)) return true;
			if (obj.GetType() != typeof(ReverseSortKeyByCreated)) return false;
			var other = (ReverseSortKeyByCreated)obj;
			return this.Id == other.Id && this.Created == other.Created;
		}
		
		public override int GetHashCode()
		{
			// The hash uses the same two fields as Equals, so equal keys hash alike.
			return this.Id.GetHashCode() ^ this.Created.GetHashCode();
		}
	}
}
