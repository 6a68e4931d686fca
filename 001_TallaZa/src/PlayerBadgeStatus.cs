/*
 * Maps a row of the player_badge_statuses table onto a change-notifying entity that records, per
 * badge, whether it has been displayed once. As in PlayerActivityHistory, the data layer reads and
 * fills the protected fields through the nested provider's name-keyed delegates, while callers use
 * the properties, which raise PropertyChanged only on real changes. The Badge property resolves
 * the stored BadgeId through the attached StreetContext, so Context must be set before reading it.
 */
using System;
using TallaZa.Data;
using System.Reflection.Emit;

[TallaZa.Data.TableAttribute("player_badge_statuses", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(PlayerBadgeStatus.MappedFieldAccessorProvider))]
public class PlayerBadgeStatus : System.ComponentModel.INotifyPropertyChanged, TallaZa.Data.IEntity, TallaZa.Data.IIdAssignableEntity, TallaZa.Data.IHasContext<TallaZa.Data.StreetContext>
{
	/// <summary>
	/// Keyed by field name; any name outside the three column fields throws NotSupportedException.
	/// </summary>
	class MappedFieldAccessorProvider : TallaZa.Data.SQLite.IMappedFieldAccessorProvider
	{
		public MappedFieldAccessorProvider ()
		{
		}

		#region IMappedFieldAccessorProvider implementation
		public Func<object, object> GetGetFunc (TallaZa.Data.PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name) {
			case "_id":
				return (object obj) =>
				{
					return ((PlayerBadgeStatus)obj)._id;
				};
			case "_badgeId":
				return (object obj) =>
				{
					return ((PlayerBadgeStatus)obj)._badgeId;
				};
			case "_isOnceDisplayed":
				return (object obj) =>
				{
					return ((PlayerBadgeStatus)obj)._isOnceDisplayed;
				};
			default:
				throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
			}
		}

		public Action<object , object> GetSetFunc (TallaZa.Data.PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name) {
			// The value must be a boxed int; once stored into the nullable key, IdAssigned reports
			// true.
			case "_id":
				return (object obj, object val) =>
				{
					((PlayerBadgeStatus)obj)._id = (int)val;
				};
			case "_badgeId":
				return (object obj, object val) =>
				{
					((PlayerBadgeStatus)obj)._badgeId = (int)val;
				};
			case "_isOnceDisplayed":
				return (object obj, object val) =>
				{
					((PlayerBadgeStatus)obj)._isOnceDisplayed = (bool)val;
				};
			default:
				throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
			}
		}
		#endregion
	}

	/// <summary>
	/// Null until a key is assigned; Id throws while it stays null.
	/// </summary>
	[TallaZa.Data.ColumnAttribute("id")]
	[TallaZa.Data.SQLite.PrimaryKeyAttribute]
	protected int? _id;
	
	[TallaZa.Data.ColumnAttribute("badge_id")]
	protected int _badgeId;
	
	[TallaZa.Data.ColumnAttribute("is_once_displayed")]
	protected bool _isOnceDisplayed;
	
	public PlayerBadgeStatus ()
	{
	}
	
	public TallaZa.Data.StreetContext Context { get; set; }

	/// <summary>
	/// Reading throws InvalidOperationException until an id is set, so check IdAssigned first;
	/// setting raises no PropertyChanged.
	/// </summary>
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
	
	public int BadgeId
	{
		get
		{
			return _badgeId;
		}
		set
		{
			if (value != _badgeId)
			{
				_badgeId = value;
				OnPropertyChanged("BadgeId");
			}
		}
	}
	
	public bool IsOnceDisplayed
	{
		get
		{
			return _isOnceDisplayed;
		}
		set
		{
			if (value != _isOnceDisplayed)
			{
				_isOnceDisplayed = value;
				OnPropertyChanged("IsOnceDisplayed");
			}
		}
	}
	
	#region relationships
	/// <summary>
	/// No reference is kept: each read does a fresh Context.Badges.Get lookup with the current
	/// BadgeId.
	/// </summary>
	public Badge Badge {
		get
		{
			if (Context == null)
			{
				throw new InvalidOperationException("Context not yet attached.");
			}

			return Context.Badges.Get(BadgeId);
		}

		// Only the badge's Id is kept; assigning goes through BadgeId, so "BadgeId" is raised when
		// it changes, never "Badge".
		set
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}
			BadgeId = value.Id;
		}
	}
	#endregion relationships

	#region INotifyPropertyChanged members

	public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

	protected void OnPropertyChanged(string propName)
	{
		// The local copy guards against the event being emptied between the null check and the
		// call.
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
		// Exact type match, so subclasses are excluded from equality.
		if (obj.GetType() != typeof(PlayerBadgeStatus))
			return false;
		PlayerBadgeStatus other = (PlayerBadgeStatus)obj;
		return _id==other._id
			&& _badgeId==other._badgeId
			&& _isOnceDisplayed==other._isOnceDisplayed
			;
	}
	
	/// <summary>
	/// XOR of the three field hashes, so two instances that Equals treats as equal always hash
	/// alike.
	/// </summary>
	public override int GetHashCode ()
	{
		return _id.GetHashCode()
			^ _badgeId.GetHashCode()
			^ _isOnceDisplayed.GetHashCode()
			;
	}
	
	public override string ToString ()
	{
		return string.Format ("[PlayerBadgeStatus:  _id={0}, _badgeId={1}, _isOnceDisplayed={2}]"
			, _id
			, _badgeId
			, _isOnceDisplayed
			);
	}
	#endregion object overrides
}
