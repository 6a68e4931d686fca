/*
 * Each test builds a fresh game with ManagersTests.NewGame, replaces only the entity sets it needs
 * with small hand-made lists, and then calls game code directly. The cloth test buys a coin-priced
 * coat, then tries to buy it again, checking the balance and what the resident wears each time.
 * The clock test opens LSClockPanel and steps the engine once. It then checks which dials show as
 * complete and which hint a dial number brings up in LSHintDialog.
 */
using System;
using TallaZa.Data;
using Xunit;

namespace TallaZa.Tests
{
    /// <summary>
    /// The town's residents (jobs 16, 17) on a game context built from entity lists and handed to LSGameManager
    /// (ManagersTests.NewGame).
    /// </summary>
    [Collection("Engine")]
    public class JobsResidentsTests
    {
        [Fact]
        public void AClothBoughtWithCoinsIsPaidForAndWorn()
        {
            var game = ManagersTests.NewGame();
            var street = game.Street;
            // The coat costs 200 coins; with the 250 added below, one purchase leaves 50.
            var coat = new BodyClothTableItem { Id = 5, ClothClass = clothes_clothes_class.BodyCloth, PriceType = clothes_price_type.Coin, Price = 200 };
            game.Clothes = new ClothSet(game, new Cloth[] { coat });
            var resident = new PlayerNonThemeCharacterTableItem { Id = 1, PlayerId = 1 };
            street.PlayerCharacters = new PlayerCharacterSet(street, new PlayerCharacter[] { resident });
            game.Player.AddCoin(250, "TEST");

            // A purchase charges the player and dresses the resident: 250 − 200 = 50 coins, and
            // BodyClothId becomes the coat's Id 5.
            Assert.True(coat.BuyByCoin(game.Player, resident));
            Assert.Equal(50, game.Player.Coin);
            Assert.True(resident.Wears(coat));
            Assert.Equal(5, resident.BodyClothId);

            // With the coat taken off, a second purchase with 50 coins against a price of 200 must
            // return false, charge nothing and leave the coat unworn.
            resident.BodyClothId = null;
            Assert.False(coat.BuyByCoin(game.Player, resident));
            Assert.Equal(50, game.Player.Coin);
            Assert.False(resident.Wears(coat));
        }
    
        [Fact]
        public void LewisClockMarksTheDialsWhoseItemIsHeldAndHintsTheOthers()
        {
            var game = ManagersTests.NewGame();
            var street = game.Street;
            JobsGamesTests.Windows(typeof(LSClockPanel), typeof(LSHintDialog));
            // Dial 1 needs item 40 and dial 2 needs item 41; the player holds only item 40 (set
            // below), so exactly one dial counts as completed.
            game.ClockDials = new ClockDialSet(game, new[] { new ClockDial { Id = 1, ItemId = 40, ClockNo = 1 }, new ClockDial { Id = 2, ItemId = 41, ClockNo = 2 } });
            // The hint of the highest priority whose mission is done.
            game.ClockDialMessages = new ClockDialMessageSet(game, new[] {
                new ClockDialMessage { Id = 1, ClockDialId = 2, HintMessage = "not yet", RequiredMissionId = 8, Priority = 3 },
                new ClockDialMessage { Id = 2, ClockDialId = 2, HintMessage = "by the river", RequiredMissionId = 7, Priority = 2 },
                new ClockDialMessage { Id = 3, ClockDialId = 2, HintMessage = "somewhere", RequiredMissionId = 7, Priority = 1 },
            });
            game.Missions = new MissionSet(game, new[] { new Mission { Id = 7, LanguageMask = new LSLanguageMask(1) } });
            // Mission 7 is completed, while mission 8 appears in neither list, so message 1 is
            // out. Of messages 2 and 3, priority 2 is the highest, so "by the river" is the
            // expected hint.
            street.PlayerMissions = new PlayerMissionSet(street, new[] { new PlayerMission { Id = 1, MissionId = 7, Status = player_missions_status.Completed } });
            street.PlayerItems = new PlayerItemSet(street, new[] { new PlayerItem { Id = 1, PlayerId = 1, ItemId = 40, Quantity = 1 } });

            // The resident's panel (LSPanelResident.OnClockClick) opens the clock.
            var clock = SE9UIManager.CreateWindow<LSClockPanel>();
            // The panel's two dial views; as the assertions show, clockItem[0] reflects dial
            // ClockNo 1 and clockItem[1] reflects ClockNo 2.
            clock.clockItem = new[] { Dial(), Dial() };
            Assert.True(SE9UIManager.ShowWindow(clock));
            // One engine step runs after ShowWindow; the marker assertions below expect the panel
            // to have set the markers by then.
            UnityEngine.EngineLoop.Step();

            Assert.Equal(1, game.ClockDials.CountCompleted(street));
            Assert.True(clock.clockItem[0].completeItem.activeSelf);
            Assert.False(clock.clockItem[1].completeItem.activeSelf);
            Assert.True(clock.clockItem[1].unfinished.activeSelf);

            // A dial's number (a UIButtonMessage) asks for its hint.
            clock.SendMessage("OnClockNumber", "2");
            // The string "2" selects dial ClockNo 2, the dial the three messages above belong to.
            Assert.Equal("by the river", SE9UIManager.GetShownWindow<LSHintDialog>().hintMessageLabel.text);
        }

        /// <summary>
        /// A dial view with its two marker objects, completeItem and unfinished, whose active state
        /// the assertions read.
        /// </summary>
        static ClockItemParameter Dial()
        {
            var dial = new UnityEngine.GameObject("dial").AddComponent<ClockItemParameter>();
            dial.completeItem = new UnityEngine.GameObject("complete");
            dial.unfinished = new UnityEngine.GameObject("unfinished");
            return dial;
        }
    }
}
