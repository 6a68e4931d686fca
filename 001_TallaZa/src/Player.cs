/*
 * Persisted player row holding level, experience, coins, hearts, melody, a cached marble balance,
 * and invitation and profile fields. Every property setter raises PropertyChanged only when the
 * value actually differs, and the Add and Remove methods also raise a narrower event
 * (OnCoinChanged, OnHeartChanged, OnMarbleChanged, OnLevelUp) and log through the StreetContext.
 * Level data comes from Context.LevelPlayers, so the level and melody methods need Context set.
 * Adding marble only sends an LSMarbleAction request; the local balance changes only through
 * SetMarble, which UpdateMarbleBalance calls after a successful query.
 */
using System;
using System.ComponentModel;
using TallaZa.Data;
using TallaZa.Data.SQLite;

#pragma warning disable 1591

/// <summary>
/// プレイヤーのプロフィールと所持量（コイン・マーブル・ハート・メロディ・経験値）。
/// マーブルの正はHSPのコインサーバー側にあり、ここには最後に問い合わせた残高を持つ。
/// </summary>
[Table("players", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(Player.MappedFieldAccessorProvider))]
public class Player : INotifyPropertyChanged, IEntity, IIdAssignableEntity, IHasContext<StreetContext>
{
	/// <summary>レビューで受け取るマーブル数（マスターに値が無いためここで持つ）</summary>
	public const int REVIEW_REWARD_MARBLE = 10;

	[PrimaryKey]
	[Column("id")]
	protected int? _id;
	/// <summary>
	/// _level starts at 1, so a new player begins at level one; the int literal becomes a
	/// ProtectedInteger through an implicit conversion.
	/// </summary>
	[Column("level")]
	protected ProtectedInteger _level = 1;
	[Column("experience")]
	protected int _experience;
	[Column("free_coin")]
	protected ProtectedInteger _freeCoin;
	[Column("pay_coin")]
	protected ProtectedInteger _payCoin;
	[Column("heart")]
	protected ProtectedInteger _heart;
	[Column("melody")]
	protected int _melody;
	[Column("marble")]
	protected ProtectedInteger _marble;
	[Column("help_count")]
	protected int _helpCount;
	[Column("visit_count")]
	protected int _visitCount;
	/// <summary>
	/// The name and language code start as empty strings rather than null.
	/// </summary>
	[Column("user_name")]
	protected string _userName = string.Empty;
	[Column("initial_launch_datetime")]
	protected DateTime? _initialLaunchDatetime;
	[Column("install_key")]
	protected string _installKey;
	[Column("device_type")]
	protected int _deviceType;
	[Column("os_version")]
	protected string _osVersion;
	[Column("total_sent_invitation")]
	protected int _totalSentInvitation;
	[Column("number_of_invitation")]
	protected int _numberOfInvitation;
	[Column("number_of_invitation_success_count")]
	protected int _numberOfInvitationSuccessCount;
	/// <summary>
	/// This column is nullable; IsOneTimeMarblePurchased reads a null as 0.
	/// </summary>
	[Column("is_purchased_marble")]
	protected int? _isPurchasedMarble;
	[Column("hsp_member_no")]
	protected string _hspMemberNo = "1";
	[Column("deleted")]
	protected int _deleted;
	[Column("created")]
	protected DateTime _created;
	[Column("modified")]
	protected DateTime _modified;
	[Column("is_marble_once_purchased")]
	protected int _isMarbleOncePurchased;
	[Column("language_code")]
	protected string _languageCode = string.Empty;
	[Column("region_code")]
	protected string _regionCode = "JP";
	[Column("received_review_reward")]
	protected int _receivedReviewReward;
	[Column("last_pet_returned_datetime")]
	protected DateTime? _lastPetReturnedDatetime;
	[Column("last_invitation_count_datetime")]
	protected DateTime? _lastInvitationCountDatetime;

	public event PropertyChangedEventHandler PropertyChanged;

