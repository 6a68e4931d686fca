[TallaZa.Data.TableAttribute("player_activities", OptIn=true, CheckCollationAttribute=false, CheckPrimaryKeyAttribute=true, CheckAutoIncrementAttribute=false, CheckIndexedAttribute=false, CheckNotNullAttribute=false, CheckMaxStringLengthAttribute=false, MappedFieldAccessorProviderType=typeof(PlayerActivity.MappedFieldAccessorProvider))]
public partial class PlayerActivity : System.ComponentModel.INotifyPropertyChanged, TallaZa.Data.IEntity, TallaZa.Data.IIdAssignableEntity, TallaZa.Data.IHasContext<TallaZa.Data.StreetContext>
{
    /// <summary>
    /// Raised only through OnPropertyChanged by the property setters, and only when the new value
    /// differs from the old one. The Id and Context setters never raise it.
    /// </summary>
    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    
    
    // Protected Fields
    
    [TallaZa.Data.SQLite.PrimaryKeyAttribute()]
    [TallaZa.Data.ColumnAttribute("id")]
    protected System.Nullable<int> _id;
    /// <summary>
    /// The primary key attribute is on _id above. _primaryId is mapped to the ordinary primary_id
    /// column and is compared like any other field.
    /// </summary>
    [TallaZa.Data.ColumnAttribute("primary_id")]
    protected System.Nullable<int> _primaryId;
    /// <summary>
    /// The int columns default to 0 and cannot be null, unlike the Nullable&lt;int&gt; columns
    /// around them.
    /// </summary>
    [TallaZa.Data.ColumnAttribute("player_id")]
    protected int _playerId;
    [TallaZa.Data.ColumnAttribute("activity_id")]
    protected int _activityId;
    [TallaZa.Data.ColumnAttribute("target_player_id")]
    protected System.Nullable<int> _targetPlayerId;
    [TallaZa.Data.ColumnAttribute("building_id")]
    protected System.Nullable<int> _buildingId;
    [TallaZa.Data.ColumnAttribute("character_id")]
    protected System.Nullable<int> _characterId;
    [TallaZa.Data.ColumnAttribute("scene_id")]
    protected System.Nullable<int> _sceneId;
    [TallaZa.Data.ColumnAttribute("item_id")]
    protected System.Nullable<int> _itemId;
    [TallaZa.Data.ColumnAttribute("combo_id")]
    protected System.Nullable<int> _comboId;
    [TallaZa.Data.ColumnAttribute("count")]
    protected System.Nullable<int> _count;
    /// <summary>
    /// Holds DateTime.MinValue until it is assigned or loaded.
    /// </summary>
    [TallaZa.Data.ColumnAttribute("created")]
    protected System.DateTime _created;
    /// <summary>
    /// The MatchCondition getter and the PlayerMission getter both depend on this field having a
    /// value.
    /// </summary>
    [TallaZa.Data.ColumnAttribute("player_mission_id")]
    protected System.Nullable<int> _playerMissionId;
    
    // Constructors
    
    public PlayerActivity()
    {
    }
    
    // Public Properties                
    
    public PlayerActivityMatchCondition MatchCondition
    {
        // Copies the current values into a new struct each time, so changing the struct afterwards
        // does not affect the activity. If PlayerMissionId is null, .Value throws
        // InvalidOperationException.
        get
        {
            return new PlayerActivityMatchCondition {
                    playerMissionId = this.PlayerMissionId.Value,
                    activityId = this.ActivityId,
                    targetPlayerId = this.TargetPlayerId,
                    buildingId = this.BuildingId,
                    characterId = this.CharacterId,
                    sceneId = this.SceneId,
                    itemId = this.ItemId,
                    comboId = this.ComboId
                };
        }
        // Assigns through the properties rather than the fields, so each value that actually
        // changes raises its own PropertyChanged event. This means up to eight events, and none
        // when all values already match.
        set
        {
            // The condition's mission id is never null, so after this setter PlayerMissionId
            // always has a value.
            this.PlayerMissionId = new System.Nullable<int>(value.playerMissionId);
            this.ActivityId = value.activityId;
            this.TargetPlayerId = value.targetPlayerId;
            this.BuildingId = value.buildingId;
            this.CharacterId = value.characterId;
            this.SceneId = value.sceneId;
            this.ItemId = value.itemId;
            this.ComboId = value.comboId;
        }
    }
    /// <summary>
    /// Must be attached before the PlayerMission getter is read. It is a plain auto-property and
    /// raises no change event.
    /// </summary>
    public TallaZa.Data.StreetContext Context { get; set; }
    
