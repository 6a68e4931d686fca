/*
 * Represents one row of the "badges" table as an entity whose protected fields carry the column
 * mapping and whose public properties wrap those fields. The nested accessor provider gives the
 * data layer a typed getter and setter delegate for each mapped field, looked up by field name.
 * Two display checks decide whether a badge shows: one against an optional start/end time window,
 * one against a scene. Equality, hashing and the string form all use the same nine mapped fields.
 */
using System;
using TallaZa.Data;
using TallaZa.CodeGenerator;

using UnityEngine;

/// <summary>
/// Of the Check flags, only the primary-key check is on. The accessor provider type names the
/// nested class below, so every column field must also appear in its switch statements.
/// </summary>
[TallaZa.Data.TableAttribute("badges", OptIn=true, CheckCollationAttribute=false, CheckPrimaryKeyAttribute=true, CheckAutoIncrementAttribute=false, CheckIndexedAttribute=false, CheckNotNullAttribute=false, CheckMaxStringLengthAttribute=false, MappedFieldAccessorProviderType=typeof(Badge.MappedFieldAccessorProvider))]
public class Badge :  TallaZa.Data.IEntity, TallaZa.Data.IIdAssignableEntity, IHasLanguageMask, TallaZa.Data.IHasContext<TallaZa.Data.GameContext>
{
    /// <summary>
    /// A null id means the row has not been assigned one yet. In that state the Id getter throws
    /// and IdAssigned is false.
    /// </summary>
    [TallaZa.Data.ColumnAttribute("id")]
    [TallaZa.Data.SQLite.PrimaryKeyAttribute]
    protected int?                      _id;

    [TallaZa.Data.ColumnAttribute("scene_id")]
    protected scenes_id                 _sceneId;
            
    [TallaZa.Data.ColumnAttribute("badge_type")]
    protected badges_badge_type         _badgeType;
            
    [TallaZa.Data.ColumnAttribute("place_id")]
    protected badges_place_id           _placeId;
            
    [TallaZa.Data.ColumnAttribute("target_id")]
    protected int                       _targetId;
            
    [TallaZa.Data.ColumnAttribute("message")]
    protected string                    _message;
            
    [TallaZa.Data.ColumnAttribute("start_datetime")]
    protected DateTime?                 _startDatetime;
            
    [TallaZa.Data.ColumnAttribute("end_datetime")]
    protected DateTime?                 _endDatetime;
            
    /// <summary>
    /// Raw bit mask as stored in the column; code reads and writes it through the LanguageMask
    /// property.
    /// </summary>
    [TallaZa.Data.ColumnAttribute("language_mask")]
    protected long                      _languageMask;
            
    
    public Badge()
    {
    }
    
    public bool IsWithinDisplayTerm()
    {
        // Checks against the current time from LSDateTime.LocalNow.
        return IsWithinDisplayTerm( LSDateTime.LocalNow );
    }

    /// <summary>
    /// Both bounds are inclusive and a missing bound leaves that side open. With start 10:00 and
    /// end 12:00, a time of 12:00 returns true and 12:01 returns false. With no bounds at all,
    /// every time passes.
    /// </summary>
    public bool IsWithinDisplayTerm( DateTime time )
    {
        if ( StartDatetime.HasValue ) {
            if ( time < StartDatetime ) {
                return false;
            }
        }

        if ( EndDatetime.HasValue ) {
            if ( time > EndDatetime ) {
                return false;
            }
        }

        return true;
    }

    public bool IsDisplayableIn( scenes_id sceneId )
    {
        // A badge with an UNDEFINED scene is shown in every scene; any other value must match the
        // requested scene exactly.
        if ( SceneId == scenes_id.UNDEFINED ) {
            return true;
        }

        return SceneId == sceneId;
    }


