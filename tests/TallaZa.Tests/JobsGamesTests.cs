using System;
using System.Linq;
using TallaZa.Data;
using TallaZa.SlotMachine;
using UnityEngine;
using Xunit;

namespace TallaZa.Tests
{
    /// <summary>
    /// Games of chance and mini-games (jobs 18-24) through their own rules, on a game context built from
    /// entity lists and handed to LSGameManager (ManagersTests.NewGame).
    /// </summary>
    [Collection("Engine")]
    public class JobsGamesTests
    {
        /// <summary>The player's activity records, which the jobs count for missions.</summary>
        internal static void Activities(StreetContext street)
        {
            street.PlayerActivities = new PlayerActivitySet(street);
            street.PlayerActivityHistories = new PlayerActivityHistorySet(street);
            street.PlayerMissions = new PlayerMissionSet(street);
        }

        [Fact]
        public void TakarakujiTicketsBoughtWithCoinsGetNumbersOfTheEntry()
        {
            var game = ManagersTests.NewGame();
            var street = game.Street;
            var lottery = new TakarakujiEvent {
                Id = 4, TicketPrice = 300, MaxPurchasableCount = 10,
                SaleStartDatetime = DateTime.Now.AddDays(-1), SaleEndDatetime = DateTime.Now.AddDays(1),
            };
            game.TakarakujiEvents = new TakarakujiEventSet(game, new[] { lottery });
            street.PlayerTakarakujiEvents = new PlayerTakarakujiEventSet(street);
            // The entry the server gave (MakeTakarakujiEventEntryAPI).
            street.PlayerTakarakujiEvents.Get(lottery, createIfNotExists: true).EntryId = 12;
            street.PlayerTakarakujiTickets = new PlayerTakarakujiTicketSet(street);
            Activities(street);
            game.Player.AddCoin(1000, "TEST");

            PlayerTakarakujiTicket[] tickets;
            PlayerTakarakujiTicketSet.CauseCantPurchase cause;
            Assert.True(street.PlayerTakarakujiTickets.Purchase(lottery, 3, out tickets, out cause));
            foreach (var ticket in tickets) ticket.GenerateNumber();

            Assert.Equal(100, game.Player.Coin);
            Assert.Equal(3, street.PlayerTakarakujiTickets.CountPurchasedOfEvent(4));
            Assert.All(tickets, t => Assert.True(t.IsNumberGenerated));
            Assert.Equal(3, tickets.Select(t => t.SetNumber + t.Number).Distinct().Count());

            Assert.False(street.PlayerTakarakujiTickets.Purchase(lottery, 1, out tickets, out cause));
            Assert.Equal(PlayerTakarakujiTicketSet.CauseCantPurchase.ShortOfCoin, cause);
            Assert.Equal(100, game.Player.Coin);
        }

        [Fact]
        public void ASlotMachineLineOfOneSymbolPaysItsPrizeTimesTheBet()
        {
            var game = ManagersTests.NewGame();
            game.SlotMachineSettingSet = new SlotMachineSettingSet(game, new[] { new SlotMachineSettings { Id = 1, BetUnit = 10, MaxBetCount = 3 } });
            game.SlotMachineSymbols = new SlotMachineSymbolSet(game, new[] {
                new SlotMachineSymbol { Id = 1, Name = "A", PrizeType = LSReceivableRewardType.Coin, PrizeQuantity = 50, PrizeRank = 1 },
                new SlotMachineSymbol { Id = 2, Name = "B", PrizeType = LSReceivableRewardType.Coin, PrizeQuantity = 70, PrizeRank = 2 },
                new SlotMachineSymbol { Id = 3, Name = "C", PrizeType = LSReceivableRewardType.Coin, PrizeQuantity = 90, PrizeRank = 3 },
            });
            game.SlotMachineOmenEffects = new SlotMachineOmenEffectSet(game);
            game.Sprites = new SpriteSet(game);

            var prefab = new GameObject("slot");
            prefab.SetActive(false);
            var machine = prefab.AddComponent<SlotMachine.SlotMachine>();
            machine.reels = new SlotMachine.SlotMachine.ReelSet { reels = new Reel[9] };
            for (int i = 0; i < 9; i++) {
                var reelObject = new GameObject("reel" + i);
                reelObject.transform.parent = prefab.transform;
                var reel = reelObject.AddComponent<Reel>();
                reel.slot = machine;
                reel.uiSymbols = Enumerable.Range(0, 3).Select(_ => new GameObject("symbol").AddComponent<UISprite>()).ToArray();
                reel.initialSpeed = 5; reel.powerToAccelerate = 10; reel.maxSpeed = 20; reel.powerToStop = -20; reel.overrunToStop = 0.5f;
                machine.reels.reels[i] = reel;
            }
            machine.minStopInterval = machine.maxStopInterval = 0.2f;
            machine.lastReelMinStopIntervalAfterOthers = machine.lastReelMaxStopIntervalAfterOthers = 0.2f;
            prefab.SetActive(true);
            machine.Initialize(game.Street);
            machine.Bet = 2;
            EngineLoop.Step();

            Assert.True(machine.Roll());
            machine.StopWith(new[,] { { "A", "A", "A" }, { "B", "C", "B" }, { "C", "B", "C" } });
            Assert.True(EngineLoop.RunUntil(() => !machine.IsRolling, 3000));

            Assert.Equal(100, game.Player.Coin);
            Assert.Equal("A", machine.reels[0, 1].CenterSymbol.Name);
        }
    }
}
