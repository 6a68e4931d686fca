/*
 * Entity for the player_coin_histories table: a nullable id, a tag and a request code, with detail
 * rows kept in Context.PlayerCoinHistoryData and linked by this entity's Id. The Tag and
 * RequestCode setters raise PropertyChanged only when the value changes. A nested provider gives
 * the mapper direct field getters and setters chosen by field name. An Id and a Context must both
 * be set before Data or AddData is used.
 */
using TallaZa.Data;
using TallaZa.Data.SQLite;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;


/// <summary>
/// With OptIn, only the fields marked Column are mapped. MappedFieldAccessorProviderType points the
/// mapper at the nested provider below.
/// </summary>
[Table("player_coin_histories", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(PlayerCoinHistory.MappedFieldAccessorProvider))]
public class PlayerCoinHistory : INotifyPropertyChanged, IEntity, IIdAssignableEntity, IHasContext<StreetContext>
{
    [Column("id")]
    [PrimaryKey]
    protected int? _id;

    [Column("tag")]
    protected string _tag;

    [Column("request_code")]
    protected int _requestCode;

    public event PropertyChangedEventHandler PropertyChanged;






    /// <summary>
    /// Queried from the context on every read rather than cached, so rows added through AddData
    /// show up next time.
    /// </summary>
    public IEnumerable<PlayerCoinHistoryData> Data
    {
        get
        {
            return Context.PlayerCoinHistoryData.FindAllByPlayerCoinHistoryId(Id);
        }
    }

    /// <summary>
    /// Overwrites the data's PlayerCoinHistoryId with this Id before adding it. This throws if the
    /// Id has not been assigned yet.
    /// </summary>
    public void AddData(PlayerCoinHistoryData data)
    {
        data.PlayerCoinHistoryId = Id;
        Context.PlayerCoinHistoryData.Add(data);
    }






    public StreetContext Context
    {
        get;
        set;
    }






    /// <summary>
    /// The getter throws until an id is set. The setter accepts any int and does not raise
    /// PropertyChanged.
    /// </summary>
    public virtual int Id
    {
        get
        {
            if (_id == null)
            {
                throw new System.InvalidOperationException("Id not yet assigned.");
            }
            return _id.Value;
        }
        set
        {
            _id = value;
        }
    }

    public bool IdAssigned
    {
        get
        {
            return _id != null;
        }
    }

    public string Tag
    {
        get
        {
            return _tag;
        }
        set
        {
            if (value != _tag)
            {
                _tag = value;
                OnPropertyChanged("Tag");
            }
        }
    }

    public int RequestCode
    {
        get
        {
            return _requestCode;
        }
        set
        {
            if (value != _requestCode)
            {
                _requestCode = value;
                OnPropertyChanged("RequestCode");
            }
        }
    }

    /// <summary>
    /// The event is read once for the null test and once for the call.
    /// </summary>
    protected void OnPropertyChanged(string propName)
    {
        if (PropertyChanged != null)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }
    }






    /// <summary>
    /// Requires the exact type, so instances of a subclass never compare equal. Two entities with
    /// unassigned ids are equal when their tag and request code match.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return false;
        }
        if (Object.ReferenceEquals(this, obj))
        {
            return true;
        }
        if (obj.GetType() != typeof(PlayerCoinHistory))
        {
            return false;
        }

        PlayerCoinHistory other = (PlayerCoinHistory)obj;
        return
            _id == other._id &&
            _tag == other._tag &&
            _requestCode == other._requestCode;
    }

    /// <summary>
    /// XORs the hashes of the same three fields that Equals compares, and a null tag contributes 0.
    /// </summary>
    public override int GetHashCode()
    {
        return
            _id.GetHashCode() ^
            (!System.Object.ReferenceEquals(_tag, null) ? _tag.GetHashCode() : 0) ^
            (!System.Object.ReferenceEquals(_requestCode, null) ? _requestCode.GetHashCode() : 0) ;
    }

    public override string ToString()
    {
        return string.Format(
            "[PlayerCoinHistory:" +
            "  _id={0}" +
            ", _tag={1}" +
            ", _requestCode={2}" +
         "]", _id, _tag, _requestCode );
    }






    /// <summary>
    /// Each of GetGetFunc and GetSetFunc returns a delegate for _id, _tag or _requestCode; any
    /// other field name throws NotSupportedException.
    /// </summary>
    private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
    {
        public MappedFieldAccessorProvider() { }

        public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            string fieldName = propOrFieldInfo.Name;
            switch (fieldName)
            {
                case "_id":
                    return (obj) => ((PlayerCoinHistory)obj)._id;
                case "_tag":
                    return (obj) => ((PlayerCoinHistory)obj)._tag;
                case "_requestCode":
                    return (obj) => ((PlayerCoinHistory)obj)._requestCode;
            }
            throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
        }

        public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            string fieldName = propOrFieldInfo.Name;
            switch (fieldName)
            {
                case "_id":
                    return (obj, val) => ((PlayerCoinHistory)obj)._id = (int)val;
                case "_tag":
                    return (obj, val) => ((PlayerCoinHistory)obj)._tag = (string)val;
                case "_requestCode":
                    return (obj, val) => ((PlayerCoinHistory)obj)._requestCode = (int)val;
            }
            throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
        }
    }
}
