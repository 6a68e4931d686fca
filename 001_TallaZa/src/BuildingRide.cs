/*
 * Maps one row of the building_rides table to an entity that holds an id and a building id, and
 * reaches the ride's character animations through the attached GameContext. The data layer reads
 * and writes the two fields through the delegates returned by the nested
 * MappedFieldAccessorProvider. Context must be attached and an id assigned before
 * GetNextCharacterAnimation or BuildingRideCharacterAnimations is used, since both read Id.
 */
using System;
using TallaZa.Data;
using TallaZa.Data.SQLite;


[Table("building_rides", OptIn = true, CheckPrimaryKeyAttribute=true, MappedFieldAccessorProviderType=typeof(BuildingRide.MappedFieldAccessorProvider))]
public class BuildingRide :
	IEntity,
	IIdAssignableEntity,
	IHasContext<GameContext>
{
	public BuildingRide()
	{
	}
	
	[PrimaryKey]
	[Column("id")]
	protected int? _id;
	
	[Column("building_id")]
	protected int _buildingId;
	
	public BuildingRideCharacterAnimation GetNextCharacterAnimation()
	{
		// Hands every animation whose building ride id equals this ride's Id to
		// SE9Utility.PickRandom, so it throws just as BuildingRideCharacterAnimations does when
		// Context or the id is missing.
		return SE9Utility.PickRandom(BuildingRideCharacterAnimations);
	}
	
	
	// TallaZa.Data.IHasContext<GameContext>
	
	public GameContext Context { get; set; }
	
	
	// TallaZa.Data.IIdAssignableEntity
	
	public virtual int Id
	{
		get
		{
			// Reading Id before assignment throws instead of returning a default; callers can
			// check IdAssigned first.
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
	
	public int BuildingId
	{
		get {  return _buildingId; }
		set {  _buildingId = value;  }
	}
	
	
	// Relationship Getter/Setter
	
	public EntityLookupResult<BuildingRideCharacterAnimation> BuildingRideCharacterAnimations
	{
		get
		{ 
			if(Context == null) { throw new InvalidOperationException("Context not yet attached."); }
			// The rows are looked up again on every read, by this ride's Id; nothing is cached on
			// the entity.
			return Context.BuildingRideCharacterAnimations.FindAllByBuildingRideId(this.Id);
		}
	}
	
	
	// Overrides
	
	public override bool Equals(object obj)
	{
		if(obj == null) { return false; }
		if(object.ReferenceEquals(this,obj)) { return true; }
		// Requires an exact type match, so an instance of a subclass never equals a BuildingRide.
		if(obj.GetType() != typeof(global::BuildingRide)) { return false; }
		
		var val = (global::BuildingRide)obj;
		// Compares field values, not identity: two unsaved rides with null ids and building id 7
		// are equal.
		return this._id == val._id &&
			this._buildingId == val._buildingId;
	}
	
	public override int GetHashCode()
	{
		// A null _id hashes to 0, so an unsaved ride with building id 7 hashes to 7.
		return
			_id.GetHashCode() ^
			_buildingId.GetHashCode();
	}
	
	public override string ToString()
	{
		return string.Format("[BuildingRide: "+
		                     "  _id={0}, _buildingId={1}]",
		                     _id,_buildingId);
	}
	
	private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
	{
		public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch(propOrFieldInfo.Name)
			{
				case "_id": return obj => ((global::BuildingRide)obj)._id;
				case "_buildingId": return obj => ((global::BuildingRide)obj)._buildingId;
				default: throw new NotSupportedException("not supported field: "+propOrFieldInfo.Name);
			}
		}
		
		public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch(propOrFieldInfo.Name)
			{
				// val is unboxed as int before widening to int?, so the caller must pass a boxed
				// int.
				case "_id": return (obj, val) => ((global::BuildingRide)obj)._id = (int)val;
				case "_buildingId": return (obj, val) => ((global::BuildingRide)obj)._buildingId = (int)val;
				default: throw new NotSupportedException("not supported field: "+propOrFieldInfo.Name);
			}
		}
	}
}
