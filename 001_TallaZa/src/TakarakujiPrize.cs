/*
 * Maps one row of the takarakuji_prizes table: a prize's rank, its reward (type, quantity,
 * optional target) and display text and sprites for one takarakuji event. Related rows (the event,
 * two sprites and the prize's winning numbers) are looked up on demand through the attached
 * GameContext, so Context must be set before any of those properties is read. A ticket wins this
 * prize only if the prize is not the event's losing prize and at least one of its winning numbers
 * matches. The nested provider gives the data layer a getter and a setter delegate for each mapped
 * field, chosen by field name.
 */
using System;
using System.Linq;
using TallaZa.Data;
using TallaZa.Data.SQLite;

/// <summary>
/// MappedFieldAccessorProviderType sends all field reads and writes through the nested provider, so
/// every [Column] field added here also needs a case in both of its switches.
/// </summary>
[Table("takarakuji_prizes", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true,
  CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false,
  CheckMaxStringLengthAttribute = false,
  MappedFieldAccessorProviderType = typeof(TakarakujiPrize.MappedFieldAccessorProvider))]
public class TakarakujiPrize : IEntity, IIdAssignableEntity, IHasContext<GameContext> {

  /// <summary>
  /// Null until the data layer or a caller assigns an id; Id throws while it is null, and
  /// IdAssigned reports whether it has been set.
  /// </summary>
  [PrimaryKey]
  [Column("id")]
  protected int? _id;

  public virtual int Id {
    get {
      if (!_id.HasValue) throw new InvalidOperationException("Id not yet assigned.");
      return _id.Value;
    }
    set { _id = value; }
  }

  public bool IdAssigned {
    get { return _id.HasValue; }
  }

  [Column("takarakuji_event_id")]
  protected int _takarakujiEventId;

  [Column("rank")]
  protected int _rank;

  [Column("prize_type")]
  protected LSReceivableRewardType _prizeType;

  [Column("prize_quantity")]
  protected int _prizeQuantity;

  /// <summary>
  /// When null, PrizeReward builds the reward without a target id.
  /// </summary>
  [Column("prize_target_id")]
  protected int? _prizeTargetId;

  [Column("message_box_title")]
  protected string _messageBoxTitle;

  [Column("message_box_message")]
  protected string _messageBoxMessage;

  /// <summary>
  /// Null means the prize has no badge; BadgeSprite then returns null instead of looking one up.
  /// </summary>
  [Column("badge_sprite_id")]
  protected int? _badgeSpriteId;

  [Column("background_sprite_id")]
  protected int? _backgroundSpriteId;


  public TakarakujiPrize() {}

  public GameContext Context { get; set; }

  public int TakarakujiEventId {
    get { return _takarakujiEventId; }
    set { _takarakujiEventId = value; }
  }

  public int Rank {
    get { return _rank; }
    set { _rank = value; }
  }

  public LSReceivableRewardType PrizeType {
    get { return _prizeType; }
    set { _prizeType = value; }
  }

  public int PrizeQuantity {
    get { return _prizeQuantity; }
    set { _prizeQuantity = value; }
  }

  public int? PrizeTargetId {
    get { return _prizeTargetId; }
    set { _prizeTargetId = value; }
  }

  public string MessageBoxTitle {
    get { return _messageBoxTitle; }
    set { _messageBoxTitle = value; }
  }

  public string MessageBoxMessage {
    get { return _messageBoxMessage; }
    set { _messageBoxMessage = value; }
  }

  public int? BadgeSpriteId {
    get { return _badgeSpriteId; }
    set { _badgeSpriteId = value; }
  }

  public int? BackgroundSpriteId {
    get { return _backgroundSpriteId; }
    set { _backgroundSpriteId = value; }
  }

  /// <summary>
  /// Reads resolve the event by id through Context on every access. Writes store only value.Id, so
  /// the event must already have an id; null is refused because the event id column is not
  /// nullable.
  /// </summary>
  public TakarakujiEvent TakarakujiEvent {
    get {
      if (Context == null) throw new InvalidOperationException("Context not yet attached.");
      return Context.TakarakujiEvents.Get(TakarakujiEventId);
    }
    set {
      if (value == null) throw new ArgumentNullException("value");
      TakarakujiEventId = value.Id;
    }
  }

