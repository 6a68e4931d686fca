using System;
using System.Linq;
using TallaZa.Data;
using UnityEngine;
using Xunit;

namespace TallaZa.Tests
{
    /// <summary>
    /// The earning jobs as a new player plays them from the start (StartSession): the taps on the street and on the
    /// screens, then the save and what the start prints.
    /// </summary>
    [Collection("Boot")]
    public sealed class EarningFromTheStartTests : IDisposable
    {
        const string FirstStone = "UI Root (3D)/Panel/Buildings/CanPopItem(Clone)";
        const string Town = "UI Root (3D)/Panel/Buildings/";
        const string Panels = "UI Root (2D)/LSPanelController/";
        readonly StartSession session = new StartSession();

        public void Dispose()
        {
            session.Dispose();
        }

        string Quantity(int itemId)
        {
            return session.Db("select coalesce(sum(quantity), 0) from player_items where item_id = " + itemId);
        }

        [Fact]
        public void TappingTheFirstStonesGathersAStoneATapUntilEachIsUsedUp()
        {
            session.StartServer();
            Func<string, string> tap = stone => "tap " + stone + "\nwait 1\n";
            const string herb = Town + "CanPopItem(Clone)#";
            const string mode = "tap UI Root (2D) Icons/IconsContainer/CCIconPrefab(Clone)\nwait 1\n";

            var output = session.Play(tap(FirstStone) + tap(FirstStone) + tap(FirstStone) + tap(FirstStone)
                + tap(FirstStone + "#2") + tap(FirstStone + "#2") + tap(FirstStone + "#3") + tap(FirstStone + "#3")
                // Sold with the workshop, they buy the Forest's door and there the Continuous Collection Forest.
                + FirstCoins() + "state\n" + Buy(0, 1) + Menu("MapMenu_Click") + "tap UIRoot/Panel/Anchor/LSPanelMapContent[UIWindow]/forestAnimation\nwait 5\n"
                + tap(herb + "3") + Buy(3, 6) + mode + "drag " + herb + "5 30 0\nwait 1\nstate\n");

            // The big stone gives three, the small ones two each; the big stone's fourth tap finds it used up (it never
            // comes back): seven stones, sold (70 each) with the workshop (400).
            Assert.Contains("coins 890,", StartSession.States(output)[0]);
            // The Forest's herbs (drawn by NGUI) are gathered, one tapped and one a finger passes over in the mode.
            Assert.Contains("coins 290, marbles 0, hearts 0, buildings 4: Forest Door 1, Loft Door in Forest 1, Forest Workshop 1, Continuous Collection Forest 1", StartSession.States(output)[1]);
            Assert.Equal("2", Quantity(3));
        }

        [Fact]
        public void TheBagSellsAStoneAndABatchAtEachOpeningAndOffersNoBatchLargerThanItHolds()
        {
            session.StartServer();
            const string bag = "UIRoot/Panel/Anchor/LSPanelItems[UIWindow]/";
            var tap = "tap " + FirstStone + "\nwait 1\n";
            const string open = "tap UI Root (2D)/MainMenuController/MenuRoll_Tap\nwait 1\ntap UI Root (2D)/MainMenuController/ItemMenu_Click\nwait 1\n";
            const string ok = "tap UIRoot/Overlap/Anchor/LSConfirmDialogOverlap[UIWindow]/Ok_Click\nwait 1\n";

            // Opened, the bag sells a stone, then those left at once, and is closed.
            var sell = open + "tap " + bag + "OnSellButtonClick\nwait 1\n" + ok + "state\ntap " + bag + "OnSellALotButtonClick\nwait 1\n";
            const string sellAll = "tap UIRoot/Dialog/Anchor/LSSellALotItemDialog[UIWindow]/SellAllButtonOnClicked\nwait 1\n";
            Func<string, string> small = stone => "tap " + FirstStone + stone + "\nwait 1\ntap " + FirstStone + stone + "\nwait 1\n";

            // Opened a second time (four stones), it sells as the first.
            var output = session.Play(tap + tap + tap + sell + sellAll + ok + "state\ntap " + bag + "Close\nwait 1\n" + small("#2") + small("#3")
                + sell + "screen\n" + sellAll + ok + "state\n");

            Assert.Contains("coins 70,", output);
            var states = StartSession.States(output);
            Assert.Contains("coins 210,", states[1]);
            Assert.Contains("coins 280,", states[2]);
            Assert.Contains("coins 490,", states[3]);
            // Three stones left: selling a lot offers them all, and no batch of five.
            var sellALot = output.Substring(output.IndexOf("> screen"));
            Assert.Contains("LSSellALotItemDialog[UIWindow]/SellAllButtonOnClicked", sellALot);
            Assert.DoesNotContain("Sell5ButtonOnClicked", sellALot);
        }

        [Fact]
        public void TheWorkshopMakesABowlOfTwoStonesAndOffersNoSecondWhileBusyAndShort()
        {
            session.StartServer();
            const string workshop = "tap UI Root (3D)/Panel/Buildings/Loft Workshop\nwait 2\n";
            const string recipe = "UIRoot/Draggable/LSWorkShopListView/grid/0000000/";
            var tap = "tap " + FirstStone + "\nwait 1\n";

            var output = session.Play(tap + tap + tap
                + workshop + "tap UI Root (2D)/LSPanelController/LSPanelWorkShop/OnGenerate_Tap\nwait 2\ntap " + recipe + "GenerateItem\nwait 2\n"
                + workshop + "tap UI Root (2D)/LSPanelController/LSPanelGenerateItemTime/LookMenu_Tap\nwait 2\nscreen\n"
                // The reservation's page opens in its panel; buying one asks for marbles the player has not.
                + "tap UIRoot/Panel/Anchor/LSPanelWorkShopContent[UIWindow]/Close\nwait 1\n" + workshop
                + "tap UI Root (2D)/LSPanelController/LSPanelGenerateItemTime/BuyReservation_Tap\nwait 3\nscreen\n"
                + "tap UIRoot/Panel/Anchor/LSReservationDescriptionPanel[UIWindow]/BuyReservation_Tap\nwait 2\n"
                + "tap UIRoot/Dialog/Anchor/LSConfirmDialog[UIWindow]/Ok_Click\nwait 2\nscreen\nstate\n");

            // Two stones went into the bowl, which is being made (player_items_status.GeneratingItem).
            Assert.Equal("1", Quantity(22));
            Assert.Equal("1", session.Db("select status from player_items where item_id = 190"));
            // Busy, and a stone short: the recipe shows 1/2 and no button to make it.
            var screens = StartSession.Screens(output);
            Assert.Contains("label Count: 1/2", screens[1]);
            Assert.DoesNotContain(recipe + "GenerateItem", screens[1]);
            Assert.Contains("(LSReservationDescriptionPanel, Opened)", screens[2]);
            Assert.Contains("label 1: Error_MarbleMessage", screens[3]);
            Assert.Contains("marbles 0,", StartSession.States(output).Last());
            Assert.Equal("0", session.Db("select count(*) from player_reservation_buildings"));
        }

