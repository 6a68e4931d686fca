/*
 * Holds one row of the honeybee_settings table: a nullable key, an item id and two timestamps,
 * kept in protected fields and exposed through properties. The nested accessor provider, named in
 * the Table attribute, gives the data layer one getter and one setter delegate per mapped field
 * name. Every column added here therefore needs a matching case in both switches. Equality and
 * hashing compare all four fields but leave out Context.
 */
using System;

using TallaZa.Data;
using TallaZa.Data.SQLite;

using TallaZa.CodeGenerator;

[Table("honeybee_settings", OptIn=true, MappedFieldAccessorProviderType=typeof(MappedFieldAccessorProvider))]
public class HoneybeeSettings : IEntity, IIdAssignableEntity, IHasContext<GameContext>
{
	// データクラスのフィールドは基本的に protected で、外から呼ぶ時はプロパティを使う
	[PrimaryKey]
	[Column("id")]
	protected int? _id;
	[Column("item_id")]
	protected int _itemId;
	[Column("modified")]
	protected DateTime _modified;
	[Column("created")]
	protected DateTime _created;

	// デフォルトコンストラクタ
	public HoneybeeSettings() {}

	#region プロパティ
	public GameContext Context { get; set; }

	public virtual int Id {
		get {
			// Reading Id before any key is stored throws, so code that may hold an unsaved row
			// should check IdAssigned first.
			if (!_id.HasValue)
				throw new InvalidOperationException("Id not yet assigned.");
			return _id.Value;
		}
		set { _id = value; }
	}

	public bool IdAssigned {
		get { return _id.HasValue; }
	}

	public int ItemId {
		get { return _itemId; }
		set { _itemId = value; }
	}

	public DateTime Modified {
		get { return _modified; }
		set { _modified = value; }
	}

	public DateTime Created {
		get { return _created; }
		set { _created = value; }
	}
	#endregion プロパティ

	#region EqualsとHashCode

	public override bool Equals(object obj)
	{
		if (obj == null)
			return false;
		if (ReferenceEquals(this, obj))
			return true;
		// Because this is an exact type test, an instance of a subclass never equals a
		// HoneybeeSettings, even when every field matches.
		if (obj.GetType() != typeof(HoneybeeSettings))
			return false;
		HoneybeeSettings other = (HoneybeeSettings) obj;
		return _id == other._id && _itemId == other._itemId && _modified == other._modified && _created == other._created;
	}

	public override int GetHashCode()
	{
		// The hash is the XOR of all four fields, and a null _id contributes 0. Changing any field
		// after the object is stored as a hash key makes it unreachable under its old hash.
		return
			_id.GetHashCode() ^ _itemId.GetHashCode() ^ _modified.GetHashCode() ^ _created.GetHashCode();
	}
	#endregion EqualsとHashCode

	public override string ToString ()
	{
		return string.Format ("[HoneybeeSettings:  _id={0}, _itemId={1}, _modified={2}, _created={3}]",_id,_itemId,_modified,_created);
	}

	private class MappedFieldAccessorProvider : TallaZa.Data.SQLite.IMappedFieldAccessorProvider {

		public Func<object, object> GetGetFunc (PropertyOrFieldInfo propOrFieldInfo) {
			switch (propOrFieldInfo.Name) {
			case "_id":
				return obj => ((HoneybeeSettings)obj)._id;
			case "_itemId":
				return obj => ((HoneybeeSettings)obj)._itemId;
			case "_modified":
				return obj => ((HoneybeeSettings)obj)._modified;
			case "_created":
				return obj => ((HoneybeeSettings)obj)._created;

			}
			// A name outside the four mapped fields is rejected with an exception, not ignored.
			throw new NotSupportedException ("not supported field: " + propOrFieldInfo.Name);
		}

		public Action<object, object> GetSetFunc (PropertyOrFieldInfo propOrFieldInfo) {
			switch (propOrFieldInfo.Name) {
			case "_id":
				// val must be a boxed int, because unboxing null throws. This setter therefore
				// cannot reset the key to unassigned.
				return (obj, val) => ((HoneybeeSettings)obj)._id = (int)val;
			case "_itemId":
				return (obj, val) => ((HoneybeeSettings)obj)._itemId = (int)val;
			case "_modified":
				return (obj, val) => ((HoneybeeSettings)obj)._modified = (DateTime)val;
			case "_created":
				return (obj, val) => ((HoneybeeSettings)obj)._created = (DateTime)val;

			}
			throw new NotSupportedException ("not supported field: " + propOrFieldInfo.Name);
		}
	} //MappedFieldAccessorProvider
}
