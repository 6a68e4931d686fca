/*
 * Maps one row of the takarakuji_winning_numbers table, a single winning pattern that belongs to
 * one prize through its prize id. MatchesWith tests a ticket by comparing only trailing parts: the
 * last SetEffectiveNumbers characters of the set string and the last EffectiveNumbers decimal
 * digits of the number. TakarakujiPrize.CheckWinningWith calls MatchesWith on each winning number
 * found for its id. The nested provider gives the data layer a getter and a setter delegate for
 * each mapped field, chosen by field name.
 */
using System;
using TallaZa.Data;
using TallaZa.Data.SQLite;

[Table("takarakuji_winning_numbers", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true,
  CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false,
  CheckMaxStringLengthAttribute = false,
  MappedFieldAccessorProviderType = typeof(TakarakujiWinningNumber.MappedFieldAccessorProvider))]
public class TakarakujiWinningNumber : IEntity, IIdAssignableEntity, IHasContext<GameContext> {

  [Column("id")]
  [PrimaryKey]
  protected int? _id;

  /// <summary>
  /// Prize this pattern belongs to; TakarakujiPrize.WinningNumbers finds rows by this value.
  /// </summary>
  [Column("takarakuji_prize_id")]
  protected int _takarakujiPrizeId;

  [Column("winning_number")]
  protected int _winningNumber;

  /// <summary>
  /// Count of trailing decimal digits of the ticket number to compare; 0 or less skips the number
  /// check.
  /// </summary>
  [Column("effective_numbers")]
  protected int _effectiveNumbers;

  [Column("set_winning_number")]
  protected string _setWinningNumber;

  /// <summary>
  /// Count of trailing characters of the set string to compare; 0 or less skips the set check.
  /// </summary>
  [Column("set_effective_numbers")]
  protected int _setEffectiveNumbers;


  public TakarakujiWinningNumber() {}

  public GameContext Context { get; set; }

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

  public int TakarakujiPrizeId {
    get { return _takarakujiPrizeId; }
    set { _takarakujiPrizeId = value; }
  }

  public int WinningNumber {
    get { return _winningNumber; }
    set { _winningNumber = value; }
  }

  public int EffectiveNumbers {
    get { return _effectiveNumbers; }
    set { _effectiveNumbers = value; }
  }

  public string SetWinningNumber {
    get { return _setWinningNumber; }
    set { _setWinningNumber = value; }
  }

  public int SetEffectiveNumbers {
    get { return _setEffectiveNumbers; }
    set { _setEffectiveNumbers = value; }
  }

  /// <summary>
  /// Resolved through Context on every read; assigning stores only the prize's Id, which must
  /// already be set.
  /// </summary>
  public TakarakujiPrize TakarakujiPrize {
    get {
      if (Context == null) throw new InvalidOperationException("Context not yet attached.");
      return Context.TakarakujiPrizes.Get(TakarakujiPrizeId);
    }
    set {
      if (value == null) throw new ArgumentNullException("value");
      TakarakujiPrizeId = value.Id;
    }
  }

  /// <summary>
  /// Exact-type check: subclasses never compare equal. Context is left out of the comparison.
  /// </summary>
  public override bool Equals(object obj) {
    if (obj == null) return false;
    if (ReferenceEquals(this, obj)) return true;
    if (obj.GetType() != typeof(TakarakujiWinningNumber)) return false;

    TakarakujiWinningNumber b = (TakarakujiWinningNumber) obj;
    return _id == b._id &&
      _takarakujiPrizeId == b._takarakujiPrizeId &&
      _winningNumber == b._winningNumber &&
      _effectiveNumbers == b._effectiveNumbers &&
      _setWinningNumber == b._setWinningNumber &&
      _setEffectiveNumbers == b._setEffectiveNumbers;
  }

  public override int GetHashCode() {
    return
      _id.GetHashCode() ^
      _takarakujiPrizeId.GetHashCode() ^
      _winningNumber.GetHashCode() ^
      _effectiveNumbers.GetHashCode() ^
      (_setWinningNumber != null ? _setWinningNumber.GetHashCode() : 0) ^
      _setEffectiveNumbers.GetHashCode();
  }

