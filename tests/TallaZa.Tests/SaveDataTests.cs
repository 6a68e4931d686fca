/*
 * Opens the save database as the game does at start, then checks migration, saving and loading of
 * master tables. Start closes any open connection, opens it again, migrates and returns the
 * connection, so each call stands for one launch of the game. StartWithStreet also loads the
 * player and OtherStatus tables. NoSaveFile is shared with JobsTownBuildingTests so that their
 * towns also begin without a save file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TallaZa.Data;
using TallaZa.Data.SQLite;
using UnityEngine;
using Xunit;

namespace TallaZa.Tests
{
    /// <summary>
    /// The save data at start, as LSGameManager._Start does it: the save database opened from a data folder with no
    /// save file and migrated; the player's street saved through GameContext.SaveChanges and read back after the
    /// database is reopened; a master table replaced by SyncDataWriter from a sync reply and loaded through its set, its
    /// rows as the classes their single-table-inheritance column names.
    /// (In the Boot collection: the save connection is one per process.)
    /// </summary>
    [Collection("Boot")]
    public sealed class SaveDataTests : IDisposable
    {
        readonly string root = Path.Combine(Path.GetTempPath(), "tallaza-save-" + Guid.NewGuid().ToString("N"));

        public SaveDataTests()
        {
            // This is set before anything opens the save database.
            Environment.SetEnvironmentVariable("TALLAZA_DATA_DIR", root);
            // A new player asks the platform SDK for the device's region: the bridge object is in the scene, as at start.
            EngineLoop.Reset();
            new UnityEngine.GameObject("HSPUnityPluginController").AddComponent<HSPUnityPluginController>();
            NoSaveFile();
        }

        /// <summary>The provider fixes its paths once per process: start from no save file there.</summary>
        internal static void NoSaveFile()
        {
            // The connection is closed first so that no open connection holds the files being
            // deleted.
            SaveDataConnectionProvider.Close();
            var path = SaveDataConnectionProvider.SAVE_DATA_PATH;
            // The folder is created first because File.Delete throws when the folder is missing
            // but not when only the file is.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // SQLite's write-ahead log and shared-memory files are removed with the main file, so
            // nothing of an earlier database is left beside it.
            foreach (var f in new[] { path, path + "-wal", path + "-shm" }) File.Delete(f);
        }

        public void Dispose()
        {
            // The connection is closed before the folder is deleted.
            SaveDataConnectionProvider.Close();
            try { Directory.Delete(root, true); } catch (IOException) { }
        }

        /// <summary>
        /// Closing first means the next open reads what the last launch saved.
        /// </summary>
        static SQLiteConnection Start()
        {
            SaveDataConnectionProvider.Close();
            SaveDataConnectionProvider.Open(true);
            LSSaveDataMigrator.Migrate();
            return SaveDataConnectionProvider.Get();
        }

        static GameContext StartWithStreet()
        {
            var game = new GameContext(Start());
            game.Street.Load<Player>();
            game.Street.Load<OtherStatus>();
            return game;
        }

        [Fact]
        public void FirstStartCreatesEveryMappedTableAndASecondStartMigratesNothing()
        {
            var db = Start();
            // A fresh database is migrated to version 114.
            Assert.Equal("114", LSSaveDataMigrator.LoadVersion(db));
            var tables = db.FetchTableNames();
            // Every property marked with DbEntitySetPropertyAttribute on GameContext and
            // StreetContext maps to a table name, and any table the migration didn't create is
            // collected here.
            var missing = typeof(GameContext).GetProperties().Concat(typeof(StreetContext).GetProperties())
                .Where(p => p.GetCustomAttributes(typeof(DbEntitySetPropertyAttribute), true).Length > 0)
                .Select(p => EntityUtils.GetTableNameFromEntityType(EntityUtils.GetEntityTypeFromEntitySetType(p.PropertyType)))
                .Where(name => !tables.Contains(name))
                .ToList();
            Assert.Empty(missing);

            // SQLite raises schema_version on every schema change. An unchanged value after a
            // second start means the migration changed nothing.
            var schema = db.ExecuteScalar<long>("PRAGMA schema_version");
            db = Start();
            Assert.Equal(schema, db.ExecuteScalar<long>("PRAGMA schema_version"));
            Assert.Equal("114", LSSaveDataMigrator.LoadVersion(db));
        }

        [Fact]
        public void PlayerChangedAndSavedReadsBackAfterReopening()
        {
            var game = StartWithStreet();
            // Registering with playerID 42 gives the player id 42. The player is saved once before
            // the changes below.
            var player = game.Players.Create(new PlayerRegistrationData { playerID = "42", installKey = "key" });
            game.SaveChanges(true);

            player.Name = "Tallan";
            // The second amount, 30, comes back as PayCoin.
            player.AddCoin(120, 30, "TEST");
            game.Street.OtherStatus.StartGameNumber++;
            game.SaveChanges(true);

            // A new context on a reopened connection, so everything read here comes from the saved
            // database.
            var again = StartWithStreet();
            var read = again.Player;
            Assert.NotNull(read);
            Assert.Equal(42, read.Id);
            Assert.Equal("Tallan", read.Name);
            Assert.Equal(player.Coin, read.Coin);
            Assert.Equal(30, (int)read.PayCoin);
            var launched = player.InitialLaunchDatetime;
            // The saved time keeps whole seconds: the expected value drops the ticks below a
            // second, so 12:00:05.678 reads back as 12:00:05.
            Assert.Equal(launched.AddTicks(-(launched.Ticks % TimeSpan.TicksPerSecond)), read.InitialLaunchDatetime);
            Assert.Equal(game.Street.OtherStatus.StartGameNumber, again.Street.OtherStatus.StartGameNumber);
        }

        [Fact]
        public void MasterTableWrittenBySyncDataWriterLoadsThroughItsSet()
        {
            var game = new GameContext(Start());
            var fields = new List<string> { "id", "level", "experience_or_fill_count", "max_residents", "required_hearts_for_festa",
                "deleted", "rewards_coin", "rewards_marble", "rewards_heart", "created", "modified" };
            // The values in each row follow the order of the field list.
            SyncDataWriter.Write(new[] { new SyncDataWriter.Entry("level_players", typeof(LevelPlayer), fields, new List<IList<object>> {
                new List<object> { 9L, 9L, 900L, null, null, 0L, null, null, null, "2014-01-01 00:00:00", "2014-01-01 00:00:00" },
            }) });
            // A second write to the same table replaces its rows. After loading, the level-9 row
            // from the first write is gone and 2 rows remain.
            SyncDataWriter.Write(new[] { new SyncDataWriter.Entry("level_players", typeof(LevelPlayer), fields, new List<IList<object>> {
                new List<object> { 1L, 1L, 0L, 3L, null, 0L, 100L, null, null, "2015-03-01 12:00:05", "2015-03-01 12:00:05" },
                new List<object> { 2L, 2L, 10L, 4L, 5L, 0L, null, 2L, null, "2015-03-01 12:00:05", "2015-03-02 08:30:00" },
            }) });

            game.Load<LevelPlayer>();
            Assert.Equal(2, game.LevelPlayers.Count);
            Assert.Null(game.LevelPlayers.FindByLevel(9));
            // The nullable reward column reads back as 100 where the row had a value and as null
            // where it had none.
            Assert.Equal(100, (int)game.LevelPlayers.FindByLevel(1).RewardsCoin.Value);
            var two = game.LevelPlayers.FindByLevel(2);
            Assert.Equal(10, two.ExperienceOrFillCount);
            Assert.Null(two.RewardsCoin);
            // The created string is read back as a DateTime.
            Assert.Equal(new DateTime(2015, 3, 1, 12, 0, 5), two.Created);
        }

        [Fact]
        public void RowsOfATableOfSeveralClassesLoadAsTheClassTheirColumnNames()
        {
            var game = new GameContext(Start());
            var fields = new List<string> { "id", "name", "clothes_type", "clothes_class", "status", "deleted", "price", "sort_no", "price_type", "language_mask", "created", "modified",
                "is_available_with_character_creation", "is_available_with_random_cloth_change", "is_available_with_normal_cloth_change" };
            // The two rows differ only in clothes_class, name, price and sort_no. The set builds
            // HatClothTableItem for clothes_class 1 and BodyClothTableItem for clothes_class 2.
            SyncDataWriter.Write(new[] { new SyncDataWriter.Entry("clothes", typeof(Cloth), fields, new List<IList<object>> {
                new List<object> { 1L, "cap", 3L, 1L, 1L, 0L, 50L, 1L, 2L, -1L, "2015-01-01 00:00:00", "2015-01-01 00:00:00", 0L, 0L, 1L },
                new List<object> { 2L, "dress", 3L, 2L, 1L, 0L, 100L, 2L, 2L, -1L, "2015-01-01 00:00:00", "2015-01-01 00:00:00", 0L, 0L, 1L },
            }) });

            game.Load<Cloth>();
            Assert.IsType<HatClothTableItem>(game.Clothes.Get(1));
            Assert.IsType<BodyClothTableItem>(game.Clothes.Get(2));
        }
    }
}
