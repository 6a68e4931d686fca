using System;
using Xunit;

namespace TallaZa.Tests
{
    /// <summary>
    /// Jobs 29-33 and the friend parts of 11 and 12 from the start: two phones on one server stand-in, each signed in as a
    /// LINE member whose friend is the other (TALLAZA_LINE_FRIENDS), one player's run after the other's.
    /// </summary>
    [Collection("Boot")]
    public sealed class JobsFriendsStartTests : IDisposable
    {
        const string StartingPanel = "UIRoot/Panel/Anchor/LSStartingPanel[UIWindow]/";
        const string Ranking = "UIRoot/Draggable/LSRankingListView/grid/";
        const string Overlap = "UIRoot/Overlap/Anchor/LSConfirmDialogOverlap[UIWindow]/";
        const string HomePanel = "UI Root (2D)/LSHomePanel(Clone)/";
        /// <summary>Selling the Loft's workshop: its side panel, the utility panel's trash, OK.</summary>
        const string SellWorkshop = "tap UI Root (3D)/Panel/Buildings/Loft Workshop\nwait 1\ntap UI Root (2D)/LSPanelController/LSPanelWorkShop/utilityButton\n"
            + "wait 1\ntap UI Root (2D)/LSPanelController/LSPanelBuildingUtility/trashButton\nwait 1\ntap UIRoot/Dialog/Anchor/LSConfirmDialog[UIWindow]/Ok_Click\nwait 1\n";
        /// <summary>The notice, at the first starting panel of a LINE member, that friends see its LINE name.</summary>
        const string NicknameNoticeOk = "tap UIRoot/Dialog/Anchor/LSConfirmDialog[UIWindow]/Ok_Click\n";

        readonly StartSession session = new StartSession();

        public void Dispose()
        {
            session.Dispose();
        }

        /// <summary>
        /// What the starting panel opens first, closed where it shows: the LINE name notice, the day's login bonus and its
        /// series, the notice (a tap on what isn't shown is told and changes nothing).
        /// </summary>
        const string OpeningDialogsClosed = NicknameNoticeOk + "wait 1\ntap UIRoot/Overlap/Anchor/LSLoginBonusConfirmOverlap[UIWindow]/OnOKClick\nwait 1\n"
            + "tap UIRoot/Dialog/Anchor/LSLoginBonusSeriesDialog[UIWindow]/OnOKClick\nwait 1\ntap UIRoot/Dialog/Anchor/LSNoticeDialog[UIWindow]/ButtonClose_Click\nwait 1\n";

        /// <summary>A launch on the phone of the LINE member with this friend.</summary>
        string Play(string member, string friend, string actions)
        {
            session.Phone = "phone" + member;
            session.Environment["TALLAZA_HSP_MEMBER_NO"] = member;
            session.Environment["TALLAZA_LINE_FRIENDS"] = friend;
            return session.Play(actions == "" ? "" : OpeningDialogsClosed + actions);
        }

        [Fact]
        public void AFriendInvitedFromTheRankingWhoStartsPlayingIsASuccessInTheInbox()
        {
            session.StartServer();
            Play("1001", "1002", "");
            // The ranking's last row (after the player's and the visitor town's) invites the LINE friend who doesn't play; the
            // invite dialog's slide show turns its banner (after four seconds) with no exception.
            var output = Play("1001", "1002", NicknameNoticeOk + "tap " + Ranking + "0000002/Click\nwait 5\ntap " + Overlap + "Ok_Click\n"
                + "tap UIRoot/DialogDraggable/LSFriendInviteListView/grid/0000000/FriendInviteButton_Tap\ntap " + Overlap + "Ok_Click\nwait 3\nscreen\nstate\nquit\n");
            Assert.Contains("LINE app-link message to u1002: LINE_InvitationMessage", output);
            Assert.Contains("label 1: FriendInvitation_SyoutaiKanryou", output);
            Assert.Contains("hearts 5", output);
            Assert.Contains("save_invitation_message", session.Calls());
            Assert.DoesNotContain("Exception", output);
            // Invited once, the friend is no longer among those to invite.
            output = Play("1001", "1002", "tap " + Ranking + "0000002/Click\nwait 3\nscreen\nquit\n");
            Assert.Contains("window Dialog: UIRoot/Dialog/Anchor/LSFriendInviteDialog", output);
            Assert.DoesNotContain("FriendInviteButton_Tap", output);

            // The friend starts playing: the inviter's inbox has the success, whose reward is received.
            Play("1002", "1001", "");
            session.ClearCalls();
            output = Play("1001", "1002", "tap " + StartingPanel + "ButtonMessage_Tap\nwait 2\nscreen\n"
                + "tap UIRoot/DialogDraggable/LSMessageListView/grid/0000000/Button_Tap\nwait 1\ntap " + Overlap + "Ok_Click\nwait 2\nquit\n");
            Assert.Contains("label 1: FriendInvitation_GameStart", output);
            Assert.Contains("receive_invite_success_rewards", session.Calls());
        }

