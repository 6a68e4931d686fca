/*
 * Brings the on-device SQLite save database up to the schema the app expects, and moves save and
 * cache files between folder layouts. Migrate reads the stored version through LoadVersion. Inside
 * one RunInTransaction call it then repeats a cycle: FindMigrationMethod finds the non-public
 * static method whose MigrationMethod attribute has a matching FromVersion, the method is invoked
 * with the shared connection, any table names it returns go to SyncDataManager.ResetLastDigest,
 * and the current version moves to the attribute's ToVersion. After the last step it records the
 * reached version with SaveVersion. The attributed steps form one chain from null through "1.0.0",
 * "1.0.1", "1.1.0" and then whole numbers up to "114", so each step assumes the schema the step
 * before it left behind. The relocation methods are separate entry points that copy or move files
 * between SE9IOHelper paths and never use the database connection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using TallaZa.Data.SQLite;
using System.Linq;
using Debug = UnityEngine.Debug;

/// <summary>
/// Has no static fields. The only state the migration steps share is the database behind the
/// connection that Migrate hands to each of them, so a step sees every change the steps before it
/// made in the same run.
/// </summary>
public static class LSSaveDataMigrator
{
    /// <summary>
    /// Pairs a discovered migration method with its attribute. Migrate can then invoke the method
    /// and read FromVersion and ToVersion for logging and for choosing the next step, without
    /// reading the method's attributes a second time.
    /// </summary>
    private class MigrationMethodInfo
    {
        /// <summary>
        /// Attribute read from the method. Its ToVersion becomes the current version as soon as the
        /// step has run without throwing.
        /// </summary>
        public MigrationMethodAttribute attr;
        /// <summary>
        /// Method that Migrate invokes by reflection with the connection as its only argument. It
        /// has to be static, because Migrate passes null as the invocation target.
        /// </summary>
        public MethodInfo method;
    }

    /// <summary>
    /// Marks a method as one step of the version chain. FindMigrationMethod only looks at
    /// non-public static members of LSSaveDataMigrator, so a public or instance method carrying
    /// this attribute is never found or run.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    class MigrationMethodAttribute : System.Attribute
    {
        /// <summary>
        /// Version the save data must be at for this step to run. A null value marks the step for a
        /// database with no recognised tables, matching the null that LoadVersion returns in that
        /// case.
        /// </summary>
        public string FromVersion { get; private set; }
        /// <summary>
        /// Version stored once the step succeeds. It must equal another step's FromVersion or the
        /// appVersion string in Migrate; otherwise the loop there finds no next step and throws.
        /// </summary>
        public string ToVersion { get; private set; }

        /// <summary>
        /// Both values are plain strings that are later compared with ==. No parsing or ordering is
        /// applied, so "2" and "2.0" count as different versions, and "10" does not sort after "9".
        /// </summary>
        public MigrationMethodAttribute(string fromVersion, string toVersion)
        {
            FromVersion = fromVersion;
            ToVersion = toVersion;
        }
    }

    /// <summary>
    /// Runs every pending step in order and stores the final version. Example: a stored version of
    /// "112" runs the "112"→"113" step, then the "113"→"114" step, and stops because the current
    /// string now equals "114"; SaveVersion then writes "114" once, after the loop. A version with
    /// no matching step makes the transaction callback throw, so SaveVersion is not reached.
    /// </summary>
    public static void Migrate()
    {
        // The same connection object is used to read the version, to run every step and to write
        // the result, so all of them work on one database.
        var dbConnection = TallaZa.Data.SaveDataConnectionProvider.Get();

		// Can be null (no known tables), "1.0.0", "1.0.1" or whatever string SaveVersion stored
		// last.
		string saveDataVersion = LoadVersion(dbConnection);
		// Must equal the ToVersion of the last step in the chain. If this string is raised without
		// a matching new step, the loop below throws once the current version reaches the old
		// final ToVersion, because FindMigrationMethod finds nothing for it.
		var appVersion = "114";
		// A null stored version never equals this string. An empty database therefore always
		// enters the loop and starts with the step whose FromVersion is null.
		if(saveDataVersion == appVersion)
		{
			Debug.Log("save data migration not needs.");
			return ;
		}

        // Every step and the final version write run inside one RunInTransaction callback. The
        // whole chain is therefore handled as one unit rather than one transaction per step.
        dbConnection.RunInTransaction(() =>
        {
            // Each pass advances the current version by exactly one step. The loop only ends if
            // the chain of attributes reaches appVersion without ever leading back to a version it
            // already passed.
            while(saveDataVersion != appVersion)
            {
                // The lookup is repeated on every pass and scans all methods each time. The steps
                // can therefore be declared in any order within the class.
                var migrationMethodInfo = FindMigrationMethod(saveDataVersion);
                // A gap in the chain or an unrecognised stored string ends the migration here. The
                // message names the version that had no step; a stored "1.0.5", for example, gives
                // "migration method for 1.0.5 not found."
                if(migrationMethodInfo == null) {
                    throw new Exception(string.Format("migration method for {0} not found.", saveDataVersion));
                }
                
                // The step is invoked as a static method with a null target and the connection as
                // its single argument. For a step declared void, Invoke returns null, and the
                // as-cast turns any result that is not a string array into null as well; either
                // way the digest reset below is skipped.
                string[] updatedTables = (migrationMethodInfo.method.Invoke(null, new object[] { dbConnection }))as string[];
                // Fetched on every pass, even though it is only used when a step reports tables.
                var manager = SyncDataManager.Instance;
                
                // Only the names a step returns are passed on. A step that changes a table but
                // returns null, or leaves that table out of its array, does not reach
                // ResetLastDigest for it.
                if (updatedTables != null)
                {
                    manager.ResetLastDigest(updatedTables);
                }
                // The next version comes from the attribute, not from anything the step returns. A
                // step can therefore only ever land on its declared ToVersion.
                saveDataVersion = migrationMethodInfo.attr.ToVersion;
                // Logged after the version has advanced, so each completed step leaves one line
                // naming both of its versions.
                Debug.Log(string.Format("migrate savedata from {0} to {1}", migrationMethodInfo.attr.FromVersion, migrationMethodInfo.attr.ToVersion));
            }
            // 移行スクリプトで行われるトランザクション処理はconnection.RunInTransactionで行われるので、再格納時はconnection.InsertOrReplaceの直接呼び出しを行う。
            SaveVersion(dbConnection, saveDataVersion);
        });
    }

    /// <summary>
    /// Works out the current save version from the tables that exist. A version table with a row
    /// returns that row's Version. A version table with no row, or a null Version in its first row,
    /// returns "1.0.1". With no version table but a Player table, the result is "1.0.0". With
    /// neither, the result is null, which selects the step that builds the schema from scratch.
    /// </summary>
    public static string LoadVersion(TallaZa.Data.SQLite.SQLiteConnection dbConnection)
    {
        string saveDataVersion = null;
        // Checked first: once the version table exists it decides the answer, whatever other
        // tables are present.
        if (dbConnection.TableExists<SaveDataVersion>())
        {
            // Only the first row is read. SaveVersion always writes Id 1, so in normal use this is
            // the only row in the table.
            saveDataVersion = dbConnection.Table<SaveDataVersion>().AsEnumerable().Select(x => x.Version).FirstOrDefault();
            // A version table without a usable row is read as "1.0.1", which makes the chain
            // resume at the "1.0.1" step.
            if(saveDataVersion == null){
                saveDataVersion = "1.0.1";
            }
        }
        else if (dbConnection.TableExists<Player>())
        {
            // 通常では発生しないはずのケース
            saveDataVersion = "1.0.0";
        }
        else
        {
            // This null is what lets FindMigrationMethod pick the step whose FromVersion is null,
            // the one that creates every base table.
            saveDataVersion = null;
        }
        return saveDataVersion;
    }

    /// <summary>
    /// Stores the version as a single record with Id 1 through InsertOrReplace. Later saves
    /// overwrite that same row instead of adding rows that LoadVersion could read first.
    /// </summary>
    public static void SaveVersion(TallaZa.Data.SQLite.SQLiteConnection dbConnection, string version)
    {
        var newData = new SaveDataVersion
        {
            Id = 1,
            Version = version
        };
        dbConnection.InsertOrReplace(newData);
    }

    // マイグレーションメソッドを検索する
    private static MigrationMethodInfo FindMigrationMethod(string saveDataVersion)
    {
        // Scans the class's non-public static methods for a MigrationMethod attribute whose
        // FromVersion equals the argument, using ==, so a null argument matches only the null-from
        // step. Methods without the attribute are skipped, and the first match is returned.
        // GetMethods promises no order, so each FromVersion must be unique for the choice to be
        // predictable. Returns null when nothing matches, which Migrate turns into an exception.
        var migratorClass = typeof(LSSaveDataMigrator);
        foreach(var m in migratorClass.GetMethods(System.Reflection.BindingFlags.NonPublic | BindingFlags.Static))
        {
            // With inherit set to false only attributes declared on the method itself count.
            // FirstOrDefault together with the as-cast gives null for unmarked methods, which the
            // next check skips.
            var attr = (m.GetCustomAttributes(typeof(MigrationMethodAttribute), false)).FirstOrDefault() as MigrationMethodAttribute;
            if(attr == null) {
                continue;
            }
            if(attr.FromVersion == saveDataVersion) {
                // Built only for the matching method, so the scan allocates nothing for the other
                // methods it passes.
                var info = new MigrationMethodInfo();
                info.method = m;
                info.attr = attr;
                return info;
            }
        }
        return null;
    }
    
    // バージョンが無い状態から
    [MigrationMethod(null, "1.0.0")]
    private static void MigrateFrom_Empty_To_1_0_0(TallaZa.Data.SQLite.SQLiteConnection sqlManager) {
        
        // activities 
        sqlManager.Execute(@"
CREATE TABLE activities
(
    id int NOT NULL,
    name varchar(255) NOT NULL,
    used_for_mission int DEFAULT 0 NOT NULL,
    PRIMARY KEY (id)
)");

        // This null-from step builds the whole starting schema: one CREATE TABLE per statement,
        // none with IF NOT EXISTS, so it succeeds only where none of these names are taken yet.
        // Migrate reaches it only when LoadVersion found neither the version table nor the Player
        // table. It returns void, so no digests are reset, and every table starts empty.
        sqlManager.Execute(@"
CREATE TABLE asset_bundles
(
    id int NOT NULL ,
    name varchar(255) NOT NULL,
    asset_bundle_type int NOT NULL ,
    atlas_sheet_name varchar(255),
    note text,
    path varchar(255) NOT NULL,
    status int DEFAULT 2 NOT NULL,
    version varchar(255) ,
    download_priority tinyint DEFAULT 1 NOT NULL,
    deleted tinyint DEFAULT 0 NOT NULL,
    created datetime,
    modified datetime,
    PRIMARY KEY (id)
)");
        // The 106→107 step drops bodies and recreates it without color_id, so rows created from
        // this definition do not survive that step.
        sqlManager.Execute(@"
CREATE TABLE bodies
(
    id int NOT NULL ,
    name varchar(255) NOT NULL,
    body_class int NOT NULL ,
    face_f1_sprite_id int,
    face_f2_sprite_id int,
    eye_f1_sprite_id int,
    eye_b1_sprite_id int,
    eye_f2_sprite_id int,
    eye_b2_sprite_id int,
    head_sprite_id int,
    face_b_sprite_id int,
    body_sprite_id int,
    hand_f_sprite_id int,
    hand_b_sprite_id int,
    foot_f_sprite_id int,
    leg_f_sprite_id int,
    foot_b_sprite_id int,
    leg_b_sprite_id int,
    tail_sprite_id int,
    color_id int,
    status int DEFAULT 1 NOT NULL,
    deleted int DEFAULT 0 NOT NULL,
    created datetime NOT NULL,
    modified datetime NOT NULL,
    PRIMARY KEY (id)
)");


        // The 83→84 step drops buildings and recreates it with id as INTEGER PRIMARY KEY, copying
        // no rows. Columns later added by ALTER, such as pr_item and language_mask, are written
        // into that new definition.
        sqlManager.Execute(@"
CREATE TABLE buildings
(
    id int NOT NULL ,
    building_type int NOT NULL ,
    building_class tinyint,
    theme_building int ,
    shop_class int ,
    sort_no int ,
    deco_type int ,
    name varchar(45) NOT NULL,
    status int DEFAULT 1 NOT NULL ,
    release_level int DEFAULT 1 NOT NULL,
    release_mission_id int ,
    droppable int DEFAULT 1 NOT NULL,
    max_buildings int DEFAULT 0 NOT NULL ,
    max_level int,
    max_stock int,
    width int DEFAULT 1 NOT NULL,
    menu_image_sprite_id int ,
    collector_item int DEFAULT 0,
    summary text,
    selling_marble_price int NOT NULL,
    display int NOT NULL,
    display_from_datetime datetime,
    display_to_datetime datetime,
    deleted int DEFAULT 0 NOT NULL ,
    created datetime NOT NULL,
    modified datetime NOT NULL,
    PRIMARY KEY (id)
)");

        sqlManager.Execute(@"
CREATE TABLE building_bodies
(
    id int NOT NULL ,
    building_id int NOT NULL,
    body_id mediumint NOT NULL,
    deleted int DEFAULT 0 NOT NULL,
    created datetime NOT NULL,
    modified datetime NOT NULL,
    PRIMARY KEY (id)
)");
        
        sqlManager.Execute(@"
CREATE TABLE building_clothes
(
    id int NOT NULL ,
    building_id int NOT NULL,
    clothes_class tinyint,
    cloth_id int NOT NULL,
    deleted int DEFAULT 0 NOT NULL,
    created datetime NOT NULL,
    modified datetime NOT NULL,
    PRIMARY KEY (id)
)");
        
        // Stores the three clothing slots as separate required ids. The npc_cloth_changes and
        // player_npc_custom_parts tables created in later steps repeat the same head, body and
        // foot split.
        sqlManager.Execute(@"
CREATE TABLE characters
(
    id int NOT NULL ,
    character_type int NOT NULL ,
    status int DEFAULT 1 NOT NULL ,
    name_id int NOT NULL,
    navigator int DEFAULT 0 NOT NULL ,
    non_player int DEFAULT 0 NOT NULL ,
    body_id int NOT NULL,
    head_cloth_id int NOT NULL,
    body_cloth_id int NOT NULL,
    foot_cloth_id int NOT NULL,
    deleted int DEFAULT 0 NOT NULL ,
    created datetime NOT NULL,
    modified datetime NOT NULL,
    PRIMARY KEY (id)
)");

        sqlManager.Execute(@"
CREATE TABLE clothes
(
    id int NOT NULL ,
    name varchar(255) NOT NULL,
    clothes_type int NOT NULL,
    clothes_class int NOT NULL ,
    reserve_sprite_id int,
    earhat_f_sprite_id int,
    earhat_b_sprite_id int,
    sleeve_f_sprite_id int,
    shirt_f_sprite_id int,
    pants_sprite_id int,
    bottom_f_sprite_id int,
    shirt_b_sprite_id int,
    bottom_b_sprite_id int,
    sleeve_b_sprite_id int,
    shoes_f_sprite_id int,
    shoes_b_sprite_id int,
    item_sprite_id int,
    status int DEFAULT 1 NOT NULL,
    deleted int DEFAULT 0 NOT NULL,
    created datetime NOT NULL,
    modified datetime NOT NULL,
    PRIMARY KEY (id)
)");

        // The 74→75 step recreates combos with both background columns nullable and no rows
        // copied. The 85→86 step then adds building_id4 and building_id5 as nullable columns.
        sqlManager.Execute(@"
CREATE TABLE combos
(
    id int NOT NULL ,
    status int DEFAULT 1 NOT NULL ,
    name varchar(255) NOT NULL,
    bonus_percent int NOT NULL,
    building_id1 int NOT NULL,
    building_id2 int NOT NULL,
    building_id3 int NOT NULL,
    background_image_sprite_id int NOT NULL,
    background_animation_asset_bundle_id int NOT NULL,
    deleted int DEFAULT 0 NOT NULL ,
    created datetime NOT NULL,
    modified datetime NOT NULL,
    PRIMARY KEY (id)
)");

        sqlManager.Execute(@"
CREATE TABLE friends
(
    id int NOT NULL ,
    player_id1 int NOT NULL,
    player_id2 int NOT NULL,
    deleted int DEFAULT 0 NOT NULL ,
    created datetime NOT NULL,
    PRIMARY KEY (id)
)");

        // The 22→23, 23→24 and 52→53 steps each drop items outright and recreate it. Rows stored
        // under this definition do not survive those steps.
        sqlManager.Execute(@"
CREATE TABLE items
(
    id int NOT NULL ,
    name varchar(45) NOT NULL,
    status int DEFAULT 1 NOT NULL ,
    image_sprite_id int NOT NULL,
    craftable int DEFAULT 0 NOT NULL ,
    craft_building_id int,
    craft_material_id1 int ,
    craft_material_id2 int ,
    craft_material_id3 int ,
    craft_material_quantity1 int,
    craft_material_quantity2 int,
    craft_material_quantity3 int,
    description varchar(255) NOT NULL,
    selling_price int DEFAULT 0 ,
    sellable_and_presentable int DEFAULT 1,
    wait_time int,
    field_item_appeared_weight int DEFAULT null,
    field_item_scene_id int DEFAULT null,
    field_item_assetbundle_1_id int DEFAULT null,
    field_item_assetbundle_2_id int DEFAULT null,
    field_item_assetbundle_3_id int DEFAULT null,
    field_item_id int DEFAULT null,
    marble_rate float,
    deleted int DEFAULT 0 NOT NULL ,
    created datetime NOT NULL,
    modified datetime NOT NULL,
    PRIMARY KEY (id)
)");

        sqlManager.Execute(@"
CREATE TABLE level_buildings
(
    id int NOT NULL ,
    building_id int ,
    level int NOT NULL,
    experience_or_fill_count int NOT NULL,
    income int,
    wait_time int ,
    required_coin int ,
    required_marble int,
    required_player_level int null,
    max_collection_stock int null,
    min_collection_time datetime null,
    movable_range_bonus int,
    budget_bonus int,
    bonus_percent int ,
    bonus_area_width int ,
    resident_experience int ,
    recovery_time int ,
    deleted int DEFAULT 0 NOT NULL,
    asset_bundle_id int,
    marble_to_shorten_wait_time int DEFAULT null ,
    marble_to_shorten_recovery_time int DEFAULT null,
    selling_price int null,
    max_collection_player_experience int,
    created datetime NOT NULL,
    modified datetime NOT NULL,
    PRIMARY KEY (id)
)");

        sqlManager.Execute(@"
CREATE TABLE level_characters
(
    id int NOT NULL ,
    level int NOT NULL,
    experience_or_fill_count int NOT NULL,
    budget int ,
    movable_range int ,
    deleted int DEFAULT 0 NOT NULL,
    created datetime NOT NULL,
    modified datetime NOT NULL,
    PRIMARY KEY (id)
)");

        sqlManager.Execute(@"
CREATE TABLE level_players
(
    id int NOT NULL ,
    level int NOT NULL,
    experience_or_fill_count int NOT NULL,
    max_residents int ,
    required_hearts_for_festa int,
    deleted int DEFAULT 0 NOT NULL,
    rewards_coin int ,
    rewards_marble int ,
    rewards_heart int ,
    created datetime NOT NULL,
    modified datetime NOT NULL,
    PRIMARY KEY (id)
)");
        sqlManager.Execute(@"
CREATE TABLE login_logs
(
    id int NOT NULL ,
    player_id int NOT NULL,
    created datetime,
    PRIMARY KEY (id)
)");

        // The 1.0.1→1.1.0 step drops this table and replaces execution_hour_from and
        // execution_hour_to with start_datetime and end_datetime. The 82→83 step later copies it
        // into a rebuilt table without scene_id.
        sqlManager.Execute(@"
CREATE TABLE missions
(
    id int NOT NULL ,
    title varchar(45),
    mission_type int NOT NULL ,
    status int DEFAULT 1 NOT NULL ,
    scene_id tinyint,
    sort_no int DEFAULT 1,
    release_level int,
    navigator_character_id int ,
    beginning text,
    hint text,
    explanation text,
    congratulation text,
    execution_hour_from int,
    execution_hour_to int,
    reward_id int,
    wait_time int DEFAULT 0 NOT NULL ,
    deadline_hour int ,
    created datetime NOT NULL,
    modified datetime NOT NULL,
    PRIMARY KEY (id)
)");
        // Uses smallint ids, unlike most tables here; mission_goals.object_state_id below uses the
        // same smallint declaration.
        sqlManager.Execute(@"
CREATE TABLE object_states
(
    id smallint NOT NULL,
    name varchar(255) NOT NULL,
    created datetime NOT NULL,
    modified datetime NOT NULL,
    PRIMARY KEY (id)
)");
        sqlManager.Execute(@"
CREATE TABLE mission_goals
(
    id int NOT NULL,
    mission_id int NOT NULL,
    goal_type tinyint NOT NULL,
    activity_id smallint,
    object_type tinyint,
    object_state_id smallint ,
    building_id smallint,
    character_id smallint,
    scene_id tinyint,
    item_id int,
    combo_id smallint,
    count int,
    lose_item tinyint,
    created datetime NOT NULL,
    modified datetime NOT NULL,
    PRIMARY KEY (id)
)");
        sqlManager.Execute(@"
CREATE TABLE mission_prerequisites
(
    id int NOT NULL ,
    mission_id int NOT NULL,
    prerequisite_type int NOT NULL,
    required_mission_id int,
    activity_id int,
    object_type tinyint,
    object_state_id smallint,
    building_id int,
    character_id int,
    scene_id int,
    item_id int,
    combo_id smallint,
    count int,
    created datetime NOT NULL,
    modified datetime NOT NULL,
    PRIMARY KEY (id)
)");
        sqlManager.Execute(@"
CREATE TABLE names
(
    id int NOT NULL ,
    name_type int NOT NULL ,
    name varchar(255) NOT NULL,
    created datetime,
    modified datetime,
    PRIMARY KEY (id)
)");

        sqlManager.Execute(@"
CREATE TABLE invitation_events
(
    id int NOT NULL,
    target_number_of_invited int NOT NULL,
    coin int,
    item_id int,
    created datetime,
    modified datetime,
    PRIMARY KEY (id)
)");
        
        // Later steps extend players by ALTER TABLE ADD. Twice, in the 74→75 and 92→93 steps, it
        // is rebuilt by copying the listed columns into new_players and renaming that table.
        sqlManager.Execute(@"
CREATE TABLE players
(
    id bigint NOT NULL,
    level smallint DEFAULT 1 NOT NULL,
    experience int NOT NULL,
    free_coin int NOT NULL,
    pay_coin int NOT NULL,
    heart int NOT NULL,
    melody int NOT NULL,
    marble int NOT NULL,
    help_count int NOT NULL DEFAULT 0,
    visit_count int NOT NULL DEFAULT 0,
    gacha_point int NOT NULL DEFAULT 0,
    concurrent_invitation_to_hotels_count int NOT NULL DEFAULT 0,
    user_name varchar(45) NOT NULL,
    gender_type tinyint,
    age int,
    push_id varchar(255),
    install_key varchar(255),
    device_type tinyint DEFAULT 0 NOT NULL ,
    os_version varchar(255),
    initial_launch_datetime datetime ,
    registration_from_type int NOT NULL DEFAULT 1 ,
    total_sent_invitation int NOT NULL DEFAULT 0,
    number_of_invitation int NOT NULL DEFAULT 0,
    number_of_invitation_success int NOT NULL DEFAULT 0,
    number_of_invitation_success_count int NOT NULL DEFAULT 0,
    last_logged datetime,
    before_last_logged datetime,
    number_of_continuity_login int NOT NULL DEFAULT 1,
    number_of_total_login int NOT NULL DEFAULT 0,
    is_purchased_marble int  ,
    hsp_member_no varchar(20) NOT NULL,
    deleted int DEFAULT 0 NOT NULL,
    created datetime not null,
    modified datetime not null,
    PRIMARY KEY (id)
)");

        // Here id is the primary key and primary_id is just a nullable column. The 1.0.1→1.1.0
        // step renumbers id through a temporary table when it rebuilds the rows.
        sqlManager.Execute(@"
CREATE TABLE player_activities
(
    primary_id int NULL ,
    id int NOT NULL,
    player_id int NOT NULL,
    activity_id int NOT NULL,
    target_player_id int ,
    building_id smallint,
    character_id smallint,
    scene_id tinyint,
    item_id smallint,
    combo_id smallint,
    count smallint,
    created datetime NOT NULL,
    PRIMARY KEY (id)
)");
        // The 78→79 step copies this table into one without primary_id and bonus_percent. The
        // 11→12 step shifts its next_recovered_time, current_stock_time, created and modified
        // values.
        sqlManager.Execute(@"
CREATE TABLE player_buildings
(
    primary_id int NULL ,
    id int NOT NULL,
    building_id int NOT NULL,
    player_id int NOT NULL,
    building_type tinyint NOT NULL,
    scene_id int NOT NULL,
    body_id int,
    status int,
    level int,
    income int,
    fill_count int,
    coin_as_stock int,
    land_x1 int NOT NULL,
    land_x2 int NOT NULL,
    bonus_percent int,
    stock int,
    visitors_count int,
    color_id int,
    wait_time int,
    next_recovered_time datetime,
    generating_player_item_id int,
    collection_sales int,
    stock_collection_count int,
    current_stock_time datetime,
    created datetime NOT NULL,
    modified datetime NOT NULL,
    PRIMARY KEY (id)
)");
        // Keeps both character_id and several per-part body and cloth ids, all nullable apart from
        // the required name and budget columns.
        sqlManager.Execute(@"
CREATE TABLE player_characters
(
    primary_id int NULL ,
    id int NOT NULL,
    player_id int NOT NULL,
    player_characters_class int NOT NULL,
    character_id int,
    name_id int NOT NULL,
    player_building_id int,
    level int DEFAULT 1 NOT NULL,
    experience int,
    budget int NOT NULL,
    body_id int NULL ,
    cloth_id int NULL,
    head_cloth_id int NULL,
    body_cloth_id int NULL,
    foot_cloth_id int NULL,
    base_body_id int NULL ,
    eye_body_id int NULL,
    face_body_id int NULL ,
    mask_sprite_id int ,
    created datetime NOT NULL,
    modified datetime NOT NULL,
    PRIMARY KEY (id)
)");
        sqlManager.Execute(@"
CREATE TABLE player_gifts
(
    primary_id int NULL ,
    id int NOT NULL,
    player_id int NOT NULL,
    gift_id int NOT NULL,
    gift_datetime datetime NOT NULL,
    created datetime NOT NULL,
    modified datetime NOT NULL,
    PRIMARY KEY (id)
)");
        sqlManager.Execute(@"
CREATE TABLE player_items
(
    primary_id int NULL ,
    id int NOT NULL,
    player_id int NOT NULL,
    item_id int NOT NULL,
    quantity int DEFAULT 0 NOT NULL,
    status int NOT NULL,
    wait_time int,
    created datetime NOT NULL,
    modified datetime NOT NULL,
    PRIMARY KEY (id)
)");

        // Unlike the player_* tables above, this table and the next two use primary_id as the key
        // and declare it NOT NULL. All three are dropped by the 74→75 step.
        sqlManager.Execute(@"
CREATE TABLE player_item_requests
(
    primary_id bigint NOT NULL,
    id int NOT NULL,
    player_id bigint NOT NULL,
    status tinyint DEFAULT 1 NOT NULL,
    accepted tinyint NULL,

    target_player_id bigint not null ,
    item_id int NOT NULL,
    quantity mediumint NOT NULL default 0,
    request_datetime datetime NOT NULL,

    created datetime NOT NULL,
    modified datetime NOT NULL,
    PRIMARY KEY (primary_id)
)");

        sqlManager.Execute(@"
CREATE TABLE player_item_presents
(
    primary_id bigint NOT NULL,
    id int NOT NULL,
    player_id bigint NOT NULL,

    status tinyint DEFAULT 1 NOT NULL ,
    accepted tinyint NULL,

    target_player_id bigint not null ,
    item_id int NOT NULL,
    quantity mediumint NOT NULL,
    request_datetime datetime NOT NULL,
    received_datetime datetime null ,

    created datetime NOT NULL,
    modified datetime NOT NULL,
    PRIMARY KEY (primary_id)
)");

        sqlManager.Execute(@"
CREATE TABLE player_marble_histories
(
    primary_id bigint NOT NULL,
    id int NOT NULL,
    player_id bigint NOT NULL,
    history_type tinyint NOT NULL ,
    marble int NOT NULL,
    coin int,
    modified datetime NOT NULL,
    created datetime NOT NULL,
    PRIMARY KEY (primary_id)
)");

        // The 41→42 and 46→47 steps add continuation and completion columns here, and the 78→79
        // step rebuilds the table without primary_id.
        sqlManager.Execute(@"
CREATE TABLE player_missions
(
    primary_id int NULL ,
    id int NOT NULL,
    player_id int NOT NULL,
    mission_id int NOT NULL,
    status int NOT NULL ,
    mission_start_datetime datetime,
    created datetime NOT NULL,
    modified datetime NOT NULL,
    PRIMARY KEY (id)
)");
        sqlManager.Execute(@"
CREATE TABLE player_real_money_transactions
(
    primary_id int NOT NULL ,
    id int NOT NULL,
    player_id int NOT NULL,
    result int NOT NULL,
    transaction_datetime datetime NOT NULL,
    real_money decimal NOT NULL,
    marble int DEFAULT 0 NOT NULL,
    token int DEFAULT 0 NOT NULL,
    created datetime,
    modified datetime,
    PRIMARY KEY (primary_id)
)");
        sqlManager.Execute(@"
CREATE TABLE player_scenes
(
    primary_id int NULL ,
    id int NOT NULL,
    player_id int NOT NULL,
    scene_id int NOT NULL,
    land_x1 int NOT NULL,
    land_x2 int NOT NULL,
    created datetime NOT NULL,
    modified datetime NOT NULL,
    PRIMARY KEY (id)
)");
        sqlManager.Execute(@"
CREATE TABLE real_money_items
(
    id int NOT NULL ,
    title varchar(255) NOT NULL,
    marble int DEFAULT 0 NOT NULL,
    token int DEFAULT 0 NOT NULL,
    real_money decimal NOT NULL,
    background_image_sprite_id int NOT NULL,
    product_id int,
    sort_no int DEFAULT 1 NOT NULL,
    created datetime,
    modified datetime,
    PRIMARY KEY (id)
)");
        sqlManager.Execute(@"
CREATE TABLE required_items_to_builds
(
    id int NOT NULL ,
    status int DEFAULT 1 NOT NULL,
    level int DEFAULT 1 NOT NULL,
    building_id int NOT NULL,
    item_id int NOT NULL,
    quantity int DEFAULT 0 NOT NULL,
    created datetime NOT NULL,
    modified datetime NOT NULL,
    PRIMARY KEY (id)
)");

        sqlManager.Execute(@"
CREATE TABLE rewards
(
    id int NOT NULL ,
    coin int,
    heart int,
    token int,
    marble int,
    melody int,
    experience int,
    deleted int DEFAULT 0 NOT NULL ,
    created datetime NOT NULL,
    modified datetime NOT NULL,
    PRIMARY KEY (id)
)");

        sqlManager.Execute(@"
CREATE TABLE reward_items
(
    id int NOT NULL ,
    item_id int NOT NULL,
    reward_id int NOT NULL,
    quantity int NOT NULL,
    created datetime NOT NULL,
    modified datetime NOT NULL,
    PRIMARY KEY (id)
)");
        sqlManager.Execute(@"
CREATE TABLE scenes
(
    id int NOT NULL ,
    name varchar(255) NOT NULL,
    max_land_x1 int NOT NULL,
    max_land_x2 int NOT NULL,
    created datetime NOT NULL,
    modified datetime NOT NULL,
    PRIMARY KEY (id)
)");
        sqlManager.Execute(@"
CREATE TABLE ssanimations
(
    id int NOT NULL ,
    name varchar(255) NOT NULL,
    asset_bundle_id int NOT NULL,
    modified datetime NOT NULL,
    created datetime NOT NULL,
    PRIMARY KEY (id)
)");
        sqlManager.Execute(@"
CREATE TABLE sprites
(
    id int NOT NULL ,
    asset_bundle_id int NOT NULL,
    name varchar(255) NOT NULL,
    type int NOT NULL ,
    body_part_type int,
    clothes_part_type int,
    created datetime,
    modified datetime,
    PRIMARY KEY (id)
)");
        // The 37→38 step drops system_settings without copying any value; balance_settings and
        // environment_settings are created empty in its place.
        sqlManager.Execute(@"
CREATE TABLE system_settings
(
    id int NOT NULL ,
    follow_percent int NOT NULL,
    limit_to_help_friend_a_day int NOT NULL,
    limit_to_get_marble_a_day int NOT NULL,
    limit_of_concurrent_invitation_to_hotels int NOT NULL,
    number_of_passengers_on_bus int NOT NULL,
    coefficient_for_gained_experience_when_shortening_time float NOT NULL,
    coefficient_for_marble_coin_rate_a float NOT NULL,
    coefficient_for_marble_coin_rate_b float NOT NULL,
    coefficient_for_marble_coin_rate_c float NOT NULL,
    time_shotened_by_a_marble int NOT NULL,
    time_of_staying_in_hotel int NOT NULL,
    time_span_bee_appeared int NOT NULL,
    time_span_salome_appeared int NOT NULL,
    salome_appearance_probability_percentage int NOT NULL,
    time_span_construction_worker_appeared int NOT NULL,
    construction_worker_appearance_probability_percentage int NOT NULL,
    time_span_passenger_appeared int NOT NULL,
    minimum_seconds_span_starting_panel_showed float NOT NULL,
    wait_time_of_present_box int NOT NULL,
    gacha_win_weight_of_items int NOT NULL,
    gacha_win_weight_of_coins int NOT NULL,
    gacha_win_weight_of_marbles int NOT NULL,
    gacha_win_weight_of_rabbit_coins int NOT NULL,
    heart_gained_by_helping_friend int NOT NULL,
    heart_gained_by_helping_npc_friend int NOT NULL,
    heart_gained_by_friend_helped_me int NOT NULL,
    required_heart_for_gacha int NOT NULL,
    background_sales_coefficient_resident_one_trip_time float NOT NULL,
    background_sales_coefficient_resident_experience float NOT NULL,
    sync_extra_levels int NOT NULL,
    asset_bundle_server_url varchar(255) NOT NULL ,
    news_site_url varchar(255) NOT NULL ,
    delivery int DEFAULT 0 ,
    last_updated datetime NOT NULL,
    ios_app_version varchar(45),
    android_app_version varchar(45),
    rank_star0 int NOT NULL,
    rank_star1 int NOT NULL,
    rank_star2 int NOT NULL,
    rank_star3 int NOT NULL,
    rank_star4 int NOT NULL,
    rank_star5 int NOT NULL,
    rank_star6 int NOT NULL,
    rank_star7 int NOT NULL,
    rank_star8 int NOT NULL,
    rank_star9 int NOT NULL,
    rank_star10 int NOT NULL,
    enable_review_popup int NOT NULL ,
    apple_app_id varchar(255) NOT NULL ,
    number_of_heart_in_return_present int NOT NULL,
    number_of_heart_in_return_request int NOT NULL,
    initial_resource_name varchar(255) NOT NULL,
    created datetime not null,
    modified datetime not null,
    PRIMARY KEY (id)
)");
        sqlManager.Execute(@"
CREATE TABLE users
(
    id int NOT NULL ,
    login_name varchar(255) NOT NULL,
    password varchar(255) NOT NULL,
    user_name varchar(45) NOT NULL,
    status int DEFAULT 1 NOT NULL,
    role_type int DEFAULT 1 NOT NULL,
    last_logged datetime,
    created datetime,
    modified datetime,
    PRIMARY KEY (id)
)");

        sqlManager.Execute(@"
CREATE TABLE gacha_items
(
    id int NOT NULL ,
    rarity_type int NOT NULL,
    item_type int NOT NULL,
    item_id int DEFAULT NULL,
    count int DEFAULT NULL,
    coin int DEFAULT NULL,
    marble int DEFAULT NULL,
    win_weight int DEFAULT NULL,
    deleted tinyint DEFAULT 0 NOT NULL,
    created datetime,
    modified datetime,
    PRIMARY KEY (id)
)");

        // Holds status values that later steps extend with many ALTER TABLE ADD columns. The 11→12
        // step shifts several of its time columns by the computed offset.
        sqlManager.Execute(@"
CREATE TABLE other_status
(
    id int NOT NULL,
    keseran_pasaran_next_game_time int NOT NULL,
    keseran_pasaran_in_session int NOT NULL,
    keseran_pasaran_num_emerged int NOT NULL,
    keseran_pasaran_num_caught int NOT NULL,
    fishing_next_game_time int NOT NULL,
    initial_download_flag tinyint DEFAULT 0 NOT NULL,
    last_paused_time datetime,
    uuid varchar(100),
    ishikiri_next_can_collect_time datetime,
    hariyama_next_can_collect_time datetime,
    fishing_remaining_num int DEFAULT 0 NOT NULL,
    day_of_get_moonpiece int DEFAULT NULL,
    water_wheel_fill_water int DEFAULT 0 NOT NULL,
    ranking_was_already_opened int DEFAULT 0 NOT NULL,
    friend_invite_dialog_was_already_opened int DEFAULT 0 NOT NULL,
    go_friend_dialog_was_already_opened int DEFAULT 0 NOT NULL,
    send_item_dialog_was_already_opened int DEFAULT 0 NOT NULL,     
    give_me_item_dialog_was_already_opened int DEFAULT 0 NOT NULL,
    latest_show_recommend_update_dialog_time datetime,
    PRIMARY KEY (id)
)");

        sqlManager.Execute(@"
CREATE TABLE player_can_pop_item
(
    id int NOT NULL,
    item_id int NOT NULL,
    section_num int NOT NULL,
    scene_id int NOT NULL,
    gather_time datetime,
    status int NOT NULL,
    can_tap_num int NOT NULL,
    created datetime,
    modified datetime,
    PRIMARY KEY (id)
)");

        sqlManager.Execute(@"
CREATE TABLE player_invite_friend
(
    id int NOT NULL,
    friend_mid varchar(100),
    created datetime,
    PRIMARY KEY (id)
)");

        sqlManager.Execute(@"
CREATE TABLE notices
(
    id int NOT NULL,
    url varchar(200),
    label_name varchar(200),
    show_start_datetime datetime,
    show_end_datetime datetime,
    sort_no int DEFAULT 0 NOT NULL,
    modified datetime,
    created datetime,
    PRIMARY KEY (id)
)");

        // The 14→15 step copies notice_id and the check time from this table into player_notices,
        // then drops it.
        sqlManager.Execute(@"
CREATE TABLE player_notice
(
    id int NOT NULL,
    notice_id int NOT NULL,
    next_show_datetime_because_of_checked datetime,
    modified datetime,
    created datetime,
    PRIMARY KEY (id)
)");
        // The 92→93 step copies this table into a definition without number_of_invite and
        // marble_of_invite.
        sqlManager.Execute(@"
CREATE TABLE invite_success_reward
(
    id int NOT NULL,
    invite_type int NOT NULL,
    number_of_invite int DEFAULT 0 NOT NULL,
    marble_of_invite int DEFAULT 0 NOT NULL,
    hsp_member_no varchar(100),
    heart_of_invited int NOT NULL,
    campaign_number_of_campaign int DEFAULT 0 NOT NULL,
    campaign_coin int DEFAULT 0 NOT NULL,
    campaign_item_id itn DEFAULT 0 NOT NULL,
    modified datetime,
    created datetime,
    PRIMARY KEY (id)
)");
        // These two log tables declare their time columns as string. They are created only here,
        // and no later step in this class alters them.
        sqlManager.Execute(@"
CREATE TABLE log_coin_flow_statements
(
    id int NOT NULL,
    last_logging_time string,
    logging_date string,
    number_of_consumption_free_coin int DEFAULT 0 NOT NULL,
    number_of_consumption_paid_coin int DEFAULT 0 NOT NULL,
    number_of_issuance_free_coin int DEFAULT 0 NOT NULL,
    number_of_issuance_paid_coin int DEFAULT 0 NOT NULL,
    player_id int DEFAULT 0 NOT NULL,
    device_type int DEFAULT 0 NOT NULL,
    PRIMARY KEY (id)
)");

        sqlManager.Execute(@"
CREATE TABLE log_marble_flow_statements
(
    id int NOT NULL,
    last_logging_time string,
    logging_date string,
    number_of_consumption_marble int DEFAULT 0 NOT NULL,
    number_of_issuance_marble int DEFAULT 0 NOT NULL,
    player_id int DEFAULT 0 NOT NULL,
    device_type int DEFAULT 0 NOT NULL,
    PRIMARY KEY (id)
)");

        // The 102→103 step adds a nullable display_condition_group_id to expand_lands.
        sqlManager.Execute(@"
CREATE TABLE expand_lands
(
    id int NOT NULL,
    scene_id int NOT NULL,
    land_size int NOT NULL,
    required_coin int NOT NULL,
    required_marble int NOT NULL,
    modified datetime,
    created datetime,
    PRIMARY KEY (id)
 )");

        sqlManager.Execute(@"
CREATE TABLE tutorial_navigations
(
    id int NOT NULL,
    mission_id int NOT NULL, 
    target_type int NOT NULL,
    target_parameter int NOT NULL,
    display_condition_type int NOT NULL,
    display_condition_parameter int NOT NULL,
    scene_id int NOT NULL,
    display_priority int NOT NULL,
    modified datetime NOT NULL,
    created datetime NOT NULL,
    PRIMARY KEY (id)
)");

        sqlManager.Execute(@"
CREATE TABLE colors
(
    id int NOT NULL,
    name varchar(255) NOT NULL,
    PRIMARY KEY (id)
)");

        // Last table of the base schema. Because the step returns void, nothing created here is
        // handed to ResetLastDigest.
        sqlManager.Execute(@"
CREATE TABLE building_colors
(
    id int NOT NULL,
    building_id int NOT NULL,
    color_id int NOT NULL,
    PRIMARY KEY (id)
)");
    }

    
    /// <summary>
    /// Creates save_data_version and adds a time column to other_status. The new column is declared
    /// NOT NULL with DEFAULT 0 because SQLite accepts a NOT NULL column in ALTER TABLE ADD only
    /// when it has a non-null default; the UPDATE below then replaces the 0 in every existing row.
    /// </summary>
    [MigrationMethod("1.0.0", "1.0.1")]
    static string[] MigrateFrom_1_0_0_To_1_0_1(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        // IF NOT EXISTS lets this statement succeed even when the version table is already
        // present.
        sqlManager.Execute(@"CREATE TABLE IF NOT EXISTS save_data_version (id int NOT NULL, version varchar(255) NOT NULL, PRIMARY KEY (id))");
        
        // 放置ゲーム対応
        sqlManager.Execute(@"ALTER TABLE other_status ADD last_left_player_loft_time datetime NOT NULL DEFAULT 0");
        // The value comes from SE9Utility.GetTimeStampFromDateTime(LSDateTime.JapanNow) and is
        // joined into the SQL text as a string. With no WHERE clause, every row of other_status
        // gets the same value.
        sqlManager.Execute("UPDATE other_status SET last_left_player_loft_time = " + SE9Utility.GetTimeStampFromDateTime(LSDateTime.JapanNow));
        
        // Returning null means this step hands no tables to ResetLastDigest.
        return null;
    }

    /// <summary>
    /// Adds several master tables and columns, rebuilds missions, and then converts activity data.
    /// The order matters: player_activities gains player_mission_id before the copy that fills it,
    /// and player_activities_history is filled before player_activities is emptied. Returns the new
    /// or rebuilt master tables for ResetLastDigest.
    /// </summary>
    [MigrationMethod("1.0.1", "1.1.0")]
    static string[] MigrateFrom_1_0_1_To_1_1_0(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        // DEFAULT 0 fills the new NOT NULL column in existing player rows.
        sqlManager.Execute("ALTER TABLE players ADD is_marble_once_purchased int NOT NULL DEFAULT 0");
        sqlManager.Execute(@"
CREATE TABLE badges
(
    id INT NOT NULL,
    scene_id INT NOT NULL,
    badge_type INT NOT NULL,
    place_id INT NOT NULL,
    target_id INT NOT NULL,
    message VARCHAR(255) NULL,
    start_datetime DATETIME NULL,
    end_datetime DATETIME NULL,
    PRIMARY KEY (id)
)
        ");
        sqlManager.Execute(@"
CREATE TABLE player_badge_statuses
(
    id INT NOT NULL,
    badge_id INT NOT NULL,
    is_once_displayed INT NOT NULL,
    PRIMARY KEY (id)
);
        ");
        sqlManager.Execute(@"
CREATE TABLE tips
(
  id int NOT NULL,
  message varchar(255) NOT NULL,
  PRIMARY KEY (id)
);
        ");
        sqlManager.Execute(@"
CREATE TABLE clock_dials
(
  id int NOT NULL,
  item_id int NOT NULL,
  clock_no int NOT NULL,
  modified datetime NOT NULL,
  created datetime NOT NULL,
  PRIMARY KEY (id)
);
        ");
        sqlManager.Execute(@"
CREATE TABLE clock_dial_messages
(
  id int NOT NULL,
  clock_dial_id int NOT NULL,
  hint_message varchar(255) NOT NULL,
  required_mission_id int NOT NULL,
  priority int NOT NULL,
  modified datetime NOT NULL,
  created datetime NOT NULL,
  PRIMARY KEY (id)
);
        ");
        // Written as one line, unlike the other definitions, but it works the same way: id is the
        // key and all four columns are required.
        sqlManager.Execute("CREATE TABLE shop_accessories (id int NOT NULL, building_id int NOT NULL, accessory_type int NOT NULL, sprite_id int NOT NULL, PRIMARY KEY (id))");
        sqlManager.Execute(@"
CREATE TABLE invite_messages
(
    id INT NOT NULL,
    message VARCHAR(255) NOT NULL,
    start_datetime DATETIME NOT NULL,
    end_datetime DATETIME NOT NULL,
    priority INT NOT NULL,
    PRIMARY KEY (id)
);
        ");
        
        // Existing item rows get item_kind 1 from the default. The 22→23 step later writes this
        // column straight into the recreated table.
        sqlManager.Execute("ALTER TABLE items ADD item_kind int DEFAULT 1 NOT NULL");
        
        // Dropping and recreating the table discards every mission row. missions is among the
        // names returned below.
        sqlManager.Execute("DROP TABLE missions");
        sqlManager.Execute(@"
CREATE TABLE missions
(
    id int NOT NULL ,
    title varchar(45),
    mission_type int NOT NULL ,
    status int DEFAULT 1 NOT NULL ,
    scene_id tinyint,
    sort_no int DEFAULT 1,
    release_level int,
    navigator_character_id int ,
    beginning text,
    hint text,
    explanation text,
    congratulation text,
    start_datetime datetime,
    end_datetime datetime,
    reward_id int,
    wait_time int DEFAULT 0 NOT NULL ,
    deadline_hour int ,
    created datetime NOT NULL,
    modified datetime NOT NULL,
    PRIMARY KEY (id)
);
        ");
        sqlManager.Execute(@"
CREATE TABLE marble_action_transactions
(
    id INT NOT NULL,
    serialized_marble_action TEXT NOT NULL,
    PRIMARY KEY (id)
);
        ");
        sqlManager.Execute(@"
CREATE TABLE player_activities_history
(
    id int NOT NULL,
    activity_id int NOT NULL,
    count int,
    created datetime NOT NULL,
    PRIMARY KEY (id)
) ;
        ");
        // Must run before the conversion below, because the insert into tmp_player_activities and
        // the copy back both list player_mission_id.
        sqlManager.Execute("ALTER TABLE player_activities ADD player_mission_id int");
        sqlManager.Execute(@"
CREATE TABLE player_give_item_history
(
    id int NOT NULL,
    player_id int NOT NULL,
    modified datetime,
    PRIMARY KEY (id)
);
        ");
        // Last schema change before the data conversion. The history insert that follows groups
        // player_activities by activity_id. For each group it stores COUNT(*), the id of one row
        // from that group, and STRFTIME('%s','now') as created. It has to read player_activities
        // before the DELETE further down empties it.
        sqlManager.Execute("ALTER TABLE other_status ADD last_request_datetime datetime DEFAULT 0");

        //------------------
        // データコンバート
        //------------------
        // アクティビティの履歴を作成
        sqlManager.Execute(@"
INSERT INTO player_activities_history
    (id, activity_id, count, created)
    SELECT id, activity_id, COUNT(*), STRFTIME('%s', 'now') FROM player_activities GROUP BY activity_id
");

        // ミッション取得済みのアクティビティを復元
        sqlManager.Execute(@"
CREATE TEMP TABLE tmp_player_activities
(
    primary_id int NULL ,
    id INTEGER PRIMARY KEY NOT NULL,
    player_id int NOT NULL,
    player_mission_id int,
    activity_id int NOT NULL,
    target_player_id int ,
    building_id smallint,
    character_id smallint,
    scene_id tinyint,
    item_id smallint,
    combo_id smallint,
    count smallint,
    created datetime NOT NULL
)");
        // Keeps only those activities whose activity_id is the activity of a goal with goal_type 1
        // on a player mission with status 2, and records that player mission's id. The three-way
        // join yields one row per matching combination, so an activity matching two such goals is
        // copied twice. NULL for id lets the temp table's INTEGER PRIMARY KEY assign fresh numbers
        // 1, 2, 3 and so on.
        sqlManager.Execute(@"
INSERT INTO tmp_player_activities
    (primary_id, id, player_id, player_mission_id, activity_id, target_player_id, building_id, character_id, scene_id, item_id, combo_id, count, created)
    SELECT
        NULL, NULL, player_activities.player_id, player_missions.id, player_activities.activity_id, player_activities.target_player_id, player_activities.building_id, player_activities.character_id, player_activities.scene_id, player_activities.item_id, player_activities.combo_id, player_activities.count, player_activities.created
        FROM player_activities, player_missions, mission_goals
        WHERE
            player_activities.activity_id = mission_goals.activity_id
            AND player_missions.mission_id = mission_goals.mission_id
            AND player_missions.status = 2
            AND mission_goals.goal_type = 1
");
        // Removes every existing activity row. Only the rows staged in tmp_player_activities come
        // back, with their new ids and player_mission_id filled in.
        sqlManager.Execute("DELETE FROM player_activities");
        // The column lists on both sides are identical, so every staged value lands in the column
        // with the same name.
        sqlManager.Execute(@"
INSERT INTO player_activities
    (primary_id, id, player_id, player_mission_id, activity_id, target_player_id, building_id, character_id, scene_id, item_id, combo_id, count, created)
    SELECT primary_id, id, player_id, player_mission_id, activity_id, target_player_id, building_id, character_id, scene_id, item_id, combo_id, count, created
        FROM tmp_player_activities");
        // TEMP tables live in the connection's temporary database and would otherwise stay until
        // the connection closes.
        sqlManager.Execute("DROP TABLE tmp_player_activities");

        // Only master tables are listed. player_activities and player_activities_history change in
        // this step but are not handed to ResetLastDigest.
        string[] tables = {
            "items", "missions", "badges", "tips", "clock_dials", "clock_dial_messages", "invite_messages", "shop_accessories"
        };
        return tables;
    }

    
    /// <summary>
    /// Declared void, so Migrate passes no tables on for this step. DEFAULT 0 is what existing
    /// other_status rows receive.
    /// </summary>
    [MigrationMethod("1.1.0", "2")]
    private static void Migrate_From_1_1_0_To_2(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        sqlManager.Execute("ALTER TABLE other_status ADD last_npc_helped_datetime datetime DEFAULT 0");
    }
    
    /// <summary>
    /// Creates the harapeko series and member tables. Each harapeko row can list up to four feed
    /// items with nullable quantities, and both names are returned.
    /// </summary>
    [MigrationMethod("2", "3")]
    private static string[] Migrate_From_2_To_3(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        sqlManager.Execute(@"
CREATE TABLE harapeko_series
(
  id INT NOT NULL,
  start_datetime DATETIME NOT NULL,
  end_datetime DATETIME NOT NULL,
  exchange_reward_item_id INT NOT NULL,
  appearance_probability INT NOT NULL,
  PRIMARY KEY (id)
)
        ");

        sqlManager.Execute(@"
CREATE TABLE harapekos
(
  id INT NOT NULL,
  harapeko_series_id INT NOT NULL,
  asset_bundle_id INT NOT NULL,
  appearance_weight INT NOT NULL,
  words_start VARCHAR NOT NULL,
  feed_item_id1 INT NULL DEFAULT NULL,
  feed_item_quantity1 INT NULL DEFAULT NULL,
  feed_exchange_item_quantity1 INT NULL DEFAULT NULL,
  feed_item_id2 INT NULL DEFAULT NULL,
  feed_item_quantity2 INT NULL DEFAULT NULL,
  feed_exchange_item_quantity2 INT NULL DEFAULT NULL,
  feed_item_id3 INT NULL DEFAULT NULL,
  feed_item_quantity3 INT NULL DEFAULT NULL,
  feed_exchange_item_quantity3 INT NULL DEFAULT NULL,
  feed_item_id4 INT NULL DEFAULT NULL,
  feed_item_quantity4 INT NULL DEFAULT NULL,
  feed_exchange_item_quantity4 INT NULL DEFAULT NULL,
  PRIMARY KEY (id)
)
        ");
        string[] tables = {
            "harapeko_series", "harapekos"
        };
        return tables;
    }

    /// <summary>
    /// Has an empty body but must stay. Without a step whose FromVersion is "3",
    /// FindMigrationMethod returns null and Migrate throws for any save stored at version "3".
    /// </summary>
    [MigrationMethod("3", "4")]
    private static void MigrateFrom_3_To_4(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
    }

    /// <summary>
    /// Existing series get required_mission_id NULL from the default; harapeko_series is returned.
    /// </summary>
    [MigrationMethod("4", "5")]
    private static string[] MigrateFrom_4_To_5(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        sqlManager.Execute("ALTER TABLE harapeko_series ADD required_mission_id INT NULL DEFAULT NULL");
        string[] tables = {
            "harapeko_series"
        };
        return tables;
    }

    /// <summary>
    /// Declared void. The 79→80 step later drops this table without copying its rows.
    /// </summary>
    [MigrationMethod("5", "6")]
    private static void MigrateFrom_5_To_6(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        sqlManager.Execute(@"CREATE TABLE savable_certified_retries_actions
        (
            id INT NOT NULL,
            type int NOT NULL,
            action_data VARCHAR NOT NULL,
            PRIMARY kEY (id)
         )");
    }

    /// <summary>
    /// Declared void, so the new table is not reported to ResetLastDigest.
    /// </summary>
    [MigrationMethod("6", "7")]
    private static void MigrateFrom_6_To_7(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        // バージョンアップ前のLocalHarapekoデータを退避しておくための場所
        sqlManager.Execute(@"
CREATE TABLE player_local_harapekos
(
  id INT NOT NULL,
  player_id int NOT NULL,
  player_harapeko_id INT NOT NULL,
  local_status INT NOT NULL,
  rewards_status INT NOT NULL,
  reward_type_to_retry INT NOT NULL,
  reward_item_id_to_retry INT NOT NULL,
  reward_requested_time_to_retry INT NOT NULL,
  PRIMARY KEY (id)
         )");
    }

    /// <summary>
    /// One factory row per building and item, with recovery and shortening costs required. The
    /// table is returned for ResetLastDigest.
    /// </summary>
    [MigrationMethod("7", "8")]
    private static string[] MigrateFrom_7_To_8(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        sqlManager.Execute(@"
CREATE TABLE building_factories
(
  id INT NOT NULL,
  building_id INT NOT NULL,
  item_id INT NOT NULL,
  item_quantity INT NOT NULL,
  recovery_seconds INT NOT NULL,
  required_marbles_to_shorten INT NOT NULL,
  PRIMARY KEY (id)
)
         ");
        string[] tables = {
            "building_factories"
        };
        return tables;
    }

/// <summary>
/// Creates three player_data_* definition tables and a status table whose id is an AUTOINCREMENT
/// INTEGER PRIMARY KEY. Only the three definition tables are returned. The 47→48 step later drops
/// those three and keeps the status table.
/// </summary>
[MigrationMethod("8", "9")]
    private static string[] MigrateFrom_8_To_9(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        sqlManager.Execute(@"
CREATE TABLE player_data_fixes
(
  id INT NOT NULL,
  target_device_type INT NULL,
  min_app_version TEXT NULL,
  max_app_version TEXT NULL,
  fix_only_once INT NULL,
  PRIMARY KEY (id)
)");

        sqlManager.Execute(@"
CREATE TABLE player_data_fix_queries
(
  id INT NOT NULL,
  player_data_fix_id INT NOT NULL,
  query TEXT NOT NULL,
  PRIMARY KEY (id)
)");

        sqlManager.Execute(@"
CREATE TABLE player_data_fix_filter_queries
(
  id INT NOT NULL,
  player_data_fix_id INT NOT NULL,
  query TEXT NOT NULL,
  PRIMARY KEY (id)
)");
sqlManager.Execute(@"
CREATE TABLE player_data_fix_statuses
(
  id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
  player_data_fix_id INT NOT NULL,  executed INT NOT NULL
)");

        string[] tables = {
            "player_data_fixes", "player_data_fix_queries", "player_data_fix_filter_queries"
        };
            
        return tables;
    }

    /// <summary>
    /// Both additions are NOT NULL with DEFAULT 0, so existing buildings and settings rows read 0
    /// in the new columns.
    /// </summary>
    [MigrationMethod("9", "10")]
    private static string[] MigrateFrom_9_To_10(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        sqlManager.Execute("ALTER TABLE buildings ADD pr_item int DEFAULT 0 NOT NULL");

        sqlManager.Execute("ALTER TABLE system_settings ADD heart_of_invited int DEFAULT 0 NOT NULL");
        
        string[] tables = {
            "buildings", "system_settings"
        };
        return tables;
    }

    /// <summary>
    /// Rebuilds invitation_events from scratch and seeds player_total_sent_invitations from
    /// players. The INSERT with LIMIT 1 copies a single players row: its id becomes both the record
    /// id and player_id, the series id is the constant 1, invitation_count comes from
    /// total_sent_invitation, and both times are the current Unix seconds. Example: a row with id
    /// 42 and total_sent_invitation 3 gives (42, 42, 1, 3, now, now).
    /// </summary>
    [MigrationMethod("10", "11")]
    private static string[] MigrateFrom_10_To_11(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        sqlManager.Execute(@"
CREATE TABLE player_total_sent_invitations
(
    id int NOT NULL,
    player_id int NOT NULL,
    invitation_event_series_id int NOT NULL,
    invitation_count int NOT NULL,
    modified datetime NOT NULL,
    created datetime NOT NULL,
    PRIMARY KEY (id)
)
         ");

        // Dropping the table discards its rows. The new definition adds series, validity and
        // sprite columns and no longer has coin.
        sqlManager.Execute("DROP TABLE invitation_events");
        sqlManager.Execute(@"
CREATE TABLE invitation_events
(
    id int NOT NULL,
    invitation_event_series_id int NOT NULL,
    is_valid int NOT NULL,
    target_number_of_invited int NOT NULL,
    item_id int,
    scroll_sprite_id int NOT NULL,
    popup_sprite_id int NOT NULL,
    created datetime,
    modified datetime,
    PRIMARY KEY (id)
)
         ");
        
        sqlManager.Execute(@"
INSERT INTO player_total_sent_invitations
    (id, player_id, invitation_event_series_id, invitation_count, modified, created)
    SELECT players.id, players.id, 1, players.total_sent_invitation, STRFTIME('%s', 'now'), STRFTIME('%s', 'now') FROM players LIMIT 1
");

        string[] tables = {
            "player_total_sent_invitations", "invitation_events"
        };
        return tables;
    }
    
    /// <summary>
    /// Shifts stored integer times in the listed columns by the difference between the device's
    /// base UTC offset and nine hours. Example: a base offset of +9h gives 0 and nothing runs; a
    /// base offset of +1h gives 3600 − 32400 = −28800, so every listed value drops by 28800.
    /// Declared void, so no table goes to ResetLastDigest.
    /// </summary>
    [MigrationMethod("11", "12")]
    private static void MigrateFrom_11_To_12(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        // TotalSeconds is a double and the cast truncates it toward zero. Only offsets that are
        // not whole seconds would lose anything.
        int offsetSeconds = (int)(LSDateTime.LocalTimeZone.BaseUtcOffset - new TimeSpan(9, 0, 0)).TotalSeconds;

        // A zero offset skips the whole table walk, so a device whose base offset is exactly nine
        // hours is left untouched.
        if(offsetSeconds != 0) {
            // Each entry is a table/column pair whose stored integer time gets shifted by
            // offsetSeconds. A pair listed more than once is shifted only once.
            var ignoreCorrectFields = new string[,] {
                {"asset_bundles", "created"},
                {"asset_bundles", "modified"},
                {"badges", "start_datetime"},
                {"badges", "end_datetime"},
                {"bodies", "created"},
                {"bodies", "modified"},
                {"bodies", "created"},
                {"bodies", "modified"},
                {"bodies", "created"},
                {"bodies", "modified"},
                {"bodies", "created"},
                {"bodies", "modified"},
                {"bodies", "created"},
                {"bodies", "modified"},

                {"building_bodies", "created"},
                {"building_bodies", "modified"},
                {"building_clothes", "created"},
                {"building_clothes", "modified"},
                {"buildings", "display_from_datetime"},
                {"buildings", "display_to_datetime"},
                {"buildings", "created"},
                {"buildings", "modified"},
                
                {"characters", "created"},
                {"characters", "modified"},
                
                {"clock_dial_messages", "created"},
                {"clock_dial_messages", "modified"},
                {"clock_dials", "created"},
                {"clock_dials", "modified"},
                
                {"clothes", "created"},
                {"clothes", "modified"},
                {"clothes", "created"},
                {"clothes", "modified"},
                {"clothes", "created"},
                {"clothes", "modified"},
                {"clothes", "created"},
                {"clothes", "modified"},
                {"clothes", "created"},
                {"clothes", "modified"},
                {"clothes", "created"},
                {"clothes", "modified"},
                
                {"combos", "created"},
                {"combos", "modified"},

                {"expand_lands", "created"},
                {"expand_lands", "modified"},

                {"friends", "created"},

                {"gacha_items", "created"},
                {"gacha_items", "modified"},
                
                {"player_give_item_history", "modified"},
                
                {"harapeko_series", "start_datetime"},
                {"harapeko_series", "end_datetime"},
                
                {"invitation_events", "created"},
                {"invitation_events", "modified"},
                
                {"invite_messages", "start_datetime"},
                {"invite_messages", "end_datetime"},
                
                {"invite_success_reward", "created"},
                {"invite_success_reward", "modified"},
                
                {"items", "created"},
                {"items", "modified"},
                
                {"level_buildings", "created"},
                {"level_buildings", "modified"},
                {"level_characters", "created"},
                {"level_characters", "modified"},
                {"level_players", "created"},
                {"level_players", "modified"},
                
                {"mission_goals", "created"},
                {"mission_goals", "modified"},
                {"mission_prerequisites", "created"},
                {"mission_prerequisites", "modified"},
                {"missions", "start_datetime"},
                {"missions", "end_datetime"},
                {"missions", "created"},
                {"missions", "modified"},
                {"names", "created"},
                {"names", "modified"},
                {"notices", "show_start_datetime"},
                {"notices", "show_end_datetime"},
                {"notices", "created"},
                {"notices", "modified"},

                {"object_states", "created"},
                {"object_states", "modified"},
                
                {"other_status", "keseran_pasaran_next_game_time"},
                {"other_status", "fishing_next_game_time"},
                {"other_status", "last_paused_time"},
                {"other_status", "ishikiri_next_can_collect_time"},
                {"other_status", "hariyama_next_can_collect_time"},
                {"other_status", "latest_show_recommend_update_dialog_time"},
                {"other_status", "last_left_player_loft_time"},
                {"other_status", "last_request_datetime"},
                {"other_status", "last_npc_helped_datetime"},
                
                {"player_activities_history", "created"},
                {"player_activities", "created"},
                
                {"player_buildings", "next_recovered_time"},
                {"player_buildings", "created"},
                {"player_buildings", "modified"},
                {"player_buildings", "next_recovered_time"},
                {"player_buildings", "created"},
                {"player_buildings", "modified"},
                {"player_buildings", "next_recovered_time"},
                {"player_buildings", "created"},
                {"player_buildings", "modified"},
                {"player_buildings", "next_recovered_time"},
                {"player_buildings", "created"},
                {"player_buildings", "modified"},
                {"player_buildings", "current_stock_time"},
                {"player_buildings", "next_recovered_time"},
                {"player_buildings", "created"},
                {"player_buildings", "modified"},

                {"player_can_pop_item", "gather_time"},
                {"player_can_pop_item", "created"},
                {"player_can_pop_item", "modified"},
                
                {"player_characters", "created"},
                {"player_characters", "modified"},
                {"player_characters", "created"},
                {"player_characters", "modified"},
                {"player_characters", "created"},
                {"player_characters", "modified"},
                {"player_characters", "created"},
                {"player_characters", "modified"},
                {"player_characters", "created"},
                {"player_characters", "modified"},
                
                {"player_item_presents", "request_datetime"},
                {"player_item_presents", "created"},
                {"player_item_presents", "modified"},
                
                {"player_item_requests", "request_datetime"},
                {"player_item_requests", "created"},
                {"player_item_requests", "modified"},
                
                {"player_items", "created"},
                {"player_items", "modified"},
                
                {"player_local_harapekos", "reward_requested_time_to_retry"},
                
                {"player_marble_histories", "created"},
                {"player_marble_histories", "modified"},
                
                {"player_missions", "mission_start_datetime"},
                {"player_missions", "created"},
                {"player_missions", "modified"},

                {"player_notice", "next_show_datetime_because_of_checked"},
                {"player_notice", "created"},
                {"player_notice", "modified"},
                
                {"player_real_money_transactions", "transaction_datetime"},
                {"player_real_money_transactions", "created"},
                {"player_real_money_transactions", "modified"},

                {"player_scenes", "created"},
                {"player_scenes", "modified"},

                {"player_total_sent_invitations", "modified"},
                {"player_total_sent_invitations", "created"},    
                
                {"players", "initial_launch_datetime"},
                {"players", "last_logged"},
                {"players", "before_last_logged"},
                {"players", "created"},
                {"players", "modified"},

                {"required_items_to_builds", "created"},
                {"required_items_to_builds", "modified"},

                {"reward_items", "created"},
                {"reward_items", "modified"},
                
                {"rewards", "created"},
                {"rewards", "modified"},

                {"scenes", "created"},
                {"scenes", "modified"},

                {"sprites", "created"},
                {"sprites", "modified"},

                {"system_settings", "last_updated"},
                {"system_settings", "created"},
                {"system_settings", "modified"},
                
                {"tutorial_navigations", "modified"},
                {"tutorial_navigations", "created"}
            };
            
            // Keys have the form "table.column", for example "players.created". HashSet.Add
            // returns false for a key it already holds.
            var correctedFields = new HashSet<string>();
            // Length on a two-dimensional array counts every element. Dividing by the two columns
            // gives the number of pairs: 10 pairs hold 20 elements, and the loop runs i = 0 to 9.
            for(int i = 0; i < ignoreCorrectFields.Length / 2; ++i) {
                if(!correctedFields.Add(ignoreCorrectFields[i, 0] + "." + ignoreCorrectFields[i, 1])) {
                    continue;
                }
                // Each distinct pair becomes one UPDATE over every row of that table. NULL values
                // stay NULL, because NULL plus a number is NULL in SQL.
                CorrectInvalidDateTimeForVersionLessThan12(sqlManager, ignoreCorrectFields[i, 0], ignoreCorrectFields[i, 1], offsetSeconds);
            }
        }
    }

    /// <summary>
    /// Existing rows with series id 0 move to series 1, matching the constant that the 10→11 seed
    /// insert uses.
    /// </summary>
    [MigrationMethod("12", "13")]
    private static string[] MigrateFrom_12_To_13(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        sqlManager.Execute("UPDATE player_total_sent_invitations SET invitation_event_series_id = 1 WHERE invitation_event_series_id = 0;");
        string[] tables = {
            "player_total_sent_invitations"
        };
        return tables;
    }
 
    
    /// <summary>
    /// Builds the statement with string.Format, using placeholder {1} twice so the column is both
    /// target and operand. Example: ("players", "created", -28800) gives "UPDATE players SET
    /// created = created + -28800". Table and column go in as written with no quoting, so they must
    /// be plain identifiers like those in the 11→12 list.
    /// </summary>
    private static void CorrectInvalidDateTimeForVersionLessThan12(TallaZa.Data.SQLite.SQLiteConnection sqlManager, string table, string field, int offsetSeconds)
    {
        sqlManager.Execute(string.Format("UPDATE {0} SET {1} = {1} + {2}", table, field, offsetSeconds));
    }

    /// <summary>
    /// Both tables use INTEGER PRIMARY KEY AUTOINCREMENT. Inserts can omit id, and SQLite then
    /// assigns increasing values that are not reused after deletes. Declared void, so neither table
    /// is reported.
    /// </summary>
    [MigrationMethod("13", "14")]
    private static void MigrateFrom_13_To_14(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        sqlManager.Execute(@"
CREATE TABLE player_coin_histories
(
  id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
  tag TEXT NOT NULL,
  request_code INT NOT NULL
)");

        sqlManager.Execute(@"
CREATE TABLE player_coin_history_data
(
  id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
  player_coin_history_id INT NOT NULL,
  code TEXT NOT NULL,
  command TEXT NOT NULL,
  free_use INT NOT NULL,
  paid_use INT NOT NULL,
  free_charge INT NOT NULL,
  paid_charge INT NOT NULL
)");

    }

    /// <summary>
    /// Replaces player_notice with player_notices and adds notice_incentives. The copy must run
    /// before the DROP. IFNULL turns a missing check time into 0, because the new column is NOT
    /// NULL. id is not listed, so AUTOINCREMENT assigns new ids, and received_incentive starts at
    /// 0. Example: notice_id 7 with a NULL time becomes (new id, 7, 0, 0).
    /// </summary>
    [MigrationMethod("14", "15")]
    private static string[] MigrateFrom_14_To_15(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        sqlManager.Execute(@"ALTER TABLE notices ADD target_device_type int NOT NULL DEFAULT 0");
        
        sqlManager.Execute(@"
CREATE TABLE notice_incentives
(
  id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
  notice_id INT NOT NULL,
  incentive_type INT NOT NULL,
  incentive_quantity INT NOT NULL,
  incentive_button_initial_image_url TEXT NOT NULL,
  incentive_button_received_image_url TEXT,
  incentive_button_url TEXT NOT NULL
)");

        sqlManager.Execute(@"
CREATE TABLE player_notices
(
  id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
  notice_id INT NOT NULL,
  next_show_datetime INT NOT NULL,
  received_incentive INT NOT NULL
)");

        sqlManager.Execute(@"
INSERT INTO player_notices
    (notice_id, next_show_datetime, received_incentive)
    SELECT notice_id, IFNULL (next_show_datetime_because_of_checked, 0), 0 FROM player_notice");
        sqlManager.Execute("DROP TABLE player_notice");
        
        string[] tables = {
            "notices", "notice_incentives"
        };
        return tables;
    }

    /// <summary>
    /// Declared void. Existing players get an empty language_code and region_code 'JP' from the
    /// defaults.
    /// </summary>
    [MigrationMethod("15", "16")]
    private static void MigrateFrom_15_To_16(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        // ユーザの言語情報
        sqlManager.Execute(@"ALTER TABLE players ADD language_code varchar NOT NULL DEFAULT ''");
        sqlManager.Execute(@"ALTER TABLE players ADD region_code varchar NOT NULL DEFAULT 'JP'");
    }
    
    /// <summary>
    /// Adds language_mask with default 0 to seven tables and returns the same seven names, so every
    /// altered table reaches ResetLastDigest.
    /// </summary>
    [MigrationMethod("16", "17")]
    private static string[] MigrateFrom_16_To_17(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        sqlManager.Execute(@"ALTER TABLE missions ADD language_mask int NOT NULL DEFAULT 0");
        sqlManager.Execute(@"ALTER TABLE buildings ADD language_mask int NOT NULL DEFAULT 0");
        sqlManager.Execute(@"ALTER TABLE gacha_items ADD language_mask int NOT NULL DEFAULT 0");
        sqlManager.Execute(@"ALTER TABLE badges ADD language_mask int NOT NULL DEFAULT 0");
        sqlManager.Execute(@"ALTER TABLE harapeko_series ADD language_mask int NOT NULL DEFAULT 0");
        sqlManager.Execute(@"ALTER TABLE invitation_events ADD language_mask int NOT NULL DEFAULT 0");
        sqlManager.Execute(@"ALTER TABLE notices ADD language_mask int NOT NULL DEFAULT 0");

        var updatedTables = new string[] {
            "missions", "buildings", "gacha_items", "badges", "harapeko_series", "invitation_events", "notices"
        };
        return updatedTables;
    }
    
    /// <summary>
    /// The new column is NOT NULL with DEFAULT 0, so every existing player row reads 0.
    /// </summary>
    [MigrationMethod("17", "18")]
    private static string[] MigrateFrom_17_To_18(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        sqlManager.Execute(@"ALTER TABLE players ADD received_review_reward int NOT NULL DEFAULT 0");
        return new string[] { "players" };
    }

    /// <summary>
    /// Existing other_status rows read 0 in the new column.
    /// </summary>
    [MigrationMethod("18", "19")]
    private static string[] MigrateFrom_18_To_19(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        sqlManager.Execute(@"ALTER TABLE other_status ADD last_gacha_series_building_id int DEFAULT 0 NOT NULL");
        return new string[]{"other_status"};
    }

    [MigrationMethod("19", "20")]
    private static string[] MigrateFrom_19_To_20(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        sqlManager.Execute(@"ALTER TABLE system_settings ADD marble_of_invited int DEFAULT 0 NOT NULL");
        return new string[]{"system_settings"};
    }

    /// <summary>
    /// The new table records a player and an invitation event per row; it is returned for
    /// ResetLastDigest.
    /// </summary>
    [MigrationMethod("20", "21")]
    private static string[] MigrateFrom_20_To_21(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        // プレイヤー毎の総招待数の報酬受け取りを記録するテーブル
        sqlManager.Execute(@"
CREATE TABLE player_total_sent_invitation_received_rewards
(
    id int NOT NULL,
    player_id int NOT NULL,
    invitation_event_id int NOT NULL,
    modified datetime NOT NULL,
    created datetime NOT NULL,
    PRIMARY KEY (id)
)");

        return new string[]{"player_total_sent_invitation_received_rewards"};
    }

    /// <summary>
    /// Both new mission columns are nullable and have no default, so existing missions read NULL.
    /// </summary>
    [MigrationMethod("21", "22")]
    private static string[] MigrateFrom_21_To_22(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        sqlManager.Execute(@"ALTER TABLE missions ADD goal_scene_id tinyint");

        sqlManager.Execute(@"ALTER TABLE missions ADD goal_message text");
        
        return new string[]{"missions"};
    }

    /// <summary>
    /// Drops items, with all its rows, and recreates it. item_kind is now part of the definition,
    /// and presentable takes the place of sellable_and_presentable.
    /// </summary>
    [MigrationMethod("22", "23")]
    private static string[] MigrateFrom_22_To_23(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        sqlManager.Execute("DROP TABLE items");
        sqlManager.Execute(@"
CREATE TABLE items
(
    id int NOT NULL ,
    name varchar(45) NOT NULL,
    item_kind int DEFAULT 1 NOT NULL ,
    status int DEFAULT 1 NOT NULL ,
    image_sprite_id int NOT NULL,
    craftable int DEFAULT 0 NOT NULL ,
    craft_building_id int,
    craft_material_id1 int ,
    craft_material_id2 int ,
    craft_material_id3 int ,
    craft_material_quantity1 int,
    craft_material_quantity2 int,
    craft_material_quantity3 int,
    description varchar(255) NOT NULL,
    selling_price int,
    presentable int,
    wait_time int,
    field_item_appeared_weight int DEFAULT null,
    field_item_scene_id int DEFAULT null,
    field_item_assetbundle_1_id int DEFAULT null,
    field_item_assetbundle_2_id int DEFAULT null,
    field_item_assetbundle_3_id int DEFAULT null,
    field_item_id int DEFAULT null,
    marble_rate float,
    deleted int DEFAULT 0 NOT NULL ,
    created datetime NOT NULL,
    modified datetime NOT NULL,
    PRIMARY KEY (id)
)");
        return new string[]{"items"};
    }

    /// <summary>
    /// Drops and recreates items again, this time with sellable_and_presentable DEFAULT 1 instead
    /// of presentable. Neither this step nor the one before carries rows over.
    /// </summary>
    [MigrationMethod("23", "24")]
    private static string[] MigrateFrom_23_To_24(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        sqlManager.Execute("DROP TABLE items");
        sqlManager.Execute(@"
CREATE TABLE items
(
    id int NOT NULL ,
    name varchar(45) NOT NULL,
    item_kind int DEFAULT 1 NOT NULL ,
    status int DEFAULT 1 NOT NULL ,
    image_sprite_id int NOT NULL,
    craftable int DEFAULT 0 NOT NULL ,
    craft_building_id int,
    craft_material_id1 int ,
    craft_material_id2 int ,
    craft_material_id3 int ,
    craft_material_quantity1 int,
    craft_material_quantity2 int,
    craft_material_quantity3 int,
    description varchar(255) NOT NULL,
    selling_price int,
    sellable_and_presentable int DEFAULT 1,
    wait_time int,
    field_item_appeared_weight int DEFAULT null,
    field_item_scene_id int DEFAULT null,
    field_item_assetbundle_1_id int DEFAULT null,
    field_item_assetbundle_2_id int DEFAULT null,
    field_item_assetbundle_3_id int DEFAULT null,
    field_item_id int DEFAULT null,
    marble_rate float,
    deleted int DEFAULT 0 NOT NULL ,
    created datetime NOT NULL,
    modified datetime NOT NULL,
    PRIMARY KEY (id)
)");
        return new string[]{"items"};
    }

    /// <summary>
    /// Existing items read 0 in language_mask from the default.
    /// </summary>
    [MigrationMethod("24", "25")]
    private static string[] MigrateFrom_24_To_25(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        sqlManager.Execute(@"ALTER TABLE items ADD language_mask int NOT NULL DEFAULT 0");
        return new string[]{ "items" };
    }

    [MigrationMethod("25", "26")]
    private static string[] MigrateFrom_25_To_26(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        sqlManager.Execute(@"ALTER TABLE player_can_pop_item ADD asset_bundle_type int");
        return new string[]{ "player_can_pop_item" };
    }

    /// <summary>
    /// The added columns have no declared type, which SQLite accepts; such columns have no type
    /// affinity and store values as given. The 52→53 step keeps them untyped when it recreates
    /// items.
    /// </summary>
    [MigrationMethod("26", "27")]
    private static string[] MigrateFrom_26_To_27(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        sqlManager.Execute(@"ALTER TABLE items ADD image_sprite_id2");
        sqlManager.Execute(@"ALTER TABLE items ADD image_sprite_id3");
        return new string[]{ "items" };
    }
    
    /// <summary>
    /// All five clothes columns and the settings column are NOT NULL with defaults, so existing
    /// rows get 0 or 1 as declared.
    /// </summary>
    [MigrationMethod("27", "28")]
    private static string[] MigrateFrom_27_To_28(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        sqlManager.Execute(@"ALTER TABLE clothes ADD price int DEFAULT 0 NOT NULL");
        sqlManager.Execute(@"ALTER TABLE clothes ADD sort_no int DEFAULT 0 NOT NULL");
        sqlManager.Execute(@"ALTER TABLE clothes ADD is_available_with_character_creation int DEFAULT 1 NOT NULL");
        sqlManager.Execute(@"ALTER TABLE clothes ADD is_available_with_random_cloth_change int DEFAULT 1 NOT NULL");
        sqlManager.Execute(@"ALTER TABLE clothes ADD is_available_with_normal_cloth_change int DEFAULT 1 NOT NULL");
        
        sqlManager.Execute(@"ALTER TABLE system_settings ADD price_of_random_cloth_change int DEFAULT 0 NOT NULL");
        return new string[]{"clothes", "system_settings" };
    }

    /// <summary>
    /// Both new tables carry required created and modified columns. The 73→74 step later drops
    /// line_ads_rewards.
    /// </summary>
    [MigrationMethod("28", "29")]
    private static string[] MigrateFrom_28_To_29(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        sqlManager.Execute(@"
CREATE TABLE line_ads_action_events
(
    id INT NOT NULL,
    action_name VARCHAR(255) NOT NULL,
    required_player_level INT NULL DEFAULT NULL,
    required_mission_id  INT NULL DEFAULT NULL,
    modified datetime NOT NULL,
    created datetime NOT NULL,
    PRIMARY KEY (id)
)");
        
        sqlManager.Execute(@"
CREATE TABLE line_ads_rewards
(
    id INT NOT NULL,
    reward_type INT NOT NULL,
    item_id INT NULL DEFAULT NULL,
    force_quantity INT NULL DEFAULT NULL,
    message_box_title VARCHAR(255) NOT NULL,
    message_box_message VARCHAR(255) NOT NULL,
    modified datetime NOT NULL,
    created datetime NOT NULL,
    PRIMARY KEY (id)
)");
        
        return new string[]{"line_ads_action_events", "line_ads_rewards"};
    }

    /// <summary>
    /// Only jheon_settings is returned; player_jheons is created here but not passed to
    /// ResetLastDigest.
    /// </summary>
    [MigrationMethod("29", "30")]
    private static string[] MigrateFrom_29_To_30(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        sqlManager.Execute(@"
CREATE TABLE jheon_settings
(
  id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
  appearance_probability REAL NOT NULL,
  win_items_probability REAL NOT NULL,
  mission_requirements_weight REAL NOT NULL,
  mission_building_requirements_weight REAL NOT NULL,
  level_up_building_requirements_weight REAL NOT NULL,
  won_hearts_quantity INT NOT NULL,
  required_seconds_to_help INT NOT NULL
)
");

        sqlManager.Execute(@"
CREATE TABLE player_jheons
(
  id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
  status INT NOT NULL,
  won_type INT NOT NULL,
  won_item_id INT NOT NULL,
  won_quantity INT NOT NULL,
  help_completed_at INT NOT NULL
)
");

        return new string[]{"jheon_settings"};
    }

    /// <summary>
    /// Creates the slot machine master tables, all with id as INTEGER PRIMARY KEY AUTOINCREMENT,
    /// and returns all seven names. The 88→89 step later recreates two of them.
    /// </summary>
    [MigrationMethod("30", "31")]
    private static string[] MigrateFrom_30_To_31(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        sqlManager.Execute(@"
CREATE TABLE slot_machine_symbols
(
  id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
  sprite_id INT NOT NULL,
  name TEXT NOT NULL,
  prize_type INT NOT NULL,
  prize_item_id INT,
  prize_quantity INT NOT NULL,
  prize_rank INT NOT NULL
)" );

        sqlManager.Execute(@"
CREATE TABLE slot_machine_layout_groups
(
  id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
  name TEXT NOT NULL
)" );

        sqlManager.Execute(@"
CREATE TABLE slot_machine_layout_group_maps
(
  id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
  slot_machine_layout_group_id INT NOT NULL,
  reel1_symbol INT,
  reel2_symbol INT,
  reel3_symbol INT,
  reel4_symbol INT,
  reel5_symbol INT,
  reel6_symbol INT,
  reel7_symbol INT,
  reel8_symbol INT,
  reel9_symbol INT
)" );

        sqlManager.Execute(@"
CREATE TABLE slot_machine_lots
(
  id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
  slot_machine_layout_group_id INT NOT NULL,
  slot_machine_symbol_id1 INT,
  slot_machine_symbol_id2 INT,
  slot_machine_symbol_id3 INT,
  weight REAL NOT NULL,
  slot_machine_richi_effect_id INT
)" );

        sqlManager.Execute(@"
CREATE TABLE slot_machine_omen_effects
(
  id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
  name TEXT NOT NULL,
  asset_bundle_id INT,
  animation_name TEXT,
  timing REAL NOT NULL DEFAULT 0,
  rarity_rank1_weight REAL NOT NULL,
  rarity_rank2_weight REAL NOT NULL,
  rarity_rank3_weight REAL NOT NULL,
  rarity_rank4_weight REAL NOT NULL,
  rarity_rank5_weight REAL NOT NULL,
  rarity_rank6_weight REAL NOT NULL
)" );

        sqlManager.Execute(@"
CREATE TABLE slot_machine_settings
(
  id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
  rarity_rank1_threshold REAL NOT NULL,
  rarity_rank2_threshold REAL NOT NULL,
  rarity_rank3_threshold REAL NOT NULL,
  rarity_rank4_threshold REAL NOT NULL,
  rarity_rank5_threshold REAL NOT NULL
)");

        sqlManager.Execute(@"
CREATE TABLE slot_machine_richi_effects
(
  id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
  name TEXT NOT NULL,
  asset_bundle_id INT NOT NULL,
  animation_name TEXT NOT NULL
)" );

        return new string[]{
            "slot_machine_symbols",
            "slot_machine_layout_groups",
            "slot_machine_layout_group_maps",
            "slot_machine_lots",
            "slot_machine_omen_effects",
            "slot_machine_settings",
            "slot_machine_richi_effects"
        };
    }

    /// <summary>
    /// Existing clothes read price_type 1 from the default.
    /// </summary>
    [MigrationMethod("31", "32")]
    private static string[] MigrateFrom_31_To_32(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        // 服の価格定義
        sqlManager.Execute(@"ALTER TABLE clothes ADD price_type int DEFAULT 1 NOT NULL");
        return new string[]{ "clothes"};
    }

    /// <summary>
    /// Copies player_activities_history into player_activity_histories with SELECT *, which matches
    /// columns by position. Both tables list id, activity_id, count and created in that order.
    /// Returns null even though rows moved, so no digest is reset.
    /// </summary>
    [MigrationMethod("32", "33")]
    private static string[] MigrateFrom_32_To_33(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        sqlManager.Execute(@"
CREATE TABLE player_activity_histories
(
    id int NOT NULL,
    activity_id int NOT NULL,
    count int,
    created datetime NOT NULL,
    PRIMARY KEY (id)
) ");

        //------------------
        // データコンバート
        //------------------
        // アクティビティの履歴を移行
        sqlManager.Execute(@"INSERT into player_activity_histories SELECT * FROM player_activities_history");
        // The DROP comes after the copy, since the copy reads from this table.
        sqlManager.Execute("DROP TABLE player_activities_history");

        return null;
    }
    
    /// <summary>
    /// One settings row set; the id is assigned by AUTOINCREMENT when an insert omits it.
    /// </summary>
    [MigrationMethod("33", "34")]
    private static string[] MigrateFrom_33_To_34(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        sqlManager.Execute(@"
CREATE TABLE sweets_catch_settings
(
    id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    sweet_item_id INT NOT NULL,
    sweet_item_appearance_probability REAL NOT NULL,
    heart_multipler INT NOT NULL,
    min_shooting_interval REAL NOT NULL
)");

        return new string[] { "sweets_catch_settings" };
    }

    /// <summary>
    /// Unlike the other language_mask columns, which default to 0, this one defaults to -1 for
    /// existing clothes rows.
    /// </summary>
    [MigrationMethod("34", "35")]
    private static string[] MigrateFrom_34_To_35(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        sqlManager.Execute(@"ALTER TABLE clothes ADD language_mask int NOT NULL DEFAULT -1");
        return new string[]{ "clothes"};
    }

    /// <summary>
    /// Creates the obake tables; obakes refers to obake_sets through obake_set_id, and both names
    /// are returned.
    /// </summary>
    [MigrationMethod("35", "36")]
    private static string[] MigrateFrom_35_To_36(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        // バケ表示に使用する情報
        sqlManager.Execute(@"
CREATE TABLE obakes
(
    id int NOT NULL,
    obake_set_id int NOT NULL,
    asset_bundle_id int NOT NULL,
    resource_name varchar(255) NOT NULL,
    is_tappable int NOT NULL,
    item_id int NOT NULL,
    move_speed float NOT NULL,
    appeared_weight int NOT NULL DEFAULT 1,
    is_gradually_feed_out_to_transparent int NOT NULL DEFAULT 0,
    created datetime,
    modified datetime,
    PRIMARY KEY (id)
)");

        // バケ表示条件
        sqlManager.Execute(@"
CREATE TABLE obake_sets
(
    id int NOT NULL,
    language_mask int NOT NULL DEFAULT 1,
    scene_id int NOT NULL,
    max_number_of_appearing int NOT NULL DEFAULT 1,
    show_start_datetime datetime NOT NULL,
    show_end_datetime datetime NOT NULL,
    created datetime,
    modified datetime,
    PRIMARY KEY (id)
)");

        return new string[]{ "obakes", "obake_sets" };
    }


    /// <summary>
    /// from_datetime and to_datetime are declared INT, so the range is stored as integer times.
    /// </summary>
    [MigrationMethod("36", "37")]
    private static string[] MigrateFrom_36_To_37(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        sqlManager.Execute(@"
CREATE TABLE resource_schedules
(
    id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    label TEXT NOT NULL,
    asset_bundle_id INT NOT NULL,
    from_datetime INT NOT NULL,
    to_datetime INT NOT NULL
)
");
        return new string[]{ "resource_schedules" };
    }


    /// <summary>
    /// Drops system_settings and creates balance_settings and environment_settings empty. No values
    /// are copied across, and both new names are returned for ResetLastDigest.
    /// </summary>
    [MigrationMethod("37", "38")]
    private static string[] MigrateFrom_37_To_38(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        // 既存のsystem_settingsを削る
        sqlManager.Execute("DROP TABLE system_settings");

        // 既存のsystem_settingsから、データベースに残しておくものを残す形で以下のビヘイビアテーブルを作る
        sqlManager.Execute(@"
CREATE TABLE balance_settings
(
  id int NOT NULL ,
  number_of_passengers_on_bus int NOT NULL,
  time_shotened_by_a_marble int NOT NULL,
  time_span_bee_appeared int NOT NULL,
  time_span_salome_appeared int NOT NULL,
  time_span_passenger_appeared int NOT NULL,
  time_span_construction_worker_appeared int NOT NULL,
  salome_appearance_probability_percentage int NOT NULL,
  construction_worker_appearance_probability_percentage int NOT NULL,
  minimum_seconds_span_starting_panel_showed float NOT NULL,
  gacha_win_weight_of_items int NOT NULL,
  gacha_win_weight_of_coins int NOT NULL,
  gacha_win_weight_of_marbles int NOT NULL,
  gacha_win_weight_of_rabbit_coins int NOT NULL,
  heart_gained_by_helping_friend int NOT NULL,
  heart_gained_by_helping_npc_friend int NOT NULL,
  heart_gained_by_friend_helped_me int NOT NULL,
  required_heart_for_gacha int NOT NULL,
  background_sales_coefficient_resident_one_trip_time float NOT NULL,
  background_sales_coefficient_resident_experience float NOT NULL,
  rank_star1 int NOT NULL,
  rank_star2 int NOT NULL,
  rank_star3 int NOT NULL,
  rank_star4 int NOT NULL,
  rank_star5 int NOT NULL,
  rank_star6 int NOT NULL,
  rank_star7 int NOT NULL,
  rank_star8 int NOT NULL,
  rank_star9 int NOT NULL,
  rank_star10 int NOT NULL,
  heart_of_invited int NOT NULL,
  marble_of_invited int NOT NULL,
  price_of_random_cloth_change int DEFAULT 0 NOT NULL,
  display_notice_count int DEFAULT 3 NOT NULL,
  enable_review_popup int NOT NULL ,
  number_of_heart_in_return_present int NOT NULL,
  number_of_heart_in_return_request int NOT NULL,
  created datetime,
  modified datetime
)
");

        sqlManager.Execute(@"
CREATE TABLE environment_settings
(
    id int NOT NULL ,
    asset_bundle_server_url varchar(255) NOT NULL ,
    initial_resource_name varchar(255) NOT NULL,
    created datetime not null,
    modified datetime not null
)
");

        return new string[]{ "balance_settings","environment_settings"};
    }
    
    /// <summary>
    /// The table is returned so ResetLastDigest sees it.
    /// </summary>
    [MigrationMethod("38", "39")]
    private static string[] MigrateFrom_38_To_39(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        sqlManager.Execute(@"
CREATE TABLE honeybee_settings
(
    id INT NOT NULL,
    item_id INT NOT NULL,
    modified datetime NOT NULL,
    created datetime NOT NULL,
    PRIMARY KEY (id)
)
");
        return new string[]{"honeybee_settings"};
    }

    /// <summary>
    /// Existing balance_settings rows read 0 in the new column.
    /// </summary>
    [MigrationMethod("39", "40")]
    private static string[] MigrateFrom_39_To_40(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        sqlManager.Execute("ALTER TABLE balance_settings ADD sellable_in_warehouse int DEFAULT 0 NOT NULL");
        return new string[]{"balance_settings"};
    }
    
    /// <summary>
    /// Existing balance_settings rows get an empty help_message from the default.
    /// </summary>
    [MigrationMethod("40", "41")]
    private static string[] MigrateFrom_40_To_41(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        sqlManager.Execute(@"ALTER TABLE balance_settings ADD help_message varchar(255) NOT NULL DEFAULT ''");
        return new string[]{"balance_settings"};
    }
    /// <summary>
    /// Adds continuation columns to both the player and the master mission table.
    /// continued_datetime defaults to NULL, while the counters are NOT NULL and default to 0.
    /// </summary>
    [MigrationMethod("41", "42")]
    private static string[] MigrateFrom_41_To_42(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        // ミッション継続データ追加
        sqlManager.Execute("ALTER TABLE player_missions ADD continued_datetime datetime DEFAULT NULL");
        sqlManager.Execute("ALTER TABLE player_missions ADD continued_count int DEFAULT 0 NOT NULL");
        sqlManager.Execute("ALTER TABLE player_missions ADD continue_extended_seconds int DEFAULT 0 NOT NULL");
        // ミッションマスタデータ追加
        sqlManager.Execute("ALTER TABLE missions ADD continuable_count int DEFAULT 0 NOT NULL");
        sqlManager.Execute("ALTER TABLE missions ADD continue_marble int DEFAULT 0 NOT NULL");
        sqlManager.Execute("ALTER TABLE missions ADD continue_extend_seconds int DEFAULT 0 NOT NULL");
        return new string[]{"player_missions", "missions"};
    }

    /// <summary>
    /// Rebuilds player_can_pop_item by copying it: the backup table has the same columns but no
    /// PRIMARY KEY; the old table is then dropped and the copy renamed. SQLite's ALTER TABLE cannot
    /// remove a constraint, so a copy is used instead.
    /// </summary>
    [MigrationMethod("42", "43")]
    private static string[] MigrateFrom_42_To_43(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        sqlManager.Execute(@"
CREATE TABLE IF NOT EXISTS player_can_pop_item_backup
(
    id int NOT NULL,
    item_id int NOT NULL,
    section_num int NOT NULL,
    scene_id int NOT NULL,
    gather_time datetime,
    status int NOT NULL,
    can_tap_num int NOT NULL,
    created datetime,
    modified datetime
)");
        // Both column lists name every column, so values match by name rather than by position.
        sqlManager.Execute(@"
INSERT INTO player_can_pop_item_backup (id, item_id, section_num, scene_id, gather_time, status, can_tap_num, created, modified) SELECT id, item_id, section_num, scene_id, gather_time, status, can_tap_num, created, modified FROM player_can_pop_item;
)");
        sqlManager.Execute("DROP TABLE player_can_pop_item");
        // The rename has to follow the DROP, because the name player_can_pop_item stays taken
        // until the old table is gone.
        sqlManager.Execute("ALTER TABLE player_can_pop_item_backup RENAME TO player_can_pop_item");
        
        return new string[]{"player_can_pop_item"};
    }
    
    /// <summary>
    /// Moves initial_resource_name from environment_settings to balance_settings. balance_settings
    /// gains the column with an empty default; environment_settings is dropped and recreated
    /// without it, losing its rows.
    /// </summary>
    [MigrationMethod("43", "44")]
    private static string[] MigrateFrom_43_To_44(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        sqlManager.Execute("ALTER TABLE balance_settings ADD initial_resource_name varchar(255) NOT NULL DEFAULT ''");
        
        sqlManager.Execute("DROP TABLE environment_settings");
        sqlManager.Execute(@"
CREATE TABLE environment_settings
(
    id int NOT NULL ,
    asset_bundle_server_url varchar(255) NOT NULL ,
    created datetime not null,
    modified datetime not null
)
");
        
        return new string[]{"balance_settings", "environment_settings"};
    }
    
    /// <summary>
    /// Existing prerequisites read and_or_type 1 from the default.
    /// </summary>
    [MigrationMethod("44", "45")]
    private static string[] MigrateFrom_44_To_45(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        sqlManager.Execute(@"ALTER TABLE mission_prerequisites ADD and_or_type int NOT NULL DEFAULT 1");
        return new string[]{"mission_prerequisites"};
    }   
 
    /// <summary>
    /// Existing invitation events read used_in_combo 0 from the default.
    /// </summary>
    [MigrationMethod("45", "46")]
    private static string[] MigrateFrom_45_To_46(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        sqlManager.Execute(@"ALTER TABLE invitation_events ADD used_in_combo int NOT NULL DEFAULT 0");
        return new string[]{"invitation_events"};
    }

    /// <summary>
    /// completed_datetime has no default, so existing player missions read NULL. Both new mission
    /// columns default to 0.
    /// </summary>
    [MigrationMethod("46", "47")]
    private static string[] MigrateFrom_46_To_47(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        // ミッション完了記録
        sqlManager.Execute(@"ALTER TABLE player_missions ADD completed_datetime INT");

        // 共通引き継ぎミッションタイプ
        sqlManager.Execute(@"ALTER TABLE missions ADD group_type INT NOT NULL DEFAULT 0");

        // ルート選択型ミッションタイプ
        sqlManager.Execute(@"ALTER TABLE missions ADD route_type INT NOT NULL DEFAULT 0");

        return new string[]{"player_missions", "missions"};
    }
    
    
    /// <summary>
    /// Drops the three player_data_* definition tables created in the 8→9 step. The status table
    /// from that step remains, and null is returned.
    /// </summary>
    [MigrationMethod("47", "48")]
    private static string[] MigrateFrom_47_To_48(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        // プレイヤーデータ補正マスタ、ゲームクライアントから削除
        sqlManager.Execute(@"DROP TABLE player_data_fixes");
        sqlManager.Execute(@"DROP TABLE player_data_fix_queries");
        sqlManager.Execute(@"DROP TABLE player_data_fix_filter_queries");
        return null;
    }   
    
    /// <summary>
    /// The new table has no primary key in its definition; each row ties one building to a required
    /// type and value.
    /// </summary>
    [MigrationMethod("48", "49")]
    private static string[] MigrateFrom_48_To_49(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        // 商店街の商品のおすすめ条件
        sqlManager.Execute(@"
CREATE TABLE building_shop_orders
(
    id int NOT NULL ,
    building_id int NOT NULL ,
    is_not int NOT NULL ,
    required_type int NOT NULL ,
    required_value int NOT NULL ,
    created datetime not null,
    modified datetime not null
)
");
        return new string[]{"building_shop_orders"};
    }

    /// <summary>
    /// Same column layout as building_shop_orders, keyed by notice_id instead of building_id.
    /// </summary>
    [MigrationMethod("49", "50")]
    private static string[] MigrateFrom_49_To_50(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        // おしらせのフィルタ条件
        sqlManager.Execute(@"
CREATE TABLE notice_requires
(
    id int NOT NULL ,
    notice_id int NOT NULL ,
    is_not int NOT NULL ,
    required_type int NOT NULL ,
    required_value int NOT NULL ,
    created datetime not null,
    modified datetime not null
)");
        return new string[]{"notice_requires"};
    }

    /// <summary>
    /// Creates the mission library master tables and the player's owned groups. All five names are
    /// returned, including the player table.
    /// </summary>
    [MigrationMethod("50", "51")]
    private static string[] MigrateFrom_50_To_51(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        // ミッション図書館グループ
        sqlManager.Execute(@"
CREATE TABLE mission_library_groups
(
    id int NOT NULL,
    language_mask int NOT NULL DEFAULT 1,
    name varchar(255) NOT NULL,
    required_number_of_story_tickets int NOT NULL ,
    sort_no int NOT NULL ,
    created datetime not null,
    modified datetime not null
)
");
        // ミッション図書館
        sqlManager.Execute(@"
CREATE TABLE mission_libraries
(
    id int NOT NULL,
    mission_library_group_id int NOT NULL,
    mission_id int NOT NULL,
    beginning_background_sprite_id int NOT NULL ,
    congratulation_background_sprite_id int NOT NULL ,
    sort_no int NOT NULL ,
    created datetime not null,
    modified datetime not null
)
");
        // ミッション図書館開放条件
        sqlManager.Execute(@"
CREATE TABLE mission_library_requires
(
    id int NOT NULL,
    mission_library_group_id int NOT NULL,
    required_type int NOT NULL,
    required_value int NOT NULL ,
    created datetime not null,
    modified datetime not null
)
");

        // ミッション図書館設定
        sqlManager.Execute(@"
CREATE TABLE mission_library_settings
(
    id int NOT NULL,
    story_ticket_item_id int NOT NULL,
    library_building_id int NOT NULL ,
    created datetime not null,
    modified datetime not null
)
");
        // プレイヤーが所持しているミッション図書館グループ
        sqlManager.Execute(@"
CREATE TABLE player_mission_library_groups
(
  id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
  player_id INT NOT NULL,
  mission_library_group_id INT NOT NULL,
  publish_datetime datetime not null,
  disabled INT NOT NULL,
  created datetime not null,
  modified datetime not null
)
");

        return new string[]{
            "mission_library_groups",
            "mission_libraries",
            "mission_library_requires",
            "mission_library_settings",
            "player_mission_library_groups",
        };
    }
    
    /// <summary>
    /// Rebuilds player_can_pop_item again, now with id as INTEGER PRIMARY KEY AUTOINCREMENT. IF NOT
    /// EXISTS succeeds here because the 42→43 step renamed its backup table, leaving the name free.
    /// </summary>
    [MigrationMethod("51", "52")]
    private static string[] MigrateFrom_51_To_52(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        // プレイヤーのおさわりアイテム再度作成

        // この移行処理内でテーブルを再作成し、マイグレーション時にレコードをID昇順に並び変えて再挿入する。
        sqlManager.Execute(@"
CREATE TABLE IF NOT EXISTS player_can_pop_item_backup
(
    id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    item_id int NOT NULL,
    section_num int NOT NULL,
    scene_id int NOT NULL,
    gather_time datetime,
    status int NOT NULL,
    can_tap_num int NOT NULL,
    created datetime,
    modified datetime
)");

        // Rows are read in rowid order, and INSERT OR REPLACE settles id clashes by keeping the
        // later row. Example: rowid 1 and rowid 2 both with id 5 leave one row with id 5 holding
        // rowid 2's values; a NULL id gets the next id SQLite assigns.
        sqlManager.Execute(@"
INSERT OR REPLACE INTO player_can_pop_item_backup
    (id, item_id, section_num, scene_id, gather_time, status, can_tap_num, created, modified)
    SELECT id, item_id, section_num, scene_id, gather_time, status, can_tap_num, created, modified 
    FROM player_can_pop_item ORDER BY rowid;
)");
        sqlManager.Execute("DROP TABLE player_can_pop_item");
        // After the rename, the table keeps the name every other step uses, now with the new key.
        sqlManager.Execute("ALTER TABLE player_can_pop_item_backup RENAME TO player_can_pop_item");
        
        return new string[]{"player_can_pop_item"};
    }

    /// <summary>
    /// Moves craft data out of items. item_materials is created; items is dropped and recreated
    /// without the craft columns and with id as INTEGER PRIMARY KEY AUTOINCREMENT. No item rows are
    /// copied; items, item_materials and player_items are returned.
    /// </summary>
    [MigrationMethod("52", "53")]
    private static string[] MigrateFrom_52_To_53(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        // 素材マスタを新規テーブルに切り出し
        sqlManager.Execute(@"
CREATE TABLE item_materials
(
    id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    language_mask INT NOT NULL,
    item_id INT NOT NULL,
    craft_building_id INT NOT NULL,
    craft_material_id1 INT NOT NULL,
    craft_material_id2 INT,
    craft_material_id3 INT,
    craft_material_quantity1 INT NOT NULL,
    craft_material_quantity2 INT,
    craft_material_quantity3 INT,
    description TEXT NULL,
    base_required_seconds INT NOT NULL
)
");
        sqlManager.Execute("DROP TABLE items");
        // 基本情報からは素材関連の情報を除外
        sqlManager.Execute(@"
CREATE TABLE items
(
    id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    name varchar(45) NOT NULL,
    item_kind int DEFAULT 1 NOT NULL,
    status int DEFAULT 1 NOT NULL,
    image_sprite_id int NOT NULL,
    selling_price int,
    sellable_and_presentable int DEFAULT 1,
    wait_time int,
    field_item_appeared_weight int DEFAULT null,
    field_item_scene_id int DEFAULT null,
    field_item_assetbundle_1_id int DEFAULT null,
    field_item_assetbundle_2_id int DEFAULT null,
    field_item_assetbundle_3_id int DEFAULT null,
    field_item_id int DEFAULT null,
    marble_rate float,
    deleted int DEFAULT 0 NOT NULL ,
    created datetime NOT NULL,
    modified datetime NOT NULL,
    language_mask int NOT NULL DEFAULT 0,
    image_sprite_id2,
    image_sprite_id3
)");

        // 変更が困難であるため、旧スキーマをベースに変更
        // materialIDを格納してプレイヤーが保有する素材アイテムを表現
        sqlManager.Execute("ALTER TABLE player_items ADD COLUMN item_material_id INT NULL");
        // Both new player_items columns are nullable with no default, so existing rows start at
        // NULL.
        sqlManager.Execute("ALTER TABLE player_items ADD COLUMN generation_start_datetime INT NULL");
        // Existing rows get generation_start_datetime from their modified value instead of staying
        // NULL.
        sqlManager.Execute("UPDATE player_items SET generation_start_datetime = modified");
        
        return new string[]{"items", "item_materials", "player_items" };
    }
    
    /// <summary>
    /// Creates the login bonus tables. The three master tables are returned; player_login_bonuses
    /// is created but not listed.
    /// </summary>
    [MigrationMethod("53", "54")]
    private static string[] MigrateFrom_53_To_54(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        // ログインボーナスの設定
        sqlManager.Execute(@"
CREATE TABLE login_bonus_settings
(
    id INTEGER PRIMARY KEY NOT NULL,
    daily_login_border_time INT NOT NULL,
    required_mission_id INT
)
");
        // ログインボーナスの設定
        sqlManager.Execute(@"
CREATE TABLE login_bonus_series
(
    id INTEGER PRIMARY KEY NOT NULL,
    label TEXT NOT NULL,
    start_datetime INT NOT NULL,
    end_datetime INT NOT NULL,
    language_mask INT NOT NULL,
    created INT NOT NULL,
    modified INT NOT NULL
)
");
        // ログインボーナスの設定
        sqlManager.Execute(@"
CREATE TABLE login_bonuses
(
    id INTEGER PRIMARY KEY NOT NULL,
    login_bonus_series_id INT NOT NULL,
    day INT NOT NULL,
    reward_type INT NOT NULL,
    reward_target_id INT,
    reward_quantity INT NOT NULL,
    created INT NOT NULL,
    modified INT NOT NULL
)
");

        // プレイヤーのログインボーナス記録
        sqlManager.Execute(@"
CREATE TABLE player_login_bonuses
(
    id INTEGER PRIMARY KEY NOT NULL,
    login_bonus_id INT NOT NULL,
    status INT NOT NULL,
    logged_in_datetime INT NOT NULL,
    created INT NOT NULL
)
");

        return new string[]{
            "login_bonus_settings",
            "login_bonus_series",
            "login_bonuses",
        };
    }
    
    /// <summary>
    /// Creates gacha_tickets with an AUTOINCREMENT id and returns it.
    /// </summary>
    [MigrationMethod("54", "55")]
    private static string[] MigrateFrom_54_To_55(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        sqlManager.Execute(@"
CREATE TABLE gacha_tickets
(
    id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    item_id INT NOT NULL,
    sort_no INT NOT NULL
)
");
        return new string[]{
            "gacha_tickets",
        };
    }
    
    
    /// <summary>
    /// Creates player_confiscations and renames marble_action_transactions.
    /// </summary>
    [MigrationMethod("55", "56")]
    private static string[] MigrateFrom_55_To_56(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        sqlManager.Execute(@"
CREATE TABLE player_confiscations
(
    id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    confiscation_id INT NOT NULL,
    status INT NOT NULL
)
");
        
        // RENAME keeps every row of marble_action_transactions under the new name.
        sqlManager.Execute("ALTER TABLE marble_action_transactions RENAME TO player_marble_action_transactions");
        return new string[]{"player_marble_confiscations", "player_marble_action_transactions"};
    }
    
    [MigrationMethod("56", "57")]
    private static string[] MigrateFrom_56_To_57(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        // Existing balance_settings rows read enable_line_ads 0.
        sqlManager.Execute("ALTER TABLE balance_settings ADD enable_line_ads int DEFAULT 0 NOT NULL");
        return new string[]{"balance_settings"};
    }
    
    /// <summary>
    /// Both harapekos columns are NOT NULL with an empty-string default, which ALTER TABLE ADD
    /// needs for NOT NULL.
    /// </summary>
    [MigrationMethod("57", "58")]
    private static string[] MigrateFrom_57_To_58(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        sqlManager.Execute("ALTER TABLE harapekos ADD COLUMN name TEXT NOT NULL DEFAULT ''");
        sqlManager.Execute("ALTER TABLE harapekos ADD COLUMN appearance_message TEXT NOT NULL DEFAULT ''");
        return new string[]{"harapekos"};
    }
    
    /// <summary>
    /// Creates the vehicle and audio tables, all with AUTOINCREMENT ids, and returns all four
    /// names.
    /// </summary>
    [MigrationMethod("58", "59")]
    private static string[] MigrateFrom_58_To_59(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        sqlManager.Execute(@"
CREATE TABLE vehicle_stations
(
    id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    building_id INT NOT NULL,
    num_vehicles_per_call INT NOT NULL,
    icon_sprite_id INT NOT NULL,
    vehicle_name TEXT NOT NULL
)
");
        
        sqlManager.Execute(@"
CREATE TABLE vehicles
(
    id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    vehicle_station_id INT NOT NULL,
    asset_bundle_id INT NOT NULL,
    bgm_audio_clip_id INT NULL,
    min_payment INT NOT NULL,
    max_payment INT NOT NULL
)
");
        
        sqlManager.Execute(@"
CREATE TABLE vehicle_passengers
(
    id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    vehicle_id INT NOT NULL,
    cloth_id INT NOT NULL
)
");
        sqlManager.Execute(@"
CREATE TABLE audio_clips
(
    id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    name TEXT NOT NULL,
    path TEXT NOT NULL,
    version INT NOT NULL,
    extension NTEXT NOT NULL
)
");
        
        return new string[]{
            "vehicle_stations",
            "vehicles",
            "vehicle_passengers",
            "audio_clips"
        };
    }
    
    /// <summary>
    /// Overwrites initial_launch_datetime with created in every player row, whatever it held
    /// before. The new other_status counter starts at 0.
    /// </summary>
    [MigrationMethod("59", "60")]
    private static string[] MigrateFrom_59_To_60(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        sqlManager.Execute("UPDATE players SET initial_launch_datetime = created;");
        sqlManager.Execute("ALTER TABLE other_status ADD start_game_number int NOT NULL DEFAULT 0");
        return new string[]{"players", "other_status"};
    }
    
    /// <summary>
    /// Creates a master table of badge counts and a player table of read flags that refers to it by
    /// news_badge_count_id.
    /// </summary>
    [MigrationMethod("60", "61")]
    private static string[] MigrateFrom_60_To_61(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        sqlManager.Execute(@"
CREATE TABLE news_badge_counts
(
    id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    count INT NOT NULL,
    start_datetime DATETIME NOT NULL,
    end_datetime DATETIME NOT NULL
)
");
        sqlManager.Execute(@"
CREATE TABLE player_news_badge_counts
(
    id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    news_badge_count_id INT NOT NULL,
    is_read INT
)
");
        return new string[]{
            "news_badge_counts",
            "player_news_badge_counts"
        };
    }
    
    /// <summary>
    /// Adds notice times and messages to balance_settings, a tween type to obakes, and a first-view
    /// flag and sort score to the notice tables; all four tables are returned.
    /// </summary>
    [MigrationMethod("61", "62")]
    private static string[] MigrateFrom_61_To_62(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        // The time columns have NULL defaults, so existing rows read NULL until the settings are
        // refreshed.
        sqlManager.Execute("ALTER TABLE balance_settings ADD morning_notice_message string DEFAULT NULL");
        sqlManager.Execute("ALTER TABLE balance_settings ADD morning_notice_time int DEFAULT NULL");
        sqlManager.Execute("ALTER TABLE balance_settings ADD evening_notice_message string DEFAULT NULL");
        sqlManager.Execute("ALTER TABLE balance_settings ADD evening_notice_time int DEFAULT NULL");

        sqlManager.Execute("ALTER TABLE obakes ADD tween_direction_type INT NOT NULL DEFAULT 0");

        // Noticeでも個別にチェック状態を管理する用にシステムを拡張するため、
        // プレイヤーのチェック状態は一つのマスタで管理してるが、Noticeのみ個別に管理するように変更
        sqlManager.Execute("ALTER TABLE notices ADD force_first_view int NOT NULL DEFAULT 0");
        sqlManager.Execute("ALTER TABLE player_notices ADD sort_score int NOT NULL DEFAULT 0");
        
        return new string[]{ "balance_settings", "obakes", "notices", "player_notices" };
    }
    
    
    /// <summary>
    /// One column besides the AUTOINCREMENT id: each row records one purchased real_money_item_id.
    /// </summary>
    [MigrationMethod("62", "63")]
    private static string[] MigrateFrom_62_To_63(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        sqlManager.Execute(@"
CREATE TABLE player_purchased_real_money_items
(
    id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    real_money_item_id INT NOT NULL
)
");
        return new string[]{"player_purchased_real_money_items" };
    }
    
    /// <summary>
    /// Creates the pet feature's master and player tables, each with id as INTEGER PRIMARY KEY, and
    /// returns every table it creates.
    /// </summary>
    [MigrationMethod("63", "64")]
    private static string[] MigrateFrom_63_To_64(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        sqlManager.Execute(@"
CREATE TABLE pet_events
(
    id INTEGER PRIMARY KEY NOT NULL,
    language_mask int NOT NULL,
    is_valid int NOT NULL,
    free_egg_max_count int NOT NULL,
    max_egg_max_count int NOT NULL,
    egg_marble_price int NOT NULL,
    start_datetime datetime not null,
    end_datetime datetime not null,
    created datetime,
    modified datetime
)
");
        sqlManager.Execute(@"
CREATE TABLE pets
(
    id INTEGER PRIMARY KEY NOT NULL,
    language_mask int NOT NULL,
    name varchar(255) NOT NULL,
    pet_personality_id int NOT NULL,
    pet_state int NOT NULL,
    asset_bundle_id int NOT NULL,
    until_evolution_seconds int NOT NULL,
    created datetime,
    modified datetime
)
");

        sqlManager.Execute(@"
CREATE TABLE pet_egg_appearances
(
    id INTEGER PRIMARY KEY NOT NULL,
    pet_event_id int NOT NULL,
    pet_id int NOT NULL,
    appearance_weight int NOT NULL,
    created datetime,
    modified datetime
)
");

        sqlManager.Execute(@"
CREATE TABLE pet_evolutions
(
    id INTEGER PRIMARY KEY NOT NULL,
    pet_parameter_pattern_id int NOT NULL,
    before_pet_id int NOT NULL,
    after_pet_id int NOT NULL,
    created datetime,
    modified datetime
)
");

        sqlManager.Execute(@"
CREATE TABLE pet_parameter_patterns
(
    id INTEGER PRIMARY KEY NOT NULL,
    parameter_level1 int NOT NULL,
    parameter_level2 int NOT NULL,
    parameter_level3 int NOT NULL,
    parameter_level4 int NOT NULL,
    created datetime,
    modified datetime
)
");

        sqlManager.Execute(@"
CREATE TABLE pet_personalities
(
    id INTEGER PRIMARY KEY NOT NULL,
    name varchar(255) NOT NULL,
    created datetime,
    modified datetime
)
");

        sqlManager.Execute(@"
CREATE TABLE pet_parameters
(
    id INTEGER PRIMARY KEY NOT NULL,
    name varchar(255) NOT NULL,
    created datetime,
    modified datetime
)
");

        sqlManager.Execute(@"
CREATE TABLE pet_parameter_levels
(
    id INTEGER PRIMARY KEY NOT NULL,
    pet_state int NOT NULL,
    pet_parameter_id int NOT NULL,
    level int NOT NULL,
    experience_value int NOT NULL,
    created datetime,
    modified datetime
)
");

        sqlManager.Execute(@"
CREATE TABLE pet_meals
(
    id INTEGER PRIMARY KEY NOT NULL,
    target_type int NOT NULL,
    item_id int NOT NULL,
    item_quantity int NOT NULL,
    rarity_type int NOT NULL,
    pet_parameter_id int,
    parameter_rise_value int,
    pet_diary_parameter_id int,
    pet_diary_parameter_rise_value int,
    marble_quantity int NOT NULL,
    created datetime,
    modified datetime
)
");


        sqlManager.Execute(@"
CREATE TABLE pet_actions
(
    id INTEGER PRIMARY KEY NOT NULL,
    name varchar(255) NOT NULL,
    pet_parameter_id int,
    parameter_rise_value int,
    created datetime,
    modified datetime
)
");

        sqlManager.Execute(@"
CREATE TABLE pet_other_actions
(
    id INTEGER PRIMARY KEY NOT NULL,
    name varchar(255) NOT NULL,
    pet_diary_parameter_id int,
    parameter_rise_value int,
    created datetime,
    modified datetime
)
");


        sqlManager.Execute(@"
CREATE TABLE ng_words
(
    id INTEGER PRIMARY KEY NOT NULL,
    ng_word varchar(255) NOT NULL,
    created datetime,
    modified datetime
)
");

        sqlManager.Execute(@"
CREATE TABLE pet_diary_messages
(
    id INTEGER PRIMARY KEY NOT NULL,
    pet_diary_parameter_level_id int NOT NULL,
    base_message varchar(255) NOT NULL,
    created datetime,
    modified datetime
)
");


        sqlManager.Execute(@"
CREATE TABLE pet_personality_words
(
    id INTEGER PRIMARY KEY NOT NULL,
    pet_personality_id int NOT NULL,
    variable_no int NOT NULL,
    words varchar(255),
    created datetime,
    modified datetime
)
");



        // Stores four experience values and four parameter levels per pet, matching the four
        // parameter_level columns of pet_parameter_patterns above.
        sqlManager.Execute(@"
CREATE TABLE player_pets
(
    id INTEGER PRIMARY KEY NOT NULL,
    name varchar(255) NOT NULL,
    experience_value1 int NOT NULL,
    experience_value2 int NOT NULL,
    experience_value3 int NOT NULL,
    experience_value4 int NOT NULL,
    parameter_level1 int NOT NULL,
    parameter_level2 int NOT NULL,
    parameter_level3 int NOT NULL,
    parameter_level4 int NOT NULL,
    pet_event_id int NULL,
    egg_id int,
    larva_id int,
    pet_id int,
    last_rise_action_datetime datetime,
    status int NOT NULL,
    created datetime,
    modified datetime
)
");
        // 訪問してきたペットテーブル
        sqlManager.Execute(@"
CREATE TABLE player_pet_visits
(
    id INTEGER PRIMARY KEY NOT NULL,
    player_id int NOT NULL,
    player_pet_id int NOT NULL,
    pet_id int NOT NULL,
    pet_name varchar(255) NOT NULL,
    visit_destination_player_id int NOT NULL,
    start_datetime datetime NOT NULL,
    end_datetime datetime NOT NULL,
    lost_destination_player_id int NULL,
    lost_end_datetime datetime,
    status int NOT NULL,
    is_read int NULL DEFAULT NULL,
    created datetime,
    modified datetime
)
");
        sqlManager.Execute(@"
CREATE TABLE player_pet_diaries
(
    id INTEGER PRIMARY KEY NOT NULL,
    player_id int NOT NULL,
    player_pet_id int NOT NULL,
    pet_diary_message_id1 int NOT NULL,
    pet_diary_message_id2 int,
    pet_diary_message_id3 int
)
");
        sqlManager.Execute(@"
CREATE TABLE pet_brought_items
(
    id INTEGER PRIMARY KEY NOT NULL,
    weight int NOT NULL,
    reward_type int NOT NULL,
    reward_target_id int NULL DEFAULT NULL,
    reward_quantity int NOT NULL,
    created datetime,
    modified datetime
)
");
        sqlManager.Execute(@"
CREATE TABLE pet_settings
(
    id INTEGER PRIMARY KEY NOT NULL,
    diary_language_mask int NOT NULL,
    action_api_call_interval int NOT NULL,
    rise_action_wait_seconds int NOT NULL,
    brought_probability float NOT NULL,
    rest_seconds int NOT NULL,
    marble_shorten_rest_seconds int NOT NULL,
    marble_shorten_evolution_seconds int NOT NULL,
    marble_shorten_rise_action_seconds int NOT NULL,
    hotel_building_id int NOT NULL,
    pet_house_building_id int NOT NULL,
    created datetime,
    modified datetime
)
");
        sqlManager.Execute(@"
CREATE TABLE player_pet_other_actions
(
    id INTEGER PRIMARY KEY NOT NULL,
    player_pet_visit_id int NOT NULL,
    count int NOT NULL,
    created datetime,
    modified datetime
)
");
        

            return new string[]{
  "pet_events",
			"pets",
            "pet_egg_appearances",
            "pet_evolutions",
            "pet_parameter_patterns",
            "pet_personalities",
            "pet_parameters",
            "pet_parameter_levels",
            "pet_meals",
            "pet_actions",
            "pet_other_actions",
            "ng_words",
            "player_pets",
            "pet_diary_messages",
            "pet_personality_words",
            "player_pet_visits",
            "player_pet_diaries",
            "pet_brought_items",
            "pet_settings",
            "player_pet_other_actions"
        };
    }
    
    /// <summary>
    /// Existing players read NULL in the new column.
    /// </summary>
    [MigrationMethod("64", "65")]
    private static string[] MigrateFrom_64_To_65(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        sqlManager.Execute("ALTER TABLE players ADD last_pet_returned_datetime datetime NULL DEFAULT NULL");
        return new string[]{ "players" };
    }
    
    
    /// <summary>
    /// Links a pet diary entry to a brought item with a status per pair.
    /// </summary>
    [MigrationMethod("65", "66")]
    private static string[] MigrateFrom_65_To_66(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        sqlManager.Execute(@"
CREATE TABLE player_pet_brought_statuses
(
    id INTEGER PRIMARY KEY NOT NULL,
    player_pet_diary_id int NOT NULL,
    pet_brought_item_id int NOT NULL,
    status int NOT NULL
)
");
        return new string[]{"player_pet_brought_statuses" };
    }
    
    
    /// <summary>
    /// Existing goals read NULL in number_of_marble_for_achieve.
    /// </summary>
    [MigrationMethod("66", "67")]
    private static string[] MigrateFrom_66_To_67(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        sqlManager.Execute("ALTER TABLE mission_goals ADD number_of_marble_for_achieve int NULL DEFAULT NULL");
        return new string[]{ "mission_goals"};
    }
    
    /// <summary>
    /// Existing diary rows read friend_player_id 0 from the default.
    /// </summary>
    [MigrationMethod("67", "68")]
    private static string[] MigrateFrom_67_To_68(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        sqlManager.Execute("ALTER TABLE player_pet_diaries ADD friend_player_id INT NOT NULL DEFAULT 0");
        return new string[]{ "player_pet_diaries"};
    }
    
    /// <summary>
    /// Drops ng_words and returns null, so no digest is reset for it.
    /// </summary>
    [MigrationMethod("68", "69")]
    private static string[] MigrateFrom_68_To_69(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        sqlManager.Execute("DROP TABLE ng_words");
        return null;
    }
    
    /// <summary>
    /// Drops player_pet_visits with its rows and recreates it, replacing is_read with read_status,
    /// which defaults to 0.
    /// </summary>
    [MigrationMethod("69", "70")]
    private static string[] MigrateFrom_69_To_70(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        sqlManager.Execute("DROP TABLE player_pet_visits");
        sqlManager.Execute(@"
CREATE TABLE player_pet_visits
(
    id INTEGER PRIMARY KEY NOT NULL,
    player_id int NOT NULL,
    player_pet_id int NOT NULL,
    pet_id int NOT NULL,
    pet_name varchar(255) NOT NULL,
    visit_destination_player_id int NOT NULL,
    start_datetime datetime NOT NULL,
    end_datetime datetime NOT NULL,
    lost_destination_player_id int NULL,
    lost_end_datetime datetime,
    status int NOT NULL,
    read_status int DEFAULT 0,
    created datetime,
    modified datetime
)
");
        return new string[]{ "player_pet_visits"};
    }
    
    /// <summary>
    /// Recreates pet_meals without the parameter columns; the new pet_meal_parameters table holds
    /// them as rows keyed by pet_meal_id. Meal rows are not copied.
    /// </summary>
    [MigrationMethod("70", "71")]
    private static string[] MigrateFrom_70_To_71(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        sqlManager.Execute("DROP TABLE pet_meals");
        sqlManager.Execute(@"
CREATE TABLE pet_meals
(
    id INTEGER PRIMARY KEY NOT NULL,
    target_type int NOT NULL,
    item_id int NOT NULL,
    item_quantity int NOT NULL,
    rarity_type int NOT NULL,
    marble_quantity int NOT NULL,
    created datetime,
    modified datetime
)
");
        sqlManager.Execute(@"
CREATE TABLE pet_meal_parameters
(
    id INTEGER PRIMARY KEY NOT NULL,
    pet_meal_id int,
    pet_parameter_id int,
    parameter_rise_value int,
    pet_diary_parameter_id int,
    pet_diary_parameter_rise_value int,
    created datetime,
    modified datetime
)
");

        return new string[]{ "pet_meals", "pet_meal_parameters" };
    }
    
    
    /// <summary>
    /// Recreates pets and pet_personalities with new columns and no copied rows, adds pet_favorites
    /// and pet_tribes, and gives player_pets a personality column defaulting to 0.
    /// </summary>
    [MigrationMethod("71", "72")]
    private static string[] MigrateFrom_71_To_72(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        
        // ペット一覧更新(名前削除)
        sqlManager.Execute("DROP TABLE pets");
        sqlManager.Execute(@"
CREATE TABLE pets
(
    id INTEGER PRIMARY KEY NOT NULL,
    language_mask int NOT NULL,
    pet_tribe_id int NOT NULL,
    pet_favorite_id int NOT NULL,
    pet_state int NOT NULL,
    asset_bundle_id int NOT NULL,
    until_evolution_seconds int NOT NULL,
    created datetime,
    modified datetime
)
");

        // ペットの性格テーブルを削除(どうぶつタイプ系に統合更新)
        sqlManager.Execute("DROP TABLE pet_personalities");
        sqlManager.Execute(@"
CREATE TABLE pet_personalities
(
    id INTEGER PRIMARY KEY NOT NULL,
    label TEXT NOT NULL,
    sprite_id int NOT NULL,
    created datetime,
    modified datetime
)
");

        // ペットの好きなもの(ラベル)
        sqlManager.Execute(@"
CREATE TABLE pet_favorites
(
    id INTEGER PRIMARY KEY NOT NULL,
    name varchar(255) NOT NULL,
    created datetime,
    modified datetime
)
");
        
       
        // 種族マスタテーブルを追加
        sqlManager.Execute(@"
CREATE TABLE pet_tribes
(
    id INTEGER PRIMARY KEY NOT NULL,
    name varchar(255) NOT NULL,
    description varchar(255) NOT NULL,
    background_sprite_id int NOT NULL,
    deformed_sprite_id int NOT NULL,
    sort_no int NOT NULL,
    created datetime,
    modified datetime
)
");

        // ペットの性格IDカラムを追加(どうぶつタイプ系に統合更新)
        sqlManager.Execute("ALTER TABLE player_pets ADD pet_personality_id INT NOT NULL DEFAULT 0");

        return new string[]{
            "pets",
            "pet_personalities",
            "mst_pet_favorites",
            "pet_tribes",
            "player_pets"
        };
    }
    
    /// <summary>
    /// Existing pets read NULL in sound_asset_bundle_id.
    /// </summary>
    [MigrationMethod("72", "73")]
    private static string[] MigrateFrom_72_To_73(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        // ペット一覧更新(サウンドに使用する)
        sqlManager.Execute("ALTER TABLE pets ADD sound_asset_bundle_id INT NULL");
        return new string[]{ "pets" };
    }

    /// <summary>
    /// Drops line_ads_rewards and returns null; line_ads_action_events stays.
    /// </summary>
    [MigrationMethod("73", "74")]
    private static string[] MigrateFrom_73_To_74(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        // このタイミングでまだリリースしていないバージョンのテーブルをDROPしておく
        sqlManager.Execute("DROP TABLE line_ads_rewards");

        return null;
    }

    // playersテーブルの修正
    [MigrationMethod("74", "75")]
    private static string[] MigrateFrom_74_To_75(TallaZa.Data.SQLite.SQLiteConnection sqlManager)
    {
        // フィールド削除なので、それ以外の配置等で問題が出ないように手動で書いた
        // language コード、国コードはこのタイミングでカラムを削除したかったが、プレイヤー同士での本当によく分からない
        // 依存関係問題が発生するため保留とした
        sqlManager.Execute(@"CREATE TABLE new_players
(
    id bigint NOT NULL,
    level smallint DEFAULT 1 NOT NULL,
    experience int NOT NULL,
    free_coin int NOT NULL,
    pay_coin int NOT NULL,
    heart int NOT NULL,
    melody int NOT NULL,
    marble int NOT NULL,
    help_count int NOT NULL DEFAULT 0,
    visit_count int NOT NULL DEFAULT 0,
    user_name varchar(45) NOT NULL,
    initial_launch_datetime datetime ,
    install_key varchar(255),
    device_type tinyint DEFAULT 0 NOT NULL ,
    os_version varchar(255),
    total_sent_invitation int NOT NULL DEFAULT 0,
    number_of_invitation int NOT NULL DEFAULT 0,
    number_of_invitation_success int NOT NULL DEFAULT 0,
    number_of_invitation_success_count int NOT NULL DEFAULT 0,
    is_purchased_marble int  ,
    hsp_member_no varchar(20) NOT NULL DEFAULT ""1"",
    deleted int DEFAULT 0 NOT NULL,
    created datetime not null,
    modified datetime not null,
    is_marble_once_purchased int NOT NULL DEFAULT 0,
    language_code varchar NOT NULL DEFAULT '',
    region_code varchar NOT NULL DEFAULT 'JP',
    received_review_reward int NOT NULL DEFAULT 0,
    last_pet_returned_datetime datetime NULL DEFAULT NULL,
    PRIMARY KEY (id)
)");

        // players loses columns by being copied into new_players and renamed, not through ALTER
        // TABLE. Only the listed columns are copied; deleted is not among them, so every copied
        // row takes its default 0. The new definition gives hsp_member_no DEFAULT "1": inside a C#
        // verbatim string, the doubled quote is a single double-quote character.
        sqlManager.Execute(@"
INSERT INTO new_players (
    id,
    level,
    experience,
    free_coin,
    pay_coin,
    heart,
    melody,
    marble,
    help_count,
    visit_count,
    user_name,
    initial_launch_datetime,
    install_key,
    device_type,
    os_version,
    total_sent_invitation,
    number_of_invitation,
    number_of_invitation_success,
    number_of_invitation_success_count,
    is_purchased_marble,
    hsp_member_no,
    created,
    modified,
    is_marble_once_purchased,
    language_code,
    region_code,
    received_review_reward,
    last_pet_returned_datetime)
SELECT
    id,
    level,
    experience,
    free_coin,
    pay_coin,
    heart,
    melody,
    marble,
    help_count,
    visit_count,
    user_name,
    initial_launch_datetime,
    install_key,
    device_type,
    os_version,
    total_sent_invitation,
    number_of_invitation,
    number_of_invitation_success,
    number_of_invitation_success_count,
    is_purchased_marble,
    hsp_member_no,
    created,
    modified,
    is_marble_once_purchased,
    language_code,
    region_code,
    received_review_reward,
    last_pet_returned_datetime FROM players");

        sqlManager.Execute("DROP TABLE players");
        // The DROP must come first, since RENAME fails while the name players is still taken.
        sqlManager.Execute("ALTER TABLE new_players RENAME TO players");
        
        // その他ミスったり、不要になったテーブルを削除する
        sqlManager.Execute("DROP TABLE real_money_items");
        
        // 過去遊んでいなかったので、消しても問題ないはず
        sqlManager.Execute("DROP TABLE player_item_presents");
        sqlManager.Execute("DROP TABLE player_item_requests");
        sqlManager.Execute("DROP TABLE player_invite_friend");
        sqlManager.Execute("DROP TABLE player_marble_histories");
        sqlManager.Execute("DROP TABLE player_pet_other_actions");
        sqlManager.Execute("DROP TABLE player_real_money_transactions");
            
        // combosの背景カラムをNULL許可に変更
        sqlManager.Execute("DROP TABLE combos");
        // Recreating combos discards its rows; the two background columns now accept NULL. combos
        // is the only name returned, so the rebuilt players table is not passed to
        // ResetLastDigest.
        sqlManager.Execute(@"
CREATE TABLE combos
(
    id int NOT NULL ,
    status int DEFAULT 1 NOT NULL ,
    name varchar(255) NOT NULL,
    bonus_percent int NOT NULL,
    building_id1 int NOT NULL,
    building_id2 int NOT NULL,
    building_id3 int NOT NULL,
    background_image_sprite_id int NULL,
    background_animation_asset_bundle_id int NULL,
    deleted int DEFAULT 0 NOT NULL ,
    created datetime NOT NULL,
    modified datetime NOT NULL,
    PRIMARY KEY (id)
)");

        return new string[]{ "combos" };
    }

    /// <summary>
    /// Creates the stamp count, gacha stamp weight, shop and reward tables, and adds a NOT NULL
    /// flag defaulting to 0 to balance_settings; all five names are returned.
    /// </summary>
    [MigrationMethod("75", "76")]
    private static string[] MigrateFrom_75_To_76(TallaZa.Data.SQLite.SQLiteConnection sqlManager) {
        // プレイヤーの継続スタンプカウントシステム
        sqlManager.Execute(@"
CREATE TABLE player_stamp_counts
(
    id INTEGER PRIMARY KEY NOT NULL,
    player_id int NOT NULL,
    uncharged_stamp_count int NOT NULL,
    stamp_counts int NOT NULL,
    last_received_reward_stamp_counts int NOT NULL,
    last_stamp_datetime datetime NOT NULL,
    created datetime,
    modified datetime
)
");

        sqlManager.Execute(@"
CREATE TABLE gacha_series_stamp_count_weights
(
    id INTEGER PRIMARY KEY NOT NULL,
    gacha_series_id int NULL,
    stamp_counts int NOT NULL,
    weight int NOT NULL,
    created datetime,
    modified datetime
)
");
        sqlManager.Execute(@"
CREATE TABLE gacha_series_shops
(
    id INTEGER PRIMARY KEY NOT NULL,
    gacha_series_id int NOT NULL,
    building_id int NOT NULL,
    required_item_id int NOT NULL,
    required_item_quantity int NOT NULL,
    start_datetime datetime NOT NULL,
    end_datetime datetime NOT NULL,
    sort_no int NOT NULL,
    display int NOT NULL,
    created datetime,
    modified datetime
)
");

        sqlManager.Execute(@"
CREATE TABLE stamp_rewards
(
    id INTEGER PRIMARY KEY NOT NULL,
    stamp_counts int NOT NULL,
    reward_type int NOT NULL,
    reward_target_id int NULL,
    reward_quantity int NOT NULL,
    created datetime,
    modified datetime
)
");
        // 継続スタンプガチャシステム
        sqlManager.Execute("ALTER TABLE balance_settings ADD enable_gacha_stamp INT NOT NULL DEFAULT 0"); // 継続スタンプガチャのstampが配布されるか
        
        return new string[]{
            "player_stamp_counts",
            "gacha_series_stamp_count_weights",
            "gacha_series_shops",
            "stamp_rewards",
            "balance_settings"
        };
    }

    /// <summary>
    /// building_ride_character_animations refers to building_rides through building_ride_id; both
    /// are returned.
    /// </summary>
    [MigrationMethod("76", "77")]
    private static string[] MigrateFrom_76_To_77(TallaZa.Data.SQLite.SQLiteConnection connection) {
        connection.Execute(@"
CREATE TABLE building_rides
(
    id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    building_id INT NOT NULL
)");
        connection.Execute(@"
CREATE TABLE building_ride_character_animations
(
    id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    building_ride_id INT NOT NULL,
    animation_asset_bundle_id INT,
    animation_builtin_name TEXT,
    face_direction INT NOT NULL,
    repeat_animation INT NOT NULL    
)");

        return new string[]{
            "building_rides",
            "building_ride_character_animations"
        };
    }

    /// <summary>
    /// Drops stamp_rewards, with its rows, and recreates it with three required gauge sprite
    /// columns.
    /// </summary>
    [MigrationMethod("77", "78")]
    private static string[] MigrateFrom_77_To_78(TallaZa.Data.SQLite.SQLiteConnection connection) {
        connection.Execute("DROP TABLE stamp_rewards");

        connection.Execute(@"
CREATE TABLE stamp_rewards
(
    id INTEGER PRIMARY KEY NOT NULL,
    stamp_counts int NOT NULL,
    reward_type int NOT NULL,
    reward_target_id int NULL,
    reward_quantity int NOT NULL,
    gauge_empty_sprite_id INT NOT NULL,
    gauge_full_sprite_id INT NOT NULL,
    gauge_label_sprite_id INT NOT NULL,
    created datetime,
    modified datetime
)
");

        return new string[]{
            "stamp_rewards"
        };
    }

    /// <summary>
    /// Rebuilds player_buildings and then player_missions by copying into new tables and renaming
    /// them, which drops columns: primary_id and bonus_percent leave player_buildings, and
    /// primary_id leaves player_missions. Each copy names every kept column on both sides.
    /// </summary>
    [MigrationMethod("78", "79")]
    private static string[] MigrateFrom_78_To_79(TallaZa.Data.SQLite.SQLiteConnection connection) {
        // 不要になったフィールドを削除
        connection.Execute(@"
CREATE TABLE new_player_buildings
(
    id int NOT NULL,
    building_id int NOT NULL,
    player_id int NOT NULL,
    building_type tinyint NOT NULL,
    scene_id int NOT NULL,
    body_id int,
    status int,
    level int,
    income int,
    fill_count int,
    coin_as_stock int,
    land_x1 int NOT NULL,
    land_x2 int NOT NULL,
    stock int,
    visitors_count int,
    color_id int,
    wait_time int,
    next_recovered_time datetime,
    generating_player_item_id int,
    collection_sales int,
    stock_collection_count int,
    current_stock_time datetime,
    created datetime NOT NULL,
    modified datetime NOT NULL,
    PRIMARY KEY (id)
)");
        connection.Execute(@"INSERT INTO new_player_buildings (
    id,
    building_id,
    player_id,
    building_type,
    scene_id,
    body_id,
    status,
    level,
    income,
    fill_count,
    coin_as_stock,
    land_x1,
    land_x2,
    stock,
    visitors_count,
    color_id,
    wait_time,
    next_recovered_time,
    generating_player_item_id,
    collection_sales,
    stock_collection_count,
    current_stock_time,
    created,
    modified)
SELECT
    id,
    building_id,
    player_id,
    building_type,
    scene_id,
    body_id,
    status,
    level,
    income,
    fill_count,
    coin_as_stock,
    land_x1,
    land_x2,
    stock,
    visitors_count,
    color_id,
    wait_time,
    next_recovered_time,
    generating_player_item_id,
    collection_sales,
    stock_collection_count,
    current_stock_time,
    created,
    modified
FROM player_buildings");
        connection.Execute("DROP TABLE player_buildings");
        
        // Follows the DROP above, so the name player_buildings is free for the rename.
        connection.Execute("ALTER TABLE new_player_buildings RENAME TO player_buildings");

        // 冗長なフィールドを削除
        connection.Execute(@"
CREATE TABLE new_player_missions
(
    id int NOT NULL,
    player_id int NOT NULL,
    mission_id int NOT NULL,
    status int NOT NULL,
    mission_start_datetime datetime,
    created datetime NOT NULL,
    modified datetime NOT NULL,
    continued_datetime datetime DEFAULT NULL,
    continued_count int DEFAULT 0 NOT NULL,
    continue_extended_seconds int DEFAULT 0 NOT NULL,
    completed_datetime INT,
    PRIMARY KEY (id)
)");

        connection.Execute(@"INSERT INTO new_player_missions
    (id,
    player_id,
    mission_id,
    status,
    mission_start_datetime,
    created,
    modified,
    continued_datetime,
    continued_count,
    continue_extended_seconds,
    completed_datetime)
SELECT
    id,
    player_id,
    mission_id,
    status,
    mission_start_datetime,
    created,
    modified,
    continued_datetime,
    continued_count,
    continue_extended_seconds,
    completed_datetime
FROM player_missions");
        connection.Execute("DROP TABLE player_missions");

        // Same order as for player_buildings: copy, then drop, then rename.
        connection.Execute("ALTER TABLE new_player_missions RENAME TO player_missions");
        return new string[]{
            "player_buildings",
            "player_missions"
        };
    }

    /// <summary>
    /// savable_certified_retries_actions is dropped without copying anything into
    /// retriable_request_actions, so any rows it held are discarded.
    /// </summary>
    [MigrationMethod("79", "80")]
    private static string[] MigrateFrom_79_To_80(TallaZa.Data.SQLite.SQLiteConnection connection) {
        connection.Execute(@"
CREATE TABLE retriable_request_actions (
    id INTEGER PRIMARY KEY NOT NULL,
    type INT NOT NULL,
    extra_data TEXT NOT NULL)"
            );

        connection.Execute("DROP TABLE savable_certified_retries_actions");
        return new string[]{
            "retriable_request_actions",
        };
    }
    
    /// <summary>
    /// Drops gacha_series_shops and recreates it with series, color and sprite columns, and
    /// nullable start and end times.
    /// </summary>
    [MigrationMethod("80", "81")]
    private static string[] MigrateFrom_80_To_81(TallaZa.Data.SQLite.SQLiteConnection connection) {
        // gacha_series_shops系は再設計だったので作り直しました。
        // リリースしていないテーブルを直接作り直す
        connection.Execute("DROP TABLE gacha_series_shops");
        connection.Execute(@"
CREATE TABLE gacha_series_shops
(
    id INTEGER PRIMARY KEY NOT NULL,
    gacha_series_id int NOT NULL,
    series_image_sprite_id int NOT NULL,
    building_id int NOT NULL,
    color_id int NULL,
    sprite_id int NULL,
    required_item_id int NOT NULL,
    required_item_quantity int NOT NULL,
    start_datetime datetime NULL,
    end_datetime datetime NULL,
    sort_no int NOT NULL,
    display int NOT NULL,
    created datetime,
    modified datetime
)
");
        return new string[]{
            "gacha_series_shops",
        };

    }

    /// <summary>
    /// GetTableInfo lists the table's columns. The ALTER runs only when uncharged_stamp_count is
    /// absent, and only then is the table returned. SQLite rejects adding a column that already
    /// exists, so an unguarded ALTER would stop the whole chain.
    /// </summary>
    [MigrationMethod("81", "82")]
    private static string[] MigrateFrom_81_To_82(TallaZa.Data.SQLite.SQLiteConnection connection) {
        // restoreによりcolumnが不足してしまうので、とりあえず同じカラムがあるか確認して処理を実行
        if(!connection.GetTableInfo("player_stamp_counts").Any(x => x.Name == "uncharged_stamp_count")) {
            connection.Execute("ALTER TABLE player_stamp_counts ADD uncharged_stamp_count int NOT NULL DEFAULT 0");
            return new string[]{
                "player_stamp_counts",
            };
        }
        return null;
    }

    /// <summary>
    /// Rebuilds missions through new_missions, with id as INTEGER PRIMARY KEY, and copies the rows
    /// with CopyTable. The copy list leaves out scene_id, which the new table no longer has.
    /// </summary>
    [MigrationMethod("82", "83")]
    private static string[] MigrateFrom_82_To_83(TallaZa.Data.SQLite.SQLiteConnection connection) {
        // constraintを入れるときにはテーブルの再生成が必要(ALTERでできない)
        connection.Execute(@"CREATE TABLE new_missions
(
    id INTEGER PRIMARY KEY NOT NULL ,
    title varchar(45),
    mission_type int NOT NULL ,
    status int DEFAULT 1 NOT NULL ,
    sort_no int DEFAULT 1,
    release_level int,
    navigator_character_id int ,
    beginning text,
    hint text,
    explanation text,
    congratulation text,
    start_datetime datetime,
    end_datetime datetime,
    reward_id int,
    wait_time int DEFAULT 0 NOT NULL ,
    deadline_hour int ,
    created datetime NOT NULL,
    modified datetime NOT NULL,
    language_mask int NOT NULL DEFAULT 0,
    goal_scene_id tinyint,
    goal_message text,
    continuable_count int DEFAULT 0 NOT NULL,
    continue_marble int DEFAULT 0 NOT NULL,
    continue_extend_seconds int DEFAULT 0 NOT NULL,
    group_type INT NOT NULL DEFAULT 0,
    route_type INT NOT NULL DEFAULT 0
)");
        // Every name here must exist in both missions and new_missions, since CopyTable uses the
        // same list for the INSERT side and the SELECT side.
        CopyTable(connection, "missions", "new_missions",
            new string[]{
                "id",
                "title",
                "mission_type",
                "status",
                "sort_no",
                "release_level",
                "navigator_character_id",
                "beginning",
                "hint",
                "explanation",
                "congratulation",
                "start_datetime",
                "end_datetime",
                "reward_id",
                "wait_time",
                "deadline_hour",
                "created",
                "modified",
                "language_mask",
                "goal_scene_id",
                "goal_message",
                "continuable_count",
                "continue_marble",
                "continue_extend_seconds",
                "group_type",
                "route_type"
            }
        );
        connection.Execute("DROP TABLE missions");
        // Follows the DROP, so the rename finds the name missions free.
        connection.Execute("ALTER TABLE new_missions RENAME TO missions");
        return new string[]{
            "missions",
        };
    }

    /// <summary>
    /// Recreates buildings with no copied rows; pr_item and language_mask, earlier added by ALTER,
    /// are now part of the definition.
    /// </summary>
    [MigrationMethod("83", "84")]
    private static string[] MigrateFrom_83_To_84(TallaZa.Data.SQLite.SQLiteConnection connection) {
        // テーブル削除
        connection.Execute("DROP TABLE buildings");
        // テーブル再生成
        connection.Execute(@"CREATE TABLE buildings
(
    id INTEGER PRIMARY KEY NOT NULL ,
    building_type int NOT NULL ,
    building_class tinyint,
    theme_building int ,
    sort_no int ,
    deco_type int ,
    name varchar(45) NOT NULL,
    status int DEFAULT 1 NOT NULL ,
    release_level int DEFAULT 1 NOT NULL,
    release_mission_id int ,
    droppable int DEFAULT 1 NOT NULL,
    max_buildings int DEFAULT 0 NOT NULL ,
    max_level int,
    max_stock int,
    width int DEFAULT 1 NOT NULL,
    menu_image_sprite_id int ,
    collector_item int DEFAULT 0,
    summary text,
    selling_marble_price int NOT NULL,
    display int NOT NULL,
    display_from_datetime datetime,
    display_to_datetime datetime,
    deleted int DEFAULT 0 NOT NULL ,
    created datetime NOT NULL,
    modified datetime NOT NULL,
    pr_item int DEFAULT 0 NOT NULL,
    language_mask int NOT NULL DEFAULT 0
)");
        return new string[]{
            "buildings",
        };
    }

    
    /// <summary>
    /// Existing missions read NULL in continue_end_datetime.
    /// </summary>
    [MigrationMethod("84", "85")]
    private static string[] MigrateFrom_84_To_85(TallaZa.Data.SQLite.SQLiteConnection connection) {
        // ミッション有効期限追加カラム
        connection.Execute("ALTER TABLE missions ADD continue_end_datetime datetime DEFAULT NULL");

        return new string[]{
            "missions",
        };
    }

    /// <summary>
    /// Both combo columns default to NULL, so existing combos keep three buildings.
    /// </summary>
    [MigrationMethod("85", "86")]
    private static string[] MigrateFrom_85_To_86(TallaZa.Data.SQLite.SQLiteConnection connection) {
        connection.Execute(@"ALTER TABLE combos ADD building_id4 int DEFAULT NULL");
        connection.Execute(@"ALTER TABLE combos ADD building_id5 int DEFAULT NULL");

        return new string[]{
            "combos",
        };
    }

    /// <summary>
    /// Drops player_pet_diaries and still returns its name for ResetLastDigest.
    /// </summary>
    [MigrationMethod("86", "87")]
    private static string[] MigrateFrom_86_To_87(TallaZa.Data.SQLite.SQLiteConnection connection) {
        connection.Execute("DROP TABLE player_pet_diaries");
        return new string[]{
            "player_pet_diaries",
        };
    }

    /// <summary>
    /// Existing confiscation rows read -1 in confiscated_quantity from the default.
    /// </summary>
    [MigrationMethod("87", "88")]
    private static string[] MigrateFrom_87_To_88(TallaZa.Data.SQLite.SQLiteConnection connection) {
        connection.Execute("ALTER TABLE player_confiscations ADD confiscated_quantity int NOT NULL DEFAULT -1");

        return new string[]{
            "player_confiscations",
        };
    }

    /// <summary>
    /// Adds bet settings that default to 1000 and 5 for existing rows, and recreates the omen and
    /// richi effect tables without animation_name, losing their rows.
    /// </summary>
    [MigrationMethod("88", "89")]
    private static string[] MigrateFrom_88_To_89(TallaZa.Data.SQLite.SQLiteConnection connection) {
        connection.Execute("ALTER TABLE slot_machine_settings ADD bet_unit INT NOT NULL DEFAULT 1000");
        connection.Execute("ALTER TABLE slot_machine_settings ADD max_bet_count INT NOT NULL DEFAULT 5");

        connection.Execute(@"DROP TABLE slot_machine_omen_effects");
        connection.Execute(@"CREATE TABLE slot_machine_omen_effects
(
  id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
  name TEXT NOT NULL,
  asset_bundle_id INT,
  timing REAL NOT NULL DEFAULT 0,
  rarity_rank1_weight REAL NOT NULL,
  rarity_rank2_weight REAL NOT NULL,
  rarity_rank3_weight REAL NOT NULL,
  rarity_rank4_weight REAL NOT NULL,
  rarity_rank5_weight REAL NOT NULL,
  rarity_rank6_weight REAL NOT NULL
)");

        connection.Execute(@"DROP TABLE slot_machine_richi_effects");
        connection.Execute(@"CREATE TABLE slot_machine_richi_effects
(
  id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
  name TEXT NOT NULL,
  asset_bundle_id INT NOT NULL
)");

        return new string[]{
            "slot_machine_settings",
            "slot_machine_omen_effects",
            "slot_machine_richi_effects"
        };
    }

    /// <summary>
    /// Existing player buildings read NULL in appearance_level.
    /// </summary>
    [MigrationMethod("89", "90")]
    private static string[] MigrateFrom_89_To_90(TallaZa.Data.SQLite.SQLiteConnection connection) {
        // 建物の見た目を切り替えるため、その情報を保持するフィールドを追加する。
        connection.Execute("ALTER TABLE player_buildings ADD appearance_level INT NULL DEFAULT NULL");

        return new string[]{
            "player_buildings",
        };
    }

    /// <summary>
    /// Existing rows get the declared defaults: adjustment_mode 0, coefficient 3, interval 86400
    /// and probability 0.2. A new uranai history table is added, and all three names are returned.
    /// </summary>
    [MigrationMethod("90", "91")]
    private static string[] MigrateFrom_90_To_91(TallaZa.Data.SQLite.SQLiteConnection connection) {
        // 占い調整用
        // gacha_itemに調整タイプのフィールドを追加
        connection.Execute("ALTER TABLE gacha_items ADD adjustment_mode INT NOT NULL DEFAULT 0");


        // 調整用の係数のdb管理
        connection.Execute("ALTER TABLE balance_settings ADD uranai_adjustment_coefficient INT NOT NULL DEFAULT 3");

        connection.Execute("ALTER TABLE balance_settings ADD uranai_deviating_mode_interval_seconds INT NOT NULL DEFAULT 86400");
        connection.Execute("ALTER TABLE balance_settings ADD uranai_deviating_mode_probability REAL NOT NULL DEFAULT 0.2");

        connection.Execute(@"
CREATE TABLE player_uranai_history
(
    id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    result_gacha_item_id INTEGER NOT NULL,
    created INTEGER NOT NULL
)
        ");        

        return new string[]{
            "gacha_items",
            "balance_settings",
            "player_uranai_history"
        };
    }

    /// <summary>
    /// The message column gets an empty default. The new reward table is returned together with
    /// balance_settings.
    /// </summary>
    [MigrationMethod("91", "92")]
    private static string[] MigrateFrom_91_To_92(TallaZa.Data.SQLite.SQLiteConnection connection) {
        // ラッキーフレンド報酬テーブル
        connection.Execute("ALTER TABLE balance_settings ADD lucky_friend_message varchar(255) NOT NULL DEFAULT ''");
        connection.Execute(@"
CREATE TABLE lucky_friend_rewards
(
    id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    reward_type int NOT NULL,
    reward_target_id int NULL DEFAULT NULL,
    reward_quantity int NOT NULL,
    asset_bundle_id int NOT NULL
)
        ");

        return new string[]{
				"lucky_friend_rewards",
				"balance_settings",
        };
    }


    [MigrationMethod("92", "93")]
    private static string[] MigrateFrom_92_To_93(TallaZa.Data.SQLite.SQLiteConnection connection) {
        // Rebuilds players without number_of_invitation_success. last_invitation_count_datetime is
        // new and not in the copy list, so copied rows read NULL there; deleted again takes its
        // default 0.
        connection.Execute(@"CREATE TABLE new_players
(
    id bigint NOT NULL,
    level smallint DEFAULT 1 NOT NULL,
    experience int NOT NULL,
    free_coin int NOT NULL,
    pay_coin int NOT NULL,
    heart int NOT NULL,
    melody int NOT NULL,
    marble int NOT NULL,
    help_count int NOT NULL DEFAULT 0,
    visit_count int NOT NULL DEFAULT 0,
    user_name varchar(45) NOT NULL,
    initial_launch_datetime datetime ,
    install_key varchar(255),
    device_type tinyint DEFAULT 0 NOT NULL ,
    os_version varchar(255),
    total_sent_invitation int NOT NULL DEFAULT 0,
    number_of_invitation int NOT NULL DEFAULT 0,
    number_of_invitation_success_count int NOT NULL DEFAULT 0,
    is_purchased_marble int  ,
    hsp_member_no varchar(20) NOT NULL DEFAULT ""1"",
    deleted int DEFAULT 0 NOT NULL,
    created datetime not null,
    modified datetime not null,
    is_marble_once_purchased int NOT NULL DEFAULT 0,
    language_code varchar NOT NULL DEFAULT '',
    region_code varchar NOT NULL DEFAULT 'JP',
    received_review_reward int NOT NULL DEFAULT 0,
    last_pet_returned_datetime datetime NULL DEFAULT NULL,
    last_invitation_count_datetime datetime NULL DEFAULT NULL,
    PRIMARY KEY (id)
)");

        connection.Execute(@"
INSERT INTO new_players (
    id,
    level,
    experience,
    free_coin,
    pay_coin,
    heart,
    melody,
    marble,
    help_count,
    visit_count,
    user_name,
    initial_launch_datetime,
    install_key,
    device_type,
    os_version,
    total_sent_invitation,
    number_of_invitation,
    number_of_invitation_success_count,
    is_purchased_marble,
    hsp_member_no,
    created,
    modified,
    is_marble_once_purchased,
    language_code,
    region_code,
    received_review_reward,
    last_pet_returned_datetime)
SELECT
    id,
    level,
    experience,
    free_coin,
    pay_coin,
    heart,
    melody,
    marble,
    help_count,
    visit_count,
    user_name,
    initial_launch_datetime,
    install_key,
    device_type,
    os_version,
    total_sent_invitation,
    number_of_invitation,
    number_of_invitation_success_count,
    is_purchased_marble,
    hsp_member_no,
    created,
    modified,
    is_marble_once_purchased,
    language_code,
    region_code,
    received_review_reward,
    last_pet_returned_datetime FROM players");
        connection.Execute("DROP TABLE players");
        // Follows the DROP, so the rename finds the name players free.
        connection.Execute("ALTER TABLE new_players RENAME TO players");

        // number_of_invitation_success_countになったのでこちらでも対応
        connection.Execute(@"
CREATE TABLE new_invite_success_reward
(
    id int NOT NULL,
    invite_type int NOT NULL,
    hsp_member_no varchar(100),
    heart_of_invited int NOT NULL,
    campaign_number_of_campaign int DEFAULT 0 NOT NULL,
    campaign_coin int DEFAULT 0 NOT NULL,
    campaign_item_id itn DEFAULT 0 NOT NULL,
    modified datetime,
    created datetime,
    PRIMARY KEY (id)
)");

        // Copies invite_success_reward into a definition without number_of_invite and
        // marble_of_invite; the column lists match by name.
        connection.Execute(@"
INSERT INTO new_invite_success_reward (
    id,
    invite_type,
    hsp_member_no,
    heart_of_invited,
    campaign_number_of_campaign,
    campaign_coin,
    campaign_item_id,
    modified,
    created)
SELECT
    id,
    invite_type,
    hsp_member_no,
    heart_of_invited,
    campaign_number_of_campaign,
    campaign_coin,
    campaign_item_id,
    modified,
    created FROM invite_success_reward");
        connection.Execute("DROP TABLE invite_success_reward");
        // Same drop-then-rename order as for players above.
        connection.Execute("ALTER TABLE new_invite_success_reward RENAME TO invite_success_reward");

        return new string[]{
				"players",
				"invite_success_reward"
        };
    }

    /* 動的表示演出 */
    [MigrationMethod("93", "94")]
    private static string[] MigrateFrom_93_To_94(TallaZa.Data.SQLite.SQLiteConnection connection) {
        // Each row ties a building to an animation resource for a time window; the table is
        // returned.
        connection.Execute(@"
CREATE TABLE scheduled_animation_buildings
(
    id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
    building_id int NOT NULL,
    start_datetime datetime NOT NULL,
    end_datetime datetime NOT NULL,
    asset_bundle_id int NOT NULL,
    resource_name varchar(255) NOT NULL
)
        ");

        return new string[] { "scheduled_animation_buildings" };
    }

    /* 宝くじ */
    [MigrationMethod("94", "95")]
    private static string[] MigrateFrom_94_To_95(TallaZa.Data.SQLite.SQLiteConnection connection) {
        // Creates the takarakuji event, prize, winning number, player event and ticket tables, all
        // keyed by INTEGER PRIMARY KEY, and returns all five names.
        connection.Execute(@"
CREATE TABLE takarakuji_events (
    id INTEGER PRIMARY KEY NOT NULL,
    language_mask INT NOT NULL,
    sale_start_datetime INT NOT NULL,
    sale_end_datetime INT NOT NULL,
    exchange_start_datetime INT NOT NULL,
    exchange_end_datetime INT NOT NULL,
    max_purchasable_count INT NOT NULL,
    ticket_price INT NOT NULL,
    prize_list_page_url TEXT NOT NULL,
    winning_number_page_url TEXT NOT NULL,
    losing_takarakuji_prize_id INT,
    ticket_item_id INT NOT NULL
)
");

        connection.Execute(@"
CREATE TABLE takarakuji_prizes (
    id INTEGER PRIMARY KEY NOT NULL,
    takarakuji_event_id INT NOT NULL,
    rank INT NOT NULL,
    prize_type INT NOT NULL,
    prize_quantity INT NOT NULL,
    prize_target_id INT,
    message_box_title TEXT NOT NULL,
    message_box_message TEXT NOT NULL,
    badge_sprite_id INT NULL,
    background_sprite_id INT NULL
)
");

        connection.Execute(@"
CREATE TABLE takarakuji_winning_numbers (
    id INTEGER PRIMARY KEY NOT NULL,
    takarakuji_prize_id INT NOT NULL,
    winning_number INT NOT NULL,
    effective_numbers INT NOT NULL,
    set_winning_number TEXT NOT NULL,
    set_effective_numbers INT NOT NULL
)
");

        connection.Execute(@"
CREATE TABLE player_takarakuji_events (
    id INTEGER PRIMARY KEY NOT NULL,
    takarakuji_event_id INT NOT NULL,
    done_winning_check INT NOT NULL,
    entry_id INT
)
");

        connection.Execute(@"
CREATE TABLE player_takarakuji_tickets (
    id INTEGER PRIMARY KEY NOT NULL,
    takarakuji_event_id INT NOT NULL,
    set_number TEXT NOT NULL,
    number INT NOT NULL,
    is_prize_exchanged INT NOT NULL,
    is_purchased INT NOT NULL
)
");
        return new string[]{
            "takarakuji_events",
            "takarakuji_prizes",
            "takarakuji_winning_numbers",
            "player_takarakuji_events",
            "player_takarakuji_tickets"
        };
    }

    /// <summary>
    /// Existing environment rows read 0 in the compression flag.
    /// </summary>
    [MigrationMethod("95", "96")]
    private static string[] MigrateFrom_95_To_96(TallaZa.Data.SQLite.SQLiteConnection connection) {
        // リクエスト時にデータを圧縮するかのフラグを管理
            connection.Execute("ALTER TABLE environment_settings ADD enable_api_request_compression INT NOT NULL DEFAULT 0");

        return new string[] { "environment_settings" };
    }
    /// <summary>
    /// Existing other_status rows read 0 in the new column.
    /// </summary>
    [MigrationMethod("96", "97")]
    private static string[] MigrateFrom_96_To_97(TallaZa.Data.SQLite.SQLiteConnection connection) {
            connection.Execute("ALTER TABLE other_status ADD last_server_saved_launch INT NOT NULL DEFAULT 0");

        return new string[] { "other_status" };
    }
    /// <summary>
    /// Does nothing but must stay, so that a save at "97" finds a step and moves on to "98".
    /// </summary>
    [MigrationMethod("97", "98")]
    private static string[] MigrateFrom_97_To_98(TallaZa.Data.SQLite.SQLiteConnection connection) {
        return null;
    }
    /// <summary>
    /// Existing balance_settings rows read 600 in the new column.
    /// </summary>
    [MigrationMethod("98", "99")]
    private static string[] MigrateFrom_98_To_99(TallaZa.Data.SQLite.SQLiteConnection connection) {
        // マスタデータを再び同期するまでの秒数の設定
        connection.Execute("ALTER TABLE balance_settings ADD minimum_seconds_span_master_data_sync float NOT NULL DEFAULT 600");

        return new string[] { "balance_settings" };
    }
    
    /// <summary>
    /// Existing player items read NULL in is_favorite.
    /// </summary>
    [MigrationMethod("99", "100")]
    private static string[] MigrateFrom_99_To_100(TallaZa.Data.SQLite.SQLiteConnection connection) {
        // お気に入りかどうかのフラグを追加
        connection.Execute("ALTER TABLE player_items ADD COLUMN is_favorite INT NULL DEFAULT NULL");

        return new string[] { "player_items" };
    }

    /// <summary>
    /// Existing coin history rows read 0 in logging_datetime.
    /// </summary>
    [MigrationMethod("100", "101")]
    private static string[] MigrateFrom_100_To_101(TallaZa.Data.SQLite.SQLiteConnection connection) {
        // コイン詳細ログを作成
        connection.Execute("ALTER TABLE player_coin_history_data ADD logging_datetime INT NOT NULL DEFAULT 0");

        return new string[] { "player_coin_history_data" };
    }

    /// <summary>
    /// Creates passerby_vehicles with position, size and weight columns and returns it.
    /// </summary>
    [MigrationMethod("101", "102")]
    private static string[] MigrateFrom_101_To_102(TallaZa.Data.SQLite.SQLiteConnection connection) {
        // 通行人用の車両
        connection.Execute(@"
CREATE TABLE passerby_vehicles (
    id INTEGER PRIMARY KEY NOT NULL,
    vehicle_asset_bundle_id INT NOT NULL,
    vehicle_position_x REAL NOT NULL,
    vehicle_position_y REAL NOT NULL,
    vehicle_position_z REAL NOT NULL,
    vehicle_size REAL NOT NULL,
    character_position_x REAL NOT NULL,
    character_position_y REAL NOT NULL,
    character_position_z REAL NOT NULL,
    animation_type INT NOT NULL,
    release_mission_id INT NULL,
    visitor_rank INT NOT NULL,
    weight INT NOT NULL,
    is_valid INT NOT NULL
)
");
        return new string[]{
            "passerby_vehicles"
        };
    }

    /// <summary>
    /// Creates the display condition tables and adds a nullable display_condition_group_id to four
    /// tables, plus an is_inactive flag defaulting to 0 on two of them; all six names are returned.
    /// </summary>
    [MigrationMethod("102", "103")]
    private static string[] MigrateFrom_102_To_103(TallaZa.Data.SQLite.SQLiteConnection connection) {
        // 表示条件グループテーブルを作成
        connection.Execute(@"
CREATE TABLE display_condition_groups (
    id INTEGER PRIMARY KEY NOT NULL,
    registration_datetime datetime NULL DEFAULT NULL,
    start_datetime datetime NULL DEFAULT NULL,
    end_datetime datetime NULL DEFAULT NULL,
    created datetime NOT NULL,
    modified datetime NOT NULL
)
");

        // 表示条件テーブル作成
        connection.Execute(@"
CREATE TABLE display_conditions (
    id INTEGER PRIMARY KEY NOT NULL,
    display_condition_group_id INT NOT NULL,
    target_type INT NOT NULL,
    target_value INT NOT NULL,
    is_not INT NOT NULL DEFAULT 0,
    created datetime NOT NULL,
    modified datetime NOT NULL
)
");

        // このタイミングで制限系を付けるテーブルを付与する
        connection.Execute("ALTER TABLE expand_lands ADD display_condition_group_id INT NULL DEFAULT NULL");

        connection.Execute("ALTER TABLE items ADD display_condition_group_id INT NULL DEFAULT NULL");

        connection.Execute("ALTER TABLE item_materials ADD display_condition_group_id INT NULL DEFAULT NULL");
        connection.Execute("ALTER TABLE item_materials ADD is_inactive INT NOT NULL DEFAULT 0");

        connection.Execute("ALTER TABLE buildings ADD display_condition_group_id INT NULL DEFAULT NULL");
        connection.Execute("ALTER TABLE buildings ADD is_inactive INT NOT NULL DEFAULT 0");

        return new string[]{
            "display_condition_groups",
            "display_conditions",
            "expand_lands",
            "items",
            "item_materials",
            "buildings"
        };
    }

    /// <summary>
    /// Creates per-building and per-item counters for the player; both tables are returned.
    /// </summary>
    [MigrationMethod("103", "104")]
    private static string[] MigrateFrom_103_To_104(TallaZa.Data.SQLite.SQLiteConnection connection) {
        // playerは建物や素材を過去使用したことがあるか、最初から所持していたか等を保持するテーブルを作成
        connection.Execute(@"
CREATE TABLE player_had_buildings (
    id INTEGER PRIMARY KEY NOT NULL,
    building_id INT NOT NULL,
    number_of_first_possession INT NOT NULL,
    number_of_construction_building INT NOT NULL,
    number_of_sales INT NOT NULL,
    created datetime NOT NULL,
    modified datetime NOT NULL
)
");

        connection.Execute(@"
CREATE TABLE player_had_items (
    id INTEGER PRIMARY KEY NOT NULL,
    item_id INT NOT NULL,
    number_of_first_possession INT NOT NULL,
    number_of_get INT NOT NULL,
    number_of_used_mission INT NOT NULL,
    number_of_used_construction_building INT NOT NULL,
    number_of_used_other INT NOT NULL,
    number_of_sales INT NOT NULL,
    created datetime NOT NULL,
    modified datetime NOT NULL
)
");

        return new string[]{
            "player_had_buildings",
            "player_had_items"
        };
    }


    /// <summary>
    /// Adds gift settings with NULL and empty defaults, creates a player gift table, and returns
    /// both names.
    /// </summary>
    [MigrationMethod("104", "105")]
    private static string[] MigrateFrom_104_To_105(TallaZa.Data.SQLite.SQLiteConnection connection) {
        // プレゼント建物を贈れるかどうか
        connection.Execute("ALTER TABLE balance_settings ADD gift_friend_building_id INT NULL DEFAULT NULL");
        connection.Execute("ALTER TABLE balance_settings ADD gift_friend_message varchar(255) NOT NULL DEFAULT ''");
        
        connection.Execute(@"
CREATE TABLE player_gift_building_for_friends (
    id INTEGER PRIMARY KEY NOT NULL,
    player_id INT NOT NULL,
    modified datetime,
    created datetime
)
");
        return new string[]{
            "balance_settings",
            "player_gift_building_for_friends"
        };
    }

    /// <summary>
    /// Drops gacha_series_stamp_count_weights and returns null.
    /// </summary>
    [MigrationMethod("105", "106")]
    private static string[] MigrateFrom_105_To_106(TallaZa.Data.SQLite.SQLiteConnection connection) {
        connection.Execute("DROP TABLE gacha_series_stamp_count_weights");
        return null;
    }

    /// <summary>
    /// Drops building_bodies, building_clothes and bodies, recreates bodies without color_id, and
    /// adds two body and cloth set tables. No rows are copied.
    /// </summary>
    [MigrationMethod("106", "107")]
    private static string[] MigrateFrom_106_To_107(TallaZa.Data.SQLite.SQLiteConnection connection) {
        // テーブルの再定義が必要なのでbodysと全テーブルを再生成
        connection.Execute("DROP TABLE building_bodies");
        connection.Execute("DROP TABLE building_clothes");
        connection.Execute("DROP TABLE bodies");

        connection.Execute(@"
CREATE TABLE bodies
(
    id INTEGER PRIMARY KEY NOT NULL,
    name TEXT NOT NULL,
    body_class int NOT NULL ,
    face_f1_sprite_id int,
    face_f2_sprite_id int,
    eye_f1_sprite_id int,
    eye_b1_sprite_id int,
    eye_f2_sprite_id int,
    eye_b2_sprite_id int,
    head_sprite_id int,
    face_b_sprite_id int,
    body_sprite_id int,
    hand_f_sprite_id int,
    hand_b_sprite_id int,
    foot_f_sprite_id int,
    leg_f_sprite_id int,
    foot_b_sprite_id int,
    leg_b_sprite_id int,
    tail_sprite_id int,
    status int DEFAULT 1 NOT NULL,
    deleted int DEFAULT 0 NOT NULL,
    created datetime NOT NULL,
    modified datetime NOT NULL
)
");
        connection.Execute(@"
CREATE TABLE building_body_cloth_sets (
    id INTEGER PRIMARY KEY NOT NULL,
    building_id INT NOT NULL,
    body_id INT NOT NULL,
    cloth_id INT NOT NULL,
    color_id INT
)
");
        connection.Execute(@"
CREATE TABLE non_theme_body_cloth_sets (
    id INTEGER PRIMARY KEY NOT NULL,
    base_body_id INT NOT NULL,
    eye_body_id INT NOT NULL,
    face_body_id INT NOT NULL,
    hat_cloth_id INT NOT NULL,
    color_id INT
)
");

        return new string[]{
            "bodies",
            "building_body_cloth_groups", // マスタのみ存在する値
            "non_theme_body_cloth_sets"
        };
    }

    /// <summary>
    /// Creates the workshop settings table and a player reservation table with a nullable item id;
    /// both are returned.
    /// </summary>
    [MigrationMethod("107", "108")]
    private static string[] MigrateFrom_107_To_108(TallaZa.Data.SQLite.SQLiteConnection connection) {
        
        connection.Execute(@"
CREATE TABLE workshop_settings (
    id INTEGER PRIMARY KEY NOT NULL,
    reservation_enable INT NOT NULL,
    reservation_activate_marble_price INT NOT NULL,
    reservation_description_page_url varchar(255) NOT NULL,
    modified datetime,
    created datetime
)
");
        connection.Execute(@"
CREATE TABLE player_reservation_buildings (
    id INTEGER PRIMARY KEY NOT NULL,
    player_id INT NOT NULL,
    player_building_id INT NOT NULL,
    reservation_player_item_id INT NULL DEFAULT NULL,
    modified datetime,
    created datetime
)
");

        return new string[]{
            "workshop_settings",
            "player_reservation_buildings"
        };
    }

    /// <summary>
    /// Creates the auto collector master and two player tables; only item_auto_collectors is
    /// returned.
    /// </summary>
    [MigrationMethod("108", "109")]
    private static string[] MigrateFrom_108_To_109(TallaZa.Data.SQLite.SQLiteConnection connection) {
        connection.Execute(@"
CREATE TABLE item_auto_collectors (
    id INTEGER PRIMARY KEY NOT NULL,
    building_id INT NOT NULL,
    level INT NOT NULL,
    collection_time_seconds INT NOT NULL,
    recovery_time_seconds INT NOT NULL,
    one_side_section_count INT NOT NULL,
    expectation_coefficient REAL NOT NULL,
    variance_coefficient REAL NOT NULL,
    required_marbles_to_shorten INT NOT NULL,
    collector_asset_bundle_id INT NOT NULL,
    icon_waiting_sprite_id INT NOT NULL,
    icon_collecting_sprite_id INT NOT NULL,
    icon_collection_done_sprite_id INT NOT NULL,
    icon_recovering_sprite_id INT NOT NULL
)
");

        connection.Execute(@"
CREATE TABLE player_item_auto_collections (
    id INTEGER PRIMARY KEY NOT NULL,
    player_building_id INT NOT NULL,
    done_datetime INT NOT NULL,
    target_section_count INT,
    status INT NOT NULL
)
");
        connection.Execute(@"
CREATE TABLE player_item_auto_collection_entries (
    id INTEGER PRIMARY KEY NOT NULL,
    player_item_auto_collection_id INT NOT NULL,
    item_id INT NOT NULL,
    expectation_per_section REAL NOT NULL,
    variance_per_section REAL NOT NULL,
    guaranteed_minimum_quantity INT NOT NULL,
    settled_result INT
)
");

        return new string[]{
            "item_auto_collectors"
        };
    }

    /// <summary>
    /// Existing balance_settings rows read 0 in is_billing_exit.
    /// </summary>
    [MigrationMethod("109", "110")]
    private static string[] MigrateFrom_109_To_110(TallaZa.Data.SQLite.SQLiteConnection connection) { 
        connection.Execute("ALTER TABLE balance_settings ADD is_billing_exit INT NOT NULL DEFAULT 0");
        return new string[]{
            "balance_settings"
        };
    }

    /// <summary>
    /// Creates npc_cloth_changes with required cloth ids, price and sort order, and returns it.
    /// </summary>
    [MigrationMethod("110", "111")]
    private static string[] MigrateFrom_110_To_111(TallaZa.Data.SQLite.SQLiteConnection connection) {
        connection.Execute(@"
CREATE TABLE npc_cloth_changes (
    id INTEGER PRIMARY KEY NOT NULL,
    character_id INT NOT NULL,
    body_id INT NOT NULL,
    head_cloth_id INT NOT NULL,
    body_cloth_id INT NOT NULL,
    foot_cloth_id INT NOT NULL,
    price INT NOT NULL,
    price_type INT NOT NULL,
    sort_no INT NOT NULL
)
");

        return new string[]{
            "npc_cloth_changes"
        };


    }

    /// <summary>
    /// Every part column is nullable, so a row can hold custom values for only some parts.
    /// </summary>
    [MigrationMethod("111", "112")]
    private static string[] MigrateFrom_111_To_112(TallaZa.Data.SQLite.SQLiteConnection connection) {
        // NPCのカスタム部分保存
        connection.Execute(@"
CREATE TABLE player_npc_custom_parts (
    id INTEGER PRIMARY KEY NOT NULL,
    character_id INT NOT NULL,
    body_id INT NULL,
    head_cloth_id INT NULL,
    body_cloth_id INT NULL,
    foot_cloth_id INT NULL
)
");


        return new string[]{
            "player_npc_custom_parts"
        };
    }
    /// <summary>
    /// Creates resource_products and player_resource_injection_slots and returns both names.
    /// </summary>
    [MigrationMethod("112", "113")]
    private static string[] MigrateFrom_112_To_113(TallaZa.Data.SQLite.SQLiteConnection connection) {
        // リソース仕立て屋
        connection.Execute(@"
CREATE TABLE resource_products (
    id INTEGER PRIMARY KEY NOT NULL,
    name TEXT NOT NULL,
    slot INT NOT NULL,
    asset_bundle_id INT NULL,
    price INT NOT NULL,
    description TEXT NOT NULL,
    menu_image_sprite_id INT NOT NULL,
    scene_id INT NOT NULL,
    sort_no INT NOT NULL,
    done_message TEXT NOT NULL
)
");
        connection.Execute(@"
CREATE TABLE player_resource_injection_slots (
    id INTEGER PRIMARY KEY NOT NULL,
    slot INT NOT NULL,
    asset_bundle_id INT NULL
)
");

        return new string[]{
            "resource_products",
            "player_resource_injection_slots"
        };
    }

    /// <summary>
    /// Last step of the chain: its ToVersion "114" equals the appVersion in Migrate, so the loop
    /// stops after it.
    /// </summary>
    [MigrationMethod("113", "114")]
    private static string[] MigrateFrom_113_To_114(TallaZa.Data.SQLite.SQLiteConnection connection) {
        connection.Execute(@"
CREATE TABLE fireworks
(
    id INTEGER PRIMARY KEY NOT NULL,
    firework_set_id int NOT NULL,
    asset_bundle_id int NOT NULL,
    resource_name varchar(255) NOT NULL,
    created datetime,
    modified datetime
)");

        connection.Execute(@"
CREATE TABLE firework_sets
(
    id INTEGER PRIMARY KEY NOT NULL,
    max_number_of_appearing int NOT NULL,
    show_start_datetime datetime NOT NULL,
    show_end_datetime datetime NOT NULL,
    created datetime,
    modified datetime
)");

        return new string[] { 
            "fireworks",
            "firework_sets"
        };
    }

    /// <summary>
    /// Moves save files from the old SE9IOHelper location into the current layout once, guarded by
    /// a marker file. With no old folder it does nothing; with the marker present it only removes
    /// the leftover old folder. Otherwise: copy persistent data (a failure rethrows and no marker
    /// is written, so the next call retries), move cache folders (a failure only logs), write the
    /// marker (a failure rethrows), delete the old folder (a failure only logs).
    /// </summary>
    public static void RelocateDataFor1_2_1()
    {
        var relocationCacheFile = SE9IOHelper.GetUserDataPath("save_data_relocated");
        var oldDir = SE9IOHelper._GetOldSavablePath(string.Empty);
        // The old folder is checked before the marker, so a device that never had the old layout
        // needs no marker at all.
        if (!Directory.Exists(oldDir))
        {
            return;
        }
        // The marker is written before the old folder is deleted, so a run stopped between the two
        // is completed here on the next call.
        if (File.Exists(relocationCacheFile)){
            // すでにリロケーションしてるがフォルダが消し切られていない場合は消しておく
            if (Directory.Exists(oldDir)){
                try{
                    Directory.Delete(oldDir, true);
                } catch (Exception e){
                    Debug.LogException(e);
                }
            }
            return;
        }
        Debug.Log("execute savedata relocation for 1.2.1");
        
        try {
            // Persistent data is copied, not moved, so the old folder still holds everything if
            // this throws.
            RelocatePersistentDataFor1_2_1(oldDir);
        } catch {
            Debug.LogError("failed to relocate persistent data.");
            throw;
        }
        
        try {
            // Cache data counts as optional: a failure is logged, and the relocation still counts
            // as done once the marker is written.
            RelocateCacheDataFor1_2_1(oldDir);
        } catch (Exception e){
            Debug.LogException(e);
            Debug.LogWarning("failed to relocate cache data.");
        }
        
        try {
            // Only the file's existence is checked later; it is created empty.
            File.Create(relocationCacheFile);
        } catch {
            Debug.LogError("failed to create file to mark as relocated.");
            throw;
        }
        try {
            // Checked again, since the cache relocation above may already have removed what it
            // moved out of this folder.
            if (Directory.Exists(oldDir)){
                Directory.Delete(oldDir, true);
            }
        } catch (Exception e){
            Debug.LogException(e);
            Debug.LogWarning("failed to delete old savedata directory.");
        }

    }

    /// <summary>
    /// Stages the database files and every top-level .xml file from the old folder in a temporary
    /// folder, then replaces the whole user data folder with it. Missing source files are skipped,
    /// so the result holds only what existed. Anything already in the user data folder is deleted
    /// before the move, including files not named in the list.
    /// </summary>
    static void RelocatePersistentDataFor1_2_1(string oldDir)
    {
        List<string> files = new List<string>
        {
            "global.db",
            "global-enc.db",
            "global.db-journal"
        };
        try
        {
            // GetFiles("*") lists only the folder's top level and does not search subfolders. An
            // IOException here, which includes a missing folder, is logged, and the fixed database
            // names are still tried.
            files.AddRange(
                new DirectoryInfo(oldDir).GetFiles("*")
                    .Where(fn=>fn.Name.EndsWith(".xml"))
                    .Select(x=>x.Name)
                    .ToList());
        }
        catch (System.IO.IOException e)
        {
	        Debug.Log(e);
        }

        // The staging folder sits under Unity's temporaryCachePath. A staging folder left by an
        // earlier interrupted call is removed first, so no stale file is carried over.
        var tmp = Path.Combine(UnityEngine.Application.temporaryCachePath, "Persistent.tmp");
        if(Directory.Exists(tmp)){
            Directory.Delete(tmp, true);
        }
        Directory.CreateDirectory(tmp);
        foreach(var fileName in files){
            var from = Path.Combine(oldDir, fileName);
            var to = Path.Combine(tmp, fileName);
            if(File.Exists(to)){
                File.Delete(to);
            }
            if(File.Exists(from)){
                // Copy with overwrite set to true, so a file already at the staging path is
                // replaced.
                File.Copy(from, to, true);
            }
        }

        var dstDir = SE9IOHelper.GetUserDataPath(string.Empty);
        // Directory.Move needs a destination that does not exist, so the current user data folder
        // is removed first.
        if(Directory.Exists(dstDir)){
            Directory.Delete(dstDir, true);
        }
        // The staged files reach dstDir in a single folder move rather than one copy per file.
        Directory.Move(tmp, dstDir);
    }


    /// <summary>
    /// Moves three named cache folders from the old location into SE9IOHelper's cache path. For
    /// each name the destination folder is deleted first, even when the old folder does not exist,
    /// so afterwards the destination holds either the moved folder or nothing under that name.
    /// </summary>
    static void RelocateCacheDataFor1_2_1(string oldDir)
    {
        List<string> dirs = new List<string>{
            "AssetBundle",
            "log",
            "LineProfileImage"
        };

        var dstDir = SE9IOHelper.GetCachePath(string.Empty);
        // The cache root is created if missing, because Directory.Move requires the destination's
        // parent folder to exist.
        if(!Directory.Exists(dstDir)){
            Directory.CreateDirectory(dstDir);
        }
        foreach(var dirName in dirs){
            var from = Path.Combine(oldDir, dirName);
            var to = Path.Combine(dstDir, dirName);
            if(Directory.Exists(to)){
                Directory.Delete(to, true);
            }
            if(Directory.Exists(from)){
                Directory.Move(from, to);
            }
        }
    }

    /// <summary>
    /// Copies rows between tables by column name, using one list for both sides. Example: columns
    /// {"id", "title"} with missions and new_missions give "INSERT INTO new_missions (id,title)
    /// SELECT id,title FROM missions". Destination columns not in the list take their defaults, and
    /// names are inserted unquoted.
    /// </summary>
    public static void CopyTable(SQLiteConnection connection, string srcTable, string dstTable, string[] columns) {
        connection.Execute(string.Format("INSERT INTO {0} ({1}) SELECT {1} FROM {2}", dstTable, string.Join(",", columns), srcTable));
    }

    /// <summary>
    /// Moves asset bundle files from the cache path to the support data path, then removes the old
    /// folder. With no old folder it returns at once.
    /// </summary>
    public static void RelocateAssetBundlesInCacheDir() {
        var oldDir = SE9IOHelper.GetCachePath("AssetBundle");
        if(!Directory.Exists(oldDir)) {
            return;
        }
        var newDir = SE9IOHelper.GetSupportDataPath("AssetBundle");
        // Creating the new folder happens outside the try, so a failure here reaches the caller
        // instead of being logged.
        if(!Directory.Exists(newDir)) {
            Directory.CreateDirectory(newDir);
        }
        try {
            foreach(var bundle in Directory.GetFiles(oldDir)) {
                var dstPath = Path.Combine(newDir, Path.GetFileName(bundle));
                // A file whose name already exists in the new folder is not moved. It is removed
                // with the old folder below, so the copy already in the new folder is kept.
                if(!File.Exists(dstPath)) {
                    File.Move(bundle, dstPath);
                }
            }
            // The recursive delete also removes any subfolders, whose contents were never moved
            // because GetFiles lists only top-level files.
            Directory.Delete(oldDir, true);
            Debug.Log(string.Format("move asset bundles from {0} to {1}", oldDir, newDir));
        } catch(Exception e) {
            Debug.LogWarning(e.Message);
            Debug.LogWarning("failed to relocate asset bundles");
        }
    }
}
