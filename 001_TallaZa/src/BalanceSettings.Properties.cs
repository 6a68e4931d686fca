/*
 * Exposes the column-backed fields of BalanceSettings as public properties, and defines value
 * equality, hashing and a text dump over all of them. Every property except Id reads and writes
 * its field directly with no checks. Id throws until an id has been set, and IdAssigned lets
 * callers test that first. Equals, GetHashCode and ToString each walk the same field list in the
 * same order, so a new field has to be added to all three and to both switches of the accessor
 * provider. Context holds a GameContext for IHasContext and plays no part in equality, hashing or
 * ToString.
 */
using System;
using TallaZa.Data;

public partial class BalanceSettings : IHasContext<GameContext> {

    /// <summary>
    /// Leaves every field at its default: numbers 0, bools false, strings and nullables null. That
    /// means _id is unassigned and Id throws until it is set. The one exception is
    /// _minimumSecondsSpanMasterDataSync, whose field initializer runs as part of this constructor
    /// and sets it to 600.
    /// </summary>
    public BalanceSettings() {
    }

    /// <summary>
    /// Context is not one of the fields that Equals compares, so two instances with different
    /// contexts can still be equal and share a hash code.
    /// </summary>
    public GameContext Context { get; set; }

    #region Properties

    /// <summary>
    /// Id is virtual, so a subclass may override it, but Equals below only treats objects whose
    /// runtime type is exactly BalanceSettings as equal. Reading Id throws
    /// InvalidOperationException while _id is null, for example on a freshly constructed instance,
    /// so code that may hold an unsaved entity should check IdAssigned first.
    /// </summary>
    public virtual int Id {
        get {
            if (!_id.HasValue) {
                throw new InvalidOperationException("Id not yet assigned.");
            }
            return _id.Value;
        }
        // Assigning any int, including 0, gives _id a value and makes IdAssigned true. This
        // property cannot set _id back to null.
        set { _id = value; }
    }

    /// <summary>
    /// True once _id holds any value. It never throws, which makes it the guard to use before
    /// reading Id.
    /// </summary>
    public bool IdAssigned {
        get {
            return _id.HasValue;
        }
    }

    /// <summary>
    /// This and every property down to IsBillingExit is a direct pass-through to its field, with no
    /// range check, no clamping and no change notification. Any value assigned, such as a negative
    /// passenger count, is stored exactly as given and shows up at once in Equals, GetHashCode and
    /// ToString.
    /// </summary>
    public int NumberOfPassengersOnBus {
        get {
            return _numberOfPassengersOnBus;
        }
        set {
            _numberOfPassengersOnBus = value;
        }
    }

    public int TimeShotenedByAMarble {
        get {
            return _timeShotenedByAMarble;
        }
        set {
            _timeShotenedByAMarble = value;
        }
    }

    public int TimeSpanBeeAppeared {
        get {
            return _timeSpanBeeAppeared;
        }
        set {
            _timeSpanBeeAppeared = value;
        }
    }

    public int TimeSpanSalomeAppeared {
        get {
            return _timeSpanSalomeAppeared;
        }
        set {
            _timeSpanSalomeAppeared = value;
        }
    }

    public int TimeSpanPassengerAppeared {
        get {
            return _timeSpanPassengerAppeared;
        }
        set {
            _timeSpanPassengerAppeared = value;
        }
    }

    public int TimeSpanConstructionWorkerAppeared {
        get {
            return _timeSpanConstructionWorkerAppeared;
        }
        set {
            _timeSpanConstructionWorkerAppeared = value;
        }
    }

    /// <summary>
    /// Although named as a percentage, nothing here limits it to 0–100; a value of 150 is stored
    /// and returned unchanged. The construction worker percentage below behaves the same way.
    /// </summary>
    public int SalomeAppearanceProbabilityPercentage {
        get {
            return _salomeAppearanceProbabilityPercentage;
        }
        set {
            _salomeAppearanceProbabilityPercentage = value;
        }
    }