	/// <summary>コイン（無償・有償どちらでも）が増減したとき</summary>
	public event Action OnCoinChanged;
	/// <summary>ハートが増減したとき</summary>
	public event Action OnHeartChanged;
	/// <summary>マーブル残高が更新されたとき</summary>
	public event Action<Player> OnMarbleChanged;
	/// <summary>レベルが上がったとき（上がったレベル毎に1回）</summary>
	public event Action<Player> OnLevelUp;

	public StreetContext Context { get; set; }

	public virtual int Id
	{
		get
		{
			if (this._id == null)
				throw new InvalidOperationException("Id not yet assigned.");
			return this._id.Value;
		}
		set { this._id = value; }
	}

	public bool IdAssigned
	{
		get { return this._id != null; }
	}

	//======================================
	// 経験値とレベル

	public ProtectedInteger Level
	{
		get { return this._level; }
		set
		{
			if (value != this._level) {
				this._level = value;
				OnPropertyChanged("Level");
			}
		}
	}

	/// <summary>現在のレベル内で貯めた経験値（レベルアップ毎に閾値分が引かれる）</summary>
	public int Experience
	{
		get { return this._experience; }
		set
		{
			if (value != this._experience) {
				this._experience = value;
				OnPropertyChanged("Experience");
			}
		}
	}

	/// <summary>現在のレベルのデータ</summary>
	public LevelPlayer NowLevelData
	{
		// Both level lookups dereference Context, so on a player with no StreetContext they throw
		// NullReferenceException.
		get { return this.Context.LevelPlayers.FindByLevel(this.Level); }
	}

	/// <summary>次のレベルのデータ。最大レベルならnull</summary>
	public LevelPlayer NextLevelData
	{
		// A null result here is what IsReachingToMaxLevel and CheckLevelUp treat as the top level.
		get { return this.Context.LevelPlayers.FindByLevel(this.Level + 1); }
	}

	/// <summary>次のレベルが無い</summary>
	public bool IsReachingToMaxLevel
	{
		get { return this.NextLevelData == null; }
	}

	/// <summary>
	/// 経験値を加えて、閾値を超えていればレベルを上げる。
	/// </summary>
	public void AddExperience(int experience)
	{
		// A maxed-out player keeps no experience, so the gauge stays full.
		if (this.IsReachingToMaxLevel)
			return;

		// Negative amounts are not rejected; they lower Experience, and CheckLevelUp then changes
		// nothing.
		this.Experience += experience;
		this.CheckLevelUp();
	}

	/// <summary>
	/// 経験値が次のレベルの閾値に届いている間、レベルを1つずつ上げる。
	/// 上がる毎にその閾値分の経験値を引き、レベル報酬を与え、活動を記録してOnLevelUpを呼ぶ。
	/// </summary>
	public void CheckLevelUp()
	{
		// Worked example: at level 3 with 80 experience, adding 150 gives 230; if level 4 needs
		// 100 and level 5 needs 200, the loop moves to level 4 with 130 left and stops because 130
		// is below 200. A threshold of 0 or less also stops the loop.
		for (var next = this.NextLevelData; next != null && next.ExperienceOrFillCount > 0 && this.Experience >= next.ExperienceOrFillCount; next = this.NextLevelData)
		{
			// Setting Level moves NextLevelData forward, so the next pass tests the following
			// threshold against the experience left over.
			this.Experience -= next.ExperienceOrFillCount;
			this.Level = next.Level;
			this.Modified = LSDateTime.JapanNow;

			// Rewards, the activity log and OnLevelUp run once per level gained, so jumping two
			// levels grants both rewards and raises the event twice.
			next.GiveRewardTo(this);
			if (this.Context.PlayerActivities != null)
				this.Context.PlayerActivities.LevelUp();

			var handler = this.OnLevelUp;
			if (handler != null)
				handler(this);
		}
	}

	//======================================
	// コイン

	public ProtectedInteger FreeCoin
	{
		get { return this._freeCoin; }
		set
		{
			if (value != this._freeCoin) {
				this._freeCoin = value;
				OnPropertyChanged("FreeCoin");
			}
		}
	}

	public ProtectedInteger PayCoin
	{
		get { return this._payCoin; }
		set
		{
			if (value != this._payCoin) {
				this._payCoin = value;
				OnPropertyChanged("PayCoin");
			}
		}
	}

