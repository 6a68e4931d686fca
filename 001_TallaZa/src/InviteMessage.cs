/*
 * Holds one row of the invite_messages table: a message text with a display window and a priority.
 * It also tests whether a given moment falls inside that window. The data layer reads and writes
 * the protected fields through the nested accessor provider that the Table attribute names.
 * Equality and hashing cover the five mapped fields and leave out Context.
 */
using System;

using TallaZa.Data;
using TallaZa.Data.SQLite;

[Table("invite_messages", OptIn=true, MappedFieldAccessorProviderType=typeof(MappedFieldAccessorProvider))]
public class InviteMessage : IEntity, IIdAssignableEntity, IHasContext<GameContext>
{
	// データクラスのフィールドは基本的に protected で、外から呼ぶ時はプロパティを使う
	[PrimaryKey]
	[Column("id")]
	protected int? _id;
	[Column("message")]
	protected string _message;
	[Column("start_datetime")]
	protected DateTime _startDatetime;
	[Column("end_datetime")]
	protected DateTime _endDatetime;
	[Column("priority")]
	protected int _priority;

	// デフォルトコンストラクタ
	public InviteMessage() {}

	/// <summary>
	/// 現在が表示期間内かどうかをチェックする.
	/// </summary>
	/// <returns>true if this instance is available this time; otherwise, false.</returns>
	public bool IsWithinValidTerm()
	{
		// This passes LSDateTime.LocalNow to the overload below, whose bounds are both inclusive.
		// With start 10:00 and end 12:00, a time of exactly 12:00 is neither before start nor
		// after end, so it returns true, while 12:00:01 returns false. If end is earlier than
		// start, no time passes.
		return IsWithinValidTerm(LSDateTime.LocalNow);
	}

	/// <summary>
	/// 指定日時が表示期間内かどうかをチェックする.
	/// </summary>
	/// <returns>true if this instance is available this time; otherwise, false.</returns>
	public bool IsWithinValidTerm(DateTime time)
	{
		// 表示開始日時になっていなければfalseを返す
		if(time < StartDatetime) { return false; }
		// 表示終了日時を過ぎていたらfalseを返す
		if(time > EndDatetime) { return false; }
		// ここまで来たらtrueを返す
		return true;
	}
	#region プロパティ
	public GameContext Context { get; set; }

	public virtual int Id {
		get {
			// Reading Id before a key is stored throws. Use IdAssigned to check first.
			if (!_id.HasValue)
				throw new InvalidOperationException("Id not yet assigned.");
			return _id.Value;
		}
		set { _id = value; }
	}

	public bool IdAssigned {
		get { return _id.HasValue; }
	}

	public string Message {
		get { return _message; }
		set { _message = value; }
	}

	public DateTime StartDatetime {
		get { return _startDatetime; }
		set { _startDatetime = value; }
	}

	public DateTime EndDatetime {
		get { return _endDatetime; }
		set { _endDatetime = value; }
	}

	public int Priority {
		get { return _priority; }
		set { _priority = value; }
	}
	#endregion プロパティ

	#region EqualsとHashCode

	public override bool Equals(object obj)
	{
		if (obj == null)
			return false;
		if (ReferenceEquals(this, obj))
			return true;
		// This exact type test keeps subclass instances from ever comparing equal.
		if (obj.GetType() != typeof(InviteMessage))
			return false;
		InviteMessage other = (InviteMessage) obj;
		// The message compares with string ==, which is ordinal and treats two null messages as
		// equal.
		return _id == other._id && _message == other._message && _startDatetime == other._startDatetime && _endDatetime == other._endDatetime && _priority == other._priority;
	}

	public override int GetHashCode()
	{
		// A null message adds 0 to the hash, which stays consistent with Equals treating two nulls
		// as equal. Changing a field while the object is a hash key makes it unreachable.
		return
			_id.GetHashCode() ^ (_message != null ? _message.GetHashCode() : 0) ^ _startDatetime.GetHashCode() ^ _endDatetime.GetHashCode() ^ _priority.GetHashCode();
	}
	#endregion EqualsとHashCode

	public override string ToString ()
	{
		return string.Format ("[InviteMessage:  _id={0}, _message={1}, _startDatetime={2}, _endDatetime={3}, _priority={4}]",_id,_message,_startDatetime,_endDatetime,_priority);
	}

	private class MappedFieldAccessorProvider : TallaZa.Data.SQLite.IMappedFieldAccessorProvider {

		public Func<object, object> GetGetFunc (PropertyOrFieldInfo propOrFieldInfo) {
			switch (propOrFieldInfo.Name) {
			case "_id":
				return obj => ((InviteMessage)obj)._id;
			case "_message":
				return obj => ((InviteMessage)obj)._message;
			case "_startDatetime":
				return obj => ((InviteMessage)obj)._startDatetime;
			case "_endDatetime":
				return obj => ((InviteMessage)obj)._endDatetime;
			case "_priority":
				return obj => ((InviteMessage)obj)._priority;

			}
			// A name outside the five mapped fields is rejected with an exception.
			throw new NotSupportedException ("not supported field: " + propOrFieldInfo.Name);
		}

		public Action<object, object> GetSetFunc (PropertyOrFieldInfo propOrFieldInfo) {
			switch (propOrFieldInfo.Name) {
			case "_id":
				// The int and DateTime setters unbox, so they need non-null values of exactly that
				// type. The _message setter casts with (string), which lets a null column value
				// through as null.
				return (obj, val) => ((InviteMessage)obj)._id = (int)val;
			case "_message":
				return (obj, val) => ((InviteMessage)obj)._message = (string)val;
			case "_startDatetime":
				return (obj, val) => ((InviteMessage)obj)._startDatetime = (DateTime)val;
			case "_endDatetime":
				return (obj, val) => ((InviteMessage)obj)._endDatetime = (DateTime)val;
			case "_priority":
				return (obj, val) => ((InviteMessage)obj)._priority = (int)val;

			}
			throw new NotSupportedException ("not supported field: " + propOrFieldInfo.Name);
		}
	} //MappedFieldAccessorProvider
}
