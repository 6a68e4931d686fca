using System;
using System.Collections;
using UnityEngine;

namespace TallaZa.Start
{
    /// <summary>
    /// The parts of the residents', pets', Harapeko's and the login bonus series' windows that the placeholders' rule
    /// (Windows) can't give: the rows a window lays its entries in (a serialized array or list, as many as its prefab
    /// holds) and the buttons that send an argument with their message (SE9ButtonMessage: the clock's numbers, a row's plus,
    /// minus, full and exchange buttons, whose argument is the row's number from 1). Registered before the rule, which then
    /// completes each window.
    /// </summary>
    public static class WindowParts
    {
        public static void Register(SceneBuilder s, GameObject holder)
        {
            // Lewis's clock: its twelve numbers, each asking for its dial's hint.
            var clock = Window(s, holder, "Panel", "LSClockPanel");
            int number = 0;
            foreach (Component dial in Rows(s, clock, "clockItem", "ClockItemParameter", 12))
                ArgumentButton(s, s.Child(dial.gameObject, "Number"), clock, "OnClockNumber", (++number).ToString());

            // The Harapeko's dialogs: a row for each of the (at most four) items it wants, and its thanks for each reward.
            var harapeko = Window(s, holder, "Dialog", "LSHarapekoDialog");
            Rows(s, harapeko, "dialogItems", "HarapekoDialogItem", 4);
            // Its eat button (its handler's name is in a log line, so the rule takes it for a name the code sends).
            Windows.Button(s, harapeko.gameObject, "EatButtonClick");
            var eat = Window(s, holder, "Dialog", "LSHarapekoEatDialog");
            SceneBuilder.Set(eat, "eatenCounts", new int[4]);
            number = 0;
            foreach (dynamic row in Rows(s, eat, "dialogItems", "HarapekoEatDialogItem", 4))
            {
                string argument = (++number).ToString();
                ArgumentButton(s, row.plusButton.gameObject, eat, "OnPlusClick", argument);
                ArgumentButton(s, row.minusButton.gameObject, eat, "OnMinusClick", argument);
                ArgumentButton(s, row.fullButton.gameObject, eat, "OnFullClick", argument);
                ArgumentButton(s, row.exchangeButton, eat, "ExchangeButton", argument);
            }
            var confirm = Window(s, holder, "Dialog", "LSHarapekoConfirmDialog");
            SceneBuilder.Set(confirm, "eatenCount", new int[4]);
            Rows(s, confirm, "dialogItems", "HarapekoConfirmItem", 4);
            Rows(s, Window(s, holder, "Dialog", "LSHarapekoHistoryDialog"), "dialogItems", "HarapekoHistoryItem", 4);
            Rows(s, Window(s, holder, "Dialog", "LSHarapekoThanksDialog"), "thanksItems", "HarapekoThanksItem", 4);
            // The login bonus series' dialog: a row for each day of the master data's series.
            Rows(s, Window(s, holder, "Dialog", "LSLoginBonusSeriesDialog"), "uiDailyBonuses", "LSLoginBonusSeriesDialogDailyBonusUI", 3);

            // The pet's flask: a label, value and gauge for each of its four parameters, a label and icon for its three actions.
            // It stays open under its dialogs (the meal, the evolution, the parameters' rise), as the panel a visiting pet
            // is played with does under its meal and the name's dialog under its errors. The meal's dialog stays open beside
            // the windows it opens (its confirmation, the marble exchange's dialogs), out of the windows' stack.
            var renkin = Window(s, holder, "Panel", "LSPetRenkinPanel");
            SceneBuilder.Set(renkin, "forceClose", false);
            var asobu = Window(s, holder, "Panel", "LSPetAsobuPanel");
            SceneBuilder.Set(asobu, "forceClose", false);
            Rows(s, asobu, "petAction", "UILabel", 3);
            SceneBuilder.Set(Window(s, holder, "Dialog", "LSPetGiveMealDialog"), "showInStack", false);
            SceneBuilder.Set(Window(s, holder, "Dialog", "LSPetNameInputDialog"), "forceClose", false);
            Rows(s, renkin, "petParameterLabel", "UILabel", 4);
            Rows(s, renkin, "petParameterValue", "UILabel", 4);
            Rows(s, renkin, "petParameterProgress", "ProgressBar", 4);
            Rows(s, renkin, "petActionLabel", "UILabel", 3);
            Rows(s, renkin, "petActionSprite", "UISprite", 3);
            // A meal in the meal list is its row's copy of a meal prefab (kept with the prefabs), selected by a tap on it.
            var mealRow = s.Child(holder, "LSPetGiveMealListViewItem");
            dynamic meals = s.Add(mealRow, "LSPetGiveMealListViewItem");
            s.Fill(meals, 3);
            foreach (GameObject meal in new[] { meals.normalChildListViewItem, meals.specialChildListViewItem })
            {
                meal.transform.parent = s.Assets.transform;
                Windows.Button(s, meal, "OnItemTap");
            }
            Resources.Register("UI/ListViewItem/LSPetGiveMealListViewItem", mealRow);
            // The hotel's rooms (six a page, on two floors) and the picture book's four entries a page.
            var hotel = Window(s, holder, "Panel", "LSPetHotelPanel");
            // A room's signboard, shown while its pet walks or is out, has its label.
            foreach (var rooms in new[] { "petHotelRooms", "petSecondHotelRooms" })
                foreach (dynamic room in Rows(s, hotel, rooms, "LSPetHotelRoom", 3))
                    s.Add(s.Child(room.walkInObject, "Label"), "LSUILabel");
            // The footer under the hotel and the visiting pet's panel: the hotel, the picture book and the diary.
            foreach (dynamic footer in new[] { ((dynamic)hotel).uiFooter, ((dynamic)asobu).footer })
                foreach (var handler in new[] { "OnPetHotelClick", "OnPictureBookClick", "OnDiaryClick" })
                    Windows.Button(s, ((Component)footer).gameObject, handler);
            Rows(s, Window(s, holder, "Dialog", "LSPetPictureBookDialog"), "petPicturBookElement", "LSPetPicturBookElement", 4);
            // What the pets' bundles hold (their art is missing): the personalities' atlas sheet, blank, with the icon the
            // master data names, and the tribes' sheet with the pet's deformed picture and background; the pet's cries, a
            // blank sound container.
            BundleAtlas(s, holder, "pet_personality", "PetPersonalityAtlas", "pet_personality_gentle");
            BundleAtlas(s, holder, "pet_tribe", "PetTribeAtlas", "pet_fluffball_deformed", "pet_fluffball_background");
            Resources.Register("pet_fluffball_sound/MainAsset", s.Asset("LSAssetBundleSoundContainer"));

            // A cloth's price, in coins or marbles: one for each currency. The panel stays open under its dialogs (its
            // payment runs on it once the purchase is confirmed).
            var clothes = Window(s, holder, "Panel", "LSClothChangePanel");
            SceneBuilder.Set(clothes, "forceClose", false);
            PriceComponents(s, clothes);
            // Its random button (which the rule can't tell by name) sends its handler, and is hidden with it.
            Windows.Button(s, clothes.gameObject, "FixRandomlyButton_Click", ((dynamic)clothes).uiRandomButton);
            // A clothes row's clothes are its item prefab's copies, each selected by a tap on it.
            var clothesRow = s.Child(holder, "LSClothChangeClothClassListViewItem");
            dynamic rowScript = s.Add(clothesRow, "LSClothChangeClothClassListViewItem");
            s.Fill(rowScript, 3);
            s.Add(((Component)rowScript.uiClothItemPrefab).gameObject, "BoxCollider");
            Resources.Register("UI/ListViewItem/LSClothChangeClothClassListViewItem", clothesRow);
            PriceComponents(s, Window(s, holder, "Dialog", "LSClothChangeBuyConfirmDialog"));
            // The random change's dress-up effect plays once: its end shows the drawn cloth with the OK that dresses in it.
            ((dynamic)Window(s, holder, "Dialog", "LSClothChangeRandomDialog")).effectDressUp.PlayCount = 1;
        }

