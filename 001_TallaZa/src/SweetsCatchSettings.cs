/*
 * Maps one row of the "sweets_catch_settings" table to an object holding an item id, an appearance
 * probability, a heart multiplier and a minimum shooting interval. The item id resolves to an Item
 * through the attached Context. That item, or a second sprite id on it, supplies the sprite
 * returned by ShotItemSprite. A nested provider gives the mapping layer get and set delegates for
 * the five mapped fields. Equality and hashing cover those same five fields.
 */
using System;
using TallaZa.Data;
using TallaZa.Data.SQLite;
using TallaZa.CodeGenerator;

[Table("sweets_catch_settings",
	OptIn = true,
	MappedFieldAccessorProviderType=typeof(MappedFieldAccessorProvider),
	CheckCollationAttribute=false,
	CheckPrimaryKeyAttribute=true,
	CheckAutoIncrementAttribute=false,
	CheckIndexedAttribute=false,
	CheckNotNullAttribute=false,
	CheckMaxStringLengthAttribute=false	)]
public class SweetsCatchSettings : IEntity, IIdAssignableEntity, IHasContext<GameContext> {
	private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
	{  
		/// <summary>
		/// Any field name other than the five listed throws NotSupportedException, so a new mapped
		/// field needs a case here and in GetSetFunc.
		/// </summary>
		public Func<Object, Object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name)
			{
			case "_id": return delegate(Object obj) { return (Object)((SweetsCatchSettings)obj)._id; };
			case "_sweetItemId": return delegate(Object obj) { return (Object)((SweetsCatchSettings)obj)._sweetItemId; };
			case "_sweetItemAppearanceProbability": return delegate(Object obj) { return (Object)((SweetsCatchSettings)obj)._sweetItemAppearanceProbability; };
			case "_heartMultipler": return delegate(Object obj) { return (Object)((SweetsCatchSettings)obj)._heartMultipler; };
			case "_minShootingInterval": return delegate(Object obj) { return (Object)((SweetsCatchSettings)obj)._minShootingInterval; };
			default:
				throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
			}
		}

		/// <summary>
		/// These delegates write the fields directly. A probability arriving through them skips the
		/// clamp in the public setter. The two float fields need a boxed Single, so a boxed Double
		/// would fail the cast.
		/// </summary>
		public Action<Object, Object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name)
			{
			case "_id": return delegate(Object obj, Object val) { ((SweetsCatchSettings)obj)._id = (Int32)val; };
			case "_sweetItemId": return delegate(Object obj, Object val) { ((SweetsCatchSettings)obj)._sweetItemId = (Int32)val; };
			case "_sweetItemAppearanceProbability": return delegate(Object obj, Object val) { ((SweetsCatchSettings)obj)._sweetItemAppearanceProbability = (Single)val; };
			case "_heartMultipler": return delegate(Object obj, Object val) { ((SweetsCatchSettings)obj)._heartMultipler = (Int32)val; };
			case "_minShootingInterval": return delegate(Object obj, Object val) { ((SweetsCatchSettings)obj)._minShootingInterval = (Single)val; };
			default:
				throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
			}
		}
	}   
	[PrimaryKey]
	[Column("id")]
	protected int? _id;
	
	[Column("sweet_item_id")]
	protected int _sweetItemId;

	[Column("sweet_item_appearance_probability")]
	protected float _sweetItemAppearanceProbability;
	
	[Column("heart_multipler")]
	protected int _heartMultipler;
	
	[Column("min_shooting_interval")]
	protected float _minShootingInterval;
	
	public SweetsCatchSettings() : base() {
	}
	
	/// <summary>
	/// Needs Context to be attached, since the getter dereferences it without a check. The setter
	/// throws on null and copies only the item's Id.
	/// </summary>
	public Item SweetItem {
		get {
			return this.Context.Items.Get(SweetItemId);
		}
		set {
			if (value == null) {
				throw new System.ArgumentNullException ( "value" );
			}
			this.SweetItemId = value.Id;
		}
	}
	
	/// <summary>
	/// Prefers the sprite whose id is the item's ImageSpriteId2, looked up through the static
	/// LSGameManager.GameContext. Falls back to the item's own Sprite when that id is null or the
	/// lookup returns null. SweetItem must resolve to an item, because its members are read without
	/// a null check.
	/// </summary>
	public Sprite ShotItemSprite {
		get {
			var item = this.SweetItem;
			Sprite result = null;
			
			if(item.ImageSpriteId2 != null){
				result = LSGameManager.GameContext.Sprites.Get(item.ImageSpriteId2.Value);
			}
			
			if(result == null){
				result = item.Sprite;
			}
			return result;
		}
	}

	[ProtectFromCodeGenerator]
	public float SweetItemAppearanceProbability {
		get {
			return this._sweetItemAppearanceProbability;
		}
		set {
			// Clamp01 keeps the stored value within 0..1: setting 1.5 stores 1, setting -0.2
			// stores 0, and setting 0.3 stores 0.3.
			this._sweetItemAppearanceProbability = UnityEngine.Mathf.Clamp01(value);
		}
	}
	
	public GameContext Context { get; set; }
	
	/// <summary>
	/// Throws InvalidOperationException until an id has been set; use IdAssigned to test first.
	/// </summary>
	public virtual int Id {
		get {
			if (!_id.HasValue) {
				throw new System.InvalidOperationException ( "Id not yet assigned." );
			}
			return _id.Value; 
		}
		set {
			_id = value; 
		}
	}
	
	public bool IdAssigned {
		get {
			return _id != null;
		}
	}
	
	public int SweetItemId {
		get {
			return _sweetItemId;
		}
		set {
			_sweetItemId = value;
		}
	}
	
	public int HeartMultipler {
		get {
			return _heartMultipler;
		}
		set {
			_heartMultipler = value;
		}
	}
	
	public float MinShootingInterval {
		get {
			return _minShootingInterval;
		}
		set {
			_minShootingInterval = value;
		}
	}
	
	/// <summary>
	/// Requires the exact type SweetsCatchSettings. The float fields compare with ==, so a NaN in
	/// either one makes two separate copies unequal.
	/// </summary>
	public override bool Equals (object obj)
	{
		if (obj == null)
			return false;
		if (object.ReferenceEquals(this, obj))
			return true;
		if (obj.GetType() != typeof(SweetsCatchSettings))
			return false;
		SweetsCatchSettings other = (SweetsCatchSettings)obj;
		return _id == other._id && _sweetItemId == other._sweetItemId && _sweetItemAppearanceProbability == other._sweetItemAppearanceProbability && _heartMultipler == other._heartMultipler && _minShootingInterval == other._minShootingInterval;
	}
	
	public override int GetHashCode ()
	{
		return _id.GetHashCode() ^ _sweetItemId.GetHashCode() ^ _sweetItemAppearanceProbability.GetHashCode() ^ _heartMultipler.GetHashCode() ^ _minShootingInterval.GetHashCode();
	}
	
	public override string ToString ()
	{
		return string.Format ("[SweetsCatchSettings: " +
				" _id={0}" + 
				", _sweetItemId={1}" + 
				", _sweetItemAppearanceProbability={2}" + 
				", _heartMultipler={3}" + 
				", _minShootingInterval={4}]",
				_id, _sweetItemId, _sweetItemAppearanceProbability, _heartMultipler, _minShootingInterval
		);
	}
}
