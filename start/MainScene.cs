using System;
using System.Linq;
using UnityEngine;

namespace TallaZa.Start
{
    /// <summary>
    /// The game's scenes as the player loads them (build index 1 is the main scene, "LoadingToReset" the reset scene).
    /// The scene files and art are not here: each object is a blank placeholder carrying the scripts and components the
    /// code reads, and the prefabs LSGameManager names are placeholders kept asleep under an inactive holder, as assets are.
    /// </summary>
    public static class MainScene
    {
        public const int MainLevelIndex = 1;
        public const string ResetLevelName = "LoadingToReset";

        /// <summary>The server stand-in's address: TALLAZA_SERVER_URL, else http://127.0.0.1:TALLAZA_SERVER_PORT (18080).</summary>
        public static string ServerUrl
        {
            get
            {
                var url = Environment.GetEnvironmentVariable("TALLAZA_SERVER_URL");
                if (!string.IsNullOrEmpty(url)) return url.TrimEnd('/');
                var port = Environment.GetEnvironmentVariable("TALLAZA_SERVER_PORT");
                return "http://127.0.0.1:" + (string.IsNullOrEmpty(port) ? "18080" : port);
            }
        }

        /// <summary>EngineLoop.SceneLoader: builds the level Application.LoadLevel asked for.</summary>
        public static void Load(string level)
        {
            if (level == ResetLevelName) BuildResetScene();
            else if (level == MainLevelIndex.ToString() || level == "Main") BuildMainScene();
            else Debug.LogError("Level '" + level + "' is not in the build settings");
        }

        static void BuildMainScene()
        {
            var s = new SceneBuilder();
            RegisterResourcePrefabs(s);

            var hsp = s.Root("HSPUnityPluginController");
            s.Add(hsp, "HSPUnityPluginController");

            var http = s.Root("BestHTTPSetUp");
            s.Add(http, "BestHTTPSetUp");

            // The window system's root: SE9UIManager with its layers (background to overlap), each drawn by its own camera.
            var ui = s.Root("UIRoot");
            s.Add(ui, "SE9UIRoot");
            var uiManager = s.Add(ui, "SE9UIManager");
            var layers = new System.Collections.Generic.List<object>();
            foreach (var name in new[] { "Background", "Panel", "Draggable", "Dialog", "DialogDraggable", "Overlap" })
            {
                // Each layer is on a layer of its own name, which its camera draws (SE9UIManager.RepositionLayers).
                var layer = s.Child(ui, name, null, name);
                var layerCamera = Camera(s, layer, "Camera", name == "Draggable" || name == "DialogDraggable" ? name + "Camera" : null);
                // List views on the draggable layers scroll with its camera.
                if (name.EndsWith("Draggable")) { s.Add(layerCamera, "UIDraggableCamera"); s.Add(layerCamera, "UIViewport"); }
                // Listed from the back: a window on a later layer opens over the current one (SE9UILayer.order).
                var layerScript = s.Add(layer, "SE9UILayer");
                SceneBuilder.Set(layerScript, "order", layers.Count);
                layers.Add(layerScript);
            }
            SceneBuilder.Set(uiManager, "Layers", layers.ToArray());

            var splash = s.Root("TitleSplash");
            var title = s.Add(splash, "LSTitleSplash");
            var splashCamera = s.Child(splash, "Camera");
            s.Add(splashCamera, "Camera");
            var splashPanel = s.Child(splash, "Panel");
            s.Add(splashPanel, "UIPanel");
            var startButton = s.Child(splashPanel, "GameStartButton");
            s.Add(startButton, "BoxCollider");
            s.Add(startButton, "UISprite");
            SceneBuilder.Set(title, "cam", splashCamera);
            SceneBuilder.Set(title, "uiPanel", splashPanel);
            SceneBuilder.Set(title, "uiGameStartButton", startButton);

            var prefabs = s.Root("Prefabs");
            var gm = s.Root("GameManager");
            var manager = s.Add(gm, "LSGameManager");
            var config = SceneBuilder.New("LSConfiguration");
            SceneBuilder.Set(config, "name", "local");
            SceneBuilder.Set(config, "apiBaseUrl", ServerUrl);
            SceneBuilder.Set(config, "connectionName", "local");
            SceneBuilder.Set(config, "fontBaseUrl", ServerUrl + "/fonts");
            SceneBuilder.Set(config, "logLevel", "Debug");
            SceneBuilder.Set(manager, "config", config);
            SceneBuilder.Set(manager, "appVersion", Environment.GetEnvironmentVariable("TALLAZA_APP_VERSION") ?? "1.0.0");
            SceneBuilder.Set(manager, "titleSplash", title);
            SetPrefabs(s, prefabs, manager);
            ProgressBarSprites(prefabs);
            ProgressBarSprites(s.Assets);
            // The fonts are bundles named per language in the scene; the names are not here, so no font is named.
            s.Add(gm, "LSFontManager");

            // Touch input: FingerGestures and the activator that switches the drag, scroll and tap managers on and off.
            var gestures = s.Root("FingerGestures");
            s.Add(gestures, "FingerGestures");
            s.Add(gestures, "ScreenRaycaster");
            var activator = s.Add(gestures, "FingerGesturesActivator");
            var drag = s.Child(gestures, "DragManager");
            s.Add(drag, "DragRecognizer");
            SceneBuilder.Set(activator, "dragManager", s.Add(drag, "DragManager"));
            // The town scrolls with a finger dragged over it (the scroll manager's own drag recognizer).
            var scroll = s.Child(gestures, "ScrollManager");
            s.Add(scroll, "DragRecognizer");
            SceneBuilder.Set(activator, "scrollManager", s.Add(scroll, "LSScrollManager"));
            var tap = s.Child(gestures, "TapManager");
            s.Add(tap, "TapRecognizer");
            SceneBuilder.Set(activator, "tapManager", s.Add(tap, "TapManager"));

            var starter = s.Root("GameStartingSequenceController");
            var controller = s.Add(starter, "GameStartingSequenceController");
            var bgm = s.Add(starter, "LSResourceBGMPlayer");
            SceneBuilder.Set(bgm, "path", "Sound/BGM/Title");

            var reset = s.Root("ResetPlayerDataButton");
            s.Add(reset, "BoxCollider");
            var resetLabel = s.Add(reset, "UILabel");
            var resetButton = s.Add(reset, "LSResetPlayerDataButton");
            SceneBuilder.Set(resetButton, "startAppViewController", controller);
            SceneBuilder.Set(resetButton, "widgets", new object[] { resetLabel });
            SceneBuilder.Set(controller, "uiResetPlayerDataButton", resetButton);

            // The order the main scene needs: the SDK bridge first (HSPCore.CreateInstance in LSGameManager.Awake finds it),
            // the window system, then the game manager before the title splash and the starting sequence, which read it.
            s.Activate(hsp, http, ui, gm, gestures, splash, starter, reset);
        }

