/*
 * Hands out one read delegate and one write delegate per field of BalanceSettings, chosen by the
 * field's name. The Table attribute on BalanceSettings names this nested type as its
 * MappedFieldAccessorProviderType, which ties these delegates to the column fields declared in
 * BalanceSettings.cs. GetGetFunc and GetSetFunc switch over the same underscore-prefixed field
 * names, with one case per field, and a name that matches no case throws. Each returned delegate
 * takes the entity as object and casts it to BalanceSettings, so it has to be given a
 * BalanceSettings instance. Adding, renaming or retyping a field means editing both switches in
 * step.
 */
using System;
using TallaZa.Data;
using TallaZa.Data.SQLite;

public partial class BalanceSettings {
    /// <summary>
    /// Because it is nested inside BalanceSettings, this private class can read and write the
    /// protected fields directly, and the lambdas below do exactly that instead of going through
    /// the public properties. As a result the Id getter's unassigned check is bypassed here, and an
    /// unset _id reads back as null rather than throwing InvalidOperationException.
    /// </summary>
    private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider {
        public MappedFieldAccessorProvider() {
        }

        /// <summary>
        /// Returns a getter for the field named by propOrFieldInfo.Name. Only Name is consulted,
        /// and string switch matching is exact and case-sensitive, so "_Id", or the column name
        /// "id", falls through to the exception. Value-type fields come back boxed. Calling the
        /// delegate with an object that is not a BalanceSettings throws InvalidCastException from
        /// the cast, and a null object throws NullReferenceException on the field read.
        /// </summary>
        public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo) {
            switch(propOrFieldInfo.Name) {
                // _id is int?, so an unassigned id boxes to a null reference rather than a boxed
                // zero, while an id of 7 comes back as a boxed int 7.
                case "_id": return (obj) => ((BalanceSettings)obj)._id;
                case "_numberOfPassengersOnBus": return (obj) => ((BalanceSettings)obj)._numberOfPassengersOnBus;
                case "_timeShotenedByAMarble": return (obj) => ((BalanceSettings)obj)._timeShotenedByAMarble;
                case "_timeSpanBeeAppeared": return (obj) => ((BalanceSettings)obj)._timeSpanBeeAppeared;
                case "_timeSpanSalomeAppeared": return (obj) => ((BalanceSettings)obj)._timeSpanSalomeAppeared;
                case "_timeSpanPassengerAppeared": return (obj) => ((BalanceSettings)obj)._timeSpanPassengerAppeared;
                case "_timeSpanConstructionWorkerAppeared": return (obj) => ((BalanceSettings)obj)._timeSpanConstructionWorkerAppeared;
                case "_salomeAppearanceProbabilityPercentage": return (obj) => ((BalanceSettings)obj)._salomeAppearanceProbabilityPercentage;
                case "_constructionWorkerAppearanceProbabilityPercentage": return (obj) => ((BalanceSettings)obj)._constructionWorkerAppearanceProbabilityPercentage;
                case "_minimumSecondsSpanStartingPanelShowed": return (obj) => ((BalanceSettings)obj)._minimumSecondsSpanStartingPanelShowed;
                case "_gachaWinWeightOfItems": return (obj) => ((BalanceSettings)obj)._gachaWinWeightOfItems;
                case "_gachaWinWeightOfCoins": return (obj) => ((BalanceSettings)obj)._gachaWinWeightOfCoins;
                case "_gachaWinWeightOfMarbles": return (obj) => ((BalanceSettings)obj)._gachaWinWeightOfMarbles;
                case "_gachaWinWeightOfRabbitCoins": return (obj) => ((BalanceSettings)obj)._gachaWinWeightOfRabbitCoins;
                case "_heartGainedByHelpingFriend": return (obj) => ((BalanceSettings)obj)._heartGainedByHelpingFriend;
                case "_heartGainedByHelpingNpcFriend": return (obj) => ((BalanceSettings)obj)._heartGainedByHelpingNpcFriend;
                case "_heartGainedByFriendHelpedMe": return (obj) => ((BalanceSettings)obj)._heartGainedByFriendHelpedMe;
                case "_requiredHeartForGacha": return (obj) => ((BalanceSettings)obj)._requiredHeartForGacha;
                case "_backgroundSalesCoefficientResidentOneTripTime": return (obj) => ((BalanceSettings)obj)._backgroundSalesCoefficientResidentOneTripTime;
                case "_backgroundSalesCoefficientResidentExperience": return (obj) => ((BalanceSettings)obj)._backgroundSalesCoefficientResidentExperience;
                case "_rankStar1": return (obj) => ((BalanceSettings)obj)._rankStar1;
                case "_rankStar2": return (obj) => ((BalanceSettings)obj)._rankStar2;
                case "_rankStar3": return (obj) => ((BalanceSettings)obj)._rankStar3;
                case "_rankStar4": return (obj) => ((BalanceSettings)obj)._rankStar4;
                case "_rankStar5": return (obj) => ((BalanceSettings)obj)._rankStar5;
                case "_rankStar6": return (obj) => ((BalanceSettings)obj)._rankStar6;
                case "_rankStar7": return (obj) => ((BalanceSettings)obj)._rankStar7;
                case "_rankStar8": return (obj) => ((BalanceSettings)obj)._rankStar8;
                case "_rankStar9": return (obj) => ((BalanceSettings)obj)._rankStar9;
                case "_rankStar10": return (obj) => ((BalanceSettings)obj)._rankStar10;
                case "_heartOfInvited": return (obj) => ((BalanceSettings)obj)._heartOfInvited;
                case "_marbleOfInvited": return (obj) => ((BalanceSettings)obj)._marbleOfInvited;
                case "_priceOfRandomClothChange": return (obj) => ((BalanceSettings)obj)._priceOfRandomClothChange;
                case "_displayNoticeCount": return (obj) => ((BalanceSettings)obj)._displayNoticeCount;
                case "_enableReviewPopup": return (obj) => ((BalanceSettings)obj)._enableReviewPopup;
                case "_numberOfHeartInReturnPresent": return (obj) => ((BalanceSettings)obj)._numberOfHeartInReturnPresent;
                case "_numberOfHeartInReturnRequest": return (obj) => ((BalanceSettings)obj)._numberOfHeartInReturnRequest;
                // _created and _modified are DateTime?, so the getter yields null for an unset
                // timestamp and a boxed DateTime otherwise. The TimeSpan? notice times and the
                // int? _giftFriendBuildingId behave the same way.
                case "_created": return (obj) => ((BalanceSettings)obj)._created;
                case "_modified": return (obj) => ((BalanceSettings)obj)._modified;
                case "_sellableInWarehouse": return (obj) => ((BalanceSettings)obj)._sellableInWarehouse;
                case "_helpMessage": return (obj) => ((BalanceSettings)obj)._helpMessage;
                case "_initialResourceName": return (obj) => ((BalanceSettings)obj)._initialResourceName;
                case "_enableLineAds": return (obj) => ((BalanceSettings)obj)._enableLineAds;
                case "_morningNoticeMessage": return (obj) => ((BalanceSettings)obj)._morningNoticeMessage;
                case "_morningNoticeTime": return (obj) => ((BalanceSettings)obj)._morningNoticeTime;
                case "_eveningNoticeMessage": return (obj) => ((BalanceSettings)obj)._eveningNoticeMessage;
                case "_eveningNoticeTime": return (obj) => ((BalanceSettings)obj)._eveningNoticeTime;
                case "_enableGachaStamp": return (obj) => ((BalanceSettings)obj)._enableGachaStamp;
                case "_uranaiAdjustmentCoefficient": return (obj) => ((BalanceSettings)obj)._uranaiAdjustmentCoefficient;
                case "_uranaiDeviatingModeIntervalSeconds": return (obj) => ((BalanceSettings)obj)._uranaiDeviatingModeIntervalSeconds;
                case "_uranaiDeviatingModeProbability": return (obj) => ((BalanceSettings)obj)._uranaiDeviatingModeProbability;
                case "_luckyFriendMessage": return (obj) => ((BalanceSettings)obj)._luckyFriendMessage;
                // This case sits between _luckyFriendMessage and _giftFriendBuildingId, following
                // the order used in Equals and ToString rather than the declaration order, where
                // this field comes last. The order of cases has no effect on behaviour.
                case "_minimumSecondsSpanMasterDataSync": return (obj) => ((BalanceSettings)obj)._minimumSecondsSpanMasterDataSync;
                case "_giftFriendBuildingId": return (obj) => ((BalanceSettings)obj)._giftFriendBuildingId;
                case "_giftFriendMessage": return (obj) => ((BalanceSettings)obj)._giftFriendMessage;
                case "_isBillingExit": return (obj) => ((BalanceSettings)obj)._isBillingExit;
            }
            // Reached only when no case matched. The message carries the unmatched name, for
            // example "not supported field: _foo".
            throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
        }

