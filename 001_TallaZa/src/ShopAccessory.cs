using UnityEngine;

#pragma warning disable 1591

/// <summary>
/// There is no description for this table in the database.
/// </summary>
[global::TallaZa.Data.TableAttribute("shop_accessories", OptIn=true, CheckCollationAttribute=false, CheckPrimaryKeyAttribute=true, CheckAutoIncrementAttribute=false, CheckIndexedAttribute=false, CheckNotNullAttribute=false, CheckMaxStringLengthAttribute=false, MappedFieldAccessorProviderType = typeof(global::ShopAccessory.MappedFieldAccessorProvider))]
public class ShopAccessory : global::TallaZa.Data.IEntity, global::TallaZa.Data.IIdAssignableEntity, global::TallaZa.Data.IHasContext<global::TallaZa.Data.GameContext>
{
	#region Abstract properties

	/// <summary>
	/// Null until the store assigns a key; read IdAssigned before Id on a new accessory.
	/// </summary>
	[global::TallaZa.Data.SQLite.PrimaryKeyAttribute]
	[global::TallaZa.Data.ColumnAttribute("id")]
	protected int? _id = null;
	/// <summary>
	/// There is no description for this column in the database.
	/// </summary>
	[global::TallaZa.Data.ColumnAttribute("building_id")]
	protected int _buildingId = default(int);
	/// <summary>
	/// There is no description for this column in the database.
	/// </summary>
	[global::TallaZa.Data.ColumnAttribute("accessory_type")]
	protected global::shop_accessories_accessory_type _accessoryType = default(global::shop_accessories_accessory_type);
	/// <summary>
	/// There is no description for this column in the database.
	/// </summary>
	[global::TallaZa.Data.ColumnAttribute("sprite_id")]
	protected int _spriteId = default(int);

	#endregion

	#region M:1 references
	/// <summary>
	/// Looked up through Context on every read. The setter copies only the key, so the given
	/// Building must already have an Id.
	/// </summary>
	public global::Building Building {
		get {
			return this.Context.Buildings.Get(this.BuildingId);
		}
		set {
			if (value == null) {
				throw new global::System.ArgumentNullException("value");
			}
			
			this.BuildingId = value.Id;
		}
	}
	
	
	/// <summary>
	/// The setter rejects null, so a sprite link can be changed but not cleared through this
	/// property; only SpriteId holds the stored value.
	/// </summary>
	public global::Sprite Sprite {
		get {
			return this.Context.Sprites.Get(this.SpriteId);
		}
		set {
			if (value == null) {
				throw new global::System.ArgumentNullException("value");
			}
			
			this.SpriteId = value.Id;
		}
	}
	#endregion

	/// <summary>
	/// Builds the thread image by appending "_thread" to the balloon sprite's name in the same
	/// atlas. For a sprite named "b1" this gives "b1_thread", so every balloon sprite needs a
	/// matching entry.
	/// </summary>
	public LSSpriteImage BalloonThread {
		get {
			// Non-balloon types log a warning and give null instead of throwing, so callers must
			// handle null.
			if (this.AccessoryType != shop_accessories_accessory_type.Balloon) {
				Debug.LogWarning ("this is not a balloon.");
				return null;
			}

			// Sprite is looked up again on each access, and either a missing sprite or a missing
			// atlas yields null.
			if (this.Sprite == null || this.Sprite.Atlas == null)
				return null;

			UIAtlas atlas = this.Sprite.Atlas;
			return new LSSpriteImage (atlas, this.Sprite.Name + "_thread");
		}
	}

	#region IEntity properties

	public global::TallaZa.Data.GameContext Context { get; set; }

	#endregion

	#region Columns

	/// <summary>
	/// There is no description for this column in the database.
	/// </summary>
	public virtual int Id {
		get {
			if (!this._id.HasValue) {
				throw new global::System.InvalidOperationException("Id not yet assigned.");
			}
			
			return this._id.Value;
		}
		set {
			this._id = value;
		}
	}