        // LSGameManager's prefab fields, with the children and tags ConstructScene looks up.
        static void SetPrefabs(SceneBuilder s, GameObject holder, Component manager)
        {
            SceneBuilder.Set(manager, "backgroundManagerPrefab", Prefab(s, holder, "BackGroundManager", "LSBackGroundManager"));
            var buildingManager = Prefab(s, holder, "BuildingManager", "BuildingManager");
            Town.BuildingManagerPrefabs(s, buildingManager.GetComponent("BuildingManager"));
            SceneBuilder.Set(manager, "buildingManagerPrefab", buildingManager);
            var tiles = Prefab(s, holder, "SectionGenerator", "LSTileGenerator");
            SceneBuilder.Set(manager, "sectionGeneratorPrefab", tiles);
            SceneBuilder.Set(manager, "sectionManagerPrefab", Prefab(s, holder, "SectionManager", "LSSectionManager"));

            var characters = Prefab(s, holder, "CharacterManager", "CharacterObjectManager", "PasserbyManager");
            Town.Residents(s, characters.GetComponent("CharacterObjectManager"));
            WindowParts.ResidentPanelEvent(s, characters.GetComponent("CharacterObjectManager"));
            // The NPCs the character manager copies by their names: Lewis, the helper Jheon and the Rabbit (a navigator, in the Forest).
            SceneBuilder.Set(characters.GetComponent("CharacterObjectManager"), "npcPrefabs", new[] { WindowParts.Lewis(s), Earning.Jheon(s), WindowParts.Lewis(s, "Rabbit") });
            Earning.Characters(s, characters.GetComponent("CharacterObjectManager"));
            MetaScreens.ResidentIcon(s, characters);
            // The construction worker: a vehicle with a driver, and the worker who walks to the building.
            var worker = s.Child(characters, "ConstructionWorker");
            s.Add(worker, "ConstructionWorkerMover");
            var workerController = s.Add(worker, "ConstructionWorkerController");
            var walking = s.Child(worker, "WalkingWorker");
            var body = s.Add(walking, "ConstructionWorkerBody");
            SceneBuilder.Set(body, "constructionWorkerController", workerController);
            s.Fill(body, 1);
            SceneBuilder.Set(workerController, "walkingWorker", body);
            s.Fill(workerController, 1);
            var workers = s.Add(characters, "ConstructionWorkerManager");
            SceneBuilder.Set(workers, "constructionWorkerController", workerController);
            SceneBuilder.Set(manager, "characterManagerPrefab", characters);

            SceneBuilder.Set(manager, "keseranPasaranGameManagerPrefab", Prefab(s, holder, "KeseranPasaranGameManager", "KeseranPasaranGameManager"));
            var harapekos = Prefab(s, holder, "HarapekoManager", "HarapekoManager");
            // The Harapeko's icon (over a friend's town) is anchored to the screen and takes taps.
            var harapekoIcon = ((Component)((dynamic)harapekos.GetComponent("HarapekoManager")).harapekoIconPrefab).gameObject;
            s.Add(harapekoIcon, "UIAnchor");
            s.Add(harapekoIcon, "BoxCollider");
            SceneBuilder.Set(manager, "harapekoManagerPrefab", harapekos);
            // The night sky: the moon, whose collider (off until the night turns it on) a finger taps (its prefab's Moon_Click),
            // its get animation (once, hidden until the tap) and the moon piece floating up (FloatItem); the stars from its star
            // prefab, each with a star sprite and three groups of heights above the moon's.
            var celestial = Prefab(s, holder, "CelestialObject", "CelestialObjectController");
            var sky = celestial.GetComponent<CelestialObjectController>();
            var moon = s.Child(celestial, "MoonObject");
            var moonCircle = s.Child(moon, "Moon");
            s.Add(moonCircle, "UISprite");
            ((Collider)s.Add(moonCircle, "BoxCollider")).enabled = false;
            var moonMessage = s.Add(moonCircle, "UIButtonMessage");
            SceneBuilder.Set(moonMessage, "target", celestial);
            SceneBuilder.Set(moonMessage, "functionName", "Moon_Click");
            s.Add(s.Child(moon, "FloatItem"), "FloatItemMotion");
            sky.getMoonSsa.PlayCount = 1;
            sky.getMoonSsa.gameObject.SetActive(false);
            sky.starPrefab.starSpriteNames = new[] { "star_1", "star_2", "star_3" };
            sky.starPrefab.yOffsetGroups = new[] { 0f, 100f, 200f }.Select(y => new CelestialStar.YOffsetGroup { offsets = new[] { y } }).ToArray();
            SceneBuilder.Set(manager, "celestialObjectPrefab", celestial);
            SceneBuilder.Set(manager, "tutorPrefab", Tutorial.Configure(s, Prefab(s, holder, "Tutor", "Tutor")));

            var ui2d = Prefab(s, holder, "UI Root (2D)", "UIRoot");
            ui2d.tag = "Root2d";
            // The 2D UI's cameras look at it orthographically from in front, as NGUI's 2D cameras do (near -10, far 10).
            foreach (var hudCamera in new[] { Camera(s, ui2d, "MainMenuCamera", "MainMenuCamera2D"), Camera(s, ui2d, "StaticCamera", "StaticCamera2D"),
                Camera(s, ui2d, "StatusBarCamera", "StatusBarCamera2D") }.Select(go => go.GetComponent<Camera>()))
            {
                hudCamera.orthographic = true;
                hudCamera.nearClipPlane = -10f;
                hudCamera.farClipPlane = 10f;
            }
            s.Child(ui2d, "DropMenu", "DropMenu");
            s.Child(ui2d, "System");
            var leftIcons = s.Child(ui2d, "LeftIconPanel");
            s.Add(leftIcons, "UIGrid");
            s.Fill(s.Add(leftIcons, "LeftIconManager"), 2);
            // The HUD: main menu, status bar and the panel controller.
            foreach (var hud in new[] { "MainMenuController", "LSStatusBarController", "LSPanelController" })
            {
                var go = s.Child(ui2d, hud);
                if (hud == "LSStatusBarController") StatusBarParts(s, go);
                if (hud == "MainMenuController") s.Fill(s.Add(go, "LSMainMenuBadgesContainer"), 1);
                if (hud == "LSPanelController") Town.SidePanels(s, go);
                var script = s.Add(go, hud);
                s.Fill(script, 2);
                var buttons = Windows.Handlers(script.GetType()).Select(handler => Windows.Button(s, go, handler)).ToArray();
                // The menu's buttons (all but the roll that opens and closes it) fade in, and take taps once it is open.
                var menu = buttons.Where(b => b.name != "MenuRoll_Tap").ToArray();
                if (hud == "MainMenuController") SceneBuilder.Set(script, "menuButtons", menu);
                if (hud == "MainMenuController") SceneBuilder.Set(script, "menuColliders", menu.Select(b => b.GetComponent<BoxCollider>()).ToList());
            }
            // The resident's side panel's camera.
            WindowParts.Hud(s, ui2d);
            Games.SidePanels(s, ui2d);
            SceneBuilder.Set(manager, "uiroot2DPrefab", ui2d);
            Earning.Hud(s, ui2d);

            var icons = Prefab(s, holder, "UI Root (2D) Icons", "UIRoot");
            Orthographic(Camera(s, icons, "Camera", "2DIconCamera"));
            s.Child(icons, "IconsContainer", "IconsContainer");
            // The mission pointers at the screen's edges: a tap scrolls the town to the off-screen target on that side.
            foreach (var side in new[] { "Left", "Right" })
                Windows.Button(s, s.Add(s.Child(icons, "NotifyIcon" + side, "NotifyIcon" + side), "NotifyIconController").gameObject, "On" + side + "IconClick");
            SceneBuilder.Set(manager, "uiroot2DforIconsPrefab", icons);

            var ui3d = Prefab(s, holder, "UI Root (3D)", "UIRoot", "LSSceneController");
            ui3d.tag = "Root3d";
            Camera(s, ui3d, "Camera", "Camera3D");
            var panel = s.Child(ui3d, "Panel", "root3dPanel");
            s.Add(panel, "UIPanel");
            foreach (var name in new[] { "Floor", "DecoFloor", "Characters", "Buildings", "FlyingObject" }) s.Child(panel, name);
            Town.HoneyBee(s, panel, tiles.GetComponent<LSTileGenerator>());
            // The floor's masks (the sections a building may move to) are drawn by its own panel.
            s.Add(panel.transform.Find("Floor").gameObject, "UIPanel");
            foreach (var tagged in new[] { "SceneLimitLeft", "SceneLimitRight", "FireworkParent", "ObakeParent" }) s.Child(panel, tagged, tagged);
            var sunLight = s.Add(s.Child(panel, "SunLight", "SweetsSunLight"), "SunLightController");
            // The Sweets area's sun light shows one pattern, a blank sprite (its art is missing).
            var pattern = s.Add(s.Child(sunLight.gameObject, "SunLightPattern"), "SunLightPattern");
            var sunSprite = s.Add(pattern.gameObject, "SsSprite");
            SceneBuilder.Set(pattern, "LastAnimation", sunSprite);
            foreach (var list in new[] { new object[] { pattern, "patternList", sunSprite }, new object[] { sunLight, "sunLightPatterns", pattern } })
            {
                var field = list[0].GetType().GetField((string)list[1]);
                var items = (System.Collections.IList)Activator.CreateInstance(field.FieldType);
                items.Add(list[2]);
                field.SetValue(list[0], items);
            }
            s.Add(s.Child(s.Child(panel, "BackGround"), "Wallpaper"), "LSTexturePrefetcher");
            var scroll = s.Child(panel, "ScrollObject");
            foreach (var side in new[] { "LEFT", "RIGHT" })
            {
                // Each end of the street is a scroll: its button (ClickScroll) offers to expand the land on that side.
                var end = s.Child(scroll, side == "LEFT" ? "LeftScrollObject" : "RightScrollObject", side == "LEFT" ? "LeftScrollObject" : "RightScrollObject");
                SceneBuilder.Set(s.Add(end, "LSSectionExtensionButton"), "direction", Enum.Parse(SceneBuilder.FindType("SectionListDirection"), side));
                Windows.Button(s, end, "ClickScroll");
            }
            SceneBuilder.Set(manager, "uiroot3DPrefab", ui3d);

            var fg3d = Prefab(s, holder, "UI Root (Foreground 3D)", "UIRoot");
            s.Add(Camera(s, fg3d, "Camera", null), "Foreground3DCameraController");
            var fgPanel = s.Child(fg3d, "Panel");
            s.Add(fgPanel, "UIPanel");
            s.Child(fgPanel, "ForegroundCharacters");
            s.Child(fgPanel, "ForegroundFlyingObject");
            Earning.Foreground(s, fg3d);
            SceneBuilder.Set(manager, "uirootForeground3DPrefab", fg3d);

            var miniGame = Prefab(s, holder, "UI Root (MiniGame Field)", "UIRoot");
            Camera(s, miniGame, "Camera", null, "MiniGame");
            // The sweets catch's field (tagged for its shooter), where the sweets fly before the mini game's camera, and its
            // ground under the screen's bottom edge (720 pixels high), the trigger a sweet that falls lands on.
            var sweetsField = s.Child(miniGame, "SweetsCatchField", "SweetsCatchField", "MiniGame");
            var ground = (BoxCollider)s.Add(s.Child(sweetsField, "Ground", "SweetsCatchGround", "MiniGame"), "BoxCollider");
            ground.isTrigger = true;
            ground.center = new Vector3(0f, -860f, 0f);
            ground.size = new Vector3(4000f, 1000f, 100f);
            SceneBuilder.Set(manager, "uiRootMiniGameFieldPrefab", miniGame);
        }

