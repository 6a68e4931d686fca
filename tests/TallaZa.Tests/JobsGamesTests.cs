using System;
using System.Linq;
using System.Reflection;
using TallaZa.Data;
using TallaZa.SlotMachine;
using UnityEngine;
using Xunit;

namespace TallaZa.Tests
{
    /// <summary>
    /// The games as a new player plays them from the start (StartSession): the taps on the HUD, the town and the
    /// screens, then what the start shows and the save.
    /// </summary>
    [Collection("Boot")]
    public sealed class GamesFromTheStartTests : IDisposable
    {
        const string Menu = "UI Root (2D)/MainMenuController/";
        const string Overlap = "UIRoot/Overlap/Anchor/LSConfirmDialogOverlap[UIWindow]/";
        readonly StartSession session = new StartSession();

        public void Dispose()
        {
            session.Dispose();
        }

        static string Taps(params string[] paths)
        {
            return string.Concat(paths.Select(p => "tap " + p + "\nwait 2\n"));
        }

        const string Town = "UI Root (3D)/Panel/Buildings/";
        const string Panels = "UI Root (2D)/LSPanelController/";
        const string Dialog = "UIRoot/Dialog/Anchor/LSConfirmDialog[UIWindow]/";

        /// <summary>From a returning player's start panel (LINE link cancelled, the name notice, the day's bonus, the notice) to the town.</summary>
        const string ToTown = "tap " + Overlap + "Cancel_Click\nwait 1\ntap " + Dialog + "Ok_Click\nwait 1\ntap UIRoot/Overlap/Anchor/LSLoginBonusConfirmOverlap[UIWindow]/OnOKClick\nwait 1\n"
            + "tap UIRoot/Dialog/Anchor/LSLoginBonusSeriesDialog[UIWindow]/OnOKClick\nwait 1\ntap UIRoot/Dialog/Anchor/LSNoticeDialog[UIWindow]/ButtonClose_Click\nwait 1\n"
            + "tap UIRoot/Panel/Anchor/LSStartingPanel[UIWindow]/ButtonStart_Tap\nwait 2\n";

        /// <summary>
        /// The new player's first coins (400, selling the Loft's workshop), and the shop list's building at `index` (the
        /// games' buildings follow the town's) bought with them and built.
        /// </summary>
        static string SellTheWorkshopAndBuy(int index)
        {
            return Taps(Town + "Loft Workshop", Panels + "LSPanelWorkShop/utilityButton", Panels + "LSPanelBuildingUtility/trashButton",
                Dialog + "Ok_Click") + Buy(index);
        }

        static string Buy(int index)
        {
            var item = "UIRoot/Draggable/LSShopScrollListView/grid/" + index.ToString("000") + "/";
            return Taps(Menu + "MenuRoll_Tap", Menu + "ShopMenu_Click", "UIRoot/Panel/Anchor/LSShopMenuMainPanel[UIWindow]/tabMenuArea/0000/tabSprite",
                item + "Click", item + "Navigation/navigationObj", "UIRoot/Panel/Anchor/LSMovingBuildingPanel[UIWindow]/OkClick") + "wait 65\n";
        }

        [Fact]
        public void AKeseranPasaranBottleInTheForestPlaysARoundAndItsWaitIsShortenedOnlyWithMarbles()
        {
            session.StartServer();
            // The forest's door (the shop list's second building), the map to the forest, and the bottle in its shop.
            var forest = SellTheWorkshopAndBuy(1) + Taps(Menu + "MenuRoll_Tap", Menu + "MapMenu_Click", "UIRoot/Panel/Anchor/LSPanelMapContent[UIWindow]/forestAnimation")
                + "wait 5\n" + Buy(7);

            var output = session.Play(forest + Taps(Town + "Keseran Pasaran Bottle") + "screen\n"
                + Taps(Panels + "LSPanelKeseranPasaran/uiShortenTimeButton", "UIRoot/Dialog/Anchor/LSConfirmDialog[UIWindow]/Ok_Click") + "screen\nstate\nquit\n");

            Assert.Contains("scene Forest, level 1, coins 0, marbles 0, hearts 0, buildings 4: Forest Door 1, Loft Door in Forest 1, Forest Workshop 1, Keseran Pasaran Bottle 1", output);
            // The bottle's round began when it was bought and is over: the next waits the bottle's recovery time.
            Assert.Equal("0", session.Db("select keseran_pasaran_in_session from other_status"));
            Assert.NotEqual("0", session.Db("select keseran_pasaran_next_game_time from other_status"));
            var screens = StartSession.Screens(output);
            Assert.Contains("tap " + Panels + "LSPanelKeseranPasaran/uiShortenTimeButton", screens[1]);
            // Shortening it costs marbles, which the player has not.
            Assert.Contains("label 1: Error_MarbleMessage", screens[2]);
        }

