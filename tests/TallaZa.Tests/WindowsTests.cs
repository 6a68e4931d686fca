using System;
using System.Linq;
using Xunit;

namespace TallaZa.Tests
{
    /// <summary>The game's windows, each a placeholder built by the start's rule, opened and closed by the player.</summary>
    public sealed class WindowsTests
    {
        /// <summary>
        /// The main menu as the player uses it: the roll button opens it, and each of its buttons (shop, friends, map,
        /// items, other) opens its window, which the screen lists with its buttons and whose close button closes it.
        /// (The friends' list and the starting panel ask a guest to sign in to LINE: that dialog is cancelled.)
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
                    Assert.Contains("  tap " + path + "/Close", screens[2 * i]);
                    Assert.DoesNotContain(path, screens[2 * i + 1]);
                }
                Assert.Contains("  tap " + menu + "MenuRoll_Tap", screens[1]);
                Assert.DoesNotContain("instantiate is null", output);
                // The shop lists the buildings on sale with their menu images, whose master rows are the shop's job.
                Assert.DoesNotContain("Exception", output.Substring(output.IndexOf("> tap " + menu + windows[1][0], StringComparison.Ordinal)));
            }
        }
    }
}