  /// <summary>
  /// The Context check comes before the null-id check, so this getter throws without a Context even
  /// when no badge is set. Assigning null clears the id, unlike TakarakujiEvent.
  /// </summary>
  public Sprite BadgeSprite {
    get {
      if (Context == null) throw new InvalidOperationException("Context not yet attached.");
      if (!BadgeSpriteId.HasValue) return null;
      return Context.Sprites.Get(BadgeSpriteId.Value);
    }
    set {
      if (value == null) {
        BadgeSpriteId = null;
      } else {
        BadgeSpriteId = value.Id;
      }
    }
  }

  public Sprite BackgroundSprite {
    get {
      if (Context == null) throw new InvalidOperationException("Context not yet attached.");
      if (!BackgroundSpriteId.HasValue) return null;
      return Context.Sprites.Get(BackgroundSpriteId.Value);
    }
    set {
      if (value == null) {
        BackgroundSpriteId = null;
      } else {
        BackgroundSpriteId = value.Id;
      }
    }
  }

  /// <summary>
  /// Needs both an attached Context and an assigned Id. The query runs again on every read.
  /// </summary>
  public EntityLookupResult<TakarakujiWinningNumber> WinningNumbers {
    get {
      if (Context == null) throw new InvalidOperationException("Context not yet attached.");
      return Context.TakarakujiWinningNumbers.FindAllByTakarakujiPrizeId(Id);
    }
  }

  /// <summary>
  /// Requires the exact runtime type, so an instance of a subclass is never equal to a
  /// TakarakujiPrize. All stored fields, including _id, are compared, but Context is not. Two
  /// unsaved prizes (both ids null) with the same values are equal.
  /// </summary>
  public override bool Equals(object obj) {
    if (obj == null) return false;
    if (ReferenceEquals(this, obj)) return true;
    if (obj.GetType() != typeof(TakarakujiPrize)) return false;

    TakarakujiPrize b = (TakarakujiPrize) obj;
    return _id == b._id &&
      _takarakujiEventId == b._takarakujiEventId &&
      _rank == b._rank &&
      _prizeType == b._prizeType &&
      _prizeQuantity == b._prizeQuantity &&
      _prizeTargetId == b._prizeTargetId &&
      _messageBoxTitle == b._messageBoxTitle &&
      _messageBoxMessage == b._messageBoxMessage &&
      _badgeSpriteId == b._badgeSpriteId &&
      _backgroundSpriteId == b._backgroundSpriteId;
  }

  /// <summary>
  /// Combines the same fields that Equals compares, so equal prizes get equal hash codes; null
  /// strings contribute 0.
  /// </summary>
  public override int GetHashCode() {
    return
      _id.GetHashCode() ^
      _takarakujiEventId.GetHashCode() ^
      _rank.GetHashCode() ^
      _prizeType.GetHashCode() ^
      _prizeQuantity.GetHashCode() ^
      _prizeTargetId.GetHashCode() ^
      (_messageBoxTitle != null ? _messageBoxTitle.GetHashCode() : 0) ^
      (_messageBoxMessage != null ? _messageBoxMessage.GetHashCode() : 0) ^
      _badgeSpriteId.GetHashCode() ^
      _backgroundSpriteId.GetHashCode();
  }

  public override string ToString() {
    return string.Format(@"[TakarakujiPrize: " +
      @" _id={0}, _takarakujiEventId={1}, _rank={2}, _prizeType={3}," +
      @" _prizeQuantity={4}, _prizeTargetId={5}, _messageBoxTitle={6}," +
      @" _messageBoxMessage={7}, _badgeSpriteId={8}, _backgroundSpriteId={9}]",
      _id,
      _takarakujiEventId, _rank, _prizeType, _prizeQuantity, _prizeTargetId,
      _messageBoxTitle, _messageBoxMessage, _badgeSpriteId, _backgroundSpriteId);
  }


  #region TakarakujiPrize

  /// <summary>
  /// Goes through TakarakujiEvent, so it needs an attached Context and an assigned Id. It throws
  /// when the event lookup returns null.
  /// </summary>
  public bool IsLosingPrize {
    get {
      if (TakarakujiEvent == null) throw new InvalidOperationException();
      return (TakarakujiEvent.LosingTakarakujiPrizeId == Id);
    }
  }