    /// <summary>
    /// Throws InvalidOperationException until an id is stored. Check IdAssigned first when the
    /// entity may not have been saved.
    /// </summary>
    public virtual int Id
    {
        get
        {
            if ((this._id.HasValue == false))
            {
                throw new System.InvalidOperationException("Id not yet assigned.");
            }
            return this._id.Value;
        }
        // Writes the field directly, with no equality check and no PropertyChanged event.
        set
        {
            this._id = new System.Nullable<int>(value);
        }
    }
    
    public bool IdAssigned
    {
        get
        {
            return this._id.HasValue;
        }
    }
    
    public System.Nullable<int> PrimaryId
    {
        get
        {
            return this._primaryId;
        }
        set
        {
            // The lifted != operator counts null and 0 as different, but null and null as equal,
            // so reassigning null raises no event.
            if ((value != this._primaryId))
            {
                this._primaryId = value;
                this.OnPropertyChanged("PrimaryId");
            }
        }
    }
    public int PlayerId
    {
        get
        {
            return this._playerId;
        }
        set
        {
            if ((value != this._playerId))
            {
                // The field is updated before the event is raised, so handlers that read the
                // property see the new value.
                this._playerId = value;
                this.OnPropertyChanged("PlayerId");
            }
        }
    }
    public int ActivityId
    {
        get
        {
            return this._activityId;
        }
        set
        {
            if ((value != this._activityId))
            {
                this._activityId = value;
                this.OnPropertyChanged("ActivityId");
            }
        }
    }
    public System.Nullable<int> TargetPlayerId
    {
        get
        {
            return this._targetPlayerId;
        }
        set
        {
            if ((value != this._targetPlayerId))
            {
                this._targetPlayerId = value;
                this.OnPropertyChanged("TargetPlayerId");
            }
        }
    }
    public System.Nullable<int> BuildingId
    {
        get
        {
            return this._buildingId;
        }
        set
        {
            if ((value != this._buildingId))
            {
                this._buildingId = value;
                this.OnPropertyChanged("BuildingId");
            }
        }
    }
    public System.Nullable<int> CharacterId
    {
        get
        {
            return this._characterId;
        }
        set
        {
            if ((value != this._characterId))
            {
                this._characterId = value;
                this.OnPropertyChanged("CharacterId");
            }
        }
    }
    public System.Nullable<int> SceneId
    {
        get
        {
            return this._sceneId;
        }
        set
        {
            if ((value != this._sceneId))
            {
                this._sceneId = value;
                this.OnPropertyChanged("SceneId");
            }
        }
    }
    public System.Nullable<int> ItemId
    {
        get
        {
            return this._itemId;
        }
        set
        {
            if ((value != this._itemId))
            {
                this._itemId = value;
                this.OnPropertyChanged("ItemId");
            }
        }
    }
    public System.Nullable<int> ComboId
    {
        get
        {
            return this._comboId;
        }
        set
        {
            if ((value != this._comboId))
            {
                this._comboId = value;
                this.OnPropertyChanged("ComboId");
            }
        }
    }
    public System.Nullable<int> Count
    {
        get
        {
            return this._count;
        }
        set
        {
            if ((value != this._count))
            {
                this._count = value;
                this.OnPropertyChanged("Count");
            }
        }
    }
    public System.DateTime Created
    {
        get
        {
            return this._created;
        }
        set
        {
            // DateTime != compares only ticks, not Kind. Assigning the same instant with a
            // different Kind keeps the old value and raises no event.
            if ((value != this._created))
            {
                this._created = value;
                this.OnPropertyChanged("Created");
            }
        }
    }
    public System.Nullable<int> PlayerMissionId
    {
        get
        {
            return this._playerMissionId;
        }
        set
        {
            if ((value != this._playerMissionId))
            {
                this._playerMissionId = value;
                this.OnPropertyChanged("PlayerMissionId");
            }
        }
    }
    /// <summary>
    /// Reads the mission through the attached Context on every access rather than caching it. The
    /// Context check comes first, so a missing Context throws even when PlayerMissionId is null.
    /// </summary>
    public PlayerMission PlayerMission
    {
        get
        {
            if ((this.Context == null))
            {
                throw new System.InvalidOperationException("Context not yet attached.");
            }
            if ((this.PlayerMissionId.HasValue == false))
            {
                return null;
            }
            return this.Context.PlayerMissions.Get(this.PlayerMissionId.Value);
        }
        // Does not need a Context. It stores only the mission's Id through PlayerMissionId, so the
        // change event is raised as "PlayerMissionId", not "PlayerMission".
        set
        {
            if ((value == null))
            {
                this.PlayerMissionId = null;
            }
            else
            {
                this.PlayerMissionId = new System.Nullable<int>(value.Id);
            }
        }
    }
    
    // Protected Methods
    
    protected void OnPropertyChanged(string propName)
    {
        // Skips creating event args when nothing is subscribed. propName must match the property
        // name exactly for bound listeners to react.
        if ((this.PropertyChanged != null))
        {
            this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propName));
        }
    }
}
