/*
 * Gives one player's street a single object for reaching two kinds of entity sets. The first kind
 * is the shared sets owned by an attached GameContext: each forwarding getter checks that
 * GameContext has been set and then hands back that context's set. The second kind is the street's
 * own sets, held in auto-properties whose attributes mark them for database saving, server saving
 * and device-change transfer. Constructors may pass a SQLiteConnection to the DbContext base and
 * may attach the GameContext, which can also be assigned later through its public setter; no
 * forwarded getter works until it is. GetEntitySetsToSaveToServer and
 * GetEntityTypesToTransferOnDeviceChanged read those attribute markings back, Player, OtherStatus,
 * PlayerJheon and PlayerStampCount each pick the single row out of their set, and Inactivate drops
 * the base's connection reference.
 */
using System;
using System.Collections.Generic;
using TallaZa.Data.SQLite;
using System.Linq;

namespace TallaZa.Data
{
	/// <summary>
	/// Derives from DbContext, which owns the dbConnection field cleared by Inactivate; nothing in
	/// this class opens, queries or writes through a connection itself, so that work lies with the
	/// base and with the attribute-marked local sets.
	/// </summary>
	public class StreetContext : DbContext
	{
		#region コンストラクタ
		/// <summary>
		/// Connection-only form: the connection goes to the DbContext base while GameContext stays
		/// null, so the street's own sets can be used, but every forwarded master-data getter
		/// throws InvalidOperationException until GameContext is assigned.
		/// </summary>
		public StreetContext(SQLiteConnection dbConnection) : base(dbConnection)
		{
		}

		/// <summary>
		/// No connection is passed to the base, and GameContext also stays null; callers must
		/// assign GameContext through its public setter before reading any forwarded set, or each
		/// such read throws.
		/// </summary>
		public StreetContext()
		{
			
		}

		/// <summary>
		/// Chains through the connection-only constructor, so the base receives the connection
		/// first and GameContext is assigned only afterwards; anything run during base construction
		/// therefore still sees GameContext as null.
		/// </summary>
		public StreetContext(GameContext gameContext, SQLiteConnection dbConnection) : this(dbConnection)
		{
			// Only a reference is stored and none of the GameContext's sets are copied, so several
			// StreetContext instances built with the same GameContext all read the same shared
			// sets through their forwarding getters.
			GameContext = gameContext;
		}

		/// <summary>
		/// Without a connection: this() runs the parameterless constructor, which in turn runs the
		/// base's parameterless constructor, and only then is GameContext set.
		/// </summary>
		public StreetContext(GameContext gameContext) : this()
		{
			// From here on the forwarding getters stop throwing; passing null leaves the context
			// in the same unattached state as the parameterless constructor.
			GameContext = gameContext;
		}
		#endregion

		#region GameContextに属しているEntitySet

		/// <summary>花火セット</summary>
		public FireworkSet Fireworks
		{ 
			// No value is cached and there is no setter, so the set cannot be swapped through a
			// StreetContext; what this returns changes only if GameContext itself is reassigned or
			// starts handing out a different object.
			get 
			{
				// The guard runs on every read rather than once at construction, because
				// GameContext is a settable property and may be attached, replaced or set back to
				// null after the object exists.
				if (GameContext == null)
				{
					// The message text is the same in every forwarding getter, so when this
					// exception shows up, the stack trace, not the message, tells which set was
					// being read.
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				// The result is passed straight through; no null check or copy is applied to the
				// returned set itself.
				return GameContext.Fireworks;
			}
		}

		/// <summary>建物を建てる為に必要となるアイテムセット</summary>
		public RequiredItemsToBuildSet RequiredItemsToBuilds
		{ 
			get 
			{
				// Example of the guard: new StreetContext(connection).RequiredItemsToBuilds throws
				// InvalidOperationException, while new StreetContext(game,
				// connection).RequiredItemsToBuilds returns game.RequiredItemsToBuilds.
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				return GameContext.RequiredItemsToBuilds;
			}
		}

		/// <summary>AssetBundle名を控えるセット</summary>
		public AssetBundleDataSet AssetBundleData
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				// A plain pass-through; reading it does not touch this context's own connection.
				return GameContext.AssetBundleData;
			}
		}

