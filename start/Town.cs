using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace TallaZa.Start
{
    /// <summary>
    /// The town's assets, as blank placeholders registered where the code loads them from Resources: each area's
    /// composition (its area and the buildings that stand in it from the first), the building prefabs (one for each
    /// BuildingManager.PrefabType, with the controller, icon controller and sprite classes named after that type) and
    /// the prefabs of the things that walk, drive and fly in the town (with the script the code takes from each).
    /// Whatever a finger taps carries a collider.
    /// </summary>
    public static class Town
    {
        // Each area's composition and the buildings the code names for that area: the Loft's workshop, and in each other
        // area its workshop and its door back to the Loft. The warehouse has none.
        static readonly object[][] Areas =
        {
            new object[] { "LoftSceneComposition", "Loft", "LoftWorkShop:0" },
            new object[] { "ForestSceneComposition", "Forest", "LoftDoorInForest:-5", "ForestWorkShop:0" },
            new object[] { "CraftSceneComposition", "Craft", "LoftDoorInCraft:-5", "CraftWorkShop:0" },
            new object[] { "SweetsSceneComposition", "Sweets", "LoftDoorInSweets:-5", "SweetsWorkShop:0" },
            new object[] { "WarehouseComposition", "Warehouse" },
        };

        // The things of the town the code loads by path, and the components the code takes from each (a collider where a
        // finger taps it).
        static readonly string[][] Things =
        {
            new[] { "Prefab/Passerby/Passerby", "BoxCollider", "PasserbyController" },
            new[] { "Prefab/Harapeko/HarapekoKun", "BoxCollider", "Harapeko" },
            new[] { "Prefab/Ambulance/HarapekoAmbulance", "HarapekoAmbulance" },
            new[] { "Prefab/Vehicle/Bus", "BoxCollider" },
            new[] { "Prefab/Vehicle/Taxi", "BoxCollider" },
            new[] { "Prefab/FlyingObjects/Honey", "BoxCollider", "Rigidbody" },
            new[] { "Prefab/Pet/Pet", "BoxCollider", "Pet", "PetIconController", "LSPanelEvent" },
            new[] { "Prefab/Obake/Obake", "BoxCollider", "ObakeController" },
            new[] { "Prefab/Firework/Firework", "FireworkController" },
            new[] { "Prefab/Replenish/CoinAnimation" },
            new[] { "Prefab/FlyingStatusEntity/FlyingStatusObject" },
            new[] { "Prefab/Combo/ComboBackgroundPrefabUISprite", "UISprite" },
            new[] { "Prefab/Combo/ComboBackgroundPrefabSsSprite", "SsSprite" },
            new[] { "Prefab/Interior/FloatingClover", "BoxCollider" },
            new[] { "Prefab/Carnival/Carnival", "Carnival" },
            new[] { "Prefab/River/RiverPanelWithGame", "UIPanel", "BoxCollider" },
            new[] { "Prefab/MainStreet/Floor/DecoFloorObject", "BoxCollider", "FloorController" },
            new[] { "Prefab/MainStreet/Wallpaper/WallpaperObject", "BoxCollider", "WallpaperController" },
            new[] { "Prefab/MainStreet/Pin/Pin", "BoxCollider", "LSPanelEvent", "PinController" },
            new[] { "Prefab/Buildings/Sprite/NormalBuildingSprite", "MeshRenderer", "BuildingSprite" },
            new[] { "Prefab/Buildings/Sprite/BuildingRideSprite", "MeshRenderer", "BuildingRideSprite" },
        };

        public static void Register(SceneBuilder s, GameObject holder)
        {
            foreach (var area in Areas)
            {
                var composition = s.Asset("SceneCompositionData");
                SceneBuilder.Set(composition, "sceneType", area[1]);
                // Its background (sky and scenery), drawn behind the streets: blank.
                SceneBuilder.Set(composition, "backgroundObjectPath", "Prefab/Background/" + area[1]);
                Resources.Register("Prefab/Background/" + area[1], s.Child(holder, area[1] + "Background"));
                var presetType = SceneBuilder.FindType("SceneCompositionData+PresetBuilding");
                var presets = Array.CreateInstance(presetType, area.Length - 2);
                for (int i = 2; i < area.Length; i++)
                {
                    var parts = ((string)area[i]).Split(':');
                    var preset = Activator.CreateInstance(presetType);
                    SceneBuilder.Set(preset, "id", parts[0]);
                    SceneBuilder.Set(preset, "land_x1", int.Parse(parts[1]));
                    presets.SetValue(preset, i - 2);
                }
                SceneBuilder.Set(composition, "presetBuildings", presets);
                Resources.Register("AssetFile/" + area[0], composition);
            }

            foreach (var prefabType in Enum.GetNames(SceneBuilder.FindType("BuildingManager+PrefabType")))
                Resources.Register("Prefab/Buildings/" + prefabType, Building(s, holder, prefabType));

            foreach (var thing in Things)
            {
                var go = s.Child(holder, thing[0].Substring(thing[0].LastIndexOf('/') + 1));
                foreach (var script in thing.Skip(1)) s.Fill(s.Add(go, script), 2);
                Icons(s, go);
                Resources.Register(thing[0], go);
            }

            // The Harapeko takes a tap on its sprite (where it listens for clicks), whose mesh (blank, of a tappable size) its
            // collider takes the size of; its icon, shown over a friend's town, follows it on the screen and takes a tap too.
            dynamic harapeko = ((GameObject)Resources.Load("Prefab/Harapeko/HarapekoKun")).GetComponent("Harapeko");
            s.Add(((Component)harapeko.sprite).gameObject, "BoxCollider");
            s.Add(((Component)harapeko.sprite).gameObject, "MeshFilter").GetComponent<MeshFilter>().sharedMesh = new Mesh { bounds = new Bounds(Vector3.zero, new Vector3(100, 100, 0)) };
            foreach (var part in new[] { "LSPositionFollowerOnViewport", "BoxCollider", "UISprite" }) s.Add((GameObject)harapeko.iconPrefab, part);

            // The honey the bee drops falls as a trigger (deep enough to meet the lanes and the ground), its drop shown
            // (mitsu_sprite); on the ground it plays its landing (mitsu_ssa_off, once), whose collider a finger then taps
            // (HoneyTapController), then its tap animation (once, below an object it shows) and the item floating up (FloatItem).
            var honey = (GameObject)Resources.Load("Prefab/FlyingObjects/Honey");
            var falling = honey.GetComponent<BoxCollider>();
            falling.isTrigger = true;
            falling.size = new Vector3(40, 40, 500);
            s.Child(honey, "mitsu_sprite");
            var landing = s.Child(honey, "mitsu_ssa_off");
            ((SsSprite)s.Add(landing, "SsSprite")).PlayCount = 1;
            var tapped = (BoxCollider)s.Add(landing, "BoxCollider");
            tapped.enabled = false;
            s.Add(s.Child(honey, "FloatItem"), "FloatItemMotion");
            var dropped = s.Add(honey, "Honey");
            SceneBuilder.Set(s.Add(landing, "HoneyTapController"), "honey", dropped);
            SceneBuilder.Set(dropped, "honeyTapCollider", tapped);
            var tapAnimation = (SsSprite)s.Add(s.Child(s.Child(honey, "mitsu_tap"), "mitsu_tap_ssa"), "SsSprite");
            tapAnimation.PlayCount = 1;
            tapAnimation.transform.parent.gameObject.SetActive(false);
            SceneBuilder.Set(dropped, "mitsuTapAnimation", tapAnimation);

            // A tap on a pet opens the pet's side panel (its panel event, as the pet's prefab carries it).
            var petTapped = ((GameObject)Resources.Load("Prefab/Pet/Pet")).GetComponent("LSPanelEvent");
            SceneBuilder.Set(petTapped, "panelType", "LSPanelPet");
            SceneBuilder.Set(petTapped, "useWithinNGUI", true);
            // Its lost icon, shown over the friend's town it is lost in, takes a tap (LostIconTap brings it home).
            Windows.Button(s, petTapped.gameObject, "LostIconTap", ((Component)((dynamic)petTapped.GetComponent("PetIconController")).petLostIcon).gameObject);
        }

        /// <summary>
        /// The residents' prefab the character manager copies for each resident: the scripts the code takes from a
        /// resident (its move, with the sprite, core and shopper it requires, its move events and icons) and a collider.
        /// </summary>
        public static void Residents(SceneBuilder s, Component characterManager)
        {
            // Its collider, the size of its body above its feet, is the character's a falling honey meets.
            var resident = s.Child(s.Assets, "Resident", "character");
            var body = (BoxCollider)s.Add(resident, "BoxCollider");
            body.center = new Vector3(0, 75, 0);
            body.size = new Vector3(100, 150, 1);
            foreach (var script in new[] { "ResidentMove", "ResidentMoveEvent", "ResidentIconController" }) s.Add(resident, script);
            foreach (var c in resident.GetComponents<MonoBehaviour>()) s.Fill(c, 2);
            Icons(s, resident);
            SceneBuilder.Set(characterManager, "residentPrefab", resident);
        }

        /// <summary>
        /// The honey bee among the town's flying things (it crosses the Loft and the Forest once mission Y7 is done): its
        /// sprite, its collider a finger taps (OnClick), its animations (blank) at paths of their own and, beside it, the
        /// item that floats up from it in the Forest. The street's ground: each floor tile (tagged Floor by its generator),
        /// as wide as two sections with its floor below the street's line (FloorUtil's), where falling honey lands; far
        /// below it, the stopper that switches off whatever falls past (CharacterStopper).
        /// </summary>
        public static void HoneyBee(SceneBuilder s, GameObject panel, LSTileGenerator tiles)
        {
            var flying = panel.transform.Find("FlyingObject").gameObject;
            var bee = s.Child(flying, "HoneyBee");
            s.Add(bee, "BoxCollider");
            var script = s.Add(bee, "HoneyBee");
            SceneBuilder.Set(script, "sprite", s.Add(bee, "SsSprite"));
            SceneBuilder.Set(script, "loftBeeAnimationPath", "Animation/HoneyBee/Loft");
            SceneBuilder.Set(script, "forestBeeAnimationPath", "Animation/HoneyBee/Forest");
            SceneBuilder.Set(script, "floatItemMotion", s.Add(s.Child(flying, "FloatItem"), "FloatItemMotion"));
            var ground = (BoxCollider)s.Add(tiles.tilePrefab, "BoxCollider");
            ground.center = new Vector3(0, -90, 0);
            ground.size = new Vector3(LSTileGenerator.TILE_WIDTH, 250, 1);
            var stopper = (BoxCollider)s.Add(s.Child(panel, "CharacterStopper"), "BoxCollider");
            s.Add(stopper.gameObject, "CharacterStopper");
            stopper.isTrigger = true;
            stopper.center = new Vector3(0, -2000, 0);
            stopper.size = new Vector3(100000, 1000, 1000);
        }

        /// <summary>
        /// The side panels a tap on a building opens, each registering itself with the HUD's panel controller when it
        /// starts: a placeholder of each LSPanel class below the controller, drawn by its panel, by the screens' rule.
        /// </summary>
        public static void SidePanels(SceneBuilder s, GameObject panelController)
        {
            var basePanel = SceneBuilder.FindType("LSPanel");
            foreach (var type in basePanel.Assembly.GetTypes().Where(t => t.IsSubclassOf(basePanel) && !t.IsAbstract).OrderBy(t => t.Name))
            {
                var panel = Windows.Placeholder(s, panelController, "SidePanels/" + type.Name, type);
                s.Add(panel, "UIPanel");
                // Its buttons are the panel's, not a building's: a tap on one opens no building panel.
                foreach (var tapped in panel.GetComponentsInChildren(SceneBuilder.FindType("LSPanelEvent"), true)) UnityEngine.Object.DestroyImmediate(tapped);
                // Its buttons (fields named *Button), which its code wires or shows and hides, take taps; the upgrade and level
                // change buttons send its handlers (UpgradeClick, LevelChangeClick).
                var script = panel.GetComponent(type);
                Buttons(s, script);
                // The house's panel shows its residents in rows (pairs), one for each of its handlers OnResident1Clicked to
                // OnResident3Clicked: the row is that button, hidden with it, showing the resident's level and face.
                if (type.Name == "LSPanelHouse")
                {
                    var pairs = Array.CreateInstance(SceneBuilder.FindType("SerializedResidentPairInfo"), 3);
                    for (int i = 0; i < pairs.Length; i++)
                    {
                        var row = Windows.Button(s, panel, "OnResident" + (i + 1) + "Clicked");
                        var pair = SceneBuilder.New("SerializedResidentPairInfo");
                        SceneBuilder.Set(pair, "gameObject", row);
                        SceneBuilder.Set(pair, "label", s.Add(s.Child(row, "Level"), "LSUILabel"));
                        SceneBuilder.Set(pair, "head", s.Add(s.Child(row, "Head"), "CharacterSprite"));
                        pairs.SetValue(pair, i);
                    }
                    SceneBuilder.Set(script, "pairs", pairs);
                    Windows.Complete(s, panel);
                }
                // The Pet House's panel tells of the pet that is out in goOutInfoObject (its name and picture): the friend's name
                // and the return time in goOutInfoArea, or, for a lost pet, the seek button (OnPetSeekButtonOnClicked) in lostInfoArea.
                if (type.Name == "LSPanelPetHouse")
                {
                    dynamic house = script;
                    Transform info = house.goOutInfoObject.transform, area = house.goOutInfoArea.transform, lost = house.lostInfoArea.transform;
                    foreach (Component part in new Component[] { house.goOutPetNameLabel, house.petSprite, area, lost }) part.transform.parent = info;
                    foreach (Component part in new Component[] { house.goOutUserNameLabel, house.goOutTimeLabel }) part.transform.parent = area;
                    panel.transform.Find("OnPetSeekButtonOnClicked").parent = lost;
                }
                foreach (var button in new[] { "upgradeButton:UpgradeClick", "upgradeButtonObject:UpgradeClick", "levelChangeButton:LevelChangeClick" })
                {
                    var field = type.GetField(button.Split(':')[0], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    var target = field == null ? null : field.GetValue(script) as GameObject;
                    if (target == null) continue;
                    s.Add(target, "BoxCollider");
                    var message = s.Add(target, "UIButtonMessage");
                    SceneBuilder.Set(message, "target", panel);
                    SceneBuilder.Set(message, "functionName", button.Split(':')[1]);
                }
                // The parts a panel finds by a numbered name, as many as its loop counts: level stars and bonus bars.
                var box = panel.transform.Find("LVBox") != null ? panel.transform.Find("LVBox").gameObject : s.Child(panel, "LVBox");
                foreach (var numbered in new[] { "Star{0}:3", "Bar_Left_{0}:4", "Bar_Right_{0}:4" })
                    for (int i = 1; i <= int.Parse(numbered.Split(':')[1]); i++)
                        s.Add(s.Child(box, string.Format(numbered.Split(':')[0], i)), "UISprite");
            }
        }

        /// <summary>
        /// The shop list's item: its navigation button (buy) sits two levels below the item, as the shop's click handler
        /// finds the item from it (sender.transform.parent.parent).
        /// </summary>
        public static void ShopListItem(SceneBuilder s)
        {
            var item = Resources.Load("UI/ListViewItem/LSShopScrollListViewItem") as GameObject;
            var navigation = item == null ? null : item.transform.Find("navigationObj");
            if (navigation == null) return;
            navigation.parent = s.Child(item, "Navigation").transform;
        }

        /// <summary>
        /// The prefabs the building manager copies (its fields named *Prefab): each carries the game's script named after
        /// it (presentBox: PresentBoxController, progressBar: ProgressBar) and what that script reads, by the screens' rule.
        /// </summary>
        public static void BuildingManagerPrefabs(SceneBuilder s, Component manager)
        {
            foreach (var f in Fields(manager.GetType()).Where(f => f.FieldType == typeof(GameObject) && f.Name.EndsWith("Prefab")))
            {
                var prefab = f.GetValue(manager) as GameObject;
                if (prefab == null) continue;
                // The land a building may stand on is shown by a sprite below its background (found by that name).
                if (f.Name.StartsWith("validSection") && f.Name.EndsWith("BackgroundPrefab"))
                {
                    var atlas = s.Add(s.Child(s.Assets, f.Name + "Atlas"), "UIAtlas");
                    SceneBuilder.Set(atlas, "spriteMaterial", new Material((Shader)null));
                    SceneBuilder.Set(s.Add(s.Child(prefab, "background"), "UISprite"), "mAtlas", atlas);
                }
                // The premium gacha's building is set up with an effect, a sprite animation below it.
                if (f.Name == "premiumGachaBuildEffectPrefab") s.Add(s.Child(prefab, "effect"), "SsSprite");
                var name = char.ToUpperInvariant(f.Name[0]) + f.Name.Substring(1, f.Name.Length - "Prefab".Length - 1);
                var script = SceneBuilder.FindType(name + "Controller") != null ? name + "Controller" : SceneBuilder.FindType(name) != null ? name : null;
                if (script == null) continue;
                s.Add(prefab, "UIPanel");
                s.Fill(s.Add(prefab, script), 2);
                Windows.Complete(s, prefab);
            }
        }

        /// <summary>
        /// The map's areas: each area's animation on the map is its button (LSMapButton), leading to that area once its
        /// door stands (the map switches its collider on).
        /// </summary>
        public static void MapButtons(SceneBuilder s)
        {
            var map = Resources.Load("UI/Panel/LSPanelMapContent") as GameObject;
            var content = map == null ? null : map.GetComponent("LSPanelMapContent");
            if (content == null) return;
            foreach (var area in new[] { "mainStreet:Loft", "forest:Forest", "craft:Craft", "sweets:Sweets", "warehouse:Warehouse" })
            {
                var sprite = (Component)content.GetType().GetField(area.Split(':')[0] + "Animation").GetValue(content);
                ((Collider)s.Add(sprite.gameObject, "BoxCollider")).enabled = false;
                var button = s.Add(sprite.gameObject, "LSMapButton");
                SceneBuilder.Set(button, "id", area.Split(':')[1]);
                SceneBuilder.Set(button, "downloadAssetBundle", true);
            }
        }

        /// <summary>
        /// The panels the town puts on the HUD in an area of its own (UI/Etc/&lt;class&gt;): the warehouse's, whose back button
        /// (its field backButton) sends OnBackClick, and a friend's town's.
        /// </summary>
        public static void AreaPanels(SceneBuilder s, GameObject holder)
        {
            foreach (var name in new[] { "LSWarehousePanel", "LSHomePanel" })
            {
                var panel = Windows.Placeholder(s, holder, "UI/Etc/" + name, SceneBuilder.FindType(name));
                Resources.Register("UI/Etc/" + name, panel);
                if (name == "LSWarehousePanel")
                    SceneBuilder.Set(panel.GetComponent(name), "backButton", Windows.Button(s, panel, "OnBackClick").GetComponent("UIButtonMessage"));
            }
        }

        /// <summary>
        /// The panels shown while a building or a deco is placed, moved, swapped, inserted or range-selected keep the
        /// town's gestures on (the player taps and drags in the town behind them); so does the Harapeko's appearance panel
        /// (the player taps the Harapeko walking in behind it).
        /// </summary>
        public static void ModePanels()
        {
            foreach (var name in new[] { "LSMovingBuildingPanel", "LSReplaceBuildingPanel", "LSInsertBuildingPanel", "LSRangeSelectionBuildingPanel",
                "LSConstructionDecoPanel", "LSMovingDecoPanel", "LSInsertDecoPanel", "LSRangeSelectionDecoPanel", "LSPanelAppearHarapeko" })
            {
                var panel = Resources.Load("UI/Panel/" + name) as GameObject;
                if (panel != null) SceneBuilder.Set(panel.GetComponent(name), "keepFingerGesturesState", true);
            }
        }

        /// <summary>The level change dialog lists its three level buttons (its handlers' buttons, level 1 to 3) to show and enable.</summary>
        public static void LevelChangeButtons(SceneBuilder s)
        {
            var dialog = Resources.Load("UI/Dialog/LSBuildingLevelChangeDialog") as GameObject;
            var script = dialog == null ? null : dialog.GetComponent("LSBuildingLevelChangeDialog");
            if (script == null) return;
            var buttons = new System.Collections.Generic.List<GameObject>();
            for (int level = 1; level <= 3; level++)
            {
                var button = Windows.Button(s, dialog, "OnLevel" + level + "ButtonClicked");
                s.Add(button, "UIImageButton");
                buttons.Add(button);
            }
            SceneBuilder.Set(script, "LevelChangeButtons", buttons);
        }

        /// <summary>The buttons a script names (its fields named *Button or *ButtonObject): each takes taps.</summary>
        static void Buttons(SceneBuilder s, Component script)
        {
            foreach (var f in Fields(script.GetType()).Where(f => f.Name.EndsWith("Button") || f.Name.EndsWith("ButtonObject")))
            {
                var part = f.GetValue(script);
                var go = part as GameObject ?? (part is Component ? ((Component)part).gameObject : null);
                if (go != null && go != script.gameObject && go.GetComponent<Collider>() == null) s.Add(go, "BoxCollider");
            }
        }

        /// <summary>
        /// Labels of text and icons (LSIconLabelController) in the screens: their text template is a label with its font,
        /// their icon template a sprite, as the controller reads them when it wakes.
        /// </summary>
        public static void IconLabels(SceneBuilder s, GameObject holder)
        {
            // The screens' buttons that their code wires itself (UIEventListener) take taps too.
            foreach (var script in holder.GetComponentsInChildren<MonoBehaviour>(true).Where(c => c.GetType().Assembly != typeof(GameObject).Assembly).ToList())
                Buttons(s, script);
            Component font = null;
            foreach (var label in holder.GetComponentsInChildren(SceneBuilder.FindType("LSIconLabelController"), true))
            {
                var icon = label.transform.Find("Icon_Base");
                var text = label.transform.Find("Text_Base");
                if (icon == null || text == null) continue;
                s.Add(icon.gameObject, "UISprite");
                // Each line is a copy of the line template, laid out by its table.
                var line = label.transform.Find("Line_Base");
                if (line != null) s.Add(line.gameObject, "UITable");
                var uiLabel = text.GetComponent("UILabel") ?? s.Add(text.gameObject, "LSUILabel");
                if (SceneBuilder.FindType("LSUILabel").IsInstanceOfType(uiLabel) && uiLabel.GetType().GetField("mLsFont", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(uiLabel) == null)
                    SceneBuilder.Set(uiLabel, "mLsFont", font ?? (font = s.Add(s.Child(s.Assets, "IconLabelFont"), "LSUIFont")));
            }
        }

        // A building of one prefab type: the game's BuildingController, BuildingIconController and BuildingSpriteBase
        // classes named after the type (else the plain controllers and the sprite the controller loads itself), the
        // panel event that opens its side panel, and the collider a tap hits.
        static GameObject Building(SceneBuilder s, GameObject holder, string prefabType)
        {
            var go = s.Child(holder, prefabType);
            s.Add(go, "UIPanel");
            s.Add(go, "BoxCollider");
            s.Add(go, "LSPanelEvent");
            var controller = s.Add(go, Named("BuildingController", prefabType) ?? "BuildingController");
            s.Add(go, Named("BuildingIconController", prefabType) ?? "BuildingIconController");
            foreach (var extra in Extras.Where(x => x[0] == prefabType)) s.Add(go, extra[1]);
            foreach (var c in go.GetComponents<MonoBehaviour>()) s.Fill(c, 2);
            if (prefabType == "WaterWheel") FillBar(s, go);
            var sprite = Named("BuildingSpriteBase", prefabType);
            if (sprite != null)
            {
                // A sprite is drawn by its mesh's renderer.
                var drawn = s.Child(go, "Sprite");
                s.Add(drawn, "MeshRenderer");
                SceneBuilder.Set(controller, "sprite", s.Add(drawn, sprite));
            }
            Icons(s, go);
            return go;
        }

        // The Water Wheel's fill bar: hidden until a bucket fills the wheel, it then fills over a second and hides, and its end
        // message shows the wheel's water icon, through the wheel's message listener (which keeps the wheel shown).
        static void FillBar(SceneBuilder s, GameObject wheel)
        {
            var bar = s.Child(wheel, "FillBar");
            s.Add(bar, "UIPanel");
            var gauge = (ProgressBar)s.Add(bar, "ProgressBar");
            s.Fill(gauge, 1);
            // Its background flashes while it fills.
            s.Add(gauge.flashBackground.gameObject, "UISprite");
            var receiver = (ProgressBarEventReceiver)s.Add(bar, "ProgressBarEventReceiver");
            receiver.end = 100;
            receiver.time = 1;
            var listener = (ProcessMessageListener)s.Add(wheel, "ProcessMessageListener");
            listener.startState = true;
            receiver.endProcessMessages = new[] { new EndProcessMessage { target = listener, message = "ShowWaterWheelIcon" } };
        }

        // The scripts the code takes from a building object besides its controllers.
        static readonly string[][] Extras =
        {
            new[] { "WorkShop", "LSWorkShopController" },
            new[] { "VehicleStation", "VehicleStation" },
            new[] { "Collect", "ItemIconController" },
        };

        // A subclass of `baseName` whose name begins with the prefab type's (the game's own naming).
        static string Named(string baseName, string prefabType)
        {
            var baseType = SceneBuilder.FindType(baseName);
            var type = baseType.Assembly.GetTypes().FirstOrDefault(t => t.IsSubclassOf(baseType) && !t.IsAbstract
                && t.Name.StartsWith(prefabType, StringComparison.OrdinalIgnoreCase));
            return type == null ? null : type.Name;
        }

        // The icons a building or a thing shows (its fields named *IconPrefab): a sprite with a collider, the finger's
        // target, carrying the icon script of that name where the game has one (stockIcon: LSStockIconController).
        static void Icons(SceneBuilder s, GameObject go)
        {
            foreach (var c in go.GetComponents<MonoBehaviour>())
                foreach (var f in Fields(c.GetType()).Where(f => f.FieldType == typeof(GameObject) && f.Name.EndsWith("IconPrefab")))
                {
                    var icon = f.GetValue(c) as GameObject;
                    if (icon == null || icon.GetComponent<Collider>() != null) continue;
                    s.Add(icon, "BoxCollider");
                    s.Add(icon, "UISprite");
                    var name = char.ToUpperInvariant(f.Name[0]) + f.Name.Substring(1, f.Name.Length - "Prefab".Length - 1);
                    // The pet's action count icon carries the pet's action icon script (its countdown).
                    if (name == "PetActionCountIcon") name = "PetActionIcon";
                    var script = SceneBuilder.FindType(name) != null ? name : SceneBuilder.FindType("LS" + name + "Controller") != null ? "LS" + name + "Controller" : null;
                    if (script != null) s.Fill(s.Add(icon, script), 2);
                }
        }

        static System.Collections.Generic.IEnumerable<FieldInfo> Fields(Type type)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }
    }
}
