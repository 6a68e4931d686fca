/*
 * Holds one row of the clock_dials table as five protected fields, each marked with a Column
 * attribute and exposed through a property. The primary key stays null until an id is assigned.
 * Equality and hashing use all five fields together.
 */
using System;
using TallaZa.Data;


[Table("clock_dials", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(ClockDial.MappedFieldAccessorProvider))]
public partial class ClockDial : IEntity, IIdAssignableEntity, IHasContext<GameContext>
{
	
		/// <summary>
		/// Nullable so a dial can exist before it has an id; IdAssigned reports whether it has one.
		/// </summary>
		[TallaZa.Data.SQLite.PrimaryKey]
		[Column("id")]
		protected int? _id;
	
		[Column("item_id")]
		protected int _itemId;
	
		[Column("clock_no")]
		protected int _clockNo;
	
		[Column("modified")]
		protected DateTime _modified;
	
		[Column("created")]
		protected DateTime _created;
	
	public ClockDial()
	{
	}
	

	public GameContext Context { get; set; }
	
		public virtual int Id {
			get {
				// Callers that may hold an unsaved dial should check IdAssigned first, since this
				// throws otherwise.
				if (!_id.HasValue) {
					throw new InvalidOperationException("Id not yet assigned.");
				}
				return _id.Value;
			}
			set {
				_id = value;
			}
		}
		
		public bool IdAssigned {
			get {
				return _id.HasValue;
			}
		}
		
		public int ItemId {
			get {
				return _itemId;
			} 
			set {
				_itemId = value;
			}
		}
		
		public int ClockNo {
			get {
				return _clockNo;
			} 
			set {
				_clockNo = value;
			}
		}
		
		public DateTime Modified {
			get {
				return _modified;
			} 
			set {
				_modified = value;
			}
		}
		
		public DateTime Created {
			get {
				return _created;
			} 
			set {
				_created = value;
			}
		}
		
	public override bool Equals(object obj)
	{
		if (obj == null) {
			return false;
		}
		
		if (object.ReferenceEquals(this, obj)) {
			return true;
		}
		
		// Uses an exact type match, so an instance of a subclass never equals a ClockDial.
		if (obj.GetType() != typeof(ClockDial)) {
			return false;
		}
		
		ClockDial cast = (ClockDial)obj;
		// Two dials that both lack an id compare equal here, because two null int? values are
		// equal under ==.
		return _id == cast._id && _itemId == cast._itemId && _clockNo == cast._clockNo && _modified == cast._modified && _created == cast._created;
	}
	
	public override int GetHashCode()
	{
		// A null _id hashes to 0. XOR lets swapped values collide: itemId 3 with clockNo 5 hashes
		// the same as itemId 5 with clockNo 3.
		return _id.GetHashCode() ^ _itemId.GetHashCode() ^ _clockNo.GetHashCode() ^ _modified.GetHashCode() ^ _created.GetHashCode();
	}
	
		public override string ToString()
		{
			// A null _id formats as empty text.
			return string.Format("[ClockDial:  _id={0}, _itemId={1}, _clockNo={2}, _modified={3}, _created={4}]", 
				_id, _itemId, _clockNo, _modified, _created);
		}
	
}