	/// <summary>無償と有償の合計</summary>
	public int Coin
	{
		// Both parts are cast to int and summed; RemoveCoin checks amounts against this total.
		get { return (int)this.FreeCoin + (int)this.PayCoin; }
	}

	/// <summary>無償コインを加える</summary>
	public void AddCoin(ProtectedInteger amount, string tag)
	{
		// This overload counts the whole amount as free coin and none as paid.
		this.AddCoin((int)amount, 0, tag);
	}

	/// <summary>無償・有償のコインを加え、コイン履歴に残す</summary>
	public void AddCoin(int freeAmount, int paidAmount, string tag)
	{
		// Negative amounts throw rather than being treated as a removal; RemoveCoin is the way to
		// take coins away.
		if (freeAmount < 0 || paidAmount < 0)
			throw new ArgumentOutOfRangeException("amount", "coins to add must not be negative");

		this.FreeCoin = (int)this.FreeCoin + freeAmount;
		this.PayCoin = (int)this.PayCoin + paidAmount;

		// A player being created has no context yet, so nothing is logged then.
		if (this.Context != null && this.Context.PlayerCoinHistories != null)
			this.Context.PlayerCoinHistories.LogAddedCoin(freeAmount, paidAmount, tag);
		if (this.Context != null && this.Context.LogCoinFlowStatements != null)
			this.Context.LogCoinFlowStatements.LogAddedCoin(freeAmount, paidAmount);

		// OnCoinChanged fires after both balances and the logs are updated, so listeners see the
		// new totals.
		RaiseCoinChanged();
	}

	/// <summary>
	/// コインを使う。無償分から先に使い、足りない分を有償から引く。
	/// 足りなければ何もせずfalse。
	/// </summary>
	public bool RemoveCoin(int amount, string tag)
	{
		if (amount < 0)
			throw new ArgumentOutOfRangeException("amount", "coins to remove must not be negative");
		if (this.Coin < amount)
			return false;

		// Worked example: with 30 free and 50 paid, removing 45 takes 30 free and 15 paid, leaving
		// 0 and 35; removing 90 returns false and changes nothing.
		int fromFree = Math.Min((int)this.FreeCoin, amount);
		int fromPaid = amount - fromFree;
		this.FreeCoin = (int)this.FreeCoin - fromFree;
		this.PayCoin = (int)this.PayCoin - fromPaid;

		// The free and paid parts are logged separately, exactly as split above.
		if (this.Context != null && this.Context.PlayerCoinHistories != null)
			this.Context.PlayerCoinHistories.LogRemovedCoin(fromFree, fromPaid, tag);
		if (this.Context != null && this.Context.LogCoinFlowStatements != null)
			this.Context.LogCoinFlowStatements.LogRemovedCoin(fromFree, fromPaid);

		RaiseCoinChanged();
		return true;
	}

	private void RaiseCoinChanged()
	{
		var handler = this.OnCoinChanged;
		if (handler != null)
			handler();
	}

	//======================================
	// ハート・メロディ

	public ProtectedInteger Heart
	{
		get { return this._heart; }
		set
		{
			if (value != this._heart) {
				this._heart = value;
				OnPropertyChanged("Heart");
			}
		}
	}

	/// <summary>
	/// No range check is made: any int, even a negative one, is added as given and OnHeartChanged
	/// fires.
	/// </summary>
	public void AddHeart(int amount)
	{
		this.Heart = (int)this.Heart + amount;
		RaiseHeartChanged();
	}

	/// <summary>足りなければ何もせずfalse</summary>
	public bool RemoveHeart(int amount)
	{
		// Worked example: with 5 hearts, removing 7 returns false and leaves 5; removing 5 leaves
		// 0 and raises OnHeartChanged.
		if ((int)this.Heart < amount)
			return false;
		this.Heart = (int)this.Heart - amount;
		RaiseHeartChanged();
		return true;
	}

	private void RaiseHeartChanged()
	{
		var handler = this.OnHeartChanged;
		if (handler != null)
			handler();
	}

