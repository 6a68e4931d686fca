using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace TallaZa.Start
{
    /// <summary>
    /// What the earning jobs need of the screens and the town beyond the rules' blank placeholders (start/Windows.cs,
    /// start/Town.cs): the items bag with its own close overlay, the sell-a-lot dialog's batch buttons, a workshop's
    /// recipe row, the HUD's pop-item collection panel, the bus stop's speech-bubble atlas, the bus and the taxi, the
    /// passer-by's vehicle and body, the made item's icon over a workshop, the item auto-collector's icons, the coin of a
    /// shop's collected sales, a ghost's sprite, the drag manager of an item on the street, the fairy, the helper Jheon
    /// with his glider, a character's balloon, and the characters' built-in animations with their parts.
    /// </summary>
    public static class Earning
    {
        /// <summary>
        /// Registers the screens (before the rule's placeholders, which then add only their buttons): the items bag
        /// (LSPanelItems) carries its close overlay (LSCloseOverlap: a close button and the mask that blocks it while a
        /// dialog of the bag is open), which it takes over when it shows (once: each opening is a fresh bag, not one kept
        /// from the last), and its dialogs open over it; selling a lot greys out the batches larger than the quantity held.
        /// </summary>
        public static void Register(SceneBuilder s, GameObject holder)
        {
            var bag = s.Child(holder, "LSPanelItems");
            s.Add(bag, "UIPanel");
            var items = s.Add(bag, "LSPanelItems");
            s.Fill(items, 3);
            SceneBuilder.Set(items, "forceClose", false);
            SceneBuilder.Set(items, "allowCaching", false);
            var overlap = s.Add(bag, "LSCloseOverlap");
            SceneBuilder.Set(overlap, "closeButton", Windows.Button(s, bag, "CloseButton_Tap"));
            SceneBuilder.Set(overlap, "buttonMask", s.Child(bag, "buttonMask"));
            Resources.Register("UI/Panel/LSPanelItems", bag);

            // A batch is greyed out by its sprite and untappable by its collider.
            var sellALot = s.Child(holder, "LSSellALotItemDialog");
            s.Add(sellALot, "UIPanel");
            var dialog = s.Add(sellALot, "LSSellALotItemDialog");
            var batches = new[] { "Sell5ButtonOnClicked", "Sell10ButtonOnClicked", "Sell50ButtonOnClicked", "Sell100ButtonOnClicked" };
            var buttons = Array.ConvertAll(batches, handler => Windows.Button(s, sellALot, handler));
            SceneBuilder.Set(dialog, "sellButtons", Array.ConvertAll(buttons, b => (object)b.GetComponent("UISprite")));
            SceneBuilder.Set(dialog, "sellButtonColiders", Array.ConvertAll(buttons, b => (object)b.GetComponent<BoxCollider>()));
            s.Fill(dialog, 2);
            Resources.Register("UI/Dialog/LSSellALotItemDialog", sellALot);

            Resources.Register("UI/ListViewItem/LSWorkShopListViewItem", WorkShopItem(s, holder));

            // The speech-bubble atlas the bus and taxi stops draw their call icon from: blank.
            var bubbles = s.Child(holder, "FukidashiAtlas");
            s.Add(bubbles, "UIAtlas");
            Resources.Register("Common/Fukidashi/FukidashiAtlas", bubbles);
        }

        /// <summary>
        /// A workshop's recipe in its list: the craft button (hidden while the materials are short or the workshop is
        /// busy) with its label, the marble exchange button with its count, and three material slots (name, count, image
        /// and its frame, a button to ask friends), a slot hidden past the recipe's materials.
        /// </summary>
        static GameObject WorkShopItem(SceneBuilder s, GameObject holder)
        {
            var item = s.Child(holder, "LSWorkShopListViewItem");
            var script = s.Add(item, "LSWorkShopListViewItem");
            var craft = Windows.Button(s, item, "GenerateItem");
            var label = s.Child(craft, "Label");
            s.Add(label, "LSUILabel");
            s.Add(label, "LSUILocalize");
            SceneBuilder.Set(script, "craftButton", craft);
            var marbles = Windows.Button(s, item, "MarbleButton_Tap");
            SceneBuilder.Set(script, "marbleCountLabel", s.Add(s.Child(marbles, "marbleCountLabel"), "LSUILabel"));
            var slots = new[] { "itemCountLabelList", "materialImageList", "imageBackgroundList", "materialNameLabelList", "requestButtonList" };
            var lists = Array.ConvertAll(slots, slot => (IList)Activator.CreateInstance(script.GetType().GetField(slot).FieldType));
            for (int i = 1; i <= 3; i++)
            {
                var slot = s.Child(item, "Material" + i);
                lists[0].Add(s.Add(s.Child(slot, "Count"), "LSUILabel"));
                lists[1].Add(s.Add(s.Child(slot, "Image"), "UISprite"));
                lists[2].Add(s.Add(s.Child(slot, "Background"), "UISprite"));
                lists[3].Add(s.Add(s.Child(slot, "Name"), "LSUILabel"));
                var request = Windows.Button(s, slot, "RequestButton_Tap");
                request.GetComponent<UIButtonMessage>().target = item;
                lists[4].Add(request);
            }
            for (int i = 0; i < slots.Length; i++) SceneBuilder.Set(script, slots[i], lists[i]);
            s.Fill(script, 2);
            return item;
        }

        /// <summary>
        /// The helper Jheon, the NPC the character manager copies by his name: his sprite and move controller, his help icon,
        /// a collider.
        /// </summary>
        public static GameObject Jheon(SceneBuilder s)
        {
            var jheon = s.Child(s.Assets, "Jheon");
            s.Add(jheon, "BoxCollider");
            // His sprite, not filled by the rule (its balloon field would become a balloon in his hand).
            s.Add(jheon, "CharacterSprite");
            foreach (var script in new[] { "HelperJheonController", "ResidentIconController" }) s.Fill(s.Add(jheon, script), 2);
            // The glider that comes for him once he has set off to help (its pilot a character sprite).
            var glider = s.Child(s.Assets, "JheonsGlider");
            s.Fill(s.Add(glider, "JheonsGlider"), 1);
            Resources.Register("Prefab/Jheon/JheonsGlider", glider);
            SceneBuilder.Set(jheon.GetComponent("HelperJheonController"), "gliderPrefabPath", "Prefab/Jheon/JheonsGlider");
            return jheon;
        }

        /// <summary>The coin that floats over a shopper as it pays, the clover over a shopper that leaves happy.</summary>
        public static void Characters(SceneBuilder s, Component characterManager)
        {
            // The characters' built-in animations (blank, as Resources loads them) have the parts the code looks up by
            // name, such as the front hand a balloon is tied to.
            var parts = Enum.GetValues(typeof(CharacterPartOnSsSpriteType)).Cast<CharacterPartOnSsSpriteType>().Select(CharacterPartHelper.GetPartName)
                .Where(name => name != null).Select(name => new SsPartRes { Name = name }).ToArray();
            foreach (CharacterMotionType motion in Enum.GetValues(typeof(CharacterMotionType)))
            {
                var animation = CharacterMotion.LoadBuiltinAnimation(motion);
                if (animation != null) animation.PartList = parts;
            }

            // A resident's balloon (a shop's or the circus tent's), as a passer-by's.
            var resident = (GameObject)characterManager.GetType().GetField("residentPrefab").GetValue(characterManager);
            SceneBuilder.Set(resident.GetComponent("CharacterSprite"), "balloonPrefab", Balloon(s));
            // A bus's or a taxi's passenger, whom its seats take in: the body that gets off to shop, as a passer-by's.
            var passenger = (GameObject)characterManager.GetType().GetField("vehiclePassengerPrefab").GetValue(characterManager);
            SceneBuilder.Set(s.Add(passenger, "CharacterSprite"), "balloonPrefab", Balloon(s));
            foreach (var script in new[] { "SsSprite", "CharacterSprite", "VehicleVisitor", "VisitorShopper" }) s.Fill(s.Add(passenger, script), 2);

            var coin = (GameObject)characterManager.GetType().GetField("floatingCoinPrefab").GetValue(characterManager);
            foreach (var floating in new[] { coin, Resources.Load("Prefab/Interior/FloatingClover") as GameObject })
                if (floating != null && floating.GetComponent("FloatItemMotion") == null) s.Fill(s.Add(floating, "FloatItemMotion"), 1);
        }

        static GameObject balloon;

        /// <summary>
        /// The balloon a character holds after shopping (a shop's accessory, or from the circus tent): its balloon, which a
        /// finger taps (its collider), and its thread, both blank sprites.
        /// </summary>
        static GameObject Balloon(SceneBuilder s)
        {
            if (balloon != null) return balloon;
            balloon = s.Child(s.Assets, "Balloon");
            var script = s.Add(balloon, "Balloon");
            var sprite = s.Child(balloon, "balloon");
            s.Add(sprite, "BoxCollider");
            SceneBuilder.Set(script, "balloon", s.Add(sprite, "UISprite"));
            SceneBuilder.Set(script, "thread", s.Add(s.Child(balloon, "thread"), "UISprite"));
            return balloon;
        }

        /// <summary>The HUD's pop-item collection panel, which every item on the street reads when tapped; then the town's.</summary>
        public static void Hud(SceneBuilder s, GameObject ui2d)
        {
            var panel = s.Child(ui2d, "LSPopItemCollectionPanel");
            s.Fill(s.Add(panel, "LSPopItemCollectionPanel"), 1);
            Town(s);
        }

        /// <summary>
        /// The fairy (LSCharacterSalome) among the foreground's flying things, and after her her manager, which finds her
        /// awake when it wakes: her collider sends her tap (OnSalomeTap); her speeds are her code's own example (20 a step,
        /// the descent at 0.05 of it).
        /// </summary>
        public static void Foreground(SceneBuilder s, GameObject fg3d)
        {
            var flying = fg3d.transform.Find("Panel/ForegroundFlyingObject").gameObject;
            var salome = s.Child(flying, "Salome");
            var fairy = s.Add(salome, "LSCharacterSalome");
            SceneBuilder.Set(fairy, "salomeColider", Windows.Button(s, salome, "OnSalomeTap").GetComponent<BoxCollider>());
            s.Fill(fairy, 1);
            // Her own sprite, beside the effect's (a part of hers).
            s.Add(salome, "SsSprite");
            SceneBuilder.Set(fairy, "FLY_IN_SPEED", 20f);
            SceneBuilder.Set(fairy, "FLY_OUT_SPEED", 20f);
            SceneBuilder.Set(fairy, "DESCEND_SPEED_RATE", 0.05f);
            s.Add(s.Child(flying, "SalomeManager"), "SalomeManager");
            // The message at the top that tells she is here keeps the town's gestures on: she is tapped while it shows.
            // A banner, it stays out of the windows' stack: the window open under it stays open.
            var message = Resources.Load("UI/Overlap/LSPanelTopMessage") as GameObject;
            if (message != null) SceneBuilder.Set(message.GetComponent("LSPanelTopMessage"), "keepFingerGesturesState", true);
            if (message != null) SceneBuilder.Set(message.GetComponent("LSPanelTopMessage"), "showInStack", false);
        }

        /// <summary>The town's prefabs (registered by now) where the earning jobs need more of them.</summary>
        static void Town(SceneBuilder s)
        {
            // The vehicles a bus or taxi stop calls: the vehicle's class, its passenger generator (the taxi's dresses its
            // passengers as the taxi's characters) with its seats (the bus's three, the balance settings' number of
            // passengers on a bus; the taxi's one), and its blank animation's events: it arrives at the stop, lets its
            // passengers off and, once they are off, leaves.
            foreach (var vehicle in new[] { "Bus", "Taxi" })
            {
                var prefab = Resources.Load("Prefab/Vehicle/" + vehicle) as GameObject;
                if (prefab == null) continue;
                s.Fill(s.Add(prefab, vehicle), 1);
                var generator = s.Add(prefab, vehicle == "Bus" ? "VehiclePassengerGenerator" : "TaxiPassengerGenerator");
                s.Fill(generator, 1);
                SceneBuilder.Set(generator, "passengerContainers", Enumerable.Range(1, vehicle == "Bus" ? 3 : 1)
                    .Select(i => (object)s.Add(s.Child(prefab, "Seat" + i), "VehiclePassengerContainer")).ToArray());
                var clip = new AnimationClip { name = vehicle };
                clip.AddEvent(new AnimationEvent { functionName = "OnArrive", time = 3f });
                clip.AddEvent(new AnimationEvent { functionName = "LetOffPassengers", time = 4f });
                clip.AddEvent(new AnimationEvent { functionName = "OnFinish", time = 8f });
                prefab.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { clip } };
            }

            // A passer-by: its vehicle and, beside it, the body that gets off to shop (its controller finds them by path).
            var passerby = Resources.Load("Prefab/Passerby/Passerby") as GameObject;
            if (passerby != null)
            {
                var rotation = s.Child(passerby, "NormalRotation");
                s.Add(s.Child(rotation, "vehicle"), "SsSprite");
                var body = s.Child(rotation, "BodyParent");
                SceneBuilder.Set(s.Add(body, "CharacterSprite"), "balloonPrefab", Balloon(s));
                foreach (var script in new[] { "SsSprite", "CharacterSprite", "PasserbyVisitor", "VisitorShopper" }) s.Fill(s.Add(body, script), 2);
            }

            // The icon over a workshop whose item is made, showing that item (each building prefab's).
            foreach (var prefabType in Enum.GetNames(SceneBuilder.FindType("BuildingManager+PrefabType")))
            {
                var building = Resources.Load("Prefab/Buildings/" + prefabType) as GameObject;
                var iconController = building == null ? null : building.GetComponent("BuildingIconController");
                var made = iconController == null ? null : iconController.GetType().GetField("generatedItemIconPrefab").GetValue(iconController) as GameObject;
                if (made != null) s.Fill(s.Add(made, "ItemIcon"), 1);
            }

            // A coin a shop's collected sales throw out (its sprite, its pop, the force that throws it), paid on arrival.
            var coin = Resources.Load("Prefab/Replenish/CoinAnimation") as GameObject;
            foreach (var script in new[] { "UISprite", "TweenScale", "Rigidbody", "LSStockCoinController" }) s.Fill(s.Add(coin, script), 1);

            // An item on the street gathers (Collect) while the pop-item mode is on as a finger passes over it: its drag
            // manager, whose ray looks at the town camera's layer; its animated sprite's mesh is blank, of a size a finger
            // passes over (its collider takes that size).
            var canPop = Resources.Load("Prefab/Items/CanPopItem") as GameObject;
            canPop.layer = LayerMask.NameToLayer("UICamera3D");
            var passed = s.Add(canPop, "PopItemDragManager");
            SceneBuilder.Set(passed, "target", canPop);
            SceneBuilder.Set(passed, "functionName", "Collect");
            var controller = canPop.GetComponent("CanPopItemController");
            var animated = (Component)controller.GetType().GetField("prefabSpriteForSsAnimation", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(controller);
            var itemMesh = new Mesh { bounds = new Bounds(Vector3.zero, new Vector3(100, 100, 0)) };
            animated.GetComponent<MeshFilter>().sharedMesh = itemMesh;
            SceneBuilder.Set(animated.GetComponent("SsSprite"), "_mesh", itemMesh);
            // The NGUI sprite's blank image keeps that size too (a widget's size is its scale).
            var still = (Component)controller.GetType().GetField("prefabSpriteForNGUISpriteWithDefaultMotion", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(controller);
            var image = (Component)still.GetType().GetField("uiSprite", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(still);
            image.transform.localScale = new Vector3(100, 100, 1);

            // A ghost's sprite, whose mesh (blank, of a tappable size) its collider takes the size of.
            var obake = Resources.Load("Prefab/Obake/Obake") as GameObject;
            var ghost = s.Child(obake, "ssSpriteObject");
            s.Add(ghost, "MeshRenderer");
            s.Add(ghost, "SsSprite");
            s.Add(ghost, "MeshFilter").GetComponent<MeshFilter>().sharedMesh = new Mesh { bounds = new Bounds(Vector3.zero, new Vector3(100, 100, 0)) };
            SceneBuilder.Set(obake.GetComponent("ObakeController"), "ssSpriteObject", ghost);

            // The item auto-collector's icons (waiting, collecting, done, recovering), each a sprite a finger taps.
            var collector = Resources.Load("Prefab/Buildings/ItemAutoCollector") as GameObject;
            if (collector == null) return;
            var icons = collector.GetComponent("ItemAutoCollectorIconController");
            var field = icons.GetType().GetField("itemAutoCollectorIconPrefabs");
            var prefabs = field.GetValue(icons);
            var states = new List<string> { "waiting", "collecting", "collectionDone", "recovering" };
            foreach (var state in states)
            {
                var icon = s.Child(s.Assets, "ItemAutoCollectorIcon_" + state);
                s.Add(icon, "BoxCollider");
                var script = s.Add(icon, state == "collecting" ? "ItemAutoCollectorIcon_Collecting" : "ItemAutoCollectorIcon");
                SceneBuilder.Set(script, "uiSprite", s.Add(icon, "UISprite"));
                SceneBuilder.Set(script, "iconType", states.IndexOf(state));
                s.Fill(script, 2);
                prefabs.GetType().GetField(state).SetValue(prefabs, script);
            }
            field.SetValue(icons, prefabs);
        }
    }
}
