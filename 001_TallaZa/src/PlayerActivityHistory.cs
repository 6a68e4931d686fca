/*
 * Maps a row of the player_activity_histories table onto an entity that reports property changes.
 * The TableAttribute points the data layer at the nested MappedFieldAccessorProvider, which hands
 * out per-field getter and setter delegates that read and write the protected column fields
 * directly, bypassing the public properties and their change events. Application code uses the
 * properties instead, which raise PropertyChanged only when a value actually differs. The id stays
 * null until assigned, and equality and hashing compare all four column fields.
 */
using System;
using TallaZa.Data;
using System.Reflection.Emit;

[TallaZa.Data.TableAttribute("player_activity_histories", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(PlayerActivityHistory.MappedFieldAccessorProvider))]
public class PlayerActivityHistory : System.ComponentModel.INotifyPropertyChanged, TallaZa.Data.IEntity, TallaZa.Data.IIdAssignableEntity, TallaZa.Data.IHasContext<TallaZa.Data.StreetContext>
{
	/// <summary>
	/// Resolves accessors by the C# field name, not the column name, so renaming a column field
	/// means updating both switches here.
	/// </summary>
	class MappedFieldAccessorProvider : TallaZa.Data.SQLite.IMappedFieldAccessorProvider
	{
		public MappedFieldAccessorProvider ()
		{
		}

		#region IMappedFieldAccessorProvider implementation
		/// <summary>
		/// Each returned delegate casts its argument to PlayerActivityHistory and throws
		/// InvalidCastException for any other object; an unknown name fails at once with
		/// NotSupportedException.
		/// </summary>
		public Func<object, object> GetGetFunc (TallaZa.Data.PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name) {
			case "_id":
				return (object obj) =>
				{
					return ((PlayerActivityHistory)obj)._id;
				};
			case "_activityId":
				return (object obj) =>
				{
					return ((PlayerActivityHistory)obj)._activityId;
				};
			case "_count":
				return (object obj) =>
				{
					return ((PlayerActivityHistory)obj)._count;
				};
			case "_created":
				return (object obj) =>
				{
					return ((PlayerActivityHistory)obj)._created;
				};
			default:
				throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
			}
		}

		public Action<object , object> GetSetFunc (TallaZa.Data.PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name) {
			case "_id":
				return (object obj, object val) =>
				{
					((PlayerActivityHistory)obj)._id = (int)val;
				};
			// The value is unboxed as int and then converted, so the enum column arrives as its
			// integer value.
			case "_activityId":
				return (object obj, object val) =>
				{
					((PlayerActivityHistory)obj)._activityId = (ActivityType)(int) val;
				};
			// Casting to int? lets a null stored value through, which Count then reads as 0.
			case "_count":
				return (object obj, object val) =>
				{
					((PlayerActivityHistory)obj)._count = (int?)val;
				};
			case "_created":
				return (object obj, object val) =>
				{
					((PlayerActivityHistory)obj)._created = (DateTime)val;
				};
			default:
				throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
			}
		}
		#endregion
	}

	/// <summary>
	/// Null until a key is assigned, which is what IdAssigned reports.
	/// </summary>
	[TallaZa.Data.ColumnAttribute("id")]
	[TallaZa.Data.SQLite.PrimaryKeyAttribute]
	protected int? _id;

	[TallaZa.Data.ColumnAttribute("activity_id")]
	protected ActivityType _activityId;

	[TallaZa.Data.ColumnAttribute("count")]
	protected int? _count;

	[TallaZa.Data.ColumnAttribute("created")]
	protected DateTime _created;

	public PlayerActivityHistory ()
	{
	}

	public virtual int Id
	{
		get
		{
			if (!_id.HasValue)
			{
				throw new InvalidOperationException("Id not yet assigned.");
			}

			return _id.Value;
		}

		// Unlike the other setters, this raises no PropertyChanged.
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

	public ActivityType ActivityId
	{
		get
		{
			return _activityId;
		}
		set
		{
			if (value != _activityId)
			{
				_activityId = value;
				OnPropertyChanged("ActivityId");
			}
		}
	}

	[TallaZa.CodeGenerator.ProtectFromCodeGenerator]
	public int Count {
		get {
			return _count ?? 0;
		}

		set {
			// Compares against the nullable field, so setting 0 while _count is null still counts
			// as a change: 0 != null is true, the field becomes 0 and "Count" is raised, although
			// the getter already returned 0.
			if (value != _count)
			{
				_count = value;
				OnPropertyChanged("Count");
			}
		}
	}

	public DateTime Created
	{
		get
		{
			return _created;
		}
		set
		{
			if (value != _created)
			{
				_created = value;
				OnPropertyChanged("Created");
			}
		}
	}

	public TallaZa.Data.StreetContext Context { get; set; }

	#region INotifyPropertyChanged members

	public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

	protected void OnPropertyChanged(string propName)
	{
		// Copying to a local stops a handler removed on another thread between the check and the
		// call from causing a NullReferenceException.
		var handler = PropertyChanged;
		if (handler != null)
		{
			handler(this, new System.ComponentModel.PropertyChangedEventArgs(propName));
		}
	}
	#endregion INotifyPropertyChanged members

	#region object overrides
	public override bool Equals (object obj)
	{
		if (obj == null)
			return false;
		if (object.ReferenceEquals(this, obj))
			return true;
		// Exact type match, so a subclass instance never equals a PlayerActivityHistory.
		if (obj.GetType() != typeof(PlayerActivityHistory))
			return false;
		PlayerActivityHistory other = (PlayerActivityHistory)obj;
		return _id==other._id
			&& _activityId==other._activityId
			&& _count==other._count
			&& _created==other._created
			;
	}
	
	/// <summary>
	/// A null _id or _count hashes as 0, so an unassigned id adds nothing to the XOR.
	/// </summary>
	public override int GetHashCode ()
	{
		return _id.GetHashCode()
			^ _activityId.GetHashCode()
			^ _count.GetHashCode()
			^ _created.GetHashCode()
			;
	}
	
	public override string ToString ()
	{
		return string.Format ("[PlayerActivityHistory:  _id={0}, _activityId={1}, _count={2}, _created={3}]"
			, _id
			, _activityId
			, _count
			, _created
			);
	}
	#endregion object overrides
}