	/// <summary>
	/// There is no description for this column in the database. Returns true when the Id property can be accessed without throwing an exception.
	/// </summary>
	public bool IdAssigned {
		get {
			return this._id.HasValue;
		}
	}

	/// <summary>
	/// There is no description for this column in the database.
	/// </summary>
	public int BuildingId {
		get {
			return this._buildingId;
		}
		set {
			this._buildingId = value;
		}
	}

	/// <summary>
	/// There is no description for this column in the database.
	/// </summary>
	public global::shop_accessories_accessory_type AccessoryType {
		get {
			return this._accessoryType;
		}
		set {
			this._accessoryType = value;
		}
	}

	/// <summary>
	/// There is no description for this column in the database.
	/// </summary>
	public int SpriteId {
		get {
			return this._spriteId;
		}
		set {
			this._spriteId = value;
		}
	}

	#endregion

	#region Object overrides

	/// <summary>
	/// Overriden to compare objects by value.
	/// </summary>
	public override bool Equals (object obj)
	{
		if (obj == null) return false;
		if (object.ReferenceEquals (this, obj)) return true;
		if (obj.GetType () != typeof (global::ShopAccessory)) return false;
		var other = (global::ShopAccessory) obj;
		// Compares all four columns; two instances for the same row with different building or
		// sprite are unequal.
		return object.Equals(this._id, other._id) && object.Equals(this._buildingId, other._buildingId) && object.Equals(this._accessoryType, other._accessoryType) && object.Equals(this._spriteId, other._spriteId);
	}

	/// <summary>
	/// Overriden to generate a hash code for this object.
	/// </summary>
	public override int GetHashCode ()
	{
		return this._id.GetHashCode() ^ this._buildingId.GetHashCode() ^ this._accessoryType.GetHashCode() ^ this._spriteId.GetHashCode();
	}

	/// <summary>
	/// Overriden to show all fields in the object.
	/// </summary>
	public override string ToString ()
	{
		return string.Format ("[ShopAccessory:  _id={0}, _buildingId={1}, _accessoryType={2}, _spriteId={3}]", this._id, this._buildingId, this._accessoryType, this._spriteId);
	}

	#endregion

	#region Mapped Field Accessor Provider

	private class MappedFieldAccessorProvider : global::TallaZa.Data.SQLite.IMappedFieldAccessorProvider
	{
		public global::System.Func<object, object> GetGetFunc(global::TallaZa.Data.PropertyOrFieldInfo propOrFieldInfo)
		{
			// Keys are field names; they must stay in step with the declared fields or mapping
			// throws.
			switch (propOrFieldInfo.Name) {
				case "_id":
					return obj => ((global::ShopAccessory) obj )._id;					case "_buildingId":
					return obj => ((global::ShopAccessory) obj )._buildingId;					case "_accessoryType":
					return obj => ((global::ShopAccessory) obj )._accessoryType;					case "_spriteId":
					return obj => ((global::ShopAccessory) obj )._spriteId;				}
			throw new global::System.NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}
		
		public global::System.Action<object, object> GetSetFunc(global::TallaZa.Data.PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name) {
				case "_id":
					// The enum is cast through int, so the stored value must arrive boxed as an
					// int; a value of another numeric type would fail the unboxing cast.
					return (obj, val) => ((global::ShopAccessory) obj )._id = (int) val;					case "_buildingId":
					return (obj, val) => ((global::ShopAccessory) obj )._buildingId = (int) val;					case "_accessoryType":
					return (obj, val) => ((global::ShopAccessory) obj )._accessoryType = (global::shop_accessories_accessory_type) (int) val;					case "_spriteId":
					return (obj, val) => ((global::ShopAccessory) obj )._spriteId = (int) val;				}
			throw new global::System.NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}
	}

	#endregion // Mapped Field Accessor Provider
}
#pragma warning restore 1591