    private class MappedFieldAccessorProvider
        : TallaZa.Data.SQLite.IMappedFieldAccessorProvider
    {
        /// <summary>
        /// Keys are field names such as "_sceneId", not column names. Each delegate boxes the
        /// field's value, and an unlisted name throws NotSupportedException.
        /// </summary>
        public Func<object, object> GetGetFunc( PropertyOrFieldInfo propOrFieldInfo )
        {
            switch ( propOrFieldInfo.Name ) {
            case "_id":
                return obj => ((Badge)obj)._id;
            case "_sceneId":
                return obj => ((Badge)obj)._sceneId;
            case "_badgeType":
                return obj => ((Badge)obj)._badgeType;
            case "_placeId":
                return obj => ((Badge)obj)._placeId;
            case "_targetId":
                return obj => ((Badge)obj)._targetId;
            case "_message":
                return obj => ((Badge)obj)._message;
            case "_startDatetime":
                return obj => ((Badge)obj)._startDatetime;
            case "_endDatetime":
                return obj => ((Badge)obj)._endDatetime;
            case "_languageMask":
                return obj => ((Badge)obj)._languageMask;
            }
            throw new NotSupportedException( "not supported field: " + propOrFieldInfo.Name );
        }
        
        /// <summary>
        /// Incoming values are boxed objects. Enum and int columns are unboxed as int, so a value
        /// boxed as another numeric type such as long throws InvalidCastException. Unboxing null to
        /// the non-nullable id fails, while the two date fields accept null.
        /// </summary>
        public Action<object, object> GetSetFunc( PropertyOrFieldInfo propOrFieldInfo )
        {
            switch ( propOrFieldInfo.Name ) {
            case "_id":
                return (obj, val) => ((Badge)obj)._id = (int)val;
            case "_sceneId":
                return (obj, val) => ((Badge)obj)._sceneId = (scenes_id)(int)val;
            case "_badgeType":
                return (obj, val) => ((Badge)obj)._badgeType = (badges_badge_type)(int)val;
            case "_placeId":
                return (obj, val) => ((Badge)obj)._placeId = (badges_place_id)(int)val;
            case "_targetId":
                return (obj, val) => ((Badge)obj)._targetId = (int)val;
            case "_message":
                return (obj, val) => ((Badge)obj)._message = (string)val;
            case "_startDatetime":
                return (obj, val) => ((Badge)obj)._startDatetime = (DateTime?)val;
            case "_endDatetime":
                return (obj, val) => ((Badge)obj)._endDatetime = (DateTime?)val;
            case "_languageMask":
                return (obj, val) => ((Badge)obj)._languageMask = (long)val;
            }
            throw new NotSupportedException( "not supported field: " + propOrFieldInfo.Name );
        }
    }
    

    public virtual int Id
    {
        get {
            // Callers that may hold an unsaved badge should test IdAssigned before reading Id.
            if ( !_id.HasValue ) throw new InvalidOperationException( "Id not yet assigned." );
            return _id.Value;
        }
        set { _id = value; }
    }

    public scenes_id SceneId
    {
        get { return _sceneId; }
        set { _sceneId = value; }
    }

    public badges_badge_type BadgeType
    {
        get { return _badgeType; }
        set { _badgeType = value; }
    }

    public badges_place_id PlaceId
    {
        get { return _placeId; }
        set { _placeId = value; }
    }

    public int TargetId
    {
        get { return _targetId; }
        set { _targetId = value; }
    }

    public string Message
    {
        get { return _message; }
        set { _message = value; }
    }

    public DateTime? StartDatetime
    {
        get { return _startDatetime; }
        set { _startDatetime = value; }
    }

    public DateTime? EndDatetime
    {
        get { return _endDatetime; }
        set { _endDatetime = value; }
    }

    /// <summary>
    /// Kept out of the SQLite column mapping because _languageMask already persists the value. Each
    /// get builds a new LSLanguageMask, so a change to the returned value only takes effect once it
    /// is assigned back.
    /// </summary>
    [SQLite4Unity3d.IgnoreAttribute]
    [ProtectFromCodeGenerator]
    public LSLanguageMask LanguageMask {
        get { return new LSLanguageMask( _languageMask ); }
        set { _languageMask = value.BitMask; }
    }

    public bool IdAssigned
    {
        get { return _id != null; }
    }

    public GameContext Context { get; set; }

    public override bool Equals(object obj) {
        if ( obj == null ) return false;
        if ( object.ReferenceEquals( this, obj ) ) return true;
        // Requires the exact Badge type, so an instance of a subclass never equals a plain Badge.
        if ( obj.GetType() != typeof( Badge ) ) return false;
        Badge tmp = (Badge)obj;

        // Includes _id, so an unsaved copy never equals a saved row even if every other field
        // matches. Context takes no part in the comparison.
        return ( _id == tmp._id )
            && ( _sceneId == tmp._sceneId )
            && ( _badgeType == tmp._badgeType )
            && ( _placeId == tmp._placeId )
            && ( _targetId == tmp._targetId )
            && ( _message == tmp._message )
            && ( _startDatetime == tmp._startDatetime )
            && ( _endDatetime == tmp._endDatetime )
            && ( _languageMask == tmp._languageMask )
        ;
    }

    public override int GetHashCode() {
        // XORs the hashes of the same fields that Equals compares, so equal badges always hash
        // alike. A null id contributes 0, and so does a null message.
        return
            _id.GetHashCode()
            ^ _sceneId.GetHashCode()
            ^ _badgeType.GetHashCode()
            ^ _placeId.GetHashCode()
            ^ _targetId.GetHashCode()
            ^ ( _message != null ? _message.GetHashCode() : 0 )
            ^ _startDatetime.GetHashCode()
            ^ _endDatetime.GetHashCode()
            ^ _languageMask.GetHashCode()
        ;
    }

    public override string ToString()
    {
        // Prints the raw fields rather than the properties, so an unassigned id appears empty
        // instead of throwing.
        return string.Format(
            "[Badge:  _id={0}, _sceneId={1}, _badgeType={2}, _placeId={3}, _targetId={4}, _message={5}, _startDatetime={6}, _endDatetime={7}, _languageMask={8}]",
            _id, _sceneId, _badgeType, _placeId, _targetId, _message, _startDatetime, _endDatetime, _languageMask
        );
    }
}