    public int ConstructionWorkerAppearanceProbabilityPercentage {
        get {
            return _constructionWorkerAppearanceProbabilityPercentage;
        }
        set {
            _constructionWorkerAppearanceProbabilityPercentage = value;
        }
    }

    /// <summary>
    /// Stored as a float, so the accessor provider's setter for this field accepts only a boxed
    /// float.
    /// </summary>
    public float MinimumSecondsSpanStartingPanelShowed {
        get {
            return _minimumSecondsSpanStartingPanelShowed;
        }
        set {
            _minimumSecondsSpanStartingPanelShowed = value;
        }
    }

    /// <summary>
    /// The four gacha weights are independent ints. Nothing in this class sums them, normalizes
    /// them or checks them against each other.
    /// </summary>
    public int GachaWinWeightOfItems {
        get {
            return _gachaWinWeightOfItems;
        }
        set {
            _gachaWinWeightOfItems = value;
        }
    }

    public int GachaWinWeightOfCoins {
        get {
            return _gachaWinWeightOfCoins;
        }
        set {
            _gachaWinWeightOfCoins = value;
        }
    }

    public int GachaWinWeightOfMarbles {
        get {
            return _gachaWinWeightOfMarbles;
        }
        set {
            _gachaWinWeightOfMarbles = value;
        }
    }

    public int GachaWinWeightOfRabbitCoins {
        get {
            return _gachaWinWeightOfRabbitCoins;
        }
        set {
            _gachaWinWeightOfRabbitCoins = value;
        }
    }

    public int HeartGainedByHelpingFriend {
        get {
            return _heartGainedByHelpingFriend;
        }
        set {
            _heartGainedByHelpingFriend = value;
        }
    }

    public int HeartGainedByHelpingNpcFriend {
        get {
            return _heartGainedByHelpingNpcFriend;
        }
        set {
            _heartGainedByHelpingNpcFriend = value;
        }
    }

    public int HeartGainedByFriendHelpedMe {
        get {
            return _heartGainedByFriendHelpedMe;
        }
        set {
            _heartGainedByFriendHelpedMe = value;
        }
    }

    public int RequiredHeartForGacha {
        get {
            return _requiredHeartForGacha;
        }
        set {
            _requiredHeartForGacha = value;
        }
    }

    public float BackgroundSalesCoefficientResidentOneTripTime {
        get {
            return _backgroundSalesCoefficientResidentOneTripTime;
        }
        set {
            _backgroundSalesCoefficientResidentOneTripTime = value;
        }
    }

    public float BackgroundSalesCoefficientResidentExperience {
        get {
            return _backgroundSalesCoefficientResidentExperience;
        }
        set {
            _backgroundSalesCoefficientResidentExperience = value;
        }
    }

    /// <summary>
    /// RankStar1 through RankStar10 are ten separate int properties, not an indexed collection, so
    /// code that needs the nth value has to pick the property by name.
    /// </summary>
    public int RankStar1 {
        get {
            return _rankStar1;
        }
        set {
            _rankStar1 = value;
        }
    }

    public int RankStar2 {
        get {
            return _rankStar2;
        }
        set {
            _rankStar2 = value;
        }
    }

    public int RankStar3 {
        get {
            return _rankStar3;
        }
        set {
            _rankStar3 = value;
        }
    }

    public int RankStar4 {
        get {
            return _rankStar4;
        }
        set {
            _rankStar4 = value;
        }
    }

    public int RankStar5 {
        get {
            return _rankStar5;
        }
        set {
            _rankStar5 = value;
        }
    }

    public int RankStar6 {
        get {
            return _rankStar6;
        }
        set {
            _rankStar6 = value;
        }
    }

    public int RankStar7 {
        get {
            return _rankStar7;
        }
        set {
            _rankStar7 = value;
        }
    }

    public int RankStar8 {
        get {
            return _rankStar8;
        }
        set {
            _rankStar8 = value;
        }
    }

    public int RankStar9 {
        get {
            return _rankStar9;
        }
        set {
            _rankStar9 = value;
        }
    }

