/*
 * Holds the sprite, name label and eaten-count label for one history list row.
 */
using UnityEngine;

public class HarapekoHistoryListViewItem : MonoBehaviour
{
	public UISprite itemImage;
	public LSUILabel itemName;
	public LSUILabel eatenCount;
}
