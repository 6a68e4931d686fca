/*
 * Holds one row of the news_badge_counts table: a count plus a start and end time.
 * IsWithinDisplayTerm tells whether a given moment falls inside that window, with both ends
 * included. The parameterless overload passes LSDateTime.LocalNow to the overload that takes a
 * time, so both share one boundary check. The four Column-marked fields are the stored state, and
 * the properties, Equals, GetHashCode, ToString and the nested accessor provider all work on those
 * same fields. The id stays null until assigned, and Id throws until then.
 */
using System;
using TallaZa.Data;
using TallaZa.Data.SQLite;

/// <summary>
/// 新着件数
/// </summary>
[Table("news_badge_counts", 
       OptIn = true, 
       MappedFieldAccessorProviderType = typeof(MappedFieldAccessorProvider), 
       CheckCollationAttribute = false, 
       CheckPrimaryKeyAttribute = true, 
       CheckAutoIncrementAttribute = false, 
       CheckIndexedAttribute = false, 
       CheckNotNullAttribute = false, 
       CheckMaxStringLengthAttribute = false)]
public class NewsBadgeCount : IEntity, IIdAssignableEntity, IHasContext<GameContext>
{
    #region 属性

    /// <summary>
    /// Only the id is nullable. The other three fields default to 0 and DateTime.MinValue until
    /// they are set.
    /// </summary>
    [Column("id"), PrimaryKey]
    protected int? _id;

    /// <summary>
    /// 件数
    /// </summary>
    [Column("count")]
    protected int _count;

    /// <summary>
    /// 開始時刻
    /// </summary>
    [Column("start_datetime")]
    protected DateTime _startDatetime;

    /// <summary>
    /// 終了時刻
    /// </summary>
    [Column("end_datetime")]
    protected DateTime _endDatetime;

    #endregion

    #region コンストラクタ

    /// <summary>
    /// Leaves start and end at DateTime.MinValue, so a fresh instance is within its term only at
    /// that exact moment.
    /// </summary>
    public NewsBadgeCount()
    {
    }
    
    /// <summary>
    /// 現在日時がこの New・バッジ件数情報 の表示有効期間内かどうかを返します。
    /// 
    /// 日時は開始時刻または終了時刻と同じ場合も含み、
    /// 端末のローカル日時をベースに判定します。
    /// </summary>
    /// <returns>
    /// 正：この New・バッジ件数情報の表示有効期間内の場合
    /// 負：それ以外の場合
    /// </returns>
    public bool IsWithinDisplayTerm()
    {
        return IsWithinDisplayTerm(LSDateTime.LocalNow);
    }

    /// <summary>
    /// 指定した日時がこの New・バッジ件数情報 の表示有効期間内かどうかを返します。
    /// 
    /// 日時は開始時刻または終了時刻と同じ場合も含みます。
    /// </summary>
    /// <param name="time">判定する日時</param>
    /// <returns>
    /// 正：この New・バッジ件数情報の表示有効期間内の場合
    /// 負：それ以外の場合
    /// </returns>
    public bool IsWithinDisplayTerm(DateTime time)
    {
        // Both tests are strict, so each boundary counts as inside. With start 10:00 and end
        // 12:00, a time of 12:00 gives true and 12:00:01 gives false. If start is later than end,
        // no time passes both tests and the result is always false. DateTime comparison uses ticks
        // only, so the Kind of the values plays no part.
        if (time < this.StartDatetime)
        {
            return false;
        }
        if (time > this.EndDatetime)
        {
            return false;
        }
        return true;
    }
    #endregion

    #region IEntity の実装

    public GameContext Context
    {
        get;
        set;
    }

    /// <summary>
    /// Throws while _id is null, so read IdAssigned first.
    /// </summary>
    public virtual int Id
    {
        get { if (!_id.HasValue) { throw new InvalidOperationException("Id not yet assigned."); } return _id.Value; } 
        set { _id = value; }
    }

    public bool IdAssigned
    {
        get { return _id.HasValue; }
    }

    /// <summary> 件数</summary>
    public int Count
    {
        get { return _count; }
        set { _count = value; }
    }

    /// <summary> 開始時刻</summary>
    public DateTime StartDatetime
    {
        get { return _startDatetime; }
        set { _startDatetime = value; }
    }

    /// <summary> 終了時刻</summary>
    public DateTime EndDatetime
    {
        get { return _endDatetime; }
        set { _endDatetime = value; }
    }
    #endregion

    #region equals、hashCode、toString の実装

    /// <summary>
    /// Requires the exact NewsBadgeCount type and compares all four fields, id included.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (obj == null) { return false; }
        if (object.ReferenceEquals(this, obj)) { return true; }
        if (obj.GetType() != typeof(NewsBadgeCount)) { return false; }
        NewsBadgeCount target = (NewsBadgeCount)obj;
        return (_id == target._id) &&
                (_count == target._count) &&
                (_startDatetime == target._startDatetime) &&
                (_endDatetime == target._endDatetime);
    }

    public override int GetHashCode()
    {
        // XOR of the fields Equals compares, so equal objects hash alike; a null _id adds 0.
        return _id.GetHashCode() ^
                _count.GetHashCode() ^
                _startDatetime.GetHashCode() ^
                _endDatetime.GetHashCode();
    }

    public override string ToString()
    {
        // An unassigned id prints as empty text after "_id=".
        return "[NewsBadgeCount: " +
            " _id=" + _id +
            ", _count=" + _count +
            ", _startDatetime=" + _startDatetime +
            ", _endDatetime=" + _endDatetime +
            "]";
    }

    #endregion

    #region MappedFieldAccessorProvider

    /// <summary>
    /// フィールドの Getter/Setter を返すクラス
    /// </summary>
    private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
    {
        public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            // Returns a delegate that reads the named field from an object cast to NewsBadgeCount.
            // The _id delegate yields null when no id is assigned.
            switch (propOrFieldInfo.Name)
            {
                case "_id": return (obj) => ((NewsBadgeCount)obj)._id;
                case "_count": return (obj) => ((NewsBadgeCount)obj)._count;
                case "_startDatetime": return (obj) => ((NewsBadgeCount)obj)._startDatetime;
                case "_endDatetime": return (obj) => ((NewsBadgeCount)obj)._endDatetime;
            }
            // Names other than the four mapped fields end up here.
            throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
        }

        public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            // Each setter unboxes with the field's exact type. The count must arrive as a boxed
            // int and the times as boxed DateTime values, and a null value throws rather than
            // clearing a field.
            switch (propOrFieldInfo.Name)
            {
                case "_id": return (obj, val) => ((NewsBadgeCount)obj)._id = (int)val;
                case "_count": return (obj, val) => ((NewsBadgeCount)obj)._count = (int)val;
                case "_startDatetime": return (obj, val) => ((NewsBadgeCount)obj)._startDatetime = (DateTime)val;
                case "_endDatetime": return (obj, val) => ((NewsBadgeCount)obj)._endDatetime = (DateTime)val;
            }
            throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
        }
    }
    #endregion
}
