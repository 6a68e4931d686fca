/*
 * Holds the sprite, name label and count label for one thanks item.
 */
using UnityEngine;

public class HarapekoThanksItem : MonoBehaviour
{
	public UISprite itemImage;
	public LSUILabel itemName;
	public LSUILabel countLabel;
}