	/// <summary>お祭り（カーニバル）までに貯めるメロディ</summary>
	public int Melody
	{
		get { return this._melody; }
		set
		{
			if (value != this._melody) {
				this._melody = value;
				OnPropertyChanged("Melody");
			}
		}
	}

	/// <summary>メロディを加える。現在のレベルのお祭りに必要な数で止まる。</summary>
	public void AddMelody(int amount)
	{
		// Worked example: with 8 melody, adding 5 when the current level requires 10 gives 10, not
		// 13; a sum below zero is stored as 0.
		var melody = this.Melody + amount;
		var level = this.NowLevelData;
		// Without level data or a festa requirement there is no upper cap, only the floor at zero.
		if (level != null && level.RequiredHeartsForFesta.HasValue)
			melody = Math.Min(melody, level.RequiredHeartsForFesta.Value);
		this.Melody = Math.Max(melody, 0);
	}

	public void ResetMelody()
	{
		this.Melody = 0;
	}

	//======================================
	// マーブル

	/// <summary>最後に問い合わせたマーブル残高</summary>
	public ProtectedInteger Marble
	{
		get { return this._marble; }
	}

	/// <summary>マーブル残高を置き換える（HSP側の残高を反映する）</summary>
	public void SetMarble(int marble)
	{
		// PropertyChanged fires only on a real change, but OnMarbleChanged fires on every call, so
		// its listeners also hear an unchanged balance being confirmed.
		if (marble != (int)this._marble) {
			this._marble = marble;
			OnPropertyChanged("Marble");
		}

		var handler = this.OnMarbleChanged;
		if (handler != null)
			handler(this);
	}

	/// <summary>
	/// マーブルの上限（int）を超えずに加えられるか
	/// </summary>
	public bool CanAddMarble(int amount)
	{
		// Widening to long keeps the check itself from overflowing: with 2147483600 marbles,
		// adding 100 gives 2147483700 as a long, which exceeds int.MaxValue, so false. Any
		// negative amount is false.
		return amount >= 0 && (long)(int)this.Marble + amount <= int.MaxValue;
	}

	/// <summary>
	/// マーブルを付与する。付与はHSPのコインサーバーに送り、成功すると残高が更新される。
	/// </summary>
	public void AddMarble(int amount, PaymentPlaceCode paymentPlaceCode)
	{
		// Reads Context.GameContext, so Context must be set; the request goes out with no target
		// id and no result callback.
		this.AddMarble(new LSMarbleAddAction(this.Context.GameContext, amount), paymentPlaceCode, null);
	}

	/// <summary>
	/// 用意されたマーブル付与アクションを送る。
	/// </summary>
	public void AddMarble(LSMarbleAction executor, PaymentPlaceCode paymentPlaceCode, int? targetId, Action<LSMarbleActionResult> callback = null)
	{
		if (executor == null)
			throw new ArgumentNullException("executor");

		// The outcome arrives through this lambda; a null or unsuccessful result only logs a
		// warning, and the caller's callback still receives it.
		executor.Request(result => {
			if (result == null || !result.IsSucceeded)
				UnityEngine.Debug.LogWarning("adding marble failed: " + paymentPlaceCode + " " + targetId);
			if (callback != null)
				callback(result);
		});
	}

	/// <summary>
	/// HSPのコインサーバーにマーブル残高を問い合わせ、成功すれば手元の残高を更新する。
	/// </summary>
	public void UpdateMarbleBalance(HSPQueryCoinBalanceCallback.OnQueryCoinBalanceDelegate callback)
	{
		// The total is clamped to int.MaxValue before the int cast, so a larger total cannot wrap;
		// the caller's callback runs whether or not the query succeeded.
		HSPCoin.QueryCoinBalance(LSMarbleAction.COIN_TYPE_CODE, new HSPQueryCoinBalanceCallback((free, paid, total, result) => {
			if (result != null && result.IsSuccess())
				this.SetMarble((int)Math.Min(total, int.MaxValue));
			if (callback != null)
				callback(free, paid, total, result);
		}));
	}