        [Fact]
        public void AFriendWhoPlaysIsInTheRankingAndTheirTownAndTheVisitorTownAreVisited()
        {
            session.StartServer();
            Play("1002", "1001", "");
            Play("1001", "1002", "");
            // The ranking: the friend, the player, the visitor town and the invitation. The friend's town is visited, and home.
            var output = Play("1001", "1002", NicknameNoticeOk + "screen\ntap " + Ranking + "0000000/ButtonVisit_Tap\nwait 10\nscreen\n"
                + "tap " + HomePanel + "OnSkip\nwait 5\nscreen\nquit\n");
            Assert.Contains(Ranking + "0000003/Click", output);
            Assert.Contains("get_player", session.Calls());
            int home = output.LastIndexOf("> screen", StringComparison.Ordinal);
            Assert.Contains(HomePanel + "OnSkip", output.Substring(0, home));
            Assert.DoesNotContain(HomePanel, output.Substring(home));

            // The friends' towns to visit (the friend, then the visitor town; the LINE name notice first): the visitor town,
            // and home again.
            session.ClearCalls();
            output = Play("1001", "1002", "tap " + StartingPanel + "ButtonStart_Tap\nwait 1\ntap UI Root (2D)/MainMenuController/MenuRoll_Tap\nwait 2\n"
                + "tap UI Root (2D)/MainMenuController/FriendsMenu_Click\nwait 3\nscreen\ntap " + Overlap + "Ok_Click\n"
                + "tap UIRoot/DialogDraggable/LSGoFriendAndInviteListView/grid/0000001/ButtonSend_Tap\n"
                + "tap " + Overlap + "Ok_Click\nwait 10\nscreen\ntap " + HomePanel + "OnSkip\nwait 5\nscreen\nquit\n");
            Assert.Contains("window Dialog: UIRoot/Dialog/Anchor/LSGoFriendAndInviteListDialog", output);
            Assert.Contains("get_player", session.Calls());
            home = output.LastIndexOf("> screen", StringComparison.Ordinal);
            Assert.Contains(HomePanel + "OnSkip", output.Substring(0, home));
            Assert.DoesNotContain(HomePanel, output.Substring(home));
        }

        [Fact]
        public void AFriendWhoSoldTheirWorkshopIsGivenABuildingOnceAndFindsItAtTheirNextStart()
        {
            session.StartServer();
            // The friend sells the Loft's workshop; its next start saves that.
            Play("1002", "1001", SellWorkshop + "quit\n");
            Play("1002", "1001", "");
            Play("1001", "1002", "");
            // Visiting the empty town, the player gives it a building, and is thanked with a heart.
            const string visit = "tap " + Ranking + "0000000/ButtonVisit_Tap\nwait 10\nscreen\n";
            var output = Play("1001", "1002", NicknameNoticeOk + visit + "tap UIRoot/Dialog/Anchor/LSConfirmDialog[UIWindow]/Ok_Click\nwait 10\nstate\nquit\n");
            Assert.Contains("label 1: GiftBuildingDialog_Title", output);
            Assert.Contains("gift_building_for_friend", session.Calls());
            Assert.Contains("hearts 1", output);
            // Given once, it is not offered again.
            output = Play("1001", "1002", visit + "quit\n");
            Assert.Contains(HomePanel + "OnSkip", output);
            Assert.DoesNotContain("GiftBuildingDialog_Title", output);

            // The friend's next start builds it.
            output = Play("1002", "1001", "state\nquit\n");
            Assert.Contains("receive_gift_building", session.Calls());
            Assert.Contains("buildings 1: Flower Bed 1", output);
        }

