using System;
using System.Linq;
using Xunit;

namespace TallaZa.Tests
{
    /// <summary>
    /// Job 28 from the start, with its friend part: two phones whose LINE members are friends. The Harapeko comes at a tap
    /// on a shop's stock, is stopped with a tap, fed, called friends to, and thanks each feeder with its reward.
    /// </summary>
    [Collection("Boot")]
    public sealed class JobsHarapekoStartTests : IDisposable
    {
        const string Dialog = "UIRoot/Dialog/Anchor/LSHarapekoDialog[UIWindow]/";
        const string Eat = "UIRoot/Dialog/Anchor/LSHarapekoEatDialog[UIWindow]/";
        const string Harapeko = "UI Root (Foreground 3D)/Panel/ForegroundCharacters/HarapekoKun(Clone)/sprite";
        const string Apples = "UI Root (2D) Icons/IconsContainer/itemIconPrefab(Clone)";
        const string Inbox = "UIRoot/Panel/Anchor/LSStartingPanel[UIWindow]/ButtonMessage_Tap\nwait 2\nscreen\ntap UIRoot/DialogDraggable/LSMessageListView/grid/0000000/Button_Tap\nwait 3";
        /// <summary>What a LINE member's starting panel opens first (the LINE name notice, the day's login bonus and its series, the notice).</summary>
        const string OpeningDialogsClosed = "UIRoot/Dialog/Anchor/LSConfirmDialog[UIWindow]/Ok_Click\nwait 1\ntap UIRoot/Overlap/Anchor/LSLoginBonusConfirmOverlap[UIWindow]/OnOKClick\n"
            + "wait 1\ntap UIRoot/Dialog/Anchor/LSLoginBonusSeriesDialog[UIWindow]/OnOKClick\nwait 1\ntap UIRoot/Dialog/Anchor/LSNoticeDialog[UIWindow]/ButtonClose_Click\nwait 1";
        /// <summary>An apple fed: the eat dialog's plus on the apple's row, OK, and OK to confirm.</summary>
        const string FeedAnApple = Eat + "dialogItems1/plusButton\ntap " + Eat + "OnOkClick\nwait 1\ntap UIRoot/Dialog/Anchor/LSHarapekoConfirmDialog[UIWindow]/OnOkClick\nwait 3";

        readonly StartSession session = new StartSession();

        public void Dispose()
        {
            session.Dispose();
        }

        /// <summary>A launch on the phone of the LINE member with this friend; its taps one a line ("wait 1" is a line too).</summary>
        string Play(string member, string friend, params string[] actions)
        {
            session.Phone = "phone" + member;
            session.Environment["TALLAZA_HSP_MEMBER_NO"] = member;
            session.Environment["TALLAZA_LINE_FRIENDS"] = friend;
            return session.Play(string.Join("\n", actions.Select(a => a.StartsWith("wait") || a == "screen" ? a : "tap " + a)) + "\nquit\n");
        }

        /// <summary>The Loft's workshop sold (400 coins), then each building bought from the shop's tab and row, placed and built.</summary>
        static string[] SellTheWorkshopAndBuy(params string[] tabAndRows)
        {
            var taps = new[] { "UI Root (3D)/Panel/Buildings/Loft Workshop", "UI Root (2D)/LSPanelController/LSPanelWorkShop/utilityButton",
                "UI Root (2D)/LSPanelController/LSPanelBuildingUtility/trashButton", "UIRoot/Dialog/Anchor/LSConfirmDialog[UIWindow]/Ok_Click" }.ToList();
            foreach (var tabAndRow in tabAndRows)
            {
                var item = "UIRoot/Draggable/LSShopScrollListView/grid/" + tabAndRow.Split('/')[1];
                taps.AddRange(new[] { "UI Root (2D)/MainMenuController/MenuRoll_Tap", "UI Root (2D)/MainMenuController/ShopMenu_Click", "wait 2",
                    "UIRoot/Panel/Anchor/LSShopMenuMainPanel[UIWindow]/tabMenuArea/" + tabAndRow.Split('/')[0] + "/tabSprite", "wait 2",
                    item + "/Click", item + "/Navigation/navigationObj", "wait 3", "UIRoot/Panel/Anchor/LSMovingBuildingPanel[UIWindow]/OkClick", "wait 65" });
            }
            return taps.SelectMany(t => new[] { t, "wait 1" }).ToArray();
        }

        string Quantity(int itemId)
        {
            return session.Db("select coalesce(sum(quantity), 0) from player_items where item_id = " + itemId);
        }

