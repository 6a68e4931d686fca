/*
 * Maps one row of the non_theme_body_cloth_sets table to an object holding four required ids
 * (base, eye and face body, and hat cloth) and an optional color id. The reference properties turn
 * those ids into objects by looking them up in the attached GameContext, so Context must be set
 * before any of them is read. Setting a reference property stores only the given object's Id. The
 * nested accessor provider gives the data layer getter and setter delegates for each mapped field
 * by name, so it can read and write the protected fields directly. Equality, hashing and text form
 * all use the raw field values and ignore Context.
 */
using TallaZa.Data;
using TallaZa.Data.SQLite;
using System;

/// <summary>
/// The attribute names the table and points to the nested accessor provider type; of the Check
/// flags, only the primary-key check is switched on.
/// </summary>
[Table("non_theme_body_cloth_sets", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(NonThemeBodyClothSetData.MappedFieldAccessorProvider))]
public class NonThemeBodyClothSetData : IEntity, IIdAssignableEntity, IHasContext<GameContext>
{
	#region Fields

    /// <summary>
    /// Null means the id has not been assigned yet. Until it is, the Id getter throws and
    /// IdAssigned returns false.
    /// </summary>
    [PrimaryKey]
    [Column("id")]
    protected int?  _id;
    [Column("base_body_id")]
    protected int _baseBodyId;
    [Column("eye_body_id")]
    protected int _eyeBodyId;
    [Column("face_body_id")]
    protected int _faceBodyId;
    [Column("hat_cloth_id")]
    protected int _hatClothId;
	/// <summary>
	/// Null means no color. In that case the CharacterColor getter returns null, and setting
	/// CharacterColor to null clears this field.
	/// </summary>
	[Column("color_id")]
    protected int? _colorId;

	#endregion Fields

	#region Constructors

	public NonThemeBodyClothSetData()
	{
	}

	#endregion Constructors

	#region Properties

	public GameContext Context { get; set; }

	/// <summary>
	/// Reading this before an id is assigned throws InvalidOperationException, so callers that may
	/// hold a new row should check IdAssigned first.
	/// </summary>
	public virtual int Id
	{
		get { if(!_id.HasValue) { throw new InvalidOperationException("Id not yet assigned."); } return _id.Value; }
		set { _id = value; }
	}
    public bool IdAssigned { get { return _id.HasValue; } }

	public int BaseBodyId
	{
		get { return _baseBodyId; }
		set { _baseBodyId = value; }
	}

	public int EyeBodyId
	{
		get { return _eyeBodyId; }
		set { _eyeBodyId = value; }
	}

	public int FaceBodyId
	{
		get { return _faceBodyId; }
		set { _faceBodyId = value; }
	}

	public int HatClothId
	{
		get { return _hatClothId; }
		set { _hatClothId = value; }
	}

	public int? ColorId
	{
		get { return _colorId; }
		set { _colorId = value; }
	}

    
#region References


    /// <summary>
    /// The getter resolves the body through Context.Bodies on every read, so changing BaseBodyId
    /// changes what it returns. The setter rejects null and keeps only value.Id.
    /// </summary>
    public Body BaseBody
    {
        get
        {
            if(this.Context == null)
            {
                throw new InvalidOperationException("Context not yet attached.");
            }
            return this.Context.Bodies.Get(BaseBodyId);
        }
        set
        {
            if(value == null)
            {
                throw new ArgumentNullException("value");
            }

            this.BaseBodyId = value.Id;
        }
    }

    /// <summary>
    /// Works the same way as BaseBody, but reads and writes EyeBodyId.
    /// </summary>
    public Body EyeBody
    {
        get
        {
            if(this.Context == null)
            {
                throw new InvalidOperationException("Context not yet attached.");
            }
            return this.Context.Bodies.Get(EyeBodyId);
        }
        set
        {
            if(value == null)
            {
                throw new ArgumentNullException("value");
            }

            this.EyeBodyId = value.Id;
        }
    }

    /// <summary>
    /// Works the same way as BaseBody, but reads and writes FaceBodyId.
    /// </summary>
    public Body FaceBody
    {
        get
        {
            if(this.Context == null)
            {
                throw new InvalidOperationException("Context not yet attached.");
            }
            return this.Context.Bodies.Get(FaceBodyId);
        }
        set
        {
            if(value == null)
            {
                throw new ArgumentNullException("value");
            }

            this.FaceBodyId = value.Id;
        }
    }

    /// <summary>
    /// Resolves HatClothId through Context.Clothes instead of Bodies. Otherwise it follows the same
    /// rules as the body references.
    /// </summary>
    public Cloth HatCloth
    {
        get
        {
            if(this.Context == null)
            {
                throw new InvalidOperationException("Context not yet attached.");
            }
            return this.Context.Clothes.Get(HatClothId);
        }
        set
        {
            if(value == null)
            {
                throw new ArgumentNullException("value");
            }

            this.HatClothId = value.Id;
        }
    }

