/*
 * Displays one meal item in the give-meal dialog. SetItem stores the meal, shows its quantity and
 * links the drag helper to the dialog's draggable camera. It shows the item's icon, fitted to
 * spriteAdjustSize, only when the item's sprite has an atlas. A tap opens the dialog's detail view
 * for the stored meal.
 */
using TallaZa.Data;
using UnityEngine;

public class LSPetGiveMealItem : MonoBehaviour
{
	public UISprite sprite;
	public LSUILabel quantityLabel;
    public PetMeal petMealItem;
    public UIDragCamera dragCamera;
    readonly Vector2 spriteAdjustSize = new Vector2(70f, 70f);

    public void SetItem(PetMeal petMealItem) { 
	    var dragCamera = SE9UIManager.Instance.DialogDraggableLayer.camera.gameObject.GetComponent<UIDraggableCamera>();
        this.dragCamera.draggableCamera = dragCamera;
        this.petMealItem = petMealItem;
		var itemId = petMealItem.ItemId;
        Item item = LSGameManager.GameContext.Items.Get(itemId);
        quantityLabel.text = petMealItem.ItemQuantity.ToString();

        var atlas = item.Sprite.Atlas;
        if (atlas != null)
        {
            sprite.atlas = atlas;
            sprite.spriteName = item.Sprite.Name;
            sprite.MakePixelPerfect();
            SE9UnityTools.AdjustSpriteSize(sprite, spriteAdjustSize);
        }
    }

    void OnItemTap()
    {
        LSPetGiveMealDialog.Instance.ShowItemDetail(petMealItem);
    }
}
