/*
 * Holds one row of the obake_sets table and adds behaviour built on it: finding the set's obakes,
 * checking whether the current time falls inside its show window, drawing one obake at random by
 * weight, and listing the asset bundle records those obakes need. Finding, drawing and listing all
 * go through Context and Id, so both must be set before they are used. The field mapping,
 * equality, hashing and accessor provider follow the same pattern as Obake and cover eight fields.
 */
using System;
using TallaZa.CodeGenerator;
using TallaZa.Data;
using TallaZa.Data.SQLite;
using System.Linq;
using System.Collections.Generic;

[Table("obake_sets", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(ObakeSetData.MappedFieldAccessorProvider))]
public class ObakeSetData : IEntity, IIdAssignableEntity, IHasLanguageMask, IHasContext<GameContext> {
	[PrimaryKey]
	[Column("id")]
	protected int? _id;
	[Column("language_mask")]
	protected long _languageMask;
	[Column("scene_id")]
	protected scenes_id _sceneId;
	[Column("max_number_of_appearing")]
	protected int _maxNumberOfAppearing;
	[Column("show_start_datetime")]
	protected DateTime _showStartDatetime;
	[Column("show_end_datetime")]
	protected DateTime _showEndDatetime;
	[Column("created")]
	protected DateTime? _created;
	[Column("modified")]
	protected DateTime? _modified;
	
	public ObakeSetData() {
	}
	
	public IEnumerable<Obake> Obakes {
		get {
			// Calls the lookup again on every read, so each method below that reads Obakes sees
			// the set's current members. Reading it before Id is assigned throws.
			return Context.Obakes
				.FindAllByObakeSetId(Id);
		}
	}
	
	public bool WithinValidPeriod {
		get {
			var now = LSDateTime.LocalNow;
			// Both ends are inclusive. With a window from 10:00 to 12:00, a now of exactly 12:00
			// still counts as inside it.
			return ShowStartDatetime <= now && now <= ShowEndDatetime;
		}
	}
	
	[ProtectFromCodeGenerator]
	public LSLanguageMask LanguageMask {
		// Builds a new wrapper from the stored bits on each read, and the setter keeps only
		// BitMask.
		get { return new LSLanguageMask(_languageMask); }
		set { _languageMask = value.BitMask; }
	}
	
	public Obake DrawObakeLot() {
		// Turns each weight into a float fraction of 100. The 100.0f keeps the division in
		// floating point, so a weight of 30 gives 0.3 instead of the 0 that integer division would
		// give. The comparer decides which obakes count as the same key, and ToDictionary throws
		// ArgumentException if two obakes collide under it.
		var obakeAndProbability = Obakes.ToDictionary(obake => obake, 
		                                              obake => (obake.AppearedWeight / 100.0f),
		                                              new EntityIdEqualityComparer<Obake>());
		return SE9Utility.PickRandomWithWeight(obakeAndProbability);
	}
	
	public IEnumerable<AssetBundleData> GetAssetBundleRequirements() {
		// This runs inside an iterator, so this lookup and the query below happen only when
		// enumeration starts, and again on each new enumeration.
		var assetBundleDataSet = Context.AssetBundleData;
		foreach (var obake in Obakes) {
			// Yields one record per obake, so obakes that share an asset bundle id yield the same
			// bundle more than once.
			yield return assetBundleDataSet.Get(obake.AssetBundleId);
		}
	}
	
	public GameContext Context { get; set; }
	
	public virtual int Id {
		get {
			if (!_id.HasValue) {
				throw new InvalidOperationException("Id not yet assigned.");
			}
			return _id.Value;
		}
		set { _id = value; }
	}
	
	public bool IdAssigned {
		get { return _id.HasValue; }
	}
	
	public scenes_id SceneId {
		get { return _sceneId; }
		set { _sceneId = value; }
	}
	
	public int MaxNumberOfAppearing {
		get { return _maxNumberOfAppearing; }
		set { _maxNumberOfAppearing = value; }
	}
	
	public DateTime ShowStartDatetime {
		get { return _showStartDatetime; }
		set { _showStartDatetime = value; }
	}
	
	public DateTime ShowEndDatetime {
		get { return _showEndDatetime; }
		set { _showEndDatetime = value; }
	}
	
