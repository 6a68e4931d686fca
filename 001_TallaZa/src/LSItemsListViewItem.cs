/*
 * Shows one owned item in the item list: name, quantity, favorite marker and image, all taken from
 * the PlayerItem stored in Settings under KEY_PLAYER_ITEM. An unset IsFavorite counts as not
 * favorite, and an item without a sprite leaves the slot's image as it was.
 */
using UnityEngine;

public class LSItemsListViewItem : SE9UIListViewItem
{
	public const string KEY_PLAYER_ITEM = "PlayerItem";

	[SerializeField] public LSUILabel itemNameLabel;
	[SerializeField] public LSUILabel itemCountLabel;
	[SerializeField] public UISprite itemImageSprite;
	public GameObject favoriteSprite;

	public PlayerItem PlayerItem { get { return (PlayerItem)this.Settings[ KEY_PLAYER_ITEM ]; } }

	public float imageRate = 0.6f;

	public override void ApplySettings ()
	{
		PlayerItem playerItem = this.PlayerItem;
		Item item = playerItem.MasterItem;

		//タイトル
		itemNameLabel.text =  item.Name;
		
		//アイテム数
		itemCountLabel.text = playerItem.Quantity.ToString();
		
		//お気に入り
		ChangeFavoriteState((playerItem.IsFavorite != null) ? (bool)playerItem.IsFavorite : false);

		//画像
		if( item.Sprite != null )
		{
			itemImageSprite.atlas = item.Sprite.Atlas;
			itemImageSprite.spriteName = item.Sprite.Name;
			// After pixel-perfect sizing, the parent is scaled by imageRate, so with 0.6 the image
			// appears at 60% of its native size.
			itemImageSprite.MakePixelPerfect();
			
			//店舗画面のオブジェクトを考慮して、画像サイズを調整
			itemImageSprite.transform.parent.localScale = new Vector3( imageRate, imageRate, 1.0f );
		}
	}

	//お気に入り状態切り替え
	public void ChangeFavoriteState(bool isActive)
	{
		favoriteSprite.SetActive(isActive);
	}
}
