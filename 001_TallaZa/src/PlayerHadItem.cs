/*
 * Holds one player_had_items row as a mutable entity with a nullable primary key, an item id, six
 * counters and created/modified timestamps. The counters are kept separately: first possession,
 * amount gained, amounts used for missions, for construction and for other purposes, and amount
 * sold. No held total is derived from them here. Property setters raise PropertyChanged only on a
 * real change, and each Add method adds to one counter and then restamps Modified. The nested
 * MappedFieldAccessorProvider maps field names to raw get and set delegates that bypass those
 * setters. A new column has to be added to the fields, Equals, GetHashCode, ToString and both
 * switches.
 */
using System;
using System.ComponentModel;
using TallaZa.Data.SQLite;
using TallaZa.Data;

/// <summary>テーブル名: `player_had_items` </summary>
/// <remarks>プレイヤーのアイテム基礎データ</remarks>
[Table("player_had_items", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(MappedFieldAccessorProvider))]
public class PlayerHadItem : INotifyPropertyChanged, IEntity, IIdAssignableEntity, IHasContext<StreetContext>
{
    /// <summary>
    /// プレイヤー持ちアイテム ID
    /// </summary>
    [Column("id"), PrimaryKey]
    protected int? _id;
    /// <summary>
    /// アイテムID
    /// </summary>
    [Column("item_id")]
    protected int _itemId;
    /// <summary>
    /// 初回配給数量
    /// </summary>
    [Column("number_of_first_possession")]
    protected int _numberOfFirstPossession;
    /// <summary>
    /// 取得数量
    /// </summary>
    [Column("number_of_get")]
    protected int _numberOfGet;
    /// <summary>
    /// ミッション完了使用数量
    /// </summary>
    [Column("number_of_used_mission")]
    protected int _numberOfUsedMission;

    /// <summary>
    /// 施設建設使用数量
    /// </summary>
    [Column("number_of_used_construction_building")]
    protected int _numberOfUsedConstructionBuilding;

    /// <summary>
    /// その他使用数量
    /// </summary>
    [Column("number_of_used_other")]
    protected int _numberOfUsedOther;

    /// <summary>
    /// 売却数量
    /// </summary>
    [Column("number_of_sales")]
    protected int _numberOfSales;
    /// <summary>
    /// 作成日
    /// </summary>
    [Column("created")]
    protected System.DateTime _created;
    /// <summary>
    /// 更新日
    /// </summary>
    [Column("modified")]
    protected System.DateTime _modified;

    /// <summary>
    /// プロパティ変更通知イベント
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// PrimaryKeyの自動代入を可能にするコストを払ってUnityに焼き込むため
    /// 空のデフォルトコンストラクタを用意しておく必要がある。
    /// </summary>
    public PlayerHadItem()
    {
    }

    /// <summary>
    /// Loadされたときにセットされる
    /// </summary>
    public StreetContext Context { get; set; }

    /// <summary>
    /// プレイヤー持ちアイテム ID
    /// </summary>
    /// <value>The identifier.</value>
    public virtual int Id
    {
        get
        {
            // An unassigned key throws here, so IdAssigned is the check to make before reading Id
            // on a possibly unsaved item.
            if (_id == null)
                throw new System.InvalidOperationException("Id not yet assigned.");
            return (int)_id;
        }
        set
        {
            // No change check and no PropertyChanged here, so listeners are not told when the key
            // is set.
            _id = value;
        }
    }

    public bool IdAssigned
    {
        get
        {
            // Reports whether _id holds a value without throwing. It turns true when the key is
            // set through Id or through the accessor provider.
            return _id != null;
        }
    }

    /// <summary>
    /// アイテムID
    /// </summary>
    /// <value>The item identifier.</value>
    public int ItemId
    {
        get { return _itemId; }
        set
        {
            // Equal values skip both the write and the event. Every later counter and timestamp
            // setter uses the same guard.
            if (value != _itemId)
            {
                _itemId = value;
                OnPropertyChanged("ItemId");
            }
        }
    }

    /// <summary>
    /// 初回配給数量
    /// </summary>
    /// <value>The number of first possession.</value>
    public int NumberOfFirstPossession
    {
        get { return _numberOfFirstPossession; }
        set
        {
            if (value != _numberOfFirstPossession)
            {
                _numberOfFirstPossession = value;
                OnPropertyChanged("NumberOfFirstPossession");
            }
        }
    }

    /// <summary>
    /// 取得数量
    /// </summary>
    /// <value>The number of get.</value>
    public int NumberOfGet
    {
        get { return _numberOfGet; }
        set
        {
            if (value != _numberOfGet)
            {
                _numberOfGet = value;
                OnPropertyChanged("NumberOfGet");
            }
        }
    }

    /// <summary>
    /// ミッション完了使用数量
    /// </summary>
    /// <value>The number of used mission.</value>
    public int NumberOfUsedMission
    {
        get { return _numberOfUsedMission; }
        set
        {
            if (value != _numberOfUsedMission)
            {
                _numberOfUsedMission = value;
                OnPropertyChanged("NumberOfUsedMission");
            }
        }
    }

