/*
 * Maps a row of player_uranai_history to an entity that records a gacha item id and a creation
 * time, with the id left null until assigned. Setters raise PropertyChanged only when a value
 * actually changes, and equality, hashing and ToString all work on the three mapped fields. The
 * nested provider gives the mapping layer per-field read and write delegates selected by field
 * name.
 */
using System;
using System.ComponentModel;
using TallaZa.Data;
using TallaZa.Data.SQLite;

[Table("player_uranai_history", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(PlayerUranaiHistory.MappedFieldAccessorProvider))]
public class PlayerUranaiHistory : INotifyPropertyChanged, IEntity, IIdAssignableEntity, IHasContext<StreetContext>
{
    #region properties

    /// <summary>
    /// Null until an id is assigned; Id throws while it is null and IdAssigned reports whether it
    /// is set.
    /// </summary>
    [PrimaryKey, Column("id")]
    protected int? _id;
    [Column("result_gacha_item_id")]
    protected int _resultGachaItemId;
    [Column("created")]
    protected DateTime _created;
    #endregion

    #region Constrtuctor
    /// <summary>
    /// Constructor for SQL Mapping
    /// </summary>
    public PlayerUranaiHistory() {}
    #endregion

    #region INotifyPropertyChanged members
    public event PropertyChangedEventHandler PropertyChanged;
    #endregion

    #region "Columns"
    public StreetContext Context { get; set; }

    /// <summary>
    /// Unlike the other setters, this one neither checks for a change nor raises PropertyChanged.
    /// </summary>
    public virtual int Id
    {
        get
        {
            if (!this._id.HasValue)
            {
                throw new InvalidOperationException("Id not yet assigned.");
            }

            return this._id.Value;
        }
        set
        {
            this._id = value;
        }
    }

    public bool IdAssigned
    {
        get
        {
            return this._id.HasValue;
        }
    }

    public int ResultGachaItemId
    {
        get { return this._resultGachaItemId; }
        set
        {
            // Assigning the current value is silent, so handlers see only real changes.
            if (value != this._resultGachaItemId)
            {
                this._resultGachaItemId = value;
                this.OnPropertyChanged("ResultGachaItemId");
            }
        }
    }

    public DateTime Created
    {
        get { return this._created; }
        set
        {
            // DateTime inequality compares ticks only, so a value differing only in Kind counts as
            // unchanged and is not stored.
            if (value != this._created)
            {
                this._created = value;
                this.OnPropertyChanged("Created");
            }
        }
    }
    #endregion

    protected void OnPropertyChanged(string propName)
    {
        // With no handlers subscribed the event is null and nothing is raised.
        if (this.PropertyChanged != null)
        {
            this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }
    }

    #region Equality members

    /// <summary>
    /// Determines whether the specified <see cref="PlayerUranaiHistory"/> is equal to the current <see cref="Object"/>.
    /// </summary>
    /// <param name="obj">
    /// The <see cref="PlayerUranaiHistory"/> to compare with the current <see cref="Object"/>.
    /// </param>
    /// <returns>
    /// true if specified <see cref="PlayerUranaiHistory"/> is equal to the current
    /// <see cref="Object"/>; otherwise, false.
    /// </returns>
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

        // Requires the exact runtime type, so subclass instances never compare equal.
        if (obj.GetType() != typeof(PlayerUranaiHistory))
        {
            return false;
        }

        var other = (PlayerUranaiHistory)obj;

        // Compares all three fields, including _id; two unsaved records with null ids, the same
        // item id and the same time are equal.
        return 
			this._id == other._id &&
			this._resultGachaItemId == other._resultGachaItemId &&
			this._created == other._created &&
			true;
    }

    /// <summary>
    /// Serves as a hash function for a particular type. 
    /// </summary>
    /// <returns>
    /// A hash code for the current <see cref="Object"/>.
    /// </returns>
    public override int GetHashCode()
    {
        // XORs the field hashes; a null _id contributes 0.
        return 
			this._id.GetHashCode() ^
			this._resultGachaItemId.GetHashCode() ^
			this._created.GetHashCode() ^
			0;
    }

    /// <summary>
    /// Returns a <see cref="String"/> that represents the current <see cref="Object"/>.
    /// </summary>
    /// <returns>
    /// A <see cref="String"/> that represents the current <see cref="Object"/>.
    /// </returns>
    public override string ToString()
    {
        // Formats the raw fields, so an unassigned id prints as an empty value instead of throwing
        // like the Id getter does.
        return string.Format("[PlayerUranaiHistory:  _id={0}, _resultGachaItemId={1}, _created={2}]", _id, _resultGachaItemId, _created);
    }
    #endregion

    private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
    {
        public MappedFieldAccessorProvider() {}

        /// <summary>
        /// Returns a boxing getter for the named field; an unmapped name throws
        /// NotSupportedException.
        /// </summary>
        public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            switch (propOrFieldInfo.Name)
            {
                case "_id":
                    return obj => ((PlayerUranaiHistory)obj)._id;
                case "_resultGachaItemId":
                    return obj => ((PlayerUranaiHistory)obj)._resultGachaItemId;
                case "_created":
                    return obj => ((PlayerUranaiHistory)obj)._created;
            }

            throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
        }

        /// <summary>
        /// The value must be a boxed value of the field's exact type, or unboxing throws
        /// InvalidCastException; these writes skip PropertyChanged.
        /// </summary>
        public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            switch (propOrFieldInfo.Name)
            {
                case "_id":
                    return (obj, val) => ((PlayerUranaiHistory)obj)._id = (int)val;
                case "_resultGachaItemId":
                    return (obj, val) => ((PlayerUranaiHistory)obj)._resultGachaItemId = (int)val;
                case "_created":
                    return (obj, val) => ((PlayerUranaiHistory)obj)._created = (DateTime)val;
            }

            throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
        }
    }
}
