using System;
using System.Linq;
using UnityEngine;

namespace TallaZa.Start
{
    /// <summary>
    /// The placeholders of the games' own parts that no rule gives (their prefabs are not here, and they are blank):
    /// the carnival the melody gauge opens, and the slot machine with its nine reels that the slot machine's window
    /// makes. The window itself gets its buttons by rule (Windows).
    /// </summary>
    public static class Games
    {
        public static void Register(SceneBuilder s, GameObject holder)
        {
            Resources.Register("Prefab/Carnival/Carnival", Carnival(s, holder));
            Resources.Register("UI/Panel/LSSlotMachinePanel", SlotMachinePanel(s, holder));
            Resources.Register("UI/Panel/LSFortuneTellingRoomPanel", FortuneTellingRoomPanel(s, holder));
            SweetsShooter(s, Resources.Load("Prefab/Buildings/SweetsShooter") as GameObject);
            River(s, Resources.Load("Prefab/River/RiverPanelWithGame") as GameObject);
            Resources.Register("UI/ListViewItem/LSTakarakujiMyTicketListViewItem", MyTicketListViewItem(s, holder));
            Resources.Register("UI/Dialog/LSFortuneTellingGetPrizeDialog", FortuneTellingGetPrizeDialog(s, holder));
            Resources.Register("UI/Dialog/LSFortuneTellingPluralGetPrizeDialog", FortuneTellingPluralGetPrizeDialog(s, holder));
            Resources.Register("UI/ListViewItem/LSGachaPrizesListViewItem", GachaPrizesListViewItem(s, holder));
            // The slot machine's prize: its picture is fitted by the sprite scaler beside it.
            var prize = s.Child(holder, "LSSlotMachinePrizeDialog");
            s.Add(prize, "UIPanel");
            s.Fill(s.Add(prize, "LSSlotMachinePrizeDialog"), 3);
            s.Add(prize.transform.Find("uiSprite").gameObject, "LSUISpriteScaler");
            Resources.Register("UI/Dialog/LSSlotMachinePrizeDialog", prize);
            // Windows that stay open under the dialogs they open (their prefabs clear forceClose).
            foreach (var window in new[] { "LSTakarakujiPurchasePanel", "LSTakarakujiMyTicketPanel" })
            {
                var go = s.Child(holder, window);
                s.Add(go, "UIPanel");
                var script = s.Add(go, window);
                s.Fill(script, 2);
                SceneBuilder.Set(script, "forceClose", false);
                // Its buttons (UIEventListener's) take taps.
                foreach (var button in new[] { "uiCheckWinningTicketButton", "uiCheckWinningNumberButton" })
                    if (go.transform.Find(button) != null) s.Add(go.transform.Find(button).gameObject, "BoxCollider");
                // The winning check's dialogs: their message keys, named as the game's lottery keys are ("Takarakuji_...").
                if (window == "LSTakarakujiMyTicketPanel")
                    foreach (var key in new[] { "WinningCheck1Title", "WinningCheck1Message", "WinningCheck2Title", "WinningCheck2Message" })
                        SceneBuilder.Set(script, "messageKey" + key, "Takarakuji_" + key);
                Resources.Register("UI/Panel/" + window, go);
            }
        }