        /// <summary>The first coins: the stones sold from the bag (210), and the Loft's workshop sold (400).</summary>
        string FirstCoins()
        {
            var tap = "tap " + FirstStone + "\nwait 1\n";
            return tap + tap + tap + Menu("ItemMenu_Click")
                + "tap UIRoot/Panel/Anchor/LSPanelItems[UIWindow]/OnSellALotButtonClick\nwait 1\ntap UIRoot/Dialog/Anchor/LSSellALotItemDialog[UIWindow]/SellAllButtonOnClicked\nwait 1\n"
                + "tap UIRoot/Overlap/Anchor/LSConfirmDialogOverlap[UIWindow]/Ok_Click\nwait 1\ntap UIRoot/Panel/Anchor/LSPanelItems[UIWindow]/Close\nwait 1\n"
                + "tap " + Town + "Loft Workshop\nwait 1\ntap " + Panels + "LSPanelWorkShop/utilityButton\nwait 1\ntap " + Panels + "LSPanelBuildingUtility/trashButton\nwait 1\n"
                + "tap UIRoot/Dialog/Anchor/LSConfirmDialog[UIWindow]/Ok_Click\nwait 1\n";
        }

        static string Menu(string button)
        {
            return "tap UI Root (2D)/MainMenuController/MenuRoll_Tap\nwait 1\ntap UI Root (2D)/MainMenuController/" + button + "\nwait 2\n";
        }

        /// <summary>Buys the shop's item at `index` on tab `tab` (0 shops, 1 houses, 3 special buildings), places it where the shop puts it and waits it built.</summary>
        static string Buy(int tab, int index, int built = 65)
        {
            var item = "UIRoot/Draggable/LSShopScrollListView/grid/" + index.ToString("000");
            return Menu("ShopMenu_Click") + "tap UIRoot/Panel/Anchor/LSShopMenuMainPanel[UIWindow]/tabMenuArea/" + tab.ToString("0000") + "/tabSprite\nwait 2\n"
                + "tap " + item + "/Click\nwait 1\ntap " + item + "/Navigation/navigationObj\nwait 3\n"
                + "tap UIRoot/Panel/Anchor/LSMovingBuildingPanel[UIWindow]/OkClick\nwait 2\nwait " + built + "\n";
        }

        [Fact]
        public void SellingOutANewShopAsksForMarblesThePlayerHasNotAndChangesNothing()
        {
            session.StartServer();

            var output = session.Play(FirstCoins() + Buy(0, 0) + "tap " + Town + "Bellies Shop\nwait 2\ntap " + Panels + "LSPanelShop/OnTapUrikiri\nwait 2\n"
                + "tap UIRoot/Dialog/Anchor/LSConfirmDialog[UIWindow]/Ok_Click\nwait 3\nscreen\nstate\n");

            Assert.Contains("label 1: Error_MarbleMessage", output.Substring(output.LastIndexOf("> screen")));
            Assert.Contains("coins 410, marbles 0, hearts 0, buildings 1: Bellies Shop 1", output.Substring(output.LastIndexOf("> state")));
            Assert.Equal("0", session.Db("select coalesce(income, 0) + coalesce(stock_collection_count, 0) from player_buildings where building_id = 20"));
        }

        [Fact]
        public void ACalledBusComesToItsStopAndItsCallWaitsForTheStopsRecovery()
        {
            session.StartServer();
            const string call = "UI Root (2D) Icons/IconsContainer/callVehicleIconPrefab(Clone)";

            const string visitor = "UI Root (3D)/Panel/Characters/vehiclePassengerPrefab(Clone)";

            // A shop (the Fortune Teller) for the bus's visitors, then the stop.
            var output = session.Play(FirstCoins() + Buy(0, 4) + Buy(3, 0) + "state\nscreen\ntap " + call + "\nwait 2\nscreen\n"
                + "wait 3\ntap " + visitor + "\nwait 60\ntap " + visitor + "\nscreen\n");

            Assert.Contains("coins 10, marbles 0, hearts 0, buildings 2: Fortune Teller 1, Bus Stop 1", output);
            var screens = StartSession.Screens(output);
            Assert.Contains("tap " + call, screens[1]);
            // The bus is in the street, and the stop can't call again before it recovers (300 s).
            Assert.Contains("ForegroundCharacters/Bus", screens[2]);
            Assert.DoesNotContain("tap " + call, screens[2]);
            Assert.Equal("1", session.Db("select count(*) from player_buildings where building_id = 52 and next_recovered_time > created"));
            // Its animation's events: it arrives, lets its visitors off into the street, and leaves; they shop and go.
            var called = output.Substring(output.IndexOf("> tap " + call));
            int arrived = called.IndexOf("Vehicle on arrive."), letOff = called.IndexOf("Vehicle let off passengers"), left = called.IndexOf("Vehicle on finish.");
            Assert.True(0 <= arrived && arrived < letOff && letOff < left, called);
            Assert.DoesNotContain("no object '" + visitor + "'", called.Substring(0, called.IndexOf("> wait 60")));
            Assert.Contains("no object '" + visitor + "'", called.Substring(called.IndexOf("> wait 60")));
            Assert.DoesNotContain("ForegroundCharacters/Bus", screens[3]);
            Assert.Equal("1", session.Db("select income > 0 from player_buildings where building_id = 25"));

            // The Taxi Stop (level 2, 1000 coins: set on the phone) calls the taxi, whose passenger is one of the taxi's
            // characters (none in the master data: random parts, told in the log).
            session.Db("update players set level = 2, experience = 200, free_coin = free_coin + 1000");
            output = session.Play(Opening + Buy(3, 1) + "tap " + call + "\nwait 1\n");
            Assert.Contains("character with id:TaxiPassenger", output.Substring(output.IndexOf("> tap " + call)));
        }