        // Prefabs the code loads from Resources.
        static void RegisterResourcePrefabs(SceneBuilder s)
        {
            var holder = s.Root("ResourcePrefabs");
            Resources.Register("Sound/SoundManager", Prefab(s, holder, "SoundManager", "SoundManager"));
            Resources.Register("Prefab/LoadingAnimation/LoadingAnimationManager", Prefab(s, holder, "LoadingAnimationManager", "LoadingAnimationManager"));
            Resources.Register("Prefab/OpeningConstructor/OpeningRoot", OpeningRoot(s, holder));
            foreach (var loading in new[] { "LoadingAnimationModalLewis", "LoadingAnimationModelessSmallLewis", "LoadingAnimationModalWait", "LoadingAnimationSave" })
            {
                // Deep enough for its tips message's label.
                var animation = Prefab(s, holder, loading, "UIPanel");
                var overlay = s.Add(animation, "LoadingAnimation");
                s.Fill(overlay, 3);
                // A modal overlay's mask covers the screen and takes the touches meant for what is under it.
                if (loading.Contains("Modal")) s.Add(((LoadingAnimation)overlay).components.mask.gameObject, "BoxCollider");
                Resources.Register("Prefab/LoadingAnimation/" + loading, animation);
            }
            // The confirm/error dialogs the start and the game show (window prefabs under UI/<layer>/<class>).
            Resources.Register("UI/Dialog/LSConfirmDialog", Dialog(s, holder, "LSConfirmDialog"));
            Resources.Register("UI/Overlap/LSConfirmDialogOverlap", Dialog(s, holder, "LSConfirmDialogOverlap"));
            Earning.Register(s, holder);
            // The panel a returning player sees first (news, login bonus), and the items that pop up on the street.
            Resources.Register("UI/Panel/LSStartingPanel", StartingPanel(s, holder));
            var canPop = Prefab(s, holder, "CanPopItem", "CanPopItemController");
            // Its sprite prefabs, one for each way an item is drawn.
            foreach (var sprite in new[] { "NGUISpriteWithDefaultMotion:NGUISpriteCanPopItemSprite", "SsAnimation:SsAnimationCanPopItemSprite" })
            {
                var parts = sprite.Split(':');
                var drawn = Prefab(s, holder, parts[1], parts[1]).GetComponent(parts[1]);
                // Its spawn tween fades it in.
                SceneBuilder.Set(drawn, "spawnTween", s.Add(drawn.gameObject, "TweenAlpha"));
                // An NGUI sprite's collecting tween (its own, a blank scale) plays as it is gathered.
                if (parts[1] == "NGUISpriteCanPopItemSprite") SceneBuilder.Set(drawn, "collectingTween", s.Add(drawn.gameObject, "TweenScale"));
                SceneBuilder.Set(canPop.GetComponent("CanPopItemController"), "prefabSpriteFor" + parts[0], drawn);
            }
            Resources.Register("Prefab/Items/CanPopItem", canPop);
            // A mission's icon in the left panel: a tap on it (OnTap) opens the mission's dialog.
            var leftIcon = Prefab(s, holder, "LeftIcon", "LeftIcon", "BoxCollider", "UISprite", "UIButtonMessage");
            SceneBuilder.Set(leftIcon.GetComponent("UIButtonMessage"), "functionName", "OnTap");
            Resources.Register("Prefab/LeftPanel/LeftIcon", leftIcon);
            // A waiting mission's arrow over the door to its navigator's area: a tap on it (OnIconClicked) is the door's.
            var gateArrow = Prefab(s, holder, "GateArrow", "UIPanel", "GateArrowController");
            var arrow = gateArrow.transform.Find("centerArrow").gameObject;
            foreach (var part in new[] { "BoxCollider", "UISprite" }) s.Add(arrow, part);
            var arrowMessage = s.Add(arrow, "UIButtonMessage");
            SceneBuilder.Set(arrowMessage, "target", gateArrow);
            SceneBuilder.Set(arrowMessage, "functionName", "OnIconClicked");
            Resources.Register("UI/MissionNotifyIcon/GateArrow", gateArrow);
            // Its friends' ranking list.
            Resources.Register("UI/ListView/LSRankingListView", Prefab(s, holder, "LSRankingListView", "UIPanel", "LSRankingListView"));
            Resources.Register("UI/ListViewItem/LSRankingListViewItem", RankingListViewItem(s, holder));
            var invite = Prefab(s, holder, "LSRankingListViewItem_Last", "LSRankingListViewItem_Last");
            invite.GetComponentInChildren<UITexture>(true).material = new Material((Shader)null);
            Resources.Register("UI/ListViewItem/LSRankingListViewItem_Last", invite);
            // The rows and argument buttons of the residents', pets' and Harapeko's windows.
            WindowParts.Register(s, holder);
            // The town: each area's composition, the buildings and the things in the streets.
            Town.Register(s, holder);
            // The games' own parts.
            Games.Register(s, holder);
            // Every other window, list view and list item, by rule (and the buttons of those above).
            Windows.Register(s, holder);
            Games.GachaTab(s, holder);
            Town.ShopListItem(s);
            Town.MapButtons(s);
            Town.IconLabels(s, holder);
            Town.LevelChangeButtons(s);
            Town.ModePanels();
            Town.AreaPanels(s, holder);
            // The details button a message can carry (a dialog's custom button).
            Resources.Register("Prefab/Button/DetailButton", Prefab(s, holder, "DetailButton", "BoxCollider", "UISprite"));
            // The friends' invite dialog's banners, one for each step of the invitation event its slide show shows: their
            // bundle's atlas sheet (blank), with the banner the master data names.
            WindowParts.BundleAtlas(s, holder, "invitation_banner", "InvitationBannerAtlas", "invitation_banner_1");
            // The items panel: it stays open under the dialog of friends to give an item to (forceClose off), and takes over
            // the close overlay it sits in (LSCloseOverlap, on its own object here: its button mask, its close button's collider).
            var itemsPanel = (GameObject)Resources.Load("UI/Panel/LSPanelItems");
            SceneBuilder.Set(itemsPanel.GetComponent("LSPanelItems"), "forceClose", false);
            var closeOverlay = itemsPanel.GetComponent<LSCloseOverlap>() ?? itemsPanel.AddComponent<LSCloseOverlap>();
            s.Fill(closeOverlay, 1);
            if (closeOverlay.closeButton.GetComponent<Collider>() == null) s.Add(closeOverlay.closeButton, "BoxCollider");
            // A row of the friends to give an item to: its execute button is the one that sends ExecuteButton_Tap.
            var miniRow = (GameObject)Resources.Load("UI/ListViewItem/LSFriendListMiniListViewItem");
            SceneBuilder.Set(miniRow.GetComponent("LSFriendListMiniListViewItem"), "executeButton", miniRow.transform.Find("ExecuteButton_Tap").gameObject);
            // The friend lists that show the visitor town's row (useNpcUser): the ranking and the friends' towns to visit.
            foreach (var item in new[] { "LSRankingListViewItem", "LSGoFriendTownListViewItem" })
                SceneBuilder.Set(((GameObject)Resources.Load("UI/ListViewItem/" + item)).GetComponent(item), "useNpcUser", true);
            ProgressBarSprites(holder);
            MetaScreens.Register(s);
        }

