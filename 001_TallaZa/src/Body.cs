/*
 * Maps rows of the "bodies" table onto an entity that holds a nullable sprite id for each
 * character part, plus name, class, status, deleted flag and timestamps. The Table attribute names
 * the nested MappedFieldAccessorProvider, whose GetGetFunc and GetSetFunc return delegates keyed
 * by field name for reading and writing the protected fields. The body_class column picks which
 * table-item type a row is read as. Subclasses implement AttachPartsTo, which can turn each sprite
 * id into a Sprite through GetSprite and the shared Context, then apply it with AttachIfNotNull.
 * Context must be set before any non-null sprite id is looked up.
 */
using System;
using TallaZa.Data;
using TallaZa.Data.SQLite;

/// <summary>
/// OptIn means only fields carrying a Column attribute are mapped. Of the attribute checks listed
/// here, only the primary-key check is switched on.
/// </summary>
[Table("bodies", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(MappedFieldAccessorProvider))]
public abstract class Body : IEntity, IIdAssignableEntity, IHasContext<GameContext>
{
	/// <summary>
	/// Null until the row is saved or loaded; the Id property guards reads of this state.
	/// </summary>
	[Column("id"), PrimaryKey]
	protected int? _id;
	[Column("name")]
	protected string _name;
	/// <summary>
	/// Discriminator for single-table inheritance: five enum values map to four table-item types,
	/// and Theme and NpcFull both map to FullBodyTableItem.
	/// </summary>
	[Column("body_class"), SingleTableInheritance(bodies_body_class.Theme, typeof(FullBodyTableItem), false), SingleTableInheritance(bodies_body_class.NoThemeBaseBody, typeof(BaseBodyTableItem), false), SingleTableInheritance(bodies_body_class.NoThemeFace, typeof(MouthBodyTableItem), false), SingleTableInheritance(bodies_body_class.NoThemeEye, typeof(EyeBodyTableItem), false), SingleTableInheritance(bodies_body_class.NpcFull, typeof(FullBodyTableItem), false)]
	protected bodies_body_class _bodyClass;
	[Column("face_f1_sprite_id")]
	protected int? _faceF1SpriteId;
	[Column("face_f2_sprite_id")]
	protected int? _faceF2SpriteId;
	[Column("eye_f1_sprite_id")]
	protected int? _eyeF1SpriteId;
	[Column("eye_b1_sprite_id")]
	protected int? _eyeB1SpriteId;
	[Column("eye_f2_sprite_id")]
	protected int? _eyeF2SpriteId;
	[Column("eye_b2_sprite_id")]
	protected int? _eyeB2SpriteId;
	[Column("head_sprite_id")]
	protected int? _headSpriteId;
	[Column("face_b_sprite_id")]
	protected int? _faceBSpriteId;
	[Column("body_sprite_id")]
	protected int? _bodySpriteId;
	[Column("hand_f_sprite_id")]
	protected int? _handFSpriteId;
	[Column("hand_b_sprite_id")]
	protected int? _handBSpriteId;
	[Column("foot_f_sprite_id")]
	protected int? _footFSpriteId;
	[Column("leg_f_sprite_id")]
	protected int? _legFSpriteId;
	[Column("foot_b_sprite_id")]
	protected int? _footBSpriteId;
	[Column("leg_b_sprite_id")]
	protected int? _legBSpriteId;
	[Column("tail_sprite_id")]
	protected int? _tailSpriteId;
	[Column("status")]
	protected int _status;
	[Column("deleted")]
	protected int _deleted;
	[Column("created")]
	protected DateTime _created;
	[Column("modified")]
	protected DateTime _modified;

