/*
 * Maps rows of the "notice_requires" table to single conditions that are evaluated against the
 * player's street state. IsNoticeRequires picks a check by RequiredType, uses RequiredValue as
 * that check's argument, and then flips the outcome when IsNot is set. The nested accessor
 * provider lets the data layer read and write the protected fields by name. This works the same
 * way as the provider on Notice, but this row's dates are non-nullable.
 */
using System;
using System.Runtime.CompilerServices;
using TallaZa.Data;
using TallaZa.Data.SQLite;
using System.Linq.Expressions;
using UnityEngine;

/// <summary>
/// 遷移条件リストのクラス。
/// </summary>
[Table("notice_requires", CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, OptIn = true, MappedFieldAccessorProviderType = typeof(NoticeRequire.MappedFieldAccessorProvider))]
public class NoticeRequire : IEntity, IIdAssignableEntity, IHasContext<GameContext>
{
    // fields
    [PrimaryKey, Column("id")]
    protected Nullable<int> _id;
    [Column("notice_id")]
    protected int _noticeId;
    /// <summary>
    /// Inverts the outcome of the check. Set, it makes the condition pass only when the check does
    /// not match.
    /// </summary>
    [Column("is_not")]
    protected bool _isNot;
    [Column("required_type")]
    protected int _requiredType;
    [Column("required_value")]
    protected int _requiredValue;
    [Column("created")]
    protected DateTime _created;
    [Column("modified")]
    protected DateTime _modified;

    /// <summary>
    /// コンストラクタ。
    /// </summary>
    public NoticeRequire() { }