        /// <summary>
        /// The resident's side panel (made with the others below the HUD's panel controller) holds Lewis's clock with its
        /// button, and the camera that takes the resident's photo (PolaroidCameraController reads the panel as its parent),
        /// with its shutter button; the camera's own prefab shoots it, and its preview shows it over a solid colour. The HUD
        /// also holds the Loft's pet notice icon.
        /// </summary>
        public static void Hud(SceneBuilder s, GameObject ui2d)
        {
            var resident = ui2d.transform.Find("LSPanelController/LSPanelResident").gameObject;
            // The clock it shows for Lewis only (a part of the panel, though named a prefab), with its button and count.
            var clock = s.Child(resident, "Clock");
            SceneBuilder.Set(resident.GetComponent("LSPanelResident"), "clockPrefab", clock);
            foreach (var part in new[] { "OnClockClick", "completeCountLabel" }) resident.transform.Find(part).parent = clock.transform;
            var camera = s.Child(resident, "PolaroidCamera");
            Windows.Button(s, s.Add(camera, "PolaroidCameraController").gameObject, "TakePhoto");
            var polaroid = s.Child(s.Assets, "PolaroidCamera");
            s.Fill(s.Add(polaroid, "LSPolaroidCamera"), 3);
            Resources.Register("Prefab/PolaroidCamera", polaroid);
            // The photo's preview window is drawn over a background of a solid colour: a blank material.
            Resources.Register("Materials/SolidColor", new Material((Shader)null) { name = "SolidColor" });
            // The Loft's pet notice icon (its icons, its badge's label and background): its collider sends its tap (OkClick).
            var notice = s.Child(ui2d, "PetNoticeIcon");
            foreach (var part in new[] { "BoxCollider", "UISprite", "UIButtonMessage" }) s.Add(notice, part);
            SceneBuilder.Set(notice.GetComponent("UIButtonMessage"), "functionName", "OkClick");
            s.Fill(s.Add(notice, "PetNoticeIcon"), 2);
        }

