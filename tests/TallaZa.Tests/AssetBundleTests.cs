using System;
using System.IO;
using EVVEVEX.Promise;
using Ionic.Zlib;
using UnityEngine;
using Xunit;

namespace TallaZa.Tests
{
    /// <summary>
    /// The asset bundle store the downloads rest on: an imported bundle is on disk and loads, the
    /// newest version is the one loaded, and cleanup drops versions older than the master data.
    /// (In the Boot collection: the data folder is process-wide.)
    /// </summary>
    [Collection("Boot")]
    public class AssetBundleTests
    {
        static byte[] Compressed(byte[] data)
        {
            using (var output = new MemoryStream())
            {
                using (var zlib = new ZlibStream(output, CompressionMode.Compress))
                {
                    zlib.Write(data, 0, data.Length);
                }
                return output.ToArray();
            }
        }

        static void Import(string name, int version)
        {
            var import = SE9AssetBundleManager.Import(0, name, version, Compressed(new byte[] { 1, 2, 3, 4 }));
            // The import runs on the worker's thread; frames pass while it works.
            Assert.True(EngineLoop.RunUntil(() => { System.Threading.Thread.Sleep(5); return import.State != PromiseState.Pending; }, 1000));
            Assert.True(import.State == PromiseState.Resolved, "import: " + import.Error);
        }

        [Fact]
        public void ImportedBundlesLoadNewestAndCleanupDropsPastVersions()
        {
            Environment.SetEnvironmentVariable("TALLAZA_DATA_DIR", Path.Combine(Path.GetTempPath(), "tallaza-ab-" + Guid.NewGuid().ToString("N")));
            EngineLoop.Reset();

            Import("town_shop", 1);
            Import("town_shop", 2);
            Assert.True(SE9AssetBundleManager.IsDownloaded("town_shop", 1));

            var loaded = SE9AssetBundleManager.Load("town_shop");
            Assert.NotNull(loaded);
            Assert.Equal(2, loaded.Version);

            SE9AssetBundleManager.UnloadAll(true);
            SE9AssetBundleManager.Cleanup(new SE9AssetBundleManager.DeleteThePastVersion(new[] { new AssetBundleData { Name = "town_shop", Version = 2 } }));
            Assert.False(SE9AssetBundleManager.IsDownloaded("town_shop", 1));
            Assert.True(SE9AssetBundleManager.IsDownloaded("town_shop", 2));
        }
    }
}
