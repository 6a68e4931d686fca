using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Xunit;

namespace TallaZa.Tests
{
    /// <summary>
    /// The town-building jobs as a new player plays them from the start, with taps: the start panel, selling the Loft's
    /// preset workshop (the new player's first coins) and buying a shop with them, a new resident's welcome, decorating and a combo,
    /// moving, range-selecting and inserting, storing, changing area through the map and a gate, upgrading a building and
    /// expanding the land, and the night's moon. Each also makes a mistake its code checks for, which changes nothing.
    /// </summary>
    [Collection("Boot")]
    public sealed class JobsTownBuildingStartTests : IDisposable
    {
        const string Shop = "UI Root (2D)/MainMenuController/";
        const string Panels = "UI Root (2D)/LSPanelController/";
        const string Town = "UI Root (3D)/Panel/Buildings/";
        const string Dialog = "UIRoot/Dialog/Anchor/";

        readonly StartSession session = new StartSession();

        public void Dispose()
        {
            session.Dispose();
        }

        string Play(params string[] actions)
        {
            session.StartServer();
            return session.Play(string.Join("\n", actions) + "\nquit\n");
        }

        static string[] Menu(string button)
        {
            return new[] { "tap " + Shop + "MenuRoll_Tap", "wait 1", "tap " + Shop + button, "wait 2" };
        }

        // The screens a later start opens first, where they show: the notices, the day's login bonus, the notice dialog, the start panel.
        static readonly string[] Opening =
        {
            "tap UIRoot/Overlap/Anchor/LSConfirmDialogOverlap[UIWindow]/Cancel_Click", "wait 1", "tap " + Dialog + "LSConfirmDialog[UIWindow]/Ok_Click", "wait 1",
            "tap UIRoot/Overlap/Anchor/LSLoginBonusConfirmOverlap[UIWindow]/OnOKClick", "wait 1", "tap " + Dialog + "LSLoginBonusSeriesDialog[UIWindow]/OnOKClick", "wait 1",
            "tap " + Dialog + "LSNoticeDialog[UIWindow]/ButtonClose_Click", "wait 1", "tap UIRoot/Panel/Anchor/LSStartingPanel[UIWindow]/ButtonStart_Tap", "wait 2",
        };

        // To the Forest through the map, and back to the Loft through its door's gate.
        static readonly string[] ToForest = Menu("MapMenu_Click").Concat(new[] { "tap UIRoot/Panel/Anchor/LSPanelMapContent[UIWindow]/forestAnimation", "wait 5" }).ToArray();
        static readonly string[] ToLoft = { "tap " + Town + "Loft Door in Forest", "wait 1", "tap " + Panels + "LSGatePanel/funcButton", "wait 5" };

        // Selling the Loft's workshop: its side panel, the utility panel's trash and the confirm dialog's OK.
        static readonly string[] SellWorkshop =
        {
            "tap " + Town + "Loft Workshop", "wait 1", "tap " + Panels + "LSPanelWorkShop/utilityButton", "wait 1",
            "tap " + Panels + "LSPanelBuildingUtility/trashButton", "wait 1", "tap " + Dialog + "LSConfirmDialog[UIWindow]/Ok_Click", "wait 1",
        };

        // Buying the shop list's item at `index` on the first tab, and placing it where the shop puts it.
        static string[] Buy(int index)
        {
            var item = "UIRoot/Draggable/LSShopScrollListView/grid/" + index.ToString("000");
            return Menu("ShopMenu_Click").Concat(new[] {
                "tap UIRoot/Panel/Anchor/LSShopMenuMainPanel[UIWindow]/tabMenuArea/0000/tabSprite", "wait 2",
                "tap " + item + "/Click", "wait 1", "tap " + item + "/Navigation/navigationObj", "wait 3",
                "tap UIRoot/Panel/Anchor/LSMovingBuildingPanel[UIWindow]/OkClick", "wait 2",
            }).ToArray();
        }

