/*
 * Maps one row of the pet_personality_words table to an object whose protected fields carry the
 * column attributes. A nested provider hands the data layer getter and setter delegates for each
 * mapped field, so rows can be read into and written from instances. Id stays unassigned until a
 * value is set, and equality and hashing cover all six stored fields.
 */
using System;
using TallaZa.Data;
using TallaZa.Data.SQLite;

/// <summary>
/// PetPersonality words (DB data class)
/// </summary>
[Table("pet_personality_words", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(PetPersonalityWord.MappedFieldAccessorProvider))]
public class PetPersonalityWord : IEntity, IIdAssignableEntity, IHasContext<GameContext> {

	#region Fields
	/// <summary>
	/// Nullable so that an instance not yet given a key can be told apart from one that has one;
	/// IdAssigned reports which case applies.
	/// </summary>
	[Column("id")]
	[PrimaryKey]
	protected int? _id;
	[Column("pet_personality_id")]
	protected int _petPersonalityId;
	[Column("variable_no")]
	protected int _variableNo;
	[Column("words")]
	protected string _words;
	[Column("created")]
	protected DateTime? _created;
	[Column("modified")]
	protected DateTime? _modified;
	#endregion

	#region Constructor
	#endregion

	#region Accesser Property
	public GameContext Context { get; set; }

	/// <summary>
	/// Reading throws InvalidOperationException while _id is null, so callers should check
	/// IdAssigned first; setting always stores the value.
	/// </summary>
	public virtual int Id {
		get {
			if(!this._id.HasValue) { throw new InvalidOperationException("Id not yet assigned."); }
			return this._id.Value;		}
		set { this._id = value; }
	}
	public bool IdAssigned { get { return this._id.HasValue; } }
	public int PetPersonalityId {
		get { return this._petPersonalityId;		}
		set { this._petPersonalityId = value; }
	}
	public int VariableNo {
		get { return this._variableNo;		}
		set { this._variableNo = value; }
	}
	public string Words {
		get { return this._words;		}
		set { this._words = value; }
	}
	public DateTime? Created {
		get { return this._created;		}
		set { this._created = value; }
	}
	public DateTime? Modified {
		get { return this._modified;		}
		set { this._modified = value; }
	}
	#endregion

	#region Override
	/// <summary>
	/// Demands the exact runtime type, so a subclass instance never equals a base instance with the
	/// same values. Timestamps are compared too, and two unassigned instances with null ids and
	/// matching fields count as equal.
	/// </summary>
	public override bool Equals(object obj) {
		if (obj == null) { return false; }
		if (object.ReferenceEquals(this, obj)) { return true; }
		if (obj.GetType() != typeof(PetPersonalityWord)) { return false; }
		var other = (PetPersonalityWord)obj;
		return
		(this._id == other._id)
				&& (this._petPersonalityId == other._petPersonalityId)
				&& (this._variableNo == other._variableNo)
				&& (this._words == other._words)
				&& (this._created == other._created)
				&& (this._modified == other._modified )
			;


	}
	/// <summary>
	/// XORs the same six fields that Equals compares, so equal objects hash alike; a null _words or
	/// null nullable field adds 0. All fields are mutable, so changing one after the object is
	/// placed in a hash set or dictionary changes its hash.
	/// </summary>
	public override int GetHashCode(){
		return this._id.GetHashCode()
				^ this._petPersonalityId.GetHashCode()
				^ this._variableNo.GetHashCode()
				^ ((this._words != null) ? this._words.GetHashCode() : 0)
				^ this._created.GetHashCode()
				^ this._modified.GetHashCode()
			;
	}

	public override string ToString(){
		return string.Format("[PetPersonalityWord:  _id={0}, _petPersonalityId={1}, _variableNo={2}, _words={3}, _created={4}, _modified={5}]", _id, _petPersonalityId, _variableNo, _words, _created, _modified);
	}
	#endregion

	#region MappedFieldAccessorProvider
	/// <summary>
	/// Picks a delegate by the field name, which must match one of the six private field names
	/// exactly; any other name throws NotSupportedException.
	/// </summary>
	private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider {
		public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo) {
			switch(propOrFieldInfo.Name) {
				case "_id":
					return (obj) => ((PetPersonalityWord)obj)._id;
				case "_petPersonalityId":
					return (obj) => ((PetPersonalityWord)obj)._petPersonalityId;
				case "_variableNo":
					return (obj) => ((PetPersonalityWord)obj)._variableNo;
				case "_words":
					return (obj) => ((PetPersonalityWord)obj)._words;
				case "_created":
					return (obj) => ((PetPersonalityWord)obj)._created;
				case "_modified":
					return (obj) => ((PetPersonalityWord)obj)._modified;
				default: throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
			}
		}
		public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo) {
			switch(propOrFieldInfo.Name) {
				case "_id":
					// Unboxing needs a boxed int; a value of any other boxed type throws
					// InvalidCastException.
					return (obj, val) => ((PetPersonalityWord)obj)._id = (int)val;
				case "_petPersonalityId":
					return (obj, val) => ((PetPersonalityWord)obj)._petPersonalityId = (int)val;
				case "_variableNo":
					return (obj, val) => ((PetPersonalityWord)obj)._variableNo = (int)val;
				case "_words":
					return (obj, val) => ((PetPersonalityWord)obj)._words = (string)val;
				case "_created":
					// The nullable cast accepts null, so a missing timestamp leaves the field
					// empty.
					return (obj, val) => ((PetPersonalityWord)obj)._created = (DateTime?)val;
				case "_modified":
					return (obj, val) => ((PetPersonalityWord)obj)._modified = (DateTime?)val;
				default: throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
			}
		}
	}
	#endregion
}
