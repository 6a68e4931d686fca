using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using TallaZa.Data;
using TallaZa.Start;
using UnityEngine;
using Xunit;

namespace TallaZa.Tests
{
    /// <summary>
    /// The game's windows, each a placeholder built by the start's rule: opened and closed by the player through the
    /// start; and in the running game (booted in-process as the start does, in the Boot collection: the save connection
    /// is one per process), each window class created and shown through SE9UIManager.
    /// </summary>
    [Collection("Boot")]
    public sealed class WindowsTests : IDisposable
    {
        /// <summary>
        /// The main menu as the player uses it: the roll button opens it, and each of its buttons (shop, friends, map,
        /// items, other) opens its window, which the screen lists with its buttons and whose close button closes it.
        /// (The friends' list and the starting panel ask a guest to sign in to LINE: that dialog is cancelled; the starting
        /// panel's opening dialogs are gone through.)
        /// </summary>
        [Fact]
        public void TheMainMenusButtonsOpenTheirWindowsAndTheirCloseButtonsCloseThem()
        {
            const string menu = "UI Root (2D)/MainMenuController/";
            var windows = new[] {
                new[] { "ShopMenu_Click", "Panel", "LSShopMenuMainPanel" }, new[] { "FriendsMenu_Click", "Dialog", "LSGoFriendAndInviteListDialog" },
                new[] { "MapMenu_Click", "Panel", "LSPanelMapContent" }, new[] { "ItemMenu_Click", "Panel", "LSPanelItems" },
                new[] { "OtherMenu_Click", "Panel", "LSStartingPanel" } };
            var actions = "";
            foreach (var w in windows)
            {
                var path = "UIRoot/" + w[1] + "/Anchor/" + w[2] + "[UIWindow]";
                actions += "tap " + menu + "MenuRoll_Tap\nwait 1\ntap " + menu + w[0] + "\nwait 3\nscreen\n";
                if (w[0] == "FriendsMenu_Click" || w[0] == "OtherMenu_Click") actions += "tap UIRoot/Overlap/Anchor/LSConfirmDialogOverlap[UIWindow]/Cancel_Click\nwait 1\n";
                // The starting panel closes once its opening dialogs are through: the name notice, the day's login bonus and its series.
                if (w[0] == "OtherMenu_Click") actions += "tap UIRoot/Dialog/Anchor/LSConfirmDialog[UIWindow]/Ok_Click\nwait 1\n"
                    + "tap UIRoot/Overlap/Anchor/LSLoginBonusConfirmOverlap[UIWindow]/OnOKClick\nwait 1\ntap UIRoot/Dialog/Anchor/LSLoginBonusSeriesDialog[UIWindow]/OnOKClick\nwait 1\n";
                actions += "tap " + path + "/Close\nwait 2\nscreen\n";
            }
            using (var session = new StartSession())
            {
                session.StartServer();
                var output = session.Play(actions + "quit\n");
                var screens = output.Split(new[] { "> screen\n" }, StringSplitOptions.None).Skip(1).Select(s => s.Substring(0, Math.Max(0, s.IndexOf("\n> ")))).ToList();
                Assert.Equal(windows.Length * 2, screens.Count);
                for (int i = 0; i < windows.Length; i++)
                {
                    var path = "UIRoot/" + windows[i][1] + "/Anchor/" + windows[i][2] + "[UIWindow]";
                    Assert.Contains("window " + windows[i][1] + ": " + path + " (" + windows[i][2] + ", Opened)", screens[2 * i]);
                    foreach (var button in Windows.Handlers(typeof(SE9UIWindow).Assembly.GetType(windows[i][2])).Concat(new[] { "Close" }))
                        Assert.Contains("  tap " + path + "/" + button + "\n", screens[2 * i]);
                    Assert.DoesNotContain(path, screens[2 * i + 1]);
                }
                Assert.Contains("  tap " + menu + "MenuRoll_Tap", screens[1]);
                Assert.DoesNotContain("instantiate is null", output);
                Assert.DoesNotContain("Exception", output);
            }
        }

        readonly string root = Path.Combine(Path.GetTempPath(), "tallaza-windows-" + Guid.NewGuid().ToString("N"));
        readonly HttpListener listener = new HttpListener();

        public WindowsTests()
        {
            Environment.SetEnvironmentVariable("TALLAZA_DATA_DIR", Path.Combine(root, "phone"));
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Environment.SetEnvironmentVariable("TALLAZA_SERVER_PORT", port.ToString());
            var baseUrl = "http://127.0.0.1:" + port;
            var server = new GameServer.Server(new GameServer.PlayerStore(Path.Combine(root, "server")),
                GameServer.MasterData.Load(Path.Combine(AppContext.BaseDirectory, "masterdata.json"), baseUrl), Path.Combine(AppContext.BaseDirectory, "assets"));
            JobsServerTests.Serve(listener, baseUrl, server);
        }

        public void Dispose()
        {
            listener.Close();
            // The bundle database is kept open across starts, as on the phone: closed with this phone's data.
            SE9AssetBundleManager.DeleteAll();
            EngineLoop.Reset();
            SaveDataConnectionProvider.Close();
            Environment.SetEnvironmentVariable("TALLAZA_SERVER_PORT", null);
            typeof(LSApplicationSettingsManager).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            try { Directory.Delete(root, true); } catch (IOException) { }
        }