        [Fact]
        public void TheStartPanelOpensFromTheMenuAndItsStartButtonClosesIt()
        {
            var output = Play(Menu("OtherMenu_Click").Concat(new[] {
                "screen", "tap UIRoot/Overlap/Anchor/LSConfirmDialogOverlap[UIWindow]/Cancel_Click", "wait 1",
                // The panel's opening dialogs: the name notice, the day's login bonus and its series.
                "tap " + Dialog + "LSConfirmDialog[UIWindow]/Ok_Click", "wait 1",
                "tap UIRoot/Overlap/Anchor/LSLoginBonusConfirmOverlap[UIWindow]/OnOKClick", "wait 1",
                "tap UIRoot/Dialog/Anchor/LSLoginBonusSeriesDialog[UIWindow]/OnOKClick", "wait 1",
                // A guest's messages button asks for a LINE login and opens nothing.
                "tap UIRoot/Panel/Anchor/LSStartingPanel[UIWindow]/ButtonMessage_Tap", "wait 2", "screen",
                "tap UIRoot/Overlap/Anchor/LSConfirmDialogOverlap[UIWindow]/Cancel_Click", "wait 1",
                "tap UIRoot/Panel/Anchor/LSStartingPanel[UIWindow]/ButtonStart_Tap", "wait 2", "screen",
            }).ToArray());

            var screens = StartSession.Screens(output);
            Assert.Contains("(LSStartingPanel, Opened)", screens[1]);
            Assert.Contains("label residentLabel", screens[1]);
            Assert.Contains("label 1: LineNotice_LoginGaHituyouDesu", screens[2]);
            Assert.DoesNotContain("LSMessageDialog", screens[2]);
            Assert.DoesNotContain("LSStartingPanel", screens[3]);
        }

        [Fact]
        public void SellingThePresetWorkshopPaysItsPriceAndBuysAShopThatIsBuiltInTime()
        {
            // Without coins the shop shows what is short, and nothing is bought.
            var tooPoor = Buy(0).Take(8).Concat(new[] { "screen", "state", "tap " + Dialog + "LSShortOfMaterialsDialog[UIWindow]/Close", "wait 1",
                "tap UIRoot/Panel/Anchor/LSShopMenuMainPanel[UIWindow]/Close", "wait 1" });
            var output = Play(tooPoor.Concat(SellWorkshop).Concat(new[] { "state" }).Concat(Buy(0)).Concat(new[] { "state", "wait 65", "state" }).ToArray());

            var shortage = StartSession.Screens(output)[1];
            Assert.Contains("(LSShortOfMaterialsDialog, Opened)", shortage);
            Assert.Contains("label uiRequiredQuantity: 200", shortage);
            var states = StartSession.States(output);
            Assert.Contains("coins 0, marbles 0, hearts 0, buildings 1: Loft Workshop 1", states[0]);
            Assert.Contains("coins 400, marbles 0, hearts 0, buildings 0", states[1]);
            Assert.Contains("coins 200,", states[2]);
            Assert.Contains("Bellies Shop 1", states[2]);
            Assert.Equal("2", session.Db("select status from player_buildings where building_id = 20"));
        }

