using System;

/// <summary>
/// 支払場所のコード
/// </summary>
public enum PaymentPlaceCode
{
    /// <summary>
    /// C# has no octal literals, so 00 is plain decimal 0, as is 0 in V400's (00 &lt;&lt; 0). The
    /// other codes step by 10, from 30 up to 180.
    /// </summary>
    NONE               = 00, // デフォルト
    MISSION            = 30, // ミッション報酬
    FORTUNE            = 40, // 占い
    LINE_COIN_GATEWAY  = 50, // LINE コインゲートウェイ
    REVIEW_REWARD      = 60, // レビュー報酬
    LEVEL_UP           = 70, // 建物、ストリートレベル
    NOTICE_INCENTIVE   = 80, // お知らせインセンティブ
    HARAPEKO_REWARD    = 90, // はらぺこレベルバトル報酬
    COMPENSATION       = 100, // 補償
    SLOT               = 110, // スロットマシン
    LOGIN_BONUS        = 120, // ログインボーナス
    INVITE_REWARD      = 130, // 招待イベント報酬
    ADS_REWARD         = 140, // 動画
    SELL               = 150, // 売却
    GACHA_STAMP        = 160, // 倉庫内からのガチャ
    LUCKY_FRIEND       = 170, // Lucky Friend報酬
    TAKARAKUJI         = 180, // 宝くじ報酬
}

/// <summary>
/// Values are grouped by hundreds: 1-3 for egg and larva actions, 101-103 for adult actions,
/// 201-211 for screens outside the street. A new tag belongs in its group's range.
/// </summary>
public enum PetAnimationTag
{
    None = 0,

    // 「卵・幼体アクション」
    EggLarvaActionTsunTsun = 1,
    EggLarvaActionNadeNade = 2,
    EggLarvaActionItem     = 3,

    // 「成体アクション」
    AdultActionKochoKocho = 101,
    AdultActionPenPen     = 102,
    AdultActionItem       = 103,

    // 「ストリート外アクション」
    WaitOnAlchemyUI                    = 201,
    WaitOnSelectionUI                  = 202,
    WaitOnActionUI                     = 203,
    EvolvingOnAlchemyUI                = 204,
    WaitOnSidePanelUI                  = 205,
    WaitOnDiaryUI                      = 206,
    WaitOnNoticeUI                     = 207,
    PictureBookOpenUI                  = 208,
    PictureBookCloseUI                 = 209,
    EvolutionCompletedOnEvolutionUI    = 210,
    EvolutionCompletableOnAlchemyUI    = 211,
}

/// <summary>
/// TsunTsun is 2 in both this enum and PetSoundEffectTag. NadeNade (3 here, 4 there) and KochoKocho
/// (4 here, 3 there) differ, so a cast between the two enums by value picks the wrong sound.
/// </summary>
public enum PetCrySoundTag
{
    None = 0,

    DefaultCry = 1,

    // 卵・幼体のアクション
    TsunTsun = 2,
    NadeNade = 3,

    // 大人のアクション
    KochoKocho = 4,
    PenPen     = 5,
    Feed       = 6,

    TakeOut            = 7,
    GoToFriendStreet   = 8,
}

public enum PetForm
{
    /// <summary>
    /// Egg 1 and Larva 2 equal pet_status's Egg and Larva. Value 3 is Adult here but WalkInStreet
    /// in pet_status.
    /// </summary>
    None = 0,
    Egg = 1,
    Larva = 2,
    Adult = 3,
    /// <summary>
    /// The only negative member. It is declared last, but sorting by value puts it first.
    /// </summary>
    Undecidable = -1,
}

public enum PetSoundEffectTag
{
    None = 0,

    GetEgg    = 1,
    // 卵・幼体のアクション
    TsunTsun = 2,
    KochoKocho = 3,
    NadeNade = 4,
    // 大人のアクション
    PenPen = 5,

    // ごはんをあげる
    FeedToEgg = 6,
    FeedToLarva = 7,
    FeedToAdult = 8,
    StartOfEvolutionToLarva = 9,
    EndOfEvolutionToLarva = 10,
    StartOfEvolutionToAdult = 11,
    EndOfEvolutionToAdult = 12,
    /// <summary>
    /// U字溝にごはんをあげるアニメーションの動作音
    /// </summary>
    FeedAnimationToFlask = 13,
    /// <summary>
    /// 丸溝にごはんをあげるアニメーションの動作音
    /// </summary>
    FeedAnimationToTube = 14,
}

public enum PetVisitNoticeType{
	None = 0,
	FriendPetHasVisitedToMyStreet = 1,
	MyPetHasGoneHome = 2,
	MyPetHasLost = 3,
}

