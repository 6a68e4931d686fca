using System.Linq;

#pragma warning disable 1591

/// <summary>
/// There is no description for this table in the database.
/// </summary>
[global::TallaZa.Data.TableAttribute("rewards", OptIn=true, CheckCollationAttribute=false, CheckPrimaryKeyAttribute=true, CheckAutoIncrementAttribute=false, CheckIndexedAttribute=false, CheckNotNullAttribute=false, CheckMaxStringLengthAttribute=false, MappedFieldAccessorProviderType = typeof(global::Reward.MappedFieldAccessorProvider))]
public class Reward : global::TallaZa.Data.IEntity, global::TallaZa.Data.IIdAssignableEntity, global::TallaZa.Data.IHasContext<global::TallaZa.Data.GameContext>
{
	#region Abstract properties

	/// <summary>
	/// Null until the store assigns a key; Id throws until then, so test IdAssigned before reading
	/// it on a new, unsaved row.
	/// </summary>
	[global::TallaZa.Data.SQLite.PrimaryKeyAttribute]
	[global::TallaZa.Data.ColumnAttribute("id")]
	protected int? _id = null;
	/// <summary>
	/// There is no description for this column in the database.
	/// </summary>
	[global::TallaZa.Data.ColumnAttribute("coin")]
	protected int? _coin = null;
	/// <summary>
	/// There is no description for this column in the database.
	/// </summary>
	[global::TallaZa.Data.ColumnAttribute("heart")]
	protected int? _heart = null;
	/// <summary>
	/// There is no description for this column in the database.
	/// </summary>
	[global::TallaZa.Data.ColumnAttribute("token")]
	protected int? _token = null;
	/// <summary>
	/// There is no description for this column in the database.
	/// </summary>
	[global::TallaZa.Data.ColumnAttribute("marble")]
	protected int? _marble = null;
	/// <summary>
	/// There is no description for this column in the database.
	/// </summary>
	[global::TallaZa.Data.ColumnAttribute("melody")]
	protected int? _melody = null;
	/// <summary>
	/// There is no description for this column in the database.
	/// </summary>
	[global::TallaZa.Data.ColumnAttribute("experience")]
	protected int? _experience = null;
	/// <summary>
	/// There is no description for this column in the database.
	/// </summary>
	[global::TallaZa.Data.ColumnAttribute("deleted")]
	protected int _deleted = default(int);
	/// <summary>
	/// There is no description for this column in the database.
	/// </summary>
	[global::TallaZa.Data.ColumnAttribute("created")]
	protected global::System.DateTime _created = default(global::System.DateTime);
	/// <summary>
	/// There is no description for this column in the database.
	/// </summary>
	[global::TallaZa.Data.ColumnAttribute("modified")]
	protected global::System.DateTime _modified = default(global::System.DateTime);

	#endregion

	#region Public R-Only Properties

	public bool HasRewardCoin {
		get {
			// A null column and a zero or negative amount both count as no coin reward; only a
			// positive value gives true.
			return (this.Coin != null) && (this.Coin.Value > 0);
		}
	}

	public bool HasRewardHeart {
		get {
			return (this.Heart != null) && (this.Heart.Value > 0);
		}
	}

	public bool HasRewardToken {
		get {
			return (this.Token != null) && (this.Token.Value > 0);
		}
	}

	public bool HasRewardMarble {
		get {
			return (this.Marble != null) && (this.Marble.Value > 0);
		}
	}

	public bool HasRewardMelody {
		get {
			return (this.Melody != null) && (this.Melody.Value > 0);
		}
	}
	
	public bool HasRewardExperience {
		get {
			return (this.Experience != null) && (this.Experience.Value > 0);
		}
	}

	/// <summary>
	/// Covers the six currency and experience columns only; item rewards live in a separate table
	/// and are reported by HasRewardItems.
	/// </summary>
	public bool HasRewardsWithoutItems {
		get {
			return this.HasRewardCoin || this.HasRewardHeart || this.HasRewardToken || this.HasRewardMarble || this.HasRewardMelody || this.HasRewardExperience;
		}
	}

