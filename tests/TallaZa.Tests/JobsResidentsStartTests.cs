using System;
using System.Linq;
using Xunit;

namespace TallaZa.Tests
{
    /// <summary>
    /// The residents' jobs as a new player plays them from the start, with taps: Lewis, who walks the town from the start,
    /// his side panel with his clock and its dials' hints, and his photo, sent over LINE only by a LINE member; a house
    /// bought with the coins of the Loft's preset workshop, its resident's side panel (a tap on her in the town), and a
    /// dress bought for her with coins, kept in her custom parts, and Lewis's coat; the LINE member's Rabbit House resident
    /// dressed by the random change, paid with coins.
    /// </summary>
    [Collection("Boot")]
    public sealed class JobsResidentsStartTests : IDisposable
    {
        const string Menu = "UI Root (2D)/MainMenuController/";
        const string Panels = "UI Root (2D)/LSPanelController/";
        const string Clothes = "UIRoot/Panel/Anchor/LSClothChangePanel[UIWindow]/";

        readonly StartSession session = new StartSession();

        public void Dispose()
        {
            session.Dispose();
        }

        // Selling the Loft's workshop (400 coins) and buying Alice's House from the shop's house tab (300), built in two minutes.
        static readonly string[] AHouse =
        {
            "tap UI Root (3D)/Panel/Buildings/Loft Workshop", "wait 1", "tap " + Panels + "LSPanelWorkShop/utilityButton", "wait 1",
            "tap " + Panels + "LSPanelBuildingUtility/trashButton", "wait 1", "tap UIRoot/Dialog/Anchor/LSConfirmDialog[UIWindow]/Ok_Click", "wait 1",
            "tap " + Menu + "MenuRoll_Tap", "wait 1", "tap " + Menu + "ShopMenu_Click", "wait 2",
            "tap UIRoot/Panel/Anchor/LSShopMenuMainPanel[UIWindow]/tabMenuArea/0001/tabSprite", "wait 2",
            "tap UIRoot/Draggable/LSShopScrollListView/grid/000/Click", "wait 1", "tap UIRoot/Draggable/LSShopScrollListView/grid/000/Navigation/navigationObj", "wait 3",
            "tap UIRoot/Panel/Anchor/LSMovingBuildingPanel[UIWindow]/OkClick", "wait 2", "wait 125",
        };

        // The Loft's three stones gathered and sold from the items bag (210 coins).
        static readonly string[] StonesSold = Enumerable.Repeat(new[] { "tap UI Root (3D)/Panel/Buildings/CanPopItem(Clone)", "wait 1" }, 3).SelectMany(a => a).Concat(new[] {
            "tap " + Menu + "MenuRoll_Tap", "wait 1", "tap " + Menu + "ItemMenu_Click", "wait 2", "tap UIRoot/Panel/Anchor/LSPanelItems[UIWindow]/OnSellALotButtonClick", "wait 1",
            "tap UIRoot/Dialog/Anchor/LSSellALotItemDialog[UIWindow]/SellAllButtonOnClicked", "wait 1", "tap UIRoot/Overlap/Anchor/LSConfirmDialogOverlap[UIWindow]/Ok_Click", "wait 1",
            "tap UIRoot/Panel/Anchor/LSPanelItems[UIWindow]/Close", "wait 1" }).ToArray();

        // The resident's clothes panel from her side panel, its first row's first cloth selected and bought with coins.
        static string[] ClothesBought(string resident)
        {
            return new[] { "tap UI Root (3D)/Panel/Characters/" + resident, "wait 1", "tap " + Panels + "LSPanelResident/OnClothChangeClick", "wait 2", "screen",
                "tap UIRoot/Draggable/LSClothChangeClothClassListView/grid/0000000/uiClothesGrid/uiClothItemPrefab", "wait 1", "tap " + Clothes + "BuyButton_Click", "wait 1",
                "tap UIRoot/Dialog/Anchor/LSClothChangeBuyConfirmDialog[UIWindow]/OkButton_Click", "wait 2", "state" };
        }

        // Lewis's side panel, his photo taken there and sent from its preview.
        const string LewisPhotoSent = "tap UI Root (3D)/Panel/Characters/Lewis\nwait 1\ntap " + Panels + "LSPanelResident/PolaroidCamera/TakePhoto\nwait 2\n"
            + "tap UIRoot/Panel/Anchor/LSPolaroidCameraPreview[UIWindow]/SendPhoto\nwait 1\n";

