using System;
using System.Linq;
using Xunit;

namespace TallaZa.Tests
{
    /// <summary>
    /// The pets' job as a new player plays it from the start, with taps: the pet house and an apple tree bought with the
    /// coins of the Loft's preset workshop, the tree's apples taken, the free egg taken from the pet house's side panel and
    /// raised in the flask (poked, fed an apple) into a larva and again into a grown pet, named (a word check_words refuses
    /// only shows the code's message), which walks the street; the hotel and the picture book show it.
    /// </summary>
    [Collection("Boot")]
    public sealed class JobsPetsStartTests : IDisposable
    {
        const string Menu = "UI Root (2D)/MainMenuController/";
        const string Panels = "UI Root (2D)/LSPanelController/";
        const string Flask = "UIRoot/Panel/Anchor/LSPetRenkinPanel[UIWindow]/";
        const string Ok = "tap UIRoot/Overlap/Anchor/LSConfirmDialogOverlap[UIWindow]/Ok_Click\nwait 1\n";
        internal const string NameDialog = "UIRoot/Dialog/Anchor/LSPetNameInputDialog[UIWindow]/";

        readonly StartSession session = new StartSession();

        public void Dispose()
        {
            session.Dispose();
        }

        /// <summary>Buys the special building at `index` of the shop's special tab and places it where the shop puts it.</summary>
        static string Buy(int index)
        {
            var item = "UIRoot/Draggable/LSShopScrollListView/grid/" + index.ToString("000");
            return "tap " + Menu + "MenuRoll_Tap\nwait 1\ntap " + Menu + "ShopMenu_Click\nwait 2\n"
                + "tap UIRoot/Panel/Anchor/LSShopMenuMainPanel[UIWindow]/tabMenuArea/0003/tabSprite\nwait 2\n"
                + "tap " + item + "/Click\nwait 1\ntap " + item + "/Navigation/navigationObj\nwait 3\ntap UIRoot/Panel/Anchor/LSMovingBuildingPanel[UIWindow]/OkClick\nwait 3\n";
        }

        /// <summary>In the flask: a poke (five taps on the flask are enough for any count it asks), then an apple fed, then
        /// the evolution confirmed and, once it is done, opened.</summary>
        const string Raise = "tap " + Flask + "ActionButton1OnClicked\nwait 1\n"
            + "tap " + Flask + "OnFlaskClicked\ntap " + Flask + "OnFlaskClicked\ntap " + Flask + "OnFlaskClicked\ntap " + Flask + "OnFlaskClicked\ntap " + Flask + "OnFlaskClicked\nwait 5\n" + Ok
            + "tap " + Flask + "GiveMealButtonOnClicked\nwait 2\ntap UIRoot/DialogDraggable/LSPetGiveMealListView/grid/0000000/normalGrid/normalChildListViewItem(Clone)/OnItemTap\nwait 1\n"
            + "tap UIRoot/Dialog/Anchor/LSPetGiveMealDialog[UIWindow]/OnGiveButtonClick\nwait 1\n" + Ok + "wait 8\n" + Ok
            + "tap " + Flask + "EvolutionOnClicked\nwait 1\n" + Ok + "wait 3\ntap " + Flask + "EvolutionOnClicked\nwait 2\n";

        /// <summary>
        /// A new player's grown pet: the Loft's workshop sold (400 coins), the pet house and an apple tree bought (100 each),
        /// the tree's two apples taken, the free egg taken and raised into a larva and into a grown pet, whose name
        /// dialog is left open.
        /// </summary>
        internal static readonly string GrownPet = "tap UI Root (3D)/Panel/Buildings/Loft Workshop\nwait 1\ntap " + Panels + "LSPanelWorkShop/utilityButton\nwait 1\n"
            + "tap " + Panels + "LSPanelBuildingUtility/trashButton\nwait 1\ntap UIRoot/Dialog/Anchor/LSConfirmDialog[UIWindow]/Ok_Click\nwait 1\n"
            + Buy(4) + Buy(3) + "wait 65\ntap UI Root (2D) Icons/IconsContainer/itemIconPrefab(Clone)\nwait 2\nstate\n"
            + "tap UI Root (3D)/Panel/Buildings/Pet House\nwait 1\ntap " + Panels + "LSPanelPetHouse/GetEggButtonOnClicked\nwait 1\n" + Ok
            + "tap UIRoot/Dialog/Anchor/LSConfirmDialog[UIWindow]/Ok_Click\nwait 1\ntap " + Panels + "LSPanelPetHouse/ShowDetailButtonOnClicked\nwait 2\n"
            + Raise + "tap UIRoot/Dialog/Anchor/LSPetEvolveLarvaDialog[UIWindow]/OnPetEvolutionLarvaSubmit\nwait 2\n" + Raise;

        /// <summary>The grown pet named, to walk the street.</summary>
        internal static string Named(string name)
        {
            return "type " + NameDialog + "petName " + name + "\ntap " + NameDialog + "OnPetNameSubmit\nwait 2\n" + Ok;
        }

        [Fact]
        public void AnEggRaisedInTheFlaskGrowsIntoANamedPetThatWalksAndFillsThePictureBook()
        {
            session.StartServer();
            var output = session.Play(GrownPet + "type " + NameDialog + "petName idiot\ntap " + NameDialog + "OnPetNameSubmit\nwait 2\nscreen\n" + Ok
                + Named("Pochi") + "tap " + Flask + "Close\nwait 1\ntap UI Root (3D)/Panel/Buildings/Pet House\nwait 1\n"
                + "tap " + Panels + "LSPanelPetHouse/ShowHotelButtonOnClicked\nwait 2\nscreen\ntap UIRoot/Panel/Anchor/LSPetHotelPanel[UIWindow]/uiFooter/OnPictureBookClick\nwait 2\nscreen\n");

            Assert.Contains("coins 200, marbles 0, hearts 0, buildings 2: Pet House 1, Apple Tree 1", output);
            var screens = output.Split(new[] { "> screen" }, StringSplitOptions.None);
            // The word the server's check refuses is told, and the dialog stays for another name.
            Assert.Contains("label 1: Pet_Name_NGWord_Error", screens[1]);
            Assert.Contains("tap " + NameDialog + "OnPetNameSubmit", screens[1]);
            Assert.Equal(2, session.Calls().Count(c => c == "check_words"));
            // Grown (the third form), named and walking the street (pet_status.WalkInStreet); both apples eaten.
            Assert.Equal("1", session.Db("select count(*) from player_pets where status = 3 and pet_id = 3 and name = 'Pochi'"));
            Assert.Equal("0", session.Db("select coalesce(sum(quantity), 0) from player_items where item_id = 1"));
            Assert.Contains("label petNameLabel: Pochi", screens[2]);
            Assert.Contains("label petType: Fluffball", screens[3]);
            Assert.Contains("label petBreedingNum: 1", screens[3]);
        }
    }
}