        /// <summary>
        /// The shop's premium gacha tab (once the shop's window is registered): a tab after the others in the Loft, whose page
        /// (LSGachaMenuController) lists the series on offer and shows its waiting, error and no-series boxes, with the
        /// buttons to the stamp card and the stamp shop.
        /// </summary>
        public static void GachaTab(SceneBuilder s, GameObject holder)
        {
            var shop = Resources.Load("UI/Panel/LSShopMenuMainPanel") as GameObject;
            var script = shop == null ? null : shop.GetComponent(SceneBuilder.FindType("LSShopMenuMainPanel"));
            if (script == null) return;
            // The series list's point badge: its label sits on the badge, which is hidden without points.
            var list = Resources.Load("UI/ListView/LSPremiumGachaSeriesListView") as GameObject;
            var label = list.transform.Find("pointBadgeLabel");
            label.parent = s.Child(list, "PointBadge").transform;
            // The shop and a series' item list stay open under the gacha's dialogs (the gacha closes them when it is done).
            SceneBuilder.Set(script, "forceClose", false);
            var items = Resources.Load("UI/Dialog/LSPremiumGachaItemListDialog") as GameObject;
            SceneBuilder.Set(items.GetComponent(SceneBuilder.FindType("LSPremiumGachaItemListDialog")), "forceClose", false);
            // The stamp card and the stamp shop stay open under their confirmations. The shop's list holds its series'
            // banners and its buildings, each its own item, whose navigation button (shown once the item is tapped)
            // exchanges the building.
            foreach (var dialog in new[] { "LSGachaStampChargeListDialog", "LSGachaStampShopListDialog" })
                SceneBuilder.Set((Resources.Load("UI/Dialog/" + dialog) as GameObject).GetComponent(SceneBuilder.FindType(dialog)), "forceClose", false);
            var stampShop = (Resources.Load("UI/ListView/LSGachaStampShopListView") as GameObject).GetComponent(SceneBuilder.FindType("LSGachaStampShopListView"));
            foreach (var item in new[] { "Building", "Banner" })
                SceneBuilder.Set(stampShop, "listView" + item + "Item", Resources.Load("UI/ListViewItem/LSGachaStampShopListView" + item + "Item"));
            var building = Resources.Load("UI/ListViewItem/LSGachaStampShopListViewBuildingItem") as GameObject;
            Join(s, building, "navigationObj", "NabigationClicked");
            building.transform.Find("navigationObj").gameObject.SetActive(false);
            // A series' building and the stamp shop's show the building's picture, whose size they read: its art is
            // missing, so the picture is a blank one.
            BlankPicture(s, Resources.Load("UI/ListViewItem/LSPremiumGachaListViewItem") as GameObject, "LSPremiumGachaListViewItem", "premiumImage");
            BlankPicture(s, building, "LSGachaStampShopListViewBuildingItem", "buildingImage");
            var page = s.Child(holder, "LSGachaMenu");
            s.Fill(s.Add(page, "LSGachaMenuController"), 2);
            SceneBuilder.Set(script, "gachaMenuPrefab", page);
            foreach (var asset in new[] { "shopMenuDefineAsset", "shopMenuDefineAssetExceptForMarble" })
            {
                dynamic define = script.GetType().GetField(asset).GetValue(script);
                foreach (dynamic area in define.tabDefineList)
                {
                    if ((int)area.scene != 1) continue; // the Loft
                    dynamic tab = SceneBuilder.New("TabDefine");
                    SceneBuilder.Set(tab, "name", "Gacha");
                    SceneBuilder.Set(tab, "menuType", "Gacha");
                    area.tabDefineList.Add(tab);
                }
            }
        }

        /// <summary>
        /// The HUD's parts for the games. The status bar's carnival button sits in its carnival group (shown only when the
        /// melody gauge is full). The side panels a tap on the games' buildings opens (below the panel controller, each
        /// registering itself with it), where the town's rule has not made them: the shop's, the lottery stand's, the
        /// keseran pasaran bottle's and the sugar cannon's; their buttons take taps. The shop panel's door to the fortune
        /// teller (shown to a player with the hearts, in the fortune teller's shop) sends its handler, which no code calls.
        /// </summary>
        public static void SidePanels(SceneBuilder s, GameObject hud)
        {
            var bar = hud.transform.Find("LSStatusBarController");
            bar.Find("CarnivalButton_Click").parent = bar.Find("root_onpu/CarnivalGroupObject");
            var controller = hud.transform.Find("LSPanelController").gameObject;
            var buttons = new[]
            {
                new[] { "LSPanelShop", "fortuneTellingPanel:OnFortuneTellingPanelClick" },
                new[] { "LSPanelTakarakujiSeller", "uiPurchaseButton", "uiPrizeListButton", "uiMyTicketButton" },
                new[] { "LSPanelKeseranPasaran", "uiShortenTimeButton" },
                new[] { "LSPanelSweetsCatch", "uiStartGameButton", "uiShortenTimeButton" },
            };
            foreach (var panel in buttons)
            {
                var existing = controller.GetComponentInChildren(SceneBuilder.FindType(panel[0]), true);
                var go = existing != null ? existing.gameObject : s.Child(controller, panel[0]);
                if (existing == null)
                {
                    s.Add(go, "UIPanel");
                    s.Fill(s.Add(go, panel[0]), 2);
                }
                foreach (var button in panel.Skip(1).Select(b => b.Split(':')))
                {
                    var field = go.transform.Find(button[0]).gameObject;
                    if (field.GetComponent<Collider>() == null) s.Add(field, "BoxCollider");
                    if (button.Length == 1) continue;
                    // A button the rule made for the handler would take a tap even with this one hidden.
                    var ruleButton = go.transform.Find(button[1]);
                    if (ruleButton != null) UnityEngine.Object.DestroyImmediate(ruleButton.gameObject);
                    var message = s.Add(field, "UIButtonMessage");
                    SceneBuilder.Set(message, "target", go);
                    SceneBuilder.Set(message, "functionName", button[1]);
                }
            }
        }