        /// <summary>
        /// Returns a setter for the named field. Each setter unboxes val with a cast to the field's
        /// exact declared type, and unboxing never converts between types. So a boxed long 5 for an
        /// int field, or a boxed double for a float field, throws InvalidCastException instead of
        /// narrowing. A null val is accepted only by the string and nullable fields.
        /// </summary>
        public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo) {
            switch(propOrFieldInfo.Name) {
                // The cast here is to int even though _id is int?, so val must be a boxed int. A
                // null val throws NullReferenceException while unboxing, which means this delegate
                // can assign an id but cannot clear one.
                case "_id": return (obj, val) => { ((BalanceSettings)obj)._id = (int)val; };
                case "_numberOfPassengersOnBus": return (obj, val) => { ((BalanceSettings)obj)._numberOfPassengersOnBus = (int)val; };
                case "_timeShotenedByAMarble": return (obj, val) => { ((BalanceSettings)obj)._timeShotenedByAMarble = (int)val; };
                case "_timeSpanBeeAppeared": return (obj, val) => { ((BalanceSettings)obj)._timeSpanBeeAppeared = (int)val; };
                case "_timeSpanSalomeAppeared": return (obj, val) => { ((BalanceSettings)obj)._timeSpanSalomeAppeared = (int)val; };
                case "_timeSpanPassengerAppeared": return (obj, val) => { ((BalanceSettings)obj)._timeSpanPassengerAppeared = (int)val; };
                case "_timeSpanConstructionWorkerAppeared": return (obj, val) => { ((BalanceSettings)obj)._timeSpanConstructionWorkerAppeared = (int)val; };
                case "_salomeAppearanceProbabilityPercentage": return (obj, val) => { ((BalanceSettings)obj)._salomeAppearanceProbabilityPercentage = (int)val; };
                case "_constructionWorkerAppearanceProbabilityPercentage": return (obj, val) => { ((BalanceSettings)obj)._constructionWorkerAppearanceProbabilityPercentage = (int)val; };
                // Float fields need a boxed float: a boxed 2.5 double fails the cast, while a
                // boxed 2.5f succeeds. The same applies to the other float fields below.
                case "_minimumSecondsSpanStartingPanelShowed": return (obj, val) => { ((BalanceSettings)obj)._minimumSecondsSpanStartingPanelShowed = (float)val; };
                case "_gachaWinWeightOfItems": return (obj, val) => { ((BalanceSettings)obj)._gachaWinWeightOfItems = (int)val; };
                case "_gachaWinWeightOfCoins": return (obj, val) => { ((BalanceSettings)obj)._gachaWinWeightOfCoins = (int)val; };
                case "_gachaWinWeightOfMarbles": return (obj, val) => { ((BalanceSettings)obj)._gachaWinWeightOfMarbles = (int)val; };
                case "_gachaWinWeightOfRabbitCoins": return (obj, val) => { ((BalanceSettings)obj)._gachaWinWeightOfRabbitCoins = (int)val; };
                case "_heartGainedByHelpingFriend": return (obj, val) => { ((BalanceSettings)obj)._heartGainedByHelpingFriend = (int)val; };
                case "_heartGainedByHelpingNpcFriend": return (obj, val) => { ((BalanceSettings)obj)._heartGainedByHelpingNpcFriend = (int)val; };
                case "_heartGainedByFriendHelpedMe": return (obj, val) => { ((BalanceSettings)obj)._heartGainedByFriendHelpedMe = (int)val; };
                case "_requiredHeartForGacha": return (obj, val) => { ((BalanceSettings)obj)._requiredHeartForGacha = (int)val; };
                case "_backgroundSalesCoefficientResidentOneTripTime": return (obj, val) => { ((BalanceSettings)obj)._backgroundSalesCoefficientResidentOneTripTime = (float)val; };
                case "_backgroundSalesCoefficientResidentExperience": return (obj, val) => { ((BalanceSettings)obj)._backgroundSalesCoefficientResidentExperience = (float)val; };
                case "_rankStar1": return (obj, val) => { ((BalanceSettings)obj)._rankStar1 = (int)val; };
                case "_rankStar2": return (obj, val) => { ((BalanceSettings)obj)._rankStar2 = (int)val; };
                case "_rankStar3": return (obj, val) => { ((BalanceSettings)obj)._rankStar3 = (int)val; };
                case "_rankStar4": return (obj, val) => { ((BalanceSettings)obj)._rankStar4 = (int)val; };
                case "_rankStar5": return (obj, val) => { ((BalanceSettings)obj)._rankStar5 = (int)val; };
                case "_rankStar6": return (obj, val) => { ((BalanceSettings)obj)._rankStar6 = (int)val; };
                case "_rankStar7": return (obj, val) => { ((BalanceSettings)obj)._rankStar7 = (int)val; };
                case "_rankStar8": return (obj, val) => { ((BalanceSettings)obj)._rankStar8 = (int)val; };
                case "_rankStar9": return (obj, val) => { ((BalanceSettings)obj)._rankStar9 = (int)val; };
                case "_rankStar10": return (obj, val) => { ((BalanceSettings)obj)._rankStar10 = (int)val; };
                case "_heartOfInvited": return (obj, val) => { ((BalanceSettings)obj)._heartOfInvited = (int)val; };
                case "_marbleOfInvited": return (obj, val) => { ((BalanceSettings)obj)._marbleOfInvited = (int)val; };
                case "_priceOfRandomClothChange": return (obj, val) => { ((BalanceSettings)obj)._priceOfRandomClothChange = (int)val; };
                case "_displayNoticeCount": return (obj, val) => { ((BalanceSettings)obj)._displayNoticeCount = (int)val; };
                // _enableReviewPopup, like _enableLineAds, is an int field, so its setter needs a
                // boxed int. A boxed bool true throws InvalidCastException.
                case "_enableReviewPopup": return (obj, val) => { ((BalanceSettings)obj)._enableReviewPopup = (int)val; };
                case "_numberOfHeartInReturnPresent": return (obj, val) => { ((BalanceSettings)obj)._numberOfHeartInReturnPresent = (int)val; };
                case "_numberOfHeartInReturnRequest": return (obj, val) => { ((BalanceSettings)obj)._numberOfHeartInReturnRequest = (int)val; };
                // Casting to DateTime? lets a null val clear the timestamp. A boxed DateTime also
                // unboxes into the nullable, so both forms are accepted.
                case "_created": return (obj, val) => { ((BalanceSettings)obj)._created = (DateTime?)val; };
                case "_modified": return (obj, val) => { ((BalanceSettings)obj)._modified = (DateTime?)val; };
                // Bool fields reject null, because unboxing a null val to bool throws
                // NullReferenceException. Only a boxed true or false is accepted.
                case "_sellableInWarehouse": return (obj, val) => { ((BalanceSettings)obj)._sellableInWarehouse = (bool)val; };
                // (string)val is a reference cast, so null passes through and leaves the field
                // null, while any non-string object throws InvalidCastException.
                case "_helpMessage": return (obj, val) => { ((BalanceSettings)obj)._helpMessage = (string)val; };
                case "_initialResourceName": return (obj, val) => { ((BalanceSettings)obj)._initialResourceName = (string)val; };
                case "_enableLineAds": return (obj, val) => { ((BalanceSettings)obj)._enableLineAds = (int)val; };
                case "_morningNoticeMessage": return (obj, val) => { ((BalanceSettings)obj)._morningNoticeMessage = (string)val; };
                case "_morningNoticeTime": return (obj, val) => { ((BalanceSettings)obj)._morningNoticeTime = (TimeSpan?)val; };
                case "_eveningNoticeMessage": return (obj, val) => { ((BalanceSettings)obj)._eveningNoticeMessage = (string)val; };
                case "_eveningNoticeTime": return (obj, val) => { ((BalanceSettings)obj)._eveningNoticeTime = (TimeSpan?)val; };
                case "_enableGachaStamp": return (obj, val) => { ((BalanceSettings)obj)._enableGachaStamp = (bool)val; };
                case "_uranaiAdjustmentCoefficient": return (obj, val) => { ((BalanceSettings)obj)._uranaiAdjustmentCoefficient = (int)val; };
                case "_uranaiDeviatingModeIntervalSeconds": return (obj, val) => { ((BalanceSettings)obj)._uranaiDeviatingModeIntervalSeconds = (int)val; };
                case "_uranaiDeviatingModeProbability": return (obj, val) => { ((BalanceSettings)obj)._uranaiDeviatingModeProbability = (float)val; };
                case "_luckyFriendMessage": return (obj, val) => { ((BalanceSettings)obj)._luckyFriendMessage = (string)val; };
                // Writing through this setter replaces the 600 that the field initializer puts
                // into every new instance.
                case "_minimumSecondsSpanMasterDataSync": return (obj, val) => { ((BalanceSettings)obj)._minimumSecondsSpanMasterDataSync = (float)val; };
                // int? accepts either null or a boxed int, so this setter can clear the building
                // id, unlike the _id setter above.
                case "_giftFriendBuildingId": return (obj, val) => { ((BalanceSettings)obj)._giftFriendBuildingId = (int?)val; };
                case "_giftFriendMessage": return (obj, val) => { ((BalanceSettings)obj)._giftFriendMessage = (string)val; };
                case "_isBillingExit": return (obj, val) => { ((BalanceSettings)obj)._isBillingExit = (bool)val; };
            }
            // This is the same fallthrough as in the getter switch. A field present in one switch
            // but missing from the other makes only one of the two calls throw for that name.
            throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
        }
    }
}