        [Fact]
        public void AFishingHouseInTheForestLetsTheRiversFishBeHookedByATapAndCaughtByASwipe()
        {
            session.StartServer();
            const string river = "UI Root (3D)/Panel/RiverPanelWithGame(Clone)/";
            // The forest's door, the map to the forest, and the fishing house (100 coins) in its shop; the fish comes up.
            var forest = SellTheWorkshopAndBuy(1) + Taps(Menu + "MenuRoll_Tap", Menu + "MapMenu_Click", "UIRoot/Panel/Anchor/LSPanelMapContent[UIWindow]/forestAnimation")
                + "wait 5\n" + Buy(6) + "wait 3\n";

            // Each catch's dialog, once its OK is tapped, lets the next fish come up: the round's three are caught.
            const string cast = "tap " + river + "Fish\nwait 0.2\ndrag " + river + "Fish 0 100\nwait 4\n";
            const string next = "tap UIRoot/Dialog/Anchor/LSFishDialog[UIWindow]/Ok_Click\nwait 3\n" + cast;
            // The second is hooked by a rod cast on the water before it comes up (the tap scares no fish): it comes up
            // on the hook 1 to 2 seconds after the OK and is held there a second, so one of the two swipes catches it.
            const string early = "tap UIRoot/Dialog/Anchor/LSFishDialog[UIWindow]/Ok_Click\ntap " + river + "Water\nwait 1.5\ndrag " + river
                + "Fish 0 100\nwait 0.5\ndrag " + river + "Fish 0 100\nwait 4\n";
            var output = session.Play(forest + cast + "screen\n" + early + next + "state\nquit\n");

            Assert.Contains("scene Forest, level 1, coins 0, marbles 0, hearts 0, buildings 4: Forest Door 1, Loft Door in Forest 1, Forest Workshop 1, Fishing House 1", output);
            Assert.Contains("window Dialog: UIRoot/Dialog/Anchor/LSFishDialog[UIWindow] (LSFishDialog, Opened)", output);
            Assert.Equal("3", session.Db("select sum(quantity) from player_items"));
            Assert.Equal("0", session.Db("select fishing_remaining_num from other_status"));
        }

        [Fact]
        public void PassersByTappedFillTheMelodyGaugeWhoseCarnivalButtonOpensTheCarnivalUntilItsTimeIsUp()
        {
            session.StartServer();
            const string button = "UI Root (2D)/LSStatusBarController/root_onpu/CarnivalGroupObject/CarnivalButton_Click";
            // A passer-by comes now and then; each tapped on its way in gives a melody note, ten fill the gauge at level 1,
            // and the status bar shows the full gauge's button at once.
            var filled = session.Play(string.Concat(Enumerable.Repeat("wait 4\ntap UI Root (Foreground 3D)/Panel/ForegroundCharacters/Passerby(Clone)\n", 400)) + "wait 10\nscreen\nquit\n");
            Assert.Equal("10", session.Db("select melody from players"));
            Assert.Contains("tap " + button, StartSession.Screens(filled)[1]);

            // The next start shows it too. The carnival lasts 40 seconds of the clock, so this launch runs in real time (a
            // wait lasts its seconds of the clock): its state is looked at while the carnival is open and after its time.
            session.Fast = false;
            var output = session.Play(ToTown + "screen\n" + Taps(button) + "state\nwait 20\nstate\nwait 25\nstate\nscreen\nquit\n");

            var screens = StartSession.Screens(output);
            Assert.Contains("tap " + button, screens[1]);
            var states = StartSession.States(output);
            Assert.Contains("carnival open", states[0]);
            Assert.DoesNotContain("carnival open", states.Last());
            // The carnival took the gauge's notes: its button is gone, and stays so once the carnival is over.
            Assert.DoesNotContain("tap " + button, screens[2]);
            Assert.Equal("0", session.Db("select melody from players"));
        }