        [Fact]
        public void AFriendsShopIsHelpedThreeTimesAndTheNextVisitBringsTheLuckyFriendsReward()
        {
            session.StartServer();
            // The friend sells the Loft's workshop and buys a shop with the coins; its next start saves that.
            const string menu = "UI Root (2D)/MainMenuController/", item = "UIRoot/Draggable/LSShopScrollListView/grid/000";
            Play("1002", "1001", SellWorkshop + "tap " + menu + "MenuRoll_Tap\nwait 1\ntap " + menu + "ShopMenu_Click\nwait 2\n"
                + "tap UIRoot/Panel/Anchor/LSShopMenuMainPanel[UIWindow]/tabMenuArea/0000/tabSprite\nwait 2\ntap " + item + "/Click\nwait 1\n"
                + "tap " + item + "/Navigation/navigationObj\nwait 3\ntap UIRoot/Panel/Anchor/LSMovingBuildingPanel[UIWindow]/OkClick\nwait 2\nquit\n");
            Play("1002", "1001", "");
            Play("1001", "1002", "");
            // In the friend's town the shop's help icon takes the day's three helps, for a heart.
            const string visit = "tap " + Ranking + "0000000/ButtonVisit_Tap\nwait 10\n", help = "tap UI Root (2D) Icons/IconsContainer/friendHelpIconPrefab(Clone)\nwait 1\n";
            var output = Play("1001", "1002", NicknameNoticeOk + visit + help + help + help + "wait 2\nscreen\nstate\nquit\n");
            Assert.Contains("present_items_to_friends", session.Calls());
            Assert.Contains("window Dialog: UIRoot/Dialog/Anchor/LSDialogHelpFriendReward", output);
            Assert.Contains("hearts 1", output);
            // Helped today, the friend (today's lucky friend) gives the lucky friend's reward at the next visit: a heart.
            output = Play("1001", "1002", visit + "screen\ntap UIRoot/Panel/Anchor/LSLuckyFriendRewardAnimationPanel[UIWindow]/Close\nwait 3\nscreen\nstate\nquit\n");
            Assert.Contains("window Panel: UIRoot/Panel/Anchor/LSLuckyFriendRewardAnimationPanel", output);
            Assert.Contains("window Dialog: UIRoot/Dialog/Anchor/LSLuckyFriendRewardDialog", output);
            Assert.Contains("hearts 2", output);
            // Once a day: neither the help nor the lucky friend's reward again.
            output = Play("1001", "1002", visit + "screen\nquit\n");
            Assert.Contains(HomePanel + "OnSkip", output);
            Assert.DoesNotContain("friendHelpIconPrefab", output);
            Assert.DoesNotContain("LSLuckyFriendRewardAnimationPanel", output);
        }

        [Fact]
        public void AMaterialAskedOfAFriendAtTheWorkshopIsInTheirInboxAndNotSentWithoutIt()
        {
            session.StartServer();
            Play("1002", "1001", "");
            Play("1001", "1002", "");
            // The workshop's first item lacks its material: the friend is asked for it (the LINE name notice first).
            var output = Play("1001", "1002", NicknameNoticeOk + "tap " + StartingPanel + "ButtonStart_Tap\nwait 1\ntap UI Root (3D)/Panel/Buildings/Loft Workshop\nwait 2\n"
                + "tap UI Root (2D)/LSPanelController/LSPanelWorkShop/OnGenerate_Tap\nwait 2\ntap UIRoot/Draggable/LSWorkShopListView/grid/0000000/Material1/RequestButton_Tap\n"
                + "wait 3\ntap " + Overlap + "Ok_Click\ntap UIRoot/DialogDraggable/LSFriendListMiniListView/grid/0000000/ExecuteButton_Tap\nwait 1\n"
                + "tap " + Overlap + "Ok_Click\nwait 10\nscreen\nquit\n");
            Assert.Contains("request_items_to_friends", session.Calls());
            Assert.Contains("LINE app-link message to u1002: LINE_ScroungeMessage", output);
            Assert.Contains("label 1: WorkShop_OnedariSousin", output);

            // The friend sees the request; without the material, saying yes sends nothing.
            session.ClearCalls();
            output = Play("1002", "1001", NicknameNoticeOk + "tap " + StartingPanel + "ButtonMessage_Tap\nwait 2\nscreen\n"
                + "tap UIRoot/DialogDraggable/LSMessageListView/grid/0000000/Button_Tap\nwait 2\ntap " + Overlap + "Ok_Click\nwait 3\nquit\n");
            Assert.Contains("label 1: Message_RequestItem", output);
            Assert.DoesNotContain("respond_requested_items_from_friends", session.Calls());
            Assert.DoesNotContain("present_items_to_friends", session.Calls());
        }

