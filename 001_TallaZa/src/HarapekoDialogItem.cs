/*
 * Holds the sprite, name label and required-count label for one dialog item.
 */
using UnityEngine;

public class HarapekoDialogItem : MonoBehaviour
{
	public UISprite itemImage;
	public LSUILabel itemName;
	public LSUILabel requiredItemsCount;
}