        [Fact]
        public void LotteryTicketsBoughtWithCoinsAreNumberedFromTheServersEntryAndCheckedForWinning()
        {
            session.StartServer();
            const string seller = Panels + "LSPanelTakarakujiSeller/";
            const string purchase = "UIRoot/Panel/Anchor/LSTakarakujiPurchasePanel[UIWindow]/";
            const string mine = "UIRoot/Panel/Anchor/LSTakarakujiMyTicketPanel[UIWindow]/";

            var output = session.Play(SellTheWorkshopAndBuy(6) + Taps(Town + "Lottery Stand", seller + "uiPurchaseButton",
                purchase + "ui10PurchaseButton", Overlap + "Ok_Click", Overlap + "Ok_Click") + "screen\n"
                + Taps(purchase + "Close", Town + "Lottery Stand", seller + "uiMyTicketButton", mine + "uiCheckWinningTicketButton") + "screen\n"
                + Taps(Dialog + "Ok_Click") + "screen\n" + Taps(Dialog + "Ok_Click", mine + "uiCheckWinningNumberButton") + "screen\nstate\nquit\n");

            Assert.Contains("make_takarakuji_event_entry", session.Calls());
            var screens = StartSession.Screens(output);
            // Ten tickets, the most a player may buy: the buttons take no more.
            Assert.Contains("label uiRemainingPurchsableCount: 0", screens[1]);
            Assert.Contains("label uiMyTicketCount: 10", screens[1]);
            Assert.DoesNotContain("ui1PurchaseButton", screens[1]);
            // The winning check's two dialogs show their texts.
            Assert.Contains("label 1: Takarakuji_WinningCheck1Message", screens[2]);
            Assert.Contains("label 1: Takarakuji_WinningCheck2Message", screens[3]);
            Assert.Contains("(LSTakarakujiWinningNumberDialog, Opened)", screens[4]);
            Assert.Contains("coins 200, marbles 0, hearts 0, buildings 1: Lottery Stand 1", output);
            // The server's entry numbers the tickets (each its own number); the winning check is done.
            Assert.Equal("10", session.Db("select count(distinct set_number || number) from player_takarakuji_tickets"));
            Assert.Equal("1", session.Db("select entry_id from player_takarakuji_events"));
            Assert.Equal("1", session.Db("select done_winning_check from player_takarakuji_events"));
            // The save holding the entry and its tickets loads at the next start.
            Assert.Contains("state: game Playing", session.Play("state\nquit\n"));
        }

        [Fact]
        public void TheSlotMachineTakesItsBetAndPaysWhatItsReelsShow()
        {
            session.StartServer();
            const string slot = "UIRoot/Panel/Anchor/LSSlotMachinePanel[UIWindow]/";

            var output = session.Play(SellTheWorkshopAndBuy(5) + Taps("UI Root (2D) Icons/IconsContainer/slotMachineIconPrefab(Clone)", slot + "uiBetButton")
                + "screen\n" + Taps(slot + "uiRollButton") + "wait 15\nscreen\nstate\nquit\n");

            var screens = StartSession.Screens(output);
            // Two bets of 10 coins.
            Assert.Contains("label uiCurrentBetCoin: -20", screens[1]);
            // Without a won line the bet is lost; a won line pays its symbol's prize (coins, hearts or an item, the
            // prize dialog shows how many), which leaves the bet paid.
            bool won = screens[2].Contains("LSSlotMachinePrizeDialog");
            var coins = int.Parse(output.Split(new[] { "state: game Playing, scene Loft, level 1, coins " }, StringSplitOptions.None)[1].Split(',')[0]);
            if (won) Assert.True(coins >= 280, "coins " + coins);
            else Assert.Equal(280, coins);
        }

