using System;
using System.IO;
using System.Linq;
using Xunit;

namespace TallaZa.Tests
{
    /// <summary>
    /// The meta jobs played from the start: a returning player's start panel with the day's login bonus
    /// and the notices, the settings with a language change, the reset from the title and the save taken over at the
    /// next start, the marble shop. A new player sees no start panel, so those jobs start at the second launch: the panel
    /// first asks the guest to link LINE (cancelled) and tells how the name is shown, then runs its chain.
    /// </summary>
    [Collection("Boot")]
    public sealed class JobsMetaTests : IDisposable
    {
        const string Panel = "UIRoot/Panel/Anchor/LSStartingPanel[UIWindow]/";
        const string Bonus = "UIRoot/Overlap/Anchor/LSLoginBonusConfirmOverlap[UIWindow]/";
        const string Series = "UIRoot/Dialog/Anchor/LSLoginBonusSeriesDialog[UIWindow]/";
        const string Notice = "UIRoot/Dialog/Anchor/LSNoticeDialog[UIWindow]/";
        const string Incentive = "UIRoot/Overlap/Anchor/LSNoticeIncentiveDialog[UIWindow]/";
        const string Settings = "UIRoot/Dialog/Anchor/LSAppSettingsDialog[UIWindow]/";
        const string Languages = "UIRoot/Overlap/Anchor/LSLanguageSettingsOverlap[UIWindow]/";
        const string ResetData = "UIRoot/Overlap/Anchor/LSResetPlayerDataOverlap[UIWindow]/";
        const string Menu = "UI Root (2D)/MainMenuController/";

        /// <summary>From the start panel's opening dialogs (LINE link cancelled, the name notice) to its login bonus.</summary>
        const string ToTheBonus = "tap UIRoot/Overlap/Anchor/LSConfirmDialogOverlap[UIWindow]/Cancel_Click\nwait 1\n"
            + "tap UIRoot/Dialog/Anchor/LSConfirmDialog[UIWindow]/Ok_Click\nwait 1\n";

        /// <summary>The day's bonus taken and the series seen: the notice is next.</summary>
        const string TakeTheBonus = "tap " + Bonus + "OnOKClick\nwait 1\ntap " + Series + "OnOKClick\nwait 1\n";

        /// <summary>To the language settings from the start panel, with the notice closed.</summary>
        const string ToTheLanguages = "tap " + Notice + "ButtonClose_Click\nwait 1\ntap " + Panel + "ButtonSettings_Tap\nwait 1\n"
            + "tap " + Settings + "LanguageButton_Tap\nwait 1\n";

        readonly StartSession session = new StartSession();

        public void Dispose()
        {
            session.Dispose();
        }

        static string Between(string output, string from, string to)
        {
            int start = output.IndexOf(from, StringComparison.Ordinal);
            Assert.True(start >= 0, "no '" + from + "' in the output");
            int end = output.IndexOf(to, start + from.Length, StringComparison.Ordinal);
            return end < 0 ? output.Substring(start) : output.Substring(start, end - start);
        }

