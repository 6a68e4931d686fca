using UnityEngine;

namespace TallaZa.Start
{
    /// <summary>
    /// What the earning jobs need of the screens beyond the rule's blank placeholders: the HUD's pop-item collection
    /// panel (LSPopItemCollectionPanel, which every item on the street reads when tapped) with its mode title, and the
    /// items bag (LSPanelItems), which carries its own close overlay (LSCloseOverlap: a close button and the mask
    /// that blocks it while a dialog of the bag is open) and takes it over when it shows; its dialogs open over it. The
    /// dialog that sells a lot greys out the batches larger than the quantity held. Also a workshop's recipe row, the
    /// building manager's progress bar and the bus stop's speech-bubble atlas.
    /// </summary>
    public static class Earning
    {
        /// <summary>The HUD's part, and the buildings' (the resources are registered by now).</summary>
        public static void Hud(SceneBuilder s, GameObject ui2d)
        {
            var panel = s.Child(ui2d, "LSPopItemCollectionPanel");
            s.Fill(s.Add(panel, "LSPopItemCollectionPanel"), 1);
            Buildings(s);
        }

        /// <summary>The progress bar a building shows while it works (a workshop crafting): the building manager's pooled bar.</summary>
        public static void ProgressBar(SceneBuilder s, Component gameManager)
        {
            var buildingManager = ((GameObject)gameManager.GetType().GetField("buildingManagerPrefab").GetValue(gameManager)).GetComponent("BuildingManager");
            var field = buildingManager.GetType().GetField("progressBarPrefab", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            s.Fill(s.Add((GameObject)field.GetValue(buildingManager), "ProgressBar"), 1);
        }

        /// <summary>
        /// The bus and the taxi, the passer-by's vehicle and body, and the item auto-collector's icons over it (waiting, collecting, done, recovering), each a sprite a finger taps,
        /// on the collector's building prefab once the town's prefabs are registered.
        /// </summary>
        static void Buildings(SceneBuilder s)
        {
            // The vehicles a bus or taxi stop calls: the vehicle's class, and its passenger generator (with no seats).
            foreach (var vehicle in new[] { "Bus", "Taxi" })
            {
                var prefab = Resources.Load("Prefab/Vehicle/" + vehicle) as GameObject;
                if (prefab == null) continue;
                s.Fill(s.Add(prefab, vehicle), 1);
                s.Fill(s.Add(prefab, "VehiclePassengerGenerator"), 1);
            }
            // A passer-by: its vehicle and, beside it, the body that gets off to shop (found by path by its controller).
            var passerby = Resources.Load("Prefab/Passerby/Passerby") as GameObject;
            if (passerby != null)
            {
                var rotation = s.Child(passerby, "NormalRotation");
                s.Add(s.Child(rotation, "vehicle"), "SsSprite");
                var body = s.Child(rotation, "BodyParent");
                foreach (var script in new[] { "SsSprite", "CharacterSprite", "PasserbyVisitor", "VisitorShopper" }) s.Fill(s.Add(body, script), 2);
            }

            var collector = Resources.Load("Prefab/Buildings/ItemAutoCollector") as GameObject;
            if (collector == null) return;
            var icons = collector.GetComponent("ItemAutoCollectorIconController");
            var field = icons.GetType().GetField("itemAutoCollectorIconPrefabs");
            var prefabs = field.GetValue(icons);
            var states = new[] { "waiting", "collecting", "collectionDone", "recovering" };
            foreach (var state in states)
            {
                var icon = s.Child(s.Assets, "ItemAutoCollectorIcon_" + state);
                s.Add(icon, "BoxCollider");
                var script = s.Add(icon, state == "collecting" ? "ItemAutoCollectorIcon_Collecting" : "ItemAutoCollectorIcon");
                SceneBuilder.Set(script, "uiSprite", s.Add(icon, "UISprite"));
                SceneBuilder.Set(script, "iconType", System.Array.IndexOf(states, state));
                s.Fill(script, 2);
                prefabs.GetType().GetField(state).SetValue(prefabs, script);
            }
            field.SetValue(icons, prefabs);
        }

        /// <summary>Registers the screens above (before the rule's placeholders, which then add only their buttons).</summary>
        public static void Register(SceneBuilder s, GameObject holder)
        {
            var bag = s.Child(holder, "LSPanelItems");
            s.Add(bag, "UIPanel");
            var items = s.Add(bag, "LSPanelItems");
            s.Fill(items, 3);
            // Its dialogs (selling, selling a lot) open over it: it stays open below them.
            SceneBuilder.Set(items, "forceClose", false);
            var overlap = s.Add(bag, "LSCloseOverlap");
            SceneBuilder.Set(overlap, "closeButton", Windows.Button(s, bag, "CloseButton_Tap"));
            SceneBuilder.Set(overlap, "buttonMask", s.Child(bag, "buttonMask"));
            Resources.Register("UI/Panel/LSPanelItems", bag);

            // Selling a lot: its batch buttons, greyed out (their sprite) and untappable (their collider) past the quantity held.
            var sellALot = s.Child(holder, "LSSellALotItemDialog");
            s.Add(sellALot, "UIPanel");
            var dialog = s.Add(sellALot, "LSSellALotItemDialog");
            var batches = new[] { "Sell5ButtonOnClicked", "Sell10ButtonOnClicked", "Sell50ButtonOnClicked", "Sell100ButtonOnClicked" };
            var buttons = System.Array.ConvertAll(batches, handler => Windows.Button(s, sellALot, handler));
            SceneBuilder.Set(dialog, "sellButtons", System.Array.ConvertAll(buttons, b => (object)b.GetComponent("UISprite")));
            SceneBuilder.Set(dialog, "sellButtonColiders", System.Array.ConvertAll(buttons, b => (object)b.GetComponent<BoxCollider>()));
            s.Fill(dialog, 2);
            Resources.Register("UI/Dialog/LSSellALotItemDialog", sellALot);

            Resources.Register("UI/ListViewItem/LSWorkShopListViewItem", WorkShopItem(s, holder));

            // The speech-bubble atlas the bus and taxi stops draw their call icon from: blank.
            var bubbles = s.Child(holder, "FukidashiAtlas");
            s.Add(bubbles, "UIAtlas");
            Resources.Register("Common/Fukidashi/FukidashiAtlas", bubbles);
        }

        /// <summary>
        /// A workshop's recipe in its list: the craft button (hidden while the materials are short or the workshop is busy)
        /// with its label, the marble exchange button with its count, and three material slots (name, count, image and
        /// its frame, a button to ask friends), a slot hidden past the recipe's materials.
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
            SceneBuilder.Set(script, "marbleCountLabel", s.Add(s.Child(Windows.Button(s, item, "MarbleButton_Tap"), "marbleCountLabel"), "LSUILabel"));
            var slots = new[] { "itemCountLabelList", "materialImageList", "imageBackgroundList", "materialNameLabelList", "requestButtonList" };
            var lists = System.Array.ConvertAll(slots, _ => new System.Collections.Generic.List<object>());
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
            for (int i = 0; i < slots.Length; i++)
            {
                // A serialized list of the field's own element type.
                var list = (System.Collections.IList)System.Activator.CreateInstance(script.GetType().GetField(slots[i]).FieldType);
                foreach (var part in lists[i]) list.Add(part);
                SceneBuilder.Set(script, slots[i], list);
            }
            s.Fill(script, 2);
            return item;
        }
    }
}
