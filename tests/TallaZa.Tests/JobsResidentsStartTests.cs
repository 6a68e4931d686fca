using System;
using System.Linq;
using Xunit;

namespace TallaZa.Tests
{
    /// <summary>
    /// The residents' jobs as a new player plays them from the start, with taps: a house bought with the coins of the
    /// Loft's preset workshop, its resident's side panel (a tap on her in the town), and a dress bought for her with coins,
    /// kept in her custom parts.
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

        [Fact]
        public void AResidentMovesInWithHerHouseAndHerPanelChangesHerClothesForCoins()
        {
            session.StartServer();
            var output = session.Play(string.Join("\n", AHouse.Concat(new[] {
                "tap UI Root (3D)/Panel/Characters/Resident", "wait 1", "screen",
                "tap " + Panels + "LSPanelResident/OnClothChangeClick", "wait 2",
                "screen", "state",
                "tap UIRoot/Draggable/LSClothChangeClothClassListView/grid/0000000/uiClothesGrid/uiClothItemPrefab", "wait 1",
                "tap " + Clothes + "BuyButton_Click", "wait 1",
                "tap UIRoot/Dialog/Anchor/LSClothChangeBuyConfirmDialog[UIWindow]/OkButton_Click", "wait 2", "state", "quit", "" })));

            Assert.Equal("1", session.Db("select count(*) from player_characters"));
            Assert.Equal("1", session.Db("select body_cloth_id from player_npc_custom_parts where character_id = 1"));
            var screens = output.Split(new[] { "> screen" }, StringSplitOptions.None);
            Assert.Contains("window Panel: UIRoot/Panel/Anchor/LSClothChangePanel[UIWindow]", screens[2]);
            Assert.Contains("label uiName: Alice", screens[2]);
            Assert.Contains("label uiPriceValue: 100", screens[2]);
            var states = output.Split('\n').Where(l => l.StartsWith("state: ")).ToArray();
            Assert.Contains("coins 100,", states[0]);
            Assert.Contains("coins 0,", states[1]);
        }
    }
}
