/// <summary>
/// プレイヤーの行動の種類。player_activities.activity_id と MissionGoals / MissionPrerequisites の
/// activity_id に入る値。番号はマスターデータと一致させる:
/// 18 建設 (テーブルオーダー)、23 マーブルで売り切り、32・33 アイテム獲得 (所持数で数える)、
/// 44 サロメをタップ (ミッション開始時にサロメを出す) は LSDialogMissionInfo / MissionManager が番号で見る。
/// </summary>
public enum ActivityType
{
	LevelUp						= 13,	// プレイヤーのレベルアップ
	ExpandScene					= 14,	// 土地の拡張
	ResidentFallDown			= 15,	// 住人が転んだ
	SearchResident				= 16,	// 住人を探す
	TapPedestrian				= 17,	// 通行人をタップ
	ConstructBuilding			= 18,	// 建物の建設
	MoveBuilding				= 19,	// 建物の移動
	ExchangeBuildingLocation	= 20,	// 建物の入れ替え
	DeleteBuilding				= 21,	// 建物の削除
	BuildingLevelUp				= 22,	// 建物のレベルアップ
	SellAllInShopByMarble		= 23,	// マーブルでお店を売り切り
	ChargeCommodity				= 24,	// 商品の補充
	PresentMaterialToFriend		= 25,	// 友だちに素材を贈る
	HelpFriend					= 26,	// 友だちを手伝う
	InsertBuilding				= 27,	// 建物の挿入
	_GetItem					= 32,	// アイテム獲得
	GetItem						= 33,	// アイテム獲得
	SellMaterial				= 34,	// 素材を売る
	CarnivalStart				= 35,	// カーニバル開始
	Call						= 36,	// バス・タクシーを呼ぶ
	MoveToScene					= 37,	// エリア移動
	RequestItemToFriend			= 38,	// 友だちにアイテムをおねだり
	UranaiMiniGame				= 39,	// 占い
	DropHachimitu				= 40,	// はちみつを落とす
	SalomeTap					= 44,	// サロメをタップ
	UseGacha					= 45,	// ガチャを回す
	SendInviteMessage			= 46,	// 招待メッセージを送る
	GetMessage					= 47,	// メッセージを受け取る
	SearchShop					= 48,	// お店を探す
	HoneyHead					= 49,	// はちみつが頭に落ちた
	TapObake					= 50,	// おばけをタップ
	PlaySweetsCatch				= 51,	// スイーツキャッチ
	PetGetEgg					= 52,	// ペットの卵を手に入れる
	PetAction1					= 53,	// ペット: つんつん
	PetAction2					= 54,	// ペット: フラスコ
	PetAction5					= 55,	// よそのペット: なでなで
	PetAction6					= 56,	// よそのペット: ぺんぺん
	PetGiveMeal					= 57,	// ペットにごはん
	PetHasGoneOut				= 58,	// ペットのおでかけ
	PetHatching					= 59,	// ペットの孵化
	PetAdultEvolution			= 60,	// ペットの成体への進化
	PinMove						= 61,	// ピンの移動
	BuildingLevelChange			= 62,	// 建物のレベル変更
	SeeMissionLibrary			= 63,	// ミッションライブラリを見る
	ItemAutoCollectionStart		= 64,	// 自動収集の開始
	ItemAutoCollectionReceived	= 65,	// 自動収集の受け取り
	PurchaseTakarakujiTicket	= 66,	// 宝くじを買う
	CheckTakarakujiWinning		= 67,	// 宝くじの当選確認
	LevelUpSpecial				= 99,	// 読み込みのたびに消す一時的なレベルアップ記録
}
