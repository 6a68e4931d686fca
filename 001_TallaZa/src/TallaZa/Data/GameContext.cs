/*
 * Holds the game's master and save data as a SQLite-backed DbContext: each entity-set property is
 * tagged with attributes, and the sync, save-to-server and device-transfer operations pick their
 * sets by those attributes. The player's own street lives in a StreetContext created in the
 * constructor and sharing the connection. A FriendStreetContext can be attached while visiting
 * another player. Loading, saving, server upload and transfer each handle this context's sets
 * first and then extend the work with the matching sets or types from Street. Inactivate marks the
 * context discarded, drops its connection and cascades to Street, so pending callbacks can see
 * that it is no longer in use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TallaZa.Data.SQLite;
using System.Linq;
using EVVEVEX.Promise;

namespace TallaZa.Data
{
    /// <summary>
    /// The game context.
    /// </summary>
    public class GameContext : DbContext
    {
        /// <summary>
        /// The connection goes to the base DbContext, which exposes it as dbConnection to
        /// SaveChanges and OnTransferOnDeviceChanged below.
        /// </summary>
        public GameContext(SQLiteConnection dbConnection)
            : base(dbConnection )
        {
            // Street is assigned only in the two constructors, and it gets both a back-reference
            // to this context and the same connection, so player-street tables live in the same
            // database.
            Street = new StreetContext(this, dbConnection);

            IsActive = true;
        }

        /// <summary>
        /// Street is built here without a connection argument, unlike the other constructor.
        /// </summary>
        public GameContext()
        {
            Street = new StreetContext(this);

            // IsActive stays true until Inactivate; the SaveToServer continuation reads it to
            // decide whether to touch Street.
            IsActive = true;
        }

        /// <summary>
        /// Gets the DateTime of last syncing data.
        /// </summary>
        public static DateTime LastSyncAt { get; private set; }

        /// <summary>
        /// Gets the Street.
        /// </summary>
        public StreetContext Street { get; private set; }

        /// <summary>
        /// Gets the FriendStreet.
        /// </summary>
        public FriendStreetContext FriendStreet { get; private set; }

        /// <summary>
        /// Gets the active street.
        /// </summary>
        public StreetContext ActiveStreet
        {
            get
            {
                // The choice rests only on LSGameManager.IsPlayerScene and not on whether a friend
                // street is attached.
                if (LSGameManager.IsPlayerScene) {
                    return Street;
                }
                // FriendStreet is null before SwitchActiveStreetToFriends and after
                // SwitchActiveStreetToPlayer, so in that case callers get null here.
                return FriendStreet;
            }
        }

        /// <summary>
        /// Gets whether this context is in-use or discarded.
        /// </summary>
        public bool IsActive { get; private set; }
        
        /// <summary>
        /// Gets the player.
        /// </summary>
        public Player Player { get { return Street.Player; } }

        /// <summary>
        /// Gets the players.
        /// </summary>
        public PlayerSet Players { get { return Street.Players; } }
        
        /* Tables in save-data: start */
        [DbEntitySetProperty]
        [SyncFromServer]
        public FireworkSet Fireworks { get; set; }
        
        /// <summary>
        /// SyncFromServer puts the set's table name into the request built by SyncDataFromServer.
        /// The attributes are looked up by type, so their order on each property has no effect.
        /// </summary>
        [DbEntitySetProperty]
        [SyncFromServer]
        public RequiredItemsToBuildSet RequiredItemsToBuilds { get; set; }

        [SyncFromServer]
        [DbEntitySetProperty]
        public AssetBundleDataSet AssetBundleData { get; set; }

        [SyncFromServer]
        [DbEntitySetProperty]
        public BadgeSet Badges { get; set; }

        [DbEntitySetProperty]
        [SyncFromServer]
        public BuildingSet Buildings { get; set; }

        [SyncFromServer]
        [DbEntitySetProperty]
        public BuildingShopOrderSet BuildingShopOrders { get; set; }

        [DbEntitySetProperty]
        [SyncFromServer]
        public CharacterColorSet CharacterColors { get; set; }

        [DbEntitySetProperty]
        [SyncFromServer]
        public CharacterSet Characters { get; set; }

        [SyncFromServer]
        [DbEntitySetProperty]
        public ClockDialMessageSet ClockDialMessages { get; set; }

        [DbEntitySetProperty]
        [SyncFromServer]
        public ClockDialSet ClockDials { get; set; }

        [SyncFromServer]
        [DbEntitySetProperty]
        public ClothSet Clothes { get; set; }

        [DbEntitySetProperty]
        [SyncFromServer]
        public ComboSet Combos { get; set; }

        [SyncFromServer]
        [DbEntitySetProperty]
        public ExpandLandSet ExpandLands { get; set; }

        [SyncFromServer]
        [DbEntitySetProperty]
        public AudioClipDataSet AudioClipData { get; set; }

        [DbEntitySetProperty]
        [SyncFromServer]
        public BalanceSettingsSet BalanceSettingsSet { get; set; }
        /// <summary>
        /// Single-row accessor: it returns null when the set is not loaded or is empty, and LINQ's
        /// SingleOrDefault throws InvalidOperationException if the set holds more than one row. The
        /// other settings properties below follow the same pattern.
        /// </summary>
        public BalanceSettings BalanceSettings
        {
            get
            {
                return (this.BalanceSettingsSet != null)
                    ? this.BalanceSettingsSet.SingleOrDefault() : null;
            }
        }

        [DbEntitySetProperty]
        [SyncFromServer]
        public BodySet Bodies { get; set; }

        [SyncFromServer]
        [DbEntitySetProperty]
        public BuildingBodyClothSetDataSet BuildingBodyClothSetData { get; set; }

        [SyncFromServer]
        [DbEntitySetProperty]
        public BuildingColorSet BuildingColors { get; set; }

        [DbEntitySetProperty]
        [SyncFromServer]
        public BuildingFactorySet BuildingFactories { get; set; }

        [SyncFromServer]
        [DbEntitySetProperty]
        public BuildingRideCharacterAnimationSet BuildingRideCharacterAnimations { get; set; }

        [DbEntitySetProperty]
        [SyncFromServer]
        public BuildingRideSet BuildingRides { get; set; }

        [SyncFromServer]
        [DbEntitySetProperty]
        public DisplayConditionGroupSet DisplayConditionGroups { get; set; }

        [SyncFromServer]
        [DbEntitySetProperty]
        public DisplayConditionSet DisplayConditions { get; set; }

        [DbEntitySetProperty]
        [SyncFromServer]
        public EnvironmentSettingsSet EnvironmentSettingsSet { get; set; }
        /// <summary>
        /// Same single-row pattern as BalanceSettings, over EnvironmentSettingsSet.
        /// </summary>
        public EnvironmentSettings EnvironmentSettings
        {
            get
            {
                return (this.EnvironmentSettingsSet != null)
                    ? this.EnvironmentSettingsSet.SingleOrDefault() : null;
            }
        }

        [DbEntitySetProperty]
        [SyncFromServer]
        public GachaItemSet GachaItems { get; set; }

        [DbEntitySetProperty]
        [SyncFromServer]
        public GachaSeriesShopSet GachaSeriesShops { get; set; }

        [SyncFromServer]
        [DbEntitySetProperty]
        public GachaTicketSet GachaTickets { get; set; }

        [DbEntitySetProperty]
        [SyncFromServer]
        public HarapekoDataSet HarapekoData { get; set; }

        [DbEntitySetProperty]
        [SyncFromServer]
        public HarapekoSeriesSet HarapekoSeries { get; set; }

        [SyncFromServer]
        [DbEntitySetProperty]
        public HoneybeeSettingsSet HoneybeeSettingsSet { get; set; }
        public HoneybeeSettings HoneybeeSettings
        {
            get
            {
                return (this.HoneybeeSettingsSet != null)
                    ? this.HoneybeeSettingsSet.SingleOrDefault() : null;
            }
        }

        [DbEntitySetProperty]
        [SyncFromServer]
        public InvitationEventSet InvitationEvents { get; set; }

        [SyncFromServer]
        [DbEntitySetProperty]
        public InviteMessageSet InviteMessages { get; set; }

        /// <summary>
        /// Has SaveToDb but no SyncFromServer, so this table is never in the server sync request,
        /// and it is not posted by SaveToServer either.
        /// </summary>
        [DbEntitySetProperty(SaveToDb=true)]
        public InviteSuccessRewardSet InviteSuccessRewards { get; set; }

        [DbEntitySetProperty]
        [SyncFromServer]
        public ItemAutoCollectorSet ItemAutoCollectors { get; set; }

        [DbEntitySetProperty]
        [SyncFromServer]
        public ItemMaterialSet ItemMaterials { get; set; }

        [DbEntitySetProperty]
        [SyncFromServer]
        public ItemSet Items { get; set; }

        [DbEntitySetProperty]
        [SyncFromServer]
        public JheonSettingsSet JheonSettingsSet { get; set; }
        public JheonSettings JheonSettings
        {
            get
            {
                return (this.JheonSettingsSet != null)
                    ? this.JheonSettingsSet.SingleOrDefault() : null;
            }
        }

        [DbEntitySetProperty]
        [SyncFromServer]
        public LevelBuildingSet LevelBuildings { get; set; }

        [DbEntitySetProperty]
        [SyncFromServer]
        public LevelCharacterSet LevelCharacters { get; set; }

        [DbEntitySetProperty]
        [SyncFromServer]
        public LevelPlayerSet LevelPlayers { get; set; }

        [SyncFromServer]
        [DbEntitySetProperty]
        public LineAdsActionEventSet LineAdsActionEvents { get; set; }

        /// <summary>
        /// TransferOnDeviceChanged makes OnTransferOnDeviceChanged replace this table from received
        /// data. SaveToServer includes it in the sets posted by SaveToServer.
        /// </summary>
        [TransferOnDeviceChanged]
        [DbEntitySetProperty(SaveToDb = true)]
        [SaveToServer]
        public LogCoinFlowStatementSet LogCoinFlowStatements { get; set; }

        /// <summary>
        /// Carries the same three markers as LogCoinFlowStatements, so it is uploaded by
        /// SaveToServer and replaced on device transfer.
        /// </summary>
        [DbEntitySetProperty(SaveToDb = true)]
        [SaveToServer]
        [TransferOnDeviceChanged]
        public LogMarbleFlowStatementSet LogMarbleFlowStatements { get; set; }

        [SyncFromServer]
        [DbEntitySetProperty]
        public LoginBonusSeriesSet LoginBonusSeries { get; set; }

        [DbEntitySetProperty]
        [SyncFromServer]
        public LoginBonusSet LoginBonuses { get; set; }

        [DbEntitySetProperty]
        [SyncFromServer]
        public LoginBonusSettingsSet LoginBonusSettingsSet { get; set; }
        public LoginBonusSettings LoginBonusSettings
        {
            get
            {
                return (this.LoginBonusSettingsSet != null)
                    ? this.LoginBonusSettingsSet.SingleOrDefault() : null;
            }
        }

        [DbEntitySetProperty]
        [SyncFromServer]
        public LuckyFriendRewardSet LuckyFriendRewards { get; set; }
        
        [DbEntitySetProperty]
        [SyncFromServer]
        public MissionGoalSet MissionGoals { get; set; }

        [SyncFromServer]
        [DbEntitySetProperty]
        public MissionLibraryGroupSet MissionLibraryGroups { get; set; }

        [SyncFromServer]
        [DbEntitySetProperty]
        public MissionLibraryRequireSet MissionLibraryRequires { get; set; }

        [DbEntitySetProperty]
        [SyncFromServer]
        public MissionLibrarySet MissionLibraries { get; set; }

        [SyncFromServer]
        [DbEntitySetProperty]
        public MissionLibrarySettingsSet MissionLibrarySettingsSet { get; set; }
        public MissionLibrarySettings MissionLibrarySettings
        {
            get
            {
                return (this.MissionLibrarySettingsSet != null)
                    ? this.MissionLibrarySettingsSet.SingleOrDefault() : null;
            }
        }


        [DbEntitySetProperty]
        [SyncFromServer]
        public MissionPrerequisiteSet MissionPrerequisites { get; set; }

        [DbEntitySetProperty]
        [SyncFromServer]
        public MissionSet Missions { get; set; }

        [DbEntitySetProperty]
        [SyncFromServer]
        public NameSet Names { get; set; }

        [DbEntitySetProperty]
        [SyncFromServer]
        public NewsBadgeCountSet NewsBadgeCounts { get; set; }

        [DbEntitySetProperty]
        [SyncFromServer]
        public NonThemeBodyClothSetDataSet NonThemeBodyClothSetData { get; set; }

        [DbEntitySetProperty]
        [SyncFromServer]
        public NoticeIncentiveSet NoticeIncentives { get; set; }

        [DbEntitySetProperty]
        [SyncFromServer]
        public NoticeRequireSet NoticeRequires { get; set; }

        [DbEntitySetProperty]
        [SyncFromServer]
        public NoticeSet Notices { get; set; }

        [DbEntitySetProperty]
        [SyncFromServer]
        public NpcClothChangeSet NpcClothChanges { get; set; }

        [DbEntitySetProperty]
        [SyncFromServer]
        public ObakeSet Obakes { get; set; }

        [DbEntitySetProperty]
        [SyncFromServer]
        public ObakeSetDataSet ObakeSetData { get; set; }

        [DbEntitySetProperty]
        [SyncFromServer]
        public PasserbyVehicleSet PasserbyVehicles { get; set; }

        [DbEntitySetProperty]
        [SyncFromServer]
        public PetActionSet PetActions { get; set; }

        [SyncFromServer]
        [DbEntitySetProperty]
        public PetBroughtItemSet PetBroughtItems { get; set; }

        [DbEntitySetProperty]
        [SyncFromServer]
        public PetDataSet PetData { get; set; }

        [SyncFromServer]
        [DbEntitySetProperty]
        public PetDiaryMessageSet PetDiaryMessages { get; set; }

        [SyncFromServer]
        [DbEntitySetProperty]
        public PetEggAppearanceSet PetEggAppearances { get; set; }

        [DbEntitySetProperty]
        [SyncFromServer]
        public PetEventSet PetEvents { get; set; }

        [SyncFromServer]
        [DbEntitySetProperty]
        public PetEvolutionSet PetEvolutions { get; set; }

        [DbEntitySetProperty]
        [SyncFromServer]
        public PetFavoriteSet PetFavorites { get; set; }

        [SyncFromServer]
        [DbEntitySetProperty]
        public PetMealParameterSet PetMealParameters { get; set; }

        [SyncFromServer]
        [DbEntitySetProperty]
        public PetMealSet PetMeals { get; set; }

        [DbEntitySetProperty]
        [SyncFromServer]
        public PetOtherActionSet PetOtherActions { get; set; }

        [SyncFromServer]
        [DbEntitySetProperty]
        public PetParameterLevelSet PetParameterLevels { get; set; }

        [SyncFromServer]
        [DbEntitySetProperty]
        public PetParameterPatternSet PetParameterPatterns { get; set; }

        [SyncFromServer]
        [DbEntitySetProperty]
        public PetParameterSet PetParameters { get; set; }

        [DbEntitySetProperty]
        [SyncFromServer]
        public PetPersonalitySet PetPersonalities { get; set; }

        [DbEntitySetProperty]
        [SyncFromServer]
        public PetPersonalityWordSet PetPersonalityWords { get; set; }

        [SyncFromServer]
        [DbEntitySetProperty]
        public PetSettingsSet PetSettingsSet { get; set; }
        public PetSettings PetSettings
        {
            get
            {
                return (this.PetSettingsSet != null)
                    ? this.PetSettingsSet.SingleOrDefault() : null;
            }
        }

        [SyncFromServer]
        [DbEntitySetProperty]
        public PetTribeSet PetTribes { get; set; }

        /// <summary>
        /// Uploaded by SaveToServer and replaced on device transfer, like the log statement sets.
        /// </summary>
        [TransferOnDeviceChanged]
        [SaveToServer]
        [DbEntitySetProperty(SaveToDb = true)]
        public PlayerMarbleActionTransactionSet PlayerMarbleActionTransactions { get; set; }

        [TransferOnDeviceChanged]
        [SaveToServer]
        [DbEntitySetProperty(SaveToDb = true)]
        public PlayerNoticeSet PlayerNotices { get; set; }

        [DbEntitySetProperty]
        [SyncFromServer]
        public ResourceProductSet ResourceProducts { get; set; }

        [DbEntitySetProperty]
        [SyncFromServer]
        public ResourceScheduleSet ResourceSchedules { get; set; }

        /// <summary>
        /// Also uploaded and transferred. If it is not loaded when SaveToServer runs, the null
        /// check there throws before any request is sent.
        /// </summary>
        [TransferOnDeviceChanged]
        [SaveToServer]
        [DbEntitySetProperty(SaveToDb = true)]
        public RetriableRequestActionSet RetriableRequestActions { get; set; }

        [DbEntitySetProperty]
        [SyncFromServer]
        public RewardItemSet RewardItems { get; set; }

        [SyncFromServer]
        [DbEntitySetProperty]
        public RewardSet Rewards { get; set; }

        [DbEntitySetProperty]
        [SyncFromServer]
        public ScheduledAnimationBuildingSet ScheduledAnimationBuildings { get; set; }

        [SyncFromServer]
        [DbEntitySetProperty]
        public ShopAccessorySet ShopAccessories { get; set; }

        [DbEntitySetProperty]
        [SyncFromServer]
        public SlotMachineLayoutGroupMapSet SlotMachineLayoutGroupMaps { get; set; }

        [SyncFromServer]
        [DbEntitySetProperty]
        public SlotMachineLayoutGroupSet SlotMachineLayoutGroups { get; set; }

        [SyncFromServer]
        [DbEntitySetProperty]
        public SlotMachineLotSet SlotMachineLots { get; set; }

        [DbEntitySetProperty]
        [SyncFromServer]
        public SlotMachineOmenEffectSet SlotMachineOmenEffects { get; set; }

        [SyncFromServer]
        [DbEntitySetProperty]
        public SlotMachineRichiEffectSet SlotMachineRichiEffects { get; set; }

        [DbEntitySetProperty]
        [SyncFromServer]
        public SlotMachineSettingSet SlotMachineSettingSet { get; set; }
        /// <summary>
        /// Reads from SlotMachineSettingSet and returns SlotMachineSettings, so the set name and
        /// the entity name differ in form.
        /// </summary>
        public SlotMachineSettings SlotMachineSettings
        {
            get
            {
                return (this.SlotMachineSettingSet != null)
                    ? this.SlotMachineSettingSet.SingleOrDefault() : null;
            }
        }

        [SyncFromServer]
        [DbEntitySetProperty]
        public SlotMachineSymbolSet SlotMachineSymbols { get; set; }

        [SyncFromServer]
        [DbEntitySetProperty]
        public SpriteSet Sprites { get; set; }

        [SyncFromServer]
        [DbEntitySetProperty]
        public StampRewardSet StampRewards { get; set; }

        [DbEntitySetProperty]
        [SyncFromServer]
        public SweetsCatchSettingsSet SweetsCatchSettingsSet { get; set; }
        public SweetsCatchSettings SweetsCatchSettings
        {
            get
            {
                return (this.SweetsCatchSettingsSet != null)
                    ? this.SweetsCatchSettingsSet.SingleOrDefault() : null;
            }
        }

        [DbEntitySetProperty]
        [SyncFromServer]
        public TakarakujiEventSet TakarakujiEvents { get; set; }

        [SyncFromServer]
        [DbEntitySetProperty]
        public TakarakujiPrizeSet TakarakujiPrizes { get; set; }

        [DbEntitySetProperty]
        [SyncFromServer]
        public TakarakujiWinningNumberSet TakarakujiWinningNumbers { get; set; }

        [SyncFromServer]
        [DbEntitySetProperty]
        public TipSet Tips { get; set; }

        [DbEntitySetProperty]
        [SyncFromServer]
        public TutorialNavigationSet TutorialNavigations { get; set; }

        [SyncFromServer]
        [DbEntitySetProperty]
        public VehicleDataSet VehicleData { get; set; }

        [SyncFromServer]
        [DbEntitySetProperty]
        public VehiclePassengerSet VehiclePassengers { get; set; }

        [DbEntitySetProperty]
        [SyncFromServer]
        public VehicleStationDataSet VehicleStationData { get; set; }

        [DbEntitySetProperty]
        [SyncFromServer]
        public WorkshopSettingSet WorkshopSettings { get; set; }
        /// <summary>
        /// Here the plural name is the set and the singular name is the row, the reverse of the
        /// other settings accessors, so take care not to mix them up.
        /// </summary>
        public WorkshopSettings WorkshopSetting
        {
            get
            {
                return (this.WorkshopSettings != null)
                    ? this.WorkshopSettings.SingleOrDefault() : null;
            }
        }

        [DbEntitySetProperty]
        [SyncFromServer]
        public FireworkSetDataSet FireworkSetData { get; set; }
        /* Tables in save-data: end */

        /* Tables only in the client (no data-dependency) */
        [EntitySetProperty]
        public EntitySet<GameContext, Confiscation> Confiscations { get; set; }

        /// <summary>
        /// These client-only sets use EntitySetProperty rather than DbEntitySetProperty and carry
        /// no sync, save or transfer attribute, so none of the attribute-driven operations below
        /// include them.
        /// </summary>
        [EntitySetProperty]
        public PlayerDataFixSet PlayerDataFixes { get; set; }

        [EntitySetProperty]
        public EntitySet<GameContext, PlayerDataFixQuery> PlayerDataFixQueries { get; set; }

        [EntitySetProperty]
        public EntitySet<GameContext, PlayerDataFixFilterQuery> PlayerDataFixFilterQueries { get; set; }

        [EntitySetProperty]
        public EntitySet<GameContext, PlayerGiftBuilding> PlayerGiftBuildings { get; set; }


        /// <summary>
        /// Load data from a database asynchronously.
        /// </summary>
        public override IEnumerator LoadAll(bool forceRefresh = false)
        {
            // Flattens the nested enumerators so a single coroutine steps through both. Every step
            // of the base load is yielded before the Street load starts; for example, three base
            // steps then two street steps give five yields in that order.
            var load = base.LoadAll(forceRefresh);
            while (load.MoveNext()) {
                yield return load.Current;
            }

            load = Street.LoadAll(forceRefresh);
            while (load.MoveNext()) {
                yield return load.Current;
            }
        }

        /// <summary>
        /// Fetch sync-data that should come from the server and save them.
        /// </summary>
        public IPromise<SyncAPI.Result> SyncDataFromServer()
        {
            // Only properties tagged SyncFromServer are collected, and each entity type is mapped
            // to its table name to form the request list.
            var entityProps = GetEntitySetPropertiesWithAttribute<SyncFromServerAttribute>();
            var tableNames = entityProps.Select((x) => EntityUtils.GetTableNameFromEntityType(x.EntityType));

            // The static LastSyncAt is updated only in the success continuation. It is shared by
            // all GameContext instances, and a failed sync leaves the previous time in place.
            return APISingletonModel<SyncAPI>.Instance.Call(tableNames.ToArray(), this).Then((result) => {
                LastSyncAt = LSDateTime.JapanNow;
                return result;
            });
        }

        /// <summary>
        /// Post changes to the server.
        /// </summary>
        public IPromise SaveToServer(bool userExplicitCall = false)
        {
            // Concat is deferred: the sequence is walked once by Any and again by ToArray, and
            // both walks call Street.GetEntitySetsToSaveToServer.
            var entitySets =
                GetEntitySetsWithAttribute<SaveToServerAttribute>(false)
                .Concat(Street.GetEntitySetsToSaveToServer());

            // A set that has not been loaded shows up as null. Throwing here happens
            // synchronously, before the API call, so the caller gets an exception instead of a
            // rejected promise.
            if (entitySets.Any((x) => x == null)) {
                throw new InvalidOperationException("There are not loaded entity sets.");
            }

            // userExplicitCall is passed to SavePlayerDataAPI unchanged. The continuation runs
            // only after the post succeeds.
            return APISingletonModel<SavePlayerDataAPI>.Instance.Call(entitySets.ToArray(), userExplicitCall)
                .Then(delegate () {
                    // The context may have been inactivated while the request was pending;
                    // checking IsActive keeps a discarded context from writing to its Street.
                    if (IsActive && this.Street != null && this.Street.OtherStatus != null) {
                        // サーバーへ保存できたので、 `server_last_save_launch` を現在のプレイ回数に更新する。
                        // 更新はセーブのタイミングではなく、完了のタイミングで行うべき
                        this.Street.OtherStatus.LastServerSavedLaunch = this.Street.OtherStatus.StartGameNumber;
                    }
                });
        }

        /// <summary>
        /// Save changes made to entities.
        /// </summary>
        public override void SaveChanges(bool runInTransaction = true)
        {
            // Precondition: passing false means the caller already holds a transaction. For
            // example, SaveChanges(false) with no open transaction throws instead of writing
            // outside one.
            if (!runInTransaction && !dbConnection.IsInTransaction) {
                throw new InvalidOperationException("Ensure in transaction.");
            }

            // The base and Street saves both pass false, so they join the one transaction opened
            // here, or the caller's, instead of each opening their own, and their writes commit
            // together.
            dbConnection.RunInTransactionIf(runInTransaction, delegate {
                base.SaveChanges(false);
                Street.SaveChanges(false);
            });
        }

        /// <summary>
        /// Switchs active-street to FriendStreet.
        /// </summary>
        public void SwitchActiveStreetToFriends(FriendStreetContext friendStreet)
        {
            // Only attaches the friend street and sets its back-reference. ActiveStreet still
            // returns Street while LSGameManager.IsPlayerScene is true.
            FriendStreet = friendStreet;
            friendStreet.GameContext = this;
        }

        /// <summary>
        /// Switchs active-street to the PlayerStreet.
        /// </summary>
        public void SwitchActiveStreetToPlayer()
        {
            // After this, ActiveStreet returns null whenever the scene is not the player scene.
            FriendStreet = null;
        }

        public Type GetEntityTypeFromTableName(string tableName)
        {
            // Linear search over the registered entity types, comparing each derived table name.
            // It returns null when no type maps to tableName, and the first match wins if two
            // would map to the same name.
            return this.entitySetProperties.Select(x => x.EntityType)
                .FirstOrDefault(x => EntityUtils.GetTableNameFromEntityType(x) == tableName);
        }

        public void OnTransferOnDeviceChanged(Dictionary<string, IEnumerable<IDictionary<string, object>>> data)
        {
            // Every table listed for transfer is processed inside this one transaction call. The
            // set list combines this context's TransferOnDeviceChanged types with those Street
            // reports.
            dbConnection.RunInTransaction(delegate {
                var setTypes =
                    this.GetEntitySetPropertiesWithAttribute<TransferOnDeviceChangedAttribute>().Select((x) => x.EntityType)
                    .Concat(Street.GetEntityTypesToTransferOnDeviceChanged())
                ;

                foreach (var setType in setTypes)
                {
                    var tableName = EntityUtils.GetTableNameFromEntityType(setType);
                    IEnumerable<IDictionary<string, object>> dicEntities;
                    // A table present in the data is cleared and refilled, so an empty list
                    // empties it. A table missing from the data keeps its current rows, and only a
                    // warning is logged.
                    if (data.TryGetValue(tableName, out dicEntities)) {
                        // The delete runs before the insert so that received rows replace local
                        // ones and are not added alongside them.
                        dbConnection.DeleteAll(tableName);
                        dbConnection.InsertAllFromDictionary(dicEntities, setType, new ResponseMappedValueConverter(), false);
                    } else {
                        UnityEngine.Debug.LogWarning(string.Format("table {0} not found in received transfer-data.", tableName));
                    }
                }
            });
        }
        
        /// <summary>
        /// Set this game-context inactive.
        /// </summary>
        public void Inactivate()
        {
            // IsActive is cleared first so a SaveToServer continuation that runs later skips its
            // Street update.
            IsActive = false;
            // The connection reference is dropped. Code here that reads dbConnection afterwards,
            // such as SaveChanges or OnTransferOnDeviceChanged, no longer has a connection to use.
            dbConnection = null;

            if (Street != null) {
                // Street is inactivated as well, so the player-street context is discarded along
                // with this one.
                Street.Inactivate();
            }
        }

        /// <summary>
        /// AOTで任意の型を参照しておき、コード生成させるためのメソッド。実行されない。
        /// </summary>
        void _AOTWorkaround()
        {
            // Each expression builds a dictionary and discards it at once. Only the generic type
            // references matter, for Confiscation and the PlayerDataFix entities keyed by int.
            new Dictionary<int, Confiscation>();
            new Dictionary<int, PlayerDataFix>();
            new Dictionary<int, PlayerDataFixQuery>();
            new Dictionary<int, PlayerDataFixFilterQuery>();
        }
    }
}
