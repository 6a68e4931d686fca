/*
 * References one eat-dialog row's widgets: image, labels, plus, minus and full buttons, slider and
 * exchange button.
 */
using UnityEngine;

public class HarapekoEatDialogItem : MonoBehaviour
{
	public UISprite itemImage;
	public LSUILabel itemName;
	public LSUILabel requiredItemsCount;
	public LSUILabel eatenAndRequiredLabel;
	public UIImageButton plusButton;
	public UIImageButton minusButton;
	public UIImageButton fullButton;
	public UISlider slider;
	public GameObject exchangeButton;
}
