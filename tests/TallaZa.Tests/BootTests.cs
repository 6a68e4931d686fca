using System;
using Xunit;

namespace TallaZa.Tests
{
    /// <summary>
    /// The start as a player's launches of the app: each start is its own process (the start program, which loads the
    /// main scene, taps the start button and skips the opening), against the game server stand-in, also a process, on a
    /// fresh phone. The first start registers the player and plays in the Loft; a second start finds the registered
    /// player; with the server gone the starting sequence goes to its error dialog. Once it plays, the player's actions
    /// come from standard input.
    /// </summary>
    [Collection("Boot")]
    public sealed class BootTests : IDisposable
    {
        readonly StartSession session = new StartSession();

        public void Dispose()
        {
            session.Dispose();
        }

        [Fact]
        public void FirstStartRegistersThePlayerAndPlaysInTheLoft()
        {
            session.StartServer();
            var output = session.Play("");

            Assert.Contains("start: game state Playing", output);
            foreach (var api in new[] { "create_player", "auth", "sync", "save_player_data" })
                Assert.Contains(api, session.Calls());
            var shown = StartSession.Summary(output);
            Assert.Equal("Loft", shown["scene"]);
            Assert.Equal(session.Db("select sum(free_coin + pay_coin) from players"), shown["coins"]);
            Assert.Equal(session.Db("select count(*) from player_buildings"), shown["buildings"]);
        }

        [Fact]
        public void SecondStartFindsTheRegisteredPlayer()
        {
            session.StartServer();
            var first = StartSession.Summary(session.Play(""));
            session.ClearCalls();

            var output = session.Play("");
            Assert.Contains("start: game state Playing", output);
            Assert.DoesNotContain("create_player", session.Calls());
            Assert.Contains("auth", session.Calls());
            Assert.Equal(first, StartSession.Summary(output));
        }

        [Fact]
        public void WithoutTheServerTheStartShowsItsErrorDialog()
        {
            var output = session.Play("", "--seconds", "60");
            Assert.Contains("error occured while launching at CreatePlayer", output);
            Assert.Contains("start: game state Launching", output);
        }

        /// <summary>
        /// The player's actions: the screen and the state are shown, a tap on a thing in the town reaches the game's tap
        /// handler, a tap on nothing is told and the game goes on, and quitting pauses and quits the app.
        /// </summary>
        [Fact]
        public void ThePlayerTapsAndSeesTheScreenAndTheState()
        {
            session.StartServer();
            var output = session.Play("screen\nstate\ntap Nowhere/Button\ntap UI Root (3D)/Panel/Buildings/CanPopItem(Clone)\nstate\nquit\n");

            Assert.Contains("  tap UI Root (3D)/Panel/Buildings/CanPopItem(Clone)", output);
            Assert.Contains("state: game Playing, scene Loft, level 1, coins 0, marbles 0, hearts 0, buildings 1: Loft Workshop 1", output);
            Assert.Contains("start: no object 'Nowhere/Button' on the screen", output);
            Assert.Contains("tapped object = CanPopItem(Clone)", output);
            Assert.True(output.IndexOf("OnApplicationPause", StringComparison.Ordinal) < output.IndexOf("OnApplicationQuit", StringComparison.Ordinal));
            Assert.Contains("start: game state Playing", output);
        }
    }
}