        // Jobs 34, 35, 38 and 41: the day's bonus is received once (while it is sent, its loading overlay has the UI off);
        // the notice's page comes from the server and its incentive, once the notice is opened again from the panel, is
        // given once however often its button is tapped, its dialog shown when the player comes back from the page the
        // button opened, with the UI on again (the menu opens, a stone is gathered); the news board opens; the save
        // button saves to the server, which keeps the save, once while the panel is shown, and the game saves again every
        // 180 seconds; leaving the app schedules the next day's bonus reminders, each under its own number; the
        // cross-promotion finds no ads.
        [Fact]
        public void TheStartPanelGivesTheDaysBonusAndTheNoticesIncentiveOnceAndSaves()
        {
            session.StartServer();
            session.Play("");
            session.ClearCalls();

            var output = session.Play(ToTheBonus + "screen\ntap " + Bonus + "OnOKClick\nscreen\ntap " + Bonus + "OnOKClick\nwait 1\n"
                + "screen\ntap " + Series + "OnOKClick\nwait 1\nstate\nscreen\n"
                + "tap " + Notice + "ButtonClose_Click\nwait 1\ntap " + Panel + "ButtonNotice_Tap\nwait 1\ntap " + Panel + "SaveClick\nwait 2\n"
                + "tap " + Panel + "SaveClick\nwait 2\n"
                + "tap " + Panel + "ShowNoticeClick\nwait 2\ntap " + Notice + "incentiveButton\nwait 1\ntap " + Notice + "incentiveButton\nwait 1\nstate\n"
                + "away\nwait 1\nscreen\ntap " + Incentive + "Close\nwait 1\ntap " + Menu + "MenuRoll_Tap\nwait 1\ntap " + Menu + "ItemMenu_Click\nwait 1\n"
                + "screen\ntap UIRoot/Panel/Anchor/LSPanelItems[UIWindow]/Close\nwait 1\ntap UI Root (3D)/Panel/Buildings/CanPopItem(Clone)\nwait 1\nwait 180\nquit\n");

            var bonus = Between(output, "window Overlap: " + Bonus.TrimEnd('/'), "> ");
            Assert.Contains("label uiRewardQuantity: 200", bonus);
            // While the bonus is sent, its loading overlay has the UI off: the dialog's button is neither offered nor taken.
            var sending = Between(output, "> tap " + Bonus + "OnOKClick", "> wait");
            Assert.Contains("window Overlap: " + Bonus.TrimEnd('/'), sending);
            Assert.DoesNotContain("  tap " + Bonus, sending);
            Assert.Contains("start: '" + Bonus + "OnOKClick' takes no taps", sending);
            Assert.Contains("state: game Playing, scene Loft, level 1, coins 200,", output);
            Assert.Contains("window Dialog: " + Notice.TrimEnd('/') + " (LSNoticeDialog, Opened)", output);
            Assert.Contains("WebView: http://127.0.0.1:", output);
            Assert.Contains("/assets/notices/1.html loaded", output);
            Assert.Contains("state: game Playing, scene Loft, level 1, coins 300,", output);
            Assert.DoesNotContain("coins 400", output);
            var back = output.Substring(output.IndexOf("> away", StringComparison.Ordinal));
            Assert.Contains("window Overlap: " + Incentive.TrimEnd('/') + " (LSNoticeIncentiveDialog, Opened)", back);
            Assert.Equal(1, back.Split(new[] { "(LSNoticeIncentiveDialog," }, StringSplitOptions.None).Length - 1);
            Assert.DoesNotContain("(LSNoticeDialog,", back);
            // Back in the app, the UI is on again: the menu opens its items and a stone is gathered.
            Assert.DoesNotContain("takes no taps", back);
            Assert.Contains("window Panel: UIRoot/Panel/Anchor/LSPanelItems[UIWindow] (LSPanelItems, Opened)", back);
            Assert.Equal("1", session.Db("select coalesce(sum(quantity), 0) from player_items where item_id = 22"));
            Assert.Contains("LAN SDK: board notice", output);
            Assert.Equal("2", session.Db("select status from player_login_bonuses where login_bonus_id = 1"));
            Assert.Equal("1", session.Db("select received_incentive from player_notices where notice_id = 1"));
            Assert.Equal("300", session.Db("select free_coin from players"));
            Assert.Contains("ApiName: save_player_data", Between(output, "> tap " + Panel + "SaveClick", "> tap " + Panel + "SaveClick"));
            var again = output.Substring(output.LastIndexOf("> tap " + Panel + "SaveClick", StringComparison.Ordinal));
            Assert.DoesNotContain("ApiName: save_player_data", Between(again, "> tap", "> tap " + Panel + "ShowNoticeClick"));
            Assert.Contains("ApiName: save_player_data", Between(again, "> wait 180", "> quit"));
            var kept = File.ReadAllText(Path.Combine(session.ServerData, "players", session.Db("select id from players") + ".json"));
            Assert.Contains("\"free_coin\":300,", kept);
            var reminders = output.Substring(output.IndexOf("> quit", StringComparison.Ordinal));
            Assert.Contains("ELAN: notification 1 scheduled in", reminders);
            Assert.Contains("ELAN: notification 2 scheduled in", reminders);
            Assert.Contains("Unity CrossPromotion Load Failed.no ads", output);

            // The series' dialog lists its days with their rewards, the first received; the next day (the day's bonus
            // taken a day earlier) the second is received and listed with them.
            Assert.Contains("label uiRewardQuantity: 200\n  label uiRewardQuantity: 300\n  label uiRewardQuantity: 400\n", Between(output, "window Dialog: " + Series.TrimEnd('/'), "> "));
            session.Db("update player_login_bonuses set logged_in_datetime = logged_in_datetime - 24 * 3600 where status = 2");
            var next = session.Play(ToTheBonus + "tap " + Bonus + "OnOKClick\nwait 1\nscreen\nquit\n");
            Assert.Contains("label uiRewardQuantity: 200\n  label uiRewardQuantity: 300\n  label uiRewardQuantity: 400\n", Between(next, "window Dialog: " + Series.TrimEnd('/'), "> "));
            Assert.Equal("2", session.Db("select count(*) from player_login_bonuses where status = 2"));
        }

