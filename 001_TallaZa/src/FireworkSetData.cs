/*
 * Represents one row of the firework_sets table: a show window set by start and end datetimes, a
 * maximum number of appearances, and timestamps. The fireworks themselves are not stored on the
 * instance. Fireworks queries Context.Fireworks by Id on every read, and both DrawFireworkLot and
 * GetAssetBundleRequirements build on that query, so Context and Id must be set before any of them
 * is used. WithinValidPeriod checks the window against LSDateTime.LocalNow. The nested
 * MappedFieldAccessorProvider supplies per-field getter and setter delegates, and equality,
 * hashing and ToString cover the six mapped fields.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using TallaZa.Data;
using TallaZa.Data.SQLite;

[Table ("firework_sets", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(MappedFieldAccessorProvider))]
public class FireworkSetData : IEntity, IIdAssignableEntity, IHasContext<GameContext> {
	[Column ("id")][PrimaryKey]
	protected int? _id;
	[Column ("max_number_of_appearing")]
	protected int _maxNumberOfAppearing;
	[Column ("show_start_datetime")]
	protected DateTime _showStartDatetime;
	[Column ("show_end_datetime")]
	protected DateTime _showEndDatetime;
	[Column ("created")]
	protected DateTime? _created;
	[Column ("modified")]
	protected DateTime? _modified;

	/// <summary>
	/// This is not cached: each read runs a fresh FindAllByFireworkSetId lookup, and reading Id
	/// throws if the set has no id yet.
	/// </summary>
	public IEnumerable<Firework> Fireworks {
		get { return Context.Fireworks.FindAllByFireworkSetId (Id); }
	}
	/// <summary>
	/// Both bounds are inclusive. With a window of 10:00 to 12:00, a LocalNow of exactly 12:00
	/// still counts as within the period, while 12:00:01 does not.
	/// </summary>
	public bool WithinValidPeriod {
		get {
			DateTime nowDateTime = LSDateTime.LocalNow;
			return ShowStartDatetime <= nowDateTime && nowDateTime <= ShowEndDatetime;
		}
	}

	/// <summary>
	/// Turns the firework query into a list and passes it to SE9Utility.PickRandom, so each call
	/// runs the lookup again.
	/// </summary>
	public Firework DrawFireworkLot ()
	{
		return SE9Utility.PickRandom<Firework> (Fireworks.ToList ());
	}
		
	/// <summary>
	/// Iterator method: Context.AssetBundleData is read and the fireworks are queried only when
	/// enumeration starts, not when this is called. It yields one entry per firework, so fireworks
	/// that share an AssetBundleId produce repeated entries.
	/// </summary>
	public IEnumerable<AssetBundleData> GetAssetBundleRequirements ()
	{
		AssetBundleDataSet assetBundleData = Context.AssetBundleData;
		foreach (var firework in Fireworks) {
			yield return assetBundleData.Get (firework.AssetBundleId);
		}
	}

	public GameContext Context { get; set; }

	public virtual int Id {
		get {
			if (!_id.HasValue) {
				throw new InvalidOperationException ("Id not yet assigned.");
			}
			return _id.Value;
		}
		set {
			this._id = value;
		}
	}
	public bool IdAssigned { get { return _id.HasValue; } }

	public int MaxNumberOfAppearing {
		get { return this._maxNumberOfAppearing; }
		set { this._maxNumberOfAppearing = value; }
	}
	public DateTime ShowStartDatetime {
		get { return this._showStartDatetime; }
		set { this._showStartDatetime = value; }
	}
	public DateTime ShowEndDatetime {
		get { return this._showEndDatetime; }
		set { this._showEndDatetime = value; }
	}
	public DateTime? Created {
		get { return this._created; }
		set { this._created = value; }
	}
	public DateTime? Modified {
		get { return this._modified; }
		set { this._modified = value; }
	}

	public override bool Equals (object obj)
	{
		if (obj == null) {
			return false;
		}
		if (object.ReferenceEquals (this, obj)) {
			return true;
		}
		// Requires the exact type, so an instance of a subclass never equals a FireworkSetData.
		if (!(obj.GetType () == typeof(FireworkSetData))) {
			return false;
		}
		var toCompare = (FireworkSetData)obj;
		return
			this._id == toCompare._id &&
			this._maxNumberOfAppearing == toCompare._maxNumberOfAppearing &&
			this._showStartDatetime == toCompare._showStartDatetime &&
			this._showEndDatetime == toCompare._showEndDatetime &&
			this._created == toCompare._created &&
			this._modified == toCompare._modified;
	}

	public override int GetHashCode ()
	{
		return
            _id.GetHashCode () ^
			_maxNumberOfAppearing.GetHashCode () ^
			_showStartDatetime.GetHashCode () ^
			_showEndDatetime.GetHashCode () ^
			_created.GetHashCode () ^
			_modified.GetHashCode ()
			;
	}

	public override string ToString ()
	{
		return string.Format (
			"[FireworkSetData:  _id={0}, _maxNumberOfAppearing={1}, _showStartDatetime={2}, _showEndDatetime={3}, _created={4}, _modified={5}]",
			_id,
			_maxNumberOfAppearing,
			_showStartDatetime,
			_showEndDatetime,
			_created,
			_modified);
	}

	class MappedFieldAccessorProvider : TallaZa.Data.SQLite.IMappedFieldAccessorProvider {
		public Func<object, object> GetGetFunc (PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name) {
			case "_id": return (obj) => ((FireworkSetData)obj)._id;
			case "_maxNumberOfAppearing": return (obj) => ((FireworkSetData)obj)._maxNumberOfAppearing;
			case "_showStartDatetime": return (obj) => ((FireworkSetData)obj)._showStartDatetime;
			case "_showEndDatetime": return (obj) => ((FireworkSetData)obj)._showEndDatetime;
			case "_created": return (obj) => ((FireworkSetData)obj)._created;
			case "_modified": return (obj) => ((FireworkSetData)obj)._modified;
			}
			throw new NotSupportedException ("not supported field: " + propOrFieldInfo.Name);
		}

		public Action<object, object> GetSetFunc (PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name) {
			// The value must be a boxed int; storing it makes IdAssigned true.
			case "_id": return (obj, val) => ((FireworkSetData)obj)._id = (int)val;
			case "_maxNumberOfAppearing": return (obj, val) => ((FireworkSetData)obj)._maxNumberOfAppearing = (int)val;
			case "_showStartDatetime": return (obj, val) => ((FireworkSetData)obj)._showStartDatetime = (DateTime)val;
			case "_showEndDatetime": return (obj, val) => ((FireworkSetData)obj)._showEndDatetime = (DateTime)val;
			case "_created": return (obj, val) => ((FireworkSetData)obj)._created = (DateTime?)val;
			case "_modified": return (obj, val) => ((FireworkSetData)obj)._modified = (DateTime?)val;
			}
			throw new NotSupportedException ("not supported field: " + propOrFieldInfo.Name);
		}
	}

}
