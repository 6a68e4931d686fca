using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace TallaZa.Tests
{
    /// <summary>
    /// The pets' job as a new player plays it from the start, with taps: the pet house and an apple tree bought with the
    /// coins of the Loft's preset workshop, the tree's apples taken, the free egg taken from the pet house's side panel and
    /// raised in the flask (poked, fed an apple) into a larva and again into a grown pet, named (a word check_words refuses
    /// only shows the code's message), which walks the street; the hotel and the picture book show it. Then the grown pet
    /// going out to a LINE friend who plays on the same server stand-in (two phones, one player's run after the other's), lost
    /// after its hour (the stand-in loses every outing here) and brought home by a tap on its lost icon in the friend's town,
    /// and out again after its rest, while its owner visits the friend.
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

        /// <summary>A launch on the phone of the LINE member with this friend: what its starting panel opens first closed
        /// (the LINE name notice, the day's login bonus and its series, the notice; a tap on what isn't shown is told and
        /// changes nothing), then the town.</summary>
        string Play(string member, string friend, string actions)
        {
            session.Phone = "phone" + member;
            session.Environment["TALLAZA_HSP_MEMBER_NO"] = member;
            session.Environment["TALLAZA_LINE_FRIENDS"] = friend;
            return session.Play(actions == "" ? "" : "tap UIRoot/Dialog/Anchor/LSConfirmDialog[UIWindow]/Ok_Click\nwait 1\n"
                + "tap UIRoot/Overlap/Anchor/LSLoginBonusConfirmOverlap[UIWindow]/OnOKClick\nwait 1\ntap UIRoot/Dialog/Anchor/LSLoginBonusSeriesDialog[UIWindow]/OnOKClick\nwait 1\n"
                + "tap UIRoot/Dialog/Anchor/LSNoticeDialog[UIWindow]/ButtonClose_Click\nwait 1\ntap UIRoot/Panel/Anchor/LSStartingPanel[UIWindow]/ButtonStart_Tap\nwait 5\n" + actions);
        }

        /// <summary>From the town, a visit to the first friend of the friends menu.</summary>
        const string Visit = "tap " + Menu + "MenuRoll_Tap\nwait 2\ntap " + Menu + "FriendsMenu_Click\nwait 3\n" + Ok
            + "tap UIRoot/DialogDraggable/LSGoFriendAndInviteListView/grid/0000000/ButtonSend_Tap\n" + Ok + "wait 10\n";

        [Fact]
        public void APetOutAtAFriendsIsPlayedWithThereAndComesHomeToItsDiary()
        {
            const string pochi = "UI Root (3D)/Panel/Characters/Pochi";
            const string visitor = "UIRoot/Panel/Anchor/LSPetAsobuPanel[UIWindow]/";
            session.Environment["TALLAZA_PET_LOST_SHARE"] = "1";
            session.StartServer();
            Play("1002", "1001", "");
            // The grown pet, from its side panel, goes out to the friend; the Pet House's panel tells of it.
            var output = Play("1001", "1002", GrownPet + Named("Pochi") + "tap " + Flask + "Close\nwait 5\ntap " + pochi + "\nwait 1\n"
                + "tap " + Panels + "LSPanelPet/GoOutPetButtonOnClicked\nwait 3\ntap UIRoot/DialogDraggable/LSFriendListMiniListView/grid/0000000/ButtonSend_Tap\nwait 2\n"
                + Ok + "wait 3\nscreen\n" + Ok + "tap UI Root (3D)/Panel/Buildings/Pet House\nwait 1\nscreen\n");
            Assert.Contains("LINE app-link message to u1002: LINE_GoOutPet", output);
            var screens = StartSession.Screens(output);
            Assert.Contains("label 1: Pet_Odekake_Success_Message", screens[1]);
            Assert.DoesNotContain(pochi, screens[1]);
            // The Pet House's panel tells where it is and when it comes home (rounded to the half hour).
            Assert.Contains("label goOutPetNameLabel: Pochi\n  label goOutUserNameLabel: 「LINE member 1002」\n", screens[2]);
            Assert.Matches(@"label goOutTimeLabel: \d{1,2}:[03]0\n", screens[2]);
            Assert.DoesNotContain("lostInfoArea", screens[2]);
            Assert.DoesNotContain("Exception", output);

            // In the friend's town: patted (five taps on it), then an apple the friend has not: the marbles for it are
            // wanting, and it is not fed.
            session.ClearCalls();
            output = Play("1002", "1001", "tap " + pochi + "\nwait 1\ntap " + Panels + "LSPanelPet/ShowDetailButtonOnClicked\nwait 3\ntap " + visitor + "Action2OnClicked\nwait 1\n"
                + string.Concat(Enumerable.Repeat("tap " + visitor + "OnPetClicked\n", 5)) + "wait 3\ntap " + visitor + "Action3OnClicked\nwait 2\n"
                + "tap UIRoot/DialogDraggable/LSPetGiveMealListView/grid/0000000/normalGrid/normalChildListViewItem(Clone)/OnItemTap\nwait 1\n"
                + "tap UIRoot/Dialog/Anchor/LSPetGiveMealDialog[UIWindow]/OnGiveButtonClick\nwait 2\ntap UIRoot/Dialog/Anchor/LSConfirmDialog[UIWindow]/Ok_Click\nwait 3\nscreen\n");
            Assert.Contains("label petAction2: Pat", output);
            Assert.Contains("label 1: Error_MarbleMessage", output.Substring(output.LastIndexOf("> screen", StringComparison.Ordinal)));
            Assert.Contains("action_to_other_pet", session.Calls());
            Assert.DoesNotContain("feed_other_pet", session.Calls());

            // Two hours away (the visit's hour over, and the hour's rest after it): the visit's times on the server stand-in
            // and the pet's return on the phone are two hours older. The pet is lost at the friend's (its only friend): the Loft's
            // notice icon counts its unread notice (its tap opens the notices), the Pet House's panel tells it is lost, and the
            // player visits the friend, where the pet's lost icon's tap brings it home.
            var visits = Path.Combine(session.ServerData, "tables", "pet_visits.json");
            var rows = JsonNode.Parse(File.ReadAllText(visits)).AsArray();
            foreach (var row in rows)
                foreach (var time in new[] { "start_datetime", "end_datetime" })
                    row[time] = DateTime.Parse((string)row[time], CultureInfo.InvariantCulture).AddHours(-2).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            File.WriteAllText(visits, rows.ToJsonString());
            session.Db("update players set last_pet_returned_datetime = last_pet_returned_datetime - 7200");
            session.ClearCalls();
            output = Play("1001", "1002", "screen\ntap UI Root (2D)/PetNoticeIcon\nwait 1\nscreen\ntap UIRoot/Dialog/Anchor/LSPetNoticeDialog[UIWindow]/Close\nwait 1\n"
                + "tap UI Root (3D)/Panel/Buildings/Pet House\nwait 1\nscreen\n" + Visit + "screen\ntap UI Root (2D) Icons/IconsContainer/LostIconTap\nwait 2\nscreen\n");
            Assert.Contains("lost_pet Body: {\"lost_pet\":{\"target_player_pet_visit_id\":1,\"lost_destination_player_id\":1}}", output);
            screens = StartSession.Screens(output);
            Assert.Contains("tap UI Root (2D)/PetNoticeIcon\n  label badgeLabel: 1\n", screens[1]);
            Assert.Contains("(LSPetNoticeDialog, Opened)", screens[2]);
            Assert.Contains("label messageLabel: Pet_Maigoninattayo", screens[2]);
            Assert.Contains("tap " + Panels + "LSPanelPetHouse/goOutInfoObject/lostInfoArea/OnPetSeekButtonOnClicked", screens[3]);
            Assert.DoesNotContain("goOutTimeLabel", screens[3]);
            Assert.DoesNotContain("Exception", output);
            Assert.Contains("tap " + pochi, screens[4]);
            Assert.Contains("tap UI Root (2D) Icons/IconsContainer/LostIconTap", screens[4]);
            Assert.Contains("label 1: Pet_Icon_Tap_Message", screens[5]);
            Assert.Equal(new[] { "lost_pet", "go_home_pet" }, session.Calls().Where(c => c.EndsWith("_pet")));

            // At the next launch the pet is home in the street, and its diary tells of the friend's care. It goes out to the
            // friend again, and the player visits the friend (the pet there) and comes home.
            session.ClearCalls();
            output = Play("1001", "1002", "screen\ntap UI Root (3D)/Panel/Buildings/Pet House\nwait 1\ntap " + Panels + "LSPanelPetHouse/ShowDiaryButtonOnClicked\nwait 3\nscreen\n"
                + "tap UIRoot/Dialog/Anchor/LSPetDiaryDialog[UIWindow]/Close\nwait 1\ntap " + pochi + "\nwait 1\n"
                + "tap " + Panels + "LSPanelPet/GoOutPetButtonOnClicked\nwait 3\ntap UIRoot/DialogDraggable/LSFriendListMiniListView/grid/0000000/ButtonSend_Tap\nwait 2\n"
                + Ok + "wait 3\nscreen\n" + Ok + Visit + "screen\ntap UI Root (2D)/LSHomePanel(Clone)/OnSkip\nwait 5\nscreen\n");
            screens = StartSession.Screens(output);
            Assert.Contains("tap " + pochi, screens[1]);
            Assert.Contains("label label: I visited a friend's town and was looked after.", screens[2]);
            Assert.Contains("label 1: Pet_Odekake_Success_Message", screens[3]);
            Assert.Equal(new[] { "go_out_pet" }, session.Calls().Where(c => c == "go_out_pet"));
            Assert.Contains("tap " + pochi, screens[4]);
            Assert.DoesNotContain("LSHomePanel", screens[5]);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void AnEggRaisedInTheFlaskGrowsIntoANamedPetThatWalksAndFillsThePictureBook()
        {
            session.StartServer();
            var output = session.Play(GrownPet + "type " + NameDialog + "petName idiot\ntap " + NameDialog + "OnPetNameSubmit\nwait 2\nscreen\n" + Ok
                + Named("Pochi") + "tap " + Flask + "Close\nwait 1\ntap UI Root (3D)/Panel/Buildings/Pet House\nwait 1\n"
                + "tap " + Panels + "LSPanelPetHouse/ShowHotelButtonOnClicked\nwait 2\nscreen\ntap UIRoot/Panel/Anchor/LSPetHotelPanel[UIWindow]/uiFooter/OnPictureBookClick\nwait 2\nscreen\n");

            Assert.Contains("coins 200, marbles 0, hearts 0, buildings 2: Pet House 1, Apple Tree 1", output);
            var screens = StartSession.Screens(output);
            // The word the server's check refuses is told, and the dialog stays for another name.
            Assert.Contains("label 1: Pet_Name_NGWord_Error", screens[1]);
            Assert.Contains("tap " + NameDialog + "OnPetNameSubmit", screens[1]);
            Assert.Equal(2, session.Calls().Count(c => c == "check_words"));
            // Grown (the third form), named and walking the street (pet_status.WalkInStreet); both apples eaten.
            Assert.Equal("1", session.Db("select count(*) from player_pets where status = 3 and pet_id = 3 and name = 'Pochi'"));
            Assert.Equal("0", session.Db("select coalesce(sum(quantity), 0) from player_items where item_id = 181"));
            Assert.Contains("label petNameLabel: Pochi", screens[2]);
            Assert.Contains("label petType: Fluffball", screens[3]);
            Assert.Contains("label petBreedingNum: 1", screens[3]);
        }
    }
}