    public int RankStar10 {
        get {
            return _rankStar10;
        }
        set {
            _rankStar10 = value;
        }
    }

    public int HeartOfInvited {
        get {
            return _heartOfInvited;
        }
        set {
            _heartOfInvited = value;
        }
    }

    public int MarbleOfInvited {
        get {
            return _marbleOfInvited;
        }
        set {
            _marbleOfInvited = value;
        }
    }

    public int PriceOfRandomClothChange {
        get {
            return _priceOfRandomClothChange;
        }
        set {
            _priceOfRandomClothChange = value;
        }
    }

    public int DisplayNoticeCount {
        get {
            return _displayNoticeCount;
        }
        set {
            _displayNoticeCount = value;
        }
    }

    /// <summary>
    /// Exposed as an int rather than a bool, as is EnableLineAds. The value passes through
    /// unchanged, so how values other than 0 and 1 are read is left to the caller.
    /// </summary>
    public int EnableReviewPopup {
        get {
            return _enableReviewPopup;
        }
        set {
            _enableReviewPopup = value;
        }
    }

    public int NumberOfHeartInReturnPresent {
        get {
            return _numberOfHeartInReturnPresent;
        }
        set {
            _numberOfHeartInReturnPresent = value;
        }
    }

    public int NumberOfHeartInReturnRequest {
        get {
            return _numberOfHeartInReturnRequest;
        }
        set {
            _numberOfHeartInReturnRequest = value;
        }
    }

    /// <summary>
    /// Nullable, so null passes through for an instance whose timestamp was never set. Modified
    /// behaves the same way.
    /// </summary>
    public DateTime? Created {
        get {
            return _created;
        }
        set {
            _created = value;
        }
    }

    public DateTime? Modified {
        get {
            return _modified;
        }
        set {
            _modified = value;
        }
    }

    public bool SellableInWarehouse {
        get {
            return _sellableInWarehouse;
        }
        set {
            _sellableInWarehouse = value;
        }
    }

    /// <summary>
    /// May be null, because the string properties here do not substitute an empty string.
    /// GetHashCode counts a null string as 0, and ToString prints it as nothing.
    /// </summary>
    public string HelpMessage {
        get {
            return _helpMessage;
        }
        set {
            _helpMessage = value;
        }
    }

    public string InitialResourceName {
        get {
            return _initialResourceName;
        }
        set {
            _initialResourceName = value;
        }
    }

    public int EnableLineAds {
        get {
            return _enableLineAds;
        }
        set {
            _enableLineAds = value;
        }
    }

    public string MorningNoticeMessage {
        get {
            return _morningNoticeMessage;
        }
        set {
            _morningNoticeMessage = value;
        }
    }

    /// <summary>
    /// A TimeSpan? rather than a DateTime, so it carries a time of day or duration with no date,
    /// and null passes through unchanged. EveningNoticeTime works the same way.
    /// </summary>
    public TimeSpan? MorningNoticeTime {
        get {
            return _morningNoticeTime;
        }
        set {
            _morningNoticeTime = value;
        }
    }

    public string EveningNoticeMessage {
        get {
            return _eveningNoticeMessage;
        }
        set {
            _eveningNoticeMessage = value;
        }
    }

    public TimeSpan? EveningNoticeTime {
        get {
            return _eveningNoticeTime;
        }
        set {
            _eveningNoticeTime = value;
        }
    }

    public bool EnableGachaStamp {
        get {
            return _enableGachaStamp;
        }
        set {
            _enableGachaStamp = value;
        }
    }

    public int UranaiAdjustmentCoefficient {
        get {
            return _uranaiAdjustmentCoefficient;
        }
        set {
            _uranaiAdjustmentCoefficient = value;
        }
    }

    public int UranaiDeviatingModeIntervalSeconds {
        get {
            return _uranaiDeviatingModeIntervalSeconds;
        }
        set {
            _uranaiDeviatingModeIntervalSeconds = value;
        }
    }

    public float UranaiDeviatingModeProbability {
        get {
            return _uranaiDeviatingModeProbability;
        }
        set {
            _uranaiDeviatingModeProbability = value;
        }
    }