        // Job 41: the review prompt waits for the tenth launch a week after the first. At the tenth launch on the same
        // phone within the week nothing is asked; with the first launch set back a week in the save (time away), the
        // next launch sets the rating prompt up. The rating stand-in answers nothing (the prompt is the system's, which
        // no tap here reaches), so no review reward is waiting.
        [Fact]
        public void TheReviewPromptIsSetUpAtTheTenthLaunchAWeekAfterTheFirst()
        {
            session.StartServer();
            string output = "";
            for (int launch = 1; launch <= 10; launch++) output = session.Play("");
            Assert.Equal("10", session.Db("select start_game_number from other_status"));
            Assert.DoesNotContain("AppRater: review prompt", output);

            session.Db("update players set initial_launch_datetime = initial_launch_datetime - 7 * 24 * 3600");
            output = session.Play("");
            Assert.Contains("AppRater: review prompt \"AppRating_Title\" set up", output);
            Assert.Equal("0", session.Db("select received_review_reward from players"));
        }

        // Job 37: the sound switch is kept through Close (the next launch plays no music); the help board and the
        // purchase-law information open; a new language restarts the game, which syncs every table again in it.
        [Fact]
        public void SettingsKeepTheSoundAndANewLanguageRestartsAndSyncsAgain()
        {
            session.StartServer();
            Assert.Contains("Failed to load bgm audio clip.", session.Play(""));

            var output = session.Play(ToTheBonus + TakeTheBonus + "tap " + Notice + "ButtonClose_Click\nwait 1\n"
                + "tap " + Panel + "ButtonSettings_Tap\nwait 1\ntap " + Settings + "bgmCheckBox\ntap " + Settings + "Close\nwait 1\n"
                + "tap " + Panel + "ButtonSettings_Tap\nwait 1\ntap " + Settings + "HelpButton_Tap\ntap " + Settings + "BuyInformation_Tap\nwait 1\nscreen\n"
                + "tap UIRoot/Overlap/Anchor/LSBuyInformation[UIWindow]/Close\nwait 1\ntap " + Panel + "ButtonSettings_Tap\nwait 1\n"
                + "tap " + Settings + "LanguageButton_Tap\nwait 1\ntap " + Languages + "thaiButton\nwait 1\n"
                + "tap UIRoot/Overlap/Anchor/LSLanguageConfirmOverlap[UIWindow]/OkButton\nwait 1\n"
                + "tap UIRoot/Overlap/Anchor/LSResetConfirmOverlap[UIWindow]/OkClick\nwait 10\nstate\nquit\n");

            Assert.Contains("LAN SDK: board help", output);
            var info = Between(output, "window Overlap: UIRoot/Overlap/Anchor/LSBuyInformation[UIWindow]", "> ");
            Assert.Contains("label freeCoinValue: 200", info);
            Assert.Contains("label paidMarbleValue: 0", info);
            var restart = output.Substring(output.IndexOf("LSResetConfirmOverlap[UIWindow]/OkClick", StringComparison.Ordinal));
            Assert.Contains("ApiName: sync Body: {\"sync\":{\"digest\":{\"fireworks\":\"\"", restart);
            Assert.Contains("state: game Playing, scene Loft, level 1, coins 200,", restart);
            Assert.Equal("1", session.Db("select count(*) from players where language_code = 'th'"));
            Assert.DoesNotContain("Failed to load bgm audio clip.", session.Play("quit\n"));
        }