        [Fact]
        public void TheContinuousCollectionModeGathersTheStonesAFingerPassesOverUntilEachIsUsedUp()
        {
            session.StartServer();
            const string mode = "tap UI Root (2D) Icons/IconsContainer/CCIconPrefab(Clone)\nwait 1\n";
            Func<string, string> pass = stone => "drag " + stone + " 30 0\nwait 1\n";
            string right = FirstStone + "#3";

            var output = session.Play(FirstCoins() + Buy(3, 6) + "state\n" + pass(right) + pass(right) + mode + pass(right) + pass(right) + pass(right));

            // Before the mode a finger passing over a stone gathers nothing; in it, each pass gathers one, until the small
            // stone's two are used up and it takes no more.
            Assert.Contains("coins 310, marbles 0, hearts 0, buildings 1: Continuous Collection Forest 1", output);
            Assert.Equal("2", Quantity(22));
            Assert.Contains("start: '" + right + "' takes no taps", output);
        }

        [Fact]
        public void AnAppleTreeGivesItsApplesOnceThenWaitsToRecover()
        {
            session.StartServer();
            const string apples = "UI Root (2D) Icons/IconsContainer/itemIconPrefab(Clone)";

            var output = session.Play(FirstCoins() + Buy(3, 3) + "state\ntap " + apples + "\nwait 2\nscreen\n");

            Assert.Contains("coins 510, marbles 0, hearts 0, buildings 1: Apple Tree 1", output);
            Assert.Equal("2", Quantity(181));
            // Its apples are taken: no icon until it recovers.
            Assert.DoesNotContain("tap " + apples, output.Substring(output.LastIndexOf("> screen")));
        }

        [Fact]
        public void TheItemAutoCollectorStartsCollectingAroundItOnceConfirmed()
        {
            session.StartServer();
            const string icons = "UI Root (2D) Icons/IconsContainer/ItemAutoCollectorIcon_";

            var output = session.Play(FirstCoins() + Buy(3, 2) + "state\ntap " + icons + "waiting(Clone)\nwait 2\n"
                + "tap UIRoot/Dialog/Anchor/LSConfirmDialog[UIWindow]/Ok_Click\nwait 2\nscreen\n");

            Assert.Contains("coins 310, marbles 0, hearts 0, buildings 1: Item Auto Collector 1", output);
            // Collecting (player_item_auto_collections_status.Collecting), with the field items of the Loft to gather.
            Assert.Equal("1", session.Db("select status from player_item_auto_collections"));
            Assert.Equal("1", session.Db("select count(*) from player_item_auto_collection_entries where item_id = 192"));
            Assert.Contains("tap " + icons + "collecting(Clone)", output.Substring(output.LastIndexOf("> screen")));
            // The save holding the collection loads at the next start; its time up (its end moved back in the save), that start
            // settles it: received, it pays for the starter stone in its range (two taps left) with two stones.
            session.Db("update player_item_auto_collections set done_datetime = done_datetime - 600");
            session.Play("tap UIRoot/Overlap/Anchor/LSConfirmDialogOverlap[UIWindow]/Cancel_Click\nwait 1\ntap UIRoot/Dialog/Anchor/LSConfirmDialog[UIWindow]/Ok_Click\nwait 1\n"
                + "tap UIRoot/Overlap/Anchor/LSLoginBonusConfirmOverlap[UIWindow]/OnOKClick\nwait 1\ntap UIRoot/Dialog/Anchor/LSLoginBonusSeriesDialog[UIWindow]/OnOKClick\nwait 1\n"
                + "tap UIRoot/Dialog/Anchor/LSNoticeDialog[UIWindow]/ButtonClose_Click\nwait 1\ntap UIRoot/Panel/Anchor/LSStartingPanel[UIWindow]/ButtonStart_Tap\nwait 2\n"
                + "tap " + icons + "collectionDone(Clone)\nwait 2\ntap UIRoot/Panel/Anchor/LSItemAutoCollectionResultPanel[UIWindow]/uiReceiveButton\nwait 2\n");
            Assert.Equal("2", Quantity(22));
        }

        [Fact]
        public void AShopEarnsFromItsResidentsShoppingWhileThePlayerIsAway()
        {
            session.StartServer();
            const string shop = "select coalesce(income, 0) from player_buildings where building_id = 20";
            // Alice moves into her house (built in 120 s); then the shop is built, and the player leaves as it opens.
            session.Play(FirstCoins() + Buy(1, 0, 125) + Buy(0, 7, 56));
            var before = int.Parse(session.Db(shop));
            // An hour away: the time the player left the Loft is an hour older on the phone.
            session.Db("update other_status set last_left_player_loft_time = last_left_player_loft_time - 3600");

            var output = session.Play("screen\n");

            // Alice's trips to the shop meanwhile paid it up to its level's whole income (20), shown as the absence's
            // income, and brought her to level 2 (the seconds between two starts would not).
            Assert.Equal("20", session.Db(shop));
            Assert.Contains("label incomeLabel: " + (20 - before), output.Substring(output.IndexOf("> screen")));
            Assert.Equal("2", session.Db("select level from player_characters where character_id = 1"));
        }

