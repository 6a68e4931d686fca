/*
 * Maps one row of the workshop_settings table to an entity whose properties read and write
 * protected fields tagged with Column attributes. The Table attribute names the nested
 * MappedFieldAccessorProvider, which hands out a getter and a setter delegate for each field name.
 * Equals, GetHashCode and ToString all cover the same six fields, while Context is a plain
 * property with no column.
 */
using System;
using TallaZa.Data;
using TallaZa.Data.SQLite;


/// <summary>ワークショップ設定</summary>
[Table("workshop_settings", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(WorkshopSettings.MappedFieldAccessorProvider))]
public class WorkshopSettings : IEntity, IIdAssignableEntity, IHasContext<GameContext>
{
	/// <summary>empty constructor for TallaZa.Data</summary>
	public WorkshopSettings()
	{
	}

	
	public GameContext Context { get; set; }

	/// <summary>システムで管理されるID</summary>
	public virtual int Id
	{
		get
		{
			// An unassigned id throws here, while IdAssigned reports the same state without
			// throwing.
			if (_id.HasValue == false)
			{
				throw new InvalidOperationException("Id not yet assigned.");
			}
			return _id.Value;
		}
		set
		{
			// Assigning any int, including 0, marks the id as assigned.
			this._id = value;
		}
	}
	
	public bool IdAssigned
	{
		get { return _id.HasValue; }
	}

	/// <summary>リザベーション機能を使用するか</summary>
	public bool ReservationEnable
	{
		get { return _reservationEnable; }
		set
		{
			
			this._reservationEnable = value;
			
		}
	}
	
	/// <summary>リザベーション機能利用開始&amp;再開に必要なマーブルの数</summary>
	public int ReservationActivateMarblePrice
	{
		get { return _reservationActivateMarblePrice; }
		set
		{
			
			this._reservationActivateMarblePrice = value;
			
		}
	}
	
	/// <summary>予約機能説明ページのURL</summary>
	public string ReservationDescriptionPageUrl
	{
		get { return _reservationDescriptionPageUrl; }
		set
		{
			
			this._reservationDescriptionPageUrl = value;
			
		}
	}
	
	public DateTime? Modified
	{
		get { return _modified; }
		set
		{
			
			this._modified = value;
			
		}
	}
	
	public DateTime? Created
	{
		get { return _created; }
		set
		{
			
			this._created = value;
			
		}
	}

	public override bool Equals(object obj)
	{
		if (obj == null)
		{
			return false;
		}

		if (object.ReferenceEquals(this, obj))
		{
			return true;
		}

		// An exact type check, so an argument whose runtime type is a subclass never equals this
		// instance.
		if (obj.GetType() != typeof(WorkshopSettings))
		{
			return false;
		}

		var other = (WorkshopSettings)obj;
		// Nullable fields compare equal when both are empty or both hold the same value, and the
		// url is compared by string value.
		return _id == other._id && _reservationEnable == other._reservationEnable && _reservationActivateMarblePrice == other._reservationActivateMarblePrice && _reservationDescriptionPageUrl == other._reservationDescriptionPageUrl && _modified == other._modified && _created == other._created;
	}

	public override int GetHashCode()
	{
		// An empty id or date hashes to 0, as Nullable does, and a null url contributes 0, so
		// objects that Equals treats as equal hash alike.
		return _id.GetHashCode() ^ _reservationEnable.GetHashCode() ^ _reservationActivateMarblePrice.GetHashCode() ^ (_reservationDescriptionPageUrl != null ? _reservationDescriptionPageUrl.GetHashCode() : 0) ^ _modified.GetHashCode() ^ _created.GetHashCode();
	}

	public override string ToString()
	{
		return string.Format("[WorkshopSettings:  _id={0}, _reservationEnable={1}, _reservationActivateMarblePrice={2}, _reservationDescriptionPageUrl={3}, _modified={4}, _created={5}]", _id, _reservationEnable, _reservationActivateMarblePrice, _reservationDescriptionPageUrl, _modified, _created);
	}

	[Column("id")]
	[PrimaryKey]
	protected int? _id;

	[Column("reservation_enable")]
	protected bool _reservationEnable;

	[Column("reservation_activate_marble_price")]
	protected int _reservationActivateMarblePrice;

	[Column("reservation_description_page_url")]
	protected string _reservationDescriptionPageUrl;

	[Column("modified")]
	protected DateTime? _modified;

	[Column("created")]
	protected DateTime? _created;

	private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
	{
		public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			// Dispatches on the field name, and any name not listed throws NotSupportedException.
			switch (propOrFieldInfo.Name)
			{
				// Each getter boxes the field's value into an object.
				case "_id": return (obj) => ((WorkshopSettings)obj)._id;
				case "_reservationEnable": return (obj) => ((WorkshopSettings)obj)._reservationEnable;
				case "_reservationActivateMarblePrice": return (obj) => ((WorkshopSettings)obj)._reservationActivateMarblePrice;
				case "_reservationDescriptionPageUrl": return (obj) => ((WorkshopSettings)obj)._reservationDescriptionPageUrl;
				case "_modified": return (obj) => ((WorkshopSettings)obj)._modified;
				case "_created": return (obj) => ((WorkshopSettings)obj)._created;
			}
			throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}

		public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name)
			{
				// Each setter unboxes val to the field's exact type, so val must hold that type: a
				// boxed int for _id or _reservationActivateMarblePrice and a bool for
				// _reservationEnable, while the DateTime? casts also accept null.
				case "_id": return (obj, val) => ((WorkshopSettings)obj)._id = (int)val;
				case "_reservationEnable": return (obj, val) => ((WorkshopSettings)obj)._reservationEnable = (bool)val;
				case "_reservationActivateMarblePrice": return (obj, val) => ((WorkshopSettings)obj)._reservationActivateMarblePrice = (int)val;
				case "_reservationDescriptionPageUrl": return (obj, val) => ((WorkshopSettings)obj)._reservationDescriptionPageUrl = (string)val;
				case "_modified": return (obj, val) => ((WorkshopSettings)obj)._modified = (DateTime?)val;
				case "_created": return (obj, val) => ((WorkshopSettings)obj)._created = (DateTime?)val;
			}
			throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}
	}
}
