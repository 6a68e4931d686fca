/*
 * Holds one row of real-money purchase data, filled through the column-mapped properties. It
 * resolves its background sprite from the global game context so that callers can collect the
 * asset bundles needed to show it.
 */
using System.Collections;
using System.Collections.Generic;

using TallaZa.Data;

//------------------------------------
public class RealMoneyItem
{

    public RealMoneyItem()
    {
    }
    //------------------------------------------
    //	id
    [ColumnAttribute("id")]
    public     int     Id{ get; set; }
    
	//	item_type
    [ColumnAttribute("item_type")]
    public     int     ItemType{ get; set; }

    //  product_type
    [ColumnAttribute("product_type")]
    public     int     ProductType{ get; set; }
	
	//	title
    [ColumnAttribute("title")]
    public     string     Title{ get; set; }
    
	//	marble
    [ColumnAttribute("marble")]
    public     int     Marble{ get; set; }

	//	price
    [ColumnAttribute("price")]
    public     int     Price{ get; set; }

    //  price dollar
    [ColumnAttribute("price_dollar")]
    public float PriceDollar{ get; set; }

	//	product_id
	[ColumnAttribute("product_id")]
	public string ProductId { get; set; }
	
 	//	background_image_sprite_id
    [ColumnAttribute("background_image_sprite_id")]
    public     int     BackgroundImageSpriteId{ get; set; }

    /// <summary>
    /// Sprite
    /// </summary>
    public Sprite SpriteData
    {
        get
        {
            // Looks the sprite up again on every read using the current BackgroundImageSpriteId,
            // so the result is whatever the shared sprite table returns for that id at that
            // moment.
            return LSGameManager.GameContext.Sprites.Get(BackgroundImageSpriteId);
        }
    }

    /// <summary>
    /// 必要なアセットバンドルを取得
    /// </summary>
    /// <returns>The required asset bundles.</returns>
    public IEnumerable<AssetBundleData> GetRequiredAssetBundles()
    {
        // Yields at most one bundle, and nothing when the sprite lookup comes back null.
        if (SpriteData != null)
            yield return SpriteData.AssetBundlesDataItem;
    }
}
