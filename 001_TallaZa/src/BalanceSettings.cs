/*
 * Declares the stored state of BalanceSettings: one protected field per column of the
 * balance_settings table, each tagged with a Column attribute, with the id also tagged PrimaryKey.
 * The Table attribute points the mapping at BalanceSettings.MappedFieldAccessorProvider. Its
 * switches, like Equals, GetHashCode and ToString in BalanceSettings.Properties.cs, list these
 * same fields by their C# names, so renaming a field here has to be matched there. The last field,
 * _minimumSecondsSpanMasterDataSync, carries both DefaultValue(600) and an initializer of 600.
 * Only the initializer sets the value on a new instance, because DefaultValueAttribute assigns
 * nothing, so the two numbers need to be changed together.
 */
using System;
using System.ComponentModel;
using TallaZa.Data;
using TallaZa.Data.SQLite;

[Table("balance_settings", OptIn=true, CheckPrimaryKeyAttribute = true, MappedFieldAccessorProviderType = typeof(BalanceSettings.MappedFieldAccessorProvider))]
public partial class BalanceSettings : IEntity, IIdAssignableEntity {

    /// <summary>
    /// Nullable so that "no id yet" is distinct from id 0. A null here is what makes Id throw and
    /// IdAssigned return false, and the constructor leaves it null. The value-type fields below are
    /// never null; they start at 0 or false.
    /// </summary>
    [Column("id")]
    [PrimaryKey]
    protected int? _id;

    /// <summary>
    /// バスに乗れる人数
    /// </summary>
    [Column("number_of_passengers_on_bus")]
    protected int _numberOfPassengersOnBus;

    /// <summary>
    /// ビー玉ブーストによって短縮される時間（秒）
    /// </summary>
    [Column("time_shotened_by_a_marble")]
    protected int _timeShotenedByAMarble;    

    /// <summary>
    /// buildingのBee出現間隔（秒）
    /// </summary>
    [Column("time_span_bee_appeared")]
    protected int _timeSpanBeeAppeared;

    /// <summary>
    /// buildingのサロメ出現間隔（秒）
    /// </summary>
    [Column("time_span_salome_appeared")]
    protected int _timeSpanSalomeAppeared;

    /// <summary>
    /// buildingの通行人出現間隔（秒）
    /// </summary>
    [Column("time_span_passenger_appeared")]
    protected int _timeSpanPassengerAppeared;

    /// <summary>
    /// buildingの工夫出現間隔（秒）
    /// </summary>
    [Column("time_span_construction_worker_appeared")]
    protected int _timeSpanConstructionWorkerAppeared;

    /// <summary>
    /// サロメ出現フラグ（パーセント）
    /// </summary>
    [Column("salome_appearance_probability_percentage")]
    protected int _salomeAppearanceProbabilityPercentage;

    /// <summary>
    /// 工夫出現フラグ（パーセント）
    /// </summary>
    [Column("construction_worker_appearance_probability_percentage")]
    protected int _constructionWorkerAppearanceProbabilityPercentage;

    /// <summary>
    /// A float column with no description. It is one of five float fields, together with the two
    /// background sales coefficients, _uranaiDeviatingModeProbability and
    /// _minimumSecondsSpanMasterDataSync. Each of these needs a boxed float in its accessor setter
    /// and is compared with == in Equals.
    /// </summary>
    [Column("minimum_seconds_span_starting_panel_showed")]
    protected float _minimumSecondsSpanStartingPanelShowed;

    /// <summary>
    /// ガチャを回して当たるもの：アイテムを当たる確率に対する重さ
    /// </summary>
    [Column("gacha_win_weight_of_items")]
    protected int _gachaWinWeightOfItems;

    /// <summary>
    /// ガチャを回して当たるもの：コインを当たる確率に対する重さ
    /// </summary>
    [Column("gacha_win_weight_of_coins")]
    protected int _gachaWinWeightOfCoins;

    /// <summary>
    /// ガチャを回して当たるもの：ビー玉を当たる確率に対する重さ
    /// </summary>    
    [Column("gacha_win_weight_of_marbles")]
    protected int _gachaWinWeightOfMarbles;    
    
    /// <summary>
    /// ガチャを回して当たるもの：ウサギコインを当たる確率に対する重さ
    /// </summary>  
    [Column("gacha_win_weight_of_rabbit_coins")]
    protected int _gachaWinWeightOfRabbitCoins;

    /// <summary>
    /// ラブパスワード：手伝ったときもらうラブパスワード
    /// </summary>
    [Column("heart_gained_by_helping_friend")]
    protected int _heartGainedByHelpingFriend;

    /// <summary>
    /// ラブパスワード：NPCが手伝ってくれるときもらうラブパスワード
    /// </summary>
    [Column("heart_gained_by_helping_npc_friend")]
    protected int _heartGainedByHelpingNpcFriend;

    /// <summary>
    /// ラブパスワード：友達にパスワードを送る時もらうラブパスワード
    /// </summary>
    [Column("heart_gained_by_friend_helped_me")]
    protected int _heartGainedByFriendHelpedMe;

    /// <summary>
    /// ラブパスワード：ガチャを回したい時に、必要なラブパスワード
    /// </summary>
    [Column("required_heart_for_gacha")]    
    protected int _requiredHeartForGacha;

    /// <summary>
    /// バックグラウン中、売上計算式に使われる係数
    /// </summary>
    [Column("background_sales_coefficient_resident_one_trip_time")]
    protected float _backgroundSalesCoefficientResidentOneTripTime;
    
    /// <summary>
    /// アプリケーション終了中、売上計算式に使われる係数
    /// </summary>
    [Column("background_sales_coefficient_resident_experience")]
    protected float _backgroundSalesCoefficientResidentExperience;
    