        // Job 39: on the title (here the restart after a language change) the reset asks twice; cancelled, nothing
        // happens; confirmed, the phone's save is wiped after an error report and a last save to the server, and the
        // next start registers the player anew, who takes over the save the server kept, as a new device with the same
        // account does.
        [Fact]
        public void TheTitlesResetWipesThePhoneAndTheNextStartTakesTheServersSaveOver()
        {
            session.StartServer();
            session.Play("");
            session.Play(ToTheBonus + TakeTheBonus + "quit\n");
            session.ClearCalls();

            var output = session.Play(ToTheBonus + ToTheLanguages + "tap " + Languages + "thaiButton\nwait 1\n"
                + "tap UIRoot/Overlap/Anchor/LSLanguageConfirmOverlap[UIWindow]/OkButton\nwait 1\n"
                + "tap UIRoot/Overlap/Anchor/LSResetConfirmOverlap[UIWindow]/OkClick\nwait 0.1\n"
                + "tap ResetPlayerDataButton\nwait 0.04\nscreen\ntap " + ResetData + "uiOkButton\nwait 0.04\ntap " + ResetData + "uiCancelButton\nwait 0.04\n"
                + "tap ResetPlayerDataButton\nwait 0.04\ntap " + ResetData + "uiOkButton\nwait 0.04\ntap " + ResetData + "uiOkButton\nwait 10\nstate\nquit\n");

            Assert.Contains("window Overlap: " + ResetData.TrimEnd('/') + " (LSResetPlayerDataOverlap, Opened)", output);
            var calls = session.Calls();
            int reported = calls.IndexOf("send_error_reports");
            Assert.True(reported >= 0 && calls.IndexOf("create_player", reported) > reported, string.Join(" ", calls));
            Assert.Equal(1, calls.FindAll(c => c == "send_error_reports").Count);
            Assert.Contains("state: game Playing, scene Loft, level 1, coins 200,", output.Substring(output.LastIndexOf("> state", StringComparison.Ordinal)));
            Assert.Equal("1", session.Db("select count(*) from players where language_code = 'th'"));
        }