        // The new player's opening: the story's sequence and dialog (their sprites and animations are blank), and the
        // skip overlay whose button sends OnSkip to it.
        static GameObject OpeningRoot(SceneBuilder s, GameObject holder)
        {
            var root = s.Child(holder, "OpeningRoot");
            var sequence = Prefab(s, root, "OpeningSequence", "LSOpeningSequence");
            var seq = sequence.GetComponent("LSOpeningSequence");
            s.Child(sequence, "alice_sit_ssa");
            SceneBuilder.Set(seq, "lewis", s.Child(sequence, "lewis"));
            SceneBuilder.Set(seq, "leftScrollObject", s.Child(sequence, "LeftScrollObject"));
            SceneBuilder.Set(seq, "rightScrollObject", s.Child(sequence, "RightScrollObject"));
            SceneBuilder.Set(seq, "scrollTweenScale", Prefab(s, sequence, "Curtain", "TweenScale"));

            var dialog = Prefab(s, root, "OpeningDialog", "LSOpeningDialogController", "Animation");
            var controller = dialog.GetComponent("LSOpeningDialogController");
            SceneBuilder.Set(controller, "lewisSsSprite", Prefab(s, dialog, "lewis_ssa", "SsSprite"));
            SceneBuilder.Set(controller, "aliceSsSprite", Prefab(s, dialog, "alice_ssa", "SsSprite"));
            SceneBuilder.Set(controller, "dialogBackground", Prefab(s, dialog, "DialogBackground", "BoxCollider"));
            var text = Prefab(s, dialog, "Text", "LSOpeningAutoType");
            SceneBuilder.Set(text.GetComponent("LSOpeningAutoType"), "background", s.Child(text, "Background"));
            SceneBuilder.Set(controller, "typer", text);
            SceneBuilder.Set(controller, "Arrow", s.Child(dialog, "Arrow"));
            foreach (var name in new[] { "alice_sit", "alice_wait", "doll_wait", "doll_walk", "lewis_stick" })
                SceneBuilder.Set(controller, name, Prefab(s, dialog, name, "Animation", "SsSprite"));

            var skip = Prefab(s, root, "SkipOverlap", "UIPanel", "LSSkipOverlap");
            var button = Prefab(s, skip, "SkipButton", "BoxCollider", "UISprite", "UIButtonMessage");
            SceneBuilder.Set(button.GetComponent("UIButtonMessage"), "target", skip);
            SceneBuilder.Set(button.GetComponent("UIButtonMessage"), "functionName", "OnSkip");
            return root;
        }

