using System;
using System.Linq;
using Xunit;

namespace TallaZa.Tests
{
    /// <summary>
    /// The pets' job as a new player plays it from the start, with taps: the pet house bought with the coins of the
    /// Loft's preset workshop, the free egg taken from its side panel, and the flask it is raised in; evolving it before
    /// its parameters are raised only shows the code's message.
    /// </summary>
    [Collection("Boot")]
    public sealed class JobsPetsStartTests : IDisposable
    {
        const string Menu = "UI Root (2D)/MainMenuController/";
        const string Panels = "UI Root (2D)/LSPanelController/";
        const string PetHouse = "UIRoot/Draggable/LSShopScrollListView/grid/004";

        readonly StartSession session = new StartSession();

        public void Dispose()
        {
            session.Dispose();
        }

        [Fact]
        public void APetHouseGivesAFreeEggRaisedInTheFlaskThatCannotEvolveYet()
        {
            session.StartServer();
            var output = session.Play(string.Join("\n", new[] {
                "tap UI Root (3D)/Panel/Buildings/Loft Workshop", "wait 1", "tap " + Panels + "LSPanelWorkShop/utilityButton", "wait 1",
                "tap " + Panels + "LSPanelBuildingUtility/trashButton", "wait 1", "tap UIRoot/Dialog/Anchor/LSConfirmDialog[UIWindow]/Ok_Click", "wait 1",
                "tap " + Menu + "MenuRoll_Tap", "wait 1", "tap " + Menu + "ShopMenu_Click", "wait 2",
                "tap UIRoot/Panel/Anchor/LSShopMenuMainPanel[UIWindow]/tabMenuArea/0003/tabSprite", "wait 2",
                "tap " + PetHouse + "/Click", "wait 1", "tap " + PetHouse + "/Navigation/navigationObj", "wait 3",
                "tap UIRoot/Panel/Anchor/LSMovingBuildingPanel[UIWindow]/OkClick", "wait 3", "state",
                "tap UI Root (3D)/Panel/Buildings/Pet House", "wait 1", "tap " + Panels + "LSPanelPetHouse/GetEggButtonOnClicked", "wait 1",
                "tap UIRoot/Overlap/Anchor/LSConfirmDialogOverlap[UIWindow]/Ok_Click", "wait 1",
                "tap UIRoot/Dialog/Anchor/LSConfirmDialog[UIWindow]/Ok_Click", "wait 1",
                "tap " + Panels + "LSPanelPetHouse/ShowDetailButtonOnClicked", "wait 2", "screen",
                "tap UIRoot/Panel/Anchor/LSPetRenkinPanel[UIWindow]/EvolutionOnClicked", "wait 1", "screen", "quit", "" }));

            Assert.Contains("coins 300, marbles 0, hearts 0, buildings 1: Pet House 1", output);
            Assert.Equal("1", session.Db("select count(*) from player_pets where status = 1 and egg_id = 1"));
            var screens = output.Split(new[] { "> screen" }, StringSplitOptions.None);
            Assert.Contains("(LSPetRenkinPanel, Opened)", screens[1]);
            Assert.Contains("label petParameterLabel1: Strength", screens[1]);
            Assert.Contains("label 1: Pet_Evolve_Error_Message", screens[2]);
        }
    }
}
