/*
 * Maps one row of player_notices: when a notice may next be shown, whether its incentive was
 * received, and a score used for ordering. Changes go through the property setters, which raise
 * PropertyChanged only on a real change. The helper methods below also change state only through
 * those setters. The nested provider hands the mapping layer get and set delegates, chosen by
 * field name.
 */
using System;
using System.ComponentModel;
using TallaZa.Data;
using TallaZa.Data.SQLite;

/// <summary>
/// お知らせ（notices）ごとのプレイヤーの状態：次に表示してよい時刻、特典受け取り済みか、表示順の重み。
/// </summary>
[Table("player_notices", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(PlayerNotice.MappedFieldAccessorProvider))]
public class PlayerNotice : INotifyPropertyChanged, IEntity, IIdAssignableEntity, IHasContext<GameContext>
{
	/// <summary>「3日間表示しない」の日数</summary>
	private const int DONT_SHOW_DAYS = 3;

	/// <summary>
	/// Null until an id is assigned; reading Id before that throws InvalidOperationException.
	/// </summary>
	[PrimaryKey]
	[Column("id")]
	protected int? _id;
	[Column("notice_id")]
	protected int _noticeId;
	/// <summary>
	/// A new object starts at default(DateTime), which equals DateTime.MinValue, the same value
	/// that MakeStateAsDisplayableImmediately sets.
	/// </summary>
	[Column("next_show_datetime")]
	protected DateTime _nextShowDatetime;
	[Column("received_incentive")]
	protected bool _receivedIncentive;
	[Column("sort_score")]
	protected int _sortScore;

	public event PropertyChangedEventHandler PropertyChanged;

	public GameContext Context { get; set; }

	public virtual int Id
	{
		get
		{
			if (_id == null)
				throw new InvalidOperationException("Id not yet assigned.");
			return _id.Value;
		}
		set { _id = value; }
	}

	public bool IdAssigned { get { return _id != null; } }

	public int NoticeId
	{
		get { return _noticeId; }
		set
		{
			if (value != _noticeId) {
				_noticeId = value;
				OnPropertyChanged("NoticeId");
			}
		}
	}

	/// <summary>この時刻になるまでは表示しない</summary>
	public DateTime NextShowDatetime
	{
		get { return _nextShowDatetime; }
		set
		{
			if (value != _nextShowDatetime) {
				_nextShowDatetime = value;
				OnPropertyChanged("NextShowDatetime");
			}
		}
	}

	public bool ReceivedIncentive
	{
		get { return _receivedIncentive; }
		set
		{
			if (value != _receivedIncentive) {
				_receivedIncentive = value;
				OnPropertyChanged("ReceivedIncentive");
			}
		}
	}

	/// <summary>閉じるたびに増え、大きいほど後ろに並ぶ</summary>
	public int SortScore
	{
		get { return _sortScore; }
		set
		{
			if (value != _sortScore) {
				_sortScore = value;
				OnPropertyChanged("SortScore");
			}
		}
	}

	public void AddSortScore(int score)
	{
		// Goes through the SortScore setter, so a score of 0 raises no event; for example, 4 plus
		// 1 stores 5 and raises SortScore.
		SortScore += score;
	}

	/// <summary>3日間表示しない</summary>
	public void MarkAsDontShow3Days()
	{
		// Counts three days from LSDateTime.JapanNow and keeps the time of day, so 10:30 now gives
		// 10:30 three days later.
		NextShowDatetime = LSDateTime.JapanNow.AddDays(DONT_SHOW_DAYS);
	}

	/// <summary>すぐに表示してよい状態に戻す</summary>
	public void MakeStateAsDisplayableImmediately()
	{
		// DateTime.MinValue is earlier than every other DateTime value, so it lies before any
		// current time.
		NextShowDatetime = DateTime.MinValue;
	}

	protected void OnPropertyChanged(string propName)
	{
		// Copied to a local so that the null check and the invoke see the same delegate.
		var handler = PropertyChanged;
		if (handler != null)
			handler(this, new PropertyChangedEventArgs(propName));
	}

	private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
	{
		public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			// Any name other than these five throws NotSupportedException.
			switch (propOrFieldInfo.Name)
			{
			case "_id": return obj => ((PlayerNotice)obj)._id;
			case "_noticeId": return obj => ((PlayerNotice)obj)._noticeId;
			case "_nextShowDatetime": return obj => ((PlayerNotice)obj)._nextShowDatetime;
			case "_receivedIncentive": return obj => ((PlayerNotice)obj)._receivedIncentive;
			case "_sortScore": return obj => ((PlayerNotice)obj)._sortScore;
			}
			throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}

		public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name)
			{
			case "_id": return (obj, val) => ((PlayerNotice)obj)._id = (int)val;
			case "_noticeId": return (obj, val) => ((PlayerNotice)obj)._noticeId = (int)val;
			// Unboxes straight to DateTime, so val must be a boxed DateTime and not, for example,
			// a string.
			case "_nextShowDatetime": return (obj, val) => ((PlayerNotice)obj)._nextShowDatetime = (DateTime)val;
			case "_receivedIncentive": return (obj, val) => ((PlayerNotice)obj)._receivedIncentive = (bool)val;
			case "_sortScore": return (obj, val) => ((PlayerNotice)obj)._sortScore = (int)val;
			}
			throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}
	}
}