        // Job 40: a phone whose save is at an older version (110, without the tables the migrator's steps to 114 make)
        // migrates it at start and syncs those tables anew; the data fix an operator keeps for the player on the server
        // comes with auth and is applied; a second phone signing in with the same member number takes the saved player
        // over, where the fix's filter finds nothing to fix and changes nothing.
        [Fact]
        public void AnOlderSaveMigratesTheServersDataFixIsAppliedAndASecondPhoneTakesThePlayerOver()
        {
            session.StartServer();
            session.Environment["TALLAZA_HSP_MEMBER_NO"] = "4040";
            session.Play("");
            session.Play(ToTheBonus + TakeTheBonus + "quit\n");
            foreach (var table in new[] { "npc_cloth_changes", "player_npc_custom_parts", "resource_products", "player_resource_injection_slots", "fireworks", "firework_sets" })
                session.Db("DROP TABLE " + table);
            session.Db("UPDATE save_data_version SET version = '110'");
            var tables = Path.Combine(session.ServerData, "tables");
            File.WriteAllText(Path.Combine(tables, "player_data_fixes.json"), "[{\"id\":1,\"player_id\":1,\"fix_only_once\":1}]");
            File.WriteAllText(Path.Combine(tables, "player_data_fix_queries.json"),
                "[{\"id\":1,\"player_data_fix_id\":1,\"query\":\"UPDATE players SET free_coin = free_coin + 100\"}]");
            File.WriteAllText(Path.Combine(tables, "player_data_fix_filter_queries.json"),
                "[{\"id\":1,\"player_data_fix_id\":1,\"query\":\"SELECT id FROM players WHERE free_coin < 300\"}]");

            var migrated = session.Play("state\nquit\n");
            Assert.Contains("migrate savedata from 110 to 111", migrated);
            Assert.Contains("migrate savedata from 113 to 114", migrated);
            Assert.DoesNotContain("migrate savedata from 109", migrated);
            var sync = Between(migrated, "ApiName: sync Body: ", "\n");
            Assert.Contains("\"fireworks\":\"\"", sync);
            Assert.Contains("\"resource_products\":\"\"", sync);
            Assert.DoesNotContain("\"buildings\":\"\"", sync);
            Assert.Contains("fix by: UPDATE players SET free_coin = free_coin + 100", migrated);
            Assert.Contains("state: game Playing, scene Loft, level 1, coins 300,", migrated);
            Assert.Equal("1", session.Db("select count(*) from save_data_version where version = '114'"));
            Assert.Equal("1", session.Db("select executed from player_data_fix_statuses where player_data_fix_id = 1"));

            session.Phone = "second phone";
            var taken = session.Play("state\nquit\n");
            Assert.Contains("\"player_id\":\"1\",", Between(taken, "ApiName: create_player", "-------- new player = 0"));
            Assert.Contains("execute player data fixes.", taken);
            Assert.DoesNotContain("fix by:", taken);
            Assert.Contains("state: game Playing, scene Loft, level 1, coins 300,", taken);
            Assert.Equal("1", session.Db("select id from players"));
        }

        // Job 36: the status bar's marble button opens the shop's marble purchase, whose card buys through the billing
        // stand-in, which answers unpaid: no marble comes. Its coin button opens the exchange, 10 marbles for 10500
        // coins, which the coin stand-in refuses for want of marbles with the code's message, and no coin comes.
        [Fact]
        public void MarblesBoughtUnpaidGiveNoneAndTheExchangeIsRefusedForWantOfMarbles()
        {
            const string Bar = "UI Root (2D)/LSStatusBarController/";
            const string Shop = "UIRoot/Panel/Anchor/LSShopMenuMainPanel[UIWindow]/contentParent/";
            session.StartServer();

            var output = session.Play("tap " + Bar + "MarblePlusButtonOnClicked\nwait 2\nscreen\n"
                + "tap " + Shop + "MarblePurchaseMenu(Clone)/grid/content_00/Button_Tap\nwait 2\nstate\n"
                + "tap UIRoot/Panel/Anchor/LSShopMenuMainPanel[UIWindow]/Close\nwait 1\n"
                + "tap " + Bar + "CoinPlusButtonOnClicked\nwait 2\nscreen\ntap " + Shop + "CoinExchangeMenu(Clone)/grid/Content_00/exchangeButton\nwait 1\n"
                + "tap UIRoot/Dialog/Anchor/LSConfirmDialog[UIWindow]/Ok_Click\nwait 2\nscreen\nstate\nquit\n");

            Assert.Contains("get_real_money_info", session.Calls());
            Assert.Contains("OnPurchase Error !!! Code:524296, Detail:not paid", output);
            var exchange = Between(output, "label marbleLabel: 10", "> ");
            Assert.Contains("label coinLabel: 10500", exchange);
            var refused = output.Substring(output.LastIndexOf("> screen", StringComparison.Ordinal));
            Assert.Contains("label 1: Error_MarbleTitle", refused);
            Assert.Contains("state: game Playing, scene Loft, level 1, coins 0, marbles 0,", refused);
            Assert.Equal("0", session.Db("select marble from players"));
            Assert.DoesNotContain("log_cash_payment", session.Calls());
        }

