using UnityEngine;
using Xunit;

namespace TallaZa.Tests
{
    /// <summary>
    /// The town's music across a scene change, with the two calls LSGameManager.SwitchScene makes:
    /// ClearBGMQueue then PlayCurrentBGM stop the track and start the registered one again, while
    /// PlayCurrentBGM alone (the Loft after the Loft) lets the same track play on without a break.
    /// </summary>
    [Collection("Engine")]
    public class SoundTests
    {
        class TownMusic : LSBGMPlayerBase
        {
            public readonly AudioClip Clip = new AudioClip { name = "town", length = 60f };

            public override AudioClip LoadAudioClip()
            {
                return Clip;
            }
        }

        static AudioSource StartMusic(out SoundManager manager, out TownMusic music)
        {
            EngineLoop.Reset();
            LSApplicationSettingsManager.Instance.Settings.SoundBGM = true;
            manager = new GameObject("SoundManager").AddComponent<SoundManager>();
            music = new GameObject("BGM").AddComponent<TownMusic>();
            music.priority = 1;
            music.Play();
            var source = manager.GetComponent<AudioSource>();
            Assert.True(EngineLoop.RunUntil(() => source.isPlaying, 10));
            return source;
        }

        [Fact]
        public void ASceneChangeRestartsTheMusicAndTheLoftKeepsItPlaying()
        {
            SoundManager manager;
            TownMusic music;
            var source = StartMusic(out manager, out music);
            EngineLoop.RunFrames(60);
            Assert.Equal(1f, source.volume);

            // Loft after Loft: only PlayCurrentBGM, so the track is neither stopped nor faded.
            manager.PlayCurrentBGM();
            EngineLoop.RunFrames(2);
            Assert.True(source.isPlaying);
            Assert.Equal(1f, source.volume);

            // Another scene: ClearBGMQueue stops it, PlayCurrentBGM starts it again from silence.
            manager.ClearBGMQueue();
            Assert.False(source.isPlaying);
            manager.PlayCurrentBGM();
            Assert.True(EngineLoop.RunUntil(() => source.isPlaying, 10));
            Assert.Same(music.Clip, source.clip);
            Assert.True(source.volume < 1f);
        }
    }
}
