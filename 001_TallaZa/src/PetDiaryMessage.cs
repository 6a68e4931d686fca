//This file was auto-generated.
using System;
using TallaZa.Data;
using TallaZa.Data.SQLite;
using TallaZa.CodeGenerator;

/// <summary>
/// Maps PetDiaryMessage to "pet_diary_messages". Any [Column] field added here also needs a case in
/// both switches of MappedFieldAccessorProvider.
/// </summary>
[Table("pet_diary_messages", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(PetDiaryMessage.MappedFieldAccessorProvider))]
public class PetDiaryMessage : IEntity, IIdAssignableEntity, IHasContext<GameContext>
{
	/// <summary>
	/// Null until a key is assigned: Id throws in that state, and IdAssigned tests it.
	/// </summary>
	[Column("id")]
	[PrimaryKey]
	protected int? _id;
	
	/// <summary>
	/// A non-nullable int, so a new instance starts at 0 and this field can never report that it is
	/// missing.
	/// </summary>
	[Column("pet_diary_parameter_level_id")]
	protected int _petDiaryParameterLevelId;
	
	/// <summary>
	/// May be null. Equals, GetHashCode and ToString each accept a null here.
	/// </summary>
	[Column("base_message")]
	protected string _baseMessage;
	
	[Column("created")]
	protected DateTime? _created;
	
	[Column("modified")]
	protected DateTime? _modified;

	public PetDiaryMessage()
	{
	}
	
	/// <summary>
	/// Not a column, and left out of equality, hashing and ToString.
	/// </summary>
	public GameContext Context { get; set; }

	public virtual int Id {
		get { 
			if(!_id.HasValue)
			{
				// Check IdAssigned first to avoid this exception on a message that has not yet
				// received its key.
				throw new InvalidOperationException("Id not yet assigned.");
			}
			return _id.Value; 
		}
		set { _id = value; }
	}

	public bool IdAssigned { get { return _id.HasValue; } }
	
	public int PetDiaryParameterLevelId {
		get { 
			return _petDiaryParameterLevelId;
		}
		set { _petDiaryParameterLevelId = value; }
	}
	
	public string BaseMessage {
		get { 
			return _baseMessage;
		}
		set { _baseMessage = value; }
	}
	
	public DateTime? Created {
		get { 
			return _created;
		}
		set { _created = value; }
	}
	
	public DateTime? Modified {
		get { 
			return _modified;
		}
		set { _modified = value; }
	}

	/// <summary>
	/// Value equality over the five mapped fields. Strings are compared by content, and two
	/// unassigned ids (both null) count as equal.
	/// </summary>
	public override bool Equals (object obj)
	{
		if (obj == null) {
			return false;
		}
		
		if (object.ReferenceEquals (this, obj)) {
			return true;
		}
		
		// An exact type comparison, so a subclass instance (Id is virtual) never equals a
		// PetDiaryMessage.
		if (obj.GetType () != typeof(PetDiaryMessage)) {
			return false;
		}

		PetDiaryMessage other = (PetDiaryMessage)obj;
		return 
			(this._id == other._id) &&
			(this._petDiaryParameterLevelId == other._petDiaryParameterLevelId) &&
			(this._baseMessage == other._baseMessage) &&
			(this._created == other._created) &&
			(this._modified == other._modified)
;
	}

	/// <summary>
	/// XOR of the same five fields that Equals checks, so equal messages hash alike.
	/// </summary>
	public override int GetHashCode ()
	{
		unchecked {
			int hash = 0;
			hash ^= _id.GetHashCode();
			hash ^= _petDiaryParameterLevelId.GetHashCode();
			// The null check avoids calling a method on a null string. Empty nullable fields
			// contribute 0 without needing a check.
			hash ^= !object.ReferenceEquals(_baseMessage, null) ? _baseMessage.GetHashCode() : 0;
			hash ^= _created.GetHashCode();
			hash ^= _modified.GetHashCode();

			return hash;
		}
	}

	public override string ToString ()
	{
		// Formats the raw fields, so a null id or message prints as empty text.
		return string.Format (
			"[PetDiaryMessage:" +
			"  _id={0}" + 
			", _petDiaryParameterLevelId={1}" + 
			", _baseMessage={2}" + 
			", _created={3}" + 
			", _modified={4}" + 
			"]",
			_id, _petDiaryParameterLevelId, _baseMessage, _created, _modified
		);
	}
	
	private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
	{
		public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch(propOrFieldInfo.Name)
			{
			case "_id":
				// A missing id reaches the mapper as a null object.
				return (obj) => ((PetDiaryMessage)obj)._id;
			case "_petDiaryParameterLevelId":
				return (obj) => ((PetDiaryMessage)obj)._petDiaryParameterLevelId;
			case "_baseMessage":
				return (obj) => ((PetDiaryMessage)obj)._baseMessage;
			case "_created":
				return (obj) => ((PetDiaryMessage)obj)._created;
			case "_modified":
				return (obj) => ((PetDiaryMessage)obj)._modified;
			default:
				// Thrown for any field name that has no case here.
				throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
			}
		}

		public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch(propOrFieldInfo.Name)
			{
			case "_id":
				// Expects a boxed int and stores it into the nullable field.
				return (obj, val) => ((PetDiaryMessage)obj)._id = (int)val;
			case "_petDiaryParameterLevelId":
				// A plain int cast, so the mapper must supply a boxed int here.
				return (obj, val) => ((PetDiaryMessage)obj)._petDiaryParameterLevelId = (int)val;
			case "_baseMessage":
				// A null string passes through the cast unchanged.
				return (obj, val) => ((PetDiaryMessage)obj)._baseMessage = (string)val;
			case "_created":
				return (obj, val) => ((PetDiaryMessage)obj)._created = (DateTime?)val;
			case "_modified":
				return (obj, val) => ((PetDiaryMessage)obj)._modified = (DateTime?)val;
			default:
				throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
			}
		}
	}
}
