/*
 * Maps rows of the SQLite table "audio_clips" to objects. Only the attributed protected fields are
 * columns, and the nested accessor provider hands the data layer a getter and a setter delegate
 * for each of them by field name. The id stays null until it is assigned, and IdAssigned reports
 * this. Equality, hashing and ToString all use the same five fields.
 */
using System;
using TallaZa.Data;
using TallaZa.Data.SQLite;

[Table("audio_clips", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(AudioClipData.MappedFieldAccessorProvider))]
public class AudioClipData : IEntity, IIdAssignableEntity, IHasContext<GameContext>
{
    [PrimaryKey]
    [Column("id")]
    protected int? _id;
    [Column("name")]
    protected string _name;
    [Column("path")]
    protected string _path;
    [Column("version")]
    protected int _version;
    [Column("extension")]
    protected string _extension;

    public string GetCompletePath()
    {
        // No separator is added between Path and Name, so Path must carry its own trailing one:
        // Path "Sound/", Name "bgm", Version 3, Extension "ogg" gives "Sound/bgm.3.ogg".
        return string.Format("{0}{1}.{2}.{3}", Path, Name, Version, Extension);
    }

    public GameContext Context { get; set; }

    /// <summary>
    /// Reading the id before it is assigned throws, so callers that may hold a new entity should
    /// test IdAssigned first.
    /// </summary>
    public virtual int Id { get { if(!_id.HasValue) { throw new InvalidOperationException("Id not yet assigned."); } return _id.Value; } set { _id = value; } }
    public bool IdAssigned { get { return _id.HasValue; } }

    public string Name { get { return _name; } set { _name = value; } }
    public string Path { get { return _path; } set { _path = value; } }
    public int Version { get { return _version; } set { _version = value; } }
    public string Extension { get { return _extension; } set { _extension = value; } }

    public override bool Equals(object obj)
    {
        if (obj == null)
            return false;
        if (object.ReferenceEquals(this, obj))
            return true;
        // Requires the exact type, so an instance of a subclass never equals an AudioClipData.
        if (obj.GetType() != typeof(AudioClipData))
            return false;
        AudioClipData other = (AudioClipData)obj;
        // The ids are compared as nullable values, so two unassigned clips whose other fields
        // match are equal.
        return _id == other._id && _name == other._name && _path == other._path && _version == other._version && _extension == other._extension;
    }

    public override int GetHashCode()
    {
        // XORs the hashes of the same fields that Equals compares, with 0 for each null string, so
        // equal objects hash alike.
        return _id.GetHashCode() ^ (!object.ReferenceEquals(_name, null) ? _name.GetHashCode() : 0) ^ (!object.ReferenceEquals(_path, null) ? _path.GetHashCode() : 0) ^ _version.GetHashCode() ^ (!object.ReferenceEquals(_extension, null) ? _extension.GetHashCode() : 0);
    }

    public override string ToString()
    {
        return string.Format("[AudioClipData:  _id={0}, _name={1}, _path={2}, _version={3}, _extension={4}]", _id, _name, _path, _version, _extension);
    }

    /// <summary>
    /// Each switch must list every mapped column field. A field name it does not know throws
    /// NotSupportedException, so a new column needs a case in both methods.
    /// </summary>
    private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
    {
        public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            switch (propOrFieldInfo.Name)
            {
                case "_id":
                    return (obj) => ((AudioClipData)obj)._id;
                case "_name":
                    return (obj) => ((AudioClipData)obj)._name;
                case "_path":
                    return (obj) => ((AudioClipData)obj)._path;
                case "_version":
                    return (obj) => ((AudioClipData)obj)._version;
                case "_extension":
                    return (obj) => ((AudioClipData)obj)._extension;
                default:
                    throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
            }
        }
        public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            switch (propOrFieldInfo.Name)
            {
                case "_id":
                    // Unboxing to int requires a boxed int. A null value throws here, so this
                    // setter cannot put the id back to unassigned.
                    return (obj, val) => ((AudioClipData)obj)._id = (int)val;
                case "_name":
                    return (obj, val) => ((AudioClipData)obj)._name = (string)val;
                case "_path":
                    return (obj, val) => ((AudioClipData)obj)._path = (string)val;
                case "_version":
                    return (obj, val) => ((AudioClipData)obj)._version = (int)val;
                case "_extension":
                    return (obj, val) => ((AudioClipData)obj)._extension = (string)val;
                default:
                    throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
            }
        }
    }
}