        [Fact]
        public void AHouseBoughtFromTheHouseTabIsBuiltWithItsColourAndItsResident()
        {
            var house = Buy(0).Select(a => a.Replace("tabMenuArea/0000", "tabMenuArea/0001"));
            var output = Play(SellWorkshop.Concat(house).Concat(new[] { "wait 125", "state",
                "tap " + Town + "Alice's House", "wait 1", "screen", "tap " + Panels + "LSPanelHouse/OnResident1Clicked", "wait 2" }).ToArray());

            Assert.Contains("coins 100, marbles 0, hearts 0, buildings 1: Alice's House 1", StartSession.States(output).Last());
            Assert.Equal("2", session.Db("select status from player_buildings where building_id = 1"));
            Assert.Equal("1", session.Db("select count(*) from player_characters"));
            // Its side panel shows its resident, whose face takes a tap; the rows of no resident are hidden.
            var screen = StartSession.Screens(output)[1];
            Assert.Contains("label Level: Lv1", screen);
            Assert.Contains("tap " + Panels + "LSPanelHouse/OnResident1Clicked", screen);
            Assert.DoesNotContain("LSPanelHouse/OnResident2Clicked", screen);
            // Its colour is chosen when it is built (none of this house's in the master data), so its end runs through.
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void ANewResidentIsWelcomedIntoARabbitHouseOnceThePlayerPushedStart()
        {
            var house = Buy(1).Select(a => a.Replace("tabMenuArea/0000", "tabMenuArea/0001"));
            var output = Play(SellWorkshop.Concat(Menu("OtherMenu_Click")).Concat(new[] {
                "tap UIRoot/Overlap/Anchor/LSConfirmDialogOverlap[UIWindow]/Cancel_Click", "wait 1", "tap " + Dialog + "LSConfirmDialog[UIWindow]/Ok_Click", "wait 1",
                // The day's login bonus (200 coins) and its series, then the start button.
                "tap UIRoot/Overlap/Anchor/LSLoginBonusConfirmOverlap[UIWindow]/OnOKClick", "wait 1",
                "tap UIRoot/Dialog/Anchor/LSLoginBonusSeriesDialog[UIWindow]/OnOKClick", "wait 1",
                "tap UIRoot/Panel/Anchor/LSStartingPanel[UIWindow]/ButtonStart_Tap", "wait 2",
            }).Concat(house).Concat(new[] { "wait 125", "screen", "state" }).ToArray());

            // The house's resident is drawn from the master data's resident names and welcomed by name.
            var screen = StartSession.Screens(output)[1];
            Assert.Contains("(WelcomePanel, Opened)", screen);
            Assert.Contains("BuildingLevelUp_Yattekitayo", screen);
            Assert.Contains("coins 300, marbles 0, hearts 0, buildings 1: Rabbit House 1", StartSession.States(output).Last());
            Assert.Equal("1", session.Db("select count(*) from player_characters where name_id > 100"));
        }

        [Fact]
        public void DecosFloorsWallpapersAndPinsArePlacedFromTheShopsDecoTab()
        {
            const string construction = "UIRoot/Panel/Anchor/LSConstructionDecoPanel[UIWindow]/";
            var actions = SellWorkshop.ToList();
            // The deco tab's floor, flower bed, wallpaper and lamp post; floors and wallpapers are laid until the panel closes.
            foreach (var deco in new[] { 0, 1, 2, 3 })
            {
                var item = "UIRoot/Draggable/LSShopScrollListView/grid/" + deco.ToString("000");
                actions.AddRange(Menu("ShopMenu_Click"));
                actions.AddRange(new[] { "tap UIRoot/Panel/Anchor/LSShopMenuMainPanel[UIWindow]/tabMenuArea/0002/tabSprite", "wait 2",
                    "tap " + item + "/Click", "wait 1", "tap " + item + "/Navigation/navigationObj", "wait 3" });
                actions.AddRange(deco % 2 == 0 ? new[] { "tap " + construction + "uiOkButton", "wait 3", "tap " + construction + "Close", "wait 1" }
                    : new[] { "tap UIRoot/Panel/Anchor/LSMovingBuildingPanel[UIWindow]/OkClick", "wait 3" });
            }
            var output = Play(actions.Concat(new[] { "state", "screen" }).ToArray());

            Assert.Contains("coins 280, marbles 0, hearts 0, buildings 4: Loft Floor 1, Flower Bed 1, Blue Wallpaper 1, Lamp Post 1", StartSession.States(output).Last());
            var screen = StartSession.Screens(output).Last();
            Assert.Contains("tap UI Root (3D)/Panel/DecoFloor/Loft Floor", screen);
            Assert.Contains("tap UI Root (3D)/Panel/BackGround/Wallpaper/Blue Wallpaper", screen);
            Assert.Contains("tap " + Town + "Lamp Post", screen);
        }

        [Fact]
        public void AShopAndAFlowerBedSwapPlacesThroughTheUtilityPanel()
        {
            const string bed = "UIRoot/Draggable/LSShopScrollListView/grid/001";
            var output = Play(SellWorkshop.Concat(Buy(0)).Concat(Menu("ShopMenu_Click")).Concat(new[] {
                "tap UIRoot/Panel/Anchor/LSShopMenuMainPanel[UIWindow]/tabMenuArea/0002/tabSprite", "wait 2", "tap " + bed + "/Click", "wait 1",
                "tap " + bed + "/Navigation/navigationObj", "wait 3", "tap UIRoot/Panel/Anchor/LSMovingBuildingPanel[UIWindow]/OkClick", "wait 65",
                "tap " + Town + "Bellies Shop", "wait 1", "tap " + Panels + "LSPanelShop/utilityButton", "wait 1",
                "tap " + Panels + "LSPanelBuildingUtility/flipButton", "wait 2", "screen", "tap " + Town + "Flower Bed", "wait 2", "screen",
            }).ToArray());

            var screens = StartSession.Screens(output);
            Assert.Contains("(LSReplaceBuildingPanel, Opened)", screens[1]);
            Assert.DoesNotContain("LSReplaceBuildingPanel", screens[2]);
            // The shop stood left of the flower bed's section; now the bed stands first and the shop right of it.
            Assert.Equal("-1", session.Db("select land_x1 from player_buildings where building_id = 100"));
            Assert.Equal("0", session.Db("select land_x1 from player_buildings where building_id = 20"));
        }

        // The deco tab's item at `index`: its construction panel's OK `lays` times (floors lay tile after tile), or the move panel's OK.
        static string[] Deco(int index, int lays = 0)
        {
            const string construction = "UIRoot/Panel/Anchor/LSConstructionDecoPanel[UIWindow]/";
            var item = "UIRoot/Draggable/LSShopScrollListView/grid/" + index.ToString("000");
            return Menu("ShopMenu_Click").Concat(new[] { "tap UIRoot/Panel/Anchor/LSShopMenuMainPanel[UIWindow]/tabMenuArea/0002/tabSprite", "wait 2",
                "tap " + item + "/Click", "wait 1", "tap " + item + "/Navigation/navigationObj", "wait 3" })
                .Concat(lays == 0 ? new[] { "tap UIRoot/Panel/Anchor/LSMovingBuildingPanel[UIWindow]/OkClick", "wait 3" }
                    : Enumerable.Repeat(new[] { "tap " + construction + "uiOkButton", "wait 3" }, lays).SelectMany(a => a).Concat(new[] { "tap " + construction + "Close", "wait 1" }))
                .ToArray();
        }

        [Fact]
        public void AShopIsMovedWhereTheFingerTapsThenRangeSelectedAndInsertedWithAFlowerBed()
        {
            const string floor = "UI Root (3D)/Panel/DecoFloor/Loft Floor", moving = "UIRoot/Panel/Anchor/LSMovingBuildingPanel[UIWindow]/";
            const string insertOk = "tap UIRoot/Panel/Anchor/LSInsertBuildingPanel[UIWindow]/uiOkButton";
            var bedUtility = new[] { "tap " + Town + "Flower Bed", "wait 1", "tap " + Panels + "LSBonusPanel/utilityButton", "wait 1" };
            // The shop (sections -1 to 1), three floor tiles from section 0, the flower bed at 3.
            var output = Play(SellWorkshop.Concat(Buy(0)).Concat(Deco(0, 3)).Concat(Deco(1)).Concat(new[] { "wait 65",
                "tap " + Town + "Bellies Shop", "wait 1", "tap " + Panels + "LSPanelShop/utilityButton", "wait 1",
                "tap " + Panels + "LSPanelBuildingUtility/moveButton", "wait 2",
                // Onto the flower bed it does not fit: its OK leaves it where it stood, the panel open.
                "tap " + Town + "Flower Bed", "wait 1", "tap " + moving + "OkClick", "wait 2", "screen",
                "tap " + floor + "#3", "wait 1", "tap " + moving + "OkClick", "wait 2", "screen" })
                // The shop and the bed (1 to 4) selected, inserted at the first floor tile's section.
                .Concat(bedUtility).Concat(new[] { "tap " + Panels + "LSPanelBuildingUtility/rangeSelectionButton", "wait 2",
                    "tap " + Town + "Bellies Shop", "wait 1", "tap UIRoot/Panel/Anchor/LSRangeSelectionBuildingPanel[UIWindow]/uiOkButton", "wait 2",
                    "tap " + floor, "wait 1", insertOk, "wait 2" })
                // The bed inserted left of the shop, which makes room.
                .Concat(bedUtility).Concat(new[] { "tap " + Panels + "LSPanelBuildingUtility/insertButton", "wait 2",
                    "tap " + Town + "Bellies Shop", "wait 1", insertOk, "wait 2", "state" }).ToArray());

            var screens = StartSession.Screens(output);
            Assert.Contains("(LSMovingBuildingPanel, Opened)", screens[1]);
            Assert.DoesNotContain("LSMovingBuildingPanel", screens[2]);
            Assert.Contains("coins 150, marbles 0, hearts 0, buildings 5", StartSession.States(output).Last());
            Assert.Equal("0", session.Db("select land_x1 from player_buildings where building_id = 100"));
            Assert.Equal("1", session.Db("select land_x1 from player_buildings where building_id = 20"));
        }

        [Fact]
        public void AShopBesideTwoFlowerBedsMakesAComboAndWallpapersAreLaidWhileTheCoinsLast()
        {
            var shop = new[] { "tap " + Town + "Bellies Shop", "wait 1", "screen" };
            // Then a lamp post (40 coins), and wallpapers (30 each) are laid until the coins fall short.
            var laying = Deco(2, 3).Take(Deco(2, 3).Length - 2);
            var wallpapers = Deco(3).Concat(laying).Concat(new[] { "screen", "tap " + Dialog + "LSShortOfMaterialsDialog[UIWindow]/Close", "wait 1",
                "tap UIRoot/Panel/Anchor/LSConstructionDecoPanel[UIWindow]/Close", "wait 1", "state" });
            var output = Play(SellWorkshop.Concat(Buy(0)).Concat(new[] { "wait 65" }).Concat(Deco(1)).Concat(shop).Concat(Deco(1)).Concat(shop)
                .Concat(wallpapers).ToArray());

            // The combo (the shop and two beds side by side, master row) adds its bonus to the shop's.
            var screens = StartSession.Screens(output);
            Assert.Contains("side panel: " + Panels + "LSPanelShop (LSPanelShop)", screens[1]);
            Assert.Contains("label bonusLabel: +0%", screens[1]);
            Assert.Contains("label bonusLabel: +10%", screens[2]);
            Assert.Contains("(LSShortOfMaterialsDialog, Opened)", screens[3]);
            Assert.Contains("label uiRequiredQuantity: 30", screens[3]);
            Assert.Contains("coins 0, marbles 0, hearts 0, buildings 6: Bellies Shop 1, Flower Bed 1, Flower Bed 1, Lamp Post 1, Blue Wallpaper 1, Blue Wallpaper 1", StartSession.States(output).Last());
        }

        [Fact]
        public void TheLandIsExpandedByItsLeftScrollForCoinsAndNotWithoutCoinsOrMarbles()
        {
            var expand = new[] { "tap UI Root (3D)/Panel/ScrollObject/LeftScrollObject/ClickScroll", "wait 2",
                "tap " + Dialog + "LSExpandLandDialog[UIWindow]/uiUseCoinButton", "wait 2", "tap " + Dialog + "LSConfirmDialog[UIWindow]/Ok_Click", "wait 2", "screen" };
            var cancel = new[] { "tap " + Dialog + "LSConfirmDialog[UIWindow]/Cancel_Click", "wait 1" };
            var withMarbles = expand.Select(a => a.Replace("uiUseCoinButton", "uiUseMarbleButton"));
            var output = Play(withMarbles.Concat(cancel).Concat(expand).Concat(cancel).Concat(new[] { "state" })
                .Concat(SellWorkshop).Concat(expand).Concat(new[] { "wait 3", "state" }).ToArray());

            // Without marbles or coins the code says so and the land stays; with the workshop's 400 coins it takes 100 and
            // grows by five sections.
            var screens = StartSession.Screens(output);
            Assert.Contains("label 1: Error_MarbleMessage", screens[1]);
            Assert.Contains("label 1: Error_CoinMessage", screens[2]);
            var states = StartSession.States(output);
            Assert.Contains("coins 0,", states[0]);
            Assert.Contains("coins 300, marbles 0, hearts 0, buildings 0", states[1]);
            Assert.Equal("-10", session.Db("select land_x1 from player_scenes where scene_id = 1"));
        }

        [Fact]
        public void AShopIsStoredInTheWarehouseWhoseBackButtonLeadsToTheLoft()
        {
            // The first stones sold (210 coins) and the workshop (400) pay for the door, the shop and a flower bed; the shop and the bed are stored.
            const string stone = "tap UI Root (3D)/Panel/Buildings/CanPopItem(Clone)";
            var stones = new[] { stone, "wait 1", stone, "wait 1", stone, "wait 1" }.Concat(Menu("ItemMenu_Click")).Concat(new[] {
                "tap UIRoot/Panel/Anchor/LSPanelItems[UIWindow]/OnSellALotButtonClick", "wait 1",
                "tap UIRoot/Dialog/Anchor/LSSellALotItemDialog[UIWindow]/SellAllButtonOnClicked", "wait 1",
                "tap UIRoot/Overlap/Anchor/LSConfirmDialogOverlap[UIWindow]/Ok_Click", "wait 1", "tap UIRoot/Panel/Anchor/LSPanelItems[UIWindow]/Close", "wait 1" });
            Func<string, string, string[]> store = (building, panel) => new[] { "tap " + Town + building, "wait 1", "tap " + Panels + panel + "/utilityButton", "wait 1",
                "tap " + Panels + "LSPanelBuildingUtility/warehouseButton", "wait 2", "tap " + Dialog + "LSConfirmDialog[UIWindow]/Ok_Click", "wait 2" };
            var output = Play(stones.Concat(SellWorkshop).Concat(Buy(2)).Concat(Buy(0)).Concat(Deco(1)).Concat(new[] { "wait 65" })
                .Concat(store("Bellies Shop", "LSPanelShop")).Concat(store("Flower Bed", "LSBonusPanel"))
                .Concat(Menu("MapMenu_Click")).Concat(new[] { "tap UIRoot/Panel/Anchor/LSPanelMapContent[UIWindow]/warehouseAnimation", "wait 5", "state", "screen",
                // The shop tapped in the warehouse shows its put-back icon, which takes it back into the Loft.
                "tap " + Town + "Bellies Shop", "wait 1", "tap UI Root (2D) Icons/IconsContainer/putWarehouseIconPrefab(Clone)", "wait 2",
                "tap UI Root (2D)/LSWarehousePanel(Clone)/OnBackClick", "wait 5", "state", "screen" }).ToArray());

            var states = StartSession.States(output);
            Assert.Contains("scene Warehouse, level 1, coins 160, marbles 0, hearts 0, buildings 3: Warehouse Door 1, Bellies Shop 1, Flower Bed 1", states[0]);
            Assert.Contains("scene Loft,", states[1]);
            var screens = StartSession.Screens(output);
            Assert.Contains("tap " + Town + "Bellies Shop", screens[1]);
            Assert.Contains("tap " + Town + "Flower Bed", screens[1]);
            Assert.Contains("tap " + Town + "Bellies Shop", screens[2]);
            Assert.DoesNotContain("tap " + Town + "Flower Bed", screens[2]);
            // The bed stays stored, beside the shop's two sections at the warehouse's left end; the shop stands in the Loft again.
            Assert.Equal("1", session.Db("select count(*) from player_buildings where building_id = 100 and status = 8 and scene_id = 5"
                + " and land_x1 = (select land_x1 + 2 from player_scenes where scene_id = 5)"));
            Assert.Equal("1", session.Db("select count(*) from player_buildings where building_id = 20 and status = 2 and scene_id = 1"));
        }

        [Fact]
        public void TheWaterWheelFilledWithABucketFromTheForestWorkshopGivesWaterOnceAndNotUnfilled()
        {
            const string icon = "UI Root (2D) Icons/IconsContainer/waterWheelIconPrefab(Clone)";
            var fill = new[] { "tap " + Town + "Water Wheel", "wait 1", "tap " + Panels + "LSPanelWaterWheel/FillBucket", "wait 2" };
            var output = Play(SellWorkshop.Concat(Buy(3)).Concat(new[] { "wait 65" }).Concat(fill).Concat(new[] { "screen", "state" }).ToArray());

            Assert.Contains("label 1: Forest_BaketuNai", StartSession.Screens(output)[1]);
            Assert.DoesNotContain(icon, StartSession.Screens(output)[1]);
            Assert.Contains("coins 100, marbles 0, hearts 0, buildings 1: Water Wheel 1", StartSession.States(output).Last());
            // The Forest Workshop makes the bucket of two herbs in 60 s of the phone's clock, which --fast does not run: the
            // phone's copy of the recipe makes it at once.
            session.Db("update item_materials set base_required_seconds = 0 where item_id = 4");
            // The login bonus's 200 coins buy the Forest's door; there two herbs make the bucket, which fills the wheel: its bar,
            // filled in a second, shows the wheel's icon.
            output = session.Play(string.Join("\n", Opening.Concat(Buy(1)).Concat(new[] { "wait 65" }).Concat(ToForest).Concat(new[] {
                "tap " + Town + "CanPopItem(Clone)#3", "wait 1", "tap " + Town + "CanPopItem(Clone)#4", "wait 1",
                "tap " + Town + "Forest Workshop", "wait 2", "tap " + Panels + "LSPanelWorkShop/OnGenerate_Tap", "wait 2",
                "tap UIRoot/Draggable/LSWorkShopListView/grid/0000000/GenerateItem", "wait 2",
                "tap UI Root (2D) Icons/IconsContainer/generatedItemIconPrefab(Clone)", "wait 2" }).Concat(ToLoft).Concat(fill)
                .Concat(new[] { "screen", "tap " + icon, "wait 1", "screen" })) + "\nquit\n");

            var screens = StartSession.Screens(output);
            Assert.Contains("  tap " + icon, screens[1]);
            Assert.DoesNotContain(icon, screens[2]);
            Assert.Equal("1", session.Db("select quantity from player_items where item_id = 27"));
            Assert.Equal("1", session.Db("select quantity from player_items where item_id = 4"));
            // Emptied, the wheel shows no icon at the next launch, and gives no more water.
            output = session.Play(string.Join("\n", Opening.Concat(new[] { "screen", "tap " + icon, "wait 1" })) + "\nquit\n");

            Assert.DoesNotContain("  tap " + icon, StartSession.Screens(output)[1]);
            Assert.Equal("0", session.Db("select water_wheel_fill_water from other_status"));
            Assert.Equal("1", session.Db("select quantity from player_items where item_id = 27"));
        }

        [Fact]
        public void TheForestOpensOnTheMapOnceItsDoorStandsAndItsGateLeadsBack()
        {
            var forest = ToForest.Concat(new[] { "state" });
            var output = Play(forest.Concat(new[] { "tap UIRoot/Panel/Anchor/LSPanelMapContent[UIWindow]/Close", "wait 1" })
                .Concat(SellWorkshop).Concat(Buy(1)).Concat(new[] { "wait 65" }).Concat(forest)
                .Concat(ToLoft).Concat(new[] { "state" }).ToArray());

            Assert.Contains("forestAnimation' takes no taps", output);
            var states = StartSession.States(output);
            Assert.Contains("scene Loft,", states[0]);
            Assert.Contains("scene Forest,", states[1]);
            Assert.Contains("coins 100,", states[1]);
            Assert.Contains("Loft Door in Forest 1, Forest Workshop 1", states[1]);
            Assert.Contains("scene Loft,", states[2]);
        }

        [Fact]
        public void AWorkshopIsUpgradedWhenItsPriceIsPaidAndNotBeforeAndThenLooksLikeALowerLevel()
        {
            Func<string, string[]> upgrade = button => new[] { "wait 1", "tap " + Panels + "LSPanelWorkShop/upgradeButton", "wait 1", "screen",
                "tap " + Dialog + "LSBuildingUpgradeDialog[UIWindow]/" + button, "wait 3", "state" };
            var output = Play(new[] { "tap " + Town + "Loft Workshop" }.Concat(upgrade("Close")).Concat(SellWorkshop).Concat(Buy(1))
                .Concat(new[] { "wait 65" }).Concat(ToForest)
                .Concat(new[] { "tap " + Town + "Forest Workshop" })
                .Concat(upgrade("UpgradeButton")).Concat(new[] { "wait 65", "state", "tap " + Town + "Forest Workshop", "wait 1",
                    "tap " + Panels + "LSPanelWorkShop/levelChangeButton", "wait 1", "screen",
                    "tap " + Dialog + "LSBuildingLevelChangeDialog[UIWindow]/OnLevel1ButtonClicked", "wait 5" }).ToArray());

            var screens = StartSession.Screens(output);
            // The Loft's workshop asks 1600 coins for its second level; with none the upgrade is not offered and nothing changes.
            Assert.Contains("label uiRequiredQuantity: 1600", screens[1]);
            Assert.DoesNotContain("  tap " + Dialog + "LSBuildingUpgradeDialog[UIWindow]/UpgradeButton", screens[1]);
            Assert.Contains("  tap " + Dialog + "LSBuildingUpgradeDialog[UIWindow]/UpgradeButton", screens[2]);
            var states = StartSession.States(output);
            Assert.Contains("coins 0,", states[0]);
            Assert.Contains("Loft Workshop 1", states[0]);
            Assert.Contains("label uiRequiredQuantity: 100", screens[2]);
            Assert.Contains("coins 0,", states[1]);
            Assert.Contains("Forest Workshop 2", states[2]);
            // At its top level it may look like a lower one: only the first level's button takes taps.
            Assert.Contains("LSBuildingLevelChangeDialog[UIWindow]/OnLevel1ButtonClicked", screens[3]);
            Assert.DoesNotContain("OnLevel2ButtonClicked", screens[3]);
            Assert.Equal("2", session.Db("select level from player_buildings where building_id = 57"));
            Assert.Equal("1", session.Db("select appearance_level from player_buildings where building_id = 57"));
        }

        // Job 42: the game's day (600 s) counts from the base time its clock saved at the first launch, 120 s before it
        // (DAYTIME). A day and 250 s away (the base time set back), the next launch opens 370 s into day 1, at NIGHT.
        [Fact]
        public void TheMoonComesAtNightAndItsTapGivesOneMoonPieceAGameDay()
        {
            const string moon = "UI Root (3D)/Panel/CelestialObject(Clone)/MoonObject/Moon";
            session.StartServer();
            var day = session.Play("screen\nquit\n");
            var file = Directory.GetFiles(session.PhoneData, "baseTime.xml", SearchOption.AllDirectories).Single();
            var saved = XDocument.Load(file);
            saved.Root.Value = XmlConvert.ToString(XmlConvert.ToDateTime(saved.Root.Value, XmlDateTimeSerializationMode.RoundtripKind).AddSeconds(-850),
                XmlDateTimeSerializationMode.RoundtripKind);
            saved.Save(file);

            var night = session.Play(string.Join("\n", Opening.Concat(new[] { "wait 2", "screen", "tap " + moon, "wait 2", "tap " + moon, "wait 1" })) + "\nquit\n");

            Assert.DoesNotContain(moon, StartSession.Screens(day)[1]);
            Assert.Contains("  tap " + moon, StartSession.Screens(night)[1]);
            // One moon piece (item 2), on game day 1; the moon is then off until the next day, and a second tap gives nothing.
            Assert.Equal("1", session.Db("select coalesce(sum(quantity), 0) from player_items where item_id = 2"));
            Assert.Equal("1", session.Db("select day_of_get_moonpiece from other_status"));
            Assert.Contains("start: '" + moon + "' takes no taps", night);
        }
    }
}