        [Fact]
        public void HeartsFromInvitationsPayASingleAndAConsecutiveFortuneAfterWhichTheDoorIsShut()
        {
            session.StartServer();
            const string room = "UIRoot/Panel/Anchor/LSFortuneTellingRoomPanel[UIWindow]/";
            const string door = Panels + "LSPanelShop/fortuneTellingPanel";
            // A LINE member whose twelve LINE friends don't play: each invitation sent (from the ranking's last row) gives
            // 5 hearts.
            session.Environment["TALLAZA_HSP_MEMBER_NO"] = "1001";
            session.Environment["TALLAZA_LINE_FRIENDS"] = string.Join(",", Enumerable.Range(2, 12).Select(n => "10" + n.ToString("00")));
            session.Play("");
            var invite = Taps("UIRoot/Draggable/LSRankingListView/grid/0000002/Click", Overlap + "Ok_Click",
                "UIRoot/DialogDraggable/LSFriendInviteListView/grid/0000000/FriendInviteButton_Tap", Overlap + "Ok_Click", Overlap + "Ok_Click");
            var opening = Taps(Dialog + "Ok_Click", "UIRoot/Overlap/Anchor/LSLoginBonusConfirmOverlap[UIWindow]/OnOKClick",
                "UIRoot/Dialog/Anchor/LSLoginBonusSeriesDialog[UIWindow]/OnOKClick", "UIRoot/Dialog/Anchor/LSNoticeDialog[UIWindow]/ButtonClose_Click");

            // The fortune teller (100 coins) bought with the workshop's price; its door opens the room. One card drawn
            // costs 10 hearts; the consecutive draw (shown to a player with 50) draws five.
            var output = session.Play(opening + string.Concat(Enumerable.Repeat(invite, 12)) + Taps("UIRoot/Panel/Anchor/LSStartingPanel[UIWindow]/ButtonStart_Tap")
                + "state\n" + SellTheWorkshopAndBuy(4) + Taps(Town + "Fortune Teller", door, room + "OnFortuneTellingButtonClick", room + "Card1")
                + "screen\nstate\n" + Taps("UIRoot/Dialog/Anchor/LSFortuneTellingGetPrizeDialog[UIWindow]/OnOKButtonClick", room + "OnConsecutiveButtonClick", room + "Card2")
                + "screen\nstate\n" + Taps("UIRoot/Dialog/Anchor/LSFortuneTellingPluralGetPrizeDialog[UIWindow]/OnOKButtonClick", room + "OnBackButtonClick", Town + "Fortune Teller", door)
                + "quit\n");

            Assert.Equal(12, session.Calls().Count(c => c == "save_invitation_message"));
            var states = StartSession.States(output);
            Assert.Contains("hearts 60", states[0]);
            var screens = StartSession.Screens(output);
            Assert.Contains("(LSFortuneTellingGetPrizeDialog, Opened)", screens[1]);
            Assert.Contains("hearts 50, buildings 1: Fortune Teller 1", states[1]);
            Assert.Contains("(LSFortuneTellingPluralGetPrizeDialog, Opened)", screens[2]);
            Assert.Contains("label itemNames5: ", screens[2]);
            Assert.Contains("hearts 0, buildings 1: Fortune Teller 1", states[2]);
            Assert.Equal("6", session.Db("select count(*) from player_uranai_history"));
            // Without the hearts, the shop's panel hides the door again: a tap opens nothing.
            Assert.Contains("no object '" + door + "'", output.Substring(output.LastIndexOf("> tap " + door, StringComparison.Ordinal)));
        }

