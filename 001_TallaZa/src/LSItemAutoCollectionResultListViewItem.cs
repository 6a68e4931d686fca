/*
 * Shows one auto-collected item's sprite, name and quantity, read from Settings under "Item" and
 * "Quantity".
 */
using UnityEngine;

public class LSItemAutoCollectionResultListViewItem : SE9UIListViewItem
{
	[SerializeField] public UISprite uiItemSprite;
	[SerializeField] public UILabel uiQuantity;
	[SerializeField] public UILabel uiItemName;

	private Item Item { get { return (Item)this.Settings[ "Item" ]; } }
	/// <summary>
	/// This is an unboxing cast, so the stored value must be a boxed int or it throws.
	/// </summary>
	private int  Quantity { get { return (int)this.Settings[ "Quantity" ]; } }

	public override void ApplySettings ()
	{
		base.ApplySettings ();
		
		//画像
		ISpriteImageExtension.SetSpriteImage(uiItemSprite,this.Item.Sprite, false);
		uiQuantity.text   = Quantity.ToString();
		uiItemName.text   = this.Item.Name;
		
	}
}
