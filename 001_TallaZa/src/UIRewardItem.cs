/*
 * Shows one reward item: UpdateUI fills name, sprite and quantity from RewardItem, and when the
 * reward or its item is null it calls Reset instead, which blanks both labels and clears the
 * sprite's atlas.
 */
using UnityEngine;

/// <summary>
/// クエストクリア、クイズ正解時の報酬画像表示
/// </summary>
public class UIRewardItem : MonoBehaviour
{
	public LSUILabel uiName;
	public UISprite uiImage;
	public LSUILabel uiQuantity;

    public RewardItem RewardItem
    {
        get; set;
    }
    
    public void UpdateUI()
    {
        if (RewardItem == null || RewardItem.Item == null)
        {
            Reset();
            return;
        }

        var item = RewardItem.Item;

        uiName.text = item.Name;
        uiImage.SetSpriteImage(item.Sprite);
        uiImage.MakePixelPerfect();

        // Items of kind 3 show no quantity; every other kind shows RewardItem.Quantity.
        if (item.ItemKind == 3)
        {
            uiQuantity.gameObject.SetActive(false);
        }
        else
        {
            uiQuantity.gameObject.SetActive(true);
            uiQuantity.text = RewardItem.Quantity.ToString();
        }
    }
    
    public void Reset()
    {
        uiName.text = string.Empty;
        uiImage.atlas = null;
        uiQuantity.text = string.Empty;
    }
}