        /// <summary>
        /// Windows whose opener hands them what they show before showing them (a property it sets, or its Prepare or
        /// SetParameter): shown alone they fail on that, so they are only created here.
        /// </summary>
        static readonly string[] OpenedWithTheirData = {
            "LSBuildingUpgradeDialog", "LSClothChangeBuyConfirmDialog", "LSCompensationReceiptPageOverlap", "LSDialogInviteSpecialReward",
            "LSDialogMissionConversation", "LSHarapekoEatDialog", "LSHarapekoHistoryDialog", "LSItemAutoCollectionResultPanel",
            "LSLoginBonusConfirmOverlap", "LSLoginBonusSeriesDialog", "LSLuckyFriendRewardAnimationPanel", "LSLuckyFriendRewardDialog",
            "LSLvUpDialog", "LSMissionLibraryConversationOverlap", "LSNoticeDialog", "LSPanelLookingForOther", "LSPanelLookingForShop",
            "LSPanelWorkShopContent", "LSPetAsobuPanel", "LSPetDiaryDialog", "LSPremiumGachaItemListDialog", "LSShopMenuMainPanel", "LSShortOfMaterialsDialog",
            "LSSlotMachinePrizeDialog", "LSSweetsCatchResultDialog", "LSSweetsCatchStartDialog", "LSTakarakujiMyTicketPanel",
            "LSTakarakujiPrizeListPanel", "LSTakarakujiPurchasePanel", "LSTakarakujiWinningNumberDialog", "WelcomePanel",
        };

        /// <summary>
        /// Windows that show what other jobs' master data and prefab rows hold (character bodies): only created here until
        /// those land.
        /// </summary>
        static readonly string[] ShowingOtherJobsData = { "LSAppSettingsDialog" };

        [Fact]
        public void EachWindowClassIsCreatedAndShownWithoutAnException()
        {
            EngineLoop.Reset();
            SaveDataTests.NoSaveFile();
            var log = new StringWriter();
            var console = Console.Out;
            Console.SetOut(log);
            var failed = new List<string>();
            try
            {
                GamePlayer.RealTime = false;
                GamePlayer.Launch();
                Assert.True(GamePlayer.RunUntil(() => GamePlayer.GameState == "Playing", 20000), "the boot did not reach Playing");
                var create = typeof(SE9UIManager).GetMethods().Single(m => m.Name == "CreateWindow" && m.GetParameters()[0].ParameterType == typeof(string));
                var windows = typeof(SE9UIWindow).Assembly.GetTypes()
                    .Where(t => typeof(SE9UIWindow).IsAssignableFrom(t) && !t.IsAbstract && !t.Name.StartsWith("SE9UI")).OrderBy(t => t.Name).ToList();
                Assert.True(windows.Count > 110);
                foreach (var type in windows)
                {
                    var before = log.ToString().Length;
                    var ui = new HashSet<string> { "SE9UIManager", type.Name };
                    SE9UIWindow window = null;
                    try
                    {
                        window = (SE9UIWindow)create.MakeGenericMethod(type).Invoke(null, new object[] { "", false });
                        if (!OpenedWithTheirData.Contains(type.Name) && !ShowingOtherJobsData.Contains(type.Name)) SE9UIManager.ShowWindow(window);
                        GamePlayer.RunUntil(() => false, 10);
                        // The exceptions of the window's own parts count, not those of the town that goes on behind it.
                        foreach (var c in SE9UIManager.Instance.GetComponentsInChildren<Component>(true)) ui.Add(c.GetType().Name);
                        // Closed as its own Close does (a window out of the windows' stack has no windows over it to close).
                        SE9UIManager.CloseWindow(window, false);
                        GamePlayer.RunUntil(() => false, 5);
                    }
                    catch (Exception e) { Debug.LogException(e is TargetInvocationException ? e.InnerException : e); }
                    var output = log.ToString().Substring(before);
                    var error = Errors(output).FirstOrDefault(e => e.Contains("instantiate is null") || e.Split('\n').Skip(1).Any(f => ui.Contains(Frame(f))));
                    // Not created at all (a window not kept for reuse is gone once closed, and then equals null).
                    if ((object)window == null) error = "not created";
                    if (error != null) failed.Add(type.Name + ": " + error);
                    SE9UIManager.DismissAllWindow(true);
                    GamePlayer.RunUntil(() => false, 5);
                }
            }
            finally { Console.SetOut(console); }
            Assert.True(failed.Count == 0, failed.Count + " windows failed:\n" + string.Join("\n\n", failed));
        }

        /// <summary>The errors logged: each its message line and the stack frames under it.</summary>
        static IEnumerable<string> Errors(string output)
        {
            var lines = output.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                if (!lines[i].StartsWith("[Error] ")) continue;
                int j = i + 1;
                while (j < lines.Length && lines[j].StartsWith("   at ")) j++;
                yield return string.Join("\n", lines.Skip(i).Take(Math.Min(j - i, 4)).Select(l => l.Trim()));
            }
        }

        /// <summary>The class of a stack frame ("at LSPanelItems.&lt;OnShow&gt;d__12.MoveNext() in ..." is LSPanelItems).</summary>
        static string Frame(string line)
        {
            var name = line.Trim().Substring(3);
            name = name.Substring(0, Math.Max(0, name.IndexOf('(')));
            var parts = name.Split('.');
            return parts.Length < 2 ? "" : parts.Reverse().Skip(1).FirstOrDefault(p => !p.StartsWith("<")) ?? "";
        }
    }
}