	/// <summary>
	/// Properties
	/// </summary>
	public GameContext Context { get; set; }
	/// <summary>
	/// Reading Id before it is assigned throws InvalidOperationException, so check IdAssigned
	/// first. The setter takes a plain int, so it cannot return the field to the unassigned state.
	/// </summary>
	public virtual int Id { get { if (!_id.HasValue) throw new InvalidOperationException("Id not yet assigned."); return _id.Value; } set { _id = value; } }
	public bool IdAssigned { get { return _id.HasValue; } }
	public string Name { get { return _name; } set { _name = value; } }
	public bodies_body_class BodyClass { get { return _bodyClass; } set { _bodyClass = value; } }
	public int? FaceF1SpriteId { get { return _faceF1SpriteId; } set { _faceF1SpriteId = value; } }
	public int? FaceF2SpriteId { get { return _faceF2SpriteId; } set { _faceF2SpriteId = value; } }
	public int? EyeF1SpriteId { get { return _eyeF1SpriteId; } set { _eyeF1SpriteId = value; } }
	public int? EyeB1SpriteId { get { return _eyeB1SpriteId; } set { _eyeB1SpriteId = value; } }
	public int? EyeF2SpriteId { get { return _eyeF2SpriteId; } set { _eyeF2SpriteId = value; } }
	public int? EyeB2SpriteId { get { return _eyeB2SpriteId; } set { _eyeB2SpriteId = value; } }
	public int? HeadSpriteId { get { return _headSpriteId; } set { _headSpriteId = value; } }
	public int? FaceBSpriteId { get { return _faceBSpriteId; } set { _faceBSpriteId = value; } }
	public int? BodySpriteId { get { return _bodySpriteId; } set { _bodySpriteId = value; } }
	public int? HandFSpriteId { get { return _handFSpriteId; } set { _handFSpriteId = value; } }
	public int? HandBSpriteId { get { return _handBSpriteId; } set { _handBSpriteId = value; } }
	public int? FootFSpriteId { get { return _footFSpriteId; } set { _footFSpriteId = value; } }
	public int? LegFSpriteId { get { return _legFSpriteId; } set { _legFSpriteId = value; } }
	public int? FootBSpriteId { get { return _footBSpriteId; } set { _footBSpriteId = value; } }
	public int? LegBSpriteId { get { return _legBSpriteId; } set { _legBSpriteId = value; } }
	public int? TailSpriteId { get { return _tailSpriteId; } set { _tailSpriteId = value; } }
	public int Status { get { return _status; } set { _status = value; } }
	public int Deleted { get { return _deleted; } set { _deleted = value; } }
	public DateTime Created { get { return _created; } set { _created = value; } }
	public DateTime Modified { get { return _modified; } set { _modified = value; } }


	/// <summary>
	/// Constructors
	/// </summary>
	protected Body()
	{
	}


	/// <summary>
	/// Protected methods
	/// </summary>
	protected Sprite GetSprite(int? spriteId)
	{
		// A null id returns null without touching Context. A non-null id dereferences Context, so
		// Context must already be set.
		if (spriteId != null)
			return Context.Sprites.Get(spriteId.Value);
		return null;
	}

	/// <summary>
	/// Three outcomes: a found sprite replaces the part; a null sprite with merge false removes the
	/// part; a null sprite with merge true leaves whatever part the CharacterSprite already had.
	/// For example, with merge true and a null tail sprite, an existing tail is kept.
	/// </summary>
	protected void AttachIfNotNull(CharacterSprite sprite, CharacterPartType type, Sprite partSprite, bool merge)
	{
		if (partSprite != null)
		{
			sprite.SetPart(type, partSprite);
		}
		else
		{
			if (merge == false)
			{
				sprite.TakeOffPart(type);
			}
		}
	}

	/// <summary>
	/// Public methods
	/// </summary>
	public abstract void AttachPartsTo(CharacterSprite sprite, bool merge = true);

	/// <summary>
	/// Same row by id alone, whatever else was loaded; a null other is never equal.
	/// </summary>
	public bool EqualsId(Body other)
	{
		return EntityUtils.EqualsId(this, other);
	}

	/// <summary>
	/// Value equality over every mapped field, unlike EqualsId, which looks only at the id.
	/// </summary>
	public override bool Equals(object obj)
	{
		if (Object.ReferenceEquals(null, obj))
			return false;
		if (Object.ReferenceEquals(this, obj))
			return true;
		// Exact runtime types must match, so two different subclasses with identical field values
		// are never equal.
		if (obj.GetType () != GetType ())
			return false;
		Body other = (Body)obj;
		// All 23 mapped fields are compared, including Status, Deleted, Created and Modified. Two
		// nullable fields compare equal when both are null, and two unsaved bodies with null ids
		// can therefore be equal.
		return _id == other._id && _name == other._name && _bodyClass == other._bodyClass && _faceF1SpriteId == other._faceF1SpriteId && _faceF2SpriteId == other._faceF2SpriteId && _eyeF1SpriteId == other._eyeF1SpriteId && _eyeB1SpriteId == other._eyeB1SpriteId && _eyeF2SpriteId == other._eyeF2SpriteId && _eyeB2SpriteId == other._eyeB2SpriteId && _headSpriteId == other._headSpriteId && _faceBSpriteId == other._faceBSpriteId && _bodySpriteId == other._bodySpriteId && _handFSpriteId == other._handFSpriteId && _handBSpriteId == other._handBSpriteId && _footFSpriteId == other._footFSpriteId && _legFSpriteId == other._legFSpriteId && _footBSpriteId == other._footBSpriteId && _legBSpriteId == other._legBSpriteId && _tailSpriteId == other._tailSpriteId && _status == other._status && _deleted == other._deleted && _created == other._created && _modified == other._modified;
	}