        // The starting panel: its message and news counts sit on badges that are shown and hidden.
        static GameObject StartingPanel(SceneBuilder s, GameObject holder)
        {
            var panel = s.Child(holder, "LSStartingPanel");
            s.Add(panel, "UIPanel");
            var script = panel.GetComponent("LSStartingPanel") ?? s.Add(panel, "LSStartingPanel");
            foreach (var count in new[] { "messageCountText", "newsBadgeCountText" })
                SceneBuilder.Set(script, count, s.Add(s.Child(s.Child(panel, count + "Badge"), count), "LSUILabel"));
            s.Fill(script, 2);
            return panel;
        }

        // A friend's row in the ranking: its eight stars and the mask texture's material, tinted per row.
        static GameObject RankingListViewItem(SceneBuilder s, GameObject holder)
        {
            var item = Prefab(s, holder, "LSRankingListViewItem", "LSRankingListViewItem");
            var script = item.GetComponent("LSRankingListViewItem");
            var stars = new System.Collections.Generic.List<GameObject>();
            for (int i = 1; i <= 8; i++) stars.Add(s.Child(item, "Star" + i));
            SceneBuilder.Set(script, "starObjectList", stars);
            item.GetComponentInChildren<UITexture>(true).material = new Material((Shader)null);
            return item;
        }