    public string LuckyFriendMessage {
        get {
            return _luckyFriendMessage;
        }
        set {
            _luckyFriendMessage = value;
        }
    }

    /// <summary>
    /// Reads 600 on any instance built by the constructor until something assigns a different
    /// value.
    /// </summary>
    public float MinimumSecondsSpanMasterDataSync {
        get {
            return _minimumSecondsSpanMasterDataSync;
        }
        set {
            _minimumSecondsSpanMasterDataSync = value;
        }
    }

    /// <summary>
    /// A nullable int, so an unset building id reads as null rather than 0.
    /// </summary>
    public int? GiftFriendBuildingId {
        get {
            return _giftFriendBuildingId;
        }
        set {
            _giftFriendBuildingId = value;
        }
    }

    public string GiftFriendMessage {
        get {
            return _giftFriendMessage;
        }
        set {
            _giftFriendMessage = value;
        }
    }

    public bool IsBillingExit {
        get {
            return _isBillingExit;
        }
        set {
            _isBillingExit = value;
        }
    }

    #endregion

    #region Equals and GetHashCode implementation

    /// <summary>
    /// Value equality over every column field, including _id, _created and _modified. Two instances
    /// with the same settings but different ids or timestamps are unequal, while two unsaved
    /// instances (both _id null) with identical values are equal.
    /// </summary>
    public override bool Equals(object obj) {
        // The reference check comes first, so the same instance is always equal to itself, even
        // when a float field holds NaN, which == on its own would report as unequal.
        if(this == obj) {
            return true;
        }

        if(obj == null) {
            return false;
        }

        // This is an exact runtime-type match rather than an is-test: an obj of any subclass of
        // BalanceSettings returns false here, even when its field values are identical.
        if(obj.GetType() != typeof(BalanceSettings)) {
            return false;
        }

        BalanceSettings other = (BalanceSettings)obj;
        // Fields are compared one by one with ==. Nullable fields are equal when both are null or
        // both hold the same value, and strings compare by content, ordinally. Float fields
        // compare numerically, so two separate instances that both hold NaN in a float field are
        // unequal. The && chain stops at the first difference it finds.
        return
            _id == other._id &&
            _numberOfPassengersOnBus == other._numberOfPassengersOnBus &&
            _timeShotenedByAMarble == other._timeShotenedByAMarble &&
            _timeSpanBeeAppeared == other._timeSpanBeeAppeared &&
            _timeSpanSalomeAppeared == other._timeSpanSalomeAppeared &&
            _timeSpanPassengerAppeared == other._timeSpanPassengerAppeared &&
            _timeSpanConstructionWorkerAppeared == other._timeSpanConstructionWorkerAppeared &&
            _salomeAppearanceProbabilityPercentage == other._salomeAppearanceProbabilityPercentage &&
            _constructionWorkerAppearanceProbabilityPercentage == other._constructionWorkerAppearanceProbabilityPercentage &&
            _minimumSecondsSpanStartingPanelShowed == other._minimumSecondsSpanStartingPanelShowed &&
            _gachaWinWeightOfItems == other._gachaWinWeightOfItems &&
            _gachaWinWeightOfCoins == other._gachaWinWeightOfCoins &&
            _gachaWinWeightOfMarbles == other._gachaWinWeightOfMarbles &&
            _gachaWinWeightOfRabbitCoins == other._gachaWinWeightOfRabbitCoins &&
            _heartGainedByHelpingFriend == other._heartGainedByHelpingFriend &&
            _heartGainedByHelpingNpcFriend == other._heartGainedByHelpingNpcFriend &&
            _heartGainedByFriendHelpedMe == other._heartGainedByFriendHelpedMe &&
            _requiredHeartForGacha == other._requiredHeartForGacha &&
            _backgroundSalesCoefficientResidentOneTripTime == other._backgroundSalesCoefficientResidentOneTripTime &&
            _backgroundSalesCoefficientResidentExperience == other._backgroundSalesCoefficientResidentExperience &&
            _rankStar1 == other._rankStar1 &&
            _rankStar2 == other._rankStar2 &&
            _rankStar3 == other._rankStar3 &&
            _rankStar4 == other._rankStar4 &&
            _rankStar5 == other._rankStar5 &&
            _rankStar6 == other._rankStar6 &&
            _rankStar7 == other._rankStar7 &&
            _rankStar8 == other._rankStar8 &&
            _rankStar9 == other._rankStar9 &&
            _rankStar10 == other._rankStar10 &&
            _heartOfInvited == other._heartOfInvited &&
            _marbleOfInvited == other._marbleOfInvited &&
            _priceOfRandomClothChange == other._priceOfRandomClothChange &&
            _displayNoticeCount == other._displayNoticeCount &&
            _enableReviewPopup == other._enableReviewPopup &&
            _numberOfHeartInReturnPresent == other._numberOfHeartInReturnPresent &&
            _numberOfHeartInReturnRequest == other._numberOfHeartInReturnRequest &&
            _created == other._created &&
            _modified == other._modified &&
            _sellableInWarehouse == other._sellableInWarehouse &&
            _helpMessage == other._helpMessage &&
            _initialResourceName == other._initialResourceName &&
            _enableLineAds == other._enableLineAds &&
            _morningNoticeMessage == other._morningNoticeMessage &&
            _morningNoticeTime == other._morningNoticeTime &&
            _eveningNoticeMessage == other._eveningNoticeMessage &&
            _eveningNoticeTime == other._eveningNoticeTime &&
            _enableGachaStamp == other._enableGachaStamp &&
            _uranaiAdjustmentCoefficient == other._uranaiAdjustmentCoefficient &&
            _uranaiDeviatingModeIntervalSeconds == other._uranaiDeviatingModeIntervalSeconds &&
            _uranaiDeviatingModeProbability == other._uranaiDeviatingModeProbability &&
            _luckyFriendMessage == other._luckyFriendMessage &&
            _minimumSecondsSpanMasterDataSync == other._minimumSecondsSpanMasterDataSync &&
            _giftFriendBuildingId == other._giftFriendBuildingId &&
            _giftFriendMessage == other._giftFriendMessage &&
            _isBillingExit == other._isBillingExit;
    }