    /// <summary>
    /// 施設建設使用数量
    /// </summary>
    /// <value>The number of used construction building.</value>
    public int NumberOfUsedConstructionBuilding
    {
        get { return _numberOfUsedConstructionBuilding; }
        set
        {
            if (value != _numberOfUsedConstructionBuilding)
            {
                _numberOfUsedConstructionBuilding = value;
                OnPropertyChanged("NumberOfUsedConstructionBuilding");
            }
        }
    }

    /// <summary>
    /// その他使用数量
    /// </summary>
    /// <value>The number of used other.</value>
    public int NumberOfUsedOther
    {
        get { return _numberOfUsedOther; }
        set
        {
            if (value != _numberOfUsedOther)
            {
                _numberOfUsedOther = value;
                OnPropertyChanged("NumberOfUsedOther");
            }
        }
    }

    /// <summary>
    /// 売却数量
    /// </summary>
    /// <value>The number of sales.</value>
    public int NumberOfSales
    {
        get { return _numberOfSales; }
        set
        {
            if (value != _numberOfSales)
            {
                _numberOfSales = value;
                OnPropertyChanged("NumberOfSales");
            }
        }
    }

    /// <summary>
    /// 作成日
    /// </summary>
    /// <value>The created.</value>
    public System.DateTime Created
    {
        get { return _created; }
        set
        {
            if (value != _created)
            {
                _created = value;
                OnPropertyChanged("Created");
            }
        }
    }

    /// <summary>
    /// 更新日
    /// </summary>
    /// <value>The modified.</value>
    public System.DateTime Modified
    {
        get { return _modified; }
        set
        {
            if (value != _modified)
            {
                _modified = value;
                OnPropertyChanged("Modified");
            }
        }
    }