        // The fortune's prize: its title label and its message, a label of text and icons built from its template children.
        static GameObject FortuneTellingGetPrizeDialog(SceneBuilder s, GameObject holder)
        {
            var dialog = s.Child(holder, "LSFortuneTellingGetPrizeDialog");
            s.Add(dialog, "UIPanel");
            var main = s.Child(dialog, "Main");
            s.Add(s.Child(main, "Title"), "LSUILabel");
            var label = s.Child(main, "IconLabel");
            var text = s.Add(s.Child(label, "Text_Base"), "LSUILabel");
            SceneBuilder.Set(text, "mLsFont", s.Add(s.Child(s.Assets, "LSFortuneTellingGetPrizeDialogFont"), "LSUIFont"));
            s.Add(s.Child(label, "Line_Base"), "UITable");
            s.Add(s.Child(label, "Icon_Base"), "UISprite");
            s.Fill(s.Add(label, "LSIconLabelController"), 2);
            s.Fill(s.Add(dialog, "LSFortuneTellingGetPrizeDialog"), 2);
            return dialog;
        }

        // The prizes of a consecutive fortune: a slot for each of its five fortunes (the prize's picture, name and quantity).
        static GameObject FortuneTellingPluralGetPrizeDialog(SceneBuilder s, GameObject holder)
        {
            var dialog = s.Child(holder, "LSFortuneTellingPluralGetPrizeDialog");
            s.Add(dialog, "UIPanel");
            var script = s.Add(dialog, "LSFortuneTellingPluralGetPrizeDialog");
            var parts = new[] { new[] { "itemSprite", "UISprite" }, new[] { "itemNames", "LSUILabel" }, new[] { "itemNumbers", "LSUILabel" } };
            foreach (var part in parts)
                SceneBuilder.Set(script, part[0], Enumerable.Range(1, 5).Select(i => (object)s.Add(s.Child(dialog, part[0] + i), part[1])).ToArray());
            // The room it reports to is the one shown (its Awake finds it), not a part of its own.
            var room = Resources.Load("UI/Panel/LSFortuneTellingRoomPanel") as GameObject;
            SceneBuilder.Set(script, "fortuneTellingRoomPanel", room.GetComponent(SceneBuilder.FindType("LSFortuneTellingRoomPanel")));
            s.Fill(script, 2);
            return dialog;
        }

        // The fortune teller's prize list: one icon a prize (its picture and its quantity), copied into the grid of its rarity.
        static GameObject GachaPrizesListViewItem(SceneBuilder s, GameObject holder)
        {
            var item = s.Child(holder, "LSGachaPrizesListViewItem");
            var script = s.Add(item, "LSGachaPrizesListViewItem");
            foreach (var child in new[] { "bigChildListViewItem", "normalChildListViewItem", "specialChildListViewItem" })
            {
                var icon = s.Child(s.Assets, child);
                s.Add(s.Child(icon, "quantity"), "LSUILabel");
                s.Add(s.Child(icon, "itemSprite"), "UISprite");
                SceneBuilder.Set(script, child, icon);
            }
            s.Fill(script, 2);
            return item;
        }