        [Fact]
        public void ACompensationInTheInboxIsReceivedOnce()
        {
            session.StartServer();
            Play("1001", "1002", "");
            CompensateTwoApples();
            var output = Play("1001", "1002", NicknameNoticeOk + "tap " + StartingPanel + "ButtonMessage_Tap\nwait 2\nscreen\n"
                + "tap UIRoot/DialogDraggable/LSMessageListView/grid/0000000/Button_Tap\nwait 1\nscreen\ntap " + Overlap + "Ok_Click\nwait 2\nquit\n");
            Assert.Contains("label 1: Sorry", output);
            Assert.Contains("label 1: For the maintenance", output);
            Assert.Contains("compensation_result", session.Calls());
            Assert.Equal("2", session.Db("select quantity from player_items where item_id = 181"));
            // Received, it is no longer in the inbox.
            output = Play("1001", "1002", "tap " + StartingPanel + "ButtonMessage_Tap\nwait 2\nscreen\nquit\n");
            Assert.DoesNotContain("label 1: Sorry", output);
        }

        /// <summary>The operators give the player (player 1) two of item 181 (apples), received from the inbox at its next start.</summary>
        void CompensateTwoApples()
        {
            System.IO.Directory.CreateDirectory(System.IO.Path.Combine(session.ServerData, "tables"));
            System.IO.File.WriteAllText(System.IO.Path.Combine(session.ServerData, "tables", "compensations.json"),
                "[{\"id\":1,\"player_id\":1,\"title\":\"Sorry\",\"content\":\"For the maintenance\",\"image_path\":\"\",\"item_id\":181,\"quantity\":2,\"receipt_page_url\":\"\"}]");
        }

        [Fact]
        public void AnItemGivenFromTheBagReachesTheFriendsInboxOnceAnHour()
        {
            session.StartServer();
            Play("1001", "1002", "");
            Play("1002", "1001", "");
            CompensateTwoApples();
            Play("1001", "1002", NicknameNoticeOk + "tap " + StartingPanel + "ButtonMessage_Tap\nwait 2\n"
                + "tap UIRoot/DialogDraggable/LSMessageListView/grid/0000000/Button_Tap\nwait 1\ntap " + Overlap + "Ok_Click\nwait 2\nquit\n");
            // The bag's apple goes to the friend (the LINE name notice first); then the friend can't be given another for an hour.
            const string gift = "tap UIRoot/Panel/Anchor/LSPanelItems[UIWindow]/OnGiftButtonClick\nwait 3\n";
            var output = Play("1001", "1002", "tap " + StartingPanel + "ButtonStart_Tap\nwait 1\ntap UI Root (2D)/MainMenuController/MenuRoll_Tap\nwait 2\n"
                + "tap UI Root (2D)/MainMenuController/ItemMenu_Click\nwait 3\ntap UIRoot/Draggable/LSItemsListView/grid/0000000/Click\n" + gift
                + "tap " + Overlap + "Ok_Click\ntap UIRoot/DialogDraggable/LSFriendListMiniListView/grid/0000000/ExecuteButton_Tap\nwait 1\n"
                + "tap " + Overlap + "Ok_Click\nwait 3\ntap " + Overlap + "Ok_Click\ntap UIRoot/Dialog/Anchor/LSFriendListMiniDialog[UIWindow]/Close\nwait 1\n"
                + gift + "screen\nquit\n");
            Assert.Contains("present_items_to_friends", session.Calls());
            Assert.Equal("1", session.Db("select quantity from player_items where item_id = 181"));
            int again = output.LastIndexOf("> screen", StringComparison.Ordinal);
            Assert.Contains("window Dialog: UIRoot/Dialog/Anchor/LSFriendListMiniDialog", output.Substring(again));
            Assert.DoesNotContain("ExecuteButton_Tap", output.Substring(again));

            // The friend receives it from the inbox.
            output = Play("1002", "1001", NicknameNoticeOk + "tap " + StartingPanel + "ButtonMessage_Tap\nwait 2\nscreen\n"
                + "tap UIRoot/DialogDraggable/LSMessageListView/grid/0000000/Button_Tap\nwait 1\ntap " + Overlap + "Ok_Click\nwait 2\nquit\n");
            Assert.Contains("label 1: Message_PresentItem", output);
            Assert.Equal("1", session.Db("select quantity from player_items where item_id = 181"));
        }
    }
}