    /// <summary>
    /// Unlike the other references, null is allowed here in both directions. A missing ColorId
    /// reads back as null without a lookup, and assigning null clears the id.
    /// </summary>
    public CharacterColor CharacterColor
    {
        get
        {
            if(this.Context == null)
            {
                throw new InvalidOperationException("Context not yet attached.");
            }
            return ColorId.HasValue ? this.Context.CharacterColors.Get(ColorId.Value) : null ;
        }
        set
        {
            if(value == null)
            {
                this.ColorId = null;
            }
            else
            {
                this.ColorId = value.Id;
            }
        }
    }
#endregion References

	#endregion Properties

	#region Methods

    /// <summary>
    /// Only an object of exactly this runtime type can be equal, so a subclass instance never
    /// equals one of this class. Two rows whose ids are both unassigned can still be equal if every
    /// other field matches.
    /// </summary>
    public override bool Equals(object obj)
    {
        if(obj == null)
        {
            return false;
        }
        else if(object.ReferenceEquals(this, obj))
        {
            return true;
        }
        else if(obj.GetType() != typeof(NonThemeBodyClothSetData))
        {
            return false;
        }

        var other = (NonThemeBodyClothSetData)obj;
        return _id == other._id && _id.HasValue == other._id.HasValue &&  _baseBodyId == other._baseBodyId &&  _eyeBodyId == other._eyeBodyId &&  _faceBodyId == other._faceBodyId &&  _hatClothId == other._hatClothId && _colorId == other._colorId && _colorId.HasValue == other._colorId.HasValue;
    }

    /// <summary>
    /// XORs the field hashes, and a null nullable contributes 0. Swapped values therefore collide:
    /// eye 3 with face 5 hashes the same as eye 5 with face 3. Equal objects still always get equal
    /// hashes.
    /// </summary>
    public override int GetHashCode()
    {
        return _id.GetHashCode() ^  _baseBodyId.GetHashCode() ^  _eyeBodyId.GetHashCode() ^  _faceBodyId.GetHashCode() ^  _hatClothId.GetHashCode() ^ _colorId.GetHashCode();
    }

    public override string ToString()
    {
        return string.Format("[NonThemeBodyClothSetData:  _id={0}, _baseBodyId={1}, _eyeBodyId={2}, _faceBodyId={3}, _hatClothId={4}, _colorId={5}]",  _id ,  _baseBodyId ,  _eyeBodyId ,  _faceBodyId ,  _hatClothId , _colorId);
    }

    /// <summary>
    /// Lets the data layer reach the protected fields through delegates chosen by field name,
    /// matching the provider type named in the Table attribute.
    /// </summary>
    private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
    {   
        /// <summary>
        /// An unknown name throws NotSupportedException when the delegate is requested, not when it
        /// is invoked. Each returned delegate boxes the field value, and _id and _colorId come back
        /// as nullable ints.
        /// </summary>
        public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            switch(propOrFieldInfo.Name)
            {
                case "_id":
                    return obj => (int?)((NonThemeBodyClothSetData)obj)._id;
                case "_baseBodyId":
                    return obj => (int )((NonThemeBodyClothSetData)obj)._baseBodyId;
                case "_eyeBodyId":
                    return obj => (int )((NonThemeBodyClothSetData)obj)._eyeBodyId;
                case "_faceBodyId":
                    return obj => (int )((NonThemeBodyClothSetData)obj)._faceBodyId;
                case "_hatClothId":
                    return obj => (int )((NonThemeBodyClothSetData)obj)._hatClothId;
                case "_colorId":
                    return obj => (int?)((NonThemeBodyClothSetData)obj)._colorId;
                default:
                    throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
            }
        }
        /// <summary>
        /// Each delegate unboxes val into the named field. _colorId goes through an int? cast, so
        /// it can be set back to null.
        /// </summary>
        public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            switch(propOrFieldInfo.Name)
            {
                case "_id":
                    return (obj, val) => ((NonThemeBodyClothSetData)obj)._id = (int)val;
                case "_baseBodyId":
                    return (obj, val) => ((NonThemeBodyClothSetData)obj)._baseBodyId = (int)val;
                case "_eyeBodyId":
                    return (obj, val) => ((NonThemeBodyClothSetData)obj)._eyeBodyId = (int)val;
                case "_faceBodyId":
                    return (obj, val) => ((NonThemeBodyClothSetData)obj)._faceBodyId = (int)val;
                case "_hatClothId":
                    return (obj, val) => ((NonThemeBodyClothSetData)obj)._hatClothId = (int)val;
                case "_colorId":
                    return (obj, val) => ((NonThemeBodyClothSetData)obj)._colorId = (int?)val;
                default:
                    throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
            }
        }            
    }
	#endregion Methods
}