	public int IsOneTimeMarblePurchased
	{
		// A stored null reads as 0; the setter compares an int with the nullable field, so
		// assigning 0 over null still counts as a change and stores 0.
		get { return this._isPurchasedMarble ?? 0; }
		set
		{
			if (value != this._isPurchasedMarble) {
				this._isPurchasedMarble = value;
				OnPropertyChanged("IsOneTimeMarblePurchased");
			}
		}
	}

	public int IsMarbleOncePurchased
	{
		get { return this._isMarbleOncePurchased; }
		set
		{
			if (value != this._isMarbleOncePurchased) {
				this._isMarbleOncePurchased = value;
				OnPropertyChanged("IsMarbleOncePurchased");
			}
		}
	}

	//======================================
	// レビュー報酬

	/// <summary>0: 未、1: レビュー済みで報酬待ち、2: 報酬受け取り済み</summary>
	public int ReceivedReviewReward
	{
		get { return this._receivedReviewReward; }
		set
		{
			if (value != this._receivedReviewReward) {
				this._receivedReviewReward = value;
				OnPropertyChanged("ReceivedReviewReward");
			}
		}
	}

	/// <summary>レビューの報酬を受け取る。受け取り済み(2)にするのはアクション側。</summary>
	public void AcquireReviewReward()
	{
		// Only state 1 pays out; at 0 or 2 the call returns without sending anything.
		if (this.ReceivedReviewReward != 1)
			return;
		this.AddMarble(new LSReviewRewardAction(this.Context.GameContext, REVIEW_REWARD_MARBLE), PaymentPlaceCode.NONE, null);
	}

	//======================================
	// 言語・地域

	public LSUserLanguage Language
	{
		get { return new LSUserLanguage(this._languageCode); }
		set
		{
			// An uninitialized language is stored as an empty string, the same as the field's
			// starting value.
			var code = value.Initialized ? value.Code.ToString() : string.Empty;
			if (code != this._languageCode) {
				this._languageCode = code;
				OnPropertyChanged("Language");
			}
		}
	}

	public LSUserRegion Region
	{
		get { return new LSUserRegion(this._regionCode); }
	}

	/// <summary>端末の地域を記録する。端末から分からなければ今の値のまま。</summary>
	public void UpdateRegion()
	{
		var region = LSUserRegion.CurrentDeviceRegion;
		// A device region that is empty or equal to the stored code changes nothing and raises no
		// event.
		if (string.IsNullOrEmpty(region.Code) || region.Code == this._regionCode)
			return;
		this._regionCode = region.Code;
		OnPropertyChanged("Region");
	}

	//======================================
	// 招待・フレンド

	public int TotalSentInvitation
	{
		get { return this._totalSentInvitation; }
		set
		{
			if (value != this._totalSentInvitation) {
				this._totalSentInvitation = value;
				OnPropertyChanged("TotalSentInvitation");
			}
		}
	}

	public int NumberOfInvitation
	{
		get { return this._numberOfInvitation; }
		set
		{
			if (value != this._numberOfInvitation) {
				this._numberOfInvitation = value;
				OnPropertyChanged("NumberOfInvitation");
			}
		}
	}

	public int NumberOfInvitationSuccessCount
	{
		get { return this._numberOfInvitationSuccessCount; }
		set
		{
			if (value != this._numberOfInvitationSuccessCount) {
				this._numberOfInvitationSuccessCount = value;
				OnPropertyChanged("NumberOfInvitationSuccessCount");
			}
		}
	}

	public DateTime? LastInvitationCountDatetime
	{
		get { return this._lastInvitationCountDatetime; }
		set
		{
			if (value != this._lastInvitationCountDatetime) {
				this._lastInvitationCountDatetime = value;
				OnPropertyChanged("LastInvitationCountDatetime");
			}
		}
	}

	public int HelpCount
	{
		get { return this._helpCount; }
		set
		{
			if (value != this._helpCount) {
				this._helpCount = value;
				OnPropertyChanged("HelpCount");
			}
		}
	}