	public DateTime? Created {
		get { return _created; }
		set { _created = value; }
	}
	
	public DateTime? Modified {
		get { return _modified; }
		set { _modified = value; }
	}
	
	public override bool Equals(object obj) {
		if (obj == null) {
			return false;
		}
		
		// If both are the same instance, skip
		if (object.ReferenceEquals(this, obj)) {
			return true;
		}
		
		// If obj is not of proper type, skip
		if (obj.GetType() != typeof(ObakeSetData)) {
			return false;
		}
		
		// Go for member data equality
		ObakeSetData objObakeSetData = (ObakeSetData)obj;
		
		// The show dates use DateTime equality, which compares ticks and ignores Kind.
		return (_id			== objObakeSetData._id)
			 && (_languageMask		== objObakeSetData._languageMask)
			 && (_sceneId			== objObakeSetData._sceneId)
			 && (_maxNumberOfAppearing			== objObakeSetData._maxNumberOfAppearing)
			 && (_showStartDatetime			== objObakeSetData._showStartDatetime)
			 && (_showEndDatetime			== objObakeSetData._showEndDatetime)
			 && (_created			== objObakeSetData._created)
			 && (_modified			== objObakeSetData._modified)
			;
	}
	
	public override int GetHashCode() {
		// Uses the same XOR scheme over the fields that Equals compares. Mutating a field while
		// the object is a hash key strands it under its old hash.
		return _id.GetHashCode()
			^ _languageMask.GetHashCode()
			^ _sceneId.GetHashCode()
			^ _maxNumberOfAppearing.GetHashCode()
			^ _showStartDatetime.GetHashCode()
			^ _showEndDatetime.GetHashCode()
			^ _created.GetHashCode()
			^ _modified.GetHashCode()
			;
	}
	
	public override string ToString() {
		return string.Format("[ObakeSetData:  _id={0}, _languageMask={1}, _sceneId={2}, _maxNumberOfAppearing={3}, _showStartDatetime={4}, _showEndDatetime={5}, _created={6}, _modified={7}]", 
		                     _id, 
		                     _languageMask, 
		                     _sceneId, 
		                     _maxNumberOfAppearing, 
		                     _showStartDatetime, 
		                     _showEndDatetime, 
		                     _created, 
		                     _modified);
	}
	
	private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider {
		public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo) {
			switch (propOrFieldInfo.Name) {
			case "_id": return obj => ((ObakeSetData)obj)._id;
			case "_languageMask": return obj => ((ObakeSetData)obj)._languageMask;
			case "_sceneId": return obj => ((ObakeSetData)obj)._sceneId;
			case "_maxNumberOfAppearing": return obj => ((ObakeSetData)obj)._maxNumberOfAppearing;
			case "_showStartDatetime": return obj => ((ObakeSetData)obj)._showStartDatetime;
			case "_showEndDatetime": return obj => ((ObakeSetData)obj)._showEndDatetime;
			case "_created": return obj => ((ObakeSetData)obj)._created;
			case "_modified": return obj => ((ObakeSetData)obj)._modified;
			default: throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
			}
		}
		
		public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo) {
			switch (propOrFieldInfo.Name) {
			case "_id": return (obj, val) => ((ObakeSetData)obj)._id = (int)val;
			// The value must arrive as a boxed long, and a boxed int here throws
			// InvalidCastException.
			case "_languageMask": return (obj, val) => ((ObakeSetData)obj)._languageMask = (long)val;
			// The value must arrive as a boxed int. It is unboxed as int and then converted to
			// scenes_id.
			case "_sceneId": return (obj, val) => ((ObakeSetData)obj)._sceneId = (scenes_id)(int)val;
			case "_maxNumberOfAppearing": return (obj, val) => ((ObakeSetData)obj)._maxNumberOfAppearing = (int)val;
			case "_showStartDatetime": return (obj, val) => ((ObakeSetData)obj)._showStartDatetime = (DateTime)val;
			case "_showEndDatetime": return (obj, val) => ((ObakeSetData)obj)._showEndDatetime = (DateTime)val;
			case "_created": return (obj, val) => ((ObakeSetData)obj)._created = (DateTime?)val;
			case "_modified": return (obj, val) => ((ObakeSetData)obj)._modified = (DateTime?)val;
			default: throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
			}
		}
	}
}