        [Fact]
        public void AShopsStockGrownWhileThePlayerWasAwayIsCollectedAtTheNextStartOnce()
        {
            session.StartServer();
            const string stock = "UI Root (2D) Icons/IconsContainer/stockIconPrefab(Clone)";
            session.Play(FirstCoins() + Buy(0, 0));
            // An hour away (the shop fills a stock a minute, ten at most): its stock time is an hour older on the phone.
            session.Db("update player_buildings set current_stock_time = current_stock_time - 3600 where building_id = 20");

            var output = session.Play("screen\ntap " + stock + "\nwait 5\ntap " + stock + "\n");

            Assert.Contains("tap " + stock, output.Substring(output.IndexOf("> screen")));
            // Ten stocks collected, five stars each (a new shop has had no shoppers, so its sales are no coins); the
            // icon is gone.
            Assert.Equal("10", session.Db("select fill_count from player_buildings where building_id = 20"));
            Assert.Equal("0", session.Db("select stock_collection_count from player_buildings where building_id = 20"));
            Assert.Equal("51", session.Db("select experience from players"));
            Assert.Contains("start: no object '" + stock + "'", output.Substring(output.IndexOf("> wait 5")));
        }

        /// <summary>
        /// The stocks grown while the player was away (the shops' stock times an hour older on the phone), collected: the
        /// Slot Machine's first (it stands on the left), then, the town dragged, the three others' to its right.
        /// </summary>
        string CollectTheStocksAfterAnHourAway()
        {
            session.Db("update player_buildings set current_stock_time = current_stock_time - 3600 where building_id in (20, 25, 31)");
            const string stock = "tap UI Root (2D) Icons/IconsContainer/stockIconPrefab(Clone)";
            return stock + "#4\nwait 4\ntap UIRoot/Panel/Anchor/LSPanelAppearHarapeko[UIWindow]/Close\nwait 1\ndrag " + Town + "Bellies Shop -400 0\nwait 2\n"
                + string.Concat(Enumerable.Repeat(stock + "\nwait 4\n", 3)) + "wait 5\n";
        }

