/*
 * Maps rows of the "notices" table to objects and adds a few derived answers about whether and how
 * a notice applies. The Table attribute points the data layer at the nested accessor provider.
 * That provider reads and writes the protected fields by field name, bypassing the public
 * properties, so the fields are the stored state and the properties are thin wrappers over them.
 * The derived members are the language mask wrapper, the current-device filter and the incentive
 * lookup. The incentive lookup goes through Context, so Context must be set and Id assigned before
 * it is read.
 */
using System;
using System.Runtime.CompilerServices;
using TallaZa.Data;
using TallaZa.Data.SQLite;
using System.Linq.Expressions;
using UnityEngine;

/// <summary>
/// お知らせ管理のテーブル定義クラス。
/// </summary>
[Table("notices", CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, OptIn = true, MappedFieldAccessorProviderType = typeof(Notice.MappedFieldAccessorProvider))]
public class Notice : IEntity, IIdAssignableEntity, IHasLanguageMask, IHasContext<GameContext>
{
    // fields
    [Column("id"), PrimaryKey]
    protected Nullable<int> _id;
    [Column("url")]
    protected string _url;
    [Column("label_name")]
    protected string _labelName;
    [Column("show_start_datetime")]
    protected Nullable<DateTime> _showStartDatetime;
    [Column("show_end_datetime")]
    protected Nullable<DateTime> _showEndDatetime;
    [Column("sort_no")]
    protected int _sortNo;
    [Column("modified")]
    protected Nullable<DateTime> _modified;
    [Column("created")]
    protected Nullable<DateTime> _created;
    [Column("target_device_type")]
    protected int _targetDeviceType;
    /// <summary>
    /// Holds the raw language bit mask as stored in the row. LanguageMask is only a typed view over
    /// this value.
    /// </summary>
    [Column("language_mask")]
    protected long _languageMask;
    [Column("force_first_view")]
    protected bool _forceFirstView;

    /// <summary>
    /// コンストラクタ。
    /// </summary>
    public Notice() { }
    /// <summary>
    /// 表示言語設定
    /// </summary>
    /// <value>The language mask.</value>
    [TallaZa.CodeGenerator.ProtectFromCodeGenerator]
    public LSLanguageMask LanguageMask
    {
        get
        {
            // A new LSLanguageMask is built from the stored long on every read, so the field stays
            // the single source of the mask.
            return new LSLanguageMask(_languageMask);
        }
        set
        {
            // Only the wrapper's BitMask is kept. Assigning a mask and reading it back yields a
            // new wrapper built from the same bits.
            _languageMask = value.BitMask;
        }
    }
    /// <summary>
    /// 現在使用しているデバイスで有効か判定します。
    /// </summary>
    /// <value><c>true</c> if is enabled with current device; otherwise, <c>false</c>.</value>
    public  bool IsEnabledWithCurrentDevice
    {
        get
        {
            // Zero matches every device and is checked first, so such a notice passes on any
            // platform, including ones not listed below.
            if (this.TargetDeviceType == 0)
            {
                return true;
            }
            // Stays -1 on any platform other than the two handled cases, such as the editor. For
            // example, a notice with TargetDeviceType 2 read on an iPhone compares 2 with 1 and is
            // filtered out.
            int deviceType = -1;
            switch (Application.platform)
            {
                case RuntimePlatform.IPhonePlayer:
                    deviceType = 1;
                    break;
                case RuntimePlatform.Android:
                    deviceType = 2;
                    break;
            }
            return this.TargetDeviceType == deviceType;
        }
    }

