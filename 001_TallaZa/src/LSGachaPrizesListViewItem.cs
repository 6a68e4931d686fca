/*
 * Builds a gacha prize list split into collection, special and normal sections. Start launches a
 * coroutine that waits one frame before building. For each valid gacha item of the player's
 * language, it clones a prefab chosen by rarity under that rarity's grid and fills its quantity
 * label and icon according to the item type. When all items are placed, every grid and the outer
 * table are flagged to reposition. Each section is shown only if the gacha set holds an item of
 * its rarity.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;

public class LSGachaPrizesListViewItem : SE9UIListViewItem
{
    private const string NAME_OBJECT_NAME = "name";
    private const string QUANTITY_OBJECT_NAME = "quantity";
    private const string SPRITE_OBJECT_NAME = "itemSprite";
    private const string COIN_ICON_SPRITE_NAME = "coin_shadow";
    private const string MARBLE_ICON_SPRITE_NAME = "marble_shadow";
    /// <summary>
    /// Prefabs for the three rarities; GetNewContentObject clones one per gacha item.
    /// </summary>
    [SerializeField]
    private GameObject bigChildListViewItem;
    [SerializeField]
    private GameObject normalChildListViewItem;
    [SerializeField]
    private GameObject specialChildListViewItem;
    [SerializeField]
    private UIAtlas rabbitCoinIconAtlas;
    /// <summary>
    /// Atlases for the coin and marble icons, used together with the sprite name constants.
    /// </summary>
    [SerializeField]
    private UIAtlas coinIconAtlas;
    [SerializeField]
    private UIAtlas marbleIconAtlas;
    /// <summary>
    /// Each section has a parent that is shown or hidden and a grid that holds the cloned items.
    /// </summary>
    [SerializeField]
    private GameObject collectionParent;
    [SerializeField]
    private UIGrid collectionGrid;
    [SerializeField]
    private GameObject specialParent;
    [SerializeField]
    private UIGrid specialGrid;
    [SerializeField]
    private GameObject normalParent;
    [SerializeField]
    private UIGrid normalGrid;
    /// <summary>
    /// The outer table is repositioned last, after the grids and section visibility are set.
    /// </summary>
    public UITable collectionTable;

    protected override void Start()
    {
        StartCoroutine(this.SetIconContents());
    }

    public override void ApplySettings()
    {
        base.ApplySettings();
    }

    private IEnumerator SetIconContents()
    {
        // Building waits one frame, so it runs after Start returns rather than inside it.
        yield return null;
        TallaZa.Data.GameContext context = LSGameManager.GameContext;
        Player player = context.Player;
        GachaItemSet gachaItemsManager = context.GachaItems;
        foreach (GachaItem gachaTableItem in gachaItemsManager.OfLanguage(player.Language).Where(x => x.IsValid))
        {
            GameObject contentObject = GetNewContentObject(gachaTableItem);
            // RabbitCoin and Item share the item path, which looks up the icon through ItemId. A
            // type outside these four keeps the prefab's default label and icon.
            switch (gachaTableItem.ItemType)
            {
                case gacha_items_item_type.RabbitCoin:
                    this.SetIconContentsWithItem(contentObject, gachaTableItem);
                    break;
                case gacha_items_item_type.Coin:
                    this.SetIconContentsWithCoin(contentObject, gachaTableItem);
                    break;
                case gacha_items_item_type.Marble:
                    this.SetIconContentsWithMarble(contentObject, gachaTableItem);
                    break;
                case gacha_items_item_type.Item:
                    this.SetIconContentsWithItem(contentObject, gachaTableItem);
                    break;
            }
        }
        collectionGrid.repositionNow = true;
        this.collectionParent.SetActive(gachaItemsManager.Any(x => x.RarityType == gacha_items_rarity_type.Collection));
        specialGrid.repositionNow = true;
        this.specialParent.SetActive(gachaItemsManager.Any(x => x.RarityType == gacha_items_rarity_type.Special));
        normalGrid.repositionNow = true;
        this.normalParent.SetActive(gachaItemsManager.Any(x => x.RarityType == gacha_items_rarity_type.Normal));
        collectionTable.repositionNow = true;
    }

    /// <summary>
    /// Clones the prefab for the item's rarity and parents it to the matching grid; any rarity not
    /// listed falls back to normal.
    /// </summary>
    private GameObject GetNewContentObject(GachaItem gachaTableItem)
    {
        GameObject newObj = null;
        switch (gachaTableItem.RarityType)
        {
            case gacha_items_rarity_type.Collection:
                newObj = Instantiate(this.bigChildListViewItem) as GameObject;
                newObj.transform.parent = this.collectionGrid.transform;
                break;
            case gacha_items_rarity_type.Special:
                newObj = Instantiate(this.specialChildListViewItem) as GameObject;
                newObj.transform.parent = this.specialGrid.transform;
                break;
            case gacha_items_rarity_type.Normal:
            default:
               newObj = Instantiate(this.normalChildListViewItem) as GameObject;
                newObj.transform.parent = this.normalGrid.transform;
                break;
        }
        // Setting transform.parent keeps the world pose, so local position and scale are reset
        // here. The grid places the object when it repositions.
        newObj.transform.localPosition = Vector3.zero;
        newObj.transform.localScale = Vector3.one;
        return newObj;
    }

    /// <summary>
    /// Returns the world position of the child with the lowest y, or Vector3.zero when there are no
    /// children. For example, children at y 0, -40 and -20 give the -40 child, and ties keep the
    /// earlier child.
    /// </summary>
    private Vector3 GetDownMostPositionOfChildren(Transform target)
    {
        int childCount = target.childCount;
        Vector3 downMostPosition = Vector3.zero;
        for (int i = 0; i < childCount; i++)
        {
            Transform tf = target.GetChild(i);
            if (i == 0)
            {
                downMostPosition = tf.position;
            }
            if (downMostPosition.y > tf.position.y)
            {
                downMostPosition = tf.position;
            }
        }
        return downMostPosition;
    }

    private void SetIconContentsWithItem(GameObject iconObject, GachaItem gachaItem)
    {
        // Children are found by the names "quantity" and "itemSprite"; a prefab lacking either
        // throws.
        LSUILabel quantity = ((LSUILabel)iconObject.transform.Find("quantity").GetComponent(typeof(LSUILabel)));
        UISprite iconSprite = ((UISprite)iconObject.transform.Find("itemSprite").GetComponent(typeof(UISprite)));
        int itemId = (int)gachaItem.ItemId;
        Item item = LSGameManager.GameContext.Items.Get(itemId);

        quantity.text = gachaItem.Count.ToString();
        // With no atlas the prefab's sprite stays, but the count is still shown.
        UIAtlas atlas = item.Sprite.Atlas;
        if (atlas != null)
        {
            iconSprite.atlas = atlas;
            iconSprite.spriteName = item.Sprite.Name;
            InitUIStretch(iconSprite);
        }
    }

    private void SetIconContentsWithCoin(GameObject iconObject, GachaItem gachaItem)
    {
        LSUILabel quantity = ((LSUILabel)iconObject.transform.Find("quantity").GetComponent(typeof(LSUILabel)));
        UISprite iconSprite = ((UISprite)iconObject.transform.Find("itemSprite").GetComponent(typeof(UISprite)));
        // The label shows the coin amount cast to int, not the gacha item's Count.
        int count = (int)gachaItem.Coin;
        quantity.text = count.ToString();
        iconSprite.atlas = this.coinIconAtlas;
        iconSprite.spriteName = COIN_ICON_SPRITE_NAME;
        InitUIStretch(iconSprite);
    }

    private void SetIconContentsWithMarble(GameObject iconObject, GachaItem gachaItem)
    {
        LSUILabel quantity = ((LSUILabel)iconObject.transform.Find("quantity").GetComponent(typeof(LSUILabel)));
        UISprite iconSprite = ((UISprite)iconObject.transform.Find("itemSprite").GetComponent(typeof(UISprite)));
        int count = (int)gachaItem.Marble;
        quantity.text = count.ToString();
        iconSprite.atlas = this.marbleIconAtlas;
        iconSprite.spriteName = MARBLE_ICON_SPRITE_NAME;
        InitUIStretch(iconSprite);
    }

    /// <summary>
    /// Sets a UIStretch's initial size to the sprite's inner UV area in texture pixels. For
    /// example, an inner UV 0.25 wide and 0.125 high on a 512×512 texture gives 128×64. Sprites
    /// without a UIStretch are left alone.
    /// </summary>
    private void InitUIStretch(UISprite sprite)
    {
        UIStretch stretch = sprite.GetComponent<UIStretch>();
        if (stretch != null)
        {
            Rect uv = sprite.innerUV;
            Texture tex = sprite.mainTexture;
            Rect pixel = NGUIMath.ConvertToPixels(uv, tex.width, tex.height, true);
            stretch.initialSize = new Vector2(pixel.width, pixel.height);
        }
    }
}