        // Jobs 25 (the player's level) and 21 (the sweets catch), the level-up being the way to the Sweets area. Stars
        // (five a stock collected at a level 1 shop, one a building level built) fill the level's experience
        // (level_players: 200 for level 2, 600 more for level 3); each level-up gives the level's rewards (coins and a
        // heart) and shows them with the buildings it releases; a shop of a higher level is refused before. At level 3
        // the Sweets Door (800 coins) is refused while the coins are short, then bought with the shops' sale; in the
        // Sweets area the Sugar Cannon's game shoots sweets, and those the player taps are caught (a heart each, or the
        // candy); the next game waits the cannon's recovery time (600 s). A round ends when a sweet lands, which takes
        // the engine's bodies moving: the stand-in moves none, so the result dialog is not reached here.
        [Fact]
        public void ShopsStocksRaiseThePlayerToLevel3WhoseSweetsDoorLeadsToTheSweetsCatch()
        {
            session.StartServer();
            var shop = Menu("ShopMenu_Click") + "tap UIRoot/Panel/Anchor/LSShopMenuMainPanel[UIWindow]/tabMenuArea/0000/tabSprite\nwait 2\n";
            const string closeShop = "tap UIRoot/Panel/Anchor/LSShopMenuMainPanel[UIWindow]/Close\nwait 1\n";
            const string later = "tap UIRoot/Overlap/Anchor/LSConfirmDialogOverlap[UIWindow]/Cancel_Click\nwait 1\n"
                + "tap UIRoot/Dialog/Anchor/LSNoticeDialog[UIWindow]/ButtonClose_Click\nwait 1\ntap UIRoot/Panel/Anchor/LSStartingPanel[UIWindow]/ButtonStart_Tap\nwait 2\n";
            Func<string, string> sell = building => "tap " + Town + building + "\nwait 1\ntap " + Panels + "LSPanelShop/utilityButton\nwait 1\ntap " + Panels
                + "LSPanelBuildingUtility/trashButton\nwait 1\ntap UIRoot/Dialog/Anchor/LSConfirmDialog[UIWindow]/Ok_Click\nwait 1\n";
            const string sweet = "tap UI Root (MiniGame Field)/SweetsCatchField/Sweet\nwait 1\n";

            // The Book Shop (the list's thirteenth) waits for level 2; two Bellies Shops, the Fortune Teller and the Slot Machine.
            var built = session.Play(FirstCoins() + shop + "tap UIRoot/Draggable/LSShopScrollListView/grid/012/Click\nwait 1\nscreen\n"
                + "tap UIRoot/Dialog/Anchor/LSConfirmDialog[UIWindow]/Ok_Click\nwait 1\n" + closeShop + "state\n"
                + Buy(0, 0) + Buy(0, 0) + Buy(0, 4) + Buy(0, 4) + "state\n");
            Assert.Contains("label 1: House_LevelTarinai", built);
            Assert.Contains("level 1, coins 610, marbles 0, hearts 0, buildings 0", built);
            Assert.Contains("level 1, coins 10, marbles 0, hearts 0, buildings 4: Bellies Shop 1, Bellies Shop 1, Fortune Teller 1, Slot Machine 1", built);

            // 4 + 4 x 50 stars: level 2 with 4 over; the day's login bonus (200) and the level's 200 coins. The banners telling
            // the first launch's buildings are built (due on the clock within this launch's first minute) leave it open.
            var output = session.Play(Opening + CollectTheStocksAfterAnHourAway() + "wait 5\nstate\nscreen\nwait 20\nscreen\ntap UIRoot/Dialog/Anchor/LSLvUpDialog[UIWindow]/Ok_Click\nwait 2\nscreen\n");
            Assert.Contains("state: game Playing, scene Loft, level 2, coins 410, marbles 0, hearts 1,", output);
            Assert.Equal("1", session.Db("select count(*) from player_coin_histories where tag = 'LEVEL_UP_2'"));
            var screens = StartSession.Screens(output);
            Assert.Contains("window Dialog: UIRoot/Dialog/Anchor/LSLvUpDialog[UIWindow] (LSLvUpDialog, Opened)", screens[1]);
            Assert.Contains("label rewardsCoin: 200", screens[1]);
            Assert.Contains("label rewardsHeart: 1", screens[1]);
            Assert.Contains("label ContentLabel: Book Shop", screens[1]);
            Assert.Contains("window Dialog: UIRoot/Dialog/Anchor/LSLvUpDialog[UIWindow] (LSLvUpDialog, Opened)", screens[2]);
            Assert.DoesNotContain("LSLvUpDialog", screens[3]);

            // Two more hours away: 4 + 2 x 200; at the third, level 3 with its 300 coins.
            session.Play(later + CollectTheStocksAfterAnHourAway());
            session.Play(later + CollectTheStocksAfterAnHourAway());
            Assert.Equal("404", session.Db("select experience from players"));
            output = session.Play(later + CollectTheStocksAfterAnHourAway() + "wait 5\nstate\ntap UIRoot/Dialog/Anchor/LSLvUpDialog[UIWindow]/Ok_Click\nwait 2\n" + shop + "tap UIRoot/Draggable/LSShopScrollListView/grid/005/Click\nwait 1\nscreen\n"
                + "tap UIRoot/Dialog/Anchor/LSShortOfMaterialsDialog[UIWindow]/Close\nwait 1\n" + closeShop + "state\n"
                + sell("Bellies Shop") + sell("Bellies Shop") + sell("Fortune Teller") + sell("Slot Machine") + Buy(0, 5) + "state\n"
                + Menu("MapMenu_Click") + "tap UIRoot/Panel/Anchor/LSPanelMapContent[UIWindow]/sweetsAnimation\nwait 5\n" + Buy(0, 12)
                + "tap " + Town + "Sugar Cannon\nwait 2\ntap " + Panels + "LSPanelSweetsCatch/uiStartGameButton\nwait 2\nscreen\n"
                + "tap UIRoot/Overlap/Anchor/LSSweetsCatchStartDialog[UIWindow]/OnOkClick\nwait 0.5\n" + sweet + "wait 5\nstate\nscreen\n"
                + "tap UIRoot/Overlap/Anchor/LSSweetsCatchResultDialog[UIWindow]/Close\nwait 1\n" + Menu("ShopMenu_Click") + "screen\n");
            screens = StartSession.Screens(output);
            var states = StartSession.States(output);
            // 410 and the level's 300 coins, a heart more.
            Assert.Contains("level 3, coins 710, marbles 0, hearts 2,", states[0]);
            // The door's 800 coins are short: the code's own dialog, and nothing bought.
            Assert.Contains("label uiCurrentQuantity: 710", screens[1]);
            Assert.Contains("label uiRequiredQuantity: 800", screens[1]);
            Assert.Contains("level 3, coins 710, marbles 0, hearts 2, buildings 4:", states[1]);
            // 710 + the shops' 300 - 800.
            Assert.Contains("level 3, coins 210, marbles 0, hearts 2, buildings 1: Sweets Door 1", states[2]);
            Assert.Contains("window Overlap: UIRoot/Overlap/Anchor/LSSweetsCatchStartDialog[UIWindow] (LSSweetsCatchStartDialog, Opened)", screens[2]);
            Assert.Contains("scene Sweets, level 3, coins 110,", states[3]);
            Assert.Contains("Sugar Cannon 1", states[3]);
            // The first sweet, shot at the start, tapped once tappable and before it lands is caught: a heart (heart_multipler 1)
            // or the candy (item 2101). The next one lands on the field's ground, which ends the round: its result, and the
            // menu opens again.
            Assert.Equal("1", session.Db("select heart - 2 + (select coalesce(sum(quantity), 0) from player_items where item_id = 2101) from players"));
            Assert.Contains("window Overlap: UIRoot/Overlap/Anchor/LSSweetsCatchResultDialog[UIWindow] (LSSweetsCatchResultDialog, Opened)", screens[3]);
            var hearts = int.Parse(session.Db("select heart - 2 from players"));
            Assert.Contains("label uiItemQuantity: " + (1 - hearts) + "\n  label uiHeartQuantity: " + hearts, screens[3]);
            Assert.Contains("window Panel: UIRoot/Panel/Anchor/LSShopMenuMainPanel[UIWindow]", screens[4]);
            Assert.Equal("1", session.Db("select next_recovered_time - created between 600 and 700 from player_buildings where building_id = 163"));
        }

        [Fact]
        public void APasserbyTappedOnTheWayInGivesAMelodyAndShopsAtTheNewShop()
        {
            session.StartServer();
            // A passer-by may come every 20 s (30 in a hundred): five minutes of taps on the street's passer-by.
            var taps = string.Concat(Enumerable.Repeat("wait 2\ntap UI Root (Foreground 3D)/Panel/ForegroundCharacters/Passerby(Clone)\n", 150));

            var output = session.Play(FirstCoins() + Buy(0, 0) + taps + "wait 20\n");

            // Dressed from the non-theme body and cloth sets, it paid the shop its whole level's income (20) and gave a melody a tap.
            Assert.DoesNotContain("There are no available body cloth groups", output);
            Assert.Equal("20", session.Db("select income from player_buildings where building_id = 20"));
            Assert.Equal("1", session.Db("select melody > 0 from players"));
        }

        [Fact]
        public void APasserbyShoppingAtTheCircusTentHoldsABalloonThatPaysCoinsOnceWhenTapped()
        {
            // The engine's chance seeded: each launch the same passers-by come, and one shops at the tent while the taps find it.
            session.Environment["TALLAZA_RANDOM_SEED"] = "1";
            session.StartServer();
            // The circus tent (the shop list's twelfth building); then five minutes of taps on the passer-by, and on the
            // balloon in its hand while it shops (off the vehicle, among the characters).
            var taps = string.Concat(Enumerable.Repeat("wait 2\ntap UI Root (Foreground 3D)/Panel/ForegroundCharacters/Passerby(Clone)\n"
                + "tap UI Root (3D)/Panel/Characters/BodyParent/Balloon(Clone)/balloon\n", 150));

            var output = session.Play(FirstCoins() + Buy(0, 11) + "state\n" + taps);

            Assert.Contains("coins 410, marbles 0, hearts 0, buildings 1: Circus Tent 1", output.Substring(output.LastIndexOf("> state")));
            // Each balloon tapped in a hand paid 40 to 60 coins once (gone with the tap, its spot takes no second one).
            var balloons = output.Split("tapped object = balloon").Length - 1;
            var paid = int.Parse(session.Db("select free_coin from players")) - 410;
            Assert.True(balloons > 0 && paid >= 40 * balloons && paid <= 60 * balloons, balloons + " balloons paid " + paid);
            Assert.Contains("start: no object 'UI Root (3D)/Panel/Characters/BodyParent/Balloon(Clone)/balloon'", output.Substring(output.IndexOf("tapped object = balloon")));
        }