  /// <summary>
  /// Built fresh on each read. The target id is passed only when it is set; both branches tag the
  /// reward with "TAKARAKUJI_PRIZE" and the TAKARAKUJI payment place.
  /// </summary>
  public IReceivableReward PrizeReward {
    get {
      if (PrizeTargetId != null) {
        return LSReceivableReward.Create(
            PrizeType,
            PrizeQuantity,
            "TAKARAKUJI_PRIZE",
            PaymentPlaceCode.TAKARAKUJI,
            PrizeTargetId.Value);
      } else {
        return LSReceivableReward.Create(
            PrizeType,
            PrizeQuantity,
            "TAKARAKUJI_PRIZE",
            PaymentPlaceCode.TAKARAKUJI);
      }
    }
  }

  /// <summary>
  /// The ticket's number must be generated first, because SetNumber and Number are compared digit
  /// by digit further down.
  /// </summary>
  public bool CheckWinningWith(PlayerTakarakujiTicket ticket) {
    if (!ticket.IsNumberGenerated) {
      throw new InvalidOperationException("Must be generate number before winning check.");
    }
    return CheckWinningWith(ticket.SetNumber, ticket.Number);
  }

  /// <summary>
  /// The losing prize never wins, even if one of its winning numbers would match. Otherwise any
  /// single matching winning number is enough, and a prize with no winning numbers never wins.
  /// </summary>
  public bool CheckWinningWith(string setNumber, int number) {
    if (IsLosingPrize) return false;
    return WinningNumbers.Any(x => x.MatchesWith(setNumber, number));
  }

  #endregion


  /// <summary>
  /// Each returned delegate casts obj to TakarakujiPrize. A field name not listed in a switch
  /// throws NotSupportedException.
  /// </summary>
  private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider {

    public MappedFieldAccessorProvider() {}

    public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo) {
      switch (propOrFieldInfo.Name) {
        case "_id":
          return obj => ((TakarakujiPrize) obj)._id;
        case "_takarakujiEventId":
          return obj => ((TakarakujiPrize) obj)._takarakujiEventId;
        case "_rank":
          return obj => ((TakarakujiPrize) obj)._rank;
        case "_prizeType":
          return obj => ((TakarakujiPrize) obj)._prizeType;
        case "_prizeQuantity":
          return obj => ((TakarakujiPrize) obj)._prizeQuantity;
        case "_prizeTargetId":
          return obj => ((TakarakujiPrize) obj)._prizeTargetId;
        case "_messageBoxTitle":
          return obj => ((TakarakujiPrize) obj)._messageBoxTitle;
        case "_messageBoxMessage":
          return obj => ((TakarakujiPrize) obj)._messageBoxMessage;
        case "_badgeSpriteId":
          return obj => ((TakarakujiPrize) obj)._badgeSpriteId;
        case "_backgroundSpriteId":
          return obj => ((TakarakujiPrize) obj)._backgroundSpriteId;
      }
      throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
    }

    public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo) {
      switch (propOrFieldInfo.Name) {
        case "_id":
          // val must be a boxed int; the unboxed value is then stored in the nullable field.
          return (obj, val) => ((TakarakujiPrize) obj)._id = (int) val;
        case "_takarakujiEventId":
          return (obj, val) => ((TakarakujiPrize) obj)._takarakujiEventId = (int) val;
        case "_rank":
          return (obj, val) => ((TakarakujiPrize) obj)._rank = (int) val;
        case "_prizeType":
          // The column value arrives as a boxed int and is converted to the enum after unboxing.
          return (obj, val) => ((TakarakujiPrize) obj)._prizeType = (LSReceivableRewardType) (int) val;
        case "_prizeQuantity":
          return (obj, val) => ((TakarakujiPrize) obj)._prizeQuantity = (int) val;
        case "_prizeTargetId":
          // Casting to int? accepts null, so a null column value clears the target id.
          return (obj, val) => ((TakarakujiPrize) obj)._prizeTargetId = (int?) val;
        case "_messageBoxTitle":
          return (obj, val) => ((TakarakujiPrize) obj)._messageBoxTitle = (string) val;
        case "_messageBoxMessage":
          return (obj, val) => ((TakarakujiPrize) obj)._messageBoxMessage = (string) val;
        case "_badgeSpriteId":
          return (obj, val) => ((TakarakujiPrize) obj)._badgeSpriteId = (int?) val;
        case "_backgroundSpriteId":
          return (obj, val) => ((TakarakujiPrize) obj)._backgroundSpriteId = (int?) val;
      }
      throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
    }
  }
}
