/*
 * Maps one row of the tutorial_navigations table to an entity and decides whether its tutorial
 * hint can be shown right now. The data layer reads and writes the protected fields by field name
 * through the nested accessor provider. Context must be set before Mission or
 * IsDisplayConditionSatisfied is used, because both read lookup sets from it.
 * IsDisplayConditionSatisfied first filters by scene, then dispatches on DisplayConditionType to
 * check player buildings, player items, or the deco being placed in the live Unity scene.
 * Equality, hashing and text output cover every mapped column.
 */
using System;

using TallaZa.Data;
using TallaZa.Data.SQLite;
using System.Linq;
using UnityEngine;


/// <summary>
/// MappedFieldAccessorProviderType points the mapper at the nested provider below, so a field given
/// a Column attribute must also get a case in both of its switches; otherwise the provider throws
/// NotSupportedException when asked for that field.
/// </summary>
[Table("tutorial_navigations", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(MappedFieldAccessorProvider))]
public class TutorialNavigation : IEntity, IIdAssignableEntity, IHasContext<GameContext>
{
    /// <summary>
    /// Returns delegates that cast the boxed entity and read or write one field directly. The
    /// switch keys are C# field names, not column names: "_missionId", not "mission_id".
    /// </summary>
    private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
    {
        /// <summary>
        /// Each getter returns the field boxed. An unassigned _id is a Nullable without a value,
        /// which boxes to null.
        /// </summary>
        public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            switch (propOrFieldInfo.Name)
            {
            case "_id":
                return (obj) => ((TutorialNavigation)obj)._id;
            case "_missionId":
                return (obj) => ((TutorialNavigation)obj)._missionId;
            case "_targetType":
                return (obj) => ((TutorialNavigation)obj)._targetType;
            case "_targetParameter":
                return (obj) => ((TutorialNavigation)obj)._targetParameter;
            case "_displayConditionType":
                return (obj) => ((TutorialNavigation)obj)._displayConditionType;
            case "_displayConditionParameter":
                return (obj) => ((TutorialNavigation)obj)._displayConditionParameter;
            case "_sceneId":
                return (obj) => ((TutorialNavigation)obj)._sceneId;
            case "_displayPriority":
                return (obj) => ((TutorialNavigation)obj)._displayPriority;
            case "_modified":
                return (obj) => ((TutorialNavigation)obj)._modified;
            case "_created":
                return (obj) => ((TutorialNavigation)obj)._created;
            default:
                throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
            }
        }