        [Fact]
        public void AGhostInTheLoftTappedGivesItsItem()
        {
            session.StartServer();

            var output = session.Play("wait 3\nscreen\ntap UI Root (3D)/Panel/ObakeParent/Obake\nwait 1\n");

            // The ghost set of the Loft (obake_sets, obakes) floats one ghost, whose item is a candy.
            Assert.Contains("tap UI Root (3D)/Panel/ObakeParent/Obake", output);
            Assert.Equal("1", Quantity(2101));
        }

        /// <summary>The screens a later start opens first, where they show: the notices, the day's login bonus, the start panel.</summary>
        const string Opening = "tap UIRoot/Overlap/Anchor/LSConfirmDialogOverlap[UIWindow]/Cancel_Click\nwait 1\n"
            + "tap UIRoot/Dialog/Anchor/LSConfirmDialog[UIWindow]/Ok_Click\nwait 1\n"
            + "tap UIRoot/Overlap/Anchor/LSLoginBonusConfirmOverlap[UIWindow]/OnOKClick\nwait 1\n"
            + "tap UIRoot/Dialog/Anchor/LSLoginBonusSeriesDialog[UIWindow]/OnOKClick\nwait 1\n"
            + "tap UIRoot/Panel/Anchor/LSStartingPanel[UIWindow]/ButtonStart_Tap\nwait 2\n";

        [Fact]
        public void TheFairyTappedOverTheWorkshopTakesAnHourOffTheBowlItMakes()
        {
            session.StartServer();
            session.Play("");
            // She comes at a draw every 600 s (from a second after the town is built) while an item is being made, at one
            // draw in ten: the phone's copy of the balance settings makes it every draw.
            session.Db("update balance_settings set salome_appearance_probability_percentage = 100");
            const string fairy = "tap UI Root (Foreground 3D)/Panel/ForegroundFlyingObject/Salome/OnSalomeTap\n";
            var tap = "tap " + FirstStone + "\nwait 1\n";

            // The bowl, begun shortly before the draw at 601 s, and taps on her while she crosses the street (the bowl's bar
            // runs in game time, its clock in the phone's time).
            session.Play(Opening + "wait 560\n" + tap + tap + "wait 1\n" + tap
                + "tap " + Town + "Loft Workshop\nwait 2\ntap " + Panels + "LSPanelWorkShop/OnGenerate_Tap\nwait 2\n"
                + "tap UIRoot/Draggable/LSWorkShopListView/grid/0000000/GenerateItem\nwait 1\n"
                + string.Concat(Enumerable.Repeat("wait 1\n" + fairy, 40)) + "wait 5\n");

            // Landed on the workshop, she took an hour (3600 s) off the bowl's 60 s: it is made.
            Assert.Equal("-3540", session.Db("select wait_time from player_items where item_id = 190"));
            Assert.Equal("5", session.Db("select status from player_buildings where building_id = 53"));
        }

        [Fact]
        public void JheonOutOfHisShopSetsOffToHelpAndComesBackWithAStoneItsNextLevelNeeds()
        {
            session.StartServer();
            const string help = "tap UI Root (2D) Icons/IconsContainer/ResidentIcon(Clone)\nwait 2\nscreen\n";
            const string jheon = "tap UI Root (3D)/Panel/Characters/Jheon";
            // Jheon's Shop (the shop list's eleventh building), whose next level asks for two stones the player has sold.
            session.Play(FirstCoins() + Buy(0, 10));
            // An hour away: the shop's stock has grown.
            session.Db("update player_buildings set current_stock_time = current_stock_time - 3600 where building_id = 154");

            // He comes out as the stock is collected; his help icon asks, and he flies off on his glider.
            var asked = StartSession.Screens(session.Play(Opening + "tap UI Root (2D) Icons/IconsContainer/stockIconPrefab(Clone)\nwait 5\nscreen\n" + help
                + "tap UIRoot/Panel/Anchor/LSJheonConversationPanel[UIWindow]/Close\nwait 2\nscreen\n"));
            Assert.Contains(jheon, asked[1]);
            Assert.Contains("label label: JheonHelp_Message", asked[2]);
            Assert.DoesNotContain(jheon, asked[3]);
            // Help asked for (player_jheons_status.HelpRequested), a stone to bring.
            Assert.Equal("1", session.Db("select status from player_jheons"));
            Assert.Equal("22", session.Db("select won_item_id from player_jheons"));

            // An hour later he is back at the next start with the stone.
            session.Db("update player_jheons set help_completed_at = help_completed_at - 3600");
            var back = StartSession.Screens(session.Play(Opening + help + "tap UIRoot/Panel/Anchor/LSJheonRewardPanel[UIWindow]/OnOkButtonClick\nwait 2\nscreen\n"
                + "tap UIRoot/Panel/Anchor/LSJheonConversationPanel[UIWindow]/Close\nwait 2\nscreen\n"));
            Assert.Contains("label uiRewardName: Stone", back[1]);
            Assert.Contains("label label: JheonReward_Message", back[2]);
            Assert.DoesNotContain(jheon, back[3]);
            Assert.Equal("1", Quantity(22));
            Assert.Equal("0", session.Db("select status from player_jheons"));
        }
    }