        [Fact]
        public void ThePremiumGachaAndTheStampShopAskForMarblesOrTicketsThePlayerHasNot()
        {
            session.StartServer();
            const string items = "UIRoot/Dialog/Anchor/LSPremiumGachaItemListDialog[UIWindow]/";
            // The shop's gacha tab lists the series the server offers; a series' buildings and its two ways to pay.
            var open = Taps(Menu + "MenuRoll_Tap", Menu + "ShopMenu_Click", "UIRoot/Panel/Anchor/LSShopMenuMainPanel[UIWindow]/tabMenuArea/0004/tabSprite",
                "UIRoot/Draggable/LSPremiumGachaSeriesListView/grid/0000000/Click");

            // The stamp card and the stamp shop (the series list's buttons): the stamps the gachas gave, and the buildings
            // on offer for the items they take.
            const string stampShop = "UIRoot/DialogDraggable/LSGachaStampShopListView/grid/0000001/";

            var output = session.Play(open + "screen\n" + Taps(items + "uiGachaByMarbleButton", Overlap + "Ok_Click") + "screen\n"
                + Taps(Overlap + "Cancel_Click", items + "uiGachaByTicketButton") + "screen\n"
                + Taps(Overlap + "Ok_Click", items + "Close", "UIRoot/Draggable/LSPremiumGachaSeriesListView/OnStampCardButtonClicked") + "screen\n"
                + Taps("UIRoot/Overlap/Anchor/LSCloseOverlap[UIWindow]/CloseButton_Tap", "UIRoot/Draggable/LSPremiumGachaSeriesListView/OnStampShopButtonClicked", stampShop + "ObjectClicked", stampShop + "navigationObj")
                + "screen\nstate\nquit\n");

            Assert.Contains("get_gacha_series", session.Calls());
            Assert.Contains("label itemTitleNameLabel: Mushroom House", output);
            // Paid with marbles: the billing stand-in has none for the player, so the wizard says so.
            Assert.Contains("label 1: Error_MarbleMessage", output);
            // Paid with a ticket: the player has none.
            Assert.Contains("label 1: Common_GaKoTarinaiyo", output);
            Assert.Contains("marbles 0, hearts 0,", output);
            // The stamp card (the series list's other button): its rewards, at 5 and 10 stamps, none charged yet.
            var screens = StartSession.Screens(output);
            Assert.Contains("(LSGachaStampChargeListDialog, Opened)", screens[4]);
            Assert.Contains("label frontRewardItemQuantityLabel: Ｘ300", screens[4]);
            Assert.Contains("label frontChargePointLabel: 0", screens[4]);
            Assert.DoesNotContain("LSGachaStampChargeListDialog", screens[5]);
            // The stamp shop's Candy Shop takes two gacha tickets, which the player has not.
            var shop = screens[5];
            Assert.Contains("window Dialog: UIRoot/Dialog/Anchor/LSGachaStampShopListDialog[UIWindow] (LSGachaStampShopListDialog, Opened)", shop);
            Assert.Contains("label itemTitleNameLabel: Candy Shop", shop);
            Assert.Contains("label requiredlabel: 2", shop);
            Assert.Contains("label 1: Common_TokusetuShop", shop);
            Assert.Contains("label 1: Common_GaKoTarinaiyo", shop);
            Assert.Equal("0", session.Db("select count(*) from player_buildings where building_id in (2101, 2102)"));
        }
    }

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

        /// <summary>
        /// The UI root SE9UIManager works in (its six layers and their cameras), and blank placeholder prefabs of the given windows under
        /// "UI/<layer>/<name>", each child the window finds by name and each unset UI field given a blank object.
        /// </summary>
        internal static void Windows(params Type[] windows)
        {
            SE9UIManager.Reset();
            var root = new GameObject("UI Root");
            root.SetActive(false);
            var manager = root.AddComponent<SE9UIManager>();
            manager.Layers = new[] { "Background", "Panel", "Draggable", "Dialog", "DialogDraggable", "Overlap" }.Select((name, i) => {
                var layer = new GameObject(name).AddComponent<SE9UILayer>();
                layer.transform.parent = root.transform;
                layer.order = i;
                // Each layer is drawn by its own camera, whose event mask the manager clears while a window opens.
                var camera = new GameObject("Camera");
                camera.transform.parent = layer.transform;
                camera.AddComponent<Camera>();
                camera.AddComponent<UICamera>();
                return layer;
            }).ToArray();
            root.SetActive(true);

            // Prefabs are active, as in a project, but kept out of the scene under an inactive holder.
            var prefabs = new GameObject("prefabs");
            prefabs.SetActive(false);
            foreach (var type in windows) {
                var prefab = new GameObject(type.Name);
                prefab.transform.parent = prefabs.transform;
                // The children the dialogs find by name (LSConfirmDialog, LSFortuneTellingGetPrizeDialog).
                IconLabel(prefab, "Title");
                IconLabel(prefab, "IconLabel");
                Child<SE9UIGrid>(prefab, "Buttons");
                var main = Child<Transform>(prefab, "Main").gameObject;
                Child<LSUILabel>(main, "Title");
                IconLabel(main, "IconLabel");
                Fill(prefab.AddComponent(type), 2);
                var layerName = typeof(SE9UIDragPanel).IsAssignableFrom(type) ? "DragPanel" : typeof(SE9UIPanel).IsAssignableFrom(type) ? "Panel"
                    : typeof(SE9UIDialog).IsAssignableFrom(type) ? "Dialog" : "Overlap";
                Resources.Register("UI/" + layerName + "/" + type.Name, prefab);
            }
        }