        [Fact]
        public void LewisShowsHisClockAndHisPhotoGoesOverLineAndAResidentChangesHerClothesForCoins()
        {
            session.StartServer();
            // Lewis's clock, a dial with no hint yet; his photo sent by a guest, who has no LINE: nothing goes, the preview closes.
            var output = session.Play(string.Join("\n", new[] {
                "tap UI Root (3D)/Panel/Characters/Lewis", "wait 1", "screen",
                "tap " + Panels + "LSPanelResident/Clock/OnClockClick", "wait 1",
                "tap UIRoot/Panel/Anchor/LSClockPanel[UIWindow]/clockItem1/Number", "wait 1", "screen",
                "tap UIRoot/Dialog/Anchor/LSHintDialog[UIWindow]/Close", "wait 1", LewisPhotoSent + "screen" }.Concat(AHouse).Concat(new[] {
                "tap UI Root (3D)/Panel/Characters/Resident", "wait 1", "screen",
                "tap " + Panels + "LSPanelResident/OnClothChangeClick", "wait 2",
                "screen", "state",
                "tap UIRoot/Draggable/LSClothChangeClothClassListView/grid/0000000/uiClothesGrid/uiClothItemPrefab", "wait 1",
                "tap " + Clothes + "BuyButton_Click", "wait 1",
                "tap UIRoot/Dialog/Anchor/LSClothChangeBuyConfirmDialog[UIWindow]/OkButton_Click", "wait 2", "state", "tap " + Clothes + "Close", "wait 1" })
                .Concat(StonesSold).Concat(ClothesBought("Lewis")).Concat(new[] { "quit", "" })));

            Assert.Equal("1", session.Db("select count(*) from player_characters"));
            Assert.Equal("1", session.Db("select body_cloth_id from player_npc_custom_parts where character_id = 1"));
            // A second outfit, Lewis's coat, bought with the stones' coins; no random change is offered for the NPCs.
            Assert.Equal("4", session.Db("select body_cloth_id from player_npc_custom_parts where character_id = 4"));
            var screens = StartSession.Screens(output);
            Assert.Contains("label uiName: Lewis", screens[1]);
            Assert.Contains("label completeCountLabel: 0", screens[1]);
            Assert.Contains("window Dialog: UIRoot/Dialog/Anchor/LSHintDialog[UIWindow]", screens[2]);
            Assert.Contains("label hintMessageLabel: LewisClock_TegakariNasi", screens[2]);
            Assert.DoesNotContain("LSPolaroidCameraPreview", screens[3]);
            Assert.DoesNotContain("LINE image message", output);
            // Only Lewis's panel shows his clock.
            Assert.DoesNotContain("LSPanelResident/Clock/OnClockClick", screens[4]);
            Assert.Contains("window Panel: UIRoot/Panel/Anchor/LSClothChangePanel[UIWindow]", screens[5]);
            Assert.Contains("label uiName: Alice", screens[5]);
            Assert.Contains("label uiPriceValue: 100", screens[5]);
            var states = StartSession.States(output);
            Assert.Contains("coins 100,", states[0]);
            Assert.Contains("coins 0,", states[1]);
            Assert.Contains("label uiName: Lewis", screens[6]);
            Assert.DoesNotContain(Clothes + "FixRandomlyButton_Click", screens[6]);
            Assert.Contains("coins 110,", states[2]);

            // A LINE member's phone sends Lewis's photo over LINE.
            session.Phone = "line";
            session.Environment["TALLAZA_HSP_MEMBER_NO"] = "1001";
            session.Environment["TALLAZA_LINE_FRIENDS"] = "1002";
            // Its player's coins (the stones, the workshop and the day's bonus, 810) buy a Rabbit House, whose resident's
            // panel offers the random change; it draws the hat, the only cloth it offers, for 500 coins.
            const string Dialog = "UIRoot/Dialog/Anchor/LSClothChangeRandomDialog[UIWindow]/";
            output = session.Play(LewisPhotoSent + string.Join("\n", StonesSold.Concat(AHouse.Take(8)).Concat(new[] {
                "tap " + Menu + "MenuRoll_Tap", "wait 1", "tap " + Menu + "OtherMenu_Click", "wait 2", "tap UIRoot/Dialog/Anchor/LSConfirmDialog[UIWindow]/Ok_Click", "wait 1",
                "tap UIRoot/Overlap/Anchor/LSLoginBonusConfirmOverlap[UIWindow]/OnOKClick", "wait 1", "tap UIRoot/Dialog/Anchor/LSLoginBonusSeriesDialog[UIWindow]/OnOKClick", "wait 1",
                "tap UIRoot/Panel/Anchor/LSStartingPanel[UIWindow]/ButtonStart_Tap", "wait 2", "state" }).Concat(AHouse.Skip(8).Select(a => a.Replace("grid/000/", "grid/001/"))).Concat(new[] {
                "tap UIRoot/Panel/Anchor/WelcomePanel[UIWindow]/OnOKClick", "wait 2", "tap UI Root (3D)/Panel/Characters/Resident", "wait 1",
                "tap " + Panels + "LSPanelResident/OnClothChangeClick", "wait 2", "screen", "tap " + Clothes + "FixRandomlyButton_Click", "wait 2",
                "tap " + Dialog + "OnOkButtonClick", "wait 2", "state", "tap " + Dialog + "OnOkButtonClick", "wait 2", "quit", "" })));
            Assert.Contains("LINE image message: ", output);
            states = StartSession.States(output);
            Assert.Contains("coins 810,", states[0]);
            Assert.Contains("coins 10,", states[1]);
            Assert.Contains(Clothes + "FixRandomlyButton_Click", StartSession.Screens(output)[1]);
            Assert.Equal("5", session.Db("select head_cloth_id from player_characters where name_id > 100"));
        }
    }
}
