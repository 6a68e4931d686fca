/*
 * Maps one row of the "tips" table, an id and a message string, to an object. A nested provider
 * gives the mapping layer a getter and setter delegate for each of the two fields, and throws
 * NotSupportedException for any other name. Id throws until assigned, so callers check IdAssigned
 * first. Equality needs the exact type Tip plus a matching id and message, and a null message
 * hashes to 0.
 */
using System;
using TallaZa.Data;
using TallaZa.Data.SQLite;

[Table("tips",
	OptIn = true,
	MappedFieldAccessorProviderType=typeof(MappedFieldAccessorProvider),
	CheckCollationAttribute=false,
	CheckPrimaryKeyAttribute=true,
	CheckAutoIncrementAttribute=false,
	CheckIndexedAttribute=false,
	CheckNotNullAttribute=false,
	CheckMaxStringLengthAttribute=false	)]
public class Tip : IEntity, IIdAssignableEntity, IHasContext<GameContext> {
	private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
	{  
		public Func<Object, Object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name)
			{
			case "_id": return delegate(Object obj) { return (Object)((Tip)obj)._id; };
			case "_message": return delegate(Object obj) { return (Object)((Tip)obj)._message; };
			default:
				throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
			}
		}

		public Action<Object, Object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name)
			{
			// The "_id" setter unboxes to Int32, so it needs a non-null boxed int; "_message"
			// accepts null.
			case "_id": return delegate(Object obj, Object val) { ((Tip)obj)._id = (Int32)val; };
			case "_message": return delegate(Object obj, Object val) { ((Tip)obj)._message = (String)val; };
			default:
				throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
			}
		}
	}   
	[PrimaryKey]
	[Column("id")]
	protected int? _id;
	
	[Column("message")]
	protected string _message;
	
	public Tip() : base() {
	}
	
	public GameContext Context { get; set; }
	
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
	
	public string Message {
		get {
			return _message;
		}
		set {
			_message = value;
		}
	}
	
	public override bool Equals (object obj)
	{
		if (obj == null)
			return false;
		if (object.ReferenceEquals(this, obj))
			return true;
		if (obj.GetType() != typeof(Tip))
			return false;
		Tip other = (Tip)obj;
		// Strings compare by value here. Two null messages or two unassigned ids count as equal.
		return _id == other._id && _message == other._message;
	}
	
	public override int GetHashCode ()
	{
		return _id.GetHashCode() ^ (!object.ReferenceEquals(_message, null) ? _message.GetHashCode() : 0);
	}
	
	public override string ToString ()
	{
		return string.Format ("[Tip: " +
				" _id={0}" + 
				", _message={1}]",
				_id, _message
		);
	}
}
