/*
 * Holds one player_had_buildings row as a mutable entity with a nullable primary key, a building
 * id, three counters and created/modified timestamps. The public properties wrap the protected
 * fields and raise PropertyChanged only on a real change. The nested MappedFieldAccessorProvider
 * reads and writes the fields directly by name, so filling an object through it raises no events.
 * The Add methods go through the setters and then restamp Modified. Equals, GetHashCode, ToString
 * and both accessor switches each list the same seven fields, so a new column must be added to all
 * of them.
 */
using System;
using System.ComponentModel;
using TallaZa.Data.SQLite;
using TallaZa.Data;

/// <summary>テーブル名: `player_had_buildings` </summary>
/// <remarks>プレイヤーの建物基礎データ</remarks>
[Table("player_had_buildings", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(MappedFieldAccessorProvider))]
public class PlayerHadBuilding : INotifyPropertyChanged, IEntity, IIdAssignableEntity, IHasContext<StreetContext>
{
    /// <summary>
    /// プレイヤー持ち建物 ID
    /// </summary>
    [Column("id"), PrimaryKey]
    protected int? _id;
    /// <summary>
    /// 建物ID
    /// </summary>
    [Column("building_id")]
    protected int _buildingId;
    /// <summary>
    /// 初回配給数量
    /// </summary>
    [Column("number_of_first_possession")]
    protected int _numberOfFirstPossession;

    /// <summary>
    /// 施設建設数量
    /// </summary>
    [Column("number_of_construction_building")]
    protected int _numberOfConstructionBuilding;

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
    public PlayerHadBuilding()
    {
    }

    /// <summary>
    /// Loadされたときにセットされる
    /// </summary>
    public StreetContext Context { get; set; }

    /// <summary>
    /// プレイヤー持ち建物 ID
    /// </summary>
    /// <value>The identifier.</value>
    public virtual int Id
    {
        get
        {
            // A new entity has a null _id, and reading Id then throws. Callers that may hold an
            // unsaved entity should check IdAssigned first.
            if (_id == null)
                throw new System.InvalidOperationException("Id not yet assigned.");
            return (int)_id;
        }
        set
        {
            // Unlike the other setters, this one raises no PropertyChanged, even when the value
            // changes.
            _id = value;
        }
    }

    public bool IdAssigned
    {
        get
        {
            // Becomes true once _id holds a value, whether it came from Id or from the accessor
            // provider's setter. It never throws.
            return _id != null;
        }
    }