        [Fact]
        public void AHarapekoComesAtAStocksTapIsFedByItsPlayerAndACalledFriendAndRewardsBoth()
        {
            session.StartServer();
            // The friend picks its apple tree's two apples; the player builds a shop and an apple tree (tab 3, row 3).
            Play("1002", "1001", SellTheWorkshopAndBuy("0003/003").Concat(new[] { Apples, "wait 2" }).ToArray());
            Play("1001", "1002", SellTheWorkshopAndBuy("0000/000", "0003/003"));
            // An hour away: the shop's stock has grown.
            session.Db("update player_buildings set current_stock_time = current_stock_time - 3600 where building_id = 20");

            // The stock's tap brings the Harapeko, which a tap stops. It wants two apples: the player has none yet (no plus,
            // and no candy to exchange for them), calls the friend, picks its apples and feeds one.
            var output = Play("1001", "1002", OpeningDialogsClosed, "UIRoot/Panel/Anchor/LSStartingPanel[UIWindow]/ButtonStart_Tap", "wait 2",
                "UI Root (2D) Icons/IconsContainer/stockIconPrefab(Clone)", "wait 5", "screen", Harapeko, "wait 3", Dialog + "EatButtonClick", "wait 1",
                Eat + "dialogItems1/plusButton", "screen", Eat + "dialogItems1/exchangeButton", "wait 1",
                "UIRoot/Dialog/Anchor/LSHarapekoExchangeDialog[UIWindow]/OkButtonClick", "wait 1", "screen", "UIRoot/Dialog/Anchor/LSShortOfMaterialsDialog[UIWindow]/Close",
                Harapeko, "wait 3", Dialog + "OnCallFriends", "wait 3", "UIRoot/Overlap/Anchor/LSConfirmDialogOverlap[UIWindow]/Ok_Click",
                "UIRoot/DialogDraggable/LSHarapekoCallFriendsListView/grid/0000000/HelpClick", "wait 1",
                "UIRoot/Overlap/Anchor/LSHarapekoFriendCallConfirmOverlap[UIWindow]/Ok_Click", "wait 3",
                "UIRoot/Overlap/Anchor/LSHarapekoFriendCallConfirmOverlap[UIWindow]/Ok_Click", "wait 1", Apples, "wait 2",
                Harapeko, "wait 3", Dialog + "EatButtonClick", "wait 1", FeedAnApple, "screen");
            var screens = StartSession.Screens(output);
            Assert.Contains("label uiTitle: A hungry visitor has come to town!", screens[1]);
            Assert.Contains("start: '" + Eat + "dialogItems1/plusButton' takes no taps", screens[1]);
            Assert.Contains("label eatenAndRequiredLabel: 0 / 2", screens[2]);
            Assert.Contains("label uiItemName: Harapeko Candy", screens[3]);
            Assert.Contains("LINE app-link message to u1002: Line_PekotaMessage", output);
            Assert.Contains("label requiredItemsCount: PekotaAppear_AtoAto", screens[4]);
            Assert.Equal("1", Quantity(181));

            // The friend's inbox has the call: the friend goes to the player's town and feeds the last apple, and is thanked.
            output = Play("1002", "1001", OpeningDialogsClosed, Inbox, "UIRoot/Overlap/Anchor/LSConfirmDialogOverlap[UIWindow]/Ok_Click", "wait 10",
                "UI Root (2D) Icons/IconsContainer/iconPrefab(Clone)", "wait 3", Dialog + "EatButtonClick", "wait 1", FeedAnApple, "screen",
                Dialog + "OnThanksClick", "wait 3", "screen");
            screens = StartSession.Screens(output);
            Assert.Contains("label 1: LINE_PekotaHelpMessage", screens[1]);
            Assert.Contains("label requiredItemsCount: OK♪", screens[2]);
            Assert.Contains("(LSHarapekoThanksDialog, Opened)", screens[3]);
            Assert.Equal("1", Quantity(181));
            Assert.Equal("1", Quantity(2060));

            // The player's reward waits in the inbox; its history shows both meals.
            output = Play("1001", "1002", OpeningDialogsClosed, Inbox, Dialog + "OnHistroyClick", "wait 2", "screen",
                "UIRoot/Dialog/Anchor/LSHarapekoHistoryDialog[UIWindow]/OnOkClick", "wait 1", Dialog + "OnThanksClick", "wait 3",
                "UIRoot/Dialog/Anchor/LSHarapekoThanksDialog[UIWindow]/OnOkClick", "wait 2");
            screens = StartSession.Screens(output);
            Assert.Contains("label 1: MessageBox_PekotaTitle", screens[1]);
            Assert.Equal(2, screens[2].Split(new[] { "label dateTimeLabel:" }, StringSplitOptions.None).Length - 1);
            Assert.Contains("go away with filled stomach", output);
            Assert.Equal("1", Quantity(2060));
            Assert.Equal(2, session.Calls().Count(c => c.Contains("receive_harapeko_reward")));
        }
    }
}
