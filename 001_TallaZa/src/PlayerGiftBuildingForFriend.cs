/*
 * Maps one row of the player_gift_building_for_friends table, holding a player id and its creation
 * and modification times, into an entity with change notification. The nested accessor provider
 * gives the data layer direct field access that skips PropertyChanged, while the public properties
 * raise it only on real changes. Id stays unassigned until insert, and Equals, GetHashCode and
 * ToString all cover the same four fields.
 */
using System;

using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using TallaZa.Data;
using TallaZa.Data.SQLite;

[Table("player_gift_building_for_friends", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(PlayerGiftBuildingForFriend.MappedFieldAccessorProvider))]
public class PlayerGiftBuildingForFriend : INotifyPropertyChanged, IIdAssignableEntity, IHasContext<StreetContext>
{

    /// <summary>
    /// Switches on the field name to return a delegate for one of the four mapped fields. Any other
    /// name throws NotSupportedException.
    /// </summary>
    private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
    {

        public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            switch (propOrFieldInfo.Name)
            {
                case "_id":
                    return (object obj) => ((PlayerGiftBuildingForFriend)obj)._id;
                case "_playerId":
                    return (object obj) => ((PlayerGiftBuildingForFriend)obj)._playerId;
                case "_modified":
                    return (object obj) => ((PlayerGiftBuildingForFriend)obj)._modified;
                case "_created":
                    return (object obj) => ((PlayerGiftBuildingForFriend)obj)._created;
            }
            throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
        }

        /// <summary>
        /// The setters expect val boxed as an int for _id and _playerId, and as a DateTime? for the
        /// two time columns.
        /// </summary>
        public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            switch (propOrFieldInfo.Name)
            {
                case "_id":
                    return delegate (object obj, object val)
                    {
                        ((PlayerGiftBuildingForFriend)obj)._id = (int)val;
                    };
                case "_playerId":
                    return delegate (object obj, object val) 
                    {
                        ((PlayerGiftBuildingForFriend)obj)._playerId = (int)val;
                    };
                case "_modified":
                    return delegate (object obj, object val)
                    {
                        ((PlayerGiftBuildingForFriend)obj)._modified = (DateTime?)val;
                    };
                case "_created":
                    return delegate (object obj, object val)
                    {
                        ((PlayerGiftBuildingForFriend)obj)._created = (DateTime?)val;
                    };
            }
            throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
        }
    }

    /// <summary>
    /// Null until insert. Id throws while it is unassigned, and IdAssigned reports whether it is
    /// set.
    /// </summary>
    [Column("id")]
    [PrimaryKey]
    protected int? _id;

    [Column("player_id")]
    protected int _playerId;

    [Column("modified")]
    protected DateTime? _modified;

    [Column("created")]
    protected DateTime? _created;

    private PropertyChangedEventHandler propertyChanged;

    /// <summary>
    /// Attached through IHasContext. Nothing in this class reads it.
    /// </summary>
    public StreetContext Context
    {
        get;
        set;
    }

    /// <summary>
    /// 一意なID. INSERT時に自動採番される.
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

    /// <summary>
    /// All setters here are public, and each raises PropertyChanged only when the value really
    /// changes.
    /// </summary>
    public int PlayerId
    {
        get
        {
            return this._playerId;
        }
        set
        {
            if (value != this._playerId)
            {
                this._playerId = value;
                this.OnPropertyChanged("PlayerId");
            }
        }
    }

    public DateTime? Modified
    {
        get
        {
            return this._modified;
        }
        // Any difference in the value or in HasValue counts as a change, so going from null to
        // DateTime.MinValue still notifies.
        set
        {
            DateTime? modified = value;
            DateTime? dateTime = this._modified;
            if ((modified.GetValueOrDefault() == dateTime.GetValueOrDefault() ? modified.HasValue == dateTime.HasValue : false) ? false : true)
            {
                this._modified = value;
                this.OnPropertyChanged("Modified");
            }
        }
    }

    public DateTime? Created
    {
        get
        {
            return this._created;
        }
        set
        {
            DateTime? created = value;
            DateTime? dateTime = this._created;
            if ((created.GetValueOrDefault() == dateTime.GetValueOrDefault() ? created.HasValue == dateTime.HasValue : false) ? false : true)
            {
                this._created = value;
                this.OnPropertyChanged("Created");
            }
        }
    }

    /// <summary>
    /// Reads the handler into a local once, so an unsubscribe between the null check and the call
    /// cannot leave nothing to invoke.
    /// </summary>
    protected void OnPropertyChanged(string propName)
    {
        PropertyChangedEventHandler propertyChangedEventHandler = this.propertyChanged;
        if (propertyChangedEventHandler != null)
        {
            propertyChangedEventHandler(this, new PropertyChangedEventArgs(propName));
        }
    }

    /// <summary>
    /// The synchronized accessors lock on the instance while combining delegates, so concurrent
    /// subscriptions do not lose handlers.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged
    {
        [MethodImpl(MethodImplOptions.Synchronized)]
        add { propertyChanged += value; }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove { propertyChanged -= value; }
    }

    /// <summary>
    /// The exact-type check keeps subclasses unequal. Two unsaved rows with the same player id and
    /// times compare equal.
    /// </summary>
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
        if (obj.GetType() != typeof(PlayerGiftBuildingForFriend))
        {
            return false;
        }
        PlayerGiftBuildingForFriend playerGiftBuildingForFriend = (PlayerGiftBuildingForFriend)obj;
        int? id = this._id;
        int valueOrDefault = id.GetValueOrDefault();
        int? id2 = playerGiftBuildingForFriend._id;
        return valueOrDefault == id2.GetValueOrDefault() && id.HasValue == id2.HasValue && this._playerId == playerGiftBuildingForFriend._playerId && this._modified == playerGiftBuildingForFriend._modified && this._created == playerGiftBuildingForFriend._created;
    }

    /// <summary>
    /// Combines the four fields that Equals uses, so equal objects hash alike. Assigning Id on
    /// insert changes the hash.
    /// </summary>
    public override int GetHashCode()
    {
        return ((this._id.GetHashCode() ^ this._playerId.GetHashCode()) ^ this._modified.GetHashCode()) ^ this._created.GetHashCode();
    }

    /// <summary>
    /// Prints the raw field values. An unassigned id or a null time prints as empty.
    /// </summary>
    public override string ToString()
    {
        return string.Format("[PlayerGiftBuildingForFriend:  _id={0}, _playerId={1}, _modified={2}, _created={3}]", new object[]
            {
            this._id,
            this._playerId,
            this._modified,
            this._created
        });
    }
}
