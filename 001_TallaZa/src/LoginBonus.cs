/*
 * Maps one row of the login_bonuses table to an object and derives game-facing values from it. The
 * data layer reads and writes the protected column fields through the nested accessor provider,
 * while callers use the public properties. LoginBonusSeries, IsLastDay and GetNextBonus find
 * related data through Context, so Context must be set before they are used. Reward converts
 * between the stored type, quantity and target columns and an IReceivableReward. Equality and
 * hashing compare every column field but ignore Context.
 */
using System;
using System.Linq;
using TallaZa.CodeGenerator;
using TallaZa.Data;
using TallaZa.Data.SQLite;

[Table ("login_bonuses", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(LoginBonus.MappedFieldAccessorProvider))]
public class LoginBonus : IEntity, IIdAssignableEntity, IHasContext<GameContext>
{
    /// <summary>
    /// Hands the data layer a getter or setter delegate for each mapped field name; each delegate
    /// casts the object to LoginBonus and touches the field directly.
    /// </summary>
    private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
    {
        public Func<object, object> GetGetFunc (PropertyOrFieldInfo propOrFieldInfo)
        {
        	switch (propOrFieldInfo.Name) {
            case "_id":
            	return (obj) => ((LoginBonus)obj)._id;
            case "_loginBonusSeriesId":
            	return (obj) => ((LoginBonus)obj)._loginBonusSeriesId;
            case "_day":
            	return (obj) => ((LoginBonus)obj)._day;
            case "_rewardType":
            	return (obj) => ((LoginBonus)obj)._rewardType;
            case "_rewardTargetId":
            	return (obj) => ((LoginBonus)obj)._rewardTargetId;
            case "_rewardQuantity":
            	return (obj) => ((LoginBonus)obj)._rewardQuantity;
            case "_created":
            	return (obj) => ((LoginBonus)obj)._created;
            case "_modified":
            	return (obj) => ((LoginBonus)obj)._modified;
            }
            // Any field name without a case here throws, so each new mapped column needs a case in
            // both this method and GetSetFunc.
            throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
        }

        public Action<object, object> GetSetFunc (PropertyOrFieldInfo propOrFieldInfo)
        {
        	switch (propOrFieldInfo.Name) {
            case "_id":
            	// Setters unbox val to the field's exact type, so a boxed value of any other type
            	// throws InvalidCastException.
            	return (obj, val) => ((LoginBonus)obj)._id = (int)val;
            case "_loginBonusSeriesId":
            	return (obj, val) => ((LoginBonus)obj)._loginBonusSeriesId = (int)val;
            case "_day":
            	return (obj, val) => ((LoginBonus)obj)._day = (int)val;
            case "_rewardType":
            	return (obj, val) => ((LoginBonus)obj)._rewardType = (ProtectedInteger)val;
            case "_rewardTargetId":
            	return (obj, val) => ((LoginBonus)obj)._rewardTargetId = (int?)val;
            case "_rewardQuantity":
            	return (obj, val) => ((LoginBonus)obj)._rewardQuantity = (ProtectedInteger)val;
            case "_created":
            	return (obj, val) => ((LoginBonus)obj)._created = (DateTime)val;
            case "_modified":
            	return (obj, val) => ((LoginBonus)obj)._modified = (DateTime)val;
            }
            throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
        }
    }


	[Column("id"), PrimaryKey]
	protected int? _id;

	[Column("login_bonus_series_id")]
	protected int _loginBonusSeriesId;

	[Column("day")]
	protected int _day;

	[Column("reward_type")]
	protected ProtectedInteger _rewardType;

	[Column("reward_target_id")]
	protected int? _rewardTargetId;

	[Column("reward_quantity")]
	protected ProtectedInteger _rewardQuantity;

	[Column("created")]
	protected DateTime _created;

	[Column("modified")]
	protected DateTime _modified;

	/// <summary>
	/// The enum is stored as a ProtectedInteger and converted through int in both directions, so
	/// the stored number is the enum's underlying value.
	/// </summary>
	[ProtectFromCodeGenerator]
	public LSReceivableRewardType RewardType {
		get {
			return (LSReceivableRewardType)(int)_rewardType;
		}
		set {
			_rewardType = (ProtectedInteger)(int)value;
		}
	}

    public LoginBonusSeries LoginBonusSeries {
        get {
            // Fetches the series by id on every read; Context is dereferenced without a null
            // check.
            return Context.LoginBonusSeries.Get(LoginBonusSeriesId);
        }
    }

