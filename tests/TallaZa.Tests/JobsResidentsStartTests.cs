using System;
using System.Linq;
using Xunit;

namespace TallaZa.Tests
{
    /// <summary>
    /// The residents' jobs as a new player plays them from the start, with taps: Lewis, who walks the town from the start,
    /// his side panel with his clock and its dials' hints, and his photo, sent over LINE only by a LINE member; a house
    /// bought with the coins of the Loft's preset workshop, its resident's side panel (a tap on her in the town), and a
    /// dress bought for her with coins, kept in her custom parts.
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
                "tap UIRoot/Dialog/Anchor/LSClothChangeBuyConfirmDialog[UIWindow]/OkButton_Click", "wait 2", "state", "quit", "" })));

            Assert.Equal("1", session.Db("select count(*) from player_characters"));
            Assert.Equal("1", session.Db("select body_cloth_id from player_npc_custom_parts where character_id = 1"));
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

            // A LINE member's phone sends Lewis's photo over LINE.
            session.Phone = "line";
            session.Environment["TALLAZA_HSP_MEMBER_NO"] = "1001";
            session.Environment["TALLAZA_LINE_FRIENDS"] = "1002";
            Assert.Contains("LINE image message: ", session.Play(LewisPhotoSent + "quit\n"));
        }
    }
}
