/*
 * Holds the sprite, name label and required label for one history item.
 */
using UnityEngine;

public class HarapekoHistoryItem : MonoBehaviour
{
	public UISprite itemImage;
	public LSUILabel itemName;
	public LSUILabel requiredLabel;
}
