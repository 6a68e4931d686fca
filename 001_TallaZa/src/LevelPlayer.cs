/*
 * Maps one row of level_players to an object describing a player level: experience needed for the
 * next level, resident and festa-heart limits, and optional coin, marble and heart rewards.
 * GiveRewardTo applies those rewards by handing each one that is present to a Player. The nested
 * provider gives the data layer a read delegate and a write delegate per field name. Equals,
 * GetHashCode and ToString cover the same eleven fields, so any new column has to be added in all
 * five places.
 */
using System;

using TallaZa.Data;
using TallaZa.Data.SQLite;

[Table("level_players", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(LevelPlayer.MappedFieldAccessorProvider))]
public class LevelPlayer : IEntity, IIdAssignableEntity, IHasContext<GameContext>
{
	/// <summary>
	/// Nullable so that an unsaved row has no id. The Id getter throws while this is null.
	/// </summary>
	[PrimaryKey]
	[Column("id")]
	protected int? _id;
	
	[Column("level")]
	protected int _level;
	
	[Column("experience_or_fill_count")]
	protected int _experienceOrFillCount;
	
	[Column("max_residents")]
	protected int? _maxResidents;
	
	[Column("required_hearts_for_festa")]
	protected int? _requiredHeartsForFesta;
	
	[Column("deleted")]
	protected int _deleted;
	
	/// <summary>
	/// Coin and marble rewards are held as ProtectedInteger rather than int; null means this level
	/// grants none of that currency.
	/// </summary>
	[Column("rewards_coin")]
	protected ProtectedInteger? _rewardsCoin;
	
	[Column("rewards_marble")]
	protected ProtectedInteger? _rewardsMarble;
	
	[Column("rewards_heart")]
	protected int? _rewardsHeart;
	
	[Column("created")]
	protected DateTime _created;
	
	[Column("modified")]
	protected DateTime _modified;
	
	public LevelPlayer()
	{
	}

	/// <summary>
	/// プレイヤーに営業レベル報酬を与える
	/// </summary>
	public void GiveRewardTo(Player player)
	{
		// Each reward is checked on its own, so a level can grant any mix of the three. When all
		// three are null, player is never dereferenced and the call does nothing.
		if (RewardsCoin != null) {
			// The coin grant carries a reason built from the level, so Level 5 gives "LEVEL_UP_5".
			player.AddCoin(RewardsCoin.Value, "LEVEL_UP_" + Level);
		}
		if (RewardsMarble != null) {
			// Marbles are tagged through the named paymentPlaceCode argument with the fixed
			// LEVEL_UP code, not with a level-specific string as coins are.
			player.AddMarble(RewardsMarble.Value, paymentPlaceCode: PaymentPlaceCode.LEVEL_UP);
		}
		if (RewardsHeart != null) {
			// Hearts are added with no reason or place code; this is the last of the three grants.
			player.AddHeart(RewardsHeart.Value);
		}
	}
	
	/// <summary>
	/// Get/Set context
	/// </summary>
	public GameContext Context { get; set; }

	/// <summary>
	/// Gets or sets the id (the primary key of this entity).
	/// </summary>
	public virtual int Id
	{
		get
		{
			// Reading Id before it is assigned throws InvalidOperationException; IdAssigned tells
			// whether it is safe to read.
			if (_id == null)
				throw new InvalidOperationException("Id not yet assigned.");
			return _id.Value;
		}
		set
		{
			_id = value;
		}
	}
	
	/// <summary>
	/// Gets whether the Id property has been assigned yet.
	/// </summary>
	public bool IdAssigned { get { return _id != null; } }

	
	/// <summary>
	/// レベル数
	/// </summary>
	public int Level
	{
		get { return _level;  }
		set { _level = value; }
	}
	
	/// <summary>
	/// 次レベルアップ経験値
	/// </summary>
	public int ExperienceOrFillCount
	{
		get { return _experienceOrFillCount;  }
		set { _experienceOrFillCount = value; }
	}
	
	/// <summary>
	/// 住人所持上限数
	/// </summary>
	public int? MaxResidents
	{
		get { return _maxResidents;  }
		set { _maxResidents = value; }
	}
	
	/// <summary>
	/// 祭り実行ハート数
	/// </summary>
	public int? RequiredHeartsForFesta
	{
		get { return _requiredHeartsForFesta;  }
		set { _requiredHeartsForFesta = value; }
	}
	
	/// <summary>
	/// 削除フラグ
	/// </summary>
	public int Deleted
	{
		get { return _deleted;  }
		set { _deleted = value; }
	}
	
	/// <summary>
	/// 報酬コイン数
	/// </summary>
	public ProtectedInteger? RewardsCoin
	{
		get { return _rewardsCoin;  }
		set { _rewardsCoin = value; }
	}
	
	/// <summary>
	/// 報酬スターアイテム数
	/// </summary>
	public ProtectedInteger? RewardsMarble
	{
		get { return _rewardsMarble;  }
		set { _rewardsMarble = value; }
	}
	
	/// <summary>
	/// 報酬ハート数
	/// </summary>
	public int? RewardsHeart
	{
		get { return _rewardsHeart;  }
		set { _rewardsHeart = value; }
	}
	
	/// <summary>
	/// 登録日時
	/// </summary>
	public DateTime Created
	{
		get { return _created;  }
		set { _created = value; }
	}
	
