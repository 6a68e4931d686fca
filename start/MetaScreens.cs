using UnityEngine;

namespace TallaZa.Start
{
    /// <summary>
    /// What the screens of the progress and meta jobs (missions, login bonus, notices, marbles, settings, reset) hold in
    /// their prefabs beyond what the rule gives (start/Windows.cs): the start panel stays open under the dialogs it opens;
    /// the buttons the windows listen to take a tap; the language buttons send their language's number; the windows'
    /// open and close animations (SE9AnimationManager's clips, one for each AnimationType) are blank clips.
    /// </summary>
    public static class MetaScreens
    {
        public static void Register(SceneBuilder s)
        {
            var panel = Resources.Load("UI/Panel/LSStartingPanel") as GameObject;
            if (panel != null) SceneBuilder.Set(panel.GetComponent("LSStartingPanel"), "forceClose", false);

            // Buttons the windows listen to (UIEventListener, UICheckbox) take a tap: the notice's incentive button, the
            // reset confirmation's OK and cancel, the settings' sound switches.
            var notice = Resources.Load("UI/Dialog/LSNoticeDialog") as GameObject;
            Tappable(s, notice, "incentiveButton");
            // The notice's "don't show for three days" box sits in a row of its own, which the dialog hides when the
            // player opens the notices again from the panel.
            var box = notice == null ? null : notice.transform.Find("checkBox");
            if (box != null) box.parent = s.Child(notice, "checkBoxRow").transform;
            Tappable(s, Resources.Load("UI/Overlap/LSResetPlayerDataOverlap") as GameObject, "uiOkButton", "uiCancelButton");
            Tappable(s, Resources.Load("UI/Dialog/LSAppSettingsDialog") as GameObject, "bgmCheckBox", "soundEffectCheckBox");

            // A mission's conversation (and its replay in the mission library) goes on with a tap anywhere on it.
            foreach (var path in new[] { "UI/Dialog/LSDialogMissionConversation", "UI/Overlap/LSMissionLibraryConversationOverlap" })
            {
                var conversation = Resources.Load(path) as GameObject;
                if (conversation != null) Windows.Button(s, conversation, "OnTap");
            }

            MissionInfo(s);
            MissionLibrary(s);

            // Each language button asks for its language by its number (the order of LSUserLanguage.GetAllAvailableLanguages).
            var languages = Resources.Load("UI/Overlap/LSLanguageSettingsOverlap") as GameObject;
            var buttons = new[] { "japaneseButton", "englishButton", "chineseButton", "thaiButton" };
            for (int i = 0; languages != null && i < buttons.Length; i++)
            {
                var button = languages.transform.Find(buttons[i]);
                if (button == null) continue;
                s.Add(button.gameObject, "BoxCollider");
                var message = s.Add(button.gameObject, "SE9ButtonMessage");
                SceneBuilder.Set(message, "target", languages);
                SceneBuilder.Set(message, "methodName", "ChangeLanguageRequest");
                SceneBuilder.Set(message, "argument", (i + 1).ToString());
            }

            MarbleMenus(s);

            var animations = s.Root("SE9AnimationManager");
            var types = SceneBuilder.FindType("SE9AnimationManager+AnimationType");
            var manager = s.Add(animations, "SE9AnimationManager");
            if (types != null && manager != null)
            {
                var clips = new System.Collections.Generic.List<AnimationClip>();
                foreach (var name in System.Enum.GetNames(types)) clips.Add(new AnimationClip { name = name });
                SceneBuilder.Set(manager, "animationClip", clips.ToArray());
            }
            s.Activate(animations);
        }

        /// <summary>Gives the named children of a window (or a part) a collider, as the prefab's buttons have.</summary>
        static void Tappable(SceneBuilder s, GameObject go, params string[] children)
        {
            foreach (var name in children)
            {
                var part = go == null ? null : go.transform.Find(name);
                if (part != null && part.GetComponent<Collider>() == null) s.Add(part.gameObject, "BoxCollider");
            }
        }