    /// <summary>
    /// XOR of the hash of every compared field, which keeps it consistent with Equals: equal
    /// instances produce equal hashes. Null strings contribute 0 explicitly, and unset nullable
    /// fields contribute 0 through Nullable&lt;T&gt;.GetHashCode. Because every field is mutable,
    /// changing any property of an instance that is in use as a dictionary key or set member
    /// changes its hash, and the lookup will no longer find it.
    /// </summary>
    public override int GetHashCode() {
        // Int hashes are the value itself, and XOR ignores order and cancels duplicates. With
        // _rankStar1 = 1 and _rankStar2 = 2, the pair contributes 1 ^ 2 = 3, the same as when the
        // two values are swapped. With both set to 5, they contribute 5 ^ 5 = 0, as if both were
        // 0.
        return
            _id.GetHashCode() ^
            _numberOfPassengersOnBus.GetHashCode() ^
            _timeShotenedByAMarble.GetHashCode() ^
            _timeSpanBeeAppeared.GetHashCode() ^
            _timeSpanSalomeAppeared.GetHashCode() ^
            _timeSpanPassengerAppeared.GetHashCode() ^
            _timeSpanConstructionWorkerAppeared.GetHashCode() ^
            _salomeAppearanceProbabilityPercentage.GetHashCode() ^
            _constructionWorkerAppearanceProbabilityPercentage.GetHashCode() ^
            _minimumSecondsSpanStartingPanelShowed.GetHashCode() ^
            _gachaWinWeightOfItems.GetHashCode() ^
            _gachaWinWeightOfCoins.GetHashCode() ^
            _gachaWinWeightOfMarbles.GetHashCode() ^
            _gachaWinWeightOfRabbitCoins.GetHashCode() ^
            _heartGainedByHelpingFriend.GetHashCode() ^
            _heartGainedByHelpingNpcFriend.GetHashCode() ^
            _heartGainedByFriendHelpedMe.GetHashCode() ^
            _requiredHeartForGacha.GetHashCode() ^
            _backgroundSalesCoefficientResidentOneTripTime.GetHashCode() ^
            _backgroundSalesCoefficientResidentExperience.GetHashCode() ^
            _rankStar1.GetHashCode() ^
            _rankStar2.GetHashCode() ^
            _rankStar3.GetHashCode() ^
            _rankStar4.GetHashCode() ^
            _rankStar5.GetHashCode() ^
            _rankStar6.GetHashCode() ^
            _rankStar7.GetHashCode() ^
            _rankStar8.GetHashCode() ^
            _rankStar9.GetHashCode() ^
            _rankStar10.GetHashCode() ^
            _heartOfInvited.GetHashCode() ^
            _marbleOfInvited.GetHashCode() ^
            _priceOfRandomClothChange.GetHashCode() ^
            _displayNoticeCount.GetHashCode() ^
            _enableReviewPopup.GetHashCode() ^
            _numberOfHeartInReturnPresent.GetHashCode() ^
            _numberOfHeartInReturnRequest.GetHashCode() ^
            _created.GetHashCode() ^
            _modified.GetHashCode() ^
            _sellableInWarehouse.GetHashCode() ^
            (_helpMessage != null ? _helpMessage.GetHashCode() : 0) ^
            (_initialResourceName != null ? _initialResourceName.GetHashCode() : 0) ^
            _enableLineAds.GetHashCode() ^
            (_morningNoticeMessage != null ? _morningNoticeMessage.GetHashCode() : 0) ^
            _morningNoticeTime.GetHashCode() ^
            (_eveningNoticeMessage != null ? _eveningNoticeMessage.GetHashCode() : 0) ^
            _eveningNoticeTime.GetHashCode() ^
            _enableGachaStamp.GetHashCode() ^
            _uranaiAdjustmentCoefficient.GetHashCode() ^
            _uranaiDeviatingModeIntervalSeconds.GetHashCode() ^
            _uranaiDeviatingModeProbability.GetHashCode() ^
            (_luckyFriendMessage != null ? _luckyFriendMessage.GetHashCode() : 0) ^
            _minimumSecondsSpanMasterDataSync.GetHashCode() ^
            _giftFriendBuildingId.GetHashCode() ^
            (_giftFriendMessage != null ? _giftFriendMessage.GetHashCode() : 0) ^
            _isBillingExit.GetHashCode();
    }