	public bool HasRewardItems {
		get {
			// Any() is checked before Sum() so an empty set returns false straight away. Items
			// whose quantities total zero also give false, e.g. two rows with quantities 0 and 0.
			return (this.RewardItems != null) && this.RewardItems.Any<RewardItem> () && (this.RewardItems.Select<RewardItem,int>(i => i.Quantity)
			        .Sum() > 0);
		}
	}

	/// <summary>
	/// Queried again on every read through Context, so HasRewardItems runs the lookup up to twice.
	/// Needs Context set and Id assigned, or it fails.
	/// </summary>
	public System.Collections.Generic.IEnumerable<RewardItem> RewardItems {
		get {
			return this.Context.RewardItems.FindAllByRewardId(this.Id);
		}
	}
	#endregion

	#region IEntity properties

	/// <summary>
	/// Set by the data layer; every lookup property dereferences it without a null check.
	/// </summary>
	public global::TallaZa.Data.GameContext Context { get; set; }

	#endregion

	#region Columns

	/// <summary>
	/// There is no description for this column in the database.
	/// </summary>
	public virtual int Id {
		// Throws rather than returning a default so an unsaved row is never mistaken for a real
		// key such as 0.
		get {
			if (!this._id.HasValue) {
				throw new global::System.InvalidOperationException("Id not yet assigned.");
			}
			
			return this._id.Value;
		}
		set {
			this._id = value;
		}
	}

	/// <summary>
	/// There is no description for this column in the database. Returns true when the Id property can be accessed without throwing an exception.
	/// </summary>
	public bool IdAssigned {
		get {
			return this._id.HasValue;
		}
	}

	/// <summary>
	/// There is no description for this column in the database.
	/// </summary>
	public int? Coin {
		get {
			return this._coin;
		}
		set {
			this._coin = value;
		}
	}

	/// <summary>
	/// There is no description for this column in the database.
	/// </summary>
	public int? Heart {
		get {
			return this._heart;
		}
		set {
			this._heart = value;
		}
	}

	/// <summary>
	/// There is no description for this column in the database.
	/// </summary>
	public int? Token {
		get {
			return this._token;
		}
		set {
			this._token = value;
		}
	}

	/// <summary>
	/// There is no description for this column in the database.
	/// </summary>
	public int? Marble {
		get {
			return this._marble;
		}
		set {
			this._marble = value;
		}
	}

	/// <summary>
	/// There is no description for this column in the database.
	/// </summary>
	public int? Melody {
		get {
			return this._melody;
		}
		set {
			this._melody = value;
		}
	}

	/// <summary>
	/// There is no description for this column in the database.
	/// </summary>
	public int? Experience {
		get {
			return this._experience;
		}
		set {
			this._experience = value;
		}
	}

	/// <summary>
	/// There is no description for this column in the database.
	/// </summary>
	public int Deleted {
		get {
			return this._deleted;
		}
		set {
			this._deleted = value;
		}
	}

	/// <summary>
	/// There is no description for this column in the database.
	/// </summary>
	public global::System.DateTime Created {
		get {
			return this._created;
		}
		set {
			this._created = value;
		}
	}

	/// <summary>
	/// There is no description for this column in the database.
	/// </summary>
	public global::System.DateTime Modified {
		get {
			return this._modified;
		}
		set {
			this._modified = value;
		}
	}

	#endregion

	#region Object overrides

	/// <summary>
	/// Overriden to compare objects by value.
	/// </summary>
	public override bool Equals (object obj)
	{
		if (obj == null) return false;
		if (object.ReferenceEquals (this, obj)) return true;
		if (obj.GetType () != typeof (global::Reward)) return false;
		var other = (global::Reward) obj;
		// Compares every column, not just the key, so two loads of the same row differ once any
		// field, including Modified, is changed. Objects of a subclass never compare equal because
		// the exact type is checked.
		return object.Equals(this._id, other._id) && object.Equals(this._coin, other._coin) && object.Equals(this._heart, other._heart) && object.Equals(this._token, other._token) && object.Equals(this._marble, other._marble) && object.Equals(this._melody, other._melody) && object.Equals(this._experience, other._experience) && object.Equals(this._deleted, other._deleted) && object.Equals(this._created, other._created) && object.Equals(this._modified, other._modified);
	}