        // Job 25: the first mission's navigator, Alice, moves in with her house (bought with the day's bonus and the
        // notice's incentive); at the next start the tutorial finger points at her and her quest icon opens the mission's
        // conversation, whose mission dialog, closed, leaves the mission's left icon; the shop it asks for (bought with
        // the workshop's price) meets its goal, whose dialog pays the reward, and the mission completes. The mission
        // library, bought with the reward, replays the mission's story.
        [Fact]
        public void TheFirstMissionIsTakenFromItsNavigatorAndItsGoalMetByPlayingPaysItsReward()
        {
            const string Menu = "UI Root (2D)/MainMenuController/";
            const string Conversation = "UIRoot/Dialog/Anchor/LSDialogMissionConversation[UIWindow]/";
            const string Panels = "UI Root (2D)/LSPanelController/";
            const string Groups = "UIRoot/Draggable/LSMissionLibraryGroupsListView/grid/";
            const string Stories = "UIRoot/Draggable/LSMissionLibrariesListView/grid/0000000/";
            const string Confirm = "UIRoot/Overlap/Anchor/LSConfirmDialogOverlap[UIWindow]/";
            const string Replay = "UIRoot/Overlap/Anchor/LSMissionLibraryConversationOverlap[UIWindow]/";
            const string ToTown = "tap UIRoot/Overlap/Anchor/LSConfirmDialogOverlap[UIWindow]/Cancel_Click\nwait 1\ntap " + Notice + "ButtonClose_Click\nwait 1\n"
                + "tap " + Panel + "ButtonStart_Tap\nwait 2\n";
            Func<string, string> shop = tab => "tap " + Menu + "MenuRoll_Tap\nwait 1\ntap " + Menu + "ShopMenu_Click\nwait 2\n"
                + "tap UIRoot/Panel/Anchor/LSShopMenuMainPanel[UIWindow]/tabMenuArea/" + tab + "/tabSprite\nwait 2\n";
            Func<int, string> buy = index => "tap UIRoot/Draggable/LSShopScrollListView/grid/" + index.ToString("000") + "/Click\nwait 1\n"
                + "tap UIRoot/Draggable/LSShopScrollListView/grid/" + index.ToString("000") + "/Navigation/navigationObj\nwait 3\n"
                + "tap UIRoot/Panel/Anchor/LSMovingBuildingPanel[UIWindow]/OkClick\nwait 2\n";
            // The mission pointer at an edge: the town dragged to that end, the pointer tapped (where it shows).
            Func<string, int, string> pointer = (side, dx) => "drag UI Root (3D)/Panel/Buildings/Loft Workshop " + dx + " 0\nscreen\n"
                + "tap UI Root (2D) Icons/NotifyIcon" + side + "/On" + side + "IconClick\nwait 1\n";
            session.StartServer();
            session.Play("");
            session.Play(ToTheBonus + TakeTheBonus + "tap " + Notice + "incentiveButton\nwait 1\n" + ToTown.Substring(ToTown.IndexOf("tap " + Notice, StringComparison.Ordinal))
                + shop("0001") + buy(0) + "wait 130\nquit\n");

            var taken = session.Play(ToTown + pointer("Right", 1500) + "screen\n" + pointer("Left", -3000)
                + "screen\ntap UI Root (2D) Icons/IconsContainer/ResidentIcon(Clone)\nwait 2\ntap " + Conversation + "OnTap\nwait 1\n"
                + "tap " + Conversation + "OnTap\nwait 1\nscreen\ntap UIRoot/Dialog/Anchor/LSDialogMissionInfo[UIWindow]/okButtons/OnOKButtonClick\nwait 2\nscreen\n"
                + "tap UI Root (3D)/Panel/Buildings/Loft Workshop\nwait 1\ntap " + Panels + "LSPanelWorkShop/utilityButton\nwait 1\ntap " + Panels + "LSPanelBuildingUtility/trashButton\nwait 1\n"
                + "tap UIRoot/Dialog/Anchor/LSConfirmDialog[UIWindow]/Ok_Click\nwait 1\n" + shop("0000") + "screen\nquit\n");
            var screens = StartSession.Screens(taken);
            // Alice walks at random, so she is off screen at one end of the town at least: there the pointer on her side
            // shows, and its tap scrolls the town to her (no pointer after it).
            Func<int, string, bool> brought = (i, side) => screens[i].Contains("  tap UI Root (2D) Icons/NotifyIcon" + side) && !screens[i + 1].Contains("NotifyIcon");
            Assert.True(brought(1, "Right") || brought(3, "Left"));
            Assert.Contains("  tap UI Root (2D) Icons/IconsContainer/ResidentIcon(Clone)", screens[4]);
            Assert.Contains("tutorial finger: at UI Root (3D)/Panel/Characters/Resident", screens[4]);
            Assert.Contains("label missionTitle: Open a shop", screens[5]);
            Assert.Contains("label Status: 0 / 1", screens[5]);
            Assert.Contains("  tap UI Root (2D)/LeftIconPanel/LeftIcon(Clone)", screens[6]);
            var names = screens[7].Split('\n').Where(l => l.StartsWith("  label contentName: ")).ToList();
            int bellies = names.IndexOf("  label contentName: Bellies Shop");

            var output = session.Play(ToTown + shop("0000") + buy(bellies) + "wait 70\nscreen\nstate\n"
                + "tap UIRoot/Dialog/Anchor/LSDialogMissionGoal[UIWindow]/OnButtonClick\nwait 3\nstate\ntap " + Conversation + "OnTap\nwait 1\ntap " + Conversation + "OnTap\nwait 2\n"
                + shop("0003") + "screen\ntap UIRoot/Panel/Anchor/LSShopMenuMainPanel[UIWindow]/tabMenuArea/0000/tabSprite\nwait 2\n" + buy(0) + "wait 65\nquit\n");
            Assert.Contains("window Dialog: UIRoot/Dialog/Anchor/LSDialogMissionGoal[UIWindow] (LSDialogMissionGoal, Opened)", output);
            Assert.Contains("label coinAmount: 300", output);
            var states = StartSession.States(output);
            Assert.Contains("coins 200,", states[0]);
            Assert.Contains("coins 500,", states[1]);
            Assert.Equal("3", session.Db("select status from player_missions where mission_id = 1"));

            // The library, bought with the reward: a group that takes a story ticket, the player having none, shows what
            // is short and opens nothing; the free group opens on the first mission, whose beginning and end play again.
            var special = output.Substring(output.LastIndexOf("> screen", StringComparison.Ordinal)).Split('\n').Where(l => l.StartsWith("  label contentName: ")).ToList();
            output = session.Play(ToTown + shop("0003") + buy(special.IndexOf("  label contentName: Mission Library"))
                + "wait 5\ntap UI Root (3D)/Panel/Buildings/Mission Library\nwait 1\ntap " + Panels + "LSPanelMissionLibrary/OpenPanelButtonTap\nwait 2\n"
                + "tap " + Groups + "0000001/ReleaseButtonTap\nwait 1\ntap " + Confirm + "Ok_Click\nwait 1\nscreen\ntap UIRoot/Dialog/Anchor/LSShortOfMaterialsDialog[UIWindow]/Close\nwait 1\n"
                + "tap " + Groups + "0000000/ReleaseButtonTap\nwait 1\ntap " + Confirm + "Ok_Click\nwait 1\ntap " + Groups + "0000000/openButton/OpenMissionLibrariesTap\nwait 2\n"
                + "tap " + Stories + "ShowStartMission\nwait 3\nscreen\ntap " + Replay + "OnTap\nwait 1\ntap " + Stories + "ShowClearMission\nwait 3\nscreen\nstate\nquit\n");
            var stories = StartSession.Screens(output.Substring(output.IndexOf("LSPanelMissionLibrary/OpenPanelButtonTap", StringComparison.Ordinal)));
            Assert.Contains("label uiItemName: Story Ticket", stories[1]);
            Assert.Contains("label uiRequiredQuantity: 1", stories[1]);
            Assert.Contains("label msg: Let's open a shop in town.", stories[2]);
            Assert.Contains("label msg: Well done!", stories[3]);
            Assert.Contains("coins 100,", stories[3]);
            Assert.Equal("1", session.Db("select count(*) from player_mission_library_groups where mission_library_group_id = 1"));
            Assert.Equal("1", session.Db("select count(*) from player_mission_library_groups"));

            // Mission Y7, released by the first, waits with the Rabbit in the Forest: its arrow over the Forest Door (bought
            // with the first's reward) opens the door's panel, whose gate leads there; his Flower Bed placed there completes it.
            // Then the honey bee comes: a tap on it in the Forest gives the honeybee_settings item (honey), once (a second tap
            // as it flies off gives none); back in the Loft it crosses again, and a tap over the land drops a honey (a second
            // tap within a second drops none), which sticks to a shown resident's head, paying 10 coins, or lands and, tapped,
            // gives honey.
            const string Bee = "UI Root (3D)/Panel/FlyingObject/HoneyBee";
            var honey = int.Parse(session.Db("select coalesce(sum(quantity), 0) from player_items where item_id = 1"));
            output = session.Play(ToTown + "screen\ntap UI Root (2D) Icons/IconsContainer/GateArrow(Clone)/centerArrow\nwait 1\nscreen\n"
                + "tap " + Panels + "LSGatePanel/funcButton\nwait 5\nstate\ntap UI Root (2D) Icons/IconsContainer/ResidentIcon(Clone)\nwait 2\n"
                + "tap " + Conversation + "OnTap\nwait 1\ntap " + Conversation + "OnTap\nwait 1\ntap UIRoot/Dialog/Anchor/LSDialogMissionInfo[UIWindow]/okButtons/OnOKButtonClick\nwait 2\n"
                + shop("0002") + buy(3) + "tap UIRoot/Dialog/Anchor/LSDialogMissionGoal[UIWindow]/OnButtonClick\nwait 3\ntap " + Conversation + "OnTap\nwait 1\ntap " + Conversation + "OnTap\nwait 2\n"
                + "screen\ntap " + Bee + "\ntap " + Bee + "\nwait 4\ntap UI Root (3D)/Panel/Buildings/Loft Door in Forest\nwait 1\ntap " + Panels + "LSGatePanel/funcButton\nwait 5\nscreen\nstate\n"
                + "wait 8\ntap " + Bee + "\ntap " + Bee + "\nwait 3\ntap UI Root (3D)/Panel/FlyingObject/Honey/mitsu_ssa\nwait 3\nstate\n"
                + "tap " + Menu + "MenuRoll_Tap\nwait 1\ntap " + Menu + "ItemMenu_Click\nwait 2\nscreen\nquit\n");
            screens = StartSession.Screens(output);
            Assert.Contains("  tap UI Root (2D) Icons/IconsContainer/GateArrow(Clone)/centerArrow", screens[1]);
            Assert.Contains("side panel: UI Root (2D)/LSPanelController/LSGatePanel (LSGatePanel)\n  label nameLabel: Forest Door", screens[2]);
            Assert.Contains("scene Forest,", StartSession.States(output)[0]);
            Assert.Equal("3", session.Db("select status from player_missions where mission_id = 7"));
            Assert.Contains("  tap " + Bee, screens[3]);
            Assert.Contains("  tap " + Bee, screens[4]);
            var coins = StartSession.States(output).Skip(1).Select(l => int.Parse(l.Split(new[] { "coins " }, 2, StringSplitOptions.None)[1].Split(',')[0])).ToArray();
            int heads = int.Parse(session.Db("select coalesce(sum(count), 0) from player_activity_histories where activity_id = 49"));
            Assert.Equal("1", session.Db("select sum(count) from player_activity_histories where activity_id = 40"));
            Assert.Equal(10 * heads, coins[1] - coins[0]);
            Assert.Equal((honey + 2 - heads).ToString(), session.Db("select coalesce(sum(quantity), 0) from player_items where item_id = 1"));
            // The bag shows it as honey.
            Assert.Contains("label itemNameLabel: Honey", output.Substring(output.LastIndexOf("> screen", StringComparison.Ordinal)));
        }
    }
}