	/// <summary>
	/// 更新日時
	/// </summary>
	public DateTime Modified
	{
		get { return _modified;  }
		set { _modified = value; }
	}
	
	public override bool Equals(object obj)
	{
		if (obj == null) { return false; }
		if (ReferenceEquals(this, obj)) { return true; }
		// An exact type check, so subclasses never compare equal to a LevelPlayer.
		if (obj.GetType() != typeof(LevelPlayer)) { return false; }
		LevelPlayer target = (LevelPlayer)obj;
		// The two ProtectedInteger? fields use ProtectedInteger's own == operator, lifted for
		// nullables, so two null rewards are equal and null differs from any value.
		return (_id == target._id &&
			_level == target._level &&
			_experienceOrFillCount == target._experienceOrFillCount &&
			_maxResidents == target._maxResidents &&
			_requiredHeartsForFesta == target._requiredHeartsForFesta &&
			_deleted == target._deleted &&
			_rewardsCoin == target._rewardsCoin &&
			_rewardsMarble == target._rewardsMarble &&
			_rewardsHeart == target._rewardsHeart &&
			_created == target._created &&
			_modified == target._modified);
	}
	
	public override int GetHashCode()
	{
		// XOR of every field hash, with nulls hashing to 0, keeps equal objects' hashes equal.
		// Changing any field changes the hash, so a stored key must not be mutated.
		return _id.GetHashCode() ^
			_level.GetHashCode() ^
			_experienceOrFillCount.GetHashCode() ^
			_maxResidents.GetHashCode() ^
			_requiredHeartsForFesta.GetHashCode() ^
			_deleted.GetHashCode() ^
			_rewardsCoin.GetHashCode() ^
			_rewardsMarble.GetHashCode() ^
			_rewardsHeart.GetHashCode() ^
			_created.GetHashCode() ^
			_modified.GetHashCode();
	}
	
	public override string ToString()
	{
		return string.Format("[LevelPlayer:  _id={0}, _level={1}, _experienceOrFillCount={2}, _maxResidents={3}, _requiredHeartsForFesta={4}, _deleted={5}, _rewardsCoin={6}, _rewardsMarble={7}, _rewardsHeart={8}, _created={9}, _modified={10}]", _id, _level, _experienceOrFillCount, _maxResidents, _requiredHeartsForFesta, _deleted, _rewardsCoin, _rewardsMarble, _rewardsHeart, _created, _modified);
	}
	
	private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
	{
		/// <summary>
		/// Each getter casts to LevelPlayer, so passing another type throws InvalidCastException.
		/// Names must match the field names, and any other name throws NotSupportedException.
		/// </summary>
		public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name)
			{
				case "_id":
					return obj => ((LevelPlayer)obj)._id;
				case "_level":
					return obj => ((LevelPlayer)obj)._level;
				case "_experienceOrFillCount":
					return obj => ((LevelPlayer)obj)._experienceOrFillCount;
				case "_maxResidents":
					return obj => ((LevelPlayer)obj)._maxResidents;
				case "_requiredHeartsForFesta":
					return obj => ((LevelPlayer)obj)._requiredHeartsForFesta;
				case "_deleted":
					return obj => ((LevelPlayer)obj)._deleted;
				case "_rewardsCoin":
					return obj => ((LevelPlayer)obj)._rewardsCoin;
				case "_rewardsMarble":
					return obj => ((LevelPlayer)obj)._rewardsMarble;
				case "_rewardsHeart":
					return obj => ((LevelPlayer)obj)._rewardsHeart;
				case "_created":
					return obj => ((LevelPlayer)obj)._created;
				case "_modified":
					return obj => ((LevelPlayer)obj)._modified;
				default:
					throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
			}
		}
		
		public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name)
			{
				case "_id":
					return (obj, val) => ((LevelPlayer)obj)._id = (int)val;
				case "_level":
					return (obj, val) => ((LevelPlayer)obj)._level = (int)val;
				case "_experienceOrFillCount":
					return (obj, val) => ((LevelPlayer)obj)._experienceOrFillCount = (int)val;
				case "_maxResidents":
					return (obj, val) => ((LevelPlayer)obj)._maxResidents = (int?)val;
				case "_requiredHeartsForFesta":
					return (obj, val) => ((LevelPlayer)obj)._requiredHeartsForFesta = (int?)val;
				case "_deleted":
					return (obj, val) => ((LevelPlayer)obj)._deleted = (int)val;
				case "_rewardsCoin":
					// Unboxing to ProtectedInteger? means the value passed in must be a boxed
					// ProtectedInteger or null. A boxed int here throws InvalidCastException.
					return (obj, val) => ((LevelPlayer)obj)._rewardsCoin = (ProtectedInteger?)val;
				case "_rewardsMarble":
					return (obj, val) => ((LevelPlayer)obj)._rewardsMarble = (ProtectedInteger?)val;
				case "_rewardsHeart":
					// Hearts are a plain int? column, unlike the coin and marble rewards, so a
					// boxed int or null is expected.
					return (obj, val) => ((LevelPlayer)obj)._rewardsHeart = (int?)val;
				case "_created":
					return (obj, val) => ((LevelPlayer)obj)._created = (DateTime)val;
				case "_modified":
					return (obj, val) => ((LevelPlayer)obj)._modified = (DateTime)val;
				default:
					throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);				
			}
		}
	}
}
