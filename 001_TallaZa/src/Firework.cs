/*
 * Holds one row of the fireworks table: a set id, an asset bundle id, a resource name and two
 * optional timestamps, all keyed by a nullable id that stays empty until it is assigned. The Table
 * attribute names the nested MappedFieldAccessorProvider, which returns read and write delegates
 * keyed by the private field names, so that path reaches the protected fields without going
 * through the properties. The public properties wrap the same fields. Equals, GetHashCode and
 * ToString each work over all six fields.
 */
using System;
using TallaZa.Data;
using TallaZa.Data.SQLite;

/// <summary>
/// CheckPrimaryKeyAttribute is the only Check flag turned on. The provider type named here throws
/// NotSupportedException for any field name its switch cases lack, so a new Column field needs a
/// case in both of its methods.
/// </summary>
[Table("fireworks", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(Firework.MappedFieldAccessorProvider))]
public class Firework : IEntity, IIdAssignableEntity, IHasContext<GameContext>
{
	// FIELDS

	[Column("id")]
	[PrimaryKey]
	protected int? _id;
	
	[Column("firework_set_id")]
	protected int _fireworkSetId;

    [Column("asset_bundle_id")]
    protected int _assetBundleId;

    [Column("resource_name")]
    protected string _resourceName;

    [Column("created")]
    protected DateTime? _created;
	
	[Column("modified")]
	protected DateTime? _modified;



	// PROPERTIES
	
	public Firework()
	{
	}
	
	
	// -- IHasContext<GameContext>
	public GameContext Context { get; set; }



	// -- IIdAssignableEntity
	
	public virtual int Id
	{
		get
		{
			// An unassigned id is null, so reading Id too early throws. Callers that may hold an
			// entity without an id should test IdAssigned first.
			if (!this._id.HasValue) {
				throw new InvalidOperationException("Id not yet assigned.");
			}
			
			return this._id.Value;
		}
		// The setter takes a plain int, so this property can set the id but never return it to the
		// unassigned state.
		set { this._id = value; }
	}
	
	public bool IdAssigned { get { return this._id.HasValue; } }
	
	
	public int FireworkSetId
	{
		get { return this._fireworkSetId; }
		set { this._fireworkSetId = value; }
	}
	

    public int AssetBundleId
    {
        get { return this._assetBundleId; }
        set { this._assetBundleId = value; }
    }


    public string ResourceName
    {
        get { return this._resourceName; }
        set { this._resourceName = value; }
    }


    public DateTime? Created
    {
        get { return this._created; }
        set { this._created = value; }
    }
    
    public DateTime? Modified
    {
        get { return this._modified; }
        set { this._modified = value; }
    }

                                                                     
        /// <summary>
                /// Determines whether the specified <see cref="System.Object"/> is equal to the current <see cref="Firework"/>.
                /// </summary>
                /// <param name="obj">
                /// The <see cref="System.Object"/> to compare with the current <see cref="Firework"/>.
                /// </param>
                /// <returns>
                /// <c>true</c> if the specified <see cref="System.Object"/> is equal to the current
                /// <see cref="Firework"/>; otherwise, <c>false</c>.
                /// </returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            // The check compares exact types, so an instance of a derived class never equals a
            // Firework, even when every field matches.
            if (obj.GetType() != typeof(Firework))
                return false;

            var other = (Firework)obj;
            // Every field takes part, the nullable id included. Two instances that both lack an id
            // match on that field, because null == null is true for Nullable<int>. Strings are
            // compared by value.
            return 
                this._id == other._id &&
                this._fireworkSetId == other._fireworkSetId &&
                this._assetBundleId == other._assetBundleId &&
                this._resourceName == other._resourceName &&
                this._created == other._created &&
                this._modified == other._modified;

        }

             
        /// <summary>
                /// Serves as a hash function for a <see cref="Firework"/> object.
                /// </summary>
                /// <returns>
                /// A hash code for this instance that is suitable for use in hashing algorithms and data structures such
                /// as a hash table.
                /// </returns>
        public override int GetHashCode()
        {
            // Combines the same six fields as Equals with XOR, so equal instances hash equally. An
            // empty id or timestamp adds 0, and so does a null resource name. Every field is
            // settable, so the hash changes whenever any one of them changes.
            return 
                this._id.GetHashCode() ^ 
                this._fireworkSetId.GetHashCode() ^ 
                this._assetBundleId.GetHashCode() ^
                (this._resourceName == null ? 0 : this._resourceName.GetHashCode()) ^
                this._created.GetHashCode() ^ 
                this._modified.GetHashCode();
        }






        /// <summary>
                /// Returns a <see cref="System.String"/> that represents the current <see cref="Firework"/>.
                /// </summary>
                /// <returns>
                /// A <see cref="System.String"/> that represents the current <see cref="Firework"/>.
                /// </returns>
        public override string ToString()
        {
            // Null fields, such as an unassigned id or a missing timestamp, print as empty text
            // after their equals sign.
            return string.Format(
                "[Firework: " + 
                " _id={0}, _fireworkSetId={1}, _assetBundleId={2}, _resourceName={3}, _created={4}, _modified={5}]", 
                this._id, 
                this._fireworkSetId, 
                this._assetBundleId, 
                this._resourceName, 
                this._created, 
                this._modified    );
        }
                   

    class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
    {
        /// <summary>
        /// Each delegate boxes the field value. An empty nullable boxes to null, so a missing id or
        /// timestamp reads back as null.
        /// </summary>
        public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            switch (propOrFieldInfo.Name)
            {
                case "_id":
                    return obj => ((Firework)obj)._id;
                case "_fireworkSetId":
                    return obj => ((Firework)obj)._fireworkSetId;
                case "_assetBundleId":
                    return obj => ((Firework)obj)._assetBundleId;
                case "_resourceName":
                    return obj => ((Firework)obj)._resourceName;
                case "_created":
                    return obj => ((Firework)obj)._created;
                case "_modified":
                    return obj => ((Firework)obj)._modified;
                default:
                    // Names are matched against the private field names, not the column names or
                    // the property names.
                    throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
            }
        }

        public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            switch (propOrFieldInfo.Name)
            {
                case "_id":
                    // The unbox needs a boxed int. A null, or a boxed value of another numeric
                    // type such as long, fails this cast, so the id can be written here but not
                    // cleared.
                    return (obj, val) => ((Firework)obj)._id = (int)val;
                case "_fireworkSetId":
                    return (obj, val) => ((Firework)obj)._fireworkSetId = (int)val;
                case "_assetBundleId":
                    return (obj, val) => ((Firework)obj)._assetBundleId = (int)val;
                case "_resourceName":
                    return (obj, val) => ((Firework)obj)._resourceName = (string)val;
                case "_created":
                    // The nullable cast accepts null, so an empty timestamp can be written back.
                    return (obj, val) => ((Firework)obj)._created = (DateTime?)val;
                case "_modified":
                    return (obj, val) => ((Firework)obj)._modified = (DateTime?)val;
                default:
                    throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
            }
        }
    }
}