        // A lottery ticket's row: its number drawn digit by digit, six sprites from the ten digits' images.
        static GameObject MyTicketListViewItem(SceneBuilder s, GameObject holder)
        {
            var item = s.Child(holder, "LSTakarakujiMyTicketListViewItem");
            var script = s.Add(item, "LSTakarakujiMyTicketListViewItem");
            var digits = new object[6];
            for (int i = 0; i < digits.Length; i++) digits[i] = s.Add(s.Child(item, "Digit" + (i + 1)), "UISprite");
            SceneBuilder.Set(script, "uiNumberSprites", digits);
            var type = SceneBuilder.FindType("LSSpriteImage");
            SceneBuilder.Set(script, "numberIcons", Enumerable.Range(0, 10).Select(n => Activator.CreateInstance(type, null, "number_" + n)).ToArray());
            s.Fill(script, 2);
            return item;
        }

        // The sugar cannon (the sweets catch's building, once the town's building prefabs are registered): its game
        // controller and the shooter that throws sweets and hearts into the mini game's field (MainScene).
        static void SweetsShooter(SceneBuilder s, GameObject building)
        {
            if (building == null) return;
            s.Add(building, "SweetsCatchGameController");
            var sweet = s.Child(s.Assets, "Sweet", null, "MiniGame");
            s.Add(sweet, "BoxCollider");
            // Its own script pulls it down (its gravity), not the engine's.
            ((Rigidbody)s.Add(sweet, "Rigidbody")).useGravity = false;
            var sweetScript = s.Add(sweet, "SweetsCatchGameSweet");
            SceneBuilder.Set(sweetScript, "uiSprite", s.Add(s.Child(sweet, "Sprite"), "UISprite"));
            SceneBuilder.Set(sweetScript, "tweenOnShooted", s.Add(sweet, "TweenScale"));
            SceneBuilder.Set(sweetScript, "tweenOnCatched", s.Add(sweet, "TweenAlpha"));
            s.Fill(sweetScript, 1);
            var shooter = s.Child(building, "Shooter");
            var shooterScript = s.Add(shooter, "SweetsCatchGameShooter");
            SceneBuilder.Set(shooterScript, "sweetPrefab", sweetScript);
            var sprite = s.Add(shooter, "SsSprite");
            SceneBuilder.Set(sprite, "_animation", ScriptableObject.CreateInstance(SceneBuilder.FindType("SsAnimation")));
            SceneBuilder.Set(shooterScript, "sprite", sprite);
            SceneBuilder.Set(shooterScript, "startPoint", shooter.transform);
            SceneBuilder.Set(shooterScript, "heartSpriteImage", Activator.CreateInstance(SceneBuilder.FindType("LSSpriteImage"), null, "heart"));
        }

        // The forest's river (once the town's prefab of it is registered) with its fishing game: the water (a box on the
        // water layer the taps are cast on), the fish that comes up in it, and the rod the tap places, whose hook is the
        // fish's detector (a trigger) and whose one link bends in the water; a tap within the fish's escape range (100, a
        // little beyond the fish's 60 across) scares it off and frees the hook's hold on the fish caught before.
        static void River(SceneBuilder s, GameObject river)
        {
            if (river == null) return;
            var water = s.Child(river, "Water", "Water", "Water");
            var box = (BoxCollider)s.Add(water, "BoxCollider");
            box.center = new Vector3(0f, -422f, -99f);
            box.size = new Vector3(4000f, 400f, 1f);
            var manager = s.Add(river, "FishGameManager");
            var rod = s.Child(river, "FishRod");
            var rodManager = s.Add(rod, "FishRodManager");
            var fishRod = s.Add(rod, "FishRod");
            var link = s.Child(rod, "Chain1");
            s.Add(link, "HingeJoint");
            s.Add(link, "FishRodEventListener");
            SceneBuilder.Set(fishRod, "chainArr", new[] { link });
            SceneBuilder.Set(fishRod, "fishRodPivot", rod.transform);
            SceneBuilder.Set(rodManager, "fishGameManager", manager);
            SceneBuilder.Set(rodManager, "fishRod", fishRod);
            var hook = s.Child(rod, "Hook");
            ((SphereCollider)s.Add(hook, "SphereCollider")).isTrigger = true;
            ((Rigidbody)s.Add(hook, "Rigidbody")).isKinematic = true;
            var detector = s.Add(hook, "FishDetector");
            SceneBuilder.Set(detector, "fishRodManager", rodManager);
            SceneBuilder.Set(detector, "manager", manager);
            var fish = s.Child(river, "Fish", "Fish");
            ((SphereCollider)s.Add(fish, "SphereCollider")).radius = 30f;
            ((Rigidbody)s.Add(fish, "Rigidbody")).useGravity = false;
            var fishScript = s.Add(fish, "Fish");
            SceneBuilder.Set(fishScript, "manager", manager);
            SceneBuilder.Set(fishScript, "detector", detector);
            SceneBuilder.Set(fishScript, "offsetRespawnRelativeCamera", new[] { 0f });
            SceneBuilder.Set(fishScript, "escapeDistanceRange", 100f);
            var values = new object[] { rodManager, fish, fishScript, detector, 1f, 2f };
            var names = new[] { "fishRodManager", "fish", "fishScript", "fishDetector", "timeApparitionMin", "timeApparationMax" };
            for (int i = 0; i < names.Length; i++) SceneBuilder.Set(manager, names[i], values[i]);
            var cast = s.Add(river, "FGRaycast");
            SceneBuilder.Set(cast, "layer", (LayerMask)(1 << water.layer));
            SceneBuilder.Set(cast, "targetTransform", rod.transform);
            SceneBuilder.Set(cast, "manager", manager);
        }