    /// <summary>
    /// 建物ID
    /// </summary>
    /// <value>The building identifier.</value>
    public int BuildingId
    {
        get { return _buildingId; }
        set
        {
            // Assigning the current value again does nothing: no write and no event. The counter
            // and timestamp setters below all follow this pattern.
            if (value != _buildingId)
            {
                _buildingId = value;
                OnPropertyChanged("BuildingId");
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
    /// 施設建設数量
    /// </summary>
    /// <value>The number of construction building.</value>
    public int NumberOfConstructionBuilding
    {
        get { return _numberOfConstructionBuilding; }
        set
        {
            if (value != _numberOfConstructionBuilding)
            {
                _numberOfConstructionBuilding = value;
                OnPropertyChanged("NumberOfConstructionBuilding");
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
        // With no subscribers the event is null and nothing happens. Each setter raises the event
        // only through this method.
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

        // The exact-type test means a subclass instance is never equal to a plain
        // PlayerHadBuilding, even when every field matches.
        if (obj.GetType() != typeof(PlayerHadBuilding))
        {
            return false;
        }

        var _other = (PlayerHadBuilding)obj;
        // Every field is compared, timestamps included, so two copies of one row stop being equal
        // once either is restamped. Two entities that both have an unassigned _id compare equal on
        // that field.
        return _id == _other._id && _buildingId == _other._buildingId && _numberOfFirstPossession == _other._numberOfFirstPossession && _numberOfConstructionBuilding == _other._numberOfConstructionBuilding && _numberOfSales == _other._numberOfSales && _created == _other._created && _modified == _other._modified;
    }

    public override int GetHashCode()
    {
        // Hashes the same fields that Equals compares, so equal objects hash alike, and an
        // unassigned _id contributes 0. The hash changes with any field, so an instance must not
        // be mutated while it is a key in a hashed collection.
        return _id.GetHashCode() ^ _buildingId.GetHashCode() ^ _numberOfFirstPossession.GetHashCode() ^ _numberOfConstructionBuilding.GetHashCode() ^ _numberOfSales.GetHashCode() ^ _created.GetHashCode() ^ _modified.GetHashCode();
    }

    public override string ToString()
    {
        return string.Format(
          "[PlayerHadBuilding:  _id={0}, _buildingId={1}, _numberOfFirstPossession={2}, _numberOfConstructionBuilding={3}, _numberOfSales={4}, _created={5}, _modified={6}]", 
            _id, _buildingId, _numberOfFirstPossession, _numberOfConstructionBuilding, _numberOfSales, _created, _modified);
    }

    /// <summary>
    /// 建設数量を加算します。
    /// </summary>
    /// <param name="count">The number to add.</param>
    public void AddNumberOfConstructionBuilding(int count)
    {
        // The change goes through the property, so listeners see it. Example: with 3 built,
        // AddNumberOfConstructionBuilding(2) leaves 5 and raises "NumberOfConstructionBuilding"
        // and then "Modified". A negative count subtracts, because the sign is not checked.
        NumberOfConstructionBuilding += count;
        // Modified is restamped even when count is 0.
        Modified = LSDateTime.JapanNow;
    }

    /// <summary>
    /// 売却数量を加算します。
    /// </summary>
    /// <param name="count">The number to add.</param>
    public void AddNumberOfSales(int count)
    {
        // The count is updated before the timestamp, so a listener reacting to "NumberOfSales"
        // still sees the old Modified value.
        NumberOfSales += count;
        Modified = LSDateTime.JapanNow;
    }

    /// <summary>
    /// The Table attribute names this class. It returns delegates keyed by the underscored field
    /// names, not by column names such as building_id.
    /// </summary>
    class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
    {
        public System.Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            switch (propOrFieldInfo.Name)
            {
                case "_id":
                    // Returns the nullable value boxed, so an unassigned key reads back as null
                    // instead of throwing the way Id does.
                    return obj => ((PlayerHadBuilding)obj)._id;
                case "_buildingId":
                    return obj => ((PlayerHadBuilding)obj)._buildingId;
                case "_numberOfFirstPossession":
                    return obj => ((PlayerHadBuilding)obj)._numberOfFirstPossession;
                case "_numberOfConstructionBuilding":
                    return obj => ((PlayerHadBuilding)obj)._numberOfConstructionBuilding;
                case "_numberOfSales":
                    return obj => ((PlayerHadBuilding)obj)._numberOfSales;
                case "_created":
                    return obj => ((PlayerHadBuilding)obj)._created;
                case "_modified":
                    return obj => ((PlayerHadBuilding)obj)._modified;
                default:
                    break;
            }
            // Any name outside the seven mapped fields ends up here.
            throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
        }

        public System.Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            switch (propOrFieldInfo.Name)
            {
                case "_id":
                    // Writes the field directly, bypassing the property, so no event fires and
                    // Modified is left alone. The (int) cast unboxes, so val must be a boxed int,
                    // and null or another boxed numeric type throws.
                    return (obj, val) => ((PlayerHadBuilding)obj)._id = (int)val;
                case "_buildingId":
                    return (obj, val) => ((PlayerHadBuilding)obj)._buildingId = (int)val;
                case "_numberOfFirstPossession":
                    return (obj, val) => ((PlayerHadBuilding)obj)._numberOfFirstPossession = (int)val;
                case "_numberOfConstructionBuilding":
                    return (obj, val) => ((PlayerHadBuilding)obj)._numberOfConstructionBuilding = (int)val;
                case "_numberOfSales":
                    return (obj, val) => ((PlayerHadBuilding)obj)._numberOfSales = (int)val;
                case "_created":
                    return (obj, val) => ((PlayerHadBuilding)obj)._created = (System.DateTime)val;
                case "_modified":
                    return (obj, val) => ((PlayerHadBuilding)obj)._modified = (System.DateTime)val;
                default:
                    break;
            }
            throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
        }
    }
}
