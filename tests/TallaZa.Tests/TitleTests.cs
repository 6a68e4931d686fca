using System;
using System.IO;
using TallaZa.Start;
using UnityEngine;
using Xunit;

namespace TallaZa.Tests
{
    /// <summary>
    /// The title screen of the main scene as the start loads it: LSTitleSplash keeps its start button hidden until the
    /// game shows it, and the player taps it once when it appears.
    /// </summary>
    [Collection("Boot")]
    public sealed class TitleTests : IDisposable
    {
        readonly string root = Path.Combine(Path.GetTempPath(), "tallaza-title-" + Guid.NewGuid().ToString("N"));

        public TitleTests()
        {
            Environment.SetEnvironmentVariable("TALLAZA_DATA_DIR", root);
        }

        public void Dispose()
        {
            GamePlayer.RealTime = true;
            EngineLoop.Reset();
            try { Directory.Delete(root, true); } catch (IOException) { }
        }

        [Fact]
        public void TheStartButtonIsTappedOnceWhenTheTitleShowsIt()
        {
            GamePlayer.RealTime = false;
            GamePlayer.Launch();
            var title = UnityEngine.Object.FindObjectOfType<LSTitleSplash>();
            int taps = 0;
            title.OnGameStartButtonClick += _ => taps++;

            GamePlayer.RunUntil(() => false, 10);
            Assert.False(title.IsGameStartButtonActive);
            Assert.Equal(0, taps);

            title.SetGameStartButtonActive(true);
            GamePlayer.RunUntil(() => false, 10);
            Assert.Equal(1, taps);
        }
    }
}
