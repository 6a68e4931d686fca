/*
 * Represents one row of player_resource_injection_slots, holding a slot number and an optional
 * asset bundle reference, and raises PropertyChanged when Slot or AssetBundleId changes. The
 * bundle is resolved on demand through the attached StreetContext, and the nested provider lets
 * the data layer read and write the fields by name without going through the properties.
 */
using System;
using System.ComponentModel;
using TallaZa.Data;
using TallaZa.Data.SQLite;

// Table: player_resource_injection_slots
[Table ("player_resource_injection_slots", OptIn=true, CheckPrimaryKeyAttribute=true, MappedFieldAccessorProviderType=typeof(MappedFieldAccessorProvider))]
public class PlayerResourceInjectionSlot : INotifyPropertyChanged, IIdAssignableEntity, IHasContext<StreetContext>
{
	#region private fields
	
	[Column("id")] [PrimaryKey]
	protected int? _id;
		
	[Column("slot")]
	protected int _slot;
		
	[Column("asset_bundle_id")]
	protected int? _assetBundleId;
		
	#endregion
	
	#region public properties
	
	public StreetContext Context { get; set; }

	/// <summary>
	/// Throws until an id is assigned; use IdAssigned to test. Setting it raises no
	/// PropertyChanged.
	/// </summary>
	public virtual int Id
	{
		get {
			if (!_id.HasValue)
				throw new InvalidOperationException("Id not yet assigned.");

			return _id.Value;
		}
		set {
			_id = value;
		}
	}

	public bool IdAssigned {
		get { return _id.HasValue; }
	}
				
	public int Slot
	{
		get {
			return _slot;
		}
		set {
			// Only a different value is stored and announced.
			if (value != _slot) {
				_slot = value;
				OnPropertyChanged("Slot");
			}
		}
	}
				
	public int? AssetBundleId
	{
		get {
			return _assetBundleId;
		}
		set {
			if (value != _assetBundleId) {
				_assetBundleId = value;
				OnPropertyChanged("AssetBundleId");
			}
		}
	}
				
	#endregion
	
	#region relations
	/// <summary>
	/// Requires an attached Context even when AssetBundleId is null; a null id then yields null,
	/// otherwise each read looks the bundle up again. Setting null clears the reference, and
	/// setting a bundle copies its Id, which throws if that bundle has none.
	/// </summary>
	public AssetBundleData AssetBundleData {
		get {
			if (Context == null)
				throw new InvalidOperationException ("Context not yet attached.");
			
			if (AssetBundleId == null)
				return null;
				
			return Context.AssetBundleData.Get(AssetBundleId.Value);
		}
		set {
			if (value == null)
				AssetBundleId = null;
			else
				AssetBundleId = value.Id;
		}
	}

	#endregion

	#region Events

	public event PropertyChangedEventHandler PropertyChanged;

	protected void OnPropertyChanged(string propName)
	{
		var evt = PropertyChanged;
		if (evt != null)
			evt(this, new PropertyChangedEventArgs(propName));
	}

	#endregion

	#region Object overrides

	public override bool Equals(object obj)
	{
		if (obj == null)
			return false;
		
		if (object.ReferenceEquals(this, obj))
			return true;
		
		// Exact type match, so derived instances are never equal to this type.
		if (obj.GetType() != typeof(PlayerResourceInjectionSlot))
			return false;
		
		var ent = (PlayerResourceInjectionSlot)obj;
		// Equality covers all three fields, so two unsaved slots with the same Slot and
		// AssetBundleId compare equal.
		return _id == ent._id && _slot == ent._slot && _assetBundleId == ent._assetBundleId;
	}
	
    public override int GetHashCode()
    {
      // Null fields contribute 0, and the hash changes whenever any field changes.
      return _id.GetHashCode() ^ _slot.GetHashCode() ^ _assetBundleId.GetHashCode();
    }

    public override string ToString ()
    {
        return string.Format("[PlayerResourceInjectionSlot:  _id={0}, _slot={1}, _assetBundleId={2}]", _id, _slot, _assetBundleId);
    }
	#endregion

	/// <summary>
	/// Returns per-field delegates that write the fields directly, so no change events fire; names
	/// other than the three mapped fields throw NotSupportedException.
	/// </summary>
	private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider {
		public System.Func<object,object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch(propOrFieldInfo.Name) {
				case "_id": return obj => ((PlayerResourceInjectionSlot)obj)._id;
				case "_slot": return obj => ((PlayerResourceInjectionSlot)obj)._slot;
				case "_assetBundleId": return obj => ((PlayerResourceInjectionSlot)obj)._assetBundleId;
			}
			throw new System.NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}

		public System.Action<object,object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch(propOrFieldInfo.Name) {
				case "_id": return (obj,val) => ((PlayerResourceInjectionSlot)obj)._id = (int)val;
				case "_slot": return (obj,val) => ((PlayerResourceInjectionSlot)obj)._slot = (int)val;
				case "_assetBundleId": return (obj,val) => ((PlayerResourceInjectionSlot)obj)._assetBundleId = (int?)val;
			}
			throw new System.NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}
	}
}
