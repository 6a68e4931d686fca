/*
 * Maps a row of the login_bonus_settings table that holds a TimeSpan border time and an optional
 * required mission id. The data layer moves column values through the nested accessor provider.
 * RequiredMission resolves the id through Context, which must be set first. Equality and hashing
 * cover the three column fields but not Context.
 */
using System;
using TallaZa.Data;
using TallaZa.Data.SQLite;

[Table("login_bonus_settings", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(LoginBonusSettings.MappedFieldAccessorProvider))]
public class LoginBonusSettings : IEntity, IIdAssignableEntity, IHasContext<GameContext>
{
    /// <summary>
    /// Returns per-field delegates that cast the object and read or write the protected field.
    /// Names other than the three mapped fields throw NotSupportedException.
    /// </summary>
    private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
    {
        public Func<object, object> GetGetFunc (PropertyOrFieldInfo propOrFieldInfo)
        {
        	switch (propOrFieldInfo.Name) {
            case "_id":
            	return (obj) => ((LoginBonusSettings)obj)._id;
            case "_dailyLoginBorderTime":
            	return (obj) => ((LoginBonusSettings)obj)._dailyLoginBorderTime;
            case "_requiredMissionId":
            	return (obj) => ((LoginBonusSettings)obj)._requiredMissionId;
            }
            throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
        }

        public Action<object, object> GetSetFunc (PropertyOrFieldInfo propOrFieldInfo)
        {
        	switch (propOrFieldInfo.Name) {
            case "_id":
            	// (int)val unboxes first and then converts to int?, so val must be a boxed int.
            	return (obj, val) => ((LoginBonusSettings)obj)._id = (int)val;
            case "_dailyLoginBorderTime":
            	// The stored value must already be a boxed TimeSpan; any other type throws
            	// InvalidCastException.
            	return (obj, val) => ((LoginBonusSettings)obj)._dailyLoginBorderTime = (TimeSpan)val;
            case "_requiredMissionId":
            	return (obj, val) => ((LoginBonusSettings)obj)._requiredMissionId = (int?)val;
            }
            throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
        }
    }


	[Column("id"), PrimaryKey]
	protected int? _id;

	[Column("daily_login_border_time")]
	protected TimeSpan _dailyLoginBorderTime;

	[Column("required_mission_id")]
	protected int? _requiredMissionId;

    /// <summary>
    /// All fields start at their defaults: no Id, a zero border time and no required mission.
    /// </summary>
    public LoginBonusSettings ()
    {
    }

    public Mission RequiredMission {
        get {
            // A missing id gives null without touching Context; otherwise the mission is looked up
            // again on every read.
            if (RequiredMissionId != null) {
                return Context.Missions.Get((int)RequiredMissionId);
            } else {
                return null;
            }
        }
    }

    public bool HasRequiredMission {
        get {
            // Checks only the id, not whether Context.Missions can resolve it.
            return RequiredMissionId != null;
        }
    }

	public GameContext Context {
		get;
		set;
	}

	public virtual int Id {
		get {
			if (!_id.HasValue)
				throw new InvalidOperationException ("Id not yet assigned.");
			return _id.Value;
		}
		set {
			_id = value;
		}
	}

	public bool IdAssigned {
		get {
			return _id.HasValue;
		}
	}

	public TimeSpan DailyLoginBorderTime {
		get {
			return _dailyLoginBorderTime;
		}
		set {
			_dailyLoginBorderTime = value;
		}
	}

	public int? RequiredMissionId {
		get {
			return _requiredMissionId;
		}
		set {
			_requiredMissionId = value;
		}
	}

	public override bool Equals (object obj)
	{
		if (obj == null)
			return false;
			
		if (object.ReferenceEquals (this, obj))
			return true;
			
		// Exact type match, so subclasses never compare equal.
		if (obj.GetType () != typeof (LoginBonusSettings))
			return false;
			
		LoginBonusSettings lb = (LoginBonusSettings)obj;
			
		return
			_id == lb._id &&
			_dailyLoginBorderTime == lb._dailyLoginBorderTime &&
			_requiredMissionId == lb._requiredMissionId;
	}

	public override int GetHashCode ()
	{
		// The hash changes with any field, so do not mutate an instance while it is a key in a
		// hashed collection.
		return
			_id.GetHashCode () ^
			_dailyLoginBorderTime.GetHashCode () ^
			_requiredMissionId.GetHashCode ();
	}

	public override string ToString ()
	{
		return string.Format ("[LoginBonusSettings:  _id={0}, _dailyLoginBorderTime={1}, _requiredMissionId={2}]", _id, _dailyLoginBorderTime, _requiredMissionId);
	}
}
