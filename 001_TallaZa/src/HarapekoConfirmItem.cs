/*
 * Holds the sprite, name label and eaten label for one confirm item.
 */
using UnityEngine;

public class HarapekoConfirmItem : MonoBehaviour
{
	public UISprite itemImage;
	public LSUILabel itemName;
	public LSUILabel eatenLabel;
}