    /// <summary>
    /// 条件を満たしているかの判定。
    /// </summary>
    /// <returns>条件を満たしている場合はtrue</returns>
    public bool IsNoticeRequires()
    {
        bool isMatched = false;
        bool isNot = IsNot;
        // Reads the street state from the global game manager, not from this entity's Context
        // property. The check therefore works even when Context was never assigned.
        StreetContext ctx = LSGameManager.GameContext.Street;
        // Any RequiredType without a case leaves isMatched false. The result then depends only on
        // IsNot: not satisfied when IsNot is false, satisfied when it is true.
        switch (RequiredType)
        {
            case 1:
                isMatched = ctx.PlayerBuildings.HasBuilding(RequiredValue);
                break;
            case 4:
                isMatched = ctx.PlayerItems.HasItem(RequiredValue);
                break;
            case 3:
                // For this type, RequiredValue selects one of four door buildings rather than
                // naming a building id directly. Values other than 2 to 5 leave isMatched false.
                switch (RequiredValue)
                {
                    case 2:
                        isMatched = ctx.PlayerBuildings.Has(buildings_id.ForestDoor, false, false, false);
                        break;
                    case 3:
                        isMatched = ctx.PlayerBuildings.Has(buildings_id.CraftDoor, false, false, false);
                        break;
                    case 4:
                        isMatched = ctx.PlayerBuildings.Has(buildings_id.SweetsDoor, false, false, false);
                        break;
                    case 5:
                        isMatched = ctx.PlayerBuildings.Has(buildings_id.WarehouseDoor, false, false, false);
                        break;
                }

                break;
            case 10:
                // Passes RequiredValue as a mission id and asks whether that mission is complete.
                isMatched = ctx.PlayerMissions.IsPlayerMissionsCompleteByMissionId(RequiredValue, true);
                break;

            case 20:
                // Elapsed time from the player's first launch to the current local time. This goes
                // negative if the local clock reads earlier than the stored launch time.
                TimeSpan ts = (LSDateTime.LocalNow) -(ctx.Player.InitialLaunchDatetime);
                // Strictly greater after truncating to whole seconds. With RequiredValue 3600, an
                // elapsed 3600.9 s truncates to 3600 and fails, while 3601.2 s passes.
                isMatched = RequiredValue < (int)ts.TotalSeconds;
                break;
        }
        // The two branches make the result isMatched XOR isNot. Matched and not inverted returns
        // true; matched and inverted returns false; unmatched and inverted returns true.
        if (
            (isMatched && isNot) ||
            (!isMatched && !isNot)
        )
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// コンテキスト
    /// </summary>
    /// <value>The context.</value>
    public GameContext Context
    {
        get;
        set;
    }
    public virtual int Id
    {
        get
        {
            // Reading Id before one is assigned throws. IdAssigned reports whether it is safe to
            // read.
            if (!_id.HasValue)
                throw new System.InvalidOperationException("Id not yet assigned.");
            return _id.Value;
        }
        set
        {
            _id = value;
        }
    }
    public bool IdAssigned
    {
        get { return _id.HasValue; }
    }
    /// <summary>
    /// お知らせID。
    /// </summary>
    public int NoticeId
    {
        get
        {
            return this._noticeId;
        }
        set
        {
            this._noticeId = value;
        }
    }
    /// <summary>
    /// 条件を反転するフラグ。
    /// </summary>
    public bool IsNot
    {
        get
        {
            return this._isNot;
        }
        set
        {
            this._isNot = value;
        }
    }
    /// <summary>
    /// 条件の種別。　
    /// </summary>
    public int RequiredType
    {
        get
        {
            return this._requiredType;
        }
        set
        {
            this._requiredType = value;
        }
    }
    /// <summary>
    /// 項目に応じた条件値。
    /// </summary>
    public int RequiredValue
    {
        get
        {
            return this._requiredValue;
        }
        set
        {
            this._requiredValue = value;
        }
    }
    /// <summary>
    /// Unlike Notice, both dates here are non-nullable. A new instance therefore holds
    /// default(DateTime) until the data layer sets it.
    /// </summary>
    public DateTime Created
    {
        get
        {
            return this._created;
        }
        set
        {
            this._created = value;
        }
    }
    public DateTime Modified
    {
        get
        {
            return this._modified;
        }
        set
        {
            this._modified = value;
        }
    }
    public override bool Equals(object obj)
    {
        if (obj == null)
            return false;
        if (object.ReferenceEquals(this, obj))
            return true;
        // Only an argument whose runtime type is exactly NoticeRequire can compare equal. The
        // comparison then covers all seven mapped fields.
        if (obj.GetType() != typeof(NoticeRequire))
            return false;
        NoticeRequire other = (NoticeRequire)(obj);
        return _id == other._id && _noticeId == other._noticeId && _isNot == other._isNot && _requiredType == other._requiredType && _requiredValue == other._requiredValue && _created == other._created && _modified == other._modified;
    }

    public override int GetHashCode()
    {
        // XORs the hashes of the same seven fields that Equals compares, so equal rows hash alike.
        // An unassigned _id contributes 0.
        return _id.GetHashCode() ^ _noticeId.GetHashCode() ^ _isNot.GetHashCode() ^ _requiredType.GetHashCode() ^ _requiredValue.GetHashCode() ^ _created.GetHashCode() ^ _modified.GetHashCode();
    }

    public override string ToString()
    {
        return string.Format("[NoticeRequire:  _id={0}, _noticeId={1}, _isNot={2}, _requiredType={3}, _requiredValue={4}, _created={5}, _modified={6}]", _id, _noticeId, _isNot, _requiredType, _requiredValue, _created, _modified);
    }

    /// <summary>
    /// Supplies the field delegates named in the Table attribute. Case strings must match the field
    /// identifiers exactly, and unknown names throw NotSupportedException.
    /// </summary>
    private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
    {
        public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            switch (propOrFieldInfo.Name)
            {
                case "_id":
                    return (obj) => ((NoticeRequire)obj)._id;
                case "_noticeId":
                    return (obj) => ((NoticeRequire)obj)._noticeId;
                case "_isNot":
                    return (obj) => ((NoticeRequire)obj)._isNot;
                case "_requiredType":
                    return (obj) => ((NoticeRequire)obj)._requiredType;
                case "_requiredValue":
                    return (obj) => ((NoticeRequire)obj)._requiredValue;
                case "_created":
                    return (obj) => ((NoticeRequire)obj)._created;
                case "_modified":
                    return (obj) => ((NoticeRequire)obj)._modified;
            }
            throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
        }
    
        /// <summary>
        /// Each setter unboxes with a direct cast. The value must be boxed as the field's exact
        /// type, for example a DateTime for _created.
        /// </summary>
        public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            switch (propOrFieldInfo.Name)
            {
                case "_id":
                    return (obj, val) => ((NoticeRequire)obj)._id = (int)val;
                case "_noticeId":
                    return (obj, val) => ((NoticeRequire)obj)._noticeId = (int)val;
                case "_isNot":
                    return (obj, val) => ((NoticeRequire)obj)._isNot = (bool)val;
                case "_requiredType":
                    return (obj, val) => ((NoticeRequire)obj)._requiredType = (int)val;
                case "_requiredValue":
                    return (obj, val) => ((NoticeRequire)obj)._requiredValue = (int)val;
                case "_created":
                    return (obj, val) => ((NoticeRequire)obj)._created = (DateTime)val;
                case "_modified":
                    return (obj, val) => ((NoticeRequire)obj)._modified = (DateTime)val;
            }
            throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
        }
    }
}