    /// <summary>
    /// プロパティ変更イベントを発火させる
    /// </summary>
    /// <param name="propName">Property name.</param>
    protected void OnPropertyChanged(string propName)
    {
        // Does nothing when nobody has subscribed. The event is raised only from the property
        // setters, never from the accessor provider.
        if (PropertyChanged != null)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }
    }

    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return false;
        }

        if (object.ReferenceEquals(this, obj))
        {
            return true;
        }

        // Only an exact PlayerHadItem can be equal, so subclass instances never are, even when
        // every field matches.
        if (obj.GetType() != typeof(PlayerHadItem))
        {
            return false;
        }

        var _other = (PlayerHadItem)obj;
        // All ten fields must match, timestamps included, so two loads of one row differ once one
        // is restamped by an Add method. A null _id on both sides counts as a match.
        return _id == _other._id && _itemId == _other._itemId && _numberOfFirstPossession == _other._numberOfFirstPossession && _numberOfGet == _other._numberOfGet && _numberOfUsedMission == _other._numberOfUsedMission && _numberOfUsedConstructionBuilding == _other._numberOfUsedConstructionBuilding && _numberOfUsedOther == _other._numberOfUsedOther && _numberOfSales == _other._numberOfSales && _created == _other._created && _modified == _other._modified;
    }

    public override int GetHashCode()
    {
        // Hashes the same ten fields Equals uses, with an unassigned _id contributing 0, so equal
        // objects share a hash. Any field change alters the hash, so an item must not be changed
        // while it is a key in a hashed collection.
        return _id.GetHashCode() ^ _itemId.GetHashCode() ^ _numberOfFirstPossession.GetHashCode() ^ _numberOfGet.GetHashCode() ^ _numberOfUsedMission.GetHashCode() ^ _numberOfUsedConstructionBuilding.GetHashCode() ^ _numberOfUsedOther.GetHashCode() ^ _numberOfSales.GetHashCode() ^ _created.GetHashCode() ^ _modified.GetHashCode();
    }

    public override string ToString()
    {
        // string.Format writes a null _id as nothing, so an unsaved item shows "_id=," with no
        // value.
        return string.Format(
          "[PlayerHadItem:  _id={0}, _itemId={1}, _numberOfFirstPossession={2}, _numberOfGet={3}, _numberOfUsedMission={4}, _numberOfUsedConstructionBuilding={5}, _numberOfUsedOther={6}, _numberOfSales={7}, _created={8}, _modified={9}]",
            _id, _itemId, _numberOfFirstPossession, _numberOfGet, _numberOfUsedMission, _numberOfUsedConstructionBuilding, _numberOfUsedOther, _numberOfSales, _created, _modified);
    }

    /// <summary>
    /// 取得数量を加算します。
    /// </summary>
    /// <param name="count">The number to add.</param>
    public void AddNumberOfGet(int count)
    {
        // Example: NumberOfGet 4 plus AddNumberOfGet(3) gives 7, raising "NumberOfGet" and then
        // "Modified". When count is 0 only the timestamp can change. The count's sign is not
        // checked.
        NumberOfGet += count;
        // The timestamp is written after the counter, so a handler for the counter event still
        // sees the previous Modified.
        Modified = LSDateTime.JapanNow;
    }

    /// <summary>
    /// ミッション完了使用数量を加算します。
    /// </summary>
    /// <param name="count">The number to add.</param>
    public void AddNumberOfUsedMission(int count)
    {
        // Only the mission counter moves. NumberOfGet and the other use counters stay as they
        // were, because none is adjusted to match.
        NumberOfUsedMission += count;
        Modified = LSDateTime.JapanNow;
    }

    /// <summary>
    /// 施設建設使用数量を加算します。
    /// </summary>
    /// <param name="count">The number to add.</param>
    public void AddNumberOfUsedConstructionBuilding(int count)
    {
        // Same order as the other Add methods: the construction-use counter is updated through its
        // property, then Modified is restamped.
        NumberOfUsedConstructionBuilding += count;
        Modified = LSDateTime.JapanNow;
    }

    /// <summary>
    /// その他使用数量を加算します。
    /// </summary>
    /// <param name="count">The number to add.</param>
    public void AddNumberOfUsedOther(int count)
    {
        // Adds to the catch-all use counter and then restamps Modified, raising an event for each
        // change that alters a value.
        NumberOfUsedOther += count;
        Modified = LSDateTime.JapanNow;
    }

    /// <summary>
    /// 売却数量を加算します。
    /// </summary>
    /// <param name="count">The number to add.</param>
    public void AddNumberOfSales(int count)
    {
        // Adds to the sold counter and then restamps Modified. The gained and used counters are
        // left as they were.
        NumberOfSales += count;
        Modified = LSDateTime.JapanNow;
    }

    /// <summary>
    /// Named by the Table attribute. Its delegates are keyed by the C# field names, such as
    /// "_itemId", not by column names such as item_id.
    /// </summary>
    class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
    {
        public System.Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            switch (propOrFieldInfo.Name)
            {
                case "_id":
                    // The nullable key is boxed as is, so an unassigned key reads back as null.
                    return obj => ((PlayerHadItem)obj)._id;
                case "_itemId":
                    return obj => ((PlayerHadItem)obj)._itemId;
                case "_numberOfFirstPossession":
                    return obj => ((PlayerHadItem)obj)._numberOfFirstPossession;
                case "_numberOfGet":
                    return obj => ((PlayerHadItem)obj)._numberOfGet;
                case "_numberOfUsedMission":
                    return obj => ((PlayerHadItem)obj)._numberOfUsedMission;
                case "_numberOfUsedConstructionBuilding":
                    return obj => ((PlayerHadItem)obj)._numberOfUsedConstructionBuilding;
                case "_numberOfUsedOther":
                    return obj => ((PlayerHadItem)obj)._numberOfUsedOther;
                case "_numberOfSales":
                    return obj => ((PlayerHadItem)obj)._numberOfSales;
                case "_created":
                    return obj => ((PlayerHadItem)obj)._created;
                case "_modified":
                    return obj => ((PlayerHadItem)obj)._modified;
                default:
                    break;
            }
            // Names other than the ten mapped fields reach this exception, in the getter and the
            // setter switch alike.
            throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
        }

        public System.Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            switch (propOrFieldInfo.Name)
            {
                case "_id":
                    // Assigns the field directly, so no PropertyChanged fires and Modified is
                    // unchanged. The cast unboxes, so val must be a boxed int, and null or another
                    // boxed type throws.
                    return (obj, val) => ((PlayerHadItem)obj)._id = (int)val;
                case "_itemId":
                    return (obj, val) => ((PlayerHadItem)obj)._itemId = (int)val;
                case "_numberOfFirstPossession":
                    return (obj, val) => ((PlayerHadItem)obj)._numberOfFirstPossession = (int)val;
                case "_numberOfGet":
                    return (obj, val) => ((PlayerHadItem)obj)._numberOfGet = (int)val;
                case "_numberOfUsedMission":
                    return (obj, val) => ((PlayerHadItem)obj)._numberOfUsedMission = (int)val;
                case "_numberOfUsedConstructionBuilding":
                    return (obj, val) => ((PlayerHadItem)obj)._numberOfUsedConstructionBuilding = (int)val;
                case "_numberOfUsedOther":
                    return (obj, val) => ((PlayerHadItem)obj)._numberOfUsedOther = (int)val;
                case "_numberOfSales":
                    return (obj, val) => ((PlayerHadItem)obj)._numberOfSales = (int)val;
                case "_created":
                    // The timestamps also need exactly a boxed System.DateTime. Any other boxed
                    // type fails the unboxing cast.
                    return (obj, val) => ((PlayerHadItem)obj)._created = (System.DateTime)val;
                case "_modified":
                    return (obj, val) => ((PlayerHadItem)obj)._modified = (System.DateTime)val;
                default:
                    break;
            }
            throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
        }
    }
}
