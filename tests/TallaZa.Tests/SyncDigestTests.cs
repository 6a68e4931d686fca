using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace TallaZa.Tests
{
    /// <summary>
    /// The master data sync sends the server the digest it last got for each table, kept in the
    /// user data folder: the digests must come back after a restart, and a reset table must come
    /// back empty so that it is fetched again in full.
    /// (In the Boot collection: the data folder is process-wide.)
    /// </summary>
    [Collection("Boot")]
    public class SyncDigestTests
    {
        [Fact]
        public void DigestsSurviveARestartAndAResetTableIsFetchedAgain()
        {
            Environment.SetEnvironmentVariable("TALLAZA_DATA_DIR", Path.Combine(Path.GetTempPath(), "tallaza-sync-" + Guid.NewGuid().ToString("N")));
            var sync = SyncDataManager.Instance;
            sync.ResetSyncData();

            sync.Save(new Dictionary<string, string> { { "items", "d1" }, { "buildings", "d2" } }, "ja");
            sync.GetSyncData(forceReload: true);
            Assert.Equal("d1", sync.GetLastDigest("items"));
            Assert.Equal("ja", sync.GetSyncData().languageCode);

            sync.ResetLastDigest("items");
            sync.GetSyncData(forceReload: true);
            Assert.Equal(string.Empty, sync.GetLastDigest("items"));
            Assert.Equal("d2", sync.GetLastDigest("buildings"));
        }
    }
}
