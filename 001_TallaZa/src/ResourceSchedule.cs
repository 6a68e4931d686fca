/*
 * Maps one row of resource_schedules, tying an asset bundle id to a time window, and manages
 * loading that bundle. The nested provider gives the data layer delegates for the five mapped
 * fields, and AssetBundleData turns the stored id into a bundle record through Context.
 * LoadAssetBundle and UnloadAssetBundle keep at most one bundle reference in LoadedAssetBundleRef.
 * IsActiveNow and IsActiveAt test whether a moment falls within the window.
 */
using System;
using System.Linq;

using TallaZa.Data;
using TallaZa.Data.SQLite;

/// <summary>
/// リソーススケジュール
/// </summary>
[Table("resource_schedules", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(ResourceSchedule.MappedFieldAccessorProvider))]
public class ResourceSchedule : IEntity, IIdAssignableEntity, IHasContext<GameContext>
{

    /// <summary>
    /// Chooses a getter or setter delegate by mapped field name; any other name throws
    /// NotSupportedException.
    /// </summary>
    private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
    {
        public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            switch (propOrFieldInfo.Name)
            {
                case "_id":
                    return obj => ((ResourceSchedule)obj)._id;
                case "_label":
                    return obj => ((ResourceSchedule)obj)._label;
                case "_assetBundleId":
                    return obj => ((ResourceSchedule)obj)._assetBundleId;
                case "_fromDatetime":
                    return obj => ((ResourceSchedule)obj)._fromDatetime;
                case "_toDatetime":
                    return obj => ((ResourceSchedule)obj)._toDatetime;
            }
            throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
        }

