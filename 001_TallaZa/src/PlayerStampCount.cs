/*
 * Holds one player's stamp totals as a row of player_stamp_counts. The nested accessor provider
 * reads and writes the backing fields by name. The public setters raise PropertyChanged only when
 * a value actually differs. AddUnchargedStampCount and AddStampCount grow the two counters.
 * ReceiveStampItem grants a stamp reward through the attached Context, writes logs, and records
 * which reward threshold was claimed. Context must be set before ReceiveStampItem runs, because it
 * both grants the reward and supplies the list of rewards to compare against.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using TallaZa.Data;
using EVVEVEX.Promise;

/// <summary>
/// OptIn mapping with only the primary-key check enabled; MappedFieldAccessorProviderType names the
/// nested class that hands out per-field getters and setters.
/// </summary>
[Table("player_stamp_counts", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(PlayerStampCount.MappedFieldAccessorProvider))]
public class PlayerStampCount : INotifyPropertyChanged, IIdAssignableEntity, IHasContext<StreetContext>
{
	#region ColumnFields

	[Column("id"), TallaZa.Data.SQLite.PrimaryKey]
	protected int? _id = null;

	[Column("player_id")]
	protected int _playerId = default(int);

	/// <summary>
	/// 未チャージのスタンプ数
	/// </summary>
	[Column("uncharged_stamp_count")]
	protected int _unchargedStampCount = default(int);

	/// <summary>
	/// 累計スタンプ数
	/// </summary>
	[Column("stamp_counts")]
	protected int _stampCounts = default(int);

	[Column("last_received_reward_stamp_counts")]
	protected int _lastReceivedRewardStampCounts = default(int);

	/// <summary>
	/// 最後にスタンプを行動した時間
	/// </summary>
	[Column("last_stamp_datetime")]
	protected DateTime _lastStampDatetime = default(DateTime);

	[Column("created")]
	protected DateTime? _created;

	[Column("modified")]
	protected DateTime? _modified;

	#endregion


	/// <summary>
	/// Not a column; ReceiveStampItem reads both the reward grant target and the StampRewards list
	/// from it.
	/// </summary>
	public StreetContext Context { get; set; }

	public PlayerStampCount() { }

	#region Properties

	public virtual int Id
	{
		get
		{
			// Callers that may hold an unsaved instance should test IdAssigned first instead of
			// catching this exception.
			if (!_id.HasValue)
				throw new InvalidOperationException("Id not yet assigned.");
			return _id.Value;
		}
		set { _id = value; }
	}

	public bool IdAssigned
	{
		get { return _id.HasValue; }
	}

	public int PlayerId
	{
		get { return _playerId; }
		set
		{
			// Each setter compares before assigning, so writing the same value raises no
			// PropertyChanged event.
			if (value != _playerId)
			{
				_playerId = value;
				OnPropertyChanged("PlayerId");
			}
		}
	} // PlayerId

	public int UnchargedStampCount
	{
		get { return _unchargedStampCount; }
		set
		{
			if (value != _unchargedStampCount)
			{
				_unchargedStampCount = value;
				OnPropertyChanged("UnchargedStampCount");
			}
		}
	} // UnchargedStampCount

	public int StampCounts
	{
		get { return _stampCounts; }
		set
		{
			if (value != _stampCounts)
			{
				_stampCounts = value;
				OnPropertyChanged("StampCounts");
			}
		}
	} // StampCounts

	public int LastReceivedRewardStampCounts
	{
		get { return _lastReceivedRewardStampCounts; }
		set
		{
			if (value != _lastReceivedRewardStampCounts)
			{
				_lastReceivedRewardStampCounts = value;
				OnPropertyChanged("LastReceivedRewardStampCounts");
			}
		}
	} // LastReceivedRewardStampCounts

	public DateTime LastStampDatetime
	{
		get { return _lastStampDatetime; }
		set
		{
			if (value != _lastStampDatetime)
			{
				_lastStampDatetime = value;
				OnPropertyChanged("LastStampDatetime");
			}
		}
	} // LastStampDatetime

	public DateTime? Created
	{
		get { return _created; }
		set
		{
			if (value != _created)
			{
				_created = value;
				OnPropertyChanged("Created");
			}
		}
	} // Created

	public DateTime? Modified
	{
		get { return _modified; }
		set
		{
			if (value != _modified)
			{
				_modified = value;
				OnPropertyChanged("Modified");
			}
		}
	} // Modified
	#endregion


	#region INotifyPropertyChanged Members

	public event PropertyChangedEventHandler PropertyChanged;

	protected void OnPropertyChanged(string propName)
	{
		if (this.PropertyChanged != null)
			PropertyChanged(this, new PropertyChangedEventArgs(propName));
	}
	#endregion


	#region Equals, GetHashCode, ToString

	public override bool Equals(object obj)
	{
		if (obj == null)
			return false;
		if (ReferenceEquals(this, obj))
			return true;
		// Requires the exact runtime type, so an instance of a subclass never equals a
		// PlayerStampCount.
		if (obj.GetType() != typeof(PlayerStampCount))
			return false;
		var other = (PlayerStampCount)obj;
		return _id == other._id
			&& _playerId == other._playerId
			&& _unchargedStampCount == other._unchargedStampCount
			&& _stampCounts == other._stampCounts
			&& _lastReceivedRewardStampCounts == other._lastReceivedRewardStampCounts
			&& _lastStampDatetime == other._lastStampDatetime
			&& _created == other._created
			&& _modified == other._modified;
	}

	public override int GetHashCode()
	{
		// XORs the same fields that Equals compares, so equal instances hash equally; a null
		// nullable field contributes 0.
		return _id.GetHashCode() ^
			_playerId.GetHashCode() ^
			_unchargedStampCount.GetHashCode() ^
			_stampCounts.GetHashCode() ^
			_lastReceivedRewardStampCounts.GetHashCode() ^
			_lastStampDatetime.GetHashCode() ^
			_created.GetHashCode() ^
			_modified.GetHashCode();
	}

	public override string ToString()
	{
		return string.Format("[PlayerStampCount:  _id={0}, _playerId={1}, _unchargedStampCount={2}, _stampCounts={3}, _lastReceivedRewardStampCounts={4}, _lastStampDatetime={5}, _created={6}, _modified={7}]", _id, _playerId, _unchargedStampCount, _stampCounts, _lastReceivedRewardStampCounts, _lastStampDatetime, _created, _modified);
	}
	#endregion

	/// <summary>
	/// スタンプを累計に加算する
	/// </summary>
	/// <param name="count">追加枚数</param>
	public void AddStampCount(int count)
	{
		// Changes only the running total and leaves LastStampDatetime untouched; a negative count
		// lowers the total.
		this.StampCounts += count;
	}

	/// <summary>
	/// 未チャージのスタンプを追加する
	/// </summary>
	/// <param name="count">追加枚数</param>
	public void AddUnchargedStampCount(int count)
	{
		this.UnchargedStampCount += count;
		// Runs even when count is 0; the counter setter then raises nothing, but the timestamp
		// still moves to the current Japan time.
		this.LastStampDatetime = LSDateTime.JapanNow;
	}

	/// <summary>
	/// ガチャのスタンプ報酬を受け取る
	/// </summary>
	/// <param name="stampReward">ガチャのスタンプ報酬</param>
	public bool ReceiveStampItem(StampReward stampReward)
	{
		IReceivableReward reward = stampReward.Reward;
		// A missing reward returns false before anything is granted or logged.
		if (reward == null)
		{
			UnityEngine.Debug.LogWarning("no rewards?");
			return false;
		}

		// The reward is granted before any logging, so a later logging failure cannot undo the
		// grant.
		reward.Receive(this.Context);
		switch (reward.RewardType)
		{
			// Only Marble rewards produce a payment log, carrying the reward quantity; every other
			// type skips the switch.
			case LSReceivableRewardType.Marble:
			{
				APISingletonModel<LogCashPaymentAPI>.Instance.AddMarbleLog(10001, reward.Quantity, null, PaymentPlaceCode.GACHA_STAMP, null);
				break;
			}
		}

		// A failure of the action log is reported and swallowed, so the threshold update below
		// still runs and true is returned.
		try
		{
			APISingletonModel<LogActionAPI>.Instance.LogReceivedGachaStampReward(stampReward.Id);
		}
		catch (Exception e)
		{
			UnityEngine.Debug.LogException(e);
		}

		// The received reward counts as last when no entry in Context.StampRewards has a higher
		// StampCounts; equal values do not count as higher.
		bool isLast = true;
		foreach (StampReward current in this.Context.StampRewards)
		{
			if (stampReward.StampCounts < current.StampCounts)
			{
				isLast = false;
				break;
			}
		}

		// With thresholds 5, 10 and 15, receiving 10 stores 10, while receiving 15 finds nothing
		// higher and stores 0.
		if (isLast)
		{
			this.LastReceivedRewardStampCounts = 0;
		}
		else
		{
			this.LastReceivedRewardStampCounts = stampReward.StampCounts;
		}

		return true;
	}

	/// <summary>
	/// These accessors assign the backing fields directly, so values written through them raise no
	/// PropertyChanged events.
	/// </summary>
	private class MappedFieldAccessorProvider : TallaZa.Data.SQLite.IMappedFieldAccessorProvider
	{
		public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name)
			{
				case "_id":
					return obj => ((PlayerStampCount)obj)._id;
				case "_playerId":
					return obj => ((PlayerStampCount)obj)._playerId;
				case "_unchargedStampCount":
					return obj => ((PlayerStampCount)obj)._unchargedStampCount;
				case "_stampCounts":
					return obj => ((PlayerStampCount)obj)._stampCounts;
				case "_lastReceivedRewardStampCounts":
					return obj => ((PlayerStampCount)obj)._lastReceivedRewardStampCounts;
				case "_lastStampDatetime":
					return obj => ((PlayerStampCount)obj)._lastStampDatetime;
				case "_created":
					return obj => ((PlayerStampCount)obj)._created;
				case "_modified":
					return obj => ((PlayerStampCount)obj)._modified;
				default:
					// Any name without a case throws, so a new column field needs a case here and
					// in GetSetFunc.
					throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
			}
		}

		public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name)
			{
				case "_id":
					// Values arrive as object and are unboxed to the exact field type before being
					// stored.
					return (obj, val) => ((PlayerStampCount)obj)._id = (int)val;
				case "_playerId":
					return (obj, val) => ((PlayerStampCount)obj)._playerId = (int)val;
				case "_unchargedStampCount":
					return (obj, val) => ((PlayerStampCount)obj)._unchargedStampCount = (int)val;
				case "_stampCounts":
					return (obj, val) => ((PlayerStampCount)obj)._stampCounts = (int)val;
				case "_lastReceivedRewardStampCounts":
					return (obj, val) => ((PlayerStampCount)obj)._lastReceivedRewardStampCounts = (int)val;
				case "_lastStampDatetime":
					return (obj, val) => ((PlayerStampCount)obj)._lastStampDatetime = (DateTime)val;
				case "_created":
					return (obj, val) => ((PlayerStampCount)obj)._created = (DateTime?)val;
				case "_modified":
					return (obj, val) => ((PlayerStampCount)obj)._modified = (DateTime?)val;
				default:
					throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
			}
		}
	}
}