	public int VisitCount
	{
		get { return this._visitCount; }
		set
		{
			if (value != this._visitCount) {
				this._visitCount = value;
				OnPropertyChanged("VisitCount");
			}
		}
	}

	/// <summary>この（訪問先の）プレイヤーがラッキーフレンドのとき、もらえる報酬。保存しない。</summary>
	public LuckyFriendReward LuckyFriendRewardData { get; set; }

	public bool IsLuckyFriend
	{
		// A player counts as a lucky friend exactly while a reward is set; setting
		// LuckyFriendRewardData to null clears it.
		get { return this.LuckyFriendRewardData != null; }
	}

	//======================================
	// その他

	public string Name
	{
		get { return this._userName; }
		set
		{
			if (value != this._userName) {
				this._userName = value;
				OnPropertyChanged("Name");
			}
		}
	}

	public DateTime InitialLaunchDatetime
	{
		// With no first-launch time stored, the row's creation time is returned instead.
		get { return this._initialLaunchDatetime ?? this._created; }
		set
		{
			// The setter compares a DateTime with the nullable field, so the first assignment over
			// null always counts as a change.
			if (value != this._initialLaunchDatetime) {
				this._initialLaunchDatetime = value;
				OnPropertyChanged("InitialLaunchDatetime");
			}
		}
	}

	public DateTime? LastPetReturnedDatetime
	{
		get { return this._lastPetReturnedDatetime; }
		set
		{
			if (value != this._lastPetReturnedDatetime) {
				this._lastPetReturnedDatetime = value;
				OnPropertyChanged("LastPetReturnedDatetime");
			}
		}
	}

	public DateTime Created
	{
		get { return this._created; }
		set
		{
			if (value != this._created) {
				this._created = value;
				OnPropertyChanged("Created");
			}
		}
	}

	public DateTime Modified
	{
		get { return this._modified; }
		set
		{
			if (value != this._modified) {
				this._modified = value;
				OnPropertyChanged("Modified");
			}
		}
	}

	protected void OnPropertyChanged(string propName)
	{
		// Copying the handler to a local keeps the null check and the call on the same delegate
		// even if a subscriber detaches in between.
		var handler = this.PropertyChanged;
		if (handler != null)
			handler(this, new PropertyChangedEventArgs(propName));
	}