        // The fortune teller's room: its draw button (the consecutive draw's button calls its handler too, so the rule
        // gives it none), the buttons it shows or hides, and the three cards that come out, each turned over by a tap.
        static GameObject FortuneTellingRoomPanel(SceneBuilder s, GameObject holder)
        {
            var panel = s.Child(holder, "LSFortuneTellingRoomPanel");
            s.Add(panel, "UIPanel");
            var script = s.Add(panel, "LSFortuneTellingRoomPanel");
            var button = Button(s, panel, "OnFortuneTellingButtonClick");
            SceneBuilder.Set(script, "fortuneTellingButton", button);
            // The buttons the room shows by the player's hearts: the consecutive draw, back, and the prize list.
            SceneBuilder.Set(script, "fortuneTellingPluralButton", Button(s, panel, "OnConsecutiveButtonClick"));
            SceneBuilder.Set(script, "backButton", Button(s, panel, "OnBackButtonClick"));
            SceneBuilder.Set(script, "listButton", Button(s, panel, "OnListButtonClick"));
            var cards = new object[3];
            var controllers = new object[3];
            var pikapika = new object[3];
            for (int i = 0; i < cards.Length; i++)
            {
                var card = Button(s, panel, null, "Card" + (i + 1));
                cards[i] = s.Add(card, "SpringPosition");
                s.Add(card, "TweenRotation");
                controllers[i] = s.Add(card, "FortuneCardController");
                SceneBuilder.Set(controllers[i], "fortuneTellingPanel", script);
                pikapika[i] = s.Add(s.Child(card, "pikaPikaAnimation"), "SsSprite");
                SceneBuilder.Set(controllers[i], "pikaPikaAnimation", pikapika[i]);
                s.Fill((Component)controllers[i], 1);
            }
            SceneBuilder.Set(script, "cards", cards);
            SceneBuilder.Set(script, "cardControllers", controllers);
            SceneBuilder.Set(script, "pikapikaAnimations", pikapika);
            s.Fill(script, 2);
            return panel;
        }

        // The sprite a field of the item holds draws from an atlas of one blank picture.
        static void BlankPicture(SceneBuilder s, GameObject item, string script, string field)
        {
            var owner = item.GetComponent(SceneBuilder.FindType(script));
            var sprite = (UISprite)owner.GetType().GetField(field).GetValue(owner);
            var atlas = sprite.atlas ?? (UIAtlas)s.Add(s.Child(s.Assets, field + "Atlas"), "UIAtlas");
            SceneBuilder.Set(atlas, "spriteMaterial", new Material((Shader)null) { mainTexture = new Texture2D(1, 1) });
            sprite.atlas = atlas;
        }

