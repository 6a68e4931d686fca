/*
 * Maps one row of player_news_badge_counts, recording which news badge count it refers to and
 * whether the player has read it. Public setters raise PropertyChanged only when the value really
 * changes. The nested provider gives the mapping layer a get delegate and a set delegate for each
 * column field, chosen by field name.
 */
using System;
using System.ComponentModel;
using TallaZa.Data;
using TallaZa.Data.SQLite;

/// <summary>
/// お知らせバッジ（news_badge_counts）ごとに、プレイヤーが既に見たか。
/// </summary>
[Table("player_news_badge_counts", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(PlayerNewsBadgeCount.MappedFieldAccessorProvider))]
public class PlayerNewsBadgeCount : INotifyPropertyChanged, IEntity, IIdAssignableEntity, IHasContext<StreetContext>
{
	/// <summary>
	/// Stays null until an id is assigned, either by the id constructor or by the Id setter;
	/// IdAssigned reports which of the two states holds.
	/// </summary>
	[PrimaryKey]
	[Column("id")]
	protected int? _id;
	[Column("news_badge_count_id")]
	protected int _newsBadgeCountId;
	/// <summary>
	/// Nullable so that a null column can be loaded; IsRead reads null as false.
	/// </summary>
	[Column("is_read")]
	protected bool? _isRead;

	public event PropertyChangedEventHandler PropertyChanged;

	public PlayerNewsBadgeCount()
	{
	}

	/// <summary>まだ見ていない状態で作る</summary>
	public PlayerNewsBadgeCount(int id, NewsBadgeCount masterNewsBadgeCountItem)
	{
		// A null master throws before any field is set, so no half-filled row is made.
		if (masterNewsBadgeCountItem == null)
			throw new ArgumentNullException("masterNewsBadgeCountItem");
		_id = id;
		_newsBadgeCountId = masterNewsBadgeCountItem.Id;
		_isRead = false;
	}

	public StreetContext Context { get; set; }

	public virtual int Id
	{
		get
		{
			// Reading Id before an id is assigned throws InvalidOperationException, so check
			// IdAssigned first when unsure. The setter raises no PropertyChanged.
			if (_id == null)
				throw new InvalidOperationException("Id not yet assigned.");
			return _id.Value;
		}
		set { _id = value; }
	}

	public bool IdAssigned { get { return _id != null; } }

	public int NewsBadgeCountId
	{
		get { return _newsBadgeCountId; }
		set
		{
			if (value != _newsBadgeCountId) {
				_newsBadgeCountId = value;
				OnPropertyChanged("NewsBadgeCountId");
			}
		}
	}

	public bool IsRead
	{
		get { return _isRead ?? false; }
		set
		{
			// This compares a bool with a bool?, so while _isRead is null, even setting false
			// counts as a change: the field becomes false and IsRead is raised, although the
			// getter already returned false.
			if (value != _isRead) {
				_isRead = value;
				OnPropertyChanged("IsRead");
			}
		}
	}

	protected void OnPropertyChanged(string propName)
	{
		// The handler is copied first so that the null check and the call use the same delegate.
		var handler = PropertyChanged;
		if (handler != null)
			handler(this, new PropertyChangedEventArgs(propName));
	}

	private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
	{
		public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name)
			{
			case "_id": return obj => ((PlayerNewsBadgeCount)obj)._id;
			case "_newsBadgeCountId": return obj => ((PlayerNewsBadgeCount)obj)._newsBadgeCountId;
			case "_isRead": return obj => ((PlayerNewsBadgeCount)obj)._isRead;
			}
			throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}

		public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name)
			{
			// The value is unboxed with (int), so it must be a boxed int; only _isRead also
			// accepts null here.
			case "_id": return (obj, val) => ((PlayerNewsBadgeCount)obj)._id = (int)val;
			case "_newsBadgeCountId": return (obj, val) => ((PlayerNewsBadgeCount)obj)._newsBadgeCountId = (int)val;
			case "_isRead": return (obj, val) => ((PlayerNewsBadgeCount)obj)._isRead = (bool?)val;
			}
			throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}
	}
}