        /// <summary>A tap on a resident opens the resident's side panel (its panel event, as the resident's prefab carries it).</summary>
        public static void ResidentPanelEvent(SceneBuilder s, Component characterManager)
        {
            var resident = (GameObject)Field(characterManager, "residentPrefab").GetValue(characterManager);
            var tapped = s.Add(resident, "LSPanelEvent");
            SceneBuilder.Set(tapped, "panelType", "ResidentPanel");
            SceneBuilder.Set(tapped, "useWithinNGUI", true);
        }

        /// <summary>
        /// Lewis, who strolls the town as its residents do and whose side panel shows his clock: the NPC prefab the character
        /// manager copies (his move, his sprite, his icons over him, a collider to tap); an animal who strolls his area is made alike.
        /// </summary>
        public static GameObject Lewis(SceneBuilder s, string name = "Lewis")
        {
            var lewis = s.Child(s.Assets, name);
            s.Add(lewis, "BoxCollider");
            foreach (var script in new[] { "CharacterSprite", "ResidentLikeNpcController", "ResidentIconController" }) s.Fill(s.Add(lewis, script), 2);
            return lewis;
        }

        /// <summary>A bundle's atlas sheet (blank), with the sprites the master data names in it, where the bundle's loading finds it.</summary>
        internal static void BundleAtlas(SceneBuilder s, GameObject holder, string bundle, string sheet, params string[] sprites)
        {
            var atlas = (UIAtlas)s.Add(s.Child(holder, sheet), "UIAtlas");
            foreach (var sprite in sprites) atlas.sprites.Add(new UIAtlas.Sprite { name = sprite });
            Resources.Register(bundle + "/" + sheet, atlas.gameObject);
        }

        static Component Window(SceneBuilder s, GameObject holder, string layer, string type)
        {
            var go = s.Child(holder, type);
            s.Add(go, "UIPanel");
            var script = s.Add(go, type);
            s.Fill(script, 3);
            Resources.Register("UI/" + layer + "/" + type, go);
            return script;
        }

        /// <summary>`count` children of the script's object named after the field, each with a filled `type`, set as the field's array or list.</summary>
        static IList Rows(SceneBuilder s, Component script, string field, string type, int count)
        {
            var elementType = SceneBuilder.FindType(type);
            var rows = Array.CreateInstance(elementType, count);
            for (int i = 0; i < count; i++)
            {
                var row = s.Add(s.Child(script.gameObject, field + (i + 1)), type);
                s.Fill(row, 2);
                rows.SetValue(row, i);
            }
            var fieldType = Field(script, field).FieldType;
            SceneBuilder.Set(script, field, fieldType.IsArray ? (object)rows : Activator.CreateInstance(fieldType, rows));
            return rows;
        }

        static System.Reflection.FieldInfo Field(object target, string name)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
                if (f != null) return f;
            }
            return null;
        }

        /// <summary>A button whose click sends `method` with `argument` to the window.</summary>
        static void ArgumentButton(SceneBuilder s, GameObject button, Component window, string method, string argument)
        {
            s.Add(button, "BoxCollider");
            if (button.GetComponent("UIWidget") == null) s.Add(button, "UISprite");
            var message = s.Add(button, "SE9ButtonMessage");
            SceneBuilder.Set(message, "target", window.gameObject);
            SceneBuilder.Set(message, "methodName", method);
            SceneBuilder.Set(message, "argument", argument);
        }

        /// <summary>The window's price components: a container with an icon and a label, for coins and for marbles.</summary>
        static void PriceComponents(SceneBuilder s, Component script)
        {
            var field = Field(script, "uiPriceComponents");
            var prices = Array.CreateInstance(field.FieldType.GetElementType(), 2);
            for (int i = 0; i < prices.Length; i++)
            {
                var container = s.Child(script.gameObject, "Price" + (i + 1));
                object price = Activator.CreateInstance(field.FieldType.GetElementType());
                SceneBuilder.Set(price, "container", container);
                SceneBuilder.Set(price, "uiIconSprite", s.Add(s.Child(container, "Icon"), "UISprite"));
                SceneBuilder.Set(price, "uiLabel", s.Add(s.Child(container, "Label"), "UILabel"));
                prices.SetValue(price, i);
            }
            field.SetValue(script, prices);
        }
    }
}
