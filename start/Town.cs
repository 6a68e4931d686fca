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
            new[] { "Prefab/Pet/Pet", "BoxCollider", "Pet" },
            new[] { "Prefab/Obake/Obake", "BoxCollider", "ObakeController" },
            new[] { "Prefab/Firework/Firework", "FireworkController" },
            new[] { "Prefab/Replenish/CoinAnimation" },
            new[] { "Prefab/FlyingStatusEntity/FlyingStatusObject" },
            new[] { "Prefab/Combo/ComboBackgroundPrefabUISprite", "UISprite" },
            new[] { "Prefab/Combo/ComboBackgroundPrefabSsSprite", "SsSprite" },
            new[] { "Prefab/Interior/FloatingClover", "BoxCollider" },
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
        }

        /// <summary>
        /// The residents' prefab the character manager copies for each resident: the scripts the code takes from a
        /// resident (its move, with the sprite, core and shopper it requires, its move events and icons) and a collider.
        /// </summary>
        public static void Residents(SceneBuilder s, Component characterManager)
        {
            var resident = s.Child(s.Assets, "Resident");
            s.Add(resident, "BoxCollider");
            foreach (var script in new[] { "ResidentMove", "ResidentMoveEvent", "ResidentIconController" }) s.Add(resident, script);
            foreach (var c in resident.GetComponents<MonoBehaviour>()) s.Fill(c, 2);
            Icons(s, resident);
            SceneBuilder.Set(characterManager, "residentPrefab", resident);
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
                    var script = SceneBuilder.FindType(name) != null ? name : SceneBuilder.FindType("LS" + name + "Controller") != null ? "LS" + name + "Controller" : null;
                    if (script != null) s.Fill(s.Add(icon, script), 2);
                }
        }

        static System.Collections.Generic.IEnumerable<FieldInfo> Fields(Type type)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }
    }
}
