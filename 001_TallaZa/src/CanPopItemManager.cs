/*
 * Decides which collectible pop items appear in the current scene's sections, records each result
 * in the street's saved PlayerCanPopItems, and places one object per section under the buildings
 * panel. SpawnItems must run first: it loads the scene's candidate list, and SpawnItemOnAddSection
 * relies on that list when the section range grows left or right. For each section, a saved record
 * is reused if one exists; otherwise a weighted draw picks an item and saves it. SetItemOnField
 * then creates the object, places it at a random depth and keeps it in spawnedItems by section.
 * GetRandomPosition and GetSpawnArea share previousSpawnArea, so two placements in a row avoid the
 * same depth band.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;
using UnityEngine;

public class CanPopItemManager : SE9Singleton<CanPopItemManager>
{
    private GameObject basePanel;

    private CanPopItemController canPopItemPrefab;
    /// <summary>
    /// Keyed by section number, so each section holds at most one live item object; Dictionary.Add
    /// throws if a second one is added for the same section.
    /// </summary>
    private Dictionary<int,GameObject> spawnedItems = new Dictionary<int,GameObject>();

    private const float LOFT_BASE_POS_Y = -53f;
    private const float LOFT_BASE_POS_Z = -40f;
    private const float LOFT_RANDOM_POSITION_LENGTH = 80f;

    private const float FOREST_BASE_POS_Y = -102f;
    private const float FOREST_BASE_POS_Z = -34f;
    private const float FOREST_RANDOM_AREA_INTERVAL = 25f;

    private const float CRAFT_BASE_POS_Y = -152f;
    private const float CRAFT_BASE_POS_Z = -123f;
    private const float CRAFT_RANDOM_AREA_INTERVAL = 42f;

    private const float BASE_ANGLE_RAD = 0.87266463f;

    /// <summary>
    /// Filled by SpawnItems from the scene's non-special candidates; SpawnItemOnAddSection and
    /// SpawnOneItem draw from it.
    /// </summary>
    private List<Item> nowCanPopItemList;

    public event Action<CanPopItemController> OnCollected;

    public const int SPECIAL_BIG_STONE_ID = 100000;
    public const int ITEM_DEFAULT_WAITTIME = 120;
    public const int SPECIAL_SMALL_STONE_ID = 100001;

    // 特別アイテムは便途上の存在しないものにしたい
    public static Item SpecialBigStoneData
    {
        get {
            // Each read builds a fresh Item. SpawnOneItem maps a saved SPECIAL_BIG_STONE_ID back
            // to this data instead of looking it up in GameContext.Items.
            var item = new Item();

            item.Id = SPECIAL_BIG_STONE_ID;
            item.FieldItemId = 22;
            item.FieldItemSceneId = 1;
            item.FieldItemAssetbundle1Id = 186;
            item.FieldItemAssetbundle2Id = 187;
            item.FieldItemAssetbundle3Id = 188;
            item.Context = LSGameManager.GameContext;
            return item;
        }
    } 

    public static Item SpecialSmallStoneData
    {
        get {
            // Same field item as the big stone, but with two asset bundle ids instead of three.
            var item = new Item();

            item.Id = SPECIAL_SMALL_STONE_ID;
            item.FieldItemId = 22;
            item.FieldItemSceneId = 1;
            item.FieldItemAssetbundle1Id = 187;
            item.FieldItemAssetbundle2Id = 189;
            item.Context = LSGameManager.GameContext;
            return item;
        }
    }

    protected override void Awake()
    {
        SetReference();

        // Collects every SpawnArea except none, so GetSpawnArea can only return AreaA, AreaB or
        // AreaC.
        foreach(SpawnArea value in Enum.GetValues(typeof(SpawnArea))) {
            if(value != SpawnArea.none){
                spawnAreaList.Add(value);
            }
        }
    }

    private void SetReference()
    {
        basePanel = LSGameManager.Instance.buildings;
        canPopItemPrefab = ( Resources.Load( "Prefab/Items/CanPopItem" ) as GameObject ).GetComponent<CanPopItemController>();
    }

    public void SpawnItems()
    {
        var itemedSections = GetAllSectionList();

        var context = LSGameManager.GameContext;
        // Refreshed on every call, so a scene switch followed by SpawnItems draws from the new
        // scene's candidates.
        nowCanPopItemList = context.Items.GetCanPopItems(LSGameManager.CurrentScene,false).ToList();

        if(LSGameManager.IsPlayerScene)
        {
            var street = LSGameManager.GameContext.Street;
            var tutorialMission = LSGameManager.GameContext.Missions.Get((int)missions_id.Tutorial1);

            // First visit to the Loft: no Loft items are saved yet and the first tutorial mission
            // is not complete, so the fixed stones are placed instead of the normal per-section
            // pass.
            if(LSGameManager.CurrentScene == scenes_id.Loft &&
               street.PlayerCanPopItems.Count(scenes_id.Loft) == 0 &&
               !street.PlayerMissions.IsPlayerMissionsComplete(tutorialMission,true))
            {
                SpawnSpecialItemsAtFirstGameTime();
            }
            else
            {
                foreach(var sectionNum in itemedSections)
                {
                    SpawnOneItem(sectionNum);
                }
            }
        }
    }

    private void SpawnSpecialItemsAtFirstGameTime()
    {
        // Parallel arrays: the big stone goes to section -1 and the two small stones to -3 and 2.
        var fixedItemInfos = new Item[] { SpecialBigStoneData, SpecialSmallStoneData, SpecialSmallStoneData };
        var positionIndices = new int[] { -1, -3, 2 };

        var street = LSGameManager.GameContext.Street;
        var playerBuildings = street.PlayerBuildings;
        var playerCanPopItems = street.PlayerCanPopItems;

        for (var i = 0; i < fixedItemInfos.Length; i++)
        {
            var fixedItemInfo = fixedItemInfos[i];
            var positionIndex = positionIndices[i];

            var building = playerBuildings.GetPlayerBuildingAt(positionIndex,scenes_id.Loft,BuildingLaneType.Building,true,true);
            // A section already taken by a building gets no stone, and it is not moved to another
            // section.
            if(building != null){continue;}

            var playerItem = playerCanPopItems.AddItem(fixedItemInfo,positionIndex,scenes_id.Loft);
            SetItemOnField(playerItem);
        }
    }

    public void SpawnItemOnAddSection(SectionListDirection direction){
        // Returns early when the scene has no candidates; SpawnItems must have run first, because
        // before that the list is null.
        if(nowCanPopItemList.Count == 0){
            return;
        }

        switch (direction) {
        case SectionListDirection.LEFT:
            // Spawns in the five lowest sections; with MinimumSectionNumber -10 that is sections
            // -10 to -6.
            for(int i = LSSectionManager.Instance.MinimumSectionNumber;i < LSSectionManager.Instance.MinimumSectionNumber+5;i++){
                SpawnOneItem(i);
            }
            break;
        case SectionListDirection.RIGHT:
            // The upper bound is exclusive, as in GetAllSectionList; with MaxSectionNumber 10 this
            // spawns in sections 5 to 9.
            for(int i = LSSectionManager.Instance.MaxSectionNumber-5;i < LSSectionManager.Instance.MaxSectionNumber;i++){
                SpawnOneItem(i);
            }
            break;
        }
    }

    // アイテム配置
    private void SpawnOneItem( int sectionNum )
    {
        var playerCanPopItem = LSGameManager.GameContext.Street.PlayerCanPopItems.GetItem(sectionNum, LSGameManager.CurrentScene);  // ここでは出現までの時間考慮しない
        Item itemDeployed;

        // No saved record for this section and scene, so a new item is drawn and saved. A saved
        // record is reused as is, so the same item reappears in the same section.
        if (playerCanPopItem == null)
        {
            // ロフトと倉庫にはアイテムを湧かせない
            // ただし、最初からある特別アイテムや住人からもらったアイテムは置くことを考慮
            if ( LSGameManager.CurrentScene == scenes_id.Loft || LSGameManager.CurrentScene == scenes_id.Warehouse ) { return; }

            itemDeployed = GetItemSelectedByProbability( this.nowCanPopItemList );

            playerCanPopItem = LSGameManager.GameContext.Street.PlayerCanPopItems.AddItem( itemDeployed, sectionNum, LSGameManager.CurrentScene );  // ここで抽選結果を記録する
        }
        else
        {
            // 特別アイテム
            switch ( (int) playerCanPopItem.ItemId )
            {
                case SPECIAL_BIG_STONE_ID:
                    itemDeployed = SpecialBigStoneData;
                    break;
                case SPECIAL_SMALL_STONE_ID:
                    itemDeployed = SpecialSmallStoneData;
                    break;
                default:
                    itemDeployed = LSGameManager.GameContext.Items.Get( playerCanPopItem.ItemId );
                    break;
            }
        }

        SetItemOnField( playerCanPopItem );
    }

    // ゲームを終了するときに使う
    public void DestroyAllItems(){
        foreach(var item in spawnedItems.Values){
            Destroy(item);
        }

        spawnedItems = new Dictionary<int, GameObject>();
    }

    public Item GetItemSelectedByProbability()
    {
        var context = LSGameManager.GameContext;
        return GetItemSelectedByProbability(context.Items.GetCanPopItems(LSGameManager.CurrentScene,false).ToList());
    }

    // 各Itemの生成確率によりpopできるアイテムを返すメソッド
    public static Item GetItemSelectedByProbability( IEnumerable<Item> itemList )
    {
        // Maps each candidate to its appearance weight; keys are compared with
        // EntityIdEqualityComparer. The map is passed to SE9Utility.PickRandomWithWeight to make
        // the choice.
        var probabilityMap = itemList.ToDictionary(x => x, x => x.FieldItemAppearedWeight.Value, new EntityIdEqualityComparer<Item>() );
        return SE9Utility.PickRandomWithWeight( probabilityMap );
    }

    private void SetItemOnField( PlayerCanPopItem playerCanPopItem )
    {
        var instantiatedItem = CanPopItemController.Instantiate( canPopItemPrefab, playerCanPopItem );

        // If no controller is created, nothing is placed, tracked or subscribed.
        if ( instantiatedItem == null )
        {
            return;
        }

        // 生成
        var item = instantiatedItem.gameObject;

        // Parented under the buildings panel with the scale reset, so the local position below is
        // relative to that panel.
        item.transform.parent = basePanel.transform;
        item.transform.localScale = Vector3.one;

        var itemSectionPosX = GetSectionCenterPositionX( playerCanPopItem.SectionNum );
        item.transform.localPosition = GetRandomPosition( itemSectionPosX );

        // アタッチ
        instantiatedItem.OnCollected += _ =>
        {
            if ( OnCollected != null )
            {
                OnCollected( instantiatedItem );
            }
        };

        this.spawnedItems.Add( playerCanPopItem.SectionNum, item );
    }

    private Vector3 GetRandomPosition(float position_x){
        // All scenes share this pattern: X is the section centre, and Y and Z move from a base
        // point along BASE_ANGLE_RAD by a random length. In the Forest with AreaB (1), the length
        // falls in [25, 50), so Y = -102 + length * sin(BASE_ANGLE_RAD).
        float lengthFromOrigin = 0f;
        Vector3 pos = Vector3.zero;

        var spawnArea = GetSpawnArea();
        // Recorded even in the Loft, where the area is not used, so the next call still excludes
        // this area.
        previousSpawnArea = spawnArea;

        switch (LSGameManager.CurrentScene)
        {
        case scenes_id.Loft:
            lengthFromOrigin = UnityEngine.Random.Range(0f, LOFT_RANDOM_POSITION_LENGTH);
            pos = new Vector3(position_x, LOFT_BASE_POS_Y + lengthFromOrigin * Mathf.Sin(BASE_ANGLE_RAD), LOFT_BASE_POS_Z + lengthFromOrigin * Mathf.Cos(BASE_ANGLE_RAD));
            break;

        case scenes_id.Forest:
            lengthFromOrigin = UnityEngine.Random.Range(FOREST_RANDOM_AREA_INTERVAL * (int)spawnArea, FOREST_RANDOM_AREA_INTERVAL * ((int)spawnArea + 1));
            pos = new Vector3(position_x, FOREST_BASE_POS_Y + lengthFromOrigin * Mathf.Sin(BASE_ANGLE_RAD), FOREST_BASE_POS_Z + lengthFromOrigin * Mathf.Cos(BASE_ANGLE_RAD));
            break;

        case scenes_id.Craft:
            lengthFromOrigin = UnityEngine.Random.Range(CRAFT_RANDOM_AREA_INTERVAL * (int)spawnArea, CRAFT_RANDOM_AREA_INTERVAL * ((int)spawnArea + 1));
            pos = new Vector3(position_x, CRAFT_BASE_POS_Y + lengthFromOrigin * Mathf.Sin(BASE_ANGLE_RAD), CRAFT_BASE_POS_Z + lengthFromOrigin * Mathf.Cos(BASE_ANGLE_RAD));
            break;

        case scenes_id.Sweets:
            // Sweets uses the Craft base point and band width.
            lengthFromOrigin = UnityEngine.Random.Range(CRAFT_RANDOM_AREA_INTERVAL * (int)spawnArea, CRAFT_RANDOM_AREA_INTERVAL * ((int)spawnArea + 1));
            pos = new Vector3(position_x, CRAFT_BASE_POS_Y + lengthFromOrigin * Mathf.Sin(BASE_ANGLE_RAD), CRAFT_BASE_POS_Z + lengthFromOrigin * Mathf.Cos(BASE_ANGLE_RAD));
            break;
        }

        return pos;
    }

    private enum SpawnArea{
        none = -1,
        AreaA,
        AreaB,
        AreaC
    }

    private List<SpawnArea>spawnAreaList = new List<SpawnArea>();
    private SpawnArea previousSpawnArea = SpawnArea.none;

    private SpawnArea GetSpawnArea(){
        // Works on a copy, so spawnAreaList keeps all three areas. On the first call
        // previousSpawnArea is none and Remove does nothing, so any of the three can be picked;
        // after AreaA, only AreaB or AreaC remain.
        var localSpawnAreaList = new List<SpawnArea>(spawnAreaList);

        localSpawnAreaList.Remove(previousSpawnArea);

        // The integer overload of Random.Range excludes the upper bound, so the index is always
        // valid.
        var randomIndex = UnityEngine.Random.Range(0, localSpawnAreaList.Count);

        return localSpawnAreaList[randomIndex];
    }

    private List<int> GetAllSectionList(){
        var itemedSection = new List<int>();

        int minNum = LSGameManager.sectionManager.MinimumSectionNumber;
        int maxNum = LSGameManager.sectionManager.MaxSectionNumber;

        // Range is [min, max): with sections -10 to 10 this yields -10 through 9.
        for(int i = minNum;i < maxNum;i++){
            itemedSection.Add(i);
        }

        return itemedSection;
    }

    float GetSectionCenterPositionX( int sectionNum )
    {
        return LSMoveObjectUtil.ConvertSectionCenterPositionX( sectionNum, 1 );  // ポップアイテムが移動距離がLS_SECTIONLIST_SYMMETRY_POINT対象の位置関係にならないようにしている
    }

    public CanPopItemController[] GetSpawnItems(items_id itemId)
    {
        // Goes through every spawned object, reads its controller, and keeps only those whose
        // Item.Id matches the given id.
        return spawnedItems.Values.Select(go => go.GetComponent<CanPopItemController>()).Where( controller => controller.Item.Id == (int) itemId ).ToArray();
    }

    public int GetAssetBundleType(int assetBundleId)
    {
        return LSGameManager.GameContext.AssetBundleData.Get(assetBundleId).AssetBundleType;
    }
}
