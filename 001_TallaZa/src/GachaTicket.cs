/*
 * Maps one row of the gacha_tickets table to an entity holding a nullable id, an item id and a
 * sort number. The Table attribute names the nested accessor provider, which the data layer asks
 * for a getter and setter delegate per field name to read and write the protected column fields.
 * Item and Sprite resolve the item through Context, so Context must be set before either is read.
 */
using System;
using TallaZa.Data;
using TallaZa.Data.SQLite;
using GachaTicketEntitySet = TallaZa.Data.EntitySet<TallaZa.Data.GameContext, GachaTicket>;

[Table("gacha_tickets", OptIn=true, MappedFieldAccessorProviderType=typeof(MappedFieldAccessorProvider))]
public class GachaTicket : IIdAssignableEntity, IHasContext<GameContext>
{
	[PrimaryKey, Column("id")]
	protected int? _id;
	[Column("item_id")]
	protected int _itemId;
	[Column("sort_no")]
	protected int _sortNo;

	public GachaTicket() {
	}
	
	// Referenced entities
	public Item Item {
		get {
			// Each read runs a fresh lookup by ItemId, and throws NullReferenceException if
			// Context was never set.
			return Context.Items.Get(this.ItemId);
		}
		set {
			if (value != null) {
				this.ItemId = value.Id;
			}
			else {
				// A null item is stored as item id 0, because the column is a non-nullable int.
				this.ItemId = 0;
			}
		}
	}

	
	// Utility methods
	public Sprite Sprite{
		get{
			Item item = this.Item;

			// A failed item lookup gives a null sprite instead of an exception.
			if( item == null ){
				return null;
			}

			return item.Sprite;
		}
	}
	
	// Context information and housekeeping
	public GameContext Context {get; set;}

	public virtual int Id {
		get {
			// A new ticket has no id until one is set or loaded; check IdAssigned first to avoid
			// this exception.
			if( !_id.HasValue ){
				throw new InvalidOperationException("Id not yet assigned.");
			}
			return _id.Value;
		}
		set {
			_id = value;
		}
	}

	public bool IdAssigned { get { return _id.HasValue; } }

	// Persistent fields
	public int ItemId {
		get {
			return _itemId;
		}
		set {
			_itemId = value;
		}
	}

	public int SortNo {
		get {
			return _sortNo;
		}
		set {
			_sortNo = value;
		}
	}

	// Object, protocols
	public override bool Equals (object obj) {
		if(obj == null) return false;
		if(object.ReferenceEquals(this, obj)) return true;
		if(obj.GetType() != typeof(GachaTicket)) return false;

		GachaTicket other = (GachaTicket)obj;

		// All three fields take part, so two unsaved tickets with null ids and the same item and
		// sort number count as equal.
		return (
			_id == other._id &&
			_itemId == other._itemId &&
			_sortNo == other._sortNo &&
			true );
	}
		
	public override int GetHashCode () {
		// XOR of the same fields Equals compares keeps equal tickets hashing alike; a null _id
		// hashes as 0.
		return (
			_id.GetHashCode() ^
			_itemId.GetHashCode() ^
			_sortNo.GetHashCode() ^
			0 );
	}

	public override string ToString() {
		return string.Format( 
  			"[GachaTicket:  _id={0}, _itemId={1}, _sortNo={2}]", 
			_id,  _itemId, _sortNo);
	}
	
	// Field accessor provider
	private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
	{
		public Func<object, object> GetGetFunc (PropertyOrFieldInfo propOrFieldInfo) {
			switch (propOrFieldInfo.Name) {
			// Every column field needs a case here and in GetSetFunc, or the mapper gets
			// NotSupportedException for it.
			case "_id": return obj => ((GachaTicket)obj)._id;
			case "_itemId": return obj => ((GachaTicket)obj)._itemId;
			case "_sortNo": return obj => ((GachaTicket)obj)._sortNo;
			default: throw new NotSupportedException ("not supported field: " + propOrFieldInfo.Name);
			}
		}
		
		public Action<object, object> GetSetFunc (PropertyOrFieldInfo propOrFieldInfo) {
			switch (propOrFieldInfo.Name) {
			// The unboxing casts need a boxed value of exactly this type; a boxed long for an int
			// field throws InvalidCastException.
			case "_id": return (obj, val) => ((GachaTicket)obj)._id = (int?)val;
			case "_itemId": return (obj, val) => ((GachaTicket)obj)._itemId = (int)val;
			case "_sortNo": return (obj, val) => ((GachaTicket)obj)._sortNo = (int)val;
			default: throw new NotSupportedException ("not supported field: " + propOrFieldInfo.Name);
			}
		}
	}
}