        /// <summary>Gives each unset UI field of a component a blank object (and theirs, to the given depth).</summary>
        static void Fill(Component component, int depth)
        {
            for (var t = component.GetType(); t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType) {
                foreach (var field in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly)) {
                    if (field.GetValue(component) as object != null) continue;
                    if (field.FieldType == typeof(GameObject)) {
                        field.SetValue(component, Child<Transform>(component.gameObject, field.Name).gameObject);
                    } else if (typeof(Component).IsAssignableFrom(field.FieldType) && !field.FieldType.IsAbstract) {
                        var child = Child(component.gameObject, field.Name, field.FieldType);
                        field.SetValue(component, child);
                        if (depth > 0 && child is MonoBehaviour) Fill(child, depth - 1);
                    } else if (field.FieldType.IsArray && typeof(UnityEngine.Object).IsAssignableFrom(field.FieldType.GetElementType())) {
                        field.SetValue(component, Array.CreateInstance(field.FieldType.GetElementType(), 0));
                    }
                }
            }
        }

        /// <summary>A blank LSIconLabelController with the template children it finds in Awake.</summary>
        static void IconLabel(GameObject parent, string name)
        {
            var holder = new GameObject(name);
            holder.SetActive(false);
            holder.transform.parent = parent.transform;
            Child<LSUILabel>(holder, "Text_Base").font = new GameObject("font").AddComponent<LSUIFont>();
            Child<Transform>(holder, "Line_Base");
            Child<UISprite>(holder, "Icon_Base");
            holder.AddComponent<LSIconLabelController>();
            holder.SetActive(true);
        }

        static T Child<T>(GameObject parent, string name) where T : Component
        {
            return (T)Child(parent, name, typeof(T));
        }

        static Component Child(GameObject parent, string name, Type type)
        {
            var child = new GameObject(name);
            child.transform.parent = parent.transform;
            return type == typeof(Transform) ? child.transform : child.AddComponent(type);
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
            game.SlotMachineRichiEffects = new SlotMachineRichiEffectSet(game);
            // The one lot: the top row of its first symbol, the rest of the reels from its other two.
            game.SlotMachineLayoutGroups = new SlotMachineLayoutGroupSet(game, new[] { new SlotMachineLayoutGroup { Id = 1 } });
            game.SlotMachineLayoutGroupMaps = new SlotMachineLayoutGroupMapSet(game, new[] { new SlotMachineLayoutGroupMap {
                Id = 1, SlotMachineLayoutGroupId = 1,
                Reel1Symbol = 1, Reel2Symbol = 1, Reel3Symbol = 1, Reel4Symbol = 2, Reel5Symbol = 3, Reel6Symbol = 2, Reel7Symbol = 3, Reel8Symbol = 2, Reel9Symbol = 3,
            } });
            game.SlotMachineLots = new SlotMachineLotSet(game, new[] {
                new SlotMachineLot { Id = 1, SlotMachineLayoutGroupId = 1, SlotMachineSymbolId1 = 1, SlotMachineSymbolId2 = 2, SlotMachineSymbolId3 = 3, Weight = 1 },
            });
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

            // LSSlotMachinePanel.StartRolling, once the bet is paid.
            Assert.True(machine.Roll());
            machine.DrawLotAndStop();
            Assert.True(EngineLoop.RunUntil(() => !machine.IsRolling, 3000));

            Assert.Equal(100, game.Player.Coin);
            Assert.Equal("A", machine.reels[0, 1].CenterSymbol.Name);
        }
    
        /// <summary>A town holding one building of the given id, bought as the shop does, and the player's other status.</summary>
        internal static PlayerBuilding TownWith(GameContext game, int buildingId, buildings_building_type type, LevelBuilding level)
        {
            game.Buildings = new BuildingSet(game, new[] { new Building { Id = buildingId, Name = "b", BuildingType = type, Width = 2, MaxBuildings = 0 } });
            level.Id = 1; level.BuildingId = buildingId; level.Level = 1;
            game.LevelBuildings = new LevelBuildingSet(game, new[] { level });
            game.RequiredItemsToBuilds = new RequiredItemsToBuildSet(game);
            game.LevelPlayers = new LevelPlayerSet(game, new[] { new LevelPlayer { Id = 1, Level = 1, ExperienceOrFillCount = 0 } });
            var street = game.Street;
            street.PlayerScenes = new PlayerSceneSet(street, new[] { new PlayerScene { Id = 1, PlayerId = 1, SceneId = scenes_id.Loft, LandX1 = 0, LandX2 = 6 } });
            street.PlayerItems = new PlayerItemSet(street);
            street.PlayerBuildings = new PlayerBuildingSet(street);
            street.OtherStatuses = new OtherStatusSet(street, new[] { new OtherStatus { Id = 1 } });
            PlayerBuilding bought = null;
            street.PlayerBuildings.BuyBuilding(scenes_id.Loft, game.Buildings.Get(buildingId), (e, pb) => bought = pb);
            bought.Status = player_buildings_status.ConstructCompleted;
            return bought;
        }

        [Fact]
        public void PremiumGachaNeverDrawsTheBuildingDrawnLastTime()
        {
            var game = ManagersTests.NewGame();
            game.Buildings = new BuildingSet(game, new[] {
                new Building { Id = 1, Name = "a", BuildingType = buildings_building_type.House, Width = 2 },
                new Building { Id = 2, Name = "b", BuildingType = buildings_building_type.House, Width = 2 },
                new Building { Id = 3, Name = "c", BuildingType = buildings_building_type.Shop, Width = 2 },
            });
            game.Street.OtherStatuses = new OtherStatusSet(game.Street, new[] { new OtherStatus { Id = 1, LastGachaSeriesBuildingId = 1 } });
            var series = new GachaSeries {
                Id = 9, WeightOfHouse = 1,
                GachaSeriesBuildings = new[] { 1, 2, 3 }.Select(id => new GachaSeriesBuilding { Id = id, GachaSeriesId = 9, BuildingId = id, weight = 1 }).ToList(),
            };

            for (int i = 0; i < 10; i++) {
                Assert.Equal(2, new PremiumGacha(series).DoGacha().BuildingId);
            }
        }
    
        [Fact]
        public void AFortuneCostsItsHeartsAndRecordsThePrize()
        {
            var game = ManagersTests.NewGame();
            Windows(typeof(LSFortuneTellingGetPrizeDialog));
            game.BalanceSettingsSet = new BalanceSettingsSet(game, new[] { new BalanceSettings { Id = 1, RequiredHeartForGacha = 10 } });
            // Only prize 2 can be won: weight 0 never wins, and prize 3 is not offered in Japanese.
            game.GachaItems = new GachaItemSet(game, new[] {
                new GachaItem { Id = 1, ItemType = gacha_items_item_type.Coin, Coin = 100, RarityType = gacha_items_rarity_type.Normal, WinWeight = 0, LanguageMask = new LSLanguageMask(1) },
                new GachaItem { Id = 2, ItemType = gacha_items_item_type.Coin, Coin = 100, RarityType = gacha_items_rarity_type.Normal, WinWeight = 1, LanguageMask = new LSLanguageMask(1) },
                new GachaItem { Id = 3, ItemType = gacha_items_item_type.Coin, Coin = 100, RarityType = gacha_items_rarity_type.Normal, WinWeight = 1, LanguageMask = new LSLanguageMask(2) },
            });
            game.Street.PlayerUranaiHistories = new PlayerUranaiHistorySet(game.Street);
            game.Player.AddHeart(55);
            var room = new GameObject("room").AddComponent<LSFortuneTellingRoomPanel>();

            // Each card turned over (FortuneCardController) draws one fortune.
            for (int i = 0; i < 5; i++)
                room.DoFortuneTelling();

            Assert.Equal(5, (int)game.Player.Heart);
            Assert.Equal(500, game.Player.Coin);
            var history = game.Street.PlayerUranaiHistories.OrderByCreatedDescending();
            Assert.Equal(5, history.Count);
            Assert.All(history, x => Assert.Equal(2, x.ResultGachaItemId));
        }
    
        [Fact]
        public void FishingGivesThreeCatchesThenRestartsAfterTheFishingHousesRecoveryTime()
        {
            var game = ManagersTests.NewGame();
            Windows(typeof(LSFishDialog));
            var level = new LevelBuilding();
            typeof(LevelBuilding).GetField("_recoveryTime", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(level, (int?)5);
            TownWith(game, (int)buildings_id.FishingHouse, buildings_building_type.Fishing, level);
            game.Items = new ItemSet(game, new[] { new Item { Id = 30, Name = "fish", ImageSpriteId = 1, FieldItemAppearedWeight = 1, LanguageMask = new LSLanguageMask(1) } });
            game.Sprites = new SpriteSet(game, new[] { new Sprite { Id = 1, Name = "fish" } });
            game.AssetBundleData = new AssetBundleDataSet(game);
            Activities(game.Street);
            // The fish was caught before (a first catch writes its record to the save database at once).
            game.Street.PlayerHadItems = new PlayerHadItemSet(game.Street, new[] { new PlayerHadItem { Id = 1, ItemId = 30, NumberOfGet = 1 } });

            var river = new GameObject("river");
            river.SetActive(false);
            var manager = river.AddComponent<FishGameManager>();
            manager.fishRodManager = new GameObject("rod").AddComponent<FishRodManager>();
            manager.fishRodManager.fishRod = manager.fishRodManager.gameObject.AddComponent<FishRod>();
            manager.fishRodManager.fishRod.chainArr = new[] { new GameObject("chain") };
            manager.fish = new GameObject("fish");
            manager.fish.SetActive(false);
            manager.fishScript = manager.fish.AddComponent<Fish>();
            manager.fishDetector = new GameObject("detector").AddComponent<FishDetector>();
            manager.timeApparitionMin = manager.timeApparationMax = 1000;
            new GameObject("SoundManager").AddComponent<SoundManager>();
            river.SetActive(true);

            // The fish field's panel or building starts the game; each fish pulled out ends with FishRodManager's call.
            manager.StartGame();
            for (int i = 0; i < 3; i++) {
                Assert.True(manager.CanFishing);
                manager.OnFishTakenProcessEnd();
                // The catch is shown; its OK button (a UIButtonMessage) sends the next fish.
                var dialog = SE9UIManager.GetShownWindow<LSFishDialog>();
                Assert.NotNull(dialog);
                dialog.SendMessage("Ok_Click", dialog.okButton);
                EngineLoop.Step();
            }

            Assert.Equal(3, game.Street.PlayerItems.GetQuantityOfPlayerItems(30));
            Assert.False(manager.CanFishing);

            EngineLoop.FrameTime = 1f;
            try { EngineLoop.RunFrames(7); }
            finally { EngineLoop.FrameTime = 1f / 30f; }

            Assert.True(manager.CanFishing);
            Assert.Equal(3, manager.FishingRemainingNum);
        }
    
        [Fact]
        public void AFullStampCardGivesItsRewardsAndStartsOver()
        {
            var game = ManagersTests.NewGame();
            var street = game.Street;
            game.StampRewards = new StampRewardSet(game, new[] {
                new StampReward { Id = 1, StampCounts = 5, RewardType = (int)LSReceivableRewardType.Coin, RewardQuantity = 100 },
                new StampReward { Id = 2, StampCounts = 10, RewardType = (int)LSReceivableRewardType.Heart, RewardQuantity = 30 },
            });
            // Ten stamps from premium gachas charged into the card; each reward is claimed from LSGachaStampGetItemDialogOverlap.
            street.PlayerStampCounts = new PlayerStampCountSet(street, new[] { new PlayerStampCount { Id = 1, PlayerId = 1, StampCounts = 10 } });
            var card = street.PlayerStampCount;

            Assert.True(card.ReceiveStampItem(game.StampRewards.Get(1)));
            Assert.Equal(100, game.Player.Coin);
            Assert.Equal(5, card.LastReceivedRewardStampCounts);

            Assert.True(card.ReceiveStampItem(game.StampRewards.Get(2)));
            Assert.Equal(30, (int)game.Player.Heart);
            Assert.Equal(0, card.LastReceivedRewardStampCounts);
        }
    }
}