	public override int GetHashCode()
	{
		unchecked
		{
			// XORs the hash of the same 23 fields Equals compares, so equal objects hash alike. A
			// nullable without a value hashes to 0. XOR is order-blind: HandFSpriteId 5 with
			// HandBSpriteId 7 hashes the same as 7 with 5. The hash follows every property setter,
			// so a Body used as a dictionary or set key must not be changed while stored.
			return (_id.GetHashCode() ^ (_name != null ? _name.GetHashCode() : 0) ^ _bodyClass.GetHashCode() ^ _faceF1SpriteId.GetHashCode() ^ _faceF2SpriteId.GetHashCode() ^ _eyeF1SpriteId.GetHashCode() ^ _eyeB1SpriteId.GetHashCode() ^ _eyeF2SpriteId.GetHashCode() ^ _eyeB2SpriteId.GetHashCode() ^ _headSpriteId.GetHashCode() ^ _faceBSpriteId.GetHashCode() ^ _bodySpriteId.GetHashCode() ^ _handFSpriteId.GetHashCode() ^ _handBSpriteId.GetHashCode() ^ _footFSpriteId.GetHashCode() ^ _legFSpriteId.GetHashCode() ^ _footBSpriteId.GetHashCode() ^ _legBSpriteId.GetHashCode() ^ _tailSpriteId.GetHashCode() ^ _status.GetHashCode() ^ _deleted.GetHashCode() ^ _created.GetHashCode() ^ _modified.GetHashCode());
		}
	}

	public override string ToString()
	{
		// Placeholder numbers must match positions in the argument array (0 to 22). A new field
		// needs both a placeholder and an array entry in the same slot.
		return string.Format("[Body: " +
		  " _id={0}" +
		  ", _name={1}" +
		  ", _bodyClass={2}" +
		  ", _faceF1SpriteId={3}" +
		  ", _faceF2SpriteId={4}" +
		  ", _eyeF1SpriteId={5}" +
		  ", _eyeB1SpriteId={6}" +
		  ", _eyeF2SpriteId={7}" +
		  ", _eyeB2SpriteId={8}" +
		  ", _headSpriteId={9}" +
		  ", _faceBSpriteId={10}" +
		  ", _bodySpriteId={11}" +
		  ", _handFSpriteId={12}" +
		  ", _handBSpriteId={13}" +
		  ", _footFSpriteId={14}" +
		  ", _legFSpriteId={15}" +
		  ", _footBSpriteId={16}" +
		  ", _legBSpriteId={17}" +
		  ", _tailSpriteId={18}" +
		  ", _status={19}" +
		  ", _deleted={20}" +
		  ", _created={21}" +
		  ", _modified={22}" +
		  "]",
		  new object[] { _id, _name, _bodyClass, _faceF1SpriteId, _faceF2SpriteId, _eyeF1SpriteId, _eyeB1SpriteId, _eyeF2SpriteId, _eyeB2SpriteId, _headSpriteId, _faceBSpriteId, _bodySpriteId, _handFSpriteId, _handBSpriteId, _footFSpriteId, _legFSpriteId, _footBSpriteId, _legBSpriteId, _tailSpriteId, _status, _deleted, _created, _modified }
		);
	}