/// <summary>
/// ペット訪問情報取得ステータス
/// </summary>
[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum PetVisitReadStatus
{
    /// <summary>
    /// 未読
    /// </summary>
    UNREAD = 0,
    /// <summary>
    /// ロストお知らせ読み込み済み
    /// </summary>
    LOST_MESSAGE_READ = 1,
    /// <summary>
    /// 全ての情報を読込済み
    /// </summary>
    ALL_READ = 2,
}

/// <summary>
/// データリセットの状態
/// </summary>
public enum PlayerDataResetState
{
    /// <summary>
    /// 何もしてない
    /// </summary>
    None,
    /// <summary>
    /// 確認ダイアログ表示中
    /// </summary>
    Confirming,
    /// <summary>
    /// リセット中
    /// </summary>
    Resetting,
}

/// <summary>
/// There is no member for 0. A zero-initialized field or default(T) matches none of the names. The
/// same holds for the enums that start at 1 further down, such as PlayerHarapekoStatus,
/// PlayerPetVisitStatus, missions_status, players_status and player_real_money_transactions_result.
/// </summary>
public enum PlayerHadItemUsedType
{
    Mission = 1,
    Building = 2,
    Sale = 3,
    Other = 4,
}

public enum PlayerHarapekoFeedHistoryKind
{
    FedByMe = 1,
    FedByFriendWithAsk = 2,
    FedByFriendWithoutAsk = 3,
}

public enum PlayerHarapekoStatus
{
    Hungry = 1,
    FullyFed = 2,
    TimeUp = 3,
}

[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum PlayerPetVisitStatus
{
    STATUS_GO_OUT = 1,
    STATUS_GO_HOME = 2,
}

public enum PostType
{
	TypeAorB = 0,
	TypeC = 1,
	TypeD = 2,
}

public enum ProgressBarType
{
    Unknown = 0,
    WaterWheel = 1,
    Tree = 2,
    Flower = 3,
    Mushroom = 4,
    Stone = 5,
}

public enum ResidentEventType
{
    LoveLove = 0,
}

public enum ResidentIconType
{
    None        = 0,
    Birthday    = 1,
    LackOfGoods = 2,
    LackOfFoods = 3,
    LackOfLeisure = 4,
    Hello       = 5,
    Quest       = 6,
    ThankYou    = 7,
    LookingForShop = 8,
    LookingForOther = 9,
    JheonHelp = 10,
    Riding = 11,
}

// SE9AssetBundleErrorCode stands twice. The copy built is the one in SE9AssetBundleError.cs, beside the
// error class that sets these codes and names them in its messages: no code stores, sends or compares
// their numbers (only the names, in == tests and ToString), so that copy's numbering (Unknown last) is
// kept and this one, with Unknown = 1, is left out of the build.
#if SE9_ASSET_BUNDLE_ERROR_CODE_COPY_IN_EVENTS
public enum SE9AssetBundleErrorCode
{
    None                    = 0,
    Unknown                 = 1,
    InvalidArgument         = 2,
    EmptyDownloadData       = 3,
    RemoteResourceNotFound  = 4,
    NetworkError            = 5,
    DiskIOError             = 6,
    UnknownHttpError        = 7,
    LocalDownloadFailed     = 8,

    AssetBundleFileCorrupted = 9, // AssetBundle import 失敗
    DownloadCancelled       = 10,
}
#endif

public enum SE9UIWindowState
{
    Ready,
    Opening,
    Opened,
    Closing,
    /// <summary>A closed window goes back to Ready (SE9UIWindow.Reset), so Closed is Ready.</summary>
    Closed = Ready,
}

/// <summary>
/// PATH ends with '/', so appending a name gives a path directly, e.g. "AssetFile/" + LOFT_NAME =
/// "AssetFile/LoftSceneComposition".
/// </summary>
public static class SceneConfigName
{
    public const string PATH = "AssetFile/";

    public const string LOFT_NAME = "LoftSceneComposition";

    public const string FOREST_NAME = "ForestSceneComposition";

    public const string Craft_NAME = "CraftSceneComposition";

    public const string Sweets_NAME = "SweetsSceneComposition";

    public const string Warehouse_NAME = "WarehouseComposition";
}

public enum SectionListDirection 
{
	LEFT,
	RIGHT,
}

public interface ShopBuyRejectionCause
{
    ShopBuyRejectionCauseType CauseType { get; }
}

/// <summary>
/// Members take 0-5 in order, so a zero-initialized value reads as LevelConditionNotSatisfied.
/// </summary>
public enum ShopBuyRejectionCauseType
{
    LevelConditionNotSatisfied,
    MissionConditionNotSatisfied,
    DisplayConditionNotSatisfied,
    CouldNotPayPrice,
    NoAvailableSections,
    ReachedToPossessionsLimit,
}

/// <summary>
/// A const value is copied into the code that reads it when that code compiles. Code built
/// separately keeps the old number until it is rebuilt.
/// </summary>
public static class SpecialBuildingsConstants
{
    public const int MOUNTAIN_ENTRANCE_ID = 10000;
}

/// <summary>
/// Non..Sub take 0-4, so Mix 1 through Sub 4 equal MixColor..SubColor in SsShaderType. Example:
/// (int)Add &lt;&lt; AlphaShift = 3 &lt;&lt; 4 = 48 = AddAlpha. Reordering these members breaks
/// that match.
/// </summary>
public enum SsAlphaBlendOperation          ///< アルファブレンディング方式.
{
    Non,		///< なし.
    Mix,		///< ミックス.
    Mul,		///< 乗算.
    Add,		///< 加算.
    Sub,		///< 減算.
    /// <summary>
    /// Num follows Sub, so it is 5 and counts the operations before it.
    /// </summary>
    Num,		///<  for internal use
}

/// <summary>
/// Each version is major &lt;&lt; 16 plus a minor part. V100 adds its minor at bit 0, the others at
/// bit 8. The values still rise with the version: V100 65648, V199 104704, V200 131072, V300
/// 196608, V315 201984, V320 204800, V332 209408, V400 262144. Ordering comparisons such as &gt;=
/// V300 therefore follow release order. A new member must keep that rise.
/// </summary>
public enum SsAnimeFormatVersion ///< Animeフォーマットのバージョン
{
    /// N方式合成、ターゲット属性廃止、テクスチャ座標・アンカー追加、最終ビルド時刻追加、データ実行時変更.
    V100 = (1 << 16) + (0x70 << 0),
    /// アニメの相対パーツインデックス化.
    V199 = (1 << 16) + (0x99 << 8),
    /// 特殊パーツに音声追加最終ビルド時刻削除.
    V200 = (2 << 16) + (0 << 0),
    /// 大型化(16bit->32bit).
    V300 = (3 << 16) + (0 << 0),
    /// 起動時データ生成廃止、UserData型変更、パーツ無効、V300相当.
    V315 = (3 << 16) + (0x15 << 8),  ///< 3.15
    /// セルの原点、32bit値→不要なし,  ユーザー属性、32bit値→不要な16bit部削除, 頂点属性、を追加.
    V320 = (3 << 16) + (0x20 << 8),  ///< 3.20
    /// SSAnimation、Rev10(非圧縮)、数値型：ffloatで4バイト固定 / カーブデータ型：INTP-CURV.
    V332 = (3 << 16) + (0x32 << 8),  ///< 3.32
    /// SSAnimation、Rev11(16ByteAlign)、数値型：Varianceで可変、未指定項目：省略 / カーブデータ型：INTP-AT33.
    V400 = (4 << 16) + (00 << 0),  ///< 4.0
}

public enum SsAnimePlayDirection     ///< アニメーション再生方向(=目標状態).
{
    Forward,		///< 0 -> 0x99 正再生.
    Reverse,		///< 0x99 -> 0 逆再生.
    RoundTrip,		///< 0 -> 0x99 -> 0 往復.
    ReverseRoundTrip,		///< 0x99 -> 00 -> 0x99 復路.
}

public interface SsAttrValue
{
    bool HasValue
    {
        get;
    }

    int RefKeyIndex
    {
        get;
        set;
    }

    void SetValue(object v);

}

public interface SsAttrValueInterface
{
    SsAttrValueInterface Clone();
}

/// <summary>
/// Same 0-4 numbering as SsAlphaBlendOperation. Mix..Sub equal MixColor..SubColor in SsShaderType,
/// so declaration order must stay as is.
/// </summary>
public enum SsColorBlendOperation      ///< カラーブレンド方式.
{
    Non,		///< なし.
    Mix,		///< ミックス.
    Mul,		///< 乗算.
    Add,		///< 加算.
    Sub,		///< 減算.
    Num,		///<  for internal use
}

public enum SsColorBlendTarget         ///< カラーブレンド対象.
{
    None,		///< なし.
    Overall,	///< フィールド全体.
    Vertex,		///< 頂点ごと.
    Num,
}

public enum SsInheritanceType
{
    Parent,
    Self,
    Num,
}

public interface SsInterpolatable
{
    SsInterpolatable GetInterpolated(SsCurveParams curve, float time, SsInterpolatable startValue, SsInterpolatable endValue, int startTime, int endTime);
    SsInterpolatable Interpolate(SsCurveParams curve, float time, SsInterpolatable startValue, SsInterpolatable endValue, int startTime, int endTime);
}

public enum SsInterpolationType  ///< 補間方式.
{
    None = 0,		///< 無し	(int, bool, String)
    Linear,			///< 直線					単純な直線による補間	(Flaot,Double)
    Hermite,		///< ３次エルミート曲線	曲線による補間			(Flaot,Double)
    Bezier,			///< ベジェ曲線			曲線による補間　	 	(Flaot,Double)
    Num,
}

public enum SsKeyAttr
{
    PosX,
    PosY,
    Angle,
    ScaleX,
    ScaleY,
    Trans,
    Prio,
    FlipH,
    FlipV,
    Hide,
    PartsCol,
    PartsPal,
    Vertex,
    User,
    Sound,

    ImageOffsetX,
    ImageOffsetY,
    ImageOffsetW,
    ImageOffsetH,
    OriginOffsetX,
    OriginOffsetY,
    /// <summary>
    /// Num takes the next value after OriginOffsetY, which is 21. It equals the number of
    /// attributes before it. A member added after Num is not counted, and one added before it
    /// raises Num.
    /// </summary>
    Num,
}

public enum SsKeyCastType
{
    Int,
    Float,
    Bool,
    Hex,
    Degree,
    Other,
    Num,
}

public interface SsKeyFrameInterface
{
        SsKeyValueType ValueType
        {
            get;
            set;
        }

        int Time
        {
            get;
            set;
        }

        object ObjectValue
        {
            get;
            set;
        }

	bool EqualsValue(SsKeyFrameInterface rhs);

	SsCurveParams Curve
	{
		get;
		set;
	}
}

public enum SsKeyValueType
{
    Data,
    Param,
    Point,
    Palette,
    Color,
    Vertex,
    User,
    Sound,
    /// <summary>
    /// Num is 8, one past Sound, and counts the value types before it.
    /// </summary>
    Num,
}

/// <summary>
/// Mul is 1, and 1 &lt;&lt; MatColShift = 256 = MulMatColor.
/// </summary>
public enum SsMaterialColorBlendOperation      ///< マテリアルカラーブレンド方式.
{
    Non,		///< なし.
    Mul,		///< 乗算.
    Num,		///<  for internal use
}

public enum SsPartType
{
    Normal,
    Root,
    Null,
    Bound,
    Sound,
    Num,
}

/// <summary>
/// Same encoding as SsAnimeFormatVersion, with equal values for the shared names (V300 = 196608,
/// V332 = 209408). A version read from either format compares against these numbers the same way.
/// </summary>
public enum SsSceneFormatVersion ///< Sceneフォーマットのバージョン
{
    /// 大型化(16bit->32bit).
    V300 = (3 << 16) + (0 << 0),
    /// 起動時データ生成廃止、UserData型変更、パーツ無効、V300相当.
    V315 = (3 << 16) + (0x15 << 8),  ///< 3.15
    /// セルの原点、32bit値→不要なし,  ユーザー属性、32bit値→不要な16bit部削除, 頂点属性、を追加.
    V320 = (3 << 16) + (0x20 << 8),  ///< 3.20
    /// SSAnimation、Rev10(非圧縮)、数値型：ffloatで4バイト固定 / カーブデータ型：INTP-CURV.
    V332 = (3 << 16) + (0x32 << 8),  ///< 3.32
}

/// <summary>
/// Flag layout, using the numbers below. Bits 0-3 hold the color op (ColorMask = 15). Bits 4-7 hold
/// the alpha op (AlphaMask = 240). Bit 8 holds the material color (MulMatColor = 256). Mask = 511
/// covers all nine bits. Example: MulColor | AddAlpha | MulMatColor = 2 | 48 | 256 = 306.
/// </summary>
[System.FlagsAttribute]
public enum SsShaderType               ///< シェーダータイプ.
{
	//
	// 色ブレンド
	//
	NonColor   = 0,	///< 非指定
	/// <summary>
	/// The color ops are ordinals 1-4 sharing one field, not separate bits. Read them with (value
	/// &amp; ColorMask) == MulColor. A single-bit test would see AddColor (3) as containing both
	/// MixColor (1) and MulColor (2).
	/// </summary>
	MixColor   = 1,	///< Mix値
	MulColor   = 2,	///< Mul値
	AddColor   = 3,	///< Add値
	SubColor   = 4,	///< Sub値

	/// <summary>
	/// (1 &lt;&lt; 4) - 1 = 15 keeps bits 0-3, the whole color field.
	/// </summary>
	ColorMask  = (1 << 4) - 1,

	/// <summary>
	/// AlphaShift has the value 4, the same as SubColor. MatColShift has 8. Several names also
	/// share 0. On a shared value Enum.ToString may return any of the names that carry it.
	/// </summary>
	AlphaShift = 4,

	//
	// アルファブレンド
	//
	NonAlpha   = (NonColor   << AlphaShift),	///< 非指定
	/// <summary>
	/// Each alpha op is its color op moved up four bits: MixAlpha 16, MulAlpha 32, AddAlpha 48,
	/// SubAlpha 64. Recover the op with (value &amp; AlphaMask) &gt;&gt; AlphaShift, e.g. 48
	/// &gt;&gt; 4 = 3.
	/// </summary>
	MixAlpha   = (MixColor   << AlphaShift),	///< Alpha値
	MulAlpha   = (MulColor   << AlphaShift),	///< Alpha値
	AddAlpha   = (AddColor   << AlphaShift),	///< Alpha値
	SubAlpha   = (SubColor   << AlphaShift),	///< Alpha値

	/// <summary>
	/// 15 &lt;&lt; 4 = 240 keeps bits 4-7, the whole alpha field.
	/// </summary>
	AlphaMask  = (ColorMask  << AlphaShift),

	MatColShift = 8,

	//
	// マテリアルカラー
	//
	NonMatColor   = 0,		///< 非指定
	/// <summary>
	/// 1 &lt;&lt; 8 = 256, a single bit above both blend fields. NonMatColor is 0, so the absence
	/// of this bit is the "none" case.
	/// </summary>
	MulMatColor   = (1 << MatColShift),		///< Mul値

	/// <summary>
	/// (1 &lt;&lt; 9) - 1 = 511 spans the color, alpha and material-color fields together.
	/// </summary>
	Mask          = (1 << 9) - 1,

	Num = 50,

}

[System.FlagsAttribute]
public enum SsSoundKeyFlags
{
    /// <summary>
    /// Each flag is its own bit, so a key can carry any mix of them. Example: Note | Volume = 3,
    /// Note | Volume | UserData = 7.
    /// </summary>
    Note        = 0x01,
    Volume      = 0x02,
    UserData    = 0x04,
}

public enum SsSourceObjectType         ///< ソースオブジェクトタイプ.
{
    Anim,			///< アニメーション.
    Root,			///< ルート
    Null,			///< ヌル.
    Num,			///<  for internal use
}
////////////////////////////////////////////////////////////////

public enum UpgradeStatus
{
	None = 0,	/// 必要条件を満たしてない
	Valid = 1,	/// アップグレード可能
	InValid = 2,	/// アップグレード済み

	NotUpgradeable = None,	/// 別名: アップグレードできない
}

public enum UseUnifiedShaderEnum
{
	Default,
	Yes,
	No,
}

/// <summary>
/// 訪問者ランク
/// </summary>
[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum VisitorRank
{
    Default		= 0, // default
	A			= 1, // Aランク
	B			= 2, // Bランク
	C			= 3, // Cランク
	D			= 4, // Dランク
	E			= 5, // Eランク
	F			= 6, // Fランク
	Taxi   = 7,   // Hotelランク
}

/// <summary>
/// ウィンドウのアニメーションタイプ
/// </summary>
public enum WindowAnimationType
{
    /// <summary>
    /// 画面下から
    /// </summary>
    UnderStart = 1,
    /// <summary>
    /// 画面中央から
    /// </summary>
    CenterStart = 2
}

[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum asset_bundles_asset_bundle_type
{
    /// <summary>
    /// アトラスシート
    /// </summary>
    AtlasSheet = 1,
    /// <summary>
    /// SSAnimation
    /// </summary>
    SsAnimation = 2,
}

[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum badges_badge_type
{
    /// <summary>
    /// キャンペーン
    /// </summary>
    Campaign = 1,
    /// <summary>
    /// 新着
    /// </summary>
    New = 2
}

[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum badges_place_id
{
    /// <summary>
    /// メインメニュー: ねこと記録アイコン
    /// </summary>
    MainMenu = 1,
    /// <summary>
    /// 各ショップ
    /// </summary>
    Shop = 2,
}

[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum bodies_body_class
{
	Theme		= 1,	// テーマあり
	NoThemeBaseBody	= 2,	// 胴体、足
	NoThemeEye		= 3,	// 目
	NoThemeFace		= 4,	// 顔全体
    NpcFull		= 5,	// NPC用パーツ
}

[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum body_types_theme
{
	NoTheme = 0,	// テーマ無し
	Theme	= 1,	// テーマあり
}

[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum building_ride_character_animations_face_direction
{
    /// <summary>
    /// 変更なし　animation_file名を使う
    /// </summary>
	Both  = 0,

    /// <summary>
    /// 左固定
    /// </summary>
	Left  = 1,

    /// <summary>
    /// 右固定
    /// </summary>
	Right = 2,
}

[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum buildings_building_class
{
	None		= 0,	// 未初期化
	Shop		= 1,	// お店
	House		= 2,	// おうち
	Deco		= 3,  // デコレーション
	Special		= 4,  // 特殊
    Theme		= 5,	// テーマ建物
    Forest		= 6,	// 森建物
    Craft		= 7,	// 工房建物
    gacha       = 8,    // ガチャ
    sweets      = 9,    // お菓子工房
}

/// <summary>
/// Shop, House, Deco and Special carry 1-4 in both this enum and buildings_building_class. From 5
/// on the two diverge, e.g. 5 is Hotel here and Theme there.
/// </summary>
[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum buildings_building_type
{
	None		= 0,	// 未初期化
	Shop		= 1,	// お店
	House		= 2,	// おうち
	Deco		= 3,  // デコレーション
	Special		= 4,  // 特殊
	Hotel		= 5,  // ホテル
	Gate		= 6,	// ゲート
	Stop		= 7,	// 乗り物乗降
	Craft		= 8,  // 工房
	Collect		= 9,  // ツリー等継続収穫
	Exchange	= 10, // 素材交換所（共通インベントリ）
	Fishing		= 11, // 釣り堀
	MissionLibrary = 12, // ミッション情報
	TakarakujiSeller = 13, // 宝くじ売り場
    ItemAutoCollector = 14,// 自動収集装置
}

[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum buildings_deco_type
{
	None	= 0,	// 未初期化
	Road	= 1,	// 道路
	Wallpaper	= 2,	// 壁紙
	Other	= 3,	// その他
	Pin		= 4,	// 柱
}

/// <summary>
/// Every value is explicit, so declaration order is not value order. FishingHouse (59) is listed
/// after 64, and the 150s come after 154. Keep each number unchanged when moving a line.
/// </summary>
public enum buildings_id
{
    None                    = 0, // NoBuildingの場合

    AliceHouse              = 1,
    KobiDollHouseL          = 4,

    BelliesShop             = 20,
    BookShop                = 21,
    HerbShop                = 23,
    FortuneTellingMansion   = 25,
    CircusTent              = 27,
    MaskShop                = 30,
    SlotMachine             = 31,
    CafePot                 = 33,
    PikoHam                 = 35,
    Chess                   = 37,
    IndianStarawberry       = 41,

    DefaultLoftFloor        = 42,

    Parachute               = 47,

    BusStop                 = 52,
    LoftWorkShop            = 53,
    TaxiStop                = 54,
    ForestDoor              = 55,
    CraftDoor               = 56,
    ForestWorkShop          = 57,
    WaterWheel              = 58,
    StonePit                = 60,
    CraftWorkShop           = 61,
    Pincushion              = 62,
    LoftDoorInForest        = 63,
    LoftDoorInCraft         = 64,
    FishingHouse            = 59,

    KeseranPasaranBottle    = 65,
    
    LoftWorkShop2           = 72,
    ForestWorkShop2         = 73,
    CraftWorkShop2          = 74, 
    
    JheonsShop              = 154, //  154	ジョンズショップ

    SweetsDoor              = 152, //  152	Sweets扉
    LoftDoorInSweets        = 153, //  153	Loft1→Sweets

    ContinuousCollectionForest = 158,
    ContinuousCollectionCraft = 159,
    ContinuousCollectionSweets = 160,
    
    SweetsShooter             = 163, // シュガーカノン 

    SweetsWorkShop          = 164, //  164	クッキー工房

    SweetsWorkShop2         = 167, //  167	ペロペロキャンディ工房

    WarehouseDoor           = 238, //  238	倉庫入口扉

    PetHouse                = 258, //  258	新コビードール型

    DreamFall               = 283, //  283	ドリームホテル

    BalloonRide             = 284, //  284	風船
    AnimalRide              = 285, //  285	動物乗り物
    HatRide                 = 296, //  296	帽子乗り物

    // バージョンバリエーション
    CircusTentVP            = 448, //  サーカス
    PikoHamVP               = 450, //  ピコハン
    ParachuteVP             = 451, //  パラシュート

    // 別名
    PikoPikoHammer          = PikoHam,
    PikoPikoHammerVP        = PikoHamVP,
    DecoFloor               = DefaultLoftFloor, // 踏み台
    FishField               = FishingHouse,
    UnderBridgeTransportObject = ForestDoor,    // Loft → 森
    FactoryDoor             = CraftDoor,        // Loft → クラフトタウン
    BackDoor                = LoftDoorInForest, // 森 → Loft
    FactoryEntry            = LoftDoorInCraft,  // クラフトタウン → Loft
    SweetsEntry             = LoftDoorInSweets, // Sweets → Loft
};

/// <summary>
/// Building 1, Scene 3, Item 4, Mission 10 and ElapsedPlay 20 recur in
/// mission_Library_required_type and notice_required_type. Building, Scene and Item also recur in
/// mission_object_type.
/// </summary>
[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum buildings_order_required_type
{
	Building	= 1,		// 前ミッション：建物
	Scene		= 3,		// 前ミッション：シーン
	Item		= 4,		// 前ミッション：アイテム
    Mission		= 10,		// ミッション
    ElapsedPlay	= 20,		// 起動後の経験値
}

[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum buildings_shop_class
{
	None		= 0,	// 未初期化
	Food		= 1,	// フード
	Game		= 2,	// ゲーム
	Goods		= 3,	// グッズ
}

[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum character_character_type
{
    /// <summary>
    /// NPCキャラ
    /// </summary>
	NPC			= 1,
	FlyingObject= 2,		// 飛行物体
}

[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum characters_id
{
    None            = 0,
    Alice           = 1,
    Chloe           = 2,
    Hatter          = 3,
    Lewis           = 4,
    Marc            = 5,
    Salome          = 6,
    Caterpillar     = 7,
    TaxiPassenger1  = 8,
    TaxiPassenger2  = 9,
    TaxiPassenger3  = 10, 
    Cheshire        = 11, // シェシャは一匹しかいない場所なのでゲーム内で特殊仕様が入ってる
    Jheon           = 12,
    TakarakujiSeller = 22,

    // 街に住む動物 (Character.LivingSceneId)
    Owlmina         = 13,
    Hydrant         = 14,
    Squirrer        = 15,
    Milch           = 16,
    Crow            = 17,
    Rabbit          = 18,
    Sheep           = 19,
    Pigeon          = 20,
    Cat             = 21,
    Fox             = 23,
}

[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum clothes_clothes_class
{
	Hat					= 1,	// 帽子
	BodyCloth			= 2,	// 上半身
	Shoes				= 3,	// 靴
	Full				= 4,	// 上下被るもの（ワンピース等）
	FullWithoutShoes	= 5,	// 靴以外
}

[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum clothes_clothes_type
{
	Theme		= 1,	// テーマあり服
	NoTheme		= 2,	// テーマなし服
	NPC			= 3,	// NPC服
	All			= 4,	// 全キャラ服
}

[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum clothes_price_type
{
	/// <summary>
	/// 未設定
	/// </summary>
	None	= 0,
	/// <summary>
	/// コイン
	/// </summary>
	Coin	= 2,
	/// <summary>
	/// マーブル
	/// </summary>
	Marble	= 4,
}

/// <summary>
/// The values 1-5 match line_ads_rewards_reward_type member for member. Coin 2 and Marble 4 also
/// match clothes_price_type.
/// </summary>
[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum confiscations_confiscation_type
{
    /// <summary>
    /// なし
    /// </summary>
    None    = 0,
    /// <summary>
    /// メダル
    /// </summary>
    Medal   = 1,
    /// <summary>
    /// コイン
    /// </summary>
    Coin    = 2,
    /// <summary>
    /// ハート
    /// </summary>
    Heart   = 3,
    /// <summary>
    /// マーブル
    /// </summary>
    Marble  = 4,
    /// <summary>
    /// アイテム
    /// </summary>
    Item    = 5,
}

/// <summary>
/// 表示条件対象種別
/// </summary>
[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum display_conditions_target_type
{
	/// <summary>
	/// ミッション
	/// </summary>
	Mission	= 1,
	/// <summary>
	/// 建物
	/// </summary>
	Building,
	/// <summary>
	/// プレイヤーレベル
	/// </summary>
	PlayerLevel,
	/// <summary>
	/// アイテム
	/// </summary>
	Item,
}

/// <summary>
/// ガチャ調整種別
/// </summary>
[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum gacha_items_adjustment_type
{
    /// <summary>
    /// 特になし
    /// </summary>
    None = 0,
    /// <summary>
    /// 調整
    /// </summary>
    Adjust = 1,
    /// <summary>
    /// 両方
    /// </summary>
    AdjustAndDeviate = 2
}

/// <summary>
/// ガチャ景品アイテム種別
/// </summary>
[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum gacha_items_item_type
{
    /// <summary>
    /// なし
    /// </summary>
    None = 0,
    /// <summary>
    /// アイテム
    /// </summary>
    Item,
    /// <summary>
    /// コイン
    /// </summary>
    Coin,
    /// <summary>
    /// マーブル
    /// </summary>
    Marble,
    /// <summary>
    /// ラビットコイン
    /// </summary>
    RabbitCoin,
}

/// <summary>
/// ガチャ景品レアリティ種別
/// </summary>
[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum gacha_items_rarity_type
{
    /// <summary>
    /// コレクション
    /// </summary>
    Collection = 1,
    /// <summary>
    /// スペシャル
    /// </summary>
    Special,
    /// <summary>
    /// ノーマル
    /// </summary>
    Normal,
}


/// <summary>
/// Each value equals the count of invitations it rewards: Reward_1 = 1 through Reward_3 = 3.
/// </summary>
public enum invitation_events_id
{
	Reward_1	= 1,	// 招待1人目報酬
	Reward_2	= 2,	// 招待2人目報酬
	Reward_3	= 3,	// 招待3人目報酬
}

[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum item_kind_type
{
	Normal  = 1,
	Canpop	= 2,
	ClockNumber = 3,        // 時計アイテム
}

[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum items_craftable
{
	/// <summary>
	/// NotCraftable is 0, so an unset or zero-initialized value reads as not craftable.
	/// </summary>
	Craftable		= 1,	//クラフト可
	NotCraftable	= 0,	//クラフト不可
}

[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum items_effects_id
{
    None = 0,
    Carnival = 2,
    Experience = 3,
    Stamina = 4,
    Clothes = 5,
}

/// <summary>
/// Values are explicit over an int base. The currency entries sit at 10000-10003 and the two
/// special stones at 100000-100001, well inside int range.
/// </summary>
[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum items_id : int
{
    // コンポジット
    None                = 0,
    
    Honey               = 1,
    MoonPiece           = 2,
    NutsBucket          = 4, // H1-2のバージョンではこれが木の実アイテム
    FlowerDango         = 15,
    HardNuts            = 16,
    RedNuts             = 17 ,
    BlueNuts            = 18 ,
    Herb                = 19 ,
    GreenReef           = 20 ,
    PurpleReef          = 21 ,
    SmallStone          = 22 ,
    Water               = 27 ,
    Mushroom            = 28 ,
    Button              = 46 ,
    Cotton              = 47 ,
    MarkingPin          = 48 ,
    RabbitCoinRed       = 59 ,
    RabbitCoinBlue      = 60 ,
    RabbitCoinYellow    = 61 ,
    SpawnBigStone       = 62 ,
    SpawnSmallStone     = 63 ,
    GoldMarble          = 77 ,
    

    ShisoJuice          = 252,


    Coin   = 10000, // 硬貨
    Marble = 10001, // マーブル
    Heart = 10002,    // ハート
    GachaStamp = 10003, // ガチャスタンプ

    // 別名
    WaaterWheelBucket = Water,  // 水車の水
    item_coin = Coin,
    item_marble = Marble,
    item_heart = Heart,
    item_trading_card = GachaStamp,

    // 持てるアイテム側で色ごとに持てるバージョンを出す場合 ID元の共通ID設定
    SpecialBigStone = 100000,   // 持てる大岩 （他の大岩で表示出来ない特殊大岩）
    SpecialSmallStone = 100001, // 持てる小石 （他の小岩で表示出来ない特殊大岩）
}

[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum items_sellable_and_presentable
{
	/// <summary>
	/// NotSellable is 0, so an unset or zero-initialized value reads as not sellable.
	/// </summary>
	Sellable		= 1,	//売却可能アイテムです。（売却不可）
	NotSellable		= 0,	//絶対売却不可アイテムです。
}

[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum levels_target_type
{
	/// <summary>
	/// 建物
	/// </summary>
	Buildings	= 1,
	/// <summary>
	/// 住人
	/// </summary>
	Resident	= 2,
	/// <summary>
	/// プレイヤ
	/// </summary>
	Player		= 3
}

/// <summary>
/// Only Medal is numbered; the rest follow as Coin 2, Heart 3, Marble 4, Item 5. Inserting a member
/// shifts every later value.
/// </summary>
[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum line_ads_rewards_reward_type
{
	/// <summary>
	/// メダル
	/// </summary>
	Medal	= 1,
	/// <summary>
	/// コイン
	/// </summary>
	Coin,
	/// <summary>
	/// ハート
	/// </summary>
	Heart,
	/// <summary>
	/// マーブル
	/// </summary>
	Marble,
	/// <summary>
	/// アイテム
	/// </summary>
	Item,
}

[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum mission_Library_required_type
{   
    Building = 1,		// 建物
	Scene = 3,		        // シーン
	Item = 4,		        // アイテム
    Mission = 10,	        // ミッション
    ElapsedPlay = 20,		// 起動後の経験値
}

[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum mission_goals_goal_type
{
	/// <summary>
	/// 存在確認等
	/// </summary>
	Activity	= 1,
	/// <summary>
	/// 履歴
	/// </summary>
	History		= 2,
	/// <summary>
	/// オブジェクト存在
	/// </summary>
	ObjectExistance = 3,
	/// <summary>
	/// オブジェクト状態
	/// </summary>
	ObjectState = 4,
}

[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum mission_object_type
{
	/// <summary>
	/// 建物
	/// </summary>
	Building	= 1,
	/// <summary>
	/// キャラクタ
	/// </summary>
	Resident	= 2,
	/// <summary>
	/// シーン
	/// </summary>
	Scene		= 3,
	/// <summary>
	/// アイテム
	/// </summary>
	Item		= 4,
	/// <summary>
	/// 組
	/// </summary>
	Combo		= 5,
	/// <summary>
	/// 宝くじチケット
	/// </summary>
	TakarakujiTicket = 6,
	/// <summary>
	/// 購入した宝くじチケット
	/// </summary>
	PurchasedTakarakujiTicket = 7,
	/// <summary>
	/// 当選宝くじチケットの存在チェック
	/// </summary>
	TakarakujiWinningCheck = 8,
}

[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum mission_prerequiresites_object_state_id
{
	/// <summary>
	/// （住人）仕事サボリ
	/// </summary>
	StockEmpty	= 1,
}

/// <summary>
/// Mission is 1 and the rest follow as 2-5, so an inserted member shifts the later values.
/// </summary>
[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum mission_prerequiresites_prerequiresite_type
{
	/// <summary>
	/// ミッション
	/// </summary>
	Mission	= 1,
	/// <summary>
	/// 存在
	/// </summary>
	Activity,
	/// <summary>
	/// 履歴
	/// </summary>
	HistoryOfActivity,
	/// <summary>
	/// オブジェクト存在
	/// </summary>
	ObjectExistance,
	/// <summary>
	/// オブジェクト状態
	/// </summary>
	ObjectState,
}

public enum mission_prerequisites_and_or_type
{
	ThisMustBeSatisfied = 1,	//こいつの条件は満たさなければならない 
	EitherOneOfSameTypePrerequisitesMustBeSatisfied = 2,	//同じミッションの場合のOR条件でどれかの条件を満たしたらOK
}

public enum missions_id
{
	Y1	= 1,
	Y3	= 3,
	Y4	= 4,
	Y6	= 6,
	Y7	= 7,
	Y8	= 8,
	Y9	= 9,
	Y13	= 13,
	Y55	= 55,
	Y95	= 95,
	Y97	= 97,

	Tutorial1	= Y1,	// 最初のチュートリアル
}

[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum missions_mission_type
{
	/// <summary>
	/// クエスト
	/// </summary>
	Quest	= 1,
	/// <summary>
	/// 特別クエスト
	/// </summary>
	Special	= 2,
	/// <summary>
	/// 通常
	/// </summary>
	Regular	= 3,
}

[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum missions_repeat_day_type
{
    None = 0,
	Weekly	= 1,
	Date	= 2,
}

[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum missions_status
{
	/// <summary>
	/// 未公開
	/// </summary>
	NotPublished	= 1,
	/// <summary>
	/// 公開
	/// </summary>
	Published		= 2,
	/// <summary>
	/// 削除
	/// </summary>
	Deleted			= 3,
}

/// <summary>
/// Sunday 0 through Saturday 6 is the same numbering as System.DayOfWeek. A cast between the two
/// keeps the day.
/// </summary>
[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum missions_week
{
	/// <summary>
	/// 日曜日
	/// </summary>
	Sunday		= 0,
	/// <summary>
	/// 月曜日
	/// </summary>
	Monday		= 1,
	/// <summary>
	/// 火曜日
	/// </summary>
	Tuesday		= 2,
	/// <summary>
	/// 水曜日
	/// </summary>
	Wednesday	= 3,
	/// <summary>
	/// 木曜日
	/// </summary>
	Thursday	= 4,
	/// <summary>
	/// 金曜日
	/// </summary>
	Friday		= 5,
	/// <summary>
	/// 土曜日
	/// </summary>
	Saturday	= 6,
}

[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum names_name_type
{
	Resident		= 1,	// 住人
	UniqueCharacter	= 2,	// キャラ
}

[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum notice_required_type
{
	Building	= 1,		// 前ミッション：建物
	Scene		= 3,		// 前ミッション：シーン
	Item		= 4,		// 前ミッション：アイテム
    Mission		= 10,		// ミッション
    ElapsedPlay	= 20,		// 起動後の経験値
}

[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum passerby_vehicles_animation_type
{
	Car 		= 1,
	Skater		= 2,
	Scooter		= 3,
	Plane		= 4,
}

[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum pet_meals_rarity_type
{
    Special = 1,    // スペシャル
    Normal  = 2,    // ノーマル
}

/// <summary>
/// Egg 1 and Larva 2 equal PetForm's values. No member has the value 7.
/// </summary>
[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum pet_status
{
	/// <summary>
	/// 未設定
	/// </summary>
	None = 0,
	/// <summary>
	/// 卵
	/// </summary>
	Egg = 1,
	/// <summary>
	/// 幼体
	/// </summary>
	Larva = 2,
	/// <summary>
	/// ストリートお散歩中
	/// </summary>
	WalkInStreet = 3,
	/// <summary>
	/// ホテル
	/// </summary>
	Hotel = 4,
	/// <summary>
	/// 卵から孵化中
	/// </summary>
	EvolveForLarva = 5,
	/// <summary>
	/// 幼体から成体へアップデート中
	/// </summary>
	EvolveForPet = 6,
	/// <summary>
	/// ネットワーク待ち時だけ卵から幼体へ変えて置く値
	/// </summary>
	EvolveWaitingForLarva = 8,
	/// <summary>
	/// ネットワーク待ち時だけ幼体から成体へ変えて置く値
	/// </summary>
	EvolveWaitingForPet = 9,
}

/// <summary>
/// None is 0, so an unset status reads as None. The number written in each member's comment matches
/// its value.
/// </summary>
[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum player_buildings_status
{
	None	= 0,	// 0:status枠Default
	UnderConstructing	= 1,	// 1:未完成（工事中）
	ConstructCompleted	= 2,	// 2:工事完了済み（生産中を含む）
	UnderUpgrading	= 3,	// 3:アップグレード中
	GeneratingItem	= 4,	// 4:アイテム生産中（使わない。完了時に2に戻して、メンテナンス時にはstatusを地プレイ化して時間算出する）
	GeneratingItemCompleted	= 5,	// 5:アイテム生産完了
	UnderLoading	= 6,	// 6: 搬入中
	SleepBuilding	= 7,	// 7:（眠りタイプの建物）
	WarehouseBuilding = 8,  // 8:（倉庫内の建物）
	Deploying	= 9,	// 9:新規配置中
	UnderLevelChanging	= 10,	// 10:Lv変更中
	ReservationGeneratingItem	= 11,	//11:生産予約
	ReservationGeneratingItemCompleted	= 12,	//12:生産予約完了
}

[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum player_can_pop_item_status
{
	Spawn	= 1,	// 発生中
	Dead	= 2,	// 消失中
}

[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum player_characters_player_characters_class
{
	/// <summary>
	/// 固定キャラ（シェシャなど）
	/// </summary>
	Unique	= 1,
	/// <summary>
	/// テーマ無しキャラ
	/// </summary>
	NonTheme	= 2,
	/// <summary>
	/// テーマ有りキャラ
	/// </summary>
	Theme	= 3,
}

[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum player_confiscations_status
{
	/// <summary>
	/// 未処置
	/// </summary>
	NotProcessed			= 1,
	/// <summary>
	/// 処置中
	/// </summary>
	Processing				= 2,
	/// <summary>
	/// 確認待ち
	/// </summary>
	WaitingForConfirmation	= 3,
	/// <summary>
	/// 処置完了
	/// </summary>
	Done					= 4,
	OnceFailed				= 5,
}

[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum player_item_accepted
{
	/// <summary>
	/// None is -1 here, so a zero-initialized field or default(player_item_accepted) reads as
	/// declined, not as None.
	/// </summary>
	None	= -1,	// まだ承認処理実行してない
	declined = 0,	// 承認拒否済み(albumになし）
	accepted = 1,	// 承認済み(album登録)
}

[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum player_item_auto_collections_status
{
    None = 0,   // 待機中
    Collecting = 1, // 収集中
    DoneAndWaitingReceived = 2, // 収集完了（受け取り待ち）
    Received = 3,   // 受け取り済み

    NotStarted = None,  // 別名: 待機中
}

[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum player_item_presents_action_type
{
    Unknown = 0,        // その他
    Item = 1,           // アイテム
    FriendHelp = 2,     // 友達お助け
    RequestRes = 3,     // アイテムオーダー中
    Gratitude_Present = 4,      // 住人から逆プレゼント
    Gratitude_FriendHelp = 5,   // 友達から逆プレゼント
    Gratitude_Request = 6,      // 住人からのアイテムオーダー完了時の感謝
    Gratitude_CancelRequest = 7,// キャンセルリクエスト　アイテムリクエストソケットレスポンス
    LuckyFriend = 8,    // Lucky Friend報酬
}

[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum player_item_presents_help_type
{
	None = 0,	//何もしない
	Shop = 1,	//ショップ画面開く
	ShotenTimeUnderconstruct = 2,	//建設中の建物の完了時間短縮：0秒設定
	ShortenTimeGenerateItem = 3,	//アイテム作成中の建物の完了時間短縮：0秒設定
	AddResidentExperience = 4,	//住人の仕事経験値＋20 に冗談
	StopBuilding = 5,	//建物停止
	ShortenTimeGenerateCrop = 6,	//一次産業生産の完了時間短縮
	ShortenTimeGenerateItemUsedHoldingItem = 7,	//所持アイテムで生産(ドリンクのみ)の完了時間短縮
}

[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum player_items_status
{
	/// <summary>
	/// なにもしていない
	/// </summary>
	Default = 0,
	/// <summary>
	/// 生産中
	/// </summary>
	GeneratingItem = 1,
	/// <summary>
	/// 生産完了
	/// </summary>
	GeneratingItemCompleted	= 2,
}

[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum player_jheons_status
{
    None                    = 0,
    HelpRequested           = 1,
}

[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum player_jheons_won_type
{
    None                    = 0,
    Item                    = 1,
    Heart                   = 2,
}

[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum player_local_harapekos_local_status
{
	/// <summary>
	/// None is 1, so a zero-initialized value is not None; it matches no member.
	/// </summary>
	None	= 1,	// なし
	TimeUpAndGone	= 2,	// リセットタイムアップしていなくなった
}

[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum player_local_harapekos_rewards_status
{
	None = 0,	//規定値
	RequestedButNotConnected = 1,	//報酫リクエストを送信しようとしたがネットワークが接続されていない。
	Received = 2,	//報酫リクエストを送信済みで、報酫の入手が完了している。
	RequestedAndRefused = 3,	//期間外になってしまったため、報酫リクエストを送信したが、サーバー側に拒絶された。
}

[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum player_login_bonuses_status
{
	/// <summary>
	/// まだログインしていないから受け取れない
	/// </summary>
	Unreceivable = 0,
	/// <summary>
	/// 受け取り可能
	/// </summary>
	WaitingToReceive = 1,
	/// <summary>
	/// 受け取り済み
	/// </summary>
	Received = 2,

	/// <summary>
	/// 別名: まだログインしていない
	/// </summary>
	NotLoggedIn = Unreceivable,
}

[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum player_missions_status
{
    /// <summary>
    /// Candidate is 0, so a zero-initialized status reads as Candidate.
    /// </summary>
    Candidate       = 0,
    Waiting         = 1,
	/// <summary>
	/// アクティブなミッション
	/// </summary>
	Active = 2,
	/// <summary>
	/// クリア済みミッション
	/// </summary>
	Completed = 3,

    /// <summary>
    /// アクティブになっているが、期間が終了した
    /// </summary>
    Abort_PeriodOutAfterActivated = 4,

    /// <summary>
    /// アクティブになっているが、時間切れになった
    /// </summary>
    Abort_TimedOut = 5,

    /// <summary>
    /// アクティブなクエストを全部クリア済み
    /// メダルがされているが、まだ特殊クエストに移ってない状態
    /// </summary>
    WaitingClosingStage = 6,

    WaitingContinue = 7,

    Abort_PeriodOrTimeOutBeforeActivated = 8,

    // 別名: まだ受け取っていない (始まっていない) ミッション
    NotReceived = Candidate,
    Unknown = Candidate,
    Cancel = Candidate,
}

[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum player_real_money_transactions_result
{
		Success = 1,	// 購入成功または復元成功
		Other = 2,	// 購入は始まったがその前を含めて処理失敗など
}

[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum players_device_type
{
	Unknown = 0,	//規定値
	iOS = 1,	//iOS
	Android = 2,	//Android
}

public enum players_status
{
	/// <summary>
	/// ゲーム続行可能
	/// </summary>
	Valid = 1,
	/// <summary>
	/// データ初期化必要
	/// </summary>
	InValid = 2,
	/// <summary>
	/// アカウントBan
	/// </summary>
	AcountBan = 3
}

[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum real_money_items_item_type
{
	Normal = 1,		// 通常
	OneTime = 2,	// 一度だけ購入できる
	LimitedSpan = 3,	// 一定期間だけ購入できる
	OneSet = 4,	// ひと組
}

[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum retriable_request_actions_type
{
	/// <summary>
	/// お助け完了
	/// </summary>
	FeedHarapekoAction	= 1,
	/// <summary>
	/// おかわり通貨支払い
	/// </summary>
	FeedHarapekoExchangeAction	= 2,
	/// <summary>
	/// 補償院完了
	/// </summary>
	CompleteCompensation	= 3,
	/// <summary>
	/// プレゼントを受け取る
	/// </summary>
	ReceivePresent			= 4,
		
	/// <summary>
	/// 招待特典イベント wisvid送信
	/// </summary>
	CompleteInviteSuccessAction = 5,

	/// <summary>
	/// 期限切れ招待コード再生成送信
	/// </summary>
	CompleteSaveInvitationMessageAction = 6,
}

[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum scenes_id
{
	/// <summary>
	/// 指定無し
	/// </summary>
	None		= 0,
	/// <summary>
	/// Loft
	/// </summary>
	Loft		= 1,
	/// <summary>
	/// 森
	/// </summary>
	Forest		= 2,
	/// <summary>
	/// クラフトタウン
	/// </summary>
	Craft		= 3,
	/// <summary>
	/// Sweets
	/// </summary>
	Sweets		= 4,
	/// <summary>
	/// 倉庫
	/// </summary>
	Warehouse   = 5,

	// 別名 (古い名前)
	NONE		= None,		// 指定無し
	UNDEFINED	= None,		// どの画面にも属さない
	Unknown		= None,		// シーン不明
	Common		= None,		// 全シーン共通
	MY_STREET	= Loft,		// 自分の街
	Id01		= Loft,		// シーンID1
	Id02		= Forest,	// シーンID2
	Id03		= Craft,	// シーンID3
}

[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum shop_accessories_accessory_type
{
	/// <summary>
	/// お面
	/// </summary>
	Mask		= 1,
	/// <summary>
	/// アイテム持ち
	/// </summary>
	Item		= 2,
	/// <summary>
	/// 風船
	/// </summary>
	Balloon		= 3,
}

[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum sprites_body_part_type
{
    None = 0,
    face_f = 1,
    eye_f = 2,
    eye_b = 3,
    head = 4, // hair_f, hair_bがstatus情報には無いのでmissing_hairが1で使われる
    face_b = 5,
    Body = 6,
    hand_f = 7,
    hand_b = 8,
    foot_f = 9,
    leg_f = 10,
    foot_b = 11,
    leg_b = 12,
    tall = 13,
}

[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum sprites_clothes_part_type
{
    None = 0,
    drop = 1,
    reserve = 2,
    earhat_f = 3,
    earhat_b = 4,
    sleeve_f = 5,
    shirt_f = 6,
    pants = 7,
    bottom_f = 8,
    shirt_b = 9,
    bottom_b = 10,
    sleeve_b = 11,
    item = 12,
    shoes_f = 13,
    shoes_b = 14,
}

[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum sprites_type
{
	Clothes		= 1,	// 服
	Character	= 2,	// キャラクター
	Buildings	= 3,	// 建物
	Background	= 4,	// 背景
	Item		= 5,	// アイテム
	Combo		= 6,	// 組み合わせ
    RealMoneyItem = 7,  // 商品
}

/// <summary>
/// チュートリアルナビゲーション表示条件種別。
/// </summary>
[TallaZa.CodeGenerator.CodeGenerator_EntityFieldType]
public enum tutorial_navigations_display_condition_type
{
	/// <summary>
	/// なし。
	/// </summary>
	None			= 0,
	/// <summary>
	/// いずれかの建築物を所有している。
	/// </summary>
	HasBuilding		= 1,
	/// <summary>
	/// 建設完了済みの建築物を所有している。
	/// </summary>
	HasCompletedBuilding,
	/// <summary>
	/// 現在建築物が建設中である。
	/// </summary>
	HasBuildingUnderConstruction,
	/// <summary>
	/// 現在建築物がアップグレード中である。
	/// </summary>
	HasUpgradingBuilding,
	/// <summary>
	/// アイテムを生産している。
	/// </summary>
	HasItem,
	/// <summary>
	/// 完了済みのアイテムを生産中である。
	/// </summary>
	GeneratingItem,
	/// <summary>
	/// アパート入居件数が1以上。
	/// </summary>
	HasFish,
	/// <summary>
	/// 現在何らかの建物を配置中である。
	/// </summary>
	DeployingNewDeco,
	/// <summary>
	/// 現在建物を移動中である。
	/// </summary>
	MovingDeco,
}