    /// <summary>
    /// The earning loop in town (jobs 8-15): collecting shop sales, harvesting and crafting items, the item bag,
    /// vehicles, taps in town and the carnival. The town is built from entity lists (TownTests) and handed to
    /// LSGameManager (ManagersTests).
    /// </summary>
    [Collection("Engine")]
    public class JobsEarningTests
    {
        static GameContext NewTown(int coins)
        {
            EngineLoop.Reset();
            var game = TownTests.NewGame(coins);
            ManagersTests.Manage(game);
            new GameObject("SoundManager").AddComponent<SoundManager>();
            game.Player.Language = new LSUserLanguage(LSUserLanguageCode.ja);
            var street = game.Street;
            JobsGamesTests.Activities(street);
            street.PlayerReservationBuildings = new PlayerReservationBuildingSet(street);
            return game;
        }

        static PlayerShopBuilding BuiltShop(GameContext game)
        {
            BuyErrorInformation error;
            var shop = (PlayerShopBuilding)TownTests.Buy(game, out error);
            shop.Status = player_buildings_status.ConstructCompleted;
            return shop;
        }

        /// <summary>A field stone (item 1, two tap stages) at the section, which yields item 2 when gathered.</summary>
        static PlayerCanPopItem AddFieldStone(GameContext game, int section)
        {
            game.Sprites = new SpriteSet(game, new[] { new Sprite { Id = 1 }, new Sprite { Id = 2 } });
            game.Items = new ItemSet(game, new[] {
                new Item { Id = 1, FieldItemId = 2, FieldItemSceneId = (int)scenes_id.Loft, FieldItemAppearedWeight = 1, ImageSpriteId = 1, ImageSpriteId2 = 2, LanguageMask = new LSLanguageMask(0xff) },
                new Item { Id = 2, ImageSpriteId = 1, LanguageMask = new LSLanguageMask(0xff) },
            });
            var street = game.Street;
            // Had before (a first get saves the record at once, through the database).
            street.PlayerHadItems = new PlayerHadItemSet(street, new[] { new PlayerHadItem { Id = 1, ItemId = 2 } });
            street.PlayerItemAutoCollections = new PlayerItemAutoCollectionSet(street);
            street.PlayerItemAutoCollectionEntries = new PlayerItemAutoCollectionEntrySet(street);
            street.PlayerCanPopItems = new PlayerCanPopItemSet(street);
            return street.PlayerCanPopItems.AddItem(game.Items.Get(1), section, scenes_id.Loft);
        }

        [Fact]
        public void ASoldOutShopPaysItsWholeIncomeOverItsStockCollections()
        {
            var game = NewTown(1000);
            var shop = BuiltShop(game);

            // The sell-out LSMarbleShoppingAllAction makes once its marbles are paid (the platform's coins answer unpaid here).
            shop.ShoppingAll(true, true);
            Assert.Equal(100, shop.Income);
            Assert.Equal(5, shop.StockCollectionCount);

            int coins = 0;
            for (int i = 0; i < 5; i++)
                coins += shop.InventoryReplenishment().Coin;

            Assert.Equal(100, coins);
            Assert.Equal(0, shop.Income);
            Assert.Equal(0, shop.StockCollectionCount);
            Assert.Equal(5, game.Street.PlayerActivityHistories.GetCount((int)ActivityType.ChargeCommodity));
        }

        [Fact]
        public void TappingAFieldItemUntilItIsUsedUpGathersItsItemAndRollsItsNextKind()
        {
            var game = NewTown(0);
            var street = game.Street;
            var stone = AddFieldStone(game, 3);
            Assert.Equal(2, stone.CanTapNum);

            stone.Collect();
            stone.Collect();

            Assert.Equal(2, street.PlayerItems.FindByItemId(2, true).Quantity);
            Assert.Equal(2, street.PlayerHadItems.FindByItemId(2).NumberOfGet);
            // Used up: it waits out its time, already rolled as its next kind with full taps.
            Assert.False(stone.IsSpawned);
            Assert.Equal(1, stone.ItemId);
            Assert.Equal(2, stone.CanTapNum);
        }

        [Fact]
        public void AnAutoCollectorGathersTheFieldItemsInItsRangeWhenItsTimeIsUp()
        {
            var game = NewTown(0);
            const int collectorId = 8;
            game.Buildings = new BuildingSet(game, new[] {
                new Building { Id = collectorId, Name = "collector", BuildingType = buildings_building_type.ItemAutoCollector, Width = 1, MaxBuildings = 0 },
            });
            game.LevelBuildings = new LevelBuildingSet(game, new[] {
                new LevelBuilding { Id = 1, BuildingId = collectorId, Level = 1, RequiredCoin = 0, WaitTime = 60 },
            });
            // Expectation and variance 0: the result is exactly what lay in range at the start.
            game.ItemAutoCollectors = new ItemAutoCollectorSet(game, new[] {
                new ItemAutoCollector { Id = 1, BuildingId = collectorId, Level = 1, CollectionTimeSeconds = 600, RecoveryTimeSeconds = 60, OneSideSectionCount = 2 },
            });
            // The town's row for the Loft need not have the Loft's id (rows are made as areas are first visited).
            var street = game.Street;
            street.PlayerScenes = new PlayerSceneSet(street, new[] {
                new PlayerScene { Id = 3, PlayerId = 1, SceneId = scenes_id.Loft, LandX1 = 0, LandX2 = 6 },
            });
            var stone = AddFieldStone(game, 2);
            PlayerItemAutoCollectorBuilding collector = null, second = null;
            street.PlayerBuildings.BuyBuilding(scenes_id.Loft, game.Buildings.Get(collectorId), (e, pb) => collector = (PlayerItemAutoCollectorBuilding)pb);
            street.PlayerBuildings.BuyBuilding(scenes_id.Loft, game.Buildings.Get(collectorId), (e, pb) => second = (PlayerItemAutoCollectorBuilding)pb);
            collector.Status = player_buildings_status.ConstructCompleted;
            Assert.Equal(0, collector.LeftSection);
            Assert.Equal(1, second.LeftSection);

            var collection = collector.StartCollection();
            Assert.False(stone.IsSpawned);
            Assert.False(collector.CanStartCollection);

            collection.UpdateStatus(collection.DoneDatetime);
            Assert.Equal(player_item_auto_collections_status.DoneAndWaitingReceived, collection.Status);
            // In range (sections 1-2) only section 2 is open land: the second collector stands on 1.
            Assert.Equal(1, collection.TargetSectionCount);
            collection.ReceiveCollectedItems();

            Assert.Equal(2, street.PlayerItems.FindByItemId(2, true).Quantity);
            Assert.Null(collector.GetCurrentCollection());
            Assert.Equal(collection.DoneDatetime.AddSeconds(60), collector.NextRecoveredTime);
        }