        // A progress bar's gauge is drawn by a sprite on its foreground.
        static void ProgressBarSprites(GameObject root)
        {
            var type = SceneBuilder.FindType("ProgressBar");
            var foreground = type.GetField("foreground");
            foreach (var bar in root.GetComponentsInChildren(type, true))
            {
                var gauge = foreground.GetValue(bar) as Transform;
                if (gauge != null && gauge.GetComponent("UISprite") == null) gauge.gameObject.AddComponent(SceneBuilder.FindType("UISprite"));
            }
        }

        // The status bar's gauges and labels, at the paths its Awake finds them.
        static void StatusBarParts(SceneBuilder s, GameObject bar)
        {
            var coin = s.Child(bar, "root_coin");
            // The coin label shows a number from the first (the bar compares the coins with it).
            SceneBuilder.Set(s.Add(s.Child(coin, "CoinLabel"), "LSUILabel"), "mText", "0");
            s.Add(s.Child(coin, "Sprite (flash)"), "UISprite");
            s.Add(s.Child(s.Child(bar, "root_marble"), "MarbleLabel"), "LSUILabel");
            s.Add(s.Child(s.Child(bar, "root_heart"), "HeartLabel"), "LSUILabel");
            var onpu = s.Child(bar, "root_onpu");
            s.Add(s.Child(onpu, "NowValue"), "LSUILabel");
            s.Add(s.Child(onpu, "Sprite (statusbar_onpu_gauge_orange)"), "UISprite");
            s.Add(s.Child(onpu, "Sprite (flash)"), "UISprite");
            s.Add(s.Child(onpu, "CarnivalGroupObject"), "TweenPosition");
            var star = s.Child(bar, "root_star");
            s.Add(s.Child(star, "NowValue"), "LSUILabel");
            s.Add(s.Child(star, "Label - Reaching To Max Level"), "LSUILabel");
            s.Child(star, "Sprite (statusbar_star_gauge_orange)");
            s.Add(s.Child(star, "Sprite (flash)"), "UISprite");
        }