  public override string ToString() {
    return string.Format(@"[TakarakujiWinningNumber: " +
      @" _id={0}, _takarakujiPrizeId={1}, _winningNumber={2}, _effectiveNumbers={3}," +
      @" _setWinningNumber={4}, _setEffectiveNumbers={5}]",
      _id, _takarakujiPrizeId, _winningNumber, _effectiveNumbers,
      _setWinningNumber, _setEffectiveNumbers);
  }


  #region TakarakujiWinningNumber

  /// <summary>
  /// Both checks must pass, and a check whose count is 0 or less is skipped, so a pattern with both
  /// counts at 0 matches every ticket. Example: SetEffectiveNumbers 2 with setNumber "A123" and
  /// SetWinningNumber "B923" compares "23" with "23" and passes; EffectiveNumbers 3 with number
  /// 456789 and WinningNumber 1789 compares 789 with 789, so the result is true.
  /// </summary>
  public bool MatchesWith(string setNumber, int number) {
    if (SetEffectiveNumbers > 0) {
      // Both strings must be non-null and at least SetEffectiveNumbers long, or Substring throws.
      var effectiveSetNumber = setNumber.Substring(setNumber.Length - SetEffectiveNumbers, SetEffectiveNumbers);
      var effectiveSetWinningNumber = SetWinningNumber.Substring(SetWinningNumber.Length - SetEffectiveNumbers, SetEffectiveNumbers);
      if (effectiveSetNumber != effectiveSetWinningNumber) {
        return false;
      }
    }

    if (EffectiveNumbers > 0) {
      // 10 to the power of EffectiveNumbers; for 3 this is 1000, so % keeps the last three digits.
      var base10Divisor = (int)Math.Pow(10, EffectiveNumbers);
      // C# % keeps the sign of the left operand, so a negative number leaves a negative remainder
      // here.
      var effectiveNumber = number % base10Divisor;
      var effectiveWinningNumber = WinningNumber % base10Divisor;
      if (effectiveNumber != effectiveWinningNumber) {
        return false;
      }
    }

    return true;
  }

  #endregion


  /// <summary>
  /// Each returned delegate casts obj to TakarakujiWinningNumber. A field name not listed in a
  /// switch throws NotSupportedException.
  /// </summary>
  private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider {

    public MappedFieldAccessorProvider() {}

    public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo) {
      switch (propOrFieldInfo.Name) {
        case "_id":
          return obj => ((TakarakujiWinningNumber) obj)._id;
        case "_takarakujiPrizeId":
          return obj => ((TakarakujiWinningNumber) obj)._takarakujiPrizeId;
        case "_winningNumber":
          return obj => ((TakarakujiWinningNumber) obj)._winningNumber;
        case "_effectiveNumbers":
          return obj => ((TakarakujiWinningNumber) obj)._effectiveNumbers;
        case "_setWinningNumber":
          return obj => ((TakarakujiWinningNumber) obj)._setWinningNumber;
        case "_setEffectiveNumbers":
          return obj => ((TakarakujiWinningNumber) obj)._setEffectiveNumbers;
      }
      throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
    }

    public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo) {
      switch (propOrFieldInfo.Name) {
        case "_id":
          // val must be a boxed int; the unboxed value is then stored in the nullable id field.
          return (obj, val) => ((TakarakujiWinningNumber) obj)._id = (int) val;
        case "_takarakujiPrizeId":
          return (obj, val) => ((TakarakujiWinningNumber) obj)._takarakujiPrizeId = (int) val;
        case "_winningNumber":
          return (obj, val) => ((TakarakujiWinningNumber) obj)._winningNumber = (int) val;
        case "_effectiveNumbers":
          return (obj, val) => ((TakarakujiWinningNumber) obj)._effectiveNumbers = (int) val;
        case "_setWinningNumber":
          // A null column value is stored as a null string; MatchesWith then throws if
          // SetEffectiveNumbers is positive.
          return (obj, val) => ((TakarakujiWinningNumber) obj)._setWinningNumber = (string) val;
        case "_setEffectiveNumbers":
          return (obj, val) => ((TakarakujiWinningNumber) obj)._setEffectiveNumbers = (int) val;
      }
      throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
    }
  }
}