        // A child the code holds that sends the handler to the object, in place of the button the rule made for it.
        static void Join(SceneBuilder s, GameObject target, string child, string handler)
        {
            var ruleButton = target.transform.Find(handler);
            if (ruleButton != null) UnityEngine.Object.DestroyImmediate(ruleButton.gameObject);
            var button = target.transform.Find(child).gameObject;
            if (button.GetComponent<Collider>() == null) s.Add(button, "BoxCollider");
            var message = s.Add(button, "UIButtonMessage");
            SceneBuilder.Set(message, "target", target);
            SceneBuilder.Set(message, "functionName", handler);
        }

        // A child that takes a tap (a collider), sending the handler (if any) to the target as NGUI's button message does.
        static GameObject Button(SceneBuilder s, GameObject target, string handler, string name = null)
        {
            var button = s.Child(target, name ?? handler);
            s.Add(button, "BoxCollider");
            if (handler == null) return button;
            var message = s.Add(button, "UIButtonMessage");
            SceneBuilder.Set(message, "target", target);
            SceneBuilder.Set(message, "functionName", handler);
            return button;
        }

        // The carnival: its music player beside it, one melody note to throw about the town (rising on its own), and
        // its sky, cross-fading one blank picture.
        static GameObject Carnival(SceneBuilder s, GameObject holder)
        {
            var carnival = s.Child(holder, "Carnival");
            s.Add(carnival, "LSResourceBGMPlayer");
            var script = s.Add(carnival, "Carnival");
            var melody = s.Child(carnival, "melody");
            var note = s.Add(melody, "SsSprite");
            // Its blank animation lasts two seconds (the note's rise takes twice that at 30 frames a second).
            var animation = ScriptableObject.CreateInstance(SceneBuilder.FindType("SsAnimation"));
            SceneBuilder.Set(animation, "EndFrame", 60);
            note.GetType().GetProperty("Animation").SetValue(note, animation);
            SceneBuilder.Set(script, "melodyAnimations", new object[] { note });
            s.Add(melody, "MoveMelody");
            var sky = s.Child(carnival, "startCarnivalBackground");
            s.Add(sky, "MeshRenderer");
            s.Add(sky, "MeshFilter");
            var changer = s.Add(sky, "CarnivalSkyChanger");
            SceneBuilder.Set(changer, "material", new Material((Shader)null));
            SceneBuilder.Set(changer, "texturePaths", new[] { "Textures/Carnival/Sky" });
            SceneBuilder.Set(script, "startCarnivalBackground", changer);
            s.Fill(script, 2);
            return carnival;
        }

        // The slot machine's window: the machine it generates has its nine reels (three rows of three), three symbols each.
        static GameObject SlotMachinePanel(SceneBuilder s, GameObject holder)
        {
            var panel = s.Child(holder, "LSSlotMachinePanel");
            s.Add(panel, "UIPanel");
            var script = s.Add(panel, "LSSlotMachinePanel");
            // It stays open under the dialogs it opens (the prize, not enough coins).
            SceneBuilder.Set(script, "forceClose", false);
            var machine = s.Child(s.Assets, "SlotMachine");
            var slot = s.Add(machine, "TallaZa.SlotMachine.SlotMachine");
            var reels = new object[9];
            for (int i = 0; i < reels.Length; i++)
            {
                var reel = s.Add(s.Child(machine, "Reel" + (i + 1)), "TallaZa.SlotMachine.Reel");
                SceneBuilder.Set(reel, "slot", slot);
                var symbols = new object[3];
                for (int j = 0; j < symbols.Length; j++) symbols[j] = s.Add(s.Child(reel.gameObject, "Symbol" + (j + 1)), "UISprite");
                SceneBuilder.Set(reel, "uiSymbols", symbols);
                SceneBuilder.Set(reel, "initialSpeed", 5f);
                SceneBuilder.Set(reel, "powerToAccelerate", 10f);
                SceneBuilder.Set(reel, "maxSpeed", 20f);
                SceneBuilder.Set(reel, "powerToStop", -20f);
                SceneBuilder.Set(reel, "overrunToStop", 0.5f);
                reels[i] = reel;
            }
            var set = SceneBuilder.New("TallaZa.SlotMachine.SlotMachine+ReelSet");
            SceneBuilder.Set(set, "reels", reels);
            SceneBuilder.Set(slot, "reels", set);
            s.Fill(slot, 1);
            SceneBuilder.Set(script, "slotMachinePrefab", slot);
            s.Fill(script, 2);
            return panel;
        }
    }
}