        public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            switch (propOrFieldInfo.Name)
            {
                case "_id":
                    // Setters unbox with exact casts, so the data layer must supply a boxed int,
                    // string or DateTime matching each field. A null value for _id throws on
                    // unboxing, while a null label is accepted.
                    return (obj, val) => ((ResourceSchedule)obj)._id = (int)val;
                case "_label":
                    return (obj, val) => ((ResourceSchedule)obj)._label = (string)val;
                case "_assetBundleId":
                    return (obj, val) => ((ResourceSchedule)obj)._assetBundleId = (int)val;
                case "_fromDatetime":
                    return (obj, val) => ((ResourceSchedule)obj)._fromDatetime = (DateTime)val;
                case "_toDatetime":
                    return (obj, val) => ((ResourceSchedule)obj)._toDatetime = (DateTime)val;
            }
            throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
        }
    }

    public ResourceSchedule() { }

    [Column("id"), PrimaryKey]
    protected int? _id;
    [Column("label")]
    protected string _label;
    [Column("asset_bundle_id")]
    protected int _assetBundleId;
    [Column("from_datetime")]
    protected DateTime _fromDatetime;
    [Column("to_datetime")]
    protected DateTime _toDatetime;

    /// <summary>
    /// Not a mapped column, so it is left out of storage, equality and hashing; only
    /// LoadAssetBundle and UnloadAssetBundle set it.
    /// </summary>
    public SE9AssetBundleManager.AssetBundleRef LoadedAssetBundleRef { get; private set; }

    /// <summary>
    /// AssetBundleデータ取得
    /// </summary>
    /// <value>The asset bundle data.</value>
    public AssetBundleData AssetBundleData
    {
        get
        {
            // Each read performs a fresh lookup in the context's bundle table by AssetBundleId, so
            // Context must be set.
            return Context.AssetBundleData.Get(AssetBundleId);
        }

        set
        {
            // Only the bundle's Id is stored; the record itself is not kept.
            if (value == null)
                throw new ArgumentNullException("value");
            AssetBundleId = value.Id;
        }
    }

    /// <summary>
    /// Gets a value indicating whether this instance is active now.
    /// </summary>
    /// <value><c>true</c> if this instance is active now; otherwise, <c>false</c>.</value>
    public bool IsActiveNow
    {
        get
        {
            // DateTime comparison ignores Kind, so the stored bounds must be on the same clock as
            // LSDateTime.LocalNow for this test to mean anything.
            return IsActiveAt(LSDateTime.LocalNow);
        }
    }

    /// <summary>
    /// Loads the asset bundle.
    /// </summary>
    public void LoadAssetBundle()
    {
        // Releases any previously loaded bundle, unloading all its objects, before taking the new
        // reference, so repeated calls never leave two references held.
        if (LoadedAssetBundleRef != null)
            UnloadAssetBundle(true);
        // The getter performs the lookup here and again on the next line. When it returns null,
        // the stored reference stays cleared.
        if (this.AssetBundleData != null)
        {
            LoadedAssetBundleRef = this.AssetBundleData.AssetBundleRef;
        }
        else
        { LoadedAssetBundleRef = null; }
    }

    /// <summary>
    /// Unloads the asset bundle.
    /// </summary>
    /// <param name="allObjects">If set to <c>true</c> all objects.</param>
    public void UnloadAssetBundle(bool allObjects = true)
    {
        // Calling again after an unload, or before any load, does nothing because the reference is
        // already null.
        if (LoadedAssetBundleRef != null)
        {
            LoadedAssetBundleRef.Unload(allObjects);
            // Cleared after unloading so that a later LoadAssetBundle or UnloadAssetBundle does
            // not unload the same reference twice.
            LoadedAssetBundleRef = null;
        }
    }

    /// <summary>
    /// Both bounds are inclusive: for a window from 10:00 to 12:00, 12:00 itself is active and
    /// 12:00:01 is not. If FromDatetime is after ToDatetime, no time is active.
    /// </summary>
    public bool IsActiveAt(DateTime time)
    { return FromDatetime <= time && time <= ToDatetime; }

    /// <summary>
    /// Gets or sets the context.
    /// </summary>
    /// <value>The context.</value>
    public GameContext Context { get; set; }

    /// <summary>
    /// Gets or sets the id.
    /// </summary>
    /// <value>The id.</value>
    public virtual int Id
    {
        get
        {
            // Throws until the primary key is set; IdAssigned tells whether it is safe to read.
            if (!_id.HasValue)
                throw new InvalidOperationException("Id not yet assigned.");
            return _id.Value;
        }
        set
        { _id = value; }
    }
    /// <summary>
    /// Gets the id assigned.
    /// </summary>
    /// <value><c>true</c> if id assigned; otherwise, <c>false</c>.</value>
    public bool IdAssigned
    {
        get
        { return _id.HasValue; }
    }
    /// <summary>
    /// Gets or sets the label.
    /// </summary>
    /// <value>The label.</value>
    public string Label
    {
        get
        { return _label; }
        set
        { _label = value; }
    }
    /// <summary>
    /// Gets or sets the asset bundle.
    /// </summary>
    /// <value>The asset bundle identifier.</value>
    public int AssetBundleId
    {
        get
        { return _assetBundleId; }
        set
        { _assetBundleId = value; }
    }
    /// <summary>
    /// Gets or sets the from datetime.
    /// </summary>
    /// <value>The from datetime.</value>
    public DateTime FromDatetime
    {
        get
        { return _fromDatetime; }
        set
        { _fromDatetime = value; }
    }
    /// <summary>
    /// Gets or sets the to datetime.
    /// </summary>
    /// <value>The to datetime.</value>
    public DateTime ToDatetime
    {
        get
        { return _toDatetime; }
        set
        { _toDatetime = value; }
    }

    public override bool Equals(object obj)
    {
        if (obj == null)
            return false;
        if (ReferenceEquals(this, obj))
            return true;
        // Requires the exact type, so derived instances never compare equal to this type.
        if (obj.GetType() != typeof(ResourceSchedule))
            return false;
        ResourceSchedule other = (ResourceSchedule)obj;
        // Labels are compared by value with the string equality operator, and two unassigned ids
        // count as equal.
        return _id == other._id
            && _label == other._label
            && _assetBundleId == other._assetBundleId
            && _fromDatetime == other._fromDatetime
            && _toDatetime == other._toDatetime
            ;
    }

    public override int GetHashCode()
    {
        // A null label and an unassigned _id each contribute 0, and the hash shifts whenever a
        // field is set.
        return _id.GetHashCode()
            ^ (_label != null ? _label.GetHashCode() : 0)
            ^ _assetBundleId.GetHashCode()
            ^ _fromDatetime.GetHashCode()
            ^ _toDatetime.GetHashCode()
            ;
    }

    public override string ToString()
    { return string.Format("[ResourceSchedule:  _id={0}, _label={1}, _assetBundleId={2}, _fromDatetime={3}, _toDatetime={4}]", _id, _label, _assetBundleId, _fromDatetime, _toDatetime); }

}