	/// <summary>
	/// Overriden to generate a hash code for this object.
	/// </summary>
	public override int GetHashCode ()
	{
		// XOR of all fields; equal objects give equal hashes, which matches Equals. Changing any
		// field changes the hash, so do not mutate an instance while it is held in a hashed
		// collection.
		return this._id.GetHashCode() ^ this._coin.GetHashCode() ^ this._heart.GetHashCode() ^ this._token.GetHashCode() ^ this._marble.GetHashCode() ^ this._melody.GetHashCode() ^ this._experience.GetHashCode() ^ this._deleted.GetHashCode() ^ this._created.GetHashCode() ^ this._modified.GetHashCode();
	}

	/// <summary>
	/// Overriden to show all fields in the object.
	/// </summary>
	public override string ToString ()
	{
		return string.Format ("[Reward:  _id={0}, _coin={1}, _heart={2}, _token={3}, _marble={4}, _melody={5}, _experience={6}, _deleted={7}, _created={8}, _modified={9}]", this._id, this._coin, this._heart, this._token, this._marble, this._melody, this._experience, this._deleted, this._created, this._modified);
	}

	#endregion

	#region Mapped Field Accessor Provider

	private class MappedFieldAccessorProvider : global::TallaZa.Data.SQLite.IMappedFieldAccessorProvider
	{
		public global::System.Func<object, object> GetGetFunc(global::TallaZa.Data.PropertyOrFieldInfo propOrFieldInfo)
		{
			// Cases are the private field names, not the column names; renaming a field without
			// updating this switch makes mapping throw NotSupportedException.
			switch (propOrFieldInfo.Name) {
				case "_id":
					return obj => ((global::Reward) obj )._id;					case "_coin":
					return obj => ((global::Reward) obj )._coin;					case "_heart":
					return obj => ((global::Reward) obj )._heart;					case "_token":
					return obj => ((global::Reward) obj )._token;					case "_marble":
					return obj => ((global::Reward) obj )._marble;					case "_melody":
					return obj => ((global::Reward) obj )._melody;					case "_experience":
					return obj => ((global::Reward) obj )._experience;					case "_deleted":
					return obj => ((global::Reward) obj )._deleted;					case "_created":
					return obj => ((global::Reward) obj )._created;					case "_modified":
					return obj => ((global::Reward) obj )._modified;				}
			throw new global::System.NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}
		
		public global::System.Action<object, object> GetSetFunc(global::TallaZa.Data.PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name) {
				case "_id":
					// Casts to int, not int?, so a null key value from the store fails here with
					// an exception rather than leaving the row unassigned.
					return (obj, val) => ((global::Reward) obj )._id = (int) val;					case "_coin":
					return (obj, val) => ((global::Reward) obj )._coin = (int?) val;					case "_heart":
					return (obj, val) => ((global::Reward) obj )._heart = (int?) val;					case "_token":
					return (obj, val) => ((global::Reward) obj )._token = (int?) val;					case "_marble":
					return (obj, val) => ((global::Reward) obj )._marble = (int?) val;					case "_melody":
					return (obj, val) => ((global::Reward) obj )._melody = (int?) val;					case "_experience":
					return (obj, val) => ((global::Reward) obj )._experience = (int?) val;					case "_deleted":
					return (obj, val) => ((global::Reward) obj )._deleted = (int) val;					case "_created":
					return (obj, val) => ((global::Reward) obj )._created = (global::System.DateTime) val;					case "_modified":
					return (obj, val) => ((global::Reward) obj )._modified = (global::System.DateTime) val;				}
			throw new global::System.NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}
	}

	#endregion // Mapped Field Accessor Provider
}
#pragma warning restore 1591