	public LoginBonusSeries Series {
		get {
			return LoginBonusSeries;
		}
	}

	public bool IsLastDay {
		get {
			// LoginBonus declares no == operator, so this compares references. It is true only
			// when the highest-Day element of Series.Bonuses is this very object, not an equal
			// copy.
			return Series.Bonuses.MaxBy (x => x.Day) == this;
		}
	}

	public IReceivableReward Reward {
		get {
			try {
				// A set RewardTargetId picks the Create overload that takes the target id;
				// otherwise PaymentPlaceCode.NONE is passed. Both overloads tag the reward with
				// the source "LOGIN_BONUS".
				return (RewardTargetId != null) ?
				    LSReceivableReward.Create (RewardType, (int)RewardQuantity, "LOGIN_BONUS", (int)RewardTargetId) :
					LSReceivableReward.Create (RewardType, (int)RewardQuantity, "LOGIN_BONUS", PaymentPlaceCode.NONE);
			} catch (NotImplementedException) {
				return null;
			}
		}
		set {
			if (value == null)
				throw new ArgumentNullException ("value");
				
			RewardType = value.RewardType;
			RewardQuantity = (ProtectedInteger)value.Quantity;
			
			// Only item rewards keep a target: the item's id, or null when Item is null. Every
			// other type clears RewardTargetId, so the getter then uses the NONE overload.
			RewardTargetId = (value.RewardType == LSReceivableRewardType.Item) ?
			    ((LSReceivableItemReward)value).Item?.Id :
				null;
		}
	}

	public LoginBonus GetNextBonus ()
	{
		// Series reads Context first, so this guard only helps when the series lookup returns
		// null.
		if (Series == null)
			return null;
			
		// Example: a bonus with Day 3 asks its series for day 4; what comes back past the last day
		// depends on GetBonusOfDay.
		return Series.GetBonusOfDay (Day + 1);
	}


	public GameContext Context {
		get;
		set;
	}

	/// <summary>
	/// Reading Id before assignment throws, so check IdAssigned first when the row may be new.
	/// </summary>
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

	public int LoginBonusSeriesId {
		get {
			return _loginBonusSeriesId;
		}
		set {
			_loginBonusSeriesId = value;
		}
	}

	public int Day {
		get {
			return _day;
		}
		set {
			_day = value;
		}
	}

	public int? RewardTargetId {
		get {
			return _rewardTargetId;
		}
		set {
			_rewardTargetId = value;
		}
	}

	public ProtectedInteger RewardQuantity {
		get {
			return _rewardQuantity;
		}
		set {
			_rewardQuantity = value;
		}
	}

	public DateTime Created {
		get {
			return _created;
		}
		set {
			_created = value;
		}
	}

	public DateTime Modified {
		get {
			return _modified;
		}
		set {
			_modified = value;
		}
	}

	/// <summary>
	/// The exact type check means a subclass instance never equals a LoginBonus, even with
	/// identical fields.
	/// </summary>
	public override bool Equals (object obj)
	{
		if (obj == null)
			return false;
			
		if (object.ReferenceEquals (this, obj))
			return true;
			
		if (obj.GetType () != typeof (LoginBonus))
			return false;
			
		LoginBonus x = (LoginBonus)obj;
		return
			_id == x._id &&
			_loginBonusSeriesId == x._loginBonusSeriesId &&
			_day == x._day &&
			_rewardType == x._rewardType &&
			_rewardTargetId == x._rewardTargetId &&
			_rewardQuantity == x._rewardQuantity &&
			_created == x._created &&
			_modified == x._modified;
	}

	/// <summary>
	/// XOR of all column hashes. Every field is mutable and changing one alters the hash, so an
	/// instance should not change while it is held in a hashed collection.
	/// </summary>
	public override int GetHashCode ()
	{
		return
			_id.GetHashCode () ^
			_loginBonusSeriesId.GetHashCode () ^
			_day.GetHashCode () ^
			_rewardType.GetHashCode () ^
			_rewardTargetId.GetHashCode () ^
			_rewardQuantity.GetHashCode () ^
			_created.GetHashCode () ^
			_modified.GetHashCode ();
	}

	public override string ToString ()
	{
		return string.Format ("[LoginBonus:  _id={0}, _loginBonusSeriesId={1}, _day={2}, _rewardType={3}, _rewardTargetId={4}, _rewardQuantity={5}, _created={6}, _modified={7}]",
			_id, _loginBonusSeriesId, _day, _rewardType, _rewardTargetId, _rewardQuantity, _created, _modified);
	}
}
