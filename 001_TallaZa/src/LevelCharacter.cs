/*
 * Maps one row of the level_characters table to an object holding a level number, a per-level
 * count, an optional budget and movable range, a deleted flag and two timestamps. The Table
 * attribute names the nested provider type, which gives the data layer, for each mapped field
 * name, a delegate that reads or writes that field on a LevelCharacter instance. Equals,
 * GetHashCode and ToString all cover the same eight fields. A new column therefore has to be added
 * to each of them and to both switch statements in the provider.
 */
using System;

using TallaZa.Data;
using TallaZa.Data.SQLite;

[Table("level_characters", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(LevelCharacter.MappedFieldAccessorProvider))]
public class LevelCharacter : IEntity, IIdAssignableEntity, IHasContext<GameContext>
{
	/// <summary>
	/// Nullable so that an entity with no id yet can exist. Id throws until this is set, and
	/// IdAssigned reports which state holds.
	/// </summary>
	[PrimaryKey]
	[Column("id")]
	protected int? _id;
	
	[Column("level")]
	protected int _level;
	
	[Column("experience_or_fill_count")]
	protected int _experienceOrFillCount;
	
	[Column("budget")]
	protected int? _budget;
	
	[Column("movable_range")]
	protected int? _movableRange;
	
	[Column("deleted")]
	protected int _deleted;
	
	[Column("created")]
	protected DateTime _created;
	
	[Column("modified")]
	protected DateTime _modified;
	
	public LevelCharacter()
	{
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
			// Reading Id on a new entity throws InvalidOperationException, so callers that may
			// hold an unsaved instance should check IdAssigned first.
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
	/// <para>キャラクターなら: 次のレベルアップの為に必要な経験値量</para>
	/// <para>ムービーキャラクターなら: レベル別壁補充回数</para>
	/// </summary>
	public int ExperienceOrFillCount
	{
		get { return _experienceOrFillCount;  }
		set { _experienceOrFillCount = value; }
	}
	
	/// <summary>
	/// 予算
	/// </summary>
	public int? Budget
	{
		get { return _budget;  }
		set { _budget = value; }
	}
	
	/// <summary>
	/// 移動可能範囲
	/// </summary>
	public int? MovableRange
	{
		get { return _movableRange;  }
		set { _movableRange = value; }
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
		// Requires an exact type match, so an instance of a subclass never equals a
		// LevelCharacter, even with identical field values.
		if (obj.GetType() != typeof(LevelCharacter)) { return false; }
		LevelCharacter target = (LevelCharacter)obj;
		// The nullable fields compare with lifted ==, so two null budgets count as equal, while
		// null never equals 0.
		return (_id == target._id &&
			_level == target._level &&
			_experienceOrFillCount == target._experienceOrFillCount &&
			_budget == target._budget &&
			_movableRange == target._movableRange &&
			_deleted == target._deleted &&
			_created == target._created &&
			_modified == target._modified);
	}
	
	public override int GetHashCode()
	{
		// XOR of all field hashes; a null nullable hashes to 0, so objects that Equals treats as
		// equal always hash the same. The hash follows every field, so an instance must not be
		// changed while it is a key in a dictionary or set.
		return _id.GetHashCode() ^
			_level.GetHashCode() ^
			_experienceOrFillCount.GetHashCode() ^
			_budget.GetHashCode() ^
			_movableRange.GetHashCode() ^
			_deleted.GetHashCode() ^
			_created.GetHashCode() ^
			_modified.GetHashCode();
	}
	
	public override string ToString()
	{
		return string.Format("[LevelCharacter:  _id={0}, _level={1}, _experienceOrFillCount={2}, _budget={3}, _movableRange={4}, _deleted={5}, _created={6}, _modified={7}]", _id, _level, _experienceOrFillCount, _budget, _movableRange, _deleted, _created, _modified);
	}
	
	/// <summary>
	/// The case labels are the field names as written in this class (for example "_budget"), not
	/// the column names such as "budget", because both switches key on propOrFieldInfo.Name.
	/// </summary>
	private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
	{
		/// <summary>
		/// Each returned lambda casts its argument to LevelCharacter, so passing another type
		/// throws InvalidCastException. An unlisted name throws NotSupportedException instead of
		/// returning null.
		/// </summary>
		public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name)
			{
				case "_id":
					return obj => ((LevelCharacter)obj)._id;
				case "_level":
					return obj => ((LevelCharacter)obj)._level;
				case "_experienceOrFillCount":
					return obj => ((LevelCharacter)obj)._experienceOrFillCount;
				case "_budget":
					return obj => ((LevelCharacter)obj)._budget;
				case "_movableRange":
					return obj => ((LevelCharacter)obj)._movableRange;
				case "_deleted":
					return obj => ((LevelCharacter)obj)._deleted;
				case "_created":
					return obj => ((LevelCharacter)obj)._created;
				case "_modified":
					return obj => ((LevelCharacter)obj)._modified;
				default:
					throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
			}
		}
		
		public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name)
			{
				case "_id":
					return (obj, val) => ((LevelCharacter)obj)._id = (int)val;
				case "_level":
					return (obj, val) => ((LevelCharacter)obj)._level = (int)val;
				case "_experienceOrFillCount":
					return (obj, val) => ((LevelCharacter)obj)._experienceOrFillCount = (int)val;
				case "_budget":
					// Nullable columns unbox to int?, so a null value is stored as null and the
					// property then reports no budget.
					return (obj, val) => ((LevelCharacter)obj)._budget = (int?)val;
				case "_movableRange":
					return (obj, val) => ((LevelCharacter)obj)._movableRange = (int?)val;
				case "_deleted":
					return (obj, val) => ((LevelCharacter)obj)._deleted = (int)val;
				case "_created":
					return (obj, val) => ((LevelCharacter)obj)._created = (DateTime)val;
				case "_modified":
					return (obj, val) => ((LevelCharacter)obj)._modified = (DateTime)val;
				default:
					throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);				
			}
		}
	}
}