	/// <summary>
	/// As in AssetBundleData, each column field name maps to a typed getter or setter lambda, and a
	/// field without a case throws NotSupportedException.
	/// </summary>
	private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
	{
		public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name)
			{
			// Getters return the raw field, so ProtectedInteger columns come back as
			// ProtectedInteger values rather than ints.
			case "_id": return obj => ((Player)obj)._id;
			case "_level": return obj => ((Player)obj)._level;
			case "_experience": return obj => ((Player)obj)._experience;
			case "_freeCoin": return obj => ((Player)obj)._freeCoin;
			case "_payCoin": return obj => ((Player)obj)._payCoin;
			case "_heart": return obj => ((Player)obj)._heart;
			case "_melody": return obj => ((Player)obj)._melody;
			case "_marble": return obj => ((Player)obj)._marble;
			case "_helpCount": return obj => ((Player)obj)._helpCount;
			case "_visitCount": return obj => ((Player)obj)._visitCount;
			case "_userName": return obj => ((Player)obj)._userName;
			case "_initialLaunchDatetime": return obj => ((Player)obj)._initialLaunchDatetime;
			case "_installKey": return obj => ((Player)obj)._installKey;
			case "_deviceType": return obj => ((Player)obj)._deviceType;
			case "_osVersion": return obj => ((Player)obj)._osVersion;
			case "_totalSentInvitation": return obj => ((Player)obj)._totalSentInvitation;
			case "_numberOfInvitation": return obj => ((Player)obj)._numberOfInvitation;
			case "_numberOfInvitationSuccessCount": return obj => ((Player)obj)._numberOfInvitationSuccessCount;
			case "_isPurchasedMarble": return obj => ((Player)obj)._isPurchasedMarble;
			case "_hspMemberNo": return obj => ((Player)obj)._hspMemberNo;
			case "_deleted": return obj => ((Player)obj)._deleted;
			case "_created": return obj => ((Player)obj)._created;
			case "_modified": return obj => ((Player)obj)._modified;
			case "_isMarbleOncePurchased": return obj => ((Player)obj)._isMarbleOncePurchased;
			case "_languageCode": return obj => ((Player)obj)._languageCode;
			case "_regionCode": return obj => ((Player)obj)._regionCode;
			case "_receivedReviewReward": return obj => ((Player)obj)._receivedReviewReward;
			case "_lastPetReturnedDatetime": return obj => ((Player)obj)._lastPetReturnedDatetime;
			case "_lastInvitationCountDatetime": return obj => ((Player)obj)._lastInvitationCountDatetime;
			}
			throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}

		public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name)
			{
			// _id alone goes through Convert.ToInt32, so any convertible boxed number, such as a
			// long, is accepted for it.
			case "_id": return (obj, val) => ((Player)obj)._id = Convert.ToInt32(val);
			// The other setters unbox with a direct cast, so a ProtectedInteger column must arrive
			// boxed as ProtectedInteger; a boxed int would throw InvalidCastException.
			case "_level": return (obj, val) => ((Player)obj)._level = (ProtectedInteger)val;
			case "_experience": return (obj, val) => ((Player)obj)._experience = (int)val;
			case "_freeCoin": return (obj, val) => ((Player)obj)._freeCoin = (ProtectedInteger)val;
			case "_payCoin": return (obj, val) => ((Player)obj)._payCoin = (ProtectedInteger)val;
			case "_heart": return (obj, val) => ((Player)obj)._heart = (ProtectedInteger)val;
			case "_melody": return (obj, val) => ((Player)obj)._melody = (int)val;
			case "_marble": return (obj, val) => ((Player)obj)._marble = (ProtectedInteger)val;
			case "_helpCount": return (obj, val) => ((Player)obj)._helpCount = (int)val;
			case "_visitCount": return (obj, val) => ((Player)obj)._visitCount = (int)val;
			case "_userName": return (obj, val) => ((Player)obj)._userName = (string)val;
			case "_initialLaunchDatetime": return (obj, val) => ((Player)obj)._initialLaunchDatetime = (DateTime?)val;
			case "_installKey": return (obj, val) => ((Player)obj)._installKey = (string)val;
			case "_deviceType": return (obj, val) => ((Player)obj)._deviceType = (int)val;
			case "_osVersion": return (obj, val) => ((Player)obj)._osVersion = (string)val;
			case "_totalSentInvitation": return (obj, val) => ((Player)obj)._totalSentInvitation = (int)val;
			case "_numberOfInvitation": return (obj, val) => ((Player)obj)._numberOfInvitation = (int)val;
			case "_numberOfInvitationSuccessCount": return (obj, val) => ((Player)obj)._numberOfInvitationSuccessCount = (int)val;
			case "_isPurchasedMarble": return (obj, val) => ((Player)obj)._isPurchasedMarble = (int?)val;
			case "_hspMemberNo": return (obj, val) => ((Player)obj)._hspMemberNo = (string)val;
			case "_deleted": return (obj, val) => ((Player)obj)._deleted = (int)val;
			case "_created": return (obj, val) => ((Player)obj)._created = (DateTime)val;
			case "_modified": return (obj, val) => ((Player)obj)._modified = (DateTime)val;
			case "_isMarbleOncePurchased": return (obj, val) => ((Player)obj)._isMarbleOncePurchased = (int)val;
			case "_languageCode": return (obj, val) => ((Player)obj)._languageCode = (string)val;
			case "_regionCode": return (obj, val) => ((Player)obj)._regionCode = (string)val;
			case "_receivedReviewReward": return (obj, val) => ((Player)obj)._receivedReviewReward = (int)val;
			case "_lastPetReturnedDatetime": return (obj, val) => ((Player)obj)._lastPetReturnedDatetime = (DateTime?)val;
			case "_lastInvitationCountDatetime": return (obj, val) => ((Player)obj)._lastInvitationCountDatetime = (DateTime?)val;
			}
			throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}
	}
}
