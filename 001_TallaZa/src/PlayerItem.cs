/*
 * Holds one player_items row and raises PropertyChanged from each setter that actually changes a
 * value. It also tracks generation of an item from a building. OnGenerationStarted records the
 * material, the start time and a wait time. The Get...ForGenerating methods then combine three
 * things into remaining time, shortened time and progress: the stored wait time, the master
 * generation time from PlayerBuilding.GetItemGenerationTime, and the seconds elapsed since the
 * start. Master-data lookups need Context attached. The nested MappedFieldAccessorProvider reads
 * and writes the backing fields directly by name, so values it sets raise no PropertyChanged.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using TallaZa.Data;
using TallaZa.Data.SQLite;
using Debug = UnityEngine.Debug;

/// <summary>
/// 資材および建築物（建物、家具）と限界資材
/// 
/// 資材と建築物（家具、建物）はitem_idによってアイテムマスターと連結する
/// 
/// </summary>
[Table("player_items", OptIn=true, CheckCollationAttribute=false, CheckPrimaryKeyAttribute=true, CheckAutoIncrementAttribute=false, CheckIndexedAttribute=false, CheckNotNullAttribute=false, CheckMaxStringLengthAttribute=false, MappedFieldAccessorProviderType=typeof(PlayerItem.MappedFieldAccessorProvider))]
public class PlayerItem : INotifyPropertyChanged, IEntity, IIdAssignableEntity, IHasContext<StreetContext>
{
    #region fields

	/// <summary>
	/// The key stays null until assigned; Id throws while it is null, and IdAssigned reports
	/// whether it is set.
	/// </summary>
	[PrimaryKey]
    [Column("id")]      protected int?                          _id = null;
    [Column("primary_id")]      protected int?                          _primaryId = null;
    [Column("player_id")]       protected int                           _playerId = 0;
    [Column("item_id")]         protected int                           _itemId = 0;
    /// <summary>
    /// Quantity and WaitTime read and write these ProtectedInteger fields through conversions to
    /// and from int.
    /// </summary>
    [Column("quantity")]        protected ProtectedInteger              _quantity;
    [Column("status")]          protected player_items_status           _status;
    /// <summary>
    /// Null means no wait time has been recorded. In that case the generation methods fall back to
    /// the master generation time.
    /// </summary>
    [Column("wait_time")]       protected ProtectedInteger?             _waitTime = null;
    [Column("created")]         protected DateTime                      _created = default(DateTime);
    [Column("modified")]        protected DateTime                      _modified = default(DateTime);
    [Column("item_material_id")]    protected int?                      _itemMaterialId = null;
    [Column("generation_start_datetime")]   protected DateTime?         _generationStartDatetime = null;
    [Column("is_favorite")]                 protected bool?             _isFavorite = null;

    #endregion

    #region event handlers

    /// <summary>
    /// Add and remove are Synchronized, so concurrent subscriptions lock on this instance.
    /// OnPropertyChanged copies the delegate to a local before invoking it.
    /// </summary>
    PropertyChangedEventHandler _propertyChanged;

    public event PropertyChangedEventHandler PropertyChanged
    {
        [MethodImpl(MethodImplOptions.Synchronized)]
        add { _propertyChanged += value; }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove { _propertyChanged -= value; }
    }

    #endregion
	
    #region extensions

    public PlayerBuilding GeneratorPlayerBuilding {
        get {
            // Reads Id, so this throws if no Id has been assigned yet.
            return Context.PlayerBuildings.FindByGeneratingPlayerItemId(Id);
        }
    }

    public ItemMaterial MasterItemMaterial {
        get {
			if(ItemMaterialId != null)
			{
            	return Context.ItemMaterials.Get(ItemMaterialId.Value);
			}
			else // refresh(dailyBonus) player_item after open building, item_material_id may be null, so recover it.
			{
				// Recovery happens only while generating or just completed; in any other status a
				// null ItemMaterialId gives null.
				if(Status == player_items_status.GeneratingItem || Status == player_items_status.GeneratingItemCompleted)
				{
					// Takes the first material whose ItemId matches, so when several share an
					// ItemId the result depends on the set's enumeration order.
					var material = Context.ItemMaterials.Where(x => x.ItemId == ItemId).FirstOrDefault();
					if(material != null){
						// Writing the id back raises PropertyChanged, so a plain read of this
						// property can change the entity.
						ItemMaterialId = material.Id;
						return material;
					}
				}
			}
			
			return null;
        }
    }

    [TallaZa.CodeGenerator.ProtectFromCodeGenerator]
    public int Quantity {
        get { return _quantity; }
        set {
            // Only a real change raises the event; assigning the current quantity does nothing.
            if (value != _quantity) {
                _quantity = value;
                OnPropertyChanged("Quantity");
            }
        }
    }
    
    #region new members

    /// <summary>
    /// 残り生成時間。生成開始までは値は無い。
    /// 短縮された場合は短縮後の残り時間になる
    /// 生成が終了してアイテムに加わったときには、このプロパティは再度nullに設定される。
    /// nullの状態でアイテムマスタからwaitTimeを読み出して設定してから使用すべき。
    /// </summary>
    [TallaZa.CodeGenerator.ProtectFromCodeGenerator]           
    protected int? WaitTime {
        get {
            // Negative stored values read as 0. For example, a stored -30 reads as 0, while null
            // stays null.
            return _waitTime != null ? (_waitTime < 0 ? 0 : (int?)_waitTime) : null;
        }
        set {
            // Keeps null as null so a cleared wait time is stored as a null column.
            var v = value != null ? (ProtectedInteger?)value : null;
            if (v != _waitTime) {
                _waitTime = v;
                OnPropertyChanged("WaitTime");
            }
        }
    }

    #endregion

    #endregion
	
    #region methods

    #region public

    public void OnGenerationStarted(ItemMaterial material, int waitTime, DateTime? startTime = null)
    {
    	// ItemId is taken from the material so the item row and the material stay consistent. Each
    	// assignment raises its own PropertyChanged event.
    	ItemId = material.ItemId;
    	ItemMaterialId = material.Id;
        Status = player_items_status.GeneratingItem;
        // Without startTime the start is LSDateTime.JapanNow, the same clock
        // GetElapsedTimeForGenerating measures against.
        GenerationStartDateTime = startTime ?? LSDateTime.JapanNow;
        WaitTime = waitTime;
    }

    /// <summary>
    /// アイテムの生成時間を短縮する
    /// </summary>
    /// <param name="currentCraftLevel"></param>
    /// <param name="timeToShorten"></param>
    public void ShortenGeneratingTime(int currentCraftLevel, int timeToShorten)
    {
        // Seeds the full master time first, because a null int? minus a number stays null and the
        // shortening would be lost.
        if (WaitTime == null)
        {
            WaitTime = GetWaitTimeForGenerating(currentCraftLevel, true);
        }
        
        // A negative timeToShorten counts as 0. For example, 600 shortened by 200 stores 400, and
        // 600 shortened by 700 stores -100, which reads back as 0.
        WaitTime = WaitTime - UnityEngine.Mathf.Max(timeToShorten, 0);
    }
    
	/// <summary>
    /// アイテムの生成時間を強制的にtimeにする
    /// </summary>
    /// <param name="time"></param>
    public void ShortenGeneratingTimeTo(int time)
    {
        // Sets the value as given: no seeding and no clamp on write, though a negative value reads
        // back as 0.
        WaitTime = time;
    }

    /// <summary>
    /// アイテムの生成進捗率を取得する
    /// </summary>
    /// <param name="currentCraftLevel"></param>
    /// <returns></returns>
    public float GetProgressForGenerating(int currentCraftLevel)
    {
        // 経過した時間 + 短縮された時間
        var elapsedWaitTime = GetElapsedTimeForGenerating() + GetShortenedTimeForGenerating(currentCraftLevel);
        // Example: master time 600, stored WaitTime 400 (so 200 shortened), 100 seconds elapsed
        // gives (100 + 200) / 600 = 0.5. The result is not capped at 1.
        var totalWaitTime = GetWaitTimeForGenerating(currentCraftLevel, ignoreShortenedTime: true);
        
        // With no master material totalWaitTime is 0, and the float division then gives Infinity,
        // or NaN when the numerator is also 0.
        return (float)elapsedWaitTime / (float)totalWaitTime;
    }
    
    /// <summary>
    /// 残り生成時間を取得する
    /// </summary>
    /// <param name="currentCraftLevel"></param>
    /// <returns></returns>
    public int GetRemainingTimeForGenerating(int currentCraftLevel)
    {
        // Uses the shortened wait time, falling back to the master time when none is stored.
        var waitTime = GetWaitTimeForGenerating(currentCraftLevel, ignoreShortenedTime: false);
        var elapsedTime = GetElapsedTimeForGenerating();
        
        // Floored at 0. Example: WaitTime 400 with 100 seconds elapsed leaves 300, and after 500
        // seconds it leaves 0.
        return waitTime < elapsedTime ? 0 : (int)(waitTime - elapsedTime);
    }
    
    /// <summary>
    /// 生成開始からの経過時間を取得する
    /// </summary>
    /// <returns></returns>
    public int GetElapsedTimeForGenerating()
    {
        if (GenerationStartDateTime == null)
        {
            Debug.LogWarning("generation start datetime not set...");
            // Returning int.MaxValue makes GetRemainingTimeForGenerating report 0 when no start
            // time is known.
            return int.MaxValue;
        }
        
        // Whole seconds since the start. Math.Round's default rounds a half to even, so 2.5
        // seconds gives 2. The result is negative if the start lies in the future.
        return (int)Math.Round((LSDateTime.JapanNow - GenerationStartDateTime.Value).TotalSeconds);
    }
    
    /// <summary>
    /// 短縮された生成時間を取得する
    /// </summary>
    /// <param name="currentCraftLevel"></param>
    /// <returns></returns>
    public int GetShortenedTimeForGenerating(int currentCraftLevel)
    {
        var wait = GetWaitTimeForGenerating(currentCraftLevel, ignoreShortenedTime: true);
        var shorted = GetWaitTimeForGenerating(currentCraftLevel, ignoreShortenedTime: false);
        // Master time minus current wait time. Example: 600 - 400 = 200. It is 0 while no WaitTime
        // is stored.
        return wait -shorted;
    }

    /// <summary>
    /// 生成にかかる時間(秒) を取得する
    /// iginoreShortenedTime が false の場合は、残り時間を取得する
    /// </summary>
    /// <param name="currentCraftLevel"></param>
    /// <param name="ignoreShortenedTime"></param>
    /// <returns></returns>
    public int GetWaitTimeForGenerating(int currentCraftLevel, bool ignoreShortenedTime)
    {
        if (ignoreShortenedTime)
        {
            // Reading MasterItemMaterial may write back a recovered ItemMaterialId.
            var material = MasterItemMaterial;
            if (material == null)
            {
            	Debug.LogWarning("there are no generation data.");
            	// With no material the generation time is 0, which then feeds the progress and
            	// shortened-time calculations.
            	return 0;
            } 
            return PlayerBuilding.GetItemGenerationTime(material, currentCraftLevel);
        }
        else
        {
            if (WaitTime == null)
            {
                // Falls back to the unshortened master time, so an item never shortened reports
                // its full duration.
                return GetWaitTimeForGenerating(currentCraftLevel, ignoreShortenedTime: true);
            }
            // Already clamped to 0 or more by the WaitTime getter.
            return WaitTime.Value;
        }
    }

    #endregion

    #endregion

    public StreetContext Context { get; set; }

    #region Id

    /// <summary>
    /// Primary key
    /// </summary>
    public virtual int Id
    {
        get
        {
            if (_id == null)
                throw new InvalidOperationException("Id not yet assigned.");
            return _id.Value;
        }
        set
        {
            // Unlike the other setters, this assigns without raising PropertyChanged.
            _id = value;
        }
    }

    /// <summary>
    /// Determines whether Id is assigned to a value.
    /// </summary>
    public bool IdAssigned
    {
        get
        {
            return _id != null;
        }
    }

    #endregion

    #region PlayerId

    public int PlayerId
    {
        get
        {
            return _playerId;
        }
        set
        {
            if (value != _playerId)
            {
                _playerId = value;
                OnPropertyChanged("PlayerId");
            }
        }
    }

    #endregion

    #region ItemId

    public int ItemId
    {
        get
        {
            return _itemId;
        }
        set
        {
            if (value != _itemId)
            {
                _itemId = value;
                OnPropertyChanged("ItemId");
            }
        }
    }

    #endregion

    #region Status

    public player_items_status Status
    {
        get
        {
            return _status;
        }
        set
        {
            if (value != _status)
            {
                _status = value;
                OnPropertyChanged("Status");
            }
        }
    }

    #endregion

    #region Created

    public DateTime Created
    {
        get
        {
            return _created;
        }
        set
        {
            if (value != _created)
            {
                _created = value;
                OnPropertyChanged("Created");
            }
        }
    }

    #endregion

    #region Modified

    public DateTime Modified
    {
        get
        {
            return _modified;
        }
        set
        {
            if (value != _modified)
            {
                _modified = value;
                OnPropertyChanged("Modified");
            }
        }
    }

    #endregion

    #region ItemMaterialId

    /// <summary>
    /// アイテムの生成中に建築物に対応するアイテムマテリアルマスタIDをここにメモする
    /// </summary>
    public int? ItemMaterialId
    {
        get
        {
            return _itemMaterialId;
        }
        set
        {
            if (value != _itemMaterialId)
            {
                _itemMaterialId = value;
                OnPropertyChanged("ItemMaterialId");
            }
        }
    }

    #endregion

    #region GenerationStartDateTime

    public DateTime? GenerationStartDateTime
    {
        get
        {
            return _generationStartDatetime;
        }
        set
        {
            if (value != _generationStartDatetime)
            {
                _generationStartDatetime = value;
                OnPropertyChanged("GenerationStartDateTime");
            }
        }
    }

    #endregion

    #region IsFavorite

    /// <summary>
    /// NULLは非該当、trueは「お気に入り」、falseは「非お気に入り」の資材アイテム
    /// </summary>
    public bool? IsFavorite
    {
        get
        {
            return _isFavorite;
        }
        set
        {
            if (value != _isFavorite)
            {
                _isFavorite = value;
                OnPropertyChanged("IsFavorite");
            }
        }
    }

    #endregion

    #region MasterItem

    public Item MasterItem
    {
        get
        {
            if (Context == null)
                throw new InvalidOperationException("Context not yet attached.");
            // Casts Context.Items to EntitySet<GameContext, Item> and looks the item up by ItemId.
            return ((EntitySet<GameContext, Item>)Context.Items).Get(ItemId);
        }
        set
        {
            if (value == null)
                throw new ArgumentNullException("value");
            // Only the Id of the assigned item is kept; the item object itself is not stored.
            ItemId = value.Id;
        }
    }

    #endregion

    #region OnPropertyChanged(string propName)

    protected void OnPropertyChanged(string propName)
    {
        // Copying to a local means a handler removed on another thread between the check and the
        // call cannot leave a null delegate to invoke.
        var propChanged = _propertyChanged;
        if (propChanged != null)
            propChanged(this, new PropertyChangedEventArgs(propName));
    }

    #endregion
    
    #region Equals

    public override bool Equals(object obj)
    {
        if (obj == null)
            return false;
        if (object.ReferenceEquals(this, obj))
            return true;
        // An exact type match is required, so an instance of a subclass never equals a PlayerItem.
        if (obj.GetType() != typeof(PlayerItem))
            return false;
        PlayerItem other = (PlayerItem)obj;
        // Compares every mapped field, including _primaryId and the timestamps, not just the key.
        return _primaryId == other._primaryId && _id == other._id && _playerId == other._playerId && _itemId == other._itemId && _quantity == other._quantity && _status == other._status && _waitTime == other._waitTime && _created == other._created && _modified == other._modified && _itemMaterialId == other._itemMaterialId && _generationStartDatetime == other._generationStartDatetime && _isFavorite == other._isFavorite;
    }

    #endregion

    #region GetHashCode

    public override int GetHashCode()
    {
        // XOR of every field's hash, matching the fields Equals compares. Changing any property
        // changes the hash, which matters for instances already held in hash-based collections.
        return _primaryId.GetHashCode() ^ _id.GetHashCode() ^ _playerId.GetHashCode() ^ _itemId.GetHashCode() ^ _quantity.GetHashCode() ^ _status.GetHashCode() ^ _waitTime.GetHashCode() ^ _created.GetHashCode() ^ _modified.GetHashCode() ^ _itemMaterialId.GetHashCode() ^ _generationStartDatetime.GetHashCode() ^ _isFavorite.GetHashCode();
    }

    #endregion

    #region ToString

    public override string ToString()
    {
        return string.Format("[PlayerItem:  _primaryId={0}, _id={1}, _playerId={2}, _itemId={3}, _quantity={4}, _status={5}, _waitTime={6}, _created={7}, _modified={8}, _itemMaterialId={9}, _generationStartDatetime={10}, _isFavorite={11}]", _primaryId, _id, _playerId, _itemId, _quantity, _status, _waitTime, _created, _modified, _itemMaterialId, _generationStartDatetime, _isFavorite);
    }

    #endregion
    /// <summary>
    /// Gives the table mapping direct field accessors chosen by field name. A name outside the
    /// listed fields throws NotSupportedException, so the cases must match the backing field names
    /// exactly.
    /// </summary>
    class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
    {

        #region IMappedFieldAccessorProvider Members

        /// <summary>
        /// Gets the get function of the specified property or field.
        /// </summary>
        /// <param name="propOrFieldInfo">Property or field info.</param>
        /// <returns></returns>
        public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            switch (propOrFieldInfo.Name)
            {
                // Getters return field values boxed as object; nullable fields box as null when
                // empty.
                case "_primaryId": return new Func<object, object>((obj) => ((PlayerItem)obj)._primaryId);
                case "_id": return new Func<object, object>((obj) => ((PlayerItem)obj)._id);
                case "_playerId": return new Func<object, object>((obj) => ((PlayerItem)obj)._playerId);
                case "_itemId": return new Func<object, object>((obj) => ((PlayerItem)obj)._itemId);
                case "_quantity": return new Func<object, object>((obj) => ((PlayerItem)obj)._quantity);
                case "_status": return new Func<object, object>((obj) => ((PlayerItem)obj)._status);
                case "_waitTime": return new Func<object, object>((obj) => ((PlayerItem)obj)._waitTime);
                case "_created": return new Func<object, object>((obj) => ((PlayerItem)obj)._created);
                case "_modified": return new Func<object, object>((obj) => ((PlayerItem)obj)._modified);
                case "_itemMaterialId": return new Func<object, object>((obj) => ((PlayerItem)obj)._itemMaterialId);
                case "_generationStartDatetime": return new Func<object, object>((obj) => ((PlayerItem)obj)._generationStartDatetime);
                case "_isFavorite": return new Func<object, object>((obj) => ((PlayerItem)obj)._isFavorite);
                default: throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
            }
        }

        /// <summary>
        /// Gets the set function of the specified property or field.
        /// </summary>
        /// <param name="propOrFieldInfo">Property or field info.</param>
        /// <returns></returns>
        public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            switch (propOrFieldInfo.Name)
            {
                case "_primaryId": return new Action<object, object>((obj, val) => ((PlayerItem)obj)._primaryId = ((int?)val));
                // Unboxes val as a non-nullable int, so a null val throws here, whereas _primaryId
                // accepts null through int?.
                case "_id": return new Action<object, object>((obj, val) => ((PlayerItem)obj)._id = ((int)val));
                case "_playerId": return new Action<object, object>((obj, val) => ((PlayerItem)obj)._playerId = ((int)val));
                case "_itemId": return new Action<object, object>((obj, val) => ((PlayerItem)obj)._itemId = ((int)val));
                case "_quantity": return new Action<object, object>((obj, val) => ((PlayerItem)obj)._quantity = ((ProtectedInteger)val));
                // The stored value is unboxed as int and then converted to the enum, so it is
                // expected to arrive as an integer.
                case "_status": return new Action<object, object>((obj, val) => ((PlayerItem)obj)._status = ((player_items_status)(int)val));
                case "_waitTime": return new Action<object, object>((obj, val) => ((PlayerItem)obj)._waitTime = ((ProtectedInteger?)val));
                case "_created": return new Action<object, object>((obj, val) => ((PlayerItem)obj)._created = ((DateTime)val));
                case "_modified": return new Action<object, object>((obj, val) => ((PlayerItem)obj)._modified = ((DateTime)val));
                case "_itemMaterialId": return new Action<object, object>((obj, val) => ((PlayerItem)obj)._itemMaterialId = ((int?)val));
                case "_generationStartDatetime": return new Action<object, object>((obj, val) => ((PlayerItem)obj)._generationStartDatetime = ((DateTime?)val));
                case "_isFavorite": return new Action<object, object>((obj, val) => ((PlayerItem)obj)._isFavorite = ((bool?)val));
                default: throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
            }
        }

        #endregion
    }
}