    #endregion

    /// <summary>
    /// Builds a one-line dump of all 56 fields in the same order as Equals. The placeholder numbers
    /// {0} to {55} must match the argument list position for position. A placeholder numbered past
    /// the last argument throws FormatException, while a shifted argument prints silently under the
    /// wrong name.
    /// </summary>
    public override string ToString() {
        // string.Format prints null arguments as empty text, so an unassigned _id shows as "_id="
        // with nothing after it, and null messages or times leave their slots empty. Value-type
        // fields are boxed into the params array.
        return string.Format("[BalanceSettings: " +
            " _id={0}" +
            ", _numberOfPassengersOnBus={1}" +
            ", _timeShotenedByAMarble={2}" +
            ", _timeSpanBeeAppeared={3}" +
            ", _timeSpanSalomeAppeared={4}" +
            ", _timeSpanPassengerAppeared={5}" +
            ", _timeSpanConstructionWorkerAppeared={6}" +
            ", _salomeAppearanceProbabilityPercentage={7}" +
            ", _constructionWorkerAppearanceProbabilityPercentage={8}" +
            ", _minimumSecondsSpanStartingPanelShowed={9}" +
            ", _gachaWinWeightOfItems={10}" +
            ", _gachaWinWeightOfCoins={11}" +
            ", _gachaWinWeightOfMarbles={12}" +
            ", _gachaWinWeightOfRabbitCoins={13}" +
            ", _heartGainedByHelpingFriend={14}" +
            ", _heartGainedByHelpingNpcFriend={15}" +
            ", _heartGainedByFriendHelpedMe={16}" +
            ", _requiredHeartForGacha={17}" +
            ", _backgroundSalesCoefficientResidentOneTripTime={18}" +
            ", _backgroundSalesCoefficientResidentExperience={19}" +
            ", _rankStar1={20}" +
            ", _rankStar2={21}" +
            ", _rankStar3={22}" +
            ", _rankStar4={23}" +
            ", _rankStar5={24}" +
            ", _rankStar6={25}" +
            ", _rankStar7={26}" +
            ", _rankStar8={27}" +
            ", _rankStar9={28}" +
            ", _rankStar10={29}" +
            ", _heartOfInvited={30}" +
            ", _marbleOfInvited={31}" +
            ", _priceOfRandomClothChange={32}" +
            ", _displayNoticeCount={33}" +
            ", _enableReviewPopup={34}" +
            ", _numberOfHeartInReturnPresent={35}" +
            ", _numberOfHeartInReturnRequest={36}" +
            ", _created={37}" +
            ", _modified={38}" +
            ", _sellableInWarehouse={39}" +
            ", _helpMessage={40}" +
            ", _initialResourceName={41}" +
            ", _enableLineAds={42}" +
            ", _morningNoticeMessage={43}" +
            ", _morningNoticeTime={44}" +
            ", _eveningNoticeMessage={45}" +
            ", _eveningNoticeTime={46}" +
            ", _enableGachaStamp={47}" +
            ", _uranaiAdjustmentCoefficient={48}" +
            ", _uranaiDeviatingModeIntervalSeconds={49}" +
            ", _uranaiDeviatingModeProbability={50}" +
            ", _luckyFriendMessage={51}" +
            ", _minimumSecondsSpanMasterDataSync={52}" +
            ", _giftFriendBuildingId={53}" +
            ", _giftFriendMessage={54}" +
            ", _isBillingExit={55}" +
            "]",
            _id,
            _numberOfPassengersOnBus,
            _timeShotenedByAMarble,
            _timeSpanBeeAppeared,
            _timeSpanSalomeAppeared,
            _timeSpanPassengerAppeared,
            _timeSpanConstructionWorkerAppeared,
            _salomeAppearanceProbabilityPercentage,
            _constructionWorkerAppearanceProbabilityPercentage,
            _minimumSecondsSpanStartingPanelShowed,
            _gachaWinWeightOfItems,
            _gachaWinWeightOfCoins,
            _gachaWinWeightOfMarbles,
            _gachaWinWeightOfRabbitCoins,
            _heartGainedByHelpingFriend,
            _heartGainedByHelpingNpcFriend,
            _heartGainedByFriendHelpedMe,
            _requiredHeartForGacha,
            _backgroundSalesCoefficientResidentOneTripTime,
            _backgroundSalesCoefficientResidentExperience,
            _rankStar1,
            _rankStar2,
            _rankStar3,
            _rankStar4,
            _rankStar5,
            _rankStar6,
            _rankStar7,
            _rankStar8,
            _rankStar9,
            _rankStar10,
            _heartOfInvited,
            _marbleOfInvited,
            _priceOfRandomClothChange,
            _displayNoticeCount,
            _enableReviewPopup,
            _numberOfHeartInReturnPresent,
            _numberOfHeartInReturnRequest,
            _created,
            _modified,
            _sellableInWarehouse,
            _helpMessage,
            _initialResourceName,
            _enableLineAds,
            _morningNoticeMessage,
            _morningNoticeTime,
            _eveningNoticeMessage,
            _eveningNoticeTime,
            _enableGachaStamp,
            _uranaiAdjustmentCoefficient,
            _uranaiDeviatingModeIntervalSeconds,
            _uranaiDeviatingModeProbability,
            _luckyFriendMessage,
            _minimumSecondsSpanMasterDataSync,
            _giftFriendBuildingId,
            _giftFriendMessage,
            _isBillingExit
        );
    }
}