    /// <summary>
    /// 配布対象のお知らせにひもづくアイテム情報。
    /// </summary>
    /// <value>The notice incentive.</value>
    public NoticeIncentive NoticeIncentive
    {
        get
        {
            // Looks up the incentive by this notice's Id through the shared context. Reading it
            // before Context is set, or before an Id is assigned, fails before any lookup runs.
            return this.Context.NoticeIncentives.FindByNoticeId(this.Id);
        }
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
            // An unassigned Id is an error rather than a default of zero. Callers can test
            // IdAssigned first to avoid the exception.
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
    /// リンクURL
    /// </summary>
    public string Url
    {
        get
        {
            return this._url;
        }
        set
        {
            this._url = value;
        }
    }
    /// <summary>
    /// 機能名を表示
    /// </summary>
    public string LabelName
    {
        get
        {
            return this._labelName;
        }
        set
        {
            this._labelName = value;
        }
    }
    /// <summary>
    /// 開始時間
    /// </summary>
    public Nullable<DateTime> ShowStartDatetime
    {
        get
        {
            return this._showStartDatetime;
        }
        set
        {
            this._showStartDatetime = value;
        }
    }
    /// <summary>
    /// 終了時間
    /// </summary>
    public Nullable<DateTime> ShowEndDatetime
    {
        get
        {
            return this._showEndDatetime;
        }
        set
        {
            this._showEndDatetime = value;
        }
    }
    /// <summary>
    /// 表示順
    /// </summary>
    public int SortNo
    {
        get
        {
            return this._sortNo;
        }
        set
        {
            this._sortNo = value;
        }
    }
    public Nullable<DateTime> Modified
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
    public Nullable<DateTime> Created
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
    /// <summary>
    /// 対象デバイスの指定 0:なし 1:iOS 2:Android
    /// </summary>
    public int TargetDeviceType
    {
        get
        {
            return this._targetDeviceType;
        }
        set
        {
            this._targetDeviceType = value;
        }
    }

    /// <summary>
    /// ゲーム開始時に強制的に上から順番に開く
    /// </summary>
    /// <value>The force first view.</value>
    public bool ForceFirstView
    {
        get
        {
            return this._forceFirstView;
        }
        set
        {
            this._forceFirstView = value;
        }
    }

    public override bool Equals(object obj)
    {
        if (obj == null)
            return false;
        if (object.ReferenceEquals(this, obj))
            return true;
        // Only an argument whose runtime type is exactly Notice can compare equal. A derived type
        // falls out here before any field is compared.
        if (obj.GetType() != typeof(Notice))
            return false;
        Notice other = (Notice)(obj);
        // Compares all eleven mapped fields. The lifted == on the nullable fields treats two empty
        // values as equal and an empty value against a set one as unequal.
        return _id == other._id && _url == other._url && _labelName == other._labelName && _showStartDatetime == other._showStartDatetime && _showEndDatetime == other._showEndDatetime && _sortNo == other._sortNo && _modified == other._modified && _created == other._created && _targetDeviceType == other._targetDeviceType && _languageMask == other._languageMask && _forceFirstView == other._forceFirstView;
    }

    public override int GetHashCode()
    {
        // XORs the hash of every field that Equals compares, so equal notices get equal hashes.
        // Null strings contribute 0, and Nullable<T> without a value also hashes to 0.
        return _id.GetHashCode() ^ (_url != null ? _url.GetHashCode() : 0) ^ (_labelName != null ? _labelName.GetHashCode() : 0) ^ _showStartDatetime.GetHashCode() ^ _showEndDatetime.GetHashCode() ^ _sortNo.GetHashCode() ^ _modified.GetHashCode() ^ _created.GetHashCode() ^ _targetDeviceType.GetHashCode() ^ _languageMask.GetHashCode() ^ _forceFirstView.GetHashCode();
    }

    public override string ToString()
    {
        return string.Format("[Notice:  _id={0}, _url={1}, _labelName={2}, _showStartDatetime={3}, _showEndDatetime={4}, _sortNo={5}, _modified={6}, _created={7}, _targetDeviceType={8}, _languageMask={9}, _forceFirstView={10}]", _id, _url, _labelName, _showStartDatetime, _showEndDatetime, _sortNo, _modified, _created, _targetDeviceType, _languageMask, _forceFirstView);
    }

    /// <summary>
    /// Gives the data layer per-field getter and setter delegates, chosen by the field's
    /// identifier. Each case string must match a field name exactly, so renaming a mapped field
    /// means renaming its case here too.
    /// </summary>
    private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
    {
        public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            switch (propOrFieldInfo.Name)
            {
                case "_id":
                    // The getters box the field values. A nullable field with no value boxes to
                    // null.
                    return (obj) => ((Notice)obj)._id;
                case "_url":
                    return (obj) => ((Notice)obj)._url;
                case "_labelName":
                    return (obj) => ((Notice)obj)._labelName;
                case "_showStartDatetime":
                    return (obj) => ((Notice)obj)._showStartDatetime;
                case "_showEndDatetime":
                    return (obj) => ((Notice)obj)._showEndDatetime;
                case "_sortNo":
                    return (obj) => ((Notice)obj)._sortNo;
                case "_modified":
                    return (obj) => ((Notice)obj)._modified;
                case "_created":
                    return (obj) => ((Notice)obj)._created;
                case "_targetDeviceType":
                    return (obj) => ((Notice)obj)._targetDeviceType;
                case "_languageMask":
                    return (obj) => ((Notice)obj)._languageMask;
                case "_forceFirstView":
                    return (obj) => ((Notice)obj)._forceFirstView;
            }
            // A name with no case, for example one that no longer matches after a rename, fails
            // here instead of silently returning a null accessor.
            throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
        }
    
        /// <summary>
        /// The setters unbox with a direct cast, so the incoming value must already be boxed as the
        /// field's exact type. For example, a boxed long passed for _sortNo fails the cast rather
        /// than converting.
        /// </summary>
        public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            switch (propOrFieldInfo.Name)
            {
                case "_id":
                    return (obj, val) => ((Notice)obj)._id = (int)val;
                case "_url":
                    return (obj, val) => ((Notice)obj)._url = (string)val;
                case "_labelName":
                    return (obj, val) => ((Notice)obj)._labelName = (string)val;
                case "_showStartDatetime":
                    return (obj, val) => ((Notice)obj)._showStartDatetime = (DateTime?)val;
                case "_showEndDatetime":
                    return (obj, val) => ((Notice)obj)._showEndDatetime = (DateTime?)val;
                case "_sortNo":
                    return (obj, val) => ((Notice)obj)._sortNo = (int)val;
                case "_modified":
                    return (obj, val) => ((Notice)obj)._modified = (DateTime?)val;
                case "_created":
                    return (obj, val) => ((Notice)obj)._created = (DateTime?)val;
                case "_targetDeviceType":
                    return (obj, val) => ((Notice)obj)._targetDeviceType = (int)val;
                case "_languageMask":
                    return (obj, val) => ((Notice)obj)._languageMask = (long)val;
                case "_forceFirstView":
                    return (obj, val) => ((Notice)obj)._forceFirstView = (bool)val;
            }
            throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
        }
    }
}