        /// <summary>
        /// The shop's marble menus (the prefabs LSShopMenuMainPanel makes its purchase and exchange tabs from): the price
        /// cards, each a button that buys, and the exchange's menu, one line of 10 marbles for 1000 coins each and 500
        /// more, as the exchange's own example has it.
        /// </summary>
        static void MarbleMenus(SceneBuilder s)
        {
            var shop = Resources.Load("UI/Panel/LSShopMenuMainPanel") as GameObject;
            var panel = shop == null ? null : shop.GetComponent("LSShopMenuMainPanel");
            if (panel == null) return;

            var purchase = s.Child(s.Assets, "MarblePurchaseMenu");
            var cards = s.Add(purchase, "LSShopMarblePurchaseMenuController");
            s.Fill(cards, 1);
            var card = s.Child(s.Assets, "MarbleContent");
            s.Fill(s.Add(card, "LSMarbleContentController"), 1);
            Windows.Button(s, card, "Button_Tap");
            SceneBuilder.Set(cards, "contentPrefab", card);
            SceneBuilder.Set(panel, "marblePurchaseMenuPrefab", purchase);

            var exchange = s.Child(s.Assets, "CoinExchangeMenu");
            var menu = s.Add(exchange, "LSShopExchangeMenuController");
            var line = s.Child(s.Assets, "CoinExchangeContent");
            var change = s.Add(line, "LSCoinChangeController");
            s.Fill(change, 1);
            Tappable(s, line, "exchangeButton");
            var data = SceneBuilder.New("CoinChangeData");
            SceneBuilder.Set(data, "marble", 10);
            SceneBuilder.Set(data, "bonusCoin", 500);
            SceneBuilder.Set(data, "itemTypeCode", "COIN_10");
            var menuData = SceneBuilder.New("CoinChangeMenuData");
            SceneBuilder.Set(menuData, "unitMarble", 1000);
            var list = menuData == null ? null : menuData.GetType().GetField("coinChangeDataList").GetValue(menuData) as System.Collections.IList;
            if (list != null) list.Add(data);
            SceneBuilder.Set(menu, "coinChangeMenuData", menuData);
            SceneBuilder.Set(menu, "contentPrefab", line);
            s.Fill(menu, 1);
            SceneBuilder.Set(panel, "exchnageMenuPrefab", exchange);

            // The shop's tabs in each area of the player's town end with the marble purchase and the coin exchange (the
            // shop without marbles has neither).
            dynamic define = panel.GetType().GetField("shopMenuDefineAsset").GetValue(panel);
            if (define == null) return;
            foreach (dynamic area in define.tabDefineList)
                foreach (var tab in new[] { "Purchase", "Exchange" })
                {
                    dynamic marbles = SceneBuilder.New("TabDefine");
                    SceneBuilder.Set(marbles, "name", tab);
                    SceneBuilder.Set(marbles, "menuType", tab);
                    area.tabDefineList.Add(marbles);
                }
        }

        /// <summary>The icon over a resident's head (a quest, a wish): a sprite that takes a tap.</summary>
        public static void ResidentIcon(SceneBuilder s, GameObject characterManager)
        {
            var icon = s.Child(s.Assets, "ResidentIcon");
            s.Add(icon, "BoxCollider");
            s.Add(s.Child(icon, "Sprite"), "UISprite");
            SceneBuilder.Set(characterManager.GetComponent("CharacterObjectManager"), "residentIconPrefab", icon);
        }

        /// <summary>
        /// The mission library: its panel stays open under the dialogs its groups open (unlocking, tickets short, the
        /// replayed conversation); a group's row has its unlock and open buttons, each shown while its group is locked or open.
        /// </summary>
        static void MissionLibrary(SceneBuilder s)
        {
            var panel = Resources.Load("UI/Panel/LSMissionLibrariesPanel") as GameObject;
            if (panel != null) SceneBuilder.Set(panel.GetComponent("LSMissionLibrariesPanel"), "forceClose", false);
            var row = Resources.Load("UI/ListViewItem/LSMissionLibraryGroupsListViewItem") as GameObject;
            var button = row == null ? null : row.transform.Find("openButton");
            var handler = row == null ? null : row.transform.Find("OpenMissionLibrariesTap");
            if (button != null && handler != null) handler.parent = button;
        }

        /// <summary>
        /// The mission's dialog: the row it copies for each goal (its text, count and icon, and the button that buys what
        /// is short with marbles), the hint's text, and its buttons in their sets: OK while the goals are open, complete and stay once met.
        /// </summary>
        static void MissionInfo(SceneBuilder s)
        {
            var dialog = Resources.Load("UI/Dialog/LSDialogMissionInfo") as GameObject;
            var script = dialog == null ? null : dialog.GetComponent("LSDialogMissionInfo");
            if (script == null) return;
            var row = s.Child(s.Assets, "MissionCondition");
            var marbles = s.Child(row, "MarbleButton");
            s.Add(marbles, "BoxCollider");
            var buy = s.Add(marbles, "UIButtonMessage");
            SceneBuilder.Set(buy, "target", dialog);
            SceneBuilder.Set(buy, "functionName", "BuyItemToMissionClearWithMarble");
            s.Add(s.Child(marbles, "MarbleNum"), "LSUILabel");
            s.Add(s.Child(row, "Text"), "LSUILabel");
            s.Add(s.Child(row, "Status"), "LSUILabel");
            s.Add(s.Child(row, "Icon"), "UISprite");
            SceneBuilder.Set(script, "condition", row);
            var hint = dialog.transform.Find("hint");
            if (hint != null && hint.Find("Text") == null) s.Add(s.Child(hint.gameObject, "Text"), "LSUILabel");
            foreach (var set in new[] { new[] { "okButtons", "OnOKButtonClick" }, new[] { "completeButtons", "OnCompleteButtonClick", "OnStayButtonClick" } })
            {
                var group = dialog.transform.Find(set[0]);
                for (int i = 1; group != null && i < set.Length; i++)
                {
                    var button = dialog.transform.Find(set[i]);
                    if (button != null) button.parent = group;
                }
            }
        }
    }
}