	/// <summary>
	/// Gives the mapper a getter and a setter delegate for each mapped field, chosen by the field's
	/// declared name. Every Column field must have a case in both switches.
	/// </summary>
	class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
	{
		public System.Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name)
			{
				// The field value is returned boxed. A nullable field with no value boxes to null.
				case "_id": return (obj) => ((Body)obj)._id;
				case "_name": return (obj) => ((Body)obj)._name;
				case "_bodyClass": return (obj) => ((Body)obj)._bodyClass;
				case "_faceF1SpriteId": return (obj) => ((Body)obj)._faceF1SpriteId;
				case "_faceF2SpriteId": return (obj) => ((Body)obj)._faceF2SpriteId;
				case "_eyeF1SpriteId": return (obj) => ((Body)obj)._eyeF1SpriteId;
				case "_eyeB1SpriteId": return (obj) => ((Body)obj)._eyeB1SpriteId;
				case "_eyeF2SpriteId": return (obj) => ((Body)obj)._eyeF2SpriteId;
				case "_eyeB2SpriteId": return (obj) => ((Body)obj)._eyeB2SpriteId;
				case "_headSpriteId": return (obj) => ((Body)obj)._headSpriteId;
				case "_faceBSpriteId": return (obj) => ((Body)obj)._faceBSpriteId;
				case "_bodySpriteId": return (obj) => ((Body)obj)._bodySpriteId;
				case "_handFSpriteId": return (obj) => ((Body)obj)._handFSpriteId;
				case "_handBSpriteId": return (obj) => ((Body)obj)._handBSpriteId;
				case "_footFSpriteId": return (obj) => ((Body)obj)._footFSpriteId;
				case "_legFSpriteId": return (obj) => ((Body)obj)._legFSpriteId;
				case "_footBSpriteId": return (obj) => ((Body)obj)._footBSpriteId;
				case "_legBSpriteId": return (obj) => ((Body)obj)._legBSpriteId;
				case "_tailSpriteId": return (obj) => ((Body)obj)._tailSpriteId;
				case "_status": return (obj) => ((Body)obj)._status;
				case "_deleted": return (obj) => ((Body)obj)._deleted;
				case "_created": return (obj) => ((Body)obj)._created;
				case "_modified": return (obj) => ((Body)obj)._modified;
			}
			// Any name without a case ends here, including a newly added Column field that was not
			// given a case.
			throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}

		public System.Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name)
			{
				// The value must be a boxed int; it is unboxed and then widened to int? on
				// assignment.
				case "_id": return (obj, val) => ((Body)obj)._id = (int)val;
				case "_name": return (obj, val) => ((Body)obj)._name = (string)val;
				// Unboxes to int first and then converts to the enum. The column value must
				// therefore arrive as a boxed int; a boxed long would throw InvalidCastException
				// during unboxing.
				case "_bodyClass": return (obj, val) => ((Body)obj)._bodyClass = (bodies_body_class)(int)val;
				// The (int?) unbox turns a null value into an empty nullable and a boxed int into
				// that number. Every sprite-id setter follows this pattern.
				case "_faceF1SpriteId": return (obj, val) => ((Body)obj)._faceF1SpriteId = (int?)val;
				case "_faceF2SpriteId": return (obj, val) => ((Body)obj)._faceF2SpriteId = (int?)val;
				case "_eyeF1SpriteId": return (obj, val) => ((Body)obj)._eyeF1SpriteId = (int?)val;
				case "_eyeB1SpriteId": return (obj, val) => ((Body)obj)._eyeB1SpriteId = (int?)val;
				case "_eyeF2SpriteId": return (obj, val) => ((Body)obj)._eyeF2SpriteId = (int?)val;
				case "_eyeB2SpriteId": return (obj, val) => ((Body)obj)._eyeB2SpriteId = (int?)val;
				case "_headSpriteId": return (obj, val) => ((Body)obj)._headSpriteId = (int?)val;
				case "_faceBSpriteId": return (obj, val) => ((Body)obj)._faceBSpriteId = (int?)val;
				case "_bodySpriteId": return (obj, val) => ((Body)obj)._bodySpriteId = (int?)val;
				case "_handFSpriteId": return (obj, val) => ((Body)obj)._handFSpriteId = (int?)val;
				case "_handBSpriteId": return (obj, val) => ((Body)obj)._handBSpriteId = (int?)val;
				case "_footFSpriteId": return (obj, val) => ((Body)obj)._footFSpriteId = (int?)val;
				case "_legFSpriteId": return (obj, val) => ((Body)obj)._legFSpriteId = (int?)val;
				case "_footBSpriteId": return (obj, val) => ((Body)obj)._footBSpriteId = (int?)val;
				case "_legBSpriteId": return (obj, val) => ((Body)obj)._legBSpriteId = (int?)val;
				case "_tailSpriteId": return (obj, val) => ((Body)obj)._tailSpriteId = (int?)val;
				// Status and Deleted are non-nullable, so a null value would throw on unboxing.
				case "_status": return (obj, val) => ((Body)obj)._status = (int)val;
				case "_deleted": return (obj, val) => ((Body)obj)._deleted = (int)val;
				// Created and Modified must arrive as boxed DateTime values.
				case "_created": return (obj, val) => ((Body)obj)._created = (DateTime)val;
				case "_modified": return (obj, val) => ((Body)obj)._modified = (DateTime)val;
			}
			// Unknown names are rejected here too, so getter and setter coverage stay in step.
			throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}
	}
}
