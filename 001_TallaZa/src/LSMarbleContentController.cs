/*
 * Fills one marble-pack tile in the purchase menu and starts its purchase. The parent menu calls
 * ApplySettings with a RealMoneyItem, which sets the background, price and remaining-time labels.
 * A tap rechecks the item with the parent's IsBuyable and the player's marble cap before it passes
 * the item to the LSPurchaseManager singleton. The static LSPurchaseManager.isPurchasing flag is
 * shared with that manager and blocks a second purchase until the first one ends. After a
 * successful purchase the parent's Show coroutine runs again to rebuild the menu.
 */
using System;
using UnityEngine;

public class LSMarbleContentController : MonoBehaviour
{
	public UISprite backgroundSprite;
	public LSUILabel priceValueLabel;
	public GameObject limitLabelObject;
	public LSUILabel limitLabel;
	public LSUILabel labelUnit;

	private RealMoneyItem realMoneyItem;

	private LSShopMarblePurchaseMenuController parentController;

	/// <summary>
	/// Returns false when the sprite or its atlas is missing, and then leaves the labels untouched;
	/// the parent and the item are stored in either case.
	/// </summary>
	public bool ApplySettings(LSShopMarblePurchaseMenuController _parentController, RealMoneyItem _realMoneyItem)
	{
		parentController = _parentController;
		realMoneyItem = _realMoneyItem;
		
		Sprite sprite = LSGameManager.GameContext.Sprites.Get(realMoneyItem.BackgroundImageSpriteId);
		if (sprite != null &&
			null != sprite.Atlas)
		{
			backgroundSprite.atlas = sprite.Atlas;
			backgroundSprite.spriteName = sprite.Name;
			backgroundSprite.MakePixelPerfect();
			
			// Japanese shows Price; every other language shows PriceDollar.
			if (Localization.instance.currentLanguage == LSUserLanguageCode.ja.ToString())
			{
				priceValueLabel.text = realMoneyItem.Price.ToString();
			}
			else
			{
				priceValueLabel.text = realMoneyItem.PriceDollar.ToString();
			}
			SetRemainLimitText();
			
			return true;
		}
		else
		{
			SE9Logger.LogWarning("Marble Menu Image is not set Atlas Data.");
			return false;
		}
	}
	
	private void SetRemainLimitText()
	{
		// Only LimitedSpan items show a countdown, taken from the current Japan time to the
		// parent's GetLimitDateTime. With 2 days 5 hours left the label shows 2 with the
		// Marble_Niti unit; with 0 days 5 hours it shows 5 with Marble_Jikan. Once the time has
		// passed, the label object is hidden.
		bool setDateTime = ((real_money_items_item_type)realMoneyItem.ItemType == real_money_items_item_type.LimitedSpan);
		if (setDateTime)
		{
			TimeSpan dateTime = parentController.GetLimitDateTime() - LSDateTime.JapanNow;
			if (dateTime.TotalSeconds > 0)
			{
				if (dateTime.Days == 0)
				{
					limitLabel.text = dateTime.Hours.ToString();
					labelUnit.text = Localization.instance.Get("Marble_Jikan");
				}
				else
				{
					limitLabel.text = dateTime.Days.ToString();
					labelUnit.text = Localization.instance.Get("Marble_Niti");
				}
			}
			else
			{
				setDateTime = false;
			}
		}
		limitLabelObject.SetActive(setDateTime);
	}
	
	private void Button_Tap(GameObject sender)
	{
		// The shared flag ignores taps while any purchase is running; every early return below
		// clears it again.
		if (!LSPurchaseManager.isPurchasing)
		{
			LSPurchaseManager.isPurchasing = true;
			// Buyability is checked again because it can change after the menu was built, for
			// example when a limited span runs out; in that case the menu is rebuilt instead of
			// buying.
			bool isMarbleBuyable = (parentController.IsBuyable(realMoneyItem));
			if (!isMarbleBuyable)
			{
				LSPurchaseManager.isPurchasing = false;
				SE9Singleton<LSPurchaseManager>.Instance.StartCoroutine(parentController.Show());
				return;
			}
			
			if (!LSGameManager.GameContext.Player.CanAddMarble(realMoneyItem.Marble))
			{
				LSPurchaseManager.isPurchasing = false;
				LSShowDialog.ShowErrorDialogFromLocalizeKey("CommonErrorDialogTitle", "ErrorPaymentMarblesReachLimit");				
				return;
			}
			
			// The UI stays disabled until PurchaseCallback re-enables it.
			SE9UIManager.Instance.DisableAllUI();
			SE9Singleton<LSPurchaseManager>.Instance.Purchase(realMoneyItem, PurchaseCallback);
		}
	}

	private void PurchaseCallback(bool isSuccessed)
	{
		SE9UIManager.Instance.EnableAllUI();
		if (isSuccessed)
		{
			SE9Singleton<LSPurchaseManager>.Instance.StartCoroutine(parentController.Show());
		}
	}
}