		/// <summary>バッジセット</summary>
		public BadgeSet Badges
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				// Badges is the shared master list; the street's per-player badge state is
				// PlayerBadgeStatuses, which this class holds itself and marks only for database
				// saving, so it appears in neither the server list nor the transfer list.
				return GameContext.Badges;
			}
		}

		/// <summary>街のマスタデータセット</summary>
		public BuildingSet Buildings
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				// Shared building master data; the buildings placed in this street are the local
				// PlayerBuildings set, which carries both SaveToServer and
				// TransferOnDeviceChanged.
				return GameContext.Buildings;
			}
		}

		/// <summary>ショップに表示、並べる建物に関するセット</summary>
		public BuildingShopOrderSet BuildingShopOrders
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				// Comes from the shared GameContext like the building data above; no per-street
				// ordering is kept in this class.
				return GameContext.BuildingShopOrders;
			}
		}

		/// <summary>キャラクターの体の色セット</summary>
		public CharacterColorSet CharacterColors
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				return GameContext.CharacterColors;
			}
		}

		/// <summary>キャラクターセット</summary>
		public CharacterSet Characters
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				// Master character data only; the player's own characters are the local
				// PlayerCharacters set, which is marked for server saving and device transfer.
				return GameContext.Characters;
			}
		}

		/// <summary>時計ダイヤルメッセージセット</summary>
		public ClockDialMessageSet ClockDialMessages
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				// Passed through unchanged, in the same way as ClockDials below.
				return GameContext.ClockDialMessages;
			}
		}

		/// <summary>時計ダイヤルセット</summary>
		public ClockDialSet ClockDials
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				return GameContext.ClockDials;
			}
		}

		/// <summary>服セット</summary>
		public ClothSet Clothes
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				// Shared clothing data; per-street NPC parts are kept separately in the local
				// PlayerNpcCustomParts set.
				return GameContext.Clothes;
			}
		}

		/// <summary>キャラクターの組み合わせセット</summary>
		public ComboSet Combos
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				return GameContext.Combos;
			}
		}

		/// <summary>土地拡張セット</summary>
		public ExpandLandSet ExpandLands
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				// Forwarded like the rest; this class keeps no record of which expansions the
				// street has used.
				return GameContext.ExpandLands;
			}
		}

		/// <summary>効果音設定セット</summary>
		public AudioClipDataSet AudioClipData
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				// Read-only access to the GameContext's audio set; there is no setter here.
				return GameContext.AudioClipData;
			}
		}

		/// <summary>バランス調整セット</summary>
		public BalanceSettingsSet BalanceSettingsSet
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				// Forwarded as a whole; compare OtherStatus, whose single row this class extracts
				// itself with SingleOrDefault from a local set.
				return GameContext.BalanceSettingsSet;
			}
		}

		/// <summary>バランス調整項目</summary>
		public BalanceSettings BalanceSettings
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				// The single settings item also comes from GameContext and is not derived here
				// from BalanceSettingsSet, so how that item relates to its set is up to
				// GameContext; the other Settings and SettingsSet pairs below follow the same
				// rule.
				return GameContext.BalanceSettings;
			}
		}

		/// <summary>体</summary>
		public BodySet Bodies
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				return GameContext.Bodies;
			}
		}

		/// <summary>建物の体、服、色のリストのセット</summary>
		public BuildingBodyClothSetDataSet BuildingBodyClothSetData
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				// Shared appearance data; NonThemeBodyClothSetData and ObakeSetData further down
				// are forwarded the same way.
				return GameContext.BuildingBodyClothSetData;
			}
		}

		/// <summary>建物Prefab色なしの色情報セット</summary>
		public BuildingColorSet BuildingColors
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				return GameContext.BuildingColors;
			}
		}

		/// <summary>建物工場セット</summary>
		public BuildingFactorySet BuildingFactories
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				// Another forwarded master set, guarded like the others.
				return GameContext.BuildingFactories;
			}
		}

		/// <summary>乗り物に乗る場合のキャラクターのアニメーションをセットしたセット</summary>
		public BuildingRideCharacterAnimationSet BuildingRideCharacterAnimations
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				return GameContext.BuildingRideCharacterAnimations;
			}
		}

		/// <summary>プレイヤーの街にある乗り物</summary>
		public BuildingRideSet BuildingRides
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				// The summary speaks of the player's street, but the set comes from GameContext
				// and carries no SaveToServer or TransferOnDeviceChanged attribute here, so
				// neither list method at the end of the class picks it up from this property.
				return GameContext.BuildingRides;
			}
		}

		/// <summary>条件の集合体のリスト</summary>
		public DisplayConditionGroupSet DisplayConditionGroups
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				return GameContext.DisplayConditionGroups;
			}
		}

		/// <summary>要素セット</summary>
		public DisplayConditionSet DisplayConditions
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				// DisplayConditions and DisplayConditionGroups are forwarded separately; this
				// class does not link one to the other.
				return GameContext.DisplayConditions;
			}
		}

		/// <summary>環境設定セット</summary>
		public EnvironmentSettingsSet EnvironmentSettingsSet
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				return GameContext.EnvironmentSettingsSet;
			}
		}

		/// <summary>環境設定項目</summary>
		public EnvironmentSettings EnvironmentSettings
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				// Like BalanceSettings, taken whole from GameContext rather than picked out of
				// EnvironmentSettingsSet.
				return GameContext.EnvironmentSettings;
			}
		}

		/// <summary>ガチャアイテムセット</summary>
		public GachaItemSet GachaItems
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				return GameContext.GachaItems;
			}
		}

		/// <summary>ガチャショップセット</summary>
		public GachaSeriesShopSet GachaSeriesShops
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				// Forwarded; GachaItems and GachaTickets around it follow the same guard.
				return GameContext.GachaSeriesShops;
			}
		}

		/// <summary>ガチャチケット</summary>
		public GachaTicketSet GachaTickets
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				return GameContext.GachaTickets;
			}
		}

		/// <summary>ハラペコキャラクターのセット</summary>
		public HarapekoDataSet HarapekoData
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				// Shared data only; the street's own harapeko characters are in
				// PlayerLocalHarapekos, a local set marked for the database, the server and device
				// transfer.
				return GameContext.HarapekoData;
			}
		}

		/// <summary>ハラペコシリーズセット</summary>
		public HarapekoSeriesSet HarapekoSeries
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				return GameContext.HarapekoSeries;
			}
		}

		/// <summary>ハチ生成設定セット</summary>
		public HoneybeeSettingsSet HoneybeeSettingsSet
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				// Forwarded as a set, with HoneybeeSettings as its separately forwarded single
				// item.
				return GameContext.HoneybeeSettingsSet;
			}
		}

		/// <summary>ハチ生成設定項目</summary>
		public HoneybeeSettings HoneybeeSettings
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				return GameContext.HoneybeeSettings;
			}
		}

		/// <summary>招待イベントセット</summary>
		public InvitationEventSet InvitationEvents
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				// Invitation master data comes from GameContext; the street's own invitation
				// counts are the local PlayerTotalSentInvitations set.
				return GameContext.InvitationEvents;
			}
		}

		/// <summary>招待メッセージセット</summary>
		public InviteMessageSet InviteMessages
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				return GameContext.InviteMessages;
			}
		}

		/// <summary>招待成功報酬セット</summary>
		public InviteSuccessRewardSet InviteSuccessRewards
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				// Reward definitions are shared; rewards the player has already received are
				// recorded locally in PlayerTotalSentInvitationReceivedRewards.
				return GameContext.InviteSuccessRewards;
			}
		}

		/// <summary>アイテム自動回収セット</summary>
		public ItemAutoCollectorSet ItemAutoCollectors
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				// Collector definitions come from GameContext, while the player's collections and
				// their entries are the two local sets PlayerItemAutoCollections and
				// PlayerItemAutoCollectionEntries.
				return GameContext.ItemAutoCollectors;
			}
		}

		/// <summary>アイテム素材セット</summary>
		public ItemMaterialSet ItemMaterials
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				return GameContext.ItemMaterials;
			}
		}

		/// <summary>アイテムセット</summary>
		public ItemSet Items
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				// Master item data; what the player owns is held locally in PlayerItems and
				// PlayerHadItems, both marked for server saving and transfer.
				return GameContext.Items;
			}
		}

		/// <summary>双眼鏡設定セット</summary>
		public JheonSettingsSet JheonSettingsSet
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				return GameContext.JheonSettingsSet;
			}
		}

		/// <summary>双眼鏡設定項目</summary>
		public JheonSettings JheonSettings
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				// JheonSettings comes from GameContext, whereas PlayerJheon is taken locally from
				// PlayerJheons with SingleOrDefault, and that local set is marked only for
				// database saving.
				return GameContext.JheonSettings;
			}
		}

		/// <summary>建物の機能が開放されるレベル</summary>
		public LevelBuildingSet LevelBuildings
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				return GameContext.LevelBuildings;
			}
		}

		/// <summary>キャラクターの機能が開放されるレベル</summary>
		public LevelCharacterSet LevelCharacters
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				// Level thresholds are shared, so two streets using the same GameContext see
				// identical values.
				return GameContext.LevelCharacters;
			}
		}

		/// <summary>キャラクターが選択できるレベル</summary>
		public LevelPlayerSet LevelPlayers
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				return GameContext.LevelPlayers;
			}
		}

		/// <summary>LINEでできるアクションセット</summary>
		public LineAdsActionEventSet LineAdsActionEvents
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				return GameContext.LineAdsActionEvents;
			}
		}

		/// <summary>
		/// Although this is a log set, it is forwarded from GameContext and has none of the local
		/// save attributes, so it is not among the sets returned by GetEntitySetsToSaveToServer;
		/// the street's own coin records are PlayerCoinHistories and PlayerCoinHistoryData.
		/// </summary>
		public LogCoinFlowStatementSet LogCoinFlowStatements
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				return GameContext.LogCoinFlowStatements;
			}
		}

		/// <summary>
		/// Same pattern as LogCoinFlowStatements: a shared set guarded by the attach check and
		/// absent from this class's attribute-based lists.
		/// </summary>
		public LogMarbleFlowStatementSet LogMarbleFlowStatements
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				return GameContext.LogMarbleFlowStatements;
			}
		}

		/// <summary>ログインボーナスシリーズセット</summary>
		public LoginBonusSeriesSet LoginBonusSeries
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				return GameContext.LoginBonusSeries;
			}
		}

		/// <summary>ログインボーナスセット</summary>
		public LoginBonusSet LoginBonuses
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				// Bonus definitions are shared; the player's own login-bonus state is the local
				// PlayerLoginBonuses set.
				return GameContext.LoginBonuses;
			}
		}

		/// <summary>ログインボーナス設定セット</summary>
		public LoginBonusSettingsSet LoginBonusSettingsSet
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				return GameContext.LoginBonusSettingsSet;
			}
		}

		/// <summary>ログインボーナス設定項目</summary>
		public LoginBonusSettings LoginBonusSettings
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				// Single settings item, forwarded rather than derived from LoginBonusSettingsSet.
				return GameContext.LoginBonusSettings;
			}
		}

		/// <summary>幸運の友を迎え入れた時の報酬セット</summary>
		public LuckyFriendRewardSet LuckyFriendRewards
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				// Forwarded master data with the same attach-before-use rule.
				return GameContext.LuckyFriendRewards;
			}
		}

		/// <summary>ミッションゴールセット</summary>
		public MissionGoalSet MissionGoals
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				return GameContext.MissionGoals;
			}
		}

		/// <summary>ミッションライブラリグループセット</summary>
		public MissionLibraryGroupSet MissionLibraryGroups
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				return GameContext.MissionLibraryGroups;
			}
		}

		/// <summary>ミッションライブラリ必要条件</summary>
		public MissionLibraryRequireSet MissionLibraryRequires
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				// One of several forwarded mission-library sets; the player's own groups are kept
				// in the local PlayerMissionLibraryGroups.
				return GameContext.MissionLibraryRequires;
			}
		}

		/// <summary>ミッションライブラリセット</summary>
		public MissionLibrarySet MissionLibraries
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				return GameContext.MissionLibraries;
			}
		}

		/// <summary>ミッションライブラリ設定セット</summary>
		public MissionLibrarySettingsSet MissionLibrarySettingsSet
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				return GameContext.MissionLibrarySettingsSet;
			}
		}

		/// <summary>ミッションライブラリ設定項目</summary>
		public MissionLibrarySettings MissionLibrarySettings
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				// Taken directly from GameContext, in line with the other Settings items.
				return GameContext.MissionLibrarySettings;
			}
		}

		/// <summary>ミッションの前提条件セット</summary>
		public MissionPrerequisiteSet MissionPrerequisites
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				return GameContext.MissionPrerequisites;
			}
		}

		/// <summary>ミッションセット</summary>
		public MissionSet Missions
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				// Mission definitions are shared; per-player progress is the local PlayerMissions
				// set, marked for the server and device transfer.
				return GameContext.Missions;
			}
		}

		/// <summary>名前のマスタデータセット</summary>
		public NameSet Names
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				return GameContext.Names;
			}
		}

		/// <summary>NEWバッジ数セット</summary>
		public NewsBadgeCountSet NewsBadgeCounts
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				// Shared counts; the player's own counts are PlayerNewsBadgeCounts, marked only
				// for the database.
				return GameContext.NewsBadgeCounts;
			}
		}

		/// <summary>テーマがない場合の体、服、色のリストのセット</summary>
		public NonThemeBodyClothSetDataSet NonThemeBodyClothSetData
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				return GameContext.NonThemeBodyClothSetData;
			}
		}

		/// <summary>お知らせインセンティブセット</summary>
		public NoticeIncentiveSet NoticeIncentives
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				return GameContext.NoticeIncentives;
			}
		}

		/// <summary>お知らせ受取条件セット</summary>
		public NoticeRequireSet NoticeRequires
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				return GameContext.NoticeRequires;
			}
		}

		/// <summary>お知らせセット</summary>
		public NoticeSet Notices
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				// Forwarded notice definitions; the player-specific notices are also forwarded,
				// through PlayerNotices further down.
				return GameContext.Notices;
			}
		}

		/// <summary>NPCキャラクターの服装の変化設定セット</summary>
		public NpcClothChangeSet NpcClothChanges
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				return GameContext.NpcClothChanges;
			}
		}

		/// <summary>おばけセット</summary>
		public ObakeSet Obakes
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				// Passed through from GameContext like ObakeSetData that follows.
				return GameContext.Obakes;
			}
		}

		/// <summary>おばけと体、服、色のリスト</summary>
		public ObakeSetDataSet ObakeSetData
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				return GameContext.ObakeSetData;
			}
		}

		/// <summary>通行車両セット</summary>
		public PasserbyVehicleSet PasserbyVehicles
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				return GameContext.PasserbyVehicles;
			}
		}

		/// <summary>ペットの動作セット</summary>
		public PetActionSet PetActions
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				// Pet master sets from here on are all forwarded from GameContext; the player's
				// pets live in the local PlayerPets and PlayerPetVisits sets.
				return GameContext.PetActions;
			}
		}

		/// <summary>ペットが持ってきたアイテムセット</summary>
		public PetBroughtItemSet PetBroughtItems
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				return GameContext.PetBroughtItems;
			}
		}

		/// <summary>ペットの情報セット</summary>
		public PetDataSet PetData
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				// Shared pet data only; nothing pet-related is cached on this context.
				return GameContext.PetData;
			}
		}

		/// <summary>ペットの日記メッセージセット</summary>
		public PetDiaryMessageSet PetDiaryMessages
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				return GameContext.PetDiaryMessages;
			}
		}

		/// <summary>卵の見た目セット</summary>
		public PetEggAppearanceSet PetEggAppearances
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				return GameContext.PetEggAppearances;
			}
		}

		/// <summary>ペットイベントセット</summary>
		public PetEventSet PetEvents
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				return GameContext.PetEvents;
			}
		}

		/// <summary>進化セット</summary>
		public PetEvolutionSet PetEvolutions
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				// Evolution data is forwarded unchanged.
				return GameContext.PetEvolutions;
			}
		}

		/// <summary>お気に入りセット</summary>
		public PetFavoriteSet PetFavorites
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				return GameContext.PetFavorites;
			}
		}

		/// <summary>ご飯効果セット</summary>
		public PetMealParameterSet PetMealParameters
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				return GameContext.PetMealParameters;
			}
		}

		/// <summary>ご飯セット</summary>
		public PetMealSet PetMeals
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				// Meal definitions come from GameContext, and PetMealParameters above is forwarded
				// separately.
				return GameContext.PetMeals;
			}
		}

		/// <summary>ペットのその他の動作セット</summary>
		public PetOtherActionSet PetOtherActions
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				return GameContext.PetOtherActions;
			}
		}

		/// <summary>ペットの潜在能力レベル上昇設定セット</summary>
		public PetParameterLevelSet PetParameterLevels
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				return GameContext.PetParameterLevels;
			}
		}

		/// <summary>潜在能力の増え方</summary>
		public PetParameterPatternSet PetParameterPatterns
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				return GameContext.PetParameterPatterns;
			}
		}

		/// <summary>潜在能力セット</summary>
		public PetParameterSet PetParameters
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				// Forwarded; PetParameterLevels and PetParameterPatterns are independent
				// pass-throughs.
				return GameContext.PetParameters;
			}
		}

		/// <summary>ペットの性格の情報セット</summary>
		public PetPersonalitySet PetPersonalities
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				return GameContext.PetPersonalities;
			}
		}

		/// <summary>ペットの性格のリアクションセット</summary>
		public PetPersonalityWordSet PetPersonalityWords
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				return GameContext.PetPersonalityWords;
			}
		}

		/// <summary>ペット設定セット</summary>
		public PetSettingsSet PetSettingsSet
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				return GameContext.PetSettingsSet;
			}
		}

		/// <summary>ペット設定項目</summary>
		public PetSettings PetSettings
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				// The single pet settings item, taken from GameContext rather than from
				// PetSettingsSet.
				return GameContext.PetSettings;
			}
		}

		/// <summary>ペットの種族の名前セット</summary>
		public PetTribeSet PetTribes
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				return GameContext.PetTribes;
			}
		}

		/// <summary>
		/// Despite the player-style name, this set comes from GameContext, so it is shared by every
		/// StreetContext attached to the same GameContext rather than held per street.
		/// </summary>
		public PlayerMarbleActionTransactionSet PlayerMarbleActionTransactions
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				return GameContext.PlayerMarbleActionTransactions;
			}
		}

		/// <summary>プレイヤーのお知らせセット</summary>
		public PlayerNoticeSet PlayerNotices
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				// Player-named but forwarded: it lives on GameContext and carries no local save
				// attributes, unlike the Player-prefixed auto-properties further down.
				return GameContext.PlayerNotices;
			}
		}

		/// <summary>生成物セット</summary>
		public ResourceProductSet ResourceProducts
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				return GameContext.ResourceProducts;
			}
		}

		/// <summary>生成物スケジュールセット</summary>
		public ResourceScheduleSet ResourceSchedules
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				return GameContext.ResourceSchedules;
			}
		}

		/// <summary>リトライするアクションセット</summary>
		public RetriableRequestActionSet RetriableRequestActions
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				// Forwarded from GameContext, so it is not included in this context's server-save
				// list even though it sits alongside player data.
				return GameContext.RetriableRequestActions;
			}
		}

		/// <summary>報酬アイテムセット</summary>
		public RewardItemSet RewardItems
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				return GameContext.RewardItems;
			}
		}

		/// <summary>報酬セット</summary>
		public RewardSet Rewards
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				// Reward definitions; RewardItems above is forwarded separately.
				return GameContext.Rewards;
			}
		}

		/// <summary>街の自動建物演出一覧</summary>
		public ScheduledAnimationBuildingSet ScheduledAnimationBuildings
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				return GameContext.ScheduledAnimationBuildings;
			}
		}

		/// <summary>ショップに表示する、服のアクセサリ</summary>
		public ShopAccessorySet ShopAccessories
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				// Forwarded shop data; guarded the same way.
				return GameContext.ShopAccessories;
			}
		}

		/// <summary>スロットマシンレイアウトグループマップセット</summary>
		public SlotMachineLayoutGroupMapSet SlotMachineLayoutGroupMaps
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				return GameContext.SlotMachineLayoutGroupMaps;
			}
		}

		/// <summary>スロットマシンレイアウトグループセット</summary>
		public SlotMachineLayoutGroupSet SlotMachineLayoutGroups
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				return GameContext.SlotMachineLayoutGroups;
			}
		}

		/// <summary>スロットマシン抽選結果セット</summary>
		public SlotMachineLotSet SlotMachineLots
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				// The slot-machine sets are all forwarded one by one; this class does not combine
				// them.
				return GameContext.SlotMachineLots;
			}
		}

		/// <summary>スロットマシン前兆当選演出セット</summary>
		public SlotMachineOmenEffectSet SlotMachineOmenEffects
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				return GameContext.SlotMachineOmenEffects;
			}
		}

		/// <summary>スロットマシンリーチ演出セット</summary>
		public SlotMachineRichiEffectSet SlotMachineRichiEffects
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				return GameContext.SlotMachineRichiEffects;
			}
		}

		/// <summary>スロットマシン設定セット</summary>
		public SlotMachineSettingSet SlotMachineSettingSet
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				return GameContext.SlotMachineSettingSet;
			}
		}

		/// <summary>スロットマシン設定項目</summary>
		public SlotMachineSettings SlotMachineSettings
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				// The single slot-machine settings item, taken whole from GameContext.
				return GameContext.SlotMachineSettings;
			}
		}

		/// <summary>スロット図柄状態セット</summary>
		public SlotMachineSymbolSet SlotMachineSymbols
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				return GameContext.SlotMachineSymbols;
			}
		}

		/// <summary>スプライト名セット</summary>
		public SpriteSet Sprites
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				// Pass-through of the shared sprite set.
				return GameContext.Sprites;
			}
		}

		/// <summary>スタンプ報酬セット</summary>
		public StampRewardSet StampRewards
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				return GameContext.StampRewards;
			}
		}

		/// <summary>スイーツキャッチ設定セット</summary>
		public SweetsCatchSettingsSet SweetsCatchSettingsSet
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				return GameContext.SweetsCatchSettingsSet;
			}
		}

		/// <summary>スイーツキャッチ設定項目</summary>
		public SweetsCatchSettings SweetsCatchSettings
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				// Single settings item for sweets catch, forwarded like the other Settings items.
				return GameContext.SweetsCatchSettings;
			}
		}

		/// <summary>宝くじイベントセット</summary>
		public TakarakujiEventSet TakarakujiEvents
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				return GameContext.TakarakujiEvents;
			}
		}

		/// <summary>宝くじイベント報酬セット</summary>
		public TakarakujiPrizeSet TakarakujiPrizes
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				return GameContext.TakarakujiPrizes;
			}
		}

		/// <summary>宝くじイベント当選番号セット</summary>
		public TakarakujiWinningNumberSet TakarakujiWinningNumbers
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				// Winning numbers are shared data; the player's tickets and event state are the
				// local PlayerTakarakujiTickets and PlayerTakarakujiEvents sets.
				return GameContext.TakarakujiWinningNumbers;
			}
		}

		/// <summary>Tipsセット</summary>
		public TipSet Tips
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				return GameContext.Tips;
			}
		}

		/// <summary>チュートリアル案内セット</summary>
		public TutorialNavigationSet TutorialNavigations
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				// Forwarded tutorial data; this class keeps no tutorial progress of its own.
				return GameContext.TutorialNavigations;
			}
		}

		/// <summary>乗り物の画像情報をまとめたセット</summary>
		public VehicleDataSet VehicleData
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				return GameContext.VehicleData;
			}
		}

		/// <summary>乗り物の乗客設定のセット</summary>
		public VehiclePassengerSet VehiclePassengers
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				// Vehicle sets are passed through unchanged, as is VehicleStationData below.
				return GameContext.VehiclePassengers;
			}
		}

		/// <summary>駅の画像情報をまとめたセット</summary>
		public VehicleStationDataSet VehicleStationData
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				return GameContext.VehicleStationData;
			}
		}

		/// <summary>作業台設定セット</summary>
		public WorkshopSettingSet WorkshopSettings
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				// Naming is crossed here: the property WorkshopSettings returns the set type
				// WorkshopSettingSet, and WorkshopSetting below returns the single item of type
				// WorkshopSettings.
				return GameContext.WorkshopSettings;
			}
		}

		/// <summary>作業台設定項目</summary>
		public WorkshopSettings WorkshopSetting
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				// The single workshop item, forwarded and not derived from the set above.
				return GameContext.WorkshopSetting;
			}
		}

		/// <summary>
		/// A forwarded set distinct from Fireworks at the top of this region; both go through the
		/// same guard.
		/// </summary>
		public FireworkSetDataSet FireworkSetData
		{ 
			get 
			{
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				return GameContext.FireworkSetData;
			}
		}
		#endregion

		#region StreetContextのみに存在するEntitySet

		/// <summary>ストリートでプレイヤーがもつハラペコキャラクター</summary>
		[DbEntitySetProperty(SaveToDb=true)]
		[SaveToServer]
		[TransferOnDeviceChanged]
		public PlayerLocalHarapekoSet PlayerLocalHarapekos{ get; set; }

		/// <summary>その他のMyStreet状態セット</summary>
		[DbEntitySetProperty(SaveToDb=true)]
		public OtherStatusSet OtherStatuses{ get; set; }
		
		/// <summary>
		/// その他のMyStreet状態
		/// 1行のみで良い為EntitySetではなく直接指定
		/// </summary>
		public OtherStatus OtherStatus{ get { return OtherStatuses.SingleOrDefault(); } }
		
		/// <summary>プレイヤーの活動記録セット</summary>
		[DbEntitySetProperty(SaveToDb=true)]
		[TransferOnDeviceChanged]
		[SaveToServer]
		public PlayerActivityHistorySet PlayerActivityHistories{ get; set; }

		/// <summary>プレイヤーの活動セット</summary>
		[DbEntitySetProperty(SaveToDb=true)]
		[SaveToServer]
		[TransferOnDeviceChanged]
		public PlayerActivitySet PlayerActivities{ get; set; }

		/// <summary>プレイヤーのバッジセット</summary>
		[DbEntitySetProperty(SaveToDb=true)]
		public PlayerBadgeStatusSet PlayerBadgeStatuses{ get; set; }

		/// <summary>プレイヤーの街に所有している建物セット</summary>
		[DbEntitySetProperty(SaveToDb=true)]
		[SaveToServer]
		[TransferOnDeviceChanged]
		public PlayerBuildingSet PlayerBuildings{ get; set; }

		/// <summary>プレイヤーがポップアップさせることができるアイテムセット</summary>
		[DbEntitySetProperty(SaveToDb=true)]
		public PlayerCanPopItemSet PlayerCanPopItems{ get; set; }

		/// <summary>プレイヤーのキャラクターのセット</summary>
		[DbEntitySetProperty(SaveToDb=true)]
		[TransferOnDeviceChanged]
		[SaveToServer]
		public PlayerCharacterSet PlayerCharacters{ get; set; }

		/// <summary>コイン履歴データ</summary>
		[DbEntitySetProperty(SaveToDb=true)]
		public PlayerCoinHistoryDataSet PlayerCoinHistoryData{ get; set; }

		/// <summary>プレイヤーのコイン履歴のセット</summary>
		[DbEntitySetProperty(SaveToDb=true)]
		[SaveToServer]
		public PlayerCoinHistorySet PlayerCoinHistories{ get; set; }
		
		/// <summary>押収物セット</summary>
		[DbEntitySetProperty(SaveToDb=true)]
		[SaveToServer]
		[TransferOnDeviceChanged]
		public PlayerConfiscationSet PlayerConfiscations{ get; set; }
		
		/// <summary>他プレイヤーに送った建物の機能を制限するプレイヤーの建物セット</summary>
		[DbEntitySetProperty(SaveToDb=true)]
		public PlayerGiftBuildingForFriendSet PlayerGiftBuildingForFriends{ get; set; }

		/// <summary>プレイヤーがあげたアイテム履歴のセット</summary>
		[DbEntitySetProperty(SaveToDb=true)]
		public PlayerGiveItemHistorySet PlayerGiveItemHistories{ get; set; }

		/// <summary>プレイヤーが所持している建物</summary>
		[TransferOnDeviceChanged]
		[SaveToServer]
		[DbEntitySetProperty(SaveToDb=true)]
		public PlayerHadBuildingSet PlayerHadBuildings{ get; set; }

		/// <summary>プレイヤーが所持しているアイテムセット</summary>
		[DbEntitySetProperty(SaveToDb=true)]
		[SaveToServer]
		[TransferOnDeviceChanged]
		public PlayerHadItemSet PlayerHadItems{ get; set; }

		/// <summary>アイテム自動回収エントリー</summary>
		[DbEntitySetProperty(SaveToDb=true)]
		[TransferOnDeviceChanged]
		[SaveToServer]
		public PlayerItemAutoCollectionEntrySet PlayerItemAutoCollectionEntries{ get; set; }

		/// <summary>プレイヤーのアイテム自動回収セット</summary>
		[SaveToServer]
		[TransferOnDeviceChanged]
		[DbEntitySetProperty(SaveToDb=true)]
		public PlayerItemAutoCollectionSet PlayerItemAutoCollections{ get; set; }

		/// <summary>プレイヤーが所持しているアイテムセット</summary>
		[DbEntitySetProperty(SaveToDb=true)]
		[SaveToServer]
		[TransferOnDeviceChanged]
		public PlayerItemSet PlayerItems{ get; set; }

		/// <summary>プレイヤーの双眼鏡セット</summary>
		[DbEntitySetProperty(SaveToDb=true)]
		public PlayerJheonSet PlayerJheons{ get; set; }
		
		/// <summary>
		/// プレイヤーの双眼鏡
		/// 1行のみで良い為EntitySetではなく直接指定
		/// </summary>
		public PlayerJheon PlayerJheon{ get { return PlayerJheons.SingleOrDefault(); } }

		/// <summary>プレイヤーのログインボーナスセット</summary>
		[DbEntitySetProperty(SaveToDb=true)]
		[SaveToServer]
		[TransferOnDeviceChanged]
		public PlayerLoginBonusSet PlayerLoginBonuses{ get; set; }

		/// <summary>プレイヤーのミッションライブラリグループセット</summary>
		[DbEntitySetProperty(SaveToDb=true)]
		[SaveToServer]
		[TransferOnDeviceChanged]
		public PlayerMissionLibraryGroupSet PlayerMissionLibraryGroups{ get; set; }

		/// <summary>プレイヤーのミッションセット</summary>
		[DbEntitySetProperty(SaveToDb=true)]
		[SaveToServer]
		[TransferOnDeviceChanged]
		public PlayerMissionSet PlayerMissions{ get; set; }

		/// <summary>プレイヤーのNEWバッジ数セット</summary>
		[DbEntitySetProperty(SaveToDb=true)]
		public PlayerNewsBadgeCountSet PlayerNewsBadgeCounts{ get; set; }

		/// <summary>プレイヤーのNPCカスタムパーツセット</summary>
		[DbEntitySetProperty(SaveToDb=true)]
		[TransferOnDeviceChanged]
		[SaveToServer]
		public PlayerNpcCustomPartSet PlayerNpcCustomParts{ get; set; }

		/// <summary>プレイヤーのペット持ち状態</summary>
		[DbEntitySetProperty(SaveToDb=true)]
		[TransferOnDeviceChanged]
		[SaveToServer]
		public PlayerPetBroughtStatusSet PlayerPetBroughtStatuses{ get; set; }

		/// <summary>プレイヤーのペットセット</summary>
		[SaveToServer]
		[TransferOnDeviceChanged]
		[DbEntitySetProperty(SaveToDb=true)]
		public PlayerPetSet PlayerPets{ get; set; }

		/// <summary>プレイヤーのペットが遊びに来たセット</summary>
		[SaveToServer]
		[TransferOnDeviceChanged]
		[DbEntitySetProperty(SaveToDb=true)]
		public PlayerPetVisitSet PlayerPetVisits{ get; set; }
		
		/// <summary>プレイヤーが購入した課金アイテムセット</summary>
		[DbEntitySetProperty(SaveToDb=true)]
		[TransferOnDeviceChanged]
		[SaveToServer]
		public PlayerPurchasedRealMoneyItemSet PlayerPurchasedRealMoneyItems{ get; set; }
		
		/// <summary>プレイヤーが予約した建物セット</summary>
		[DbEntitySetProperty(SaveToDb=true)]
		[SaveToServer]
		[TransferOnDeviceChanged]
		public PlayerReservationBuildingSet PlayerReservationBuildings{ get; set; }
		
		/// <summary>プレイヤーの呼び込みスロットセット</summary>
		[TransferOnDeviceChanged]
		[SaveToServer]
		[DbEntitySetProperty(SaveToDb=true)]
		public PlayerResourceInjectionSlotSet PlayerResourceInjectionSlots{ get; set; }

		/// <summary>プレイヤーのシーンセット</summary>
		[SaveToServer]
		[DbEntitySetProperty(SaveToDb=true)]
		[TransferOnDeviceChanged]
		public PlayerSceneSet PlayerScenes{ get; set; }

		/// <summary>プレイヤーのセット</summary>
		[SaveToServer]
		[TransferOnDeviceChanged]
		[DbEntitySetProperty(SaveToDb=true)]
		public PlayerSet Players{ get; set; }

		/// <summary>プレイヤーのスタンプ報酬受け取りセット</summary>
		[SaveToServer]
		[DbEntitySetProperty(SaveToDb=true)]
		[TransferOnDeviceChanged]
		public PlayerStampCountSet PlayerStampCounts{ get; set; }
		
		/// <summary>
		/// プレイヤーのスタンプ報酬受け取り
		/// 1行のみで良い為EntitySetではなく直接指定
		/// </summary>
		public PlayerStampCount PlayerStampCount{ get { return PlayerStampCounts.SingleOrDefault(); } }
		
		/// <summary>プレイヤーの宝くじイベントセット</summary>
		[DbEntitySetProperty(SaveToDb=true)]
		[TransferOnDeviceChanged]
		[SaveToServer]
		public PlayerTakarakujiEventSet PlayerTakarakujiEvents{ get; set; }

		/// <summary>プレイヤーのTakarakujiTicketセット</summary>
		[SaveToServer]
		[DbEntitySetProperty(SaveToDb=true)]
		[TransferOnDeviceChanged]
		public PlayerTakarakujiTicketSet PlayerTakarakujiTickets{ get; set; }

		/// <summary>プレイヤーの送信した招待成功による受信した報酬のセット</summary>
		[SaveToServer]
		[TransferOnDeviceChanged]
		[DbEntitySetProperty(SaveToDb=true)]
		public PlayerTotalSentInvitationReceivedRewardSet PlayerTotalSentInvitationReceivedRewards{ get; set; }

		/// <summary>プレイヤーの送信した招待成功の回数セット</summary>
		[TransferOnDeviceChanged]
		[DbEntitySetProperty(SaveToDb=true)]
		[SaveToServer]
		public PlayerTotalSentInvitationSet PlayerTotalSentInvitations{ get; set; }

		/// <summary>プレイヤーのうらないの履歴のセット</summary>
		[DbEntitySetProperty(SaveToDb=true)]
		public PlayerUranaiHistorySet PlayerUranaiHistories{ get; set; }

		/// <summary>所属しているゲームコンテキスト</summary>
		public GameContext GameContext{ get; set; }
		#endregion

		#region プロパティ
		/// <summary>
		/// プレイヤー
		/// 1行のみで良い為EntitySetではなく直接指定
		/// </summary>
		public virtual Player Player
		{
			// Virtual, so a derived context may supply the player differently; IsFriendStreet,
			// which returns false here, is the other virtual hook of this kind.
			get
			{
				// An unassigned Players set yields a null Player instead of an exception, so
				// Player can be read on a context whose sets are not yet filled in.
				if (Players == null)
				{
					return null;
				}
				
				// With System.Linq's SingleOrDefault, zero rows give null, one row gives that row,
				// and two or more rows throw InvalidOperationException, so Players must hold at
				// most one entry; OtherStatus, PlayerJheon and PlayerStampCount make the same call
				// without this null check on their set.
				return Players.SingleOrDefault();
			}
		}

		/// <summary>フレンドストリートかどうか</summary>
		public virtual bool IsFriendStreet { get { return false; } }
		#endregion

		/// <summary>押収物</summary>
		public EntitySet<GameContext, Confiscation> Confiscations
		{
			// Shared confiscation master data, typed as the generic EntitySet<GameContext,
			// Confiscation> instead of a dedicated set class; the player's own confiscations are
			// the local PlayerConfiscations set.
			get
			{
				// Sits outside the forwarding region but applies the same attach-before-use check.
				if (GameContext == null)
				{
					throw new InvalidOperationException("GameContext not yet attached.");
				}
				// Returned as is from GameContext; no wrapping or filtering is applied.
				return GameContext.Confiscations;
			}
		}
		
		/// <summary>サーバー上に保存したいEntitySetのリストを返す</summary>
		public IEnumerable<IEntitySet> GetEntitySetsToSaveToServer()
		{
			// Hands the attribute search to the DbContext base. Here only local sets carry
			// SaveToServer, and every set marked TransferOnDeviceChanged is also marked
			// SaveToServer, while PlayerCoinHistories is marked for the server alone. This list
			// therefore contains PlayerCoinHistories but none of the database-only sets such as
			// PlayerBadgeStatuses, PlayerUranaiHistories or OtherStatuses.
			return GetEntitySetsWithAttribute<SaveToServerAttribute>(false);
		}
		
		/// <summary>端末変更時に移行したいEntitySetの型のリストを返す</summary>
		public IEnumerable<Type> GetEntityTypesToTransferOnDeviceChanged()
		{
			// Returns entity types, not set instances, taken from the property descriptors the
			// base finds carrying TransferOnDeviceChanged. The select is deferred, so EntityType
			// is read when the caller enumerates. For example, PlayerItems' type is included,
			// while PlayerCoinHistories and PlayerCanPopItems are not.
			return (from x in GetEntitySetPropertiesWithAttribute<TransferOnDeviceChangedAttribute>() select x.EntityType);
		}
		
		/// <summary>
		/// 無効化する
		/// このコンテキストのDB接続を切り離す
		/// </summary>
		public void Inactivate()
		{
			// Clears only the connection reference inherited from DbContext; nothing here closes
			// or disposes the connection object, and GameContext and all entity-set properties
			// keep their values, so forwarded master data stays readable after this call.
			dbConnection = null;
		}
	}
}
