/*
 * Maps one row of building_ride_character_animations: the ride it belongs to, where its animation
 * comes from, which way the character faces and whether the animation repeats. CharacterAnimation
 * turns the two source columns into a CharacterMotion, loading an asset bundle through the
 * attached GameContext when a bundle id is set and otherwise using the built-in name. The
 * BuildingRide relationship reads and writes only the building_ride_id column and resolves the
 * ride through Context on each read. The data layer moves column values through the nested
 * MappedFieldAccessorProvider, whose setters expect the boxed types they cast to.
 */
using System;
using TallaZa.Data;
using TallaZa.Data.SQLite;


[Table("building_ride_character_animations", OptIn = true, CheckPrimaryKeyAttribute=true, MappedFieldAccessorProviderType=typeof(BuildingRideCharacterAnimation.MappedFieldAccessorProvider))]
public class BuildingRideCharacterAnimation :
	IEntity,
	IIdAssignableEntity,
	IHasContext<GameContext>
{
	public BuildingRideCharacterAnimation()
	{
	}
	
	[Column("id")]
	[PrimaryKey]
	protected int? _id;
	
	[Column("building_ride_id")]
	protected int _buildingRideId;
	
	[Column("animation_asset_bundle_id")]
	protected int? _animationAssetBundleId;
	
	[Column("animation_builtin_name")]
	protected string _animationBuiltinName;
	
	[Column("face_direction")]
	protected building_ride_character_animations_face_direction _faceDirection;
	
	[Column("repeat_animation")]
	protected bool _repeatAnimation;
	
	public CharacterMotion CharacterAnimation
	{
		get
		{
			AssetBundleData bundle;
			// The bundle id wins when both sources are set: with bundle id 3 and a built-in name,
			// the name is ignored and bundle 3 is loaded through Context.AssetBundleData.
			if(AnimationAssetBundleId != null)
			{
				bundle = Context.AssetBundleData.Get(AnimationAssetBundleId.Value);
				return new CharacterMotion(bundle);
			}
			else if(AnimationBuiltinName != null)
			{
				return new CharacterMotion(AnimationBuiltinName);
			}
			else
			{
				// A row with neither source set is reported on every read of this property.
				throw new InvalidOperationException("AnimationAssetBundleId or AnimationBuiltinName must be specified.");
			}
		}
	}
	
	// TallaZa.Data.IHasContext<GameContext>
	
	public GameContext Context { get; set; }
	
	
	// TallaZa.Data.IIdAssignableEntity
	
	public virtual int Id
	{
		get
		{
			// Reading Id before assignment throws; IdAssigned reports whether it is safe to read.
			if(!_id.HasValue) { throw new InvalidOperationException("Id not yet assigned."); }
			return _id.Value;
		}
		set
		{
			_id = value;
		}
	}
	
	public bool IdAssigned { get { return _id.HasValue; } }
	
	
	// Column Getter/Setter
	
	public int BuildingRideId
	{
		get {  return _buildingRideId; }
		set {  _buildingRideId = value;  }
	}
	
	public int? AnimationAssetBundleId
	{
		get {  return _animationAssetBundleId; }
		set {  _animationAssetBundleId = value;  }
	}
	
	public string AnimationBuiltinName
	{
		get {  return _animationBuiltinName; }
		set {  _animationBuiltinName = value;  }
	}
	
	public building_ride_character_animations_face_direction FaceDirection
	{
		get {  return _faceDirection; }
		set {  _faceDirection = value;  }
	}
	
	public bool RepeatAnimation
	{
		get {  return _repeatAnimation; }
		set {  _repeatAnimation = value;  }
	}
	
	
	// Relationship Getter/Setter
	
	public BuildingRide BuildingRide
	{
		get
		{ 
			if(Context == null) { throw new InvalidOperationException("Context not yet attached."); }
			// Fetches the ride by id through Context on every read; the entity keeps no reference
			// to it.
			return Context.BuildingRides.Get(this.BuildingRideId);
		}
		set
		{ 
			if(value == null) { throw new ArgumentNullException("value"); }
			// Only the id is copied, so the given ride must already have its id assigned, or its
			// Id getter throws here.
			this.BuildingRideId = value.Id;
		}
	}
	
	
	// Overrides
	
	public override bool Equals(object obj)
	{
		if(obj == null) { return false; }
		if(object.ReferenceEquals(this,obj)) { return true; }
		if(obj.GetType() != typeof(global::BuildingRideCharacterAnimation)) { return false; }
		
		var val = (global::BuildingRideCharacterAnimation)obj;
		// Value comparison over all six columns; string == compares the built-in names by content.
		return this._id == val._id &&
			this._buildingRideId == val._buildingRideId &&
			this._animationAssetBundleId == val._animationAssetBundleId &&
			this._animationBuiltinName == val._animationBuiltinName &&
			this._faceDirection == val._faceDirection &&
			this._repeatAnimation == val._repeatAnimation;
	}
	
	public override int GetHashCode()
	{
		// A null built-in name contributes 0 and a null bundle id also hashes to 0, so equal
		// entities always produce equal hashes.
		return
			_id.GetHashCode() ^
			_buildingRideId.GetHashCode() ^
			_animationAssetBundleId.GetHashCode() ^
			(!object.ReferenceEquals(_animationBuiltinName, null) ? _animationBuiltinName.GetHashCode() : 0) ^
			_faceDirection.GetHashCode() ^
			_repeatAnimation.GetHashCode();
	}
	
	public override string ToString()
	{
		return string.Format("[BuildingRideCharacterAnimation: "+
		                     "  _id={0}, _buildingRideId={1}, _animationAssetBundleId={2}, _animationBuiltinName={3}, _faceDirection={4}, _repeatAnimation={5}]",
		                     _id,_buildingRideId,_animationAssetBundleId,_animationBuiltinName,_faceDirection,_repeatAnimation);
	}
	
	private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
	{
		public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch(propOrFieldInfo.Name)
			{
				case "_id": return obj => ((global::BuildingRideCharacterAnimation)obj)._id;
				case "_buildingRideId": return obj => ((global::BuildingRideCharacterAnimation)obj)._buildingRideId;
				case "_animationAssetBundleId": return obj => ((global::BuildingRideCharacterAnimation)obj)._animationAssetBundleId;
				case "_animationBuiltinName": return obj => ((global::BuildingRideCharacterAnimation)obj)._animationBuiltinName;
				case "_faceDirection": return obj => ((global::BuildingRideCharacterAnimation)obj)._faceDirection;
				case "_repeatAnimation": return obj => ((global::BuildingRideCharacterAnimation)obj)._repeatAnimation;
				default: throw new NotSupportedException("not supported field: "+propOrFieldInfo.Name);
			}
		}
		
		public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch(propOrFieldInfo.Name)
			{
				case "_id": return (obj, val) => ((global::BuildingRideCharacterAnimation)obj)._id = (int)val;
				case "_buildingRideId": return (obj, val) => ((global::BuildingRideCharacterAnimation)obj)._buildingRideId = (int)val;
				// A null val stays null here, because unboxing to int? accepts null.
				case "_animationAssetBundleId": return (obj, val) => ((global::BuildingRideCharacterAnimation)obj)._animationAssetBundleId = (int?)val;
				case "_animationBuiltinName": return (obj, val) => ((global::BuildingRideCharacterAnimation)obj)._animationBuiltinName = (string)val;
				// val is unboxed as int and then cast to the enum, so a number with no named enum
				// value is stored unchanged.
				case "_faceDirection": return (obj, val) => ((global::BuildingRideCharacterAnimation)obj)._faceDirection = (building_ride_character_animations_face_direction)(int)val;
				case "_repeatAnimation": return (obj, val) => ((global::BuildingRideCharacterAnimation)obj)._repeatAnimation = (bool)val;
				default: throw new NotSupportedException("not supported field: "+propOrFieldInfo.Name);
			}
		}
	}
}