        [Fact]
        public void AWorkshopUsesTheMaterialsAndHandsOverTheCraftedItem()
        {
            var game = NewTown(0);
            const int workshopId = 9;
            game.Buildings = new BuildingSet(game, new[] {
                new Building { Id = workshopId, Name = "workshop", BuildingType = buildings_building_type.Craft, Width = 1, MaxBuildings = 0 },
            });
            game.LevelBuildings = new LevelBuildingSet(game, new[] {
                new LevelBuilding { Id = 1, BuildingId = workshopId, Level = 1, RequiredCoin = 0, WaitTime = 60 },
            });
            game.Items = new ItemSet(game, new[] {
                new Item { Id = 2, Name = "plank", LanguageMask = new LSLanguageMask(0xff) },
                new Item { Id = 3, Name = "chair", LanguageMask = new LSLanguageMask(0xff) },
            });
            var chair = new ItemMaterial { Id = 1, ItemId = 3, CraftBuildingId = workshopId, CraftMaterialId1 = 2, CraftMaterialQuantity1 = 2, BaseRequiredSeconds = 120 };
            game.ItemMaterials = new ItemMaterialSet(game, new[] { chair });
            var street = game.Street;
            street.PlayerHadItems = new PlayerHadItemSet(street, new[] { new PlayerHadItem { Id = 1, ItemId = 2 }, new PlayerHadItem { Id = 2, ItemId = 3 } });
            street.PlayerItems.IncrementItem(2, 3);
            PlayerBuilding workshop = null;
            street.PlayerBuildings.BuyBuilding(scenes_id.Loft, game.Buildings.Get(workshopId), (e, pb) => workshop = pb);
            workshop.Status = player_buildings_status.ConstructCompleted;
            // Three planks are enough for the chair's two, and the plank's status (LSWorkShopListViewItem's slot) says so.
            bool byMarble;
            int marbles;
            PlayerItemSet.ItemMaterialStatus[] statuses;
            Assert.True(street.PlayerItems.CanGenerateItem(chair, out byMarble, out marbles, out statuses));
            Assert.True(statuses[0].HasEnoughQuantity);

            workshop.StartGeneratingItem(chair);

            Assert.Equal(1, street.PlayerItems.GetQuantityOfPlayerItems(game.Items.Get(2)));
            // One plank left is short.
            Assert.False(street.PlayerItems.CanGenerateItem(chair, out byMarble, out marbles, out statuses));
            Assert.False(statuses[0].HasEnoughQuantity);
            Assert.Equal(player_buildings_status.GeneratingItem, workshop.Status);
            Assert.InRange(workshop.GeneratingPlayerItem.GetRemainingTimeForGenerating(workshop.Level), 119, 120);
            Assert.False(workshop.HasGenerationCompletedItem());

            // Time shortened (as by marbles) to the end; the workshop's timer (LSWorkShopController.CompleteItem) marks it done.
            workshop.ShortenGeneratingTime(120);
            Assert.True(workshop.HasGenerationCompletedItem());
            workshop.Status = player_buildings_status.GeneratingItemCompleted;
            workshop.AcquireGeneratedItem();

            Assert.Equal(1, street.PlayerItems.GetQuantityOfPlayerItems(game.Items.Get(3)));
            Assert.Null(workshop.GeneratingPlayerItem);
            Assert.Equal(player_buildings_status.ConstructCompleted, workshop.Status);
        }

        [Fact]
        public void ABusStopCallsItsVehiclesWithNoneTwiceInARound()
        {
            var game = NewTown(0);
            const int stopId = 10;
            game.VehicleStationData = new VehicleStationDataSet(game, new[] {
                new VehicleStationData { Id = 1, BuildingId = stopId, NumVehiclesPerCall = 3 },
            });
            game.VehicleData = new VehicleDataSet(game, new[] {
                new VehicleData { Id = 1, VehicleStationId = 1 },
                new VehicleData { Id = 2, VehicleStationId = 1 },
                new VehicleData { Id = 3, VehicleStationId = 2 },
            });
            var station = game.VehicleStationData.FindByBuildingId(stopId);

            for (int i = 0; i < 10; i++) {
                var called = station.DrawVehiclesLotToCall().Select(v => v.Id).ToList();
                Assert.Equal(3, called.Count);
                Assert.NotEqual(called[0], called[1]);
                Assert.All(called, id => Assert.Contains(id, new[] { 1, 2 }));
            }
        }

        [Fact]
        public void MelodiesFlyingToTheStatusBarFillTheCarnivalGaugeUpToItsMark()
        {
            // The carnival itself is its prefab's animation and music (Carnival, not here); it opens when this gauge is full.
            var game = NewTown(0);
            game.Player.NowLevelData.RequiredHeartsForFesta = 3;
            var camera = new GameObject("StaticCamera2D");
            camera.AddComponent<Camera>();
            typeof(LSGameManager).GetProperty("StaticUI2dCamera").GetSetMethod(true).Invoke(LSGameManager.Instance, new object[] { camera });
            Resources.Register("Prefab/FlyingStatusEntity/FlyingStatusObject", new GameObject("FlyingStatusObject"));
            var passerby = new GameObject("passerby");

            for (int i = 0; i < 4; i++)
                FlyingStatusObjectManager.StartFlyingFrom(passerby, FlyingObjectType.Melody, null, camera.camera);
            EngineLoop.Step();

            Assert.Equal(3, (int)game.Player.Melody);
        }
    }
}