    /// <summary>
    /// rank_star1 to rank_star10 are ten independent int columns. Nothing in BalanceSettings
    /// relates them to one another or checks their order, and each one has to be kept individually
    /// in both accessor switches, Equals, GetHashCode and ToString.
    /// </summary>
    [Column("rank_star1")]
    protected int _rankStar1;

    [Column("rank_star2")]
    protected int _rankStar2;

    [Column("rank_star3")]
    protected int _rankStar3;

    [Column("rank_star4")]
    protected int _rankStar4;

    [Column("rank_star5")]
    protected int _rankStar5;

    [Column("rank_star6")]
    protected int _rankStar6;

    [Column("rank_star7")]
    protected int _rankStar7;

    [Column("rank_star8")]
    protected int _rankStar8;

    [Column("rank_star9")]
    protected int _rankStar9;

    [Column("rank_star10")]
    protected int _rankStar10;

    /// <summary>
    /// 呼んだ方がLineにシェアした時獲得できるラブパスワード
    /// </summary>
    [Column("heart_of_invited")]
    protected int _heartOfInvited;

    /// <summary>
    /// 呼ばれた方が招待キャンペンを受けた時獲得できるビー玉
    /// </summary>
    [Column("marble_of_invited")]
    protected int _marbleOfInvited;

    /// <summary>
    /// ランダム服装を変える時掛かる円
    /// </summary>
    [Column("price_of_random_cloth_change")]
    protected int _priceOfRandomClothChange;

    /// <summary>
    /// Noticeが表示できる数
    /// </summary>
    [Column("display_notice_count")]
    protected int _displayNoticeCount;
    
    /// <summary>
    /// 自動レビュー機能
    /// </summary>
    [Column("enable_review_popup")]
    protected int _enableReviewPopup;

    /// <summary>
    /// バレンタイン・カレンダーのラブパスワードを逆の回数
    /// </summary>
    [Column("number_of_heart_in_return_present")]
    protected int _numberOfHeartInReturnPresent;
    
    /// <summary>
    /// バレンタイン・カレンダーのラブパスワードを逆の時必要なラブパスワード
    /// </summary>
    [Column("number_of_heart_in_return_request")]
    protected int _numberOfHeartInReturnRequest;

    /// <summary>
    /// Created and modified are nullable DateTime fields and take part in Equals. Two instances
    /// with identical settings but different timestamps therefore compare unequal.
    /// </summary>
    [Column("created")]
    protected DateTime? _created;

    /// <summary>
    /// Like _created, this stays null on a new instance, and nothing in BalanceSettings updates it
    /// when another field changes.
    /// </summary>
    [Column("modified")]
    protected DateTime? _modified;

    /// <summary>
    /// 倉庫でリソース売却可能かどうか
    /// </summary>
    [Column("sellable_in_warehouse")]
    protected bool _sellableInWarehouse;

    /// <summary>
    /// help_message
    /// </summary>
    [Column("help_message")]
    protected string _helpMessage;

    /// <summary>
    /// initial_resource_name
    /// </summary>
    [Column("initial_resource_name")]
    protected string _initialResourceName;

    /// <summary>
    /// enable_line_ads
    /// </summary>
    [Column("enable_line_ads")]
    protected int _enableLineAds;

    /// <summary>
    /// morning_notice_message
    /// </summary>
    [Column("morning_notice_message")]
    protected string _morningNoticeMessage;

    /// <summary>
    /// morning_notice_time
    /// </summary>
    [Column("morning_notice_time")]
    protected TimeSpan? _morningNoticeTime;

    /// <summary>
    /// evening_notice_message
    /// </summary>
    [Column("evening_notice_message")]
    protected string _eveningNoticeMessage;

    /// <summary>
    /// evening_notice_time
    /// </summary>
    [Column("evening_notice_time")]
    protected TimeSpan? _eveningNoticeTime;
        
    /// <summary>
    /// enable_gacha_stamp
    /// </summary>
    [Column("enable_gacha_stamp")]
    protected bool _enableGachaStamp;

    /// <summary>
    /// uranai_adjustment_coefficient
    /// </summary>
    [Column("uranai_adjustment_coefficient")]
    protected int _uranaiAdjustmentCoefficient;

    /// <summary>
    /// uranai_deviating_mode_interval_seconds
    /// </summary>
    [Column("uranai_deviating_mode_interval_seconds")]
    protected int _uranaiDeviatingModeIntervalSeconds;

    /// <summary>
    /// uranai_deviating_mode_probability
    /// </summary>
    [Column("uranai_deviating_mode_probability")]
    protected float _uranaiDeviatingModeProbability;

    /// <summary>
    /// lucky_friend_message
    /// </summary>
    [Column("lucky_friend_message")]
    protected string _luckyFriendMessage;

    /// <summary>
    /// gift_friend_building_id
    /// </summary>
    [Column("gift_friend_building_id")]
    protected int? _giftFriendBuildingId;

    /// <summary>
    /// gift_friend_message
    /// </summary>
    [Column("gift_friend_message")]
    protected string _giftFriendMessage;

    /// <summary>
    /// A bool column with no description. A new instance starts with it false, and its accessor
    /// setter rejects a null value with NullReferenceException while unboxing.
    /// </summary>
    [Column("is_billing_exit")]
    protected bool _isBillingExit;

    /// <summary>
    /// ゲーム開始時、MasterDataをサーバから取る間隔
    /// </summary>
    [DefaultValue(600)]
    [Column("minimum_seconds_span_master_data_sync")]
    protected float _minimumSecondsSpanMasterDataSync = 600;
}