        /// <summary>
        /// Values arrive boxed, and each cast unboxes an exact int or DateTime, so a boxed long
        /// throws InvalidCastException. Enum fields are unboxed as int and then converted, so an
        /// int with no named enum value is still stored unchanged. A null for _id cannot be set
        /// here, because unboxing null to int throws.
        /// </summary>
        public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            switch (propOrFieldInfo.Name)
            {
            case "_id":
                return (obj, val) => ((TutorialNavigation)obj)._id = (int)val;
            case "_missionId":
                return (obj, val) => ((TutorialNavigation)obj)._missionId = (int)val;
            case "_targetType":
                return (obj, val) => ((TutorialNavigation)obj)._targetType = (tutorial_navigations_target_type)(int)val;
            case "_targetParameter":
                return (obj, val) => ((TutorialNavigation)obj)._targetParameter = (int)val;
            case "_displayConditionType":
                return (obj, val) => ((TutorialNavigation)obj)._displayConditionType = (tutorial_navigations_display_condition_type)(int)val;
            case "_displayConditionParameter":
                return (obj, val) => ((TutorialNavigation)obj)._displayConditionParameter = (int)val;
            case "_sceneId":
                return (obj, val) => ((TutorialNavigation)obj)._sceneId = (scenes_id)(int)val;
            case "_displayPriority":
                return (obj, val) => ((TutorialNavigation)obj)._displayPriority = (int)val;
            case "_modified":
                return (obj, val) => ((TutorialNavigation)obj)._modified = (System.DateTime)val;
            case "_created":
                return (obj, val) => ((TutorialNavigation)obj)._created = (System.DateTime)val;
            default:
                throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
            }
        }
    }

    /// <summary>
    /// Null until an id is assigned; Id and IdAssigned both read this state.
    /// </summary>
    [Column("id")]
    [PrimaryKey]
    protected int? _id;

    [Column("mission_id")]
    protected int _missionId;

    [Column("target_type")]
    protected tutorial_navigations_target_type _targetType;

    [Column("target_parameter")]
    protected int _targetParameter;

    [Column("display_condition_type")]
    protected tutorial_navigations_display_condition_type _displayConditionType;

    [Column("display_condition_parameter")]
    protected int _displayConditionParameter;

    [Column("scene_id")]
    protected scenes_id _sceneId;

    [Column("display_priority")]
    protected int _displayPriority;

    [Column("modified")]
    protected DateTime _modified;

    [Column("created")]
    protected DateTime _created;
    

    public TutorialNavigation()
    {
    }

    /// <summary>
    /// Each get looks up the mission in Context.Missions by MissionId. The setter copies only the
    /// mission's Id, so the passed object itself is not kept.
    /// </summary>
    public Mission Mission
    {
        get
        {
            return Context.Missions.Get(MissionId);
        }
        set
        {
            // Null is rejected before value.Id would be dereferenced.
            if (value == null) throw new ArgumentNullException("value");
            MissionId = value.Id;
        }
    }
    /// <summary>
    /// A SceneId other than scenes_id.Common must equal LSGameManager.CurrentScene, or the result
    /// is false whatever the condition. Building conditions read Context.ActiveStreet, while item
    /// conditions read the street argument, so the two can refer to different streets.
    /// </summary>
    public bool IsDisplayConditionSatisfied(StreetContext street)
    {
        // For example, SceneId Common passes in every scene, while any other SceneId passes only
        // when the current scene is that same scene.
        if (SceneId != scenes_id.Common && LSGameManager.CurrentScene != SceneId)
        {
            return false;
        }

        // DisplayConditionParameter is read as a building id, an item id or a deco building id
        // depending on the type. HasFish and None ignore it.
        switch (DisplayConditionType)
        {
        case tutorial_navigations_display_condition_type.None:
            return true;
        case tutorial_navigations_display_condition_type.HasBuilding:
            return Context.ActiveStreet.PlayerBuildings.HasBuilding(DisplayConditionParameter);
        case tutorial_navigations_display_condition_type.HasCompletedBuilding:
        {
            // One matching building among all returned copies is enough, and null entries are
            // skipped.
            var buildings = Context.ActiveStreet.PlayerBuildings.GetByBuildingId(DisplayConditionParameter, true, true);
            return buildings.Any(bldg => bldg != null && bldg.Status == player_buildings_status.ConstructCompleted);
        }
        case tutorial_navigations_display_condition_type.HasBuildingUnderConstruction:
        {
            var buildings = Context.ActiveStreet.PlayerBuildings.GetByBuildingId(DisplayConditionParameter, true, true);
            // A building that is Deploying also counts as under construction here.
            return buildings.Any(bldg =>
            bldg != null &&
            (bldg.Status == player_buildings_status.UnderConstructing || bldg.Status == player_buildings_status.Deploying)
            );
        }
        case tutorial_navigations_display_condition_type.HasUpgradingBuilding:
        {
            var buildings = Context.ActiveStreet.PlayerBuildings.GetByBuildingId(DisplayConditionParameter, true, true);
            return buildings.Any(bldg => bldg != null && bldg.Status == player_buildings_status.UnderUpgrading);
        }
        case tutorial_navigations_display_condition_type.HasItem:
            return street.PlayerItems.HasItem(DisplayConditionParameter);
        case tutorial_navigations_display_condition_type.GeneratingItem:
        {
            var playerItemSet = street.PlayerItems;
            // The parameter is cast straight to items_id, so it must hold that enum's numeric
            // value.
            return playerItemSet.GetGeneratingItem((items_id)DisplayConditionParameter).Any();
        }
        case tutorial_navigations_display_condition_type.HasFish:
        {
            var playerItemSet = street.PlayerItems;
            // Scans every player item and tests its master item's IsFish flag. Player items whose
            // MasterItem is null are skipped.
            return playerItemSet.GetAllItems(false, false, false).Any(playerItem =>
            {
                var item = playerItem.MasterItem;
                return item != null && item.IsFish;
            });
        }
        case tutorial_navigations_display_condition_type.DeployingNewDeco:
        {
            // Reads the live Unity scene rather than saved data. The id must name a known
            // building, and the object tagged for deployment of its kind (floor for road decos,
            // wallpaper for wallpapers) must be placing a new copy of that same id. Any other kind
            // of building gives false.
            int decoId = DisplayConditionParameter;
            var building = Context.Buildings.Get(decoId);
            if (building == null)
            {
                return false;
            }
        
            if (building.IsDecoRoad())
            {
                // FindWithTag returns a single active object with the tag, or null when none
                // exists, which means nothing is being deployed.
                var floorGo = GameObject.FindWithTag("underDeploymentFloor");
                if (floorGo == null)
                {
                    return false;
                }
        
                var floorCtrl = floorGo.GetComponent<FloorController>();
                if (floorCtrl == null || floorCtrl.BuildingData == null)
                {
                    return false;
                }
                else
                {
                    // For example, with parameter 5 and a floor controller holding building 5 that
                    // is moving an existing floor, this case gives false, while MovingDeco gives
                    // true.
                    return floorCtrl.BuildingData.Id == decoId && floorCtrl.IsDeployingNewFloor;
                }
            }
            else if (building.IsWallpaper())
            {
                var wallpaperGo = GameObject.FindWithTag("underDeploymentWallpaper");
                if (wallpaperGo == null)
                {
                    return false;
                }
        
                var wallpaperCtrl = wallpaperGo.GetComponent<WallpaperController>();
                if (wallpaperCtrl == null || wallpaperCtrl.BuildingData == null)
                {
                    return false;
                }
                else
                {
                    return wallpaperCtrl.BuildingData.Id == decoId && wallpaperCtrl.IsDeployingNewWallpaper;
                }
            }
            else
            {
                return false;
            }
        }
        // Same lookup as DeployingNewDeco, except the controller must be moving an existing floor
        // or wallpaper instead of placing a new one.
        case tutorial_navigations_display_condition_type.MovingDeco:
        {
            int decoId = DisplayConditionParameter;
            var building = Context.Buildings.Get(decoId);
            if (building == null)
            {
                return false;
            }
        
            if (building.IsDecoRoad())
            {
                var floorGo = GameObject.FindWithTag("underDeploymentFloor");
                if (floorGo == null)
                {
                    return false;
                }
        
                var floorCtrl = floorGo.GetComponent<FloorController>();
                if (floorCtrl == null || floorCtrl.BuildingData == null)
                {
                    return false;
                }
                else
                {
                    return floorCtrl.BuildingData.Id == decoId && floorCtrl.IsMovingFloor;
                }
            }
            else if (building.IsWallpaper())
            {
                var wallpaperGo = GameObject.FindWithTag("underDeploymentWallpaper");
                if (wallpaperGo == null)
                {
                    return false;
                }
        
                var wallpaperCtrl = wallpaperGo.GetComponent<WallpaperController>();
                if (wallpaperCtrl == null || wallpaperCtrl.BuildingData == null)
                {
                    return false;
                }
                else
                {
                    return wallpaperCtrl.BuildingData.Id == decoId && wallpaperCtrl.IsMovingWallpaper;
                }
            }
            else
            {
                return false;
            }
        }
        // A condition type with no case throws instead of returning false, so each new enum value
        // needs a case here.
        default :
                throw new NotImplementedException();
        }
    }

    #region IHasContext implementation
    public GameContext Context { get; set; }
    #endregion

    #region IIdAssignableEntity implementation
    /// <summary>
    /// Reading Id throws InvalidOperationException before an id is assigned, so check IdAssigned
    /// first for a new entity. The property is virtual, but the accessor provider writes _id
    /// directly and bypasses any override.
    /// </summary>
    public virtual int Id
    {
        get
        {
            if (!_id.HasValue) throw new System.InvalidOperationException("Id not yet assigned.");
            return (int)_id;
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
    #endregion

    public int MissionId
    {
        get {
            return _missionId;
        }
        set {
            _missionId = value;
        }
    }

    public tutorial_navigations_target_type TargetType
    {
        get {
            return _targetType;
        }
        set {
            _targetType = value;
        }
    }

    public int TargetParameter
    {
        get {
            return _targetParameter;
        }
        set {
            _targetParameter = value;
        }
    }

    public tutorial_navigations_display_condition_type DisplayConditionType
    {
        get {
            return _displayConditionType;
        }
        set {
            _displayConditionType = value;
        }
    }

    public int DisplayConditionParameter
    {
        get {
            return _displayConditionParameter;
        }
        set {
            _displayConditionParameter = value;
        }
    }

    public scenes_id SceneId
    {
        get {
            return _sceneId;
        }
        set {
            _sceneId = value;
        }
    }

    public int DisplayPriority
    {
        get {
            return _displayPriority;
        }
        set {
            _displayPriority = value;
        }
    }

    public DateTime Modified
    {
        get {
            return _modified;
        }
        set {
            _modified = value;
        }
    }

    public DateTime Created
    {
        get {
            return _created;
        }
        set {
            _created = value;
        }
    }
    /// <summary>
    /// Compares every mapped column, including _id, so an unsaved entity (null _id) never equals a
    /// saved one holding the same data. Context is not compared. The exact type check makes a
    /// subclass instance unequal to a base instance even when all fields match.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (obj == null) return false;
        if (object.ReferenceEquals(this, obj)) return true;
        if (obj.GetType() != typeof(TutorialNavigation)) return false;

        var other = (TutorialNavigation)obj;
        if (_id != other._id) return false;
        if (_missionId != other._missionId) return false;
        if (_targetType != other._targetType) return false;
        if (_targetParameter != other._targetParameter) return false;
        if (_displayConditionType != other._displayConditionType) return false;
        if (_displayConditionParameter != other._displayConditionParameter) return false;
        if (_sceneId != other._sceneId) return false;
        if (_displayPriority != other._displayPriority) return false;
        if (_modified != other._modified) return false;
        if (_created != other._created) return false;

        return true;
    }

    /// <summary>
    /// XORs the hashes of the same fields that Equals compares, so equal entities hash alike. An
    /// unassigned _id adds 0, because an empty Nullable hashes to 0. Any field change alters the
    /// hash, so do not modify the entity while it is a key in a hash set or dictionary.
    /// </summary>
    public override int GetHashCode()
    {
        return _id.GetHashCode() ^ _missionId.GetHashCode() ^ _targetType.GetHashCode() ^ _targetParameter.GetHashCode() ^ _displayConditionType.GetHashCode() ^ _displayConditionParameter.GetHashCode() ^ _sceneId.GetHashCode() ^ _displayPriority.GetHashCode() ^ _modified.GetHashCode() ^ _created.GetHashCode();
    }

    /// <summary>
    /// Prints raw field values, and an unassigned _id prints as empty text.
    /// </summary>
    public override string ToString()
    {
        return string.Format("[TutorialNavigation:  _id={0}, _missionId={1}, _targetType={2}, _targetParameter={3}, _displayConditionType={4}, _displayConditionParameter={5}, _sceneId={6}, _displayPriority={7}, _modified={8}, _created={9}]", _id, _missionId, _targetType, _targetParameter, _displayConditionType, _displayConditionParameter, _sceneId, _displayPriority, _modified, _created);
    }
}
