/*
 * Draws a cloth unit inside a buy-confirm dialog. It clears the character sprite, attaches the
 * cloth's parts, then scales and moves the sprite using a per-class setting. A Cloth instance
 * picks its setting by its class, while any other cloth unit uses the NPC full-cloth setting.
 */
using UnityEngine;

public class LSUIClothChangeBuyConfirmDialogCloth : MonoBehaviour
{
	public CharacterSprite uiClothSprite;

	public LSUIClothChangeClothItem.ClothClassTransformSettings hatSettings;
	public LSUIClothChangeClothItem.ClothClassTransformSettings bodyClothSettings;
	public LSUIClothChangeClothItem.ClothClassTransformSettings fullClothSettings;
	public LSUIClothChangeClothItem.ClothClassTransformSettings fullClothWithoutShoesSettings;
	public LSUIClothChangeClothItem.ClothClassTransformSettings shoesSettings;
	public LSUIClothChangeClothItem.ClothClassTransformSettings npcFullClothSettings;

	public IClothChangeUnit Cloth { get; set; }

	public void UpdateUI()
	{
		uiClothSprite.ResetParts();

		// With no cloth, the sprite stays cleared and its transform keeps whatever scale and
		// position were last applied.
		if(Cloth == null)
			return;

		Cloth.AttachPartsTo(uiClothSprite, true);
		// クラスごとの設定
		LSUIClothChangeClothItem.ClothClassTransformSettings settings = null;
		if(Cloth is Cloth) {
			switch(((Cloth)Cloth).ClothClass) {
			case clothes_clothes_class.Hat:
				settings = hatSettings;
				break;
			case clothes_clothes_class.BodyCloth:
				settings = bodyClothSettings;
				break;
			case clothes_clothes_class.Full:
				settings = fullClothSettings;
				break;
			case clothes_clothes_class.FullWithoutShoes:
				settings = fullClothWithoutShoesSettings;
				break;
			case clothes_clothes_class.Shoes:
				settings = shoesSettings;
				break;
			}
		}
		else {
			settings = npcFullClothSettings;
		}
		// Unhandled classes leave settings null, so the previous scale and position remain. Z is
		// kept: scale 1.5 with position (0,-20) gives localScale (1.5,1.5,1.5) and position
		// (0,-20,z).
		if(settings != null) {
			// This local shadows Component.transform and refers to the sprite, not to this dialog.
			var transform = uiClothSprite.transform;
			transform.localScale = Vector3.one * settings.scale;
			var originalZ = transform.localPosition.z;
			transform.localPosition = new Vector3(settings.position.x, settings.position.y, originalZ);
		}
	}
}