        // A confirm dialog: its title and message labels and the grid its buttons go in.
        static GameObject Dialog(SceneBuilder s, GameObject holder, string window)
        {
            var dialog = s.Child(holder, window);
            s.Add(dialog, "UIPanel");
            foreach (var part in new[] { "Title", "IconLabel" })
            {
                // A label of text and icons, built from its template children.
                var label = s.Child(dialog, part);
                var text = s.Add(s.Child(label, "Text_Base"), "LSUILabel");
                // Its font: a font asset of the game's kind (type and size), blank.
                SceneBuilder.Set(text, "mLsFont", s.Add(s.Child(s.Assets, window + part + "Font"), "LSUIFont"));
                s.Add(s.Child(label, "Line_Base"), "UITable");
                s.Add(s.Child(label, "Icon_Base"), "UISprite");
                s.Fill(s.Add(label, "LSIconLabelController"), 2);
            }
            s.Add(s.Child(dialog, "Buttons"), "SE9UIGrid");
            s.Fill(s.Add(dialog, window), 2);
            return dialog;
        }

        static GameObject Prefab(SceneBuilder s, GameObject holder, string name, params string[] scripts)
        {
            var go = s.Child(holder, name);
            foreach (var script in scripts) s.Fill(s.Add(go, script), 2);
            return go;
        }

        // NGUI's 2D camera, as the HUD's: orthographic, seeing from ten units before the root to ten behind.
        static void Orthographic(GameObject go)
        {
            var camera = go.GetComponent<Camera>();
            camera.orthographic = true;
            camera.nearClipPlane = -10f;
            camera.farClipPlane = 10f;
        }

        static GameObject Camera(SceneBuilder s, GameObject parent, string name, string tag, string layer = null)
        {
            var go = s.Child(parent, name, tag, layer);
            s.Add(go, "Camera");
            s.Add(go, "UICamera");
            if (layer != null) go.GetComponent<Camera>().cullingMask = 1 << go.layer;
            return go;
        }

        // The reset scene: LSResetGameState waits for pending work, then its LevelLoader reloads the main scene.
        static void BuildResetScene()
        {
            var s = new SceneBuilder();
            var root = s.Root("LoadingToReset");
            var loader = s.Add(root, "LevelLoader");
            SceneBuilder.Set(loader, "levelIndex", MainLevelIndex);
            var state = s.Add(root, "LSResetGameState");
            SceneBuilder.Set(state, "levelLoader", loader);
            s.Activate(root);
        }
    }
}
